/*
 * Describes one document hit: its scores, its relevance group, the token phrases found and a text
 * block around them. It can also copy itself.
 */
using System.Collections.Generic;
using System.Linq;

namespace DorneRix.Ralvotro.CommonTypes
{
    public class DocumentSearchResult
    {
        #region Properties

        public int Id { get; set; }
        public int DocId { get; set; }

        public double SimilarityScoreTotal { get; set; }
        public double ProximityScore { get; set; }
        
        /// <summary>
        /// If poximity phrase tokens show up as subsequent words in the target text then this value will be lower. 
        /// Otherwise this value increases with bigger gaps between tokens.
        /// </summary>
        public double FragmentationScore { get; set; }
        public double ProxGroupPosIndex { get; set; }

        public int RelevanceGroup { get; set; }

        public IList<DocumentSearchResultTokenPhrase> TokensPhrasesFound { get; set; }
        public string ProximityTextBlock { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Copies every field. TokensPhrasesFound becomes a new list that holds the same token
        /// phrase objects. Adding or removing items in the copy leaves the original list unchanged,
        /// but edits to a shared item show in both. A null TokensPhrasesFound stays null.
        /// </summary>
        public DocumentSearchResult Copy()
        {
            DocumentSearchResult result = new DocumentSearchResult();

            result.Id = this.Id;
            result.DocId = this.DocId;
            result.SimilarityScoreTotal = this.SimilarityScoreTotal;
            result.ProximityScore = this.ProximityScore;
            result.FragmentationScore = this.FragmentationScore;
            result.ProxGroupPosIndex = this.ProxGroupPosIndex;
            result.RelevanceGroup = this.RelevanceGroup;
            result.TokensPhrasesFound = this.TokensPhrasesFound == null ? null : this.TokensPhrasesFound.ToList<DocumentSearchResultTokenPhrase>();
            result.ProximityTextBlock = this.ProximityTextBlock;

            return result;
        }

        #endregion Methods  
    }
}
