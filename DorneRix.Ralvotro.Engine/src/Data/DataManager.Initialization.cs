/*
 * Starts the data manager and loads what the engine needs before it can run. A product activation
 * check can end startup at once. Otherwise the code decides whether to deploy a fresh database: it
 * does so when no .dat or .tmp data file exists, when an unlock forces a rebuild, or when the
 * startup error log asks for one. It then applies first-run folder settings and the startup
 * shortcut, reads test mode, the active database and the general settings, and branches by host
 * type. UI-driven hosts build an ordered list of watched directories, load all items and search
 * indexes, start one file watcher per slot, and start the keyword repair timer. Other hosts take
 * the service-driven path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Globalization;
using System.IO;
using System.Management;
using System.Threading;
using System.Timers;
using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.Engine.Data.FileSystem;
using DorneRix.Ralvotro.Engine.SearchIndexes;
using DorneRix.Ralvotro.WCFSharedContracts;
using DorneRix.Ralvotro.CommonOperationsAndControls;
using DorneRix.Transformers;

namespace DorneRix.Ralvotro.Engine.Data
{
    public sealed partial class DataManager
    {
        #region Public Methods
        /// <summary>
        /// Called in the Engine Host Application to initialize the data manager. Code checks the product activation before continuing.
        /// </summary>
        /// <returns></returns>
       public DataInitializationResult InitializeDataManager()
        {

            // This result object is returned only when the activation check fails; otherwise the
            // caller gets the result built by the UI-driven or service-driven initializer.
            var result = new DataInitializationResult();
            
            #region Check activation

            // The check runs only when a status code is stored; with none present, startup goes on
            // to the database steps.
            if (!string.IsNullOrEmpty(StatCode_K))
            {
                // The stored code is turned back through the GlobalsAkin inversion delegate before
                // it is compared.
                string originalCode = GlobalsAkin.InvertString_K.Invoke(StatCode_K);

                // The comparison is ordinal and ignores case, so "nog" followed by ClassId matches
                // as well. On a match, shutdownAppEarly is set in addition to the result flag, so
                // any code that reads that field also sees the failed activation.
                if (string.Compare(originalCode, "NOG" + ClassId, StringComparison.OrdinalIgnoreCase)==0)
                {
                    result.ShutDownEarly = true;
                    result.Messages.Add("Invalid product activation!");
                    shutdownAppEarly = true;
                    return result;
                }
            }

            #endregion

            #region Initial setup and rebuild code

            // The database counts as present if the .dat file exists or, failing that, the .tmp
            // file exists.
            var databaseFileExists = File.Exists(infoObjectsFileName + ".dat");
            // An unlock forces a rebuild, and that also sends control to the else branch below, so
            // the startup error log is not read on that run.
            if (GlobalsAkin.JustUnlocked) GlobalsAkin.RebuildRequired = true;

            if (!databaseFileExists)
            {
                databaseFileExists = File.Exists(infoObjectsFileName + ".tmp");
            }

            var freshDb = false;
            
            // The startup error log is read only when no rebuild is already required, because the
            // log can only add a rebuild request.
            if (!GlobalsAkin.RebuildRequired)
            {
                //check for a startup error log which indicates we need to rebuild the db
                var fileToCheck = GlobalsAkin.AkinDataDirectoryPath + "\\" + GlobalsAkin.StartupErrorLogFileName;

                if (File.Exists(fileToCheck))
                {
                    // Opened read-only; the reader and stream are disposed when the using blocks
                    // end.
                    using (var fs = new FileStream(fileToCheck, FileMode.Open, FileAccess.Read))
                    using (var sr = new StreamReader(fs))
                    {
                        string read = sr.ReadToEnd();
                        fs.Close();

                        // Only the exact marker text "RebuildAtNextStart=TRUE;" requests a
                        // rebuild; an empty log or any other content leaves the flag unchanged.
                        if (!string.IsNullOrEmpty(read) && read.Contains("RebuildAtNextStart=TRUE;"))
                        {
                            GlobalsAkin.RebuildRequired = true;
                        }

                        // The log is deleted whatever it contains, so a rebuild request is acted
                        // on at one start only.
                        File.Delete(fileToCheck);

                        //inform user of necessity in case they power off before ui makes it to the first item sync
                        if (GlobalsAkin.RebuildRequired && SendUIMessageToUserCallback != null)
                        {
                            // The user is told only when a rebuild was requested and a UI message
                            // callback is registered; in every other case the rebuild goes ahead
                            // silently.
                            SendUIMessageToUserCallback("Rebuild of Data File Required", "One of the main data files needs to be re-built. This means AKIN will need to quickly re-index your items. You can continue to use AKIN during this process, but all your items may not show up immediately until indexing is complete.");
                        }
                    }
                }
            }
            else if (File.Exists(infoObjectsFileName + ".dat") || File.Exists(infoObjectsFileName + ".tmp"))
            {                
                // When a rebuild is forced and old data files exist, OLCONTDMP.akn is deleted and
                // the user is told. Both steps happen only if a UI message callback is set; with
                // no callback, the file is left in place.
                if (SendUIMessageToUserCallback != null)
                {
                    if (File.Exists(GlobalsAkin.AkinDataDirectoryPath + "\\OLCONTDMP.akn"))
                    {
                        File.Delete(GlobalsAkin.AkinDataDirectoryPath + "\\OLCONTDMP.akn");
                    }

                    SendUIMessageToUserCallback("Rebuilding Database Indexes", "A rebuild of the scanned item indexes including the email cache has been indicated. We will drop and rebuild the database and re-scan your system.");
                }
            }

            // for an initial run or a rebuild deploy the database
            if (!databaseFileExists || GlobalsAkin.RebuildRequired)
            {
                // Deployment runs with the default connection string active, whichever database
                // was active before.
                activeDbConnString = defaultDbConnStr;

                DeployAkinDatabase();

                // freshDb stops the persisted active database name from being applied further
                // down, because a newly deployed database has not yet chosen one.
                freshDb = true;
            }

            // This runs on a true first run only, meaning neither data file existed. A rebuild on
            // an existing install does not enter here.
            if (!databaseFileExists && EngineManager.Instance.HostType == EngineHostTypes.WindowsClient && CreateShortCutCallback != null)
            {
                var currentUserApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                // The shortcut goes in the current user's Startup folder under the roaming
                // application data path.
                var shortcutLocation = currentUserApplicationData + "\\Microsoft\\Windows\\Start Menu\\Programs\\Startup\\Akin.lnk";

                // only create this shortcut once
                if (!File.Exists(shortcutLocation) && CreateShortCutCallback != null)
                {
                    CreateShortCutCallback( shortcutLocation);
                }

                // On a system drive other than C:, the six stored folder settings are overwritten
                // with the paths Windows reports for this user. InitializeUIDrivenEngineData then
                // reads these same settings back by their secondary keys.
                if (systemDrive != "C:")
                {                    
                    var myDocumentsDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    var desktopDir = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    var myMusicDir = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
                    var myPicturesDir = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                    var myVideosDir = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
                    // Favorites uses a GlobalsAkin helper that also takes the profile folder name
                    // "Favorites"; the other five folders come straight from
                    // Environment.GetFolderPath.
                    var myFavorites = GlobalsAkin.GetFolderPathOrProfileFolder(Environment.SpecialFolder.Favorites, "Favorites");

                    // Each lookup finds the setting by its secondary key. The setting is then
                    // written back with the resolved path, one call per folder.
                    DatabaseSetting setting = GetDatabaseSettingHavingValueOrSecondaryKey("FileDirectoryToWatch", null, "My Documents");
                    setting.Value = myDocumentsDir;
                    WriteDatabaseSettingForSpecificValue(setting, myDocumentsDir);

                    setting = GetDatabaseSettingHavingValueOrSecondaryKey("FileDirectoryToWatch", null, "Desktop");
                    setting.Value = desktopDir;
                    WriteDatabaseSettingForSpecificValue(setting, desktopDir);

                    setting = GetDatabaseSettingHavingValueOrSecondaryKey("FileDirectoryToWatch", null, "MyMusic");
                    setting.Value = myMusicDir;
                    WriteDatabaseSettingForSpecificValue(setting, myMusicDir);

                    setting = GetDatabaseSettingHavingValueOrSecondaryKey("FileDirectoryToWatch", null, "MyPictures");
                    setting.Value = myPicturesDir;
                    WriteDatabaseSettingForSpecificValue(setting, myPicturesDir);

                    setting = GetDatabaseSettingHavingValueOrSecondaryKey("FileDirectoryToWatch", null, "MyVideos");
                    setting.Value = myVideosDir;
                    WriteDatabaseSettingForSpecificValue(setting, myVideosDir);

                    setting = GetDatabaseSettingHavingValueOrSecondaryKey("IEFavoritesDirectory", null, "FavoritesDir");
                    setting.Value = myFavorites;
                    WriteDatabaseSettingForSpecificValue(setting, myFavorites);
                }
            }

            // This runs on every start, not just the first. When the AddToStartup flag is set on a
            // Windows client, the shortcut is recreated if it has gone missing; a shortcut already
            // made by the first-run block is left alone.
            if (GlobalsAkin.AddToStartup  && EngineManager.Instance.HostType == EngineHostTypes.WindowsClient )
            {
                var currentUserApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                var shortcutLocation = currentUserApplicationData + "\\Microsoft\\Windows\\Start Menu\\Programs\\Startup\\Akin.lnk";

                // only create this shortcut once
                if (!File.Exists(shortcutLocation) && CreateShortCutCallback != null)
                {
                    CreateShortCutCallback( shortcutLocation);
                }
            }


            // Only the first IsInTestMode setting counts. ToList()[0] throws if the database holds
            // no such setting.
            var testModeSettings = GetDatabaseSettingsForKey("IsInTestMode");
            var isInTestMode = testModeSettings.ToList()[0];

            // The comparison is exact and case-sensitive, so "true" or "True" leaves test mode
            // off. In test mode, the UI-driven path appends \AkinTestContent to the My Documents
            // directory.
            if (isInTestMode.Value == "TRUE")
            {
                useTestFileScanSubDirectory = true;
            }

            // set the active database name from the persisted managed database settings
            if (!freshDb && SetActiveDatabaseNameCallback != null)
            {
                // The first setting under ManagedDbSettingKey that is marked active names the
                // database, and break ignores any later active entries. If none is active, the
                // callback is never called.
                var persistedDatabaseSettings = GetDatabaseSettingsForKey(ManagedDbSettingKey);

                foreach (var settingCondition in persistedDatabaseSettings)
                {
                    if (settingCondition.IsActive)
                    {
                        SetActiveDatabaseNameCallback(settingCondition.Value);
                        break;
                    }
                }
            }
            
            // reset content settings after unlocking
            if (GlobalsAkin.JustUnlocked)
            {
                // After an unlock, the content options are reset: all accounts, deleted email
                // items, a maximum email count of 0, and all OneNote content. An email cache
                // rebuild is also flagged, and everything is saved together.
                WriteDatabaseSettingValueToKey("FuzzyContentAllAccounts", "TRUE");
                WriteDatabaseSettingValueToKey("FuzzyContentDeletedEmailItems", "TRUE");
                WriteDatabaseSettingValueToKey("FuzzyContentMaxNumEmails", "0");
                WriteDatabaseSettingValueToKey("FuzzyContentIndexAllOneNote", "TRUE");
                WriteDatabaseSettingValueToKey("RebuildEmailCacheFileRequired", "TRUE");

                SaveDatabaseSettings();

                // The flag is cleared only after both of its uses, the forced rebuild and the
                // settings reset, so each happens once per unlock.
                GlobalsAkin.JustUnlocked = false;
            }
            #endregion

            #region Load Service started scan parameters and load all roaming and devicesettings
            DatabaseSetting keyValueSetting = null;

            // This lookup can return null, so it is checked. The sync subfolders are created only
            // when SyncDir has a non-empty value.
            keyValueSetting = instance.GetFirstDatabaseSettingsForKey("SyncDir");

            if (keyValueSetting != null)
            {
                SyncDir = keyValueSetting.Value;                
                
                if (!string.IsNullOrEmpty(SyncDir))
                {
                    InitializeSyncDirSubDirectories();
                }
            }

            // The lookups below dereference the setting with no null check, so each key must exist
            // in the database or startup throws.
            keyValueSetting = Instance.GetDatabaseSettingHavingValueOrSecondaryKey("FlingDragTicksThreshold", null, null);

            // The value is parsed in seconds with the invariant culture, so the decimal point must
            // be a dot. For example, "0.5" gives TimeSpan.FromSeconds(0.5).Ticks = 5,000,000
            // ticks.
            double timerIntervalValue = Convert.ToDouble(keyValueSetting.Value, CultureInfo.InvariantCulture);
            GlobalsAkin.FlingDragTicksThreshold = TimeSpan.FromSeconds(timerIntervalValue).Ticks;

            keyValueSetting = Instance.GetDatabaseSettingHavingValueOrSecondaryKey("PreviewWebPages", null, null);
            // Convert.ToBoolean accepts "True" or "False" in any case, returns false for a null
            // string, and throws FormatException for any other text.
            GlobalsAkin.PreviewWebPages = Convert.ToBoolean(keyValueSetting.Value);

            // AutoStartOutlook is read from settings only on the Windows client; every other host
            // type forces it off.
            if (EngineManager.Instance.HostType == EngineHostTypes.WindowsClient)
            {
                keyValueSetting = Instance.GetDatabaseSettingHavingValueOrSecondaryKey("AutoStartOutlook", null, null);
                GlobalsAkin.AutoStartOutlook = Convert.ToBoolean(keyValueSetting.Value);
            }
            else
            {
                GlobalsAkin.AutoStartOutlook = false;
            }

            // These three host types take the UI-driven path, and every other host type goes to
            // the service-driven one. Either way, that method's result becomes this method's
            // result.
            if (EngineManager.Instance.HostType == EngineHostTypes.WindowsClient ||
                    EngineManager.Instance.HostType == EngineHostTypes.GenericUIApp || 
                    EngineManager.Instance.HostType == EngineHostTypes.WebServiceWithUI)
            {
                return InitializeUIDrivenEngineData();
            }
            else
            {
                return InitializeServiceDrivenEngineData();
            }
            #endregion
        } 


        /// <summary>
        /// Builds SyncDir\GDTData, then a folder named for this machine, then the Search, Commands,
        /// Contacts, Tasks, Notes, Events, Chrome and IExplorer subfolders. Each folder is created
        /// only if missing. The first creation that fails is traced and ends the method, so every
        /// folder after it is left uncreated. No exception reaches the caller.
        /// </summary>
        private void InitializeSyncDirSubDirectories()
        {
            // An empty or null SyncDir makes the whole method a no-op.
            if (!string.IsNullOrEmpty(SyncDir))
            {
                var path = SyncDir + "\\GDTData";

                if (!Directory.Exists(path))
                {
                    try
                    {
                        Directory.CreateDirectory(path);
                    }
                    catch (Exception ex)
                    {
                        FileOperationsCommon.TraceException(ex, MethodBase.GetCurrentMethod().Name,
                        "Trying to create directory: " + path, true, GlobalsAkin.ProductVersion);

                        return;
                    }
                }

                // Naming the folder by Environment.MachineName gives two machines that use the
                // same SyncDir separate folders under GDTData.
                var fullPathWithMachineName = SyncDir + "\\GDTData\\" + Environment.MachineName;

                if (!Directory.Exists(fullPathWithMachineName))
                {
                    try
                    {
                        Directory.CreateDirectory(fullPathWithMachineName);
                    }
                    catch (Exception ex)
                    {
                        FileOperationsCommon.TraceException(ex, MethodBase.GetCurrentMethod().Name,
                        "Trying to create directory: " + fullPathWithMachineName, true, GlobalsAkin.ProductVersion);

                        // Stopping here is required, because every remaining subfolder sits inside
                        // this machine folder.
                        return;
                    }
                }

                var searchIndexPath = fullPathWithMachineName + "\\Search";
                if (!Directory.Exists(searchIndexPath))
                {
                    try
                    {
                        Directory.CreateDirectory(searchIndexPath);
                    }
                    catch (Exception ex)
                    {
                        FileOperationsCommon.TraceException(ex, MethodBase.GetCurrentMethod().Name,
                        "Trying to create directory: " + searchIndexPath, true, GlobalsAkin.ProductVersion);

                        return;
                    }
                }
                
                var commandIndexPath = fullPathWithMachineName + "\\Commands";
                if (!Directory.Exists(commandIndexPath))
                {
                    try
                    {
                        Directory.CreateDirectory(commandIndexPath);
                    }
                    catch (Exception ex)
                    {
                        FileOperationsCommon.TraceException(ex, MethodBase.GetCurrentMethod().Name,
                        "Trying to create directory: " + commandIndexPath, true, GlobalsAkin.ProductVersion);

                        return;
                    }
                }
                                
                var contactsIndexPath = fullPathWithMachineName + "\\Contacts";
                if (!Directory.Exists(contactsIndexPath))
                {
                    try
                    {
                        Directory.CreateDirectory(contactsIndexPath);
                    }
                    catch (Exception ex)
                    {
                        FileOperationsCommon.TraceException(ex, MethodBase.GetCurrentMethod().Name,
                        "Trying to create directory: " + contactsIndexPath, true, GlobalsAkin.ProductVersion);

                        return;
                    }
                }
                                
                var tasksIndexPath = fullPathWithMachineName + "\\Tasks";
                if (!Directory.Exists(tasksIndexPath))
                {
                    try
                    {
                        Directory.CreateDirectory(tasksIndexPath);
                    }
                    catch (Exception ex)
                    {
                        FileOperationsCommon.TraceException(ex, MethodBase.GetCurrentMethod().Name,
                        "Trying to create directory: " + tasksIndexPath, true, GlobalsAkin.ProductVersion);

                        return;
                    }
                }

                var notesIndexPath = fullPathWithMachineName + "\\Notes";
                if (!Directory.Exists(notesIndexPath))
                {
                    try
                    {
                        Directory.CreateDirectory(notesIndexPath);
                    }
                    catch (Exception ex)
                    {
                        FileOperationsCommon.TraceException(ex, MethodBase.GetCurrentMethod().Name,
                        "Trying to create directory: " + notesIndexPath, true, GlobalsAkin.ProductVersion);

                        return;
                    }
                }

                var eventIndexPath = fullPathWithMachineName + "\\Events";
                if (!Directory.Exists(eventIndexPath))
                {
                    try
                    {
                        Directory.CreateDirectory(eventIndexPath);
                    }
                    catch (Exception ex)
                    {
                        FileOperationsCommon.TraceException(ex, MethodBase.GetCurrentMethod().Name,
                        "Trying to create directory: " + eventIndexPath, true, GlobalsAkin.ProductVersion);

                        return;
                    }
                }

                var chromeIndexPath = fullPathWithMachineName + "\\Chrome";
                if (!Directory.Exists(chromeIndexPath))
                {
                    try
                    {
                        Directory.CreateDirectory(chromeIndexPath);
                    }
                    catch (Exception ex)
                    {
                        FileOperationsCommon.TraceException(ex, MethodBase.GetCurrentMethod().Name,
                        "Trying to create directory: " + chromeIndexPath, true, GlobalsAkin.ProductVersion);

                        return;
                    }
                }

                var ieIndexPath = fullPathWithMachineName + "\\IExplorer";
                if (!Directory.Exists(ieIndexPath))
                {
                    try
                    {
                        Directory.CreateDirectory(ieIndexPath);
                    }
                    catch (Exception ex)
                    {
                        FileOperationsCommon.TraceException(ex, MethodBase.GetCurrentMethod().Name,
                        "Trying to create directory: " + ieIndexPath, true, GlobalsAkin.ProductVersion);

                        return;
                    }
                }
            }
        }

        /// <summary>
        /// On saved data nothing has created the search indexes yet: the files the last save
        /// wrote are loaded, or the indexes are rebuilt from the data in memory.
        /// </summary>
        private void InitializeSearchIndexesOfLoadedData()
        {
            // This step is skipped when the search indexes were already set up elsewhere during
            // startup.
            if (!SearchIndexManager.Initialized)
            {
                SearchIndexManager.InitializeSearchIndexes(true, false);
            }
        }

        /// <summary>
        /// Reads the scan and content-index settings, then builds monitoredFileDirectories. The
        /// list always gets exactly ten slots, in this order: My Documents, Desktop, Music,
        /// Pictures, Videos, OptDir6 to OptDir9, and Favorites. An unselected folder still takes
        /// its slot as an empty string. The slot index is passed to each file watcher, so
        /// reordering or skipping a slot would change which watcher index maps to which folder.
        /// </summary>
        private DataInitializationResult InitializeUIDrivenEngineData()
        {
            var result = new DataInitializationResult();

            DatabaseSetting dbSetting = null;
            var userName = Environment.UserName;
            
            #region Load Directory Settings into Memory in all communication related Singletons
            
            // This replaces the field's previous list. The capacity of 3 is only a starting size;
            // the list grows to ten.
            monitoredFileDirectories = new List<string>(3);
            List<string> fuzzyContentDirectories = new List<string>(3);

            // FILE DATA DIRECTORIES

            // MY DOCUMENTS
            bool shouldCheckMyDocumentsDir = false;
            // The value is used without a null check, unlike the SyncDir lookup, so every one of
            // these keys must exist in the database.
            dbSetting = Instance.GetFirstDatabaseSettingsForKey("MyDocumentsScanSelected");

            // This single flag decides whether all five personal folders are watched, not just My
            // Documents.
            shouldCheckMyDocumentsDir = Convert.ToBoolean(dbSetting.Value);

            // IE FAVORITES
            bool shouldCheckIEFavDir = false;
            dbSetting = Instance.GetFirstDatabaseSettingsForKey("IExplorerScanSelected");

            shouldCheckIEFavDir = Convert.ToBoolean(dbSetting.Value);

            // OPTDIR6
            bool shouldCheckOptDir6 = false;
            dbSetting = Instance.GetFirstDatabaseSettingsForKey("OptDir6ScanSelected");
           
            shouldCheckOptDir6 = Convert.ToBoolean(dbSetting.Value);

            // OPTDIR7
            bool shouldCheckOptDir7 = false;
            dbSetting = Instance.GetFirstDatabaseSettingsForKey("OptDir7ScanSelected");

            shouldCheckOptDir7 = Convert.ToBoolean(dbSetting.Value);

            // OPTDIR8
            bool shouldCheckOptDir8 = false;
            dbSetting = Instance.GetFirstDatabaseSettingsForKey("OptDir8ScanSelected");

            shouldCheckOptDir8 = Convert.ToBoolean(dbSetting.Value);

            // OPTDIR9
            bool shouldCheckOptDir9 = false;
            dbSetting = Instance.GetFirstDatabaseSettingsForKey("OptDir9ScanSelected");

            shouldCheckOptDir9 = Convert.ToBoolean(dbSetting.Value);

            dbSetting = Instance.GetFirstDatabaseSettingsForKey("FuzzyContentDetectProximity");

            // The stored setting says whether to detect proximity, and IgnoreProximity is its
            // negation: "TRUE" here gives IgnoreProximity = false.
            ContentIndexSettings.IgnoreProximity = !Convert.ToBoolean(dbSetting.Value);

            dbSetting = Instance.GetFirstDatabaseSettingsForKey("FuzzyContentIndexTopNTerms");

            // The value is parsed with the current culture and has no range check; non-numeric
            // text throws FormatException.
            ContentIndexSettings.LimitToTopNTerms = Convert.ToInt32(dbSetting.Value);

            dbSetting = Instance.GetFirstDatabaseSettingsForKey("FuzzyContentIndexTopNTermsEmail");

            ContentIndexSettings.LimitToTopNTermsEmail = Convert.ToInt32(dbSetting.Value);
            
            dbSetting = Instance.GetFirstDatabaseSettingsForKey("FuzzyContentExcelIndexTopNRows");

            ContentIndexSettings.LimitToTopNRowsExcel = Convert.ToInt32(dbSetting.Value);

            dbSetting = Instance.GetFirstDatabaseSettingsForKey("FuzzyContentIndexAllOneNote");

            ContentIndexSettings.GetAllOneNoteAndEvernoteContent = Convert.ToBoolean(dbSetting.Value);

            dbSetting = Instance.GetFirstDatabaseSettingsForKey("FuzzyContentIndexSubtitles");

            ContentIndexSettings.AllowSubTitles =  Convert.ToBoolean(dbSetting.Value);

            dbSetting = Instance.GetFirstDatabaseSettingsForKey("FuzzyContentIndexHeadings");

            ContentIndexSettings.AllowHeadings = Convert.ToBoolean(dbSetting.Value);

            dbSetting = Instance.GetFirstDatabaseSettingsForKey("FuzzyContentIndexHighlighted");

            ContentIndexSettings.AllowHighlighted = Convert.ToBoolean(dbSetting.Value);

            dbSetting = Instance.GetFirstDatabaseSettingsForKey("FuzzyContentIndexBold");

            ContentIndexSettings.AllowBold = Convert.ToBoolean(dbSetting.Value);

            dbSetting = Instance.GetFirstDatabaseSettingsForKey("FuzzyContentIndexItalic");

            ContentIndexSettings.AllowItalic = Convert.ToBoolean(dbSetting.Value);

            // Load My Documents
            dbSetting = GetDatabaseSettingHavingValueOrSecondaryKey("FileDirectoryToWatch", null, "My Documents");

            myDocumentsDir = dbSetting.Value.Replace("[UserName]", userName);

            if (useTestFileScanSubDirectory)
                myDocumentsDir += "\\AkinTestContent";

            // The global is given the adjusted path, so in test mode it includes the
            // \AkinTestContent suffix.
            GlobalsAkin.MyDocumentsDirectory = myDocumentsDir;

            bool shouldCheckFuzzyContentForMyDocsDir = false;

            // if it is NOT selected to scan do not monitor
            if (shouldCheckMyDocumentsDir)
            {
                monitoredFileDirectories.Add(myDocumentsDir);

                // The My Documents content flag is read only when the folders are watched, and it
                // also governs Desktop, Music, Pictures and Videos below.
                dbSetting = Instance.GetFirstDatabaseSettingsForKey("FuzzyContentMyDocsDir");

                shouldCheckFuzzyContentForMyDocsDir = Convert.ToBoolean(dbSetting.Value);

                if (shouldCheckFuzzyContentForMyDocsDir)
                {
                    fuzzyContentDirectories.Add(myDocumentsDir);
                }
            }
            else
            {
                // The empty string keeps this folder's slot, so later folders keep their index.
                monitoredFileDirectories.Add(string.Empty);
            }
            

            // DESKTOP DIR
            dbSetting = Instance.GetDatabaseSettingHavingValueOrSecondaryKey("FileDirectoryToWatch", null, "Desktop");

            string desktopDir = dbSetting.Value.Replace("[UserName]", userName);

            if (shouldCheckMyDocumentsDir)
            {
                monitoredFileDirectories.Add(desktopDir);

                if (shouldCheckFuzzyContentForMyDocsDir)
                {
                    fuzzyContentDirectories.Add(desktopDir);
                }
            }
            else
            {
                monitoredFileDirectories.Add(string.Empty);
            }
            

            // Load My Music
            dbSetting = Instance.GetDatabaseSettingHavingValueOrSecondaryKey("FileDirectoryToWatch", null, "MyMusic");

            string myMusicDir = dbSetting.Value.Replace("[UserName]", userName);

            if (shouldCheckMyDocumentsDir)
            {
                monitoredFileDirectories.Add(myMusicDir);

                if (shouldCheckFuzzyContentForMyDocsDir)
                {
                    fuzzyContentDirectories.Add(myMusicDir);
                }
            }
            else
            {
                monitoredFileDirectories.Add(string.Empty);
            }
            
            // Load My Pictures
            dbSetting = Instance.GetDatabaseSettingHavingValueOrSecondaryKey("FileDirectoryToWatch", null, "MyPictures");

            string myPicturesDir = dbSetting.Value.Replace("[UserName]", userName);

            if (shouldCheckMyDocumentsDir)
            {
                monitoredFileDirectories.Add(myPicturesDir);

                if (shouldCheckFuzzyContentForMyDocsDir)
                {
                    fuzzyContentDirectories.Add(myPicturesDir);
                }
            }
            else
            {
                monitoredFileDirectories.Add(string.Empty);
            }

            // Load My Videos
            dbSetting = Instance.GetDatabaseSettingHavingValueOrSecondaryKey("FileDirectoryToWatch", null, "MyVideos");

            string myVideosDir = dbSetting.Value.Replace("[UserName]", userName);

            if (shouldCheckMyDocumentsDir)
            {
                monitoredFileDirectories.Add(myVideosDir);

                if (shouldCheckFuzzyContentForMyDocsDir)
                {
                    fuzzyContentDirectories.Add(myVideosDir);
                }
            }
            else
            {
                monitoredFileDirectories.Add(string.Empty);
            }
            
            // Load Optional Directories By Checking Option
            dbSetting = Instance.GetDatabaseSettingHavingValueOrSecondaryKey("FileDirectoryToWatch", null, "OptDir6");

            // Optional directories are used exactly as stored, with no [UserName] replacement,
            // unlike the personal folders.
            string optDir6 = dbSetting.Value;

            // This is assigned only inside the selected branch and read only there, so it needs no
            // starting value.
            bool shouldCheckFuzzyContentForOptDir6;

            if (shouldCheckOptDir6)
            {
                monitoredFileDirectories.Add(optDir6);

                dbSetting = Instance.GetFirstDatabaseSettingsForKey("FuzzyContentOptDir6");

                shouldCheckFuzzyContentForOptDir6 = Convert.ToBoolean(dbSetting.Value);
                
                if (shouldCheckFuzzyContentForOptDir6)
                {
                    fuzzyContentDirectories.Add(optDir6);
                }
            }
            else
            {
                monitoredFileDirectories.Add(string.Empty);
            }

            dbSetting = Instance.GetDatabaseSettingHavingValueOrSecondaryKey("FileDirectoryToWatch", null, "OptDir7");

            string optDir7 = dbSetting.Value;

            bool shouldCheckFuzzyContentForOptDir7;

            if (shouldCheckOptDir7)
            {
                monitoredFileDirectories.Add(optDir7);

                dbSetting = Instance.GetFirstDatabaseSettingsForKey("FuzzyContentOptDir7");

                shouldCheckFuzzyContentForOptDir7 = Convert.ToBoolean(dbSetting.Value);

                if (shouldCheckFuzzyContentForOptDir7)
                {
                    fuzzyContentDirectories.Add(optDir7);
                }
            }
            else
            {
                monitoredFileDirectories.Add(string.Empty);
            }


            dbSetting = Instance.GetDatabaseSettingHavingValueOrSecondaryKey("FileDirectoryToWatch", null, "OptDir8");

            string optDir8 = dbSetting.Value;
            
            bool shouldCheckFuzzyContentForOptDir8;

            if (shouldCheckOptDir8)
            {
                monitoredFileDirectories.Add(optDir8);

                dbSetting = Instance.GetFirstDatabaseSettingsForKey("FuzzyContentOptDir8");

                shouldCheckFuzzyContentForOptDir8 = Convert.ToBoolean(dbSetting.Value);
                
                if (shouldCheckFuzzyContentForOptDir8)
                {
                    fuzzyContentDirectories.Add(optDir8);
                }
            }
            else
            {
                monitoredFileDirectories.Add(string.Empty);
            }

            dbSetting = Instance.GetDatabaseSettingHavingValueOrSecondaryKey("FileDirectoryToWatch", null, "OptDir9");

            string optDir9 = dbSetting.Value;
            
            bool shouldCheckFuzzyContentForOptDir9;

            if (shouldCheckOptDir9)
            {
                monitoredFileDirectories.Add(optDir9);

                dbSetting = Instance.GetFirstDatabaseSettingsForKey("FuzzyContentOptDir9");

                shouldCheckFuzzyContentForOptDir9 = Convert.ToBoolean(dbSetting.Value);
                
                if (shouldCheckFuzzyContentForOptDir9)
                {
                    fuzzyContentDirectories.Add(optDir9);
                }
            }
            else
            {
                monitoredFileDirectories.Add(string.Empty);
            }

            // Load IE Favorites External Persistence Directory For Persistence
            dbSetting = Instance.GetDatabaseSettingHavingValueOrSecondaryKey("IEFavoritesDirectory", null, "FavoritesDir");

            // Favorites has no content-index flag, so it is only watched and never added to the
            // content directories.
            string favoritesDir = dbSetting.Value.Replace("[UserName]", userName);
            
            if (shouldCheckIEFavDir)
            {
                monitoredFileDirectories.Add(favoritesDir);
            }
            else
            {
                monitoredFileDirectories.Add(string.Empty);
            }

            // if no local copy of outlook EXISTS DO NOT SCAN OR ATTEMPT TO SCAN
            if (!GlobalsAkin.OutlookInstallIsGood)
            {
                // Without a usable Outlook install, all six Outlook scan options are turned off
                // before any items are loaded.
                Instance.WriteDatabaseSettingValueToKey("OutlookContactsScanSelected", "FALSE");
                Instance.WriteDatabaseSettingValueToKey("OutlookTasksScanSelected", "FALSE");
                Instance.WriteDatabaseSettingValueToKey("OutlookNotesScanSelected", "FALSE");
                Instance.WriteDatabaseSettingValueToKey("OutlookCalendarScanSelected", "FALSE");
                Instance.WriteDatabaseSettingValueToKey("OutlookEmailScanSelected", "FALSE");
                Instance.WriteDatabaseSettingValueToKey("OutlookGALScanSelected", "FALSE");
            }

            #endregion

            #region Load All Objects Into Memory
            // load all objects into memory
            LoadAllInfoObjectsIntoMemory();
            // This must come after LoadAllInfoObjectsIntoMemory, because rebuilding the indexes
            // reads the items that were just loaded.
            InitializeSearchIndexesOfLoadedData();

            // The flag is set only after both the load and the index steps return; an exception in
            // either leaves it false.
            dataSuccessfullyLoadedIntoMemory = true;

            #endregion

            // The set of already-added files is in place before any watcher starts, so the first
            // file events can already be checked against it.
            FileOperations.FilesAlreadyAddedHashSet = GetFilesAlreadyAddedAsHashSet();

            for (int i = 0; i < monitoredFileDirectories.Count; i++)
            {
                // A watcher is started for every slot, empty ones included, and i is its slot
                // index, from 0 for My Documents to 9 for Favorites.
                FileOperations.StartFileSystemWatcher(monitoredFileDirectories.ToList()[i], i);
            }

            // Forward slashes become backslashes, so D:/Work/Docs is stored as D:\Work\Docs.
            FileOperations.FuzzyContentDirs = fuzzyContentDirectories.Select(d => d.Replace('/', '\\')).ToList();

            #region  Mail Stuff
            // Read and cache setting values for last outlook email
            if (!shutdownAppEarly)
            {
                // These reads are skipped when the activation check has flagged an early shutdown.
                // Each setting must exist, because [0] throws on an empty result.
                var lastOutlookEmailFolderRead = GetDatabaseSettingsForKey(SettingKeyLastOutlookEmailFolderRead);
                entryIdOfLastOutlookEmailFolderRead = lastOutlookEmailFolderRead.ToList()[0].Value;

                var lastOutlookEmailRead = GetDatabaseSettingsForKey(SettingKeyLastOutlookEmailRead);
                entryIdOfLastOutlookEmailRead = lastOutlookEmailRead.ToList()[0].Value;

                lastOutlookEmailRead = GetDatabaseSettingsForKey(SettingKeyLastOutlookEmailRead);
                entryIdOfLastOutlookEmailRead = lastOutlookEmailRead.ToList()[0].Value;

                var indexOfEmail = GetDatabaseSettingsForKey(SettingKeyIndexOfLastOutlookEmailRead);
                // The stored index is parsed as an Int32; non-numeric text throws FormatException.
                indexOfLastOutlookEmailRead = Convert.ToInt32(indexOfEmail.ToList()[0].Value);
            }

            #endregion

            #region keyword timer thread
            // The timer starts last, after the data is loaded. Its interval is in milliseconds, it
            // repeats by default, and Elapsed runs on a thread pool thread, so the handler can run
            // at the same time as other engine work.
            keywordRepairTimer = new System.Timers.Timer();
            keywordRepairTimer.Interval = KeywordRepairTimerInterval;
            keywordRepairTimer.Elapsed += keywordRepairTimer_Elapsed;
            keywordRepairTimer.Enabled = true;
            #endregion

            // A new result is returned, so ShutDownEarly is false and Messages is empty for every
            // UI-driven start that gets this far.
            return result;

        }

        #endregion

    }
}
