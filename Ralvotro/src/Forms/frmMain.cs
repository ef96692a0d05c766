/*
 * Main form that wires the window into shared static managers, global mouse hooks, a message
 * filter and the engine's scan callbacks, then lays out its own status area and sizes itself on
 * load. The constructor runs first: it sets taskbar visibility, which the fling and mouse managers
 * read, and it registers the single-instance "show me" signal, creates the UI and background
 * timers, and fills the list of search methods. Load runs after that. It sets menu visibility from
 * activation and global flags and swaps in a custom progress bar beside the status picture box.
 * Engine code calls back in through the public handlers to record activity ticks and to show
 * transient or modal messages. Two chained UI timers turn a pending result-tab label first into a
 * shown tab and then into the committed selection.
 */
using DorneRix.Ralvotro.CommonOperationsAndControls;
using DorneRix.Ralvotro.CommonOperationsAndControls.MouseKeyboard;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.Engine;
using DorneRix.Ralvotro.Engine.AutomatedScan;
using DorneRix.Ralvotro.Engine.Data;
using DorneRix.Ralvotro.Engine.ProductManagement;
using DorneRix.Ralvotro.WCFSharedContracts;
using DorneRix.DynamicProcessing;
using System;
using System.Threading;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DorneRix.Ralvotro.Forms
{
    /// <summary>
    /// Entry point class for Focus Search.
    /// </summary>
    public partial class frmMain : RalvotroFormBase
    {
        #region CNST
        private const long FlingDragTicksThreshold = 2000000;
        private const string FindTopicLabel = "Search Topics and Items";
        /// <summary>
        /// Intervals in milliseconds. The three int values feed System.Windows.Forms.Timer, which
        /// ticks on the UI thread, and the two double values feed System.Timers.Timer, whose
        /// Elapsed runs on a thread-pool thread.
        /// </summary>
        private const int FocusFilterRecentTimerInterval = 400;
        private const int MenuTempSelectTimerInterval = 400;
        private const int MenuCommitSelectTimerInterval = 400;       
        private const int MenusCloseTimerInterval = 1000;        
        private const double SearchTimerInterval = 260;
        private const double ScanUnPauseTimerInterval = 3000;

        private const string NewDatabaseLabel = "New Database Name";
        private const string FullNameSearchLabel = "Full Name or Keyword Search";
        private const string FirstNameSearchLabel = "First Name Search";
        private const string LastNameSearchLabel = "Last Name Search";
        private const string EmailAddressSearchLabel = "Email Address Search";
        private const string AddressLinesSearchLabel = "Address Lines Search";
        private const string CitySearchLabel = "City Search";
        private const string PostalSearchLabel = "ZIP Search";
        private const string PhoneSearchLabel = "Phone Search";

        [DllImport("user32.dll")]
        private static extern int FindWindow(string ClassName, string WindowName);
        [DllImport("User32.dll")]
        private static extern int SetForegroundWindow(int hWnd);
        [DllImport("user32.dll")]
        static extern void mouse_event(uint dwFlags, uint dx, uint dy, uint dwData, IntPtr dwExtraInfo);
        // Mouse actions
        private const uint MOUSEEVENTF_LEFTDOWN = 0x02;
        private const uint MOUSEEVENTF_LEFTUP = 0x04;
        private const int WM_QUERYENDSESSION = 0x0011;
                
        public static frmMain MainForm = null; // for calls from form objects back to this object
        #endregion

        #region VARS

        // run time control
        private volatile bool shuttingDown = false;
        private bool searching = false;
        private bool activateRun = false;
        private bool noPromptOnShutdown = false;
        private volatile bool interruptHoverSuggest = false;
        /// <summary>
        /// Holds DateTime.Now.Ticks (100-nanosecond units) from the last recorded activity. It is
        /// written by NotifyScanActivityHandler and handed back raw by
        /// GetLastUIActivityTicksHandler.
        /// </summary>
        private long lastMouseMoveTicks = 0;
        private BusyWithOperationForm busyWithOperationFrm = null;
        private volatile bool cancelBusyOperationForm = false;

        private string appStatusText = String.Empty;
        private string prevAppStatusText = String.Empty;
        private bool loading = false;
        /// <summary>
        /// Capacity 4 matches the four search delegates that the constructor adds: names, content,
        /// e-mail to/from, then keyword tags.
        /// </summary>
        private List<SearchTypeDelegate> searchTypeMethodsList = new List<SearchTypeDelegate>(4);        
        private int originalSplitContainerVerticalSplitterLoc = -1;
        private bool appIsClosing = false;
        private bool reloadingForm = false;
        /// <summary>
        /// Starts empty and takes the form's real bounds in Load, before any custom controls are
        /// built.
        /// </summary>
        private Rectangle previousBounds = new Rectangle(0,0,0,0);
        private HoverSuggestionsForm suggestHover = null;
        private HoverSuggestionsForm additionalSuggestHover1 = null;
        private HoverSuggestionsForm additionalSuggestHover2 = null;
        private int suggestHoverSeparation = 5;       
        private  Color  mainBackgroundColor = Color.FromArgb( 236, 241, 255 );
        private System.Windows.Forms.Timer focusFilterRecentOpenMenuTimer = null;
        private Point focusFilterRecentMouseEnterPos = new Point(0, 0);
        private Label focusFilterRecentTimerShowLabel = null;
        private System.Windows.Forms.Timer menuTempSelectTimer = null;
        private System.Windows.Forms.Timer menuCommitSelectTimer = null;
        private System.Windows.Forms.Timer MenuCloseTimer = null;
        private Color recentItemsNonSelBackColor = Color.FromArgb(106, 166, 247);
        private FocusAreaForm focusAreaForm = null;
        private RecentForm recentItemsForm = null;
        private FiltersForm filtersForm = null;
        private ScanItemsForm manualScanForm = null;
        private System.Timers.Timer searchTimer = null;
        private System.Timers.Timer scanUnPauseTimer = null;
        private KeyEventArgs keyDownArgs = null;
        /// <summary>
        /// Two-stage tab selection: labelToSelect holds the pending label, and selectedLabel takes
        /// it only after the commit timer fires.
        /// </summary>
        private Label selectedLabel = null;
        private Label labelToSelect = null;
        /// <summary>
        /// Capacity 4, matching the four result labels and the four result panel controls.
        /// </summary>
        private List<Label> tabResults = new List<Label>(4);
        private List<TopicsItemsSplitPanelControl> resultPaneControls = new List<TopicsItemsSplitPanelControl>(4);       
        private ToolTip toolTip = new ToolTip();
        private Point currMousePos = new Point( 0, 0 );
        private TopicsItemsSplitPanelControl nameSearchResultsControl = null;
        private TopicsItemsSplitPanelControl contentSearchResultsControl = null;
        private TopicsItemsSplitPanelControl emailToFromSearchResultsControl = null;
        private TopicsItemsSplitPanelControl keyWordSearchResultsControl = null;
        private TopicsItemsSplitPanelControl searchResultControlToMakeVisible = null;        
        private volatile int searchCompletedCount = 0;

        private ItemsListControl unscheduledTodoItemsQuickControl = null;
        private ItemsListControl todayToDoItemsControl = null;
        private ItemsListControl thisWeekToDoItemsControl = null;
        private ItemsListControl nextWeekToDoItemsControl = null;
        private ItemsListControl overdueToDoItemsQuickControl = null;
        private ItemsListControl specificDayToDoItemsControl = null;
        private ItemsListControl unscheduledTodoItemsCalendarControl = null;
        private ItemsListControl overdueToDoItemsCalendarControl = null;
        private ItemsListControl personOrgListControl = null;
        private bool populatingMenuControls = false;
        private ClipboardListener clipboardListener = null;
        private ClipboardVocabHandlerForm genericClipboardListener = null;
        private bool clipboardHandlerClicked = false;
        private bool genericClipboardListenerClicked = false;
        private MouseMoveFormMessageFilter mouseMoveMessageFilter = null;

        #endregion

        #region CONTROLS
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Button btnSearch;
        public System.Windows.Forms.TextBox txtFindTopics;
        private System.Windows.Forms.Button btnBrowse;
        private System.Windows.Forms.Label lblKeywordResults;
        private System.Windows.Forms.Label lblEmailResults;
        private System.Windows.Forms.Label lblContentResults;
        private System.Windows.Forms.Label lblNameResults;
        private System.Windows.Forms.Label lblRecentItems;
        private System.Windows.Forms.MenuStrip menuStripMain;
        private System.Windows.Forms.ToolStripMenuItem settingsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem testModeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem scanForNewFilesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem optionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem shutdownEndsTheAKinProcessToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem viewDocumentationOnlineToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem checkForUpdatesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem activateTheProductToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem activateUpgradeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem buyProToolStripMenuItem;
        private System.Windows.Forms.ImageList smallImagesList;
        private System.Windows.Forms.ImageList menuImagesList;
        private System.Windows.Forms.ImageList imageListBrowse2;
        private System.Windows.Forms.Panel panelResults;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        public System.Windows.Forms.RichTextBox rtfToPlainText;
        private System.Windows.Forms.Button btnAddSearchSource;
        private System.Windows.Forms.TextBox txtMouseY;
        private System.Windows.Forms.TextBox txtMouseX;
        private System.Windows.Forms.ComboBox cmbSearchSource;
        public System.Windows.Forms.PictureBox pictureBoxAppStatus;
        public System.Windows.Forms.Button btnFilter;
        public System.Windows.Forms.PictureBox searchingGif1;
        public System.Windows.Forms.PictureBox searchingGif4;
        public System.Windows.Forms.PictureBox searchingGif3;
        public System.Windows.Forms.PictureBox searchingGif2;
        private System.Windows.Forms.ToolStripMenuItem troubleshootingTopicsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem windows8AndMSOffice2013ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem hangsWhenClickingDocumentToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem applicationCrashesOrWontStartToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem outlookHangsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem autoupdateNotWorkingToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fuzzyContentNotIndexingOnAllSupportedFileTypesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem privateCloudSettingsToolStripMenuItem;
        private System.Windows.Forms.Panel panelMenuButtons;
        private System.Windows.Forms.ToolStripMenuItem openPlaylistToolStripMenuItem;
        private System.Windows.Forms.Label lblEmailSubLabel;
        private System.Windows.Forms.ToolStripMenuItem scanSettingsNewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem directoryCompareToolToolStripMenuItem;
        public System.Windows.Forms.Button btnDeepSearch;
        private System.Windows.Forms.Panel panelBusyWithOperation;
        private System.Windows.Forms.Label lblOperationHeader;
        private System.Windows.Forms.Label lblOperationMessage;
        public System.Windows.Forms.PictureBox loadingGIF;
        #endregion

        #region PROPERTIES
        public TopicsItemsSplitPanelControl NameSearchResultsControl
        {
            get { return nameSearchResultsControl; }
            set { nameSearchResultsControl = value; }
        }

        public long LastMouseMoveTicks
        {
            get { return lastMouseMoveTicks; }
            set { lastMouseMoveTicks = value; }
        }

        /// <summary>
        /// Backed by a volatile field, so a value set on one thread is seen by the check inside the
        /// Invoke lambda, which runs on the UI thread.
        /// </summary>
        public bool ShuttingDown
        {
            get { return shuttingDown; }
            set { shuttingDown = value; }
        }

        public string AppStatusText
        {
            get { return appStatusText; }
            set { appStatusText = value; }
        }

        public bool AppIsClosing
        {
            get { return appIsClosing; }
            set { appIsClosing = value; }
        }

        /// <summary>
        /// Setting this always detaches the scan-completed and scan-progress handlers from the
        /// ScanManager singleton, whether the new value is true or false. The ShowMe signal is
        /// detached only when reloading is set to true while the form is hidden from the taskbar,
        /// the same case in which the constructor attached it.
        /// </summary>
        public bool ReloadingForm
        {
            get { return reloadingForm; }
            set
            {
                reloadingForm = value;

                if ((reloadingForm == true) && (ShowInTaskbar == false))
                {                   
                    ShowWindowNotifier.ShowNotifier -= ShowMe;
                }

                ScanManager manager = ScanManager.Instance;
                manager.ScanCompletedCallBack -= ScanCompletedHandler;
                // The progress object comes from the same singleton, so this detaches the handler
                // that drives the progress bar on this form.
                ProgressOfProcess prog = ScanManager.Instance.ScanProgress;
                prog.UpdateScanProgressCallBack -= UpdateScanProgressHandler;
            }
        }

        public bool WebClipboardListenerClicked
        {
            get { return clipboardHandlerClicked; }
            set { clipboardHandlerClicked = value; }
        }

        public bool GenericClipboardListenerClicked
        {
            get { return genericClipboardListenerClicked; }
            set { genericClipboardListenerClicked = value; }
        }

        public bool CancelBusyOperationFrom
        {
            get { return cancelBusyOperationForm; }
            set { cancelBusyOperationForm = value; }
        }

        /// <summary>
        /// Load replaces progressBar1 with a new CustomProgressBar, so a reference read before Load
        /// points at the designer-created bar.
        /// </summary>
        public ProgressBar ProgressBar1 { get => progressBar1; set => progressBar1 = value; }
        #endregion

        /// <summary>
        /// Moves the cursor to the given screen point and injects a left button down and up. The dx
        /// and dy values are zero and no move flag is passed, so the click lands wherever
        /// Cursor.Position has just placed the pointer.
        /// </summary>
        public static void SendClick(Point location)
        {
            Cursor.Position = location;
            try
            {
                mouse_event(MOUSEEVENTF_LEFTDOWN, 0, 0, 0, IntPtr.Zero);
                mouse_event(MOUSEEVENTF_LEFTUP, 0, 0, 0, IntPtr.Zero);
            }
            catch (Exception ex) when (ex is EntryPointNotFoundException || ex is DllNotFoundException)
            {
                // Mono: no user32 to inject the click; the window keeps its own focus.
            }
        }

        #region EVENTS

        /// <summary>
        /// Initializes the FocusSearch Form.
        /// </summary>
        public frmMain(bool showAppInTaskBar)
        {
            // Taskbar visibility is set before InitializeComponent and copied into the static
            // fling and mouse managers, so every menu they open later uses the same setting.
            this.ShowInTaskbar = showAppInTaskBar;
            FlingControlManager.ShowInTaskBar = this.ShowInTaskbar; // let all fling menus know properties and location to set
            GlobalMouseHandler.ShowInTaskBar = this.ShowInTaskbar; // let all fling menus know properties and location to set

            InitializeComponent();

            // Only a form hidden from the taskbar listens for the show signal. The notifier is
            // started only if it is not already running, so re-creating this form does not start
            // it a second time.
            if (this.ShowInTaskbar == false) // if minimized, allow singal from new instance to pop me to top and activate
            {                
                ShowWindowNotifier.ShowNotifier += new ShowWindowNotifier.ShowWindowDelegate( ShowMe );
                if (ShowWindowNotifier.GetIsRunning() == false)
                    ShowWindowNotifier.Start();
            }

            SetMainFormControlsBackground();          

            // The global hook is installed before the handler is initialized and subscribed. The
            // handler receives the data access instance and the topic and item selection callbacks
            // that route global mouse actions back into this form.
            GlobalMouseKeyboardHooker.HookToGlobalMouseEvents();
            // intialize the command handler (aka the other part of this app).
            
            GlobalMouseHandler.Instance.InitializeGlobalMouseHandler(DataAccess.Instance, SetSelectedTopic, SetSelectedItem, AkinWCFService.GetRegisteredOpenItems, false, true, this);
          
            SubscribeGlobalMouseHandler();


            // The static back-reference is set only here, so it always points at the most recently
            // constructed main form.
            MainForm = this;

            // timers
            focusFilterRecentOpenMenuTimer = new System.Windows.Forms.Timer();
            // These Windows Forms timers are created stopped and tick on the UI thread, so their
            // handlers can touch controls directly. Each handler here stops its timer first, which
            // makes every start a single 400 ms delay.
            focusFilterRecentOpenMenuTimer.Interval = FocusFilterRecentTimerInterval;
            focusFilterRecentOpenMenuTimer.Tick += new EventHandler(focusFilterRecentMenuTimer_Tick);

            menuTempSelectTimer = new System.Windows.Forms.Timer();
            menuTempSelectTimer.Interval = MenuTempSelectTimerInterval;
            menuTempSelectTimer.Tick += new EventHandler(menuTempSelectTimer_Tick);

            menuCommitSelectTimer = new System.Windows.Forms.Timer();
            menuCommitSelectTimer.Interval = MenuCommitSelectTimerInterval;
            menuCommitSelectTimer.Tick += new EventHandler(menuCommitSelectTimer_Tick);

            MenuCloseTimer = new System.Windows.Forms.Timer();
            MenuCloseTimer.Interval = MenusCloseTimerInterval;
            MenuCloseTimer.Tick += new EventHandler(MenuCloseTimer_Tick);

            // These System.Timers timers are also created stopped, and their Elapsed handlers run
            // off the UI thread, so any control access there has to be marshalled.
            searchTimer = new System.Timers.Timer();
            searchTimer.Interval = SearchTimerInterval;
            searchTimer.Elapsed += new System.Timers.ElapsedEventHandler(searchTimer_Elapsed);

            scanUnPauseTimer = new System.Timers.Timer();
            scanUnPauseTimer.Interval = ScanUnPauseTimerInterval;
            scanUnPauseTimer.Elapsed += new System.Timers.ElapsedEventHandler(scanUnPauseTimer_Elapsed);            

            // ToolTip settings
            // Mono's tooltip timer takes no 0 interval: there the tooltip keeps its default time.
            toolTip.AutoPopDelay = GlobalFormOperations.RunningOnMono ? 5000 : 0;
            // With all three delays at zero and ShowAlways set, tooltips appear at once, even when
            // the form is not active.
            toolTip.InitialDelay = 0;
            toolTip.ReshowDelay = 0;
            toolTip.ShowAlways = true;  

            GlobalFormOperations.MainForm = this;

            // With an activated upgrade, the plain activation item is hidden, and the upgrade item
            // is shown only when encapsulation is not suspended. In every other status both items
            // keep their designer visibility.
            if (ProductActivation.CheckActivationStatus() == ActivationStatus.UpgradeIsActivated)
            {                
                activateTheProductToolStripMenuItem.Visible = false;
                if (GlobalsAkin.SuspendEncapsulation  == false)
                {
                    activateUpgradeToolStripMenuItem.Visible = true;
                }
            }

            // Application-wide filter: it sees mouse-move messages for every window on this
            // thread's message loop before they are dispatched, not only messages for this form.
            mouseMoveMessageFilter = new MouseMoveFormMessageFilter();
            mouseMoveMessageFilter.MouseMoved += new MouseMovedMessageEvent(mouseMoveMessageFilter_TheMouseMoved);
            Application.AddMessageFilter(mouseMoveMessageFilter);

            base.FormTitle = "RALVOTRO Desktop HyperSearch";
            
           
            // The order of adding fixes each search type's index in the list: names 0, content 1,
            // e-mail 2, keyword tags 3.
            searchTypeMethodsList.Add(SearchNames);
            searchTypeMethodsList.Add(SearchContent);
            searchTypeMethodsList.Add( SearchEmailToFrom );
            searchTypeMethodsList.Add(SearchKeywordTags);

            // Clicks on the header or title text move focus to the name-results label, which takes
            // focus away from the search box.
            panelHeader.MouseClick += new MouseEventHandler(panelHeader_MouseClick);
            base.lblFormTitle.MouseClick += new MouseEventHandler(lblFormTitle_MouseClick);

            // The extra search-source button and the scan-settings menu item appear only when
            // GrabProxy is set.
            if (GlobalsAkin.GrabProxy == true)
            {
                btnAddSearchSource.Visible = true;
                scanSettingsNewToolStripMenuItem.Visible = true;
            }
        }

        /// <summary>
        /// Called by the scan engine as well as for UI activity. It stamps the current ticks into
        /// the same field the mouse filter updates.
        /// </summary>
        public void NotifyScanActivityHandler()
        {
            this.lastMouseMoveTicks = System.DateTime.Now.Ticks; // record for last activity.
        }

        /// <summary>
        /// Returns the raw tick value. The caller compares it with the current time and decides
        /// what to do.
        /// </summary>
        public long GetLastUIActivityTicksHandler()
        {
            return this.lastMouseMoveTicks; // not read by scan, compared with current and
                                            // acted on by scan.	         
        }


        /// <summary>
        /// Invoke blocks the calling engine thread until the UI thread has run the lambda. The
        /// shutdown check runs inside the lambda, so no transient message is created once
        /// ShuttingDown is true. The message is placed using the status panel's screen location and
        /// a zero size.
        /// </summary>
        public void SendMessageTransientToUIFromEngineHandler(string message, int suggestedDisplayTimeInMilliseconds, int suggestedInitialWidth)         
        {            
            this.Invoke(new MethodInvoker(() => 
            {
                if (this.ShuttingDown == false)
                    new MessageTransient(message, suggestedDisplayTimeInMilliseconds, GetAppStatusPanelScreenLocation(), new System.Drawing.Size(0, 0) );
            }
            ));
            
       
        }

        /// <summary>
        /// Unlike the transient handler, this does not go through Invoke. The message object is
        /// created on whichever thread calls the method.
        /// </summary>
        public void SendUIMessageToUserFromEngineHandler(string title, string message)
        {
            new UserMessage(title, message, true, false);
        }



        /// <summary>
        /// Same focus move as the header click, for clicks that land on the title label.
        /// </summary>
        void lblFormTitle_MouseClick(object sender, MouseEventArgs e)
        {
            lblNameResults.Focus();
        }

        void panelHeader_MouseClick(object sender, MouseEventArgs e)
        {
            lblNameResults.Focus();
        }

  

        /// <summary>
        /// Final stage: 400 ms after the tab was shown, the pending label becomes selectedLabel. If
        /// labelToSelect has been cleared by then, the previous selection stays.
        /// </summary>
        private void menuCommitSelectTimer_Tick(object sender, EventArgs e)
        {
            menuCommitSelectTimer.Stop();
            if (labelToSelect != null)
            {
                selectedLabel = labelToSelect;
            }
        }

        /// <summary>
        /// First stage: after 400 ms the pending tab is shown, and then the commit timer starts. A
        /// label set when this timer starts is committed about 800 ms later, 400 ms to show it plus
        /// 400 ms to commit it.
        /// </summary>
        private void menuTempSelectTimer_Tick(object sender, EventArgs e)
        {
            menuTempSelectTimer.Stop();
            if (labelToSelect != null)
            {
                SelectResultTab( labelToSelect );
                menuCommitSelectTimer.Start();                
            }
        }

        private void frmMain_Load(object sender, EventArgs e)
        {
            // Saved before any layout changes, so there are bounds to resize from if a resize
            // request arrives while the form is still busy.
            previousBounds = this.Bounds; // in case they are flinging form when system is busy and it will notify this form to resize to grid             

            // Subscribed in Load rather than the constructor, so the exit cleanup is attached only
            // for a form that has actually loaded.
            Application.ApplicationExit += Application_ApplicationExit; // hook to cleanup any engine processes.

            // True only while the custom controls, contents and progress bar are built, so
            // handlers that check it can tell setup changes apart from user changes.
            loading = true;            

            // The buy item shows when encapsulation is not suspended. The private cloud item needs
            // both suspended encapsulation and GrabProxy.
            if (GlobalsAkin.SuspendEncapsulation == false)
            {
                buyProToolStripMenuItem.Visible = true;                
            }

            if (GlobalsAkin.SuspendEncapsulation && GlobalsAkin.GrabProxy)
            {
                privateCloudSettingsToolStripMenuItem.Visible = true;
            }

            // The menu check mirrors the data manager's test-subdirectory flag at load time. It
            // does not write to that flag.
            if (DataManager.Instance.UseTestFileScanSubDirectory == true)
            {
                testModeToolStripMenuItem.Checked = true;
            }
            else
            {                
                testModeToolStripMenuItem.Checked = false;
            }

            // The custom controls are created before their contents are set, because
            // SetControlContents fills controls that LoadCustomControls creates.
            LoadCustomControls();            
            LoadToDoControls();
            SetControlContents();

            // The new bar replaces the designer field. It is added to panelFormBody and brought to
            // the front, so it draws over the status picture area.
            progressBar1 = new CustomProgressBar();

            progressBar1.ForeColor = Color.FromArgb(103, 145, 201);
            progressBar1.BackColor = Color.FromArgb(174, 202, 232 );
            progressBar1.Maximum = 100;
            progressBar1.Value = 0;

            panelFormBody.Controls.Add(progressBar1);
            progressBar1.BringToFront();
            // The bar is 157 by 10 pixels and sits 2 pixels to the right of the status picture box
            // and 8 pixels below its top edge. For example, a picture box at (600, 20) with width
            // 200 puts the bar at (802, 28).
            progressBar1.Size = new Size(157, 10);
            progressBar1.Location = new Point
                (pictureBoxAppStatus.Location.X + pictureBoxAppStatus.Width + 2,
                pictureBoxAppStatus.Location.Y + 8);

            // Hidden until scan progress is reported, with a range of 0 to 100 so progress values
            // map directly to percent.
            progressBar1.Visible = false;            
            progressBar1.Style = ProgressBarStyle.Continuous;

            // Anchoring to the right and top keeps the bar at a fixed distance from the right edge
            // when the window resizes.
            progressBar1.Anchor = AnchorStyleComposites.RightTopAnchor;

            // Filter changes broadcast from other forms reach this form through
            // FiltersChangedHandler from now on.
            GlobalFormOperations.FiltersChangedBroadCast += FiltersChangedHandler;

            
            // Sets the status picture box's X so that it ends 2 pixels to the left of the bar,
            // keeping the two next to each other.
            pictureBoxAppStatus.Location = new Point(progressBar1.Location.X - (pictureBoxAppStatus.Width + 2), pictureBoxAppStatus.Location.Y);
            loading = false;
            
            SetToolTips();

            // The default size is 1050 by 500. If the primary screen's working area is 1024 pixels
            // wide or less, the width drops to 950, and the form is then centered.
            this.Width = 1050;
            this.Height = 500;

            if (Screen.PrimaryScreen.WorkingArea.Width <= 1024 )
            {
                this.Width = 950;
            }

            this.CenterToScreen();

            // Mono draws the menu headers in a wider font than Windows: the status picture starts
            // after the last header, so that it lies over none of them.
            int menuHeadersEnd = menuStripMain.Items[menuStripMain.Items.Count - 1].Bounds.Right;
            if (pictureBoxAppStatus.Left < menuHeadersEnd) pictureBoxAppStatus.SetBounds(menuHeadersEnd, pictureBoxAppStatus.Top, pictureBoxAppStatus.Right - menuHeadersEnd, pictureBoxAppStatus.Height);
        }

        #endregion

        /// <summary>
        /// Draws appStatusText in a 7-point font on the status picture box, 4 pixels down. X is the
        /// box width minus the measured text width minus 30, so the text ends 30 pixels from the
        /// right edge. For example, a width of 200 and text 120 pixels wide gives an X of 50.
        /// </summary>
        void pictureBoxMenu_Paint(object sender, PaintEventArgs e)
        {
            using (System.Drawing.FontFamily lclFamily = new System.Drawing.FontFamily("Microsoft Sans Serif"))
            using (System.Drawing.Font lclFont = new System.Drawing.Font(lclFamily, 7))
            {
                Size lclTextSize = e.Graphics.MeasureString(appStatusText, lclFont).ToSize();
                TextRenderer.DrawText(e.Graphics, appStatusText, lclFont, new Point(pictureBoxAppStatus.Width - (lclTextSize.Width + 30), 4), Color.FromArgb(49, 80, 172));
            }
        }

    }
}
