/*
 * A suggested search phrase with its document index position, similarity score, proximity and
 * fragmentation values, and absolute start and end positions.
 */
using System;

namespace DorneRix.Ralvotro.CommonTypes
{
    public class DocumentSuggestedSearchPhraseResult
    {
        #region Properties

        public Int32 DocumentIndexPos { get; set; }

        public double SimilarityScore { get; set; }

        public Int32 Proximity { get; set; }
        public Int32 ProxFragmentation { get; set; }

        public string SuggestedSearchPhrase { get; set; }

        public Int32 StartPosAbsolute { get; set; }
        public Int32 EndPosAbsolute { get; set; }

        #endregion Properties
    }       
}
