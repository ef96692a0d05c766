/*
 * States of the scan process, sent over the contract. The first five names take 0 to 4, many
 * aliases reuse those values, and explicit values 5 to 9 add further states, so every name maps to
 * one of ten values. Idle and IDLE differ only in case and both give 0.
 */
using System.Runtime.Serialization;

namespace DorneRix.Ralvotro.WCFSharedContracts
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
        ReEstablishingCommunications,
        // Names the callers use for the same states (an idle scan, a running scan, running file processing, a scan starting)
        [EnumMember]
        None = NoProcessesRunning,
        [EnumMember]
        NoScans = NoProcessesRunning,
        [EnumMember]
        ScanStopped = NoProcessesRunning,
        [EnumMember]
        Stopped = NoProcessesRunning,
        [EnumMember]
        Idle = NoProcessesRunning,
        [EnumMember]
        IDLE = NoProcessesRunning,
        [EnumMember]
        READY = NoProcessesRunning,
        [EnumMember]
        Available = NoProcessesRunning,
        [EnumMember]
        NOT_SCANNED = NoProcessesRunning,
        /// <summary>
        /// This Running equals ScanJobRunning (1); QueryServiceStatus.Running is 0 in a different
        /// enum.
        /// </summary>
        [EnumMember]
        Running = ScanJobRunning,
        [EnumMember]
        Scanning = ScanJobRunning,
        [EnumMember]
        SCANNING = ScanJobRunning,
        [EnumMember]
        InProgress = ScanJobRunning,
        [EnumMember]
        ActiveInProcess = ScanJobRunning,
        [EnumMember]
        IncrementalActiveInProcess = ScanJobRunning,
        [EnumMember]
        Itemizing = ScanJobRunning,
        [EnumMember]
        Processing = FileProcessRunning,
        [EnumMember]
        ProcessingFiles = FileProcessRunning,
        [EnumMember]
        Importing = FileProcessRunning,
        [EnumMember]
        BUSY = FileProcessRunning,
        [EnumMember]
        ScanStarting = TryingToStartScan,
        /// <summary>
        /// Explicit numbering resumes right after ReEstablishingCommunications (4), which has no
        /// alias.
        /// </summary>
        [EnumMember]
        SEARCHWORKING_SCANIDLE = 5,
        [EnumMember]
        Paused = 6,
        [EnumMember]
        DownloadData = 7,
        [EnumMember]
        PendingScan = 8,
        [EnumMember]
        PreviewScan = 9
    }
}
