// Small window the main form shows while it listens to the clipboard; written from its callers.
using System.Windows.Forms;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public class ClipboardListener : Form
    {
    }
}
