namespace DorneRix.Ralvotro.SearchMatch
{
    public enum FuzzySearchType
    {
        /// <summary>
        /// This includes both exact and non-exact matches; the other two members each select one
        /// side.
        /// </summary>
        GetAllMatches = 0,
        GetExactMatchOnly = 1,
        GetNonExactMatchOnly = 2,
        // The names the indexes and the engine use for the same three modes.
        DefaultMode = GetAllMatches,
        Basic = GetAllMatches,
        ExactSubMatch = GetExactMatchOnly,
        FuzzyContainsOnly = GetNonExactMatchOnly
    }
}
