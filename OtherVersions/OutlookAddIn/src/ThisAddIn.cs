using System;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Reflection;

using Microsoft.Office.Core;
using Office = Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;

using Microsoft.Win32;

using System.ServiceModel;

using DorneRix.Ralvotro.Client;
using DorneRix.Ralvotro.ProcessManagement;
using DorneRix.Ralvotro.WCFSharedContracts;
using DorneRix.Ralvotro.WCFOutlookService;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.CommonAnalytics;

using DorneRix.Ralvotro.CommonOperationsAndControls;


namespace OutlookAddIn
{
    [Microsoft.VisualStudio.Tools.Applications.Runtime.StartupObjectAttribute(0)]
    [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
    public sealed partial class ThisAddIn : Microsoft.Office.Tools.Outlook.OutlookAddInBase
    {

        #region Globals
        public Microsoft.Office.Tools.CustomTaskPane RightTaskPane
        {
            get { return rightTaskPane; }
            set { rightTaskPane = value; }
        }

        public AkinSearchAndSuggestPaneControl RightPaneControl
        {
            get { return rightPaneControl; }
            set { rightPaneControl = value; }
        }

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


        #region Globals Commands With Synchronous Calls
        private void CheckNewCacheFileNeeded()
        { 
            FileStream fs = null;
            string startupValsFilePath = GlobalsAkin.AkinDataDirectoryPath + "\\" + startupValsFileName;

            if (File.Exists(startupValsFilePath))
            {
                
                try
                {
                    fs = new FileStream(GlobalsAkin.AkinDataDirectoryPath + "\\" + startupValsFileName, FileMode.Open);
                    BinaryReader br = new BinaryReader(fs);

                    int getTopNEmails = br.ReadInt32();
                    int getTopNTerms = br.ReadInt32();
                    bool getAllAccounts = br.ReadBoolean();

                    br.Close();
                    fs.Close();

                    if (File.Exists(contentFilePathOutTemp))
                    {
                        InitiateOutlookItemsContentFileOutput(getTopNEmails, getTopNTerms, getAllAccounts, false);
                    }
                }
                catch (Exception ex)
                {
                    if (fs != null)
                    {
                        fs.Close();
                    }

                    TraceException(ex, "Trapped at Add-in CheckNewCacheFileNeeded", "Unknown Error");
                }
                
            }

        }
        
        public void SignalAkinServicePresence()
        {
            try
            {
                this.akinClient.SignalAkinWCFServicePresence();
            }
            catch (Exception ex)
            {
                TraceException(ex, "Trapped at Add-in SignalAkinServicePresence", "Unknown Error");
            }
        }


        /// <summary>
        /// This just lets you see what the state of the WCF Client Service is, in case you have questions.
        /// </summary>
        public string GetWCFServiceState()
        {
            try
            {
                return queryServiceHostOutlook.State.ToString();
            }
            catch (Exception ex)
            {
                TraceException(ex, "Trapped at Add-in SignalAkinServicePresence", "Unknown Error");
            }

            return "null";
        }


        #endregion Globals Commands With Synchronous Calls
        #region Content Files Methods

        private void writeNewEmailsTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            writeNewEmailsTimer.Stop();

            bool encounteredErrorWhileReadingFile = false;
            List<EmailItemAkin> emailItemsFromFile = new List<EmailItemAkin>(10);

            if (newEmailsQueue.Count > 0)
            {
                FileStream fs = null;

                //In the case where there is no file (first run after cache has been deleted)
                //Just write this entire batch to file, try to rename and continue
                #region If New Emails File Is Not Found
                if (!File.Exists(newEmailFilePathWrite))
                {
                    try
                    {
                        fs = new FileStream(newEmailFilePathWrite, FileMode.Create, FileAccess.Write, FileShare.None);

                        BinaryWriter bwStreamWriter = new BinaryWriter(fs);

                        WriteAllNewEmailsToFile(null, bwStreamWriter);

                        fs.Flush();
                        fs.Close();
                    }
                    catch (Exception ex)
                    {
                        if (fs != null)
                        {
                            fs.Close();
                        }

                        TraceException(ex, "Trapped at " + System.Reflection.MethodBase.GetCurrentMethod().Name, "");
                    }

                    if (!File.Exists(newEmailFilePathRead))
                    {
                        try { File.Move(newEmailFilePathWrite, newEmailFilePathRead); }
                        catch (Exception ex) { TraceException(ex, "Trapped at " + System.Reflection.MethodBase.GetCurrentMethod().Name, "Could not rename file " + newEmailFilePathWrite + " to " + newEmailFilePathRead); }
                    }

                }
                #endregion
                //In the case where the file has not yet been created (empty file), then 
                //We will have to read any existing items in the file first, and append these without error.
                //We will have to check this way each time until the file has data, ignoring the fact that the file exists but is empty.
                #region If New Emails File Exists
                else
                {
                    try
                    {
                        fs = new FileStream(newEmailFilePathWrite, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                        BinaryReader brStreamReader = new BinaryReader(fs);

                        BinaryWriter bwStreamWriter = null;

                        if (brStreamReader.BaseStream.Length == 0)
                        {
                            brStreamReader.Close();
                            fs.Close();

                            fs = new FileStream(newEmailFilePathWrite, FileMode.Append, FileAccess.Write, FileShare.None);

                            bwStreamWriter = new BinaryWriter(fs);

                            WriteAllNewEmailsToFile(null, bwStreamWriter);

                            bwStreamWriter.Close();

                        }
                        else
                        {

                            
                            while ((brStreamReader.BaseStream.Position < brStreamReader.BaseStream.Length - 1))
                            {
                                EmailItemAkin itemFromFile = new EmailItemAkin(0, "", "", "", "");

                                SerializationResult sendRecResult = itemFromFile.DeserializeFromStream(brStreamReader);

                                if (sendRecResult == null || sendRecResult.Succeeded == false)
                                {
                                    //Problem reading it back from file.
                                    encounteredErrorWhileReadingFile = true;

                                    break;
                                }

                                emailItemsFromFile.Add(itemFromFile);

                            }

                   
                            brStreamReader.Close();
                            fs.Close();

                            if (encounteredErrorWhileReadingFile)
                            {
                                fs = new FileStream(newEmailFilePathWrite, FileMode.Create, FileAccess.Write, FileShare.None);
                                bwStreamWriter = new BinaryWriter(fs);

                                WriteAllNewEmailsToFile(emailItemsFromFile, bwStreamWriter);

                            }
                            else
                            {
                                fs = new FileStream(newEmailFilePathWrite, FileMode.Append, FileAccess.Write, FileShare.None);
                                bwStreamWriter = new BinaryWriter(fs);

                                WriteAllNewEmailsToFile(null, bwStreamWriter);
                            }

                                
                            bwStreamWriter.Close();
                        }
                            
                        if (fs != null)
                        {
                            try
                            {
                                fs.Flush();
                                fs.Close();
                            }
                            catch { }
                        }

                        if (!File.Exists(newEmailFilePathRead))
                        {
                            try {File.Move(newEmailFilePathWrite, newEmailFilePathRead); }
                            catch (Exception ex){ TraceException(ex, "Trapped at " + System.Reflection.MethodBase.GetCurrentMethod().Name, "Could not rename file " + newEmailFilePathWrite + " to " + newEmailFilePathRead); }
                        }


                    }
                    catch (Exception ex)
                    {
                        if (fs != null)
                        {
                            fs.Close();
                        }

                        TraceException(ex, "Trapped at " + System.Reflection.MethodBase.GetCurrentMethod().Name, "");
                    }
                }
                #endregion

            }
 
            writeNewEmailsTimer.Start();

            Thread.Sleep(TimeSpan.FromSeconds(2));
            
            if(writeNewEmailsTimer == null || !writeNewEmailsTimer.Enabled)
            {
                
                writeNewEmailsTimer = new System.Timers.Timer();

                writeNewEmailsTimer.Interval = writeNewEmailsTimerInterval;
                
                writeNewEmailsTimer.Elapsed += new System.Timers.ElapsedEventHandler(writeNewEmailsTimer_Elapsed);
                writeNewEmailsTimer.Start();
            }


        }

        private void WriteAllNewEmailsToFile(List<EmailItemAkin> prevFileEmails, BinaryWriter bwStreamWriter)
        {

            EmailItemAkin emailFromQueue;
            SerializationResult sendOutSendResult;

            if (prevFileEmails != null && prevFileEmails.Count > 0)
            {
                foreach (EmailItemAkin email in prevFileEmails)
                {
                    sendOutSendResult = email.SerializeToStream(bwStreamWriter);

                    if (sendOutSendResult == null  || sendOutSendResult.Succeeded == false)
                    {
                        TraceException(new Exception("Could not serialize EmailItemAkin to new emails file."), "Trapped at Add-in WriteAllNewEmailsToFile", "Unknown Error");
                    }
                }
            }

            lock (lockObj)
            {
                while (newEmailsQueue.Count > 0)
                {
                    emailFromQueue = newEmailsQueue.Dequeue();

                    sendOutSendResult = emailFromQueue.SerializeToStream(bwStreamWriter);

                    if (sendOutSendResult == null || sendOutSendResult.Succeeded == false)
                    {
                        TraceException(new Exception("Could not serialize EmailItemAkin to new emails file."), "Trapped at Add-in WriteAllNewEmailsToFile", "Unknown Error");
                    }
                }
            }

          

            bwStreamWriter.Flush();
  
        }
        #endregion Content Files Methods
        #region Suspend and Resume Events
        private void SystemEvents_PowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
        {
            switch (e.Mode)
            {
                case PowerModes.Resume:
                    GlobalsAkin.SystemSleeping = false;
                    break;
                case PowerModes.Suspend:

                    GlobalsAkin.SystemSleeping = true;

                    break;
            }
        }

        private void ThisAddIn_SelectionChange()
        {
            UIThreadForm.Show();
            UIThreadForm.Activate();
            UIThreadForm.Hide();
        }
        #endregion Suspend and Resume Events
        #region Trace Methods
        public static void TraceException(Exception ex, string contextInfo, string friendlyMessage)
        {
            string traceEntry = DateTime.Now.ToString();

            traceEntry += "\tVersion:" + Globals.ThisAddIn.GetType().Assembly.GetName().Version.ToString(4);

            traceEntry += "\t";

            if (!string.IsNullOrEmpty(friendlyMessage))
            {
                traceEntry += friendlyMessage;
            }

            traceEntry += "\t";

            if (!string.IsNullOrEmpty(contextInfo))
            {
                traceEntry += contextInfo;
            }

            traceEntry += "\t";

            if (!string.IsNullOrEmpty(ex.Message))
            {
                traceEntry += ex.Message.Replace("\r\n", " ").Replace("\r", " ").Replace("\t", "   ");
            }

            traceEntry += "\t";

            if (ex.StackTrace != null)
            {
                traceEntry += ex.StackTrace.ToString().Replace("\r\n", " ").Replace("\r", " ").Replace("\t", "   ");
            }

            try
            {
                FileStream traceFileStream = new FileStream(GlobalsAkin.AkinDataDirectoryPath + "\\TraceDataOutlookAddin.log", FileMode.Append, FileAccess.Write);

                StreamWriter fsWriter = new StreamWriter(traceFileStream);

                fsWriter.WriteLine(traceEntry);

                fsWriter.Flush();
                traceFileStream.Flush();

                fsWriter.Close();
                traceFileStream.Close();
            }
            catch { }
        }

        public void TraceOperation(string operationText)
        {
            string traceEntry = DateTime.Now.ToString() + "\t" + operationText;

            try
            {
                FileStream traceFileStream = new FileStream(GlobalsAkin.AkinDataDirectoryPath + "\\TraceDataOutlookAddin.log", FileMode.Append, FileAccess.Write);

                StreamWriter fsWriter = new StreamWriter(traceFileStream);

                fsWriter.WriteLine(traceEntry);

                fsWriter.Flush();
                traceFileStream.Flush();

                fsWriter.Close();
                traceFileStream.Close();
            }
            catch { }
        }
        #endregion Trace Methods
        #region Outlook Application Events And Related Methods
        /// <summary>
        /// Queues each newly received email for the new emails file.
        /// </summary>
        /// <param name="EntryIDCollection"></param>
        private void Application_NewMailEx(string EntryIDCollection)
        {
            if (!GlobalsAkin.SystemSleeping)
            {

                Task newMailProcessTask = Task.Factory.StartNew(() =>
                {
                    try
                    {

                        string[] msgIds = EntryIDCollection.Split(',');

                        if (!runningBulkContentOutput)
                        {
                            foreach (string itemId in msgIds)
                            {
                                try
                                {
                                    Outlook.MailItem email = this.Application.Session.GetItemFromID((string)itemId, System.Reflection.Missing.Value) as Outlook.MailItem;

                                    if (email != null)
                                    {
                                        bool commExceptionWhileCreate = false;
                                        EmailItemAkin newAkinEmail = CreateAkinEmailItem(email, null, 0, false, out commExceptionWhileCreate);

                                        if (newAkinEmail != null)
                                        {
                                            lock (lockObj)
                                            {
                                                newEmailsQueue.Enqueue(newAkinEmail);
                                            }
                                        }


                                        if (File.Exists(contentFilePathOut))
                                        {
                                            Outlook.MAPIFolder itemFolder = email.Parent as Outlook.MAPIFolder;

                                            string itemFolderEntryId = null;

                                            if (itemFolder != null)
                                            {
                                                itemFolderEntryId = itemFolder.EntryID;
                                            }

                                            WriteContentRecordToFileSingle(contentFilePathOut, email.EntryID, newAkinEmail.CurrentValue, newAkinEmail.KeyWords, ParseContentForIndexing(email.Body, getTopNTerms), OutlookFullTextItemTypes.MailItem, itemFolderEntryId, -1, (DateTime)newAkinEmail.CreateDateTime, newAkinEmail.ContextPath, newAkinEmail.HasAttachements);
                                        }
                                        Marshal.ReleaseComObject(email);
                                    }
                                }
                                catch { }
                            }
                        }
                        GC.Collect();
                    }
                    catch (Exception ex)
                    {
                        TraceException(ex, "Trapped at Add-in Application_NewMailEx", "Unknown Error");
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
                if (!GlobalsAkin.SystemSleeping)
                {
                    #region Initially Try Cast the Sent Item
                    Outlook.MailItem sentEmail = sentItem as Outlook.MailItem;

                    #endregion
                    if (sentEmail != null && !runningBulkContentOutput)
                    {
                        sentEmail.Save();

                        bool commExceptionWhileCreate = false;
                        EmailItemAkin newAkinEmail = CreateAkinEmailItem((Outlook.MailItem)sentItem, null, 0, false, out commExceptionWhileCreate);

                        if (newAkinEmail != null)
                        {
                            akinClient.AddNewEmailForIndexing(newAkinEmail);


                            if (File.Exists(contentFilePathOut))
                            {
                                Outlook.MAPIFolder itemFolder = sentEmail.Parent as Outlook.MAPIFolder;

                                string itemFolderEntryId = null;

                                if (itemFolder != null)
                                {
                                    itemFolderEntryId = itemFolder.EntryID;
                                }

                                WriteContentRecordToFileSingle(contentFilePathOut, sentEmail.EntryID, newAkinEmail.CurrentValue, newAkinEmail.KeyWords, ParseContentForIndexing(sentEmail.Body, getTopNTerms), OutlookFullTextItemTypes.MailItem, itemFolderEntryId, -1, (DateTime)newAkinEmail.CreateDateTime, newAkinEmail.ContextPath, newAkinEmail.HasAttachements);
                            }
                        }

                    }
                    if (sentEmail != null)
                    {
                        Marshal.ReleaseComObject(sentEmail);
                    }
                }

            }
            catch (Exception ex)
            {

                TraceException(ex, "Trapped at Add-in SentItemsFolder_ItemAdd", "Unknown Error");
            }
        }

        private void Application_ItemSend(object sentItem, ref bool Cancel)
        {
        }
        #endregion
        #region Outlook Add In Events
        private void ThisAddIn_Quit()
        {
            InterruptItemScan();

            //It is possible that these notifications were already sent in the case that any one type of service has failed to init.
            if (outlookScanInProgress || runningBulkContentOutput)
            {
                OutlookIndexingResult result = new OutlookIndexingResult();

                result.FriendlyMessage = "Outlook has closed unexpectedly in the middle of a scan.";

                akinClient.NotifyOutlookSubScanComplete(SubScanTypes.All, result);
            }

            if (akinClient != null)
            {
                AkinClient.ApplicationExitHandler();
            }
            

        }

        private void ThisAddIn_Shutdown(object sender, System.EventArgs e)
        {
            InterruptItemScan();

            //It is possible that these notifications were already sent in the case that any one type of service has failed to init.
            if (outlookScanInProgress || runningBulkContentOutput)
            {
                OutlookIndexingResult result = new OutlookIndexingResult();

                result.FriendlyMessage = "Outlook has closed unexpectedly in the middle of a scan.";

                akinClient.NotifyOutlookSubScanComplete(SubScanTypes.All, result);
            }

            bool isMainRunning = ProcessStarter.IsProcessRunning("Akin");

            if (isMainRunning)
            {
                akinClient.UnRegisterClientServiceInstance();
            }


        }

        private void InterruptItemScan()
        {
            try
            {
                indexingCancelTokenSource.Cancel();

                indexingCancelTokenSource = new CancellationTokenSource();

                OutlookIndexingResult result = new OutlookIndexingResult();

                result.FriendlyMessage = "Outlook scan has been cancelled.";

                akinClient.NotifyOutlookSubScanComplete(SubScanTypes.All, result);
            }
            catch (Exception ex)
            {
                TraceException(ex, "Trapped at Add-in InterruptItemScan", "Unknown Error");
            }

        }
        #endregion

        #region Methods that Start a Separate Synchronous Thread
        /// <summary>
        /// Will return immediately after starting a thread to do the actual content file output.
        /// </summary>
        /// <returns></returns>
        public WCFOpResponse InitiateOutlookItemsContentFileOutput(int getTopNEmails, int getTopNTerms, bool getAllAccounts, bool runTrace)
        {
            FileStream fs = null;
            WCFOpResponse result = new WCFOpResponse();

            CancellationToken cancelToken = new CancellationToken();

            bool startScan = false;

            lock (lockObj)
            {
                if (!outlookScanInProgress && !GlobalsAkin.SystemSleeping)
                {
                    outlookScanInProgress = true;
                    startScan = true;
                }
            }

            if (startScan)
            {

                var cacheFileBuilderTask = Task.Factory.StartNew((param) =>
                {
                    cancelToken.ThrowIfCancellationRequested();

                    try
                    {

                        //Store the parameters of this content output.  They are used to decide at startup whether the cache file must be built again.
                        fs = new FileStream(GlobalsAkin.AkinDataDirectoryPath + "\\" + startupValsFileName, FileMode.Create);
                        BinaryWriter bw = new BinaryWriter(fs);

                        bw.Write(getTopNEmails);
                        bw.Write(getTopNTerms);
                        bw.Write(getAllAccounts);

                        bw.Flush();
                        fs.Flush();

                        fs.Close();
                    }
                    catch { }

                    ScanContentOfItemsToFile(cancelToken, getTopNEmails, getTopNTerms, getAllAccounts, runTrace);

                }, cancelToken, TaskCreationOptions.LongRunning);

                result.Successful = true;

                return result;
            }

            result.Message = scanInProgressMessage;
            result.ServiceResponse = WCFServicesResponses.OperationFailed;
            result.ServiceBusyJob = WCFServiceJobs.Contents;

            return result;



        }

        private WCFOpResponse InitiateContactsScanIndexing(bool runTrace)
        {

            WCFOpResponse result = new WCFOpResponse();

            CancellationToken cancelToken = indexingCancelTokenSource.Token;

            if (!outlookScanInProgress && !GlobalsAkin.SystemSleeping)
            {
                var cacheFileBuilderTask = Task.Factory.StartNew((param) =>
                {
                    try
                    {
                        cancelToken.ThrowIfCancellationRequested();

                        ScanAndIndexContacts(cancelToken);

                    }
                    catch (Exception ex)
                    {
                        TraceException(ex, "Trapped at Add-in InitiateContactsScanIndexing", "Unknown Error");
                    }

                }, cancelToken, TaskCreationOptions.LongRunning);

                result.Successful = true;

                return result;
            }

            result.Message = scanInProgressMessage;
            result.ServiceResponse = WCFServicesResponses.OperationFailed;
            result.ServiceBusyJob = WCFServiceJobs.Indexing;

            return result;
        }

        private WCFOpResponse InitiateTasksScanIndexing(bool runTrace)
        {

            WCFOpResponse result = new WCFOpResponse();

            CancellationToken cancelToken = indexingCancelTokenSource.Token;

            if (!outlookScanInProgress && !GlobalsAkin.SystemSleeping)
            {
                var cacheFileBuilderTask = Task.Factory.StartNew((param) =>
                {
                    try
                    {
                        cancelToken.ThrowIfCancellationRequested();

                        ScanAndIndexTasks(cancelToken);

                    }
                    catch (Exception ex)
                    {
                        TraceException(ex, "Trapped at Add-in InitiateTasksScanIndexing", "Unknown Error");
                    }

                }, cancelToken, TaskCreationOptions.LongRunning);

                result.Successful = true;

                return result;
            }

            result.Message = scanInProgressMessage;
            result.ServiceResponse = WCFServicesResponses.OperationFailed;
            result.ServiceBusyJob = WCFServiceJobs.Indexing;

            return result;
        }

        private WCFOpResponse InitiateNotesScanIndexing(bool runTrace)
        {

            WCFOpResponse result = new WCFOpResponse();

            CancellationToken cancelToken = indexingCancelTokenSource.Token;

            if (!outlookScanInProgress && !GlobalsAkin.SystemSleeping)
            {
                var cacheFileBuilderTask = Task.Factory.StartNew((param) =>
                {
                    try
                    {
                        cancelToken.ThrowIfCancellationRequested();

                        ScanAndIndexNotes(cancelToken);

                    }
                    catch (Exception ex)
                    {
                        TraceException(ex, "Trapped at Add-in InitiateNotesScanIndexing", "Unknown Error");
                    }

                }, cancelToken, TaskCreationOptions.LongRunning);

                result.Successful = true;

                return result;
            }

            result.Message = scanInProgressMessage;
            result.ServiceResponse = WCFServicesResponses.OperationFailed;
            result.ServiceBusyJob = WCFServiceJobs.Indexing;

            return result;
        }

        private WCFOpResponse InitiateCalendarScanIndexing(bool runTrace)
        {

            WCFOpResponse result = new WCFOpResponse();

            CancellationToken cancelToken = indexingCancelTokenSource.Token;

            if (!outlookScanInProgress && !GlobalsAkin.SystemSleeping)
            {
                var cacheFileBuilderTask = Task.Factory.StartNew((param) =>
                {
                    try
                    {
                        cancelToken.ThrowIfCancellationRequested();

                        ScanAndIndexCalendarItems(cancelToken, runTrace);

                    }
                    catch (Exception ex)
                    {
                        TraceException(ex, "Trapped at Add-in InitiateCalendarScanIndexing", "Unknown Error");
                    }

                }, cancelToken, TaskCreationOptions.LongRunning);

                result.Successful = true;

                return result;
            }

            result.Message = scanInProgressMessage;
            result.ServiceResponse = WCFServicesResponses.OperationFailed;
            result.ServiceBusyJob = WCFServiceJobs.Indexing;

            return result;
        }

        private WCFOpResponse InitiateEmailScanIndexing(string LastFolderEntryId, string LastEmailEntryId, int IndexOfLastEmail)
        {

            WCFOpResponse result = new WCFOpResponse();

            CancellationToken cancelToken = indexingCancelTokenSource.Token;

            if (!outlookScanInProgress && !GlobalsAkin.SystemSleeping)
            {
                var cacheFileBuilderTask = Task.Factory.StartNew((param) =>
                {
                    try
                    {
                        cancelToken.ThrowIfCancellationRequested();

                        ScanAndIndexEmails(LastFolderEntryId, LastEmailEntryId, IndexOfLastEmail, cancelToken);

                    }
                    catch (Exception ex)
                    {
                        TraceException(ex, "Trapped at Add-in InitiateEmailScanIndexing", "Unknown Error");
                    }

                }, cancelToken, TaskCreationOptions.LongRunning);

                result.Successful = true;

                return result;
            }

            result.Message = scanInProgressMessage;
            result.ServiceResponse = WCFServicesResponses.OperationFailed;
            result.ServiceBusyJob = WCFServiceJobs.Indexing;

            return result;
        }
        #endregion
        #region Scan and Index Methods Synchronous Code

        /// <summary>
        /// Should only be called from the separate thread task.  Both Outlook and the client desktop apps depend
        /// on this method NOT being interupted until it reports back with an "Done" or with an interrupted result.
        /// </summary>
        private void ScanContentOfItemsToFile(CancellationToken cancelToken, int getTopNEmails, int setGetTopNTerms, bool getAllAccounts, bool runTrace)
        {
            OutlookIndexingResult rslt = new OutlookIndexingResult();

            sendersList = new List<Tuple<string, string>>(1000);

            while (!UIThreadForm.IsHandleCreated)
            {
                Thread.Sleep(TimeSpan.FromSeconds(1));
            }

            bool successfullyWritten = false;

            outlookScanInProgress = true;

            scanInProgressMessage = "Outlook is currently building a cache file.";

            runningBulkContentOutput = true;

            FileStream fs = null;

            try
            {

                cancelToken.ThrowIfCancellationRequested();

                currUsers = string.Empty;
                currAddresses = string.Empty;

                string defStoreId = null;

                getTopNTerms = setGetTopNTerms;

                int batchSize = 1000;
                List<BatchContentItem> batchContentItems = new List<BatchContentItem>(batchSize);
                int batchCount = 0;

                int evalNotify = 200;
                int evalCount = 0;

                int passedEvalCount = 0;

                if (runTrace)
                {
                    TraceOperation("Starting write items to file from Outlook...");
                }

                UIThreadForm.Invoke(new MethodInvoker(delegate
                {
                    Outlook.Explorer x = Globals.ThisAddIn.Application.ActiveExplorer();

                    if (x != null)
                    {
                        if (x.Session != null)
                        {
                            if (x.Session.Accounts != null)
                            {
                                Outlook.Accounts acts = x.Session.Accounts;

                                foreach (Outlook.Account act in acts)
                                {
                                    if (act != null)
                                    {
                                        try
                                        {
                                            if (defStoreId == null)
                                            {
                                                defStoreId = act.DeliveryStore.StoreID;
                                            }

                                            currUsers += (act.CurrentUser.Name + ",");

                                            currAddresses += (act.CurrentUser.Address + ",");

                                        }
                                        catch (Exception ex)
                                        {
                                            ThisAddIn.TraceException(ex, MethodBase.GetCurrentMethod().Name, null);
                                        }
                                    }
                                    try
                                    {
                                        Marshal.ReleaseComObject(act.DeliveryStore);
                                        Marshal.ReleaseComObject(act);
                                    }
                                    catch { }


                                }

                            }
                        }
                    }

                    Marshal.ReleaseComObject(x);


                }));

                string nonEmailFolders = "CALENDAR; NOTES; TASKS;";

                fs = new FileStream(contentFilePathOutTemp, FileMode.Create, FileAccess.Write);

                MemoryStream ms = new MemoryStream();
                BinaryWriter msw = new BinaryWriter(ms);

                string foldersToIgnore = "CONTACTS; PUBLIC FOLDERS; RSS FEEDS; OUTBOX; DRAFTS; JUNK E-MAIL; SEARCH FOLDERS;JOURNAL; CONVERSATION ACTION SETTINGS; QUICK STEP SETTINGS; SUGGESTED CONTACTS; NEWS FEED;";

                bool returnEarly = false;
                
                UIThreadForm.Invoke(new MethodInvoker(delegate
                {
                    Outlook.Accounts acts = Globals.ThisAddIn.Application.ActiveExplorer().Session.Accounts;

                    if (acts == null || acts.Count < 1)
                    {
                        rslt.FriendlyMessage = "The Outlook cache file build stopped prematurely because Outlook accounts could not be detected or read. Outlook may be busy. Please try again.";

                        this.TraceOperation(rslt.FriendlyMessage);

                        this.akinClient.NotifyOutlookSubScanComplete(SubScanTypes.Email, rslt);

                        this.outlookScanInProgress = false;

                        returnEarly = true;
                    }

                    Marshal.ReleaseComObject(acts);

                }));

                if (returnEarly)
                {
                    return;
                }

                Stack<string> foldersStack = new Stack<string>(100);

                Outlook.MAPIFolder folder = null;

                HashSet<string> rootFolderIds = new HashSet<string>();

                if (runTrace)
                {
                    TraceOperation("getAllAccounts is" + getAllAccounts);
                }

                if (getAllAccounts)
                {
                    if (runTrace)
                    {
                        TraceOperation("Reading each store...");
                    }

                    try
                    {
                        int storeCount = 0;

                        UIThreadForm.Invoke(new MethodInvoker(delegate
                        {
                            Outlook.Stores stores = Globals.ThisAddIn.Application.ActiveExplorer().Session.Stores;

                            storeCount = stores.Count;

                            Marshal.ReleaseComObject(stores);

                        }));

                        if (runTrace)
                        {
                            TraceOperation("Got store count:" + storeCount);
                        }

                        Outlook.Store str = null;


                        MethodInvoker delRootFolders = null;

                        for (int i = 1; i <= storeCount; ++i)
                        {
                            try
                            {
                                if (runTrace)
                                {
                                    TraceOperation("Trying to get store index:" + i);
                                }

                                string strDisplayName = string.Empty;

                                int strFolderCount = 0;

                                bool strIsNull = false;

                                UIThreadForm.Invoke(new MethodInvoker(delegate
                                {
                                    str = null;
                                    try
                                    {
                                        str = Globals.ThisAddIn.Application.ActiveExplorer().Session.Stores[i];
                                    }
                                    catch { }

                                    if (str != null)
                                    {
                                        strDisplayName = str.DisplayName;
                                        strFolderCount = str.Session.Folders.Count;
                                    }
                                    else
                                    {
                                        strIsNull = true;
                                    }

                                    if (str != null)
                                    {
                                        try
                                        {
                                            Marshal.ReleaseComObject(str);
                                        }
                                        catch { }
                                    }



                                }));


                                if (runTrace)
                                {
                                    if (!strIsNull)
                                    {
                                        TraceOperation("Getting store: " + strDisplayName);
                                    }
                                    else
                                    {
                                        TraceOperation("Store is null");
                                    }
                                }

                                
                                if (!strIsNull)
                                {
                                    if (strDisplayName != null && strDisplayName.ToUpperInvariant().Contains("PUBLIC FOLDERS"))
                                    {
                                        //Don't push public folders onto the stack.
                                    }
                                    else
                                    {
                                        //Get the root folders for the store.
                                        if (delRootFolders == null)
                                        {
                                            delRootFolders = delegate
                                            {
                                                Outlook.Folders folders = Globals.ThisAddIn.Application.ActiveExplorer().Session.Stores[i].Session.Folders;

                                                foreach (Outlook.MAPIFolder folde in folders)
                                                {

                                                    if (runTrace)
                                                    {
                                                        if (folde != null)
                                                        {
                                                            TraceOperation("Getting root folder of store: " + folde.Name);
                                                        }
                                                        else
                                                        {
                                                            TraceOperation("Root folder of store is null");
                                                        }
                                                    }


                                                    try
                                                    {
                                                        if (!rootFolderIds.Contains(folde.EntryID))
                                                        {
                                                            if (folde.Name == null || !folde.Name.ToUpperInvariant().Contains("PUBLIC FOLDERS"))
                                                            {
                                                                if (runTrace)
                                                                {
                                                                    TraceOperation("Root folder pushed onto stack: " + folde.Name);
                                                                }

                                                                foldersStack.Push(folde.EntryID);

                                                                rootFolderIds.Add(folde.EntryID);
                                                            }
                                                    
                                                        }
                                                    }
                                                    catch (System.Runtime.InteropServices.COMException )
                                                    {
                                                        if (runTrace)
                                                        {
                                                            TraceOperation("Failed to push root folder onto stack: " + folde.Name);
                                                        }
                                                    }


                                                    Marshal.ReleaseComObject(Globals.ThisAddIn.Application.ActiveExplorer().Session.Stores[i]);


                                                }
                                            };
                                        }

                                        UIThreadForm.Invoke(delRootFolders);

                                    }

                                }



                            }
                            catch (System.Runtime.InteropServices.COMException ex)
                            {
                                if (runTrace)
                                {
                                    TraceOperation("Failed to get store index:" + i + "\r\n" + ex.Message + "\r\n" + ex.StackTrace.ToString());
                                }
                            }
                       
                        }


                    }
                    catch (System.Runtime.InteropServices.COMException ex)
                    {
                        rslt.FriendlyMessage = "The Outlook cache file build stopped prematurely because the data stores could not be accessed. Outlook may be busy. Please try again.";

                        if (runTrace)
                        {
                            TraceOperation(rslt.FriendlyMessage + "\r" + ex.Message + "\r" + ex.StackTrace.ToString());
                        }

                        akinClient.NotifyOutlookSubScanComplete(SubScanTypes.Email, rslt);

                        outlookScanInProgress = false;

                        return;

                    }

               

                }
                else
                {
                    try
                    {

                        string storeName = Globals.ThisAddIn.Application.ActiveExplorer().Session.DefaultStore.DisplayName;

                        Outlook.MAPIFolder rootFolder = Globals.ThisAddIn.Application.ActiveExplorer().Session.DefaultStore.GetRootFolder();

                        foldersStack.Push(rootFolder.EntryID);

                        rootFolderIds.Add(rootFolder.EntryID);

                        Marshal.ReleaseComObject(rootFolder);
                        Marshal.ReleaseComObject(Globals.ThisAddIn.Application.ActiveExplorer().Session.DefaultStore);
                    }
                    catch (System.Runtime.InteropServices.COMException )
                    {
                        rslt.FriendlyMessage = "The Outlook cache file build stopped prematurely because the data stores could not be accessed. Outlook may be busy. Please try again.";

                        akinClient.NotifyOutlookSubScanComplete(SubScanTypes.Email, rslt);

                        outlookScanInProgress = false;

                        return;

                    }
                }

       

                int outputItemCount = 0;

                int emailItemCount = 0;


                //Make some space for the number of items that will ultimately be first iten in the file.
                //The 0 at the end is just a temporary placeholder (an integer)

                //Also, a bool which indicates whether or not the contents file contains the complete contents (true) or is in the process of being written (false)
                //If the last process did not complete, it should be deleted and re-written.
                msw.Write(0);
                msw.Write(successfullyWritten);

                successfullyWritten = true;

                try
                {
                    int folderItemCount = 0;

                    scanProgressMessage = "Creating Outlook Cache File...";

                    if (runTrace)
                    {
                        TraceOperation("Starting read folder items...");
                    }

                    string folderId = null;

                    string folderName = null;

                    int itmProcessedCount = 0;

                    int gcCollectThresh = 10000;

                    while (foldersStack.Count > 0 && !cancelToken.IsCancellationRequested)
                    {
                        if (folder != null)
                        {
                            Marshal.ReleaseComObject(folder);
                        }

                        try
                        {

                            folderId = foldersStack.Pop();

                            folderItemCount = 0;
                            folderName = string.Empty;

                            this.UIThreadForm.Invoke(new MethodInvoker(delegate
                            {
                                folder = Globals.ThisAddIn.Application.ActiveExplorer().Session.GetFolderFromID(folderId, System.Reflection.Missing.Value);

                                if (folder != null)
                                {
                                    folderItemCount = folder.Items.Count;
                                    folderName = folder.Name;

                                    if (runTrace)
                                    {
                                        TraceOperation("Writing items for folder: " + folder.Name);
                                    }

                                    foreach (Outlook.MAPIFolder folde in folder.Folders)
                                    {
                                        if (cancelToken.IsCancellationRequested)
                                        {
                                            successfullyWritten = false;

                                            break;
                                        }

                                        string folderTitle = folde.Name.ToUpperInvariant();

                                        if (!foldersToIgnore.Contains(folderTitle + ";") && !folderTitle.Contains("PUBLIC FOLDERS"))
                                        {

                                            foldersStack.Push(folde.EntryID);

                                        }
                                        Marshal.ReleaseComObject(folde);
                                    }

                                    Marshal.ReleaseComObject(folder);
                                }
                                else
                                {

                                    if (runTrace)
                                    {
                                        TraceOperation("Folder not found from EntryId: " + folderId);
                                    }
                                }


                            }));
 
                            MethodInvoker invoker;

                            int pos = 1;

                            int uiBatchSize = 10;

                            while (pos <= folderItemCount && !cancelToken.IsCancellationRequested)
                            {
                                
                                Thread.Sleep(TimeSpan.FromSeconds(0.1));

                                invoker = delegate
                                {
                                    int start = pos;

                                    folder = ((Microsoft.Office.Interop.Outlook._NameSpace)Globals.ThisAddIn.Application.ActiveExplorer().Session).GetFolderFromID(folderId, System.Reflection.Missing.Value);

                                    for (int m = start; m < start + uiBatchSize && (m <= folderItemCount) && !cancelToken.IsCancellationRequested; m++)
                                    {
                                        if (cancelToken.IsCancellationRequested)
                                        {
                                            successfullyWritten = false;

                                            break;
                                        }

                                        if (batchCount >= batchSize)
                                        {
                                            int prevItemCount = batchContentItems.Count;

                                            WriteContentBatchToMemoryStream(msw, ms, fs, batchContentItems);

                                            batchCount = 0;

                                            outputItemCount += prevItemCount;

                                        }

                                        if (getTopNEmails > 0 && emailItemCount >= getTopNEmails)
                                        {
                                            if (!nonEmailFolders.Contains(folderName.ToUpperInvariant()))
                                            {
                                                if (batchContentItems.Count > 0)
                                                {
                                                    int prevItemCount = batchContentItems.Count;
                                                    WriteContentBatchToMemoryStream(msw, ms, fs, batchContentItems);
                                                    batchCount = 0;
                                                    outputItemCount += prevItemCount;
                                                }
                                                pos = folderItemCount + 1;
                                                break;
                                            }

                                        }

                                        object folderItem = folder.Items[m];

                                        bool itemPassed = this.AddContentItem(folderItem, m, false, contentFilePathOutTemp, batchContentItems, folder, null);

                                        if (itemPassed)
                                        {
                                            passedEvalCount++;
                                            batchCount++;

                                            if (folderItem is Outlook.MailItem)
                                            {
                                                emailItemCount++;
                                            }
                                        }

                                        //Done with the COM object that we just connected to for this loop.
                                        Marshal.ReleaseComObject(folderItem);

                                        if (evalCount >= evalNotify)
                                        {
                                            scanProgressMessage = "Creating Outlook Cache File - Folder: " + folder.Name;
                                            evalCount = 0;
                                        }

                                        itmProcessedCount++;

                                        evalCount++;

                                        pos++;

                                        if (itmProcessedCount >= gcCollectThresh)
                                        {
                                            GC.Collect();

                                            itmProcessedCount = 0;
                                        }

                                    }

                                    
                                    //Done with the COM object that we just connected to for this loop interation (the Outlook folder)
                                    Marshal.ReleaseComObject(folder);

        
                                };


                                this.UIThreadForm.Invoke(invoker);
                            }


                            if (runTrace)
                            {
                                TraceOperation("Finished writing items for folder: " + folderName + " Total successfully written:" + passedEvalCount );
                            }
                           

                        }
                        catch (Exception ex)
                        {
                            TraceException(ex, "ScanContentOfItemsToFile Method", null);
                        }

                    }

                    if (batchContentItems.Count > 0)
                    {
                        int prevBatchCount = batchContentItems.Count;

                        WriteContentBatchToMemoryStream(msw, ms, fs, batchContentItems);

                        outputItemCount += prevBatchCount;

                    }

                }
                catch (Exception ex)
                {
                    TraceException(ex, "ScanContentOfItemsToFile Method", null);
                }
                

                if (cancelToken.IsCancellationRequested)
                {

                    try
                    {
                        if (msw != null)
                        {
                            msw.Close();
                        }

                        if (ms != null)
                        {
                            ms.Close();
                        }

                        if (fs != null)
                        {
                            fs.Close();
                        }
                    }
                    catch { }
                    finally
                    {

                        akinClient.NotifyNewEmailCacheFileReady();

                        //Tell the service host that are done with the build.
                        runningBulkContentOutput = false;
                        outlookScanInProgress = false;

                        GC.Collect();
                    }
 
                    return;                    
                }

                msw.Flush();

                WriteMemoryStreamBytesToFileStream(ms, fs, true);

                fs.Flush();

                fs.Position = 0;

                msw.Write(outputItemCount);

                //Reset this to true and write it back out so we know that we now have a complete cache file.

                msw.Write(true);

                msw.Flush();

                WriteMemoryStreamBytesToFileStream(ms, fs, false);

                fs.Flush();

                fs.Close();

                if (File.Exists(contentFilePathOutReady))
                {
                    try
                    {
                        File.Delete(contentFilePathOutReady);
                    }
                    catch { }
                }

                try
                {
                    File.Move(contentFilePathOutTemp, contentFilePathOutReady);
                }
                catch { }

                WriteSendersListToFile();

                akinClient.NotifyNewEmailCacheFileReady();

            }
            catch (Exception ex)
            {
                scanInProgressMessage = "Error creating cache file."+ ex.Message + " " + ex.StackTrace;

                TraceException(ex, "ScanContentOfItemsToFile Method", null);
            }
            finally
            {
                if (fs != null)
                {
                    try
                    {
                        fs.Close();
                    }
                    catch { }
                }

                //Tell the service host that are done with the build.
                outlookScanInProgress = false;
                runningBulkContentOutput = false;

                GC.Collect();
            }
        }

        private void WriteSendersListToFile()
        {
            if (sendersList != null && sendersList.Count > 0)
            {
                FileStream fs = null;
                BinaryWriter bw = null;

                try
                {
                    fs = new FileStream(sendersFilePathOutTemp, FileMode.Create);
                    bw = new BinaryWriter(fs);

                    foreach (Tuple<string, string> tup in sendersList)
                    {
                        bw.Write(tup.Item1);
                        bw.Write(tup.Item2);
                    }

                    bw.Flush();
                    fs.Flush();

                    bw.Close();
                    fs.Close();

                    if (File.Exists(sendersFilePathOutReady))
                    {
                        File.Delete(sendersFilePathOutReady);
                    }

                    File.Move(sendersFilePathOutTemp, sendersFilePathOutReady);
                }
                catch (Exception ex)
                {
                    TraceException(ex, "Called from ScanContentOfItemsToFile() method.", "");
                }
                finally
                {
                    if(bw != null) { bw.Close(); }
                    if(fs != null) { fs.Close(); }
                }

                
            }
        }


        /// <summary>
        /// Requires that the MemoryStream and the FileStream are created previously.
        /// </summary>
        /// <param name="ms"></param>
        /// <param name="fs"></param>
        private void WriteMemoryStreamBytesToFileStream(MemoryStream ms, FileStream fs, bool obfuscate)
        {
            if (ms.Length > 0)
            {
                byte[] msBytes = ms.ToArray();

                if (obfuscate)
                {
                    StringTransformation.ObfuscateDeObfuscateBytes(ref msBytes);
                }

                fs.Write(msBytes, 0, msBytes.Length);
                ms.SetLength(0);
            }
        }
        #endregion
        #region Methods to Write Content to File
        /// <summary>
        /// Return true only if the item was created and either written to the file or added to the batch.
        /// </summary>
        /// <returns></returns>
        private bool AddContentItem(object contentItem, int itemIndex, bool writeToFileImmediate, string writeToFilePath, List<BatchContentItem> contentBatch, Outlook.MAPIFolder folder, string writeFilePath)
        {
            bool returnAppFlag = false;

            string entryID = null;
            string searchIndexRemainder = null;

            try
            {

                if (contentItem is Outlook.MailItem)
                {
                    //Cast the contentItem as MailItem
                    Outlook.MailItem appItem = contentItem as Outlook.MailItem;

                    if (appItem != null)
                    {
                        entryID = appItem.EntryID;

                        string appText = null;

                        if (appItem.BodyFormat == Outlook.OlBodyFormat.olFormatHTML)
                        {
                            appText = Regex.Replace(appItem.HTMLBody, @"<(.|\n)*?>", " ");
                        }
                        else if (appItem.BodyFormat == Outlook.OlBodyFormat.olFormatRichText)
                        {
                            try
                            {
                                rtfBox.Text = string.Empty;

                                byte[] rtfBytes = appItem.RTFBody as byte[];

                                if (rtfBytes != null && rtfBytes.Length > 0)
                                {
                                    rtfBox.Rtf = Encoding.ASCII.GetString(rtfBytes);

                                    if(!string.IsNullOrEmpty(rtfBox.Text))
                                    {

                                        appText = rtfBox.Text;
                                    }

                                }

                            }
                            catch (Exception) { }

                        }
                        else
                        {

                            appText = appItem.Body;
                        }

                        searchIndexRemainder = ParseContentForIndexing(appText, getTopNTerms);

                        if (!string.IsNullOrEmpty(searchIndexRemainder))
                        {

                            bool commExceptionWhileCreate = false;
                            EmailItemAkin newAkinEmail = CreateAkinEmailItem(appItem, folder, itemIndex, false, out commExceptionWhileCreate);

                            if (newAkinEmail != null)
                            {
                                if (writeToFileImmediate)
                                {
                                    WriteContentRecordToFileSingle(writeToFilePath, entryID, newAkinEmail.CurrentValue, newAkinEmail.KeyWords, searchIndexRemainder, OutlookFullTextItemTypes.MailItem, folder.EntryID, itemIndex, (DateTime)newAkinEmail.CreateDateTime, newAkinEmail.ContextPath, newAkinEmail.HasAttachements);

                                    returnAppFlag = true;
                                }
                                else
                                {
                                    BatchContentItem newBatchItem = new BatchContentItem(OutlookFullTextItemTypes.MailItem, folder.EntryID, itemIndex, entryID, newAkinEmail.CurrentValue, newAkinEmail.KeyWords, searchIndexRemainder, (DateTime)newAkinEmail.CreateDateTime, newAkinEmail.ContextPath, newAkinEmail.HasAttachements);

                                    contentBatch.Add(newBatchItem);

                                    returnAppFlag = true;
                                }
                            }

                        }

                    }

                }
                else if ( folder.Items[itemIndex] is Outlook.NoteItem )
                {
 
                    Outlook.NoteItem appItem = folder.Items[itemIndex] as Outlook.NoteItem;

                    if (appItem != null)
                    {
                        entryID = appItem.EntryID;

                        searchIndexRemainder = ParseContentForIndexing(appItem.Body, getTopNTerms);

                        if (!string.IsNullOrEmpty(searchIndexRemainder))
                        {

                            NoteItem newNoteItem = CreateAkinNoteItem(appItem);

                            if (newNoteItem != null)
                            {
                                if (writeToFileImmediate)
                                {
                                    WriteContentRecordToFileSingle(writeToFilePath, entryID, newNoteItem.CurrentValue, newNoteItem.KeyWords, searchIndexRemainder,  OutlookFullTextItemTypes.MailItem, folder.EntryID, itemIndex, (DateTime)newNoteItem.CreateDateTime, newNoteItem.ContextPath, false);

                                    returnAppFlag = true;
                                }
                                else
                                {
                                    BatchContentItem newBatchItem = new BatchContentItem(OutlookFullTextItemTypes.NoteItem, folder.EntryID, itemIndex, entryID, newNoteItem.CurrentValue, newNoteItem.KeyWords, searchIndexRemainder, (DateTime)newNoteItem.CreateDateTime, newNoteItem.ContextPath, false);

                                    contentBatch.Add(newBatchItem);

                                    returnAppFlag = true;
                                }
                            }

                        }
                    }



                }
                else if(folder.Items[itemIndex] is Outlook.TaskItem )
                {

                    Outlook.TaskItem appItem = folder.Items[itemIndex] as Outlook.TaskItem;

                    if (appItem != null)
                    {
                        entryID = appItem.EntryID;

                        searchIndexRemainder = ParseContentForIndexing(appItem.Body, getTopNTerms);

                        if (!string.IsNullOrEmpty(searchIndexRemainder))
                        {

                            TaskItem newTaskItem = CreateAkinTaskItem(appItem);

                            if (newTaskItem != null)
                            {
                                if (writeToFileImmediate)
                                {
                                    WriteContentRecordToFileSingle(writeToFilePath, entryID, newTaskItem.CurrentValue, newTaskItem.KeyWords, searchIndexRemainder, OutlookFullTextItemTypes.MailItem, folder.EntryID, itemIndex, (DateTime)newTaskItem.CreateDateTime, newTaskItem.ContextPath, newTaskItem.HasAttachements);

                                    returnAppFlag = true;
                                }
                                else
                                {
                                    BatchContentItem newBatchItem = new BatchContentItem(OutlookFullTextItemTypes.TaskItem, folder.EntryID, itemIndex, entryID, newTaskItem.CurrentValue, newTaskItem.KeyWords, searchIndexRemainder, (DateTime)newTaskItem.CreateDateTime, newTaskItem.ContextPath, newTaskItem.HasAttachements);

                                    contentBatch.Add(newBatchItem);

                                    returnAppFlag = true;
                                }
                            }

                        }

                    }

                }
                else if (folder.Items[itemIndex] is Outlook.AppointmentItem)
                {

                    Outlook.AppointmentItem appItem = folder.Items[itemIndex] as Outlook.AppointmentItem;

                    if (appItem != null)
                    {
                        entryID = appItem.EntryID;

                        searchIndexRemainder = ParseContentForIndexing(appItem.Body, getTopNTerms);

                        if (!string.IsNullOrEmpty(searchIndexRemainder))
                        {

                            EventItem newCalendarItem = CreateAkinEventItem(appItem);

                            if (newCalendarItem != null)
                            {
                                if (writeToFileImmediate)
                                {
                                    WriteContentRecordToFileSingle(writeToFilePath, entryID, newCalendarItem.CurrentValue, newCalendarItem.KeyWords, searchIndexRemainder, OutlookFullTextItemTypes.MailItem, folder.EntryID, itemIndex, (DateTime)newCalendarItem.CreateDateTime, newCalendarItem.ContextPath, newCalendarItem.HasAttachements);

                                    returnAppFlag = true;
                                }
                                else
                                {
                                    BatchContentItem newBatchItem = new BatchContentItem(OutlookFullTextItemTypes.Appointment, folder.EntryID, itemIndex, entryID, newCalendarItem.CurrentValue, newCalendarItem.KeyWords, searchIndexRemainder, (DateTime)newCalendarItem.CreateDateTime, newCalendarItem.ContextPath, newCalendarItem.HasAttachements);

                                    contentBatch.Add(newBatchItem);

                                    returnAppFlag = true;
                                }
                            }

                        }

                    }

                }
                else if (folder.Items[itemIndex] is Outlook.MeetingItem)
                {

                    Outlook.MeetingItem appItem = folder.Items[itemIndex] as Outlook.MeetingItem;

                    if (appItem != null)
                    {
                        entryID = appItem.EntryID;

                        searchIndexRemainder = ParseContentForIndexing(appItem.Body, getTopNTerms);

                        if (!string.IsNullOrEmpty(searchIndexRemainder))
                        {

                            EventItem newCalendarItem = CreateAkinEventItem(appItem);

                            if (newCalendarItem != null)
                            {
                                if (writeToFileImmediate)
                                {
                                    WriteContentRecordToFileSingle(writeToFilePath, entryID, newCalendarItem.CurrentValue, newCalendarItem.KeyWords, searchIndexRemainder, OutlookFullTextItemTypes.MailItem, folder.EntryID, itemIndex, (DateTime)newCalendarItem.CreateDateTime, newCalendarItem.ContextPath, newCalendarItem.HasAttachements);

                                    returnAppFlag = true;
                                }
                                else
                                {
                                    BatchContentItem newBatchItem = new BatchContentItem(OutlookFullTextItemTypes.Meeting, folder.EntryID, itemIndex, entryID, newCalendarItem.CurrentValue, newCalendarItem.KeyWords, searchIndexRemainder, (DateTime)newCalendarItem.CreateDateTime, newCalendarItem.ContextPath, newCalendarItem.HasAttachements);

                                    contentBatch.Add(newBatchItem);

                                    returnAppFlag = true;
                                }
                            }

                        }

                    }
                }

            }
            catch (System.Exception) { returnAppFlag = false; }


            return returnAppFlag;
        }

        private void WriteContentRecordToFileSingle(string filePath, string entryID, string itemSubject, string keyWords, string textToWrite, OutlookFullTextItemTypes itemType, string folderEntryId, int entryIndex, DateTime creationDateTime, string contextPath, bool hasAttachments)
        {
            if (textToWrite != null)
            {
                FileStream fs = new FileStream(filePath, FileMode.Append, FileAccess.Write, FileShare.Read);

                MemoryStream ms = new MemoryStream();
                BinaryWriter msw = new BinaryWriter(ms);
                WriteContentRecordToFileStream(msw, ms, fs, entryID, itemSubject, keyWords, textToWrite, itemType, folderEntryId, entryIndex, creationDateTime, contextPath,hasAttachments);

                msw.Flush();

                //And write them to the file
                WriteMemoryStreamBytesToFileStream(ms, fs, true);

                fs.Flush();

                fs.Close();
            }

            return;
        }

        private void WriteContentRecordsToFileSmallBatch(string filePath, List<BatchContentItem> contentItemsBatch )
        {
            FileStream fs = new FileStream(filePath, FileMode.Append, FileAccess.Write, FileShare.Read);

            MemoryStream ms = new MemoryStream();
            BinaryWriter msw = new BinaryWriter(ms);

            foreach (BatchContentItem item in contentItemsBatch)
            {
                //Write the new entry
                WriteContentRecordToFileStream(msw, ms, fs, item.EntryId, item.ItemSubject, item.KeyWords, item.ItemText, item.ItemType, item.FolderEntryId, item.EntryIndex, item.CreationDateTime, item.ContextPath, item.HasAttachments);

            }

            msw.Flush();

            //And write them to the file
            WriteMemoryStreamBytesToFileStream(ms, fs, true);

            fs.Flush();
            fs.Close();
        }

        private void WriteContentBatchToMemoryStream( BinaryWriter msw, MemoryStream ms, FileStream fs, List<BatchContentItem> contentBatch  )
        {

            if (contentBatch.Count > 0)
            {
                foreach (BatchContentItem item in contentBatch)
                {
                    WriteContentRecordToFileStream(msw, ms, fs, item.EntryId, item.ItemSubject, item.KeyWords, item.ItemText, item.ItemType, item.FolderEntryId, item.EntryIndex, item.CreationDateTime, item.ContextPath, item.HasAttachments);

                }
            }

            msw.Flush();

            //And write them to the file
            WriteMemoryStreamBytesToFileStream(ms, fs, true);

            fs.Flush();

            contentBatch.Clear();

        }

        private void WriteContentRecordToFileStream(BinaryWriter msw, MemoryStream ms, FileStream fs, string entryID, string itemSubject, string keyWords, string textToWrite, OutlookFullTextItemTypes itemType, string folderEntryId, int entryIndex, DateTime creationDateTime, string contextPath, bool hasAttachments)
        {

            msw.Write("[-||RECSTART||-]");

            //creation datetime as a string
            msw.Write(creationDateTime.ToString());

            //item type as an int
            msw.Write((int)itemType);

            //folder entry id as a string.
            msw.Write(folderEntryId);

            //entry index as an int
            msw.Write(entryIndex);

            //entry id as a string
            msw.Write(entryID);

            //Begin write item subject
            if (!string.IsNullOrEmpty(itemSubject))
            {

                try
                {
                    msw.Write(itemSubject);
                }
                catch
                {
                    msw.Write(string.Empty);
                }
                
            }
            else
            {
                msw.Write(string.Empty);
            }
            //End write Item subject



            //Begin write context path
            if (!string.IsNullOrEmpty(contextPath))
            {

                try
                {
                    msw.Write(contextPath);
                }
                catch
                {
                    msw.Write(string.Empty);
                }

            }
            else
            {
                msw.Write(string.Empty);
            }
            //end write context path



            //Begin write keywords
            if (!string.IsNullOrEmpty(keyWords))
            {

                try
                {
                    msw.Write(keyWords);
                }
                catch
                {
                    msw.Write(string.Empty);
                }
                
            }
            else
            {
                msw.Write(string.Empty);
            }
            //End write keywords



            //content text as a string.  Inside the delim start and end tags.
            msw.Write(textToWrite);

            msw.Write(hasAttachments);

            msw.Write("[-||RECEND||-]");


           

            //Write it out if the memory stream is greater than 1000 bytes in length.
            if (ms.Length >= 1000)
            {
                msw.Flush();

                //And write them to the file
                WriteMemoryStreamBytesToFileStream(ms, fs, true);
            }
        }
        #endregion

        #region Perform Work Related to Scanning and Indexing Items
        /// <summary>
        /// Returns null when there is no content or no text before a "FROM:" line.
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        private string ParseContentForIndexing(string content, int getTopNTerms)
        {
            char[] delimWords = new char[] { ' ', '\r', '\n', ',', '-', '_', ']', '[', ')', '(', '=', '&', '%', '$', '#', '@', '!', '?', '.', ';', '"', '{', '}', '*', '~' };

            StringBuilder newCleanString = new StringBuilder(500);
            int newCharCount = 0;

            if (!string.IsNullOrEmpty(content))
            {

                StringBuilder sb = new StringBuilder(20);
                string strConvAtPos = null;

                content = content.ToUpperInvariant();

                for (int i = 0; i < content.Length; i++)
                {

                    strConvAtPos = content.Substring(i, 1);

                    if (delimWords.Contains(strConvAtPos[0]) || i + 1 >= content.Length)
                    {
                        if (!delimWords.Contains(strConvAtPos[0]))
                        {
                            sb.Append(strConvAtPos);
                        }

                        string poss = sb.ToString().Trim();

                        if (!string.IsNullOrEmpty(poss))
                        {
                            if (poss == "FROM:")
                            {
                                string fromStr = newCleanString.ToString().Trim();

                                if (string.IsNullOrEmpty(fromStr))
                                {
                                    return null;
                                }

                                return fromStr;
                            }



                            newCleanString.Append(sb.ToString());

                            newCharCount++;

                            if (getTopNTerms > 0 && newCharCount >= getTopNTerms)
                            {
                                break;
                            }

                        }

                        sb.Clear();


                        if (strConvAtPos == "\r")
                        {
                            newCleanString.Append("\r");

                            if ((i + 1) < content.Length)
                            {
                                if (content.Substring(i + 1, 1) == "\n")
                                {
                                    newCleanString.Append("\n");
                                }
                            }

                        }
                        else if (strConvAtPos == "\n")
                        {
                            newCleanString.Append("\n");
                        }
                        else if (strConvAtPos == ".")
                        {
                            newCleanString.Append(".");
                        }
                        else
                        {
                            newCleanString.Append(" ");
                        }

                    }
                    else
                    {
                        sb.Append(strConvAtPos);
                    }


                }
            }
            else
            {
                return null;
            }

            return newCleanString.ToString().Trim();
        }

        private void ScanAndIndexContacts(CancellationToken cancelToken)
        {
            OutlookIndexingResult result = new OutlookIndexingResult();

            cancelToken.ThrowIfCancellationRequested();

            outlookScanInProgress = true;

            scanInProgressMessage = "Outlook is currently scanning contacts.";


            totalScanCount = 0;

            int batchSize = 1000;

            Outlook.Accounts acts = null;

            try
            {
                acts = Globals.ThisAddIn.Application.ActiveExplorer().Session.Accounts;
            }
            catch (System.Exception)
            {
                result.FriendlyMessage = "The Outlook Contacts scan stopped prematurely because the user accounts could not be detected or accessed. Outlook may be busy. Please try again.";

                akinClient.NotifyOutlookSubScanComplete(SubScanTypes.Contact, result);

                outlookScanInProgress = false;

                return;
            }

            if(acts == null || acts.Count < 1)
            {
                result.FriendlyMessage = "The Outlook Contacts scan stopped prematurely because the user accounts could not be detected or accessed. Outlook may be busy. Please try again.";

                akinClient.NotifyOutlookSubScanComplete(SubScanTypes.Contact, result);

                outlookScanInProgress = false;

                return;

            }

            Stack<Outlook.MAPIFolder> folders = new Stack<Outlook.MAPIFolder>(100);

            Outlook.MAPIFolder folder = null;
            Outlook.MAPIFolder tmpFolder = null;
            int contentCount = 0;

            foreach (Outlook.Account act in acts)
            {
                try
                {
                    tmpFolder = null;

                    try
                    {
                        tmpFolder = act.DeliveryStore.GetDefaultFolder((Outlook.OlDefaultFolders.olFolderContacts));
                    }
                    catch { }

                    if (tmpFolder != null && tmpFolder.Items != null)
                    {
                        contentCount = tmpFolder.Items.Count;

                        if (tmpFolder != null && contentCount > 0)
                        {
                            folders.Push(tmpFolder);
                        }
                    }
                }
                catch { }

            }

            if (folders.Count > 0)
            {

                bool keepGoing = true;

                int i = 0;
                int partCount = 0; 

                int folderProgressNotify = 200;

                List<InfoObjectRalvotro> batchContent = new List<InfoObjectRalvotro>(batchSize);

                bool nothingExtraSent = false;

                scanProgressMessage = "Contacts Scan: ";

                while (folders.Count > 0 && !cancelToken.IsCancellationRequested)
                {

                    i++;
                    totalScanCount++;

                    nothingExtraSent = false;

                    //Stop if indexing has been cancelled
                    if (!keepGoing)
                    {
                        break;
                    }

                    folder = folders.Pop();

                    foreach (Outlook.MAPIFolder folde in folder.Folders)
                    {
 
                        if (folde != null && !folde.Name.ToUpperInvariant().Contains("SYNC ISSUES"))
                        {
                            if (cancelToken.IsCancellationRequested)
                            {
                                break;
                            }

                            folders.Push(folde);
                        }
                    }

                    for (int c = 1; c <= folder.Items.Count && !cancelToken.IsCancellationRequested; c++)
                    {

                        Outlook.ContactItem contact = folder.Items[c] as Outlook.ContactItem;

                        if (contact != null)
                        {
                            InfoObjectRalvotro newContactItem = CreateAkinContactItem(contact);

                            if (newContactItem != null)
                            {
                                batchContent.Add(newContactItem);
                                partCount++;
                            }
                        }

                        Marshal.ReleaseComObject(folder.Items[c]);

                        if ((partCount >= batchSize) || ((c + 1 > folder.Items.Count) && !(folders.Count > 0)))
                        {
                            keepGoing = akinClient.AddNewContactsForIndexing(batchContent);

                            akinClient.NotifyOutlookScanProgress(totalScanCount, scanProgressMessage);

                            partCount = 0;
                            batchContent = new List<InfoObjectRalvotro>(batchSize);
                            nothingExtraSent = true;
                        }

                        //Stop if indexing has been cancelled
                        if (!keepGoing)
                        {
                            break;
                        }

                        i++;
                        totalScanCount++;

                        if (i >= folderProgressNotify)
                        {
                            akinClient.NotifyOutlookScanProgress(totalScanCount, scanProgressMessage);

                            i = 0;
                        }
                    }


                }
                //Send any remaining batch part that didn't just have to be sent when the for loop ended.
                if (!nothingExtraSent && batchContent.Count > 0)
                {
                    keepGoing = akinClient.AddNewContactsForIndexing(batchContent);

                    akinClient.NotifyOutlookScanProgress(totalScanCount, scanProgressMessage);

                }


                if (!cancelToken.IsCancellationRequested)
                {
                    scanProgressMessage = "Processing Contacts";
                    akinClient.NotifyOutlookScanProgress(totalScanCount, scanProgressMessage);

                    result.CompletedFully = true;


                    akinClient.NotifyOutlookSubScanComplete(SubScanTypes.Contact, result);
                }
                else
                {
                    result.FriendlyMessage = "The Outlook contacts scan was cancelled!";

                    akinClient.NotifyOutlookSubScanComplete(SubScanTypes.Contact, result);
                }


            }
            else
            {
                result.FriendlyMessage = "The Outlook contacts scan stopped because the contacts folder could not be found or detected. Outlook may be busy. Please try again.";

                akinClient.NotifyOutlookSubScanComplete(SubScanTypes.Contact, result);

                outlookScanInProgress = false;

                return;
            }


            outlookScanInProgress = false;
        }

        private void ScanAndIndexTasks(CancellationToken cancelToken)
        {
            OutlookIndexingResult result = new OutlookIndexingResult();

            cancelToken.ThrowIfCancellationRequested();

            outlookScanInProgress = true;

            scanInProgressMessage = "Outlook is currently scanning tasks.";


            totalScanCount = 0;

            int batchSize = 1000;

            Outlook.Accounts acts = Globals.ThisAddIn.Application.ActiveExplorer().Session.Accounts;

            if (acts == null || acts.Count < 1)
            {
                result.FriendlyMessage = "The Outlook Tasks scan stopped prematurely because the user accounts could not be detected or accessed. Outlook may be busy. Please try again.";

                akinClient.NotifyOutlookSubScanComplete(SubScanTypes.Task, result);

                outlookScanInProgress = false;

                return;

            }

            Stack<Outlook.MAPIFolder> folders = new Stack<Outlook.MAPIFolder>(100);
            Outlook.MAPIFolder folder = null;
            Outlook.MAPIFolder tmpFolder = null;
            Outlook.MAPIFolder tmpFolder2 = null;

            int contentCount = 0;

            foreach (Outlook.Account act in acts)
            {
                try
                {
                    tmpFolder = null;
                    tmpFolder2 = null;
                    try
                    {
                        tmpFolder = act.DeliveryStore.GetDefaultFolder((Outlook.OlDefaultFolders.olFolderTasks));
                        tmpFolder2 = act.DeliveryStore.GetDefaultFolder((Outlook.OlDefaultFolders.olFolderToDo));
                    }
                    catch { }


                    if (tmpFolder != null && tmpFolder.Items != null)
                    {
                        contentCount = tmpFolder.Items.Count;

                        if (tmpFolder != null && contentCount > 0)
                        {
                            folders.Push(tmpFolder);
                        }
                    }

                    if (tmpFolder2 != null && tmpFolder2.Items != null)
                    {
                        contentCount = tmpFolder2.Items.Count;

                        if (tmpFolder2 != null && contentCount > 0)
                        {
                            folders.Push(tmpFolder2);
                        }
                    }


                }
                catch { }

            }

            if (folders.Count > 0)
            {

                bool keepGoing = true;

                int i = 0;
                int partCount = 0; 

                int folderProgressNotify = 200;

                List<TaskItem> batchContent = new List<TaskItem>(batchSize);

                bool nothingExtraSent = false;

                scanProgressMessage = "Tasks Scan: ";

                while (folders.Count > 0 && !cancelToken.IsCancellationRequested)
                {

                    i++;
                    totalScanCount++;

                    nothingExtraSent = false;

                    //Stop if indexing has been cancelled
                    if (!keepGoing)
                    {
                        break;
                    }

                    folder = folders.Pop();

                    for (int c = 1; c <= folder.Items.Count && !cancelToken.IsCancellationRequested; c++)
                    {

                        Outlook.TaskItem appItem = folder.Items[c] as Outlook.TaskItem;

                        if (appItem != null)
                        {
                            TaskItem newTaskItem = CreateAkinTaskItem(appItem);

                            if (newTaskItem != null)
                            {
                                batchContent.Add(newTaskItem);
                                partCount++;
                            }
                        }

                        Marshal.ReleaseComObject(folder.Items[c]);


                        if ((partCount >= batchSize) || ((c + 1 > folder.Items.Count) && !(folders.Count > 0)))
                        {
                            keepGoing = akinClient.AddNewTasksForIndexing(batchContent);

                            akinClient.NotifyOutlookScanProgress(totalScanCount, scanProgressMessage);

                            partCount = 0;
                            batchContent = new List<TaskItem>(batchSize);
                            nothingExtraSent = true;
                        }

                        //Stop if indexing has been cancelled
                        if (!keepGoing)
                        {
                            break;
                        }

                        i++;
                        totalScanCount++;

                        if (i >= folderProgressNotify)
                        {
                            akinClient.NotifyOutlookScanProgress(totalScanCount, scanProgressMessage);

                            i = 0;
                        }
                    }


                }
                //Send any remaining batch part that didn't just have to be sent when the for loop ended.
                if (!nothingExtraSent && batchContent.Count > 0)
                {
                    keepGoing = akinClient.AddNewTasksForIndexing(batchContent);

                    akinClient.NotifyOutlookScanProgress(totalScanCount, scanProgressMessage);

                }


                if (!cancelToken.IsCancellationRequested)
                {
                    scanProgressMessage = "Processing Tasks";
                    akinClient.NotifyOutlookScanProgress(totalScanCount, scanProgressMessage);

                    result.CompletedFully = true;


                    akinClient.NotifyOutlookSubScanComplete(SubScanTypes.Task, result);
                }
                else
                {
                    result.FriendlyMessage = "The Outlook Tasks scan was cancelled!";

                    akinClient.NotifyOutlookSubScanComplete(SubScanTypes.Task, result);
                    outlookScanInProgress = false;

                    return;
                }


            }
            else
            {
                result.FriendlyMessage = "The Outlook Tasks scan stopped because the Tasks folder could not be found or detected. Outlook may be busy. Please try again.";

                akinClient.NotifyOutlookSubScanComplete(SubScanTypes.Task, result);

                outlookScanInProgress = false;

                return;
            }


            outlookScanInProgress = false;
        }

        private void ScanAndIndexNotes(CancellationToken cancelToken)
        {
            OutlookIndexingResult result = new OutlookIndexingResult();

            cancelToken.ThrowIfCancellationRequested();

            outlookScanInProgress = true;

            scanInProgressMessage = "Outlook is currently scanning notes.";


            totalScanCount = 0;

            int batchSize = 1000;

            Outlook.Accounts acts = Globals.ThisAddIn.Application.ActiveExplorer().Session.Accounts;

            if (acts == null || acts.Count < 1)
            {
                result.FriendlyMessage = "The Outlook Notes scan stopped prematurely because the user accounts could not be detected or accessed. Outlook may be busy. Please try again.";

                akinClient.NotifyOutlookSubScanComplete(SubScanTypes.Note, result);

                outlookScanInProgress = false;

                return;

            }

            Stack<Outlook.MAPIFolder> folders = new Stack<Outlook.MAPIFolder>(100);
            Outlook.MAPIFolder folder = null;
            Outlook.MAPIFolder tmpFolder = null;

            int contentCount = 0;

            foreach (Outlook.Account act in acts)
            {
                try
                {
                    tmpFolder = null;

                    try
                    {
                        tmpFolder = act.DeliveryStore.GetDefaultFolder((Outlook.OlDefaultFolders.olFolderNotes));
                    }
                    catch { }

                    if (tmpFolder != null && tmpFolder.Items != null)
                    {
                        contentCount = tmpFolder.Items.Count;

                        if (tmpFolder != null && contentCount > 0)
                        {
                            folders.Push(tmpFolder);
                        }
                    }
                }
                catch { }

            }

            if (folders.Count > 0)
            {

                bool keepGoing = true;

                int i = 0;
                int partCount = 0; 

                int folderProgressNotify = 200;

                List<NoteItem> batchContent = new List<NoteItem>(batchSize);

                bool nothingExtraSent = false;

                scanProgressMessage = "Notes Scan: ";

                while (folders.Count > 0 && !cancelToken.IsCancellationRequested)
                {

                    i++;
                    totalScanCount++;

                    nothingExtraSent = false;

                    //Stop if indexing has been cancelled
                    if (!keepGoing)
                    {
                        break;
                    }

                    folder = folders.Pop();

                    foreach (Outlook.MAPIFolder folde in folder.Folders)
                    {
 
                        if (folde != null && !folde.Name.ToUpperInvariant().Contains("SYNC ISSUES"))
                        {
                            if (cancelToken.IsCancellationRequested)
                            {
                                break;
                            }

                            folders.Push(folde);
                        }
                    }

                    for (int c = 1; c <= folder.Items.Count && !cancelToken.IsCancellationRequested; c++)
                    {

                        Outlook.NoteItem appItem = folder.Items[c] as Outlook.NoteItem;

                        if (appItem != null)
                        {
                            NoteItem newNoteItem = CreateAkinNoteItem(appItem);

                            if (newNoteItem != null)
                            {
                                batchContent.Add(newNoteItem);
                                partCount++;
                            }
                        }


                        Marshal.ReleaseComObject(folder.Items[c]);


                        if ((partCount >= batchSize) || ((c + 1 > folder.Items.Count) && !(folders.Count > 0)))
                        {
                            keepGoing = akinClient.AddNewNotesForIndexing(batchContent);

                            akinClient.NotifyOutlookScanProgress(totalScanCount, scanProgressMessage);

                            partCount = 0;
                            batchContent = new List<NoteItem>(batchSize);
                            nothingExtraSent = true;
                        }

                        //Stop if indexing has been cancelled
                        if (!keepGoing)
                        {
                            break;
                        }

                        i++;
                        totalScanCount++;

                        if (i >= folderProgressNotify)
                        {
                            akinClient.NotifyOutlookScanProgress(totalScanCount, scanProgressMessage);

                            i = 0;
                        }
                    }


                }
                //Send any remaining batch part that didn't just have to be sent when the for loop ended.
                if (!nothingExtraSent && batchContent.Count > 0)
                {
                    keepGoing = akinClient.AddNewNotesForIndexing(batchContent);

                    akinClient.NotifyOutlookScanProgress(totalScanCount, scanProgressMessage);

                }


                if (!cancelToken.IsCancellationRequested)
                {
                    scanProgressMessage = "Processing Notes";
                    akinClient.NotifyOutlookScanProgress(totalScanCount, scanProgressMessage);

                    result.CompletedFully = true;


                    akinClient.NotifyOutlookSubScanComplete(SubScanTypes.Note, result);
                }
                else
                {
                    result.FriendlyMessage = "The Outlook Notes scan was cancelled!";

                    akinClient.NotifyOutlookSubScanComplete(SubScanTypes.Note, result);
                }


            }
            else
            {
                result.FriendlyMessage = "The Outlook Notes scan stopped prematurely because the Notes folder could not be detected or accessed. Outlook may be busy. Please try again.";

                akinClient.NotifyOutlookSubScanComplete(SubScanTypes.Note, result);

                outlookScanInProgress = false;

                return;

            }


            outlookScanInProgress = false;
        }

        private void ScanAndIndexCalendarItems(CancellationToken cancelToken, bool runTrace)
        {
            OutlookIndexingResult result = new OutlookIndexingResult();

            cancelToken.ThrowIfCancellationRequested();

            outlookScanInProgress = true;

            scanInProgressMessage = "Outlook is currently scanning calendar items.";


            totalScanCount = 0;

            int batchSize = 1000;

            Outlook.Accounts acts = Globals.ThisAddIn.Application.ActiveExplorer().Session.Accounts;

            if (acts == null || acts.Count < 1)
            {
                result.FriendlyMessage = "The Outlook Calendar scan stopped prematurely because the user accounts could not be detected or accessed. Outlook may be busy. Please try again.";

                akinClient.NotifyOutlookSubScanComplete(SubScanTypes.Calendar, result);

                outlookScanInProgress = false;

                return;

            }

            Stack<Outlook.MAPIFolder> folders = new Stack<Outlook.MAPIFolder>(100);
            Outlook.MAPIFolder folder = null;
            Outlook.MAPIFolder tmpFolder = null;
            int contentCount = 0;


            foreach (Outlook.Account act in acts)
            {
                try
                {
                    tmpFolder = null;

                    try
                    {
                        tmpFolder = act.DeliveryStore.GetDefaultFolder((Outlook.OlDefaultFolders.olFolderCalendar));
                    }
                    catch { }

                    if (tmpFolder != null && tmpFolder.Items != null)
                    {
                        contentCount = tmpFolder.Items.Count;

                        if (tmpFolder != null && contentCount > 0)
                        {
                            folders.Push(tmpFolder);
                        }
                    }
                }
                catch { }

            }

            //Get the current user names and addresses so appointments organized by the user can be recognised.
  
            currUsers = string.Empty;
            currAddresses = string.Empty;

            Outlook.Explorer outlookExplorer = this.Application.ActiveExplorer();

            if (outlookExplorer != null)
            {
                if (outlookExplorer.Session != null)
                {
                    if (outlookExplorer.Session.Accounts != null)
                    {
                        foreach (Outlook.Account act in outlookExplorer.Session.Accounts)
                        {
                            if (act != null)
                            {
                                try
                                {
                                    currUsers += (act.CurrentUser.Name + ",");
                                    currAddresses += (act.CurrentUser.Address + ",");
                                }
                                catch { }

                            }
                        }

                    }
                }

            }


            if (folders.Count > 0)
            {

                bool keepGoing = true;

                int i = 0;
                int partCount= 0;

                int folderProgressNotify = 200;

                List<EventItem> batchContent = new List<EventItem>(batchSize);

                bool nothingExtraSent = false;

                scanProgressMessage = "Calendar Items Scan: ";

                while (folders.Count > 0 && !cancelToken.IsCancellationRequested)
                {
                    i++;
                    totalScanCount++;

                    nothingExtraSent = false;

                    //Stop if indexing has been cancelled
                    if (!keepGoing)
                    {
                        break;
                    }

                    folder = folders.Pop();

                    if (folder.Folders != null)
                    {
                        foreach (Outlook.MAPIFolder folde in folder.Folders)
                        {

                            if (folde != null && !folde.Name.ToUpperInvariant().Contains("SYNC ISSUES"))
                            {
                                if (cancelToken.IsCancellationRequested)
                                {
                                    break;
                                }

                                folders.Push(folde);
                            }
                        }
                    }


                    for (int c = 1; c <= folder.Items.Count && !cancelToken.IsCancellationRequested; c++)
                    {

                        Outlook.AppointmentItem appointment = folder.Items[c] as Outlook.AppointmentItem;
                        Outlook.MeetingItem meetingItem = folder.Items[c] as Outlook.MeetingItem;

                        if (appointment != null || meetingItem != null)
                        {
                            EventItem newCalendarItem = null;

                            if (appointment != null )
                            {
                                newCalendarItem = CreateAkinEventItem(appointment);
                            }
                            else if (meetingItem != null)
                            {
                                newCalendarItem = CreateAkinEventItem(meetingItem);
                            }

            
                            if (newCalendarItem != null)
                            {
                                batchContent.Add(newCalendarItem);
                                partCount++;
                            }
                        }

                        Marshal.ReleaseComObject(folder.Items[c]);

                        if ((partCount >= batchSize) || ((c + 1 > folder.Items.Count) && !(folders.Count > 0)))
                        {
                            keepGoing = akinClient.AddNewCalendarEventsForIndexing(batchContent);

                            akinClient.NotifyOutlookScanProgress(totalScanCount, scanProgressMessage);

                            partCount = 0;
                            batchContent = new List<EventItem>(batchSize);
                            nothingExtraSent = true;
                        }

                        //Stop if indexing has been cancelled
                        if (!keepGoing)
                        {
                            break;
                        }

                        i++;
                        totalScanCount++;

                        if (i >= folderProgressNotify)
                        {
                            akinClient.NotifyOutlookScanProgress(totalScanCount, scanProgressMessage);

                            i = 0;
                        }
                    }


                }
                //Send any remaining batch part that didn't just have to be sent when the for loop ended.
                if (!nothingExtraSent && batchContent.Count > 0)
                {
                    keepGoing = akinClient.AddNewCalendarEventsForIndexing(batchContent);

                    akinClient.NotifyOutlookScanProgress(totalScanCount, scanProgressMessage);

                }

                

                if (!cancelToken.IsCancellationRequested)
                {
                    scanProgressMessage = "Processing Calendar Items";
                    akinClient.NotifyOutlookScanProgress(totalScanCount, scanProgressMessage);

                    result.CompletedFully = true;


                    akinClient.NotifyOutlookSubScanComplete(SubScanTypes.Calendar, result);
                }
                else
                {
                    result.FriendlyMessage = "The Outlook Calendar scan was cancelled!";

                    akinClient.NotifyOutlookSubScanComplete(SubScanTypes.Calendar, result);
                }


            }
            else
            {
                result.FriendlyMessage = "The Outlook Calendar scan stopped prematurely because the Calendar folder could not be detected or accessed. Outlook may be busy. Please try again.";

                akinClient.NotifyOutlookSubScanComplete(SubScanTypes.Calendar, result);

                outlookScanInProgress = false;

                return;

            }


            outlookScanInProgress = false;
        }


        private void ScanAndIndexEmails(string LastFolderEntryId, string LastEmailEntryId, int IndexOfLastEmail, CancellationToken cancelToken)
        {
            OutlookIndexingResult result = new OutlookIndexingResult();

            cancelToken.ThrowIfCancellationRequested();

            outlookScanInProgress = true;

            scanInProgressMessage = "Outlook is currently scanning emails.";
 
            List<FolderItemIndexRecord> knownLastEmails = new List<FolderItemIndexRecord>(100);

            totalScanCount = 0;

            string fldrLowerCaseToIgnore = "RSS FEEDS; OUTBOX; DRAFTS; JUNK E-MAIL; SEARCH FOLDERS; CALENDAR; CONTACTS; JOURNAL; NOTES; TASKS; CONVERSATION ACTION SETTINGS; QUICK STEP SETTINGS; SUGGESTED CONTACTS; NEWS FEED; SYNC ISSUES";

            int batchSize = 1000;

            Outlook.Accounts acts = Globals.ThisAddIn.Application.ActiveExplorer().Session.Accounts;

            if (acts == null || acts.Count < 1)
            {
                result.FriendlyMessage = "The Outlook Email scan stopped prematurely because the user accounts could not be detected or accessed. Outlook may be busy. Please try again.";

                akinClient.NotifyOutlookSubScanComplete(SubScanTypes.Email, result);

                outlookScanInProgress = false;

                return;

            }

            Stack<Outlook.MAPIFolder> folders = new Stack<Outlook.MAPIFolder>(100);
            Outlook.MAPIFolder folder = null;

            Outlook.Stores str = Globals.ThisAddIn.Application.ActiveExplorer().Session.Stores;

            HashSet<string> currentEntryIdsProcessed = new HashSet<string>();
            int storeCounter = str.Count;

            foreach (Outlook.Store st in str)
            {
                Outlook.Folders stFolders = st.Session.Folders;

                foreach (Outlook.MAPIFolder stFld in stFolders)
                {
                    try
                    {
                        if (!currentEntryIdsProcessed.Contains(stFld.EntryID))
                        {
                            folders.Push(stFld);
                            currentEntryIdsProcessed.Add(stFld.EntryID);
                        }
                    }
                    catch (COMException)
                    {


                    }
                }
            }

            bool keepGoing = true;

            int folderProgressCount = 0;

            int folderProgressNotify = 200;

            int i = 0;

            List<EmailItemAkin> batchContent = new List<EmailItemAkin>(batchSize);

            bool nothingExtraSent = false;

            scanProgressMessage = "Email Scan...";

            akinClient.NotifyOutlookScanProgress(totalScanCount, scanProgressMessage);

            bool pushingValidFolder = false; //Folder in progress and reached the last known scanned email, but not finished with the whole folder

            //Only valid when pushingValidFolder = true
            bool lastFolderCheckpointFound = false;

            //Only valid when pushingValidFolder = true
            bool encounteredLastScanEmail = false; 

            while (folders.Count > 0 && !cancelToken.IsCancellationRequested)
            {

                folderProgressCount++;

                totalScanCount++;

                nothingExtraSent = false;

                //Stop if indexing has been cancelled
                if (!keepGoing)
                {
                    break;
                }

                folder = folders.Pop();

                if (pushingValidFolder && folder.EntryID == LastFolderEntryId)
                {
                    lastFolderCheckpointFound = true;
                }

                foreach (Outlook.MAPIFolder folde in folder.Folders)
                {

                    if (cancelToken.IsCancellationRequested)
                    {
                        break;
                    }


                    string uppercasedFldrNm = folde.Name.ToUpperInvariant();

                    //There were some problems in the past where Sync Issue folders got in the way
                    //Completely ignore these even if they hold email items.
                    if (!fldrLowerCaseToIgnore.Contains(uppercasedFldrNm + ";") && !(uppercasedFldrNm.Contains("SYNC ISSUES")))
                    {
                        folders.Push(folde);
                    }

                }


                if (!pushingValidFolder || (pushingValidFolder && (lastFolderCheckpointFound || (folder.Name == "Sent Items" || folder.Name == "Sent Mail") || folder.Name == "Deleted Items")))
                {


                    for (int c = 1; c <= folder.Items.Count && !cancelToken.IsCancellationRequested; c++)
                    {

                        Outlook.MailItem email = folder.Items[c] as Outlook.MailItem;

                        if (email != null)
                        {
                            
                            //Only include these items if pushingValidFolder is false --OR-- lastEmailCheckpointFound == true.
                            if (!pushingValidFolder || (pushingValidFolder && encounteredLastScanEmail != false))
                            {
                                bool commExceptionWhileCreate = false;

                                EmailItemAkin newAkinEmail = CreateAkinEmailItem(email, folder, c, false, out commExceptionWhileCreate);

                                if (newAkinEmail != null && commExceptionWhileCreate == false)
                                {
                                    batchContent.Add(newAkinEmail);

                                    i++;
                                }
                            }

                            if (pushingValidFolder == true && email.EntryID == LastEmailEntryId)
                            {
                                encounteredLastScanEmail = true;
                            }

              
                        }

                        Marshal.ReleaseComObject(folder.Items[c]);


                        if ((i >= batchSize) || ((c + 1 > folder.Items.Count) && !(folders.Count > 0)))
                        {
                            keepGoing = akinClient.AddNewEmailsForIndexing(batchContent, false);

                            i = 0;
                            batchContent = new List<EmailItemAkin>(batchSize);
                            nothingExtraSent = true;
                        }

                        //Stop if indexing has been cancelled
                        if (!keepGoing)
                        {
                            break;
                        }

                        folderProgressCount++;
                        totalScanCount++;

                        if (folderProgressCount >= folderProgressNotify)
                        {
                            scanProgressMessage = "Email Scan Folder: " + folder.Name;

                            akinClient.NotifyOutlookScanProgress(totalScanCount, scanProgressMessage);

                            folderProgressCount = 0;
                        }
                    }

                }


            }
            //Send any remaining batch part that didn't just have to be sent when the for loop ended.
            if (!nothingExtraSent && batchContent.Count > 0)
            {
                keepGoing = akinClient.AddNewEmailsForIndexing(batchContent, false);

                akinClient.NotifyOutlookScanProgress(totalScanCount, scanProgressMessage);

            }


            if (!cancelToken.IsCancellationRequested)
            {
                scanProgressMessage = "Processing Emails";

                akinClient.NotifyOutlookScanProgress(totalScanCount, scanProgressMessage);

                result.CompletedFully = true;

                akinClient.NotifyOutlookSubScanComplete(SubScanTypes.Email, result);
            }
            else
            {
                result.FriendlyMessage = "The Outlook Email scan was cancelled!";

                akinClient.NotifyOutlookSubScanComplete(SubScanTypes.Email, result);


                outlookScanInProgress = false;

                return;
            }


            outlookScanInProgress = false;
        }

        #endregion
        #region Create Akin Item Methods
        private EmailItemAkin CreateAkinEmailItem(Outlook.MailItem email, Outlook.MAPIFolder folder, int folderItemIndex, bool sendBody, out bool comExceptionOrNullValue)
        {
            comExceptionOrNullValue = false;

            bool isSentItem = false;
            bool isUserSender = false; //Can only be true is isSentItem is already true (don't bother checking)
            string receivedFromName = null;
            string senderDisplayName = null;
            string senderEmailAddress = null;
            string subject = email.Subject;
            string tmpAccountUser = null;
            string tmpAccountAddress = null;
            string strAddInfo = "";
            string strAddEmailInfo = "";

                                    

            EmailItemAkin newEmailItem = null;

            if (sendersList == null)
            {
                sendersList = new List<Tuple<string, string>>(1000);
            }


            try
            {
                strAddInfo = email.SenderName;
                strAddEmailInfo = email.SenderEmailAddress;

                if (string.IsNullOrEmpty(strAddInfo) && email.Sender != null)
                {
                    try
                    {
                        strAddInfo = email.Sender.Name;
                    }
                    catch (System.Runtime.InteropServices.COMException) { }
                }

                if (string.IsNullOrEmpty(strAddEmailInfo) && email.Sender != null)
                {
                    try
                    {
                        strAddEmailInfo = email.Sender.Address;
                    }
                    catch (System.Runtime.InteropServices.COMException) { }
                }


                if (string.IsNullOrEmpty(strAddInfo) && !string.IsNullOrEmpty(strAddEmailInfo))
                {
                    strAddInfo = strAddEmailInfo;
                }

                if (!string.IsNullOrEmpty(strAddInfo))
                {


                    Outlook.Explorer outlookExplorer = this.Application.ActiveExplorer();

                    if (outlookExplorer != null)
                    {
                        if (outlookExplorer.Session != null)
                        {
                            if (outlookExplorer.Session.Accounts != null)
                            {
                                foreach (Outlook.Account act in outlookExplorer.Session.Accounts)
                                {
                                    if (act != null)
                                    {
                                        tmpAccountUser = null;
                                        tmpAccountAddress = null;

                                        try
                                        {
                                            tmpAccountUser = act.CurrentUser.Name;
                                            tmpAccountAddress = act.CurrentUser.Address;
                                        }
                                        catch { }

                                        if (!string.IsNullOrEmpty(tmpAccountUser))
                                        {
                                            if (strAddInfo.ToUpperInvariant() == tmpAccountUser.ToUpperInvariant())
                                            {
                                                isUserSender = true;
                                                break;
                                            }
                                        }

                                        if (!string.IsNullOrEmpty(tmpAccountAddress) && !string.IsNullOrEmpty(strAddEmailInfo))
                                        {
                                            if (strAddEmailInfo.ToUpperInvariant() == tmpAccountAddress.ToUpperInvariant())
                                            {
                                                isUserSender = true;
                                                break;
                                            }
                                        }

                                    }
                                }

                            }
                        }

                    }

                    if (string.IsNullOrEmpty(subject))
                    {
                        subject = GetFirstLineFromBody(email.Body);

                        if(string.IsNullOrEmpty(subject))
                        {
                            if(folder != null)
                            {
                                subject = folder.Name + " Email";
                            }
                            else
                            {
                                subject = "Email";
                            }

                        }

                        

                    }

                    newEmailItem = new EmailItemAkin(0, subject, string.Empty, string.Empty, email.EntryID);

                    if (email.Attachments !=null && email.Attachments.Count > 0)
                    {
                        newEmailItem.HasAttachements = true;
                    }

                    if (isUserSender || (folder != null && (folder.Name == "Sent Items" || folder.Name == "Sent Mail")))
                    {
                        isSentItem = true;
                    }

                    //Set the actual owner folder info for this email
                    if (folder != null)
                    {
                        newEmailItem.OutlookFolderEntryId = folder.EntryID;
                        newEmailItem.OutlookFolderName = folder.Name;
                        newEmailItem.OutlookFolderItemIndex = folderItemIndex;
                    }

                    if (folder != null)
                    {
                        newEmailItem.ContextPath = folder.Name + "\\";
                    }

                    //Check for null in the TO line
                    //There can be none even if has been sent.
                    StringBuilder newEmailKeywords = new StringBuilder(10);

                    bool isFirstKeyWord = true;

                    bool recipientsAdded = false;

                    if (isSentItem)
                    {
                        if (!string.IsNullOrEmpty(email.To) || !string.IsNullOrEmpty(email.BCC))
                        {

                            string[] toRecipients = new string[0];
                            string[] ccRecipients = new string[0];
                            string[] bccRecipients = new string[0];

                            List<string> quantumEntanglement = new List<string>(toRecipients.Length + ccRecipients.Length + bccRecipients.Length);

                            if (!string.IsNullOrEmpty(email.To))
                            {
                                toRecipients = email.To.Split(';');

                                if (toRecipients.Length > 0)
                                {
                                    foreach (string rcpt in toRecipients)
                                    {
                                        if (!string.IsNullOrEmpty(rcpt.Trim()))
                                        {
                                            quantumEntanglement.Add(rcpt.Trim());
                                        }
                                    }
                                }

                            }


                            if (!string.IsNullOrEmpty(email.CC))
                            {

                                ccRecipients = email.CC.Split(';');

                                if (ccRecipients.Length > 0)
                                {
                                    foreach (string rcpt in ccRecipients)
                                    {
                                        if (!string.IsNullOrEmpty(rcpt.Trim()))
                                        {
                                            quantumEntanglement.Add(rcpt.Trim());
                                        }
                                    }
                                }

                            }


                            if (!string.IsNullOrEmpty(email.BCC))
                            {

                                bccRecipients = email.BCC.Split(';');

                                if (bccRecipients.Length > 0)
                                {
                                    foreach (string rcpt in bccRecipients)
                                    {
                                        if (!string.IsNullOrEmpty(rcpt.Trim()))
                                        {
                                            quantumEntanglement.Add(rcpt.Trim());
                                        }
                                    }
                                }

                            }


                            for (int x = 0; (x < quantumEntanglement.Count) && (x < 5); x++)
                            {
                                string tno = StringTransformation.ParseOutPartsOfComplexOutlookEmailAddressAsKeywords(quantumEntanglement[x]).Trim();

                                //Display content uses the first TO address if any.
                                if (x == 0)
                                {
                                    senderDisplayName = tno;

                                    if (quantumEntanglement.Count > 1)
                                    {
                                        senderDisplayName = senderDisplayName + "...";
                                    }

                                }


                                if (!isFirstKeyWord && !string.IsNullOrEmpty(tno))
                                {
                                    newEmailKeywords.Append(", ");
                                }

                                if (!string.IsNullOrEmpty(tno))
                                {
                                    newEmailKeywords.Append(tno);
                                }

                                isFirstKeyWord = false;

                            }

                            recipientsAdded = true;
                        }
                    }
                    

                    if (!recipientsAdded)
                    {
                        if (!string.IsNullOrEmpty(strAddInfo))
                        {
                            if (!isFirstKeyWord)
                            {
                                newEmailKeywords.Append(", ");
                            }

                            receivedFromName = StringTransformation.ParseOutPartsOfComplexOutlookEmailAddressAsKeywords(strAddInfo);

                            newEmailKeywords.Append(receivedFromName);

                            isFirstKeyWord = false;
                        }
                        

                        if (!string.IsNullOrEmpty(strAddEmailInfo))
                        {
                            if (!isFirstKeyWord)
                            {
                                newEmailKeywords.Append(", ");
                            }

                            tmpAccountUser = StringTransformation.ParseOutPartsOfComplexOutlookEmailAddressAsKeywords(strAddEmailInfo);

                            newEmailKeywords.Append(tmpAccountUser);

                            if (string.IsNullOrEmpty(receivedFromName))
                            {
                                receivedFromName = strAddEmailInfo;
                            }

                            isFirstKeyWord = false;
                        }

                        if (!string.IsNullOrEmpty(strAddInfo) && !string.IsNullOrEmpty(strAddEmailInfo))
                        {
                            sendersList.Add(new Tuple<string, string>(strAddInfo, strAddEmailInfo));
                        }
                    }
                    
                    if (isSentItem)
                    {
                        senderEmailAddress = "-[S: " + senderDisplayName + " " + email.SentOn.ToString() + "]";

                        newEmailItem.CreateDateTime = email.SentOn;
                        newEmailItem.ModifiedDateTime = email.SentOn;
                    }
                    else
                    {
                        DateTime receivedTime = email.ReceivedTime;

                        senderEmailAddress = "-[R: " + receivedFromName + " " + email.ReceivedTime.ToString() + "]";

                        newEmailItem.CreateDateTime = email.ReceivedTime;
                        newEmailItem.ModifiedDateTime = email.ReceivedTime;
                    }

                    int subjectLen = subject.Length;

                    //See how much space we have to add the details
                    int spaceLeft = 300 - (subjectLen + senderEmailAddress.Length);

                    int totalDetailLen = Math.Max(0, 300 - senderEmailAddress.Length);

                    if (spaceLeft < 0)
                    {
                        subject = subject.Substring(0, totalDetailLen);
                    }



                    newEmailItem.ContextPath += (subject + senderEmailAddress);
                    newEmailItem.CurrentValue = subject + senderEmailAddress;

                    if (newEmailKeywords.Length > 0)
                    {
                        newEmailItem.KeyWords = newEmailKeywords.ToString();
                    }


                    return newEmailItem;
                }
                else
                {
                    comExceptionOrNullValue = true;
                }


            }
            catch (Exception ex)
            {
                TraceException(ex, "Trapped in CreateAkinEmailItem", null);
            }




            return newEmailItem;
        }

        private string GetFirstLineFromBody(string bodyText)
        {
            string subSub = null;

            StringBuilder sb = new StringBuilder(50);
            string convAtPos = null;

            if(!string.IsNullOrEmpty(bodyText))
            {
                for(int i = 0; i < bodyText.Length; i++)
                {
                    convAtPos = bodyText.Substring(i, 1);

                    if( convAtPos != "\r" && convAtPos != "\n" && convAtPos != "." && convAtPos != "," && sb.ToString().Length < 80 )
                    {
                        sb.Append(convAtPos);
                    }
                    else
                    {
                        if(sb.ToString().Length > 30)
                        {
                            return sb.ToString();
                        }
                        else
                        {
                            sb = new StringBuilder(50);
                        }
                      
                    }
                }
            }

            return subSub;
        }

        private InfoObjectRalvotro CreateAkinContactItem(Outlook.ContactItem contact)
        {
            string currDisplayName = string.Empty;

            InfoObjectRalvotro newContactItem = null;


            if (!string.IsNullOrEmpty(contact.FirstName) || !string.IsNullOrEmpty(contact.LastName) || string.IsNullOrEmpty(contact.CompanyName))
            {
                if(!string.IsNullOrEmpty(contact.Title))
                {
                    currDisplayName += contact.Title;
                }

                if(!string.IsNullOrEmpty(contact.FirstName))
                {
                    currDisplayName += (" " + contact.FirstName);
                }
                if(!string.IsNullOrEmpty(contact.MiddleName))
                {
                    currDisplayName += (" " + contact.MiddleName);
                }
                if(!string.IsNullOrEmpty(contact.LastName))
                {
                    currDisplayName += (" " + contact.LastName);
                }
                if (!string.IsNullOrEmpty(contact.Suffix) && !contact.Suffix.Contains("("))
                {
                    currDisplayName += (" " + contact.Suffix);
                }

                if (string.IsNullOrEmpty(currDisplayName))
                {
                    if (!string.IsNullOrEmpty(contact.Email1Address) || !string.IsNullOrEmpty(contact.Email2Address) || !string.IsNullOrEmpty(contact.Email3Address))
                    {

                        if (!string.IsNullOrEmpty(contact.Email1Address))
                        {
                            currDisplayName = contact.Email1Address;
                        }
                        else if (!string.IsNullOrEmpty(contact.Email2Address))
                        {
                            currDisplayName = contact.Email2Address;
                        }
                        else if (!string.IsNullOrEmpty(contact.Email3Address))
                        {
                            currDisplayName = contact.Email3Address;
                        }
                    }
                }

                if (!string.IsNullOrEmpty(currDisplayName))
                {
                    currDisplayName = currDisplayName.Trim();

                    PersonItem newPerson =  new PersonItem(0, currDisplayName, string.Empty, string.Empty);

                    newPerson.FirstName = CheckNullStringValue(contact.FirstName);
                    newPerson.LastName = CheckNullStringValue(contact.LastName);
                    newPerson.MiddleName = CheckNullStringValue(contact.MiddleName);

                    newPerson.CreateDateTime = contact.CreationTime;
                    newPerson.ModifiedDateTime = contact.CreationTime;

                    newContactItem = newPerson;

                    newContactItem.ContextPath = currDisplayName;
                    newContactItem.OutlookEntryId = contact.EntryID;
                }
                else
                {
                    return null;
                }
            }
            else if (!string.IsNullOrEmpty(contact.CompanyName))
            {
                newContactItem = new OrganizationItem(0, contact.CompanyName, null, null);
                newContactItem.ContextPath = contact.CompanyName;
                newContactItem.OutlookEntryId = contact.EntryID;

                return newContactItem;
            }


            return newContactItem;
        }

        private TaskItem CreateAkinTaskItem(Outlook.TaskItem task)
        {
            TaskItem newTaskItem = null;

            if (!string.IsNullOrEmpty(task.Subject))
            {
                newTaskItem = new TaskItem(0, task.Subject, string.Empty, string.Empty, task.EntryID);

                newTaskItem.ContextPath = task.Subject;
                newTaskItem.CreateDateTime = task.CreationTime;
                newTaskItem.ModifiedDateTime = task.CreationTime;
            }


            return newTaskItem;
        }

        private NoteItem CreateAkinNoteItem(Outlook.NoteItem note)
        {
            NoteItem newNoteItem = null;

            if (!string.IsNullOrEmpty(note.Subject))
            {
                newNoteItem = new NoteItem(0, note.Subject, string.Empty, string.Empty, note.EntryID);

                newNoteItem.ContextPath = note.Subject;
                newNoteItem.CreateDateTime = note.CreationTime;
                newNoteItem.ModifiedDateTime = note.CreationTime;
            }


            return newNoteItem;
        }

        private EventItem CreateAkinEventItem(Outlook.AppointmentItem appointment)
        {
            EventItem newCal = null;


            if (appointment == null)
            {
                return null;
            }


            if (!string.IsNullOrEmpty(appointment.Subject))
            {


                if (appointment.Recipients != null)
                {

                    bool senderIsCurrentUser = false;
                    bool recipientIsCurrUser = false;


                    StringBuilder KeyWordBuilder = new StringBuilder(30);
                    string DisplayRecipient = string.Empty;

                    if (appointment.Recipients.Count > 0)
                    {

                        string currAptSender = appointment.Organizer;

                        if (!string.IsNullOrEmpty(currAptSender) && (!string.IsNullOrEmpty(currUsers) && currUsers.ToUpperInvariant().Contains(currAptSender.ToUpperInvariant())))
                        {
                            senderIsCurrentUser = true;
                        }


                        if (senderIsCurrentUser)
                        {

                            bool isFirstKeyWord = true;

                            if(appointment.Recipients != null)
                            {
                                foreach (Outlook.Recipient rec in appointment.Recipients)
                                {
                                    bool keyWordAdded = false;

                                    if (rec != null)
                                    {
                                        recipientIsCurrUser = false;

                                        string tmpRecipName = StringTransformation.ParseOutPartsOfComplexOutlookEmailAddressAsKeywords(rec.Name);
                                        string tmpRecipAddr = StringTransformation.ParseOutPartsOfComplexOutlookEmailAddressAsKeywords(rec.Address).Trim();

                                        if (!string.IsNullOrEmpty(currUsers) && !string.IsNullOrEmpty(currAptSender) && !string.IsNullOrEmpty(tmpRecipName))
                                        {
                                            if (currAptSender.ToUpperInvariant().Contains(tmpRecipName.ToUpperInvariant()))
                                            {
                                                recipientIsCurrUser = true;
                                            }
                                        }

                                        if (!recipientIsCurrUser)
                                        {
                                            //Get the first display candidate

                                            if (isFirstKeyWord)
                                            {
                                                DisplayRecipient = tmpRecipName;

                                                if (appointment.Recipients.Count > 1)
                                                {
                                                    DisplayRecipient += "...";
                                                }

                                            }

                                            if (!isFirstKeyWord)
                                            {
                                                if (!string.IsNullOrEmpty(tmpRecipAddr) || !string.IsNullOrEmpty(tmpRecipName))
                                                {
                                                    KeyWordBuilder.Append(", ");
                                                }
                                            }

                                            if (!string.IsNullOrEmpty(tmpRecipName))
                                            {
                                                KeyWordBuilder.Append(tmpRecipName);
                                                keyWordAdded = true;
                                            }

                                            if (!string.IsNullOrEmpty(tmpRecipAddr))
                                            {
                                                if (string.IsNullOrEmpty(tmpRecipName) || !tmpRecipName.ToUpperInvariant().Contains(tmpRecipAddr.ToUpperInvariant()))
                                                {
                                                    if (keyWordAdded)
                                                    {
                                                        KeyWordBuilder.Append(", ");
                                                    }
                                                    KeyWordBuilder.Append(tmpRecipAddr);
                                                }

                                            }


                                            isFirstKeyWord = false;
                                        }



                                    }
                                }
                            }
                        

                            string displayDetail = "-[S: ";

                            if (DisplayRecipient != null)
                            {
                                displayDetail += (DisplayRecipient + " ");
                            }

                            displayDetail += appointment.CreationTime.ToString();

                            displayDetail += "]";


                            string displayInfo = null;

                            if (appointment.Subject != null)
                            {
                                displayInfo += appointment.Subject;
                            }

                            displayInfo += displayDetail;


                            string searchInfo = string.Empty;

                            if (KeyWordBuilder != null)
                            {
                                searchInfo = KeyWordBuilder.ToString();
                            }

                            newCal = new EventItem(0, displayInfo, string.Empty, searchInfo, appointment.EntryID);

                        }

                    }
                }






                if (newCal == null)
                {
                    newCal = new EventItem(0, appointment.Subject, string.Empty, string.Empty, appointment.EntryID);
                }

                if (!string.IsNullOrEmpty(appointment.Subject))
                {
                    newCal.ContextPath = appointment.Subject;
                }
                else
                {
                    newCal.ContextPath = "appointment created ";


                    if (appointment.CreationTime != null)
                    {
                        newCal.ContextPath = appointment.CreationTime.ToString();
                    }
                }



                //Make this appointment show up on the dates where it occurs
                newCal.CreateDateTime = appointment.CreationTime;
                newCal.ModifiedDateTime = appointment.CreationTime;

                if (appointment.Start != null)
                {
                    newCal.ToDoDeadline = appointment.Start;
                }

            }







            return newCal;
        }

        private EventItem CreateAkinEventItem(Outlook.MeetingItem meeting)
        {


            EventItem newCal = null;


            if (meeting == null)
            {
                return null;
            }


            if (!string.IsNullOrEmpty(meeting.Subject))
            {

                //Get the sender given outlook api, so we can get the from displayname and the email
                //and compare this to the account details for the current user.

                bool senderIsCurrentUser = false;
                string tmpAccountUser = null;
                string tmpAccountAddress = null;


                string strAddInfo = string.Empty;
                string strAddEmailInfo = string.Empty;

                try
                {
                    strAddInfo = meeting.SenderName;
                    strAddEmailInfo = meeting.SenderEmailAddress;
                }
                catch (System.Runtime.InteropServices.COMException) { }
                

                //Check to see if the sender of the meeting is the current user.
                if (!string.IsNullOrEmpty(strAddInfo))
                {
                    Outlook.Explorer outlookExplorer = this.Application.ActiveExplorer();

                    if (outlookExplorer != null)
                    {
                        if (outlookExplorer.Session != null)
                        {
                            if (outlookExplorer.Session.Accounts != null)
                            {
                                foreach (Outlook.Account act in outlookExplorer.Session.Accounts)
                                {
                                    if (act != null)
                                    {
                                        tmpAccountUser = null;
                                        tmpAccountAddress = null;

                                        try
                                        {
                                            tmpAccountUser = act.CurrentUser.Name;
                                            tmpAccountAddress = act.CurrentUser.Address;
                                        }
                                        catch { }

                                        if (!string.IsNullOrEmpty(tmpAccountUser))
                                        {
                                            if (strAddInfo.ToUpperInvariant() == tmpAccountUser.ToUpperInvariant())
                                            {
                                                senderIsCurrentUser = true;
                                                break;
                                            }
                                        }

                                        if (!string.IsNullOrEmpty(tmpAccountAddress) && !string.IsNullOrEmpty(strAddEmailInfo))
                                        {
                                            if (strAddEmailInfo.ToUpperInvariant() == tmpAccountAddress.ToUpperInvariant())
                                            {
                                                senderIsCurrentUser = true;
                                                break;
                                            }
                                        }

                                    }
                                }

                            }
                        }

                    }

                

                }


                if (meeting.Recipients != null)
                {

                    if (senderIsCurrentUser)
                    {

                        StringBuilder KeyWordBuilder = new StringBuilder(30);
                        string DisplayRecipient = string.Empty;

                        bool isFirstKeyWord = true;

                        if (meeting.Recipients != null)
                        {
                            foreach (Outlook.Recipient rec in meeting.Recipients)
                            {
                                bool keyWordAdded = false;

                                if (rec != null)
                                {
                                    string tmpRecipName = null;

                                    if (rec.Name != null)
                                    {
                                        tmpRecipName = StringTransformation.ParseOutPartsOfComplexOutlookEmailAddressAsKeywords(rec.Name);
                                    }


                                    string tmpRecipAddr = null;

                                    if (rec.Address != null)
                                    {
                                        tmpRecipAddr = StringTransformation.ParseOutPartsOfComplexOutlookEmailAddressAsKeywords(rec.Address).Trim();
                                    }


                                    //Get the first display candidate

                                    if (isFirstKeyWord)
                                    {
                                        DisplayRecipient = tmpRecipName;

                                        if (meeting.Recipients.Count > 1)
                                        {
                                            DisplayRecipient += "...";
                                        }
                                    }

                                    if (!isFirstKeyWord)
                                    {
                                        if (!string.IsNullOrEmpty(tmpRecipAddr) || !string.IsNullOrEmpty(tmpRecipName))
                                        {
                                            KeyWordBuilder.Append(", ");
                                        }
                                    }

                                    if (!string.IsNullOrEmpty(tmpRecipName))
                                    {
                                        KeyWordBuilder.Append(tmpRecipName);
                                        keyWordAdded = true;
                                    }

                                    if (!string.IsNullOrEmpty(tmpRecipAddr))
                                    {
                                        if (string.IsNullOrEmpty(tmpRecipName) || !tmpRecipName.ToUpperInvariant().Contains(tmpRecipAddr.ToUpperInvariant()))
                                        {
                                            if (keyWordAdded)
                                            {
                                                KeyWordBuilder.Append(", ");
                                            }
                                            KeyWordBuilder.Append(tmpRecipAddr);
                                        }

                                    }


                                    isFirstKeyWord = false;





                                }
                            }
                        }


                        string displayDetail = "-[S: " + DisplayRecipient + " " + meeting.SentOn.ToString() + "]";

                        string displayInfo = string.Empty;

                        if (meeting.Subject != null)
                        {
                            displayInfo += meeting.Subject;
                        }

                        displayInfo += displayDetail;


                        string searchInfo = string.Empty;

                        if (KeyWordBuilder != null)
                        {
                            searchInfo = KeyWordBuilder.ToString();
                        }

                        newCal = new EventItem(0, displayInfo, string.Empty, searchInfo, meeting.EntryID);

                    }
                }






                if (newCal == null)
                {
                    newCal = new EventItem(0, meeting.Subject, string.Empty, string.Empty, meeting.EntryID);
                }

                if (!string.IsNullOrEmpty(meeting.Subject))
                {
                    newCal.ContextPath = meeting.Subject;
                }
                else
                {
                    newCal.ContextPath = "meeting created ";


                    if (meeting.CreationTime != null)
                    {
                        newCal.ContextPath = meeting.CreationTime.ToString();
                    }
                }

                newCal.CreateDateTime = meeting.CreationTime;
                newCal.ModifiedDateTime = meeting.CreationTime;




            }







            return newCal;
        }


        private string CheckNullStringValue(string stringToCheck)
        {
            if (stringToCheck == null)
            {
                return string.Empty;
            }

            return stringToCheck;
        }

        public string CreateContactItemInOutlook(ContactComplete grpContact)
        {
            if (grpContact != null)
            {
                if (grpContact.Person != null || grpContact.Organization != null)
                {
                    Outlook.ContactItem newContact = this.Application.CreateItem((Outlook.OlItemType.olContactItem)) as Outlook.ContactItem;

                    newContact.Display(false);

                    if (grpContact.Person != null)
                    {
                        newContact.FirstName = grpContact.Person.FirstName;
                        newContact.LastName = grpContact.Person.LastName;

                        if (grpContact.EmailAddresses != null && grpContact.EmailAddresses.Count > 0)
                        {
                            newContact.Email1Address = grpContact.EmailAddresses.ToList()[0].CurrentValue;
                            newContact.Email1AddressType = "SMTP";
                            newContact.Email1DisplayName = newContact.FirstName + " " + newContact.LastName + " (" + newContact.Email1Address + ")";

                            if (grpContact.EmailAddresses.Count > 1)
                            {
                                newContact.Email2Address = grpContact.EmailAddresses.ToList()[1].CurrentValue;
                                newContact.Email2AddressType = "SMTP";
                                newContact.Email2DisplayName = newContact.FirstName + " " + newContact.LastName + " (" + newContact.Email2Address + ")";
                            }

                            if (grpContact.EmailAddresses.Count > 2)
                            {
                                newContact.Email3Address = grpContact.EmailAddresses.ToList()[2].CurrentValue;
                                newContact.Email3AddressType = "SMTP";
                                newContact.Email3DisplayName = newContact.FirstName + " " + newContact.LastName + " (" + newContact.Email3Address + ")";
                            }

                        }

                        if (grpContact.PhoneNumbers != null && grpContact.PhoneNumbers.Count > 0)
                        {
                            newContact.HomeTelephoneNumber = grpContact.GetHomePhoneOrPrimary().CurrentValue;
                        }

                        if (grpContact.OrgAffiliations != null && grpContact.OrgAffiliations.Count > 0)
                        {
                        }
                    }
                    else if (grpContact.Organization != null)
                    {
                    }

                    try
                    {
                        newContact.Save();
                    }
                    catch { }

                    newContact.Close(Microsoft.Office.Interop.Outlook.OlInspectorClose.olSave);

                    string entryId = newContact.EntryID;

                    System.Runtime.InteropServices.Marshal.ReleaseComObject(newContact);

                    return entryId;

                }
            }

            return null;
        }


        public void OpenOutlookItem(string outlookEntryId)
        {
            if (!string.IsNullOrEmpty(outlookEntryId))
            {
                dynamic desiredItem = Globals.ThisAddIn.Application.ActiveExplorer().Session.GetItemFromID( outlookEntryId, System.Reflection.Missing.Value );

                desiredItem.Display();

                Marshal.ReleaseComObject(desiredItem); 
            }

            return;
        }
        #endregion


        void Explorers_NewExplorer(Microsoft.Office.Interop.Outlook.Explorer Explorer)
        {
            try
            {
                CreateExplorerTopTaskPane(Explorer, TopPaneControlName);
            }
            catch (Exception ex)
            {
                TraceException(ex, "Trapped at Add-in Explorers_NewExplorer", "Unknown Error");
            }

        }

        /// <summary>
        /// Shows the search pane of the inspector window, creating it the first time
        /// and pairing it with the item properties pane of the same window.
        /// </summary>
        /// <param name="Inspector"></param>

        public void OpenSearchAndSuggestForInspector(Microsoft.Office.Interop.Outlook.Inspector Inspector)
        {
            try
            {
                bool searchPaneForInspectorCreated = false;

                foreach (Microsoft.Office.Tools.CustomTaskPane p in this.CustomTaskPanes)
                {
                    if (p.Title == AkinSearchAndSuggestPaneTitle && p.Window == Inspector.Window)
                    {
                        p.Visible = true;
                        searchPaneForInspectorCreated = true;
                    }
                }

                if (!searchPaneForInspectorCreated)
                {
                    AkinSearchAndSuggestPaneControl searchPane = new AkinSearchAndSuggestPaneControl(DataAccess.Instance , false);

                    Microsoft.Office.Tools.CustomTaskPane newPaneForInspector = Globals.ThisAddIn.CustomTaskPanes.Add(searchPane, AkinSearchAndSuggestPaneTitle, Inspector);

                    int panecount = Globals.ThisAddIn.CustomTaskPanes.Count;

                    newPaneForInspector.VisibleChanged += new EventHandler(rightTaskPane_VisibleChanged);

                    newPaneForInspector.DockPosition = Microsoft.Office.Core.MsoCTPDockPosition.msoCTPDockPositionRight;
                    newPaneForInspector.Width = 350;
                    newPaneForInspector.Visible = true;

                    Microsoft.Office.Interop.Word.Document inspectorDocument = (Microsoft.Office.Interop.Word.Document)Inspector.WordEditor;

                    foreach (Microsoft.Office.Tools.CustomTaskPane pan in Globals.ThisAddIn.CustomTaskPanes)
                    {
                        if (pan.Window == Inspector.Window)
                        {
                            AkinItemPropertiesPaneControl detailPane = pan.Control as AkinItemPropertiesPaneControl;

                            if (detailPane != null)
                            {
                                detailPane.PairedSearchAndSuggestControl = searchPane;

                                searchPane.PairedItemPropertiesPaneControl = detailPane;

                                break;
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                TraceException(ex, "Trapped at Add-in OpenSearchAndSuggestForInspector", "Unknown Error");
            }
        }

        private void rightTaskPane_VisibleChanged(object sender, EventArgs e)
        {
            try
            {
                Microsoft.Office.Tools.CustomTaskPane s = (Microsoft.Office.Tools.CustomTaskPane)sender;

                if (s.Visible == false)
                {
                    Globals.ThisAddIn.CustomTaskPanes.Remove(s);

                    s.Dispose();
                }
            }
            catch (Exception ex)
            {
                TraceException(ex, "Trapped at Add-in rightTaskPane_VisibleChanged", "Unknown Error");
            }
        }

        public void ShowAkinTopTaskPane()
        {
            try
            {
                bool akinTopTaskWasSetup = false;

                foreach (Microsoft.Office.Tools.CustomTaskPane ateachCTP in this.CustomTaskPanes)
                {
                    if(ateachCTP.Title == TopPaneControlName)
                    {
                        ateachCTP.Visible = true;
                        akinTopTaskWasSetup = true;
                        break;
                    }
                }

                if (!akinTopTaskWasSetup)
                {
                    CreateExplorerTopTaskPane(this.Application.ActiveExplorer(), TopPaneControlName);
                }
            }
            catch (Exception ex)
            {
                TraceException(ex, "Trapped at Add-in ShowAkinTopTaskPane", "Unknown Error");
            }
        }

        private void CreateExplorerTopTaskPane(Microsoft.Office.Interop.Outlook.Explorer explorer, string paneTitle)
        {
            try
            {
                AkinTopPaneControl topPane = new AkinTopPaneControl();

                Microsoft.Office.Tools.CustomTaskPane newTopTaskPane = this.CustomTaskPanes.Add(topPane, paneTitle, explorer);
                topPane.TaskPane = newTopTaskPane;

                newTopTaskPane.DockPosition = Microsoft.Office.Core.MsoCTPDockPosition.msoCTPDockPositionTop;
                newTopTaskPane.DockPositionRestrict = Microsoft.Office.Core.MsoCTPDockPositionRestrict.msoCTPDockPositionRestrictNoChange;
                newTopTaskPane.Height = TopTaskPaneMinHeight;

                newTopTaskPane.VisibleChanged += new EventHandler(selectedTopicTaskPane_VisibleChanged);
                newTopTaskPane.Visible = true;

                outlookQueryService.SelectedAkinTopicSelectionHandler += new SetSelectedAkinObjectDelegate(topPane.SetSelectedAkinTopic);
            }
            catch (Exception ex)
            {
                TraceException(ex, "Trapped at Add-in CreateExplorerTopTaskPane", "Unknown Error");
            }

        }

        #region Client Handeling Methods

        private void ClientServiceInstanceIdChangedHandler(ClientServiceInstanceManager newClient)
        {

            try
            {
                bool endPointWasSetup = false;

                if (queryServiceHostOutlook != null)
                {

                    System.ServiceModel.Description.ServiceDescription oOutlookDesc = queryServiceHostOutlook.Description;
                    System.ServiceModel.Description.ServiceEndpointCollection oEndpointsAtThisService = oOutlookDesc.Endpoints;

                    foreach (System.ServiceModel.Description.ServiceEndpoint serviceEndpoint in oEndpointsAtThisService)
                    {
                        if (null != serviceEndpoint.Address)
                        {
                            if (!string.IsNullOrEmpty(serviceEndpoint.Address.ToString()) && newClient.ClientServiceInstance != null && !string.IsNullOrEmpty(newClient.ClientServiceInstance.Address))
                            {
                                //This test should be a "contains" test to make sure that http:// and the server name is included in the endpoint address
                                //The appended random alphanumeric part will never be matched by the client.
                                if (serviceEndpoint.Address.ToString().Contains(newClient.ClientServiceInstance.Address))
                                {
                                    endPointWasSetup = true;
                                    break;
                                }
                            }

                        }
                    }
                }

                if (!endPointWasSetup)
                {
                    serviceEndpointAddress = newClient.ClientServiceInstance.Address;

                    if (queryServiceHostOutlook != null)
                    {
                        queryServiceHostOutlook.CloseTimeout = new TimeSpan(0, 0, 1);
                        queryServiceHostOutlook.Close();
                    }

                    queryServiceHostOutlook = new ServiceHost(outlookQueryService);


                    System.ServiceModel.Description.ServiceEndpoint cedescEndpoint = queryServiceHostOutlook.Description.Endpoints[0];
                    string cedescEndpointName = cedescEndpoint.Name;

                    queryServiceHostOutlook.SetEndpointAddress(cedescEndpoint, serviceEndpointAddress);
                   
                    queryServiceHostOutlook.Faulted += queryServiceHostOutlook_Faulted;
                    queryServiceHostOutlook.Opened += queryServiceHostOutlook_Opened;
                    queryServiceHostOutlook.Closed += queryServiceHostOutlook_Closed;

                    outlookEndPointIsOpened = false;

                    queryServiceHostOutlook.Open();
                }


            }
            catch (Exception ex)
            {
                TraceException(ex, "Trapped at Add-in ClientServiceInstanceIdChangedHandler", "Unknown Error");
            }
        }

        void queryServiceHostOutlook_Closed(object sender, EventArgs e)
        {
            outlookEndPointIsOpened = false;

            this.akinClient.OutlookServiceHostListening = null;
        }

        void queryServiceHostOutlook_Opened(object sender, EventArgs e)
        {
            outlookEndPointIsOpened = true;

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
                if (!string.IsNullOrEmpty(serviceEndpointAddress))
                {

                    try
                    {
                        this.queryServiceHostOutlook = new ServiceHost(outlookQueryService);

                        System.ServiceModel.Description.ServiceEndpoint cedescEndpoint = queryServiceHostOutlook.Description.Endpoints[0];
                        string cedescEndpointName = cedescEndpoint.Name;

                        this.queryServiceHostOutlook.SetEndpointAddress(cedescEndpoint, serviceEndpointAddress);

                        this.queryServiceHostOutlook.Faulted += queryServiceHostOutlook_Faulted;
                        this.queryServiceHostOutlook.Opened += queryServiceHostOutlook_Opened;
                        this.queryServiceHostOutlook.Closed += queryServiceHostOutlook_Closed;

                        this.queryServiceHostOutlook.Open();
                    }
                    catch (System.Exception ex)
                    {
                        TraceException(ex, "Trapped at Add-in queryServiceHostOutlook_Faulted", "Unknown Error");
                    }

                }
            }
  
        }

        #endregion

        private void selectedTopicTaskPane_VisibleChanged(object sender, EventArgs e)
        {
        }

        private void DeleteMenuBar()
        {
            try
            {
                menuBar = this.Application.ActiveExplorer().CommandBars.ActiveMenuBar;

                for (int j = 1; j <= menuBar.Controls.Count; j++)
                {
                    if (menuBar.Controls[j].Caption == "Test Form")
                    {
                        menuBar.Controls[j].Delete(missing);
                    }
                }
            }
            catch (Exception ex)
            {
                TraceException(ex, "Trapped at Add-in DeleteMenuBar", "Unknown Error");
            }
        }

        private void OpenSearchForm(Office.CommandBarButton sender, ref bool cancelDefault)
        {
            frmTest form = new frmTest();

            form.Show();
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
    

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        protected override void Initialize() {
            base.Initialize();
            this.Application = base.GetHostItem<Microsoft.Office.Interop.Outlook.Application>(typeof(Microsoft.Office.Interop.Outlook.Application), "Application");
            Globals.ThisAddIn = this;
            global::System.Windows.Forms.Application.EnableVisualStyles();
            this.InitializeCachedData();
            this.InitializeControls();
            this.InitializeComponents();
            this.InitializeData();
        }
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        protected override void FinishInitialization() {
            this.InternalStartup();
            this.OnStartup();
        }
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        protected override void InitializeDataBindings() {
            this.BeginInitialization();
            this.BindToData();
            this.EndInitialization();
        }
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeCachedData() {
            if ((this.DataHost == null)) {
                return;
            }
            if (this.DataHost.IsCacheInitialized) {
                this.DataHost.FillCachedData(this);
            }
        }
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeData() {
        }
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private void BindToData() {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void StartCaching(string MemberName) {
            this.DataHost.StartCaching(this, MemberName);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void StopCaching(string MemberName) {
            this.DataHost.StopCaching(this, MemberName);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private bool IsCached(string MemberName) {
            return this.DataHost.IsCached(this, MemberName);
        }
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private void BeginInitialization() {
            this.BeginInit();
            this.CustomTaskPanes.BeginInit();
        }
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private void EndInitialization() {
            this.CustomTaskPanes.EndInit();
            this.EndInit();
        }
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeControls() {
            this.CustomTaskPanes = ((Microsoft.Office.Tools.CustomTaskPaneCollection)(Globals.Factory.CreateCustomTaskPaneCollection(null, null, "CustomTaskPanes", "CustomTaskPanes", this)));
        }
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeComponents() {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private bool NeedsFill(string MemberName) {
            return this.DataHost.NeedsFill(this, MemberName);
        }
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        protected override void OnShutdown() {
            this.CustomTaskPanes.Dispose();
            base.OnShutdown();
        }
        #endregion

        private void ConnectAkinClient()
        {
            //Initially connect to the service so that also the client id of the desktop app can be pulled when it starts.
            Thread.Sleep(TimeSpan.FromSeconds(2));

            akinClient = new ClientProxy(ClientServiceType.Outlook, ClientServiceInstanceIdChangedHandler);
  
            CheckNewCacheFileNeeded();

        }


    }
}
