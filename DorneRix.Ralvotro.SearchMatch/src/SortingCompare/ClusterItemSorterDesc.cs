/*
 * Orders generic cluster items so those with the higher AspectsDetectedCount come first; equal
 * counts compare as equal whatever the payload type T.
 */
using System.Collections.Generic;
using DorneRix.Ralvotro.SearchMatch.ClusterGeneration;

namespace DorneRix.Ralvotro.SearchMatch.SortingCompare
{
    class ClusterItemSorterDesc<T> : IComparer<ClusterItem<T>>
    {
        public int Compare(ClusterItem<T> x, ClusterItem<T> y)
        {
            if (x.AspectsDetectedCount < y.AspectsDetectedCount)
                return 1;
            if (x.AspectsDetectedCount > y.AspectsDetectedCount)
                return -1;
            return 0;
        }
    }
}
