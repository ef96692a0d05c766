using System.Runtime.Serialization;

namespace DorneRix.Akin.WCFSharedContracts
{
    [DataContract]
    public enum WCFServiceJobs
    {
        [EnumMember]
        NoJob,
        [EnumMember]
        BuildingFile,
        [EnumMember]
        ScanJob
    }
}
