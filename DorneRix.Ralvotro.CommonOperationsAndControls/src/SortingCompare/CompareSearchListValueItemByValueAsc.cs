/*
 * Orders SearchListValueItem objects by Value in ascending, culture-sensitive order through
 * String.CompareTo. OrigPosition is not consulted, so items with equal values compare as equal.
 */
using System;
using System.Collections.Generic;

namespace DorneRix.Ralvotro.CommonOperationsAndControls.SortingCompare
{
    public class CompareSearchListValueItemByValueAsc : IComparer<SearchListValueItem>
    {

        public int Compare(SearchListValueItem x, SearchListValueItem y)
        {
            if (x.Value.CompareTo(y.Value) == 1)
            {
                return 1;
            }
            else if (x.Value.CompareTo(y.Value) == -1)
            {
                return -1;
            }

            return 0;
        }
    }
}
