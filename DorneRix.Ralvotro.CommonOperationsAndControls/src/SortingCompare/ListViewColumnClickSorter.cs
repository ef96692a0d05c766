/*
 * Non-generic comparer for ListView rows that compares the text of one sub-item column. The result
 * is negated when the order is descending.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;

namespace DorneRix.Ralvotro.CommonOperationsAndControls.SortingCompare
{
    /// <summary>
    /// Implements the manual sorting of items by columns.
    /// </summary>
    class ListViewColumnClickSorter : IComparer
    {
         /// <summary>
         /// Sub-item index to compare. Index 0 is the row's own text, and the default constructor
         /// uses it in ascending order.
         /// </summary>
         private int col;
         private SortOrder order;
 
         public ListViewColumnClickSorter()
         {
             col = 0;
             order = SortOrder.Ascending;
         }
 
         public ListViewColumnClickSorter(int column, SortOrder order)
         {
             col = column;
             this.order = order;
         }
 
         public int Compare(object x, object y)
         {
             int returnVal;
             ListViewItem lvx = x as ListViewItem;
             ListViewItem lvy = y as ListViewItem;
             // Columns past index 1 are first compared as dates using DateTime.Parse with the
             // current culture. If either cell fails to parse, that pair falls back to
             // String.Compare, so a column that mixes dates and text mixes both orderings.
             if (col > 1)
             {
                 try
                 {
                     DateTime first = DateTime.Parse(lvx.SubItems[col].Text);
                     DateTime second = DateTime.Parse(lvy.SubItems[col].Text);
                     returnVal = DateTime.Compare(first, second);
                 }
                 catch
                 {
                     returnVal = String.Compare(lvx.SubItems[col].Text, lvy.SubItems[col].Text);
                 }
             }
             else
             {
                 returnVal = String.Compare(lvx.SubItems[col].Text, lvy.SubItems[col].Text);
             }
             // Determine whether the sort order is descending.
             if (order == SortOrder.Descending)
                 // Invert the value returned by String.Compare.
                 returnVal *= -1;
 
             return returnVal;
         }
     }
}
