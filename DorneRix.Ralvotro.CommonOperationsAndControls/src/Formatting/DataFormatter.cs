namespace DorneRix.Ralvotro.CommonOperationsAndControls.Formatting
{
    using DorneRix.Ralvotro.CommonTypes;
    using DorneRix.Ralvotro.WCFSharedContracts;
    using System.Drawing;
    using System.Windows.Forms;

    public static class DataFormatter
    {
        public static void ListViewItemTypeFormat(InfoObjectRalvotro dataObject, ListViewItem listViewItem)
        {
            // Without turning this off, Windows Forms draws every subitem with the row's own
            // colour and font, so the silver 9-point styling below would be ignored.
            listViewItem.UseItemStyleForSubItems = false;
            // The cast throws when dataObject is not an InfoObjectTextBase.
            ListViewItem.ListViewSubItem item = listViewItem.SubItems.Add(GlobalFormOperations.GetItemTypeByExtension(((InfoObjectTextBase) dataObject).FileExtension));
            item.ForeColor = Color.Silver;
            Font font = listViewItem.Font;
            // Keeps the row's font family, fixed at 9 points.
            item.Font = new Font(font.FontFamily, 9f, FontStyle.Regular);
        }
    }
}
