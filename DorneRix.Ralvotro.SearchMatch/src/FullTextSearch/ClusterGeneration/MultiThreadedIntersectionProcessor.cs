/*
 * Runs term-document intersection across several ThreadIntersectProcessor workers and merges their
 * output into one sorted list. The caller fills ParallelIntersectSets and then calls
 * RunProcessing. ActivateThreads splits the sets into contiguous index ranges, one per worker.
 * RunProcessing sets a shared event and blocks until the last worker's completion callback sets a
 * second event. HandleProcessingCompleted then resets the counters and clears the input sets.
 * Finally, the per-worker lists in processorResults are merged to one entry per document id and
 * sorted.
 */
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.SearchMatch.FullTextSearch.SortingAndCompare;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DorneRix.Ralvotro.SearchMatch.FullTextSearch.ClusterGeneration
{
    internal class MultiThreadedIntersectionProcessor
    {
        /// <summary>
        /// Input for the next run. It is cleared after each completed or refused run, so the caller
        /// must refill it before every RunProcessing call.
        /// </summary>
        internal List<TermDocumentsIntersectSet> ParallelIntersectSets { get; set; }

        private volatile int runningThreadCount;

        /// <summary>
        /// Incremented atomically from worker threads as they finish, and reset to 0 once the last
        /// one has reported.
        /// </summary>
        private int taskFinishedCount;

        /// <summary>
        /// Number of workers built for the current run; the completion handler compares the
        /// finished count against it.
        /// </summary>
        private volatile int tasksAssignedCount;

        private volatile bool processingSucceeded;

        /// <summary>
        /// Worker count of the current run, at most threadCount. ActivateThreads refuses a new run
        /// while taskFinishedCount is below it.
        /// </summary>
        private int numThreadsToUse;

        internal IntersectProcessorStates State
        {
            get
            {
                return state;
            }

            set
            {
                state = value;
            }
        }

        private volatile IntersectProcessorStates state;

        private byte threadCount;

        private ScoredDocsByProximityAndScoreDesc scoredDocComparer = new ScoredDocsByProximityAndScoreDesc();

        /// <summary>
        /// processingThreads and tokenSources are parallel lists indexed by worker slot. The worker
        /// in slot i gets ProcId i and the token of tokenSources[i].
        /// </summary>
        private List<ThreadIntersectProcessor> processingThreads;

        private List<CancellationTokenSource> tokenSources;

        /// <summary>
        /// Shared with every worker. RunProcessing sets it after all workers are built, and it is
        /// reset when a run completes or is forced off.
        /// </summary>
        private ManualResetEvent signalProcessorsEvent = new ManualResetEvent(false);

        /// <summary>
        /// RunProcessing blocks on this event; HandleProcessingCompleted or ForceThreadDeactivation
        /// sets it.
        /// </summary>
        private ManualResetEvent allProcessesCompletedEvent = new ManualResetEvent(false);

        /// <summary>
        /// One result list per worker slot, shared with the workers and read by RunProcessing after
        /// the wait.
        /// </summary>
        private List<List<FuzzyContentSearchScoredDoc>> processorResults = new List<List<FuzzyContentSearchScoredDoc>>(4);

        /// <summary>
        /// Rejects a count of 0. The count caps how many workers a run uses and sets the initial
        /// capacity of the slot lists.
        /// </summary>
        internal MultiThreadedIntersectionProcessor(byte setThreadCount)
        {
            if (setThreadCount < 1 || setThreadCount > 255)
            {
                throw new ArgumentOutOfRangeException("threadCount");
            }
            else
            {
                this.threadCount = setThreadCount;

                this.taskFinishedCount = 0;

                this.ParallelIntersectSets = new List<TermDocumentsIntersectSet>(100);

                this.processingThreads = new List<ThreadIntersectProcessor>(this.threadCount);

                this.tokenSources = new List<CancellationTokenSource>(this.threadCount);
            }
        }

        /// <summary>
        /// Returns null when there are no sets or the workers cannot be activated; otherwise it
        /// blocks the calling thread until the run completes. A setThreadCount that differs
        /// replaces the stored count for this run and later ones.
        /// </summary>
        internal List<FuzzyContentSearchScoredDoc> RunProcessing(byte setThreadCount, bool fullIntersectRequired, byte proximityDistanceThreshold, IndexerFullTextFuzzy indexToSearch, bool detectProximity, int minTermComboSize, bool setProximityOneForSingleTokenSearch)
        {
            // Cleared first so that lists from a previous run are never merged into this one.
            this.processorResults.Clear();

            if (this.ParallelIntersectSets.Count < 1)
            {
                return null;
            }
            else
            {
                if (setThreadCount != this.threadCount)
                {
                    this.threadCount = setThreadCount;
                }

                this.processingSucceeded = false;

                // The event is reset each run, because the previous run's event was left signalled.
                this.allProcessesCompletedEvent.Reset();

                this.state = IntersectProcessorStates.Busy;

                if (!this.ActivateThreads(fullIntersectRequired, proximityDistanceThreshold, indexToSearch, detectProximity, minTermComboSize, setProximityOneForSingleTokenSearch))
                {
                    this.ParallelIntersectSets.Clear();

                    this.state = IntersectProcessorStates.Available;

                    return null;
                }

                // Released only after ActivateThreads has built every worker and counted it in
                // tasksAssignedCount.
                this.signalProcessorsEvent.Set();

                // This has no timeout: every worker reports back, also one whose set throws.
                this.allProcessesCompletedEvent.WaitOne();

                // COMBINE RESULTS AND RETURN
                Dictionary<uint, FuzzyContentSearchScoredDoc> duplicateFilter = 
                    new Dictionary<uint, FuzzyContentSearchScoredDoc>(500);

                List<FuzzyContentSearchScoredDoc> resultCollect = 
                    new List<FuzzyContentSearchScoredDoc>(500);
                
                // With several lists, one document can appear in more than one of them. The entry
                // with the higher Score wins, and on equal scores the first one seen stays.
                // Example: doc 7 at 0.4 from worker 0 and at 0.9 from worker 1 keeps the 0.9
                // entry.
                if(processorResults.Count > 1)
                { 
                    
                    FuzzyContentSearchScoredDoc tryGetResult;

                    foreach(List<FuzzyContentSearchScoredDoc> resultSet in processorResults)
                    { 
                        foreach (FuzzyContentSearchScoredDoc docResult in resultSet)
                        {
                            tryGetResult = null;

                            if (duplicateFilter.TryGetValue(docResult.DocId, out tryGetResult))
                            {
                                if (docResult.Score > tryGetResult.Score)
                                {
                                    duplicateFilter[docResult.DocId] = docResult;
                                }
                            }
                            else
                            {
                                duplicateFilter.Add(docResult.DocId, docResult);
                            }
                        }        
                    }

                    foreach(FuzzyContentSearchScoredDoc scoredDoc in duplicateFilter.Values)
                    {
                        resultCollect.Add(scoredDoc);
                    }
                }
                else
                {
                    // A single worker's list is used directly, without copying, and is sorted in
                    // place.
                    resultCollect = processorResults[0];
                }

                resultCollect.Sort(scoredDocComparer);
                    
                this.state = IntersectProcessorStates.Available;

                return resultCollect;
            }
        }

        private bool ActivateThreads(bool fullIntersectRequired, byte proximityDistanceThreshold, IndexerFullTextFuzzy indexToSearch, bool detectProximity, int minTermComboSize, bool setProximityOneForSingleTokenSearch)
        {
            // Refuses while a previous run is still outstanding, that is, while taskFinishedCount
            // is below numThreadsToUse. It also refuses when runningThreadCount equals
            // threadCount.
            if (this.runningThreadCount == threadCount || this.taskFinishedCount < this.numThreadsToUse)
            {
                return false;
            }
            else
            {
                int startListItem = 0;

                int endListItem = 0;

                this.numThreadsToUse = this.threadCount;

                int tasksAdjusted = 0;

                // With fewer sets than threads, each worker gets one set. Otherwise each worker
                // gets count / threads sets, and the last one also takes the remainder. Example:
                // 10 sets on 3 threads gives the inclusive ranges 0-2, 3-5 and 6-9.
                if(this.ParallelIntersectSets.Count < this.threadCount)
                {
                    this.numThreadsToUse = this.ParallelIntersectSets.Count;

                    tasksAdjusted = 1;
                }
                else
                {
                    tasksAdjusted = this.ParallelIntersectSets.Count / this.numThreadsToUse;
                }

                for(int i = 0; i < numThreadsToUse; i++)
                {
                    processorResults.Add(new List<FuzzyContentSearchScoredDoc>());

                    // A quotient of 1 also lands here when the set count is from threadCount up to
                    // just under twice it. For example, 5 sets on 4 threads gives 0, 1, 2 and 3-4,
                    // so the last worker takes the extra set.
                    if (tasksAdjusted == 1)
                    {
                        if (i < (numThreadsToUse - 1))
                        {
                            startListItem = i;
                            endListItem = i;
                        }
                        else
                        {
                            startListItem = i;
                            endListItem = this.ParallelIntersectSets.Count - 1;
                        }
                    }
                    else
                    {
                        if (i == 0)
                        {
                            startListItem = 0;
                            endListItem = startListItem + (tasksAdjusted - 1);
                        }
                        else
                        {
                            // Each later range starts right after the previous end, which
                            // endListItem carries over between iterations.
                            startListItem = endListItem + 1;
                            if (i < numThreadsToUse - 1)
                            {
                                endListItem = startListItem + (tasksAdjusted - 1);
                            }
                            else
                            {
                                endListItem = this.ParallelIntersectSets.Count - 1;
                            }
                        }
                    }

                    // An existing slot is always rebuilt with a fresh token source and a fresh
                    // worker; the branches differ only in how the old one is cancelled.
                    if (i < processingThreads.Count)
                    {
                        // A null slot fails this test by short-circuit and goes to the other
                        // branch, so its ProcessorTask is never read.
                        if (processingThreads[i] != null && processingThreads[i].ProcessorTask.Status != TaskStatus.Running)
                        {
                            // The old worker's token is checked, but its source in tokenSources[i]
                            // is what gets cancelled; both were created together for the same
                            // slot.
                            if (!processingThreads[i].CancelToken.IsCancellationRequested)
                            {
                                tokenSources[i].Cancel();
                            }

                            this.processingThreads[i] = null;

                            this.tokenSources[i] = null;

                            CancellationTokenSource tmpSource = new CancellationTokenSource();

                            this.tokenSources[i] = tmpSource;

                            ThreadIntersectProcessor newProcessor =
                                new ThreadIntersectProcessor(tmpSource.Token, this.NotifyThreadProcessorTaskCompleteHandler,
                                this.signalProcessorsEvent, this.ParallelIntersectSets, startListItem, endListItem, this.processorResults,
                                fullIntersectRequired, proximityDistanceThreshold, indexToSearch, detectProximity, minTermComboSize, 
                                setProximityOneForSingleTokenSearch);

                            newProcessor.ProcId = (byte)i;

                            this.processingThreads[i] = newProcessor;
                        }
                        else
                        {
                            // Reached by null slots and by workers that are still running. A
                            // running worker's source is cancelled before the worker is replaced.
                            if(this.tokenSources[i] != null)
                            {
                                this.tokenSources[i].Cancel();

                                this.processingThreads[i] = null;

                                this.tokenSources[i] = null;
                            }

                            CancellationTokenSource tmpSource = new CancellationTokenSource();

                            this.tokenSources[i] = tmpSource;

                            ThreadIntersectProcessor newProcessor =
                                new ThreadIntersectProcessor(tmpSource.Token, this.NotifyThreadProcessorTaskCompleteHandler,
                                this.signalProcessorsEvent, this.ParallelIntersectSets, startListItem, endListItem, this.processorResults,
                                fullIntersectRequired, proximityDistanceThreshold, indexToSearch, detectProximity, minTermComboSize, 
                                setProximityOneForSingleTokenSearch);

                            newProcessor.ProcId = (byte)i;

                            this.processingThreads[i] = newProcessor;
                        }
                    }
                    else
                    {
                        // Slots beyond the current list length are appended, so the lists grow to
                        // the largest worker count used so far and never shrink.
                        CancellationTokenSource tmpSource = new CancellationTokenSource();

                        this.tokenSources.Add(tmpSource);

                        ThreadIntersectProcessor newProcessor =
                                new ThreadIntersectProcessor(tmpSource.Token, this.NotifyThreadProcessorTaskCompleteHandler,
                                this.signalProcessorsEvent, this.ParallelIntersectSets, startListItem, endListItem, this.processorResults,
                                fullIntersectRequired, proximityDistanceThreshold, indexToSearch, detectProximity, minTermComboSize, 
                                setProximityOneForSingleTokenSearch);

                        newProcessor.ProcId = (byte)i;

                        this.processingThreads.Add(newProcessor);
                    }

                    // Counted here, before the shared event is set, so the completion handler
                    // compares against the full number.
                    this.tasksAssignedCount++;
                }

                return true;
            }
        }

        /// <summary>
        /// Returns false and does nothing while a run has workers assigned. Otherwise it cancels
        /// every token and empties each slot, leaving the null slots in the list for the next
        /// ActivateThreads to refill by index.
        /// </summary>
        internal bool DeactivateThreads()
        {
            if(this.tasksAssignedCount > 0)
            {
                return false;
            }
            else
            {
                foreach(CancellationTokenSource tokenSource in this.tokenSources)
                {
                    tokenSource.Cancel();
                }

                for(int i = 0; i < this.processingThreads.Count; i++)
                {
                    this.processingThreads[i] = null;
                }

                return true;
            }
        }

        /// <summary>
        /// Cancels and drops every worker no matter what work is outstanding. Any RunProcessing
        /// call that is waiting is released and the counters are reset.
        /// </summary>
        internal void ForceThreadDeactivation()
        {
            foreach (CancellationTokenSource tokenSource in this.tokenSources)
            {
                tokenSource.Cancel();
            }

            for (int i = 0; i < this.processingThreads.Count; i++)
            {
                this.processingThreads[i] = null;
            }

            // Reset so the shared event stays unsignalled until the next RunProcessing sets it.
            this.signalProcessorsEvent.Reset();

            this.tasksAssignedCount = 0;

            this.taskFinishedCount = 0;

            this.numThreadsToUse = 0;

            // Set last, after the counters are zeroed, so a waiting RunProcessing resumes only
            // once the state allows a new run.
            this.allProcessesCompletedEvent.Set();
        }

        /// <summary>
        /// Called from worker threads. The comparison with the assigned count uses the value
        /// returned by the atomic increment.
        /// </summary>
        private void NotifyThreadProcessorTaskCompleteHandler()
        {
            if (Interlocked.Increment(ref this.taskFinishedCount) == this.tasksAssignedCount)
            {
                this.HandleProcessingCompleted();
            }
        }

        /// <summary>
        /// Runs on the thread of the last worker to report, not on the thread that called
        /// RunProcessing.
        /// </summary>
        private void HandleProcessingCompleted()
        {
            this.signalProcessorsEvent.Reset();

            // The input sets are cleared here, so the caller must refill ParallelIntersectSets
            // before the next run.
            this.ParallelIntersectSets.Clear();

            this.tasksAssignedCount = 0;

            // Zeroing taskFinishedCount and numThreadsToUse lets the guard in the next
            // ActivateThreads pass.
            this.taskFinishedCount = 0;

            this.numThreadsToUse = 0;            

            this.processingSucceeded = true;

            // Set last so RunProcessing wakes only after every reset above has been done.
            this.allProcessesCompletedEvent.Set();
        }
    }
}
