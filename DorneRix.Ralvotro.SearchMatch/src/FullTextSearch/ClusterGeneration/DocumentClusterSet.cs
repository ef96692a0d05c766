/*
 * Pairs a list of scored documents with an error flag; both are plain settable state with no
 * logic.
 */
using DorneRix.Ralvotro.CommonTypes;
using System.Collections.Generic;

namespace DorneRix.Ralvotro.SearchMatch.FullTextSearch.ClusterGeneration
{
    internal class DocumentClusterSet
    {
        private bool hasError;

        private List<FuzzyContentSearchScoredDoc> clusterItems;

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

        internal List<FuzzyContentSearchScoredDoc> ClusterItems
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
        /// Without an argument, capacity for 10000 entries is reserved; the other constructor takes
        /// the capacity from the caller. In both cases the list starts empty.
        /// </summary>
        internal DocumentClusterSet()
        {
            clusterItems = new List<FuzzyContentSearchScoredDoc>(10000);
        }

        internal DocumentClusterSet(int initialSizeOfCluster)
        {
            clusterItems = new List<FuzzyContentSearchScoredDoc>(initialSizeOfCluster);
        }
    }
}
