/*
 * Checks a server for a newer product version, downloads and hash-checks the update files, and
 * later launches the downloaded updater. CheckForUpdates is the entry point. It claims the shared
 * updateProcessing flag under a lock, may stop early by comparing the version recorded in the
 * ComSettings file with the server's, and otherwise runs GetProductUpdateAsync on a worker through
 * delegate BeginInvoke. GetProductUpdateAsyncCallback collects the outcome with EndInvoke, reports
 * it through the host callbacks and releases the flag. DownLoadFile and DownloadWithRetry fetch
 * each file and check its SHA-256. InstallProductUpdate resets the recorded version and starts the
 * updater named in downloadedUpdaterFileName once its hash is checked again.
 */
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.WCFSharedContracts;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;

namespace DorneRix.Ralvotro.Engine.ProductManagement
{
    public static class ProductUpdate
    {
        /// <summary>
        /// The signature matches GetProductUpdateAsync, so BeginInvoke can run that method
        /// asynchronously. Its out values (closeBusy, version, sysInfo) only come back through
        /// EndInvoke in the callback.
        /// </summary>
        public delegate UpdateStatusResultTypes GetProductUpdateAsyncDelegate(bool showBusy, out bool closeBusy, out string updateVersion, out SystemInfo sysInfo);

        /// <summary>
        /// Static hooks assigned by the host. Every use below is checked for null, so any hook can
        /// be left unset, and the matching UI step is then skipped.
        /// </summary>
        public static SendUIMessageToUserFromEngineDelegate SendUIMessageToUserFromEngineCallback;
        public static StartAppBusyWithOperationBlockingDelegate StartAppBusyWithOperationBlockingCallback;
        public static StopAppBusyWithOperationBlockingDelegate StopAppBusyWithOperationBlockingCallback;
        public static NotifyHostProductUpdateStatusDelegate NotifyHostProductUpdateStatusCallback;
        public static ShowProductUpdateCheckMessageToUserDelegate ShowProductUpdateCheckMessageToUserCallback;

        /// <summary>
        /// True while a check or download is in progress. It is set only inside the lock in
        /// CheckForUpdates and cleared by the early return, by the catch in CheckForUpdates, or by
        /// the callback's finally block.
        /// </summary>
        public static volatile bool updateProcessing;

        /// <summary>
        /// Guards only the test-and-set of updateProcessing, so two simultaneous callers cannot
        /// both start a check.
        /// </summary>
        private static readonly object updateProcessingLock = new object();

        /// <summary>
        /// Starts with a default file name and is replaced by the server's UpdateFileName during
        /// GetProductUpdateAsync on the worker thread. InstallProductUpdate reads it later to find
        /// the file to launch.
        /// </summary>
        private static volatile string downloadedUpdaterFileName = @"AkinUpdater.exe";

