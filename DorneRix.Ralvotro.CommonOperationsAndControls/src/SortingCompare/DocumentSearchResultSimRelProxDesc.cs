/*
 * Orders document search results by four keys in turn: highest similarity score total first, then
 * lowest proximity group position index, then lowest relevance group, then highest proximity
 * score.
 */
using System.Collections.Generic;
using DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Ralvotro.CommonOperationsAndControls.SortingCompare
{
    public class DocumentSearchResultSimRelProxDesc : IComparer<DocumentSearchResult>
    {
        public int Compare(DocumentSearchResult x, DocumentSearchResult y)
        {
            // Returning -1 for the larger score puts it first, so the similarity order is
            // descending.
            if (x.SimilarityScoreTotal > y.SimilarityScoreTotal)
            {
                return -1;
            }
            if (x.SimilarityScoreTotal < y.SimilarityScoreTotal)
            {
                return 1;
            }
            // This is reached only when similarity is equal; indexes 2 and 5 give -1, so index 2
            // sorts first.
            if(x.ProxGroupPosIndex < y.ProxGroupPosIndex)
            {
                return -1;
            }
            else if (x.ProxGroupPosIndex > y.ProxGroupPosIndex)
            {
                return 1;
            }
            if(x.RelevanceGroup < y.RelevanceGroup)
            {
                return -1;
            }
            else if (x.RelevanceGroup > y.RelevanceGroup)
            {
                return 1;
            }
            if (x.ProximityScore > y.ProximityScore)
            {
                return -1;
            }
            if (x.ProximityScore < y.ProximityScore)
            {
                return 1;
            }
            // Zero means all four keys tie.
            return 0;
        }
    }
}
