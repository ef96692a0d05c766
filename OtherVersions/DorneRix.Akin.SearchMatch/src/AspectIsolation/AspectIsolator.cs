/*
 * Breaks a string into overlapping character fragments and hashes each one, producing the fragment
 * set used to index values and to look them up by similarity. For every non-blank character a
 * three-character fragment is formed from that character and its two neighbours. An underscore
 * stands in for a neighbour that is a blank or lies past either end. Each fragment is hashed with
 * Globals.ValueHasherGeneric under the given domain, so the same fragment can hash differently in
 * different domains. The two public methods do identical work and differ only in the type of the
 * value id stored on the group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using DorneRix.Akin.CommonAnalytics;
using DorneRix.Akin.CommonTypes;
using DorneRix.Akin.ProcessManagement;

namespace DorneRix.Akin.SearchMatch.AspectIsolation {
    public class AspectIsolator {
        private const string Underscore = "_";
        private const string BlankSpace = " ";

        /// <summary>
        /// Fills a group for a value whose id is a long, and the group keeps the text as passed in,
        /// before any compaction. Example: 'AB C' gives the fragments '_AB', 'AB_' and '_C_', which
        /// is one fragment for each of the three non-blank characters.
        /// </summary>
        public static TextualAspectGroup<long> GetLongItemTextualAspects(string textValue, long hashOfTextValue, string domainIdentifier, bool doShortValueCompact, int shortValueCompactLenThreshold) {
            TextualAspectGroup<long> nrAspects = new TextualAspectGroup<long>();
            nrAspects.TextualAspects = new List<TextualAspect>(textValue.Length);
            nrAspects.TextValue = textValue;
            nrAspects.UniqueTextValueId = hashOfTextValue;

            string tempStr = string.Empty;
            string previousCh = string.Empty;
            string nextCh = string.Empty;

            StringBuilder textAspectSegment = new StringBuilder(3);
            TextualAspect usedTextAspect = null;

            int len = textValue.Length;

            // Values no longer than the threshold have their blanks removed before fragmenting.
            // With a threshold of 3, 'A B' becomes 'AB' and yields '_AB' and 'AB_' instead of
            // '_A_' and '_B_'. The check uses the length before the blanks are removed.
            if (doShortValueCompact && len <= shortValueCompactLenThreshold) {
                textValue = textValue.Replace(BlankSpace, string.Empty);
                len = textValue.Length;
            }

            for (int i = 0; i < textValue.Length; i++)
            {
                tempStr = textValue.Substring(i, 1);

                // Blank characters get no fragment of their own, because an underscore
                // already stands for a blank or an edge.
                if (tempStr != BlankSpace)
                {
                    // At index 0 there is no previous character, so the edge marker is used. A run
                    // of blanks still maps to a single underscore on each side, so 'A  B' gives
                    // '_A_' and '_B_'.
                    if (i > 0) {
                        previousCh = textValue.Substring(i - 1, 1);
                        if (previousCh == BlankSpace) { previousCh = Underscore; }
                    }
                    else {
                        previousCh = Underscore;
                    }

                    if (i < (textValue.Length - 1)) {
                        nextCh = textValue.Substring(i + 1, 1);
                        if (nextCh == BlankSpace) { nextCh = Underscore; }
                    }
                    else {
                        nextCh = Underscore;
                    }

                    textAspectSegment = new StringBuilder(3);
                    textAspectSegment.Append(previousCh);
                    textAspectSegment.Append(tempStr);
                    textAspectSegment.Append(nextCh);

                    usedTextAspect = new TextualAspect();
                    usedTextAspect.TextPart = textAspectSegment.ToString();
                    // This hash, not the fragment text, becomes the key in the indexer's map from
                    // fragment to value ids.
                    usedTextAspect.HashOfTextPart = Globals.ValueHasherGeneric.GetHashAsIntUnicode(textAspectSegment.ToString(), domainIdentifier); // CALCULATE HASH OF ASPECT
                    nrAspects.TextualAspects.Add(usedTextAspect);
                }
            }
            return nrAspects;
        }



        /// <summary>
        /// Same fragmenting as the long-id version. The indexer calls this one, with compaction on
        /// and a threshold of 3.
        /// </summary>
        public static TextualAspectGroup<int> GetShortItemTextualAspects(string textValue, int uniqueTextValueId, string domainIdentifier, bool doShortValueCompact, int shortValueCompactLenThreshold) {
            TextualAspectGroup<int> nrAspects = new TextualAspectGroup<int>();
            nrAspects.TextualAspects = new List<TextualAspect>(textValue.Length);
            nrAspects.TextValue = textValue;
            nrAspects.UniqueTextValueId = uniqueTextValueId;

            string tempStr = string.Empty;
            string previousCh = string.Empty;
            string nextCh = string.Empty;

            StringBuilder textAspectSegment = new StringBuilder(3);
            TextualAspect usedTextAspect = null;

            int len = textValue.Length;

            if (doShortValueCompact && len <= shortValueCompactLenThreshold) {
                textValue = textValue.Replace(BlankSpace, string.Empty);
                len = textValue.Length;
            }

            for (int i = 0; i < textValue.Length; i++)
            {
                tempStr = textValue.Substring(i, 1);

                // Blank characters get no fragment of their own, because an underscore
                // already stands for a blank or an edge.
                if (tempStr != BlankSpace)
                {
                    if (i > 0) {
                        previousCh = textValue.Substring(i - 1, 1);
                        if (previousCh == BlankSpace) { previousCh = Underscore; }
                    }
                    else {
                        previousCh = Underscore;
                    }

                    if (i < (textValue.Length - 1)) {
                        nextCh = textValue.Substring(i + 1, 1);
                        if (nextCh == BlankSpace) { nextCh = Underscore; }
                    }
                    else {
                        nextCh = Underscore;
                    }



                    textAspectSegment = new StringBuilder(3);
                    textAspectSegment.Append(previousCh);
                    textAspectSegment.Append(tempStr);
                    textAspectSegment.Append(nextCh);

                    usedTextAspect = new TextualAspect();
                    usedTextAspect.TextPart = textAspectSegment.ToString();
                    usedTextAspect.HashOfTextPart = Globals.ValueHasherGeneric.GetHashAsIntUnicode(textAspectSegment.ToString(), domainIdentifier); // CALCULATE HASH OF ASPECT
                    nrAspects.TextualAspects.Add(usedTextAspect);
                }
            }

            return nrAspects;
        }

        public AspectIsolator()
        { 
        }
    }
}
