/*
 * Orders ListView rows in three tiers. Rows that are not content search results come first. Then,
 * when a specifier is set, rows whose CurrentValue contains "[" plus the specifier plus ":" come
 * before rows that do not. Last comes CreateDateTime ascending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace DorneRix.Ralvotro.CommonOperationsAndControls.SortingCompare
{
    public class ListViewItemsSorterByCreationDateAsc : IComparer<ListViewItem>
    {
        /// <summary>
        /// This value is inserted between "[" and ":" to form the text searched for in
        /// CurrentValue. A null or empty value skips that tier.
        /// </summary>
        private string emailReceivedOrSentSpecifier;
        
        public ListViewItemsSorterByCreationDateAsc(string setEmailReceivedOrSentSpecifier)
       {
          emailReceivedOrSentSpecifier = setEmailReceivedOrSentSpecifier;
       }
       
       public int Compare(ListViewItem x, ListViewItem y)
       {
            // Every row's Tag must hold an InfoObjectRalvotro, because a different type fails the
            // cast.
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

           // This item was either sent or received by the specifier.
            if (!string.IsNullOrEmpty(emailReceivedOrSentSpecifier))
            {
                // Example: with specifier "S", a row whose CurrentValue contains "[S:" sorts
                // before one that does not. If both contain it, or neither does, the dates decide.
                // The test is case-sensitive.
                if (infoX.CurrentValue.Contains("[" + emailReceivedOrSentSpecifier + ":") && !infoY.CurrentValue.Contains("[" + emailReceivedOrSentSpecifier + ":"))
                {
                    return -1;
                }
                else if (!infoX.CurrentValue.Contains("[" + emailReceivedOrSentSpecifier + ":") && infoY.CurrentValue.Contains("[" + emailReceivedOrSentSpecifier + ":"))
                {
                    return 1;
                }
            }

            // The null checks test ModifiedDateTime and CreateDateTime before the comparison below
            // reads CreateDateTime.Value. An item missing either date sorts first.
            if (infoX.ModifiedDateTime == null || infoX.CreateDateTime == null)
            {
                return (infoY.ModifiedDateTime == null || infoY.CreateDateTime == null) ? 0 : -1;
            }

            if (infoY.ModifiedDateTime == null || infoY.CreateDateTime == null)
            {
                return 1;
            }

            // A later creation time on x returns 1, which places x after y in ascending order.
            if (DateTime.Compare(infoX.CreateDateTime.Value, infoY.CreateDateTime.Value) == 1)
            {
                return 1;
            }
            else if (DateTime.Compare(infoX.CreateDateTime.Value, infoY.CreateDateTime.Value) == -1)
            {
                return -1;
            }

            return 0;
        }

    }
}
