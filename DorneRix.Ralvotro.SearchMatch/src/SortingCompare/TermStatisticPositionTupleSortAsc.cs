/*
 * Orders statistic-position pairs by the WordPos of their Position, smallest first, so pairs from
 * different statistics interleave by word position.
 */
using System.Collections.Generic;

namespace DorneRix.Ralvotro.SearchMatch.SortingCompare
{
    public class TermStatisticPositionTupleSortAsc : IComparer<TermStatisticPositionTuple>
    {
        public int Compare(TermStatisticPositionTuple x, TermStatisticPositionTuple y)
        {
            if (x.Position.WordPos > y.Position.WordPos)
            {

                return 1;
            }

            if (x.Position.WordPos < y.Position.WordPos)
            {
                return -1; 
            }

            return 0;
        }
    }
}
