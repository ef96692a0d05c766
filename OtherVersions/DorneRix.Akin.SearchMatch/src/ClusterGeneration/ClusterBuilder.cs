/*
 * Finds candidate values that share enough character fragments with a query value. The query's
 * fragment hashes are looked up in a map from fragment hash to a list of value ids, and the
 * non-empty lists are packed into an array and ordered. A value becomes a candidate when it occurs
 * in at least a required number of those lists, a number derived from the similarity threshold and
 * the fragment count. IntersectLists walks the lists in order, and for each value
 * CheckListsAheadForIntersect binary-searches the later lists, so every list must be sorted
 * ascending before a search. Two caller-supplied hash sets are cleared and reused as scratch state
 * on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DorneRix.Akin.CommonTypes;
using DorneRix.Akin.SearchMatch.AspectIsolation;
using DorneRix.Akin.SearchMatch.SortingCompare;

namespace DorneRix.Akin.SearchMatch.ClusterGeneration {
    public static class ClusterBuilder {
        public static ClusterSet<T> GetClusterBasedOnTextualAspects<T>(Dictionary<int, List<T>> dictionaryOfTextPartHashesReferencingTextValues,
            TextualAspectGroup<T> textAspectsToLookup, float generalSimilarityThreshold, bool skipExactValueHashIfFoundInList, bool stopEarlyIfEnoughDetected,
            HashSet<T> valuesAlreadyAddedReUsableHashSet, HashSet<T> hashesAlreadyIntersectedReUsableHashset) {
            if (textAspectsToLookup.TextualAspects.Count < 1) { throw new Exception("No TextualAspects were passed to the method!"); }

            ClusterSet<T> response = new ClusterSet<T>(100);
            float numOfIntersectsRequiredCalc = 0f;
            int numOfIntersectsRequired = 0;

            int countOfValueHashesListsFilled = 0;

            int countOfDuplicateListsSkipped = 0;
            List<T>[] arrayOfTextValueHashesLists = null;

            // FillArrayOfTextValueHashesLists treats a fragment as a duplicate only when the
            // fragment just before it has the same hash, and it stops at the first zero hash.
            // Which repeats and which trailing fragments are dropped therefore depends on this
            // ordering.
            textAspectsToLookup.TextualAspects.Sort(new SortingCompare.TextualAspectsSortAsc());

            arrayOfTextValueHashesLists = FillArrayOfTextValueHashesLists<T>(textAspectsToLookup.TextualAspects,
                dictionaryOfTextPartHashesReferencingTextValues, out countOfValueHashesListsFilled, out countOfDuplicateListsSkipped);

            // If no fragment hash is present in the map, slot 0 is null and the result is an empty
            // cluster set.
            if (arrayOfTextValueHashesLists.Length > 0 && arrayOfTextValueHashesLists[0] != null) {
                // DETERMINE NUMBER OF INTERSECTS THAT ARE REQUIRED
                if (generalSimilarityThreshold <= 0) {
                    numOfIntersectsRequired = 1;
                }
                else if (generalSimilarityThreshold <= 0.25 && textAspectsToLookup.TextualAspects.Count <= 4) {
                    // SPEED MEASURE: IF TS IS NOT COMPLETELY IRRELEVANT, AND THE COMPARE STRING IS SHORT, THEN NO LARGER LISTS ARE CHECKED AS THE NUMBER NEEDED IS TO 1!
                    numOfIntersectsRequired = 1;
                }
                else if (textAspectsToLookup.TextualAspects.Count <= 3) {
                    numOfIntersectsRequired = 1;
                }
                else if (textAspectsToLookup.TextualAspects.Count <= 7) {
                    numOfIntersectsRequired = 2;
                }
                else {
                    // For longer queries the requirement is the threshold times the distinct
                    // fragment count, rounded up when the fraction is 0.2 or more. Example:
                    // threshold 0.33, 12 fragments and 1 duplicate give 0.33 × 11 = 3.63, which is
                    // truncated to 3 and then raised to 4.
                    numOfIntersectsRequiredCalc = generalSimilarityThreshold * (textAspectsToLookup.TextualAspects.Count - countOfDuplicateListsSkipped);
                    numOfIntersectsRequired = (int)numOfIntersectsRequiredCalc;

                    if (((double)numOfIntersectsRequiredCalc - numOfIntersectsRequired) >= .2) { numOfIntersectsRequired++; }
                }

                // SORT BASED ON LIST LENGTHS
                Array.Sort(arrayOfTextValueHashesLists, new ListsOfLongValuesTrailNullsSorterAsc<T>());

                // IntersectLists and CheckListsAheadForIntersect both stop at the first null slot,
                // so the sort above must leave the unfilled slots at the end of the array.
                IntersectLists<T>(response, arrayOfTextValueHashesLists, countOfValueHashesListsFilled, numOfIntersectsRequired,
                    textAspectsToLookup.UniqueTextValueId, skipExactValueHashIfFoundInList, stopEarlyIfEnoughDetected,
                    valuesAlreadyAddedReUsableHashSet, hashesAlreadyIntersectedReUsableHashset);
            }

            response.ClusterItems.Sort(new SortingCompare.ClusterItemSorterDesc<T>());
            return response;
        }

        /// <summary>
        /// Returns an array as long as the fragment list, with the found lists packed from index 0,
        /// no gaps for missing hashes, and nulls after them. countOfLists reports how many slots
        /// were filled. Duplicates are counted even when their hash has no list in the map.
        /// </summary>
        public static List<T>[] FillArrayOfTextValueHashesLists<T>(List<TextualAspect> textualAspects, Dictionary<int, List<T>> dictionaryOfTextPartHashesReferencingTextValues,
                out int countOfLists, out int numDuplicates) {
            countOfLists = 0;
            bool doSkipListDueToDuplicate = false;
            int indexTextualAspect = 0;

            numDuplicates = 0;
            List<T> tempValueIds = null;
            List<T>[] arrayOfTextValueHashesLists = new List<T>[textualAspects.Count];

            foreach (TextualAspect item in textualAspects) {
                doSkipListDueToDuplicate = false;

                if (item.HashOfTextPart == 0) { break; }

                if (indexTextualAspect > 0 && textualAspects[indexTextualAspect - 1].HashOfTextPart == item.HashOfTextPart) {
                    doSkipListDueToDuplicate = true;
                    numDuplicates++;
                }

                if (!doSkipListDueToDuplicate) {
                    tempValueIds = null;
                    dictionaryOfTextPartHashesReferencingTextValues.TryGetValue(item.HashOfTextPart, out tempValueIds);

                    if (tempValueIds != null && tempValueIds.Count > 0) {
                        arrayOfTextValueHashesLists[countOfLists] = tempValueIds;
                        countOfLists++;
                    }
                }

                indexTextualAspect++;
            }

            return arrayOfTextValueHashesLists;
        }

        /// <summary>
        /// Adds to response each value found in at least intersectsRequired lists, together with
        /// the number of lists it was found in. A value's count is taken in the first list that
        /// holds it, and later lists skip values already recorded in
        /// hashesAlreadyIntersectedReUsableHashset.
        /// </summary>
        public static void IntersectLists<T>(ClusterSet<T> response, List<T>[] arrayOfTextValueHashesLists, int countOfLists, int intersectsRequired, T hashOfTextValue,
                bool skipExactValueHashIfFoundInList, bool stopEarlyIfEnoughDetected, HashSet<T> valuesAlreadyAddedReUsableHashSet, HashSet<T> hashesAlreadyIntersectedReUsableHashset) {
            bool breakLoopExecuted = false;

            List<T> valueHashesValuesList = null;

            int intersectsFoundCount = 0;

            valuesAlreadyAddedReUsableHashSet.Clear();
            hashesAlreadyIntersectedReUsableHashset.Clear();

            for (int i = 0; i < arrayOfTextValueHashesLists.Length && !breakLoopExecuted; i++)
            {
                // A value first met in list i can occur only in lists i onward, so once fewer than
                // intersectsRequired lists remain, no new candidate can qualify. Example: with 5
                // filled lists and 3 required, the loop stops at i = 3.
                if ((countOfLists - i) < intersectsRequired) { break; }

                valueHashesValuesList = arrayOfTextValueHashesLists[i];

                if (valueHashesValuesList != null)
{ 
                    // Get Listing of Primary Key ValueIdentification Values
                    foreach (T wholeTextValueHash in valueHashesValuesList)
                    {
                        if (!(skipExactValueHashIfFoundInList && (skipExactValueHashIfFoundInList && object.Equals(wholeTextValueHash, hashOfTextValue)) ) ) 
                        {
                            intersectsFoundCount = 1;


                            // A value already checked from an earlier list keeps a count of 1
                            // here. It can only qualify again when one list suffices, and
                            // valuesAlreadyAddedReUsableHashSet stops it being added twice.
                            if (i > 0) {
                                if (!hashesAlreadyIntersectedReUsableHashset.Contains(wholeTextValueHash)) {
                                    intersectsFoundCount = CheckListsAheadForIntersect<T>(i, arrayOfTextValueHashesLists, wholeTextValueHash, intersectsRequired, stopEarlyIfEnoughDetected);
                                    hashesAlreadyIntersectedReUsableHashset.Add(wholeTextValueHash);
                                }
                            }
                            else {
                                if (countOfLists > 1) {
                                    intersectsFoundCount = CheckListsAheadForIntersect<T>(i, arrayOfTextValueHashesLists, wholeTextValueHash, intersectsRequired, stopEarlyIfEnoughDetected);
                                }
                                if (!hashesAlreadyIntersectedReUsableHashset.Contains(wholeTextValueHash)) {
                                    hashesAlreadyIntersectedReUsableHashset.Add(wholeTextValueHash);
                                }
                            }
                        
                            if (intersectsFoundCount >= intersectsRequired && !valuesAlreadyAddedReUsableHashSet.Contains(wholeTextValueHash)) {
                                valuesAlreadyAddedReUsableHashSet.Add(wholeTextValueHash);
                                response.ClusterItems.Add(new ClusterItem<T>(wholeTextValueHash, intersectsFoundCount));
                            }
                        }
                    }
                }
                else {
                    breakLoopExecuted = true;
                    break;
                }
            }
       }

        /// <summary>
        /// Counts the current list as one hit, plus each later list whose sorted contents contain
        /// the value. With stopEarlyIfEnoughDetected set, counting stops at intersectsRequired, so
        /// the reported counts are capped.
        /// </summary>
        private static int CheckListsAheadForIntersect<T>(int valueHashListIndex, List<T>[] arrayOfTextValueHashesLists, T wholeTextValueHash,
                int intersectsRequired, bool stopEarlyIfEnoughDetected) {
            int numOfIntersectsFound = 1;

            for (int j = (valueHashListIndex + 1); j < arrayOfTextValueHashesLists.Length; j++)
            {
                if (arrayOfTextValueHashesLists[j] == null) { break; }

                if (arrayOfTextValueHashesLists[j].BinarySearch(wholeTextValueHash) > -1)
                {
                    numOfIntersectsFound++;

                    if (stopEarlyIfEnoughDetected && numOfIntersectsFound >= intersectsRequired) { break; }
                }
                else
                {
                    // Stops once the hits so far plus the slots left after j cannot reach the
                    // requirement. Example: with an array length of 6, one hit and a miss at j =
                    // 3, at most 6 + 1 - 4 = 3 hits are possible, so a requirement of 4 ends the
                    // search.
                    if ((arrayOfTextValueHashesLists.Length + numOfIntersectsFound - (j + 1)) < intersectsRequired) { break; }
                }
            }

            return numOfIntersectsFound;
        }
    }
}
