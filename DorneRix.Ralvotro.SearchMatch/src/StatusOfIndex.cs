namespace DorneRix.Ralvotro.SearchMatch
{
    /// <summary>
    /// This is the status of an index used to support full-text-search. It can be used by
    /// both aggregated indexes, like the one managed by the GenericRepositoryManager, and
    /// container-specific indexes like the one managed by a WordDocumentIndex.
    /// </summary>
    public enum StatusOfIndex
    {
        /// <summary>
        /// The ordering runs from not initialized, through empty and building, to ready. Error is
        /// kept last.
        /// </summary>
        NonInitialized = 0,
        Empty = 1,
        Building = 2,
        Ready = 3,
        Error = 4,
        // The name the engine uses for a built index that answers searches.
        IndexingCompleted = Ready,
    }
}
