/*
 * Runs the background scan queue for the indexing engine as one shared object, and detects whether
 * the mail client and its add-in are present. A one-minute System.Timers.Timer, started in the
 * constructor, drives processScanJobsTimer_Elapsed. That handler tracks user idleness through
 * GetLastUIActivityTicksCallback, adds a new-mail job every fifth tick, and passes queued jobs to
 * StartNewScan when no scan, save or delete is in progress. InitializeScanManager resets the
 * status, loads the schedule settings from the database and, unless told "NOSCAN", starts
 * automated scanning. The static installation checks only write flags on GlobalsAkin, and
 * CheckOutlookAndAddinInstallation relies on CheckOutlookInstallation having set OutlookInstalled
 * first.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;

using Microsoft.Win32;

using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.Engine.Data;
using DorneRix.Ralvotro.Engine.Data.FileSystem;
using DorneRix.Ralvotro.WCFSharedContracts;
using DorneRix.Ralvotro.ProcessManagement;

using FileOperationsCommon = DorneRix.Ralvotro.CommonTypes.FileOperationsCommon;

namespace DorneRix.Ralvotro.Engine.AutomatedScan
{
    public sealed partial class ScanManager
    {
        /// <summary>
        /// Sixty seconds, also used as the queue timer interval. The handler stops the timer while
        /// it works, so the next tick comes sixty seconds after the handler restarts it.
        /// </summary>
        private const int OutlookScanProcessTimeoutSeconds = 60;
        private const double MinimumPauseWaitSeconds = 3;
        /// <summary>
        /// Written only by StatChanged_K, and only when both GlobalsAkin string delegates are
        /// present.
        /// </summary>
        private static string StatCode_K;

        // Only ONE copy of this object SHOULD ever be created. This is the singleton class.
        private static ScanManager instance;

        /// <summary>
        /// False until InitializeScanManager loads it from the "FullIndexRebuildScheduleEnabled"
        /// setting.
        /// </summary>
        private bool fullIndexRebuildScheduleEnabled = false;

        public static bool IsDoingFullIndexRebuild { get; set; }

        /// <summary>
        /// Acts only when both GlobalsAkin string delegates are set; otherwise StatCode_K keeps its
        /// previous value. It inverts the given code, keeps the first three characters, appends
        /// ClassId and stores the transformed result. The inverted string must have at least three
        /// characters, or Substring throws ArgumentOutOfRangeException.
        /// </summary>
        public static void StatChanged_K(string statCodeThatChanged)
        {
            if (GlobalsAkin.TransformString_K != null && GlobalsAkin.InvertString_K != null)
            {
                string globalsAkinStringSerialNumber1 = GlobalsAkin.InvertString_K(statCodeThatChanged, "");
                string globalsAkinStringStatCode2 = globalsAkinStringSerialNumber1;
                globalsAkinStringStatCode2 = globalsAkinStringStatCode2.Substring(0, 3) + ClassId;
                StatCode_K = GlobalsAkin.TransformString_K(globalsAkinStringStatCode2, "");
            }
        }

        /// <summary>
        /// Creates the ScanManager lazily on first access, and every later read returns that same
        /// object. The constructor is public, so creating another ScanManager directly starts a
        /// second queue timer of its own.
        /// </summary>
        public static ScanManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ScanManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// InitializeScanManager invokes this before any schedule setting is read, so handlers run
        /// before the schedule fields hold their database values.
        /// </summary>
        public Action ScanManagerInitialized;

        private bool initialized = false;

        /// <summary>
        /// Written by the timer handler, which System.Timers.Timer raises on a thread-pool thread.
        /// It records that an earlier tick saw idleness, so the first tick with fresh activity can
        /// clear GlobalsAkin.IsIdle and drain the queue.
        /// </summary>
        private volatile bool idleDetected = false;

        /// <summary>
        /// Replacing the source through the setter leaves any token handed out earlier by
        /// GetCancellationToken tied to the old source.
        /// </summary>
        private System.Threading.CancellationTokenSource scanCancelTokenSource = new System.Threading.CancellationTokenSource();

        public System.Threading.CancellationTokenSource ScanCancelTokenSource
        {
            get { return scanCancelTokenSource; }
            set { scanCancelTokenSource = value; }
        }

        private OutlookIndexingResult outlookIndexingResult = null;

        public bool Initialized
        {
            get { return initialized; }
            set { initialized = value; }
        }

        public OutlookIndexingResult OutlookIndexingResult
        {
            get { return outlookIndexingResult; }
            set { outlookIndexingResult = value; }
        }

        private bool suppressScan = false;

        public bool SuppressScan
        {
            get { return suppressScan; }
            set { suppressScan = value; }
        }

        private string lastScanTimeAndCount = string.Empty;

        public string LastScanTimeAndCount
        {
            get { return lastScanTimeAndCount; }
            set { lastScanTimeAndCount = value; }
        }

        public bool FullIndexRebuildScheduleEnabled
        {
            get { return fullIndexRebuildScheduleEnabled; }
            set { fullIndexRebuildScheduleEnabled = value; }
        }

        private string incrementalScanSchedule = string.Empty;

        public string IncrementalScanSchedule
        {
            get { return incrementalScanSchedule; }
            set { incrementalScanSchedule = value; }
        }

        /// <summary>
        /// Starts 90 days in the past until InitializeScanManager overwrites it from the
        /// "LastIncrementalScanScheduleRun" setting.
        /// </summary>
        private DateTime lastIncrementalScanScheduleRun = DateTime.Now.Subtract(TimeSpan.FromDays(90.0));

        public DateTime LastIncrementalScanScheduleRun
        {
            get { return lastIncrementalScanScheduleRun; }
            set { lastIncrementalScanScheduleRun = value; }
        }

        private string fullRebuildSchedule = string.Empty;

        public string FullRebuildSchedule
        {
            get { return fullRebuildSchedule; }
            set { fullRebuildSchedule = value; }
        }

        /// <summary>
        /// Starts 90 days in the past until InitializeScanManager overwrites it from the
        /// "LastFullRebuildScheduleRun" setting.
        /// </summary>
        private DateTime lastFullRebuildScheduleRun = DateTime.Now.Subtract(TimeSpan.FromDays(90.0));

        public DateTime LastFullRebuildScheduleRun
        {
            get { return lastFullRebuildScheduleRun; }
            set { lastFullRebuildScheduleRun = value; }
        }

        private int totalItemsScanned;

        public int TotalItemsScanned
        {
            get { return totalItemsScanned; }
            set { totalItemsScanned = value; }
        }

        private Task scanTask;

        private ScanStatus scanStatus = new ScanStatus();

        private ProgressOfProcess scanProgress = new ProgressOfProcess();

        private ProcessSynchronizer scanProcessSynchronizer;

        public ProcessSynchronizer ScanProcessSynchronizer
        {
            get { return scanProcessSynchronizer; }
            set { scanProcessSynchronizer = value; }
        }

        private System.Timers.Timer processScanJobsTimer;

        /// <summary>
        /// The 10 is only the starting capacity; the queue grows as jobs are added. The timer
        /// handler takes jobs first in, first out, and any job it defers goes back to the end.
        /// </summary>
        private Queue<QueuedScanJob> queuedScanJobs = new Queue<QueuedScanJob>(10);

        /// <summary>
        /// Sixty seconds expressed as 60,000 milliseconds, because Timer.Interval takes
        /// milliseconds.
        /// </summary>
        private double processScanJobsTimerInterval = TimeSpan.FromSeconds(OutlookScanProcessTimeoutSeconds).TotalMilliseconds; //1 min - 60 sec

        /// <summary>
        /// Counts timer ticks. When it reaches 5 it resets to 0 and a new-mail job is queued, so at
        /// the one-minute interval one such job is queued about every five minutes.
        /// </summary>
        private int newEmailGetIncrement = 0;

        private DateTime lastOutlookDataReceivedTime = DateTime.Now;

        private ScanReceiveModes scanReceiveMode;

        /// <summary>
        /// Reports Canceled when no scanTask has been assigned, and otherwise the task's live
        /// status; a running task gives Running, for example. The same ScanStatus object is
        /// returned every time, so a caller that sets StatusType changes the state the timer
        /// checks.
        /// </summary>
        public ScanStatus ScanStatus
        {
            get
            {
                scanStatus.TaskStatus = TaskStatus.Canceled;
                if (scanTask != null)
                {
                    scanStatus.TaskStatus = scanTask.Status;
                }
                return scanStatus;
            }
        }

        public ScanReceiveModes ScanReceiveMode
        {
            get { return scanReceiveMode; }
            set { scanReceiveMode = value; }
        }

        public ProgressOfProcess ScanProgress
        {
            get { return scanProgress; }
        }

        private DateTime lastAppRunningTimeLogged;

        public ScanCompletedDelegate ScanCompletedCallBack { get; set; }

        public bool UseTestFiles { get; set; }

        private bool listeningForOutlookData = false;

        public bool ListeningForOutlookData
        {
            get { return listeningForOutlookData; }
            set { listeningForOutlookData = value; }
        }

        private System.Timers.Timer appRunningLogTimer;
        /// <summary>
        /// Ten minutes expressed as 600,000 milliseconds.
        /// </summary>
        private double appRunningLogTimerInterval = TimeSpan.FromMinutes(10).TotalMilliseconds; //10 min

        private HashSet<string> contactsAlreadyAddedHashset;
        private HashSet<string> tasksAlreadyAddedHashset;
        private HashSet<string> notesAlreadyAddedHashset;
        private HashSet<string> calendarItemsAlreadyAddedHashset;
        private HashSet<string> emailsAlreadyAddedHashset;
        private HashSet<string> urlsAlreadyAddedHashset;

        private bool scanMyDocuments;
        private bool scanOptDir1 = false;
        private bool scanOptDir2 = false;
        private bool scanOptDir3 = false;
        private bool scanOptDir4 = false;
        private bool scanOptDir5 = false;
        private bool scanOptDir6 = false;
        private bool scanOptDir7 = false;
        private bool scanOptDir8 = false;
        private bool scanOptDir9 = false;
        private bool scanOptDir10 = false;
        private bool scanIExplorer = false;
        private bool scanFirefox = false;
        private bool scanChrome = false;
        private bool scanContacts = false;
        private bool scanGlobalAddrList = false;
        private bool scanTasks = false;
        private bool scanNotes = false;
        private bool scanCalendar = false;
        private bool scanEmail = false;
        private bool scanEvernote = false;
        private bool doContentScan = false;
        private bool scanMyDocsContent = false;
        private bool scanOptDir1Content = false;
        private bool scanOptDir2Content = false;
        private bool scanOptDir3Content = false;
        private bool scanOptDir4Content = false;
        private bool scanOptDir5Content = false;
        private bool scanOptDir6Content = false;
        private bool scanOptDir7Content = false;
        private bool scanOptDir8Content = false;
        private bool scanOptDir9Content = false;
        private bool scanOptDir10Content = false;
        private bool scanNotesContent = false;
        private bool scanCalendarContent = false;
        private bool scanTasksContent = false;
        private bool scanEmailContent = false;
        private bool scanEvernoteContent = false;
        private bool getContentAllAccounts = false;
        private bool getDeletedEmail = false;
        private int maxNumEmails = 0;
        private bool detectProximity = false;
        private int indexTopNTerms = 0;
        private int indexTopNTermsEmail = 0;
        private int indexTopNRowsExcel = 0;
        private bool indexSubTitles = false;
        private bool indexHeadings = false;
        private bool indexHighlighted = false;
        private bool indexBold = false;
        private bool indexItalic = false;

        private int automatedScanCounter = 0;

        /// <summary>
        /// Holds the last single-directory job that started successfully, with TimeScanned set when
        /// it started. The timer handler uses it to drop repeat jobs for the same directory within
        /// 10 minutes.
        /// </summary>
        private QueuedScanJob lastQueuedFileScanJob;

        public bool ScanMyDocuments
        {
            get { return scanMyDocuments; }
            set { scanMyDocuments = value; }
        }

        public bool ScanOptDir6
        {
            get { return scanOptDir6; }
            set { scanOptDir6 = value; }
        }

        public bool ScanOptDir7
        {
            get { return scanOptDir7; }
            set { scanOptDir7 = value; }
        }

        public bool ScanOptDir8
        {
            get { return scanOptDir8; }
            set { scanOptDir8 = value; }
        }

        public bool ScanOptDir9
        {
            get { return scanOptDir9; }
            set { scanOptDir9 = value; }
        }

        public bool ScanIExplorer
        {
            get { return scanIExplorer; }
            set { scanIExplorer = value; }
        }

        public bool ScanFirefox
        {
            get { return scanFirefox; }
            set { scanFirefox = value; }
        }

        public bool ScanChrome
        {
            get { return scanChrome; }
            set { scanChrome = value; }
        }

        public bool ScanContacts
        {
            get { return scanContacts; }
            set { scanContacts = value; }
        }

        public bool ScanGlobalAddrList
        {
            get { return scanGlobalAddrList; }
            set { scanGlobalAddrList = value; }
        }

        public bool ScanTasks
        {
            get { return scanTasks; }
            set { scanTasks = value; }
        }

        public bool ScanNotes
        {
            get { return scanNotes; }
            set { scanNotes = value; }
        }

        public bool ScanCalendar
        {
            get { return scanCalendar; }
            set { scanCalendar = value; }
        }

        public bool ScanEmail
        {
            get { return scanEmail; }
            set { scanEmail = value; }
        }

        public bool ScanEvernote
        {
            get { return scanEvernote; }
            set { scanEvernote = value; }
        }

        /// <summary>
        /// Wraps scanProgress in the synchronizer and starts the queue timer at once. The timer
        /// handler never checks Initialized, so idle tracking, the new-mail counter and queue
        /// processing all begin before InitializeScanManager runs.
        /// </summary>
        public ScanManager()
        {
            ScanProcessSynchronizer = new ProcessSynchronizer(scanProgress);
            // Create a timer with a one minute interval.
            processScanJobsTimer = new System.Timers.Timer();
            processScanJobsTimer.Interval = processScanJobsTimerInterval;
            // Hook up the event handler for the Elapsed event.
            processScanJobsTimer.Elapsed += new ElapsedEventHandler(processScanJobsTimer_Elapsed);
            processScanJobsTimer.Enabled = true;
        }

        public void InitializeScanManager(string instruction)
        {
            // Resetting to None is required because the timer starts a queued job only while
            // StatusType is None.
            ScanStatus.StatusType = ScanStatusTypes.None;

            if (ScanManagerInitialized != null)
            {
                ScanManagerInitialized();
            }

            ICollection<DatabaseSetting> databaseSettings = DataManager.Instance.GetDatabaseSettingsForKey("LastAppRunningTimeLogged");
            // Parses the first stored value as an invariant-culture date. If the lookup returns no
            // settings, ToList()[0] throws ArgumentOutOfRangeException, and an unparsable value
            // throws FormatException; either one ends initialization before Initialized is set.
            lastAppRunningTimeLogged = Convert.ToDateTime(databaseSettings.ToList()[0].Value, CultureInfo.InvariantCulture);

            // Passes the shared synchronizer to the registered callback when there is one.
            // FileOperations receives the same object, so both report progress through it.
            if (SetScanProcessSynchronizerCallback != null)
            {
                SetScanProcessSynchronizerCallback(Instance.ScanProcessSynchronizer);
            }

            FileOperations.ScanProcessSynchronizer = Instance.ScanProcessSynchronizer;
            DatabaseSetting retrieveSetting = null;
            //Config settings for Scans
            retrieveSetting = DataManager.Instance.GetDatabaseSettingHavingValueOrSecondaryKey("IncrementalScanSchedule", null, null);
            incrementalScanSchedule = retrieveSetting.Value;
            retrieveSetting = DataManager.Instance.GetDatabaseSettingHavingValueOrSecondaryKey("LastIncrementalScanScheduleRun", null, null);
            lastIncrementalScanScheduleRun = Convert.ToDateTime(retrieveSetting.Value, CultureInfo.InvariantCulture);
            retrieveSetting = DataManager.Instance.GetDatabaseSettingHavingValueOrSecondaryKey("FullRebuildSchedule", null, null);
            fullRebuildSchedule = retrieveSetting.Value;
            retrieveSetting = DataManager.Instance.GetDatabaseSettingHavingValueOrSecondaryKey("LastFullRebuildScheduleRun", null, null);
            lastFullRebuildScheduleRun = Convert.ToDateTime(retrieveSetting.Value, CultureInfo.InvariantCulture);
            retrieveSetting = DataManager.Instance.GetDatabaseSettingHavingValueOrSecondaryKey("FullIndexRebuildScheduleEnabled", null, null);
            fullIndexRebuildScheduleEnabled = Convert.ToBoolean(retrieveSetting.Value);

            // Set before scanning starts, so anything StartAutomatedScanning triggers sees the
            // manager as ready.
            initialized = true;

            // Scanning starts for a null, empty or any other instruction; only "NOSCAN" in any
            // letter case, such as "noscan", skips it.
            if (string.IsNullOrEmpty(instruction) || (instruction.ToUpperInvariant() != "NOSCAN"))
            {
                StartAutomatedScanning(true);
            }
        }

        /// <summary>
        /// Check status of Outlook Addin
        /// </summary>
        public static void CheckOutlookAndAddinInstallation()
        {
            // Must run first, because the add-in lookup below is skipped unless OutlookInstalled
            // has been set.
            CheckOutlookInstallation();

            RegistryKey outlookAddinKey = null;

            // Read on HKCU first
            if (GlobalsAkin.OutlookInstalled)
            {
                // Tries the per-user add-in key, then the machine key, then the machine key under
                // the 32-bit registry view, and stops at the first one that opens.
                outlookAddinKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Office\Outlook\Addins\DorneRix.Ralvotro.OutlookAddIn", false);
                if (outlookAddinKey == null)
                {
                    outlookAddinKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Office\Outlook\Addins\DorneRix.Ralvotro.OutlookAddIn", false);
                }
                if (outlookAddinKey == null)
                {
                    outlookAddinKey = Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Microsoft\Office\Outlook\Addins\DorneRix.Ralvotro.OutlookAddIn", false);
                }

                // These flags are only ever set to true here and never cleared, so a later call
                // cannot undo an earlier positive result.
                if (outlookAddinKey != null)
                {
                    outlookAddinKey.Close();
                    GlobalsAkin.OutlookAkinAddinInstalled = true;
                    GlobalsAkin.OutlookInstallIsGood = true;
                    if (GlobalsAkin.TracingEnabled) FileOperationsCommon.TraceOperation(DateTime.Now, "Checking Outlook Addin Present. Is Present.", true);
                }
                else
                {
                    // When the add-in key is missing, an empty marker file REMADDIN.akn is created
                    // in the data directory, and the directory is created first if needed. Dispose
                    // closes the stream that File.Create returns, so the file is not left open. A
                    // marker that already exists is left untouched.
                    if (!Directory.Exists(GlobalsAkin.AkinDataDirectoryPath))
                    {
                        Directory.CreateDirectory(GlobalsAkin.AkinDataDirectoryPath);
                    }

                    if (!File.Exists(GlobalsAkin.AkinDataDirectoryPath + @"\REMADDIN.akn"))
                    {
                        File.Create(GlobalsAkin.AkinDataDirectoryPath + @"\REMADDIN.akn").Dispose();
                    }
                    if (GlobalsAkin.TracingEnabled) FileOperationsCommon.TraceOperation(DateTime.Now, "Checking Outlook Addin Present. Is Not Present.", true);
                }
            }
        }

        /// <summary>
        ///  Determines whether Outlook is installed. Yet to determine issues with non office-based Outlook.
        /// </summary>
        public static void CheckOutlookInstallation()
        {
            try
            {
                // A registered ProgID alone marks the mail client installed, even if none of the
                // version checks below match; in that case OfficeVersionInstalled keeps its
                // previous value.
                System.Type outlookType = null;
                // Mono has no COM ProgIDs (NotImplementedException): the InstallRoot keys below decide.
                try { outlookType = System.Type.GetTypeFromProgID("Outlook.Application"); } catch (NotImplementedException) { }
                if (outlookType != null)
                {
                    GlobalsAkin.OutlookInstalled = true;
                }
                string officeFilePath;

                // Uses the x86 Program Files folder only when the native path comes back empty.
                // pathRoot is the drive root, for example "C:\" for "C:\Program Files", and the
                // candidate executable paths below are appended to it.
                officeFilePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles);
                if (string.IsNullOrEmpty(officeFilePath))
                {
                    officeFilePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFilesX86);
                }
                // Mono has neither folder: the root of the file system stands in.
                if (string.IsNullOrEmpty(officeFilePath)) officeFilePath = System.IO.Path.DirectorySeparatorChar.ToString();

                string pathRoot = System.IO.Path.GetPathRoot(officeFilePath);

                Microsoft.Win32.RegistryKey officeKey = null;

                // Version 14.0 is recognised by its InstallRoot key alone, first in the native
                // view and then in the Wow6432Node view; no executable is checked for this
                // version.
                officeKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Office\14.0\Outlook\InstallRoot", false);

                if (officeKey != null)
                {
                    officeKey.Close();
                    GlobalsAkin.OutlookInstalled = true;
                    GlobalsAkin.OfficeVersionInstalled = "14.0";

                    officeKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Office\14.0\Outlook", false);

                    if (officeKey != null)
                    {
                        // A "Bitness" value of exactly "x86" sets OutlookIs32Bit. Any other value,
                        // or no value, leaves the flag as it was.
                        object outlookKeyValue = officeKey.GetValue("Bitness");
                        officeKey.Close();
                        if (outlookKeyValue != null)
                        {
                            if (outlookKeyValue.ToString() == "x86")
                            {
                                //Outlook is 32 bit program
                                GlobalsAkin.OutlookIs32Bit = true;
                            }
                        }
                    }

                    // Each successful version branch returns at once, so the checks run in the
                    // order 14.0, then 15.0, then 16.0, and the first match wins.
                    return;
                }

                officeKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Microsoft\Office\14.0\Outlook\InstallRoot", false);

                if (officeKey != null)
                {
                    officeKey.Close();
                    GlobalsAkin.OutlookInstalled = true;
                    GlobalsAkin.OfficeVersionInstalled = "14.0";

                    officeKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Microsoft\Office\14.0\Outlook", false);

                    if (officeKey != null)
                    {
                        object outlookKeyValue = officeKey.GetValue("Bitness");
                        officeKey.Close();
                        if (outlookKeyValue != null)
                        {
                            if (outlookKeyValue.ToString() == "x86")
                            {
                                //Outlook is 32 bit program
                                GlobalsAkin.OutlookIs32Bit = true;
                            }
                        }
                    }

                    return;
                }

                // no  entry for version 14.0, try for version 15.0
                officeKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Office\15.0\Common\FilesPaths", false);

                if (officeKey != null)
                {
                    officeKey.Close();

                    if (System.IO.File.Exists(pathRoot + @"Program Files\Microsoft Office 15\root\office15\OUTLOOK.EXE") ||
                        System.IO.File.Exists(pathRoot + @"Program Files\Microsoft Office\Office15\OUTLOOK.EXE") ||
                        System.IO.File.Exists(pathRoot + @"Program Files\Office 15\OUTLOOK.EXE") ||
                        System.IO.File.Exists(pathRoot + @"Program Files (x86)\Microsoft Office 15\root\office15\OUTLOOK.EXE") ||
                        System.IO.File.Exists(pathRoot + @"Program Files (x86)\Microsoft Office\Office15\OUTLOOK.EXE") ||
                        System.IO.File.Exists(pathRoot + @"Program Files (x86)\Office 15\OUTLOOK.EXE"))
                    {
                        GlobalsAkin.OutlookInstalled = true;
                        GlobalsAkin.OfficeVersionInstalled = "15.0";

                        officeKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Office\15.0\Outlook", false);

                        if (officeKey != null)
                        {
                            object outlookKeyValue = officeKey.GetValue("Bitness");
                            officeKey.Close();
                            if (outlookKeyValue != null)
                            {
                                if (outlookKeyValue.ToString() == "x86")
                                {
                                    //Outlook is 32 bit program
                                    GlobalsAkin.OutlookIs32Bit = true;
                                }
                            }
                        }

                        return;
                    }
                }

                officeKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Microsoft\Office\15.0\Common\FilesPaths", false);

                if (officeKey != null)
                {
                    officeKey.Close();
                    if (System.IO.File.Exists(pathRoot + @"Program Files\Microsoft Office 15\root\office15\OUTLOOK.EXE") ||
                        System.IO.File.Exists(pathRoot + @"Program Files\Microsoft Office\Office15\OUTLOOK.EXE") ||
                        System.IO.File.Exists(pathRoot + @"Program Files\Office 15\OUTLOOK.EXE") ||
                        System.IO.File.Exists(pathRoot + @"Program Files (x86)\Microsoft Office 15\root\office15\OUTLOOK.EXE") ||
                        System.IO.File.Exists(pathRoot + @"Program Files (x86)\Microsoft Office\Office15\OUTLOOK.EXE") ||
                        System.IO.File.Exists(pathRoot + @"Program Files (x86)\Office 15\OUTLOOK.EXE"))
                    {
                        GlobalsAkin.OutlookInstalled = true;
                        GlobalsAkin.OfficeVersionInstalled = "15.0";
                        officeKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Microsoft\Office\15.0\Outlook", false);

                        if (officeKey != null)
                        {
                            object outlookKeyValue = officeKey.GetValue("Bitness");
                            officeKey.Close();
                            if (outlookKeyValue != null)
                            {
                                if (outlookKeyValue.ToString() == "x86")
                                {
                                    //Outlook is 32 bit program
                                    GlobalsAkin.OutlookIs32Bit = true;
                                }
                            }
                        }

                        return;
                    }
                }

                // Version 15.0 not found, try for version 16.0 (Office 2016)
                officeKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Office\16.0\Common\FilesPaths", false);

                // The 16.0 checks try more candidate folders than the 15.0 checks, including
                // "root\office16" layouts.
                if (officeKey != null)
                {
                    officeKey.Close();
                    if (System.IO.File.Exists(pathRoot + @"Program Files\Microsoft Office 16\root\office16\OUTLOOK.EXE") ||
                        System.IO.File.Exists(pathRoot + @"Program Files\Microsoft Office\root\office16\OUTLOOK.EXE") ||
                        System.IO.File.Exists(pathRoot + @"Program Files\Microsoft Office\Office16\OUTLOOK.EXE") ||
                        System.IO.File.Exists(pathRoot + @"Program Files\Office 16\OUTLOOK.EXE") ||
                        System.IO.File.Exists(pathRoot + @"Program Files (x86)\Microsoft Office 16\root\office16\OUTLOOK.EXE") ||
                        System.IO.File.Exists(pathRoot + @"Program Files (x86)\Microsoft Office\root\office16\OUTLOOK.EXE") ||
                        System.IO.File.Exists(pathRoot + @"Program Files (x86)\Microsoft Office\Office16\OUTLOOK.EXE") ||
                        System.IO.File.Exists(pathRoot + @"Program Files (x86)\Office 16\OUTLOOK.EXE"))
                    {
                        GlobalsAkin.OutlookInstalled = true;
                        GlobalsAkin.OfficeVersionInstalled = "16.0";
                        officeKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Office\16.0\Outlook", false);

                        if (officeKey != null)
                        {
                            object outlookKeyValue = officeKey.GetValue("Bitness");
                            officeKey.Close();
                            if (outlookKeyValue != null)
                            {
                                if (outlookKeyValue.ToString() == "x86")
                                {
                                    //Outlook is 32 bit program
                                    GlobalsAkin.OutlookIs32Bit = true;
                                }
                            }
                        }

                        return;
                    }
                }

                // Try for version 16.0 (Office 2016) under the 32-bit registry view
                officeKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Microsoft\Office\16.0\Common\FilesPaths", false);

                if (officeKey != null)
                {
                    officeKey.Close();
                    if (System.IO.File.Exists(pathRoot + @"Program Files\Microsoft Office 16\root\office16\OUTLOOK.EXE") ||
                        System.IO.File.Exists(pathRoot + @"Program Files\Microsoft Office\root\office16\OUTLOOK.EXE") ||
                        System.IO.File.Exists(pathRoot + @"Program Files\Microsoft Office\Office16\OUTLOOK.EXE") ||
                        System.IO.File.Exists(pathRoot + @"Program Files\Office 16\OUTLOOK.EXE") ||
                        System.IO.File.Exists(pathRoot + @"Program Files (x86)\Microsoft Office 16\root\office16\OUTLOOK.EXE") ||
                        System.IO.File.Exists(pathRoot + @"Program Files (x86)\Microsoft Office\root\office16\OUTLOOK.EXE") ||
                        System.IO.File.Exists(pathRoot + @"Program Files (x86)\Microsoft Office\Office16\OUTLOOK.EXE") ||
                        System.IO.File.Exists(pathRoot + @"Program Files (x86)\Office 16\OUTLOOK.EXE"))
                    {
                        GlobalsAkin.OutlookInstalled = true;
                        GlobalsAkin.OfficeVersionInstalled = "16.0";

                        officeKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Microsoft\Office\16.0\Outlook", false);

                        if (officeKey != null)
                        {
                            object outlookKeyValue = officeKey.GetValue("Bitness");
                            officeKey.Close();
                            if (outlookKeyValue != null)
                            {
                                if (outlookKeyValue.ToString() == "x86")
                                {
                                    //Outlook is 32 bit program
                                    GlobalsAkin.OutlookIs32Bit = true;
                                }
                            }
                        }

                        return;
                    }
                }

                // Reached only when no version branch returned, so this trace appears only when no
                // known version was found.
                if (GlobalsAkin.TracingEnabled) FileOperationsCommon.TraceOperation(DateTime.Now, "Checking Outlook Installation OutlookIsInstalled = " + GlobalsAkin.OutlookInstalled, true);
            }
            catch (System.Exception ex)
            {
                // Any exception, such as a SecurityException from opening a registry key, is
                // traced and swallowed, and flags set before it stay set.
                FileOperationsCommon.TraceException(ex, "CheckOutlookInstallation() Method", "See exception message.", true, Globals.ProductVersion);
            }
        }

        /// <summary>
        /// Returns a token from whichever source is current when this is called.
        /// </summary>
        public CancellationToken GetCancellationToken()
        {
            return scanCancelTokenSource.Token;
        }

        /// <summary>
        /// Stopping the timer first keeps ticks from overlapping while a scan start and its
        /// five-second pause run; the timer restarts at the end of the handler.
        /// </summary>
        private void processScanJobsTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Stop timer in case scanning takes longer than interval
            processScanJobsTimer.Stop();
            try
            {

            long ticksNow = DateTime.Now.Ticks;
            int numToLoopProcess = 1;

            if (GetLastUIActivityTicksCallback != null)
            {
                // One tick is 100 ns, so 200,000,000 ticks is 20 seconds. For example, activity 25
                // seconds ago gives 250,000,000 ticks and marks the user idle. Without the
                // callback the idle state never changes.
                long ticksDifferenceSinceLastActivity = ticksNow - GetLastUIActivityTicksCallback();
                if (ticksDifferenceSinceLastActivity > 200000000) //if > 20 seconds
                {
                    GlobalsAkin.IsIdle = true;
                    idleDetected = true;
                }
                else if (idleDetected)
                {
                    // The first tick with activity after an idle spell clears both idle flags and
                    // lets this tick try as many jobs as are queued. With 4 jobs queued, this tick
                    // makes up to 4 start attempts instead of 1.
                    GlobalsAkin.IsIdle = false;
                    idleDetected = false;
                    numToLoopProcess = queuedScanJobs.Count;
                }
            }

            // Counted on every tick, whether or not anything else in the handler runs.
            newEmailGetIncrement++;
            if (newEmailGetIncrement >= 5)
            {
                newEmailGetIncrement = 0;
                ScanSettings scanSettings = new ScanSettings();
                scanSettings.ReadInNewEmails = true;
                // With the new mails the job reads the text of the mails received or sent since, which the
                // add-in appends to its content file.
                scanSettings.ScanEmailContent = doContentScan && scanEmailContent;
                AddScanJob(scanSettings, 0, 0, false);
            }

            // Nothing is dequeued while scans are suppressed, the system is sleeping, a scan is
            // running, the database is saving, or the queue is empty.
            if ((!suppressScan) && (!GlobalsAkin.SystemSleeping) && (scanStatus.StatusType == ScanStatusTypes.None) && (!DataManager.Instance.SavingDatabase) && (queuedScanJobs.Count > 0))
            {
                for (int idx = 0; idx < numToLoopProcess && queuedScanJobs.Count > 0; idx++)
                {
                    QueuedScanJob queuedScanJob = null;
                    // Keeps dequeuing until it finds a usable job. Jobs marked for delete are
                    // dropped for good. A job that is not content-specific and names exactly one
                    // directory is also dropped if that directory equals the first directory of
                    // lastQueuedFileScanJob and that job started under 10 minutes ago. For
                    // example, a matching job that started 4 minutes ago gives a 4-minute span, so
                    // the new job is discarded rather than requeued.
                    while ((queuedScanJob == null) && (queuedScanJobs.Count > 0))
                    {
                        queuedScanJob = queuedScanJobs.Dequeue();
                        if (queuedScanJob.MarkedForDelete)
                        {
                            queuedScanJob = null;
                        }
                        if ((queuedScanJob != null) && (!queuedScanJob.IsContentChangeSpecific) && (queuedScanJob.ScanSettings.FileScanDirectories != null) && (queuedScanJob.ScanSettings.FileScanDirectories.Count == 1))
                        {
                            // Same directory/machine that was already queued
                            if ((lastQueuedFileScanJob != null) && (lastQueuedFileScanJob.ScanSettings.FileScanDirectories.Count > 0) && (lastQueuedFileScanJob.ScanSettings.FileScanDirectories.ToList()[0] == queuedScanJob.ScanSettings.FileScanDirectories.ToList()[0]))
                            {
                                TimeSpan ts = DateTime.Now.Subtract(lastQueuedFileScanJob.TimeScanned);
                                if (ts < TimeSpan.FromMinutes(10))
                                {
                                    queuedScanJob = null;
                                }
                            }
                        }
                    }
                    bool reQueueJob = false;

                    if (queuedScanJob != null)
                    {
                        // While the user is idle only new-mail jobs may start; every other job
                        // goes back to the end of the queue.
                        if (!GlobalsAkin.IsIdle || queuedScanJob.ScanSettings.ReadInNewEmails)
                        {
                            bool timeThresholdMetOrIrrelevant = true;
                            if (timeThresholdMetOrIrrelevant)
                            {
                                bool scanStartedSuccessfully = false;
                                // These conditions are checked again for every job in the loop,
                                // and this check also requires that no data is being deleted.
                                if ((!suppressScan) && (scanStatus.StatusType == ScanStatusTypes.None) && (!DataManager.Instance.SavingDatabase) && (!DataManager.Instance.DeletingData))
                                {
                                    if (GlobalsAkin.TracingEnabled) FileOperationsCommon.TraceOperation(DateTime.Now, "Starting queued scan job", false);
                                    scanStartedSuccessfully = StartNewScan(queuedScanJob.ScanSettings, false, false).Started;
                                    // Pauses the timer thread for five seconds after each start
                                    // attempt and flushes trace output. When a drain loop starts
                                    // several jobs, these pauses add up.
                                    System.Threading.Thread.Sleep(System.TimeSpan.FromSeconds(5));
                                    Trace.Flush();
                                }
                                // Only successful single-directory starts update
                                // lastQueuedFileScanJob, and that field drives the 10-minute
                                // repeat check above.
                                if ((scanStartedSuccessfully) && (queuedScanJob.ScanSettings.FileScanDirectories != null) && (queuedScanJob.ScanSettings.FileScanDirectories.Count == 1))
                                {
                                    // Same directory/machine
                                    queuedScanJob.TimeScanned = DateTime.Now;
                                    lastQueuedFileScanJob = queuedScanJob;
                                }
                                // A failed start puts the job back at the end of the queue, so it
                                // is tried again on a later tick.
                                if (!scanStartedSuccessfully)
                                {
                                    reQueueJob = true;
                                }
                            }
                        }
                        else
                        {
                            reQueueJob = true;
                        }
                    }
                    // reQueueJob is set only inside the non-null branch, so a null job is never
                    // requeued.
                    if (reQueueJob)
                    {
                        //deleted jobs won't be requeued. just ignored.
                        queuedScanJobs.Enqueue(queuedScanJob);
                    }
                }
            }

            }
            finally
            {
                // Restart the timer for the next loop
                processScanJobsTimer.Start();
            }
        }

        /// <summary>
        /// Queues a scan of one directory that creates a new topic for the directory root. Because
        /// it names one directory, the timer handler's 10-minute repeat check applies to it.
        /// </summary>
        public void AddBasicScanJobForFileDirectory(string fileDirectory)
        {
            ScanSettings scanSettings = new ScanSettings();
            scanSettings.FileScanDirectories = new List<string>();
            scanSettings.FileScanDirectories.Add(fileDirectory);
            scanSettings.ScanFileDirs = true;
            scanSettings.CreateNewTopicForRootOfScannedFileDirs = true;
            AddScanJob(scanSettings, 0, 0, false);
        }
    }
}
