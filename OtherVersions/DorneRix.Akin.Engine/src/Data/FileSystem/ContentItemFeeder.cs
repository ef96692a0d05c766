/*
 * Walks a folder tree depth-first, takes plain text from each supported file and adds it to a
 * per-thread batch of the full-text index. When an already indexed file has changed on disk, its
 * text is queued as a content update instead. GetDocumentContentForDirectory drives the walk and
 * calls GetFileContentAndType, which picks an Open XML reader, a filter reader, a shared
 * RichTextBox or a plain text read by extension. All shared state is static: the scan synchronizer
 * must be assigned before a scan because pause checks read it without a null check, and rtfBox
 * must hold a created control before RTF files are read. Each IndexItem carries
 * SetItemHasIndexedContentHandler, which writes the indexed flag back to the matching
 * DataReference.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.Ralvotro.CommonOperationsAndControls;
using DorneRix.Ralvotro.WCFSharedContracts;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.ProcessManagement;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.SearchMatch;
using DorneRix.Ralvotro.Engine.SearchIndexes;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System.Linq;
using DocumentFormat.OpenXml.Presentation;
using DocumentFormat.OpenXml;
using DorneRix.Ralvotro.SearchMatch.FullTextSearch.Indexing;

namespace DorneRix.Ralvotro.Engine.Data.FileSystem
{
    /// <summary>
    /// Apart from the Initialized flag, all members are static, so an instance carries no per-scan
    /// state.
    /// </summary>
    public class ContentItemFeeder
    {
        #region Private Constants and Variables

        /// <summary>
        /// Shortest time, in seconds from entering WaitForProcessingToContinue, that a paused scan
        /// keeps waiting even if the synchronizer switches back to Process sooner.
        /// </summary>
        public const double MinimumPauseWaitSeconds = 3.0;

        private static ContentItemFeeder _instance = null;
        private bool _initialized = false;

        /// <summary>
        /// Used when reading TXT files; the reader is built to detect byte order marks, so a file
        /// with a BOM is decoded by that mark rather than as UTF-8.
        /// </summary>
        public static UTF8Encoding encodeUtf8 = new UTF8Encoding();
        /// <summary>
        /// Shared control that turns RTF into plain text. It is only touched through Invoke, so it
        /// must already be created on its owning UI thread, and RTF reads from every scanning
        /// thread run one at a time on that thread.
        /// </summary>
        public static System.Windows.Forms.RichTextBox rtfBox = null;
        private static readonly object lockObj = new object();
        /// <summary>
        /// CheckForPausedProcess and WaitForProcessingToContinue read this without a null check, so
        /// it must be assigned before any scan starts; each scan also copies it onto the content
        /// index.
        /// </summary>
        public static ProcessSynchronizer ScanProcessSynchronizer = null;
        /// <summary>
        /// Collects replacement text for items whose file changed after they were indexed;
        /// AddContentUpdateItem fills it, and it is a plain List with no locking here.
        /// </summary>
        public static List<IndexItem> ContentItemsToUpdate = new List<IndexItem>(100);

        #endregion Private Constants and Variables

        #region Public Properties

        public bool Initialized { get { return _initialized; } }

        /// <summary>
        /// Creates the instance on first read and returns that same instance afterwards.
        /// </summary>
        public static ContentItemFeeder Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ContentItemFeeder();
                }
                return _instance;
            }
        }

        #endregion Public Properties

        #region Constructor

        public ContentItemFeeder()
        {
        }

        #endregion Constructor

        #region Initialization

        /// <summary>
        /// Initialized becomes true only after LoadPlugins returns.
        /// </summary>
        public void Initialize()
        {
            LoadPlugins();
            _initialized = true;
        }

        private void LoadPlugins()
        {
        }

        public void LoadOfficeDocReaderPlugin()
        {
        }
        public void LoadOtherFileReaderPlugins()
        {
        }
        #endregion Initialization Functions

        #region Public Functions

        /// <summary>
        /// Gets content for all or some files and directories below the dirToScan, skipping file types which the Ignore check found ParseFileExtensionFromItemName.
        /// </summary>
        public static bool GetDocumentContentForDirectory(IndexerFullTextFuzzy fullTextIndex, string dirToScan, int threadIndex, bool getSubDirectories, CancellationToken cancelToken, ProgressOfProcess progress, int MaxNumDocsBatchSize, ref int NumDocsAdded, ref long TotalBytesAdded)
        {
            // Returns true when the whole tree was walked, and false when the root folder does not
            // exist or cancellation stopped the walk. Throws at once if the token is already
            // cancelled. Throws the invalid-directory exception at the end when the index is null,
            // its status is neither Paused nor RestartRequested, or the root is an excluded
            // folder. NumDocsAdded counts only new items put into a batch, not queued updates.
            cancelToken.ThrowIfCancellationRequested();

            // Lets the content index see the same pause and resume signals as this scan.
            SearchIndexManager.ContentIndex.ScanProcessSynchronizer = ScanProcessSynchronizer;

            var dirName = Path.GetFileName(dirToScan);

            if (fullTextIndex != null)
            {
                if (fullTextIndex.IndexStatusType == IndexStatusTypes.Paused || fullTextIndex.IndexStatusType == IndexStatusTypes.RestartRequested)
                {
                    // Refuses the program's own data and config folders, any folder named AkinData
                    // and any folder named after the host product; such a root falls through to
                    // the exception at the end.
                    if (dirToScan != GlobalsAkin.AkinDataDirectoryPath && dirToScan != GlobalsAkin.AkinConfigDirectoryPath && dirName != "AkinData" && dirName != EngineManager.Instance.HostProductName)
                    {
                        // Opens this thread's batch before anything is added; later batches are
                        // opened again by the status check inside the file loop.
                        fullTextIndex.StartBatchAddOnThread(threadIndex, MaxNumDocsBatchSize);
                        FileOrDirectory dirToScan_Rather_Than_File = null;

                        var dirStack = new Stack<FileOrDirectory>();
                        // Only the FullPath of this root entry is read by the walk below.
                        var dir = new FileOrDirectory(StringParsing.ParseLastElementNameFromFileOrContextPath(dirToScan), dirToScan, 0, true, DateTime.Now, DateTime.Now);

                        CheckForPausedProcess();

                        if (Directory.Exists(dir.FullPath))
                        {
                            int itemsProcessed = 0;
                            bool isLargeDir = false;
                            // The returned count becomes the progress total; isLargeDir only
                            // changes the wording of the progress message.
                            int totalStepsForDirToScan = FileOperations.AddProgressStepsForDirsAndFiles(dir.FullPath, 0, progress, out isLargeDir);

                            // Progress is counted in windows of at most 20000 steps. For example,
                            // a tree counted at 45000 items starts with a 20000-step window, the
                            // message says "more than" when isLargeDir is set, and the window is
                            // reset each time 20000 steps complete.
                            if (totalStepsForDirToScan > 20000)
                            {
                                progress.UpdateMessage = GetNewScanUpdateMessage(20000, isLargeDir, dirToScan);

                                progress.Reset();
                                progress.AddSteps(20000);
                            }
                            else
                            {
                                progress.UpdateMessage = GetNewScanUpdateMessage(totalStepsForDirToScan, false, dirToScan);

                                progress.Reset();
                                progress.AddSteps(totalStepsForDirToScan);
                            }

                            // Uses an explicit stack for the depth-first walk, so deep trees do
                            // not grow the call stack. A directory's subfolders are pushed after
                            // its files are handled, and the last one pushed is scanned next.
                            dirStack.Push(dir);
                            CheckForPausedProcess();
                            // Cancellation is checked before each directory. A cancellation thrown
                            // deeper is swallowed by the catch at the end of this body, and this
                            // test then ends the loop, so the pending batch is still flushed
                            // below.
                            while (dirStack.Count > 0 && !cancelToken.IsCancellationRequested)
                            {
                                FileOrDirectory currentDirBeingScanned = dirStack.Pop();
                                CheckForPausedProcess();
                                // Any exception in this block, including the ones thrown on
                                // purpose below, abandons the rest of this directory: its
                                // remaining files and all its subfolders are skipped, and the walk
                                // continues with the next directory on the stack.
                                try
                                {
                                    string[] fileList = new string[0];
                                    try
                                    {
                                        // An IOException leaves the file list empty but still lets
                                        // subfolders be listed; an UnauthorizedAccessException
                                        // goes to the outer catch and skips the subfolders too.
                                        fileList = Directory.GetFiles(currentDirBeingScanned.FullPath, "*.*");
                                    }
                                    catch (IOException) { }

                                    if (fileList.Length > 0)
                                    {
                                        foreach (string foundFile in fileList)
                                        {
                                            string foundItemName = null;
                                            if (!String.IsNullOrEmpty(foundFile))
                                            {
                                                foundItemName = StringParsing.ParseLastElementNameFromFileOrContextPath(foundFile);
                                                // The normalised name is used only for the ignore
                                                // check; the lookup and the reads below use the full
                                                // path.
                                                foundItemName = StringNormalization.NormalizeToTitleCaseLongString(foundItemName, true);
                                            }

                                            if (!String.IsNullOrEmpty(foundItemName) && !FileOperations.IsIgnoreFileType(foundItemName))
                                            {
                                                CheckForPausedProcess();
                                                // Starts a new batch when the previous one has
                                                // completed or none was requested, such as after the
                                                // batch was ended for reaching MaxNumDocsBatchSize.
                                                if (fullTextIndex.ThreadBatches[threadIndex].BatchStatus == ThreadBatchStatusTypes.CompletedWaitingToCheckIn || fullTextIndex.ThreadBatches[threadIndex].BatchStatus == ThreadBatchStatusTypes.NoActionRequested)
                                                {
                                                    fullTextIndex.StartBatchAddOnThread(threadIndex, MaxNumDocsBatchSize);
                                                }
                                                cancelToken.ThrowIfCancellationRequested();
                                                CheckForPausedProcess();
                                                // oldLastModified marks a known, already indexed
                                                // file that changed on disk, which is queued as an
                                                // update. addItem marks a file whose content has
                                                // never been indexed, which is added to the batch.
                                                bool oldLastModified = false;
                                                bool addItem = false;

                                                WCFSharedContracts.Item akinItem = null;
                                                DataReference dataRef = null;

                                                // Known items are found by full path; a hit yields
                                                // the existing Item, and a miss sends the file down
                                                // the creation branch below.
                                                if (DataManager.Instance.DataRefsByNameOrPathDict.TryGetValue( new AkinString(foundFile), out dataRef))
                                                {
                                                    akinItem = dataRef.AsItem(0, 0, false);
                                                }

                                                if (akinItem != null)
                                                {
                                                    // A known item with no indexed content is handled
                                                    // like a new one, and its text goes into the batch.
                                                    if (dataRef.HasIndexedContent == false)
                                                    {
                                                        addItem = true;
                                                    }
                                                    else if (akinItem.ModifiedDateTime != null)
                                                    {
                                                        try
                                                        {
                                                            var fInfo = new FileInfo(foundFile);
                                                            // A file counts as changed only if it is newer and
                                                            // the two times also differ in their default string
                                                            // form, which shows no fractions of a second; for
                                                            // example, 10:15:30.2 against 10:15:30.7 is not a
                                                            // change. If the path is too long, the item is left
                                                            // as it is.
                                                            int lastModCompare = fInfo.LastWriteTime.CompareTo(akinItem.ModifiedDateTime.Value);

                                                            if (lastModCompare > 0)
                                                            {
                                                                if (fInfo.LastWriteTime.ToString() != akinItem.ModifiedDateTime.Value.ToString())
                                                                {
                                                                    oldLastModified = true;
                                                                }
                                                            }
                                                        }
                                                        catch (PathTooLongException)
                                                        {
                                                        }
                                                    }
                                                }
                                                else
                                                {

                                                    CheckForPausedProcess();
                                                    // A new file's Item is created under the topic of
                                                    // its parent folder, except when the parent is the
                                                    // scan root, where it is created with a null parent.
                                                    var parentDirPath = StringParsing.ParseParentDirectoryFromFileOrDirPath(foundFile);

                                                    InfoObjectRalvotro parentDir = null;
                                                    if (parentDirPath != dirToScan)
                                                    {
                                                        parentDir = DataManager.Instance.GetTopicBasedOnDirectoryPath(parentDirPath, false);
                                                        // its possible that the parent directory is on an exclude list, so let's check the next directory level up...
                                                        if (parentDir == null)
                                                        {
                                                            // Only one level up is tried: if the grandparent
                                                            // topic exists, a topic for the parent is created
                                                            // under it and used.
                                                            var grandParent = DataManager.Instance.GetTopicBasedOnDirectoryPath(StringParsing.ParseParentDirectoryFromFileOrDirPath(parentDirPath), false);
                                                            if (grandParent != null)
                                                            {
                                                                var newDir = FileOperations.CreateTopicForDirectory(parentDirPath, grandParent);
                                                                if (newDir != null)
                                                                {
                                                                    parentDir = newDir.InfoObject as InfoObjectRalvotro;
                                                                }
                                                            }
                                                        }
                                                    }
                                                    if (parentDir != null || parentDirPath == dirToScan)
                                                    {

                                                        // The result holds both the new Item and its
                                                        // DataReference, which are cast here; if either cast
                                                        // fails, the per-directory catch skips the rest of
                                                        // this directory.
                                                        var result = FileOperations.CreateItemForFile(foundFile, parentDir, false);
                                                        akinItem = (WCFSharedContracts.Item)result.InfoObject;
                                                        dataRef = (DataReference)result.DataReferenceObject;
                                                        addItem = true;
                                                    }
                                                    else
                                                    {
                                                        // Logged and then rethrown; the per-directory catch
                                                        // swallows it, so the scan goes on with the next
                                                        // directory on the stack.
                                                        var ex = new Exception("The parent directory AKIN DataReference for file path '" + foundFile + "' could not be found and should not be null.");
                                                        FileOperationsCommon.TraceException(ex, "Trapped in GetDocumentsForDirectory of ContentItemFeeder class.", null, true, Globals.ProductVersion);
                                                        throw ex;
                                                    }

                                                }

                                                if (akinItem == null)
                                                {
                                                    // Handled the same way: traced, then swallowed by
                                                    // the per-directory catch, which skips the rest of
                                                    // this directory.
                                                    var ex = new Exception("akinItem should not be null!");
                                                    FileOperationsCommon.TraceException(ex, "Trapped in GetDocumentsForDirectory of ContentItemFeeder class.", null, true, Globals.ProductVersion);
                                                    throw ex;
                                                }


                                                {
                                                    IndexItemTypes indexItemType = IndexItemTypes.AkinDocType;
                                                    bool allowLineBreakInserts = false;
                                                    string fileExtension = null;

                                                    // A changed file is queued for update rather than
                                                    // batched, so it counts toward neither NumDocsAdded
                                                    // nor the batch size.
                                                    if (oldLastModified)
                                                    {
                                                        string fullContent = GetFileContentAndType(foundFile, cancelToken, out indexItemType, out allowLineBreakInserts, out fileExtension);

                                                        if (!String.IsNullOrEmpty(fullContent))
                                                        {
                                                            // A value of -1 leaves the item's own default,
                                                            // because AddContentUpdateItem applies only values
                                                            // above -1. XLSX gets 0. ONE gets 500 when not
                                                            // taking all OneNote and Evernote content while a
                                                            // top-N limit is set, and 0 when taking all of it.
                                                            int getTopNTermsOverride = -1;
                                                            if (fileExtension == "XLSX")
                                                            {
                                                                getTopNTermsOverride = 0;
                                                            }

                                                            if (fileExtension == "ONE" && !ContentIndexSettings.GetAllOneNoteAndEvernoteContent && ContentIndexSettings.LimitToTopNTerms > 0)
                                                            {
                                                                getTopNTermsOverride = 500;
                                                            }
                                                            else if (fileExtension == "ONE" && ContentIndexSettings.GetAllOneNoteAndEvernoteContent)
                                                            {
                                                                getTopNTermsOverride = 0;
                                                            }

                                                            // Queued rather than indexed now; the static update
                                                            // list is shared by every thread running this scan.
                                                            AddContentUpdateItem(akinItem.InfoObjectId, fullContent, indexItemType, allowLineBreakInserts, getTopNTermsOverride);
                                                        }
                                                    }
                                                    else if (addItem)
                                                    {
                                                        // Null or empty text adds nothing. This happens with
                                                        // an extension that has no reader, a read error, or
                                                        // a rejected text file.
                                                        string fullContent = GetFileContentAndType(foundFile, cancelToken, out indexItemType, out allowLineBreakInserts, out fileExtension);

                                                        if (!String.IsNullOrEmpty(fullContent))
                                                        {
                                                            // The handler lets the index report back whether
                                                            // this item now has indexed content.
                                                            IndexItem indexItem = new IndexItem(SetItemHasIndexedContentHandler);

                                                            indexItem.DocID = akinItem.InfoObjectId;
                                                            indexItem.AllowLineBreakInserts = allowLineBreakInserts;
                                                            indexItem.ItemText = fullContent;
                                                            indexItem.IndexItemType = indexItemType;

                                                            // Same override rules as the update branch, set
                                                            // directly on the item; without them the item keeps
                                                            // its own default.
                                                            if (fileExtension == "XLSX")
                                                            {
                                                                indexItem.GetTopNTermsOverride = 0;
                                                            }

                                                            if (fileExtension == "ONE" && !ContentIndexSettings.GetAllOneNoteAndEvernoteContent && ContentIndexSettings.LimitToTopNTerms > 0)
                                                            {
                                                                indexItem.GetTopNTermsOverride = 500;
                                                            }
                                                            else if (fileExtension == "ONE" && ContentIndexSettings.GetAllOneNoteAndEvernoteContent)
                                                            {
                                                                indexItem.GetTopNTermsOverride = 0;
                                                            }

                                                            // Adds the item to this thread's batch; Interlocked
                                                            // keeps the count increment atomic if callers share
                                                            // the referenced counter across threads.
                                                            fullTextIndex.AddBatchItems(new List<IndexItem>() { indexItem }, threadIndex);
                                                            Interlocked.Increment(ref NumDocsAdded);
                                                            Interlocked.Add(ref TotalBytesAdded, encodeUtf8.GetByteCount(fullContent));
                                                        }
                                                    }
                                                    // Ends the batch once it holds MaxNumDocsBatchSize
                                                    // items. With a size of 50, adding the 50th item
                                                    // ends it here, and the status check above decides
                                                    // when the next batch starts.
                                                    if (fullTextIndex.ThreadBatches[threadIndex].ItemsToIndex.Count >= MaxNumDocsBatchSize)
                                                    {
                                                        fullTextIndex.EndBatchAddOnThread(threadIndex, -1);
                                                    }


                                                }
                                            }

                                            // Every listed file, ignored or not, counts as one
                                            // completed step.
                                            progress.AddStepsComplete(1);
                                            itemsProcessed += 1;

                                            // When a 20000-step window fills, the message is
                                            // refreshed with the running total and a fresh window
                                            // begins; after 20000 items the message reports 20000
                                            // files and directories, and the bar starts over.
                                            if (progress.StepsCompleted >= 20000)
                                            {
                                                progress.UpdateMessage = GetNewScanUpdateMessage(itemsProcessed, isLargeDir, dirToScan);

                                                progress.Reset();
                                                progress.AddSteps(20000);
                                            }
                                        }

                                    }

                                    {
                                        string[] dirList = new string[0];
                                        try
                                        {
                                            // Any failure to list subfolders just leaves this
                                            // directory with no children.
                                            dirList = Directory.GetDirectories(currentDirBeingScanned.FullPath);
                                        }
                                        catch (IOException) { }
                                        catch (Exception) { }

                                        if (dirList.Length > 0)
                                        {
                                            foreach (string foundDirPath in dirList)
                                            {
                                                // A cancellation stops further subfolders from being
                                                // pushed, and the loop condition above then ends the
                                                // walk.
                                                if (cancelToken.IsCancellationRequested)
                                                {
                                                    break;
                                                }

                                                var foundDirName = Path.GetFileName(foundDirPath);


                                                // Each kept subfolder is pushed, and adds one step
                                                // to the total, only when getSubDirectories is set;
                                                // otherwise only the root's own files are read.
                                                if (!FileOperations.IsIgnoreDirectory(foundDirPath, foundDirName))
                                                {
                                                    cancelToken.ThrowIfCancellationRequested();


                                                    dirToScan_Rather_Than_File = new FileOrDirectory(foundDirName, foundDirPath, 0,true, DateTime.Now, DateTime.Now);

                                                    if (getSubDirectories && dirToScan_Rather_Than_File != null)
                                                    {
                                                        dirStack.Push(dirToScan_Rather_Than_File);

                                                        progress.AddSteps(1);
                                                    }
                                                }
                                            }
                                        }

                                        // The finished directory itself counts as one more
                                        // completed step.
                                        progress.AddStepsComplete(1);
                                        itemsProcessed += 1;
                                        if (progress.StepsCompleted >= 20000)
                                        {
                                            progress.UpdateMessage = GetNewScanUpdateMessage(itemsProcessed, isLargeDir, dirToScan);

                                            progress.Reset();
                                            progress.AddSteps(20000);
                                        }
                                    }
                                }
                                catch (UnauthorizedAccessException)
                                { }
                                catch (OperationCanceledException)
                                {
                                }
                                catch (IOException)
                                {
                                }
                                catch (Exception)
                                { }

                            }

                            {

                                // Flushes whatever is left in the batch, also after a
                                // cancellation, so items already gathered are not dropped.
                                if (fullTextIndex.ThreadBatches[threadIndex].ItemsToIndex.Count > 0)
                                {
                                    int signalType = -1;

                                    fullTextIndex.EndBatchAddOnThread(threadIndex, signalType);
                                }
                                // Leaves the progress showing a full bar of itemsProcessed steps.
                                progress.Reset();
                                progress.AddSteps(itemsProcessed);
                                progress.AddStepsComplete(itemsProcessed);
                                // Reports false on cancellation even though the partial batch was
                                // already flushed above.
                                if (cancelToken.IsCancellationRequested)
                                {

                                    return false;
                                }

                                return true;

                            }


                        }
                        // Reached only when the root folder does not exist.
                        return false;
                    }
                }
            }
            throw new Exception("An invalid directory was chosen for scanning!");
        }

        /// <summary>
        /// Builds the progress text; for example, 20000, true and a root of D:\Reports give
        /// "Getting content of more than 20000 files and directories in D:\Reports".
        /// </summary>
        private static string GetNewScanUpdateMessage(int numItems, bool isLargeDir, string dirToScan)
        {
            string updateMessage = "Getting content of ";
            if (isLargeDir)
            {
                updateMessage += "more than ";
            }
            updateMessage += numItems + " files and directories in " + dirToScan;
            return updateMessage;

        }
        /// <summary>
        /// While the synchronizer says Pause, sets the shared content index to Paused, waits, then
        /// restores the status it had before. A scan that started under RestartRequested therefore
        /// keeps that status afterwards.
        /// </summary>
        private static void CheckForPausedProcess()
        {
            if (ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Pause)
            {
                var testIndex = SearchIndexManager.ContentIndex;
                var priorStatus = testIndex.IndexStatusType;
                testIndex.IndexStatusType = IndexStatusTypes.Paused;
                WaitForProcessingToContinue();
                testIndex.IndexStatusType = priorStatus;

            }
        }

        /// <summary>
        /// Reads one file and adds its text straight to the index, outside any batch and with no
        /// top-N override; akinItem must not be null, because its id is read whenever text is
        /// found.
        /// </summary>
        public static void AddContentForSingleFile(string fullFilePath, WCFSharedContracts.Item akinItem, DataReference dataRef, IndexerFullTextFuzzy fullTextIndex, CancellationToken cancelToken)
        {

            IndexItemTypes indexItemType = IndexItemTypes.AkinDocType;
            bool allowLineBreakInserts = false;
            string fileExtension = null;

            string fullContent = GetFileContentAndType(fullFilePath, cancelToken, out indexItemType, out allowLineBreakInserts, out fileExtension);

            if (!String.IsNullOrEmpty(fullContent))
            {
                IndexItem indexItem = new IndexItem(SetItemHasIndexedContentHandler);

                indexItem.DocID = akinItem.InfoObjectId;
                indexItem.AllowLineBreakInserts = allowLineBreakInserts;
                indexItem.ItemText = fullContent;
                indexItem.IndexItemType = indexItemType;

                fullTextIndex.AddItemToIndex(indexItem, -1);

            }


        }
        public static string GetFileContentAndType(string fullFilePath, CancellationToken cancelToken, out IndexItemTypes itemType, out bool allowLineBreakInserts, out string fileExtension)

        {
            // The extension picks the reader and is handed back upper-cased, so callers compare it
            // with "XLSX" and "ONE". Every reader catches its own errors, so a failed read returns
            // null text instead of throwing.
            fileExtension = StringParsing.ParseFileExtensionFromItemName(fullFilePath, false, false).ToUpperInvariant();

            string itemText = null;
            itemType = IndexItemTypes.AkinDocType;
            allowLineBreakInserts = false;

            if (fileExtension == "DOCX")
            {
                try
                {
                    itemText = FileOperationsCommon.GetWordOpenXMLDocFromFile(fullFilePath);

                    // Only DOCX is marked DocType; all other formats stay AkinDocType.
                    itemType = IndexItemTypes.DocType;
                }
                catch (Exception)
                { }
            }

            else if (fileExtension == "PPTX")
            {
                try
                {
                    // A maxLength of 0 means no length limit, so every slide is read.
                    itemText = GetPowerPointOpenXMLContentFromFile(fullFilePath, 0);

                    itemType = IndexItemTypes.AkinDocType;
                }
                catch (Exception)
                { }
            }
            else if (fileExtension == "XLSX")
            {
                try
                {
                    // Reads only the first worksheet. It gives up after 10 rows in a row without
                    // text and keeps at most the configured number of rows that have text.
                    itemText = GetExcelOpenXMLContentFromFileSAX(fullFilePath, 10, ContentIndexSettings.LimitToTopNRowsExcel);


                    itemType = IndexItemTypes.AkinDocType;
                }
                catch (Exception)
                { }
            }
            else if (fileExtension == "PDF" || fileExtension == "DOC" || fileExtension == "PPT" || fileExtension == "ONE" || fileExtension == "HTM" || fileExtension == "HTML" || fileExtension == "MSG")
            {
                FileFilterReader docReader = null;
                try
                {
                    // Formats without an Open XML reader go through the filter reader, and their
                    // text is marked as allowing line-break inserts.
                    docReader = new FileFilterReader(fullFilePath, cancelToken);

                    itemText = docReader.ReadToEnd();

                    itemType = IndexItemTypes.AkinDocType;
                    allowLineBreakInserts = true;
                }
                catch (Exception)
                { }
                finally
                {
                    if (docReader != null)
                    {
                        docReader.Close();
                    }
                }
            }
            else if (fileExtension == "RTF")
            {
                try
                {
                    {

                        string rawText = string.Empty;
                        // The control belongs to the UI thread, so it is cleared and later loaded
                        // through Invoke. Invoke runs synchronously, so itemText set inside the
                        // delegate is ready when the call returns.
                        rtfBox.Invoke((System.Windows.Forms.MethodInvoker)delegate
                        {
                            rtfBox.Text = string.Empty;

                        });

                        try
                        {

                            // Opened with ReadWrite sharing, so a file another program holds open
                            // for writing can still be read.
                            using (FileStream fileStream = new FileStream(fullFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            using (StreamReader sr = new StreamReader(fileStream))
                            {
                                rawText = sr.ReadToEnd();
                            }
                        }
                        catch
                        { }

                        if (!String.IsNullOrEmpty(rawText))
                        {

                            rtfBox.Invoke((System.Windows.Forms.MethodInvoker)delegate
                            {
                                // Assigning Rtf parses the markup and Text then gives the plain
                                // text; empty output leaves itemText null.
                                rtfBox.Rtf = rawText;
                                if (!String.IsNullOrEmpty(rtfBox.Text))
                                {
                                    itemText = rtfBox.Text;
                                }
                            });
                        }
                    }
                }
                catch
                {
                }
            }
            else if (fileExtension == "TXT")
            {
                try
                {
                    var fileLenInfo = new FileInfo(fullFilePath);
                    var fileLen = fileLenInfo.Length;
                    // Only files of 10000 bytes or fewer are read; larger ones return null.
                    if (fileLen <= 10000)
                    {
                        var fs = new FileStream(fullFilePath, FileMode.Open, FileAccess.Read);

                        StreamReader sr = new System.IO.StreamReader(fs, encodeUtf8, true);

                        itemText = sr.ReadToEnd();
                        var addTextFile = true;
                        // Checks up to the first three lines and about 600 characters to reject
                        // tab-separated data. Lines are counted at "\r", so a file using bare "\n"
                        // endings counts all of its tabs on the first line.
                        int[] tabCount = new int[3];
                        int lineCounter = 0;
                        int charsRead = 0;
                        string n = null;
                        for (int i = 0; i < itemText.Length; i++)
                        {
                            n = itemText.Substring(i, 1);

                            if (n == "\t")
                            {
                                tabCount[lineCounter] = tabCount[lineCounter] + 1;

                            }
                            else if (n == "\r")
                            {
                                lineCounter += 1;
                                // A "\r\n" pair counts as one line break.
                                if (i < itemText.Length - 1 && itemText.Substring(i + 1, 1) == "\n")
                                {
                                    i += 1;
                                }
                            }


                            // Breaks as soon as the third line break is seen, before lineCounter
                            // could point past the three tab counters.
                            if (lineCounter > 2 || charsRead > 600)
                            {
                                break;
                            }

                            charsRead += 1;
                        }

                        // Rejects the file when the first line has more than 5 tabs, or the first
                        // three lines have the same non-zero tab count. For example,
                        // "a\tb\tc\r\nd\te\tf\r\ng\th\ti" gives counts 2, 2, 2 and is dropped,
                        // while a file with a tab only on its first line is kept.
                        if ((
                            tabCount[0] > 5) || (tabCount[0] > 0 && (tabCount[0] == tabCount[1]) && (tabCount[1] == tabCount[2])))
                        {
                            addTextFile = false;
                        }

                        if (!addTextFile)
                        {
                            itemText = null;
                        }

                        sr.Close();

                        fs.Close();
                    }
                }
                catch
                {

                }
            }

            return itemText;
        }


        /// <summary>
        /// Queues replacement text for an existing item. An id of 0 or empty text is ignored, and
        /// an override of -1 or below leaves the item's default.
        /// </summary>
        public static void AddContentUpdateItem(uint infoObjectId, string newContent, IndexItemTypes itemType, bool allowLineBreakInserts, int getTopNTermsOverride)
        {
            if (infoObjectId > 0 && !String.IsNullOrEmpty(newContent))
            {
                IndexItem indexItem = new IndexItem(SetItemHasIndexedContentHandler);

                indexItem.DocID = infoObjectId;
                indexItem.AllowLineBreakInserts = allowLineBreakInserts;
                if (getTopNTermsOverride > -1)
                {
                    indexItem.GetTopNTermsOverride = getTopNTermsOverride;
                }

                indexItem.ItemText = newContent;
                indexItem.IndexItemType = itemType;
                lock (lockObj)
                {
                    ContentItemsToUpdate.Add(indexItem);
                }
            }
        }
        /// <summary>
        /// Callback given to each IndexItem: it finds the DataReference by id, sets its modified
        /// time to now when asked, and stores the indexed flag; unknown ids are ignored.
        /// </summary>
        private static void SetItemHasIndexedContentHandler(uint infoObjectId, bool hasIndexedContent, bool updateModifiedDate)
        {

            DataReference dataRef = null;

            if (DataManager.Instance.DataRefsByIdDict.TryGetValue(infoObjectId, out dataRef))
            {
                if (updateModifiedDate)
                {
                    dataRef.ModifiedDateTime = DateTime.Now;
                }
                dataRef.HasIndexedContent = hasIndexedContent;
            }

        }


        #endregion Public Functions

        #region Private Functions

        /// <summary>
        /// Spins without sleeping until the pause ends. Because &amp;&amp; binds tighter than ||,
        /// the loop runs while (not terminating and still Pause) or (Process and under
        /// MinimumPauseWaitSeconds since entry). So a pause lifted after 1 second still waits until
        /// 3 seconds have passed, a longer pause resumes at once, and TerminateAllProcessing ends
        /// the wait even while still paused.
        /// </summary>
        private static void WaitForProcessingToContinue()
        {
            DateTime currentSelectDateTime = DateTime.Now;
            double selectWaitTime = 0;
            if (ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Pause)
            {
                while ((GlobalsAkin.TerminateAllProcessing == false && ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Pause) || ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Process && selectWaitTime < MinimumPauseWaitSeconds)
                {
                    selectWaitTime = (DateTime.Now.Subtract(currentSelectDateTime).TotalSeconds);
                }
            }
        }

        /// <summary>
        /// Returns the larger of the tab and comma counts; for example, "a,b,c\td" has 2 commas and
        /// 1 tab and returns 2. A tie returns the comma count, which then equals the tab count.
        /// </summary>
        public static int GetCommaOrTabCount(string line)
        {
            int commaCount = 0;
            int tabCount = 0;
            for (int i = 0; i < line.Length; i++)
            {
                if (line.Substring(i, 1) == "\t")
                {
                    tabCount += 1;
                }
                else if (line.Substring(i, 1) == ",")
                {
                    commaCount += 1;
                }
            }
            if (tabCount > commaCount)
            {
                return tabCount;
            }

            return commaCount;
        }


        /// <summary>
        /// Reads every worksheet, at most maxRows rows each and maxColumns cells per row. It keeps
        /// only shared-string cells whose text does not parse as a number, and ends each row that
        /// had text with "\r\n". Any error stops the read and returns the text gathered so far.
        /// </summary>
        public static string GetExcelOpenXMLContentFromFile(string fullFilePath, int maxRows, int maxColumns)
        {
            var itemText = new StringBuilder(500);

            try
            {

                // Opened read-only; a file that is not a valid package lands in the catches below,
                // and whatever text was gathered, possibly none, is returned.
                using (SpreadsheetDocument doc = SpreadsheetDocument.Open(fullFilePath, false))
                {
                    try
                    {
                        WorkbookPart workbookPart = doc.WorkbookPart;

                        //Get the Shared String Table part
                        SharedStringTablePart sharedString = workbookPart.GetPartsOfType<SharedStringTablePart>().FirstOrDefault();

                        var worksheetPart = workbookPart.WorksheetParts;

                        //Get Cell Values for current worksheet
                        foreach (var worksheetItem in worksheetPart)
                        {
                            // First() throws for a sheet without SheetData, which ends the read
                            // with the text gathered so far.
                            var sheetData = worksheetItem.Worksheet.Elements<SheetData>().First();


                            {

                                var rowCount = 0;
                                foreach (var row in sheetData.Elements<Row>())
                                {
                                    var colCount = 0;
                                    var hasText = false;

                                    // maxRows counts every row element, with or without text.
                                    if (rowCount >= maxRows)
                                    {
                                        break;
                                    }
                                    foreach (var cell in row.Elements<Cell>())
                                    {
                                        {

                                            // Counts the cell elements present in the row, not
                                            // column positions.
                                            if (colCount >= maxColumns)
                                            {
                                                break;
                                            }

                                            var cellValue = cell.CellValue.Text;

                                            if (!string.IsNullOrEmpty(cellValue))
                                            {
                                                if (cell.DataType == CellValues.SharedString)
                                                {
                                                    // A shared-string cell stores an index into the
                                                    // shared string table; for example, a value of "3"
                                                    // reads the fourth entry.
                                                    var value = sharedString.SharedStringTable.ElementAt(int.Parse(cellValue)).InnerText;

                                                    // Number-like strings such as "12.5" are skipped, so
                                                    // only words reach the index.
                                                    var result = double.TryParse(value, out double d);
                                                    if (!result)
                                                    {
                                                        itemText.Append(value + " ");
                                                        hasText = true;
                                                    }
                                                }
                                            }

                                            colCount += 1;
                                        }
                                    }
                                    if (hasText)
                                    {
                                        itemText.Append("\r\n");
                                    }
                                    rowCount += 1;
                                }
                            }
                        }
                    }
                    catch
                    {
                        doc.Dispose();
                    }
                }
            }
            catch (FileFormatException)
            { }
            catch (Exception)
            {
            }
            return itemText.ToString();
        }

        /// <summary>
        /// Streams only the first worksheet with OpenXmlReader instead of loading it whole.
        /// maxRowsToCheck limits consecutive rows without text and maxRowsWithText limits rows that
        /// had text. Both limits are tested when a new row starts, before the previous row's text
        /// is counted. With maxRowsToCheck set to 10 and ten rows without text at the top, reading
        /// stops as the eleventh row starts; a maxRowsWithText of 0 or less returns empty text.
        /// </summary>
        public static string GetExcelOpenXMLContentFromFileSAX(string fullFilePath, int maxRowsToCheck, int maxRowsWithText)
        {
            var itemText = new StringBuilder(500);
            try
            {

                using (SpreadsheetDocument doc = SpreadsheetDocument.Open(fullFilePath, false))
                {
                    try
                    {

                        //Read the first Sheet from Excel file.


                        WorkbookPart workbookPart = doc.WorkbookPart;

                        //Get the Shared String Table part
                        SharedStringTablePart sharedString = workbookPart.GetPartsOfType<SharedStringTablePart>().FirstOrDefault();

                        WorksheetPart worksheetPart = workbookPart.WorksheetParts.First();

                        OpenXmlReader reader = OpenXmlReader.Create(worksheetPart);
                        var breakOnRow = false;
                        var hasText = false;
                        var rowCount = -1;
                        // Counts rows since the last row found to have text; it is reset to 0 when
                        // that row is closed.
                        var rowCount2 = -1;
                        var rowsHasText = 0;
                        while (reader.Read())
                        {
                            if (reader.ElementType == typeof(Row) && !reader.IsEndElement)
                            {
                                rowCount += 1;
                                rowCount2 += 1;

                                if ( rowCount2>=maxRowsToCheck || rowsHasText >= maxRowsWithText)
                                {
                                    break;
                                }
                                breakOnRow = true;
                            }

                            // A row start closes the previous row: if it had text, one line break
                            // is added and the run of rows without text starts over. The last row
                            // of the sheet gets no trailing break.
                            if (breakOnRow)
                            {
                                if (hasText)
                                {

                                    rowsHasText += 1;
                                    rowCount2 = 0;
                                    itemText.Append("\r\n");
                                }

                                breakOnRow = false;
                                hasText = false;
                            }
                            if (reader.ElementType == typeof(Cell) && !reader.IsEndElement)
                            {


                                // Only cell elements are loaded into memory, one at a time; cells
                                // that are not shared strings are skipped by the check below.
                                OpenXmlElement cr = reader.LoadCurrentElement();

                                Cell c = cr as Cell;
                                if (c != null && c.DataType != null && c.DataType == CellValues.SharedString)
                                {
                                    var cellValue = c.CellValue.Text;
                                    if (!string.IsNullOrEmpty(cellValue))
                                    {

                                        // Same shared-string lookup and number filter as the
                                        // whole-sheet reader.
                                        var value = sharedString.SharedStringTable.ElementAt(int.Parse(cellValue)).InnerText;

                                        var result = double.TryParse(value, out double d);
                                        if (!result)
                                        {
                                            itemText.Append(value + " ");
                                            hasText = true;
                                        }
                                    }
                                }

                            }

                        }
                    }
                    catch
                    {
                        doc.Dispose();
                    }
                }
            }
            catch (FileFormatException)
            { }
            catch (Exception)
            {
            }
            return itemText.ToString();
        }


        /// <summary>
        /// Reads slides in the order of the presentation's slide id list. Each trimmed text run is
        /// followed by a space, and each slide ends with "\r\n". maxLength is checked before each
        /// slide, so the result can go past it by one slide; 0 or less means no limit.
        /// </summary>
        public static string GetPowerPointOpenXMLContentFromFile(string fullFilePath, int maxLength)
        {
            var itemText = new StringBuilder(500);

            try
            {

                // Opened read-only; a file that is not a valid package lands in the catches below,
                // and whatever text was gathered, possibly none, is returned.
                using (PresentationDocument doc = PresentationDocument.Open(fullFilePath, false))
                {
                    try
                    {
                        PresentationPart presentationPart = doc.PresentationPart;

                        var slideIdList = presentationPart.Presentation.SlideIdList;


                        var slideIdCount = slideIdList.ChildElements.Count;

                        for (int i = 0; i < slideIdCount; i++)
                        {

                            if (maxLength > 0 && itemText.Length >= maxLength)
                            {
                                break;
                            }
                            // Each slide id points to its slide part by relationship id.
                            string relId = (slideIdList.ChildElements[i] as SlideId).RelationshipId;

                            var slidePart = (SlidePart)presentationPart.GetPartById(relId);
                            var texts = slidePart.Slide.Descendants<DocumentFormat.OpenXml.Drawing.Text>();
                            foreach (DocumentFormat.OpenXml.Drawing.Text text in texts)
                            {
                                itemText.Append(text.Text.Trim() + " ");
                            }
                            itemText.Append("\r\n");

                        }


                    }
                    catch
                    {
                        doc.Dispose();
                    }
                }
            }
            catch (FileFormatException)
            { }
            catch (Exception)
            {
            }
            return itemText.ToString();

        }
        #endregion Private Functions
    }
}
