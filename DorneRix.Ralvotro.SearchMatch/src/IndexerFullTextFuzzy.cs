/*
 * Builds and queries an in-memory inverted index over documents: text is normalized, split into
 * terms, filtered and hashed, and each term hash maps to its text, to per-document occurrence
 * records, and through padded three-character slices to the terms that contain them. Items reach
 * the index either directly through AddItemToIndex or in per-thread batches. ProcessBatchOnThread
 * tokenizes a batch into that thread's private dictionaries and then merges them into the main
 * dictionaries under a static lock, after which FinalizeIndex sorts, deduplicates and trims the
 * lists. Searches tokenize query text, fill each token's hash and document frequency, and hand the
 * terms to ClusterBuilder for scoring. The three main dictionaries can be written to and read back
 * from a binary stream, and an external ProcessSynchronizer can pause most loops through a
 * busy-wait that temporarily reports the status as Ready.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.Ralvotro.ProcessManagement;
using DorneRix.Ralvotro.SearchMatch.FullTextSearch;
using DorneRix.Ralvotro.SearchMatch.FullTextSearch.Indexing;
using DorneRix.Ralvotro.SearchMatch.FullTextSearch.SortingAndCompare;
using DorneRix.Ralvotro.SearchMatch.FullTextSearch.Search;
using DorneRix.Ralvotro.SearchMatch.FullTextSearch.ClusterGeneration;
using static DorneRix.Ralvotro.CommonTypes.Globals;
using System.IO;

namespace DorneRix.Ralvotro.SearchMatch
{
    /// <summary>
    /// The status field moves from EmptyReady, set by InitializeIndex, to Ready once the first
    /// non-empty batch is processed, FinalizeIndex runs, a direct add completes or a load finds
    /// occurrence entries. AddItemToIndex alone sets BusyProcessing, for the length of its call.
    /// The pause blocks throughout the class swap the status to Ready and back, so observers can
    /// see Ready briefly during any long operation.
    /// </summary>
    public class IndexerFullTextFuzzy : IValueLookupIndex
    {
        #region Public Properties

        /// <summary>
        /// Keys are hashes of the uppercased first field of each imported CSV line, and values are
        /// the parsed second field. InitializeIndex starts the map empty with room for 100 entries,
        /// and ImportLowRelevanceTermsFromCSVFile replaces it completely.
        /// </summary>
        public Dictionary<Int32, Double> LowRelevanceTerms { get { return this.lowRelevanceTerms; } }
        /// <summary>
        /// Returns the live set built by LoadMostFrequentTerms, not a copy. Changes made through it
        /// therefore affect both indexing, where matching terms are skipped, and searches that ask
        /// for frequent words to be removed.
        /// </summary>
        public HashSet<Int32> MostFrequentTerms { get { return this.mostFrequentTermsToIgnore; } }
        /// <summary>
        /// Decides the record kind for every new occurrence entry: single-profile records with a
        /// count when true, multi-profile records with a position list when false. AddTermToIndex,
        /// the merge and the trim pass cast existing entries according to this flag, so it has to
        /// keep the value the stored entries were built with. DeserializeFromStream overwrites it
        /// from the stream header.
        /// </summary>
        public Boolean IgnoreProximity { get { return this.ignoreProximity; } set { this.ignoreProximity = value; } }
        /// <summary>
        /// Default per-document limit on terms that pass the filters; a value of 0 or less removes
        /// the limit. A positive per-call override is tested next to it, so when allowNoneButTop is
        /// false the larger of the two applies. A negative override leaves only this value in
        /// force.
        /// </summary>
        public Int32 LimitToTopNTerms { get { return limitToTopNTerms; } set { limitToTopNTerms = value; } }
        /// <summary>
        /// When true, the first term past the limit stops the scan of the rest of the document.
        /// When false, scanning continues and terms past the limit are still added if they carry an
        /// allowed style.
        /// </summary>
        public Boolean AllowNoneButTop { get { return this.allowNoneButTop; } set { this.allowNoneButTop = value; } }
        /// <summary>
        /// Each style allowance setter recomputes allowNoneButTop, which overwrites any value set
        /// directly through AllowNoneButTop.
        /// </summary>
        public Boolean AllowSubTitles { get { return this.allowSubTitles; } set { this.allowSubTitles = value; ToggleAllowNoneButTop(); } }
        public Boolean AllowHeadings { get { return this.allowHeadings; } set { this.allowHeadings = value; ToggleAllowNoneButTop(); } }
        public Boolean AllowHighlighted { get { return this.allowHighlighted; } set { this.allowHighlighted = value; ToggleAllowNoneButTop(); } }
        public Boolean AllowBold { get { return this.allowBold; } set { this.allowBold = value; ToggleAllowNoneButTop(); } }
        public Boolean AllowItalic { get { return this.allowItalic; } set { this.allowItalic = value; ToggleAllowNoneButTop(); } }
        /// <summary>
        /// A global switch read by IsAllowedTerm. Unlike the style setters, it leaves
        /// allowNoneButTop alone. It is not written to the serialized stream, so a loaded index
        /// keeps this instance's value.
        /// </summary>
        public Boolean AllowNumericTerms { get { return this.allowNumericTerms; } set { this.allowNumericTerms = value; } }

        /// <summary>
        /// Raised with Interlocked.Increment for each term that passes IsAllowedTerm, before the
        /// frequent-word check. GetRelevantTermsFromDocument also raises it, even though that
        /// method writes nothing to the index. InitializeIndex and DeserializeFromStream leave the
        /// value as it is.
        /// </summary>
        public Int32 TotalTermsScanned { get { return this.totalTermsScanned; } set { this.totalTermsScanned = value; } }
        /// <summary>
        /// Raised once per call to AddTermToIndex with a non-empty term, so three occurrences of
        /// one word in one document count three. Like the scan counter, it survives
        /// InitializeIndex.
        /// </summary>
        public Int32 TotalTermsIndexed { get { return this.totalTermsIndexed; } set { this.totalTermsIndexed = value; } }

        /// <summary>
        /// The setter changes only the reported status; no dictionary or batch reacts to the value
        /// written here.
        /// </summary>
        public IndexStatusTypes IndexStatusType { get { return this.indexStatusType; } set { this.indexStatusType = value; } }
        /// <summary>
        /// Position i is the batch for threadIndex i, the index that StartBatchAddOnThread,
        /// AddBatchItems and EndBatchAddOnThread take. InitializeIndex fills it with
        /// batchProcessThreadCount new batches.
        /// </summary>
        public List<ThreadBatch> ThreadBatches { get { return this.threadBatches; } set { this.threadBatches = value; } }
        /// <summary>
        /// Maps hash to term text and is read by GetKnownTermsBasedOnHashIdsList and both exports.
        /// The setter swaps the live dictionary that merges and searches use.
        /// </summary>
        public Dictionary<Int32, String> TermsDict { get { return this.termsDict; } set { this.termsDict = value; } }
        /// <summary>
        /// Maps hash to the term's occurrence entry. After sorting, the entry's list holds records
        /// in ascending document id order, normally one per document. The list length is what
        /// GetTermFrequency divides by documentsIndexedCount.
        /// </summary>
        internal Dictionary<Int32, DocOccurrencesAbstract> TermsWithinDocsDict { get { return this.termsWithinDocsDict; } set { this.termsWithinDocsDict = value; } }
        /// <summary>
        /// The key is the 16-bit hash of a padded three-character slice of a term, and the value
        /// lists the hashes of every term containing that slice. After FinalizeIndex each list is
        /// sorted and free of repeats.
        /// </summary>
        public Dictionary<UInt16, List<Int32>> TermAspectToTermsDict { get { return this.termAspectToTermsDict; } set { this.termAspectToTermsDict = value; } }
        /// <summary>
        /// Counts new documents that had text; updates do not raise it. It is the denominator for
        /// GetTermFrequency and for FreqAcrossDocs. It is written to and restored from the stream,
        /// so a load with deletedItems keeps the count from before those deletions.
        /// </summary>
        public Int32 DocumentsIndexedCount { get { return this.documentsIndexedCount; } set { this.documentsIndexedCount = value; } }

        #endregion Public Properties

        #region Constructors
        /// <summary>
        /// langRef is checked after the fields are set but before InitializeIndex, which reads
        /// suffixes and frequent words from it.
        /// </summary>
        public IndexerFullTextFuzzy(Int32 setBatchProcessThreadCount, Int32 setInitialThreadBatchSize, Int32 setSearchProcessThreadCount, string setIndexName, 
            GetShouldTerminateProcessingDelegate setGetShouldTerminateProcessingCallback, NotifyItemContentIndexedDelegate  setNotifyItemContentIndexedCallback, WordDomainReferenceSet  setLangRef)
        {
            this.indexName = setIndexName;
            this.getShouldTerminateProcessingCallback = setGetShouldTerminateProcessingCallback;
            this.notifyItemContentIndexedCallback = setNotifyItemContentIndexedCallback;
            this.langRef = setLangRef;

            if (this.langRef == null)
            {
                throw new ArgumentNullException("langRef");
            }
            
            // InitializeIndex checks both thread counts against the range 1 to 320 and reads the
            // word lists. A constructor call with a count of 0 therefore throws
            // ArgumentOutOfRangeException after the callbacks and langRef are already stored.
            InitializeIndex(setBatchProcessThreadCount, setInitialThreadBatchSize, setSearchProcessThreadCount);
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Changes no field, lastQueryTime included. Once the index has been idle for 29 seconds,
        /// every later call repeats the same three lookups until a search runs.
        /// </summary>
        public void KeepIndexesAlive()
        {
            // Runs only when no search has happened for at least 29 seconds, measured from
            // lastQueryTime, which each search sets.
            if (DateTime.Now.Subtract(this.lastQueryTime) >= TimeSpan.FromSeconds(29))
            {
                // These lookups only touch the three main dictionaries. The results are discarded
                // and any exception is swallowed, so this never throws.
                try
                {
                    String foundTerm = null;
                    // The out values are never read, so a missing key is as harmless as a present
                    // one. The same fixed keys are used on every call.
                    termsDict.TryGetValue(100, out foundTerm);

                    DocOccurrencesAbstract foundOccurrences = null;
                    termsWithinDocsDict.TryGetValue(100, out foundOccurrences);

                    List<Int32> foundTermList = null;
                    termAspectToTermsDict.TryGetValue(10, out foundTermList);
                }
                catch
                {

                }
            }
        }


        /// <summary>
        /// Resets the instance to an empty index: the main dictionaries, the thread batches and the
        /// per-thread lists are all replaced, and documentsIndexedCount returns to 0. Settings such
        /// as ignoreProximity, the style allowances and the term limit are kept, as are the two
        /// term counters. Both thread counts must lie between 1 and 320; the batch size is passed
        /// to ThreadBatch unchecked.
        /// </summary>
        public void InitializeIndex(Int32 setBatchProcessThreadCount, Int32 setInitialThreadBatchSize, Int32 setSearchProcessThreadCount)
        {
            Boolean doGCCollect = false;

            // The upper bound is MaxNumLogicalProcessors (320), not the machine's core count.
            if (setBatchProcessThreadCount < 1 || setBatchProcessThreadCount > IndexerFullTextFuzzy.MaxNumLogicalProcessors)
            {
                throw new ArgumentOutOfRangeException("setBatchProcessThreadCount");
            }

            if (setSearchProcessThreadCount < 1 || setSearchProcessThreadCount > IndexerFullTextFuzzy.MaxNumLogicalProcessors)
            {
                throw new ArgumentOutOfRangeException("setSearchProcessThreadCount");
            }

            // The cast requires langRef to return a List<String>; any other ICollection throws
            // InvalidCastException here.
            this.commonSuffixes = (List <String>) langRef.GetCommonWordSuffixes();

            this.documentsIndexedCount = 0;
            this.batchProcessThreadCount = setBatchProcessThreadCount;
            this.initialThreadBatchSize = setInitialThreadBatchSize;
            this.searchProcessThreadCount = setSearchProcessThreadCount;
            // A forced collection is requested only when a populated index is being replaced,
            // because those old dictionaries become garbage once the fields below are reassigned.
            if (this.termsDict != null && this.termsDict.Count > 0 && this.termsWithinDocsDict != null && this.termsWithinDocsDict.Count > 0)
            {
                doGCCollect = true;
            }

            // The frequent-word set, the irregular pairs and the explicit exceptions are rebuilt
            // on every call, so a reset picks up whatever langRef returns at that moment.
            LoadMostFrequentTerms();
            LoadIrregularCharCombos();
            LoadTermsAllowedExplicit();

            // The capacity is NumTermsInLanguage / 500 = 50000 / 500 = 100 entries.
            this.lowRelevanceTerms = new Dictionary<Int32, Double>(NumTermsInLanguage / 500);
            this.termFrequencyPercent = new Dictionary<Int32, Byte>(NumTermsInLanguage);
            // These are starting capacities only: NumTermsInLanguage (50000) for each term
            // dictionary and NumUniqueAspectsInWords (7000) for the trigram dictionary. The
            // dictionaries grow past them as needed.
            this.termsDict = new Dictionary<Int32, String>(NumTermsInLanguage);
            this.termsWithinDocsDict = new Dictionary<Int32, DocOccurrencesAbstract>(NumTermsInLanguage);
            this.termAspectToTermsDict = new Dictionary<UInt16, List<Int32>>(NumUniqueAspectsInWords);
            // Holds batchProcessThreadCount entries, each created with initialThreadBatchSize as
            // its starting size.
            this.threadBatches = new List<ThreadBatch>(this.batchProcessThreadCount);
            // One batch is pre-created for each batch thread. StartBatchAddOnThread can still
            // append more later.
            for (Int32 ind = 0; ind < this.batchProcessThreadCount; ind++)
            {
                this.threadBatches.Add(new ThreadBatch(this.initialThreadBatchSize));
            }

            // Sizes the per-thread temporary dictionary lists from the core count. This is only an
            // initial capacity, because ProcessBatchOnThread grows the lists to threadIndex + 1 on
            // demand.
            Int32 countOfSeparateDictionaries = Environment.ProcessorCount;

            // Only the listed even core counts are reduced, for example 8 to 5 and 16 to 11. Any
            // other count, including 1 and odd counts, is used as is.
            if (countOfSeparateDictionaries > 1)
            {
                if (countOfSeparateDictionaries == 2)
                {
                    countOfSeparateDictionaries = 1;
                }
                else if (countOfSeparateDictionaries == 4)
                {
                    countOfSeparateDictionaries = 2;
                }
                else if (countOfSeparateDictionaries == 6)
                {
                    countOfSeparateDictionaries = 4;
                }
                else if (countOfSeparateDictionaries == 8)
                {
                    countOfSeparateDictionaries = 5;
                }
                else if (countOfSeparateDictionaries == 10)
                {
                    countOfSeparateDictionaries = 7;
                }
                else if (countOfSeparateDictionaries == 12)
                {
                    countOfSeparateDictionaries = 8;
                }
                else if (countOfSeparateDictionaries == 16)
                {
                    countOfSeparateDictionaries = 11;
                }
                else if (countOfSeparateDictionaries == 18)
                {
                    countOfSeparateDictionaries = 13;
                }
                else if (countOfSeparateDictionaries == 20)
                {
                    countOfSeparateDictionaries = 14;
                }
            }

            this.termsDictByThread = new List<Dictionary<Int32, String>>(countOfSeparateDictionaries);
            this.termsWithinDocsDictByThread = new List<Dictionary<Int32, DocOccurrencesAbstract>>(countOfSeparateDictionaries);
            this.termAspectToTermsDictByThread = new List<Dictionary<UInt16, List<Int32>>>(countOfSeparateDictionaries);

            if (doGCCollect)
            {
                System.GC.Collect();
            }

            // Rebuilding always leaves the index empty, including any data loaded or indexed
            // before.
            this.indexStatusType = IndexStatusTypes.EmptyReady;
        }

        /// <summary>
        /// Replaces the per-thread dictionaries instead of clearing them. The main dictionaries
        /// already hold references to the occurrence lists those dictionaries created, so clearing
        /// would not free them anyway.
        /// </summary>
        public void ClearTempIndexes()
        {
            // Afterwards each per-thread list has a count of 0. The next ProcessBatchOnThread for
            // any thread therefore grows its list again and creates fresh dictionaries for every
            // slot up to its index. The starting capacity of 3 is not a limit.
            this.termsDictByThread = new List<Dictionary<Int32, String>>(3);
            this.termsWithinDocsDictByThread = new List<Dictionary<Int32, DocOccurrencesAbstract>>(3);
            this.termAspectToTermsDictByThread = new List<Dictionary<UInt16, List<Int32>>>(3);
        }

        /// <summary>
        /// Temporary per-thread data is dropped first so that sorting and trimming work only on the
        /// main dictionaries. Sorting must come before trimming so that the verification pass sees
        /// final lists.
        /// </summary>
        public Boolean FinalizeIndex(Boolean doGCCollect)
        {
            // Call this only after every EndBatchAddOnThread has returned. AddTermToIndex looks up
            // the per-thread lists by threadIndex, and this call replaces those lists with empty
            // ones.
            ClearTempIndexes();
            SortAllLists();
            FreeUnusedMemoryAllocations(doGCCollect);
            this.indexStatusType = IndexStatusTypes.Ready;
            // The result is always true; problems show up as exceptions instead. One example is
            // the out-of-order check inside SortAllLists, which throws and leaves the status
            // unchanged.
            return true;
        }

        /// <summary>
        /// Every cast below assumes each entry was built under the current ignoreProximity setting.
        /// A single-profile list with ignoreProximity false, or the reverse, throws
        /// InvalidCastException.
        /// </summary>
        public void FreeUnusedMemoryAllocations(Boolean doGCCollect)
        {
            // This pause pattern recurs throughout the class. While waiting, the status is
            // reported as Ready so that observers see the index as usable, then the previous
            // status is restored.
            if (this.ScanProcessSynchronizer != null && this.ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.WaitSecondsAndThrowInterrupt)
            {
                IndexStatusTypes savedIndexStatus = this.indexStatusType;
                this.indexStatusType = IndexStatusTypes.Ready;
                WaitForProcessingToContinue();
                this.indexStatusType = savedIndexStatus;
            }

            // An empty dictionary is replaced with null, so LowRelevanceTerms can return null
            // after this call.
            if (this.termFrequencyPercent != null && this.termFrequencyPercent.Count == 0)
            {
                this.termFrequencyPercent = null;
            }

            if (this.lowRelevanceTerms != null && this.lowRelevanceTerms.Count == 0)
            {
                this.lowRelevanceTerms = null;
            }

            // Each occurrence list starts with capacity 10 and each position list with capacity 5.
            // Trimming releases the unused slots of every term seen in few documents or at few
            // positions. Example: a term found once in one document keeps capacity 1 instead of
            // 10.
            foreach (DocOccurrencesAbstract localDocOccurrAbstract in this.termsWithinDocsDict.Values)
            {
                if (this.ScanProcessSynchronizer != null && this.ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.WaitSecondsAndThrowInterrupt)
                {
                    IndexStatusTypes savedIndexStatus = this.indexStatusType;
                    this.indexStatusType = IndexStatusTypes.Ready;
                    WaitForProcessingToContinue();
                    this.indexStatusType = savedIndexStatus;
                }
                if (this.ignoreProximity)
                {
                    DocOccurrencesSingleProfile localSinglePofile = (DocOccurrencesSingleProfile)localDocOccurrAbstract;
                    // Trims capacity to the count to release spare slots. Adding to the list
                    // afterwards reallocates.
                    localSinglePofile.ListOfOccurrences.Capacity = localSinglePofile.ListOfOccurrences.Count;
                }
                else
                {
                    DocOccurrencesMultiProfile localMultiProfile = (DocOccurrencesMultiProfile)localDocOccurrAbstract;
                    localMultiProfile.ListOfOccurrences.Capacity = localMultiProfile.ListOfOccurrences.Count;
                    foreach (MultiProfileOccurrence localMultiProfOccurr in localMultiProfile.ListOfOccurrences)
                    {
                        localMultiProfOccurr.PositionsInDoc.Capacity = localMultiProfOccurr.PositionsInDoc.Count;
                    }
                }
            }

            // Trigram lists start with capacity 100, so a slice shared by three terms drops from
            // 100 slots to 3.
            foreach (List<Int32> localAspectList in this.termAspectToTermsDict.Values)
            {
                if (this.ScanProcessSynchronizer != null && this.ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.WaitSecondsAndThrowInterrupt)
                {
                    IndexStatusTypes savedIndexStatus = this.indexStatusType;
                    this.indexStatusType = IndexStatusTypes.Ready;
                    WaitForProcessingToContinue();
                    this.indexStatusType = savedIndexStatus;
                }
                localAspectList.Capacity = localAspectList.Count;
            }

            // FinalizeIndex passes its own argument straight through, so the caller decides
            // whether a full collection follows the trimming.
            if (doGCCollect)    
            {
                System.GC.Collect();
            }
        }

        /// <summary>
        /// Busy-waits on the calling thread without sleeping. It leaves when the terminate callback
        /// returns true or the sync type stops being WaitSecondsAndThrowInterrupt. After a switch
        /// to Ready it keeps spinning until MinimumPauseWaitSeconds (3) have passed since entry.
        /// </summary>
        private void WaitForProcessingToContinue()
        {
            DateTime startingOn = DateTime.Now;
            Double seconds = 0;
            if (this.ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.WaitSecondsAndThrowInterrupt)
            {
                // && binds tighter than ||, so this reads as (not terminating and still waiting)
                // or (Ready and under the minimum). Example: a switch to Ready one second in keeps
                // the loop spinning for about two more seconds, while a switch after five seconds
                // leaves at once. Any sync type other than these two ends the wait immediately.
                while ((getShouldTerminateProcessingCallback == null || !getShouldTerminateProcessingCallback())
                    && this.ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.WaitSecondsAndThrowInterrupt
                    || (this.ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Ready && seconds < MinimumPauseWaitSeconds))
                {
                    // seconds is refreshed only inside the loop body, so the Ready clause measures
                    // time from entry into this method, not from the moment of the switch.
                    seconds = DateTime.Now.Subtract(startingOn).TotalSeconds;
                }
            }
        }

        /// <summary>
        /// Each step works on its own dictionary. If the order check in the second step throws, the
        /// trigram lists have already been deduplicated.
        /// </summary>
        private void SortAllLists()
        {
            SortTermAspectsToTermsLists();
            SortTermsWithinDocsLists();
        }


        /// <summary>
        /// Removes duplicate term hashes that AddTermAspectsToIndex can leave, because it only
        /// compares against the last element.
        /// </summary>
        public void SortTermAspectsToTermsLists()
        {
            foreach (List<Int32> localTermList in this.termAspectToTermsDict.Values)
            {
                if (ScanProcessSynchronizer != null && ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.WaitSecondsAndThrowInterrupt)
                {
                    IndexStatusTypes savedIndexStatus = this.indexStatusType;
                    this.indexStatusType = IndexStatusTypes.Ready;
                    WaitForProcessingToContinue();
                    this.indexStatusType = savedIndexStatus;
                }
                // The sort must come before the scan, because the scan only removes equal
                // neighbours.
                localTermList.Sort();
                // Starting at 0 means a leading hash of 0 is also marked. Because 0 is the removal
                // marker, any real term hash of 0 is dropped from these lists.
                Int32 lastTermCheck = 0;
                Int32 termHashCheck = 0;
                // Example: [7, 5, 5, 9] sorts to [5, 5, 7, 9], is marked [5, 0, 7, 9] and ends as
                // [5, 7, 9].
                for (Int32 ind = 0; ind < localTermList.Count; ind++)
                {
                    termHashCheck = localTermList[ind];
                    if (termHashCheck == lastTermCheck)
                    {
                        localTermList[ind] = 0;
                    }
                    lastTermCheck = termHashCheck;
                }
                // RemoveAll compacts each list in a single pass. A list whose every entry was
                // marked stays in the dictionary as an empty list under its key.
                localTermList.RemoveAll(item => item == 0);
            }
        }

        /// <summary>
        /// Sorts every occurrence list with occurComparer, then walks all of them a second time to
        /// confirm that document ids never decrease. Both passes visit every record in the
        /// dictionary.
        /// </summary>
        public void SortTermsWithinDocsLists()
        {
            foreach (DocOccurrencesAbstract localDocOccurrAbstract in this.termsWithinDocsDict.Values)
            {
                if (this.ScanProcessSynchronizer != null && this.ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.WaitSecondsAndThrowInterrupt)
                {
                    IndexStatusTypes savedIndexStatus = this.indexStatusType;
                    this.indexStatusType = IndexStatusTypes.Ready;
                    WaitForProcessingToContinue();
                    this.indexStatusType = savedIndexStatus;
                }
                // Ascending order by the comparer is what the binary search in
                // ProcessTempTermOccurrenceUpdates and the check below rely on.
                localDocOccurrAbstract.ListOfOccurrences.Sort(this.occurComparer);
            }

            //Now double check the sort worked.
            foreach (DocOccurrencesAbstract localDocOccurrAbstract in this.termsWithinDocsDict.Values)
            {
                if (this.ScanProcessSynchronizer != null && this.ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.WaitSecondsAndThrowInterrupt)
                {
                    IndexStatusTypes savedIndexStatus = this.indexStatusType;
                    this.indexStatusType = IndexStatusTypes.Ready;
                    WaitForProcessingToContinue();
                    this.indexStatusType = savedIndexStatus;
                }

                // Checks that document ids do not decrease. Equal ids are accepted, so duplicate
                // entries for one document pass this check.
                UInt32 lastDocId = 0;
                foreach (OccurrenceProfileAbstract localOccurProfA in localDocOccurrAbstract.ListOfOccurrences)
                {
                    if (this.ScanProcessSynchronizer != null && this.ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.WaitSecondsAndThrowInterrupt)
                    {
                        IndexStatusTypes savedIndexStatus = this.indexStatusType;
                        this.indexStatusType = IndexStatusTypes.Ready;
                        WaitForProcessingToContinue();
                        this.indexStatusType = savedIndexStatus;
                    }

                    if (localOccurProfA.DocId < lastDocId)
                    {
                        // Thrown after the main sort if any list is still out of order, which
                        // stops FinalizeIndex and UpdateContentForIndexedDocuments before they
                        // change status.
                        throw new Exception("out of order found!");
                    }
                    lastDocId = localOccurProfA.DocId;
                }
            }
        }

        /// <summary>
        /// Returns null rather than an empty list when there is no input, no index, or no hash
        /// matches. Unknown hashes are skipped silently.
        /// </summary>
        public ICollection<String> GetKnownTermsBasedOnHashIdsList(ICollection<Int32> hashIds)
        {
            if (hashIds != null && hashIds.Count > 0 && termsDict != null && termsDict.Count > 0)
            {
                // The capacity is the number of input hashes, which is the most that can match.
                // Output follows the input order, and a hash given twice yields its term twice.
                List<String> termsList = new List<String>(hashIds.Count);
                String termFound;
                foreach (Int32 knownTermHashKey in hashIds)
                {
                    termFound = null;

                    if (termsDict.TryGetValue(knownTermHashKey, out termFound))
                    {
                        termsList.Add(termFound);
                    }
                }

                // The caller gets null, not an empty collection, when none of the hashes are
                // known.
                if (termsList.Count > 0)
                {
                    return termsList;
                }
            }
            return null;
        }

        //Terms Dict:  K = HashOfTerm, V = Term
        //Term Occurrences Dict: K = HashOfTerm, V = List of TermOccurrences(docId & position in doc) 
        //Term Aspect Dict: K = HashOfTermAspect, V = List Of Term Hashes that contain this Term Aspect
        public void SerializeToStream(Stream stream, String timeStamp)
        {
            // The field order and types written here must match DeserializeFromStream step for
            // step. The format has no version or length markers, so any reordering misaligns every
            // later read.
            BinaryWriter streamWriter = new BinaryWriter(stream);

            // Placeholder completion flag. It is rewritten as true at offset 0 only after every
            // section has been flushed, so a stream cut off mid-write keeps false in its first
            // byte.
            streamWriter.Write(false);
            // BinaryWriter writes strings with a length prefix, so any timestamp, including an
            // empty one, round-trips. A null timeStamp throws ArgumentNullException before
            // anything after the flag is written.
            streamWriter.Write(timeStamp);
            // The header holds the proximity mode, the term limit, allowNoneButTop, the five style
            // allowances and the document count. allowNumericTerms, the word lists and
            // lowRelevanceTerms are not part of the stream.
            streamWriter.Write(this.ignoreProximity);
            streamWriter.Write(this.limitToTopNTerms);
            streamWriter.Write(this.allowNoneButTop);
            streamWriter.Write(this.allowSubTitles);
            streamWriter.Write(this.allowHeadings);
            streamWriter.Write(this.allowHighlighted);
            streamWriter.Write(this.allowBold);
            streamWriter.Write(this.allowItalic);
            streamWriter.Write(this.documentsIndexedCount);

            // Each section begins with its Int32 entry count. The reader uses that count both to
            // size the new dictionary and to bound its loop.
            streamWriter.Write(this.termsDict.Count);
            foreach (KeyValuePair<Int32, String> localItemTerm in this.termsDict)
            {
                // The key comes first, then the text. BinaryWriter writes the text in UTF-8, its
                // default encoding, with a length prefix.
                streamWriter.Write(localItemTerm.Key);
                streamWriter.Write(localItemTerm.Value);
            }

            streamWriter.Write(this.termsWithinDocsDict.Count);
            foreach (KeyValuePair<Int32, DocOccurrencesAbstract> localItemDocOccurances in this.termsWithinDocsDict)
            {
                streamWriter.Write(localItemDocOccurances.Key);
                // The occurrence count is written before the type tag, and the reader expects it
                // in that order.
                streamWriter.Write(localItemDocOccurances.Value.ListOfOccurrences.Count);
                if (localItemDocOccurances.Value is DocOccurrencesSingleProfile)
                {
                    // Type tag 0 marks a single-profile occurrence list. The reader switches on
                    // this Int32 to decide which record layout follows.
                    Int32 singleProfIndicator = 0;
                    streamWriter.Write(singleProfIndicator);
                    DocOccurrencesSingleProfile localSingleDocOccur = (DocOccurrencesSingleProfile)localItemDocOccurances.Value;
                    // The reader takes each record as a UInt16 count, a UInt32 document id and
                    // nine Booleans, so each single-profile record fills 2 + 4 + 9 = 15 bytes.
                    foreach (SingleProfileOccurrence localSinglePorfItem in localSingleDocOccur.ListOfOccurrences)
                    {
                        // The flag order here defines the stream order. The reader passes the same
                        // values to the constructor in a different order; only this write order
                        // has to match its reads.
                        streamWriter.Write(localSinglePorfItem.CountOfOccurrences);
                        streamWriter.Write(localSinglePorfItem.DocId);
                        streamWriter.Write(localSinglePorfItem.IsBold);
                        streamWriter.Write(localSinglePorfItem.IsHighlighted);
                        streamWriter.Write(localSinglePorfItem.IsInBulletOrNumberedItem);
                        streamWriter.Write(localSinglePorfItem.IsInHeadingOrStandAlonePhrase);
                        streamWriter.Write(localSinglePorfItem.IsInHyperLink);
                        streamWriter.Write(localSinglePorfItem.IsInSubTitle);
                        streamWriter.Write(localSinglePorfItem.IsInTitle);
                        streamWriter.Write(localSinglePorfItem.IsItalic);
                        streamWriter.Write(localSinglePorfItem.IsSpecialColor);
                    }
                }
                else if (localItemDocOccurances.Value is DocOccurrencesMultiProfile)
                {
                    // Type tag 1 marks a multi-profile occurrence list: each record carries a
                    // position count and then that many UInt16 positions.
                    Int32 multiProfIndicator = 1;
                    streamWriter.Write(multiProfIndicator);

                    DocOccurrencesMultiProfile localMultiDocOccur = (DocOccurrencesMultiProfile)localItemDocOccurances.Value;
                    foreach (MultiProfileOccurrence localMultiPorfItem in localMultiDocOccur.ListOfOccurrences)
                    {
                        // A multi-profile record is a UInt32 id, nine Booleans, an Int32 position
                        // count and two bytes per position. Example: a record with three positions
                        // takes 4 + 9 + 4 + 6 = 23 bytes.
                        streamWriter.Write(localMultiPorfItem.DocId);
                        streamWriter.Write(localMultiPorfItem.IsBold);
                        streamWriter.Write(localMultiPorfItem.IsHighlighted);
                        streamWriter.Write(localMultiPorfItem.IsInBulletOrNumberedItem);
                        streamWriter.Write(localMultiPorfItem.IsInHeadingOrStandAlonePhrase);
                        streamWriter.Write(localMultiPorfItem.IsInHyperLink);
                        streamWriter.Write(localMultiPorfItem.IsInSubTitle);
                        streamWriter.Write(localMultiPorfItem.IsInTitle);
                        streamWriter.Write(localMultiPorfItem.IsItalic);
                        streamWriter.Write(localMultiPorfItem.IsSpecialColor);
                        streamWriter.Write(localMultiPorfItem.PositionsInDoc.Count);
                        foreach (UInt16 localPosInDocItem in localMultiPorfItem.PositionsInDoc)
                        {
                            streamWriter.Write(localPosInDocItem);
                        }
                    }
                }
            }


            // Trigram section. Each key is a UInt16 trigram hash followed by a counted list of
            // Int32 term hashes.
            streamWriter.Write(this.termAspectToTermsDict.Count);
            foreach (KeyValuePair<UInt16, List<Int32> > localItemTermAspList in this.termAspectToTermsDict)
            {
                // The key is written as a UInt16, two bytes, and read back with ReadUInt16. The
                // term hashes that follow take four bytes each.
                streamWriter.Write(localItemTermAspList.Key);
                streamWriter.Write(localItemTermAspList.Value.Count);
                foreach (Int32 localTermItem in localItemTermAspList.Value)
                {
                    streamWriter.Write(localTermItem);
                }
            }

            // Flush pushes all buffered bytes into the stream before the seek, so the flag rewrite
            // cannot land ahead of data still held in the writer's buffer.
            streamWriter.Flush();
            streamWriter.BaseStream.Position = 0;
            // BinaryWriter stores a Boolean as one byte, so this overwrites exactly the
            // placeholder byte and nothing after it. This needs a seekable stream.
            streamWriter.Write(true);
            // The stream is left open and positioned at offset 1, just after the flag, not at its
            // end. The writer is not disposed, so the caller keeps ownership of the stream.
            streamWriter.Flush();
        }

        //Terms Dict:  K = HashOfTerm, V = Term
        //Term Occurrences Dict: K = HashOfTerm, V = List of TermOccurrences(docId & position in doc) 
        //Term Aspect Dict: K = HashOfTermAspect, V = List Of Term Hashes that contain this Term Aspect

        public Boolean DeserializeFromStream(Stream stream)
        {
            // Loads every record; no document is filtered out.
            return DeserializeFromStream(stream, null);
        }

        /// <summary>
        /// Replaces termsDict, termsWithinDocsDict, termAspectToTermsDict and the header settings
        /// with the stream's contents. Only occurrence records are filtered by deletedItems; term
        /// texts and trigram lists load in full. A term whose documents were all deleted can
        /// therefore still be found by text or trigram but has no records. Batches, per-thread
        /// dictionaries and lowRelevanceTerms keep their current values.
        /// </summary>
        public Boolean DeserializeFromStream(Stream stream, HashSet<UInt32> deletedItems)
        {
            Boolean foundSomething = false;
            Boolean done = false;
            Boolean needsContentActivation = false;
            // The read always starts from offset 0, so the stream must be seekable and hold
            // exactly one serialized index from its start.
            stream.Position = 0;

            // BinaryReader decodes strings as UTF-8, matching the writer's default, so term texts
            // come back exactly as written.
            BinaryReader streamReader = new BinaryReader(stream);

            // The completion flag is read only to keep the reader aligned. Its value is not
            // checked, so a stream whose flag is still false loads the same way.
            Boolean dummy = streamReader.ReadBoolean();
            // The timestamp has to be consumed to reach the settings behind it. Nothing here
            // compares it with anything.
            String timeStamp = streamReader.ReadString();
            // From here on, the loaded ignoreProximity decides which record kind later adds and
            // merges expect. allowNoneButTop is restored as stored, not recomputed from the style
            // flags read next.
            this.ignoreProximity = streamReader.ReadBoolean();
            this.limitToTopNTerms = streamReader.ReadInt32();
            this.allowNoneButTop = streamReader.ReadBoolean();
            this.allowSubTitles = streamReader.ReadBoolean();
            this.allowHeadings = streamReader.ReadBoolean();
            this.allowHighlighted = streamReader.ReadBoolean();
            this.allowBold = streamReader.ReadBoolean();
            this.allowItalic = streamReader.ReadBoolean();
            this.documentsIndexedCount = streamReader.ReadInt32();

            // The stored count sizes the dictionary. A stream that repeats a hash makes Add throw
            // ArgumentException, which aborts the load after termsDict has already been replaced.
            Int32 localDictCount = streamReader.ReadInt32();
            this.termsDict = new Dictionary<Int32, String>(localDictCount);
            for (Int32 ind1 = 0; ind1 < localDictCount; ind1++)
            {
                Int32 localHashId = streamReader.ReadInt32();
                String localTerm = streamReader.ReadString();
                this.termsDict.Add(localHashId, localTerm);
            }

            localDictCount = streamReader.ReadInt32();
            // Each entry carries its own tag, so the record kind is read per term rather than
            // taken from the header.
            this.termsWithinDocsDict = new Dictionary<Int32, DocOccurrencesAbstract>(localDictCount);
            for (Int32 ind2 = 0; ind2 < localDictCount; ind2++)
            {
                Int32 localHashId = streamReader.ReadInt32();
                // Set as soon as one occurrence entry exists. Only then does a successful load
                // mark the index Ready.
                needsContentActivation = true;
                Int32 localOccurrCount = streamReader.ReadInt32();
                // Capacity is the stored count, but records for deleted documents are skipped
                // below, so the final list may be shorter.
                List<OccurrenceProfileAbstract> localOccurrList = new List<OccurrenceProfileAbstract>(localOccurrCount);

                Int32 profileIndicator = streamReader.ReadInt32();
                if (profileIndicator == 0)
                {
                    DocOccurrencesSingleProfile localDocOccur = new DocOccurrencesSingleProfile();
                    for (Int32 ind3 = 0; ind3 < localOccurrCount; ind3++)
                    {
                        // Fields are read in the writer's order: count and id, then bold,
                        // highlighted, bullet, heading, hyperlink, subtitle, title, italic and
                        // special colour.
                        UInt16 localcountOfOccurrences = streamReader.ReadUInt16();
                        UInt32 localDocId = streamReader.ReadUInt32();
                        Boolean localIsBold = streamReader.ReadBoolean();
                        Boolean localIsHighlighted = streamReader.ReadBoolean();
                        Boolean localIsInBulletOrNumberedItem = streamReader.ReadBoolean();
                        Boolean localIsInHeadingOrStandAlonePhrase = streamReader.ReadBoolean();
                        Boolean localIsInHyperLink = streamReader.ReadBoolean();
                        Boolean localIsInSubTitle = streamReader.ReadBoolean();
                        Boolean localIsInTitle = streamReader.ReadBoolean();
                        Boolean localIsInItalic = streamReader.ReadBoolean();
                        Boolean localIsInSpecialColor = streamReader.ReadBoolean();
                        // The constructor positions are title, subtitle, heading, bullet,
                        // highlighted, bold, italic, special colour and hyperlink. This is the
                        // same order AddTermToIndex uses, so each read flag lands on its own
                        // property.
                        SingleProfileOccurrence localNewSingleProf = new SingleProfileOccurrence(localDocId, localcountOfOccurrences, localIsInTitle, localIsInSubTitle, localIsInHeadingOrStandAlonePhrase,
                            localIsInBulletOrNumberedItem, localIsHighlighted, localIsBold, localIsInItalic, localIsInSpecialColor, localIsInHyperLink);

                        // Every record is still read in full even when it is dropped. Skipping the
                        // reads would misalign every later field. A null or empty deletedItems
                        // keeps all records.
                        if (deletedItems == null || deletedItems.Count == 0 || (deletedItems != null && deletedItems.Count > 0 && !deletedItems.Contains(localDocId)))
                        {
                            localOccurrList.Add(localNewSingleProf);
                        }
                    }
                    localDocOccur.ListOfOccurrences = localOccurrList;
                    this.termsWithinDocsDict.Add(localHashId, localDocOccur);
                }
                else if (profileIndicator == 1)
                {
                    DocOccurrencesMultiProfile localMultiOccur = new DocOccurrencesMultiProfile();
                    for (Int32 ind4 = 0; ind4 < localOccurrCount; ind4++)
                    {
                        UInt32 localDocId = streamReader.ReadUInt32();
                        Boolean localIsBold = streamReader.ReadBoolean();
                        Boolean localIsHighlighted = streamReader.ReadBoolean();
                        Boolean localIsInBulletOrNumberedItem = streamReader.ReadBoolean();
                        Boolean localIsInHeadingOrStandAlonePhrase = streamReader.ReadBoolean();
                        Boolean localIsInHyperLink = streamReader.ReadBoolean();
                        Boolean localIsInSubTitle = streamReader.ReadBoolean();
                        Boolean localIsInTitle = streamReader.ReadBoolean();
                        Boolean localIsInItalic = streamReader.ReadBoolean();
                        Boolean localIsInSpecialColor = streamReader.ReadBoolean();
                        Int32 localPostInDocCount = streamReader.ReadInt32();
                        // Sized exactly to the stored count, so loaded position lists need no
                        // trimming.
                        List<UInt16> localPostInDocCountList = new List<UInt16>(localPostInDocCount);
                        for (Int32 ind5 = 0; ind5 < localPostInDocCount; ind5++)
                        {
                            localPostInDocCountList.Add(streamReader.ReadUInt16());
                        }

                        MultiProfileOccurrence localNewMultiProf = new MultiProfileOccurrence(localDocId, localIsInTitle, localIsInSubTitle, localIsInHeadingOrStandAlonePhrase,
                            localIsInBulletOrNumberedItem, localIsHighlighted, localIsBold, localIsInItalic, localIsInSpecialColor, localIsInHyperLink);
                        // Positions are attached after construction, the same way AddTermToIndex
                        // builds a multi-profile record.
                        localNewMultiProf.PositionsInDoc = localPostInDocCountList;

                        // The same filter as the single-profile branch. A term whose records were
                        // all deleted stays in the dictionary with an empty list.
                        if (deletedItems == null || deletedItems.Count == 0 || (deletedItems != null && deletedItems.Count > 0 && !deletedItems.Contains(localDocId)))
                        {
                            localOccurrList.Add(localNewMultiProf);
                        }
                    }
                    localMultiOccur.ListOfOccurrences = localOccurrList;
                    this.termsWithinDocsDict.Add(localHashId, localMultiOccur);
                }
            }

            localDictCount = streamReader.ReadInt32();
            // Trigram lists are read in their saved order. A stream written after FinalizeIndex
            // therefore loads them already sorted and free of repeats.
            this.termAspectToTermsDict = new Dictionary<UInt16, List<Int32>>(localDictCount);
            for (Int32 ind6 = 0; ind6 < localDictCount; ind6++)
            {
                UInt16 localHashId = streamReader.ReadUInt16();
                Int32 localTermHashCount = streamReader.ReadInt32();
                List<Int32> localTermHashList = new List<Int32>(localTermHashCount);
                for (Int32 ind7 = 0; ind7 < localTermHashCount; ind7++)
                {
                    localTermHashList.Add(streamReader.ReadInt32());
                }
                this.termAspectToTermsDict.Add(localHashId, localTermHashList);
            }

            // Closing the BinaryReader also closes the underlying stream, so callers cannot reuse
            // it afterwards.
            streamReader.Close();
            foundSomething = true;
            // This is always true once the end is reached. Malformed input surfaces as an
            // exception from the reader rather than as a false return.
            bool success = done || foundSomething;

            if (success)
            {
                if (needsContentActivation)
                {
                    // An index loaded with no occurrence entries keeps whatever status it had
                    // before the load.
                    this.indexStatusType = IndexStatusTypes.Ready;
                }
            }

            return success;
        }

        //Full Test
        public ICollection<FuzzyContentSearchScoredDoc> SearchFullTextIndex(String searchText, Int32 numThreads, Byte proximityDistanceThreshold, Boolean findVariations, Boolean detectProximity,
            UInt16 maxCombinationDepth, Int32 comparesAllowedPerQueryLimit, Int32 getTopNResults, Boolean doSynonymRelevanceCheck)
        {
            // Null or empty text returns null at once and leaves lastQueryTime untouched, because
            // only the token overload records the query time.
            if (!String.IsNullOrEmpty(searchText))
            {
                ICollection <String> tokens = SearchTextNormalizeAndSplitIntoTokens(searchText);

                // Free-text queries always strip frequent words and never force the single-token
                // proximity flag; the token overload lets callers choose both.
                return SearchFullTextIndex(tokens, numThreads, proximityDistanceThreshold, findVariations, detectProximity, maxCombinationDepth, comparesAllowedPerQueryLimit, getTopNResults, true, false, doSynonymRelevanceCheck);
            }
            return null;
        }

        /// <summary>
        /// Tokenizer for query text. It differs from the indexing tokenizer: the delimiter set is
        /// smaller and the output is uppercased.
        /// </summary>
        public ICollection<String> SearchTextNormalizeAndSplitIntoTokens(String searchText)
        {
            List<String> tokens = null;
            String term = String.Empty;
            if (!String.IsNullOrEmpty(searchText))
            {
                tokens = new List<String>(3);
                searchText = searchText.ToUpperInvariant();
                // Quotes, brackets and slashes are not delimiters here. "(CAT)" therefore stays
                // one token with its brackets and is looked up under that exact text.
                String termDilimiters = " ,.-;@";

                StringBuilder localBuilder = new StringBuilder(10);
                String piece = String.Empty;
                for (Int32 ind = 0; ind < searchText.Length; ind++)
                {
                    // Each one-character substring is checked against the delimiter string with
                    // Contains, which for a single character amounts to a membership test.
                    piece = searchText.Substring(ind, 1);
                    // A delimiter only ends a token when at least two characters are buffered; after
                    // a lone character it is kept inside the token, and with nothing buffered it is
                    // dropped. Example: "A B,CAT" yields "A B" and "CAT", because the space after
                    // the lone "A" is appended.
                    if (termDilimiters.Contains(piece) && localBuilder.Length != 1)
                    {
                        {
                            term = localBuilder.ToString();
                            if (!String.IsNullOrEmpty(term))
                            {
                                tokens.Add(term);
                                // A new builder starts only after a token is stored. Example: in
                                // "CAT,,DOG" the first comma stores CAT, and the second comma
                                // meets an empty buffer of length 0 and stores nothing.
                                localBuilder = new StringBuilder(10);
                            }
                        }
                    }
                    else
                    {
                        localBuilder.Append(piece);
                    }
                }
                // Flushes the final token, which may end with a delimiter when it was too short to
                // split on.
                term = localBuilder.ToString();
                if (!String.IsNullOrEmpty(term))
                {
                    tokens.Add(term);
                }
            }
            // Returns null for null or empty input, never an empty list.
            return tokens;
        }

        /// <summary>
        /// Turns tokens into SearchTerm objects carrying hash and frequency, optionally drops
        /// frequent words, and passes the rest with the settings to ClusterBuilder. An empty
        /// searchTerms list is still passed through.
        /// </summary>
        public ICollection<FuzzyContentSearchScoredDoc> SearchFullTextIndex(ICollection<String> tokens, Int32 numThreads, Byte proximityDistanceThreshold, Boolean findVariations, Boolean detectProximity,
            UInt16 maxCombinationDepth, Int32 comparesAllowedPerQueryLimit, Int32 getTopNResults, Boolean removeIgnoreTokensFromSearch, Boolean setProximityOneForSingleTokenSearch, Boolean doSynonymRelevanceCheck)
        {
            // Stays null when tokens is null, so callers get null rather than an empty collection.
            List<FuzzyContentSearchScoredDoc> results = null;

            // Recorded before any check, so even a query that yields no usable terms resets the
            // idle timer read by KeepIndexesAlive.
            this.lastQueryTime = DateTime.Now;

            // Any value below 1 falls back to the thread count set in InitializeIndex.
            if (numThreads < 1)
            {
                numThreads = this.searchProcessThreadCount;
            }

            if (tokens != null)
            {
                List<SearchTerm> searchTerms = new List<SearchTerm>(tokens.Count);
                SearchTerm localSearchTerm = null;
                foreach (String token in tokens)
                {
                    // Ignores tokens that are exactly one of the SearchIgnoreChars substrings, for
                    // example "." or "-". String.Contains checks for substrings, so a
                    // two-character token such as "()" is also ignored.
                    if (!String.IsNullOrEmpty(token) && token != " " && !IndexerFullTextFuzzy.SearchIgnoreChars.Contains(token))
                    {
                        // The token is uppercased again because this overload may receive tokens
                        // that did not pass through SearchTextNormalizeAndSplitIntoTokens. The
                        // other constructor arguments are fixed values.
                        localSearchTerm = new SearchTerm(0, token.ToUpperInvariant(), 0, 4);
                        // Hash and document frequency are filled before the frequent-word test,
                        // which reads the hash just computed.
                        FillSearchTermHashAndFrequency(localSearchTerm);
                        // Very common language words are removed only when the caller asks for it,
                        // using the same hash that indexing uses.
                        if (!removeIgnoreTokensFromSearch || (removeIgnoreTokensFromSearch && !mostFrequentTermsToIgnore.Contains(localSearchTerm.TermHash)))
                        {
                            searchTerms.Add(localSearchTerm);
                        }
                    }
                }

                // A settings object is built fresh for each query from the caller's compare limit
                // and two fixed values.
                FullTextSearchSettings localFullTextSearchSettings = new FullTextSearchSettings(comparesAllowedPerQueryLimit, .33, .4);

                // numThreads is narrowed to Byte, so values above 255 wrap around.
                results = ClusterBuilder.GetDocumentClusterBasedOnSearchTerms(
                    this,
                    searchTerms,
                    localFullTextSearchSettings,
                    (Byte)numThreads,
                    proximityDistanceThreshold,
                    findVariations,
                    detectProximity,
                    maxCombinationDepth,
                    getTopNResults,
                    setProximityOneForSingleTokenSearch);

                // Results may be null from the cluster builder, and the check is passed through
                // regardless.
                if (doSynonymRelevanceCheck)
                {
                    CheckSynonymRelevance(results, searchTerms);
                }
            }
            return results;
        }

        private void CheckSynonymRelevance(ICollection<FuzzyContentSearchScoredDoc> results, List<SearchTerm> searchTerms)
        {
            return;
        }

        /// <summary>
        /// Search terms must be uppercased before this call so that their hash matches the one
        /// stored at index time.
        /// </summary>
        public void FillSearchTermHashAndFrequency(SearchTerm searchTerm)
        {
            // Passing String.Empty as the second argument matches every indexing call, so
            // identical uppercase text always maps to the same hash on both sides.
            searchTerm.TermHash = ValueHasherGeneric.GetHashAsIntUnicode(searchTerm.Term, String.Empty);
            searchTerm.Frequency = GetTermFrequency(searchTerm.TermHash);
        }

        public Double GetTermFrequency(Int32 termHash)
        {
            Double frequency = 0;
            DocOccurrencesAbstract localDocOccurrAbstract = null;
            // An unknown hash leaves frequency at 0. A term whose records were all dropped on load
            // also gives 0, because its list is empty.
            if (this.termsWithinDocsDict.TryGetValue(termHash, out localDocOccurrAbstract))
            {
                // This is the share of indexed documents that contain the term. Example: 25
                // documents out of 100 gives 0.25. With documentsIndexedCount at 0, floating-point
                // division yields Infinity instead of throwing.
                frequency = (Double)localDocOccurrAbstract.ListOfOccurrences.Count / (Double)this.documentsIndexedCount;
            }
            return frequency;
        }

        /// <summary>
        /// Leaves OccurrAcrossDocsCount unchanged when the term is not indexed.
        /// </summary>
        internal void FillTermClusterItemOccurAcrossDocsCount(TermClusterItem clusterItem)
        {
            DocOccurrencesAbstract localDocOccurrAbstract = null;
            if (this.termsWithinDocsDict.TryGetValue(clusterItem.TermHash, out localDocOccurrAbstract))
            {
                // Counts records, one per document as AddTermToIndex builds them, not the total
                // number of occurrences inside those documents.
                clusterItem.OccurrAcrossDocsCount = localDocOccurrAbstract.ListOfOccurrences.Count;
            }
        }

        /// <summary>
        /// The same hash as indexing and search, computed after uppercasing so that callers can
        /// pass any case.
        /// </summary>
        public Int32 GetHashCodeForTerm(String term)
        {
            // ParseTermRelevanceFromLine hashes through here, which is why imported CSV terms
            // match indexed terms in any letter case.
            term = term.ToUpperInvariant();
            return (ValueHasherGeneric.GetHashAsIntUnicode(term, String.Empty));
        }

        /// <summary>
        /// Trigram keys are exactly three characters, matching what AddTermAspectsToIndex builds.
        /// The hash is only 16 bits, so distinct trigrams can share a key.
        /// </summary>
        public UInt16 GetHashCodeForTermAspect(String aspect)
        {
            // The length check runs on the caller's string, before uppercasing.
            if (aspect.Length != 3)
            {
                throw new ArgumentOutOfRangeException("aspect length must be 3");
            }
            aspect = aspect.ToUpperInvariant();
            // Uses the same hasher as AddTermAspectsToIndex, so a slice built there and the same
            // three characters passed here give the same key.
            return (ValueHasherGeneric.GetHashAsUShortEnglish(aspect));
        }

        public Boolean GetTermContainsCommonSuffixEnglish(String term)
        {
            // Returns false when commonSuffixes is empty. The test is ordinal and case-sensitive.
            // Example: with the suffix "ING", both "RUNNING" and "KINGDOM" return true, while
            // "running" does not.
            foreach (String suffix in commonSuffixes)
            {
                // This is a substring test, not an ending test. A suffix found anywhere in the
                // term counts as a match.
                if (term.Contains(suffix))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Writes numRecords lines of numWordsPerRecord space-separated terms picked at random,
        /// with repeats, from the known terms.
        /// </summary>
        public void ExportRandomizedWordSearchTestSet(Int32 numRecords, Int32 numWordsPerRecord, UInt32 startRecId, MemoryStream ms)
        {
            if (ms == null)
            {
                throw new ArgumentNullException("ms");
            }

            // The writer is neither closed nor disposed, so ms stays open for the caller. Only the
            // flushes below push the data through.
            StreamWriter writer1 = new StreamWriter(ms, System.Text.Encoding.UTF8, 32768);

            // startRecId is raised to at least 1 but otherwise has no effect on the output.
            if (startRecId < 1)
            {
                startRecId = 1;
            }

            // Terms are copied into a list so that a random index can pick one directly. The count
            // is fixed here, before any record is built.
            int numOfPossibleItems = termsDict.Count;
            // Created without a seed, so two exports of the same index normally differ.
            Random ran = new Random();
            String word = null;
            List<string> allWords = new List<string>(termsDict.Count);
            foreach (string term in termsDict.Values)
            {
                allWords.Add(term);
            }
            

            StringBuilder localStringB = new StringBuilder(1000);
            {
                // Example: numRecords 2 and numWordsPerRecord 3 write two lines of three words
                // each, such as "CAT DOG CAT". A numRecords of 0 or less writes nothing, but the
                // flushes still run.
                for (int ind = 0; ind < numRecords; ind++)
                {
                    localStringB = new StringBuilder(1000);
                    for (int ind2 = 0; ind2 < numWordsPerRecord; ind2++)
                    {


                        // With an empty termsDict, Next(0) returns 0 and indexing the empty list
                        // throws. Records can only be produced once terms exist.
                        word = allWords[ran.Next(numOfPossibleItems)];

                        if (ind2 > 0)
                        {
                            localStringB.Append(" ");
                        }
                        localStringB.Append(word);
                    }
                    // WriteLine ends each record with Environment.NewLine.
                    writer1.WriteLine(localStringB.ToString());
                }

                writer1.Flush();
                ms.Flush();
            }
        }

            /// <summary>
            /// Writes one CSV row per known term: term, hash, the share of documents containing it,
            /// and its share of all counted occurrences.
            /// </summary>
            public void ExportTermFrequenciesToCommaDelimFile(MemoryStream ms, Boolean writeHeaderRow)
        {
            // A null stream makes the method do nothing, without the ArgumentNullException that
            // the other import and export throw.
            if (ms != null)
            {
                String header = null;
                String term = null;
                Int32 hash = 0;
                Double freqAcrossDocs = 0;
                Double freqInDocs = 0;
                // Per-term totals are computed for all terms first, because the FreqInDocs
                // denominator is the sum over every term and is known only after this full pass.
                Dictionary<Int32, KeyValuePair<Int64, Int64>> localComputed = new Dictionary<Int32, KeyValuePair<Int64, Int64>>(termsDict.Count);

                if (writeHeaderRow)
                {
                    header = "Term,Hash,FreqAcrossDocs,FreqInDocs";
                }

                Int64 totInDocsCount = 0;
                Int64 localCountInDocs = 0;
                foreach (KeyValuePair<Int32, DocOccurrencesAbstract> locPosItem in termsWithinDocsDict)
                {
                    localCountInDocs = 0;
                    // Occurrences are counted per profile type: single profiles carry a count, and
                    // multi profiles carry one position per occurrence.
                    foreach (OccurrenceProfileAbstract localPosItem in locPosItem.Value.ListOfOccurrences)
                    {
                        if (localPosItem.GetType() == typeof(SingleProfileOccurrence))
                        {
                            localCountInDocs = localCountInDocs + ((SingleProfileOccurrence)localPosItem).CountOfOccurrences;
                        }
                        else if (localPosItem.GetType() == typeof(MultiProfileOccurrence))
                        {
                            localCountInDocs = localCountInDocs + ((MultiProfileOccurrence)localPosItem).PositionsInDoc.Count;
                        }
                    }

                    // Key = number of documents that contain the term, Value = total occurrences
                    // across those documents.
                    localComputed.Add(locPosItem.Key, new KeyValuePair<Int64, long>(locPosItem.Value.ListOfOccurrences.Count, localCountInDocs));
                    totInDocsCount = totInDocsCount + localCountInDocs;
                }


                // The writer is neither closed nor disposed, so ms stays open. Only the flushes at
                // the end push the rows through.
                StreamWriter writer1 = new StreamWriter(ms);
                {
                    if (!String.IsNullOrEmpty(header))
                    {
                        writer1.WriteLine(header);
                    }

                    KeyValuePair<Int64, Int64> pair;
                    // Rows follow termsDict's enumeration order. A term that has text but no
                    // occurrence entry gets no row.
                    foreach (KeyValuePair<Int32, String> item in termsDict)
                    {
                        term = item.Value;
                        hash = item.Key;
                        if (localComputed.TryGetValue(hash, out pair))
                        {
                            // Example: a term in 10 of 200 documents gives FreqAcrossDocs 0.05. If
                            // it occurs 40 times out of 8000 counted occurrences, FreqInDocs is
                            // 0.005.
                            freqAcrossDocs = (Double)pair.Key / (Double)this.documentsIndexedCount;
                            // If every list is empty, the total is 0, and 0 divided by 0 puts NaN
                            // in the row instead of throwing an exception.
                            freqInDocs = (Double)pair.Value / (Double)totInDocsCount;
                            // Values are formatted with the current culture. Under a culture that
                            // uses a decimal comma, this adds extra commas to the row.
                            writer1.WriteLine(term + "," + hash.ToString() + "," + freqAcrossDocs.ToString() + "," + freqInDocs.ToString());
                        }
                    }

                    writer1.Flush();
                    ms.Flush();
                }
            }
        }

        /// <summary>
        /// Replaces any previous low-relevance map completely. The stream is closed at the end,
        /// even though the caller owns it.
        /// </summary>
        public void ImportLowRelevanceTermsFromCSVFile(MemoryStream ms, Boolean hasHeaderRow)
        {
            if (ms == null)
            {
                throw new ArgumentNullException("ms");
            }

            // The map is replaced before reading, so an exception partway through the file leaves
            // only the entries parsed up to that point.
            this.lowRelevanceTerms = new Dictionary<Int32, Double>(100);

            // StreamReader starts at the stream's current position, uses UTF-8 by default and
            // detects a byte order mark.
            StreamReader reader = new StreamReader(ms);
            String line = null;
            Int32 cntr = 0;
            while(!reader.EndOfStream)
            {
                line = reader.ReadLine();
                // Skips only the first line when a header is declared.
                if (!hasHeaderRow || (hasHeaderRow && cntr > 0))
                {
                    TermRelevanceEntry localTermRelEntry = ParseTermRelevanceFromLine(line);
                    if (localTermRelEntry != null)
                    {
                        // Dictionary.Add throws if two lines hash to the same term, for example
                        // "cat" and "CAT".
                        this.lowRelevanceTerms.Add(localTermRelEntry.TermHash, localTermRelEntry.Relevance);
                    }
                }
                // The counter advances for every line read, including skipped and malformed ones,
                // so only the very first line is treated as the header.
                cntr++;
            }
            ms.Close();
        }

        private TermRelevanceEntry ParseTermRelevanceFromLine(String line)
        {
            TermRelevanceEntry trEntry = null;
            // Only lines with exactly two non-empty comma-separated fields are used. Any other
            // line is ignored and yields null.
            String[] pieces = line.Split(new Char[] { ',' });
            if (pieces.Length == 2 && !String.IsNullOrEmpty(pieces[0]) && !String.IsNullOrEmpty(pieces[1]))
            {
                // The field is uppercased by GetHashCodeForTerm but not trimmed. " cat,0.5"
                // therefore hashes " CAT" with its leading space, while "cat,0.5" maps the hash of
                // "CAT" to 0.5.
                Int32 termHash = GetHashCodeForTerm(pieces[0]);
                // Parsed with the current culture. Text that does not parse throws and aborts the
                // whole import.
                Double relevanceLevel = Double.Parse(pieces[1]);
                trEntry = new TermRelevanceEntry(termHash, relevanceLevel);
            }
            return trEntry;
        }

        /// <summary>
        /// Returns false when the batch is already receiving or processing. Only EmptyReady and
        /// Ready can move to ReceivingBatches.
        /// </summary>
        public Boolean StartBatchAddOnThread(Int32 threadIndex, Int32 initialBatchSize)
        {
            // The pause runs before argument validation, so even a call with a bad index waits out
            // a pause before it throws.
            if (this.ScanProcessSynchronizer != null && this.ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.WaitSecondsAndThrowInterrupt)
            {
                IndexStatusTypes savedIndexStatus = this.indexStatusType;
                this.indexStatusType = IndexStatusTypes.Ready;
                WaitForProcessingToContinue();
                this.indexStatusType = savedIndexStatus;
            }

            // Accepts 0 through 320 inclusive. A valid index must also exist in threadBatches once
            // the block below has run.
            if (threadIndex < 0 || threadIndex > MaxNumLogicalProcessors)
            {
                throw new ArgumentOutOfRangeException("threadIndex");
            }

            if (initialBatchSize < 1)
            {
                throw new ArgumentOutOfRangeException("initialBatchSize");
            }

            // Appends only one batch, so threadIndex must not exceed the current count. Otherwise
            // the new batch lands at a lower slot and the indexing below throws.
            if (threadIndex >= this.threadBatches.Count)
            {
                this.threadBatches.Add(new ThreadBatch(initialBatchSize));
            }
            else if (this.threadBatches[threadIndex] == null)
            {
                this.threadBatches[threadIndex] = new ThreadBatch(initialBatchSize);
            }

            // A batch already receiving or busy makes this return false below, and it is left
            // exactly as it was, queued items included.
            if (this.threadBatches[threadIndex].BatchStatus == ThreadBatchStatusTypes.EmptyReady ||
                this.threadBatches[threadIndex].BatchStatus == ThreadBatchStatusTypes.Ready)
            {
                this.threadBatches[threadIndex].BatchStatus = ThreadBatchStatusTypes.ReceivingBatches;
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Processes the queued items synchronously on the calling thread. Returns false unless the
        /// batch was in ReceivingBatches.
        /// </summary>
        public Boolean EndBatchAddOnThread(Int32 threadIndex, Int32 getTopNTermsOverride)
        {
            // Unlike StartBatchAddOnThread, this never creates a batch; an index past the end of
            // threadBatches throws.
            if (threadIndex < 0 || threadIndex > MaxNumLogicalProcessors)
            {
                throw new ArgumentOutOfRangeException("threadIndex");
            }

            if (threadIndex >= this.threadBatches.Count)
            {
                throw new ArgumentOutOfRangeException("threadIndex");
            }

            if (this.threadBatches[threadIndex] == null)
            {
                throw new Exception("The specified thread batch is null!");
            }

            if (this.threadBatches[threadIndex].BatchStatus == ThreadBatchStatusTypes.ReceivingBatches)
            {
                if (this.ScanProcessSynchronizer != null && this.ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.WaitSecondsAndThrowInterrupt)
                {
                    IndexStatusTypes savedIndexStatus = this.indexStatusType;
                    this.indexStatusType = IndexStatusTypes.Ready;
                    WaitForProcessingToContinue();
                    this.indexStatusType = savedIndexStatus;
                }
                // Marked busy before processing, so a concurrent StartBatchAddOnThread on the same
                // index returns false.
                this.threadBatches[threadIndex].BatchStatus = ThreadBatchStatusTypes.BusyProcessing;
                // When this returns, the batch is back to EmptyReady and its terms are already in
                // the main dictionaries. Their lists stay unsorted until FinalizeIndex.
                ProcessBatchOnThread(threadIndex, getTopNTermsOverride);
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only queues items; nothing is tokenized until EndBatchAddOnThread. This method does not
        /// look at the batch status itself.
        /// </summary>
        public void AddBatchItems(ICollection<IndexItem> itemsToIndex, Int32 threadIndex)
        {
            if (itemsToIndex == null)
            {
                throw new ArgumentNullException("itemsToIndex");
            }

            if (threadIndex < 0 || threadIndex > MaxNumLogicalProcessors)
            {
                throw new ArgumentOutOfRangeException("threadIndex");
            }

            if (this.ScanProcessSynchronizer != null && this.ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.WaitSecondsAndThrowInterrupt)
            {
                IndexStatusTypes savedIndexStatus = this.indexStatusType;
                this.indexStatusType = IndexStatusTypes.Ready;
                WaitForProcessingToContinue();
                this.indexStatusType = savedIndexStatus;
            }

            // Throws ArgumentOutOfRangeException if no batch exists yet for threadIndex.
            // StartBatchAddOnThread creates it.
            this.threadBatches[threadIndex].AddItemsToBatch(itemsToIndex);
        }

        /// <summary>
        /// Writes straight into the main dictionaries through thread slot 0 and sorts occurrence
        /// lists on every insert, so it should not run alongside batch processing.
        /// </summary>
        public void AddItemToIndex(IndexItem itemToIndex, Int32 getTopNTermsOverride)
        {
            // An exception during processing leaves the status at BusyProcessing. An item without
            // text still ends with Ready.
            this.indexStatusType = IndexStatusTypes.BusyProcessing;

            // The arguments select slot 0, no multithreading, no update and immediate sorting.
            // AddTermToIndex therefore writes straight into the main dictionaries and keeps each
            // occurrence list it touches in order.
            ProcessItemToIndex(itemToIndex, 0, false, false, getTopNTermsOverride, true);

            this.indexStatusType = IndexStatusTypes.Ready;
        }

        public void UpdateContentForIndexedDocuments(ICollection<IndexItem> updateItems, ProgressOfProcess progress, Int32 getTopNTermsOverride)
        {
            // Requires updateItems to be a List<IndexItem>; any other collection gives null here
            // and a NullReferenceException on the sort.
            List<IndexItem> updateItemsAsList = updateItems as List<IndexItem>;

            updateItemsAsList.Sort(new IndexItemComparerDesc()); //Sort is critical here, to ensure the items wont have to access the disk ver binary serialization file more than once.;

            // Adds one progress step per item and completes each as its item finishes. A null
            // progress throws before any item is processed.
            progress.AddSteps(updateItemsAsList.Count);

            foreach (IndexItem item in updateItemsAsList)
            {
                // In update mode, occurrences go to a temporary per-document dictionary and are
                // merged afterwards, and documentsIndexedCount is not incremented.
                ProcessItemToIndex(item, 0, false, true, getTopNTermsOverride, false);
                progress.AddStepsComplete(1);
            }

            // SortAllLists also runs the order check, so an update ends with every occurrence list
            // verified. The index status is not changed by an update.
            SortAllLists();
            // Empties the caller's collection once all items have been applied.
            updateItems.Clear();
        }

        /// <summary>
        /// allowNoneButTop ends up true only when every style allowance is false. The order of the
        /// checks has no effect on the result.
        /// </summary>
        public void ToggleAllowNoneButTop()
        {
            // Example: with all five allowances false the result is true; turning on only
            // AllowItalic gives false.
            this.allowNoneButTop = true;
            if (this.allowSubTitles)
            {
                this.allowNoneButTop = false;
            }
            else if (this.allowHeadings)
            {
                this.allowNoneButTop = false;
            }
            else if (this.allowHighlighted)
            {
                this.allowNoneButTop = false;
            }
            else if (this.allowBold)
            {
                this.allowNoneButTop = false;
            }
            else if (this.allowItalic)
            {
                this.allowNoneButTop = false;
            }
        }
        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Stored as hashes of the words exactly as langRef returns them. Indexed terms are
        /// uppercased first, so these words only match if langRef supplies them in the same case.
        /// </summary>
        private void LoadMostFrequentTerms()
        {
            // GetMostFrequentWords must return a collection, because the foreach below throws on
            // null.
            this.mostFrequentTermsToIgnore = new HashSet<Int32>();
            ICollection<String> allFreqTerms = this.langRef.GetMostFrequentWords();
            foreach (String freqTerm in allFreqTerms)
            {
                // Hashed with the same call as indexed terms, so a listed word is skipped only
                // when its text matches the indexed text exactly, case included.
                this.mostFrequentTermsToIgnore.Add(ValueHasherGeneric.GetHashAsIntUnicode(freqTerm, String.Empty));
            }
        }

        /// <summary>
        /// Two-letter pairs used by IsAllowedTerm to reject unlikely terms. Entries must be
        /// uppercase, because terms are uppercased before the check.
        /// </summary>
        private void LoadIrregularCharCombos()
        {
            // Built from scratch on each InitializeIndex, so a reset does not carry over earlier
            // entries. HashSet.Add ignores any pair that is listed twice.
            this.irregularCharCombos = new HashSet<String>();
            this.irregularCharCombos.Add("BC");
            this.irregularCharCombos.Add("BD");
            this.irregularCharCombos.Add("BF");
            this.irregularCharCombos.Add("BG");
            this.irregularCharCombos.Add("BH");
            this.irregularCharCombos.Add("BJ");
            this.irregularCharCombos.Add("BK");
            this.irregularCharCombos.Add("BP");
            this.irregularCharCombos.Add("BQ");
            this.irregularCharCombos.Add("BT");
            this.irregularCharCombos.Add("BV");
            this.irregularCharCombos.Add("BX");
            this.irregularCharCombos.Add("BZ");
            this.irregularCharCombos.Add("CB");
            this.irregularCharCombos.Add("CF");
            this.irregularCharCombos.Add("CJ");
            this.irregularCharCombos.Add("CM");
            this.irregularCharCombos.Add("CN");
            this.irregularCharCombos.Add("CP");
            this.irregularCharCombos.Add("CQ");
            this.irregularCharCombos.Add("CV");
            this.irregularCharCombos.Add("CW");
            this.irregularCharCombos.Add("CX");
            this.irregularCharCombos.Add("XY");
            this.irregularCharCombos.Add("CZ");
            this.irregularCharCombos.Add("DF");
            this.irregularCharCombos.Add("DK");
            this.irregularCharCombos.Add("DM");
            this.irregularCharCombos.Add("DN");
            this.irregularCharCombos.Add("DP");
            this.irregularCharCombos.Add("DQ");
            this.irregularCharCombos.Add("DT");
            this.irregularCharCombos.Add("DV");
            this.irregularCharCombos.Add("DW");
            this.irregularCharCombos.Add("DZ");
            this.irregularCharCombos.Add("FC");
            this.irregularCharCombos.Add("FD");
            this.irregularCharCombos.Add("FG");
            this.irregularCharCombos.Add("FH");
            this.irregularCharCombos.Add("FJ");
            this.irregularCharCombos.Add("FK");
            this.irregularCharCombos.Add("FM");
            this.irregularCharCombos.Add("FN");
            this.irregularCharCombos.Add("FP");
            this.irregularCharCombos.Add("FQ");
            this.irregularCharCombos.Add("FS");
            this.irregularCharCombos.Add("FV");
            this.irregularCharCombos.Add("FW");
            this.irregularCharCombos.Add("FZ");
            this.irregularCharCombos.Add("GG");
            this.irregularCharCombos.Add("GB");
            this.irregularCharCombos.Add("GC");
            this.irregularCharCombos.Add("GD");
            this.irregularCharCombos.Add("GF");
            this.irregularCharCombos.Add("GJ");
            this.irregularCharCombos.Add("GK");
            this.irregularCharCombos.Add("GM");
            this.irregularCharCombos.Add("GP");
            this.irregularCharCombos.Add("GQ");
            this.irregularCharCombos.Add("GS");
            this.irregularCharCombos.Add("GT");
            this.irregularCharCombos.Add("GV");
            this.irregularCharCombos.Add("GW");
            this.irregularCharCombos.Add("GX");
            this.irregularCharCombos.Add("GZ");
            this.irregularCharCombos.Add("HH");
            this.irregularCharCombos.Add("HB");
            this.irregularCharCombos.Add("HD");
            this.irregularCharCombos.Add("HF");
            this.irregularCharCombos.Add("HJ");
            this.irregularCharCombos.Add("HK");
            this.irregularCharCombos.Add("HL");
            this.irregularCharCombos.Add("HM");
            this.irregularCharCombos.Add("HN");
            this.irregularCharCombos.Add("HP");
            this.irregularCharCombos.Add("HV");
            this.irregularCharCombos.Add("HW");
            this.irregularCharCombos.Add("HX");
            this.irregularCharCombos.Add("HY");
            this.irregularCharCombos.Add("HZ");
            this.irregularCharCombos.Add("JJ");
            this.irregularCharCombos.Add("JC");
            this.irregularCharCombos.Add("JF");
            this.irregularCharCombos.Add("JG");
            this.irregularCharCombos.Add("JH");
            this.irregularCharCombos.Add("JK");
            this.irregularCharCombos.Add("JL");
            this.irregularCharCombos.Add("JM");
            this.irregularCharCombos.Add("JN");
            this.irregularCharCombos.Add("JP");
            this.irregularCharCombos.Add("JQ");
            this.irregularCharCombos.Add("JS");
            this.irregularCharCombos.Add("JT");
            this.irregularCharCombos.Add("JV");
            this.irregularCharCombos.Add("JW");
            this.irregularCharCombos.Add("JX");
            this.irregularCharCombos.Add("JY");
            this.irregularCharCombos.Add("JZ");
            this.irregularCharCombos.Add("KK");
            this.irregularCharCombos.Add("KC");
            this.irregularCharCombos.Add("KD");
            this.irregularCharCombos.Add("KF");
            this.irregularCharCombos.Add("KH");
            this.irregularCharCombos.Add("KJ");
            this.irregularCharCombos.Add("KM");
            this.irregularCharCombos.Add("KP");
            this.irregularCharCombos.Add("KS");
            this.irregularCharCombos.Add("KT");
            this.irregularCharCombos.Add("KV");
            this.irregularCharCombos.Add("KW");
            this.irregularCharCombos.Add("KX");
            this.irregularCharCombos.Add("KZ");
            this.irregularCharCombos.Add("LQ");
            this.irregularCharCombos.Add("LW");
            this.irregularCharCombos.Add("LX");
            this.irregularCharCombos.Add("LZ");
            this.irregularCharCombos.Add("MC");
            this.irregularCharCombos.Add("MD");
            this.irregularCharCombos.Add("MF");
            this.irregularCharCombos.Add("MG");
            this.irregularCharCombos.Add("MH");
            this.irregularCharCombos.Add("MJ");
            this.irregularCharCombos.Add("MK");
            this.irregularCharCombos.Add("ML");
            this.irregularCharCombos.Add("MN");
            this.irregularCharCombos.Add("MP");
            this.irregularCharCombos.Add("MV");
            this.irregularCharCombos.Add("MW");
            this.irregularCharCombos.Add("MX");
            this.irregularCharCombos.Add("MY");
            this.irregularCharCombos.Add("MZ");
            this.irregularCharCombos.Add("NC");
            this.irregularCharCombos.Add("NH");
            this.irregularCharCombos.Add("NJ");
            this.irregularCharCombos.Add("NL");
            this.irregularCharCombos.Add("NQ");
            this.irregularCharCombos.Add("NX");
            this.irregularCharCombos.Add("PB");
            this.irregularCharCombos.Add("PD");
            this.irregularCharCombos.Add("PF");
            this.irregularCharCombos.Add("PJ");
            this.irregularCharCombos.Add("PK");
            this.irregularCharCombos.Add("PQ");
            this.irregularCharCombos.Add("PV");
            this.irregularCharCombos.Add("PW");
            this.irregularCharCombos.Add("PZ");
            this.irregularCharCombos.Add("QQ");
            this.irregularCharCombos.Add("QB");
            this.irregularCharCombos.Add("QC");
            this.irregularCharCombos.Add("QD");
            this.irregularCharCombos.Add("QF");
            this.irregularCharCombos.Add("QG");
            this.irregularCharCombos.Add("QH");
            this.irregularCharCombos.Add("QJ");
            this.irregularCharCombos.Add("QK");
            this.irregularCharCombos.Add("QM");
            this.irregularCharCombos.Add("QN");
            this.irregularCharCombos.Add("QP");
            this.irregularCharCombos.Add("QR");
            this.irregularCharCombos.Add("QS");
            this.irregularCharCombos.Add("QT");
            this.irregularCharCombos.Add("QV");
            this.irregularCharCombos.Add("QW");
            this.irregularCharCombos.Add("QX");
            this.irregularCharCombos.Add("QY");
            this.irregularCharCombos.Add("QZ");
            this.irregularCharCombos.Add("RW");
            this.irregularCharCombos.Add("SB");
            this.irregularCharCombos.Add("SD");
            this.irregularCharCombos.Add("SJ");
            this.irregularCharCombos.Add("SR");
            this.irregularCharCombos.Add("SV");
            this.irregularCharCombos.Add("SX");
            this.irregularCharCombos.Add("SZ");
            this.irregularCharCombos.Add("TB");
            this.irregularCharCombos.Add("TC");
            this.irregularCharCombos.Add("TF");
            this.irregularCharCombos.Add("TG");
            this.irregularCharCombos.Add("TJ");
            this.irregularCharCombos.Add("TK");
            this.irregularCharCombos.Add("TX");
            this.irregularCharCombos.Add("TZ");
            this.irregularCharCombos.Add("VV");
            this.irregularCharCombos.Add("VB");
            this.irregularCharCombos.Add("VD");
            this.irregularCharCombos.Add("VF");
            this.irregularCharCombos.Add("VG");
            this.irregularCharCombos.Add("VH");
            this.irregularCharCombos.Add("VJ");
            this.irregularCharCombos.Add("VK");
            this.irregularCharCombos.Add("VL");
            this.irregularCharCombos.Add("VM");
            this.irregularCharCombos.Add("VN");
            this.irregularCharCombos.Add("VR");
            this.irregularCharCombos.Add("VS");
            this.irregularCharCombos.Add("VT");
            this.irregularCharCombos.Add("VW");
            this.irregularCharCombos.Add("VX");
            this.irregularCharCombos.Add("VZ");
            this.irregularCharCombos.Add("WW");
            this.irregularCharCombos.Add("WB");
            this.irregularCharCombos.Add("WC");
            this.irregularCharCombos.Add("WD");
            this.irregularCharCombos.Add("WF");
            this.irregularCharCombos.Add("WG");
            this.irregularCharCombos.Add("WJ");
            this.irregularCharCombos.Add("WK");
            this.irregularCharCombos.Add("WL");
            this.irregularCharCombos.Add("WM");
            this.irregularCharCombos.Add("WN");
            this.irregularCharCombos.Add("WP");
            this.irregularCharCombos.Add("WQ");
            this.irregularCharCombos.Add("WS");
            this.irregularCharCombos.Add("WT");
            this.irregularCharCombos.Add("WV");
            this.irregularCharCombos.Add("WX");
            this.irregularCharCombos.Add("WZ");
            this.irregularCharCombos.Add("XX");
            this.irregularCharCombos.Add("XB");
            this.irregularCharCombos.Add("XC");
            this.irregularCharCombos.Add("XD");
            this.irregularCharCombos.Add("XF");
            this.irregularCharCombos.Add("XG");
            this.irregularCharCombos.Add("XH");
            this.irregularCharCombos.Add("XJ");
            this.irregularCharCombos.Add("XK");
            this.irregularCharCombos.Add("XM");
            this.irregularCharCombos.Add("XN");
            this.irregularCharCombos.Add("XP");
            this.irregularCharCombos.Add("XQ");
            this.irregularCharCombos.Add("XR");
            this.irregularCharCombos.Add("XS");
            this.irregularCharCombos.Add("XT");
            this.irregularCharCombos.Add("XV");
            this.irregularCharCombos.Add("XW");
            this.irregularCharCombos.Add("XZ");
            this.irregularCharCombos.Add("YY");
            this.irregularCharCombos.Add("YB");
            this.irregularCharCombos.Add("YC");
            this.irregularCharCombos.Add("YF");
            this.irregularCharCombos.Add("YG");
            this.irregularCharCombos.Add("YH");
            this.irregularCharCombos.Add("YJ");
            this.irregularCharCombos.Add("YK");
            this.irregularCharCombos.Add("YL");
            this.irregularCharCombos.Add("YM");
            this.irregularCharCombos.Add("YN");
            this.irregularCharCombos.Add("YP");
            this.irregularCharCombos.Add("YQ");
            this.irregularCharCombos.Add("YR");
            this.irregularCharCombos.Add("YT");
            this.irregularCharCombos.Add("YV");
            this.irregularCharCombos.Add("YW");
            this.irregularCharCombos.Add("YX");
            this.irregularCharCombos.Add("YZ");
            this.irregularCharCombos.Add("ZC");
            this.irregularCharCombos.Add("ZD");
            this.irregularCharCombos.Add("ZF");
            this.irregularCharCombos.Add("ZG");
            this.irregularCharCombos.Add("ZH");
            this.irregularCharCombos.Add("ZJ");
            this.irregularCharCombos.Add("ZK");
            this.irregularCharCombos.Add("ZL");
            this.irregularCharCombos.Add("ZM");
            this.irregularCharCombos.Add("ZN");
            this.irregularCharCombos.Add("ZP");
            this.irregularCharCombos.Add("ZQ");
            this.irregularCharCombos.Add("ZR");
            this.irregularCharCombos.Add("ZS");
            this.irregularCharCombos.Add("ZT");
            this.irregularCharCombos.Add("ZV");
            this.irregularCharCombos.Add("ZW");
            this.irregularCharCombos.Add("ZX");
        }

        /// <summary>
        /// Uppercase exceptions that bypass the digit rule and the irregular-pair rule in
        /// IsAllowedTerm. They do not bypass the repeated-character rule for terms of four or more
        /// characters.
        /// </summary>
        private void LoadTermsAllowedExplicit()
        {
            // Membership is an exact, case-sensitive match on the whole term, and a repeated entry
            // is ignored by the set.
            termsAllowedExplicit = new HashSet<String>();
            termsAllowedExplicit.Add("B2B");
            termsAllowedExplicit.Add("B2C");
            termsAllowedExplicit.Add("BC");
            termsAllowedExplicit.Add("BT");
            termsAllowedExplicit.Add("CB");
            termsAllowedExplicit.Add("CFO");
            termsAllowedExplicit.Add("CMO");
            termsAllowedExplicit.Add("CRM");
            termsAllowedExplicit.Add("CTO");
            termsAllowedExplicit.Add("CZR");
            termsAllowedExplicit.Add("CZAR");
            termsAllowedExplicit.Add("CZRS");
            termsAllowedExplicit.Add("CZARS");
            termsAllowedExplicit.Add("CZRDAS");
            termsAllowedExplicit.Add("CZARDS");
            termsAllowedExplicit.Add("CZRDOM");
            termsAllowedExplicit.Add("CZARDM");
            termsAllowedExplicit.Add("CZARVNA");
            termsAllowedExplicit.Add("CZREVNA");
            termsAllowedExplicit.Add("CZARNA");
            termsAllowedExplicit.Add("CZRINA");
            termsAllowedExplicit.Add("CZARNAS");
            termsAllowedExplicit.Add("CZRINAS");
            termsAllowedExplicit.Add("CZARST");
            termsAllowedExplicit.Add("CZRIST");
            termsAllowedExplicit.Add("CZCH");
            termsAllowedExplicit.Add("CZECH");
            termsAllowedExplicit.Add("CZCHSLOVAKIA");
            termsAllowedExplicit.Add("CZCHOSLOVAKIA");
            termsAllowedExplicit.Add("CZCOSLOVAKIA");
            termsAllowedExplicit.Add("CZCHOSOVAKIA");
            termsAllowedExplicit.Add("COZY");
            termsAllowedExplicit.Add("CRZY");
            termsAllowedExplicit.Add("DTZY");
            termsAllowedExplicit.Add("DWARF");
            termsAllowedExplicit.Add("DWARFED");
            termsAllowedExplicit.Add("DWARFS");
            termsAllowedExplicit.Add("DWARVE");
            termsAllowedExplicit.Add("DWARVES");
            termsAllowedExplicit.Add("DIZZY");
            termsAllowedExplicit.Add("DZZY");
            termsAllowedExplicit.Add("EVP");
            termsAllowedExplicit.Add("EZYM");
            termsAllowedExplicit.Add("EZYMES");
            termsAllowedExplicit.Add("EZYMS");
            termsAllowedExplicit.Add("FZZY");
            termsAllowedExplicit.Add("FZY");
            termsAllowedExplicit.Add("FRZZY");
            termsAllowedExplicit.Add("GDP");
            termsAllowedExplicit.Add("GMBH");
            termsAllowedExplicit.Add("GP");
            termsAllowedExplicit.Add("HYBRID");
            termsAllowedExplicit.Add("HYBRIDS");
            termsAllowedExplicit.Add("HYBRIDIZE");
            termsAllowedExplicit.Add("HYBRIDIZED");
            termsAllowedExplicit.Add("HYBRIDIZATION");
            termsAllowedExplicit.Add("HYBRIDISM");
            termsAllowedExplicit.Add("HYBRIDISMS");
            termsAllowedExplicit.Add("HYBRIDITY");
            termsAllowedExplicit.Add("HYBRIDITIES");
            termsAllowedExplicit.Add("HYBRIDIZER");
            termsAllowedExplicit.Add("HYBRIDIZERS");
            termsAllowedExplicit.Add("HYBRIDIZES");
            termsAllowedExplicit.Add("HYBRIDIZING");
            termsAllowedExplicit.Add("HYBRIDOMA");
            termsAllowedExplicit.Add("HYBRIDOMAS");
            termsAllowedExplicit.Add("HYBRIS");
            termsAllowedExplicit.Add("HYBRISES");
            termsAllowedExplicit.Add("HZY");
            termsAllowedExplicit.Add("IBM");
            termsAllowedExplicit.Add("LLC");
            termsAllowedExplicit.Add("LZY");
            termsAllowedExplicit.Add("LEZZY");
            termsAllowedExplicit.Add("LZZY");
            termsAllowedExplicit.Add("PZAZZY");
            termsAllowedExplicit.Add("PZAZZ");
            termsAllowedExplicit.Add("PIZAZZ");
            termsAllowedExplicit.Add("RTZY");
            termsAllowedExplicit.Add("SCUZZY");
            termsAllowedExplicit.Add("SCZZY");
            termsAllowedExplicit.Add("OTC");
            termsAllowedExplicit.Add("TCO");
            termsAllowedExplicit.Add("TQM");
            termsAllowedExplicit.Add("TSR");
            termsAllowedExplicit.Add("VC");
            termsAllowedExplicit.Add("VT");
            termsAllowedExplicit.Add("VP");
            termsAllowedExplicit.Add("VODKA");
            termsAllowedExplicit.Add("VODKAS");
            termsAllowedExplicit.Add("ZYZZYVA");
            termsAllowedExplicit.Add("ZYZZYVAS");
            termsAllowedExplicit.Add("ZZZYVA");
            termsAllowedExplicit.Add("ZZZYVAS");
            termsAllowedExplicit.Add("ZYM");
            termsAllowedExplicit.Add("ZYME");
            termsAllowedExplicit.Add("ZYMES");
            termsAllowedExplicit.Add("JAZZY");
            termsAllowedExplicit.Add("BP");
            termsAllowedExplicit.Add("DQ");
            termsAllowedExplicit.Add("FJ");
            termsAllowedExplicit.Add("GM");
            termsAllowedExplicit.Add("GQ");
            termsAllowedExplicit.Add("GT");
            termsAllowedExplicit.Add("GX");
            termsAllowedExplicit.Add("HD");
            termsAllowedExplicit.Add("HK");
            termsAllowedExplicit.Add("HP");
            termsAllowedExplicit.Add("JJ");
            termsAllowedExplicit.Add("JP");
            termsAllowedExplicit.Add("JT");
            termsAllowedExplicit.Add("JZ");
            termsAllowedExplicit.Add("KT");
            termsAllowedExplicit.Add("KW");
            termsAllowedExplicit.Add("LX");
            termsAllowedExplicit.Add("MC");
            termsAllowedExplicit.Add("MD");
            termsAllowedExplicit.Add("MK");
            termsAllowedExplicit.Add("MLK");
            termsAllowedExplicit.Add("MP");
            termsAllowedExplicit.Add("MS");
            termsAllowedExplicit.Add("DMZ");
            termsAllowedExplicit.Add("NC");
            termsAllowedExplicit.Add("NJ");
            termsAllowedExplicit.Add("NH");
            termsAllowedExplicit.Add("PD");
            termsAllowedExplicit.Add("QB");
            termsAllowedExplicit.Add("QT");
            termsAllowedExplicit.Add("SB");
            termsAllowedExplicit.Add("SBC");
            termsAllowedExplicit.Add("SX");
            termsAllowedExplicit.Add("TB");
            termsAllowedExplicit.Add("TJ");
            termsAllowedExplicit.Add("TX");
            termsAllowedExplicit.Add("VB");
            termsAllowedExplicit.Add("VD");
            termsAllowedExplicit.Add("VFR");
            termsAllowedExplicit.Add("VHS");
            termsAllowedExplicit.Add("VLM");
            termsAllowedExplicit.Add("VW");
            termsAllowedExplicit.Add("WD");
            termsAllowedExplicit.Add("WB");
            termsAllowedExplicit.Add("WP");
            termsAllowedExplicit.Add("WT");
            termsAllowedExplicit.Add("XXX");
            termsAllowedExplicit.Add("WD");
            termsAllowedExplicit.Add("XM");
            termsAllowedExplicit.Add("XP");
            termsAllowedExplicit.Add("WINXP");
            termsAllowedExplicit.Add("WIN7");
            termsAllowedExplicit.Add("WIN8");
            termsAllowedExplicit.Add("XR");
            termsAllowedExplicit.Add("XT");
            termsAllowedExplicit.Add("XYZ");
            termsAllowedExplicit.Add("YB");
            termsAllowedExplicit.Add("GRANDKID");
            termsAllowedExplicit.Add("GRANDKIDS");
            termsAllowedExplicit.Add("NYC");
            termsAllowedExplicit.Add("ZZTP");
        }

        /// <summary>
        /// Fills this thread's private dictionaries first, then merges them into the main ones
        /// under the shared lock, so that tokenizing runs in parallel and only the merge is
        /// serialized.
        /// </summary>
        private void ProcessBatchOnThread(Int32 threadIndex, Int32 getTopNTermsOverride)
        {
            // A missing or null batch makes this do nothing at all, and its status is not reset.
            if (threadIndex < this.threadBatches.Count && this.threadBatches[threadIndex] != null)
            {
                // With an empty queue, the per-thread setup and the merge are both skipped.
                if (this.threadBatches[threadIndex].ItemsToIndex.Count > 0)
                {
                    // A slot that already exists is emptied. The main dictionaries keep the
                    // occurrence lists merged from the previous batch, because Clear only removes
                    // this dictionary's references.
                    if (this.termsDictByThread != null && threadIndex < this.termsDictByThread.Count)
                    {
                        // Clear keeps the dictionary's allocated capacity, so a thread reuses its
                        // large dictionaries from one batch to the next.
                        this.termsDictByThread[threadIndex].Clear();
                    }
                    else
                    {
                        Boolean lockTaken1 = false;
                        try
                        {
                            // lockObj is static, so growing these lists is serialized across all
                            // indexer instances, not just this one.
                            Monitor.Enter(lockObj, ref lockTaken1);
                            {
                                Int32 currCount = this.termsDictByThread.Count;
                                Int32 desiredCount = threadIndex + 1;
                                // Grows the list to threadIndex + 1 entries, creating slots for
                                // lower indexes that have not run yet.
                                for (Int32 ind = 0; ind < (desiredCount - currCount); ind++)
                                {
                                    this.termsDictByThread.Add(new Dictionary<Int32, String>(NumTermsInLanguage));
                                }
                            }
                        }
                        finally
                        {
                            if (lockTaken1) Monitor.Exit(lockObj);
                        }
                    }

                    if (this.ScanProcessSynchronizer != null && this.ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.WaitSecondsAndThrowInterrupt)
                    {
                        IndexStatusTypes savedIndexStatus = this.indexStatusType;
                        this.indexStatusType = IndexStatusTypes.Ready;
                        WaitForProcessingToContinue();
                        this.indexStatusType = savedIndexStatus;
                    }
                    // The same lazy growth as for the term texts. Each of the three lists is grown
                    // under a separate acquisition of lockObj.
                    if (this.termsWithinDocsDictByThread != null && threadIndex < this.termsWithinDocsDictByThread.Count)
                    {
                        this.termsWithinDocsDictByThread[threadIndex].Clear();
                    }
                    else
                    {
                        Boolean lockTaken2 = false;
                        try
                        {
                            Monitor.Enter(lockObj, ref lockTaken2);
                            {
                                Int32 currCount = this.termsWithinDocsDictByThread.Count;
                                Int32 desiredCount = threadIndex + 1;
                                for (Int32 ind = 0; ind < (desiredCount - currCount); ind++)
                                {
                                    this.termsWithinDocsDictByThread.Add(new Dictionary<Int32, DocOccurrencesAbstract>(NumTermsInLanguage));
                                }
                            }
                        }
                        finally
                        {
                            if (lockTaken2) Monitor.Exit(lockObj);
                        }
                    }

                    if (this.ScanProcessSynchronizer != null && this.ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.WaitSecondsAndThrowInterrupt)
                    {
                        IndexStatusTypes savedIndexStatus = this.indexStatusType;
                        this.indexStatusType = IndexStatusTypes.Ready;
                        WaitForProcessingToContinue();
                        this.indexStatusType = savedIndexStatus;
                    }

                    if (this.termAspectToTermsDictByThread != null && threadIndex < this.termAspectToTermsDictByThread.Count)
                    {
                        this.termAspectToTermsDictByThread[threadIndex].Clear();
                    }
                    else
                    {
                        Boolean lockTaken3 = false;
                        try
                        {
                            Monitor.Enter(lockObj, ref lockTaken3);
                            {
                                Int32 currCount = this.termAspectToTermsDictByThread.Count;
                                Int32 desiredCount = threadIndex + 1;
                                for (Int32 ind = 0; ind < (desiredCount - currCount); ind++)
                                {
                                    this.termAspectToTermsDictByThread.Add(new Dictionary<UInt16, List<Int32>>(NumUniqueAspectsInWords));
                                }
                            }
                        }
                        finally
                        {
                            if (lockTaken3) Monitor.Exit(lockObj);
                        }
                    }

                    if (this.ScanProcessSynchronizer != null && this.ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.WaitSecondsAndThrowInterrupt)
                    {
                        IndexStatusTypes savedIndexStatus = this.indexStatusType;
                        this.indexStatusType = IndexStatusTypes.Ready;
                        WaitForProcessingToContinue();
                        this.indexStatusType = savedIndexStatus;
                    }

                    Boolean lockTaken4 = false;
                    Boolean doneHit = false;
                    try
                    {
                        // Locking on the batch object keeps other callers that lock the same batch
                        // away from its queue while it drains.
                        Monitor.Enter(this.threadBatches[threadIndex], ref lockTaken4);
                        {
                            // Items are drained in queue order and processed with asMultiThread
                            // true. AddTermToIndex therefore writes only into this thread's slot,
                            // never into the main dictionaries.
                            while (this.threadBatches[threadIndex].ItemsToIndex.Count > 0)
                            {
                                IndexItem localItemIndex = this.threadBatches[threadIndex].ItemsToIndex.Dequeue();
                                ProcessItemToIndex(localItemIndex, threadIndex, true, false, getTopNTermsOverride, false);
                                doneHit = true;
                            }

                            // The first batch that indexes anything moves an empty index to Ready.
                            if (doneHit && this.indexStatusType == IndexStatusTypes.EmptyReady)
                            {
                                this.indexStatusType = IndexStatusTypes.Ready;
                            }
                        }
                    }
                    finally
                    {
                        if (lockTaken4) Monitor.Exit(this.threadBatches[threadIndex]);
                    }
                    // Waits in 0.2-second steps while another thread is merging, in addition to
                    // the lock below.
                    while (this.threadIsAppendingMainDictionaries)
                    {
                        System.Threading.Thread.Sleep(TimeSpan.FromSeconds(.2));
                    }
                    this.threadIsAppendingMainDictionaries = true;
                    //Updating the Main dictionaries is NOT thread-safe!  Synchronize updates but multi-thread convert to token.
                    Boolean lockTaken5 = false;
                    try
                    {
                        Monitor.Enter(lockObj, ref lockTaken5);
                        // Terms reach the main dictionaries only here, so searches see a batch
                        // only after its merge completes.
                        AppendThreadDictionariesToMain(threadIndex);
                    }
                    finally
                    {
                        if (lockTaken5) Monitor.Exit(lockObj);
                    }
                    // Cleared only after the lock is released, so a thread sleeping on the flag
                    // wakes at its next 0.2-second check.
                    this.threadIsAppendingMainDictionaries = false;
                }
                // The batch becomes EmptyReady even when its queue was empty, so it can be started
                // again.
                this.threadBatches[threadIndex].BatchStatus = ThreadBatchStatusTypes.EmptyReady;
            }
        }

        /// <summary>
        /// Sends one item to the plain-text scanner or the XML scanner according to its type, fires
        /// the callback with its DocID if one is set, counts new documents and marks the item as
        /// indexed. An item of any other type is neither indexed nor counted.
        /// </summary>
        private void ProcessItemToIndex(IndexItem item, Int32 threadIndex, Boolean asMultiThread, Boolean asUpdate, Int32 getTopNTermsOverride, Boolean sortListsImmediately)
        {
            if (this.ScanProcessSynchronizer != null && this.ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.WaitSecondsAndThrowInterrupt)
            {
                IndexStatusTypes savedIndexStatus = this.indexStatusType;
                this.indexStatusType = IndexStatusTypes.Ready;
                WaitForProcessingToContinue();
                this.indexStatusType = savedIndexStatus;
            }

            // Items with null or empty text are neither indexed nor counted, and the callback is
            // not fired for them.
            if (!String.IsNullOrEmpty(item.ItemText))
            {
                Boolean success = false;

                // A per-item override of -1 or less keeps the caller's value.
                if (item.GetTopNTermsOverride > -1)
                {
                    getTopNTermsOverride = item.GetTopNTermsOverride;
                }

                // Both branches run the same steps in the same order: normalize, scan, callback,
                // count, success. Only the scanner and the line-break flag differ.
                if (item.IndexItemType == IndexItemTypes.WordOpenXML)
                {
                    // Word XML is never given extra line breaks, so its tag structure stays intact
                    // for the parser.
                    item.ItemText = NormalizeText(item.ItemText, item.DocID, false);

                    AddWordOpenXMLDocument(item.ItemText, threadIndex, item.DocID, asMultiThread, asUpdate, getTopNTermsOverride, sortListsImmediately, item.NumericsAllowed);
                    if (notifyItemContentIndexedCallback != null)
                    {
                        // The callback runs on the indexing thread, after the item's terms are
                        // stored and before the document count rises.
                        notifyItemContentIndexedCallback(item.DocID);
                    }
                    // Only new documents add to the count used as the denominator in
                    // GetTermFrequency.
                    if (!asUpdate)
                    {
                        this.documentsIndexedCount++;
                    }
                    success = true;
                }
                else if (item.IndexItemType == IndexItemTypes.PlainText)
                {
                    // Plain text follows the item's AllowLineBreakInserts flag, so run-together
                    // words and numbers can be split by inserted line breaks before tokenizing.
                    item.ItemText = NormalizeText(item.ItemText, item.DocID, item.AllowLineBreakInserts);

                    AddPlainTextDocument(item.ItemText, threadIndex, item.DocID, asMultiThread, asUpdate, getTopNTermsOverride, sortListsImmediately, item.NumericsAllowed);
                    if (notifyItemContentIndexedCallback != null)
                    {
                        notifyItemContentIndexedCallback(item.DocID);
                    }
                    if (!asUpdate)
                    {
                        this.documentsIndexedCount++;
                    }
                    success = true;
                }

                if (success)
                {
                    item.SetItemHasIndexedContent(true, asUpdate);
                }
            }
        }

        /// <summary>
        /// Caller must hold lockObj. Lists from the thread dictionary are either appended to
        /// existing main lists or moved over by reference, so the main lists are unsorted until
        /// SortAllLists runs.
        /// </summary>
        private void AppendThreadDictionariesToMain(Int32 threadIndex)
        {
            if (this.termsDictByThread != null && this.termsDictByThread.Count > 0 && threadIndex < this.termsDictByThread.Count &&
                this.termsDictByThread[threadIndex] != null && this.termsDictByThread[threadIndex].Count > 0)
            {
                String localTermFound;
                // Text from the thread's dictionary is added only for hashes the main dictionary
                // lacks.
                foreach (KeyValuePair<Int32, String> threadedItem in this.termsDictByThread[threadIndex])
                {
                    localTermFound = null;
                    // When two threads saw the same hash, the first text merged stays in
                    // termsDict.
                    if (!this.termsDict.TryGetValue(threadedItem.Key, out localTermFound))
                    {
                        this.termsDict.Add(threadedItem.Key, threadedItem.Value);
                    }
                }
            }

            if (this.termsWithinDocsDictByThread != null && this.termsWithinDocsDictByThread.Count > 0 && threadIndex < this.termsWithinDocsDictByThread.Count &&
                this.termsWithinDocsDictByThread[threadIndex] != null && this.termsWithinDocsDictByThread[threadIndex].Count > 0)
            {
                // Occurrence entries are merged per hash: appended to an existing main entry, or
                // adopted whole when the main dictionary lacks the hash.
                foreach (KeyValuePair<Int32, DocOccurrencesAbstract> threadedItem in this.termsWithinDocsDictByThread[threadIndex])
                {
                    // The casts assume this thread and the main dictionary used the same
                    // ignoreProximity setting.
                    if (this.ignoreProximity)
                    {
                        DocOccurrencesAbstract localDocOccurrAbstractFound = null;
                        if (this.termsWithinDocsDict.TryGetValue(threadedItem.Key, out localDocOccurrAbstractFound))
                        {
                            DocOccurrencesSingleProfile localThreadedSingleProfDocOccurr = (DocOccurrencesSingleProfile)threadedItem.Value;
                            // Records from this thread go after the existing ones. The main list
                            // stays in document order only if this batch's documents come after
                            // every earlier one; FinalizeIndex restores the order in any case.
                            foreach (SingleProfileOccurrence localThreadedSingleProfOccurr in localThreadedSingleProfDocOccurr.ListOfOccurrences)
                            {
                                ((DocOccurrencesSingleProfile)localDocOccurrAbstractFound).ListOfOccurrences.Add(localThreadedSingleProfOccurr);
                            }
                        }
                        else
                        {
                            this.termsWithinDocsDict.Add(threadedItem.Key, threadedItem.Value);
                        }
                    }
                    else
                    {
                        DocOccurrencesAbstract localDocOccurrAbstractFound = null;
                        if (this.termsWithinDocsDict.TryGetValue(threadedItem.Key, out localDocOccurrAbstractFound))
                        {
                            DocOccurrencesMultiProfile localThreadedMultiProfDocOccurr = (DocOccurrencesMultiProfile)threadedItem.Value;
                            foreach (MultiProfileOccurrence localThreadedSingleProfOccurr in localThreadedMultiProfDocOccurr.ListOfOccurrences)
                            {
                                ((DocOccurrencesMultiProfile)localDocOccurrAbstractFound).ListOfOccurrences.Add(localThreadedSingleProfOccurr);
                            }
                        }
                        else
                        {
                            this.termsWithinDocsDict.Add(threadedItem.Key, threadedItem.Value);
                        }
                    }
                }
            }

            if (this.termAspectToTermsDictByThread != null && this.termAspectToTermsDictByThread.Count > 0 && threadIndex < this.termAspectToTermsDictByThread.Count &&
                this.termAspectToTermsDictByThread[threadIndex] != null && this.termAspectToTermsDictByThread[threadIndex].Count > 0)
            {
                List<Int32> localTermsFound;
                foreach (KeyValuePair<UInt16, List<Int32>> threadedItem in this.termAspectToTermsDictByThread[threadIndex])
                {
                    if (this.termAspectToTermsDict.TryGetValue(threadedItem.Key, out localTermsFound))
                    {
                        foreach (Int32 hashItem in threadedItem.Value)
                        {
                            // Hashes are appended without checking for repeats;
                            // SortTermAspectsToTermsLists removes them later.
                            localTermsFound.Add(hashItem);
                        }
                    }
                    else
                    {
                        // The thread's list object is adopted as is. It may hold hashes that
                        // another list also holds, which SortTermAspectsToTermsLists later
                        // removes.
                        this.termAspectToTermsDict.Add(threadedItem.Key, threadedItem.Value);
                    }
                }
            }
        }

        /// <summary>
        /// posInDoc is a UInt16 counter, so in documents with more than 65535 tokens it wraps to 0.
        /// </summary>
        private void AddPlainTextDocument(String textDoc, Int32 threadIndex, UInt32 docId, Boolean asMultiThread, Boolean asUpdate, Int32 getTopNTermsOverride, Boolean sortListsImmediately, Boolean numericsAllowed)
        {
            // piece holds one character at a time, and the builder accumulates the pending term.
            String piece = String.Empty;
            UInt16 posInDoc = 0;
            // Counts terms that passed every filter so far in this document; this is the value the
            // limits are compared against.
            Int32 termsIndexedInDoc = 0;
            StringBuilder localBuilder = new StringBuilder(20);
            Boolean isHeading = false;

            // A fresh temporary dictionary for each document is what guarantees at most one
            // occurrence entry per term when the updates are merged.
            if (asUpdate)
            {
                this.updateTermOccurrencesDict = new Dictionary<Int32, DocOccurrencesAbstract>(155);
            }

            if (this.ScanProcessSynchronizer != null && this.ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.WaitSecondsAndThrowInterrupt)
            {
                IndexStatusTypes savedIndexStatus = this.indexStatusType;
                this.indexStatusType = IndexStatusTypes.Ready;
                WaitForProcessingToContinue();
                this.indexStatusType = savedIndexStatus;
            }

            // Every character but the last goes through the delimiter branch. The last one falls
            // through to the flush branch below so the final term is not lost.
            for (Int32 ind = 0; ind < textDoc.Length; ind++)
            {
                piece = textDoc.Substring(ind, 1);

                if (this.ScanProcessSynchronizer != null && this.ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.WaitSecondsAndThrowInterrupt)
                {
                    IndexStatusTypes savedIndexStatus = this.indexStatusType;
                    this.indexStatusType = IndexStatusTypes.Ready;
                    WaitForProcessingToContinue();
                    this.indexStatusType = savedIndexStatus;
                }

                if (ind + 1 < textDoc.Length)
                {
                    // A hyphen is kept only right after a single character, so "E-MAIL" stays one
                    // term while "WELL-KNOWN" splits into two.
                    if (!TermDilimiters.Contains(piece) || (piece == "-" && localBuilder.Length == 1))
                    {
                        localBuilder.Append(piece);
                    }
                    else
                    {
                        // Trim removes white space such as vertical tab or form feed, which are
                        // not in TermDilimiters.
                        String term = localBuilder.ToString().Trim();
                        if (!String.IsNullOrEmpty(term))
                        {
                            // The position counts every non-empty token, including tokens rejected
                            // below, so positions reflect the original word order.
                            posInDoc++;
                            Boolean isAllowed = IsAllowedTerm(term, ref numericsAllowed);
                            
                            if (isAllowed)
                            {
                                // Hashed once here and passed along, so AddTermToIndex and the
                                // trigram builder reuse the same value.
                                Int32 termHash = ValueHasherGeneric.GetHashAsIntUnicode(term, String.Empty);
                                Interlocked.Increment(ref this.totalTermsScanned);
                                // Frequent words count as scanned, but they count neither as
                                // indexed nor toward the per-document limit.
                                if (!this.mostFrequentTermsToIgnore.Contains(termHash))
                                {
                                    termsIndexedInDoc++;
                                    // With allowNoneButTop, indexing of the whole document stops
                                    // at the first term over the limit. A positive override takes
                                    // precedence, and a negative one defers to limitToTopNTerms.
                                    if (getTopNTermsOverride > 0 && termsIndexedInDoc > getTopNTermsOverride && this.allowNoneButTop)
                                    {
                                        return;
                                    }
                                    else if (getTopNTermsOverride < 0 && this.limitToTopNTerms > 0 && termsIndexedInDoc > this.limitToTopNTerms && this.allowNoneButTop)
                                    {
                                        return;
                                    }

                                    // Otherwise a term beyond the limit is still indexed if it is
                                    // styled as an allowed heading. Plain text never sets
                                    // isHeading, so in practice only the numeric limits apply
                                    // here.
                                    if (this.limitToTopNTerms <= 0 || getTopNTermsOverride == 0 || termsIndexedInDoc <= this.limitToTopNTerms || termsIndexedInDoc <= getTopNTermsOverride || (this.allowHeadings && isHeading != false))
                                    {
                                        // Reached when any clause of the test above holds.
                                        // Example: with limitToTopNTerms 3, override -1 and
                                        // allowNoneButTop false, the fourth counted term fails
                                        // both 4 <= 3 and 4 <= -1 and is skipped, yet scanning
                                        // continues. With an override of 5 instead, 4 <= 5 holds
                                        // and the term is added.
                                        AddTermToIndex(term, termHash, threadIndex, posInDoc, docId, false, false, isHeading, false, false, false, false, false,
                                            false, asMultiThread, asUpdate, sortListsImmediately);
                                    }
                                }
                            }
                        }
                        // Clear runs at every delimiter, so consecutive delimiters leave an empty
                        // buffer and produce no empty term.
                        localBuilder.Clear();
                    }
                }
                else
                {
                    // Final-character branch: the last character ends the pending term (unless it is
                    // a delimiter), which is then flushed using the same rules as a delimiter.
                    if (!TermDilimiters.Contains(piece))
                    {
                        localBuilder.Append(piece);
                    }
                    // Empty or white-space-only buffers are skipped, so text that ends in spaces
                    // adds no term.
                    if (localBuilder != null && localBuilder.Length > 0 && !String.IsNullOrEmpty(localBuilder.ToString().Trim()))
                    {
                        {
                            String term = localBuilder.ToString().Trim();
                            if (!String.IsNullOrEmpty(term))
                            {
                                posInDoc++;
                                Boolean isAllowed = IsAllowedTerm(term, ref numericsAllowed);
                                if (isAllowed)
                                {
                                    Int32 termHash = ValueHasherGeneric.GetHashAsIntUnicode(term, String.Empty);

                                    Interlocked.Increment(ref this.totalTermsScanned);
                                    if (!this.mostFrequentTermsToIgnore.Contains(termHash))
                                    {
                                        termsIndexedInDoc++;
                                        if (getTopNTermsOverride > 0 && termsIndexedInDoc > getTopNTermsOverride && this.allowNoneButTop)
                                        {
                                            return;
                                        }
                                        else if (getTopNTermsOverride < 0 && this.limitToTopNTerms > 0 && termsIndexedInDoc > this.limitToTopNTerms && this.allowNoneButTop)
                                        {
                                            return;
                                        }

                                        if (this.limitToTopNTerms <= 0 || getTopNTermsOverride == 0 || termsIndexedInDoc <= this.limitToTopNTerms || termsIndexedInDoc <= getTopNTermsOverride || (this.allowHeadings && isHeading != false))
                                        {
                                            AddTermToIndex(term, termHash, threadIndex, posInDoc, docId, false, false, isHeading, false, false, false, false, false,
                                                false, asMultiThread, asUpdate, sortListsImmediately);
                                        }
                                    }
                                }
                            }
                        }
                        localBuilder.Clear();
                    }
                }

            }

            // Merge must follow the full scan, because the temporary dictionary holds the whole
            // document's occurrences.
            if (asUpdate)
            {
                ProcessTempTermOccurrenceUpdates(docId);
            }
        }

        /// <summary>
        /// Uppercases the text, replaces unwanted characters with spaces, and drops most control
        /// characters. Returns empty when the input looks binary.
        /// </summary>
        private String NormalizeText(String text, UInt32 docId, Boolean insertLineBreaksUnderConditions)
        {
            Int32 controlCharCount = 0;
            // The output can be longer than the input because "\r\n" pairs are inserted, so this
            // capacity is only a starting size.
            StringBuilder localBuilder = new StringBuilder(text.Length);
            String piece = null;
            String pieceUpper = null;
            String nextPiece = null;
            Byte[] pieceBytes = null;
            Boolean willRemove = false;
            Boolean isControlChar = false;
            Boolean isUppercase = false;
            Boolean isNumberToText = false;
            for (Int32 ind = 0; ind < text.Length; ind++)
            {
                willRemove = false;
                isUppercase = false;
                isNumberToText = false;

                nextPiece = null;
                piece = text.Substring(ind, 1);
                // The uppercase form is what gets written, so everything kept in the output is
                // uppercase. Later matches against "</W:T>" and the style names rely on this.
                pieceUpper = piece.ToUpperInvariant();
                if (ind + 1 < text.Length)
                {
                    nextPiece = text.Substring(ind + 1, 1);
                }

                // Only a character that changes when uppercased (a lowercase letter) counts. The
                // variable name says upper, but this is what the code tests.
                if (insertLineBreaksUnderConditions && piece != " " && nextPiece != null && nextPiece != " " && piece != pieceUpper)
                {
                    isUppercase = true;
                }

                // With line breaks enabled, a digit followed by a non-digit gets "\r\n" after it,
                // so "12ABC" becomes "12\r\nABC".
                if (insertLineBreaksUnderConditions && nextPiece != null && StringIdentification.StringIsNumeric(piece) && !StringIdentification.StringIsNumeric(nextPiece))
                {
                    isNumberToText = true;
                }

                if (insertLineBreaksUnderConditions && nextPiece != null)
                {
                    // A lowercase letter followed by a character that does not change when
                    // uppercased also triggers a break, for example "aB" becomes "A\r\nB".
                    if (isUppercase && nextPiece == nextPiece.ToUpperInvariant())
                    {
                        isNumberToText = true;
                    }
                }

                // Char.IsControl with index 0 tests the single character just taken.
                isControlChar = Char.IsControl(text.Substring(ind, 1), 0);
                if (isControlChar)
                {
                    // These whitespace-like controls are treated as ordinary characters and pass
                    // through to the output.
                    if ("\r\n\t\v\f\b\a".Contains(piece)) // \t \n \v \f \r \b \a
                    {
                        isControlChar = false;
                    }
                }

                // Apostrophes and the check mark skip the byte analysis. The check mark still
                // becomes a space through the test below, but apostrophes are kept.
                if (!"`'’✓".Contains(piece) && !isControlChar)
                {
                    // Characters whose first UTF-8 byte is below 194, which includes every
                    // single-byte character, skip the range tests. They are kept unless the
                    // replacement list below names them.
                    pieceBytes = System.Text.Encoding.UTF8.GetBytes(piece);
                    // A first UTF-8 byte of 194 or above means a multi-byte character. Such
                    // characters are removed unless they fall in one of the byte ranges kept
                    // below.
                    if (pieceBytes[0] >= 194)  //special char of some sort, let's determine if we want to keep it?
                    {
                        willRemove = true;
                        if ((pieceBytes[0] >= 195 && pieceBytes[0] <= 201) || (pieceBytes[0] == 202 && pieceBytes[1] <= 175)) //Latin-1, Latin Extend A/B, some IPA too.
                        {
                            willRemove = false;
                        }

                        if (pieceBytes[0] == 215 && pieceBytes[1] >= 144 && pieceBytes[1] <= 170) //Hebrew
                        {
                            willRemove = false;
                        }

                        if (pieceBytes[0] >= 216 && pieceBytes[0] <= 221) //Arabic, Syriac, Thaana
                        {
                            if ((pieceBytes[0] == 216 && pieceBytes[1] >= 160 && pieceBytes[1] <= 191) || (pieceBytes[0] == 217 && pieceBytes[1] >= 129 && pieceBytes[1] <= 138) ||
                                (pieceBytes[0] == 217 && pieceBytes[1] >= 174 && pieceBytes[1] <= 191) || (pieceBytes[0] == 218 && pieceBytes[1] >= 128 && pieceBytes[1] <= 191) ||
                                (pieceBytes[0] == 219 && pieceBytes[1] >= 128 && pieceBytes[1] <= 147) || (pieceBytes[0] == 219 && pieceBytes[1] >= 174 && pieceBytes[1] <= 175) ||
                                (pieceBytes[0] == 219 && pieceBytes[1] >= 186 && pieceBytes[1] <= 188) || (pieceBytes[0] == 220 && pieceBytes[1] >= 144 && pieceBytes[1] <= 175) ||
                                (pieceBytes[0] == 221 && pieceBytes[1] >= 141 && pieceBytes[1] <= 191))
                            {
                                willRemove = false;
                            }
                        }

                        if (pieceBytes.Length == 3 && pieceBytes[0] == 225 && pieceBytes[1] >= 132 && pieceBytes[1] <= 135) //Hangul Jamo
                        {
                            willRemove = false;
                        }

                        if (pieceBytes.Length == 3 && pieceBytes[0] == 227 && pieceBytes[1] >= 129 && pieceBytes[1] <= 130)  //CJK Symbols & Punctuation §
                        { //Punctuation and symbols
                            willRemove = false;
                        }
                    }


                    // Removed characters become a space rather than vanishing, so words on either
                    // side do not merge.
                    if (willRemove || "�—–»".Contains(piece) || piece == "\uF0F3" || piece == "✓" || piece == "$" || piece == "”" || piece == "“" || piece == "˜" || piece == "\t")
                    {
                        // Example with line breaks off: "cat$5" becomes "CAT 5".
                        localBuilder.Append(" ");
                    }
                    else
                    {
                        localBuilder.Append(pieceUpper);
                        if (isNumberToText)
                        {
                            localBuilder.Append("\r\n");
                        }
                    }
                }
                else if (isControlChar)
                {
                    controlCharCount++;
                    // Control characters near the start mark the input as non-text and discard it
                    // all: 4 within the first 5 characters, more than 10 within 50, or more than
                    // 20 within 100.
                    if (controlCharCount >= 4 && ind < 5)
                    {
                        return String.Empty;
                    }
                    else if (controlCharCount > 10 && ind < 50)
                    {
                        return String.Empty;
                    }
                    else if (controlCharCount > 20 && ind < 100)
                    {
                        return String.Empty;
                    }
                }
            }
            // Control characters that do not trigger a rejection are left out of the output, with
            // no space in their place.
            return localBuilder.ToString();
        }

        /// <summary>
        /// Expects an uppercased, non-empty term; Substring(0, 1) throws on an empty string. The
        /// ref flag is only read.
        /// </summary>
        private Boolean IsAllowedTerm(String term, ref Boolean numericsAllowed)
        {
            // Never set to false: every rejection returns early, so reaching the end means the
            // term passed.
            Boolean isAllowed = true;
            Int16 countIrregularCharCombos = 0;
            String comparePiece = null;
            Byte[] pieceBytes = null;
            Boolean isCapsOnly = false;
            // Seeded with the first character, so the comparison at index 0 matches itself and
            // does not count as a difference.
            String uncomparedPiece = term.Substring(0, 1);

            for (Int32 ind = 0; ind < term.Length; ind++)
            {
                comparePiece = term.Substring(ind, 1);
                pieceBytes = System.Text.Encoding.UTF8.GetBytes(comparePiece);
                double result;

                // Despite its name, isCapsOnly becomes true as soon as two neighbouring characters
                // differ. It stays false only for one character repeated, such as "AAAA".
                if (comparePiece != uncomparedPiece)
                {
                    isCapsOnly = true;
                }

                // A term containing any digit is rejected unless numerics are allowed globally or
                // for this item, or the whole term is an explicit exception such as "WIN7".
                if (!this.allowNumericTerms && !numericsAllowed && Double.TryParse(comparePiece, out result))
                {
                    if (!termsAllowedExplicit.Contains(term))
                    {
                        return false;
                    }
                }

                
                // Counts pairs from the irregular set. Example: "HDTV" contains "HD", so with
                // length 4 it is rejected on the first hit unless it is listed explicitly.
                if (ind + 1 < term.Length && irregularCharCombos.Contains(comparePiece + term.Substring(ind + 1, 1)))
                {
                    countIrregularCharCombos++;
                    // For terms of five or more characters, a second irregular pair rejects the
                    // term. A single pair is tolerated.
                    if (countIrregularCharCombos >= 2 && term.Length >= 5)
                    {
                        if (!termsAllowedExplicit.Contains(term))
                        {
                            return false;
                        }
                    }
                    else if (countIrregularCharCombos == 1 && term.Length <= 4)
                    {
                        if (!termsAllowedExplicit.Contains(term))
                        {
                            return false;
                        }
                    }
                }
                uncomparedPiece = comparePiece;
            }

            // Terms of four or more characters that are one character repeated are always
            // rejected, even if they are explicit exceptions.
            if (term.Length >= 4 && !isCapsOnly)
            {
                return false;
            }
            return isAllowed;
        }

        /// <summary>
        /// A character-level scan of Word XML. Tag names set the style state, quoted attribute
        /// values carry style names, and text is read only between a content-opening tag and
        /// "&lt;/W:T&gt;".
        /// </summary>
        private void AddWordOpenXMLDocument(String xmlDoc, Int32 threadIndex, UInt32 docId, Boolean asMultiThread, Boolean asUpdate, Int32 getTopNTermsOverride, Boolean sortListsImmediately, Boolean numericsAllowed)
        {
            // posInDoc counts every non-empty term outside overriding tags, rejected ones
            // included, as the plain-text scanner does.
            String piece = String.Empty;
            UInt16 posInDoc = 0;
            Int32 termsIndexedInDoc = 0;
            String possibleFoundHeadingTerm = null;
            Int32 lastSetOn = 0;
            Int32 hotContentCondition = 0;
            StringBuilder tagBuilder = null;
            StringBuilder tagBuilder2 = null;
            DocumentAspectTypes docType = DocumentAspectTypes.NON;
            StringBuilder localBuilder = new StringBuilder(20);
            Boolean textRunEndFound = false;
            Boolean inXMLTag = false;
            Boolean isPowerPointHall = false;
            Boolean inContents = false;
            Boolean needsToHaveListStarted = false;
            Boolean isTitle = false;
            Boolean overRideText = false;
            Boolean isBlackText = false;
            Boolean isHighlightedTextBlock = false;
            Boolean isBoldText = false;
            Boolean isItalicText = false;
            Boolean isSpecialColorText = false;
            Boolean isSubTitle = false;
            Boolean isHeading = false;
            Boolean isBulletOrListItem = false;
            Boolean isHotLink = false;

            // A fresh per-document map for updates, as in the plain-text scanner.
            if (asUpdate)
            {
                this.updateTermOccurrencesDict = new Dictionary<Int32, DocOccurrencesAbstract>(155);
            }

            for (Int32 ind = 0; ind < xmlDoc.Length; ind++)
            {
                piece = xmlDoc.Substring(ind, 1);

                if (this.ScanProcessSynchronizer != null && this.ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.WaitSecondsAndThrowInterrupt)
                {
                    IndexStatusTypes savedIndexStatus = this.indexStatusType;
                    this.indexStatusType = IndexStatusTypes.Ready;
                    WaitForProcessingToContinue();
                    this.indexStatusType = savedIndexStatus;
                }

                // Reads the tag name up to the first space or ">". FileOperationsCommon classifies
                // the name and may change inXMLTag through the ref argument.
                if (piece == "<")
                {
                    inXMLTag = true;
                    // Substring(ind, 2) throws if "<" is the last character of the document.
                    Boolean isClosingTag = xmlDoc.Substring(ind, 2) == "</";
                    tagBuilder = new StringBuilder(10);
                    tagBuilder.Append(piece);
                    piece = String.Empty;
                    // The tag is cut at its first space or ">", so for a tag with attributes only
                    // its name reaches the classifier.
                    while (piece != " " && piece != ">" && ind < xmlDoc.Length)
                    {
                        ind++;
                        if (ind < xmlDoc.Length)
                        {
                            piece = xmlDoc.Substring(ind, 1);
                            tagBuilder.Append(piece);
                        }
                    }

                    if (tagBuilder.Length > 0)
                    {
                        docType = FileOperationsCommon.GetXMLTagType(tagBuilder.ToString(), out inXMLTag);
                    }
                }
                else if (piece == ">")
                {
                    // This branch handles a ">" reached by the main scan, which ends the current
                    // tag's attribute list.
                    inXMLTag = false;
                    if (isPowerPointHall)
                    {
                        docType = DocumentAspectTypes.XMLTag;
                    }

                    if (overRideText)
                    {
                        overRideText = false;
                    }
                }
                else if (piece != " " && ind != xmlDoc.Length - 1 && piece == "\"")
                {
                    // The closing quote is consumed here, so the main scan resumes after the
                    // value. Outside contents and overriding tags, quotes are ignored.
                    if (inContents || overRideText)
                    {
                        if (inXMLTag)
                        {
                            piece = String.Empty;
                            tagBuilder2 = new StringBuilder(10);
                            while (piece != "\"" && ind < xmlDoc.Length)
                            {
                                ind++;
                                if (ind < xmlDoc.Length)
                                {
                                    piece = xmlDoc.Substring(ind, 1);
                                    if (piece != "\"")
                                    {
                                        tagBuilder2.Append(piece);
                                    }
                                }
                            }
                        }
                    }
                }

                // A NonIndexedRawTextNode classification skips every state change for this step.
                if (docType != DocumentAspectTypes.NonIndexedRawTextNode)
                {
                    if (docType == DocumentAspectTypes.CloseXMLTagCommitText)
                    {
                        inXMLTag = false;
                        isHighlightedTextBlock = false;
                        isTitle = false;
                        isSubTitle = false;
                        isHeading = false;
                        isBulletOrListItem = false;
                        isBoldText = false;
                        isSpecialColorText = false;
                        isItalicText = false;
                        isHotLink = false;
                        // Counts committed text runs. It is compared with lastSetOn to decide
                        // whether a held-back term may still be glued onto the next run.
                        hotContentCondition++;
                    }
                    else if (docType == DocumentAspectTypes.OpenXMLTag && !inXMLTag)
                    {
                        // An opening tag whose classifier cleared inXMLTag starts a text run, and
                        // the run reader further down runs in this same step.
                        needsToHaveListStarted = true;
                        overRideText = false;
                    }
                    else if (docType == DocumentAspectTypes.OpenXMLTag && inXMLTag != false)
                    {
                        // overRideText stays on until the main scan meets ">" or a run-starting
                        // tag; terms read in the meantime are skipped.
                        overRideText = true;
                    }
                    else if (docType == DocumentAspectTypes.CloseXMLTag)
                    {
                        needsToHaveListStarted = false;
                    }
                    else if (docType == DocumentAspectTypes.WordContentStart)
                    {
                        // inContents gates the quoted-value reader and every style-name test
                        // below, so style values met before this tag are ignored.
                        inContents = true;
                    }
                    else if (docType == DocumentAspectTypes.WordContentEnd)
                    {
                        inContents = false;
                        // Leaving contents clears every style and isBlackText, so no style carries
                        // past the end of the content section.
                        isBlackText = false;
                        isItalicText = false;
                        isHighlightedTextBlock = false;
                        isBoldText = false;
                        isSpecialColorText = false;
                        isTitle = false;
                        isSubTitle = false;
                        isHeading = false;
                        isBulletOrListItem = false;
                        isHotLink = false;
                    }
                    else if (docType == DocumentAspectTypes.ItalicText)
                    {
                        isItalicText = true;
                    }
                    else if (docType == DocumentAspectTypes.HighlightedText)
                    {
                        isHighlightedTextBlock = true;
                    }
                    else if (docType == DocumentAspectTypes.BoldTextText)
                    {
                        isBoldText = true;
                    }
                    else if (docType == DocumentAspectTypes.SpecialColorText)
                    {
                        isSpecialColorText = true;
                        isBlackText = true;
                    }
                    else if (isBlackText && inXMLTag != false && tagBuilder2 != null && tagBuilder2.ToString() == "000000")
                    {
                        // Reached only when an earlier SpecialColorText tag set isBlackText and an
                        // attribute value of "000000" is read inside a tag.
                        isSpecialColorText = false;
                        isBlackText = false;
                    }
                    else if (inContents && tagBuilder2 != null && tagBuilder2.ToString() == "TITLE")
                    {
                        isTitle = true;
                    }
                    else if (inContents && tagBuilder2 != null && tagBuilder2.ToString() == "SUBTITLE")
                    {
                        isSubTitle = true;
                    }
                    else if (inContents && tagBuilder2 != null && tagBuilder2.ToString().Contains("HEADING"))
                    {
                        // This is a substring test, so any style value containing HEADING, such as
                        // "HEADING1", sets isHeading.
                        isHeading = true;
                    }
                    else if (inContents && tagBuilder2 != null && tagBuilder2.ToString() == "LISTPARAGRAPH")
                    {
                        isBulletOrListItem = true;
                    }
                    else if (inContents && tagBuilder2 != null && tagBuilder2.ToString() == "HYPERLINK")
                    {
                        isHotLink = true;
                    }
                    else if (docType == DocumentAspectTypes.PresentationNotes)
                    {
                        // While this flag is on, every ">" reached by the main scan is classified
                        // as XMLTag, until PresentationNotesEnd turns it off.
                        isPowerPointHall = true;
                    }
                    else if (docType == DocumentAspectTypes.PresentationNotesEnd)
                    {
                        isPowerPointHall = false;
                    }
                }

                if (this.ScanProcessSynchronizer != null && this.ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.WaitSecondsAndThrowInterrupt)
                {
                    IndexStatusTypes savedIndexStatus = this.indexStatusType;
                    this.indexStatusType = IndexStatusTypes.Ready;
                    WaitForProcessingToContinue();
                    this.indexStatusType = savedIndexStatus;
                }

                // Reads the text run until "</W:T>" and tokenizes it with the current style flags.
                if (needsToHaveListStarted)
                {
                    // Counts characters read in this run; a held-back term can be prefixed only
                    // while the count is 0.
                    Int32 localCharIndex = 0;
                    while (!textRunEndFound && ind + 1 < xmlDoc.Length)
                    {
                        {
                            if (this.ScanProcessSynchronizer != null && this.ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.WaitSecondsAndThrowInterrupt)
                            {
                                IndexStatusTypes savedIndexStatus = this.indexStatusType;
                                this.indexStatusType = IndexStatusTypes.Ready;
                                WaitForProcessingToContinue();
                                this.indexStatusType = savedIndexStatus;
                            }

                            // The run reader advances ind itself, so the outer loop continues
                            // after the run's closing tag.
                            ind++;
                            piece = xmlDoc.Substring(ind, 1);
                            // Substring(ind, 6) throws when "<" falls within the last five
                            // characters of the document.
                            if (piece == "<" && xmlDoc.Substring(ind, 6) == "</W:T>")
                            {
                                textRunEndFound = true;
                                needsToHaveListStarted = false;
                                // Moves to the final ">" of "</W:T>". The outer loop's increment
                                // then steps past it.
                                ind = ind + 5;
                            }

                            if (!textRunEndFound && ind < xmlDoc.Length)
                            {
                                if (!TermDilimiters.Contains(piece))
                                {
                                    // A term held back from the previous run, with no commit tag
                                    // since, is prefixed to this run's first chunk. This rejoins
                                    // words split across runs.
                                    if (localCharIndex == 0 && hotContentCondition == lastSetOn && !String.IsNullOrEmpty(possibleFoundHeadingTerm))
                                    {
                                        // The held term and this character start one token, which
                                        // is then treated like any other term.
                                        localBuilder.Append(possibleFoundHeadingTerm);
                                    }
                                    localBuilder.Append(piece);
                                }
                                else
                                {
                                    if (localCharIndex == 0 && hotContentCondition == lastSetOn && !String.IsNullOrEmpty(possibleFoundHeadingTerm))
                                    {
                                        localBuilder.Append(possibleFoundHeadingTerm);
                                    }
                                    String term = localBuilder.ToString().Trim();
                                    if (!String.IsNullOrEmpty(term))
                                    {
                                        // Text inside an overriding tag is skipped entirely and
                                        // does not advance the position.
                                        if (!overRideText)
                                        {
                                            posInDoc++;

                                            Boolean isAllowed = IsAllowedTerm(term, ref numericsAllowed);
                                            if (isAllowed)
                                            {
                                                Int32 termHash = ValueHasherGeneric.GetHashAsIntUnicode(term, String.Empty);
                                                Interlocked.Increment(ref this.totalTermsScanned);

                                                if (!this.mostFrequentTermsToIgnore.Contains(termHash))
                                                {
                                                    termsIndexedInDoc++;
                                                    if (getTopNTermsOverride > 0 && termsIndexedInDoc > getTopNTermsOverride && this.allowNoneButTop)
                                                    {
                                                        return;
                                                    }
                                                    else if (getTopNTermsOverride < 0 && this.limitToTopNTerms > 0 && termsIndexedInDoc > this.limitToTopNTerms && this.allowNoneButTop)
                                                    {
                                                        return;
                                                    }

                                                    if (this.limitToTopNTerms <= 0 || getTopNTermsOverride == 0 || termsIndexedInDoc <= this.limitToTopNTerms || termsIndexedInDoc <= getTopNTermsOverride ||
                                                        ((this.allowSubTitles && isTitle != false) || (this.allowSubTitles && isSubTitle != false) || (this.allowHeadings && isHeading != false) ||
                                                        (this.allowHighlighted && isHighlightedTextBlock != false) || (this.allowBold && isBoldText != false) || (this.allowItalic && isItalicText != false)))
                                                    {
                                                        // Flags are passed as they stand, so a term carries
                                                        // whatever styles were set before its run began.
                                                        AddTermToIndex(term, termHash, threadIndex, posInDoc, docId, isTitle, isSubTitle, isHeading, isBulletOrListItem,
                                                            isHighlightedTextBlock, isBoldText, isItalicText, isSpecialColorText, isHotLink, asMultiThread, asUpdate, sortListsImmediately);
                                                    }
                                                }
                                            }
                                        }
                                        // A held term is used at most once. It is cleared as soon
                                        // as a delimiter-ended term is processed.
                                        possibleFoundHeadingTerm = null;
                                    }
                                    localBuilder.Clear();
                                }
                            }
                            else
                            {
                                // Reached once the closing tag is found or the end of the text is
                                // reached; the buffer then holds the run's last term.
                                if (localBuilder != null && localBuilder.Length > 0 && !String.IsNullOrEmpty(localBuilder.ToString().Trim()))
                                {
                                    String term = localBuilder.ToString().Trim();
                                    if (!String.IsNullOrEmpty(term))
                                    {
                                        if (!overRideText)
                                        {
                                            posInDoc++;
                                            Boolean isAllowed = IsAllowedTerm(term, ref numericsAllowed);
                                            if (isAllowed)
                                            {
                                                Int32 termHash = ValueHasherGeneric.GetHashAsIntUnicode(term, String.Empty);

                                                Interlocked.Increment(ref this.totalTermsScanned);
                                                if (!this.mostFrequentTermsToIgnore.Contains(termHash))
                                                {
                                                    termsIndexedInDoc++;
                                                    if (getTopNTermsOverride > 0 && termsIndexedInDoc > getTopNTermsOverride && this.allowNoneButTop)
                                                    {
                                                        return;
                                                    }
                                                    else if (getTopNTermsOverride < 0 && this.limitToTopNTerms > 0 && termsIndexedInDoc > this.limitToTopNTerms && this.allowNoneButTop)
                                                    {
                                                        return;
                                                    }

                                                    if (this.limitToTopNTerms <= 0 || getTopNTermsOverride == 0 || termsIndexedInDoc <= this.limitToTopNTerms || termsIndexedInDoc <= getTopNTermsOverride ||
                                                        ((this.allowSubTitles && isTitle != false) || (this.allowSubTitles && isSubTitle != false) || (this.allowHeadings && isHeading != false) ||
                                                        (this.allowHighlighted && isHighlightedTextBlock != false) || (this.allowBold && isBoldText != false) || (this.allowItalic && isItalicText != false)))
                                                    {
                                                        Boolean toSuppressDueToBkStart = false;
                                                        // Only checked at the end of a run and with at least
                                                        // 30 characters left. A term followed by
                                                        // BOOKMARKSTART, or any term of three characters or
                                                        // fewer, is held back so that it can join the next
                                                        // run instead of being indexed.
                                                        if (ind + 30 < xmlDoc.Length)
                                                        {
                                                            if (textRunEndFound)
                                                            {
                                                                if (xmlDoc.Substring(ind, 30).Contains("BOOKMARKSTART"))
                                                                {
                                                                    toSuppressDueToBkStart = true;
                                                                }
                                                                else if (term.Length <= 3) //Bulk of times when we see BK start, it seems like a three char term we might never use elsewhere.  Removing it preventatively saves us major bytes later.
                                                                {
                                                                    toSuppressDueToBkStart = true;
                                                                }
                                                            }
                                                        }

                                                        if (!toSuppressDueToBkStart)
                                                        {
                                                            AddTermToIndex(term, termHash, threadIndex, posInDoc, docId, isTitle, isSubTitle, isHeading, isBulletOrListItem,
                                                                    isHighlightedTextBlock, isBoldText, isItalicText, isSpecialColorText, isHotLink, asMultiThread, asUpdate, sortListsImmediately);
                                                        }

                                                        if (toSuppressDueToBkStart)
                                                        {
                                                            // Held rather than indexed. Its position was already
                                                            // counted, so the joined term receives the next
                                                            // position.
                                                            possibleFoundHeadingTerm = term;
                                                            lastSetOn = hotContentCondition;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    localBuilder.Clear();
                                }
                            }
                            localCharIndex++;
                        }
                    }
                    // Title status lasts only for one text run. Other styles persist until a
                    // commit or content-end tag.
                    isTitle = false;
                }

                // Attribute values are kept for one character step only, so a value never
                // influences a later tag.
                if (tagBuilder2 != null && tagBuilder2.Length > 0)
                {
                    tagBuilder2 = null;
                }

                // The classification is also reset after every character, so each tag affects
                // state only once.
                if (docType != DocumentAspectTypes.NON)
                {
                    docType = DocumentAspectTypes.NON;
                }

                if (docType == DocumentAspectTypes.NonIndexedRawTextNode && !inXMLTag)
                {
                    needsToHaveListStarted = false;
                }

                // Reset so that the next run's read loop can start.
                textRunEndFound = false;
            }

            // Merges the document's collected occurrences once its whole text has been scanned.
            if (asUpdate)
            {
                ProcessTempTermOccurrenceUpdates(docId);
            }
        }

        /// <summary>
        /// On success it increments termsIndexedThisDoc itself, so callers must not count the term
        /// again. termHash is -1 when the general filter rejects the term.
        /// </summary>
        private Boolean GetIsTermAllowedThisDoc(String term, ref Int32 termsIndexedThisDoc, Int32 getTopNTermsOverride, ref Boolean allowSubtitles, ref Boolean inSubTitle, ref Boolean allowHeadings, ref Boolean inHeading,
            ref Boolean allowHighlighted, ref Boolean isHighlighted, ref Boolean allowBold, ref Boolean isBold, ref Boolean allowItalic, ref Boolean isItalic, 
            ref Boolean numericsAllowed, out Int32 termHash)
        {
            // termHash starts at -1 and is filled only after the general filter passes.
            Boolean isAllowedGen = IsAllowedTerm(term, ref numericsAllowed);
            termHash = -1;
            if (isAllowedGen)
            {
                isAllowedGen = false;
                termHash = ValueHasherGeneric.GetHashAsIntUnicode(term, String.Empty);

                // A frequent word falls through to return false with its hash already filled in.
                if (!this.mostFrequentTermsToIgnore.Contains(termHash))
                {
                    if (getTopNTermsOverride > 0 && termsIndexedThisDoc > getTopNTermsOverride && this.allowNoneButTop)
                    {
                        return false;
                    }
                    else if (getTopNTermsOverride < 0 && this.limitToTopNTerms > 0 && termsIndexedThisDoc > this.limitToTopNTerms && this.allowNoneButTop)
                    {
                        return false;
                    }

                    // The limit is compared with the count before this term is added. The subtitle
                    // allowance here covers only inSubTitle, since no title flag is passed in.
                    if (this.limitToTopNTerms <= 0 || getTopNTermsOverride == 0 || termsIndexedThisDoc <= this.limitToTopNTerms || termsIndexedThisDoc <= getTopNTermsOverride ||
                        ((this.allowSubTitles && inSubTitle != false) || (this.allowHeadings && inHeading != false) ||
                        (this.allowHighlighted && isHighlighted != false) || (this.allowBold && isBold != false) || (this.allowItalic && isItalic != false)))
                    {
                        // Incremented only when the term is accepted, so a rejected term leaves
                        // the caller's count unchanged.
                        termsIndexedThisDoc = termsIndexedThisDoc + 1;
                        return true;
                    }
                    return false;
                }
            }
            return isAllowedGen;
        }

        /// <summary>
        /// Records one occurrence. The first time a term is seen it also stores the term text and
        /// its trigrams. Terms for a document must arrive in increasing docId order, because only
        /// the last list entry is merged.
        /// </summary>
        private void AddTermToIndex(String term, Int32 termHash, Int32 threadIndex, UInt16 termIndexInDoc, UInt32 docId, Boolean isInTitle, Boolean isInSubTitle, Boolean isInHeadingOrStandalone, Boolean isInBulletOrNumbered, 
            Boolean isHighlighted, Boolean isBold, Boolean isItalic, Boolean isSpecialColor, Boolean isInHyperLink,
            Boolean asMultiThread, Boolean asUpdate, Boolean sortListsImmediately)
        {
            if (this.ScanProcessSynchronizer != null && this.ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.WaitSecondsAndThrowInterrupt)
            {
                IndexStatusTypes savedIndexStatus = this.indexStatusType;
                this.indexStatusType = IndexStatusTypes.Ready;
                WaitForProcessingToContinue();
                this.indexStatusType = savedIndexStatus;
            }

            if (!String.IsNullOrEmpty(term))
            {
                // Counted before the target dictionaries are chosen, so every accepted occurrence
                // adds one, repeats included.
                Interlocked.Increment(ref this.totalTermsIndexed);
                Dictionary<Int32, String> localTermsDict = null;
                Dictionary<Int32, DocOccurrencesAbstract> localTermOccurrDict = null;
                // Thread slot 0 without multithreading writes to the main dictionaries, or to the
                // per-document update dictionary during updates. All other cases write to that
                // thread's private dictionaries, which must already exist.
                if (threadIndex == 0 && !asMultiThread)
                {
                    localTermsDict = this.termsDict;

                    if (asUpdate)
                    {
                        localTermOccurrDict = this.updateTermOccurrencesDict;
                    }
                    else
                    {
                        localTermOccurrDict = this.termsWithinDocsDict;
                    }
                }
                else
                {
                    localTermsDict = this.termsDictByThread[threadIndex];
                    localTermOccurrDict = this.termsWithinDocsDictByThread[threadIndex];
                }

                String testFind = null;
                // Trigrams are added only once per term per dictionary. A term already known on
                // another thread gets its trigrams again from this thread and is deduplicated
                // later.
                if (!localTermsDict.TryGetValue(termHash, out testFind))
                {
                    // Text and trigrams are stored once per dictionary; later occurrences of the
                    // term only touch its occurrence entry.
                    localTermsDict.Add(termHash, term);
                    if (this.ScanProcessSynchronizer != null && this.ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.WaitSecondsAndThrowInterrupt)
                    {
                        IndexStatusTypes savedIndexStatus = this.indexStatusType;
                        this.indexStatusType = IndexStatusTypes.Ready;
                        WaitForProcessingToContinue();
                        this.indexStatusType = savedIndexStatus;
                    }
                    AddTermAspectsToIndex(termHash, term, threadIndex, asMultiThread, sortListsImmediately);
                }

                DocOccurrencesAbstract localDocOccurrAbstract = null;
                UInt16 realPosWithinDoc = termIndexInDoc;
                // Without proximity, positions are not kept. The value 1 is passed as the starting
                // occurrence count of the single profile.
                if (this.ignoreProximity)
                {
                    realPosWithinDoc = 1;
                }

                // Initial capacity of the position list. Example: a sixth position reallocates the
                // list.
                Byte lenOfPosList = 5;
                if (this.ignoreProximity)
                {
                    lenOfPosList = 1;
                }

                if (this.ScanProcessSynchronizer != null && this.ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.WaitSecondsAndThrowInterrupt)
                {
                    IndexStatusTypes savedIndexStatus = this.indexStatusType;
                    this.indexStatusType = IndexStatusTypes.Ready;
                    WaitForProcessingToContinue();
                    this.indexStatusType = savedIndexStatus;
                }

                if (!localTermOccurrDict.TryGetValue(termHash, out localDocOccurrAbstract))
                {
                    DocOccurrencesAbstract newDocOccurrAbs = null;
                    if (this.ignoreProximity)
                    {
                        // A new entry starts with one record and room for 10 documents.
                        newDocOccurrAbs = new DocOccurrencesSingleProfile();
                        ((DocOccurrencesSingleProfile)newDocOccurrAbs).ListOfOccurrences = new List<OccurrenceProfileAbstract>(10);
                        SingleProfileOccurrence localSingleProfile = new SingleProfileOccurrence(docId, realPosWithinDoc, isInTitle, isInSubTitle, isInHeadingOrStandalone,
                            isInBulletOrNumbered, isHighlighted, isBold, isItalic, isSpecialColor, isInHyperLink);
                        ((DocOccurrencesSingleProfile)newDocOccurrAbs).ListOfOccurrences.Add(localSingleProfile);
                    }
                    else
                    {
                        newDocOccurrAbs = new DocOccurrencesMultiProfile();
                        ((DocOccurrencesMultiProfile)newDocOccurrAbs).ListOfOccurrences = new List<OccurrenceProfileAbstract>(10);
                        MultiProfileOccurrence localMultiProfile = new MultiProfileOccurrence(docId, isInTitle, isInSubTitle, isInHeadingOrStandalone,
                            isInBulletOrNumbered, isHighlighted, isBold, isItalic, isSpecialColor, isInHyperLink);
                        localMultiProfile.DocId = docId;
                        localMultiProfile.PositionsInDoc = new List<UInt16>(lenOfPosList);
                        localMultiProfile.PositionsInDoc.Add(realPosWithinDoc);
                        ((DocOccurrencesMultiProfile)newDocOccurrAbs).ListOfOccurrences.Add(localMultiProfile);
                    }
                    // The entry is added before the optional sort; with a single record the sort
                    // leaves it unchanged.
                    localTermOccurrDict.Add(termHash, newDocOccurrAbs);

                    // With sortListsImmediately set, each insert keeps the list ordered, so
                    // searches stay valid without FinalizeIndex at the cost of a sort per new
                    // document.
                    if (sortListsImmediately)
                    {
                        newDocOccurrAbs.ListOfOccurrences.Sort(this.occurComparer);
                    }
                }
                else
                {
                    if (this.ignoreProximity)
                    {
                        DocOccurrencesSingleProfile localSinglePofile = (DocOccurrencesSingleProfile)localDocOccurrAbstract;

                        // Only the last entry is compared. If a document id arrives after a higher
                        // one, its occurrences form a second entry instead of merging.
                        SingleProfileOccurrence localSingleItem = (SingleProfileOccurrence)localSinglePofile.ListOfOccurrences[localSinglePofile.ListOfOccurrences.Count - 1];

                        // Example: a term seen three times in document 7, with no other document
                        // in between, leaves one record with count 3. With proximity it leaves one
                        // record with positions [4, 9, 15].
                        if (localSingleItem.DocId == docId)
                        {
                            // Style flags only ever switch on. An occurrence without a style never
                            // clears a flag set by an earlier occurrence in the same document.
                            localSingleItem.CountOfOccurrences = (ushort)(localSingleItem.CountOfOccurrences + 1);
                            if (isInTitle)
                            {
                                localSingleItem.IsInTitle = true;
                            }
                            if (isInSubTitle)
                            {
                                localSingleItem.IsInSubTitle = true;
                            }
                            if (isInHeadingOrStandalone)
                            {
                                localSingleItem.IsInHeadingOrStandAlonePhrase = true;
                            }
                            if (isInBulletOrNumbered)
                            {
                                localSingleItem.IsInBulletOrNumberedItem = true;
                            }
                            if (isHighlighted)
                            {
                                localSingleItem.IsHighlighted = true;
                            }
                            if (isBold)
                            {
                                localSingleItem.IsBold = true;
                            }
                            if (isItalic)
                            {
                                localSingleItem.IsItalic = true;
                            }
                            if (isSpecialColor)
                            {
                                localSingleItem.IsSpecialColor = true;
                            }
                            if (isInHyperLink)
                            {
                                localSingleItem.IsInHyperLink = true;
                            }
                        }
                        else
                        {
                            // A new document starts a new record, whose flags come only from this
                            // occurrence.
                            localSingleItem = new SingleProfileOccurrence(docId, realPosWithinDoc, isInTitle, isInSubTitle, isInHeadingOrStandalone,
                            isInBulletOrNumbered, isHighlighted, isBold, isItalic, isSpecialColor, isInHyperLink);

                            // Appended at the end. Without sortListsImmediately the list may be
                            // out of order until SortAllLists runs.
                            localSinglePofile.ListOfOccurrences.Add(localSingleItem);

                            if (sortListsImmediately)
                            {
                                localSinglePofile.ListOfOccurrences.Sort(this.occurComparer);
                            }
                        }
                    }
                    else
                    {
                        DocOccurrencesMultiProfile localMultiProfile = (DocOccurrencesMultiProfile)localDocOccurrAbstract;
                        // The same last-record rule as the single-profile branch.
                        MultiProfileOccurrence localMultiItem = (MultiProfileOccurrence)localMultiProfile.ListOfOccurrences[localMultiProfile.ListOfOccurrences.Count - 1];
                        if (localMultiItem.DocId == docId)
                        {
                            // Positions are appended in scan order within the document.
                            localMultiItem.PositionsInDoc.Add(realPosWithinDoc);
                            if (isInTitle)
                            {
                                localMultiItem.IsInTitle = true;
                            }
                            if (isInSubTitle)
                            {
                                localMultiItem.IsInSubTitle = true;
                            }
                            if (isInHeadingOrStandalone)
                            {
                                localMultiItem.IsInHeadingOrStandAlonePhrase = true;
                            }
                            if (isInBulletOrNumbered)
                            {
                                localMultiItem.IsInBulletOrNumberedItem = true;
                            }
                            if (isHighlighted)
                            {
                                localMultiItem.IsHighlighted = true;
                            }
                            if (isBold)
                            {
                                localMultiItem.IsBold = true;
                            }
                            if (isItalic)
                            {
                                localMultiItem.IsItalic = true;
                            }
                            if (isSpecialColor)
                            {
                                localMultiItem.IsSpecialColor = true;
                            }
                            if (isInHyperLink)
                            {
                                localMultiItem.IsInHyperLink = true;
                            }
                        }
                        else
                        {
                            localMultiItem = new MultiProfileOccurrence(docId, isInTitle, isInSubTitle, isInHeadingOrStandalone,
                                isInBulletOrNumbered, isHighlighted, isBold, isItalic, isSpecialColor, isInHyperLink);
                            localMultiItem.PositionsInDoc = new List<UInt16>(lenOfPosList);
                            localMultiItem.PositionsInDoc.Add(realPosWithinDoc);

                            localMultiProfile.ListOfOccurrences.Add(localMultiItem);

                            if (sortListsImmediately)
                            {
                                localMultiProfile.ListOfOccurrences.Sort(this.occurComparer);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Plain text is not handled and returns null. Only Word XML is parsed.
        /// </summary>
        public ICollection<UniqueDocumentTerm> GetRelevantTermsFromDocument(String xmlDoc, IndexItemTypes docType, Int32 maxTermsToExtract, Boolean extractAllSpecialLocationTerms, Boolean numericsAllowed)
        {
            ICollection<UniqueDocumentTerm> terms = null;

            // Any docType other than WordOpenXML also yields null.
            switch (docType)
            {
                case IndexItemTypes.WordOpenXML:
                    // The callee only reads the ref arguments and never changes them.
                    terms = GetRelevantTermsWordOpenXML(ref xmlDoc, ref maxTermsToExtract, ref extractAllSpecialLocationTerms, numericsAllowed);
                    break;

                case IndexItemTypes.PlainText:
                    break;
            }
            return terms;
        }

        /// <summary>
        /// Same scanner as AddWordOpenXMLDocument, but it collects distinct terms for one document
        /// instead of writing to the index. maxTermsToExtract of 0 means no limit.
        /// </summary>
        private ICollection<UniqueDocumentTerm> GetRelevantTermsWordOpenXML(ref String xmlDoc, ref Int32 maxTermsToExtract, ref Boolean extractAllSpecialLocationTerms, Boolean numericsAllowed)
        {
            // Keyed by term hash, so repeats of a term in the document merge into one entry with a
            // running count.
            Dictionary<Int32, UniqueDocumentTerm> termsList = new Dictionary<Int32, UniqueDocumentTerm>(1000);
            String piece = String.Empty;
            UInt16 posInDoc = 0;
            Int32 termsIndexedInDoc = 0;
            String possibleFoundHeadingTerm = null;
            Int32 lastSetOn = 0;
            Int32 hotContentCondition = 0;
            StringBuilder tagBuilder = null;
            StringBuilder tagBuilder2 = null;
            DocumentAspectTypes docType = DocumentAspectTypes.NON;
            StringBuilder localBuilder = new StringBuilder(20);
            Boolean textRunEndFound = false;
            Boolean inXMLTag = false;
            Boolean isPowerPointHall = false;
            Boolean inContents = false;
            Boolean needsToHaveListStarted = false;
            Boolean isTitle = false;
            Boolean overRideText = false;
            Boolean isBlackText = false;
            Boolean isHighlightedTextBlock = false;
            Boolean isBoldText = false;
            Boolean isItalicText = false;
            Boolean isSpecialColorText = false;
            Boolean isSubTitle = false;
            Boolean isHeading = false;
            Boolean isBulletOrListItem = false;
            Boolean isHotLink = false;


            // The text is not passed through NormalizeText here, so the caller must supply it
            // already uppercased. Otherwise "</W:T>" and the style names are never matched.
            for (Int32 ind = 0; ind < xmlDoc.Length; ind++)
            {
                piece = xmlDoc.Substring(ind, 1);


                if (this.ScanProcessSynchronizer != null && this.ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.WaitSecondsAndThrowInterrupt)
                {
                    IndexStatusTypes savedIndexStatus = this.indexStatusType;
                    this.indexStatusType = IndexStatusTypes.Ready;
                    WaitForProcessingToContinue();
                    this.indexStatusType = savedIndexStatus;
                }

                // From here to the run reader the scan matches AddWordOpenXMLDocument step for
                // step; only what happens to an accepted term differs.
                if (piece == "<")
                {
                    inXMLTag = true;
                    Boolean isClosingTag = xmlDoc.Substring(ind, 2) == "</";
                    tagBuilder = new StringBuilder(10);
                    tagBuilder.Append(piece);
                    piece = String.Empty;
                    while (piece != " " && piece != ">" && ind < xmlDoc.Length)
                    {
                        ind++;
                        if (ind < xmlDoc.Length)
                        {
                            piece = xmlDoc.Substring(ind, 1);
                            tagBuilder.Append(piece);
                        }
                    }

                    if (tagBuilder.Length > 0)
                    {
                        docType = FileOperationsCommon.GetXMLTagType(tagBuilder.ToString(), out inXMLTag);
                    }
                }
                else if (piece == ">")
                {
                    inXMLTag = false;
                    if (isPowerPointHall)
                    {
                        docType = DocumentAspectTypes.XMLTag;
                    }

                    if (overRideText)
                    {
                        overRideText = false;
                    }
                }
                else if (piece != " " && ind != xmlDoc.Length - 1 && piece == "\"")
                {
                    if (inContents || overRideText)
                    {
                        if (inXMLTag)
                        {
                            piece = String.Empty;
                            tagBuilder2 = new StringBuilder(10);
                            while (piece != "\"" && ind < xmlDoc.Length)
                            {
                                ind++;
                                if (ind < xmlDoc.Length)
                                {
                                    piece = xmlDoc.Substring(ind, 1);
                                    if (piece != "\"")
                                    {
                                        tagBuilder2.Append(piece);
                                    }
                                }
                            }
                        }
                    }
                }


                if (docType != DocumentAspectTypes.NonIndexedRawTextNode)
                {
                    if (docType == DocumentAspectTypes.CloseXMLTagCommitText)
                    {
                        inXMLTag = false;
                        isHighlightedTextBlock = false;
                        isTitle = false;
                        isSubTitle = false;
                        isHeading = false;
                        isBulletOrListItem = false;
                        isBoldText = false;
                        isSpecialColorText = false;
                        isItalicText = false;
                        isHotLink = false;
                        hotContentCondition++;
                    }
                    else if (docType == DocumentAspectTypes.OpenXMLTag && !inXMLTag)
                    {
                        needsToHaveListStarted = true;
                        overRideText = false;
                    }
                    else if (docType == DocumentAspectTypes.OpenXMLTag && inXMLTag != false)
                    {
                        overRideText = true;
                    }
                    else if (docType == DocumentAspectTypes.CloseXMLTag)
                    {
                        needsToHaveListStarted = false;
                    }
                    else if (docType == DocumentAspectTypes.WordContentStart)
                    {
                        inContents = true;
                    }
                    else if (docType == DocumentAspectTypes.WordContentEnd)
                    {
                        inContents = false;
                        isBlackText = false;
                        isItalicText = false;
                        isHighlightedTextBlock = false;
                        isBoldText = false;
                        isSpecialColorText = false;
                        isTitle = false;
                        isSubTitle = false;
                        isHeading = false;
                        isBulletOrListItem = false;
                        isHotLink = false;
                    }
                    else if (docType == DocumentAspectTypes.ItalicText)
                    {
                        isItalicText = true;
                    }
                    else if (docType == DocumentAspectTypes.HighlightedText)
                    {
                        isHighlightedTextBlock = true;
                    }
                    else if (docType == DocumentAspectTypes.BoldTextText)
                    {
                        isBoldText = true;
                    }
                    else if (docType == DocumentAspectTypes.SpecialColorText)
                    {
                        isSpecialColorText = true;
                        isBlackText = true;
                    }
                    else if (isBlackText && inXMLTag != false && tagBuilder2 != null && tagBuilder2.ToString() == "000000")
                    {
                        isSpecialColorText = false;
                        isBlackText = false;
                    }
                    else if (inContents && tagBuilder2 != null && tagBuilder2.ToString() == "TITLE")
                    {
                        isTitle = true;
                    }
                    else if (inContents && tagBuilder2 != null && tagBuilder2.ToString() == "SUBTITLE")
                    {
                        isSubTitle = true;
                    }
                    else if (inContents && tagBuilder2 != null && tagBuilder2.ToString().Contains("HEADING"))
                    {
                        isHeading = true;
                    }
                    else if (inContents && tagBuilder2 != null && tagBuilder2.ToString() == "LISTPARAGRAPH")
                    {
                        isBulletOrListItem = true;
                    }
                    else if (inContents && tagBuilder2 != null && tagBuilder2.ToString() == "HYPERLINK")
                    {
                        isHotLink = true;
                    }
                    else if (docType == DocumentAspectTypes.PresentationNotes)
                    {
                        isPowerPointHall = true;
                    }
                    else if (docType == DocumentAspectTypes.PresentationNotesEnd)
                    {
                        isPowerPointHall = false;
                    }
                }

                if (this.ScanProcessSynchronizer != null && this.ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.WaitSecondsAndThrowInterrupt)
                {
                    IndexStatusTypes savedIndexStatus = this.indexStatusType;
                    this.indexStatusType = IndexStatusTypes.Ready;
                    WaitForProcessingToContinue();
                    this.indexStatusType = savedIndexStatus;
                }

                if (needsToHaveListStarted)
                {
                    Int32 localCharIndex = 0;
                    while (!textRunEndFound && ind + 1 < xmlDoc.Length)
                    {
                        {
                            if (this.ScanProcessSynchronizer != null && this.ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.WaitSecondsAndThrowInterrupt)
                            {
                                IndexStatusTypes savedIndexStatus = this.indexStatusType;
                                this.indexStatusType = IndexStatusTypes.Ready;
                                WaitForProcessingToContinue();
                                this.indexStatusType = savedIndexStatus;
                            }

                            ind++;
                            piece = xmlDoc.Substring(ind, 1);
                            if (piece == "<" && xmlDoc.Substring(ind, 6) == "</W:T>")
                            {
                                textRunEndFound = true;
                                needsToHaveListStarted = false;
                                ind = ind + 5;
                            }

                            if (!textRunEndFound && ind < xmlDoc.Length)
                            {
                                if (!TermDilimiters.Contains(piece))
                                {
                                    if (localCharIndex == 0 && hotContentCondition == lastSetOn && !String.IsNullOrEmpty(possibleFoundHeadingTerm))
                                    {
                                        localBuilder.Append(possibleFoundHeadingTerm);
                                    }
                                    localBuilder.Append(piece);
                                }
                                else
                                {
                                    if (localCharIndex == 0 && hotContentCondition == lastSetOn && !String.IsNullOrEmpty(possibleFoundHeadingTerm))
                                    {
                                        localBuilder.Append(possibleFoundHeadingTerm);
                                    }
                                    String term = localBuilder.ToString().Trim();
                                    if (!String.IsNullOrEmpty(term))
                                    {
                                        if (!overRideText)
                                        {
                                            posInDoc++;
                                            Boolean isAllowed = IsAllowedTerm(term, ref numericsAllowed);
                                            if (isAllowed)
                                            {
                                                Int32 termHash = ValueHasherGeneric.GetHashAsIntUnicode(term, String.Empty);
                                                Interlocked.Increment(ref this.totalTermsScanned);

                                                if (!this.mostFrequentTermsToIgnore.Contains(termHash))
                                                {
                                                    termsIndexedInDoc++;
                                                    // Beyond the limit, only terms in title, subtitle,
                                                    // heading, highlighted, bold or italic text are
                                                    // kept, and only when extractAllSpecialLocationTerms
                                                    // is true.
                                                    if (maxTermsToExtract == 0 || termsIndexedInDoc <= maxTermsToExtract || (extractAllSpecialLocationTerms && (isTitle || isSubTitle || isHeading || isHighlightedTextBlock || isBoldText || isItalicText)))
                                                    {
                                                        UniqueDocumentTerm foundUniqueTerm = null;
                                                        // The first occurrence copies the current style
                                                        // flags; later ones only switch flags on, as in
                                                        // AddTermToIndex.
                                                        if (!termsList.TryGetValue(termHash, out foundUniqueTerm))
                                                        {
                                                            foundUniqueTerm = new UniqueDocumentTerm();
                                                            foundUniqueTerm.Term = term;
                                                            foundUniqueTerm.TermHash = termHash;
                                                            foundUniqueTerm.OccurrenceCountThisDoc = 1;
                                                            foundUniqueTerm.InTitle = isTitle;
                                                            foundUniqueTerm.InSubTitle = isSubTitle;
                                                            foundUniqueTerm.InHeading = isHeading;
                                                            foundUniqueTerm.InBulletOrList = isBulletOrListItem;
                                                            foundUniqueTerm.IsBold = isBoldText;
                                                            foundUniqueTerm.IsColored = isSpecialColorText;
                                                            foundUniqueTerm.IsHighlighted = isHighlightedTextBlock;
                                                            foundUniqueTerm.IsHyperLink = isHotLink;
                                                            foundUniqueTerm.IsItalic = isItalicText;
                                                            termsList.Add(termHash, foundUniqueTerm);
                                                        }
                                                        else
                                                        {
                                                            foundUniqueTerm.OccurrenceCountThisDoc += 1;
                                                            if (isTitle)
                                                            {
                                                                foundUniqueTerm.InTitle = true;
                                                            }
                                                            if (isSubTitle)
                                                            {
                                                                foundUniqueTerm.InSubTitle = true;
                                                            }
                                                            if (isHeading)
                                                            {
                                                                foundUniqueTerm.InHeading = true;
                                                            }
                                                            if (isBulletOrListItem)
                                                            {
                                                                foundUniqueTerm.InBulletOrList = true;
                                                            }
                                                            if (isBoldText)
                                                            {
                                                                foundUniqueTerm.IsBold = true;
                                                            }
                                                            if (isSpecialColorText)
                                                            {
                                                                foundUniqueTerm.IsColored = true;
                                                            }
                                                            if (isHighlightedTextBlock)
                                                            {
                                                                foundUniqueTerm.IsHighlighted = true;
                                                            }
                                                            if (isHotLink)
                                                            {
                                                                foundUniqueTerm.IsHyperLink = true;
                                                            }
                                                            if (isItalicText)
                                                            {
                                                                foundUniqueTerm.IsItalic = true;
                                                            }
                                                        }

                                                        // Here the held term is cleared only when a term is
                                                        // stored, not for every delimiter-ended term as in
                                                        // the indexing scanner.
                                                        possibleFoundHeadingTerm = null;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    localBuilder.Clear();
                                }
                            }
                            else
                            {
                                if (localBuilder != null && localBuilder.Length > 0 && !String.IsNullOrEmpty(localBuilder.ToString().Trim()))
                                {
                                    String term = localBuilder.ToString().Trim();
                                    if (!String.IsNullOrEmpty(term))
                                    {
                                        if (!overRideText)
                                        {
                                            posInDoc++;
                                            Boolean isAllowed = IsAllowedTerm(term, ref numericsAllowed);
                                            if (isAllowed)
                                            {
                                                Int32 termHash = ValueHasherGeneric.GetHashAsIntUnicode(term, String.Empty);
                                                Interlocked.Increment(ref this.totalTermsScanned);
                                                if (!this.mostFrequentTermsToIgnore.Contains(termHash))
                                                {
                                                    termsIndexedInDoc++;
                                                    if (maxTermsToExtract == 0 || termsIndexedInDoc <= maxTermsToExtract || (extractAllSpecialLocationTerms && (isTitle || isSubTitle || isHeading || isHighlightedTextBlock || isBoldText || isItalicText)))
                                                    {
                                                        // Held-back terms follow the same rule as in
                                                        // indexing, but stored terms go to the local map
                                                        // instead of the index.
                                                        Boolean toSuppressDueToBkStart = false;
                                                        if (ind + 30 < xmlDoc.Length)
                                                        {
                                                            if (textRunEndFound)
                                                            {
                                                                if (xmlDoc.Substring(ind, 30).Contains("BOOKMARKSTART"))
                                                                {
                                                                    toSuppressDueToBkStart = true;
                                                                }
                                                                else if (term.Length <= 3) //Bulk of times when we see BK start, it seems like a three char term we might never use elsewhere.  Removing it preventatively saves us major bytes later.
                                                                {
                                                                    toSuppressDueToBkStart = true;
                                                                }
                                                            }
                                                        }

                                                        if (!toSuppressDueToBkStart)
                                                        {
                                                            UniqueDocumentTerm foundUniqueTerm = null;
                                                            if (!termsList.TryGetValue(termHash, out foundUniqueTerm))
                                                            {
                                                                foundUniqueTerm = new UniqueDocumentTerm();
                                                                foundUniqueTerm.Term = term;
                                                                foundUniqueTerm.TermHash = termHash;
                                                                foundUniqueTerm.OccurrenceCountThisDoc = 1;
                                                                foundUniqueTerm.InTitle = isTitle;
                                                                foundUniqueTerm.InSubTitle = isSubTitle;
                                                                foundUniqueTerm.InHeading = isHeading;
                                                                foundUniqueTerm.InBulletOrList = isBulletOrListItem;
                                                                foundUniqueTerm.IsBold = isBoldText;
                                                                foundUniqueTerm.IsColored = isSpecialColorText;
                                                                foundUniqueTerm.IsHighlighted = isHighlightedTextBlock;
                                                                foundUniqueTerm.IsHyperLink = isHotLink;
                                                                foundUniqueTerm.IsItalic = isItalicText;
                                                                termsList.Add(termHash, foundUniqueTerm);
                                                            }
                                                            else
                                                            {
                                                                foundUniqueTerm.OccurrenceCountThisDoc += 1;
                                                                if (isTitle)
                                                                {
                                                                    foundUniqueTerm.InTitle = true;
                                                                }
                                                                if (isSubTitle)
                                                                {
                                                                    foundUniqueTerm.InSubTitle = true;
                                                                }
                                                                if (isHeading)
                                                                {
                                                                    foundUniqueTerm.InHeading = true;
                                                                }
                                                                if (isBulletOrListItem)
                                                                {
                                                                    foundUniqueTerm.InBulletOrList = true;
                                                                }
                                                                if (isBoldText)
                                                                {
                                                                    foundUniqueTerm.IsBold = true;
                                                                }
                                                                if (isSpecialColorText)
                                                                {
                                                                    foundUniqueTerm.IsColored = true;
                                                                }
                                                                if (isHighlightedTextBlock)
                                                                {
                                                                    foundUniqueTerm.IsHighlighted = true;
                                                                }
                                                                if (isHotLink)
                                                                {
                                                                    foundUniqueTerm.IsHyperLink = true;
                                                                }
                                                                if (isItalicText)
                                                                {
                                                                    foundUniqueTerm.IsItalic = true;
                                                                }
                                                            }
                                                        }

                                                        if (toSuppressDueToBkStart)
                                                        {
                                                            possibleFoundHeadingTerm = term;
                                                            lastSetOn = hotContentCondition;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    localBuilder.Clear();
                                }
                            }
                            localCharIndex++;
                        }
                    }
                    isTitle = false;
                }

                if (tagBuilder2 != null && tagBuilder2.Length > 0)
                {
                    tagBuilder2 = null;
                }

                if (docType != DocumentAspectTypes.NON)
                {
                    docType = DocumentAspectTypes.NON;
                }

                if (docType == DocumentAspectTypes.NonIndexedRawTextNode && !inXMLTag)
                {
                    needsToHaveListStarted = false;
                }

                textRunEndFound = false;
            }

            // Stays null when no term passed.
            List<UniqueDocumentTerm> terms = null;

            if (termsList.Count > 0)
            {
                terms = new List<UniqueDocumentTerm>(termsList.Count);

                // Frequencies are filled only now, once every occurrence is counted, because
                // FrequencyThisDoc needs the final number of distinct terms.
                foreach (UniqueDocumentTerm termItem in termsList.Values)
                {
                    // Divides by the number of distinct terms, not by total occurrences. Example:
                    // 3 occurrences among 50 distinct terms gives 0.06.
                    termItem.FrequencyThisDoc = (Double)termItem.OccurrenceCountThisDoc / (Double)termsList.Count;
                    // Uses the loaded index, so a term not indexed yet gets 0.
                    termItem.FrequencyOverDocs = GetTermFrequency(termItem.TermHash);
                    terms.Add(termItem);
                }
                terms.Sort(new UniqueDocTermsSortByRelevance());
            }
            // Returns null when no term passes, never an empty list.
            return terms;
        }

        /// <summary>
        /// Merges one updated document's occurrences into the main index. Existing lists must be
        /// sorted, because the binary search relies on it.
        /// </summary>
        private void ProcessTempTermOccurrenceUpdates(UInt32 docId)
        {
            Boolean addedItemOutOfOrder = false;
            // An update that accepted no terms leaves the index unchanged.
            if (this.updateTermOccurrencesDict == null || this.updateTermOccurrencesDict.Count < 1)
            {
                return;
            }

            if (this.ScanProcessSynchronizer != null && this.ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.WaitSecondsAndThrowInterrupt)
            {
                IndexStatusTypes savedIndexStatus = this.indexStatusType;
                this.indexStatusType = IndexStatusTypes.Ready;
                WaitForProcessingToContinue();
                this.indexStatusType = savedIndexStatus;
            }


            // Term texts and trigrams were already written during the scan, because updates run on
            // slot 0 without multithreading; only occurrences are merged here.
            foreach (KeyValuePair<Int32, DocOccurrencesAbstract> localDocOccurrAbstract in this.updateTermOccurrencesDict)
            {
                if (this.ScanProcessSynchronizer != null && this.ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.WaitSecondsAndThrowInterrupt)
                {
                    IndexStatusTypes savedIndexStatus = this.indexStatusType;
                    this.indexStatusType = IndexStatusTypes.Ready;
                    WaitForProcessingToContinue();
                    this.indexStatusType = savedIndexStatus;
                }

                // Each term in the per-document dictionary holds exactly one occurrence, because
                // the dictionary is recreated for every document.
                if (localDocOccurrAbstract.Value.ListOfOccurrences.Count > 1 || localDocOccurrAbstract.Value.ListOfOccurrences.Count < 1)
                {
                    throw new Exception("There should never be more than or less than 1 occurrence in the ListOfOccurrences for a term in the Temp updateTermOccurrencesDict.");
                }

                DocOccurrencesAbstract existItem = null;
                // A term new to the index adopts the temporary entry together with its one-record
                // list.
                if (!this.termsWithinDocsDict.TryGetValue(localDocOccurrAbstract.Key, out existItem))
                {
                    this.termsWithinDocsDict.Add(localDocOccurrAbstract.Key, localDocOccurrAbstract.Value);
                }
                else
                {
                    // Found means the document was already indexed for this term, so its entry is
                    // replaced in place.
                    Int32 foundIndex = existItem.ListOfOccurrences.BinarySearch(localDocOccurrAbstract.Value.ListOfOccurrences[0], this.occurComparer);
                    // Example with document ids [3, 8, 12]: updating 8 replaces the record at
                    // index 1, adding 15 appends it, and adding 5 appends it and re-sorts to [3,
                    // 5, 8, 12].
                    if (foundIndex > -1)
                    {
                        existItem.ListOfOccurrences[foundIndex] = localDocOccurrAbstract.Value.ListOfOccurrences[0];
                    }
                    else
                    {
                        // A new document id smaller than the current last one forces a resort.
                        // Appending at the end is enough otherwise.
                        if (docId < existItem.ListOfOccurrences[existItem.ListOfOccurrences.Count - 1].DocId)
                        {
                            addedItemOutOfOrder = true;
                        }
                        existItem.ListOfOccurrences.Add(localDocOccurrAbstract.Value.ListOfOccurrences[0]);
                        if (addedItemOutOfOrder)
                        {
                            existItem.ListOfOccurrences.Sort(this.occurComparer);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Builds padded trigrams for fuzzy lookup. Example: "CAT" gives "_CA", "CAT" and "AT_". A
        /// one-letter term "A" gives only "_A_".
        /// </summary>
        private void AddTermAspectsToIndex(Int32 termHash, String term, Int32 threadIndex, Boolean asMultiThread, Boolean sortListsImmediately)
        {
            String charAtI = null;
            String charBeforeI = null;
            String charAfterI = null;
            StringBuilder aspectBuilder = null;
            for (Int32 ind = 0; ind < term.Length; ind++)
            {
                charAtI = term.Substring(ind, 1);
                if (ind > 0)
                {
                    charBeforeI = term.Substring(ind - 1, 1);
                }
                else
                {
                    charBeforeI = "_";
                }

                if (ind < term.Length - 1)
                {
                    charAfterI = term.Substring(ind + 1, 1);
                }
                else
                {
                    charAfterI = "_";
                }
                // Each slice is exactly three characters for any term length. Example: "AT" gives
                // "_AT" and "AT_".
                aspectBuilder = new StringBuilder(3);
                aspectBuilder.Append(charBeforeI);
                aspectBuilder.Append(charAtI);
                aspectBuilder.Append(charAfterI);

                String aspectAsString = aspectBuilder.ToString();

                // Hashed to 16 bits, so unrelated trigrams can share one list.
                UInt16 termAspectHash = ValueHasherGeneric.GetHashAsUShortEnglish(aspectAsString);

                if (this.ScanProcessSynchronizer != null && this.ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.WaitSecondsAndThrowInterrupt)
                {
                    IndexStatusTypes savedIndexStatus = this.indexStatusType;
                    this.indexStatusType = IndexStatusTypes.Ready;
                    WaitForProcessingToContinue();
                    this.indexStatusType = savedIndexStatus;
                }

                Dictionary<UInt16, List<Int32>> localTermAspectsDict = null;
                // Must choose the same target as AddTermToIndex, otherwise trigrams and term
                // entries end up in different dictionaries.
                if (!asMultiThread && threadIndex == 0)
                {
                    localTermAspectsDict = this.termAspectToTermsDict;
                }
                else
                {
                    localTermAspectsDict = this.termAspectToTermsDictByThread[threadIndex];
                }


                List<Int32> foundList = null;
                if (!localTermAspectsDict.TryGetValue(termAspectHash, out foundList))
                {
                    // New lists start with room for 100 hashes; FreeUnusedMemoryAllocations trims
                    // them later.
                    foundList = new List<Int32>(100);
                    foundList.Add(termHash);
                    localTermAspectsDict.Add(termAspectHash, foundList);
                }
                else
                {
                    // Only consecutive duplicates are avoided here. Sorting after each add means a
                    // repeat that is not the largest can still be appended, and
                    // SortTermAspectsToTermsLists removes it later.
                    if (foundList[(foundList.Count - 1)] != termHash)
                    {
                        foundList.Add(termHash);
                        foundList.Sort();
                    }
                }
            }
        }

        private void AddDocumentTextToIndex(String documentText, UInt32 docId, UInt16 startPosInDoc, Boolean isHeading)
        {
            return;
        }

        private void AddDocumentTermToIndex(String termToAdd, UInt32 docId, UInt16 posInDoc, Boolean isHeading)
        {
            return;
        }

        private List<ParsedTerm> ParseTermsFromText(String text)
        {
            return null;
        }

        private String NormalizeTerm(String term)
        {
            return null;
        }

        private List<String> ParseTermsFromLongCompactPhrase(String compactPhrase)
        {
            return null;
        }

        #endregion Private Methods

        #region Private Properties
        /// <summary>
        /// Sets how many batches InitializeIndex creates up front.
        /// </summary>
        private Int32 batchProcessThreadCount = 1;
        private Int32 initialThreadBatchSize = 1;
        /// <summary>
        /// The thread count used for queries that pass numThreads below 1.
        /// </summary>
        private Int32 searchProcessThreadCount = 1;
        /// <summary>
        /// Orders occurrences by document, which every binary search and order check in this class
        /// depends on.
        /// </summary>
        private OccurrenceProfileAbstractComparerAsc occurComparer = new OccurrenceProfileAbstractComparerAsc();
        /// <summary>
        /// A public field that stays null unless a caller assigns it. Every pause check tests for
        /// null first, so without a synchronizer nothing ever pauses.
        /// </summary>
        public ProcessSynchronizer ScanProcessSynchronizer;
        /// <summary>
        /// May be null; WaitForProcessingToContinue then waits only on the synchronizer's state.
        /// </summary>
        private GetShouldTerminateProcessingDelegate getShouldTerminateProcessingCallback;
        /// <summary>
        /// -1 means no default per-document term limit. An override of 0 also lifts the limit.
        /// </summary>
        private volatile Int32 limitToTopNTerms = -1;
        /// <summary>
        /// All allowances start true, which matches allowNoneButTop starting false, the value
        /// ToggleAllowNoneButTop would compute.
        /// </summary>
        private volatile Boolean allowSubTitles = true;
        private volatile Boolean allowHeadings = true;
        private volatile Boolean allowHighlighted = true;
        private volatile Boolean allowBold = true;
        private volatile Boolean allowItalic = true;
        private String indexName;
        private WordDomainReferenceSet langRef;
        private HashSet<String> irregularCharCombos = new HashSet<String>();
        private HashSet<String> termsAllowedExplicit = new HashSet<String>();
        /// <summary>
        /// A per-document scratch map for updates, replaced at the start of every updated document
        /// and read by ProcessTempTermOccurrenceUpdates. It is shared instance state, so updates
        /// have to run one at a time.
        /// </summary>
        private Dictionary<Int32, DocOccurrencesAbstract> updateTermOccurrencesDict;
        private NotifyItemContentIndexedDelegate notifyItemContentIndexedCallback;
        /// <summary>
        /// Volatile, so status writes made on batch threads are visible to other threads without a
        /// lock.
        /// </summary>
        private volatile IndexStatusTypes indexStatusType;
        /// <summary>
        /// Set by the thread merging into the main dictionaries; other batch threads sleep on it
        /// before they take lockObj.
        /// </summary>
        private volatile Boolean threadIsAppendingMainDictionaries;
        /// <summary>
        /// Static, so batch merges of every instance in the process serialize on it.
        /// </summary>
        private static readonly Object lockObj = new Object();
        /// <summary>
        /// Both counters change through Interlocked.Increment, because batch threads raise them at
        /// the same time.
        /// </summary>
        private Int32 totalTermsIndexed;
        private Int32 totalTermsScanned;
        /// <summary>
        /// Volatile like the style flags, so a change made on another thread is seen by the next
        /// term processed.
        /// </summary>
        private volatile Boolean ignoreProximity;
        private volatile Boolean allowNoneButTop;
        private volatile Boolean allowNumericTerms;

        /// <summary>
        /// Hashes of langRef's most frequent words, rebuilt by each InitializeIndex.
        /// </summary>
        private HashSet<Int32> mostFrequentTermsToIgnore;
        /// <summary>
        /// Cast from langRef's collection in InitializeIndex and read only by
        /// GetTermContainsCommonSuffixEnglish.
        /// </summary>
        private List<String> commonSuffixes;
        private Dictionary<Int32, Byte> termFrequencyPercent;
        private Dictionary<Int32, Double> lowRelevanceTerms;
        /// <summary>
        /// Main dictionaries, written by direct adds, merges, updates and loads, and read by
        /// searches, exports and the keep-alive lookups.
        /// </summary>
        private Dictionary<Int32, String> termsDict;
        private Dictionary<Int32, DocOccurrencesAbstract> termsWithinDocsDict;

        private Dictionary<UInt16, List<Int32>> termAspectToTermsDict;
        private Int32 documentsIndexedCount;

        /// <summary>
        /// The three per-thread lists below share threadIndex with threadBatches; slot i is written
        /// while batch i is processed.
        /// </summary>
        private List<ThreadBatch> threadBatches;
        private List<Dictionary<Int32, String>> termsDictByThread;
        private List<Dictionary<Int32, DocOccurrencesAbstract>> termsWithinDocsDictByThread;
        private List<Dictionary<UInt16, List<Int32>>> termAspectToTermsDictByThread;

        /// <summary>
        /// The minimum pause in seconds that WaitForProcessingToContinue keeps after the
        /// synchronizer returns to Ready.
        /// </summary>
        public const Double MinimumPauseWaitSeconds = 3;

        /// <summary>
        /// The upper bound for both thread counts and for every thread index check.
        /// </summary>
        private const Int32 MaxNumLogicalProcessors = 320;
        /// <summary>
        /// The starting capacity of each term dictionary, and the dividend for the low-relevance
        /// map's capacity.
        /// </summary>
        private const Int32 NumTermsInLanguage = 50000;
        /// <summary>
        /// The starting capacity of each trigram dictionary.
        /// </summary>
        private const Int32 NumUniqueAspectsInWords = 7000;
        private const String BlankSpace = " ";
        private const String DoubleQuote = "\"";
        /// <summary>
        /// Delimiters used when tokenizing documents. They include quotes, brackets and line
        /// breaks, which query tokenizing does not split on.
        /// </summary>
        private const String TermDilimiters = " .,\t-_()+…{}[]=@!/?<>;~˜:\"|*”&~*#”“\"\r\n\\";
        /// <summary>
        /// Includes the apostrophe, so a lone "'" token in a query is dropped.
        /// </summary>
        private const String SearchIgnoreChars = ".-!*()^%$#@~/<>,;:'";
        private static UTF8Encoding utf8Encoding = new UTF8Encoding(false, false);

        /// <summary>
        /// Initialized at construction, so the first keep-alive touch comes 29 seconds after
        /// creation if no search runs.
        /// </summary>
        private DateTime lastQueryTime = DateTime.Now;

        #endregion Private Properties
    }
}
