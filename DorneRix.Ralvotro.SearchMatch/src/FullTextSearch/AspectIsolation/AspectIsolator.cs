using System;
using System.Collections.Generic;
using System.Text;

using Globals = DorneRix.Ralvotro.CommonTypes.Globals;

namespace DorneRix.Ralvotro.SearchMatch.FullTextSearch.AspectIsolation
{
    #region <<<Class AspectIsolator>>>
    /// <summary>
    /// Class that holds methods for generating aspects of a given textual string, using unsigned short hashes of the aspects.
    /// </summary>
    internal class AspectIsolator
    {
        private const string Underscore = "_";
        private const string BlankSpace = " ";

        #region <<<Methods>>>
        #region method GetTextualAspects
        /// <summary>
        /// Method that does the work of geting 'textual aspects' of a given textual string.
        /// </summary>
        /// <param name="textValue">The textual string for which to build aspects.</param>
        /// <param name="hashOfTextValue">The hash of the full textual string for which to build aspects.</param>
        /// <param name="domainIdentifier">The domain of the textual string.</param>
        /// <param name="doShortValueCompact">Boolean that specifies whether to remove white space from a short source value.</param>
        /// <param name="shortValueCompactLenThreshold">Integer that specifies the maximum length of the source value upon which its white space is removed, if also {@param doShortValueCompact} is true.</param>
        /// <returns>Object of type TextualAspectGroup that contains a list of the textual aspects that were generated.</returns>
        internal static TextualAspectGroup GetTextualAspects(string textValue, int hashOfTextValue, string domainIdentifier, bool doShortValueCompact, int shortValueCompactLenThreshold)
        {
            // This version hashes each aspect with GetHashAsUShortEnglish and ignores
            // domainIdentifier, so its aspect hashes cannot be mixed with the ones from the
            // Unicode methods.
            TextualAspectGroup aspectGroupObj = new TextualAspectGroup();
            aspectGroupObj.TextualAspects = new List<TextualAspect>(textValue.Length);
            aspectGroupObj.TextValue = textValue;
            aspectGroupObj.HashOfTextValue = hashOfTextValue;
            string currentChar = string.Empty;
            string beforeChar = string.Empty;
            string afterChar = string.Empty;
            StringBuilder theTextParts = new StringBuilder(3);
            int textValueLen = textValue.Length;
            // Only short values are compacted, so a long value keeps its spaces, and they turn
            // into underscore boundaries inside the aspects.
            if (doShortValueCompact && textValueLen <= shortValueCompactLenThreshold)
            {
                textValue = textValue.Replace(BlankSpace, string.Empty);
                textValueLen = textValue.Length;
            }

            for (int position = 0; position < textValue.Length; position++)
            {
                currentChar = textValue.Substring(position, 1);
                // An underscore in the text is the edge marker, so it never becomes the centre of
                // an aspect.
                if (currentChar == Underscore || currentChar == BlankSpace)
                {
                    continue;
                }

                // Both neighbours start as underscore and are overwritten only when a real
                // neighbour exists, which covers the first and last character.
                beforeChar = Underscore;
                if (position > 0) //then there is a character before
                {
                    beforeChar = textValue.Substring(position - 1, 1);
                    if (beforeChar == BlankSpace)
                    {
                        beforeChar = Underscore;
                    }
                }

                afterChar = Underscore;
                if (position < (textValue.Length - 1)) //then there is a character after
                {
                    afterChar = textValue.Substring(position + 1, 1);
                    if (afterChar == BlankSpace)
                    {
                        afterChar = Underscore;
                    }
                }

                theTextParts = new StringBuilder(3);
                theTextParts.Append(beforeChar).Append(currentChar).Append(afterChar);
                string aspectText = theTextParts.ToString();

                TextualAspect aspectObj = new TextualAspect();
                aspectObj.TextPart = aspectText;
                aspectObj.HashOfTextPart = Globals.ValueHasherGeneric.GetHashAsUShortEnglish(aspectText);
                aspectGroupObj.TextualAspects.Add(aspectObj);
            }
            return aspectGroupObj;
        }
        #endregion
        #endregion
    }
    #endregion
}
