using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DorneRix.Ralvotro.CommonOperationsAndControls.SortingCompare
{
    public class ListViewItemsSorterByEventDateAsc : IComparer<ListViewItem>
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

            if (infoX.ToDoDeadline != null && infoY.ToDoDeadline != null)
            {
                // Returning 1 when x is later puts earlier deadlines first.
                if (DateTime.Compare(infoX.ToDoDeadline.Value, infoY.ToDoDeadline.Value) == 1)
                {
                    return 1;
                }
                else if (DateTime.Compare(infoX.ToDoDeadline.Value, infoY.ToDoDeadline.Value) == -1)
                {
                    return -1;
                }
            }
            else if (infoX.ToDoDeadline != null)
            {
                // Only x has a deadline here, so the dated x sorts ahead of the undated y.
                return -1;
            }
            else if (infoY.ToDoDeadline != null)
            {
                return 1;
            }

            // Reached when both deadlines are equal or both are missing, so the two items compare
            // as equal.
            return 0;
        }

        #endregion
    }
}
