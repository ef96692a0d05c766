// A contact with everything that belongs to it: the person or organization, its e-mail addresses,
// phone numbers, addresses and organization affiliations. Phone numbers and addresses are picked by
// their TypeWithinContextCode.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace DorneRix.Ralvotro.WCFSharedContracts
{
    [DataContract(IsReference = true)]
    public class ContactComplete
    {
        #region Public Properties
        [DataMember]
        public PersonItem Person { get; set; }
        [DataMember]
        public OrganizationItem Organization { get; set; }
        [DataMember]
        public ICollection<EmailAddressItem> EmailAddresses { get; set; }
        [DataMember]
        public ICollection<PhoneNumberItem> PhoneNumbers { get; set; }
        [DataMember]
        public ICollection<LocationItem> LocationAddresses { get; set; }
        [DataMember]
        public ICollection<OrganizationItem> OrgAffiliations { get; set; }
        #endregion

        #region Public Methods
        /// <summary>
        /// The home phone, or the first phone number when there is no home phone
        /// </summary>
        public PhoneNumberItem GetHomePhoneOrPrimary()
        {
            PhoneNumberItem phone = GetPhone(PhoneNumberTypes.PhoneHome, 0);
            if (phone == null && PhoneNumbers != null)
            {
                phone = PhoneNumbers.FirstOrDefault();
            }
            return phone;
        }

        public PhoneNumberItem GetPrimaryWorkPhone()
        {
            return GetPhone(PhoneNumberTypes.PhoneWork, 0);
        }

        public PhoneNumberItem GetSecondaryWorkPhone()
        {
            return GetPhone(PhoneNumberTypes.PhoneWork, 1);
        }

        public PhoneNumberItem GetPrimaryBusinessPhone()
        {
            return GetPhone(PhoneNumberTypes.PhoneBusiness, 0);
        }

        public PhoneNumberItem GetPrimaryMobilePhone()
        {
            return GetPhone(PhoneNumberTypes.PhoneMobile, 0);
        }

        public LocationItem GetHomeAddress()
        {
            return GetAddress(LocationTypes.Home);
        }

        public LocationItem GetPersonalMailingAddress()
        {
            return GetAddress(LocationTypes.Mailing);
        }

        public LocationItem GetBusinessAddress()
        {
            return GetAddress(LocationTypes.Business);
        }

        public LocationItem GetBusinessMailingAddress()
        {
            return GetAddress(LocationTypes.BusinessMailing);
        }

        public LocationItem GetWorkOfficeAddress()
        {
            return GetAddress(LocationTypes.Office);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// The phone number of the type at the position among numbers of that type, or null
        /// </summary>
        private PhoneNumberItem GetPhone(PhoneNumberTypes phoneType, int position)
        {
            if (PhoneNumbers == null)
            {
                return null;
            }
            return PhoneNumbers.Where(p => p != null && p.TypeWithinContextCode == (int)phoneType).Skip(position).FirstOrDefault();
        }

        private LocationItem GetAddress(LocationTypes locationType)
        {
            if (LocationAddresses == null)
            {
                return null;
            }
            return LocationAddresses.FirstOrDefault(l => l != null && l.TypeWithinContextCode == (int)locationType);
        }
        #endregion
    }
}
