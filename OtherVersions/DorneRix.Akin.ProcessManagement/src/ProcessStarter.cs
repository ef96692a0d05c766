/*
 * Starts, finds and kills operating-system processes through static helpers, and keeps a pause
 * state that it pushes into a progress object. The StartProcess overloads share one pattern: they
 * build a ProcessStartInfo from a name or path, catch every exception, and turn any caught failure
 * into a false result. The message text chosen in the catch blocks only decides that result;
 * callers receive nothing but the bool. ProcessSynchronizer holds a volatile sync type, and each
 * time it is set, the paused flag of the ProgressOfProcess supplied at construction is updated to
 * match.
 */
using System;
using D = System.Diagnostics;
using CT = DorneRix.Akin.CommonTypes;
using ST = System.Threading;

namespace DorneRix.Akin.ProcessManagement
{
    public static class ProcessStarter
    {
        public static void KillProcess(string processName)
        {
            try
            {
                // Each Kill has its own try, so one process that cannot be killed does not stop
                // the rest. The outer try also hides failures of the lookup itself, so this method
                // never reports an error.
                D.Process[] procs = D.Process.GetProcessesByName(processName);
                if (procs.Length > 0)
                {
                    for (int i = 0; i < procs.Length; i++)
                    {
                        try
                        {
                            procs[i].Kill();
                        }
                        catch { }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// With retryCount 0 or below, the loop never runs and the method returns false without
        /// checking. With retryCount 3 and an interval of 2, a process that never appears blocks
        /// the calling thread for about 6 seconds.
        /// </summary>
        public static bool IsProcessRunningWithRetry(string processName, int retryCount, int retryIntervalAsSeconds)
        {
            bool processRunning = false;
            for (int i = 0; !processRunning && i < retryCount; i++)
            {
                processRunning = IsProcessRunning(processName);
                if (processRunning)
                {
                    return true;
                }
                // The sleep also follows the last failed check, so the final interval is spent
                // before returning false.
                ST.Thread.Sleep(TimeSpan.FromSeconds(retryIntervalAsSeconds));
            }
            return false;
        }

        public static bool IsProcessRunning(string processName)
        {
            foreach (D.Process process in D.Process.GetProcesses())
            {
                // The name is compared ignoring case and matched against ProcessName, so a match
                // needs the bare process name rather than a file path.
                if (string.Equals(process.ProcessName, processName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        public static bool StartProcess(string processNameOrFilePath)
        {
            string userFriendlyMessage = null;

            try
            {
                D.ProcessStartInfo startInfo = new D.ProcessStartInfo();
                startInfo.FileName = processNameOrFilePath;
                // The using block disposes the returned Process handle at once; the started
                // process keeps running. A null return from Start passes through using without
                // error.
                using (D.Process.Start(startInfo)) { }
            }
            catch (System.ComponentModel.Win32Exception win32Ex)
            {
                // A Win32Exception with exactly this ErrorCode gets the not-found message, and any
                // other Win32Exception gets the no-association message. Both lead to false.
                if (win32Ex.ErrorCode == -2147467259)
                {
                    userFriendlyMessage = "The file was not found. Has it been moved or deleted?";
                }
                else
                {
                    userFriendlyMessage = "There does not appear to be an application associated with this file type on your system. Associate an application with this file type and then try again.";
                }
            }
            catch (Exception ex)
            {
                userFriendlyMessage = "An error occured and process " + processNameOrFilePath +
                " could not be opened. " + ex.Message + @" " + ex.StackTrace.ToString();
            }

            if (!string.IsNullOrEmpty(userFriendlyMessage))
            {
                return false;
            }

            return true;

        }

        public static bool StartProcess(string processNameOrFilePath, string commandArguments)
        {
            string userFriendlyMessage = null;

            try
            {
                D.ProcessStartInfo startInfo = new D.ProcessStartInfo();
                startInfo.FileName = processNameOrFilePath;
                // A null or empty argument string leaves Arguments at its default.
                if (!string.IsNullOrEmpty(commandArguments))
                {
                    startInfo.Arguments = commandArguments;
                }
                D.Process.Start(startInfo);
            }
            catch (System.ComponentModel.Win32Exception win32Ex)
            {
                if (win32Ex.ErrorCode == -2147467259)
                {
                    userFriendlyMessage = "The file was not found. Has it been moved or deleted?";
                }
                else
                {
                    userFriendlyMessage = "There does not appear to be an application associated with this file type on your system. Associate an application with this file type and then try again.";
                }
            }
            catch (Exception ex)
            {
                userFriendlyMessage = "An error occured and process " + processNameOrFilePath +
                " could not be opened. " + ex.Message + @" " + ex.StackTrace.ToString();
            }

            if (!string.IsNullOrEmpty(userFriendlyMessage))
            {
                return false;
            }

            return true;

        }

        public static bool StartProcess(string processNameOrFilePath, string commandArguments, bool hideWindow, out D.Process proc)
        {
            string userFriendlyMessage = null;
            proc = null;
            try
            {
                D.ProcessStartInfo startInfo = new D.ProcessStartInfo();
                startInfo.FileName = processNameOrFilePath;
                if (!string.IsNullOrEmpty(commandArguments))
                {
                    startInfo.Arguments = commandArguments;
                }
                // Hidden window style and CreateNoWindow are both set only when hideWindow is
                // true; otherwise the start info keeps its defaults.
                if (hideWindow)
                {
                    startInfo.WindowStyle = D.ProcessWindowStyle.Hidden;
                    startInfo.CreateNoWindow = true;
                }
                // proc is set to null at the start and stays null if Start throws, so a false
                // result always comes with a null proc.
                proc = D.Process.Start(startInfo);
            }
            catch (System.ComponentModel.Win32Exception win32Ex)
            {
                if (win32Ex.ErrorCode == -2147467259)
                {
                    userFriendlyMessage = "The file was not found. Has it been moved or deleted?";
                }
                else
                {
                    userFriendlyMessage = "There does not appear to be an application associated with this file type on your system. Associate an application with this file type and then try again.";
                }
            }
            catch (Exception ex)
            {
                userFriendlyMessage = "An error occured and process " + processNameOrFilePath +
                " could not be opened. " + ex.Message + @" " + ex.StackTrace.ToString();
            }

            if (!string.IsNullOrEmpty(userFriendlyMessage))
            {
                return false;
            }

            return true;

        }
    }

    public class ProcessSynchronizer
    {
        private volatile CT.ProcessSyncType processSyncType;

        public CT.ProcessSyncType ProcessSyncType
        {
            get
            {
                return processSyncType;
            }
            set
            {
                // The field is written before the progress object is updated. Only Paused sets
                // Paused to true, and every other sync type clears it.
                processSyncType = value;
                if (progressOfProcess != null)
                {
                    if (processSyncType == CT.ProcessSyncType.Paused)
                    {
                        progressOfProcess.Paused = true;
                    }
                    else
                    {
                        progressOfProcess.Paused = false;
                    }
                }
            }
        }

        private volatile CT.ProgressOfProcess progressOfProcess;
        /// <summary>
        /// A null reference is accepted; the setter then updates only its own field.
        /// </summary>
        public ProcessSynchronizer(CT.ProgressOfProcess setProgressOfProcessReference)
        {
            progressOfProcess = setProgressOfProcessReference;
        }
    }
}
