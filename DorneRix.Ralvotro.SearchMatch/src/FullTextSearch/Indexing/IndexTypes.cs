/*
 * Enumerates index layouts by whether they cover one or several sources and document types.
 */
namespace DorneRix.Ralvotro.SearchMatch.FullTextSearch.Indexing
{
    public enum IndexTypes
    {
        SingleSourceSingleDocType = 0,
        SingleSourceMultiDocType = 1,
        MultiSourceSingleDocType = 2,
        MultiSourceMultiDocType = 3
    }
}
