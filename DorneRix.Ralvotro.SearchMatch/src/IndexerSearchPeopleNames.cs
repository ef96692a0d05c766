/*
 * Keeps in-memory dictionaries of first names, last names and full "first last" names, keyed by
 * string hash, and searches them for similar spellings. The add methods upper-case and normalize
 * each name in place, store it under its hash, and file that hash in a bucket entry keyed by the
 * name's mapped first and last letters. Names flagged most relevant also go into a separate
 * lookup. FindSimilarFirstNames and FindSimilarLastNames score every stored name against a query,
 * and GetPersonNameSuggestionsFromSimilarNamePartsFound crosses their results into full-name
 * candidates. SerializeToStream and DeserializeFromStream write and read the five dictionaries in
 * one fixed section order, and query methods stamp lastQueryTime, which KeepIndexesAlive reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.Ralvotro.CommonAnalytics.Compare;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.DynamicProcessing;
using DorneRix.Transformers;

using DorneRix.Ralvotro.SearchMatch.SortingCompare;

namespace DorneRix.Ralvotro.SearchMatch
{
	/// <summary>
	/// Index of people's first, last and full names used for similarity search.
	/// </summary>
	public class IndexerSearchPeopleNames : IValueLookupIndex
	{
		/// <summary>
		/// Chains to the single-argument constructor first, so the dictionaries already exist with
		/// the default 10000 capacities before this body runs. The sizes given here only take
		/// effect for dictionaries created later, by ClearIndexes or by DeserializeFromStream when
		/// a section is empty.
		/// </summary>
		public IndexerSearchPeopleNames(string setIndexName,
            int setInitFirstNamesSize,
            int setInitLastNamesSize,
            int setInitWholeNamesSize,
            int setInitContactsSize
            ) : this(setIndexName)
        {
            indexName = setIndexName;
            // A zero or negative size leaves the field at its default of 10000; only positive
            // values replace it.
            if (setInitFirstNamesSize > 0)
            {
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
        }


		/// <summary>
		/// Field initializers run before this body, so every dictionary is created with the current
		/// initial-size fields. All five dictionaries are non-null after construction, which the
		/// add and find methods rely on because they do not null-check.
		/// </summary>
		public IndexerSearchPeopleNames(string setIndexName)
		{
			indexName = setIndexName;
			// Holds two kinds of entries under one key space: GenericTerm entries for actual
			// names, and FirstLastCharOfTermDomainEncoded bucket entries whose RelatedTerms list
			// the hashes of names sharing mapped first and last letters.
			firstNamesDictionary = new Dictionary<int, TermEntry>(initialFirstNamesSize);
            firstNamesMostRelevantDictionary = new Dictionary<int, string>(initialMostRelevantSize);
            lastNamesDictionary = new Dictionary<int, TermEntry>(initialLastNamesSize);
            lastNamesMostRelevantDictionary = new Dictionary<int, string>(initialMostRelevantSize);

            personFirstLastNameDictionary = new Dictionary<int, string>(initialWholeNamesSize);
        }

		//
		// Class to keep the Indexes in memory (call it every 30 seconds or so
		// to prevent alarm reloading indexes)
		//
		public void KeepIndexesAlive()
		{
			// Does nothing if a query method ran within the last 29 seconds. This method does not
			// update lastQueryTime itself, so once the index has been idle that long, every call
			// repeats the probes until a query resets the stamp.
			if (DateTime.Now.Subtract(lastQueryTime) < TimeSpan.FromSeconds(29)) return;
			try
			{
				//
				// If last query is older than 29 secs, run a query (performance freebie from MS)
				// this is NOT required by RALVOTRO, it is only for allowing indexes to stay in memory.
				//
				if (firstNamesDictionary != null && firstNamesDictionary.Count > 0)
				{
					// Each non-empty dictionary gets a lookup for key 100 and the result is thrown
					// away; the lookup only touches the dictionary.
					// lastNamesMostRelevantDictionary is not probed. Any exception from the probes
					// is swallowed by the empty catch.
					TermEntry tempValue = null;
					firstNamesDictionary.TryGetValue(100, out tempValue);
				}
				if (firstNamesMostRelevantDictionary != null && firstNamesMostRelevantDictionary.Count > 0)
				{
					string tempValue = null;
					firstNamesMostRelevantDictionary.TryGetValue(100, out tempValue);
				}
				if (lastNamesDictionary != null && lastNamesDictionary.Count > 0)
				{
					TermEntry tempValue = null;
					lastNamesDictionary.TryGetValue(100, out tempValue);
				}
				if (personFirstLastNameDictionary != null && personFirstLastNameDictionary.Count > 0)
				{
					string tempValue = null;
					personFirstLastNameDictionary.TryGetValue(100, out tempValue);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Replaces every dictionary with a new empty one instead of clearing in place, so
		/// references previously handed out, such as bucket lists returned by the hash lookups,
		/// keep their old contents.
		/// </summary>
		public void ClearIndexes()
		{
			// clear the indexes and create a new one
			firstNamesDictionary = new Dictionary<int, TermEntry>(initialFirstNamesSize);
            firstNamesMostRelevantDictionary = new Dictionary<int, string>(initialMostRelevantSize);

            lastNamesDictionary = new Dictionary<int, TermEntry>(initialFirstNamesSize);
            lastNamesMostRelevantDictionary = new Dictionary<int, string>(initialMostRelevantSize);

            personFirstLastNameDictionary = new Dictionary<int, string>(initialFirstNamesSize);
		}

		/// <summary>
		/// Only optionally forces a full garbage collection; it returns true in every case.
		/// </summary>
		public bool FinalizeIndex(bool doGCCollect)
		{
			if (doGCCollect)
			{
				GC.Collect();
			}

			return true;
		}

		/// <summary>
		/// Writes a header of one boolean and the timestamp string, then five sections in this
		/// order: first-name entries, first-name most relevant, last-name most relevant, last-name
		/// entries, full names. Each section starts with an Int32 count. DeserializeFromStream
		/// reads back in exactly this order, so the two methods must change together.
		/// </summary>
		public void SerializeToStream(Stream stream, string timeStamp)
		{
			BinaryWriter bWriter = new BinaryWriter(stream);
			// Placeholder completion flag written as false; it is overwritten with true only after
			// every section has been written and flushed.
			bWriter.Write(false);
			bWriter.Write(timeStamp);

			//
			// First Names key-TermEntry dictionary
			//
			if (firstNamesDictionary == null) {
				// A null dictionary is written as count 0, which the reader turns into a new empty
				// dictionary.
				bWriter.Write(0);
			} else {
				bWriter.Write(firstNamesDictionary.Count);
				foreach (KeyValuePair<int, TermEntry> kvp in firstNamesDictionary) {
					bWriter.Write(kvp.Key);
					// Each TermEntry is written as key, EntryType as Int32, Term as a
					// length-prefixed string, then a count of related hashes followed by each
					// hash; a null RelatedTerms list is written as count 0.
					bWriter.Write((int)(kvp.Value.EntryType));
					bWriter.Write(kvp.Value.Term);
					if (kvp.Value.RelatedTerms != null) {
						bWriter.Write(kvp.Value.RelatedTerms.Count);
						foreach (int termId in kvp.Value.RelatedTerms) {
							bWriter.Write(termId);
						}
					} else
						bWriter.Write(0);
				}
			}

			//
			// First Names most relevant key-string value dictionary
			//
			if (firstNamesMostRelevantDictionary == null) {
				bWriter.Write(0);
			} else {
				bWriter.Write(firstNamesMostRelevantDictionary.Count);
				foreach (KeyValuePair<int, string> kvp in firstNamesMostRelevantDictionary) {
					bWriter.Write(kvp.Key);
					bWriter.Write(kvp.Value);
				}
			}

			//
			// Last Names most relevant key-string dictionary
			//
			if (lastNamesMostRelevantDictionary == null) {
				bWriter.Write(0);
			} else {
				bWriter.Write(lastNamesMostRelevantDictionary.Count);
                foreach (KeyValuePair<int, string> kvp in lastNamesMostRelevantDictionary)
                {
					bWriter.Write(kvp.Key);
					bWriter.Write(kvp.Value);
				}
			}

            //
            // Last Names key-TermEntry dictionary
            //
            if (lastNamesDictionary == null)
            {
                bWriter.Write(0);
            } else {
                // Last-name entries use the same record layout as first-name entries but come
                // after both most-relevant sections.
                bWriter.Write(lastNamesDictionary.Count);
                foreach (KeyValuePair<int, TermEntry> kvp in lastNamesDictionary)
                {
                    bWriter.Write(kvp.Key);
                    bWriter.Write((int)(kvp.Value.EntryType));
                    bWriter.Write(kvp.Value.Term);
                    if (kvp.Value.RelatedTerms != null)
                    {
                        bWriter.Write(kvp.Value.RelatedTerms.Count);
                        foreach (int termId in kvp.Value.RelatedTerms)
                        {
                            bWriter.Write(termId);
                        }
                    }
                    else
                        bWriter.Write(0);
                }
            }

            //
            // person First Last Name key-string dictionary
            //
            if (personFirstLastNameDictionary == null)
            {
                bWriter.Write(0);
            }
            else
            {
                bWriter.Write(personFirstLastNameDictionary.Count);
                foreach (KeyValuePair<int, string> kvp in personFirstLastNameDictionary)
                {
                    bWriter.Write(kvp.Key);
                    bWriter.Write(kvp.Value);
                }
            }

            // Flushes, seeks back to position 0 and overwrites the leading flag with true. This
            // needs a seekable stream, and it assumes the header was written at position 0;
            // otherwise the flag lands elsewhere. The writer is not disposed, so the stream stays
            // open for the caller.
            bWriter.Flush();
			bWriter.BaseStream.Position = 0;
			bWriter.Write(true);
			bWriter.Flush();
		}

		public bool DeserializeFromStream(Stream stream)
		{
			bool result = false;
			// Rewinds to the start, matching the writer, which placed the header at position 0.
			stream.Position = 0;
			BinaryReader bReader = new BinaryReader(stream);

			int readCount = 0;
			int repIdx = 0;

			// The completion flag and timestamp are read only to advance past the header; their
			// values do not affect the load.
			bReader.ReadBoolean();
			bReader.ReadString();

			//
			// First Names key-TermEntry dictionary
			//
			readCount = bReader.ReadInt32();
			// A count of 0 or less yields a new empty dictionary with the default capacity instead
			// of one sized from the stream.
			if (readCount > 0)
			{
				firstNamesDictionary = new Dictionary<int, TermEntry>(readCount);
				for (int i = 0; i < readCount; i++)
				{
					int keyCurrent = bReader.ReadInt32();
					TermEntry entry = new TermEntry();
					entry.EntryType = (TermEntryType) bReader.ReadInt32();
					entry.Term = bReader.ReadString();

                    // Reads the related hashes written for this entry; a count of 0 leaves
                    // RelatedTerms as the TermEntry default constructor sets it.
                    int relatedCount = bReader.ReadInt32();
                    if (relatedCount > 0)
                    {
                        entry.RelatedTerms = new List<int>(relatedCount);
                        // repIdx tracks the previous hash read, starting at 0, and a hash equal to
                        // it is not added. Consecutive duplicates therefore collapse, and a
                        // leading hash of 0 is dropped: stored [5, 5, 7] loads as [5, 7], and [0,
                        // 3] loads as [3].
                        repIdx = 0;
                        for (int j = 0; j < relatedCount; j++)
                        {
                            int currentNumericRef = bReader.ReadInt32();
                            if (currentNumericRef != repIdx)
                            {
                                entry.RelatedTerms.Add(currentNumericRef);
                            }
                            repIdx = currentNumericRef;
                        }
                    }
					// Dictionary.Add throws on a key already present, so a stream with a repeated
					// key stops the load partway, leaving some dictionaries replaced and others
					// not.
					firstNamesDictionary.Add(keyCurrent, entry);
				}
			}
			else
				firstNamesDictionary = new Dictionary<int, TermEntry>(initialFirstNamesSize);

			//
			// First Names most relevant key-string value dictionary
			//
			readCount = bReader.ReadInt32();
			if (readCount > 0) {
				firstNamesMostRelevantDictionary = new Dictionary<int, string>(readCount);
				for (int i = 0; i < readCount; i++) {
					// C# evaluates arguments left to right, so the Int32 key is read before its
					// string value, matching the write order.
					firstNamesMostRelevantDictionary.Add(bReader.ReadInt32(), bReader.ReadString());
				}
			} else
                firstNamesMostRelevantDictionary = new Dictionary<int, string>(initialMostRelevantSize);

			//
			// Last Names most relevant key-string value dictionary
			//
			readCount = bReader.ReadInt32();
			if (readCount > 0) {
                lastNamesMostRelevantDictionary = new Dictionary<int, string>(readCount);
				for (int i = 0; i < readCount; i++) {
                    lastNamesMostRelevantDictionary.Add(bReader.ReadInt32(), bReader.ReadString());
				}
			} else
                lastNamesMostRelevantDictionary = new Dictionary<int, string>(initialMostRelevantSize);

            //
            // Last Names key-TermEntry dictionary
            //
            readCount = bReader.ReadInt32();
            if (readCount > 0)
            {
                lastNamesDictionary = new Dictionary<int, TermEntry>(readCount);
                for (int i = 0; i < readCount; i++)
                {
                    int keyCurrent = bReader.ReadInt32();
                    TermEntry entry = new TermEntry();
                    entry.EntryType = (TermEntryType)bReader.ReadInt32();
                    entry.Term = bReader.ReadString();

                    int relatedCount = bReader.ReadInt32();
                    if (relatedCount > 0)
                    {
                        entry.RelatedTerms = new List<int>(relatedCount);
                        repIdx = 0;
                        for (int j = 0; j < relatedCount; j++)
                        {
                            int currentNumericRef = bReader.ReadInt32();
                            if (currentNumericRef != repIdx)
                            {
                                entry.RelatedTerms.Add(currentNumericRef);
                            }
                            repIdx = currentNumericRef;
                        }
                    }
                    lastNamesDictionary.Add(keyCurrent, entry);
                }
            }
            else
                lastNamesDictionary = new Dictionary<int, TermEntry>(initialFirstNamesSize);

            //
            // person First Last Name key-string dictionary
            //
            readCount = bReader.ReadInt32();
            if (readCount > 0)
            {
                personFirstLastNameDictionary = new Dictionary<int, string>(readCount);
                for (int i = 0; i < readCount; i++)
                {
                    personFirstLastNameDictionary.Add(bReader.ReadInt32(), bReader.ReadString());
                }
            }
            else
                personFirstLastNameDictionary = new Dictionary<int, string>(initialFirstNamesSize);

            // Closing the BinaryReader also closes the underlying stream, so the caller cannot
            // reuse it afterwards.
            bReader.Close();
			result = true;
			return result;
		}

		/// <summary>
		/// Accepts a set of deleted items but ignores it and performs the same full load.
		/// </summary>
		public bool DeserializeFromStream(Stream stream, HashSet<uint> deletedItems)
		{
			return DeserializeFromStream(stream);
		}

		// member functions

		
		public void AddMostRelevantPersonToIndex(InfoValueString firstName, InfoValueString lastName, 
            NormalizeProcess normProcFirst, NormalizeProcess normProcLast)
		{
            // Upper-cases and normalizes both InfoValueString objects in place, indexing each part
            // as most relevant.
            AddFirstNameToIndex(firstName, true, normProcFirst);
            AddLastNameToIndex(lastName, true, normProcLast);
            // Passes false because the two calls above have already rewritten the same objects, so
            // the full name is built from their CurrentValue as those calls left it.
            AddFullCombinedNameToIndex(firstName, lastName, false, 
                normProcFirst, normProcLast);
        }

        /// <summary>
        /// With doNormalize set, each part is lower-cased and title-cased, then run through its
        /// optional normalize process, before the parts are joined with one space.
        /// </summary>
        public void AddFullCombinedNameToIndex(InfoValueString firstName, InfoValueString lastName, bool doNormalize,
            NormalizeProcess normProcFirst, NormalizeProcess normProcLast)
        {
            if (doNormalize)
            {
                firstName.StartOrPreviousValue = NormalizePrivateNameToTitleCase(firstName.StartOrPreviousValue);
                if (normProcFirst != null)
                {
                    normProcFirst.RunOperation(firstName);
                }
                lastName.StartOrPreviousValue = NormalizePrivateNameToTitleCase(lastName.StartOrPreviousValue);
                if (normProcLast != null)
                {
                    normProcLast.RunOperation(lastName);
                }
            }

            // The key is the hash of "first last", which
            // GetPersonNameSuggestionsFromSimilarNamePartsFound recomputes from the parts it found
            // to test whether a pairing is known.
            string nameCombined = firstName.CurrentValue + " " + lastName.CurrentValue;
            int nameCombinedHash = nameCombined.GetHashCode();
            string existingValue = null;

            // The first name stored under a hash wins; a later name with the same hash, whether a
            // duplicate or a different string that collides, is not stored.
            if (!personFirstLastNameDictionary.TryGetValue(nameCombinedHash, out existingValue))
            {
                personFirstLastNameDictionary.Add(nameCombinedHash, nameCombined);
            }
        }

		/// <summary>
		/// Convenience overload for callers that do not need the entry that was found or created.
		/// </summary>
		public void AddFirstNameToIndex(InfoValueString firstName, bool isMostRelevant,
            NormalizeProcess normProc)
		{
            TermEntry newEntry = null;
            AddFirstNameToIndex(firstName, isMostRelevant, out newEntry, normProc);
        }

        /// <summary>
        /// Rewrites the caller's InfoValueString: StartOrPreviousValue is upper-cased, then the
        /// optional normalize process runs, and CurrentValue afterwards supplies both the stored
        /// term and its hash key.
        /// </summary>
        public void AddFirstNameToIndex(InfoValueString firstName, 
            bool isMostRelevant,
            out TermEntry newEntry, 
            NormalizeProcess normProc)
        {
            firstName.StartOrPreviousValue = firstName.StartOrPreviousValue.ToUpperInvariant();
            if (normProc != null)
            {
                normProc.RunOperation(firstName);
            }

            newEntry = null;
            int keyCurrent = firstName.CurrentValue.GetHashCode();

            TermEntry entryData = null;
            if (!firstNamesDictionary.TryGetValue(keyCurrent, out entryData))
            {
                // Only a name not yet present creates an entry and is filed into a letter bucket,
                // so each name hash enters its bucket at most once through this method.
                entryData = new TermEntry(firstName.CurrentValue, 1, TermEntryType.GenericTerm);
                firstNamesDictionary.Add(keyCurrent, entryData);

                // The bucket key is built from the mapped first and last letters, for example "CE"
                // plus "03", giving "CE03". The digit suffix keeps a bucket key string different
                // from any all-letter name stored in the same dictionary.
                string[] firstLastLetter = StringParsing.GetFirstAndLastLetterOfName(firstName.CurrentValue);

                string initialsCombined = PrepareFirstLastLetters(firstLastLetter);
                if (!String.IsNullOrEmpty(initialsCombined))
                {
                    string key = initialsCombined + FirstNameDomainEncoding;
                    TermEntry partialEntry = null;
                    // An existing bucket gets this name's hash appended, creating its list with
                    // capacity 3 when it has none.
                    if (firstNamesDictionary.TryGetValue(key.GetHashCode(), out partialEntry))
                    {
                        if (partialEntry.RelatedTerms == null)
                        {
                            partialEntry.RelatedTerms = new List<int>(3);
                        }
                        partialEntry.RelatedTerms.Add(keyCurrent);
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(initialsCombined))
                        {
                            // No bucket yet for these letters, so one is created with the bucket
                            // entry type and this name's hash as its first related term.
                            partialEntry = new TermEntry(initialsCombined, 3, TermEntryType.FirstLastCharOfTermDomainEncoded);
                            partialEntry.RelatedTerms.Add(keyCurrent);

                            firstNamesDictionary.Add(key.GetHashCode(), partialEntry);
                        }
                    }
                }
            }
            // Hands back either the new entry or the one already stored under the key.
            newEntry = entryData;

            // The most-relevant map is keyed by the same hash; the first value stored for a key is
            // kept.
            if (isMostRelevant)
            {
                //  Add this element to the most relevant dictionary
                string prevValFirst = null;
                if (!firstNamesMostRelevantDictionary.TryGetValue(keyCurrent, out prevValFirst))
                {
                    firstNamesMostRelevantDictionary.Add(keyCurrent, firstName.CurrentValue);
                }
            }
        }

        /// <summary>
        /// Stores a caller-built entry, for example a first name whose RelatedTerms hold nickname
        /// hashes, under the key the caller supplies. An empty or null Term adds nothing.
        /// </summary>
        public void AddFirstNameAndAllNickNameHashesToIndex(int firstNameHashKey, TermEntry firstWithNickNameHashes,
            NormalizeProcess normProcFirstName)
        {
            if (String.IsNullOrEmpty(firstWithNickNameHashes.Term))
                return;
            TermEntry existingEntry = null;
            if (normProcFirstName != null)
            {
                InfoValueString iv = new InfoValueString();
                // When a normalize process is given, the term is upper-cased and normalized the
                // same way as in AddFirstNameToIndex, and the caller's entry object is changed in
                // place. Without a process, Term is stored exactly as given.
                iv.StartOrPreviousValue = firstWithNickNameHashes.Term.ToUpperInvariant();
                normProcFirstName.RunOperation(iv);
                firstWithNickNameHashes.Term = iv.CurrentValue;
            }

            // The key is not recomputed from the normalized term, and an existing entry under it
            // is left untouched. GetFirstNameVariations later throws if any related hash in the
            // stored entry has no entry of its own.
            if (!firstNamesDictionary.TryGetValue(firstNameHashKey, out existingEntry))
            {
                firstNamesDictionary.Add(firstNameHashKey, firstWithNickNameHashes);
            }
        }


        /// <summary>
        /// Same flow as AddFirstNameToIndex, applied to the last-name dictionaries with the "04"
        /// bucket suffix.
        /// </summary>
        public void AddLastNameToIndex(InfoValueString lastName, bool isMostRelevant,
            NormalizeProcess normProc)
        {

            lastName.StartOrPreviousValue = lastName.StartOrPreviousValue.ToUpperInvariant();
            if (normProc != null)
            {
                normProc.RunOperation(lastName);
            }

            int keyCurrent = lastName.CurrentValue.GetHashCode();

            TermEntry entryData = null;
            if (!lastNamesDictionary.TryGetValue(keyCurrent, out entryData))
            {
                entryData = new TermEntry(lastName.CurrentValue, 1, TermEntryType.GenericTerm);
                lastNamesDictionary.Add(keyCurrent, entryData);

                //  Add the term info for first and last letter matches
                //
                //  Last name first and last letters
                string[] firstLastLetter = StringParsing.GetFirstAndLastLetterOfName(lastName.CurrentValue);

                string initialsCombined = PrepareFirstLastLetters(firstLastLetter);
                if (!String.IsNullOrEmpty(initialsCombined))
                {
                    string key = initialsCombined + LastNameDomainEncoding;

                    TermEntry partialEntry = null;
                    if (lastNamesDictionary.TryGetValue(key.GetHashCode(), out partialEntry))
                    {
                        if (partialEntry.RelatedTerms == null)
                        {
                            partialEntry.RelatedTerms = new List<int>(3);
                        }
                        partialEntry.RelatedTerms.Add(keyCurrent);
                    }
                    else
                    {
                        partialEntry = new TermEntry(initialsCombined, 3, TermEntryType.FirstLastCharOfTermDomainEncoded);
                        partialEntry.RelatedTerms.Add(keyCurrent);

                        lastNamesDictionary.Add(key.GetHashCode(), partialEntry);
                    }
                }
            }

            if (isMostRelevant)
            {
                //  Add this element to the most relevant dictionary
                string prevValFirst = null;
                if (!lastNamesMostRelevantDictionary.TryGetValue(keyCurrent, out prevValFirst))
                {
                    lastNamesMostRelevantDictionary.Add(keyCurrent, lastName.CurrentValue);
                }
            }
        }

        /// <summary>
        /// Plain lookup that returns null when the key is absent; it also refreshes lastQueryTime.
        /// </summary>
        public TermEntry GetFirstNameEntryByKey(int key)
        {
            lastQueryTime = DateTime.Now;
            TermEntry resultEntry = null;
            firstNamesDictionary.TryGetValue(key, out resultEntry);

            return resultEntry;
        }

		/// <summary>
		/// Returns most relevant hits first when prioritizeMostRelevant is set, then strong hits in
		/// the comparer's order, then weaker hits whose hash sits in the query's
		/// first-and-last-letter bucket.
		/// </summary>
		public ICollection<ClusterItemPersonNameEvaluation> FindSimilarFirstNames(InfoValueString firstName, 
			NormalizeProcess normProc, bool prioritizeMostRelevant)
        {
            lastQueryTime = DateTime.Now;

            List<ClusterItemPersonNameEvaluation> resultFirst = new List<ClusterItemPersonNameEvaluation>(100);
			List<ClusterItemPersonNameEvaluation> namesFoundTemp = new List<ClusterItemPersonNameEvaluation>(100);
			List<ClusterItemPersonNameEvaluation> namesFoundPriority = new List<ClusterItemPersonNameEvaluation>(10);
            List<ClusterItemPersonNameEvaluation> namesFoundExact = new List<ClusterItemPersonNameEvaluation>(3);

            HashSet<int> processed = new HashSet<int>();
            
            // The caller's InfoValueString is upper-cased and normalized in place, as at indexing
            // time, so the query and stored terms are in the same form.
            firstName.StartOrPreviousValue = firstName.StartOrPreviousValue.ToUpperInvariant();
            if (normProc != null)
            {
                normProc.RunOperation(firstName);
            }

            CompareReferenceSetAttributeValueString vString = new CompareReferenceSetAttributeValueString(false);

            // Scans the whole dictionary, so the cost grows with the number of stored names and
            // buckets.
            foreach (KeyValuePair<int, TermEntry> kvp in firstNamesDictionary)
            {
				// Bucket entries are skipped; only real names are compared.
				if (kvp.Value.EntryType == TermEntryType.GenericTerm)
                    {
                        vString.Clear();
                        vString.Source = firstName;
                        vString.Target = new InfoValueString(kvp.Value.Term, true);

                        GenericStringCompareResult comparison = RalvotroStringComparer.GetGenericStringSimilarity(vString);
                        // Only matches scoring above 0.1 are kept; 1 or more marks an exact match.
                        if (comparison.Similarity > .1)
                        {
                            ClusterItemPersonNameEvaluation clusterItem = new ClusterItemPersonNameEvaluation();
							clusterItem.NameFound = kvp.Value.Term;
							clusterItem.HashOfNameFound = kvp.Key;
                            clusterItem.NameType = ClusterItemPersonNameType.FirstName;
							clusterItem.CompareResult = comparison;

							if (comparison.Similarity >= 1)
							{
								clusterItem.ExactMatch = true;
							}

                            string unused = null;
                            // A kept name present in the most-relevant map goes to the priority
                            // list and is marked processed, so neither later pass can add it
                            // again.
                            if (prioritizeMostRelevant &&
                                firstNamesMostRelevantDictionary.TryGetValue(clusterItem.HashOfNameFound, out unused))
                            {
                                namesFoundPriority.Add(clusterItem);
                                processed.Add(clusterItem.HashOfNameFound);
                            }
                            else
                            {
                                namesFoundTemp.Add(clusterItem);
                            }
                        }
					}
            }

			// The threshold pass below stops at the first item under its limit, so it relies on
			// this sort putting higher similarity first.
			namesFoundTemp.Sort(PersonNameItemSorterDesc);
            
            if (prioritizeMostRelevant)
            {
                namesFoundPriority.Sort(new ClusterItemPersonNameSortBySimilarityDesc());
                foreach (ClusterItemPersonNameEvaluation cpne in namesFoundPriority)
                {
                    resultFirst.Add(cpne);
                    processed.Add(cpne.HashOfNameFound);
                }
            }

            // With the default of 0.2, items scoring 0.2 or more are taken from the head of the
            // sorted list.
            double maxSimToInclude = .2;
            if (namesFoundExact.Count > 0)
			{
				maxSimToInclude = .3;
			}

            int locAdded = 0;

			// Example: sorted scores 0.9, 0.5, 0.15, 0.12 add the first two, set locAdded to 2,
			// and stop at 0.15.
			foreach (ClusterItemPersonNameEvaluation cpne in namesFoundTemp)
            {
				if (processed.Contains(cpne.HashOfNameFound))
					continue;

                if (cpne.CompareResult.Similarity >= maxSimToInclude)
                {
                    resultFirst.Add(cpne);
                    processed.Add(cpne.HashOfNameFound);
                    locAdded++;
                }
                else
                {
                    break;
                }
            }

            //  We've reached the point that we only add members with the same first-last letter
            //  Because the sorting was applied, the next entries will fit our need.
            List<int> hashesOfNamesHavingFirstLastMatch = 
                GetHashesOfFirstNamesHavingFirstAndLastLetter(firstName.CurrentValue).ToList();
            // The bucket list is copied by ToList before sorting, so the stored bucket order is
            // not disturbed, and sorting lets BinarySearch run on it.
            hashesOfNamesHavingFirstLastMatch.Sort();

            int maxAddedByFirstLastAlgorithm = 0;
            // Resumes at index locAdded, the first item that fell below the threshold, since the
            // items before it are already in the result.
            for (int i = locAdded; i < namesFoundTemp.Count; i++)
            {
                ClusterItemPersonNameEvaluation cpneTemp = namesFoundTemp[i];

                if (processed.Contains(cpneTemp.HashOfNameFound))
                    continue;

                // BinarySearch returns a non-negative index only when the hash is present, so only
                // names sharing the query's mapped first and last letters are added here.
                if (hashesOfNamesHavingFirstLastMatch.BinarySearch(cpneTemp.HashOfNameFound) > -1)
                {
                    resultFirst.Add(cpneTemp);
                }
                        
                // The counter grows for each item examined, not each item added, and is checked
                // before it grows, so at most 201 items are examined in this pass.
                if (maxAddedByFirstLastAlgorithm >= 200)
                {
                    break;
                }
                maxAddedByFirstLastAlgorithm++;
            }

			return resultFirst;
        }

		/// <summary>
		/// Returns the terms for the hashes in the query name's RelatedTerms, or an empty list when
		/// the name is unknown or has no related terms. The caller's object is normalized in place
		/// as in the search methods.
		/// </summary>
		public ICollection<string> GetFirstNameVariations(InfoValueString firstName, NormalizeProcess normProc)
		{
            lastQueryTime = DateTime.Now;
            
            ICollection<string> variantNames = new List<string>(5);

            firstName.StartOrPreviousValue = firstName.StartOrPreviousValue.ToUpperInvariant();
            if (normProc != null)
            {
                normProc.RunOperation(firstName);
            }


            int firstNameKey = firstName.CurrentValue.GetHashCode();

            TermEntry firstNameEntry = null;
            if(firstNamesDictionary.TryGetValue(firstNameKey, out firstNameEntry) && firstNameEntry.RelatedTerms != null)
            {
                foreach (int relatedTermKey in firstNameEntry.RelatedTerms)
                {
                    TermEntry relatedTerm = null;

                    if (firstNamesDictionary.TryGetValue(relatedTermKey, out relatedTerm))
                    {
                        variantNames.Add(relatedTerm.Term);
                    }
                    else
                    {
                        // A related hash missing from the dictionary aborts the whole call instead
                        // of being skipped.
                        throw new Exception("Synonymous value was not found in dictionary when it should be present.");
                    }
                }
            }

		    return variantNames;
		}

		/// <summary>
		/// Mirrors FindSimilarFirstNames over the last-name dictionaries, with the same thresholds,
		/// ordering and 201-item limit.
		/// </summary>
		public ICollection<ClusterItemPersonNameEvaluation> FindSimilarLastNames(InfoValueString lastName, NormalizeProcess normProc,
			bool prioritizeMostRelevant)
        {
            lastQueryTime = DateTime.Now;

            List<ClusterItemPersonNameEvaluation> resultFirst = new List<ClusterItemPersonNameEvaluation>(100);
			List<ClusterItemPersonNameEvaluation> namesFoundTemp = new List<ClusterItemPersonNameEvaluation>(100);
			List<ClusterItemPersonNameEvaluation> namesFoundPriority = new List<ClusterItemPersonNameEvaluation>(10);
            List<ClusterItemPersonNameEvaluation> namesFoundExact = new List<ClusterItemPersonNameEvaluation>(3);

            HashSet<int> processed = new HashSet<int>();

            lastName.StartOrPreviousValue = lastName.StartOrPreviousValue.ToUpperInvariant();
            if (normProc != null)
            {
                normProc.RunOperation(lastName);
            }

            CompareReferenceSetAttributeValueString vString = new CompareReferenceSetAttributeValueString(false);

            foreach (KeyValuePair<int, TermEntry> kvp in lastNamesDictionary)
            {
                if (kvp.Value.EntryType == TermEntryType.GenericTerm)
                {
                    vString.Clear();
                    vString.Source = lastName;
                    vString.Target = new InfoValueString(kvp.Value.Term, true);

                    GenericStringCompareResult comparison = RalvotroStringComparer.GetGenericStringSimilarity(vString);
                    if (comparison.Similarity > .1)
                    {
                        ClusterItemPersonNameEvaluation clusterItem = new ClusterItemPersonNameEvaluation();
                        clusterItem.NameFound = kvp.Value.Term;
                        clusterItem.HashOfNameFound = kvp.Key;
                        clusterItem.NameType = ClusterItemPersonNameType.LastName;
                        clusterItem.CompareResult = comparison;

                        if (comparison.Similarity >= 1)
                        {
                            clusterItem.ExactMatch = true;
                        }

                        string unused = null;
                        if (prioritizeMostRelevant &&
                            lastNamesMostRelevantDictionary.TryGetValue(clusterItem.HashOfNameFound, out unused))
                        {
                            namesFoundPriority.Add(clusterItem);
                            processed.Add(clusterItem.HashOfNameFound);
                        }
                        else
                        {
                            namesFoundTemp.Add(clusterItem);
                        }
                    }
                }
            }

			namesFoundTemp.Sort(PersonNameItemSorterDesc);

            if (prioritizeMostRelevant)
            {
                namesFoundPriority.Sort(PersonNameItemSorterDesc);
                foreach (ClusterItemPersonNameEvaluation cpne in namesFoundPriority)
                {
                    resultFirst.Add(cpne);
                    processed.Add(cpne.HashOfNameFound);
                }
            }

            double maxSimToInclude = .2;
            if (namesFoundExact.Count > 0)
			{
				maxSimToInclude = .3;
			}

            int locAdded = 0;

            foreach (ClusterItemPersonNameEvaluation cpne in namesFoundTemp)
            {
				if (processed.Contains(cpne.HashOfNameFound))
					continue;

                if (cpne.CompareResult.Similarity >= maxSimToInclude)
                {
                    resultFirst.Add(cpne);
                    processed.Add(cpne.HashOfNameFound);
                    locAdded++;
                }
                else
                {
                    break;
                }
            }

            //  We've reached the point that we only add members with the same first-last letter
            //  Because the sorting was applied, the next entries will fit our need.
            List<int> hashesOfNamesHavingFirstLastMatch =
                GetHashesOfLastNamesHavingFirstAndLastLetter(lastName.CurrentValue).ToList();
            hashesOfNamesHavingFirstLastMatch.Sort();

            int maxAddedByFirstLastAlgorithm = 0;
            for (int i = locAdded; i < namesFoundTemp.Count; i++)
            {
                ClusterItemPersonNameEvaluation cpneTemp = namesFoundTemp[i];

                if (processed.Contains(cpneTemp.HashOfNameFound))
                    continue;

                if (hashesOfNamesHavingFirstLastMatch.BinarySearch(cpneTemp.HashOfNameFound) > -1)
                {
                    resultFirst.Add(cpneTemp);
                }

                if (maxAddedByFirstLastAlgorithm >= 200)
                {
                    break;
                }
                maxAddedByFirstLastAlgorithm++;
            }

			return resultFirst;
		}

		/// <summary>
		/// Pairs each found first name with each found last name into "first last" candidates,
		/// scoring each pair as the mean of the two similarities. Only the combined similarity,
		/// name and hash are set on each candidate.
		/// </summary>
		public ICollection<ClusterItemPersonNameEvaluation> GetPersonNameSuggestionsFromSimilarNamePartsFound(
				ICollection<ClusterItemPersonNameEvaluation> firstNamesFound,
				ICollection<ClusterItemPersonNameEvaluation> lastNamesFound,
				bool limitToKnownFullNames, int maxIntersectIfExactFound)
		{
            lastQueryTime = DateTime.Now;

            List<ClusterItemPersonNameEvaluation> personNamesResult = new List<ClusterItemPersonNameEvaluation>(3);

            int processedCount = 0;
            int maxProcessCount = 0;

			bool exactMatchFound = false;
			bool exactMatchFound2 = false;

			ClusterItemPersonNameEvaluation tempClusterItem = null;

            // The longer list is iterated inside the shorter one; with equal counts, last names
            // form the outer loop. An empty list on either side yields an empty result.
            if (firstNamesFound.Count < lastNamesFound.Count)
            {
                foreach (ClusterItemPersonNameEvaluation firstSimilarity in firstNamesFound)
                {
					if (firstSimilarity.ExactMatch == true)
					{
						exactMatchFound = true;
					}

                    foreach (ClusterItemPersonNameEvaluation lastSimilarity in lastNamesFound)
                    {
						tempClusterItem = new ClusterItemPersonNameEvaluation();

						if (lastSimilarity.ExactMatch == true)
						{
							exactMatchFound2 = true;
						}

						string personText = firstSimilarity.NameFound + " " + lastSimilarity.NameFound;
						tempClusterItem.NameFound = personText;

						tempClusterItem.CompareResult = new GenericStringCompareResult();
						// Example: first-name similarity 0.8 and last-name similarity 0.6 give a
						// pair score of 0.7.
						tempClusterItem.CompareResult.Similarity =
							(firstSimilarity.CompareResult.Similarity + lastSimilarity.CompareResult.Similarity) / 2;
						tempClusterItem.HashOfNameFound = personText.GetHashCode();

						// With limitToKnownFullNames, a pair is kept only if its hash is in the
						// full-name map, so it must have been indexed through
						// AddFullCombinedNameToIndex.
						if (limitToKnownFullNames)
						{
							string unused = null;
							if (personFirstLastNameDictionary.TryGetValue(tempClusterItem.HashOfNameFound, out unused))
							{
								personNamesResult.Add(tempClusterItem);
							}
						}
						else
						{
							personNamesResult.Add(tempClusterItem);
						}

                        // Neither maxProcessCount nor exactMatchFound2 is reset per outer item.
                        // Once an inner exact match has been seen and the count has reached the
                        // limit, each later outer item contributes just one pair.
                        maxProcessCount++;

                        if (exactMatchFound2 && maxProcessCount >= maxIntersectIfExactFound)
                            break;
                    }

                    processedCount++;

                    // Example with limit 3, first names [A exact, B], last names [X, Y, Z exact,
                    // W]: A yields AX, AY, AZ, then breaks at count 3. B yields BX, then breaks at
                    // count 4. processedCount reaches 2, below 3, so the outer loop simply ends.
                    if (exactMatchFound && processedCount >= maxIntersectIfExactFound)
                        break;
                }
            }
            else
            {
                // Same counting with the roles swapped: exactMatchFound reacts to exact last names
                // and exactMatchFound2 to exact first names.
                foreach (ClusterItemPersonNameEvaluation lastSimilarity in lastNamesFound)
                {

					if (lastSimilarity.ExactMatch == true)
					{
						exactMatchFound = true;
					}

                    foreach (ClusterItemPersonNameEvaluation firstSimilarity in firstNamesFound)
                    {

						if (firstSimilarity.ExactMatch == true)
						{
							exactMatchFound2 = true;
						}

						tempClusterItem = new ClusterItemPersonNameEvaluation();

						string personText = firstSimilarity.NameFound + " " + lastSimilarity.NameFound;
						tempClusterItem.NameFound = personText;

						tempClusterItem.CompareResult = new GenericStringCompareResult();
						tempClusterItem.CompareResult.Similarity =
							(lastSimilarity.CompareResult.Similarity + firstSimilarity.CompareResult.Similarity) / 2;
						tempClusterItem.HashOfNameFound = personText.GetHashCode();

						if (limitToKnownFullNames)
						{
							string unused = null;
							if (personFirstLastNameDictionary.TryGetValue(tempClusterItem.HashOfNameFound, out unused))
							{
								personNamesResult.Add(tempClusterItem);
							}
						}
						else
						{
							personNamesResult.Add(tempClusterItem);
						}
                        maxProcessCount++;

                        if (exactMatchFound2 && maxProcessCount >= maxIntersectIfExactFound)
                            break;
                    }

                    processedCount++;

                    if (exactMatchFound && processedCount >= maxIntersectIfExactFound)
                        break;
                }
            }

            return personNamesResult;
		}

        //
        // Class members
        //
        private int initialFirstNamesSize = 10000;
        /// <summary>
        /// Default capacities, replaced only by positive values from the sizing constructor.
        /// </summary>
        private int initialLastNamesSize = 10000;
        private int initialWholeNamesSize = 10000;
        private int initialMostRelevantSize = 10000;

        private string indexName;

        /// <summary>
        /// Suffixes appended to the letter pair in bucket keys, distinguishing first-name buckets
        /// from last-name buckets.
        /// </summary>
        public const string FirstNameDomainEncoding = "03";
        public const string LastNameDomainEncoding = "04";

		/// <summary>
		/// Every dictionary is keyed by string.GetHashCode of the stored text, so equal keys mean
		/// equal hashes, not necessarily equal names.
		/// </summary>
		private Dictionary<int, TermEntry> firstNamesDictionary;
        private Dictionary<int, string> firstNamesMostRelevantDictionary;
        private Dictionary<int, string> lastNamesMostRelevantDictionary;
        private Dictionary<int, TermEntry> lastNamesDictionary;

        private Dictionary<int, string> personFirstLastNameDictionary;

		private int MaxSearchResultListSize = 5;

		/// <summary>
		/// Starts at construction time, so KeepIndexesAlive does nothing in the first 29 seconds
		/// after an instance is created.
		/// </summary>
		DateTime lastQueryTime = DateTime.Now;

        /// <summary>
        /// One static comparer instance shared by all instances.
        /// </summary>
        private static ClusterItemPersonNameSortBySimilarityDesc PersonNameItemSorterDesc = new ClusterItemPersonNameSortBySimilarityDesc();

        //
        // Get the collection of hashes to first names that exist in dictionary
        // containing first and last letter of the name or similar ones
        // based using phonetic sound
        //
        private ICollection<int> GetHashesOfFirstNamesHavingFirstAndLastLetter(string firstName)
        {
            // Finds the bucket for the name's mapped first and last letters and returns its
            // related hashes, or an empty list when no bucket exists.
            lastQueryTime = DateTime.Now;

            ICollection<int> hashesTemp = new List<int>();
            // The name is lower-cased and title-cased before the letters are taken, unlike at
            // indexing time, where the upper-cased CurrentValue is used.
            firstName = firstName.ToLowerInvariant();
            firstName = StringNormalization.NormalizeToTitleCaseLongString(firstName);

            string[] fl = StringParsing.GetFirstAndLastLetterOfName(firstName);

            string firstLastCombined = PrepareFirstLastLetters(fl);

            string lettersKey = firstLastCombined + FirstNameDomainEncoding;

            TermEntry matchingTerms = null;
            if (firstNamesDictionary.TryGetValue(lettersKey.GetHashCode(), out matchingTerms))
            {
                // Returns the bucket's own stored list, not a copy, so callers must copy it before
                // changing it, as the search methods do with ToList.
                hashesTemp = matchingTerms.RelatedTerms;
            }

            return hashesTemp;
        }

        /// <summary>
        /// Last-name counterpart of the method above, using the "04" suffix and the last-name
        /// dictionary.
        /// </summary>
        private ICollection<int> GetHashesOfLastNamesHavingFirstAndLastLetter(string lastName)
        {
            lastQueryTime = DateTime.Now;

            ICollection<int> hashesTemp = new List<int>();
            lastName = lastName.ToLowerInvariant();
            lastName = StringNormalization.NormalizeToTitleCaseLongString(lastName);

            string[] fl = StringParsing.GetFirstAndLastLetterOfName(lastName);

            string firstLastCombined = PrepareFirstLastLetters(fl);

            string lettersKey = firstLastCombined + LastNameDomainEncoding;

            TermEntry matchingTerms = null;
            if (lastNamesDictionary.TryGetValue(lettersKey.GetHashCode(), out matchingTerms))
            {
                hashesTemp = matchingTerms.RelatedTerms;
            }

            return hashesTemp;
        }

        /// <summary>
        /// Maps each of the two letters so that similar-sounding letters share a bucket: "U"
        /// becomes "O", "K" becomes "C", and any value contained in "AI" becomes "E". The results
        /// are then joined, first letter then last.
        /// </summary>
        private string PrepareFirstLastLetters(string[] firstLastLetters)
        {
            string lettersDomain = string.Empty;
            string vowels = "AI";
            string oLetter = "U";
            string cLetter = "K";
            string letter1 = string.Empty;
            string letter2 = string.Empty;

            letter1 = firstLastLetters[0];
            letter2 = firstLastLetters[1];

            // A null last letter becomes empty. String.Contains returns true for an empty string,
            // so the vowel branch below then turns it into "E".
            if (letter2 == null)
            {
                letter2 = string.Empty;
            }

            // The first letter is mapped by the same rules, checked in the order "U", then the
            // "AI" vowels, then "K".
            if (letter1 == oLetter)
            {
                letter1 = "O";
            }
            else if (vowels.Contains(letter1))
            {
                letter1 = "E";
            }
            else if (letter1 == cLetter)
            {
                letter1 = "C";
            }

            if (letter2 == oLetter)
            {
                letter2 = "O";
            }
            else if (vowels.Contains(letter2))
            {
                letter2 = "E";
            }
            else if (letter2 == cLetter)
            {
                letter2 = "C";
            }

            // Example: letters "K" and "I" give "CE", and "U" with "A" gives "OE".
            lettersDomain = letter1 + letter2;

            return lettersDomain;
        }

        //
        // Normalize the string to a known format ( = the first letter upper, the others lower)
        //
        private string NormalizePrivateNameToTitleCase(string name)
        {
            // Lower-cases the whole name first, so mixed or upper-case input reaches the
            // title-case routine in one form.
            name = name.ToLowerInvariant();
            name = StringNormalization.NormalizeToTitleCaseLongString(name);

            return name;
        }

    }
}
