using System;
using System.Collections.Generic;
using System.Text;

using Globals = DorneRix.Ralvotro.CommonTypes.Globals;

namespace DorneRix.Ralvotro.SearchMatch.AspectIsolation
{
    #region <<<Class AspectIsolator>>>
    /// <summary>
    /// Class that holds methods for generating aspects of a given textual string.
    /// </summary>
    public class AspectIsolator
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
        /// <param name="domainIdentifier">The domain for the value that will be hashed using the .GetHashAsIntUnicode() method in the process of this method.</param>
        /// <param name="doShortValueCompact">Boolean that specifies whether to remove white space from the source value (as measured by {@param textValue}.Length) if value is short to avoid generating a large number of short single-character aspects.</param>
        /// <param name="shortValueCompactLenThreshold">Integer that specifies the maximum length of the {@param textValue}.Length that will be in effect if also {@param doShortValueCompact} is true, upon which the smaller value will have its white space removed.</param>
        /// <returns>Object of type TextualAspectGroup that contains (among other attributes) a list of the textual aspects that generated, saved in a list of objects of type TextualAspect.</returns>
        public static TextualAspectGroup<long> GetTextualAspects(string textValue, long hashOfTextValue, string domainIdentifier, bool doShortValueCompact, int shortValueCompactLenThreshold)
        {
            // Builds one three-character aspect per character that is not an underscore, shaped as
            // before + current + after, for example "CAT" gives "_CA", "CAT" and "AT_".
            TextualAspectGroup<long> returnTextualAspectGroupObj = new TextualAspectGroup<long>();
            // The capacity is the original length, because the loop makes at most one aspect per
            // character and compacting only shortens the text.
            returnTextualAspectGroupObj.TextualAspects = new List<TextualAspect>(textValue.Length);
            // TextValue and HashOfTextValue keep the value as passed in, before any spaces are
            // removed for the aspects.
            returnTextualAspectGroupObj.TextValue = textValue;
            returnTextualAspectGroupObj.HashOfTextValue = hashOfTextValue;
            string currentChar = string.Empty;
            string beforeChar = string.Empty;
            string afterChar = string.Empty;
            StringBuilder theTextParts = new StringBuilder(3);
            int textValueLen = textValue.Length;
            // For a short value the spaces are removed first, so "A B" (3 characters, threshold 3)
            // becomes "AB" and gives "_AB" and "AB_" instead of aspects built around a lone
            // letter.
            if (doShortValueCompact && textValueLen <= shortValueCompactLenThreshold)
            {
                textValue = textValue.Replace(BlankSpace, string.Empty);
                textValueLen = textValue.Length;
            }

            for (int i = 0; i < textValue.Length; i++)
            {
                currentChar = textValue.Substring(i, 1);
                // An underscore is the marker for a string edge or a space, so an underscore in
                // the text makes no aspect of its own, although it can still show up as a
                // neighbour in others.
                if (currentChar != Underscore)
                {
                    if (i > 0) //then there is a character before
                    {
                        beforeChar = textValue.Substring(i - 1, 1);
                        // A space next to the current character is written as an underscore, so a
                        // word boundary inside the text hashes the same way as the start or end of
                        // the string.
                        if (beforeChar == BlankSpace)
                        {
                            beforeChar = Underscore;
                        }
                    }
                    else
                    {
                        beforeChar = Underscore;
                    }
                    // The last character has no character after it, so an underscore stands in for
                    // the end of the string.
                    if (i < (textValue.Length - 1)) //then there is a character after
                    {
                        afterChar = textValue.Substring(i + 1, 1);
                        if (afterChar == BlankSpace)
                        {
                            afterChar = Underscore;
                        }
                    }
                    else
                    {
                        afterChar = Underscore;
                    }
                    // A new builder is made for every aspect so no characters carry over from the
                    // one before.
                    theTextParts = new StringBuilder(3);
                    theTextParts.Append(beforeChar);
                    theTextParts.Append(currentChar);
                    theTextParts.Append(afterChar);
                    TextualAspect tempTextAspectObj = new TextualAspect();
                    tempTextAspectObj.TextPart = theTextParts.ToString();
                    // The hash uses domainIdentifier, so the same three characters in different
                    // domains give different aspect hashes.
                    tempTextAspectObj.HashOfTextPart = Globals.ValueHasherGeneric.GetHashAsIntUnicode(theTextParts.ToString(), domainIdentifier);
                    returnTextualAspectGroupObj.TextualAspects.Add(tempTextAspectObj);
                }
            }
            return returnTextualAspectGroupObj;
        }
        #endregion
        #region method GetTextualAspectsShort
        /// <summary>
        /// Method that does the work of geting 'textual aspects' of a given textual string, using short integers for the hash values.
        /// </summary>
        /// <param name="textValue">The textual string for which to build aspects.</param>
        /// <param name="hashOfTextValue">The hash of the full textual string for which to build aspects.</param>
        /// <param name="domainIdentifier">The domain for the value that will be hashed using the .GetHashAsIntUnicode() method in the process of this method.</param>
        /// <param name="doShortValueCompact">Boolean that specifies whether to remove white space from the source value (as measured by {@param textValue}.Length) if value is short to avoid generating a large number of short single-character aspects.</param>
        /// <param name="shortValueCompactLenThreshold">Integer that specifies the maximum length of the {@param textValue}.Length that will be in effect if also {@param doShortValueCompact} is true, upon which the smaller value will have its white space removed.</param>
        /// <returns>Object of type TextualAspectGroup that contains (among other attributes) a list of the textual aspects that generated, saved in a list of objects of type TextualAspect.</returns>
        public static TextualAspectGroup<int> GetTextualAspectsShort(string textValue, int hashOfTextValue, string domainIdentifier, bool doShortValueCompact, int shortValueCompactLenThreshold)
        {
            // This is the same as GetTextualAspects except that the group's hash of the full value
            // is an int; the aspects are built and hashed the same way.
            TextualAspectGroup<int> returnTextualAspectGroupObj = new TextualAspectGroup<int>();
            returnTextualAspectGroupObj.TextualAspects = new List<TextualAspect>(textValue.Length);
            returnTextualAspectGroupObj.TextValue = textValue;
            returnTextualAspectGroupObj.HashOfTextValue = hashOfTextValue;
            string currentChar = string.Empty;
            string beforeChar = string.Empty;
            string afterChar = string.Empty;
            StringBuilder theTextParts = new StringBuilder(3);
            int textValueLen = textValue.Length;
            // The spaces are removed only when compacting is on and the original length is at most
            // the threshold.
            if (doShortValueCompact && textValueLen <= shortValueCompactLenThreshold)
            {
                textValue = textValue.Replace(BlankSpace, string.Empty);
                textValueLen = textValue.Length;
            }

            for (int i = 0; i < textValue.Length; i++)
            {
                currentChar = textValue.Substring(i, 1);
                // Underscore characters in the text are skipped as the centre of an aspect, so
                // they add nothing to the aspect count.
                if (currentChar != Underscore)
                {
                    if (i > 0) //then there is a character before
                    {
                        beforeChar = textValue.Substring(i - 1, 1);
                        if (beforeChar == BlankSpace)
                        {
                            beforeChar = Underscore;
                        }
                    }
                    else
                    {
                        beforeChar = Underscore;
                    }
                    if (i < (textValue.Length - 1)) //then there is a character after
                    {
                        afterChar = textValue.Substring(i + 1, 1);
                        if (afterChar == BlankSpace)
                        {
                            afterChar = Underscore;
                        }
                    }
                    else
                    {
                        afterChar = Underscore;
                    }
                    theTextParts = new StringBuilder(3);
                    theTextParts.Append(beforeChar);
                    theTextParts.Append(currentChar);
                    theTextParts.Append(afterChar);
                    TextualAspect tempTextAspectObj = new TextualAspect();
                    tempTextAspectObj.TextPart = theTextParts.ToString();
                    // The aspect hash depends on the domain as well as the text, so the index and
                    // the query must pass the same domain or they will never match.
                    tempTextAspectObj.HashOfTextPart = Globals.ValueHasherGeneric.GetHashAsIntUnicode(theTextParts.ToString(), domainIdentifier);
                    returnTextualAspectGroupObj.TextualAspects.Add(tempTextAspectObj);
                }
            }
            return returnTextualAspectGroupObj;
        }
        #endregion
        #endregion
    }
    #endregion
}
