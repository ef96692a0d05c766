/*
 * Holds the settings for scanning one directory tree: the root path, the directories and file
 * extensions to skip, a generic file scan setting, and per-type file scan settings keyed by
 * whatever key each setting adds itself under. The constructor fills in defaults: six ignored
 * extensions, a generic setting, and Excel, Word and OneNote entries. DeserializeFromXMLReader
 * walks the XML and sends each known element name to its property or to a helper that reads the
 * nested subtree, passing unknown names to the base class. Each accepted element is counted, and
 * the load succeeds only when the count equals ExpectedPropertyCount. Assigning DirectoryPath runs
 * CheckSetExcludedDirectoriesBasedOnPath, which may add the current user's AppData folder to
 * IgnoreDirectories, so the order of the two XML elements decides whether that entry survives a
 * load.
 */
namespace DorneRix.Ralvotro.CommonTypes.ScanSettings
{
    using System.Collections.Generic;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Xml;
    using System;
    using System.Linq;
    using System.IO;

    /// <summary>
    /// Details information about a directory scan setting.
    /// </summary>
    [DataContract]
    [KnownType(typeof(FileScanSetting))]
    [KnownType(typeof(ContentScanSettingFile))]
    [KnownType(typeof(ContentScanSettingMSExcel))]
    [KnownType(typeof(ContentScanSettingMSWord))]
    [KnownType(typeof(FileScanSettingMSExcel))]
    [KnownType(typeof(FileScanSettingMSWord))]
    public class ScanDirSetting : ScanSettingBase
    {
        /// <summary>
        /// Version this class reads and writes; after a load whose count matches,
        /// SettingsRALVOTROVersion is raised to this value.
        /// </summary>
        private int thisRALVOTROVersion = 1;
        /// <summary>
        /// Number of properties this class adds to ExpectedPropertyCount; it equals the eight names
        /// handled in the switch of DeserializeFromXMLReader, so adding a serialized property here
        /// means raising it.
        /// </summary>
        private int derivedClassPropertyCount = 8;
        private string directoryPath;
        /// <summary>
        /// Called after CloudSyncSettings is loaded from XML so the new cloud-synced directory can
        /// be registered; it may be null, in which case nothing is registered.
        /// </summary>
        private AddNewCloudSyncDirDelegate addNewCloudSyncDirCallback;

