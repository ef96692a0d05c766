// A postal address or place; its parts are kept as the data layer stores them.
using System.Runtime.Serialization;

namespace DorneRix.Ralvotro.WCFSharedContracts
{
    /// <summary>
    /// IsReference makes the serializer write a shared instance once and restore it as one object,
    /// so a location reached from several items stays a single instance.
    /// </summary>
    [DataContract(IsReference = true)]
    public class LocationItem : Item
    {
        #region Constructors
        /// <summary>
        /// Passes empty description and keywords on, so both constructors end in the same base call
        /// and set IsLocation.
        /// </summary>
        public LocationItem(uint setInfoObjectId, string setName)
            : this(setInfoObjectId, setName, string.Empty, string.Empty)
        {
        }

        /// <summary>
        /// Tags the base item as InfoObjectTypes.Location. The address parts are not taken here and
        /// stay at their defaults until the caller sets them.
        /// </summary>
        public LocationItem(uint setInfoObjectId, string setName
                          , string setDescription, string setKeyWords)
            : base(setInfoObjectId, setName, setDescription, setKeyWords, InfoObjectTypes.Location)
        {
            IsLocation = true;
        }
        #endregion

        #region Public Properties
        [DataMember]
        public long LocationId { get; set; }
        /// <summary>
        /// The string parts start empty only for objects built in code. A deserialized instance
        /// skips these initializers, so a part missing from the message arrives as null.
        /// </summary>
        [DataMember]
        public string CountryCode { get; set; } = string.Empty;
        [DataMember]
        public string AddressLine1 { get; set; } = string.Empty;
        [DataMember]
        public string AddressLine2 { get; set; } = string.Empty;
        [DataMember]
        public string AddressLine3 { get; set; } = string.Empty;
        [DataMember]
        public string AptSuite { get; set; } = string.Empty;
        [DataMember]
        public string POBox { get; set; } = string.Empty;
        [DataMember]
        public string City { get; set; } = string.Empty;
        [DataMember]
        public string StateAbbrev { get; set; } = string.Empty;
        [DataMember]
        public string StateProvFullName { get; set; } = string.Empty;
        [DataMember]
        public string PostalCode { get; set; } = string.Empty;
        [DataMember]
        public string CountryName { get; set; } = string.Empty;
        [DataMember]
        public string GPSCoordinates { get; set; } = string.Empty;
        [DataMember]
        public string HouseNum { get; set; } = string.Empty;
        [DataMember]
        public string StreetName { get; set; } = string.Empty;
        [DataMember]
        public bool StreetNameIsNumeric { get; set; }
        [DataMember]
        public bool StreetNameIsNumericString { get; set; }
        [DataMember]
        public string StreetType { get; set; } = string.Empty;
        [DataMember]
        public string StreetDirection { get; set; } = string.Empty;
        [DataMember]
        public bool DirectionBeforeAfterStreet { get; set; }
        [DataMember]
        public string Building { get; set; } = string.Empty;
        [DataMember]
        public string Floor { get; set; } = string.Empty;
        /// <summary>
        /// Defaults to 0, as LocationId does, until a caller assigns it.
        /// </summary>
        [DataMember]
        public long ParentLocationId { get; set; }
        [DataMember]
        public string AltLocationName { get; set; } = string.Empty;
        #endregion
    }
}
