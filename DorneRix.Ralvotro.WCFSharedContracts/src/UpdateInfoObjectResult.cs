/*
 * Success flag and message for an info object update; if they are never set, they are false and
 * null.
 */
using System.Runtime.Serialization;

namespace DorneRix.Ralvotro.WCFSharedContracts
{
    [DataContract(IsReference=true)]
    public class UpdateInfoObjectResult
    {
        [DataMember]
        public bool Success { get; set; }
        [DataMember]
        public string Message { get; set; }
    }
}
