/*
 * Groups the three result lists for a suggestion request: lexical word matches, related words for
 * the first lexical match, and suggested search phrases.
 */
using System.Collections.Generic;

namespace DorneRix.Ralvotro.CommonTypes
{
    public class DocumentCompositeSuggestionsResult
    {
        #region Properties

        public ICollection<DocumentWordSearchResult> LexicalSearchResults { get; set; }

        public ICollection<DocumentWordSearchResult> RelatedWordsForFirstLexicalResult { get; set; }

        public ICollection<DocumentSuggestedSearchPhraseResult> SuggestedSearchPhraseResults { get; set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// All three lists start empty rather than null, so callers can add to them at once. The
        /// capacities are only initial sizes.
        /// </summary>
        public DocumentCompositeSuggestionsResult()
        {
            this.LexicalSearchResults = new List<DocumentWordSearchResult>(10);
            this.RelatedWordsForFirstLexicalResult = new List<DocumentWordSearchResult>(10);

            this.SuggestedSearchPhraseResults = new List<DocumentSuggestedSearchPhraseResult>(5);
        }

        #endregion Constructors
    }
}
