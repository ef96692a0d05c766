// Small window offering the copied text for search; written from its callers.
using System.Windows.Forms;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public class ClipboardVocabHandlerForm : Form
    {
    }
}
