// Global mouse events (move, down, up in screen coordinates) for the fling, drag and popup-closing logic; written from its callers.
// The user32 low-level hook (SetWindowsHookEx) is not available under Mono, so the events come from an application
// message filter (mouse messages of this program's windows) and a timer that follows Control.MousePosition
// while the mouse is outside them.
using System;
using System.Drawing;
using System.Windows.Forms;
using DorneRix.Ralvotro.CommonOperationsAndControls.MouseKeyboard;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public static class GlobalMouseKeyboardHooker
    {
        private const int WM_MOUSEMOVE = 0x0200;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_LBUTTONUP = 0x0202;
        private const int WM_RBUTTONDOWN = 0x0204;
        private const int WM_RBUTTONUP = 0x0205;
        private const int WM_MBUTTONDOWN = 0x0207;
        private const int WM_MBUTTONUP = 0x0208;
        private const int WM_NCMOUSEMOVE = 0x00A0;
        private const int WM_NCLBUTTONDOWN = 0x00A1;
        private const int WM_NCLBUTTONUP = 0x00A2;
        private const int WM_NCRBUTTONDOWN = 0x00A4;
        private const int WM_NCRBUTTONUP = 0x00A5;

        private static MouseMessageFilter messageFilter;
        private static Timer positionTimer;
        private static Point lastPosition = new Point(int.MinValue, int.MinValue);

        public static event EventHandler<MouseEventArgsRalvotro> MouseMove;
        public static event EventHandler<MouseEventArgsRalvotro> MouseDown;
        public static event EventHandler<MouseEventArgsRalvotro> MouseUp;

        /// <summary>
        /// Non-zero while the global mouse events are hooked.
        /// </summary>
        public static int HookHandle { get; private set; }

        public static void HookToGlobalMouseEvents()
        {
            if (HookHandle != 0)
                return;

            messageFilter = new MouseMessageFilter();
            Application.AddMessageFilter(messageFilter);
            positionTimer = new Timer();
            positionTimer.Interval = 50;
            positionTimer.Tick += PositionTimer_Tick;
            positionTimer.Start();
            HookHandle = 1;
        }

        public static void UnhookFromGlobalMouseEvents()
        {
            if (HookHandle == 0)
                return;

            Application.RemoveMessageFilter(messageFilter);
            messageFilter = null;
            positionTimer.Stop();
            positionTimer.Dispose();
            positionTimer = null;
            HookHandle = 0;
        }

        /// <summary>
        /// Mono's drag loop (Control.DoDragDrop) takes the release, so the message filter raises no mouse-up for it; called
        /// when the items list's or the topics tree's drag ends (both start on a left press), this raises the mouse-up the
        /// Windows hook reports, so the global mouse handler still judges the fling.
        /// </summary>
        public static void RaiseMouseUpAfterDrag()
        {
            if (HookHandle != 0 && GlobalFormOperations.RunningOnMono)
                Raise(MouseUp, MouseButtons.Left, 1, Control.MousePosition);
        }

        private static void PositionTimer_Tick(object sender, EventArgs e)
        {
            RaiseMove();
        }

        private static void RaiseMove()
        {
            Point position = Control.MousePosition;
            if (position == lastPosition)
                return;

            lastPosition = position;
            Raise(MouseMove, Control.MouseButtons, 0, position);
        }

        private static void Raise(EventHandler<MouseEventArgsRalvotro> handler, MouseButtons buttons, int clicks, Point position)
        {
            if (handler != null)
            {
                handler(null, new MouseEventArgsRalvotro(buttons, clicks, position.X, position.Y, 0));
            }
        }

        private class MouseMessageFilter : IMessageFilter
        {
            public bool PreFilterMessage(ref Message m)
            {
                switch (m.Msg)
                {
                    case WM_MOUSEMOVE:
                    case WM_NCMOUSEMOVE:
                        RaiseMove();
                        break;
                    case WM_LBUTTONDOWN:
                    case WM_NCLBUTTONDOWN:
                        Raise(MouseDown, MouseButtons.Left, 1, Control.MousePosition);
                        break;
                    case WM_RBUTTONDOWN:
                    case WM_NCRBUTTONDOWN:
                        Raise(MouseDown, MouseButtons.Right, 1, Control.MousePosition);
                        break;
                    case WM_MBUTTONDOWN:
                        Raise(MouseDown, MouseButtons.Middle, 1, Control.MousePosition);
                        break;
                    case WM_LBUTTONUP:
                    case WM_NCLBUTTONUP:
                        Raise(MouseUp, MouseButtons.Left, 1, Control.MousePosition);
                        break;
                    case WM_RBUTTONUP:
                    case WM_NCRBUTTONUP:
                        Raise(MouseUp, MouseButtons.Right, 1, Control.MousePosition);
                        break;
                    case WM_MBUTTONUP:
                        Raise(MouseUp, MouseButtons.Middle, 1, Control.MousePosition);
                        break;
                }

                // The messages still reach their windows
                return false;
            }
        }
    }
}
