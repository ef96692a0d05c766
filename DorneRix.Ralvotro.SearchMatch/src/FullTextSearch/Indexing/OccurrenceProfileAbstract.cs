/*
 * Defines the document id and formatting flags shared by occurrence profiles. The class is public
 * but its members are internal abstract, so only types in the same assembly can derive from it.
 */
namespace DorneRix.Ralvotro.SearchMatch.FullTextSearch.Indexing
{
    public abstract class OccurrenceProfileAbstract
    {
        internal abstract uint DocId { get; set; }

        internal abstract bool IsInTitle { get; set; }

        internal abstract bool IsInSubTitle { get; set; }

        internal abstract bool IsInHeadingOrStandAlonePhrase { get; set; }

        internal abstract bool IsInBulletOrNumberedItem { get; set; }

        internal abstract bool IsHighlighted { get; set; }

        internal abstract bool IsBold { get; set; }

        internal abstract bool IsItalic { get; set; }

        internal abstract bool IsSpecialColor { get; set; }

        internal abstract bool IsInHyperLink { get; set; }
    }
}
