using System;
using System.Collections.Generic;
using DorneRix.Ralvotro.SearchMatch.AspectIsolation;
using DorneRix.Ralvotro.SearchMatch.SortingCompare;

namespace DorneRix.Ralvotro.SearchMatch.ClusterGeneration
{
    #region <<<class ClusterBuilder>>>
    /// <summary>
    /// A static class, of which methods provide the capabilities of building "clusters," representing lists of id's of searchable items and the count of textual aspects that were able to detect a common distinct id within a dictionary of lookups (besides the one for exact matches, if any).
    /// </summary>
    public static class ClusterBuilder
    {
        #region <<<Methods>>>
        #region method GetClusterBasedOnTextualAspects
        /// <summary>
        /// Method that builds a ClusterSet from a TextualAspectGroupObj and a uniqquely-identified list of textual values.
        /// </summary>
        /// <param name="dictionaryOfTextPartHashesReferencingTextValues">A lookup dictionary, collection of kev-value pairs of type whereby the keys are 32 bit hash/signature values of textual aspects and the values are lists of hashes (for which there are collisions to account for in the next steps, since they are 64 bit hash/signature values of uniquely defined text values of strings) that reference the textual aspects.</param>
        /// <param name="textAspectsToLookup">Textual aspects generated from an original source string with method AspectIsolator.GetTextualAspects().</param>
        /// <param name="generalSimilarityThreshold">The measure of threshold at which to filter for (or against) the original source string of the textual aspects specified per {@param textAspectsToLookup}.</param>
        /// <param name="skipExactValueHashIfFoundInList">Boolean that specifies whether to exclude the exact hash of source string of the textual aspects per {@param textAspectsToLookup}, if found with aspects when iterating through the lookup dictionary per {@param dictionaryOfTextPartHashesReferencingTextValues}.</param>
        /// <param name="stopEarlyIfEnoughDetected">Boolean that specifies whether to stop once it is no longer possible to satisfy the minimum intersections thus computed from the product of the count of the textual aspects per {@param textAspectsToLookup} and the value of {@param generalSimilarityThreshold}.</param>
        internal static ClusterSet<T> GetClusterBasedOnTextualAspects<T>(Dictionary<int, List<T>> dictionaryOfTextPartHashesReferencingTextValues, TextualAspectGroup<T> textAspectsToLookup, double generalSimilarityThreshold, bool skipExactValueHashIfFoundInList, bool stopEarlyIfEnoughDetected)
        {
            // An empty aspect list throws here, so a caller has to keep empty text away from this
            // method.
            if (textAspectsToLookup.TextualAspects.Count < 1)
            {
                throw new Exception("No TextualAspects were passed to the method!");
            }
            int numberOfExpectedIntersects = 0;
            double aproximateIntersectsRequired = 0;
            int countOfLists = 0;
            int numberOfDuplicates = 0;
            // A match must share at least numberOfExpectedIntersects of the distinct aspect lists
            // with the query; each result carries the number of lists it was found in.
            ClusterSet<T> returnClusterSetObj = new ClusterSet<T>(100);

            // Sorting puts equal aspect hashes next to each other, which is what lets
            // FillArrayOfTextValueHashesLists spot duplicates by looking only at the neighbour
            // before.
            textAspectsToLookup.TextualAspects.Sort(new TextualAspectsSortAsc());


            List<T>[] arrayOfTextValueHashesLists = FillArrayOfTextValueHashesLists(textAspectsToLookup.TextualAspects, dictionaryOfTextPartHashesReferencingTextValues, out countOfLists, out numberOfDuplicates);


            // A null first slot means no aspect hash was found in the dictionary, so no match is
            // possible and the set stays empty.
            if (arrayOfTextValueHashesLists.Length > 0 && arrayOfTextValueHashesLists[0] != null)
            {
                // A threshold of zero or less needs only one shared aspect; seven aspects or fewer
                // need two, whatever the threshold.
                if (generalSimilarityThreshold <= 0)
                {
                    numberOfExpectedIntersects = 1;
                }
                else if (textAspectsToLookup.TextualAspects.Count <= 7)
                {
                    numberOfExpectedIntersects = 2;
                }
                else
                {
                    // Duplicate aspects are taken off before the threshold is applied, for example
                    // 0.33 * (12 - 2) = 3.3, which rounds down to 3 because the fraction is below
                    // 0.2.
                    aproximateIntersectsRequired = generalSimilarityThreshold * (textAspectsToLookup.TextualAspects.Count - numberOfDuplicates);
                    numberOfExpectedIntersects = (int)aproximateIntersectsRequired;
                    // The count is rounded up only when the fraction is 0.2 or more, so 3.2 needs
                    // 4 while 3.19 needs 3.
                    if ((aproximateIntersectsRequired - numberOfExpectedIntersects) >= 0.2)
                    {
                        numberOfExpectedIntersects++;
                    }
                }

                // After this sort, the comparer's name suggests that shorter lists come first and
                // the null slots stay at the end, and IntersectLists and
                // CheckListsAheadForIntersect rely on the nulls being last.
                Array.Sort(arrayOfTextValueHashesLists, new ListsOfLongValuesTrailNullsSorterAsc<T>());

                IntersectLists<T>(returnClusterSetObj, arrayOfTextValueHashesLists, countOfLists, numberOfExpectedIntersects, textAspectsToLookup.HashOfTextValue, skipExactValueHashIfFoundInList, stopEarlyIfEnoughDetected);
            }

            // Items are sorted from most to fewest shared aspects, so the callers that stop after
            // a set number of compares look at the strongest candidates first.
            returnClusterSetObj.ClusterItems.Sort(new ClusterItemSorterDesc<T>()); //sorting descending, because the objects are ClusterItems... the AspectsDetected won't show their higher values at the highest levels otherwise

            return returnClusterSetObj;
        }
        /// <summary>
        /// Fills the array with one value-hash list for each distinct aspect found in the
        /// dictionary; countOfLists is how many slots are filled, and all unfilled slots after them
        /// stay null.
        /// </summary>
        public static List<T>[] FillArrayOfTextValueHashesLists<T>(List<TextualAspect> textualAspects, Dictionary<int, List<T>> dictionaryOfTextPartHashesReferencingTextValues, out int countOfLists, out int numDuplicates)
        {
            countOfLists = 0;
            bool isDuplicate = false;
            int i = 0;
            numDuplicates = 0;

            List<T> hashesOfTextValuesFoundList;
            List<T>[] arrayOfTextValueHashesLists = new List<T>[textualAspects.Count];

            foreach (TextualAspect aspectObj in textualAspects)
            {
                isDuplicate = false;
                // A hash of 0 is treated as the end of the real aspects, so any aspects after it
                // are ignored.
                if (aspectObj.HashOfTextPart == 0)
                {
                    break; //as soon as the algorithm encounters an empty/default that is the end of the filled out aspects
                }

                // This check finds only duplicates that sit next to each other, so it depends on
                // the aspects having been sorted by hash first.
                if (i > 0 && textualAspects[i - 1].HashOfTextPart == aspectObj.HashOfTextPart)
                {
                    isDuplicate = true;
                    numDuplicates++;
                }

                if (!isDuplicate)
                {
                    hashesOfTextValuesFoundList = null;
                    dictionaryOfTextPartHashesReferencingTextValues.TryGetValue(aspectObj.HashOfTextPart, out hashesOfTextValuesFoundList);

                    // Aspects that are missing from the dictionary, or that map to an empty list,
                    // are counted neither as lists nor as duplicates.
                    if (hashesOfTextValuesFoundList != null && hashesOfTextValuesFoundList.Count > 0)
                    {
                        arrayOfTextValueHashesLists[countOfLists] = hashesOfTextValuesFoundList;
                        countOfLists++;
                    }
                }
                i++;
            }

            return arrayOfTextValueHashesLists;
        }
        /// <summary>
        /// Adds each value hash that appears in at least intersectsRequired of the lists to the
        /// response once, along with how many lists it was found in.
        /// </summary>
        public static void IntersectLists<T>(ClusterSet<T> response, List<T>[] arrayOfTextValueHashesLists, int countOfLists, int intersectsRequired, T hashOfTextValue, bool skipExactValueHashIfFoundInList, bool stopEarlyIfEnoughDetected)
        {
            bool stopArrayIterationEarly = false;
            List<T> valueHashListAtIndex;
            int valueHashListInner = 0;
            HashSet<T> foundHashes = new HashSet<T>();
            HashSet<T> alreadyIteratedHashes = new HashSet<T>();

            for (int i = 0; i < arrayOfTextValueHashesLists.Length && !stopArrayIterationEarly; i++)
            {
                // When fewer than intersectsRequired lists are left from i onward, no value that
                // first shows up here can still reach the threshold.
                if ((countOfLists - i) < intersectsRequired)
                {
                    break; //not enough lists left to reach the threshold for intersection.
                }
                valueHashListAtIndex = arrayOfTextValueHashesLists[i];
                if (valueHashListAtIndex != null)
                {
                    foreach (T hashOfWholeTextValue in valueHashListAtIndex)
                    {
                        // This skips the query's own hash, so an exact match that is already
                        // reported on its own is not added again as a fuzzy candidate.
                        if (skipExactValueHashIfFoundInList && (skipExactValueHashIfFoundInList && object.Equals(hashOfWholeTextValue, hashOfTextValue)))
                        {
                            continue; //skip the current value if it is equal to the object hash of the value that is being looked for for an intersection.
                        }
                        valueHashListInner = 1;
                        // A value first seen in a later list has already been counted from an
                        // earlier list, so it is checked only once, using alreadyIteratedHashes.
                        if (i > 0) //don't start counting the lists ahead beforehand...
                        {
                            if (!alreadyIteratedHashes.Contains(hashOfWholeTextValue))
                            {
                                valueHashListInner = CheckListsAheadForIntersect<T>(i, arrayOfTextValueHashesLists, hashOfWholeTextValue, intersectsRequired, stopEarlyIfEnoughDetected);
                                alreadyIteratedHashes.Add(hashOfWholeTextValue);
                            }
                        }
                        else
                        {
                            // With a single list, each value in it counts 1, which is enough only
                            // when intersectsRequired is 1 or less.
                            if (countOfLists > 1)
                            {
                                valueHashListInner = CheckListsAheadForIntersect<T>(i, arrayOfTextValueHashesLists, hashOfWholeTextValue, intersectsRequired, stopEarlyIfEnoughDetected);
                            }
                            if (!alreadyIteratedHashes.Contains(hashOfWholeTextValue))
                            {
                                alreadyIteratedHashes.Add(hashOfWholeTextValue);
                            }
                        }

                        // foundHashes makes sure each value is added only once, even when it
                        // reaches the threshold from more than one starting list.
                        if (valueHashListInner >= intersectsRequired && !foundHashes.Contains(hashOfWholeTextValue))
                        {
                            foundHashes.Add(hashOfWholeTextValue);
                            response.ClusterItems.Add(new ClusterItem<T>(hashOfWholeTextValue, valueHashListInner));
                        }
                    }
                }
                else
                {
                    // A null slot means there are no more filled lists.
                    stopArrayIterationEarly = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Counts the later lists that contain the value, starting at 1 for the current list;
        /// BinarySearch gives a correct answer only if every list was sorted in ascending order
        /// beforehand.
        /// </summary>
        private static int CheckListsAheadForIntersect<TValue>(int valueHashListIndex, List<TValue>[] arrayOfTextValueHashesLists, TValue wholeTextValueHash, int intersectsRequired, bool stopEarlyIfEnoughDetected)
        {
            int theCount = 1;

            for (int j = valueHashListIndex + 1; j < arrayOfTextValueHashesLists.Length; j++)
            {
                if (arrayOfTextValueHashesLists[j] == null)
                {
                    break; //the list in question is the null placeholder at the end of the array (i.e., all the lists were in use for the count)
                }
                if (arrayOfTextValueHashesLists[j].BinarySearch(wholeTextValueHash) > -1)
                {
                    theCount++;
                    // When stopEarlyIfEnoughDetected is false, the count goes on past the
                    // threshold, so the number of lists a value is found in also decides its rank.
                    if (!stopEarlyIfEnoughDetected || theCount < intersectsRequired)
                    {
                        continue;
                    }
                    break;
                }
                // Gives up once the lists left in the array, added to the count so far, can no
                // longer reach intersectsRequired.
                if ((arrayOfTextValueHashesLists.Length + theCount - (j + 1)) < intersectsRequired)
                {
                    break;
                }
            }

            return theCount;
        }
        #endregion

        #endregion
    }
    #endregion
}
