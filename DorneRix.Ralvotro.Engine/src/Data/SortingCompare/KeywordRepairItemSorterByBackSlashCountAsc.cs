/*
 * Puts topics before items, then orders each group by rising back-slash count, so shallower paths
 * come first. Example: a topic with 4 back slashes comes before an item with 1.
 */
using System.Collections.Generic;


namespace DorneRix.Ralvotro.Engine.Data.SortingCompare
{
    public class KeywordRepairItemSorterByBackSlashCountAsc : System.Collections.Generic.IComparer<KeywordRepairItem>
    {
        #region IComparer<KeywordRepairItem> Members

        public int Compare(KeywordRepairItem x, KeywordRepairItem y)
        {
            if (x.IsTopic && !y.IsTopic)
            {
                return -1;
            }
            else if (!x.IsTopic && y.IsTopic)
            {
                return 1;
            }
            if (x.BackSlashCount > y.BackSlashCount)
                return 1;
            else if (x.BackSlashCount < y.BackSlashCount)
                return -1;
            else
                return 0;
        }

        #endregion
    }
}