        /// <summary>
        /// showBusy decides whether busy indicators and user messages appear. A request with
        /// userRequest true skips the recorded-version shortcut and always goes to the full server
        /// check.
        /// </summary>
        public static void CheckForUpdates(bool showBusy, bool userRequest)
        {
            SystemInfo sysInfo = null;

            lock (updateProcessingLock)
            {
            // Another run is in progress: this call returns without touching the flag, which the
            // other run still owns.
            if (updateProcessing)
            {
                if ((showBusy) && (SendUIMessageToUserFromEngineCallback != null))
                {
                    SendUIMessageToUserFromEngineCallback("AKIN update status", "AKIN is already either downloading update files or running the update process. Please wait, and when it is ready the update will run.");
                }

                return;
            }

            // Once this is set, every exit path must clear it. Without that, later calls would
            // report "already updating" forever.
            updateProcessing = true;
            }

            try
            {
                if ((showBusy) && (StartAppBusyWithOperationBlockingCallback != null))
                {
                    StartAppBusyWithOperationBlockingCallback("Check for Updates", "Looking for any updates...");
                }

                // Only automatic checks read the settings file. Its second line holds the version
                // recorded as the update target.
                if (!userRequest)
                {
                    string driveToInstallOSAndAapplications = Environment.GetEnvironmentVariable("SystemDrive");
                    string akinPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\AkinData";
                    string akinComFilePath = akinPath + @"\ComSettings." + "AKN".ToLowerInvariant();

                    if (!(Directory.Exists(akinPath)))
                    {
                        Directory.CreateDirectory(akinPath);
                    }

                    string timeField = string.Empty;
                    string updateVersion = string.Empty;
                    string appVersion = string.Empty;
                    
                    // The file layout matches what InstallProductUpdate writes: the first line is
                    // LastPostTime=..., the second is UpdateVersion=...
                    if (File.Exists(akinComFilePath))
                    {
                        // If the file has only one line, ReadLine returns null, the Contains call
                        // throws, and the outer catch logs the error and clears the flag.
                        using (StreamReader sr = new StreamReader(akinComFilePath))
                        {
                            //1st line is Time for SystemTime key-value pair
                            sr.ReadLine();

                            //check whether 2nd line is for app version
                            updateVersion = sr.ReadLine(); //new format

                            //if not, this is the old format - something like this: ...2014/02/26 15:06:33
                            if (updateVersion.Contains('=') == false)
                            {
                                //try to check whether it is a version key-value pair
                                try
                                {
                                    Version testVersion = new Version(updateVersion); //old format - just version 
                                    appVersion = updateVersion;
                                }
                                catch
                                {
                                    appVersion = string.Empty;
                                }
                            }
                            else
                            {
                                string[] updateVersionStr = updateVersion.Split('=');

                                if (updateVersionStr.Length > 1)
                                {
                                    // The literal NULL is what InstallProductUpdate writes,
                                    // meaning no version is recorded. "UpdateVersion=" gives an
                                    // empty element 1 and likewise leaves appVersion empty.
                                    if (string.Compare(updateVersionStr[1], "NULL") == 0)
                                    {
                                        appVersion = string.Empty;
                                    }
                                    else
                                    {
                                        appVersion = updateVersionStr[1];
                                    }
                                }
                                else
                                {
                                    appVersion = string.Empty;
                                }
                            }
                        }

                    }

                    // With no recorded version, the server is not consulted here and control goes
                    // straight to the full asynchronous check.
                    if (!string.IsNullOrEmpty(appVersion))
                    {
                        sysInfo = ProductActivation.GetSystemInfo();
                        string updateServerVersion = string.Empty;

                        if ((sysInfo != null) && (!string.IsNullOrEmpty(sysInfo.ApplicationVersion)))
                        {
                            ProductActivation.SetPingInformation();
                            updateServerVersion = sysInfo.ApplicationVersion;

                            //if AKIN is already up to date, exit from here
                            if (string.Compare(appVersion, updateServerVersion, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                // No callback will run on this path, so the flag has to be
                                // released here.
                                updateProcessing = false;

                                if ((showBusy) && (StopAppBusyWithOperationBlockingCallback != null))
                                {
                                    StopAppBusyWithOperationBlockingCallback();
                                }

                                return;
                            }
                        }   
                    }
                }

                // BeginInvoke returns at once and runs the check on a worker. The delegate itself
                // is passed as the state object so the callback can call EndInvoke on the same
                // instance.
                GetProductUpdateAsyncDelegate task = new GetProductUpdateAsyncDelegate(GetProductUpdateAsync);
                AsyncCallback callback = new AsyncCallback(GetProductUpdateAsyncCallback);
                bool closeBusy;
                string asyncUpdateVersion;
                task.BeginInvoke(showBusy, out closeBusy, out asyncUpdateVersion, out sysInfo, callback, task);
            }
            catch (Exception ex)
            {
                // This covers only the synchronous part. Once BeginInvoke has returned, failures
                // are reported through the callback instead.
                updateProcessing = false;

                if ((showBusy) && (StopAppBusyWithOperationBlockingCallback != null))
                {
                    StopAppBusyWithOperationBlockingCallback();
                }

                FileOperationsCommon.TraceException(ex, "Check product update", "Failed to check AKIN update files.", true, GlobalsAkin.ProductVersion);
            }

        }

        //deletgate's counter part
        public static UpdateStatusResultTypes GetProductUpdateAsync(bool showBusy, out bool closeBusy, out string updateVersion, out SystemInfo sysInfo)
        {
            // Stays NoUpdateAvailable when the server version is not newer, or when no local
            // product version is set.
            UpdateStatusResultTypes status = UpdateStatusResultTypes.NoUpdateAvailable;
            sysInfo = null;
            // closeBusy repeats showBusy back to the callback, which uses it to stop the busy
            // indicator and to decide whether an error dialog is shown.
            closeBusy = showBusy;
            string updaterVersion = string.Empty;
            string downloadLocation = string.Empty;
            string updateFileHash = string.Empty;
            string updateInitFileHash = string.Empty;
            string updateMSIFileHash = string.Empty;
            string updateFileName = "AkinUpdater.exe";
            string updateMSIName = "Akin.msi";
            // The MSI and updater names are replaced from sysInfo below. The init file name is
            // never replaced.
            string updateInitFileName = "InstallSettings.inf";
            bool download = false;
            string localProductVersion = GlobalsAkin.ProductVersion;
            bool mandatory = false;
            string mandatoryVersion = string.Empty;

            updateVersion = string.Empty;

            try
            {

                sysInfo = ProductActivation.GetSystemInfo();

                // A missing sysInfo or an empty ApplicationVersion counts as a failed connection,
                // and nothing is downloaded.
                if ((sysInfo != null) && (!string.IsNullOrEmpty(sysInfo.ApplicationVersion)))
                {
                    ProductActivation.SetPingInformation();

                    updateVersion = sysInfo.ApplicationVersion;
                    mandatoryVersion = sysInfo.MandatoryUpdate;
                    updaterVersion = sysInfo.UpdaterVersion;
                    downloadLocation = sysInfo.DownloadLocation;
                    updateFileName = sysInfo.UpdateFileName;
                    updateFileHash = sysInfo.UpdateFileHash;
                    updateMSIName = sysInfo.UpdateMsiFileName;
                    updateMSIFileHash = sysInfo.UpdateMsiFileHash;
                    updateInitFileHash = sysInfo.UpdateInitFileHash;

                    //compare versions
                    if (!string.IsNullOrEmpty(localProductVersion))
                    {
                        // new Version throws on a malformed string. The catch below then turns
                        // that into WebConnectionError.
                        Version clientVersion = new Version(localProductVersion);
                        Version serverVersion = new Version(updateVersion);

                        if (serverVersion > clientVersion)
                        {
                            download = true;
                        }

                        if (!string.IsNullOrEmpty(mandatoryVersion))
                        {
                            Version manVersion = new Version(mandatoryVersion);

                            if (download && manVersion >= clientVersion)
                            {
                                mandatory = true;
                            }
                        }
                    }

                } 
                else
                {
                    status = UpdateStatusResultTypes.WebConnectionError;
                    return status;
                }

                // mandatory can only be true when download is true, so in effect this test checks
                // download.
                if ((mandatory == true) || (download == true))
                {
                    WebClient client = new WebClient();
                    bool doDownLoadFile = true;
                    // get sysdrive
                    string driveToInstallOSAndAapplications = Environment.GetEnvironmentVariable("SystemDrive");
                    // The trailing backslash lets file names be appended directly, as in
                    // downLoadPath + updateFileName.
                    string downLoadPath = GlobalsAkin.SystemUsersPath + @"\" + Environment.UserName + @"\Downloads\AkinDownLoads\";

                    if (!(Directory.Exists(downLoadPath)))
                    {
                        //create downloads directory
                        Directory.CreateDirectory(downLoadPath);
                    }
                    else
                    {
                        if (File.Exists(downLoadPath + updateFileName))
                        {
                            //get updils version
                            FileVersionInfo updilsFileInfo = FileVersionInfo.GetVersionInfo(downLoadPath + updateFileName);
                            Version udatilsversion = new Version(updilsFileInfo.FileMajorPart, updilsFileInfo.FileMinorPart, updilsFileInfo.FileBuildPart, updilsFileInfo.FilePrivatePart);

                            Version serverUpdilsVersion = new Version(updaterVersion);

                            if (udatilsversion >= serverUpdilsVersion)
                            {
                                doDownLoadFile = false;
                            }
                        }
                    }

                    string address = string.Empty;
                    UpdateStatusResultTypes downStatuts = UpdateStatusResultTypes.NoUpdateAvailable;

                    if (doDownLoadFile == true)
                    {
                        // The server location is prefixed to the file name by plain concatenation,
                        // so downloadLocation has to carry its own trailing '/'.
                        downStatuts = DownLoadFile(downloadLocation + updateFileName, downLoadPath + updateFileName, updateFileHash);

                        // DownLoadFile returns either UpdateAvailable or FileCorrupted. Download
                        // failures arrive as exceptions and reach the catch below.
                        if (downStatuts == UpdateStatusResultTypes.FileCorrupted)
                        {
                            return UpdateStatusResultTypes.FileCorrupted;
                        }
                    }
                    // The name is recorded even when the download was skipped, so
                    // InstallProductUpdate looks for the file under the server's current name.
                    downloadedUpdaterFileName = updateFileName;

                    // The MSI and the init file go into a SetupFiles subfolder beside the updater.
                    if (!(Directory.Exists(downLoadPath + @"SetupFiles\")))
                    {
                        //create downloads directory
                        Directory.CreateDirectory(downLoadPath + @"SetupFiles\");
                    }

                    //then download MSI
                    downStatuts = DownLoadFile(downloadLocation + updateMSIName, downLoadPath + @"SetupFiles\" + updateMSIName, updateMSIFileHash);

                    if (downStatuts == UpdateStatusResultTypes.FileCorrupted)
                    {
                        return UpdateStatusResultTypes.FileCorrupted;
                    }

                    //then download init file
                    downStatuts = DownLoadFile(downloadLocation + updateInitFileName, downLoadPath + @"SetupFiles\" + updateInitFileName, updateInitFileHash);

                    if (downStatuts == UpdateStatusResultTypes.FileCorrupted)
                    {
                        return UpdateStatusResultTypes.FileCorrupted;
                    }


                    // The status is set only after all three files have passed their hash checks.
                    if (mandatory == true)
                    {
                        status = UpdateStatusResultTypes.MandatoryUpdateAvailable;
                    }
                    else
                    {
                        status = UpdateStatusResultTypes.UpdateAvailable;
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure in this method, including parse errors, IO errors and exhausted
                // retries, is reported as WebConnectionError.
                FileOperationsCommon.TraceException(ex, "Get product update", "Failed to download update files from our server", true, GlobalsAkin.ProductVersion);
                return UpdateStatusResultTypes.WebConnectionError;
            }

            return status;
        }

        //Async callback func, get hold of the task, get the error and notify App
        public static void GetProductUpdateAsyncCallback(IAsyncResult ar)
        {
            // Declared outside the try so the catch can read closeBusy. If EndInvoke fails before
            // closeBusy is set, it stays false and no error dialog appears.
            bool closeBusy = false;
            SystemInfo sysInfo = null;
            string releaseNotes = string.Empty;

            try
            {
                GetProductUpdateAsyncDelegate task =
                    (GetProductUpdateAsyncDelegate)ar.AsyncState;

                string updateVersion = string.Empty;
                // Returns GetProductUpdateAsync's result and fills the out values that BeginInvoke
                // could not deliver.
                UpdateStatusResultTypes result = task.EndInvoke(out closeBusy, out updateVersion, out sysInfo, ar);
                if (sysInfo != null) releaseNotes = sysInfo.ReleaseNotes;

                // The busy indicator is stopped before the host is notified, so any dialog the
                // host shows is not hidden behind it.
                if (closeBusy == true) //if busy started by the caller of the method
                {
                    if (StopAppBusyWithOperationBlockingCallback != null)
                    {
                        StopAppBusyWithOperationBlockingCallback();
                    }
                }

                // NoUpdateAvailable also goes to the host, so an interactive check can tell the
                // user that no update exists.
                if ((result == UpdateStatusResultTypes.NoUpdateAvailable) || (result == UpdateStatusResultTypes.UpdateAvailable) || (result == UpdateStatusResultTypes.MandatoryUpdateAvailable))
                {
                    //ui host the delegate caller
                    if (NotifyHostProductUpdateStatusCallback != null)
                    {
                        NotifyHostProductUpdateStatusCallback(closeBusy, result, updateVersion, releaseNotes);
                    }
                }
                else
                {
                    if (result == UpdateStatusResultTypes.FileCorrupted)
                    {
                        FileOperationsCommon.TraceException(new Exception("Get product update Error"), "Get product update", "Download file corrupt", true, GlobalsAkin.ProductVersion);
                    }
                    else if (result == UpdateStatusResultTypes.WebConnectionError)
                    {
                        FileOperationsCommon.TraceException(new Exception("Get product update Error"), "Get product update", "Web Connection error", true, GlobalsAkin.ProductVersion);
                    }
                    else
                    {
                        FileOperationsCommon.TraceException(new Exception("Get product update Error"), "Get product update", "Generic error", true, GlobalsAkin.ProductVersion);
                    }

                    // Error dialogs appear only for checks started with showBusy. Background
                    // checks only write to the log.
                    if ((closeBusy == true) && (ShowProductUpdateCheckMessageToUserCallback != null))
                    {
                        ShowProductUpdateCheckMessageToUserCallback("AKIN update error", "For some reason, we cannot communicate with the server. Please ensure you are running AKIN as Admin. The server may be busy. Please wait and try again, or check your network connections and firewall settings. Lastly, check error logs and our online help docs. Please try again later.");
                    }
                }
            }
            catch (Exception ex)
            {
                FileOperationsCommon.TraceException(ex, "Product update", "Product update failed.", true, GlobalsAkin.ProductVersion);

                if ((closeBusy == true) && (ShowProductUpdateCheckMessageToUserCallback != null))
                {
                    ShowProductUpdateCheckMessageToUserCallback("AKIN update error", "For some reason, we cannot communicate with the server. You may not be connected to the network or the server is busy. Please try again later.");
                }
            }
            finally
            {
                // Releases the flag on every outcome, allowing the next CheckForUpdates to run.
                updateProcessing = false;
            }
        }

        /// <summary>
        /// Produces two uppercase hex digits per byte, so {0x0A, 0xFF} becomes "0AFF" and a 32-byte
        /// SHA-256 becomes 64 characters. Callers compare ignoring case, so a lowercase expected
        /// hash still matches.
        /// </summary>
        private static string byteArrayToString(byte[] array)
        {
            string hashCode = string.Empty;

            for (int i = 0; i < array.Length; i++)
            {
                hashCode = hashCode + string.Format("{0:X2}", array[i]);
            }

            return hashCode;
        }

        /// <summary>
        /// Reuses an existing file whose hash matches. Otherwise it deletes the file, downloads it
        /// again and checks the new copy. An empty expected hash never matches, so both copies are
        /// deleted and FileCorrupted is returned. UpdateAvailable here only signals success.
        /// </summary>
        internal static UpdateStatusResultTypes DownLoadFile(string address, string fileName, string hashCode)
        {

            if (File.Exists(fileName))
            {
                string computedhashCode = string.Empty;

                using (FileStream fileStream = File.Open(fileName, FileMode.Open))
                {
                    SHA256 sha256 = SHA256.Create();
                    fileStream.Position = 0;
                    byte[] hash = sha256.ComputeHash(fileStream);
                    computedhashCode = byteArrayToString(hash);
                }

                if ((!string.IsNullOrEmpty(hashCode)) && (string.Compare(computedhashCode, hashCode, StringComparison.OrdinalIgnoreCase) == 0))
                {
                    return UpdateStatusResultTypes.UpdateAvailable;
                }
                else
                {
                    File.Delete(fileName);
                }
            }

            Uri uri = new Uri(address);
            // DownloadWithRetry throws if every attempt fails, so the hash check below runs only
            // after a completed download.
            DownloadWithRetry(uri, fileName, 0);
            {
                string computedhashCode = string.Empty;

                using (FileStream fileStream = File.Open(fileName, FileMode.Open))
                {
                    SHA256 sha256 = SHA256.Create();
                    fileStream.Position = 0;
                    byte[] hash = sha256.ComputeHash(fileStream);
                    computedhashCode = byteArrayToString(hash);
                }

                // A mismatched download is deleted before returning, so no unverified file is left
                // under the expected name.
                if ((string.IsNullOrEmpty(hashCode)) || (string.Compare(computedhashCode, hashCode, StringComparison.OrdinalIgnoreCase) != 0))
                {
                    File.Delete(fileName);
                    return UpdateStatusResultTypes.FileCorrupted;
                }
            }

            return UpdateStatusResultTypes.UpdateAvailable;
        }

        /// <summary>
        /// Called with attempts 0. Each WebException below the limit adds one, waits and calls
        /// again, so attempts 0, 1, 2 and 3 make up to four tries in all. Exceptions other than
        /// WebException propagate at once.
        /// </summary>
        public static void DownloadWithRetry(Uri uri, string fileName, int attempts)
        {
            const int MaxAttempts = 3;
            try
            {
                using (AkinWebClient webClient = new AkinWebClient())
                {
                    webClient.DownloadFile(uri, fileName);
                }
            }
            catch (WebException exception)
            {
                // Trace: the first failure makes attempts 1, then 2, then 3. A failure with
                // attempts 3 reaches the branch below and rethrows.
                if (attempts < MaxAttempts)
                {
                    attempts++;

                    if (SendUIMessageToUserFromEngineCallback != null)
                    {
                        SendUIMessageToUserFromEngineCallback("Update downloading timed out", "The downloading of avaiable AKIN updates timed out. We will retry up to 3 times.");
                    }

                    // A fixed three-second pause on the worker thread before the next try.
                    Thread.Sleep(TimeSpan.FromSeconds(3));
                    DownloadWithRetry(uri, fileName, attempts);
                }
                else if (attempts == MaxAttempts)
                {
                    // Thrown from inside the catch block, so it leaves every recursive frame and
                    // reaches DownLoadFile's caller.
                    throw exception;
                }
            }
        }

        /// <summary>
        /// Returns 0 when the updater was started and also when no updater file exists. Returns -1
        /// when the hash check fails or any exception occurs.
        /// </summary>
        public static int InstallProductUpdate()
        {
            int retCode = 0;

            try
            {
                // get sysdrive
                string driveToInstallOSAndAapplications = Environment.GetEnvironmentVariable("SystemDrive");
                string downLoadPath = GlobalsAkin.SystemUsersPath + @"\" + Environment.UserName + @"\Downloads\AkinDownLoads\";
                string akinPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\AkinData";
                string akinComFilePath = akinPath + @"\ComSettings." + "AKN".ToLowerInvariant();
                string timeField = string.Empty;

                if (!(Directory.Exists(akinPath)))
                {
                    Directory.CreateDirectory(akinPath);
                }

                // Keeps the time from the first line and resets the version. "LastPostTime=<time>"
                // keeps just <time>, and a line without '=' is kept whole. An empty file makes
                // ReadLine return null, and the Contains call then throws into the catch.
                if (File.Exists(akinComFilePath))
                {
                    timeField = string.Empty;

                    using (StreamReader sr = new StreamReader(akinComFilePath))
                    {
                        timeField = sr.ReadLine();
                    }

                    //first check whether UpdateVersion key-value pair is present or not. IF not, the file has time only
                    //if there is key-value pair, then get the time
                    //at this moment, we could get both time and update version
                    //the one that follows should contain only version info
                    if (timeField.Contains('=') == false)
                    {
                        //store whatever fetch from the file temporarily
                        timeField = timeField;
                    }
                    else
                    {
                        //If this has value, or empty - 
                        //if something look like this - LastPostTime=2014/02/26 17:06:33, extract time after  " = "
                        //If something look like this - UpdateVersion=1.0.0.0, skip and move on
                        string[] timeSettings = timeField.Split('=');

                        if (timeSettings.Length > 1)
                        {
                            //Set this value for Building the sysInfo file
                            timeField = timeSettings[1];
                        }
                        else
                        {
                            timeField = @"NULL";
                        }
                    }

                    // Rewriting UpdateVersion as NULL makes the next automatic CheckForUpdates
                    // find an empty appVersion and go to the full server check.
                    using (StreamWriter sw = new StreamWriter(akinComFilePath, false))
                    {
                        sw.WriteLine(@"LastPostTime=" + timeField);
                        sw.WriteLine(@"UpdateVersion=" + @"NULL");
                        sw.Flush();
                    }
                }
                else
                {
                    // Without a settings file, one is created with both values NULL, giving the
                    // same effect on the next check.
                    using (StreamWriter sw = File.CreateText(akinComFilePath))
                    {
                        sw.WriteLine(@"LastPostTime=" + @"NULL");
                        sw.WriteLine(@"UpdateVersion=" + @"NULL");
                        sw.Flush();
                    }
                }

                // Uses the name recorded by the most recent GetProductUpdateAsync in this process,
                // or the default name if none ran.
                string updaterFileName = downloadedUpdaterFileName;
                if (File.Exists(downLoadPath + updaterFileName))
                {
                    // Fresh server data is fetched so the updater's hash is checked against the
                    // current UpdateFileHash. A null sysInfo, an empty hash or a mismatch returns
                    // -1 without launching anything.
                    SystemInfo sysInfo = ProductActivation.GetSystemInfo();
                    string computedhashCode = string.Empty;

                    // Opened read-only with FileShare.Read. The updater is started while this
                    // stream is still open.
                    using (FileStream fileStream = File.Open(downLoadPath + updaterFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        SHA256 sha256 = SHA256.Create();
                        fileStream.Position = 0;
                        byte[] hash = sha256.ComputeHash(fileStream);
                        computedhashCode = byteArrayToString(hash);

                        if ((sysInfo == null) || (string.IsNullOrEmpty(sysInfo.UpdateFileHash)) || (string.Compare(computedhashCode, sysInfo.UpdateFileHash, StringComparison.OrdinalIgnoreCase) != 0))
                        {
                            FileOperationsCommon.TraceException(new Exception("Install Product update Error"), "Install Product update", "Updater file does not match the expected hash.", true, GlobalsAkin.ProductVersion);
                            return -1;
                        }

                        Process updateProcess = new Process();
                        updateProcess.StartInfo.FileName = downLoadPath + updaterFileName;
                        updateProcess.StartInfo.WorkingDirectory = downLoadPath;
                        updateProcess.StartInfo.Arguments = string.Empty;
                        updateProcess.StartInfo.UseShellExecute = true;
                        // runas with UseShellExecute asks Windows for elevation. If the user
                        // declines, Start throws and the catch returns -1.
                        updateProcess.StartInfo.Verb = "runas"; //run as admin
                        updateProcess.StartInfo.CreateNoWindow = true;
                        updateProcess.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                FileOperationsCommon.TraceException(ex, "Install Product update", "Product update failed.", true, GlobalsAkin.ProductVersion);
                return -1;
            }

            return retCode;
        }
    }
}
