/*
 * Shows a borderless, non-activating hover window that previews one item: a file, web page, image,
 * mail item, contact, task, note or calendar event. The constructor stores the item and data
 * source, then Load applies any stored position and size and starts a background thread running
 * SetPreviewDisplay. SetPreviewDisplay fills the header and hands off to one Show* routine, picked
 * by the item's type flags. The Show* routines reach the controls only through Invoke. Several of
 * them start further worker threads. A two-second System.Timers timer closes the form once the
 * cursor is outside its bounds, unless the shared
 * GlobalFormOperations.PreviewHoverIsPinnedForKeydown flag is set. Resize and Move write the
 * form's size and position back into GlobalFormOperations.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.Ralvotro.CommonOperationsAndControls.MouseKeyboard;
using DorneRix.Ralvotro.CommonOperationsAndControls.Properties;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.ProcessManagement;
using DorneRix.Ralvotro.WCFSharedContracts;
using Microsoft.Win32;
using Timer = System.Timers.Timer;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public partial class PreviewHoverForm : Form
    {

        #region private vars
        /// <summary>
        /// Written into txtPreview by ShowEmail, ShowPersonOrg, ShowTask, ShowNote and ShowEvent
        /// when no OUTLOOK process is found, even after the optional auto-start. btnStartOutlook is
        /// made visible alongside it.
        /// </summary>
        private const string OutlookNotRunning = "Outlook is not currently running. In order for Outlook item previews to work, Outlook must be running. Please click the 'Start Outlook' button if you wish to start Outlook.";
        /// <summary>
        /// Delay in milliseconds before a close check runs. StartClose and the mouse-leave handlers
        /// start the timer, so the form closes about 2 seconds after the cursor leaves, provided it
        /// is still outside then.
        /// </summary>
        private const int CloseTimerInterval = 2000;
        /// <summary>
        /// A zero in either coordinate means "not set": SetNewLocationAndSize applies this value
        /// only when both X and Y are non-zero.
        /// </summary>
        private Point newLocation = new Point(0, 0);  //Default location
        private Size newSize = new Size(0, 0);

        /// <summary>
        /// The item being previewed. It is read by every Show* routine and by the click handlers.
        /// ShowWebPage may write a discovered URL back into it.
        /// </summary>
        private InfoObjectRalvotro previewObject;

        /// <summary>
        /// Control that receives focus after the form hands an MSG preview to the external
        /// previewer process and closes itself.
        /// </summary>
        private Control referenceControl;
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, which is why
        /// closeTimer_Elapsed marshals its bounds check through Invoke.
        /// </summary>
        private Timer closeTimer;
        /// <summary>
        /// Standard Win32 extended style that stops the window from becoming the active window when
        /// shown or clicked. It is OR-ed in by the CreateParams override.
        /// </summary>
        private const int WS_EX_NOACTIVATE = 0x08000000;	 //WS_EX_NOACTIVATE constant
        private const int WS_EX_TOPMOST = 0x00000008;
        /// <summary>
        /// Standard Win32 tool-window style: the window gets a small caption and does not appear in
        /// the taskbar.
        /// </summary>
        private const int WS_EX_TOOLWINDOW = 0x00000080;

        /// <summary>
        /// Source for the mail, contact, task, note and event data. It is also used to persist URL
        /// updates and to remove items whose file or directory has vanished.
        /// </summary>
        private IDataAccess dataAccess;

        /// <summary>
        /// Set in the constructor from where the cursor sits relative to the form's bounds at
        /// construction time. mouseEnteredBounds is also exposed through MouseEnteredBounds for
        /// other forms to set.
        /// </summary>
        private bool mouseStartedBelow, mouseStartedAbove, mouseEnteredBounds = false;

        /// <summary>
        /// Worker thread started by ShowWebPage. It is kept so that closing or hiding the form can
        /// abort it.
        /// </summary>
        private Thread navigateThread = null;

        /// <summary>
        /// Shell preview handler hosted inside txtPreview's window by ShowSpecialFile. FormClosing
        /// unloads it and ResizeEnd resizes it.
        /// </summary>
        private IPreviewHandler previewHandler;

        /// <summary>
        /// Cleared when Unload throws in FormClosing, so the Close call that follows does not try
        /// to unload the handler a second time.
        /// </summary>
        private bool unloadPreviewHandler = true;

        //This is a flag that can be used for setting whether the Preview Handler is loading a preview at the moment (such as when a PPT is loadingPreview)
        private volatile bool isLoadingPreview = false;

        private volatile bool Outlook32PreviewerOpened = false;


        #endregion private vars
        /// <summary>
        /// Volatile backing field because ShowSpecialFile sets it from a UI-thread Invoke while
        /// other code may read it from another thread. In this form it is set to true only for PPT
        /// and PPTX previews.
        /// </summary>
        public bool IsLoadingPreview
        {
            get { return isLoadingPreview; }
            set { isLoadingPreview = value; }
        }

        //Used to determine if the Mouse is over the area of this form or any parent forms (such as the PreviewOptionsForm)
        public bool MouseEnteredBounds
        {
            get { return mouseEnteredBounds; }
            set { mouseEnteredBounds = value; }
        }

        //Keep the form from receiving the focus when it is displayed

        protected override bool ShowWithoutActivation
        {
            // Returning true makes WinForms show the window without activating it, which matches
            // the no-activate extended style below.
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Adds no-activate and tool-window extended styles to whatever base.CreateParams returns.
        /// WinForms reads this when it creates the window handle, so changes take effect only at
        /// handle creation.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ExStyle |= WS_EX_NOACTIVATE;     //WS_EX_NOACTIVATE
                cp.ExStyle |= WS_EX_TOOLWINDOW;   //WS_EX_TOOLWINDOW
                return cp;
            }
        }

        //Sets the location of the form.
        public Point NewLocation
        {
            get { return newLocation; }
            // Stores the location and, when an item is set and the form is alive, calls Show. The
            // stored value is applied by SetNewLocationAndSize from the Load handler, so it
            // positions the form when Show triggers the first Load.
            set
            {
                newLocation = value;
                if (PreviewObject != null && !this.IsDisposed)
                {
                    Show();
                }
            }
        }

        //Sets the size of the form.
        public Size NewSize
        {
            get { return newSize; }
            set { newSize = value; }
        }
        /// <summary>
        /// Exposes the close timer so callers outside the form can stop or start the auto-close
        /// countdown.
        /// </summary>
        public Timer CloseTimer
        {
            get { return closeTimer; }
            set { closeTimer = value; }
        }

        //Used for setting the object that the form will display, for preview, whenever the form is shown.
        public InfoObjectRalvotro PreviewObject
        {
            get { return previewObject; }
            set { previewObject = value; }
        }

        /// <summary>
        /// One tooltip component holds the texts for both btnPinned and txtContextPath.
        /// </summary>
        ToolTip toolTip = new ToolTip();

        /// <summary>
        /// Wires the form up before it is shown. It needs a non-null item, because the tooltip
        /// selection at the end reads its type flags.
        /// </summary>
        public PreviewHoverForm(InfoObjectRalvotro setPreviewObject, IDataAccess setDataAccess, Control setReferenceControl)
        {
            InitializeComponent();

            dataAccess = setDataAccess;

            referenceControl = setReferenceControl;
            // Ends any previous external MSG previewer process and clears the shared started flag.
            // A new hover form therefore starts with no leftover external preview window.
            ProcessStarter.KillProcess("Akin32MSGPreviewer");
            GlobalFormOperations.MSG32PreviewerProcStarted = false;
            previewObject = setPreviewObject;

            // The timer is created stopped. Nothing closes the form until StartClose or a
            // mouse-leave handler starts it.
            closeTimer = new Timer();
            closeTimer.Interval = CloseTimerInterval;

            closeTimer.Elapsed += closeTimer_Elapsed;


            webBrowserPreview.DocumentCompleted += webBrowserPreview_DocumentCompleted;
            webBrowserPreview.Navigating += webBrowserPreview_Navigating;

            // Compares the cursor against Bounds as they stand at construction, before Load moves
            // or resizes the form. A cursor above the top edge sets mouseStartedAbove, and one
            // below the bottom edge sets mouseStartedBelow.
            Point mPosition = GlobalMouseHandler.Instance.MousePosition;
            if (mPosition.Y < this.Bounds.Top)
            {
                mouseStartedAbove = true;
            }
            if (GlobalMouseHandler.Instance.MousePosition.Y > this.Bounds.Bottom)
            {
                mouseStartedBelow = true;
            }

            // Subscribes to the process-wide mouse hook's MouseMove event.
            GlobalMouseKeyboardHooker.MouseMove += MouseManager_MouseMove;

            toolTip.SetToolTip(this.btnPinned, "Keep the preview window open");
            // The context-path tooltip promises exactly what txtContextPath_DoubleClick does for
            // that item type. Scanned files and directories open in Explorer, and email items are
            // selected in their folder.
            if (previewObject.IsScannedFile || previewObject.IsScannedDir)
            {
                toolTip.SetToolTip(txtContextPath, "Double-click to open file/dir location");
            }
            else if (previewObject.IsEmail)
            {
                toolTip.SetToolTip(txtContextPath, "Double-click to show the folder/email in Outlook");
            }
        }

        /// <summary>
        /// Runs on a timer thread. It stops the timer first so each start gives one check. Then,
        /// through Invoke, it closes the form only if the cursor is outside Bounds.
        /// </summary>
        private void closeTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            closeTimer.Stop();
            // The checks on disposal and handle state come before Invoke, because Invoke on a
            // disposed control or one without a handle throws. A pinned form never closes from the
            // timer.
            if (!GlobalFormOperations.PreviewHoverIsPinnedForKeydown && !IsDisposed && IsHandleCreated && !txtPreview.IsDisposed)
            {
                txtPreview.Invoke(new MethodInvoker(delegate
                {
                    if (!GlobalFormOperations.PointIsWithinBounds(GlobalMouseHandler.Instance.MousePosition, Bounds))
                    {
                        this.Close();
                    }
                }));
            }
        }

        /// <summary>
        /// Resets the interval before starting, so the countdown is always a full 2000 ms. For
        /// example, a call at t=0 with the cursor away runs the close check at about t=2 s.
        /// </summary>
        public void StartClose()
        {
            closeTimer.Interval = CloseTimerInterval;
            closeTimer.Start();
        }

        private void MouseManager_MouseMove(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Stops the countdown while a page loads so the form is not closed mid-navigation, and
        /// shows the loading label until DocumentCompleted hides it.
        /// </summary>
        private void webBrowserPreview_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            closeTimer.Stop();
            lblLoading.Visible = true;
        }

        /// <summary>
        /// Makes the browser visible through Invoke, then restarts the close countdown from zero.
        /// </summary>
        private void webBrowserPreview_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            webBrowserPreview.Invoke(new MethodInvoker(delegate
                                        {
                                            webBrowserPreview.Visible = true;
                                        }));
            // Stop followed by Start resets a running System.Timers.Timer, so the 2-second window
            // counts from document completion rather than from an earlier start.
            closeTimer.Stop();
            closeTimer.Start();
            lblLoading.Visible = false;
        }

        /// <summary>
        /// Same close check as closeTimer_Elapsed but without Invoke, so it has to run on the UI
        /// thread. A pinned form is not closed.
        /// </summary>
        private void closeTimer_Tick(object sender, EventArgs e)
        {
            if (!IsDisposed)
            {
                closeTimer.Stop();

                if (!GlobalFormOperations.PreviewHoverIsPinnedForKeydown)
                {
                    if (!GlobalFormOperations.PointIsWithinBounds(GlobalMouseHandler.Instance.MousePosition, Bounds))
                    {
                        Close();
                    }
                }
            }
        }

        /// <summary>
        /// Applies the stored position and size, makes a pinned form fully opaque, fills the
        /// context path, then builds the preview off the UI thread.
        /// </summary>
        private void PreviewHoverForm_Load(object sender, EventArgs e)
        {
            SetNewLocationAndSize();

            if (GlobalFormOperations.PreviewHoverIsPinnedForKeydown)
            {
                this.Opacity = 1;
            }

            if (PreviewObject != null)
            {
                // Scanned files show their full file path; every other item type shows its
                // ContextPath.
                if(previewObject.IsScannedFile)
                {
                    txtContextPath.Text = previewObject.FilePath;
                }
                else
                {
                    txtContextPath.Text = previewObject.ContextPath;
                }

                // SetPreviewDisplay may block, for example in the 3-second wait after
                // auto-starting Outlook or while reading files. It therefore runs on a background
                // thread that will not keep the process alive.
                new Thread(delegate ()
                               {
                                   this.SetPreviewDisplay();
                               }) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// Used after a shrink to 75 pixels. If the form's top edge is above the cursor, the form
        /// moves down by a fixed 240 pixels.
        /// </summary>
        private void ResetPositionOnHeightChange()
        {
            this.Invoke(new MethodInvoker(delegate
                                  {
                                      Point pFormLocation = this.Location;
                                      if (pFormLocation.Y < GlobalMouseHandler.Instance.MousePosition.Y)
                                      {
                                          // For example, a form at Y=100 with the cursor at Y=400
                                          // moves to Y=340. A form whose top is already at or
                                          // below the cursor is left in place.
                                          this.Location = new Point(Location.X, Location.Y + 240);
                                      }
                                  }));
        }

        /// <summary>
        /// Resets the visible control set to the plain text box and writes the date line. It does
        /// nothing if the window handle does not exist yet, because Invoke would throw.
        /// </summary>
        private void ShowHeaderInfo()
        {
            if (this.IsHandleCreated)
            {
                this.Invoke(new MethodInvoker(delegate
                {
                    lblLoading.Visible = false;
                    webBrowserPreview.Visible = false;
                    txtPreview.Visible = true;
                    lblViewMore.Text = @"Edit/View More...";
                    string createdModifiedStg = "Created:[" + previewObject.CreateDateTime + "]   ";

                    if (previewObject.IsEvent)
                    {
                        createdModifiedStg += "EventDate:[" + previewObject.ToDoDeadline + "]";
                    }
                    else
                    {
                        createdModifiedStg += "Modified:[" + previewObject.ModifiedDateTime + "]";
                    }

                    txtCreatedModified.Text = createdModifiedStg;
                }));
            }
        }

        /// <summary>
        /// Hides the text-based controls, then resolves a URL on navigateThread. If one is found it
        /// navigates to it; otherwise it renders the file's own HTML.
        /// </summary>
        private void ShowWebPage()
        {
            this.Invoke(new MethodInvoker(delegate
            {
                txtPreview.Visible = false;
                panelDivider.Visible = false;
                txtCreatedModified.Visible = false;
                webBrowserPreview.ScriptErrorsSuppressed = true;
            }));

            string htmlText = null;
            string webPageUrl = null;
            // Any exception in this thread, including a failed file read or bad URL slicing, is
            // caught below and leaves the browser as it was.
            navigateThread = new Thread(() =>
            {
                try
                {
                    // With no stored WebUrl, the file text is scanned for a "BASEURL=" line. Only
                    // when that is absent is a plain "URL=" line searched for.
                    if (string.IsNullOrEmpty(previewObject.WebUrl))
                    {
                        htmlText = FileOperationsCommon.GetTextFromFileSimple(previewObject.FilePath);
                        string URLSearchStringRef = "BASEURL=";
                        // IndexOf returns -1 when the marker is missing. The checks below treat
                        // any negative index as "no URL".
                        int idx = htmlText.IndexOf(URLSearchStringRef);

                        if (GlobalsAkin.PreviewWebPages)
                        {
                            // BASEURL= is searched first, so a file with both markers uses the
                            // BASEURL line. Searching for "URL=" alone would otherwise also hit
                            // inside "BASEURL=".
                            if (idx < 0)
                            {
                                URLSearchStringRef = "URL=";
                                idx = htmlText.IndexOf(URLSearchStringRef);
                            }


                            // The marker must start within the first 1000 characters, and the line
                            // it starts must end within 600 characters of the marker.
                            if (idx > -1 && idx < 1000)
                            {
                                // The URL runs to the next carriage return after the marker. Line
                                // endings without "\r" give EOL = -1.
                                int EOL = htmlText.IndexOf("\r", idx);  //carriage return code.
                                if ((EOL - idx <= 600))
                                {
                                    // Worked case: marker "URL=" at idx 20 gives urlstartpos 24.
                                    // With the "\r" at 40, Substring(24, 16) takes the 16
                                    // characters between.
                                    int urlstartpos = idx + URLSearchStringRef.Length;
                                    webPageUrl = htmlText.Substring(urlstartpos, EOL - urlstartpos);

                                    // A URL containing a double quote is rejected, and the file's
                                    // own HTML is shown instead.
                                    if (webPageUrl.Contains("\""))
                                        webPageUrl = null;
                                }
                            }
                            if (!string.IsNullOrEmpty(webPageUrl))
                            {
                                // Saves the found URL on the item and persists it. Later previews
                                // of the same item then take the else branch and skip reading the
                                // file.
                                previewObject.WebUrl = webPageUrl;
                                dataAccess.UpdateInfoObject(previewObject, ToDoDeadlineTypes.None, false, false, false, true);
                            }
                        }
                    }
                    else
                    {
                        if (GlobalsAkin.PreviewWebPages)
                        {
                            webPageUrl = previewObject.WebUrl;
                        }
                    }

                    // With a URL the browser navigates to the live page; without one it renders
                    // htmlText, the text read from the file.
                    if (!string.IsNullOrEmpty(webPageUrl))
                    {
                        webBrowserPreview.Invoke(new MethodInvoker(delegate
                                                                       {
                                                                           // Navigation is allowed only around this one
                                                                           // Navigate call. Setting AllowNavigation back to
                                                                           // false stops the page from moving the control to
                                                                           // other pages afterwards.
                                                                           webBrowserPreview.AllowNavigation = true;
                                                                           webBrowserPreview.Navigate(webPageUrl);
                                                                           webBrowserPreview.AllowNavigation = false;

                                                                           lblViewMore.Text = "Viewn in Browser";
                                                                       }));

                    }
                    else
                    {
                        // DocumentText loads HTML from a string. Script errors are suppressed by
                        // the setting made before the thread started.
                        this.Invoke(new MethodInvoker(delegate
                        {
                            webBrowserPreview.DocumentText = htmlText;
                        }));
                    }
                }
                catch (Exception exc)
                {
                    string errMsg = exc.Message;
                }
            });
            navigateThread.IsBackground = true;
            navigateThread.Start();
        }

        /// <summary>
        /// Shows the picture box at once, then loads, scales and assigns the image on a separate
        /// background thread. Load failures close the form unless it is pinned.
        /// </summary>
        private void ShowImage()
        {
            this.Invoke(new MethodInvoker(delegate
                                              {
                                                  imagePreview.Visible = true;
                                              }));

            new Thread(() =>
            {
                try
                {
                    // A null item or an empty path skips loading entirely, leaving the picture box
                    // visible and empty.
                    if (this.previewObject != null && !string.IsNullOrEmpty(previewObject.FilePath))
                    {
                        using (var imageTemp = new FileStream(previewObject.FilePath, FileMode.Open, FileAccess.Read))
                        {
                            // GDI+ may still read the stream, so the image is copied before it closes.
                            Image source = Image.FromStream(imageTemp);
                            Image img = new Bitmap(source);
                            source.Dispose();
                            imageTemp.Close();

                            // Computes a target rectangle from the image and the picture box's
                            // client area. GetScaledImage then draws the image into that
                            // rectangle.
                            Rectangle newRect = ImageProcessing.GetNewRectangleScaledBasedOnImage(img, this.imagePreview.ClientRectangle);

                            // The scaled image is assigned on the UI thread only while the window
                            // handle exists. Invoke would fail on a form whose handle is gone.
                            if (IsHandleCreated)
                            {
                                this.imagePreview.Invoke(new MethodInvoker(delegate
                                                                                  {
                                                                                      this.imagePreview.Image = ImageProcessing.GetScaledImage(img, newRect);
                                                                                  }));
                            }
                            // Disposes the unscaled copy once the scaled image has been made from
                            // it. The picture box keeps only the scaled image.
                            img.Dispose();
                        }
                    }
                }
                catch (OutOfMemoryException)
                {
                    if (!GlobalFormOperations.PreviewHoverIsPinnedForKeydown)
                    {
                        this.Invoke(new MethodInvoker(delegate
                        {
                            this.Close();
                        }));
                    }
                }
                catch (ArgumentException)
                {
                    if (!GlobalFormOperations.PreviewHoverIsPinnedForKeydown)
                    {
                        this.Invoke(new MethodInvoker(delegate
                        {
                            this.Close();
                        }));
                    }
                }
                catch (DirectoryNotFoundException)
                {
                    // A vanished directory or file leads to a message, removal of the item through
                    // dataAccess, a trace line, and closing unless pinned.
                    new UserMessage("Directory Not Found!", "The specified directory was not found. The directory may have been moved or deleted.");
                    dataAccess.DeleteItemFromTopic(this.previewObject, true);
                    // Sub-directory was not found
                    // Directory that was selected may have been deleted/renamed/moved, etc.
                    FileOperationsCommon.TraceOperation(DateTime.Now, "Deleted Item in method PreviewHoverForm.SetPreviewDisplay DirectoryNotFoundException: " + this.previewObject.CurrentValue + " FilePath:" + this.previewObject.FilePath);
                    if (!GlobalFormOperations.PreviewHoverIsPinnedForKeydown)
                    {
                        this.Invoke(new MethodInvoker(delegate
                        {
                            this.Close();
                        }));
                    }
                }
                catch (FileNotFoundException)
                {
                    // File cannot be found
                    // File that was selected may have been deleted/renamed/moved, etc.
                    new UserMessage("File Not Found!", "The specified file was not found. The file may have been moved or deleted.");
                    dataAccess.DeleteItemFromTopic(this.previewObject, true);
                    FileOperationsCommon.TraceOperation(DateTime.Now, "Deleted Item in method PreviewHoverForm.SetPreviewDisplay FileNotFoundException: " + this.previewObject.CurrentValue + " FilePath:" + this.previewObject.FilePath);
                    if (!GlobalFormOperations.PreviewHoverIsPinnedForKeydown)
                    {
                        this.Invoke(new MethodInvoker(delegate
                        {
                            this.Close();
                        }));
                    }
                }
                catch (Exception)
                {
                    // File cannot be previewed.
                }
            }) { IsBackground = true }.Start();

            // Runs right after the loader thread starts, usually before the image is ready, so the
            // picture box sits above the other preview controls while it loads.
            this.Invoke(new MethodInvoker(delegate
                                              {
                                                  imagePreview.BringToFront();
                                              }));
        }

        /// <summary>
        /// Needs the Outlook install flag. It may start Outlook and wait 3 seconds, then shows the
        /// mail body as plain text, RTF or HTML with the open and show-location buttons.
        /// </summary>
        private void ShowEmail()
        {
            bool outlookIsRunning;

            // Without a usable install the form shrinks to 75 pixels and may move down. No Outlook
            // process check or start is attempted.
            if (GlobalsAkin.OutlookInstallIsGood)
            {
                outlookIsRunning = ProcessStarter.IsProcessRunning("OUTLOOK");

                // With auto-start on, it starts Outlook, sleeps for 3 seconds on this background
                // thread, and checks the process again. If Outlook still is not found, the "not
                // running" text is shown.
                if (GlobalsAkin.AutoStartOutlook && !outlookIsRunning)
                {
                    ProcessStarter.StartProcess("Outlook.exe");
                    Thread.Sleep(TimeSpan.FromSeconds(3));
                    outlookIsRunning = ProcessStarter.IsProcessRunning("OUTLOOK");
                }

                if (outlookIsRunning)
                {
                    // A null result, meaning the item could not be fetched, collapses the form to
                    // its minimum height.
                    EmailItemAkin email = dataAccess.GetOutlookEmailItem(previewObject.OutlookEntryId, null);
                    if (email != null)
                    {
                        this.Invoke(new MethodInvoker(delegate
                        {

                            // Moves the text box down and shortens it by the button height plus
                            // one pixel, making room for btnOpenOutlookItem. With a 23-pixel
                            // button, the top moves 24 pixels down and the height loses 24.
                            txtPreview.Location = new Point(txtPreview.Location.X, txtPreview.Location.Y + btnOpenOutlookItem.Height + 1);
                            txtPreview.Height = txtPreview.Height - (btnOpenOutlookItem.Height + 1);

                            // BodyFormat selects the control. "PLAIN" goes to Text, "RTF" to Rtf,
                            // and "HTML" to the browser. Any other value leaves the body unshown,
                            // while the buttons and caption are still set.
                            if (email.BodyFormat == "PLAIN")
                            {
                                txtPreview.Text = email.Body;
                            }
                            else if (email.BodyFormat == "RTF")
                            {
                                txtPreview.Rtf = email.Body;
                            }
                            else if (email.BodyFormat == "HTML")
                            {
                                // Places the browser directly under the open button and sizes it
                                // to the form's height minus 13 pixels below its top. For example,
                                // a 300-pixel form with the browser top at 50 gives a height of
                                // 237.
                                webBrowserPreview.Location = new Point(webBrowserPreview.Location.X, btnOpenOutlookItem.Location.Y + btnOpenOutlookItem.Height);
                                webBrowserPreview.Height = this.Height - (webBrowserPreview.Location.Y + 13);

                                webBrowserPreview.ScriptErrorsSuppressed = true;
                                webBrowserPreview.Visible = true;
                                webBrowserPreview.BringToFront();
                                webBrowserPreview.DocumentText = email.Body;
                            }

                            btnOpenOutlookItem.Visible = true;
                            btnShowOutlookItemLoc.Visible = true;
                            // Takes the sender/recipient fragment from the item's name. "[R:"
                            // becomes "Received From:", "[S:" becomes "Sent To:", and every "]" is
                            // removed. For example, "[R:Sales Team]" becomes "Received From:Sales
                            // Team".
                            string emailInfo = StringParsing.GetEmailInformationFromItemName(previewObject.CurrentValue);
                            if (!String.IsNullOrEmpty(emailInfo))
                            {
                                if (emailInfo.Contains("[R:"))
                                {
                                    emailInfo = emailInfo.Replace("[R:", "Received From:").Replace("]", string.Empty);
                                }
                                else if (emailInfo.Contains("[S:"))
                                {
                                    emailInfo = emailInfo.Replace("[S:", "Sent To:").Replace("]", string.Empty);
                                }

                                this.Text = emailInfo;
                            }

                            if (!String.IsNullOrEmpty(email.OutlookFolderEntryId) && !String.IsNullOrEmpty(email.OutlookFolderName))
                            {
                                // When the mail's folder is known, the folder name is prefixed to
                                // the context path, as in "Inbox\" followed by ContextPath.
                                txtContextPath.Text = email.OutlookFolderName + "\\" + previewObject.ContextPath;
                            }
                        }));
                    }
                    else
                    {
                        // The shrink runs through its own Invoke. Unlike the install-missing
                        // branch, the form is not moved down here.
                        SetToMinHeight();
                    }
                }
                else
                {
                    // Outlook is not running: the message explains why no preview appears, and the
                    // Start Outlook button lets the user launch it.
                    this.Invoke(new MethodInvoker(delegate
                    {
                        txtPreview.Text = OutlookNotRunning;
                        btnStartOutlook.Visible = true;
                    }));
                }
            }
            else
            {
                SetToMinHeight();
                ResetPositionOnHeightChange();
            }
        }

        /// <summary>
        /// Fetches the contact and fills the thirteen-row HTML template with up to three email
        /// links, five phone numbers and five addresses, shown in the browser below the open
        /// button.
        /// </summary>
        private void ShowPersonOrg()
        {
            bool outlookIsRunning;
            if (GlobalsAkin.OutlookInstallIsGood)
            {
                outlookIsRunning = ProcessStarter.IsProcessRunning("OUTLOOK");

                if (GlobalsAkin.AutoStartOutlook && !outlookIsRunning)
                {
                    ProcessStarter.StartProcess("Outlook.exe");
                    Thread.Sleep(TimeSpan.FromSeconds(3));
                    outlookIsRunning = ProcessStarter.IsProcessRunning("OUTLOOK");
                }

                if (outlookIsRunning)
                {
                    ContactComplete contact = dataAccess.GetOutlookContactComplete(previewObject.OutlookEntryId, null);
                    if (contact != null)
                    {
                        string contactInfoHtml = GetContactInfoTableHtml();
                        contactInfoHtml = contactInfoHtml.Replace("Label01", "Email1:");
                        contactInfoHtml = contactInfoHtml.Replace("Label2", "Email2:");
                        contactInfoHtml = contactInfoHtml.Replace("Label3", "Email3:");
                        this.Invoke(new MethodInvoker(delegate
                        {
                            // Only the first three addresses are used. Each is HTML-encoded into
                            // both the mailto target and the link text. Missing slots are replaced
                            // with empty strings so no placeholder text remains.
                            if (contact.EmailAddresses != null && contact.EmailAddresses.Count > 0)
                            {
                                List<EmailAddressItem> emailStgs = contact.EmailAddresses.ToList();
                                contactInfoHtml = contactInfoHtml.Replace("Information Line 01", "<a href=\"mailto:" + WebUtility.HtmlEncode(emailStgs[0].CurrentValue) + "\">" + WebUtility.HtmlEncode(emailStgs[0].CurrentValue) + "</a>");

                                if (emailStgs.Count > 1)
                                {
                                    contactInfoHtml = contactInfoHtml.Replace("Information Line 2", "<a href=\"mailto:" + WebUtility.HtmlEncode(emailStgs[1].CurrentValue) + "\">" + WebUtility.HtmlEncode(emailStgs[1].CurrentValue) + "</a>");
                                }
                                else
                                {
                                    contactInfoHtml = contactInfoHtml.Replace("Information Line 2", string.Empty);
                                }

                                if (emailStgs.Count > 2)
                                {
                                    contactInfoHtml = contactInfoHtml.Replace("Information Line 3", "<a href=\"mailto:" + WebUtility.HtmlEncode(emailStgs[2].CurrentValue) + "\">" + WebUtility.HtmlEncode(emailStgs[2].CurrentValue) + "</a>");
                                }
                                else
                                {
                                    contactInfoHtml = contactInfoHtml.Replace("Information Line 3", string.Empty);
                                }
                            }
                            else
                            {
                                contactInfoHtml = contactInfoHtml.Replace("Information Line 01", string.Empty);
                                contactInfoHtml = contactInfoHtml.Replace("Information Line 2", string.Empty);
                                contactInfoHtml = contactInfoHtml.Replace("Information Line 3", string.Empty);
                            }

                            contactInfoHtml = contactInfoHtml.Replace("Label4", "Phone Home/Primary:");
                            contactInfoHtml = contactInfoHtml.Replace("Label5", "Phone Work1:");
                            contactInfoHtml = contactInfoHtml.Replace("Label6", "Phone Work2:");
                            contactInfoHtml = contactInfoHtml.Replace("Label7", "Phone Business:");
                            contactInfoHtml = contactInfoHtml.Replace("Label8", "Phone Cell:");

                            // Each row takes the number returned by one getter, encoded, or an
                            // empty string when the getter returns null. A contact with no phone
                            // numbers at all blanks rows 4 to 8.
                            if (contact.PhoneNumbers != null && contact.PhoneNumbers.Count > 0)
                            {
                                PhoneNumberItem phone = contact.GetHomePhoneOrPrimary();
                                if (phone != null)
                                {
                                    contactInfoHtml = contactInfoHtml.Replace("Information Line 4", WebUtility.HtmlEncode(phone.CurrentValue));
                                }
                                else
                                {
                                    contactInfoHtml = contactInfoHtml.Replace("Information Line 4", string.Empty);
                                }

                                phone = contact.GetPrimaryWorkPhone();
                                if (phone != null)
                                {
                                    contactInfoHtml = contactInfoHtml.Replace("Information Line 5", WebUtility.HtmlEncode(phone.CurrentValue));
                                }
                                else
                                {
                                    contactInfoHtml = contactInfoHtml.Replace("Information Line 5", string.Empty);
                                }
                                phone = contact.GetSecondaryWorkPhone();
                                if (phone != null)
                                {
                                    contactInfoHtml = contactInfoHtml.Replace("Information Line 6", WebUtility.HtmlEncode(phone.CurrentValue));
                                }
                                else
                                {
                                    contactInfoHtml = contactInfoHtml.Replace("Information Line 6", string.Empty);
                                }
                                phone = contact.GetPrimaryBusinessPhone();
                                if (phone != null)
                                {
                                    contactInfoHtml = contactInfoHtml.Replace("Information Line 7", WebUtility.HtmlEncode(phone.CurrentValue));
                                }
                                else
                                {
                                    contactInfoHtml = contactInfoHtml.Replace("Information Line 7", string.Empty);
                                }
                                phone = contact.GetPrimaryMobilePhone();
                                if (phone != null)
                                {
                                    contactInfoHtml = contactInfoHtml.Replace("Information Line 8", WebUtility.HtmlEncode(phone.CurrentValue));
                                }
                                else
                                {
                                    contactInfoHtml = contactInfoHtml.Replace("Information Line 8", string.Empty);
                                }
                            }
                            else
                            {
                                contactInfoHtml = contactInfoHtml.Replace("Information Line 4", string.Empty);
                                contactInfoHtml = contactInfoHtml.Replace("Information Line 5", string.Empty);
                                contactInfoHtml = contactInfoHtml.Replace("Information Line 6", string.Empty);
                                contactInfoHtml = contactInfoHtml.Replace("Information Line 7", string.Empty);
                                contactInfoHtml = contactInfoHtml.Replace("Information Line 8", string.Empty);
                            }

                            // Same pattern as the phone rows. Rows 9 to 13 take the home, personal
                            // mailing, business mailing, business and work office addresses, or
                            // stay blank.
                            contactInfoHtml = contactInfoHtml.Replace("Label9", "Address Home:");
                            contactInfoHtml = contactInfoHtml.Replace("Label10", "Address Mailing1:");
                            contactInfoHtml = contactInfoHtml.Replace("Label11", "Address Mailing2:");
                            contactInfoHtml = contactInfoHtml.Replace("Label12", "Address Business:");
                            contactInfoHtml = contactInfoHtml.Replace("Label13", "Address Work:");

                            if (contact.LocationAddresses != null && contact.LocationAddresses.Count > 0)
                            {
                                LocationItem locAddress = contact.GetHomeAddress();
                                if (locAddress != null)
                                {
                                    contactInfoHtml = contactInfoHtml.Replace("Information Line 9", WebUtility.HtmlEncode(locAddress.CurrentValue));
                                }
                                else
                                {
                                    contactInfoHtml = contactInfoHtml.Replace("Information Line 9", string.Empty);
                                }

                                locAddress = contact.GetPersonalMailingAddress();
                                if (locAddress != null)
                                {
                                    contactInfoHtml = contactInfoHtml.Replace("Information Line 10", WebUtility.HtmlEncode(locAddress.CurrentValue));
                                }
                                else
                                {
                                    contactInfoHtml = contactInfoHtml.Replace("Information Line 10", string.Empty);
                                }

                                locAddress = contact.GetBusinessMailingAddress();
                                if (locAddress != null)
                                {
                                    contactInfoHtml = contactInfoHtml.Replace("Information Line 11", WebUtility.HtmlEncode(locAddress.CurrentValue));
                                }
                                else
                                {
                                    contactInfoHtml = contactInfoHtml.Replace("Information Line 11", string.Empty);
                                }

                                locAddress = contact.GetBusinessAddress();
                                if (locAddress != null)
                                {
                                    contactInfoHtml = contactInfoHtml.Replace("Information Line 12", WebUtility.HtmlEncode(locAddress.CurrentValue));
                                }
                                else
                                {
                                    contactInfoHtml = contactInfoHtml.Replace("Information Line 12", string.Empty);
                                }
                                locAddress = contact.GetWorkOfficeAddress();
                                if (locAddress != null)
                                {
                                    contactInfoHtml = contactInfoHtml.Replace("Information Line 13", WebUtility.HtmlEncode(locAddress.CurrentValue));
                                }
                                else
                                {
                                    contactInfoHtml = contactInfoHtml.Replace("Information Line 13", string.Empty);
                                }
                            }
                            else
                            {
                                contactInfoHtml = contactInfoHtml.Replace("Information Line 9", string.Empty);
                                contactInfoHtml = contactInfoHtml.Replace("Information Line 10", string.Empty);
                                contactInfoHtml = contactInfoHtml.Replace("Information Line 11", string.Empty);
                                contactInfoHtml = contactInfoHtml.Replace("Information Line 12", string.Empty);
                                contactInfoHtml = contactInfoHtml.Replace("Information Line 13", string.Empty);
                            }

                            if (contactInfoHtml != GetContactInfoTableHtml())
                            {
                                // Swaps the text box for the browser, loads the filled table, and
                                // places the browser under the open button with the same 13-pixel
                                // bottom margin used for HTML mail.
                                txtPreview.Visible = false;
                                webBrowserPreview.Visible = true;
                                webBrowserPreview.BringToFront();
                                webBrowserPreview.DocumentText = contactInfoHtml;
                                webBrowserPreview.Location = new Point(webBrowserPreview.Location.X, btnOpenOutlookItem.Location.Y + btnOpenOutlookItem.Height);
                                webBrowserPreview.Height = this.Height - (webBrowserPreview.Location.Y + 13);
                                btnOpenOutlookItem.Visible = true;
                                btnOpenOutlookItem.BringToFront();
                            }
                            else
                            {
                                SetToMinHeight();
                            }
                        }));
                    }
                    else
                    {
                        SetToMinHeight();
                    }
                }
                else
                {
                    this.Invoke(new MethodInvoker(delegate
                    {
                        txtPreview.Text = OutlookNotRunning;
                        btnStartOutlook.Visible = true;
                    }));
                }
            }
            else
            {
                SetToMinHeight();
                ResetPositionOnHeightChange();
            }
        }

        /// <summary>
        /// Shows the task's note as RTF below the open button. A missing task or missing install
        /// shrinks the form and may move it down.
        /// </summary>
        private void ShowTask()
        {
            bool outlookIsRunning;

            if (GlobalsAkin.OutlookInstallIsGood)
            {
                outlookIsRunning = ProcessStarter.IsProcessRunning("OUTLOOK");

                if (GlobalsAkin.AutoStartOutlook && !outlookIsRunning)
                {
                    ProcessStarter.StartProcess("Outlook.exe");
                    Thread.Sleep(TimeSpan.FromSeconds(3));
                    outlookIsRunning = ProcessStarter.IsProcessRunning("OUTLOOK");
                }

                if (outlookIsRunning)
                {
                    TaskItem task = dataAccess.GetOutlookTaskItem(previewObject.OutlookEntryId, null);
                    if (task != null)
                    {
                        this.Invoke(new MethodInvoker(delegate
                        {
                            // Assigning Rtf expects RTF markup. The text box is then shifted and
                            // shortened by the button height plus one pixel, as in ShowEmail.
                            txtPreview.Rtf = task.ToDoNote;
                            txtPreview.Location = new Point(txtPreview.Location.X, txtPreview.Location.Y + btnOpenOutlookItem.Height + 1);
                            txtPreview.Height = txtPreview.Height - (btnOpenOutlookItem.Height + 1);
                            btnOpenOutlookItem.Visible = true;
                            btnOpenOutlookItem.BringToFront();
                        }));
                    }
                    else
                    {
                        SetToMinHeight();
                        ResetPositionOnHeightChange();
                    }
                }
                else
                {
                    this.Invoke(new MethodInvoker(delegate
                    {
                        txtPreview.Text = OutlookNotRunning;
                        btnStartOutlook.Visible = true;
                    }));
                }
            }
            else
            {
                SetToMinHeight();
                ResetPositionOnHeightChange();
            }
        }

        /// <summary>
        /// Same flow as ShowTask for a note item. The only difference is that the note text goes in
        /// as plain Text rather than Rtf.
        /// </summary>
        private void ShowNote()
        {
            bool outlookIsRunning;

            if (GlobalsAkin.OutlookInstallIsGood)
            {
                outlookIsRunning = ProcessStarter.IsProcessRunning("OUTLOOK");

                if (GlobalsAkin.AutoStartOutlook && !outlookIsRunning)
                {
                    ProcessStarter.StartProcess("Outlook.exe");
                    Thread.Sleep(TimeSpan.FromSeconds(3));
                    outlookIsRunning = ProcessStarter.IsProcessRunning("OUTLOOK");
                }

                if (outlookIsRunning)
                {
                    NoteItem note = dataAccess.GetOutlookNoteItem(previewObject.OutlookEntryId, null);
                    if (note != null)
                    {
                        this.Invoke(new MethodInvoker(delegate
                        {
                            // Plain Text assignment, so any RTF-looking content would show as
                            // literal characters.
                            txtPreview.Text = note.ToDoNote;
                            txtPreview.Location = new Point(txtPreview.Location.X, txtPreview.Location.Y + btnOpenOutlookItem.Height + 1);
                            txtPreview.Height = txtPreview.Height - (btnOpenOutlookItem.Height + 1);
                            btnOpenOutlookItem.Visible = true;
                            btnOpenOutlookItem.BringToFront();
                        }));
                    }
                    else
                    {
                        SetToMinHeight();
                        ResetPositionOnHeightChange();
                    }
                }
                else
                {
                    this.Invoke(new MethodInvoker(delegate
                    {
                        txtPreview.Text = OutlookNotRunning;
                        btnStartOutlook.Visible = true;
                    }));
                }
            }
            else
            {
                SetToMinHeight();
                ResetPositionOnHeightChange();
            }
        }

        /// <summary>
        /// Shows the event's note as RTF below the open button. It then sets the caption from the
        /// item name, whether or not the event itself could be fetched.
        /// </summary>
        private void ShowEvent()
        {
            bool outlookIsRunning;

            if (GlobalsAkin.OutlookInstallIsGood)
            {
                outlookIsRunning = ProcessStarter.IsProcessRunning("OUTLOOK");

                if (GlobalsAkin.AutoStartOutlook && !outlookIsRunning)
                {
                    ProcessStarter.StartProcess("Outlook.exe");
                    Thread.Sleep(TimeSpan.FromSeconds(3));
                    outlookIsRunning = ProcessStarter.IsProcessRunning("OUTLOOK");
                }

                if (outlookIsRunning)
                {
                    EventItem eventItm = dataAccess.GetOutlookCalendarItem(previewObject.OutlookEntryId, null);
                    if (eventItm != null)
                    {
                        this.Invoke(new MethodInvoker(delegate
                        {
                            txtPreview.Rtf = eventItm.ToDoNote;
                            txtPreview.Location = new Point(txtPreview.Location.X, txtPreview.Location.Y + btnOpenOutlookItem.Height + 1);
                            txtPreview.Height = txtPreview.Height - (btnOpenOutlookItem.Height + 1);
                            btnOpenOutlookItem.Visible = true;
                            btnOpenOutlookItem.BringToFront();
                        }));
                    }
                    else
                    {
                        SetToMinHeight();
                        ResetPositionOnHeightChange();
                    }
                    // Uses the same "[R:"/"[S:" rewriting as ShowEmail. It runs outside the null
                    // check, so a missing event still gets a caption.
                    string emailInfo = StringParsing.GetEmailInformationFromItemName(previewObject.CurrentValue);
                    if (!String.IsNullOrEmpty(emailInfo))
                    {
                        if (emailInfo.Contains("[R:"))
                        {
                            emailInfo = emailInfo.Replace("[R:", "Received From:").Replace("]", string.Empty);
                        }
                        else if (emailInfo.Contains("[S:"))
                        {
                            emailInfo = emailInfo.Replace("[S:", "Sent To:").Replace("]", string.Empty);
                        }

                        this.Invoke(new MethodInvoker(delegate
                        {
                            this.Text = emailInfo;
                        }));
                    }
                }
                else
                {
                    this.Invoke(new MethodInvoker(delegate
                    {
                        txtPreview.Text = OutlookNotRunning;
                        btnStartOutlook.Visible = true;
                    }));
                }
            }
            else
            {
                SetToMinHeight();
                ResetPositionOnHeightChange();
            }
        }

        /// <summary>
        /// Reads the whole file on the calling thread, which is the SetPreviewDisplay background
        /// thread. Evernote items are shown as HTML in the browser, and all other files as plain
        /// text.
        /// </summary>
        private void ShowClearTextFile()
        {
            try
            {
                // FileShare is not given, so FileStream uses its default read sharing. A file
                // opened for writing elsewhere may fail here and fall into the generic catch.
                using (var stream = new FileStream(previewObject.FilePath, FileMode.Open, FileAccess.Read))
                using (var sr = new StreamReader(stream))
                {
                    string text = sr.ReadToEnd();
                    // The IsEvernote flag alone decides between the text box and the browser; the
                    // file extension is not checked here.
                    if (!previewObject.IsEvernote)
                    {
                        this.Invoke(new MethodInvoker(delegate
                        {
                            txtPreview.Text = text;
                            txtPreview.Visible = true;
                            webBrowserPreview.Visible = false;
                        }));
                    }
                    else
                    {
                        this.Invoke(new MethodInvoker(delegate
                        {
                            txtPreview.Visible = false;
                            webBrowserPreview.ScriptErrorsSuppressed = true;
                            webBrowserPreview.Visible = true;
                            webBrowserPreview.BringToFront();
                            webBrowserPreview.DocumentText = text;
                            // The browser is moved to a fixed top of 35 pixels. Its height is not
                            // changed.
                            webBrowserPreview.Location = new Point(webBrowserPreview.Location.X, 35);
                        }));
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
                if (!GlobalFormOperations.PreviewHoverIsPinnedForKeydown)
                {
                    this.Invoke(new MethodInvoker(delegate
                    {
                        this.Close();
                    }));
                }
            }
            catch (OutOfMemoryException)
            {
                if (!GlobalFormOperations.PreviewHoverIsPinnedForKeydown)
                {
                    this.Invoke(new MethodInvoker(delegate
                    {
                        this.Close();
                    }));
                }
            }
            catch (ArgumentException)
            {
                if (!GlobalFormOperations.PreviewHoverIsPinnedForKeydown)
                {
                    this.Invoke(new MethodInvoker(delegate
                    {
                        this.Close();
                    }));
                }
            }
            catch (DirectoryNotFoundException)
            {
                new UserMessage("Directory Not Found!", "The specified directory was not found. The directory may have been moved or deleted.");
                dataAccess.DeleteItemFromTopic(this.previewObject, true);
                // Sub-directory was not found
                // Directory that was selected may have been deleted/renamed/moved, etc.
                FileOperationsCommon.TraceOperation(DateTime.Now, "Deleted Item in method PreviewHoverForm.SetPreviewDisplay DirectoryNotFoundException: " + this.previewObject.CurrentValue + " FilePath:" + this.previewObject.FilePath);
                if (!GlobalFormOperations.PreviewHoverIsPinnedForKeydown)
                {
                    this.Invoke(new MethodInvoker(delegate
                    {
                        this.Close();
                    }));
                }
            }
            catch (FileNotFoundException)
            {
                // The "not found" message differs for Evernote items. Both messages are created
                // through Invoke, so they are built on the UI thread.
                if (previewObject.IsEvernote)
                {
                    this.Invoke(new MethodInvoker(delegate
                    {
                        new UserMessage("Note Not Found!", "The Note was not found in Evernote. It has likely been deleted.");
                    }));
                }
                else
                {
                    this.Invoke(new MethodInvoker(delegate
                    {
                        new UserMessage("File Not Found!", "The specified file was not found. The file may have been moved or deleted.");
                    }));
                }

                // After the message, the vanished item is removed through dataAccess and a trace
                // line is written, just as in ShowImage.
                dataAccess.DeleteItemFromTopic(this.previewObject, true);
                // File cannot be found
                // File that was selected may have been deleted/renamed/moved, etc.
                FileOperationsCommon.TraceOperation(DateTime.Now, "Deleted Item in method PreviewHoverForm.SetPreviewDisplay FileNotFoundException: " + this.previewObject.CurrentValue + " FilePath:" + this.previewObject.FilePath);
                if (!GlobalFormOperations.PreviewHoverIsPinnedForKeydown)
                {
                    this.Invoke(new MethodInvoker(delegate
                    {
                        this.Close();
                    }));
                }
            }
            catch (Exception)
            {
                // File cannot be previewed.
            }
        }

        /// <summary>
        /// Previews other scanned files in a shell preview handler hosted in txtPreview's window.
        /// MSG files under a 32-bit Outlook are instead passed to an external previewer process,
        /// and this form closes.
        /// </summary>
        private void ShowSpecialFile()
        {
            new Thread(() =>
            {
                try
                {
                    // Exactly one of the two branches runs. Every non-MSG file, and MSG files when
                    // OutlookIs32Bit is false, use the in-process handler. MSG with OutlookIs32Bit
                    // true uses the external process.
                    if (previewObject.FileExtension != "MSG" ||
                       (previewObject.FileExtension == "MSG" && !GlobalsAkin.OutlookIs32Bit))
                    {
                        // A null return means no preview handler was found for this path. The form
                        // then shrinks to 75 pixels and may move down.
                        previewHandler = PreviewHandlers.GetPreviewHandler(previewObject.FilePath);

                        if (previewHandler != null)
                        {
                            txtPreview.Invoke(new MethodInvoker(delegate
                            {
                                // The handler window takes txtPreview's bounds. MSG previews are
                                // moved up 40 and made 10 taller. For example, bounds Y=60, height
                                // 200 become Y=20, height 210.
                                Rectangle newPreviewHandlerRectangle = txtPreview.Bounds;
                                if (previewObject.FileExtension == "MSG")
                                {
                                    newPreviewHandlerRectangle.Y -= 40;
                                    newPreviewHandlerRectangle.Height += 10;
                                }
                                previewHandler.SetWindow(txtPreview.Handle, ref newPreviewHandlerRectangle);
                                previewHandler.DoPreview();

                                // Only PowerPoint extensions raise the loading flag, and only
                                // after DoPreview has been called.
                                if (previewObject.FileExtension == "PPTX" || previewObject.FileExtension == "PPT")
                                    isLoadingPreview = true;
                            }));
                        }
                        else
                        {
                            // Both helpers use Invoke, which is why they can be called from this
                            // worker thread.
                            SetToMinHeight();
                            ResetPositionOnHeightChange();
                        }
                    }
                    else if (previewObject.FileExtension == "MSG" && GlobalsAkin.OutlookIs32Bit)
                    {
                        // Arguments are the form's X, Y, width and height, the quoted file path,
                        // and the pinned flag as "True" or "False". For example: 100 200 600 400
                        // "C:\mail\a.msg" False.
                        ProcessStarter.StartProcess(Application.StartupPath + "\\Akin32MSGPreviewer.exe", Location.X
                                                                                                          + " " + Location.Y + " " + Width + " " + Height
                                                                                                          + " \"" + previewObject.FilePath + "\" "
                                                                                                          + GlobalFormOperations.PreviewHoverIsPinnedForKeydown);
                        // Setting the shared flag tells other code that an external previewer is
                        // running. The next PreviewHoverForm constructor kills that process and
                        // clears this flag.
                        GlobalFormOperations.MSG32PreviewerProcStarted = true;
                        this.Invoke(new MethodInvoker(delegate
                        {
                            // Focus goes back to the reference control before this hover form
                            // closes, leaving the external window to show the message.
                            this.Focus();
                            referenceControl.Focus();
                            this.Close();
                        }));
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    this.Invoke(new MethodInvoker(delegate
                    {
                        if (!GlobalFormOperations.PreviewHoverIsPinnedForKeydown)
                        {
                            this.Close();
                        }
                    }));
                }
                catch (OutOfMemoryException)
                {
                    this.Invoke(new MethodInvoker(delegate
                    {
                        if (!GlobalFormOperations.PreviewHoverIsPinnedForKeydown)
                        {
                            this.Close();
                        }
                    }));
                }
                catch (ArgumentException)
                {
                    this.Invoke(new MethodInvoker(delegate
                    {
                        if (!GlobalFormOperations.PreviewHoverIsPinnedForKeydown)
                        {
                            this.Close();
                        }
                    }));
                }
                catch (DirectoryNotFoundException)
                {
                    // Sub-directory was not found
                    // Directory that was selected may have been deleted/renamed/moved, etc.
                    this.Invoke(new MethodInvoker(delegate
                    {
                        new UserMessage("Directory Not Found!", "The specified directory was not found. The directory may have been moved or deleted.");
                        dataAccess.DeleteItemFromTopic(this.previewObject, true);
                        FileOperationsCommon.TraceOperation(DateTime.Now, "Deleted Item in method PreviewHoverForm.SetPreviewDisplay DirectoryNotFoundException: " + this.previewObject.CurrentValue + " FilePath:" + this.previewObject.FilePath);
                        if (!GlobalFormOperations.PreviewHoverIsPinnedForKeydown)
                        {
                            this.Close();
                        }
                    }));

                }
                catch (FileNotFoundException)
                {
                    // File cannot be found
                    // File that was selected may have been deleted/renamed/moved, etc.
                    this.Invoke(new MethodInvoker(delegate
                    {
                        new UserMessage("File Not Found!", "The specified file was not found. The file may have been moved or deleted.", true);
                        dataAccess.DeleteItemFromTopic(this.previewObject, true);
                        FileOperationsCommon.TraceOperation(DateTime.Now, "Deleted Item in method PreviewHoverForm.SetPreviewDisplay FileNotFoundException: " + this.previewObject.CurrentValue + " FilePath:" + this.previewObject.FilePath);
                        if (!GlobalFormOperations.PreviewHoverIsPinnedForKeydown)
                        {
                            this.Close();
                        }
                    }));
                }
                catch (Exception)
                {
                    // File cannot be previewed.
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// The order of checks sets priority. Web pages are tested first, when enabled, and return
        /// early; then image, email, person/organization, task, note and event; then text files,
        /// other scanned files, and finally the minimum-height fallback.
        /// </summary>
        private void SetPreviewDisplay()
        {
            try
            {
                if (this.IsHandleCreated)
                {
                    // The header fills the date line and resets the visible controls before any
                    // type-specific routine changes them.
                    ShowHeaderInfo();

                    // The trailing comma makes the test match whole list entries: "HTML" becomes
                    // "HTML," and is found in "HTM,HTML,", while "HTMLX," is not. Evernote HTML
                    // skips this branch and is handled as a text file below.
                    if (GlobalsAkin.PreviewWebPages)
                    {
                        if (previewObject.IsWebSite || (!previewObject.IsEvernote && !String.IsNullOrEmpty(previewObject.FileExtension) &&
                            ("HTM,HTML,".Contains(previewObject.FileExtension + ","))))
                        {
                            ShowWebPage();
                            return;
                        }
                    }

                    // An item with several flags set takes the first matching branch. For example,
                    // an item marked both IsImage and IsScannedFile is shown as an image.
                    if (previewObject.IsImage)
                    {
                        ShowImage();
                    }
                    else if (previewObject.IsEmail)
                    {
                        ShowEmail();
                    }
                    else if (previewObject.IsPerson || previewObject.IsOrganization)
                    {
                        ShowPersonOrg();
                    }
                    else if (previewObject.IsTask)
                    {
                        ShowTask();
                    }
                    else if (previewObject.IsNote)
                    {
                        ShowNote();
                    }
                    else if (previewObject.IsEvent)
                    {
                        ShowEvent();
                    }
                    else if (previewObject.IsScannedFile && (((GlobalsAkin.OtherTextFileExtensions + ",INI,TXT,CMD,BAT,SQL,XML,XSD,CS,C,CPP,CXX,H,HPP,JS,")
                                                               .Contains(previewObject.FileExtension + ","))) || previewObject.IsEvernote && previewObject.FileExtension == "HTML")
                    {
                        // The configured extra extensions are joined in front of the built-in
                        // list. The literal's leading comma separates the two, so "LOG" gives
                        // "LOG,INI,TXT,...". The && pairs bind before ||, so Evernote HTML items
                        // also reach this branch.
                        ShowClearTextFile();
                    }
                    else if (previewObject.IsScannedFile)
                    {
                        // Scanned files whose extension is not in the text list are given to the
                        // shell preview handler path.
                        ShowSpecialFile();
                    }
                    else
                    {
                        // Item types with no preview routine collapse the form and may move it
                        // down.
                        SetToMinHeight();
                        ResetPositionOnHeightChange();
                    }
                }
            }
            catch (ObjectDisposedException)
            {
                // probably disposing form. ignore. 
            }
            catch (Exception)
            {
                // ignore
            }
        }

        /// <summary>
        /// Collapses the form to 75 pixels and clears the view-more link text through Invoke. It
        /// then clears the shared remembered size.
        /// </summary>
        private void SetToMinHeight()
        {
            this.Invoke(new MethodInvoker(delegate
                                              {
                                                  this.lblViewMore.Text = string.Empty;
                                                  this.Height = 75;
                                              }));
            // Invoke is synchronous, so this runs after the height change. If the Resize handler
            // stored the 75-pixel size during that change, this null replaces it.
            GlobalFormOperations.PreviewHoverSize = null;
        }

        /// <summary>
        /// Returns an RTF table with the same thirteen Label/Information Line placeholders as the
        /// HTML template, each row holding a label cell and a value cell.
        /// </summary>
        private string GetContactInfoTableRTF()
        {
            string rtf = @"{\rtf1\fbidis\ansi\ansicpg1252\deff0\deflang1033{\fonttbl{\f0\fswiss\fprq2\fcharset0 Microsoft Sans Serif;}{\f1\fswiss\fprq2\fcharset0 Calibri;}{\f2\fnil\fcharset0 Microsoft Sans Serif;}}{\colortbl ;\red166\green166\blue166;\red0\green56\blue180;}" +
@"\viewkind4\uc1" +
@"\trowd\trgaph108\trleft-108\cellx2160\cellx9468\pard\intbl\ltrpar\sl276\slmult1\cf1\b\f0\fs18 Label01\cell\cf2\b0 Information Line 01\cell\cf0\f1\fs22\row" +
@"\cf1\b\f0\fs18\trowd\trgaph108\trleft-108\cellx2160\cellx9468\intbl Label2\cell\cf2\b0 Information Line 2\cell\cf0\f1\fs22\row" +
@"\cf1\b\f0\fs18\trowd\trgaph108\trleft-108\cellx2160\cellx9468\intbl Label3\cell\cf2\b0 Information Line 3\cell\cf0\f1\fs22\row" +
@"\cf1\b\f0\fs18\trowd\trgaph108\trleft-108\cellx2160\cellx9468\intbl Label4\cell\cf2\b0 Information Line 4\cell\cf0\f1\fs22\row" +
@"\cf1\b\f0\fs18\trowd\trgaph108\trleft-108\cellx2160\cellx9468\intbl Label5\cell\cf2\b0 Information Line 5\cell\cf0\f1\fs22\row" +
@"\cf1\b\f0\fs18\trowd\trgaph108\trleft-108\cellx2160\cellx9468\intbl Label6\cell\cf2\b0 Information Line 6\cell\cf0\f1\fs22\row" +
@"\cf1\b\f0\fs18\trowd\trgaph108\trleft-108\cellx2160\cellx9468\intbl Label7\cell\cf2\b0 Information Line 7\cell\cf0\f1\fs22\row" +
@"\cf1\b\f0\fs18\trowd\trgaph108\trleft-108\cellx2160\cellx9468\intbl Label8\cell\cf2\b0 Information Line 8\cell\cf0\f1\fs22\row" +
@"\cf1\b\f0\fs18\trowd\trgaph108\trleft-108\cellx2160\cellx9468\intbl Label9\cell\cf2\b0 Information Line 9\cell\cf0\f1\fs22\row" +
@"\cf1\b\f0\fs18\trowd\trgaph108\trleft-108\cellx2160\cellx9468\intbl Label10\cell\cf2\b0 Information Line 10\cell\cf0\f1\fs22\row" +
@"\cf1\b\f0\fs18\trowd\trgaph108\trleft-108\cellx2160\cellx9468\intbl Label11\cell\cf2\b0 Information Line 11\cell\cf0\f1\fs22\row" +
@"\cf1\b\f0\fs18\trowd\trgaph108\trleft-108\cellx2160\cellx9468\intbl Label12\cell\cf2\b0 Information Line 12\cell\cf0\f1\fs22\row" +
@"\cf1\b\f0\fs18\trowd\trgaph108\trleft-108\cellx2160\cellx9468\intbl Label13\cell\cf2\b0 Information Line 13\cell\cf0\f1\fs22\row" +
@"\pard\ltrpar\f2\fs17\par" +
@"}";

            return rtf;
        }

        /// <summary>
        /// Returns a fresh copy of the HTML contact template on each call. The table has thirteen
        /// two-cell rows whose Label and Information Line placeholders are replaced by
        /// ShowPersonOrg.
        /// </summary>
        private string GetContactInfoTableHtml()
        {
            string html = @"<!DOCTYPE HTML PUBLIC ""-//W3C//DTD HTML 4.0 Transitional//EN""><html><head><title></title><style type=""text/css"">.style1{width: 464px;font-family: sans-serif;font-size: x-small;color: #3366FF;}.style2{width: 144px;font-family: ""Arial Narrow"";font-size: x-small;font-weight: bold;}</style></head><body><table width=""545""><tr><td class=""style2"">Label01</td><td class=""style1"">Information Line 01</td></tr><tr><td class=""style2"">Label2</td><td class=""style1"">Information Line 2</td></tr><tr><td class=""style2"">Label3</td><td class=""style1"">Information Line 3</td></tr><tr><td class=""style2"">Label4</td><td class=""style1"">Information Line 4</td></tr><tr><td class=""style2"">Label5</td><td class=""style1"">Information Line 5</td></tr><tr><td class=""style2"">Label6</td><td class=""style1"">Information Line 6</td></tr><tr><td class=""style2"">Label7</td><td class=""style1"">Information Line 7</td></tr><tr><td class=""style2"">Label8</td><td class=""style1"">Information Line 8</td></tr><tr><td class=""style2"">Label9</td><td class=""style1"">Information Line 9</td></tr><tr><td class=""style2"">Label10</td><td class=""style1"">Information Line 10</td></tr><tr><td class=""style2"">Label11</td><td class=""style1"">Information Line 11</td></tr><tr><td class=""style2"">Label12</td><td class=""style1"">Information Line 12</td></tr><tr><td class=""style2"">Label13</td><td class=""style1"">Information Line 13</td></tr></table></body></html>";

            return html;
        }

        /// <summary>
        /// Builds a bracket-tagged text listing of a person's or organization's phone numbers and
        /// email addresses, loaded through dataAccess. Any other item type returns an empty string.
        /// </summary>
        private string GetSpecialItemInfo(InfoObjectRalvotro item)
        {
            string info = string.Empty;
            if (item.IsPerson)
            {
                ICollection<InfoObjectRalvotro> phones = dataAccess.GetAllPhoneNumbersForPersonOrOrg(item, true);
                foreach (Item phone in phones)
                {
                    // Type names other than "Phone" get "Phone" appended. For example, "Home"
                    // becomes "[HomePhone]: ", while "Phone" stays "[Phone]: ".
                    string phoneIndicator = GlobalFormOperations.GetItemType(phone);
                    if (phoneIndicator != "Phone")
                    {
                        phoneIndicator = phoneIndicator + "Phone";
                    }
                    info += @"[" + phoneIndicator + @"]: " + phone.CurrentValue + @" " + Environment.NewLine;
                }

                ICollection<InfoObjectRalvotro> emails = dataAccess.GetAllEmailAddressesForPersonOrOrg(item, true);
                foreach (InfoObjectRalvotro email in emails)
                {
                    // "EmailAddr" is shortened to "Email"; any other type gets "Email" appended,
                    // so "Work" becomes "[WorkEmail]: ".
                    string emailIndicator = GlobalFormOperations.GetItemType(email);
                    if (emailIndicator == "EmailAddr")
                    {
                        emailIndicator = "Email";
                    }
                    else
                    {
                        emailIndicator = emailIndicator + "Email";
                    }
                    info += @"[" + emailIndicator + @"]: " + email.CurrentValue + @" " + Environment.NewLine;
                }
                return info;
            }
            // Organizations get the same tags as persons but without a newline per entry. All
            // phones end up on one line, followed by one newline, and then all emails on a second
            // line.
            if (item.IsOrganization)
            {
                ICollection<InfoObjectRalvotro> phones = dataAccess.GetAllPhoneNumbersForPersonOrOrg(item, true);
                foreach (Item phone in phones)
                {
                    string phoneIndicator = GlobalFormOperations.GetItemType(phone);
                    if (phoneIndicator != "Phone")
                    {
                        phoneIndicator = phoneIndicator + "Phone";
                    }
                    info += @"[" + phoneIndicator + @"]: " + phone.CurrentValue + @" ";
                }
                info += Environment.NewLine;
                ICollection<InfoObjectRalvotro> emails = dataAccess.GetAllEmailAddressesForPersonOrOrg(item, true);
                foreach (InfoObjectRalvotro email in emails)
                {
                    string emailIndicator = GlobalFormOperations.GetItemType(email);
                    if (emailIndicator == "EmailAddr")
                    {
                        emailIndicator = "Email";
                    }
                    else
                    {
                        emailIndicator = emailIndicator + "Email";
                    }
                    info += @"[" + emailIndicator + @"]: " + email.CurrentValue + @" ";
                }
                return info;
            }
            return info;
        }

        /// <summary>
        /// Each value is applied only when both of its parts are non-zero. A location with X=0,
        /// such as the left screen edge, or a size with zero height leaves the designer default in
        /// place.
        /// </summary>
        private void SetNewLocationAndSize()
        {
            if (newLocation.X != 0 && newLocation.Y != 0)
            {
                Location = newLocation;
            }

            if (newSize.Width != 0 && newSize.Height != 0)
            {
                Size = newSize;
            }
        }

        private void lblClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Leaving the text box or the form starts the 2-second close countdown. It is stopped
        /// again if the cursor comes back in first.
        /// </summary>
        private void txtPreview_MouseLeave(object sender, EventArgs e)
        {
            closeTimer.Start();
        }

        private void PreviewHoverForm_MouseLeave(object sender, EventArgs e)
        {
            closeTimer.Start();
        }

        /// <summary>
        /// Entering the form makes it fully opaque and cancels any pending close.
        /// </summary>
        private void PreviewHoverForm_MouseEnter(object sender, EventArgs e)
        {
            Opacity = 1;
            closeTimer.Stop();
        }

        private void txtPreview_MouseEnter(object sender, EventArgs e)
        {
            Opacity = 1;
            closeTimer.Stop();
        }

        private void PreviewHoverForm_MouseMove(object sender, MouseEventArgs e)
        {
        }

        private void webBrowserPreview_Navigating_1(object sender, WebBrowserNavigatingEventArgs e)
        {
        }

        private void lblViewMore_MouseMove(object sender, MouseEventArgs e)
        {
        }

        private void txtContextPath_MouseMove(object sender, MouseEventArgs e)
        {
        }

        private void txtPreview_MouseMove(object sender, MouseEventArgs e)
        {
        }

        private void txtCreatedModified_MouseMove(object sender, MouseEventArgs e)
        {
        }

        //Opens up the associated program, for previewing the object (file, etc), after the "View More.." link is clicked.
        private void lblViewMore_Click(object sender, EventArgs e)
        {

            // Web sites and the listed markup extensions open in the browser or the associated
            // application. Outlook-backed types open the item in Outlook, and other scanned files
            // open with their associated program. The form closes afterwards in every case.
            if (previewObject.IsWebSite || "HTM,HML,XML,XSD,".Contains(previewObject.FileExtension + ","))
            {
                try
                {
                    ProcessStartInfo procStart = new ProcessStartInfo();
                    // The stored WebUrl is preferred except for .URL files, which are opened by
                    // path so the shell handles the shortcut itself.
                    if (previewObject.FileExtension != "URL" && !String.IsNullOrEmpty(previewObject.WebUrl))
                    {
                        Process.Start(previewObject.WebUrl);
                    }
                    else
                    {
                        procStart.FileName = previewObject.FilePath;
                        Process.Start(procStart);
                    }
                }
                catch (Win32Exception win32Exception)
                {
                    // A shell start failure is reported to the user instead of being rethrown.
                    // Which of the two texts is chosen depends only on the exception's ErrorCode.
                    string message = null;
                    //This value is identical to Win32's ERROR_FILE_NOT_FOUND and ERROR_PATH_NOT_FOUND error codes. 
                    //This error can be caused by the following conditions: 
                    //The file that is specified by the FileName property does not exist. 
                    //The file is a Universal Naming Convention (UNC) path to a remote location that cannot be reached. 
                    //The file does not have a valid extension, and no application is associated with the ability to perform this action. The Verb property specifies an action to perform on the file that uses the application that is associated with the specified file type. The action is not valid for this file type.
                    if (win32Exception.ErrorCode == -2147467259)
                    {
                        message = "The file was not found. The file may have been moved or deleted.";
                    }
                    else
                    {
                        message = "There does not appear to be an application associated with this file type on your system. Associate an application with this file type and then try again.";
                    }

                    new UserMessage("Operation Cancelled!", message);
                }
            }
            else if (previewObject.IsEmail || previewObject.IsNote || previewObject.IsToDo || previewObject.IsEvent || previewObject.IsPerson || previewObject.IsOrganization)
            {
                // Every Outlook-backed item type goes through the same call, keyed by
                // OutlookEntryId.
                dataAccess.OpenOutlookItemForViewing(previewObject.OutlookEntryId);
            }
            else if (previewObject.IsScannedFile)
            {
                // Shell execution of the file path starts the program associated with the file's
                // extension.
                ProcessStartInfo procStart = new ProcessStartInfo();
                procStart.FileName = previewObject.FilePath;
                try
                {
                    Process.Start(procStart);
                }
                catch (Win32Exception win32Exception)
                {
                    string message = null;
                    if (win32Exception.ErrorCode == -2147467259)
                    {
                        message = "The file was not found. The file may have been moved or deleted.";
                    }
                    else
                    {
                        message = "There does not appear to be an application associated with this file type on your system. Associate an application with this file type and then try again.";
                    }

                    new UserMessage("Operation Cancelled!", message);
                }
            }

            // Runs after any branch, including after a reported start failure, so clicking the
            // link always dismisses the preview.
            this.Close();
        }

        /// <summary>
        /// Stops the countdown, ends the web navigation thread, and unloads the shell preview
        /// handler, in that order.
        /// </summary>
        private void PreviewHoverForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            closeTimer.Stop();

            if (navigateThread != null)
            {
                navigateThread.Abort();
            }

            // When Unload throws, the flag is cleared and Close is called again. That second pass
            // through this handler skips Unload.
            if (unloadPreviewHandler)
            {
                if (previewHandler != null)
                {
                    try
                    {
                        previewHandler.Unload();
                    }
                    catch
                    {
                        unloadPreviewHandler = false;
                        this.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Hiding the form ends a pending web-page navigation thread, just as closing does.
        /// </summary>
        private void PreviewHoverForm_VisibleChanged(object sender, EventArgs e)
        {
            if (!this.Visible)
            {
                if (navigateThread != null)
                {
                    navigateThread.Abort();
                }
            }
        }

        /// <summary>
        /// Opens the image in its associated program. The form closes only if the start succeeded;
        /// on failure the message is shown and the preview stays open.
        /// </summary>
        private void imagePreview_DoubleClick(object sender, EventArgs e)
        {
            //Open up image file.
            if (PreviewObject != null && PreviewObject.IsImage)
            {
                try
                {
                    ProcessStartInfo procStart = new ProcessStartInfo();
                    procStart.FileName = previewObject.FilePath;
                    Process.Start(procStart);
                    this.Close();
                }
                catch (Win32Exception win32Exception)
                {
                    string message = null;
                    //This value is identical to Win32's ERROR_FILE_NOT_FOUND and ERROR_PATH_NOT_FOUND error codes. 
                    //This error can be caused by the following conditions: 
                    //The file that is specified by the FileName property does not exist. 
                    //The file is a Universal Naming Convention (UNC) path to a remote location that cannot be reached. 
                    //The file does not have a valid extension, and no application is associated with the ability to perform this action. The Verb property specifies an action to perform on the file that uses the application that is associated with the specified file type. The action is not valid for this file type.
                    if (win32Exception.ErrorCode == -2147467259)
                    {
                        message = "The file was not found. Did you move or delete the file?";
                    }
                    else
                    {
                        message = "There does not appear to be an application associated with this file type on your system. Associate an application with this file type and then try again.";
                    }

                    new UserMessage("Operation Cancelled!", message);
                }
            }
        }

        /// <summary>
        /// After a user resize, the hosted handler is fitted to txtPreview's current bounds. The
        /// MSG offset applied in ShowSpecialFile is not applied again here.
        /// </summary>
        private void PreviewHoverForm_ResizeEnd(object sender, EventArgs e)
        {
            if (previewHandler != null)
            {
                Rectangle previewRect = txtPreview.Bounds;
                previewHandler.SetRect(ref previewRect);
            }
        }

        /// <summary>
        /// Starts Outlook only if no OUTLOOK process is found. The preview is not refreshed
        /// afterwards.
        /// </summary>
        private void btnStartOutlook_Click(object sender, EventArgs e)
        {
            bool outlookIsRunning = ProcessStarter.IsProcessRunning("OUTLOOK");

            if (!outlookIsRunning)
            {
                ProcessStarter.StartProcess("Outlook.exe");
            }
        }

        /// <summary>
        /// Toggles pinning. The state is kept both in the shared flag and in the existence of an
        /// empty marker file under the user's documents folder, so a pinned choice outlasts the
        /// process.
        /// </summary>
        private void btnPinned_Click(object sender, EventArgs e)
        {
            string pinnedSetting = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\AkinData\\PreviewPinned.akn";
            // Either the flag or the marker file counts as pinned, so a click while either is set
            // unpins.
            if (GlobalFormOperations.PreviewHoverIsPinnedForKeydown || File.Exists(pinnedSetting))
            {
                // Unpinned: the form drops to 65% opacity, the flag is cleared, and the marker
                // file is deleted.
                this.Opacity = 0.65;
                GlobalFormOperations.PreviewHoverIsPinnedForKeydown = false;

                if (File.Exists(pinnedSetting))
                {
                    File.Delete(pinnedSetting);
                }
            }
            else
            {
                // Pinned: the form becomes fully opaque, the flag is set, and an empty marker file
                // is created; the stream is closed at once.
                this.Opacity = 1;
                GlobalFormOperations.PreviewHoverIsPinnedForKeydown = true;
                if (!File.Exists(pinnedSetting))
                {
                    FileStream fstr = File.Create(pinnedSetting);
                    fstr.Close();
                }
            }
        }

        /// <summary>
        /// For scanned files and directories it opens Explorer on the path in the text box. For
        /// email it selects the message in its Outlook folder.
        /// </summary>
        private void txtContextPath_DoubleClick(object sender, EventArgs e)
        {
            if (previewObject.IsScannedDir || previewObject.IsScannedFile)
            {
                if (!string.IsNullOrEmpty(txtContextPath.Text))
                {
                    if ((File.Exists(txtContextPath.Text) || Directory.Exists(txtContextPath.Text)))
                    {
                        if (File.Exists(txtContextPath.Text))
                        {
                            // A file path opens Explorer with the file highlighted in its folder.
                            // A directory path is opened as a folder.
                            Process.Start(new ProcessStartInfo("explorer.exe", " /select, \"" + txtContextPath.Text + "\""));
                        }
                        else if (Directory.Exists(txtContextPath.Text))
                        {
                            Process.Start(new ProcessStartInfo("explorer.exe", " /open, \"" + txtContextPath.Text + "\""));
                        }
                    }
                }
            }
            else if (previewObject.IsEmail)
            {
                // The item is fetched again here. Selection needs both the folder entry id and the
                // store id, while ShowEmail's folder prefix needs the folder name.
                EmailItemAkin email = dataAccess.GetOutlookEmailItem(previewObject.OutlookEntryId, null);
                if (email != null)
                {
                    if (!String.IsNullOrEmpty(email.OutlookFolderEntryId) && !String.IsNullOrEmpty(email.OutlookFolderStoreId))
                    {
                        dataAccess.SetSelectedOutlookItemInFolder(email.OutlookFolderEntryId, previewObject.OutlookEntryId);
                    }
                }
            }
        }

        /// <summary>
        /// Every size change is recorded globally, including the 75-pixel shrink that
        /// SetToMinHeight then clears.
        /// </summary>
        private void PreviewHoverForm_Resize(object sender, EventArgs e)
        {
            GlobalFormOperations.PreviewHoverSize = Size;
        }

        /// <summary>
        /// A move made while MovedAutomatic is true is not recorded, and the flag is reset. Setting
        /// the flag therefore skips exactly one Move event.
        /// </summary>
        private void PreviewHoverForm_Move(object sender, EventArgs e)
        {
            if (!this.MovedAutomatic)
            {
                GlobalFormOperations.PreviewHoverPosition = Location;
            }
            else
            {
                MovedAutomatic = false;
            }
        }
        /// <summary>
        /// Set to true before moving the form from code, so the next Move is not stored as the
        /// user's preferred position.
        /// </summary>
        public bool MovedAutomatic { get; set; }

        /// <summary>
        /// Opens the item in Outlook and closes the preview, whether or not the open succeeds.
        /// </summary>
        private void btnOpenOutlookItem_Click(object sender, EventArgs e)
        {
            dataAccess.OpenOutlookItemForViewing(previewObject.OutlookEntryId);
            Close();
        }

        /// <summary>
        /// Selects the mail in its folder and closes the preview, but only when the mail and both
        /// folder ids are found. Otherwise the form stays open.
        /// </summary>
        private void btnShowOutlookItemLoc_Click(object sender, EventArgs e)
        {
            EmailItemAkin email = dataAccess.GetOutlookEmailItem(previewObject.OutlookEntryId, null);
            if (email != null)
            {
                if (!String.IsNullOrEmpty(email.OutlookFolderEntryId) && !String.IsNullOrEmpty(email.OutlookFolderStoreId))
                {
                    dataAccess.SetSelectedOutlookItemInFolder(email.OutlookFolderEntryId, previewObject.OutlookEntryId);
                    Close();
                }
            }
        }

    }
}
