// The item properties pane that pairs with the search and suggest pane of the same Outlook item window
// (see ThisAddIn.OpenSearchAndSuggestForInspector), in its plainest form: it holds its paired search pane.
using System.Windows.Forms;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public class AkinItemPropertiesPaneControl : UserControl
    {
        public AkinSearchAndSuggestPaneControl PairedSearchAndSuggestControl { get; set; }
    }
}
