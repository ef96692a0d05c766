/*
 * Compares occurrence profiles by DocId only, ascending. BinarySearch in the intersect processor
 * relies on this, so a match means any profile for the same document, whatever its type or flags.
 */
using System.Collections.Generic;
using DorneRix.Ralvotro.SearchMatch.FullTextSearch.Indexing;

namespace DorneRix.Ralvotro.SearchMatch.FullTextSearch.SortingAndCompare
{
    internal class OccurrenceProfileAbstractComparerAsc : IComparer<OccurrenceProfileAbstract>
    {
        public int Compare(OccurrenceProfileAbstract x, OccurrenceProfileAbstract y)
        {
            if (x.DocId > y.DocId)
            {
                return 1;
            }
            else if (x.DocId < y.DocId)
            {
                return -1;
            }

            return 0;
        }
    }
}
