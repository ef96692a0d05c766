#region using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Collections;
using System.Data.SQLite;
using System.Security.Cryptography;
using System.Threading;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.ProcessManagement;
using DorneRix.Ralvotro.SearchMatch;
using DorneRix.Ralvotro.WCFSharedContracts;
using System.Timers;
using System.Windows.Forms;
using System.Data.SqlClient;
using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.Ralvotro.CommonOperationsAndControls;
using DorneRix.Ralvotro.Engine.SearchIndexes;
using DorneRix.Transformers;

#endregion using directives

namespace DorneRix.Ralvotro.Engine.Data
{
    /// <summary>
    /// This is the primary content repository for Akin. It is responsible for all reads and writes of user data, and it holds an in-memory cache of all user information.
    /// DataManager is a singleton.
    /// </summary>
    public sealed partial class DataManager
    {
        #region initialization

        /// <summary>
        /// Initializer for the engine for WCF/service-driven consumption
        /// </summary>
        private DataInitializationResult InitializeServiceDrivenEngineData()
        {
            DataInitializationResult initializationResult = new DataInitializationResult();
#if true
            string shellUserName = Environment.UserName;
#endif
            monitoredFileDirectories = new List<string>(3);
            List<string> fuzzyContentDirs = new List<string>(3);
            string myDocuments = GetSettingValueFromServiceSettings(EngineManager.Instance.ServiceScanSettings, "DirectoryScanner1");
            string desktop = GetSettingValueFromServiceSettings(EngineManager.Instance.ServiceScanSettings, "DirectoryScanner2");
            string myMusic = GetSettingValueFromServiceSettings(EngineManager.Instance.ServiceScanSettings, "DirectoryScanner3");
            string myPictures = GetSettingValueFromServiceSettings(EngineManager.Instance.ServiceScanSettings, "DirectoryScanner4");
            string myVideos = GetSettingValueFromServiceSettings(EngineManager.Instance.ServiceScanSettings, "DirectoryScanner5");
            string optDir6 = GetSettingValueFromServiceSettings(EngineManager.Instance.ServiceScanSettings, "DirectoryScanner6");
            string optDir7 = GetSettingValueFromServiceSettings(EngineManager.Instance.ServiceScanSettings, "DirectoryScanner7");
            string optDir8 = GetSettingValueFromServiceSettings(EngineManager.Instance.ServiceScanSettings, "DirectoryScanner8");
            string optDir9 = GetSettingValueFromServiceSettings(EngineManager.Instance.ServiceScanSettings, "DirectoryScanner9");
            string optDir10 = GetSettingValueFromServiceSettings(EngineManager.Instance.ServiceScanSettings, "DirectoryScanner10");

            string settingVal = null;
            bool optDir1FuzzyContentScan = false;
            settingVal = GetSettingValueFromServiceSettings(EngineManager.Instance.ServiceScanSettings, "FuzzyContentDirectoryScanner1");
            if (!String.IsNullOrEmpty(settingVal))
            {
                optDir1FuzzyContentScan = Convert.ToBoolean(settingVal);
            }
            bool optDir2FuzzyContentScan = false;
            settingVal = GetSettingValueFromServiceSettings(EngineManager.Instance.ServiceScanSettings, "FuzzyContentDirectoryScanner2");
            if (!String.IsNullOrEmpty(settingVal))
            {
                optDir2FuzzyContentScan = Convert.ToBoolean(settingVal);
            }

            bool optDir3FuzzyContentScan = false;
            settingVal = GetSettingValueFromServiceSettings(EngineManager.Instance.ServiceScanSettings, "FuzzyContentDirectoryScanner3");
            if (!String.IsNullOrEmpty(settingVal))
            {
                optDir3FuzzyContentScan = Convert.ToBoolean(settingVal);
            }

            bool optDir4FuzzyContentScan = false;
            settingVal = GetSettingValueFromServiceSettings(EngineManager.Instance.ServiceScanSettings, "FuzzyContentDirectoryScanner4");
            if (!String.IsNullOrEmpty(settingVal))
            {
                optDir4FuzzyContentScan = Convert.ToBoolean(settingVal);
            }

            bool optDir5FuzzyContentScan = false;
            settingVal = GetSettingValueFromServiceSettings(EngineManager.Instance.ServiceScanSettings, "FuzzyContentDirectoryScanner5");
            if (!String.IsNullOrEmpty(settingVal))
            {
                optDir5FuzzyContentScan = Convert.ToBoolean(settingVal);
            }
            bool optDir6FuzzyContentScan = false;
            settingVal = GetSettingValueFromServiceSettings(EngineManager.Instance.ServiceScanSettings, "FuzzyContentDirectoryScanner6");
            if (!String.IsNullOrEmpty(settingVal))
            {
                optDir6FuzzyContentScan = Convert.ToBoolean(settingVal);
            }

            bool optDir7FuzzyContentScan = false;
            settingVal = GetSettingValueFromServiceSettings(EngineManager.Instance.ServiceScanSettings, "FuzzyContentDirectoryScanner7");
            if (!String.IsNullOrEmpty(settingVal))
            {
                optDir7FuzzyContentScan = Convert.ToBoolean(settingVal);
            }

            bool optDir8FuzzyContentScan = false;
            settingVal = GetSettingValueFromServiceSettings(EngineManager.Instance.ServiceScanSettings, "FuzzyContentDirectoryScanner8");
            if (!String.IsNullOrEmpty(settingVal))
            {
                optDir8FuzzyContentScan = Convert.ToBoolean(settingVal);
            }

            bool optDir9FuzzyContentScan = false;
            settingVal = GetSettingValueFromServiceSettings(EngineManager.Instance.ServiceScanSettings, "FuzzyContentDirectoryScanner9");
            if (!String.IsNullOrEmpty(settingVal))
            {
                optDir9FuzzyContentScan = Convert.ToBoolean(settingVal);
            }

            bool optDir10FuzzyContentScan = false;
            settingVal = GetSettingValueFromServiceSettings(EngineManager.Instance.ServiceScanSettings, "FuzzyContentDirectoryScanner10");
            if (!String.IsNullOrEmpty(settingVal))
            {
                optDir10FuzzyContentScan = Convert.ToBoolean(settingVal);
            }

            settingVal = GetSettingValueFromServiceSettings(EngineManager.Instance.ServiceScanSettings, "DetectProximity");
            if (!String.IsNullOrEmpty(settingVal))
            {
                bool val = Convert.ToBoolean(settingVal);
                ContentIndexSettings.IgnoreProximity = !val;
                Instance.WriteDatabaseSettingValueToKey("FuzzyContentDetectProximity", val.ToString());
            }
            else
            {
                ContentIndexSettings.IgnoreProximity = true;
            }

            settingVal = GetSettingValueFromServiceSettings(EngineManager.Instance.ServiceScanSettings, "IndexTop_N_Words");
            if (!String.IsNullOrEmpty(settingVal))
            {
                int val = Convert.ToInt32(settingVal);
                ContentIndexSettings.LimitToTopNTerms = val;
                Instance.WriteDatabaseSettingValueToKey("FuzzyContentIndexTopNTerms", val.ToString());
            }
            else
            {
                ContentIndexSettings.LimitToTopNTerms = 150;
            }

            settingVal = GetSettingValueFromServiceSettings(EngineManager.Instance.ServiceScanSettings, "IndexTop_N_RowsExcel");
            if (!String.IsNullOrEmpty(settingVal))
            {
                int val = Convert.ToInt32(settingVal);
                ContentIndexSettings.LimitToTopNRowsExcel = val;
                Instance.WriteDatabaseSettingValueToKey("FuzzyContentExcelIndexTopNRows", val.ToString());
            }
            else
            {
                ContentIndexSettings.LimitToTopNRowsExcel = 150;
            }

            settingVal = GetSettingValueFromServiceSettings(EngineManager.Instance.ServiceScanSettings, "IndexAllOneNoteContent");
            if (!String.IsNullOrEmpty(settingVal))
            {
                bool val = Convert.ToBoolean(settingVal);
                ContentIndexSettings.GetAllOneNoteAndEvernoteContent = val;
                Instance.WriteDatabaseSettingValueToKey("FuzzyContentIndexAllOneNote", val.ToString());
            }
            else
            {
                ContentIndexSettings.GetAllOneNoteAndEvernoteContent = false;
            }

            settingVal = GetSettingValueFromServiceSettings(EngineManager.Instance.ServiceScanSettings, "Subtitles");
            if (!String.IsNullOrEmpty(settingVal))
            {
                bool val = Convert.ToBoolean(settingVal);
                ContentIndexSettings.AllowSubTitles = val;

                Instance.WriteDatabaseSettingValueToKey("FuzzyContentIndexSubtitles", val.ToString());
            }
            else
            {
                ContentIndexSettings.AllowSubTitles = false;
            }

            settingVal = GetSettingValueFromServiceSettings(EngineManager.Instance.ServiceScanSettings, "Headings");
            if (!String.IsNullOrEmpty(settingVal))
            {
                bool val = Convert.ToBoolean(settingVal);
                ContentIndexSettings.AllowHeadings = val;

                Instance.WriteDatabaseSettingValueToKey("FuzzyContentIndexHeadings", val.ToString());
            }
            else
            {
                ContentIndexSettings.AllowHeadings = false;
            }

            settingVal = GetSettingValueFromServiceSettings(EngineManager.Instance.ServiceScanSettings, "Highlighted");
            if (!String.IsNullOrEmpty(settingVal))
            {
                bool val = Convert.ToBoolean(settingVal);
                ContentIndexSettings.AllowHighlighted = val;

                Instance.WriteDatabaseSettingValueToKey("FuzzyContentIndexHighlighted", val.ToString());
            }
            else
            {
                ContentIndexSettings.AllowHighlighted = false;
            }

            settingVal = GetSettingValueFromServiceSettings(EngineManager.Instance.ServiceScanSettings, "Bold");
            if (!String.IsNullOrEmpty(settingVal))
            {
                bool val = Convert.ToBoolean(settingVal);
                ContentIndexSettings.AllowBold = val;

                Instance.WriteDatabaseSettingValueToKey("FuzzyContentIndexBold", val.ToString());
            }
            else
            {
                ContentIndexSettings.AllowBold = false;
            }

            settingVal = GetSettingValueFromServiceSettings(EngineManager.Instance.ServiceScanSettings, "Italic");
            if (!String.IsNullOrEmpty(settingVal))
            {
                bool val = Convert.ToBoolean(settingVal);
                ContentIndexSettings.AllowItalic = val;

                Instance.WriteDatabaseSettingValueToKey("FuzzyContentIndexItalic", val.ToString());
            }
            else
            {
                ContentIndexSettings.AllowItalic = false;
            }

            GlobalsAkin.MyDocumentsDirectory = myDocuments;
            Instance.WriteDatabaseSettingValueToKey("FuzzyContentMyDocsDir", "FALSE");
            Instance.WriteDatabaseSettingValueToKey("MyDocumentsScanSelected", "FALSE");

            if (!String.IsNullOrEmpty(myDocuments))
            {
                monitoredFileDirectories.Add(myDocuments);

                Instance.WriteDatabaseSettingForSpecificKeyAndSecondaryKey("FileDirectoryToWatch", myDocuments, "My Documents");

                Instance.WriteDatabaseSettingValueToKey("OptDir1ScanSelected", "TRUE");

                if (optDir1FuzzyContentScan)
                {
                    fuzzyContentDirs.Add(myDocuments);

                    Instance.WriteDatabaseSettingValueToKey("FuzzyContentOptDir1", "TRUE");
                }
            }
            else
            {
                monitoredFileDirectories.Add(String.Empty);

                Instance.WriteDatabaseSettingForSpecificKeyAndSecondaryKey("FileDirectoryToWatch", string.Empty, "My Documents");

                Instance.WriteDatabaseSettingValueToKey("OptDir1ScanSelected", "FALSE");
            }

            if (!String.IsNullOrEmpty(desktop))
            {
                monitoredFileDirectories.Add(desktop);

                Instance.WriteDatabaseSettingForSpecificKeyAndSecondaryKey("FileDirectoryToWatch", desktop, "Desktop");

                Instance.WriteDatabaseSettingValueToKey("OptDir2ScanSelected", "TRUE");

                if (optDir2FuzzyContentScan)
                {
                    fuzzyContentDirs.Add(desktop);

                    Instance.WriteDatabaseSettingValueToKey("FuzzyContentOptDir2", "TRUE");
                }
            }
            else
            {
                monitoredFileDirectories.Add(String.Empty);

                Instance.WriteDatabaseSettingForSpecificKeyAndSecondaryKey("FileDirectoryToWatch", string.Empty, "Desktop");
                Instance.WriteDatabaseSettingValueToKey("OptDir2ScanSelected", "FALSE");
            }

            if (!String.IsNullOrEmpty(myMusic))
            {
                monitoredFileDirectories.Add(myMusic);

                Instance.WriteDatabaseSettingForSpecificKeyAndSecondaryKey("FileDirectoryToWatch", myMusic, "MyMusic");
                Instance.WriteDatabaseSettingValueToKey("OptDir3ScanSelected", "TRUE");

                if (optDir3FuzzyContentScan)
                {
                    fuzzyContentDirs.Add(myMusic);

                    Instance.WriteDatabaseSettingValueToKey("FuzzyContentOptDir3", "TRUE");
                }
            }
            else
            {
                monitoredFileDirectories.Add(String.Empty);

                Instance.WriteDatabaseSettingForSpecificKeyAndSecondaryKey("FileDirectoryToWatch", string.Empty, "MyMusic");

                Instance.WriteDatabaseSettingValueToKey("OptDir3ScanSelected", "FALSE");
            }

            if (!String.IsNullOrEmpty(myPictures))
            {
                monitoredFileDirectories.Add(myPictures);

                Instance.WriteDatabaseSettingForSpecificKeyAndSecondaryKey("FileDirectoryToWatch", myPictures, "MyPictures");

                Instance.WriteDatabaseSettingValueToKey("OptDir4ScanSelected", "TRUE");

                if (optDir4FuzzyContentScan)
                {
                    fuzzyContentDirs.Add(myPictures);

                    Instance.WriteDatabaseSettingValueToKey("FuzzyContentOptDir4", "TRUE");
                }
            }
            else
            {
                monitoredFileDirectories.Add(String.Empty);

                Instance.WriteDatabaseSettingForSpecificKeyAndSecondaryKey("FileDirectoryToWatch", string.Empty, "MyPictures");

                Instance.WriteDatabaseSettingValueToKey("OptDir4ScanSelected", "FALSE");
            }

            if (!String.IsNullOrEmpty(myVideos))
            {
                monitoredFileDirectories.Add(myVideos);

                Instance.WriteDatabaseSettingForSpecificKeyAndSecondaryKey("FileDirectoryToWatch", myVideos, "MyVideos");

                Instance.WriteDatabaseSettingValueToKey("OptDir5ScanSelected", "TRUE");

                if (optDir5FuzzyContentScan)
                {
                    fuzzyContentDirs.Add(myVideos);

                    Instance.WriteDatabaseSettingValueToKey("FuzzyContentOptDir5", "TRUE");
                }
            }
            else
            {
                monitoredFileDirectories.Add(String.Empty);

                Instance.WriteDatabaseSettingForSpecificKeyAndSecondaryKey("FileDirectoryToWatch", string.Empty, "MyVideos");

                Instance.WriteDatabaseSettingValueToKey("OptDir5ScanSelected", "FALSE");
            }
            if (!String.IsNullOrEmpty(optDir6))
            {
                monitoredFileDirectories.Add(optDir6);

                Instance.WriteDatabaseSettingForSpecificKeyAndSecondaryKey("FileDirectoryToWatch", optDir6, "OptDir6");

                Instance.WriteDatabaseSettingValueToKey("OptDir6ScanSelected", "TRUE");

                if (optDir6FuzzyContentScan)
                {
                    fuzzyContentDirs.Add(optDir6);

                    Instance.WriteDatabaseSettingValueToKey("FuzzyContentOptDir6", "TRUE");
                }
            }
            else
            {
                monitoredFileDirectories.Add(String.Empty);

                Instance.WriteDatabaseSettingForSpecificKeyAndSecondaryKey("FileDirectoryToWatch", string.Empty, "OptDir6");

                Instance.WriteDatabaseSettingValueToKey("OptDir6ScanSelected", "FALSE");
            }

            if (!String.IsNullOrEmpty(optDir7))
            {
                monitoredFileDirectories.Add(optDir7);

                Instance.WriteDatabaseSettingForSpecificKeyAndSecondaryKey("FileDirectoryToWatch", optDir7, "OptDir7");

                Instance.WriteDatabaseSettingValueToKey("OptDir7ScanSelected", "TRUE");

                if (optDir7FuzzyContentScan)
                {
                    fuzzyContentDirs.Add(optDir7);

                    Instance.WriteDatabaseSettingValueToKey("FuzzyContentOptDir7", "TRUE");
                }
            }
            else
            {
                monitoredFileDirectories.Add(String.Empty);

                Instance.WriteDatabaseSettingForSpecificKeyAndSecondaryKey("FileDirectoryToWatch", string.Empty, "OptDir7");

                Instance.WriteDatabaseSettingValueToKey("OptDir7ScanSelected", "FALSE");
            }
            if (!String.IsNullOrEmpty(optDir8))
            {
                monitoredFileDirectories.Add(optDir8);

                Instance.WriteDatabaseSettingForSpecificKeyAndSecondaryKey("FileDirectoryToWatch", optDir8, "OptDir8");

                Instance.WriteDatabaseSettingValueToKey("OptDir8ScanSelected", "TRUE");

                if (optDir8FuzzyContentScan)
                {
                    fuzzyContentDirs.Add(optDir8);

                    Instance.WriteDatabaseSettingValueToKey("FuzzyContentOptDir8", "TRUE");
                }
            }
            else
            {
                monitoredFileDirectories.Add(String.Empty);

                Instance.WriteDatabaseSettingForSpecificKeyAndSecondaryKey("FileDirectoryToWatch", string.Empty, "OptDir8");

                Instance.WriteDatabaseSettingValueToKey("OptDir8ScanSelected", "FALSE");
            }
            if (!String.IsNullOrEmpty(optDir9))
            {
                monitoredFileDirectories.Add(optDir9);

                Instance.WriteDatabaseSettingForSpecificKeyAndSecondaryKey("FileDirectoryToWatch", optDir9, "OptDir9");

                Instance.WriteDatabaseSettingValueToKey("OptDir9ScanSelected", "TRUE");

                if (optDir9FuzzyContentScan)
                {
                    fuzzyContentDirs.Add(optDir9);

                    Instance.WriteDatabaseSettingValueToKey("FuzzyContentOptDir9", "TRUE");
                }
            }
            else
            {
                monitoredFileDirectories.Add(String.Empty);

                Instance.WriteDatabaseSettingForSpecificKeyAndSecondaryKey("FileDirectoryToWatch", string.Empty, "OptDir9");

                Instance.WriteDatabaseSettingValueToKey("OptDir9ScanSelected", "FALSE");
            }

            // we no longer support IE favorites

            Instance.WriteDatabaseSettingForSpecificKeyAndSecondaryKey("IEFavoritesDirectory", string.Empty, "FavoritesDir");
            Instance.WriteDatabaseSettingValueToKey("IExplorerScanSelected", "FALSE");

            if (!String.IsNullOrEmpty(optDir10))
            {
                monitoredFileDirectories.Add(optDir10);

                Instance.WriteDatabaseSettingForSpecificKeyAndSecondaryKey("FileDirectoryToWatch", optDir10, "OptDir10");

                Instance.WriteDatabaseSettingValueToKey("OptDir10ScanSelected", "TRUE");

                if (optDir10FuzzyContentScan)
                {
                    fuzzyContentDirs.Add(optDir10);

                    Instance.WriteDatabaseSettingValueToKey("FuzzyContentOptDir10", "TRUE");
                }
            }
            else
            {
                monitoredFileDirectories.Add(String.Empty);

                Instance.WriteDatabaseSettingForSpecificKeyAndSecondaryKey("FileDirectoryToWatch", string.Empty, "OptDir10");

                Instance.WriteDatabaseSettingValueToKey("OptDir10ScanSelected", "FALSE");
            }
            Instance.WriteDatabaseSettingValueToKey("OutlookContactsScanSelected", "FALSE");
            Instance.WriteDatabaseSettingValueToKey("OutlookTasksScanSelected", "FALSE");
            Instance.WriteDatabaseSettingValueToKey("OutlookNotesScanSelected", "FALSE");
            Instance.WriteDatabaseSettingValueToKey("OutlookCalendarScanSelected", "FALSE");
            Instance.WriteDatabaseSettingValueToKey("OutlookEmailScanSelected", "FALSE");
            Instance.WriteDatabaseSettingValueToKey("OutlookGALScanSelected", "FALSE");

            //here, load up all InfoObjs into memory
            LoadAllInfoObjectsIntoMemory();
            InitializeSearchIndexesOfLoadedData();
            dataSuccessfullyLoadedIntoMemory = true;

            DorneRix.Ralvotro.Engine.Data.FileSystem.FileOperations.FilesAlreadyAddedHashSet = GetFilesAlreadyAddedAsHashSet();
            for (int i = 0; i < monitoredFileDirectories.Count; i++)
            {
                DorneRix.Ralvotro.Engine.Data.FileSystem.FileOperations.StartFileSystemWatcher(monitoredFileDirectories.ToList()[i], i);
            }
            DorneRix.Ralvotro.Engine.Data.FileSystem.FileOperations.FuzzyContentDirs = fuzzyContentDirs;

            keywordRepairTimer = new System.Timers.Timer();
            keywordRepairTimer.Interval = KeywordRepairTimerInterval;
            keywordRepairTimer.Elapsed += new System.Timers.ElapsedEventHandler(keywordRepairTimer_Elapsed);
            keywordRepairTimer.Enabled = true;

            return initializationResult;
        }


