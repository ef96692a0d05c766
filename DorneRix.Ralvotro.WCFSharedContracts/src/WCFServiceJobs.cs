/*
 * Job a service is busy with: NoJob (0), BuildingFile (1) or ScanJob (2). The aliases reuse these
 * values, so only three jobs can be told apart.
 */
using System.Runtime.Serialization;

namespace DorneRix.Ralvotro.WCFSharedContracts
{
    [DataContract]
    public enum WCFServiceJobs
    {
        [EnumMember]
        NoJob,
        [EnumMember]
        BuildingFile,
        [EnumMember]
        ScanJob,
        // Names the callers use for the same jobs
        [EnumMember]
        Contents = BuildingFile,
        [EnumMember]
        IndexSingleOutlookFolder = BuildingFile,
        [EnumMember]
        Indexing = ScanJob,
        [EnumMember]
        IndexOutlookEmail = ScanJob
    }
}
