/*
 * Static helpers find processes by name, kill them, wait for one to appear and start new ones,
 * turning launch failures into a boolean result. ProcessSynchronizer holds a sync state that other
 * threads can read and copies whether that state is Paused onto a shared ProgressOfProcess. The
 * name check polls with a blocking sleep between tries, and the start overloads differ only in
 * arguments, window hiding and whether the caller gets the Process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Ralvotro.ProcessManagement
{
    public static class ProcessStarter
    {
        /// <summary>
        /// Kills every process whose name matches exactly, as GetProcessesByName compares it. The
        /// outer catch swallows failures while listing processes, so callers get no signal of
        /// failure.
        /// </summary>
        public static void KillProcess(string processName)
        {
            try
            {
                
                Process[] procs = Process.GetProcessesByName(processName);
                
                if (procs.Length > 0)
                {
                    
                    // An exception from one Kill, such as access denied or the process already
                    // exiting, is skipped so the remaining instances are still killed.
                    for (int i = 0; i < procs.Length; i++)
                    {
                        try
                        {
                            procs[i].Kill();
                        }
                        catch
                        {
                        }
                    }

                }
            }
            catch
            {
                
            }
        }

        /// <summary>
        /// Polls up to retryCount times and returns true at the first hit. It sleeps after every
        /// failed check, including the last, so retryCount 3 with an interval of 2 blocks for 6
        /// seconds when nothing is found. A retryCount of zero or less returns false without
        /// checking.
        /// </summary>
        public static bool IsProcessRunningWithRetry(string processName, int retryCount, int retryIntervalAsSeconds)
        {
            bool isProcessRunning = false;
            for (int i = 0; !isProcessRunning && i < retryCount; i++)
            {
                isProcessRunning = IsProcessRunning(processName);
                if (isProcessRunning) return true;
                Thread.Sleep(TimeSpan.FromSeconds(retryIntervalAsSeconds));
            }

            return false;
        }

        /// <summary>
        /// Matching is a case-insensitive substring test, so "note" matches "notepad" and an empty
        /// name matches the first process whose name could be read.
        /// </summary>
        public static bool IsProcessRunning(string processName)
        {
            foreach (Process process in Process.GetProcesses())
            {
                // Mono names other managed processes after the runtime ("mono-sgen"): their name is
                // the assembly they were started with, read from the command line in /proc. Mono also
                // reads a name only when asked, so a process that has exited since is skipped.
                string runningName;
                try
                {
                    // The cmdline file holds NUL-separated arguments, and the first one ending in
                    // ".exe" gives the name without its extension. The file can vanish between the
                    // Exists check and the read, which raises the IOException caught below.
                    runningName = process.ProcessName.StartsWith("mono") && File.Exists("/proc/" + process.Id + "/cmdline")
                        ? Path.GetFileNameWithoutExtension(File.ReadAllText("/proc/" + process.Id + "/cmdline").Split('\0').FirstOrDefault(a => a.EndsWith(".exe", StringComparison.OrdinalIgnoreCase)) ?? process.ProcessName)
                        : process.ProcessName;
                }
                catch (Exception ex) when (ex is InvalidOperationException || ex is IOException)
                {
                    continue;
                }
                if(runningName.ToUpperInvariant().Contains(processName.ToUpperInvariant()))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Success means only that Process.Start did not throw. The returned handle is disposed at
        /// once, which releases it without ending the process, and a null return from Process.Start
        /// disposes nothing.
        /// </summary>
        public static bool StartProcess(string processNameOrFilePath)
        {
            string errorMessage = null;
            try
            {
                ProcessStartInfo processStartInfo = new System.Diagnostics.ProcessStartInfo();
                processStartInfo.FileName = processNameOrFilePath;
                using (Process.Start(processStartInfo)) { }
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                // Only this exact error code gets the missing-file message, and every other
                // Win32Exception is reported as a missing file association.
                if(ex.ErrorCode == -2147467259)
                {
                    errorMessage = "The file was not found. Has it been moved or deleted?";
                }
                else
                {
                    errorMessage = "There does not appear to be an application associated with this file type on your system. Associate an application with this file type and then try again.";
                }
                
            }
            catch (Exception ex)
            {
                errorMessage = "An error occured and process " + processNameOrFilePath + " could not be opened. " + ex.Message + " " + ex.StackTrace.ToString();
            }

            // The return value depends only on whether a message was set, so the message text
            // never reaches the caller.
            if (!String.IsNullOrEmpty(errorMessage))
            {
                return false;
            }
            else
            {
                return true;
            }

        }

        public static bool StartProcess(string processNameOrFilePath, string commandArguments)
        {
            string errorMessage = null;
            
            try
            {
                ProcessStartInfo processStartInfo = new System.Diagnostics.ProcessStartInfo();
                processStartInfo.FileName = processNameOrFilePath;
                // Null or empty arguments leave Arguments at its default.
                if(!String.IsNullOrEmpty(commandArguments)) processStartInfo.Arguments = commandArguments;
                
                using (Process.Start(processStartInfo)) { }
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                if (ex.ErrorCode == -2147467259)
                {
                    errorMessage = "The file was not found. Has it been moved or deleted?";
                }
                else
                {
                    errorMessage = "There does not appear to be an application associated with this file type on your system. Associate an application with this file type and then try again.";
                }
            }
            catch (Exception ex)
            {
                errorMessage = "An error occured and process " + processNameOrFilePath + " could not be opened. " + ex.Message + " " + ex.StackTrace.ToString();
            }

            if (!String.IsNullOrEmpty(errorMessage))
            {
                return false;
            }
            else
            {
                return true;
            }

        }

        /// <summary>
        /// On success the caller owns proc and must dispose it. It stays null when an exception
        /// occurs, and it can also be null with a true result when Process.Start starts no new
        /// process.
        /// </summary>
        public static bool StartProcess(string processNameOrFilePath, string commandArguments, bool hideWindow, out System.Diagnostics.Process proc)
        {
            string errorMessage = null;
            proc = null;
            try
            {
                ProcessStartInfo processStartInfo = new System.Diagnostics.ProcessStartInfo();
                processStartInfo.FileName = processNameOrFilePath;
                if (!String.IsNullOrEmpty(commandArguments)) processStartInfo.Arguments = commandArguments;
                if(hideWindow)
                {
                    // Both settings are set because they act in different start modes, so the
                    // window is suppressed in either one.
                    processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    processStartInfo.CreateNoWindow = true;
                }
                proc = Process.Start(processStartInfo);
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                if (ex.ErrorCode == -2147467259)
                {
                    errorMessage = "The file was not found. Has it been moved or deleted?";
                }
                else
                {
                    errorMessage = "There does not appear to be an application associated with this file type on your system. Associate an application with this file type and then try again.";
                }
            }
            catch (Exception ex)
            {
                errorMessage = "An error occured and process " + processNameOrFilePath + " could not be opened. " + ex.Message + " " + ex.StackTrace.ToString();
            }

            if (!String.IsNullOrEmpty(errorMessage))
            {
                return false;
            }
            else
            {
                return true;
            }

        }


    }

    /// <summary>
    /// Stores information regarding the process.
    /// </summary>
    public class ProcessSynchronizer
    {
        /// <summary>
        /// Volatile makes a state written on one thread visible to readers on other threads without
        /// a lock. The property setter still writes the state and the Paused flag as two separate
        /// steps.
        /// </summary>
        volatile ProcessSyncType processSyncType;
        volatile ProgressOfProcess progressOfProcess;

        public ProcessSyncType ProcessSyncType
        {
            get
            {
                return processSyncType;
            }
            set
            {
                processSyncType = value;
                // Paused mirrors the sync state both ways, so leaving Paused clears the flag on
                // the shared progress object, when there is one.
                if (progressOfProcess != null)
                {
                    if (processSyncType == ProcessSyncType.Paused) progressOfProcess.Paused = true;
                    else progressOfProcess.Paused = false;
                }

            }
        }

        /// <summary>
        /// The constructor does not set Paused from the initial state, so the flag is first synced
        /// on the first assignment to ProcessSyncType. A null reference is allowed and makes the
        /// setter store only the state.
        /// </summary>
        public ProcessSynchronizer(ProgressOfProcess setProgressOfProcessReference)
        {
            progressOfProcess = setProgressOfProcessReference;
        }


    }
}
