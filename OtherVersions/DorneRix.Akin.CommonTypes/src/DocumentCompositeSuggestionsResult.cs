using System.Collections.Generic;

namespace DorneRix.Akin.CommonTypes
{
    /// <summary>
    /// A composite result that includes a couple of results to return as advanced results in a query
    /// </summary>
    public class DocumentCompositeSuggestionsResult
    {
        public ICollection<DocumentWordSearchResult> LexicalSearchResults { get; set; }
        public ICollection<DocumentWordSearchResult> RelatedWordsForFirstLexicalResult { get; set; }
        public ICollection<DocumentSuggestedSearchPhraseResult> SuggestedSearchPhraseResults { get; set; }

        public DocumentCompositeSuggestionsResult()
        {
            this.LexicalSearchResults = new List<DocumentWordSearchResult>(10);
            this.RelatedWordsForFirstLexicalResult = new List<DocumentWordSearchResult>(10);
            this.SuggestedSearchPhraseResults = new List<DocumentSuggestedSearchPhraseResult>(5);
        }
    }
}
