/*
 * Compares two list view rows by the full path of the FileOrDirectory held in each row's Tag, and
 * flips the sign for descending order. Every object passed in must be a ListViewItem whose Tag is
 * such an item.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using DorneRix.Ralvotro.Engine.Data.FileSystem;

namespace DorneRix.Ralvotro.Engine.Data.SortingCompare
{
    #region Comparers
    public class FileDirSortByPath : System.Collections.IComparer
    {
        private bool asc = true;

        public FileDirSortByPath(bool ascending)
        {
            asc = ascending;
        }

        public int Compare(object x, object y)
        {
            FileOrDirectory xOb = (FileOrDirectory)((ListViewItem)x).Tag;
            FileOrDirectory yOb = (FileOrDirectory)((ListViewItem)y).Tag;
            int result = xOb.FullPath.CompareTo(yOb.FullPath);
            if (!asc)
            {
                result = -result;
            }
            return result;
        }
    }
    #endregion
}
