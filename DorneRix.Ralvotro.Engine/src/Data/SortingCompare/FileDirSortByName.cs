/*
 * Compares two list view rows by the display name of the FileOrDirectory in each row's Tag, and
 * negates the result when descending. String CompareTo follows the current culture's rules, not
 * ordinal character codes.
 */
using System;
using System.Windows.Forms;
using DorneRix.Ralvotro.Engine.Data.FileSystem;
using System.Collections;

namespace DorneRix.Ralvotro.Engine.Data.SortingCompare
{
    #region Comparers
    public class FileDirSortByName : System.Collections.IComparer
    {
        private bool asc = true;

        public FileDirSortByName(bool ascending)
        {
            asc = ascending;
        }

        public int Compare(object x, object y)
        {
            FileOrDirectory xOb = (FileOrDirectory)((ListViewItem)x).Tag;
            FileOrDirectory yOb = (FileOrDirectory)((ListViewItem)y).Tag;
            int result = xOb.FileDirName.CompareTo(yOb.FileDirName);
            if (!asc)
            {
                result = -result;
            }
            return result;
        }
    }
    #endregion
}
