// Application message filter that tells its listeners whenever the mouse moves over a window of this program; written from its callers.
using System.Windows.Forms;

namespace DorneRix.Ralvotro.CommonOperationsAndControls.MouseKeyboard
{
    public delegate void MouseMovedMessageEvent();

    public class MouseMoveFormMessageFilter : IMessageFilter
    {
        private const int WM_MOUSEMOVE = 0x0200;
        private const int WM_NCMOUSEMOVE = 0x00A0;

        public event MouseMovedMessageEvent MouseMoved;

        public bool PreFilterMessage(ref Message m)
        {
            if ((m.Msg == WM_MOUSEMOVE || m.Msg == WM_NCMOUSEMOVE) && this.MouseMoved != null)
            {
                this.MouseMoved();
            }

            // Never swallow the message
            return false;
        }
    }
}
