using System.Collections.Generic;
using DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Ralvotro.SearchMatch.SortingCompare
{
    /// <summary>
    /// Puts the words in a domain with the highest similarity to the search term first
    /// (LanguageReferenceGeneric.GetWordOrSimilarWords).
    /// </summary>
    public class WordInDomainSortBySimilarityDesc : IComparer<WordInDomain>
    {
        public int Compare(WordInDomain x, WordInDomain y)
        {
            if (x.SimilarityToSearchTerm < y.SimilarityToSearchTerm)
                return 1;
            if (x.SimilarityToSearchTerm > y.SimilarityToSearchTerm)
                return -1;
            return 0;
        }
    }
}
