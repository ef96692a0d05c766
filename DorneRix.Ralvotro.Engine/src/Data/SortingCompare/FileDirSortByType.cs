/*
 * Compares two list view rows by the IsDir flag of the FileOrDirectory in each row's Tag. Because
 * false sorts before true, ascending order puts files before folders; items of the same kind
 * compare equal.
 */
using System;
using System.Windows.Forms;
using DorneRix.Ralvotro.Engine.Data.FileSystem;
using System.Collections;

namespace DorneRix.Ralvotro.Engine.Data.SortingCompare
{
    #region Comparers
    public class FileDirSortByType : System.Collections.IComparer
    {
        private bool asc = true;

        public FileDirSortByType(bool ascending)
        {
            asc = ascending;
        }

        public int Compare(object x, object y)
        {
            FileOrDirectory xOb = (FileOrDirectory)((ListViewItem)x).Tag;
            FileOrDirectory yOb = (FileOrDirectory)((ListViewItem)y).Tag;
            int result = xOb.IsDir.CompareTo(yOb.IsDir);
            if (!asc)
            {
                result = -result;
            }
            return result;
        }
    }
    #endregion
}
