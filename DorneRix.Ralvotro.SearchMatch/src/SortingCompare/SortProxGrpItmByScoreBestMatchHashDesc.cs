/*
 * Orders proximity group items by descending Similarity, and among equal similarities by
 * descending BestMatchHash, so items sharing both values end up adjacent.
 */
using System.Collections.Generic;
using DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Ralvotro.SearchMatch.SortingCompare
{
    public class SortProxGrpItmByScoreBestMatchHashDesc : IComparer<ProximityGroupItem>
    {
        public int Compare(ProximityGroupItem x, ProximityGroupItem y)
        {
            if (x.Similarity > y.Similarity)
                return -1;
            if (x.Similarity < y.Similarity)
                return 1;
            if (x.BestMatchHash > y.BestMatchHash)
                return -1;
            if (x.BestMatchHash < y.BestMatchHash)
                return 1;
            return 0;
        }
    }
}
