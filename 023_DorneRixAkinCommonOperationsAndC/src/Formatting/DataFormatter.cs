using System.Drawing;
using System.Windows.Forms;
using DorneRix.Akin.CommonTypes;
using DorneRix.Akin.WCFSharedContracts;

namespace DorneRix.Akin.CommonOperationsAndControls.Formatting
{
    public static class DataFormatter
    {
        public static void ListViewItemTypeFormat(InfoObjectAkin dataObject, ListViewItem listViewItem)
        {
            listViewItem.UseItemStyleForSubItems = false;
            var type = listViewItem.SubItems.Add(GlobalFormOperations.GetItemTypeByExtension(((InfoObjectTextBase) dataObject).FileExtension));
            type.ForeColor = Color.Silver;
            var listFont = listViewItem.Font;
            type.Font = new Font(listFont.FontFamily, 9F, FontStyle.Regular);
        }
    }
}
