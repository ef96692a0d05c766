// The add-in's start, which the first commit lacks: its fields, and ThisAddIn_Startup, which creates the add-in's
// query service with its handlers, starts the client of the desktop program's service (whose registration hosts the
// query service, see ClientServiceInstanceIdChangedHandler), subscribes Outlook's events and shows the top pane.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;
using Outlook = Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Core;

using DorneRix.Ralvotro.Client;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.WCFOutlookService;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace OutlookAddIn
{
    public sealed partial class ThisAddIn
    {
        /// <summary>
        /// Title of each explorer's top pane. ShowRalvotroTopTaskPane finds an existing pane by it,
        /// and ThisAddIn_Shutdown passes it to ProcessStarter.IsProcessRunning.
        /// </summary>
        private const string TopPaneControlName = "Ralvotro";
        /// <summary>
        /// Height of the top pane, which CreateExplorerTopTaskPane docks at the top and does not
        /// let the user move.
        /// </summary>
        private const int TopTaskPaneMinHeight = 28;
        /// <summary>
        /// Milliseconds between flushes of newEmailsQueue. The elapsed handler stops the timer
        /// while it writes and restarts it afterwards, so each interval counts from the end of a
        /// write.
        /// </summary>
        private const double writeNewEmailsTimerInterval = 5000;

        /// <summary>
        /// OpenSearchAndSuggestForInspector matches pane titles against this before it adds a new
        /// search pane to an inspector.
        /// </summary>
        public readonly string AkinSearchAndSuggestPaneTitle = "Ralvotro Search and Suggest";

        /// <summary>
        /// Created on a worker thread about two seconds after startup, so it is null until then.
        /// </summary>
        private ClientProxy akinClient;
        private QueryService outlookQueryService;
        /// <summary>
        /// Replaced whenever the service address changes and after a failed reopen on fault. Its
        /// Opened and Closed handlers keep outlookEndPointIsOpened and
        /// akinClient.OutlookServiceHostListening in step.
        /// </summary>
        private ServiceHost queryServiceHostOutlook;
        private string serviceEndpointAddress;
        private bool outlookEndPointIsOpened;

        /// <summary>
        /// WriteContentRecordToFileSingle appends single records here for new and sent emails.
        /// </summary>
        private readonly string contentFilePathOut = GlobalsAkin.AkinDataDirectoryPath + "\\OLCONTDMP.akn";
        /// <summary>
        /// The cache build writes here first. Only after a full, uncancelled pass is it moved to
        /// contentFilePathOutReady.
        /// </summary>
        private readonly string contentFilePathOutTemp = GlobalsAkin.AkinDataDirectoryPath + "\\OLCONTDMPTEMP";
        private readonly string contentFilePathOutReady = GlobalsAkin.AkinDataDirectoryPath + "\\OLCONTDMPREADY";
        /// <summary>
        /// The timer appends queued emails here. If any stored record fails to read back, the file
        /// is rewritten from the records that did read.
        /// </summary>
        private readonly string newEmailFilePath = GlobalsAkin.AkinDataDirectoryPath + "\\NMAIL.akn";
        private System.Timers.Timer writeNewEmailsTimer;
        /// <summary>
        /// Application_NewMailEx enqueues and WriteAllNewEmailsToFile dequeues, both under lockObj,
        /// because they run on different threads.
        /// </summary>
        private readonly Queue<EmailItemAkin> newEmailsQueue = new Queue<EmailItemAkin>();
        private readonly object lockObj = new object();

        /// <summary>
        /// InterruptItemScan cancels this source and then replaces it, so scans started afterwards
        /// get a fresh token.
        /// </summary>
        private CancellationTokenSource indexingCancelTokenSource = new CancellationTokenSource();
        /// <summary>
        /// While this is true, every Initiate method answers ServiceBusy instead of starting a
        /// scan.
        /// </summary>
        private bool outlookScanInProgress;
        /// <summary>
        /// True during the cache build. The new-mail and sent-mail handlers skip their work while
        /// it is set.
        /// </summary>
        private bool runningBulkContentOutput;
        private string scanInProgressMessage;
        private string scanProgressMessage;
        private int totalScanCount;
        /// <summary>
        /// Term limit passed to ParseContentForIndexing, where zero or less keeps all terms. A
        /// cache build overwrites it with the requested value.
        /// </summary>
        private int getTopNTerms = 500;
        /// <summary>
        /// Comma-joined account user names, rebuilt by the cache build and the calendar scan.
        /// CreateAkinEventItem checks appointment organizers against it.
        /// </summary>
        private string currUsers = String.Empty;
        private string currAddresses = String.Empty;

        /// <summary>
        /// ThisAddIn_SelectionChange shows, activates and hides this form on each selection change.
        /// </summary>
        private Form frmHack;
        /// <summary>
        /// AddContentItem reuses this box to turn rich-text mail bodies into plain text.
        /// </summary>
        private RichTextBox rtfBox;
        /// <summary>
        /// Kept in a field so the Items object whose ItemAdd event is subscribed stays referenced.
        /// </summary>
        private Outlook.Items sentItems;
        private Office.CommandBar menuBar;
        private object missing = System.Type.Missing;

        public int TopPaneInstCount;

        internal QueryService OutlookQueryService
        {
            get { return outlookQueryService; }
        }

        public InfoObjectRalvotro SelectedAkinTopic { get; set; }

        public InfoObjectRalvotro SelectedAkinItem { get; set; }

        private void ThisAddIn_Startup(object sender, System.EventArgs e)
        {
            // A single catch covers every step, so a failure leaves the later steps undone and is
            // only traced.
            try
            {
                frmHack = new Form();
                rtfBox = new RichTextBox();

                #region Query Service the Desktop Program Calls
                // The handlers are set before any host exists.
                // ClientServiceInstanceIdChangedHandler opens the host later, once the client
                // reports an address.
                outlookQueryService = new QueryService(this.Application.ActiveExplorer(), this.Application);
                outlookQueryService.InitiateOutlookItemsContentFileOutputHandler = InitiateOutlookItemsContentFileOutput;
                outlookQueryService.InitiateContactsScanIndexingHandler = InitiateContactsScanIndexing;
                outlookQueryService.InitiateTasksScanIndexingHandler = InitiateTasksScanIndexing;
                outlookQueryService.InitiateNotesScanIndexingHandler = InitiateNotesScanIndexing;
                outlookQueryService.InitiateCalendarScanIndexingHandler = InitiateCalendarScanIndexing;
                outlookQueryService.InitiateEmailScanIndexingHandler = InitiateEmailScanIndexing;
                outlookQueryService.InterruptOutlookItemScanHandler = InterruptItemScan;
                outlookQueryService.SignalAkinServicePresenceHandler = SignalAkinServicePresence;
                outlookQueryService.AppOperationCreateContactItemHandler = CreateContactItemInOutlook;
                outlookQueryService.SelectedAkinTopicSelectionHandler = SetSelectedAkinTopic;
                outlookQueryService.SelectedAkinItemSelectionHandler = SetSelectedAkinItem;
                #endregion

                #region Outlook Events
                this.Application.NewMailEx += new Outlook.ApplicationEvents_11_NewMailExEventHandler(Application_NewMailEx);
                this.Application.NewMail += new Outlook.ApplicationEvents_11_NewMailEventHandler(Application_NewMail);
                this.Application.ItemSend += new Outlook.ApplicationEvents_11_ItemSendEventHandler(Application_ItemSend);
                ((Outlook.ApplicationEvents_11_Event)this.Application).Quit += new Outlook.ApplicationEvents_11_QuitEventHandler(ThisAddIn_Quit);
                // Only the explorer active at startup gets this handler. Explorers_NewExplorer
                // gives new explorers a top pane but no selection handler.
                this.Application.ActiveExplorer().SelectionChange += new Outlook.ExplorerEvents_10_SelectionChangeEventHandler(ThisAddIn_SelectionChange);
                this.Application.Explorers.NewExplorer += new Outlook.ExplorersEvents_NewExplorerEventHandler(Explorers_NewExplorer);
                sentItems = this.Application.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderSentMail).Items;
                sentItems.ItemAdd += new Outlook.ItemsEvents_ItemAddEventHandler(SentItemsFolder_ItemAdd);
                SystemEvents.PowerModeChanged += new PowerModeChangedEventHandler(SystemEvents_PowerModeChanged);
                #endregion

                writeNewEmailsTimer = new System.Timers.Timer(writeNewEmailsTimerInterval);
                writeNewEmailsTimer.Elapsed += new System.Timers.ElapsedEventHandler(writeNewEmailsTimer_Elapsed);
                writeNewEmailsTimer.Start();

                Task.Factory.StartNew(() => CreateAkinClientAfterDelay());

                // This must come after outlookQueryService is created, because
                // CreateExplorerTopTaskPane adds the pane's topic handler to it.
                CreateExplorerTopTaskPane(this.Application.ActiveExplorer(), TopPaneControlName);
            }
            catch (Exception exc)
            {
                TraceException(exc, "Trapped at Add-in ThisAddIn_Startup", "Unknown Error");
            }
        }
    }
}
