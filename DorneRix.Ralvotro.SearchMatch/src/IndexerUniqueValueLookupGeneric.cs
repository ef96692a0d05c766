/*
 * Keeps an in-memory index of normalized text values and finds values that resemble a query. One
 * dictionary maps a 32-bit hash of each normalized, upper-cased value (with its domain) to the
 * stored string. A second dictionary maps the hash of each three-character aspect to the list of
 * value hashes that produced it. TryAddValueToIndex fills both dictionaries.
 * SearchForSimilarValues hashes and splits the query the same way, then ClusterBuilder intersects
 * the aspect lists with BinarySearch, so those lists must be sorted first, either with
 * sortListsNow or with FinalizeIndex. SerializeToStream and DeserializeFromStream save and restore
 * both dictionaries in a binary layout that begins with a completion flag.
 */
using System;
using System.Collections.Generic;
using System.IO; //for BinaryReader and BinaryWriter
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.SearchMatch.AspectIsolation;
using DorneRix.Ralvotro.SearchMatch.ClusterGeneration;
using DorneRix.Ralvotro.SearchMatch.SortingCompare;
using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.Ralvotro.CommonAnalytics.Compare;
using DorneRix.Ralvotro.SearchMatch.FullTextSearch.SortingAndCompare;
using DorneRix.Transformers;
using Globals = DorneRix.Ralvotro.CommonTypes.Globals;

namespace DorneRix.Ralvotro.SearchMatch
{
    #region <<<Class IndexerUniqueValueLookupGeneric>>>
    /// <summary>
    /// Both dictionaries are shared state: adding, clearing, deserializing and searching all read
    /// or replace them in place, and nothing here serializes access between those calls.
    /// </summary>
    public class IndexerUniqueValueLookupGeneric : IValueLookupIndex
    {
        #region <<<Attributes>>>
        private string indexName;
        private InformationTypesMap infoTypesMap;
        /// <summary>
        /// Capacity used when a dictionary is allocated; stays 10000 unless the sized constructor
        /// receives a positive initSize.
        /// </summary>
        private int initialDictionarySize = 10000;
        /// <summary>
        /// Keys are the only identity of a value, so a second value whose hash equals an existing
        /// key is not stored, and the first string is kept.
        /// </summary>
        private Dictionary<int, string> uniqueValuesDict; //each hash of a normalized string maps to the normalized value
        /// <summary>
        /// Every aspect of a value appends that value's hash to the aspect's list, so a value with
        /// two aspects of equal hash appears twice in the same list. The lists are unsorted until
        /// sorted explicitly.
        /// </summary>
        private Dictionary<int, List<int>> textualPartsBelongingToUniqueValuesDict; //each hash of a textual aspect is mapped to a list of string value hashes that reference it
        /// <summary>
        /// Refreshed by every search and read by KeepIndexesAlive to measure the idle time since
        /// then.
        /// </summary>
        private DateTime lastQueryTime = DateTime.Now;
        #endregion

        #region <<<Constructors>>>
        #region constructor
        /// <summary>
        /// The chained constructor runs first and allocates both dictionaries at the default 10000
        /// capacity. initSize therefore only sizes dictionaries created later, in ClearIndexes or
        /// in DeserializeFromStream when a stored count is zero.
        /// </summary>
        public IndexerUniqueValueLookupGeneric(string setIndexName, int initSize, InformationTypesMap setInfoTypesMap)
            : this(setIndexName, setInfoTypesMap)
        {
            // Zero or a negative size keeps the default of 10000.
            if (initSize > 0)
                initialDictionarySize = initSize;
        }
        #endregion
        #region constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="IndexerUniqueValueLookupGeneric"/> class.
        /// </summary>
        public IndexerUniqueValueLookupGeneric(string setIndexName, InformationTypesMap setInfoTypesMap)
        {
            // Only the types map is required; a null index name is accepted as it is.
            if (setInfoTypesMap == null)
                throw new ArgumentNullException("setInfoTypesMap");
                
            infoTypesMap = setInfoTypesMap;
            indexName = setIndexName;
            uniqueValuesDict = new Dictionary<int, string>(initialDictionarySize);
            textualPartsBelongingToUniqueValuesDict = new Dictionary<int, List<int>>(initialDictionarySize);
        }
        #endregion
        #endregion

