/*
 * Records one document's occurrences of a term as a count instead of positions, with the same
 * formatting flags as the multi-profile type; the constructor sets every member. Scoring adds
 * 0.0001 per counted occurrence plus one formatting bonus: 0.1 for title or subtitle, else 0.05
 * for heading, else 0.025 for any other flag.
 */
using DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Ralvotro.SearchMatch.FullTextSearch.Indexing
{
    internal class SingleProfileOccurrence: OccurrenceProfileAbstract
    {
        internal override uint DocId { get; set; }

        /// <summary>
        /// ushort caps the count at 65535, which bounds this profile's occurrence bonus at about
        /// 6.55.
        /// </summary>
        internal ushort CountOfOccurrences { get; set; }

        internal override bool IsInTitle { get; set; }

        internal override bool IsInSubTitle { get; set; }

        internal override bool IsInHeadingOrStandAlonePhrase { get; set; }

        internal override bool IsInBulletOrNumberedItem { get; set; }

        internal override bool IsHighlighted { get; set; }

        internal override bool IsBold { get; set; }

        internal override bool IsItalic { get; set; }

        internal override bool IsSpecialColor { get; set; }

        internal override bool IsInHyperLink { get; set; }

        internal SingleProfileOccurrence(
            uint setDocId, 
            ushort setCountOfOccurrences,
            bool setIsInTitle, 
            bool setIsInSubTitle,
            bool setIsInHeadingOrStandAlone, 
            bool setIsInBulletOrNumbered,
            bool setIsHighlighted,
            bool setIsBold,
            bool setIsItalic,
            bool setIsSpecialColor,
            bool setIsInHyperLink)
        {
            DocId = setDocId;
            CountOfOccurrences = setCountOfOccurrences;
            IsInTitle = setIsInTitle;
            IsInSubTitle = setIsInSubTitle;
            
            IsInHeadingOrStandAlonePhrase = setIsInHeadingOrStandAlone;
            
            IsInBulletOrNumberedItem = setIsInBulletOrNumbered;

            IsHighlighted = setIsHighlighted;

            IsBold = setIsBold;

            IsItalic = setIsItalic;
            
            IsSpecialColor = setIsSpecialColor;

            IsInHyperLink = setIsInHyperLink;
        }

    }
}
