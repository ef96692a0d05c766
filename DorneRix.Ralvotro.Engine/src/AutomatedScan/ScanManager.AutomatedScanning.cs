/*
 * Decides, each time the engine asks for an automated scan, which sources to scan and how, then
 * starts that scan. StartAutomatedScanning reads many persisted settings through DataManager into
 * ScanManager fields shared with the rest of the partial class. It uses the full-rebuild and
 * incremental schedule strings and the stored last-scan dates to work out whether a rebuild, a
 * scheduled incremental or a catch-up scan is due, and fills a ScanSettings object to match. The
 * scan itself is handed to StartNewScan. Afterwards the method records when the app was last seen
 * running and restarts the timer tied to that value. A call does work only while the status is
 * ScanStopped; otherwise it returns an empty ScanResult.
 */
using System.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using Microsoft.Win32;
using System.Timers;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.Engine.Data;
using DorneRix.Ralvotro.WCFSharedContracts;
using DorneRix.Ralvotro.Engine.Data.FileSystem;
using DorneRix.Ralvotro.Engine.SearchIndexes;
using System.Globalization;

namespace DorneRix.Ralvotro.Engine.AutomatedScan
{
    public sealed partial class ScanManager
    {
        #region Scan Manager Method Calls

        /// <summary>
        /// The Engine Manager will call this method to kick off a scan
        /// </summary>
        public ScanResult StartAutomatedScanning(bool includeEmail)
        {
            // Returned unchanged on every early exit and whenever no source turns out to be due,
            // so callers get a default ScanResult in those cases.
            ScanResult startScanResult = new ScanResult();

            //Check License
            if (!string.IsNullOrEmpty(StatCode_K))
            {
                // The comparison uses the InvertString_K form of StatCode_K, not the raw value; a
                // null or empty StatCode_K skips the check and lets the scan go on.
                string sCheckKey = GlobalsAkin.InvertString_K(StatCode_K);

                // A case-insensitive match against "NOG" followed by ClassId ends the call before
                // any field is touched, so scanStatus keeps whatever value it had.
                if (string.Compare(sCheckKey, ("NOG" + ClassId), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    //If No License, exit quickly
                    return startScanResult;
                }
            }

            // Only a stopped scanner starts a new run, and not while GlobalsAkin reports the
            // system sleeping; in any other state the method falls through to the final return
            // with the empty result.
            if ((scanStatus.StatusType == ScanStatusTypes.ScanStopped) && (!GlobalsAkin.SystemSleeping))
            {
                // Setting ScanStarting before the long settings read means a later call made
                // before the status goes back to ScanStopped fails the test above instead of
                // starting a second run.
                scanStatus.StatusType = ScanStatusTypes.ScanStarting;
                // Rebuild Indexes drops the items in memory: the content file's records are skipped for the mails in memory now.
                emailsAlreadyAddedHashset = DataManager.Instance.GetOutlookEmailsAlreadyAddedAsHashSet();

				// Settings are read straight after this, so any database save or data delete still
				// in progress is waited out first.
				if (DataManager.Instance.SavingDatabase == true)
				{
					DataManager.Instance.WaitForDatabaseSaveToComplete();
				}
				if (DataManager.Instance.DeletingData == true)
				{
					DataManager.Instance.WaitForDataDeleteToFinish();
				}

                // scanProgress.UpdateMessage is shared progress text; it is cleared again further
                // down when no source turns out to be due.
                scanProgress.UpdateMessage = "Starting automated scanning...";

                if (GlobalsAkin.TracingEnabled)
                {
                    // Tracing through FileOperationsCommon happens only when
                    // GlobalsAkin.TracingEnabled is set.
                    FileOperationsCommon.TraceOperation(System.DateTime.Now, "Starting automated scanning...", true);
                }

				// One holder reused for every settings lookup below; each lookup result is read
				// once through Value and then replaced by the next.
				DatabaseSetting aDatabaseAcctSetting = null;

				#region Scan Indicator Booleans
                // Every per-source and per-content flag is cleared first. A source whose setting
                // is skipped, because the SuspendEncapsulation/GrabProxy gate is closed or the
                // host is not Local, cannot keep a true value from an earlier run. scanEvernote,
                // scanEvernoteContent, indexTopNTermsEmail and indexTopNRowsExcel are not in this
                // list: the last three are always reread below, and scanEvernote is read and used
                // only under a Local host.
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
				getContentAllAccounts = false;
				getDeletedEmail = false;
				// The two counts start at 0 here; the Convert.ToInt32 reads below also turn a null
				// setting value into 0.
				maxNumEmails = 0;
				detectProximity = false;
				indexTopNTerms = 0;
				indexSubTitles = false;
				indexHeadings = false;
				indexHighlighted = false;
				indexBold = false;
				indexItalic = false;
				#endregion

				aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("RebuildEmailCacheFileRequired");
				// Convert.ToBoolean accepts "TRUE" or "FALSE" in any letter case and turns a null
				// string into false; any other text throws a FormatException, which this method
				// does not catch.
				bool needNewEmailFile = Convert.ToBoolean(aDatabaseAcctSetting.Value);

						// Even when the stored flag says no rebuild is needed, a cache file whose
						// info reports WrittenSuccessfully false forces a new email cache file.
						if (needNewEmailFile == false)
						{
						    EmailCacheFileInfo ccFile = GetEmailCacheFileInfo();
                            if (ccFile.WrittenSuccessfully == false)
							{
								needNewEmailFile = true;
							}
						}

						bool olContentDmpReady = false;
						// When the OLCONTDMPREADY file exists in the data directory it overrides
						// both earlier answers: needNewEmailFile becomes false and the stored flag
						// is persisted as FALSE, so the next call also starts from false.
						// olContentDmpReady later lets tasks, notes, calendar and email scan even
						// when their last full scan is recent. The file itself is not removed
						// here.
						if (File.Exists(GlobalsAkin.AkinDataDirectoryPath + "\\OLCONTDMPREADY") == true)
						{
							olContentDmpReady = true;
							needNewEmailFile = false;
							DataManager.Instance.WriteDatabaseSettingValueToKey("RebuildEmailCacheFileRequired", "FALSE");
						}

				aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("UseRalvotroFuzzyContentSearch");
				// doContentScan is the master switch: every Scan...Content flag set on
				// ScanSettings further down requires it to be true.
				doContentScan = Convert.ToBoolean(aDatabaseAcctSetting.Value);

				aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentMyDocsDir");
				scanMyDocsContent = Convert.ToBoolean(aDatabaseAcctSetting.Value);

				// With neither GlobalsAkin.SuspendEncapsulation nor GlobalsAkin.GrabProxy set,
				// these content flags stay false from the reset block. The same holds for the
				// matching flags in the two later gated blocks.
				if ((GlobalsAkin.SuspendEncapsulation == true) || (GlobalsAkin.GrabProxy == true))
				{
					aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentOptDir1");
					scanOptDir1Content = Convert.ToBoolean(aDatabaseAcctSetting.Value);

					aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentOptDir2");
					scanOptDir2Content = Convert.ToBoolean(aDatabaseAcctSetting.Value);

					aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentOptDir3");
					scanOptDir3Content = Convert.ToBoolean(aDatabaseAcctSetting.Value);

					aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentOptDir4");
					scanOptDir4Content = Convert.ToBoolean(aDatabaseAcctSetting.Value);

					aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentOptDir5");
					scanOptDir5Content = Convert.ToBoolean(aDatabaseAcctSetting.Value);

					aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentOptDir6");
					scanOptDir6Content = Convert.ToBoolean(aDatabaseAcctSetting.Value);

					aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentOptDir7");
					scanOptDir7Content = Convert.ToBoolean(aDatabaseAcctSetting.Value);

					aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentOptDir8");
					scanOptDir8Content = Convert.ToBoolean(aDatabaseAcctSetting.Value);

					aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentOptDir9");
					scanOptDir9Content = Convert.ToBoolean(aDatabaseAcctSetting.Value);

					aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentOptDir10");
					scanOptDir10Content = Convert.ToBoolean(aDatabaseAcctSetting.Value);

					aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentNotes");
					scanNotesContent =  Convert.ToBoolean(aDatabaseAcctSetting.Value);

					aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentCalendar");
					scanCalendarContent = Convert.ToBoolean(aDatabaseAcctSetting.Value);

					aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentTasks");
					scanTasksContent = Convert.ToBoolean(aDatabaseAcctSetting.Value);
				}
				// Email, Evernote, all-accounts, deleted-items and the numeric limits are read
				// whether or not the gate is open.
				aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentEmail");
				scanEmailContent = Convert.ToBoolean(aDatabaseAcctSetting.Value);

				aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentEvernote");
				scanEvernoteContent = Convert.ToBoolean(aDatabaseAcctSetting.Value);

				aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentAllAccounts");
				getContentAllAccounts = Convert.ToBoolean(aDatabaseAcctSetting.Value);

				aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentDeletedEmailItems");
				getDeletedEmail = Convert.ToBoolean(aDatabaseAcctSetting.Value);

				aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentMaxNumEmails");
				// A null value gives 0; non-numeric text throws a FormatException.
				maxNumEmails = Convert.ToInt32(aDatabaseAcctSetting.Value);

				aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentDetectProximity");
				detectProximity = Convert.ToBoolean(aDatabaseAcctSetting.Value);

				// The index setting is stored inverted: detectProximity true gives IgnoreProximity
				// false, and the reverse.
				ContentIndexSettings.IgnoreProximity = !detectProximity;

				aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentIndexTopNTerms");
				indexTopNTerms = Convert.ToInt32(aDatabaseAcctSetting.Value);

				// The counts are copied into ContentIndexSettings exactly as read, so a 0 from the
				// database is passed on unchanged.
				ContentIndexSettings.LimitToTopNTerms = indexTopNTerms;

                aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentIndexTopNTermsEmail");
                indexTopNTermsEmail = Convert.ToInt32(aDatabaseAcctSetting.Value);

                ContentIndexSettings.LimitToTopNTermsEmail = indexTopNTermsEmail;

                aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentExcelIndexTopNRows");
                indexTopNRowsExcel = Convert.ToInt32(aDatabaseAcctSetting.Value);

                ContentIndexSettings.LimitToTopNRowsExcel = indexTopNRowsExcel;

				// When the gate is closed the ContentIndexSettings Allow values are not assigned
				// here, so they keep whatever they held before this call, even though the local
				// index flags were reset to false.
				if ((GlobalsAkin.SuspendEncapsulation == true) || (GlobalsAkin.GrabProxy == true))
				{
					aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentIndexSubtitles");
					indexSubTitles = Convert.ToBoolean(aDatabaseAcctSetting.Value);

					ContentIndexSettings.AllowSubTitles = indexSubTitles;

					aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentIndexHeadings");
					indexHeadings = Convert.ToBoolean(aDatabaseAcctSetting.Value);

					ContentIndexSettings.AllowHeadings = indexHeadings;

					aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentIndexHighlighted");
					indexHighlighted = Convert.ToBoolean(aDatabaseAcctSetting.Value);

					ContentIndexSettings.AllowHighlighted = indexHighlighted;

					aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentIndexBold");
					indexBold = Convert.ToBoolean(aDatabaseAcctSetting.Value);

					ContentIndexSettings.AllowBold = indexBold;

					aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FuzzyContentIndexItalic");
					indexItalic = Convert.ToBoolean(aDatabaseAcctSetting.Value);

					ContentIndexSettings.AllowItalic = indexItalic;
				}

                
                // The My Documents selection is read for every host type; on a Local host it alone
                // controls five directories, as the directory list below shows.
                aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("MyDocumentsScanSelected");
                scanMyDocuments = Convert.ToBoolean(aDatabaseAcctSetting.Value);

				// The selections for optional directories 1 to 10 use the same gate as their
				// content flags.
				if ((GlobalsAkin.SuspendEncapsulation == true) || (GlobalsAkin.GrabProxy == true))
				{
					aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("OptDir1ScanSelected");
					scanOptDir1 = Convert.ToBoolean(aDatabaseAcctSetting.Value);

					aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("OptDir2ScanSelected");
					scanOptDir2 = Convert.ToBoolean(aDatabaseAcctSetting.Value);

					aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("OptDir3ScanSelected");
					scanOptDir3 = Convert.ToBoolean(aDatabaseAcctSetting.Value);

					aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("OptDir4ScanSelected");
					scanOptDir4 = Convert.ToBoolean(aDatabaseAcctSetting.Value);

					aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("OptDir5ScanSelected");
					scanOptDir5 = Convert.ToBoolean(aDatabaseAcctSetting.Value);

					aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("OptDir6ScanSelected");
					scanOptDir6 = Convert.ToBoolean(aDatabaseAcctSetting.Value);

					aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("OptDir7ScanSelected");
					scanOptDir7 = Convert.ToBoolean(aDatabaseAcctSetting.Value);

					aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("OptDir8ScanSelected");
					scanOptDir8 = Convert.ToBoolean(aDatabaseAcctSetting.Value);

					aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("OptDir9ScanSelected");
					scanOptDir9 = Convert.ToBoolean(aDatabaseAcctSetting.Value);

					aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("OptDir10ScanSelected");
					scanOptDir10 = Convert.ToBoolean(aDatabaseAcctSetting.Value);
				}
				
                #region Admin - Scan HostType is Local(Outlook)
                // Browser, Outlook and Evernote selections are read only for a Local host; on
                // other hosts the reset flags stay false, and the later Local-only blocks are the
                // only places that consult them.
                if (EngineManager.Instance.HostType == EngineHostTypes.Local)
                {
                    aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("IExplorerScanSelected");
                    scanIExplorer = Convert.ToBoolean(aDatabaseAcctSetting.Value);

                    aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("FireFoxScanSelected");
                    scanFirefox = Convert.ToBoolean(aDatabaseAcctSetting.Value);

                    aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("ChromeScanSelected");
                    scanChrome = Convert.ToBoolean(aDatabaseAcctSetting.Value);

                    aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("OutlookContactsScanSelected");
                    scanContacts = Convert.ToBoolean(aDatabaseAcctSetting.Value);

                    aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("OutlookGALScanSelected");
                    scanGlobalAddrList = Convert.ToBoolean(aDatabaseAcctSetting.Value);

					// Tasks, notes and calendar also need the SuspendEncapsulation/GrabProxy gate,
					// unlike contacts, the address list, email and Evernote.
					if ((GlobalsAkin.SuspendEncapsulation == true) || (GlobalsAkin.GrabProxy == true))
					{
						aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("OutlookTasksScanSelected");
						scanTasks = Convert.ToBoolean(aDatabaseAcctSetting.Value);

						aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("OutlookNotesScanSelected");
						scanNotes = Convert.ToBoolean(aDatabaseAcctSetting.Value);

						aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("OutlookCalendarScanSelected");
						scanCalendar = Convert.ToBoolean(aDatabaseAcctSetting.Value);
					}
					
                    aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("OutlookEmailScanSelected");
                    scanEmail = Convert.ToBoolean(aDatabaseAcctSetting.Value);

					aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("EvernoteScanSelected");
					scanEvernote = Convert.ToBoolean(aDatabaseAcctSetting.Value);
                }

                #endregion

                #region Default File Locations

                // The first five paths (My Documents, then Desktop, MyMusic, MyPictures and
                // MyVideos in optDirScanDir1 to 4) have any [UserName] placeholder replaced with
                // System.Environment.UserName. The OptDir6 to OptDir10 values are used exactly as
                // stored.
                aDatabaseAcctSetting = DataManager.Instance.GetDatabaseSettingHavingValueOrSecondaryKey("FileDirectoryToWatch", null, "My Documents");
                string myDocumentsScanDir = aDatabaseAcctSetting.Value.Replace("[UserName]", System.Environment.UserName);

                aDatabaseAcctSetting = DataManager.Instance.GetDatabaseSettingHavingValueOrSecondaryKey("FileDirectoryToWatch", null, "Desktop");
                string optDirScanDir1 = aDatabaseAcctSetting.Value.Replace("[UserName]", System.Environment.UserName);

                aDatabaseAcctSetting = DataManager.Instance.GetDatabaseSettingHavingValueOrSecondaryKey("FileDirectoryToWatch", null, "MyMusic");
                string optDirScanDir2 = aDatabaseAcctSetting.Value.Replace("[UserName]", System.Environment.UserName);

                aDatabaseAcctSetting = DataManager.Instance.GetDatabaseSettingHavingValueOrSecondaryKey("FileDirectoryToWatch", null, "MyPictures");
                string optDirScanDir3 = aDatabaseAcctSetting.Value.Replace("[UserName]", System.Environment.UserName);

                aDatabaseAcctSetting = DataManager.Instance.GetDatabaseSettingHavingValueOrSecondaryKey("FileDirectoryToWatch", null, "MyVideos");
                string optDirScanDir4 = aDatabaseAcctSetting.Value.Replace("[UserName]", System.Environment.UserName);

                aDatabaseAcctSetting = DataManager.Instance.GetDatabaseSettingHavingValueOrSecondaryKey("FileDirectoryToWatch", null, "OptDir6");
                string optDirScanDir5 = aDatabaseAcctSetting.Value;

                aDatabaseAcctSetting = DataManager.Instance.GetDatabaseSettingHavingValueOrSecondaryKey("FileDirectoryToWatch", null, "OptDir7");
                string optDirScanDir6 = aDatabaseAcctSetting.Value;

                aDatabaseAcctSetting = DataManager.Instance.GetDatabaseSettingHavingValueOrSecondaryKey("FileDirectoryToWatch", null, "OptDir8");
                string optDirScanDir7 = aDatabaseAcctSetting.Value;

                aDatabaseAcctSetting = DataManager.Instance.GetDatabaseSettingHavingValueOrSecondaryKey("FileDirectoryToWatch", null, "OptDir9");
                string optDirScanDir8 = aDatabaseAcctSetting.Value;

                aDatabaseAcctSetting = DataManager.Instance.GetDatabaseSettingHavingValueOrSecondaryKey("FileDirectoryToWatch", null, "OptDir10");
                string optDirScanDir9 = aDatabaseAcctSetting.Value;
                #endregion

                #region Admin - Should we do a full scan?

                aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("DoFullScanOnNextStart");
                // This stored flag forces ScanType to FullIncremental below and also opens the
                // broad branch regardless of the running-time gap.
                bool doFullScanOnNextStart = Convert.ToBoolean(aDatabaseAcctSetting.Value);

                aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("LastFullFileDirsScanDate");
                // Each last-full-scan date comes back as a nullable DateTime; a null value sends
                // that source down the never-scanned paths below.
                DateTime? lastFullFileDirectoriesScan = GetDateTimeBasedOnDateDbSettingValue(aDatabaseAcctSetting.Value);

                aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("LastFullFileDirsContentScanDate");
                DateTime? lastFullFileDirectoriesContentScan = GetDateTimeBasedOnDateDbSettingValue(aDatabaseAcctSetting.Value);

                aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("LastFullIExplorerScanDate");
                DateTime? lastFullIExplorerScan = GetDateTimeBasedOnDateDbSettingValue(aDatabaseAcctSetting.Value);

                aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("LastFullFireFoxScanDate");
                DateTime? lastFullFirefoxScan = GetDateTimeBasedOnDateDbSettingValue(aDatabaseAcctSetting.Value);

                aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("LastFullChromeScanDate");
                DateTime? lastFullChromeScan = GetDateTimeBasedOnDateDbSettingValue(aDatabaseAcctSetting.Value);

                aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("LastFullOutlookContactsScanDate");
                DateTime? lastFullOutlookContactsScan = GetDateTimeBasedOnDateDbSettingValue(aDatabaseAcctSetting.Value);

                aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("LastFullOutlookGALScanDate");
                DateTime? lastFullOutlookGALScan = GetDateTimeBasedOnDateDbSettingValue(aDatabaseAcctSetting.Value);


                aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("LastFullOutlookTasksScanDate");
                DateTime? lastFullOutlookTasksScan = GetDateTimeBasedOnDateDbSettingValue(aDatabaseAcctSetting.Value);

                aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("LastFullOutlookNotesScanDate");
                DateTime? lastFullOutlookNotesScan = GetDateTimeBasedOnDateDbSettingValue(aDatabaseAcctSetting.Value);

                aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("LastFullOutlookCalendarScanDate");
                DateTime? lastFullOutlookCalendarScan = GetDateTimeBasedOnDateDbSettingValue(aDatabaseAcctSetting.Value);

                aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("LastFullOutlookEmailScanDate");
                DateTime? lastFullOutlookEmailScan = GetDateTimeBasedOnDateDbSettingValue(aDatabaseAcctSetting.Value);

				aDatabaseAcctSetting = DataManager.Instance.GetFirstDatabaseSettingsForKey("LastFullEvernoteScanDate");
				DateTime? lastFullEvernoteScan = GetDateTimeBasedOnDateDbSettingValue(aDatabaseAcctSetting.Value);
			
				bool incrementalScanScheduleEnabled = false;
				bool needFullIndexRebuild = false;

				// Waits again for any save or delete still running before the schedule checks and
				// the possible database redeploy below.
				if (DataManager.Instance.SavingDatabase == true)
				{
					DataManager.Instance.WaitForDatabaseSaveToComplete();
				}
				if (DataManager.Instance.DeletingData == true)
				{
					DataManager.Instance.WaitForDataDeleteToFinish();
				}

				// Both schedules are read as comma-separated kind and time: for example
				// "Daily,02:30" gives scheduleStrInc[0] "Daily" and scheduleStrInc[1] "02:30".
				string[] scheduleStrFull = fullRebuildSchedule.Split(',');
				string[] scheduleStrInc = incrementalScanSchedule.Split(',');

				// set up the minDaysToHaveIncrementalRun
				int minDaysToHaveIncrementalRun = 0;
				// minDaysToHaveIncrementalRun is filled from the incremental schedule string: Daily
				// gives 1, Weekly gives 7. An unrecognised kind that parses without error leaves
				// it at 0.
				DateTime timeToRunIncrementalUpdate = DateTime.Now;

				try
				{
					// A time-only string parsed with the invariant format yields today's date at
					// that time; only its TimeOfDay is used later. A string with no comma makes
					// index 1 throw, and an unparsable time throws too; both land in the catch.
					timeToRunIncrementalUpdate = Convert.ToDateTime(scheduleStrInc[1], CultureInfo.InvariantCulture.DateTimeFormat);
					
					if (scheduleStrInc[0] == "Daily")
					{
						minDaysToHaveIncrementalRun = 1;
					}
					else if (scheduleStrInc[0] == "Weekly")
					{
						minDaysToHaveIncrementalRun = 7;
					}
				}
				catch
				{
					// After a failure timeToRunIncrementalUpdate stays at the moment it was
					// initialised, so the time-of-day test below passes straight away.
					minDaysToHaveIncrementalRun = 7;	// default to once per week
				}

				// set up the minDaysToHaveRebuildRan
				int minDaysToHaveRebuildRan = 0;
				// minDaysToHaveRebuildRan is filled from the full-rebuild schedule string:
				// Weekly gives 7, Monthly gives 30, and an unrecognised kind leaves 0.
				DateTime timeToRunRebuild = DateTime.Now;

				try
				{
					// Same parsing for the rebuild schedule; after a failure timeToRunRebuild
					// likewise stays at its initial DateTime.Now.
					timeToRunRebuild = Convert.ToDateTime(scheduleStrFull[1], CultureInfo.InvariantCulture.DateTimeFormat);
					
					if (scheduleStrFull[0] == "Weekly")
					{
						minDaysToHaveRebuildRan = 7;
					}
					else if (scheduleStrFull[0] == "Monthly")
					{
						minDaysToHaveRebuildRan = 30;
					}
				}
				catch
				{
					minDaysToHaveRebuildRan = 30; // default to once per month
				}

				// A rebuild needs all four of these: the schedule enabled, more whole days than
				// minDaysToHaveRebuildRan since lastFullRebuildScheduleRun, the clock at or past
				// the scheduled time of day, and a Friday. TimeSpan.Days truncates, so with Weekly
				// (7) a last run 7 days 23 hours ago gives Days 7 and does not qualify, while 8
				// days does.
				if (fullIndexRebuildScheduleEnabled == true)
				{
					DateTime now = DateTime.Now;
					TimeSpan daysSinceLastRun = now.Subtract(lastFullRebuildScheduleRun);
					if (daysSinceLastRun.Days > minDaysToHaveRebuildRan)
					{
						now = DateTime.Now;

						// Only the time of day is compared: with 02:30 scheduled, a call at 01:00
						// does not qualify, while any call from 02:30 up to midnight does.
						if (now.TimeOfDay.CompareTo(timeToRunRebuild.TimeOfDay) >= 0)
						{
							if (DateTime.Now.DayOfWeek == DayOfWeek.Friday)	// hack - only do rebuild on Fridays
							{
								needFullIndexRebuild = true;
								if (GlobalsAkin.TracingEnabled)
								{
									FileOperationsCommon.TraceOperation(DateTime.Now, "AutoScan: doing full rebuild", true);
								}
							}
						}
					}
				}
				
				// A due rebuild suppresses the scheduled incremental, so at most one of
				// needFullIndexRebuild and incrementalScanScheduleEnabled is true from here on.
				if (needFullIndexRebuild == false)
				{
					TimeSpan daysSince = DateTime.Now.Subtract(lastIncrementalScanScheduleRun);
					// With Daily the gap must reach 2 whole days (Days > 1); with a kind that
					// parsed but is unrecognised the minimum is 0, and any gap of one whole day or
					// more qualifies.
					if (daysSince.Days > minDaysToHaveIncrementalRun)
					{
						DateTime now = DateTime.Now;
						if (now.TimeOfDay.CompareTo(timeToRunIncrementalUpdate.TimeOfDay) >= 0)
						{
							incrementalScanScheduleEnabled = true;
							if (GlobalsAkin.TracingEnabled)
							{
								FileOperationsCommon.TraceOperation(DateTime.Now, "AutoScan: doing scheduled incremental", true);
							}
						}
					}
				}

				if (needFullIndexRebuild == true)
				{
					// The flag is set first, then the database is redeployed and the already-added
					// file hash set is reloaded, in that order, so FileOperations starts the
					// rebuild from the redeployed database's contents.
					IsDoingFullIndexRebuild = true;
					
					//must rebuild the akin datbase, will throw error when trying to write duplicate indexes
					DataManager.Instance.DeployAkinDatabase();

					//refresh our hashset
					FileOperations.FilesAlreadyAddedHashSet = DataManager.Instance.GetFilesAlreadyAddedAsHashSet();
				}
                
				// Records whether any source was marked below; it alone decides between calling
				// StartNewScan and reporting an immediate stop.
				bool scanDoneAtStarting = false;
                ScanSettings objScanSettings = new ScanSettings();
                objScanSettings.UseTestFiles = UseTestFiles;

                // The capacity of 3 is only an initial size; the lists can grow to hold all ten
                // directory paths.
                objScanSettings.FileScanDirectories = new List<string>(3);
				objScanSettings.FileScanContentDirectories = new List<string>(3);

				// These email options are copied whether or not an email scan ends up selected.
				objScanSettings.BuildNewEmailFile = needNewEmailFile;
				objScanSettings.ScanDeletedEmail = getDeletedEmail;
				objScanSettings.MaxNumEmailsToScan = maxNumEmails;
				objScanSettings.ScanContentAllAccounts = getContentAllAccounts;

				// The two ScanType assignments run in this order. When a rebuild is due and
				// DoFullScanOnNextStart is also true, the second assignment wins and ScanType ends
				// as FullIncremental; with neither, ScanType keeps the default of a new
				// ScanSettings.
				if (needFullIndexRebuild == true)
				{
					objScanSettings.ScanType = ScanType.FullIndexRebuild;
				}

				if (incrementalScanScheduleEnabled == true || doFullScanOnNextStart == true)
				{
					objScanSettings.ScanType = ScanType.FullIncremental;
				}

				// On a Local host the My Documents flag adds all five default paths together, and
				// scanMyDocsContent adds the same five to the content list.
				if (EngineManager.Instance.HostType == EngineHostTypes.Local)
				{
					if (scanMyDocuments == true)
					{
						objScanSettings.FileScanDirectories.Add(myDocumentsScanDir);
						objScanSettings.FileScanDirectories.Add(optDirScanDir1);
						objScanSettings.FileScanDirectories.Add(optDirScanDir2);
						objScanSettings.FileScanDirectories.Add(optDirScanDir3);
						objScanSettings.FileScanDirectories.Add(optDirScanDir4);
						if (scanMyDocsContent == true)
						{
							objScanSettings.FileScanContentDirectories.Add(myDocumentsScanDir);
							objScanSettings.FileScanContentDirectories.Add(optDirScanDir1);
							objScanSettings.FileScanContentDirectories.Add(optDirScanDir2);
							objScanSettings.FileScanContentDirectories.Add(optDirScanDir3);
							objScanSettings.FileScanContentDirectories.Add(optDirScanDir4);
						}
					}
				}
				else
				{
					// Off a Local host each gated flag adds one path: scanOptDir1 adds the My
					// Documents path, and scanOptDirN for N from 2 to 5 adds optDirScanDir(N-1). A
					// content path also needs the matching scanOptDirNContent.
					if (scanOptDir1 == true)
					{
						objScanSettings.FileScanDirectories.Add(myDocumentsScanDir);
						if (scanOptDir1Content == true)
						{
							objScanSettings.FileScanContentDirectories.Add(myDocumentsScanDir);
						}
					}

					if (scanOptDir2 == true)
					{
						objScanSettings.FileScanDirectories.Add(optDirScanDir1);
						if (scanOptDir2Content == true)
						{
							objScanSettings.FileScanContentDirectories.Add(optDirScanDir1);
						}
					}

					if (scanOptDir3 == true)
					{
						objScanSettings.FileScanDirectories.Add(optDirScanDir2);
						if (scanOptDir3Content == true)
						{
							objScanSettings.FileScanContentDirectories.Add(optDirScanDir2);
						}
					}

					if (scanOptDir4 == true)
					{
						objScanSettings.FileScanDirectories.Add(optDirScanDir3);
						if (scanOptDir4Content == true)
						{
							objScanSettings.FileScanContentDirectories.Add(optDirScanDir3);
						}
					}

					if (scanOptDir5 == true)
					{
						objScanSettings.FileScanDirectories.Add(optDirScanDir4);
						if (scanOptDir5Content == true)
						{
							objScanSettings.FileScanContentDirectories.Add(optDirScanDir4);
						}
					}
				}
				// OptDir6 to OptDir10 use optDirScanDir5 to optDirScanDir9 on every host type.
				// Their flags are only true when loaded under SuspendEncapsulation or GrabProxy.
				if (scanOptDir6 == true)
				{
					objScanSettings.FileScanDirectories.Add(optDirScanDir5);
					if (scanOptDir6Content == true)
					{
						objScanSettings.FileScanContentDirectories.Add(optDirScanDir5);
					}
				}

				if (scanOptDir7 == true)
				{
					objScanSettings.FileScanDirectories.Add(optDirScanDir6);
					if (scanOptDir7Content == true)
					{
						objScanSettings.FileScanContentDirectories.Add(optDirScanDir6);
					}
				}

				if (scanOptDir8 == true)
				{
					objScanSettings.FileScanDirectories.Add(optDirScanDir7);
					if (scanOptDir8Content == true)
					{
						objScanSettings.FileScanContentDirectories.Add(optDirScanDir7);
					}
				}

				if (scanOptDir9 == true)
				{
					objScanSettings.FileScanDirectories.Add(optDirScanDir8);
					if (scanOptDir9Content == true)
					{
						objScanSettings.FileScanContentDirectories.Add(optDirScanDir8);
					}
				}

				if (scanOptDir10 == true)
				{
					objScanSettings.FileScanDirectories.Add(optDirScanDir9);
					if (scanOptDir10Content == true)
					{
						objScanSettings.FileScanContentDirectories.Add(optDirScanDir9);
					}
				}

				// Only the first IEFavoritesDirectory setting is used; an empty result makes the
				// [0] index throw, so the key must exist. Its [UserName] placeholder is replaced
				// like those of the default paths.
				var ieFavoritescanDirectories =  DataManager.Instance.GetDatabaseSettingsForKey("IEFavoritesDirectory");
                objScanSettings.IEFavoritesScanDirectory = ieFavoritescanDirectories.ToList()[0].Value.Replace("[UserName]", System.Environment.UserName);

				// lastAppRunningTimeLogged is refreshed and persisted at the end of each call that
				// passes the ScanStopped check. The gap since then is compared with one timer
				// interval plus one minute: with appRunningLogTimerInterval at 300000 ms the
				// threshold is 360000 ms, so a gap of more than six minutes counts.
				TimeSpan durSinceLastLogging = DateTime.Now - lastAppRunningTimeLogged;
				double gapBetweenLogs = durSinceLastLogging.TotalMilliseconds;
				double timeToStartScanning = appRunningLogTimerInterval + TimeSpan.FromMinutes(1).TotalMilliseconds;

				// The broad branch opens for any of four reasons: a gap over the threshold,
				// DoFullScanOnNextStart, a scheduled incremental, or a due rebuild. Otherwise the
				// else branch picks up only sources that have no recorded full scan.
				if (gapBetweenLogs > timeToStartScanning || doFullScanOnNextStart == true || incrementalScanScheduleEnabled == true ||
					needFullIndexRebuild == true)
				{
					scanDoneAtStarting = true;
					// The persisted flag is set to TRUE before the scan starts, and this method
					// never writes it back to FALSE.
					DataManager.Instance.WriteDatabaseSettingValueToKey("DoFullScanOnNextStart", "TRUE");
					// File directories count only when My Documents or one of OptDir6 to OptDir9
					// is selected.
					if (scanMyDocuments == true || scanOptDir6 == true || scanOptDir7 == true || scanOptDir8 == true || scanOptDir9 == true)
					{
						// A due rebuild or scheduled incremental sets ScanFileDirs, and
						// ScanFileContent too when doContentScan is on.
						if (needFullIndexRebuild == true || incrementalScanScheduleEnabled == true)
						{
							objScanSettings.ScanFileDirs = true;
							if (doContentScan == true)
							{
								objScanSettings.ScanFileContent = true;
							}
						}
						else if (lastFullFileDirectoriesScan != null)
						{
							// With no schedule due, the directories run only when the last full
							// directory scan is older than the same threshold; a scan 10 minutes
							// ago against a 6-minute threshold qualifies. durSinceLastLogging and
							// gapBetweenLogs are reused here for that per-source age.
							durSinceLastLogging = System.DateTime.Now - (DateTime)lastFullFileDirectoriesScan;
							gapBetweenLogs = durSinceLastLogging.TotalMilliseconds;
							if (gapBetweenLogs > timeToStartScanning)
							{
								objScanSettings.ScanFileDirs = true;
								if (doContentScan == true)
								{
									objScanSettings.ScanFileContent = true;
								}
							}
						}
						else if (lastFullFileDirectoriesContentScan != null)
						{
							// Reached only when no directory-scan date is recorded but a
							// content-scan date is; that date then decides.
							durSinceLastLogging = System.DateTime.Now - (DateTime)lastFullFileDirectoriesContentScan;
							gapBetweenLogs = durSinceLastLogging.TotalMilliseconds;
							if (gapBetweenLogs > timeToStartScanning)
							{
								objScanSettings.ScanFileDirs = true;
								if (doContentScan == true)
								{
									objScanSettings.ScanFileContent = true;
								}
							}
						}
						else
						{
							// Neither date is recorded, so the directories have never had a full
							// scan and are always due.
							objScanSettings.ScanFileDirs = true;
							if (doContentScan == true)
							{
								objScanSettings.ScanFileContent = true;
							}
						}
					}

					// Each Local-only source below repeats the same three-way test: schedule due,
					// else the age of its own last full scan against the threshold, else never
					// scanned.
					if (EngineManager.Instance.HostType == EngineHostTypes.Local)
					{
						// IE, Firefox, Chrome, contacts and the global address list have no
						// content counterpart; only their scan flags are set.
						if (scanIExplorer == true)
						{
							if (needFullIndexRebuild == true || incrementalScanScheduleEnabled == true)
							{
								objScanSettings.ScanIEFavorites = true;
							}
							else if (lastFullIExplorerScan != null)
							{
								durSinceLastLogging = System.DateTime.Now - (DateTime)lastFullIExplorerScan;
								gapBetweenLogs = durSinceLastLogging.TotalMilliseconds;
								if (gapBetweenLogs > timeToStartScanning)
								{
									objScanSettings.ScanIEFavorites = true;
								}
							}
							else
							{
								objScanSettings.ScanIEFavorites = true;
							}
						}

						if (scanFirefox == true)
						{
							if (needFullIndexRebuild == true || incrementalScanScheduleEnabled == true)
							{
								objScanSettings.ScanFirefoxFavorites = true;
							}
							else if (lastFullFirefoxScan != null)
							{
								durSinceLastLogging = System.DateTime.Now - (DateTime)lastFullFirefoxScan;
								gapBetweenLogs = durSinceLastLogging.TotalMilliseconds;
								if (gapBetweenLogs > timeToStartScanning)
								{
									objScanSettings.ScanFirefoxFavorites = true;
								}
							}
							else
							{
								objScanSettings.ScanFirefoxFavorites = true;
							}
						}

						if (scanChrome == true)
						{
							if (needFullIndexRebuild == true || incrementalScanScheduleEnabled == true)
							{
								objScanSettings.ScanChromeFavorites = true;
							}
							else if (lastFullChromeScan != null)
							{
								durSinceLastLogging = System.DateTime.Now - (DateTime)lastFullChromeScan;
								gapBetweenLogs = durSinceLastLogging.TotalMilliseconds;
								if (gapBetweenLogs > timeToStartScanning)
								{
									objScanSettings.ScanChromeFavorites = true;
								}
							}
							else
							{
								objScanSettings.ScanChromeFavorites = true;
							}
						}


						if (scanContacts == true)
						{
							if (needFullIndexRebuild == true || incrementalScanScheduleEnabled == true)
							{
								objScanSettings.ScanOutlookContacts = true;
							}
							else if (lastFullOutlookContactsScan != null)
							{
								durSinceLastLogging = System.DateTime.Now - (DateTime)lastFullOutlookContactsScan;
								gapBetweenLogs = durSinceLastLogging.TotalMilliseconds;
								if (gapBetweenLogs > timeToStartScanning)
								{
									objScanSettings.ScanOutlookContacts = true;
								}
							}
							else
							{
								objScanSettings.ScanOutlookContacts = true;
							}
						}

						if (scanGlobalAddrList == true)
						{
							if (needFullIndexRebuild == true || incrementalScanScheduleEnabled == true)
							{
								objScanSettings.ScanOutlookGlobalAddressList = true;
							}
							else if (lastFullOutlookGALScan != null)
							{
								durSinceLastLogging = System.DateTime.Now - (DateTime)lastFullOutlookGALScan;
								gapBetweenLogs = durSinceLastLogging.TotalMilliseconds;
								if (gapBetweenLogs > timeToStartScanning)
								{
									objScanSettings.ScanOutlookGlobalAddressList = true;
								}
							}
							else
							{
								objScanSettings.ScanOutlookGlobalAddressList = true;
							}
						}

						if (scanTasks == true)
						{
							// For tasks, notes, calendar and email, the OLCONTDMPREADY file counts
							// like a due schedule.
							if (needFullIndexRebuild == true || incrementalScanScheduleEnabled == true || olContentDmpReady == true)
							{
								objScanSettings.ScanOutlookTasks = true;
								if (doContentScan == true && scanTasksContent == true)
								{
									objScanSettings.ScanTaskContent = true;
								}
							}
							else if (lastFullOutlookTasksScan != null)
							{
								durSinceLastLogging = System.DateTime.Now - (DateTime)lastFullOutlookTasksScan;
								gapBetweenLogs = durSinceLastLogging.TotalMilliseconds;
								if (gapBetweenLogs > timeToStartScanning)
								{
									objScanSettings.ScanOutlookTasks = true;
								}
								if (doContentScan == true && scanTasksContent == true)
								{
									objScanSettings.ScanTaskContent = true;
								}
							}
							else
							{
								objScanSettings.ScanOutlookTasks = true;
								if (doContentScan == true && scanTasksContent == true)
								{
									objScanSettings.ScanTaskContent = true;
								}
							}
						}

						if (scanNotes == true)
						{
							if (needFullIndexRebuild == true || incrementalScanScheduleEnabled == true || olContentDmpReady == true)
							{
								objScanSettings.ScanOutlookNotes = true;
								if (doContentScan == true && scanNotesContent == true)
								{
									objScanSettings.ScanNotesContent = true;
								}
							}
							else if (lastFullOutlookNotesScan != null)
							{
								durSinceLastLogging = System.DateTime.Now - (DateTime)lastFullOutlookNotesScan;
								gapBetweenLogs = durSinceLastLogging.TotalMilliseconds;
								if (gapBetweenLogs > timeToStartScanning)
								{
									objScanSettings.ScanOutlookNotes = true;
								}
								if (doContentScan == true && scanNotesContent == true)
								{
									objScanSettings.ScanNotesContent = true;
								}
							}
							else
							{
								objScanSettings.ScanOutlookNotes = true;
								if (doContentScan == true && scanNotesContent == true)
								{
									objScanSettings.ScanNotesContent = true;
								}
							}
						}

						if (scanCalendar == true)
						{
							if (needFullIndexRebuild == true || incrementalScanScheduleEnabled == true || olContentDmpReady == true)
							{
								objScanSettings.ScanOutlookCalendar = true;
								if (doContentScan == true && scanCalendarContent == true)
								{
									objScanSettings.ScanCalendarContent = true;
								}
							}
							else if (lastFullOutlookCalendarScan != null)
							{
								durSinceLastLogging = System.DateTime.Now - (DateTime)lastFullOutlookCalendarScan;
								gapBetweenLogs = durSinceLastLogging.TotalMilliseconds;
								if (gapBetweenLogs > timeToStartScanning)
								{
									objScanSettings.ScanOutlookCalendar = true;
								}
								if (doContentScan == true && scanCalendarContent == true)
								{
									objScanSettings.ScanCalendarContent = true;
								}
							}
							else
							{
								objScanSettings.ScanOutlookCalendar = true;
								if (doContentScan == true && scanCalendarContent == true)
								{
									objScanSettings.ScanCalendarContent = true;
								}
							}
						}

						if (scanEmail == true)
						{
							// Email is further limited by the includeEmail argument; when it is
							// false, no email flag is set here or in the catch-up branch.
							if (includeEmail == true)
							{
								if (needFullIndexRebuild == true || incrementalScanScheduleEnabled == true || olContentDmpReady == true)
								{
									objScanSettings.ScanOutlookEmail = true;
									if (doContentScan == true && scanEmailContent == true)
									{
										objScanSettings.ScanEmailContent = true;
									}
								}
								else if (lastFullOutlookEmailScan != null)
								{
									durSinceLastLogging = System.DateTime.Now - (DateTime)lastFullOutlookEmailScan;
									gapBetweenLogs = durSinceLastLogging.TotalMilliseconds;
									if (gapBetweenLogs > timeToStartScanning)
									{
										objScanSettings.ScanOutlookEmail = true;
									}
									if (doContentScan == true && scanEmailContent == true)
									{
										objScanSettings.ScanEmailContent = true;
									}
								}
								else
								{
									objScanSettings.ScanOutlookEmail = true;
									if (doContentScan == true && scanEmailContent == true)
									{
										objScanSettings.ScanEmailContent = true;
									}
								}
							}
						}

						// Evernote does not take the OLCONTDMPREADY file into account.
						if (scanEvernote == true)
						{
							if (needFullIndexRebuild == true || incrementalScanScheduleEnabled == true)
							{
								objScanSettings.ScanEvernote = true;
								if (doContentScan == true && scanEvernoteContent == true)
								{
									objScanSettings.ScanEvernoteContent = true;
								}
							}
							else if (lastFullEvernoteScan != null)
							{
								durSinceLastLogging = System.DateTime.Now - (DateTime)lastFullEvernoteScan;
								gapBetweenLogs = durSinceLastLogging.TotalMilliseconds;
								if (gapBetweenLogs > timeToStartScanning)
								{
									objScanSettings.ScanEvernote = true;
								}
								if (doContentScan == true && scanEvernoteContent == true)
								{
									objScanSettings.ScanEvernoteContent = true;
								}
							}
							else
							{
								objScanSettings.ScanEvernote = true;
								if (doContentScan == true && scanEvernoteContent == true)
								{
									objScanSettings.ScanEvernoteContent = true;
								}
							}
						}
					}
				}
				else
				{
					// Catch-up branch: the app ran recently and nothing is scheduled, so a source
					// starts only when it has no recorded full scan. A missing directory-scan date
					// starts directory scanning, plus content scanning when doContentScan is on.
					if (lastFullFileDirectoriesScan == null)
					{
						if (scanMyDocuments == true || scanOptDir6 == true || scanOptDir7 == true || scanOptDir8 == true || scanOptDir9 == true)
						{
							scanDoneAtStarting = true;
							objScanSettings.ScanFileDirs = true;
							if (doContentScan == true)
							{
								objScanSettings.ScanFileContent = true;
							}
						}
					}

					// A missing content-scan date on its own adds only content scanning of the
					// directories, without setting ScanFileDirs.
					if (lastFullFileDirectoriesContentScan == null)
					{
						if (scanMyDocuments == true || scanOptDir6 == true || scanOptDir7 == true || scanOptDir8 == true || scanOptDir9 == true)
						{
							scanDoneAtStarting = true;
							if (doContentScan == true)
							{
								objScanSettings.ScanFileContent = true;
							}
						}
					}


					// Browser and Outlook sources are checked only for a Local host. Tasks, notes
					// and calendar here set only their scan flags; their content flags come from
					// the email block below.
					if (EngineManager.Instance.HostType == EngineHostTypes.Local)
					{
						if (lastFullIExplorerScan == null)
						{
							if (scanIExplorer == true)
							{
								scanDoneAtStarting = true;
								objScanSettings.ScanIEFavorites = true;
							}
						}

						if (lastFullChromeScan == null)
						{
							if (scanChrome == true)
							{
								scanDoneAtStarting = true;
								objScanSettings.ScanChromeFavorites = true;
							}
						}

						if (lastFullFirefoxScan == null)
						{
							if (scanFirefox == true)
							{
								scanDoneAtStarting = true;
								objScanSettings.ScanFirefoxFavorites = true;
							}
						}

						if (lastFullOutlookContactsScan == null)
						{
							if (scanContacts == true)
							{
								scanDoneAtStarting = true;
								objScanSettings.ScanOutlookContacts = true;
							}
						}

						if (lastFullOutlookGALScan == null)
						{
							if (scanGlobalAddrList == true)
							{
								scanDoneAtStarting = true;
								objScanSettings.ScanOutlookGlobalAddressList = true;
							}
						}

						if (lastFullOutlookTasksScan == null)
						{
							if (scanTasks == true)
							{
								scanDoneAtStarting = true;
								objScanSettings.ScanOutlookTasks = true;
							}
						}

						if (lastFullOutlookNotesScan == null)
						{
							if (scanNotes == true)
							{
								scanDoneAtStarting = true;
								objScanSettings.ScanOutlookNotes = true;
							}
						}

						if (lastFullOutlookCalendarScan == null)
						{
							if (scanCalendar == true)
							{
								scanDoneAtStarting = true;
								objScanSettings.ScanOutlookCalendar = true;
							}
						}

						if (lastFullEvernoteScan == null)
						{
							if (scanEvernote == true)
							{
								scanDoneAtStarting = true;
								objScanSettings.ScanEvernote = true;
								if (doContentScan == true && scanEvernoteContent == true)
								{
									objScanSettings.ScanEvernoteContent = true;
								}
							}
						}
						// When the OLCONTDMPREADY file exists, email scanning starts even though a
						// full email scan is recorded. This path also turns on the task, notes and
						// calendar content flags when doContentScan and each one's own content
						// setting are on.
						if (lastFullOutlookEmailScan == null || olContentDmpReady == true)
						{
							if (scanEmail == true)
							{
								if (includeEmail == true)
								{
									scanDoneAtStarting = true;
									objScanSettings.ScanOutlookEmail = true;
									if (doContentScan == true && scanEmailContent == true)
									{
										objScanSettings.ScanEmailContent = true;
									}
									if (doContentScan == true && scanTasksContent == true)
									{
										objScanSettings.ScanTaskContent = true;
									}
									if (doContentScan == true && scanNotesContent == true)
									{
										objScanSettings.ScanNotesContent = true;
									}
									if (doContentScan == true && scanCalendarContent == true)
									{
										objScanSettings.ScanCalendarContent = true;
									}
								}
							}
						}
					}
				}
				#endregion
				
				// A scan is launched only when some branch above marked a source.
				if (scanDoneAtStarting == true)
				{
					// The result of StartNewScan replaces the empty result created at the top and
					// is what this method returns.
					startScanResult = StartNewScan(objScanSettings, true, true);
					// StartNewScan can return a result that is already cancelled, failed or
					// finished; the status is then set back to ScanStopped so the next call can
					// start again.
					if (startScanResult.Cancelled == true ||
					startScanResult.Error == true ||
					startScanResult.Finished == true)
					{
						scanStatus.StatusType = ScanStatusTypes.ScanStopped;
					}
					else
					{
						// Only a run still in progress records the incremental schedule time. It
						// is written in the invariant culture format and saved at once, so the
						// next call measures its Days gap from now.
						if (incrementalScanScheduleEnabled == true)
						{
							lastIncrementalScanScheduleRun = DateTime.Now;
							DataManager.Instance.WriteDatabaseSettingValueToKey("LastIncrementalScanScheduleRun", lastIncrementalScanScheduleRun.ToString(CultureInfo.InvariantCulture.DateTimeFormat));
							DataManager.Instance.SaveDatabaseSettings();
						}
					}
				}
				else
				{
					// Nothing was due: the status returns to ScanStopped, the starting message is
					// cleared, and ScanCompletedCallBack, when set, receives an empty ScanResult
					// so listeners learn the run is over.
					scanStatus.StatusType = ScanStatusTypes.ScanStopped;
					scanProgress.UpdateMessage = "";
					if (ScanCompletedCallBack != null)
					{
						ScanCompletedCallBack(new ScanResult());
					}
				}

				// Reached whenever the method got past the ScanStopped check, whether or not a
				// scan started; this timestamp is the base for the next call's gap test.
				lastAppRunningTimeLogged = DateTime.Now;

				// Stored in the invariant culture format so the text does not depend on regional
				// settings.
				DataManager.Instance.WriteDatabaseSettingValueToKey("LastAppRunningTimeLogged", lastAppRunningTimeLogged.ToString(CultureInfo.InvariantCulture.DateTimeFormat));
				// The previous timer is stopped and disposed before a new one is created, so
				// repeated calls do not leave several timers raising appRunningLogTimer_Elapsed.
				if (appRunningLogTimer != null)
				{
					appRunningLogTimer.Stop();
					appRunningLogTimer.Dispose();
				}
				// System.Timers.Timer repeats by default because AutoReset is true, so the handler
				// runs every appRunningLogTimerInterval milliseconds once Enabled is set.
				appRunningLogTimer = new System.Timers.Timer();
				appRunningLogTimer.Interval = appRunningLogTimerInterval;
				appRunningLogTimer.Elapsed += new ElapsedEventHandler(appRunningLogTimer_Elapsed);
				appRunningLogTimer.Enabled = true;
			}

			// Either the default ScanResult created at the top or the result from StartNewScan.
			return startScanResult;
        }

      
        #endregion
    }
}
