/*
 * One token or phrase found in a document. It holds the text, the token position, absolute and
 * relative start character positions, a similarity score, a relevance group and a proximity score.
 * It also holds the previous token's concatenated length and relative position.
 */
namespace DorneRix.Ralvotro.CommonTypes
{
    public class DocumentSearchResultTokenPhrase
    {
        #region Properties

        public string TokenPhrase { get; set; }
        public uint TokenPosition { get; set; }
        public int StartCharPosIndex { get; set; }
        public int StartCharPosIndexRelative { get; set; }
        public double SimilarityScore { get; set; }
        public int RelevanceGroup { get; set; }

        public double ProximityScore { get; set; }
        public int PrevTokenConcatenatedLength { get; set; }
        public int PrevTokenPosIndexRelative { get; set; }

        #endregion Properties
    }
}
