/*
 * Adds a file-type column to a list view row, showing a label chosen from the object's file
 * extension in 9-point silver text.
 */
using System.Drawing;
using System.Windows.Forms;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.CommonOperationsAndControls.Formatting
{
    public static class DataFormatter
    {
        public static void ListViewItemTypeFormat(InfoObjectRalvotro dataObject, ListViewItem listViewItem)
        {
            // Without this the row's own style would be applied to every subitem, and the silver
            // color and font set below would not show.
            listViewItem.UseItemStyleForSubItems = false;
            var type = listViewItem.SubItems.Add(GlobalFormOperations.GetItemTypeByExtension(dataObject.FileExtension));
            type.ForeColor = Color.Silver;
            var listFont = listViewItem.Font;
            type.Font = new Font(listFont.FontFamily, 9F, FontStyle.Regular);
        }
    }
}
