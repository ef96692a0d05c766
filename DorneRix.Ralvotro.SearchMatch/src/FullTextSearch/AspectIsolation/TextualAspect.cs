namespace DorneRix.Ralvotro.SearchMatch.FullTextSearch.AspectIsolation
{
    #region <<<Class TextualAspect>>>
    /// <summary>
    /// Class that contains part of a string to compare, and a hash (specific to a comparison (e.g., upper) of the aspect-defining string (where "Aspect" is a three-character concatenated sequence that is string-compared at the indexed values where "hit" and "miss" atttempts occur, where values are considered "similar" if they "hit."
    /// </summary>
    internal class TextualAspect
    {
        #region <<<Attributes>>>
        /// <summary>
        /// Gets or sets the text part, which is the string value representing the collected contiguous groups of 3-char sequences that are saved as the return result from the .GetTextualAspects() method.
        /// </summary>
        /// <value>
        /// A string, which is the value of the contiguous group of 3-char sequences that are saved.
        /// </value>
        private string textPart;
        internal string TextPart
        {
            get { return textPart; }
            set { textPart = value; }
        }
        /// <summary>
        /// Gets or sets the hash of text part that is one of the artifacts as the return result from the .GetTextualAspects() method.
        /// </summary>
        /// <value>
        /// A ushort, which is the value of the hash of the unicode string of the contiguous gourp.
        /// </value>
        private ushort hashOfTextPart;
        /// <summary>
        /// The hash is a ushort, so only 65536 aspect hashes are possible, and different
        /// three-character strings can share one.
        /// </summary>
        internal ushort HashOfTextPart
        {
            get { return hashOfTextPart; }
            set { hashOfTextPart = value; }
        }
        #endregion
    }
    #endregion
}
