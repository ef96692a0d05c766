/*
 * A Panel that raises Scrolled whenever it receives a vertical or horizontal scroll, key-down or
 * mouse-wheel message.
 */
using System;
using System.Windows.Forms;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public class PanelWithScrollDetect : Panel
    {
        #region Private Comp
        private const int WM_HSCROLL = 276;
        private const int WM_VSCROLL = 277;
        private const int WM_KEYDOWN = 256;
        private const int WM_MOUSEWHEEL = 522;
        private const int WM_LBUTTONDOWN = 513;
        private const int WM_MBUTTONDOWN = 519;
        #endregion

        #region Private Comp
        private LinkLabel linkLabel1;
        #endregion

        public event EventHandler Scrolled;

        /// <summary>
        /// Scrolled fires before base.WndProc handles the message, so handlers may still see the
        /// old scroll position, and it passes null event args.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_VSCROLL || m.Msg == WM_HSCROLL || m.Msg == WM_KEYDOWN || m.Msg == WM_MOUSEWHEEL)
            {
                if (Scrolled != null)
                    Scrolled(this, null);
            }

            base.WndProc(ref m);
        }

        private void InitializeComponent()
        {
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // linkLabel1
            // 
            this.linkLabel1.AutoSize = true;
            this.linkLabel1.Location = new System.Drawing.Point(0, 0);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(100, 23);
            this.linkLabel1.TabIndex = 0;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "linkLabel1";
            this.ResumeLayout(false);
        }
    }
}
