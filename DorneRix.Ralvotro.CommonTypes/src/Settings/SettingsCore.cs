/*
 * Core scan settings persisted through DataContract. They hold the list of scan directories with
 * an int-keyed lookup, schedule texts, last-run dates and feature flags. The constructor reads up
 * to three flags, creates the directory lookup, then adds defaults that include six user folders.
 * Neither lookup dictionary is a data member. InitializeLookupDictionaries rebuilds them from the
 * list, and add, replace, remove and enable keep the list and the lookup in step under one static
 * lock. Each path lookup builds a throwaway ScanDirSetting holding only the path and uses its
 * GetHashCode as the key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DorneRix.Ralvotro.CommonTypes.Settings
{
    [DataContract]
    public class SettingsCore
    {
        #region Members

        /// <summary>
        /// Not a data member, so it is absent after deserialization and Save then does nothing.
        /// </summary>
        Action saveSettingsCallback;

        /// <summary>
        /// The three flags are serialized. Any one of them being true lifts the ten-directory limit
        /// in AddReplaceScanDirectory and triggers the OneNote branch in InitializeDefaultSettings.
        /// </summary>
        [DataMember]
        bool justUnlocked;
        [DataMember]
        bool suspendEncapsulation;
        [DataMember]
        bool activated;

        /// <summary>
        /// Static, so it serializes add, replace, remove, enable and get calls across every
        /// SettingsCore instance, not just this one.
        /// </summary>
        static object lockObj = new object();

        #endregion Members


        #region Properties

        [DataMember]
        public bool IsInTestMode { get; set; }

        // Should be reasonable, since we might load a lot of these for speed.
        [DataMember]
        List<ScanDirSetting> scanDirectories = new List<ScanDirSetting>(10);
        /// <summary>
        /// Read-only view; change directories through AddReplaceScanDirectory or
        /// RemoveScanDirectory so that ScanDirectoriesLookup stays in step.
        /// </summary>
        public ICollection<ScanDirSetting> ScanDirectories
        {
            get
            {
                return this.scanDirectories.AsReadOnly(); ;
            }
        }

        /// <summary>
        /// Keyed by ScanDirSetting.GetHashCode for the directory; its entries are the same objects
        /// held in the list.
        /// </summary>
        public Dictionary<int, ScanDirSetting> ScanDirectoriesLookup { get; set; }

        /// <summary>
        /// Not created by this class; it must be assigned before AddNewCloudSyncDirHandler runs or
        /// before InitializeLookupDictionaries meets a directory with cloud sync settings.
        /// </summary>
        public Dictionary<int, CloudSyncDirSetting> CloudSyncDirectoriesLookup { get; set; }

        [DataMember]
        public bool DoFullScanOnNextStart { get; set; }

        [DataMember]
        public DateTime LastFullFileDirsScanDate { get; set; }

        [DataMember]
        public bool EvernoteScanSelected { get; set; }

        [DataMember]
        public DateTime LastFullEvernoteScanDate { get; set; }
        
        [DataMember]
        public ContentScanSetting FuzzyContentEvernote { get; set; }

        /// <summary>
        /// The default is a frequency word, a comma, then date-time text; FullRebuildSchedule uses
        /// the same form.
        /// </summary>
        [DataMember]
        public string IncrementalScanSchedule { get; set; }

        [DataMember]
        public DateTime LastIncrementalScanScheduleRun { get; set; }

        [DataMember]
        public string FullRebuildSchedule { get; set; }

        [DataMember]
        public DateTime LastFullRebuildScheduleRun { get; set; }

        [DataMember]
        public bool FullIndexRebuildScheduleEnabled { get; set; }

        [DataMember]
        public bool UseRalvotroFuzzyContentSearch { get; set; }

        [DataMember]
        public bool FuzzyContentDetectProximity { get; set; }

        [DataMember]
        public DateTime LastFullFileDirsContentScanDate { get; set; }

        [DataMember]
        public bool RebuildEmailCacheFileRequired { get; set; }

        #endregion Properties


        #region ConstructorDestructor

        /// <summary>
        /// Flags are taken by position: 0 justUnlocked, 1 suspendEncapsulation, 2 activated.
        /// Missing positions or a null list leave them false. The lookup must exist before
        /// InitializeDefaultSettings, which registers each default folder in it.
        /// </summary>
        public SettingsCore(List<bool> initArgs, Action setSaveSettingsCallback)
        {
            this.saveSettingsCallback = setSaveSettingsCallback;

            if (initArgs != null)
            {
                if (initArgs.Count > 0)
                {
                    this.justUnlocked = initArgs[0];
                }
                if (initArgs.Count > 1)
                {
                    this.suspendEncapsulation = initArgs[1];
                }
                if (initArgs.Count > 2)
                {
                    this.activated = initArgs[2];
                }
            }

            this.ScanDirectoriesLookup = new Dictionary<int, ScanDirSetting>();
            this.InitializeDefaultSettings();
        }

        #endregion ConstructorDestructor

        #region Methods

        /// <summary>
        /// Appends the Personal, Desktop, MyMusic, MyPictures, MyVideos and Favorites folders, each
        /// enabled and registered in the lookup. The list is not cleared first, so a second call
        /// appends them again. All last-run dates start one year before now.
        /// </summary>
        public void InitializeDefaultSettings()
        {
            this.IsInTestMode = false;

            string personalDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            ScanDirSetting dirSetting = new ScanDirSetting(null, null);
            dirSetting.DirectoryPath = personalDir;
            dirSetting.Enabled = true;
            this.scanDirectories.Add(dirSetting);
            dirSetting.AddSelfToDictionary(this.ScanDirectoriesLookup);

            string desktopDir = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            ScanDirSetting dirSettingDesktop = new ScanDirSetting(null, null);
            dirSettingDesktop.DirectoryPath = desktopDir;
            dirSettingDesktop.Enabled = true;
            this.scanDirectories.Add(dirSettingDesktop);
            dirSettingDesktop.AddSelfToDictionary(this.ScanDirectoriesLookup);

            string musicDir = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
            ScanDirSetting dirSettingMusic = new ScanDirSetting(null, null);
            dirSettingMusic.DirectoryPath = musicDir;
            dirSettingMusic.Enabled = true;
            this.scanDirectories.Add(dirSettingMusic);
            dirSettingMusic.AddSelfToDictionary(this.ScanDirectoriesLookup);

            string picturesDir = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            ScanDirSetting dirSettingPictures = new ScanDirSetting(null, null);
            dirSettingPictures.DirectoryPath = picturesDir;
            dirSettingPictures.Enabled = true;
            this.scanDirectories.Add(dirSettingPictures);
            dirSettingPictures.AddSelfToDictionary(this.ScanDirectoriesLookup);

            string videosDir = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
            ScanDirSetting dirSettingVideos = new ScanDirSetting(null, null);
            dirSettingVideos.DirectoryPath = videosDir;
            dirSettingVideos.Enabled = true;
            this.scanDirectories.Add(dirSettingVideos);
            dirSettingVideos.AddSelfToDictionary(this.ScanDirectoriesLookup);

            string favoritesDir = Environment.GetFolderPath(Environment.SpecialFolder.Favorites);
            // The fallback joins the profile path with a literal backslash.
            if (favoritesDir.Length == 0) favoritesDir = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + @"\Favorites"; // Mono has no Favorites folder
            ScanDirSetting dirSettingFavs = new ScanDirSetting(null, null);
            dirSettingFavs.DirectoryPath = favoritesDir;
            dirSettingFavs.Enabled = true;
            this.scanDirectories.Add(dirSettingFavs);
            dirSettingFavs.AddSelfToDictionary(this.ScanDirectoriesLookup);

            // Scan file and dirs settings.
            this.DoFullScanOnNextStart = true;
            this.LastFullFileDirsScanDate = DateTime.Now.AddYears(-1);

            // Scan email (Evernote) settings.
            this.EvernoteScanSelected = true;
            this.LastFullEvernoteScanDate = DateTime.Now.AddYears(-1);

            // Scheduled scans settings.
            this.IncrementalScanSchedule = "Daily,01/01/1900 9:30 AM";
            this.LastIncrementalScanScheduleRun = DateTime.Now.AddYears(-1);
            this.FullRebuildSchedule = "Weekly,01/01/1900 8:00 PM";
            this.LastFullRebuildScheduleRun = DateTime.Now.AddYears(-1);
            this.FullIndexRebuildScheduleEnabled = true;

            // Use Ralvotro's own Indexer or Microsoft's.
            this.UseRalvotroFuzzyContentSearch = true;

            // Miscellanous.
            FileScanSetting fileScanSettingAllTypes = new FileScanSetting(null);
            // Only the Personal folder's entry receives the all-types scan setting; the other five
            // defaults are not given one here.
            dirSetting.FileScanSettingsAllTypesGeneric = fileScanSettingAllTypes;

            this.FuzzyContentEvernote = new ContentScanSetting(ScanItemTypes.Evernote);

            // On restart of a trial, do not index OneNote terms by default.
            bool isTrialReset = justUnlocked || this.suspendEncapsulation || this.activated;
            // The temporary FileScanSetting only supplies the extension hash and is overwritten by
            // TryGetValue. If the Personal folder has no OneNote entry, nothing changes; otherwise
            // its IndexTopNTerms becomes 0.
            if (isTrialReset)
            {
                FileScanSetting fileScanSettingOneNote = new FileScanSetting("ONE");
                if (dirSetting.FileScanSettingsSpecifcByType.TryGetValue(fileScanSettingOneNote.GetHashCodeByFileExtension("ONE"), out fileScanSettingOneNote))
                {
                    fileScanSettingOneNote.ContentScanSettings.IndexTopNTerms = 0;
                }
            }

            this.FuzzyContentDetectProximity = true;
            this.LastFullFileDirsContentScanDate = DateTime.Now.AddYears(-1);

            this.RebuildEmailCacheFileRequired = false;
        }

 
        /// <summary>
        /// Takes no lock. Because cloud entries go in through Dictionary.Add, a second call throws
        /// once any directory has cloud sync settings.
        /// </summary>
        public void InitializeLookupDictionaries()
        {
            if (this.scanDirectories != null)
            {
                foreach (ScanDirSetting dirSetting in this.scanDirectories)
                {
                    dirSetting.AddSelfToDictionary(this.ScanDirectoriesLookup);
                    if (dirSetting.CloudSyncSettings != null)
                    {
                        this.AddNewCloudSyncDirHandler(dirSetting.CloudSyncSettings);
                    }
                }
            }
        }

        /// <summary>
        /// Hands persistence to the callback given at construction; with none, the call does
        /// nothing.
        /// </summary>
        public void Save()
        {
            if (saveSettingsCallback != null)
            {
                this.saveSettingsCallback();
            }
        }

        /// <returns>
        /// Return null if not found.
        /// </returns>
        public ScanDirSetting GetScanDirSettingByPath(string path)
        {
            // Unlike GetDirectorySetting, this read takes no lock and tolerates a null lookup,
            // returning null in that case.
            ScanDirSetting result = null;
            ScanDirSetting dirSetting = new ScanDirSetting(null, null);
            dirSetting.DirectoryPath = path;
            int hashCode = dirSetting.GetHashCode();
            if (this.ScanDirectoriesLookup != null && this.ScanDirectoriesLookup.TryGetValue(hashCode, out result))
            {
                return result;
            }
            return null;
        }

        /// <summary>
        /// Adds newDirPath and, when oldDirPath is given, swaps it for the old one. The result is
        /// true only when the new path was added.
        /// </summary>
        public bool AddReplaceScanDirectory(string newDirPath, string oldDirPath)
        {
            bool result = false;
            if (String.IsNullOrEmpty(newDirPath))
            {
                // An empty path also throws ArgumentNullException, not just null.
                throw new ArgumentNullException("newDirPath");
            }
            // The ten-directory limit applies only to pure adds, when no old path is given, and
            // only while all three flags are false; replacements are never limited.
            if (String.IsNullOrEmpty(oldDirPath) &&
                scanDirectories.Count >= 10 &&
                !justUnlocked &&
                !suspendEncapsulation &&
                !activated)
            {
                return result;
            }

            lock (SettingsCore.lockObj)
            {
                ScanDirSetting dirSetting = null;
                int dirPathHash = 0;
                ScanDirSetting dirSettingNew = new ScanDirSetting(null, null);
                dirSettingNew.DirectoryPath = newDirPath;
                dirPathHash = dirSettingNew.GetHashCode();
                // A path already listed is not added again and the result stays false.
                if (!this.ScanDirectoriesLookup.TryGetValue(dirPathHash, out dirSetting))
                {
                    this.scanDirectories.Add(dirSettingNew);
                    this.ScanDirectoriesLookup.Add(dirPathHash, dirSettingNew);
                    result = true;
                }
                // The old path is removed only after the new one was added. Example: with A and B
                // listed, a call with new B and old A finds B, returns false and keeps A. If the
                // old path is not listed, the new one is still added and the result is true.
                if (result && !String.IsNullOrEmpty(oldDirPath))
                {
                    // Remove the old dir.
                    dirSetting = new ScanDirSetting(null, null);
                    dirSetting.DirectoryPath = oldDirPath;
                    dirPathHash = dirSetting.GetHashCode();
                    if (this.ScanDirectoriesLookup.TryGetValue(dirPathHash, out dirSetting))
                    {
                        this.ScanDirectoriesLookup.Remove(dirPathHash);
                        this.scanDirectories.Remove(dirSetting);
                    }
                }
            }

            return result;
        }

        public ScanDirSetting GetDirectorySetting(string dirPath)
        {
            // Same probe-and-lookup as GetScanDirSettingByPath, but under the lock; it expects the
            // lookup to be non-null and returns null when the path is absent.
            ScanDirSetting scanDirSetting = null;
            int dirPathHash = 0;
            lock (SettingsCore.lockObj)
            {
                scanDirSetting = new ScanDirSetting(null, null);
                scanDirSetting.DirectoryPath = dirPath;
                dirPathHash = scanDirSetting.GetHashCode();
                if (!this.ScanDirectoriesLookup.TryGetValue(dirPathHash, out scanDirSetting))
                {
                    scanDirSetting = null;
                }
            }
            return scanDirSetting;
        }

        public bool RemoveScanDirectory(string dirPath)
        {
            // Removes the object found in the lookup from the list as well, so both stay in step.
            // Returns false when the path is not listed.
            bool result = false;
            if (String.IsNullOrEmpty(dirPath))
            {
                throw new ArgumentNullException("dirPath");
            }

            lock (SettingsCore.lockObj)
            {
                ScanDirSetting dirSetting = null;
                int dirPathHash = 0;
                dirSetting = new ScanDirSetting(null, null);
                dirSetting.DirectoryPath = dirPath;
                dirPathHash = dirSetting.GetHashCode();
                if (this.ScanDirectoriesLookup.TryGetValue(dirPathHash, out dirSetting))
                {
                    this.ScanDirectoriesLookup.Remove(dirPathHash);
                    this.scanDirectories.Remove(dirSetting);
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Runs under the lock, like add and remove. Returns false if the path is not listed.
        /// </summary>
        public bool SetScanDirEnabled(string dirPath, bool isEnabled)
        {
            // The probe and its key are built outside the lock; only the lookup and the Enabled
            // write are guarded. The change lands on the same object held in the list.
            bool result = false;
            ScanDirSetting dirSetting = new ScanDirSetting(null, null);
            dirSetting.DirectoryPath = dirPath;
            int dirPathHash = dirSetting.GetHashCode();
            lock (SettingsCore.lockObj)
            {
                if (this.ScanDirectoriesLookup.TryGetValue(dirPathHash, out dirSetting))
                {
                    dirSetting.Enabled = isEnabled;
                    result = true;
                }
            }
            return result;
        }

        public void AddNewCloudSyncDirHandler(CloudSyncDirSetting cloudSyncDir)
        {
            // Dictionary.Add throws when a cloud setting with the same hash code is already
            // present.
            CloudSyncDirectoriesLookup.Add(cloudSyncDir.GetHashCode(), cloudSyncDir);
        }

        #endregion Methods
    }
}
