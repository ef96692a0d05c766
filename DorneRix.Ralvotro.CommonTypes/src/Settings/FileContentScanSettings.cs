/*
 * Content-scan settings form a hierarchy over ScanSettingBase. The base holds a term limit and an
 * on/off switch. A file variant is keyed by an extension list, Outlook variants carry three flags,
 * and an Excel variant adds a row limit. Defaults are assigned in constructors, and the file
 * variant normalizes its extension list on every non-null assignment.
 */
namespace DorneRix.Ralvotro.CommonTypes.Settings
{
    [System.Runtime.Serialization.DataContractAttribute()]
    public class ContentScanSetting : ScanSettingBase
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool EnableContentScan { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int IndexTopNTerms { get; set; }

        /// <summary>
        /// Defaults are 150 indexed terms with content scanning on.
        /// </summary>
        public ContentScanSetting(ScanItemTypes setItemType)
            : base(setItemType)
        {
            this.IndexTopNTerms = 150;
            this.EnableContentScan = true;
        }
        
        /// <summary>
        /// Hashes only the item type name, so all instances with the same ItemType share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            return Globals.ValueHasherGeneric.GetHashAsIntUnicodeReverse(this.ItemType.ToString(), string.Empty);
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute()]
    public class ContentScanSettingFile : ContentScanSetting
    {
        #region pub properties

        [System.Runtime.Serialization.DataMemberAttribute()]
        private string fileExtensions;
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FileExtensions
        {
            get
            {
                return this.fileExtensions;
            }
            // Null is ignored and keeps the old list. Otherwise the text is uppercased and spaces
            // and dots are removed, so ".doc, .Docx" becomes "DOC,DOCX".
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
        /// "one" or ".one" normalizes to "ONE" and switches ItemType to FileOneNote. Null, any
        /// other extension, or a list such as "ONE,DOC" keeps FileGeneral.
        /// </summary>
        public ContentScanSettingFile(string setFileExtension)
            : base(ScanItemTypes.FileGeneral)
        {
            this.FileExtensions = setFileExtension;

            // Automatic special settings for OneNote, etc.
            if (this.FileExtensions == "ONE")
            {
                this.ItemType = ScanItemTypes.FileOneNote;
            }
        }

        /// <summary>
        /// Lets subclasses pick their item type; the extension list stays null until set.
        /// </summary>
        protected ContentScanSettingFile(ScanItemTypes setItemType)
            : base(setItemType)
        {
        }


        /// <summary>
        /// Throws on every call, so instances cannot serve as keys in hash-based collections
        /// through this method.
        /// </summary>
        public override int GetHashCode()
        {
            throw new System.Exception("A hashcode cannot be generated for this class using this method. If you are trying to add an instance of this class to a lookup collection like a dictionary, you should use the AddSelfToLookupDictionary method.");
        }
    }

    [System.Runtime.Serialization.DataContractAttribute()]
    public class ContentScanSettingOutlook : ContentScanSetting
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        private bool justUnlocked;
        [System.Runtime.Serialization.DataMemberAttribute()]
        private bool suspendEncapsulation;
        [System.Runtime.Serialization.DataMemberAttribute()]
        private bool activated;
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool FuzzyContentAllAccounts { get; set; }

        /// <summary>
        /// FuzzyContentAllAccounts turns on when any of setA, setB or setC is true; otherwise it
        /// keeps its default of false.
        /// </summary>
        public ContentScanSettingOutlook(ScanItemTypes setItemType, bool setA, bool setB, bool setC)
            : base(setItemType)
        {
            this.justUnlocked = setA;
            this.suspendEncapsulation = setB;
            this.activated = setC;

            if (this.justUnlocked || this.suspendEncapsulation || this.activated)
            {
                this.FuzzyContentAllAccounts = true;
            }
        }
    }
    [System.Runtime.Serialization.DataContractAttribute()]
    public class ContentScanSettingOutlookEmail : ContentScanSettingOutlook
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        private bool justUnlocked;
        [System.Runtime.Serialization.DataMemberAttribute()]
        private bool suspendEncapsulation;
        [System.Runtime.Serialization.DataMemberAttribute()]
        private bool activated;
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool FuzzyContentDeletedEmailItems { get; set; }

        /// <summary>
        /// Passes the three flags to the base constructor, which sets FuzzyContentAllAccounts. It
        /// also stores them in this class's own private fields of the same names.
        /// </summary>
        public ContentScanSettingOutlookEmail(bool setA, bool setB, bool setC)
            : base(ScanItemTypes.OutlookEmail, setA, setB, setC)
        {
            this.justUnlocked = setA;
            this.suspendEncapsulation = setB;
            this.activated = setC;
        }
    }

    [System.Runtime.Serialization.DataContractAttribute()]
    public class ContentScanSettingMSExcel : ContentScanSettingFile
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int IndexTopNRows { get; set; }
        
        /// <summary>
        /// Uses the protected constructor, so ItemType is FileMSExcel from the start. The extension
        /// list goes through the normalizing setter, which leaves this text unchanged.
        /// </summary>
        public ContentScanSettingMSExcel()
            : base(ScanItemTypes.FileMSExcel)
        {
            this.IndexTopNRows = 10;
            this.Title = "Excel Settings";
            this.FileExtensions = "XLS,XLSX,XLSM,XLTX,XLTM,XLSB";
        }
    }
}
