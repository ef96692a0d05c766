/*
 * Orders index items by DocID, highest first, so DocIDs 3, 9, 5 sort as 9, 5, 3; other fields are
 * ignored.
 */
using System.Collections.Generic;
using DorneRix.Ralvotro.SearchMatch.FullTextSearch.Indexing;

namespace DorneRix.Ralvotro.SearchMatch.FullTextSearch.SortingAndCompare
{
    internal class IndexItemComparerDesc : IComparer<IndexItem>
    {
        public int Compare(IndexItem x, IndexItem y)
        {
            if (x.DocID < y.DocID)
            {
                return 1;
            }
            else if (x.DocID > y.DocID)
            {
                return -1;
            }

            return 0;
        }
    }
}
