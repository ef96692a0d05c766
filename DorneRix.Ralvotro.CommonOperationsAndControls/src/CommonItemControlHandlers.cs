using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public static class CommonItemControlHandlers
    {
        public static System.Drawing.Color CustomOrderBackColor = System.Drawing.Color.FromArgb(245, 244, 247);

        /// <summary>
        /// Only entries whose Tag is an item are returned; selected topics are skipped, and an
        /// empty selection gives an empty list. Every Tag must be an InfoObjectRalvotro or the cast
        /// throws.
        /// </summary>
        public static ICollection<Item> GetSelectedItemsFromListView(ListView listView, IDataAccess dataAccess)
        {
            List<Item> items = new List<Item>(3);

            var selectedElems = listView.SelectedItems;

            foreach (ListViewItem selectedItem in selectedElems)
            {
                var inf = (InfoObjectRalvotro)selectedItem.Tag;
                uint objId = inf.InfoObjectId;

                if (inf.IsItem)
                {
                    // Each selected item costs one data-access lookup, using the parent context
                    // relation kept on the list entry.
                    Item item = dataAccess.GetItemById(objId, inf.ParentContextRelationId, true);
                    items.Add(item);
                }
            }

            return items;
        }
    }
}
