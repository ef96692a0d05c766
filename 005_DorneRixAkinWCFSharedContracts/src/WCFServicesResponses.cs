using System.Runtime.Serialization;

namespace DorneRix.Akin.WCFSharedContracts
{
    [DataContract]
    public enum WCFServicesResponses
    {
        [EnumMember]
        Available,
        [EnumMember]
        ServerBusy,
        [EnumMember]
        ServerError
    }
}
