using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Runtime.Serialization;

namespace DorneRix.Ralvotro.CommonTypes.ScanSettings
{
    /// <summary>
    /// Word scan options layered on the file options, identified as ScanItemTypes.FileMSWord; only
    /// the five members below are added on top of what the base class restores.
    /// </summary>
    [DataContract]
    public class ContentScanSettingMSWord : ContentScanSettingFile
    {
        #region Properties

        #region Subtitles
        /// <summary>
        /// Index the text of each paragraph that has the "Subtitle" style applied.
        /// </summary>
        [DataMember]
        public bool IndexSubtitles { get; set; }
        #endregion


        #region Headings
        /// <summary>
        /// Index the text of each header found. This includes paragraphs with "Heading 1",
        /// "Heading 2", etc. styles applied (as well as localized variants like "Titre 1" etc.).
        /// </summary>
        [DataMember]
        public bool IndexHeadings { get; set; }
        #endregion


        #region Highlighted
        /// <summary>
        /// Index any text with a run that has a highlight applied. This includes text with any highlight including yellow, green and red.
        /// </summary>
        [DataMember]
        public bool IndexHighlighted { get; set; }
        #endregion


        #region Bold
        /// <summary>
        /// Index any text with a run that has a bold setting applied. This includes text with bold-face settings specifically applied ('ctrl-b' or similar button in UI).
        /// </summary>
        [DataMember]
        public bool IndexBold { get; set; }
        #endregion


        #region Italic
        /// <summary>
        /// Index any text with a run that has a italic setting applied. This includes text with italic-face settings specifically applied ('ctrl-i' or similar button in UI).
        /// </summary>
        [DataMember]
        public bool IndexItalic { get; set; }
        #endregion

        #endregion


        #region Private members
        private int thisRALVOTROVersion = 1;
        /// <summary>
        /// Must equal the number of cases handled in TrySetPropertyValueByName; adding a setting
        /// without raising this makes every full restore fail the count check.
        /// </summary>
        private int derivedClassPropertyCount = 5;
        #endregion


        #region Constructor
        public ContentScanSettingMSWord()
            : base(ScanItemTypes.FileMSWord)
        {
            this.SettingsRALVOTROVersion = 1;
            // Adds to the base count rather than replacing it, so a full restore must supply the
            // base settings plus these five.
            this.ExpectedPropertyCount += derivedClassPropertyCount;
            this.FileExtensions = "DOC,DOT,DOCX,DOCM,DOTX,DOTM";
            this.Title = "Word Settings";
        }
        #endregion


        #region Methods

        /// <summary>
        /// Applies every pair in order and stops at the first one rejected, returning that result;
        /// settings already applied stay set. Duplicate names count twice, so a repeated name can
        /// stand in for a missing one.
        /// </summary>
        public override SerializationResult TrySetPropertyValuesByNameFromList(ICollection<KeyValuePair<string, string>> propList)
        {
            SerializationResult result = new SerializationResult();
            int propertySetSuccessCount = 0;
            foreach (KeyValuePair<string, string> nameValuePair in propList)
            {
                var propSetResult = TrySetPropertyValueByName(nameValuePair.Key, nameValuePair.Value);
                if (propSetResult.Succeeded)
                {
                    propertySetSuccessCount++;
                }
                else
                {
                    return propSetResult;
                }
            }
            // An empty list gives a count of zero and fails here. With the version left unchanged,
            // the caller can still see which version was read.
            if (propertySetSuccessCount != this.ExpectedPropertyCount)
            {
                result.Succeeded = false;
                result.Exception = new Exception("The number of properties deserialized from settings file version:" + SettingsRALVOTROVersion +
                    " for " + this.GetType().Name + " is " + propertySetSuccessCount + " and " +
                    this.ExpectedPropertyCount + " were expected. The current version is version:" + this.thisRALVOTROVersion + ".");
                return result;
            }
            // The version is upgraded only after every pair was set and the count matched.
            if (SettingsRALVOTROVersion != thisRALVOTROVersion)
            {
                SettingsRALVOTROVersion = thisRALVOTROVersion;
            }
            result.Succeeded = true;
            return result;
        }

        /// <summary>
        /// Names not listed here go to the base class, so these five are matched before any base
        /// setting. Convert.ToBoolean throws on text other than "True" or "False" (case ignored,
        /// surrounding spaces allowed) and returns false on null.
        /// </summary>
        public override SerializationResult TrySetPropertyValueByName(string propName, string value, XmlReader reader = null)
        {
            SerializationResult result = new SerializationResult();
            switch (propName)
            {
                case "IndexSubtitles":
                    IndexSubtitles = Convert.ToBoolean(value);
                    result.Succeeded = true;
                    break;

                case "IndexHeadings":
                    IndexHeadings = Convert.ToBoolean(value);
                    result.Succeeded = true;
                    break;

                case "IndexHighlighted":
                    IndexHighlighted = Convert.ToBoolean(value);
                    result.Succeeded = true;
                    break;

                case "IndexBold":
                    IndexBold = Convert.ToBoolean(value);
                    result.Succeeded = true;
                    break;

                case "IndexItalic":
                    IndexItalic = Convert.ToBoolean(value);
                    result.Succeeded = true;
                    break;
            }
            // A default result counts as not succeeded, so an unmatched name reaches the base.
            if (!result.Succeeded)
            {
                result = base.TrySetPropertyValueByName(propName, value, reader);
            }
            return result;
        }
        #endregion

    }
}
