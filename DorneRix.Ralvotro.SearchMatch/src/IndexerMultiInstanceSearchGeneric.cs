/*
 * Keeps an in-memory lookup index: each textual value is normalized, hashed with its domain into a
 * long key, and stored with its instance ids, item types and file extension. A second map lists,
 * for the hash of each textual aspect cut from a value, the value hashes that hold it. Fuzzy
 * search cuts the search text into aspects the same way, gathers candidates through that map,
 * compares them, and returns filtered, sorted results after any exact-hash hit. Batches may run on
 * worker threads whose per-slot dictionaries are merged once every slot reads free. Aspect lists
 * must be sorted before search. One binary layout is both written and read back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.Ralvotro.CommonAnalytics.Compare;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Transformers;
using DorneRix.Ralvotro.CommonTypes.SortingAndCompare;
using DorneRix.Ralvotro.SearchMatch.Analysis;
using DorneRix.Ralvotro.SearchMatch.AspectIsolation;
using DorneRix.Ralvotro.SearchMatch.ClusterGeneration;

namespace DorneRix.Ralvotro.SearchMatch
{
    /// <summary>
    /// Holds three live structures: the value map keyed by value hash, the aspect map from aspect
    /// hash to value hashes, and a per-aspect count used to size aspect lists. The two term maps
    /// are only loaded from a stream, written back, sorted and probed. The status field gates the
    /// work: searches and id lookups run only when it is Ready, and batch adds start only from
    /// Empty or Ready.
    /// </summary>
    public class IndexerMultiInstanceSearchGeneric : IValueLookupIndex
    {
        #region Private Members

        /// <summary>
        /// Removed from the search text when SearchForTextualValue is asked for the compacted
        /// value, so "NEW YORK" is looked up as "NEWYORK".
        /// </summary>
        private const string BlankSpace = " ";

        /// <summary>
        /// Handed to every TextualValueDictionaryEntryLong and ClusterItemGenericEvaluation created
        /// here. The constructor does not check it for null.
        /// </summary>
        private InformationTypesMap infoTypesMap;

        /// <summary>
        /// Called once per value entry during deserialization to create the item types object that
        /// the stored flags are loaded into. The constructor rejects null for this reason.
        /// </summary>
        private CreateNewFilterItemTypesObjectDelegate createNewFilterItemTypesObjectCallback;

        //Index Name
        private string indexName;

        private readonly object lockObj = new object();

        //SearchSettings

        private int maxClusterSize = 100;
        /// <summary>
        /// Starting capacity of a new aspect list created by AddTextualValueToIndex when no list
        /// exists yet for that aspect hash.
        /// </summary>
        private int initialTextualPartListSize = 10;
        /// <summary>
        /// Starting capacity for the value maps, both shared and per-slot, and for the temporary
        /// entry list built during a batch add.
        /// </summary>
        private int longTextValueDictSize = 100000;
        /// <summary>
        /// Starting capacity for the aspect count maps and for the aspect map whenever it is
        /// recreated empty.
        /// </summary>
        private int longTextualValuePartsDictSize = 100000;

        /// <summary>
        /// Capacity used for the two term maps when a deserialized stream holds no records for
        /// them.
        /// </summary>
        private int initialDictionarySize = 10000;

        /// <summary>
        /// Set to Building while adds run, to Ready when they finish, and to Error when a batch
        /// worker catches an exception. Searches and id lookups need Ready. Batch adds need Empty
        /// or Ready.
        /// </summary>
        private StatusOfIndex statusOfIndexes = StatusOfIndex.Empty;
        /// <summary>
        /// Optional progress sink. When null, every progress step in the batch worker is skipped.
        /// </summary>
        public ProgressOfProcess ProgressOfIndexing;

        /// <summary>
        /// Only stored and returned by QueryTimeTracing within this class.
        /// </summary>
        private bool queryTimeTracing;
        /// <summary>
        /// One flag per worker slot. The dispatcher clears a slot's flag before starting a thread
        /// on it, and the worker sets it back to true when it ends, even after an error. Both the
        /// search for a free slot and the final wait poll these flags.
        /// </summary>
        private DorneRix.Ralvotro.CommonTypes.VolatileBoolean[] threadsAvailable;

        /// <summary>
        /// Per-slot aspect counts, indexed by worker slot. After all workers finish they are summed
        /// key by key into the shared count map.
        /// </summary>
        private List<Dictionary<int, int>> aspectsOfValuesStatisticsDictThread;

        /// <summary>
        /// Per-slot value maps. Each is created lazily by the first add on its slot, then merged
        /// into the shared value map, where ids are appended to entries that already exist.
        /// </summary>
        private List<Dictionary<long, TextualValueDictionaryEntryLong>>
            longTextualValueRefDictThread;

        /// <summary>
        /// Per-slot aspect maps. Their lists are appended to the shared lists during the merge, so
        /// the shared lists stay unsorted and may hold duplicates until a sort-and-dedupe pass
        /// runs.
        /// </summary>
        private List<Dictionary<int, List<long>>> textualPartsBelongingToLongTextualValuesDictThread;

        /// <summary>
        /// Counts, per aspect hash, how many aspects were cut across the values of the last batch.
        /// A single-threaded batch replaces the map; the threaded merge adds to it. The counts set
        /// the starting capacity of each aspect list.
        /// </summary>
        private Dictionary<int, int> aspectsOfValuesStatisticsDict;
        /// <summary>
        /// Updated during single-threaded batch adds to the id of each non-null item processed, so
        /// it ends as the last item's id. It is written to and restored from the stream.
        /// </summary>
        private long idOfLastInstanceIndexed;

        /// <summary>
        /// Main map from the hash of a normalized value, domain included, to its entry. Fuzzy
        /// candidates, exact hits and instance id lookups all resolve through it.
        /// </summary>
        private Dictionary<long, TextualValueDictionaryEntryLong>
            longTextualValueRefDict;

        /// <summary>
        /// Maps an aspect hash to the hashes of the values that produced that aspect.
        /// ClusterBuilder reads it to gather fuzzy candidates, and the lists need ascending order
        /// for that.
        /// </summary>
        private Dictionary<int, List<long>> textualPartsBelongingToLongTextualValuesDict;


        /// <summary>
        /// Within this class it is filled only by DeserializeFromStream, written by
        /// SerializeToStream, and probed by KeepIndexesAlive. It stays null until a stream is read.
        /// </summary>
        private Dictionary<int, TermEntry> termsDictionary;

        /// <summary>
        /// Like the terms map, this is only loaded from a stream. Here each aspect hash maps to int
        /// term hashes instead of long value hashes. The sort methods check it for null before
        /// using it.
        /// </summary>
        private Dictionary<int, List<int>> textualPartsBelongingToUniqueTermsDict;

        /// <summary>
        /// event that triggers when the index has a change of status
        /// </summary>
        public event StatusChanged IndexedStatusChangedEvent;

        /// <summary>
        /// indicates the id of the last Datavalue indexed.  This is extremely useful for indexing when autoregeneration of the index is on  If this value is set to 0, it means we need to reindex entirely.  
        /// </summary>
        public long IdOfLastInstanceIndexed
        {
            get
            {
                return idOfLastInstanceIndexed;
            }
            set
            {
                idOfLastInstanceIndexed = value;
            }
        }

        /// <summary>
        /// indicates the status of this index
        /// </summary>
        public StatusOfIndex StatusOfIndexes
        {
            get
            {
                return statusOfIndexes;
            }
            set
            {
                // Assigning status here does not raise IndexedStatusChangedEvent. Only the batch
                // add paths raise it, and only when they reach Ready.
                statusOfIndexes = value;
            }
        }

        public bool QueryTimeTracing
        {
            get
            {
                return queryTimeTracing;
            }
            set
            {
                queryTimeTracing = value;
            }
        }


        #endregion Private Members

        #region Constructor

        /// <summary>
        /// class constructor.
        /// Initializes the search dictionary for a given index
        /// </summary>
        /// <param name="setIndexName">the given index name</param>
        public IndexerMultiInstanceSearchGeneric(string setIndexName, CreateNewFilterItemTypesObjectDelegate setCreateNewFilterItemTypesObjectCallback, InformationTypesMap setInfoTypesMap)
        {
            // Only the value map, the count map and the aspect map are created here. The term maps
            // stay null until a stream is read, which is why serialization, sorting and keep-alive
            // check them for null.
            indexName = setIndexName;
            longTextualValueRefDict = new Dictionary<long, TextualValueDictionaryEntryLong>(longTextValueDictSize);
            aspectsOfValuesStatisticsDict = new Dictionary<int, int>(longTextualValuePartsDictSize);
            textualPartsBelongingToLongTextualValuesDict =
                new Dictionary<int, List<long>>(longTextualValuePartsDictSize);
            // Checked after the first fields are assigned. A null callback still leaves no usable
            // object, because the exception aborts construction.
            if (setCreateNewFilterItemTypesObjectCallback == null) throw new ArgumentNullException("setCreateNewFilterItemTypesObjectCallback");
            createNewFilterItemTypesObjectCallback = setCreateNewFilterItemTypesObjectCallback;
            // Stored as given and shared with every entry and result item this index creates.
            infoTypesMap = setInfoTypesMap;
        }
        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// touches values in the search indexes when no query has been run for a while
        /// </summary>
        public void KeepIndexesAlive()
        {
            //touch values in the index if the index has not been touched in 29 seconds
            if (DateTime.Now.Subtract(lastQueryTime) > TimeSpan.FromSeconds(29))
            {
                // Runs only when more than 29 seconds have passed since lastQueryTime. Only
                // SearchForTextualValue updates that time, so repeated calls without searches keep
                // probing.
                try
                {
                    // Each map is probed only when it exists and is not empty. The lookup with key
                    // 100 is made for its access alone, and its result is thrown away.
                    if ((longTextualValueRefDict != null) && (longTextualValueRefDict.Count > 0))
                    {
                        TextualValueDictionaryEntryLong x = null;
                        longTextualValueRefDict.TryGetValue(100, out x);
                    }
                    if ((textualPartsBelongingToLongTextualValuesDict != null) && (textualPartsBelongingToLongTextualValuesDict.Count > 0))
                    {
                        List<long> x = null;
                        textualPartsBelongingToLongTextualValuesDict.TryGetValue(100, out x);
                    }

                    if ((termsDictionary != null) && (termsDictionary.Count > 0))
                    {
                        TermEntry ti = null;
                        termsDictionary.TryGetValue(100, out ti);
                    }
                    if ((textualPartsBelongingToUniqueTermsDict != null) && (textualPartsBelongingToUniqueTermsDict.Count > 0))
                    {
                        List<int> li = null;
                        textualPartsBelongingToUniqueTermsDict.TryGetValue(100, out li);
                    }
                }
                catch
                {
                    //eat all exceptions
                }
            }
        }

        /// <summary>
        /// Always returns true. It is the step to call after a threaded add run with
        /// suppressFinalize, because only then are merged aspect lists still unsorted and instance
        /// id lists possibly duplicated.
        /// </summary>
        public bool FinalizeIndex(bool doGCCollect)
        {
            // Sorts and dedupes, so lists left unsorted or duplicated by a threaded add with
            // finalize suppressed are made ready for search.
            SortAndDedupeTextualValueHashLists();
            // Instance id lists are rebuilt as new list objects here. Result items from earlier
            // searches keep references to the old lists.
            SortAndDedupeInstanceIdLists();
            if (doGCCollect)
            {
                // Optional full collection, useful after the merge and dedupe passes have dropped
                // their large temporary lists.
                GC.Collect();
            }
            return true;
        }

        /// <summary>
        /// time of the last query run against the index
        /// </summary>
        private DateTime lastQueryTime = DateTime.Now;

        /// <summary>
        /// writes a indexer to a stream, for later retrieval
        /// </summary>
        /// <param name="stream">stream to which we are saving</param>
        /// <param name="timeStamp">timestamp of indexer</param>
        public void SerializeToStream(Stream stream, string timeStamp)
        {
            // The writer is not disposed, so the stream stays open. The stream must be seekable,
            // because the first byte is rewritten at the end.
            var bw = new BinaryWriter(stream);

            //this is block in which we want to record global information
            //Write out placeholder first, reading back in, this will indicate whether or not the
            //deserialization has completed
            bw.Write(false);
            // The reader skips this timestamp. It only takes up space in the layout and must still
            // be written so the field order matches.
            bw.Write(timeStamp);
            bw.Write(idOfLastInstanceIndexed);
            bw.Write((int)statusOfIndexes);
            // Each value record follows in this order: long key, domain string, extension string,
            // int flag count, that many bools, text string, int id count, then the ids.
            // BinaryWriter throws on a null string, which leaves the leading flag false.
            bw.Write(longTextualValueRefDict.Count);

            foreach (var kvp in longTextualValueRefDict)
            {
                bw.Write(kvp.Key);
                bw.Write(kvp.Value.DomainIdentifier);
                bw.Write(kvp.Value.FileExtension);
                bw.Write(kvp.Value.ItemTypes.TypesContained.Length);
                foreach( var itemTypeIsContained in kvp.Value.ItemTypes.TypesContained)
                {
                    bw.Write(itemTypeIsContained);
                }

                bw.Write(kvp.Value.TextualValue);
                if(kvp.Value.InstanceIdsOfTextualValue == null)
                {
                    bw.Write(0);
                }else
                {
                    bw.Write(kvp.Value.InstanceIdsOfTextualValue.Count);
                    foreach (uint iId in kvp.Value.InstanceIdsOfTextualValue)
                    {
                        // Ids are written as int and read back as UInt32. The four bytes are the
                        // same, so 4000000000 is stored as a negative int and still reads back as
                        // 4000000000.
                        bw.Write((int)iId);
                    }
                }
            }

            //write the aspect dictionary
            if (textualPartsBelongingToLongTextualValuesDict == null)
            {
                // A null map is written as count 0. The reader then creates an empty map with the
                // default capacity, so null and empty both load as empty.
                bw.Write(0);
            }
            else
            {
                bw.Write(textualPartsBelongingToLongTextualValuesDict.Count);
                foreach (var kvp in textualPartsBelongingToLongTextualValuesDict)
                {
                    bw.Write(kvp.Key);
                    // Each aspect record is the int aspect hash, the int list length, then that
                    // many long value hashes, in list order.
                    bw.Write(kvp.Value.Count);
                    foreach (long dHash in kvp.Value)
                    {
                        bw.Write(dHash);
                    }
                }

            }
            //write the term entry lookup dictionary
            if (termsDictionary == null)
            {
                bw.Write(0);
            }
            else
            {
                bw.Write(termsDictionary.Count);
                foreach (var kvp in termsDictionary)
                {
                    bw.Write(kvp.Key);
                    // Each term record is the int key, the entry type as int, the related term
                    // count, then the int term hashes.
                    bw.Write((int)kvp.Value.EntryType);
                    bw.Write(kvp.Value.RelatedTerms.Count);
                    foreach (int udHash in kvp.Value.RelatedTerms)
                    {
                        bw.Write(udHash);
                    }
                }
            }

            if (textualPartsBelongingToUniqueTermsDict == null)
            {
                bw.Write(0);
            }
            else
            {
                // Same record shape as the aspect map, but the listed hashes are int.
                bw.Write(textualPartsBelongingToUniqueTermsDict.Count);
                foreach (var kvp in textualPartsBelongingToUniqueTermsDict)
                {
                    bw.Write(kvp.Key);
                    bw.Write(kvp.Value.Count);
                    foreach (int udHash in kvp.Value)
                    {
                        bw.Write(udHash);
                    }
                }
            }
            bw.Flush();
            //write out true at the start to indicate that the file was properly written
            bw.BaseStream.Position = 0;
            // Rewinds to position 0 and overwrites the leading false with true. A stream that was
            // not written from offset 0 has some other byte overwritten. Afterwards the position
            // is 1, not the end of the stream.
            bw.Write(true);
            bw.Flush();
        }

        /// <summary>
        /// Deserialize a indexer from a stream
        /// </summary>
        /// <param name="stream"></param>
        public bool DeserializeFromStream(Stream stream)
        {
            // Passes no deleted set, so every stored instance id is kept.
            return DeserializeFromStream(stream, null);
        }

        /// <summary>
        /// Deserialize a indexer from a stream
        /// </summary>
        /// <param name="stream"></param>
        public bool DeserializeFromStream(Stream stream, HashSet<uint> deletedItems)
        {
            bool success = false;
            // Reading always starts from offset 0, so the index must sit at the start of a
            // seekable stream.
            stream.Position = 0;
            var br = new BinaryReader(stream);
            // The completion flag is read to move past it. Its value does not affect what follows.
            bool placehldr = br.ReadBoolean();	//legacy serilaization placeholder
            // The timestamp is read and discarded.
            br.ReadString();
            idOfLastInstanceIndexed = br.ReadInt64();
            statusOfIndexes = (StatusOfIndex)br.ReadInt32();
            // These previous-value holders drive one rule used in every list below: a value equal
            // to the one just read is skipped. For example, ids 5,5,7 load as 5,7, but 5,7,5 keeps
            // both 5s, and a 0 read first is dropped because the holder starts at 0.
            int prevTermHash = 0;
            int termHash = 0;
            uint dId = 0;
            uint prevDId = 0;

            long hshVal = 0;
            long prevHshVal = 0;


            //get count of index records for textual value reference
            int recordCount = br.ReadInt32();
            // With records present, the map is sized to the exact count read. Otherwise a fresh
            // map of the usual capacity replaces the current one, so old contents are never kept.
            if (recordCount > 0)
            {
                longTextualValueRefDict = new Dictionary<long, TextualValueDictionaryEntryLong>(recordCount);
                for (int x = 0; x < recordCount; x++)
                {
                    long hashOfTextVal = br.ReadInt64();
                    var tvde = new TextualValueDictionaryEntryLong(infoTypesMap);
                    tvde.DomainIdentifier = br.ReadString();
                    tvde.FileExtension = br.ReadString();
                    int itemTypeContainmentArrayLength = br.ReadInt32();
                    // The callback supplies a fresh item types object. Initialize sizes it to the
                    // stored flag count before the flags are copied in, in stored order.
                    InformationTypesSpecification it = createNewFilterItemTypesObjectCallback();
                    it.Initialize(itemTypeContainmentArrayLength);
                    for (int i = 0; i < itemTypeContainmentArrayLength; i++)
                    {
                        it.TypesContained[i] = br.ReadBoolean();
                    }
                    tvde.ItemTypes = it;
                    tvde.TextualValue = br.ReadString();
                    //now deserialize the collection of instance ids
                    int instanceIdCount = br.ReadInt32();
                    // With a stored count of 0, the entry keeps whatever id list its constructor
                    // made.
                    if (instanceIdCount > 0)
                    {
                        tvde.InstanceIdsOfTextualValue = new List<uint>(instanceIdCount);
                        prevDId = 0;
                        for (int y = 0; y < instanceIdCount; y++)
                        {
                            dId = br.ReadUInt32();
                            if (dId != prevDId)
                            {
                                // Ids in the deleted set are dropped during the load. An id that
                                // is skipped this way still becomes the previous value for the
                                // adjacent-duplicate check.
                                if ((deletedItems != null) && (deletedItems.Count > 0) && deletedItems.Contains(dId))
                                {
                                    //don't add
                                }
                                else
                                {
                                    tvde.InstanceIdsOfTextualValue.Add(dId);
                                }
                            }
                            prevDId = dId;
                        }
                    }
                    // Dictionary.Add throws on a repeated key, so a stream holding two records for
                    // one hash aborts the load with an exception.
                    longTextualValueRefDict.Add(hashOfTextVal, tvde);
                }
            }
            else
            {
                longTextualValueRefDict = new Dictionary<long, TextualValueDictionaryEntryLong>(longTextValueDictSize);
            }

            //get count of index records for textual part index
            recordCount = br.ReadInt32();
            if (recordCount > 0)
            {
                textualPartsBelongingToLongTextualValuesDict = new Dictionary<int, List<long>>(recordCount);
                for (int i = 0; i < recordCount; i++)
                {
                    int aspctHsh = br.ReadInt32();
                    int valFrgCnt = br.ReadInt32();
                    // An aspect record with a list length of 0 is left out of the map entirely.
                    if (valFrgCnt > 0)
                    {
                        var newValFrgLst = new List<long>(valFrgCnt);
                        prevHshVal = 0;
                        for (int y = 0; y < valFrgCnt; y++)
                        {
                            hshVal = br.ReadInt64();
                            if (hshVal != prevHshVal)
                            {
                                newValFrgLst.Add(hshVal);
                            }
                            prevHshVal = hshVal;
                        }
                        textualPartsBelongingToLongTextualValuesDict.Add(aspctHsh, newValFrgLst);
                    }
                }
            }
            else
            {
                textualPartsBelongingToLongTextualValuesDict =
                new Dictionary<int, List<long>>(longTextualValuePartsDictSize);
            }
            //get count of index records for term entry index
            recordCount = br.ReadInt32();
            if (recordCount > 0)
            {
                termsDictionary = new Dictionary<int, TermEntry>(recordCount);
                for (int x = 0; x < recordCount; x++)
                {
                    int udHash = br.ReadInt32();
                    var te = new TermEntry();
                    te.EntryType = (TermEntryType)br.ReadInt32();
                    //now deserialize the collection of related terms
                    int relatedTermCount = br.ReadInt32();
                    // Unlike aspect records, a term entry is added even when it has no related
                    // terms. In that case it keeps whatever RelatedTerms its constructor made.
                    if (relatedTermCount > 0)
                    {
                        te.RelatedTerms = new List<int>(relatedTermCount);
                        prevTermHash = 0;
                        for (int y = 0; y < relatedTermCount; y++)
                        {
                            termHash = br.ReadInt32();
                            if (termHash != prevTermHash)
                            {
                                te.RelatedTerms.Add(termHash);
                            }
                            prevTermHash = termHash;
                        }
                    }
                    termsDictionary.Add(udHash, te);
                }
            }
            else
            {
                termsDictionary = new Dictionary<int, TermEntry>(initialDictionarySize);
            }

            //get count of index records for unique term index
            recordCount = br.ReadInt32();
            if (recordCount > 0)
            {
                textualPartsBelongingToUniqueTermsDict = new Dictionary<int, List<int>>(recordCount);
                for (int x = 0; x < recordCount; x++)
                {
                    int aspctHsh = br.ReadInt32();
                    int udListCount = br.ReadInt32();
                    // A record with an empty list is left out, and lists use the same
                    // adjacent-duplicate skip as above.
                    if (udListCount > 0)
                    {
                        var newUdLst = new List<int>(udListCount);
                        prevTermHash = 0;
                        int i = 0;
                        while (i < udListCount)
                        {
                            termHash = br.ReadInt32();
                            if (termHash != prevTermHash)
                            {
                                newUdLst.Add(termHash);
                            }
                            prevTermHash = termHash;
                            i++;
                        }
                        textualPartsBelongingToUniqueTermsDict.Add(aspctHsh, newUdLst);
                    }
                }
            }
            else
            {
                textualPartsBelongingToUniqueTermsDict = new Dictionary<int, List<int>>(initialDictionarySize);
            }

            // Closing the BinaryReader also closes the caller's stream.
            br.Close();
            // The method only ever returns true. A truncated or malformed stream surfaces as an
            // exception from the reader instead.
            success = true;
            return success;
        }

        /// <summary>
        /// resets the search index state
        /// </summary>
        public void ResetIndex()
        {
            // Clears the maps first, so the status reads Empty only once they are fresh.
            ClearIndexes();
            statusOfIndexes = StatusOfIndex.Empty;
        }

        /// <summary>
        /// clears the indexes without resetting the index state
        /// </summary>
        public void ClearIndexes()
        {
            // Each of the three live maps is replaced only if it holds something. The term maps
            // are left untouched, and the status is not changed.
            if (longTextualValueRefDict.Count > 0)
            {
                longTextualValueRefDict = new Dictionary<long, TextualValueDictionaryEntryLong>(longTextValueDictSize);
            }
            if (aspectsOfValuesStatisticsDict.Count > 0)
            {
                aspectsOfValuesStatisticsDict = new Dictionary<int, int>(longTextualValuePartsDictSize);
            }
            if (textualPartsBelongingToLongTextualValuesDict.Count > 0)
            {
                textualPartsBelongingToLongTextualValuesDict =
                new Dictionary<int, List<long>>(longTextualValuePartsDictSize);
            }
        }

        /// <summary>
        /// clears out the instance id lists
        /// </summary>
        public void ClearInstanceIdLists()
        {
            // Entries and aspect lists stay in place. Afterwards a value is still found by hash or
            // by fuzzy search but reports no instance ids.
            if (longTextualValueRefDict != null)
            {
                foreach (var kvp in longTextualValueRefDict)
                {
                    kvp.Value.InstanceIdsOfTextualValue.Clear();
                }
            }
        }

        /// <summary>
        /// Adds a given textual value to the index.
        /// </summary>
        /// <param name="textValIn">the textual value we are adding</param>
        /// <param name="IdOfInstanceToAdd">Id of the instance we are adding</param>
        /// <param name="isCaseSensitive">are indexes case sensitive</param>
        /// <param name="runEmailNameNormalization">strip email related tokens from the value before indexing</param>
        /// <returns></returns>
        public void AddNewLongTextualValue(InfoValueString textValIn, uint? IdOfInstanceToAdd, bool isCaseSensitive, InformationTypesSpecification generalItemType, string fileExtension, InformationTypesSpecification replaceFileExtensionTypes, InformationTypesSpecification clearFileExtensionTypes, bool runEmailNameNormalization = false, NormalizeProcess normProc = null)
        {
            // Moves to Building and then Ready without checking the previous status and without
            // raising the event. If the add throws, the status stays Building and searches are
            // refused.
            statusOfIndexes = StatusOfIndex.Building;
            if (runEmailNameNormalization)
            {
                // Normalization writes back into the caller's value object, so the caller sees the
                // stripped text afterwards.
                textValIn.StartOrPreviousValue = NormalizeEmailForIndexing(textValIn.StartOrPreviousValue);
            }
            // Passes false for the batch flag, so an aspect list that gains a hash is re-sorted
            // immediately and the index is searchable at once. Thread slot -1 targets the shared
            // maps. The aspect counts are not updated by this path.
            AddTextualValueToIndex(textValIn, isCaseSensitive, false, IdOfInstanceToAdd, generalItemType, fileExtension, replaceFileExtensionTypes, clearFileExtensionTypes, -1, normProc);
            statusOfIndexes = StatusOfIndex.Ready;
        }

        /// <summary>
        /// deletes the instance id reference in the index, if it is found
        /// </summary>
        /// <param name="textValIn"></param>
        /// <param name="isCaseSensitive"></param>
        /// <param name="IdOfInstanceToDelete"></param>
        public void DeleteIdFromInstanceIdList(InfoValueString textValIn, bool isCaseSensitive, uint IdOfInstanceToDelete, NormalizeProcess normProc)
        {
            // These steps must match the normalization done by AddTextualValueToIndex: trim, the
            // same normProc, then case and fragmentation. Otherwise the hash differs and nothing
            // is removed.
            textValIn.StartOrPreviousValue = textValIn.StartOrPreviousValue.Trim();
            if (normProc != null)
            {
                normProc.RunOperation(textValIn);
            }

            // Unlike the add path, the normalized text is written back into CurrentValue of the
            // caller's object.
            textValIn.CurrentValue = NormalizeLongTextualValueForIndexing(textValIn.CurrentValue, isCaseSensitive);
            //compute hash of normalized textual value
            long hash = Globals.ValueHasherGeneric.GetHashAsLongUnicode(textValIn.CurrentValue, textValIn.Domain);
            TextualValueDictionaryEntryLong tvde = null;
            if (longTextualValueRefDict.TryGetValue(hash, out tvde))
            {
                // List.Remove drops only the first matching id. The entry and its aspect list
                // links stay, even when the list ends up empty.
                tvde.InstanceIdsOfTextualValue.Remove(IdOfInstanceToDelete);
            }
        }

        /// <summary>
        /// Method that adds a collection of data DataValues' long textual value to the index
        /// </summary>
        /// <param name="objectDomainBatches">the collection of instances we are adding to the index</param>
        /// <param name="isCaseSensitive">is this index case sensitive</param>
        /// <param name="appendToCurrentIndex">should we append values to the collection</param>
        /// <param name="useMultiThreading">should we use multithreading</param>
        /// <param name="updateStatusEveryNRecords">how often we should update the caller of progress</param>
        /// <param name="useKeyWordValues">if true, we use the KeyWords in a DV as extracted token representations to add to the index.  Otherwise, we use the long text value of the Data Value</param>
        /// <returns>is successful</returns>
        public AddTextualValueResponse AddLongTextValuesFromInfoObjectCollections(ICollection<InfoObjectDomainBatch> objectDomainBatches, bool isCaseSensitive, bool appendToCurrentIndex, int updateStatusEveryNRecords, bool useKeyWordValues, bool useMultiThreading, bool suppressFinalize, NormalizeProcess normProc, InformationTypesSpecification replaceFileExtensionTypes, InformationTypesSpecification clearFileExtensionTypes)
        {
            // The -1 defaults reach the worker on the single-threaded path and mean all batches,
            // the full range of each batch, and the shared maps.
            int threadIndex = -1;
            int batchIndexStart = -1;
            int itemIndexStart = -1;
            int itemIndexEnd = -1;
            List<Thread> threads = null;
            var masterResponse = new AddTextualValueResponse();
            List<AddTextualValueResponse> threadResponses = null;
            // Any other status, such as Building or Error, returns a response holding only a
            // message. Nothing is thrown.
            if ((statusOfIndexes == StatusOfIndex.Empty) || (statusOfIndexes == StatusOfIndex.Ready))
            {
                if (useMultiThreading)
                {
                    int totalItems = 0;
                    foreach (InfoObjectDomainBatch iObOfd in objectDomainBatches)
                    {
                        totalItems += iObOfd.BatchItems.Count;
                    }
                    // Trace: 1000 items in total run on the calling thread, while 1001 items may
                    // be split if at least two processors are reported.
                    if (totalItems <= 1000)
                    {
                        //we can't run this many because of overhead for threads.  Just do it on one
                        useMultiThreading = false;
                    }
                    else
                    {
                        int numProcsAvailable = Multithreading.GetNumProcsToUseForMultiThreadOp();
                        if (numProcsAvailable < 2)
                        {
                            useMultiThreading = false;
                        }
                        else
                        {
                            threads = new List<Thread>(numProcsAvailable);
                            statusOfIndexes = StatusOfIndex.Building;
                            threadResponses = new List<AddTextualValueResponse>(numProcsAvailable);
                            // Integer division gives the chunk size. For example, 3800 items on 4
                            // processors gives 950 items per thread, with any remainder left to
                            // the batch-end branch.
                            int batchSizePerThread = totalItems / numProcsAvailable;
                            // Resets the per-slot maps to null placeholders and marks every slot
                            // free before any thread starts.
                            InitializeIndexesForMultiThreading(numProcsAvailable);
                            int remainingTotalItems = totalItems;
                            batchIndexStart = 0;
                            threadIndex = 0;
                            int itemsUsed = 0;
                            // The copy gives index access to a collection that may not support it.
                            // The worker threads still receive the original collection and walk it
                            // by position.
                            var batchList = new List<InfoObjectDomainBatch>(objectDomainBatches);
                            while (remainingTotalItems > 0)
                            {
                                int itemsToUse = 0;
                                if (batchIndexStart >= objectDomainBatches.Count)
                                {
                                    //this is the only safe way to exit the while loop because we know we are going off in bounds
                                    break;
                                }
                                // The batches are read through a List copy, so any ICollection
                                // works here.
                                int numItemsInBatch = batchList[batchIndexStart].BatchItems.Count;
                                // A batch smaller than one chunk goes whole to one thread. Trace
                                // with a chunk of 950, a batch of 3000 and a batch of 800: items
                                // 0-949, 950-1899 and 1900-2849 are taken as slices, 2850-2999 as
                                // the batch remainder, and the 800-item batch whole.
                                if (numItemsInBatch < batchSizePerThread)
                                {
                                    // The flag is cleared before the thread starts, so the
                                    // free-slot search below cannot pick the same slot again.
                                    threadsAvailable[threadIndex].Value = false;
                                    itemsToUse = numItemsInBatch;
                                    itemIndexStart = itemsUsed;
                                    itemIndexEnd = itemsUsed + (itemsToUse - 1);
                                    // These per-dispatch copies are what each delegate captures.
                                    // Capturing the loop variables directly would let later
                                    // iterations change a running thread's range.
                                    int thisThreadIndex = threadIndex;
                                    int thisBatIndex = batchIndexStart;
                                    int thisStart = itemIndexStart;
                                    int thisEnd = itemIndexEnd;
                                    var threadResp = new AddTextualValueResponse();
                                    threadResponses.Add(threadResp);
                                    var thread = new Thread(delegate()
                                                            {
                                                                AddLongTextValuesFromInfoObjectCollectionsOnThread(objectDomainBatches, isCaseSensitive, appendToCurrentIndex, updateStatusEveryNRecords, useKeyWordValues, thisThreadIndex, thisBatIndex, thisStart, thisEnd, threadResp, normProc, replaceFileExtensionTypes, clearFileExtensionTypes);
                                                            });
                                    // Background threads do not keep the process alive if it exits
                                    // while indexing.
                                    thread.IsBackground = true;
                                    threads.Add(thread);
                                    thread.Start();
                                    itemsUsed = 0;
                                    //increment to next batch
                                    batchIndexStart++;
                                }
                                else if ((numItemsInBatch - itemsUsed) <= batchSizePerThread)
                                {
                                    threadsAvailable[threadIndex].Value = false;
                                    itemsToUse = numItemsInBatch - itemsUsed;
                                    itemIndexStart = itemsUsed;
                                    itemIndexEnd = itemsUsed + (itemsToUse - 1);
                                    int thisThreadIndex = threadIndex;
                                    int thisBatIndex = batchIndexStart;
                                    int thisStart = itemIndexStart;
                                    int thisEnd = itemIndexEnd;
                                    var threadResp = new AddTextualValueResponse();
                                    threadResponses.Add(threadResp);
                                    var thread = new Thread(delegate()
                                                            {
                                                                AddLongTextValuesFromInfoObjectCollectionsOnThread(objectDomainBatches, isCaseSensitive, appendToCurrentIndex, updateStatusEveryNRecords, useKeyWordValues, thisThreadIndex, thisBatIndex, thisStart, thisEnd, threadResp, normProc, replaceFileExtensionTypes, clearFileExtensionTypes);
                                                            });
                                    thread.IsBackground = true;
                                    threads.Add(thread);
                                    thread.Start();
                                    itemsUsed = 0;
                                    batchIndexStart++;
                                }
                                else
                                {
                                    //take the portion that needs to be used
                                    threadsAvailable[threadIndex].Value = false;
                                    // The batch is larger than what is left in a chunk. The thread
                                    // takes exactly one chunk, and the same batch stays current
                                    // with its offset advanced past that chunk.
                                    itemsToUse = batchSizePerThread;
                                    itemIndexStart = itemsUsed;
                                    itemIndexEnd = itemsUsed + (batchSizePerThread - 1);
                                    int thisThreadIndex = threadIndex;
                                    int thisBatIndex = batchIndexStart;
                                    int thisStart = itemIndexStart;
                                    int thisEnd = itemIndexEnd;
                                    var threadResp = new AddTextualValueResponse();
                                    threadResponses.Add(threadResp);
                                    var thread = new Thread(delegate()
                                                            {
                                                                AddLongTextValuesFromInfoObjectCollectionsOnThread(objectDomainBatches, isCaseSensitive, appendToCurrentIndex, updateStatusEveryNRecords, useKeyWordValues, thisThreadIndex, thisBatIndex, thisStart, thisEnd, threadResp, normProc, replaceFileExtensionTypes, clearFileExtensionTypes);
                                                            });
                                    thread.IsBackground = true;
                                    threads.Add(thread);
                                    thread.Start();
                                    itemsUsed = itemIndexEnd + 1;
                                }
                                // Only the count moves the loop forward. When the batches run out
                                // first, the bounds check above ends it.
                                remainingTotalItems = remainingTotalItems - itemsToUse;
                                bool foundAThread = false;
                                // Steps round-robin to the next slot whose flag reads free. When
                                // all slots are busy, it spins without sleeping until a worker
                                // sets its flag back to true.
                                while (!foundAThread)
                                {
                                    //we have now dispatched the batch items, go to the next batch
                                    threadIndex++;
                                    if (threadIndex > (numProcsAvailable - 1))
                                    {
                                        threadIndex = 0;
                                    }
                                    if (threadsAvailable[threadIndex].Value)
                                    {
                                        foundAThread = true;
                                        break;
                                    }
                                }
                            }
                            bool allThreadsDone = false;
                            // Checks every slot flag and sleeps two seconds after each check, so
                            // completion is noticed in two-second steps and the method always
                            // waits at least once.
                            while (!allThreadsDone)
                            {
                                allThreadsDone = true;
                                for (int x = 0; x < threadsAvailable.Length; x++)
                                {
                                    if (!threadsAvailable[x].Value)
                                    {
                                        allThreadsDone = false;
                                        break;
                                    }
                                }
                                Thread.Sleep(TimeSpan.FromSeconds(2));
                            }
                            //count the total instances added
                            foreach (AddTextualValueResponse resp in threadResponses)
                            {
                                // Totals are summed, messages are joined with a separator line,
                                // and the error and warning flags are combined so that any single
                                // thread can set them.
                                masterResponse.NumValuesAdded += resp.NumValuesAdded;
                                if (!string.IsNullOrEmpty(resp.Message))
                                {
                                    masterResponse.Message = masterResponse.Message + resp.Message + "---\r\n";
                                }
                                if (resp.Error)
                                {
                                    masterResponse.Error = true;
                                }
                                if (resp.Warning)
                                {
                                    masterResponse.Warning = true;
                                }
                            }
                            //now merge all the dictionaries together
                            for (int x = 0; x < numProcsAvailable; x++)
                            {
                                //just gather the aspects that we have not eliminated due to the high similarity rule.  Leave the rest out of the index
                                foreach (var kvpRm in aspectsOfValuesStatisticsDictThread[x])
                                {
                                    int countA = 0;
                                    if (aspectsOfValuesStatisticsDict.TryGetValue(kvpRm.Key, out countA))
                                    {
                                        // Counts for the same aspect hash are added together. For
                                        // example, 3 from the shared map plus 2 from a slot gives
                                        // 5.
                                        aspectsOfValuesStatisticsDict[kvpRm.Key] = countA + kvpRm.Value;
                                    }
                                    else
                                    {
                                        aspectsOfValuesStatisticsDict.Add(kvpRm.Key, kvpRm.Value);
                                    }
                                }
                                //merge in the textual value dictionaries
                                foreach (var kvp in longTextualValueRefDictThread[x])
                                {
                                    TextualValueDictionaryEntryLong tvde = null;
                                    // A value already present gets the slot's ids appended, the
                                    // item types merged, and the extension replaced or cleared
                                    // under the same rules as the single-threaded update. A value
                                    // new to the shared map is inserted as the slot's own entry
                                    // object.
                                    if (longTextualValueRefDict.TryGetValue(kvp.Key, out tvde))
                                    {

                                        foreach (uint iId in kvp.Value.InstanceIdsOfTextualValue)
                                        {
                                            tvde.InstanceIdsOfTextualValue.Add(iId);
                                            tvde.ItemTypes.GetTypesFromAnotherInstance(kvp.Value.ItemTypes, false);
                                            if ((replaceFileExtensionTypes != null) && kvp.Value.ItemTypes.ContainsAnyTypes(replaceFileExtensionTypes) && !tvde.ItemTypes.ContainsAnyTypes(replaceFileExtensionTypes))
                                            {
                                                tvde.FileExtension = kvp.Value.FileExtension;
                                            }
                                            // Here the file extension is cleared, as in the
                                            // single-threaded path in
                                            // AddInstanceToLongTextualValueDictionary, which sets
                                            // the extension to empty for these types.
                                            if ((clearFileExtensionTypes != null) && kvp.Value.ItemTypes.ContainsAnyTypes(clearFileExtensionTypes) && !tvde.ItemTypes.ContainsAnyTypes(clearFileExtensionTypes))
                                            {
                                                tvde.FileExtension = string.Empty;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        longTextualValueRefDict.Add(kvp.Key, kvp.Value);
                                    }
                                }
                                //merge in the textual aspect dictionaries
                                foreach (var kvpA in textualPartsBelongingToLongTextualValuesDictThread[x])
                                {
                                    List<long> valsA = null;
                                    if (textualPartsBelongingToLongTextualValuesDict.TryGetValue(kvpA.Key, out valsA))
                                    {
                                        foreach (long lng in kvpA.Value)
                                        {
                                            // Appended in slot order with no ordering or duplicate
                                            // check, so the finalize pass below, or FinalizeIndex
                                            // later, must sort and dedupe these lists before
                                            // search.
                                            valsA.Add(lng);
                                        }
                                    }
                                    else
                                    {
                                        textualPartsBelongingToLongTextualValuesDict.Add(kvpA.Key, kvpA.Value);
                                    }

                                }
                            }
                            //final sort and dedupe
                            if (!(suppressFinalize))
                            {
                                SortAndDedupeInstanceIdLists();
                                SortAndDedupeTextualValueHashLists();
                            }

                            statusOfIndexes = StatusOfIndex.Ready;
                            if (IndexedStatusChangedEvent != null)
                            {
                                IndexedStatusChangedEvent(StatusOfIndex.Ready);
                            }
                            return masterResponse;
                        }
                    }
                }
                // Runs the worker on this thread with slot -1. The worker replaces the shared
                // count map, sorts the aspect lists, and sets Ready and raises the event itself.
                AddLongTextValuesFromInfoObjectCollectionsOnThread(objectDomainBatches, isCaseSensitive, appendToCurrentIndex, updateStatusEveryNRecords, useKeyWordValues, threadIndex, batchIndexStart, itemIndexStart, itemIndexEnd, masterResponse, normProc, replaceFileExtensionTypes, clearFileExtensionTypes);
                if (!suppressFinalize)
                {
                    // Adds a dedupe to the sort already done by the worker, and collapses repeated
                    // instance ids on entries that were hit more than once.
                    SortAndDedupeInstanceIdLists();
                    SortAndDedupeTextualValueHashLists();
                }
            }else
            {
                masterResponse.Message = "Index not available. Status:" + statusOfIndexes.ToString();
            }
            return masterResponse;
        }

        /// <summary>
        /// initializes the indexes such that they are ready for multithreading
        /// </summary>
        /// <param name="threadCount"></param>
        private void InitializeIndexesForMultiThreading(int threadCount)
        {
            // Each list holds one null placeholder per slot so workers can index by slot at once.
            // Workers create their own dictionaries on first use.
            aspectsOfValuesStatisticsDictThread = new List<Dictionary<int, int>>(threadCount);
            longTextualValueRefDictThread =
                new List<Dictionary<long, TextualValueDictionaryEntryLong>>(threadCount);
            textualPartsBelongingToLongTextualValuesDictThread =
                new List<Dictionary<int, List<long>>>(threadCount);
            for (int x = 0; x < threadCount; x++)
            {
                aspectsOfValuesStatisticsDictThread.Add(null);
                longTextualValueRefDictThread.Add(null);
                textualPartsBelongingToLongTextualValuesDictThread.Add(null);
            }
            threadsAvailable = new DorneRix.Ralvotro.CommonTypes.VolatileBoolean[threadCount];
            for (int x = 0; x < threadCount; x++)
            {
                // Every slot starts free, and the dispatcher takes slots in order from slot 0.
                threadsAvailable[x].Value = true;
            }
        }

        /// <summary>
        /// Method that adds a collection of data DataValues' long textual value to the index
        /// </summary>
        /// <param name="objectDomainBatches">the collection of instances we are adding to the index</param>
        /// <param name="isCaseSensitive">is this index case sensitive</param>
        /// <param name="appendToCurrentIndex">should we append values to the collection</param>
        /// <param name="updateStatusEveryNRecords">how often we should update the caller of progress</param>
        /// <returns>is successful</returns>
        private void AddLongTextValuesFromInfoObjectCollectionsOnThread(ICollection<InfoObjectDomainBatch> objectDomainBatches, bool isCaseSensitive, bool appendToCurrentIndex, int updateStatusEveryNRecords, bool useKeyWordValues, int threadIndex, int domainBatchIndex, int itemStartIndex, int itemEndIndex, AddTextualValueResponse response, NormalizeProcess normProc, InformationTypesSpecification replaceFileExtensionTypes, InformationTypesSpecification clearFileExtensionTypes)
        {
            // One wrapper is reused for every entry in the second phase and cleared before each
            // use.
            var textValWraper = new InfoValueString();
            if (threadIndex >= 0)
            {
                // Repeats the busy mark that the dispatcher already set, for the case where this
                // method is entered on a slot directly.
                threadsAvailable[threadIndex].Value = false;
            }
            string normalizedTextVal = string.Empty;
            // Inclusive range length, so start 950 and end 1899 give 950. On the single-threaded
            // path both are -1, giving 1, and the value is not used there.
            int itemCount = (itemEndIndex - itemStartIndex) + 1;
            int instancesAdded = 0;
            int totalItemsIndexed = 0;
            Dictionary<int, int> currIndexAspectStatisticDict = null;
            // The single-threaded path replaces the shared count map for this batch. A worker gets
            // a fresh count map for its slot instead, replacing any map left by an earlier thread
            // on that slot.
            if (threadIndex < 0)
            {
                statusOfIndexes = StatusOfIndex.Building;
                aspectsOfValuesStatisticsDict = new Dictionary<int, int>(longTextualValuePartsDictSize);
                currIndexAspectStatisticDict = aspectsOfValuesStatisticsDict;
            }
            else
            {
                aspectsOfValuesStatisticsDictThread[threadIndex] = new Dictionary<int, int>(longTextualValuePartsDictSize);
                currIndexAspectStatisticDict = aspectsOfValuesStatisticsDictThread[threadIndex];
            }

            // When not appending, only the single-threaded call or slot 0 clears the shared maps,
            // so the clear happens once rather than once per thread.
            if (!(appendToCurrentIndex))
            {
                if ((threadIndex < 0) || (threadIndex == 0))
                {
                    ClearIndexes();
                }
            }
            try
            {
                // The first phase only collects entries and aspect counts into this list. The
                // counts size the aspect lists before the second phase adds the values.
                List<TextualValueDictionaryEntryLong> tempDataUnqueList = new List<TextualValueDictionaryEntryLong>(longTextValueDictSize);
                if (ProgressOfIndexing != null)
                {
                    ProgressOfIndexing.UpdateProgressEveryNSteps = updateStatusEveryNRecords;
                    if (domainBatchIndex < 0)
                    {
                        ProgressOfIndexing.AddSteps(objectDomainBatches.Count);
                    }
                    else
                    {
                        ProgressOfIndexing.AddSteps(1);
                    }
                }
                int domainBatchCounter = -1;
                //run the thread start of the batch
                foreach (var idb in objectDomainBatches)
                {
                    bool isValidDomainBatchState = false;
                    domainBatchCounter++;
                    if ((domainBatchCounter == domainBatchIndex) || (threadIndex < 0))
                    {
                        isValidDomainBatchState = true;
                    }
                    if (isValidDomainBatchState)
                    {
                        if (ProgressOfIndexing != null)
                        {
                            if (threadIndex < 0)
                            {
                                ProgressOfIndexing.AddSteps(idb.BatchItems.Count);
                            }
                            else
                            {
                                ProgressOfIndexing.AddSteps(itemCount);
                            }
                        }
                        if (threadIndex < 0)
                        {
                            // On the single-threaded path, each batch's range is widened to all of
                            // its items.
                            itemStartIndex = 0;
                            itemEndIndex = idb.BatchItems.Count - 1;
                        }
                        for (int j = itemStartIndex; j <= itemEndIndex; j++)
                        {
                            var batchItem = idb.BatchItems[j];
                            // Null items are skipped and count toward no total.
                            if (batchItem != null)
                            {
                                if (threadIndex < 0)
                                {
                                    idOfLastInstanceIndexed = batchItem.InfoObjectId;
                                }
                                normalizedTextVal = string.Empty;
                                if (!useKeyWordValues)
                                {
                                    normalizedTextVal = batchItem.CurrentValue;

                                    //if the data value is part of an email.   Strip off the from and send information
                                    if (batchItem.IsEmail || batchItem.IsEvent)
                                    {
                                        normalizedTextVal = NormalizeEmailForIndexing(normalizedTextVal);
                                    }

                                    //add under the non parent join configuration
                                    var tvde = new TextualValueDictionaryEntryLong(normalizedTextVal, idb.DomainId, batchItem.InfoObjectId, infoTypesMap);
                                    tvde.ItemTypes = batchItem.GeneralItemTypes;
                                    tvde.FileExtension = batchItem.FileExtension;
                                    tempDataUnqueList.Add(tvde);
                                    AddAspectStatistic(normalizedTextVal, idb.DomainId, isCaseSensitive, currIndexAspectStatisticDict);
                                    totalItemsIndexed++;
                                    // A topic that is not an item, has a context path and has a
                                    // value of six characters or fewer also gets a second entry
                                    // joining the parent name and the value. For example, a parent
                                    // of Budget and a value of Q3 add Budget Q3 under the same
                                    // instance id. This is skipped when the parent equals the
                                    // value.
                                    if ((batchItem.IsTopic) && (!batchItem.IsItem) && (!string.IsNullOrEmpty(batchItem.ContextPath)))
                                    {
                                        if (batchItem.CurrentValue.Length <= 6)
                                        {
                                            //add the immediate parent with a space delimiter too
                                            string parentName = StringParsing.ParseParentNameFromContextPath(batchItem.ContextPath);
                                            if (parentName != batchItem.CurrentValue)
                                            {
                                                normalizedTextVal = parentName + " " + batchItem.CurrentValue;
                                                tvde = new TextualValueDictionaryEntryLong(normalizedTextVal, idb.DomainId, batchItem.InfoObjectId, infoTypesMap);
                                                tvde.ItemTypes = batchItem.GeneralItemTypes;
                                                tvde.FileExtension = batchItem.FileExtension;
                                                tempDataUnqueList.Add(tvde);
                                                AddAspectStatistic(normalizedTextVal, idb.DomainId, isCaseSensitive, currIndexAspectStatisticDict);
                                                totalItemsIndexed++;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // In keyword mode the comma-separated keywords replace the
                                    // value text, and each becomes its own entry under the item's
                                    // id. AddAspectStatistic does not count a keyword that is
                                    // blank after trimming.
                                    string[] keyWords = batchItem.KeyWords.Split(',');
                                    foreach (string keyWord in keyWords)
                                    {
                                        normalizedTextVal = keyWord;
                                        var tvd = new TextualValueDictionaryEntryLong(normalizedTextVal, idb.DomainId, batchItem.InfoObjectId, infoTypesMap);
                                        tvd.ItemTypes = batchItem.GeneralItemTypes;
                                        tvd.FileExtension = batchItem.FileExtension;
                                        tempDataUnqueList.Add(tvd);
                                        AddAspectStatistic(normalizedTextVal, idb.DomainId, isCaseSensitive, currIndexAspectStatisticDict);
                                        totalItemsIndexed++;
                                    }
                                }
                                instancesAdded++;
                                if (ProgressOfIndexing != null)
                                {
                                    ProgressOfIndexing.AddStepsComplete(1);
                                }
                            }
                        }
                        if (ProgressOfIndexing != null)
                        {
                            ProgressOfIndexing.AddStepsComplete(1);
                        }
                    }
                }

                //Add in the elements in the current index
                Dictionary<int, List<long>> currTextPartDict = null;
                // When not appending, the single-threaded call or slot 0 replaces the shared
                // aspect map with one sized to the number of counted aspects.
                if (!(appendToCurrentIndex))
                {
                    //we are starting new, just overwrite the whole index
                    if ((threadIndex < 0) || (threadIndex == 0))
                    {
                        textualPartsBelongingToLongTextualValuesDict = new Dictionary<int, List<long>>(currIndexAspectStatisticDict.Count);
                    }
                }
                if (threadIndex >= 0)
                {
                    if (textualPartsBelongingToLongTextualValuesDictThread[threadIndex] == null)
                    {
                        textualPartsBelongingToLongTextualValuesDictThread[threadIndex] = new Dictionary<int, List<long>>(currIndexAspectStatisticDict.Count);
                    }
                    currTextPartDict = textualPartsBelongingToLongTextualValuesDictThread[threadIndex];
                }
                else
                {
                    currTextPartDict = textualPartsBelongingToLongTextualValuesDict;
                }

                List<long> lstLng = null;
                // Pre-creates one list per counted aspect with its count as capacity. For example,
                // an aspect seen 4 times gets room for 4 hashes. Keys already present are left
                // alone, and keys that later receive no value hash stay as empty lists.
                foreach (var kvpAspect in currIndexAspectStatisticDict)
                {
                    if (!(currTextPartDict.TryGetValue(kvpAspect.Key, out lstLng)))
                    {
                        currTextPartDict.Add(kvpAspect.Key, new List<long>(kvpAspect.Value));
                    }
                }
                currIndexAspectStatisticDict = null;
                // The reset makes the reported total the number of second-phase entries, which
                // includes extra parent-joined entries and each keyword.
                totalItemsIndexed = 0;
                if (ProgressOfIndexing != null)
                {
                    ProgressOfIndexing.AddSteps(tempDataUnqueList.Count);
                }
                foreach (TextualValueDictionaryEntryLong tempTVDE in tempDataUnqueList)
                {
                    textValWraper.Clear();
                    textValWraper.StartOrPreviousValue = tempTVDE.TextualValue;
                    textValWraper.Domain = tempTVDE.DomainIdentifier;
                    // Passes true as the batch flag so the per-add sort is skipped. The instance
                    // id comes from the first id held by the temporary entry.
                    AddTextualValueToIndex(textValWraper, isCaseSensitive, true, tempTVDE.InstanceIdsOfTextualValue[0], tempTVDE.ItemTypes, tempTVDE.FileExtension, replaceFileExtensionTypes, clearFileExtensionTypes, threadIndex, normProc);
                    totalItemsIndexed++;
                    if (ProgressOfIndexing != null)
                    {
                        ProgressOfIndexing.AddStepsComplete(1);
                    }
                }
                if (threadIndex < 0)
                {
                    // Only the single-threaded path sorts here. Worker lists are sorted, if at
                    // all, by the dispatcher after the merge.
                    SortTextualValueHashLists();
                }
                response.NumValuesAdded = totalItemsIndexed;
                if (threadIndex < 0)
                {
                    statusOfIndexes = StatusOfIndex.Ready;
                    if (IndexedStatusChangedEvent != null)
                    {
                        IndexedStatusChangedEvent(StatusOfIndex.Ready);
                    }
                }
            }
            catch (Exception e)
            {
                response.Error = true;
                response.NumValuesAdded = totalItemsIndexed;
                response.Message = "Error:" + e.Message + " " + e.StackTrace.ToString();
                statusOfIndexes = StatusOfIndex.Error;
            }
            if (threadIndex >= 0)
            {
                // Reached after success or a caught error alike, so the dispatcher's final wait
                // always ends.
                threadsAvailable[threadIndex].Value = true;
            }
        }

        /// <summary>
        /// runs frequency analysis for the index
        /// </summary>
        /// <returns></returns>
        public SampleAnalysisResult RunNoiseAnalysis(bool considerNumericsAsNoise)
        {
            // Throws rather than returning an empty result when the value map is missing or empty.
            if ((longTextualValueRefDict == null) || (longTextualValueRefDict.Count == 0))
            {
                throw new Exception("Analysis cannot be run on an empty index!");
            }
            var result = new SampleAnalysisResult();
            // Starting capacity of five samples per stored value.
            var samplesDict = new Dictionary<long, Sample>(longTextualValueRefDict.Count * 5);
            //first collect the averageData
            CollectSamplesFromValues(samplesDict, considerNumericsAsNoise);
            SortDedupAndScoreSampleOccurrences(samplesDict, considerNumericsAsNoise);
            var sampleList = GetSamplesListSortedDesc(samplesDict);
            samplesDict.Clear();
            samplesDict = null;
            var samplesUsedDict = new HashSet<long>();
            var valSamplesAdded = new Dictionary<long, List<Sample>>(sampleList.Count);
            // Samples arrive here in descending length and occurrence order, so longer recurring
            // samples claim a value first. A shorter sample contained in one already chosen for
            // that value is skipped.
            foreach (Sample sample in sampleList)
            {
                if (sample.Occurrences.Count > 3)
                {
                    EvaluateSampleOccurrenceForAdditionToAnalysisResult(sample, valSamplesAdded, result.HighFrequencyLongTextSamples, samplesUsedDict, true);
                }
            }
            result.HighFrequencyLongTextSamples.Sort(new DorneRix.Ralvotro.SearchMatch.SortingCompare.SampleListSorterByNoiseScoreLenDesc());
            // Re-sorted ascending for the low-frequency pass. Samples seen in exactly 3 values
            // belong to neither list.
            sampleList.Sort(new DorneRix.Ralvotro.SearchMatch.SortingCompare.SampleListSorterByLenOccurrAsc());
            foreach (Sample sample in sampleList)
            {
                if (sample.Occurrences.Count < 3)
                {
                    EvaluateSampleOccurrenceForAdditionToAnalysisResult(sample, valSamplesAdded, result.LowFrequencyShortTextSamples, samplesUsedDict, false);
                }
            }
            result.LowFrequencyShortTextSamples.Sort(new DorneRix.Ralvotro.SearchMatch.SortingCompare.SampleListSorterByNoiseScoreDescLenAsc());
            return result;
        }

        /// <summary>
        /// method that gets the specific fuzzy candidate values that should be compared to the given reference DataValue in a recall sense given all of the settings.  In the result, we get a list of values along with their similarity(all representing the non-exact match category)
        /// </summary>
        /// <param name="searchTextValue">the reference DataValue we should search against</param>
        /// <param name="isCaseSensitive">is string comparison case sensitive</param>
        /// <param name="searchSettings">the initial fuzzy text search settings</param>
        /// <param name="useCompactedValue">should we remove blank spaces from the search text</param>
        /// <param name="simThresholdOverride">similarity threshold for items that pass the match settings</param>
        /// <returns>returns the results of the datavalues found to meet given similarity criteria</returns>
        public SearchResultGeneric SearchForTextualValue(InfoValueString searchTextValue, bool isCaseSensitive, FuzzyTextSearchSettings searchSettings, bool useCompactedValue, SearchFilter excludeFilter, SearchFilter includeFilter, FuzzySearchType searchType, double simThresholdOverride, IFuzzyRelevanceType resultSetRelevanceType, bool useMultiPassHueristics, ClusterItemEvalSortBase itemSorter, ApplyRelevanceInclusionAdjustmentRulesDelegate applyRelevanceInclusionAdjustmentRulesCallback, NormalizeProcess normProcSearchText = null, NormalizeProcess normProcTarget = null)
        {
            lastQueryTime = DateTime.Now;
            var result = new SearchResultGeneric();
            var currSearchSettings = new FuzzyTextSearchSettings();
            currSearchSettings.IsCaseSensitive = isCaseSensitive;
            string origSearchText = searchTextValue.StartOrPreviousValue;
            if (statusOfIndexes == StatusOfIndex.Ready)
            {
                if (useCompactedValue)
                {
                    searchTextValue.StartOrPreviousValue = searchTextValue.StartOrPreviousValue.Replace(BlankSpace, string.Empty);
                }
                itemSorter.SearchTextLength = searchTextValue.StartOrPreviousValue.Length;
                if (searchSettings == null)
                {
                    currSearchSettings = GetInitialFuzzySearchSettings();
                    currSearchSettings.ResultSetRelevanceType = resultSetRelevanceType;
                }
                else
                {
                    currSearchSettings = searchSettings;
                }
                if (useMultiPassHueristics)
                {
                    string[] initSplitValues = origSearchText.Split(new char[] { ' ', ',', ';', '-', '_' }, StringSplitOptions.RemoveEmptyEntries);
                    bool didSplit = false;
                    int totalLen = 0;
                    double splitVConLen = 0;
                    double minPctOfTotal = 0.5;
                    var splitValues = new List<string>(4);
                    splitValues.Add(searchTextValue.StartOrPreviousValue);
                    foreach (string str in initSplitValues)
                    {
                        totalLen += str.Length;
                    }
                    if (initSplitValues.Length > 1)
                    {
                        if ((initSplitValues.Length == 2) && (initSplitValues[0].Length > 6) && (initSplitValues[1].Length > 6))
                        {
                            foreach (string str in initSplitValues)
                            {
                                if (str.Length >= 8)
                                {
                                    splitVConLen = (double)str.Length / (double)totalLen;
                                    if (splitVConLen >= minPctOfTotal)
                                    {
                                        splitValues.Add(str);
                                        didSplit = true;
                                    }
                                }
                            }
                        }
                        else if (initSplitValues.Length <= 4)
                        {
                            foreach (string str in initSplitValues)
                            {
                                if (str.Length >= 6)
                                {
                                    splitVConLen = (double)str.Length / (double)totalLen;
                                    if (((initSplitValues.Length == 3) && (splitVConLen >= 0.25)) || (initSplitValues.Length == 4) && (splitVConLen >= 0.30))
                                    {
                                        splitValues.Add(str);
                                        didSplit = true;
                                    }
                                }
                            }
                        }
                    }
                    if (didSplit == false)
                    {
                        result = GetFuzzyTextValues(searchTextValue, null, null, searchType, currSearchSettings, excludeFilter, includeFilter, simThresholdOverride, itemSorter, applyRelevanceInclusionAdjustmentRulesCallback, normProcSearchText, normProcTarget);
                    }
                    else
                    {
                        var handledItems = new HashSet<long>();
                        result.ResultItems = new List<ClusterItemGenericEvaluation>(currSearchSettings.MaxResultListSize);
                        var searchWrapper = new InfoValueString();
                        foreach (string searchValue in splitValues)
                        {
                            splitVConLen = (double)searchValue.Length / (double)totalLen;
                            searchWrapper.Clear();
                            searchWrapper.StartOrPreviousValue = searchValue;
                            searchWrapper.Domain = searchTextValue.Domain;
                            var resL = GetFuzzyTextValues(searchTextValue, searchWrapper, handledItems, searchType, currSearchSettings, excludeFilter, includeFilter, simThresholdOverride, itemSorter, applyRelevanceInclusionAdjustmentRulesCallback, normProcSearchText, normProcTarget);
                            if ((string.IsNullOrEmpty(result.Message)) && (!(string.IsNullOrEmpty(resL.Message))))
                            {
                                result.Message = resL.Message;
                            }
                            foreach (ClusterItemGenericEvaluation ciCc in resL.ResultItems)
                            {
                                if (!(handledItems.Contains(ciCc.HashOfNormalizedTextualValue)))
                                {
                                    result.ResultItems.Add(ciCc);
                                    handledItems.Add(ciCc.HashOfNormalizedTextualValue);
                                    if (ciCc.CompareResult.Similarity >= 1)
                                    {
                                        result.ExactMatchDetected = true;
                                    }
                                }
                            }
                        }
                        itemSorter.SearchTextLength = origSearchText.Length;
                        result.ResultItems.Sort(itemSorter);
                        if (result.ResultItems.Count > currSearchSettings.MaxResultListSize)
                        {
                            List<ClusterItemGenericEvaluation> limitedResultItems = new List<ClusterItemGenericEvaluation>(currSearchSettings.MaxResultListSize);
                            int cnter = 0;
                            foreach (ClusterItemGenericEvaluation ciE in result.ResultItems)
                            {
                                limitedResultItems.Add(ciE);
                                cnter++;
                                if (cnter >= currSearchSettings.MaxResultListSize)
                                {
                                    result.ResultItems = limitedResultItems;
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    result = GetFuzzyTextValues(searchTextValue, null, null, searchType, currSearchSettings, excludeFilter, includeFilter, simThresholdOverride, itemSorter, applyRelevanceInclusionAdjustmentRulesCallback, normProcSearchText, normProcTarget);
                }
            }
            else
            {
                result.Message = "Index is unavailable. Status:" + statusOfIndexes.ToString();
            }
            return result;
        }

        public List<uint> GetInstanceIdsForTextValueHash(long hashOfTextValue)
        {
            List<uint> instanceIdsOfValue = null;
            if (statusOfIndexes == StatusOfIndex.Ready)
            {
                TextualValueDictionaryEntryLong tvd = null;
                longTextualValueRefDict.TryGetValue(hashOfTextValue, out tvd);
                if (tvd != null)
                {
                    return tvd.InstanceIdsOfTextualValue;
                }
            }
            return instanceIdsOfValue;
        }
        #endregion Public Methods

        #region Private Methods

        private void EvaluateSampleOccurrenceForAdditionToAnalysisResult(Sample evalSample, Dictionary<long, List<Sample>> valSamplesAlreadyAdded, ICollection<Sample> rsltListToAppend, HashSet<long> samplesAlreadyAdded, bool lenFreqDescending)
        {
            // Samples are tracked by their own GetHashCode widened to long, so a sample is added
            // to a result list at most once.
            long sampleVHash = evalSample.GetHashCode();
            if (!(samplesAlreadyAdded.Contains(sampleVHash)))
            {
                List<Sample> currSampleList = null;
                // Walks the sample's value hashes. The first value nobody has claimed takes the
                // sample and ends the walk. On a claimed value, the sample is added only if no
                // sample already there is similar, and otherwise the walk moves to the next value.
                foreach (long sOccurr in evalSample.Occurrences)
                {
                    if (!(valSamplesAlreadyAdded.TryGetValue(sOccurr, out currSampleList)))
                    {
                        valSamplesAlreadyAdded.Add(sOccurr, new List<Sample>(3) { evalSample });
                        rsltListToAppend.Add(evalSample);
                        samplesAlreadyAdded.Add(sampleVHash);
                        break;
                    }
                    else
                    {
                        //just add this and let dictionary handle it
                        bool foundSimilar = false;
                        foreach (Sample s in currSampleList)
                        {
                            // In the descending pass a sample is similar if an existing sample
                            // contains its text, for example VOICE under INVOICE. In the ascending
                            // pass it is similar if its text contains an existing sample.
                            if (lenFreqDescending)
                            {
                                if (s.Text.Contains(evalSample.Text))
                                {
                                    foundSimilar = true;
                                    break;
                                }
                            }
                            else
                            {
                                if (evalSample.Text.Contains(s.Text))
                                {
                                    foundSimilar = true;
                                    break;
                                }
                            }
                        }
                        if (!(foundSimilar))
                        {
                            currSampleList.Add(evalSample);
                            rsltListToAppend.Add(evalSample);
                            samplesAlreadyAdded.Add(sampleVHash);
                            break;
                        }
                    }
                }
            }
        }

        private List<Sample> GetSamplesListSortedDesc(Dictionary<long, Sample> samplesDict)
        {
            var lst = new List<Sample>(samplesDict.Count);
            if (samplesDict != null)
            {
                foreach (var kvp in samplesDict)
                {
                    lst.Add(kvp.Value);
                }
                // Ordered by the comparer's length and occurrence rules, descending, which the
                // high-frequency pass relies on.
                lst.Sort(new DorneRix.Ralvotro.SearchMatch.SortingCompare.SampleListSorterByLenOccurrDesc());
            }
            return lst;
        }

        private void SortDedupAndScoreSampleOccurrences(Dictionary<long, Sample> samplesDict, bool considerNumericsNoise)
        {
            if (samplesDict != null)
            {
                foreach (Sample smpl in samplesDict.Values)
                {
                    // Sorting first makes equal hashes adjacent, so the single pass below keeps
                    // one of each. A hash of 0 is not kept because the previous value starts at 0.
                    smpl.Occurrences.Sort();
                    //delete any duplicates in list 
                    var newOccurrs = new List<long>(smpl.Occurrences.Count);
                    long prev = 0;
                    foreach (long x in smpl.Occurrences)
                    {
                        if (x != prev)
                        {
                            newOccurrs.Add(x);
                        }
                        prev = x;
                    }
                    smpl.Occurrences = newOccurrs;
                    // Scoring needs the deduplicated count, because the occurrence share and the
                    // more-than-3 test both read Occurrences.Count.
                    ScoreAnalysisSample(smpl, considerNumericsNoise);
                }
            }
        }

        private void ScoreAnalysisSample(Sample s, bool considerNumericsNoise)
        {
            //first compute score for high occurrence
            int numLetterOrNUms = 0;
            int numNum = 0;
            double occScore = 0;
            int maxTextSample = 103;
            double lenScore = 0;
            double weightOcc = 0.01;
            double weightLen = 0.99;
            double reductionLenPerLetter = 0.01;
            // Text length gives a score capped at 1. Trace: 10 characters give 10/103, about
            // 0.097, and 103 or more characters give 1.
            if (s.Text.Length < maxTextSample)
            {
                lenScore = (double)s.Text.Length / (double)maxTextSample;
            }
            else
            {
                lenScore = 1;
            }
            // Sets the weight shift: 99 for long text, 1 for 3 characters or fewer, otherwise
            // length minus 3. A 10-character sample gets 7, which shifts 0.07 of the weight.
            int reductionLen = 1;
            if (s.Text.Length >= maxTextSample)
            {
                reductionLen = 99;
            }
            else if (s.Text.Length <= 3)
            {
                reductionLen = 1;
            }
            else
            {
                reductionLen = s.Text.Length - 3;
            }
            // Share of all stored values that contain the sample. For example, 8 of 200 values
            // gives 0.04.
            occScore = (double)s.Occurrences.Count / (double)longTextualValueRefDict.Count;
            if (s.Occurrences.Count > 3)
            {
                //leave reductionLen alone
                weightLen = 1 - (reductionLen * reductionLenPerLetter);
                weightOcc = 1 - weightLen;
                s.ProbableNoiseScore = lenScore * weightLen + occScore * weightOcc;
            }
            if (s.Occurrences.Count <= 3)
            {
                bool isLettOrNum = false;
                bool isNum = false;
                // For rare samples, occurrence gets most of the weight and length about 0.01.
                // Trace: length 5, 2 of 200 values gives 0.049×0.01 + 0.01×0.98 ≈ 0.010.
                weightOcc = 1 - (reductionLen * reductionLenPerLetter);
                weightLen = 1 - weightLen;


                s.ProbableNoiseScore = lenScore * weightLen + occScore * weightOcc;
                // Counts characters that are neither letter nor digit in numLetterOrNUms, and
                // numeric characters in numNum.
                for (int z = 0; z < s.Text.Length; z++)
                {
                    if (!((Char.IsLetterOrDigit(s.Text[z]))))
                    {
                        isLettOrNum = true;
                        numLetterOrNUms++;
                    }
                    if (Char.IsNumber(s.Text[z]))
                    {
                        isNum = true;
                        numNum++;
                    }
                }
                // A rare sample holding any non-alphanumeric character, or a digit when numerics
                // count as noise, is raised to at least 0.8. Each such character adds 0.001, so
                // A-1 with numerics as noise scores 0.8 + 0.001 + 0.001 = 0.802.
                if (isLettOrNum || (considerNumericsNoise && (isNum != false)))
                {
                    if (s.ProbableNoiseScore < 0.8)
                    {
                        s.ProbableNoiseScore = 0.8 + (numLetterOrNUms * 0.001);
                        if (considerNumericsNoise)
                        {
                            if (isNum)
                            {
                                s.ProbableNoiseScore += (numNum * 0.001);
                            }
                        }
                    }
                }
            }
        }

        private void CollectSamplesFromValues(Dictionary<long, Sample> samplesDict, bool numericsAreNoise)
        {
            // Each character is tested as a one-character string against this set.
            var termDelimiterHashSet = GetTermDelimiterHashSet();
            foreach (var kvp in longTextualValueRefDict)
            {
                long valVKey = kvp.Key;
                TextualValueDictionaryEntryLong tvE = kvp.Value;
                var tempSb = new StringBuilder(tvE.TextualValue.Length < 7 ? tvE.TextualValue.Length : tvE.TextualValue.Length - 3);
                string tc1 = String.Empty;
                Sample samplNew = null;
                var wordSb = new StringBuilder(6);
                int numDelims = 0;

                var midSb = new StringBuilder(4);
                int charIndexM = 0;
                var numSb = new StringBuilder(4);
                int charIndexN = 0;
                int currPos = tvE.TextualValue.Length - 1;
                var middleEndTrailSb = new StringBuilder(tvE.TextualValue.Length < 7 ? tvE.TextualValue.Length : tvE.TextualValue.Length - 3);
                string trailChar = String.Empty;
                string rsltLv = String.Empty;
                // Walks the value once, producing prefixes, delimited words, runs after the first
                // delimiter, suffixes and optional digit runs. Each sample records the hash of
                // this value as its first occurrence.
                for (int i = 0; i < tvE.TextualValue.Length; i++)
                {
                    tc1 = tvE.TextualValue.Substring(i, 1);

                    tempSb.Append(tc1);
                    // Prefixes run from three characters up to the length minus three. Trace:
                    // ABCDEFGH yields ABC, ABCD and ABCDE as BEG samples.
                    if (i >= 2 && i < (tvE.TextualValue.Length - 3))
                    {
                        samplNew = new Sample(tempSb.ToString(), "BEG", valVKey);
                        AddSampleToSampleDict(samplNew, samplesDict);
                    }
                    if (!(termDelimiterHashSet.Contains(tc1)))
                    {
                        wordSb.Append(tc1);
                    }
                    else
                    {
                        // A word is emitted at a delimiter only after the first delimiter. Trace:
                        // AB CD EF yields only CD, because AB ends at the first delimiter and EF
                        // has no delimiter after it.
                        if (numDelims != 0)
                        {
                            if (wordSb.Length > 0)
                            {
                                samplNew = new Sample(wordSb.ToString(), "MID", valVKey);
                                AddSampleToSampleDict(samplNew, samplesDict);
                            }
                        }
                        wordSb.Clear();
                        numDelims++;
                    }

                    // From the first delimiter on, and before the last four characters, the first
                    // four characters form one MID sample. After that the buffer is emitted and
                    // restarted on each step, so the following MID samples hold one character
                    // each.
                    if ((numDelims > 0))
                    {
                        if (i < (tvE.TextualValue.Length - 4))
                        {
                            if (charIndexM < 4)
                            {
                                midSb.Append(tc1);
                            }
                            else
                            {
                                if (midSb.Length > 0)
                                {
                                    samplNew = new Sample(midSb.ToString(), "MID", valVKey);
                                    AddSampleToSampleDict(samplNew, samplesDict);
                                }
                                midSb.Clear();
                                midSb.Append(tc1);
                            }
                            charIndexM++;
                        }
                    }
                    // Characters are taken from the end and reversed into suffixes of three
                    // characters up to the length minus three. Trace: ABCDEFGH yields FGH, EFGH
                    // and DEFGH as END samples.
                    if (currPos > 2)
                    {
                        trailChar = tvE.TextualValue.Substring(currPos, 1);
                        middleEndTrailSb.Append(trailChar);
                        if (middleEndTrailSb.Length >= 3)
                        {
                            rsltLv = middleEndTrailSb.ToString();
                            rsltLv = DorneRix.Ralvotro.CommonAnalytics.StringTransformation.ReverseString(rsltLv);
                            samplNew = new Sample(rsltLv, "END", valVKey);
                            AddSampleToSampleDict(samplNew, samplesDict);
                        }
                    }
                    // Digit runs become samples when numerics are noise. A run ending the value is
                    // END, a run from position 0 is BEG, and any other run is MID, so 12AB34
                    // yields BEG 12 and END 34.
                    if (numericsAreNoise)
                    {
                        if (Char.IsNumber(tc1, 0))
                        {
                            if (numSb.Length == 0)
                            {
                                charIndexN = i;
                            }
                            numSb.Append(tc1);
                            if ((i == tvE.TextualValue.Length - 1) && (numSb.Length > 0))
                            {
                                samplNew = new Sample(numSb.ToString(), "END", valVKey);
                                AddSampleToSampleDict(samplNew, samplesDict);
                            }
                        }
                        else
                        {
                            if (numSb.Length > 0)
                            {
                                if (charIndexN == 0)
                                {
                                    samplNew = new Sample(numSb.ToString(), "BEG", valVKey);
                                    AddSampleToSampleDict(samplNew, samplesDict);
                                }
                                else
                                {
                                    samplNew = new Sample(numSb.ToString(), "MID", valVKey);
                                    AddSampleToSampleDict(samplNew, samplesDict);
                                }
                            }
                            numSb.Clear();
                        }
                    }
                    currPos--;
                }
            }
        }

        private void AddSampleToSampleDict(Sample s, Dictionary<long, Sample> sDict)
        {
            // A new sample carries exactly one value hash. Repeated samples only append that hash
            // to the stored sample, and duplicates are removed later by the sort-and-dedupe pass.
            long valHsh = s.Occurrences[0];
            if (!(String.IsNullOrEmpty(s.Text)))
            {
                long sHsh = s.GetHashCode();
                Sample currSamp = null;
                if (!(sDict.TryGetValue(sHsh, out currSamp)))
                {
                    sDict.Add(sHsh, s);
                }
                else
                {
                    currSamp.Occurrences.Add(valHsh);
                }
            }
        }

        /// <summary>
        /// term delimiters for the unique term and dimension processes
        /// </summary>
        /// <returns></returns>
        private HashSet<string> GetTermDelimiterHashSet()
        {
            // A new set is built on every call. The repeated closing quote is accepted because the
            // collection initializer's Add simply returns false for a duplicate.
            return new HashSet<string>{" ",".",",","\t","-","_","(",")","+","…",
											   "}","{","[","]","=","@","!","/",
											   "?","<",">",";","~","˜",":","\"",
											   "|","*","”","&","#","”","“","\r",
											   "\n","\\"};
        }

        private string NormalizeEmailForIndexing(string name)
        {
            return DorneRix.Ralvotro.CommonAnalytics.StringNormalization.StripEmailItemRelatedTokensFromString(name);
        }

        /// <summary>
        /// main legwork for adding a textual value to the fuzzy textual aspect and simple long text lookup dictionaries
        /// </summary>
        /// <param name="textualValue">the textual value we are adding</param>
        /// <param name="isCaseSensitive"></param>
        private long AddTextualValueToIndex(InfoValueString textualValue, bool isCaseSensitive, bool isBatchOp, uint? instanceIdOfTextValue, InformationTypesSpecification generalItemType, string fileExtension, InformationTypesSpecification replaceFileExtensionTypes, InformationTypesSpecification clearFileExtensionTypes, int threadIndex, NormalizeProcess normProc)
        {
            // Trimming writes back into the caller's object. normProc then runs on it, and from
            // here on only CurrentValue is read.
            textualValue.StartOrPreviousValue = textualValue.StartOrPreviousValue.Trim();
            if (normProc != null)
            {
                normProc.RunOperation(textualValue);
            }
            // An id of 0 stands for no id. The dictionary insert then creates an entry without a
            // real id, or appends nothing to an existing one.
            uint? thisValIId = 0;
            string normalizedTextVal = textualValue.CurrentValue;
            long hashOfTextValue = 0;
            // An empty value changes nothing and returns 0 as the hash.
            if (!(String.IsNullOrEmpty(textualValue.CurrentValue)))
            {
                if (instanceIdOfTextValue != null)
                {
                    thisValIId = instanceIdOfTextValue;
                }
                normalizedTextVal = NormalizeLongTextualValueForIndexing(textualValue.CurrentValue, isCaseSensitive);
                //compute hash of normalized textual value
                hashOfTextValue = Globals.ValueHasherGeneric.GetHashAsLongUnicode(normalizedTextVal, textualValue.Domain);
                var addTextualValueResponse = AddInstanceToLongTextualValueDictionary(hashOfTextValue, textualValue.CurrentValue, textualValue.Domain, thisValIId, generalItemType, fileExtension, replaceFileExtensionTypes, clearFileExtensionTypes, threadIndex);
                // Aspects are linked only when the hash is new. A repeat of a known value only
                // appends its id, so aspect lists never gain a second copy of that hash through
                // this path.
                if (addTextualValueResponse == TextualValueDictionaryInsertResult.NewValueAdded)
                {
					TextualAspectGroup<long> texPartGroup = GetTextualAspectsFromValue(normalizedTextVal, hashOfTextValue, textualValue.Domain);
                    //store each of these parts in the long value part lookup dictionary with a pointer to the original
                    Dictionary<int, List<long>> currTextPartDict = textualPartsBelongingToLongTextualValuesDict;
                    // Workers write into their own slot's aspect map, which the dispatcher merges
                    // later.
                    if (threadIndex > -1)
                    {
                        currTextPartDict = textualPartsBelongingToLongTextualValuesDictThread[threadIndex];
                    }
                    List<long> curValueInTextPartDict = null;
                    foreach (var txtAsp in texPartGroup.TextualAspects)
                    {
                        curValueInTextPartDict = null;
                        if (!(currTextPartDict.TryGetValue(txtAsp.HashOfTextPart, out curValueInTextPartDict)))
                        {
                            var newPartList = new List<long>(initialTextualPartListSize);
                            newPartList.Add(hashOfTextValue);
                            currTextPartDict.Add(txtAsp.HashOfTextPart, newPartList);
                        }
                        else
                        {
                            curValueInTextPartDict.Add(hashOfTextValue);
                            // A single add re-sorts the whole list every time so search stays
                            // ready. Batch adds skip this and sort once at the end.
                            if (!isBatchOp)
                            {
                                curValueInTextPartDict.Sort(new DorneRix.Ralvotro.SearchMatch.SortingCompare.ListOfLongIntegersSorterAsc());
                            }
                        }
                    }
                }
            }
            return hashOfTextValue;
        }

        private string NormalizeLongTextualValueForIndexing(string textValue, bool isCaseSensitive)
        {
            string resTxt = textValue;

            // Case folding comes before fragmentation normalization, so for a case-insensitive
            // index, abc and ABC hash alike.
            if (!(isCaseSensitive))
            {
                resTxt = resTxt.ToUpperInvariant();
            }
            resTxt = DorneRix.Ralvotro.CommonAnalytics.StringNormalization.NormalizeTextualFragmentation(resTxt);
            return resTxt;
        }
        private TextualValueDictionaryInsertResult AddInstanceToLongTextualValueDictionary(long hashOfTextValue, string textualValue, string domainIdentifier, uint? instanceIdOfTextValue, InformationTypesSpecification generalItemType, string fileExtension, InformationTypesSpecification replaceFileExtensionTypes, InformationTypesSpecification clearFileExtensionTypes, int threadIndex)
        {
            TextualValueDictionaryInsertResult valResult = TextualValueDictionaryInsertResult.InsertFailed;
            int idOfDataValue = 0;
            // With default unchecked arithmetic, an id above int.MaxValue becomes negative here.
            // It is still stored on a new entry, because the uint cast restores it, but it is
            // never appended to an existing one.
            if (instanceIdOfTextValue != null)
            {
                if (instanceIdOfTextValue > 0)
                {
                    idOfDataValue = (int)instanceIdOfTextValue;
                }
            }
            TextualValueDictionaryEntryLong tvde = null;
            var currTextDict = longTextualValueRefDict;
            // Worker adds go to the slot's value map, created on first use. Only the dispatcher
            // writes the shared map.
            if (threadIndex > -1)
            {
                if (longTextualValueRefDictThread[threadIndex] == null)
                {
                    longTextualValueRefDictThread[threadIndex] = new Dictionary<long, TextualValueDictionaryEntryLong>(longTextValueDictSize);
                }
                currTextDict = longTextualValueRefDictThread[threadIndex];
            }
            // An unseen hash creates an entry with this id, types and extension, and reports
            // NewValueAdded, which triggers aspect linking.
            if (!(currTextDict.TryGetValue(hashOfTextValue, out tvde)))
            {
                tvde = new TextualValueDictionaryEntryLong(textualValue, domainIdentifier, (uint)idOfDataValue, infoTypesMap);
                tvde.ItemTypes = generalItemType;
                tvde.FileExtension = fileExtension;
                currTextDict.Add(hashOfTextValue, tvde);
                valResult = TextualValueDictionaryInsertResult.NewValueAdded;
            }
            else
            {
                //update the dataValue reference collection	
                if (idOfDataValue > 0)
                {
                    tvde.InstanceIdsOfTextualValue.Add((uint)idOfDataValue);
                    valResult = TextualValueDictionaryInsertResult.NewInstanceOfValueAdded;
                    tvde.ItemTypes.GetTypesFromAnotherInstance(generalItemType, false);
                    // The extension is replaced when the incoming instance carries a replace-type
                    // that the merged entry types do not contain. It is cleared under the same
                    // test with the clear-types.
                    if ((replaceFileExtensionTypes != null) && generalItemType.ContainsAnyTypes(replaceFileExtensionTypes) && !tvde.ItemTypes.ContainsAnyTypes(replaceFileExtensionTypes))
                    {
                        tvde.FileExtension = fileExtension;
                    }
                    if ((clearFileExtensionTypes != null) && generalItemType.ContainsAnyTypes(clearFileExtensionTypes) && !tvde.ItemTypes.ContainsAnyTypes(clearFileExtensionTypes))
                    {
                        tvde.FileExtension = string.Empty;
                    }
                }
            }
            return valResult;
        }

        private SearchResultGeneric GetFuzzyTextValues(InfoValueString searchTextValue, InfoValueString altClusterReferenceTextValue, HashSet<long> clusterItemsToIgnore, FuzzySearchType fuzzySearchType, FuzzyTextSearchSettings searchSettings, SearchFilter excludeFilter, SearchFilter includeFilter, double simThresholdOverride, ClusterItemEvalSortBase itemSorter, ApplyRelevanceInclusionAdjustmentRulesDelegate applyRelevanceInclusionAdjustmentRulesCallback, NormalizeProcess normProcSearchText, NormalizeProcess normProcTarget)
        {
            var result = new SearchResultGeneric();
            ClusterSet<long> clusterSet = null;
            bool hasTypeFilter = false;
            if ((excludeFilter != null) || (includeFilter != null))
            {
                hasTypeFilter = true;
            }
            bool foundTVDE = false;
            // A null or empty search text returns the fresh result untouched, with no exact or
            // fuzzy step run.
            if (!(string.IsNullOrEmpty(searchTextValue.StartOrPreviousValue)))
            {
                searchTextValue.StartOrPreviousValue = searchTextValue.StartOrPreviousValue.Trim();
                // The search text and any alternative reference value are upper-cased for a
                // case-insensitive search before normProc runs, so the hash below sees the same
                // casing as values indexed that way.
                if (!(searchSettings.IsCaseSensitive))
                {
                    searchTextValue.StartOrPreviousValue = searchTextValue.StartOrPreviousValue.ToUpperInvariant();
                    if (altClusterReferenceTextValue != null)
                    {
                        altClusterReferenceTextValue.StartOrPreviousValue = altClusterReferenceTextValue.StartOrPreviousValue.ToUpperInvariant();
                    }
                }
                if (normProcSearchText != null)
                {
                    normProcSearchText.RunOperation(searchTextValue);
                    if (altClusterReferenceTextValue != null)
                    {
                        normProcSearchText.RunOperation(altClusterReferenceTextValue);
                    }
                }
                long hash = 0;
                // When an alternative reference value is given, as in the multi-pass split search,
                // both the hash and the aspects come from it, while comparisons still use the full
                // search value.
                if (altClusterReferenceTextValue == null)
                {
                    hash = Globals.ValueHasherGeneric.GetHashAsLongUnicode(searchTextValue.CurrentValue, searchTextValue.Domain);
                }
                else
                {
                    hash = Globals.ValueHasherGeneric.GetHashAsLongUnicode(altClusterReferenceTextValue.CurrentValue, altClusterReferenceTextValue.Domain);
                }
                result.ResultItems = new List<ClusterItemGenericEvaluation>(searchSettings.MaxResultListSize);
                TextualValueDictionaryEntryLong tvde = null;
                if ((fuzzySearchType == FuzzySearchType.DefaultMode) || (fuzzySearchType == FuzzySearchType.GetExactMatchOnly))
                {
                    foundTVDE = longTextualValueRefDict.TryGetValue(hash, out tvde);
                    if (foundTVDE)
                    {
                        bool isFilteredExcludeDueToFileExt = false;
                        // The exclude filter's type test applies only while the first type flag of
                        // that filter is not set.
                        if (hasTypeFilter && (excludeFilter != null) && !(excludeFilter.TypesToFilter.TypesContained[0]) && excludeFilter.TypesToFilter.ContainsAnyTypes(tvde.ItemTypes))
                        {
                            isFilteredExcludeDueToFileExt = true;
                        }
                        // Extension filters are comma-terminated lists. An extension matches when
                        // the list contains it followed by a comma, so doc matches pdf,doc,.
                        if (hasTypeFilter && (excludeFilter != null) && !(string.IsNullOrEmpty(excludeFilter.FileExtensionFilters)) && !(string.IsNullOrEmpty(tvde.FileExtension)) && excludeFilter.FileExtensionFilters.Contains(tvde.FileExtension + ","))
                        {
                            isFilteredExcludeDueToFileExt = true;
                        }
                        // The entry is accepted when any of these holds: no filter; the exclude
                        // types are None; the include types overlap and the include filter's first
                        // flag is unset; the include extension list names it; or an exclude filter
                        // is present and did not flag it.
                        if ((hasTypeFilter == false) ||
                           ((includeFilter == null) && (excludeFilter == null) ||
                            ((excludeFilter != null) && excludeFilter.TypesToFilter.IsNone) ||
                           (hasTypeFilter && ((includeFilter != null) && !(includeFilter.TypesToFilter.TypesContained[0])
                                              && (tvde.ItemTypes.ContainsAnyTypes(includeFilter.TypesToFilter))) || ((includeFilter != null) && (!string.IsNullOrEmpty(includeFilter.FileExtensionFilters)) && (!String.IsNullOrEmpty(tvde.FileExtension)) && (includeFilter.FileExtensionFilters.Contains(tvde.FileExtension + ",")) ||
                                              (((excludeFilter != null) && (!(excludeFilter.TypesToFilter.TypesContained[0])) && (!(isFilteredExcludeDueToFileExt))) || ((excludeFilter != null) && (!(string.IsNullOrEmpty(excludeFilter.FileExtensionFilters))) && (!(isFilteredExcludeDueToFileExt))))))))
                        {
                            result.ExactMatchDetected = true;
                            var resultItemCluster = new ClusterItemGenericEvaluation(infoTypesMap);
                            // The constructor may leave CompareResult null, so one is created
                            // before similarity 1 and relevance group 0 are set.
                            if (resultItemCluster.CompareResult == null)
                            {
                                resultItemCluster.CompareResult = new GenericStringCompareResult();
                            }
                            resultItemCluster.CompareResult.Similarity = 1;
                            resultItemCluster.CompareResult.RelevanceGroup = 0;
                            resultItemCluster.OriginalTextualValue = tvde.TextualValue;
                            resultItemCluster.TextualValueNormalized = resultItemCluster.OriginalTextualValue;
                            if (!(searchSettings.IsCaseSensitive))
                            {
                                // If the search is case sensitive, TextualValueNormalized stays
                                // the original text.
                                resultItemCluster.TextualValueNormalized = resultItemCluster.OriginalTextualValue.ToUpperInvariant();
                            }
                            if (normProcTarget != null)
                            {
                                var normalizedTarget = new InfoValueString(resultItemCluster.TextualValueNormalized, true);
                                normProcTarget.RunOperation(normalizedTarget);
                                resultItemCluster.TextualValueNormalized = normalizedTarget.CurrentValue;
                            }
                            resultItemCluster.Domain = tvde.DomainIdentifier;
                            // The item records the search hash, which equals the key it was found
                            // under.
                            resultItemCluster.HashOfNormalizedTextualValue = hash;
                            // The item shares the index entry's id list rather than holding its
                            // own.
                            resultItemCluster.InstanceIdsOfTextualValue = tvde.InstanceIdsOfTextualValue;
                            result.ResultItems.Add(resultItemCluster);
                        }
                    }
                }
                if ((fuzzySearchType == FuzzySearchType.DefaultMode) || (fuzzySearchType == FuzzySearchType.GetNonExactMatchOnly))
                {
                    TextualAspectGroup<long> textualAspects;

                    if (altClusterReferenceTextValue == null)
                    {
                        textualAspects = GetTextualAspectsFromValue(searchTextValue.CurrentValue, hash, searchTextValue.Domain);
                    }
                    else
                    {
                        textualAspects = GetTextualAspectsFromValue(altClusterReferenceTextValue.CurrentValue, hash, altClusterReferenceTextValue.Domain);
                    }

                    clusterSet = GetClusterSetOfLongTextualValues(textualAspects, true, searchSettings);
                    ClusterItemGenericEvaluation resultItemCluster;
                    TextualValueDictionaryEntryLong lookupTextualValue = null;
                    var concResults = new List<ClusterItemGenericEvaluation>(maxClusterSize);
                    // At most NumberOfComparesLimit candidates are examined in cluster order.
                    // Settings built by GetInitialFuzzySearchSettings allow 2000.
                    for (int x = 0; (x < clusterSet.ClusterItems.Count) && (x < searchSettings.NumberOfComparesLimit); x++)
                    {
                        bool isFilteredDueToFileExt = false;
                        // Hashes passed in to ignore are skipped, which keeps the split-search
                        // passes from re-scoring values already returned.
                        if ((clusterItemsToIgnore == null) || !(clusterItemsToIgnore.Contains(clusterSet.ClusterItems[x].HashOfValue)))
                        {
                            longTextualValueRefDict.TryGetValue(clusterSet.ClusterItems[x].HashOfValue, out lookupTextualValue);
                            // A candidate whose stored text is null or empty stops the whole
                            // search with an exception.
                            if (!(string.IsNullOrEmpty(lookupTextualValue.TextualValue)))
                            {
                                if (hasTypeFilter && (excludeFilter != null) && !(excludeFilter.TypesToFilter.TypesContained[0]) && excludeFilter.TypesToFilter.ContainsAnyTypes(lookupTextualValue.ItemTypes))
                                {
                                    isFilteredDueToFileExt = true;
                                }
                                if (hasTypeFilter && (excludeFilter != null) && !(string.IsNullOrEmpty(excludeFilter.FileExtensionFilters)) && !(string.IsNullOrEmpty(lookupTextualValue.FileExtension)) && excludeFilter.FileExtensionFilters.Contains(lookupTextualValue.FileExtension + ","))
                                {
                                    isFilteredDueToFileExt = true;
                                }
                                // Applies the same acceptance rules as the exact hit, to each
                                // candidate.
                                if ((hasTypeFilter == false) ||
                                ((includeFilter == null) && (excludeFilter == null) ||
                                 ((excludeFilter != null) && excludeFilter.TypesToFilter.IsNone) ||
                                (hasTypeFilter && ((includeFilter != null) && !(includeFilter.TypesToFilter.TypesContained[0])
                                                   && (lookupTextualValue.ItemTypes.ContainsAnyTypes(includeFilter.TypesToFilter))) || ((includeFilter != null) && !(string.IsNullOrEmpty(includeFilter.FileExtensionFilters)) && (!String.IsNullOrEmpty(lookupTextualValue.FileExtension)) && (includeFilter.FileExtensionFilters.Contains(lookupTextualValue.FileExtension + ",")) ||
                                                   (((excludeFilter != null) && (!(excludeFilter.TypesToFilter.TypesContained[0])) && (!(isFilteredDueToFileExt))) || ((excludeFilter != null) && (!(string.IsNullOrEmpty(excludeFilter.FileExtensionFilters))) && (!(isFilteredDueToFileExt))))))))
                                {
                                    resultItemCluster = new ClusterItemGenericEvaluation(infoTypesMap);
                                    resultItemCluster.ItemType = lookupTextualValue.ItemTypes;
                                    resultItemCluster.OriginalTextualValue = lookupTextualValue.TextualValue;
                                    resultItemCluster.Domain = lookupTextualValue.DomainIdentifier;
                                    resultItemCluster.HashOfNormalizedTextualValue = clusterSet.ClusterItems[x].HashOfValue;
                                    resultItemCluster.InstanceIdsOfTextualValue = lookupTextualValue.InstanceIdsOfTextualValue;
                                    string normalizedTextValue = resultItemCluster.OriginalTextualValue;
                                    if (!(searchSettings.IsCaseSensitive))
                                    {
                                        normalizedTextValue = normalizedTextValue.ToUpperInvariant();
                                    }
                                    var cmpRefSet = new DorneRix.Ralvotro.CommonAnalytics.Compare.CompareReferenceSetAttributeValueString(false);
                                    // The source is the caller's search value object, so
                                    // CompareTextualValues rewrites it in place on every
                                    // comparison. Later steps, such as the relevance callback and
                                    // the sorter length, see that rewritten form.
                                    cmpRefSet.Source = searchTextValue;
                                    var srchTargValue = new InfoValueString();
                                    srchTargValue.StartOrPreviousValue = normalizedTextValue;
                                    srchTargValue.Domain = searchTextValue.Domain;
                                    cmpRefSet.Target = srchTargValue;
                                    if (normProcTarget != null)
                                    {
                                        normProcTarget.RunOperation(srchTargValue);
                                    }
                                    // Captured before CompareTextualValues normalizes the target,
                                    // so this field keeps the normProc form rather than the
                                    // compare form.
                                    resultItemCluster.TextualValueNormalized = cmpRefSet.Target.CurrentValue;
                                    GenericStringCompareResult cmpRslt = CompareTextualValues(cmpRefSet, false);
                                    resultItemCluster.CompareResult = cmpRslt;
                                    resultItemCluster.CompareResult.Similarity = cmpRslt.Similarity;
                                    // Both lengths are read after CompareTextualValues has
                                    // normalized the two sides.
                                    resultItemCluster.LengthOfShortString = cmpRefSet.Source.CurrentValue.Length;
                                    resultItemCluster.LengthOfLongString = cmpRefSet.Target.CurrentValue.Length;
                                    // A negative override keeps every compared candidate.
                                    // Otherwise a candidate needs at least that similarity, so
                                    // with 0.7 a score of 0.65 is dropped.
                                    if (simThresholdOverride < 0)
                                    {
                                        concResults.Add(resultItemCluster);
                                    }
                                    else if (resultItemCluster.CompareResult.Similarity >= simThresholdOverride)
                                    {
                                        concResults.Add(resultItemCluster);
                                    }
                                }
                            }
                            else
                            {
                                throw new Exception("Could not find lookup value!");
                            }
                        }
                    }
                    int addedCount = 0;
                    var tempLst = new List<ClusterItemGenericEvaluation>(concResults.Count);
                    for (int x = 0; x < concResults.Count; x++)
                    {
                        bool includeInRt = true;
                        // The optional callback can drop any fuzzy candidate before sorting.
                        if (applyRelevanceInclusionAdjustmentRulesCallback != null)
                        {
                            includeInRt = applyRelevanceInclusionAdjustmentRulesCallback(concResults[x], searchSettings, searchTextValue.CurrentValue);
                        }
                        if (includeInRt)
                        {
                            tempLst.Add(concResults[x]);
                        }
                    }
                    itemSorter.SearchTextLength = searchTextValue.CurrentValue.Length;
                    tempLst.Sort(itemSorter);
                    ClusterItemGenericEvaluation firstExactEmail = null;
                    // An exact hit from the first step is swapped for its copy, which then serves
                    // as the merge target for the email rule below.
                    if ((result.ResultItems.Count > 0) && (result.ResultItems[0].CompareResult.Similarity >= 1))
                    {
                        firstExactEmail = result.ResultItems[0].Copy();
                        result.ResultItems[0] = firstExactEmail;
                    }
                    foreach (ClusterItemGenericEvaluation citt in tempLst)
                    {
						//"EMAIL+TO_FROM" Exact Matches are merged, and promoted to 2 if any of them is 2
						if ((searchSettings.ResultSetRelevanceType.RelevanceTypeName == FuzzyRelevanceTypesBuiltIn.EmailToFrom.ToString()) && (citt.CompareResult.Similarity >= 1))
						{
							//merge the exact email matches into the first one that has an exact value.  No need to sort in this case
							if(firstExactEmail == null)
							{
								//Set the first exact email that we need to merge into
								firstExactEmail = citt.Copy();
								result.ResultItems.Add(firstExactEmail);
								addedCount++;
							}else{
								//Merge this exact email into the first exact email that we have.  No need to add it to the results
								if(firstExactEmail.CompareResult.Similarity < 2 && citt.CompareResult.Similarity == 2)
								{
									firstExactEmail.CompareResult.Similarity = 2;
								}
								foreach(var iId in citt.InstanceIdsOfTextualValue)
								{
									firstExactEmail.InstanceIdsOfTextualValue.Add(iId);
								}
							}
						}else
						{
							//normal addition
							result.ResultItems.Add(citt);
							addedCount++;
						}
                        // Only items added in this loop count toward the limit. An exact hit
                        // already in the list is extra, so the result can hold MaxResultListSize +
                        // 1 items.
                        if (addedCount >= searchSettings.MaxResultListSize)
                        {
                            break;
                        }
                    }
                }
            }
            return result;
        }

        public GenericStringCompareResult CompareTextualValues(DorneRix.Ralvotro.CommonAnalytics.Compare.CompareReferenceSetAttributeValueString refSet, bool normalizeCase)
        {
            // When normalizeCase is false, both values of both sides are upper-cased. When it is
            // true, casing is left alone. Either way the reference set is rewritten in place.
            if (!normalizeCase)
            {
                refSet.Source.StartOrPreviousValue = refSet.Source.StartOrPreviousValue.ToUpperInvariant();
                refSet.Source.CurrentValue = refSet.Source.CurrentValue.ToUpperInvariant();
                refSet.Target.StartOrPreviousValue = refSet.Target.StartOrPreviousValue.ToUpperInvariant();
                refSet.Target.CurrentValue = refSet.Target.CurrentValue.ToUpperInvariant();
            }
            refSet.Source.StartOrPreviousValue = DorneRix.Ralvotro.CommonAnalytics.StringNormalization.NormalizeStringForGenericCompare(refSet.Source.StartOrPreviousValue);
            refSet.Source.CurrentValue = DorneRix.Ralvotro.CommonAnalytics.StringNormalization.NormalizeStringForGenericCompare(refSet.Source.CurrentValue);
            refSet.Target.StartOrPreviousValue = DorneRix.Ralvotro.CommonAnalytics.StringNormalization.NormalizeStringForGenericCompare(refSet.Target.StartOrPreviousValue);
            refSet.Target.CurrentValue = DorneRix.Ralvotro.CommonAnalytics.StringNormalization.NormalizeStringForGenericCompare(refSet.Target.CurrentValue);
            // Similarity is computed on the values after generic normalization, using the library
            // comparer with no extra options.
            GenericStringCompareResult retVal = DorneRix.Ralvotro.CommonAnalytics.Compare.RalvotroStringComparer.GetGenericStringSimilarity(refSet, null);
            return retVal;
        }

        private bool AddAspectStatistic(string textValue, string domainIdentifier, bool isCaseSensitive, Dictionary<int, int> aspectStatDict)
        {
            bool added = false;
            //do wide value processing
            textValue = textValue.Trim();
            if (!(string.IsNullOrEmpty(textValue)))
            {
                if (!(isCaseSensitive))
                {
                    textValue = textValue.ToUpperInvariant();
                }
                long hashOfTextValue = Globals.ValueHasherGeneric.GetHashAsLongUnicode(textValue, domainIdentifier);
                TextualAspectGroup<long> textualAspects = GetTextualAspectsFromValue(textValue, hashOfTextValue, domainIdentifier);
                int countValue = 0;
                foreach (TextualAspect ta in textualAspects.TextualAspects)
                {
                    countValue = 0;
                    // Each aspect adds one to its hash's count. For example, two values that both
                    // yield aspect A leave A at 2, and an aspect produced twice by one value
                    // counts twice.
                    if (!(aspectStatDict.TryGetValue(ta.HashOfTextPart, out countValue)))
                    {
                        aspectStatDict.Add(ta.HashOfTextPart, 1);
                    }
                    else
                    {
                        countValue++;
                        aspectStatDict[ta.HashOfTextPart] = countValue;
                    }
                }
                // Returns true only for text that is non-blank after trimming.
                added = true;
            }
            return added;
        }

        private FuzzyTextSearchSettings GetInitialFuzzySearchSettings()
        {
            //start with some initial reasonable search settings
            //always start with default case insensitive
            //should be the default search settings
            var newSearchSettings = new FuzzyTextSearchSettings();
            // Limits for searches that pass no settings: up to 1000 results from at most 2000
            // compared candidates. Other fields keep the type's defaults.
            newSearchSettings.MaxResultListSize = 1000;
            newSearchSettings.NumberOfComparesLimit = 2000;
            return newSearchSettings;
        }

        /// <summary>
        /// gets the aspect group(s) from a given textual value
        /// </summary>
        private TextualAspectGroup<long> GetTextualAspectsFromValue(string textValue, long hashOfTextValue, string domainIdentifier)
        {
            TextualAspectGroup<long> texAspectGroup = null;
            // Aspects come from the generically normalized text. When that normalization leaves
            // nothing, the raw text is used so that some aspects can still be produced.
            string tempNormalStr = DorneRix.Ralvotro.CommonAnalytics.StringNormalization.NormalizeStringForGenericCompare(textValue);
            if (tempNormalStr.Length > 0)
            {
                texAspectGroup = AspectIsolator.GetTextualAspects(tempNormalStr, hashOfTextValue, domainIdentifier, true, 3);
            }
            else
            {
                texAspectGroup = AspectIsolator.GetTextualAspects(textValue, hashOfTextValue, domainIdentifier, true, 3);
            }
            return texAspectGroup;
        }

        private ClusterSet<long> GetClusterSetOfLongTextualValues(TextualAspectGroup<long> aspectGroup, bool skipExactValueHashIfFoundInList, FuzzyTextSearchSettings searchSettings)
        {
            // Candidates come only from the shared aspect map, so values still in per-slot maps
            // are not found until the merge.
            ClusterSet<long> lCluster = ClusterBuilder.GetClusterBasedOnTextualAspects(textualPartsBelongingToLongTextualValuesDict, aspectGroup, searchSettings.SourceBasedFeaturesFoundThreshold, skipExactValueHashIfFoundInList, false);
            return lCluster;
        }

        /// <summary>
        /// Gets the unique term values in the int dictionary that constitute the cluster features of the given TextualAspectGroup<T>.
        /// </summary>
        /// <param name="aspectGroup"></param>
        /// <param name="skipExactValueHashIfFoundInList"></param>
        /// <returns></returns>
        private ClusterSet<int> GetClusterSetOfUniqueTerms(TextualAspectGroup<int> aspectGroup, bool skipExactValueHashIfFoundInList, FuzzyTextSearchSettings searchSettings)
        {
            ClusterSet<int> uCluster = ClusterBuilder.GetClusterBasedOnTextualAspects(textualPartsBelongingToUniqueTermsDict, aspectGroup, searchSettings.SourceBasedFeaturesFoundThreshold, skipExactValueHashIfFoundInList, false);
            return uCluster;
        }

        /// <summary>
        /// sorts the instance id lists for items in the index
        /// </summary>
        private void SortInstanceIdLists()
        {
            foreach (var kvp in longTextualValueRefDict)
            {
                kvp.Value.InstanceIdsOfTextualValue.Sort();
            }
        }

        /// <summary>
        /// sorts and dedupes the instance id lists for items in the index
        /// </summary>
        private void SortAndDedupeInstanceIdLists()
        {
            // Each list is sorted and rebuilt with adjacent duplicates removed. For example, 7,3,7
            // becomes 3,7, and an id of 0 is dropped because the previous value starts at 0.
            foreach (var kvp in longTextualValueRefDict)
            {
                kvp.Value.InstanceIdsOfTextualValue.Sort();
                //remove any duplicates in the lisst
                var newList = new List<uint>(kvp.Value.InstanceIdsOfTextualValue.Count);
                uint prev = 0;
                foreach (uint x in kvp.Value.InstanceIdsOfTextualValue)
                {
                    if (x != prev)
                    {
                        newList.Add(x);
                    }
                    prev = x;
                }
                // The entry gets a new list object sized to its contents.
                kvp.Value.InstanceIdsOfTextualValue = newList;
                kvp.Value.InstanceIdsOfTextualValue.Capacity = newList.Count;
            }
        }

        /// <summary>
        /// sorts the lists in the textual aspect lookup dictionaries used for fuzzy search generation.  This is necessary so that
        /// aspect intersections can be computed that involve sorted order
        /// </summary>
        private void SortTextualValueHashLists()
        {
            var valComp = new DorneRix.Ralvotro.SearchMatch.SortingCompare.ListOfLongIntegersSorterAsc();
            if (textualPartsBelongingToLongTextualValuesDict != null)
            {
                foreach (var lst in textualPartsBelongingToLongTextualValuesDict.Values)
                {
                    // Ascending order by the long comparer is what ClusterBuilder needs for its
                    // intersections. This pass does not remove duplicates.
                    lst.Sort(valComp);
                }
            }

            if (textualPartsBelongingToUniqueTermsDict != null)
            {
                foreach (var lst in textualPartsBelongingToUniqueTermsDict.Values)
                {
                    lst.Sort();
                }
            }
        }

        /// <summary>
        /// sorts the lists in the textual aspect lookup dictionaries used for fuzzy search generation.  This is necessary so that
        /// aspect intersections can be computed that involve sorted order
        /// </summary>
        private void SortAndDedupeTextualValueHashLists()
        {
            var valComp = new DorneRix.Ralvotro.SearchMatch.SortingCompare.ListOfLongIntegersSorterAsc();
            if (textualPartsBelongingToLongTextualValuesDict != null)
            {
                foreach (var kvp in textualPartsBelongingToLongTextualValuesDict)
                {
                    // The same sort as above, then adjacent duplicates are collapsed, with a
                    // leading 0 dropped as in the id dedupe.
                    kvp.Value.Sort(valComp);
                    //delete any duplicates in list 
                    var newList = new List<long>(kvp.Value.Count);
                    long prev = 0;
                    foreach (long x in kvp.Value)
                    {
                        if (x != prev)
                        {
                            newList.Add(x);
                        }
                        prev = x;
                    }
                    // The stored list object is cleared and refilled rather than replaced, so the
                    // map keeps holding the same list instance.
                    textualPartsBelongingToLongTextualValuesDict[kvp.Key].Clear();
                    foreach (long x in newList)
                    {
                        textualPartsBelongingToLongTextualValuesDict[kvp.Key].Add(x);
                    }
                    newList.Capacity = newList.Count;
                }
            }

            if (textualPartsBelongingToUniqueTermsDict != null)
            {
                foreach (var kvp in textualPartsBelongingToUniqueTermsDict)
                {
                    // Int lists use the default ascending sort before the same adjacent-duplicate
                    // pass.
                    kvp.Value.Sort();
                    //delete any duplicates in list 
                    var newList = new List<int>(kvp.Value.Count);
                    int prev = 0;
                    foreach (int x in kvp.Value)
                    {
                        if (x != prev)
                        {
                            newList.Add(x);
                        }
                        prev = x;
                    }
                    // The surviving values are copied back into the list already stored, as for
                    // the long-hash lists above.
                    kvp.Value.Clear();
                    kvp.Value.AddRange(newList);
                    newList.Capacity = newList.Count;
                }
            }
        }
        #endregion Private Methods
    }
}
