using System.Collections.Generic;

namespace DorneRix.Ralvotro.SearchMatch.FullTextSearch.AspectIsolation
{
    #region <<<Class TextualAspectGroup>>>
    /// <summary>
    /// Class that contains a returned list (of type List) of objects of type TextAspect, and other properties that may be needed for supporting the processes of Ralvotro.
    /// </summary>
    internal class TextualAspectGroup
    {
        #region <<<Attributes>>>
        /// <summary>
        /// Gets or sets the textual aspects.
        /// </summary>
        /// <value>
        /// The textual aspects.
        /// </value>
        internal List<TextualAspect> TextualAspects { get; set; }
        /// <summary>
        /// Gets or sets the text value.
        /// </summary>
        /// <value>
        /// The text value.
        /// </value>
        internal string TextValue { get; set; }
        /// <summary>
        /// Gets or sets the hash of text value.
        /// </summary>
        /// <value>
        /// The hash of text value.
        /// </value>
        internal int HashOfTextValue { get; set; }
        #endregion
    }
    #endregion
}
