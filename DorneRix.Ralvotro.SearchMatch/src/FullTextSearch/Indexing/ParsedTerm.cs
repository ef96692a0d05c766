/*
 * Declares an empty internal class with no fields or methods.
 */
using DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Ralvotro.SearchMatch.FullTextSearch.Indexing
{
    internal class ParsedTerm
    {

    }
}
