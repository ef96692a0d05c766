/*
 * Shows a small always-on-top window that previews an item's image file, placed so that its
 * bottom-right corner sits at a point the caller gives. The constructor stores the item and the
 * data access object, creates the close timer and works out the top-left location from the form's
 * designer size. Load applies that location and any size, then starts a background thread that
 * calls SetPreviewDisplay. SetPreviewDisplay switches to the UI thread, shows the picture box for
 * image items and starts another worker that reads, decodes and scales the file, then swaps it in
 * through Invoke. Leaving the form starts the timer, and its tick closes the form unless the mouse
 * is back inside.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel;
using DorneRix.Ralvotro.WCFSharedContracts;
using System.Threading;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    /// <summary>
    /// Borderless-style hover window that shows a scaled image of an item, stays on top without
    /// taking focus, and closes itself when the mouse leaves it.
    /// </summary>
    public class PreviewHoverImageForm : Form
    {
        #region Public Props
        /// <summary>
        /// The worker threads read this field when they run, not a copy taken when they start, so
        /// replacing the item during a load changes which file that load reads.
        /// </summary>
        public InfoObjectRalvotro PreviewObject
        {
            get
            {
                return previewObject;
            }
            set
            {
                previewObject = value;
                // Setting the object refreshes the display at once, which does nothing until the
                // window handle exists.
                SetPreviewDisplay();
            }
        }
        #endregion

        #region Private Comp
        /// <summary>
        /// Delay in milliseconds between the mouse leaving and the close check: 1200 ms is 1.2
        /// seconds.
        /// </summary>
        private const Int32 CloseTimerInterval = 1200;
        /// <summary>
        /// Extended window style bit that keeps the window from being activated when shown;
        /// CreateParams ORs it into the style.
        /// </summary>
        private const Int32 WS_EX_NOACTIVATE = 0x8000000;
        private const Int32 WS_EX_TOPMOST = 0x00000008;

        private InfoObjectRalvotro previewObject;
        /// <summary>
        /// Created in the constructor and disposed in Dispose; the tick handler stops it before
        /// deciding, so each Start gives one check.
        /// </summary>
        private System.Windows.Forms.Timer closeTimer;
        /// <summary>
        /// A zero X or Y here means "unset", because SetNewLocationAndSize skips zero coordinates.
        /// </summary>
        private Point newLocation = new Point(0, 0);
        private Size newSize = new Size(0, 0);
        /// <summary>
        /// Used only to remove the item from its topic when its file or directory is missing.
        /// </summary>
        private IDataAccess dataAccess;
        #endregion

        #region Windows Generated Code
        /// <summary>
        /// Returning true lets Show display the window without taking focus from the window under
        /// the mouse.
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
                CreateParams cx = base.CreateParams;
                // 0x00000008 is WS_EX_TOPMOST; together with WS_EX_NOACTIVATE the window floats
                // above others without stealing focus.
                cx.ExStyle = cx.ExStyle | 0x00000008;
                cx.ExStyle |= WS_EX_NOACTIVATE;
                return cx;
            }
        }

        /// <summary>
        /// The form's Location is copied from this value only during Load, so setting it after the
        /// form has loaded does not move a window that is already shown.
        /// </summary>
        public Point NewLocation
        {
            get { return newLocation; }
            // Setting a location shows the form as soon as an object is present, so callers set
            // the object first.
            set
            {
                newLocation = value;
                if (previewObject != null && !IsDisposed)
                    Show();
            }
        }

        /// <summary>
        /// Applied in Load only when both parts are nonzero, so Size(300, 0) is ignored and the
        /// designer's 205x198 client size stays.
        /// </summary>
        public Size NewSize
        {
            get { return newSize; }
            set { newSize = value; }
        }

        public System.Windows.Forms.Timer CloseTimer
        {
            get { return closeTimer; }
            set { closeTimer = value; }
        }

        public PictureBox imagePreview;
        private Label lblClose;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Width and Height are still the designer size here: a corner of (1000, 700) with a
        /// 215x220 form gives a location of (785, 480). A NewSize applied later keeps this top-left
        /// point, so the bottom-right corner then moves.
        /// </summary>
        public PreviewHoverImageForm(InfoObjectRalvotro setPreviewObject, IDataAccess setDataAccess, Point setBottomRightCornerLocation)
        {
            InitializeComponent();
            this.dataAccess = setDataAccess;
            previewObject = setPreviewObject;
            closeTimer = new System.Windows.Forms.Timer();
            closeTimer.Interval = CloseTimerInterval;
            closeTimer.Tick += new System.EventHandler(closeTimer_Tick);
            //This prevents the jerky looking form appear/disappear...etc.
            newLocation = new Point(setBottomRightCornerLocation.X - Width, setBottomRightCornerLocation.Y - Height);
        }

        /// <summary>
        /// The IsDisposed check covers a tick that arrives after the form has already been closed.
        /// </summary>
        private void closeTimer_Tick(object sender, EventArgs e)
        {
            if (!IsDisposed)
            {
                closeTimer.Stop();
                // The timer fires once; the form stays open if the mouse has moved back inside it
                // during the delay.
                if (!GlobalFormOperations.PointIsWithinBounds(GlobalMouseHandler.Instance.MousePosition, Bounds))
                    Close();
            }
        }

        /// <summary>
        /// Location and size are set before the window is first drawn, so it does not appear at the
        /// default place and then jump.
        /// </summary>
        private void PreviewHoverForm_Load(object sender, EventArgs e)
        {
            SetNewLocationAndSize();
            // Loading runs on a background thread so the window appears before the image file is
            // read.
            new Thread(delegate()
            {
                SetPreviewDisplay();
            })
            { IsBackground = true }.Start();
        }

        /// <summary>
        /// Called from the PreviewObject setter and from the Load thread. Invoke blocks the caller
        /// until the delegate has run on the UI thread. Items that are not images leave the picture
        /// box hidden.
        /// </summary>
        private void SetPreviewDisplay()
        {                                   
            // Without a handle Invoke would throw, so a refresh before the form loads is skipped
            // and Load repeats it.
            if (IsHandleCreated)
            {
                MethodInvoker setPreviewView = delegate
                {
                    // The local starts as null, so every call builds and starts a new worker.
                    ThreadStart getItemPreviewInformation = null;

                    if (previewObject.IsImage)
                    {
                        imagePreview.Visible = true;

                        if (getItemPreviewInformation == null)
                        {
                            // File reading and decoding run on a further worker thread; only the
                            // final image assignment is marshalled back to the UI thread.
                            getItemPreviewInformation = delegate
                            {
                                try
                                {
                                    if (previewObject != null && !String.IsNullOrEmpty(previewObject.FilePath))
                                    {
                                        using (FileStream pictureStream = new FileStream(previewObject.FilePath, FileMode.Open, FileAccess.Read))
                                        {
                                            System.Drawing.Image source =
                                                System.Drawing.Image.FromStream(pictureStream);
                                            // GDI+ images may still read their source stream, so
                                            // the image is copied before the stream closes.
                                            System.Drawing.Image img = new Bitmap(source);
                                            source.Dispose();
                                            pictureStream.Close();

                                            // The target rectangle comes from the picture box's
                                            // current client area. If the handle has gone by this
                                            // point, the decoded copy is dropped and nothing is
                                            // shown.
                                            System.Drawing.Rectangle newRect = ImageProcessing.GetNewRectangleScaledBasedOnImage(img, imagePreview.ClientRectangle);
                                            if (!IsHandleCreated)
                                                img.Dispose();
                                            if (IsHandleCreated)
                                            {                                                             
                                                //*** THIS SELF ERROR CHECKS. DO NOT CATCH ANY ERRORS HERE. ***
                                                imagePreview.Invoke(new MethodInvoker(delegate
                                                {
                                                    // The previous image is disposed only when a
                                                    // different object replaces it, and img only when
                                                    // the scaling call returned a new image, so the
                                                    // image on display is never disposed here.
                                                    System.Drawing.Image oldImage = imagePreview.Image;
                                                    imagePreview.Image = ImageProcessing.GetScaledImage(img, newRect);
                                                    if (oldImage != null && oldImage != imagePreview.Image)
                                                        oldImage.Dispose();
                                                    if (img != imagePreview.Image)
                                                        img.Dispose();
                                                }));
                                            }
                                        }
                                    }
                                }
                                catch (UnauthorizedAccessException)
                                {
                                    // These handlers run on the worker thread, so the close is
                                    // marshalled to the UI thread.
                                    CloseFromWorker();
                                }
                                catch (OutOfMemoryException)
                                {
                                    // As with access denial, these failures close the preview
                                    // without any message.
                                    CloseFromWorker();
                                }
                                catch (ArgumentException)
                                {
                                    CloseFromWorker();
                                }
                                catch (DirectoryNotFoundException)
                                {
                                    new UserMessage("Directory Not Found!", "The specified directory was not found. The directory may have been moved or deleted.", true, false);
                                    // A missing file or folder also removes the item from its
                                    // topic, not only closes the preview.
                                    dataAccess.DeleteItemFromTopic((Item)previewObject, true);
                                    CloseFromWorker();
                                }
                                catch (FileNotFoundException)
                                {
                                    new UserMessage("File Not Found!", "The specified file was not found. The file may have been moved or deleted.", true, false);
                                    dataAccess.DeleteItemFromTopic((Item)previewObject, true);
                                    CloseFromWorker();
                                }
                                catch (Exception ex)
                                {
                                    // Other errors leave the form open and only report the
                                    // message.
                                    new UserMessage("Preview Error!", ex.Message, true, false);
                                }                               
                            };
                            // As a background thread it does not keep the process alive if the
                            // application exits during a slow read.
                            new Thread(getItemPreviewInformation)
                            { IsBackground = true }.Start();
                        }                        
                    }
                };

                // Runs the delegate on the UI thread, since it sets imagePreview.Visible.
                Invoke(setPreviewView);
            }
        }

        private void SetNewLocationAndSize()
        {
            // A zero in either coordinate means "not set", so a form placed exactly on the
            // screen's left or top edge keeps its default location.
            if (newLocation.X != 0 && newLocation.Y != 0)
                Location = newLocation;

            if (newSize.Width != 0 && newSize.Height != 0)
                Size = newSize;
        }

        /// <summary>
        /// BeginInvoke queues Close without waiting, so a worker thread never blocks on the UI
        /// thread. An InvalidOperationException is ignored for the case where the handle is
        /// destroyed between the check and the call.
        /// </summary>
        private void CloseFromWorker()
        {
            try
            {
                if (IsHandleCreated && !IsDisposed)
                    BeginInvoke(new MethodInvoker(Close));
            }
            catch (InvalidOperationException)
            {
            }
        }

        // Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The timer is created by hand and is not in the components container, so it is
            // disposed separately.
            if (disposing && closeTimer != null)
                closeTimer.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblClose = new System.Windows.Forms.Label();
            this.imagePreview = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.imagePreview)).BeginInit();
            this.SuspendLayout();
            // 
            // lblClose
            // 
            this.lblClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblClose.AutoSize = true;
            this.lblClose.Font = new System.Drawing.Font("Calisto MT", 9F);
            this.lblClose.ForeColor = System.Drawing.Color.Gray;
            this.lblClose.Location = new System.Drawing.Point(190, -1);
            this.lblClose.Name = "lblClose";
            this.lblClose.Size = new System.Drawing.Size(16, 14);
            this.lblClose.TabIndex = 1;
            this.lblClose.Text = "X";
            this.lblClose.Click += new System.EventHandler(this.lblClose_Click);
            // 
            // imagePreview
            // 
            this.imagePreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.imagePreview.Location = new System.Drawing.Point(-1, 16);
            this.imagePreview.Name = "imagePreview";
            this.imagePreview.Size = new System.Drawing.Size(207, 181);
            this.imagePreview.TabIndex = 24;
            this.imagePreview.TabStop = false;
            this.imagePreview.Visible = false;
            this.imagePreview.DoubleClick += new System.EventHandler(this.imagePreview_DoubleClick);
            // 
            // PreviewHoverImageForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(205, 198);
            this.ControlBox = false;
            this.Controls.Add(this.lblClose);
            this.Controls.Add(this.imagePreview);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "PreviewHoverImageForm";
            this.Load += new System.EventHandler(this.PreviewHoverForm_Load);
            this.MouseEnter += new System.EventHandler(this.PreviewHoverForm_MouseEnter);
            this.MouseLeave += new System.EventHandler(this.PreviewHoverForm_MouseLeave);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.PreviewHoverForm_MouseMove);
            ((System.ComponentModel.ISupportInitialize)(this.imagePreview)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region Public Comp
        #endregion

        #region Private Comp

        private void lblClose_Click(object sender, EventArgs e)
        {
            // The "X" label gives an immediate close that skips the timer delay.
            Close();
        }

        private void txtPreview_MouseLeave(object sender, EventArgs e)
        {
            closeTimer.Start();
        }

        /// <summary>
        /// Moving onto the picture box also raises this event, but the tick checks the form's whole
        /// Bounds, so the form stays open while the mouse is over its child controls.
        /// </summary>
        private void PreviewHoverForm_MouseLeave(object sender, EventArgs e)
        {
            closeTimer.Start();
        }

        private void PreviewHoverForm_MouseEnter(object sender, EventArgs e)
        {
            // Entering sets the window to full opacity.
            Opacity = 1.0;
        }

        private void txtPreview_MouseEnter(object sender, EventArgs e)
        {
            Opacity = 1.0;
        }

        private void PreviewHoverForm_MouseMove(object sender, MouseEventArgs e)
        {

        }  

        private void webBrowserPreview_Navigating_1(object sender, WebBrowserNavigatingEventArgs e)
        {
        }

        #endregion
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

        private void imagePreview_DoubleClick(object sender, EventArgs e)
        {
            // Only image items respond. The stored path is started as a process, so the system
            // decides which program opens it.
            if (previewObject != null && previewObject.IsImage)
            {
                try
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo { FileName = previewObject.FilePath });
                }
                catch (Win32Exception x)
                {
                    String msg = null;
                    // A file that no longer exists selects the missing-file message; any other
                    // Win32 error is reported as a missing file association.
                    if (!File.Exists(previewObject.FilePath))
                    {
                        msg = "The file was not found. Did you move or delete the file?";
                    }
                    else
                    {
                        msg = "There does not appear to be an application associated with this file type on your system. Associate an application with this file type and then try again.";
                    }

                    new UserMessage("Operation Cancelled!", msg, true, false);
                }
            }
        }
 
    }
}
