// The outcome of an Outlook sub scan, as the add-in reports it.
using System.Runtime.Serialization;

namespace DorneRix.Ralvotro.WCFSharedContracts
{
    [DataContract(IsReference = true)]
    public class OutlookIndexingResult
    {
        [DataMember]
        public bool CompletedFully { get; set; }
        [DataMember]
        public string FriendlyMessage { get; set; }
    }
}
