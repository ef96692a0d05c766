/*
 * State of a query service, returned by IClientService.GetServiceStatus; Running and Ok are
 * aliases of Listening (0) and AvailableForQuery (1).
 */
using System.Runtime.Serialization;

namespace DorneRix.Ralvotro.WCFSharedContracts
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
        // Names the callers use for the same states
        [EnumMember]
        Running = Listening,
        [EnumMember]
        Ok = AvailableForQuery,
    }
}
