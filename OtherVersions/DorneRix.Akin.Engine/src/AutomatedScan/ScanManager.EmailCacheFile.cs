/*
 * Imports Outlook items that an external writer serialized to disk, turning each record into an
 * info object in DataManager and feeding its text to the shared search indexes.
 * ReadInNewEmailsFromFile drains a plain queue file of serialized emails. GetEmailCacheFileInfo
 * reads only the header of the cache file. GetOutlookEmailFromSerializedFile does the main pass:
 * it loads the file, undoes the byte transform, reads records with
 * ReadOutlookCacheFileRecordFromStream and adds, indexes or skips each one. Afterwards it may
 * rewrite the file without superseded emails, repair a damaged tail, or queue a full rebuild scan.
 * CheckForPausedProcess is called throughout so another process can pause this work.
 */
using DorneRix.Ralvotro.CommonAnalytics.Analytics;
using DorneRix.Ralvotro.CommonOperationsAndControls.EmailProvider;
using DorneRix.Ralvotro.CommonTypes.SearchMatch;
using DorneRix.Ralvotro.WCFSharedContracts;
using DorneRix.Ralvotro.WCFSharedContracts.DataObjectsAkin;
using DorneRix.Ralvotro.CommonTypes;
using System;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Reflection;
using DorneRix.Ralvotro.ProcessManagement;
using DorneRix.Ralvotro.Engine.Data;
using DorneRix.Transformers;
using DorneRix.Ralvotro.Engine.SearchIndexes;
using DorneRix.Ralvotro.SearchMatch.FullTextSearch.Indexing;
using DorneRix.Ralvotro.Engine.CommonCode;
using DorneRix.Ralvotro.Engine.DataAccess;
using System.Collections.Concurrent;
using DorneRix.Ralvotro.CommonTypes.Standard;
using DorneRix.Ralvotro.CommonAnalytics;
using System.Collections.Generic;
using System.Windows.Forms;
using DorneRix.Ralvotro.CommonOperationsAndControls.Interfaces;
using System.Text;

namespace DorneRix.Ralvotro.Engine.AutomatedScan
{
    public sealed partial class ScanManager
    {
        #region ReadInNewEmailsFromFile

        /// <summary>
        /// Reads every serialized EmailItemAkin from NMAIL.akn in the data directory, adds each to
        /// DataManager and then deletes the file. It returns true when the file is absent or was
        /// fully consumed. It returns false when any step throws; the exception is traced, and
        /// because the delete is skipped the file stays for a later call.
        /// </summary>
        public bool ReadInNewEmailsFromFile()
        {
            try
            {
                String newEmailFilePath = GlobalsAkin.AkinDataDirectoryPath + "\\NMAIL.akn";

                if (File.Exists(newEmailFilePath))
                {
                    // FileShare.None gives exclusive access. If another process still has the file
                    // open, this constructor throws and the method returns false without reading
                    // anything.
                    FileStream fs = new FileStream(newEmailFilePath, FileMode.Open, FileAccess.Read, FileShare.None);
                    BinaryReader br = new BinaryReader(fs);
                    try
                    {
                    // The loop runs while at least two bytes remain before the end. Records are
                    // read back to back with no count header, so the stream position alone marks
                    // progress.
                    while (br.BaseStream.Position < br.BaseStream.Length - 1)
                    {
                        // Waits out a database save before adding more objects. Processing is
                        // paused during the wait and resumed afterwards so that other work on this
                        // manager stays in step.
                        if (DataManager.Instance.SavingDatabase)
                        {
                            PauseProcessing();
                            DataManager.Instance.WaitForDatabaseSaveToComplete();
                            ResumeProcessing();
                        }

                        if (this.ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.PauseOthers)
                        {
                            WaitForProcessingToContinue();
                        }

                        // The zero id and empty strings are overwritten by DeserializeFromStream.
                        // That call advances the reader past exactly one record.
                        EmailItemAkin newEmailItem = new EmailItemAkin(0, string.Empty, string.Empty, string.Empty, string.Empty);
                        newEmailItem.DeserializeFromStream(br);
                        // A fresh empty relation list is assigned after deserialization, so
                        // relations are not taken from the stream.
                        newEmailItem.Relations = new System.Collections.Generic.List<Relation>();
                        newEmailItem.IsFromScan = true;

                        DataManager.Instance.AddInfoObject(newEmailItem);
                        // These three values record the folder, entry id and folder index of the
                        // last email read, so later reads can tell where the previous pass
                        // stopped.
                        DataManager.Instance.EntryIdOfLastOutlookEmailFolderRead = newEmailItem.OutlookFolderEntryId;
                        DataManager.Instance.EntryIdOfLastOutlookEmailRead = newEmailItem.OutlookEntryId;
                        DataManager.Instance.IndexOfLastOutlookEmailRead = newEmailItem.OutlookFolderItemIndex;
                    }
                    }
                    finally
                    {
                        br.Close();
                        fs.Close();
                    }
                    // Reached only after the reader and stream are closed; deleting a file that is
                    // still open would fail.
                    File.Delete(newEmailFilePath); 
                }
                return true;

            }
            catch (Exception ex)
            {
                FileOperationsCommon.TraceException(ex, "Trapped in " + MethodBase.GetCurrentMethod().Name, "", true, GlobalsAkin.ProductVersion);
            }
            return false;
        }
        #endregion ReadInNewEmailsFromFile

