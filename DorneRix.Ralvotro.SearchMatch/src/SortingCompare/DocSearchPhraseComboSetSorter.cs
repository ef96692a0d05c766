/*
 * Ranks phrase-suggestion combo sets with a chain of tie-breakers, each consulted only when all
 * earlier ones are equal: the larger ComboSet first, then lower Proximity, higher
 * LexicalResultCount, lower TransitiveResultCount and finally lower Fragmentation.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DorneRix.Ralvotro.SearchMatch.SortingCompare
{
    public class DocSearchPhraseComboSetSorter : IComparer<DocSearchPhraseSuggestComboSet>
    {
        public int Compare(DocSearchPhraseSuggestComboSet x, DocSearchPhraseSuggestComboSet y)
        {
            if (x.ComboSet.Count > y.ComboSet.Count)
            {
                return -1;
            }
            if (x.ComboSet.Count < y.ComboSet.Count)
            {
                return 1;
            }
            // Proximity sorts ascending, unlike the combo count before it: of two sets with 3
            // combos each, the one with proximity 2 comes before the one with proximity 5.
            if (x.ProximityScore.Proximity > y.ProximityScore.Proximity)
            {
                return 1;
            }

            if (x.ProximityScore.Proximity < y.ProximityScore.Proximity)
            {
                return -1;

            }
            if (x.LexicalResultCount > y.LexicalResultCount)
            {
                return -1;
            }
            if (x.LexicalResultCount < y.LexicalResultCount)
            {
                return 1;
            }
            // Transitive counts rank ascending while lexical counts just above rank descending.
            if (x.TransitiveResultCount < y.TransitiveResultCount)
            {
                return -1;
            }
            if(x.TransitiveResultCount > y.TransitiveResultCount)
            {
                return 1;
            }

            
            if (x.ProximityScore.Fragmentation > y.ProximityScore.Fragmentation)
            {
                return 1;

            }
            if (x.ProximityScore.Fragmentation < y.ProximityScore.Fragmentation)
            {
                return -1;

            }

            return 0;
        }
    }
}
