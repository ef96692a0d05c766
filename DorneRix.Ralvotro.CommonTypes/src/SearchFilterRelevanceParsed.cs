/*
 * Carries parsed search text with its include and exclude filters, relevant keywords and an email
 * received-or-sent specifier.
 */
namespace DorneRix.Ralvotro.CommonTypes
{
    public class SearchFilterRelevanceParsed
    {
        public string SearchText { get; set; }

        public SearchFilter ExcludeFilter { get; set; }

        public SearchFilter IncludeFilter { get; set; }

        public System.Collections.Generic.ICollection<string> RelevantKeyWords { get; set; }
        
        public string EmailReceivedOrSentSpecifier { get; set; }
    }
}
