/*
 * Brings mail, task, note and calendar items from two cache files into DataManager as scanned
 * items, and feeds their text and keywords to the search indexes in SearchIndexManager.
 * ReadInNewEmailsFromFile loads serialized EmailItemAkin records from NMAIL.akn.
 * GetOutlookEmailFromSerializedFile walks the main cache file record by record through
 * ReadOutlookCacheFileRecordFromStream, adds each item, batches its text into ContentIndex per
 * thread, and adds sender/recipient keywords to EmailSenderReceiverSearchIndex. Items that
 * AddInfoObject reports as superseded deleted copies are dropped by rewriting the cache through
 * BuildNewCacheFileRemovingSpecificEmails. Damage near the end of the file goes to
 * RepairOutlookContentFile, and other damage queues a rebuild scan job.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.ServiceModel;
using System.Windows.Forms;
using System.IO;
using DorneRix.Ralvotro.ProcessManagement;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.Ralvotro.CommonOperationsAndControls;
using DorneRix.Ralvotro.WCFSharedContracts;
using DorneRix.Ralvotro.SearchMatch.FullTextSearch.Indexing;
using DorneRix.Ralvotro.Engine.SearchIndexes;
using DorneRix.Ralvotro.Engine.Data;


namespace DorneRix.Ralvotro.Engine.AutomatedScan
{
    public sealed partial class ScanManager 
    {   
        /// <summary>
        /// Returns true both when NMAIL.akn is missing and when every record in it was added;
        /// returns false after any exception. The file is deleted only after the whole loop
        /// completes, so on failure it stays in place and the next call reads it again from the
        /// start.
        /// </summary>
        public bool ReadInNewEmailsFromFile()
        {
            try
            {
                // The file sits directly under the data directory path, joined with a backslash.
                string newEmailFilePath = GlobalsAkin.AkinDataDirectoryPath + @"\NMAIL.akn";

                if (File.Exists(newEmailFilePath) == true)
                {
                    // FileShare.None opens the file exclusively, so no other process can open it
                    // while it is being read.
                    FileStream fs = new FileStream(newEmailFilePath, FileMode.Open, FileAccess.Read, FileShare.None);
                    BinaryReader br = new BinaryReader(fs);
                    
                    try
                    {
                    // Each pass reads one whole serialized email; the loop ends once fewer than
                    // two bytes remain past the current position.
                    while (br.BaseStream.Position < br.BaseStream.Length - 1)
                    {
                        // Adding items while the database is being saved is not allowed here, so
                        // the scan pauses, blocks until the save finishes, then resumes before
                        // reading the next record.
                        if (DataManager.Instance.SavingDatabase)
                        {
                            PauseProcessing();
                            DataManager.Instance.WaitForDatabaseSaveToComplete();
                            ResumeProcessing();
                        }

                        // When the synchronizer is in PauseResume mode the loop blocks here
                        // between records rather than mid-record.
                        if (this.ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.PauseResume)
                        {
                            WaitForProcessingToContinue();
                        }

                        // The constructor values are overwritten by DeserializeFromStream, which
                        // reads the next record from the current stream position.
                        EmailItemAkin newEmail = new EmailItemAkin(0,string.Empty,string.Empty,string.Empty,string.Empty);
                        newEmail.DeserializeFromStream(br);
                        // Relations always start as an empty list, whatever deserializing set, and
                        // the item is marked as coming from a scan.
                        newEmail.Relations = new List<Relation>();
                        newEmail.IsFromScan = true;

                        // The last-read folder entry id, entry id and folder index are overwritten
                        // for every record, so after the loop they describe the last email in the
                        // file.
                        DataManager.Instance.AddInfoObject(newEmail);                        
                        DataManager.Instance.EntryIdOfLastOutlookEmailFolderRead = newEmail.OutlookFolderEntryId;
                        DataManager.Instance.EntryIdOfLastOutlookEmailRead = newEmail.OutlookEntryId;
                        DataManager.Instance.IndexOfLastOutlookEmailRead = newEmail.OutlookFolderItemIndex;
                    }
                    }
                    finally
                    {
                        // The reader and stream must be closed before File.Delete, since the file was
                        // opened with FileShare.None.
                        br.Close();
                        fs.Close();
                    }
                    File.Delete(newEmailFilePath);
                }

                return true;
            }
            catch (Exception ex)
            {
                // Failures are traced with the method name and product version and swallowed; the
                // caller sees only the false return.
                FileOperationsCommon.TraceException(ex, "Trapped in " + System.Reflection.MethodBase.GetCurrentMethod().Name, "", true, Globals.ProductVersion);
            }

            return false;
        }

        /// <summary>
        /// Reads only the five header bytes of a cache file: an Int32 record count followed by a
        /// Boolean written-successfully flag. The ready file takes priority; the plain cache file
        /// is read only when the ready file does not exist. A missing or zero-length file returns
        /// the object as constructed.
        /// </summary>
        public EmailCacheFileInfo GetEmailCacheFileInfo()
        {
            EmailCacheFileInfo outEmailCacheFileInfo = new EmailCacheFileInfo();

            // When the ready file exists but is empty, the plain cache file is not checked,
            // because the else branch is skipped.
            if (File.Exists(EmailCacheFileReadyPath) == true)
            {                
                FileInfo fileInfo = new FileInfo(EmailCacheFileReadyPath);
                if (fileInfo.Length > 0)
                {
                    FileStream fs = null;
                    BinaryReader br = null;

                    try
                    {
                        // This constructor shares the file for reading only, so opening fails
                        // while another process holds it open for writing, which lands in the
                        // outer catch.
                        fs = new FileStream(EmailCacheFileReadyPath, FileMode.Open, FileAccess.Read);
                        br = new BinaryReader(fs);

                        // A header that cannot be read, such as a file shorter than five bytes,
                        // leaves the count and flag as they were, and FileInUse stays false.
                        try
                        {
                            outEmailCacheFileInfo.CountOfRecords = br.ReadInt32();
                            outEmailCacheFileInfo.WrittenSuccessfully = br.ReadBoolean();
                        }
                        catch { } //assume file is corrupt if exception caught while reading content.

                        br.Close();
                        fs.Close();
                    }
                    catch
                    {
                        // Any failure to open the file is reported as the file being in use rather
                        // than as corruption.
                        outEmailCacheFileInfo.FileInUse = true;
                    }
                    finally
                    {
                        // The finally block closes the reader and stream again; closing twice is
                        // tolerated, and the empty catches keep a close failure from hiding the
                        // result.
                        if (br != null)
                        {
                            try { br.Close(); }
                            catch { }
                        }

                        if (fs != null)
                        {
                            try { fs.Close(); }
                            catch { }
                        }
                    }
                }
            }
            else if (File.Exists(EmailCacheFilePath) == true)
            {
                // Same header read as above, applied to the plain cache file path.
                FileInfo fileInfo = new FileInfo(EmailCacheFilePath);
                if (fileInfo.Length > 0)
                {
                    FileStream fs = null;
                    BinaryReader br = null;

                    try
                    {
                        fs = new FileStream(EmailCacheFilePath, FileMode.Open, FileAccess.Read);
                        br = new BinaryReader(fs);

                        try
                        {
                            outEmailCacheFileInfo.CountOfRecords = br.ReadInt32();
                            outEmailCacheFileInfo.WrittenSuccessfully = br.ReadBoolean();
                        }
                        catch { } //assume file is corrupt if exception caught while reading content.

                        br.Close();
                        fs.Close();
                    }
                    catch
                    {
                        outEmailCacheFileInfo.FileInUse = true;
                    }
                    finally
                    {
                        if (br != null)
                        {
                            try { br.Close(); }
                            catch { }
                        }

                        if (fs != null)
                        {
                            try { fs.Close(); }
                            catch { }
                        }
                    }
                }
            }

            // Callers tell the cases apart by the fields: FileInUse for an open failure,
            // WrittenSuccessfully false for an unfinished or unreadable header.
            return outEmailCacheFileInfo;
        }

        /// <summary>
        /// Copies everything from the stream's current position to its end into a new array, in
        /// chunks of bufferSize bytes. The br parameter is not read. At end of stream the result is
        /// an empty array; with a bufferSize of zero the first Read returns 0 and the result is
        /// also empty.
        /// </summary>
        private byte[] ReadStreamBytesToArrayFromCurrentPosition(Stream s, BinaryReader br, int bufferSize)
        {
            byte[] buffer = new byte[bufferSize];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                // Read may return fewer bytes than asked, so only the count actually read is
                // written each time.
                while ((read = s.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Reads the whole cache file at filePath into memory and adds each valid record as an
        /// item, optionally indexing its content on this thread's batch (threadIndex) in
        /// ContentIndex. NumDocsAdded and TotalBytesAdded are shared with other callers by ref and
        /// updated atomically. Returns false when the file is missing, when its header says it was
        /// not written successfully, or on an unexpected exception; cancellation is rethrown. A
        /// header with the flag true and a count of zero processes nothing and returns true.
        /// </summary>
        private bool GetOutlookEmailFromSerializedFile(Dictionary<uint, string> documentIdToPathMapDict, 
                                                       string filePath, 
                                                       int threadIndex, 
                                                       ScanSettings scanSettings,
                                                       ProgressOfProcess progress, 
                                                       Int32 MaxNumDocsBatchSize,                                                        
                                                       Int32 topNTermsLimit,
                                                       ref int NumDocsAdded, 
                                                       ref Int64 TotalBytesAdded,
                                                       bool doGCCollect)
        {
            // rtnVal turns true once the first cancellation check passes and is cleared only by
            // the failure paths below.
            bool rtnVal = false;

            try
            {
                // The token is checked here and again before each content add, so a cancelled scan
                // does no file work.
                CancellationToken cancelToken = scanSettings.CancelToken;

                cancelToken.ThrowIfCancellationRequested();

                rtnVal = true;
                
                // The content index is given this scan's synchronizer so that its own work pauses
                // and resumes with the scan.
                if (SearchIndexManager.ContentIndex != null)
                {
                    SearchIndexManager.ContentIndex.ScanProcessSynchronizer = this.scanProcessSynchronizer;
                }

                Int64 currFileCacheStreamPos = -1;
                Int64 totalFileCacheStreamLength = 0;
                bool possibleCorruptFilePositionError = false;
                bool foundCorruption = false;

                // Collects the entry ids that AddInfoObject reports as earlier instances now
                // deleted; those records are removed from the cache file after the loop.
                HashSet<string> deletedItemEntryIdsHashSet = new HashSet<string>();

                bool wasStartedEmailFullTextIndex = false;
                bool wasStartedEmailSenderReceiverIndex = false;
                bool builtNewCacheFile = false;
                string strTempFilePath = string.Empty;
                int numProcessedSuccess = 0;

                // A batch is opened up front only when the index can accept writes; later items
                // reopen one as needed.
                if (SearchIndexManager.ContentIndex != null)
                {
                    if (SearchIndexManager.ContentIndex.IndexStatusType == IndexStatusTypes.WriteOnly ||
                        SearchIndexManager.ContentIndex.IndexStatusType == IndexStatusTypes.ReadWrite)
                    {
                        SearchIndexManager.ContentIndex.StartBatchAddOnThread(threadIndex, MaxNumDocsBatchSize);
                    }
                }

                #region Read Email File Contents into list of Attachment/Item pairs

                // A missing file is not an error that gets traced; it just returns false.
                if (File.Exists(filePath) == true)
                {
                    // FileShare.ReadWrite lets another process keep the cache file open for
                    // reading or writing while it is copied.
                    FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

                    // Transferring data from FileStream into MemoryStream 
                    // This makes reading data from the file much faster...
                    MemoryStream indexBufferStream = new MemoryStream(100000);
                    // The whole file is copied into memory in 40960-byte chunks so the record
                    // reads below do not touch the disk.
                    try
                    {
                        fs.CopyTo(indexBufferStream, 40960);
                    }
                    finally
                    {
                        fs.Close();
                    }
                    indexBufferStream.Position = 0;

                    // Use BinaryReader to read from the memory stream...
                    BinaryReader br = new BinaryReader(indexBufferStream);
                    // One record object is reused for every read and cleared before each one.
                    OutlookCacheFileRecord outlookCacheFileRecord = new OutlookCacheFileRecord();                    

                    // The header is stored untransformed: an Int32 count (4 bytes) then a Boolean
                    // (1 byte).
                    Int32 totalCountOfItems = br.ReadInt32();
                    Boolean wasWrittenSuccess = br.ReadBoolean();

                    // After the header the position is 5, which is where the transformed record
                    // section begins.
                    Int64 cacheFileStartStreamPos = br.BaseStream.Position;                    
                    // The record section is copied out, run through the StringTransformation byte
                    // transform in place, and wrapped in a fresh reader; from here on, position 0
                    // means the start of the first record, not the start of the file.
                    var tmpByteArr = ReadStreamBytesToArrayFromCurrentPosition(indexBufferStream, br, 40960);
                    ObfuscateDeObfuscateBytes(ref tmpByteArr);
                    indexBufferStream = new MemoryStream(tmpByteArr);
                    br = new BinaryReader(indexBufferStream);                    

                    // Length of the decoded record section, the denominator of the 98 percent test
                    // that separates a damaged tail from damage elsewhere.
                    totalFileCacheStreamLength = br.BaseStream.Length;

                    // Records are processed only when the header flag is true and its count is
                    // positive.
                    if (wasWrittenSuccess == true &&
                        totalCountOfItems > 0)
                    {
                        // The header count sets the progress total, and each fully read record
                        // completes one step, whether it is added or skipped.
                        progress.AddSteps(totalCountOfItems);

                        // Example: with email plus email content and tasks enabled and 250
                        // records, the message becomes "Processing 250 Outlook Items (Email,
                        // Tasks, + Content)...".
                        string progressMsg = "Processing " + totalCountOfItems + " Outlook Items (";

                        // This flag only adds "+ Content" to the message; the per-item content
                        // decision is made again later for each item type.
                        bool addContentFromIndexedEmail = false;
                        if (scanSettings.ScanOutlookEmail)
                        {
                            progressMsg += "Email, ";

                            if (scanSettings.ScanEmailContent)
                            {
                                addContentFromIndexedEmail = true;
                            }
                        }

                        if (scanSettings.ScanOutlookTasks)
                        {
                            progressMsg += "Tasks, ";

                            if (scanSettings.ScanTaskContent)
                            {
                                addContentFromIndexedEmail = true;
                            }
                        }

                        if (scanSettings.ScanOutlookNotes)
                        {
                            progressMsg += "Notes, ";

                            if (scanSettings.ScanNotesContent)
                            {
                                addContentFromIndexedEmail = true;
                            }
                        }

                        if (scanSettings.ScanOutlookCalendar)
                        {
                            progressMsg += "Calendar ";

                            if (scanSettings.ScanCalendarContent)
                            {
                                addContentFromIndexedEmail = true;
                            }
                        }

                        if (addContentFromIndexedEmail == true)
                        {
                            progressMsg += "+ Content";
                        }

                        progressMsg += ")...";

                        progress.UpdateMessage = progressMsg;

                        // These flags are copied from each record after it is read and decide, on
                        // failure, whether the file is repaired or rebuilt.
                        bool recStartDetected = false;
                        bool RecEndDetected = false;
                        bool skipRecord = false;

                        InfoValueString infoValueString = new InfoValueString();

                        // The loop ends on cancellation, at the end of the decoded section, or on
                        // a break after a bad record.
                        while (!scanSettings.CancelToken.IsCancellationRequested && br.BaseStream.Position < br.BaseStream.Length)
                        {
                            this.CheckForPausedProcess();

                            // Resetting the per-record state keeps values from the previous record
                            // out of this record's corruption checks.
                            outlookCacheFileRecord.Clear();
                            skipRecord = false;
                            recStartDetected = false;
                            RecEndDetected = false;

                            try
                            {
                                // The read throws if either the start or the end marker is
                                // missing, so a normal return means both markers were found.
                                ReadOutlookCacheFileRecordFromStream(br, outlookCacheFileRecord);

                                currFileCacheStreamPos = outlookCacheFileRecord.RecStartStreamPos;
                                recStartDetected = outlookCacheFileRecord.RecStartDetected;
                                RecEndDetected = outlookCacheFileRecord.RecEndDetected;

                                // Anything from the Deleted Items folder, or a subfolder whose
                                // path contains that text, is skipped when deleted mail is not
                                // being scanned; the match is case-sensitive.
                                if (recStartDetected == true && RecEndDetected != false)
                                {
                                    if (scanSettings.ScanDeletedEmail == false)
                                    {
                                        if (outlookCacheFileRecord.ContextPath.Contains("Deleted Items") == true)
                                        {
                                            skipRecord = true;
                                        }
                                    }

                                    // Only emails raise numProcessedSuccess, but once it reaches
                                    // the limit every later record of any type is skipped.
                                    // Example: with a limit of 100, after the 100th email is
                                    // added, tasks and notes are skipped too.
                                    if (scanSettings.MaxNumEmailsToScan > 0)
                                    {
                                        if (numProcessedSuccess >= scanSettings.MaxNumEmailsToScan)
                                        {
                                            skipRecord = true;
                                        }
                                    }

                                    // An entry id already in emailsAlreadyAddedHashset is not
                                    // added again while the set holds it, and skipped records are
                                    // not recorded in that set.
                                    if (this.emailsAlreadyAddedHashset.Contains(outlookCacheFileRecord.EntryId) == false && skipRecord == false)
                                    {
                                        InfoObjectRalvotro newItem = null;

                                        // Emails carry folder id, folder index and attachment
                                        // flag; tasks and notes get their own types, and both
                                        // calendar events and meetings become EventItem. Any other
                                        // type leaves newItem null, so the record is neither added
                                        // nor remembered.
                                        if (outlookCacheFileRecord.ItemType == OutlookFullTextItemTypes.Email)
                                        {
                                            newItem = new EmailItemAkin(0, outlookCacheFileRecord.ItemSubject, string.Empty, outlookCacheFileRecord.Keywords, outlookCacheFileRecord.EntryId);
                                            ((EmailItemAkin)newItem).OutlookFolderEntryId = outlookCacheFileRecord.FolderEntryId;
                                            ((EmailItemAkin)newItem).OutlookFolderItemIndex = outlookCacheFileRecord.EntryIndex;
                                            ((EmailItemAkin)newItem).HasAttachements=outlookCacheFileRecord.HasAttachments;
                                        }
                                        else if (outlookCacheFileRecord.ItemType == OutlookFullTextItemTypes.Task)
                                        {
                                            newItem = new TaskItem(0, outlookCacheFileRecord.ItemSubject, string.Empty, outlookCacheFileRecord.Keywords, outlookCacheFileRecord.EntryId);
                                        }
                                        else if (outlookCacheFileRecord.ItemType == OutlookFullTextItemTypes.Note)
                                        {
                                            newItem = new NoteItem(0, outlookCacheFileRecord.ItemSubject, string.Empty, outlookCacheFileRecord.Keywords, outlookCacheFileRecord.EntryId);
                                        }
                                        else if (outlookCacheFileRecord.ItemType == OutlookFullTextItemTypes.CalendarEvent)
                                        {
                                            newItem = new EventItem(0, outlookCacheFileRecord.ItemSubject, string.Empty, outlookCacheFileRecord.Keywords, outlookCacheFileRecord.EntryId);
                                        }
                                        else if (outlookCacheFileRecord.ItemType == OutlookFullTextItemTypes.CalendarMeeting)
                                        {
                                            newItem = new EventItem(0, outlookCacheFileRecord.ItemSubject, string.Empty, outlookCacheFileRecord.Keywords, outlookCacheFileRecord.EntryId);
                                        }

                                        if (newItem != null)
                                        {
                                            newItem.IsFromScan = true;
                                            newItem.ContextPath = outlookCacheFileRecord.ContextPath;
                                            newItem.CreateDateTime = outlookCacheFileRecord.CreateDate;
                                            // The record holds only one date, so the modified time
                                            // is set to the creation date.
                                            newItem.ModifiedDateTime = outlookCacheFileRecord.CreateDate;
                                            newItem.Relations = new List<Relation>();

                                            CheckForPausedProcess();
                                            // The pause check runs before the add so a pause never
                                            // splits adding an item from recording it below.
                                            AddInfoObjectResult resultAddInfoObject = DataManager.Instance.AddInfoObject(newItem);

                                            // A non-empty id other than this record's means the store
                                            // replaced an earlier deleted instance of this email; that
                                            // id's record is dropped when the cache file is rewritten.
                                            if (string.IsNullOrEmpty(resultAddInfoObject.PrevEmailInstanceDeletedEntryId) == false && resultAddInfoObject.PrevEmailInstanceDeletedEntryId != outlookCacheFileRecord.EntryId)
                                            {
                                                if (deletedItemEntryIdsHashSet.Contains(resultAddInfoObject.PrevEmailInstanceDeletedEntryId) == false)
                                                {
                                                    deletedItemEntryIdsHashSet.Add(resultAddInfoObject.PrevEmailInstanceDeletedEntryId);
                                                }
                                            }

                                            // Only emails move the last-read markers and count
                                            // toward MaxNumEmailsToScan.
                                            if (outlookCacheFileRecord.ItemType == OutlookFullTextItemTypes.Email)
                                            {
                                                DataManager.Instance.EntryIdOfLastOutlookEmailFolderRead = ((EmailItemAkin)newItem).OutlookFolderEntryId;
                                                DataManager.Instance.EntryIdOfLastOutlookEmailRead = newItem.OutlookEntryId;
                                                DataManager.Instance.IndexOfLastOutlookEmailRead = ((EmailItemAkin)newItem).OutlookFolderItemIndex;
                                                numProcessedSuccess++;
                                            }

                                            // The entry id is remembered even if the store did not
                                            // add the item, so it is not offered again in this
                                            // pass.
                                            this.emailsAlreadyAddedHashset.Add(outlookCacheFileRecord.EntryId);

                                            CheckForPausedProcess();

                                            // Keywords go to the sender/receiver index only for
                                            // items that the store newly added, which keeps
                                            // repeats of existing items out of that index.
                                            if (resultAddInfoObject.WasAdded == true && SearchIndexManager.EmailSenderReceiverSearchIndex != null && string.IsNullOrEmpty(outlookCacheFileRecord.Keywords) == false)
                                            {
                                                // Keywords are split on commas and semicolons.
                                                // Example: "Sales Ops Desk Group; it; Accounts"
                                                // yields "Sales Ops Desk Group", " it" and "
                                                // Accounts".
                                                string[] arrEmailKeywords = outlookCacheFileRecord.Keywords.Split(new char[] { ',', ';' });
                                                if (arrEmailKeywords != null && arrEmailKeywords.Length > 0)
                                                {
                                                    foreach (var keyword in arrEmailKeywords)
                                                    {
                                                        CheckForPausedProcess();

                                                        if (string.IsNullOrEmpty(keyword) == false)
                                                        {
                                                            string cleanKeyword = keyword.Trim();
                                                            // After trimming, entries of two characters or fewer
                                                            // are dropped, so "it" is not indexed.
                                                            if (string.IsNullOrEmpty(cleanKeyword) == false &&
                                                                cleanKeyword.Length > 2)
                                                            {
                                                                // Entries of 12 or more characters with more than
                                                                // two space-separated parts are cut down to their
                                                                // first two parts of at least three characters.
                                                                // Example: "Sales Ops Desk Group" becomes "Sales
                                                                // Ops", and "Al Bo Carter Lane" becomes "Carter
                                                                // Lane".
                                                                if (cleanKeyword.Length >= 12)
                                                                {
                                                                    var keywordParts = cleanKeyword.Split(new char[] { ' ' });

                                                                    if (keywordParts.Length > 2)
                                                                    {
                                                                        // Parts shorter than three characters are skipped
                                                                        // without counting, and the loop stops once two
                                                                        // parts have been kept.
                                                                        StringBuilder sb = new StringBuilder(cleanKeyword.Length);
                                                                        int numAdded = 0;

                                                                        foreach (var keywordPart in keywordParts)
                                                                        {
                                                                            if (string.IsNullOrEmpty(keywordPart) == false && keywordPart.Length >= 3)
                                                                            {
                                                                                if (numAdded > 0)
                                                                                {
                                                                                    sb.Append(" ");
                                                                                }

                                                                                sb.Append(keywordPart);
                                                                                numAdded++;
                                                                            }

                                                                            if (numAdded >= 2)
                                                                            { break; }
                                                                        }

                                                                        cleanKeyword = sb.ToString();
                                                                    }
                                                                }

                                                                // One InfoValueString is reused for every keyword
                                                                // and cleared each time; the added count is not
                                                                // used.
                                                                infoValueString.Clear();
                                                                infoValueString.StartOrPreviousValue = cleanKeyword;
                                                                int addedCount = 0;
                                                                // The sender/receiver index is finalized once after
                                                                // the loop, and only if at least one keyword reached
                                                                // this call.
                                                                SearchIndexManager.EmailSenderReceiverSearchIndex.TryAddValueToIndex(infoValueString, false, null, ref addedCount);

                                                                wasStartedEmailSenderReceiverIndex = true;
                                                            }
                                                        }
                                                    }
                                                }
                                            }


                                            // Content is indexed only when the store says the item
                                            // has no indexed content yet, the item got a positive
                                            // id to use as the document id, its type's content
                                            // setting is on, and it has both an entry id and text.
                                            if (resultAddInfoObject.HasIndexedContent == false &&
                                                SearchIndexManager.ContentIndex != null &&
                                                resultAddInfoObject.InfoObject != null &&
                                                resultAddInfoObject.InfoObject.InfoObjectId > 0 &&
                                                ((newItem.IsEmail == true && scanSettings.ScanEmailContent == true) ||
                                                 (newItem.IsTask == true && scanSettings.ScanTaskContent == true) ||
                                                 (newItem.IsNote == true && scanSettings.ScanNotesContent == true) ||
                                                 (newItem.IsEvent == true && scanSettings.ScanCalendarContent == true)) &&
                                                (string.IsNullOrEmpty(outlookCacheFileRecord.EntryId) == false && string.IsNullOrEmpty(outlookCacheFileRecord.ItemText) == false))
                                            {
                                                wasStartedEmailFullTextIndex = true;

                                                // Batches belong to threadIndex; a new one is opened
                                                // whenever this thread's batch is Ready or None, for
                                                // example after a full batch was ended below.
                                                if (SearchIndexManager.ContentIndex.ThreadBatches[threadIndex].BatchStatus == ThreadBatchStatusTypes.Ready ||
                                                    SearchIndexManager.ContentIndex.ThreadBatches[threadIndex].BatchStatus == ThreadBatchStatusTypes.None)
                                                {
                                                    SearchIndexManager.ContentIndex.StartBatchAddOnThread(threadIndex, MaxNumDocsBatchSize);
                                                }

                                                // A cancellation thrown here is caught by the
                                                // per-record handler, and the while condition then
                                                // ends the loop.
                                                cancelToken = scanSettings.CancelToken;
                                                cancelToken.ThrowIfCancellationRequested();

                                                try
                                                {
                                                    // The handler lets the index later set
                                                    // HasIndexedContent, and optionally the modified
                                                    // time, by document id. Any exception while adding
                                                    // this one item is swallowed so the scan continues,
                                                    // and the counters below are then not updated for
                                                    // it.
                                                    IndexItem itemToIndex = new IndexItem(SetItemHasIndexedContentHandler);
                                                    itemToIndex.DocID = resultAddInfoObject.InfoObject.InfoObjectId;
                                                    itemToIndex.ItemText = outlookCacheFileRecord.ItemText;
                                                    itemToIndex.IndexItemType = IndexItemTypes.OutlookItem;

                                                    SearchIndexManager.ContentIndex.AddBatchItems(new List<IndexItem>(1) { itemToIndex }, threadIndex);

                                                    // The reference is marked as indexed as soon as the
                                                    // item is queued in the batch, before the batch is
                                                    // ended.
                                                    DataReference dataRef = resultAddInfoObject.DataReferenceObject as DataReference;
                                                    dataRef.HasIndexedContent = true;

                                                    // The counters are shared through ref with other
                                                    // calls, so they are changed atomically;
                                                    // TotalBytesAdded grows by the text's character
                                                    // count.
                                                    Interlocked.Increment(ref NumDocsAdded);

                                                    bool lockTaken = false;
                                                    try
                                                    {
                                                        Monitor.Enter(lockObj, ref lockTaken);
                                                        Interlocked.Add(ref TotalBytesAdded, outlookCacheFileRecord.ItemText.Length);
                                                    }
                                                    finally
                                                    {
                                                        if (lockTaken) { Monitor.Exit(lockObj); }
                                                    }

                                                }
                                                catch (FileFormatException)
                                                {
                                                }
                                                catch (Exception)
                                                {
                                                }


                                                // Example: with MaxNumDocsBatchSize of 500, the
                                                // 500th queued item ends the batch with
                                                // topNTermsLimit, and the next qualifying item opens
                                                // a new one.
                                                if (SearchIndexManager.ContentIndex.ThreadBatches[threadIndex].ItemsToIndex.Count >= MaxNumDocsBatchSize)
                                                {
                                                    SearchIndexManager.ContentIndex.EndBatchAddOnThread(threadIndex, topNTermsLimit);
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {                                         
                                    // A bad record starting beyond 98 percent of the decoded
                                    // section is treated as a damaged tail to repair. Example:
                                    // length 100000 and start 98500 gives 0.985, which means
                                    // repair; start 50000 gives 0.5, which queues a full rebuild.
                                    if (recStartDetected == true &&
                                        totalFileCacheStreamLength > 0 &&
                                        (double)currFileCacheStreamPos / totalFileCacheStreamLength > 0.98d)
                                    {
                                        possibleCorruptFilePositionError = true;
                                    }
                                    else
                                    {
                                        foundCorruption = true;                                                                                    
                                    }

                                    break;
                                }

                                // Reached for every fully read record, whether added or skipped.
                                progress.AddStepsComplete(1);
                            }
                            catch (OperationCanceledException)
                            { }
                            catch (Exception)
                            {
                                recStartDetected = outlookCacheFileRecord.RecStartDetected;
                                RecEndDetected = outlookCacheFileRecord.RecEndDetected;
                                currFileCacheStreamPos = outlookCacheFileRecord.RecStartStreamPos;

                                // Errors thrown after both markers were read, such as from the
                                // store or the keyword index, leave both flags true, so the loop
                                // stops without flagging corruption. Otherwise the same 98 percent
                                // test chooses repair or rebuild, and only a rebuild is traced.
                                if (recStartDetected == false ||
                                    RecEndDetected == false)
                                {
                                    if (recStartDetected == true &&
                                        totalFileCacheStreamLength > 0 &&
                                        (double)currFileCacheStreamPos / totalFileCacheStreamLength > 0.98d)
                                    {
                                        possibleCorruptFilePositionError = true;
                                    }
                                    else
                                    {
                                        foundCorruption = true;
                                        FileOperationsCommon.TraceException(new Exception("Outlook cache file corruption was detected. Not able to find start or end of record. The creation of a new file has been queued."), System.Reflection.MethodBase.GetCurrentMethod().Name, "", true, Globals.ProductVersion);
                                    }
                                }

                                break;
                            }

                            // Counted for every pass of the loop, including one that ended with a
                            // cancellation or an error.
                            totalItemsScanned++;
                        }

                        CheckForPausedProcess();

                        // Items left in an unfilled batch are sent to the index before it is
                        // finalized.
                        if (SearchIndexManager.ContentIndex != null &&
                            SearchIndexManager.ContentIndex.ThreadBatches[threadIndex].ItemsToIndex.Count > 0)
                        {
                            SearchIndexManager.ContentIndex.EndBatchAddOnThread(threadIndex, topNTermsLimit);
                        }

                        // The cache file is rewritten only when some deleted instances were found
                        // and the scan was not cancelled. The reader is still on the decoded
                        // records, which the rewrite reads again from position 0.
                        if (!scanSettings.CancelToken.IsCancellationRequested && deletedItemEntryIdsHashSet.Count > 0)
                        {
                            builtNewCacheFile = BuildNewCacheFileRemovingSpecificEmails(filePath, br, deletedItemEntryIdsHashSet, out strTempFilePath);
                        }

                        // Finalized once per file rather than once per keyword.
                        if (wasStartedEmailSenderReceiverIndex == true)
                        {
                            SearchIndexManager.EmailSenderReceiverSearchIndex.FinalizeIndex(false);
                        }
                    }
                    else if (wasWrittenSuccess == false)
                    {
                        // An unset written flag means the writer did not finish, so the file is
                        // treated as corrupt and a rebuild is queued below.
                        rtnVal = false;

                        foundCorruption = true;

                        FileOperationsCommon.TraceException(new Exception("Outlook cache file header has value of 'false' for property 'WrittenSuccessfully'. Property 'CountOfRecords' = " + totalCountOfItems), System.Reflection.MethodBase.GetCurrentMethod().Name, "", true, Globals.ProductVersion);
                    }

                    // Both streams are closed before the original file is deleted, since deleting
                    // a file that is still open fails.
                    br.Close();
                    fs.Close();

                    // The rewritten .TMP file replaces the original only after the rewrite
                    // reported success and gave a path.
                    if (builtNewCacheFile == true && string.IsNullOrEmpty(strTempFilePath) == false)
                    {
                        System.IO.File.Delete(filePath);
                        System.IO.File.Move(strTempFilePath, filePath);
                    }

                    // The content index is finalized once, and only if at least one item's text
                    // was sent to it.
                    if (wasStartedEmailFullTextIndex == true)
                    {
                        SearchIndexManager.ContentIndex.FinalizeIndex(doGCCollect);
                    }

                    // Cancellation is rethrown only after the streams are closed, the file is
                    // swapped and indexes are finalized, and before any repair or rebuild is
                    // started.
                    scanSettings.CancelToken.ThrowIfCancellationRequested();
                    // No repair when the file was already rewritten from the records read, because
                    // the file at filePath is then the new copy. The offset passed is the failing
                    // record's start in the decoded section plus the header length, its place in the file.
                    if (possibleCorruptFilePositionError && builtNewCacheFile == false)
                    {
                        RepairOutlookContentFile(filePath, currFileCacheStreamPos + cacheFileStartStreamPos);
                    }
                    else if (foundCorruption == true)
                    {
                        // The queued job sets only Outlook email and BuildNewEmailFile and copies
                        // the account, limit and deleted-mail settings; every other setting stays
                        // at its default.
                        ScanSettings newScanSettings = new ScanSettings();
                        newScanSettings.FileScanDirectories = new List<string>(3);
                        newScanSettings.ScanOutlookEmail = true;
                        newScanSettings.BuildNewEmailFile = true;
                        newScanSettings.ScanContentAllAccounts = scanSettings.ScanContentAllAccounts;
                        newScanSettings.MaxNumEmailsToScan = scanSettings.MaxNumEmailsToScan;
                        newScanSettings.ScanDeletedEmail = scanSettings.ScanDeletedEmail;

                        AddScanJob(newScanSettings, 0, 0, false);
                    }
                }
                else { rtnVal = false; }

                #endregion
            }
            catch (OperationCanceledException)
            {
                // Cancellation propagates to the caller, while all other exceptions are traced and
                // turned into a false return.
                throw;
            }
            catch(Exception)
            {
                // On this path no repair, rebuild or file swap is done, and the exception detail
                // is replaced by a message naming the file.
                FileOperationsCommon.TraceException(new Exception("There was a problem adding email from content file with name : " + filePath), System.Reflection.MethodBase.GetCurrentMethod().Name, "", true, Globals.ProductVersion);

                rtnVal = false;
            }

            return rtnVal;
        }

        /// <summary>
        /// Blocks while the synchronizer is in PauseResume mode, marking the content index Paused
        /// for the wait and then restoring the status it had before.
        /// </summary>
        private void CheckForPausedProcess()
        {            
            if (this.ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.PauseResume)
            {
                // The previous status is saved before it is changed, so the index returns to
                // exactly that state after the wait.
                IndexStatusTypes indexStatusType = SearchIndexManager.ContentIndex != null ? SearchIndexManager.ContentIndex.IndexStatusType : default(IndexStatusTypes);

                if (SearchIndexManager.ContentIndex != null)
                {
                    SearchIndexManager.ContentIndex.IndexStatusType = IndexStatusTypes.Paused;
                }

                WaitForProcessingToContinue();

                if (SearchIndexManager.ContentIndex != null)
                {
                    SearchIndexManager.ContentIndex.IndexStatusType = indexStatusType;
                }                              
            }
        }

        /// <summary>
        /// Callback given to each IndexItem so the index can record, by document id, whether an
        /// item's content was indexed. An id not present in DataRefsByIdDict is ignored.
        /// </summary>
        static void SetItemHasIndexedContentHandler(uint infoObjectId, bool hasIndexedContent, bool updateModifiedDate)
        {
            DataReference dataReference = null;
            // When asked, the modified time is set to the local time now.
            if (DataManager.Instance.DataRefsByIdDict.TryGetValue(infoObjectId, out dataReference) == true)
            {
                if (updateModifiedDate == true)
                {
                    dataReference.ModifiedDateTime = DateTime.Now;
                }

                dataReference.HasIndexedContent = hasIndexedContent;
            }
        }

        /// <summary>
        /// Writes a copy of the decoded records in br to cacheFilePath plus ".TMP", leaving out
        /// records whose entry id is in the set, and returns the temp path through tempFilepath.
        /// The header is written first as count 0 and flag false, then overwritten at the end with
        /// the kept count and true. Example: 10 records with 3 listed gives a header count of 7. A
        /// read error ends the copy early but still produces a finished header and returns true.
        /// </summary>
        private bool BuildNewCacheFileRemovingSpecificEmails(string cacheFilePath, BinaryReader br, HashSet<string> emailsToRemoveFromCacheFile, out string tempFilepath)
        {
            bool returnVal = false;

            int numProcessedSuccess = 0;
            // The temp file takes the cache path plus ".TMP"; FileMode.Create below overwrites any
            // earlier temp file.
            tempFilepath = cacheFilePath + ".TMP";

            // Position 0 of br is the first record, because br reads the section that follows the
            // header.
            br.BaseStream.Position = 0;

            OutlookCacheFileRecord outlookCacheFileRecord = new OutlookCacheFileRecord();

            FileStream fsOut = new FileStream(tempFilepath, FileMode.Create, FileAccess.Write);
            MemoryStream indexBufferStreamOut = new MemoryStream(100000);
            BinaryWriter brOut = new BinaryWriter(indexBufferStreamOut);

            try
            {
                // The placeholder header keeps the file marked not written successfully until the
                // final header write; it must stay exactly 5 bytes so the later overwrite does not
                // touch record bytes.
                brOut.Write(0);
                brOut.Write(false); // FALSE -meaning 'not finished writing'                    
                brOut.Flush();
                WriteMemoryStreamBytesToFileStream(indexBufferStreamOut, fsOut, false);

                // Every record is read again, including ones the scan skipped, so only listed
                // entry ids are removed.
                while (br.BaseStream.Position < br.BaseStream.Length)
                {
                    outlookCacheFileRecord.Clear();
                    ReadOutlookCacheFileRecordFromStream(br, outlookCacheFileRecord);
                    // The record is written back field by field from what was read, so its markers
                    // and text are kept.
                    if (emailsToRemoveFromCacheFile.Contains(outlookCacheFileRecord.EntryId) == false)
                    {
                        WriteOutlookCacheFileRecordToStream(brOut, outlookCacheFileRecord);
                        numProcessedSuccess++;
                    }

                    // Buffered records are transformed and written to the file whenever the buffer
                    // reaches 1000 bytes, which keeps memory use small for large files.
                    if (indexBufferStreamOut.Length >= 1000)
                    {
                        brOut.Flush();
                        WriteMemoryStreamBytesToFileStream(indexBufferStreamOut, fsOut, true);
                    }
                }
            }
            catch
            { }

            // Records still in the buffer are written out before the header is replaced.
            brOut.Flush();
            WriteMemoryStreamBytesToFileStream(indexBufferStreamOut, fsOut, true);

            fsOut.Flush();
            // The file position is rewound so the real header overwrites the 5 placeholder bytes
            // at the start.
            fsOut.Position = 0;

            brOut.BaseStream.Position = 0;
            // The header is written untransformed, matching how the reader takes the first 5 bytes
            // before transforming the rest.
            brOut.Write(numProcessedSuccess);
            brOut.Write(true); // TRUE -meaning 'finished writing'
            brOut.Flush();
            WriteMemoryStreamBytesToFileStream(indexBufferStreamOut, fsOut, false);

            fsOut.Flush();

            fsOut.Close();

            // Returns true on every path that reaches here, including a copy cut short by a read
            // error.
            returnVal = true;

            return returnVal;
        }

        /// <summary>
        /// Appends the memory buffer's contents to the file at its current position, transformed
        /// first when asked, then empties the buffer so later writes start fresh. An empty buffer
        /// writes nothing.
        /// </summary>
        private void WriteMemoryStreamBytesToFileStream(MemoryStream ms, FileStream fs, bool obfuscateBytes)
        {
            if (ms.Length > 0)
            {
                var tmpByteArr = ms.ToArray();
                // The transform changes the array in place; only the copy made by ToArray is
                // altered, not the buffer itself.
                if (obfuscateBytes) { this.ObfuscateDeObfuscateBytes(ref tmpByteArr); }
                fs.Write(tmpByteArr, 0, tmpByteArr.Length);
                // Emptying the buffer makes each call write only the bytes added since the
                // previous one.
                ms.SetLength(0);
            }
        }

        /// <summary>
        /// Both the read path and the write path call this same StringTransformation method on
        /// record bytes, changing the array in place.
        /// </summary>
        void ObfuscateDeObfuscateBytes(ref byte[] bytes)
        {
            StringTransformation.ObfuscateDeObfuscateBytes(ref bytes);
        }

        /// <summary>
        /// Fills recToFill from the next record and throws if either marker is wrong. The field
        /// order must match WriteOutlookCacheFileRecordToStream exactly; a truncated record makes
        /// ReadString or ReadInt32 throw, leaving the fields read so far filled in.
        /// </summary>
        private void ReadOutlookCacheFileRecordFromStream(BinaryReader br, OutlookCacheFileRecord recToFill)
        {
            // The start position is taken before any read so the caller knows where a failing
            // record began.
            recToFill.RecStartStreamPos = br.BaseStream.Position;
            recToFill.RecordStart = br.ReadString();
            if (recToFill.RecordStart == "[-||RECSTART||-]")
            {
                recToFill.RecStartDetected = true;
            }
            else
            {
                throw new Exception("Record start could not be detected in cached email content file");
            }
            // The date is stored as text and parsed with the current culture, so it must have been
            // written under a culture that parses back to the same date.
            string createDateStr = br.ReadString();
            DateTime dateTime = Convert.ToDateTime(createDateStr);
            recToFill.CreateDate = dateTime;
            // The stored integer is cast straight to OutlookFullTextItemTypes; a value with no
            // matching member gives no item, because no branch of the type check matches it.
            int itemType = br.ReadInt32();
            recToFill.ItemType = (OutlookFullTextItemTypes)itemType;
            recToFill.FolderEntryId = br.ReadString();
            recToFill.EntryIndex = br.ReadInt32();
            recToFill.EntryId = br.ReadString();
            recToFill.ItemSubject = br.ReadString();
            recToFill.ContextPath = br.ReadString();
            recToFill.Keywords = br.ReadString();                                    
            // Item text is the last string before the attachment flag and the end marker.
            recToFill.ItemText = br.ReadString();   
            recToFill.HasAttachments = br.ReadBoolean();
            // The end marker is checked only after all fields are read, so an end-marker failure
            // means the record's length or layout was off.
            recToFill.RecordEnd = br.ReadString();
            if (recToFill.RecordEnd == "[-||RECEND||-]")
            {
                recToFill.RecEndDetected = true;
            }
            else
            {
                throw new Exception("Record end could not be detected in cached email content file");
            }
        }

        /// <summary>
        /// Writes fields in the exact order the reader expects, including the marker strings taken
        /// from the record, so a copied record reads back the same.
        /// </summary>
        private void WriteOutlookCacheFileRecordToStream(BinaryWriter bw, OutlookCacheFileRecord recToWrite)
        {
            bw.Write(recToWrite.RecordStart);
            // The date is written with the default ToString format of the current culture, which
            // has no fractional seconds, so the sub-second part of the date is lost when a record
            // is rewritten.
            bw.Write(recToWrite.CreateDate.ToString());
            bw.Write((int)recToWrite.ItemType);
            bw.Write(recToWrite.FolderEntryId);
            bw.Write(recToWrite.EntryIndex);
            bw.Write(recToWrite.EntryId);
            bw.Write(recToWrite.ItemSubject);
            bw.Write(recToWrite.ContextPath);
            bw.Write(recToWrite.Keywords);                                                
            bw.Write(recToWrite.ItemText);
            bw.Write(recToWrite.HasAttachments);
            bw.Write(recToWrite.RecordEnd);
        }
    }
}
