/*
 * Orders change items so that all topic relations come before all other relations, and orders each
 * group by rising back-slash count. Example: a topic relation with 5 back slashes sorts before a
 * non-topic relation with 1, and two topic relations with 2 and 3 back slashes keep that order.
 */
using System.Collections.Generic;

namespace DorneRix.Ralvotro.Engine.Data
{
    /// <summary>
    /// Sorts topic relations first, then by the fewest back slashes
    /// </summary>
    public class ChildContextChangeItemSorter : System.Collections.Generic.IComparer<ChildContextChangeItem>
    {
        public int Compare(ChildContextChangeItem x, ChildContextChangeItem y)
        {
            if (x.IsTopicRel && !y.IsTopicRel)
            {
                return -1;
            }
            else if (!x.IsTopicRel && y.IsTopicRel)
            {
                return 1;
            }
            if (x.BackSlashesCount > y.BackSlashesCount)
                return 1;
            else if (x.BackSlashesCount < y.BackSlashesCount)
                return -1;
            else
                return 0;
        }
    }
}
