namespace DorneRix.Ralvotro.WCFSharedContracts
{
    public enum BuiltInTopics
    {
        /// <summary>
        /// Built-in Topic to hold website pages
        /// </summary>
        Websites,
        /// <summary>
        /// Built-in Topic to hold Evernote objects
        /// </summary>
        Evernote,
    }
}
