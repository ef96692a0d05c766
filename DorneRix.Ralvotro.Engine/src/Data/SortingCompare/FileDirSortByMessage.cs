/*
 * Compares two list view rows by the Message text of the FileOrDirectory in each row's Tag, using
 * culture-aware string comparison, and negates the result when sorting in descending order.
 */
using System;
using System.Windows.Forms;
using DorneRix.Ralvotro.Engine.Data.FileSystem;
using System.Collections;

namespace DorneRix.Ralvotro.Engine.Data.SortingCompare
{
    #region Comparers
    public class FileDirSortByMessage : System.Collections.IComparer
    {
        private bool asc = true;

        public FileDirSortByMessage(bool ascending)
        {
            asc = ascending;
        }

        public int Compare(object x, object y)
        {
            FileOrDirectory xOb = (FileOrDirectory)((ListViewItem)x).Tag;
            FileOrDirectory yOb = (FileOrDirectory)((ListViewItem)y).Tag;
            int result = xOb.Message.CompareTo(yOb.Message);
            if (!asc)
            {
                result = -result;
            }
            return result;
        }
    }
    #endregion
}
