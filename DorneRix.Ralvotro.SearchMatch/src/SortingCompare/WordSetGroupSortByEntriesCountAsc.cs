/*
 * Orders word-set groups by how many entries their WordSet holds, smallest first; groups of equal
 * size compare as equal regardless of contents.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DorneRix.Ralvotro.SearchMatch.SortingCompare
{
    class WordSetGroupSortByEntriesCountAsc : IComparer<DocSearchWordSetGroup>
    {
        public int Compare(DocSearchWordSetGroup x, DocSearchWordSetGroup y)
        {
            if (x.WordSet.Count > y.WordSet.Count)
            {
                return 1;
            }
            if (x.WordSet.Count < y.WordSet.Count)
            {
                return -1;
            }
            return 0;
        }
    }
}
