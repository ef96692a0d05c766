/*
 * Orders lists of ints by element count, shortest first, with null lists after every non-null one.
 * Element values are never compared, so [9] and [1] tie, and [1, 2], null, [5] sort as [5], [1,
 * 2], null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DorneRix.Ralvotro.SearchMatch.FullTextSearch.SortingAndCompare
{
    public class ListsOfValuesTrailNullsSorterAsc : IComparer<List<int>>
    {
        public int Compare(List<int> x, List<int> y)
        {
            if (x == null && y == null)
            {
                return 0;
            }
            else if (x == null)
            {
                return 1;
            }
            else if (y == null)
            {
                return -1;
            }

            if (x.Count > y.Count)
            {
                return 1;
            }
            else if (x.Count < y.Count)
            {
                return -1;
            }

            return 0;
        }
    }
}
