/*
 * Orders term statistics by ascending GroupId, which places statistics sharing a group id next to
 * each other after sorting.
 */
using System.Collections.Generic;
using DorneRix.Ralvotro.SearchMatch.Analysis;

namespace DorneRix.Ralvotro.SearchMatch.SortingCompare
{
    public class TermEntryStatisticSortByGroupIdAsc : IComparer<TermEntryStatistic>
    {
        public int Compare(TermEntryStatistic x, TermEntryStatistic y)
        {
            if (x.GroupId > y.GroupId)
                return 1;
            if (x.GroupId < y.GroupId)
                return -1;
            return 0;
        }
    }
}
