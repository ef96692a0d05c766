/*
 * Rebuilds the active database from scratch and defines the factory settings a new database starts
 * from. DeployAkinDatabase first waits out any pending save. It then deletes the database and
 * serialized search index files, reloads reference data, and resets the stored Outlook read
 * position. Next it interrupts a running scan, clears the WCF processing queues and switches the
 * active name before creating built-in topics. For the default user database only, it captures a
 * set of user preferences, repopulates settings from defaults, writes the captured values back,
 * pushes content indexing options into the static ContentIndexSettings and saves.
 * InitializeDefaultDbSettingsList fills the shared defaultDbSettings list with key/value defaults;
 * a few email and OneNote limits depend on unlock state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using DorneRix.Ralvotro.Engine.AutomatedScan;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.WCFSharedContracts;
using DorneRix.Ralvotro.CommonOperationsAndControls;
using DorneRix.Ralvotro.Engine.SearchIndexes;
using System.IO.Pipes;

using DorneRix.Transformers;
using System.Globalization;
using DorneRix.Ralvotro.CommonAnalytics;

namespace DorneRix.Ralvotro.Engine.Data
{
    public sealed partial class DataManager
    {
        #region New Database Creation
        /// <summary>
        /// dbName becomes the active database through SetActiveDatabaseNameCallback. Only when
        /// dbName equals GlobalsAkin.DefaultUserDatabaseName are settings reset, preferences
        /// carried over and the database saved before returning. For any other name the method ends
        /// right after built-in topics are created, with no settings reset and no save.
        /// </summary>
        public void DeployAkinDatabase(string dbName)
        {
            // Marks the rebuild as in progress before any step runs, including the wait for a
            // pending save; the last line of the method lowers it again.
            creatingNewDb = true;
            //in case we are saving to disk, wait until we are done
            if (savingDatabase)
                WaitForDatabaseSaveToComplete();

            //this is very different from what is in the norm MakeActiveDatabase, because we aren't preserving
            //the current database in this case

            //we delete the current database files, then recreate them anew
            DeleteDatabaseFiles();

            //delete search index file files for this database, in case they exist
            SearchIndexManager.DeleteSerializedSearchIndexFiles();

            //load up reference data, which recreates the search indexes (not yet serialized, but that will get done in the background)
            SearchIndexManager.LoadReferenceData(false);

            //reset the indexOfLastOutlookEmailRead
            entryIdOfLastOutlookEmailFolderRead = null;
            // Clearing the folder id and item id and setting the index to 0 matches the empty and
            // "0" defaults of the SettingKey...Read entries in InitializeDefaultDbSettingsList.
            // The next incremental email read then has no stored position to resume from.
            entryIdOfLastOutlookEmailRead = null;
            indexOfLastOutlookEmailRead = 0;


            //in case something is going on, wait for it to complete
            if (ScanManager.Instance.ScanStatus != null)
            {
                // Only full or incremental scans that are actively running are interrupted. Any
                // other status type, or a null ScanStatus, continues without a pause.
                if (ScanManager.Instance.ScanStatus.StatusType == ScanStatusTypes.ActiveInProcess
                    || ScanManager.Instance.ScanStatus.StatusType == ScanStatusTypes.IncrementalActiveInProcess)
                {
                    //interrupt and wait 3 seconds.  Not a perfect way to wait, but could be awhile until it's really interrupted
                    ScanManager.Instance.InterruptScan();
                    // Blocks the calling thread for the whole pause before the rebuild goes on.
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(3));
                }
            }

            // Both callbacks in this method are null-checked, so DataManager still runs when
            // neither is wired. Without this one, queued WCF work is simply not cleared here.
            if (ClearWCFServiceProcessingQueuesCallback != null)
                ClearWCFServiceProcessingQueuesCallback();

            //initialize the search set to nil
            if (SetActiveDatabaseNameCallback != null)
                SetActiveDatabaseNameCallback(dbName);
            //from here on in, the db reference will point to the new db, because that's how it was made active

            //create build-in topics
            CreateBuiltInTopics();

            //reset to factory database settings
            if (dbName == GlobalsAkin.DefaultUserDatabaseName)
            {
                //do not reset the fling threshhold to default, it should be preserved between databases
                DatabaseSetting flingThresholdSetting = GetFirstDatabaseSettingsForKey("FlingDragTicksThreshold");
                // Each preference is read before PopulateDbSettingsFromDefault runs, because that
                // call puts default values in place. Only the string Value is kept; the
                // DatabaseSetting objects are not used again once their values are copied.
                string flingThresholdCurrentValue = flingThresholdSetting.Value;
                //do not reset whether the email cache file must be rebuilt, it should be preserved between databases
                DatabaseSetting rebuildEmailCacheSetting = GetFirstDatabaseSettingsForKey("RebuildEmailCacheFileRequired");
                string rebuildEmailCacheCurrentValue = rebuildEmailCacheSetting.Value;
                //do not reset whether preview web pages is on, it should be preserved between databases
                DatabaseSetting previewWebPagesSetting = GetFirstDatabaseSettingsForKey("PreviewWebPages");
                string previewWebPagesCurrentValue = previewWebPagesSetting.Value;
                //do not reset whether to auto start outlook, it should be preserved between databases
                DatabaseSetting autoStartOutlookSetting = GetFirstDatabaseSettingsForKey("AutoStartOutlook");
                string autoStartOutlookCurrentValue = autoStartOutlookSetting.Value;
                //do not reset whether the application should show in the taskbar, it should be preserved between databases
                DatabaseSetting showAppInTaskBarSetting = GetFirstDatabaseSettingsForKey("ShowAppInTaskBar");
                string showAppInTaskBarCurrentValue = showAppInTaskBarSetting.Value;
                //do reset the scan directories, these do not carry over.  They should be reloaded from  the scan directories manager
                string optDir6DocDirSetting = Instance.GetDatabaseSettingHavingValueOrSecondaryKey("FileDirectoryToWatch", null, "OptDir6").Value;
                // Convert.ToBoolean accepts "TRUE" and "FALSE" in any letter case. A null string
                // gives false, and any other text throws FormatException before the reset has
                // begun.
                bool optDir6Selected = Convert.ToBoolean(Instance.GetFirstDatabaseSettingsForKey("OptDir6ScanSelected").Value);
                string optDir7DocDirSetting = Instance.GetDatabaseSettingHavingValueOrSecondaryKey("FileDirectoryToWatch", null, "OptDir7").Value;
                bool optDir7Selected = Convert.ToBoolean(Instance.GetFirstDatabaseSettingsForKey("OptDir7ScanSelected").Value);
                string optDir8DocDirSetting = Instance.GetDatabaseSettingHavingValueOrSecondaryKey("FileDirectoryToWatch", null, "OptDir8").Value;
                bool optDir8Selected = Convert.ToBoolean(Instance.GetFirstDatabaseSettingsForKey("OptDir8ScanSelected").Value);
                string optDir9DocDirSetting = Instance.GetDatabaseSettingHavingValueOrSecondaryKey("FileDirectoryToWatch", null, "OptDir9").Value;
                bool optDir9Selected = Convert.ToBoolean(Instance.GetFirstDatabaseSettingsForKey("OptDir9ScanSelected").Value);

                //still not sure, but lets preserve the setting to use ralvotro fuzzy content search
                //and whether the contents of these directories is selected for scanning
                DatabaseSetting useFuzzyContentSearchSetting = GetFirstDatabaseSettingsForKey("UseRalvotroFuzzyContentSearch");
                string useFuzzyContentSearchSettingCurrentValue = useFuzzyContentSearchSetting.Value;
                // The FuzzyContent flags captured are My Documents, OptDir6 to OptDir9, notes,
                // calendar, tasks and email, plus the account, deleted-item and maximum-count
                // limits. FuzzyContentOptDir1 to OptDir5, FuzzyContentOptDir10 and
                // FuzzyContentEvernote are not captured and revert with the rest.
                DatabaseSetting fuzzyContentMyDocsDirSetting = GetFirstDatabaseSettingsForKey("FuzzyContentMyDocsDir");
                string fuzzyContentMyDocsDirSettingCurrentValue = fuzzyContentMyDocsDirSetting.Value;
                DatabaseSetting fuzzyContentOptDir6Setting = GetFirstDatabaseSettingsForKey("FuzzyContentOptDir6");
                string fuzzyContentOptDir6SettingCurrentValue = fuzzyContentOptDir6Setting.Value;
                DatabaseSetting fuzzyContentOptDir7Setting = GetFirstDatabaseSettingsForKey("FuzzyContentOptDir7");
                string fuzzyContentOptDir7SettingCurrentValue = fuzzyContentOptDir7Setting.Value;
                DatabaseSetting fuzzyContentOptDir8Setting = GetFirstDatabaseSettingsForKey("FuzzyContentOptDir8");
                string fuzzyContentOptDir8SettingCurrentValue = fuzzyContentOptDir8Setting.Value;
                DatabaseSetting fuzzyContentOptDir9Setting = GetFirstDatabaseSettingsForKey("FuzzyContentOptDir9");
                string fuzzyContentOptDir9SettingCurrentValue = fuzzyContentOptDir9Setting.Value;
                DatabaseSetting fuzzyContentNotesSetting = GetFirstDatabaseSettingsForKey("FuzzyContentNotes");
                string fuzzyContentNotesSettingCurrentValue = fuzzyContentNotesSetting.Value;
                DatabaseSetting fuzzyContentCalendarSetting = GetFirstDatabaseSettingsForKey("FuzzyContentCalendar");
                string fuzzyContentCalendarSettingCurrentValue = fuzzyContentCalendarSetting.Value;
                DatabaseSetting fuzzyContentTasksSetting = GetFirstDatabaseSettingsForKey("FuzzyContentTasks");
                string fuzzyContentTasksSettingCurrentValue = fuzzyContentTasksSetting.Value;
                DatabaseSetting fuzzyContentEmailSetting = GetFirstDatabaseSettingsForKey("FuzzyContentEmail");
                string fuzzyContentEmailSettingCurrentValue = fuzzyContentEmailSetting.Value;
                // InitializeDefaultDbSettingsList picks these three defaults by unlock state.
                // Because the current values are captured here and written back below, the old
                // database's values replace whatever default PopulateDbSettingsFromDefault put in
                // place.
                DatabaseSetting fuzzyContentAllAccountsSetting = GetFirstDatabaseSettingsForKey("FuzzyContentAllAccounts");
                string fuzzyContentAllAccountsSettingCurrentValue = fuzzyContentAllAccountsSetting.Value;
                DatabaseSetting fuzzyContentDeletedEmailItemsSetting = GetFirstDatabaseSettingsForKey("FuzzyContentDeletedEmailItems");
                string fuzzyContentDeletedEmailItemsSettingCurrentValue = fuzzyContentDeletedEmailItemsSetting.Value;
                DatabaseSetting fuzzyContentMaxNumEmailsSetting = GetFirstDatabaseSettingsForKey("FuzzyContentMaxNumEmails");
                string fuzzyContentMaxNumEmailsSettingCurrentValue = fuzzyContentMaxNumEmailsSetting.Value;

                // From here on, the indexing options are captured as strings. After being written
                // back, each is also parsed into ContentIndexSettings so the indexer sees the same
                // values at once.
                DatabaseSetting fuzzyContentDetectProximitySetting = GetFirstDatabaseSettingsForKey("FuzzyContentDetectProximity");
                string fuzzyContentDetectProximityCurrentValue = fuzzyContentDetectProximitySetting.Value;
                DatabaseSetting fuzzyContentIndexTopNTermsSetting = GetFirstDatabaseSettingsForKey("FuzzyContentIndexTopNTerms");
                string fuzzyContentIndexTopNTermsCurrentValue = fuzzyContentIndexTopNTermsSetting.Value;
                DatabaseSetting fuzzyContentIndexTopNTermsEmailSetting = GetFirstDatabaseSettingsForKey("FuzzyContentIndexTopNTermsEmail");
                string fuzzyContentIndexTopNTermsEmailCurrentValue = fuzzyContentIndexTopNTermsEmailSetting.Value;
                DatabaseSetting fuzzyContentExcelIndexTopNRowsSetting = GetFirstDatabaseSettingsForKey("FuzzyContentExcelIndexTopNRows");
                string fuzzyContentExcelIndexTopNRowsCurrentValue = fuzzyContentExcelIndexTopNRowsSetting.Value;
                DatabaseSetting fuzzyContentIndexAllOneNoteSetting = GetFirstDatabaseSettingsForKey("FuzzyContentIndexAllOneNote");
                string fuzzyContentIndexAllOneNoteCurrentValue = fuzzyContentIndexAllOneNoteSetting.Value;
                DatabaseSetting fuzzyContentIndexSubtitlesSetting = GetFirstDatabaseSettingsForKey("FuzzyContentIndexSubtitles");
                string fuzzyContentIndexSubtitlesCurrentValue = fuzzyContentIndexSubtitlesSetting.Value;
                DatabaseSetting fuzzyContentIndexHeadingsSetting = GetFirstDatabaseSettingsForKey("FuzzyContentIndexHeadings");
                string fuzzyContentIndexHeadingsCurrentValue = fuzzyContentIndexHeadingsSetting.Value;
                DatabaseSetting fuzzyContentIndexHighlightedSetting = GetFirstDatabaseSettingsForKey("FuzzyContentIndexHighlighted");
                string fuzzyContentIndexHighlightedCurrentValue = fuzzyContentIndexHighlightedSetting.Value;
                DatabaseSetting fuzzyContentIndexBoldSetting = GetFirstDatabaseSettingsForKey("FuzzyContentIndexBold");
                string fuzzyContentIndexBoldCurrentValue = fuzzyContentIndexBoldSetting.Value;
                DatabaseSetting fuzzyContentIndexItalicSetting = GetFirstDatabaseSettingsForKey("FuzzyContentIndexItalic");
                string fuzzyContentIndexItalicCurrentValue = fuzzyContentIndexItalicSetting.Value;

                //repopulate db settings
                PopulateDbSettingsFromDefault();

                //restore the fling threshold from the current value, it should be preserved between databases
                this.WriteDatabaseSettingValueToKey("FlingDragTicksThreshold", flingThresholdCurrentValue);
                //restore whether Ralvotro should show in the taskbar
                this.WriteDatabaseSettingValueToKey("ShowAppInTaskBar", showAppInTaskBarCurrentValue);
                //restore whether preview web pages is on, it should be preserved between databases
                this.WriteDatabaseSettingValueToKey("PreviewWebPages", previewWebPagesCurrentValue);
                //restore whether to auto start outlook, it should be preserved between databases
                this.WriteDatabaseSettingValueToKey("AutoStartOutlook", autoStartOutlookCurrentValue);
                //restore whether the email cache file must be rebuilt
                this.WriteDatabaseSettingValueToKey("RebuildEmailCacheFileRequired", rebuildEmailCacheCurrentValue);


                //restore the adaptive fuzzy content search and the set of directories scanned as well
                this.WriteDatabaseSettingValueToKey("UseRalvotroFuzzyContentSearch", useFuzzyContentSearchSettingCurrentValue);
                // Every write-back stores the captured string unchanged and happens after
                // PopulateDbSettingsFromDefault. Moving these writes above that call would let the
                // defaults overwrite them.
                this.WriteDatabaseSettingValueToKey("FuzzyContentMyDocsDir", fuzzyContentMyDocsDirSettingCurrentValue);
                this.WriteDatabaseSettingValueToKey("FuzzyContentOptDir6", fuzzyContentOptDir6SettingCurrentValue);
                this.WriteDatabaseSettingValueToKey("FuzzyContentOptDir7", fuzzyContentOptDir7SettingCurrentValue);
                this.WriteDatabaseSettingValueToKey("FuzzyContentOptDir8", fuzzyContentOptDir8SettingCurrentValue);
                this.WriteDatabaseSettingValueToKey("FuzzyContentOptDir9", fuzzyContentOptDir9SettingCurrentValue);
                this.WriteDatabaseSettingValueToKey("FuzzyContentNotes", fuzzyContentNotesSettingCurrentValue);
                this.WriteDatabaseSettingValueToKey("FuzzyContentCalendar", fuzzyContentCalendarSettingCurrentValue);
                this.WriteDatabaseSettingValueToKey("FuzzyContentTasks", fuzzyContentTasksSettingCurrentValue);
                this.WriteDatabaseSettingValueToKey("FuzzyContentEmail", fuzzyContentEmailSettingCurrentValue);
                this.WriteDatabaseSettingValueToKey("FuzzyContentAllAccounts", fuzzyContentAllAccountsSettingCurrentValue);
                this.WriteDatabaseSettingValueToKey("FuzzyContentDeletedEmailItems", fuzzyContentDeletedEmailItemsSettingCurrentValue);
                this.WriteDatabaseSettingValueToKey("FuzzyContentMaxNumEmails", fuzzyContentMaxNumEmailsSettingCurrentValue);
                this.WriteDatabaseSettingValueToKey("FuzzyContentDetectProximity", fuzzyContentDetectProximityCurrentValue);

                // The stored setting says whether to detect proximity, while ContentIndexSettings
                // holds the inverse. "TRUE" gives IgnoreProximity = false, and "FALSE" gives
                // IgnoreProximity = true.
                ContentIndexSettings.IgnoreProximity = !Convert.ToBoolean(fuzzyContentDetectProximityCurrentValue);

                this.WriteDatabaseSettingValueToKey("FuzzyContentIndexTopNTerms", fuzzyContentIndexTopNTermsCurrentValue);
                // Convert.ToInt32 parses with the current culture: a null string gives 0, and
                // non-numeric text throws FormatException. With the default "150",
                // LimitToTopNTerms becomes 150.
                ContentIndexSettings.LimitToTopNTerms = Convert.ToInt32(fuzzyContentIndexTopNTermsCurrentValue);

                this.WriteDatabaseSettingValueToKey("FuzzyContentIndexTopNTermsEmail", fuzzyContentIndexTopNTermsEmailCurrentValue);
                // Email content has its own term limit, separate from the document limit above.
                // Its default is also "150".
                ContentIndexSettings.LimitToTopNTermsEmail = Convert.ToInt32(fuzzyContentIndexTopNTermsEmailCurrentValue);

                this.WriteDatabaseSettingValueToKey("FuzzyContentExcelIndexTopNRows", fuzzyContentExcelIndexTopNRowsCurrentValue);
                // With the default "10", LimitToTopNRowsExcel becomes 10.
                ContentIndexSettings.LimitToTopNRowsExcel = Convert.ToInt32(fuzzyContentExcelIndexTopNRowsCurrentValue);

                this.WriteDatabaseSettingValueToKey("FuzzyContentIndexAllOneNote", fuzzyContentIndexAllOneNoteCurrentValue);
                // This single setting drives GetAllOneNoteAndEvernoteContent. It is also one of
                // the keys InitializeDefaultDbSettingsList sets to "FALSE" when none of its unlock
                // conditions hold.
                ContentIndexSettings.GetAllOneNoteAndEvernoteContent = Convert.ToBoolean(fuzzyContentIndexAllOneNoteCurrentValue);

                this.WriteDatabaseSettingValueToKey("FuzzyContentIndexSubtitles", fuzzyContentIndexSubtitlesCurrentValue);
                // Subtitles, headings, highlighted, bold and italic all follow the same
                // write-then-apply pattern. Each of them defaults to "FALSE" in the defaults list.
                ContentIndexSettings.AllowSubTitles = Convert.ToBoolean(fuzzyContentIndexSubtitlesCurrentValue);

                this.WriteDatabaseSettingValueToKey("FuzzyContentIndexHeadings", fuzzyContentIndexHeadingsCurrentValue);
                ContentIndexSettings.AllowHeadings = Convert.ToBoolean(fuzzyContentIndexHeadingsCurrentValue);

                this.WriteDatabaseSettingValueToKey("FuzzyContentIndexHighlighted", fuzzyContentIndexHighlightedCurrentValue);
                ContentIndexSettings.AllowHighlighted = Convert.ToBoolean(fuzzyContentIndexHighlightedCurrentValue);

                this.WriteDatabaseSettingValueToKey("FuzzyContentIndexBold", fuzzyContentIndexBoldCurrentValue);
                ContentIndexSettings.AllowBold = Convert.ToBoolean(fuzzyContentIndexBoldCurrentValue);

                this.WriteDatabaseSettingValueToKey("FuzzyContentIndexItalic", fuzzyContentIndexItalicCurrentValue);
                ContentIndexSettings.AllowItalic = Convert.ToBoolean(fuzzyContentIndexItalicCurrentValue);

                // Each OptDir6 to OptDir9 block writes its flag as the literal "TRUE" or "FALSE",
                // whatever the letter case of the captured string. The path is restored only when
                // the directory was selected; an unselected directory keeps whatever path
                // PopulateDbSettingsFromDefault left.
                if (optDir6Selected)
                {
                    Instance.WriteDatabaseSettingValueToKey("OptDir6ScanSelected", "TRUE");
                    // Written to the FileDirectoryToWatch entry whose secondary key is "OptDir6",
                    // the same entry the path was read from above.
                    Instance.WriteDatabaseSettingForSpecificKeyAndSecondaryKey("FileDirectoryToWatch", optDir6DocDirSetting, "OptDir6");
                }
                else
                    Instance.WriteDatabaseSettingValueToKey("OptDir6ScanSelected", "FALSE");

                if (optDir7Selected)
                {
                    Instance.WriteDatabaseSettingValueToKey("OptDir7ScanSelected", "TRUE");
                    // Same handling for OptDir7: the path is restored only when
                    // OptDir7ScanSelected was true.
                    Instance.WriteDatabaseSettingForSpecificKeyAndSecondaryKey("FileDirectoryToWatch", optDir7DocDirSetting, "OptDir7");
                }
                else
                    Instance.WriteDatabaseSettingValueToKey("OptDir7ScanSelected", "FALSE");

                if (optDir8Selected)
                {
                    Instance.WriteDatabaseSettingValueToKey("OptDir8ScanSelected", "TRUE");
                    // Same handling for OptDir8.
                    Instance.WriteDatabaseSettingForSpecificKeyAndSecondaryKey("FileDirectoryToWatch", optDir8DocDirSetting, "OptDir8");
                }
                else
                    Instance.WriteDatabaseSettingValueToKey("OptDir8ScanSelected", "FALSE");

                if (optDir9Selected)
                {
                    Instance.WriteDatabaseSettingValueToKey("OptDir9ScanSelected", "TRUE");
                    // Same handling for OptDir9.
                    Instance.WriteDatabaseSettingForSpecificKeyAndSecondaryKey("FileDirectoryToWatch", optDir9DocDirSetting, "OptDir9");
                }
                else
                    Instance.WriteDatabaseSettingValueToKey("OptDir9ScanSelected", "FALSE");

                //this will cause the scheduling interval to be reloaded at next run
                DateTime testDate = DateTime.Now;
                DateTime nextYear = testDate;
                // Both last-run values are written from the same captured instant, as
                // invariant-culture text. The stored form therefore doesn't depend on the
                // machine's regional settings.
                WriteDatabaseSettingValueToKey("LastIncrementalScanScheduleRun", nextYear.ToString(CultureInfo.InvariantCulture));
                WriteDatabaseSettingValueToKey("LastFullRebuildScheduleRun", testDate.ToString(CultureInfo.InvariantCulture));
                // The in-memory ScanManager copies are updated only after ScanManager has
                // initialized. Before that, only the stored settings hold the new times.
                if (ScanManager.Instance.Initialized)
                {
                    ScanManager.Instance.LastFullRebuildScheduleRun = testDate;
                    ScanManager.Instance.LastIncrementalScanScheduleRun = nextYear;
                }

                //prepare to write to database for current defaults
                if (SetActiveDatabaseNameCallback != null)
                    SetActiveDatabaseNameCallback(GlobalsAkin.DefaultUserDatabaseName);

                // Records the default database name under ManagedDbSettingKey as an active,
                // primary setting. The save that follows is skipped when one is already running,
                // and in that case the method does not wait for that running save to finish.
                DatabaseSetting managedDbSetting = new DatabaseSetting();
                managedDbSetting.Key = ManagedDbSettingKey;
                managedDbSetting.Value = GlobalsAkin.DefaultUserDatabaseName;
                managedDbSetting.IsActive = true;
                managedDbSetting.IsPrimary = true;
                WriteDatabaseSettingForSpecificValue(managedDbSetting, null);
                //turned async version off, because we want the database saved definitely by the time we exit this method
                if (!Instance.SavingDatabase)
                    SaveDatabase();
            }
            // Lowered whichever branch ran, so the flag is clear again for both the default
            // database and any other name.
            creatingNewDb = false;
        }
        #endregion

        #region New default db settings list
        /// <summary>
        /// Builds the defaults as if not activated. The restricted email and OneNote values
        /// therefore apply unless GlobalsAkin.JustUnlocked or GlobalsAkin.SuspendEncapsulation is
        /// set.
        /// </summary>
        public void InitializeDefaultDbSettingsList()
        {
            InitializeDefaultDbSettingsList(false);
        }

        /// <summary>
        /// Each call builds a new defaultDbSettings list and replaces any earlier one, so repeated
        /// calls never accumulate duplicates. Entries keep insertion order. The activated argument,
        /// or either GlobalsAkin flag, selects the unrestricted values for four email and OneNote
        /// settings.
        /// </summary>
        public void InitializeDefaultDbSettingsList(bool activated)
        {
            //note that it is actually possible to set these values immediately after making new default
            //Instance.WriteDatabaseSettingValueToKey
            //but we use the approach below so that the user can fully customize the settings if desired


            DatabaseSetting newDbSetting = null;
            // 66 is only the initial capacity. List<T> grows when more entries are added, so
            // adding a setting needs no change here.
            defaultDbSettings = new List<DatabaseSetting>(66);

            //I don't want users to stumble on the ability, because we don't have an install process yet to
            //remove from normal builds
            newDbSetting = new DatabaseSetting("IsInTestMode", string.Empty, "FALSE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);

            //file dirs to watch
            newDbSetting = new DatabaseSetting("FileDirectoryToWatch", "My Documents",
                Environment.GetFolderPath(Environment.SpecialFolder.Personal), string.Empty, true, true);
            // All FileDirectoryToWatch entries share one key and are told apart by the second
            // constructor argument. That label is the one used later to reach a specific entry, as
            // with "OptDir6" in DeployAkinDatabase. Environment.GetFolderPath returns an empty
            // string when a special folder doesn't exist on the machine.
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("FileDirectoryToWatch", "Desktop",
                Environment.GetFolderPath(Environment.SpecialFolder.Desktop), string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("FileDirectoryToWatch", "MyMusic",
                Environment.GetFolderPath(Environment.SpecialFolder.MyMusic), string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("FileDirectoryToWatch", "MyPictures",
                Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("FileDirectoryToWatch", "MyVideos",
                Environment.GetFolderPath(Environment.SpecialFolder.MyVideos), string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            // OptDir6 to OptDir10 have no default path. DeployAkinDatabase restores the OptDir6 to
            // OptDir9 paths when those directories were selected before the reset.
            newDbSetting = new DatabaseSetting("FileDirectoryToWatch", "OptDir6", string.Empty, string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("FileDirectoryToWatch", "OptDir7", string.Empty, string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("FileDirectoryToWatch", "OptDir8", string.Empty, string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("FileDirectoryToWatch", "OptDir9", string.Empty, string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("FileDirectoryToWatch", "OptDir10", string.Empty, string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("SyncDir", string.Empty, string.Empty, string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);

            //Internet Explorer Favorites directory (Mono has none: the user profile's Favorites folder)
            newDbSetting = new DatabaseSetting("IEFavoritesDirectory", "FavoritesDir",
                GlobalsAkin.GetFolderPathOrProfileFolder(Environment.SpecialFolder.Favorites, "Favorites"), string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);

            //last read locations for incremental scans email content
            newDbSetting = new DatabaseSetting(SettingKeyLastOutlookEmailFolderRead, string.Empty, string.Empty, string.Empty, true, true);
            // An empty folder id, an empty item id and an index of "0" describe no email read yet.
            // This matches the fields DeployAkinDatabase resets.
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting(SettingKeyLastOutlookEmailRead, string.Empty, string.Empty, string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting(SettingKeyIndexOfLastOutlookEmailRead, string.Empty, "0", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);

            newDbSetting = new DatabaseSetting("DoFullScanOnNextStart", string.Empty, "TRUE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);

            // Every last-full-scan date starts as an empty string, one entry per scanned source.
            newDbSetting = new DatabaseSetting("LastFullFileDirsScanDate", string.Empty, string.Empty, string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("LastFullIExplorerScanDate", string.Empty, string.Empty, string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("LastFullFireFoxScanDate", string.Empty, string.Empty, string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("LastFullChromeScanDate", string.Empty, string.Empty, string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("LastFullOutlookContactsScanDate", string.Empty, string.Empty, string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("LastFullOutlookGALScanDate", string.Empty, string.Empty, string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("LastFullOutlookTasksScanDate", string.Empty, string.Empty, string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("LastFullOutlookNotesScanDate", string.Empty, string.Empty, string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("LastFullOutlookCalendarScanDate", string.Empty, string.Empty, string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("LastFullOutlookEmailScanDate", string.Empty, string.Empty, string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);


            // Among the directory scan flags, only MyDocumentsScanSelected defaults to "TRUE";
            // OptDir1 to OptDir10 all start as "FALSE".
            newDbSetting = new DatabaseSetting("MyDocumentsScanSelected", string.Empty, "TRUE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("OptDir1ScanSelected", string.Empty, "FALSE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("OptDir2ScanSelected", string.Empty, "FALSE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("OptDir3ScanSelected", string.Empty, "FALSE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("OptDir4ScanSelected", string.Empty, "FALSE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("OptDir5ScanSelected", string.Empty, "FALSE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("OptDir6ScanSelected", string.Empty, "FALSE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("OptDir7ScanSelected", string.Empty, "FALSE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("OptDir8ScanSelected", string.Empty, "FALSE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("OptDir9ScanSelected", string.Empty, "FALSE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("OptDir10ScanSelected", string.Empty, "FALSE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);


            // Browser, Outlook and Evernote sources default to selected, except the Outlook GAL,
            // which starts as "FALSE".
            newDbSetting = new DatabaseSetting("IExplorerScanSelected", string.Empty, "TRUE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("FireFoxScanSelected", string.Empty, "TRUE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("ChromeScanSelected", string.Empty, "TRUE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            // Numeric values such as this timeout and the attempt count are stored as strings,
            // like every other setting value.
            newDbSetting = new DatabaseSetting("OutlookCommTimeout", string.Empty, "5", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("OutlookCommAttempts", string.Empty, "5", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("OutlookContactsScanSelected", string.Empty, "TRUE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("OutlookGALScanSelected", string.Empty, "FALSE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("OutlookTasksScanSelected", string.Empty, "TRUE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("OutlookNotesScanSelected", string.Empty, "TRUE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("OutlookCalendarScanSelected", string.Empty, "TRUE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            //V2 Note, if this is changed from false to true, in V4, we need to have a popup asking whether the user wants us to offer Email scan options as well
            newDbSetting = new DatabaseSetting("OutlookEmailScanSelected", string.Empty, "TRUE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("EvernoteScanSelected", string.Empty, "TRUE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);




            newDbSetting = new DatabaseSetting("LastFullEvernoteScanDate", string.Empty, string.Empty, string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);

            newDbSetting = new DatabaseSetting("LastAppRunningTimeLogged", string.Empty, "1900-01-01", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);

            // FlingDragTicksThreshold, PreviewWebPages, AutoStartOutlook and ShowAppInTaskBar are
            // carried across by DeployAkinDatabase. On a reset of the default database, these
            // defaults are therefore replaced by the previous values.
            newDbSetting = new DatabaseSetting("FlingDragTicksThreshold", string.Empty, "0.3", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);

            newDbSetting = new DatabaseSetting("PreviewWebPages", string.Empty, "TRUE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);

            newDbSetting = new DatabaseSetting("AutoStartOutlook", string.Empty, "TRUE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);

            newDbSetting = new DatabaseSetting("ShowAppInTaskBar", string.Empty, "TRUE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);


            // Schedule values combine a frequency word and a date-time in one string, separated by
            // a comma.
            newDbSetting = new DatabaseSetting("IncrementalScanSchedule", string.Empty, "Daily,01/01/1900 9:30 AM", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);

            // Both last-run values start far in the past. DeployAkinDatabase overwrites them with
            // the current time when it resets the default database.
            newDbSetting = new DatabaseSetting("LastIncrementalScanScheduleRun", string.Empty, "01/01/1900 1:00 AM", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);

            newDbSetting = new DatabaseSetting("FullRebuildSchedule", string.Empty, "Weekly,01/01/1900 8:00 PM", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);

            newDbSetting = new DatabaseSetting("LastFullRebuildScheduleRun", string.Empty, "01/01/1900 1:00 AM", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);

            newDbSetting = new DatabaseSetting("FullIndexRebuildScheduleEnabled", string.Empty, "TRUE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);

            // UseRalvotroFuzzyContentSearch and the FuzzyContent entries below are the indexing
            // options. DeployAkinDatabase carries many of them across and applies several to
            // ContentIndexSettings.
            newDbSetting = new DatabaseSetting("UseRalvotroFuzzyContentSearch", string.Empty, "TRUE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);

            // As with the ScanSelected flags, only My Documents defaults to "TRUE" among the
            // FuzzyContent directory flags.
            newDbSetting = new DatabaseSetting("FuzzyContentMyDocsDir", string.Empty, "TRUE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("FuzzyContentOptDir1", string.Empty, "FALSE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("FuzzyContentOptDir2", string.Empty, "FALSE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("FuzzyContentOptDir3", string.Empty, "FALSE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("FuzzyContentOptDir4", string.Empty, "FALSE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("FuzzyContentOptDir5", string.Empty, "FALSE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("FuzzyContentOptDir6", string.Empty, "FALSE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("FuzzyContentOptDir7", string.Empty, "FALSE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("FuzzyContentOptDir8", string.Empty, "FALSE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("FuzzyContentOptDir9", string.Empty, "FALSE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("FuzzyContentOptDir10", string.Empty, "FALSE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            // Notes, calendar, tasks, email and Evernote content are all included by default.
            newDbSetting = new DatabaseSetting("FuzzyContentNotes", string.Empty, "TRUE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("FuzzyContentCalendar", string.Empty, "TRUE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("FuzzyContentTasks", string.Empty, "TRUE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("FuzzyContentEmail", string.Empty, "TRUE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("FuzzyContentEvernote", string.Empty, "TRUE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);

            // Any one of the three conditions selects the broader values. For example, activated
            // false, JustUnlocked false and SuspendEncapsulation true gives "TRUE", "TRUE", "0"
            // and "TRUE". Both branches add the same four keys, so only the values differ, never
            // the set of keys.
            if (GlobalsAkin.JustUnlocked || GlobalsAkin.SuspendEncapsulation || activated)
            {
                newDbSetting = new DatabaseSetting("FuzzyContentAllAccounts", string.Empty, "TRUE", string.Empty, true, true);
                defaultDbSettings.Add(newDbSetting);
                newDbSetting = new DatabaseSetting("FuzzyContentDeletedEmailItems", string.Empty, "TRUE", string.Empty, true, true);
                defaultDbSettings.Add(newDbSetting);
                newDbSetting = new DatabaseSetting("FuzzyContentMaxNumEmails", string.Empty, "0", string.Empty, true, true);
                defaultDbSettings.Add(newDbSetting);
                newDbSetting = new DatabaseSetting("FuzzyContentIndexAllOneNote", string.Empty, "TRUE", string.Empty, true, true);
                defaultDbSettings.Add(newDbSetting);
            }
                //limit to default account and 10,000 emails and do NOT index all OneNote and Evernote content
                //and don't allow upgrades of these settings (because can't unlock while demoing)
            else
            {
                // With none of the three conditions set, FuzzyContentMaxNumEmails is "10000" and
                // the other three entries are "FALSE".
                newDbSetting = new DatabaseSetting("FuzzyContentAllAccounts", string.Empty, "FALSE", string.Empty, true, true);
                defaultDbSettings.Add(newDbSetting);
                newDbSetting = new DatabaseSetting("FuzzyContentDeletedEmailItems", string.Empty, "FALSE", string.Empty, true, true);
                defaultDbSettings.Add(newDbSetting);
                newDbSetting = new DatabaseSetting("FuzzyContentMaxNumEmails", string.Empty, "10000", string.Empty, true, true);
                defaultDbSettings.Add(newDbSetting);
                newDbSetting = new DatabaseSetting("FuzzyContentIndexAllOneNote", string.Empty, "FALSE", string.Empty, true, true);
                defaultDbSettings.Add(newDbSetting);
            }




            // Proximity detection is on by default; DeployAkinDatabase turns this into
            // IgnoreProximity = false.
            newDbSetting = new DatabaseSetting("FuzzyContentDetectProximity", string.Empty, "TRUE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            // The term limit of 150 for documents and for email, and the Excel limit of 10 rows,
            // are the values DeployAkinDatabase parses with Convert.ToInt32. Any replacement must
            // stay a valid integer string.
            newDbSetting = new DatabaseSetting("FuzzyContentIndexTopNTerms", string.Empty, "150", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("FuzzyContentIndexTopNTermsEmail", string.Empty, "150", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("FuzzyContentExcelIndexTopNRows", string.Empty, "10", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            // All formatting-based indexing options default to "FALSE" and must stay strings that
            // Convert.ToBoolean can parse.
            newDbSetting = new DatabaseSetting("FuzzyContentIndexSubtitles", string.Empty, "FALSE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("FuzzyContentIndexHeadings", string.Empty, "FALSE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("FuzzyContentIndexHighlighted", string.Empty, "FALSE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("FuzzyContentIndexBold", string.Empty, "FALSE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);
            newDbSetting = new DatabaseSetting("FuzzyContentIndexItalic", string.Empty, "FALSE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);

            newDbSetting = new DatabaseSetting("LastFullFileDirsContentScanDate", string.Empty, string.Empty, string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);


            // Defaults to "FALSE", but DeployAkinDatabase carries the current value across a reset
            // of the default database.
            newDbSetting = new DatabaseSetting("RebuildEmailCacheFileRequired", string.Empty, "FALSE", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);


            // Both ADAT paths default to the root of the C: drive; the doubled backslash is the C#
            // escape for a single one.
            newDbSetting = new DatabaseSetting("ADATSourceDirPath", string.Empty, "C:\\", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);

            newDbSetting = new DatabaseSetting("ADATTargetDirPath", string.Empty, "C:\\", string.Empty, true, true);
            defaultDbSettings.Add(newDbSetting);

        }
        #endregion
    }
}
