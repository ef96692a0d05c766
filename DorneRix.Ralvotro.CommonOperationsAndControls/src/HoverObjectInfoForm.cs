using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    /// <summary>
    /// Hover object information form.
    /// </summary>
    public class HoverObjectInfoForm : Form
    {
        #region Constants
        /// <summary>Window does not become the foreground window when clicked.</summary>
        private const int WS_EX_NOACTIVATE = 0x08000000;
        /// <summary>Window is placed above all non-topmost windows.</summary>
        private const int WS_EX_TOPMOST = 0x00000008;
        /// <summary>Inactivity timer interval (1.8 seconds).</summary>
        private const int InactivityTimerInterval = 1800;
        #endregion

        #region Public constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="HoverObjectInfoForm" /> class.
        /// </summary>
        /// <param name="setContext">The set context.</param>
        /// <param name="setSpecialInfo">The set special information.</param>
        /// <param name="location">The location.</param>
        /// <param name="setShowContext">if set to <c>true</c> [set show context].</param>
        /// <param name="setShowSpecialInfo">if set to <c>true</c> [set show special information].</param>
        /// <param name="setWidth">Width of the set.</param>
        /// <param name="setHeight">Height of the set.</param>
        /// <param name="setBackColor">The set back color.</param>
        /// <param name="setForeColor">The set fore color.</param>
        /// <param name="setAsActiveHoverObjInfo">If set to true the form will be set as the active HoverOfbjectInfoForm.  This requires that the DoubleBuffered property of
        /// the form must also be set to true in order to avoid flickering.</param>
        public HoverObjectInfoForm(string setContext, string setSpecialInfo, Point location, bool setShowContext, bool setShowSpecialInfo, int setWidth, int setHeight, Color setBackColor, Color setForeColor, bool setAsActiveHoverObjInfo)
        {
            // Only a form that was registered as active gets closed here, so at most one
            // registered popup stays open at a time; unregistered popups are never closed by this
            // step.
            if (GlobalFormOperations.ActiveObjectInfoHoverForm != null)
            {
                GlobalFormOperations.ActiveObjectInfoHoverForm.Close();
            }
            InitializeComponent();

            txtContext.Text = setContext;
            txtSpecialInfo.Text = setSpecialInfo;
            showContext = setShowContext;
            showSpecialInfo = setShowSpecialInfo;
            newLocation = location;
            newBackColor = setBackColor;
            newForeColor = setForeColor;

            // Zero or negative sizes keep the designer size of 392 by 45 client pixels.
            if (setWidth > 0)
                Width = setWidth;
            if (setHeight > 0)
                Height = setHeight;

            // Registering is optional, so a popup that is not registered is never closed by a
            // later popup.
            if (setAsActiveHoverObjInfo)
            {
                GlobalFormOperations.ActiveObjectInfoHoverForm = this;
            }
        }

        /// <summary>
        /// Gets a value indicating whether to show without activation.
        /// </summary>
        /// <value>
        /// <c>true</c> if to show without activation; otherwise, <c>false</c>.
        /// </value>
        protected override bool ShowWithoutActivation
        {
            get
            {
                // Together with WS_EX_NOACTIVATE this keeps focus in the window the user is
                // working in while the popup appears.
                return true;
            }
        }

        /// <summary>
        /// Gets the create parameters.
        /// </summary>
        /// <value>
        /// The create parameters.
        /// </value>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams createParams = base.CreateParams;
                // Topmost keeps the popup above the window that spawned it even though it never
                // becomes the active window.
                createParams.ExStyle |= WS_EX_TOPMOST;
                createParams.ExStyle |= WS_EX_NOACTIVATE;
                GlobalFormOperations.KeepPopupFromWindowManager(createParams); // (it closed the topics menu under Mono)
                return createParams;
            }
        }
        #endregion

        #region Unmanaged code
        /// <summary>My call for ShowCaret().</summary>
        /// <param name="hwnd">The HWND.</param>
        /// <returns>See ShowCaret() documentation.</returns>
        [DllImport("user32.dll")]
        public static extern long ShowCaret(IntPtr hwnd);
        /// <summary>My call for HideCaret().</summary>
        /// <param name="hwnd">The HWND.</param>
        /// <returns>See HideCaret() documentation.</returns>
        [DllImport("user32.dll")]
        public static extern long HideCaret(IntPtr hwnd);
        #endregion

        #region Private storage
        /// <summary>New location (no default).</summary>
        private Point newLocation = new Point(0, 0);
        /// <summary>True to show context area (default is true).</summary>
        private bool showContext = true;
        /// <summary>True to show special information area (default is true).</summary>
        private bool showSpecialInfo = true;
        /// <summary>Current mouse position (no default).</summary>
        private Point mousePosition = new Point(0, 0);
        /// <summary>Inactivity timer (close control after certain time).</summary>
        private Timer inactivityTimer = new Timer();
        /// <summary>The new back color (default white).</summary>
        private Color newBackColor = Color.White;
        /// <summary>The new fore color (default is black).</summary>
        private Color newForeColor = Color.Black;
        #endregion

        #region Event handlers
        /// <summary>Form is loaded.</summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Event data.</param>
        private void ObjectInfoHoverForm_Load(object sender, EventArgs e)
        {
            BackColor = newBackColor;
            txtContext.BackColor = newBackColor;
            txtContext.ForeColor = newForeColor;
            txtSpecialInfo.BackColor = newBackColor;
            txtSpecialInfo.ForeColor = newForeColor;
            // The location is applied at load time rather than in the constructor, where the
            // designer's CenterScreen start position would override it.
            Location = newLocation;
            // The popup stays half transparent until the mouse enters one of the textboxes.
            Opacity = 0.5;

            // If both areas are hidden, the second block runs last, so the height ends up as the
            // context textbox height.
            if (!showContext)
            {
                txtContext.Visible = false;
                // This moves the special information area up into the empty context slot, so no
                // gap is left.
                txtSpecialInfo.Location = txtContext.Location;
                Height = txtSpecialInfo.Height;
            }

            if (!showSpecialInfo)
            {
                txtSpecialInfo.Visible = false;
                Height = txtContext.Height;
            }

            // Placing the caret at the end with zero length clears any default selection, so the
            // inactivity check starts with nothing selected.
            txtContext.Select(txtContext.Text.Length, 0);
            txtSpecialInfo.Select(txtSpecialInfo.Text.Length, 0);

            inactivityTimer.Interval = InactivityTimerInterval;
            inactivityTimer.Tick += new EventHandler(inactivityTimer_Tick);
            inactivityTimer.Start();
        }

        /// <summary>Timer tick event handler (inactivity).</summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Event data.</param>
        private void inactivityTimer_Tick(object sender, EventArgs e)
        {
            bool closeMe = false;
            // The popup stays open while either textbox has selected text or the Copy menu is
            // showing, so the user can finish copying. Otherwise it closes on the first tick
            // without mouse movement.
            if (txtContext.SelectedText.Length > 0 || txtSpecialInfo.SelectedText.Length > 0)
            {
                closeMe = true;
            }
            if (contextMenuStripGeneric.Visible)
            {
                closeMe = true;
            }
            if (!closeMe)
            {
                Close();
                inactivityTimer.Stop();
            }
        }

        /// <summary>Mouse entered context textbox.</summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Event data.</param>
        private void txtContext_MouseEnter(object sender, EventArgs e)
        {
            // The caret is hidden because the textbox is read only and only displays text.
            try { HideCaret(txtContext.Handle); }
            catch (Exception ex) when (ex is EntryPointNotFoundException || ex is DllNotFoundException) { } // no user32 under Mono: the caret stays
            Opacity = 1;
            // The form is shown at full opacity as soon as the mouse enters one of the textboxes.
            Visible = true;
        }

        /// <summary>Mouse entered special information textbox.</summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Event data.</param>
        private void txtSpecialInfo_MouseEnter(object sender, EventArgs e)
        {
            try { HideCaret(txtSpecialInfo.Handle); }
            catch (Exception ex) when (ex is EntryPointNotFoundException || ex is DllNotFoundException) { } // no user32 under Mono: the caret stays
            Opacity = 1;
            Visible = true;
        }

        /// <summary>Mouse left form.</summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Event data.</param>
        private void generic_MouseLeave(object sender, EventArgs e)
        {
            // MouseLeave also fires when the pointer moves between a textbox and the form itself,
            // so the popup closes only if the pointer is really outside the form.
            if (!MouseInFormBounds())
            {
                Close();
            }
        }

        /// <summary>Form has lost focus.</summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Event data.</param>
        private void ObjectInfoHoverForm_Leave(object sender, EventArgs e)
        {
            // Uses the same bounds test as MouseLeave, so losing focus while the pointer is still
            // over the popup does not close it.
            if (!MouseInFormBounds())
            {
                Close();
            }
        }

        /// <summary>Determines whether the mouse is in the form bounds.</summary>
        /// <returns>True if the mouse is in the form bounds.</returns>
        private bool MouseInFormBounds()
        {
            // This uses the global screen position because Bounds is in screen coordinates. The
            // client coordinates in MouseEventArgs would not match them.
            Point mousePosition = GlobalMouseHandler.Instance.MousePosition;
            // The test uses a 1 pixel inset on every side, so the edge counts as outside. For
            // example, with Left 100 and Right 500, X must be between 102 and 498.
            if (mousePosition.X > this.Bounds.Left + 1)
            {
                if (mousePosition.X < this.Bounds.Right - 1)
                {
                    if (mousePosition.Y > this.Bounds.Top + 1)
                    {
                        if (mousePosition.Y < this.Bounds.Bottom - 1)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>Mouse has moved inside the form.</summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Event data.</param>
        private void generic_MouseMove(object sender, MouseEventArgs e)
        {
            mousePosition = e.Location;
            // Stopping and starting the timer restarts the full 1.8 second interval on every move,
            // so the popup closes only after 1.8 seconds without movement.
            inactivityTimer.Stop();
            inactivityTimer.Start();
        }

        /// <summary>Copy menu item clicked.</summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Event data.</param>
        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TextBox source = contextMenuStripGeneric.SourceControl as TextBox;
            if (source != null)
            {
                source.Copy();
            }
        }
        #endregion

        #region Designer
        /// <summary>Required designer variable.</summary>
        private IContainer components;
        /// <summary>Context textbox.</summary>
        private TextBox txtContext;
        /// <summary>Special information textbox.</summary>
        private TextBox txtSpecialInfo;
        /// <summary>Context menu shared by both textboxes.</summary>
        private ContextMenuStrip contextMenuStripGeneric;
        /// <summary>Copy menu item.</summary>
        private ToolStripMenuItem copyToolStripMenuItem;

        /// <summary>Clean up any resources being used.</summary>
        /// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            if (disposing)
            {
                inactivityTimer.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>Required method for designer support.</summary>
        private void InitializeComponent()
        {
            components = new Container();
            txtContext = new TextBox();
            contextMenuStripGeneric = new ContextMenuStrip(components);
            copyToolStripMenuItem = new ToolStripMenuItem();
            txtSpecialInfo = new TextBox();
            contextMenuStripGeneric.SuspendLayout();
            SuspendLayout();
            //
            // txtContext
            //
            txtContext.BackColor = Color.FromArgb(251, 253, 255);
            txtContext.ContextMenuStrip = contextMenuStripGeneric;
            txtContext.Cursor = Cursors.Arrow;
            txtContext.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Regular, GraphicsUnit.Point, 0);
            txtContext.Location = new Point(0, 0);
            txtContext.Margin = new Padding(4);
            txtContext.Name = "txtContext";
            txtContext.ReadOnly = true;
            txtContext.Size = new Size(393, 23);
            txtContext.TabIndex = 0;
            txtContext.WordWrap = false;
            txtContext.MouseEnter += new EventHandler(txtContext_MouseEnter);
            txtContext.MouseLeave += new EventHandler(generic_MouseLeave);
            txtContext.MouseMove += new MouseEventHandler(generic_MouseMove);
            //
            // contextMenuStripGeneric
            //
            contextMenuStripGeneric.Items.AddRange(new ToolStripItem[] { copyToolStripMenuItem });
            contextMenuStripGeneric.Name = "contextMenuStripGeneric";
            contextMenuStripGeneric.Size = new Size(103, 26);
            //
            // copyToolStripMenuItem
            //
            copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            copyToolStripMenuItem.Size = new Size(102, 22);
            copyToolStripMenuItem.Text = "Copy";
            copyToolStripMenuItem.Click += new EventHandler(copyToolStripMenuItem_Click);
            //
            // txtSpecialInfo
            //
            txtSpecialInfo.BackColor = Color.FromArgb(251, 253, 255);
            txtSpecialInfo.ContextMenuStrip = contextMenuStripGeneric;
            txtSpecialInfo.Cursor = Cursors.Arrow;
            txtSpecialInfo.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Regular, GraphicsUnit.Point, 0);
            txtSpecialInfo.Location = new Point(0, 22);
            txtSpecialInfo.Margin = new Padding(4);
            txtSpecialInfo.Multiline = true;
            txtSpecialInfo.Name = "txtSpecialInfo";
            txtSpecialInfo.ReadOnly = true;
            txtSpecialInfo.Size = new Size(393, 22);
            txtSpecialInfo.TabIndex = 1;
            txtSpecialInfo.WordWrap = false;
            txtSpecialInfo.MouseEnter += new EventHandler(txtSpecialInfo_MouseEnter);
            txtSpecialInfo.MouseLeave += new EventHandler(generic_MouseLeave);
            txtSpecialInfo.MouseMove += new MouseEventHandler(generic_MouseMove);
            //
            // HoverObjectInfoForm
            //
            AutoScaleDimensions = new SizeF(9F, 17F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(392, 45);
            ControlBox = false;
            Controls.Add(txtSpecialInfo);
            Controls.Add(txtContext);
            Font = new Font("Calisto MT", 11F, FontStyle.Regular, GraphicsUnit.Point, 0);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Margin = new Padding(4);
            Name = "HoverObjectInfoForm";
            Opacity = 0.5;
            StartPosition = FormStartPosition.CenterScreen;
            Load += new EventHandler(ObjectInfoHoverForm_Load);
            Leave += new EventHandler(ObjectInfoHoverForm_Leave);
            MouseLeave += new EventHandler(generic_MouseLeave);
            MouseMove += new MouseEventHandler(generic_MouseMove);
            contextMenuStripGeneric.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
