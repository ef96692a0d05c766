/*
 * A topmost tool window, shown without taking focus, displays a scaled preview of an image item.
 * It closes shortly after the mouse leaves and opens the file in its associated program on
 * double-click. The constructor fixes the item, data access and start position. Load applies
 * position and size and triggers SetPreviewDisplay, which marshals to the UI thread, loads and
 * scales the image on a background thread through ImageProcessing, and hands the result back
 * through Invoke. When the file or its directory is missing, the item is removed through
 * IDataAccess and the window closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Diagnostics;
using DorneRix.Ralvotro.CommonTypes;
using System.Drawing.Drawing2D;
using DorneRix.Ralvotro.WCFSharedContracts;
using System.IO;
using System.Threading;
using System.Reflection;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using Timer = System.Windows.Forms.Timer;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public class PreviewHoverImageForm : Form
    {
        /// <summary>
        /// The close check runs 1.2 seconds after the mouse leaves; if the mouse is back inside by
        /// then, the window stays open.
        /// </summary>
        private const int CloseTimerInterval = 1200;
        private const int WS_EX_NOACTIVATE = 0x08000000;
        private const int WS_EX_TOPMOST = 0x00000008;
        private InfoObjectRalvotro previewObject;        
        private Timer closeTimer;        
        private Point newLocation = new Point(0, 0);
        private Size newSize = new Size(0, 0);
        private IDataAccess dataAccess; //used to delete objects (without topics) that cannot be found

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblClose;
        public System.Windows.Forms.PictureBox imagePreview;

        /// <summary>
        /// When preview object is set, call set preview display function to fill in form with updated data
        /// </summary>
        public InfoObjectRalvotro PreviewObject
        {
            get { return previewObject; }
            set 
            { 
                // Before the window handle exists, a new object is only stored, and the Load
                // handler fills the display later.
                previewObject = value;
                            
                SetPreviewDisplay(); //where we fill in new object data
            }
        }

        /// <summary>
        /// Prevents form focus on loading - keeps user where they were in parent form
        /// </summary>
        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }

        /// <summary>
        /// Process Window Styles
        /// http://stackoverflow.com/questions/5367449/click-through-form
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                // WS_EX_TOPMOST keeps the window above normal windows, and WS_EX_NOACTIVATE stops
                // clicks from activating it, so focus stays where it was.
                CreateParams param = base.CreateParams;
                param.ExStyle |= WS_EX_TOPMOST;
                param.ExStyle |= WS_EX_NOACTIVATE;
                return param;
            }
        }

        //**Need these CUSTOM properties to reposition on mouse hover in PanelCenter class
        public Point NewLocation
        {
            get
            {
                return newLocation;
            }

            set
            {
                // The point is applied to Location only by the Load handler, so a new value moves
                // the window only if it is set before the first Show; later assignments just call
                // Show.
                newLocation = value;

                if(previewObject != null && (! this.IsDisposed))  //**Prevent posistioning after form disposed on AkinProvider glide
                    Show();
            }
        }
        
        /// <summary>
        /// Set Size property to set form size at runtime.
        /// </summary>
        public Size NewSize
        {
            get
            { 
                return newSize;
            }

            set
            { 
                // Like NewLocation, the size is applied only in the Load handler; a zero width or
                // height leaves the designer size in place.
                newSize = value;
            }
        }

        /// <summary>
        /// Replacing the timer through this setter leaves out the Tick handler the constructor
        /// attached, unless the caller attaches one to the new timer.
        /// </summary>
        public Timer CloseTimer
        {
            get { return closeTimer; }
            set { closeTimer = value; }
        }
        
        public PreviewHoverImageForm(InfoObjectRalvotro setPreviewObject, IDataAccess setDataAccess, Point setBottomRightCornerLocation)
        {
            // InitializeComponent runs first so that Width and Height hold the designer size used
            // below.
            InitializeComponent();

            dataAccess = setDataAccess;
            // The field is set directly rather than through the property, so no display work runs
            // before the handle exists.
            previewObject = setPreviewObject;

            // The timer is created but not started; the MouseLeave handlers start it.
            closeTimer = new Timer();
            closeTimer.Interval = CloseTimerInterval;
            closeTimer.Tick += closeTimer_Tick;
            // The given point is the window's bottom-right corner, and subtracting the size gives
            // the top-left. For example, a corner at (900, 700) with a 221 by 237 window yields
            // (679, 463).
            newLocation = new Point(setBottomRightCornerLocation.X - Width, setBottomRightCornerLocation.Y - Height);
        }

        private void closeTimer_Tick(object sender, EventArgs e)
        {
            // A tick that arrives after disposal does nothing.
            if (! this.IsDisposed)
            {
                // The timer is stopped first so it fires once per leave. The window then closes
                // only if the global mouse position lies outside its bounds, which a form holds
                // in screen coordinates.
                closeTimer.Stop();
                //**Set control not to set focus on load - then don't need this check if mouse is within form bounds to
                //**keep from forcing close when tabbing through forms.  All other user actions close form on MouseLeave
                if (! GlobalFormOperations.PointIsWithinBounds(GlobalMouseHandler.Instance.MousePosition, this.Bounds))
                    this.Close();
            }
        }

        #region "Form controls"

        private void PreviewHoverForm_Load(object sender, EventArgs e)
        {            
            // Position and size are applied before the preview is filled.
            SetNewLocationAndSize();

            //Why thread here - SetPreviewDisplay is running a function in PanelCenter.  When the object is being
            //refreshed, and the form never got focused, this blocks because it is trying to invoke on the main 
            //UI thread from the form thread.  Under normal usage should not be issue in main program.
            //Create and start new thread to update preview data display with invoke
            new Thread(() =>
            {
                SetPreviewDisplay();
            }) { IsBackground = true }.Start();
        }
        
        /// <summary>
        /// Sets the preview display based on the object to preview.  The image is loaded on a separate thread
        /// and set on the PictureBox with a new invoke.
        /// </summary>
        private void SetPreviewDisplay()
        {
            // Without a handle the call does nothing. When there is a handle, Invoke runs the
            // lambda on the UI thread and blocks the caller until it finishes.
            if(this.IsHandleCreated)
                this.Invoke(new MethodInvoker(() => 
                {
                    // Only image items are displayed; for any other item the picture box stays
                    // hidden.
                    if(previewObject.IsImage)
                    {
                        imagePreview.Visible = true;

                        //Threaded image load/resize - load image on thread then set to main
                        //http://stackoverflow.com/questions/2793992/how-to-load-images-in-a-winforms-thread-without-a-deadlock
                        //http://stackoverflow.com/questions/9325448/image-object-throws-the-exception-out-of-memory-exception
                        new Thread(() => 
                        {
                            try
                            {       
                                // A missing or empty path skips loading, and the picture box stays
                                // blank.
                                if(previewObject != null && ! string.IsNullOrEmpty(previewObject.FilePath))
                                {
                                   
                                    using (FileStream fs = new FileStream(previewObject.FilePath, FileMode.Open, FileAccess.Read))
                                    {                                       
                                        //Get the source image from the file.  Can only manipulate an in memory image stream
                                        //with an image object.  
                                        Image source = Image.FromStream(fs);
                                        Image img = new Bitmap(source);
                                        source.Dispose();
                                        fs.Close(); //Causes OOM error if on unclosed filestream
                                        
                                        // The target is the picture box's client area;
                                        // GetScaledImage uses only the width and height of the
                                        // returned rectangle.
                                        Rectangle newRect = ImageProcessing.GetNewRectangleScaledBasedOnImage
                                            (img, imagePreview.ClientRectangle);

                                        // The handle check skips the update if the window was
                                        // destroyed meanwhile. Invoke moves the assignment to the
                                        // UI thread, since controls must not be touched from this
                                        // worker thread.
                                        if(!this.IsHandleCreated)
                                            img.Dispose();
                                        if(this.IsHandleCreated)
                                        {
                                            imagePreview.Invoke(new MethodInvoker(() => 
                                            {
                                                Image oldImage = imagePreview.Image;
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
                            //These are the main errors from image loading.  If the file is 0 K etc. no image can
                            //be loaded.
                            catch(System.UnauthorizedAccessException) 
                            { 
                                CloseFromWorker();
                            }
                            catch(System.OutOfMemoryException) 
                            {
                                CloseFromWorker();
                            }
                            catch(System.ArgumentException) 
                            {
                                CloseFromWorker();
                            }
                            catch(DirectoryNotFoundException)
                            {
                                // A missing directory or file means the stored item points
                                // nowhere. A UserMessage is created, the item is removed through
                                // DeleteItemFromTopic with true as its second argument, and the
                                // window closes.
                                UserMessage userMessage = new UserMessage("Directory Not Found!", "The specified directory was not found. "
                                    + "The directory may have been moved or deleted.", true, false);

                                dataAccess.DeleteItemFromTopic(previewObject, true);

                                CloseFromWorker();
                            }
                            catch(FileNotFoundException)
                            {
                                UserMessage userMessage = new UserMessage("File Not Found!", "The specified file was not found. "
                                    + "The file may have been moved or deleted.", true, false);
                                dataAccess.DeleteItemFromTopic(previewObject, true);

                                CloseFromWorker();
                            }
                            catch(Exception e)
                            {
                                // Any other failure creates a UserMessage carrying the exception
                                // text and leaves the window open.
                                UserMessage userMessage = new UserMessage("Preview Error!", e.Message, true, false);
                            }
                        }) { IsBackground = true }.Start();                                         
                   }                                                           
                                                                          
                }));
        }
        
        /// <summary>
        /// Sets the new location and size - reposition authority is effectively a combination of mouse location 
        /// with fixed dimensions of the preview form.  If this authority changes, this function must also update
        /// the mouse location functions.
        /// </summary>
        private void SetNewLocationAndSize()
        {
            // Zero acts as "not set". Both coordinates must be non-zero, so a point with X or Y
            // equal to 0 is ignored and the window keeps its current Location.
            if (newLocation.X != 0 && newLocation.Y != 0)
                Location = newLocation;
            // The size follows the same rule: both dimensions must be non-zero.
            if (newSize.Width != 0 && newSize.Height != 0)
                Size = newSize;
        }

        private void CloseFromWorker()
        {
            try
            {
                if (this.IsHandleCreated && ! this.IsDisposed)
                    this.BeginInvoke(new MethodInvoker(Close));
            }
            catch (InvalidOperationException)
            {
            }
        }

        private void lblClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        #endregion

        #region "Mouse - Enter/Leave/Move"

        private void txtPreview_MouseLeave(object sender, EventArgs e)
        {
            closeTimer.Start();
        }

        private void PreviewHoverForm_MouseLeave(object sender, EventArgs e)
        {
            // Leaving starts the delayed close check. If the timer is already running, Start does
            // not restart the countdown.
            closeTimer.Start();
        }

        private void PreviewHoverForm_MouseEnter(object sender, EventArgs e)
        {
            // Entering restores full opacity.
            Opacity = 1;
        }

        private void txtPreview_MouseEnter(object sender, EventArgs e)
        {
            Opacity = 1;
        }

        private void PreviewHoverForm_MouseMove(object sender, MouseEventArgs e)
        {
        }

        #endregion

        #region "Screen Scrape IE Preview - Not Used, but more commonly associated with addins"

        private void webBrowserPreview_Navigating_1(object sender, WebBrowserNavigatingEventArgs e)
        {
        }

        #endregion
        #region "Mouse Move for Dragdrop Future"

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

        #endregion
        #region "Preview Actions"

        /// <summary>
        /// Open images in default image application.
        /// </summary>
        private void imagePreview_DoubleClick(object sender, EventArgs e)
        {
            // Double-click acts only on image items.
            if (previewObject != null && previewObject.IsImage)
            {
                try
                {
                    //This opens the DICOM (.art) files if user has an application associated with that file type
                    //Also opens busines cards with outlook
                    var psi = new ProcessStartInfo { FileName = previewObject.FilePath };                    
                    // With ProcessStartInfo's default shell execution on .NET Framework, the path
                    // is opened with the program associated with its file type.
                    Process.Start(psi);
                }
                catch(System.ComponentModel.Win32Exception we)
                {
                    string message = null;
                    // A file that no longer exists selects the missing-file message; every other
                    // Win32Exception is reported as a missing file association.
                    if (! File.Exists(previewObject.FilePath))
                    {
                        message = "The file was not found. Did you move or delete the file?";
                    }
                    else
                    {
                        message = "There does not appear to be an application associated with this file type on your system. Associate an " 
                            + "application with this file type and then try again.";
                    }
                    // The failure is only wrapped in a UserMessage; the window stays open.
                    UserMessage userMessage = new UserMessage("Operation Cancelled!", message, true, false);
                }
            }
        }  

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing && closeTimer != null)
                closeTimer.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the picture box starts hidden and is anchored on all sides so it
        /// resizes with the window, while lblClose stays at the top-right.
        /// </summary>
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
    }    
}
