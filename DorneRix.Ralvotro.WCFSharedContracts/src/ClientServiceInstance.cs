// A client program (such as the Outlook add-in) registered with the query service, under the address
// its own service is reached at.
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DorneRix.Ralvotro.WCFSharedContracts
{
    [DataContract(IsReference = true)]
    public class ClientServiceInstance
    {
        public ClientServiceInstance(ClientServiceType setClientServiceType, string setAddress, ICollection<string> setClientItems)
        {
            ClientServiceType = setClientServiceType;
            Address = setAddress;
            ClientItems = setClientItems;
        }

        [DataMember]
        public ClientServiceType ClientServiceType { get; set; }
        [DataMember]
        public string Address { get; set; }
        [DataMember]
        public ICollection<string> ClientItems { get; set; }
    }
}
