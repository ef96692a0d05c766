/*
 * Runs one scan job. StartNewScan is what StartAutomatedScanning and the queue timer call: it
 * starts the job on scanTask and returns at once. The job reads the sources its ScanSettings
 * select, in this order: new emails from the Outlook cache file, file directories and their
 * content, IE favourites, Firefox, Chrome, Evernote, then the Outlook sub-scans through
 * OutlookClientProxy (only when Outlook answers), and ends by handing its ScanResult to
 * ScanCompletedCallBack.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.Engine.AutomatedScan.WebBrowsers_Other;
using DorneRix.Ralvotro.Engine.Data;
using DorneRix.Ralvotro.Engine.Data.FileSystem;
using DorneRix.Ralvotro.Engine.SatelliteClients.OfficeClients;
using DorneRix.Ralvotro.Engine.SearchIndexes;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.Engine.AutomatedScan
{
    public sealed partial class ScanManager
    {
        private const int ContentScanThreadIndex = 0;
        private const int ContentScanBatchSize = 10;

        /// <summary>
        /// Starts the job on a background task and returns with Started set, or with Started false
        /// when a scan task is still running. isAutomatedScan stores each finished source's
        /// LastFull...ScanDate setting; notifyScanCompleted hands the final result to
        /// ScanCompletedCallBack.
        /// </summary>
        // One caller at a time: the scan that the add-in's ready notice starts on a thread of its own can come at the
        // same moment as a queued or a user's scan, and both would pass the check below.
        [MethodImpl(MethodImplOptions.Synchronized)]
        public ScanResult StartNewScan(ScanSettings scanSettings, bool isAutomatedScan, bool notifyScanCompleted)
        {
            ScanResult startResult = new ScanResult();
            startResult.PreviousTaskStatus = ScanStatus.TaskStatus;

            if (scanTask != null && !scanTask.IsCompleted)
            {
                startResult.Message = "A scan is already running.";
                return startResult;
            }

            scanStatus.StatusType = ScanStatusTypes.Running;
            scanSettings.CancelToken = scanCancelTokenSource.Token;
            scanProgress.Cancelled = false;
            totalItemsScanned = 0;

            startResult.Started = true;
            scanTask = Task.Factory.StartNew(() => RunScanJob(scanSettings, isAutomatedScan, notifyScanCompleted));

            return startResult;
        }

        private void RunScanJob(ScanSettings scanSettings, bool isAutomatedScan, bool notifyScanCompleted)
        {
            ScanResult scanResult = new ScanResult();
            scanResult.Started = true;
            CancellationToken cancelToken = scanSettings.CancelToken;

            try
            {
                if (scanSettings.ReadInNewEmails)
                {
                    ReadInNewEmailsFromFile();
                }

                // The add-in's content file: the ready file a scan asked for, else the cache file, to whose end the add-in
                // appends the records of mails received or sent since (read after the new mails above, which those
                // records' items replace with their text). It is read before the Outlook sub-scans: the reader skips the
                // entry ids already in emailsAlreadyAddedHashset, and the email sub-scan then skips those it added.
                if ((scanSettings.ScanEmailContent || scanSettings.ScanTaskContent || scanSettings.ScanNotesContent || scanSettings.ScanCalendarContent) &&
                    SearchIndexManager.ContentIndex != null)
                {
                    string contentFilePath = File.Exists(EmailCacheFileReadyPath) ? EmailCacheFileReadyPath : EmailCacheFilePath;
                    if (emailsAlreadyAddedHashset == null)
                    {
                        emailsAlreadyAddedHashset = DataManager.Instance.GetOutlookEmailsAlreadyAddedAsHashSet();
                    }
                    int numDocsAdded = 0;
                    long totalBytesAdded = 0;
                    if (GetOutlookEmailFromSerializedFile(new Dictionary<uint, string>(), contentFilePath, ContentScanThreadIndex, scanSettings, scanProgress,
                                                          ContentScanBatchSize, ContentIndexSettings.LimitToTopNTermsEmail, ref numDocsAdded, ref totalBytesAdded, true) &&
                        contentFilePath == EmailCacheFileReadyPath)
                    {
                        // The ready file has been read; it stays as the cache file that
                        // GetEmailCacheFileInfo reads.
                        if (File.Exists(EmailCacheFilePath))
                        {
                            File.Delete(EmailCacheFilePath);
                        }
                        File.Move(EmailCacheFileReadyPath, EmailCacheFilePath);
                    }
                }

                if (scanSettings.ScanFileDirs && scanSettings.FileScanDirectories != null && scanSettings.FileScanDirectories.Count > 0)
                {
                    ICollection<string> pathsDontExist = ScanFileDirectories(scanSettings.FileScanDirectories.ToList(), cancelToken, scanSettings.CreateNewTopicForRootOfScannedFileDirs);
                    if (pathsDontExist != null && pathsDontExist.Count > 0)
                    {
                        scanResult.Message = "Directories not found: " + string.Join(", ", pathsDontExist);
                    }
                    WriteLastScanDate(isAutomatedScan, "LastFullFileDirsScanDate", cancelToken);
                }

                if (scanSettings.ScanFileContent && scanSettings.FileScanContentDirectories != null && scanSettings.FileScanContentDirectories.Count > 0 && SearchIndexManager.ContentIndex != null)
                {
                    ScanFileContentDirectories(scanSettings.FileScanContentDirectories, cancelToken);
                    WriteLastScanDate(isAutomatedScan, "LastFullFileDirsContentScanDate", cancelToken);
                }

                if (scanSettings.ScanIEFavorites && !string.IsNullOrEmpty(scanSettings.IEFavoritesScanDirectory) && Directory.Exists(scanSettings.IEFavoritesScanDirectory))
                {
                    ScanIEFavorites(scanSettings.IEFavoritesScanDirectory, cancelToken);
                    WriteLastScanDate(isAutomatedScan, "LastFullIExplorerScanDate", cancelToken);
                }

                if (scanSettings.ScanFirefoxFavorites || scanSettings.ScanChromeFavorites)
                {
                    urlsAlreadyAddedHashset = DataManager.Instance.GeUrlsAlreadyAddedAsHashSet();
                }

                if (scanSettings.ScanFirefoxFavorites)
                {
                    MozillaFireFoxScanner.ScanFirefoxBookmarkBackups(cancelToken, scanProgress, urlsAlreadyAddedHashset);
                    WriteLastScanDate(isAutomatedScan, "LastFullFireFoxScanDate", cancelToken);
                }

                if (scanSettings.ScanChromeFavorites)
                {
                    GoogleChromeScanner.ScanChromeBookmarks(cancelToken, scanProgress, urlsAlreadyAddedHashset);
                    WriteLastScanDate(isAutomatedScan, "LastFullChromeScanDate", cancelToken);
                }

                if (scanSettings.ScanEvernote && SearchIndexManager.ContentIndex != null)
                {
                    EverNoteScanner.ScanEverNote(cancelToken, scanSettings, SearchIndexManager.ContentIndex, scanProgress, scanProcessSynchronizer);
                    UpdateChangedContentItems(EverNoteScanner.ContentItemsToUpdate);
                    WriteLastScanDate(isAutomatedScan, "LastFullEvernoteScanDate", cancelToken);
                }

                if (scanSettings.ScanOutlookContacts || scanSettings.ScanOutlookGlobalAddressList || scanSettings.ScanOutlookTasks ||
                    scanSettings.ScanOutlookNotes || scanSettings.ScanOutlookCalendar || scanSettings.ScanOutlookEmail || scanSettings.BuildNewEmailFile)
                {
                    ScanOutlookItems(scanSettings, isAutomatedScan, cancelToken);
                }

                cancelToken.ThrowIfCancellationRequested();

                if (isAutomatedScan)
                {
                    DataManager.Instance.WriteDatabaseSettingValueToKey("DoFullScanOnNextStart", "FALSE");
                    DataManager.Instance.SaveDatabaseSettings();
                }

                scanResult.Finished = true;
            }
            catch (OperationCanceledException)
            {
                scanResult.Cancelled = true;
            }
            catch (Exception ex)
            {
                scanResult.Error = true;
                scanResult.Message = ex.Message;
                FileOperationsCommon.TraceException(ex, "Trapped in " + System.Reflection.MethodBase.GetCurrentMethod().Name, "", true, Globals.ProductVersion);
            }
            finally
            {
                listeningForOutlookData = false;
                IsDoingFullIndexRebuild = false;
                lastScanTimeAndCount = DateTime.Now.ToString(CultureInfo.CurrentCulture) + " (" + totalItemsScanned + ")";
                scanProgress.UpdateMessage = "";
                scanStatus.StatusType = ScanStatusTypes.None;
            }

            if (notifyScanCompleted && ScanCompletedCallBack != null)
            {
                ScanCompletedCallBack(scanResult);
            }
        }

        /// <summary>
        /// Feeds the text of every readable file below each directory to the content index, then
        /// re-indexes files whose content changed and finalizes the index.
        /// </summary>
        private void ScanFileContentDirectories(ICollection<string> contentDirectories, CancellationToken cancelToken)
        {
            ContentItemFeeder.ScanProcessSynchronizer = scanProcessSynchronizer;
            scanProgress.UpdateMessage = "Getting content of files...";

            int numDocsAdded = 0;
            long totalBytesAdded = 0;
            foreach (string contentDir in contentDirectories.ToList())
            {
                cancelToken.ThrowIfCancellationRequested();
                if (!string.IsNullOrEmpty(contentDir) && Directory.Exists(contentDir))
                {
                    ContentItemFeeder.GetDocumentContentForDirectory(SearchIndexManager.ContentIndex, contentDir, ContentScanThreadIndex, true, cancelToken,
                                                                     scanProgress, ContentScanBatchSize, ref numDocsAdded, ref totalBytesAdded);
                }
            }

            UpdateChangedContentItems(ContentItemFeeder.ContentItemsToUpdate);
            SearchIndexManager.ContentIndex.FinalizeIndex(true);
        }

        private void UpdateChangedContentItems(List<DorneRix.Ralvotro.SearchMatch.FullTextSearch.Indexing.IndexItem> contentItemsToUpdate)
        {
            if (contentItemsToUpdate.Count > 0)
            {
                SearchIndexManager.ContentIndex.UpdateContentForIndexedDocuments(contentItemsToUpdate.ToList(), scanProgress, -1);
                contentItemsToUpdate.Clear();
            }
        }

        /// <summary>
        /// Asks the Outlook add-in for each selected item type in turn. The add-in sends the items
        /// back in batches through the host service (AddNewBatchOf...ForIndexing) while
        /// listeningForOutlookData is set; each sub-scan ends when the add-in reports it complete
        /// or Outlook has gone quiet.
        /// </summary>
        private void ScanOutlookItems(ScanSettings scanSettings, bool isAutomatedScan, CancellationToken cancelToken)
        {
            scanProgress.UpdateMessage = "Checking if Outlook is listening. Please wait...";
            if (!CheckOutlookRunning())
            {
                return;
            }

            if (scanSettings.ScanOutlookContacts || scanSettings.ScanOutlookGlobalAddressList)
            {
                contactsAlreadyAddedHashset = DataManager.Instance.GetOutlookContactsAlreadyAddedAsHashSet();
                RunOutlookSubScan(() => OutlookClientProxy.InitiateContactsScanIndexing(0, cancelToken), cancelToken);
                WriteLastScanDate(isAutomatedScan, "LastFullOutlookContactsScanDate", cancelToken);
                if (scanSettings.ScanOutlookGlobalAddressList)
                {
                    WriteLastScanDate(isAutomatedScan, "LastFullOutlookGALScanDate", cancelToken);
                }
            }

            if (scanSettings.ScanOutlookTasks)
            {
                tasksAlreadyAddedHashset = DataManager.Instance.GetOutlookTasksAlreadyAddedAsHashSet();
                RunOutlookSubScan(() => OutlookClientProxy.InitiateTasksScanIndexing(0, cancelToken), cancelToken);
                WriteLastScanDate(isAutomatedScan, "LastFullOutlookTasksScanDate", cancelToken);
            }

            if (scanSettings.ScanOutlookNotes)
            {
                notesAlreadyAddedHashset = DataManager.Instance.GetOutlookNotesAlreadyAddedAsHashSet();
                RunOutlookSubScan(() => OutlookClientProxy.InitiateNotesScanIndexing(0, cancelToken), cancelToken);
                WriteLastScanDate(isAutomatedScan, "LastFullOutlookNotesScanDate", cancelToken);
            }

            if (scanSettings.ScanOutlookCalendar)
            {
                calendarItemsAlreadyAddedHashset = DataManager.Instance.GetOutlookCalendarItemsAlreadyAddedAsHashSet();
                RunOutlookSubScan(() => OutlookClientProxy.InitiateCalendarScanIndexing(0, cancelToken), cancelToken);
                WriteLastScanDate(isAutomatedScan, "LastFullOutlookCalendarScanDate", cancelToken);
            }

            bool contentFileRequested = false;
            if (scanSettings.BuildNewEmailFile)
            {
                // The add-in writes the content file in the background; the scan that its ready notice
                // starts reads it (EmailCacheFileReadyPath), adding its mails with their text before
                // its email sub-scan, so this scan leaves the email sub-scan to that one.
                // The add-in is busy until it has reported the content file an earlier scan asked for; it is asked
                // again as a sub-scan is, since mails the email sub-scan adds are skipped when a content file is read.
                WCFOpResponse response = AskAddInWhileBusy(() => OutlookClientProxy.InitiateOutlookItemsContentFileOutput(scanSettings.MaxNumEmailsToScan, ContentIndexSettings.LimitToTopNTermsEmail,
                                                                                                                          scanSettings.ScanContentAllAccounts, 0, cancelToken), cancelToken);
                if (response.Successful)
                {
                    DataManager.Instance.WriteDatabaseSettingValueToKey("RebuildEmailCacheFileRequired", "FALSE");
                    contentFileRequested = true;
                }
            }

            if (scanSettings.ScanOutlookEmail && !contentFileRequested)
            {
                emailsAlreadyAddedHashset = DataManager.Instance.GetOutlookEmailsAlreadyAddedAsHashSet();
                RunOutlookSubScan(() => OutlookClientProxy.InitiateEmailScanIndexing(DataManager.Instance.EntryIdOfLastOutlookEmailFolderRead,
                                                                                     DataManager.Instance.EntryIdOfLastOutlookEmailRead,
                                                                                     DataManager.Instance.IndexOfLastOutlookEmailRead, 0, cancelToken), cancelToken);
                WriteLastScanDate(isAutomatedScan, "LastFullOutlookEmailScanDate", cancelToken);
            }
        }

        /// <summary>
        /// Sends a request to the add-in, and sends it again while the add-in answers that it is busy (up to ten
        /// times, half a second apart, until the scan is cancelled).
        /// </summary>
        private static WCFOpResponse AskAddInWhileBusy(Func<WCFOpResponse> request, CancellationToken cancelToken)
        {
            WCFOpResponse response = request();
            for (int attempt = 0; attempt < 10 && response.ServiceResponse == WCFServicesResponses.ServiceBusy && !cancelToken.IsCancellationRequested; attempt++)
            {
                Thread.Sleep(500);
                response = request();
            }
            return response;
        }

        private void RunOutlookSubScan(Func<WCFOpResponse> initiateSubScan, CancellationToken cancelToken)
        {
            cancelToken.ThrowIfCancellationRequested();
            outlookIndexingResult = null;
            lastOutlookDataReceivedTime = DateTime.Now;
            listeningForOutlookData = true;

            // The add-in clears its busy flag only after its notice that the previous sub-scan is complete.
            WCFOpResponse response = AskAddInWhileBusy(initiateSubScan, cancelToken);
            if (response.Successful)
            {
                // The add-in's notice that a scan is complete (OutlookIndexingResult, set by the program's
                // service) ends the listening once this sub-scan's items have come; so does a minute without data.
                int itemsBeforeSubScan = totalItemsScanned;
                using (new Timer(state => listeningForOutlookData &= outlookIndexingResult == null || totalItemsScanned == itemsBeforeSubScan, null, 0, 300))
                {
                    WaitUntilOutlookFinishesSending(cancelToken);
                }
            }
            else
            {
                scanProgress.UpdateMessage = response.Message;
            }

            listeningForOutlookData = false;
            cancelToken.ThrowIfCancellationRequested();
        }

        private void WriteLastScanDate(bool isAutomatedScan, string lastScanDateKey, CancellationToken cancelToken)
        {
            if (isAutomatedScan && !cancelToken.IsCancellationRequested)
            {
                DataManager.Instance.WriteDatabaseSettingValueToKey(lastScanDateKey, DateTime.Now.ToString(CultureInfo.CurrentCulture));
            }
        }
    }
}