        #region <<<Methods>>>
        #region <<<Lifetime Methods>>>
        #region clear indexes method
        /// <summary>
        /// The new dictionaries take initialDictionarySize, and lastQueryTime is left unchanged.
        /// </summary>
        public void ClearIndexes()
        {
            // Both the value dictionary and the aspect dictionary are replaced here.
            this.uniqueValuesDict = new Dictionary<int, string>(initialDictionarySize);
            this.textualPartsBelongingToUniqueValuesDict = new Dictionary<int, List<int>>(initialDictionarySize);
        }
        #endregion
        #region keep indexes alive method
        public void KeepIndexesAlive()
        {
            // Work is done only when 29 seconds or more have passed since the last search or since
            // construction. Otherwise the call returns at once.
            if (DateTime.Now.Subtract(lastQueryTime) >= TimeSpan.FromSeconds(29))
            {
                // Each lookup uses key 100 and ignores the result. Any exception raised by these
                // reads is swallowed, so this method never throws from them.
                try
                {
                    if (this.uniqueValuesDict != null && this.uniqueValuesDict.Count > 0)
                    {
                        string theString = null;
                        this.uniqueValuesDict.TryGetValue(100, out theString);
                    }
                    if (this.textualPartsBelongingToUniqueValuesDict != null && this.textualPartsBelongingToUniqueValuesDict.Count > 0)
                    {
                        List<int> theList = null;
                        this.textualPartsBelongingToUniqueValuesDict.TryGetValue(100, out theList);
                    }
                }
                catch
                {
                }
            }
        }
        #endregion
        #region finalize index method
        /// <summary>
        /// Meant to run after a bulk load done with sortListsNow false. Sorting must happen before
        /// any search, because ClusterBuilder binary-searches these lists. Always returns true.
        /// </summary>
        public bool FinalizeIndex(bool doGCCollect)
        {
            this.SortAspectToValueMapLists();
            this.FreeUnusedMemoryAllocations();
            if (doGCCollect)
            {
                GC.Collect();
            }
            return true;
        }
        #endregion
        #endregion
        #region sort aspect to value map lists method
        /// <summary>
        /// Sorts each list ascending in place, which meets the precondition of List.BinarySearch
        /// used by ClusterBuilder.CheckListsAheadForIntersect.
        /// </summary>
        public void SortAspectToValueMapLists()
        {
            if (this.textualPartsBelongingToUniqueValuesDict != null && this.textualPartsBelongingToUniqueValuesDict.Count > 0)
            {
                foreach (List<int> theList in this.textualPartsBelongingToUniqueValuesDict.Values)
                {
                    theList.Sort();
                }
            }
            return;
        }
        #endregion
        #region free unused memory allocations
        /// <summary>
        /// Shrinks each list to its exact count; a later add to any list will reallocate it.
        /// </summary>
        public void FreeUnusedMemoryAllocations()
        {
            if (this.textualPartsBelongingToUniqueValuesDict != null)
            {
                foreach (List<int> theList in this.textualPartsBelongingToUniqueValuesDict.Values)
                {
                    theList.Capacity = theList.Count;
                }
            }
            return;
        }
        #endregion
        #region serialize to stream method
        /// <summary>
        /// Layout written: a bool placeholder, the length-prefixed timestamp string, the value
        /// count, then each key and string pair, then the aspect count, then each key, list count
        /// and list of ints. The writer is flushed but never closed, so the stream stays open for
        /// the caller.
        /// </summary>
        public void SerializeToStream(Stream stream, string timeStamp)
        {
            //commence the stream
            BinaryWriter theWriter = new BinaryWriter(stream);
            theWriter.Write(false);
            theWriter.Write(timeStamp);

            if (this.uniqueValuesDict == null)
            {
                // A null dictionary is written as count zero, which DeserializeFromStream reads
                // back as an empty dictionary.
                theWriter.Write(0);
            }
            else
            {
                // Pairs are written in the dictionary's enumeration order, and nothing here
                // depends on that order when reading back.
                theWriter.Write(this.uniqueValuesDict.Count);
                foreach (KeyValuePair<int, string> kvPair in this.uniqueValuesDict)
                {
                    theWriter.Write(kvPair.Key);
                    theWriter.Write(kvPair.Value);
                }
            }

            if (this.textualPartsBelongingToUniqueValuesDict == null)
            {
                theWriter.Write(0);
            }
            else
            {
                theWriter.Write(this.textualPartsBelongingToUniqueValuesDict.Count);
                foreach (KeyValuePair<int, List<int>> kvPair in this.textualPartsBelongingToUniqueValuesDict)
                {
                    theWriter.Write(kvPair.Key);
                    theWriter.Write(kvPair.Value.Count);
                    foreach (int element in kvPair.Value)
                    {
                        // List elements are written in their current order. A list reloaded from
                        // this stream is sorted only if it was sorted when written.
                        theWriter.Write(element);
                    }
                }
            }
            theWriter.Flush();
            // The flag is a single byte at position 0, so writing true there replaces only the
            // placeholder. This needs a seekable stream, and the layout must start at position 0.
            // A stream cut short before this point still reads false.
            theWriter.BaseStream.Position = 0;
            theWriter.Write(true);
            theWriter.Flush();
            return;
        }
        #endregion
        #region de-serialize from stream method
        /// <summary>
        /// Rewinds to position 0, so the stream must be seekable. Both dictionaries are replaced
        /// only once the completion flag reads true. Truncated data or a repeated key makes a read
        /// or Dictionary.Add throw partway, and by then uniqueValuesDict may already be replaced.
        /// </summary>
        public bool DeserializeFromStream(Stream stream)
        {
            bool returnValue = false;
            stream.Position = 0;
            //commence the stream
            BinaryReader theReader = new BinaryReader(stream);

            // The completion flag and the timestamp are read so the reader moves past them; a
            // stream whose flag is false was never finished and is not loaded.
            bool writeCompleted = theReader.ReadBoolean();
            if (!writeCompleted)
                return false;
            string timeStamp = theReader.ReadString();

            int uniqueValuesDictCount = theReader.ReadInt32();
            // A stored count of zero produces an empty dictionary of the configured default size.
            if (uniqueValuesDictCount > 0)
            {
                this.uniqueValuesDict = new Dictionary<int, string>(uniqueValuesDictCount);
                for (int i = 0; i < uniqueValuesDictCount; i++)
                {
                    int key = theReader.ReadInt32();
                    string val = theReader.ReadString();
                    this.uniqueValuesDict.Add(key, val);
                }
            }
            else
            {
                this.uniqueValuesDict = new Dictionary<int, string>(this.initialDictionarySize);
            }

            // The same variable is reused, now holding the number of aspect entries.
            uniqueValuesDictCount = theReader.ReadInt32();
            if (uniqueValuesDictCount > 0)
            {
                this.textualPartsBelongingToUniqueValuesDict = new Dictionary<int, List<int>>(uniqueValuesDictCount);
                int valueListCount;
                for (int i = 0; i < uniqueValuesDictCount; i++)
                {
                    int key = theReader.ReadInt32();
                    valueListCount = theReader.ReadInt32();
                    List<int> val = null;
                    // A stored list of length zero becomes an empty list, not null, so later Sort
                    // and BinarySearch calls on it stay valid.
                    if (valueListCount > 0)
                    {
                        val = new List<int>(valueListCount);
                    }
                    else
                    {
                        val = new List<int>();
                    }

                    for (int j = 0; j < valueListCount; j++)
                    {
                        val.Add(theReader.ReadInt32());
                    }

                    this.textualPartsBelongingToUniqueValuesDict.Add(key, val);
                }
            }
            else
            {
                this.textualPartsBelongingToUniqueValuesDict = new Dictionary<int, List<int>>(this.initialDictionarySize);
            }

            // BinaryReader.Close also closes the underlying stream, so the caller cannot reuse it
            // after loading.
            theReader.Close();

            returnValue = true;
            return returnValue;
        }
        public bool DeserializeFromStream(Stream stream, HashSet<uint> deletedItems)
        {
            return DeserializeFromStream(stream);
        }
        #endregion
        #region try add value to index method
        /// <summary>
        /// Tries to add a textual value to the index.
        /// </summary>
        /// <param name="newValue">The new value.</param>
        /// <param name="sortListsNow">to sort the value lists contained in the textual aspect to value map, or not, when add values.</param>
        /// <returns>bool.</returns>
        public bool TryAddValueToIndex(InfoValueString newValue, bool sortListsNow, NormalizeProcess normProc)
        {
            // Returns false for a null value, an empty StartOrPreviousValue, or dictionaries that
            // are not allocated. Note that the check reads StartOrPreviousValue, while the rest of
            // the method works on CurrentValue.
            if (newValue != null && !string.IsNullOrEmpty(newValue.StartOrPreviousValue) && this.uniqueValuesDict != null && this.textualPartsBelongingToUniqueValuesDict != null)
            {
                // The optional process runs first and may change the value before the fixed
                // normalizations below.
                if(normProc != null)
                    normProc.RunOperation(newValue);

                // CurrentValue of the caller's object is overwritten with the normalized form, and
                // that form is what gets stored.
                newValue.CurrentValue = StringNormalization.NormalizeStringForGenericCompare(newValue.CurrentValue);
                newValue.CurrentValue = StringNormalization.NormalizeToTitleCaseLongString(newValue.CurrentValue);
                // The hash input is upper-cased, so two values that differ only in case after
                // normalization get the same hash. The second one added is then rejected as a
                // duplicate.
                int hashOfValue = Globals.ValueHasherGeneric.GetHashAsIntUnicode(newValue.CurrentValue.ToUpperInvariant(), newValue.Domain);

                string tempString = null;
                // An existing hash, from a repeat or a collision, leaves both dictionaries
                // untouched and returns false.
                if (!this.uniqueValuesDict.TryGetValue(hashOfValue, out tempString))
                {
                    this.uniqueValuesDict.Add(hashOfValue, newValue.CurrentValue);

                    // GetTextualAspectsFromValue upper-cases the value and strips spaces from
                    // values of three characters or fewer before splitting them into aspects.
                    TextualAspectGroup<int> aspectGroupObj = GetTextualAspectsFromValue(newValue.CurrentValue, hashOfValue, newValue.Domain);
                    // If no aspects come back, the value stays in uniqueValuesDict but the method
                    // still returns false. Such a value can only be found by exact match.
                    if (aspectGroupObj != null && aspectGroupObj.TextualAspects.Count > 0)
                    {
                        List<int> valueToHashMapList;
                        foreach (TextualAspect textAspect in aspectGroupObj.TextualAspects)
                        {
                            valueToHashMapList = null;

                            if (!this.textualPartsBelongingToUniqueValuesDict.TryGetValue(textAspect.HashOfTextPart, out valueToHashMapList))
                            {
                                // A new list holding one hash is already sorted.
                                valueToHashMapList = new List<int>(3);
                                valueToHashMapList.Add(hashOfValue);
                                this.textualPartsBelongingToUniqueValuesDict.Add(textAspect.HashOfTextPart, valueToHashMapList);
                            }
                            else
                            {
                                valueToHashMapList.Add(hashOfValue);
                                // Sorting after each append keeps lists ready for searching but
                                // costs a full sort per add. With false, FinalizeIndex or
                                // SortAspectToValueMapLists must run before searches.
                                if (sortListsNow && valueToHashMapList.Count > 1)
                                {
                                    valueToHashMapList.Sort();
                                }
                            }
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// As above, and counts the value in addedCount when it was added.
        /// </summary>
        public bool TryAddValueToIndex(InfoValueString newValue, bool sortListsNow, NormalizeProcess normProc, ref int addedCount)
        {
            // addedCount rises by one only when a value was actually stored with aspects.
            bool wasAdded = TryAddValueToIndex(newValue, sortListsNow, normProc);
            if (wasAdded)
            {
                addedCount++;
            }
            return wasAdded;
        }

        #endregion
        #region search for similar values method
        /// <summary>
        /// Searches for textual values that are similar to a specified value according to various aspects of matching (with an emphasis on fuzzy matching).
        /// </summary>
        /// <param name="sourceValue">The source value for search returning values "similar" to the source value.</param>
        /// <param name="maxNumCompares">The maximum number compares.</param>
        /// <param name="similarityThreshold">The minimum threshold a value is compared to in determining similarity of values being compared.</param>
        /// <param name="maxResultListSize">Maximum size of the results.</param>
        /// <returns>An object of type SearchResult, that hold a variable that specifies whether a match was detected, and also a generic list of objects of type x, which hold records similar to the value being searched for.</returns>
        public SearchResultGeneric SearchForSimilarValues(InfoValueString sourceValue, int maxNumCompares, double similarityThreshold, int maxResultListSize, NormalizeProcess sourceNormProc = null, NormalizeProcess targetNormProc = null)
        {
            // Resets the idle timer that KeepIndexesAlive checks.
            lastQueryTime = DateTime.Now;

            SearchResultGeneric returnResult = new SearchResultGeneric();
            returnResult.ResultItems = new List<ClusterItemGenericEvaluation>(100);
            FuzzyTextSearchSettings searchSettings = new FuzzyTextSearchSettings();

            // The source process changes the caller's sourceValue in place, before the length and
            // hash below are computed.
            if (sourceNormProc != null)
                sourceNormProc.RunOperation(sourceValue);

            searchSettings.ExactSimilarityThreshold = similarityThreshold;
            searchSettings.MaxResultListSize = maxResultListSize;
            searchSettings.NumberOfComparesLimit = maxNumCompares;

            // These thresholds set the share of aspects that must intersect. Lengths of 8 to 40
            // use 0.33. For example, a 20-character query with no spaces and no repeated aspect
            // gives 20 aspects; ClusterBuilder computes 0.33 × 20 = 6.6, truncates it to 6, and
            // rounds up to 7 because the remainder 0.6 is at least 0.2. Queries with 7 or fewer
            // aspects always need 2.
            if (sourceValue.CurrentValue.Length > 40)
            {
                searchSettings.SourceBasedFeaturesFoundThreshold = 0.4;
            }
            else if (sourceValue.CurrentValue.Length >= 8)
            {
                searchSettings.SourceBasedFeaturesFoundThreshold = 0.33;
            }
            else if (sourceValue.CurrentValue.Length > 4)
            {
                // Lengths 5 to 7 and lengths up to 4 both end with 0.15.
                searchSettings.SourceBasedFeaturesFoundThreshold = .15;
            }
            else
            {
                searchSettings.SourceBasedFeaturesFoundThreshold = .15;
            }
            

            // The query is hashed the same way it is indexed, which is run through the two
            // normalization steps used by TryAddValueToIndex and upper-cased with its domain.
            string normalizedSourceValue = StringNormalization.NormalizeToTitleCaseLongString(StringNormalization.NormalizeStringForGenericCompare(sourceValue.CurrentValue));
            int hashOfSourceValue = Globals.ValueHasherGeneric.GetHashAsIntUnicode(normalizedSourceValue.ToUpperInvariant(), sourceValue.Domain);
            string tempString = null;
            // An exact hit is added first with similarity 1.0 and relevance group 0. It therefore
            // counts toward maxResultListSize.
            if(this.uniqueValuesDict.TryGetValue(hashOfSourceValue, out tempString))
            {
                //perfect match detected!
                returnResult.ExactMatchDetected = true;

                //add result item to list
                ClusterItemGenericEvaluation item = new ClusterItemGenericEvaluation(this.infoTypesMap);

                // Guards against the evaluation object being created without a compare result.
                if (item.CompareResult == null)
                {
                    item.CompareResult = new GenericStringCompareResult();
                }
                item.CompareResult.Similarity = 1.0;
                item.CompareResult.RelevanceGroup = 0;
                item.OriginalTextualValue = tempString;
                item.Domain = sourceValue.Domain;
                item.HashOfNormalizedTextualValue = hashOfSourceValue;
                returnResult.ResultItems.Add(item);

            }

            // Built from the normalized query and its hash, so its aspects line up with those
            // stored by TryAddValueToIndex.
            TextualAspectGroup<int> sourceValueAspectGroupObj = GetTextualAspectsFromValue(normalizedSourceValue, hashOfSourceValue, sourceValue.Domain);

            // Passing true makes ClusterBuilder skip the query's own hash, so an exact hit is not
            // compared again as a fuzzy candidate.
            ClusterSet<int> clusterSetObj = GetClusterSetOfTextualValues(sourceValueAspectGroupObj, true, searchSettings);

            string targetStringFromLookup = null;
            ClusterItemGenericEvaluation prospectiveFuzzyMatchObj = null;

            // maxNumCompares caps how many cluster items are examined, in the order ClusterBuilder
            // returns them. maxResultListSize caps how many results are kept.
            for (int i = 0; i < clusterSetObj.ClusterItems.Count && i < maxNumCompares; i++)
            {
                if (returnResult.ResultItems.Count >= maxResultListSize)
                {
                    break; //list reached max size so don't spend time iterating more
                }
                targetStringFromLookup = null;
                // A hash missing from uniqueValuesDict leaves the string null, and the candidate
                // is then skipped by the emptiness check below.
                this.uniqueValuesDict.TryGetValue(clusterSetObj.ClusterItems[i].HashOfValue, out targetStringFromLookup);

                InfoValueString targetInfoValue = new InfoValueString();
                targetInfoValue.StartOrPreviousValue = targetStringFromLookup;
                if(targetNormProc != null)
                    targetNormProc.RunOperation(targetInfoValue);

                if (!string.IsNullOrEmpty(targetStringFromLookup))
                {
                    prospectiveFuzzyMatchObj = new ClusterItemGenericEvaluation(this.infoTypesMap);
                    prospectiveFuzzyMatchObj.OriginalTextualValue = targetStringFromLookup;
                    prospectiveFuzzyMatchObj.Domain = sourceValue.Domain;
                    prospectiveFuzzyMatchObj.HashOfNormalizedTextualValue = clusterSetObj.ClusterItems[i].HashOfValue;

                    CompareReferenceSetAttributeValueString theCompareReferenceSetAttributeValueString = new CompareReferenceSetAttributeValueString(false);
                    theCompareReferenceSetAttributeValueString.Source = sourceValue;
                    theCompareReferenceSetAttributeValueString.Target = targetInfoValue;

                    // CompareTextualValues rewrites CurrentValue on both the caller's sourceValue
                    // and the target. The lengths recorded next are therefore those of the
                    // upper-cased, normalized forms.
                    GenericStringCompareResult tempCompareResult = this.CompareTextualValues(theCompareReferenceSetAttributeValueString, false);
                    prospectiveFuzzyMatchObj.TextualValueNormalized = theCompareReferenceSetAttributeValueString.Target.CurrentValue;
                    prospectiveFuzzyMatchObj.CompareResult = tempCompareResult;
                    prospectiveFuzzyMatchObj.CompareResult.Similarity = tempCompareResult.Similarity;
                    prospectiveFuzzyMatchObj.LengthOfShortString = theCompareReferenceSetAttributeValueString.Source.CurrentValue.Length;
                    prospectiveFuzzyMatchObj.LengthOfLongString = theCompareReferenceSetAttributeValueString.Target.CurrentValue.Length;

                    // A threshold of zero or less keeps every candidate that was compared,
                    // whatever its similarity.
                    if (similarityThreshold <= 0)
                    {
                        returnResult.ResultItems.Add(prospectiveFuzzyMatchObj);
                    }
                    else if (prospectiveFuzzyMatchObj.CompareResult.Similarity >= similarityThreshold)
                    {
                        returnResult.ResultItems.Add(prospectiveFuzzyMatchObj);
                    }
                }
            }

            // Sorting is needed only when there are two or more items to order.
            if (returnResult.ResultItems.Count > 1)
            {
                returnResult.ResultItems.Sort(new ClusterItemGenericEvaluationSortBySimilarityDesc());
            }
            return returnResult;
        }

        /// <summary>
        /// When normalizeCase is false, both values are upper-cased first; when it is true, their
        /// case is left as it is. Both are then normalized in place on the reference set before the
        /// comparer runs.
        /// </summary>
        public GenericStringCompareResult CompareTextualValues(CompareReferenceSetAttributeValueString refSet, bool normalizeCase)
        {
            if (!normalizeCase)
            {
                refSet.Source.CurrentValue = refSet.Source.CurrentValue.ToUpperInvariant();
                refSet.Target.CurrentValue = refSet.Target.CurrentValue.ToUpperInvariant();
            }
            refSet.Source.CurrentValue = StringNormalization.NormalizeStringForGenericCompare(refSet.Source.CurrentValue);
            refSet.Target.CurrentValue = StringNormalization.NormalizeStringForGenericCompare(refSet.Target.CurrentValue);

            GenericStringCompareResult resultObj = RalvotroStringComparer.GetGenericStringSimilarity(refSet, null);

            return resultObj;
        }
        #endregion

        #region textual determination and comparison methods
        /// <summary>
        /// Gets a set of results pinpointing to values that were detected based on one of "textual-aspect"-based detection processes.
        /// </summary>
        /// <param name="aspectGroup">The object that contains information about what textual aspect parts to use, per the currently used aspect textual parts determination schemata.</param>
        /// <param name="skipExactValueHashIfFoundInList">To skip the hash of the exact source value if it is found among the referenced values.</param>
        /// <param name="searchSettings">The search settings that provide the threshold of textual aspects to be found.</param>
        /// <returns>An object that contains results of a cluster set.</returns>
        private ClusterSet<int> GetClusterSetOfTextualValues(TextualAspectGroup<int> aspectGroup, bool skipExactValueHashIfFoundInList, FuzzyTextSearchSettings searchSettings)
        {
            // Passing false for stopping early makes ClusterBuilder keep counting matching lists
            // after the required number is reached. Each AspectsDetectedCount then reflects every
            // later list checked.
            ClusterSet<int> clusterSetObj = ClusterBuilder.GetClusterBasedOnTextualAspects(this.textualPartsBelongingToUniqueValuesDict, aspectGroup, searchSettings.SourceBasedFeaturesFoundThreshold, skipExactValueHashIfFoundInList, false);

            return clusterSetObj;
        }
        /// <summary>
        /// Returns null for an empty value. The value is upper-cased before the check, so a null
        /// textValue throws instead.
        /// </summary>
        private TextualAspectGroup<int> GetTextualAspectsFromValue(string textValue, int hashOfTextValue, string domainIdentifier)
        {
            TextualAspectGroup<int> aspectGroupObj = null;
            textValue = textValue.ToUpperInvariant();
            if (!string.IsNullOrEmpty(textValue))
            {
                // Compaction applies to values of three characters or fewer. For example, "A B"
                // becomes "AB" and yields only "_AB" and "AB_". Left uncompacted, it would also
                // yield "A B" from the space position.
                aspectGroupObj = AspectIsolator.GetTextualAspectsShort(textValue, hashOfTextValue, domainIdentifier, true, 3);
            }
            return aspectGroupObj;
        }
        #endregion
        #endregion
    }
    #endregion
}