        private string GetSettingValueFromServiceSettings(ICollection<KeyValuePair<string, string>> settingsToSearch, string lookupKey)
        {
            KeyValuePair<string, string>? result = null;
            result = ((List<KeyValuePair<string, string>>)settingsToSearch).Find(item => item.Key == lookupKey);
            if (result != null)
            {
                return result.Value.Value;
            }
            return null;
        }
        #endregion initialization

        #region public methods

        /// <summary>
        /// Database way of deploying default scan settings to the database settings.
        /// </summary>
        public void ResetDefaultScanSettingsForPaid()
        {
            Instance.WriteDatabaseSettingValueToKey("FuzzyContentNotes", "TRUE");
            Instance.WriteDatabaseSettingValueToKey("FuzzyContentCalendar", "TRUE");
            Instance.WriteDatabaseSettingValueToKey("FuzzyContentTasks", "TRUE");
            Instance.WriteDatabaseSettingValueToKey("FuzzyContentEmail", "TRUE");
            Instance.WriteDatabaseSettingValueToKey("FuzzyContentAllAccounts", "TRUE");
            Instance.WriteDatabaseSettingValueToKey("FuzzyContentDeletedEmailItems", "TRUE");
            Instance.WriteDatabaseSettingValueToKey("FuzzyContentMaxNumEmails", "0");
            Instance.WriteDatabaseSettingValueToKey("FuzzyContentDetectProximity", "TRUE");

            ContentIndexSettings.IgnoreProximity = false;

            Instance.WriteDatabaseSettingValueToKey("FuzzyContentIndexAllOneNote", "TRUE");
            ContentIndexSettings.GetAllOneNoteAndEvernoteContent = true;
            instance.SaveDatabaseSettings();
            instance.SaveDatabase();
        }

