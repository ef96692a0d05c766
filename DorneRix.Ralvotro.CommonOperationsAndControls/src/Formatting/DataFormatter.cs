/*
 * Appends a type column, looked up from the object's file extension, to a list view row in silver
 * 9-point text.
 */
namespace DorneRix.Ralvotro.CommonOperationsAndControls.Formatting
{
    using DorneRix.Ralvotro.WCFSharedContracts;
    using System.Drawing;
    using System.Windows.Forms;

    public static class DataFormatter
    {
        public static void ListViewItemTypeFormat(InfoObjectRalvotro dataObject, ListViewItem listViewItem)
        {
            // Otherwise the row's style would override the sub-item colour and font set below.
            listViewItem.UseItemStyleForSubItems = false;
            ListViewItem.ListViewSubItem item = listViewItem.SubItems.Add(GlobalFormOperations.GetItemTypeByExtension(dataObject.FileExtension));
            item.ForeColor = Color.Silver;
            Font font = listViewItem.Font;
            item.Font = new Font(font.FontFamily, 9f, FontStyle.Regular);
        }
    }
}
