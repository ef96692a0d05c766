using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Security;
using System.ServiceModel;
using System.ServiceModel.Description;
using Microsoft.Win32;
using Outlook = Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Core;

using DorneRix.Ralvotro.CommonOperationsAndControls;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.Ralvotro.Client;
using DorneRix.Ralvotro.ProcessManagement;

using DorneRix.Ralvotro.WCFSharedContracts;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using DorneRix.Ralvotro.WCFOutlookService;

namespace OutlookAddIn
{
    [Microsoft.VisualStudio.Tools.Applications.Runtime.StartupObject(0)]
    [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
    public sealed partial class ThisAddIn : Microsoft.Office.Tools.Outlook.OutlookAddInBase
    {
        #region Private Instance Members

        #region Task Pane Instance Members and Public Properties

        Microsoft.Office.Tools.CustomTaskPane rightTaskPane;

        public Microsoft.Office.Tools.CustomTaskPane RightTaskPane
        {
            get { return rightTaskPane; }
            set { rightTaskPane = value; }
        }

        DorneRix.Ralvotro.CommonOperationsAndControls.AkinSearchAndSuggestPaneControl rightPaneControl;

        public DorneRix.Ralvotro.CommonOperationsAndControls.AkinSearchAndSuggestPaneControl RightPaneControl
        {
            get { return rightPaneControl; }
            set { rightPaneControl = value; }
        }

        #endregion

        #region Main Add-in Operation Instance Members

        public ClientProxy AkinClient
        {
            get { return akinClient; }
            set { akinClient = value; }
        }

        public ServiceHost WCFServiceHostOutlook
        {
            get { return queryServiceHostOutlook; }
            set { queryServiceHostOutlook = value; }
        }

        #endregion

        #endregion

        private void writeNewEmailsTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            writeNewEmailsTimer.Stop();
            #region Write Out Queued New Email Entry Ids to File
            bool hadInvalidEmailIds = false;
            List<EmailItemAkin> prevFileEmailIds = new List<EmailItemAkin>(10);
            if (newEmailsQueue.Count > 0)
            {
                FileStream wStream = null;
                if (!File.Exists(newEmailFilePath))
                {
                    try
                    {
                        wStream = new FileStream(newEmailFilePath, FileMode.Create, FileAccess.Write, FileShare.None);
                        BinaryWriter bw = new BinaryWriter(wStream);
                        WriteAllNewEmailsToFile(null, bw);
                        wStream.Flush();
                        wStream.Close();
                    }
                    catch (Exception exc)
                    {
                        if (wStream != null)
                        {
                            wStream.Close();
                        }
                        TraceException(exc, "Trapped at Add-in writeNewEmailsTimer_Elapsed", "Unknown Error");
                    }
                }
                else
                {
                    try
                    {
                        wStream = new FileStream(newEmailFilePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                        BinaryReader br = new BinaryReader(wStream);
                        BinaryWriter bw = null;
                        if (br.BaseStream.Length > 0)
                        {
                            while (br.BaseStream.Position < br.BaseStream.Length - 1)
                            {
                                EmailItemAkin newEmailFileItem = new EmailItemAkin(0, String.Empty, String.Empty, String.Empty, String.Empty);
                                SerializationResult serRes = newEmailFileItem.DeserializeFromStream(br);
                                if (serRes == null || !serRes.Succeeded)
                                {
                                    hadInvalidEmailIds = true;
                                    break;
                                }
                                else
                                {
                                    prevFileEmailIds.Add(newEmailFileItem);
                                }
                            }
                            br.Close();
                            wStream.Close();
                            if (hadInvalidEmailIds)
                            {
                                wStream = new FileStream(newEmailFilePath, FileMode.Create, FileAccess.Write, FileShare.None);
                                bw = new BinaryWriter(wStream);
                                WriteAllNewEmailsToFile(prevFileEmailIds, bw);
                            }
                            else
                            {
                                wStream = new FileStream(newEmailFilePath, FileMode.Append, FileAccess.Write, FileShare.None);
                                bw = new BinaryWriter(wStream);
                                WriteAllNewEmailsToFile(null, bw);
                            }
                            bw.Close();
                        }
                        else
                        {
                            br.Close();
                            wStream.Close();
                            wStream = new FileStream(newEmailFilePath, FileMode.Append, FileAccess.Write, FileShare.None);
                            bw = new BinaryWriter(wStream);
                            WriteAllNewEmailsToFile(null, bw);
                            bw.Close();
                        }

                        if (wStream != null)
                        {
                            try
                            {
                                wStream.Flush();
                                wStream.Close();
                            }
                            catch { }
                        }

                    }
                    catch (Exception exc)
                    {
                        if (wStream != null)
                        {
                            wStream.Close();
                        }
                        TraceException(exc, "Trapped at Add-in writeNewEmailsTimer_Elapsed", "Unknown Error");
                    }
                }
            }
            #endregion
            writeNewEmailsTimer.Start();
        }

        private void WriteAllNewEmailsToFile(List<EmailItemAkin> prevFileEmails, BinaryWriter bw)
        {
            SerializationResult serResult = null;
            if (prevFileEmails != null && prevFileEmails.Count > 0)
            {
                foreach (EmailItemAkin e in prevFileEmails)
                {
                    serResult = e.SerializeToStream(bw);
                    if (serResult == null || !serResult.Succeeded)
                    {
                        TraceException(new Exception("Could not serialize EmailItemAkin to new emails file."), "Trapped at Add-in WriteAllNewEmailsToFile", "Unknown Error");
                    }
                }
            }
            lock (lockObj)
            {
                while (newEmailsQueue.Count > 0)
                {
                    EmailItemAkin newEmail = newEmailsQueue.Dequeue();
                    serResult = newEmail.SerializeToStream(bw);
                    if (serResult == null || !serResult.Succeeded)
                    {
                        TraceException(new Exception("Could not serialize EmailItemAkin to new emails file."), "Trapped at Add-in WriteAllNewEmailsToFile", "Unknown Error");
                    }
                }
            }
            bw.Flush();
        }

        void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            switch (e.Mode)
            {
                case PowerModes.Resume:
                    GlobalsAkin.SystemSleeping = false;
                    break;
                case PowerModes.Suspend:
                    GlobalsAkin.SystemSleeping = true;
                    break;
                case PowerModes.StatusChange:
                    break;
                default:
                    break;
            }
        }

        private void ThisAddIn_SelectionChange()
        {
            frmHack.Show();
            frmHack.Activate();
            frmHack.Hide();
        }

        #region Trace Logging

        public static void TraceException(Exception ex, string contextInfo, string friendlyMessage)
        {
            string entry = DateTime.Now.ToString();
            entry += "\tVersion:" + Globals.ThisAddIn.GetType().Assembly.GetName().Version.ToString(4);
            entry += "\t";
            if (!String.IsNullOrEmpty(friendlyMessage))
            {
                entry += friendlyMessage;
            }
            entry += "\t";
            if (!String.IsNullOrEmpty(contextInfo))
            {
                entry += contextInfo;
            }
            entry += "\t";
            if (!String.IsNullOrEmpty(ex.Message))
            {
                entry += ex.Message.Replace("\r\n", " ").Replace("\r", " ").Replace("\t", "   ");
            }
            entry += "\t";
            if (ex.StackTrace != null)
            {
                entry += ex.StackTrace.ToString().Replace("\r\n", " ").Replace("\r", " ").Replace("\t", "   ");
            }
            try
            {
                FileStream fs = new FileStream(GlobalsAkin.AkinDataDirectoryPath + @"\" + "TraceDataOutlookAddin.log", System.IO.FileMode.Append, System.IO.FileAccess.Write);
                StreamWriter sw = new StreamWriter(fs);
                sw.WriteLine(entry);
                sw.Flush();
                fs.Flush();
                sw.Close();
                fs.Close();
            }
            catch
            {

            }
        }

        public void TraceOperation(string operationText)
        {
            string entry = DateTime.Now.ToString() + "\t" + operationText;
            try
            {
                FileStream fs = new FileStream(GlobalsAkin.AkinDataDirectoryPath + @"\" + "TraceDataOutlookAddin.log", System.IO.FileMode.Append, System.IO.FileAccess.Write);
                StreamWriter sw = new StreamWriter(fs);
                sw.WriteLine(entry);
                sw.Flush();
                fs.Flush();
                sw.Close();
                fs.Close();
            }
            catch
            {

            }
        }
        #endregion

        #region Add-in WCF Services Helpers

        /// <summary>
        /// Sends a message to the main Akin WCF service that the AkinWCF service is up and running.
        /// </summary>
        public void SignalAkinServicePresence()
        {
            try
            {
                akinClient.SignalAkinWCFServicePresence();
            }
            catch (Exception exc)
            {
                TraceException(exc, "Trapped at Add-in SignalAkinServicePresence", "Unknown Error");
            }
        }

        /// <summary>
        /// Returns the string name of the current status of the Outlook WCF service.
        /// </summary>
        /// <returns></returns>
        public string GetWCFServiceState()
        {
            try
            {
                return queryServiceHostOutlook.State.ToString();
            }
            catch (Exception exc)
            {
                TraceException(exc, "Trapped at Add-in SignalAkinServicePresence", "Unknown Error");
            }
            return "null";
        }
        #endregion

        private void Application_NewMailEx(string EntryIDCollection)
        {
            if (GlobalsAkin.SystemSleeping == false)
            {
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        string[] eIds = EntryIDCollection.Split(',');
                        if (!runningBulkContentOutput)
                        {
                            foreach (string eId in eIds)
                            {
                                try
                                {
                                    Outlook.MailItem mi = Application.Session.GetItemFromID(eId, System.Reflection.Missing.Value) as Outlook.MailItem;
                                    if (mi != null)
                                    {
                                        bool comExcNullval = false;
                                        EmailItemAkin akinEmailItem = CreateAkinEmailItem(mi, null, 0, false, out comExcNullval);
                                        if (akinEmailItem != null)
                                        {
                                            lock (lockObj)
                                            {
                                                newEmailsQueue.Enqueue(akinEmailItem);
                                            }
                                        }
                                        #region Write Email Entry Id To Content File
                                        Outlook.MAPIFolder emailFolder = mi.Parent as Outlook.MAPIFolder;
                                        string folderEntryId = null;
                                        if (emailFolder != null)
                                        {
                                            folderEntryId = emailFolder.EntryID;
                                        }
                                        WriteContentRecordToFileSingle(contentFilePathOut, mi.EntryID, akinEmailItem.CurrentValue, akinEmailItem.KeyWords, ParseContentForIndexing(mi.Body, getTopNTerms), OutlookFullTextItemTypes.Email, folderEntryId, -1, akinEmailItem.CreateDateTime.Value, akinEmailItem.ContextPath, akinEmailItem.HasAttachements);
                                        #endregion
                                        if (System.Runtime.InteropServices.Marshal.IsComObject(mi)) System.Runtime.InteropServices.Marshal.ReleaseComObject(mi);
                                    }
                                }
                                catch (Exception exc)
                                {
                                    TraceException(exc, "Trapped at Add-in Application_NewMailEx", "Unknown Error");
                                }
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        TraceException(exc, "Trapped at Add-in Application_NewMailEx", "Unknown Error");
                    }
                });
            }
        }

        private void Application_NewMail()
        {
        }

        private void SentItemsFolder_ItemAdd(object sentItem)
        {
            try
            {
                if (GlobalsAkin.SystemSleeping == false)
                {
                    Outlook.MailItem eItem = sentItem as Outlook.MailItem;
                    if (eItem != null)
                    {
                        if (!runningBulkContentOutput)
                        {
                            eItem.Save();
                            bool comExcNullval = false;
                            EmailItemAkin akinEmailItem = CreateAkinEmailItem((Outlook.MailItem)sentItem, null, 0, false, out comExcNullval);
                            if (akinEmailItem != null)
                            {
                                akinClient.AddNewEmailForIndexing(akinEmailItem);
                                #region Write Email Entry Id To Content File
                                Outlook.MAPIFolder emailFolder = eItem.Parent as Outlook.MAPIFolder;
                                string folderEntryId = null;
                                if (emailFolder != null)
                                {
                                    folderEntryId = emailFolder.EntryID;
                                }
                                WriteContentRecordToFileSingle(contentFilePathOut, eItem.EntryID, akinEmailItem.CurrentValue, akinEmailItem.KeyWords, ParseContentForIndexing(eItem.Body, getTopNTerms), OutlookFullTextItemTypes.Email, folderEntryId, -1, akinEmailItem.CreateDateTime.Value, akinEmailItem.ContextPath, akinEmailItem.HasAttachements);
                                #endregion
                            }
                        }
                    }

                    if (eItem != null)
                    {
                        if (System.Runtime.InteropServices.Marshal.IsComObject(eItem)) System.Runtime.InteropServices.Marshal.ReleaseComObject(eItem);
                    }
                }
            }
            catch (Exception exc)
            {
                TraceException(exc, "Trapped at Add-in SentItemsFolder_ItemAdd", "Unknown Error");
            }
        }

        private void Application_ItemSend(object sentItem, ref bool Cancel)
        {
        }

        private void ThisAddIn_Quit()
        {
            InterruptItemScan();
            if (outlookScanInProgress || runningBulkContentOutput)
            {
                //Give a warning that Outlook has shut down before it finished the scan.
                OutlookIndexingResult oIndRes = new OutlookIndexingResult();
                oIndRes.FriendlyMessage = "Outlook has closed unexpectedly in the middle of a scan.";
                akinClient.NotifyOutlookSubScanComplete(SubScanTypes.ContentFileProduction, oIndRes);
            }
            if (akinClient != null)
            {
                AkinClient.ApplicationExitHandler();
            }
        }

        private void ThisAddIn_Shutdown(object sender, EventArgs e)
        {
            InterruptItemScan();
            if (outlookScanInProgress || runningBulkContentOutput)
            {
                //Give a warning that Outlook has shut down before it finished the scan.
                OutlookIndexingResult oIndRes = new OutlookIndexingResult();
                oIndRes.FriendlyMessage = "Outlook has closed unexpectedly in the middle of a scan.";
                akinClient.NotifyOutlookSubScanComplete(SubScanTypes.ContentFileProduction, oIndRes);
            }
            bool pRunning = ProcessStarter.IsProcessRunning(TopPaneControlName);
            if (pRunning && akinClient != null)
            {
                akinClient.UnRegisterClientServiceInstance();
            }
        }

        #region Index and Query Management

        /// <summary>
        /// When the indexing has been initiated, it can be canceled prematurely by calling this method, which fires off the cancellation
        /// token source that has been baked into the indexing task operations.
        /// </summary>
        private void InterruptItemScan()
        {
            try
            {
                indexingCancelTokenSource.Cancel();
                indexingCancelTokenSource = new CancellationTokenSource();
                OutlookIndexingResult oItem = new OutlookIndexingResult();
                oItem.FriendlyMessage = "Outlook scan has been cancelled.";
                akinClient.NotifyOutlookSubScanComplete(SubScanTypes.ContentFileProduction, oItem);
            }
            catch (Exception exc)
            {
                TraceException(exc, "Trapped at Add-in InterruptItemScan", "Unknown Error");
            }
        }

        /// <summary>
        /// Tries to start an indexing task on a separate thread. If an index task is already running, it will return an error message instead.
        /// </summary>
        /// <returns></returns>
        internal WCFOpResponse InitiateOutlookItemsContentFileOutput(int getTopNEmails, int getTopNTerms, bool getAllAccounts, bool runTrace)
        {
            WCFOpResponse wOpResp = new WCFOpResponse();
            var cancelToken = default(CancellationToken);
            if (!outlookScanInProgress && GlobalsAkin.SystemSleeping == false)
            {
                outlookScanInProgress = true;
                Task.Factory.StartNew((param) =>
                {
                    try
                    {
                        cancelToken.ThrowIfCancellationRequested();
                        ScanContentOfItemsToFile(cancelToken, getTopNEmails, getTopNTerms, getAllAccounts, runTrace);
                    }
                    catch (Exception exc)
                    {
                        runningBulkContentOutput = false;
                        outlookScanInProgress = false;
                        TraceException(exc, "Trapped at Add-in InitiateOutlookItemsContentFileOutput", "Unknown Error");
                    }
                }, cancelToken, TaskCreationOptions.LongRunning);
                wOpResp.Successful = true;
                return wOpResp;
            }
            else
            {
                wOpResp.Message = scanInProgressMessage;
                wOpResp.ServiceResponse = WCFServicesResponses.ServiceBusy;
                wOpResp.ServiceBusyJob = WCFServiceJobs.IndexSingleOutlookFolder;
                return wOpResp;
            }
        }

        /// <summary>
        /// Tries to start an indexing task on a separate thread. If an index task is already running, it will return an error message instead.
        /// </summary>
        /// <returns></returns>
        private WCFOpResponse InitiateContactsScanIndexing(bool runTrace)
        {
            WCFOpResponse wOpResp = new WCFOpResponse();
            var cancelToken = indexingCancelTokenSource.Token;
            if (!outlookScanInProgress && GlobalsAkin.SystemSleeping == false)
            {
                Task.Factory.StartNew((param) =>
                {
                    try
                    {
                        cancelToken.ThrowIfCancellationRequested();
                        ScanAndIndexContacts(cancelToken);
                    }
                    catch (Exception exc)
                    {
                        TraceException(exc, "Trapped at Add-in InitiateContactsScanIndexing", "Unknown Error");
                        outlookScanInProgress = false;
                    }
                }, cancelToken, TaskCreationOptions.LongRunning);
                wOpResp.Successful = true;
                return wOpResp;
            }
            else
            {
                wOpResp.Message = scanInProgressMessage;
                wOpResp.ServiceResponse = WCFServicesResponses.ServiceBusy;
                wOpResp.ServiceBusyJob = WCFServiceJobs.IndexOutlookEmail;
                return wOpResp;
            }
        }

        /// <summary>
        /// Tries to start an indexing task on a separate thread. If an index task is already running, it will return an error message instead.
        /// </summary>
        /// <returns></returns>
        private WCFOpResponse InitiateTasksScanIndexing(bool runTrace)
        {
            WCFOpResponse wOpResp = new WCFOpResponse();
            var cancelToken = indexingCancelTokenSource.Token;
            if (!outlookScanInProgress && GlobalsAkin.SystemSleeping == false)
            {
                Task.Factory.StartNew((param) =>
                {
                    try
                    {
                        cancelToken.ThrowIfCancellationRequested();
                        ScanAndIndexTasks(cancelToken);
                    }
                    catch (Exception exc)
                    {
                        TraceException(exc, "Trapped at Add-in InitiateTasksScanIndexing", "Unknown Error");
                        outlookScanInProgress = false;
                    }
                }, cancelToken, TaskCreationOptions.LongRunning);
                wOpResp.Successful = true;
                return wOpResp;
            }
            else
            {
                wOpResp.Message = scanInProgressMessage;
                wOpResp.ServiceResponse = WCFServicesResponses.ServiceBusy;
                wOpResp.ServiceBusyJob = WCFServiceJobs.IndexOutlookEmail;
                return wOpResp;
            }
        }

        /// <summary>
        /// Tries to start an indexing task on a separate thread. If an index task is already running, it will return an error message instead.
        /// </summary>
        /// <returns></returns>
        private WCFOpResponse InitiateNotesScanIndexing(bool runTrace)
        {
            WCFOpResponse wOpResp = new WCFOpResponse();
            var cancelToken = indexingCancelTokenSource.Token;
            if (!outlookScanInProgress && GlobalsAkin.SystemSleeping == false)
            {
                Task.Factory.StartNew((param) =>
                {
                    try
                    {
                        cancelToken.ThrowIfCancellationRequested();
                        ScanAndIndexNotes(cancelToken);
                    }
                    catch (Exception exc)
                    {
                        TraceException(exc, "Trapped at Add-in InitiateNotesScanIndexing", "Unknown Error");
                        outlookScanInProgress = false;
                    }
                }, cancelToken, TaskCreationOptions.LongRunning);
                wOpResp.Successful = true;
                return wOpResp;
            }
            else
            {
                wOpResp.Message = scanInProgressMessage;
                wOpResp.ServiceResponse = WCFServicesResponses.ServiceBusy;
                wOpResp.ServiceBusyJob = WCFServiceJobs.IndexOutlookEmail;
                return wOpResp;
            }
        }

        /// <summary>
        /// Tries to start an indexing task on a separate thread. If an index task is already running, it will return an error message instead.
        /// </summary>
        /// <returns></returns>
        private WCFOpResponse InitiateCalendarScanIndexing(bool runTrace)
        {
            WCFOpResponse wOpResp = new WCFOpResponse();
            var cancelToken = indexingCancelTokenSource.Token;
            if (!outlookScanInProgress && GlobalsAkin.SystemSleeping == false)
            {
                Task.Factory.StartNew((param) =>
                {
                    try
                    {
                        cancelToken.ThrowIfCancellationRequested();
                        ScanAndIndexCalendarItems(cancelToken, runTrace);
                    }
                    catch (Exception exc)
                    {
                        TraceException(exc, "Trapped at Add-in InitiateCalendarScanIndexing", "Unknown Error");
                        outlookScanInProgress = false;
                    }
                }, cancelToken, TaskCreationOptions.LongRunning);
                wOpResp.Successful = true;
                return wOpResp;
            }
            else
            {
                wOpResp.Message = scanInProgressMessage;
                wOpResp.ServiceResponse = WCFServicesResponses.ServiceBusy;
                wOpResp.ServiceBusyJob = WCFServiceJobs.IndexOutlookEmail;
                return wOpResp;
            }
        }

        /// <summary>
        /// Tries to start an indexing task on a separate thread. If an index task is already running, it will return an error message instead.
        /// </summary>
        /// <returns></returns>
        private WCFOpResponse InitiateEmailScanIndexing(string LastFolderEntryId = null, string LastEmailEntryId = null, int IndexOfLastEmail = -1)
        {
            WCFOpResponse wOpResp = new WCFOpResponse();
            var cancelToken = indexingCancelTokenSource.Token;
            if (!outlookScanInProgress && GlobalsAkin.SystemSleeping == false)
            {
                Task.Factory.StartNew((param) =>
                {
                    try
                    {
                        cancelToken.ThrowIfCancellationRequested();
                        ScanAndIndexEmails(LastFolderEntryId, LastEmailEntryId, IndexOfLastEmail, cancelToken);
                    }
                    catch (Exception exc)
                    {
                        TraceException(exc, "Trapped at Add-in InitiateEmailScanIndexing", "Unknown Error");
                        outlookScanInProgress = false;
                    }
                }, cancelToken, TaskCreationOptions.LongRunning);
                wOpResp.Successful = true;
                return wOpResp;
            }
            else
            {
                wOpResp.Message = scanInProgressMessage;
                wOpResp.ServiceResponse = WCFServicesResponses.ServiceBusy;
                wOpResp.ServiceBusyJob = WCFServiceJobs.IndexOutlookEmail;
                return wOpResp;
            }
        }

        private void ScanContentOfItemsToFile(CancellationToken cancelToken, int getTopNEmails, int setGetTopNTerms, bool getAllAccounts, bool runTrace)
        {
            OutlookIndexingResult oItem = new OutlookIndexingResult();
            bool writeSuccessfulFlag = false;
            outlookScanInProgress = true;
            scanInProgressMessage = "Outlook is currently building a cache file.";
            runningBulkContentOutput = true;
            getTopNTerms = setGetTopNTerms;
            int batchWriteSize = 1000;
            List<BatchContentItem> contentBatch = new List<BatchContentItem>(batchWriteSize);
            int incrCounter = 0;
            int sendIncrTotal = 200;
            int curTotalCounter = 0;
            int totalItemsProcessed = 0;

            cancelToken.ThrowIfCancellationRequested();

            #region Create User Alias Entries for Account(s)
            currUsers = String.Empty;
            currAddresses = String.Empty;
            Outlook.Store exchVerStore = null;
            if (runTrace)
            {
                TraceOperation("Starting write items to file from Outlook...");
            }

            Outlook.Explorer activeExplorer = this.Application.ActiveExplorer();
            if (activeExplorer != null && activeExplorer.Session != null && activeExplorer.Session.Accounts != null)
            {
                foreach (Outlook.Account acc in activeExplorer.Session.Accounts)
                {
                    if (acc != null)
                    {
                        try
                        {
                            if (exchVerStore == null)
                            {
                                exchVerStore = acc.DeliveryStore;
                            }
                            currUsers = currUsers + acc.CurrentUser.Name + ",";
                            currAddresses = currAddresses + acc.CurrentUser.Address + ",";
                        }
                        catch (Exception exc)
                        {
                            TraceException(exc, System.Reflection.MethodBase.GetCurrentMethod().Name, null);
                        }
                    }
                }
            }
            #endregion
            #region Create Email Entry String for Not Indexing in Content File
            string nonDefaultFolders = "CALENDAR; NOTES; TASKS;";
            #endregion
            using (var fs = new FileStream(contentFilePathOutTemp, FileMode.Create, FileAccess.Write))
            using (MemoryStream msStr = new MemoryStream())
            using (BinaryWriter msw = new BinaryWriter(msStr))
            {
                #region String containing field names that we don't want to index
                string nonIndexedFolders = "CONTACTS; PUBLIC FOLDERS; RSS FEEDS; OUTBOX; DRAFTS; JUNK E-MAIL; SEARCH FOLDERS;JOURNAL; CONVERSATION ACTION SETTINGS; QUICK STEP SETTINGS; SUGGESTED CONTACTS; NEWS FEED;";
                #endregion
                Outlook.Accounts accs = Globals.ThisAddIn.Application.ActiveExplorer().Session.Accounts;
                if (accs == null || accs.Count < 1)
                {
                    oItem.FriendlyMessage = "The Outlook cache file build stopped prematurely because Outlook accounts could not be detected or read. Outlook may be busy. Please try again.";
                    TraceOperation(oItem.FriendlyMessage);
                    akinClient.NotifyOutlookSubScanComplete(SubScanTypes.EmailScan, oItem);
                    runningBulkContentOutput = false;
                    outlookScanInProgress = false;
                    return;
                }
                Stack<Outlook.MAPIFolder> foldersToVisit = new Stack<Outlook.MAPIFolder>(100);
                #region Create Stack of Folders to Visit
                Outlook.MAPIFolder folder = null;
                if (runTrace == true)
                {
                    TraceOperation("getAllAccounts is" + getAllAccounts.ToString());
                }
                HashSet<string> folderOrStoreEntryIdsVisited = new HashSet<string>();
                if (getAllAccounts)
                {
                    if (runTrace == true)
                    {
                        TraceOperation("Reading each store...");
                    }
                    try
                    {
                        Outlook.Stores stores = Globals.ThisAddIn.Application.ActiveExplorer().Session.Stores;
                        int storeCount = stores.Count;
                        if (runTrace == true)
                        {
                            TraceOperation("Got store count:" + storeCount.ToString());
                        }
                        for (int stIndex = 1; stIndex <= storeCount; stIndex++)
                        {
                            try
                            {
                                if (runTrace == true)
                                {
                                    TraceOperation("Trying to get store index:" + stIndex.ToString());
                                }
                                Outlook.Store store = (Outlook.Store)stores[stIndex];
                                if (runTrace == true)
                                {
                                    if (store != null)
                                    {
                                        TraceOperation("Getting store: " + store.DisplayName);
                                    }
                                    else
                                    {
                                        TraceOperation("Store is null");
                                    }
                                }
                                if (store != null)
                                {

                                    if (store.DisplayName == null || !(store.DisplayName.ToUpperInvariant().Contains("PUBLIC FOLDERS")))
                                    {

                                        foreach (Outlook.MAPIFolder rootFolder in store.Session.Folders)
                                        {
                                            if (runTrace == true)
                                            {
                                                if (rootFolder != null)
                                                {
                                                    TraceOperation("Getting root folder of store: " + rootFolder.Name);
                                                }
                                                else
                                                {
                                                    TraceOperation("Root folder of store is null");
                                                }
                                            }
                                            try
                                            {
                                                if (!folderOrStoreEntryIdsVisited.Contains(rootFolder.EntryID))
                                                {
                                                    if (rootFolder.Name == null || !(rootFolder.Name.ToUpperInvariant().Contains("PUBLIC FOLDERS")))
                                                    {
                                                        if (runTrace == true)
                                                        {
                                                            TraceOperation("Root folder pushed onto stack: " + rootFolder.Name);
                                                        }
                                                        foldersToVisit.Push(rootFolder);
                                                        folderOrStoreEntryIdsVisited.Add(rootFolder.EntryID);
                                                    }
                                                }
                                            }
                                            catch (System.Runtime.InteropServices.COMException)
                                            {
                                                if (runTrace == true)
                                                {
                                                    TraceOperation("Failed to push root folder onto stack: " + rootFolder.Name);
                                                }
                                                continue;
                                            }
                                        }
                                    }
                                }
                            }
                            catch (System.Runtime.InteropServices.COMException exc)
                            {
                                if (runTrace == true)
                                {
                                    TraceOperation("Failed to get store index:" + stIndex.ToString() + "\r\n" + exc.Message + "\r\n" + exc.StackTrace);
                                }
                                continue;
                            }
                        }
                    }
                    catch (System.Runtime.InteropServices.COMException exc)
                    {
                        oItem.FriendlyMessage = "The Outlook cache file build stopped prematurely because the data stores could not be accessed. Outlook may be busy. Please try again.";
                        if (runTrace == true)
                        {
                            TraceOperation(oItem.FriendlyMessage + "\r" + exc.Message + "\r" + exc.StackTrace);
                        }
                        akinClient.NotifyOutlookSubScanComplete(SubScanTypes.EmailScan, oItem);
                        runningBulkContentOutput = false;
                        outlookScanInProgress = false;
                        return;
                    }
                }
                else
                {
                    try
                    {
                        string st = exchVerStore.DisplayName;
                        Outlook.MAPIFolder storeRootFolder = exchVerStore.GetRootFolder();
                        foldersToVisit.Push(storeRootFolder);
                        folderOrStoreEntryIdsVisited.Add(storeRootFolder.EntryID);
                    }
                    catch (System.Runtime.InteropServices.COMException)
                    {
                        oItem.FriendlyMessage = "The Outlook cache file build stopped prematurely because the data stores could not be accessed. Outlook may be busy. Please try again.";
                        akinClient.NotifyOutlookSubScanComplete(SubScanTypes.EmailScan, oItem);
                        runningBulkContentOutput = false;
                        outlookScanInProgress = false;
                        return;
                    }
                }
                #endregion
                int totalFoldersRead = 0;
                int curTotalSuccessfulWrites = 0;
                int totalEmailsRead = 0;
                // Write a zero record count and a false success flag at the start of the file until the final values are known.
                msw.Write(0);
                msw.Write(writeSuccessfulFlag);
                writeSuccessfulFlag = true;

                try
                {
                    scanProgressMessage = "Creating Outlook Cache File...";
                    akinClient.NotifyOutlookScanProgress(totalItemsProcessed, scanProgressMessage);

                    if (runTrace == true)
                    {
                        TraceOperation("Starting read folder items...");
                    }
                    while (foldersToVisit.Count > 0 && !cancelToken.IsCancellationRequested)
                    {
                        if (folder != null)
                        {
                            if (System.Runtime.InteropServices.Marshal.IsComObject(folder)) System.Runtime.InteropServices.Marshal.ReleaseComObject(folder);
                        }
                        try
                        {
                            folder = foldersToVisit.Pop();
                            if (runTrace == true)
                            {
                                TraceOperation("Writing items for folder: " + folder.Name);
                            }
                            foreach (Outlook.MAPIFolder subFolder in folder.Folders)
                            {
                                if (cancelToken.IsCancellationRequested)
                                {
                                    writeSuccessfulFlag = false;
                                    break;
                                }
                                #region Do some disqualifying based on subfolder contents.. when?
                                string dispName = subFolder.Name.ToUpperInvariant();
                                if (nonIndexedFolders.Contains(dispName + ";"))
                                {
                                    continue;
                                }
                                #endregion
                                else
                                {
                                    if (!dispName.Contains("PUBLIC FOLDERS"))
                                    {
                                        foldersToVisit.Push(subFolder);
                                    }
                                }
                            }
                            for (int itemIndex = 1; itemIndex <= folder.Items.Count && !cancelToken.IsCancellationRequested; itemIndex++)
                            {
                                if (cancelToken.IsCancellationRequested)
                                {
                                    writeSuccessfulFlag = false;
                                    break;
                                }
                                if (incrCounter >= batchWriteSize)
                                {
                                    int batchWriteCount = contentBatch.Count;
                                    WriteContentBatchToMemoryStream(msw, msStr, fs, contentBatch);
                                    incrCounter = 0;
                                    curTotalSuccessfulWrites = curTotalSuccessfulWrites + batchWriteCount;
                                }

                                if (getTopNEmails > 0 && totalEmailsRead >= getTopNEmails)
                                {
                                    if (!nonDefaultFolders.Contains(folder.Name.ToUpperInvariant()))
                                    {
                                        if (contentBatch.Count > 0)
                                        {
                                            int batchWriteCount = contentBatch.Count;
                                            WriteContentBatchToMemoryStream(msw, msStr, fs, contentBatch);
                                            incrCounter = 0;
                                            curTotalSuccessfulWrites = curTotalSuccessfulWrites + batchWriteCount;
                                        }
                                        break;
                                    }
                                }
                                object folderItem = folder.Items[itemIndex];
                                bool foldResult = AddContentItem(folderItem, itemIndex, false, contentBatch, folder, null);
                                if (foldResult)
                                {
                                    totalItemsProcessed++;
                                    incrCounter++;
                                    if (folderItem is Outlook.MailItem)
                                    {
                                        totalEmailsRead++;
                                    }
                                }
                                if (System.Runtime.InteropServices.Marshal.IsComObject(folderItem)) System.Runtime.InteropServices.Marshal.ReleaseComObject(folderItem);

                                if (curTotalCounter >= sendIncrTotal)
                                {
                                    scanProgressMessage = "Creating Outlook Cache File - Folder: " + folder.Name;
                                    akinClient.NotifyOutlookScanProgress(totalItemsProcessed, scanProgressMessage);
                                    curTotalCounter = 0;
                                }
                                curTotalCounter++;
                            }
                            if (runTrace == true)
                            {
                                TraceOperation("Finished writing items for folder: " + folder.Name + " Total successfully written:" + totalItemsProcessed);
                            }
                        }
                        catch (Exception)
                        {
                            writeSuccessfulFlag = false;
                        }
                        totalFoldersRead++;
                    }
                    if (contentBatch.Count > 0)
                    {
                        int batchWriteCount = contentBatch.Count;
                        WriteContentBatchToMemoryStream(msw, msStr, fs, contentBatch);
                        curTotalSuccessfulWrites = curTotalSuccessfulWrites + batchWriteCount;
                    }
                }
                catch (Exception)
                {
                    writeSuccessfulFlag = false;
                }
                if (cancelToken.IsCancellationRequested)
                {
                    writeSuccessfulFlag = false;
                }

                msw.Flush();
                WriteMemoryStreamBytesToFileStream(msStr, fs);
                fs.Flush();
                fs.Position = 0;
                msw.Write(curTotalSuccessfulWrites);
                msw.Write(writeSuccessfulFlag);
                msw.Flush();
                fs.Write(msStr.ToArray(), 0, (int)msStr.Length); // the header stays untransformed: the engine reads it so
                fs.Flush();
                fs.Close();

                scanProgressMessage = "Processing cache file items";
                akinClient.NotifyOutlookScanProgress(totalItemsProcessed, scanProgressMessage);

                if (!cancelToken.IsCancellationRequested && writeSuccessfulFlag != false)
                {
                    oItem.CompletedFully = true;
                    File.Delete(contentFilePathOutReady);
                    File.Move(contentFilePathOutTemp, contentFilePathOutReady);
                    akinClient.NotifyNewEmailCacheFileReady();
                }
                else
                {
                    oItem.FriendlyMessage = "The Outlook cache file creation was cancelled!";
                }
                akinClient.NotifyOutlookSubScanComplete(SubScanTypes.EmailScan, oItem);
                runningBulkContentOutput = false;
                outlookScanInProgress = false;
            }
        }



        private void WriteMemoryStreamBytesToFileStream(MemoryStream ms, FileStream fs)
        {
            if (ms.Length > 0)
            {
                byte[] msBytes = ms.ToArray();
                DorneRix.Ralvotro.CommonAnalytics.StringTransformation.ObfuscateDeObfuscateBytes(ref msBytes);
                fs.Write(msBytes, 0, msBytes.Length);
                ms.SetLength(0);
            }
        }

        /// <summary>
        /// Tries to create an Akin item object from an Outlook item and then writes the required index file record that references 
        /// the item into the content file immediately if requested.  If it is not written immediately it is 
        /// instead queued up in the provided batch list to be written into the content file later in a single batch write 
        /// operation.
        /// </summary>
        /// <param name="contentItem"></param>
        /// <param name="itemIndex"></param>
        /// <param name="writeToFileImmediate"></param>
        /// <param name="contentBatch"></param>
        /// <param name="folder"></param>
        private bool AddContentItem(Object contentItem, int itemIndex, bool writeToFileImmediate, List<BatchContentItem> contentBatch, Outlook.MAPIFolder folder, string writeFilePath)
        {
            bool addResult = false;
            string entryIdString = null;
            string fullText = null;
            try
            {
                #region Handle Email Items
                if (contentItem is Outlook.MailItem)
                {
                    Outlook.MailItem mailItem = contentItem as Outlook.MailItem;
                    if (mailItem != null)
                    {
                        entryIdString = mailItem.EntryID;
                        #region Get All Text Data of Item
                        string bodyToIndex = null;
                        if (mailItem.BodyFormat == Outlook.OlBodyFormat.olFormatHTML)
                        {
                            bodyToIndex = Regex.Replace(mailItem.HTMLBody, @"<(.|\n)*?>", " ");
                        }
                        else if (mailItem.BodyFormat == Outlook.OlBodyFormat.olFormatRichText)
                        {
                            try
                            {
                                rtfBox.Text = String.Empty;
                                if (mailItem.RTFBody != null && string.IsNullOrEmpty(mailItem.RTFBody) == false)
                                {
                                    rtfBox.Rtf = (string)mailItem.RTFBody;
                                    if (!String.IsNullOrEmpty(rtfBox.Text))
                                    {
                                        bodyToIndex = rtfBox.Text;
                                    }
                                }

                            }
                            catch (Exception)
                            {
                            }
                        }
                        else
                        {
                            bodyToIndex = mailItem.Body;
                        }
                        #endregion
                        fullText = ParseContentForIndexing(bodyToIndex, getTopNTerms);
                        if (!String.IsNullOrEmpty(fullText))
                        {
                            bool hasComExcButNotNull = false;
                            EmailItemAkin akinEmailItem = CreateAkinEmailItem(mailItem, folder, itemIndex, false, out hasComExcButNotNull);

                            if (akinEmailItem != null)
                            {
                                if (writeToFileImmediate)
                                {
                                    WriteContentRecordToFileSingle(contentFilePathOut, entryIdString, akinEmailItem.CurrentValue, akinEmailItem.KeyWords, fullText, OutlookFullTextItemTypes.Email, folder.EntryID, itemIndex, akinEmailItem.CreateDateTime.Value, akinEmailItem.ContextPath, akinEmailItem.HasAttachements);
                                    addResult = true;
                                }
                                else
                                {
                                    BatchContentItem bci = new BatchContentItem(OutlookFullTextItemTypes.Email, folder.EntryID, itemIndex, entryIdString, akinEmailItem.CurrentValue, akinEmailItem.KeyWords, fullText, akinEmailItem.CreateDateTime.Value, akinEmailItem.ContextPath, akinEmailItem.HasAttachements);
                                    contentBatch.Add(bci);
                                    addResult = true;
                                }
                            }
                        }
                    }
                }
                #endregion
                #region Handle Note Items
                else if (contentItem is Outlook.NoteItem)
                {
                    Outlook.NoteItem noteItem = contentItem as Outlook.NoteItem;
                    if (noteItem != null)
                    {
                        entryIdString = noteItem.EntryID;
                        #region Get All Text Data of Item
                        fullText = ParseContentForIndexing(noteItem.Body, getTopNTerms);
                        #endregion
                        if (!String.IsNullOrEmpty(fullText))
                        {
                            DorneRix.Ralvotro.WCFSharedContracts.NoteItem akinNoteItem = CreateAkinNoteItem(noteItem);
                            if (akinNoteItem != null)
                            {
                                if (writeToFileImmediate)
                                {
                                    WriteContentRecordToFileSingle(contentFilePathOut, entryIdString, akinNoteItem.CurrentValue, akinNoteItem.KeyWords, fullText, OutlookFullTextItemTypes.Note, folder.EntryID, itemIndex, akinNoteItem.CreateDateTime.Value, akinNoteItem.ContextPath, false);
                                    addResult = true;
                                }
                                else
                                {
                                    BatchContentItem bci = new BatchContentItem(OutlookFullTextItemTypes.Note, folder.EntryID, itemIndex, entryIdString, akinNoteItem.CurrentValue, akinNoteItem.KeyWords, fullText, akinNoteItem.CreateDateTime.Value, akinNoteItem.ContextPath, false);
                                    contentBatch.Add(bci);
                                    addResult = true;
                                }
                            }
                        }
                    }
                }
                #endregion
                #region Handle Task Items
                else if (contentItem is Outlook.TaskItem)
                {
                    Outlook.TaskItem taskItem = contentItem as Outlook.TaskItem;
                    if (taskItem != null)
                    {
                        entryIdString = taskItem.EntryID;
                        #region Get All Text Data of Item
                        fullText = ParseContentForIndexing(taskItem.Body, getTopNTerms);
                        #endregion
                        if (!String.IsNullOrEmpty(fullText))
                        {
                            DorneRix.Ralvotro.WCFSharedContracts.TaskItem akinTaskItem = CreateAkinTaskItem(taskItem);
                            if (akinTaskItem != null)
                            {
                                if (writeToFileImmediate)
                                {
                                    WriteContentRecordToFileSingle(contentFilePathOut, entryIdString, akinTaskItem.CurrentValue, akinTaskItem.KeyWords, fullText, OutlookFullTextItemTypes.Task, folder.EntryID, itemIndex, akinTaskItem.CreateDateTime.Value, akinTaskItem.ContextPath, akinTaskItem.HasAttachements);
                                    addResult = true;
                                }
                                else
                                {
                                    BatchContentItem bci = new BatchContentItem(OutlookFullTextItemTypes.Task, folder.EntryID, itemIndex, entryIdString, akinTaskItem.CurrentValue, akinTaskItem.KeyWords, fullText, akinTaskItem.CreateDateTime.Value, akinTaskItem.ContextPath, akinTaskItem.HasAttachements);
                                    contentBatch.Add(bci);
                                    addResult = true;
                                }
                            }
                        }
                    }
                }
                #endregion
                #region Handle Appointment Items
                else if (contentItem is Outlook.AppointmentItem)
                {
                    Outlook.AppointmentItem appointmentItem = contentItem as Outlook.AppointmentItem;
                    if (appointmentItem != null)
                    {
                        entryIdString = appointmentItem.EntryID;
                        #region Get All Text Data of Item
                        fullText = ParseContentForIndexing(appointmentItem.Body, getTopNTerms);
                        #endregion
                        if (!String.IsNullOrEmpty(fullText))
                        {
                            DorneRix.Ralvotro.WCFSharedContracts.EventItem akinEventItem = CreateAkinEventItem(appointmentItem);
                            if (akinEventItem != null)
                            {
                                if (writeToFileImmediate)
                                {
                                    WriteContentRecordToFileSingle(contentFilePathOut, entryIdString, akinEventItem.CurrentValue, akinEventItem.KeyWords, fullText, OutlookFullTextItemTypes.Event, folder.EntryID, itemIndex, akinEventItem.CreateDateTime.Value, akinEventItem.ContextPath, akinEventItem.HasAttachements);
                                    addResult = true;
                                }
                                else
                                {
                                    BatchContentItem bci = new BatchContentItem(OutlookFullTextItemTypes.Event, folder.EntryID, itemIndex, entryIdString, akinEventItem.CurrentValue, akinEventItem.KeyWords, fullText, akinEventItem.CreateDateTime.Value, akinEventItem.ContextPath, akinEventItem.HasAttachements);
                                    contentBatch.Add(bci);
                                    addResult = true;
                                }
                            }
                        }
                    }
                }
                #endregion
                #region Handle Meeting Items
                else if (contentItem is Outlook.MeetingItem)
                {
                    Outlook.MeetingItem meetingItem = contentItem as Outlook.MeetingItem;
                    if (meetingItem != null)
                    {
                        entryIdString = meetingItem.EntryID;
                        #region Get All Text Data of Item
                        fullText = ParseContentForIndexing(meetingItem.Body, getTopNTerms);
                        #endregion
                        if (!String.IsNullOrEmpty(fullText))
                        {
                            DorneRix.Ralvotro.WCFSharedContracts.EventItem akinMeetingItem = CreateAkinEventItem(meetingItem);
                            if (akinMeetingItem != null)
                            {
                                if (writeToFileImmediate)
                                {
                                    WriteContentRecordToFileSingle(contentFilePathOut, entryIdString, akinMeetingItem.CurrentValue, akinMeetingItem.KeyWords, fullText, OutlookFullTextItemTypes.Meeting, folder.EntryID, itemIndex, akinMeetingItem.CreateDateTime.Value, akinMeetingItem.ContextPath, akinMeetingItem.HasAttachements);
                                    addResult = true;
                                }
                                else
                                {
                                    BatchContentItem bci = new BatchContentItem(OutlookFullTextItemTypes.Meeting, folder.EntryID, itemIndex, entryIdString, akinMeetingItem.CurrentValue, akinMeetingItem.KeyWords, fullText, akinMeetingItem.CreateDateTime.Value, akinMeetingItem.ContextPath, akinMeetingItem.HasAttachements);
                                    contentBatch.Add(bci);
                                    addResult = true;
                                }
                            }
                        }
                    }
                }
                #endregion
            }
            catch (Exception)
            {
                addResult = false;
            }
            return addResult;
        }

        private void WriteContentRecordToFileSingle(string filePath, string entryID, string itemSubject, string keyWords, string textToWrite, OutlookFullTextItemTypes itemType, string folderEntryId, int entryIndex, DateTime creationDateTime, string contextPath, bool hasAttachments)
        {
            if (textToWrite != null)
            {
                FileStream fs = new FileStream(filePath, System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.Read);
                try
                {
                    MemoryStream ms = new MemoryStream();
                    BinaryWriter msw = new BinaryWriter(ms);
                    WriteContentRecordToFileStream(msw, ms, fs, entryID, itemSubject, keyWords, textToWrite, itemType, folderEntryId, entryIndex, creationDateTime, contextPath, hasAttachments);
                    msw.Flush();
                    WriteMemoryStreamBytesToFileStream(ms, fs);
                    fs.Flush();
                }
                finally
                {
                    fs.Close();
                }
            }
        }

        private void WriteContentRecordsToFileSmallBatch(string filePath, List<BatchContentItem> contentItemsBatch)
        {
            FileStream fs = new FileStream(filePath, System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.Read);
            MemoryStream ms = new MemoryStream();
            BinaryWriter msw = new BinaryWriter(ms);
            foreach (BatchContentItem bci in contentItemsBatch)
            {
                WriteContentRecordToFileStream(msw, ms, fs, bci.EntryId, bci.ItemSubject, bci.KeyWords, bci.ItemText, bci.ItemType, bci.FolderEntryId, bci.EntryIndex, bci.CreationDateTime, bci.ContextPath, bci.HasAttachments);
            }
            msw.Flush();
            WriteMemoryStreamBytesToFileStream(ms, fs);
            fs.Flush();
            fs.Close();
        }

        /// <summary>
        /// Takes in a list of batch content items to write to a memory stream and passes the memory stream to write to
        /// a file stream.  It works in tandem with the previously selected open memory and file streams.
        /// </summary>
        /// <param name="msw">The BinaryWriter wrapping the MemoryStream to write the content records source bytes to.</param>
        /// <param name="ms">The MemoryStream to write the content records source bytes to.</param>
        /// <param name="fs">The FileStream to write the content bytes to once MemoryStream has aggregated enough content records.</param>
        /// <param name="contentBatch">The list of batch content items that holds the content that must be written and then cleared.</param>
        private void WriteContentBatchToMemoryStream(BinaryWriter msw, MemoryStream ms, FileStream fs, List<BatchContentItem> contentBatch)
        {
            if (contentBatch.Count > 0)
            {
                foreach (BatchContentItem bci in contentBatch)
                {
                    WriteContentRecordToFileStream(msw, ms, fs, bci.EntryId, bci.ItemSubject, bci.KeyWords, bci.ItemText, bci.ItemType, bci.FolderEntryId, bci.EntryIndex, bci.CreationDateTime, bci.ContextPath, bci.HasAttachments);
                }
            }
            msw.Flush();
            WriteMemoryStreamBytesToFileStream(ms, fs);
            fs.Flush();
            contentBatch.Clear();
        }

        /// <summary>
        /// Writes a single structured file record into the specified memory stream and tests if the memory stream 
        /// has exceeeded a particular length, in which case it is written into the provided associated file stream.
        /// </summary>
        /// <param name="msw">The BinaryWriter attached to the memory stream.</param>
        /// <param name="ms">The memory stream.</param>
        /// <param name="fs">The file stream.</param>
        private void WriteContentRecordToFileStream(BinaryWriter msw, MemoryStream ms, FileStream fs, string entryID, string itemSubject, string keyWords, string textToWrite, OutlookFullTextItemTypes itemType, string folderEntryId, int entryIndex, DateTime creationDateTime, string contextPath, bool hasAttachments)
        {
            msw.Write("[-||RECSTART||-]");
            msw.Write(creationDateTime.ToString());
            msw.Write((int)itemType);
            msw.Write(folderEntryId);
            msw.Write(entryIndex);
            msw.Write(entryID);
            if (!String.IsNullOrEmpty(itemSubject))
            {
                msw.Write(itemSubject);
            }
            else
            {
                msw.Write(String.Empty);
            }
            if (!String.IsNullOrEmpty(contextPath))
            {
                msw.Write(contextPath);
            }
            else
            {
                msw.Write(String.Empty);
            }
            if (!String.IsNullOrEmpty(keyWords))
            {
                msw.Write(keyWords);
            }
            else
            {
                msw.Write(String.Empty);
            }
            msw.Write(textToWrite);
            msw.Write(hasAttachments);
            msw.Write("[-||RECEND||-]");
            if (ms.Length >= 1000)
            {
                msw.Flush();
                WriteMemoryStreamBytesToFileStream(ms, fs);
            }
        }
        /// <summary>
        /// Splits the text into upper-cased terms separated by spaces and line breaks, stopping at a quoted "FROM:" header
        /// or once the requested number of terms has been captured.
        /// </summary>
        /// <param name="content">Text to parse.</param>
        /// <param name="getTopNTerms">Maximum number of terms to capture; zero or less captures all.</param>
        /// <returns>Parsed text, or null if there is none.</returns>
        private string ParseContentForIndexing(string content, int getTopNTerms)
        {
            char[] delimiters = { ' ', '\r', '\n', ',', '-', '_', ']', '[', ')', '(', '=',
                                    '&', '%', '$', '#', '@', '!', '?', '.', ';',
                                    '"', '{', '}', '*', '~' };
            var parsedContent = new StringBuilder(500);

            int termsCaptured = 0;

            if (!String.IsNullOrEmpty(content))
            {
                var term = new StringBuilder(20);
                String c = null;
                content = content.ToUpperInvariant();
                for (int i = 0; i < content.Length; i++)
                {
                    c = content.Substring(i, 1);
                    if (!delimiters.Contains(c[0]) && (i + 1) >= content.Length)
                    {
                        term.Append(c);
                    }
                    if (delimiters.Contains(c[0]) || (i + 1) >= content.Length)
                    {
                        var termS = term.ToString().Trim();
                        if (!String.IsNullOrEmpty(termS))
                        {
                            if (termS == "FROM:")
                            {
                                string emailResult = parsedContent.ToString().Trim();
                                if (String.IsNullOrEmpty(emailResult))
                                {
                                    return null;
                                }
                                else
                                {
                                    return emailResult;
                                }
                            }
                            parsedContent.Append(term.ToString());
                            termsCaptured++;
                            if (getTopNTerms > 0 && termsCaptured >= getTopNTerms)
                            {
                                break;
                            }
                        }

                        term.Clear();
                        if (c == "\r")
                        {
                            parsedContent.Append("\r");
                            if ((i + 1) < content.Length && content.Substring((i + 1), 1) == "\n")
                            {
                                parsedContent.Append("\n");
                            }
                        }
                        else if (c == "\n")
                        {
                            parsedContent.Append("\n");
                        }
                        else if (c == ".")
                        {
                            parsedContent.Append(".");
                        }
                        else
                        {
                            parsedContent.Append(" ");
                        }
                    }

                    else
                    {
                        term.Append(c);
                    }
                }
            }
            else
            {
                return null;
            }
            return parsedContent.ToString().Trim();
        }

        private void ScanAndIndexContacts(CancellationToken cancelToken)
        {
            OutlookIndexingResult oItem = new OutlookIndexingResult();
            cancelToken.ThrowIfCancellationRequested();
            outlookScanInProgress = true;
            scanInProgressMessage = "Outlook is currently scanning contacts.";

            totalScanCount = 0;
            int sendBackBatchCountLimit = 1000;

            Outlook.Accounts accs = Globals.ThisAddIn.Application.ActiveExplorer().Session.Accounts;
            if (accs == null || accs.Count < 1)
            {
                oItem.FriendlyMessage = "The Outlook Contacts scan stopped prematurely because the user accounts could not be detected or accessed. Outlook may be busy. Please try again.";
                akinClient.NotifyOutlookSubScanComplete(SubScanTypes.ContactScan, oItem);
                outlookScanInProgress = false;
                return;
            }

            Stack<Outlook.MAPIFolder> foldersToVisit = new Stack<Outlook.MAPIFolder>(100);
            Outlook.MAPIFolder folder = null;
            foreach (Outlook.Account acc in accs)
            {
                try
                {
                    var cFolder = acc.DeliveryStore.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderContacts);
                    if (cFolder != null && cFolder.Items != null)
                    {
                        var cFoldCnt = cFolder.Items.Count;
                        if (cFolder != null && cFoldCnt > 0)
                        {
                            foldersToVisit.Push(cFolder);
                        }
                    }
                }
                catch
                {
                    continue;
                }
            }

            if (foldersToVisit.Count > 0)
            {
                bool batchWriteSuccess = true;
                int incrCounter = 0;
                int sendBackCounter = 0;
                int sendIncrTotal = 200;
                List<InfoObjectRalvotro> infoObjsToSend = new List<InfoObjectRalvotro>(sendBackBatchCountLimit);
                bool batchProcessed = false;
                scanProgressMessage = "Contacts Scan: ";
                while (foldersToVisit.Count > 0 && !cancelToken.IsCancellationRequested)
                {
                    incrCounter++;
                    totalScanCount++;
                    batchProcessed = false;
                    if (!batchWriteSuccess)
                    {
                        break;
                    }
                    folder = foldersToVisit.Pop();
                    foreach (Outlook.MAPIFolder subFolder in folder.Folders)
                    {
                        if (subFolder != null && !subFolder.Name.ToUpperInvariant().Contains("SYNC ISSUES"))
                        {
                            if (cancelToken.IsCancellationRequested)
                            {
                                break;
                            }
                            foldersToVisit.Push(subFolder);
                        }
                    }
                    for (int itemIndex = 1; itemIndex <= folder.Items.Count && !cancelToken.IsCancellationRequested; itemIndex++)
                    {
                        object folderItem = folder.Items[itemIndex];
                        Outlook.ContactItem contactItem = folderItem as Outlook.ContactItem;
                        if (contactItem != null)
                        {
                            InfoObjectRalvotro curAlias = CreateAkinContactItem(contactItem);
                            if (curAlias != null)
                            {
                                infoObjsToSend.Add(curAlias);
                                sendBackCounter++;
                            }
                        }
                        if (System.Runtime.InteropServices.Marshal.IsComObject(folderItem)) System.Runtime.InteropServices.Marshal.ReleaseComObject(folderItem);
                        if (sendBackCounter >= sendBackBatchCountLimit || ((itemIndex + 1) > folder.Items.Count && foldersToVisit.Count == 0))
                        {
                            batchWriteSuccess = akinClient.AddNewContactsForIndexing(infoObjsToSend);
                            akinClient.NotifyOutlookScanProgress(totalScanCount, scanProgressMessage);
                            sendBackCounter = 0;
                            infoObjsToSend = new List<InfoObjectRalvotro>(sendBackBatchCountLimit);
                            batchProcessed = true;
                        }
                        if (!batchWriteSuccess)
                        {
                            break;
                        }
                        incrCounter++;
                        totalScanCount++;
                        if (incrCounter >= sendIncrTotal)
                        {
                            akinClient.NotifyOutlookScanProgress(totalScanCount, scanProgressMessage);
                            incrCounter = 0;
                        }
                    }
                }
                if (!batchProcessed && infoObjsToSend.Count > 0)
                {
                    batchWriteSuccess = akinClient.AddNewContactsForIndexing(infoObjsToSend);
                    akinClient.NotifyOutlookScanProgress(totalScanCount, scanProgressMessage);
                }
                if (!cancelToken.IsCancellationRequested)
                {
                    scanProgressMessage = "Processing Contacts";
                    akinClient.NotifyOutlookScanProgress(totalScanCount, scanProgressMessage);
                    oItem.CompletedFully = true;
                    akinClient.NotifyOutlookSubScanComplete(SubScanTypes.ContactScan, oItem);
                }
                else
                {
                    oItem.FriendlyMessage = "The Outlook contacts scan was cancelled!";
                    akinClient.NotifyOutlookSubScanComplete(SubScanTypes.ContactScan, oItem);
                }
            }
            else
            {
                oItem.FriendlyMessage = "The Outlook contacts scan stopped because the contacts folder could not be found or detected. Outlook may be busy. Please try again.";
                akinClient.NotifyOutlookSubScanComplete(SubScanTypes.ContactScan, oItem);
                outlookScanInProgress = false;
                return;
            }
            outlookScanInProgress = false;
        }

        private void ScanAndIndexTasks(CancellationToken cancelToken)
        {
            OutlookIndexingResult oItem = new OutlookIndexingResult();
            cancelToken.ThrowIfCancellationRequested();
            outlookScanInProgress = true;
            scanInProgressMessage = "Outlook is currently scanning tasks.";

            totalScanCount = 0;
            int sendBackBatchCountLimit = 1000;

            Outlook.Accounts accs = Globals.ThisAddIn.Application.ActiveExplorer().Session.Accounts;
            if (accs == null || accs.Count < 1)
            {
                oItem.FriendlyMessage = "The Outlook Tasks scan stopped prematurely because the user accounts could not be detected or accessed. Outlook may be busy. Please try again.";
                akinClient.NotifyOutlookSubScanComplete(SubScanTypes.TaskScan, oItem);
                outlookScanInProgress = false;
                return;
            }

            Stack<Outlook.MAPIFolder> foldersToVisit = new Stack<Outlook.MAPIFolder>(100);
            Outlook.MAPIFolder folder = null;
            foreach (Outlook.Account acc in accs)
            {
                try
                {
                    var tasksFolder = acc.DeliveryStore.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderTasks);
                    var toDoFolder = acc.DeliveryStore.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderToDo);
                    if (tasksFolder != null && tasksFolder.Items != null)
                    {
                        var itemsCount = tasksFolder.Items.Count;
                        if (tasksFolder != null && itemsCount > 0)
                        {
                            foldersToVisit.Push(tasksFolder);
                        }
                    }
                    if (toDoFolder != null && toDoFolder.Items != null)
                    {
                        var itemsCount = toDoFolder.Items.Count;
                        if (toDoFolder != null && itemsCount > 0)
                        {
                            foldersToVisit.Push(toDoFolder);
                        }
                    }
                }
                catch
                {
                    continue;
                }
            }

