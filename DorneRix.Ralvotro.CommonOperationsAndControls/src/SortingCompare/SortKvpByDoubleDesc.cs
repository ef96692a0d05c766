using System;
using System.Collections.Generic;

namespace DorneRix.Ralvotro.CommonOperationsAndControls.SortingCompare
    {
    /// <summary>
    /// Sorts any type of Key Value pair of type Double value (descending)
    /// </summary>
    public class SortKvpByDoubleDesc : IComparer<KeyValuePair<UInt32, Double?>>
        {
        /// <summary>
        /// Any comparison with a null Value is false, so a null counts as equal to every other
        /// value and can leave a sort of mixed nulls unordered.
        /// </summary>
        public int Compare(KeyValuePair<uint, double?> x, KeyValuePair<uint, double?> y)
            {
            if (x.Value > y.Value)
                {
                return -1;
                }
            else if (x.Value < y.Value)
                {
                return 1;
                }

            return 0;
            }
        }
    }
