/*
 * Holds one document's scores for a search hit and the tokens or phrases that matched it. Copy
 * builds a new record with every field carried over. The token collection in the copy is a new
 * list that holds the same token objects. Adding or removing tokens on the copy leaves the
 * source's list unchanged, but edits to a shared token object show in both records.
 */
using System.Collections.Generic;
using System.Linq;

namespace DorneRix.Akin.CommonTypes
{
    /// <summary>
    /// Stores details of search results
    /// </summary>
    public class DocumentSearchResult
    {
        public int Id { get; set; }

        public int DocId { get; set; }

        public double SimilarityScoreTotal { get; set; }

        public double ProximityScore { get; set; }

        public double FragmentationScore { get; set; }

        public double ProxGroupPosIndex {get; set;}

        public int RelevanceGroup { get; set; }

        public ICollection<DocumentSearchResultTokenPhrase> TokensPhrasesFound { get; set; }

        public string ProximityTextBlock { get; set; }

        /// <summary>
        /// ToList copies only the collection, not its elements; a null collection stays null and
        /// does not become an empty list.
        /// </summary>
        public DocumentSearchResult Copy()
        {
            DocumentSearchResult copyResult = new DocumentSearchResult()
                                    {
                                        Id = this.Id,
                                        DocId = this.DocId,
                                        SimilarityScoreTotal = this.SimilarityScoreTotal,
                                        ProximityScore = this.ProximityScore,
                                        FragmentationScore = this.FragmentationScore,
                                        ProxGroupPosIndex = this.ProxGroupPosIndex,
                                        RelevanceGroup = this.RelevanceGroup,
                                        TokensPhrasesFound = this.TokensPhrasesFound == null ? null : this.TokensPhrasesFound.ToList(),
                                        ProximityTextBlock = this.ProximityTextBlock
                                    };

            return copyResult;
        }
    }
}
