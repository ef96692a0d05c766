// ListView that raises Scrolled from the window procedure (like PanelWithScrollDetect); written from its callers.
using System;
using System.Windows.Forms;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public class ListViewWithScrollDetect : ListView
    {
        private const int WM_HSCROLL = 276;
        private const int WM_VSCROLL = 277;
        private const int WM_MOUSEWHEEL = 522;

        public event EventHandler Scrolled;

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_VSCROLL || m.Msg == WM_HSCROLL || m.Msg == WM_MOUSEWHEEL)
            {
                if (Scrolled != null)
                    Scrolled(this, null);
            }

            base.WndProc(ref m);
        }
    }
}
