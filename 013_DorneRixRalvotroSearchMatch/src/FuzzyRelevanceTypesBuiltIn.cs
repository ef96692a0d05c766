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
        Keywords = 3
    }
}
