/*
 * File scan settings keyed by extension, each owning a ContentScanSettingFile for its content
 * options. Because GetHashCode throws, settings go into lookup dictionaries through
 * AddSelfToLookupDictionary. That method files one instance under a title key and under one key
 * per extension, hashing item type plus extension the same way as GetHashCodeByFileExtension. The
 * Word and Excel subclasses preset their item type, title and extension list.
 */
namespace DorneRix.Ralvotro.CommonTypes.Settings
{
    [System.Runtime.Serialization.DataContractAttribute()]
    public class FileScanSetting : ScanSettingBase
    {
        #region pub properties

        [System.Runtime.Serialization.DataMemberAttribute()]
        private string fileExtensions;


        [System.Runtime.Serialization.DataMemberAttribute()]
        public ContentScanSettingFile ContentScanSettings { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FileExtensions
        {
            get
            {
                return this.fileExtensions;
            }
            // Null is ignored. Otherwise ".pdf, .txt" becomes "PDF,TXT".
            set
            {
                if (value != null)
                {
                    this.fileExtensions = value.ToUpperInvariant().Replace(" ", string.Empty).Replace(".", string.Empty).Trim();
                }
            }
        }
        
        #endregion pub properties
       
		/// <summary>
		/// Content settings built with a null extension keep a null list and the FileGeneral type.
		/// For "ONE", this setting and its replacement content settings both take the OneNote type,
		/// the latter through its own constructor.
		/// </summary>
		public FileScanSetting(string setFileExtension)
			: base(ScanItemTypes.FileGeneral)
		{
			this.FileExtensions = setFileExtension;
            this.ContentScanSettings = new ContentScanSettingFile(null);

            // Automatic special settings for OneNote, etc.
            if (this.FileExtensions == "ONE")
            {
                this.ItemType = ScanItemTypes.FileOneNote;
                
                var conSettings = new ContentScanSettingFile("ONE");
                conSettings.Title = "OneNote Settings";
                conSettings.IndexTopNTerms = 500; // Big for OneNote because it's like a book of random data and most of it is noise.
                this.ContentScanSettings = conSettings;
            }
        }

        public FileScanSetting(ScanItemTypes scanItemType)
            : base(scanItemType)
        {
            this.ContentScanSettings = new ContentScanSettingFile(null);
        }

        public override int GetHashCode()
        {
            throw new System.Exception("A hashcode cannot be generated for this class using this method. If you are trying to add an instance of this class to a lookup collection like a dictionary, you should use the AddSelfToLookupDictionary method.");
        }

        /// <summary>
        /// Joins the ItemType name and the extension before hashing, so FileGeneral with "PDF"
        /// hashes "FileGeneralPDF". This matches the per-extension keys in
        /// AddSelfToLookupDictionary only when the extension is in the normalized uppercase form.
        /// </summary>
        public int GetHashCodeByFileExtension(string fileExt)
        {
            return Globals.ValueHasherGeneric.GetHashAsIntUnicodeReverse(this.ItemType + fileExt, string.Empty);
        }
        
        /// <summary>
        /// Adds this instance under a title key and extension keys, and never replaces an existing
        /// key, so the first setting to claim a title or extension keeps it. For Title "Word
        /// Settings", ItemType FileMSWord and extensions "DOC,DOCX", the keys are hashes of "WORD
        /// SETTINGS", "FileMSWordDOC" and "FileMSWordDOCX". With no extensions, the item type name
        /// alone becomes the key.
        /// </summary>
        public virtual void AddSelfToLookupDictionary(System.Collections.Generic.Dictionary<int, FileScanSetting> dict)
        {
            // Scan extension for dupes (same extension in diff setting classes UI tabs/tiles!)
            int newHash = 0;

            FileScanSetting existingSetting = null;
            
            if (string.IsNullOrEmpty(this.Title) == false)
            {
                newHash = Globals.ValueHasherGeneric.GetHashAsIntUnicodeReverse(this.Title.ToUpperInvariant(), string.Empty);

                if (dict.TryGetValue(newHash, out existingSetting) == false)
                {
                    dict.Add(newHash, this); // Title for file types with multiple File Extension choices is hashed like: .doc, .docx, .rtf = "Word Documents"
                }
            }
            
            if (string.IsNullOrEmpty(this.FileExtensions))
            {
                newHash = Globals.ValueHasherGeneric.GetHashAsIntUnicodeReverse(this.ItemType.ToString(), string.Empty);

                if (dict.TryGetValue(newHash, out existingSetting) == false)
                {
                    dict.Add(newHash, this);
                }
            }
            else
            {
                var exts = this.FileExtensions.Split(',');

                if (exts.Length > 0)
                {
                    for (var i = 0; i < exts.Length; i++)
                    {
                        // Empty pieces, such as the one after a trailing comma, are skipped.
                        var cleanExt = exts[i].Trim().Replace(" ", string.Empty);
                        
                        if (string.IsNullOrEmpty(cleanExt) == false)
                        {
                            newHash = Globals.ValueHasherGeneric.GetHashAsIntUnicodeReverse(this.ItemType + cleanExt, string.Empty);

                            if (dict.TryGetValue(newHash, out existingSetting) == false)
                            {
                                dict.Add(newHash, this);
                            }
                        }
                    }
                }
            }
        }
    }
}
