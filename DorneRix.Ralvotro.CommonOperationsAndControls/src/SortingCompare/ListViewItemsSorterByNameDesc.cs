using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DorneRix.Ralvotro.CommonOperationsAndControls.SortingCompare
{
    /// <summary>
    /// Non-content results stay first, as in the ascending sorter. Only the name order within each
    /// group is reversed. Tag must be an InfoObjectRalvotro that is also an InfoValueString.
    /// </summary>
    public class ListViewItemsSorterByNameDesc : IComparer<ListViewItem>
    {
        #region IComparer<ListViewItem> Members

        public int Compare(ListViewItem x, ListViewItem y)
        {
            WCFSharedContracts.InfoObjectRalvotro infoX = (WCFSharedContracts.InfoObjectRalvotro)x.Tag;
            WCFSharedContracts.InfoObjectRalvotro infoY = (WCFSharedContracts.InfoObjectRalvotro)y.Tag;

            if (!infoX.IsContentSearchResult && infoY.IsContentSearchResult)
            {
                return -1;
            }
            else if (infoX.IsContentSearchResult && !infoY.IsContentSearchResult)
            {
                return 1;
            }

            // Only exact 1 or -1 results from CompareTo are acted on. Any other non-zero result
            // counts as equal.
            if (infoX.CurrentValue.CompareTo(infoY.CurrentValue) == 1)
            {
                return -1;
            }
            else if (infoX.CurrentValue.CompareTo(infoY.CurrentValue) == -1)
            {
                return 1;
            }


            return 0;
        }

        #endregion
    }
}
