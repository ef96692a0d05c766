/*
 * Runs a full pass over the user's notes: the export utility writes every note to one XML file,
 * the file is patched and loaded, and each note element becomes an HTML file in the data directory
 * plus a data item under a built-in topic. ScanEverNote drives the pass. For each note it looks at
 * the stored item, its indexed flag and its modified time to decide whether to create the item,
 * rewrite its HTML file, batch its plain text for the full-text index, or queue it in
 * ContentItemsToUpdate through AddContentUpdateItem. CheckForPausedProcess runs between steps and
 * reads the synchronizer that ScanEverNote stores in a static field, so ScanEverNote must set it
 * before any pause check. The index batch for slot ThreadIndex is opened before the loop, ended
 * whenever MaxNumDocsBatchSize items pile up, and ended once more after the loop; then, when the
 * export was written and the pass not cancelled, every file in the data directory whose name was
 * not recorded during the pass is deleted.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.Engine.Data;
using DorneRix.Ralvotro.Engine.SearchIndexes;
using DorneRix.Ralvotro.ProcessManagement;
using DorneRix.Ralvotro.SearchMatch;
using DorneRix.Ralvotro.SearchMatch.FullTextSearch.Indexing;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.Engine.AutomatedScan.WebBrowsers_Other {
    /// <summary>
    /// Class to core Evernote data
    /// </summary>
    public static class EverNoteScanner {

        #region Constants

        /// <summary>
        /// The minimum pause scanning wait seconds
        /// </summary>
        public const double MinimumPauseWaitSeconds = 3;

        /// <summary>
        /// The maximum number of thread docs to batch
        /// </summary>
        public const int MaxNumDocsBatchSize = 10;

        /// <summary>
        /// Special thread constant for scanner processing
        /// </summary>
        public const int ThreadIndex = 0;

        #endregion Constants

        #region Data

        /// <summary>
        /// Shared pause signal for the current scan; it stays null until ScanEverNote assigns it,
        /// and CheckForPausedProcess and WaitForProcessingToContinue read it without a null check,
        /// so they only work once a scan has started.
        /// </summary>
        public static ProcessSynchronizer ScanProcessSynchronizer = null;

        /// <summary>
        /// Collects index items for notes whose export is newer than the stored item; only
        /// AddContentUpdateItem adds to it, and because the list is static, items from one scan
        /// stay next to those of later scans, as nothing in this class removes them.
        /// </summary>
        public static List<IndexItem> ContentItemsToUpdate = new List<IndexItem>(100);

        #endregion Data

        #region Public Methods

        /// <summary>
        /// Main method to scan and load the EverNote export data from a settings file
        /// </summary>
        public static void ScanEverNote(CancellationToken cancelToken,
            ScanSettings scanSettings,
            IndexerFullTextFuzzy fullTextIndex,
            ProgressOfProcess progress,
            ProcessSynchronizer setScanProgressSynchronizer) {

            // A cancellation requested before the scan starts throws OperationCanceledException
            // before any state is touched.
            cancelToken.ThrowIfCancellationRequested();

            // The same synchronizer is handed to the content index so that this scan and the index
            // see the same pause or continue state.
            ScanProcessSynchronizer = setScanProgressSynchronizer;
            SearchIndexManager.ContentIndex.ScanProcessSynchronizer = ScanProcessSynchronizer;

            string evernoteExportFileName = "EverNoteExport.xml";
            string evernoteDataDirPath = GlobalsAkin.AkinDataDirectoryPath + @"\EverNote";
            string evernoteExportFilePath = evernoteDataDirPath + @"\" + evernoteExportFileName;
            // The set holds every file name that must survive the cleanup at the end of the pass;
            // the export file's own name goes in first so that the cleanup never deletes it.
            HashSet<string> nodeFilesCreatedMap = new HashSet<string>();
            nodeFilesCreatedMap.Add(evernoteExportFileName);

            /* get and open the current topic for the scan.
             * My Evernote Data */
            InfoObjectRalvotro contextTopicItem = DataManager.Instance.GetRootTopicByName(BuiltInTopics.My_Evernote_Data.ToString());

            if (GlobalsAkin.TracingEnabled) {
                FileOperationsCommon.TraceOperation(DateTime.Now, "ScanEverNote method called.");
            }

            // All work happens only when a full-text index is given and it is Paused or
            // IndexingBusy; in any other state the method just traces its exit. This guard is also
            // what lets the later calls on fullTextIndex skip null checks.
            if (fullTextIndex != null) {

                if (fullTextIndex.IndexStatusType == IndexStatusTypes.Paused ||
                    fullTextIndex.IndexStatusType == IndexStatusTypes.IndexingBusy) {

                    // A pause requested before the scan begins blocks here until it is lifted.
                    CheckForPausedProcess();

                    string evernoteProgDirPath = GlobalsAkin.GetEverNoteENScriptDirPath();

                    // Check that all required paths are present
                    if (GlobalsAkin.TracingEnabled) {
                        FileOperationsCommon.TraceOperation(DateTime.Now, "Checking Evernote utility path and AKIN data directories.");
                    }

                    // The data directory is created before the utility checks, so it exists even
                    // when the scan gives up below.
                    if (!Directory.Exists(evernoteDataDirPath)) {
                        Directory.CreateDirectory(evernoteDataDirPath);
                    }

                    // Three checks in order: a configured path, an existing directory, and the
                    // utility's executable inside it; failing any of them returns without
                    // exporting. Only the first failure is traced under the tracing switch, while
                    // the other two are always traced.
                    if (string.IsNullOrEmpty(evernoteProgDirPath)) {

                        if (GlobalsAkin.TracingEnabled) {

                            FileOperationsCommon.TraceException(new Exception("A path for the Evernote utility was not found!"),
                                                        "Trapped in ScanEverNote");

                        }

                        return;

                    } else if (!Directory.Exists(evernoteProgDirPath)) {

                        FileOperationsCommon.TraceException(new Exception("The Evernote utility path does not exist: " + evernoteProgDirPath),
                                                    "Trapped in ScanEverNote");
                        return;

                    } else if (!File.Exists(evernoteProgDirPath + @"\ENScript.exe")) {

                        FileOperationsCommon.TraceException(new Exception("The Evernote utility ENScript.exe does not exist in path:" +
                                                                            evernoteProgDirPath + @"\ENScript.exe"),
                                                    "Trapped in ScanEverNote");
                        return;

                    }

                    if (GlobalsAkin.TracingEnabled) {
                        FileOperationsCommon.TraceOperation(DateTime.Now, "AKIN and Evernote directories were found and the Evernote utility exists.");
                    }

                    if (!string.IsNullOrEmpty(evernoteProgDirPath)) {

                        progress.UpdateMessage = "Scanning Evernote...";

                        // Delete existing Evernote export file
                        if (File.Exists(evernoteExportFilePath)) {

                            // The previous export is removed so that the existence check after the
                            // utility runs can only succeed on a file written by this run; a
                            // failed delete is traced and the scan goes on.
                            try {
                                File.Delete(evernoteExportFilePath);
                            } catch (Exception ex) {

                                FileOperationsCommon.TraceException(ex,
                                                            "Trapped in ScanEverNote");
                            }

                        }

                        // Generate Evernote export file
                        if (GlobalsAkin.TracingEnabled) {
                            FileOperationsCommon.TraceOperation(DateTime.Now, "Generating Evernote export file.");
                        }

                        // Make sure any existing export file is deleted before exporting a new one.
                        try {
                            if (File.Exists(evernoteExportFilePath)) {
                                File.Delete(evernoteExportFilePath);
                            }
                        } catch (Exception ex) {
                            FileOperationsCommon.TraceException(ex,
                                                        "Trapped in ScanEverNote",
                                                        "Could not delete existing Evernote export file.");

                        }

                        Process evernoteExportProcess = null;

                        // Runs the utility's exportNotes command with the /q argument "any:" and
                        // /f naming the output file; the path is wrapped in quotes so that spaces
                        // in the data directory path survive.
                        ProcessStarter.StartProcess(
                            "ENScript",
                            "exportNotes /q \"any:\" /f \"" + evernoteExportFilePath + "\"",
                            true,
                            ref evernoteExportProcess);

                        // Blocking until the utility exits makes sure the export file is complete
                        // before it is read below; the process handle is the one filled in through
                        // the ref argument.
                        evernoteExportProcess.WaitForExit();

                        if (GlobalsAkin.TracingEnabled) {
                            FileOperationsCommon.TraceOperation(DateTime.Now, "Evernote export file generation completed.");
                        }

                        // If export succeeded, read the notes export file
                        if (File.Exists(evernoteExportFilePath)) {

                            // A missing export file after the utility exits means the export
                            // produced nothing, and all note reading is skipped.
                            if (GlobalsAkin.TracingEnabled) {
                                FileOperationsCommon.TraceOperation(DateTime.Now, "Starting read Evernote export file.");
                            }

                            XmlDocument doc = new XmlDocument();
                            // With no resolver, XmlDocument.Load fetches no external DTDs or
                            // entities that the export may reference.
                            doc.XmlResolver = null;

                            // The export can contain the HTML entity &nbsp;, which plain XML does
                            // not predefine, so Load would fail on it; each variant is rewritten
                            // in the file itself to the numeric reference &#160; before loading.
                            // The full form comes first so that "&nbsp;" becomes "&#160;" in one
                            // step instead of leaving a stray "&" in front of a replaced "nbsp;".
                            List<KeyValuePair<string, string>> findAndRepChars = new List<KeyValuePair<string, string>>();
                            findAndRepChars.Add(new KeyValuePair<string, string>("&nbsp;", "&#160;"));
                            findAndRepChars.Add(new KeyValuePair<string, string>("nbsp;", "&#160;"));
                            findAndRepChars.Add(new KeyValuePair<string, string>("nbsp", "&#160;"));

                            FileOperationsCommon.ReplaceTextInTextFile(evernoteExportFilePath,
                                                                findAndRepChars);

                            try {
                                // A file that still fails to parse is traced and ends the scan;
                                // the return also skips the cleanup, so earlier HTML files stay.
                                doc.Load(evernoteExportFilePath);
                            } catch (Exception ex) {
                                FileOperationsCommon.TraceException(ex,
                                                            MethodBase.GetCurrentMethod().Name,
                                                            null,
                                                            true);
                                return;
                            }


                            // Get all XmlNodes named <note>
                            XmlNodeList notesList = doc.GetElementsByTagName("note");

                            //New section to add full text - start
                            if (scanSettings.ScanEvernoteContent) {
                                // Opens the first index batch on slot ThreadIndex, holding up to
                                // MaxNumDocsBatchSize documents; nothing is batched when content
                                // scanning is off.
                                fullTextIndex.StartBatchAddOnThread(ThreadIndex, MaxNumDocsBatchSize);
                            }

                            CheckForPausedProcess();
                            // New section to add full text - end

                            if (GlobalsAkin.TracingEnabled) {
                                if (notesList != null && notesList.Count > 0) {
                                    FileOperationsCommon.TraceOperation(DateTime.Now, "XML nodes found in export file.");
                                } else {
                                    FileOperationsCommon.TraceOperation(DateTime.Now, "No XML nodes were found in export file.");
                                }
                            }

                            // An export without note elements ends the scan here, which also skips
                            // the stale-file cleanup, so existing HTML files are kept.
                            if (notesList == null || notesList.Count == 0) {
                                FileOperationsCommon.TraceOperation(DateTime.Now, "No XML nodes were found in export file.");
                                return;
                            }

                            // Read each XmlNode
                            foreach (XmlNode node in notesList) {

                                // Pause checks run before each note and again before each child
                                // element, so a pause takes effect between fields and not only
                                // between notes.
                                CheckForPausedProcess();
                                progress.AddSteps(1);

                                if (GlobalsAkin.TracingEnabled) {
                                    FileOperationsCommon.TraceOperation(DateTime.Now, "Scanning new Evernote export XML node.");
                                }

                                //New section to add full text - start
                                if (scanSettings.ScanEvernoteContent) {
                                    // When the slot's batch is Complete or Ready, a new batch is
                                    // started on the same slot so that this note's text has an
                                    // open batch to join.
                                    if (fullTextIndex.ThreadBatches[ThreadIndex].BatchStatus == ThreadBatchStatusTypes.Complete ||
                                        fullTextIndex.ThreadBatches[ThreadIndex].BatchStatus == ThreadBatchStatusTypes.Ready) {
                                        fullTextIndex.StartBatchAddOnThread(ThreadIndex, MaxNumDocsBatchSize);
                                    }
                                }
                                //New section to add full text - end

                                cancelToken.ThrowIfCancellationRequested();

                                // Every field starts empty for each note, so values from one note
                                // never carry into the next.
                                string noteFilePath = null;
                                string noteFileName = null;
                                string noteTitle = null;
                                string noteContent = null;
                                string noteContentClean = null;
                                string noteCreateDate = null;
                                string noteKeyWords = null;

                                // Fallback times fifty years before now; they stay when the
                                // export's created or updated text is missing or does not parse,
                                // and a new item then receives them.
                                DateTime? noteCreatedDateTimeMin = DateTime.Now.AddYears(-50);
                                string noteModifiedDate = null;
                                DateTime? noteModifiedDateTimeMin = DateTime.Now.AddYears(-50);

                                if (cancelToken.IsCancellationRequested) break;

                                try {

                                    // A note element with no children is skipped, but it still
                                    // counts a progress step.
                                    if (node.ChildNodes != null &&
                                        node.ChildNodes.Count > 0) {

                                        if (GlobalsAkin.TracingEnabled) {
                                            FileOperationsCommon.TraceOperation(DateTime.Now, "Child attribute nodes found inside Evernote export XML node.");
                                        }

                                        // Iterate through XmlNode children to get its values
                                        foreach (XmlNode childNode in node.ChildNodes) {

                                            CheckForPausedProcess();
                                            if (cancelToken.IsCancellationRequested) break;

                                            // Children are matched by element name and unknown
                                            // ones are ignored. Tags are joined with commas and
                                            // any semicolon inside a tag becomes a comma, so tags
                                            // "red" and "a;b" give "red,a,b". If a title, content
                                            // or date element appears twice, the last one wins.
                                            switch (childNode.Name) {
                                                case "title":
                                                    noteTitle = childNode.InnerText;
                                                    break;
                                                case "content":
                                                    noteContent = childNode.InnerText;
                                                    break;
                                                case "created":
                                                    noteCreateDate = childNode.InnerText;
                                                    break;
                                                case "updated":
                                                    noteModifiedDate = childNode.InnerText;
                                                    break;
                                                case "tag":
                                                    if (!string.IsNullOrEmpty(noteKeyWords)) {
                                                        noteKeyWords += ",";
                                                    }
                                                    noteKeyWords += childNode.InnerText.Replace(";", ",");
                                                    break;
                                                default:
                                                    /* Do nothing */
                                                    break;
                                            }

                                        }

                                        if (GlobalsAkin.TracingEnabled) {
                                            FileOperationsCommon.TraceOperation(DateTime.Now, "Evernote export XML Node Title:" + noteTitle);
                                        }

                                        // Determine Title for the note
                                        if (cancelToken.IsCancellationRequested) break;

                                        // If all information regarding note has been retrieved, save note as HTML in separate file
                                        if (noteTitle != null &&
                                            !string.IsNullOrEmpty(noteTitle.Trim()) &&
                                            noteContent != null &&
                                            !string.IsNullOrEmpty(noteContent.Trim())) {

                                            // The title is trimmed and normalized with
                                            // doAllCapsForShortStrings set; this normalized form
                                            // names both the item and the HTML file.
                                            noteTitle = StringNormalization.NormalizeToTitleCaseLongString(noteTitle.Trim(), doAllCapsForShortStrings: true);

                                            if (GlobalsAkin.TracingEnabled) {
                                                FileOperationsCommon.TraceOperation(DateTime.Now, "Evaluating Evernote export node content.");
                                            }

                                            if (!string.IsNullOrEmpty(noteContent)) {
                                                // The XML declaration is dropped. noteContent keeps
                                                // its markup for the HTML file, while the regex
                                                // turns every tag, even one spanning lines, into a
                                                // space for the text to be indexed:
                                                // "<div>Hi<br/>there</div>" becomes " Hi there " and
                                                // then "Hi there" after Trim.
                                                noteContent = noteContent.Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", string.Empty);
                                                noteContentClean = Regex.Replace(noteContent, @"<(.|\n)*?>", " ");
                                                noteContentClean = noteContentClean.Trim();
                                            }

                                            // Get formatted created date for the file name
                                            if (!string.IsNullOrEmpty(noteCreateDate)) {

                                                DateTime? tempDateTimeCreated = ParseEverNoteDateTime(noteCreateDate);

                                                if (tempDateTimeCreated.HasValue) {
                                                    noteCreatedDateTimeMin = tempDateTimeCreated.Value;
                                                    // The file name is the normalized title, an
                                                    // underscore and the raw created text. The path is
                                                    // built only when that name has no directory
                                                    // separator or other character invalid in file names,
                                                    // so a title containing "/", "\" or ":" leaves
                                                    // noteFilePath null and the note gets no item or
                                                    // file below; a created text that does not parse
                                                    // also leaves the path null.
                                                    noteFileName = noteTitle + "_" + noteCreateDate + ".html";
                                                    if (IsFileNameWithoutDirectory(noteFileName) &&
                                                        noteFileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0) {
                                                        noteFilePath = evernoteDataDirPath + @"\" + noteFileName;
                                                    }
                                                }

                                            }

                                            if (!string.IsNullOrEmpty(noteModifiedDate)) {

                                                DateTime? tempDateTimeModified = ParseEverNoteDateTime(noteModifiedDate);
                                                if (tempDateTimeModified.HasValue) {
                                                    noteModifiedDateTimeMin = tempDateTimeModified.Value;
                                                }

                                            }

                                            // Add filename to HashSet
                                            try {
                                                #pragma warning disable CA1806
                                                // The name is recorded even when no path was built;
                                                // a HashSet<string> accepts a null name, which
                                                // matches no file. Recording it before the item work
                                                // means the note's file is kept even if a later step
                                                // fails.
                                                nodeFilesCreatedMap.Add(noteFileName);
                                                #pragma warning restore CA1806
                                            } catch (Exception ex) {
                                                FileOperationsCommon.TraceException(ex,
                                                                "ScanEverNote method");
                                                continue;
                                            }

                                            if (!string.IsNullOrEmpty(noteFilePath)) {

                                                bool shouldUpdateContent = false;
                                                bool shouldIndexContent = false;

                                                Item akinItem = null;
                                                DataReference dataRef = null;

                                                // Check if a note with matching title exists
                                                if (DataManager.Instance.DataRefsByNameOrPathDict.TryGetValue(
                                                        new AkinString(noteFilePath),
                                                        out dataRef)) {
                                                    // Items are found by their full HTML path, which
                                                    // ties a note to an item through title plus created
                                                    // text; a renamed note gets a new file and item, and
                                                    // its old file name is no longer recorded, so the
                                                    // cleanup removes that file.
                                                    akinItem = dataRef.AsItem();
                                                }

                                                if (GlobalsAkin.TracingEnabled) {
                                                    FileOperationsCommon.TraceOperation(DateTime.Now, "Evernote export node index existence.");
                                                }

                                                if (akinItem != null) {

                                                    // Marks the found item as seen in this scan.
                                                    akinItem.IsFromScan = true;

                                                    // An item whose content was never indexed is indexed
                                                    // again regardless of dates; otherwise only a newer
                                                    // modified time counts as a change.
                                                    if (!dataRef.HasIndexedContent) {

                                                        shouldIndexContent = true;

                                                    } else {

                                                        // If the tag Modified date exists and is less than its Import Index DateTime Modified date
                                                        if (akinItem.ModifiedDateTime.HasValue) {
                                                            // An update needs the export's updated time to be
                                                            // strictly later and to differ in its default
                                                            // ToString text, so times that print the same count
                                                            // as unchanged. A stored item without a modified
                                                            // time is never updated, and the fallback time fifty
                                                            // years back is never later, so an unparseable
                                                            // updated text causes no update.
                                                            int modDateTimeComparison = noteModifiedDateTimeMin.Value.CompareTo(akinItem.ModifiedDateTime.Value);

                                                            if (modDateTimeComparison > 0 && noteModifiedDateTimeMin.Value.ToString() !=
                                                                    akinItem.ModifiedDateTime.Value.ToString()) {
                                                                shouldUpdateContent = true;
                                                            }

                                                        }

                                                    }

                                                    // If node keywords are not empty, append to existing InfoObject keywords and save to DB
                                                    if (!string.IsNullOrEmpty(noteKeyWords)) {

                                                        // The note's tags not already in the stored
                                                        // keywords are appended with a comma between them on
                                                        // every scan that finds the item, and the item is saved;
                                                        // stored "work" plus tags "red,blue" gives "work,red,blue".
                                                        // A failed save is only traced.
                                                        akinItem.KeyWords = MergeKeyWords(akinItem.KeyWords, noteKeyWords);

                                                        UpdateInfoObjectResult result = DataManager.Instance.UpdateInfoObject(akinItem,
                                                                                                                                ToDoDeadlineTypes.NoToDoAndNoDeadline,
                                                                                                                                false,
                                                                                                                                false,
                                                                                                                                savePropertiesToFile: false);

                                                        if (!result.Success) {

                                                            Exception exInner = new Exception("Could not update InfoObject for Evernote Keyword Tags");

                                                            FileOperationsCommon.TraceException(exInner, "Trapped in ScanEverNote.");

                                                        }
                                                    }
                                                } else {
                                                    // Create new InfoObject instance, set its values and save to database.

                                                    CheckForPausedProcess();

                                                    // A new item carries the title, the HTML path, the
                                                    // parsed or fallback times and any tags, and is
                                                    // flagged as coming from a scan.
                                                    Item tempEvernoteFile = new Item(0, noteTitle);
                                                    tempEvernoteFile.FilePath = noteFilePath;
                                                    tempEvernoteFile.IsFromScan = true;
                                                    tempEvernoteFile.FileExtension = "HTML";
                                                    tempEvernoteFile.IsEvernote = true;
                                                    tempEvernoteFile.CreateDateTime = noteCreatedDateTimeMin;
                                                    tempEvernoteFile.ModifiedDateTime = noteModifiedDateTimeMin;

                                                    if (!string.IsNullOrEmpty(noteKeyWords)) {
                                                        tempEvernoteFile.KeyWords = noteKeyWords;
                                                    }

                                                    // Add to relations of InfoObject
                                                    string cPath = contextTopicItem.ContextPath + "\\" + tempEvernoteFile.CurrentValue;
                                                    // The relation makes the new item a member of the
                                                    // built-in topic; its context path is the topic's
                                                    // context path, a backslash and the item's value, so
                                                    // topic path P and title "Plan" give "P\Plan".
                                                    RelationMemberOfTopic relationMemberOfTopic = new RelationMemberOfTopic(0,
                                                                                                                            RelationTypes.MemberOf,
                                                                                                                            tempEvernoteFile,
                                                                                                                            contextTopicItem,
                                                                                                                            cPath,
                                                                                                                            false,
                                                                                                                            false,
                                                                                                                            contextTopicItem.ContextRelationId);

                                                    relationMemberOfTopic.IsFirstRelation = false;

                                                    tempEvernoteFile.Relations.Add(relationMemberOfTopic);

                                                    // Adding waits until any database save in progress
                                                    // has finished.
                                                    if (DataManager.Instance.SavingDatabase) {
                                                        DataManager.Instance.WaitForDatabaseSaveToComplete();
                                                    }

                                                    AddInfoObjectResult addResult = DataManager.Instance.AddInfoObject(tempEvernoteFile);

                                                    // The returned item and data reference take the
                                                    // place of the nulls, so the file step, null check
                                                    // and indexing below work the same for new and
                                                    // existing notes; a new note is always indexed.
                                                    akinItem = (Item)addResult.InfoObject;
                                                    dataRef = (DataReference)addResult.DataReferenceObject;

                                                    shouldIndexContent = true;

                                                }

                                                // Create Note file
                                                if (shouldUpdateContent || shouldIndexContent) {

                                                    // Create text file for note
                                                    try {

                                                        if (GlobalsAkin.TracingEnabled) {
                                                            FileOperationsCommon.TraceOperation(DateTime.Now, "Creating Evernote export node unique html file.");
                                                        }

                                                        // The file is written only for new, never-indexed or
                                                        // newer notes, so unchanged notes keep the file from
                                                        // an earlier pass. FileMode.Create truncates an old
                                                        // copy and FileShare.Read lets readers open it
                                                        // meanwhile. The content still carries its markup,
                                                        // and the path joins the same directory and name as
                                                        // noteFilePath.
                                                        FileStream fileStream = new FileStream(evernoteDataDirPath + @"\" + noteFileName, FileMode.Create, FileAccess.Write, FileShare.Read);
                                                        StreamWriter writeStream = new StreamWriter(fileStream);

                                                        writeStream.Write(noteContent);
                                                        writeStream.Flush();
                                                        fileStream.Flush();
                                                        fileStream.Close();
                                                    } catch { throw; }

                                                }

                                                // A missing item is thrown as an exception; the
                                                // per-note catch below traces it and the loop moves
                                                // on, so only this note is skipped.
                                                if (akinItem == null) {

                                                    // File object for index service not present
                                                    Exception exInner = new Exception("akinItem should not be null!");
                                                    FileOperationsCommon.TraceException(exInner,
                                                                                "Trapped in ScanEverNote.",
                                                                                addHappyFace: true);

                                                    throw exInner;

                                                }

                                                // Both index paths tag the text with the same item
                                                // type and line-break setting.
                                                IndexItemTypes indexItemType = IndexItemTypes.EverNoteContent;
                                                bool allowLineBreakInserts = false;

                                                // Update Note Content
                                                if (shouldUpdateContent && scanSettings.ScanEvernoteContent) {

                                                    if (GlobalsAkin.TracingEnabled) {
                                                        FileOperationsCommon.TraceOperation(DateTime.Now, "Updating Evernote export node content.");
                                                    }

                                                    // For a changed note the plain text is not batched;
                                                    // it is queued in ContentItemsToUpdate through
                                                    // AddContentUpdateItem, with a top-terms override of
                                                    // 500, or 0 when the setting to take all content is
                                                    // on.
                                                    string newContent = noteContentClean;

                                                    if (!string.IsNullOrEmpty(newContent)) {

                                                        int getTopNTermsOverride = 500;

                                                        if (ContentIndexSettings.GetAllOneNoteAndEvernoteContent) {
                                                            getTopNTermsOverride = 0;
                                                        }

                                                        AddContentUpdateItem(akinItem.InfoObjectId,
                                                                                                    newContent,
                                                                                                    indexItemType,
                                                                                                    allowLineBreakInserts,
                                                                                                    getTopNTermsOverride);
                                                    }

                                                } else if (shouldIndexContent && scanSettings.ScanEvernoteContent) {

                                                    if (GlobalsAkin.TracingEnabled) {
                                                        FileOperationsCommon.TraceOperation(DateTime.Now, "Indexing new Evernote export node content.");
                                                    }

                                                    string indexContent = noteContentClean;

                                                    if (!string.IsNullOrEmpty(indexContent)) {

                                                        // New or never-indexed text joins the open batch for
                                                        // slot ThreadIndex. The item gets the handler so the
                                                        // index can report the indexed state back by id, and
                                                        // the data reference is marked as indexed at once,
                                                        // before the batch is ended.
                                                        IndexItem fileIndexItem = new IndexItem(SetItemHasIndexedContentHandler);

                                                        //This is needed so that we can set the HasIndexedContent after save of the content index.
                                                        fileIndexItem.DocID = akinItem.InfoObjectId;

                                                        fileIndexItem.AllowLineBreakInserts = allowLineBreakInserts;
                                                        fileIndexItem.ItemText = indexContent;
                                                        fileIndexItem.IndexItemType = indexItemType;
                                                        fileIndexItem.GetTopNTermsOverride = 500;

                                                        if (ContentIndexSettings.GetAllOneNoteAndEvernoteContent) {
                                                            fileIndexItem.GetTopNTermsOverride = 0;
                                                        }

                                                        fullTextIndex.AddBatchItems(new List<IndexItem>() { fileIndexItem }, ThreadIndex);

                                                        dataRef.HasIndexedContent = true;

                                                    }
                                                }

                                                // Once the open batch holds MaxNumDocsBatchSize
                                                // items it is ended with a timeout of -1; the next
                                                // note then starts a new batch at the status check
                                                // near the top of the loop.
                                                if (scanSettings.ScanEvernoteContent &&
                                                    fullTextIndex.ThreadBatches[ThreadIndex].ItemsToIndex.Count >= MaxNumDocsBatchSize) {
                                                    int timeOut = -1;
                                                    fullTextIndex.EndBatchAddOnThread(ThreadIndex, timeOut);
                                                }
                                            }
                                        }
                                    }

                                } catch (Exception ex) {
                                    // Any exception while handling a note, including one from a
                                    // short date string, is traced and the loop goes on with the
                                    // next note.
                                    FileOperationsCommon.TraceException(ex,
                                                                "Trapped in ScanEverNote");
                                }

                                // A progress step is counted for every note, including skipped and
                                // failed ones, because it sits outside the try.
                                progress.AddStepsComplete(1);
                            }

                            //New section to add full text - start
                            if (scanSettings.ScanEvernoteContent) {
                                // Items left in a batch smaller than MaxNumDocsBatchSize are ended
                                // here, so the last partial batch also reaches the index.
                                if (fullTextIndex.ThreadBatches[ThreadIndex].ItemsToIndex.Count > 0) {
                                    int timeOut = -1;
                                    fullTextIndex.EndBatchAddOnThread(ThreadIndex, timeOut);
                                }
                            }
                            //New section to add full text - end
                        }

                        // Delete Note files which do not exist inside Evernote export file any more
                        string[] existingEvernoteFiles = Directory.GetFiles(evernoteDataDirPath);

                        // DO NOT DELETE if error occurs. Evernote file could not have actually been deleted.
                        if (existingEvernoteFiles != null && existingEvernoteFiles.Length > 0 &&
                            File.Exists(evernoteExportFilePath) && !cancelToken.IsCancellationRequested) {
                            // Only the top level of the data directory is listed, and only file
                            // names are compared. Any file whose name was not recorded is deleted:
                            // notes gone from the export, notes without title or content, and
                            // notes whose created text did not parse. A failed delete is ignored.
                            for (int i = 0; i < existingEvernoteFiles.Length; i++) {

                                string tmpFileName = Path.GetFileName(existingEvernoteFiles[i]);

                                if (!nodeFilesCreatedMap.Contains(tmpFileName)) {

                                    try {

                                        File.Delete(existingEvernoteFiles[i]);

                                    } catch (Exception) { }

                                }
                            }
                        }
                    }

                    // Writes out any buffered trace output before the method ends.
                    Trace.Flush();
                }
            }
            if (GlobalsAkin.TracingEnabled) {
                FileOperationsCommon.TraceOperation(DateTime.Now, "ScanEverNote method exited.", true);
            }

        }

        /// <summary>
        /// Queues an update index item; an id of 0 or empty text is ignored. The override is set
        /// only when it is above -1, so the default -1 keeps whatever IndexItem starts with, while
        /// the 500 or 0 passed from ScanEverNote is always applied.
        /// </summary>
        public static void AddContentUpdateItem(uint infoObjectId, string newContent, IndexItemTypes itemType, bool allowLineBreakInserts, int getTopNTermsOverride = -1) {

            if (infoObjectId > 0 && !string.IsNullOrEmpty(newContent)) {

                // Create an item to index
                IndexItem fileIndexItem = new IndexItem(SetItemHasIndexedContentHandler);
                //This is needed so that we can set the HasIndexedContent after save of the content index.
                fileIndexItem.DocID = infoObjectId;
                fileIndexItem.AllowLineBreakInserts = allowLineBreakInserts;

                if (getTopNTermsOverride > -1) {
                    fileIndexItem.GetTopNTermsOverride = getTopNTermsOverride;
                }

                fileIndexItem.ItemText = newContent;
                fileIndexItem.IndexItemType = itemType;

                ContentItemsToUpdate.Add(fileIndexItem);
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Event handler to set the has indexed content field.
        /// </summary>
        /// <param name="infoObjectId"></param>
        /// <param name="hasIndexedContent"></param>
        private static void SetItemHasIndexedContentHandler(uint infoObjectId, bool hasIndexedContent, bool updateModifiedDate) {
            DataReference dataRef = null;
            // Called back with an item id; for a known id the data reference gets the reported
            // indexed flag and, if asked, a modified time of now. Unknown ids are ignored.
            if (DataManager.Instance.DataRefsByIdDict.TryGetValue(infoObjectId, out dataRef)) {
                // We want to force the modified date so that we can order things by what the user perceives as recently indexed. (Instead of the last time the user actually modified the DataReference properties in AKIN.)
                if (updateModifiedDate) {
                    dataRef.ModifiedDateTime = DateTime.Now;
                }
                dataRef.HasIndexedContent = hasIndexedContent;
            }
        }

        /// <summary>
        /// When the synchronizer says Pause, the content index shows Paused for the wait and then
        /// gets back exactly the status it had before; any other state returns at once.
        /// </summary>
        private static void CheckForPausedProcess() {
            /* Check if scanning paused */
            if (ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Pause) {
                IndexStatusTypes originalIndexStatus = SearchIndexManager.ContentIndex.IndexStatusType;
                SearchIndexManager.ContentIndex.IndexStatusType = IndexStatusTypes.Paused;
                WaitForProcessingToContinue();
                SearchIndexManager.ContentIndex.IndexStatusType = originalIndexStatus;
            }
        }

        /// <summary>
        /// Loops on the clock without sleeping. It leaves a pause once the state changes or
        /// GlobalsAkin.TerminateAllProcessing is set, but after a switch to Continue it keeps
        /// looping until at least MinimumPauseWaitSeconds have passed since the call. A pause
        /// lifted after one second still waits until the three-second mark, while one lifted after
        /// five seconds returns at once.
        /// </summary>
        private static void WaitForProcessingToContinue() {

            DateTime startTime = DateTime.Now;
            double pauseTimeSecs = 0;

            if (ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Pause) {

                while ((!GlobalsAkin.TerminateAllProcessing &&
                        ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Pause) ||
                        (ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Continue &&
                         pauseTimeSecs < MinimumPauseWaitSeconds)) {

                    // This is important so that the index creator thread does not see us in a hung state.
                    pauseTimeSecs = DateTime.Now.Subtract(startTime).TotalSeconds;
                }

            }
        }

        /// <summary>
        /// True only for a non-empty name with neither the directory separator nor the alternate
        /// one; on Windows "Plan_x.html" passes while "A/B_x.html" and "A\B_x.html" fail, which
        /// keeps note files directly inside the data directory.
        /// </summary>
        private static bool IsFileNameWithoutDirectory(string fileName) {
            return !string.IsNullOrEmpty(fileName) &&
                   fileName.IndexOfAny(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }) < 0;
        }

        /// <summary>
        /// Appends to the comma-separated existing keywords each added keyword not already present.
        /// </summary>
        private static string MergeKeyWords(string existing, string added) {
            if (string.IsNullOrEmpty(existing)) {
                return added;
            }
            List<string> keyWords = new List<string>(existing.Split(','));
            foreach (string keyWord in added.Split(',')) {
                if (!keyWords.Contains(keyWord)) {
                    keyWords.Add(keyWord);
                }
            }
            return string.Join(",", keyWords);
        }

        /// <summary>
        /// Reads fixed positions: characters 0 to 7 give a four-digit year and two-digit month and
        /// day, character 8 is skipped, and characters 9 to 14 give hour, minute and second. These
        /// are rebuilt as "year-month-day hour:minute:second" and converted with the current
        /// culture. Text that fails to convert is traced and gives null, but text shorter than 15
        /// characters makes Substring throw before the try, so that exception reaches the caller.
        /// </summary>
        private static DateTime? ParseEverNoteDateTime(string dateStr) {

            DateTime? result = null;

            string noteCreateDate = dateStr.Substring(0, 8);
            string noteCreateTime = dateStr.Substring(9, 6);

            // Create variables from date and time strings
            string noteYear = noteCreateDate.Substring(0, 4);
            string noteMonth = noteCreateDate.Substring(4, 2);
            string noteDay = noteCreateDate.Substring(6, 2);

            string noteHour = noteCreateTime.Substring(0, 2);
            string noteMinute = noteCreateTime.Substring(2, 2);
            string noteSecond = noteCreateTime.Substring(4, 2);

            // Build full created date as C# format
            try {
                result = Convert.ToDateTime(noteYear + "-" + noteMonth + "-" + noteDay + " " + noteHour + ":" + noteMinute + ":" + noteSecond);
            }
            catch (Exception exInner) {

                FileOperationsCommon.TraceException(exInner,
                                            "Trapped in ParseEverNoteDateTime");
            }

            return result;
        }

        #endregion Private Methods
    }
}
