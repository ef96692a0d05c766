// Mouse event data raised by GlobalMouseKeyboardHooker (screen coordinates); written from its callers.
using System.Windows.Forms;

namespace DorneRix.Ralvotro.CommonOperationsAndControls.MouseKeyboard
{
    public class MouseEventArgsRalvotro : MouseEventArgs
    {
        public MouseEventArgsRalvotro(MouseButtons buttons, int clicks, int x, int y, int delta)
            : base(buttons, clicks, x, y, delta)
        {
        }

        /// <summary>
        /// Set by a handler to tell the hooker the event was dealt with.
        /// </summary>
        public bool Handled { get; set; }
    }
}
