/*
 * Hover preview window for one InfoObjectRalvotro. Load applies the requested location and size,
 * then starts a thread that invokes SetPreviewDisplay back on the UI thread. There the object's
 * kind picks a web page, image, Outlook item, contact table, plain text or shell preview handler
 * view. The slow parts (page reading, image decoding, preview handler creation) run on further
 * background threads and hand results back with Invoke. A System.Timers.Timer closes the form two
 * seconds after the mouse leaves, unless the pointer is back inside or the pinned flag in
 * GlobalFormOperations is set. Size, position, pinned state and the 32-bit previewer flag are
 * shared through GlobalFormOperations.
 */
using DorneRix.Ralvotro.WCFSharedContracts;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.SearchMatch;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.Ralvotro.CommonOperationsAndControls.MouseKeyboard;
using DorneRix.Ralvotro.ProcessManagement;
using DorneRix.Ralvotro.CommonOperationsAndControls.Properties;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    /// <summary>
    /// Shown without activation and created as a tool window, so it can appear over the list or
    /// tree being hovered without taking keyboard focus from it.
    /// </summary>
    public class PreviewHoverForm : Form
    {
        #region Constructors

        /// <summary>
        /// setReferenceControl is the control that gets focus back when the external message
        /// previewer takes over. The constructor dereferences setPreviewObject at once, so it must
        /// not be null here.
        /// </summary>
        public PreviewHoverForm(InfoObjectRalvotro setPreviewObject, IDataAccess setDataAccess, Control setReferenceControl)
        {
            InitializeComponent();

            this.dataAccess = setDataAccess;
            this.referenceControl = setReferenceControl;

            // Any Ralvotro32MSGPreviewer process still running is ended and its flag cleared, so a
            // new preview starts with no external previewer open.
            ProcessStarter.KillProcess("Ralvotro32MSGPreviewer");

            GlobalFormOperations.MSG32PreviewerProcStarted = false;

            this.previewObject = setPreviewObject;
            // A System.Timers.Timer raises Elapsed on a thread-pool thread, which is why
            // closeTimer_Elapsed goes through Invoke before touching the form.
            this.closeTimer = new System.Timers.Timer();
            this.closeTimer.Interval = CloseTimerInterval;
            this.closeTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.closeTimer_Elapsed);

            this.webBrowserPreview.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(this.webBrowserPreview_DocumentCompleted);
            this.webBrowserPreview.Navigating += new WebBrowserNavigatingEventHandler(this.webBrowserPreview_Navigating);

            // Load has not run yet, so Bounds are still the form's creation defaults rather than
            // NewLocation. These two flags compare the mouse against those defaults.
            Point mousePosition = GlobalMouseHandler.Instance.MousePosition;

            if(mousePosition.Y < this.Bounds.Top)
            {
                this.mouseStartedAbove = true;
            }

            if(GlobalMouseHandler.Instance.MousePosition.Y > this.Bounds.Bottom)
            {
                this.mouseStartedBelow = true;
            }

            GlobalMouseKeyboardHooker.MouseMove += this.MouseManager_MouseMove;

            this.toolTip.SetToolTip(this.btnPinned, "Keep the preview window open");

            // Only files, directories and emails get a path tooltip, matching the two cases
            // txtContextPath_DoubleClick acts on.
            if(this.previewObject.IsScannedFile || this.previewObject.IsScannedDir)
            {
                this.toolTip.SetToolTip(this.txtContextPath, "Double-click to open file/dir location");
            }
            else if(this.previewObject.IsEmail)
            {
                this.toolTip.SetToolTip(this.txtContextPath, "Double-click to show the folder/email in Outlook");
            }
        }

        #endregion Constructors

        #region Member Constants

        /// <summary>
        /// Shown in txtPreview together with btnStartOutlook when an Outlook-backed item is hovered
        /// but no OUTLOOK process is found, after any automatic start has been tried.
        /// </summary>
        private const string OutlookNotRunning = "Outlook is not currently running. In order for Outlook item previews to work, Outlook must be running. Please click the 'Start Outlook' button if you wish to start Outlook.";
        /// <summary>
        /// Milliseconds: when the timer fires after 2 seconds, the form closes unless it is pinned
        /// or the pointer is inside Bounds at that moment.
        /// </summary>
        private const int CloseTimerInterval = 2000;
        /// <summary>
        /// A window with WS_EX_NOACTIVATE does not become the foreground window when clicked.
        /// WS_EX_TOOLWINDOW keeps it off the taskbar and the Alt+Tab list.
        /// </summary>
        private const int WS_EX_NOACTIVATE = 0x08000000;
        private const int WS_EX_TOPMOST = 0x00000008;
        private const int WS_EX_TOOLWINDOW = 0x00000080;

        #endregion Member Constants

        #region Member Variables

        private InfoObjectRalvotro previewObject;
        private Control referenceControl;
        /// <summary>
        /// (0, 0) means not set: SetNewLocationAndSize skips newLocation or newSize when either of
        /// its two parts is zero.
        /// </summary>
        private Point newLocation = new Point(0, 0);
        private Size newSize = new Size(0, 0);
        /// <summary>
        /// Cleared when Unload throws, so the Close that FormClosing then calls does not try Unload
        /// a second time.
        /// </summary>
        private bool unloadPreviewHandler = true;
        private System.Timers.Timer closeTimer;
        private IDataAccess dataAccess;
        private ToolTip toolTip = new ToolTip();
        private bool mouseStartedBelow;
        private bool mouseStartedAbove;
        private bool mouseEnteredBounds;
        /// <summary>
        /// Kept as a field so FormClosing and VisibleChanged can abort the page thread. The image
        /// and preview handler threads are started without keeping a reference.
        /// </summary>
        private Thread navigateThread;
        /// <summary>
        /// Created on a background thread and then driven on the UI thread through
        /// txtPreview.Invoke. ResizeEnd resizes it and FormClosing unloads it; it stays null for
        /// every preview that does not use a shell handler.
        /// </summary>
        private IPreviewHandler previewHandler;
        /// <summary>
        /// Volatile so that a read from any thread sees the latest write. It is set true after
        /// DoPreview for PPT and PPTX files, and only the property setter clears it.
        /// </summary>
        private volatile bool isLoadingPreview;
        private volatile bool Outlook32PreviewerOpened = false;
        private IContainer components;
        /// <summary>
        /// Public, and also used as the parent window for the shell preview handler and as the
        /// Invoke target for work started on other threads.
        /// </summary>
        public RichTextBox txtPreview;
        private Label lblViewMore;
        private TextBox txtContextPath;
        private WebBrowser webBrowserPreview;
        private Label lblLoading;
        private TextBox txtCreatedModified;
        private Panel panelDivider;
        public PictureBox imagePreview;
        private Button btnStartOutlook;
        private Button btnPinned;
        private Button btnOpenOutlookItem;
        private Button btnShowOutlookItemLoc;

        #endregion Member Variables

        #region Public Properties

        /// <summary>
        /// One-shot flag consumed by the Move handler. Set it just before moving the form from
        /// code, and that move is not stored as the user's PreviewHoverPosition; the handler then
        /// clears the flag.
        /// </summary>
        public bool MovedAutomatic { get; set; }

        public bool IsLoadingPreview
        {
            get { return this.isLoadingPreview; }
            set { this.isLoadingPreview = value; }
        }

        public bool MouseEnteredBounds
        {
            get { return mouseEnteredBounds; }
            set { mouseEnteredBounds = value; }
        }

        /// <summary>
        /// Show() does not activate the form, which together with WS_EX_NOACTIVATE leaves focus
        /// where the user was hovering.
        /// </summary>
        protected override bool ShowWithoutActivation
        {
            get
            {
                return true;
            }
        }

        protected override CreateParams CreateParams
        {
            get
            {
                // CreateParams is read when the window handle is created, so these styles apply
                // only to a handle created after this point.
                CreateParams createParams = base.CreateParams;
                createParams.ExStyle |= WS_EX_NOACTIVATE;
                createParams.ExStyle |= WS_EX_TOOLWINDOW;
                GlobalFormOperations.KeepPopupFromWindowManager(createParams); // (it closed the item menu a right-click then opened under Mono)

                return createParams;
            }
        }

        // Sets the location of the form, overwrites the location of the Form.Location property
        public Point NewLocation
        {
            get { return this.newLocation; }
            // Storing the value also shows the form when previewObject is set and the form is not
            // disposed. The first Show raises Load, which applies the stored location, so set
            // NewSize before NewLocation for both to take effect. Load runs once, so later sets of
            // NewLocation only store the value and call Show again, without moving the form.
            set 
            { 
                this.newLocation = value;

                if (this.previewObject != null)
                {
                    if (!this.IsDisposed)
                    {
                        this.Show();
                    }
                }
            }
        }

        // Sets the size of the form, overwrites the size of the Form.Size property
        public Size NewSize
        {
            get { return this.newSize; }
            // Only stored; Load reads it through SetNewLocationAndSize.
            set { this.newSize = value; }
        }

        public System.Timers.Timer CloseTimer
        {
            // The constructor attached closeTimer_Elapsed to the original timer only. A timer
            // assigned here has no Elapsed handler from this form unless the caller adds one.
            get { return closeTimer; }
            set { closeTimer = value; }
        }

        public InfoObjectRalvotro PreviewObject
        {
            get { return previewObject; }
            set { previewObject = value; }
        }

        #endregion Public Properties

        #region Private Methods
        /// <summary>
        /// Public entry for callers to begin the two-second close countdown. The interval is reset
        /// to CloseTimerInterval first, so a caller-changed interval does not carry over.
        /// </summary>
        public void StartClose()
        {
            this.closeTimer.Interval = CloseTimerInterval;
            this.closeTimer.Start();
        }

        /// <summary>
        /// Stops the timer first, because AutoReset is on by default and Elapsed would otherwise
        /// fire every 2 seconds. The pinned check runs on the timer thread and the bounds check on
        /// the UI thread through txtPreview.Invoke, which needs a created handle. Example: with
        /// Bounds (100, 100, 544, 260) and the mouse at (300, 200), the form stays open and the
        /// timer stays stopped until a MouseLeave starts it again.
        /// </summary>
        private void closeTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            this.closeTimer.Stop();

            if (!GlobalFormOperations.PreviewHoverIsPinnedForKeydown)
            {
                if (!this.IsDisposed && this.IsHandleCreated && !this.txtPreview.IsDisposed)
                {
                    this.txtPreview.Invoke(new MethodInvoker(() =>
                        {
                            if (!GlobalFormOperations.PointIsWithinBounds(GlobalMouseHandler.Instance.MousePosition, this.Bounds))
                            {
                                this.Close();
                            }
                        }));
                }
            }
        }

        private void MouseManager_MouseMove(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// The close timer is stopped while a page loads so the form cannot close mid-navigation,
        /// and "Loading..." is shown until DocumentCompleted hides it.
        /// </summary>
        private void webBrowserPreview_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            this.closeTimer.Stop();
            this.lblLoading.Visible = true;
        }

        private void webBrowserPreview_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // The browser raises DocumentCompleted on the UI thread, where Invoke runs the
            // delegate directly.
            this.webBrowserPreview.Invoke(new MethodInvoker(() =>
            {
                this.webBrowserPreview.Visible = true;
            }));

            // Stop then Start restarts the countdown from page completion, so the form closes 2
            // seconds after the page finishes unless the pointer is inside then.
            this.closeTimer.Stop();
            this.closeTimer.Start();

            this.lblLoading.Visible = false;
        }

        /// <summary>
        /// Applies the same close rule as closeTimer_Elapsed but calls Close directly, so it must
        /// only run on the UI thread.
        /// </summary>
        private void closeTimer_Tick(object sender, EventArgs e)
        {
            if (!this.IsDisposed)
            {
                this.closeTimer.Stop();

                if (!GlobalFormOperations.PreviewHoverIsPinnedForKeydown)
                {
                    if (!GlobalFormOperations.PointIsWithinBounds(GlobalMouseHandler.Instance.MousePosition, this.Bounds))
                    {
                        this.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Loads the form, Called by form load
        /// </summary>
        private void PreviewHoverForm_Load(object sender, EventArgs e)
        {
            // Location and size are applied before the form is first painted. Opacity goes to 1
            // only when pinned; otherwise it keeps the designer's 0.65 until the mouse enters.
            this.SetNewLocationAndSize();

            if(GlobalFormOperations.PreviewHoverIsPinnedForKeydown)
            {
                this.Opacity = 1;
            }

            if (this.previewObject != null)
            {
                // Only scanned files show FilePath. Scanned directories and every other kind show
                // ContextPath, which is what txtContextPath_DoubleClick later opens for a
                // directory.
                if (!this.previewObject.IsScannedFile)
                {
                    this.txtContextPath.Text = this.previewObject.ContextPath;
                }
                else
                {
                    this.txtContextPath.Text = this.previewObject.FilePath;
                }

                // SetPreviewDisplay immediately invokes back onto the UI thread. That Invoke waits
                // until Load has returned and the message loop is free, so the preview is built
                // after the form is up.
                new Thread(() => 
                {
                    this.SetPreviewDisplay();
                }) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// Called after SetToMinHeight collapses the form. If the form's top edge is above the
        /// mouse, the form moves down by 240 pixels. Example: top 150 with the mouse at Y 420 gives
        /// top 390. A form whose top is at or below the mouse stays put.
        /// </summary>
        private void ResetPositionOnHeightChange()
        {
            Point location = this.Location;

            if (location.Y < GlobalMouseHandler.Instance.MousePosition.Y)
            {
                this.Location = new Point(this.Location.X, this.Location.Y + 240);
            }
        }

        /// <summary>
        /// Used to set the preview results to to the form, called by form load
        /// </summary>
        private void SetPreviewDisplay()
        {
            // The whole body runs on the UI thread through this.Invoke; only the page reading,
            // image decoding and preview handler creation start their own threads. If the handle
            // is not created yet, nothing is shown. A return inside the delegate skips every later
            // step.
            try
            {
                if (this.IsHandleCreated)
                {
                    this.Invoke(new MethodInvoker(() =>
                    {
                        // Default state for the text view; the branches below hide or replace
                        // these controls for web, image, contact and handler previews.
                        this.lblLoading.Visible = false;
                        this.webBrowserPreview.Visible = false;
                        this.txtPreview.Visible = true;
                        this.lblViewMore.Text = "Edit/View More...";

                        string toDoDeadline = "Created:[" + this.previewObject.CreateDateTime.ToString() + "]   ";
                        
                        if(this.previewObject.IsEvent)
                        {
                            toDoDeadline = toDoDeadline + "EventDate:[" + this.previewObject.ToDoDeadline.ToString() + "]";
                        }
                        else
                        {
                            toDoDeadline = toDoDeadline + "Modified:[" + this.previewObject.ModifiedDateTime.ToString() + "]";
                        }

                        this.txtCreatedModified.Text = toDoDeadline;

                        // True only when PreviewWebPages is on and the object is a web site, or an
                        // object other than IsEvernote whose extension is in the list. Extensions
                        // are compared upper-case and without the dot, so "HTML" becomes "HTML,"
                        // and matches. IsEvernote HTML notes go to the plain text branch further
                        // down instead.
                        bool webPage = (GlobalsAkin.PreviewWebPages && (this.previewObject.IsWebSite || (!this.previewObject.IsEvernote && !string.IsNullOrEmpty(this.previewObject.FileExtension) && ("HTM,HTML,").Contains(this.previewObject.FileExtension + ","))));

                        //first check to see if it is setup for Web Page preview
                        if (webPage)
                        {
                            // The text parts are hidden now; the browser itself becomes visible
                            // only in DocumentCompleted.
                            this.txtPreview.Visible = false;
                            this.panelDivider.Visible = false;
                            this.txtCreatedModified.Visible = false;
                            this.webBrowserPreview.ScriptErrorsSuppressed = true;

                            string contents = null;
                            string baseUrl = null;

                            // Reads the file and looks for a URL only when the object has no
                            // stored WebUrl. A URL found this way is saved back to the object, so
                            // later hovers over the same object take the WebUrl path and skip
                            // reading the file.
                            this.navigateThread = new Thread(new ThreadStart(() =>
                            {
                                try
                                {
                                    if (string.IsNullOrEmpty(this.previewObject.WebUrl))
                                    {
                                        contents = FileOperationsCommon.GetTextFromFileSimple(this.previewObject.FilePath);
                                        string baseUrlToken = "BASEURL=";
                                        // Tries "BASEURL=" first and falls back to "URL=" only
                                        // when the first token is absent anywhere in the text.
                                        int indexOfBaseUrl = contents.IndexOf(baseUrlToken);

                                        if (GlobalsAkin.PreviewWebPages)
                                        {
                                            //search for where the url is set in the file if base url is not there.
                                            if (indexOfBaseUrl < 0)
                                            {
                                                baseUrlToken = "URL=";
                                                indexOfBaseUrl = contents.IndexOf(baseUrlToken);
                                            }

                                            //less then a 1000 and over 0 is a good place to look first
                                            if (indexOfBaseUrl > -1 && indexOfBaseUrl < 1000)
                                            {
                                                //get the new line, must have a new line following or we dont want it
                                                int indexOfNewLine = contents.IndexOf("\r", indexOfBaseUrl);

                                                if (indexOfNewLine > -1 && indexOfNewLine - indexOfBaseUrl <= 600) //longest url should be (599 characters for IE 255 other browsers) some have up to 2000, we will use 599 as our threashold
                                                {
                                                    // Example: "URL=" at index 20 and "\r" at index 45
                                                    // give a start of 24 and a 21-character URL covering
                                                    // indexes 24 to 44.
                                                    int startIndexOfUrl = indexOfBaseUrl + baseUrlToken.Length;

                                                    baseUrl = contents.Substring(startIndexOfUrl, indexOfNewLine - startIndexOfUrl);

                                                    //make sure no quote - not valid for web url
                                                    if (baseUrl.Contains("\""))
                                                    {
                                                        // A URL with a quote is dropped, so the file's own
                                                        // text is shown as HTML instead of navigating.
                                                        baseUrl = null;
                                                    }
                                                }
                                            }

                                            //if we found a URL, save it.
                                            if (!string.IsNullOrEmpty(baseUrl))
                                            {
                                                this.previewObject.WebUrl = baseUrl;
                                                this.dataAccess.UpdateInfoObject(this.previewObject, ToDoDeadlineTypes.NoEditOnly, false, false, false, true); // we just save the web url
                                            }
                                        }
                                    }
                                    else if (GlobalsAkin.PreviewWebPages)
                                    {
                                        // The stored WebUrl is used without reading the file, so
                                        // contents stays null on this path.
                                        baseUrl = this.previewObject.WebUrl;
                                    }

                                    // if we found the url or it was not .URL as the extension then we preview the webpage
                                    if (!string.IsNullOrEmpty(baseUrl))
                                    {
                                        // Navigate and the label change must run on the UI thread,
                                        // so they go through the browser's Invoke from the page
                                        // thread.
                                        this.webBrowserPreview.Invoke(new MethodInvoker(() =>
                                        {
                                            // AllowNavigation is true only around this call, so
                                            // the control is left refusing later navigation such
                                            // as clicked links.
                                            this.webBrowserPreview.AllowNavigation = true;
                                            this.webBrowserPreview.Navigate(baseUrl);
                                            this.webBrowserPreview.AllowNavigation = false;

                                            this.lblViewMore.Text = "Viewn in Browser";
                                        }));
                                    }
                                    else // we dont so set the Document Text explicitly.
                                    {
                                        this.webBrowserPreview.Invoke(new MethodInvoker(() =>
                                        {
                                            // With no URL, the file's raw text is rendered as the
                                            // browser document.
                                            this.webBrowserPreview.DocumentText = contents;
                                        }));
                                    }                                    
                                }
                                catch(Exception ex)
                                {
                                    // Any failure in the page thread ends here without a message.
                                    // A ThreadAbortException from Abort in FormClosing or
                                    // VisibleChanged also lands here and is raised again by the
                                    // runtime at the end of the catch.
                                    string  exmsg = ex.Message;
                                }
                            }));

                            this.navigateThread.IsBackground = true;
                            this.navigateThread.Start();
                        }
                        //next check image
                        else if (this.previewObject.IsImage)
                        {
                            // The picture box is shown at once; the decoded image is set later
                            // from the image thread.
                            this.imagePreview.Visible = true;

                            new Thread(() =>
                            {
                                try
                                {
                                    if (this.previewObject != null && !string.IsNullOrEmpty(this.previewObject.FilePath))
                                    {
                                        // function to get the scaled image
                                        using (var stream = new FileStream(this.previewObject.FilePath, FileMode.Open, FileAccess.Read))
                                        {
                                            // GDI+ may still read the stream, so the image is copied before it closes.
                                            Image source = Image.FromStream(stream);
                                            Image img = new Bitmap(source);
                                            source.Dispose();
                                            stream.Close();

                                            // The scale rectangle is computed from the image and
                                            // the picture box's client area, on the image thread
                                            // before the UI update.
                                            Rectangle newRect = ImageProcessing.GetNewRectangleScaledBasedOnImage(img, this.imagePreview.ClientRectangle);
                                            
                                            // If the handle is gone, because the form closed
                                            // meanwhile, the image is decoded but never shown.
                                            if(this.IsHandleCreated)
                                            { 
                                                // Invoke waits for the delegate, so img is disposed
                                                // only after GetScaledImage has produced its copy
                                                // for the picture box.
                                                this.imagePreview.Invoke(new MethodInvoker(() =>
                                                { 
                                                    this.imagePreview.Image = ImageProcessing.GetScaledImage(img, newRect);
                                                }));
                                            }
                                            img.Dispose();
                                        }
                                    }
                                }
                                catch(OutOfMemoryException)
                                {
                                    // File is not a picture
                                    if (!GlobalFormOperations.PreviewHoverIsPinnedForKeydown)
                                    {
                                        this.Close();
                                    }
                                }
                                catch (ArgumentException)
                                {
                                    // File is not a picture
                                    if (!GlobalFormOperations.PreviewHoverIsPinnedForKeydown)
                                    {
                                        this.Close();
                                    }
                                }
                                catch (DirectoryNotFoundException)
                                {
                                    // A missing folder or file is taken as a deleted item. The
                                    // user is told, the item is removed from its topic and the
                                    // deletion is traced; the preview then closes unless pinned.
                                    // The cast requires previewObject to be an Item.
                                    new UserMessage("Directory Not Found!", "The specified directory was not found. The directory may have been moved or deleted.", false, false);
                                    this.dataAccess.DeleteItemFromTopic((Item)this.previewObject, true);
                                    FileOperationsCommon.TraceOperation(DateTime.Now, "Deleted Item in method PreviewHoverForm.SetPreviewDisplay DirectoryNotFoundException: " +
                                        this.previewObject.CurrentValue + " FilePath:" + this.previewObject.FilePath, true);

                                    if (!GlobalFormOperations.PreviewHoverIsPinnedForKeydown)
                                    {
                                        this.Close();
                                    }
                                }
                                catch (FileNotFoundException)
                                {
                                    new UserMessage("File Not Found!", "The specified file was not found. The file may have been moved or deleted.", false, false);
                                    this.dataAccess.DeleteItemFromTopic((Item)this.previewObject, true);
                                    FileOperationsCommon.TraceOperation(DateTime.Now, "Deleted Item in method PreviewHoverForm.SetPreviewDisplay FileNotFoundException: " +
                                        this.previewObject.CurrentValue + " FilePath:" + this.previewObject.FilePath, true);

                                    if (!GlobalFormOperations.PreviewHoverIsPinnedForKeydown)
                                    {
                                        this.Close();
                                    }
                                }
                                catch(Exception ex)
                                {
                                    string exmsg = ex.Message;
                                }
                            }) { IsBackground = true }.Start();

                            // Brought to the front so the picture covers txtPreview, which
                            // overlaps the same area of the form.
                            this.imagePreview.BringToFront();
                        }
                        //next try Outlook opject that we need to populate
                        else if (this.previewObject.IsEmail)
                        {
                            // first try to get the email from Outlook we have the Outlook entry key, we dont need the folder
                            if(GlobalsAkin.OutlookInstallIsGood)
                            {
                                // The same pattern repeats for every Outlook-backed kind. If
                                // AutoStartOutlook is set and no OUTLOOK process runs, the process
                                // is started, then the UI thread sleeps 3 seconds and checks once
                                // more. If it is still not running, the not-running text and Start
                                // button are shown.
                                bool processIsRunningOutlook = ProcessStarter.IsProcessRunning("OUTLOOK");

                                if(GlobalsAkin.AutoStartOutlook)
                                {
                                    if(!processIsRunningOutlook)
                                    {
                                        ProcessStarter.StartProcess("Outlook.exe");
                                        Thread.Sleep(TimeSpan.FromSeconds(3));
                                        processIsRunningOutlook = ProcessStarter.IsProcessRunning("OUTLOOK");
                                    }
                                }

                                if (processIsRunningOutlook)
                                {
                                    // Looked up by the object's OutlookEntryId; null means the
                                    // mail item is no longer found.
                                    EmailItemAkin emailItem = this.dataAccess.GetOutlookEmailItem(this.previewObject.OutlookEntryId);

                                    if (emailItem != null)
                                    {
                                        // Pushes the text area down below the button row. Example:
                                        // with a 23-pixel button, a text box at Y 32 and height
                                        // 213 moves to Y 56 with height 189.
                                        this.txtPreview.Location = new Point(this.txtPreview.Location.X, this.txtPreview.Location.Y + this.btnOpenOutlookItem.Height + 1);
                                        this.txtPreview.Height = this.txtPreview.Height - (this.btnOpenOutlookItem.Height + 1);

                                        // Only "PLAIN", "RTF" and "HTML" are handled. Any other
                                        // BodyFormat leaves txtPreview empty, but the buttons are
                                        // still shown.
                                        if (emailItem.BodyFormat == "PLAIN")
                                        {
                                            this.txtPreview.Text = emailItem.Body;
                                        }
                                        else if (emailItem.BodyFormat == "RTF")
                                        {
                                            // The Rtf setter throws ArgumentException for text
                                            // that is not valid RTF, and that exception reaches
                                            // the outer catch of SetPreviewDisplay.
                                            this.txtPreview.Rtf = emailItem.Body;
                                        }
                                        else if(emailItem.BodyFormat == "HTML")
                                        {
                                            // Places the browser right under the button row and
                                            // leaves 13 pixels at the bottom. Example: button at Y
                                            // 32 with height 23 gives Y 55 and height Height − 68.
                                            this.webBrowserPreview.Location = new Point(this.webBrowserPreview.Location.X, this.btnOpenOutlookItem.Location.Y + this.btnOpenOutlookItem.Height);
                                            this.webBrowserPreview.Height = this.Height - (this.webBrowserPreview.Location.Y + 13);
                                            
                                            this.webBrowserPreview.ScriptErrorsSuppressed = true;
                                            this.webBrowserPreview.Visible = true;
                                            this.webBrowserPreview.BringToFront();
                                            this.webBrowserPreview.DocumentText = emailItem.Body;
                                        }
                                        
                                        this.btnOpenOutlookItem.Visible = true;
                                        this.btnShowOutlookItemLoc.Visible = true;
                                        
                                        // Example: "[R:X]" becomes "Received From:X" and "[S:X]"
                                        // becomes "Sent To:X". Every "]" in the text is removed,
                                        // not only the one closing the tag.
                                        string titleMessage = StringParsing.GetEmailInformationFromItemName(this.previewObject.CurrentValue);

                                        if (!string.IsNullOrEmpty(titleMessage))
                                        {
                                            if (titleMessage.Contains("[R:"))
                                            {
                                                titleMessage = titleMessage.Replace("[R:", "Received From:").Replace("]", string.Empty);
                                            }
                                            else if (titleMessage.Contains("[S:"))
                                            {
                                                titleMessage = titleMessage.Replace("[S:", "Sent To:").Replace("]", string.Empty);
                                            }

                                            this.Text = titleMessage;
                                        }

                                        // Only when the folder entry id and the folder name are
                                        // both known does the path read "<folder
                                        // name>\<ContextPath>".
                                        if (!string.IsNullOrEmpty(emailItem.OutlookFolderEntryId) && !string.IsNullOrEmpty(emailItem.OutlookFolderName))
                                        {
                                            this.txtContextPath.Text = emailItem.OutlookFolderName + "\\" + this.previewObject.ContextPath;
                                        }
                                    }
                                    else // no email - could be deleted.
                                    {
                                        // The form collapses and the whole display delegate
                                        // returns here without a position reset, unlike the case
                                        // below where Outlook is not installed.
                                        this.SetToMinHeight();

                                        return;
                                    }
                                }
                                else
                                {
                                    this.txtPreview.Text = OutlookNotRunning;
                                    this.btnStartOutlook.Visible = true;
                                }
                            }
                            else
                            {
                                // Outlook is not usable at all, so the form collapses to its
                                // minimum height and is moved below the mouse if needed.
                                this.SetToMinHeight();

                                this.ResetPositionOnHeightChange();
                            }
                        }
                        else if(this.previewObject.IsPerson || this.previewObject.IsOrganization)
                        {
                            if (GlobalsAkin.OutlookInstallIsGood)
                            {
                                bool processIsRunningOutlook = ProcessStarter.IsProcessRunning("OUTLOOK");

                                if(GlobalsAkin.AutoStartOutlook)
                                {
                                    if(!processIsRunningOutlook)
                                    {
                                        ProcessStarter.StartProcess("Outlook.exe");
                                        Thread.Sleep(TimeSpan.FromSeconds(3));
                                        processIsRunningOutlook = ProcessStarter.IsProcessRunning("OUTLOOK");
                                    }
                                }

                                if (processIsRunningOutlook)
                                {
                                    // Contacts are loaded the same way for persons and
                                    // organizations, by OutlookEntryId.
                                    ContactComplete contact = this.dataAccess.GetOutlookContactComplete(this.previewObject.OutlookEntryId);

                                    if (contact != null)
                                    {
                                        // now set the text in the preview:
                                        string contactHtml = GetContactInfoTableHtml();

                                        contactHtml = contactHtml.Replace("Label01", "Email1:");
                                        contactHtml = contactHtml.Replace("Label2", "Email2:");
                                        contactHtml = contactHtml.Replace("Label3", "Email3:");

                                        // Up to three addresses fill rows 1 to 3 as mailto links,
                                        // and any extras are ignored. Example: with two addresses,
                                        // rows 1 and 2 get links and row 3 is blanked.
                                        if (contact.EmailAddresses != null && contact.EmailAddresses.Count > 0)
                                        {
                                            List<EmailAddressItem> emailAddressItems = contact.EmailAddresses.ToList();

                                            contactHtml = contactHtml.Replace("Information Line 01", "<a href=\"mailto:" + emailAddressItems[0].CurrentValue + "\">" + emailAddressItems[0].CurrentValue + "</a>");

                                            if (emailAddressItems.Count > 1)
                                            {
                                                contactHtml = contactHtml.Replace("Information Line 2", "<a href=\"mailto:" + emailAddressItems[1].CurrentValue + "\">" + emailAddressItems[1].CurrentValue + "</a>");
                                            }
                                            else
                                            {
                                                contactHtml = contactHtml.Replace("Information Line 2", string.Empty);
                                            }

                                            if (emailAddressItems.Count > 2)
                                            {
                                                contactHtml = contactHtml.Replace("Information Line 3", "<a href=\"mailto:" + emailAddressItems[2].CurrentValue + "\">" + emailAddressItems[2].CurrentValue + "</a>");
                                            }
                                            else
                                            {
                                                contactHtml = contactHtml.Replace("Information Line 3", string.Empty);
                                            }
                                        }
                                        else
                                        {
                                            contactHtml = contactHtml.Replace("Information Line 01", string.Empty);
                                            contactHtml = contactHtml.Replace("Information Line 2", string.Empty);
                                            contactHtml = contactHtml.Replace("Information Line 3", string.Empty);
                                        }
                                        
                                        contactHtml = contactHtml.Replace("Label4", "Phone Home/Primary:");
                                        contactHtml = contactHtml.Replace("Label5", "Phone Work1:");
                                        contactHtml = contactHtml.Replace("Label6", "Phone Work2:");
                                        contactHtml = contactHtml.Replace("Label7", "Phone Business:");
                                        contactHtml = contactHtml.Replace("Label8", "Phone Cell:");

                                        // Each phone row comes from its own getter, so a contact
                                        // with phones but no mobile number gets an empty Phone
                                        // Cell row.
                                        if (contact.PhoneNumbers != null && contact.PhoneNumbers.Count > 0)
                                        {
                                            PhoneNumberItem personPhone = contact.GetHomePhoneOrPrimary();

                                            if (personPhone != null)
                                            {
                                                contactHtml = contactHtml.Replace("Information Line 4", personPhone.CurrentValue);
                                            }
                                            else
                                            {
                                                contactHtml = contactHtml.Replace("Information Line 4", string.Empty);
                                            }

                                            personPhone = contact.GetPrimaryWorkPhone();

                                            if (personPhone != null)
                                            {
                                                contactHtml = contactHtml.Replace("Information Line 5", personPhone.CurrentValue);
                                            }
                                            else
                                            {
                                                contactHtml = contactHtml.Replace("Information Line 5", string.Empty);
                                            }

                                            personPhone = contact.GetSecondaryWorkPhone();

                                            if (personPhone != null)
                                            {
                                                contactHtml = contactHtml.Replace("Information Line 6", personPhone.CurrentValue);
                                            }
                                            else
                                            {
                                                contactHtml = contactHtml.Replace("Information Line 6", string.Empty);
                                            }

                                            personPhone = contact.GetPrimaryBusinessPhone();

                                            if (personPhone != null)
                                            {
                                                contactHtml = contactHtml.Replace("Information Line 7", personPhone.CurrentValue);
                                            }
                                            else
                                            {
                                                contactHtml = contactHtml.Replace("Information Line 7", string.Empty);
                                            }

                                            personPhone = contact.GetPrimaryMobilePhone();

                                            if (personPhone != null)
                                            {
                                                contactHtml = contactHtml.Replace("Information Line 8", personPhone.CurrentValue);
                                            }
                                            else
                                            {
                                                contactHtml = contactHtml.Replace("Information Line 8", string.Empty);
                                            }
                                        }
                                        else
                                        {
                                            contactHtml = contactHtml.Replace("Information Line 4", string.Empty);
                                            contactHtml = contactHtml.Replace("Information Line 5", string.Empty);
                                            contactHtml = contactHtml.Replace("Information Line 6", string.Empty);
                                            contactHtml = contactHtml.Replace("Information Line 7", string.Empty);
                                            contactHtml = contactHtml.Replace("Information Line 8", string.Empty);
                                        }

                                        contactHtml = contactHtml.Replace("Label9", "Address Home:");
                                        contactHtml = contactHtml.Replace("Label10", "Address Mailing1:");
                                        contactHtml = contactHtml.Replace("Label11", "Address Mailing2:");
                                        contactHtml = contactHtml.Replace("Label12", "Address Business:");
                                        contactHtml = contactHtml.Replace("Label13", "Address Work:");

                                        // The address rows follow the same rule: one getter per
                                        // row, and an empty value when that kind is missing.
                                        if (contact.LocationAddresses != null && contact.LocationAddresses.Count > 0)
                                        {
                                            LocationItem locationItem = contact.GetHomeAddress();

                                            if (locationItem != null)
                                            {
                                                contactHtml = contactHtml.Replace("Information Line 9", locationItem.CurrentValue);
                                            }
                                            else
                                            {
                                                contactHtml = contactHtml.Replace("Information Line 9", string.Empty);
                                            }

                                            locationItem = contact.GetPersonalMailingAddress();

                                            if (locationItem != null)
                                            {
                                                contactHtml = contactHtml.Replace("Information Line 10", locationItem.CurrentValue);
                                            }
                                            else
                                            {
                                                contactHtml = contactHtml.Replace("Information Line 10", string.Empty);
                                            }

                                            locationItem = contact.GetBusinessMailingAddress();

                                            if (locationItem != null)
                                            {
                                                contactHtml = contactHtml.Replace("Information Line 11", locationItem.CurrentValue);
                                            }
                                            else
                                            {
                                                contactHtml = contactHtml.Replace("Information Line 11", string.Empty);
                                            }

                                            locationItem = contact.GetBusinessAddress();

                                            if (locationItem != null)
                                            {
                                                contactHtml = contactHtml.Replace("Information Line 12", locationItem.CurrentValue);
                                            }
                                            else
                                            {
                                                contactHtml = contactHtml.Replace("Information Line 12", string.Empty);
                                            }

                                            locationItem = contact.GetWorkOfficeAddress();

                                            if (locationItem != null)
                                            {
                                                contactHtml = contactHtml.Replace("Information Line 13", locationItem.CurrentValue);
                                            }
                                            else
                                            {
                                                contactHtml = contactHtml.Replace("Information Line 13", string.Empty);
                                            }
                                        }
                                        else
                                        {
                                            contactHtml = contactHtml.Replace("Information Line 9", string.Empty);
                                            contactHtml = contactHtml.Replace("Information Line 10", string.Empty);
                                            contactHtml = contactHtml.Replace("Information Line 11", string.Empty);
                                            contactHtml = contactHtml.Replace("Information Line 12", string.Empty);
                                            contactHtml = contactHtml.Replace("Information Line 13", string.Empty);
                                        }

                                        // The filled text is compared with a fresh copy of the
                                        // template to decide between showing the table and
                                        // collapsing the form.
                                        if (contactHtml != GetContactInfoTableHtml())
                                        {
                                            this.txtPreview.Visible = false;
                                            this.webBrowserPreview.Visible = true;
                                            this.webBrowserPreview.BringToFront();
                                            this.webBrowserPreview.DocumentText = contactHtml;

                                            // The browser sits directly under the button row, as
                                            // in the HTML email case. Only the Open button is
                                            // shown, because the location button is used for
                                            // emails only.
                                            this.webBrowserPreview.Location = new Point(this.webBrowserPreview.Location.X, this.btnOpenOutlookItem.Location.Y + this.btnOpenOutlookItem.Height);
                                            this.webBrowserPreview.Height = this.Height - (this.webBrowserPreview.Location.Y + 13);
                                            this.btnOpenOutlookItem.Visible = true;
                                            this.btnOpenOutlookItem.BringToFront();
                                        }
                                        else
                                        {
                                            this.SetToMinHeight();

                                            return;
                                        }
                                    }
                                    else
                                    {
                                        this.SetToMinHeight();

                                        return;
                                    }
                                }
                                else
                                {
                                    this.txtPreview.Text = OutlookNotRunning;
                                    this.btnStartOutlook.Visible = true;
                                }
                            }
                            else
                            {
                                this.SetToMinHeight();

                                this.ResetPositionOnHeightChange();
                            }
                        }
                        else if(this.previewObject.IsTask)
                        {
                            if (GlobalsAkin.OutlookInstallIsGood)
                            {
                                bool processIsRunningOutlook = ProcessStarter.IsProcessRunning("OUTLOOK");

                                if(GlobalsAkin.AutoStartOutlook)
                                {
                                    if(!processIsRunningOutlook)
                                    {
                                        ProcessStarter.StartProcess("Outlook.exe");
                                        Thread.Sleep(TimeSpan.FromSeconds(3));
                                        processIsRunningOutlook = ProcessStarter.IsProcessRunning("OUTLOOK");
                                    }
                                }

                                if (processIsRunningOutlook)
                                {
                                    TaskItem taskItem = this.dataAccess.GetOutlookTaskItem(this.previewObject.OutlookEntryId);

                                    if (taskItem != null)
                                    {
                                        this.txtPreview.Rtf = taskItem.ToDoNote;
                                        this.txtPreview.Location = new Point(this.txtPreview.Location.X, this.txtPreview.Location.Y + this.btnOpenOutlookItem.Height + 1);
                                        this.txtPreview.Height = this.txtPreview.Height - (this.btnOpenOutlookItem.Height + 1);

                                        this.btnOpenOutlookItem.Visible = true;
                                        this.btnOpenOutlookItem.BringToFront();
                                    }
                                    else
                                    {
                                        // A task that cannot be found collapses and repositions
                                        // the form, but the delegate goes on instead of returning
                                        // as it does for emails.
                                        this.SetToMinHeight();

                                        this.ResetPositionOnHeightChange();
                                    }
                                }
                                else
                                {
                                    this.txtPreview.Text = OutlookNotRunning;
                                    this.btnStartOutlook.Visible = true;
                                }
                            }
                            else
                            {
                                this.SetToMinHeight();

                                this.ResetPositionOnHeightChange();
                            }
                        }
                        else if(this.previewObject.IsNote)
                        {
                            if (GlobalsAkin.OutlookInstallIsGood)
                            {
                                bool processIsRunningOutlook = ProcessStarter.IsProcessRunning("OUTLOOK");

                                if(GlobalsAkin.AutoStartOutlook)
                                {
                                    if(!processIsRunningOutlook)
                                    {
                                        ProcessStarter.StartProcess("Outlook.exe");
                                        Thread.Sleep(TimeSpan.FromSeconds(3));
                                        processIsRunningOutlook = ProcessStarter.IsProcessRunning("OUTLOOK");
                                    }
                                }

                                if (processIsRunningOutlook)
                                {
                                    NoteItem noteItem = this.dataAccess.GetOutlookNoteItem(this.previewObject.OutlookEntryId);

                                    if (noteItem != null)
                                    {
                                        this.txtPreview.Text = noteItem.ToDoNote;
                                        this.txtPreview.Location = new Point(this.txtPreview.Location.X, this.txtPreview.Location.Y + this.btnOpenOutlookItem.Height + 1);
                                        this.txtPreview.Height = this.txtPreview.Height - (this.btnOpenOutlookItem.Height + 1);

                                        this.btnOpenOutlookItem.Visible = true;
                                        this.btnOpenOutlookItem.BringToFront();
                                    }
                                    else
                                    {
                                        this.SetToMinHeight();

                                        this.ResetPositionOnHeightChange();
                                    }
                                }
                                else
                                {
                                    this.txtPreview.Text = OutlookNotRunning;
                                    this.btnStartOutlook.Visible = true;
                                }
                            }
                            else
                            {
                                this.SetToMinHeight();
                                this.ResetPositionOnHeightChange();
                            }
                        }
                        else if(this.previewObject.IsEvent)
                        {
                            if (GlobalsAkin.OutlookInstallIsGood)
                            {
                                bool processIsRunningOutlook = ProcessStarter.IsProcessRunning("OUTLOOK");

                                if(GlobalsAkin.AutoStartOutlook)
                                {
                                    if(!processIsRunningOutlook)
                                    {
                                        ProcessStarter.StartProcess("Outlook.exe");
                                        Thread.Sleep(TimeSpan.FromSeconds(3));
                                        processIsRunningOutlook = ProcessStarter.IsProcessRunning("OUTLOOK");
                                    }
                                }

                                if (processIsRunningOutlook)
                                {
                                    EventItem calenderItem = this.dataAccess.GetOutlookCalendarItem(this.previewObject.OutlookEntryId);

                                    if (calenderItem != null)
                                    {
                                        this.txtPreview.Rtf = calenderItem.ToDoNote;
                                        this.txtPreview.Location = new Point(this.txtPreview.Location.X, this.txtPreview.Location.Y + this.btnOpenOutlookItem.Height + 1);
                                        this.txtPreview.Height = this.txtPreview.Height - (this.btnOpenOutlookItem.Height + 1);

                                        this.btnOpenOutlookItem.Visible = true;
                                        this.btnOpenOutlookItem.BringToFront();
                                    }
                                    else
                                    {
                                        this.SetToMinHeight();
                                        this.ResetPositionOnHeightChange();
                                    }

                                    // The title is set whether or not the calendar item was found,
                                    // using the same [R:/[S: rewrite as for emails.
                                    string titleMessage = StringParsing.GetEmailInformationFromItemName(this.previewObject.CurrentValue);

                                    if (!string.IsNullOrEmpty(titleMessage))
                                    {
                                        if (titleMessage.Contains("[R:"))
                                        {
                                            titleMessage = titleMessage.Replace("[R:", "Received From:").Replace("]", string.Empty);
                                        }
                                        else if (titleMessage.Contains("[S:"))
                                        {
                                            titleMessage = titleMessage.Replace("[S:", "Sent To:").Replace("]", string.Empty);
                                        }

                                        this.Text = titleMessage;
                                    }
                                }
                                else
                                {
                                    this.txtPreview.Text = OutlookNotRunning;
                                    this.btnStartOutlook.Visible = true;
                                }
                            }
                            else
                            {
                                this.SetToMinHeight();
                                this.ResetPositionOnHeightChange();
                            }
                        }
                        else if (this.previewObject.IsScannedFile && 
                            (GlobalsAkin.OtherTextFileExtensions + ",INI,TXT,CMD,BAT,SQL,XML,XSD,CS,C,CPP,CXX,H,HPP,").Contains(this.previewObject.FileExtension + ",") ||
                            this.previewObject.IsEvernote && this.previewObject.FileExtension == "HTML") // try the simple text previewer first
                        {
                            // The condition above groups as (scanned file with a listed text
                            // extension) or (IsEvernote with extension HTML), because && binds
                            // tighter than ||. The list is OtherTextFileExtensions followed by the
                            // built-in names. Example: with OtherTextFileExtensions "LOG", a
                            // scanned LOG file gives "LOG," and matches.
                            try
                            {
                                //try to get the text or note within the file
                                using (var stream = new FileStream(this.previewObject.FilePath, FileMode.Open, FileAccess.Read))
                                using (var sr = new StreamReader(stream))
                                {
                                    // The whole file is read on the UI thread inside the Invoke
                                    // before anything is shown.
                                    var fileText = sr.ReadToEnd();

                                    if (!this.previewObject.IsEvernote)
                                    {
                                        this.txtPreview.Text = fileText;
                                        this.txtPreview.Visible = true;
                                        this.webBrowserPreview.Visible = false;
                                    }
                                    else
                                    {
                                        // IsEvernote notes are HTML, so they are rendered in the
                                        // browser placed at Y 35 instead of in the text box.
                                        this.txtPreview.Visible = false;
                                        this.webBrowserPreview.ScriptErrorsSuppressed = true;
                                        this.webBrowserPreview.Visible = true;
                                        this.webBrowserPreview.BringToFront();
                                        this.webBrowserPreview.DocumentText = fileText;
                                        this.webBrowserPreview.Location = new Point(this.webBrowserPreview.Location.X, 35);
                                    }

                                    sr.Close();
                                    stream.Close();
                                }
                            }
                            catch (UnauthorizedAccessException)
                            {
                                // An unreadable, oversized or malformed file closes the preview
                                // quietly unless it is pinned.
                                if (!GlobalFormOperations.PreviewHoverIsPinnedForKeydown)
                                {
                                    this.Close();
                                }
                            }
                            catch (OutOfMemoryException)
                            {
                                if (!GlobalFormOperations.PreviewHoverIsPinnedForKeydown)
                                {
                                    this.Close();
                                }
                            }
                            catch (ArgumentException)
                            {
                                if (!GlobalFormOperations.PreviewHoverIsPinnedForKeydown)
                                {
                                    this.Close();
                                }
                            }
                            catch (DirectoryNotFoundException)
                            {
                                new UserMessage("Directory Not Found!", "The specified directory was not found. The directory may have been moved or deleted.", false, false);
                                this.dataAccess.DeleteItemFromTopic((Item)this.previewObject, true);
                                FileOperationsCommon.TraceOperation(DateTime.Now, "Deleted Item in method PreviewHoverForm.SetPreviewDisplay DirectoryNotFoundException: " +
                                    this.previewObject.CurrentValue + " FilePath:" + this.previewObject.FilePath, true);

                                if (!GlobalFormOperations.PreviewHoverIsPinnedForKeydown)
                                {
                                    this.Close();
                                }
                            }
                            catch (FileNotFoundException)
                            {
                                // A missing IsEvernote note gets its own message, but the item is
                                // still removed from its topic like a missing file.
                                if(this.previewObject.IsEvernote)
                                {
                                    new UserMessage("Note Not Found!", "The Note was not found in Evernote. It has likely been deleted.", false, false);
                                }
                                else
                                {
                                    new UserMessage("File Not Found!", "The specified file was not found. The file may have been moved or deleted.", false, false);
                                }

                                this.dataAccess.DeleteItemFromTopic((Item)this.previewObject, true);
                                FileOperationsCommon.TraceOperation(DateTime.Now, "Deleted Item in method PreviewHoverForm.SetPreviewDisplay FileNotFoundException: " +
                                    this.previewObject.CurrentValue + " FilePath:" + this.previewObject.FilePath, true);

                                if (!GlobalFormOperations.PreviewHoverIsPinnedForKeydown)
                                {
                                    this.Close();
                                }
                            }
                            catch(Exception ex)
                            {
                                string exmsg = ex.Message;
                            }
                        }
                        //next try the file SRF previewer
                        else
                        {
                            // Only scanned files reach the preview handler thread; any other
                            // object with no matching branch collapses the form.
                            if (this.previewObject.IsScannedFile)
                            {
                                new Thread(() =>
                                {
                                    try
                                    {
                                        // The shell handler is used for every extension except MSG
                                        // when OutlookIs32Bit is set. Example: "DOCX" uses the
                                        // shell handler, while "MSG" with a 32-bit install
                                        // launches Ralvotro32MSGPreviewer.exe instead.
                                        if (this.previewObject.FileExtension != "MSG" || (this.previewObject.FileExtension == "MSG" && !GlobalsAkin.OutlookIs32Bit)) // stand preview handler for all but MSG files and 64 bit outlook.
                                        {
                                            // Null when no handler is registered for the extension
                                            // or it cannot be created or initialised; the form
                                            // then collapses.
                                            this.previewHandler = PreviewHandlers.GetPreviewHandler(this.previewObject.FilePath);

                                            if (this.previewHandler != null)
                                            {
                                                // SetWindow and DoPreview run on the UI thread, with
                                                // txtPreview's window as the parent and txtPreview's
                                                // bounds as the area.
                                                this.txtPreview.Invoke(new MethodInvoker(() =>
                                                {
                                                    //first set the windows for both, to show 
                                                    Rectangle rect = this.txtPreview.Bounds;
                                                    
                                                    if(this.previewObject.FileExtension == "MSG")
                                                    {
                                                        // For MSG the area moves up 40 and grows 10.
                                                        // Example: bounds at Y 32 with height 213 become Y
                                                        // −8 with height 223.
                                                        rect.Y = rect.Y - 40;
                                                        rect.Height = rect.Height + 10;
                                                    }

                                                    this.previewHandler.SetWindow(this.txtPreview.Handle, ref rect);
                                                    this.previewHandler.DoPreview();

                                                    if(this.previewObject.FileExtension == "PPTX" || this.previewObject.FileExtension == "PPT")
                                                    {
                                                        this.isLoadingPreview = true;
                                                    }
                                                }));
                                            }
                                            else
                                            {
                                                // No handler: this path runs on the background
                                                // thread, so collapsing and repositioning go through
                                                // this.Invoke.
                                                this.Invoke(new MethodInvoker(() =>
                                                {
                                                    this.SetToMinHeight();

                                                    this.ResetPositionOnHeightChange();
                                                }));
                                            }
                                        }
                                        else if (this.previewObject.FileExtension == "MSG" && GlobalsAkin.OutlookIs32Bit) // use actual Outlook as the previewer
                                        {
                                            // Arguments are X, Y, width and height of this form,
                                            // the quoted file path, and the pinned flag as "True"
                                            // or "False". Example: 100 200 544 260 "<path>" False.
                                            // The quotes keep a path with spaces as one argument.
                                            ProcessStarter.StartProcess(Application.StartupPath + "\\Ralvotro32MSGPreviewer.exe",
                                                this.Location.X + " " +
                                                this.Location.Y + " " +
                                                this.Width + " " +
                                                this.Height + " \"" +
                                                this.previewObject.FilePath + "\" " +
                                                GlobalFormOperations.PreviewHoverIsPinnedForKeydown.ToString()
                                            );

                                            // Marks that the external previewer is running; the
                                            // next PreviewHoverForm's constructor kills that
                                            // process and clears this flag.
                                            GlobalFormOperations.MSG32PreviewerProcStarted = true;

                                            // Focus goes back to referenceControl, and this form
                                            // closes, leaving the external previewer in its place.
                                            this.Focus();
                                            referenceControl.Focus();
                                            this.Close();
                                        }
                                    }
                                    catch (UnauthorizedAccessException)
                                    {
                                        // These catches run on the preview handler thread, so each
                                        // reaches the form through this.Invoke.
                                        this.Invoke(new MethodInvoker(() =>
                                        {
                                            if (!GlobalFormOperations.PreviewHoverIsPinnedForKeydown)
                                            {
                                                this.Close();
                                            }
                                        }));
                                    }
                                    catch (OutOfMemoryException)
                                    {
                                        this.Invoke(new MethodInvoker(() =>
                                        {
                                            if (!GlobalFormOperations.PreviewHoverIsPinnedForKeydown)
                                            {
                                                this.Close();
                                            }
                                        }));
                                    }
                                    catch (ArgumentException)
                                    {
                                        this.Invoke(new MethodInvoker(() =>
                                        {
                                            if (!GlobalFormOperations.PreviewHoverIsPinnedForKeydown)
                                            {
                                                this.Close();
                                            }
                                        }));
                                    }
                                    catch (DirectoryNotFoundException)
                                    {
                                        this.Invoke(new MethodInvoker(() =>
                                        {
                                            new UserMessage("Directory Not Found!", "The specified directory was not found. The directory may have been moved or deleted.", false, false);
                                            this.dataAccess.DeleteItemFromTopic((Item)this.previewObject, true);
                                            FileOperationsCommon.TraceOperation(DateTime.Now, "Deleted Item in method PreviewHoverForm.SetPreviewDisplay DirectoryNotFoundException: " +
                                                this.previewObject.CurrentValue + " FilePath:" + this.previewObject.FilePath, true);

                                            if (!GlobalFormOperations.PreviewHoverIsPinnedForKeydown)
                                            {
                                                this.Close();
                                            }
                                        }));
                                    }
                                    catch (FileNotFoundException)
                                    {
                                        this.Invoke(new MethodInvoker(() =>
                                        {
                                            new UserMessage("File Not Found!", "The specified file was not found. The file may have been moved or deleted.", true, false);
                                            this.dataAccess.DeleteItemFromTopic((Item)this.previewObject, true);
                                            FileOperationsCommon.TraceOperation(DateTime.Now, "Deleted Item in method PreviewHoverForm.SetPreviewDisplay FileNotFoundException: " +
                                                this.previewObject.CurrentValue + " FilePath:" + this.previewObject.FilePath, true);

                                            if (!GlobalFormOperations.PreviewHoverIsPinnedForKeydown)
                                            {
                                                this.Close();
                                            }
                                        }));
                                    }
                                    catch (Exception ex)
                                    {
                                        string exmsg = ex.Message;
                                    }
                                }) { IsBackground = true }.Start();
                            }
                            else
                            {
                                this.SetToMinHeight();

                                this.ResetPositionOnHeightChange();
                            }
                        }
                    }));
                }
            }
            catch (ObjectDisposedException)
            {
                //dude, the preview is closed, who cares
            }
            catch(Exception ex)
            {
                // Any other failure from the UI-thread work, such as invalid RTF, stops the
                // display with whatever was set before it.
                string exmsg = ex.Message;
                //who cares
            }
        }

        /// <summary>
        /// Clearing lblViewMore leaves nothing to click. Setting Height raises Resize, which stores
        /// the 75-pixel size in PreviewHoverSize, so the global is cleared afterwards to keep the
        /// collapsed size from being remembered.
        /// </summary>
        private void SetToMinHeight()
        {
            this.lblViewMore.Text = string.Empty;
            this.Height = 75;
            GlobalFormOperations.PreviewHoverSize = null;
        }

        /// <summary>
        /// RTF form of the same 13-row label/value table, using the same placeholder keys as
        /// GetContactInfoTableHtml.
        /// </summary>
        private string GetContactInfoTableRTF()
        {
            string tableStyle = @"{\rtf1\fbidis\ansi\ansicpg1252\deff0\deflang1033{\fonttbl{\f0\fswiss\fprq2\fcharset0 Microsoft Sans Serif;}{\f1\fswiss\fprq2\fcharset0 Calibri;}{\f2\fnil\fcharset0 Microsoft Sans Serif;}}{\colortbl ;\red166\green166\blue166;\red0\green56\blue180;}\viewkind4\uc1\trowd\trgaph108\trleft-108\cellx2160\cellx9468\pard\intbl\ltrpar\sl276\slmult1\cf1\b\f0\fs18 Label01\cell\cf2\b0 Information Line 01\cell\cf0\f1\fs22\row\cf1\b\f0\fs18\trowd\trgaph108\trleft-108\cellx2160\cellx9468\intbl Label2\cell\cf2\b0 Information Line 2\cell\cf0\f1\fs22\row\cf1\b\f0\fs18\trowd\trgaph108\trleft-108\cellx2160\cellx9468\intbl Label3\cell\cf2\b0 Information Line 3\cell\cf0\f1\fs22\row\cf1\b\f0\fs18\trowd\trgaph108\trleft-108\cellx2160\cellx9468\intbl Label4\cell\cf2\b0 Information Line 4\cell\cf0\f1\fs22\row\cf1\b\f0\fs18\trowd\trgaph108\trleft-108\cellx2160\cellx9468\intbl Label5\cell\cf2\b0 Information Line 5\cell\cf0\f1\fs22\row\cf1\b\f0\fs18\trowd\trgaph108\trleft-108\cellx2160\cellx9468\intbl Label6\cell\cf2\b0 Information Line 6\cell\cf0\f1\fs22\row\cf1\b\f0\fs18\trowd\trgaph108\trleft-108\cellx2160\cellx9468\intbl Label7\cell\cf2\b0 Information Line 7\cell\cf0\f1\fs22\row\cf1\b\f0\fs18\trowd\trgaph108\trleft-108\cellx2160\cellx9468\intbl Label8\cell\cf2\b0 Information Line 8\cell\cf0\f1\fs22\row\cf1\b\f0\fs18\trowd\trgaph108\trleft-108\cellx2160\cellx9468\intbl Label9\cell\cf2\b0 Information Line 9\cell\cf0\f1\fs22\row\cf1\b\f0\fs18\trowd\trgaph108\trleft-108\cellx2160\cellx9468\intbl Label10\cell\cf2\b0 Information Line 10\cell\cf0\f1\fs22\row\cf1\b\f0\fs18\trowd\trgaph108\trleft-108\cellx2160\cellx9468\intbl Label11\cell\cf2\b0 Information Line 11\cell\cf0\f1\fs22\row\cf1\b\f0\fs18\trowd\trgaph108\trleft-108\cellx2160\cellx9468\intbl Label12\cell\cf2\b0 Information Line 12\cell\cf0\f1\fs22\row\cf1\b\f0\fs18\trowd\trgaph108\trleft-108\cellx2160\cellx9468\intbl Label13\cell\cf2\b0 Information Line 13\cell\cf0\f1\fs22\row\pard\ltrpar\f2\fs17\par}";

            return tableStyle;
        }

        /// <summary>
        /// The contact template: 13 rows of label and value. Each Label and Information Line key
        /// here must match a Replace in SetPreviewDisplay, including the leading zeros of row 1.
        /// </summary>
        private string GetContactInfoTableHtml()
        {
            string tableStyle = "<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.0 Transitional//EN\">"
+"<html><head><title></title><style type=\"text/css\">"
+".style1{width: 464px;font-family: sans-serif;font-size: x-small;color: #3366FF;}"
+".style2{width: 144px;font-family: \"Arial Narrow\";font-size: x-small;font-weight: bold;}"
+"</style></head><body><table width=\"545\"><tr><td class=\"style2\">Label01</td><td class=\"style1\">Information Line 01</td></tr>"
+"<tr><td class=\"style2\">Label2</td><td class=\"style1\">Information Line 2</td></tr>"
+"<tr><td class=\"style2\">Label3</td><td class=\"style1\">Information Line 3</td></tr>"
+"<tr><td class=\"style2\">Label4</td><td class=\"style1\">Information Line 4</td></tr>"
+"<tr><td class=\"style2\">Label5</td><td class=\"style1\">Information Line 5</td></tr>"
+"<tr><td class=\"style2\">Label6</td><td class=\"style1\">Information Line 6</td></tr>"
+"<tr><td class=\"style2\">Label7</td><td class=\"style1\">Information Line 7</td></tr>"
+"<tr><td class=\"style2\">Label8</td><td class=\"style1\">Information Line 8</td></tr>"
+"<tr><td class=\"style2\">Label9</td><td class=\"style1\">Information Line 9</td></tr>"
+"<tr><td class=\"style2\">Label10</td><td class=\"style1\">Information Line 10</td></tr>"
+"<tr><td class=\"style2\">Label11</td><td class=\"style1\">Information Line 11</td></tr>"
+"<tr><td class=\"style2\">Label12</td><td class=\"style1\">Information Line 12</td></tr>"
+"<tr><td class=\"style2\">Label13</td><td class=\"style1\">Information Line 13</td></tr>"
+"</table></body></html>";

            return tableStyle;
        }

        /// <summary>
        /// Builds a text summary of a person's or organization's phones and emails. Type names gain
        /// a "Phone" or "Email" suffix, with "EmailAddr" shortened to "Email". Example: a phone of
        /// type "Work" gives "[WorkPhone]: &lt;number&gt;".
        /// </summary>
        private string GetSpecialItemInfo(InfoObjectRalvotro item)
        {
            string toReturn = string.Empty;

            if (item.IsPerson)
            {
                var phones = this.dataAccess.GetAllPhoneNumbersForPersonOrOrg(item, true);

                foreach (var phone in phones)
                {
                    string phoneType = GlobalFormOperations.GetItemType(phone);

                    if (phoneType != "Phone")
                    {
                        phoneType = phoneType + "Phone";
                    }

                    // For persons, each entry ends with " \r\n" so every phone and email gets its
                    // own line.
                    toReturn = toReturn + "[" + phoneType + "]: " + phone.CurrentValue + " \r\n";
                }

                var emails = this.dataAccess.GetAllEmailAddressesForPersonOrOrg(item, true);

                foreach (var email in emails)
                {
                    string emailType = GlobalFormOperations.GetItemType(email);

                    if (emailType == "EmailAddr")
                    {
                        emailType = "Email";
                    }
                    else
                    {
                        emailType = emailType + "Email";
                    }

                    toReturn = toReturn + "[" + emailType + "]: " + email.CurrentValue + " \r\n";
                }

                return toReturn;
            }
            else if (item.IsOrganization)
            {
                var phones = this.dataAccess.GetAllPhoneNumbersForPersonOrOrg(item, true);

                foreach (var phone in phones)
                {
                    string phoneType = GlobalFormOperations.GetItemType(phone);

                    if (phoneType != "Phone")
                    {
                        phoneType = phoneType + "Phone";
                    }

                    // For organizations, entries are separated by spaces, with one line break
                    // between the phone run and the email run.
                    toReturn = toReturn + "[" + phoneType + "]: " + phone.CurrentValue + " ";
                }

                toReturn = toReturn + "\r\n";

                var emails = this.dataAccess.GetAllEmailAddressesForPersonOrOrg(item, true);

                foreach (var email in emails)
                {
                    string emailType = GlobalFormOperations.GetItemType(email);

                    if (emailType == "EmailAddr")
                    {
                        emailType = "Email";
                    }
                    else
                    {
                        emailType = emailType + "Email";
                    }

                    toReturn = toReturn + "[" + emailType + "]: " + email.CurrentValue + " ";
                }
            }

            // Objects that are neither persons nor organizations get an empty string.
            return toReturn;
        }

        /// <summary>
        /// A location or size counts as set only when both of its parts are nonzero. Example: (0,
        /// 300) leaves Location unchanged, while (10, 300) moves the form there.
        /// </summary>
        private void SetNewLocationAndSize()
        {
            // Set Location
            if (this.newLocation.X != 0 && this.newLocation.Y != 0)
            {
                this.Location = this.newLocation;
            }

            // Set Size
            if (this.newSize.Width != 0 && this.newSize.Height != 0)
            {
                this.Size = this.newSize;
            }
        }

        private void lblClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Leaving the text area or the form starts the 2-second countdown; entering either one
        /// stops it.
        /// </summary>
        private void txtPreview_MouseLeave(object sender, EventArgs e)
        {
            this.closeTimer.Start();
        }

        private void PreviewHoverForm_MouseLeave(object sender, EventArgs e)
        {
            this.closeTimer.Start();
        }

        private void PreviewHoverForm_MouseEnter(object sender, EventArgs e)
        {
            // Opacity is not lowered again when the mouse leaves; only unpinning in
            // btnPinned_Click sets 0.65.
            this.Opacity = 1;
            this.closeTimer.Stop();
        }

        private void txtPreview_MouseEnter(object sender, EventArgs e)
        {
            this.Opacity = 1;
            this.closeTimer.Stop();
        }

        private void PreviewHoverForm_MouseMove(object sender, MouseEventArgs e)
        {
        }

        #endregion Private Methods

        private void webBrowserPreview_Navigating_1(object sender, WebBrowserNavigatingEventArgs e)
        {
        }

        private void lblViewMore_MouseMove(object sender, MouseEventArgs e)
        {
            // do not close when moving mouse to this label
        }

        private void txtContextPath_MouseMove(object sender, MouseEventArgs e)
        {
            // do not close when moving mouse to this label
        }

        private void txtPreview_MouseMove(object sender, MouseEventArgs e)
        {
            // do not close when moving mouse to this label
        }

        private void txtCreatedModified_MouseMove(object sender, MouseEventArgs e)
        {
            // do not close when moving mouse to this label
        }

        private void lblViewMore_Click(object sender, EventArgs e)
        {
            // Web sites and the listed extensions open through the shell. Example: "XML" gives
            // "XML," and matches.
            if (this.previewObject.IsWebSite || "HTM,HML,XML,XSD,".Contains(this.previewObject.FileExtension + ","))
            {
                try
                {
                    ProcessStartInfo pi = new ProcessStartInfo();
                    // URL files always open their FilePath. Other objects open their stored WebUrl
                    // when they have one, and the file itself otherwise.
                    if(this.previewObject.FileExtension != "URL" && !string.IsNullOrEmpty(this.previewObject.WebUrl))
                    {
                        System.Diagnostics.Process.Start(this.previewObject.WebUrl);
                    }
                    else
                    {
                        pi.FileName = this.previewObject.FilePath;
                        System.Diagnostics.Process.Start(pi);
                    }
                }
                catch (Win32Exception ex)
                {
                    // A failed start is explained by whether the file still exists: if it is gone,
                    // the file was moved or deleted; if it is present, no application is
                    // associated.
                    string message = null;
                    
                    if(!File.Exists(this.previewObject.FilePath))
                    {
                        message = "The file was not found. The file may have been moved or deleted.";
                    }
                    else
                    {
                        message = "There does not appear to be an application associated with this file type on your system. Associate an application with this file type and then try again.";
                    }

                    new UserMessage("Operation Cancelled!", message, false, false);
                }
            }
            else if(this.previewObject.IsEmail || this.previewObject.IsNote || this.previewObject.IsToDo || this.previewObject.IsEvent ||
                this.previewObject.IsPerson || this.previewObject.IsOrganization)
            {
                // Outlook kinds are opened by entry id; this list uses IsToDo where
                // SetPreviewDisplay uses IsTask.
                this.dataAccess.OpenOutlookItemForViewing(this.previewObject.OutlookEntryId);
            }
            else if (this.previewObject.IsScannedFile)
            {
                var startInfo = new ProcessStartInfo
                {
                    FileName = this.previewObject.FilePath
                };
                try
                {
                    Process.Start(startInfo);
                }
                catch (Win32Exception)
                {
                    string message = null;

                    if(!File.Exists(this.previewObject.FilePath))
                    {
                        message = "The file was not found. The file may have been moved or deleted.";
                    }
                    else
                    {
                        message = "There does not appear to be an application associated with this file type on your system. Associate an application with this file type and then try again.";
                    }

                    new UserMessage("Operation Cancelled!", message, false, false);
                }
            }

            // The form closes after every branch, including one that only showed an error message.
            this.Close();
        }

        private void PreviewHoverForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The timer is stopped so its Elapsed cannot invoke onto a form that is closing.
            this.closeTimer.Stop();

            if (this.navigateThread != null)
            {
                // Abort raises ThreadAbortException in the page thread, which its catch receives.
                this.navigateThread.Abort();
            }

            // If Unload throws, the flag is cleared before Close is called again. The re-entered
            // FormClosing then skips Unload.
            if (this.unloadPreviewHandler && this.previewHandler != null)
            {
                try
                {
                    this.previewHandler.Unload();
                }
                catch
                {
                    this.unloadPreviewHandler = false;
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Hiding the form also aborts the page thread, so a hidden preview does not go on reading
        /// or navigating.
        /// </summary>
        private void PreviewHoverForm_VisibleChanged(object sender, EventArgs e)
        {
            if (!this.Visible)
            {
                if (this.navigateThread != null)
                {
                    this.navigateThread.Abort();
                }
            }
        }

        private void imagePreview_DoubleClick(object sender, EventArgs e)
        {
            // Opens the image with its associated application and closes the preview. If that
            // fails, a message is shown and the preview stays open.
            if (this.previewObject != null && this.previewObject.IsImage)
            {
                try
                {
                    var startInfo = new ProcessStartInfo
                    {
                        FileName = this.previewObject.FilePath
                    };

                    Process.Start(startInfo);
                    this.Close();
                }
                catch(Win32Exception ex)
                {
                    string message = null;

                    if(!File.Exists(this.previewObject.FilePath))
                    {
                        message = "The file was not found. Did you move or delete the file?";
                    }
                    else
                    {
                        message = "There does not appear to be an application associated with this file type on your system. Associate an application with this file type and then try again.";
                    }

                    new UserMessage("Operation Cancelled!", message, false, false);
                }
            }
        }

        /// <summary>
        /// After the user resizes the form, the handler gets txtPreview's new bounds so the preview
        /// follows the new size.
        /// </summary>
        private void PreviewHoverForm_ResizeEnd(object sender, EventArgs e)
        {
            if (this.previewHandler != null)
            {
                Rectangle bounds = this.txtPreview.Bounds;
                this.previewHandler.SetRect(ref bounds);
            }
        }

        private void btnStartOutlook_Click(object sender, EventArgs e)
        {
            // Only starts the process; the preview is not rebuilt here.
            bool processIsRunningOutlook = ProcessStarter.IsProcessRunning("OUTLOOK");

            if (!processIsRunningOutlook)
            {
                ProcessStarter.StartProcess("Outlook.exe");
            }
        }

        /// <summary>
        /// Toggles the shared pinned flag. An empty marker file mirrors the pinned state on disk:
        /// the form unpins if either the flag or the file is set, and pins only when both are
        /// clear. Pinning sets opacity 1 and creates the file; unpinning sets 0.65 and deletes it.
        /// </summary>
        private void btnPinned_Click(object sender, EventArgs e)
        {
            // The marker lives in the RalvotroData folder under the user's Personal (Documents)
            // folder.
            string oldPinnedFile = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\RalvotroData\\PreviewPinned.akn";
            if (GlobalFormOperations.PreviewHoverIsPinnedForKeydown || File.Exists(oldPinnedFile))
            {
                this.Opacity = .65;
                GlobalFormOperations.PreviewHoverIsPinnedForKeydown = false;

                if(File.Exists(oldPinnedFile))
                {
                    File.Delete(oldPinnedFile);
                }
            }
            else
            {
                this.Opacity = 1;
                GlobalFormOperations.PreviewHoverIsPinnedForKeydown = true;

                if(!File.Exists(oldPinnedFile))
                {
                    var fileStream = File.Create(oldPinnedFile);
                    fileStream.Close();
                }
            }
        }

        /// <summary>
        /// Acts on the text shown, which Load filled from FilePath for scanned files and from
        /// ContextPath otherwise.
        /// </summary>
        private void txtContextPath_DoubleClick(object sender, EventArgs e)
        {
            if (this.previewObject.IsScannedDir || this.previewObject.IsScannedFile)
            {
                if (!string.IsNullOrEmpty(this.txtContextPath.Text) && (File.Exists(this.txtContextPath.Text) || Directory.Exists(this.txtContextPath.Text)))
                {
                    if (File.Exists(this.txtContextPath.Text))
                    {
                        // "/select," opens Explorer with the file highlighted in its folder, while
                        // "/open," opens a directory itself.
                        var startInfo = new ProcessStartInfo("explorer.exe", " /select, \"" + this.txtContextPath.Text + "\"");
                        Process.Start(startInfo);
                    }
                    else if (Directory.Exists(this.txtContextPath.Text))
                    {
                        var startInfo = new ProcessStartInfo("explorer.exe", " /open, \"" + this.txtContextPath.Text + "\"");
                        Process.Start(startInfo);
                    }
                }
            }
            else if(this.previewObject.IsEmail)
            {
                EmailItemAkin item = this.dataAccess.GetOutlookEmailItem(this.previewObject.OutlookEntryId);

                // Needs both the folder entry id and store id, though only the entry ids are
                // passed on.
                if(item != null && !string.IsNullOrEmpty(item.OutlookFolderEntryId) && !string.IsNullOrEmpty(item.OutlookFolderStoreId))
                {
                    this.dataAccess.SetSelectedOutlookItemInFolder(item.OutlookFolderEntryId, this.previewObject.OutlookEntryId);
                }
            }
        }

        /// <summary>
        /// Every size change, including SetToMinHeight's, is stored globally; SetToMinHeight clears
        /// it again afterwards.
        /// </summary>
        private void PreviewHoverForm_Resize(object sender, EventArgs e)
        {
            GlobalFormOperations.PreviewHoverSize = this.Size;
        }

        private void PreviewHoverForm_Move(object sender, EventArgs e)
        {
            // Moves by the user are stored as the preferred position. A move made while
            // MovedAutomatic is set is skipped once, and the flag is cleared.
            if (!this.MovedAutomatic)
            {
                GlobalFormOperations.PreviewHoverPosition = this.Location;
            }
            else
            {
                this.MovedAutomatic = false;
            }
        }

        private void btnOpenOutlookItem_Click(object sender, EventArgs e)
        {
            this.dataAccess.OpenOutlookItemForViewing(this.previewObject.OutlookEntryId);
            this.Close();
        }

        private void btnShowOutlookItemLoc_Click(object sender, EventArgs e)
        {
            // The form closes only when the item and its folder ids were found and the item was
            // selected.
            EmailItemAkin item = this.dataAccess.GetOutlookEmailItem(this.previewObject.OutlookEntryId);

            if(item != null && !string.IsNullOrEmpty(item.OutlookFolderEntryId) && !string.IsNullOrEmpty(item.OutlookFolderStoreId))
            {
                this.dataAccess.SetSelectedOutlookItemInFolder(item.OutlookFolderEntryId, this.previewObject.OutlookEntryId);
            
                this.Close();
            }
        }

        #region Component Designer Generated Code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer's components container, then the form.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: text, browser and picture areas share the region from about Y 32 down,
        /// and the pin button sits top right. The form starts at 544×260 client size with opacity
        /// 0.65, and all form events used above are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtPreview = new System.Windows.Forms.RichTextBox();
            this.lblViewMore = new System.Windows.Forms.Label();
            this.txtContextPath = new System.Windows.Forms.TextBox();
            this.webBrowserPreview = new System.Windows.Forms.WebBrowser();
            this.lblLoading = new System.Windows.Forms.Label();
            this.txtCreatedModified = new System.Windows.Forms.TextBox();
            this.panelDivider = new System.Windows.Forms.Panel();
            this.btnStartOutlook = new System.Windows.Forms.Button();
            this.btnPinned = new System.Windows.Forms.Button();
            this.imagePreview = new System.Windows.Forms.PictureBox();
            this.btnOpenOutlookItem = new System.Windows.Forms.Button();
            this.btnShowOutlookItemLoc = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.imagePreview)).BeginInit();
            this.SuspendLayout();
            // 
            // txtPreview
            // 
            this.txtPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtPreview.BackColor = System.Drawing.Color.White;
            this.txtPreview.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtPreview.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtPreview.Location = new System.Drawing.Point(-1, 32);
            this.txtPreview.Name = "txtPreview";
            this.txtPreview.ReadOnly = true;
            this.txtPreview.Size = new System.Drawing.Size(546, 213);
            this.txtPreview.TabIndex = 0;
            this.txtPreview.Text = "";
            this.txtPreview.MouseEnter += new System.EventHandler(this.txtPreview_MouseEnter);
            this.txtPreview.MouseLeave += new System.EventHandler(this.txtPreview_MouseLeave);
            this.txtPreview.MouseMove += new System.Windows.Forms.MouseEventHandler(this.txtPreview_MouseMove);
            // 
            // lblViewMore
            // 
            this.lblViewMore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.lblViewMore.AutoSize = true;
            this.lblViewMore.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.lblViewMore.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(77)))), ((int)(((byte)(79)))), ((int)(((byte)(115)))));
            this.lblViewMore.Location = new System.Drawing.Point(436, 248);
            this.lblViewMore.Name = "lblViewMore";
            this.lblViewMore.Size = new System.Drawing.Size(66, 13);
            this.lblViewMore.TabIndex = 2;
            this.lblViewMore.Text = "View More...";
            this.lblViewMore.Click += new System.EventHandler(this.lblViewMore_Click);
            this.lblViewMore.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lblViewMore_MouseMove);
            // 
            // txtContextPath
            // 
            this.txtContextPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtContextPath.BackColor = System.Drawing.Color.White;
            this.txtContextPath.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtContextPath.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtContextPath.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(49)))), ((int)(((byte)(90)))), ((int)(((byte)(232)))));
            this.txtContextPath.Location = new System.Drawing.Point(1, 0);
            this.txtContextPath.Multiline = true;
            this.txtContextPath.Name = "txtContextPath";
            this.txtContextPath.Size = new System.Drawing.Size(524, 16);
            this.txtContextPath.TabIndex = 3;
            this.txtContextPath.DoubleClick += new System.EventHandler(this.txtContextPath_DoubleClick);
            this.txtContextPath.MouseMove += new System.Windows.Forms.MouseEventHandler(this.txtContextPath_MouseMove);
            // 
            // webBrowserPreview
            // 
            this.webBrowserPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.webBrowserPreview.Location = new System.Drawing.Point(-1, 20);
            this.webBrowserPreview.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowserPreview.Name = "webBrowserPreview";
            this.webBrowserPreview.Size = new System.Drawing.Size(545, 225);
            this.webBrowserPreview.TabIndex = 4;
            this.webBrowserPreview.Visible = false;
            this.webBrowserPreview.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.webBrowserPreview_Navigating_1);
            // 
            // lblLoading
            // 
            this.lblLoading.AutoSize = true;
            this.lblLoading.Font = new System.Drawing.Font("Calisto MT", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLoading.Location = new System.Drawing.Point(163, 78);
            this.lblLoading.Name = "lblLoading";
            this.lblLoading.Size = new System.Drawing.Size(83, 19);
            this.lblLoading.TabIndex = 5;
            this.lblLoading.Text = "Loading...";
            // 
            // txtCreatedModified
            // 
            this.txtCreatedModified.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtCreatedModified.BackColor = System.Drawing.Color.White;
            this.txtCreatedModified.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtCreatedModified.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtCreatedModified.Location = new System.Drawing.Point(10, 19);
            this.txtCreatedModified.Name = "txtCreatedModified";
            this.txtCreatedModified.Size = new System.Drawing.Size(533, 13);
            this.txtCreatedModified.TabIndex = 6;
            this.txtCreatedModified.MouseMove += new System.Windows.Forms.MouseEventHandler(this.txtCreatedModified_MouseMove);
            // 
            // panelDivider
            // 
            this.panelDivider.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelDivider.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(71)))), ((int)(((byte)(65)))), ((int)(((byte)(103)))));
            this.panelDivider.Location = new System.Drawing.Point(-1, 32);
            this.panelDivider.Name = "panelDivider";
            this.panelDivider.Size = new System.Drawing.Size(545, 1);
            this.panelDivider.TabIndex = 23;
            // 
            // btnStartOutlook
            // 
            this.btnStartOutlook.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnStartOutlook.Location = new System.Drawing.Point(10, 106);
            this.btnStartOutlook.Name = "btnStartOutlook";
            this.btnStartOutlook.Size = new System.Drawing.Size(83, 23);
            this.btnStartOutlook.TabIndex = 25;
            this.btnStartOutlook.Text = "Start Outlook";
            this.btnStartOutlook.UseVisualStyleBackColor = true;
            this.btnStartOutlook.Visible = false;
            this.btnStartOutlook.Click += new System.EventHandler(this.btnStartOutlook_Click);
            // 
            // btnPinned
            // 
            this.btnPinned.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnPinned.BackgroundImage = global::DorneRix.Ralvotro.CommonOperationsAndControls.Properties.Resources.Pinned4848;
            this.btnPinned.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnPinned.Location = new System.Drawing.Point(525, -1);
            this.btnPinned.Name = "btnPinned";
            this.btnPinned.Size = new System.Drawing.Size(20, 20);
            this.btnPinned.TabIndex = 26;
            this.btnPinned.UseVisualStyleBackColor = true;
            this.btnPinned.Click += new System.EventHandler(this.btnPinned_Click);
            // 
            // imagePreview
            // 
            this.imagePreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.imagePreview.Location = new System.Drawing.Point(-1, 39);
            this.imagePreview.Name = "imagePreview";
            this.imagePreview.Size = new System.Drawing.Size(237, 223);
            this.imagePreview.TabIndex = 24;
            this.imagePreview.TabStop = false;
            this.imagePreview.Visible = false;
            this.imagePreview.DoubleClick += new System.EventHandler(this.imagePreview_DoubleClick);
            // 
            // btnOpenOutlookItem
            // 
            this.btnOpenOutlookItem.BackColor = System.Drawing.Color.WhiteSmoke;
            this.btnOpenOutlookItem.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnOpenOutlookItem.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnOpenOutlookItem.Location = new System.Drawing.Point(0, 32);
            this.btnOpenOutlookItem.Name = "btnOpenOutlookItem";
            this.btnOpenOutlookItem.Size = new System.Drawing.Size(176, 23);
            this.btnOpenOutlookItem.TabIndex = 27;
            this.btnOpenOutlookItem.Text = "Open Outlook Item";
            this.btnOpenOutlookItem.UseVisualStyleBackColor = false;
            this.btnOpenOutlookItem.Visible = false;
            this.btnOpenOutlookItem.Click += new System.EventHandler(this.btnOpenOutlookItem_Click);
            // 
            // btnShowOutlookItemLoc
            // 
            this.btnShowOutlookItemLoc.BackColor = System.Drawing.Color.WhiteSmoke;
            this.btnShowOutlookItemLoc.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnShowOutlookItemLoc.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnShowOutlookItemLoc.Location = new System.Drawing.Point(175, 32);
            this.btnShowOutlookItemLoc.Name = "btnShowOutlookItemLoc";
            this.btnShowOutlookItemLoc.Size = new System.Drawing.Size(176, 23);
            this.btnShowOutlookItemLoc.TabIndex = 28;
            this.btnShowOutlookItemLoc.Text = "Show Outlook Item Location";
            this.btnShowOutlookItemLoc.UseVisualStyleBackColor = false;
            this.btnShowOutlookItemLoc.Visible = false;
            this.btnShowOutlookItemLoc.Click += new System.EventHandler(this.btnShowOutlookItemLoc_Click);
            // 
            // PreviewHoverForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(544, 260);
            this.Controls.Add(this.btnShowOutlookItemLoc);
            this.Controls.Add(this.btnOpenOutlookItem);
            this.Controls.Add(this.btnPinned);
            this.Controls.Add(this.btnStartOutlook);
            this.Controls.Add(this.panelDivider);
            this.Controls.Add(this.txtCreatedModified);
            this.Controls.Add(this.lblLoading);
            this.Controls.Add(this.webBrowserPreview);
            this.Controls.Add(this.txtContextPath);
            this.Controls.Add(this.lblViewMore);
            this.Controls.Add(this.txtPreview);
            this.Controls.Add(this.imagePreview);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "PreviewHoverForm";
            this.Opacity = 0.65;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PreviewHoverForm_FormClosing);
            this.Load += new System.EventHandler(this.PreviewHoverForm_Load);
            this.ResizeEnd += new System.EventHandler(this.PreviewHoverForm_ResizeEnd);
            this.VisibleChanged += new System.EventHandler(this.PreviewHoverForm_VisibleChanged);
            this.MouseEnter += new System.EventHandler(this.PreviewHoverForm_MouseEnter);
            this.MouseLeave += new System.EventHandler(this.PreviewHoverForm_MouseLeave);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.PreviewHoverForm_MouseMove);
            this.Move += new System.EventHandler(this.PreviewHoverForm_Move);
            this.Resize += new System.EventHandler(this.PreviewHoverForm_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.imagePreview)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion Component Designer Generated Code
    }
}
