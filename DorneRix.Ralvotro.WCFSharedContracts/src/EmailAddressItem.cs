// An e-mail address and its local and domain parts.
using System.Runtime.Serialization;

namespace DorneRix.Ralvotro.WCFSharedContracts
{
    [DataContract(IsReference = true)]
    public class EmailAddressItem : Item
    {
        #region Constructors
        /// <summary>
        /// Passes empty description and keywords to the fuller constructor, so both constructors
        /// set EmailAddress the same way.
        /// </summary>
        public EmailAddressItem(uint setInfoObjectId, string setName)
            : this(setInfoObjectId, setName, string.Empty, string.Empty)
        {
        }

        public EmailAddressItem(uint setInfoObjectId, string setName
                              , string setDescription, string setKeyWords)
            : base(setInfoObjectId, setName, setDescription, setKeyWords, InfoObjectTypes.EmailAddress)
        {
            // The name given to the base also becomes the address; nothing in this class splits
            // it, so LocalPart and DomainPart stay empty until they are set.
            EmailAddress = setName;
        }
        #endregion

        #region Public Properties
        [DataMember]
        public long EmailAddressId { get; set; }
        [DataMember]
        public string EmailAddress { get; set; } = string.Empty;
        [DataMember]
        public string LocalPart { get; set; } = string.Empty;
        [DataMember]
        public string DomainPart { get; set; } = string.Empty;
        #endregion
    }
}
