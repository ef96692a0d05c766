/*
 * Orders combo sets by MaxNumeric ascending, then NumericSum ascending, then by their ToString
 * text, with results folded to -1, 0 or 1. string.CompareTo uses the current culture, so that last
 * tie-break can differ between cultures. Example: MaxNumeric 3 sorts before 5 whatever the sums.
 */
using System;
using System.Collections.Generic;
using DorneRix.Ralvotro.SearchMatch.FullTextSearch.ClusterGeneration;

namespace DorneRix.Ralvotro.SearchMatch.FullTextSearch.SortingAndCompare
{
    internal class ComboSetSortRelevanceAsc : IComparer<ComboSet>
    {
        public int Compare(ComboSet x, ComboSet y)
        {
            if (x.MaxNumeric < y.MaxNumeric)
            {
                return -1;
            }
            else if (x.MaxNumeric > y.MaxNumeric)
            {
                return 1;
            }

            if (x.NumericSum < y.NumericSum)
            {
                return -1;
            }
            else if (x.NumericSum > y.NumericSum)
            {
                return 1;
            }

            var compareResult = x.ToString().CompareTo(y.ToString());
            
            if (compareResult < 0)
            {
                return -1;
            }
            else if (compareResult > 0)
            {
                return 1;
            }

            return 0;
        }
    }
}
