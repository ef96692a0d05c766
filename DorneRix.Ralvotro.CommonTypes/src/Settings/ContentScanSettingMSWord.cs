/*
 * Data-contract scan settings for Word files. The base is built for ScanItemTypes.FileMSWord, and
 * five flags choose whether subtitles, headings, highlighted, bold and italic text are indexed.
 */
using System.Runtime.Serialization;

namespace DorneRix.Ralvotro.CommonTypes.Settings
{
    [DataContract]
    public class ContentScanSettingMSWord : ContentScanSettingFile
    {
        #region Properties

        [DataMember]
        public bool IndexSubtitles { get; set; }

        [DataMember]
        public bool IndexHeadings { get; set; }

        [DataMember]
        public bool IndexHighlighted { get; set; }

        [DataMember]
        public bool IndexBold { get; set; }

        [DataMember]
        public bool IndexItalic { get; set; }

        #endregion Properties


        #region Constructor

        /// <summary>
        /// These defaults apply only to new instances; DataContractSerializer does not run
        /// constructors when it deserializes.
        /// </summary>
        public ContentScanSettingMSWord()
            :base(ScanItemTypes.FileMSWord)
        {
            this.FileExtensions = "DOC,DOT,DOCX,DOCM,DOTX,DOTM";
            this.Title = "Word Settings";
        }
        #endregion Constructor
    }
}
