/*
 * Records one document's occurrences of a term as a list of word positions plus formatting flags.
 * The constructor sets DocId and every flag but leaves PositionsInDoc null. It must therefore be
 * assigned before scoring, which counts the positions, and before proximity search, which treats
 * them as an ascending list.
 */
using System.Collections.Generic;
using DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Ralvotro.SearchMatch.FullTextSearch.Indexing
{
    internal class MultiProfileOccurrence: OccurrenceProfileAbstract
    {
        internal override uint DocId { get; set; }

        /// <summary>
        /// Values are ushort, from 0 to 65535, and the intersect processor adds 0.0001 to a
        /// document's score for each entry.
        /// </summary>
        internal List<ushort> PositionsInDoc { get; set; }

        internal override bool IsInTitle { get; set; }

        internal override bool IsInSubTitle { get; set; }

        internal override bool IsInHeadingOrStandAlonePhrase { get; set; }

        internal override bool IsInBulletOrNumberedItem { get; set; }

        internal override bool IsHighlighted { get; set; }

        internal override bool IsBold { get; set; }

        internal override bool IsItalic { get; set; }

        internal override bool IsSpecialColor { get; set; }

        internal override bool IsInHyperLink { get; set; }

        internal MultiProfileOccurrence(
            uint setDocId,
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
