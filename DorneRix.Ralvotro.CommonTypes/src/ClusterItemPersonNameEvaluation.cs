/*
 * Data holder for one name evaluation: the name type, the name text found with its hash, an
 * exact-match flag and the result of a string comparison.
 */
namespace DorneRix.Ralvotro.CommonTypes
{
    public class ClusterItemPersonNameEvaluation
    {
        private ClusterItemPersonNameType nameType;
        public ClusterItemPersonNameType NameType 
        {
            get
            {
                return this.nameType;
            }
            set
            {
                this.nameType = value;
            }
        }

        public string NameFound { get; set; }

        public int HashOfNameFound { get; set; }

        public bool ExactMatch { get; set; }

        public GenericStringCompareResult CompareResult { get; set; }
    }
}
