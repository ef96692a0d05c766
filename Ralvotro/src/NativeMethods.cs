/*
 * user32 calls of the program: the "show me" window message a second start broadcasts to the
 * running copy. Under Mono user32 is missing (EntryPointNotFoundException/DllNotFoundException):
 * the message then goes to the running copy as ShowWindowNotifier's signal file, and the processes
 * of this program are found through /proc (Mono names other managed processes "mono-sgen").
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace DorneRix.Ralvotro
{
    internal static class NativeMethods
    {
        public const int HWND_BROADCAST = 0xffff;
        public static readonly int WM_SHOWME = RegisterShowMeMessage();

        [DllImport("user32.dll", EntryPoint = "PostMessage")]
        private static extern bool PostMessageUser32(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);

        [DllImport("user32.dll")]
        private static extern int RegisterWindowMessage(string message);

        public static bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam)
        {
            try
            {
                return PostMessageUser32(hwnd, msg, wparam, lparam);
            }
            catch (Exception ex) when (ex is EntryPointNotFoundException || ex is DllNotFoundException)
            {
                // Mono: no user32; signal the running copy through the data folder.
                return ShowWindowNotifier.Signal();
            }
        }

        private static int RegisterShowMeMessage()
        {
            try
            {
                return RegisterWindowMessage("WM_SHOWME");
            }
            catch (Exception ex) when (ex is EntryPointNotFoundException || ex is DllNotFoundException)
            {
                return 0; // Mono: no user32, no window message
            }
        }

        /// <summary>
        /// Process.GetProcessesByName; under Mono the other copies of this program are named
        /// "mono-sgen" and are found by the program file on their command line.
        /// </summary>
        public static Process[] GetProcessesByName(string processName)
        {
            if (!CommonOperationsAndControls.GlobalFormOperations.RunningOnMono)
            {
                return Process.GetProcessesByName(processName);
            }
            return Process.GetProcesses().Where(p =>
            {
                try
                {
                    return p.ProcessName == processName || (p.ProcessName.StartsWith("mono") && File.Exists("/proc/" + p.Id + "/cmdline") &&
                        Path.GetFileNameWithoutExtension(File.ReadAllText("/proc/" + p.Id + "/cmdline").Split('\0').FirstOrDefault(a => a.EndsWith(".exe", StringComparison.OrdinalIgnoreCase)) ?? string.Empty) == processName);
                }
                catch (Exception ex) when (ex is InvalidOperationException || ex is IOException)
                {
                    return false;
                }
            }).ToArray();
        }
    }
}
