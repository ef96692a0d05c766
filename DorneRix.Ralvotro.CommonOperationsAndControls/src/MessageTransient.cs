/*
 * Shows a short message in a small topmost window that closes itself after a delay. Each
 * constructor stores the message, delay, location and size in fields and then calls Show, which
 * raises Load. Load reads those fields to set the label text, start a one-shot timer, and place
 * and size the window. When the timer ticks, it stops and closes the form. The fields must be set
 * before Show is called, because Load reads them.
 */
namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// A window for showing a transient message to the user.  This message will be 
    /// show for a period of time and then disappear.  In addition to the message 
    /// the form may be positioned at a specific location and given a specific size.
    /// </summary>
    public class MessageTransient : Form
    {
        /// <summary>
        /// Time in milliseconds before the window closes; Load copies it into the timer's Interval,
        /// which must be at least 1.
        /// </summary>
        private int delay;
        private IContainer components;

        /// <summary>
        /// The label containing the message
        /// </summary>
        private Label lblMessage;
        private string message = string.Empty;
        private Timer timer = new Timer();
        /// <summary>
        /// A point with X or Y of zero or less means "not given", and Load centres the window
        /// instead.
        /// </summary>
        private Point newLocation = new Point(0, 0);
        /// <summary>
        /// A zero width or height means "not given", and Load sizes the window to fit the message
        /// instead.
        /// </summary>
        private Size newSize = new Size(0, 0);

        /// <summary>
        /// Instantiates a new instance of this window
        /// </summary>
        /// <param name="setMessage">text to show</param>
        /// <param name="setDelay">time to show the text in milliseconds</param>
        /// <param name="setLocation">point to show the text</param>
        /// <param name="setSize">size to make the window</param>
        /// <param name="setBackColor">color to apply to the text window background</param>
        /// <param name="setForeColor">color to apply to the text foreground</param>
        public MessageTransient(string setMessage, int setDelay, Point setLocation, Size setSize, Color setBackColor, Color setForeColor)
        {
            this.InitializeComponent();

            // Only the label gets these colours, but the label is anchored on all sides and fills
            // the form, so it covers the form's own white background.
            this.lblMessage.BackColor = setBackColor;
            this.lblMessage.ForeColor = setForeColor;

            this.message = setMessage;
            this.delay = setDelay;
            this.newLocation = setLocation;
            this.newSize = setSize;
            // Show raises Load, so every field that Load reads has to be assigned before this
            // call.
            this.Show();
            this.BringToFront();
        }

        /// <summary>
        /// Instantiates a new instance of this window
        /// </summary>
        /// <param name="setMessage">text to show</param>
        /// <param name="setDelay">length of time before the message clears in milliseconds</param>
        /// <param name="setLocation">point to place the message on the screen</param>
        /// <param name="setSize">size to make the window</param>
        public MessageTransient(string setMessage, int setDelay, Point setLocation, Size setSize)
        {
            // This overload leaves the label with the colours set in InitializeComponent.
            this.InitializeComponent();

            this.message = setMessage;
            this.delay = setDelay;
            this.newLocation = setLocation;
            this.newSize = setSize;
            this.Show();
            this.BringToFront();
        }

        private void MessageTransient_Load(object sender, EventArgs e)
        {
            this.lblMessage.Text = this.message;

            this.timer.Interval = this.delay;
            this.timer.Tick += new EventHandler(this.timer_Tick);
            this.timer.Start();

            // Both coordinates must be positive, so a point such as (0, 300), or (-500, 200) on a
            // monitor left of the primary one, is centred instead.
            if (this.newLocation.X > 0 && this.newLocation.Y > 0)
            {
                this.Location = this.newLocation;
            }
            else
            {
                this.CenterToScreen();
            }

            if (this.newSize.Width != 0 && this.newSize.Height != 0)
            {
                this.Size = this.newSize;
            }
            else
            {
                using (Graphics graphics = this.CreateGraphics())
                {
                    // The 800-pixel layout width wraps long text, so a measured width never
                    // exceeds about 800; for example, a measured 150.3 x 13.2 gives a width of 151
                    // and a height of 14 + 4 = 18.
                    SizeF sz = graphics.MeasureString(this.message, this.lblMessage.Font, 800);
                    this.ClientSize = new Size((int)Math.Ceiling(sz.Width), (int)Math.Ceiling(sz.Height) + 4);
                    this.lblMessage.Text = this.message;
                    if (this.newLocation.X <= 0 || this.newLocation.Y <= 0)
                    {
                        this.CenterToScreen();
                    }
                }
            }
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // The timer is stopped first so that it cannot tick again while the form is closing.
            this.timer.Stop();
            this.Close();
        }

        /// <summary>
        /// Releases the resources used by the form.
        /// </summary>
        /// <param name="disposing">Whether to destroy the component</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The label is anchored on all four sides, so the resizing done in Load stretches it with
        /// the form.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblMessage = new Label();
            this.SuspendLayout();
            // 
            // lblMessage
            // 
            this.lblMessage.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lblMessage.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblMessage.ForeColor = Color.FromArgb(85, 94, 121);
            this.lblMessage.Location = new Point(0, 0);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new Size(201, 20);
            this.lblMessage.TabIndex = 0;
            this.lblMessage.Text = "label1";
            this.lblMessage.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // MessageTransient
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new Size(201, 22);
            this.ControlBox = false;
            this.Controls.Add(this.lblMessage);
            this.ForeColor = Color.Gray;
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "MessageTransient";
            this.TopMost = true;
            this.Load += new EventHandler(this.MessageTransient_Load);
            this.ResumeLayout(false);
        }
    }
}
