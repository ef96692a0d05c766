/*
 * Keeps a database of topics (folders) and items (files) in step with the file system in two ways:
 * bulk scans, and live monitoring through up to ten FileSystemWatcher instances. Watcher event
 * handlers only add paths to four queues (create, rename, update, delete). Each queue holds
 * FileProcessQueueSet batches, and every handler stops and restarts the shared FileOpQueuesTimer
 * around its append. When that timer fires, FileOpQueuesTimer_Elapsed drains deletes, then
 * creates, then renames, then updates, pausing an idle scan first and resuming it afterwards. Bulk
 * scans walk folder trees with an explicit stack, calling CreateTopicForDirectory for each folder
 * and CreateItemForFile for each file, which copies shell keywords or ID3v1 tags into the item.
 * ValidateSelectedDirectory and its helpers decide which folders may be scanned or watched; the
 * rest read and write small text files and report sizes, dates and metadata.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Diagnostics;
using System.Security.AccessControl;
using System.Management;
using DorneRix.Ralvotro.WCFSharedContracts;
using DorneRix.Ralvotro.CommonTypes;
using System.Timers;
using DorneRix.Ralvotro.ProcessManagement;
using Microsoft.WindowsAPICodePack.Shell;
using System.Resources;
using DorneRix.Ralvotro.SearchMatch.FullTextSearch.Indexing;
using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.Ralvotro.Engine.AutomatedScan;
using DorneRix.Ralvotro.Engine.SearchIndexes;

namespace DorneRix.Ralvotro.Engine.Data.FileSystem
{
    /// <summary>
    /// Performs operations on the file system such as create and delete directories and files, copy files, etc.
    /// </summary>
    public static class FileOperations
    {
        #region PublicMembers

        /// <summary>
        /// This identifies this class, from among several that provide
        /// similar capability within this application.
        /// </summary>
        static string ClassId = "3";

        /// <summary>
        /// This is the list of directories to watch for selected by the user for automatic monitoring. Upto 10 directories can be watched.
        /// </summary>
        public static FileSystemWatcher[] FileDirWatchers = new FileSystemWatcher[10];

        /// <summary>
        /// Path fragments that mark a file or folder for content indexing.
        /// ProcessQueuedCreateFilePath matches them case-insensitively, while the update pass in
        /// FileOpQueuesTimer_Elapsed uses a case-sensitive Contains. A null or empty list switches
        /// both content steps off.
        /// </summary>
        public static List<string> FuzzyContentDirs = new List<string>(3);

        /// <summary>
        /// The application uses this to identify scanning versus monitoring processes to ensure
        /// thats tndexes are stored separately between processes and to ensure user feeback is 
        /// properly distinguished and that the ui displays the right information for activities
        /// that need to co-exist.
        /// </summary>
       public static ProcessSynchronizer ScanProcessSynchronizer = null;

       /// <summary>
       /// This is used when scanning and contains a list of all files already added to the dabatabse.
       /// </summary>
       public static HashSet<AkinString> FilesAlreadyAddedHashSet = null;

        /// <summary>
        /// Invoked by CreateItemForFile each time a newly built item gets non-empty keywords. Null
        /// means nobody is notified. It runs on whatever thread is scanning or draining the queues
        /// at that moment.
        /// </summary>
        public static System.Action AlertKeywordsChangedCallback = null;

        /// <summary>
        /// Used to process the queued changes to files and dirs
        /// </summary>
        public static System.Timers.Timer FileOpQueuesTimer = null;

        /// <summary>
        /// Used to process the queued file and dir changes after elapsed
        /// </summary>
        public static double  FileOpQueuesTimerInterval = 3000.0;
        public static System.Timers.Timer FileWatcherStatusTimer = null;

        /// <summary>
        /// Value in milliseconds: 3.0 * 1000.0 = 3000 ms, equal to the default
        /// FileOpQueuesTimerInterval.
        /// </summary>
        public static double FileWatcherStatusTimerInterval = 3.0 * 1000.0;

        /// <summary>
        /// Each element is a batch of FileChangeItem paths. Enqueuers append to the first batch not
        /// yet flagged IsBeingProcessed, and add a new batch only when every existing one has been
        /// claimed. So a single batch keeps growing until the timer dequeues it and flags it. The
        /// capacity of 3 is only an initial size hint.
        /// </summary>
        public static Queue<FileProcessQueueSet> CreateFileDirQueue = new Queue<FileProcessQueueSet>(3);
        /// <summary>
        /// True while FileOpQueuesTimer_Elapsed is draining any queue; its finally block resets it
        /// to false. Declared volatile so other threads see the latest value without taking a lock.
        /// </summary>
        public static volatile bool ProcessingQueues = false;
        private static int queuesTimerHandlerActive = 0;
        /// <summary>
        /// Rename batches. Each FileChangeItem carries the old full path as OriginalPath and the
        /// new full path as NewPath.
        /// </summary>
        public static Queue<FileProcessQueueSet> RenamedFileDirQueue = new Queue<FileProcessQueueSet>(3);
        /// <summary>
        /// Batches built from watcher Changed events. File paths are reduced to their parent folder
        /// before they are queued here.
        /// </summary>
        public static Queue<FileProcessQueueSet> UpdatedFileDirQueue = new Queue<FileProcessQueueSet>(3);
        /// <summary>
        /// Delete batches, one full path per FileChangeItem with no NewPath.
        /// </summary>
        public static Queue<FileProcessQueueSet> DeleteFileDirQueue = new Queue<FileProcessQueueSet>(3);
        /// <summary>
        /// The data and config folders in the \ form of the watchers' paths, for the filters that
        /// drop the program's own files.
        /// </summary>
        static string dataDirectoryPath => GlobalsAkin.AkinDataDirectoryPath.Replace('/', '\\');
        static string configDirectoryPath => GlobalsAkin.AkinConfigDirectoryPath.Replace('/', '\\');
        /// <summary>
        /// Raised by a watcher handler while it appends a path and lowered when the append ends.
        /// The drain checks it before each batch and abandons the current pass when it is set,
        /// leaving the rest for a later tick. The finally block of FileOpQueuesTimer_Elapsed forces
        /// it back to false.
        /// </summary>
        public static volatile bool FileDirsBeingEnqueued = false;

        /// <summary>
        /// When true, ChangeFileName skips its 0.2-second pause after each File.Move, so a run of
        /// renames proceeds without the per-file wait.
        /// </summary>
        public static bool BatchFileNameUpdateInProgress = false;

        #endregion

        #region PrivateFields

        /// <summary>
        /// Set by the engine manager once the access key is known.
        /// </summary>
        static string StatCode_K = null;

        static Func<string, string> InvertString_K = null;
        static Func<string, string> TransformString_K = null;
        #endregion
       
        #region PublicMethods

        /// <summary>
        /// This method is called from the engine manager when the StatCode_K changes to whatever
        /// is provided by the Finder
        /// </summary>
        /// <param name="statCodeThatChanged"></param>
        public static void StatChanged_K(string statCodeThatChanged)
        {
            // Runs only when both GlobalsAkin string functions are set; otherwise StatCode_K keeps
            // its previous value. The incoming code is inverted, its first three characters are
            // kept, ClassId is appended, and the transformed result is stored. The inverted string
            // must have at least three characters, or Substring throws
            // ArgumentOutOfRangeException.
            if (GlobalsAkin.TransformString_K != null && GlobalsAkin.InvertString_K != null)
            {
                string zf = GlobalsAkin.InvertString_K(statCodeThatChanged);
                zf = zf.Substring(0, 3) + FileOperations.ClassId;
                StatCode_K = GlobalsAkin.TransformString_K(zf);
            }
        }

        /// <summary>
        /// Sets up a file monitoring session using the FileSystemWatcher class.
        /// </summary>
        public static void StartFileSystemWatcher(string fileDirToWatch, int watcherIndex)
        {
            // Each rejection below returns silently, so the caller never learns which rule failed.
            // Rejected inputs are an empty path, a path on a removable or network drive, and a
            // folder that fails ValidateSelectedDirectory with the already-monitored checks on and
            // the frequently-changing check off.
            if (String.IsNullOrEmpty(fileDirToWatch))
            {
                return;
            }
            else if (IsRemovableMediaDrive(fileDirToWatch) || IsNetworkDrive(fileDirToWatch))
            {
                return;
            }
            else if (ValidateSelectedDirectory(fileDirToWatch, true, false).IsValid == false)
            {
                return;
            }

            // Only the watcher setup depends on the folder existing; the timer block further down
            // runs either way.
            if (Directory.Exists(fileDirToWatch))
            {
                // An existing watcher in the slot is disposed before it is replaced, so restarting
                // a slot never leaves two live watchers for one index. watcherIndex must lie in
                // 0..9, or the array access throws IndexOutOfRangeException.
                if (FileDirWatchers[watcherIndex] != null)
                {
                    FileDirWatchers[watcherIndex].Dispose();
                }

                FileDirWatchers[watcherIndex] = new FileSystemWatcher(fileDirToWatch);
                // Buffer of 32 * 1024 = 32768 bytes. When event bursts overflow it, the watcher
                // raises Error, which FileOperations_Error handles.
                FileDirWatchers[watcherIndex].InternalBufferSize = (32 * 1024);
                // Add event handlers
                FileDirWatchers[watcherIndex].Created += new FileSystemEventHandler(fileDirWatcher_Created);
                FileDirWatchers[watcherIndex].Deleted += new FileSystemEventHandler(fileDirWatcher_Deleted);
                FileDirWatchers[watcherIndex].Renamed += new RenamedEventHandler(fileDirWatcher_Renamed);
                FileDirWatchers[watcherIndex].Changed += new FileSystemEventHandler(FileOperations_Changed);
                FileDirWatchers[watcherIndex].Error += new ErrorEventHandler(FileOperations_Error);
                FileDirWatchers[watcherIndex].EnableRaisingEvents = true;
                // With subdirectories included, one watcher covers the whole tree under
                // fileDirToWatch, so ten slots can cover ten separate trees.
                FileDirWatchers[watcherIndex].IncludeSubdirectories = true;
            }

            // One timer serves all watchers and is created on the first successful call; its
            // Elapsed handler runs on a thread-pool thread. Every enqueue stops and restarts it,
            // and restarting resets the countdown. So draining begins only after the watched trees
            // have been quiet for a full interval (3000 ms by default).
            if (FileOpQueuesTimer == null)
            {
                FileOpQueuesTimer = new System.Timers.Timer(FileOpQueuesTimerInterval);
                FileOpQueuesTimer.Elapsed += new ElapsedEventHandler(FileOpQueuesTimer_Elapsed);
                FileOpQueuesTimer.Start();
            }
        }

        static void FileOperations_Changed(object sender, FileSystemEventArgs e)
        {
            // Creation, deletion and rename change types are filtered out here because they have
            // their own handlers. Unlike the rename and delete handlers, this one does not consult
            // IgnoreFileChanges.
            if (e.ChangeType != WatcherChangeTypes.Created && e.ChangeType != WatcherChangeTypes.Deleted && e.ChangeType != WatcherChangeTypes.Renamed)
            {
                AddUpdatedFileOrDirectoryToQueue(e.FullPath.Replace('/', '\\'));
            }
        }

        /// <summary>
        /// Follows the same pattern as every enqueue method: stop the timer, append to a batch,
        /// restart the timer. FileOpQueuesTimer must already exist, so StartFileSystemWatcher has
        /// to have run first; locking on a null reference throws ArgumentNullException.
        /// </summary>
        private static void AddUpdatedFileOrDirectoryToQueue(string path)
        {
            lock (FileOpQueuesTimer)
            {
                FileOpQueuesTimer.Stop();
            }

            // A path that looks like a file is replaced by its parent folder, so the update pass
            // works per folder. Changes to five files in one folder become five queued copies of
            // that folder's path, and the foldersScanned set in the drain turns them into a single
            // scan job.
            if (FileOperationsCommon.GetPathLooksLikeFileLongPath(path))
            {
                path = FileOperationsCommon.GetParentDirFromPathLongPath(path);
            }

            // Drops paths inside the application's own data or config folders and ignored file
            // types. These Contains tests are case-sensitive, unlike the upper-cased comparisons
            // in IsIgnoreDirectory.
            if (path.Contains(dataDirectoryPath) == false && path.Contains(configDirectoryPath) == false && IsIgnoreFileType(path) == false)
            {
                lock (new object())
                {
                    FileDirsBeingEnqueued = true;
                }

                // Reuses the first batch the timer has not yet claimed. A new batch is added to
                // the queue only when all queued batches are already being processed, or when the
                // queue is empty.
                FileProcessQueueSet fs = GetNextAvailableUpdateQueueSet();
                if (fs == null)
                {
                    fs = new FileProcessQueueSet();
                    lock (UpdatedFileDirQueue)
                    {
                        UpdatedFileDirQueue.Enqueue(fs);
                    }
                }

                lock (UpdatedFileDirQueue)
                {
                    fs.QueuedFiles.Enqueue(new FileChangeItem(path, null));
                    FileDirsBeingEnqueued = false;
                }
            }

            lock (FileOpQueuesTimer)
            {
                FileOpQueuesTimer.Start();
            }
        }

        private static void FileWatcherStatusTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
        }

        private static void FileOperations_Error(object sender, ErrorEventArgs e)
        {
            // The failing watcher arrives as sender; its Path is used both to find its slot and to
            // label the trace.
            FileSystemWatcher fsw = sender as FileSystemWatcher;
            Exception ex = e.GetException();
            string errorPath = String.Empty;
            int watcherIndex = -1;

            if (fsw != null)
            {
                errorPath = fsw.Path;
                // Finds the slot by exact Path equality. The slot is then restarted through
                // StartFileSystemWatcher, which re-runs the drive and validation checks and
                // returns before touching the slot if they now reject the path.
                for (int i = 0; i < FileDirWatchers.Length; i++)
                {
                    if (FileDirWatchers[i] != null && FileDirWatchers[i].Path == fsw.Path)
                    {
                        watcherIndex = i;
                        break;
                    }
                }

                if (watcherIndex >= 0)
                {
                    fsw.EnableRaisingEvents = false;
                    StartFileSystemWatcher(fsw.Path, watcherIndex);
                }
            }

            // Errors whose message contains "Too many changes" are restarted but not traced. Every
            // other error, including one whose sender is not a watcher, is written to the trace.
            if (ex.Message.Contains("Too many changes") == false)
            {
                FileOperationsCommon.TraceException(ex, "Trapped in FileOperations error on FileDirWatchers Member Index:" + watcherIndex + " Path:" + errorPath, null, true, GlobalsAkin.ProductVersion);
            }
        }

        private static void WaitForProcessingToContinue()
        {
            // Blocks the calling scan thread while the shared ScanProcessSynchronizer asks writers
            // to pause. ScanProcessSynchronizer must be non-null.
            DateTime blockStartTime = DateTime.Now;
            double lastPauseDuration = 0.0;

            // If the sync type is anything other than PauseWriterProcess at entry, the method
            // returns at once.
            if(ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.PauseWriterProcess)
            {
                // && binds tighter than ||, so the loop continues while (not terminating and still
                // paused) or (back to ProcessNormally and under MinimumPauseWaitSeconds since
                // entry). Example: a pause lifted after 1 s keeps the thread here until about 3 s
                // have passed. A switch to any third sync type ends the loop immediately.
                while(GlobalsAkin.TerminateAllProcessing == false && ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.PauseWriterProcess ||
                    ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.ProcessNormally && lastPauseDuration < MinimumPauseWaitSeconds)
                {
                    lastPauseDuration = DateTime.Now.Subtract(blockStartTime).TotalSeconds;
                }
            }
        }

        /// <summary>
        /// This method prevents the scan process from trying to finish threads before all tasks are complete.
        /// </summary>
        public static void DisableFileOpQueueProcessing()
        {
            // Queued batches stay where they are and are drained again only after
            // EnableFileOpQueueProcessing restarts the timer. Both methods need the timer to
            // exist. Any watcher event also calls Start, which re-enables the timer.
            FileOpQueuesTimer.Stop();
            FileOpQueuesTimer.Enabled = false;
        }

        public static void EnableFileOpQueueProcessing()
        {
            FileOpQueuesTimer.Enabled = true;
            FileOpQueuesTimer.Start();
        }

        private static void FileOpQueuesTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The timer is stopped at entry and restarted only in the finally block. A watcher
            // event can start it again during a long drain, so a tick that finds a drain running
            // returns at once.
            if (Interlocked.CompareExchange(ref queuesTimerHandlerActive, 1, 0) != 0)
            {
                return;
            }
            FileOpQueuesTimer.Stop();
            // scanWasPausedForQueueProcessing records that the scan-status test passed.
            // scanWasPaused records that PauseProcessing was actually called. statuswasUpdated
            // records that any pass set the status to BUSY. The finally block uses all three to
            // choose how to restore the scan status.
            bool scanWasPausedForQueueProcessing = false;
            bool statuswasUpdated = false;
            bool scanWasPaused = false;

            try
            {
                // If a watcher handler is in the middle of appending, this tick does no work. The
                // finally block still restarts the timer, so the queues are tried again one
                // interval later.
                if (FileDirsBeingEnqueued == false)
                {
                    // Held true for the whole drain and cleared in finally, whatever happens in
                    // between.
                    DataManager.Instance.ImportingItems = true;
                    if (GlobalsAkin.TerminateAllProcessing == false)
                    {
                        // A scan is considered for pausing only when delete, create or rename work
                        // exists. A tick that holds only updates never pauses it.
                        if (CreateFileDirQueue.Count > 0 || RenamedFileDirQueue.Count > 0 || DeleteFileDirQueue.Count > 0)
                        {
                            if ((ScanManager.Instance.ScanStatus.StatusType == ScanStatusTypes.IDLE ||
                                ScanManager.Instance.ScanStatus.StatusType == ScanStatusTypes.SEARCHWORKING_SCANIDLE))
                            {
                                scanWasPausedForQueueProcessing = true;

                                // The pause is requested only when the scan synchronizer is
                                // running normally. The 1-second sleep gives the scan time to
                                // reach its pause point before the database writes below begin.
                                if (ScanManager.Instance.ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.ProcessNormally)
                                {
                                    ScanManager.Instance.PauseProcessing();
                                    scanWasPaused = true;
                                    System.Threading.Thread.Sleep(1000);
                                }
                            }
                        }
                    }

                    // Deletes are drained first. Each outer iteration waits for user reads to
                    // finish, marks the scan BUSY, and takes one whole batch.
                    while (GlobalsAkin.TerminateAllProcessing == false && DeleteFileDirQueue.Count > 0)
                    {
                        DataManager.Instance.WaitWhileUsersGetData();
                        statuswasUpdated = true;
                        ScanManager.Instance.ScanStatus.StatusType = ScanStatusTypes.BUSY;
                        ProcessingQueues = true;

                        if (FileDirsBeingEnqueued == false)
                        {
                            FileProcessQueueSet fs = null;
                            // The batch is dequeued and flagged under the queue's lock, so from
                            // this point enqueuers stop appending to it and open a new batch
                            // instead.
                            lock (DeleteFileDirQueue)
                            {
                                fs = DeleteFileDirQueue.Dequeue();
                                fs.IsBeingProcessed = true;
                            }

                            while (GlobalsAkin.TerminateAllProcessing == false && fs.QueuedFiles.Count > 0)
                            {
                                string path = fs.QueuedFiles.Dequeue().OriginalPath;
                                bool fileExistsAsACreatedFile = false;
                                // A deleted path that is also waiting in the create queue is left
                                // alone: the create pass that runs next handles it, so a delete
                                // followed by a re-create keeps the item. Watcher threads may
                                // modify the create queue during this search; the resulting
                                // InvalidOperationException just ends the search with whatever the
                                // flag holds at that point.
                                if (CreateFileDirQueue != null && CreateFileDirQueue.Count > 0)
                                {
                                    try
                                    {
                                        foreach (FileProcessQueueSet fsInner in CreateFileDirQueue)
                                        {
                                            foreach (FileChangeItem fileItem in fsInner.QueuedFiles)
                                            {
                                                if (fileItem.OriginalPath == path)
                                                {
                                                    fileExistsAsACreatedFile = true;
                                                    break;
                                                }
                                            }

                                            if (fileExistsAsACreatedFile == true)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    catch(InvalidOperationException)
                                    {
                                    }
                                }

                                // Waits for any database save in progress before each delete, so
                                // removals never interleave with a save.
                                if (DataManager.Instance.SavingDatabase == true)
                                {
                                    DataManager.Instance.WaitForDatabaseSaveToComplete();
                                }

                                if (fileExistsAsACreatedFile == false)
                                {
                                    ProcessQueuedDeleteFilePath(path);
                                }
                            }

                            System.Diagnostics.Trace.Flush();
                        }
                        else
                        {
                            // When an enqueue is in progress, the rest of the delete queue is left
                            // for a later tick.
                            break;
                        }

                        if (GlobalsAkin.TerminateAllProcessing == true)
                        {
                            break;
                        }
                    }

                    // Creates run second, with the same per-batch steps as the delete pass.
                    while (GlobalsAkin.TerminateAllProcessing == false && CreateFileDirQueue.Count > 0)
                    {
                        DataManager.Instance.WaitWhileUsersGetData();
                        statuswasUpdated = true;
                        ScanManager.Instance.ScanStatus.StatusType = ScanStatusTypes.BUSY;
                        ProcessingQueues = true;

                        if (FileDirsBeingEnqueued == false)
                        {
                            FileProcessQueueSet fs = null;
                            lock (CreateFileDirQueue)
                            {
                                fs = CreateFileDirQueue.Dequeue();
                                fs.IsBeingProcessed = true;
                            }

                            // Consecutive duplicate paths in one batch are processed once. For
                            // example, A, A, B creates A and then B; A, B, A processes A twice,
                            // because only the immediately preceding path is remembered.
                            string lastPath = null;
                            while (GlobalsAkin.TerminateAllProcessing == false && fs.QueuedFiles.Count > 0)
                            {
                                if (DataManager.Instance.SavingDatabase == true)
                                {
                                    DataManager.Instance.WaitForDatabaseSaveToComplete();
                                }
                                

                                string path = fs.QueuedFiles.Dequeue().OriginalPath;
                                if (String.IsNullOrEmpty(path) == false && path != lastPath)
                                {
                                    ProcessQueuedCreateFilePath(path);
                                }

                                lastPath = path;
                            }

                            System.Diagnostics.Trace.Flush();
                        }
                        else
                        {
                            break;
                        }

                        if (GlobalsAkin.TerminateAllProcessing == true)
                        {
                            break;
                        }
                    }

                    // Renames run third. ProcessQueuedRenamedFileItem can queue the new path for
                    // creation again; since the create pass has already run, that entry is drained
                    // on a later tick.
                    while (RenamedFileDirQueue.Count > 0)
                    {
                        DataManager.Instance.WaitWhileUsersGetData();
                        statuswasUpdated = true;
                        ScanManager.Instance.ScanStatus.StatusType = ScanStatusTypes.BUSY;
                        ProcessingQueues = true;

                        if (FileDirsBeingEnqueued == false)
                        {
                            FileProcessQueueSet fs = null;
                            lock (RenamedFileDirQueue)
                            {
                                fs = RenamedFileDirQueue.Dequeue();
                                fs.IsBeingProcessed = true;
                            }

                            while (GlobalsAkin.TerminateAllProcessing == false && fs.QueuedFiles.Count > 0)
                            {
                                FileChangeItem fileItem = fs.QueuedFiles.Dequeue();
                                ProcessQueuedRenamedFileItem(fileItem);
                            }

                            System.Diagnostics.Trace.Flush();
                        }
                        else
                        {
                            break;
                        }
                    }

                    // Shared across every update batch in this tick, so a folder gets at most one
                    // content scan job per tick, however many changes were queued for it.
                    HashSet<string> foldersScanned = new HashSet<string>();

                    // Updates run last and only queue scan jobs through ScanManager. Unlike the
                    // other passes, this one does not wait on WaitWhileUsersGetData.
                    while (UpdatedFileDirQueue.Count > 0)
                    {
                        statuswasUpdated = true;
                        ScanManager.Instance.ScanStatus.StatusType = ScanStatusTypes.BUSY;
                        ProcessingQueues = true;

                        if (FileDirsBeingEnqueued == false)
                        {
                            FileProcessQueueSet fs = null;
                            lock (UpdatedFileDirQueue)
                            {
                                fs = UpdatedFileDirQueue.Dequeue();
                                fs.IsBeingProcessed = true;
                            }

                            while (GlobalsAkin.TerminateAllProcessing == false && fs.QueuedFiles.Count > 0)
                            {
                                FileChangeItem fileItem = fs.QueuedFiles.Dequeue();
                                bool fileExists = false;
                                if (!File.Exists(fileItem.OriginalPath) && FileOperationsCommon.GetPathLooksLikeFileLongPath(fileItem.OriginalPath) == false)
                                {
                                    fileExists = true;
                                }

                                if (fileExists == true)
                                {
                                    bool isContentDir = false;

                                    // Only paths containing one of FuzzyContentDirs (a
                                    // case-sensitive test here) can lead to a scan job.
                                    if (FuzzyContentDirs != null && FuzzyContentDirs.Count > 0)
                                    {
                                        foreach (string fdir in FuzzyContentDirs)
                                        {
                                            if (fileItem.OriginalPath.Contains(fdir))
                                            {
                                                isContentDir = true;
                                                break;
                                            }
                                        }

                                        // Paths containing the fixed documents-subfolder fragment
                                        // are excluded, even inside a content directory.
                                        if (isContentDir == true && fileItem.OriginalPath.Contains(@"Documents\Outlook Files") == false)
                                        {
                                            try
                                            {
                                                if (foldersScanned.Contains(fileItem.OriginalPath) == false)
                                                {
                                                    // Builds a one-folder ScanSettings that asks for
                                                    // both a folder scan and a content scan of the same
                                                    // path, and hands it to ScanManager.AddScanJob. Any
                                                    // exception is swallowed, so one failing folder does
                                                    // not stop the pass.
                                                    ScanSettings ss = new ScanSettings();
                                                    ss.FileScanDirectories = new List<string>();
                                                    ss.FileScanContentDirectories = new List<string>();

                                                    if (String.IsNullOrEmpty(fileItem.OriginalPath) == false)
                                                    {
                                                        ss.ScanFileDirs = true;
                                                        ss.FileScanDirectories.Add(fileItem.OriginalPath);
                                                        ss.ScanFileContent = true;
                                                        ss.FileScanContentDirectories.Add(fileItem.OriginalPath);
                                                        ScanManager.Instance.AddScanJob(ss, 0, 0, true);
                                                        foldersScanned.Add(fileItem.OriginalPath);
                                                    }
                                                }
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                }
                            }

                            System.Diagnostics.Trace.Flush();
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
                // Any error aborts the rest of this tick's draining; the finally block below still
                // restores state and restarts the timer.
                FileOperationsCommon.TraceException(ex, "Trapped in FileOperations.FileOpQueuesTimer_Elapsed", "Error processing file/dir changes", true, GlobalsAkin.ProductVersion);
            }
            finally
            {
                // Two outcomes. If the status test passed, the scan is resumed when it was paused
                // here (a pause made elsewhere is left to its owner) and the status set back to
                // IDLE. If the status test failed but a pass set BUSY, the status becomes
                // NOT_SCANNED.
                if (scanWasPausedForQueueProcessing == true)
                {
                    if (scanWasPaused == true)
                    {
                        bool resumed = false;
                        // Retries ResumeProcessing every MinimumPauseWaitSeconds (3 s) until it
                        // succeeds. The only exit is success, so the timer is not restarted until
                        // the scan has resumed.
                        while (resumed == false)
                        {
                            resumed = ScanManager.Instance.ResumeProcessing();
                            if (resumed == false)
                            {
                                Thread.Sleep(TimeSpan.FromSeconds(MinimumPauseWaitSeconds));
                            }
                        }
                    }

                    ScanManager.Instance.ScanStatus.StatusType = ScanStatusTypes.IDLE;
                }
                else if (statuswasUpdated == true)
                {
                    ScanManager.Instance.ScanStatus.StatusType = ScanStatusTypes.NOT_SCANNED;
                }

                DataManager.Instance.ImportingItems = false;
                ProcessingQueues = false;
                FileDirsBeingEnqueued = false;
                Interlocked.Exchange(ref queuesTimerHandlerActive, 0);
                // Restarting here also covers the tick that did nothing because an enqueue was in
                // progress.
                FileOpQueuesTimer.Start();
            }
        }

        private static bool IsContentReadableFileType(string fileExtension)
        {
            // Returns false for null or empty input.
            bool retVal = false;
            if (String.IsNullOrEmpty(fileExtension) == false)
            {
                fileExtension = fileExtension.ToUpperInvariant();
                // The upper-cased extension plus a trailing comma is searched for in the list, so
                // it must be given without a dot. "pdf" becomes "PDF," and is found; ".pdf"
                // becomes ".PDF," and is not.
                if ("TXT,RTF,HTM,HTML,DOCX,DOC,PPTX,PPT,XLSX,PDF,ONE,".Contains(fileExtension + ","))
                {
                    return true;
                }
            }

            return retVal;
        }

        private static void ProcessQueuedRenamedFileItem(FileChangeItem fileItem)
        {
            bool destIsFile = false;
            // The name taken from NewPath and the name taken from OriginalPath are both tested
            // below. A rename whose old or new name is an ignored type (for example, to or from a
            // .tmp name) is dropped entirely.
            string origFileName = StringParsing.ParseLastElementNameFromFileOrContextPath(fileItem.NewPath);
            string origFileNameWhileWatching = StringParsing.ParseLastElementNameFromFileOrContextPath(fileItem.OriginalPath);
            // The file system is probed to decide whether the new path is a file or a folder. If
            // neither probe finds something that exists, the rename is dropped.
            DirectoryInfo dirInfo = FileOperationsCommon.GetPathExistsInfo(fileItem.NewPath, false) as DirectoryInfo;
            FileInfo fileInfo = FileOperationsCommon.GetPathExistsInfo(fileItem.NewPath, true) as FileInfo;
            DirectoryInfo parentDir = null;
            if(IsIgnoreFileType(origFileName) || IsIgnoreFileType(origFileNameWhileWatching))
            {
                return;
            }

            if (fileInfo != null && fileInfo.Exists == true)
            {
                // For a file, dirInfo becomes its containing folder, so the ignore-directory test
                // checks where the file lives. For a folder, the folder itself is tested, and
                // parentDir is its parent.
                dirInfo = fileInfo.Directory;
                parentDir = dirInfo;
                destIsFile = true;
            }
            else if (dirInfo != null && dirInfo.Exists == true)
            {
                parentDir = dirInfo.Parent;
            }
            else
            {
                return;
            }

            if (dirInfo != null && IsIgnoreDirectory(dirInfo.FullName, dirInfo.Name) == true)
            {
                return;
            }

            // For a renamed folder, the old topic's keywords are recorded in the transfer file in
            // the parent folder. The new folder then gets a basic scan job and is queued for
            // creation. This method does not remove the topic stored under the old path.
            if (destIsFile == false)
            {
                InfoObjectRalvotro topic = DataManager.Instance.GetTopicBasedOnDirectoryPath(fileItem.OriginalPath, false);
                if (topic != null && String.IsNullOrEmpty(topic.KeyWords) == false && parentDir != null)
                {
                    AppendFileDirNameChangeToKeywordTransferFile(parentDir.FullName, topic.KeyWords, fileItem.OriginalPath, fileItem.NewPath, true, 0);
                }

                ScanManager.Instance.AddBasicScanJobForFileDirectory(fileItem.NewPath);
                AddCreatedFileOrDirectoryToQueue(fileItem.NewPath);
                return;
            }

            // For a renamed file, the item is looked up by its old path and its keywords are
            // recorded in the transfer file in its folder, then the item under the old path is
            // deleted. The folder is rescanned and the new path is queued for creation.
            Item item = DataManager.Instance.GetItemBasedOnFilePath(fileItem.OriginalPath, true, false);
            if (item != null && String.IsNullOrEmpty(item.KeyWords) == false && parentDir != null)
            {
                AppendFileDirNameChangeToKeywordTransferFile(parentDir.FullName, item.KeyWords, fileItem.OriginalPath, fileItem.NewPath, false, 0);
            }
            DataManager.Instance.DeleteItemFully(fileItem.OriginalPath, false);

            string dirPath = StringTransformation.RemoveLastNameFromContextOrFilePath(fileItem.NewPath);
            ScanManager.Instance.AddBasicScanJobForFileDirectory(dirPath);
            AddCreatedFileOrDirectoryToQueue(fileItem.NewPath);
        }

        private static void AppendFileDirNameChangeToKeywordTransferFile(string parentDirPath, string keywordsToTransfer, string origPath, string newPath, bool isTopic, int attemptCount)
        {
            // Attempts are numbered 0 to 4, so at most five writes are tried. After that the
            // change record is silently lost.
            int maxAttempts = 5;
            // The transfer file lives in the parent folder of the renamed entry, one file per
            // folder, and is always opened for append.
            string transferFileName = parentDirPath + @"\" + GlobalsAkin.KeyWordsTransferFileName;
            FileStream fileStream = null;
            StreamWriter sw = null;

            if (attemptCount < maxAttempts)
            {
                try
                {
                    fileStream = new FileStream(transferFileName, FileMode.Append, FileAccess.Write);
                    sw = new StreamWriter(fileStream);
                    string type = "IsItem";
                    if (isTopic == true)
                    {
                        type = "IsTopic";
                    }

                    // Writes one tab-separated line ending in CRLF: local time, old path, new
                    // path, keywords, then IsTopic or IsItem. DateTime.Now.ToString() uses the
                    // current culture, so the timestamp format depends on the machine.
                    sw.Write(DateTime.Now.ToString() + "\t" + origPath + "\t" + newPath + "\t" + keywordsToTransfer + "\t" + type + "\r\n");
                }
                catch(UnauthorizedAccessException)
                {
                }
                catch(IOException)
                {
                    // An IOException, typically a locked file, is retried after 2 ms by a
                    // recursive call with attemptCount + 1. UnauthorizedAccessException is dropped
                    // without a retry.
                    Thread.Sleep(2);
                    AppendFileDirNameChangeToKeywordTransferFile(parentDirPath, keywordsToTransfer, origPath, newPath, isTopic, attemptCount + 1);
                }
                finally
                {
                    if (sw != null)
                    {
                        sw.Close();
                    }

                    if (fileStream != null)
                    {
                        fileStream.Close();
                    }
                }
            }
        }

        private static void ProcessQueuedDeleteFilePath(string filePath)
        {
            // Deletes the database item and the folder-topic relation for a removed path. The path
            // is usually gone by now, so the probes often yield no info object.
            string fileName = StringParsing.ParseLastElementNameFromFileOrContextPath(filePath);
            DirectoryInfo dirInfo = FileOperationsCommon.GetPathExistsInfo(filePath, false) as DirectoryInfo;
            FileInfo fileInfo = FileOperationsCommon.GetPathExistsInfo(filePath, true) as FileInfo;
            if (String.IsNullOrEmpty(fileName) == false && IsIgnoreFileType(fileName))
            {
                return;
            }

            // When neither probe yields an info object, they are retried once after a 1-second
            // pause.
            if (fileInfo == null && dirInfo == null)
            {
                Thread.Sleep(TimeSpan.FromSeconds(1));
                dirInfo = FileOperationsCommon.GetPathExistsInfo(filePath, false) as DirectoryInfo;
                fileInfo = FileOperationsCommon.GetPathExistsInfo(filePath, true) as FileInfo;
            }

            // The file-type and folder tests are repeated only for whatever the probes now return.
            // A path that no longer exists skips them and goes straight to deletion.
            if (fileInfo != null && IsIgnoreFileType(fileName))
            {
                return;
            }

            if (dirInfo != null && IsIgnoreDirectory(dirInfo.FullName, dirInfo.Name) == true)
            {
                return;
            }

            // Waits for any database save before each of the two writes below, so neither overlaps
            // a save.
            if (DataManager.Instance.SavingDatabase == true)
            {
                DataManager.Instance.WaitForDatabaseSaveToComplete();
            }

            DataManager.Instance.DeleteItemFully(filePath, false);

            if (DataManager.Instance.SavingDatabase == true)
            {
                DataManager.Instance.WaitForDatabaseSaveToComplete();
            }

            DataManager.Instance.DeleteFileDirTopicRelation(filePath, StringParsing.ParseLastElementNameFromFileOrContextPath(filePath), true, false);
        }

        private static void ProcessQueuedCreateFilePath(string filePath)
        {
            // Turns one queued path into a topic (folder) or an item (file), attached to the topic
            // of its containing folder. Every exception is traced without being rethrown, so one
            // bad path does not stop the create pass.
            try
            {
                bool isFile = false;
                string fileName = StringParsing.ParseLastElementNameFromFileOrContextPath(filePath);
                DirectoryInfo dirInfo = FileOperationsCommon.GetPathExistsInfo(filePath, false) as DirectoryInfo;
                FileInfo fileInfo = FileOperationsCommon.GetPathExistsInfo(filePath, true) as FileInfo;
                DirectoryInfo parentDir = null;
                if (IsIgnoreFileType(fileName))
                {
                    return;
                }

                // Gives a path that was just created a 1-second second chance to show up before it
                // is dropped.
                if (fileInfo == null && dirInfo == null)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(1));
                    dirInfo = FileOperationsCommon.GetPathExistsInfo(filePath, false) as DirectoryInfo;
                    fileInfo = FileOperationsCommon.GetPathExistsInfo(filePath, true) as FileInfo;
                }

                // A file wins over a folder when both probes report existing. For a file, dirInfo
                // becomes its containing folder and parentDir is that same folder.
                if (fileInfo != null && fileInfo.Exists == true)
                {
                    dirInfo = fileInfo.Directory;
                    parentDir = dirInfo;
                    isFile = true;
                }
                else if (dirInfo != null && dirInfo.Exists == true)
                {
                    parentDir = dirInfo.Parent;
                }
                else
                {
                    return;
                }

                if (dirInfo != null && IsIgnoreDirectory(dirInfo.FullName, dirInfo.Name) == true)
                {
                    return;
                }

                InfoObjectRalvotro parentInfoObjectForFile = null;
                // The parent topic is looked up only when the parent folder is not itself a
                // watched root. A direct child of a watched root therefore gets a null parent: a
                // folder becomes a root topic, and a file gets a relation to itself.
                if (parentDir != null && PathExistsInFileDirWatchers(parentDir.FullName) == false)
                {
                    parentInfoObjectForFile = DataManager.Instance.GetTopicBasedOnDirectoryPath(parentDir.FullName.Replace('/', '\\'), false);
                }

                if (isFile == false)
                {
                    // The folder's topic is created, then what the folder already holds: a watcher
                    // that watches a new folder only once it reports it (Mono's on Linux) raises no
                    // event for a file written into it before that.
                    CreateTopicForDirectory(filePath, parentInfoObjectForFile);
                    foreach (string path in Directory.GetFileSystemEntries(filePath))
                    {
                        ProcessQueuedCreateFilePath(path.Replace('/', '\\'));
                    }
                }
                else
                {
                    // repairOrphanedFiles false means that, during a scan, a path already in
                    // FilesAlreadyAddedHashSet is skipped and the result is null.
                    AddInfoObjectResult addInfoResult = CreateItemForFile(filePath, parentInfoObjectForFile, false);

                    if (addInfoResult != null && addInfoResult.WasAdded == true)
                    {
                        bool isContentDir = false;
                        // A newly added file whose path contains a FuzzyContentDirs entry
                        // (case-insensitive) is fed straight to the content index. This happens
                        // only when that index exists and its status is SLICED; otherwise no
                        // content is added here.
                        if (FuzzyContentDirs != null && FuzzyContentDirs.Count > 0)
                        {
                            foreach (string dir in FuzzyContentDirs)
                            {
                                if (filePath.ToUpperInvariant().Contains(dir.ToUpperInvariant()))
                                {
                                    isContentDir = true;
                                    break;
                                }
                            }

                            if (isContentDir == true)
                            {
                                Item itemInfo = (Item)addInfoResult.InfoObject;
                                DataReference dataRef = (DataReference)addInfoResult.DataReferenceObject;
                                if (SearchIndexManager.ContentIndex != null && SearchIndexManager.ContentIndex.IndexStatusType == IndexStatusTypes.SLICED)
                                {
                                    // Reuses the current scan's cancellation token when one
                                    // exists, so cancelling the scan also stops this feed. Without
                                    // one, CancellationToken.None makes it uncancellable.
                                    CancellationToken cancelToken = CancellationToken.None;
                                    if (ScanManager.Instance.ScanCancelTokenSource != null)
                                    {
                                        cancelToken = ScanManager.Instance.ScanCancelTokenSource.Token;
                                    }

                                    ContentItemFeeder.AddContentForSingleFile(filePath, itemInfo, dataRef, SearchIndexManager.ContentIndex, cancelToken);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FileOperationsCommon.TraceException(ex, "Trapped in FileOperations.ProcessQueuedCreateFilePath", "Error trying to create a queued create file path", false, GlobalsAkin.ProductVersion);
            }
        }

        public static string StripFileDirWatcherPathFromPath(string path)
        {
            // Makes a path relative to the first watched root it contains. Example: root X:\Docs
            // and path X:\Docs\A\b.txt give A\b.txt. The match is a case-sensitive substring test;
            // a path equal to the root comes back unchanged, because only the root plus a
            // backslash is removed.
            if (String.IsNullOrEmpty(path) == false)
            {
                for (int i = 0; i < FileDirWatchers.Length; i++)
                {
                    if (FileDirWatchers[i] != null && path.Contains(FileDirWatchers[i].Path))
                    {
                        path = path.Replace(FileDirWatchers[i].Path + @"\", String.Empty);
                        return path;
                    }
                }

                return path;
            }

            // Null or empty input yields an empty string rather than null.
            return String.Empty;
        }

        public static bool PathExistsInFileDirWatchers(string path)
        {
            // Uses exact, case-sensitive equality with a watcher's Path, and checks only non-null
            // slots. Unlike the validation helpers, it does not check whether the watcher is
            // raising events.
            if (String.IsNullOrEmpty(path) == false)
            {
                for (int i = 0; i < FileDirWatchers.Length; i++)
                {
                    if (FileDirWatchers[i] != null && FileDirWatchers[i].Path == path)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public static ItemNameChangeResult ChangeFileName(InfoObjectRalvotro itemToUpdate)
        {
            // Renames the file behind itemToUpdate to CurrentValue within the same folder, then
            // updates itemToUpdate.FilePath. When another database object already owns the target
            // path, the name is numbered, or that object is removed, as traced below.
            ItemNameChangeResult result = new ItemNameChangeResult();
            StringBuilder updatedFilePathBuilder = new StringBuilder(itemToUpdate.FilePath.Length);
            string newFileName = itemToUpdate.CurrentValue;
            string newFileExtension = StringParsing.ParseFileExtensionFromItemName(newFileName, true, true);
            string parentDirFullPath = StringParsing.ParseParentDirectoryFromFileOrDirPath(itemToUpdate.FilePath);

            // Compares against the upper-cased CurrentValue, so a match needs FileExtension stored
            // in upper case. Example: CurrentValue "Report" with FileExtension "PDF" becomes
            // "Report.PDF".
            if (itemToUpdate.CurrentValue.ToUpperInvariant().Contains(itemToUpdate.FileExtension) == false)
            {
                newFileName = itemToUpdate.CurrentValue + "." + itemToUpdate.FileExtension;
            }

            // Only the last backslash-separated segment is replaced, so the folder part of the
            // path stays exactly as it was. Example: X:\A\old.pdf with name new.pdf becomes
            // X:\A\new.pdf.
            string[] nameParts = itemToUpdate.FilePath.Split(new char[1] { '\\' });


            // Names that differ only in case count as unchanged; the result then carries "The name
            // has not changed." and Success stays false.
            if (nameParts[nameParts.Length - 1].ToUpperInvariant() != newFileName.ToUpperInvariant())
            {
                nameParts[nameParts.Length - 1] = newFileName;
                int counter = 0;
                foreach (string name in nameParts)
                {
                    if (counter > 0)
                    {
                        updatedFilePathBuilder.Append(@"\");
                    }

                    updatedFilePathBuilder.Append(name);
                    counter++;
                }

                bool loopIt = true;
                int loopCtr = 0;
                string newFilePathAgain = updatedFilePathBuilder.ToString();

                // Example: Report.pdf is owned by another object whose file exists, and loopCtr is
                // 0. The extension is stripped, and since "0" is not at the end, the name becomes
                // "Report 1.pdf". If that is taken too, the trailing " 1" is cut (the length of
                // "1" plus the space) and "Report 2.pdf" is tried, and so on until no other object
                // owns the path.
                while (loopIt == true)
                {
                    // Ownership is decided by DataManager's path dictionary, not by the disk; the
                    // disk is consulted only to choose between numbering and taking over.
                    InfoObjectRalvotro existItemPath = CheckExistingAkinFileObject(newFilePathAgain, itemToUpdate.InfoObjectId);
                    if (existItemPath != null)
                    {
                        if (FileOperationsCommon.GetFileDirPathExists(existItemPath.FilePath, true) || itemToUpdate.IsScannedFile == false)
                        {
                            newFileName = newFileName.Replace("." + newFileExtension, "");
                            string loopCtrString = loopCtr.ToString();

                            if (newFileName.IndexOf(loopCtrString, (newFileName.Length - 1) - loopCtrString.Length) > 0)
                            {
                                newFileName = newFileName.Substring(0, newFileName.Length - (loopCtrString.Length + 1));
                            }

                            loopCtr++;
                            newFileName += " " + loopCtr + "." + newFileExtension;
                            newFilePathAgain = parentDirFullPath + @"\" + newFileName;
                        }
                        else if (itemToUpdate.IsScannedFile == true)
                        {
                            // A scanned item whose rival's file no longer exists takes over the
                            // path, and the rival is deleted from the database. The numbered name
                            // is written back to CurrentValue only if numbering already happened.
                            DataManager.Instance.DeleteItemFully(existItemPath.FilePath, false);
                            loopIt = false;
                            if (loopCtr > 0)
                            {
                                itemToUpdate.CurrentValue = newFileName;
                            }
                        }
                    }
                    else
                    {
                        loopIt = false;
                        if (loopCtr > 0 && itemToUpdate.IsScannedFile)
                        {
                            itemToUpdate.CurrentValue = newFileName;
                        }
                    }
                }

                try
                {
                    // Raised around File.Move so the rename and delete watcher handlers drop the
                    // events caused by this move. The 0.2-second pause keeps the flag raised while
                    // those events arrive, and is skipped during batch renames.
                    IgnoreFileChanges = true;
                    File.Move(itemToUpdate.FilePath, newFilePathAgain);
                    
                    if(BatchFileNameUpdateInProgress == false)
                    {
                        Thread.Sleep(TimeSpan.FromSeconds(0.2));
                    }

                    IgnoreFileChanges = false;
                }
                catch (FileNotFoundException)
                {
                    // Items the program keeps itself have no file to move; a scanned file that is
                    // missing or cannot be reached fails, so FilePath keeps the old value.
                    if (itemToUpdate.IsScannedFile)
                    {
                        result.Message = "File is missing or not accessible.";
                        return result;
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    result.Message = "File is in use or not accessible.";
                    return result;
                }
                catch (IOException)
                {
                    // A locked or inaccessible file returns early with Success false, so FilePath
                    // keeps the old value.
                    result.Message = "File is in use or not accessible.";
                    return result;
                }
                finally
                {
                    IgnoreFileChanges = false;
                }

                result.Success = true;
                itemToUpdate.FilePath = newFilePathAgain;
            }
            else
            {
                result.Message = "The name has not changed.";
            }

            return result;
        }

        public static InfoObjectRalvotro CheckExistingAkinFileObject(string filePath, long infoObjectId)
        {
            // Looks up the path in DataManager's name and path dictionary keyed by AkinString. The
            // result is null when the path is free or when it belongs to the same object
            // (infoObjectId); otherwise it is the owning object as an Item.
            DataReference dataRef = null;
            if (DataManager.Instance.DataRefsByNameOrPathDict.TryGetValue(new AkinString(filePath), out dataRef))
            {
                if (dataRef.InfoObjectId == infoObjectId)
                {
                    return null;
                }

                return dataRef.AsItem(0, 0, false);
            }

            return null;
        }

        /// <summary>
        /// This scan process can ce caught in an infinite loop that we have to prevent by logging item paths that
        /// are too long, directory counts that are too high (and resulting in too many files), checking to ensure
        /// that the directories aren't being scanned more than once, among other things, to ensure it ends.
        /// </summary>
        public static ICollection<string> ScanFileDirectoriesForTopicsAndItems(ICollection<string> directories, CancellationToken cancelToken, ProgressOfProcess progress, HashSet<AkinString> setFilesAlreadyAddedHashset, bool createNewTopicForRootOfScannedFileDirs)
        {
            // Returns the directories left unscanned because of cancellation. The caller's
            // already-added set is published in the shared FilesAlreadyAddedHashSet for the whole
            // run and reset to null at the end, so CreateItemForFile skips those paths only during
            // this call.
            List<string> unScanned = new List<string>(directories.Count);
            FilesAlreadyAddedHashSet = setFilesAlreadyAddedHashset;

            if(ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.PauseWriterProcess)
            {
                WaitForProcessingToContinue();
            }

            // Adds one progress step per requested directory; each directory later completes at
            // least one step.
            progress.AddSteps(directories.Count);

            foreach (string dir in directories)
            {
                if (!cancelToken.IsCancellationRequested && String.IsNullOrEmpty(dir) == false)
                {
                    if (ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.PauseWriterProcess)
                    {
                        WaitForProcessingToContinue();
                    }

                    // Checked again after a possible pause, since cancellation may arrive while
                    // waiting.
                    if(cancelToken.IsCancellationRequested)
                    {
                        continue;
                    }

                    // Two routes. If a topic should be created for each scanned folder and the
                    // folder is not a watched root, the parent folder's topic is looked up and the
                    // overload that creates a topic for the folder itself is used. Otherwise the
                    // isAkinRootDir overload walks the folder with no topic of its own, so its
                    // files and subfolders become root-level entries.
                    bool isRootDir = DirectoryIsRootMonitoredDirectory(dir);
                    if (createNewTopicForRootOfScannedFileDirs == true && isRootDir == false)
                    {
                        InfoObjectRalvotro parentInfoObject = null;
                        string parentDir = StringTransformation.RemoveLastNameFromContextOrFilePath(dir);
                        parentInfoObject = DataManager.Instance.GetTopicBasedOnDirectoryPath(parentDir, false);
                        try
                        {
                            if (GetTopicsAndItemsForDirectory(dir, parentInfoObject, true, cancelToken, progress, null, true) == false)
                            {
                                progress.AddStepsComplete();
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            // A cancelled folder is recorded as unscanned, and continue skips the
                            // completion step and the cancellation check below.
                            unScanned.Add(dir);
                            continue;
                        }
                    }
                    else
                    {
                        try
                        {
                            if (GetTopicsAndItemsForDirectory(dir, true, null, true, cancelToken, progress, null) == false)
                            {
                                progress.AddStepsComplete();
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            unScanned.Add(dir);
                            continue;
                        }
                    }

                }

                progress.AddStepsComplete();

                // Once cancellation is seen, each remaining directory fails the first test, still
                // completes a step here, and is appended to unScanned.
                if (cancelToken.IsCancellationRequested)
                {
                    unScanned.Add(dir);
                }
            }

            FilesAlreadyAddedHashSet = null;
            return unScanned;
        }

        /// <summary>
        /// This scan process can ce caught in an infinite loop that we have to prevent by logging item paths that
        /// are too long, directory counts that are too high (and resulting in too many files), checking to ensure
        /// that the directories aren't being scanned more than once, among other things, to ensure it ends.
        /// </summary>
        public static bool GetTopicsAndItemsForDirectory(string dirToScan, bool isAkinRootDir, InfoObjectRalvotro dirInfoObject, bool getSubDirectories, CancellationToken cancelToken, ProgressOfProcess progress, HashSet<AkinString> setFilesAlreadyAddedHashSet)
        {
            // When StatCode_K is set and its inverted form equals "NOG" followed by ClassId
            // (ignoring case), the method returns true at once without scanning. The same test
            // gates the other overload, CreateTopicForDirectory and CreateItemForFile.
            if(String.IsNullOrEmpty(StatCode_K) == false)
            {
                string zf = GlobalsAkin.InvertString_K(StatCode_K);
                if (String.Compare(zf, "NOG" + FileOperations.ClassId, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }

            if (ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.PauseWriterProcess)
            {
                WaitForProcessingToContinue();
            }

            // In this overload, cancellation throws OperationCanceledException to the caller, both
            // here and after the walk.
            cancelToken.ThrowIfCancellationRequested();

            // A non-null set replaces the shared FilesAlreadyAddedHashSet, and this method does
            // not clear it afterwards.
            if (setFilesAlreadyAddedHashSet != null)
            {
                FilesAlreadyAddedHashSet = setFilesAlreadyAddedHashSet;
            }

            // Argument mismatches are only traced; the walk still proceeds with whatever
            // dirInfoObject was passed.
            if (isAkinRootDir == true && dirInfoObject != null)
            {
                FileOperationsCommon.TraceException(new Exception("If isAkinRootDir = true, dirInfoObject must be null!"), "FileOperations.GetTopicsAndItemsForDirectory", null, false, GlobalsAkin.ProductVersion);
            }

            if (isAkinRootDir == false && dirInfoObject == null)
            {
                FileOperationsCommon.TraceException(new Exception("If isAkinRootDir = false, dirInfoObject cannot be null!"), "FileOperations.GetTopicsAndItemsForDirectory", null, false, GlobalsAkin.ProductVersion);
            }

            FileOrDirectory tempFolderData = null;

            Stack<FileOrDirectory> folderStack = new Stack<FileOrDirectory>();
            // A stack root with size 0 and the current time as both dates. No topic is created for
            // the starting folder itself, so its files take dirInfoObject, which may be null, as
            // their parent.
            FileOrDirectory initialFolderData = new FileOrDirectory(StringParsing.ParseLastElementNameFromFileOrContextPath(dirToScan), dirToScan, 0, true,
                DateTime.Now, DateTime.Now);

            if (dirInfoObject != null)
            {
                initialFolderData.InfoObject = dirInfoObject;
                initialFolderData.InfoObjectId = dirInfoObject.InfoObjectId;
            }

            if(Directory.Exists(initialFolderData.FullPath) == true)
            {
                int remainingCount = 0;
                bool isLargeDir = false;
                // Pre-counts folders and files to size the progress bar, stopping just past
                // 20,000. Example: a 50,000-entry tree stops early and sets isLargeDir, so the
                // message reads "Processing more than 20000 files and directories in …".
                int totalsteps = AddProgressStepsForDirsAndFiles(initialFolderData.FullPath, 0, progress, out isLargeDir);

                if (totalsteps > 20000)
                {
                    progress.UpdateMessage = GetNewScanUpdateMessage(20000, isLargeDir, dirToScan);
                }
                else
                {
                    progress.UpdateMessage = GetNewScanUpdateMessage(totalsteps, false, dirToScan);
                }

                folderStack.Push(initialFolderData);

                // A depth-first walk over an explicit stack rather than recursion, so deep trees
                // cannot overflow the call stack. The walk also ends on the global terminate flag
                // or on cancellation.
                while (GlobalsAkin.TerminateAllProcessing == false && folderStack.Count > 0 && cancelToken.IsCancellationRequested == false)
                {
                    if(ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.PauseWriterProcess)
                    {
                        WaitForProcessingToContinue();
                    }

                    FileOrDirectory currFolderData = folderStack.Pop();

                    try
                    {
                        string[] files = new string[0];
                        try
                        {
                            // A folder whose file listing throws IOException is handed to
                            // ScanManager as a separate basic scan job, and its files are skipped
                            // in this pass. The subfolder listing below is still attempted.
                            files = Directory.GetFiles(currFolderData.FullPath, "*.*").Select(f => f.Replace('/', '\\')).ToArray();
                        }
                        catch(IOException)
                        {
                            ScanManager.Instance.AddBasicScanJobForFileDirectory(currFolderData.FullPath);
                        }

                        if (files.Length > 0)
                        {
                            foreach (string fFile in files)
                            {
                                if (String.IsNullOrEmpty(fFile) == false)
                                {
                                    if (ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.PauseWriterProcess)
                                    {
                                        WaitForProcessingToContinue();
                                    }

                                    cancelToken.ThrowIfCancellationRequested();
                                    // Files are added with repairOrphanedFiles false, so paths
                                    // already in FilesAlreadyAddedHashSet are skipped. Ignore
                                    // rules for folders do not apply to files; only
                                    // IsIgnoreFileType inside CreateItemForFile does.
                                    CreateItemForFile(fFile, currFolderData.InfoObject, false);
                                }

                                progress.AddStepsComplete();
                                remainingCount++;
                                ScanManager.Instance.TotalItemsScanned++;

                                // Progress is recycled in windows of 20,000 steps. When the count
                                // reaches 20,000, the bar is reset, a fresh 20,000 steps are
                                // added, and the message shows the running total remainingCount.
                                if (progress.StepsCompleted >= 20000)
                                {
                                    progress.UpdateMessage = GetNewScanUpdateMessage(remainingCount, isLargeDir, dirToScan);
                                    progress.Reset();
                                    progress.AddSteps(20000);
                                }
                            }
                        }

                        string[] subDirs = new string[0];
                        try
                        {
                            subDirs = Directory.GetDirectories(currFolderData.FullPath).Select(d => d.Replace('/', '\\')).ToArray();
                        }
                        catch(IOException)
                        {
                            ScanManager.Instance.AddBasicScanJobForFileDirectory(currFolderData.FullPath);
                        }

                        if (subDirs.Length > 0)
                        {
                            foreach (string dir in subDirs)
                            {
                                cancelToken.ThrowIfCancellationRequested();
                                if (ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.PauseWriterProcess)
                                {
                                    WaitForProcessingToContinue();
                                }

                                string subDirName = System.IO.Path.GetFileName(dir);
                                // Ignored subfolders are not entered and get no topic, but they
                                // still count as one finished step.
                                if (IsIgnoreDirectory(dir, subDirName) == false)
                                {
                                    // Each accepted subfolder gets its topic immediately, parented
                                    // to the current folder's topic. With getSubDirectories false
                                    // nothing is pushed, so only the first level of subfolders is
                                    // created. A null result is never pushed.
                                    tempFolderData = CreateTopicForDirectory(dir, currFolderData.InfoObject);

                                    if (getSubDirectories == true && tempFolderData != null)
                                    {
                                        folderStack.Push(tempFolderData);
                                    }
                                }
                                else
                                {
                                    progress.AddStepsComplete();
                                    ScanManager.Instance.TotalItemsScanned++;
                                    remainingCount++;
                                    if (progress.StepsCompleted >= 20000)
                                    {
                                        progress.UpdateMessage = GetNewScanUpdateMessage(remainingCount, isLargeDir, dirToScan);
                                        progress.Reset();
                                        progress.AddSteps(20000);
                                    }
                                }
                            }
                        }

                        // One step for the folder itself, counted after its files and subfolders.
                        progress.AddStepsComplete();
                        ScanManager.Instance.TotalItemsScanned++;
                        remainingCount++;
                        if (progress.StepsCompleted >= 20000)
                        {
                            progress.UpdateMessage = GetNewScanUpdateMessage(remainingCount, isLargeDir, dirToScan);
                            progress.Reset();
                            progress.AddSteps(20000);
                            // This overload adds one extra completed step right after a window
                            // reset, counting the current folder into the new window.
                            progress.AddStepsComplete();
                        }
                    }
                    catch (UnauthorizedAccessException)
                    {
                    }
                    catch (OperationCanceledException)
                    {
                        //normal flow exits the loop when we either stop the process or cancel it because of disk activity elsewhere.
                    }
                    catch (Exception ex)
                    {
                        // UnauthorizedAccessException abandons the rest of the current folder
                        // silently. OperationCanceledException ends this folder, and the loop
                        // condition then stops the walk. Any other error is traced, and the walk
                        // moves to the next stack entry.
                        FileOperationsCommon.TraceException(ex, "Trapped in FileOperations.GetTopicsAndItemsForDirectory", "Error scanning files", true, GlobalsAkin.ProductVersion);
                    }
                }

                // The bar is finally set to remainingCount of remainingCount, so it shows full
                // with the real number of entries handled.
                progress.Reset();
                progress.AddSteps(remainingCount);
                progress.AddStepsComplete(remainingCount);

                // A cancellation swallowed inside the loop is rethrown here, so
                // ScanFileDirectoriesForTopicsAndItems records the folder as unscanned.
                cancelToken.ThrowIfCancellationRequested();

                return true;
            }

            // false only when the starting folder does not exist.
            return false;
        }

        static string GetNewScanUpdateMessage(int numItems, bool isLargeDir, string dirToScan)
        {
            // Example: (150, false, X:\Data) gives "Processing 150 files and directories in
            // X:\Data"; with isLargeDir true, "more than " is inserted before the number.
            string message = "Processing ";
            if (isLargeDir == true)
            {
                message += "more than ";
            }

            message += numItems + " files and directories in " + dirToScan;
            return message;
        }


        public static bool IsIgnoreDirectory(string dirFullPath, string dirName)
        {
            // All tests are case-insensitive because both inputs are upper-cased first; both must
            // be non-null.
            dirFullPath = dirFullPath.ToUpperInvariant();
            dirName = dirName.ToUpperInvariant();
            // The application's own data and config folders are matched by exact full path, so
            // their subfolders are not caught here.
            if(GlobalsAkin.AkinDataDirectoryPath != null && dirFullPath == GlobalsAkin.AkinDataDirectoryPath.ToUpperInvariant())
            {
                return true;
            }

            if (GlobalsAkin.AkinConfigDirectoryPath != null && dirFullPath == GlobalsAkin.AkinConfigDirectoryPath.ToUpperInvariant())
            {
                return true;
            }

            // Folders with the fixed data-folder name or the host product name are skipped
            // wherever they appear.
            if (dirName == "RalvotroData".ToUpperInvariant())
            {
                return true;
            }

            if (EngineManager.Instance.HostProductName != null && dirName == EngineManager.Instance.HostProductName.ToUpperInvariant())
            {
                return true;
            }

            // Skips any path containing the fixed sync-cache fragment, as well as recycle-bin
            // folders.
            if (dirFullPath != null && dirFullPath.Contains(@"DROPBOX\.DROPBOX.CACHE"))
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
        /// This scan process can ce caught in an infinite loop that we have to prevent by logging item paths that
        /// are too long, directory counts that are too high (and resulting in too many files), checking to ensure
        /// that the directories aren't being scanned more than once, among other things, to ensure it ends.
        /// </summary>
        public static bool GetTopicsAndItemsForDirectory(string dirToScan, InfoObjectRalvotro parentDirInfoObject, bool getSubDirectories, CancellationToken cancelToken, ProgressOfProcess progress, HashSet<AkinString> setFilesAlreadyAddedHashSet, bool repairOrphanedFiles)
        {
            // Differs from the other overload in three ways. It creates a topic for dirToScan
            // itself under parentDirInfoObject. It adds every file with repairOrphanedFiles set to
            // true, so already-added paths are stored again. It reports cancellation by returning
            // false instead of throwing.
            int remainingCount = 0;

            if (String.IsNullOrEmpty(StatCode_K) == false)
            {
                string zf = GlobalsAkin.InvertString_K(StatCode_K);
                if (String.Compare(zf, "NOG" + FileOperations.ClassId, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }

            if (ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.PauseWriterProcess)
            {
                WaitForProcessingToContinue();
            }

            if (cancelToken.IsCancellationRequested)
            {
                return false;
            }

            if (setFilesAlreadyAddedHashSet != null)
            {
                FilesAlreadyAddedHashSet = setFilesAlreadyAddedHashSet;
            }

            if (Directory.Exists(dirToScan))
            {
                // When topic creation fails with an error, this is an error-marked FileOrDirectory
                // with no InfoObject, so the folder's contents are created without a parent topic.
                FileOrDirectory tempFolderData = CreateTopicForDirectory(dirToScan, parentDirInfoObject);

                FileOrDirectory tempTopicData = null;

                Stack<FileOrDirectory> folderStack = new Stack<FileOrDirectory>();
                FileOrDirectory initialFolderData = tempFolderData;

                int totalsteps = 0;
                bool isLargeDir = false;
                // Same 20,000-entry pre-count and message rule as the other overload.
                totalsteps = AddProgressStepsForDirsAndFiles(initialFolderData.FullPath, 0, progress, out isLargeDir);

                if(totalsteps > 20000)
                {
                    progress.UpdateMessage = GetNewScanUpdateMessage(20000, isLargeDir, dirToScan);
                }
                else
                {
                    progress.UpdateMessage = GetNewScanUpdateMessage(totalsteps, false, dirToScan);
                }

                folderStack.Push(initialFolderData);

                // Same depth-first stack walk as the other overload, except that folder-level
                // pauses are honoured but there is no per-file pause.
                while (GlobalsAkin.TerminateAllProcessing == false && folderStack.Count > 0 && cancelToken.IsCancellationRequested == false)
                {
                    if(cancelToken.IsCancellationRequested)
                    {
                        break;
                    }

                    if(ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.PauseWriterProcess)
                    {
                        WaitForProcessingToContinue();
                    }

                    FileOrDirectory currFolderData = folderStack.Pop();

                    try
                    {
                        string[] files = new string[0];
                        try
                        {
                            files = Directory.GetFiles(currFolderData.FullPath, "*.*").Select(f => f.Replace('/', '\\')).ToArray();
                        }
                        catch (IOException)
                        {
                            ScanManager.Instance.AddBasicScanJobForFileDirectory(currFolderData.FullPath);
                        }

                        if (files.Length > 0)
                        {
                            
                            foreach (string fFile in files)
                            {
                                cancelToken.ThrowIfCancellationRequested();
                                // Passes true for repairOrphanedFiles, so FilesAlreadyAddedHashSet
                                // never causes a file to be skipped in this walk.
                                CreateItemForFile(fFile, currFolderData.InfoObject, true);
                                progress.AddStepsComplete();
                                remainingCount++;
                                if (progress.StepsCompleted >= 20000)
                                {
                                    progress.UpdateMessage = GetNewScanUpdateMessage(remainingCount, isLargeDir, dirToScan);
                                    progress.Reset();
                                    progress.AddSteps(20000);
                                }
                            }
                        }

                        string[] subDirs = new string[0];
                        try
                        {
                            subDirs = Directory.GetDirectories(currFolderData.FullPath).Select(d => d.Replace('/', '\\')).ToArray();
                        }
                        catch(IOException)
                        {
                            ScanManager.Instance.AddBasicScanJobForFileDirectory(currFolderData.FullPath);
                        }
                        
                        if (subDirs.Length > 0)
                        {
                            foreach (string dir in subDirs)
                            {
                                cancelToken.ThrowIfCancellationRequested();
                                string subDirName = System.IO.Path.GetFileName(dir);
                                if (IsIgnoreDirectory(dir, subDirName) == false)
                                {
                                    // Each accepted subfolder gets a topic under the current
                                    // folder's topic and is pushed only when getSubDirectories is
                                    // true.
                                    tempTopicData = CreateTopicForDirectory(dir, currFolderData.InfoObject);

                                    if (getSubDirectories == true && tempTopicData != null)
                                    {
                                        folderStack.Push(tempTopicData);
                                    }
                                }
                                else
                                {
                                    progress.AddStepsComplete();
                                    remainingCount++;
                                    if (progress.StepsCompleted >= 20000)
                                    {
                                        progress.UpdateMessage = GetNewScanUpdateMessage(remainingCount, isLargeDir, dirToScan);
                                        progress.Reset();
                                        progress.AddSteps(20000);
                                    }
                                }
                            }
                        }

                        progress.AddStepsComplete();
                        remainingCount++;
                        if (progress.StepsCompleted >= 20000)
                        {
                            progress.UpdateMessage = GetNewScanUpdateMessage(remainingCount, isLargeDir, dirToScan);
                            progress.Reset();
                            progress.AddSteps(20000);
                        }
                    }
                    catch (UnauthorizedAccessException)
                    {
                    }
                    catch (OperationCanceledException)
                    {
                        //normal flow exits the loop when we either stop the process or cancel it because of disk activity elsewhere.
                    }
                    catch (Exception ex)
                    {
                        FileOperationsCommon.TraceException(ex, "Trapped in FileOperations.GetTopicsAndItemsForDirectory", "Error scanning files", true, GlobalsAkin.ProductVersion);
                    }

                    // Flushes the trace after every folder, so traced errors reach their listeners
                    // during long walks.
                    Trace.Flush();
                }

                progress.Reset();
                progress.AddSteps(remainingCount);
                progress.AddStepsComplete(remainingCount);

                // A cancelled walk returns false; a finished walk returns true.
                if (cancelToken.IsCancellationRequested)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }

            return false;
        }

        public static int AddProgressStepsForDirsAndFiles(string initialDirPath, int dirIndexPos, ProgressOfProcess progress, out bool isLargeDirectory)
        {
            // Counts subfolders and the files directly inside them, recursively, adding one
            // progress step per entry. It stops once the running total passes 20,000 and reports
            // that through isLargeDirectory. Files directly in initialDirPath are not counted,
            // only those below it.
            int limit = 20000;
            string subDirPath = String.Empty;
            int itemCounter = 0;
            isLargeDirectory = false;

            string[] subDirs = new string[0];
            try
            {
                // If the top-level listing is denied, subDirs stays empty and the method returns
                // 0. Any other listing error is traced and also returns 0.
                subDirs = Directory.GetDirectories(initialDirPath);
            }
            catch (UnauthorizedAccessException)
            {
                //ok to let this one slide since we don't need all of these detailed counts to display approximate progress.
            }
            catch (Exception ex)
            {
                FileOperationsCommon.TraceException(ex, MethodBase.GetCurrentMethod().Name, "Directory Path: " + initialDirPath, true, GlobalsAkin.ProductVersion);
                return 0;
            }

            IEnumerable<string> files = null;

            try
            {
                // dirIndexPos lets a retry start at a later sibling; it is updated on every
                // iteration so the catch blocks know where the failure happened.
                for (int i = dirIndexPos; i < subDirs.Length; i++)
                {
                    subDirPath = subDirs[i];
                    files = null;

                    progress.AddSteps(1);
                    itemCounter++;
                    dirIndexPos = i;

                    try
                    {
                        files = from file in Directory.EnumerateFiles(subDirPath, "*.*", SearchOption.TopDirectoryOnly)
                                select file;
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        //deeper in the tree, one folder might deny permission so we still need to back-up to the level above, or the number of counts
                        //will be far too low to give user any accurate warning about how many files they are actually scanning.
                        throw ex;
                    }
                    catch (Exception ex)
                    {
                        // A non-access error on one subfolder's file listing is traced and leaves
                        // files null. That subfolder counts as one entry and is not descended
                        // into.
                        FileOperationsCommon.TraceException(ex, MethodBase.GetCurrentMethod().Name, "Directory Path: " + subDirPath, true, GlobalsAkin.ProductVersion);
                    }

                    if (files != null)
                    {
                        // Count() forces the lazy enumeration; an access error raised during
                        // enumeration reaches the outer catch blocks.
                        int tempCount = files.Count();
                        progress.AddSteps(tempCount);
                        itemCounter += tempCount;
                    }

                    if (itemCounter > limit)
                    {
                        isLargeDirectory = true;
                        return itemCounter;
                    }
                    else
                    {
                        if (files != null)
                        {
                            // Recursion adds the whole subtree's count; when isLargeDirectory
                            // comes back true, the check below returns at once.
                            itemCounter += AddProgressStepsForDirsAndFiles(subDirPath, 0, progress, out isLargeDirectory);
                        }
                    }

                    if (itemCounter > limit || isLargeDirectory == true)
                    {
                        isLargeDirectory = true;
                        return itemCounter;
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
                //not a normal flow, but some installations of operating system han folders that deny certain permissions that cause this error to be thrown.
                if (dirIndexPos + 1 < subDirs.Length)
                {
                    // Resumes counting at the next sibling. Example: subfolders A (100 files), B
                    // (denied), C (50 files), with no deeper folders. A gives 1 + 100, B adds 1
                    // before it throws, and the retry from C adds 1 + 50, for 153 in total.
                    itemCounter += AddProgressStepsForDirsAndFiles(initialDirPath, ++dirIndexPos, progress, out isLargeDirectory);

                    if (itemCounter > limit || isLargeDirectory == true)
                    {
                        isLargeDirectory = true;
                        return itemCounter;
                    }
                }
                else
                {
                    return itemCounter;
                }
            }
            catch (DirectoryNotFoundException)
            {
                //not a normal flow, but some installations of operating system han folders that deny certain permissions that cause this error to be thrown.
                if (dirIndexPos + 1 < subDirs.Length)
                {
                    // Same resume-at-next-sibling rule when a subfolder disappears during the
                    // count.
                    itemCounter += AddProgressStepsForDirsAndFiles(initialDirPath, ++dirIndexPos, progress, out isLargeDirectory);

                    if (itemCounter > limit || isLargeDirectory == true)
                    {
                        isLargeDirectory = true;
                        return itemCounter;
                    }
                }
                else
                {
                    return itemCounter;
                }
            }
            catch (PathTooLongException)
            {
                //not a normal flow, but some installations of operating system han folders that deny certain permissions that cause this error to be thrown.
                if (dirIndexPos + 1 < subDirs.Length)
                {
                    // Same resume-at-next-sibling rule for a path that is too long.
                    itemCounter += AddProgressStepsForDirsAndFiles(initialDirPath, ++dirIndexPos, progress, out isLargeDirectory);

                    if (itemCounter > limit || isLargeDirectory == true)
                    {
                        isLargeDirectory = true;
                        return itemCounter;
                    }
                }
                else
                {
                    return itemCounter;
                }
            }

            if (itemCounter > limit)
            {
                isLargeDirectory = true;
            }

            return itemCounter;
        }

        public static int GetItemsCountForDirectory(string dirPath, int dirIndexPos)
        {
            // Same counting as AddProgressStepsForDirsAndFiles, without a limit and without
            // touching progress: each subfolder counts one plus its direct files, recursively, and
            // files directly in dirPath are excluded.
            string subDirPath = String.Empty;
            int count = 0;
            int fileCount = 0;
            string[] subDirs = new string[0];

            try
            {
                subDirs = Directory.GetDirectories(dirPath);
                for (int i = dirIndexPos; i < subDirs.Length; i++)
                {
                    subDirPath = subDirs[i];
                    count++;
                    dirIndexPos = i;
                    var files = from file in Directory.EnumerateFiles(subDirPath, "*.*", SearchOption.TopDirectoryOnly)
                                select file;
                    fileCount = files.Count();
                    count += fileCount;
                    count += GetItemsCountForDirectory(subDirPath, 0);
                }
            }
            catch (UnauthorizedAccessException)
            {
                // On an access error, counting resumes at the next sibling. If the top-level
                // listing itself is denied, 0 is returned. Other exceptions propagate to the
                // caller.
                if (dirIndexPos + 1 < subDirs.Length)
                {
                    count += GetItemsCountForDirectory(dirPath, dirIndexPos + 1);
                }
            }

            return count;
        }

        #endregion

        #region PrivateAndFriendMethods

        static void fileDirWatcher_Created(object sender, FileSystemEventArgs e)
        {
            // Creations are queued even while IgnoreFileChanges is raised, unlike renames and
            // deletions.
            AddCreatedFileOrDirectoryToQueue(e.FullPath.Replace('/', '\\'));
        }

        /// <summary>
        /// Raised by ChangeFileName around its own File.Move. While it is true, rename and delete
        /// events are dropped before they reach the queues.
        /// </summary>
        public static bool IgnoreFileChanges = false;

        private static void AddCreatedFileOrDirectoryToQueue(string path)
        {
            lock (FileOpQueuesTimer)
            {
                FileOpQueuesTimer.Stop();
            }

            // Unlike the update queue, the path is queued as-is, without being reduced to its
            // folder.
            if (path.Contains(dataDirectoryPath) == false && path.Contains(configDirectoryPath) == false && IsIgnoreFileType(path) == false)
            {
                lock (new object())
                {
                    FileDirsBeingEnqueued = true;
                }

                FileProcessQueueSet fs = GetNextAvailableCreateQueueSet();
                if(fs == null)
                {
                    fs = new FileProcessQueueSet();

                    // The new batch is added under the queue's lock, the same lock the drain holds
                    // while dequeuing.
                    lock (CreateFileDirQueue)
                    {
                        CreateFileDirQueue.Enqueue(fs);
                    }
                }

                lock (CreateFileDirQueue)
                {
                    fs.QueuedFiles.Enqueue(new FileChangeItem(path, null));
                    FileDirsBeingEnqueued = false;
                }
            }

            lock (FileOpQueuesTimer)
            {
                FileOpQueuesTimer.Start();
            }
        }

        private static FileProcessQueueSet GetNextAvailableCreateQueueSet()
        {
            // Returns the first batch the timer has not yet claimed, or null when every batch is
            // claimed or the queue is empty. The enqueue methods then create a new batch.
            FileProcessQueueSet retVal = null;

            foreach (FileProcessQueueSet fs in CreateFileDirQueue)
            {
                if (fs.IsBeingProcessed == false)
                {
                    retVal = fs;
                    break;
                }
            }

            return retVal;
        }

        private static FileProcessQueueSet GetNextAvailableChangeQueueSet()
        {
            // Used for the rename queue, in the same way as the other batch finders.
            FileProcessQueueSet retVal = null;
            
            foreach(FileProcessQueueSet fs in RenamedFileDirQueue)
            {
                if(fs.IsBeingProcessed == false)
                {
                    retVal = fs;
                    break;
                }
            }
            return retVal;
        }

        private static FileProcessQueueSet GetNextAvailableUpdateQueueSet()
        {
            FileProcessQueueSet retVal = null;

            foreach (FileProcessQueueSet fs in UpdatedFileDirQueue)
            {
                if (fs.IsBeingProcessed == false)
                {
                    retVal = fs;
                    break;
                }
            }
            return retVal;
        }

        private static FileProcessQueueSet GetNextAvailableDeleteQueueSet()
        {
            FileProcessQueueSet retVal = null;
            foreach (FileProcessQueueSet fs in DeleteFileDirQueue)
            {
                if (fs.IsBeingProcessed == false)
                {
                    retVal = fs;
                    break;
                }
            }

            return retVal;
        }

        static void fileDirWatcher_Renamed(object sender, RenamedEventArgs e)
        {
            // While ChangeFileName holds IgnoreFileChanges, rename events are dropped entirely and
            // the timer is not touched.
            if (IgnoreFileChanges == false)
            {
                lock (FileOpQueuesTimer)
                {
                    FileOpQueuesTimer.Stop();
                }

                // Only the new path is filtered here. A rename from an ignored name is queued and
                // then dropped later by ProcessQueuedRenamedFileItem, which tests both names.
                string fullPath = e.FullPath.Replace('/', '\\');
                if (fullPath.Contains(dataDirectoryPath) == false && fullPath.Contains(configDirectoryPath) == false && IsIgnoreFileType(e.FullPath) == false)
                {
                    lock (new object())
                    {
                        FileDirsBeingEnqueued = true;
                    }

                    FileProcessQueueSet fs = GetNextAvailableChangeQueueSet();
                    if(fs == null)
                    {
                        fs = new FileProcessQueueSet();

                        lock (RenamedFileDirQueue)
                        {
                            RenamedFileDirQueue.Enqueue(fs);
                        }
                    }

                    try
                    {
                        // Keeps both paths so the drain can carry keywords from the old path to
                        // the new one.
                        fs.QueuedFiles.Enqueue(new FileChangeItem(e.OldFullPath.Replace('/', '\\'), fullPath));
                    }
                    catch
                    {
                    }

                    lock (new object())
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

        static void fileDirWatcher_Deleted(object sender, FileSystemEventArgs e)
        {
            // Deletions made while IgnoreFileChanges is raised are dropped, including the delete
            // events that File.Move can raise.
            if (IgnoreFileChanges == false)
            {
                lock (FileOpQueuesTimer)
                {
                    FileOpQueuesTimer.Stop();
                }

                string fullPath = e.FullPath.Replace('/', '\\');
                if (fullPath.Contains(dataDirectoryPath) == false && fullPath.Contains(configDirectoryPath) == false && IsIgnoreFileType(e.FullPath) == false)
                {
                    lock (new object())
                    {
                        FileDirsBeingEnqueued = true;
                    }

                    FileProcessQueueSet fs = GetNextAvailableDeleteQueueSet();
                    if(fs == null)
                    {
                        fs = new FileProcessQueueSet();

                        lock (DeleteFileDirQueue)
                        {
                            DeleteFileDirQueue.Enqueue(fs);
                        }
                    }

                    fs.QueuedFiles.Enqueue(new FileChangeItem(fullPath, null));

                    lock (new object())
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

        public static string StripUnallowedFilePathCharacters(string filePath)
        {
            // Removes * | / \ ? < > and the double quote, and turns each colon into a period.
            // Example: "A:B?C" becomes "A.BC". A full path loses its separators: X:\a\b becomes
            // "X.ab".
            string removeText = @"*|/\?:<>" + "\"";
            char[] reservedFilePathChars = removeText.ToCharArray();
            StringBuilder tempSb = new StringBuilder(filePath.Length);

            char currentChar;
            foreach (char c in filePath)
            {
                currentChar = c;
                if (reservedFilePathChars.Contains(currentChar) == false)
                {
                    tempSb.Append(currentChar);
                }
                else if(currentChar == ':')
                {
                    tempSb.Append(".");//a replacement for colon which must be preserved to distinguish a path that describes itself 
                    //with a granular level of detail.
                }
            }

            return tempSb.ToString();
        }

        public static bool IsIgnoreFileType(string fileName)
        {
            // All tests are case-insensitive, and fileName must be non-null. Example:
            // "~$Report.docx" and "notes.TMP" are ignored, while ".tmp" alone is not, since the
            // suffix test needs more than four characters.
            string fileNameUppercase = fileName.ToUpperInvariant();

            if(fileNameUppercase == "DESKTOP.INI" || fileNameUppercase == "THUMBS.DB")
            {
                return true;
            }

            if (fileName.Length > 4)
            {
                string testExtension = fileName.Substring(fileName.Length - 4, 4).ToUpperInvariant();
                if (testExtension == ".TMP" || testExtension == ".AKN")
                {
                    return true;
                }
            }

            if (fileName.Length > 2)
            {
                string twoChars = fileName.Substring(0, 2).ToUpperInvariant();
                if (twoChars == "~$")
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Creates a FileDirectory object instance for the selected directory.
        /// </summary>
        public static FileOrDirectory CreateTopicForDirectory(string dirFullPath, InfoObjectRalvotro parentInfoObject)
        {
            // Builds and stores a topic for one folder and returns a FileOrDirectory that carries
            // it in InfoObject, for use as a parent. The return is null when the gate described in
            // GetTopicsAndItemsForDirectory applies.
            FileOrDirectory fileFolderData = null;

            if (String.IsNullOrEmpty(StatCode_K) == false)
            {
                string zf = GlobalsAkin.InvertString_K(StatCode_K);
                if (String.Compare(zf, "NOG" + FileOperations.ClassId, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return fileFolderData;
                }
            }

            // The name is the folder's last path element, passed through
            // NormalizeToTitleCaseLongString; it becomes both the topic's value and the last part
            // of its context path.
            string dirName = StringNormalization.NormalizeToTitleCaseLongString(StringParsing.ParseLastElementNameFromFileOrContextPath(dirFullPath));

            string contextPath = dirName;
            bool isRootTopic = true;
            bool hasInversions = false;

            // A child's context path is the parent's ContextPath plus "\" plus the name. Example:
            // parent "Projects" and folder X:\Work\Plans give "Projects\Plans". A root topic uses
            // the name alone.
            if (parentInfoObject != null)
            {
                contextPath = parentInfoObject.ContextPath + @"\" + dirName;
                isRootTopic = false;
                hasInversions = true;
            }

            try
            {
                // Size and dates are read from disk. GetDirSizeInfo walks the whole subtree, so
                // creating each topic costs a full recursive size pass over that folder.
                fileFolderData = new FileOrDirectory(dirName, dirFullPath, GetDirSizeInfo(dirFullPath), true, GetDirModifiedDate(dirFullPath), GetDirCreatedDate(dirFullPath));

                InfoObjectRalvotro file = new InfoObjectRalvotro(0, dirName, null, null, contextPath, InfoObjectTypes.TopicObject);
                file.IsScannedDir = true;
                file.IsFromScan = true;

                file.TopicDirectoryPaths.Add(dirFullPath);
                file.CreateDateTime = fileFolderData.DateCreated;
                file.ModifiedDateTime = fileFolderData.DateModified;
                if (parentInfoObject != null)
                {
                    // The relation to the parent reuses the parent's ContextRelationId and is
                    // marked as the first relation.
                    RelationMemberOfTopic relToParent = new RelationMemberOfTopic(0, RelationTypes.MemberOf, file, parentInfoObject, contextPath, false, true, parentInfoObject.ContextRelationId);
                    relToParent.IsFirstRelation = true;
                    file.Relations.Add(relToParent);
                }
                else
                {
                    // A root topic gets a relation to itself, using its own value as the context
                    // and 0 as the relation id.
                    RelationMemberOfTopic relToParent = new RelationMemberOfTopic(0, RelationTypes.MemberOf, file, file, file.CurrentValue, false, true, 0);
                    relToParent.IsFirstRelation = true;
                    file.Relations.Add(relToParent);
                }

                file.IsRootTopic = isRootTopic;
                file.HasInversions = hasInversions;

                // Waits for any database save to finish before adding, as every database write in
                // this class does.
                if(DataManager.Instance.SavingDatabase == true)
                {
                    DataManager.Instance.WaitForDatabaseSaveToComplete();
                }

                DataManager.Instance.AddInfoObject(file);
                fileFolderData.InfoObject = file;
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (Exception ex)
            {
                // On any other error, the caller gets an error-marked FileOrDirectory with the
                // message and no InfoObject. The scan walks still push it, so its contents are
                // created without a parent topic.
                fileFolderData = new FileOrDirectory(dirName, dirFullPath, 0, true, DateTime.Now, DateTime.Now);
                fileFolderData.ErrorEncountered = true;
                fileFolderData.Message = ex.Message;
            }

            return fileFolderData;
        }

        public static string GetTagsFromFile(string filePath)
        {
            string[] tags = new string[1];
            try
            {
                // GetFileTags catches its own errors, so this outer catch only keeps the default
                // one-element array.
                tags = GetFileTags(filePath);
            }
            catch(Exception)
            {
            }

            StringBuilder tagStringBuilder = new StringBuilder(25);
            bool first = true;

            bool normalizeCase = true;

            if (tags.Length > 0)
            {
                // A single keyword of 20 or more characters that contains spaces is treated as a
                // space-separated list and kept in its original case. Example: "travel beach
                // summer trip" becomes "travel, beach, summer, trip".
                if (tags.Length == 1 && String.IsNullOrEmpty(tags[0]) == false && tags[0].Length >= 20)
                {
                    string[] tagParts = tags[0].Split(' ');
                    if(tagParts.Length > 1)
                    {
                        normalizeCase = false;
                        foreach (string s in tagParts)
                        {
                            if (String.IsNullOrEmpty(s) == false)
                            {
                                if (first == false)
                                {
                                    tagStringBuilder.Append(", ");
                                }

                                tagStringBuilder.Append(s);
                                first = false;
                            }
                        }
                    }
                }

                // Otherwise every non-empty keyword goes through NormalizeToTitleCaseLongString,
                // joined with ", ". Empty and null entries are skipped, so a missing property
                // yields an empty string.
                if (normalizeCase == true)
                {
                    for (int i = 0; i < tags.Length; i++)
                    {
                        if (String.IsNullOrEmpty(tags[i]) == false)
                        {
                            if (first == false)
                            {
                                tagStringBuilder.Append(", ");
                            }


                            tagStringBuilder.Append(StringNormalization.NormalizeToTitleCaseLongString(tags[i]));
                            first = false;
                        }
                    }
                }
            }

            return tagStringBuilder.ToString();
        }

        public static AddInfoObjectResult CreateItemForFile(string filePath, InfoObjectRalvotro parentInfoObject, bool repairOrphanedFiles)
        {
            // Returns null for every skip: the gate, a path already added, an ignored name, a
            // missing file, and swallowed errors. Otherwise it returns whatever AddInfoObject
            // returns.
            AddInfoObjectResult infoObjectResult = null;

            if (String.IsNullOrEmpty(StatCode_K) == false)
            {
                string zf = GlobalsAkin.InvertString_K(StatCode_K);
                if (String.Compare(zf, "NOG" + FileOperations.ClassId, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return infoObjectResult;
                }
            }

            try
            {
                string fileName = StringParsing.ParseLastElementNameFromFileOrContextPath(filePath);
                fileName = StringNormalization.NormalizeToTitleCaseLongString(fileName);
                // Outside scans the shared set is null, so every file is considered. During a
                // scan, an already-added path is skipped unless repairOrphanedFiles is true.
                if (FilesAlreadyAddedHashSet == null || FilesAlreadyAddedHashSet.Contains(new AkinString(filePath)) == false || repairOrphanedFiles == true)
                {
                    if (IsIgnoreFileType(fileName))
                    {
                        return infoObjectResult;
                    }

                    string contextPath = fileName;

                    if (parentInfoObject != null)
                    {
                        contextPath = parentInfoObject.ContextPath + @"\" + fileName;
                    }
                    FileInfo fileInfo = null;
                    fileInfo = FileOperationsCommon.GetPathExistsInfo(filePath, true) as FileInfo;

                    // Missing files are skipped quietly and no database object is created.
                    if (fileInfo == null || fileInfo.Exists == false)
                    {
                        return infoObjectResult;
                    }

                    Item tempItem = new Item(0, fileName, null, null, InfoObjectTypes.ItemObject);
                    tempItem.FilePath = filePath;
                    tempItem.IsScannedFile = true;
                    tempItem.IsFromScan = true;

                    // The parsed extension is compared with the upper-case literals "URL" and
                    // "MP3" below.
                    tempItem.FileExtension = StringParsing.ParseFileExtensionFromItemName(fileName, false, false);

                    if (tempItem.FileExtension == "URL")
                    {
                        // For a .url shortcut file, the web address is read from the file's
                        // contents into WebUrl.
                        tempItem.WebUrl = FileOperationsCommon.TryGetUrlFromUrlFileContents(tempItem.FilePath);
                    }

                    if (fileInfo != null)
                    {
                        tempItem.CreateDateTime = fileInfo.CreationTime;
                        tempItem.ModifiedDateTime = fileInfo.LastWriteTime;
                    }

                    string tags = String.Empty;
                    // MP3 files use their ID3v1 trailer; every other file uses the shell Keywords
                    // property. Both end up as one comma-separated string.
                    if (tempItem.FileExtension == "MP3")
                    {
                        tags = GetID3TagsAsKeyWordsForMusicFile(filePath);
                    }
                    else
                    {
                        tags = GetTagsFromFile(filePath);
                    }

                    if (String.IsNullOrEmpty(tags) == false)
                    {
                        tempItem.KeyWords = tags;
                        if(AlertKeywordsChangedCallback != null)
                        {
                            AlertKeywordsChangedCallback();
                        }
                    }

                    if (parentInfoObject != null)
                    {
                        // The file's context path hangs under its folder topic, and the relation
                        // takes the parent's ContextRelationId.
                        RelationMemberOfTopic relToParent = new RelationMemberOfTopic(0, RelationTypes.MemberOf, tempItem, parentInfoObject, contextPath, false, false, parentInfoObject.ContextRelationId);
                        relToParent.IsFirstRelation = true;
                        tempItem.Relations.Add(relToParent);
                    }
                    else
                    {
                        // With no parent, the item gets a relation to itself, using its own value
                        // as the context and 0 as the relation id.
                        RelationMemberOfTopic relToParent = new RelationMemberOfTopic(0, RelationTypes.MemberOf, tempItem, tempItem, tempItem.CurrentValue, false, false, 0);
                        relToParent.IsFirstRelation = true;
                        tempItem.Relations.Add(relToParent);
                    }

                    if(DataManager.Instance.SavingDatabase == true)
                    {
                        DataManager.Instance.WaitForDatabaseSaveToComplete();
                    }

                    infoObjectResult = DataManager.Instance.AddInfoObject(tempItem);
                }
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch(OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                FileOperationsCommon.TraceException(ex, "Trapped in FileOperations.CreateItemForFile", "Error creating item from file", false, GlobalsAkin.ProductVersion);
            }

            return infoObjectResult;
        }

        /// <summary>
        /// Gets tags that have been assigned to described files from the Microsoft-assigned category called Keywords.
        /// </summary>
        /// <param name="filePath">the full file path which has these properties</param>
        /// <returns></returns>
        public static string[] GetFileTags(string filePath)
        {
            // Reads the shell System.Keywords property through the Windows API Code Pack. An unset
            // property yields an empty array; a read failure leaves a one-element array holding
            // null.
            string[] tags = new string[1];
            try
            {
                ShellFile shellFile = ShellFile.FromFilePath(filePath);
                string[] shellTags = (string[])shellFile.Properties.System.Keywords.ValueAsObject;
                tags = shellTags ?? new string[0];
            }
            catch (Exception)
            {
            }

            return tags;
        }

        public static string GetID3TagsAsKeyWordsForMusicFile(string filePath)
        {
            // Joins title, artist, album, year and genre from the ID3v1 trailer into a
            // comma-separated keyword string. Each field is a fixed-width byte array decoded with
            // the system default code page.
            var tag = GetID3TagForMusicFile(filePath);
            StringBuilder keyWords = new StringBuilder(30);
            // Returns an empty string when the file is shorter than 128 bytes or when the trailer
            // does not start with the three ASCII letters TAG.
            if(tag != null && Encoding.Default.GetString(tag.TAGID) == "TAG")
            {
                string title = Encoding.Default.GetString(tag.Title);
                string artist = Encoding.Default.GetString(tag.Artist);
                string album = Encoding.Default.GetString(tag.Album);
                string year = Encoding.Default.GetString(tag.Year);
                string genre = Encoding.Default.GetString(tag.Genre);
                bool first = true;

                if(String.IsNullOrEmpty(title) == false)
                {
                    // Each field is cut before its first "(" when that sits past index 1. Example:
                    // "Song Name (Live)" becomes "Song Name", and the result is title-cased.
                    int index = title.IndexOf("(");
                    
                    if(index > 1)
                    {
                        title = title.Substring(0, index).Trim();
                    }

                    keyWords.Append(StringNormalization.NormalizeToTitleCaseLongString(title));
                    first = false;
                }

                if(String.IsNullOrEmpty(artist) == false)
                {
                    int index = artist.IndexOf("(");

                    if (index > 1)
                    {
                        artist = artist.Substring(0, index).Trim();
                    }
                    if(first == false)
                    {
                        keyWords.Append(", ");
                    }

                    keyWords.Append(StringNormalization.NormalizeToTitleCaseLongString(artist));
                    first = false;
                }

                if(String.IsNullOrEmpty(album) == false)
                {
                    int index = album.IndexOf("(");

                    if (index > 1)
                    {
                        album = album.Substring(0, index).Trim();
                    }

                    if (first == false)
                    {
                        keyWords.Append(", ");
                    }

                    keyWords.Append(StringNormalization.NormalizeToTitleCaseLongString(album));
                    first = false;
                }

                if(String.IsNullOrEmpty(year) == false)
                {
                    int index = year.IndexOf("(");
                    if (index > 1)
                    {
                        year = year.Substring(0, index).Trim();
                    }

                    if (first == false)
                    {
                        keyWords.Append(", ");
                    }

                    keyWords.Append(StringNormalization.NormalizeToTitleCaseLongString(year));
                    first = false;
                }

                if (String.IsNullOrEmpty(genre) == false)
                {
                    int index = genre.IndexOf("(");
                    if (index > 1)
                    {
                        genre = genre.Substring(0, index).Trim();
                    }

                    if (first == false)
                    {
                        keyWords.Append(", ");
                    }

                    keyWords.Append(StringNormalization.NormalizeToTitleCaseLongString(genre));
                    first = false;
                }
            }

            string str = keyWords.ToString();
            // Strips NUL, backspace and form-feed characters plus single and double quotes, trims,
            // and then drops one trailing comma.
            str = str.Replace("\0", "").Replace("\b", "").Replace("\f", "").Replace("'", "").Replace("\"", "").Trim();
            if (str.Length > 0)
            {
                if (str.Substring(str.Length - 1, 1) == ",")
                {
                    str = str.Substring(0, str.Length - 1);
                }
            }

            return str;
        }

        public static ID3Tag GetID3TagForMusicFile(string filePath)
        {
            // Reads the last 128 bytes, the ID3v1 trailer, field by field and in order into the
            // byte arrays of a new ID3Tag; the array lengths set where each field starts. Files
            // under 128 bytes return null. Errors from File.OpenRead, such as a missing or locked
            // file, propagate to the caller.
            ID3Tag tag = null;
            using (FileStream f = File.OpenRead(filePath))
            {
                if (f.Length >= 128)
                {
                    tag = new ID3Tag();
                    f.Seek(-128, SeekOrigin.End);
                    f.Read(tag.TAGID, 0, tag.TAGID.Length);
                    f.Read(tag.Title, 0, tag.Title.Length);
                    f.Read(tag.Artist, 0, tag.Artist.Length);
                    f.Read(tag.Album, 0, tag.Album.Length);
                    f.Read(tag.Year, 0, tag.Year.Length);
                    f.Read(tag.Comment, 0, tag.Comment.Length);
                    f.Read(tag.Genre, 0, tag.Genre.Length);
                }
            }

            return tag;
        }

        public static string ReadAllTextFromFile(string filePath)
        {
            // Returns the whole file as text, or an empty string when it does not exist.
            // StreamReader detects a byte-order mark and otherwise reads UTF-8.
            string text = String.Empty;
            if (File.Exists(filePath))
            {
                FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                StreamReader sr = new StreamReader(fileStream);
                text = sr.ReadToEnd();
                sr.Close();
                fileStream.Close();
            }
            return text;
        }

        public static void OverwriteTextFile(string filePath, string text)
        {
            // FileMode.Create truncates an existing file or creates a new one. StreamWriter writes
            // UTF-8 without a byte-order mark.
            FileStream fileStream = new FileStream(filePath, FileMode.Create);

            StreamWriter sw = new StreamWriter(fileStream);
            sw.Write(text);
            sw.Close();
            fileStream.Close();
        }

        public static ICollection<string> ReadAllLinesFromFile(string filePath)
        {
            // A missing file yields an empty list. If TerminateAllProcessing becomes true, reading
            // stops and the lines read so far are returned.
            List<string> textLines = new List<string>(100);
            if (File.Exists(filePath))
            {
                FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                StreamReader sr = new StreamReader(fileStream);
                while (GlobalsAkin.TerminateAllProcessing == false && !sr.EndOfStream)
                {
                    textLines.Add(sr.ReadLine());
                }
                sr.Close();
                fileStream.Close();
            }

            return textLines;
        }

        public static void OverwriteTextLinesToFile(string filePath, ICollection<string> textLines)
        {
            // Each entry is followed by Environment.NewLine, and the file is truncated first, so
            // it can be read back with ReadAllLinesFromFile.
            FileStream fileStream = new FileStream(filePath, FileMode.Create);

            StreamWriter sw = new StreamWriter(fileStream);
            foreach (string s in textLines)
            {
                sw.WriteLine(s);
            }
            sw.Close();
            fileStream.Close();
        }

        public static ICollection<KeyValuePair<string, string>> GetKeyValuePairsFromFile(string filePath)
        {
            // Parses key=value lines by splitting on every "=". Only lines with exactly one "="
            // become pairs: "a=b" works, while "a=b=c" and blank lines are traced as structure
            // errors and skipped. Nothing is trimmed, so "a = b" yields key "a " and value " b".
            List<KeyValuePair<string, string>> keyValuePairs = new List<KeyValuePair<string, string>>(3);
            if (String.IsNullOrEmpty(filePath))
            {
                throw new ArgumentNullException("filePath");
            }

            string readText = String.Empty;
            char eq = '=';
            char[] splitBy = new char[] { eq };

            FileStream fileStream = new FileStream(filePath, FileMode.Open);
            StreamReader sr = new StreamReader(fileStream);
            while (GlobalsAkin.TerminateAllProcessing == false && !sr.EndOfStream)
            {
                readText = sr.ReadLine();
                string[] keyValuePairSplit = readText.Split(splitBy);
                if (keyValuePairSplit.Length == 2)
                {
                    KeyValuePair<string, string> pair = new KeyValuePair<string, string>(keyValuePairSplit[0], keyValuePairSplit[1]);
                    keyValuePairs.Add(pair);
                }
                else
                {
                    FileOperationsCommon.TraceException(new Exception("Key value pair file has incorrect structure! Exit the application, repair the file, and start again. [Hint - There should not be any blank lines in the file.]" + filePath), "FileOperations.GetKeyValuePairsFromFile", null, false, GlobalsAkin.ProductVersion);
                }
            }
            sr.Close();
            fileStream.Close();

            return keyValuePairs;
        }

        public static void OverwriteKeyValuePairsToFile(string filePath, ICollection<KeyValuePair<string, string>> keyValuePairs)
        {
            // Writes one key=value line per pair. A key or value that contains "=" will not read
            // back as a pair through GetKeyValuePairsFromFile.
            FileStream fileStream = new FileStream(filePath, FileMode.Create);

            StreamWriter sw = new StreamWriter(fileStream);
            foreach (KeyValuePair<string, string> pair in keyValuePairs)
            {
                sw.WriteLine(pair.Key + "=" + pair.Value);
            }
            sw.Close();
            fileStream.Close();
        }

        public static void AddAccountPermissionsToDirectoryWhereNameLike(string dirPathToAddPermissions, string permissionNameLikeString)
        {
            // Queries WMI Win32_Account for every account whose Name contains the fragment
            // (case-insensitive). Each match is granted Full Control on the folder under the
            // current user's domain prefix, and the updated access list is written back once at
            // the end. The three-argument rule constructor sets no inheritance flags.
            DirectoryInfo dInfo = new DirectoryInfo(dirPathToAddPermissions);
            DirectorySecurity dSecurity = dInfo.GetAccessControl();

            SelectQuery selectQuery = new SelectQuery("Win32_Account");

            // Execute the query
            ManagementObjectSearcher dSearcher = new ManagementObjectSearcher(selectQuery);

            foreach (ManagementObject account in dSearcher.Get())
            {
                string accountName = account["Name"].ToString();

                if (accountName.ToUpperInvariant().Contains(permissionNameLikeString.ToUpperInvariant()))
                {
                    string assignedName = Environment.UserDomainName + @"\" + accountName;
                    dSecurity.AddAccessRule(new FileSystemAccessRule(assignedName, FileSystemRights.FullControl, AccessControlType.Allow));
                }
            }

            dInfo.SetAccessControl(dSecurity);
        }

        public static DirectoryValidationResult ValidateSelectedDirectory(string dirPath, bool validateMonitoringAlready, bool validateFrequentlyChangingDir)
        {
            // Checks run in a fixed order, and the first blocking check returns with IsValid false
            // and one message. The drive-root and network-drive checks only add an advisory
            // message and still end with IsValid true. Example: "D:\" on a non-system drive is
            // valid with the drive-root advisory.
            DirectoryValidationResult validationResult = new DirectoryValidationResult();

            if (String.IsNullOrEmpty(dirPath))
            {
                validationResult.ValidationMessages.Add("The directory path was empty!");
                return validationResult;
            }
            else if (Directory.Exists(dirPath) == false)
            {
                validationResult.ValidationMessages.Add("The directory does not appear to exist. It may have been moved or deleted.");
                return validationResult;
            }
            else if (IsWithinWindowsSystemDirectory(dirPath))
            {
                validationResult.ValidationMessages.Add("You cannot select the Windows System directory. Please select another directory.");
                return validationResult;
            }
            else if (IsRootOfSystem(dirPath))
            {
                validationResult.ValidationMessages.Add("You cannot select the root of the drive where the Windows System is located. This would result in too many changes. Please select another directory.");
                return validationResult;
            }
            else if(dirPath.Length > 1 && dirPath.Substring(dirPath.Length - 2, 2) == @":\")
            {
                validationResult.ValidationMessages.Add("Scanning the root of a drive can result in a very large number of files being scanned, and much more wait time. We recommend you choose only sub-directories to index on a very large drive. Although it is allowed, if the number of files on the drive is very large, performance will be based on your systems memory specifications. Support for user issues related to performance is only provided where 300,000 items or less have been scanned.");
            }

            // validateMonitoringAlready turns on both the already-watched check and the
            // watched-child check; validateFrequentlyChangingDir turns on the system-temp and
            // user-profile check.
            if (validateMonitoringAlready && IsAlreadyBeingMonitored(dirPath))
            {
                validationResult.ValidationMessages.Add("This directory is already being monitored.");
                return validationResult;
            }
            else if (validateMonitoringAlready && ChildDirIsAlreadyBeingMonitored(dirPath))
            {
                validationResult.ValidationMessages.Add("A sub-directory within this directory is already being monitored. You will have to turn off the monitoring for the sub-directory first.");
                return validationResult;
            }
            else if (IsAllowedRootDrive(dirPath) == false)
            {
                validationResult.ValidationMessages.Add("You cannot select the root of the drive containing the Windows system for scanning and monitoring since this drive produces too many large changes. However, you can select various sub-directories of the system drive. Please select a sub-directory or another drive.");
                return validationResult;
            }
            else if(IsWithinAccessDeniedDirectory(dirPath))
            {
                validationResult.ValidationMessages.Add("You cannot select a directory that is denied access. Please select another directory.");
                return validationResult;
            }
            else if(validateFrequentlyChangingDir && IsWithinFrequentlyChangingDirectory(dirPath))
            {
                validationResult.ValidationMessages.Add("You cannot select a directory that is known to change very frequently such as ProgramData, Temp, AppData, or Application Data. Please select another directory.");
                return validationResult;
            }
            else if (IsNetworkDrive(dirPath))
            {
                validationResult.ValidationMessages.Add("You are allowed to scan remote network drives. However, changes to the contents of those drive will not be monitored.");
            }

            validationResult.IsValid = true;

            return validationResult;
        }

        public static bool IsAlreadyBeingMonitored(string dirPath)
        {
            // True when dirPath lies strictly inside a watcher's folder that is raising events: it
            // must contain that watcher's Path followed by a backslash (case-sensitive) and have
            // more backslashes.
            // Example: watcher X:\Docs and candidate X:\Docs\Work give 2 against 1, so true;
            // X:\Docs itself gives 1 against 1, so false.
            if (String.IsNullOrEmpty(dirPath) == false)
            {
                for (int i = 0; i < FileDirWatchers.Length; i++)
                {
                    if (FileDirWatchers[i] != null && String.IsNullOrEmpty(FileDirWatchers[i].Path) == false)
                    {
                        int backSlashCount = 0;
                        int watcherBackSlashCount = 0;
                        backSlashCount = StringFeatures.GetCountOfBackSlashesInPath(dirPath);
                        watcherBackSlashCount = StringFeatures.GetCountOfBackSlashesInPath(FileDirWatchers[i].Path);
                        if (backSlashCount > watcherBackSlashCount && ((dirPath + @"\").Contains(FileDirWatchers[i].Path.TrimEnd('\\') + @"\")) && (FileDirWatchers[i].EnableRaisingEvents))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public static bool ChildDirIsAlreadyBeingMonitored(string dirPath)
        {
            // True when a watcher's folder that is raising events equals dirPath or lies inside
            // it. Appending a backslash to both sides stops X:\Doc from matching X:\Docs. Example:
            // watcher X:\Docs\Work and candidate X:\Docs give true.
            if (String.IsNullOrEmpty(dirPath) == false)
            {
                for (int i = 0; i < FileDirWatchers.Length; i++)
                {
                    if (FileDirWatchers[i] != null && String.IsNullOrEmpty(FileDirWatchers[i].Path) == false)
                    {
                        if ((FileDirWatchers[i].Path + @"\").Contains(dirPath + @"\") && (FileDirWatchers[i].EnableRaisingEvents))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public static bool DirectoryIsRootMonitoredDirectory(string dirPath)
        {
            // Exact, case-sensitive equality with the Path of a watcher that is raising events;
            // disabled watchers do not count.
            if (String.IsNullOrEmpty(dirPath) == false)
            {
                for (int i = 0; i < FileDirWatchers.Length; i++)
                {
                    if (FileDirWatchers[i] != null && String.IsNullOrEmpty(FileDirWatchers[i].Path) == false)
                    {
                        if ((FileDirWatchers[i].Path == dirPath) && (FileDirWatchers[i].EnableRaisingEvents))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public static bool IsRemovableMediaDrive(string dirPath)
        {
            // Compares the path's root, such as "E:\", with each drive name ignoring case and
            // checks that drive's type. DirectoryInfo resolves a relative path against the current
            // directory.
            DirectoryInfo dirInfo = new DirectoryInfo(dirPath);

            foreach (DriveInfo driveInfo in DriveInfo.GetDrives())
            {
                if (String.Compare(dirInfo.Root.FullName, driveInfo.Name, StringComparison.OrdinalIgnoreCase) == 0 && driveInfo.DriveType == DriveType.Removable)
                {
                    return true;
                }
            }
            return false;
        }

        public static bool IsNetworkDrive(string dirPath)
        {
            // Same root-to-drive matching as IsRemovableMediaDrive, checking for DriveType.Network
            // instead.
            DirectoryInfo dirInfo = new DirectoryInfo(dirPath);

            foreach (DriveInfo driveInfo in DriveInfo.GetDrives())
            {
                if (String.Compare(dirInfo.Root.FullName, driveInfo.Name, StringComparison.OrdinalIgnoreCase) == 0 && driveInfo.DriveType == DriveType.Network)
                {
                    return true;
                }
            }
            return false;
        }

        public static bool IsWithinFrequentlyChangingDirectory(string dirPath)
        {
            // Only dirPath is upper-cased, so SystemDrive must be stored in upper case for these
            // tests to match. Anything under ProgramData, Temp or the Users folder qualifies; the
            // later AppData tests fall inside the Users test. Example with SystemDrive "C:":
            // "C:\USERS\ANY\DOCUMENTS" gives true.
            dirPath = dirPath.ToUpperInvariant();
            if (dirPath.Contains(DataManager.Instance.SystemDrive + @"\PROGRAMDATA") || dirPath.Contains(DataManager.Instance.SystemDrive + @"\TEMP") ||
                dirPath.Contains(DataManager.Instance.SystemDrive + @"\USERS") || dirPath.Contains(DataManager.Instance.SystemDrive + @"\USERS\" + Environment.UserName.ToUpperInvariant()) || 
                dirPath.Contains(DataManager.Instance.SystemDrive + @"\USERS\" + Environment.UserName.ToUpperInvariant() + @"\APPDATA") || dirPath.Contains(DataManager.Instance.SystemDrive + @"\USERS\" + Environment.UserName.ToUpperInvariant() + @"\APPLICATION DATA"))
            {
                // Inside those folders, paths under the current user's four named cloud-sync
                // folders are exempt and fall through to false.
                if (dirPath.Contains(DataManager.Instance.SystemDrive + @"\USERS\" + Environment.UserName.ToUpperInvariant() + @"\SKYDRIVE") || dirPath.Contains(DataManager.Instance.SystemDrive + @"\USERS\" + Environment.UserName.ToUpperInvariant() + @"\ONEDRIVE") ||
                    dirPath.Contains(DataManager.Instance.SystemDrive + @"\USERS\" + Environment.UserName.ToUpperInvariant() + @"\DROPBOX") || dirPath.Contains(DataManager.Instance.SystemDrive + @"\USERS\" + Environment.UserName.ToUpperInvariant() + @"\GOOGLE DRIVE"))
                {

                }
                else
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsAllowedRootDrive(string dirPath)
        {
            // False only for exactly SystemDrive plus "\" (for example "C:\"), compared
            // case-sensitively. ValidateSelectedDirectory reaches this only after IsRootOfSystem,
            // which already rejects that case.
            if (dirPath != DataManager.Instance.SystemDrive + @"\")
            {
                return true;
            }

            return false;
        }

        public static bool IsWithinWindowsSystemDirectory(string dirPath)
        {
            // A case-insensitive substring test on SystemDrive plus "\Windows". Example:
            // C:\Windows\System32 gives true.
            string computerDrivePath = DataManager.Instance.SystemDrive + @"\Windows";
            if (dirPath.ToUpperInvariant().Contains(computerDrivePath.ToUpperInvariant()))
            {
                return true;
            }

            return false;
        }

        public static bool IsRootOfSystem(string dirPath)
        {
            // All backslashes are removed before a case-insensitive comparison, so "C:\", "c:" and
            // "C:\\" all equal SystemDrive "C:".
            if (dirPath.ToUpperInvariant().Replace(@"\", String.Empty) == DataManager.Instance.SystemDrive.ToUpperInvariant())
            {
                return true;
            }

            return false;
        }

        public static bool IsWithinAccessDeniedDirectory(string dirPath)
        {
            // Only dirPath is upper-cased, so SystemDrive must be stored in upper case for these
            // substring tests to match.
            if (dirPath.ToUpperInvariant().Contains(DataManager.Instance.SystemDrive + @"\DOCUMENTS AND SETTINGS") || dirPath.ToUpperInvariant().Contains(DataManager.Instance.SystemDrive + @"\SYSTEM VOLUME INFORMATION"))
            {
                return true;
            }

            return false;
        }

        public static long GetFileSizeInfo(string path)
        {
            // Returns -1 when the path is not an existing file, which callers can tell apart from
            // a real 0-byte size.
            FileInfo fileInfo = FileOperationsCommon.GetPathExistsInfo(path, true) as FileInfo;
            if (fileInfo == null || fileInfo.Exists == false)
            {
                return -1;
            }

            return fileInfo.Length;
        }

        public static DateTime GetFileModifiedDate(string path)
        {
            // A missing file yields a fixed early sentinel date instead of throwing; the three
            // date helpers below follow the same rule.
            FileInfo fileInfo = FileOperationsCommon.GetPathExistsInfo(path, true) as FileInfo;
            if (fileInfo == null || fileInfo.Exists == false)
            {
                return new DateTime(1900, 1, 1);
            }

            return fileInfo.LastWriteTime;
        }

        public static DateTime GetFileCreatedDate(string path)
        {
            FileInfo fileInfo = FileOperationsCommon.GetPathExistsInfo(path, true) as FileInfo;
            if (fileInfo == null || fileInfo.Exists == false)
            {
                return new DateTime(1900, 1, 1);
            }

            return fileInfo.CreationTime;
        }

        public static DateTime GetDirModifiedDate(string path)
        {
            DirectoryInfo dirInfo = FileOperationsCommon.GetPathExistsInfo(path, false) as DirectoryInfo;
            if (dirInfo == null || dirInfo.Exists == false)
            {
                return new DateTime(1900, 1, 1);
            }

            return dirInfo.LastWriteTime;
        }

        public static DateTime GetDirCreatedDate(string path)
        {
            DirectoryInfo dirInfo = FileOperationsCommon.GetPathExistsInfo(path, false) as DirectoryInfo;
            if (dirInfo == null || dirInfo.Exists == false)
            {
                return new DateTime(1900, 1, 1);
            }

            return dirInfo.CreationTime;
        }

        public static long GetDirSizeInfo(string path)
        {
            // Returns -1 for a missing folder; otherwise the recursive byte total from GetDirSize.
            bool exists = FileOperationsCommon.GetFileDirPathExists(path, false);
            if (exists == false)
            {
                return -1;
            }

            try
            {
                return GetDirSize(path);
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                // kernel32's FindFirstFile/GetFileAttributesEx behind GetDirSize are missing under
                // Mono; the managed walk gives the same total.
                return new DirectoryInfo(path).EnumerateFiles("*", SearchOption.AllDirectories).Sum(f => f.Length);
            }
        }

        public static long GetDirSize(string dirPath)
        {
            // Adds the sizes of the files in dirPath, then recurses into every subfolder through
            // FileOperationsCommon's long-path helpers, whose Key holds the path. Recursion depth
            // equals folder depth, and a null listing counts as zero.
            long size = 0;

            IEnumerable<KeyValuePair<string, string>> files = FileOperationsCommon.GetDirFilesLongPath(dirPath);

            if (files != null)
            {
                long thisFile;

                foreach (KeyValuePair<string, string> file in files)
                {
                    thisFile = FileOperationsCommon.GetFileSizeLongPath(file.Key);
                    size += thisFile;
                }
            }

            IEnumerable<KeyValuePair<string, string>> subDirs = FileOperationsCommon.GetSubDirsLongPath(dirPath);

            //Add subdirectory sizes.
            if (subDirs != null)
            {
                foreach (KeyValuePair<string, string> subDir in subDirs)
                {
                    size += GetDirSize(subDir.Key);
                }
            }

            return size;
        }

        public static string GetBasicImageMetadataAsString(string filePath)
        {
            // Returns the camera maker and model in upper case, separated by one space. Missing
            // properties become empty strings, so a file with neither yields a single space.
            ShellObject img = ShellObject.FromParsingName(filePath);
            string camMake = GetMetadataValue(img.Properties.GetProperty(Microsoft.WindowsAPICodePack.Shell.PropertySystem.SystemProperties.System.Photo.CameraManufacturer));
            string camModel = GetMetadataValue(img.Properties.GetProperty(Microsoft.WindowsAPICodePack.Shell.PropertySystem.SystemProperties.System.Photo.CameraModel));

            return camMake.ToUpperInvariant() + " " + camModel.ToUpperInvariant();
        }


        static string GetMetadataValue(Microsoft.WindowsAPICodePack.Shell.PropertySystem.IShellProperty value)
        {
            // Both a missing property and a property with no value map to an empty string, so
            // callers never receive null.
            if (value == null || value.ValueAsObject == null)
                return String.Empty;

            return value.ValueAsObject.ToString();
        }
        #endregion

        /// <summary>
        /// Used twice: as the minimum block time in WaitForProcessingToContinue and as the delay
        /// between ResumeProcessing attempts in FileOpQueuesTimer_Elapsed.
        /// </summary>
        public const double MinimumPauseWaitSeconds = 3.0;
    }
}
