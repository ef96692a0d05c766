/*
 * Compares shared-contract Item objects by their nullable ModifiedDateTime for a descending sort.
 */
using System;
using System.Collections.Generic;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.CommonOperationsAndControls.SortingCompare
{
    /// <summary>
    /// Newest ModifiedDateTime first. Items without a date go last, and two undated items compare
    /// as equal.
    /// </summary>
    public class ItemsSorterByModifiedDateDesc : IComparer<Item>
    {

        public int Compare(Item x, Item y)
        {
            if (x.ModifiedDateTime != null)
            {
                if (y.ModifiedDateTime == null)
                {
                    return (-1);
                }
            }

            if (x.ModifiedDateTime == null)
            {
                if (y.ModifiedDateTime != null)
                {
                    return (1);
                }
            }

            // This is reached only when both dates are null or both are set. Returning here keeps
            // .Value below from being read on a null.
            if (x.ModifiedDateTime == null && y.ModifiedDateTime == null)
            {
                return (0);
            }

            // The result is inverted from DateTime.Compare. An x earlier than y returns 1 so that
            // x moves after y, which puts the newest item first.
            if (DateTime.Compare(x.ModifiedDateTime.Value, y.ModifiedDateTime.Value) == -1)
            {
                return (1);
            }
            else if (DateTime.Compare(x.ModifiedDateTime.Value, y.ModifiedDateTime.Value) == 1)
            {
                return (-1);
            }
            else
            {
                return (0);
            }
        }
    }
}
