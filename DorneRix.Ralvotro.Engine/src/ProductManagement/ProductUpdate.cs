/*
 * Checks the vendor's server for a newer or mandatory version in the background, downloads the
 * update files with hash checks, and launches the updater elevated. CheckForUpdates claims the
 * shared updateProcessing flag, may stop early when the local settings file shows the server's
 * current version was already declined, and then runs GetProductUpdateAsync on a thread pool
 * thread through the delegate's BeginInvoke. GetProductUpdateAsync compares versions and fetches
 * the updater, MSI and settings files through DownLoadFile, which reuses matching copies, retries
 * through DownloadWithRetry and verifies SHA-256 hashes. GetProductUpdateAsyncCallback collects
 * the result, stops the busy indicator, reports to whichever host callbacks are assigned (null
 * ones are skipped) and always clears updateProcessing. InstallProductUpdate resets the declined
 * version in the settings file to NULL and starts the downloaded updater.
 */
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.WCFSharedContracts;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Threading;

namespace DorneRix.Ralvotro.Engine.ProductManagement
{
    /// <summary>
    /// Class for Updating/Checking the product update from website
    /// </summary>
    public static class ProductUpdate
    {
        #region DELEGATE
        /// <summary>
        /// Delegate method which runs as user check for an update
        /// </summary>
        /// <param name="showBusy">Show Busy</param>
        /// <param name="closeBusy">Close Busy</param>
        /// <param name="updateVersion">updateVersion</param>
        /// <returns>UpdateStatusResultTypes</returns>
        public delegate UpdateStatusResultTypes GetProductUpdateAsyncDelegate(bool showBusy, out bool closeBusy, out string updateVersion);
        #endregion DELEGATE
        #region
        /// <summary>
        /// Delegate method to call the host to Show a Message To User
        /// </summary>
        public static SendUIMessageToUserFromEngineDelegate SendUIMessageToUserFromEngineCallback = null;

        /// <summary>
        /// Delegate method to call the host to start the blocking busy indicator
        /// </summary>
        public static StartAppBusyWithOperationBlockingDelegate StartAppBusyWithOperationBlockingCallback = null;

        /// <summary>
        /// Delegate method to call the host to stop the blocking busy indicator
        /// </summary>
        public static StopAppBusyWithOperationBlockingDelegate StopAppBusyWithOperationBlockingCallback = null;

        /// <summary>
        /// Delegate method to call the host to notify the product update status
        /// </summary>
        public static NotifyHostProductUpdateStatusDelegate NotifyHostProductUpdateStatusCallback = null;

        /// <summary>
        /// Delegate method to call the host to Show product Update Check Message To User
        /// </summary>
        public static ShowProductUpdateCheckMessageToUserDelegate ShowProductUpdateCheckMessageToUserCallback = null;
        #endregion
        #region Global Variables

        /// <summary>
        /// To specify if update process is already active
        /// </summary>
        public static volatile bool updateProcessing = false;

        /// <summary>
        /// Guards the check and claim of updateProcessing
        /// </summary>
        private static readonly object updateProcessingLock = new object();

