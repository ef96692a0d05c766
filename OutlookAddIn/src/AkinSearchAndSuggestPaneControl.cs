// The search and suggest pane the add-in opens beside an Outlook item (see ThisAddIn.OpenSearchAndSuggestForInspector),
// in its plainest working form: a search box whose results come from the desktop program through the given data
// access, listed by name; double-clicking a result opens it in Ralvotro.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public class AkinSearchAndSuggestPaneControl : UserControl
    {
        private readonly IDataAccess dataAccess;
        private readonly bool getAll;
        private TextBox txtSearch;
        private ListBox lstResults;

        public AkinSearchAndSuggestPaneControl(IDataAccess setDataAccess, bool setGetAll)
        {
            dataAccess = setDataAccess;
            getAll = setGetAll;
            txtSearch = new TextBox();
            txtSearch.Dock = DockStyle.Top;
            txtSearch.KeyDown += new KeyEventHandler(txtSearch_KeyDown);
            lstResults = new ListBox();
            lstResults.Dock = DockStyle.Fill;
            lstResults.DisplayMember = "CurrentValue";
            lstResults.DoubleClick += new EventHandler(lstResults_DoubleClick);
            Controls.Add(lstResults);
            Controls.Add(txtSearch);
        }

        public AkinItemPropertiesPaneControl PairedItemPropertiesPaneControl { get; set; }

        /// <summary>
        /// Searches topics and items for the text and lists what the desktop program finds.
        /// </summary>
        public void Search(string searchText)
        {
            lstResults.Items.Clear();
            if (String.IsNullOrWhiteSpace(searchText))
            {
                return;
            }
            ICollection<InfoObjectSearchCompareResult> results = dataAccess.SearchTopicsAndItemsCombinedResult(searchText, null, null, false, true, true, !getAll);
            if (results != null)
            {
                foreach (InfoObjectSearchCompareResult result in results)
                {
                    lstResults.Items.Add(result.ResultInfoObject);
                }
            }
        }

        private void txtSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                Search(txtSearch.Text);
            }
        }

        private void lstResults_DoubleClick(object sender, EventArgs e)
        {
            InfoObjectRalvotro selected = lstResults.SelectedItem as InfoObjectRalvotro;
            if (selected != null)
            {
                dataAccess.OpenItemInAkin(selected);
            }
        }
    }
}
