namespace DorneRix.Ralvotro.CommonTypes.ScanSettings
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System;
    using System.Xml;

    /// <summary>
    /// Content scanner configuration settings for MS Excel files.
    /// </summary>
    [DataContract]
    public class ContentScanSettingMSExcel : ContentScanSettingFile
    {
        /// <summary>
        /// Sets the top N rows of each worksheet to index.
        /// </summary>
        [DataMember]
        public int IndexTopNRows { get; set; }

        private int thisRALVOTROVersion = 1;
        private int derivedClassPropertyCount = 1;

        /// <summary>
        /// Initializes a new instance of the <see cref="ContentScanSettingMSExcel"/> class.
        /// </summary>
        public ContentScanSettingMSExcel() : base(ScanItemTypes.FileMSExcel)
        {
            this.SettingsRALVOTROVersion = 1;
            // Adds one for IndexTopNRows to the base count, which the count check at the end of
            // the list load uses.
            this.ExpectedPropertyCount += this.derivedClassPropertyCount;

            // Default of 10 rows applies until a stored value replaces it.
            this.IndexTopNRows = 10;
            this.Title = "Excel Settings";
            this.FileExtensions = "XLS,XLSX,XLSM,XLTX,XLTM,XLSB";
        }

        /// <summary>
        /// Load property values into this instance from a dictionary of string names, and string values.
        /// </summary>
        /// <param name="propList">
        /// The prop list.
        /// </param>
        /// <returns>
        /// The <see cref="SerializationResult"/>.
        /// </returns>
        public override SerializationResult TrySetPropertyValuesByNameFromList(ICollection<KeyValuePair<string, string>> propList)
        {
            SerializationResult results = new SerializationResult();
            int count = 0;
            // Stops at the first key that no class in the chain recognises and returns that
            // failure.
            foreach (var item in propList)
            {
                // A null reader is passed because values come from the list and not from XML.
                var result = this.TrySetPropertyValueByName(item.Key, item.Value, null);
                if (result.Succeeded)
                {
                    count += 1;
                }
                else
                {
                    return result;
                }
            }

            // The list must hold exactly ExpectedPropertyCount recognised entries, so a missing
            // key fails just like an extra one.
            if (count != this.ExpectedPropertyCount)
            {
                results.Succeeded = false;
                results.Exception = new System.Exception("The number of properties deserialized from settings file version:" + this.SettingsRALVOTROVersion + " for " + this.GetType().Name + " is " + count + " and " + this.ExpectedPropertyCount + " were expected. The current version is version:" + this.thisRALVOTROVersion + ".");
                return results;
            }
            else
            {
                if (this.SettingsRALVOTROVersion != this.thisRALVOTROVersion)
                {
                    this.SettingsRALVOTROVersion = this.thisRALVOTROVersion; // Upgrade the version to the current version!
                }
            }

            results.Succeeded = true;
            return results;
        }

        /// <summary>
        /// Loads a model into this instance that is loaded from an XML document.
        /// </summary>
        /// <param name="propName">
        /// The name if the property.
        /// </param>
        /// <param name="value">
        /// The value as a string.
        /// </param>
        /// <param name="reader">
        /// The XML Serializer.
        /// </param>
        /// <returns>
        /// The <see cref="SerializationResult"/>.
        /// </returns>
        public override SerializationResult TrySetPropertyValueByName(string propName, string value, XmlReader reader)
        {
            var setResult = new SerializationResult();
            switch (propName)
            {
                case "IndexTopNRows":
                    // Convert.ToInt32 throws on text that is not a number and returns 0 for null,
                    // so a bad value is not reported through the result.
                    this.IndexTopNRows = System.Convert.ToInt32(value);
                    setResult.Succeeded = true;
                    break;

                default:
                    break;
            }

            if (!setResult.Succeeded)
            {
                setResult = base.TrySetPropertyValueByName(propName, value, reader);
            }

            return setResult;
        }
    }
}
