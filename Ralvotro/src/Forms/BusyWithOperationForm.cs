/*
 * Small top-most notice shown while a long operation (saving, updating) blocks the program: a
 * caption, a message and the loading animation, which the caller turns on.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DorneRix.Ralvotro.Forms
{
    /// <summary>
    /// Builds the whole notice in code with no designer file: a bold caption line above a two-line
    /// message, a 40-pixel animation box to the right of the message, and a fixed tool window with
    /// no taskbar button. The caption text is used twice, as the window title and as the bold
    /// label.
    /// </summary>
    public class BusyWithOperationForm : Form
    {
        /// <summary>
        /// Public so the caller can set Visible; the constructor leaves it hidden and nothing in
        /// this form ever shows it.
        /// </summary>
        public PictureBox loadingGIF;
        private Label lblCaption;
        private Label lblMessage;

        public BusyWithOperationForm(string caption, string message)
        {
            this.lblCaption = new Label();
            this.lblMessage = new Label();
            this.loadingGIF = new PictureBox();

            this.lblCaption.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold);
            this.lblCaption.Location = new Point(12, 9);
            this.lblCaption.Size = new Size(376, 20);
            this.lblCaption.Text = caption;

            this.lblMessage.Location = new Point(12, 36);
            this.lblMessage.Size = new Size(320, 40);
            this.lblMessage.Text = message;

            // The image comes from the project resources, and Zoom scales it to fit the 40 by 40
            // box without distorting it.
            this.loadingGIF.Image = global::DorneRix.Ralvotro.Properties.Resources.Loading3;
            this.loadingGIF.Location = new Point(340, 36);
            this.loadingGIF.Size = new Size(40, 40);
            this.loadingGIF.SizeMode = PictureBoxSizeMode.Zoom;
            this.loadingGIF.Visible = false;

            this.BackColor = Color.FromArgb(236, 241, 255);
            this.ClientSize = new Size(400, 88);
            this.Controls.Add(this.lblCaption);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.loadingGIF);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = caption;
            // TopMost keeps the notice in front of the program's other windows while the operation
            // runs.
            this.TopMost = true;
        }
    }
}
