/*
 * Keeps a hashed in-memory name index in several tables. Upper-cased, normalized first and last
 * names are stored as term entries keyed by a Unicode hash. Beside them sit letter-code chunk
 * entries that group names sharing an encoded first and last letter, a table of combined full
 * names carrying record ids, and link tables from each name-part hash to the full names that use
 * it. The Add methods fill these tables, and FindSimilarFirstNames and FindSimilarLastNames scan
 * every term with the fuzzy comparer, put known people first, then widen results through related
 * terms and the letter-code chunk. GetPersonNameSuggestionsFromSimilarNamePartsFound crosses the
 * two result lists into ranked full-name candidates, and SerializeToStream and
 * DeserializeFromStream write and read all seven tables in one fixed order.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DorneRix.Akin.CommonAnalytics.Compare;
using DorneRix.Akin.CommonTypes;
using DorneRix.Akin.SearchMatch.SortingCompare;
using DorneRix.Transformers;
using CommonAnalyticsStrings = DorneRix.Akin.CommonAnalytics.StringNormalization;
using CommonAnalyticsStringParsing = DorneRix.Akin.CommonAnalytics.StringParsing;

#endregion

namespace DorneRix.Akin.SearchMatch
{
    /// <summary>
    ///     This Indexer Type will keep track of terms within a given field and return a term set object or the values tagged
    ///     to it.
    /// </summary>
    /// <remarks>
    ///     Currently this will only be a similarity searcher based on levenshtein.
    /// </remarks>
    public class IndexerSearchPeopleNames : IIndexer
    {
        //These exist because quite a bit of the logic assumes if we cross this 'barrier' with no matches then it will never give us matches at all.

        //Else the user is at a disadvantage for in some cases the user has no chance of getting the data they want because we won't give them the results.
        //After a lot of thought it can be hard to deliver people based on specifics like this. Sometimes people change their name for certain, or
        // give up there second name for their child. Sometimes we cannot tell that this is not intentional.

        //In these cases the confidence level will be low, and the priority is on getting the most likely person so the user can then 
        //link and connect any other accounts that may exist.

        //When a user has no knowledge of a person it is very hard / impossible to retreive them unless we return everyone in a long sorted list.

        //value must match with Normalization on brand set in expression DomainCleanse
        public const string FirstNameDomainEncoding = "03";

        /// <summary>
        /// Suffixes appended to a name's two-letter code before hashing, so a first-name chunk and
        /// a last-name chunk with the same code get different keys even though each lives in its
        /// own table. The indexing methods and the GetHashes lookups must append the same suffix,
        /// or a chunk written at indexing time is never found at query time.
        /// </summary>
        public const string LastNameDomainEncoding = "04";
        /// <summary>
        /// Comparer that orders results by similarity, highest first. It ranks the generic and
        /// known-people result lists and the final suggestions; being static and readonly, one
        /// instance serves every indexer.
        /// </summary>
        private static readonly SortingCompare.ClusterItemPersonNameSortBySimilarityDesc PersonNameRsltSortBySimDesc = new SortingCompare.ClusterItemPersonNameSortBySimilarityDesc();
        /// <summary>
        /// Used only just before suggestions are de-duplicated. That step keeps the first of each
        /// run of equal HashOfNameFound values, so it relies on this comparer placing results with
        /// equal hashes next to each other.
        /// </summary>
        private static readonly ClusterItemPersonNameSortByAlphaSimDesc PersonNameRsltSortByNameSimDesc = new ClusterItemPersonNameSortByAlphaSimDesc();

        #region Public properties and local vars

        private string indexName;

        /// <summary>
        /// Keyed by the hash of a normalized first name. GenericTerm entries hold the name itself,
        /// while FirstLastCharOfTermDomainEncoded chunk entries share this table under the hash of
        /// a letter code plus the first-name suffix and list in RelatedTerms the hashes of names
        /// filed under that code. Searches tell the two kinds apart only by EntryType.
        /// </summary>
        private Dictionary<int, TermEntry> firstNamesDictionary;

        /// <summary>
        /// Hashes of first names added for known people, mapped to the normalized name. Searches
        /// use it only as a membership test, to move those names into the prioritized result list.
        /// </summary>
        private Dictionary<int, string> firstNamesOfKnownPeopleDict;

        /// <summary>
        /// Last-name counterpart of firstNamesOfKnownPeopleDict; filled by AddLastNameToIndex when
        /// isMostRelevant is set and checked by FindSimilarLastNames.
        /// </summary>
        private Dictionary<int, string> lastNamesMostRelevantDictionary;

        /// <summary>
        /// Last-name counterpart of firstNamesDictionary, holding both GenericTerm entries and
        /// chunk entries whose keys are built with the last-name suffix.
        /// </summary>
        private Dictionary<int, TermEntry> lastNamesDictionary;

        /// <summary>
        /// Keyed by the hash of the combined name built in AddFullCombinedNameToIndex; the value
        /// pairs that combined string with its record ids. Suggestions find candidates by hashing a
        /// FIRST LAST string, so the exact casing and single-space join of the stored string decide
        /// whether a candidate matches.
        /// </summary>
        private Dictionary<int, KeyValuePair<string, List<string>>> knownPersonFullNameDict;

        /// <summary>
        /// Maps a first-name hash, taken from StartOrPreviousValue when a person is added, to the
        /// hashes of every combined name using it. Entries are appended without a duplicate check,
        /// so adding the same person twice repeats the hash in the list.
        /// </summary>
        private Dictionary<int, List<int>> knownPersonFirstNamesDict;

        /// <summary>
        /// Same link table for last names, pointing into knownPersonFullNameDict.
        /// </summary>
        private Dictionary<int, List<int>> knownPersonLastNamesDict;
        
        /// <summary>
        /// A single hasher produces every key in every table; saved keys keep their meaning only if
        /// the same hashing is used when they are read back and queried.
        /// </summary>
        private readonly ValueHasher valHasher = new ValueHasher();

        //will prevent jitter, the assembly will not be able to service all it needs after a while.
        private int initialFirstNamesSize = 10000;
        /// <summary>
        /// Default capacities of 10000 entries each; the five-argument constructor replaces any of
        /// them with a positive value.
        /// </summary>
        private int initialLastNamesSize = 10000;
        private int initialWholeNamesSize = 10000;
        private int initialMostRelevantSize = 10000;

        private int MaxSearchResultListSize = 5;

        /// <summary>
        /// Set by every query method and read by KeepIndexesAlive. It starts at construction time,
        /// so an index that is never queried is first touched 29 seconds after it is built.
        /// </summary>
        private DateTime lastQueryTime = DateTime.Now;

        #endregion

        #region IIndexer Members

        /// <summary>
        /// Does nothing unless at least 29 seconds have passed since lastQueryTime. It then looks
        /// up key 100 in four of the tables, discards the outcome and swallows any exception. The
        /// key need not exist and nothing is changed, so calling it at any rate leaves the index
        /// contents as they were. The known-last-name table and the two link tables are not
        /// touched.
        /// </summary>
        public void KeepIndexesAlive()
        {
            if (DateTime.Now.Subtract(lastQueryTime) >= TimeSpan.FromSeconds(29))
            {

                //touch the indexes to prevent GC

                try
                {
                    // Each lookup is guarded by a null and non-empty check, so tables that are
                    // empty after truncation or construction are skipped.
                    if (firstNamesDictionary != null && firstNamesDictionary.Count > 0)
                    {
                        TermEntry dummyFindTerm = null;
                        firstNamesDictionary.TryGetValue(100, out dummyFindTerm);
                    }

                    if (firstNamesOfKnownPeopleDict != null && firstNamesOfKnownPeopleDict.Count > 0)
                    {
                        string dummyFindTerm = null;
                        firstNamesOfKnownPeopleDict.TryGetValue(100, out dummyFindTerm);
                    }

                    if (lastNamesDictionary != null && lastNamesDictionary.Count > 0)
                    {
                        TermEntry dummyFindTerm = null;
                        lastNamesDictionary.TryGetValue(100, out dummyFindTerm);
                    }

                    if (knownPersonFullNameDict != null && knownPersonFullNameDict.Count > 0)
                    {
                        KeyValuePair<string, List<string>> dummyFindTerm;
                        knownPersonFullNameDict.TryGetValue(100, out dummyFindTerm);
                    }

                }
                catch
                {

                }
            }
        }


        /// <summary>
        ///     Initialize (Constructor)
        /// </summary>
        /// <param name="setIndexName"></param>
        public IndexerSearchPeopleNames(string setIndexName, int setInitFirstNamesSize, int setInitLastNamesSize, int setInitWholeNamesSize, int setInitContactsSize) : this(setIndexName)
        {
            //--------------------------

            indexName = setIndexName;

            //--------------------------

            if (setInitFirstNamesSize > 0)
            {
                // These assignments run only after the chained single-argument constructor has
                // already built the dictionaries with the 10000 defaults. They therefore size the
                // dictionaries rebuilt later by TruncateIndex and by the empty-section fallbacks
                // of DeserializeFromStream. A value of zero or below keeps the default.
                initialFirstNamesSize = setInitFirstNamesSize;
            }

            if (setInitLastNamesSize > 0)
            {
                initialLastNamesSize = setInitLastNamesSize;
            }

            if (setInitWholeNamesSize > 0)
            {
                initialWholeNamesSize = setInitWholeNamesSize;
            }

            if (setInitContactsSize > 0)
            {
                initialMostRelevantSize = setInitContactsSize;
            }

            //-----------------------------
        }


        /// <summary>
        ///     Initialize (Constructor)
        /// </summary>
        /// <param name="setIndexName"></param>
        public IndexerSearchPeopleNames(string setIndexName)
        {
            //--------------------------

            indexName = setIndexName;

            //--------------------------

            firstNamesDictionary = new Dictionary<int, TermEntry>(initialFirstNamesSize);

            firstNamesOfKnownPeopleDict = new Dictionary<int, string>(initialMostRelevantSize);

            lastNamesDictionary = new Dictionary<int, TermEntry>(initialLastNamesSize);

            lastNamesMostRelevantDictionary = new Dictionary<int, string>(initialMostRelevantSize);

            knownPersonFullNameDict = new Dictionary<int, KeyValuePair<string, List<string>>>(initialWholeNamesSize);

            // The two link tables always start at a capacity of 200, independent of the
            // configurable sizes; both known-people tables use initialMostRelevantSize.
            knownPersonFirstNamesDict = new Dictionary<int, List<int>>(200);

            knownPersonLastNamesDict = new Dictionary<int, List<int>>(200);
        }

        /// <summary>
        ///     Truncate Index
        /// </summary>
        public void TruncateIndex()
        {
            // Replaces every table with a new empty dictionary rather than clearing it in place,
            // so lists and pairs handed out earlier keep their old contents instead of emptying
            // under the caller.
            firstNamesDictionary = new Dictionary<int, TermEntry>(initialFirstNamesSize);

            firstNamesOfKnownPeopleDict = new Dictionary<int, string>(initialMostRelevantSize);

            lastNamesDictionary = new Dictionary<int, TermEntry>(initialFirstNamesSize);

            lastNamesMostRelevantDictionary = new Dictionary<int, string>(initialMostRelevantSize);

            knownPersonFullNameDict = new Dictionary<int, KeyValuePair<string, List<string>>>(initialFirstNamesSize);

            knownPersonFirstNamesDict = new Dictionary<int, List<int>>(200);

            knownPersonLastNamesDict = new Dictionary<int, List<int>>(200);
        }

        /// <summary>
        ///     FinalizeIndex
        /// </summary>
        /// <param name="doGCCollect"></param>
        /// <returns></returns>
        public bool FinalizeIndex(bool doGCCollect)
        {
            // Always returns true. The only work is an optional forced full garbage collection,
            // which blocks the calling thread while it runs.
            var ret = true;

            if (doGCCollect)
            {
                GC.Collect();
            }

            return ret;
        }

        #region Serialize / Deserialize

        //memorystream has issues after 2gb so users of this indexer must send us a stream.
        public void SerializeToStream(Stream stream, string timeStamp)
        {
            // The writer is flushed but never disposed, so the caller's stream stays open
            // afterwards. Strings are written with BinaryWriter's length prefix, and every table
            // is written as a count followed by its entries; a null table is written as a count of
            // 0.
            var binaryWriter = new BinaryWriter(stream);

            //write a 0 so we know we will miss reading this. We will set it to 1 when done
            binaryWriter.Write(false);

            // The time stamp is written right after the leading flag, and DeserializeFromStream
            // reads it back only to skip past it.
            binaryWriter.Write(timeStamp);

            if (firstNamesDictionary == null)
            {
                binaryWriter.Write(0);
            }
            else
            {
                // Each term entry is laid out as key, entry type, term, related-hash count and the
                // related hashes themselves; chunk entries and plain names use the same layout.
                binaryWriter.Write(firstNamesDictionary.Count);

                foreach (var tKvp in firstNamesDictionary)
                {
                    binaryWriter.Write(tKvp.Key);
                    // The entry type is stored as its int value, so renumbering TermEntryType
                    // would change the meaning of data already saved.
                    binaryWriter.Write((int) tKvp.Value.EntryType);
                    binaryWriter.Write(tKvp.Value.Term);

                    if (tKvp.Value.RelatedTerms == null)
                    {
                        // A null RelatedTerms is written as a count of 0. The reader does not
                        // assign RelatedTerms for a zero count, so after reloading, a missing list
                        // and an empty one look the same.
                        binaryWriter.Write(0);
                    }
                    else
                    {
                        //ChapcialOrEncodedTermEntry never has associated terms.
                        //this is because a chapcial correction has an associated term to a normal term that points to it(the chapcial one).

                        if (tKvp.Value.RelatedTerms == null)
                        {
                            binaryWriter.Write(0);
                            continue;
                        }


                        //-------------------------------
                        binaryWriter.Write(tKvp.Value.RelatedTerms.Count);

                        // Related hashes are written in list order. The reader drops any hash
                        // equal to the one just before it, so repeated neighbours collapse on
                        // reload.
                        foreach (var tInt in tKvp.Value.RelatedTerms)
                        {
                            binaryWriter.Write(tInt);
                        }
                    }
                }
            }

            if (firstNamesOfKnownPeopleDict == null)
            {
                binaryWriter.Write(0);
            }
            else
            {
                // Known-people entries are plain key and name pairs; the name is the normalized
                // CurrentValue stored at indexing time.
                binaryWriter.Write(firstNamesOfKnownPeopleDict.Count);

                foreach (var tKvp in firstNamesOfKnownPeopleDict)
                {
                    binaryWriter.Write(tKvp.Key);
                    binaryWriter.Write(tKvp.Value);
                }
            }

            // Section order here, with known last names before the last-name term table, must
            // match DeserializeFromStream, which reads the sections back in exactly this sequence.
            if (lastNamesMostRelevantDictionary == null)
            {
                binaryWriter.Write(0);
            }
            else
            {
                binaryWriter.Write(lastNamesMostRelevantDictionary.Count);

                foreach (var tKvp in lastNamesMostRelevantDictionary)
                {
                    binaryWriter.Write(tKvp.Key);
                    binaryWriter.Write(tKvp.Value);
                }
            }

            if (lastNamesDictionary == null)
            {
                binaryWriter.Write(0);
            }
            else
            {
                // Same entry layout as the first-name table above, including chunk entries filed
                // under the last-name suffix.
                binaryWriter.Write(lastNamesDictionary.Count);

                foreach (var tKvp in lastNamesDictionary)
                {
                    binaryWriter.Write(tKvp.Key);
                    binaryWriter.Write((int) tKvp.Value.EntryType);
                    binaryWriter.Write(tKvp.Value.Term);
                    if (tKvp.Value.RelatedTerms == null)
                    {
                        binaryWriter.Write(0);
                    }
                    else
                    {
                        //ChapcialOrEncodedTermEntry never has associated terms.
                        //this is because a chapcial correction has an associated term to a normal term that points to it(the chapcial one).

                        if (tKvp.Value.RelatedTerms == null)
                        {
                            binaryWriter.Write(0);
                            continue;
                        }

                        binaryWriter.Write(tKvp.Value.RelatedTerms.Count);

                        foreach (var tInt in tKvp.Value.RelatedTerms)
                        {
                            binaryWriter.Write(tInt);
                        }
                    }
                }
            }

            if (knownPersonFullNameDict == null)
            {
                binaryWriter.Write(0);
            }
            else
            {
                // Each full-name entry is written as its hash key, the combined name string, the
                // id count and then each record id.
                binaryWriter.Write(knownPersonFullNameDict.Count);

                foreach (var tKvp in knownPersonFullNameDict)
                {
                    binaryWriter.Write(tKvp.Key);
                    binaryWriter.Write(tKvp.Value.Key);

                    if (tKvp.Value.Value == null)
                    {
                        binaryWriter.Write(0);
                    }
                    else
                    {
                        binaryWriter.Write(tKvp.Value.Value.Count);

                        foreach (var tString in tKvp.Value.Value)
                        {
                            binaryWriter.Write(tString);
                        }
                    }
                }
            }


            // The two link tables follow, each entry holding a name-part hash, a count and the
            // full-name hashes it points to.
            if (knownPersonFirstNamesDict == null)
            {
                binaryWriter.Write(0);
            }
            else
            {
                binaryWriter.Write(knownPersonFirstNamesDict.Count);

                foreach (var tKvp in knownPersonFirstNamesDict)
                {
                    binaryWriter.Write(tKvp.Key);

                    if (tKvp.Value == null)
                    {
                        binaryWriter.Write(0);
                    }
                    else
                    {
                        binaryWriter.Write(tKvp.Value.Count);

                        foreach (var tKeyKvp in tKvp.Value)
                        {
                            binaryWriter.Write(tKeyKvp);
                        }
                    }
                }
            }

            if (knownPersonLastNamesDict == null)
            {
                binaryWriter.Write(0);
            }
            else
            {
                binaryWriter.Write(knownPersonLastNamesDict.Count);

                foreach (var tKvp in knownPersonLastNamesDict)
                {
                    binaryWriter.Write(tKvp.Key);

                    if (tKvp.Value == null)
                    {
                        binaryWriter.Write(0);
                    }
                    else
                    {
                        binaryWriter.Write(tKvp.Value.Count);

                        foreach (var tKeyKvp in tKvp.Value)
                        {
                            binaryWriter.Write(tKeyKvp);
                        }
                    }
                }
            }

            // Once all data is out, the writer seeks back and overwrites the leading false with
            // true. This only lands on the placeholder when the stream is seekable and started at
            // position 0. Afterwards the stream sits at position 1, not at the end, so a caller
            // writing more must seek first.
            binaryWriter.Flush();

            binaryWriter.BaseStream.Position = 0;

            binaryWriter.Write(true);
            binaryWriter.Flush();
        }

        /// <summary>
        /// Reads the layout written by SerializeToStream from the start of the stream, replacing
        /// each table in turn. Malformed or truncated data raises an exception partway through,
        /// leaving earlier tables replaced and later ones as they were.
        /// </summary>
        public bool DeserializeFromStream(Stream stream)
        {
            var ret = false;

            // Reading always starts at position 0, whatever the caller's current position, which
            // pairs with the writer placing its flag at offset 0.
            stream.Position = 0;

            var binaryReader = new BinaryReader(stream);

            var hashKey = 0;

            var nCount = 0;

            // The completion flag and time stamp are read only to advance past them; the values
            // are not used.
            binaryReader.ReadBoolean();
            binaryReader.ReadString();

            //---------------------------

            nCount = binaryReader.ReadInt32();

            int tFKC;

            // A positive count sizes the new dictionary exactly; a count of 0 gives a fresh empty
            // table with the default capacity.
            if (nCount > 0)
            {
                firstNamesDictionary = new Dictionary<int, TermEntry>(nCount);


                for (tFKC = 0; tFKC < nCount; ++tFKC)
                {
                    var termKey = binaryReader.ReadInt32();

                    var tmpTermEntry = new TermEntry();

                    tmpTermEntry.EntryType = (TermEntryType) binaryReader.ReadInt32();

                    tmpTermEntry.Term = binaryReader.ReadString();


                    var nArrayCount = binaryReader.ReadInt32();

                    if (nArrayCount > 0)
                    {
                        tmpTermEntry.RelatedTerms = new List<int>(nArrayCount);

                        // hashKey is reset for each entry and tracks the previous hash read, so
                        // only consecutive duplicates are dropped. Reading 5, 5, 7, 5 yields 5, 7,
                        // 5. Because the tracker starts at 0, a related hash equal to 0 in first
                        // position is also skipped.
                        hashKey = 0;

                        for (var i = 0; i < nArrayCount; ++i)
                        {
                            var dump = binaryReader.ReadInt32();

                            if (dump != hashKey)
                            {
                                tmpTermEntry.RelatedTerms.Add(dump);
                            }

                            hashKey = dump;
                        }
                    }

                    // Add throws on a repeated key; data written by SerializeToStream has unique
                    // keys because it comes from a dictionary.
                    firstNamesDictionary.Add(termKey, tmpTermEntry);
                }
            }
            else
            {
                firstNamesDictionary = new Dictionary<int, TermEntry>(initialFirstNamesSize);
            }

            //------------------

            nCount = binaryReader.ReadInt32();

            int tYKC;

            if (nCount > 0)
            {
                firstNamesOfKnownPeopleDict = new Dictionary<int, string>(nCount);

                for (tYKC = 0; tYKC < nCount; ++tYKC)
                {
                    // C# evaluates arguments left to right, so the key is read before the name,
                    // matching the written order.
                    firstNamesOfKnownPeopleDict.Add(binaryReader.ReadInt32(), binaryReader.ReadString());
                }
            }
            else
            {
                firstNamesOfKnownPeopleDict = new Dictionary<int, string>(initialMostRelevantSize);
            }

            //---------------------------

            nCount = binaryReader.ReadInt32();

            int tLKC;

            if (nCount > 0)
            {
                lastNamesMostRelevantDictionary = new Dictionary<int, string>(nCount);

                for (tLKC = 0; tLKC < nCount; ++tLKC)
                {
                    // Same read pattern for the known last names; the value is the stored
                    // normalized name.
                    lastNamesMostRelevantDictionary.Add(binaryReader.ReadInt32(), binaryReader.ReadString());
                }

            }
            else
            {
                lastNamesMostRelevantDictionary = new Dictionary<int, string>(initialMostRelevantSize);
            }


            //-----------------------------

            nCount = binaryReader.ReadInt32();

            var tNKC = 0;

            if (nCount > 0)
            {
                // Last-name terms are rebuilt exactly like first-name terms, with the same
                // consecutive-duplicate filtering of related hashes.
                lastNamesDictionary = new Dictionary<int, TermEntry>(nCount);

                for (tNKC = 0; tNKC < nCount; ++tNKC)
                {
                    var termKey = binaryReader.ReadInt32();

                    var tmpTermEntry = new TermEntry();

                    tmpTermEntry.EntryType = (TermEntryType) binaryReader.ReadInt32();
                    tmpTermEntry.Term = binaryReader.ReadString();


                    var nArrayCount = binaryReader.ReadInt32();

                    if (nArrayCount > 0)
                    {
                        tmpTermEntry.RelatedTerms = new List<int>(nArrayCount);

                        hashKey = 0;

                        for (var i = 0; i < nArrayCount; ++i)
                        {
                            var dump = binaryReader.ReadInt32();

                            if (dump != hashKey)
                            {
                                tmpTermEntry.RelatedTerms.Add(dump);
                            }

                            hashKey = dump;
                        }
                    }

                    lastNamesDictionary.Add(termKey, tmpTermEntry);
                }
            }
            else
            {
                lastNamesDictionary = new Dictionary<int, TermEntry>(initialFirstNamesSize);
            }

            //-------------------------------

            nCount = binaryReader.ReadInt32();

            KeyValuePair<string, List<string>> tKvp;
            List<string> uidList = null;

            if (nCount > 0)
            {
                knownPersonFullNameDict = new Dictionary<int, KeyValuePair<string, List<string>>>(nCount);

                for (var tKC = 0; tKC < nCount; ++tKC)
                {
                    var tKey = binaryReader.ReadInt32();

                    var tFullName = binaryReader.ReadString();

                    //--
                    var tArrayCount = binaryReader.ReadInt32();

                    // uidList is reset for every entry so one person's ids are never carried over
                    // to the next.
                    uidList = null;

                    if (tArrayCount > 0)
                    {
                        uidList = new List<string>(tArrayCount);

                        for (var i = 0; i < tArrayCount; ++i)
                        {
                            uidList.Add(binaryReader.ReadString());
                        }
                    }

                    // A person saved with no record ids comes back with a null id list rather than
                    // an empty one, so readers of UniqueRecordIds must allow null.
                    tKvp = new KeyValuePair<string, List<string>>(tFullName, uidList);

                    knownPersonFullNameDict.Add(tKey, tKvp);
                }
            }
            else
            {
                knownPersonFullNameDict = new Dictionary<int, KeyValuePair<string, List<string>>>(initialFirstNamesSize);
            }


            // For both link tables, a count of 0 leaves the existing dictionary in place instead
            // of replacing it. Entries whose list count was 0 are read and discarded rather than
            // stored with an empty list.
            nCount = binaryReader.ReadInt32();

            if (nCount > 0)
            {
                knownPersonFirstNamesDict = new Dictionary<int, List<int>>(nCount);

                for (var tKC = 0; tKC < nCount; ++tKC)
                {
                    var tKey = binaryReader.ReadInt32();

                    //--
                    var tArrayCount = binaryReader.ReadInt32();

                    List<int> valueList = null;

                    if (tArrayCount > 0)
                    {
                        valueList = new List<int>(tArrayCount);

                        for (var i = 0; i < tArrayCount; ++i)
                        {
                            valueList.Add(binaryReader.ReadInt32());
                        }
                    }

                    if (valueList != null)
                    {
                        knownPersonFirstNamesDict.Add(tKey, valueList);
                    }
                }
            }

            nCount = binaryReader.ReadInt32();

            if (nCount > 0)
            {
                knownPersonLastNamesDict = new Dictionary<int, List<int>>(nCount);

                for (var tKC = 0; tKC < nCount; ++tKC)
                {
                    var tKey = binaryReader.ReadInt32();

                    //--
                    var tArrayCount = binaryReader.ReadInt32();

                    List<int> valueList = null;

                    if (tArrayCount > 0)
                    {
                        valueList = new List<int>(tArrayCount);

                        for (var i = 0; i < tArrayCount; ++i)
                        {
                            valueList.Add(binaryReader.ReadInt32());
                        }
                    }

                    if (valueList != null)
                    {
                        knownPersonLastNamesDict.Add(tKey, valueList);
                    }
                }
            }

            // Closing the BinaryReader also closes the caller's stream, so the stream cannot be
            // reused after this call.
            binaryReader.Close();

            // Returns true whenever reading reaches the end; every failure surfaces as an
            // exception instead of a false result.
            ret = true;

            return ret;
        }

        /// <summary>
        /// The deleted-items set is accepted for the interface and passed over; loading is the same
        /// as the single-argument overload.
        /// </summary>
        public bool DeserializeFromStream(Stream stream, HashSet<uint> deletedItems)
        {
            return DeserializeFromStream(stream);
        }
        #endregion

        #region Indexing

        /// <summary>
        /// Order matters: the first-name and last-name adds upper-case and normalize the caller's
        /// InfoValueString objects in place. The combined-name add then runs with doNormalize false
        /// and hashes those already-processed values, so all three tables see the same strings.
        /// </summary>
        public void AddMostRelevantPersonToIndex(InfoValueString firstName, InfoValueString lastName, string uniqueRecordId, NormalizeProcess normProcFirst, NormalizeProcess normProcLast)
        {
            AddFirstNameToIndex(firstName, true, normProcFirst);

            AddLastNameToIndex(lastName, true, normProcLast);

            AddFullCombinedNameToIndex(firstName, lastName, uniqueRecordId, false, normProcFirst, normProcLast);
        }

        public void AddFullCombinedNameToIndex(InfoValueString firstName, InfoValueString lastName, string uniqueRecordId, bool doNormalize, NormalizeProcess normProcFirst, NormalizeProcess normProcLast)
        {
            // A null id becomes empty, and an empty id is never stored, so the person is still
            // indexed by name but carries no record id.
            if (uniqueRecordId == null)
            {
                uniqueRecordId = string.Empty;
            }

            // When normalizing here, StartOrPreviousValue is title-cased rather than upper-cased
            // as in the single-name adds, before the optional normalization step runs.
            if (doNormalize)
            {
                if (firstName != null)
                {
                    firstName.StartOrPreviousValue = NormalizePrivateNameToTitleCase(firstName.StartOrPreviousValue);

                    if (normProcFirst != null)
                    {
                        normProcFirst.RunOperation(firstName);
                    }
                }

                if (lastName != null)
                {
                    lastName.StartOrPreviousValue = NormalizePrivateNameToTitleCase(lastName.StartOrPreviousValue);

                    if (normProcLast != null)
                    {
                        normProcLast.RunOperation(lastName);
                    }
                }
            }

            // The link-table keys come from StartOrPreviousValue, whereas term-table keys in
            // AddFirstNameToIndex and AddLastNameToIndex come from CurrentValue; the known-person
            // lookups in the searches use the term hash found.
            var tFirstNameHash = valHasher.GetHashAsIntUnicode(firstName.StartOrPreviousValue);
            var tLastNameHash = valHasher.GetHashAsIntUnicode(lastName.StartOrPreviousValue);

            // Builds the combined name from CurrentValue. With first JOHN and last SMITH the steps
            // give JOHN, then JOHN SMITH. With only JOHN and an empty last name, the result is
            // JOHN.
            var tCombined = string.Empty;

            if (firstName != null && !string.IsNullOrEmpty(firstName.CurrentValue))
            {
                tCombined = firstName.CurrentValue;
            }

            if (lastName != null && !string.IsNullOrEmpty(lastName.CurrentValue))
            {
                if (!string.IsNullOrEmpty(tCombined))
                {
                    tCombined = $"{tCombined} {lastName.CurrentValue}";
                }
                else
                {
                    tCombined = lastName.CurrentValue;
                }
            }

            var tUidList = new List<string>();

            if (!string.IsNullOrEmpty(uniqueRecordId))
            {
                tUidList.Add(uniqueRecordId);
            }

            var tKvp = new KeyValuePair<string, List<string>>(tCombined, tUidList);

            // The full-name key is the hash of this exact string, which
            // GetPersonNameSuggestionsFromSimilarNamePartsFound later recreates by joining a first
            // and last name with one space.
            var tAllNamesHashKey = valHasher.GetHashAsIntUnicode(tCombined);

            KeyValuePair<string, List<string>> tKvpFound;

            //If this is a new combined name, lets add it to the continious index
            if (!knownPersonFullNameDict.TryGetValue(tAllNamesHashKey, out tKvpFound))
            {
                knownPersonFullNameDict.Add(tAllNamesHashKey, tKvp);
            }
            else
            {
                // The pair is a struct, but its Value list is shared with the stored entry, so
                // adding to tKvpFound.Value updates the index directly. Repeated ids are not
                // filtered.
                if (!string.IsNullOrEmpty(uniqueRecordId))
                {
                    tKvpFound.Value.Add(uniqueRecordId);
                }
            }

            List<int> tFoundHashesList = null;

            // Each call appends the full-name hash to the first-name link list even when it is
            // already there.
            if (knownPersonFirstNamesDict.TryGetValue(tFirstNameHash, out tFoundHashesList))
            {
                tFoundHashesList.Add(tAllNamesHashKey);
            }
            else
            {
                knownPersonFirstNamesDict.Add(tFirstNameHash, new List<int>() {tAllNamesHashKey});
            }

            if (knownPersonLastNamesDict.TryGetValue(tLastNameHash, out tFoundHashesList))
            {
                tFoundHashesList.Add(tAllNamesHashKey);
                // Returns early once the last-name link is appended; otherwise falls through to
                // create a new list for this last-name hash.
                return;
            }

            knownPersonLastNamesDict.Add(tLastNameHash, new List<int>() {tAllNamesHashKey});
        }

        public void AddFirstNameToIndex(InfoValueString firstName, bool isMostRelevant, NormalizeProcess normProc)
        {
            TermEntry newEntry = null;

            // Convenience overload that discards the entry produced.
            AddFirstNameToIndex(firstName, isMostRelevant, out newEntry, normProc);
        }

        public void AddFirstNameToIndex(InfoValueString firstName, bool isMostRelevant, out TermEntry newEntry, NormalizeProcess normProc)
        {
            // Mutates the caller's object: StartOrPreviousValue is upper-cased and the optional
            // normalization rewrites its values, so the caller sees the processed name afterwards.
            firstName.StartOrPreviousValue = firstName.StartOrPreviousValue.ToUpperInvariant();

            if (normProc != null)
            {
                normProc.RunOperation(firstName);
            }

            newEntry = null;

            // The term key is the hash of the normalized CurrentValue; FindSimilarFirstNames
            // hashes its input the same way, so equal inputs meet equal keys.
            var tTermHashKey = valHasher.GetHashAsIntUnicode(firstName.CurrentValue);

            TermEntry tTerm = null;

            // Chunk membership is only updated when the name is new, so adding an existing name
            // again never duplicates it inside its letter-code chunk.
            if (!firstNamesDictionary.TryGetValue(tTermHashKey, out tTerm))
            {
                tTerm = new TermEntry(firstName.CurrentValue, 1, TermEntryType.GenericTerm);

                firstNamesDictionary.Add(tTermHashKey, tTerm);

                //add other index, this will keep all those names with the same first and last letter mapping to a list of terms

                var tFirstLastLetters = CommonAnalyticsStringParsing.GetFirstAndLastLetterOfName(firstName.CurrentValue);

                // The two letters pass through PrepareFirstLastLetters so that names differing
                // only by the mapped letters land in the same chunk; an empty code skips chunk
                // indexing entirely.
                var tFirstLastLettersEncoded = PrepareFirstLastLetters(tFirstLastLetters);

                if (!string.IsNullOrEmpty(tFirstLastLettersEncoded))
                {
                    var tFirstLastLettersEncodedHashKey = tFirstLastLettersEncoded + FirstNameDomainEncoding;

                    TermEntry tExistingChunk = null;

                    var tChunkTermHashKey = valHasher.GetHashAsIntUnicode(tFirstLastLettersEncodedHashKey);

                    // The chunk is found by the hash of the code plus the first-name suffix. An
                    // existing chunk gets a list created if needed, then the new name's hash
                    // appended.
                    if (firstNamesDictionary.TryGetValue(tChunkTermHashKey, out tExistingChunk))
                    {
                        if (tExistingChunk.RelatedTerms == null)
                        {
                            tExistingChunk.RelatedTerms = new List<int>(3);
                        }

                        tExistingChunk.RelatedTerms.Add(tTermHashKey);
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(tFirstLastLettersEncoded))
                        {
                            // RelatedTerms.Add is called right after construction, relying on this
                            // constructor to create the list.
                            tExistingChunk = new TermEntry(tFirstLastLettersEncoded, 3, TermEntryType.FirstLastCharOfTermDomainEncoded);

                            tExistingChunk.RelatedTerms.Add(tTermHashKey);

                            firstNamesDictionary.Add(tChunkTermHashKey, tExistingChunk);
                        }
                    }
                }
            }

            // newEntry is the stored entry whether it was just created or already present, so the
            // caller may change the shared instance held in the index.
            newEntry = tTerm;

            // A name is recorded as known at most once; later adds with isMostRelevant leave the
            // first stored value in place.
            if (isMostRelevant)
            {
                string tExistingFullTermInMostRelevant = null;

                if (!firstNamesOfKnownPeopleDict.TryGetValue(tTermHashKey, out tExistingFullTermInMostRelevant))
                {
                    firstNamesOfKnownPeopleDict.Add(tTermHashKey, firstName.CurrentValue);
                }
            }
        }


        /// <summary>
        /// Stores a caller-built entry, typically carrying nickname hashes in RelatedTerms, under a
        /// key the caller supplies; the key is not checked against the hash of the term. The passed
        /// entry's Term is overwritten with the normalized form, and nothing is stored when that
        /// Term is null or empty.
        /// </summary>
        public void AddFirstNameAndAllNickNameHashesToIndex(int firstNameHashKey, TermEntry firstWithNickNameHashes, NormalizeProcess normProcFirstName)
        {
            if (!string.IsNullOrEmpty(firstWithNickNameHashes.Term))
            {
                TermEntry tExistingTerm = null;

                if (normProcFirstName != null)
                {
                    InfoValueString tVal = new InfoValueString();

                    tVal.StartOrPreviousValue = firstWithNickNameHashes.Term.ToUpperInvariant();

                    normProcFirstName.RunOperation(tVal);

                    firstWithNickNameHashes.Term = tVal.CurrentValue;
                }

                // An existing key is left untouched, and no letter-code chunk is created for
                // entries added this way.
                if (!firstNamesDictionary.TryGetValue(firstNameHashKey, out tExistingTerm))
                {
                    firstNamesDictionary.Add(firstNameHashKey, firstWithNickNameHashes);
                }
            }
        }

        /// <summary>
        /// Mirrors AddFirstNameToIndex for last names, mutating the caller's object in the same
        /// way, writing to the last-name tables and building chunk keys with the last-name suffix.
        /// </summary>
        public void AddLastNameToIndex(InfoValueString lastName, bool isMostRelevant, NormalizeProcess normProc)
        {
            lastName.StartOrPreviousValue = lastName.StartOrPreviousValue.ToUpperInvariant();

            if (normProc != null)
            {
                normProc.RunOperation(lastName);
            }

            var tTermHashKey = valHasher.GetHashAsIntUnicode(lastName.CurrentValue);

            //---------------------------------------------
            TermEntry tTerm = null;
            //---------------------------------------------

            if (!lastNamesDictionary.TryGetValue(tTermHashKey, out tTerm))
            {
                tTerm = new TermEntry(lastName.CurrentValue, 1, TermEntryType.GenericTerm);

                lastNamesDictionary.Add(tTermHashKey, tTerm);

                //add other index, this will keep all those names with the same first and last letter mapping to a list of terms

                var tFirstLastLetters = CommonAnalyticsStringParsing.GetFirstAndLastLetterOfName(lastName.CurrentValue);

                var tFirstLastLettersEncoded = PrepareFirstLastLetters(tFirstLastLetters);

                if (!string.IsNullOrEmpty(tFirstLastLettersEncoded))
                {
                    var tFirstLastLettersEncodedHashKey = tFirstLastLettersEncoded + LastNameDomainEncoding;

                    //--------------
                    TermEntry tExistingChunk = null;

                    //--------------
                    var tChunkTermHashKey = valHasher.GetHashAsIntUnicode(tFirstLastLettersEncodedHashKey);

                    // A new name joins an existing chunk or starts a new one with itself as the
                    // first member; as with first names, only names seen for the first time are
                    // added.
                    if (lastNamesDictionary.TryGetValue(tChunkTermHashKey, out tExistingChunk))
                    {
                        if (tExistingChunk.RelatedTerms == null)
                        {
                            tExistingChunk.RelatedTerms = new List<int>(3);
                        }

                        tExistingChunk.RelatedTerms.Add(tTermHashKey);
                    }
                    else
                    {
                        //--------------------------

                        tExistingChunk = new TermEntry(tFirstLastLettersEncoded, 3, TermEntryType.FirstLastCharOfTermDomainEncoded);

                        tExistingChunk.RelatedTerms.Add(tTermHashKey);

                        lastNamesDictionary.Add(tChunkTermHashKey, tExistingChunk);
                    }
                }
            }

            //---------
            if (isMostRelevant)
            {
                //--------------
                string tExistingFullTermInMostRelevant = null;

                //--------------
                if (!lastNamesMostRelevantDictionary.TryGetValue(tTermHashKey, out tExistingFullTermInMostRelevant))
                {
                    // Known last names are recorded once per hash, keeping the first normalized
                    // value stored.
                    lastNamesMostRelevantDictionary.Add(tTermHashKey, lastName.CurrentValue);
                }
            }
        }


        // We've checked hashes locally get the sub set of all names the sample data persons name is similar or matches.
        //-----------------------------------------
        private List<string> CheckForFullNameUniqueRecordId(int fullNameHash)
        {
            KeyValuePair<string, List<string>> tKvp;

            // Looks up the full-name table with a single name-part hash, so it only returns ids
            // when a combined name hashes the same as that part alone, such as a person indexed
            // with only a first name. Otherwise it returns null, and the returned list is the
            // stored one, not a copy.
            if (knownPersonFullNameDict.TryGetValue(fullNameHash, out tKvp))
            {
                return tKvp.Value;
            }

            return null;
        }

        #endregion

        #region Query

        /// <summary>
        /// Direct lookup by hash returning null when absent. Chunk entries share this table, so the
        /// caller should check EntryType.
        /// </summary>
        public TermEntry GetFirstNameEntryByKey(int key)
        {
            lastQueryTime = System.DateTime.Now;

            TermEntry tFound = null;
            firstNamesDictionary.TryGetValue(key, out tFound);

            return tFound;
        }

        /// <summary>
        ///     Find the most similar
        /// </summary>
        /// <param name="firstName"></param>
        /// <param name="normProc"> this is the normalization we do on the term to allow a better chance at retreiving information.</param>
        /// <returns></returns>
        public ICollection<ClusterItemPersonNameEvaluation> FindSimilarFirstNames(InfoValueString firstName, NormalizeProcess normProc, bool prioritizeMostRelevant, bool checkRelatedNames, bool returnKnownPeopleWithSameFirstName, float? minSimilarityThreasholdOverride = null)
        {
            // Mutates firstName like the add methods, then scores every GenericTerm in the table,
            // so cost grows linearly with the table. Known people come first in the output, sorted
            // by similarity, followed by generic matches at or above a threshold, then
            // lower-scoring generic matches whose hash sits in the input's letter-code chunk.
            lastQueryTime = DateTime.Now;

            var ret = new List<ClusterItemPersonNameEvaluation>(100);

            var firstNameResults = new List<ClusterItemPersonNameEvaluation>(100);

            var knownPeopleFirstNameResults = new List<ClusterItemPersonNameEvaluation>(10);

            var guessPeopleFirstNameResults = new List<ClusterItemPersonNameEvaluation>(3); //These are names with transformations where last letter was switched out with 'E'

            // Collects hashes already placed, so a name reached by both a known-person path and a
            // generic path is returned only once.
            var avoidDuplicateCheckHashSet = new HashSet<int>();

            firstName.StartOrPreviousValue = firstName.StartOrPreviousValue.ToUpperInvariant();

            if (normProc != null)
            {
                normProc.RunOperation(firstName);
            }

            var tIndexSearchNameInputHashKey = valHasher.GetHashAsIntUnicode(firstName.CurrentValue);

            // One comparison object is reused for the whole scan; Clear resets it before each
            // target.
            var compareObj = new CompareReferenceSetAttributeValueString(false);

            foreach (var tKvp in firstNamesDictionary)
            {
                if (tKvp.Value.EntryType == TermEntryType.GenericTerm)
                {
                    compareObj.Clear();

                    compareObj.Source = firstName;
                    compareObj.Target = new InfoValueString(tKvp.Value.Term);

                    //Compare the given name with the collection of index names, we can also be assured that the results in compare are of the same type.
                    GenericStringCompareResult compareResult = AkinStringComparer.GetGenericStringSimilarity(compareObj);

                    // Anything scoring 0.1 or less is discarded before any list sees it.
                    if (compareResult.Similarity > 0.1f) //all valid results
                    {
                        ClusterItemPersonNameEvaluation tmpResult = null;

                        ClusterItemPersonNameEvaluation tmpRelatedResult = null;

                        string tDummyMostRelevantName = null;

                        // A match counts as a known person only when prioritizeMostRelevant is set
                        // and its hash is in firstNamesOfKnownPeopleDict; otherwise the same match
                        // goes to the generic list.
                        if (prioritizeMostRelevant && firstNamesOfKnownPeopleDict.TryGetValue(tKvp.Key, out tDummyMostRelevantName))
                        {
                            tmpResult = new ClusterItemPersonNameEvaluation();

                            tmpResult.NameFound = tKvp.Value.Term;
                            tmpResult.HashOfNameFound = tKvp.Key;

                            tmpResult.NameType = ClusterItemPersonNameType.FirstName;

                            tmpResult.CompareResult = compareResult;

                            // A similarity of 1.0 is the comparer's top score and marks the result
                            // as exact, which later drives the early stops in suggestion building.
                            if (compareResult.Similarity >= 1.0)
                            {
                                tmpResult.ExactMatch = true;
                            }

                            knownPeopleFirstNameResults.Add(tmpResult);

                            avoidDuplicateCheckHashSet.Add(tmpResult.HashOfNameFound);

                            tmpResult.UniqueRecordIds = CheckForFullNameUniqueRecordId(tmpResult.HashOfNameFound);

                            // Only strong known matches, above 0.73, are expanded into the full
                            // names of people who share that first name.
                            if (compareResult.Similarity > 0.73f)
                            {
                                if (returnKnownPeopleWithSameFirstName)
                                {
                                    List<int> resultsHashList = null;
                                    KeyValuePair<string, List<string>> tmpNamesSearchHashFound;

                                    if (knownPersonFirstNamesDict.TryGetValue(tmpResult.HashOfNameFound, out resultsHashList))
                                    {
                                        foreach (var item in resultsHashList)
                                        {
                                            if (knownPersonFullNameDict.TryGetValue(item, out tmpNamesSearchHashFound))
                                            {
                                                tmpRelatedResult = new ClusterItemPersonNameEvaluation();

                                                //The term we matched to is a first name, but the person we return could be a partial name also...(first or last)
                                                tmpRelatedResult.NameFound = tmpNamesSearchHashFound.Key;
                                                tmpRelatedResult.HashOfNameFound = item;
                                                tmpRelatedResult.NameType = ClusterItemPersonNameType.FirstLastName;

                                                tmpRelatedResult.CompareResult = compareResult.Copy();

                                                // Expanded people are scored by how much of their
                                                // full name the input covers: input ANNA with 4
                                                // characters against ANNA SMITH with 10 gives 0.4.
                                                tmpRelatedResult.CompareResult.Similarity = 1f * ((float) firstName.CurrentValue.Length / (float) tmpNamesSearchHashFound.Key.Length);

                                                //Just a set of links to contacts to give the user assitence when searched for an inexisting user.
                                                tmpRelatedResult.UniqueRecordIds = tmpNamesSearchHashFound.Value;
                                                knownPeopleFirstNameResults.Add(tmpRelatedResult);
                                                avoidDuplicateCheckHashSet.Add(tmpRelatedResult.HashOfNameFound);

                                                // If the first-name result found no ids of its own,
                                                // it takes the ids of the first linked person that
                                                // has a list, giving the caller something to follow.
                                                if (tmpResult.UniqueRecordIds == null)
                                                {
                                                    tmpResult.UniqueRecordIds = tmpRelatedResult.UniqueRecordIds;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            //This is a generic and deemed to contain all contacts or names we can recall from that point in time, so over time is has less benefit
                            tmpResult = new ClusterItemPersonNameEvaluation();

                            // Generic matches carry the comparer's score unchanged and no record
                            // ids.
                            tmpResult.NameFound = tKvp.Value.Term;

                            tmpResult.HashOfNameFound = tKvp.Key;

                            tmpResult.NameType = ClusterItemPersonNameType.FirstName;

                            tmpResult.CompareResult = compareResult;

                            if (compareResult.Similarity >= 1f)
                            {
                                tmpResult.ExactMatch = true;
                            }

                            firstNameResults.Add(tmpResult);
                        }

                        // Related terms are followed only for matches above 0.75. Only GenericTerm
                        // entries reach this point, so the related hashes are those attached to a
                        // name, such as nickname links, not chunk members.
                        if (checkRelatedNames && compareResult.Similarity > 0.75f)
                        {
                            if (tKvp.Value.RelatedTerms != null && tKvp.Value.RelatedTerms.Count > 0)
                            {
                                //Our goal for related terms is to increase the chance of finding the right term that a user has input


                                TermEntry tmpTermEntry = null;

                                //The we did not make exact match on this term, but there's potential a true close match(or similar name) exists as a related term
                                foreach (var Item in tKvp.Value.RelatedTerms)
                                {
                                    // Related hashes missing from the table are skipped silently
                                    // here, unlike GetFirstNameVariations, which throws.
                                    if (firstNamesDictionary.TryGetValue(Item, out tmpTermEntry))
                                    {
                                        string tDummyMostRelevantName2 = null;

                                        if (prioritizeMostRelevant && firstNamesOfKnownPeopleDict.TryGetValue(Item, out tDummyMostRelevantName2))
                                        {
                                            tmpRelatedResult = new ClusterItemPersonNameEvaluation();

                                            tmpRelatedResult.NameFound = tmpTermEntry.Term;
                                            tmpRelatedResult.HashOfNameFound = Item;

                                            tmpRelatedResult.NameType = ClusterItemPersonNameType.FirstName;

                                            // A related name is scored 0.05 below the match that
                                            // led to it: a 0.9 match yields 0.85 for each related
                                            // name.
                                            tmpRelatedResult.CompareResult = compareResult.Copy();

                                            //Usually terms related to this are minorly different to our match name
                                            tmpRelatedResult.CompareResult.Similarity = (tmpResult.CompareResult.Similarity - 0.05f) *
                                                                                        1f;

                                            knownPeopleFirstNameResults.Add(tmpRelatedResult);

                                            avoidDuplicateCheckHashSet.Add(tmpRelatedResult.HashOfNameFound);

                                            tmpRelatedResult.UniqueRecordIds = CheckForFullNameUniqueRecordId(tmpRelatedResult.HashOfNameFound);

                                            if (returnKnownPeopleWithSameFirstName)
                                            {
                                                List<int> resultsHashList = null;
                                                KeyValuePair<string, List<string>> tmpNamesSearchHashFound;

                                                if (knownPersonFirstNamesDict.TryGetValue(tmpRelatedResult.HashOfNameFound, out resultsHashList))
                                                {
                                                    foreach (var item in resultsHashList)
                                                    {
                                                        if (knownPersonFullNameDict.TryGetValue(item, out tmpNamesSearchHashFound))
                                                        {
                                                            tmpRelatedResult = new ClusterItemPersonNameEvaluation();

                                                            //The term we matched to is a first name, but the person we return could be a partial name also...(first or last)
                                                            tmpRelatedResult.NameFound = tmpNamesSearchHashFound.Key;
                                                            tmpRelatedResult.HashOfNameFound = item;
                                                            tmpRelatedResult.NameType = ClusterItemPersonNameType.FirstLastName;

                                                            tmpRelatedResult.CompareResult = compareResult.Copy();

                                                            tmpRelatedResult.CompareResult.Similarity = 1f * ((float) tmpTermEntry.Term.Length / (float) tmpNamesSearchHashFound.Key.Length);

                                                            tmpRelatedResult.UniqueRecordIds = tmpNamesSearchHashFound.Value;

                                                            knownPeopleFirstNameResults.Add(tmpRelatedResult);
                                                            avoidDuplicateCheckHashSet.Add(tmpRelatedResult.HashOfNameFound);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Related names that are not known people go to the
                                            // generic list and are subject to the same threshold
                                            // and chunk filtering as direct matches.
                                            tmpRelatedResult = new ClusterItemPersonNameEvaluation();

                                            tmpRelatedResult.NameFound = tmpTermEntry.Term;
                                            tmpRelatedResult.HashOfNameFound = Item;

                                            tmpRelatedResult.NameType = ClusterItemPersonNameType.FirstName;

                                            tmpRelatedResult.CompareResult = compareResult.Copy();

                                            //Usually terms related to this are minorly different to our match name
                                            tmpRelatedResult.CompareResult.Similarity = (tmpResult.CompareResult.Similarity - 0.05f) *
                                                                                        1f;

                                            firstNameResults.Add(tmpRelatedResult);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Sorting highest first is required: the first pass below stops at the first score
            // under the threshold.
            firstNameResults.Sort(PersonNameRsltSortBySimDesc);

            // Known results are added even when the comparer scored them low, down to just over
            // 0.1, because no threshold applies to this list.
            if (prioritizeMostRelevant)
            {
                knownPeopleFirstNameResults.Sort(new ClusterItemPersonNameSortBySimilarityDesc());

                foreach (var item in knownPeopleFirstNameResults)
                {
                    ret.Add(item);

                    avoidDuplicateCheckHashSet.Add(item.HashOfNameFound);
                }
            }

            // Minimum generic score is 0.2, raised to 0.3 when the guess list has entries; a
            // supplied override replaces either value.
            var tFirstNameHashMinSim = 0.2f;

            if (guessPeopleFirstNameResults.Count > 0)
            {
                tFirstNameHashMinSim = 0.3f;
            }

            if (minSimilarityThreasholdOverride.HasValue)
            {
                tFirstNameHashMinSim = minSimilarityThreasholdOverride.Value;
            }


            var tResultCount = 0;

            // Adds generic matches in score order until the first one below the threshold.
            // tResultCount counts only the items added, and the second pass starts from that
            // index.
            foreach (var item in firstNameResults)
            {
                if (avoidDuplicateCheckHashSet.Contains(item.HashOfNameFound) == false)
                {
                    if (item.CompareResult.Similarity < tFirstNameHashMinSim)
                    {
                        break;
                    }

                    ret.Add(item);

                    avoidDuplicateCheckHashSet.Add(item.HashOfNameFound);

                    tResultCount++;
                }
            }

            // The chunk's stored list is copied by ToList before sorting, so the sort does not
            // reorder index data. Sorting is needed because BinarySearch only works on an ordered
            // list.
            var tHashSet = GetHashesOfFirstNamesHavingFirstAndLastLetter(firstName.CurrentValue).ToList();

            tHashSet.Sort();

            var tFirstNameSearchLimitCount = 0; //== Generic Search Limit

            // Second pass: below-threshold matches are still returned when they share the input's
            // letter code. Such items are not added to the duplicate set.
            for (var i = tResultCount; i < firstNameResults.Count; i++)
            {
                var item = firstNameResults[i];

                if (avoidDuplicateCheckHashSet.Contains(item.HashOfNameFound) == false)
                {
                    if (tHashSet.BinarySearch(item.HashOfNameFound) > -1)
                    {
                        ret.Add(item);
                    }

                    // The counter is checked before it is incremented, so at most 201
                    // non-duplicate entries are examined in this pass.
                    if (tFirstNameSearchLimitCount >= 200)
                    {
                        break;
                    }

                    tFirstNameSearchLimitCount++;
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns the terms linked from the input's own entry through RelatedTerms, such as
        /// nicknames, after the same upper-casing and normalization as indexing; an input that is
        /// not indexed gives an empty list.
        /// </summary>
        public ICollection<string> GetFirstNameVariations(InfoValueString firstName, NormalizeProcess normProc)
        {

            lastQueryTime = DateTime.Now;

            var ret = new List<string>(5);

            firstName.StartOrPreviousValue = firstName.StartOrPreviousValue.ToUpperInvariant();

            if (normProc != null)
            {
                normProc.RunOperation(firstName);
            }

            var tIndexSearchNameInputHashKey = valHasher.GetHashAsIntUnicode(firstName.CurrentValue);

            TermEntry tInputTermEntry = null;

            if (firstNamesDictionary.TryGetValue(tIndexSearchNameInputHashKey, out tInputTermEntry))
            {
                TermEntry tFoundTerm = null;

                //The we did not make exact match on this term, but there's potential a true close match(or similar name) exists as a related term
                foreach (var item in tInputTermEntry.RelatedTerms)
                {
                    tFoundTerm = null;

                    if (firstNamesDictionary.TryGetValue(item, out tFoundTerm))
                    {
                        ret.Add(tFoundTerm.Term);
                    }
                    else
                    {
                        // Every related hash is expected to exist in the table; a dangling link
                        // raises a plain Exception rather than being skipped.
                        throw new Exception("Synonymous value was not found in dictionary when it should be present.");
                    }
                }
            }

            return ret;
        }



        /// <summary>
        /// Same flow as FindSimilarFirstNames for last names, without related-term expansion: known
        /// last names are expanded into full names, then generic matches follow with the threshold
        /// pass and the letter-code pass.
        /// </summary>
        public ICollection<ClusterItemPersonNameEvaluation> FindSimilarLastNames(InfoValueString lastName, NormalizeProcess normProc, bool prioritizeMostRelevant, bool returnKnownPeopleWithSameLastName, float? minSimilarityThresholdOverride = null)
        {
            lastQueryTime = DateTime.Now;

            var ret = new List<ClusterItemPersonNameEvaluation>(100);

            var lastNameResults = new List<ClusterItemPersonNameEvaluation>(100);

            var knownPeopleLastNameResults = new List<ClusterItemPersonNameEvaluation>(10);

            var guessPeopleLastNameResults = new List<ClusterItemPersonNameEvaluation>(3);

            var avoidDuplicateCheckHashSet = new HashSet<int>();

            lastName.StartOrPreviousValue = lastName.StartOrPreviousValue.ToUpperInvariant();

            if (normProc != null)
            {
                normProc.RunOperation(lastName);
            }

            var tIndexSearchNameInputHashKey = valHasher.GetHashAsIntUnicode(lastName.CurrentValue);

            //-----------------------------
            var compareObj = new CompareReferenceSetAttributeValueString(false);

            //loop our lastnames
            foreach (var tKvp in lastNamesDictionary)
            {
                if (tKvp.Value.EntryType == TermEntryType.GenericTerm)
                {
                    compareObj.Clear();

                    compareObj.Source = lastName;
                    compareObj.Target = new InfoValueString(tKvp.Value.Term);

                    GenericStringCompareResult compareResult = AkinStringComparer.GetGenericStringSimilarity(compareObj);

                    // Matches scoring 0.1 or less are dropped; every surviving result is built
                    // first and then routed to the known or generic list.
                    if (compareResult.Similarity > 0.1) //all valid results
                    {
                        ClusterItemPersonNameEvaluation tmpResult = new ClusterItemPersonNameEvaluation();

                        tmpResult.NameFound = tKvp.Value.Term;
                        tmpResult.HashOfNameFound = tKvp.Key;

                        tmpResult.NameType = ClusterItemPersonNameType.LastName;
                        tmpResult.CompareResult = compareResult;

                        if (compareResult.Similarity >= 1) //top in our engine is 100%
                        {
                            tmpResult.ExactMatch = true;
                        }

                        //if gotten a result and we are priortizing known people and counter match table, lets look in it
                        string tDummyMostRelevantName42 = null;

                        // With prioritizeMostRelevant off, known last names go to the generic list
                        // and are subject to the threshold.
                        if (prioritizeMostRelevant && lastNamesMostRelevantDictionary.TryGetValue(tmpResult.HashOfNameFound, out tDummyMostRelevantName42))
                        {
                            knownPeopleLastNameResults.Add(tmpResult);

                            avoidDuplicateCheckHashSet.Add(tmpResult.HashOfNameFound);

                            tmpResult.UniqueRecordIds = CheckForFullNameUniqueRecordId(tmpResult.HashOfNameFound);

                            if (compareResult.Similarity > 0.73f)
                            {
                                if (returnKnownPeopleWithSameLastName)
                                {
                                    List<int> resultsHashList = null;

                                    KeyValuePair<string, List<string>> tmpNamesSearchHashFound;


                                    if (knownPersonLastNamesDict.TryGetValue(tmpResult.HashOfNameFound, out resultsHashList))
                                    {
                                        foreach (var item in resultsHashList)
                                        {
                                            if (knownPersonFullNameDict.TryGetValue(item, out tmpNamesSearchHashFound))
                                            {
                                                ClusterItemPersonNameEvaluation tmpRelatedResult = new ClusterItemPersonNameEvaluation();

                                                tmpRelatedResult.NameFound = tmpNamesSearchHashFound.Key;
                                                tmpRelatedResult.HashOfNameFound = item;
                                                tmpRelatedResult.NameType = ClusterItemPersonNameType.FirstLastName;

                                                tmpRelatedResult.CompareResult = compareResult.Copy();

                                                // Expanded people are scored by input length over
                                                // full-name length: SMITH with 5 characters against
                                                // JOHN SMITH with 10 gives 0.5.
                                                tmpRelatedResult.CompareResult.Similarity = 1f * ((float) lastName.CurrentValue.Length / (float) tmpNamesSearchHashFound.Key.Length);

                                                //Just a set of links to contacts to give the user assitence when searched for an inexisting user.
                                                tmpRelatedResult.UniqueRecordIds = tmpNamesSearchHashFound.Value;

                                                knownPeopleLastNameResults.Add(tmpRelatedResult);
                                                avoidDuplicateCheckHashSet.Add(tmpRelatedResult.HashOfNameFound);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            lastNameResults.Add(tmpResult);
                        }
                    }
                }
            }

            // Highest-first order is required for the break in the threshold pass below.
            lastNameResults.Sort(PersonNameRsltSortBySimDesc);

            if (prioritizeMostRelevant)
            {
                knownPeopleLastNameResults.Sort(PersonNameRsltSortBySimDesc);

                foreach (var item in knownPeopleLastNameResults)
                {
                    ret.Add(item);

                    avoidDuplicateCheckHashSet.Add(item.HashOfNameFound);
                }
            }

            // Same thresholds as for first names: 0.2, or 0.3 when the guess list has entries,
            // unless an override is supplied.
            var tLastNameHashMinSim = 0.2f;

            if (guessPeopleLastNameResults.Count > 0)
            {
                tLastNameHashMinSim = 0.3f;
            }

            // Overriding always above() referenced values.
            if (minSimilarityThresholdOverride.HasValue)
            {
                tLastNameHashMinSim = minSimilarityThresholdOverride.Value;
            }


            var tResultCount = 0;

            foreach (var item in lastNameResults)
            {
                if (avoidDuplicateCheckHashSet.Contains(item.HashOfNameFound) == false)
                {
                    if (item.CompareResult.Similarity < tLastNameHashMinSim)
                    {
                        break;
                    }

                    ret.Add(item);

                    avoidDuplicateCheckHashSet.Add(item.HashOfNameFound);

                    tResultCount++;
                }
            }

            // Copied and sorted for BinarySearch, leaving the stored chunk list in its original
            // order.
            var tHashSet = GetHashesOfLastNamesHavingFirstAndLastLetter(lastName.CurrentValue).ToList();

            tHashSet.Sort();

            var tLastNameSearchLimitCount = 0; //== GeneralSearchLimit

            // Examines at most 201 non-duplicate entries after the threshold pass, keeping only
            // those in the input's letter-code chunk.
            for (var i = tResultCount; i < lastNameResults.Count; i++)
            {
                var item = lastNameResults[i];

                if (avoidDuplicateCheckHashSet.Contains(item.HashOfNameFound) == false)
                {
                    if (tHashSet.BinarySearch(item.HashOfNameFound) > -1)
                    {
                        ret.Add(item);
                    }

                    if (tLastNameSearchLimitCount >= 200)
                    {
                        break;
                    }

                    tLastNameSearchLimitCount++;
                }
            }

            return ret;
        }

        /// <summary>
        /// Looks up people by exact first name: the input is upper-cased but not run through any
        /// normalization, so it matches only link keys built from the same upper-cased text.
        /// Returned pairs share their id lists with the index.
        /// </summary>
        public List<System.Collections.Generic.KeyValuePair<string, List<string>>> GetKnownPersonsHavingFirstName(string firstName)
        {
            List<System.Collections.Generic.KeyValuePair<string, List<string>>> returnItems = new List<System.Collections.Generic.KeyValuePair<string, List<string>>>(10);

            List<int> resultsHashList = null;

            // The link list may hold the same full-name hash more than once, in which case that
            // person is returned more than once.
            if (knownPersonFirstNamesDict.TryGetValue(valHasher.GetHashAsIntUnicode(firstName.ToUpperInvariant()), out resultsHashList))
            {
                KeyValuePair<string, List<string>> tmpNamesSearchHashFound;

                foreach (var item in resultsHashList)
                {
                    if (knownPersonFullNameDict.TryGetValue(item, out tmpNamesSearchHashFound))
                    {
                        returnItems.Add(tmpNamesSearchHashFound);
                    }
                }
            }

            return returnItems;
        }

        /// <summary>
        /// Exact last-name counterpart of GetKnownPersonsHavingFirstName, with the same
        /// upper-casing and sharing of id lists.
        /// </summary>
        public List<System.Collections.Generic.KeyValuePair<string, List<string>>> GetKnownPersonsHavingLastName(string lastName)
        {
            List<System.Collections.Generic.KeyValuePair<string, List<string>>> returnItems = new List<System.Collections.Generic.KeyValuePair<string, List<string>>>(10);

            List<int> resultsHashList = null;

            if (knownPersonLastNamesDict.TryGetValue(valHasher.GetHashAsIntUnicode(lastName.ToUpperInvariant()), out resultsHashList))
            {
                KeyValuePair<string, List<string>> tmpNamesSearchHashFound;

                foreach (var item in resultsHashList)
                {
                    if (knownPersonFullNameDict.TryGetValue(item, out tmpNamesSearchHashFound))
                    {
                        returnItems.Add(tmpNamesSearchHashFound);
                    }
                }
            }

            return returnItems;
        }

        //Combined results with similarities generated from first and last results we have given the same input.
        public ICollection<ClusterItemPersonNameEvaluation> GetPersonNameSuggestionsFromSimilarNamePartsFound(ICollection<ClusterItemPersonNameEvaluation> firstNamesFound,
            ICollection<ClusterItemPersonNameEvaluation> lastNamesFound, bool limitToKnownPeople, bool returnKnownPeopleWithSameFirstName, bool returnKnownPeopleWithSameLastName, int maxIntersectIfExactFound)
        {
            // Crosses the two result lists into full-name candidates. The outer loop runs over the
            // shorter list, and the candidate string is always FIRST LAST whichever list is outer.
            // Each candidate's similarity is the average of its two parts. Exact matches trigger
            // early stops, and the result is de-duplicated by hash and ranked by similarity.
            lastQueryTime = System.DateTime.Now;
            
            //----------------------
            var ret = new List<ClusterItemPersonNameEvaluation>(3);

            var resultsCount = 0;

            // Counts inner iterations over all outer items without resetting, so the inner early
            // stop gets tighter as the outer loop goes on.
            var tmpResultForExactLimit = 0;

            // bHasExact stays true once any outer item is exact; foundExact applies only to the
            // current outer item.
            var bHasExact = false;

            var foundExact = false;

            // Once any inner item is exact, this stays true for the rest of the call and arms the
            // inner break.
            var foundSameType = false;

            List<int> resultsHashList = null;

            KeyValuePair<string, List<String>> kvp = new KeyValuePair<string, List<string>>();
            
            ClusterItemPersonNameEvaluation tmpResultEntry = null;

            //- loop intersection limiting the amount loops we do(It's an n^n intersection(even through the lists are sorted through the given methods
            if (firstNamesFound.Count < lastNamesFound.Count)
            {
                // First names are outer only when strictly fewer; equal counts take the last-name
                // branch below.
                foreach (var item1 in firstNamesFound)
                {
                    foundExact = false;

                    if (item1.ExactMatch)
                    {
                        bHasExact = true;
                        foundExact = true;
                    }

                    if (foundExact)
                    {
                        // An exact first name can add every known person using it, even where no
                        // last name was matched.
                        if (returnKnownPeopleWithSameFirstName)
                        {
                            //We assume that we will return people only when both name parts are resolved, the API needs to put 'unkown' in where one name part is unknown


                            if (knownPersonFirstNamesDict.TryGetValue(item1.HashOfNameFound, out resultsHashList))
                            {
                                foreach (var item in resultsHashList)
                                {
                                    if (knownPersonFullNameDict.TryGetValue(item, out kvp))
                                    {
                                        tmpResultEntry = new ClusterItemPersonNameEvaluation();

                                        //The term we matched to is a first name, but the person we return could be a partial name also...(first or last)
                                        tmpResultEntry.NameFound = kvp.Key;
                                        tmpResultEntry.CompareResult = new GenericStringCompareResult();

                                        // Scored as matched-name length over full-name length:
                                        // ANNA against ANNA SMITH gives 0.4.
                                        tmpResultEntry.CompareResult.Similarity = (float) item1.NameFound.Length / (float) kvp.Key.Length;

                                        tmpResultEntry.HashOfNameFound = item;

                                        tmpResultEntry.UniqueRecordIds = kvp.Value;

                                        ret.Add(tmpResultEntry);
                                    }
                                }
                            }
                        }
                    }

                    if (lastNamesFound.Count > 0)
                    {
                        //Iterate the matches found matching the last name found(Syncronous)
                        foreach (var item2 in lastNamesFound)
                        {
                            tmpResultEntry = new ClusterItemPersonNameEvaluation();

                            if (item2.ExactMatch)
                            {
                                foundSameType = true;
                            }

                            // This string must match the stored combined name exactly, including
                            // casing and the single space, for the known-people lookup below to
                            // find it.
                            var signifValue = item1.NameFound + " " + item2.NameFound;

                            var signifValueHashKey = valHasher.GetHashAsIntUnicode(signifValue);

                            tmpResultEntry.NameFound = signifValue;
                            //string           hashKey => GenericStringCompareResult compare
                            tmpResultEntry.CompareResult = new GenericStringCompareResult();
                            // Averages the two scores: a first name at 0.9 and a last name at 0.7
                            // give 0.8.
                            tmpResultEntry.CompareResult.Similarity = (item2.CompareResult.Similarity + item1.CompareResult.Similarity) / 2;

                            //--
                            tmpResultEntry.HashOfNameFound = signifValueHashKey;

                            //--
                            //IF we have a full name result, and ONLY a firstname and lastname exists in our collection, we will show them as they will be likely to know them as big brother data knows more about user than user knows about user.
                            if (limitToKnownPeople)
                            {
                                KeyValuePair<string, List<string>> tmpKeyPairFound;

                                //Our similarity was checked out so our exisiting names could not be taken in by reverse lookup or found combination.
                                //This could mean that a variation of the name we may get would be qualified also in addition to similar first/lastnames intersects
                                if (knownPersonFullNameDict.TryGetValue(tmpResultEntry.HashOfNameFound, out tmpKeyPairFound))
                                {
                                    // With limitToKnownPeople, only combinations that exist as
                                    // indexed full names survive, and they carry the stored ids
                                    // list.
                                    tmpResultEntry.UniqueRecordIds = tmpKeyPairFound.Value;
                                    ret.Add(tmpResultEntry);
                                }
                            }
                            else
                            {
                                // Without the limit, every pairing is returned, with no record ids
                                // attached.
                                ret.Add(tmpResultEntry);
                            }

                            tmpResultForExactLimit++;

                            // With a limit of 3, once an exact inner match has been seen the loop
                            // breaks as soon as the running total of inner iterations reaches 3.
                            if (foundSameType && tmpResultForExactLimit >= maxIntersectIfExactFound)
                            {
                                break;
                            }
                        }
                    }

                    resultsCount++;

                    // After any exact outer item, the outer loop stops once this many outer items
                    // have been processed in total.
                    if (bHasExact && resultsCount >= maxIntersectIfExactFound)
                    {
                        break;
                    }
                }
            }
            else
            {
                //----------------------
                foreach (var item1 in lastNamesFound)
                {
                    // Mirror of the branch above with last names outer; the candidate is still
                    // joined as first name then last name.
                    foundExact = false;

                    if (item1.ExactMatch)
                    {
                        bHasExact = true;
                        foundExact = true;
                    }

                    if (foundExact)
                    {
                        if (returnKnownPeopleWithSameLastName)
                        {
                            //We assume that we will return people only when both name parts are resolved, the API needs to put 'unkown' in where one name part is unknown

                            if (knownPersonLastNamesDict.TryGetValue(item1.HashOfNameFound, out resultsHashList))
                            {
                                foreach (var item in resultsHashList)
                                {
                                    if (knownPersonFullNameDict.TryGetValue(item, out kvp))
                                    {
                                        tmpResultEntry = new ClusterItemPersonNameEvaluation();

                                        tmpResultEntry.NameFound = kvp.Key;
                                        tmpResultEntry.CompareResult = new GenericStringCompareResult();

                                        // Scored as last-name length over full-name length, as in
                                        // the first-name branch.
                                        tmpResultEntry.CompareResult.Similarity = (float) item1.NameFound.Length / (float) kvp.Key.Length;

                                        tmpResultEntry.HashOfNameFound = item;

                                        tmpResultEntry.UniqueRecordIds = kvp.Value;

                                        ret.Add(tmpResultEntry);
                                    }
                                }
                            }
                        }
                    }

                    if (firstNamesFound.Count > 0)
                    {
                        //Iterate the matches found matching the first name found(Syncronous)
                        foreach (var item2 in firstNamesFound)
                        {
                            tmpResultEntry = new ClusterItemPersonNameEvaluation();

                            if (item2.ExactMatch)
                            {
                                foundSameType = true;
                            }

                            //Create our sluggy string for our hash key search
                            var signifValue = item2.NameFound + " " + item1.NameFound;
                            //Cost of added terms < cost of multiple hashes
                            var signifValueHashKey = valHasher.GetHashAsIntUnicode(signifValue);

                            tmpResultEntry.NameFound = signifValue;
                            //string           hashKey => GenericStringCompareResult compare
                            tmpResultEntry.CompareResult = new GenericStringCompareResult();
                            // Same averaging of the two part scores as in the first branch.
                            tmpResultEntry.CompareResult.Similarity = (item1.CompareResult.Similarity + item2.CompareResult.Similarity) / 2;

                            //--
                            tmpResultEntry.HashOfNameFound = signifValueHashKey;

                            //--
                            //IF we have a full name result, and ONLY a firstname and lastname exists in our collection, we will show them as they will be likely to know them as big brother data knows more about user than user knows about user.
                            if (limitToKnownPeople)
                            {
                                KeyValuePair<string, List<string>> tmpKeyPairFound;

                                //Our similarity was checked out so our exisiting names could not be taken in by reverse lookup or found combination.
                                //This could mean that a variation of the name we may get would be qualified also in addition to similar first/lastnames intersects
                                if (knownPersonFullNameDict.TryGetValue(tmpResultEntry.HashOfNameFound, out tmpKeyPairFound))
                                {
                                    tmpResultEntry.UniqueRecordIds = tmpKeyPairFound.Value;
                                    ret.Add(tmpResultEntry);
                                }
                            }
                            else
                            {
                                ret.Add(tmpResultEntry);
                            }

                            tmpResultForExactLimit++;

                            // Same shared-counter stop as in the first branch.
                            if (foundSameType && tmpResultForExactLimit >= maxIntersectIfExactFound)
                            {
                                break;
                            }
                        }
                    }

                    resultsCount++;

                    if (bHasExact && resultsCount >= maxIntersectIfExactFound)
                    {
                        break;
                    }
                }
            }

            //retain least amount of result and have no duplicate names 
            if (ret.Count > 0)
            {
                // De-duplication relies on this sort placing equal hashes next to each other; the
                // first of each run is kept. A known-person expansion and an intersect that
                // produce the same full name share one hash and therefore collapse.
                ret.Sort(PersonNameRsltSortByNameSimDesc);

                var tWorkSet = new List<ClusterItemPersonNameEvaluation>(ret.Count);

                ClusterItemPersonNameEvaluation lastHashFound = null;

                foreach (var item in ret)
                {
                    // Compares each item only with the one just before it, so equal hashes that
                    // are not adjacent would both survive.
                    if (lastHashFound == null || item.HashOfNameFound != lastHashFound.HashOfNameFound)
                    {
                        tWorkSet.Add(item);
                    }

                    lastHashFound = item;
                }

                ret = tWorkSet;
            }

            //-------
            if (ret.Count > 1)
            {
                // Final ranking by similarity, highest first.
                ret.Sort(PersonNameRsltSortBySimDesc);
            }

            return ret;
        }


        #region Alt version of accessing similar based on dual encoding of hash names of first and last which consume most indexation and should therefore be expanded to retreive the similar results we have, not all results.

        //Alt version of accessing similar based on dual encoding of hash names of first and last which consume most indexation and should therefore be expanded to retreive the similar results we have, not all results.
        private ICollection<int> GetHashesOfFirstNamesHavingFirstAndLastLetter(string firstName)
        {
            // Returns the stored RelatedTerms list of the input's first-name chunk, not a copy, or
            // a new empty list when the chunk is missing; callers must not change it.
            lastQueryTime = DateTime.Now;

            ICollection<int> ret = new List<int>();

            // The name is lower-cased and title-cased before its letters are taken, while indexing
            // took letters from the upper-cased CurrentValue.
            firstName = firstName.ToLowerInvariant();
            firstName = CommonAnalyticsStrings.NormalizeToTitleCaseLongString(firstName);

            var tFirstLastLetters = CommonAnalyticsStringParsing.GetFirstAndLastLetterOfName(firstName);

            var tFirstLastLettersEncoded = PrepareFirstLastLetters(tFirstLastLetters);

            var tFirstLastLettersEncodedHashKey = tFirstLastLettersEncoded + FirstNameDomainEncoding;

            TermEntry tChunk = null;

            var tChunkTermHashKey = valHasher.GetHashAsIntUnicode(tFirstLastLettersEncodedHashKey);

            if (firstNamesDictionary.TryGetValue(tChunkTermHashKey, out tChunk))
            {
                // The chunk is looked up with the first-name suffix, matching the key built in
                // AddFirstNameToIndex.
                ret = tChunk.RelatedTerms;
            }

            return ret;
        }

        private ICollection<int> GetHashesOfLastNamesHavingFirstAndLastLetter(string lastName)
        {
            // Last-name counterpart: returns the stored chunk list for the input's letter code, or
            // an empty list.
            lastQueryTime = DateTime.Now;

            ICollection<int> ret = new List<int>();

            lastName = lastName.ToLowerInvariant();
            lastName = CommonAnalyticsStrings.NormalizeToTitleCaseLongString(lastName);

            var tFirstLastLetters = CommonAnalyticsStringParsing.GetFirstAndLastLetterOfName(lastName);

            var tFirstLastLettersEncoded = PrepareFirstLastLetters(tFirstLastLetters);

            var tFirstLastLettersEncodedHashKey = tFirstLastLettersEncoded + LastNameDomainEncoding;

            TermEntry tChunk = null;

            var tChunkTermHashKey = valHasher.GetHashAsIntUnicode(tFirstLastLettersEncodedHashKey);

            if (lastNamesDictionary.TryGetValue(tChunkTermHashKey, out tChunk))
            {
                // Hands back the stored list itself; FindSimilarLastNames copies it before
                // sorting.
                ret = tChunk.RelatedTerms;
            }

            return ret;
        }
        #endregion

        // take the firstletter/last letter collection and make a suitable encoding, aside from decreasing entropy in the name, this will 
        // allow the system to map the term to a closely related term, meaning that a phonetic translation and negates common human error 
        // in either phonetically difficult names for some(might be strangers name they type in) or transcription errorrs
        private string PrepareFirstLastLetters(string[] firstLastLetters)
        {
            //-------------------------

            var ret = string.Empty;

            //-------------------------

            var tStaticEncodings = "AI";

            var tStaticAEncoding = "U";

            var tStaticCEncoding = "K";

            //-------------------------
            var tStrFirstChar = string.Empty;
            var tStrLastChar = string.Empty;

            // Expects a two-element array with the first letter at index 0 and the last at index
            // 1; a null last letter is treated as absent.
            tStrFirstChar = firstLastLetters[0];
            tStrLastChar = firstLastLetters[1];

            if (tStrLastChar == null)
            {
                tStrLastChar = string.Empty;
            }

            if (tStrFirstChar == tStaticAEncoding)
            {
                tStrFirstChar = "O";
            }
            else if (tStaticEncodings.Contains(tStrFirstChar)) //includes in our static version.
            {
                tStrFirstChar = "E";
            }
            else if (tStrFirstChar == tStaticCEncoding) //ch starting names replaced as well
            {
                tStrFirstChar = "C";
            }

            // The last letter is mapped independently of the first with the same rules; the two
            // results are concatenated with the first letter's mapping first.
            if (tStrLastChar == tStaticAEncoding)
            {
                tStrLastChar = "O";
            }
            else if (tStaticEncodings.Contains(tStrLastChar))
            {
                tStrLastChar = "E";
            }
            else if (tStrLastChar == tStaticCEncoding) //ch starting names replaced as well
            {
                tStrLastChar = "C";
            }

            //------------------------- 

            ret = tStrFirstChar + tStrLastChar;

            //-------------------------

            return ret;
        }

        #endregion 

        #endregion

        #region Normalization
        /// <summary>
        /// Lower-cases and then applies the shared title-case normalization; used only when
        /// AddFullCombinedNameToIndex is asked to normalize.
        /// </summary>
        private string NormalizePrivateNameToTitleCase(string name)
        {
            name = name.ToLowerInvariant();
            name = CommonAnalyticsStrings.NormalizeToTitleCaseLongString(name);

            return name;
        }
        #endregion 
    }
}
