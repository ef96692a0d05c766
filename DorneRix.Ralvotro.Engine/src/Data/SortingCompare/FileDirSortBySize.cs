/*
 * Compares two list view rows by the Size of the FileOrDirectory in each row's Tag, as long
 * values, and negates the result for descending order. For example, 10 comes before 200 when
 * ascending.
 */
using System;
using System.Windows.Forms;
using DorneRix.Ralvotro.Engine.Data.FileSystem;
using System.Collections;

namespace DorneRix.Ralvotro.Engine.Data.SortingCompare
{
    #region Comparers
    public class FileDirSortBySize : System.Collections.IComparer
    {
        private bool asc = true;

        public FileDirSortBySize(bool ascending)
        {
            asc = ascending;
        }

        public int Compare(object x, object y)
        {
            FileOrDirectory xOb = (FileOrDirectory)((ListViewItem)x).Tag;
            FileOrDirectory yOb = (FileOrDirectory)((ListViewItem)y).Tag;
            int result = xOb.Size.CompareTo(yOb.Size);
            if (!asc)
            {
                result = -result;
            }
            return result;
        }
    }
    #endregion
}
