/*
 * Holds the application's scan and schedule settings, fills them with defaults when constructed,
 * and saves and loads them as XML. The constructor stores three flags and calls
 * InitializeDefaultSettings. That method creates six enabled scan directories and content-scan
 * settings whose account, deleted-item and item-limit values follow those flags. ScanDirectories
 * is keyed by ScanDirSetting.GetHashCode(), and the add, replace, remove, lookup and enable
 * methods each build a probe ScanDirSetting from a path to get that key, all under lockObj.
 * SerializeToXMLFile writes the [DataMember] properties with DataContractSerializer.
 * DeserializeFromXMLFile reads that output back by hand, hands nested settings to their own
 * DeserializeFromXMLReader methods, and checks the count of recognised elements against
 * ExpectedPropertyCount.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;

namespace DorneRix.Ralvotro.CommonTypes.ScanSettings
{
    /// <summary>
    /// Only members marked [DataMember] reach the file written by SerializeToXMLFile. The three
    /// flag fields, lockObj and CloudSyncDirectories are left out, so a loaded file cannot change
    /// them.
    /// </summary>
    [DataContract]
    public class SettingsRALVOTRO
    {
        /// <summary>
        /// The three flags are set once by the constructor. They choose the branch in
        /// InitializeDefaultSettings and are passed to every ContentScanSettingOutlook and
        /// ContentScanSettingOutlookEmail this class creates, both as defaults and when those
        /// objects are rebuilt during a load.
        /// </summary>
        private bool justUnlocked;
        private bool suspendEncapsulation;
        private bool activated;

        //New Settings may require different numbers of parameters, hence:
        private object lockObj = new object();
        /// <summary>
        /// This is the default for the count check at the end of DeserializeFromXMLFile. It equals
        /// the number of [DataMember] properties and the number of case labels there. When a file
        /// contains an ExpectedPropertyCount element, the value read from the file replaces it
        /// before the check runs.
        /// </summary>
        private int expectedPropertyCount = 52;

        /// <summary>
        /// Backed by settingsRALVOTROVersion. DeserializeFromXMLFile writes that field directly
        /// and, after a successful load, sets it to thisRALVOTROVersion.
        /// </summary>
        [DataMember]
        public int SettingsRALVOTROVersion
        {
            get { return settingsRALVOTROVersion; }
            set { settingsRALVOTROVersion = value; }
        }


        /// <summary>
        /// Saved so that a file carries the element count its own load must reach.
        /// DeserializeFromXMLFile reads it back into the same field it compares against.
        /// </summary>
        [DataMember()]
        public int ExpectedPropertyCount
        {
            get { return expectedPropertyCount; }
            set { expectedPropertyCount = value; }
        }


        [DataMember()]
        public bool IsInTestMode { get; set; }


        /// <summary>
        /// The keys are ScanDirSetting.GetHashCode() values, not paths. A key is computed once,
        /// when the entry is added, so later changes to a stored object never re-key its entry.
        /// </summary>
        [DataMember()]
        public Dictionary<int, ScanDirSetting> ScanDirectories { get; set; }


        /// <summary>
        /// Not a [DataMember] and not set by the constructor, so it stays null until
        /// DeserializeFromXMLFile assigns a new dictionary. It is filled through
        /// AddNewCloudSyncDirHandler, which ScanDirSetting objects loaded from file receive.
        /// </summary>
        public Dictionary<int, CloudSyncDirSetting> CloudSyncDirectories { get; set; }


        [DataMember()]
        public string ADATSourceDirPath { get; set; }


        [DataMember()]
        public string ADATTargetDirPath { get; set; }


        /// <summary>
        /// The next two values and IndexOfLastOutlookEmailRead default to an empty string and 0.
        /// The loader copies them back as text and as Convert.ToInt32 of that text.
        /// </summary>
        [DataMember()]
        public string EntryIdOfLastOutlookEmailFolderRead { get; set; }


        [DataMember()]
        public string EntryIdOfLastOutlookEmailRead { get; set; }


        [DataMember()]
        public int IndexOfLastOutlookEmailRead { get; set; }


        [DataMember()]
        public bool DoFullScanOnNextStart { get; set; }


        /// <summary>
        /// Every LastFull…ScanDate default is DateTime.Now.AddYears(-1) at construction time. A
        /// settings object built at 09:00 on some day therefore reports all full scans as done at
        /// 09:00 on the same date one year earlier.
        /// </summary>
        [DataMember()]
        public DateTime LastFullFileDirsScanDate { get; set; }


        [DataMember()]
        public DateTime LastFullIExplorerScanDate { get; set; }


        [DataMember()]
        public DateTime LastFullFireFoxScanDate { get; set; }


        [DataMember()]
        public DateTime LastFullChromeScanDate { get; set; }


        [DataMember()]
        public DateTime LastFullOutlookContactsScanDate { get; set; }


        [DataMember()]
        public DateTime LastFullOutlookGALScanDate { get; set; }


        [DataMember()]
        public DateTime LastFullOutlookTasksScanDate { get; set; }


        [DataMember()]
        public DateTime LastFullOutlookNotesScanDate { get; set; }


        [DataMember()]
        public DateTime LastFullOutlookCalendarScanDate { get; set; }


        [DataMember()]
        public DateTime LastFullOutlookEmailScanDate { get; set; }


        [DataMember()]
        public bool IExplorerScanSelected { get; set; }


        [DataMember()]
        public bool FireFoxScanSelected { get; set; }


        [DataMember()]
        public bool ChromeScanSelected { get; set; }


        /// <summary>
        /// Defaults are 5 for both OutlookCommTimeout and OutlookCommAttempts. The class does not
        /// bound or check either value.
        /// </summary>
        [DataMember()]
        public int OutlookCommTimeout { get; set; }


        [DataMember()]
        public int OutlookCommAttempts { get; set; }


        [DataMember()]
        public bool OutlookContactsScanSelected { get; set; }


        [DataMember()]
        public bool OutlookGALScanSelected { get; set; }


        [DataMember()]
        public bool OutlookTasksScanSelected { get; set; }


        [DataMember()]
        public bool OutlookNotesScanSelected { get; set; }


        [DataMember()]
        public bool OutlookCalendarScanSelected { get; set; }


        [DataMember()]
        public bool OutlookEmailScanSelected { get; set; }


        [DataMember()]
        public bool EvernoteScanSelected { get; set; }


        [DataMember()]
        public DateTime LastFullEvernoteScanDate { get; set; }


        [DataMember()]
        public DateTime LastAppRunningTimeLogged { get; set; }


        [DataMember()]
        public double FlingDragTicksThreshold { get; set; }


        [DataMember()]
        public bool PreviewWebPages { get; set; }


        [DataMember()]
        public bool AutoStartOutlook { get; set; }


        [DataMember()]
        public bool ShowAppInTaskBar { get; set; }


        /// <summary>
        /// Kept as free text; the default is "Daily,01/01/1900 9:30 AM". This class neither parses
        /// nor validates the schedule strings, so malformed text is stored and saved unchanged.
        /// </summary>
        [DataMember()]
        public string IncrementalScanSchedule { get; set; }


        [DataMember()]
        public DateTime LastIncrementalScanScheduleRun { get; set; }


        [DataMember()]
        public string FullRebuildSchedule { get; set; }


        [DataMember()]
        public DateTime LastFullRebuildScheduleRun { get; set; }
        
        [DataMember()]
        public bool FullIndexRebuildScheduleEnabled { get; set; }

        [DataMember()]
        public bool UseRalvotroFuzzyContentSearch { get; set; }
        /// <summary>
        /// The five FuzzyContent objects are created in InitializeDefaultSettings. The loader
        /// replaces each one with a freshly constructed instance before reading its element, so a
        /// non-empty element overwrites every default that object had.
        /// </summary>
        [DataMember()]
        public ContentScanSettingOutlook FuzzyContentNotes { get; set; }
        [DataMember()]
        public ContentScanSettingOutlook FuzzyContentCalendar { get; set; }
        [DataMember()]
        public ContentScanSettingOutlook FuzzyContentTasks { get; set; }
        [DataMember()]
        public ContentScanSettingOutlookEmail FuzzyContentEmail { get; set; }
        [DataMember()]
        public ContentScanSetting FuzzyContentEvernote { get; set; }
        [DataMember()]
        public bool FuzzyContentDetectProximity { get; set; }

        [DataMember()]
        public DateTime LastFullFileDirsContentScanDate { get; set; }


        [DataMember()]
        public bool RebuildEmailCacheFileRequired { get; set; }

        /// <summary>
        /// settingsRALVOTROVersion holds the version read from the file. thisRALVOTROVersion is the
        /// version of this code, compared and copied over after a successful load.
        /// </summary>
        private int settingsRALVOTROVersion = 1;
        private int thisRALVOTROVersion = 1;

        /// <summary>
        /// The order matters. The flags must be stored before InitializeDefaultSettings runs,
        /// because its branch reads them. ScanDirectories must exist before it too, because it Adds
        /// into the dictionary instead of creating one.
        /// </summary>
        public SettingsRALVOTRO(bool setA, bool setB, bool setC)
        {
            this.justUnlocked = setA;
            this.suspendEncapsulation = setB;
            this.activated = setC;
            ScanDirectories = new Dictionary<int, ScanDirSetting>();
            this.InitializeDefaultSettings();
        }

        /// <summary>
        /// Adds to the existing ScanDirectories rather than replacing it. Dictionary.Add throws
        /// ArgumentException whenever a computed key is already present, so calling this a second
        /// time on the same instance can throw.
        /// </summary>
        public void InitializeDefaultSettings()
        {
            IsInTestMode = false;

            ADATSourceDirPath = "C:\\";
            ADATTargetDirPath = "C:\\";

            // The constructor argument is null here. ScanDirSetting objects loaded from file
            // receive AddNewCloudSyncDirHandler in this position instead.
            ScanDirSetting scanDirSetting = new ScanDirSetting(null);
            scanDirSetting.DirectoryPath = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            scanDirSetting.Enabled = true;
            // The key is taken after DirectoryPath is set, the same way the lookup methods compute
            // their probe key from a path.
            ScanDirectories.Add(scanDirSetting.GetHashCode(), scanDirSetting);

            ScanDirSetting scanDirSetting1 = new ScanDirSetting(null);
            scanDirSetting1.DirectoryPath = Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
            scanDirSetting1.Enabled = true;
            ScanDirectories.Add(scanDirSetting1.GetHashCode(), scanDirSetting1);

            ScanDirSetting scanDirSetting2 = new ScanDirSetting(null);
            scanDirSetting2.DirectoryPath = Environment.GetFolderPath(System.Environment.SpecialFolder.MyMusic);
            scanDirSetting2.Enabled = true;
            ScanDirectories.Add(scanDirSetting2.GetHashCode(), scanDirSetting2);

            ScanDirSetting scanDirSetting3 = new ScanDirSetting(null);
            scanDirSetting3.DirectoryPath = Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures);
            scanDirSetting3.Enabled = true;
            ScanDirectories.Add(scanDirSetting3.GetHashCode(), scanDirSetting3);

            ScanDirSetting scanDirSetting4 = new ScanDirSetting(null);
            scanDirSetting4.DirectoryPath = Environment.GetFolderPath(System.Environment.SpecialFolder.MyVideos);
            scanDirSetting4.Enabled = true;
            ScanDirectories.Add(scanDirSetting4.GetHashCode(), scanDirSetting4);

            ScanDirSetting scanDirSetting5 = new ScanDirSetting(null);
            scanDirSetting5.DirectoryPath = Environment.GetFolderPath(System.Environment.SpecialFolder.Favorites);
            scanDirSetting5.Enabled = true;
            ScanDirectories.Add(scanDirSetting5.GetHashCode(), scanDirSetting5);

            EntryIdOfLastOutlookEmailFolderRead = string.Empty;

            EntryIdOfLastOutlookEmailRead = string.Empty;

            IndexOfLastOutlookEmailRead = 0;

            DoFullScanOnNextStart = true;

            LastFullFileDirsScanDate = DateTime.Now.AddYears(-1);

            LastFullIExplorerScanDate = DateTime.Now.AddYears(-1);

            LastFullFireFoxScanDate = DateTime.Now.AddYears(-1);

            LastFullChromeScanDate = DateTime.Now.AddYears(-1);

            LastFullOutlookContactsScanDate = DateTime.Now.AddYears(-1);

            LastFullOutlookGALScanDate = DateTime.Now.AddYears(-1);

            LastFullOutlookTasksScanDate = DateTime.Now.AddYears(-1);

            LastFullOutlookNotesScanDate = DateTime.Now.AddYears(-1);

            LastFullOutlookCalendarScanDate = DateTime.Now.AddYears(-1);

            LastFullOutlookEmailScanDate = DateTime.Now.AddYears(-1);

            IExplorerScanSelected = true;

            FireFoxScanSelected = true;

            ChromeScanSelected = true;

            OutlookCommTimeout = 5;

            OutlookCommAttempts = 5;

            OutlookContactsScanSelected = true;

            OutlookGALScanSelected = false;

            OutlookTasksScanSelected = true;

            OutlookNotesScanSelected = true;

            OutlookCalendarScanSelected = true;

            OutlookEmailScanSelected = true;

            EvernoteScanSelected = true;

            LastFullEvernoteScanDate = DateTime.Now.AddYears(-1);

           

            LastAppRunningTimeLogged = DateTime.Now.AddYears(-1);

            FlingDragTicksThreshold = 0.3;

            PreviewWebPages = true;

            AutoStartOutlook = true;

            ShowAppInTaskBar = true;

            // The full-rebuild default below follows the same text shape: a period word, a comma,
            // then a date and time.
            IncrementalScanSchedule = "Daily,01/01/1900 9:30 AM";

            LastIncrementalScanScheduleRun = DateTime.Now.AddYears(-1);

            FullRebuildSchedule = "Weekly,01/01/1900 8:00 PM";

            LastFullRebuildScheduleRun = DateTime.Now.AddYears(-1);
            
            FullIndexRebuildScheduleEnabled = true;
            
            UseRalvotroFuzzyContentSearch = true;
            // Only the first entry, for the Personal folder, is given a generic FileScanSetting.
            // The dictionary holds that same reference, so the change shows up through
            // ScanDirectories even though the entry was added earlier.
            FileScanSetting fileScanSettingsDefaultAllTypes = new FileScanSetting((string)null);
            scanDirSetting.FileScanSettingsAllTypesGeneric = fileScanSettingsDefaultAllTypes;

            // These constructors receive the three flags. FuzzyContentEvernote takes only its item
            // type and is not touched by the branch below.
            FuzzyContentNotes = new ContentScanSettingOutlook(ScanItemTypes.OutlookNotes, justUnlocked, suspendEncapsulation, activated);
            FuzzyContentCalendar = new ContentScanSettingOutlook(ScanItemTypes.OutlookCalendar, justUnlocked, suspendEncapsulation, activated);
            FuzzyContentTasks = new ContentScanSettingOutlook(ScanItemTypes.OutlookTasks, justUnlocked, suspendEncapsulation, activated);
            FuzzyContentEmail = new ContentScanSettingOutlookEmail(justUnlocked, suspendEncapsulation, activated);
            FuzzyContentEvernote = new ContentScanSetting(ScanItemTypes.Evernote);


            // The first branch is taken if any one of the three flags is true; the else branch
            // only when all three are false. The two branches set the same four email and account
            // fields to opposite values, and MaxNumItems to 0 versus 10000.
            if (this.justUnlocked || this.suspendEncapsulation || this.activated)
            {
                FuzzyContentNotes.FuzzyContentAllAccounts = true;

                FuzzyContentCalendar.FuzzyContentAllAccounts = true;

                FuzzyContentTasks.FuzzyContentAllAccounts = true;

                FuzzyContentEmail.FuzzyContentAllAccounts = true;

                FuzzyContentEmail.FuzzyContentDeletedEmailItems = true;

                FuzzyContentEmail.MaxNumItems = 0;


                // Builds a FileScanSetting only to compute the "ONE" key. TryGetValue then
                // overwrites the variable with the stored instance, or with null on a miss. So
                // IndexTopNTerms is changed only on the setting already held by the
                // Personal-folder entry, and only if that entry has one.
                FileScanSetting fileScanSettingRecognizedForScanType = new FileScanSetting("ONE");

                if (scanDirSetting.FileScanSettingsSpecifcByType.TryGetValue(fileScanSettingRecognizedForScanType.GetHashCodeByFileExtension("ONE"), out(fileScanSettingRecognizedForScanType)))
                {
                    fileScanSettingRecognizedForScanType.ContentScanSettings.IndexTopNTerms = 0;
                }
            }
            else
            {
                FuzzyContentNotes.FuzzyContentAllAccounts = false;

                FuzzyContentCalendar.FuzzyContentAllAccounts = false;

                FuzzyContentTasks.FuzzyContentAllAccounts = false;

                FuzzyContentEmail.FuzzyContentAllAccounts = false;

                FuzzyContentEmail.FuzzyContentDeletedEmailItems = false;

                FuzzyContentEmail.MaxNumItems = 10000;

               
            }
            // The rest are set the same way whichever branch ran.
            FuzzyContentDetectProximity = true;

            LastFullFileDirsContentScanDate = DateTime.Now.AddYears(-1);

            RebuildEmailCacheFileRequired = false;

        }

        /// <summary>
        /// Adds a fresh ScanDirSetting for newDirPath and returns true only if that key was absent.
        /// The old path is removed only after a successful add. For example, ("C:\B", "C:\A") with
        /// only A present adds B, removes A and returns true. ("C:\A", "C:\B") with A present
        /// returns false and leaves B alone. A null oldDirPath makes the call a plain add. Nothing
        /// from the old entry, such as Enabled, is carried over.
        /// </summary>
        public bool AddReplaceScanDirectory(string newDirPath, string oldDirPath)
        {
            bool success = false;

            // An empty string is rejected with the same ArgumentNullException as null.
            if (String.IsNullOrEmpty(newDirPath)) { throw new ArgumentNullException("newDirPath"); }

            lock (lockObj)
            {
                ScanDirSetting objScanDirSet = null;
                int dirFileScanHashKey = 0;

                ScanDirSetting objScanDirSetNew = new ScanDirSetting(null);
                objScanDirSetNew.DirectoryPath = newDirPath;

                // The probe's hash code is the lookup key, so this relies on the probe hashing the
                // same way a stored entry with the same DirectoryPath did when it was added.
                dirFileScanHashKey = objScanDirSetNew.GetHashCode();

                if (!ScanDirectories.TryGetValue(dirFileScanHashKey, out(objScanDirSet)))
                {
                    ScanDirectories.Add(dirFileScanHashKey, objScanDirSetNew);
                    success = true;
                }

                //now find and remove any Dir Scan Setting IF we did indeed add a replacement Dir Scan Setting:
                if ((success) && (!string.IsNullOrEmpty(oldDirPath)))
                {
                    objScanDirSet = new ScanDirSetting(null);
                    objScanDirSet.DirectoryPath = oldDirPath;
                    dirFileScanHashKey = objScanDirSet.GetHashCode();
                    // The old path goes through the same probe-and-key steps. An old path that was
                    // never present is silently ignored and does not change the returned true.
                    if (ScanDirectories.TryGetValue(dirFileScanHashKey, out(objScanDirSet)))
                    {
                        ScanDirectories.Remove(dirFileScanHashKey);
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Returns the stored instance itself, not a copy, or null when no entry has the probe's
        /// key. Callers that change the result do so outside lockObj. dirPath is not checked before
        /// the probe is built.
        /// </summary>
        public ScanDirSetting GetDirectorySetting(string dirPath)
        {
            ScanDirSetting objScanDirSet = null;
            int dirFileScanHashKey = 0;

            lock (lockObj)
            {
                objScanDirSet = new ScanDirSetting(null);
                objScanDirSet.DirectoryPath = dirPath;
                dirFileScanHashKey = objScanDirSet.GetHashCode();
                if (!ScanDirectories.TryGetValue(dirFileScanHashKey, out(objScanDirSet)))
                {
                    objScanDirSet = null;
                }
            }

            return objScanDirSet;
        }

        /// <summary>
        /// Returns true only when an entry with the probe's key existed and was removed. Null or
        /// empty paths throw ArgumentNullException before the lock is taken.
        /// </summary>
        public bool RemoveScanDirectory(string dirPath)
        {
            bool success = false;

            if (String.IsNullOrEmpty(dirPath)) { throw new ArgumentNullException("dirPath"); }

            lock (lockObj)
            {
                ScanDirSetting objScanDirSet = null;
                int dirFileScanHashKey = 0;

                objScanDirSet = new ScanDirSetting(null);
                objScanDirSet.DirectoryPath = dirPath;
                dirFileScanHashKey = objScanDirSet.GetHashCode();

                if (ScanDirectories.TryGetValue(dirFileScanHashKey, out(objScanDirSet)))
                {
                    ScanDirectories.Remove(dirFileScanHashKey);
                    success = true;
                }

            }

            return success;
        }

        /// <summary>
        /// This changes the stored instance in place and returns false when the path is unknown.
        /// Like the methods above, it takes lockObj.
        /// </summary>
        public bool SetScanDirEnabled(string dirPath, bool isEnabled)
        {
            bool success = false;

            lock (lockObj)
            {
            // Unlike AddReplaceScanDirectory and RemoveScanDirectory, dirPath is not checked for
            // null or empty before the probe is built.
            ScanDirSetting objScanDirSet = new ScanDirSetting(null);
            objScanDirSet.DirectoryPath = dirPath;
            int dirFileScanHashKey = objScanDirSet.GetHashCode();

            if (ScanDirectories.TryGetValue(dirFileScanHashKey, out(objScanDirSet)))
            {
                objScanDirSet.Enabled = isEnabled;
                success = true;
            }
            }
            return success;
        }

        /// <summary>
        /// FileMode.Create truncates or replaces any existing file. Whenever the method returns, it
        /// returns true: failures from opening the stream or from WriteObject propagate as
        /// exceptions, and the finally closes the stream once it was opened.
        /// </summary>
        public bool SerializeToXMLFile(string filePathName)
        {
            FileStream streamWrite = new FileStream(filePathName, FileMode.Create);
            DataContractSerializer dcSerializer = new DataContractSerializer(typeof(SettingsRALVOTRO));

            try
            {
                dcSerializer.WriteObject(streamWrite, this);
            }
            finally
            {
                streamWrite.Close();
            }

            return true;
        }

        /// <summary>
        /// Requires CloudSyncDirectories to be assigned, which happens only inside
        /// DeserializeFromXMLFile. The key is cloudSyncDir.GetHashCode(), and a repeated key makes
        /// Dictionary.Add throw ArgumentException.
        /// </summary>
        public void AddNewCloudSyncDirHandler(CloudSyncDirSetting cloudSyncDir)
        {
            this.CloudSyncDirectories.Add(cloudSyncDir.GetHashCode(), cloudSyncDir);
        }

        /// <summary>
        /// Reads a file written by SerializeToXMLFile element by element instead of through
        /// DataContractSerializer. Only the 52 element names listed below are counted. On success
        /// the result has Succeeded = true and the version is brought up to thisRALVOTROVersion. A
        /// nested read that fails is returned at once, leaving the fields read so far already
        /// assigned.
        /// </summary>
        public SerializationResult DeserializeFromXMLFile(string filePathName)
        {
            // Fields are assigned as their elements are met, so nothing rolls back on failure.
            // Parse errors from Convert and XmlConvert, and duplicate dictionary keys, throw out
            // of this method rather than coming back as a failed SerializationResult.
            SerializationResult serResult = new SerializationResult();
            SerializationResult subResult = null;
            int deserializedPropCount = 0;

            XmlReaderSettings readerSettings = new XmlReaderSettings();
            // These settings act only when the file declares a DTD, and XmlResolver null stops any
            // external resource from being loaded. Files from SerializeToXMLFile declare none.
            readerSettings.DtdProcessing = DtdProcessing.Parse;
            readerSettings.ValidationType = ValidationType.DTD;
            readerSettings.XmlResolver = null;

            using (XmlReader reader = XmlReader.Create(filePathName, readerSettings))
            {
                while (reader.Read())
                {
                    subResult = null;
                    // IsStartElement moves past whitespace and similar nodes to content first.
                    // Only start tags reach the switch, and end tags and text fall through to the
                    // next Read.
                    if (reader.IsStartElement())
                    {
                        // reader.Name is the qualified name. An element written with a namespace
                        // prefix would not match these cases and would be skipped uncounted.
                        switch (reader.Name.ToString())
                        {
                            case "SettingsRALVOTROVersion":
                                // ReadString returns the element's text and leaves the reader on
                                // its end tag, so the next Read moves on to the following sibling.
                                this.settingsRALVOTROVersion = Convert.ToInt32(reader.ReadString());
                                break;
                            case "ExpectedPropertyCount":
                                this.expectedPropertyCount = Convert.ToInt32(reader.ReadString());
                                break;
                            case "ADATSourceDirPath":
                                this.ADATSourceDirPath = reader.ReadString();
                                break;
                            case "ADATTargetDirPath":
                                this.ADATTargetDirPath = reader.ReadString();
                                break;
                            case "IsInTestMode":
                                // Convert.ToBoolean accepts "true" and "false" in any letter case,
                                // which covers what DataContractSerializer writes. Other text
                                // throws FormatException.
                                this.IsInTestMode = Convert.ToBoolean(reader.ReadString());
                                break;
                            case "ScanDirectories":
                                // An empty <ScanDirectories/> clears the defaults built in the
                                // constructor, and it is still counted below.
                                if (!reader.IsEmptyElement)
                                {
                                    // Disposing the subtree reader leaves the outer reader on the
                                    // closing ScanDirectories tag. So the nested entry elements
                                    // are consumed here and never reach this switch or the count.
                                    using (XmlReader Subreader = reader.ReadSubtree())
                                    {
                                        // serResult now refers to the sub-reader's result object.
                                        // On success that same object is the one marked and
                                        // returned at the end.
                                        serResult = ReadXMLSubTreeIntoScanDirectories(Subreader);
                                        if (!serResult.Succeeded) { return serResult; }
                                    }
                                }
                                else
                                {
                                    ScanDirectories = new Dictionary<int, ScanDirSetting>();
                                    CloudSyncDirectories = new Dictionary<int, CloudSyncDirSetting>();
                                }
                                break;
                            case "EntryIdOfLastOutlookEmailFolderRead":
                                this.EntryIdOfLastOutlookEmailFolderRead = reader.ReadString();
                                break;
                            case "EntryIdOfLastOutlookEmailRead":
                                this.EntryIdOfLastOutlookEmailRead = reader.ReadString();
                                break;
                            case "IndexOfLastOutlookEmailRead":
                                this.IndexOfLastOutlookEmailRead = Convert.ToInt32(reader.ReadString());
                                break;
                            case "DoFullScanOnNextStart":
                                this.DoFullScanOnNextStart = Convert.ToBoolean(reader.ReadString());
                                break;
                            case "LastFullFileDirsScanDate":
                                // Convert.ToDateTime parses using the current culture. The
                                // ISO-style text DataContractSerializer writes for DateTime is
                                // accepted by that parse.
                                this.LastFullFileDirsScanDate = Convert.ToDateTime(reader.ReadString());
                                break;
                            case "LastFullIExplorerScanDate":
                                this.LastFullIExplorerScanDate = Convert.ToDateTime(reader.ReadString());
                                break;
                            case "LastFullFireFoxScanDate":
                                this.LastFullFireFoxScanDate = Convert.ToDateTime(reader.ReadString());
                                break;
                            case "LastFullChromeScanDate":
                                this.LastFullChromeScanDate = Convert.ToDateTime(reader.ReadString());
                                break;
                            case "LastFullOutlookContactsScanDate":
                                this.LastFullOutlookContactsScanDate = Convert.ToDateTime(reader.ReadString());
                                break;
                            case "LastFullOutlookGALScanDate":
                                this.LastFullOutlookGALScanDate = Convert.ToDateTime(reader.ReadString());
                                break;
                            case "LastFullOutlookTasksScanDate":
                                this.LastFullOutlookTasksScanDate = Convert.ToDateTime(reader.ReadString());
                                break;
                            case "LastFullOutlookNotesScanDate":
                                this.LastFullOutlookNotesScanDate = Convert.ToDateTime(reader.ReadString());
                                break;
                            case "LastFullOutlookCalendarScanDate":
                                this.LastFullOutlookCalendarScanDate = Convert.ToDateTime(reader.ReadString());
                                break;
                            case "LastFullOutlookEmailScanDate":
                                this.LastFullOutlookEmailScanDate = Convert.ToDateTime(reader.ReadString());
                                break;
                            case "IExplorerScanSelected":
                                this.IExplorerScanSelected = Convert.ToBoolean(reader.ReadString());
                                break;
                            case "FireFoxScanSelected":
                                this.FireFoxScanSelected = Convert.ToBoolean(reader.ReadString());
                                break;
                            case "ChromeScanSelected":
                                this.ChromeScanSelected = Convert.ToBoolean(reader.ReadString());
                                break;
                            case "OutlookCommTimeout":
                                this.OutlookCommTimeout = Convert.ToInt32(reader.ReadString());
                                break;
                            case "OutlookCommAttempts":
                                this.OutlookCommAttempts = Convert.ToInt32(reader.ReadString());
                                break;

                            case "OutlookContactsScanSelected":
                                this.OutlookContactsScanSelected = Convert.ToBoolean(reader.ReadString());
                                break;
                            case "OutlookGALScanSelected":
                                this.OutlookGALScanSelected = Convert.ToBoolean(reader.ReadString());
                                break;
                            case "OutlookTasksScanSelected":
                                this.OutlookTasksScanSelected = Convert.ToBoolean(reader.ReadString());
                                break;
                            case "OutlookNotesScanSelected":
                                this.OutlookNotesScanSelected = Convert.ToBoolean(reader.ReadString());
                                break;
                            case "OutlookCalendarScanSelected":
                                this.OutlookCalendarScanSelected = Convert.ToBoolean(reader.ReadString());
                                break;
                            case "OutlookEmailScanSelected":
                                this.OutlookEmailScanSelected = Convert.ToBoolean(reader.ReadString());
                                break;
                            case "EvernoteScanSelected":
                                this.EvernoteScanSelected = Convert.ToBoolean(reader.ReadString());
                                break;
                            case "LastFullEvernoteScanDate":
                                this.LastFullEvernoteScanDate = Convert.ToDateTime(reader.ReadString());
                                break;
                            case "LastAppRunningTimeLogged":
                                this.LastAppRunningTimeLogged = Convert.ToDateTime(reader.ReadString());
                                break;
                            case "FlingDragTicksThreshold":
                                this.FlingDragTicksThreshold = XmlConvert.ToDouble(reader.ReadString());
                                break;
                            case "PreviewWebPages":
                                this.PreviewWebPages = Convert.ToBoolean(reader.ReadString());
                                break;
                            case "AutoStartOutlook":
                                this.AutoStartOutlook = Convert.ToBoolean(reader.ReadString());
                                break;
                            case "ShowAppInTaskBar":
                                this.ShowAppInTaskBar = Convert.ToBoolean(reader.ReadString());
                                break;
                            case "IncrementalScanSchedule":
                                this.IncrementalScanSchedule = reader.ReadString();
                                break;
                            case "LastIncrementalScanScheduleRun":
                                this.LastIncrementalScanScheduleRun = Convert.ToDateTime(reader.ReadString());
                                break;
                            case "FullRebuildSchedule":
                                this.FullRebuildSchedule = reader.ReadString();
                                break;
                            case "LastFullRebuildScheduleRun":
                                this.LastFullRebuildScheduleRun = Convert.ToDateTime(reader.ReadString());
                                break;
                            case "FullIndexRebuildScheduleEnabled":
                                this.FullIndexRebuildScheduleEnabled = Convert.ToBoolean(reader.ReadString());
                                break;
                            case "UseRalvotroFuzzyContentSearch":
                                this.UseRalvotroFuzzyContentSearch = Convert.ToBoolean(reader.ReadString());
                                break;
                            case "FuzzyContentNotes":
                                if (!reader.IsEmptyElement)
                                {
                                    using (XmlReader Subreader = reader.ReadSubtree())
                                    {
                                        // Rebuilt with the current flags before reading, so values
                                        // missing from the element fall back to that constructor's
                                        // defaults, not to the ones from
                                        // InitializeDefaultSettings. An empty element keeps the
                                        // existing object.
                                        this.FuzzyContentNotes = new ContentScanSettingOutlook(ScanItemTypes.OutlookNotes, justUnlocked, suspendEncapsulation, activated);
                                        subResult = this.FuzzyContentNotes.DeserializeFromXMLReader(Subreader, true);
                                        if (!subResult.Succeeded) { return subResult; }
                                    }
                                }
                                break;
                            case "FuzzyContentCalendar":
                                if (!reader.IsEmptyElement)
                                {
                                    using (XmlReader Subreader = reader.ReadSubtree())
                                    {
                                        this.FuzzyContentCalendar = new ContentScanSettingOutlook(ScanItemTypes.OutlookCalendar, justUnlocked, suspendEncapsulation, activated);
                                        subResult = this.FuzzyContentCalendar.DeserializeFromXMLReader(Subreader, true);
                                        if (!subResult.Succeeded) { return subResult; }
                                    }
                                }
                                break;
                            case "FuzzyContentTasks":
                                if (!reader.IsEmptyElement)
                                {
                                    using (XmlReader Subreader = reader.ReadSubtree())
                                    {
                                        this.FuzzyContentTasks = new ContentScanSettingOutlook(ScanItemTypes.OutlookTasks, justUnlocked, suspendEncapsulation, activated);
                                        subResult = this.FuzzyContentTasks.DeserializeFromXMLReader(Subreader, true);
                                        if (!subResult.Succeeded) { return subResult; }
                                    }
                                }
                                break;
                            case "FuzzyContentEmail":
                                if (!reader.IsEmptyElement)
                                {
                                    using (XmlReader Subreader = reader.ReadSubtree())
                                    {
                                        // The email variant takes no item type but the same three
                                        // flags.
                                        this.FuzzyContentEmail = new ContentScanSettingOutlookEmail(justUnlocked, suspendEncapsulation, activated);
                                        subResult = this.FuzzyContentEmail.DeserializeFromXMLReader(Subreader, true);
                                        if (!subResult.Succeeded) { return subResult; }
                                    }
                                }
                                break;
                            case "FuzzyContentEvernote":
                                if (!reader.IsEmptyElement)
                                {
                                    using (XmlReader Subreader = reader.ReadSubtree())
                                    {
                                        // The Evernote setting is rebuilt from its item type
                                        // alone, as in InitializeDefaultSettings.
                                        this.FuzzyContentEvernote = new ContentScanSetting(ScanItemTypes.Evernote);
                                        subResult = this.FuzzyContentEvernote.DeserializeFromXMLReader(Subreader, true);
                                        if (!subResult.Succeeded) { return subResult; }
                                    }
                                }
                                break;
                            case "FuzzyContentDetectProximity":
                                this.FuzzyContentDetectProximity = Convert.ToBoolean(reader.ReadString());
                                break;
                            case "LastFullFileDirsContentScanDate":
                                this.LastFullFileDirsContentScanDate = Convert.ToDateTime(reader.ReadString());
                                break;
                            case "RebuildEmailCacheFileRequired":
                                this.RebuildEmailCacheFileRequired = Convert.ToBoolean(reader.ReadString());
                                break;
                            // continue skips the increment, so the root element and any
                            // unrecognised element are not counted. Children of an unrecognised
                            // element are still visited one by one, and any of them whose name
                            // matches a case is counted.
                            default:
                                continue;
                        }
                        // Runs once per matched start element. A repeated element counts each time
                        // and can make the total differ from the expected count.
                        deserializedPropCount++;
                    }
                }
                // Each recognised start element counts once, including SettingsRALVOTROVersion and
                // ExpectedPropertyCount themselves, and an empty ScanDirectories or FuzzyContent*
                // element. The expected value is the one read from the file when present,
                // otherwise the default 52. Adding a case here and a [DataMember] above means
                // raising that default by one, or older files and newer files will disagree.
                if (deserializedPropCount != this.expectedPropertyCount)
                {
                    // Because this check runs after the whole file is read, it uses the file's own
                    // ExpectedPropertyCount wherever that element appears in the file.
                    serResult.Succeeded = false;
                    // The example reads "...version:1 for SettingsRALVOTRO is 51 and 52 were
                    // expected. The current version is version:1."
                    serResult.Exception = new Exception("The number of properties deserialized from settings file version:" + this.settingsRALVOTROVersion.ToString()
                                                        + " for "
                                                        + this.GetType().Name
                                                        + " is " + deserializedPropCount.ToString()
                                                        + " and " + this.expectedPropertyCount.ToString()
                                                        + " were expected. The current version is version:" + this.thisRALVOTROVersion.ToString() + ".");
                    // By this point every recognised field has already been overwritten with file
                    // values, even though the load is reported as failed.
                    return serResult;
                }
            }
            // After a successful load the in-memory version becomes the current one, so the next
            // save writes thisRALVOTROVersion. The error message above still reports the file's
            // version.
            if (this.settingsRALVOTROVersion != thisRALVOTROVersion)
            {
                this.settingsRALVOTROVersion = thisRALVOTROVersion;
            }
            // Also reached when the file's version already equals thisRALVOTROVersion.
            serResult.Succeeded = true;
            return serResult;
        }

        /// <summary>
        /// Replaces both dictionaries up front, so the constructor's default directories are gone
        /// even if a later entry fails and an early failed result is returned. Expects the
        /// DataContractSerializer layout for Dictionary&lt;int, ScanDirSetting&gt;: one entry
        /// element per pair, each holding a key and a value.
        /// </summary>
        private SerializationResult ReadXMLSubTreeIntoScanDirectories(XmlReader reader)
        {
            SerializationResult serResult = new SerializationResult();
            ScanDirectories = new Dictionary<int, ScanDirSetting>();
            // Created before any entry is read because each ScanDirSetting below receives
            // AddNewCloudSyncDirHandler, which Adds into this dictionary.
            CloudSyncDirectories = new Dictionary<int, CloudSyncDirSetting>();

            string elementName = null;

            while (reader.Read())
            {
                if (reader.IsStartElement())
                {
                    elementName = reader.Name.ToString();
                    // The match uses the exact qualified name, including the "a:" prefix, so the
                    // load depends on the serializer writing that prefix for the dictionary's
                    // entries.
                    if (elementName == "a:KeyValueOfintScanDirSettingyUlTfUzJ")
                    {
                        using (XmlReader Subreader = reader.ReadSubtree())
                        {
                            // The handler ties this directory's cloud-sync entries to
                            // CloudSyncDirectories, which was recreated just above.
                            ScanDirSetting scanDirSetting = new ScanDirSetting(this.AddNewCloudSyncDirHandler);
                            while (Subreader.Read())
                            {
                                elementName = Subreader.Name.ToString();
                                // The entry's key element is never read, because the key is
                                // recomputed below from the deserialized object.
                                if (elementName == "a:Value")
                                {
                                    using (XmlReader ScanDirSettingReader = Subreader.ReadSubtree())
                                    {
                                        serResult = scanDirSetting.DeserializeFromXMLReader(ScanDirSettingReader, true);
                                        if (!serResult.Succeeded) { return serResult; }

                                        // Stops after the first value element. Disposing Subreader
                                        // then skips the rest of the entry and leaves the outer
                                        // reader on its end tag.
                                        break;
                                    }
                                }
                            }
                            // The entry is added even when no value element was found, in which
                            // case it holds only the constructor's defaults. Two entries that
                            // produce the same hash code make Add throw ArgumentException.
                            ScanDirectories.Add(scanDirSetting.GetHashCode(), scanDirSetting);
                        }
                    }
                }
            }
            // An empty ScanDirectories subtree also ends here, with both dictionaries empty.
            serResult.Succeeded = true;
            return serResult;
        }
    }

}
