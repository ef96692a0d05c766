/*
 * Holds a source id and a type id as small numeric values, with no behaviour.
 */
using DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Ralvotro.SearchMatch.FullTextSearch.Indexing
{
    internal class DocSourceType
    {
        internal ushort DocSourceId { get; set; }
        internal byte DocTypeId { get; set; }
    }
}
