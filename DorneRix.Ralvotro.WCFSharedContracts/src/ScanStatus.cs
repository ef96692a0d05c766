// The state of the scan manager and of its scan task.
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace DorneRix.Ralvotro.WCFSharedContracts
{
    [DataContract(IsReference = true)]
    public class ScanStatus
    {
        [DataMember]
        public ScanStatusTypes StatusType { get; set; }
        [DataMember]
        public TaskStatus TaskStatus { get; set; }
    }
}
