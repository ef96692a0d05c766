/*
 * Orders ListView rows by tier: non-content results first, then rows containing the bracketed
 * specifier, then ModifiedDateTime descending. Undated rows are placed first, unlike in
 * ItemsSorterByModifiedDateDesc.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace DorneRix.Ralvotro.CommonOperationsAndControls.SortingCompare
{
    public class ListViewItemsSorterByModifiedDateDesc : IComparer<ListViewItem>
    {
        /// <summary>
        /// This value is inserted between "[" and ":" to form the text searched for in
        /// CurrentValue. A null or empty value skips that tier.
        /// </summary>
        private string emailReceivedOrSentSpecifier;

        public ListViewItemsSorterByModifiedDateDesc(string setEmailReceivedOrSentSpecifier)
        {
            emailReceivedOrSentSpecifier = setEmailReceivedOrSentSpecifier;
        }

        #region IComparer<ListViewItem> Members

        public int Compare(ListViewItem x, ListViewItem y)
        {
            WCFSharedContracts.InfoObjectRalvotro infoX = (WCFSharedContracts.InfoObjectRalvotro)x.Tag;
            WCFSharedContracts.InfoObjectRalvotro infoY = (WCFSharedContracts.InfoObjectRalvotro)y.Tag;

            // Non-content results stay first here, even though the date order is descending.
            if (!infoX.IsContentSearchResult && infoY.IsContentSearchResult)
            {
                return -1;
            }
            else if (infoX.IsContentSearchResult && !infoY.IsContentSearchResult)
            {
                return 1;
            }

            // This item was either sent or received by the specifier.
            if (!string.IsNullOrEmpty(emailReceivedOrSentSpecifier))
            {
                // Example: with specifier "S", a row whose CurrentValue contains "[S:" sorts
                // first. If both contain it, or neither does, the dates decide.
                if (infoX.CurrentValue.Contains("[" + emailReceivedOrSentSpecifier + ":") && !infoY.CurrentValue.Contains("[" + emailReceivedOrSentSpecifier + ":"))
                {
                    return -1;
                }
                else if (!infoX.CurrentValue.Contains("[" + emailReceivedOrSentSpecifier + ":") && infoY.CurrentValue.Contains("[" + emailReceivedOrSentSpecifier + ":"))
                {
                    return 1;
                }
            }

            // An undated x sorts before a dated item. Two undated items compare as equal.
            if (infoX.ModifiedDateTime == null)
            {
                return infoY.ModifiedDateTime == null ? 0 : -1;
            }

            if (infoY.ModifiedDateTime == null)
            {
                return 1;
            }

            // Signs are inverted from DateTime.Compare. An earlier x returns 1 and moves after y,
            // so the newest dated row comes first.
            if (DateTime.Compare(infoX.ModifiedDateTime.Value, infoY.ModifiedDateTime.Value) == -1)
            {
                return 1;
            }
            else if (DateTime.Compare(infoX.ModifiedDateTime.Value, infoY.ModifiedDateTime.Value) == 1)
            {
                return -1;
            }

            return 0;
        }

        #endregion
    }
}
