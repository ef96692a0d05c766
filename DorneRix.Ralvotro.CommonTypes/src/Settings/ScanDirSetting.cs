/*
 * Describes one directory to scan: its path, directories to skip, allowed and ignored file-type
 * lists, generic and per-type file scan settings, and a cloud sync setting. Setting DirectoryPath
 * derives extra ignored directories from the path. Ignored directories are stored upper-cased, so
 * lookups ignore case. AddSelfToDictionary registers a setting under its case-insensitive
 * GetHashCode.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace DorneRix.Ralvotro.CommonTypes.Settings
{
    /// <summary>
    /// The KnownType list lets the data contract serializer handle these derived types wherever a
    /// member is declared with a base type, such as the per-type dictionary's values.
    /// </summary>
    [DataContract]
    [KnownType(typeof(FileScanSetting))]
    [KnownType(typeof(FileScanSettingMSExcel))]
    [KnownType(typeof(FileScanSettingMSWord))]
    [KnownType(typeof(ContentScanSettingFile))]
    [KnownType(typeof(ContentScanSettingMSExcel))]
    [KnownType(typeof(ContentScanSettingMSWord))]
    public class ScanDirSetting : ScanSettingBase
    {
        private AddNewCloudSyncDirDelegate addNewCloudSyncDirCallback;
        private RemoveCloudSyncDirDelegate removeCloudSyncDirCallback;

        /// <summary>
        /// These private fields are serialized directly, so deserialization fills directoryPath
        /// without running the DirectoryPath setter's ignored-directory logic.
        /// </summary>
        [DataMember]
        private bool isSyncDirectory = false;

        [DataMember]
        private string directoryPath = null;

        [DataMember]
        private CloudSyncDirSetting cloudSyncSettings = null;
        [DataMember]
        private HashSet<string> ignoreDirectories = new HashSet<string>();

        public HashSet<string> IgnoreDirectories
        {
            get => ignoreDirectories;
        }

        /// <summary>
        /// The field is assigned first because CheckSetExcludedDirectoriesBasedOnPath reads it. A
        /// false result from that check would reset the path to null.
        /// </summary>
        public string DirectoryPath
        {
            get => directoryPath;
            set
            {
                directoryPath = value;
                bool setOk = CheckSetExcludedDirectoriesBasedOnPath();
                if (!setOk)
                    directoryPath = null;
            }
        }

        public bool IsSyncDirectory
        {
            get => isSyncDirectory;
            set => isSyncDirectory = value;
        }

        public CloudSyncDirSetting CloudSyncSettings => cloudSyncSettings;

        [DataMember]
        public string AllowedFileTypes { get; set; }

        [DataMember]
        public string IgnoreFileTypes { get; set; }

        [DataMember]
        public FileScanSetting FileScanSettingsAllTypesGeneric { get; set; }

        [DataMember]
        public Dictionary<int, FileScanSetting> FileScanSettingsSpecifcByType { get; set; }

        /// <summary>
        /// Builds IgnoreFileTypes as the six default extensions, sorted and comma-joined into
        /// BIN,DB,DLL,EXE,INI,TMP. The first += works on the null property because concatenation
        /// treats null as empty. It then creates the generic setting and registers the Excel, Word
        /// and ONE settings through their own AddSelfToLookupDictionary.
        /// </summary>
        public ScanDirSetting(AddNewCloudSyncDirDelegate setAddNewCloudSyncDirCallback, 
            RemoveCloudSyncDirDelegate setRemoveCloudSyncDirCallback)
        : base(ScanItemTypes.FileDirectory)
        {
            addNewCloudSyncDirCallback = setAddNewCloudSyncDirCallback;
            removeCloudSyncDirCallback = setRemoveCloudSyncDirCallback;

            var namesToBeSorted = new List<string>(10);
            namesToBeSorted.Add("BIN");
            namesToBeSorted.Add("EXE");
            namesToBeSorted.Add("DLL");
            namesToBeSorted.Add("TMP");
            namesToBeSorted.Add("DB");
            namesToBeSorted.Add("INI");
            namesToBeSorted.Sort();

            var isFirstName = true;
            foreach (var name in namesToBeSorted)
            {
                if (!isFirstName)
                    IgnoreFileTypes += ",";
                else
                    isFirstName = false;
                IgnoreFileTypes += name;
            }

            FileScanSettingsAllTypesGeneric = new FileScanSetting(null);
            FileScanSettingsSpecifcByType = new Dictionary<int, FileScanSetting>();
            var excelSetting = new FileScanSettingMSExcel();
            excelSetting.AddSelfToLookupDictionary(FileScanSettingsSpecifcByType);
            var wordSetting = new FileScanSettingMSWord();
            wordSetting.AddSelfToLookupDictionary(FileScanSettingsSpecifcByType);
            var oneNoteSetting = new FileScanSetting("ONE");
            oneNoteSetting.Title = "OneNote Settings";
            oneNoteSetting.AddSelfToLookupDictionary(FileScanSettingsSpecifcByType);
        }

        /// <summary>
        /// Links the setting back to this directory and replaces any earlier cloud sync setting.
        /// </summary>
        public void AddCloudSyncSetting(CloudSyncDirSetting setting)
        {
            setting.DirectorySetting = this;
            cloudSyncSettings = setting;
        }

        /// <summary>
        /// The hash comes from the upper-cased path, so paths differing only in case hash equally.
        /// A null DirectoryPath hashes as an empty path.
        /// </summary>
        public override int GetHashCode()
        {
            return Globals.ValueHasherGeneric.GetHashAsIntUnicodeReverse((DirectoryPath ?? string.Empty).ToUpperInvariant(), string.Empty);
        }

        /// <summary>
        /// Adds this setting under its hash and returns true. If the key is already present, it
        /// returns false and keeps the existing entry, so two paths differing only in case cannot
        /// both be added.
        /// </summary>
        public bool AddSelfToDictionary(Dictionary<int, ScanDirSetting> dict)
        {
            if (dict == null)
                throw new System.ArgumentNullException("dict");

            var hash = GetHashCode();
            ScanDirSetting scanSetting = null;
            if (!dict.TryGetValue(hash, out scanSetting))
            {
                dict.Add(hash, this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stores the path upper-cased and skips duplicates. A null dirPath throws from
        /// ToUpperInvariant.
        /// </summary>
        public void AddIgnoreDirectory(string dirPath)
        {
            dirPath = dirPath.ToUpperInvariant();
            if (!IgnoreDirectories.Contains(dirPath))
                IgnoreDirectories.Add(dirPath);
        }

        /// <summary>
        /// Matches only the whole upper-cased path, so a subfolder of an ignored directory is not
        /// matched.
        /// </summary>
        public bool GetIsIgnoreDirectory(string dirPath)
        {
            dirPath = dirPath.ToUpperInvariant();
            if (IgnoreDirectories.Contains(dirPath))
                return true;

            return false;
        }

        private bool CheckSetExcludedDirectoriesBasedOnPath()
        {
            var allAttributesSetCorrectly = true;
            if (string.IsNullOrEmpty(directoryPath))
                return allAttributesSetCorrectly;

            var upperPath = directoryPath.ToUpperInvariant();
            var rootPath = Directory.GetDirectoryRoot(upperPath);
            string edgeCaseDirPath = null;

            if (upperPath.Contains(rootPath.ToUpperInvariant() + "USERS"))
            {
                edgeCaseDirPath = rootPath.ToUpperInvariant() + "USERS\\" + System.Environment.UserName.ToUpperInvariant() + "\\APPDATA";
                if (!IgnoreDirectories.Contains(edgeCaseDirPath))
                    IgnoreDirectories.Add(edgeCaseDirPath);
            }

            return allAttributesSetCorrectly;

        }
    }
}
