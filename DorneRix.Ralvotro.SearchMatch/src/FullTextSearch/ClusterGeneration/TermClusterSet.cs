/*
 * Pairs a list of TermClusterItem entries with an error flag, in the same shape as
 * DocumentClusterSet.
 */
using System.Collections.Generic;

namespace DorneRix.Ralvotro.SearchMatch.FullTextSearch.ClusterGeneration
{
    internal class TermClusterSet
    {
        private bool hasError;

        private List<TermClusterItem> clusterItems;

        internal bool HasError
        {
            get
            {
                return hasError;
            }

            set
            {
                hasError = value;
            }
        }

        internal List<TermClusterItem> ClusterItems
        {
            get
            {
                return clusterItems;
            }

            set
            {
                clusterItems = value;
            }
        }

        /// <summary>
        /// Reserves capacity for 10000 items by default, and the other constructor takes the
        /// capacity from the caller. In both cases the list starts empty.
        /// </summary>
        internal TermClusterSet()
        {
            clusterItems = new List<TermClusterItem>(10000);
        }

        internal TermClusterSet(int initialSizeOfClusterValueHashesList)
        {
            clusterItems = new List<TermClusterItem>(initialSizeOfClusterValueHashesList);
        }
    }
}
