/*
 * Orders document search results by descending SimilarityScoreTotal, then ascending
 * ProxGroupPosIndex, RelevanceGroup, ProximityScore and FragmentationScore, and last by the token
 * position of the first found token or phrase.
 */
using System.Collections.Generic;
using System.Collections;
using DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Ralvotro.SearchMatch.SortingCompare
{
    public class DocSearchResultSimRelProxFragDesc : IComparer<DocumentSearchResult>
    {
        public int Compare(DocumentSearchResult x, DocumentSearchResult y)
        {
            uint xPosition = 0;
            uint yPosition = 0;
            // Positions are read only when both results have a found list; otherwise both stay 0
            // and the last tie-breaker changes nothing. A non-null list must hold at least one
            // entry, since index 0 is read on every call.
            if (x.TokensPhrasesFound != null && y.TokensPhrasesFound != null)
            {
                xPosition = x.TokensPhrasesFound[0].TokenPosition;
                yPosition = y.TokensPhrasesFound[0].TokenPosition;
            }
            if (x.SimilarityScoreTotal > y.SimilarityScoreTotal)
                return -1;
            if (x.SimilarityScoreTotal < y.SimilarityScoreTotal)
                return 1;
            if (x.ProxGroupPosIndex < y.ProxGroupPosIndex)
                return -1;
            if (x.ProxGroupPosIndex > y.ProxGroupPosIndex)
                return 1;
            if (x.RelevanceGroup < y.RelevanceGroup)
                return -1;
            if (x.RelevanceGroup > y.RelevanceGroup)
                return 1;
            if (x.ProximityScore < y.ProximityScore)
                return -1;
            if (x.ProximityScore > y.ProximityScore)
                return 1;
            if (x.FragmentationScore < y.FragmentationScore)
                return -1;
            if (x.FragmentationScore > y.FragmentationScore)
                return 1;
            if (xPosition < yPosition)
                return -1;
            if (xPosition > yPosition)
                return 1;
            return 0;
        }
    }
}
