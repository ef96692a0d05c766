/*
 * Defines serializable scan-rule settings that rebuild themselves from XML elements or from
 * name/value pairs. Every name goes through the virtual TrySetPropertyValueByName: the most
 * derived class handles its own names and passes the rest up the chain to ScanSettingBase, which
 * handles the seven shared properties. Each loader counts successful names and fails unless the
 * count equals ExpectedPropertyCount. Each constructor builds that count by adding its own number
 * to the base's 7, and a value read from the input replaces it. FileScanSetting nests a
 * ContentScanSettingFile that it reads from an XML subtree. Its GetHashCode throws, so it
 * registers itself in an int-keyed dictionary under hashes of its title, type and extensions.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;

namespace DorneRix.Ralvotro.CommonTypes.ScanSettings
{
    /// <summary>
    /// Root of the settings hierarchy, holding the properties every rule shares and the switch that
    /// maps those seven names onto them; derived classes fall back to it for any name they do not
    /// handle.
    /// </summary>
    [DataContractAttribute]
    public class ScanSettingBase
    {
        /// <summary>
        /// Version this class stamps onto loaded settings. It is private, so every derived class
        /// declares its own copy, and each loader reports and applies the copy belonging to the
        /// class that declares that loader.
        /// </summary>
        private int thisRALVOTROVersion = 1;
        /// <summary>
        /// Starts at 7, the number of names the base switch handles. Derived constructors add their
        /// own count through ExpectedPropertyCount, for example 7 + 2 = 9 for CloudSyncDirSetting.
        /// </summary>
        private int expectedPropertyCount = 7;
        /// <summary>
        /// Version the loaded data claims. Loaders overwrite it with the current version after a
        /// load whose count matches.
        /// </summary>
        private int settingsRALVOTROVersion = 1;
        [DataMemberAttribute]
        public int SettingsRALVOTROVersion
        {
            get
            {
                return this.settingsRALVOTROVersion;
            }
            set
            {
                this.settingsRALVOTROVersion = value;
            }
        }
        /// <summary>
        /// Serialized like any other member. When the input carries an ExpectedPropertyCount
        /// element, the value read replaces the constructor-built count before the final
        /// comparison, and the element itself adds one to the count being compared.
        /// </summary>
        [DataMemberAttribute]
        public int ExpectedPropertyCount
        {
            get
            {
                return this.expectedPropertyCount;
            }
            set
            {
                this.expectedPropertyCount = value;
            }
        }
        [DataMemberAttribute]
        public ScanItemTypes ItemType { get; set; }
        [DataMemberAttribute]
        public String Title { get; set; }
        [DataMemberAttribute]
        public Int32 MaxNumItems { get; set; }
        [DataMemberAttribute]
        public Boolean Enabled { get; set; }
        [DataMemberAttribute]
        public Boolean Locked { get; set; }

        /// <summary>
        /// Only Enabled and ItemType get values here. Title stays null, MaxNumItems stays 0 and
        /// Locked stays false until they are set or loaded.
        /// </summary>
        public ScanSettingBase(ScanItemTypes setItemType)
        {
            this.Enabled = true;
            this.ItemType = setItemType;
        }

        //Derived classes must override this method.
        public virtual SerializationResult DeserializeFromXMLReader(XmlReader reader, bool skipFirstElement)
        {
            // Pulls start elements from the reader until it runs out and feeds each name and text
            // value to the virtual TrySetPropertyValueByName, so a derived override sees its own
            // names. The load succeeds only if every name is accepted and the number accepted
            // equals the expected count.
            SerializationResult deseriliazeResult = new SerializationResult();
            int deserializedPropertyCount = 0;
            int indexCount = 0;

            // Loops until Read returns false, so every start element left in the reader is treated
            // as a property. Hand this method a reader scoped to one setting, for example from
            // ReadSubtree, or later siblings are consumed too.
            while (reader.Read())
            {
                if (reader.IsStartElement())
                {
                    indexCount++;
                    // With skipFirstElement true the wrapper is dropped. For example,
                    // <ScanSettingBase><Title>X</Title>...</ScanSettingBase> skips ScanSettingBase
                    // and treats Title and each later child as properties.
                    if (skipFirstElement && indexCount == 1)
                    {
                        //Skip this first one so it does not interfere as a property
                        continue;
                    }
                    else
                    {
                        String propName = reader.Name.ToString();
                        // ReadString returns the element's text and moves the reader past it, so
                        // the next Read goes on to the following element.
                        SerializationResult deseriliazeResultFromSet = this.TrySetPropertyValueByName(propName, reader.ReadString(), reader);
                        // Each accepted name counts, so a name that appears twice is counted
                        // twice.
                        if (deseriliazeResultFromSet.Succeeded)
                        {
                            deserializedPropertyCount++;
                        }
                        else
                        {
                            //Return early cause failure
                            return deseriliazeResultFromSet;
                        }
                    }
                }
            }
            // A count mismatch fails the load even when every name was accepted. The exception
            // text reports the data's version, the class, both counts and the current version.
            if (deserializedPropertyCount != this.expectedPropertyCount)
            {
                deseriliazeResult.Succeeded = false;
                deseriliazeResult.Exception = new Exception("The number of properties deserialized from settings file version:" +
                    this.settingsRALVOTROVersion + " for " + this.GetType().Name + " is " + deserializedPropertyCount +
                    " and " + this.expectedPropertyCount + " were expected. The current version is version:" + this.thisRALVOTROVersion + ".");
                return deseriliazeResult;
            }
            else
            {
                //Here you can upgrade old version settings to new version settings
                if (this.settingsRALVOTROVersion != this.thisRALVOTROVersion)
                {
                    // This is the only upgrade step: once the count matches, the stored version is
                    // replaced with the current one and no values are converted.
                    this.settingsRALVOTROVersion = this.thisRALVOTROVersion;
                }
            }
            deseriliazeResult.Succeeded = true;
            return deseriliazeResult;
        }

        /// <summary>
        /// Same counting and version rules as the XML loader, but it takes its pairs from a
        /// collection. For example, with a plain ScanSettingBase, seven pairs naming all seven base
        /// properties succeed, and six fail with the count exception.
        /// </summary>
        public virtual SerializationResult TrySetPropertyValuesByNameFromList(ICollection<KeyValuePair<String, String>> propList)
        {
            SerializationResult deseriliazeResult = new SerializationResult();
            int deserializedPropertyCount = 0;

            foreach (KeyValuePair<String, String> prop in propList)
            {
                // No reader is passed, so any name whose handler needs one, such as
                // ContentScanSettings in FileScanSetting, returns a failure and stops the loop.
                SerializationResult deseriliazeResultFromSet = this.TrySetPropertyValueByName(prop.Key, prop.Value, null);
                if (deseriliazeResultFromSet.Succeeded)
                {
                    deserializedPropertyCount++;
                }
                else
                {
                    //Return early cause failure
                    return deseriliazeResultFromSet;
                }
            }
            // Compares against ExpectedPropertyCount, which may already have been changed by an
            // ExpectedPropertyCount pair in this same list.
            if (deserializedPropertyCount != this.expectedPropertyCount)
            {
                deseriliazeResult.Succeeded = false;
                deseriliazeResult.Exception = new Exception("The number of properties deserialized from settings file version:" +
                    this.SettingsRALVOTROVersion + " for " + this.GetType().Name + " is " + deserializedPropertyCount +
                    " and " + this.ExpectedPropertyCount + " were expected. The current version is version:" + this.thisRALVOTROVersion + ".");
                return deseriliazeResult;
            }
            else
            {
                //Here you can upgrade old version settings to new version settings
                if (this.SettingsRALVOTROVersion != this.thisRALVOTROVersion)
                {
                    this.SettingsRALVOTROVersion = this.thisRALVOTROVersion;
                }
            }
            deseriliazeResult.Succeeded = true;
            return deseriliazeResult;
        }
        
        //CAN PASS NULL FOR READER.
        public virtual SerializationResult TrySetPropertyValueByName(String propName, String value, XmlReader reader)
        {
            // Each case parses the text and marks the result succeeded. Exceptions from the
            // Convert and Enum calls are not caught here and reach the caller of the loader.
            SerializationResult deseriliazeResult = new SerializationResult();
            switch (propName)
            {
                case "SettingsRALVOTROVersion":
                    // Convert.ToInt32 returns 0 for a null string and throws FormatException for
                    // text such as "abc".
                    this.SettingsRALVOTROVersion = Convert.ToInt32(value);
                    deseriliazeResult.Succeeded = true;
                    break;
                case "ExpectedPropertyCount":
                    this.ExpectedPropertyCount = Convert.ToInt32(value);
                    deseriliazeResult.Succeeded = true;
                    break;
                case "Title":
                    this.Title = value;
                    deseriliazeResult.Succeeded = true;
                    break;
                case "MaxNumItems":
                    this.MaxNumItems = Convert.ToInt32(value);
                    deseriliazeResult.Succeeded = true;
                    break;
                case "Enabled":
                    // Convert.ToBoolean accepts "True" or "False" in any letter case, returns
                    // false for null, and throws on other text.
                    this.Enabled = Convert.ToBoolean(value);
                    deseriliazeResult.Succeeded = true;
                    break;
                case "Locked":
                    this.Locked = Convert.ToBoolean(value);
                    deseriliazeResult.Succeeded = true;
                    break;
                case "ItemType":
                    // Enum.Parse is case-sensitive here, accepts numeric strings, and throws
                    // ArgumentException for a name the enum lacks.
                    ScanItemTypes pResult = (ScanItemTypes)Enum.Parse(typeof(ScanItemTypes), value);
                    this.ItemType = pResult;
                    deseriliazeResult.Succeeded = true;
                    break;
            }
            // A name that no case matches returns a result whose Succeeded was never set to true
            // by this method. The loaders return any result that is not succeeded as the failure.
            return deseriliazeResult;
        }

    }

    /// <summary>
    /// A setting for one synchronized directory, identified by its path and provider on top of the
    /// base properties.
    /// </summary>
    [DataContractAttribute]
    public class CloudSyncDirSetting : ScanSettingBase
    {
        private int thisRALVOTROVersion = 1;
        /// <summary>
        /// Its two own names, DirectoryPath and SyncProvider, which bring the expected count to 9.
        /// </summary>
        private int derivedClassPropertyCount = 2;
        [DataMemberAttribute]
        public String DirectoryPath { get; set; }
        [DataMemberAttribute]
        public SyncServiceProviderTypes SyncProvider { get; set; }
        public CloudSyncDirSetting(String setDirPath)
            : base(ScanItemTypes.SyncFileDir)
        {
            // The base constructor has already set the count to 7, so this makes it 9.
            ExpectedPropertyCount = ExpectedPropertyCount + derivedClassPropertyCount;
            this.DirectoryPath = setDirPath;
        }

        public override int GetHashCode()
        {
            // Hashes the upper-cased path, so "c:\Docs" and "C:\DOCS" give the same value. A null
            // DirectoryPath throws NullReferenceException here.
            return Globals.ValueHasherGeneric.GetHashAsIntUnicodeReverse(this.DirectoryPath.ToUpperInvariant(), String.Empty);
        }

        //Derived classes must override this method.
        public override SerializationResult DeserializeFromXMLReader(XmlReader reader, bool skipFirstElement)
        {
            // Same algorithm as the base loader, but it compares through the ExpectedPropertyCount
            // property and stamps this class's own version field.
            SerializationResult deseriliazeResult = new SerializationResult();
            int deserializedPropertyCount = 0;
            int indexCount = 0;

            while (reader.Read())
            {
                if (reader.IsStartElement())
                {
                    indexCount++;
                    if (skipFirstElement && indexCount == 1)
                    {
                        //Skip this first one so it does not interfere as a property
                        continue;
                    }
                    else
                    {
                        String propName = reader.Name.ToString();
                        // Virtual dispatch sends the name to this class's
                        // TrySetPropertyValueByName first, and that method falls back to the base
                        // switch.
                        SerializationResult deseriliazeResultFromSet = this.TrySetPropertyValueByName(propName, reader.ReadString(), reader);
                        if (deseriliazeResultFromSet.Succeeded)
                        {
                            deserializedPropertyCount++;
                        }
                        else
                        {
                            //Return early cause failure
                            return deseriliazeResultFromSet;
                        }
                    }
                }
            }
            // With defaults, nine accepted names are needed: the seven base names plus
            // DirectoryPath and SyncProvider.
            if (deserializedPropertyCount != this.ExpectedPropertyCount)
            {
                deseriliazeResult.Succeeded = false;
                deseriliazeResult.Exception = new Exception("The number of properties deserialized from settings file version:" +
                    this.SettingsRALVOTROVersion + " for " + this.GetType().Name + " is " + deserializedPropertyCount +
                    " and " + this.ExpectedPropertyCount + " were expected. The current version is version:" + this.thisRALVOTROVersion + ".");
                return deseriliazeResult;
            }
            else
            {
                //Here you can upgrade old version settings to new version settings
                if (this.SettingsRALVOTROVersion != this.thisRALVOTROVersion)
                {
                    this.SettingsRALVOTROVersion = this.thisRALVOTROVersion;
                }
            }
            deseriliazeResult.Succeeded = true;
            return deseriliazeResult;
        }

        public override SerializationResult TrySetPropertyValueByName(String propName, String value, XmlReader reader)
        {
            // Handles only the two directory names; any other name is passed to the base switch
            // below.
            SerializationResult deseriliazeResult = new SerializationResult();
            switch (propName)
            {
                case "DirectoryPath":
                    this.DirectoryPath = value;
                    deseriliazeResult.Succeeded = true;
                    break;
                case "SyncProvider":
                    // Same Enum.Parse rules as ItemType: case-sensitive, and an unknown name
                    // throws.
                    SyncServiceProviderTypes pResult = (SyncServiceProviderTypes)Enum.Parse(typeof(SyncServiceProviderTypes), value);
                    this.SyncProvider = pResult;
                    deseriliazeResult.Succeeded = true;
                    break;
            }
            if(!deseriliazeResult.Succeeded)
            {
                // The base result replaces this one, so an unknown name produces the base's
                // failure result.
                deseriliazeResult = base.TrySetPropertyValueByName(propName, value, reader);
            }
            return deseriliazeResult;
        }
    }

    //When deriving from the parent class, you should derive a public get/set property with a DataMemberAttribute defined above it. Then you
    //override the appropriate methods, most at least DeserializeFromXMLReader, TrySetPropertyValueByName, and unless you specifically utilize
    //a private field, your own constructor.
    [DataContractAttribute]
    public class FileScanSetting : ScanSettingBase
    {
        /// <summary>
        /// A file-type rule with a comma-separated extension list and nested content-scan settings.
        /// Its own names, FileExtensions and ContentScanSettings, bring the expected count to 9.
        /// </summary>
        private int thisRALVOTROVersion = 1;
        private int derivedClassPropertyCount = 2;
        [DataMemberAttribute]
        public ContentScanSettingFile ContentScanSettings { get; set; }
        /// <summary>
        /// Holds the normalized extension list; the setter below is the only thing that writes it.
        /// </summary>
        private string fileExtensions;
        [DataMemberAttribute]
        public String FileExtensions 
        { 
            get
            {
                return this.fileExtensions;
            }
            set
            {
                // A null value is ignored and the previous list is kept, which is null for a new
                // instance.
                if(value != null)
                {
                    // Upper-cases the text and strips spaces and dots. For example, ".doc, .Docx"
                    // becomes "DOC,DOCX"; Trim afterwards only removes other whitespace such as
                    // tabs.
                    this.fileExtensions = value.ToUpperInvariant().Replace(" ", String.Empty).Replace(".", String.Empty).Trim();
                }
            }
        }

        /// <summary>
        /// Builds a general file rule for the given extension text, which goes through the
        /// normalizing setter.
        /// </summary>
        public FileScanSetting(String setFileExtension)
            : base(ScanItemTypes.FileGeneral)
        {
            this.SettingsRALVOTROVersion = 1;
            // 7 from the base plus 2 makes 9.
            ExpectedPropertyCount = ExpectedPropertyCount + derivedClassPropertyCount;
            this.FileExtensions = setFileExtension;
            // Every instance gets a content setting with no extensions, which the deserializer
            // fills through the ContentScanSettings element.
            this.ContentScanSettings = new ContentScanSettingFile(null);

            // The test runs after normalization, so "one", ".one" and " One " all match "ONE".
            if (this.FileExtensions == "ONE")
            {
                //This is a OneNote file scan settings, so reset the ItemType to be OneNote and override the Content Scan Settings Object
                this.ItemType = ScanItemTypes.FileOneNote;
                // OneNote rules replace the default content setting with one marked for the ONE
                // extension, which also sets its ItemType to FileOneNote, and change its title and
                // term limit from 150 to 500.
                ContentScanSettingFile conSettings = new ContentScanSettingFile("ONE");
                conSettings.Title = "OneNote Settings";
                conSettings.IndexTopNTerms = 500;
                this.ContentScanSettings = conSettings;
            }
        }

        //Used for derived classes with a constructor of their own
        public FileScanSetting(ScanItemTypes scanItemType)
            : base(scanItemType)
        {
            // Leaves FileExtensions null, so AddSelfToLookupDictionary registers the rule under
            // its general type key unless the derived constructor sets extensions.
            this.SettingsRALVOTROVersion = 1;
            ExpectedPropertyCount = ExpectedPropertyCount + derivedClassPropertyCount;
            this.ContentScanSettings = new ContentScanSettingFile(null);
        }


        //File scan settings should never be used for keys in sets. So throw this. The derived types should not use this method for
        //the same reasons, since multiple rules can exits for a single derived class. For example there can be .JPG, .TIFF, etc.
        //and each one needs its own hash since they are maintained as separate rules/objects.
        public override int GetHashCode()
        {
            // Throws on every call, so instances cannot serve as keys in a Dictionary or HashSet.
            // They can still be stored as values, keyed by AddSelfToLookupDictionary.
            throw new Exception("A hashcode cannot be generated for this class using this method. If you are trying to add an instance " +
            "of this class to a lookup collection like a dictionary, you should use the AddSelfToLookupDictionary method.");
        }

        /// <summary>
        /// Builds the same key the per-extension loop in AddSelfToLookupDictionary uses: the
        /// ItemType name joined to the extension. Pass an extension in normalized form, upper case
        /// and without a dot, such as "DOCX", to get a matching key.
        /// </summary>
        public int GetHashCodeByFileExtension(String fileExt)
        {
            return Globals.ValueHasherGeneric.GetHashAsIntUnicodeReverse(
                this.ItemType + fileExt,
                String.Empty);
        }

        /// <summary>
        /// Same loop and checks as the base loader, except that the nested ContentScanSettings
        /// element is handed over with the reader instead of being read as text.
        /// </summary>
        public override SerializationResult DeserializeFromXMLReader(XmlReader reader, bool skipFirstElement)
        {
            SerializationResult deseriliazeResult = new SerializationResult();
            int deserializedPropertyCount = 0;
            int indexCount = 0;

            while (reader.Read())
            {
                if (reader.IsStartElement())
                {
                    indexCount++;
                    if (skipFirstElement && indexCount == 1)
                    {
                        //Skip this first one so it does not interfere as a property
                        continue;
                    }
                    else
                    {
                        String propName = reader.Name.ToString();
                        String propValue = null;
                        // The children of ContentScanSettings have to stay in the reader for the
                        // subtree pass in TrySetPropertyValueByName, so no text is read here and
                        // the value stays null.
                        if (propName != "ContentScanSettings")
                        {
                            propValue = reader.ReadString();
                        }
                        // For ContentScanSettings, the call returns with the reader on that
                        // element's end tag, so the next Read moves on to the following sibling.
                        SerializationResult deseriliazeResultFromSet = this.TrySetPropertyValueByName(propName, propValue, reader);
                        if (deseriliazeResultFromSet.Succeeded)
                        {
                            deserializedPropertyCount++;
                        }
                        else
                        {
                            //Return early cause failure
                            return deseriliazeResultFromSet;
                        }
                    }
                }
            }
            // With defaults this needs nine accepted names. The nested element counts once,
            // however many children it has.
            if (deserializedPropertyCount != this.ExpectedPropertyCount)
            {
                deseriliazeResult.Succeeded = false;
                deseriliazeResult.Exception = new Exception("The number of properties deserialized from settings file version:" +
                    this.SettingsRALVOTROVersion + " for " + this.GetType().Name + " is " + deserializedPropertyCount +
                    " and " + this.ExpectedPropertyCount + " were expected. The current version is version:" + this.thisRALVOTROVersion + ".");
                return deseriliazeResult;
            }
            else
            {
                //Here you can upgrade old version settings to new version settings
                if (this.SettingsRALVOTROVersion != this.thisRALVOTROVersion)
                {
                    this.SettingsRALVOTROVersion = this.thisRALVOTROVersion;
                }
            }
            deseriliazeResult.Succeeded = true;
            return deseriliazeResult;
        }

        //This routine is overloaded in the derived class just like the DeserializeFromXmlReader. However anything deseriazed in the base class
        //needs to call this base method. This method handles any base specific properties. SerializeationResult returns false if the property
        //name is not resolved. This allows derived classes to try derived class specific properties first, check for the return,
        //and then call the base next.
        public override SerializationResult TrySetPropertyValueByName(String propName, String value, XmlReader reader)
        {
            // Handles FileExtensions and ContentScanSettings; any other name is passed to the base
            // switch.
            SerializationResult deseriliazeResult = new SerializationResult();
            switch (propName)
            {
                case "FileExtensions":
                    // Goes through the normalizing setter, so "doc, .xls" is stored as "DOC,XLS".
                    this.FileExtensions = value;
                    deseriliazeResult.Succeeded = true;
                    break;
                case "ContentScanSettings":
                    // The list loader passes a null reader, so a ContentScanSettings pair always
                    // ends up here and fails with this exception.
                    if (this.ContentScanSettings == null || reader == null)
                    {
                        deseriliazeResult.Exception = new Exception("ContentScanSettings property or reader argument are null in " + System.Reflection.MethodBase.GetCurrentMethod().Name + " method of class type " + this.GetType().Name);
                        return deseriliazeResult;
                    }
                    // An empty <ContentScanSettings/> counts as success and leaves the
                    // constructor's content setting unchanged.
                    if (!reader.IsEmptyElement)
                    {
                        // ReadSubtree gives a reader limited to this element and its descendants.
                        // Disposing it leaves the outer reader on this element's end tag, which
                        // the outer loop relies on.
                        using (XmlReader innerReader = reader.ReadSubtree())
                        {
                            // Passing true skips the ContentScanSettings wrapper, because it is
                            // the first start element in the subtree. The children must then
                            // satisfy the nested setting's own count, which is 10 for a plain
                            // ContentScanSettingFile.
                            SerializationResult innerResult = this.ContentScanSettings.DeserializeFromXMLReader(innerReader, true);
                            if (innerResult.Succeeded == false)
                            {
                                // A nested failure is returned unchanged and ends the outer load
                                // as well.
                                return innerResult;
                            }
                        }
                    }
                    deseriliazeResult.Succeeded = true;
                    break;
            }
            if(!deseriliazeResult.Succeeded)
            {
                deseriliazeResult = base.TrySetPropertyValueByName(propName, value, reader);
            }
            return deseriliazeResult;
        }

        /// <summary>
        /// Registers this rule under up to three kinds of key: the hash of its upper-cased title,
        /// the hash of its ItemType name when it has no extensions, and one hash per extension
        /// otherwise. Where a key is already present, the earlier rule keeps it and this rule is
        /// not added under that key.
        /// </summary>
        public virtual void AddSelfToLookupDictionary(Dictionary<int, FileScanSetting> dict)
        {
            int refHashCode = 0;
            FileScanSetting existingRule = null;
            if (!String.IsNullOrEmpty(this.Title))
            {
                // Titles are upper-cased before hashing, so "Word Settings" and "WORD SETTINGS"
                // give the same key.
                refHashCode = Globals.ValueHasherGeneric.GetHashAsIntUnicodeReverse(this.Title.ToUpperInvariant(), String.Empty);
                if(!dict.TryGetValue(refHashCode, out existingRule))
                {
                    dict.Add(refHashCode, this);
                }
            }

            // A rule with no extensions is reachable by its type name alone, for example the hash
            // of "FileGeneral", in addition to any title key added above.
            if (String.IsNullOrEmpty(this.FileExtensions))
            {
                //This is a general file type scan rule that applies to the general type when there are no file extensions
                refHashCode = Globals.ValueHasherGeneric.GetHashAsIntUnicodeReverse(
                    this.ItemType.ToString(),
                    String.Empty);
                if (!dict.TryGetValue(refHashCode, out existingRule))
                {
                    dict.Add(refHashCode, this);
                }
                return;
            }
            else
            {
                // Splits on commas and drops empty pieces, so "DOC,,DOCX" yields two extensions.
                String[] exts = this.FileExtensions.Split(new[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);
                if (exts.Length > 0)
                {
                    for (int index = 0; index < exts.Length; index++)
                    {
                        // The setter has already removed spaces. This repeats the clean-up for
                        // each piece and skips any that end up empty.
                        String ext = exts[index].Trim().Replace(" ", String.Empty);
                        if (!String.IsNullOrEmpty(ext))
                        {
                            // Concatenating the enum with a string uses its name. For example,
                            // FileMSWord with "DOCX" hashes "FileMSWordDOCX", the same input
                            // GetHashCodeByFileExtension builds.
                            refHashCode = Globals.ValueHasherGeneric.GetHashAsIntUnicodeReverse(
                                this.ItemType + ext,
                                String.Empty);
                            // Keeps the first rule registered for an extension. If two rules of
                            // the same type both list "DOC", lookups find whichever was added
                            // first.
                            if (!dict.TryGetValue(refHashCode, out existingRule))
                            {
                                dict.Add(refHashCode, this);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// A preset file rule for the Word extensions, with a Word-specific content setting. It adds no
    /// serialized properties of its own.
    /// </summary>
    [DataContractAttribute]
    public class FileScanSettingMSWord : FileScanSetting
    {
        private int thisRALVOTROVersion = 1;
        /// <summary>
        /// Zero, so the expected count stays at the 9 set by FileScanSetting.
        /// </summary>
        private int derivedClassPropertyCount = 0;
        public FileScanSettingMSWord()
            : base(ScanItemTypes.FileMSWord)
        {
            this.SettingsRALVOTROVersion = 1;
            ExpectedPropertyCount = ExpectedPropertyCount + derivedClassPropertyCount;
            // Already in normalized form, so the setter leaves this text unchanged, and each of
            // the six extensions gets its own lookup key.
            this.FileExtensions = "DOC,DOT,DOCX,DOCM,DOTX,DOTM";
            this.Title = "Word Settings";
            // Replaces the general content setting created by the FileScanSetting constructor.
            this.ContentScanSettings = new ContentScanSettingMSWord();
        }

        /// <summary>
        /// Same pair-counting loader as the base version, differing only in reporting and stamping
        /// this class's version field.
        /// </summary>
        public override SerializationResult TrySetPropertyValuesByNameFromList(ICollection<KeyValuePair<String, String>> propList)
        {
            SerializationResult deseriliazeResult = new SerializationResult();
            int deserializedPropertyCount = 0;

            foreach (KeyValuePair<String, String> prop in propList)
            {
                // The null reader means a ContentScanSettings pair fails here, as it does in
                // FileScanSetting.
                SerializationResult deseriliazeResultFromSet = this.TrySetPropertyValueByName(prop.Key, prop.Value, null);
                if (deseriliazeResultFromSet.Succeeded)
                {
                    deserializedPropertyCount++;
                }
                else
                {
                    //Return early cause failure
                    return deseriliazeResultFromSet;
                }
            }
            if (deserializedPropertyCount != this.ExpectedPropertyCount)
            {
                deseriliazeResult.Succeeded = false;
                deseriliazeResult.Exception = new Exception("The number of properties deserialized from settings file version:" +
                    this.SettingsRALVOTROVersion + " for " + this.GetType().Name + " is " + deserializedPropertyCount +
                    " and " + this.ExpectedPropertyCount + " were expected. The current version is version:" + this.thisRALVOTROVersion + ".");
                return deseriliazeResult;
            }
            else
            {
                //Here you can upgrade old version settings to new version settings
                if (this.SettingsRALVOTROVersion != this.thisRALVOTROVersion)
                {
                    this.SettingsRALVOTROVersion = this.thisRALVOTROVersion;
                }
            }
            deseriliazeResult.Succeeded = true;
            return deseriliazeResult;
        }

        public override SerializationResult TrySetPropertyValueByName(String propName, String value, XmlReader reader)
        {
            SerializationResult deseriliazeResult = new SerializationResult();
            // Adds no names of its own. The fresh result is handed to FileScanSetting's handling
            // whenever it is not already marked succeeded.
            if (!deseriliazeResult.Succeeded)
            {
                deseriliazeResult = base.TrySetPropertyValueByName(propName, value, reader);
            }
            return deseriliazeResult;
        }
    }

    /// <summary>
    /// A preset file rule for the Excel extensions, with an Excel-specific content setting. Like
    /// the Word preset, it adds no serialized properties and keeps the count at 9.
    /// </summary>
    [DataContractAttribute]
    public class FileScanSettingMSExcel : FileScanSetting
    {
        private int thisRALVOTROVersion = 1;
        private int derivedClassPropertyCount = 0;
        public FileScanSettingMSExcel()
            : base(ScanItemTypes.FileMSExcel)
        {
            this.SettingsRALVOTROVersion = 1;
            ExpectedPropertyCount = ExpectedPropertyCount + derivedClassPropertyCount;
            this.Title = "Excel Settings";
            // Six extensions, each of which gets a key of the form "FileMSExcel" plus the
            // extension.
            this.FileExtensions = "XLS,XLSX,XLSM,XLTX,XLTM,XLSB";
            this.ContentScanSettings = new ContentScanSettingMSExcel();
        }

        /// <summary>
        /// Same pair-counting loader as the base version, reporting and stamping this class's
        /// version field.
        /// </summary>
        public override SerializationResult TrySetPropertyValuesByNameFromList(ICollection<KeyValuePair<String, String>> propList)
        {
            SerializationResult deseriliazeResult = new SerializationResult();
            int deserializedPropertyCount = 0;

            foreach (KeyValuePair<String, String> prop in propList)
            {
                SerializationResult deseriliazeResultFromSet = this.TrySetPropertyValueByName(prop.Key, prop.Value, null);
                if (deseriliazeResultFromSet.Succeeded)
                {
                    deserializedPropertyCount++;
                }
                else
                {
                    //Return early cause failure
                    return deseriliazeResultFromSet;
                }
            }
            if (deserializedPropertyCount != this.ExpectedPropertyCount)
            {
                deseriliazeResult.Succeeded = false;
                deseriliazeResult.Exception = new Exception("The number of properties deserialized from settings file version:" +
                    this.SettingsRALVOTROVersion + " for " + this.GetType().Name + " is " + deserializedPropertyCount +
                    " and " + this.ExpectedPropertyCount + " were expected. The current version is version:" + this.thisRALVOTROVersion + ".");
                return deseriliazeResult;
            }
            else
            {
                //Here you can upgrade old version settings to new version settings
                if (this.SettingsRALVOTROVersion != this.thisRALVOTROVersion)
                {
                    this.SettingsRALVOTROVersion = this.thisRALVOTROVersion;
                }
            }
            deseriliazeResult.Succeeded = true;
            return deseriliazeResult;
        }

        /// <summary>
        /// Forwards every name to FileScanSetting's handling, as the Word preset does.
        /// </summary>
        public override SerializationResult TrySetPropertyValueByName(String propName, String value, XmlReader reader)
        {
            SerializationResult deseriliazeResult = new SerializationResult();
            if (!deseriliazeResult.Succeeded)
            {
                deseriliazeResult = base.TrySetPropertyValueByName(propName, value, reader);
            }
            return deseriliazeResult;
        }
    }

    /// <summary>
    /// Content-scanning options: whether content is scanned and how many top terms are indexed. Its
    /// two own names bring the expected count to 9.
    /// </summary>
    [DataContractAttribute]
    public class ContentScanSetting : ScanSettingBase
    {
        private int thisRALVOTROVersion = 1;
        private int derivedClassPropertyCount = 2;
        [DataMemberAttribute]
        public Boolean EnableContentScan { get; set; }
        [DataMemberAttribute]
        public Int32 IndexTopNTerms { get; set; }

        public ContentScanSetting(ScanItemTypes setItemType)
            : base(setItemType)
        {
            this.SettingsRALVOTROVersion = 1;
            // 7 + 2 = 9. Derived content settings add to this again.
            ExpectedPropertyCount = ExpectedPropertyCount + derivedClassPropertyCount;
            // Default term limit; the OneNote path in FileScanSetting raises it to 500.
            this.IndexTopNTerms = 150;
            this.EnableContentScan = true;
        }

        public override int GetHashCode()
        {
            // Hashes only the ItemType name, so every content setting of the same type hashes the
            // same, whatever its other values.
            return Globals.ValueHasherGeneric.GetHashAsIntUnicodeReverse(this.ItemType.ToString(), String.Empty);
        }

        /// <summary>
        /// Same loop as the base loader. The virtual call lets ContentScanSettingFile and other
        /// subclasses that do not override this method still receive their own names.
        /// </summary>
        public override SerializationResult DeserializeFromXMLReader(XmlReader reader, bool skipFirstElement)
        {
            SerializationResult deseriliazeResult = new SerializationResult();
            int deserializedPropertyCount = 0;
            int indexCount = 0;

            while (reader.Read())
            {
                if (reader.IsStartElement())
                {
                    indexCount++;
                    if (skipFirstElement && indexCount == 1)
                    {
                        //Skip this first one so it does not interfere as a property
                        continue;
                    }
                    else
                    {
                        String propName = reader.Name.ToString();
                        // When FileScanSetting passes a subtree reader, this loop reads only the
                        // nested element's children and stops at the end of that subtree.
                        SerializationResult deseriliazeResultFromSet = this.TrySetPropertyValueByName(propName, reader.ReadString(), reader);
                        if (deseriliazeResultFromSet.Succeeded)
                        {
                            deserializedPropertyCount++;
                        }
                        else
                        {
                            //Return early cause failure
                            return deseriliazeResultFromSet;
                        }
                    }
                }
            }

            // For a nested ContentScanSettingFile this compares against 10, unless the data
            // carried its own ExpectedPropertyCount.
            if (deserializedPropertyCount != this.ExpectedPropertyCount)
            {
                deseriliazeResult.Succeeded = false;
                deseriliazeResult.Exception = new Exception("The number of properties deserialized from settings file version:" +
                    this.SettingsRALVOTROVersion + " for " + this.GetType().Name + " is " + deserializedPropertyCount +
                    " and " + this.ExpectedPropertyCount + " were expected. The current version is version:" + this.thisRALVOTROVersion + ".");
                return deseriliazeResult;
            }
            else
            {
                //Here you can upgrade old version settings to new version settings
                if (this.SettingsRALVOTROVersion != this.thisRALVOTROVersion)
                {
                    this.SettingsRALVOTROVersion = this.thisRALVOTROVersion;
                }
            }
            deseriliazeResult.Succeeded = true;
            return deseriliazeResult;
        }

        /// <summary>
        /// The pair-based loader for content settings and for subclasses that do not override it,
        /// such as the Outlook setting.
        /// </summary>
        public override SerializationResult TrySetPropertyValuesByNameFromList(ICollection<KeyValuePair<String, String>> propList)
        {
            SerializationResult deseriliazeResult = new SerializationResult();
            int deserializedPropertyCount = 0;
            foreach (KeyValuePair<String, String> prop in propList)
            {
                SerializationResult deseriliazeResultFromSet = this.TrySetPropertyValueByName(prop.Key, prop.Value, null);
                if (deseriliazeResultFromSet.Succeeded)
                {
                    deserializedPropertyCount++;
                }
                else
                {
                    //Return early cause failure
                    return deseriliazeResultFromSet;
                }
            }
            if (deserializedPropertyCount != this.ExpectedPropertyCount)
            {
                deseriliazeResult.Succeeded = false;
                deseriliazeResult.Exception = new Exception("The number of properties deserialized from settings file version:" +
                    this.SettingsRALVOTROVersion + " for " + this.GetType().Name + " is " + deserializedPropertyCount +
                    " and " + this.ExpectedPropertyCount + " were expected. The current version is version:" + this.thisRALVOTROVersion + ".");
                return deseriliazeResult;
            }
            else
            {
                //Here you can upgrade old version settings to new version settings
                if (this.SettingsRALVOTROVersion != this.thisRALVOTROVersion)
                {
                    this.SettingsRALVOTROVersion = this.thisRALVOTROVersion;
                }
            }
            deseriliazeResult.Succeeded = true;
            return deseriliazeResult;
        }

        //When deriving from the parent class, you should derive a public get/set property with a DataMemberAttribute defined above it. Then you 
        //override the appropriate methods, most at least DeserializeFromXMLReader, TrySetPropertyValueByName, and unless you specifically utilize
        //a private field, your own constructor.
        public override SerializationResult TrySetPropertyValueByName(String propName, String value, XmlReader reader)
        {
            // Handles IndexTopNTerms and EnableContentScan, with the same Convert rules as the
            // base switch, and passes every other name up.
            SerializationResult deseriliazeResult = new SerializationResult();
            switch (propName)
            {
                case "IndexTopNTerms":
                    this.IndexTopNTerms = Convert.ToInt32(value);
                    deseriliazeResult.Succeeded = true;
                    break;
                case "EnableContentScan":
                    this.EnableContentScan = Convert.ToBoolean(value);
                    deseriliazeResult.Succeeded = true;
                    break;
            }
            if(!deseriliazeResult.Succeeded)
            {
                deseriliazeResult = base.TrySetPropertyValueByName(propName, value, reader);
            }
            return deseriliazeResult;
        }
    }

    /// <summary>
    /// Content settings attached to a file rule, with their own normalized extension list. That one
    /// extra name brings the expected count to 10.
    /// </summary>
    [DataContractAttribute]
    public class ContentScanSettingFile : ContentScanSetting
    {
        private int thisRALVOTROVersion = 1;
        private int derivedClassPropertyCount = 1;
        private string fileExtensions;
        [DataMemberAttribute]
        public String FileExtensions
        {
            get
            {
                return this.fileExtensions;
            }
            set
            {
                if (value != null)
                {
                    // Same normalization as FileScanSetting.FileExtensions: ".one" becomes "ONE",
                    // and null keeps the previous value.
                    this.fileExtensions = value.ToUpperInvariant().Replace(" ", String.Empty).Replace(".", String.Empty).Trim();
                }
            }
        }

        /// <summary>
        /// A null argument leaves FileExtensions null, which is how FileScanSetting creates its
        /// default content setting.
        /// </summary>
        public ContentScanSettingFile(String setFileExtension)
            : base(ScanItemTypes.FileGeneral)
        {
            this.SettingsRALVOTROVersion = 1;
            ExpectedPropertyCount = ExpectedPropertyCount + derivedClassPropertyCount;
            this.FileExtensions = setFileExtension;

            // After normalization, any spelling of the OneNote extension switches ItemType from
            // FileGeneral to FileOneNote.
            if (this.FileExtensions == "ONE")
            {
                //This is a OneNote file scan settings, so reset the ItemType to be OneNote.
                //This should only happen when the parent class FileScanSetting is instantiated with the constructo an extension.
                //If this class is instantiated directly, it will not be able to set the ItemType to be OneNote, but that is allowable
                //since this class should never be instantiated directly outside the FileScanSetting base class.
                this.ItemType = ScanItemTypes.FileOneNote;
            }
        }

        /// <summary>
        /// Lets subclasses choose their own ItemType. It leaves FileExtensions null, and the
        /// version stays at the base default of 1.
        /// </summary>
        protected ContentScanSettingFile(ScanItemTypes setItemType)
            :base(setItemType)
        {
            ExpectedPropertyCount = ExpectedPropertyCount + derivedClassPropertyCount;
        }

        //File scan settings should never be used for keys in sets. So throw this. The derived types should not use this method for
        //the same reasons, since multiple rules can exits for a single derived class. For example there can be .JPG, .TIFF, etc.
        //and each one needs its own hash since they are maintained as separate rules/objects.
        public override int GetHashCode()
        {
            // Throws on every call, so these objects cannot be used as hash keys.
            throw new Exception("A hashcode cannot be generated for this class using this method. If you are trying to add an instance " +
            "of this class to a lookup collection like a dictionary, you should use the AddSelfToLookupDictionary method.");
        }

        /// <summary>
        /// Same pair-counting loader; with defaults a list must supply ten accepted names.
        /// </summary>
        public override SerializationResult TrySetPropertyValuesByNameFromList(ICollection<KeyValuePair<String, String>> propList)
        {
            SerializationResult deseriliazeResult = new SerializationResult();
            int deserializedPropertyCount = 0;

            foreach (KeyValuePair<String, String> prop in propList)
            {
                SerializationResult deseriliazeResultFromSet = this.TrySetPropertyValueByName(prop.Key, prop.Value, null);
                if (deseriliazeResultFromSet.Succeeded)
                {
                    deserializedPropertyCount++;
                }
                else
                {
                    //Return early cause failure
                    return deseriliazeResultFromSet;
                }
            }
            if (deserializedPropertyCount != this.ExpectedPropertyCount)
            {
                deseriliazeResult.Succeeded = false;
                deseriliazeResult.Exception = new Exception("The number of properties deserialized from settings file version:" +
                    this.SettingsRALVOTROVersion + " for " + this.GetType().Name + " is " + deserializedPropertyCount +
                    " and " + this.ExpectedPropertyCount + " were expected. The current version is version:" + this.thisRALVOTROVersion + ".");
                return deseriliazeResult;
            }
            else
            {
                //Here you can upgrade old version settings to new version settings
                if (this.SettingsRALVOTROVersion != this.thisRALVOTROVersion)
                {
                    this.SettingsRALVOTROVersion = this.thisRALVOTROVersion;
                }
            }
            deseriliazeResult.Succeeded = true;
            return deseriliazeResult;
        }

        /// <summary>
        /// Handles FileExtensions and passes the rest to ContentScanSetting, which then falls back
        /// to the base switch.
        /// </summary>
        public override SerializationResult TrySetPropertyValueByName(String propName, String value, XmlReader reader)
        {
            SerializationResult deseriliazeResult = new SerializationResult();
            switch (propName)
            {
                case "FileExtensions":
                    this.FileExtensions = value;
                    deseriliazeResult.Succeeded = true;
                    break;
            }
            if (!deseriliazeResult.Succeeded)
            {
                deseriliazeResult = base.TrySetPropertyValueByName(propName, value, reader);
            }
            return deseriliazeResult;
        }
    }

    /// <summary>
    /// Content settings with one extra option, FuzzyContentAllAccounts, which can only turn on when
    /// at least one of three constructor flags is set. That one extra name brings the expected
    /// count to 10.
    /// </summary>
    [DataContractAttribute]
    public class ContentScanSettingOutlook : ContentScanSetting
    {
        private int thisRALVOTROVersion = 1;
        private int derivedClassPropertyCount = 1;
        /// <summary>
        /// The three flags are set only by the constructor and are not serialized. They gate
        /// FuzzyContentAllAccounts both at construction and on every load.
        /// </summary>
        private bool justUnlocked;
        private bool suspendEncapsulation;
        private bool activated;
        [DataMemberAttribute]
        public Boolean FuzzyContentAllAccounts { get; set; }

        /// <summary>
        /// setA, setB and setC go to the three flags in that order.
        /// </summary>
        public ContentScanSettingOutlook(ScanItemTypes setItemType, bool setA, bool setB, bool setC)
            :base(setItemType)
        {
            this.SettingsRALVOTROVersion = 1;
            ExpectedPropertyCount = ExpectedPropertyCount + derivedClassPropertyCount;
            this.justUnlocked = setA;
            this.suspendEncapsulation = setB;
            this.activated = setC;
            // If any flag is true the option starts on; otherwise it keeps the default false.
            if (this.justUnlocked || this.suspendEncapsulation || this.activated)
            {
                this.FuzzyContentAllAccounts = true;
            }
        }

        /// <summary>
        /// Same loop as the other XML loaders, stamping this class's version field after a load
        /// whose count matches.
        /// </summary>
        public override SerializationResult DeserializeFromXMLReader(XmlReader reader, bool skipFirstElement)
        {
            SerializationResult deseriliazeResult = new SerializationResult();
            int deserializedPropertyCount = 0;
            int indexCount = 0;

            while (reader.Read())
            {
                if (reader.IsStartElement())
                {
                    indexCount++;
                    if (skipFirstElement && indexCount == 1)
                    {
                        //Skip this first one so it does not interfere as a property
                        continue;
                    }
                    else
                    {
                        String propName = reader.Name.ToString();
                        // The text is read before the call, as in the other loaders; the value
                        // handed on does not depend on the gating flags.
                        String val = reader.ReadString();
                        SerializationResult deseriliazeResultFromSet = this.TrySetPropertyValueByName(propName, val, reader);
                        if (deseriliazeResultFromSet.Succeeded)
                        {
                            deserializedPropertyCount++;
                        }
                        else
                        {
                            //Return early cause failure
                            return deseriliazeResultFromSet;
                        }
                    }
                }
            }
            if (deserializedPropertyCount != this.ExpectedPropertyCount)
            {
                deseriliazeResult.Succeeded = false;
                deseriliazeResult.Exception = new Exception("The number of properties deserialized from settings file version:" +
                    this.SettingsRALVOTROVersion + " for " + this.GetType().Name + " is " + deserializedPropertyCount +
                    " and " + this.ExpectedPropertyCount + " were expected. The current version is version:" + this.thisRALVOTROVersion + ".");
                return deseriliazeResult;
            }
            else
            {
                //Here you can upgrade old version settings to new version settings
                if (this.SettingsRALVOTROVersion != this.thisRALVOTROVersion)
                {
                    this.SettingsRALVOTROVersion = this.thisRALVOTROVersion;
                }
            }
            deseriliazeResult.Succeeded = true;
            return deseriliazeResult;
        }

        public override SerializationResult TrySetPropertyValueByName(String propName, String value, XmlReader reader)
        {
            SerializationResult deseriliazeResult = new SerializationResult();
            switch (propName)
            {
                case "FuzzyContentAllAccounts":
                    // The loaded value is used only if a flag is set. For example, with all three
                    // flags false, "True" in the data still becomes false.
                    if (this.justUnlocked || this.suspendEncapsulation || this.activated)
                    {
                        this.FuzzyContentAllAccounts = Convert.ToBoolean(value);
                    }
                    else
                    {
                        this.FuzzyContentAllAccounts = false;
                    }
                    // Marked succeeded either way, so the element always counts toward the
                    // expected 10.
                    deseriliazeResult.Succeeded = true;
                    break;
            }
            if (!deseriliazeResult.Succeeded)
            {
                deseriliazeResult = base.TrySetPropertyValueByName(propName, value, reader);
            }
            return deseriliazeResult;
        }
    }
}
