/*
 * Orders person-name evaluations by CompareResult.Similarity in descending order, so the closest
 * match comes first; equal similarities compare as 0.
 */
using System.Collections.Generic;
using DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Ralvotro.SearchMatch.SortingCompare
{
    class ClusterItemPersonNameSortBySimilarityDesc : IComparer<ClusterItemPersonNameEvaluation>
    {
        public int Compare(ClusterItemPersonNameEvaluation x, ClusterItemPersonNameEvaluation y)
        {
            if (x.CompareResult.Similarity < y.CompareResult.Similarity)
                return 1;
            if (x.CompareResult.Similarity > y.CompareResult.Similarity)
                return -1;
            return 0;
        }
    }
}
