/*
 * Runs once at process start on the UI thread. It fills the shared static settings and paths,
 * makes sure the data folder, preview cache and user word list exist, removes stale files, and
 * reads the extra text extensions file. It then turns switches into GlobalsAkin flags plus a start
 * search text and window location. If another copy is already running it exits early; otherwise it
 * builds the AkinApplication context, loads its data and runs the message loop. UI-thread
 * exceptions go to Application_ThreadException, which logs and shuts down, and anything else
 * thrown during startup lands in the outer catch of Main.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.CommonTypes.Settings;
using DorneRix.Ralvotro.ProcessManagement;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro
{
    static class Program
    {
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        static extern bool SetForegroundWindow(IntPtr hWnd);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        static extern bool IsIconic(IntPtr hWnd);

        const int SW_HIDE = 0;
        const int SW_SHOWNORMAL = 1;
        const int SW_SHOWMINIMIZED = 2;
        const int SW_SHOWMAXIMIZED = 3;
        const int SW_SHOWNOACTIVATE = 4;
        const int SW_RESTORE = 9;
        const int SW_SHOWDEFAULT = 10;

        /// <summary>
        /// Static state shared with the rest of the app; AppContext is set in Main just before
        /// InitializeData, and both error paths check it for null.
        /// </summary>
        public static InfoObjectRalvotro SelectedTopic = null;
        public static InfoObjectRalvotro SelectedItem = null;
        public static string ActiveDatabaseName = string.Empty; 
        public static SettingsOutlook OutlookSettings = null;
        public static SettingsAppUI AppUISettings = null;
        public static SettingsWebBrowsers webBrowserSettings = null;
        public static AkinApplication AppContext = null;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Never changed in Main, so the single-instance check below always runs and the
            // context is built with this value as false.
            bool noRalvotroProcessStart = false;
            string initialSearchText = null;
            // Window location from /NEWLOC; it stays (0,0) when the switch is absent or its value
            // has no comma.
            Point setNewLocation = new Point(0, 0);

            //Initialize the outlook settings to all true
            List<bool> outlookSettings = new List<bool>();
            outlookSettings.Add(true);
            outlookSettings.Add(true);
            outlookSettings.Add(true);
            // Each settings object gets three flags, all true, paired with the matching Save
            // method of this class.
            OutlookSettings = new SettingsOutlook(outlookSettings, SaveOutlookSettings);

            //Initialize the app ui settings to all true
            List<bool> appUISettings = new List<bool>();
            appUISettings.Add(true);
            appUISettings.Add(true);
            appUISettings.Add(true);
            AppUISettings = new SettingsAppUI(appUISettings, SaveAppUISettings);

            //Initialize the web browser settings to all true
            List<bool> webBrowserSettingsList = new List<bool>();
            webBrowserSettingsList.Add(true);
            webBrowserSettingsList.Add(true);
            webBrowserSettingsList.Add(true);
            webBrowserSettings = new SettingsWebBrowsers(webBrowserSettingsList, SaveWebBrowserSettings);


            // Initialize runs before the paths are set, and every later path derives from the
            // Documents folder: <Documents>\RalvotroData serves as both data and config folder, with
            // the preview cache folder beneath it.
            GlobalsAkin.Initialize();
            GlobalsAkin.ProductVersion = Application.ProductVersion;
            GlobalsAkin.AkinDataDirectoryPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + @"\RalvotroData";
            GlobalsAkin.AkinConfigDirectoryPath = GlobalsAkin.AkinDataDirectoryPath;
            GlobalsAkin.PreviewCacheDataFolderPath = GlobalsAkin.AkinDataDirectoryPath + @"\" + GlobalsAkin.PreviewCacheDataFolderName;

            //check to make sure we have necessary permissions
            try
            {
                // The marker file is written only when the data folder is new; a failure here
                // shows a message but startup carries on.
                if (!Directory.Exists(GlobalsAkin.AkinDataDirectoryPath))
                {
                    Directory.CreateDirectory(GlobalsAkin.AkinDataDirectoryPath);
                    File.Create(GlobalsAkin.AkinDataDirectoryPath + @"\X1Z1TX.akn").Close();
                }
            }
            catch
            {
                MessageBox.Show("RALVOTRO does not appear to have permission to create and write files to a directory it needs access to: " + GlobalsAkin.AkinDataDirectoryPath + ". Please grant access or start RALVOTRO as administrator.");
            }

            if (!string.IsNullOrEmpty(GlobalsAkin.AkinDataDirectoryPath))
            {
                string userWordsPath = GlobalsAkin.AkinDataDirectoryPath + @"\WordRelationsUser.akn";
                FileStream userRefStream = null;
                // A missing word list is built as a new User reference from the freshly created,
                // empty stream and then serialized back into it with the current time as its
                // stamp; FileShare.Read lets others read while it is written.
                if (!File.Exists(userWordsPath))
                {
                    userRefStream = new FileStream(userWordsPath, FileMode.Create, FileAccess.Write, FileShare.Read);
                    GlobalsAkin.LangRefUser = new SearchMatch.LanguageReferenceGeneric(userRefStream, @"User", @"User", new GeoLinguisticCulture(), false);
                    ((SearchMatch.LanguageReferenceGeneric)GlobalsAkin.LangRefUser).SerializeReferenceSet(userRefStream, DateTime.Now.ToString());
                    userRefStream.Flush();
                    userRefStream.Close();
                }
                else
                {
                    // An existing list is only read; the stream is closed once the reference has
                    // been built from it.
                    userRefStream = new FileStream(userWordsPath, FileMode.Open, FileAccess.Read, FileShare.Read);
                    GlobalsAkin.LangRefUser = new SearchMatch.LanguageReferenceGeneric(userRefStream, @"User", @"User", new GeoLinguisticCulture(), false);
                    userRefStream.Close();
                }
            }


            try
            {
                //also create a preview cache directory
                if (!Directory.Exists(GlobalsAkin.PreviewCacheDataFolderPath))
                {
                    Directory.CreateDirectory(GlobalsAkin.PreviewCacheDataFolderPath);
                }
            }
            catch
            {
                MessageBox.Show("RALVOTRO does not appear to have permission to create and write files to a directory it needs access to: " + GlobalsAkin.PreviewCacheDataFolderPath + ". Please grant access or start RALVOTRO as administrator.");
            }

            // Any leftover NewSettings.xml is removed at each start, and a failed delete is
            // ignored.
            if (File.Exists(GlobalsAkin.AkinDataDirectoryPath + @"\NewSettings.xml"))
            {
                try
                {
                    File.Delete(GlobalsAkin.AkinDataDirectoryPath + @"\NewSettings.xml");
                }
                catch
                {
                }
            }

            //delete the trace file if it was created more than 4 months ago
            string traceFile = Application.StartupPath + @"\tracedata.log";
            if (File.Exists(traceFile))
            {
                FileInfo traceFileInfo = new FileInfo(traceFile);
                // A creation time earlier than now minus four months compares below zero: a log
                // created five months ago is deleted, one created three months ago is kept.
                if (traceFileInfo.CreationTime.CompareTo(DateTime.Now.AddMonths(-4)) < 0)
                {
                    try { traceFileInfo.Delete(); }
                    catch { }
                }
            }


            //get our "other file types" custom file types to use for registering/unregistering common types for opening...
            string otherTextFilesFile = GlobalsAkin.AkinDataDirectoryPath + @"\AddTextFileExtensions.txt";
            // The data folder is checked again here, because the earlier creation attempt may have
            // failed.
            if (!Directory.Exists(GlobalsAkin.AkinDataDirectoryPath))
            {
                Directory.CreateDirectory(GlobalsAkin.AkinDataDirectoryPath);
            }
            // A missing extensions file is created empty, leaving OtherTextFileExtensions
            // unchanged.
            if (!File.Exists(otherTextFilesFile))
            {
                File.Create(otherTextFilesFile).Close();
            }
            else
            {
                FileStream ofStream = new FileStream(otherTextFilesFile, FileMode.Open, FileAccess.Read);
                try
                {
                    StreamReader otherFilesReader = new StreamReader(ofStream);
                    string fileExtensions = string.Empty;

                    // Each non-blank line is trimmed, upper-cased and prefixed with a comma, and a
                    // final comma closes the list: lines "txt" and " md" give ",TXT,MD,", so every
                    // entry sits between commas, while an empty file gives ",".
                    while (!otherFilesReader.EndOfStream)
                    {
                        string line = otherFilesReader.ReadLine().Trim();
                        if (!string.IsNullOrEmpty(line))
                        {
                            fileExtensions = fileExtensions + ',' + line.ToUpperInvariant();
                        }
                    }
                    fileExtensions += ',';

                    GlobalsAkin.OtherTextFileExtensions = fileExtensions;

                    otherFilesReader.Close();
                }
                catch (Exception eX)
                {
                    // Read errors are traced and startup continues; finally closes the stream
                    // either way.
                    FileOperationsCommon.TraceException(eX, System.Reflection.MethodBase.GetCurrentMethod().Name, null, true, GlobalsAkin.ProductVersion);
                }
                finally
                {
                    if (ofStream != null) ofStream.Close();
                }
            }

            //add handler here so we don't have an event for every thread we create...Main UI thread only
            Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);

            // On platforms the Code Pack supports, setting ApplicationId groups this process's
            // taskbar buttons under that ID, and it is set before any window exists.
            if (Microsoft.WindowsAPICodePack.Taskbar.TaskbarManager.IsPlatformSupported)
                Microsoft.WindowsAPICodePack.Taskbar.TaskbarManager.Instance.ApplicationId = "DorneRix.RalvotroHyperSearch";

            try
            {
                int iArg = 0;
                // Switches are matched case-insensitively and unknown arguments are ignored; iArg
                // tracks the index of arg so value switches can read the argument after them.
                if ((args != null) && (args.Length > 0))
                {
                    foreach (string arg in args)
                    {
                        if (arg.ToUpperInvariant() == "/DEBUG")
                        {
                            // /DEBUG also turns tracing on, the same as /ENABLETRACING.
                            GlobalsAkin.Debug = true;
                            GlobalsAkin.TracingEnabled = true;
                        }
                        else if (arg.ToUpperInvariant() == "/REBUILD")
                        {
                            // /REBUILD and /EMAILCACHEREBUILD both set RebuildRequired and delete
                            // the same cache file; they differ only in the order of those two
                            // steps.
                            GlobalsAkin.RebuildRequired = true;

                            //Also delete the Out cache file
                            if (File.Exists(GlobalsAkin.AkinDataDirectoryPath + @"\OLCONTDMP.akn"))
                            {
                                File.Delete(GlobalsAkin.AkinDataDirectoryPath + @"\OLCONTDMP.akn");
                            }
                        }
                        else if (arg.ToUpperInvariant() == "/AUTOSTART")
                        {
                            GlobalsAkin.AppWasAutoStarted = true;
                        }
                        else if (arg.ToUpperInvariant() == "/APPFIRSTTIMERUN")
                        {
                            GlobalsAkin.AppFirstTimeRun = true;
                        }
                        else if (arg.ToUpperInvariant() == "/ADDTOSTARTUP")
                        {
                            GlobalsAkin.AddToStartup = true;
                        }
                        else if (arg.ToUpperInvariant() == "/UPDATED")
                        {
                            GlobalsAkin.Updated = true;
                        }
                        else if (arg.ToUpperInvariant() == "/ENABLETRACING")
                        {
                            GlobalsAkin.TracingEnabled = true;
                        }
                        else if (arg.ToUpperInvariant() == "/EMAILCACHEREBUILD")
                        {
                            //Also delete the Out cache file
                            if (File.Exists(GlobalsAkin.AkinDataDirectoryPath + @"\OLCONTDMP.akn"))
                            {
                                File.Delete(GlobalsAkin.AkinDataDirectoryPath + @"\OLCONTDMP.akn");
                            }

                            GlobalsAkin.RebuildRequired = true;
                        }
                        else if (arg.ToUpperInvariant() == "/INITIALSEARCH")
                        {
                            // The next argument becomes the search text unless it is missing or
                            // contains a slash: "/INITIALSEARCH budget" sets it to "budget". That
                            // value is then visited as its own arg and matches no switch.
                            if ((iArg + 1 < args.Length) && (!args[iArg + 1].Contains(@"/")))
                            {
                                initialSearchText = args[iArg + 1];
                            }
                        }
                        else if (arg.ToUpperInvariant() == "/NEWLOC")
                        {
                            if ((iArg + 1 < args.Length) && (!args[iArg + 1].Contains(@"/")))
                            {
                                // "/NEWLOC 100, 250" splits into "100" and " 250", which trim to
                                // Point(100, 250). An empty or single-space part stays 0, and a
                                // value without a comma is ignored. A non-number makes
                                // Convert.ToInt32 throw into the outer catch, so the app does not
                                // start.
                                string[] pointArgs = args[iArg + 1].Split(',');
                                if (pointArgs.Length > 1)
                                {
                                    int xPos = 0;
                                    int yPos = 0;

                                    if (!string.IsNullOrEmpty(pointArgs[0]) && pointArgs[0] != " ")
                                    {
                                        xPos = Convert.ToInt32(pointArgs[0].Trim());
                                    }

                                    if (!string.IsNullOrEmpty(pointArgs[1]) && pointArgs[1] != " ")
                                    {
                                        yPos = Convert.ToInt32(pointArgs[1].Trim());
                                    }

                                    setNewLocation = new Point(xPos, yPos);
                                }

                            }
                        }

                        iArg++;
                    }
                }

                //limit to running as an instance if we are not starting a second process
                if (!noRalvotroProcessStart)
                {
                    //determine if process is already running and determine if single instance requirement is breached
                    Process current = Process.GetCurrentProcess();
                    // When the check reports a running copy, the process list decides: more than
                    // one process with this name means this one is the duplicate.
                    bool mutexExists = ProcessStarter.IsProcessRunning("Ralvotro");
                    if (mutexExists)
                    {
                        //Get all processes with same name
                        Process[] currProcs = NativeMethods.GetProcessesByName(current.ProcessName);
                        if (currProcs.Length > 1)
                        {
                            Process otherProc = null;
                            // otherProc is whichever of the first two entries is not this process.
                            if (current.Id == currProcs[0].Id)
                            {
                                otherProc = currProcs[1];
                            }
                            else
                            {
                                otherProc = currProcs[0];
                            }

                            //Pass a custom window message to have the other instance pop itself out in front of any others...
                            NativeMethods.PostMessage((IntPtr)NativeMethods.HWND_BROADCAST, NativeMethods.WM_SHOWME, IntPtr.Zero, IntPtr.Zero);

                            //Now close this instance
                            return;
                        }
                    }
                }

                // Both calls must come before the context creates any window, because
                // SetCompatibleTextRenderingDefault throws once a window exists.
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                AppContext = new AkinApplication(initialSearchText, setNewLocation, noRalvotroProcessStart);

                // InitializeData runs before the message loop and can request an early exit
                // through ShutdownAppEarly, in which case Run is never called.
                AppContext.InitializeData();

                if (AppContext.ShutdownAppEarly)
                {
                    return;
                }

                // The helper is built with the entry assembly's short name before the message loop
                // starts.
                WebEmulationSetter webHelper = new WebEmulationSetter(System.Reflection.Assembly.GetEntryAssembly().GetName().Name);

                Application.Run(AppContext);
            }
            catch (Exception eO)
            {
                // A rebuild request is recorded only when the context was built but data was not
                // yet loaded into memory; every failure is traced.
                if ((AppContext != null) && (DorneRix.Ralvotro.Engine.Data.DataManager.Instance.DataSuccessfullyLoadedIntoMemory == false))
                {
                    //reboot next time flag...
                    AppContext.WriteStartupErrorLogFileItem("RebuildAtNextStart=TRUE;");
                }
                FileOperationsCommon.TraceException(eO, "Trapped at application level", @"Unknown", true, GlobalsAkin.ProductVersion);
            }
        }

        static void SaveOutlookSettings()
        {
        }

        static void SaveAppUISettings()
        {
        }

        static void SaveWebBrowserSettings()
        {
        }

        /// <summary>
        /// Handles unhandled UI-thread exceptions in a fixed order: trace, tell the user, mark the
        /// main form as closing and close it, permit exit, then call Application.Exit so the app
        /// ends instead of continuing in an unknown state.
        /// </summary>
        private static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            FileOperationsCommon.TraceException(e.Exception, "Trapped at application level", @"Unknown", true, GlobalsAkin.ProductVersion);

            //Show a user message that the application has an unknown error and must shut down
            new CommonOperationsAndControls.UserMessage("Application Error", "An unknown error has occurred in the application. Please check " +
                "the tracedata.log file in the application directory for more details, and provide this " +
                "information to RALVOTRO support if necessary. The application will close now and must be restarted manually.", true, false);

            //Close the MainForm so the app doesn't freeze
            if (AppContext != null)
            {
                DorneRix.Ralvotro.Forms.frmMain frm = AppContext.MainForm as DorneRix.Ralvotro.Forms.frmMain;
                frm.AppIsClosing = true;
                frm.Close();
            }

            GlobalsAkin.ExitAllowed = true;

            Application.Exit(); //just exit
        }
    }
}
