using System.Collections.Generic;
using DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Ralvotro.SearchMatch.SortingCompare
{
    /// <summary>
    /// Orders document word and phrase results by occurrence count, most first; at equal counts
    /// phrases come before single words.
    /// </summary>
    public class DocWordSearchResultPhraseSortByCountDesc : IComparer<DocumentWordSearchResult>
    {
        public int Compare(DocumentWordSearchResult x, DocumentWordSearchResult y)
        {
            if (x.OccurrenceCountStatistic < y.OccurrenceCountStatistic)
                return 1;
            if (x.OccurrenceCountStatistic > y.OccurrenceCountStatistic)
                return -1;
            if (x.IsPhrase && !y.IsPhrase)
                return -1;
            if (!x.IsPhrase && y.IsPhrase)
                return 1;
            return 0;
        }
    }
}
