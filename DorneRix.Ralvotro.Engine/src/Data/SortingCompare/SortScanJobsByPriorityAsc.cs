/*
 * Orders queued scan jobs by rising priority value, and jobs with equal priority by rising queue
 * id, so the earlier-queued job comes first. Example: priority 1 with id 9 comes before priority 2
 * with id 3.
 */
using System.Collections.Generic;

using DorneRix.Ralvotro.Engine.AutomatedScan;

namespace DorneRix.Ralvotro.Engine.Data.SortingCompare
{
    /// <summary>
    /// Sorts scan jobs by priority
    /// </summary>
    public class SortScanJobsByPriorityAsc : System.Collections.Generic.IComparer<QueuedScanJob>
    {
        #region IComparer<QueuedScanJob> Members

        public int Compare(QueuedScanJob x, QueuedScanJob y)
        {
            if (x.Priority > y.Priority)
                return 1;
            else if (x.Priority < y.Priority)
                return -1;
            else if (x.QueueID < y.QueueID)
                return -1;
            else if (x.QueueID > y.QueueID)
                return 1;
            return 0;
        }

        #endregion
    }
}
