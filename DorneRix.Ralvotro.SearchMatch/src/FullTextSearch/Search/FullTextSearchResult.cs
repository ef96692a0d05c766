/*
 * Declares an internal class whose only member is an empty parameterless constructor, so it holds
 * no fields and performs no work.
 */
using DorneRix.Ralvotro.SearchMatch.FullTextSearch.ClusterGeneration;
using DorneRix.Ralvotro.SearchMatch.FullTextSearch.Indexing;
using DorneRix.Transformers;
using DorneRix.Ralvotro.SearchMatch.FullTextSearch.SortingAndCompare;
using DorneRix.Ralvotro.CommonTypes;
using System.Security.Cryptography;

namespace DorneRix.Ralvotro.SearchMatch.FullTextSearch.Search
{
    internal class FullTextSearchResult
    {
        public FullTextSearchResult()
        {

        }
    }
}
