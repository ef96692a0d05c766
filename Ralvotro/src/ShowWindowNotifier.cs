/*
 * Tells the running copy of the program that a second start wants it shown: a hidden window
 * receives the WM_SHOWME message the second start broadcasts, and ShowNotifier is raised. Under
 * Mono (no window messages between processes, no listening window) the second start leaves a
 * signal file in the data folder instead, which a timer of the running copy picks up.
 */
using System;
using System.IO;
using System.Windows.Forms;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro
{
    public static class ShowWindowNotifier
    {
        public delegate void ShowWindowDelegate();

        public static event ShowWindowDelegate ShowNotifier;

        private static ShowMeWindow showMeWindow = null;
        private static Timer signalTimer = null;

        private static string SignalFilePath
        {
            get { return GlobalsAkin.AkinDataDirectoryPath + @"\ShowMe.signal"; }
        }

        public static bool GetIsRunning()
        {
            return signalTimer != null;
        }

        /// <summary>
        /// Starts listening on the calling (UI) thread.
        /// </summary>
        public static void Start()
        {
            // Mono: no window messages between processes (WM_SHOWME is 0), so no listening window.
            if (NativeMethods.WM_SHOWME != 0)
            {
                showMeWindow = new ShowMeWindow();
                showMeWindow.CreateHandle(new CreateParams() { Caption = "RALVOTRO ShowMe" });
            }
            signalTimer = new Timer();
            signalTimer.Interval = 500;
            signalTimer.Tick += (s, e) =>
            {
                if (File.Exists(SignalFilePath))
                {
                    File.Delete(SignalFilePath);
                    RaiseShowNotifier();
                }
            };
            signalTimer.Start();
        }

        public static void Stop()
        {
            if (signalTimer != null)
            {
                signalTimer.Stop();
                signalTimer.Dispose();
                signalTimer = null;
            }
            if (showMeWindow != null)
            {
                showMeWindow.DestroyHandle();
                showMeWindow = null;
            }
        }

        /// <summary>
        /// The second start's side under Mono: leaves the signal file for the running copy.
        /// </summary>
        public static bool Signal()
        {
            File.WriteAllText(SignalFilePath, DateTime.Now.ToString());
            return true;
        }

        private static void RaiseShowNotifier()
        {
            if (ShowNotifier != null)
            {
                ShowNotifier();
            }
        }

        private class ShowMeWindow : NativeWindow
        {
            protected override void WndProc(ref Message m)
            {
                if (NativeMethods.WM_SHOWME != 0 && m.Msg == NativeMethods.WM_SHOWME)
                {
                    RaiseShowNotifier();
                }
                base.WndProc(ref m);
            }
        }
    }
}
