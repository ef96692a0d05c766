/*
 * Orders repair candidates by combined score from highest to lowest, so 0.9 comes before 0.7;
 * equal scores compare equal.
 */
using System.Collections.Generic;


namespace DorneRix.Ralvotro.Engine.Data.SortingCompare
{
    class RepairCandidateSortByCombinedScoreDesc : System.Collections.Generic.IComparer<KeywordRepairCandidate>
    {
        public int Compare(KeywordRepairCandidate x, KeywordRepairCandidate y)
        {
            if (x.CombinedScore < y.CombinedScore)
                return 1;
            else if (x.CombinedScore > y.CombinedScore)
                return -1;
            return 0;
        }
    }
}
