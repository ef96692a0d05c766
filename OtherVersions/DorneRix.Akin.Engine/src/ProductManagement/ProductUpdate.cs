/*
 * Runs a one-at-a-time product update check that compares the installed version with what the
 * server reports and fetches the updater, installer and settings files. CheckForUpdates sets the
 * shared updateProcessing flag, may skip the check using a per-user settings file, and then starts
 * GetProductUpdateAsync on a background delegate. GetProductUpdateAsync downloads through
 * DownLoadFile and DownloadWithRetry. GetProductUpdateAsyncCallback collects the result, reports
 * it through the static host callbacks and clears the flag. InstallProductUpdate later resets the
 * settings file and launches the downloaded updater with elevation.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Threading;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.WCFSharedContracts;
using System.Net;
using System.Security.Cryptography;
namespace DorneRix.Ralvotro.Engine.ProductManagement
{
    public static class ProductUpdate
    {
        #region Public Members

        /// <summary>
        /// Host-supplied callbacks. Every use checks for null first, so a host can leave any of
        /// them unset and that notification is simply skipped.
        /// </summary>
        public static SendUIMessageToUserFromEngineDelegate SendUIMessageToUserFromEngineCallback;
        public static StartAppBusyWithOperationBlockingDelegate StartAppBusyWithOperationBlockingCallback;
        public static StopAppBusyWithOperationBlockingDelegate StopAppBusyWithOperationBlockingCallback;
        public static NotifyHostProductUpdateStatusDelegate NotifyHostProductUpdateStatusCallback;
        public static ShowProductUpdateCheckMessageToUserDelegate ShowProductUpdateCheckMessageToUserCallback;
        /// <summary>
        /// Guards against overlapping checks. CheckForUpdates sets it, and it is cleared either in
        /// the callback's finally block or in CheckForUpdates' own catch when starting the check
        /// fails.
        /// </summary>
        public static volatile bool updateProcessing = false;

        private static readonly object updateProcessingLock = new object();

        /// <summary>
        /// File name of the updater last placed in the download folder
        /// </summary>
        private static volatile string downloadedUpdaterFileName = "AkinUpdater.exe";

        #endregion

        /// <summary>
        /// Starts an update check unless one is running. Background checks (userRequest false) may
        /// return early when the version stored in the settings file equals the server's
        /// ApplicationVersion.
        /// </summary>
        public static void CheckForUpdates(bool showBusy, bool userRequest)
        {
			SystemInfo sysInfo = null;
            lock (updateProcessingLock)
            {
            if (ProductUpdate.updateProcessing)
            {
                // A second request only produces a message when the caller wants visible feedback;
                // background duplicates return silently.
                if (showBusy && ProductUpdate.SendUIMessageToUserFromEngineCallback != null)
                    ProductUpdate.SendUIMessageToUserFromEngineCallback("AKIN update status", "AKIN is already either downloading update files or running the update process. Please wait, and when it is ready the update will run.");
                return;
            }
            ProductUpdate.updateProcessing = true;
            }
            try
            {
                if (showBusy)
                {
                    if (ProductUpdate.StartAppBusyWithOperationBlockingCallback != null)
                        ProductUpdate.StartAppBusyWithOperationBlockingCallback("Check for Updates", "Looking for any updates...");
                }
                if (!userRequest)
                {
                    // Get Personal local path for this user
                    string SystemDrive = System.Environment.GetEnvironmentVariable("SystemDrive");
                    // Personal resolves to the user's Documents folder, and
                    // "AKN".ToLowerInvariant() makes the file name ComSettings.akn.
                    string folderPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\AkinData";
                    string path = folderPath + @"\" + "ComSettings." + "AKN".ToLowerInvariant();
                    if (!Directory.Exists(folderPath))
                    {
                        // Try to create the directory.
                        Directory.CreateDirectory(folderPath);
                    }
                    string LastPostTime = string.Empty;
                    string line = string.Empty;

                    string currentServer = string.Empty;
                    if (System.IO.File.Exists(path))
                    {
                        using (System.IO.StreamReader file = new System.IO.StreamReader(path))
                        {
                            // The first line is read only to advance the reader; the stored
                            // version is on the second line.
                            string time = file.ReadLine();
                            line = file.ReadLine();
                            // The second line is accepted in two forms: a bare version string,
                            // kept only if System.Version can parse it, or key=value. For example,
                            // "UpdateVersion=2.3.0" gives "2.3.0", and "UpdateVersion=NULL" gives
                            // empty.
                            if (!line.Contains('='))
                            {
                                try
                                {
                                    System.Version tryVersion = new System.Version(line);
                                    currentServer = line;
                                }
                                catch
                                {
                                    currentServer = string.Empty;
                                }
                            }
                            else
                            {
                                string[] parts = line.Split('=');
                                if (parts.Length > 1)
                                {
                                    if (string.Compare(parts[1],"NULL") == 0)
                                        currentServer = string.Empty;
                                    else
                                        currentServer = parts[1];
                                }
                                else
                                    currentServer = string.Empty;
                            }
                        }
                    }
                    // An empty stored version skips the comparison, so the server check below
                    // always runs. This is the state InstallProductUpdate leaves behind by writing
                    // UpdateVersion=NULL.
                    if (!string.IsNullOrEmpty(currentServer))
                    {
                        // Verify what version we have vs whats available on the server.
                        sysInfo = ProductManagement.ProductActivation.GetSystemInfo();
                        string ver = string.Empty;
                        if ((sysInfo != null) && !string.IsNullOrEmpty(sysInfo.ApplicationVersion))
                        {
                            ProductManagement.ProductActivation.SetPingInformation();
                            ver = sysInfo.ApplicationVersion;
                            // The strings are compared ordinally and case-insensitively, not as
                            // versions, so "2.3" and "2.3.0" count as different and a check still
                            // runs.
                            if (string.Compare(currentServer, ver, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                ProductUpdate.updateProcessing = false;
                                if (showBusy && ProductUpdate.StopAppBusyWithOperationBlockingCallback != null)
                                    ProductUpdate.StopAppBusyWithOperationBlockingCallback();
                                return;
                            }
                        }
                    }
                }

                // The check runs through the delegate's BeginInvoke on a pool thread. The delegate
                // itself is passed as the async state so the callback can call EndInvoke on it.
                ProductUpdate.GetProductUpdateAsyncDelegate getUpdateDelg = new ProductUpdate.GetProductUpdateAsyncDelegate(ProductUpdate.GetProductUpdateAsync);
                AsyncCallback callbackUpdate = new AsyncCallback(ProductUpdate.GetProductUpdateAsyncCallback);
                // The out arguments given to BeginInvoke are discarded here; the real values are
                // read back by EndInvoke in the callback.
                getUpdateDelg.BeginInvoke(showBusy, out bool closeBusy, out string updateVersion, out sysInfo,callbackUpdate, getUpdateDelg);
            }
            catch (Exception ex)
            {
                // Only failures that happen before the background call starts reach this block, so
                // the flag and the busy indicator are reset here instead of in the callback.
                ProductUpdate.updateProcessing = false;
                if (showBusy)
                {
                    if (ProductUpdate.StopAppBusyWithOperationBlockingCallback != null)
                        ProductUpdate.StopAppBusyWithOperationBlockingCallback();
                }
                FileOperationsCommon.TraceException(ex, "Check product update", "Failed to check AKIN update files.", true, Globals.ProductVersion);
            }
        }

        public delegate UpdateStatusResultTypes GetProductUpdateAsyncDelegate(bool showBusy, out bool closeBusy, out string updateVersion, out SystemInfo sysInfo);

        /// <summary>
        /// Asks the server for version data and decides whether an update is new or mandatory. If
        /// so, it downloads the three files into the per-user download folder and returns the
        /// status that the callback reports.
        /// </summary>
        public static UpdateStatusResultTypes GetProductUpdateAsync(bool showBusy, out bool closeBusy, out string updateVersion, out SystemInfo sysInfo)
        {
            UpdateStatusResultTypes ret = UpdateStatusResultTypes.NoUpdateAvailable;
			sysInfo = null;   
            // closeBusy carries showBusy through to the callback, which uses it both to stop the
            // busy indicator and to decide whether to show an error to the user.
            closeBusy = showBusy;
            string strUpdaterVersion = string.Empty;
            string strDownloadLocation = string.Empty;
            // These names are defaults. The updater and MSI names are replaced by server values
            // below, but the settings file name keeps its default while only its hash comes from
            // the server.
            string strAkinUpdater = "AkinUpdater.exe";
			string strAkinUpdaterHash = string.Empty;
			string strAkinUpdaterMsi = "Akin.msi";
			string strAkinUpdaterMsiHash = string.Empty;
            string strAkinUpdaterInit = "InstallSettings.inf";
			string strAkinUpdaterInitHash = string.Empty;
			string strAkinMandatoryVersion = string.Empty;
            bool isNewUpdate = false;
            string currentVersion = Globals.ProductVersion;
            bool isMandatory = false;
            updateVersion = string.Empty;

            try
            {

                sysInfo = ProductManagement.ProductActivation.GetSystemInfo();

                // Get current version from server, should we check for update.

                if ((sysInfo != null) && !string.IsNullOrEmpty(sysInfo.ApplicationVersion))
                {
					ProductManagement.ProductActivation.SetPingInformation();
					updateVersion = sysInfo.ApplicationVersion;
                    // Server values are copied before any parsing, so a malformed version string
                    // throws into the catch below and is reported as WebConnectionError.
                    strAkinMandatoryVersion = sysInfo.MandatoryUpdate;
                    strUpdaterVersion = sysInfo.UpdaterVersion;
                    strDownloadLocation = sysInfo.DownloadLocation;
                    strAkinUpdater = sysInfo.UpdateFileName;
					strAkinUpdaterHash = sysInfo.UpdateFileHash;
					strAkinUpdaterMsi = sysInfo.UpdateMsiFileName;
					strAkinUpdaterMsiHash = sysInfo.UpdateMsiFileHash;
					strAkinUpdaterInitHash = sysInfo.UpdateInitFileHash;

					// If the local product version is empty, neither flag is set and the result
					// stays NoUpdateAvailable.
					if (!string.IsNullOrEmpty(currentVersion))
					{
						Version clientVer = new Version(currentVersion);
						Version serverUpdateVer = new Version(updateVersion);
						// For example, client 2.1.0 against server 2.2.0 marks a new update, and a
						// mandatory version of 2.1.0 also marks it mandatory because equality
						// counts.
						if (serverUpdateVer > clientVer)
						{
							isNewUpdate = true;
						}
						if (!string.IsNullOrEmpty(strAkinMandatoryVersion))
						{
							Version mandatoryVer = new Version(strAkinMandatoryVersion);
							if (isNewUpdate && mandatoryVer >= clientVer)
							{
								isMandatory = true;
							}
						}
					}
                }
                else
                {
                    // A missing reply or an empty ApplicationVersion is treated as a connection
                    // failure, with nothing downloaded.
                    ret = UpdateStatusResultTypes.WebConnectionError;
                    return ret;
                }
                if (isMandatory || isNewUpdate)
                {
                    WebClient wc = new WebClient();
                    bool isDownLoadReq = true;
                    string SystemDrive = System.Environment.GetEnvironmentVariable("SystemDrive");
                    // The trailing backslash matters because file names are appended directly to
                    // this path.
                    string folderPath = GlobalsAkin.SystemUsersPath + @"\" + System.Environment.UserName + "\\Downloads\\AkinDownLoads\\";

                    if (!Directory.Exists(folderPath))
                    {
                        // Try to create the directory.
                        Directory.CreateDirectory(folderPath);
                    }
                    else
                    {
                        // Check whether download is required...
                        if (System.IO.File.Exists(folderPath+strAkinUpdater))
                        {
                            // The updater download is skipped when a file with that name already
                            // exists, its own file version is at least the server's
                            // UpdaterVersion, and its hash matches the server's hash.
                            FileVersionInfo updaterInfo = FileVersionInfo.GetVersionInfo(folderPath + strAkinUpdater);
                            System.Version clientUpdaterVer = new Version(updaterInfo.FileMajorPart, updaterInfo.FileMinorPart, updaterInfo.FileBuildPart, updaterInfo.FilePrivatePart);
                            System.Version serverUpdateVer = new Version(strUpdaterVersion);
                            if (clientUpdaterVer >= serverUpdateVer && FileHashMatches(folderPath + strAkinUpdater, strAkinUpdaterHash))
                            {
                                isDownLoadReq = false;
                            }
                        }
                    }
                    string sPath = string.Empty;
                    UpdateStatusResultTypes fileStatus = UpdateStatusResultTypes.NoUpdateAvailable;
                    if (isDownLoadReq)
                    {                        
                        // A corrupted updater stops the sequence before the MSI and settings files
                        // are fetched.
                        fileStatus = DownLoadFile(strDownloadLocation + strAkinUpdater, folderPath + strAkinUpdater, strAkinUpdaterHash);                        
                        if (fileStatus == UpdateStatusResultTypes.FileCorrupted)
                            return UpdateStatusResultTypes.FileCorrupted;
                    }
                    downloadedUpdaterFileName = strAkinUpdater;

                    // The MSI and settings file live in a SetupFiles subfolder under the download
                    // folder.
                    if (!Directory.Exists(folderPath + @"SetupFiles\"))
                    {
                        Directory.CreateDirectory(folderPath + @"SetupFiles\");
                    }

                    fileStatus = DownLoadFile(strDownloadLocation + strAkinUpdaterMsi, folderPath + @"SetupFiles\" + strAkinUpdaterMsi, strAkinUpdaterMsiHash);
                    if (fileStatus == UpdateStatusResultTypes.FileCorrupted)
                        return UpdateStatusResultTypes.FileCorrupted;
                    
                    fileStatus = DownLoadFile(strDownloadLocation + strAkinUpdaterInit, folderPath + @"SetupFiles\" + strAkinUpdaterInit, strAkinUpdaterInitHash);
                    if (fileStatus == UpdateStatusResultTypes.FileCorrupted)
                        return UpdateStatusResultTypes.FileCorrupted;

                    // Mandatory wins when both flags are set.
                    if (isMandatory)
                    {
                        ret = UpdateStatusResultTypes.MandatoryUpdateAvailable;
                    }
                    else
                    {
                        ret = UpdateStatusResultTypes.UpdateAvailable;
                    }
                }
            }
            catch (Exception ex)
            {
				// Any exception lands here, including version parse errors, a malformed download
				// address and a WebException left after the retries, and all of them are reported
				// as WebConnectionError.
				FileOperationsCommon.TraceException(ex, "Get product update", "Failed to download update files from our server", true, Globals.ProductVersion);
                ret = UpdateStatusResultTypes.WebConnectionError;
                return ret;
            }
            return ret;

        }

        /// <summary>
        /// Runs when the background check completes. It collects the status and out values, stops
        /// the busy indicator, and either notifies the host or logs the error.
        /// </summary>
        public static void GetProductUpdateAsyncCallback(IAsyncResult ar)
        {
            bool closeBusy = false;
            SystemInfo sysInfo = null;
            string releaseNotes = string.Empty;
            try
            {
                // Get the original values from the AsyncState
                ProductUpdate.GetProductUpdateAsyncDelegate getUpdateDelg = (ProductUpdate.GetProductUpdateAsyncDelegate)ar.AsyncState;
                string updateVersion = string.Empty;
                // EndInvoke returns the worker's status and fills the out values that BeginInvoke
                // discarded.
                UpdateStatusResultTypes result = getUpdateDelg.EndInvoke(out closeBusy, out updateVersion, out sysInfo, ar);
				if (sysInfo != null)
				{
					releaseNotes = sysInfo.ReleaseNotes;
				}
                if (closeBusy)
				{
					if (ProductUpdate.StopAppBusyWithOperationBlockingCallback != null)
						ProductUpdate.StopAppBusyWithOperationBlockingCallback();
				}
                // NoUpdateAvailable is passed to the host as well, so the host learns about every
                // successful check and not only available updates.
                if ((result == UpdateStatusResultTypes.UpdateAvailable) || (result == UpdateStatusResultTypes.NoUpdateAvailable) ||
                        (result == UpdateStatusResultTypes.MandatoryUpdateAvailable))
                {
                    if (ProductUpdate.NotifyHostProductUpdateStatusCallback != null)
                        ProductUpdate.NotifyHostProductUpdateStatusCallback(closeBusy, result, updateVersion, releaseNotes);
                }
                else
                {
                    // Corrupted files and connection errors get distinct trace messages; any other
                    // status is logged as generic.
                    if (result == UpdateStatusResultTypes.FileCorrupted)
                    {
                        FileOperationsCommon.TraceException(new Exception("Get product update Error"), "Get product update", "Download file corrupt", true, Globals.ProductVersion);
                    }
                    else if (result == UpdateStatusResultTypes.WebConnectionError)
                    {
                        FileOperationsCommon.TraceException(new Exception("Get product update Error"), "Get product update", "Web Connection error", true, Globals.ProductVersion);
                    }
					else
					{
						FileOperationsCommon.TraceException(new Exception("Get product update Error"), "Get product update", "Generic error", true, Globals.ProductVersion);
					}
                    // The user sees an error only when a busy indicator was shown; background
                    // failures are just traced.
                    if (closeBusy)
					{
						if (ProductUpdate.ShowProductUpdateCheckMessageToUserCallback != null)
							ProductUpdate.ShowProductUpdateCheckMessageToUserCallback("AKIN update error", "For some reason, we cannot communicate with the server. Please ensure you are running AKIN as Admin. The server may be busy. Please wait and try again, or check your network connections and firewall settings. Lastly, check error logs and our online help docs. Please try again later.");
					}
                }

            }
            catch (Exception ex)
            {
                FileOperationsCommon.TraceException(ex, "Product update", "Product update failed.", true, Globals.ProductVersion);
                if (closeBusy)
				{
					if (ProductUpdate.ShowProductUpdateCheckMessageToUserCallback != null)
						ProductUpdate.ShowProductUpdateCheckMessageToUserCallback("AKIN update error", "For some reason, we cannot communicate with the server. You may not be connected to the network or the server is busy. Please try again later.");
				}
            }
            finally
            {
				// The flag is cleared on every path, including exceptions, so the next
				// CheckForUpdates call can start a check.
				ProductUpdate.updateProcessing = false;
            }
        }

        private static bool FileHashMatches(string fileName, string hashCode)
        {
            using (FileStream fs = System.IO.File.Open(fileName, FileMode.Open))
            {
                SHA256 sha = SHA256.Create();
                string fileHash = byteArrayToString(sha.ComputeHash(fs));
                return !string.IsNullOrEmpty(hashCode) && (string.Compare(fileHash, hashCode, StringComparison.OrdinalIgnoreCase) == 0);
            }
        }

        /// <summary>
        /// Produces two uppercase hex digits per byte by plain concatenation; for example, {0x0A,
        /// 0xFF} gives "0AFF". A SHA-256 sum of 32 bytes becomes 64 characters.
        /// </summary>
        static string byteArrayToString(byte[] array)
        {
            string result = string.Empty;
            for (int i = 0; i < array.Length; i++)
            {
                result += string.Format("{0:X2}", array[i]);
            }
            return result;
        }

        /// <summary>
        /// Makes sure fileName holds a copy whose SHA-256 matches hashCode. It returns
        /// UpdateAvailable on a match and FileCorrupted after deleting a mismatched download.
        /// </summary>
        internal static UpdateStatusResultTypes DownLoadFile(string address, string fileName, string hashCode)
        {
            
            if (System.IO.File.Exists(fileName))
            {
                string fileHash = string.Empty;
                using (FileStream fs = System.IO.File.Open(fileName, FileMode.Open))
                {
                    SHA256 sha = SHA256.Create();
                    fs.Position = 0;
                    byte[] sum = sha.ComputeHash(fs);
                    fileHash = byteArrayToString(sum);
                }
                // A file already on disk that matches the expected hash is reused without
                // downloading. An empty expected hash never matches, so the file is deleted and
                // fetched again.
                if (!string.IsNullOrEmpty(hashCode) && (string.Compare(fileHash, hashCode, StringComparison.OrdinalIgnoreCase) == 0))
                    return UpdateStatusResultTypes.UpdateAvailable;
                else
                    System.IO.File.Delete(fileName);                
            }

            // A malformed address throws here, and the exception propagates to
            // GetProductUpdateAsync's catch.
            Uri uri = new Uri(address);
            // Download the file.
            DownloadWithRetry(uri, fileName, 0);
            string downloadedHash = string.Empty;
            using (FileStream fs = System.IO.File.Open(fileName, FileMode.Open))
            {
                SHA256 sha = SHA256.Create();
                fs.Position = 0;
                byte[] sum = sha.ComputeHash(fs);
                downloadedHash = byteArrayToString(sum);
            }
            // An empty expected hash makes a fresh download count as corrupted too, and the file
            // is removed.
            if (string.IsNullOrEmpty(hashCode) || (string.Compare(downloadedHash, hashCode, StringComparison.OrdinalIgnoreCase) != 0))
            {
                System.IO.File.Delete(fileName);
                return UpdateStatusResultTypes.FileCorrupted;
            }
            else
                return UpdateStatusResultTypes.UpdateAvailable;
        }
        /// <summary>
        /// Downloads with recursive retries on WebException only. Starting from attempts 0,
        /// failures at 0, 1 and 2 each wait and retry, and a failure at 3 rethrows, so there are up
        /// to four tries in all. Other exception types propagate at once.
        /// </summary>
        public static void DownloadWithRetry(Uri uri, string fileName, int attempts)
        {
            int maxAttempts = 3;
            try
            {
                using (AkinWebClient client = new AkinWebClient())
                {
                    client.DownloadFile(uri, fileName);
                }
            }
            catch (System.Net.WebException ex)
            {
                if (attempts < maxAttempts)
                {
                    attempts++;
                    // The user is told about each retry, and the message is sent for any
                    // WebException, not only timeouts.
                    if (ProductUpdate.SendUIMessageToUserFromEngineCallback != null)
                        ProductUpdate.SendUIMessageToUserFromEngineCallback("Update downloading timed out", "The downloading of avaiable AKIN updates timed out. We will retry up to 3 times.");
                    // The three-second pause blocks the calling thread, which is the background
                    // worker when called through GetProductUpdateAsync.
                    Thread.Sleep(TimeSpan.FromSeconds(3));
                    DownloadWithRetry(uri, fileName, attempts);
                }
                else if (attempts == maxAttempts)
                    throw ex;
            }
        }

        /// <summary>
        /// Rewrites the settings file so the next background check contacts the server, then
        /// launches the downloaded updater elevated. It returns 0 on success, including when the updater
        /// is absent, and -1 after logging an exception.
        /// </summary>
        public static int InstallProductUpdate() 
        {
            int ret = 0;
            try
            {
              
                string SystemDrive = System.Environment.GetEnvironmentVariable("SystemDrive");
                string downLoadfolderPath =  GlobalsAkin.SystemUsersPath + @"\" + System.Environment.UserName + "\\Downloads\\AkinDownLoads\\";
                string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\AkinData";
                string path = folderPath + @"\" + "ComSettings." + "AKN".ToLowerInvariant();
                
                string Server = string.Empty;
                if (!Directory.Exists(folderPath))
                {
                    // Try to create the directory.
                    System.IO.Directory.CreateDirectory(folderPath);
                }

                if (System.IO.File.Exists(path))
                {
                    string time = string.Empty;
                    // Open the file to read from.
                    using (System.IO.StreamReader sr = new System.IO.StreamReader(path))
                    {
                        // Only the first line is kept. It is read in its own using block so the
                        // file is closed before the writer below truncates it.
                        time = sr.ReadLine();
                    }
                    System.IO.StreamWriter file = new StreamWriter(path, false);
                    try
                    {
                        // A key=value first line keeps its value, and a bare line is kept whole.
                        // For example, "LastPostTime=X" is written back as "LastPostTime=X", and
                        // "X" also becomes "LastPostTime=X".
                        if (!time.Contains('='))
                        {
                            Server = time;
                        }
                        else
                        {
                            string[] parts = time.Split('=');
                            if (parts.Length > 1)
                            {
                                Server = parts[1];
                            }
                            else
                                Server = "NULL";
                        }
                        file.WriteLine("LastPostTime="+Server);
                        // Writing NULL here makes CheckForUpdates treat the stored version as
                        // empty, so its early return cannot skip the next check.
                        file.WriteLine("UpdateVersion=NULL");
                        file.Flush();
                    }
                    finally
                    {
                        if (file != null)
                            file.Dispose();
                    }
                }
                else
                {
                    // Create a new file   
                    using (System.IO.StreamWriter file = System.IO.File.CreateText(path))
                    {
                        file.WriteLine("LastPostTime=NULL");
                        file.WriteLine("UpdateVersion=NULL");
                        file.Flush();
                    }
                }



                // The updater is started by the UpdateFileName the server supplied at download time.
                string updaterFileName = downloadedUpdaterFileName;
                if (System.IO.File.Exists(downLoadfolderPath + updaterFileName))
                {
                    Process process = new Process();
                    // Configure the process using the StartInfo properties.
                    process.StartInfo.FileName = downLoadfolderPath + updaterFileName;
                    process.StartInfo.WorkingDirectory = downLoadfolderPath;
                    process.StartInfo.Arguments = "";
                    process.StartInfo.UseShellExecute = true;  // Requires use shell execute to read UAC
                    // The runas verb asks Windows for elevation. If the user declines the prompt,
                    // Start throws and the method returns -1.
                    process.StartInfo.Verb = "runas";					
                    process.StartInfo.CreateNoWindow = true;                    
                    // The process is not awaited; the method returns as soon as the updater has
                    // been started.
                    process.Start();
                }          
            }
            catch (Exception ex)
            {
                FileOperationsCommon.TraceException(ex, "Install Product update", "Product update failed.", true, Globals.ProductVersion);
                return -1;
            }
            return ret;
        }
    }

    public class ServerSettings
    {
        public DateTime SystemTime { get; set; }
        public Version UpdateVersion { get; set; }
        public string DownloadLocation { get; set; }
        public string NewDocumentLocation { get; set; }
    }


	/// <summary>
	/// System information for download.
	/// </summary>
	public class SystemInfo
	{
        /// <summary>
        /// The system time
        /// </summary>
        public DateTime SystemTime { get; set; }
        /// <summary>
        /// The updater version
        /// </summary>
        public string UpdaterVersion { get; set; }
        /// <summary>
        /// The ApplicationVersion
        /// </summary>
        public string ApplicationVersion { get; set; }
        /// <summary>
        /// The DownloadLocation
        /// </summary>
        public string DownloadLocation { get; set; }
        /// <summary>
        /// The UpdateFileName
        /// </summary>
        public string UpdateFileName { get; set; }
        /// <summary>
        /// The UpdateFileHash
        /// </summary>
        public string UpdateFileHash { get; set; }
        /// <summary>
        /// The MSI filename
        /// </summary>
        public string UpdateMsiFileName { get; set; }
        /// <summary>
        /// The MSI Hash
        /// </summary>
        public string UpdateMsiFileHash { get; set; }
        /// <summary>
        /// The Config filename
        /// </summary>
        public string UpdateInitFileName { get; set; }
        /// <summary>
        /// The Config Hash
        /// </summary>
        public string UpdateInitFileHash { get; set; }
        /// <summary>
        /// The server status
        /// </summary>
        public string ServerStatus { get; set; }
        /// <summary>
        /// The PostStatus
        /// </summary>
        public string PostStatus { get; set; }
        /// <summary>
        /// The CheckInterval
        /// </summary>
        public string CheckInterval { get; set; }
        /// <summary>
        /// The Mandatory update string
        /// </summary>
        public string MandatoryUpdate { get; set; }
        /// <summary>
        /// The Release Notes
        /// </summary>
        public string ReleaseNotes { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="SystemInfo" /> class.
		/// </summary>
		public SystemInfo()
		{
            // Every string property starts empty rather than null, so the IsNullOrEmpty checks and
            // string reads in ProductUpdate never see null from a default instance. SystemTime
            // keeps its default value.
            UpdaterVersion      = string.Empty;
            ApplicationVersion  = string.Empty;  
            DownloadLocation    = string.Empty;     
            UpdateFileName      = string.Empty; 
            UpdateFileHash      = string.Empty;
            UpdateMsiFileName   = string.Empty;
            UpdateMsiFileHash   = string.Empty;
            UpdateInitFileName  = string.Empty;
            UpdateInitFileHash  = string.Empty;
            ServerStatus        = string.Empty;      
            PostStatus          = string.Empty;      
            CheckInterval       = string.Empty;   
            MandatoryUpdate     = string.Empty; 
            ReleaseNotes        = string.Empty;    
		}
	}
}
