/*
 * Pairs a custom XML tag name with the document aspect type it maps to.
 */
using DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Ralvotro.SearchMatch.FullTextSearch.Indexing
{
    internal class CustomXMLTagMap
    {
        internal string CustomXMLTag { get; set; }
        internal DocumentAspectTypes DocAspectType { get; set; }
    }
}
