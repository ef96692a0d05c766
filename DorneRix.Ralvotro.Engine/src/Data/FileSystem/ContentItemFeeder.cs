/*
 * Walks a directory tree depth-first, pulls searchable text out of each supported file and hands
 * it to a per-thread batch of a full-text index, creating catalogue entries for files and folders
 * it has not seen before. GetDocumentContentForDirectory drives the walk. For every file it uses
 * the stored DataReference to decide whether the content is new, changed or current. It then calls
 * GetFileContentAndType to extract text by extension, and either adds an IndexItem to the thread's
 * batch or queues it in ContentItemsToUpdate. Each IndexItem carries
 * SetItemHasIndexedContentHandler, which writes the indexed flag back to the DataReference that
 * later scans read. The static ScanProcessSynchronizer and rtfBox must be assigned before a scan,
 * and CheckForPausedProcess runs between steps so a pause blocks the walk.
 */
using DorneRix.Ralvotro.CommonOperationsAndControls;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.Engine;
using DorneRix.Ralvotro.Engine.SearchIndexes;
using DorneRix.Ralvotro.ProcessManagement;
using DorneRix.Ralvotro.SearchMatch;
using DorneRix.Ralvotro.SearchMatch.FullTextSearch.Indexing;
using DorneRix.Ralvotro.WCFSharedContracts;
using DorneRix.Transformers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using DocumentFormat.OpenXml.Presentation;
using DocumentFormat.OpenXml;
using Drawing = DocumentFormat.OpenXml.Drawing;
using Item = DorneRix.Ralvotro.WCFSharedContracts.Item;
using DorneRix.Ralvotro.CommonAnalytics;

namespace DorneRix.Ralvotro.Engine.Data.FileSystem
{
    /// <summary>
    /// Holds one lazily created shared instance, but all scanning and extraction work is done by
    /// static members, so those can be called without Initialize.
    /// </summary>
    public class ContentItemFeeder
    {
        #region Module Level Variables

        /// <summary>
        /// Public constant of three seconds, the same value WaitForProcessingToContinue uses as a
        /// literal for its hold after a resume.
        /// </summary>
        public const double MinimumPauseWaitSeconds = 3;
        private static ContentItemFeeder instance = null;
        /// <summary>
        /// Becomes true only after Initialize runs; read through Initialized.
        /// </summary>
        private bool initialized = false;
        public static UTF8Encoding encodeUtf8 = new UTF8Encoding();

        private static MethodInvoker ai = null;

        /// <summary>
        /// Must refer to a created control before any RTF file is read; GetFileContentAndType makes
        /// every access to it through Invoke, and a missing control makes RTF extraction return
        /// null.
        /// </summary>
        public static RichTextBox rtfBox = null;

        private static readonly object lockObj = new object();

        /// <summary>
        /// Pause and continue state read by CheckForPausedProcess and WaitForProcessingToContinue.
        /// Both dereference it directly, so it must be set before any scan starts.
        /// </summary>
        public static ProcessSynchronizer ScanProcessSynchronizer = null;

        #endregion

        #region Properties

        public bool Initialized
        {
            get { return this.initialized; }
        }
        
        /// <summary>
        /// Creates the instance on first read and returns that same object on every later read.
        /// </summary>
        public static ContentItemFeeder Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ContentItemFeeder();
                }

