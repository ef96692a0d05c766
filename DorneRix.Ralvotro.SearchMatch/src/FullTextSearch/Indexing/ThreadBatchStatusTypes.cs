namespace DorneRix.Ralvotro.SearchMatch.FullTextSearch.Indexing
{
    public enum ThreadBatchStatusTypes
    {
        //These are states the base builder can be in...
        Uninitialized = 0,
        EmptyReady = 1,
        Ready = 2,
        ReceivingBatches = 3,
        BusyProcessing = 4,
        /// <summary>
        /// Error is 5 here but 6 in IndexStatusTypes, so the two enums must never be cast into each
        /// other.
        /// </summary>
        Error = 5,
        // The names the engine uses: a batch that was processed (or never filled) is empty and
        // can be started again.
        NotInitialized = Uninitialized,
        BatchCompletedOrCanceled = EmptyReady,
        Complete = EmptyReady,
        None = EmptyReady
    }
}
