/*
 * Orders document terms most prominent first: title, then subtitle, then heading, then
 * bold-and-highlighted, then hyperlink, then bold. Each step decides as soon as exactly one side
 * has the mark, and remaining ties go to the lower FrequencyOverDocs first.
 */
using System.Collections.Generic;
using DorneRix.Ralvotro.SearchMatch.FullTextSearch.Indexing;

namespace DorneRix.Ralvotro.SearchMatch.FullTextSearch.SortingAndCompare
{
    internal class UniqueDocTermsSortByRelevance : IComparer<UniqueDocumentTerm>
    {
        public int Compare(UniqueDocumentTerm x, UniqueDocumentTerm y)
        {
            if (x.InTitle && !y.InTitle)
            {
                return -1;
            }
            else if (y.InTitle && !x.InTitle)
            {
                return 1;
            }
            if (x.InSubTitle && !y.InSubTitle)
            {
                return -1;
            }
            else if (y.InSubTitle && !x.InSubTitle)
            {
                return 1;
            }
            if (x.InHeading && !y.InHeading)
            {
                return -1;
            }
            else if (y.InHeading && !x.InHeading)
            {
                return 1;
            }
            // x wins here only if it is both bold and highlighted while y is not highlighted, even
            // when y is bold. A term that is highlighted but not bold gets no preference at this
            // step.
            if (x.IsBold && x.IsHighlighted && !y.IsHighlighted)
            {
                return -1;
            }
            else if (y.IsBold && y.IsHighlighted && !x.IsHighlighted)
            {
                return 1;
            }
            if (x.IsHyperLink && !y.IsHyperLink)
            {
                return -1;
            }
            else if (y.IsHyperLink && !x.IsHyperLink)
            {
                return 1;
            }

            if (x.IsBold && !y.IsBold)
            {
                return -1;
            }
            else if (y.IsBold && !x.IsBold)
            {
                return 1;
            }

            // Lower frequency across documents sorts first, so 0.02 comes before 0.3.
            if (x.FrequencyOverDocs < y.FrequencyOverDocs)
            {
                return -1;
            }
            else if (x.FrequencyOverDocs > y.FrequencyOverDocs)
            {
                return 1;
            }

            return 0;
        }
    }
}
