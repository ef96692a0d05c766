/*
 * Decides, each time it is called, which sources an automated scan should cover, then starts that
 * scan. StartAutomatedScanning reloads every scan option from the database settings into
 * ScanManager fields and into the static ContentIndexSettings. It also reads the last-scan date of
 * each source and parses the fullRebuildSchedule and incrementalScanSchedule strings. From these
 * it takes one of two paths: a scheduled path (full index rebuild, incremental or forced full
 * scan, or an idle gap) or a first-scan path for sources with no recorded date. The chosen flags
 * go into a ScanSettings handed to StartNewScan, while scanStatus keeps calls from overlapping.
 * Every call that passes the status gate ends by recording the current time in
 * LastAppRunningTimeLogged and arming appRunningLogTimer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using DorneRix.Ralvotro.WCFSharedContracts;
using System.IO;
using System.Windows.Forms;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.Engine.Data;
using DorneRix.Ralvotro.ProcessManagement;
using System.Threading;
using DorneRix.Ralvotro.Engine.Data.InfrastructureAbstractions;
using DorneRix.Ralvotro.Engine.Data.FileSystem;
using DorneRix.Ralvotro.Engine.SearchIndexes;
using System.Windows.Threading;
using System.ServiceModel;
using DorneRix.Ralvotro.WCFOutlookService;
using System.IO.Compression;
using DorneRix.Ralvotro.CommonAnalytics;


namespace DorneRix.Ralvotro.Engine.AutomatedScan
{
    public sealed partial class ScanManager
    {
        /// <summary>
        /// Returns a fresh ScanResult without scanning when the early code check matches, when a
        /// scan is already active or starting, or when the system is sleeping. Otherwise it returns
        /// StartNewScan's result, or a fresh ScanResult if nothing was due. includeEmail gates the
        /// email source on both paths, so email is never scanned when it is false, even during a
        /// full rebuild. Each call that gets past the status gate rewrites
        /// lastAppRunningTimeLogged, and the next call measures its idle threshold from that time.
        /// </summary>
        public ScanResult StartAutomatedScanning(bool includeEmail)
        {

            // Returned unchanged on every early exit and when no scan is started; only
            // StartNewScan's result replaces it.
            ScanResult scanResult = new ScanResult();

            // When StatCode_K is set and its InvertString_K form equals "NOG" followed by ClassId,
            // compared ignoring case, the method returns here. It does so before touching
            // scanStatus or any setting, so no scan runs, no running time is logged and the timer
            // is not re-armed.
            if (!String.IsNullOrEmpty(StatCode_K))
            {
                string Decoding_K = GlobalsAkin.InvertString_K(StatCode_K, "");
                if (String.Compare(Decoding_K, "NOG" + ClassId,
                           StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return scanResult;
                }
            }


            //Scan Status==> 0: NoScans 1: ScanStarted 2: ScanHalted  3: ScanStarting
            if (scanStatus.StatusType == ScanStatusTypes.NoScans && !GlobalsAkin.SystemSleeping)
            {
                scanStatus.StatusType = ScanStatusTypes.ScanStarting;

                // Everything below reads settings through the data manager, so a pending database
                // save or data delete is waited out first.
                if (DataManager.Instance.SavingDatabase)
                {
                    DataManager.Instance.WaitForDatabaseSaveToComplete();
                }

                if (DataManager.Instance.DeletingData)
                {
                    DataManager.Instance.WaitForDataDeleteToFinish();
                }

                scanProgress.UpdateMessage = "Starting automated scanning...";

                if (GlobalsAkin.TracingEnabled)
                {
                    FileOperationsCommon.TraceOperation(DateTime.Now, "Starting automated scanning...", true);
                }

                DatabaseSetting scanSetting = null;

                // These are instance fields that keep their values between calls. Clearing them
                // first means any option this call does not read counts as off rather than keeping
                // the previous call's value. That covers options behind the
                // Globals.SuspendEncapsulation or Globals.GrabResources gate and those read only
                // on the MSOutlook host.
                scanMyDocuments = false;
                scanOptDir1 = false;
                scanOptDir2 = false;
                scanOptDir3 = false;
                scanOptDir4 = false;
                scanOptDir5 = false;
                scanOptDir6 = false;
                scanOptDir7 = false;
                scanOptDir8 = false;
                scanOptDir9 = false;
                scanOptDir10 = false;
                scanIExplorer = false;
                scanFirefox = false;
                scanChrome = false;
                scanContacts = false;
                scanGlobalAddrList = false;
                scanTasks = false;
                scanNotes = false;
                scanCalendar = false;
                scanEmail = false;

                doContentScan = false;
                scanMyDocsContent = false;
                scanOptDir1Content = false;
                scanOptDir2Content = false;
                scanOptDir3Content = false;
                scanOptDir4Content = false;
                scanOptDir5Content = false;
                scanOptDir6Content = false;
                scanOptDir7Content = false;
                scanOptDir8Content = false;
                scanOptDir9Content = false;
                scanOptDir10Content = false;
                scanNotesContent = false;
                scanCalendarContent = false;
                scanTasksContent = false;
                scanEmailContent = false;

                // The email limits and the formatting options are cleared as well; maxNumEmails
                // and indexTopNTerms start at zero and are then overwritten from the settings
                // below.
                getContentAllAccounts = false;
                getDeletedEmail = false;
                maxNumEmails = 0;
                detectProximity = false;
                indexTopNTerms = 0;
                indexSubTitles = false;
                indexHeadings = false;
                indexHighlighted = false;
                indexBold = false;
                indexItalic = false;

                //Determine whether the email file should be recreated
                scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("RebuildEmailCacheFileRequired");
                // Convert.ToBoolean on a string accepts "True" or "False" in any letter case,
                // returns false for null and throws FormatException for any other text. The same
                // rule holds for every boolean setting read below.
                bool buildNewEmailFile = Convert.ToBoolean(scanSetting.Value);

                EmailCacheFileInfo cacheFileInfo;

                // When the stored setting does not ask for a rebuild, the cache file's own record
                // decides: if GetEmailCacheFileInfo reports that the file was not written
                // successfully, buildNewEmailFile is forced to true.
                if (buildNewEmailFile == false)
                {
                    //Check if the email cache file was written successfully - if not we should force a rebuild of the file
                    cacheFileInfo = this.GetEmailCacheFileInfo();
                    if (!cacheFileInfo.WrittenSuccessfully)
                    {
                        buildNewEmailFile = true;
                    }
                }

                // A file named OLCONTDMPREADY in the data directory overrides both checks above:
                // buildNewEmailFile becomes false and the stored setting is set to FALSE. The flag
                // also makes the scheduled path include tasks, notes, calendar and email
                // regardless of their last-scan dates, and makes the first-scan path include
                // email.
                bool rebuildEmailCacheFileRequiredFlagExists = false;
                if (File.Exists(GlobalsAkin.AkinDataDirectoryPath + "\\OLCONTDMPREADY"))
                {
                    rebuildEmailCacheFileRequiredFlagExists = true;
                    buildNewEmailFile = false; //since we have thye flag turned on we cannot rebuild the data we just have to use it
                    DataManager.Instance.WriteDatabaseSettingValueToKey("RebuildEmailCacheFileRequired", "FALSE");
                }

                scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("UseRalvotroFuzzyContentSearch");
                // This is the master switch for content indexing. ScanFileContent and the task,
                // notes, calendar, email and Evernote content flags are only ever set when it is
                // true.
                doContentScan = Convert.ToBoolean(scanSetting.Value);

                scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentMyDocsDir");
                // This flag does not gate ScanFileContent. It only decides whether the five
                // standard folders also go into FileScanContentDirectories on the MSOutlook host.
                scanMyDocsContent = Convert.ToBoolean(scanSetting.Value);

                // The content flags for optional directories 1 to 10 and for notes, calendar and
                // tasks are read only when Globals.SuspendEncapsulation or Globals.GrabResources
                // is set. Otherwise they stay false from the reset above.
                if (Globals.SuspendEncapsulation || Globals.GrabResources)
                {
                    scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentOptDir1");
                    scanOptDir1Content = Convert.ToBoolean(scanSetting.Value);

                    scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentOptDir2");
                    scanOptDir2Content = Convert.ToBoolean(scanSetting.Value);

                    scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentOptDir3");
                    scanOptDir3Content = Convert.ToBoolean(scanSetting.Value);

                    scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentOptDir4");
                    scanOptDir4Content = Convert.ToBoolean(scanSetting.Value);

                    scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentOptDir5");
                    scanOptDir5Content = Convert.ToBoolean(scanSetting.Value);

                    scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentOptDir6");
                    scanOptDir6Content = Convert.ToBoolean(scanSetting.Value);

                    scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentOptDir7");
                    scanOptDir7Content = Convert.ToBoolean(scanSetting.Value);

                    scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentOptDir8");
                    scanOptDir8Content = Convert.ToBoolean(scanSetting.Value);

                    scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentOptDir9");
                    scanOptDir9Content = Convert.ToBoolean(scanSetting.Value);

                    scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentOptDir10");
                    scanOptDir10Content = Convert.ToBoolean(scanSetting.Value);

                    scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentNotes");
                    scanNotesContent = Convert.ToBoolean(scanSetting.Value);

                    scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentCalendar");
                    scanCalendarContent = Convert.ToBoolean(scanSetting.Value);

                    scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentTasks");
                    scanTasksContent = Convert.ToBoolean(scanSetting.Value);
                }

                scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentEmail");
                scanEmailContent = Convert.ToBoolean(scanSetting.Value);

                scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentEvernote");
                // The Evernote content flag is read on every host, but it only takes effect where
                // the Evernote source is selected, which happens on the MSOutlook host.
                scanEvernoteContent = Convert.ToBoolean(scanSetting.Value);

                scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentAllAccounts");
                getContentAllAccounts = Convert.ToBoolean(scanSetting.Value);

                scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentDeletedEmailItems");
                getDeletedEmail = Convert.ToBoolean(scanSetting.Value);

                scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentMaxNumEmails");
                // Convert.ToInt32 on a string returns 0 for null and throws FormatException for
                // non-numeric text. The count is passed unchanged to settings.MaxNumEmailsToScan
                // further down.
                maxNumEmails = Convert.ToInt32(scanSetting.Value);

                scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentDetectProximity");
                detectProximity = Convert.ToBoolean(scanSetting.Value);
                // ContentIndexSettings holds these options as static members, so the assignments
                // affect any indexing that reads them afterwards, not only this scan. Proximity is
                // stored inverted: a setting of True gives IgnoreProximity false.
                ContentIndexSettings.IgnoreProximity = !detectProximity;

                scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentIndexTopNTerms");
                indexTopNTerms = Convert.ToInt32(scanSetting.Value);
                // Each top-N limit is kept both in a field and in ContentIndexSettings. Email has
                // its own limit, read next, and Excel sheets have a row limit after that.
                ContentIndexSettings.LimitToTopNTerms = indexTopNTerms;

                scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentIndexTopNTermsEmail");
                indexTopNTermsEmail = Convert.ToInt32(scanSetting.Value);
                ContentIndexSettings.LimitToTopNTermsEmail = indexTopNTermsEmail;

                //Index at most the specified rows in an excel sheet
                scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentExcelIndexTopNRows");
                indexTopNRowsExcel = Convert.ToInt32(scanSetting.Value);
                ContentIndexSettings.LimitToTopNRowsExcel = indexTopNRowsExcel;

                // The formatting options are pushed to ContentIndexSettings only under the Globals
                // gate. When the gate is off, only the fields were reset above, so
                // ContentIndexSettings keeps whatever subtitle, heading, highlight, bold and
                // italic values it already held.
                if (Globals.SuspendEncapsulation || Globals.GrabResources)
                {
                    scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentIndexSubtitles");
                    indexSubTitles = Convert.ToBoolean(scanSetting.Value);
                    ContentIndexSettings.AllowSubTitles = indexSubTitles;

                    scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentIndexHeadings");
                    indexHeadings = Convert.ToBoolean(scanSetting.Value);
                    ContentIndexSettings.AllowHeadings = indexHeadings;

                    scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentIndexHighlighted");
                    indexHighlighted = Convert.ToBoolean(scanSetting.Value);
                    ContentIndexSettings.AllowHighlighted = indexHighlighted;

                    scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentIndexBold");
                    indexBold = Convert.ToBoolean(scanSetting.Value);
                    ContentIndexSettings.AllowBold = indexBold;

                    scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentIndexItalic");
                    indexItalic = Convert.ToBoolean(scanSetting.Value);
                    ContentIndexSettings.AllowItalic = indexItalic;
                }

                scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("MyDocumentsScanSelected");
                // MyDocumentsScanSelected covers the five standard user folders together on the
                // MSOutlook host. On other hosts those folders are chosen one by one through
                // OptDir1 to OptDir5 below.
                scanMyDocuments = Convert.ToBoolean(scanSetting.Value);

                // OptDir1ScanSelected to OptDir10ScanSelected are read only under the Globals
                // gate; without it every optional directory stays off.
                if (Globals.SuspendEncapsulation || Globals.GrabResources)
                {
                    scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("OptDir1ScanSelected");
                    scanOptDir1 = Convert.ToBoolean(scanSetting.Value);

                    scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("OptDir2ScanSelected");
                    scanOptDir2 = Convert.ToBoolean(scanSetting.Value);

                    scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("OptDir3ScanSelected");
                    scanOptDir3 = Convert.ToBoolean(scanSetting.Value);

                    scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("OptDir4ScanSelected");
                    scanOptDir4 = Convert.ToBoolean(scanSetting.Value);

                    scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("OptDir5ScanSelected");
                    scanOptDir5 = Convert.ToBoolean(scanSetting.Value);

                    scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("OptDir6ScanSelected");
                    scanOptDir6 = Convert.ToBoolean(scanSetting.Value);

                    scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("OptDir7ScanSelected");
                    scanOptDir7 = Convert.ToBoolean(scanSetting.Value);

                    scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("OptDir8ScanSelected");
                    scanOptDir8 = Convert.ToBoolean(scanSetting.Value);

                    scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("OptDir9ScanSelected");
                    scanOptDir9 = Convert.ToBoolean(scanSetting.Value);

                    scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("OptDir10ScanSelected");
                    scanOptDir10 = Convert.ToBoolean(scanSetting.Value);
                }

                // The browser, contact, address list, email and Evernote sources are read only on
                // the MSOutlook host. On any other host they stay false, so their blocks further
                // down never fire. Tasks, notes and calendar additionally need the Globals gate.
                if (EngineManager.Instance.HostType == AppHosts.MSOutlook)
                {
                    scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("IExplorerScanSelected");
                    scanIExplorer = Convert.ToBoolean(scanSetting.Value);

                    scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FireFoxScanSelected");
                    scanFirefox = Convert.ToBoolean(scanSetting.Value);

                    scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("ChromeScanSelected");
                    scanChrome = Convert.ToBoolean(scanSetting.Value);

                    scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("OutlookContactsScanSelected");
                    scanContacts = Convert.ToBoolean(scanSetting.Value);

                    scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("OutlookGALScanSelected");
                    scanGlobalAddrList = Convert.ToBoolean(scanSetting.Value);

                    if (Globals.SuspendEncapsulation || Globals.GrabResources)
                    {
                        scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("OutlookTasksScanSelected");
                        scanTasks = Convert.ToBoolean(scanSetting.Value);

                        scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("OutlookNotesScanSelected");
                        scanNotes = Convert.ToBoolean(scanSetting.Value);

                        scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("OutlookCalendarScanSelected");
                        scanCalendar = Convert.ToBoolean(scanSetting.Value);
                    }

                    scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("OutlookEmailScanSelected");
                    scanEmail = Convert.ToBoolean(scanSetting.Value);

                    scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("EvernoteScanSelected");
                    scanEvernote = Convert.ToBoolean(scanSetting.Value);
                }

                //Get directories to be scanned
                scanSetting = DataManager.Instance.GetDatabaseSettingHavingValueOrSecondaryKey("FileDirectoryToWatch", null, "My Documents");
                // The stored path may contain the literal text [UserName], which is replaced with
                // Environment.UserName. This is done for the five standard folders only.
                string myDocsDirectory = scanSetting.Value.Replace("[UserName]", Environment.UserName);

                scanSetting = DataManager.Instance.GetDatabaseSettingHavingValueOrSecondaryKey("FileDirectoryToWatch", null, "Desktop");
                string myDesktopDirectory = scanSetting.Value.Replace("[UserName]", Environment.UserName);

                scanSetting = DataManager.Instance.GetDatabaseSettingHavingValueOrSecondaryKey("FileDirectoryToWatch", null, "MyMusic");
                string myMusicDirectory = scanSetting.Value.Replace("[UserName]", Environment.UserName);

                scanSetting = DataManager.Instance.GetDatabaseSettingHavingValueOrSecondaryKey("FileDirectoryToWatch", null, "MyPictures");
                string myPicutresDirectory = scanSetting.Value.Replace("[UserName]", Environment.UserName);

                scanSetting = DataManager.Instance.GetDatabaseSettingHavingValueOrSecondaryKey("FileDirectoryToWatch", null, "MyVideos");
                string myVideosDirectory = scanSetting.Value.Replace("[UserName]", Environment.UserName);

                scanSetting = DataManager.Instance.GetDatabaseSettingHavingValueOrSecondaryKey("FileDirectoryToWatch", null, "OptDir6");
                // The OptDir6 to OptDir10 paths are used exactly as stored, with no [UserName]
                // substitution.
                string optDir6 = scanSetting.Value;

                scanSetting = DataManager.Instance.GetDatabaseSettingHavingValueOrSecondaryKey("FileDirectoryToWatch", null, "OptDir7");
                string optDir7 = scanSetting.Value;

                scanSetting = DataManager.Instance.GetDatabaseSettingHavingValueOrSecondaryKey("FileDirectoryToWatch", null, "OptDir8");
                string optDir8 = scanSetting.Value;

                scanSetting = DataManager.Instance.GetDatabaseSettingHavingValueOrSecondaryKey("FileDirectoryToWatch", null, "OptDir9");
                string optDir9 = scanSetting.Value;

                scanSetting = DataManager.Instance.GetDatabaseSettingHavingValueOrSecondaryKey("FileDirectoryToWatch", null, "OptDir10");
                string optDir10 = scanSetting.Value;

                // startScan decides at the end whether StartNewScan runs at all.
                bool startScan = false;
                bool doFullScan = false;

                //See if we should do a full scan, in the case that this was a prior starting of the program that crashed or where the 
                //scan was not completed
                scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("DoFullScanOnNextStart");
                // This method itself writes TRUE to this setting just before it starts a scan.
                // Unless the value is changed between calls, the next call therefore takes the
                // scheduled path with doFullScan true.
                doFullScan = Convert.ToBoolean(scanSetting.Value);

                //Determine when the last full dir / file scan was completed
                scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("LastFullFileDirsScanDate");
                // Each date is parsed by GetDateTimeBasedOnDateDbSettingValue into a nullable
                // DateTime. Below, null means no completed scan: it selects the source on both
                // paths, while a non-null date is tested against the idle threshold.
                DateTime? lastFullFileDirsScanDateTime = GetDateTimeBasedOnDateDbSettingValue(scanSetting.Value);

                //Determine when the last full content file dir scan was completed
                scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("LastFullFileDirsContentScanDate");
                DateTime? lastFullFileDirsContentScanDateTime = GetDateTimeBasedOnDateDbSettingValue(scanSetting.Value);

                //Determine when the last full IE favs scan was completed
                scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("LastFullIExplorerScanDate");
                DateTime? lastFullIEFavsScanDateTime = GetDateTimeBasedOnDateDbSettingValue(scanSetting.Value);

                //Determine when the last full Firefox favsscan was completed
                scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("LastFullFireFoxScanDate");
                DateTime? lastFullFirefoxFavsScanDateTime = GetDateTimeBasedOnDateDbSettingValue(scanSetting.Value);

                //Determine when the last full Chrome favsscan was completed
                scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("LastFullChromeScanDate");
                DateTime? lastFullChromeFavsScanDateTime = GetDateTimeBasedOnDateDbSettingValue(scanSetting.Value);

                //Determine when the last full Outlook Contacts scan was completed
                scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("LastFullOutlookContactsScanDate");
                DateTime? lastFullOutlookContactsScanDateTime = GetDateTimeBasedOnDateDbSettingValue(scanSetting.Value);

                //Determine when the last full Outlook GAL scan was completed
                scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("LastFullOutlookGALScanDate");
                DateTime? lastFullOutlookGALScanDateTime = GetDateTimeBasedOnDateDbSettingValue(scanSetting.Value);

                //Determine when the last full Outlook Tasks scan was completed
                scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("LastFullOutlookTasksScanDate");
                DateTime? lastFullOutlookTasksScanDateTime = GetDateTimeBasedOnDateDbSettingValue(scanSetting.Value);

                //Determine when the last full Outlook Notes scan was completed
                scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("LastFullOutlookNotesScanDate");
                DateTime? lastFullOutlookNotesScanDateTime = GetDateTimeBasedOnDateDbSettingValue(scanSetting.Value);

                //Determine when the last full Outlook Calendar scan was completed
                scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("LastFullOutlookCalendarScanDate");
                DateTime? lastFullOutlookCalendarScanDateTime = GetDateTimeBasedOnDateDbSettingValue(scanSetting.Value);

                //Determine when the last full Outlook Email scan was completed
                scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("LastFullOutlookEmailScanDate");
                DateTime? lastFullOutlookEmailScanDateTime = GetDateTimeBasedOnDateDbSettingValue(scanSetting.Value);

                //Determine when the last full Evernote scan was completed
                scanSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("LastFullEvernoteScanDate");
                DateTime? lastFullEvernoteScanDateTime = GetDateTimeBasedOnDateDbSettingValue(scanSetting.Value);

                bool doIncrementalScan = false;

                // The save and delete waits are repeated after the settings reads, before
                // DeployAkinDatabase can run further down.
                if (DataManager.Instance.SavingDatabase)
                {
                    DataManager.Instance.WaitForDatabaseSaveToComplete();
                }

                if (DataManager.Instance.DeletingData)
                {
                    DataManager.Instance.WaitForDataDeleteToFinish();
                }

                // Both schedules are comma-separated, with the frequency word first and a time of
                // day second. Only the TimeOfDay part of the parsed time is used later.
                string[] tokens = fullRebuildSchedule.Split(',');
                string[] tokens1 = incrementalScanSchedule.Split(',');

                int incrementalScanFrequencyInDays = 0;
                DateTime incrementalScanTime = DateTime.Now;

                try
                {
                    // If the second token is missing, IndexOutOfRangeException is thrown; if it
                    // cannot be parsed, FormatException is thrown. Either way the catch sets a
                    // 7-day interval and incrementalScanTime stays at DateTime.Now. A later
                    // DateTime.Now reaches that time of day unless midnight passes in between.
                    incrementalScanTime = Convert.ToDateTime(tokens1[1], CultureInfo.InvariantCulture);


                    // Example: "Daily,22:00" gives 1 day and 22:00. A frequency word other than
                    // Daily or Weekly leaves the interval at 0, so any gap of one whole day or
                    // more qualifies.
                    if (tokens1[0] == "Daily")
                    {
                        incrementalScanFrequencyInDays = 1;
                    }
                    else if (tokens1[0] == "Weekly")
                    {
                        incrementalScanFrequencyInDays = 7;
                    }
                }
                catch (System.Exception)
                {
                    incrementalScanFrequencyInDays = 7;
                }


                int fullIndexRebuildFrequencyInDays = 0;
                DateTime fullIndexRebuildTime = DateTime.Now;
                try
                {
                    // Weekly gives 7 days and Monthly gives 30. Another word leaves 0, and a
                    // missing or unparsable time falls back to 30 days, with fullIndexRebuildTime
                    // left at DateTime.Now.
                    fullIndexRebuildTime = Convert.ToDateTime(tokens[1], CultureInfo.InvariantCulture);
                    if (tokens[0] == "Weekly")
                    {
                        fullIndexRebuildFrequencyInDays = 7;
                    }
                    else if (tokens[0] == "Monthly")
                    {
                        fullIndexRebuildFrequencyInDays = 30;
                    }
                }
                catch (System.Exception)
                {
                    fullIndexRebuildFrequencyInDays = 30;
                }

                bool doFullIndexRebuild = false;

                //Flag fullIndexRebuildScheduleEnabled can be used to make this whole thing go away...
                if (fullIndexRebuildScheduleEnabled)
                {
                    // span.Days counts whole days only, and the test below is strict, so Monthly
                    // needs at least 31 whole days. Example: with schedule "Weekly,02:00", a last
                    // run 8 days 3 hours ago and now a Friday at 03:10, span.Days is 8 > 7 and
                    // 03:10 is at or after 02:00, so the rebuild is chosen. The same numbers on a
                    // Thursday give no rebuild.
                    var span = DateTime.Now.Subtract(lastFullRebuildScheduleRun);

                    //Do the full index rebuild if it is time to and the time of day is greater than what we have set - and it is a Friday
                    if (span.Days > fullIndexRebuildFrequencyInDays && DateTime.Now.TimeOfDay.CompareTo(fullIndexRebuildTime.TimeOfDay) >= 0 && DateTime.Now.DayOfWeek == System.DayOfWeek.Friday)
                    {
                        doFullIndexRebuild = true;

                        if (GlobalsAkin.TracingEnabled)
                        {
                            FileOperationsCommon.TraceOperation(DateTime.Now, "AutoScan: doing full rebuild", true);
                        }
                    }
                }

                if (!doFullIndexRebuild)
                {
                    //Do the incremental scan if it is time to and the time of day is greater than what we have set
                    var span1 = DateTime.Now.Subtract(lastIncrementalScanScheduleRun);

                    if (span1.Days > incrementalScanFrequencyInDays && DateTime.Now.TimeOfDay.CompareTo(incrementalScanTime.TimeOfDay) >= 0)
                    {
                        doIncrementalScan = true;

                        if (GlobalsAkin.TracingEnabled)
                        {
                            FileOperationsCommon.TraceOperation(DateTime.Now, "AutoScan: doing scheduled incremental", true);
                        }
                    }
                }

                if (doFullIndexRebuild)
                {
                    // The rebuild redeploys the database before any ScanSettings is built.
                    // FilesAlreadyAddedHashSet is then reloaded from the redeployed database, so
                    // it reflects that database rather than the one in use before.
                    IsDoingFullIndexRebuild = true;

                    // re-deploy the ak_database to start from "scratch" (this will remove any deleted files)
                    DataManager.Instance.DeployAkinDatabase();
                    FileOperations.FilesAlreadyAddedHashSet = DataManager.Instance.GetFilesAlreadyAddedAsHashSet();

                }

                // ScanSettings collects every decision below and is the only description of what
                // to scan that StartNewScan receives.
                ScanSettings settings = new ScanSettings();

                settings.UseTestFiles = UseTestFiles;
                // A capacity of 3 is only the initial size; the list grows as needed, and the
                // MSOutlook host alone adds five folders.
                settings.FileScanDirectories = new List<string>(3);
                settings.FileScanContentDirectories = new List<string>(3);
                settings.BuildNewEmailFile = buildNewEmailFile;

                settings.ScanDeletedEmail = getDeletedEmail;
                settings.MaxNumEmailsToScan = maxNumEmails;
                settings.ScanContentAllAccounts = getContentAllAccounts;

                // The two assignments run in order. If doFullScan is true together with a rebuild,
                // the later FullIncremental value wins. If neither applies, ScanType keeps
                // whatever value ScanSettings starts with.
                if (doFullIndexRebuild)
                {
                    settings.ScanType = ScanType.FullIndexRebuild;
                }

                if (doIncrementalScan || doFullScan)
                {
                    settings.ScanType = ScanType.FullIncremental;
                }

                //Add the selected directories to be scanned
                if (EngineManager.Instance.HostType == AppHosts.MSOutlook)
                {
                    if (scanMyDocuments)
                    {
                        settings.FileScanDirectories.Add(myDocsDirectory);
                        settings.FileScanDirectories.Add(myDesktopDirectory);
                        settings.FileScanDirectories.Add(myMusicDirectory);
                        settings.FileScanDirectories.Add(myPicutresDirectory);
                        settings.FileScanDirectories.Add(myVideosDirectory);

                        if (scanMyDocsContent)
                        {
                            settings.FileScanContentDirectories.Add(myDocsDirectory);
                            settings.FileScanContentDirectories.Add(myDesktopDirectory);
                            settings.FileScanContentDirectories.Add(myMusicDirectory);
                            settings.FileScanContentDirectories.Add(myPicutresDirectory);
                            settings.FileScanContentDirectories.Add(myVideosDirectory);
                        }
                    }
                }
                else
                {
                    if (scanOptDir1)
                    {
                        settings.FileScanDirectories.Add(myDocsDirectory);

                        if (scanOptDir1Content)
                        {
                            settings.FileScanContentDirectories.Add(myDocsDirectory);
                        }
                    }

                    if (scanOptDir2)
                    {
                        settings.FileScanDirectories.Add(myDesktopDirectory);

                        if (scanOptDir2Content)
                        {
                            settings.FileScanContentDirectories.Add(myDesktopDirectory);
                        }
                    }

                    if (scanOptDir3)
                    {
                        settings.FileScanDirectories.Add(myMusicDirectory);

                        if (scanOptDir3Content)
                        {
                            settings.FileScanContentDirectories.Add(myMusicDirectory);
                        }
                    }

                    if (scanOptDir4)
                    {
                        settings.FileScanDirectories.Add(myPicutresDirectory);

                        if (scanOptDir4Content)
                        {
                            settings.FileScanContentDirectories.Add(myPicutresDirectory);
                        }
                    }

                    if (scanOptDir5)
                    {
                        settings.FileScanDirectories.Add(myVideosDirectory);

                        if (scanOptDir5Content)
                        {
                            settings.FileScanContentDirectories.Add(myVideosDirectory);
                        }
                    }
                }

                // OptDir6 to OptDir10 apply on every host. A directory enters the content list only
                // inside its own scan-list block, so FileScanContentDirectories never holds a
                // directory missing from FileScanDirectories.
                if (scanOptDir6)
                {
                    settings.FileScanDirectories.Add(optDir6);
                    if (scanOptDir6Content)
                    {
                        settings.FileScanContentDirectories.Add(optDir6);
                    }
                }

                if (scanOptDir7)
                {
                    settings.FileScanDirectories.Add(optDir7);
                    if (scanOptDir7Content)
                    {
                        settings.FileScanContentDirectories.Add(optDir7);
                    }
                }

                if (scanOptDir8)
                {
                    settings.FileScanDirectories.Add(optDir8);
                    if (scanOptDir8Content)
                    {
                        settings.FileScanContentDirectories.Add(optDir8);
                    }
                }

                if (scanOptDir9)
                {
                    settings.FileScanDirectories.Add(optDir9);

                    if (scanOptDir9Content)
                    {
                        settings.FileScanContentDirectories.Add(optDir9);
                    }
                }

                if (scanOptDir10)
                {
                    settings.FileScanDirectories.Add(optDir10);

                    if (scanOptDir10Content)
                    {
                        settings.FileScanContentDirectories.Add(optDir10);
                    }
                }

                // Needs at least one IEFavoritesDirectory setting and uses the first; an empty
                // list makes dbsList[0] throw ArgumentOutOfRangeException. The path is set on
                // every call, whether or not IE favorites end up being scanned.
                List<DatabaseSetting> dbsList = DataManager.Instance
                                    .GetDatabaseSettingsForKey("IEFavoritesDirectory").ToList<DatabaseSetting>();

                settings.IEFavoritesScanDirectory = dbsList[0].Value
                            .Replace("[UserName]", Environment.UserName);

                // The time since the running time was last logged is measured against the timer
                // interval plus one minute. Example: with appRunningLogTimerInterval at 3,600,000
                // ms the threshold is 3,660,000 ms. A last log 61.5 minutes ago gives 3,690,000 ms
                // and passes; 60.5 minutes ago gives 3,630,000 ms and does not.
                TimeSpan difference = DateTime.Now - lastAppRunningTimeLogged;

                double millisecondDifference = difference.TotalMilliseconds;

                double appRunningLogTimerIntervalTemp = this.appRunningLogTimerInterval +
                                                        TimeSpan.FromMinutes(1.00).TotalMilliseconds;

                // The scheduled path is entered when the gap exceeds that threshold or when a
                // forced, incremental or rebuild scan is due. Otherwise the first-scan path below
                // only picks up selected sources that have no recorded date.
                if (millisecondDifference > appRunningLogTimerIntervalTemp || doFullScan || doIncrementalScan || doFullIndexRebuild)
                {
                    startScan = true;

                    // DoFullScanOnNextStart is written before any source is chosen and before
                    // StartNewScan runs.
                    DataManager.Instance.WriteDatabaseSettingValueToKey("DoFullScanOnNextStart", "TRUE");

                    // Every source here follows the same three-way rule. A rebuild or incremental
                    // scan always includes it. With a recorded date, the source is included only
                    // if that date is older than the same threshold used above. With no date, it
                    // is included.
                    if (scanMyDocuments || scanOptDir6 || scanOptDir7 || scanOptDir8 || scanOptDir9)
                    {
                        if (doFullIndexRebuild || doIncrementalScan)
                        {
                            // On a rebuild or incremental scan ScanFileDirs is set, and
                            // ScanFileContent too when doContentScan is on.
                            settings.ScanFileDirs = true;

                            if (doContentScan)
                            {
                                settings.ScanFileContent = true;
                            }
                        }
                        else if (lastFullFileDirsScanDateTime != null)
                        {
                            difference = DateTime.Now - lastFullFileDirsScanDateTime.Value;
                            millisecondDifference = difference.TotalMilliseconds;

                            if (millisecondDifference > appRunningLogTimerIntervalTemp)
                            {
                                settings.ScanFileDirs = true;

                                if (doContentScan)
                                {
                                    settings.ScanFileContent = true;
                                }
                            }
                        }
                        else if (lastFullFileDirsContentScanDateTime != null)
                        {
                            difference = DateTime.Now - lastFullFileDirsContentScanDateTime.Value;
                            millisecondDifference = difference.TotalMilliseconds;

                            if (millisecondDifference > appRunningLogTimerIntervalTemp)
                            {
                                settings.ScanFileDirs = true;

                                if (doContentScan)
                                {
                                    settings.ScanFileContent = true;
                                }
                            }
                        }
                        else
                        {
                            settings.ScanFileDirs = true;

                            if (doContentScan)
                            {
                                settings.ScanFileContent = true;
                            }
                        }
                    }

                    // The remaining source blocks run only on the MSOutlook host, and each applies
                    // the rule above to its own last-scan date.
                    if (EngineManager.Instance.HostType == AppHosts.MSOutlook)
                    {
                        if (scanIExplorer)
                        {
                            if (doFullIndexRebuild || doIncrementalScan)
                            {
                                settings.ScanIEFavorites = true;
                            }
                            else if (lastFullIEFavsScanDateTime != null)
                            {
                                difference = DateTime.Now - lastFullIEFavsScanDateTime.Value;
                                millisecondDifference = difference.TotalMilliseconds;

                                if (millisecondDifference > appRunningLogTimerIntervalTemp)
                                {
                                    settings.ScanIEFavorites = true;
                                }
                            }
                            else
                            {
                                settings.ScanIEFavorites = true;
                            }
                        }

                        if (scanFirefox)
                        {
                            if (doFullIndexRebuild || doIncrementalScan)
                            {
                                settings.ScanFirefoxFavorites = true;
                            }
                            else if (lastFullFirefoxFavsScanDateTime != null)
                            {
                                difference = DateTime.Now - lastFullFirefoxFavsScanDateTime.Value;
                                millisecondDifference = difference.TotalMilliseconds;

                                if (millisecondDifference > appRunningLogTimerIntervalTemp)
                                {
                                    settings.ScanFirefoxFavorites = true;
                                }
                            }
                            else
                            {
                                settings.ScanFirefoxFavorites = true;
                            }
                        }

                        if (scanChrome)
                        {
                            if (doFullIndexRebuild || doIncrementalScan)
                            {
                                settings.ScanChromeFavorites = true;
                            }
                            else if (lastFullChromeFavsScanDateTime != null)
                            {
                                difference = DateTime.Now - lastFullChromeFavsScanDateTime.Value;
                                millisecondDifference = difference.TotalMilliseconds;

                                if (millisecondDifference > appRunningLogTimerIntervalTemp)
                                {
                                    settings.ScanChromeFavorites = true;
                                }
                            }
                            else
                            {
                                settings.ScanChromeFavorites = true;
                            }
                        }

                        if (scanContacts)
                        {
                            if (doFullIndexRebuild || doIncrementalScan)
                            {
                                settings.ScanOutlookContacts = true;
                            }
                            else if (lastFullOutlookContactsScanDateTime != null)
                            {
                                difference = DateTime.Now - lastFullOutlookContactsScanDateTime.Value;
                                millisecondDifference = difference.TotalMilliseconds;

                                if (millisecondDifference > appRunningLogTimerIntervalTemp)
                                {
                                    settings.ScanOutlookContacts = true;
                                }
                            }
                            else
                            {
                                settings.ScanOutlookContacts = true;
                            }
                        }

                        if (scanGlobalAddrList)
                        {
                            if (doFullIndexRebuild || doIncrementalScan)
                            {
                                settings.ScanOutlookGlobalAddressList = true;
                            }
                            else if (lastFullOutlookGALScanDateTime != null)
                            {
                                difference = DateTime.Now - lastFullOutlookGALScanDateTime.Value;
                                millisecondDifference = difference.TotalMilliseconds;

                                if (millisecondDifference > appRunningLogTimerIntervalTemp)
                                {
                                    settings.ScanOutlookGlobalAddressList = true;
                                }
                            }
                            else
                            {
                                settings.ScanOutlookGlobalAddressList = true;
                            }
                        }

                        if (scanTasks)
                        {
                            // Tasks, notes and calendar also treat the OLCONTDMPREADY flag like a
                            // rebuild. In their dated branch the content flag is set whenever
                            // doContentScan and the source's content setting are on, whether or
                            // not the elapsed test passed.
                            if (doFullIndexRebuild || doIncrementalScan || rebuildEmailCacheFileRequiredFlagExists)
                            {
                                settings.ScanOutlookTasks = true;

                                if (doContentScan && scanTasksContent)
                                {
                                    settings.ScanTaskContent = true;
                                }
                            }
                            else if (lastFullOutlookTasksScanDateTime != null)
                            {
                                difference = DateTime.Now - lastFullOutlookTasksScanDateTime.Value;
                                millisecondDifference = difference.TotalMilliseconds;

                                if (millisecondDifference > appRunningLogTimerIntervalTemp)
                                {
                                    settings.ScanOutlookTasks = true;
                                }

                                if (doContentScan && scanTasksContent)
                                {
                                    settings.ScanTaskContent = true;
                                }
                            }
                            else
                            {
                                settings.ScanOutlookTasks = true;

                                if (doContentScan && scanTasksContent)
                                {
                                    settings.ScanTaskContent = true;
                                }
                            }
                        }

                        if (scanNotes)
                        {
                            if (doFullIndexRebuild || doIncrementalScan || rebuildEmailCacheFileRequiredFlagExists)
                            {
                                settings.ScanOutlookNotes = true;

                                if (doContentScan && scanNotesContent)
                                {
                                    settings.ScanNotesContent = true;
                                }
                            }
                            else if (lastFullOutlookNotesScanDateTime != null)
                            {
                                difference = DateTime.Now - lastFullOutlookNotesScanDateTime.Value;
                                millisecondDifference = difference.TotalMilliseconds;

                                if (millisecondDifference > appRunningLogTimerIntervalTemp)
                                {
                                    settings.ScanOutlookNotes = true;
                                }

                                if (doContentScan && scanNotesContent)
                                {
                                    settings.ScanNotesContent = true;
                                }
                            }
                            else
                            {
                                settings.ScanOutlookNotes = true;

                                if (doContentScan && scanNotesContent)
                                {
                                    settings.ScanNotesContent = true;
                                }
                            }
                        }

                        if (scanCalendar)
                        {
                            if (doFullIndexRebuild || doIncrementalScan || rebuildEmailCacheFileRequiredFlagExists)
                            {
                                settings.ScanOutlookCalendar = true;

                                if (doContentScan && scanCalendarContent)
                                {
                                    settings.ScanCalendarContent = true;
                                }
                            }
                            else if (lastFullOutlookCalendarScanDateTime != null)
                            {
                                difference = DateTime.Now - lastFullOutlookCalendarScanDateTime.Value;
                                millisecondDifference = difference.TotalMilliseconds;

                                if (millisecondDifference > appRunningLogTimerIntervalTemp)
                                {
                                    settings.ScanOutlookCalendar = true;
                                }

                                if (doContentScan && scanCalendarContent)
                                {
                                    settings.ScanCalendarContent = true;
                                }
                            }
                            else
                            {
                                settings.ScanOutlookCalendar = true;

                                if (doContentScan && scanCalendarContent)
                                {
                                    settings.ScanCalendarContent = true;
                                }
                            }
                        }

                        // Email is considered only when includeEmail is true; otherwise it is left
                        // out of this path whatever the schedule says. Its branches follow the
                        // tasks pattern, including the content flag that does not depend on the
                        // elapsed test.
                        if (scanEmail)
                        {
                            //we we have a new file or the app has been idle for some 'long' time we scan the email section
                            if (includeEmail)
                            {
                                if (doIncrementalScan || doFullIndexRebuild || rebuildEmailCacheFileRequiredFlagExists)
                                {
                                    settings.ScanOutlookEmail = true;

                                    if (doContentScan && scanEmailContent)
                                    {
                                        settings.ScanEmailContent = true;
                                    }
                                }
                                else if (lastFullOutlookEmailScanDateTime != null)
                                {
                                    difference = DateTime.Now - lastFullOutlookEmailScanDateTime.Value;
                                    millisecondDifference = difference.TotalMilliseconds;

                                    if (millisecondDifference > appRunningLogTimerIntervalTemp)
                                    {
                                        settings.ScanOutlookEmail = true;
                                    }

                                    if (doContentScan && scanEmailContent)
                                    {
                                        settings.ScanEmailContent = true;
                                    }
                                }
                                else
                                {
                                    settings.ScanOutlookEmail = true;

                                    if (doContentScan && scanEmailContent)
                                    {
                                        settings.ScanEmailContent = true;
                                    }
                                }
                            }
                        }

                        // Evernote follows the same pattern as tasks, except that the
                        // OLCONTDMPREADY flag does not force it.
                        if (scanEvernote)
                        {
                            if (doFullIndexRebuild || doIncrementalScan)
                            {
                                settings.ScanEvernote = true;

                                if (doContentScan && scanEvernoteContent)
                                {
                                    settings.ScanEvernoteContent = true;
                                }
                            }
                            else if (lastFullEvernoteScanDateTime != null)
                            {
                                difference = DateTime.Now - lastFullEvernoteScanDateTime.Value;
                                millisecondDifference = difference.TotalMilliseconds;

                                if (millisecondDifference > appRunningLogTimerIntervalTemp)
                                {
                                    settings.ScanEvernote = true;
                                }

                                if (doContentScan && scanEvernoteContent)
                                {
                                    settings.ScanEvernoteContent = true;
                                }
                            }
                            else
                            {
                                settings.ScanEvernote = true;

                                if (doContentScan && scanEvernoteContent)
                                {
                                    settings.ScanEvernoteContent = true;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // This is the first-scan path. A source is included only if it is selected and
                    // has no recorded last-scan date, so sources already scanned once wait until
                    // the threshold or a schedule sends a later call down the scheduled path.
                    if (lastFullFileDirsScanDateTime == null)
                    {
                        if (scanMyDocuments || scanOptDir6 || scanOptDir7 || scanOptDir8 || scanOptDir9)
                        {
                            startScan = true;

                            settings.ScanFileDirs = true;

                            if (doContentScan)
                            {
                                settings.ScanFileContent = true;
                            }
                        }
                    }

                    // A missing content date starts the scan and sets ScanFileContent when
                    // doContentScan is on. ScanFileDirs, however, comes only from the
                    // directory-date check above.
                    if (lastFullFileDirsContentScanDateTime == null)
                    {
                        if (scanMyDocuments || scanOptDir6 || scanOptDir7 || scanOptDir8 || scanOptDir9)
                        {
                            startScan = true;

                            if (doContentScan)
                            {
                                settings.ScanFileContent = true;
                            }
                        }
                    }

                    // Browser, contact, address list, task, notes and calendar sources set only
                    // their main flag here; on this path only Evernote and email blocks set
                    // content flags.
                    if (EngineManager.Instance.HostType == AppHosts.MSOutlook)
                    {
                        if (lastFullIEFavsScanDateTime == null && scanIExplorer)
                        {
                            startScan = true;

                            settings.ScanIEFavorites = true;
                        }

                        if (lastFullChromeFavsScanDateTime == null && scanChrome)
                        {
                            startScan = true;

                            settings.ScanChromeFavorites = true;
                        }

                        if (lastFullFirefoxFavsScanDateTime == null && scanFirefox)
                        {
                            startScan = true;

                            settings.ScanFirefoxFavorites = true;
                        }

                        if (lastFullOutlookContactsScanDateTime == null && scanContacts)
                        {
                            startScan = true;

                            settings.ScanOutlookContacts = true;
                        }

                        if (lastFullOutlookGALScanDateTime == null && scanGlobalAddrList)
                        {
                            startScan = true;

                            settings.ScanOutlookGlobalAddressList = true;
                        }

                        if (lastFullOutlookTasksScanDateTime == null && scanTasks)
                        {
                            startScan = true;

                            settings.ScanOutlookTasks = true;
                        }

                        if (lastFullOutlookNotesScanDateTime == null && scanNotes)
                        {
                            startScan = true;

                            settings.ScanOutlookNotes = true;
                        }

                        if (lastFullOutlookCalendarScanDateTime == null && scanCalendar)
                        {
                            startScan = true;

                            settings.ScanOutlookCalendar = true;
                        }

                        if (lastFullEvernoteScanDateTime == null && scanEvernote)
                        {
                            startScan = true;

                            settings.ScanEvernote = true;

                            if (doContentScan && scanEvernoteContent)
                            {
                                settings.ScanEvernoteContent = true;
                            }
                        }

                        // Email is included on its first run or when OLCONTDMPREADY is present,
                        // and only if it is selected and includeEmail is true. This block also
                        // turns on the task, notes and calendar content flags whenever
                        // doContentScan and their content settings are on, even if those sources
                        // were not chosen above.
                        if (lastFullOutlookEmailScanDateTime == null || rebuildEmailCacheFileRequiredFlagExists)
                        {
                            if (scanEmail)
                            {
                                //we we have a new file or the app has been idle for some 'long' time we scan the email section
                                if (includeEmail)
                                {
                                    startScan = true;

                                    settings.ScanOutlookEmail = true;

                                    if (doContentScan && scanEmailContent)
                                    {
                                        settings.ScanEmailContent = true;
                                    }

                                    if (doContentScan && scanTasksContent)
                                    {
                                        settings.ScanTaskContent = true;
                                    }

                                    if (doContentScan && scanNotesContent)
                                    {
                                        settings.ScanNotesContent = true;
                                    }

                                    if (doContentScan && scanCalendarContent)
                                    {
                                        settings.ScanCalendarContent = true;
                                    }
                                }
                            }
                        }
                    }
                }

                //Start scanning
                if (startScan)
                {
                    // This method resets scanStatus to NoScans only when the result reports
                    // cancelled, error or finished. Otherwise it leaves the status as StartNewScan
                    // left it, and later calls keep returning at the status gate until it becomes
                    // NoScans again.
                    scanResult = StartNewScan(settings, true, true);

                    if (scanResult.Cancelled || scanResult.Error || scanResult.Finished)
                    {
                        scanStatus.StatusType = ScanStatusTypes.NoScans;
                    }

                    if (doIncrementalScan && !scanResult.Cancelled && !scanResult.Error)
                    {
                        //If complete no errors detected then save the last incremental scan schedule date
                        lastIncrementalScanScheduleRun = DateTime.Now;

                        //Save the last incremental schedule run
                        DataManager.Instance.WriteDatabaseSettingValueToKey("LastIncrementalScanScheduleRun", lastIncrementalScanScheduleRun.ToString(CultureInfo.InvariantCulture));
                        // The time is stored as invariant-culture text, so it does not depend on
                        // the user's regional format. SaveDatabaseSettings then persists it
                        // alongside the in-memory field, which holds the same instant.
                        DataManager.Instance.SaveDatabaseSettings();
                    }
                }
                else
                {
                    // Nothing was due, so the status returns to NoScans and the next call can pass
                    // the gate.
                    scanStatus.StatusType = ScanStatusTypes.NoScans;

                    scanProgress.UpdateMessage = "";

                    // ScanCompletedCallBack, if set, receives an empty ScanResult, so its handler
                    // is told the attempt ended even though no scan ran.
                    if (ScanCompletedCallBack != null)
                    {
                        ScanCompletedCallBack.Invoke(new ScanResult());
                    }
                }

                // Reached on both branches once the gate is passed. The next call's idle threshold
                // test measures from this time.
                lastAppRunningTimeLogged = DateTime.Now;

                DataManager.Instance.WriteDatabaseSettingValueToKey("LastAppRunningTimeLogged", lastAppRunningTimeLogged.ToString(CultureInfo.InvariantCulture));

                // System.Timers.Timer repeats by default and raises Elapsed on a thread-pool
                // thread every appRunningLogTimerInterval milliseconds, calling
                // appRunningLogTimer_Elapsed each time.
                if (appRunningLogTimer != null)
                {
                    appRunningLogTimer.Dispose();
                }

                appRunningLogTimer = new System.Timers.Timer();
                appRunningLogTimer.Interval = appRunningLogTimerInterval;
                appRunningLogTimer.Elapsed += new System.Timers.ElapsedEventHandler(appRunningLogTimer_Elapsed);
                appRunningLogTimer.Enabled = true;
            }

            // This is the default result or the one from StartNewScan. A skipped call and a call
            // with nothing due both return a fresh ScanResult, so the value alone does not tell
            // them apart.
            return scanResult;
        }
    } //end class
} //end namespace
