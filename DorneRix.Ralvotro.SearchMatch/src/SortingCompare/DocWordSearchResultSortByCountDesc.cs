/*
 * Sorts document word search results by OccurrenceCountStatistic, highest first. Results with
 * equal counts compare as 0, so an unstable sort such as List.Sort can leave them in any order.
 */
using System.Collections.Generic;
using DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Ralvotro.SearchMatch.SortingCompare
{
    /// <summary>
    /// Orders document word results by occurrence count, most first.
    /// </summary>
    public class DocWordSearchResultSortByCountDesc : IComparer<DocumentWordSearchResult>
    {
        public int Compare(DocumentWordSearchResult x, DocumentWordSearchResult y)
        {
            if (x.OccurrenceCountStatistic < y.OccurrenceCountStatistic)
                return 1;
            if (x.OccurrenceCountStatistic > y.OccurrenceCountStatistic)
                return -1;
            return 0;
        }
    }
}