        /// <summary>
        /// Database way of re-initializing the file scan directories
        /// </summary>
        public void ResetFileScanDirectories(bool useTestSubDirectory)
        {
            if (useTestSubDirectory)
            {
                useTestFileScanSubDirectory = true;
            }
            else
            {
                useTestFileScanSubDirectory = false;
            }
            ICollection<DatabaseSetting> fileDirs = null;
            try
            {
                fileDirs = GetDatabaseSettingsForKey("FileDirectoryToWatch");
            }
            catch (Exception ex)
            {
                FileOperationsCommon.TraceException(ex, "Trapped in DataManager.ResetFileScanDirectories", "Error retrieving database setting", true, GlobalsAkin.ProductVersion);
            }
            if (fileDirs != null && fileDirs.Count > 0)
            {
                string shellUserName = Environment.UserName;

                monitoredFileDirectories = new List<string>(2);

                string myDocumentsString = null;
                foreach (DatabaseSetting setting in fileDirs)
                {
                    if (setting.SecondaryKey == "My Documents" && setting.IsPrimary == true) //must be primary or scan optimization could break
                    {
                        myDocumentsString = setting.Value;
                        if (useTestFileScanSubDirectory)
                        {
                            myDocumentsString += @"\AkinTestContent";
                        }
#if true
                        myDocumentsString = myDocumentsString.Replace("[UserName]", shellUserName);
#endif
                        monitoredFileDirectories.Add(myDocumentsString);
                        continue;
                    }
                    else
                    {
                        monitoredFileDirectories.Add(setting.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Checks integrity of database settings and insures the minimum number of fields exist
        /// </summary>
        public void CheckRepairDbSettings()
        {
            string databaseFile = GlobalsAkin.AkinConfigDirectoryPath + @"\DatabaseSettings." + "AKN".ToLowerInvariant();
            string databaseTempFile = GlobalsAkin.AkinConfigDirectoryPath + @"\DatabaseSettings.tmp";
            if (!File.Exists(databaseFile))
            {
#region repair db settings
                if (File.Exists(databaseTempFile))
                {
                    string resultMessage = null;
                    bool validDatabaseSettingsFile = false;
                    try
                    {
                        validDatabaseSettingsFile = FileOperationsCommon.CheckDataFileSavedSuccessfully(databaseTempFile, out resultMessage);
                    }
                    catch
                    {
                        PopulateDbSettingsFromDefault();
                    }

                    if (validDatabaseSettingsFile)
                    {
                        File.Move(databaseTempFile, databaseFile);
                    }
                    else
                    {
                        PopulateDbSettingsFromDefault();
                    }
                }
                else
                {
                    PopulateDbSettingsFromDefault();
                }
#endregion repair db settings
            }
        }

        /// <summary>
        /// Reports whether the database server should be upgraded. Currently no upgrade is ever required.
        /// </summary>
        private bool CheckDatabaseServerVersion(SqlConnection masterConn)
        {
            return false;
        }

        /// <summary>
        /// Initialize and deploy AKIN database.
        /// Use of this method means all content database files will be deleted and everything recreated fresh.
        /// </summary>
        public void DeployAkinDatabase()
        {
            if (DorneRix.Ralvotro.Engine.AutomatedScan.ScanManager.Instance.ScanStatus != null)
            {
                if (DorneRix.Ralvotro.Engine.AutomatedScan.ScanManager.Instance.ScanStatus.StatusType == DorneRix.Ralvotro.WCFSharedContracts.ScanStatusTypes.PendingScan ||
                    DorneRix.Ralvotro.Engine.AutomatedScan.ScanManager.Instance.ScanStatus.StatusType == DorneRix.Ralvotro.WCFSharedContracts.ScanStatusTypes.PreviewScan)
                {
                    DorneRix.Ralvotro.Engine.AutomatedScan.ScanManager.Instance.InterruptScan();
                    Thread.Sleep(TimeSpan.FromSeconds(3));
                }
            }
            if (savingDatabase)
            {
                WaitForDatabaseSaveToComplete();
            }
            if (ClearWCFServiceProcessingQueuesCallback != null)
            {
                ClearWCFServiceProcessingQueuesCallback();
            }

            ClearInMemoryItems();

            DeployAkinDatabase(GlobalsAkin.DefaultUserDatabaseName);
        }

        /// <summary>
        /// Clear all in-memory data items.
        /// Search indexes are initialized if needed, otherwise cleared.
        /// </summary>
        public void ClearInMemoryItems()
        {
            dataRefsByIdDict.Clear();
            dataRefsByNameOrPathDict.Clear();
            if (relationsByParentContextIdDict != null)
            {
                relationsByParentContextIdDict.Clear();
            }
            else
            {
                relationsByParentContextIdDict = new Dictionary<uint, ICollection<Relation>>(InitialInfoObjDictSize);
            }
            if (relationsByParentContextIdDeserializedDict != null)
            {
                relationsByParentContextIdDeserializedDict = null;
            }
            if (populatedParentRelationContextPaths != null)
            {
                populatedParentRelationContextPaths = null;
            }
            outlookEntryIdDict.Clear();
            maxInfoObjectId = 0;
            maxRelationId = 0;
            if (!SearchIndexManager.Initialized)
            {
                SearchIndexManager.InitializeSearchIndexes(false, false);
            }
            else
            {
                SearchIndexManager.ClearSearchIndexes();
            }

            GC.Collect();
        }

        #endregion public methods
    }
}
