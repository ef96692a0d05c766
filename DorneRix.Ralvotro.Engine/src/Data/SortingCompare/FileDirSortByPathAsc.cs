/*
 * Orders FileOrDirectory objects by full path from A to Z using culture-aware string comparison.
 * It returns only -1, 0 or 1, whatever the size of the raw CompareTo value.
 */
using System;
using System.Collections.Generic;
using DorneRix.Ralvotro.Engine.Data.FileSystem;

namespace DorneRix.Ralvotro.Engine.Data.SortingCompare
{
    public class FileDirSortByPathAsc : System.Collections.Generic.IComparer<FileOrDirectory>
    {
        /// <summary>
        /// Path A to Z
        /// </summary>
        public FileDirSortByPathAsc()
        { }
        #region IComparer<FileOrDirectory> Members

        public int Compare(FileOrDirectory x, FileOrDirectory y)
        {
            if (x.FullPath.CompareTo(y.FullPath) > 0)
                return 1;
            else if (x.FullPath.CompareTo(y.FullPath) < 0)
                return -1;
            else
                return 0;
        }

        #endregion
    }
}
