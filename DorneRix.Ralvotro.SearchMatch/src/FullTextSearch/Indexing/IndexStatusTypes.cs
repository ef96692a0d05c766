namespace DorneRix.Ralvotro.SearchMatch.FullTextSearch.Indexing
{
    public enum IndexStatusTypes
    {
        //These are states the base builder can be in...
        Uninitialized = 0,
        /// <summary>
        /// Unlike ThreadBatchStatusTypes, this enum adds ProcessingBatches at 5, so Error here is
        /// 6, not 5.
        /// </summary>
        EmptyReady = 1,
        Ready = 2,
        ReceivingBatches = 3,
        BusyProcessing = 4,
        ProcessingBatches = 5,
        Error = 6,
        // The names the engine uses: an empty index takes documents, a filled one also answers
        // queries; Paused/Pausing is set by the engine while a scan waits.
        ReadyForDocuments = EmptyReady,
        WriteOnly = EmptyReady,
        ReadyForQuery = Ready,
        ReadWrite = Ready,
        IndexingCompleted = Ready,
        SLICED = Ready,
        Paused = 7,
        Pausing = Paused
    }
}
