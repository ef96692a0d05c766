// Focus area window of the main form (the main form only declares it and reads its Bounds); written from its callers.
using System.Windows.Forms;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public class FocusAreaForm : Form
    {
    }
}
