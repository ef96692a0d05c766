using System.Runtime.Serialization;

namespace DorneRix.Akin.WCFSharedContracts
{
    [DataContract]
    public enum ScanStatusTypes
    {
        [EnumMember]
        NoProcessesRunning,
        [EnumMember]
        ScanJobRunning,
        [EnumMember]
        FileProcessRunning,
        [EnumMember]
        TryingToStartScan,
        [EnumMember]
        ReEstablishingCommunications
    }
}
