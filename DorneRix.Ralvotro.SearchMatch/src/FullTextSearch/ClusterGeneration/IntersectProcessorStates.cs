namespace DorneRix.Ralvotro.SearchMatch.FullTextSearch.ClusterGeneration
{
    /// <summary>
    /// These are the states that an intersect processor can be in...
    /// </summary>
    internal enum IntersectProcessorStates
    {
        /// <summary>
        /// Zero means uninitialized, so a default value never reads as Available.
        /// </summary>
        Uninitialized = 0,
        Available = 1,
        Busy = 2,
        Error = 3
    }
}
