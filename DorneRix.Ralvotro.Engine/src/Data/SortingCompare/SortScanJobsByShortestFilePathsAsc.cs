/*
 * Orders queued scan jobs so that jobs with at least one scan directory come before jobs with
 * none. Jobs that both have directories are then ordered by the length of the first directory
 * string, shortest first. The remaining ties fall back to priority and then queue id, as in the
 * priority sorter. Only the first directory's length is used; the rest of each list is ignored.
 */
using System.Collections.Generic;
using System.Linq;

using DorneRix.Ralvotro.Engine.AutomatedScan;

namespace DorneRix.Ralvotro.Engine.Data.SortingCompare
{
    /// <summary>
    /// Sorts jobs by shortest paths first then by priority
    /// </summary>
    public class SortScanJobsByShortestFilePathsAsc : System.Collections.Generic.IComparer<QueuedScanJob>
    {
        #region IComparer<QueuedScanJob> Members

        public int Compare(QueuedScanJob x, QueuedScanJob y)
        {
            if (x.ScanSettings.FileScanDirectories != null && x.ScanSettings.FileScanDirectories.Count > 0)
            {
                if (y.ScanSettings.FileScanDirectories == null || y.ScanSettings.FileScanDirectories.Count == 0)
                    return -1;
            }

            // A null directory list and an empty one count the same, so two such jobs go straight
            // to the priority comparison.
            if (x.ScanSettings.FileScanDirectories == null || x.ScanSettings.FileScanDirectories.Count == 0)
            {
                if (y.ScanSettings.FileScanDirectories != null && y.ScanSettings.FileScanDirectories.Count > 0)
                    return 1;
            }

            // Example: jobs whose first directories are 10 and 14 characters long sort by length
            // whatever their priorities; equal lengths fall through to priority.
            if (x.ScanSettings.FileScanDirectories != null && x.ScanSettings.FileScanDirectories.Count > 0 &&
               y.ScanSettings.FileScanDirectories != null && y.ScanSettings.FileScanDirectories.Count > 0)
            {
                if (x.ScanSettings.FileScanDirectories.First().Length < y.ScanSettings.FileScanDirectories.First().Length)
                    return -1;
                else if (x.ScanSettings.FileScanDirectories.First().Length > y.ScanSettings.FileScanDirectories.First().Length)
                    return 1;
            }
            if (x.Priority < y.Priority)
                return -1;
            else if (x.Priority > y.Priority)
                return 1;
            else if (x.QueueID < y.QueueID)
                return -1;
            else if (x.QueueID > y.QueueID)
                return 1;
            return 0;
        }

        #endregion
    }
}
