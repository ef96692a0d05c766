/*
 * Orders evaluations by CompareResult.Similarity, highest first. Equal values, and any comparison
 * involving NaN, return 0, so List.Sort leaves their relative order unspecified.
 */
using System.Collections.Generic;
using DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Ralvotro.SearchMatch.FullTextSearch.SortingAndCompare
{
    internal class ClusterItemGenericEvaluationSortBySimilarityDesc: IComparer<ClusterItemGenericEvaluation>
    {
        public int Compare(ClusterItemGenericEvaluation x, ClusterItemGenericEvaluation y)
        {
            if (x.CompareResult.Similarity < y.CompareResult.Similarity)
            {
                return 1;
            }
            else if (x.CompareResult.Similarity > y.CompareResult.Similarity)
            {
                return -1;
            }

            return 0;
        }
    }
}
