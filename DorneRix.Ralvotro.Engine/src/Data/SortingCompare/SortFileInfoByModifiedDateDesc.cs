/*
 * Orders FileInfo objects by last write time, newest first. DateTime.Compare returns only -1, 0 or
 * 1, so checking for those exact values covers every case.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DorneRix.Ralvotro.Engine.Data.SortingCompare
{
    public class SortFileInfoByModifiedDateDesc : System.Collections.Generic.IComparer<FileInfo>
    {
        #region IComparer<FileInfo> Members

        public int Compare(FileInfo x, FileInfo y)
        {
            if (DateTime.Compare(x.LastWriteTime, y.LastWriteTime) == -1)
            {
                return 1;
            }
            else if (DateTime.Compare(x.LastWriteTime, y.LastWriteTime) == 1)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        #endregion
    }
}
