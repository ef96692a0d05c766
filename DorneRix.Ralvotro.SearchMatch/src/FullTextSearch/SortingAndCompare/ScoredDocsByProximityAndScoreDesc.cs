/*
 * Orders scored documents best first through tiers. When two Scores differ by less than 0.15, the
 * higher PrimaryProximityScore wins; under 0.01, the higher SecondaryProximityScore; and when both
 * Scores are below 0.5, the higher RelevanceScore. Otherwise the higher Score decides, then
 * RelevanceScore, then SecondaryProximityScore.
 */
using System;
using System.Collections.Generic;
using DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Ralvotro.SearchMatch.FullTextSearch.SortingAndCompare
{
    internal class ScoredDocsByProximityAndScoreDesc : IComparer<FuzzyContentSearchScoredDoc>
    {
        public int Compare(FuzzyContentSearchScoredDoc x, FuzzyContentSearchScoredDoc y)
        {
            var scoreDif = x.Score - y.Score;

            scoreDif = Math.Abs(scoreDif);

            // Example: Scores of 1.20 and 1.10 with proximity 0.5 and 1.0 differ by 0.10, so the
            // second document sorts first despite its lower Score.
            if (scoreDif < .15 && x.PrimaryProximityScore > y.PrimaryProximityScore)
            {
                return -1;
            }
            if (scoreDif < .15 && x.PrimaryProximityScore < y.PrimaryProximityScore)
            {
                return 1;
            }

            if (scoreDif < .01 && x.SecondaryProximityScore > y.SecondaryProximityScore)
            {
                return -1;
            }
            if (scoreDif < .01 && x.SecondaryProximityScore < y.SecondaryProximityScore)
            {
                return 1;
            }

            // Example: Scores of 0.3 and 0.4 with relevance 0.9 and 0.2 put the 0.3 document
            // first, provided the proximity tiers tied.
            if (x.Score < .5 && y.Score < .5 && x.RelevanceScore > y.RelevanceScore)
            {
                return -1;
            }
            if (x.Score < .5 && y.Score < .5 && x.RelevanceScore < y.RelevanceScore)
            {
                return 1;
            }

            if (x.Score > y.Score)
            {
                return -1;
            }
            if (x.Score < y.Score)
            {
                return 1;
            }

            if (x.RelevanceScore > y.RelevanceScore)
            {
                return -1;
            }
            if (x.RelevanceScore < y.RelevanceScore)
            {
                return 1;
            }
            
            if (x.SecondaryProximityScore > y.SecondaryProximityScore)
            {
                return -1;
            }
            if (x.SecondaryProximityScore < y.SecondaryProximityScore)
            {
                return 1;
            }
            
            return 0;
        }
    }
}
