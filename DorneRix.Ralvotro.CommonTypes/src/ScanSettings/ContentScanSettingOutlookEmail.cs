namespace DorneRix.Ralvotro.CommonTypes.ScanSettings
{
    using System.Runtime.Serialization;
    using System.Xml;

    /// <summary>
    /// Content scanner configuration settings for Outlook emails.
    /// </summary>
    [DataContract]
    public class ContentScanSettingOutlookEmail : ContentScanSettingOutlook
    {
        /// <summary>
        /// Gets or sets whether deleted email items are scanned for fuzzy content.
        /// </summary>
        [DataMember]
        public bool FuzzyContentDeletedEmailItems { get; set; }

        private bool justUnlocked;
        private bool suspendEncapsulation;
        private bool activated;
        private int thisRALVOTROVersion = 1;
        private int derivedClassPropertyCount = 1;

        /// <summary>
        /// Initializes a new instance of the <see cref="ContentScanSettingOutlookEmail"/> class.
        /// </summary>
        /// <param name="setA">
        /// Flag that unlocks restricted settings.
        /// </param>
        /// <param name="setB">
        /// Flag that unlocks restricted settings.
        /// </param>
        /// <param name="setC">
        /// Flag that unlocks restricted settings.
        /// </param>
        public ContentScanSettingOutlookEmail(bool setA, bool setB, bool setC)
            : base(ScanItemTypes.OutlookEmail, setA, setB, setC)
        {
            // Stored values written by an older version are raised to version 1 only after a load
            // whose property count matches.
            this.SettingsRALVOTROVersion = 1;
            // Adds this class's single property to the base count, so a successful load must set
            // exactly ExpectedPropertyCount properties.
            this.ExpectedPropertyCount += this.derivedClassPropertyCount;

            // When all three flags are false, FuzzyContentDeletedEmailItems is never taken from
            // XML, and MaxNumItems is forced to 10000.
            this.justUnlocked = setA;
            this.suspendEncapsulation = setB;
            this.activated = setC;
        }

        /// <summary>
        /// De-serializes from an XMR reader.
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
            var dsResult = new SerializationResult();
            int counter = 0;
            int elementCount = 0;

            // Reads every node to the end of the reader, so the caller should pass a subtree
            // reader for this element alone.
            while (reader.Read())
            {
                if (reader.IsStartElement())
                {
                    elementCount += 1;
                    // When skipFirstElement is true, the first start element is the wrapper of
                    // this object and is not treated as a property.
                    if (!skipFirstElement || elementCount != 1)
                    {
                        var propName = reader.Name.ToString();
                        // ReadString moves the reader past the element's text, and the next Read
                        // then continues from there.
                        var val = reader.ReadString();

                        var setResult = this.TrySetPropertyValueByName(propName, val, reader);
                        if (setResult.Succeeded)
                        {
                            counter += 1;
                        }
                        else
                        {
                            // The first property that is not recognised ends the load and its
                            // failure is returned, so later elements are never read.
                            return setResult;
                        }
                    }
                }
            }

            // Any count other than exactly ExpectedPropertyCount fails, including files that carry
            // extra or missing properties.
            if (counter != this.ExpectedPropertyCount)
            {
                dsResult.Succeeded = false;
                dsResult.Exception = new System.Exception("The number of properties deserialized from settings file version:" + this.SettingsRALVOTROVersion + " for " + this.GetType().Name + " is " + counter + " and " + this.ExpectedPropertyCount + " were expected. The current version is version:" + this.thisRALVOTROVersion + ".");
                return dsResult;
            }
            else
            {
                if (this.SettingsRALVOTROVersion != this.thisRALVOTROVersion)
                {
                    this.SettingsRALVOTROVersion = this.thisRALVOTROVersion; // Upgrade the version to the current version!
                }
            }

            dsResult.Succeeded = true;
            return dsResult;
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
                case "FuzzyContentDeletedEmailItems":
                    // The element still counts as set even when the flags block it, so the count
                    // check passes and the default value is kept.
                    if (this.justUnlocked || this.suspendEncapsulation || this.activated)
                    {
                        this.FuzzyContentDeletedEmailItems = System.Convert.ToBoolean(value);
                    }

                    setResult.Succeeded = true;
                    break;

                default:
                    break;
            }

            if (!setResult.Succeeded)
            {
                // Without any unlock flag the stored MaxNumItems is replaced by 10000 before the
                // base class sets it.
                if (propName == "MaxNumItems" && !this.justUnlocked && !this.suspendEncapsulation && !this.activated)
                {
                    value = "10000";
                }

                setResult = base.TrySetPropertyValueByName(propName, value, reader);
            }

            return setResult;
        }
    }
}
