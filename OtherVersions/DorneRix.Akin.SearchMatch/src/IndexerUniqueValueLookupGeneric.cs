/*
 * Keeps an in-memory index of unique normalized strings and finds stored strings that are similar
 * to a query. Each added value is normalized, title-cased and hashed in uppercase with its domain
 * into an int id. That id keys the stored string and is appended to a list for every character
 * fragment hash the string produces. A search builds the same fragments for the query and asks
 * ClusterBuilder for ids that share enough fragment lists. It then scores each candidate string
 * with AkinStringComparer and keeps those at or above the threshold. The fragment lists are
 * binary-searched during a search, so they must be sorted first, either by FinalizeIndex or by
 * adding with sortListsNow. Both dictionaries can be written to a stream and read back from it.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

using DorneRix.Akin.CommonAnalytics;
using DorneRix.Akin.CommonAnalytics.Compare;
using DorneRix.Akin.CommonTypes;
using DorneRix.Akin.ProcessManagement;
using DorneRix.Akin.SearchMatch.AspectIsolation;
using DorneRix.Akin.SearchMatch.ClusterGeneration;
using DorneRix.Akin.SearchMatch.FullTextSearch.SortingAndCompare;
using GrappleTypes = DorneRix.Akin.CommonTypes;
using DorneRix.Transformers;
using GrappleNormalize = DorneRix.Akin.CommonAnalytics;

namespace DorneRix.Akin.SearchMatch {
    public class IndexerUniqueValueLookupGeneric : IIndexer {
        private string indexName = null;
        private InformationTypesMap infoTypesMap = null;
        // dictionary(key-short hash code, text value)
        private Dictionary<int, string> uniqueValuesDict = null;
        // dictionary(key-textual aspect hash, list of value hashes)
        private Dictionary<int, List<int>> textualPartsBelongingToUniqueValuesDict = null;

        /// <summary>
        /// The chained constructor runs first and creates both dictionaries at the default size of
        /// 10000. A positive initSize therefore sets only the capacity used later by ClearIndexes
        /// and by empty sections in DeserializeFromStream.
        /// </summary>
        public IndexerUniqueValueLookupGeneric(string setIndexName, int initSize, InformationTypesMap setInfoTypesMap) : this(setIndexName, setInfoTypesMap) {
            if (initSize > 0) { initialDictionarySize = initSize; }
        }
        private int initialDictionarySize = 10000;

        /// <summary>
        /// Set at construction and on every search, and KeepIndexesAlive compares against it.
        /// </summary>
        private DateTime lastQueryTime = DateTime.Now;

        /// <summary>
        /// A null type map is rejected because every result item is built with it.
        /// </summary>
        public IndexerUniqueValueLookupGeneric(string setIndexName, InformationTypesMap setInfoTypesMap) {
            if (setInfoTypesMap == null) { throw (new ArgumentNullException("setInfoTypesMap")); }
            infoTypesMap = setInfoTypesMap;
            indexName = setIndexName;
            uniqueValuesDict = new Dictionary<int, string>(initialDictionarySize);
            textualPartsBelongingToUniqueValuesDict = new Dictionary<int, List<int>>(initialDictionarySize);
        }

        /// <summary>
        /// Both the value dictionary and the fragment map are replaced.
        /// </summary>
        public void ClearIndexes() {
            uniqueValuesDict = new Dictionary<int, string>(initialDictionarySize);
            textualPartsBelongingToUniqueValuesDict = new Dictionary<int, List<int>>(initialDictionarySize);
        }

        /// <summary>
        /// Once 29 seconds or more have passed since the last search, looks up key 100 in both
        /// dictionaries and discards the results, swallowing any exception. lastQueryTime is not
        /// updated here, so each later call repeats the lookups until a search runs.
        /// </summary>
        public void KeepIndexesAlive() {
            if ((DateTime.Now.Subtract(lastQueryTime)) >= TimeSpan.FromSeconds(29)) {
                try {
                    string str = null;
                    List<int> listOfPotentialHits = null;

                    if (uniqueValuesDict != null && uniqueValuesDict.Count > 0)
                        uniqueValuesDict.TryGetValue(100, out str);

                    if (textualPartsBelongingToUniqueValuesDict != null && textualPartsBelongingToUniqueValuesDict.Count > 0)
                        textualPartsBelongingToUniqueValuesDict.TryGetValue(100, out listOfPotentialHits);
                }
                catch {
                }
            }
        }

        /// <summary>
        /// Must run after bulk loading with sortListsNow off, because searches binary-search the
        /// fragment lists. Sorting happens before trimming, and the method always returns true.
        /// </summary>
        public bool FinalizeIndex(bool doGCCollect) {
            SortAspectToValueMapLists();
            FreeUnusedMemoryAllocations();
            if (doGCCollect) GC.Collect();
            return true;
        }

        public void SortAspectToValueMapLists() {
            if (textualPartsBelongingToUniqueValuesDict != null && textualPartsBelongingToUniqueValuesDict.Count > 0) {
                foreach (var item in textualPartsBelongingToUniqueValuesDict.Values) {
                    item.Sort();
                }
            }
        }

        public void FreeUnusedMemoryAllocations() {
            if (textualPartsBelongingToUniqueValuesDict != null) {
                foreach (var item in textualPartsBelongingToUniqueValuesDict.Values) {
                    // Trims each list's spare capacity, so adding to a list after this makes it
                    // reallocate.
                    item.Capacity = item.Count;
                }
            }
        }

        /// <summary>
        /// The layout is the completion flag, the time stamp, the value count followed by id and
        /// string pairs, then the fragment count followed by each fragment hash, its list length
        /// and its ids. The flag is written as false first and set to true only after everything
        /// has been flushed, so a write that stops partway leaves the stream marked incomplete.
        /// </summary>
        public void SerializeToStream(Stream stream, string timeStamp) {
            BinaryWriter valWriter = new BinaryWriter(stream);

            valWriter.Write(false);
            valWriter.Write(timeStamp);

            if (uniqueValuesDict == null)
                valWriter.Write(0);
            else {
                valWriter.Write(uniqueValuesDict.Count);

                foreach (var item in uniqueValuesDict) {
                    valWriter.Write(item.Key);
                    valWriter.Write(item.Value);
                }
            }

            if (textualPartsBelongingToUniqueValuesDict == null)
                valWriter.Write(0);
            else {
                valWriter.Write(textualPartsBelongingToUniqueValuesDict.Count);

                foreach (var item in textualPartsBelongingToUniqueValuesDict) {
                    valWriter.Write(item.Key);
                    valWriter.Write(item.Value.Count);

                    foreach (var item2 in item.Value) {
                        valWriter.Write(item2);
                    }
                }
            }

            valWriter.Flush();

            // Rewriting the flag at position 0 needs a seekable stream in which the record starts
            // at offset 0, which is also where DeserializeFromStream begins reading.
            valWriter.BaseStream.Position = 0;
            valWriter.Write(true);
            valWriter.Flush();
        }

        /// <summary>
        /// Replaces both dictionaries with the stream's contents and returns true, or returns false
        /// without touching them when the completion flag is false. BinaryReader.Close also closes
        /// the stream on both paths. Lists are restored in written order and are not re-sorted.
        /// </summary>
        public bool DeserializeFromStream(Stream stream) {
            bool didSucceed = false;

            stream.Position = 0;
            BinaryReader reader = new BinaryReader(stream);

            // A false completion flag means the stream is incomplete and nothing is loaded; the
            // time stamp is read only to move past it.
            bool success = reader.ReadBoolean();
            if (!success) {
                reader.Close();
                return didSucceed;
            }
            string timeStamp = reader.ReadString();

            int count = reader.ReadInt32();

            // A zero count gives an empty dictionary at the default size rather than one sized
            // from the stream.
            if (count > 0) {
                uniqueValuesDict = new Dictionary<int, string>(count);

                for (int i = 0; i < count; i++) {
                    // Dictionary.Add throws on a repeated key, so a stream holding duplicate ids
                    // stops loading with an exception.
                    uniqueValuesDict.Add(reader.ReadInt32(), reader.ReadString());
                }
            }
            else
                uniqueValuesDict = new Dictionary<int, string>(initialDictionarySize);

            count = reader.ReadInt32();

            if (count > 0) {
                textualPartsBelongingToUniqueValuesDict = new Dictionary<int, List<int>>(count);

                for (int i = 0; i < count; i++) {
                    int itemKey = reader.ReadInt32();
                    int itemCount = reader.ReadInt32();
                    List<int> listOfLinkedValues = null;

                    if (itemCount > 0)
                        listOfLinkedValues = new List<int>(itemCount);
                    else
                        listOfLinkedValues = new List<int>();

                    for (int j = 0; j < itemCount; j++) {
                        listOfLinkedValues.Add(reader.ReadInt32());
                    }

                    textualPartsBelongingToUniqueValuesDict.Add(itemKey, listOfLinkedValues);
                }
            }
            else
                textualPartsBelongingToUniqueValuesDict = new Dictionary<int, List<int>>(initialDictionarySize);

            reader.Close();

            didSucceed = true;
            return didSucceed;
        }

        public bool DeserializeFromStream(Stream stream, HashSet<uint> deletedItems) {
            return DeserializeFromStream(stream);
        }

        /// <summary>
        /// Returns true only when the value's id was not yet stored and its text produced at least
        /// one fragment. A value whose id is already present, whether from the same text or from
        /// other text with the same hash, is not added. A new value that yields no fragments stays
        /// in the value dictionary but the method returns false.
        /// </summary>
        public bool TryAddValueToIndex(GrappleTypes.InfoValueString newValue, bool sortListsNow, NormalizeProcess normProc) {
            if (newValue != null && !string.IsNullOrEmpty(newValue.StartOrPreviousValue)) {
                if (uniqueValuesDict != null && textualPartsBelongingToUniqueValuesDict != null) {
                    // ADD TO TEXT STRING REPOSITORY
                    if (normProc != null) { normProc.RunOperation(newValue); }
                    // SearchForSimilarValues applies the same two normalizations and the same
                    // uppercase hashing to the query, so equal text maps to the same id on both
                    // sides.
                    newValue.CurrentValue = GrappleNormalize.StringNormalization.NormalizeStringForGenericCompare(newValue.CurrentValue);
                    newValue.CurrentValue = GrappleNormalize.StringNormalization.NormalizeToTitleCaseLongString(newValue.CurrentValue);

                    int valueId = DorneRix.Akin.CommonTypes.Globals.ValueHasherGeneric.GetHashAsIntUnicode(newValue.CurrentValue.ToUpperInvariant(), newValue.Domain);
                    string tempStr = null;

                    // ADD TO UNIQUE VALUE LOOKUP DICTIONARY
                    if (!uniqueValuesDict.TryGetValue(valueId, out tempStr)) {
                        // The stored text keeps the normalized, title-cased form rather than the
                        // uppercase form used for hashing.
                        uniqueValuesDict.Add(valueId, newValue.CurrentValue);

                        // Fragments are taken from the uppercased value. For example, 'Ab' gives
                        // '_AB' and 'AB_', and the id is appended to the list for each of those
                        // two hashes.
                        TextualAspectGroup<int> textAspect = GetTextualAspectsFromValue(newValue.CurrentValue, valueId, newValue.Domain);

                        // ADD TO TEXT ASSET INDEXING CACHES
                        if (textAspect != null && textAspect.TextualAspects.Count > 0) {
                            List<int> listOfLinkedValues = null;

                            foreach (var item in textAspect.TextualAspects) {
                                listOfLinkedValues = null;

                                if (!textualPartsBelongingToUniqueValuesDict.TryGetValue(item.HashOfTextPart, out listOfLinkedValues)) {
                                    listOfLinkedValues = new List<int>(3);
                                    listOfLinkedValues.Add(valueId);
                                    textualPartsBelongingToUniqueValuesDict.Add(item.HashOfTextPart, listOfLinkedValues);
                                }
                                else {
                                    listOfLinkedValues.Add(valueId);
                                    // Sorting after every append keeps lists searchable without
                                    // FinalizeIndex, but it costs a full sort per fragment. A
                                    // fragment that repeats within one value, as 'AAA' does in
                                    // 'AAAA', adds the id to its list once per occurrence.
                                    if (sortListsNow && listOfLinkedValues.Count > 1) { listOfLinkedValues.Sort(); }
                                }
                            }
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Searches with the computed id and with exact matches included.
        /// </summary>
        public SearchResultGeneric SearchForSimilarValues(GrappleTypes.InfoValueString sourceValue, int maxNumCompares, float similarityThreshold,
                int maxResultListSize, DorneRix.Transformers.NormalizeProcess sourceNormProc, DorneRix.Transformers.NormalizeProcess targetNormProc) {
            return SearchForSimilarValues(sourceValue, null, false, maxNumCompares, similarityThreshold, maxResultListSize, sourceNormProc, targetNormProc);
        }

        /// <summary>
        /// The source normalization runs on the caller's sourceValue itself, and
        /// CompareTextualValues later rewrites its CurrentValue, so the search changes the caller's
        /// object.
        /// </summary>
        public SearchResultGeneric SearchForSimilarValues(GrappleTypes.InfoValueString sourceValue, int? valHashOverride, bool skipExactMatch, 
                int maxNumCompares, float similarityThreshold, int maxResultListSize, DorneRix.Transformers.NormalizeProcess sourceNormProc, DorneRix.Transformers.NormalizeProcess targetNormProc) {

            lastQueryTime = DateTime.Now;

            SearchResultGeneric result = new SearchResultGeneric();
            result.ResultItems = new List<GrappleTypes.ClusterItemGenericEvaluation>(100);

            FuzzyTextSearchSettings searchSettings = new FuzzyTextSearchSettings();

            if (sourceNormProc != null) { sourceNormProc.RunOperation(sourceValue); }

            searchSettings.ExactSimilarityThreshold = similarityThreshold;
            searchSettings.MaxResultListSize = maxResultListSize;
            searchSettings.NumberOfComparesLimit = maxNumCompares;

            // The share of query fragments a candidate must have grows with length: 0.4 above 40
            // characters, 0.33 from 8 to 40, and 0.15 otherwise. This value feeds ClusterBuilder,
            // not the final similarity check. Example: a value whose normalized form gives 10
            // distinct fragments needs 0.33 × 10 = 3.3 matching lists, which rounds up to 4.
            if (sourceValue.CurrentValue.Length > 40)
                searchSettings.SourceBasedFeaturesFoundThreshold = 0.4f;
            else if (sourceValue.CurrentValue.Length >= 8)
                searchSettings.SourceBasedFeaturesFoundThreshold = 0.33f;
            else if (sourceValue.CurrentValue.Length > 4)
                searchSettings.SourceBasedFeaturesFoundThreshold = 0.15f;
            else
                searchSettings.SourceBasedFeaturesFoundThreshold = 0.15f;

            int id = 0;
            string normalizedSource = GrappleNormalize.StringNormalization.NormalizeStringForGenericCompare(sourceValue.CurrentValue);
            normalizedSource = GrappleNormalize.StringNormalization.NormalizeToTitleCaseLongString(normalizedSource);

            // Without an override, the id is derived exactly as in TryAddValueToIndex, so an
            // identical stored string is found by direct lookup.
            if (!valHashOverride.HasValue)
                id = DorneRix.Akin.CommonTypes.Globals.ValueHasherGeneric.GetHashAsIntUnicode(normalizedSource.ToUpperInvariant(), sourceValue.Domain);
            else
                id = valHashOverride.Value;

            string tempStr = null;
            GrappleTypes.ClusterItemGenericEvaluation cluItem = null;

            // An exact hit is reported with similarity 1 and relevance group 0 without running the
            // comparer, and it counts toward maxResultListSize.
            if (!skipExactMatch && uniqueValuesDict.TryGetValue(id, out tempStr)) {

                result.ExactMatchDetected = true;

                // PERFORM COMPARE
                cluItem = new GrappleTypes.ClusterItemGenericEvaluation(infoTypesMap);
                if (cluItem.CompareResult == null) { cluItem.CompareResult = new CommonTypes.GenericStringCompareResult(); }
                cluItem.CompareResult.Similarity = 1f;
                cluItem.CompareResult.RelevanceGroup = 0;

                cluItem.OriginalTextualValue = tempStr;
                cluItem.Domain = sourceValue.Domain;
                cluItem.HashOfNormalizedTextualValue = id;

                result.ResultItems.Add(cluItem);
            }

            // GENERATE ASPECTS FOR STRING COMPARE
            TextualAspectGroup<int> textAspects = GetTextualAspectsFromValue(normalizedSource, id, sourceValue.Domain);

            // CONVERT ASPECTS TO CLUSTER
            ClusterSet<int> cluster = GetClusterSetOfTextualValues(textAspects, true, searchSettings);

            string compareValue = null;
            CommonTypes.ClusterItemGenericEvaluation clusterItem = null;

            // ITERATE THROUGH CLUSTER AND COMPARE!
            for (int i = 0; i < cluster.ClusterItems.Count && i < maxNumCompares; i++) {
                // Candidates are taken in ClusterItemSorterDesc order. The loop ends after
                // maxNumCompares candidates, or once the result list, including any exact match,
                // is full.
                if (result.ResultItems.Count >= maxResultListSize) break;

                compareValue = null;
                uniqueValuesDict.TryGetValue(cluster.ClusterItems[i].ValueId, out compareValue);

                GrappleTypes.InfoValueString targetValue = new GrappleTypes.InfoValueString();
                targetValue.StartOrPreviousValue = compareValue;

                if (targetNormProc != null) { targetNormProc.RunOperation(targetValue); }

                // An id with no stored string is skipped, but it still uses up one of the
                // maxNumCompares candidates.
                if (!string.IsNullOrEmpty(compareValue)) {
                    clusterItem = new GrappleTypes.ClusterItemGenericEvaluation(infoTypesMap);
                    clusterItem.OriginalTextualValue = compareValue;
                    clusterItem.Domain = sourceValue.Domain;
                    clusterItem.HashOfNormalizedTextualValue = cluster.ClusterItems[i].ValueId;
                    
                    CompareReferenceSetAttributeValueString refSet = new CompareReferenceSetAttributeValueString(false);
                    refSet.Source = sourceValue;
                    refSet.Target = targetValue;

                    // PERFORM COMPARE
                    GrappleTypes.GenericStringCompareResult cmpResult = CompareTextualValues(refSet, false);

                    // The lengths and normalized text are read after the compare, because
                    // CompareTextualValues uppercases and normalizes both values in place.
                    clusterItem.TextualValueNormalized = refSet.Target.CurrentValue;
                    clusterItem.CompareResult = cmpResult;
                    clusterItem.CompareResult.Similarity = cmpResult.Similarity;
                    clusterItem.LengthOfShortString = refSet.Source.CurrentValue.Length;
                    clusterItem.LengthOfLongString = refSet.Target.CurrentValue.Length;

                    // APPLY CONSTRAINTS
                    if (similarityThreshold <= 0) {
                        // A threshold of zero or below keeps every compared candidate.
                        result.ResultItems.Add(clusterItem);
                    }
                    else if (clusterItem.CompareResult.Similarity >= similarityThreshold) {
                        result.ResultItems.Add(clusterItem);
                    }
                }
            }

            // SORT ON SIMILARITY IN DESCENDING ORDER
            if (result.ResultItems.Count > 1) {
                result.ResultItems.Sort(new ClusterItemGenericEvaluationSortBySimilarityDesc());
            }

            return result;
        }

        public bool GetValueExists(int valueHash) {
            if (uniqueValuesDict != null) {
                string val = null;
                if (uniqueValuesDict.TryGetValue(valueHash, out val)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// With normalizeCase false, both values are uppercased before the generic normalization,
        /// so the comparer sees case-folded strings. In either case both refSet values are
        /// overwritten.
        /// </summary>
        public GrappleTypes.GenericStringCompareResult CompareTextualValues(CompareReferenceSetAttributeValueString refSet, bool normalizeCase) {
            GrappleTypes.GenericStringCompareResult result = null;

            if(!normalizeCase) {
                refSet.Source.CurrentValue = refSet.Source.CurrentValue.ToUpperInvariant();
                refSet.Target.CurrentValue = refSet.Target.CurrentValue.ToUpperInvariant();
            }

            // NORMALIZE SPECIALS
            refSet.Source.CurrentValue = GrappleNormalize.StringNormalization.NormalizeStringForGenericCompare(refSet.Source.CurrentValue);
            refSet.Target.CurrentValue = GrappleNormalize.StringNormalization.NormalizeStringForGenericCompare(refSet.Target.CurrentValue);

            // PERFORM COMPARE
            result = AkinStringComparer.GetGenericStringSimilarity(refSet, null);

            return result;
        }
        
        /// <summary>
        /// Fresh scratch sets are made on every call. stopEarlyIfEnoughDetected is false, so each
        /// candidate carries its full count of matching fragment lists. Passing
        /// skipExactValueHashIfFoundInList as true keeps the query's own id out of the candidates,
        /// so an exact match is listed at most once, and not at all when skipExactMatch is set.
        /// </summary>
        private ClusterSet<int> GetClusterSetOfTextualValues(TextualAspectGroup<int> aspectGroup, bool skipExactValueHashIfFoundInList, FuzzyTextSearchSettings searchSettings) {
            HashSet<int> valuesAlreadyAddedReUsableHashSet = new HashSet<int>();
            HashSet<int> hashesAlreadyIntersectedReUsableHashset = new HashSet<int>();

            ClusterSet<int> result = ClusterBuilder.GetClusterBasedOnTextualAspects<int>(textualPartsBelongingToUniqueValuesDict, aspectGroup,
                                                searchSettings.SourceBasedFeaturesFoundThreshold, skipExactValueHashIfFoundInList, false,
                                                valuesAlreadyAddedReUsableHashSet, hashesAlreadyIntersectedReUsableHashset);
            return result;
        }

        /// <summary>
        /// Uppercasing matches the case used when the id was hashed and when fragments were
        /// indexed. Compaction strips blanks from values of at most 3 characters, so 'A B' becomes
        /// 'AB'. An empty value returns null, and ClusterBuilder throws for a null group or one
        /// with no fragments.
        /// </summary>
        private TextualAspectGroup<int> GetTextualAspectsFromValue(string textValue, int hashOfTextValue, string domainIdentifier) {
            TextualAspectGroup<int> response = null;
            textValue = textValue.ToUpperInvariant();

            if (!string.IsNullOrEmpty(textValue)) {
                response = AspectIsolator.GetShortItemTextualAspects(textValue, hashOfTextValue, domainIdentifier, true, 3);
            }

            return response;
        }
    }
}