                return instance;
            }
        }

        #endregion //Properties

        #region Constructor

        public ContentItemFeeder()
        {

        }

        #endregion // Constructor

        #region Methods

        /// <summary>
        /// Runs LoadPlugins and then marks the instance initialized; the static scan methods do not
        /// check this flag.
        /// </summary>
        public void Initialize()
        {
            this.LoadPlugins();

            this.initialized = true;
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

        /// <summary>
        /// Scans dirToScan, and every non-ignored folder beneath it when getSubDirectories is true,
        /// adding extracted text to the batch owned by threadIndex. Returns true when the walk
        /// finishes. Returns false when the folder does not exist or cancellation was requested.
        /// Throws when the index is null or not ready, or when the folder is one of the product's
        /// own data, config or host folders. NumDocsAdded rises once per new-content item placed in
        /// the batch; changed files queued in ContentItemsToUpdate are not counted.
        /// </summary>
        public static bool GetDocumentContentForDirectory(IndexerFullTextFuzzy fullTextIndex, string dirToScan, int threadIndex, 
            bool getSubDirectories, CancellationToken cancelToken, ProgressOfProcess progress, int MaxNumDocsBatchSize, 
            ref int NumDocsAdded, ref long TotalBytesAdded)
        {
            // Cancellation before any work throws OperationCanceledException straight to the
            // caller. Cancellation during the walk is instead absorbed and reported by a false
            // return.
            cancelToken.ThrowIfCancellationRequested();
            // Hands the same synchronizer to the content index so the index and this scan see the
            // same pause state.
            SearchIndexManager.ContentIndex.ScanProcessSynchronizer = ScanProcessSynchronizer;

            // Only the last path segment is compared with the excluded names below, so any folder
            // named RalvotroData or after the host product is refused wherever it sits.
            string dirName = Path.GetFileName(dirToScan);
            if (fullTextIndex != null)
            {
                if (fullTextIndex.IndexStatusType == IndexStatusTypes.ReadyForDocuments ||
                    fullTextIndex.IndexStatusType == IndexStatusTypes.ReadyForQuery)
                {
                    // If any of these checks fails, control falls through to the exception at the
                    // end, so a refused folder is reported by throwing rather than by returning
                    // false.
                    if (dirToScan != GlobalsAkin.AkinDataDirectoryPath && 
                        dirToScan != GlobalsAkin.AkinConfigDirectoryPath && 
                        dirName != "RalvotroData" && dirName != EngineManager.Instance.HostProductName)
                    {

                        // Opens this thread's batch before any file is visited; the loop reopens
                        // it whenever a flush leaves it completed or it was never initialized.
                        fullTextIndex.StartBatchAddOnThread(threadIndex, MaxNumDocsBatchSize);
                        //initialize the file scanning
                        FileOrDirectory subDir = null;
                        Stack<FileOrDirectory> dirs = new Stack<FileOrDirectory>();
                        // The root is modelled as a directory entry with size 0 and the current
                        // time for both dates; only FullPath is used afterwards.
                        FileOrDirectory directoryItem = new FileOrDirectory(StringParsing.ParseLastElementNameFromFileOrContextPath(dirToScan), dirToScan, 0, true, DateTime.Now, DateTime.Now);
                        CheckForPausedProcess();

                        // If the root does not exist, the method returns false without reading any
                        // file.
                        if (System.IO.Directory.Exists(directoryItem.FullPath))
                        {
                            int numProcessedChecks = 0;
                            bool isLargeDir = false;
                            // Counts directories and files up front to size the progress bar;
                            // isLargeDir is passed on so the message can read "more than" that
                            // count.
                            int numDirAndFilechecks = FileOperations.AddProgressStepsForDirsAndFiles(directoryItem.FullPath, 0, progress, out isLargeDir);

                            // Progress is capped at a window of 20000 steps. Example: 45000
                            // counted entries start a window of 20000. Each time StepsCompleted
                            // reaches 20000, the window is reset and refilled with another 20000,
                            // and the message shows how many entries have been processed so far.
                            if (numDirAndFilechecks > 20000)
                            {
                                progress.UpdateMessage = GetNewScanUpdateMessage(20000, isLargeDir, dirToScan);
                                progress.Reset();
                                progress.AddSteps(20000);
                            }
                            else
                            {
                                progress.UpdateMessage = GetNewScanUpdateMessage(numDirAndFilechecks, false, dirToScan);
                                progress.Reset();
                                progress.AddSteps(numDirAndFilechecks);
                            }

                            // A stack makes the walk depth-first: the last subdirectory pushed
                            // from a folder is the next one scanned.
                            dirs.Push(directoryItem);
                            CheckForPausedProcess();
                            // Cancellation is checked here and before each subdirectory. An
                            // OperationCanceledException thrown deeper inside is swallowed by the
                            // catch blocks below, and this condition then ends the loop.
                            while (dirs.Count > 0 && !cancelToken.IsCancellationRequested)
                            {
                                FileOrDirectory dirBeingScanned = dirs.Pop();
                                CheckForPausedProcess();
                                try
                                {
                                    // Starts empty, so a folder whose file listing throws an
                                    // IOException is treated as having no files, while its
                                    // subdirectories are still listed below.
                                    string[] files = new string[0];
                                    try
                                    {
                                        files =  System.IO.Directory.GetFiles(dirBeingScanned.FullPath, "*.*").Select(f => f.Replace('/', '\\')).ToArray();
                                    }
                                    catch(IOException)
                                    {

                                    }
                                    if (files.Length > 0)
                                    {
                                        foreach (string file in files)
                                        {
                                            string fileName = null;
                                            if (!string.IsNullOrEmpty(file))
                                            {
                                                fileName = StringParsing.ParseLastElementNameFromFileOrContextPath(file);
                                                // Title-case normalization happens before
                                                // IsIgnoreFileType, so that check sees the
                                                // normalized name rather than the raw one.
                                                fileName = StringNormalization.NormalizeToTitleCaseLongString(fileName);
                                            }

                                            // Files with no name after parsing, or of an ignored
                                            // type, are counted for progress but never read.
                                            if (!string.IsNullOrEmpty(fileName) && !FileOperations.IsIgnoreFileType(fileName))
                                            {
                                                CheckForPausedProcess();

                                                // Reopens the batch when the previous flush finished
                                                // it or it was never set up, so each file is added
                                                // after StartBatchAddOnThread has run for the
                                                // current batch.
                                                ThreadBatch batchToRunStats = fullTextIndex.ThreadBatches[threadIndex];
                                                if (batchToRunStats.BatchStatus == ThreadBatchStatusTypes.BatchCompletedOrCanceled ||
                                                    batchToRunStats.BatchStatus == ThreadBatchStatusTypes.NotInitialized)
                                                {
                                                    fullTextIndex.StartBatchAddOnThread(threadIndex, MaxNumDocsBatchSize);
                                                }

                                                cancelToken.ThrowIfCancellationRequested();
                                                CheckForPausedProcess();

                                                //check dr database for this data reference and insert if necessary
                                                bool updateTitleAndContent = false;
                                                bool updateContentOnly = false;
                                                Item fileItem = null;
                                                DataReference dataRef = null;

                                                // The catalogue is keyed by full path. A known file
                                                // yields its Item; a path with no entry, or whose
                                                // AsItem returns null, goes to the creation branch
                                                // below.
                                                if (DataManager.Instance.DataRefsByNameOrPathDict.TryGetValue(new AkinString(file), out dataRef))
                                                {
                                                    fileItem = dataRef.AsItem(0, 0, false);
                                                }

                                                if (fileItem != null)
                                                {
                                                    // A file that is catalogued but was never indexed
                                                    // gets its content added as a new batch item,
                                                    // whatever its timestamp.
                                                    if (dataRef.HasIndexedContent == false)
                                                    {
                                                        updateContentOnly = true;
                                                    }
                                                    else
                                                    {
                                                        // A catalogued file with no stored modified time is
                                                        // never re-indexed by this scan.
                                                        if (fileItem.ModifiedDateTime != null)
                                                        {
                                                            try
                                                            {
                                                                FileInfo fileInfo = new FileInfo(file);
                                                                // Re-indexing needs the file to be newer than the
                                                                // stored time and to print differently with the
                                                                // default ToString, which has no fractions of a
                                                                // second. Example: disk 10:00:00.700 and stored
                                                                // 10:00:00.200 compare as newer but print the same,
                                                                // so the file is left alone; disk 10:00:05 triggers
                                                                // an update.
                                                                int compared = fileInfo.LastWriteTime.CompareTo((DateTime)fileItem.ModifiedDateTime);
                                                                if (compared > 0)
                                                                {
                                                                    if (fileInfo.LastWriteTime.ToString() != fileItem.ModifiedDateTime.Value.ToString())
                                                                    {
                                                                        updateTitleAndContent = true;
                                                                    }
                                                                }
                                                            }
                                                            catch (PathTooLongException)
                                                            {

                                                            }
                                                        }

                                                    }
                                                }
                                                else
                                                {
                                                    // The file is not in the catalogue, so a parent
                                                    // topic must be found or created before the file
                                                    // item can be created.
                                                    CheckForPausedProcess();
                                                    //Add topic if this is the first file being added
                                                    string parentDir = StringParsing.ParseParentDirectoryFromFileOrDirPath(file);
                                                    InfoObjectRalvotro parentItem = null;
                                                    // Files directly in the scan root get a null parent;
                                                    // deeper files need a topic for their own folder.
                                                    if (parentDir != dirToScan)
                                                    {
                                                        parentItem = DataManager.Instance.GetTopicBasedOnDirectoryPath(parentDir, false);
                                                        if (parentItem == null)
                                                        {
                                                            // Only one missing level is filled in: the folder's
                                                            // topic is created under the grandparent's topic,
                                                            // and only when that grandparent topic already
                                                            // exists.
                                                            InfoObjectRalvotro grandParentItem = DataManager.Instance.GetTopicBasedOnDirectoryPath(StringParsing.ParseParentDirectoryFromFileOrDirPath(parentDir), false);
                                                            if (grandParentItem != null)
                                                            {
                                                                FileOrDirectory parentDirItem = FileOperations.CreateTopicForDirectory(parentDir, grandParentItem);
                                                                if (parentDirItem != null)
                                                                {
                                                                    parentItem = parentDirItem.InfoObject;
                                                                }
                                                            }
                                                        }

                                                    }

                                                    if (parentItem != null || parentDir == dirToScan)
                                                    {
                                                        // Registers the file and its DataReference; a new
                                                        // entry always needs content, so updateContentOnly
                                                        // is set.
                                                        AddInfoObjectResult addObjectResult = FileOperations.CreateItemForFile(file, parentItem, false);
                                                        fileItem = (Item)addObjectResult.InfoObject;
                                                        dataRef = (DataReference)addObjectResult.DataReferenceObject;
                                                        updateContentOnly = true;
                                                    }
                                                    else
                                                    {
                                                        // This exception is caught by the per-directory
                                                        // catch below. That ends processing of the remaining
                                                        // files and the subdirectories of the current
                                                        // folder, but the walk continues with the next
                                                        // folder on the stack.
                                                        Exception ex = new Exception("The parent directory Ralvotro DataReference for file path '" + file + "' could not be found and should not be null.");
                                                        FileOperationsCommon.TraceException(ex, "Trapped in GetDocumentsForDirectory of ContentItemFeeder class.", null, true, GlobalsAkin.ProductVersion);
                                                        throw ex;
                                                    }
                                                }

                                                // Reached only when CreateItemForFile returned no
                                                // InfoObject, because a catalogued path whose AsItem
                                                // returns null is handled as an unknown file above.
                                                if (fileItem == null)
                                                {
                                                    Exception ex = new Exception("ralvotroItem should not be null!");
                                                    FileOperationsCommon.TraceException(ex, "Trapped in GetDocumentsForDirectory of ContentItemFeeder class.", null, true, GlobalsAkin.ProductVersion);
                                                    throw ex;
                                                }
                                                else
                                                {
                                                    //Get content of a supported type for insertion
                                                    IndexItemTypes itemType = IndexItemTypes.OfficeDocType;
                                                    bool allowLineBreakInserts = false;
                                                    string fileExtension = null;

                                                    // Changed files are queued in ContentItemsToUpdate
                                                    // instead of the thread batch, and they are not
                                                    // counted in NumDocsAdded.
                                                    if (updateTitleAndContent)
                                                    {
                                                        string fileContent = GetFileContentAndType(file, cancelToken, out itemType, out allowLineBreakInserts, out fileExtension);
                                                        if (!string.IsNullOrEmpty(fileContent))
                                                        {
                                                            int getTopNTermsOverride = -1;
                                                            if (fileExtension == "XLSX") { getTopNTermsOverride = 0; }//We want all terms for Excel files since we have to rebuild the document list each time.
                                                            // For OneNote files the term cap is 500 when not all
                                                            // OneNote content is wanted and a term limit is set,
                                                            // and 0 when all content is wanted. Otherwise it
                                                            // stays -1, which AddContentUpdateItem treats as no
                                                            // override.
                                                            if (fileExtension == "ONE" && ContentIndexSettings.GetAllOneNoteAndEvernoteContent == false && ContentIndexSettings.LimitToTopNTerms > 0) { getTopNTermsOverride = 500; }
                                                            else if (fileExtension == "ONE" && ContentIndexSettings.GetAllOneNoteAndEvernoteContent == true) { getTopNTermsOverride = 0; }

                                                            AddContentUpdateItem(fileItem.InfoObjectId, fileContent, itemType, allowLineBreakInserts, getTopNTermsOverride);
                                                        }
                                                    }
                                                    else if (updateContentOnly)
                                                    {
                                                        // New or never-indexed files go straight into this
                                                        // thread's batch.
                                                        string fileContent = GetFileContentAndType(file, cancelToken, out itemType, out allowLineBreakInserts, out fileExtension);
                                                        if (!string.IsNullOrEmpty(fileContent))
                                                        {
                                                            // The handler passed in writes HasIndexedContent,
                                                            // and optionally the modified time, back to the
                                                            // file's DataReference when the index invokes it.
                                                            IndexItem contentItem = new IndexItem(new SetItemHasIndexedContentDelegate(SetItemHasIndexedContentHandler));
                                                            contentItem.DocID = fileItem.InfoObjectId;
                                                            contentItem.AllowLineBreakInserts = allowLineBreakInserts;
                                                            contentItem.ItemText = fileContent;
                                                            contentItem.IndexItemType = itemType;
                                                            if (fileExtension == "XLSX")
                                                            {
                                                                contentItem.GetTopNTermsOverride = 0; //We want all terms for Excel files since we have to rebuild the document list each time.
                                                            }
                                                            // Same OneNote rule as the update path; when neither
                                                            // condition holds, the override keeps the
                                                            // IndexItem's own default.
                                                            if (fileExtension == "ONE" && ContentIndexSettings.GetAllOneNoteAndEvernoteContent == false && ContentIndexSettings.LimitToTopNTerms > 0) { contentItem.GetTopNTermsOverride = 500; }
                                                            else if (fileExtension == "ONE" && ContentIndexSettings.GetAllOneNoteAndEvernoteContent == true) { contentItem.GetTopNTermsOverride = 0; }
                                                            fullTextIndex.AddBatchItems(new List<IndexItem> { contentItem }, threadIndex);
                                                            // Interlocked keeps the counter exact when other
                                                            // threads increment the same variable.
                                                            Interlocked.Increment(ref NumDocsAdded); 
                                                            Interlocked.Add(ref TotalBytesAdded, encodeUtf8.GetByteCount(fileContent));
                                                        }
                                                    }

                                                }
                                                // Flushes once the batch reaches the size limit.
                                                // Example: with MaxNumDocsBatchSize 50, the fiftieth
                                                // added item triggers EndBatchAddOnThread, and the
                                                // next file reopens the batch above.
                                                if (fullTextIndex.ThreadBatches[threadIndex].ItemsToIndex.Count >= MaxNumDocsBatchSize)
                                                {
                                                    //Insert the batch...
                                                    int batchNumToDo = -1;

                                                    fullTextIndex.EndBatchAddOnThread(threadIndex, batchNumToDo);
                                                }
                                            }

                                            //calculate progress update 
                                            progress.AddStepsComplete(1);
                                            // Every listed file counts as one processed entry,
                                            // whether or not it was indexed.
                                            numProcessedChecks++;

                                            if (progress.StepsCompleted >= 20000)
                                            {
                                                progress.UpdateMessage = GetNewScanUpdateMessage(numProcessedChecks, isLargeDir, dirToScan);
                                                progress.Reset();
                                                progress.AddSteps(20000);
                                            }
                                        }

                                        //now add subdirectories
                                    }
                                    {
                                        // This block runs for every folder, with or without files,
                                        // so subdirectories are always listed.
                                        string[] subDirPaths = new string[0];
                                        try 
                                        {
                                            // Any listing failure leaves subDirPaths empty, so an
                                            // unreadable folder simply has no children.
                                            subDirPaths = System.IO.Directory.GetDirectories(dirBeingScanned.FullPath).Select(d => d.Replace('/', '\\')).ToArray();
                                        }
                                        catch (IOException)
                                        {
                                            //No accessible subfolders...
                                        }
                                        catch (Exception)
                                        {
                                            //No accessible subfolders...
                                        }

                                        if (subDirPaths.Length > 0)
                                        {
                                            foreach (string dir in subDirPaths)
                                            {
                                                if (cancelToken.IsCancellationRequested)
                                                {
                                                    break;
                                                }

                                                string subDirName = Path.GetFileName(dir);

                                                // Ignored directories are not pushed and add no
                                                // progress step.
                                                if(!FileOperations.IsIgnoreDirectory(dir, subDirName))
                                                {
                                                    cancelToken.ThrowIfCancellationRequested();
                                                    subDir = new FileOrDirectory(subDirName, dir, 0, true, DateTime.Now, DateTime.Now);
                                                    // With getSubDirectories false, the children are
                                                    // still listed and filtered but never pushed, so
                                                    // only the root's files are scanned.
                                                    if (getSubDirectories && subDir != null)
                                                    {
                                                        dirs.Push(subDir);
                                                        progress.AddSteps(1);
                                                    }
                                                }
                                            }
                                        }
                                        // The folder itself counts as one processed entry after
                                        // its children have been pushed.
                                        progress.AddStepsComplete(1);
                                        numProcessedChecks++;

                                        if (progress.StepsCompleted >= 20000)
                                        {
                                            progress.UpdateMessage = GetNewScanUpdateMessage(numProcessedChecks, isLargeDir, dirToScan); 
                                            progress.Reset();
                                            progress.AddSteps(20000);
                                        }
                                    }
                                }
                                catch (UnauthorizedAccessException)
                                {
                                    //Purposely swallow this...
                                }
                                catch (OperationCanceledException)
                                {

                                }
                                catch (IOException)
                                {

                                }
                                catch (Exception)
                                {

                                }
                            }
                            {
                                // Whether the loop ended normally or by cancellation, items left
                                // in the batch are handed to EndBatchAddOnThread, so the final
                                // partial batch is flushed too.
                                ThreadBatch batchToRunStats = fullTextIndex.ThreadBatches[threadIndex];
                                if (batchToRunStats.ItemsToIndex.Count > 0)
                                {
                                    int batchNumToDo = -1;

                                    fullTextIndex.EndBatchAddOnThread(threadIndex, batchNumToDo);
                                }
                                // Replaces the windowed progress with a single finished bar sized
                                // to the number of entries actually processed.
                                progress.Reset();
                                progress.AddSteps(numProcessedChecks);                                
                                progress.AddStepsComplete(numProcessedChecks);
                            }
                            if (cancelToken.IsCancellationRequested)
                            {
                                return false;
                            }

                            return true;
                        }

                        return false;
                    }
                }
            }
            // Reached for a null index, an index not ready for documents or queries, or an
            // excluded folder.
            throw new Exception("An invalid directory was chosen for scanning!");
        }

        /// <summary>
        /// Example: 20000, true and D:\Work give "Getting content of more than 20000 files and
        /// directories in D:\Work".
        /// </summary>
        private static string GetNewScanUpdateMessage(int numItems, bool isLargeDir, string dirToScan)
        {
            string message = "Getting content of ";
            if (isLargeDir) { message += "more than "; }
            message += numItems + " files and directories in " + dirToScan;
            return message;
        }


        /// <summary>
        /// Called between steps of the walk. While paused, the content index is switched to
        /// ReadyForDocuments, and its previous status is restored after WaitForProcessingToContinue
        /// returns.
        /// </summary>
        private static void CheckForPausedProcess()
        {
            if (ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Pause)
            {
                IndexStatusTypes prevIndexStatus = SearchIndexManager.ContentIndex.IndexStatusType;

                SearchIndexManager.ContentIndex.IndexStatusType = IndexStatusTypes.ReadyForDocuments;
                WaitForProcessingToContinue();

                SearchIndexManager.ContentIndex.IndexStatusType = prevIndexStatus;
            }
        }

        /// <summary>
        /// Extracts one file and adds it to the index directly through AddItemToIndex instead of
        /// through a thread batch; unsupported, empty or unreadable files add nothing. No
        /// term-count override is set here, unlike the scan's handling of XLSX and ONE files.
        /// </summary>
        public static void AddContentForSingleFile(string fullFilePath, Item ralvotroItem, DataReference dataRef, IndexerFullTextFuzzy fullTextIndex, CancellationToken cancelToken)
        {
            IndexItemTypes indexItemType;
            bool allowLineBreakInserts = false;
            string fileExtension = null;
            string fileContent = GetFileContentAndType(fullFilePath, cancelToken, out indexItemType, out allowLineBreakInserts, out fileExtension); 

            if (!string.IsNullOrEmpty(fileContent))
            {
                IndexItem contentItem = new IndexItem(new SetItemHasIndexedContentDelegate(SetItemHasIndexedContentHandler));
                contentItem.DocID = ralvotroItem.InfoObjectId;
                contentItem.AllowLineBreakInserts = allowLineBreakInserts;
                contentItem.ItemText = fileContent;
                contentItem.IndexItemType = indexItemType;
                fullTextIndex.AddItemToIndex(contentItem, -1);
            }
        }

        /// <summary>
        /// Chooses an extractor by the file extension in upper case and returns its text. It
        /// returns null or empty for unsupported types, oversized or tab-heavy text files, and
        /// files whose extraction failed. The out values default to OfficeDocType and false, and
        /// fileExtension is returned so callers can apply per-type term limits.
        /// </summary>
        public static string GetFileContentAndType(string fullFilePath, CancellationToken cancelToken, out IndexItemTypes itemType, out bool allowLineBreakInserts, out string fileExtension)
        {
            fileExtension = StringParsing.ParseFileExtensionFromItemName(fullFilePath, false, false).ToUpperInvariant();

            String itemText = null;
            itemType = IndexItemTypes.OfficeDocType;
            allowLineBreakInserts = false;

            if (fileExtension == "DOCX")
            {
                // Word documents are the only type given WordDocType.
                itemText = DorneRix.Ralvotro.CommonTypes.FileOperationsCommon.GetWordOpenXMLDocFromFile(fullFilePath);
                itemType = IndexItemTypes.WordDocType;
            }
            else if (fileExtension == "PPTX")
            {
                itemText = GetPowerPointOpenXMLContentFromFile(fullFilePath, 0);
                itemType = IndexItemTypes.OfficeDocType;
            }
            else if (fileExtension == "XLSX")
            {
                // Reads only the first worksheet: up to LimitToTopNRowsExcel rows with text,
                // stopping early after ten consecutive rows without text.
                itemText = GetExcelOpenXMLContentFromFileSAX(fullFilePath, 10, ContentIndexSettings.LimitToTopNRowsExcel);
                itemType = IndexItemTypes.OfficeDocType;
            }
            else if (fileExtension == "PDF" || fileExtension == "DOC" || fileExtension == "PPT"
                || fileExtension == "ONE" || fileExtension == "HTM" || fileExtension == "HTML"
                || fileExtension == "MSG")
            {
                try
                {
                    // One filter reader handles all these formats and is the only branch that sets
                    // allowLineBreakInserts; an exception from construction or reading leaves
                    // itemText null.
                    FileFilterReader fileFilterReader = new FileFilterReader(fullFilePath, cancelToken);
                    try
                    {
                        itemText = fileFilterReader.ReadToEnd();
                        itemType = IndexItemTypes.OfficeDocType;
                        allowLineBreakInserts = true;
                    }
                    finally
                    {
                        //Always call FileFilterReader.Close. Otherwise you can get a thread deadlock.
                        fileFilterReader.Close();
                    }
                }
                catch (Exception)
                {

                }
            }
            else if (fileExtension == "RTF")
            {
                try
                {
                    string rawText = String.Empty;
                    // rtfBox is a Windows Forms control, so each access goes through Invoke, which
                    // runs the delegate on the control's thread and waits; itemText is therefore
                    // set before this method returns.
                    rtfBox.Invoke(new MethodInvoker(
                        delegate()
                        {
                            rtfBox.Text = String.Empty;
                        }));

                    try
                    {
                        // FileShare.ReadWrite lets the file be read while another process has it
                        // open for writing; a read failure leaves rawText empty and the method
                        // returns null.
                        using (var rtfFileStream = new FileStream(fullFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        using (var streamReader = new StreamReader(rtfFileStream))
                        {
                            rawText = streamReader.ReadToEnd();
                        }
                    }
                    catch { }


                    if (!string.IsNullOrEmpty(rawText))
                    {
                        rtfBox.Invoke(new MethodInvoker(
                            delegate()
                            {
                                // Assigning Rtf parses the markup, and Text then holds the plain
                                // text; an unparsable document throws, and the outer catch absorbs
                                // it.
                                rtfBox.Rtf = rawText;
                                if (!string.IsNullOrEmpty(rtfBox.Text))
                                {
                                    itemText = rtfBox.Text;
                                }
                            }));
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
                    FileInfo fileInfo = new FileInfo(fullFilePath);
                    long lenBytes = fileInfo.Length;
                    // Only text files of at most 10000 bytes are read; larger ones return null.
                    if (lenBytes <= 10000)
                    {
                        FileStream fileStream = new FileStream(fullFilePath, FileMode.Open, FileAccess.Read);
                        // UTF-8 is the default, and byte-order-mark detection switches to another
                        // Unicode encoding when one is present.
                        StreamReader fileText = new StreamReader(fileStream, UTF8Encoding.UTF8, true);
                        itemText = fileText.ReadToEnd();

                        // Starts true and is cleared when the tab test below matches, in which
                        // case the text is discarded.
                        bool containsSpreadSheetLikeData = true;

                        //Quickly check if the file is full of tab characters, throw it out...
                        int[] numTabs = new int[3];
                        int numLines = 0;
                        int charsCheckedAlready = 0;
                        string currChar = null;
                        // Scans at most about 600 characters or three line breaks, counting tabs
                        // per line in numTabs. Only "\r" advances the line, so a file with bare
                        // "\n" endings puts every tab in numTabs[0].
                        for (int charIndex = 0; charIndex < itemText.Length; charIndex++)
                        {
                            currChar = itemText.Substring(charIndex, 1);
                            if (currChar == "\t")
                            {
                                numTabs[numLines]++;
                            }
                            else if (currChar == "\r")
                            {
                                numLines++;

                                int nextCharIndex = charIndex + 1;
                                if (charIndex < itemText.Length - 1 && itemText.Substring(nextCharIndex, 1) == "\n")
                                {
                                    charIndex++;
                                }
                            }

                            //After 2 lines, stop (the files can still be to big if there are lines of thousands of words...)
                            if (numLines > 2 || charsCheckedAlready > 600)
                            {
                                break;
                            }
                            else
                            {
                                charsCheckedAlready++;
                            }

                        }

                        // Example: a first line with six tabs is dropped, and three first lines
                        // with two tabs each are dropped. A first line with three tabs followed by
                        // one with a single tab is kept, as is a one-line file with two tabs.
                        if ((numTabs[0] > 5) || (numTabs[0] > 0 &&
                            numTabs[0] == numTabs[1] && numTabs[1] == numTabs[2]))
                        {
                            containsSpreadSheetLikeData = false;
                        }

                        if (!containsSpreadSheetLikeData)
                        {
                            itemText = null;
                        }

                        fileText.Close();
                        fileStream.Close();
                    }
                }
                catch
                {

                }
            }

            // Null when no branch matched or extraction failed; the office branches can return an
            // empty string instead.
            return itemText;
        }

        /// <summary>
        /// Pending re-index requests for changed files, filled by AddContentUpdateItem during
        /// scans; the list is static and shared by every caller.
        /// </summary>
        public static List<IndexItem> ContentItemsToUpdate = new List<IndexItem>(100);

        /// <summary>
        /// Skips id 0 and empty text. The term override is applied only when it is 0 or more, so -1
        /// leaves the IndexItem default.
        /// </summary>
        public static void AddContentUpdateItem(uint infoObjectId, string newContent, IndexItemTypes itemType, bool allowLineBreakInserts, int getTopNTermsOverride)
        {
            if (infoObjectId > 0 && !string.IsNullOrEmpty(newContent))
            {
                IndexItem indexItem = new IndexItem(new SetItemHasIndexedContentDelegate(SetItemHasIndexedContentHandler));
                indexItem.DocID = infoObjectId;
                indexItem.AllowLineBreakInserts = allowLineBreakInserts;
                if (getTopNTermsOverride > -1) { indexItem.GetTopNTermsOverride = getTopNTermsOverride; }
                indexItem.ItemText = newContent;
                indexItem.IndexItemType = itemType;
                lock (lockObj)
                {
                    ContentItemsToUpdate.Add(indexItem);
                }
            }
        }

        /// <summary>
        /// Callback given to every IndexItem created here. An unknown id is ignored. Otherwise the
        /// modified time is set to now when requested, and then HasIndexedContent is set, which the
        /// next scan reads to decide whether a catalogued file needs content.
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

        /// <summary>
        /// Loops until the pause ends, returning at once if the state is not Pause on entry. While
        /// paused it keeps looping unless TerminateAllProcessing is set. After a switch to
        /// Continue, it keeps looping until three seconds have passed since the wait began.
        /// Example: paused one second and then continued, it returns at about three seconds; paused
        /// five seconds, it returns as soon as Continue is seen.
        /// </summary>
        private static void WaitForProcessingToContinue()
        {
            DateTime beginWaitTime = DateTime.Now;
            double secondsWaited = 0;
            
            if (ContentItemFeeder.ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Pause)
            {
                while ((GlobalsAkin.TerminateAllProcessing == false && ContentItemFeeder.ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Pause) ||
                    (ContentItemFeeder.ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Continue && secondsWaited < 3)
                    )
                {
                    // secondsWaited is measured from entry, not from the resume, so the
                    // three-second hold includes the time spent paused.
                    secondsWaited = DateTime.Now.Subtract(beginWaitTime).TotalSeconds;
                }
            }
        }

        /// <summary>
        /// Counts tabs and commas across the whole line and returns the larger count, or the comma
        /// count on a tie. Example: "a,b\tc,d" has two commas and one tab, so it returns 2; an
        /// empty line returns 0.
        /// </summary>
        public static int GetCommaOrTabCount(string line)
        {
            int numCommas = 0;
            int numTabs = 0;
            for (int charIndex = 0; charIndex < line.Length; charIndex++)
            {
                if (line.Substring(charIndex, 1) == "\t")
                {
                    numTabs++;
                }
                else if (line.Substring(charIndex, 1) == ",")
                {
                    numCommas++;
                }
            }

            if (numTabs > numCommas)
            {
                return numTabs;
            }
            else
            {
                return numCommas;
            }
        }

        /// <summary>
        /// Reads every worksheet with the document model, taking the first maxRows rows and the
        /// first maxColumns cells of each. It keeps only shared-string cells whose text does not
        /// parse as a number. An exception while reading ends extraction and returns the text
        /// gathered so far; a file that cannot be opened yields an empty string.
        /// </summary>
        public static string GetExcelOpenXMLContentFromFile(string fullFilePath, int maxRows, int maxColumns)
        {
            StringBuilder documentText = new StringBuilder(500);
            //Open the document for reading. If you want to edit, use true instead of false.
            try
            {
                using (SpreadsheetDocument mySpreadsheetDocument = SpreadsheetDocument.Open(fullFilePath, false))
                {
                    try
                    {
                        //Get the WorkbookPart, Worksheets, and relationships as needed. Find the string (Shared String Table)
                        WorkbookPart workbookPart = mySpreadsheetDocument.WorkbookPart;
                        SharedStringTablePart sstpart = workbookPart.GetPartsOfType<SharedStringTablePart>().FirstOrDefault();

                        //Iterate through each Worksheet
                        foreach (WorksheetPart worksheetPart in workbookPart.WorksheetParts)
                        {
                            // Only the first SheetData of each sheet is read; a sheet without one
                            // throws and ends extraction for the whole workbook.
                            SheetData sheetData = worksheetPart.Worksheet.Elements<SheetData>().First();
                            int currRow = 0;
                            foreach (DocumentFormat.OpenXml.Spreadsheet.Row r in sheetData.Elements<DocumentFormat.OpenXml.Spreadsheet.Row>())
                            {
                                int currCellIndex = 0;
                                bool appendedNoneDateCell = false;
                                if (currRow >= maxRows)
                                {
                                    break;
                                }

                                foreach (Cell c in r.Elements<Cell>())
                                {
                                    if (currCellIndex >= maxColumns)
                                    {
                                        break;
                                    }

                                    // The cell value of a shared-string cell is a position in the
                                    // shared string table, not the text itself.
                                    string cellText = c.CellValue != null ? c.CellValue.Text : null;
                                    if (!string.IsNullOrEmpty(cellText))
                                    {
                                        if (c.DataType == CellValues.SharedString)
                                        {
                                            string text = sstpart.SharedStringTable.ElementAt(Int32.Parse(cellText)).InnerText;
                                            //do not index numeric values

                                            double parsedNum;
                                            // Double.TryParse uses the current culture, so in a
                                            // culture with "." decimals, text such as "3.5" or
                                            // "1,234" counts as numeric and is not indexed.
                                            bool isParsableAsDouble = Double.TryParse(text, out parsedNum);

                                            if (!isParsableAsDouble)
                                            {
                                                documentText.Append(text + " ");
                                                appendedNoneDateCell = true;
                                            }
                                        }
                                    }

                                    currCellIndex++;
                                }

                                // A newline is added only after rows that contributed text, so
                                // empty rows leave no blank lines.
                                if (appendedNoneDateCell)
                                {
                                    //insert a new line after appending a text row, this improves search accuracy
                                    documentText.Append("\r\n");
                                }

                                currRow++;
                            }

                        }
                    }
                    catch
                    {
                        mySpreadsheetDocument.Dispose();
                    }
                }
            }
            catch (FileFormatException)
            {
            }
            catch (Exception)
            {

            }

            return documentText.ToString();
        }

        /// <summary>
        /// Streams only the first worksheet with OpenXmlReader instead of loading the whole sheet.
        /// Reading stops when maxRowsToCheck rows have started since the last row with text, or
        /// once maxRowsWithText text rows have been counted.
        /// </summary>
        public static string GetExcelOpenXMLContentFromFileSAX(string fullFilePath, int maxRowsToCheck, int maxRowsWithText)
        {
            StringBuilder documentText = new StringBuilder(500);
            //Open the document for reading. If you want to edit, use true instead of false.
            try
            {
                using (SpreadsheetDocument mySpreadsheetDocument = SpreadsheetDocument.Open(fullFilePath, false))
                {
                    try
                    {
                        //Get the WorkbookPart, Worksheets, and relationships as needed. Find the string (Shared String Table)
                        WorkbookPart workbookPart = mySpreadsheetDocument.WorkbookPart;
                        SharedStringTablePart sstpart = workbookPart.GetPartsOfType<SharedStringTablePart>().FirstOrDefault();

                        //Only the first Worksheet is read
                        WorksheetPart worksheetPart = workbookPart.WorksheetParts.First();

                        {
                            OpenXmlReader reader = OpenXmlReader.Create(worksheetPart);
                            bool appendedNewLine = false;
                            int currRowIndex = -1;
                            int currContentfulRowIndex = -1;
                            int numRowsContainingText = 0;
                            bool appendedNoneDateCell = false;
                            while (reader.Read())
                            {
                                if (reader.ElementType == typeof(Row) && !reader.IsEndElement)
                                {
                                    currRowIndex++;
                                    currContentfulRowIndex++;

                                    // A text row is counted, and its newline written, only when
                                    // the next row starts, so this check sees the count before the
                                    // previous row is added. Example with maxRowsToCheck 10: ten
                                    // rows without text after a text row are read, and the
                                    // eleventh row start ends the read.
                                    if (currContentfulRowIndex >= maxRowsToCheck || numRowsContainingText >= maxRowsWithText)
                                    {
                                        break;
                                    }
                                    appendedNewLine = true;
                                }

                                // Runs once per row start and closes the previous row. If that row
                                // added text, the text-row count rises, the gap counter restarts
                                // and a newline is written. The last row read gets no trailing
                                // newline.
                                if (appendedNewLine)
                                {
                                    if (appendedNoneDateCell)
                                    {
                                        //insert a new line after appending a text row, this improves search accuracy
                                        numRowsContainingText++;
                                        currContentfulRowIndex = 0;

                                        documentText.Append("\r\n");
                                    }
                                    appendedNewLine = false;
                                    appendedNoneDateCell = false;
                                }


                                if (reader.ElementType == typeof(Cell) && !reader.IsEndElement)
                                {
                                    OpenXmlElement element = reader.LoadCurrentElement();
                                    Cell c = element as Cell;
                                    // Only cells typed as shared strings are read; DataType is
                                    // checked for null first because untyped cells hold numbers.
                                    if (c != null && c.DataType != null && c.DataType == CellValues.SharedString)
                                    {
                                        string cellText = c.CellValue.Text;

                                        if (!string.IsNullOrEmpty(cellText))
                                        {
                                            // Int32.Parse turns the cell value into a position in
                                            // the shared string table, and ElementAt walks the
                                            // table to that position.
                                            string text = sstpart.SharedStringTable.ElementAt(Int32.Parse(cellText)).InnerText;
                                            //do not index pure numeric values
                                            double parsedNum;
                                            bool isParsableAsDouble = Double.TryParse(text, out parsedNum);

                                            if (!isParsableAsDouble)
                                            {                                                
                                                documentText.Append(text + " ");
                                                appendedNoneDateCell = true;
                                            }
                                        }

                                    }
                                }


                            }

                        }
                    }
                    catch
                    {
                        mySpreadsheetDocument.Dispose();
                    }
                }
            }
            catch (FileFormatException)
            {
            }
            catch (Exception)
            {

            }

            return documentText.ToString();
        }



        /// <summary>
        /// Collects text from every slide in slide-list order, trimming each text run and
        /// separating runs with spaces and slides with a newline. maxLength 0 means no limit. A
        /// positive limit is checked only before each slide, so the last slide read can push the
        /// text past it. A failure part way keeps the text already gathered.
        /// </summary>
        public static string GetPowerPointOpenXMLContentFromFile(string fullFilePath, int maxLength)
        {
            StringBuilder documentText = new StringBuilder(500);
            //Open the document for reading. If you want to edit, use true instead of false.
            try
            {
                using (PresentationDocument ppDoc = PresentationDocument.Open(fullFilePath, false))
                {
                    try
                    {
                        PresentationPart presentationPart = ppDoc.PresentationPart;
                        OpenXmlElementList slideIds = presentationPart.Presentation.SlideIdList.ChildElements;

                        for (int i = 0; i < slideIds.Count; i++)
                        {
                            if (maxLength > 0)
                            {
                                if (documentText.Length >= maxLength)
                                {
                                    break;
                                }
                            }

                            string relId = (slideIds[i] as SlideId).RelationshipId;
                            // The slide id's relationship id resolves the SlidePart that holds
                            // that slide's shapes.
                            SlidePart slide = (SlidePart)presentationPart.GetPartById(relId);
                            // Descendants finds every DrawingML text run on the slide, including
                            // runs nested in groups and tables.
                            IEnumerable<Drawing.Text> texts = slide.Slide.Descendants<Drawing.Text>();
                            foreach (Drawing.Text text in texts)
                            {
                                documentText.Append(text.Text.Trim() + " ");
                            }
                            documentText.Append("\r\n");
                        }
                    }
                    catch
                    {
                        ppDoc.Dispose();
                    }
                }
            }
            catch (FileFormatException)
            {
            }
            catch (Exception)
            {

            }
            return documentText.ToString();
        }

        #endregion
    }
}