        /// <summary>
        /// File name of the updater last placed in the download folder
        /// </summary>
        private static volatile string downloadedUpdaterFileName = @"RalvotroUpdater.exe";
        #endregion
        #region Public Methods
        /// <summary>
        /// method to check product update
        /// </summary>
        /// <param name="showBusy">To specify show busy</param>
        /// <param name="userRequest">whether this call from user manually requested check, or the automatica natural trigger</param>
        public static void CheckForUpdates(bool showBusy, bool userRequest)
        {
            // if already processing, let user know update already in progress
            lock (updateProcessingLock)
            {
            if (updateProcessing)
            {
                // A message is shown only for an interactive call when the host supplied the
                // callback; either way the call returns without touching updateProcessing, because
                // the check already running owns the flag and clears it when it finishes.
                if (showBusy && SendUIMessageToUserFromEngineCallback != null)
                {
                    SendUIMessageToUserFromEngineCallback("Ralvotro update status", "Ralvotro is already either downloading update files or running the update process. Please wait, and when it is ready the update will run.");
                    return;
                }

                // simply return, if host did not implement the callback for showing message
                return;
            }
            else
            {
                // set the flag to indicate that an update check is already on
                updateProcessing = true;
            }
            }

            // Any exception before the background call starts clears the flag and stops the busy
            // indicator here; without that, every later check would be refused as already in
            // progress.
            try
            {
                if (showBusy && StartAppBusyWithOperationBlockingCallback != null)
                {
                    StartAppBusyWithOperationBlockingCallback("Check for Updates", "Looking for any updates...");
                }

                #region LOCALFILE CHECK

                // The declined-version skip applies only to automatic checks; a manual request
                // always goes on to the full server query.
                if (!userRequest)
                {
                    #region CHECK LOCAL SETTINGS FOR VERSION CHECK SKIP
                    //create path to user configuration

                    string systemDrive = Environment.GetEnvironmentVariable("SystemDrive");
                    // The settings file is <Personal
                    // folder>\<UserDataFolderName>\<IndependentDataFileNameNoExt>.<FileExtension
                    // in lower case>, the same path InstallProductUpdate rewrites, so both must be
                    // changed together.
                    string user_Config_Path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\" + GlobalsAkin.UserDataFolderName;
                    string comSettingsPath = user_Config_Path + "\\" + GlobalsAkin.IndependentDataFileNameNoExt + "." + GlobalsAkin.FileExtension.ToLowerInvariant();
                    string updateVersion = string.Empty;
                    //if file exist read last post time
                    if (!Directory.Exists(user_Config_Path))
                    {
                        Directory.CreateDirectory(user_Config_Path);
                    }
                    // The first line is read and discarded; the second holds the declined version,
                    // either as a bare version string or as "UpdateVersion=value" where "NULL"
                    // means nothing was declined.
                    if (File.Exists(comSettingsPath))
                    {
                        using (StreamReader sr = new StreamReader(comSettingsPath))
                        {
                            string readStr = sr.ReadLine();//last post timer
                            readStr = sr.ReadLine();//UpdateVersion
                            if (!readStr.Contains('='))
                            {
                                //old format update version, existing pirated user.
                                try
                                {
                                    Version ver = new Version(readStr);
                                    updateVersion = readStr;
                                }
                                catch
                                {
                                    updateVersion = string.Empty;
                                }
                            }
                            else
                            {
                                string[] updateVersionData = readStr.Split('=');
                                if (updateVersionData.Length > 1)
                                {
                                    if (string.Compare(updateVersionData[1], "NULL") == 0)
                                    {
                                        updateVersion = string.Empty;
                                    }
                                    else
                                    {
                                        updateVersion = updateVersionData[1];
                                    }
                                }
                                else
                                {
                                    updateVersion = string.Empty;
                                }
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(updateVersion))
                    {
                        SystemInfo price = ProductActivation.GetSystemInfo();
                        string webUpdateVersion = string.Empty;
                        if (price != null && !string.IsNullOrEmpty(price.ApplicationVersion))
                        {
                            ProductActivation.SetPingInformation();
                            webUpdateVersion = price.ApplicationVersion;
                            if (string.Compare(updateVersion, webUpdateVersion, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                // This return bypasses GetProductUpdateAsyncCallback, which
                                // normally resets the flag and the busy indicator, so both are
                                // reset here.
                                updateProcessing = false;

                                // stop busy before returning
                                if (showBusy && StopAppBusyWithOperationBlockingCallback != null)
                                {
                                    StopAppBusyWithOperationBlockingCallback();
                                }
                                return;
                            }
                        }

                    }

                    #endregion CHECK LOCAL SETTINGS FOR VERSION CHECK SKIP
                }

                #endregion LOCALFILE CHECK
                // The delegate itself is passed as the async state so the callback can cast it
                // back and call EndInvoke. The out variables here receive nothing useful; the real
                // closeBusy and updateVersion values come back through EndInvoke in the callback.
                GetProductUpdateAsyncDelegate getProductUpdateAsyncCallerDelegate = new GetProductUpdateAsyncDelegate(GetProductUpdateAsync);
                AsyncCallback productUpdateAsyncDelegateCallback = new AsyncCallback(GetProductUpdateAsyncCallback);
                bool responseCloseBusyShow;
                string responseUpdateVersion;
                getProductUpdateAsyncCallerDelegate.BeginInvoke(showBusy, out responseCloseBusyShow, out responseUpdateVersion, productUpdateAsyncDelegateCallback, getProductUpdateAsyncCallerDelegate);
            }
            catch (Exception ex)
            {
                updateProcessing = false;
                if (showBusy && StopAppBusyWithOperationBlockingCallback != null)
                {
                    StopAppBusyWithOperationBlockingCallback();
                }
                FileOperationsCommon.TraceException(ex, "Check product update", "Failed to check Ralvotro update files.", true, GlobalsAkin.ProductVersion);
            }
        }

        /// <summary>
        /// method to update product
        /// </summary>
        /// <param name="showBusy">Show Busy</param>
        /// <param name="closeBusy">Close Busy</param>
        /// <param name="updateVersion">updateVersion</param>
        /// <returns></returns>
        public static UpdateStatusResultTypes GetProductUpdateAsync(bool showBusy, out bool closeBusy, out string updateVersion)
        {
            // The result stays NoUpdateAvailable unless a newer or mandatory version is found and
            // all three files are in place. closeBusy simply echoes showBusy so the callback knows
            // whether this was an interactive check.
            UpdateStatusResultTypes updateResult = UpdateStatusResultTypes.NoUpdateAvailable;
            closeBusy = showBusy;
            string updaterVersion = string.Empty;
            string webApplicationVersion = string.Empty;
            string downLoadLocation = string.Empty;
            // The updater and MSI defaults are overwritten by the server values whenever server
            // info arrives, even empty ones; only the settings file name keeps its default when
            // the server leaves it empty.
            string updateFileName = @"RalvotroUpdater.exe";
            string updateFileHash = string.Empty;
            string msiUpdateFileName = @"Ralvotro.msi";
            string msiUpdateFileHash = string.Empty;
            string initUpdateFileName = @"InstallSettings.inf";
            string initUpdateFileHash = string.Empty;
            bool availableVersionGreater = false;
            string currentVersion = GlobalsAkin.ProductVersion;
            bool forceUpdate = false;
            string mandatoryVersion = string.Empty;
            updateVersion = string.Empty;
            try
            {
                // A missing reply or an empty ApplicationVersion is reported as
                // WebConnectionError, not as NoUpdateAvailable.
                SystemInfo systemPing = ProductActivation.GetSystemInfo();
                if (systemPing != null && !string.IsNullOrEmpty(systemPing.ApplicationVersion))
                {
                    ProductActivation.SetPingInformation();
                    updateVersion = systemPing.ApplicationVersion;
                    mandatoryVersion = systemPing.MandatoryUpdate;
                    updaterVersion = systemPing.UpdaterVersion;
                    webApplicationVersion = systemPing.ApplicationVersion;
                    downLoadLocation = systemPing.DownloadLocation;
                    updateFileName = systemPing.UpdateFileName;
                    updateFileHash = systemPing.UpdateFileHash;
                    msiUpdateFileName = systemPing.UpdateMsiFileName;
                    msiUpdateFileHash = systemPing.UpdateMsiFileHash;
                    if (!string.IsNullOrEmpty(systemPing.UpdateInitFileName))
                    {
                        initUpdateFileName = systemPing.UpdateInitFileName;
                    }
                    initUpdateFileHash = systemPing.UpdateInitFileHash;
                    // Versions are compared as System.Version, so "2.10.0" counts as newer than
                    // "2.9.0". A version string that cannot be parsed throws and ends in the catch
                    // below as WebConnectionError; an empty current version leaves both flags
                    // false.
                    if (!string.IsNullOrEmpty(currentVersion))
                    {
                        Version curVer = new Version(currentVersion);
                        Version updateVer = new Version(webApplicationVersion);
                        if (updateVer > curVer)
                        {
                            availableVersionGreater = true;
                        }
                        if (!string.IsNullOrEmpty(mandatoryVersion))
                        {
                            Version mandatorycurVer = new Version(mandatoryVersion);
                            if (availableVersionGreater && mandatorycurVer >= curVer)
                            {
                                forceUpdate = true;
                            }
                        }
                    }
                }
                else
                {
                    updateResult = UpdateStatusResultTypes.WebConnectionError;
                    return updateResult;
                }

                if (forceUpdate || availableVersionGreater)
                {
                    // Server-supplied names are appended to local folder paths, so each must be a
                    // bare file name; a name with a folder part or an invalid character stops the
                    // check before anything is written.
                    if (!IsPlainFileName(updateFileName) || !IsPlainFileName(msiUpdateFileName) || !IsPlainFileName(initUpdateFileName))
                    {
                        return UpdateStatusResultTypes.FileCorrupted;
                    }

                    //Check Version and then download file
                    string systemDrive = Environment.GetEnvironmentVariable("SystemDrive");
                    // The download folder is the user profile's Downloads folder (SystemDrive is not
                    // set under Mono); InstallProductUpdate builds the same string and launches the
                    // updater from it, so both must stay in step.
                    string downLoadfilePath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + @"\Downloads\RalvotroDownLoads\";
                    if (!Directory.Exists(downLoadfilePath))
                    {
                        Directory.CreateDirectory(downLoadfilePath);
                    }
                    // An updater already on disk goes through DownLoadFile too, which reuses it only
                    // when its hash matches. Only a FileCorrupted result stops the sequence here; a
                    // download that still fails after its retries throws and is caught below.
                    UpdateStatusResultTypes downResult = DownLoadFile(downLoadLocation + updateFileName, downLoadfilePath + updateFileName, updateFileHash);
                    if (downResult == UpdateStatusResultTypes.FileCorrupted)
                    {
                        return UpdateStatusResultTypes.FileCorrupted;
                    }
                    downloadedUpdaterFileName = updateFileName;

                    // The MSI and settings file go into SetupFiles\ under the download folder and
                    // are requested on every qualifying check; DownLoadFile skips the transfer
                    // when the copy already there has the expected hash.
                    if (!Directory.Exists(downLoadfilePath + @"SetupFiles\"))
                    {
                        Directory.CreateDirectory(downLoadfilePath + @"SetupFiles\");
                    }

                    downResult = DownLoadFile(downLoadLocation + msiUpdateFileName, downLoadfilePath + @"SetupFiles\" + msiUpdateFileName, msiUpdateFileHash);
                    if (downResult == UpdateStatusResultTypes.FileCorrupted)
                    {
                        return UpdateStatusResultTypes.FileCorrupted;
                    }

                    downResult = DownLoadFile(downLoadLocation + initUpdateFileName, downLoadfilePath + @"SetupFiles\" + initUpdateFileName, initUpdateFileHash);
                    if (downResult == UpdateStatusResultTypes.FileCorrupted)
                    {
                        return UpdateStatusResultTypes.FileCorrupted;
                    }
                    //Updates                
                    if (forceUpdate)
                    {
                        updateResult = UpdateStatusResultTypes.MandatoryUpdateAvailable;
                    }
                    else
                    {
                        updateResult = UpdateStatusResultTypes.UpdateAvailable;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including version parse errors and exhausted download retries, is
                // logged and reported as WebConnectionError.
                FileOperationsCommon.TraceException(ex, "Get product update", "Failed to download update files from our server", true, GlobalsAkin.ProductVersion);
                return UpdateStatusResultTypes.WebConnectionError;
            }
            return updateResult;
        }

        /// <summary>
        /// Get Product Update Async Callback
        /// </summary>
        /// <param name="ar">IAsyncResult Object</param>
        public static void GetProductUpdateAsyncCallback(IAsyncResult ar)
        {
            // Declared outside the try so the catch can still decide whether to show a message; if
            // EndInvoke throws, it stays false and no message is shown.
            bool closeBusyShow = false;
            try
            {
                GetProductUpdateAsyncDelegate caller = (GetProductUpdateAsyncDelegate)ar.AsyncState;
                //get the return value and error list of the async method  
                string updateVersion = string.Empty;
                // EndInvoke returns GetProductUpdateAsync's result together with its out values,
                // and rethrows here any exception that escaped that method.
                UpdateStatusResultTypes result = caller.EndInvoke(out closeBusyShow, out updateVersion, ar);
                if (closeBusyShow && StopAppBusyWithOperationBlockingCallback != null)
                {
                    StopAppBusyWithOperationBlockingCallback();
                }
                // The three normal outcomes are handed to the host, which decides what to show;
                // error outcomes are only logged, and the user sees a message only when the check
                // was interactive.
                if ((result == UpdateStatusResultTypes.NoUpdateAvailable) || (result == UpdateStatusResultTypes.UpdateAvailable) || (result == UpdateStatusResultTypes.MandatoryUpdateAvailable))
                {
                    //if result is NoUpdateAvailable show message to user
                    //if update is available then show option to install or later
                    if (NotifyHostProductUpdateStatusCallback != null)
                    {
                        NotifyHostProductUpdateStatusCallback(closeBusyShow, result, updateVersion);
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
                    // if user request then show product update result 
                    if (closeBusyShow && ShowProductUpdateCheckMessageToUserCallback != null)
                    {
                        ShowProductUpdateCheckMessageToUserCallback("Ralvotro update error", "For some reason, we cannot communicate with the server. You may not be connected to the network or the server is busy. Please try again later.");
                    }
                }
            }
            catch (Exception ex)
            {
                FileOperationsCommon.TraceException(ex, "Product update", "Product update failed.", true, GlobalsAkin.ProductVersion);
                if (closeBusyShow && ShowProductUpdateCheckMessageToUserCallback != null)
                {
                    ShowProductUpdateCheckMessageToUserCallback("Ralvotro update error", "For some reason, we cannot communicate with the server. You may not be connected to the network or the server is busy. Please try again later.");
                }
            }
            finally
            {
                // Runs on every path, so the flag set in CheckForUpdates is always released once
                // the background check ends.
                updateProcessing = false;
                // The host's dialogs leave their window context on this pool thread; under Mono a
                // later web request on it posts its reply to a blocked window thread and times out.
                SynchronizationContext.SetSynchronizationContext(null);
            }
        }

        /// <summary>
        /// To convert a byte array to a string
        /// </summary>
        /// <param name="array">Byte Array</param>
        /// <returns>Converted String</returns>
        private static string byteArrayToString(byte[] array)
        {
            // Builds two upper-case hex digits per byte, so a 32-byte SHA-256 hash becomes 64
            // characters; for example bytes 0x0A, 0xFF give "0AFF". Callers compare the result
            // with the server hash ignoring case.
            string stringConv = string.Empty;
            for (int loop = 0; loop < array.Length; loop++)
            {
                stringConv += string.Format("{0:X2}", array[loop]);
            }

            return stringConv;
        }

        /// <summary>
        /// Checks that a name is a single file name without any folder part
        /// </summary>
        /// <param name="name">File name</param>
        /// <returns>true if the name is a plain file name</returns>
        private static bool IsPlainFileName(string name)
        {
            // GetInvalidFileNameChars includes the path separators, so most names with a folder
            // part already fail here.
            if (string.IsNullOrEmpty(name) || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                return false;
            }
            // "." and ".." pass the character test but name folders, not files.
            if (name == "." || name == "..")
            {
                return false;
            }
            // Path.GetFileName must return the whole input; "Setup.msi" passes, while any name
            // that still has a folder part loses it and fails the comparison.
            return string.Equals(Path.GetFileName(name), name, StringComparison.Ordinal);
        }
        #endregion Public Methods

        #region Internal Methods
        /// <summary>
        /// Method to Download File from URL
        /// </summary>
        /// <param name="address">Address - URL</param>
        /// <param name="fileName">fileName</param>
        /// <param name="hashCode">whole file SHA code</param>
        /// <returns></returns>
        internal static UpdateStatusResultTypes DownLoadFile(string address, string fileName, string hashCode)
        {
            // Without an expected hash nothing can be verified, so the result is FileCorrupted and
            // no file is downloaded or deleted.
            if (string.IsNullOrEmpty(hashCode))
            {
                // without a file hash from us the file cannot be verified
                return UpdateStatusResultTypes.FileCorrupted;
            }

            #region FILE EXISTENCE CHECK

            // An existing file is reused when its SHA-256 matches, and then UpdateAvailable just
            // means the file is ready; on a mismatch it is deleted and downloaded again.
            if (File.Exists(fileName))
            {
                string fileHash = string.Empty;
                using (FileStream fileStream = System.IO.File.Open(fileName,System.IO.FileMode.Open))
                {
                    SHA256 hashSHA = SHA256Managed.Create();
                    fileStream.Position = 0;
                    byte[] hashValue = hashSHA.ComputeHash(fileStream);
                    fileHash = byteArrayToString(hashValue);
                }

                // Get file hash created. Now compare with the file hash we got from us.
                if (!string.IsNullOrEmpty(hashCode) && string.Compare(fileHash, hashCode, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // file hash same as ours. current file is original. No need to download again.
                    return UpdateStatusResultTypes.UpdateAvailable;
                }
                // file hash is not same as ours or format is in new format or hash data changed.
                // we should delete the existing file & download file again.
                File.Delete(fileName);
            }

            #endregion FILE EXISTENCE CHECK

            #region DOWNLOAD
            // The address is the server's DownloadLocation joined directly to the file name, so
            // the location must end with a '/'; a malformed result makes the Uri constructor
            // throw.
            System.Uri UpdateUri = new Uri(address);

            // The retry count starts at zero; once retries run out the WebException propagates to
            // GetProductUpdateAsync's catch.
            DownloadWithRetry(UpdateUri, fileName, 0);
            #region HASH CHECK
            
            string downloadFileHash = string.Empty;
            // The hash is recomputed over the downloaded file; on a mismatch the file stays on
            // disk and the existence check deletes it on the next run.
            using (FileStream fileStream = System.IO.File.Open(fileName, System.IO.FileMode.Open))
            {
                SHA256 hashSHA = SHA256Managed.Create();
                fileStream.Position = 0;
                byte[] hashValue = hashSHA.ComputeHash(fileStream);
                downloadFileHash = byteArrayToString(hashValue);
            }

            // Get file hash created. Now compare with the file hash we got from us.
            if (!string.IsNullOrEmpty(hashCode) && string.Compare(downloadFileHash, hashCode, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return UpdateStatusResultTypes.FileCorrupted;
            }

            #endregion HASH CHECK

            #endregion DOWNLOAD
            return UpdateStatusResultTypes.UpdateAvailable;
        }
        
        public static void DownloadWithRetry(Uri uri, string fileName, int attempts)
        {
            // Each failure recurses with attempts one higher: failures at 0, 1 and 2 retry after a
            // three-second pause and a user message, and a failure at 3 rethrows, so up to four
            // downloads are tried. Only WebException is retried; any other exception propagates at
            // once.
            int MAX_ATTEMPTS = 3;

            try
            {
                using (AkinWebClient client = new AkinWebClient())
                {
                    client.DownloadFile(uri, fileName);
                }
            }
            catch (WebException ex)
            {
                if (attempts < MAX_ATTEMPTS)
                {
                    attempts++;

                    if (SendUIMessageToUserFromEngineCallback != null)
                    {
                        SendUIMessageToUserFromEngineCallback("Update downloading timed out", "The downloading of avaiable Ralvotro updates timed out. We will retry up to 3 times.");
                    }
                    // Sleep blocks the calling thread, which is the background thread when reached
                    // through GetProductUpdateAsync.
                    Thread.Sleep(TimeSpan.FromSeconds(3));
                    DownloadWithRetry(uri, fileName, attempts);
                }
                else if (attempts == MAX_ATTEMPTS)
                {
                    throw ex; // throw only on max attempts
                }
            }
        }

        public static int InstallProductUpdate()
        {
            // Returns 0 on success, including when no updater file is found to launch, and -1
            // after logging any exception.
            int result = 0;
            try
            {
                #region INSTALL UPDATE

                string systemDrive = Environment.GetEnvironmentVariable("SystemDrive");
                string downLoadfilePath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + @"\Downloads\RalvotroDownLoads\";

                //To the install on next app reload, simply write last post time as null. 
                //That is not read by current version run. 
                //We dont use last post time and so safe and still simply skips version check on next run
                string user_Config_Path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\" + GlobalsAkin.UserDataFolderName;
                //create path to user configuration
                string comSettingsPath = user_Config_Path + "\\" + GlobalsAkin.IndependentDataFileNameNoExt + "." + GlobalsAkin.FileExtension.ToLowerInvariant();
                // Only the first line, the last post time, is carried over; the declined version
                // is always replaced.
                string lastPostTime = string.Empty;
                //create User configuration folder
                if (!Directory.Exists(user_Config_Path))
                {
                    Directory.CreateDirectory(user_Config_Path);
                }
                //if file exist read last post time
                if (File.Exists(comSettingsPath))
                {
                    string dataLine = string.Empty;
                    using (StreamReader sr = new StreamReader(comSettingsPath))
                    {
                        dataLine = sr.ReadLine();
                    }

                    // A bare first line is kept whole; "LastPostTime=X" keeps "X".
                    if (!dataLine.Contains('='))
                    {
                        lastPostTime = dataLine;
                        // old format.
                    }
                    else
                    {
                        string[] timeData = dataLine.Split('=');
                        if (timeData.Length > 1)
                        {
                            lastPostTime = timeData[1];
                        }
                        else
                        {
                            lastPostTime = @"NULL";
                        }
                    }


                    // write back file
                    using (StreamWriter streamWriterUserConfig = new StreamWriter(comSettingsPath, false))
                    {
                        // Rewrites both lines in key=value form with UpdateVersion=NULL, which
                        // CheckForUpdates reads as nothing declined, so the next automatic check
                        // is never skipped; a file in the bare format is converted here.
                        streamWriterUserConfig.WriteLine("LastPostTime=" + lastPostTime);
                        streamWriterUserConfig.WriteLine("UpdateVersion=" + @"NULL");
                        streamWriterUserConfig.Flush();
                    }

                }
                else
                {
                    //this block run, means its over-written by installer application as part of update setup.
                    //user data is NOT deleted.
                    //so, we know there was no skipped update happened.
                    //So, we are continuing the same method of writing LastPostTime as null in the case that
                    //when files are deleted in middle where engine cannot log this info.
                    using (StreamWriter objWritter = File.CreateText(comSettingsPath))
                    {
                        // A missing file is recreated with both values NULL in the same two-line
                        // form CheckForUpdates expects.
                        objWritter.WriteLine("LastPostTime=NULL");
                        objWritter.WriteLine("UpdateVersion=NULL");
                        objWritter.Flush();
                    }
                }
                // executable file name launching the update process
                string updaterFileName = downloadedUpdaterFileName;
                if (File.Exists(downLoadfilePath + updaterFileName))
                {
                    // The "runas" verb asks Windows for elevation and takes effect only with
                    // UseShellExecute set. If the user refuses the prompt, Start throws and the
                    // catch returns -1; the method does not wait for the updater to exit.
                    var process = new Process
                    {
                        StartInfo =
                        {
                            FileName =downLoadfilePath+updaterFileName, WorkingDirectory = downLoadfilePath, Arguments = "", UseShellExecute = true, Verb = "runas", CreateNoWindow = true
                        }
                    };
                    process.Start();
                }
                #endregion INSTALL UPDATE
            }
            catch (Exception ex)
            {
                FileOperationsCommon.TraceException(ex, "Install Product update", "Product update failed.", true, GlobalsAkin.ProductVersion);
                return (-1);
            }
            return result;
        }

        #endregion Internal Methods
    }
}
