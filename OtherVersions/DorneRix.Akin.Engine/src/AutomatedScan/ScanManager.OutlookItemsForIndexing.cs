/*
 * Takes items pushed from Outlook (contacts, tasks, notes, calendar events and emails), one at a
 * time or in batches, and stores each in DataManager.Instance flagged as coming from a scan. It
 * also scans a favorites directory and a list of file directories through FileOperations. The
 * batch methods share per-type hash sets of Outlook entry ids to skip items already stored, feed
 * scanProgress, and refresh lastOutlookDataReceivedTime so WaitUntilOutlookFinishesSending can
 * detect 60 seconds without data. Before storing, the methods call WaitForProcessingToContinue
 * while the synchronizer's sync type is Normal. CheckOutlookRunning starts Outlook when needed and
 * confirms its listener, resetting host services once if it does not answer.
 * RepairOutlookContentFile cuts a content file down to a given length by copying the kept bytes to
 * a .TMP file and moving that file over the original.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using DorneRix.Ralvotro.WCFSharedContracts;
using DorneRix.Ralvotro.Engine.SatelliteClients.OfficeClients;
using DorneRix.Ralvotro.Engine.Data;
using DorneRix.Ralvotro.Engine.Data.FileSystem;
using DorneRix.Ralvotro.CommonTypes;
using System.Reflection;
using DorneRix.Ralvotro.ProcessManagement;

namespace DorneRix.Ralvotro.Engine.AutomatedScan
{
    public sealed partial class ScanManager
    {
        /// <summary>
        /// Keeps the first stopAtStreamPos bytes of filePath and drops the rest. It returns false
        /// if an old temp file cannot be deleted or the final swap fails. Exceptions thrown while
        /// opening or copying are not caught here; they reach the caller after the finally block
        /// closes both streams.
        /// </summary>
        private bool RepairOutlookContentFile(string filePath, long stopAtStreamPos)
        {
            bool repairSucceeded = false;
            // The temp file sits beside the original, so the later File.Move stays within the same
            // directory.
            string tempFilePath = filePath + ".TMP";
            FileStream fstreamRepairedOutlookContent;
            BinaryWriter bwriterOutlookRepaired;
            long bytesWanted;
            int chunkSize = 2000;

            try
            {
                // Clears a .TMP file left by an earlier call. If the delete throws, nothing has
                // been opened yet and the method gives up with false.
                if (File.Exists(tempFilePath) == true)
                {
                    File.Delete(tempFilePath);
                }
            }
            catch
            {
                return false;
            }

            FileStream fstreamOutlookContent = null;
            fstreamRepairedOutlookContent = null;
            try
            {
            fstreamOutlookContent = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            BinaryReader breaderOutlookContent = new BinaryReader(fstreamOutlookContent);

            fstreamRepairedOutlookContent = new FileStream(tempFilePath, FileMode.Create, FileAccess.Write);
            bwriterOutlookRepaired = new BinaryWriter(fstreamRepairedOutlookContent);

            // Copies in pieces of at most 2000 bytes until the read position reaches
            // stopAtStreamPos. Example: stopAtStreamPos 4500 gives reads of 2000, 2000 and 500.
            // With stopAtStreamPos of 0 or less the loop never runs, the temp file stays empty,
            // and the swap below replaces the original with an empty file.
            while (breaderOutlookContent.BaseStream.Position < stopAtStreamPos)
            {
                bytesWanted = stopAtStreamPos - breaderOutlookContent.BaseStream.Position;

                if (bytesWanted >= 2000)
                {
                    chunkSize = 2000;
                }
                else
                {
                    // The cast to int cannot overflow here, because this branch only runs when
                    // fewer than 2000 bytes remain.
                    chunkSize = (int)bytesWanted;
                }

                byte[] bytes;

                bytes = breaderOutlookContent.ReadBytes(chunkSize);
                bwriterOutlookRepaired.Write(bytes);
            }

            // Closes the streams and flushes the writer so the temp file is complete before the
            // swap. The finally block closes them again, which a FileStream allows.
            breaderOutlookContent.Close();
            fstreamOutlookContent.Close();
            bwriterOutlookRepaired.Flush();
            fstreamRepairedOutlookContent.Flush();
            fstreamRepairedOutlookContent.Close();
            }
            finally
            {
                if (fstreamOutlookContent != null) fstreamOutlookContent.Close();
                if (fstreamRepairedOutlookContent != null) fstreamRepairedOutlookContent.Close();
            }
            // Reached only if the copy finished without an exception. The result can still become
            // false if the swap below fails.
            repairSucceeded = true;

            try
            {
                // The original is deleted first because File.Move throws when the destination
                // already exists. If the move then fails, the kept bytes exist only in the .TMP
                // file.
                System.IO.File.Delete(filePath);
                System.IO.File.Move(tempFilePath, filePath);
            }
            catch (Exception oException)
            {
                oException.TraceException("Trapped in RepairOutlookContentFile", "", true, GlobalsAkin.ProductVersion);
                return false;
            }

            return repairSucceeded;
        }

        /// <summary>
        /// Returns true once more than 60 seconds pass since lastOutlookDataReceivedTime. It
        /// returns false when cancellation is requested, TerminateAllProcessing is set, or
        /// listeningForOutlookData turns false. The loop polls continuously with no sleep between
        /// checks.
        /// </summary>
        private bool WaitUntilOutlookFinishesSending(CancellationToken cancelToken)
        {
            bool isTimedOut = false;

            TimeSpan elapsed;

            while (cancelToken.IsCancellationRequested == false &&
                    GlobalsAkin.TerminateAllProcessing == false &&
                    listeningForOutlookData == true)
            {
                // While the sync type is Normal the timestamp is pushed forward on every pass, so
                // the 60-second limit only counts time spent in another sync type. The batch
                // methods also refresh this timestamp for each item. Example: the type leaves
                // Normal and no batch arrives for 61 seconds, so the method returns true.
                if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Normal)
                {
                    lastOutlookDataReceivedTime = System.DateTime.Now;
                }

                elapsed = System.DateTime.Now - lastOutlookDataReceivedTime;

                if (elapsed.TotalSeconds > 60.00)
                {
                    return true;
                }
            }

            return isTimedOut;
        }

        /// <summary>
        /// Does nothing unless the sync type is Normal. Otherwise it spins with no sleep while the
        /// type stays Normal and TerminateAllProcessing is false. If the type switches to
        /// PowerChanged, it keeps spinning until MinimumPauseWaitSeconds have passed since the
        /// method was entered. It returns when TerminateAllProcessing is set, when the type becomes
        /// anything other than Normal or PowerChanged, or when that PowerChanged pause has run out.
        /// </summary>
        private void WaitForProcessingToContinue()
        {
            DateTime pauseDueTo = System.DateTime.Now;
            double pauseTimeSecs = 0;

            if (scanProcessSynchronizer.ProcessSyncType != ProcessSyncType.Normal)
            {
                return;
            }

            while ((GlobalsAkin.TerminateAllProcessing == false && scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Normal) ||
                   (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.PowerChanged && pauseTimeSecs < MinimumPauseWaitSeconds))
            {
                // Elapsed time is measured from entry, not from the switch to PowerChanged.
                // Example: the switch happens after 3 seconds and MinimumPauseWaitSeconds is 10,
                // so the loop runs until 10 seconds after entry, which is 7 more seconds.
                pauseTimeSecs = (System.DateTime.Now - pauseDueTo).TotalSeconds;
            }
        }

        /// <summary>
        /// Returns true when an Outlook process is running, or was started here, and its listener
        /// answered ConfirmOutlookIsListening. It returns false at once when Outlook is not running
        /// and GlobalsAkin.AutoStartOutlook is off. A failed first confirmation leads to one host
        /// service reset and one more check.
        /// </summary>
        public bool CheckOutlookRunning()
        {
            // These defaults are used when the database settings below cannot be read.
            int outlookStartWaitSecs = 5;
            int outlookCommunicationAttempts = 5;

            bool outlookRunning = ProcessStarter.IsProcessRunning("OUTLOOK");

            if (outlookRunning == false && !GlobalsAkin.AutoStartOutlook)
            {
                return false;
            }

            DatabaseSetting setting;

            // Both values come from database settings. If either lookup or conversion throws, the
            // failure is traced and any value already read is kept. Example: the timeout converts
            // but the attempts lookup throws, so the timeout comes from the database and the
            // attempts count stays at 5.
            try
            {
                setting = null;
                setting = DataManager.Instance.GetDatabaseSettingHavingValueOrSecondaryKey("OutlookCommTimeout");
                outlookStartWaitSecs = Convert.ToInt32(setting.Value);

                setting = DataManager.Instance.GetDatabaseSettingHavingValueOrSecondaryKey("OutlookCommAttempts");
                outlookCommunicationAttempts = Convert.ToInt32(setting.Value);
            }
            catch
            {
                Exception newEx = new Exception("Could not retrieve Outlook communication timeout or attempts settings");
                newEx.TraceException(MethodBase.GetCurrentMethod().Name, null, true, GlobalsAkin.ProductVersion);
            }

            if (outlookRunning == false)
            {
                // After starting Outlook, the code waits a fixed 15 seconds before asking
                // IsProcessRunningWithRetry. If the process still is not found, the method returns
                // false without contacting the listener.
                ProcessStarter.StartProcess("Outlook.exe");
                Thread.Sleep(TimeSpan.FromSeconds(15));
                outlookRunning = ProcessStarter.IsProcessRunningWithRetry("OUTLOOK", 5, 2);

                if (outlookRunning == false)
                {
                    return false;
                }
            }

            // The first confirmation uses the configured number of attempts and the wait in
            // seconds, and it observes the scan's cancellation token.
            bool isOutlookListening = OutlookClientProxy.ConfirmOutlookIsListening(0, outlookCommunicationAttempts, outlookStartWaitSecs, scanCancelTokenSource.Token);

            if (isOutlookListening == false)
            {
                this.scanProgress.UpdateMessage = "Outlook is not listening. Restarting host services. Please wait...";

                // The reset callback is optional. When it is null the reset is skipped, but the
                // second listener check still runs.
                if (ScanManager.ResetHostWCFServiceInterfaceCallback != null)
                {
                    ScanManager.ResetHostWCFServiceInterfaceCallback(this.scanProcessSynchronizer);
                }

                this.scanProgress.UpdateMessage = "Checking if Outlook is listening. Please wait...";

                // The check after the reset makes a single attempt.
                isOutlookListening = OutlookClientProxy.ConfirmOutlookIsListening(0, 1, outlookStartWaitSecs, scanCancelTokenSource.Token);

                if (isOutlookListening == false)
                {
                    // The listener still does not answer, so the process is checked once. If it is
                    // gone, Outlook is started again and the full number of attempts is used after
                    // a 5-second pause. If it is running, the add-in is treated as still starting:
                    // a transient message is shown and the method returns false.
                    outlookRunning = ProcessStarter.IsProcessRunningWithRetry("OUTLOOK", 1, 1);

                    if (outlookRunning == false)
                    {
                        ProcessStarter.StartProcess("Outlook.exe");
                        Thread.Sleep(TimeSpan.FromSeconds(15));
                        outlookRunning = ProcessStarter.IsProcessRunningWithRetry("OUTLOOK", 5, 2);

                        if (outlookRunning == false)
                        {
                            return false;
                        }

                        this.scanProgress.UpdateMessage = "Re-establishing Outlook communication. Please wait...";
                        Thread.Sleep(TimeSpan.FromSeconds(5));
                        isOutlookListening = OutlookClientProxy.ConfirmOutlookIsListening(0, outlookCommunicationAttempts, outlookStartWaitSecs, scanCancelTokenSource.Token);

                        if (isOutlookListening == true)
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
                        if (ScanManager.SendMessageTransientToUICallback != null)
                        {
                            ScanManager.SendMessageTransientToUICallback("Cannot communicate with Outlook Add-In yet, it may be starting up.", 5000, 800);
                        }
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Adds one contact with no duplicate check. Returns true for a PersonItem or an
        /// OrganizationItem, which are both stored. Any other type is ignored.
        /// </summary>
        public bool AddNewContactForIndexing(InfoObjectRalvotro contact)
        {
            bool returnValue = false;

            // When contact scanning is off, nothing is stored and the method returns false.
            if (scanContacts == true)
            {
                PersonItem person = null;
                OrganizationItem organization = null;

                organization = contact as OrganizationItem;
                person = contact as PersonItem;

                if (person != null)
                {
                    // Any relations that arrived with the item are replaced by an empty list
                    // before it is stored.
                    person.Relations = new List<Relation>();

                    if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Normal)
                    {
                        WaitForProcessingToContinue();
                    }

                    person.IsFromScan = true;
                    DataManager.Instance.AddInfoObject(person);

                    returnValue = true;
                }
                else if (organization != null)
                {
                    organization.Relations = new List<Relation>();

                    if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Normal)
                    {
                        WaitForProcessingToContinue();
                    }

                    organization.IsFromScan = true;
                    DataManager.Instance.AddInfoObject(organization);

                    returnValue = true;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Stores each contact whose OutlookEntryId is not yet in contactsAlreadyAddedHashset, so a
        /// contact sent twice in one scan is stored once. It returns false when
        /// listeningForOutlookData is false or when the hash set is null at an item. Otherwise it
        /// returns true, even if cancellation skipped some items. An empty collection adds zero
        /// batch steps and returns true.
        /// </summary>
        public bool AddNewBatchOfContactsForIndexing(ICollection<InfoObjectRalvotro> contacts, CancellationToken cancelToken)
        {
            bool addSucceeded = false;

            if (listeningForOutlookData == true)
            {
                OrganizationItem organization = null;
                PersonItem person = null;

                // The scan status is set to Processing and batch steps are added before any item
                // is checked, so this also happens when the method later returns false because the
                // hash set is null.
                scanStatus.StatusType = ScanStatusTypes.Processing;

                if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Normal)
                {
                    WaitForProcessingToContinue();
                }

                // Refreshing the timestamp restarts the 60-second window watched by
                // WaitUntilOutlookFinishesSending.
                lastOutlookDataReceivedTime = System.DateTime.Now;

                scanProgress.AddBatchSteps(contacts.Count);
                scanProgress.BatchProcessName = "Getting Outlook Contacts";

                foreach (InfoObjectRalvotro contact in contacts)
                {
                    if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Normal)
                    {
                        WaitForProcessingToContinue();
                    }

                    // After cancellation the remaining items are passed over without being stored
                    // or counted, and the loop still runs to the end.
                    if (cancelToken.IsCancellationRequested == false)
                    {
                        if (this.contactsAlreadyAddedHashset != null)
                        {
                            if (this.contactsAlreadyAddedHashset.Contains(contact.OutlookEntryId) == false)
                            {
                                // The id is recorded before the item is stored. If AddInfoObject
                                // throws, the id stays in the set, and the same contact sent again
                                // in this scan is skipped.
                                this.contactsAlreadyAddedHashset.Add(contact.OutlookEntryId);

                                // An item that is neither a PersonItem nor an OrganizationItem has
                                // its id recorded and is counted, but it is not stored.
                                organization = contact as OrganizationItem;
                                person = contact as PersonItem;

                                if (person != null)
                                {
                                    person.Relations = new List<Relation>();

                                    if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Normal)
                                    {
                                        WaitForProcessingToContinue();
                                    }

                                    person.IsFromScan = true;
                                    DataManager.Instance.AddInfoObject(person);
                                }
                                else if (organization != null)
                                {
                                    organization.Relations = new List<Relation>();

                                    if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Normal)
                                    {
                                        WaitForProcessingToContinue();
                                    }

                                    organization.IsFromScan = true;
                                    DataManager.Instance.AddInfoObject(organization);
                                }
                            }

                            // Counters and progress advance for duplicates too. Example: a batch
                            // of 3 where the second id was already seen stores 2 items but adds 3
                            // to totalItemsScanned.
                            lastOutlookDataReceivedTime = System.DateTime.Now;
                            totalItemsScanned++;
                            scanProgress.AddStepsComplete(1);
                        }
                        else
                        {
                            // A null hash set ends the batch with false. Items handled before that
                            // point stay stored.
                            return false;
                        }
                    }
                }

                lastOutlookDataReceivedTime = System.DateTime.Now;
                addSucceeded = true;
            }

            return addSucceeded;
        }

        /// <summary>
        /// Stores one task with no duplicate check, only when task scanning is on, and returns
        /// whether it stored it.
        /// </summary>
        public bool AddNewTaskForIndexing(TaskItem task)
        {
            bool returnValue = false;

            if (scanTasks == true)
            {
                task.Relations = new List<Relation>();

                if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Normal)
                {
                    WaitForProcessingToContinue();
                }

                task.IsFromScan = true;
                DataManager.Instance.AddInfoObject(task);
                returnValue = true;
            }

            return returnValue;
        }

        /// <summary>
        /// Follows the same flow as the contact batch, keyed by tasksAlreadyAddedHashset. It
        /// returns false if not listening or if the set is null at an item, and true otherwise.
        /// </summary>
        public bool AddNewBatchOfTasksForIndexing(ICollection<TaskItem> tasks, CancellationToken cancelToken)
        {
            bool addSucceeded = false;

            if (listeningForOutlookData == true)
            {
                scanStatus.StatusType = ScanStatusTypes.Processing;

                if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Normal)
                {
                    WaitForProcessingToContinue();
                }

                lastOutlookDataReceivedTime = System.DateTime.Now;

                scanProgress.AddBatchSteps(tasks.Count);
                scanProgress.BatchProcessName = "Getting Outlook Tasks";

                foreach (TaskItem task in tasks)
                {
                    if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Normal)
                    {
                        WaitForProcessingToContinue();
                    }

                    if (cancelToken.IsCancellationRequested == false)
                    {
                        if (this.tasksAlreadyAddedHashset != null)
                        {
                            // Skipped duplicates are still counted in totalItemsScanned and
                            // progress below.
                            if (this.tasksAlreadyAddedHashset.Contains(task.OutlookEntryId) == false)
                            {
                                this.tasksAlreadyAddedHashset.Add(task.OutlookEntryId);

                                task.Relations = new List<Relation>();

                                if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Normal)
                                {
                                    WaitForProcessingToContinue();
                                }

                                task.IsFromScan = true;
                                DataManager.Instance.AddInfoObject(task);
                            }

                            lastOutlookDataReceivedTime = System.DateTime.Now;
                            totalItemsScanned++;
                            scanProgress.AddStepsComplete(1);
                        }
                        else
                        {
                            return false;
                        }
                    }
                }

                lastOutlookDataReceivedTime = System.DateTime.Now;
                addSucceeded = true;
            }

            return addSucceeded;
        }

        /// <summary>
        /// Stores one note with no duplicate check when note scanning is on. It returns false
        /// without storing when it is off.
        /// </summary>
        public bool AddNewNoteForIndexing(NoteItem note)
        {
            bool returnValue = false;

            if (scanNotes == true)
            {
                note.Relations = new List<Relation>();

                if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Normal)
                {
                    WaitForProcessingToContinue();
                }

                note.IsFromScan = true;
                DataManager.Instance.AddInfoObject(note);
                returnValue = true;
            }

            return returnValue;
        }

        /// <summary>
        /// Follows the same flow as the contact batch, with duplicates detected by OutlookEntryId
        /// in notesAlreadyAddedHashset.
        /// </summary>
        public bool AddNewBatchOfNotesForIndexing(ICollection<NoteItem> notes, CancellationToken cancelToken)
        {
            bool addSucceeded = false;

            if (listeningForOutlookData == true)
            {
                scanStatus.StatusType = ScanStatusTypes.Processing;

                if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Normal)
                {
                    WaitForProcessingToContinue();
                }

                lastOutlookDataReceivedTime = System.DateTime.Now;

                scanProgress.AddBatchSteps(notes.Count);
                scanProgress.BatchProcessName = "Getting Outlook Notes";

                foreach (NoteItem note in notes)
                {
                    if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Normal)
                    {
                        WaitForProcessingToContinue();
                    }

                    // Cancelled items are skipped rather than ending the loop, so a cancelled
                    // batch still returns true.
                    if (cancelToken.IsCancellationRequested == false)
                    {
                        if (this.notesAlreadyAddedHashset != null)
                        {
                            if (this.notesAlreadyAddedHashset.Contains(note.OutlookEntryId) == false)
                            {
                                this.notesAlreadyAddedHashset.Add(note.OutlookEntryId);

                                note.Relations = new List<Relation>();

                                if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Normal)
                                {
                                    WaitForProcessingToContinue();
                                }

                                note.IsFromScan = true;
                                DataManager.Instance.AddInfoObject(note);
                            }

                            lastOutlookDataReceivedTime = System.DateTime.Now;
                            totalItemsScanned++;
                            scanProgress.AddStepsComplete(1);
                        }
                        else
                        {
                            return false;
                        }
                    }
                }

                lastOutlookDataReceivedTime = System.DateTime.Now;
                addSucceeded = true;
            }

            return addSucceeded;
        }

        /// <summary>
        /// Stores one calendar event with no duplicate check when calendar scanning is on, and
        /// returns whether it stored it.
        /// </summary>
        public bool AddNewCalendarEventForIndexing(EventItem calendarEvent)
        {
            bool returnValue = false;

            if (scanCalendar == true)
            {
                calendarEvent.Relations = new List<Relation>();

                if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Normal)
                {
                    WaitForProcessingToContinue();
                }

                calendarEvent.IsFromScan = true;
                DataManager.Instance.AddInfoObject(calendarEvent);
                returnValue = true;
            }

            return returnValue;
        }

        /// <summary>
        /// Follows the same flow as the contact batch, using calendarItemsAlreadyAddedHashset to
        /// skip event ids already stored in this scan.
        /// </summary>
        public bool AddNewBatchOfCalendarEventsForIndexing(ICollection<EventItem> calendarEvents, CancellationToken cancelToken)
        {
            bool addSucceeded = false;

            if (listeningForOutlookData == true)
            {
                scanStatus.StatusType = ScanStatusTypes.Processing;

                if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Normal)
                {
                    WaitForProcessingToContinue();
                }

                lastOutlookDataReceivedTime = System.DateTime.Now;

                scanProgress.AddBatchSteps(calendarEvents.Count);
                scanProgress.BatchProcessName = "Getting Outlook Calendar Items";

                foreach (EventItem calendarEvent in calendarEvents)
                {
                    if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Normal)
                    {
                        WaitForProcessingToContinue();
                    }

                    if (cancelToken.IsCancellationRequested == false)
                    {
                        if (this.calendarItemsAlreadyAddedHashset != null)
                        {
                            if (this.calendarItemsAlreadyAddedHashset.Contains(calendarEvent.OutlookEntryId) == false)
                            {
                                this.calendarItemsAlreadyAddedHashset.Add(calendarEvent.OutlookEntryId);

                                calendarEvent.Relations = new List<Relation>();

                                if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Normal)
                                {
                                    WaitForProcessingToContinue();
                                }

                                calendarEvent.IsFromScan = true;
                                DataManager.Instance.AddInfoObject(calendarEvent);
                            }

                            lastOutlookDataReceivedTime = System.DateTime.Now;
                            totalItemsScanned++;
                            scanProgress.AddStepsComplete(1);
                        }
                        else
                        {
                            return false;
                        }
                    }
                }

                lastOutlookDataReceivedTime = System.DateTime.Now;
                addSucceeded = true;
            }

            return addSucceeded;
        }

        /// <summary>
        /// Stores one email with no duplicate check when email scanning is on, then records which
        /// email was stored last.
        /// </summary>
        public bool AddNewEmailForIndexing(EmailItemAkin email)
        {
            bool returnValue = false;

            if (scanEmail == true)
            {
                email.Relations = new List<Relation>();

                if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Normal)
                {
                    WaitForProcessingToContinue();
                }

                email.IsFromScan = true;
                DataManager.Instance.AddInfoObject(email);
                returnValue = true;

                // Records the folder entry id, entry id and folder index of this email in
                // DataManager. This single-item path does not call WriteLastEmailScanInfo; the
                // batch path does.
                DataManager.Instance.EntryIdOfLastOutlookEmailFolderRead = email.OutlookFolderEntryId;
                DataManager.Instance.EntryIdOfLastOutlookEmailRead = email.OutlookEntryId;
                DataManager.Instance.IndexOfLastOutlookEmailRead = email.OutlookFolderItemIndex;
            }

            return returnValue;
        }

        /// <summary>
        /// Follows the same flow as the contact batch, keyed by OutlookEntryId in
        /// emailsAlreadyAddedHashset. Each stored email also updates the last-email record in
        /// DataManager.
        /// </summary>
        public bool AddNewBatchOfEmailsForIndexing(ICollection<EmailItemAkin> emails, CancellationToken cancelToken)
        {
            bool addSucceeded = false;

            if (listeningForOutlookData == true)
            {
                scanStatus.StatusType = ScanStatusTypes.Processing;

                if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Normal)
                {
                    WaitForProcessingToContinue();
                }

                lastOutlookDataReceivedTime = System.DateTime.Now;

                scanProgress.AddBatchSteps(emails.Count);
                scanProgress.BatchProcessName = "Getting Outlook Email";

                foreach (EmailItemAkin email in emails)
                {
                    if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Normal)
                    {
                        WaitForProcessingToContinue();
                    }

                    if (cancelToken.IsCancellationRequested == false)
                    {
                        if (this.emailsAlreadyAddedHashset != null)
                        {
                            string messageIdSearch = email.CurrentValue.ToUpperInvariant().Replace("\"", string.Empty);

                            if (this.emailsAlreadyAddedHashset.Contains(email.OutlookEntryId) == false)
                            {
                                this.emailsAlreadyAddedHashset.Add(email.OutlookEntryId);

                                email.Relations = new List<Relation>();

                                if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Normal)
                                {
                                    WaitForProcessingToContinue();
                                }

                                email.IsFromScan = true;
                                DataManager.Instance.AddInfoObject(email);

                                // The last-email record is updated only for emails actually
                                // stored, so skipped duplicates leave it pointing at the most
                                // recent new email.
                                DataManager.Instance.EntryIdOfLastOutlookEmailFolderRead = email.OutlookFolderEntryId;
                                DataManager.Instance.EntryIdOfLastOutlookEmailRead = email.OutlookEntryId;
                                DataManager.Instance.IndexOfLastOutlookEmailRead = email.OutlookFolderItemIndex;
                            }

                            lastOutlookDataReceivedTime = System.DateTime.Now;
                            totalItemsScanned++;
                            scanProgress.AddStepsComplete(1);
                        }
                        else
                        {
                            return false;
                        }
                    }
                }

                lastOutlookDataReceivedTime = System.DateTime.Now;
                addSucceeded = true;
                // The last-email record is written only when the loop ends normally. A return of
                // false for a null hash set skips it, and the values set during that batch are
                // left unwritten here.
                DataManager.Instance.WriteLastEmailScanInfo();
            }

            return addSucceeded;
        }

        /// <summary>
        /// Throws OperationCanceledException if cancellation was already requested, unlike
        /// ScanFileDirectories, which returns. It looks up the topic found by the name "Websites"
        /// with the context "Websites" and passes it with the directory to FileOperations.
        /// FilesAlreadyAddedHashSet is shared with the file directory scan, so files already added
        /// are handled by FileOperations.
        /// </summary>
        private void ScanIEFavorites(string IEFavoriteDir, CancellationToken cancelToken)
        {
            if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Normal)
            {
                WaitForProcessingToContinue();
            }

            cancelToken.ThrowIfCancellationRequested();
            scanProgress.UpdateMessage = "Scanning Favorites...";
            InfoObjectRalvotro favoritesTopic = DataManager.Instance.GetTopicObjectByNameContainingContext("Websites", "Websites");

            FileOperations.GetTopicsAndItemsForDirectory(IEFavoriteDir,
                                                                    false,
                                                                 favoritesTopic,
                                                                 true,
                                                                 cancelToken,
                                                                 scanProgress,
                                                                 FileOperations.FilesAlreadyAddedHashSet);
        }

        /// <summary>
        /// Returns whatever FileOperations reports for the scanned directories. A null or empty
        /// dirsToScan returns a new empty list.
        /// </summary>
        private ICollection<string> ScanFileDirectories(List<string> dirsToScan, CancellationToken cancelToken, bool createNewTopicForRootOfScannedFileDirs)
        {
            ICollection<string> missingFiles = new List<string>();

            if (scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Normal)
            {
                WaitForProcessingToContinue();
            }

            // If cancellation was requested before starting, the input directory list itself is
            // returned as the result, and it is null if the input was null.
            if (cancelToken.IsCancellationRequested)
            {
                return dirsToScan;
            }

            scanProgress.UpdateMessage = "Scanning File Directories...";

            if ((dirsToScan != null) && (dirsToScan.Count > 0))
            {
                // Passes the same FilesAlreadyAddedHashSet that the favorites scan uses, along
                // with the flag controlling a new topic for each scanned root.
                missingFiles = FileOperations.ScanFileDirectoriesForTopicsAndItems(dirsToScan, cancelToken, scanProgress, FileOperations.FilesAlreadyAddedHashSet, createNewTopicForRootOfScannedFileDirs);
            }

            return missingFiles;
        }
    }
}
