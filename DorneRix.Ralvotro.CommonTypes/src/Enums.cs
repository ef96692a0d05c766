/*
 * Shared enumerations for operation result kinds, comparison operators, pause and continue
 * control, cloud sync providers and locale filters; only ProcessSyncType is marked for
 * DataContract serialization.
 */
using System;
using System.Runtime.Serialization;

namespace DorneRix.Ralvotro.CommonTypes
{
    public enum OperationOutputTypes
    {
        NoneOrNull, Boolean, String, Integer, Float, Double, AttributeValue, AttributeValueCollection,
        StringCollection, BooleanCollection, IntegerCollection, FloatCollection, DoubleCollection, ObjectCollection
    }

    public enum Operators
    {
        EqualTo, NotEqualTo, LessThan, GreaterThan
    }

    /// <summary>
    /// Members carry EnumMember, so they serialize by name, and renaming one breaks exchange of
    /// existing values.
    /// </summary>
    [DataContract]
    public enum ProcessSyncType 
    {
        [EnumMember]
        ContinueProcessing,
        [EnumMember]
        PauseProcessing,
        // The state the full-text indexer waits in; nothing sets it, so a pause of the scan doesn't stop the indexer that the pausing code itself calls.
        [EnumMember]
        WaitSecondsAndThrowInterrupt,

        // The names callers use for the same two states: processing runs (or has just resumed) ...
        Idle = ContinueProcessing, Continue = ContinueProcessing, ProcessNormally = ContinueProcessing,
        Processing = ContinueProcessing, Process = ContinueProcessing, Receive = ContinueProcessing,
        PowerChanged = ContinueProcessing, Ready = ContinueProcessing, NoSync = ContinueProcessing,
        Explicit = ContinueProcessing,
        // ... or processing is paused.
        Paused = PauseProcessing, Pause = PauseProcessing, Pausing = PauseProcessing,
        PauseWriterProcess = PauseProcessing, PauseAndCancel = PauseProcessing, PauseResume = PauseProcessing,
        PauseOthers = PauseProcessing, Send = PauseProcessing, Normal = PauseProcessing,
        Fetch = PauseProcessing, Client = PauseProcessing
    }

    public enum SyncServiceProviderTypes { Dropbox, GoogleDrive, MSOneDrive, AmazonCloudDrive }

    public enum ThreeLetterISOCountryRegion { AnyAllGeneric, USA, usa = USA }

    public enum ThreeLetterISOLanguage { AnyAllGeneric, Eng, eng = Eng }

    public enum TwoLetterStateProvince { AnyAllGeneric, NotSet = AnyAllGeneric }
}
