/*
 * Outcome of a service operation: a success flag, three message texts, the service's availability
 * and the job it is busy with.
 */
using System.Runtime.Serialization;

namespace DorneRix.Ralvotro.WCFSharedContracts
{
    [DataContract(IsReference=true)]
    public class WCFOpResponse
    {
        [DataMember]
        public bool Successful { get; set; }
        [DataMember]
        public string Message { get; set; }
        [DataMember]
        public string ErrorMessage { get; set; }
        [DataMember]
        public string WarningMessage { get; set; }
        [DataMember]
        public WCFServicesResponses ServiceResponse { get; set; }
        [DataMember]
        public WCFServiceJobs ServiceBusyJob { get; set; }
        /// <summary>
        /// Available and NoJob are the 0 values of their enums, so these assignments match the
        /// defaults; Successful still starts false.
        /// </summary>
        public WCFOpResponse()
        {
            this.ServiceResponse = WCFServicesResponses.Available;
            this.ServiceBusyJob = WCFServiceJobs.NoJob;
        }
    }
}
