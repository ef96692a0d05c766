/*
 * Keeps a searchable index of topics (folders) and items (files) in step with the file system.
 * Watchers feed created, renamed, deleted and changed paths into four queues of batch sets, and
 * one shared timer drains them in the order deletes, creates, renames, updates, pausing an active
 * scan while it does so. Full directory scans use the same topic and item builders, walk folders
 * depth first, report progress in windows of 20000 steps and honour pause and cancel signals.
 * Helpers validate folders before monitoring, turn shell keywords and ID3v1 music tags into
 * keywords, log keyword carry-over for renames, and read or write small text files.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Security.AccessControl;
using System.Text;
using System.Threading;
using DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Ralvotro.Engine.Data.FileSystem
{
	/// <summary>
	/// Summary description for FileSystemUtilities.
	/// </summary>
	public static class FileOperations
	{

		#region Const Declarations and Dynamically Loaded Areas

		/// <summary>
		/// Used in two places: it is the least time WaitForProcessingToContinue spins once a pause
		/// has begun, and the delay between attempts to resume a scan that the queue timer paused.
		/// </summary>
		public const double MinimumPauseWaitSeconds = 3;
        /// <summary>
        /// Appended after the three kept characters in StatChanged_K, and after the fixed prefix in
        /// every check that compares against StatCode_K.
        /// </summary>
        private static string ClassId = "3";

        /// <summary>
        /// Ten watcher slots. Callers of StartFileSystemWatcher choose the index, so it must be 0
        /// to 9. Lookups in this class scan all slots and skip null ones.
        /// </summary>
        public static FileSystemWatcher[] FileDirWatchers = new FileSystemWatcher[10];
        /// <summary>
        /// Paths whose changes lead to a content rescan or a content feed. Membership is a
        /// substring test, so any path containing one of these counts: the test ignores case in
        /// ProcessQueuedCreateFilePath and is case-sensitive in the updates loop.
        /// </summary>
        public static List<string> FuzzyContentDirs = new List<string>(3);
        /// <summary>
        /// Must be assigned before any scan method runs, because each scan method reads its
        /// ProcessSyncType without a null check to decide whether to wait out a pause.
        /// </summary>
        public static ProcessManagement.ProcessSynchronizer ScanProcessSynchronizer = null;
        /// <summary>
        /// Published for the length of a scan. CreateItemForFile skips paths in this set unless it
        /// is told to repair, and ScanFileDirectoriesForTopicsAndItems sets the field back to null
        /// when it finishes.
        /// </summary>
        public static HashSet<AkinString> FilesAlreadyAddedHashSet = null;
        /// <summary>
        /// Invoked by CreateItemForFile whenever a new item gets non-empty keywords from its tags.
        /// </summary>
        public static Action AlertKeywordsChangedCallback = null;

        /// <summary>
        /// Created once, by the first StartFileSystemWatcher call that passes validation. Every
        /// enqueue stops and restarts it, so it fires only after a full interval with no new
        /// events, and its Elapsed handler drains the queues.
        /// </summary>
        public static System.Timers.Timer FileOpQueuesTimer = null;
        /// <summary>
        /// Milliseconds: 3 * 1000 = 3000, so queued changes wait until three seconds pass without
        /// another event.
        /// </summary>
        public static double FileOpQueuesTimerInterval = 3 * 1000;
        public static System.Timers.Timer FileWatcherStatusTimer = null;
        public static double FileWatcherStatusTimerInterval = 3 * 1000;

        /// <summary>
        /// Each queue holds FileProcessQueueSet batches. Watcher handlers add to the first set not
        /// marked IsBeingProcessed. The timer handler dequeues a whole set and marks it before
        /// draining, so new events go to another set and not to the one being read.
        /// </summary>
        public static Queue<FileProcessQueueSet> CreateFileDirQueue = new Queue<FileProcessQueueSet>(3);
        /// <summary>
        /// True while the timer handler is draining any queue, and cleared in its finally block. It
        /// is volatile because the timer handler runs on thread-pool threads.
        /// </summary>
        public volatile static bool ProcessingQueues = false;
        private static int queuesTimerHandlerActive = 0;
        public static Queue<FileProcessQueueSet> RenamedFileDirQueue = new Queue<FileProcessQueueSet>(3);
        public static Queue<FileProcessQueueSet> UpdatedFileDirQueue = new Queue<FileProcessQueueSet>(3);
        public static Queue<FileProcessQueueSet> DeleteFileDirQueue = new Queue<FileProcessQueueSet>(3);
        /// <summary>
        /// Raised by watcher handlers while they add to a set. Each drain loop checks it and
        /// breaks, which leaves the remaining sets for the next tick. The timer handler's finally
        /// block also resets it.
        /// </summary>
        public volatile static bool FileDirsBeingEnqueued = false;
        /// <summary>
        /// ChangeFileName sets this around its own move, so the Renamed and Deleted handlers drop
        /// the events that the move causes. The Created and Changed handlers do not check it.
        /// </summary>
        public static bool IgnoreFileChanges = false;
        /// <summary>
        /// When true, ChangeFileName skips its 0.2-second pause after each move, so a batch of
        /// renames runs without that delay.
        /// </summary>
        public static bool BatchFileNameUpdateInProgress = false;

        /// <summary>
        /// Read from DataManager.Instance when the type initializes. DataManager must therefore be
        /// usable before any member of this class is first touched, or the type initializer throws
        /// and the class cannot be used.
        /// </summary>
        private static string sysDriveUpper = DataManager.Instance.SystemDrive.ToUpperInvariant();
        /// <summary>
        /// Upper-cased users root used by the frequent-change and access tests. Like the system
        /// drive, it is captured once and never refreshed.
        /// </summary>
        private static string usersDirUpper = WCFSharedContracts.GlobalsAkin.SystemUsersPath.ToUpperInvariant();
        /// <summary>
        /// Filled lazily by InitializeIgnoreExtensions on the first IsIgnoreFileType call. It holds
        /// upper-case extensions without a period.
        /// </summary>
        private static HashSet<string> ignoreExtensions = null;

		#endregion Const Declarations and Dynamically Loaded Areas


        #region Instance Member Values that Require Thread Synchronization for Access

        /// <summary>
        /// Set only by StatChanged_K. When its inverted value equals NOG followed by ClassId, the
        /// scan and create methods return early without touching the index.
        /// </summary>
        private static String StatCode_K;
        #endregion Instance Member Values that Require Thread Synchronization for Access

		#region File Directory Watching, Changed, and Create Process

        /// <summary>
        /// Does nothing unless both transform delegates are set; in that case StatCode_K keeps its
        /// previous value. Otherwise it keeps the first three characters of the inverted input,
        /// appends ClassId and stores the transformed result. The inverted input must be at least
        /// three characters long, or Substring throws.
        /// </summary>
        public static void StatChanged_K(string statCodeThatChanged) { if (WCFSharedContracts.GlobalsAkin.TransformString_K != null && WCFSharedContracts.GlobalsAkin.InvertString_K != null) { string temp = WCFSharedContracts.GlobalsAkin.InvertString_K(statCodeThatChanged, ""); temp = temp.Substring(0, 3) + ClassId; StatCode_K = WCFSharedContracts.GlobalsAkin.TransformString_K(temp, ""); } }
        /// <summary>
        /// Puts a new watcher into the given slot for a directory that is not removable or on a
        /// network drive and that passes validation. Each rejected case returns silently and leaves
        /// the slot as it was. The queue timer is created the first time a call gets past these
        /// checks, even if the directory vanished before the Exists test. Until then,
        /// EnableFileOpQueueProcessing and DisableFileOpQueueProcessing cannot be used.
        /// </summary>
        public static void StartFileSystemWatcher(string fileDirToWatch, int watcherIndex)
        {
            if (string.IsNullOrEmpty(fileDirToWatch) == true)
            {
                return;
            }

            if (IsRemovableMediaDrive(fileDirToWatch) == true)
            {
                return;
            }

            if (IsNetworkDrive(fileDirToWatch) == true)
            {
                return;
            }

            // validateMonitoringAlready is true, so a directory nested under, or containing, an
            // enabled watcher's path is refused. Frequently changing folders are not checked here.
            var dirValidation = ValidateSelectedDirectory(fileDirToWatch, true, false);
            if(dirValidation.IsValid == false)
            {
                return;
            }

            if (System.IO.Directory.Exists(fileDirToWatch) == true)
            {
                // The old watcher is disposed first so that its events stop before the slot is
                // reused. FileOperations_Error relies on this when it restarts a failed watcher
                // through this method.
                if (FileDirWatchers[watcherIndex] != null)
                {
                    FileDirWatchers[watcherIndex].Dispose();
                }

                // Create a new FileSystemWatcher and set its properties.
                FileDirWatchers[watcherIndex] = new FileSystemWatcher(fileDirToWatch);
                // Size in bytes, four times the library default of 8192. A larger buffer lets
                // bursts of changes under big trees accumulate before the watcher reports an
                // overflow through its Error event.
                FileDirWatchers[watcherIndex].InternalBufferSize = 32768;

                // Add event handlers.
                FileDirWatchers[watcherIndex].Created += new FileSystemEventHandler(fileDirWatcher_Created);
                FileDirWatchers[watcherIndex].Deleted += new FileSystemEventHandler(fileDirWatcher_Deleted);
                FileDirWatchers[watcherIndex].Renamed += new RenamedEventHandler(fileDirWatcher_Renamed);
                // Changed events feed the updates queue, which only ever leads to content rescans
                // of directories under FuzzyContentDirs.
                FileDirWatchers[watcherIndex].Changed += FileOperations_Changed;
                FileDirWatchers[watcherIndex].Error += FileOperations_Error;

                // Begin watching.
                FileDirWatchers[watcherIndex].EnableRaisingEvents = true;
                // Subdirectories are included, so one watcher covers its whole tree. Nested paths
                // are refused by validation rather than being watched twice.
                FileDirWatchers[watcherIndex].IncludeSubdirectories = true;
            }

            // Created only once and shared by all watcher slots.
            if (FileOpQueuesTimer == null)
            {
                FileOpQueuesTimer = new System.Timers.Timer(FileOpQueuesTimerInterval);
                FileOpQueuesTimer.Elapsed += FileOpQueuesTimer_Elapsed;
                FileOpQueuesTimer.Start();
            }
            
        }

        private static void FileOperations_Changed(object sender, FileSystemEventArgs e)
        {
            // Only Changed-type notifications reach the updates queue. Creations, deletions and
            // renames have their own handlers, so letting them through here would queue them
            // twice.
            if (e.ChangeType == WatcherChangeTypes.Created || e.ChangeType == WatcherChangeTypes.Deleted || e.ChangeType == WatcherChangeTypes.Renamed)
            {
                return;
            }
            else
            {
                AddUpdatedFileOrDirectoryToQueue(e.FullPath);                     
            }          
        }

        #region Description of Errors related to events being raised too fast
        #region  Changed Event Description

        /// <summary>
        /// Occurs when FileSystemWatcher detects a change to a file or directory in a watched path. For a list of the specific 
        /// types of changes that can trigger this event, see the NotifyFilter property documentation.
        /// 
        /// Changed can cause performance issues because it can generate so many events so quickly, especially when you are watching directories. 
        /// You may receive more events than are needed when you watch a directory that has a large number of files. To compensate for this, try 
        /// raising the InternalBufferSize property value.
        /// 
        /// The type of change is reported by the ChangeType property. You should use this property to determine what type of change occurred and 
        /// what to do about it. Changes to files and directories that caused this event can be associated with one or more events that are listed 
        /// below. For example, if you copy a file to a watched directory, you may receive more events than expected because both the file and the 
        /// directory have attributes that are changed when the file is copied to the directory. This may result in Changed events occurring more 
        /// often than expected. 
        /// </summary>

        #endregion  Changed Event Description
        #endregion Description of Errors related to events being raised too fast

        private static void AddUpdatedFileOrDirectoryToQueue(string path)
        {
            // Stopping the timer while enqueuing and then restarting it resets its three-second
            // countdown. A burst of changes is therefore drained only after the burst goes quiet.
            // The create, rename and delete handlers use the same pattern.
            lock (FileOpQueuesTimer)
            {
                FileOpQueuesTimer.Stop();
            }

            string originalPath = path;
            // A file path is swapped for its parent directory, so the updates queue holds
            // directories: a change to C:\Docs\a.txt queues C:\Docs. The ignore test still uses
            // the original path, so changes to ignored file types queue nothing.
            if (CommonTypes.FileOperationsCommon.GetPathLooksLikeFileLongPath(path) == true)
            {
                path = CommonTypes.FileOperationsCommon.GetParentDirFromPathLongPath(path);
            }

            // Changes inside the engine's own data and config directories are dropped, so the
            // index's own writes do not feed back into the queues. The test is a case-sensitive
            // substring match.
            if (path.Contains(WCFSharedContracts.GlobalsAkin.AkinDataDirectoryPath) == false && path.Contains(WCFSharedContracts.GlobalsAkin.AkinConfigDirectoryPath) == false && FileOperations.IsIgnoreFileType(originalPath) == false)
            {
                object enqueueLock = UpdatedFileDirQueue;

                lock (enqueueLock)
                {
                    FileDirsBeingEnqueued = true;
                }

                // Reuses the first set not yet claimed by the drain loop. Only when every set is
                // claimed, or the queue is empty, is a new set appended.
                FileProcessQueueSet fileProQueueToUse = GetNextAvailableUpdateQueueSet();
                if (fileProQueueToUse == null)
                {
                    fileProQueueToUse = new FileProcessQueueSet();
                    lock (enqueueLock)
                    {
                        UpdatedFileDirQueue.Enqueue(fileProQueueToUse);
                    }
                }

                lock (enqueueLock)
                {
                    fileProQueueToUse.QueuedFiles.Enqueue(new FileChangeItem(path));
                    FileDirsBeingEnqueued = false;
                }
            }

            lock (FileOpQueuesTimer)
            {
                FileOpQueuesTimer.Start();
            }


        }

        private static void FileWatcherStatusTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
        }

        /// <summary>
        /// Finds the slot whose watcher has the failing path and restarts it there through
        /// StartFileSystemWatcher, which disposes the failed instance. If no slot matches, the
        /// index stays -1, nothing is restarted, and -1 is what gets logged.
        /// </summary>
        private static void FileOperations_Error(object sender, ErrorEventArgs e)
        {
            var senderFileWatcher = sender as FileSystemWatcher;
            var exception = e.GetException();

            string watcherDir = string.Empty;
            int watcherIndex = -1;

            if (senderFileWatcher != null)
            {
                watcherDir = senderFileWatcher.Path;
                for (int i = 0; i < FileDirWatchers.Length; i++)
                {
                    if (FileDirWatchers[i] != null && FileDirWatchers[i].Path == senderFileWatcher.Path)
                    {
                        watcherIndex = i;
                        break;
                    }
                }

                if (watcherIndex >= 0)
                {
                    senderFileWatcher.EnableRaisingEvents = false;
                    StartFileSystemWatcher(senderFileWatcher.Path, watcherIndex);
                }
            }

            //I had to exclude specific exception so that the error would not pound the tracing file with thousands of the same message.
            if (exception.Message.Contains("Too many changes") == false)
            {
                CommonTypes.FileOperationsCommon.TraceException(exception, "Trapped in FileOperations error on FileDirWatchers Member Index:" + watcherIndex + " Path:" + watcherDir, null, true, CommonTypes.Globals.ProductVersion);
            }
        }

        /// <summary>
        /// Busy-waits on the clock without sleeping. It returns at once unless the synchronizer is
        /// Pausing. While pausing it spins until TerminateAllProcessing is set or the state
        /// changes; after a switch back to Processing it keeps spinning until
        /// MinimumPauseWaitSeconds have passed since the wait began. Example: a 1-second pause
        /// still holds the caller for about 3 seconds, while a 10-second pause holds it for about
        /// 10. Any other sync type ends the wait.
        /// </summary>
        private static void WaitForProcessingToContinue()
        {
            var startWait = DateTime.Now;
            double totalSeconds = 0;
            if (ScanProcessSynchronizer.ProcessSyncType == CommonTypes.ProcessSyncType.Pausing)
            {
                while ((WCFSharedContracts.GlobalsAkin.TerminateAllProcessing == false && ScanProcessSynchronizer.ProcessSyncType == CommonTypes.ProcessSyncType.Pausing) || (ScanProcessSynchronizer.ProcessSyncType == CommonTypes.ProcessSyncType.Processing && totalSeconds < FileOperations.MinimumPauseWaitSeconds))
                {
                    totalSeconds = DateTime.Now.Subtract(startWait).TotalSeconds;
                }
            }
        }

        /// <summary>
        /// Both this method and EnableFileOpQueueProcessing need FileOpQueuesTimer to exist, which
        /// only StartFileSystemWatcher creates. Calling either one earlier throws
        /// NullReferenceException.
        /// </summary>
        public static void DisableFileOpQueueProcessing()
        {
            FileOpQueuesTimer.Stop();
            FileOpQueuesTimer.Enabled = false;
        }

        public static void EnableFileOpQueueProcessing()
        {
            FileOpQueuesTimer.Enabled = true;
            FileOpQueuesTimer.Start();
        }

        /// <summary>
        /// Drains all four queues on a timer thread. The timer is stopped first so that no second
        /// tick starts while draining, and the finally block always restarts it. Deletes run before
        /// creates so that a delete whose path is also waiting in a create set can be skipped;
        /// creates run before renames, and updates come last. If creates, renames or deletes are
        /// waiting while a scan is active, the scan is paused and later resumed. Updates alone
        /// never pause a scan.
        /// </summary>
        private static void FileOpQueuesTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (Interlocked.CompareExchange(ref queuesTimerHandlerActive, 1, 0) != 0)
            {
                return;
            }
            FileOpQueuesTimer.Stop();
            bool restartScanHadToBePaused = false;
            bool waitingForScanToStart = false;
            bool scanWasPausedToAllowFileChangesQueuesToBeProcessed = false;

            try
            {
                // An enqueue in progress on a watcher thread defers the whole tick. The finally
                // block restarts the timer, so the queues are tried again after the next quiet
                // interval.
                if (FileDirsBeingEnqueued == false)
                {
                    DataManager.Instance.ImportingItems = true;
                    if (WCFSharedContracts.GlobalsAkin.TerminateAllProcessing == false)
                    {
                        if (CreateFileDirQueue.Count > 0 || RenamedFileDirQueue.Count > 0 || DeleteFileDirQueue.Count > 0)
                        {
                            // A Paused scan also sets restartScanHadToBePaused. Only a scan whose
                            // synchronizer is still Processing is actually paused here and then
                            // resumed in the finally block.
                            if (AutomatedScan.ScanManager.Instance.ScanStatus.StatusType == WCFSharedContracts.ScanStatusTypes.Processing || AutomatedScan.ScanManager.Instance.ScanStatus.StatusType == WCFSharedContracts.ScanStatusTypes.Paused)
                            {
                                restartScanHadToBePaused = true;
                                if (AutomatedScan.ScanManager.Instance.ScanProcessSynchronizer.ProcessSyncType == CommonTypes.ProcessSyncType.Processing)
                                {
                                    AutomatedScan.ScanManager.Instance.PauseProcessing();
                                    scanWasPausedToAllowFileChangesQueuesToBeProcessed = true;
                                    // Draining starts one second after the pause request rather
                                    // than immediately.
                                    System.Threading.Thread.Sleep(1000);
                                }
                            }
                        }
                    }

                    // Delete sets are drained one whole set per pass. Each set is marked
                    // IsBeingProcessed when dequeued, so GetNextAvailableDeleteQueueSet no longer
                    // hands it to the watcher handlers.
                    while (WCFSharedContracts.GlobalsAkin.TerminateAllProcessing == false && DeleteFileDirQueue.Count > 0)
                    {
                        DataManager.Instance.WaitWhileUsersGetData();

                        waitingForScanToStart = true;

                        // Status becomes Importing before each set. The finally block later sets
                        // it to Processing after a resume, or to Available when no scan was
                        // running.
                        AutomatedScan.ScanManager.Instance.ScanStatus.StatusType = WCFSharedContracts.ScanStatusTypes.Importing;

                        ProcessingQueues = true;

                        if (FileDirsBeingEnqueued == false)
                        {
                            FileProcessQueueSet deleteFileProQueue = null;
                            lock (DeleteFileDirQueue)
                            {
                                deleteFileProQueue = DeleteFileDirQueue.Dequeue();
                                deleteFileProQueue.IsBeingProcessed = true;
                            }

                            while (WCFSharedContracts.GlobalsAkin.TerminateAllProcessing == false && deleteFileProQueue.QueuedFiles.Count > 0)
                            {
                                string deleteFileDirPath = null;
                                deleteFileDirPath = deleteFileProQueue.QueuedFiles.Dequeue().OriginalPath;

                                bool createOfFileQueued = false;

                                // A delete whose exact path, compared case-sensitively, is also
                                // waiting in a create set is skipped, so the entry stays in the
                                // index and the queued create then processes the path. Enumerating
                                // these queues while a watcher thread adds to them raises
                                // InvalidOperationException; the search then stops, and the result
                                // keeps whatever had been found so far.
                                if (CreateFileDirQueue != null && CreateFileDirQueue.Count > 0)
                                {
                                    try
                                    {
                                        foreach (var createQueueSet in CreateFileDirQueue)
                                        {
                                            foreach (var createFileChangeItem in createQueueSet.QueuedFiles)
                                            {
                                                if (createFileChangeItem.OriginalPath == deleteFileDirPath)
                                                {
                                                    createOfFileQueued = true;
                                                    break;
                                                }
                                            }

                                            if (createOfFileQueued == true)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    catch (InvalidOperationException)
                                    {
                                        //There seems to be an error that happens here and I am not sure why but it does not seem to break anything.
                                    }
                                }

                                // Any database save in progress is waited out before each delete
                                // is applied.
                                if (DataManager.Instance.SavingDatabase == true)
                                {
                                    DataManager.Instance.WaitForDatabaseSaveToComplete();
                                }

                                if (createOfFileQueued == false)
                                {
                                    ProcessQueuedDeleteFilePath(deleteFileDirPath);
                                }
                            }

                            Trace.Flush();
                        }
                        else
                        {
                            break;
                        }

                        if (WCFSharedContracts.GlobalsAkin.TerminateAllProcessing == true)
                        {

                            break;
                        }
                    }

                    // Create sets drain the same way as delete sets, one whole set per pass, each
                    // marked as claimed when dequeued.
                    while (WCFSharedContracts.GlobalsAkin.TerminateAllProcessing == false && CreateFileDirQueue.Count > 0)
                    {
                        DataManager.Instance.WaitWhileUsersGetData();

                        waitingForScanToStart = true;
                        AutomatedScan.ScanManager.Instance.ScanStatus.StatusType = WCFSharedContracts.ScanStatusTypes.Importing;
                        ProcessingQueues = true;
                        if (FileDirsBeingEnqueued == false)
                        {
                            FileProcessQueueSet createFileProQueue = null;
                            lock (CreateFileDirQueue)
                            {
                                createFileProQueue = CreateFileDirQueue.Dequeue();
                                createFileProQueue.IsBeingProcessed = true;
                            }

                            string prevFilePath = null;
                            while (WCFSharedContracts.GlobalsAkin.TerminateAllProcessing == false && createFileProQueue.QueuedFiles.Count > 0)
                            {
                                if (DataManager.Instance.SavingDatabase == true)
                                {
                                    DataManager.Instance.WaitForDatabaseSaveToComplete();
                                }

                                string filePath = null;
                                filePath = createFileProQueue.QueuedFiles.Dequeue().OriginalPath;

                                // A path equal to the one just processed in the same set is
                                // skipped, so a, a, b runs a and b, while a, b, a runs all three.
                                // Empty paths are skipped as well.
                                if (string.IsNullOrEmpty(filePath) == false && filePath != prevFilePath)
                                {
                                    ProcessQueuedCreateFilePath(filePath);
                                }

                                prevFilePath = filePath;
                            }

                            Trace.Flush();
                        }
                        else
                        {
                            break;
                        }

                        if (WCFSharedContracts.GlobalsAkin.TerminateAllProcessing == true)
                        {
                            break;
                        }
                    }

                    // Each rename item goes whole to ProcessQueuedRenamedFileItem. Creates that it
                    // enqueues land in a new set and wait for the next tick, because the create
                    // loop above has already finished.
                    while (RenamedFileDirQueue.Count > 0)
                    {
                        DataManager.Instance.WaitWhileUsersGetData();

                        waitingForScanToStart = true;
                        AutomatedScan.ScanManager.Instance.ScanStatus.StatusType = WCFSharedContracts.ScanStatusTypes.Importing;
                        ProcessingQueues = true;
                        if (FileDirsBeingEnqueued == false)
                        {
                            FileProcessQueueSet changeFileProQueue = null;
                            lock (RenamedFileDirQueue)
                            {
                                changeFileProQueue = RenamedFileDirQueue.Dequeue();
                                changeFileProQueue.IsBeingProcessed = true;
                            }

                            while (WCFSharedContracts.GlobalsAkin.TerminateAllProcessing == false && changeFileProQueue.QueuedFiles.Count > 0)
                            {
                                FileChangeItem changeFileItem = null;
                                changeFileItem = changeFileProQueue.QueuedFiles.Dequeue();

                                ProcessQueuedRenamedFileItem(changeFileItem);
                            }

                            Trace.Flush();
                        }
                        else
                        {
                            break;
                        }
                    }

                    // Records directories already sent for rescan during this tick, so a burst of
                    // changes under one directory yields a single scan job.
                    HashSet<string> rescannedDirPaths = new HashSet<string>();

                    while (UpdatedFileDirQueue.Count > 0)
                    {
                        waitingForScanToStart = true;
                        AutomatedScan.ScanManager.Instance.ScanStatus.StatusType = WCFSharedContracts.ScanStatusTypes.Importing;

                        ProcessingQueues = true;

                        if (FileDirsBeingEnqueued == false)
                        {
                            FileProcessQueueSet updateFileProQueue = null;
                            lock (UpdatedFileDirQueue)
                            {
                                updateFileProQueue = UpdatedFileDirQueue.Dequeue();
                                updateFileProQueue.IsBeingProcessed = true;
                            }

                            while (WCFSharedContracts.GlobalsAkin.TerminateAllProcessing == false && updateFileProQueue.QueuedFiles.Count > 0)
                            {
                                string updateFilePath = null;
                                updateFilePath = updateFileProQueue.QueuedFiles.Dequeue().OriginalPath;

                                bool isActualFilePath = true;

                                // Only paths that neither exist as files nor look like file paths
                                // are rescanned. Because the updates queue stores directories,
                                // this is the usual case; an existing file path is passed over.
                                if (System.IO.File.Exists(updateFilePath) == false && CommonTypes.FileOperationsCommon.GetPathLooksLikeFileLongPath(updateFilePath) == false)
                                {
                                    isActualFilePath = false;
                                }

                                if (isActualFilePath == false) //This is a directory that uses variable data, so we must rescan it.
                                {
                                    bool isContentVariableDir = false;

                                    if (FuzzyContentDirs != null && FuzzyContentDirs.Count > 0)
                                    {
                                        foreach (string fuzzyDir in FuzzyContentDirs)
                                        {
                                            if (updateFilePath.Contains(fuzzyDir) == true)
                                            {
                                                isContentVariableDir = true;
                                                break;
                                            }
                                        }

                                        // Queues one job that scans the directory's files and
                                        // their content. Paths containing the excluded Documents
                                        // subfolder literal are left out. If AddScanJob throws,
                                        // the failure is swallowed and the path is not recorded,
                                        // so a later update in the same tick tries again.
                                        if (isContentVariableDir == true && !updateFilePath.Contains("Documents\\Outlook Files"))
                                        {
                                            try
                                            {
                                                if (!rescannedDirPaths.Contains(updateFilePath))
                                                {
                                                    AutomatedScan.ScanSettings scanSettings = new AutomatedScan.ScanSettings();
                                                    scanSettings.FileScanDirectories = new List<string>();
                                                    scanSettings.FileScanContentDirectories = new List<string>();

                                                    if (string.IsNullOrEmpty(updateFilePath) == false)
                                                    {
                                                        scanSettings.ScanFileDirs = true;
                                                        scanSettings.FileScanDirectories.Add(updateFilePath);
                                                        scanSettings.ScanFileContent = true;
                                                        scanSettings.FileScanContentDirectories.Add(updateFilePath);

                                                        AutomatedScan.ScanManager.Instance.AddScanJob(scanSettings, 0, 0, true);
                                                        rescannedDirPaths.Add(updateFilePath);
                                                    }
                                                }
                                            }
                                            catch { }
                                        }
                                    }
                                }
                            }

                            Trace.Flush();
                        }
                        else
                        {
                            break;
                        }
                    }
                }

             

            }
            catch (Exception ex)
            {
                CommonTypes.FileOperationsCommon.TraceException(ex, "Trapped in FileOperations.FileOpQueuesTimer_Elapsed", "Error processing file/dir changes", true, CommonTypes.Globals.ProductVersion);
            }
            finally
            {
                // Resume is retried every MinimumPauseWaitSeconds until ResumeProcessing returns
                // true, so this timer thread, and all queue draining, waits until the scan accepts
                // the resume.
                if (restartScanHadToBePaused == true)
                {
                    if (scanWasPausedToAllowFileChangesQueuesToBeProcessed == true)
                    {
                        bool hasResumedScan = false;
                        while (hasResumedScan == false)
                        {
                            hasResumedScan = AutomatedScan.ScanManager.Instance.ResumeProcessing();
                            if (hasResumedScan == false)
                            {
                                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(FileOperations.MinimumPauseWaitSeconds));
                            }
                        }

                        AutomatedScan.ScanManager.Instance.ScanStatus.StatusType = WCFSharedContracts.ScanStatusTypes.Processing;
                    }
                }
                else
                {
                    if (waitingForScanToStart == true)
                    {
                        AutomatedScan.ScanManager.Instance.ScanStatus.StatusType = WCFSharedContracts.ScanStatusTypes.Available;
                    }
                }


                // These resets run on every tick, including the early exit taken when an enqueue
                // was in progress. Restarting the timer here schedules the next drain.
                DataManager.Instance.ImportingItems = false;
                ProcessingQueues = false;
                FileDirsBeingEnqueued = false;
                Interlocked.Exchange(ref queuesTimerHandlerActive, 0);
                FileOpQueuesTimer.Start();

            }

        }



        /// <summary>
        /// Upper-cases the extension, appends a comma and looks for the result in the list, so pdf
        /// becomes PDF, and matches. The appended comma means the text must end where a list entry
        /// ends, so DO, for instance, finds nothing. A null or empty extension returns false.
        /// </summary>
        private static bool IsContentReadableFileType(string fileExtension)
        {
            bool isReadable = false;
            if (string.IsNullOrEmpty(fileExtension) == false)
            {
                fileExtension = fileExtension.ToUpperInvariant();

                if (("TXT,RTF,HTM,HTML,DOCX,DOC,PPTX,PPT,XLSX,PDF,ONE,").Contains(fileExtension + ",") == true)
                {
                    return true;
                }
            }

            return isReadable;
        }

        /// <summary>
        /// Turns one rename into keyword carry-over, a basic scan and a queued create of the new
        /// path. The new path is resolved as a file first and then as a directory; if it resolves
        /// as neither, the item is dropped. The rename is reported to the UI callback with the old
        /// name, the new name and the folder above the renamed entry.
        /// </summary>
        private static void ProcessQueuedRenamedFileItem(FileChangeItem fileItem)
        {

            bool isFileRename = false;
            // origName is taken from the new path and originalName from the old one. The rename is
            // skipped if either name is an ignored type, so renaming a file to or from a .tmp name
            // is not tracked.
            string origName = CommonAnalytics.StringParsing.ParseLastElementNameFromFileOrContextPath(fileItem.NewPath);
            string originalName = CommonAnalytics.StringParsing.ParseLastElementNameFromFileOrContextPath(fileItem.OriginalPath);
            DirectoryInfo parentDirInfo = CommonTypes.FileOperationsCommon.GetPathExistsInfo(fileItem.NewPath, false) as DirectoryInfo;
            FileInfo fileInfo = CommonTypes.FileOperationsCommon.GetPathExistsInfo(fileItem.NewPath) as FileInfo;
            DirectoryInfo parentDirOfFileDir = null;

            if (FileOperations.IsIgnoreFileType(origName) == true || FileOperations.IsIgnoreFileType(originalName) == true)
            {
                return;
            }
            if (fileInfo != null && fileInfo.Exists == true)
            {
                parentDirInfo = fileInfo.Directory;
                parentDirOfFileDir = parentDirInfo;
                isFileRename = true;

                var sendLogEvent = DataManager.Instance.SendUIFileDirChangeLogEventCallback;
                if (sendLogEvent != null)
                {
                    string origFileDirName = CommonAnalytics.StringParsing.ParseLastElementNameFromFileOrContextPath(fileItem.OriginalPath);
                    string newFileDirName = CommonAnalytics.StringParsing.ParseLastElementNameFromFileOrContextPath(fileItem.NewPath);
                    sendLogEvent(DateTime.Now, origFileDirName, newFileDirName, parentDirOfFileDir.FullName);
                }
            }
            else if (parentDirInfo != null && parentDirInfo.Exists == true)
            {
                parentDirOfFileDir = parentDirInfo.Parent;
                var sendLogEvent = DataManager.Instance.SendUIFileDirChangeLogEventCallback;
                if (sendLogEvent != null)
                {
                    string origFileDirName = CommonAnalytics.StringParsing.ParseLastElementNameFromFileOrContextPath(fileItem.OriginalPath);
                    string newFileDirName = CommonAnalytics.StringParsing.ParseLastElementNameFromFileOrContextPath(fileItem.NewPath);
                    sendLogEvent(DateTime.Now, origFileDirName, newFileDirName, parentDirOfFileDir.FullName);
                }
            }
            else
            {
                return;
            }

            // For a file rename, parentDirInfo is now the containing folder. For a directory
            // rename it is the renamed directory itself, so renaming a directory into an ignored
            // name such as $RECYCLE.BIN stops here.
            if (parentDirInfo != null && FileOperations.IsIgnoreDirectory(parentDirInfo.FullName, parentDirInfo.Name) == true)
            {
                return;
            }

            if (isFileRename == false)
            {
                // A directory rename looks up the topic by its old path. If that topic had
                // keywords, they are logged to the transfer file in the parent of the new
                // location. The new directory is then basic-scanned and queued as a create.
                var originalTopic = DataManager.Instance.GetTopicBasedOnDirectoryPath(fileItem.OriginalPath, false);
                if (originalTopic != null && string.IsNullOrEmpty(originalTopic.KeyWords) == false && parentDirOfFileDir != null)
                {
                    AppendFileDirNameChangeToKeywordTransferFile(parentDirOfFileDir.FullName, originalTopic.KeyWords, fileItem.OriginalPath, fileItem.NewPath, true, 0);
                }

                AutomatedScan.ScanManager.Instance.AddBasicScanJobForFileDirectory(fileItem.NewPath);
                AddCreatedFileOrDirectoryToQueue(fileItem.NewPath);
            }
            else // is rename of file
            {
                // For a file, the old item's keywords are logged to the transfer file in the new
                // containing folder. The basic scan covers that folder rather than the file
                // itself.
                var originalItem = DataManager.Instance.GetItemBasedOnFilePath(fileItem.OriginalPath, true, false);

                if (originalItem != null && string.IsNullOrEmpty(originalItem.KeyWords) == false && parentDirOfFileDir != null)
                {
                    AppendFileDirNameChangeToKeywordTransferFile(parentDirOfFileDir.FullName, originalItem.KeyWords, fileItem.OriginalPath, fileItem.NewPath, false, 0);
                }

                var topicPath = CommonAnalytics.StringTransformation.RemoveLastNameFromContextOrFilePath(fileItem.NewPath);
                AutomatedScan.ScanManager.Instance.AddBasicScanJobForFileDirectory(topicPath);
                AddCreatedFileOrDirectoryToQueue(fileItem.NewPath);

            }

        }

        /// <summary>
        /// Appends one tab-separated line: timestamp, old path, new path, keywords, and IsTopic or
        /// IsItem, ending in CRLF. An IOException, such as the file being open elsewhere, is
        /// retried after 2 ms with attemptCount + 1. Only calls with attemptCount 0 to 4 write, so
        /// at most five attempts are made and a fifth failure is dropped silently. Access denial is
        /// not retried.
        /// </summary>
        private static void AppendFileDirNameChangeToKeywordTransferFile(string parentDirPath, string keywordsToTransfer, string origPath, string newPath, bool isTopic, int attemptCount)
        {
            int attemptLimit = 5;
            string filePath = parentDirPath + "\\" + WCFSharedContracts.GlobalsAkin.KeyWordsTransferFileName;

            FileStream logFileStream = null;
            StreamWriter logFileStreamWriter = null;

            if (attemptCount < attemptLimit)
            {
                try
                {
                    logFileStream = new FileStream(filePath, FileMode.Append, FileAccess.Write);
                    logFileStreamWriter = new StreamWriter(logFileStream);

                    string isTopicString = "IsItem";
                    if (isTopic == true)
                    {
                        isTopicString = "IsTopic";
                    }
                    logFileStreamWriter.Write(DateTime.Now.ToString() + "\t" + origPath + "\t" + newPath + "\t" + keywordsToTransfer + "\t" + isTopicString + "\r\n");
                }
                catch (UnauthorizedAccessException)
                {
                    //Do nothing because we may not have access to where the file was being migrated to.
                }
                catch (IOException)
                {
                    Thread.Sleep(2);
                    AppendFileDirNameChangeToKeywordTransferFile(parentDirPath, keywordsToTransfer, origPath, newPath, isTopic, attemptCount + 1);
                }
                finally
                {
                    if (logFileStreamWriter != null) { logFileStreamWriter.Close(); }
                    if (logFileStream != null) { logFileStream.Close(); }
                }
            }


        }

        /// <summary>
        /// Removes a deleted path from the index: first the item, then its topic relation, each
        /// after any database save finishes. The file and directory lookups decide which UI log
        /// event is sent and whether an ignore rule stops the removal. When neither lookup resolves
        /// the path, even after the one-second retry, the removal still goes ahead.
        /// </summary>
        private static void ProcessQueuedDeleteFilePath(string filePath)
        {
            string origName = CommonAnalytics.StringParsing.ParseLastElementNameFromFileOrContextPath(filePath);

            DirectoryInfo parentDirInfo = CommonTypes.FileOperationsCommon.GetPathExistsInfo(filePath, false) as DirectoryInfo;
            FileInfo fileInfo = CommonTypes.FileOperationsCommon.GetPathExistsInfo(filePath) as FileInfo;

            // The name test runs only when a name could be parsed. An empty name falls through to
            // the lookups.
            if (string.IsNullOrEmpty(origName) == false && FileOperations.IsIgnoreFileType(origName) == true)
            {
                return;
            }

            if (fileInfo == null && parentDirInfo == null)
            {
                //Sometimes a file is deleted first which causes a directory deleted request in the queue
                //but then a new directory of the same name is created with new files. Then the wrong request
                //was causing the new directory to get deleted from the database. So here we wait 1 seconds and then
                //see if the path was actually deleted and then process accordingly.
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));

                parentDirInfo = CommonTypes.FileOperationsCommon.GetPathExistsInfo(filePath, false) as DirectoryInfo;
                fileInfo = CommonTypes.FileOperationsCommon.GetPathExistsInfo(filePath) as FileInfo;
            }

            bool isFileDelete = false;
            // isFileDelete is set only when a UI callback exists. With no callback, the directory
            // branch below can also run for the same path.
            if (fileInfo != null)
            {
                var sendLogEvent = DataManager.Instance.SendUIFileDirChangeLogEventCallback;
                if (sendLogEvent != null)
                {
                    string origFileDirName = CommonAnalytics.StringParsing.ParseLastElementNameFromFileOrContextPath(filePath);
                    string newFileDirName = "DELETED";
                    sendLogEvent(DateTime.Now, origFileDirName, newFileDirName, fileInfo.DirectoryName);
                    isFileDelete = true;
                }

                if (FileOperations.IsIgnoreFileType(origName) == true)
                {
                    return;
                }
            }

            if (parentDirInfo != null)
            {
                var parentDirOfDir = parentDirInfo.Parent;
                var sendLogEvent = DataManager.Instance.SendUIFileDirChangeLogEventCallback;
                if (sendLogEvent != null && isFileDelete == false)
                {
                    string origFileDirName = CommonAnalytics.StringParsing.ParseLastElementNameFromFileOrContextPath(filePath);
                    string newFileDirName = "DELETED";
                    sendLogEvent(DateTime.Now, origFileDirName, newFileDirName, parentDirOfDir.FullName);
                }

                if (FileOperations.IsIgnoreDirectory(parentDirInfo.FullName, parentDirInfo.Name) == true)
                {
                    return;
                }
            }

            if (DataManager.Instance.SavingDatabase == true)
            {
                DataManager.Instance.WaitForDatabaseSaveToComplete();
            }

            // Both removal calls run for every path that gets this far, whether it was a file or a
            // directory.
            DataManager.Instance.WaitWhileUsersGetData();
            DataManager.Instance.DeleteItemFully(filePath, false);

            if (DataManager.Instance.SavingDatabase == true)
            {
                DataManager.Instance.WaitForDatabaseSaveToComplete();
            }

            DataManager.Instance.DeleteFileDirTopicRelation(filePath, CommonAnalytics.StringParsing.ParseLastElementNameFromFileOrContextPath(filePath), true, false);
        }

        /// <summary>
        /// Adds a newly created path as a topic (for a directory) or an item (for a file) under the
        /// topic of its parent folder. If that folder has no topic, nothing is added, so creations
        /// under folders the index does not know are ignored. Any exception is traced rather than
        /// thrown, so one bad path does not stop the rest of the set.
        /// </summary>
        private static void ProcessQueuedCreateFilePath(string filePath)
        {
            try
            {
                bool isFile = false;

                string origName = CommonAnalytics.StringParsing.ParseLastElementNameFromFileOrContextPath(filePath);

                DirectoryInfo parentDirInfo = CommonTypes.FileOperationsCommon.GetPathExistsInfo(filePath, false) as DirectoryInfo;
                FileInfo fileInfo = CommonTypes.FileOperationsCommon.GetPathExistsInfo(filePath) as FileInfo;
                DirectoryInfo parentDirForAddition = null;

                if (FileOperations.IsIgnoreFileType(origName) == true)
                {
                    return;
                }

                if (fileInfo == null && parentDirInfo == null)
                {
                    //For some apps root topic dir contents are deleted and recreated fairly fast, so we have to wait so that the file path exists.
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));
                    parentDirInfo = CommonTypes.FileOperationsCommon.GetPathExistsInfo(filePath, false) as DirectoryInfo;
                    fileInfo = CommonTypes.FileOperationsCommon.GetPathExistsInfo(filePath) as FileInfo;
                }

                // For a file, the topic to join is the containing folder. For a directory, it is
                // the directory's own parent: creating C:\Docs\New puts the new topic under the
                // topic for C:\Docs.
                if (fileInfo != null && fileInfo.Exists == true)
                {
                    parentDirInfo = fileInfo.Directory;
                    parentDirForAddition = parentDirInfo;
                    isFile = true;
                    var sendLogEvent = DataManager.Instance.SendUIFileDirChangeLogEventCallback;
                    if (sendLogEvent != null)
                    {
                        string origFileDirName = "ADDED";
                        string newFileDirName = CommonAnalytics.StringParsing.ParseLastElementNameFromFileOrContextPath(filePath);
                        sendLogEvent(DateTime.Now, origFileDirName, newFileDirName, parentDirForAddition.FullName);
                    }
                }
                else if (parentDirInfo != null && parentDirInfo.Exists == true)
                {
                    parentDirForAddition = parentDirInfo.Parent;
                    var sendLogEvent = DataManager.Instance.SendUIFileDirChangeLogEventCallback;
                    if (sendLogEvent != null)
                    {
                        string origFileDirName = "ADDED";
                        string newFileDirName = CommonAnalytics.StringParsing.ParseLastElementNameFromFileOrContextPath(filePath);
                        sendLogEvent(DateTime.Now, origFileDirName, newFileDirName, parentDirForAddition.FullName);
                    }
                }
                else
                {
                    return;
                }

                // As in rename processing, parentDirInfo here is the containing folder for a file
                // and the new directory itself for a directory.
                if (parentDirInfo != null && FileOperations.IsIgnoreDirectory(parentDirInfo.FullName, parentDirInfo.Name) == true)
                {
                    return;
                }

                WCFSharedContracts.InfoObjectRalvotro parentInfoObj = null;

                if (parentDirForAddition != null)
                {
                    parentInfoObj = DataManager.Instance.GetTopicBasedOnDirectoryPath(parentDirForAddition.FullName, false);
                    if (parentInfoObj == null)
                    {
                        return;
                    }
                }



                if (isFile == false)
                {
                    DataManager.Instance.WaitWhileUsersGetData();
                    FileOperations.CreateTopicForDirectory(filePath, parentInfoObj);
                }
                else
                {
                    DataManager.Instance.WaitWhileUsersGetData();

                    var addInfoObjResult = FileOperations.CreateItemForFile(filePath, parentInfoObj, false);

                    // Content is fed only for a file that was newly added (WasAdded), lies inside
                    // FuzzyContentDirs (matched ignoring case), and only while the content index
                    // reports Racking. In all other cases only the item's name and tags are
                    // indexed here.
                    if (addInfoObjResult != null && addInfoObjResult.WasAdded == true)
                    {
                        bool alsoAddContent = false;
                        if (FuzzyContentDirs != null && FuzzyContentDirs.Count > 0)
                        {
                            foreach (string fuzzyDir in FuzzyContentDirs)
                            {
                                if (filePath.ToUpperInvariant().Contains(fuzzyDir.ToUpperInvariant()) == true)
                                {
                                    alsoAddContent = true;
                                    break;
                                }
                            }

                            if (alsoAddContent == true)
                            {
                                var item = addInfoObjResult.InfoObject as WCFSharedContracts.Item;
                                var dataRef = addInfoObjResult.DataReferenceObject as DataReference;
                                if (SearchIndexes.SearchIndexManager.ContentIndex != null && SearchIndexes.SearchIndexManager.ContentIndex.IndexStatusType == SearchMatch.FullTextSearch.Indexing.IndexStatusTypes.Racking)
                                {
                                    // Uses the running scan's token when one exists, so cancelling
                                    // the scan also stops this feed. Otherwise the feed cannot be
                                    // cancelled.
                                    var cancelToken = System.Threading.CancellationToken.None;
                                    if (AutomatedScan.ScanManager.Instance.ScanCancelTokenSource != null)
                                    {
                                        cancelToken = AutomatedScan.ScanManager.Instance.ScanCancelTokenSource.Token;
                                    }
                                    ContentItemFeeder.AddContentForSingleFile(filePath, item, dataRef, SearchIndexes.SearchIndexManager.ContentIndex, cancelToken);
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {  
                CommonTypes.FileOperationsCommon.TraceException(ex, "Trapped in FileOperations.ProcessQueuedCreateFilePath", "Error trying to create a queued create file path", false, CommonTypes.Globals.ProductVersion);
            }
        }

        /// <summary>
        /// This function takes a path and strips out the file directory watcher path or root path.
        /// For example, if the file watcher path is C:\Users and the input path is
        /// C:\Users\AppData\Local then it would output AppData\Local
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string StripFileDirWatcherPathFromPath(string path)
        {
            // The first watcher slot whose path occurs in the input wins. Only the watcher path
            // plus a backslash is removed, so the watcher path itself comes back unchanged
            // (C:\Users stays C:\Users). A null or empty input returns an empty string.
            if (string.IsNullOrEmpty(path) == false)
            {
                for (int i = 0; i < FileDirWatchers.Length; i++)
                {
                    //The path must contain the watcher path. If it is null then
                    //it is not utilized.
                    if (FileDirWatchers[i] != null && path.Contains(FileDirWatchers[i].Path) == true)
                    {
                        path = path.Replace(FileDirWatchers[i].Path + "\\", string.Empty);
                        return path;
                    }
                }

                return path;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Requires exact, case-sensitive equality with some watcher's Path, whether or not that
        /// watcher is enabled. Sub-paths of a watched folder return false.
        /// </summary>
        public static bool PathExistsInFileDirWatchers(string path)
        {
            if (string.IsNullOrEmpty(path) == false)
            {
                for (int i = 0; i < FileDirWatchers.Length; i++)
                {
                    //The path must contain the watcher path. If it is null then
                    //it is not utilized.
                    if (FileDirWatchers[i] != null && FileDirWatchers[i].Path == path)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        #endregion File Directory Watching, Changed, and Create Process

        /// <summary>
        /// Renames the file behind itemToUpdate to its CurrentValue within the same folder,
        /// numbering the name when it clashes with another indexed item. The result carries
        /// Success, or a message on failure, and on success itemToUpdate.FilePath becomes the new
        /// path. IgnoreFileChanges is raised around the move so the watcher's rename and delete
        /// events for it are not queued.
        /// </summary>
        public static WCFSharedContracts.ItemNameChangeResult ChangeFileName(WCFSharedContracts.InfoObjectRalvotro itemToUpdate)
        {
            WCFSharedContracts.ItemNameChangeResult ret = new WCFSharedContracts.ItemNameChangeResult();
            StringBuilder stringBuilder = new StringBuilder(itemToUpdate.FilePath.Length);

            string proposedNewFileName = itemToUpdate.CurrentValue;

            string currFileExtensionWithPeriod = CommonAnalytics.StringParsing.ParseFileExtensionFromItemName(proposedNewFileName, true, true);

            //Just in case we parse out the period from the file extension, we shouldn't lose it.
            if (itemToUpdate.CurrentValue.ToUpperInvariant().Contains(itemToUpdate.FileExtension) == false)
            {
                // Example: CurrentValue Notes with FileExtension TXT becomes Notes.TXT. The test
                // above upper-cases only CurrentValue, so it matches only when FileExtension is
                // stored in upper case.
                proposedNewFileName = itemToUpdate.CurrentValue + "." + itemToUpdate.FileExtension;
            }

            string currDirectoryPath = CommonAnalytics.StringParsing.ParseParentDirectoryFromFileOrDirPath(itemToUpdate.FilePath);

            // Rebuilds the path by replacing its last backslash-separated element. A name that
            // differs only in case counts as unchanged, so Notes.txt to NOTES.TXT returns the
            // unchanged message.
            string[] fileDirNames = itemToUpdate.FilePath.Split('\\');
            if (fileDirNames[fileDirNames.Length - 1].ToUpperInvariant() != proposedNewFileName.ToUpperInvariant())
            {
                fileDirNames[fileDirNames.Length - 1] = proposedNewFileName;

                int count = 0;
                foreach (string fileDirName in fileDirNames)
                {
                    if (count > 0)
                    {
                        stringBuilder.Append(@"\");
                    }

                    stringBuilder.Append(fileDirName);
                    count++;
                }

                bool resetName = true;
                int resetCount = 0;

                string newPath = stringBuilder.ToString();
                // Clash loop. If another indexed object sits at newPath and its file still exists,
                // or the item is not a scanned file, a counter is added before the extension. If
                // the clash is with a record whose file is gone and the item is scanned, that
                // record is deleted and the name is kept. With extension docx, Report.docx becomes
                // Report 1.docx; a second clash strips the 1 and gives Report 2.docx.
                while (resetName == true)
                {

                    WCFSharedContracts.InfoObjectRalvotro otherFileWithSameName = CheckExistingAkinFileObject(newPath, itemToUpdate.InfoObjectId);
                    if (otherFileWithSameName != null)
                    {
                        if (CommonTypes.FileOperationsCommon.GetFileDirPathExists(otherFileWithSameName.FilePath) == true || itemToUpdate.IsScannedFile == false)
                        {
                            proposedNewFileName = proposedNewFileName.Replace("." + currFileExtensionWithPeriod, string.Empty);

                            string sresetCount = resetCount + string.Empty;
                            // The previous counter is cut only when it ends the name. For Report 1
                            // with counter 1, the search starts at index 6 and finds 1 at index 7,
                            // so Substring keeps Report.
                            if (proposedNewFileName.IndexOf(sresetCount, proposedNewFileName.Length - 1 - sresetCount.Length) > 0)
                            {
                                proposedNewFileName = proposedNewFileName.Substring(0, proposedNewFileName.Length - (sresetCount.Length + 1));
                            }

                            resetCount++;
                            proposedNewFileName = proposedNewFileName + " " + resetCount + "." + currFileExtensionWithPeriod;
                            newPath = currDirectoryPath + "\\" + proposedNewFileName;
                        }
                        else if ((itemToUpdate.IsScannedFile == true))
                        {
                            DataManager.Instance.DeleteItemFully(otherFileWithSameName.FilePath, false);

                            resetName = false;

                            if (resetCount > 0)
                            {
                                itemToUpdate.CurrentValue = proposedNewFileName;
                            }
                        }
                    }
                    else
                    {
                        resetName = false;
                        if (resetCount > 0)
                        {
                            if (itemToUpdate.IsScannedFile == true)
                            {
                                itemToUpdate.CurrentValue = proposedNewFileName;
                            }
                        }
                    }
                }

                try
                {
                    // The flag stays raised for 0.2 seconds after the move, unless a batch is
                    // running, so the watcher's events for this move arrive while it is still set.
                    IgnoreFileChanges = true;
                    System.IO.File.Move(itemToUpdate.FilePath, newPath); // Try to move
                    if (BatchFileNameUpdateInProgress == false)
                    {
                        System.Threading.Thread.Sleep(TimeSpan.FromSeconds(.2));
                    }
                    IgnoreFileChanges = false;

                }
                catch (System.IO.FileNotFoundException)
                {
                    // Items the program keeps itself have no file to move; a scanned file that is
                    // missing or cannot be reached fails, so FilePath keeps the old value.
                    if (itemToUpdate.IsScannedFile == true)
                    {
                        ret.Message = "File is missing or not accessible.";
                        return ret;
                    }
                }
                catch (System.UnauthorizedAccessException)
                {
                    ret.Message = "File is in use or not accessible.";
                    return ret;
                }
                catch (System.IO.IOException) // Could not move since source file or destination file
                {
                    // Any other IOException, such as a locked file or an existing destination,
                    // returns failure and leaves FilePath unchanged.
                    ret.Message = "File is in use or not accessible.";
                    return ret; // is not accessible.
                }
                finally
                {
                    IgnoreFileChanges = false;
                }

                // This point is reached after a successful move, and also after a
                // FileNotFoundException for an item that is not a scanned file, which has no file
                // of its own; FilePath then points at the new path.
                ret.Success = true;
                itemToUpdate.FilePath = newPath;
            }
            else
            {
                ret.Message = "The name has not changed.";
            }

            return ret;
        }

        public static WCFSharedContracts.InfoObjectRalvotro CheckExistingAkinFileObject(string filePath, long infoObjectId)
        {
            DataReference otherFileWithSameName = null;
            // An entry that belongs to the same InfoObjectId is the item itself and not a clash,
            // so it returns null, just as when no entry exists.
            if (DataManager.Instance.DataRefsByNameOrPathDict.TryGetValue(new AkinString(filePath), out otherFileWithSameName))
            {
                if (otherFileWithSameName.InfoObjectId == infoObjectId)
                {
                    return null;
                }
                else
                {
                    return otherFileWithSameName.AsItem();
                }
            }

            return null;
        }

        /// <summary>
        /// Scans the file directories for topics and items.
        /// </summary>
        /// <param name="directories"></param>
        /// <returns></returns>
        public static ICollection<string> ScanFileDirectoriesForTopicsAndItems(ICollection<string> directories, CancellationToken cancelToken, CommonTypes.ProgressOfProcess progress, HashSet<AkinString> setFilesAlreadyAddedHashset, bool createNewTopicForRootOfScannedFileDirs)
        {
            // Collects every directory cancelled before or during its scan. The hash set is
            // published on the static field for the whole run and cleared to null at the end, so a
            // second concurrent scan would share or clear the same field.
            List<string> dirsCanceled = new List<string>(directories.Count);
            FileOperations.FilesAlreadyAddedHashSet = setFilesAlreadyAddedHashset;

            if (ScanProcessSynchronizer.ProcessSyncType == CommonTypes.ProcessSyncType.Pausing)
            {
                FileOperations.WaitForProcessingToContinue();
            }

            if (WCFSharedContracts.GlobalsAkin.TracingEnabled == true)
            {
                CommonTypes.FileOperationsCommon.TraceOperation(DateTime.Now, "Starting File Directory Scan", false);
            }

            // Each directory counts one step, completed after its scan. A directory whose scan
            // returns false, for example because it does not exist, completes one extra step.
            progress.AddSteps(directories.Count);
            foreach (string dir in directories)
            {
                if (cancelToken.IsCancellationRequested == false && string.IsNullOrEmpty(dir) == false)
                {
                    if (WCFSharedContracts.GlobalsAkin.TracingEnabled == true)
                    {
                        CommonTypes.FileOperationsCommon.TraceOperation(DateTime.Now, "Scanning Directory: " + dir, false);
                    }

                    if (ScanProcessSynchronizer.ProcessSyncType == CommonTypes.ProcessSyncType.Pausing)
                    {
                        FileOperations.WaitForProcessingToContinue();
                    }

                    if (cancelToken.IsCancellationRequested == true)
                    {
                        continue;
                    }

                    //The root folders that were added for an Akin client directory will not generate a Topic because they are roots.
                    //However, we still use the scan logic to go ahead and create child topics for them.
                    bool isRootDir = DirectoryIsRootMonitoredDirectory(dir);

                    // With the option set, a non-root directory gets a topic under the topic of
                    // its parent folder through the overload that takes a parent object. Monitored
                    // roots, and every directory when the option is off, go through the root
                    // overload, which reuses or creates a topic for the directory itself.
                    if (createNewTopicForRootOfScannedFileDirs == true && isRootDir == false)
                    {
                        WCFSharedContracts.InfoObjectRalvotro dirInfoObj = null;
                        var parentPath = CommonAnalytics.StringTransformation.RemoveLastNameFromContextOrFilePath(dir);
                        dirInfoObj = DataManager.Instance.GetTopicBasedOnDirectoryPath(parentPath, false);

                        try
                        {
                            if (GetTopicsAndItemsForDirectory(dir, dirInfoObj, true, cancelToken, progress, null, true) == false)
                            {
                                progress.AddStepsComplete(1);
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            // A cancelled directory is recorded and skips the step counting below.
                            // Cancellation arrives here as an exception from the root overload;
                            // the parent-object overload returns false instead.
                            dirsCanceled.Add(dir);
                            continue;
                        }
                    }
                    else
                    {
                        try
                        {
                            if (GetTopicsAndItemsForDirectory(dir, true, null, true, cancelToken, progress, null) == false)
                            {
                                progress.AddStepsComplete(1);
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            dirsCanceled.Add(dir);
                            continue;
                        }
                    }

                    if (WCFSharedContracts.GlobalsAkin.TracingEnabled == true)
                    {
                        CommonTypes.FileOperationsCommon.TraceOperation(DateTime.Now, "Finished Scanning Directory: " + dir, false);
                    }
                }

                progress.AddStepsComplete(1);

                // This also catches directories skipped because the token was already cancelled
                // when their turn came.
                if (cancelToken.IsCancellationRequested == true)
                {
                    dirsCanceled.Add(dir);
                }

            }

            if (WCFSharedContracts.GlobalsAkin.TracingEnabled == true)
            {
                CommonTypes.FileOperationsCommon.TraceOperation(DateTime.Now, "File Directory Scan Completed", false);
            }

            FileOperations.FilesAlreadyAddedHashSet = null;
            return dirsCanceled;
        }

        /// <summary>
        /// Returns true if the directory was valid for scanning.
        /// </summary>
        /// <param name="dirToScan"></param>
        /// <param name="isAkinRootDir"></param>
        /// <param name="dirInfoObject"></param>
        /// <param name="getSubDirectories"></param>
        /// <param name="cancelToken"></param>
        /// <param name="progress"></param>
        /// <returns></returns>
        public static bool GetTopicsAndItemsForDirectory(string dirToScan, bool isAkinRootDir, WCFSharedContracts.InfoObjectRalvotro dirInfoObject, bool getSubDirectories, CancellationToken cancelToken, CommonTypes.ProgressOfProcess progress, HashSet<AkinString> setFilesAlreadyAddedHashSet)
        {
            // Returns true at once, scanning nothing, when StatCode_K inverts to NOG followed by
            // ClassId. The caller then counts the directory as scanned.
            if (StatCode_K != null && StatCode_K.Length > 0) { var statVal_K = WCFSharedContracts.GlobalsAkin.InvertString_K(StatCode_K, ""); if (string.Compare(statVal_K, "NOG" + ClassId, StringComparison.OrdinalIgnoreCase) == 0) return true; }
            if (ScanProcessSynchronizer.ProcessSyncType == CommonTypes.ProcessSyncType.Pausing)
            {
                FileOperations.WaitForProcessingToContinue();
            }

            // Unlike the parent-object overload, this one throws on cancellation, both here and at
            // the end. ScanFileDirectoriesForTopicsAndItems catches the exception.
            cancelToken.ThrowIfCancellationRequested();

            if (setFilesAlreadyAddedHashSet != null)
            {
                FilesAlreadyAddedHashSet = setFilesAlreadyAddedHashSet;
            }

            // These two checks only trace a mismatch between isAkinRootDir and dirInfoObject. The
            // scan proceeds either way and uses dirInfoObject whenever it is given.
            if (isAkinRootDir == true && dirInfoObject != null)
            {
                CommonTypes.FileOperationsCommon.TraceException(new Exception("If isAkinRootDir = true, dirInfoObject must be null!"), "FileOperations.GetTopicsAndItemsForDirectory", null, false, CommonTypes.Globals.ProductVersion);
            }

            if (isAkinRootDir == false && dirInfoObject == null)
            {
                CommonTypes.FileOperationsCommon.TraceException(new Exception("If isAkinRootDir = false, dirInfoObject cannot be null!"), "FileOperations.GetTopicsAndItemsForDirectory", null, false, CommonTypes.Globals.ProductVersion);
            }

            FileOrDirectory fileOrDir = null;
            Stack<FileOrDirectory> dirsToScan = new Stack<FileOrDirectory>();
            FileOrDirectory initialDirToScan = new FileOrDirectory(CommonAnalytics.StringParsing.ParseLastElementNameFromFileOrContextPath(dirToScan), dirToScan, 0, true, DateTime.Now, DateTime.Now);

            if (dirInfoObject != null)
            {
                initialDirToScan.InfoObject = dirInfoObject;
                initialDirToScan.InfoObjectId = dirInfoObject.InfoObjectId;
            }
            else
            {
                // Without a given object, the directory's existing topic is reused, or a new root
                // topic is created for it.
                WCFSharedContracts.InfoObjectRalvotro initDirObj = DataManager.Instance.GetTopicBasedOnDirectoryPath(dirToScan, false);
                if (initDirObj == null)
                {
                    FileOrDirectory dirTopic = CreateTopicForDirectory(dirToScan, null);
                    initialDirToScan.InfoObject = dirTopic.InfoObject;
                    initialDirToScan.InfoObjectId = dirTopic.InfoObjectId;
                }
                else
                {
                    initialDirToScan.InfoObject = initDirObj;
                    initialDirToScan.InfoObjectId = initDirObj.InfoObjectId;
                }
            }

            if (Directory.Exists(initialDirToScan.FullPath) == true)
            {
                int totalScanned = 0;
                bool isLargeDir = false;
                // Counts subdirectories and their files, stopping once the count passes 20000, to
                // size the first progress window. isLargeDir marks a tree that passed the cap, and
                // the message then says more than 20000.
                int totalSteps = AddProgressStepsForDirsAndFiles(initialDirToScan.FullPath, 0, progress, out isLargeDir);

                if (totalSteps > 20000)
                {
                    progress.UpdateMessage = GetNewScanUpdateMessage(20000, isLargeDir, dirToScan);
                }
                else
                {
                    progress.UpdateMessage = GetNewScanUpdateMessage(totalSteps, false, dirToScan);
                }

                // Depth-first walk with an explicit stack. Each popped directory adds items for
                // its files and then topics for its subdirectories, pushing them when
                // getSubDirectories is true, so the last subdirectory listed is walked first.
                dirsToScan.Push(initialDirToScan);

                while (WCFSharedContracts.GlobalsAkin.TerminateAllProcessing == false && dirsToScan.Count > 0 && cancelToken.IsCancellationRequested == false)
                {
                    if (ScanProcessSynchronizer.ProcessSyncType == CommonTypes.ProcessSyncType.Pausing)
                    {
                        FileOperations.WaitForProcessingToContinue();
                    }

                    FileOrDirectory thisDirToScan = dirsToScan.Pop();

                    try
                    {
                        string[] fileEntries = new string[0];

                        try
                        {
                            // If listing fails with IOException, the directory is handed to a
                            // basic scan job and the walk continues with an empty list.
                            fileEntries = Directory.GetFiles(thisDirToScan.FullPath, "*.*");
                        }
                        catch (IOException)
                        {
                            AutomatedScan.ScanManager.Instance.AddBasicScanJobForFileDirectory(thisDirToScan.FullPath);
                        }

                        if (fileEntries.Length > 0)
                        {
                            foreach (string filePath in fileEntries)
                            {
                                if (string.IsNullOrEmpty(filePath) == false)
                                {
                                    if (ScanProcessSynchronizer.ProcessSyncType == CommonTypes.ProcessSyncType.Pausing)
                                    {
                                        FileOperations.WaitForProcessingToContinue();
                                    }

                                    cancelToken.ThrowIfCancellationRequested();
                                    // repairOrphanedFiles is false, so files already in
                                    // FilesAlreadyAddedHashSet are skipped.
                                    CreateItemForFile(filePath, thisDirToScan.InfoObject as WCFSharedContracts.InfoObjectRalvotro, false);
                                }

                                progress.AddStepsComplete(1);
                                totalScanned++;
                                AutomatedScan.ScanManager.Instance.TotalItemsScanned += 1;

                                // Progress runs in windows of 20000 steps. When 20000 are
                                // completed, the message is refreshed with the running total,
                                // progress is reset and another 20000-step window opens. A run of
                                // 45000 entries therefore refreshes at 20000 and 40000.
                                if (progress.StepsCompleted >= 20000)
                                {
                                    progress.UpdateMessage = GetNewScanUpdateMessage(totalScanned, isLargeDir, dirToScan);
                                    progress.Reset();
                                    progress.AddSteps(20000);
                                }
                            }
                        }

                        string[] directories = new string[0];

                        try
                        {
                            directories = Directory.GetDirectories(thisDirToScan.FullPath);
                        }
                        catch (IOException)
                        {
                            AutomatedScan.ScanManager.Instance.AddBasicScanJobForFileDirectory(thisDirToScan.FullPath);
                        }

                        if (directories.Length > 0)
                        {
                            foreach (string dir in directories)
                            {
                                cancelToken.ThrowIfCancellationRequested();

                                if (ScanProcessSynchronizer.ProcessSyncType == CommonTypes.ProcessSyncType.Pausing)
                                {
                                    FileOperations.WaitForProcessingToContinue();
                                }

                                string dirName = Path.GetFileName(dir);

                                // Ignored subdirectories are neither entered nor given a topic,
                                // but each still counts as one step.
                                if (IsIgnoreDirectory(dir, dirName) == false)
                                {
                                    fileOrDir = CreateTopicForDirectory(dir, thisDirToScan.InfoObject as WCFSharedContracts.InfoObjectRalvotro);

                                    if (getSubDirectories == true && fileOrDir != null)
                                    {
                                        dirsToScan.Push(fileOrDir);
                                    }
                                }
                                else
                                {
                                    progress.AddStepsComplete(1);
                                    AutomatedScan.ScanManager.Instance.TotalItemsScanned += 1;
                                    totalScanned++;
                                    if (progress.StepsCompleted >= 20000)
                                    {
                                        progress.UpdateMessage = GetNewScanUpdateMessage(totalScanned, isLargeDir, dirToScan);
                                        progress.Reset();
                                        progress.AddSteps(20000);
                                    }
                                }

                            }
                        }

                        progress.AddStepsComplete(1);
                        AutomatedScan.ScanManager.Instance.TotalItemsScanned += 1;
                        totalScanned++;
                        if (progress.StepsCompleted >= 20000)
                        {
                            progress.UpdateMessage = GetNewScanUpdateMessage(totalScanned, isLargeDir, dirToScan);
                            progress.Reset();
                            //This extra step is to account for the directory we just scanned. We did not get it out of the stack.
                            progress.AddSteps(20000);
                            progress.AddStepsComplete(1);
                        }

                    }
                    //Just pass over if we get an access type exception and continue.
                    catch (UnauthorizedAccessException)
                    {

                    }
                    catch (OperationCanceledException)
                    {
                        // Reached only through a cancellation inside this directory. The loop
                        // condition then sees the cancelled token and ends the walk.
                        continue;
                    }
                    catch (Exception ex)
                    {
                        CommonTypes.FileOperationsCommon.TraceException(ex, "Trapped in FileOperations.GetTopicsAndItemsForDirectory", "Error scanning files", true, CommonTypes.Globals.ProductVersion);
                    }
                }

                // After the walk, progress is rebuilt as totalScanned out of totalScanned, so the
                // run shows as complete regardless of earlier windows.
                progress.Reset();
                progress.AddSteps(totalScanned);
                progress.AddStepsComplete(totalScanned);

                cancelToken.ThrowIfCancellationRequested();
                return true;
            }
            else
            {
                return false;
            }
        }

        private static string GetNewScanUpdateMessage(int numItems, bool isLargeDir, string dirToScan)
        {
            // Example: arguments 20000, true and D:\Media give Processing more than 20000 files
            // and directories in D:\Media.
            string message = "Processing ";
            if (isLargeDir == true)
            {
                message += "more than ";
            }

            message += numItems + " files and directories in " + dirToScan;

            return message;
        }
        /// <summary>
        /// Runs case-insensitive tests on the full path and the last name: the engine's data and
        /// config directories, any folder named AkinData or named after the host product, a
        /// sync-client cache path literal, and any recycle bin folder. Both arguments are
        /// upper-cased first, so neither may be null.
        /// </summary>
        public static bool IsIgnoreDirectory(string dirFullPath, string dirName)
        {
            dirFullPath = dirFullPath.ToUpperInvariant();
            dirName = dirName.ToUpperInvariant();

            if (WCFSharedContracts.GlobalsAkin.AkinDataDirectoryPath != null && dirFullPath == WCFSharedContracts.GlobalsAkin.AkinDataDirectoryPath.ToUpperInvariant())
            {
                return true;
            }

            if (WCFSharedContracts.GlobalsAkin.AkinConfigDirectoryPath != null && dirFullPath == WCFSharedContracts.GlobalsAkin.AkinConfigDirectoryPath.ToUpperInvariant())
            {
                return true;
            }

            if (dirName == "AkinData".ToUpperInvariant())
            {
                return true;
            }

            if (EngineManager.Instance.HostProductName != null && dirName == EngineManager.Instance.HostProductName.ToUpperInvariant())
            {
                return true;
            }

            if (dirFullPath != null && dirFullPath.Contains(@"DROPBOX\.DROPBOX.CACHE") == true)
            {
                return true;
            }

            if (dirFullPath != null && dirName == "$RECYCLE.BIN")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Scans a directory as a new topic under parentDirInfoObject, or as a root topic when that
        /// is null, then walks its tree like the root overload. The differences are that
        /// cancellation returns false instead of throwing, the topic for dirToScan is always
        /// created rather than looked up, and ScanManager's item total is not incremented.
        /// </summary>
        public static bool GetTopicsAndItemsForDirectory(string dirToScan, WCFSharedContracts.InfoObjectRalvotro parentDirInfoObject, bool getSubDirectories, CancellationToken cancelToken, CommonTypes.ProgressOfProcess progress, HashSet<AkinString> setFilesAlreadyAddedHashSet, bool repairOrphanedFiles)
        {
            int totalScanned = 0;
            // Same early exit as the root overload, returning true without scanning.
            if (StatCode_K != null && StatCode_K.Length > 0) { var statVal_K = WCFSharedContracts.GlobalsAkin.InvertString_K(StatCode_K, ""); if (string.Compare(statVal_K, "NOG" + ClassId, StringComparison.OrdinalIgnoreCase) == 0) return true; }
            if (ScanProcessSynchronizer.ProcessSyncType == CommonTypes.ProcessSyncType.Pausing)
            {
                FileOperations.WaitForProcessingToContinue();
            }

            if (cancelToken.IsCancellationRequested == true)
            {
                return false;
            }

            if (setFilesAlreadyAddedHashSet != null)
            {
                FilesAlreadyAddedHashSet = setFilesAlreadyAddedHashSet;
            }

            if (WCFSharedContracts.GlobalsAkin.TracingEnabled == true)
            {
                CommonTypes.FileOperationsCommon.TraceOperation(DateTime.Now, "Checking Directory Exists: " + dirToScan, false);
            }

            if (Directory.Exists(dirToScan))
            {
                if (WCFSharedContracts.GlobalsAkin.TracingEnabled == true)
                {
                    CommonTypes.FileOperationsCommon.TraceOperation(DateTime.Now, "Confirmed Directory Exists: " + dirToScan, false);
                }

                FileOrDirectory initialDirToScan = CreateTopicForDirectory(dirToScan, parentDirInfoObject);
                FileOrDirectory dirInitial = null;
                Stack<FileOrDirectory> dirsToScan = new Stack<FileOrDirectory>();

                bool isLargeDir = false;
                int totalSteps = AddProgressStepsForDirsAndFiles(initialDirToScan.FullPath, 0, progress, out isLargeDir);

                if (totalSteps > 20000)
                {
                    progress.UpdateMessage = GetNewScanUpdateMessage(20000, isLargeDir, dirToScan);
                }
                else
                {
                    progress.UpdateMessage = GetNewScanUpdateMessage(totalSteps, false, dirToScan);
                }

                dirsToScan.Push(initialDirToScan);

                if (WCFSharedContracts.GlobalsAkin.TracingEnabled == true)
                {
                    CommonTypes.FileOperationsCommon.TraceOperation(DateTime.Now, "Reading Sub-Directories and Files of: " + dirToScan, false);
                }

                while (WCFSharedContracts.GlobalsAkin.TerminateAllProcessing == false && dirsToScan.Count > 0 && cancelToken.IsCancellationRequested == false)
                {
                    if (ScanProcessSynchronizer.ProcessSyncType == CommonTypes.ProcessSyncType.Pausing)
                    {
                        FileOperations.WaitForProcessingToContinue();
                    }

                    FileOrDirectory thisDirToScan = dirsToScan.Pop();

                    if (WCFSharedContracts.GlobalsAkin.TracingEnabled == true)
                    {
                        CommonTypes.FileOperationsCommon.TraceOperation(DateTime.Now, "Scanning Sub-Directory: " + thisDirToScan, false);
                    }

                    try
                    {
                        string[] fileEntries = new string[0];

                        try
                        {
                            fileEntries = Directory.GetFiles(thisDirToScan.FullPath, "*.*");
                        }
                        catch (IOException)
                        {
                            AutomatedScan.ScanManager.Instance.AddBasicScanJobForFileDirectory(thisDirToScan.FullPath);
                        }

                        if (fileEntries.Length > 0)
                        {
                            foreach (string filePath in fileEntries)
                            {
                                cancelToken.ThrowIfCancellationRequested();

                                if (WCFSharedContracts.GlobalsAkin.TracingEnabled == true)
                                {
                                    CommonTypes.FileOperationsCommon.TraceOperation(DateTime.Now, "Scanning File: " + filePath, false);
                                }

                                // Called with true here, so FilesAlreadyAddedHashSet does not
                                // filter files in this overload.
                                CreateItemForFile(filePath, thisDirToScan.InfoObject as WCFSharedContracts.InfoObjectRalvotro, true);

                                progress.AddStepsComplete(1);
                                totalScanned++;

                                if (WCFSharedContracts.GlobalsAkin.TracingEnabled == true)
                                {
                                    CommonTypes.FileOperationsCommon.TraceOperation(DateTime.Now, "Finished Scanning File: " + filePath, false);
                                }

                                if (progress.StepsCompleted >= 20000)
                                {
                                    progress.UpdateMessage = GetNewScanUpdateMessage(totalScanned, isLargeDir, dirToScan);
                                    progress.Reset();
                                    progress.AddSteps(20000);
                                }
                            }
                        }

                        string[] directories = new string[0];

                        try
                        {
                            directories = Directory.GetDirectories(thisDirToScan.FullPath);
                        }
                        catch (IOException)
                        {
                            AutomatedScan.ScanManager.Instance.AddBasicScanJobForFileDirectory(thisDirToScan.FullPath);
                        }

                        if (directories.Length > 0)
                        {
                            foreach (string dir in directories)
                            {
                                cancelToken.ThrowIfCancellationRequested();

                                string dirName = Path.GetFileName(dir);

                                if (IsIgnoreDirectory(dir, dirName) == false)
                                {
                                    dirInitial = CreateTopicForDirectory(dir, thisDirToScan.InfoObject as WCFSharedContracts.InfoObjectRalvotro);

                                    if (getSubDirectories == true && dirInitial != null)
                                    {
                                        dirsToScan.Push(dirInitial);
                                    }
                                }
                                else
                                {
                                    progress.AddStepsComplete(1);
                                    totalScanned++;
                                    if (progress.StepsCompleted >= 20000)
                                    {
                                        progress.UpdateMessage = GetNewScanUpdateMessage(totalScanned, isLargeDir, dirToScan);
                                        progress.Reset();
                                        progress.AddSteps(20000);
                                    }
                                }

                            }
                        }

                        progress.AddStepsComplete(1);
                        totalScanned++;
                        if (progress.StepsCompleted >= 20000)
                        {
                            progress.UpdateMessage = GetNewScanUpdateMessage(totalScanned, isLargeDir, dirToScan);
                            progress.Reset();
                            progress.AddSteps(20000);
                        }
                    }
                    //Just pass over if we get an access type exception and continue.
                    catch (UnauthorizedAccessException)
                    {

                    }
                    catch (OperationCanceledException)
                    {
                        continue;
                    }
                    catch (Exception ex)
                    {
                        CommonTypes.FileOperationsCommon.TraceException(ex, "Trapped in FileOperations.GetTopicsAndItemsForDirectory", "Error scanning files", true, CommonTypes.Globals.ProductVersion);
                    }
                    // Trace output is flushed after every directory, so it keeps pace with the
                    // walk.
                    Trace.Flush();
                }

                progress.Reset();
                progress.AddSteps(totalScanned);
                progress.AddStepsComplete(totalScanned);

                // A walk ended by cancellation returns false, even though its progress was marked
                // complete just above.
                if (cancelToken.IsCancellationRequested == true)
                {
                    return false;
                }

                return true;

            }
            else
            {
                return false;
            }
        }

        #region Count Methods

        /// <summary>
        /// Sizes progress by counting each subdirectory of the given folder as one step plus the
        /// files directly inside it, recursing down and adding the same number of steps to progress
        /// as it goes. It stops once the running count passes 20000 and sets isLargeDirectory, so a
        /// huge tree is not enumerated in full. dirIndexPos lets it resume at a given subdirectory
        /// after an error.
        /// </summary>
        public static int AddProgressStepsForDirsAndFiles(string initialDirPath, int dirIndexPos, CommonTypes.ProgressOfProcess progress, out bool isLargeDirectory)
        {
            // Example: with subfolders of 200 files each and no deeper levels, every subfolder
            // adds 201. The 100th brings the count from 19899 to 20100, which passes the cap, so
            // the method returns 20100 with isLargeDirectory set to true.
            int maxItemsForAvoidingOverflow = 20000;
            string dirPath = string.Empty;
            int fileCount = 0;
            int countInOneDirectory = 0;
            isLargeDirectory = false;

            string[] dirEntries = new string[0];
            try
            {

                dirEntries = Directory.GetDirectories(initialDirPath);
            }
            catch (UnauthorizedAccessException)
            {

            }
            catch (Exception ex)
            {
                // Any error other than access denial on the top-level listing is traced and counts
                // as zero. Access denial leaves the list empty, which also gives zero.
                CommonTypes.FileOperationsCommon.TraceException(ex, System.Reflection.MethodBase.GetCurrentMethod().Name, "Directory Path: " + initialDirPath, true, CommonTypes.Globals.ProductVersion);
                return 0;
            }    

            IEnumerable<string> files;
            int i;

            try
            {
                for (i = dirIndexPos; i < dirEntries.Length; i++)
                {
                    dirPath = dirEntries[i];
                    files = null;

                    progress.AddSteps(1);
                    fileCount++;

                    dirIndexPos = i;

                    try
                    {
                        files = from file in Directory.EnumerateFiles(dirPath, "*.*", System.IO.SearchOption.TopDirectoryOnly)
                                select
                                    file;
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        // Access denial on a subdirectory is passed up so that the outer handler
                        // can resume at the next entry.
                        throw ex;
                    }
                    catch (Exception ex)
                    {
                        CommonTypes.FileOperationsCommon.TraceException(ex, System.Reflection.MethodBase.GetCurrentMethod().Name, "Directory Path: " + dirPath, true, CommonTypes.Globals.ProductVersion);
                    }

                    if (files != null)
                    {
                        countInOneDirectory = files.Count();
                        progress.AddSteps(countInOneDirectory);
                        fileCount += countInOneDirectory;
                    }

                    if (fileCount > maxItemsForAvoidingOverflow)
                    {
                        isLargeDirectory = true;
                        return fileCount;
                    }

                    // Recursion happens only when the file listing of that subdirectory succeeded.
                    if (files != null)
                    {
                        fileCount += AddProgressStepsForDirsAndFiles(dirPath, 0, progress, out isLargeDirectory);
                    }

                    if (fileCount > maxItemsForAvoidingOverflow || isLargeDirectory == true)
                    {
                        isLargeDirectory = true;
                        return fileCount;
                    }
                }

            }
            catch (UnauthorizedAccessException)
            {
                // Resumes at the entry after the failing one by calling itself on the same folder
                // with dirIndexPos + 1. With entries A, B and C and B denied, A stays counted and
                // the second call counts C. Missing folders and over-long paths recover the same
                // way.
                if ((dirIndexPos + 1) < dirEntries.Length)
                {
                    fileCount += AddProgressStepsForDirsAndFiles(initialDirPath, (dirIndexPos + 1), progress, out isLargeDirectory);

                    if (fileCount > maxItemsForAvoidingOverflow || isLargeDirectory == true)
                    {
                        isLargeDirectory = true;
                        return fileCount;
                    }
                }
                else
                {
                    //Just pass and continue with the others for UnauthorizedAccessException
                    return fileCount;
                }
            }
            catch (DirectoryNotFoundException)
            {
                if ((dirIndexPos + 1) < dirEntries.Length)
                {
                    fileCount += AddProgressStepsForDirsAndFiles(initialDirPath, (dirIndexPos + 1), progress, out isLargeDirectory);

                    if (fileCount > maxItemsForAvoidingOverflow || isLargeDirectory == true)
                    {
                        isLargeDirectory = true;
                        return fileCount;
                    }
                }
                else
                {
                    //Just pass and continue with the others 
                    return fileCount;
                }
            }
            catch (PathTooLongException)
            {
                if ((dirIndexPos + 1) < dirEntries.Length)
                {
                    fileCount += AddProgressStepsForDirsAndFiles(initialDirPath, (dirIndexPos + 1), progress, out isLargeDirectory);

                    if (fileCount > maxItemsForAvoidingOverflow || isLargeDirectory == true)
                    {
                        isLargeDirectory = true;
                        return fileCount;
                    }
                }
                else
                {
                    //Just pass and continue with the others 
                    return fileCount;
                }
            }

            if (fileCount > maxItemsForAvoidingOverflow)
            {
                isLargeDirectory = true;
            }

            return fileCount;
        }
        /// <summary>
        /// Counts each subdirectory below dirPath as one, plus the files directly inside it,
        /// recursing down with no cap and no progress. On access denial it resumes after the
        /// failing subdirectory; any other exception propagates to the caller.
        /// </summary>
        public static int GetItemsCountForDirectory(string dirPath, int dirIndexPos)
        {
            string dirPathWithDollarSign = string.Empty;
            int fileCount = 0;
            int countInOneDirectory = 0;
            string[] dirEntries = new string[0];

            try
            {
                dirEntries = Directory.GetDirectories(dirPath);

                {
                    IEnumerable<string> files;
                    for (int i = dirIndexPos; i < dirEntries.Length; i++)
                    {
                        dirPathWithDollarSign = dirEntries[i];
                        fileCount++;

                        dirIndexPos = i;

                        files = from file in Directory.EnumerateFiles(dirPathWithDollarSign, "*.*", System.IO.SearchOption.TopDirectoryOnly)
                                select
                                    file;

                        countInOneDirectory = files.Count();
                        fileCount += countInOneDirectory;
                        fileCount += GetItemsCountForDirectory(dirPathWithDollarSign, 0);
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
                if ((dirIndexPos + 1) < dirEntries.Length)
                {
                    // If entry i fails, counting resumes at i + 1 in the same folder. If the last
                    // entry fails, the count so far is returned.
                    fileCount += GetItemsCountForDirectory(dirPath, dirIndexPos + 1);
                }
            }
            return fileCount;
        }

        #endregion Count Methods

        /// <summary>
        /// Unlike the rename and delete handlers, this handler queues creations even while
        /// IgnoreFileChanges is set.
        /// </summary>
        private static void fileDirWatcher_Created(object sender, System.IO.FileSystemEventArgs e)
        {
            //The timer is stopped while the change is queued and started again afterwards, in order to batch process the file changes.
            //This way there are no race conditions because all file changes are first cached into a queue, before
            //processing starts.

            AddCreatedFileOrDirectoryToQueue(e.FullPath);


        }

        /// <summary>
        /// Used both by the Created handler and by rename processing. The path goes to the first
        /// create set not being drained, or to a new set at the end of CreateFileDirQueue.
        /// </summary>
        private static void AddCreatedFileOrDirectoryToQueue(string path)
        {
            lock (FileOpQueuesTimer)
            {
                FileOpQueuesTimer.Stop();
            }

            if (path.Contains(WCFSharedContracts.GlobalsAkin.AkinDataDirectoryPath) == false && path.Contains(WCFSharedContracts.GlobalsAkin.AkinConfigDirectoryPath) == false && FileOperations.IsIgnoreFileType(path) == false)
            {
                object enqueueLock = new object();

                lock (enqueueLock)
                {
                    FileDirsBeingEnqueued = true;
                }

                FileProcessQueueSet fileProQueueToUse = GetNextAvailableCreateQueueSet();
                if (fileProQueueToUse == null)
                {
                    fileProQueueToUse = new FileProcessQueueSet();
                    lock (CreateFileDirQueue)
                    {
                        CreateFileDirQueue.Enqueue(fileProQueueToUse);
                    }
                }


                fileProQueueToUse.QueuedFiles.Enqueue(new FileChangeItem(path));

                lock (enqueueLock)
                {
                    FileDirsBeingEnqueued = false;
                }
            }

            lock (FileOpQueuesTimer)
            {
                FileOpQueuesTimer.Start();
            }
        }

        /// <summary>
        /// Returns the oldest set not yet claimed by the drain loop, or null when every set is
        /// claimed or the queue is empty, in which case the caller appends a new set.
        /// </summary>
        private static FileProcessQueueSet GetNextAvailableCreateQueueSet()
        {
            foreach (var queueSet in CreateFileDirQueue)
            {
                if (queueSet.IsBeingProcessed == false)
                {
                    return queueSet;
                }
            }

            return null;
        }

        /// <summary>
        /// Applies the same rule as GetNextAvailableCreateQueueSet, over the rename sets.
        /// </summary>
        private static FileProcessQueueSet GetNextAvailableChangeQueueSet()
        {
            foreach (var queueSet in RenamedFileDirQueue)
            {
                if (queueSet.IsBeingProcessed == false)
                {
                    return queueSet;
                }
            }

            return null;
        }

        /// <summary>
        /// Applies the same rule, over the update sets.
        /// </summary>
        private static FileProcessQueueSet GetNextAvailableUpdateQueueSet()
        {
            foreach (var queueSet in UpdatedFileDirQueue)
            {
                if (queueSet.IsBeingProcessed == false)
                {
                    return queueSet;
                }
            }

            return null;
        }

        /// <summary>
        /// Applies the same rule, over the delete sets.
        /// </summary>
        private static FileProcessQueueSet GetNextAvailableDeleteQueueSet()
        {
            foreach (var queueSet in DeleteFileDirQueue)
            {
                if (queueSet.IsBeingProcessed == false)
                {
                    return queueSet;
                }
            }

            return null;
        }

        /// <summary>
        /// Queues the old and new paths together as one item. The filters test only the new path,
        /// so a rename into the data or config directories, or to an ignored type, is dropped,
        /// while a rename out of them is queued.
        /// </summary>
        private static void fileDirWatcher_Renamed(object sender, System.IO.RenamedEventArgs e)
        {
            //See comment above for file changes re: this lock.
            if (IgnoreFileChanges == false)
            {
                lock (FileOpQueuesTimer)
                {
                    FileOpQueuesTimer.Stop();
                }

                IsIgnoreFileType(e.FullPath);
                if (e.FullPath.Contains(WCFSharedContracts.GlobalsAkin.AkinDataDirectoryPath) == false && e.FullPath.Contains(WCFSharedContracts.GlobalsAkin.AkinConfigDirectoryPath) == false && IsIgnoreFileType(e.FullPath) == false)
                {
                    object enqueueLock = new object();

                    lock (enqueueLock)
                    {
                        FileDirsBeingEnqueued = true;
                    }


                    FileProcessQueueSet fileProcessQueueSet = GetNextAvailableChangeQueueSet();
                    if (fileProcessQueueSet == null)
                    {
                        fileProcessQueueSet = new FileProcessQueueSet();
                        lock (RenamedFileDirQueue)
                        {
                            RenamedFileDirQueue.Enqueue(fileProcessQueueSet);
                        }
                    }

                    try
                    {
                        // Any failure while adding is swallowed, and the rename event is lost.
                        fileProcessQueueSet.QueuedFiles.Enqueue(new FileChangeItem(e.OldFullPath, e.FullPath));
                    }
                    catch { }


                    lock (enqueueLock)
                    {
                        FileDirsBeingEnqueued = false;
                    }

                }

                lock (FileOpQueuesTimer)
                {
                    FileOpQueuesTimer.Start();
                }
            }
        }

        /// <summary>
        /// Skipped entirely while IgnoreFileChanges is set. Otherwise the path passes through the
        /// same data, config and ignored-type filters as in the other handlers.
        /// </summary>
        private static void fileDirWatcher_Deleted(object sender, System.IO.FileSystemEventArgs e)
        {
            //See comment above for file changes re: this lock.
            if (IgnoreFileChanges == false)
            {
                lock (FileOpQueuesTimer)
                {
                    FileOpQueuesTimer.Stop();
                }

                if (e.FullPath.Contains(WCFSharedContracts.GlobalsAkin.AkinDataDirectoryPath) == false && e.FullPath.Contains(WCFSharedContracts.GlobalsAkin.AkinConfigDirectoryPath) == false && IsIgnoreFileType(e.FullPath) == false)
                {
                    object enqueueLock = new object();

                    lock (enqueueLock)
                    {
                        FileDirsBeingEnqueued = true;
                    }


                    FileProcessQueueSet fileProcessQueueSet = GetNextAvailableDeleteQueueSet();
                    if (fileProcessQueueSet == null)
                    {
                        fileProcessQueueSet = new FileProcessQueueSet();
                        lock (DeleteFileDirQueue)
                        {
                            DeleteFileDirQueue.Enqueue(fileProcessQueueSet);
                        }
                    }


                    fileProcessQueueSet.QueuedFiles.Enqueue(new FileChangeItem(e.FullPath));


                    lock (enqueueLock)
                    {
                        FileDirsBeingEnqueued = false;
                    }
                }

                lock (FileOpQueuesTimer)
                {
                    FileOpQueuesTimer.Start();
                }
            }
        }

        /// <summary>
        /// Drops *, |, /, \, ?, &lt; and &gt; and the double quote, and turns each colon into a
        /// period: a:b*c becomes a.bc.
        /// </summary>
        public static string StripUnallowedFilePathCharacters(string filePath)
        {
            string unallowedChars = "*|/\\?:<>\"";
            StringBuilder stringBuilder = new StringBuilder(filePath.Length);

            foreach (char pathChar in filePath)
            {
                if (unallowedChars.Contains(pathChar) == false)
                {
                    stringBuilder.Append(pathChar);
                }
                else if (pathChar == ':')
                {
                    stringBuilder.Append(".");
                }
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Starts with the built-in extensions and adds one per line from the ignore file in the
        /// data directory, with spaces removed and text upper-cased, so the line  mp4  adds MP4.
        /// Blank lines are skipped. Any read error is swallowed, which leaves just the built-in
        /// list.
        /// </summary>
        private static void InitializeIgnoreExtensions()
        {
            ignoreExtensions = new HashSet<string>();
            ignoreExtensions.Add("AKN");
            ignoreExtensions.Add("TMP");
            ignoreExtensions.Add("COM");
            ignoreExtensions.Add("SYS");
            ignoreExtensions.Add("LOG");
            ignoreExtensions.Add("MDF");
            ignoreExtensions.Add("LDF");
            ignoreExtensions.Add("DAT");
            ignoreExtensions.Add("IND");
            ignoreExtensions.Add("AKIN");

            try
            {
                string ignoreFilePath = WCFSharedContracts.GlobalsAkin.AkinDataDirectoryPath + "\\" + WCFSharedContracts.GlobalsAkin.FileExtensionsIgnoreFileName;
                if (File.Exists(ignoreFilePath) == true)
                {
                    string[] lines = File.ReadAllLines(ignoreFilePath);
                    string extension = null;

                    if (lines.Length > 0)
                    {
                        foreach (string line in lines)
                        {
                            if (line != null)
                            {
                                extension = line.Replace(" ", "").ToUpperInvariant();
                                if (string.IsNullOrEmpty(extension) == false && extension != " ")
                                {
                                    ignoreExtensions.Add(extension);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Ignores desktop.ini, thumbs.db and names starting with ~$. These three tests look at the
        /// whole argument, so they apply only when a bare name is passed. It also ignores any
        /// extension that contains an underscore or is in the ignore set, such as a .tmp file.
        /// fileName must not be null.
        /// </summary>
        public static bool IsIgnoreFileType(string fileName)
        {
            if (ignoreExtensions == null)
            {
                InitializeIgnoreExtensions();
            }

            string fileNameUpper = fileName.ToUpperInvariant();
            if (fileNameUpper == "DESKTOP.INI" || fileNameUpper == "THUMBS.DB")
            {
                return true;
            }

            if (fileName.Length >= 2)
            {
                string prefix = fileName.Substring(0, 2).ToUpperInvariant();
                if (prefix == "~$")
                {
                    return true;
                }
            }

            string extension = CommonAnalytics.StringParsing.ParseFileExtensionFromItemName(fileNameUpper, true, false);
            if (extension.Contains("_") || ignoreExtensions.Contains(extension))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds and adds a topic for one directory. The topic gets the title-cased last name, a
        /// context path made of the parent's context plus that name, and a MemberOfTopic relation
        /// to the parent, or to itself when there is no parent, which makes it a root topic. The
        /// return value carries the topic; an unexpected error yields an entry flagged
        /// ErrorEncountered with no topic, and access denial can yield null or an entry without a
        /// topic.
        /// </summary>
        public static FileOrDirectory CreateTopicForDirectory(string dirFullPath, WCFSharedContracts.InfoObjectRalvotro parentInfoObject)
        {
            FileOrDirectory topicDir = null;

            // Returns null without adding anything under the same StatCode_K condition as the scan
            // methods.
            if (StatCode_K != null && StatCode_K.Length > 0) { var statVal_K = WCFSharedContracts.GlobalsAkin.InvertString_K(StatCode_K, ""); if (string.Compare(statVal_K, "NOG" + ClassId, StringComparison.OrdinalIgnoreCase) == 0) return topicDir; }

            string name = CommonAnalytics.StringNormalization.NormalizeToTitleCaseLongString(CommonAnalytics.StringParsing.ParseLastElementNameFromFileOrContextPath(dirFullPath), true);
            string contextPath = name;
            bool isRootTopic = true;
            bool hasInversions = false;

            if (parentInfoObject != null)
            {
                contextPath = parentInfoObject.ContextPath + "\\" + name;
                isRootTopic = false;
                hasInversions = true;
            }

            try
            {
                // GetDirSizeInfo walks the whole subtree to total its file sizes, so each topic
                // creation costs a full traversal of everything below it.
                topicDir = new FileOrDirectory(name, dirFullPath, GetDirSizeInfo(dirFullPath), true, GetDirModifiedDate(dirFullPath), GetDirCreatedDate(dirFullPath));

                WCFSharedContracts.InfoObjectRalvotro topic = new WCFSharedContracts.InfoObjectRalvotro(0, name, null, null, contextPath, WCFSharedContracts.InfoObjectTypes.Topic);
                topic.IsScannedDir = true;
                topic.IsFromScan = true;
                topic.TopicDirectoryPaths.Add(dirFullPath);
                topic.CreateDateTime = topicDir.DateCreated;
                topic.ModifiedDateTime = topicDir.DateModified;

                if (parentInfoObject != null)
                {
                    // The relation carries the parent's ContextRelationId. With parent context
                    // Projects and name Alpha, contextPath is Projects\Alpha.
                    WCFSharedContracts.Relation relation = new WCFSharedContracts.RelationMemberOfTopic(0, WCFSharedContracts.RelationTypes.MemberOfTopic, topic, parentInfoObject, contextPath, false, true, parentInfoObject.ContextRelationId);
                    relation.IsFirstRelation = true;
                    topic.Relations.Add(relation);
                }
                else
                {
                    WCFSharedContracts.Relation relation = new WCFSharedContracts.RelationMemberOfTopic(0, WCFSharedContracts.RelationTypes.MemberOfTopic, topic, topic, topic.CurrentValue, false, true, 0);
                    relation.IsFirstRelation = true;
                    topic.Relations.Add(relation);
                }

                topic.IsRootTopic = isRootTopic;
                topic.HasInversions = hasInversions;

                // Any database save is waited out before adding. The same wait comes before every
                // AddInfoObject call in this class.
                if (DataManager.Instance.SavingDatabase == true)
                {
                    DataManager.Instance.WaitForDatabaseSaveToComplete();
                }

                DataManager.Instance.AddInfoObject(topic);
                topicDir.InfoObject = topic;
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (Exception ex)
            {
                topicDir = new FileOrDirectory(name, dirFullPath, 0, true, DateTime.Now, DateTime.Now);
                topicDir.ErrorEncountered = true;
                topicDir.Message = ex.Message;
            }

            return topicDir;
        }

        /// <summary>
        /// If the string passed is blank or has no tags then an empty string is returned.
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static string GetTagsFromFile(string filePath)
        {
            // When GetFileTags throws, this one-element null array remains. The loops below skip
            // the null entry, so the result is an empty string.
            string[] fileTags = new string[1];
            try
            {
                fileTags = GetFileTags(filePath);
            }
            catch (Exception)
            {
            }



            StringBuilder stringBuilder = new StringBuilder(25);
            bool appStri_firstKeyAdded = true;
            bool fileTagAddedToArray = true;


            if (fileTags.Length > 0)
            {
                //Check if there are delimiting spaces
                if (fileTags.Length == 1 && string.IsNullOrEmpty(fileTags[0]) == false && fileTags[0].Length >= 20)
                {
                    // A single tag of 20 or more characters that contains spaces is treated as
                    // several tags joined by spaces: red green blue sky tag becomes red, green,
                    // blue, sky, tag. Unlike the normal path, these pieces are not title-cased.
                    string[] serializedTags = fileTags[0].Split(' ');
                    if (serializedTags.Length > 1)
                    {
                        fileTagAddedToArray = false;
                        foreach (string serTag in serializedTags)
                        {
                            if (string.IsNullOrEmpty(serTag) == false)
                            {
                                if (appStri_firstKeyAdded == false)
                                {
                                    stringBuilder.Append(", ");
                                }

                                stringBuilder.Append(serTag);

                                appStri_firstKeyAdded = false;
                            }

                        }
                    }
                }

                // Normal path: each non-empty tag is title-cased and the tags are joined with a
                // comma and a space.
                if (fileTagAddedToArray == true)
                {
                    for (int j = 0; j < fileTags.Length; j++)
                    {
                        if (string.IsNullOrEmpty(fileTags[j]) == false)
                        {

                            if (appStri_firstKeyAdded == false)
                            {
                                stringBuilder.Append(", ");
                            }

                            stringBuilder.Append(CommonAnalytics.StringNormalization.NormalizeToTitleCaseLongString(fileTags[j], true));

                            appStri_firstKeyAdded = false;
                        }
                    }
                }
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Adds one file as an item under parentInfoObject, or as its own root when that is null,
        /// and returns DataManager's add result. Null means nothing was added, because of the early
        /// exit, an already-added or ignored file, a missing file, or a caught exception. MP3 files
        /// get their ID3v1 fields as keywords, other files get their shell keywords, and URL files
        /// also get their web address.
        /// </summary>
        public static WCFSharedContracts.AddInfoObjectResult CreateItemForFile(string filePath, WCFSharedContracts.InfoObjectRalvotro parentInfoObject, bool repairOrphanedFiles)
        {
            WCFSharedContracts.AddInfoObjectResult createItemResult = null;

            if (StatCode_K != null && StatCode_K.Length > 0) { var statVal_K = WCFSharedContracts.GlobalsAkin.InvertString_K(StatCode_K, ""); if (string.Compare(statVal_K, "NOG" + ClassId, StringComparison.OrdinalIgnoreCase) == 0) return createItemResult; }
            try
            {
                string name = CommonAnalytics.StringParsing.ParseLastElementNameFromFileOrContextPath(filePath);


                name = CommonAnalytics.StringNormalization.NormalizeToTitleCaseLongString(name, true);


                // The already-added set is consulted only when present, and repairOrphanedFiles
                // bypasses it so known files are added again.
                if (FilesAlreadyAddedHashSet == null || FilesAlreadyAddedHashSet.Contains(new AkinString(filePath)) == false || repairOrphanedFiles == true)
                {
                    // The ignore test runs on the title-cased name, so the ~$ and extension rules
                    // apply to the file name and not to the folder path.
                    if (IsIgnoreFileType(name) == true)
                    {
                        return createItemResult;
                    }

                    string contextPath = name;
                    if (parentInfoObject != null)
                    {
                        contextPath = parentInfoObject.ContextPath + "\\" + name;
                    }

                    FileInfo fileInfo = null;
                    fileInfo = CommonTypes.FileOperationsCommon.GetPathExistsInfo(filePath) as FileInfo;

                    if (fileInfo == null || fileInfo.Exists == false)
                    {
                        return createItemResult;
                    }

                    WCFSharedContracts.Item statItem = new WCFSharedContracts.Item(0, name, null, null, WCFSharedContracts.InfoObjectTypes.Item);
                    statItem.FilePath = filePath;

                    statItem.IsScannedFile = true;
                    statItem.IsFromScan = true;

                    statItem.FileExtension = CommonAnalytics.StringParsing.ParseFileExtensionFromItemName(name, false, false);
                    if (statItem.FileExtension == "URL")
                    {
                        statItem.WebUrl = CommonTypes.FileOperationsCommon.TryGetUrlFromUrlFileContents(statItem.FilePath);
                    }
                    if (fileInfo != null)
                    {
                        statItem.CreateDateTime = fileInfo.CreationTime;
                        statItem.ModifiedDateTime = fileInfo.LastWriteTime;
                    }

                    string tags = string.Empty;

                    if (statItem.FileExtension == "MP3")
                    {
                        tags = GetID3TagsAsKeyWordsForMusicFile(filePath);
                    }
                    else
                    {
                        tags = GetTagsFromFile(filePath);
                    }

                    if (string.IsNullOrEmpty(tags) == false)
                    {
                        statItem.KeyWords = tags;

                        // The callback fires for every new item with tags, before the item is
                        // added to DataManager.
                        if (AlertKeywordsChangedCallback != null)
                        {
                            AlertKeywordsChangedCallback();
                        }
                    }

                    if (parentInfoObject != null)
                    {
                        // Same relation shape as for topics in CreateTopicForDirectory, except
                        // that the flag after the context path is false here rather than true.
                        WCFSharedContracts.Relation relation = new WCFSharedContracts.RelationMemberOfTopic(0, WCFSharedContracts.RelationTypes.MemberOfTopic, statItem, parentInfoObject, contextPath, false, false, parentInfoObject.ContextRelationId);
                        relation.IsFirstRelation = true;
                        statItem.Relations.Add(relation);
                    }
                    else
                    {
                        WCFSharedContracts.Relation relation = new WCFSharedContracts.RelationMemberOfTopic(0, WCFSharedContracts.RelationTypes.MemberOfTopic, statItem, statItem, statItem.CurrentValue, false, false, 0);
                        relation.IsFirstRelation = true;
                        statItem.Relations.Add(relation);
                    }
                    
                    if (DataManager.Instance.SavingDatabase == true)
                    {
                        DataManager.Instance.WaitForDatabaseSaveToComplete();
                    }

                    createItemResult = DataManager.Instance.AddInfoObject(statItem);
                }

            }
            catch (UnauthorizedAccessException)
            {

            }
            catch (OperationCanceledException)
            {
                return createItemResult;
            }
            catch (Exception ex)
            {
                CommonTypes.FileOperationsCommon.TraceException(ex, "Trapped in FileOperations.CreateItemForFile", "Error creating item from file", false, CommonTypes.Globals.ProductVersion);
            }

            return createItemResult;

        }

        /// <summary>
        /// Reads the shell Keywords property through the Windows API Code Pack. It returns the
        /// keywords, an empty array when the property is unset, or a one-element array holding null
        /// when the shell call fails.
        /// </summary>
        public static string[] GetFileTags(string filePath)
        {
            string[] saKeyWords = new string[1];
            try
            {
                var sh = Microsoft.WindowsAPICodePack.Shell.ShellFile.FromFilePath(filePath);
                string[] keyWords = sh.Properties.System.Keywords.ValueAsObject as string[];
                saKeyWords = keyWords ?? new string[0];
            }
            catch (Exception)
            {
            }

            return saKeyWords;
        }

        /// <summary>
        /// Builds a comma-separated keyword list from the ID3v1 title, artist, album, year and
        /// genre fields, but only when the tag block starts with the text TAG. Each field is cut
        /// before its first parenthesis when that comes after position 1, so Blue Sky (Live)
        /// becomes Blue Sky while (Intro) is kept whole. Bytes are decoded with the system default
        /// code page.
        /// </summary>
        public static string GetID3TagsAsKeyWordsForMusicFile(String filePath)
        {
            ID3Tag currentID3Tag = GetID3TagForMusicFile(filePath);


            StringBuilder keywordsStringBuilder = new StringBuilder(30);


            if (currentID3Tag != null)
            {
                string valueString;
                string albumString;
                string yearString;
                string genreString;
                string artistString;

                if (ASCIIEncoding.Default.GetString(currentID3Tag.TAGID) == "TAG")
                {
                    valueString = ASCIIEncoding.Default.GetString(currentID3Tag.Title);
                    artistString = ASCIIEncoding.Default.GetString(currentID3Tag.Artist);
                    albumString = ASCIIEncoding.Default.GetString(currentID3Tag.Album);
                    yearString = ASCIIEncoding.Default.GetString(currentID3Tag.Year);
                    genreString = ASCIIEncoding.Default.GetString(currentID3Tag.Genre);

                    bool firstEntryProcessed = true;

                    if (string.IsNullOrEmpty(valueString) == false)
                    {

                        int parenIndex = valueString.IndexOf("(");
                        if (parenIndex > 1)
                        {
                            valueString = valueString.Substring(0, parenIndex).Trim();
                        }

                        keywordsStringBuilder.Append(CommonAnalytics.StringNormalization.NormalizeToTitleCaseLongString(valueString, true));
                        firstEntryProcessed = false;
                    }

                    if (string.IsNullOrEmpty(artistString) == false)
                    {
                        int parenIndex = artistString.IndexOf("(");
                        if (parenIndex > 1)
                        {
                            artistString = artistString.Substring(0, parenIndex).Trim();
                        }

                        if (firstEntryProcessed == false)
                        {
                            keywordsStringBuilder.Append(", ");
                        }

                        keywordsStringBuilder.Append(CommonAnalytics.StringNormalization.NormalizeToTitleCaseLongString(artistString, true));
                        firstEntryProcessed = false;
                    }

                    if (string.IsNullOrEmpty(albumString) == false)
                    {
                        int parenIndex = albumString.IndexOf("(");
                        if (parenIndex > 1)
                        {
                            albumString = albumString.Substring(0, parenIndex).Trim();
                        }

                        if (firstEntryProcessed == false)
                        {
                            keywordsStringBuilder.Append(", ");
                        }
                        keywordsStringBuilder.Append(CommonAnalytics.StringNormalization.NormalizeToTitleCaseLongString(albumString, true));
                        firstEntryProcessed = false;
                    }

                    if (string.IsNullOrEmpty(yearString) == false)
                    {

                        int parenIndex = yearString.IndexOf("(");
                        if (parenIndex > 1)
                        {
                            yearString = yearString.Substring(0, parenIndex).Trim();
                        }

                        if (firstEntryProcessed == false)
                        {
                            keywordsStringBuilder.Append(", ");
                        }

                        keywordsStringBuilder.Append(CommonAnalytics.StringNormalization.NormalizeToTitleCaseLongString(yearString, true));
                        firstEntryProcessed = false;
                    }

                    if (string.IsNullOrEmpty(genreString) == false)
                    {
                        int parenIndex = genreString.IndexOf("(");
                        if (parenIndex > 1)
                        {
                            genreString = genreString.Substring(0, parenIndex).Trim();
                        }

                        if (firstEntryProcessed == false)
                        {
                            keywordsStringBuilder.Append(", ");
                        }
                        keywordsStringBuilder.Append(CommonAnalytics.StringNormalization.NormalizeToTitleCaseLongString(genreString, true));
                        firstEntryProcessed = false;
                    }
                }
            }

            string keyWords = keywordsStringBuilder.ToString();


            //Filtering out common unsavory chars that sometimes occur. This doesn't make a difference in searching, but 
            //it does to prevent strange characters from appearing in results.
            keyWords = keyWords.Replace("\0", "").Replace("\x0008", "").Replace("\f", "");
            // Quotes are removed as well. Then surrounding spaces are trimmed and a single
            // trailing comma, if present, is dropped.
            keyWords = keyWords.Replace("'", "").Replace("\"", "");



            keyWords = keyWords.Trim();

            if (keyWords.Length > 0 && keyWords.Substring(keyWords.Length - 1, 1) == ",")
            {
                keyWords = keyWords.Substring(0, keyWords.Length - 1);
            }

            return keyWords;
        }
        /// <summary>
        /// Reads the last 128 bytes of the file, where an ID3v1 tag sits, into the ID3Tag byte
        /// arrays in field order; the arrays' lengths decide how many bytes each field takes. A
        /// file shorter than 128 bytes, or any read error, gives null. A file without a tag still
        /// returns an object, and the caller checks its TAGID.
        /// </summary>
        public static ID3Tag GetID3TagForMusicFile(String filePath)
        {
            ID3Tag currentID3Tag = null;

            try
            {
                using (FileStream fileStream = File.OpenRead(filePath))
                {
                    if (fileStream.Length >= 128)
                    {
                        currentID3Tag = new ID3Tag();

                        fileStream.Seek(-128, SeekOrigin.End);

                        fileStream.Read(currentID3Tag.TAGID, 0, currentID3Tag.TAGID.Length);
                        fileStream.Read(currentID3Tag.Title, 0, currentID3Tag.Title.Length);
                        fileStream.Read(currentID3Tag.Artist, 0, currentID3Tag.Artist.Length);
                        fileStream.Read(currentID3Tag.Album, 0, currentID3Tag.Album.Length);
                        fileStream.Read(currentID3Tag.Year, 0, currentID3Tag.Year.Length);
                        fileStream.Read(currentID3Tag.Comment, 0, currentID3Tag.Comment.Length);
                        fileStream.Read(currentID3Tag.Genre, 0, currentID3Tag.Genre.Length);
                    }
                }
            }
            catch { }

            return currentID3Tag;
        }

        /// <summary>
        /// Returns the whole file as text, or an empty string when the file does not exist.
        /// StreamReader detects the encoding from a byte order mark and otherwise reads UTF-8.
        /// </summary>
        public static string ReadAllTextFromFile(string filePath)
        {
            string appString = string.Empty;

            if (File.Exists(filePath) == true)
            {
                FileStream nPliststream = new
                FileStream(filePath, FileMode.Open, FileAccess.Read);
                StreamReader nPlistreader = new StreamReader(nPliststream);
                appString = nPlistreader.ReadToEnd();
                nPlistreader.Close();
                nPliststream.Close();
            }

            return appString;
        }

        /// <summary>
        /// FileMode.Create truncates an existing file or creates a new one. StreamWriter's default
        /// writes the text as UTF-8 without a byte order mark.
        /// </summary>
        public static void OverwriteTextFile(string filePath, string text)
        {
            FileStream nPListstream = new
            FileStream(filePath, FileMode.Create);
            StreamWriter nPListwriter = new StreamWriter(nPListstream);
            nPListwriter.Write(text);
            nPListwriter.Close();
            nPListstream.Close();
        }

        /// <summary>
        /// Stops early, returning the lines read so far, when TerminateAllProcessing is set. A
        /// missing file gives an empty list.
        /// </summary>
        public static ICollection<string> ReadAllLinesFromFile(string filePath)
        {
            List<string> ret = new List<string>(100);

            if (File.Exists(filePath) == true)
            {
                FileStream nPliststream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                StreamReader nPlistreader = new StreamReader(nPliststream);

                while(WCFSharedContracts.GlobalsAkin.TerminateAllProcessing == false && nPlistreader.EndOfStream == false)
                {
                    ret.Add(nPlistreader.ReadLine());
                }

                nPlistreader.Close();
                nPliststream.Close();
            }

            return ret;
        }

        /// <summary>
        /// Every line, including the last, is followed by the platform newline, so the file ends
        /// with one.
        /// </summary>
        public static void OverwriteTextLinesToFile(string filePath, ICollection<string> textLines)
        {
            FileStream nPListstream = new FileStream(filePath, FileMode.Create);
            StreamWriter nPListwriter = new StreamWriter(nPListstream);

            foreach (string line in textLines)
            {
                nPListwriter.WriteLine(line);
            }

            nPListwriter.Close();
            nPListstream.Close();
        }

        /// <summary>
        /// Splits each line on every equals sign and keeps only lines with exactly one. Theme=Dark
        /// gives the pair Theme and Dark, while a blank line or Url=a=b is traced as malformed and
        /// skipped. Keys and values are not trimmed. An empty path throws ArgumentNullException.
        /// </summary>
        public static ICollection<KeyValuePair<string, string>> GetKeyValuePairsFromFile(string filePath)
        {
            List<KeyValuePair<string, string>> ret = new List<KeyValuePair<string, string>>(3);

            if (string.IsNullOrEmpty(filePath) == true)
            {
                throw new ArgumentNullException("filePath");
            }

            string line = string.Empty;

            char equal = '=';
            char[] nEqual = { equal };

            FileStream strStream = new FileStream(filePath, FileMode.Open);
            StreamReader strReader = new StreamReader(strStream);

            while (WCFSharedContracts.GlobalsAkin.TerminateAllProcessing == false && strReader.EndOfStream == false)
            {

                line = strReader.ReadLine();
                string[] keyVals = line.Split(nEqual);

                if (keyVals.Length == 2)
                {
                    KeyValuePair<string, string> keyVal = new KeyValuePair<string, string>(keyVals[0], keyVals[1]);
                    ret.Add(keyVal);
                }
                else
                {
                    CommonTypes.FileOperationsCommon.TraceException(new Exception("Key value pair file has incorrect structure! Exit the application, repair the file, and start again. [Hint - There should not be any blank lines in the file.]" + filePath), "FileOperations.GetKeyValuePairsFromFile", null, false, CommonTypes.Globals.ProductVersion);
                }
            }

            strReader.Close();
            strStream.Close();

            return ret;
        }

        /// <summary>
        /// Writes each pair as key=value. A key or value that contains an equals sign will not read
        /// back through GetKeyValuePairsFromFile.
        /// </summary>
        public static void OverwriteKeyValuePairsToFile(string filePath, ICollection<KeyValuePair<string, string>> keyValuePairs)
        {
            FileStream strStream = new FileStream(filePath, FileMode.Create);
            StreamWriter strWriter = new StreamWriter(strStream);

            foreach (KeyValuePair<string, string> keyValPair in keyValuePairs)
            {
                strWriter.WriteLine(keyValPair.Key + "=" + keyValPair.Value);
            }

            strWriter.Close();
            strStream.Close();
        }

        /// <summary>
        /// Queries every Win32_Account through WMI and grants FullControl on the directory to each
        /// account whose name contains the given text, ignoring case. Each name is qualified with
        /// the current user's domain. The rules carry no inheritance flags, so they apply to the
        /// directory itself and not to its contents; all of them are saved with one
        /// SetAccessControl call.
        /// </summary>
        public static void AddAccountPermissionsToDirectoryWhereNameLike(string dirPathToAddPermissions, string permissionNameLikeString)
        {
            DirectoryInfo fPath = new DirectoryInfo(dirPathToAddPermissions);
            DirectorySecurity fDS = fPath.GetAccessControl();
            SelectQuery sq = new SelectQuery("Win32_Account");
            ManagementObjectSearcher mos = new ManagementObjectSearcher(sq);
            foreach (ManagementObject mo in mos.Get())
            {
                string userName = mo["Name"].ToString();
                if (userName.ToUpperInvariant().Contains(permissionNameLikeString.ToUpperInvariant()) == true)
                {
                    string accDomainName = Environment.UserDomainName + @"\" + userName;
                    fDS.AddAccessRule(new FileSystemAccessRule(accDomainName, FileSystemRights.FullControl, AccessControlType.Allow));
                }
            }
            fPath.SetAccessControl(fDS);
        }

        /// <summary>
        /// Runs the checks in a fixed order and stops at the first refusal, returning IsValid false
        /// with that message. Two findings only warn and let validation continue: a drive root such
        /// as D:\ and a network drive. A valid result can therefore still carry messages.
        /// </summary>
        public static DirectoryValidationResult ValidateSelectedDirectory(string dirPath, bool validateMonitoringAlready, bool validateFrequentlyChangingDir)
        {
            DirectoryValidationResult ret = new DirectoryValidationResult();


            if (string.IsNullOrEmpty(dirPath) == true)
            {

                ret.ValidationMessages.Add("The directory path was empty!");
                return ret;
            }

            if (Directory.Exists(dirPath) == false)
            {
                ret.ValidationMessages.Add("The directory does not appear to exist. It may have been moved or deleted.");
                return ret;
            }

            if (FileOperations.IsWithinWindowsSystemDirectory(dirPath) == true)
            {
                ret.ValidationMessages.Add("You cannot select the Windows System directory. Please select another directory.");
                return ret;
            }

            if (FileOperations.IsRootOfSystem(dirPath) == true)
            {
                ret.ValidationMessages.Add("You cannot select the root of the drive where the Windows System is located. This would result in too many changes. Please select another directory.");
                return ret;
            }

            // Matches any path ending in a colon and backslash, so D:\ gets this warning. The
            // system drive root has already been refused above.
            if (dirPath.Length > 1 && dirPath.Substring(dirPath.Length - 2, 2) == ":\\")
            {
                ret.ValidationMessages.Add("Scanning the root of a drive can result in a very large number of files being scanned, and much more wait time. We recommend you choose only sub-directories to index on a very large drive. Although it is allowed, if the number of files on the drive is very large, performance will be based on your systems memory specifications. Support for user issues related to performance is only provided where 300,000 items or less have been scanned.");
            }

            if (validateMonitoringAlready == true && FileOperations.IsAlreadyBeingMonitored(dirPath) == true)
            {
                ret.ValidationMessages.Add("This directory is already being monitored.");
                return ret;
            }

            if (validateMonitoringAlready == true && FileOperations.ChildDirIsAlreadyBeingMonitored(dirPath) == true)
            {
                ret.ValidationMessages.Add("A sub-directory within this directory is already being monitored. You will have to turn off the monitoring for the sub-directory first.");
                return ret;
            }

            if (FileOperations.IsAllowedRootDrive(dirPath) == false)
            {
                ret.ValidationMessages.Add("You cannot select the root of the drive containing the Windows system for scanning and monitoring since this drive produces too many large changes. However, you can select various sub-directories of the system drive. Please select a sub-directory or another drive.");
                return ret;
            }

            if (FileOperations.IsWithinAccessDeniedDirectory(dirPath) == true)
            {
                ret.ValidationMessages.Add("You cannot select a directory that is denied access. Please select another directory.");
                return ret;
            }

            if (validateFrequentlyChangingDir == true)
            {
                if (FileOperations.IsWithinFrequentlyChangingDirectory(dirPath) == true)
                {
                    ret.ValidationMessages.Add("You cannot select a directory that is known to change very frequently such as ProgramData, Temp, AppData, or Application Data. Please select another directory.");
                    return ret;
                }
            }

            if (FileOperations.IsNetworkDrive(dirPath) == true)
            {
                ret.ValidationMessages.Add("You are allowed to scan remote network drives. However, changes to the contents of those drive will not be monitored.");
            }

            ret.IsValid = true;
            return ret;
        }

        /// <summary>
        /// True when dirPath lies strictly below an enabled watcher's path: it must contain that
        /// path and have more backslashes. C:\Docs\Work under a watcher on C:\Docs matches, but
        /// C:\Docs itself does not. The test is a case-sensitive substring match.
        /// </summary>
        public static bool IsAlreadyBeingMonitored(string dirPath)
        {
            if (string.IsNullOrEmpty(dirPath) == false)
            {
                for (int i = 0; i < FileDirWatchers.Length; i++)
                {
                    if (FileDirWatchers[i] != null && string.IsNullOrEmpty(FileDirWatchers[i].Path) == false && CommonAnalytics.StringFeatures.GetCountOfBackSlashesInPath(dirPath) > CommonAnalytics.StringFeatures.GetCountOfBackSlashesInPath(FileDirWatchers[i].Path) && (dirPath + "\\").Contains(FileDirWatchers[i].Path.TrimEnd('\\') + "\\") == true && FileDirWatchers[i].EnableRaisingEvents == true)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// True when an enabled watcher's path equals dirPath or lies below it. Adding a backslash
        /// to both sides keeps similar sibling names apart: dirPath C:\Doc does not match a watcher
        /// on C:\Docs, because C:\Docs\ does not contain C:\Doc\.
        /// </summary>
        public static bool ChildDirIsAlreadyBeingMonitored(string dirPath)
        {
            if (string.IsNullOrEmpty(dirPath) == false)
            {
                for (int i = 0; i < FileDirWatchers.Length; i++)
                {
                    if (FileDirWatchers[i] != null && string.IsNullOrEmpty(FileDirWatchers[i].Path) == false && (FileDirWatchers[i].Path + "\\").Contains(dirPath + "\\") == true && FileDirWatchers[i].EnableRaisingEvents == true)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Requires an exact, case-sensitive match with an enabled watcher's path.
        /// ScanFileDirectoriesForTopicsAndItems uses this test to choose the root overload.
        /// </summary>
        public static bool DirectoryIsRootMonitoredDirectory(string dirPath)
        {
            if (string.IsNullOrEmpty(dirPath) == false)
            {
                for (int i = 0; i < FileDirWatchers.Length; i++)
                {
                    if (FileDirWatchers[i] != null && string.IsNullOrEmpty(FileDirWatchers[i].Path) == false && FileDirWatchers[i].Path == dirPath && FileDirWatchers[i].EnableRaisingEvents == true)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Compares the path's root, such as E:\, with each drive's name, ignoring case. A UNC
        /// path's root matches no drive, so it returns false.
        /// </summary>
        public static bool IsRemovableMediaDrive(string dirPath)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(dirPath);

            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (string.Compare(dirInfo.Root.FullName, drive.Name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    if (drive.DriveType == DriveType.Removable)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Detects mapped network drive letters. UNC paths are not detected, for the same reason as
        /// in IsRemovableMediaDrive.
        /// </summary>
        public static bool IsNetworkDrive(string dirPath)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(dirPath);

            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (string.Compare(dirInfo.Root.FullName, drive.Name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    if (drive.DriveType == DriveType.Network)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Runs case-insensitive substring tests against ProgramData and Temp on the system drive
        /// and against the users root. Because the users root by itself is one of the tests, any
        /// path under it qualifies, unless it lies in one of the four sync-folder names checked
        /// under the current user's profile.
        /// </summary>
        public static bool IsWithinFrequentlyChangingDirectory(string dirPath)
        {
            dirPath = dirPath.ToUpperInvariant();

            if (dirPath.Contains(sysDriveUpper + @"\PROGRAMDATA") || dirPath.Contains(sysDriveUpper + @"\TEMP") || dirPath.Contains(usersDirUpper) || dirPath.Contains(usersDirUpper + @"\" + Environment.UserName.ToUpperInvariant()) || dirPath.Contains(usersDirUpper + @"\" + Environment.UserName.ToUpperInvariant() + @"\APPDATA") || dirPath.Contains(usersDirUpper + @"\" + Environment.UserName.ToUpperInvariant() + @"\APPLICATION DATA"))
            {
                if (dirPath.Contains(usersDirUpper + @"\" + Environment.UserName.ToUpperInvariant() + @"\SKYDRIVE") == false && dirPath.Contains(usersDirUpper + @"\" + Environment.UserName.ToUpperInvariant() + @"\ONEDRIVE") == false && dirPath.Contains(usersDirUpper + @"\" + Environment.UserName.ToUpperInvariant() + @"\DROPBOX") == false && dirPath.Contains(usersDirUpper + @"\" + Environment.UserName.ToUpperInvariant() + @"\GOOGLE DRIVE") == false)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Compares exactly and case-sensitively with the system drive plus a backslash, so only
        /// that literal string is refused.
        /// </summary>
        public static bool IsAllowedRootDrive(string dirPath)
        {
            if (dirPath != DataManager.Instance.SystemDrive + @"\")
            {
                return true;
            }

            return false;

        }

        /// <summary>
        /// Looks, ignoring case, for the Windows folder of the system drive anywhere in the path.
        /// </summary>
        public static bool IsWithinWindowsSystemDirectory(string dirPath)
        {
            string winDir = DataManager.Instance.SystemDrive + @"\Windows";
            if (dirPath.ToUpperInvariant().Contains(winDir.ToUpperInvariant()) == true)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// On Windows 8.1 IsWithinWIndowsSystemDirectory returns false.
        /// </summary>
        /// <param name="dirPath"></param>
        /// <returns></returns>
        public static bool IsRootOfSystem(string dirPath)
        {
            // Every backslash is removed before comparing, so with a system drive of C: both C:\
            // and c: match.
            if (dirPath.ToUpperInvariant().Replace(@"\", string.Empty) == sysDriveUpper)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Looks, ignoring case, for Documents and Settings or System Volume Information on the
        /// system drive.
        /// </summary>
        public static bool IsWithinAccessDeniedDirectory(string dirPath)
        {
            string dirPathUpper = dirPath.ToUpperInvariant();

            if (dirPathUpper.Contains(sysDriveUpper + @"\" + @"DOCUMENTS AND SETTINGS") || dirPathUpper.Contains(sysDriveUpper + @"\" + @"SYSTEM VOLUME INFORMATION"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the length in bytes, or -1 when the file cannot be found.
        /// </summary>
        public static long GetFileSizeInfo(string path)
        {
            FileInfo fileInf = CommonTypes.FileOperationsCommon.GetPathExistsInfo(path) as FileInfo;

            if (fileInf == null || fileInf.Exists == false)
            {
                return -1;
            }

            return fileInf.Length;


        }
        /// <summary>
        /// A missing file gives a fixed early sentinel date rather than an exception. The other
        /// date helpers below use the same sentinel.
        /// </summary>
        public static DateTime GetFileModifiedDate(string path)
        {
            FileInfo fileInf = CommonTypes.FileOperationsCommon.GetPathExistsInfo(path) as FileInfo;

            if (fileInf == null || fileInf.Exists == false)
            {
                return new DateTime(1900, 1, 1);
            }

            return fileInf.LastWriteTime;
        }

        public static DateTime GetFileCreatedDate(string path)
        {
            FileInfo fileInf = CommonTypes.FileOperationsCommon.GetPathExistsInfo(path) as FileInfo;

            if (fileInf == null || fileInf.Exists == false)
            {
                return new DateTime(1900, 1, 1);
            }

            return fileInf.CreationTime;
        }

        public static DateTime GetDirModifiedDate(string path)
        {
            DirectoryInfo dirInf = CommonTypes.FileOperationsCommon.GetPathExistsInfo(path, false) as DirectoryInfo;

            if (dirInf == null || dirInf.Exists == false)
            {
                return new DateTime(1900, 1, 1);
            }

            return dirInf.LastWriteTime;
        }

        public static DateTime GetDirCreatedDate(string path)
        {
            DirectoryInfo dirInf = CommonTypes.FileOperationsCommon.GetPathExistsInfo(path,false) as DirectoryInfo;

            if (dirInf == null || dirInf.Exists == false)
            {
                return new DateTime(1900, 1, 1);
            }

            return dirInf.CreationTime;
        }

        /// <summary>
        /// Returns -1 when the directory does not exist, and otherwise the recursive total from
        /// GetDirSize.
        /// </summary>
        public static long GetDirSizeInfo(string path)
        {
            var exists = CommonTypes.FileOperationsCommon.GetFileDirPathExists(path,false);
            if(exists == false)
            {
                return -1;
            }

            return GetDirSize(path);
        }

        /// <summary>
        /// Sums file sizes through the long-path helpers and recurses into every subdirectory, so
        /// it visits the whole tree. A null listing contributes nothing.
        /// </summary>
        public static long GetDirSize(string dirPath)
        {
            long dirSize = 0;

            var fileInfos = CommonTypes.FileOperationsCommon.GetDirFilesLongPath(dirPath);
            if(fileInfos != null)
            {
                foreach(var kvPair in fileInfos)
                {
                    long fileSize = CommonTypes.FileOperationsCommon.GetFileSizeLongPath(kvPair.Key);
                    dirSize += fileSize;
                }
            }

            var directories = CommonTypes.FileOperationsCommon.GetSubDirsLongPath(dirPath);
            if(directories != null)
            {
                foreach(var kvPair in directories)
                {
                    dirSize += GetDirSize(kvPair.Key);
                }
            }

            return dirSize;
        }

        /// <summary>
        /// Returns the camera manufacturer and model, upper-cased and joined by one space. A
        /// missing value becomes empty, so a photo with neither value gives a single space.
        /// </summary>
        public static string GetBasicImageMetadataAsString(string filePath)
        {
            // Get the value
            var shellfile = Microsoft.WindowsAPICodePack.Shell.ShellObject.FromParsingName(filePath);
            string cameraMan = GetMetadataValue(shellfile.Properties.GetProperty(Microsoft.WindowsAPICodePack.Shell.PropertySystem.SystemProperties.System.Photo.CameraManufacturer));
            string cameraMod = GetMetadataValue(shellfile.Properties.GetProperty(Microsoft.WindowsAPICodePack.Shell.PropertySystem.SystemProperties.System.Photo.CameraModel));

            return (cameraMan.ToUpperInvariant() + " " + cameraMod.ToUpperInvariant());
        }

        private static string GetMetadataValue(Microsoft.WindowsAPICodePack.Shell.PropertySystem.IShellProperty value)
        {
            // A null property or value gives an empty string, so the caller can concatenate the
            // results without checks.
            if (value == null || value.ValueAsObject == null)
                return string.Empty;

            return value.ValueAsObject.ToString();
        }

    }
}
