/*
 * Holds one stored setting as four strings plus two flags, with no logic beyond storing and
 * returning what is assigned. The parameterless constructor leaves every string empty, because the
 * backing fields start as string.Empty, and both flags false. The six-argument constructor copies
 * each argument through the property setters. No property validates, trims or rejects null, so any
 * value, null included, can be assigned at any time after construction.
 */
namespace DorneRix.Ralvotro.Engine.Data
{
    public class DatabaseSetting
    {
        /// <summary>
        /// Creates a new DatabaseSetting.
        /// </summary>
        public DatabaseSetting()
        {

        }


        /// <summary>
        /// Creates a new DatabaseSetting.
        /// </summary>
        public DatabaseSetting(string setKey, string setSecondaryKey, string setValue, string setValueAlias, bool setIsActive, bool setIsPrimary)
        {
            // Assigning through the setters rather than the fields means a null argument replaces
            // the empty default with null, so callers cannot rely on these strings being non-null.
            Key = setKey;
            SecondaryKey = setSecondaryKey;
            Value = setValue;
            ValueAlias = setValueAlias;
            IsActive = setIsActive;
            IsPrimary = setIsPrimary;
        }


        /// <summary>
        /// The primary key of this setting.
        /// </summary>
        public string Key
        {
            // Until Key is set, this returns an empty string rather than null, because the field
            // is initialised to string.Empty.
            get { return key; }
            set { key = value; }
        }


        /// <summary>
        /// The secondary key of this setting.
        /// </summary>
        public string SecondaryKey
        {
            get { return secondaryKey; }
            set { secondaryKey = value; }
        }


        /// <summary>
        /// The value of this setting.
        /// </summary>
        public string Value
        {
            // The backing field has the same name as the setter's implicit parameter, so the
            // getter reads the field while the setter needs this.value to tell the two apart;
            // dropping this would assign the parameter to itself.
            get { return value; }
            set { this.value = value; }
        }




        /// <summary>
        /// A display name of the value.
        /// </summary>
        public string ValueAlias
        {
            get { return valueAlias; }
            set { valueAlias = value; }
        }


        /// <summary>
        /// Gets or sets whether this is active.
        /// </summary>
        public bool IsActive { get; set; }


        /// <summary>
        /// Gets or sets whether this is the primary key in a list of setting options.
        /// </summary>
        public bool IsPrimary { get; set; }


        /// <summary>
        /// The key of this setting.
        /// </summary>
        private string key = string.Empty;


        /// <summary>
        /// The secondary key of this setting.
        /// </summary>
        private string secondaryKey = string.Empty;


        /// <summary>
        /// Holds the value of this setting.
        /// </summary>
        private string value = string.Empty;


        /// <summary>
        /// Holds a display name of the value of this setting.
        /// </summary>
        private string valueAlias = string.Empty;
    }
}
