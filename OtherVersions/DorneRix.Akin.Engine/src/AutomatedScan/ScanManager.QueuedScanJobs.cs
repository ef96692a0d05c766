/*
 * Keeps the scan manager's shared queue of pending scan jobs free of overlapping work and ordered
 * by priority, and holds the scan-control helpers used around it. AddQueuedScanJob first trims
 * overlaps. A new full scan displaces queued full scans of the same type. For a folder scan, the
 * new job and the queued jobs each give up any folder the other side already covers. The job is
 * then enqueued only if CheckIfQueuedScanJobHasTask still finds work for it, and the queue is
 * re-sorted. Other threads share the queue, so reads take a snapshot under a lock on the queue
 * itself, and edits to a queued job's folder list are made under lockObj. InterruptScan, the
 * progress hooks and the wait loop work through the shared cancel token source, progress object,
 * status and Outlook listening flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.Engine.Data.SortingCompare;
using DorneRix.Ralvotro.Engine.SatelliteClients.OfficeClients;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.Engine.AutomatedScan
{
    public sealed partial class ScanManager
    {
        #region [Methods]

        /// <summary>
        /// Retrieve DateTime based Database setting (ie. Scan LastRun)
        /// </summary>
        /// <param name="setting">database setting to convert</param>
        /// <returns>Nullable DateTime</returns>
        private DateTime? GetDateTimeBasedOnDateDbSettingValue(string setting)
        {
            // Null or empty input gives null, and so does any text that Convert.ToDateTime rejects
            // (it parses with the current culture), so callers never see an exception from a bad
            // setting.
            DateTime? returnValue = null;

            if (!string.IsNullOrEmpty(setting))
            {
                try
                {
                    returnValue = Convert.ToDateTime(setting);
                }
                catch
                {
                    return null;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Add automated scan job to start queue
        /// </summary>
        public void AddQueuedScanJob(QueuedScanJob newScanJob)
        {
            if (newScanJob != null)
            {
                // One pending full scan of a given type makes another one redundant, so queued
                // jobs of the new job's type are taken out; FullIncremental and FullOnEveryScan
                // never displace each other.
                if (newScanJob.ScanSettings.ScanType == ScanType.FullIncremental || newScanJob.ScanSettings.ScanType == ScanType.FullOnEveryScan)
                {
                    List<QueuedScanJob> oldQueuedScanJobs = null;

                    lock (queuedScanJobs)
                    {
                        oldQueuedScanJobs = queuedScanJobs.ToList();
                    }

                    List<QueuedScanJob> oldFullIncSJ = new List<QueuedScanJob>();

                    foreach (QueuedScanJob item in oldQueuedScanJobs)
                    {
                        if (newScanJob.ScanSettings.ScanType == ScanType.FullIncremental
                            && item.ScanSettings.ScanType == ScanType.FullIncremental)
                        {
                            oldFullIncSJ.Add(item);
                        }

                        if (newScanJob.ScanSettings.ScanType == ScanType.FullOnEveryScan
                            && item.ScanSettings.ScanType == ScanType.FullOnEveryScan)
                        {
                            oldFullIncSJ.Add(item);
                        }
                    }

                    // The queue is rebuilt only when something matched, and every job that is kept
                    // stays in its original order.
                    if (oldFullIncSJ.Count > 0)
                    {
                        lock (queuedScanJobs)
                        {
                            // The snapshot is re-taken under this lock, so any job enqueued by
                            // another thread between the two locks is kept.
                            oldQueuedScanJobs = queuedScanJobs.ToList();
                            queuedScanJobs.Clear();

                            foreach (QueuedScanJob currentScanJob in oldQueuedScanJobs)
                            {
                                bool foundDup = false;

                                foreach (QueuedScanJob dup in oldFullIncSJ)
                                {
                                    // Jobs are matched with the == operator on the job type.
                                    if (currentScanJob == dup)
                                    {
                                        foundDup = true;
                                    }
                                }

                                if (!foundDup)
                                {
                                    queuedScanJobs.Enqueue(currentScanJob);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Each folder of the new job is compared with every folder of every queued
                    // job, and whichever side's folder lies inside the other's is dropped from
                    // that side, so a folder is scanned only once.
                    if (newScanJob.ScanSettings.FileScanDirectories != null && newScanJob.ScanSettings.FileScanDirectories.Count > 0)
                    {
                        List<string> dirsToRemove = new List<string>();

                        foreach (string item in newScanJob.ScanSettings.FileScanDirectories)
                        {
                            if (!string.IsNullOrEmpty(item))
                            {
                                // A fresh snapshot is taken per folder, and it holds the same job
                                // objects as the queue, so the edits below change the queued jobs
                                // themselves.
                                List<QueuedScanJob> queuedScanJobsCopy = null;

                                lock (queuedScanJobs)
                                {
                                    queuedScanJobsCopy = queuedScanJobs.ToList();
                                }

                                foreach (QueuedScanJob queuedScanJob in queuedScanJobsCopy)
                                {
                                    if (queuedScanJob.ScanSettings.FileScanDirectories != null && queuedScanJob.ScanSettings.FileScanDirectories.Count > 0)
                                    {
                                        lock (lockObj)
                                        {
                                            // Iterates a ToList copy because Remove below changes
                                            // the queued job's list; walking that list directly
                                            // would throw.
                                            foreach (string scanJobPath in queuedScanJob.ScanSettings.FileScanDirectories.ToList())
                                            {
                                                // A path-prefix test, so "C:\Doc" does not match
                                                // "C:\Docs".
                                                if (!string.IsNullOrEmpty(scanJobPath) && IsSameOrSubPath(scanJobPath, item))
                                                {
                                                    // Example: queued "C:\Docs\A" under new folder
                                                    // "C:\Docs" is removed from the queued job. Equal
                                                    // paths also land here, so the queued job gives up
                                                    // the folder and the new job keeps it.
                                                    if (queuedScanJob.ScanSettings.FileScanDirectories != null && queuedScanJob.ScanSettings.FileScanDirectories.Count > 0)
                                                    {
                                                        queuedScanJob.ScanSettings.FileScanDirectories.Remove(scanJobPath);
                                                    }

                                                    var hasTask = CheckIfQueuedScanJobHasTask(queuedScanJob);

                                                    if (!hasTask)
                                                    {
                                                        // A queued job left with nothing to scan is only
                                                        // flagged; it is not dequeued here.
                                                        queuedScanJob.MarkedForDelete = true;
                                                    }
                                                }
                                                else
                                                {
                                                    // Example: queued "C:\Docs" and new "C:\Docs\A" put
                                                    // the new job's folder into dirsToRemove. The same
                                                    // folder may be added once for each queued path that
                                                    // covers it.
                                                    if (!string.IsNullOrEmpty(scanJobPath) && IsSameOrSubPath(item, scanJobPath))
                                                    {
                                                        dirsToRemove.Add(item);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Removal waits until the loop over the new job's folders has ended, since
                        // removing inside that foreach would break its enumerator; each entry
                        // removes one occurrence.
                        if (dirsToRemove.Count > 0)
                        {
                            foreach (var curDir in dirsToRemove)
                            {
                                newScanJob.ScanSettings.FileScanDirectories.Remove(curDir);
                            }
                        }
                    }
                }

                // A new job whose folders were all taken away and that has no other scan flag is
                // not enqueued at all; the changes already made to queued jobs above stand either
                // way.
                var newScanJobHasTask = CheckIfQueuedScanJobHasTask(newScanJob);

                if (newScanJobHasTask)
                {
                    lock (queuedScanJobs)
                    {
                        // QueueID is the queue length before the add, e.g. 3 when three jobs are
                        // waiting.
                        newScanJob.QueueID = queuedScanJobs.Count;
                        queuedScanJobs.Enqueue(newScanJob);

                        // Queue<T> cannot be sorted in place, so it is drained into a list, sorted
                        // and refilled, all under one lock so no other thread sees it partly
                        // empty.
                        List<QueuedScanJob> tempQSJ = new List<QueuedScanJob>(queuedScanJobs.Count);

                        while (queuedScanJobs.Count > 0)
                        {
                            tempQSJ.Add(queuedScanJobs.Dequeue());
                        }

                        // List.Sort is not stable, so jobs the comparer ranks equal may change
                        // their relative order.
                        tempQSJ.Sort(new SortScanJobsByPriorityAsc());

                        foreach (QueuedScanJob item in tempQSJ)
                        {
                            // Monitor locks are re-entrant, so taking the lock again on the same
                            // thread does not block.
                            lock (queuedScanJobs)
                            {
                                queuedScanJobs.Enqueue(item);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks for Tasks available for QueuedScanJob
        /// </summary>
        /// <param name="scanJob">QueuedScanJob to check for</param>
        public bool CheckIfQueuedScanJobHasTask(QueuedScanJob scanJob)
        {
            bool returnValue = false;

            // The chain acts as a logical OR and returns true as soon as one source is enabled.
            // File folders count only when ScanFileDirs is also set, and IE favorites only with a
            // non-empty directory. A null scanJob throws.
            if ((scanJob.ScanSettings.FileScanDirectories != null && scanJob.ScanSettings.FileScanDirectories.Count > 0) && scanJob.ScanSettings.ScanFileDirs)
            {
                returnValue = true;
            }
            else if (!string.IsNullOrEmpty(scanJob.ScanSettings.IEFavoritesScanDirectory) && scanJob.ScanSettings.ScanIEFavorites)
            {
                returnValue = true;
            }
            else if (scanJob.ScanSettings.ScanChromeFavorites)
            {
                returnValue = true;
            }
            else if (scanJob.ScanSettings.ScanFirefoxFavorites)
            {
                returnValue = true;
            }
            else if (scanJob.ScanSettings.ScanOutlookCalendar)
            {
                returnValue = true;
            }
            else if (scanJob.ScanSettings.ScanOutlookContacts)
            {
                returnValue = true;
            }
            else if (scanJob.ScanSettings.ScanOutlookEmail)
            {
                returnValue = true;
            }
            else if (scanJob.ScanSettings.ScanOutlookGlobalAddressList)
            {
                returnValue = true;
            }
            else if (scanJob.ScanSettings.ScanOutlookNotes)
            {
                returnValue = true;
            }
            else if (scanJob.ScanSettings.ScanOutlookTasks)
            {
                returnValue = true;
            }
            else if (scanJob.ScanSettings.ReadInNewEmails)
            {
                returnValue = true;
            }

            return returnValue;
        }

        /// <summary>
        /// Update message to display for outlook item scanning
        /// </summary>
        public void NotifyOutlookScanProgress(int progressCount, string itemName)
        {
            // Updates arriving after InterruptScan has cleared the flag are ignored.
            if (listeningForOutlookData)
            {
                lastOutlookDataReceivedTime = DateTime.Now;
                // Example: itemName "Inbox" and count 42 give "Inbox... 42 total items."
                scanProgress.UpdateMessage = itemName + "... " + progressCount + " total items.";
            }
        }

        /// <summary>
        /// Stops the scan from happening or continuing
        /// </summary>
        public void InterruptScan()
        {
            // The old source is cancelled before it is replaced: work holding the old token sees
            // the cancellation, while scans started later get a fresh, uncancelled token.
            scanCancelTokenSource.Cancel();
            scanCancelTokenSource = new CancellationTokenSource();

            scanProgress.Cancelled = true;

            // Stops NotifyOutlookScanProgress from accepting further updates.
            listeningForOutlookData = false;

            if (CancelWCFOperationsCallback != null)
            {
                CancelWCFOperationsCallback();
            }

            OutlookClientProxy.InterruptOutlookItemScan(0);
        }

        /// <summary>
        /// Wait on any currently executing scan or service operations before continuing
        /// </summary>
        public void WaitForScanOrFileOperationsToComplete()
        {
            // Polls every three seconds with no timeout and blocks the calling thread until the
            // status reads READY; it returns at once if the status is already READY.
            while (scanStatus.StatusType != ScanStatusTypes.READY)
            {
                Thread.Sleep(TimeSpan.FromSeconds(3));
            }
        }

        /// <summary>
        /// Handles ProgressOfProcess update locally
        /// </summary>
        /// <param name="progress">ProgressOfProcess to send</param>
        private void HandleProgressUpdateLocal(ProgressOfProcess progress)
        {
            // The progress content is never read; any update just marks the status as SCANNING,
            // which keeps WaitForScanOrFileOperationsToComplete looping.
            scanStatus.StatusType = ScanStatusTypes.SCANNING;
        }

        /// <summary>
        /// True when path equals parent or lies below it
        /// </summary>
        private static bool IsSameOrSubPath(string path, string parent)
        {
            // The comparison is ordinal and so case-sensitive: "C:\docs\A" is not under "C:\Docs".
            if (path.Equals(parent, StringComparison.Ordinal))
            {
                return true;
            }

            // parent must be non-empty or this indexing throws; both callers check for that.
            // "C:\Data" and "C:\Data\" both give the prefix "C:\Data\", so "C:\Data\x" matches and
            // "C:\Database" does not.
            char last = parent[parent.Length - 1];
            string prefix = (last == System.IO.Path.DirectorySeparatorChar || last == System.IO.Path.AltDirectorySeparatorChar)
                ? parent
                : parent + System.IO.Path.DirectorySeparatorChar;

            return path.StartsWith(prefix, StringComparison.Ordinal);
        }

        #endregion
    }
}
