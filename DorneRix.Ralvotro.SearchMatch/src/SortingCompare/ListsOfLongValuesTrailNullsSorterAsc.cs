/*
 * Orders lists by ascending element count and places null lists after all non-null ones; two nulls
 * are equal. T is unconstrained because only Count is read, never the elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DorneRix.Ralvotro.SearchMatch.SortingCompare
{
    public class ListsOfLongValuesTrailNullsSorterAsc<T> : IComparer<List<T>>
    {
        public int Compare(List<T> x, List<T> y)
        {
             if(x == null && y == null)
            {
                return 0;
            }
            if (x == null)
            {
                return 1;
            }
            if (y == null)
            {
                return -1;
            }
            if (x.Count > y.Count)
                return 1;
            if (x.Count < y.Count)
                return -1;
            return 0;
        }
    }
}
