/*
 * A Panel that raises Scrolled, with itself as sender and null event data, whenever it receives a
 * horizontal or vertical scroll, key-down or mouse-wheel message.
 */
using System;
using System.Windows.Forms;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public class PanelWithScrollDetect : Panel
    {
        private const int WM_HSCROLL = 0x114;
        private const int WM_VSCROLL = 0x115;
        private const int WM_KEYDOWN = 0x100;
        private const int WM_MOUSEWHEEL = 522;
        private const int WM_LBUTTONDOWN = 513;
        private const int WM_MBUTTONDOWN = 519;

        private System.Windows.Forms.LinkLabel linkLabel1;

        public event EventHandler Scrolled;

        protected override void WndProc(ref Message m)
        {
            // Handlers run before base processing, so they see the panel before the message takes
            // effect; key-down raises the event for any key, not only scrolling keys.
            if (m.Msg == WM_VSCROLL || m.Msg == WM_HSCROLL || m.Msg == WM_KEYDOWN ||m.Msg == WM_MOUSEWHEEL)
                if (Scrolled != null)
                    Scrolled(this, null);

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
