/*
 * The term statistic with the most recorded occurrence positions comes first, and statistics with
 * equal counts compare as equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorneRix.Ralvotro.SearchMatch.Analysis;

namespace DorneRix.Ralvotro.SearchMatch.SortingCompare
{
    class TermEntryStatisticSortByCountDesc : IComparer<TermEntryStatistic>
    {
        public int Compare(TermEntryStatistic x, TermEntryStatistic y)
        {
            if (x.OccurrencePositions.Count < y.OccurrencePositions.Count)
                return 1;
            if (x.OccurrencePositions.Count > y.OccurrencePositions.Count)
                return -1;
            return 0;
        }
    }
}