        /// <summary>
        /// Gets or sets path of root directory to scan.
        /// </summary>
        [DataMember]
        public string DirectoryPath
        {
            get
            {
                return this.directoryPath;
            }

            set
            {
                // The field is stored before the check because
                // CheckSetExcludedDirectoriesBasedOnPath reads it; this also relies on
                // IgnoreDirectories being non-null, which the constructor ensures.
                this.directoryPath = value;
                bool success = this.CheckSetExcludedDirectoriesBasedOnPath();
                if (!success)
                {
                    // A path the check rejects is not kept, so the property reads back as null.
                    this.directoryPath = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value to deetrmine if this directory is a cloud-synced directory.
        /// </summary>
        [DataMember]
        public bool IsSyncDirectory { get; set; }

        /// <summary>
        /// Gets or sets cloud sync settings.
        /// </summary>
        [DataMember]
        public CloudSyncDirSetting CloudSyncSettings { get; set; }

        /// <summary>
        /// Gets or sets directories, or directory patterns within scan path, whose file memberships should be ignored.
        /// </summary>
        [DataMember]
        public HashSet<string> IgnoreDirectories { get; set; }

        /// <summary>
        /// Gets or sets a useless value at the moment.
        /// </summary>
        [DataMember]
        public string AllowedFileTypes { get; set; }

        /// <summary>
        /// Gets or sets file types that should be ignored on the scan path.
        /// </summary>
        [DataMember]
        public string IgnoreFileTypes { get; set; }

        /// <summary>
        /// Gets or sets file scan settings that will be inherited by all file scanners.
        /// </summary>
        [DataMember]
        public FileScanSetting FileScanSettingsAllTypesGeneric { get; set; }

        /// <summary>
        /// Gets or sets a dictionary of file scan settings that are specific to a file type.
        /// </summary>
        [DataMember]
        public Dictionary<int, FileScanSetting> FileScanSettingsSpecifcByType { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScanDirSetting"/> class.
        /// </summary>
        /// <param name="setAddNewCloudSyncDirCallback">
        /// Callback to add new cloud-syncd directory to runtime.
        /// </param>
        public ScanDirSetting(AddNewCloudSyncDirDelegate setAddNewCloudSyncDirCallback) : base(ScanItemTypes.FileDirectory)
        {
            this.SettingsRALVOTROVersion = 1;
            // Adds the eight properties of this class to the count set by the base constructor;
            // the total is what DeserializeFromXMLReader must reach.
            this.ExpectedPropertyCount += this.derivedClassPropertyCount;
            this.addNewCloudSyncDirCallback = setAddNewCloudSyncDirCallback;

            // Created first so that a later DirectoryPath assignment has a set to add the AppData
            // folder to.
            this.IgnoreDirectories = new HashSet<string>();

            List<string> ignoreExtensions = new List<string>(10);
            ignoreExtensions.Add("BIN");
            ignoreExtensions.Add("EXE");
            ignoreExtensions.Add("DLL");
            ignoreExtensions.Add("TMP");
            ignoreExtensions.Add("DB");
            ignoreExtensions.Add("INI");

            // Sorting gives a stable, alphabetical list, so the default IgnoreFileTypes becomes
            // "BIN,DB,DLL,EXE,INI,TMP".
            ignoreExtensions.Sort();
            // The first flag keeps a comma out of the front of the list; IgnoreFileTypes starts as
            // null, and concatenating null with "BIN" yields "BIN".
            bool first = true;
            foreach (var ext in ignoreExtensions)
            {
                if (!first)
                {
                    this.IgnoreFileTypes += ",";
                }
                else
                {
                    first = false;
                }

                this.IgnoreFileTypes += ext;
            }

            this.FileScanSettingsAllTypesGeneric = new FileScanSetting(null);

            this.FileScanSettingsSpecifcByType = new Dictionary<int, FileScanSetting>();

            // Each per-type setting adds itself to the dictionary under its own key, so these
            // defaults stay in place unless a load finds a non-empty FileScanSettingsSpecifcByType
            // element.
            var filExcel = new FileScanSettingMSExcel();
            filExcel.AddSelfToLookupDictionary(this.FileScanSettingsSpecifcByType);

            var filWord = new FileScanSettingMSWord();
            filWord.AddSelfToLookupDictionary(this.FileScanSettingsSpecifcByType);

            // OneNote uses the generic setting class built with "ONE", the same way
            // DeserializeFileScanSettingBySpecificType rebuilds it; the title is set before the
            // entry is added.
            var filOneNote = new FileScanSetting("ONE");
            filOneNote.Title = "OneNote Settings";
            filOneNote.AddSelfToLookupDictionary(this.FileScanSettingsSpecifcByType);
        }

        /// <summary>
        /// Gets a hash code for this instance.
        /// </summary>
        /// <returns>
        /// The hash code.
        /// </returns>
        public override int GetHashCode()
        {
            // Equal paths that differ only in case produce the same hash; a null DirectoryPath
            // hashes as an empty path.
            return Globals.ValueHasherGeneric.GetHashAsIntUnicodeReverse((this.DirectoryPath ?? string.Empty).ToUpperInvariant(), string.Empty);
        }

        /// <summary>
        /// De_serializes from an XMR reader.
        /// </summary>
        /// <param name="reader">
        /// The underlying XML reader to use.
        /// </param>
        /// <param name="skipFirstElement">
        /// Skip the very first element of the XML document?
        /// </param>
        /// <returns>
        /// The <see cref="SerializationResult"/>.
        /// </returns>
        public override SerializationResult DeserializeFromXMLReader(XmlReader reader, bool skipFirstElement)
        {
            // This result may be replaced by a helper's result while reading; its final outcome is
            // set only by the count check at the end.
            var dsResult = new SerializationResult();
            SerializationResult subDsResult = null;
            XmlReader subTreeReader = null;
            int counter = 0;
            string propName = null;
            int elementCount = 0;

            // elementCount counts every node the reader visits, not only start elements, so with
            // skipFirstElement the very first node read is skipped whatever its kind.
            while (reader.Read())
            {
                var setResult = new SerializationResult();
                elementCount += 1;
                if (!skipFirstElement || elementCount != 1)
                {
                    if (reader.IsStartElement())
                    {
                        propName = reader.Name.ToString();

                        switch (propName)
                        {
                            case ("DirectoryPath"):
                                {
                                    // ReadString moves the reader past the element's text, and
                                    // assignment runs the DirectoryPath setter with its AppData
                                    // check.
                                    this.DirectoryPath = reader.ReadString();
                                    counter += 1;
                                    setResult.Succeeded = true;
                                }

                                break;

                            case ("IsSyncDirectory"):
                                {
                                    this.IsSyncDirectory = System.Convert.ToBoolean(reader.ReadString());
                                    counter += 1;
                                    setResult.Succeeded = true;
                                }

                                break;

                            case ("CloudSyncSettings"):
                                {
                                    // An empty element leaves CloudSyncSettings as it was, null
                                    // after the constructor, but it still counts as one property.
                                    if (!reader.IsEmptyElement)
                                    {
                                        using (subTreeReader = reader.ReadSubtree())
                                        {
                                            // A fresh setting with a null callback is read from
                                            // the subtree without skipping its first element; only
                                            // a successful read is passed to the registration
                                            // callback.
                                            this.CloudSyncSettings = new CloudSyncDirSetting(null);
                                            subDsResult = this.CloudSyncSettings.DeserializeFromXMLReader(subTreeReader, false);
                                            if (!subDsResult.Succeeded)
                                            {
                                                return subDsResult;
                                            }
                                            else
                                            {
                                                if (this.addNewCloudSyncDirCallback != null)
                                                {
                                                    this.addNewCloudSyncDirCallback(this.CloudSyncSettings);
                                                }
                                            }
                                        }
                                    }

                                    // Counted whether or not the element had content, so an empty
                                    // element still satisfies the expected count.
                                    counter += 1;
                                    setResult.Succeeded = true;
                                }

                                break;

                            case ("AllowedFileTypes"):
                                {
                                    this.AllowedFileTypes = reader.ReadString();
                                    counter += 1;
                                    setResult.Succeeded = true;
                                }

                                break;

                            case ("IgnoreFileTypes"):
                                {
                                    this.IgnoreFileTypes = reader.ReadString();
                                    counter += 1;
                                    setResult.Succeeded = true;
                                }

                                break;

                            case ("FileScanSettingsAllTypesGeneric"):
                                {
                                    if (!reader.IsEmptyElement)
                                    {
                                        using (subTreeReader = reader.ReadSubtree())
                                        {
                                            // The generic setting is replaced by a new one read
                                            // from the subtree, skipping the subtree's first
                                            // element.
                                            this.FileScanSettingsAllTypesGeneric = new FileScanSetting(null);
                                            subDsResult = this.FileScanSettingsAllTypesGeneric.DeserializeFromXMLReader(subTreeReader, true);
                                            if (!subDsResult.Succeeded)
                                            {
                                                return subDsResult;
                                            }
                                        }
                                    }

                                    counter += 1;
                                    setResult.Succeeded = true;
                                }

                                break;

                            case ("FileScanSettingsSpecifcByType"):
                                {
                                    if (!reader.IsEmptyElement)
                                    {
                                        using (subTreeReader = reader.ReadSubtree())
                                        {
                                            // The helper replaces the whole dictionary, so the
                                            // constructor's Excel, Word and OneNote defaults are
                                            // dropped when this element has content; an empty
                                            // element keeps them.
                                            dsResult = this.ReadXMLSubTreeIntoFileScanSettingsSpecifc(subTreeReader);
                                            if (!dsResult.Succeeded)
                                            {
                                                return dsResult;
                                            }
                                        }
                                    }

                                    counter += 1;
                                    setResult.Succeeded = true;
                                }

                                break;

                            case ("IgnoreDirectories"):
                                {
                                    if (!reader.IsEmptyElement)
                                    {
                                        using (subTreeReader = reader.ReadSubtree())
                                        {
                                            // The helper replaces the whole set, so an AppData
                                            // folder added by an earlier DirectoryPath element is
                                            // discarded if this element comes after it in the XML.
                                            dsResult = this.ReadXMLSubTreeIntoIgnoreDirectories(subTreeReader);
                                            if (!dsResult.Succeeded)
                                            {
                                                return dsResult;
                                            }
                                        }
                                    }

                                    counter += 1;
                                    setResult.Succeeded = true;
                                }

                                break;

                            default:
                                break;
                        }

                        // Names not handled above go to the base class with the element's text; a
                        // name the base rejects is neither counted nor returned, and only shows up
                        // as a mismatch in the count check below.
                        if (!setResult.Succeeded)
                        {
                            setResult = base.TrySetPropertyValueByName(propName, reader.ReadString(), reader);
                            if (setResult.Succeeded)
                            {
                                counter += 1;
                            }
                        }
                    }
                }
            }

            // For example, if the base expects 5 properties the total is 13; a file without an
            // IgnoreDirectories element reaches 12 and fails with a message naming both counts and
            // the current version.
            if (counter != this.ExpectedPropertyCount)
            {
                dsResult.Succeeded = false;
                dsResult.Exception = new System.Exception("The number of properties deserialized from settings file version:" + this.SettingsRALVOTROVersion + " for " + this.GetType().Name + " is " + counter + " and " + this.ExpectedPropertyCount + " were expected. The current version is version:" + this.thisRALVOTROVersion + ".");
                return dsResult;
            }
            else
            {
                // An older settings version that still produced the expected count is accepted and
                // marked as the current version.
                if (this.SettingsRALVOTROVersion != this.thisRALVOTROVersion)
                {
                    this.SettingsRALVOTROVersion = this.thisRALVOTROVersion; // Upgrade the version to the current version!
                }
            }

            dsResult.Succeeded = true;
            return dsResult;
        }

        /// <summary>
        /// Rebuilds IgnoreDirectories from the text of every a:string element in the subtree,
        /// ignoring all other elements; duplicates collapse in the set, and the method does not
        /// fail.
        /// </summary>
        private SerializationResult ReadXMLSubTreeIntoIgnoreDirectories(XmlReader reader)
        {
            SerializationResult result = new SerializationResult();
            this.IgnoreDirectories = new HashSet<string>();
            string elemName = null;
            while (reader.Read())
            {
                if (reader.IsStartElement())
                {
                    elemName = reader.Name.ToString();
                    if (elemName == "a:string")
                    {
                        this.IgnoreDirectories.Add(reader.ReadString());
                    }
                }
            }

            result.Succeeded = true;
            return result;
        }

        private SerializationResult ReadXMLSubTreeIntoFileScanSettingsSpecifc(XmlReader reader)
        {
            SerializationResult result = new SerializationResult();
            // Starts from an empty dictionary, so only entries present in the XML remain after the
            // load.
            this.FileScanSettingsSpecifcByType = new Dictionary<int, FileScanSetting>();

            string elemName = null;
            while (reader.Read())
            {
                if (reader.IsStartElement())
                {
                    elemName = reader.Name.ToString();

                    // Each dictionary entry element is read through its own subtree; its key
                    // element is never used, since the entry's key comes from
                    // AddSelfToLookupDictionary.
                    if (elemName == "a:KeyValueOfintFileScanSettingyUlTfUzJ")
                    {
                        using (var innerReader = reader.ReadSubtree())
                        {
                            FileScanSetting newFileSetting = null;
                            // Scans the entry until its a:Value element, deserializes that, and
                            // stops; an entry with no a:Value, or whose value yields no setting,
                            // adds nothing.
                            while (innerReader.Read())
                            {
                                elemName = innerReader.Name.ToString();
                                if (elemName == "a:Value")
                                {
                                    using (var innerInnerReader = innerReader.ReadSubtree())
                                    {
                                        var subDsResult = this.DeserializeFileScanSettingBySpecificType(innerInnerReader, out newFileSetting);
                                        if (!subDsResult.Succeeded)
                                        {
                                            return subDsResult;
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                }
                            }

                            if (newFileSetting != null)
                            {
                                newFileSetting.AddSelfToLookupDictionary(this.FileScanSettingsSpecifcByType);
                            }
                        }
                    }
                }
            }

            result.Succeeded = true;
            return result;
        }

        /// <summary>
        /// Builds one FileScanSetting from an a:Value subtree, choosing its class by the ItemType
        /// element; the first start element, the wrapper itself, is skipped. Enabled,
        /// ExpectedPropertyCount and FileExtension are held until the end, while MaxNumItems,
        /// SettingsRALVOTROVersion and Title are set at once on newFileSetting, so ItemType must
        /// come before those three in the XML, since newFileSetting is null until ItemType builds
        /// it.
        /// </summary>
        private SerializationResult DeserializeFileScanSettingBySpecificType(XmlReader reader, out FileScanSetting newFileSetting)
        {
            SerializationResult result = new SerializationResult();
            newFileSetting = null;
            bool isSpecificType = false;
            string fileExtension = null;

            var firstIteration = true;
            var itemTypeFound = false;

            string elemName = null;
            string elemValue = null;
            string enabledVal = null;
            string expectedPropertyCountVal = null;

            SerializationResult subResult = null;

            while (reader.Read())
            {
                if (reader.IsStartElement())
                {
                    if (firstIteration)
                    {
                        firstIteration = false;
                    }
                    else
                    {
                        elemName = reader.Name.ToString();
                        elemValue = null;

                        // ContentScanSettings is not read as text because its nested subtree is
                        // read further down.
                        if (elemName != "ContentScanSettings")
                        {
                            elemValue = reader.ReadString();
                        }

                        if (elemName == "Enabled")
                        {
                            enabledVal = elemValue;
                        }
                        else if (elemName == "ExpectedPropertyCount")
                        {
                            expectedPropertyCountVal = elemValue;
                        }
                        else if (elemName == "MaxNumItems")
                        {
                            subResult = newFileSetting.TrySetPropertyValueByName(elemName, elemValue, null);
                            if (!subResult.Succeeded)
                            {
                                return subResult;
                            }
                        }
                        else if (elemName == "SettingsRALVOTROVersion")
                        {
                            subResult = newFileSetting.TrySetPropertyValueByName(elemName, elemValue, null);
                            if (!subResult.Succeeded)
                            {
                                return subResult;
                            }
                        }
                        else if (elemName == "Title")
                        {
                            subResult = newFileSetting.TrySetPropertyValueByName(elemName, elemValue, null);
                            if (!subResult.Succeeded)
                            {
                                return subResult;
                            }
                        }
                        else if (elemName == "FileExtension")
                        {
                            fileExtension = elemValue;
                        }
                        else if (elemName == "ItemType")
                        {
                            itemTypeFound = true;
                            // Enum.Parse throws for a name that is not a ScanItemTypes member; a
                            // known member without a case below returns a failure instead.
                            var itemType = (ScanItemTypes)Enum.Parse(typeof(ScanItemTypes), elemValue);

                            switch (itemType)
                            {
                                case ScanItemTypes.FileGeneral:
                                    newFileSetting = new FileScanSetting(ScanItemTypes.FileGeneral);
                                    break;
                                case ScanItemTypes.FileOneNote:
                                    newFileSetting = new FileScanSetting("ONE");
                                    break;
                                case ScanItemTypes.FileMSWord:
                                    newFileSetting = new FileScanSettingMSWord();
                                    // Word and Excel settings keep the extensions set by their own
                                    // constructors, which isSpecificType protects from the
                                    // FileExtension value below.
                                    isSpecificType = true;
                                    break;
                                case ScanItemTypes.FileMSExcel:
                                    newFileSetting = new FileScanSettingMSExcel();
                                    isSpecificType = true;
                                    break;
                                default:
                                    result.Succeeded = false;
                                    result.Exception = new System.Exception("When deserializing FileScanSetting for specific type, a case statement is missing to handle the specified type of '" + elemValue + "'");
                                    return result;
                            }
                        }

                        // The nested content settings are read into the object the chosen class
                        // created in its constructor, so both newFileSetting and its
                        // ContentScanSettings must exist first.
                        if (elemName == "ContentScanSettings")
                        {
                            if (newFileSetting == null)
                            {
                                result.Succeeded = false;
                                result.Exception = new System.Exception("In method " + MethodBase.GetCurrentMethod().Name + " ContentScanSettings could not be deserialized because newFileSetting is null");
                                return result;
                            }

                            if (newFileSetting.ContentScanSettings == null)
                            {
                                result.Succeeded = false;
                                result.Exception = new System.Exception("In method " + MethodBase.GetCurrentMethod().Name + " newFileSetting.ContentScanSettings is null when it should be populated by an instance of a specific type.");
                                return result;
                            }

                            using (var innerReader = reader.ReadSubtree())
                            {
                                // The subtree's first element is the ContentScanSettings wrapper
                                // itself, hence the skip flag of true.
                                subResult = newFileSetting.ContentScanSettings.DeserializeFromXMLReader(innerReader, true);
                                if (!subResult.Succeeded)
                                {
                                    result.Succeeded = false;
                                    result.Exception = new System.Exception("In method " + MethodBase.GetCurrentMethod().Name + " newFileSetting.ContentScanSettings could not be deserialized via the sub-tree reader.");
                                    return result;
                                }
                            }
                        }
                    }
                }
            }

            // These are applied after the loop so they hold whatever the element order was; a
            // missing element gives null, which Convert turns into false for Enabled and 0 for
            // ExpectedPropertyCount.
            if (newFileSetting != null)
            {
                newFileSetting.Enabled = System.Convert.ToBoolean(enabledVal);
                newFileSetting.ExpectedPropertyCount = System.Convert.ToInt32(expectedPropertyCountVal);
            }

            // Only generic and OneNote settings take the extension from the XML, and only when it
            // is not empty.
            if (newFileSetting != null && !string.IsNullOrEmpty(fileExtension) && !isSpecificType)
            {
                newFileSetting.FileExtensions = fileExtension;
            }

            // Without an ItemType element no setting was built, so the read is reported as failed.
            if (!itemTypeFound)
            {
                result.Succeeded = false;
                result.Exception = new System.Exception("The type of File Scan Setting could not be detected.");
            }

            // Success is the default outcome whenever no step recorded an exception.
            if (result.Exception == null)
            {
                result.Succeeded = true;
            }

            return result;
        }

        private bool CheckSetExcludedDirectoriesBasedOnPath()
        {
            bool success = true;

            // A null or blank path has no directories to exclude, so it is kept as given.
            if (string.IsNullOrWhiteSpace(this.directoryPath))
            {
                return success;
            }

            string pathUpper = this.directoryPath.ToUpperInvariant();

            var rootDrive = System.IO.Directory.GetDirectoryRoot(pathUpper);

            if (pathUpper.Contains(rootDrive.ToUpperInvariant() + "USERS"))
            {
                // The folder is built from the signed-in user's name, not from the user folder
                // that appears in the path, and is stored in upper case to match the comparison
                // above.
                string usersAppDataDir = rootDrive.ToUpperInvariant() + @"USERS\" + System.Environment.UserName.ToUpperInvariant() + @"\APPDATA";
                // The Contains check means assigning the same path again adds no second entry.
                if (!this.IgnoreDirectories.Contains(usersAppDataDir))
                {
                    this.IgnoreDirectories.Add(usersAppDataDir);
                }
            }

            return success;
        }
    }
}
