namespace DorneRix.Akin.CommonTypes
{
    /// <summary>
    /// Stores details of occurrences of actual search results in the various documents
    /// </summary>
    public class DocumentSearchResultTokenPhrase
    {
        public string TokenPhrase { get; set; }

        public uint TokenPosition { get; set; }

        /// <summary>
        /// includes spaces
        /// </summary>
        public int StartCharPosIndex { get; set; }

        /// <summary>
        /// the absolute position of the result offset by the previous text token length
        /// </summary>
        public int StartCharPosIndexRelative { get; set; }

        public double SimilarityScore { get; set; }

        public int RelevanceGroup { get; set; }

        public double ProximityScore { get; set; }

        /// <summary>
        /// now includes all spaces separating the two tokens
        /// </summary>
        public int PrevTokenConcatenatedLength { get; set; }

         /// <summary>
        /// now includes all spaces separating the two tokens
        /// </summary>
        public int PrevTokenPosIndexRelative { get; set; }
    }
}