        /// <summary>
        /// Returns the record count and success flag from the cache file header. The ready path is
        /// preferred over the plain cache path. If neither file exists, or the chosen file is
        /// empty, the defaults of a new EmailCacheFileInfo are returned.
        /// </summary>
        public EmailCacheFileInfo GetEmailCacheFileInfo()
        {
            EmailCacheFileInfo returnInfo = new EmailCacheFileInfo();
            if (File.Exists(EmailCacheFileReadyPath))
            {
                FileInfo fi = new FileInfo(EmailCacheFileReadyPath);
                if (fi.Length > 0)
                {
                    FileStream fs = null;
                    BinaryReader br = null;
                    try
                    {
                        // Opening can fail while the writer still holds the file. The outer catch
                        // turns that case into FileInUse = true.
                        fs = new FileStream(EmailCacheFileReadyPath, FileMode.Open, FileAccess.Read);
                        br = new BinaryReader(fs);
                        try
                        {
                            // The header is an Int32 record count followed by a one-byte bool,
                            // five bytes in total. If the file is shorter, the inner catch leaves
                            // the remaining fields at their defaults and FileInUse stays false.
                            returnInfo.CountOfRecords = br.ReadInt32();
                            returnInfo.WrittenSuccessfully = br.ReadBoolean();
                        }
                        catch
                        {
                        }
                        br.Close();
                        fs.Close();
                    }
                    catch
                    {
                        returnInfo.FileInUse = true;
                    }
                    finally
                    {
                        // The reader and stream may already be closed by the try block. A second
                        // Close is wrapped so that any exception it raises is ignored.
                        if (br != null)
                        {
                            try
                            {
                                br.Close();
                            }
                            catch
                            {
                            }
                        }
                        if (fs != null)
                        {
                            try
                            {
                                fs.Close();
                            }
                            catch
                            {
                            }
                        }
                    }

                }
            }
            else if (File.Exists(EmailCacheFilePath))
            {
                // Same header read as the branch above, used only when no ready file exists.
                FileInfo fi = new FileInfo(EmailCacheFilePath);
                if (fi.Length > 0)
                {
                    FileStream fs = null;
                    BinaryReader br = null;
                    try
                    {
                        fs = new FileStream(EmailCacheFilePath, FileMode.Open, FileAccess.Read);
                        br = new BinaryReader(fs);
                        try
                        {
                            returnInfo.CountOfRecords = br.ReadInt32();
                            returnInfo.WrittenSuccessfully = br.ReadBoolean();
                        }
                        catch
                        {
                        }
                        br.Close();
                        fs.Close();
                    }
                    catch
                    {
                        returnInfo.FileInUse = true;
                    }
                    finally
                    {
                        if (br != null)
                        {
                            try
                            {
                                br.Close();
                            }
                            catch
                            {
                            }
                        }
                        if (fs != null)
                        {
                            try
                            {
                                fs.Close();
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            return returnInfo;
        }

        /// <summary>
        /// Copies everything from the current position of s to the end, in chunks of bufferSize
        /// bytes, and returns it as one array. The caller uses it to take the record area that
        /// follows the five-byte header.
        /// </summary>
        private byte[] ReadStreamBytesToArrayFromCurrentPosition(Stream s, BinaryReader br, int bufferSize)
        {
            byte[] byteBuffer = new byte[bufferSize];
            using (MemoryStream ms = new MemoryStream())
            {
                int bytesRead = 0;
                while ((bytesRead = s.Read(byteBuffer, 0, byteBuffer.Length)) > 0)
                {
                    ms.Write(byteBuffer, 0, bytesRead);
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Imports every record of one Outlook cache file on the given thread. Each record is
        /// turned into an email, task, note or event object; its address keywords go to the
        /// sender/receiver index and its text to the content index batch for threadIndex.
        /// NumDocsAdded and TotalBytesAdded are shared with other threads and updated with
        /// Interlocked. The method returns false if the file is missing or its header is marked
        /// unsuccessful, and true otherwise.
        /// </summary>
        private bool GetOutlookEmailFromSerializedFile(Dictionary<uint, string> documentIdToPathMapDict, string filePath, int threadIndex, ScanSettings scanSettings, 
            ProgressOfProcess progress, int MaxNumDocsBatchSize, int topNTermsLimit, 
            ref int NumDocsAdded, ref long TotalBytesAdded, bool doGCCollect)
        {
            bool retVal = false;
            bool senderReceiverItemsHaveBeenIndexed = false;
            bool needToRebuildCachFile = false;
            bool needToCreateNewCacheFile = false;
            bool itemsHaveBeenIndexed = false;
            HashSet<string> emailsToRemoveFromCacheFile = new HashSet<string>();
            bool buildNewCacheFile = false;
            string newCacheFilePath = string.Empty;
            int numEmailsScanned = 0;
            // An already cancelled scan throws here, before any index batch is started or the file
            // is opened.
            scanSettings.CancelToken.ThrowIfCancellationRequested();
            retVal = true;
            long streamPosBeforeRead = -1;
            long fileSizeAtStart = 0;
            // The content index is dereferenced only after the null check below.
            if (SearchIndexManager.ContentIndex != null)
            {
                // The content index gets the same synchronizer as this manager, so pause requests
                // reach the indexer too.
                SearchIndexManager.ContentIndex.ScanProcessSynchronizer = scanProcessSynchronizer;
                if (SearchIndexManager.ContentIndex.IndexStatusType == IndexStatusTypes.DiskBasedFullIndex ||
                    SearchIndexManager.ContentIndex.IndexStatusType == IndexStatusTypes.DiskBasedFullIndex)
                {
                    // Opens a batch slot for this thread up front. Later items are added to
                    // ThreadBatches[threadIndex].
                    SearchIndexManager.ContentIndex.StartBatchAddOnThread(threadIndex, MaxNumDocsBatchSize);
                }
            }
            if (File.Exists(filePath))
            {
                // FileShare.ReadWrite lets the writing process keep the file open while it is
                // copied into memory here.
                FileStream localFileStream = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, FileShare.ReadWrite);
                try
                {
                MemoryStream PrimaryMemStream = new MemoryStream(100000);
                // The whole file is copied into memory so that parsing never holds the file. The
                // file is only touched again to replace or repair it.
                localFileStream.CopyTo(PrimaryMemStream, 40960);
                PrimaryMemStream.Position = 0;
                BinaryReader br = new BinaryReader(PrimaryMemStream);
                int countOfRecordsToRead = br.ReadInt32();
                bool writtenSuccessfully = br.ReadBoolean();
                // After reading the Int32 and the bool this position is 5. That offset is added
                // back later so that a position in the decoded buffer can be turned into a
                // position in the file.
                long streamPosAt4thItem = br.BaseStream.Position;
                byte[] fileBytes = ReadStreamBytesToArrayFromCurrentPosition(PrimaryMemStream, br, 40960);
                ObfuscateDeObfuscateBytes(ref fileBytes);

                // From here on, positions are relative to the start of the record area. For
                // example, position 0 in this buffer is byte 5 of the file.
                PrimaryMemStream = new MemoryStream(fileBytes);
                br = new BinaryReader(PrimaryMemStream);
                // This is the length of the decoded record area, not of the file. It is the
                // denominator of the 98% tail test below.
                fileSizeAtStart = br.BaseStream.Length;

                // A header that says written successfully but has a count of zero or less skips
                // all processing. That case leaves retVal true and queues no rebuild.
                if (writtenSuccessfully && countOfRecordsToRead > 0)
                {
                    progress.AddSteps(countOfRecordsToRead);
                    // For example, with email content scanning on and tasks on without content,
                    // the message becomes "Processing 10 Outlook Items (Email, Tasks, +
                    // Content)...".
                    string progressUpdateStatement = "Processing " + countOfRecordsToRead.ToString() + " Outlook Items (";
                    bool scanContent = false;
                    if (scanSettings.ScanOutlookEmail)
                    {
                        progressUpdateStatement = progressUpdateStatement + "Email, ";
                        if (scanSettings.ScanEmailContent)
                        { scanContent = true; }
                    }
                    if (scanSettings.ScanOutlookTasks)
                    {
                        progressUpdateStatement = progressUpdateStatement + "Tasks, ";
                        if (scanSettings.ScanTaskContent)
                        { scanContent = true; }
                    }
                    if (scanSettings.ScanOutlookNotes)
                    {
                        progressUpdateStatement = progressUpdateStatement + "Notes, ";
                        if (scanSettings.ScanNotesContent)
                        { scanContent = true; }
                    }
                    if (scanSettings.ScanOutlookCalendar)
                    {
                        progressUpdateStatement = progressUpdateStatement + "Calendar ";
                        if (scanSettings.ScanCalendarContent)
                        { scanContent = true; }
                    }
                    if (scanContent)
                    {
                        progressUpdateStatement = progressUpdateStatement + "+ Content";
                    }
                    progressUpdateStatement = progressUpdateStatement + ")...";
                    progress.UpdateMessage = progressUpdateStatement;
                    bool recStartDetected = false;
                    bool recEndDetected = false;
                    bool hitSettingsItemLimit = false;
                    // One record object and one index value are reused for every record. Both are
                    // cleared before each use so that no field from the previous record remains.
                    OutlookCacheFileRecord recToFill = new OutlookCacheFileRecord();
                    InfoValueString indexValueString = new InfoValueString();
                    // The loop ends on cancellation, at the end of the buffer, or by a break after
                    // a read failure.
                    while (!scanSettings.CancelToken.IsCancellationRequested && br.BaseStream.Position < br.BaseStream.Length)
                    {
                        CheckForPausedProcess();

                        recToFill.Clear();
                        hitSettingsItemLimit = false;
                        recStartDetected = false;
                        recEndDetected = false;
                        try
                        {
                            // The read either fills the record and sets both marker flags, or
                            // throws. The start position is saved before reading so a failure can
                            // be located.
                            ReadOutlookCacheFileRecordFromStream(br, recToFill);
                            streamPosBeforeRead = recToFill.RecStartStreamPos;
                            recStartDetected = recToFill.RecStartDetected;
                            recEndDetected = recToFill.RecEndDetected;

                            if (recStartDetected && recEndDetected)
                            {
                                InfoObjectRalvotro itemAdding = null;
                                // The "Deleted Items" test is a substring match on the folder
                                // path, and it applies to items of every type.
                                if (!scanSettings.ScanDeletedEmail && recToFill.ContextPath.Contains("Deleted Items"))
                                { hitSettingsItemLimit = true; }
                                // Only mail items increase numEmailsScanned. Once the limit is
                                // reached, every later record is skipped whatever its type. For
                                // example, with a limit of 100, tasks and notes after the
                                // hundredth email are not added either.
                                if (scanSettings.MaxNumEmailsToScan > 0 && numEmailsScanned >= scanSettings.MaxNumEmailsToScan)
                                { hitSettingsItemLimit = true; }

                                // emailsAlreadyAddedHashset is a field, so an entry id added in an
                                // earlier call or by an earlier record is skipped here. Skipped
                                // records still count as a completed progress step.
                                if (!emailsAlreadyAddedHashset.Contains(recToFill.EntryId) && !hitSettingsItemLimit)
                                {
                                    if (recToFill.ItemType == OutlookFullTextItemTypes.MailItem)
                                    {
                                        // Only mail items carry the folder entry id, the folder
                                        // index and the attachment flag. The folder data later
                                        // feeds the last-read position in DataManager.
                                        itemAdding = new EmailItemAkin(0, recToFill.ItemSubject, string.Empty, recToFill.Keywords, recToFill.EntryId);
                                        ((EmailItemAkin)itemAdding).OutlookFolderEntryId = recToFill.FolderEntryId;
                                        ((EmailItemAkin)itemAdding).OutlookFolderItemIndex = recToFill.EntryIndex;
                                        itemAdding.HasAttachements = recToFill.HasAttachments;
                                    }
                                    else if (recToFill.ItemType == OutlookFullTextItemTypes.TaskItem)
                                    {
                                        itemAdding = new TaskItem(0, recToFill.ItemSubject, string.Empty, recToFill.Keywords, recToFill.EntryId);
                                    }
                                    else if (recToFill.ItemType == OutlookFullTextItemTypes.NoteItem)
                                    {
                                        itemAdding = new NoteItem(0, recToFill.ItemSubject, string.Empty, recToFill.Keywords, recToFill.EntryId);
                                    }
                                    else if (recToFill.ItemType == OutlookFullTextItemTypes.AppointmentItem)
                                    {
                                        // Appointments and meetings both become EventItem. Any
                                        // other item type leaves itemAdding null, so the record is
                                        // neither added nor remembered as seen.
                                        itemAdding = new EventItem(0, recToFill.ItemSubject, string.Empty, recToFill.Keywords, recToFill.EntryId);
                                    }
                                    else if (recToFill.ItemType == OutlookFullTextItemTypes.MeetingItem)
                                    {
                                        itemAdding = new EventItem(0, recToFill.ItemSubject, string.Empty, recToFill.Keywords, recToFill.EntryId);
                                    }
                                    if (itemAdding != null)
                                    {
                                        itemAdding.IsFromScan = true;
                                        itemAdding.ContextPath = recToFill.ContextPath;
                                        itemAdding.CreateDateTime = recToFill.CreateDate;
                                        // The modified date is set from the create date, as the
                                        // record holds no other date.
                                        itemAdding.ModifiedDateTime = recToFill.CreateDate;
                                        itemAdding.Relations = new System.Collections.Generic.List<Relation>();
                                        CheckForPausedProcess();

                                        AddInfoObjectResult retValue = DataManager.Instance.AddInfoObject(itemAdding);
                                        // When adding replaces an earlier instance of the same
                                        // email, the old entry id is collected. After the loop
                                        // those records are removed from the cache file.
                                        if (!string.IsNullOrEmpty(retValue.PrevEmailInstanceDeletedEntryId) && !emailsToRemoveFromCacheFile.Contains(retValue.PrevEmailInstanceDeletedEntryId))
                                        { emailsToRemoveFromCacheFile.Add(retValue.PrevEmailInstanceDeletedEntryId); }

                                        if (recToFill.ItemType == OutlookFullTextItemTypes.MailItem)
                                        {
                                            DataManager.Instance.EntryIdOfLastOutlookEmailFolderRead = ((EmailItemAkin)itemAdding).OutlookFolderEntryId;
                                            DataManager.Instance.EntryIdOfLastOutlookEmailRead = ((EmailItemAkin)itemAdding).OutlookEntryId;
                                            DataManager.Instance.IndexOfLastOutlookEmailRead = ((EmailItemAkin)itemAdding).OutlookFolderItemIndex;
                                            numEmailsScanned++;
                                        }
                                        // The id is recorded only after a successful add, so an
                                        // entry id that appears again later in the file is not
                                        // added twice.
                                        emailsAlreadyAddedHashset.Add(recToFill.EntryId);

                                        CheckForPausedProcess();
                                        // Only newly added objects with non-empty Keywords feed
                                        // the sender/receiver index. Keywords is treated as a list
                                        // of addresses separated by commas or semicolons.
                                        if (retValue.WasAdded && SearchIndexManager.EmailSenderReceiverSearchIndex != null && !string.IsNullOrEmpty(recToFill.Keywords))
                                        {
                                            string[] emailAddressSegments = recToFill.Keywords.Split(new char[] { ',', ';' });
                                            if (emailAddressSegments != null && emailAddressSegments.Length > 0)
                                            {
                                                foreach (string iEmailAddress in emailAddressSegments)
                                                {
                                                    CheckForPausedProcess();
                                                    if (!string.IsNullOrEmpty(iEmailAddress))
                                                    {
                                                        string cleanedEmailAddress = iEmailAddress.Trim(); // parser yields things like " word@word.com" and "word@word.com"
                                                        // Segments of two characters or fewer are dropped.
                                                        if (!string.IsNullOrEmpty(cleanedEmailAddress) && cleanedEmailAddress.Length > 2)
                                                        {
                                                            // sometimes outlook combines the sender email address and sender display name such that the search key is very long, try to make it more useful by shortening it
                                                            if (cleanedEmailAddress.Length >= 12)
                                                            {
                                                                // For example, "abc de fghij klm" has 16 characters
                                                                // and four words. "abc" is kept, "de" is too short,
                                                                // "fghij" is kept, and the loop then stops, giving
                                                                // "abc fghij". The shortened value is indexed
                                                                // without its length being checked again.
                                                                string[] wordSegments = cleanedEmailAddress.Split(new char[] { ' ' });
                                                                if (wordSegments.Length > 2)
                                                                {
                                                                    StringBuilder sb = new StringBuilder(cleanedEmailAddress.Length);
                                                                    int numWordsRead = 0;
                                                                    foreach (string iWordSegment in wordSegments)
                                                                    {
                                                                        if (!string.IsNullOrEmpty(iWordSegment) && iWordSegment.Length >= 3)
                                                                        {
                                                                            if (numWordsRead > 0)
                                                                            { sb.Append(" "); }
                                                                            sb.Append(iWordSegment);
                                                                            numWordsRead++;
                                                                        }
                                                                        if (numWordsRead >= 2) //only want to cap at two words, a sender, receiver
                                                                        { break; }
                                                                    }
                                                                    cleanedEmailAddress = sb.ToString();
                                                                }
                                                            }
                                                            // The reused index value is cleared first so that no
                                                            // field from the previous address is carried into
                                                            // this add.
                                                            indexValueString.Clear();
                                                            indexValueString.StartOrPreviousValue = cleanedEmailAddress;
                                                            SearchIndexManager.EmailSenderReceiverSearchIndex.TryAddValueToIndex(indexValueString, false, null);
                                                            // This flag makes the sender/receiver index get
                                                            // finalized once, after the loop, not after every
                                                            // address.
                                                            senderReceiverItemsHaveBeenIndexed = true;
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // Text is queued only when the object was stored with a
                                        // positive id and has no indexed content yet, both ids and
                                        // text are present, and content scanning is enabled for
                                        // that item's kind.
                                        if (!retValue.HasIndexedContent && SearchIndexManager.ContentIndex != null && retValue.InfoObject != null && retValue.InfoObject.InfoObjectId > 0
                                            && ((itemAdding.IsEmail && scanSettings.ScanEmailContent) || (itemAdding.IsTask && scanSettings.ScanTaskContent) || (itemAdding.IsNote && scanSettings.ScanNotesContent) || (itemAdding.IsEvent && scanSettings.ScanCalendarContent))
                                            && (!string.IsNullOrEmpty(recToFill.EntryId) && !string.IsNullOrEmpty(recToFill.ItemText)))
                                        {
                                            itemsHaveBeenIndexed = true;
                                            // A batch that has ended, or that is in the
                                            // non-partitioned state, is restarted for this thread
                                            // before the item is added.
                                            if (SearchIndexManager.ContentIndex.ThreadBatches[threadIndex].BatchStatus == ThreadBatchStatusTypes.BatchPartitionedEndedAndReady ||
                                                SearchIndexManager.ContentIndex.ThreadBatches[threadIndex].BatchStatus == ThreadBatchStatusTypes.NonPartitionedAdding)
                                            {
                                                SearchIndexManager.ContentIndex.StartBatchAddOnThread(threadIndex, MaxNumDocsBatchSize);
                                            }
                                            scanSettings.CancelToken.ThrowIfCancellationRequested();
                                            try
                                            {
                                                // The index calls SetItemHasIndexedContentHandler
                                                // with the document id, which equals the
                                                // InfoObjectId, to update the matching
                                                // DataReference.
                                                IndexItem itemToIndex = new IndexItem(SetItemHasIndexedContentHandler);
                                                itemToIndex.DocID = retValue.InfoObject.InfoObjectId;
                                                itemToIndex.ItemText = recToFill.ItemText;
                                                itemToIndex.IndexItemType = IndexItemTypes.OutlookItemText;
                                                SearchIndexManager.ContentIndex.AddBatchItems(new List<IndexItem>() { itemToIndex }, threadIndex);
                                                DataReference dataRef = retValue.DataReferenceObject as DataReference;
                                                // The flag is also set right away, so a later import
                                                // of the same object sees it as already indexed.
                                                dataRef.HasIndexedContent = true;
                                                Interlocked.Increment(ref NumDocsAdded);
                                                lock (lockObj)
                                                {
                                                    // This adds the character count of ItemText, not an
                                                    // encoded byte count.
                                                    Interlocked.Add(ref TotalBytesAdded, recToFill.ItemText.Length);
                                                }
                                            }
                                            catch (FileFormatException)
                                            {
                                            }
                                            catch (Exception)
                                            {
                                            }

                                            // When the batch reaches MaxNumDocsBatchSize it is
                                            // ended and indexed at once. For example, with a batch
                                            // size of 500, the 500th queued item triggers
                                            // EndBatchAddOnThread.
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
                                // For example, with a 50,000-byte record area, a record starting
                                // at 49,500 gives 0.99, so the tail is repaired. A record starting
                                // at 10,000 gives 0.2, so a full rebuild scan is queued.
                                if (recStartDetected && fileSizeAtStart > 0 && (((double)streamPosBeforeRead) / ((double)fileSizeAtStart)) > .98)
                                { //if got to the end of the file, and just failed at the end, then there is no need to re-write a cache file, its ok
                                    needToRebuildCachFile = true;
                                }
                                else
                                {
                                    needToCreateNewCacheFile = true;
                                }
                                break;
                            }
                            // Each record read in full counts as one step, whether it was added or
                            // skipped.
                            progress.AddStepsComplete(1); //successfully processed a file
                        }
                        catch (OperationCanceledException)
                        {
                        }
                        catch (Exception)
                        {
                            // A read that threw leaves the record with the start position and
                            // flags set so far. A truncated record therefore has its start flag
                            // set but not its end flag.
                            streamPosBeforeRead = recToFill.RecStartStreamPos;
                            recStartDetected = recToFill.RecStartDetected;
                            recEndDetected = recToFill.RecEndDetected;
                            //when close to the end of the file (within 98% byte-wise), a failure there does not require a new cache file
                            if (!recStartDetected || !recEndDetected)
                            {
                                if (recStartDetected && fileSizeAtStart > 0 && (((double)streamPosBeforeRead) / ((double)fileSizeAtStart)) > .98)
                                { //if got to the end of the file, and just failed at the end, then there is no need to re-write a cache file, its ok
                                    needToRebuildCachFile = true;
                                }
                                else
                                {
                                    // A bad start marker, or a failure in the first 98% of the
                                    // area, queues a new cache file through a rebuild scan.
                                    needToCreateNewCacheFile = true;
                                    FileOperationsCommon.TraceException(new Exception("Outlook cache file corruption was detected. Not able to find start or end of record. The creation of a new file has been queued."), MethodBase.GetCurrentMethod().Name, "", true, GlobalsAkin.ProductVersion);
                                }
                            }
                            // The loop also stops when the record was read in full but a later
                            // step threw; in that case neither flag is set.
                            break;
                        }
                        // totalItemsScanned is a field and keeps growing across calls. It is not
                        // increased for the iteration that ends with a break.
                        totalItemsScanned++;
                    }//end while

                    CheckForPausedProcess();

                    if (SearchIndexManager.ContentIndex != null &&
                        SearchIndexManager.ContentIndex.ThreadBatches[threadIndex].ItemsToIndex.Count > 0)
                    {
                        // Items left below the batch size are indexed here, so the last partial
                        // batch is not lost.
                        SearchIndexManager.ContentIndex.EndBatchAddOnThread(threadIndex, topNTermsLimit);
                    }

                    buildNewCacheFile = false;
                    newCacheFilePath = string.Empty;
                    if (!scanSettings.CancelToken.IsCancellationRequested && emailsToRemoveFromCacheFile.Count > 0)
                    {
                        // The rewrite must run before br is closed at the end, because it reads
                        // the records again from the same decoded stream.
                        buildNewCacheFile = BuildNewCacheFileRemovingSpecificEmails(filePath, br, emailsToRemoveFromCacheFile, out newCacheFilePath);
                    }

                    if (senderReceiverItemsHaveBeenIndexed)
                    {
                        // Finalized once for all addresses added in this pass.
                        SearchIndexManager.EmailSenderReceiverSearchIndex.FinalizeIndex(false);
                    }
                }
                else if (!writtenSuccessfully)
                {
                    // A header marked unsuccessful means the writer did not finish. Nothing is
                    // read, and a rebuild is queued below.
                    retVal = false;
                    needToCreateNewCacheFile = true;
                    FileOperationsCommon.TraceException(new Exception("Outlook cache file header has value of 'false' for property 'WrittenSuccessfully'. Property 'CountOfRecords' = " + countOfRecordsToRead), MethodBase.GetCurrentMethod().Name, "", true, GlobalsAkin.ProductVersion);
                }
                // Both are closed before the file is replaced, so that the delete and move below
                // can succeed.
                br.Close();
                localFileStream.Close();
                if (buildNewCacheFile && !string.IsNullOrEmpty(newCacheFilePath))
                {
                    // The old cache file is replaced by the rewritten .TMP file, which keeps the
                    // same name.
                    File.Delete(filePath);
                    File.Move(newCacheFilePath, filePath);
                }

                if (itemsHaveBeenIndexed)
                {
                    // Finalized once for the whole file, and only when at least one item was
                    // queued for content indexing.
                    SearchIndexManager.ContentIndex.FinalizeIndex(doGCCollect);
                }

                // After a cancellation, neither a repair nor a rebuild scan is started.
                scanSettings.CancelToken.ThrowIfCancellationRequested();
                if (needToRebuildCachFile && !buildNewCacheFile)
                {
                    // A repair is skipped when the file was just rewritten. The offset adds the
                    // five header bytes to the failed record's buffer position. For example, a
                    // failure at 49,500 gives file offset 49,505.
                    RepairOutlookContentFile(filePath, (streamPosBeforeRead + streamPosAt4thItem));
                }
                else if (needToCreateNewCacheFile)
                {
                    // The queued job has no file directories and scans only Outlook email,
                    // building a new email file. It copies the account, limit and deleted-items
                    // settings from the current scan.
                    ScanSettings scanSettingsClone = new ScanSettings();
                    scanSettingsClone.FileScanDirectories = new System.Collections.Generic.List<string>(3);
                    scanSettingsClone.ScanOutlookEmail = true;
                    scanSettingsClone.BuildNewEmailFile = true;
                    scanSettingsClone.ScanContentAllAccounts = scanSettings.ScanContentAllAccounts;
                    scanSettingsClone.MaxNumEmailsToScan = scanSettings.MaxNumEmailsToScan;
                    scanSettingsClone.ScanDeletedEmail = scanSettings.ScanDeletedEmail;
                    AddScanJob(scanSettingsClone, 0, 0, false);
                }
                return retVal;
                }
                finally
                {
                    localFileStream.Close();
                }
            }
            // Reached only when the file does not exist.
            retVal = false;
            return retVal;
        }

        /// <summary>
        /// If another process has requested PauseOthers, this blocks until processing may continue.
        /// While blocked, the content index status is set to Paused and then restored to its
        /// previous value, so the indexer sees the pause too.
        /// </summary>
        private void CheckForPausedProcess()
        {
            if (this.ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.PauseOthers)
            {
                if (SearchIndexManager.ContentIndex == null)
                {
                    WaitForProcessingToContinue();
                    return;
                }
                IndexStatusTypes prevIndexStatus = SearchIndexManager.ContentIndex.IndexStatusType;
                SearchIndexManager.ContentIndex.IndexStatusType = IndexStatusTypes.Paused;
                WaitForProcessingToContinue();
                SearchIndexManager.ContentIndex.IndexStatusType = prevIndexStatus;
            }
        }


        /// <summary>
        /// Callback used by the content index to record on a DataReference whether it holds indexed
        /// content. An id missing from DataRefsByIdDict is ignored. The modified date is set to now
        /// only when asked.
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
        /// Writes a copy of the decoded records to cacheFilePath plus ".TMP", leaving out those
        /// whose EntryId is in the given set. The replacement is left to the caller. It returns
        /// true whenever it completes without throwing.
        /// </summary>
        private bool BuildNewCacheFileRemovingSpecificEmails(string cacheFilePath, BinaryReader br, HashSet<string> emailsToRemoveFromCacheFile, out string tempFilepath)
        {
            bool retVal = false;
            int countOfRecordsInNewFile = 0;
            tempFilepath = cacheFilePath + ".TMP";
            // br reads the decoded record area without its header, so rewinding to 0 starts at the
            // first record.
            br.BaseStream.Position = 0;
            OutlookCacheFileRecord recToRead = new OutlookCacheFileRecord();
            FileStream workingFileStream = new FileStream(tempFilepath, FileMode.Create, FileAccess.Write);
            MemoryStream bufferMemStream = new MemoryStream(100000);
            BinaryWriter bw = new BinaryWriter(bufferMemStream);
            try
            {
                // A temporary header of count 0 and false is written first, unchanged by the byte
                // transform. If the copy stops early, the file still marks itself as not written
                // successfully until the header is rewritten.
                bw.Write(0); bw.Write(false);
                bw.Flush(); //the file header is Int32 EmailCount; bool WrittenSuccessfully
                WriteMemoryStreamBytesToFileStream(bufferMemStream, workingFileStream, false);
                while (br.BaseStream.Position < br.BaseStream.Length)
                {
                    recToRead.Clear();
                    // A read error ends the copy through the empty catch. Records already copied
                    // are kept and the header still gets the count of those records.
                    ReadOutlookCacheFileRecordFromStream(br, recToRead);
                    if (!emailsToRemoveFromCacheFile.Contains(recToRead.EntryId))
                    {
                        WriteOutlookCacheFileRecordToStream(bw, recToRead);
                        countOfRecordsInNewFile++;
                    }
                    // Records are buffered and flushed to the file after every 1,000 bytes or
                    // more. Each chunk passes through the byte transform on the way out.
                    if (bufferMemStream.Length >= 1000)
                    {
                        bw.Flush();
                        WriteMemoryStreamBytesToFileStream(bufferMemStream, workingFileStream, true);
                    }
                }
            }
            catch { }
            bw.Flush();
            // Writes the last partial buffer. It is a no-op when the buffer is empty.
            WriteMemoryStreamBytesToFileStream(bufferMemStream, workingFileStream, true);
            //write the header again with the final record count
            workingFileStream.Flush();
            // The final header overwrites the temporary one in place. It is the same five bytes
            // long, so the records that follow are untouched. For example, a file of 40 records
            // with 2 removed gets a count of 38 and true.
            workingFileStream.Position = 0;
            bw.BaseStream.Position = 0;
            bw.Write(countOfRecordsInNewFile);
            bw.Write(true);
            bw.Flush();
            WriteMemoryStreamBytesToFileStream(bufferMemStream, workingFileStream, false);
            workingFileStream.Flush();
            workingFileStream.Close();
            retVal = true;

            return retVal;
        }

        /// <summary>
        /// Appends the buffered bytes to the file stream, passing them through the byte transform
        /// only when asked. It then empties the buffer so the same MemoryStream can be reused. An
        /// empty buffer writes nothing.
        /// </summary>
        private void WriteMemoryStreamBytesToFileStream(MemoryStream ms, FileStream fs, bool obfuscateBytes)
        {
            if (ms.Length > 0)
            {
                byte[] fileBytes = ms.ToArray();
                if (obfuscateBytes)
                {
                    ObfuscateDeObfuscateBytes(ref fileBytes);
                }
                fs.Write(fileBytes, 0, fileBytes.Length);
                ms.SetLength(0);
            }
        }

        /// <summary>
        /// Transforms the array in place through the shared StringTransformation routine. The same
        /// call is used when reading and when writing cache files.
        /// </summary>
        private void ObfuscateDeObfuscateBytes(ref byte[] bytes)
        {
            CommonAnalytics.StringTransformation.ObfuscateDeObfuscateBytes(ref bytes);
        }

        /// <summary>
        /// Reads one record in its fixed field order: start marker, create date string, item type,
        /// folder entry id, entry index, entry id, subject, context path, keywords, text,
        /// attachment flag and end marker. It throws on a wrong marker, and BinaryReader throws at
        /// end of stream. The flags set before the throw tell the caller how far the read got.
        /// </summary>
        private void ReadOutlookCacheFileRecordFromStream(BinaryReader br, OutlookCacheFileRecord recToFill)
        {
            // The position is saved before any read, so a failed record can still be located.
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
            string createDateStr = br.ReadString();
            // Parsed with Convert.ToDateTime, the counterpart of the DateTime.ToString() used by
            // the writer. Both use the current culture's format.
            DateTime createDate = Convert.ToDateTime(createDateStr);
            recToFill.CreateDate = createDate;
            int itemTypeInt = br.ReadInt32();
            // The Int32 is cast without a range check, so an unknown value only matches none of
            // the type branches in the caller.
            recToFill.ItemType = (OutlookFullTextItemTypes)itemTypeInt;
            recToFill.FolderEntryId = br.ReadString();
            recToFill.EntryIndex = br.ReadInt32();
            recToFill.EntryId = br.ReadString();
            recToFill.ItemSubject = br.ReadString();
            recToFill.ContextPath = br.ReadString();
            recToFill.Keywords = br.ReadString();
            recToFill.ItemText = br.ReadString();
            recToFill.HasAttachments = br.ReadBoolean();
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
        /// Writes the fields in exactly the order that ReadOutlookCacheFileRecordFromStream
        /// expects. The markers are written from the record itself, so a record read and then
        /// written again keeps the same markers.
        /// </summary>
        private void WriteOutlookCacheFileRecordToStream(BinaryWriter bw, OutlookCacheFileRecord recToWrite)
        {
            bw.Write(recToWrite.RecordStart);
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