            if (foldersToVisit.Count > 0)
            {
                bool batchWriteSuccess = true;
                int incrCounter = 0;
                int sendBackCounter = 0;
                int sendIncrTotal = 200;
                List<DorneRix.Ralvotro.WCFSharedContracts.TaskItem> infoObjsToSend = new List<DorneRix.Ralvotro.WCFSharedContracts.TaskItem>(sendBackBatchCountLimit);
                bool batchProcessed = false;
                scanProgressMessage = "Tasks Scan: ";
                while (foldersToVisit.Count > 0 && !cancelToken.IsCancellationRequested)
                {
                    incrCounter++;
                    totalScanCount++;
                    batchProcessed = false;
                    if (!batchWriteSuccess)
                    {
                        break;
                    }
                    folder = foldersToVisit.Pop();
                    for (int itemIndex = 1; itemIndex <= folder.Items.Count && !cancelToken.IsCancellationRequested; itemIndex++)
                    {
                        object folderItem = folder.Items[itemIndex];
                        Outlook.TaskItem taskItem = folderItem as Outlook.TaskItem;
                        if (taskItem != null)
                        {
                            DorneRix.Ralvotro.WCFSharedContracts.TaskItem curAlias = CreateAkinTaskItem(taskItem);
                            if (curAlias != null)
                            {
                                infoObjsToSend.Add(curAlias);
                                sendBackCounter++;
                            }
                        }
                        if (System.Runtime.InteropServices.Marshal.IsComObject(folderItem)) System.Runtime.InteropServices.Marshal.ReleaseComObject(folderItem);
                        if (sendBackCounter >= sendBackBatchCountLimit || ((itemIndex + 1) > folder.Items.Count && foldersToVisit.Count == 0))
                        {
                            batchWriteSuccess = akinClient.AddNewTasksForIndexing(infoObjsToSend);
                            akinClient.NotifyOutlookScanProgress(totalScanCount, scanProgressMessage);
                            sendBackCounter = 0;
                            infoObjsToSend = new List<DorneRix.Ralvotro.WCFSharedContracts.TaskItem>(sendBackBatchCountLimit);
                            batchProcessed = true;
                        }
                        if (!batchWriteSuccess)
                        {
                            break;
                        }
                        incrCounter++;
                        totalScanCount++;
                        if (incrCounter >= sendIncrTotal)
                        {
                            akinClient.NotifyOutlookScanProgress(totalScanCount, scanProgressMessage);
                            incrCounter = 0;
                        }
                    }
                }
                if (!batchProcessed && infoObjsToSend.Count > 0)
                {
                    batchWriteSuccess = akinClient.AddNewTasksForIndexing(infoObjsToSend);
                    akinClient.NotifyOutlookScanProgress(totalScanCount, scanProgressMessage);
                }
                if (!cancelToken.IsCancellationRequested)
                {
                    scanProgressMessage = "Processing Tasks";
                    akinClient.NotifyOutlookScanProgress(totalScanCount, scanProgressMessage);
                    oItem.CompletedFully = true;
                    akinClient.NotifyOutlookSubScanComplete(SubScanTypes.TaskScan, oItem);
                }
                else
                {
                    oItem.FriendlyMessage = "The Outlook Tasks scan was cancelled!";
                    akinClient.NotifyOutlookSubScanComplete(SubScanTypes.TaskScan, oItem);
                    outlookScanInProgress = false;
                }
            }
            else
            {
                oItem.FriendlyMessage = "The Outlook Tasks scan stopped prematurely because the Tasks folder could not be detected or accessed. Outlook may be busy. Please try again.";
                akinClient.NotifyOutlookSubScanComplete(SubScanTypes.TaskScan, oItem);
                outlookScanInProgress = false;
                return;
            }
            outlookScanInProgress = false;
        }

        private void ScanAndIndexNotes(CancellationToken cancelToken)
        {
            OutlookIndexingResult oItem = new OutlookIndexingResult();
            cancelToken.ThrowIfCancellationRequested();
            outlookScanInProgress = true;
            scanInProgressMessage = "Outlook is currently scanning notes.";
            totalScanCount = 0;
            int sendBackBatchCountLimit = 1000;

            Outlook.Accounts accs = Globals.ThisAddIn.Application.ActiveExplorer().Session.Accounts;
            if (accs == null || accs.Count < 1)
            {
                oItem.FriendlyMessage = "The Outlook Notes scan stopped prematurely because the user accounts could not be detected or accessed. Outlook may be busy. Please try again.";
                akinClient.NotifyOutlookSubScanComplete(SubScanTypes.NotesScan, oItem);
                outlookScanInProgress = false;
                return;
            }

            Stack<Outlook.MAPIFolder> foldersToVisit = new Stack<Outlook.MAPIFolder>(100);
            Outlook.MAPIFolder folder = null;
            foreach (Outlook.Account acc in accs)
            {
                try
                {
                    var cFolder = acc.DeliveryStore.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderNotes);
                    if (cFolder != null && cFolder.Items != null)
                    {
                        var cFoldCnt = cFolder.Items.Count;
                        if (cFolder != null && cFoldCnt > 0)
                        {
                            foldersToVisit.Push(cFolder);
                        }
                    }
                }
                catch
                {
                    continue;
                }
            }

            if (foldersToVisit.Count > 0)
            {
                bool batchWriteSuccess = true;
                int incrCounter = 0;
                int sendBackCounter = 0;
                int sendIncrTotal = 200;
                List<DorneRix.Ralvotro.WCFSharedContracts.NoteItem> infoObjsToSend = new List<DorneRix.Ralvotro.WCFSharedContracts.NoteItem>(sendBackBatchCountLimit);
                bool batchProcessed = false;
                scanProgressMessage = "Notes Scan: ";
                while (foldersToVisit.Count > 0 && !cancelToken.IsCancellationRequested)
                {
                    incrCounter++;
                    totalScanCount++;
                    batchProcessed = false;
                    if (!batchWriteSuccess)
                    {
                        break;
                    }
                    folder = foldersToVisit.Pop();
                    foreach (Outlook.MAPIFolder subFolder in folder.Folders)
                    {
                        if (subFolder != null && !subFolder.Name.ToUpperInvariant().Contains("SYNC ISSUES"))
                        {
                            if (cancelToken.IsCancellationRequested)
                            {
                                break;
                            }
                            foldersToVisit.Push(subFolder);
                        }
                    }
                    for (int itemIndex = 1; itemIndex <= folder.Items.Count && !cancelToken.IsCancellationRequested; itemIndex++)
                    {
                        object folderItem = folder.Items[itemIndex];
                        Outlook.NoteItem noteItem = folderItem as Outlook.NoteItem;
                        if (noteItem != null)
                        {
                            DorneRix.Ralvotro.WCFSharedContracts.NoteItem curAlias = CreateAkinNoteItem(noteItem);
                            if (curAlias != null)
                            {
                                infoObjsToSend.Add(curAlias);
                                sendBackCounter++;
                            }
                        }
                        if (System.Runtime.InteropServices.Marshal.IsComObject(folderItem)) System.Runtime.InteropServices.Marshal.ReleaseComObject(folderItem);
                        if (sendBackCounter >= sendBackBatchCountLimit || ((itemIndex + 1) > folder.Items.Count && foldersToVisit.Count == 0))
                        {
                            batchWriteSuccess = akinClient.AddNewNotesForIndexing(infoObjsToSend);
                            akinClient.NotifyOutlookScanProgress(totalScanCount, scanProgressMessage);
                            sendBackCounter = 0;
                            infoObjsToSend = new List<DorneRix.Ralvotro.WCFSharedContracts.NoteItem>(sendBackBatchCountLimit);
                            batchProcessed = true;
                        }
                        if (!batchWriteSuccess)
                        {
                            break;
                        }
                        incrCounter++;
                        totalScanCount++;
                        if (incrCounter >= sendIncrTotal)
                        {
                            akinClient.NotifyOutlookScanProgress(totalScanCount, scanProgressMessage);
                            incrCounter = 0;
                        }
                    }
                }
                if (!batchProcessed && infoObjsToSend.Count > 0)
                {
                    batchWriteSuccess = akinClient.AddNewNotesForIndexing(infoObjsToSend);
                    akinClient.NotifyOutlookScanProgress(totalScanCount, scanProgressMessage);
                }
                if (!cancelToken.IsCancellationRequested)
                {
                    scanProgressMessage = "Processing Notes";
                    akinClient.NotifyOutlookScanProgress(totalScanCount, scanProgressMessage);
                    oItem.CompletedFully = true;
                    akinClient.NotifyOutlookSubScanComplete(SubScanTypes.NotesScan, oItem);
                }
                else
                {
                    oItem.FriendlyMessage = "The Outlook Notes scan was cancelled!";
                    akinClient.NotifyOutlookSubScanComplete(SubScanTypes.NotesScan, oItem);
                }
            }
            else
            {
                oItem.FriendlyMessage = "The Outlook Notes scan stopped prematurely because the Notes folder could not be detected or accessed. Outlook may be busy. Please try again.";
                akinClient.NotifyOutlookSubScanComplete(SubScanTypes.NotesScan, oItem);
                outlookScanInProgress = false;
                return;
            }
            outlookScanInProgress = false;
        }

        private void ScanAndIndexCalendarItems(CancellationToken cancelToken, bool runTrace)
        {
            OutlookIndexingResult oItem = new OutlookIndexingResult();
            cancelToken.ThrowIfCancellationRequested();
            outlookScanInProgress = true;
            scanInProgressMessage = "Outlook is currently scanning calendar items.";
            totalScanCount = 0;
            int sendBackBatchCountLimit = 1000;

            Outlook.Accounts accs = Globals.ThisAddIn.Application.ActiveExplorer().Session.Accounts;
            if (accs == null || accs.Count < 1)
            {
                oItem.FriendlyMessage = "The Outlook Calendar scan stopped prematurely because the user accounts could not be detected or accessed. Outlook may be busy. Please try again.";
                akinClient.NotifyOutlookSubScanComplete(SubScanTypes.CalendarScan, oItem);
                outlookScanInProgress = false;
                return;
            }

            Stack<Outlook.MAPIFolder> foldersToVisit = new Stack<Outlook.MAPIFolder>(100);
            Outlook.MAPIFolder folder = null;
            foreach (Outlook.Account acc in accs)
            {
                try
                {
                    var cFolder = acc.DeliveryStore.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderCalendar);
                    if (cFolder != null && cFolder.Items != null)
                    {
                        var cFoldCnt = cFolder.Items.Count;
                        if (cFolder != null && cFoldCnt > 0)
                        {
                            foldersToVisit.Push(cFolder);
                        }
                    }
                }
                catch
                {
                    continue;
                }
            }

            #region Aggregate User Alias Names for Account
            currUsers = String.Empty;
            currAddresses = String.Empty;
            Outlook.Explorer activeExplorer = this.Application.ActiveExplorer();
            if (activeExplorer != null && activeExplorer.Session != null && activeExplorer.Session.Accounts != null)
            {
                foreach (Outlook.Account acc in activeExplorer.Session.Accounts)
                {
                    if (acc != null)
                    {
                        try
                        {
                            currUsers = currUsers + acc.CurrentUser.Name + ",";
                            currAddresses = currAddresses + acc.CurrentUser.Address + ",";
                        }
                        catch { }
                    }
                }
            }
            #endregion
            if (foldersToVisit.Count > 0)
            {
                bool batchWriteSuccess = true;
                int incrCounter = 0;
                int sendBackCounter = 0;
                int sendIncrTotal = 200;
                List<DorneRix.Ralvotro.WCFSharedContracts.EventItem> itemsToSend = new List<DorneRix.Ralvotro.WCFSharedContracts.EventItem>(sendBackBatchCountLimit);
                bool batchProcessed = false;
                scanProgressMessage = "Calendar Items Scan: ";
                while (foldersToVisit.Count > 0 && !cancelToken.IsCancellationRequested)
                {
                    incrCounter++;
                    totalScanCount++;
                    batchProcessed = false;
                    if (!batchWriteSuccess)
                    {
                        break;
                    }
                    folder = foldersToVisit.Pop();
                    if (folder.Folders != null)
                    {
                        foreach (Outlook.MAPIFolder subFolder in folder.Folders)
                        {
                            if (subFolder != null && !subFolder.Name.ToUpperInvariant().Contains("SYNC ISSUES"))
                            {
                                if (cancelToken.IsCancellationRequested)
                                {
                                    break;
                                }
                                foldersToVisit.Push(subFolder);
                            }
                        }
                    }
                    for (int itemIndex = 1; itemIndex <= folder.Items.Count && !cancelToken.IsCancellationRequested; itemIndex++)
                    {
                        object folderItem = folder.Items[itemIndex];
                        Outlook.AppointmentItem appointmentItem = folderItem as Outlook.AppointmentItem;
                        Outlook.MeetingItem meetingItem = folderItem as Outlook.MeetingItem;
                        if (appointmentItem != null || meetingItem != null)
                        {
                            EventItem curAlias = null;
                            if (appointmentItem != null)
                            {
                                curAlias = CreateAkinEventItem(appointmentItem);
                            }
                            else if (meetingItem != null)
                            {
                                curAlias = CreateAkinEventItem(meetingItem);
                            }
                            if (curAlias != null)
                            {
                                itemsToSend.Add(curAlias);
                                sendBackCounter++;
                            }
                        }
                        if (System.Runtime.InteropServices.Marshal.IsComObject(folderItem)) System.Runtime.InteropServices.Marshal.ReleaseComObject(folderItem);
                        if (sendBackCounter >= sendBackBatchCountLimit || ((itemIndex + 1) > folder.Items.Count && foldersToVisit.Count == 0))
                        {
                            batchWriteSuccess = akinClient.AddNewCalendarEventsForIndexing(itemsToSend);
                            akinClient.NotifyOutlookScanProgress(totalScanCount, scanProgressMessage);
                            sendBackCounter = 0;
                            itemsToSend = new List<DorneRix.Ralvotro.WCFSharedContracts.EventItem>(sendBackBatchCountLimit);
                            batchProcessed = true;
                        }
                        if (!batchWriteSuccess)
                        {
                            break;
                        }
                        incrCounter++;
                        totalScanCount++;
                        if (incrCounter >= sendIncrTotal)
                        {
                            akinClient.NotifyOutlookScanProgress(totalScanCount, scanProgressMessage);
                            incrCounter = 0;
                        }
                    }
                }
                if (!batchProcessed && itemsToSend.Count > 0)
                {
                    batchWriteSuccess = akinClient.AddNewCalendarEventsForIndexing(itemsToSend);
                    akinClient.NotifyOutlookScanProgress(totalScanCount, scanProgressMessage);
                }
                if (!cancelToken.IsCancellationRequested)
                {
                    scanProgressMessage = "Processing Calendar Items";
                    akinClient.NotifyOutlookScanProgress(totalScanCount, scanProgressMessage);
                    oItem.CompletedFully = true;
                    akinClient.NotifyOutlookSubScanComplete(SubScanTypes.CalendarScan, oItem);
                }
                else
                {
                    oItem.FriendlyMessage = "The Outlook Calendar scan was cancelled!";
                    akinClient.NotifyOutlookSubScanComplete(SubScanTypes.CalendarScan, oItem);
                }
            }
            else
            {
                oItem.FriendlyMessage = "The Outlook Calendar scan stopped prematurely because the Calendar folder could not be detected or accessed. Outlook may be busy. Please try again.";
                akinClient.NotifyOutlookSubScanComplete(SubScanTypes.CalendarScan, oItem);
                outlookScanInProgress = false;
                return;
            }
            outlookScanInProgress = false;
        }

        private void ScanAndIndexEmails(string LastFolderEntryId, string LastEmailEntryId, int IndexOfLastEmail, CancellationToken cancelToken)
        {
            OutlookIndexingResult oItem = new OutlookIndexingResult();
            cancelToken.ThrowIfCancellationRequested();
            outlookScanInProgress = true;
            scanInProgressMessage = "Outlook is currently scanning emails.";
            List<FolderItemIndexRecord> folderCacheItemsToWrite = new List<FolderItemIndexRecord>(100);
            totalScanCount = 0;
            string foldersToExcludeInterleaved = "RSS FEEDS; OUTBOX; DRAFTS; JUNK E-MAIL; SEARCH FOLDERS; CALENDAR; CONTACTS; JOURNAL; NOTES; TASKS; CONVERSATION ACTION SETTINGS; QUICK STEP SETTINGS; SUGGESTED CONTACTS; NEWS FEED; SYNC ISSUES";
            int sendBackBatchCountLimit = 1000;

            Outlook.Accounts accs = Globals.ThisAddIn.Application.ActiveExplorer().Session.Accounts;
            if (accs == null || accs.Count < 1)
            {
                oItem.FriendlyMessage = "The Outlook Email scan stopped prematurely because the user accounts could not be detected or accessed. Outlook may be busy. Please try again.";
                akinClient.NotifyOutlookSubScanComplete(SubScanTypes.EmailScan, oItem);
                outlookScanInProgress = false;
                return;
            }

            Stack<Outlook.MAPIFolder> foldersToVisit = new Stack<Outlook.MAPIFolder>(100);
            Outlook.MAPIFolder folder = null;
            Outlook.Stores stores = Globals.ThisAddIn.Application.ActiveExplorer().Session.Stores;
            HashSet<string> foldersVisitedEntryIds = new HashSet<string>();
            int count = stores.Count;
            foreach (Outlook.Store store in stores)
            {
                #region Attempt to Open Known Accounts and Get Root Folder
                foreach (Outlook.MAPIFolder rootFolder in store.Session.Folders)
                {
                    try
                    {
                        if (!foldersVisitedEntryIds.Contains(rootFolder.EntryID))
                        {
                            foldersToVisit.Push(rootFolder);
                            foldersVisitedEntryIds.Add(rootFolder.EntryID);
                        }
                    }
                    catch (System.Runtime.InteropServices.COMException)
                    {
                        continue;
                    }
                }
                #endregion
            }
            bool batchWriteSuccess = true;
            int incrCounter = 0;
            int sendIncrTotal = 200;
            int sendBackCounter = 0;
            List<EmailItemAkin> emailsToSend = new List<EmailItemAkin>(sendBackBatchCountLimit);
            bool batchProcessed = false;
            scanProgressMessage = "Email Scan...";
            akinClient.NotifyOutlookScanProgress(totalScanCount, scanProgressMessage);
            bool containsLastEmailIdReference = false;
            bool synchLastEmailFolder = false;
            bool reachedLastEmailEntry = false;
            while (foldersToVisit.Count > 0 && !cancelToken.IsCancellationRequested)
            {
                incrCounter++;
                totalScanCount++;
                batchProcessed = false;
                if (!batchWriteSuccess)
                {
                    break;
                }
                folder = foldersToVisit.Pop();
                if (containsLastEmailIdReference && folder.EntryID == LastFolderEntryId)
                {
                    synchLastEmailFolder = true;
                }

                #region Queue Sub Folders That Are Not Excluded
                foreach (Outlook.MAPIFolder subFolder in folder.Folders)
                {
                    if (cancelToken.IsCancellationRequested)
                    {
                        break;
                    }
                    string dispName = subFolder.Name.ToUpperInvariant();
                    if (foldersToExcludeInterleaved.Contains(dispName + ";"))
                    {
                        continue;
                    }
                    else if (!dispName.Contains("SYNC ISSUES"))
                    {
                        foldersToVisit.Push(subFolder);
                    }
                }
                #endregion
                #region If scanning all emails, or this is the last synched folder or a sent/deleted folder, read in the emails, otherwise skip
                if (!containsLastEmailIdReference || (containsLastEmailIdReference && (synchLastEmailFolder || folder.Name == "Sent Items" || folder.Name == "Sent Mail" || folder.Name == "Deleted Items")))
                {
                    for (int itemIndex = 1; itemIndex <= folder.Items.Count && !cancelToken.IsCancellationRequested; itemIndex++)
                    {
                        object folderItem = folder.Items[itemIndex];
                        Outlook.MailItem mailItem = folderItem as Outlook.MailItem;
                        if (mailItem != null)
                        {
                            #region If supplying all emails or we have passed the last email, grab the Akin version of the email
                            if (!containsLastEmailIdReference || (containsLastEmailIdReference && reachedLastEmailEntry != false))
                            {
                                bool hasComExcButNotNull = false;
                                EmailItemAkin curAlias = CreateAkinEmailItem(mailItem, folder, itemIndex, false, out hasComExcButNotNull);
                                if (curAlias != null)
                                {
                                    if (!hasComExcButNotNull)
                                    {
                                        emailsToSend.Add(curAlias);
                                        sendBackCounter++;
                                    }
                                }
                            }
                            #endregion
                            #region If this is the last email, note that all following emails should be sent
                            if (containsLastEmailIdReference && mailItem.EntryID == LastEmailEntryId)
                            {
                                reachedLastEmailEntry = true;
                            }
                            #endregion
                        }
                        if (System.Runtime.InteropServices.Marshal.IsComObject(folderItem)) System.Runtime.InteropServices.Marshal.ReleaseComObject(folderItem);

                        if (sendBackCounter >= sendBackBatchCountLimit || ((itemIndex + 1) > folder.Items.Count && foldersToVisit.Count == 0))
                        {
                            batchWriteSuccess = akinClient.AddNewEmailsForIndexing(emailsToSend, false);
                            sendBackCounter = 0;
                            emailsToSend = new List<EmailItemAkin>(sendBackBatchCountLimit);
                            batchProcessed = true;

                        }
                        if (!batchWriteSuccess)
                        {
                            break;
                        }
                        incrCounter++;
                        totalScanCount++;
                        if (incrCounter >= sendIncrTotal)
                        {
                            scanProgressMessage = "Email Scan Folder: " + folder.Name;
                            akinClient.NotifyOutlookScanProgress(totalScanCount, scanProgressMessage);
                            incrCounter = 0;
                        }
                    }
                }
            }
            if (!batchProcessed && emailsToSend.Count > 0)
            {
                batchWriteSuccess = akinClient.AddNewEmailsForIndexing(emailsToSend, false);
                akinClient.NotifyOutlookScanProgress(totalScanCount, scanProgressMessage);
            }
            #endregion
            if (!cancelToken.IsCancellationRequested)
            {
                scanProgressMessage = "Processing Emails";
                akinClient.NotifyOutlookScanProgress(totalScanCount, scanProgressMessage);
                oItem.CompletedFully = true;
                akinClient.NotifyOutlookSubScanComplete(SubScanTypes.EmailScan, oItem);
            }
            else
            {
                oItem.FriendlyMessage = "The Outlook Email scan was cancelled!";
                akinClient.NotifyOutlookSubScanComplete(SubScanTypes.EmailScan, oItem);
                outlookScanInProgress = false;
            }
            outlookScanInProgress = false;
        }

        /// <summary>
        /// Creates an instance of EmailItemAkin, a cross-platform serializable object encapsulating details of an Outlook email item.
        /// </summary>
        /// <param name="email">The Outlook email.</param>
        /// <param name="sendBody">A boolean determining whether to carry the full email body record onto the cross-platform email item record?</param>
        /// <returns>The Akin version of an email item.</returns>
        private EmailItemAkin CreateAkinEmailItem(Outlook.MailItem email, Outlook.MAPIFolder folder, int folderItemIndex, bool sendBody, out bool comExceptionOrNullValue)
        {
            comExceptionOrNullValue = false;
            bool userSent = false;
            bool isAccountUser = false;
            string eUsr = null;
            string eRecipient = null;
            string propertyStr = null;
            string eSubject = email.Subject;
            string lUser = null;
            string lAddress = null;
            string userName = "";
            string addressName = "";
            EmailItemAkin akEmailItem = null;
            try
            {
                userName = email.SenderName;
                addressName = email.SenderEmailAddress;
                if (String.IsNullOrEmpty(userName))
                {
                    if (email.Sender != null)
                    {
                        try
                        {
                            userName = email.Sender.Name;
                        }
                        catch (System.Runtime.InteropServices.COMException)
                        {
                        }
                    }
                }
                if (String.IsNullOrEmpty(addressName))
                {
                    if (email.Sender != null)
                    {
                        try
                        {
                            addressName = email.Sender.Address;
                        }
                        catch (System.Runtime.InteropServices.COMException)
                        {
                        }
                    }
                }
                if (String.IsNullOrEmpty(userName))
                {
                    if (!String.IsNullOrEmpty(addressName))
                    {
                        userName = addressName;
                    }
                }
                if (!String.IsNullOrEmpty(userName))
                {
                    Outlook.Explorer activeExplorer = this.Application.ActiveExplorer();
                    if (activeExplorer != null && activeExplorer.Session != null && activeExplorer.Session.Accounts != null)
                    {

                        #region Determine whether the sender is one of the account users
                        foreach (Outlook.Account acc in activeExplorer.Session.Accounts)
                        {
                            if (acc != null)
                            {
                                lUser = null;
                                lAddress = null;
                                try
                                {
                                    lUser = acc.CurrentUser.Name;
                                    lAddress = acc.CurrentUser.Address;
                                }
                                catch { }
                                if (!String.IsNullOrEmpty(lUser))
                                {
                                    if (userName.ToUpperInvariant() == lUser.ToUpperInvariant())
                                    {
                                        isAccountUser = true;
                                        break;
                                    }
                                }
                                if (!String.IsNullOrEmpty(lAddress) && !String.IsNullOrEmpty(addressName))
                                {
                                    if (addressName.ToUpperInvariant() == lAddress.ToUpperInvariant())
                                    {
                                        isAccountUser = true;
                                        break;
                                    }
                                }
                            }
                        }
                        #endregion
                    }

                    if (String.IsNullOrEmpty(eSubject))
                    {
                        eSubject = GetFirstLineFromBody(email.Body);
                        if (String.IsNullOrEmpty(eSubject))
                        {
                            if (folder != null)
                            {
                                eSubject = folder.Name + " Email";
                            }
                            else
                            {
                                eSubject = "Email";
                            }
                        }
                    }
                    akEmailItem = new EmailItemAkin(0, eSubject, String.Empty, String.Empty, email.EntryID);
                    if (email.Attachments != null && email.Attachments.Count > 0)
                    {
                        akEmailItem.HasAttachements = true;
                    }
                    if (isAccountUser == true || (folder != null && (folder.Name == "Sent Items" || folder.Name == "Sent Mail")))
                    {
                        userSent = true;
                    }
                    if (folder != null)
                    {
                        akEmailItem.OutlookFolderEntryId = folder.EntryID;
                        akEmailItem.OutlookFolderName = folder.Name;
                        akEmailItem.OutlookFolderItemIndex = folderItemIndex;
                    }
                    if (folder != null)
                    {
                        akEmailItem.ContextPath = folder.Name + "\\";
                    }
                    StringBuilder keyWordString = new StringBuilder(10);
                    bool firstAdd = true;
                    if (userSent && (!String.IsNullOrEmpty(email.To) || !string.IsNullOrEmpty(email.BCC)))
                    {
                        string[] sendTos = new string[] { };
                        string[] sendCCs = new string[] { };
                        string[] sendBCCs = new string[] { };
                        List<string> eUsers = new List<string>(sendTos.Length + sendCCs.Length + sendBCCs.Length);
                        if (!string.IsNullOrEmpty(email.To))
                        {
                            sendTos = email.To.Split(';');
                            if (sendTos.Length > 0)
                            {
                                foreach (string s in sendTos)
                                {
                                    if (!string.IsNullOrEmpty(s.Trim()))
                                    {
                                        eUsers.Add(s.Trim());
                                    }
                                }
                            }
                        }
                        if (!string.IsNullOrEmpty(email.CC))
                        {
                            sendCCs = email.CC.Split(';');
                            if (sendCCs.Length > 0)
                            {
                                foreach (string s in sendCCs)
                                {
                                    if (!string.IsNullOrEmpty(s.Trim()))
                                    {
                                        eUsers.Add(s.Trim());
                                    }
                                }
                            }
                        }
                        if (!string.IsNullOrEmpty(email.BCC))
                        {
                            sendBCCs = email.BCC.Split(';');
                            if (sendBCCs.Length > 0)
                            {
                                foreach (string s in sendBCCs)
                                {
                                    if (!string.IsNullOrEmpty(s.Trim()))
                                    {
                                        eUsers.Add(s.Trim());
                                    }
                                }
                            }
                        }
                        for (int i = 0; i < eUsers.Count; i++)
                        {
                            if (i < 5)
                            {
                                string recipientKeywords = StringTransformation.ParseOutPartsOfComplexOutlookEmailAddressAsKeywords(eUsers[i]).Trim();
                                if (i == 0)
                                {
                                    eRecipient = recipientKeywords;
                                    if (eUsers.Count > 1)
                                    {
                                        eRecipient = eRecipient + "...";
                                    }
                                }
                                if (!firstAdd && !string.IsNullOrEmpty(recipientKeywords))
                                {
                                    keyWordString.Append(", ");
                                }
                                if (!string.IsNullOrEmpty(recipientKeywords))
                                {
                                    keyWordString.Append(recipientKeywords);
                                }
                                firstAdd = false;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(userName))
                        {
                            if (!firstAdd)
                            {
                                keyWordString.Append(", ");
                            }
                            eUsr = StringTransformation.ParseOutPartsOfComplexOutlookEmailAddressAsKeywords(userName);
                            keyWordString.Append(eUsr);
                            firstAdd = false;
                        }
                        if (!String.IsNullOrEmpty(addressName))
                        {
                            if (!firstAdd)
                            {
                                keyWordString.Append(", ");
                            }
                            string eAddr = StringTransformation.ParseOutPartsOfComplexOutlookEmailAddressAsKeywords(addressName);
                            keyWordString.Append(eAddr);
                            if (String.IsNullOrEmpty(eUsr))
                            {
                                eUsr = addressName;
                            }
                            firstAdd = false;
                        }
                    }

                    if (userSent)
                    {
                        propertyStr = "-[S: " + eRecipient + " " + email.SentOn.ToString() + "]";
                        akEmailItem.CreateDateTime = email.SentOn;
                        akEmailItem.ModifiedDateTime = email.SentOn;
                    }
                    else
                    {
                        propertyStr = "-[R: " + eUsr + " " + email.ReceivedTime + "]";
                        akEmailItem.CreateDateTime = email.ReceivedTime;
                        akEmailItem.ModifiedDateTime = email.ReceivedTime;
                    }

                    int extraSpaceLimit = eSubject.Length;
                    int maxSubLenWithProps = 300 - (extraSpaceLimit + propertyStr.Length);
                    int maxInfoTitleValue = Math.Max(0, 300 - propertyStr.Length);
                    if (maxSubLenWithProps < 0)
                    {
                        eSubject = eSubject.Substring(0, maxInfoTitleValue);
                    }
                    akEmailItem.ContextPath = akEmailItem.ContextPath + eSubject + propertyStr;
                    akEmailItem.CurrentValue = eSubject + propertyStr;
                    if (keyWordString.Length > 0)
                    {
                        akEmailItem.KeyWords = keyWordString.ToString();
                    }
                }
                else
                {
                    comExceptionOrNullValue = true;
                }
            }
            catch (Exception exc)
            {
                TraceException(exc, "Trapped in CreateAkinEmailItem", null);
            }
            return akEmailItem;
        }

        private string GetFirstLineFromBody(string bodyText)
        {
            string retVal = null;
            StringBuilder fullLine = new StringBuilder(50);
            string curChar = null;
            if (!string.IsNullOrEmpty(bodyText))
            {
                for (int i = 0; i < bodyText.Length; i++)
                {
                    curChar = bodyText.Substring(i, 1);
                    if (curChar != "\r" && curChar != "\n" && curChar != "." && curChar != "," && fullLine.ToString().Length < 80)
                    {
                        fullLine.Append(curChar);
                    }
                    else
                    {
                        if (fullLine.ToString().Length > 30)
                        {
                            return fullLine.ToString();
                        }
                        fullLine = new StringBuilder(50);
                    }
                }
            }
            return retVal;
        }

        private InfoObjectRalvotro CreateAkinContactItem(Outlook.ContactItem contact)
        {
            string title = String.Empty;
            InfoObjectRalvotro cAk = null;
            if (!String.IsNullOrEmpty(contact.FirstName) || !String.IsNullOrEmpty(contact.LastName) || String.IsNullOrEmpty(contact.CompanyName))
            {
                if (!String.IsNullOrEmpty(contact.Title))
                {
                    title = title + contact.Title;
                }
                if (!String.IsNullOrEmpty(contact.FirstName))
                {
                    title = title + " " + contact.FirstName;
                }
                if (!String.IsNullOrEmpty(contact.MiddleName))
                {
                    title = title + " " + contact.MiddleName;
                }
                if (!String.IsNullOrEmpty(contact.LastName))
                {
                    title = title + " " + contact.LastName;
                }
                if (!String.IsNullOrEmpty(contact.Suffix) && !contact.Suffix.Contains("("))
                {
                    title = title + " " + contact.Suffix;
                }
                if (String.IsNullOrEmpty(title))
                {
                    if (!String.IsNullOrEmpty(contact.Email1Address) || !String.IsNullOrEmpty(contact.Email2Address) ||
                        !String.IsNullOrEmpty(contact.Email3Address))
                    {
                        if (!String.IsNullOrEmpty(contact.Email1Address))
                        {
                            title = contact.Email1Address;
                        }
                        else if (!String.IsNullOrEmpty(contact.Email2Address))
                        {
                            title = contact.Email2Address;
                        }
                        else if (!String.IsNullOrEmpty(contact.Email3Address))
                        {
                            title = contact.Email3Address;
                        }
                    }
                }
                if (!String.IsNullOrEmpty(title))
                {
                    title = title.Trim();
                    PersonItem pAk = new PersonItem(0, title, String.Empty, String.Empty);
                    pAk.FirstName = CheckNullStringValue(contact.FirstName);
                    pAk.LastName = CheckNullStringValue(contact.LastName);
                    pAk.MiddleName = CheckNullStringValue(contact.MiddleName);
                    pAk.CreateDateTime = contact.CreationTime;
                    pAk.ModifiedDateTime = contact.CreationTime;
                    cAk = pAk;
                    cAk.ContextPath = title;
                    cAk.OutlookEntryId = contact.EntryID;
                }
                else
                {
                    return null;
                }
            }
            else if (!String.IsNullOrEmpty(contact.CompanyName))
            {
                cAk = new OrganizationItem(0, contact.CompanyName, null, null);
                cAk.ContextPath = contact.CompanyName;
                cAk.OutlookEntryId = contact.EntryID;
            }
            return cAk;
        }

        private DorneRix.Ralvotro.WCFSharedContracts.TaskItem CreateAkinTaskItem(Outlook.TaskItem task)
        {
            DorneRix.Ralvotro.WCFSharedContracts.TaskItem tAk = null;
            if (!String.IsNullOrEmpty(task.Subject))
            {
                tAk = new DorneRix.Ralvotro.WCFSharedContracts.TaskItem(0, task.Subject, String.Empty, String.Empty, task.EntryID);
                tAk.ContextPath = task.Subject;
                tAk.CreateDateTime = task.CreationTime;
                tAk.ModifiedDateTime = task.CreationTime;
            }
            return tAk;


        }

        private DorneRix.Ralvotro.WCFSharedContracts.NoteItem CreateAkinNoteItem(Outlook.NoteItem note)
        {
            DorneRix.Ralvotro.WCFSharedContracts.NoteItem nAk = null;
            if (!String.IsNullOrEmpty(note.Subject))
            {
                nAk = new DorneRix.Ralvotro.WCFSharedContracts.NoteItem(0, note.Subject, String.Empty, String.Empty, note.EntryID);
                nAk.ContextPath = note.Subject;
                nAk.CreateDateTime = note.CreationTime;
                nAk.ModifiedDateTime = note.CreationTime;
            }
            return nAk;
        }

        private DorneRix.Ralvotro.WCFSharedContracts.EventItem CreateAkinEventItem(Outlook.AppointmentItem appointment)
        {
            DorneRix.Ralvotro.WCFSharedContracts.EventItem aAk = null;
            if (appointment == null)
            {
                return null;
            }
            if (!String.IsNullOrEmpty(appointment.Subject))
            {
                if (appointment.Recipients != null)
                {
                    bool userSendsAppointment = false;
                    bool isAccountUser = false;
                    StringBuilder keyNames = new StringBuilder(30);
                    string eUsr = string.Empty;
                    if (appointment.Recipients.Count > 0)
                    {
                        string eOrg = appointment.Organizer;
                        if (!String.IsNullOrEmpty(eOrg) && !String.IsNullOrEmpty(currUsers) && currUsers.ToUpperInvariant().Contains(eOrg.ToUpperInvariant()))
                        {
                            userSendsAppointment = true;
                        }
                        if (userSendsAppointment)
                        {
                            bool markFirst = true;
                            foreach (Outlook.Recipient recip in appointment.Recipients)
                            {
                                bool firstAdd = false;
                                if (recip != null)
                                {
                                    isAccountUser = false;
                                    string uName = StringTransformation.ParseOutPartsOfComplexOutlookEmailAddressAsKeywords(recip.Name);
                                    string uAddr = StringTransformation.ParseOutPartsOfComplexOutlookEmailAddressAsKeywords(recip.Address).Trim();
                                    if (!String.IsNullOrEmpty(currUsers) && !String.IsNullOrEmpty(eOrg) && !String.IsNullOrEmpty(uName) && eOrg.ToUpperInvariant().Contains(uName.ToUpperInvariant()))
                                    {
                                        isAccountUser = true;
                                    }
                                    if (!isAccountUser)
                                    {
                                        if (markFirst)
                                        {
                                            eUsr = uName;
                                            if (appointment.Recipients.Count > 1)
                                            {
                                                eUsr += "...";
                                            }
                                        }
                                        if (!markFirst)
                                        {
                                            if (!String.IsNullOrEmpty(uAddr) || !string.IsNullOrEmpty(uName))
                                            {
                                                keyNames.Append(", ");
                                            }
                                        }
                                        if (!String.IsNullOrEmpty(uName))
                                        {
                                            keyNames.Append(uName);
                                            firstAdd = true;
                                        }
                                        if (!string.IsNullOrEmpty(uAddr) && (string.IsNullOrEmpty(uName) || !uName.ToUpperInvariant().Contains(uAddr.ToUpperInvariant())))
                                        {
                                            if (firstAdd)
                                            {
                                                keyNames.Append(", ");
                                            }
                                            keyNames.Append(uAddr);
                                        }
                                        markFirst = false;
                                    }
                                }
                            }
                            string subj = "-[S: ";
                            if (eUsr != null)
                            {
                                subj = subj + eUsr + " ";
                            }
                            subj = subj + appointment.CreationTime.ToString();
                            subj = subj + "]";
                            string uTitle = null;
                            if (appointment.Subject != null)
                            {
                                uTitle = uTitle + appointment.Subject;
                            }
                            uTitle = uTitle + subj;
                            string keynamesFinal = string.Empty;
                            if (keyNames != null)
                            {
                                keynamesFinal = keyNames.ToString();
                            }
                            aAk = new DorneRix.Ralvotro.WCFSharedContracts.EventItem(0, uTitle, String.Empty, keynamesFinal, appointment.EntryID);
                        }
                    }
                }
                if (aAk == null)
                {
                    aAk = new DorneRix.Ralvotro.WCFSharedContracts.EventItem(0, appointment.Subject, String.Empty, String.Empty, appointment.EntryID);
                }
                if (!String.IsNullOrEmpty(appointment.Subject))
                {
                    aAk.ContextPath = appointment.Subject;
                }
                else
                {
                    aAk.ContextPath = "appointment created ";
                    aAk.ContextPath = appointment.CreationTime.ToString();
                }
                aAk.CreateDateTime = appointment.CreationTime;
                aAk.ModifiedDateTime = appointment.CreationTime;
                aAk.ToDoDeadline = appointment.Start;
            }
            return aAk;
        }

        private DorneRix.Ralvotro.WCFSharedContracts.EventItem CreateAkinEventItem(Outlook.MeetingItem meeting)
        {
            DorneRix.Ralvotro.WCFSharedContracts.EventItem aAk = null;
            if (meeting == null)
            {
                return null;
            }
            if (!String.IsNullOrEmpty(meeting.Subject))
            {
                bool userSent = false;
                string userName = "";
                string addressName = "";
                try
                {
                    userName = meeting.SenderName;
                    addressName = meeting.SenderEmailAddress;
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                }
                if (!String.IsNullOrEmpty(userName))
                {
                    Outlook.Explorer activeExplorer = this.Application.ActiveExplorer();
                    if (activeExplorer != null && activeExplorer.Session != null && activeExplorer.Session.Accounts != null)
                    {
                        foreach (Outlook.Account acc in activeExplorer.Session.Accounts)
                        {
                            if (acc != null)
                            {
                                string lUser = null;
                                string lAddress = null;
                                try
                                {
                                    lUser = acc.CurrentUser.Name;
                                    lAddress = acc.CurrentUser.Address;
                                }
                                catch { }
                                if (!String.IsNullOrEmpty(lUser))
                                {
                                    if (userName.ToUpperInvariant() == lUser.ToUpperInvariant())
                                    {
                                        userSent = true;
                                        break;
                                    }
                                }
                                if (!String.IsNullOrEmpty(lAddress) && !String.IsNullOrEmpty(addressName))
                                {
                                    if (addressName.ToUpperInvariant() == lAddress.ToUpperInvariant())
                                    {
                                        userSent = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    if (userSent)
                    {
                        StringBuilder keyNames = new StringBuilder(30);
                        string eRecipient = string.Empty;
                        if (meeting.Recipients != null)
                        {
                            bool firstAdd = true;
                            foreach (Outlook.Recipient recip in meeting.Recipients)
                            {
                                bool firstKeywordAdd = false;
                                if (recip != null)
                                {
                                    string uName = null;
                                    if (recip.Name != null)
                                    {
                                        uName = StringTransformation.ParseOutPartsOfComplexOutlookEmailAddressAsKeywords(recip.Name);
                                    }
                                    string uAddr = null;
                                    if (recip.Address != null)
                                    {
                                        uAddr = StringTransformation.ParseOutPartsOfComplexOutlookEmailAddressAsKeywords(recip.Address).Trim();
                                    }
                                    if (firstAdd)
                                    {
                                        eRecipient = uName;
                                        if (meeting.Recipients.Count > 1)
                                        {
                                            eRecipient += "...";
                                        }
                                    }
                                    if (!firstAdd)
                                    {
                                        if (!string.IsNullOrEmpty(uAddr) || !string.IsNullOrEmpty(uName))
                                        {
                                            keyNames.Append(", ");
                                        }
                                    }
                                    if (!String.IsNullOrEmpty(uName))
                                    {
                                        keyNames.Append(uName);
                                        firstKeywordAdd = true;
                                    }
                                    if (!string.IsNullOrEmpty(uAddr) && (string.IsNullOrEmpty(uName) || !uName.ToUpperInvariant().Contains(uAddr.ToUpperInvariant())))
                                    {
                                        if (firstKeywordAdd)
                                        {
                                            keyNames.Append(", ");
                                        }
                                        keyNames.Append(uAddr);
                                    }
                                    firstAdd = false;
                                }
                            }
                            string subj = "-[S: " + eRecipient;
                            subj = subj + " " + meeting.SentOn.ToString();
                            subj = subj + "]";
                            string uTitle = string.Empty;
                            if (meeting.Subject != null)
                            {
                                uTitle += meeting.Subject;
                            }
                            uTitle = uTitle + subj;
                            string keynamesFinal = string.Empty;
                            if (keyNames != null)
                            {
                                keynamesFinal = keyNames.ToString();
                            }
                            aAk = new DorneRix.Ralvotro.WCFSharedContracts.EventItem(0, uTitle, String.Empty, keynamesFinal, meeting.EntryID);
                        }
                    }
                }
                if (aAk == null)
                {
                    aAk = new DorneRix.Ralvotro.WCFSharedContracts.EventItem(0, meeting.Subject, String.Empty, String.Empty, meeting.EntryID);
                }
                if (!String.IsNullOrEmpty(meeting.Subject))
                {
                    aAk.ContextPath = meeting.Subject;
                }
                else
                {
                    aAk.ContextPath = "meeting created ";
                    aAk.ContextPath = meeting.CreationTime.ToString();
                }
                aAk.CreateDateTime = meeting.CreationTime;
                aAk.ModifiedDateTime = meeting.CreationTime;
            }
            return aAk;
        }

        private string CheckNullStringValue(string stringToCheck)
        {
            if (stringToCheck == null)
            {
                return String.Empty;
            }
            else
            {
                return stringToCheck;
            }
        }
        #endregion

        /// <summary>
        /// Creates and saves a new Outlook contact from the given contact details and returns its entry id.
        /// </summary>
        public string CreateContactItemInOutlook(ContactComplete grpContact)
        {
            if (grpContact != null)
            {
                if (grpContact.Person != null || grpContact.Organization != null)
                {
                    Outlook.ContactItem newContact = Application.CreateItem(Outlook.OlItemType.olContactItem) as Outlook.ContactItem;
                    ((Outlook._ContactItem)newContact).Display(false);
                    if (grpContact.Person != null)
                    {
                        newContact.FirstName = grpContact.Person.FirstName;
                        newContact.LastName = grpContact.Person.LastName;
                        if (grpContact.EmailAddresses != null && grpContact.EmailAddresses.Count > 0)
                        {
                            List<EmailAddressItem> emailAddresses = grpContact.EmailAddresses.ToList();
                            newContact.Email1Address = emailAddresses[0].CurrentValue;
                            newContact.Email1AddressType = "SMTP";
                            newContact.Email1DisplayName = newContact.FirstName + " " + newContact.LastName + " (" + newContact.Email1Address + ")";
                            if (grpContact.EmailAddresses.Count > 1)
                            {
                                newContact.Email2Address = emailAddresses[1].CurrentValue;
                                newContact.Email2AddressType = "SMTP";
                                newContact.Email2DisplayName = newContact.FirstName + " " + newContact.LastName + " (" + newContact.Email2Address + ")";
                            }
                            if (grpContact.EmailAddresses.Count > 2)
                            {
                                newContact.Email3Address = emailAddresses[2].CurrentValue;
                                newContact.Email3AddressType = "SMTP";
                                newContact.Email3DisplayName = newContact.FirstName + " " + newContact.LastName + " (" + newContact.Email3Address + ")";
                            }
                        }
                        if (grpContact.PhoneNumbers != null && grpContact.PhoneNumbers.Count > 0)
                        {
                            newContact.HomeTelephoneNumber = grpContact.GetHomePhoneOrPrimary().CurrentValue;
                        }
                    }
                    try
                    {
                        newContact.Save();
                    }
                    catch
                    {
                    }
                    ((Outlook._ContactItem)newContact).Close(Outlook.OlInspectorClose.olSave);
                    string newEntryId = newContact.EntryID;
                    if (System.Runtime.InteropServices.Marshal.IsComObject(newContact)) System.Runtime.InteropServices.Marshal.ReleaseComObject(newContact);
                    return newEntryId;
                }
            }
            return null;
        }

        public void OpenOutlookItem(string outlookEntryId)
        {
            if (!String.IsNullOrEmpty(outlookEntryId))
            {
                var foundOutlookItem = Globals.ThisAddIn.Application.ActiveExplorer().Session.GetItemFromID(outlookEntryId);
                foundOutlookItem.Display();
                if (System.Runtime.InteropServices.Marshal.IsComObject(foundOutlookItem)) System.Runtime.InteropServices.Marshal.ReleaseComObject(foundOutlookItem);
            }
        }

        public void OpenSearchAndSuggestForInspector(Outlook.Inspector Inspector)
        {
            try
            {
                bool tabExists = false;
                foreach (Microsoft.Office.Tools.CustomTaskPane ctp in this.CustomTaskPanes)
                {
                    if (ctp.Title == this.AkinSearchAndSuggestPaneTitle)
                    {
                        if (ctp.Window == Inspector)
                        {
                            tabExists = true;
                            ctp.Visible = true;
                        }
                    }
                }
                if (!tabExists)
                {
                    bool getAll = false;
                    AkinSearchAndSuggestPaneControl searchPaneControl = new AkinSearchAndSuggestPaneControl(DataAccess.Instance, getAll);
                    Microsoft.Office.Tools.CustomTaskPane searchPane = Globals.ThisAddIn.CustomTaskPanes.Add(searchPaneControl, AkinSearchAndSuggestPaneTitle, Inspector);

                    searchPane.VisibleChanged += new EventHandler(rightTaskPane_VisibleChanged);
                    searchPane.DockPosition = Microsoft.Office.Core.MsoCTPDockPosition.msoCTPDockPositionRight;
                    searchPane.Width = 350;
                    searchPane.Visible = true;

                    Microsoft.Office.Interop.Word.Document worddoc = (Microsoft.Office.Interop.Word.Document)Inspector.WordEditor;
                    foreach (Microsoft.Office.Tools.CustomTaskPane ctp in Globals.ThisAddIn.CustomTaskPanes)
                    {
                        if (ctp.Window == Inspector)
                        {
                            if (ctp.Control is AkinItemPropertiesPaneControl)
                            {
                                ((AkinItemPropertiesPaneControl)ctp.Control).PairedSearchAndSuggestControl = searchPaneControl;
                                searchPaneControl.PairedItemPropertiesPaneControl = ((AkinItemPropertiesPaneControl)ctp.Control);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                TraceException(exc, "Trapped at Add-in OpenSearchAndSuggestForInspector", "Unknown Error");
            }
        }

        void rightTaskPane_VisibleChanged(object sender, EventArgs e)
        {
            try
            {
                Microsoft.Office.Tools.CustomTaskPane cPane = (Microsoft.Office.Tools.CustomTaskPane)sender;
                if (!cPane.Visible)
                {
                    Globals.ThisAddIn.CustomTaskPanes.Remove(cPane);
                    cPane.Dispose();
                }
            }
            catch (Exception exc)
            {
                TraceException(exc, "Trapped at Add-in rightTaskPane_VisibleChanged", "Unknown Error");
            }
        }

        #region Pane to Display Top Topics

        private void Explorers_NewExplorer(Outlook.Explorer Explorer)
        {
            try
            {
                this.CreateExplorerTopTaskPane(Explorer, TopPaneControlName);
            }
            catch (Exception exc)
            {
                TraceException(exc, "Trapped at Add-in Explorers_NewExplorer", "Unknown Error");
            }
        }

        public void ShowRalvotroTopTaskPane()
        {
            try
            {
                bool paneExists = false;
                foreach (Microsoft.Office.Tools.CustomTaskPane ctp in Globals.ThisAddIn.CustomTaskPanes)
                {
                    if (ctp.Title == TopPaneControlName)
                    {
                        ctp.Visible = true;
                        paneExists = true;
                        break;
                    }
                }
                if (!paneExists)
                {
                    this.CreateExplorerTopTaskPane(this.Application.ActiveExplorer(), TopPaneControlName);
                }
            }
            catch (Exception exc)
            {
                TraceException(exc, "Trapped at Add-in ShowRalvotroTopTaskPane", "Unknown Error");
            }
        }

        private void CreateExplorerTopTaskPane(Outlook.Explorer explorer, string paneTitle)
        {
            try
            {
                AkinTopPaneControl topPaneControl = new AkinTopPaneControl();
                Microsoft.Office.Tools.CustomTaskPane topPane =
                    this.CustomTaskPanes.Add(topPaneControl, paneTitle, explorer);
                topPaneControl.TaskPane = topPane;
                topPane.DockPosition = Microsoft.Office.Core.MsoCTPDockPosition.msoCTPDockPositionTop;
                topPane.DockPositionRestrict = Microsoft.Office.Core.MsoCTPDockPositionRestrict.msoCTPDockPositionRestrictNoChange;
                topPane.Height = TopTaskPaneMinHeight;
                topPane.VisibleChanged += new EventHandler(selectedTopicTaskPane_VisibleChanged);
                topPane.Visible = true;
                outlookQueryService.SelectedAkinTopicSelectionHandler += new SetSelectedAkinObjectDelegate(topPaneControl.SetSelectedAkinTopic);
            }
            catch (Exception exc)
            {
                TraceException(exc, "Trapped at Add-in CreateExplorerTopTaskPane", "Unknown Error");
            }
        }

        private void CreateAkinClientAfterDelay()
        {
            Thread.Sleep(TimeSpan.FromSeconds(2));
            akinClient = new ClientProxy(ClientServiceType.OutlookAddin, new ClientServiceInstanceIdChangedDelegate(ClientServiceInstanceIdChangedHandler));
        }

        private void ClientServiceInstanceIdChangedHandler(ClientServiceInstanceManager newClient)
        {
            try
            {
                bool endpointFound = false;
                if (this.queryServiceHostOutlook != null)
                {
                    ServiceDescription serviceDescription = queryServiceHostOutlook.Description;
                    ServiceEndpointCollection endpoints = serviceDescription.Endpoints;
                    foreach (ServiceEndpoint se in endpoints)
                    {
                        if (null != se.Address && (!String.IsNullOrEmpty(se.Address.ToString())) && (null) != newClient.ClientServiceInstance &&
                            (!String.IsNullOrEmpty(newClient.ClientServiceInstance.Address)) &&
                            se.Address.ToString().Contains(newClient.ClientServiceInstance.Address))
                        {
                            endpointFound = true;
                            break;
                        }
                    }
                }
                if (!endpointFound)
                {
                    #region Setup WCF Endpoint for this Add in so Others can Query
                    this.serviceEndpointAddress = newClient.ClientServiceInstance.Address;
                    if (this.queryServiceHostOutlook != null)
                    {
                        this.queryServiceHostOutlook.CloseTimeout = TimeSpan.FromSeconds(1);
                        this.queryServiceHostOutlook.Close();
                    }
                    this.queryServiceHostOutlook = new ServiceHost(this.outlookQueryService);
                    ServiceEndpoint endPointOut = queryServiceHostOutlook.Description.Endpoints[0];
                    try { new Action(() => queryServiceHostOutlook.SetEndpointAddress(endPointOut, this.serviceEndpointAddress))(); }
                    catch (MissingMethodException) { endPointOut.Address = new EndpointAddress(new Uri(queryServiceHostOutlook.BaseAddresses[0], this.serviceEndpointAddress)); } // Mono lacks SetEndpointAddress
                    queryServiceHostOutlook.Faulted += new EventHandler(queryServiceHostOutlook_Faulted);
                    queryServiceHostOutlook.Opened += new EventHandler(queryServiceHostOutlook_Opened);
                    queryServiceHostOutlook.Closed += new EventHandler(queryServiceHostOutlook_Closed);
                    this.outlookEndPointIsOpened = false;
                    this.queryServiceHostOutlook.Open();
                    #endregion
                }
            }
            catch (Exception exc)
            {
                TraceException(exc, "Trapped at Add-in ClientServiceInstanceIdChangedHandler", "Unknown Error");
            }
        }

        void queryServiceHostOutlook_Closed(object sender, EventArgs e)
        {
            this.outlookEndPointIsOpened = false;
            this.akinClient.OutlookServiceHostListening = null;
        }

        void queryServiceHostOutlook_Opened(object sender, EventArgs e)
        {
            this.outlookEndPointIsOpened = true;
            this.akinClient.OutlookServiceHostListening = this.queryServiceHostOutlook;
        }

        void queryServiceHostOutlook_Faulted(object sender, EventArgs e)
        {
            try
            {
                this.queryServiceHostOutlook.Close();
                this.queryServiceHostOutlook.Open();
            }
            catch
            {
                if (!String.IsNullOrEmpty(this.serviceEndpointAddress))
                {
                    try
                    {
                        this.queryServiceHostOutlook = new ServiceHost(this.outlookQueryService);
                        ServiceEndpoint endPointOut = queryServiceHostOutlook.Description.Endpoints[0];
                        try { new Action(() => queryServiceHostOutlook.SetEndpointAddress(endPointOut, this.serviceEndpointAddress))(); }
                        catch (MissingMethodException) { endPointOut.Address = new EndpointAddress(new Uri(queryServiceHostOutlook.BaseAddresses[0], this.serviceEndpointAddress)); } // Mono lacks SetEndpointAddress
                        queryServiceHostOutlook.Faulted += new EventHandler(queryServiceHostOutlook_Faulted);
                        queryServiceHostOutlook.Opened += new EventHandler(queryServiceHostOutlook_Opened);
                        queryServiceHostOutlook.Closed += new EventHandler(queryServiceHostOutlook_Closed);
                        this.queryServiceHostOutlook.Open();
                    }
                    catch (Exception exc)
                    {
                        TraceException(exc, "Trapped at Add-in queryServiceHostOutlook_Faulted", "Unknown Error");
                    }
                }
            }
        }

        private void selectedTopicTaskPane_VisibleChanged(object sender, EventArgs e)
        {
        }

        #endregion

        private void DeleteMenuBar()
        {
            try
            {
                menuBar = Application.ActiveExplorer().CommandBars.ActiveMenuBar;

                for (int i = 1; i <= menuBar.Controls.Count; i++)
                {

                    if (menuBar.Controls[i].Caption == "Test Form")
                    {
                        menuBar.Controls[i].Delete(missing);
                    }
                }
            }
            catch (Exception exc)
            {
                TraceException(exc, "Trapped at Add-in DeleteMenuBar", "Unknown Error");
            }
        }

        private void OpenSearchForm(Microsoft.Office.Core.CommandBarButton sender, ref bool cancelDefault)
        {
            frmTest searchForm = new frmTest();
            searchForm.Show();
        }

        private void SetSelectedAkinTopic(InfoObjectRalvotro selectedTopic)
        {
            this.SelectedAkinTopic = selectedTopic;
        }

        private void SetSelectedAkinItem(InfoObjectRalvotro selectedItem)
        {
            this.SelectedAkinItem = selectedItem;
        }

        #region VSTO generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InternalStartup()
        {
            this.Startup += new System.EventHandler(ThisAddIn_Startup);
            this.Shutdown += new System.EventHandler(ThisAddIn_Shutdown);
        }

        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        protected override void Initialize()
        {
            base.Initialize();
            this.Application = this.GetHostItem<Outlook.Application>(typeof(Outlook.Application), "Application");
            Globals.ThisAddIn = this;
            System.Windows.Forms.Application.EnableVisualStyles();
            this.InitializeCachedData();
            this.InitializeControls();
            this.InitializeComponents();
            this.InitializeData();
        }

        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        protected override void FinishInitialization()
        {
            this.InternalStartup();
            this.OnStartup();
        }

        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        protected override void InitializeDataBindings()
        {
            this.BeginInitialization();
            this.BindToData();
            this.EndInitialization();
        }

        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        private void InitializeCachedData()
        {
            if (this.DataHost == null)
            {
                return;
            }
            if (((Microsoft.Office.Tools.ICachedDataProvider)this.DataHost).IsCacheInitialized)
            {
                ((Microsoft.Office.Tools.ICachedDataProvider)this.DataHost).FillCachedData(this);
            }
        }

        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        private void InitializeData()
        {
        }

        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        private void BindToData()
        {
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Diagnostics.DebuggerNonUserCode]
        private void StartCaching(string MemberName)
        {
            ((Microsoft.Office.Tools.ICachedDataProvider)this.DataHost).StartCaching(this, MemberName);
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Diagnostics.DebuggerNonUserCode]
        private void StopCaching(string MemberName)
        {
            ((Microsoft.Office.Tools.ICachedDataProvider)this.DataHost).StopCaching(this, MemberName);
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Diagnostics.DebuggerNonUserCode]
        private bool IsCached(string MemberName)
        {
            return ((Microsoft.Office.Tools.ICachedDataProvider)this.DataHost).IsCached(this, MemberName);
        }

        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        private void BeginInitialization()
        {
            this.BeginInit();
            this.CustomTaskPanes.BeginInit();
        }

        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        private void EndInitialization()
        {
            this.CustomTaskPanes.EndInit();
            this.EndInit();
        }

        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        private void InitializeControls()
        {
            this.CustomTaskPanes = ((Microsoft.Office.Tools.Factory)Globals.Factory).CreateCustomTaskPaneCollection(null, null, "CustomTaskPanes", "CustomTaskPanes", this);
        }

        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        private void InitializeComponents()
        {
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Diagnostics.DebuggerNonUserCode]
        private bool NeedsFill(string MemberName)
        {
            return ((Microsoft.Office.Tools.ICachedDataProvider)this.DataHost).NeedsFill(this, MemberName);
        }

        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        protected override void OnShutdown()
        {
            this.CustomTaskPanes.Dispose();
            base.OnShutdown();
        }

        #endregion
    }
}
