using System.Runtime.Serialization;

namespace DorneRix.Akin.WCFSharedContracts
{
    [DataContract]
    public enum QueryServiceStatus
    {
        [EnumMember]
        Listening,
        [EnumMember]
        AvailableForQuery,
        [EnumMember]
        Busy,
        [EnumMember]
        Error,
    }
}
