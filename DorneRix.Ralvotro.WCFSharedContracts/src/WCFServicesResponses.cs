/*
 * Service availability: Available (0), ServerBusy (1) or ServerError (2); ServiceBusy and
 * OperationFailed are aliases of the last two.
 */
using System.Runtime.Serialization;

namespace DorneRix.Ralvotro.WCFSharedContracts
{
    [DataContract]
    public enum WCFServicesResponses
    {
        [EnumMember]
        Available,
        [EnumMember]
        ServerBusy,
        [EnumMember]
        ServerError,
        // Names the callers use for the same responses
        [EnumMember]
        ServiceBusy = ServerBusy,
        [EnumMember]
        OperationFailed = ServerError
    }
}
