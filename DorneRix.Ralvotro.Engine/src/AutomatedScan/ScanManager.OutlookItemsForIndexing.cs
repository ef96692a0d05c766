/*
 * Feeds items sent in batches by the Outlook add-in into the index through DataManager, and also
 * runs the favorites and file-directory scans. Every entry point first checks the shared
 * scanProcessSynchronizer and, while it reports Send, pauses in WaitForProcessingToContinue. Batch
 * methods keep a hash set of Outlook entry ids for each item type, so a repeated item is counted
 * but not added twice. They advance scanProgress by one step per item and refresh
 * lastOutlookDataReceivedTime, which WaitUntilOutlookFinishesSending reads to decide that Outlook
 * has gone quiet. CheckOutlookRunning starts Outlook if allowed and confirms the add-in is
 * listening, resetting host services or restarting Outlook when needed. RepairOutlookContentFile
 * cuts a content file down to a given length.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Threading;
using DorneRix.Ralvotro.WCFSharedContracts;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.ProcessManagement;
using DorneRix.Ralvotro.SearchMatch;
using DorneRix.Ralvotro.Engine.Data;
using DorneRix.Ralvotro.Engine.SatelliteClients.OfficeClients;
using DorneRix.Ralvotro.Engine.Data.FileSystem;
using DorneRix.Ralvotro.CommonAnalytics;

namespace DorneRix.Ralvotro.Engine.AutomatedScan
{
    public sealed partial class ScanManager
    {
        #region Methods

        /// <summary>
        /// Truncates filePath to its first stopAtStreamPos bytes by copying them into a sibling
        /// file with a .TMP suffix and then swapping that file in. Returns false if a leftover temp
        /// file cannot be removed or if the delete-and-rename swap throws. The open and copy steps
        /// have no catch, so their exceptions reach the caller once both streams are closed.
        /// </summary>
        private bool RepairOutlookContentFile(string filePath, long stopAtStreamPos)
        {
            bool result = false;

            // The temp file sits beside the original, so the final Move stays within one folder.
            string newFilePath = filePath + ".TMP";
            
            try
            {
                // A leftover temp file is removed first, and a failure to remove it returns false
                // before the original has been touched.
                if (File.Exists(newFilePath)) File.Delete(newFilePath);
            }
            catch
            {
                return false;
            }

            // The original is opened read-only, and the temp file is opened with FileMode.Create,
            // which truncates any file of that name.
            FileStream oldFile = null;
            FileStream newFile = null;
            try
            {
            oldFile = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            BinaryReader oldReader = new BinaryReader(oldFile);

            newFile = new FileStream(newFilePath, FileMode.Create, FileAccess.Write);
            BinaryWriter newFileWriter = new BinaryWriter(newFile);

            // The copy runs in chunks of at most 2000 bytes, so a large file is never read into
            // memory at once.
            int readIncrement = 2000;
            long bytesLeftToRead = 0;
            byte[] bytes;

            while (oldReader.BaseStream.Position < stopAtStreamPos)
            {
                // The last chunk is shortened to exactly what remains, so the copy stops at
                // stopAtStreamPos. For example, with stopAtStreamPos 4500 the reads are 2000, 2000
                // and 500 bytes.
                bytesLeftToRead = (stopAtStreamPos - oldReader.BaseStream.Position);
                if (bytesLeftToRead >= 2000)
                    readIncrement = 2000;
                else
                    readIncrement = (int)bytesLeftToRead;

                bytes = oldReader.ReadBytes(readIncrement);

                newFileWriter.Write(bytes);
            }

            // Both files are closed before the delete, because Windows will not delete or replace
            // a file that still has an open handle.
            oldReader.Close();
            oldFile.Close();

            // Flushing the writer first pushes its buffered bytes into the stream before the
            // stream itself is flushed and closed.
            newFileWriter.Flush();
            newFile.Flush();
            newFile.Close();
            }
            finally
            {
                if (oldFile != null) oldFile.Close();
                if (newFile != null) newFile.Close();
            }

            // At this point the copy is complete, and only the swap below can still turn the
            // result into false.
            result = true;

            //delete existing file
            try
            {
                // Delete has to come before Move, because File.Move does not overwrite an existing
                // destination.
                File.Delete(filePath);
                File.Move(newFilePath, filePath);
            }
            catch (Exception ex)
            {
                FileOperationsCommon.TraceException(ex,
                                                    "Trapped in RepairOutlookContentFile",
                                                    "",
                                                    true,
                                                    Globals.ProductVersion);

                return false;
            }

            return result;
        }

        /// <summary>
        /// Blocks the calling thread until Outlook has sent nothing for more than 60 seconds, then
        /// returns true. The clock is lastOutlookDataReceivedTime, which the batch methods refresh
        /// for each item. Returns false if the loop ends because of cancellation, the global
        /// terminate flag, or listeningForOutlookData becoming false.
        /// </summary>
        private bool WaitUntilOutlookFinishesSending(CancellationToken cancelToken)
        {
            bool result = false;

            // Each pass re-reads all three exit conditions, so any one of them ends the wait on
            // the next pass.
            while (!cancelToken.IsCancellationRequested && !GlobalsAkin.TerminateAllProcessing && listeningForOutlookData)
            {
                // While the synchronizer is in Send, the idle clock is held at now, so time spent
                // paused never counts toward the 60 seconds.
                if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Send)
                {
                    lastOutlookDataReceivedTime = DateTime.Now;
                }

                TimeSpan ts = DateTime.Now.Subtract(lastOutlookDataReceivedTime);
                // Example: if the last item arrived at second 0 and nothing follows, the first
                // pass after second 60 returns true.
                if (ts.TotalSeconds > 60)
                {
                    return true;
                }
            }

            return result;
        }

        /// <summary>
        /// Pauses the caller while the synchronizer reports Send, and does nothing if the state is
        /// not Send on entry. The loop exits once the state leaves Send or TerminateAllProcessing
        /// is set. If the state has moved to Receive, it keeps waiting until 3 seconds have passed
        /// since the method was entered. For example, Send lasting 1 second and then Receive gives
        /// about 3 seconds in total, while Send lasting 5 seconds returns as soon as the state
        /// changes.
        /// </summary>
        private void WaitForProcessingToContinue()
        {
            DateTime waitStart = DateTime.Now;
            double timeWaited = 0;
            if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Send)
            {
                while ((!GlobalsAkin.TerminateAllProcessing && scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Send) ||
                        (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Receive && timeWaited < MinimumPauseWaitSeconds))
                {
                    // timeWaited is measured from entry, not from the switch to Receive, so a long
                    // Send phase uses up the 3-second grace period.
                    timeWaited = DateTime.Now.Subtract(waitStart).TotalSeconds;
                }
            }
        }

        /// <summary>
        /// Returns true only when Outlook is running and its add-in confirms it is listening.
        /// Returns false at once when Outlook is not running and AutoStartOutlook is off. Otherwise
        /// it may start Outlook, reset the host WCF service through a callback and restart Outlook,
        /// so one call can block for tens of seconds.
        /// </summary>
        public bool CheckOutlookRunning()
        {
            //check if Outlook is running, if not, start it
            bool outlookRunning = ProcessStarter.IsProcessRunning("OUTLOOK");
            // These defaults are used when the settings below cannot be read.
            int timeoutSeconds = 5;
            int attempts = 5;
            if (!outlookRunning && !GlobalsAkin.AutoStartOutlook)
            {
                return false;
            }

            DatabaseSetting ds;
            try
            {
                ds = null;
                // Any exception from the setting lookup or from the integer conversion lands in
                // the catch below.
                ds = DataManager.Instance.GetDatabaseSettingHavingValueOrSecondaryKey("OutlookCommTimeout", null, null);
                // If the timeout reads but the attempts setting fails, the timeout from the
                // database is kept and attempts stays at 5. A failure here is only traced and
                // never returned.
                timeoutSeconds = Convert.ToInt32(ds.Value);

                ds = DataManager.Instance.GetDatabaseSettingHavingValueOrSecondaryKey("OutlookCommAttempts", null, null);
                attempts = Convert.ToInt32(ds.Value);
            }
            catch
            {
                FileOperationsCommon.TraceException(new Exception("Could not retrieve Outlook communication timeout or attempts settings"), 
                                                    MethodInfo.GetCurrentMethod().Name, 
                                                    null, 
                                                    true, 
                                                    Globals.ProductVersion);
            }
            
            if (!outlookRunning)
            {
                // This point is reached only when auto-start is allowed, because the not-running
                // case without auto-start has already returned above.
                ProcessStarter.StartProcess("Outlook.exe");
                // A fixed 15-second pause comes before the process is checked again.
                Thread.Sleep(TimeSpan.FromSeconds(15));

                outlookRunning = ProcessStarter.IsProcessRunningWithRetry("OUTLOOK", 5, 2);
                if (!outlookRunning)
                {
                    return false;
                }
            }

            // The first confirmation uses the configured attempts and timeout, and it observes the
            // scan's cancellation token.
            bool confirmedOutlookListening = OutlookClientProxy.ConfirmOutlookIsListening(0, attempts, timeoutSeconds, scanCancelTokenSource.Token);
            if (!confirmedOutlookListening)
            {
                scanProgress.UpdateMessage = "Outlook is not listening. Restarting host services. Please wait...";

                if (ResetHostWCFServiceInterfaceCallback != null)
                {
                    // The callback receives the shared synchronizer. If no callback is set, the
                    // method goes straight to the single recheck.
                    ResetHostWCFServiceInterfaceCallback(scanProcessSynchronizer);
                }

                scanProgress.UpdateMessage = "Checking if Outlook is listening. Please wait...";
                // After the reset, only one attempt is made before falling back to checking the
                // process itself.
                confirmedOutlookListening = OutlookClientProxy.ConfirmOutlookIsListening(0, 1, timeoutSeconds, scanCancelTokenSource.Token);
                if (!confirmedOutlookListening)
                {
                    //check if Outlook is running, if not, start it

                    outlookRunning = ProcessStarter.IsProcessRunningWithRetry("OUTLOOK", 1, 1);
                    // A missing process means Outlook has closed, so it is started again. A
                    // process that is running but still does not answer is reported to the user as
                    // probably still starting.
                    if (!outlookRunning)
                    {
                        ProcessStarter.StartProcess("Outlook.exe");
                        Thread.Sleep(TimeSpan.FromSeconds(15));

                        outlookRunning = ProcessStarter.IsProcessRunningWithRetry("OUTLOOK", 5, 2);
                        if (!outlookRunning)
                        {
                            return false;
                        }

                        scanProgress.UpdateMessage = "Re-establishing Outlook communication. Please wait...";

                        // This adds 5 more seconds on top of the 15 above before the full
                        // confirmation with the configured attempts.
                        Thread.Sleep(TimeSpan.FromSeconds(5));

                        confirmedOutlookListening = OutlookClientProxy.ConfirmOutlookIsListening(0, attempts, timeoutSeconds, scanCancelTokenSource.Token);

                        if (confirmedOutlookListening)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // The transient message is shown only if a UI callback is set, and false
                        // is returned either way.
                        if (SendMessageTransientToUICallback != null)
                        {
                            SendMessageTransientToUICallback("Cannot communicate with Outlook Add-In yet, it may be starting up.", 5000, 800);
                        }
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Adds one contact when contact scanning is enabled, treating PersonItem and
        /// OrganizationItem the same way. Relations are replaced with an empty list, the item is
        /// marked as coming from a scan, and it is passed to DataManager. A contact of any other
        /// type is ignored. Unlike the batch method, there is no duplicate check.
        /// </summary>
        public bool AddNewContactForIndexing(InfoObjectRalvotro contact)
        {
            bool result = false;

            if (scanContacts)
            {
                OrganizationItem contactOrg = null;
                PersonItem contactPerson = null;

                // Both casts use as, so at most one of the two holds the contact and the other is
                // null.
                contactOrg = contact as OrganizationItem;
                contactPerson = contact as PersonItem;

                if (contactPerson != null)
                {
                    // Relations are reset before adding, so the stored item starts with an empty
                    // list instead of the one it arrived with.
                    contactPerson.Relations = new List<Relation>();
                    if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Send)
                    {
                        WaitForProcessingToContinue();
                    }

                    contactPerson.IsFromScan = true;
                    DataManager.Instance.AddInfoObject(contactPerson);

                    result = true;
                }
                else if (contactOrg != null)
                {
                    contactOrg.Relations = new List<Relation>();
                    if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Send)
                    {
                        WaitForProcessingToContinue();
                    }

                    contactOrg.IsFromScan = true;
                    DataManager.Instance.AddInfoObject(contactOrg);

                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Adds a batch of contacts only while listeningForOutlookData is set; otherwise it does
        /// nothing and returns false. Each item is keyed by OutlookEntryId in
        /// contactsAlreadyAddedHashset, and an id seen before is skipped but still counted. For
        /// example, in a batch of three where the second id is already in the set, two items are
        /// added, yet totalItemsScanned and the progress steps both rise by three.
        /// </summary>
        public bool AddNewBatchOfContactsForIndexing(ICollection<InfoObjectRalvotro> contacts, CancellationToken cancelToken)
        {
            bool result = false;
            OrganizationItem contactOrg = null;
            PersonItem contactPerson = null;
            if (listeningForOutlookData)
            {
                // Marks the scan as running as soon as a batch arrives.
                scanStatus.StatusType = ScanStatusTypes.Running;

                if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Send)
                {
                    WaitForProcessingToContinue();
                }
                // Refreshing the timestamp here tells WaitUntilOutlookFinishesSending that data is
                // still coming, even before the first item is handled.
                lastOutlookDataReceivedTime = DateTime.Now;

                // The whole batch size is registered up front, and each item handled below
                // completes one step.
                scanProgress.AddBatchSteps(contacts.Count);
                scanProgress.BatchProcessName = "Getting Outlook Contacts";

                foreach (InfoObjectRalvotro contact in contacts)
                {
                    if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Send)
                    {
                        WaitForProcessingToContinue();
                    }

                    // Cancellation skips each remaining item instead of breaking out, so the loop
                    // still runs to the end. The skipped items do not complete their steps, and
                    // the method returns true.
                    if (cancelToken.IsCancellationRequested)
                    {
                        continue;
                    }

                    // A null set ends the method with false in the middle of the batch, after the
                    // batch steps were added and any earlier items were stored.
                    if (contactsAlreadyAddedHashset != null)
                    {
                        if (!contactsAlreadyAddedHashset.Contains(contact.OutlookEntryId))
                        {
                            // The id is recorded before the item is stored, so a repeat later in
                            // the same batch is also skipped.
                            contactsAlreadyAddedHashset.Add(contact.OutlookEntryId);

                            contactOrg = contact as OrganizationItem;
                            contactPerson = contact as PersonItem;

                            if (contactPerson != null)
                            {
                                contactPerson.Relations = new List<Relation>();
                                if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Send)
                                {
                                    WaitForProcessingToContinue();
                                }

                                contactPerson.IsFromScan = true;
                                DataManager.Instance.AddInfoObject(contactPerson);
                            }
                            else if (contactOrg != null)
                            {
                                contactOrg.Relations = new List<Relation>();
                                if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Send)
                                {
                                    WaitForProcessingToContinue();
                                }

                                contactOrg.IsFromScan = true;
                                DataManager.Instance.AddInfoObject(contactOrg);
                            }
                        }

                        // These lines run for new and repeated ids alike, so progress reflects
                        // items received rather than items added.
                        lastOutlookDataReceivedTime = DateTime.Now;
                        totalItemsScanned++;
                        scanProgress.AddStepsComplete(1);
                    }
                    else
                    {
                        return false;
                    }
                }
                lastOutlookDataReceivedTime = DateTime.Now;
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Adds one task when task scanning is enabled, following the same steps as the
        /// single-contact method, with no duplicate check.
        /// </summary>
        public bool AddNewTaskForIndexing(TaskItem task)
        {
            bool result = false;

            if (scanTasks)
            {
                task.Relations = new List<Relation>();
                if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Send)
                {
                    WaitForProcessingToContinue();
                }

                task.IsFromScan = true;
                DataManager.Instance.AddInfoObject(task);

                result = true;
            }

            return result;
        }

        /// <summary>
        /// Follows the same flow as AddNewBatchOfContactsForIndexing, keyed by
        /// tasksAlreadyAddedHashset, but without the split by type.
        /// </summary>
        public bool AddNewBatchOfTasksForIndexing(ICollection<TaskItem> tasks, CancellationToken cancelToken)
        {
            bool result = false;

            if (listeningForOutlookData)
            {
                scanStatus.StatusType = ScanStatusTypes.Running;

                if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Send)
                {
                    WaitForProcessingToContinue();
                }
                lastOutlookDataReceivedTime = DateTime.Now;

                scanProgress.AddBatchSteps(tasks.Count);
                scanProgress.BatchProcessName = "Getting Outlook Tasks";

                foreach (TaskItem task in tasks)
                {
                    if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Send)
                    {
                        WaitForProcessingToContinue();
                    }

                    if (cancelToken.IsCancellationRequested)
                    {
                        continue;
                    }

                    if (tasksAlreadyAddedHashset != null)
                    {
                        if (!tasksAlreadyAddedHashset.Contains(task.OutlookEntryId))
                        {
                            tasksAlreadyAddedHashset.Add(task.OutlookEntryId);
                            task.Relations = new List<Relation>();
                            if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Send)
                            {
                                WaitForProcessingToContinue();
                            }

                            task.IsFromScan = true;
                            DataManager.Instance.AddInfoObject(task);
                        }
                        lastOutlookDataReceivedTime = DateTime.Now;
                        totalItemsScanned++;
                        scanProgress.AddStepsComplete(1);
                    }
                    else
                    {
                        return false;
                    }
                }
                lastOutlookDataReceivedTime = DateTime.Now;
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Adds one note when note scanning is enabled, following the same steps as the single-task
        /// method.
        /// </summary>
        public bool AddNewNoteForIndexing(NoteItem note)
        {
            bool result = false;

            if (scanNotes)
            {
                note.Relations = new List<Relation>();
                if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Send)
                {
                    WaitForProcessingToContinue();
                }

                note.IsFromScan = true;
                DataManager.Instance.AddInfoObject(note);

                result = true;
            }

            return result;
        }

        /// <summary>
        /// Batch flow for notes, deduplicated through notesAlreadyAddedHashset. Returns false when
        /// not listening or when the set is null.
        /// </summary>
        public bool AddNewBatchOfNotesForIndexing(ICollection<NoteItem> notes, CancellationToken cancelToken)
        {
            bool result = false;

            if (listeningForOutlookData)
            {
                scanStatus.StatusType = ScanStatusTypes.Running;

                if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Send)
                {
                    WaitForProcessingToContinue();
                }
                lastOutlookDataReceivedTime = DateTime.Now;

                scanProgress.AddBatchSteps(notes.Count);
                scanProgress.BatchProcessName = "Getting Outlook Notes";

                foreach (NoteItem note in notes)
                {
                    if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Send)
                    {
                        WaitForProcessingToContinue();
                    }

                    if (cancelToken.IsCancellationRequested)
                    {
                        continue;
                    }

                    if (notesAlreadyAddedHashset != null)
                    {
                        if (!notesAlreadyAddedHashset.Contains(note.OutlookEntryId))
                        {
                            notesAlreadyAddedHashset.Add(note.OutlookEntryId);
                            note.Relations = new List<Relation>();
                            if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Send)
                            {
                                WaitForProcessingToContinue();
                            }

                            note.IsFromScan = true;
                            DataManager.Instance.AddInfoObject(note);
                        }
                        lastOutlookDataReceivedTime = DateTime.Now;
                        totalItemsScanned++;
                        scanProgress.AddStepsComplete(1);
                    }
                    else
                    {
                        return false;
                    }
                }
                lastOutlookDataReceivedTime = DateTime.Now;
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Adds one calendar entry when calendar scanning is enabled, following the same steps as
        /// the single-task method.
        /// </summary>
        public bool AddNewCalendarEventForIndexing(EventItem calendarEvent)
        {
            bool result = false;

            if (scanCalendar)
            {
                calendarEvent.Relations = new List<Relation>();
                if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Send)
                {
                    WaitForProcessingToContinue();
                }

                calendarEvent.IsFromScan = true;
                DataManager.Instance.AddInfoObject(calendarEvent);

                result = true;
            }

            return result;
        }

        /// <summary>
        /// Batch flow for calendar entries, deduplicated through calendarItemsAlreadyAddedHashset,
        /// with the same cancellation and null-set behaviour as the contact batch.
        /// </summary>
        public bool AddNewBatchOfCalendarEventsForIndexing(ICollection<EventItem> calendarEvents, CancellationToken cancelToken)
        {
            bool result = false;

            if (listeningForOutlookData)
            {
                scanStatus.StatusType = ScanStatusTypes.Running;

                if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Send)
                {
                    WaitForProcessingToContinue();
                }
                lastOutlookDataReceivedTime = DateTime.Now;

                scanProgress.AddBatchSteps(calendarEvents.Count);
                scanProgress.BatchProcessName = "Getting Outlook Calendar Items";

                foreach (EventItem calendarEvent in calendarEvents)
                {
                    if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Send)
                    {
                        WaitForProcessingToContinue();
                    }
                    if (cancelToken.IsCancellationRequested)
                    {
                        continue;
                    }
                    if (calendarItemsAlreadyAddedHashset != null)
                    {
                        if (!calendarItemsAlreadyAddedHashset.Contains(calendarEvent.OutlookEntryId))
                        {
                            calendarItemsAlreadyAddedHashset.Add(calendarEvent.OutlookEntryId);
                            calendarEvent.Relations = new List<Relation>();
                            if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Send)
                            {
                                WaitForProcessingToContinue();
                            }

                            calendarEvent.IsFromScan = true;
                            DataManager.Instance.AddInfoObject(calendarEvent);
                        }
                        lastOutlookDataReceivedTime = DateTime.Now;
                        totalItemsScanned++;
                        scanProgress.AddStepsComplete(1);
                    }
                    else
                    {
                        return false;
                    }
                }
                lastOutlookDataReceivedTime = DateTime.Now;
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Adds one e-mail when e-mail scanning is enabled, and records its folder entry id, entry
        /// id and folder index on DataManager as the position of the last e-mail read. Unlike the
        /// batch method, it does not call WriteLastEmailScanInfo.
        /// </summary>
        public bool AddNewEmailForIndexing(EmailItemAkin email)
        {
            bool result = false;

            if (scanEmail)
            {
                email.Relations = new List<Relation>();
                if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Send)
                {
                    WaitForProcessingToContinue();
                }

                email.IsFromScan = true;
                DataManager.Instance.AddInfoObject(email);
                result = true;
                // These three values are set only after the add call returns, so they always
                // describe an item that has already been passed to DataManager.
                DataManager.Instance.EntryIdOfLastOutlookEmailFolderRead = email.OutlookFolderEntryId;
                DataManager.Instance.EntryIdOfLastOutlookEmailRead = email.OutlookEntryId;
                DataManager.Instance.IndexOfLastOutlookEmailRead = email.OutlookFolderItemIndex;
            }

            return result;
        }

        /// <summary>
        /// Batch flow for e-mails, deduplicated through emailsAlreadyAddedHashset. Each new e-mail
        /// also updates the last-read position on DataManager, and that position is written out
        /// once after the loop.
        /// </summary>
        public bool AddNewBatchOfEmailsForIndexing(ICollection<EmailItemAkin> emails, CancellationToken cancelToken)
        {
            bool result = false;

            if (listeningForOutlookData)
            {
                scanStatus.StatusType = ScanStatusTypes.Running;

                if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Send)
                {
                    WaitForProcessingToContinue();
                }
                lastOutlookDataReceivedTime = DateTime.Now;

                scanProgress.AddBatchSteps(emails.Count);
                scanProgress.BatchProcessName = "Getting Outlook Email";

                foreach (EmailItemAkin email in emails)
                {
                    if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Send)
                    {
                        WaitForProcessingToContinue();
                    }

                    if (cancelToken.IsCancellationRequested)
                    {
                        continue;
                    }

                    if (emailsAlreadyAddedHashset != null)
                    {
                        email.CurrentValue.ToUpperInvariant().Replace("\"", string.Empty);
                        if (!emailsAlreadyAddedHashset.Contains(email.OutlookEntryId))
                        {
                            emailsAlreadyAddedHashset.Add(email.OutlookEntryId);
                            email.Relations = new List<Relation>();
                            if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Send)
                            {
                                WaitForProcessingToContinue();
                            }

                            email.IsFromScan = true;
                            DataManager.Instance.AddInfoObject(email);
                            // A repeated id leaves the last-read position unchanged, so it tracks
                            // the last e-mail actually added.
                            DataManager.Instance.EntryIdOfLastOutlookEmailFolderRead = email.OutlookFolderEntryId;
                            DataManager.Instance.EntryIdOfLastOutlookEmailRead = email.OutlookEntryId;
                            DataManager.Instance.IndexOfLastOutlookEmailRead = email.OutlookFolderItemIndex;
                        }
                        lastOutlookDataReceivedTime = DateTime.Now;
                        totalItemsScanned++;
                        scanProgress.AddStepsComplete(1);
                    }
                    else
                    {
                        return false;
                    }
                }
                lastOutlookDataReceivedTime = DateTime.Now;
                result = true;
                // This write is reached only when the loop finishes, including a cancelled run.
                // The early false return for a null set skips it.
                DataManager.Instance.WriteLastEmailScanInfo();
            }

            return result;
        }
        
        /// <summary>
        /// Indexes a favorites folder under the topic found by the name Websites. Unlike the batch
        /// methods, it throws OperationCanceledException when cancellation is requested, before any
        /// scanning starts.
        /// </summary>
        private void ScanIEFavorites(string IEFavoriteDir, CancellationToken cancelToken)
        {
            if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Send)
            {
                WaitForProcessingToContinue();
            }
            cancelToken.ThrowIfCancellationRequested();

            scanProgress.UpdateMessage = "Scanning Favorites...";

            InfoObjectRalvotro topicContainerWebsites = DataManager.Instance.GetTopicObjectByNameContainingContext("Websites", 
                                                                                                               "Websites", 
                                                                                                               false, 
                                                                                                               false);
            // The shared FileOperations.FilesAlreadyAddedHashSet is passed in; the directory scan
            // below uses the same set.
            FileOperations.GetTopicsAndItemsForDirectory(IEFavoriteDir, 
                                                         false, 
                                                         topicContainerWebsites, 
                                                         true, 
                                                         cancelToken, 
                                                         scanProgress, 
                                                         FileOperations.FilesAlreadyAddedHashSet);
        }

        /// <summary>
        /// Scans the given folders through FileOperations and returns the paths it reports as not
        /// existing. A null or empty list gives an empty result. If cancellation is already
        /// requested before the scan, the whole input list is returned.
        /// </summary>
        private ICollection<string> ScanFileDirectories(List<string> dirsToScan, 
                                                        CancellationToken cancelToken,
                                                        bool createNewTopicForRootOfScannedFileDirs)
        {
            //list if all the ones that dont exist
            ICollection<string> pathsDontExist = new List<string>();

            if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Send)
            {
                WaitForProcessingToContinue();
            }
            if (cancelToken.IsCancellationRequested)
            {
                // The same list object is returned, so a caller that changes the result also
                // changes dirsToScan.
                return dirsToScan;
            }

            scanProgress.UpdateMessage = "Scanning File Directories...";
            
            if (dirsToScan != null && dirsToScan.Count > 0)
            {
                pathsDontExist = FileOperations.ScanFileDirectoriesForTopicsAndItems(dirsToScan, 
                                                                                        cancelToken, 
                                                                                        scanProgress, 
                                                                                        FileOperations.FilesAlreadyAddedHashSet,
                                                                                        createNewTopicForRootOfScannedFileDirs);
            }

            return pathsDontExist;
        }
        #endregion Methods
    }
}
