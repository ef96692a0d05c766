/*
 * Holds one tuple of digits together with its precomputed digit sum and its largest digit, as
 * filled in by CombinationSetGenerator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DorneRix.Ralvotro.SearchMatch.FullTextSearch.ClusterGeneration
{
    internal class ComboSet
    {
        internal List<int> SetOfNumbers { get; set; }

        internal byte NumericSum { get; set; }

        internal byte MaxNumeric { get; set; }

        internal ComboSet(int setSize)
        {
            SetOfNumbers = new List<int>(setSize);
        }

        /// <summary>
        /// Joins the digits with no separator, so [0,1,2] prints as "012". A null or empty list
        /// falls back to the default type-name text.
        /// </summary>
        public override string ToString()
        {
            if(SetOfNumbers != null && SetOfNumbers.Count > 0)
            {
                StringBuilder result = new StringBuilder(SetOfNumbers.Count);
                foreach(int num in SetOfNumbers)
                {
                    result.Append(num.ToString());
                }
                return result.ToString();
            }
            else
            {
                return base.ToString();
            }
        }
    }

}
