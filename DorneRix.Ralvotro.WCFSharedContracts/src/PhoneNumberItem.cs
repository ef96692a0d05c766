// A phone number and its parts; its kind and status are kept in the item's context codes.
using System.Runtime.Serialization;

namespace DorneRix.Ralvotro.WCFSharedContracts
{
    [DataContract(IsReference = true)]
    public class PhoneNumberItem : Item
    {
        /// <summary>
        /// Status of the number within its context (StatusWithinContextCode); numbers as StatusOfRecord
        /// </summary>
        public enum PhoneNumberStatus
        {
            Current = (int)StatusOfRecord.Current,
            Old = (int)StatusOfRecord.Previous
        }

        /// <summary>
        /// Kind of the number within its context (TypeWithinContextCode); numbers as PhoneNumberType
        /// </summary>
        public enum PhoneNumberTypes
        {
            Home = (int)PhoneNumberType.HomePhone,
            Business = (int)PhoneNumberType.BusinessPhone,
            Work = (int)PhoneNumberType.WorkPhone,
            Mobile = (int)PhoneNumberType.MobilePhone,
            HomeFax = (int)PhoneNumberType.HomeFax,
            BusinessFax = (int)PhoneNumberType.BusinessFax,
            CarPhone = (int)PhoneNumberType.CarPhone,
            Pager = (int)PhoneNumberType.Pager
        }

        #region Constructors
        public PhoneNumberItem(uint setInfoObjectId, string setName)
            : this(setInfoObjectId, setName, string.Empty, string.Empty)
        {
        }

        public PhoneNumberItem(uint setInfoObjectId, string setName
                             , string setDescription, string setKeyWords)
            : base(setInfoObjectId, setName, setDescription, setKeyWords, InfoObjectTypes.PhoneNumber)
        {
            PhoneNumber = setName;
        }
        #endregion

        #region Public Properties
        [DataMember]
        public long PhoneNumberId { get; set; }
        [DataMember]
        public string PhoneNumber { get; set; } = string.Empty;
        [DataMember]
        public string CountryCode { get; set; } = string.Empty;
        [DataMember]
        public string AreaCode { get; set; } = string.Empty;
        [DataMember]
        public string LocalNumber { get; set; } = string.Empty;
        [DataMember]
        public string Extension { get; set; } = string.Empty;
        [DataMember]
        public string Notes { get; set; } = string.Empty;
        #endregion
    }
}
