/*
 * Sorts long values in plain ascending numeric order, the same order as the default comparison for
 * long.
 */
using System.Collections.Generic;

namespace DorneRix.Ralvotro.SearchMatch.SortingCompare
{
    class ListOfLongIntegersSorterAsc : IComparer<long>
    {
        public int Compare(long x, long y)
        {
            if (x > y)
                return 1;
            if (x < y)
                return -1;
            return 0;
        }
    }
}
