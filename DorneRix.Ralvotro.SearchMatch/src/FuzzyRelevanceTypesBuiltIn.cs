namespace DorneRix.Ralvotro.SearchMatch
{
    /// <summary>
    /// The explicit numeric values may be stored or compared, so renumbering members could change
    /// meaning.
    /// </summary>
    public enum FuzzyRelevanceTypesBuiltIn
    {
        Generic = 0,
        Email = 1,
        EmailToFrom = 2,
        Keywords = 3,
        // The names the engine and program use: plain textual relevance is the generic one; a
        // date search keeps only exact dates (its name is compared, so it has its own value).
        BasicTextual = Generic,
        DefaultLike = Generic,
        DateExactOrNothing = 4
    }
}
