// Base of the program's borderless windows: a title header (icon and title label) that moves the window, thin edge
// panels and a body panel that derived forms fill; written from the derived forms' designer code.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    /// <summary>
    /// Without a system title bar, the header's mouse handlers move the window instead. Derived
    /// forms put their own controls into panelFormBody, and the thin edge panels take up the
    /// remaining border space.
    /// </summary>
    public class RalvotroFormBase : Form
    {
        protected Panel panelHeader;
        protected Panel panelFormBody;
        protected Panel panelLeft;
        protected Panel panelRight;
        protected Panel panelBottom;
        protected PictureBox pictureBox1;
        protected Label lblFormTitle;

        /// <summary>
        /// Holds the screen cursor position from the previous mouse event in a drag, not where the
        /// drag began. It is updated on every move, so each move shifts the window only by the
        /// distance since the last event.
        /// </summary>
        private Point dragStart;
        /// <summary>
        /// True from a left-button press on the header or title label until any button is released
        /// over either of them.
        /// </summary>
        private bool dragging;

        public RalvotroFormBase()
        {
            this.panelHeader = new Panel();
            this.panelFormBody = new Panel();
            this.panelLeft = new Panel();
            this.panelRight = new Panel();
            this.panelBottom = new Panel();
            this.pictureBox1 = new PictureBox();
            this.lblFormTitle = new Label();

            // Layout stays suspended while the panels are configured. ResumeLayout(false) then
            // turns it back on without forcing an immediate layout pass.
            this.SuspendLayout();
            this.FormBorderStyle = FormBorderStyle.None;

            this.pictureBox1.Location = new Point(4, 4);
            this.pictureBox1.Size = new Size(16, 16);
            this.pictureBox1.Name = "pictureBox1";

            this.lblFormTitle.AutoSize = true;
            this.lblFormTitle.Location = new Point(24, 5);
            this.lblFormTitle.Name = "lblFormTitle";
            this.lblFormTitle.Font = new Font("Microsoft Sans Serif", 10F);

            this.panelHeader.Dock = DockStyle.Top;
            this.panelHeader.Height = 26;
            this.panelHeader.Name = "panelHeader";
            this.panelHeader.BackColor = Color.WhiteSmoke;
            // Only the header panel and the title label get the drag handlers. Pressing on the
            // icon does not start a drag.
            this.panelHeader.Controls.Add(this.pictureBox1);
            this.panelHeader.Controls.Add(this.lblFormTitle);
            this.panelHeader.MouseDown += new MouseEventHandler(this.Header_MouseDown);
            this.panelHeader.MouseMove += new MouseEventHandler(this.Header_MouseMove);
            this.panelHeader.MouseUp += new MouseEventHandler(this.Header_MouseUp);
            // The label covers part of the header and takes its own mouse events, so it gets the
            // same three handlers to keep the whole title area draggable.
            this.lblFormTitle.MouseDown += new MouseEventHandler(this.Header_MouseDown);
            this.lblFormTitle.MouseMove += new MouseEventHandler(this.Header_MouseMove);
            this.lblFormTitle.MouseUp += new MouseEventHandler(this.Header_MouseUp);

            this.panelLeft.Dock = DockStyle.Left;
            this.panelLeft.Width = 2;
            this.panelLeft.Name = "panelLeft";
            this.panelRight.Dock = DockStyle.Right;
            this.panelRight.Width = 2;
            this.panelRight.Name = "panelRight";
            this.panelBottom.Dock = DockStyle.Bottom;
            this.panelBottom.Height = 2;
            this.panelBottom.Name = "panelBottom";

            // Fill takes what the other docked panels leave: 1199 − 2 − 2 = 1195 wide and 854 − 26
            // − 2 = 826 high.
            this.panelFormBody.Dock = DockStyle.Fill;
            this.panelFormBody.Name = "panelFormBody";
            this.panelFormBody.Size = new Size(1195, 826);   // the body the derived designers anchor their controls to
            this.ClientSize = new Size(1199, 854);           // and the window around it (edges 2, header 26)

            // Docking starts with the control added last, so the header is docked first and spans
            // the full width. The bottom, right and left panels follow, and the body fills what
            // remains.
            this.Controls.Add(this.panelFormBody);
            this.Controls.Add(this.panelLeft);
            this.Controls.Add(this.panelRight);
            this.Controls.Add(this.panelBottom);
            this.Controls.Add(this.panelHeader);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The title shown in the header (and as the window text).
        /// </summary>
        public string FormTitle
        {
            // Reads only the label, so setting Text directly leaves the two out of step.
            get { return this.lblFormTitle.Text; }
            set
            {
                // Sets both the label and the window text, since the borderless form draws no
                // caption of its own.
                this.lblFormTitle.Text = value;
                this.Text = value;
            }
        }

        public Font FormTitleFont
        {
            get { return this.lblFormTitle.Font; }
            // The label is AutoSize, so its size follows the new font, while the header keeps its
            // height of 26.
            set { this.lblFormTitle.Font = value; }
        }

        private void Header_MouseDown(object sender, MouseEventArgs e)
        {
            // Only the left button starts a drag. The screen position is used because e.Location
            // is relative to whichever control raised the event.
            if (e.Button == MouseButtons.Left)
            {
                this.dragging = true;
                this.dragStart = Control.MousePosition;
            }
        }

        private void Header_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.dragging)
            {
                Point now = Control.MousePosition;
                // Example: the window is at (100,100), dragStart is (500,300) and the cursor is
                // now at (510,295). The window moves to (110,95).
                this.Location = new Point(this.Left + now.X - this.dragStart.X, this.Top + now.Y - this.dragStart.Y);
                this.dragStart = now;
            }
        }

        private void Header_MouseUp(object sender, MouseEventArgs e)
        {
            // Releasing any button ends the drag, not just the left one.
            this.dragging = false;
        }
    }
}
