/*
 * Carries a dialog's outcome together with the activation key entered in it.
 */
using System.Windows.Forms;

namespace DorneRix.Ralvotro.Engine.ProductManagement
{
    public class ActivateKeyPromptResult
    {
        public DialogResult DiagResult { get; set; }
        public string ActivationKey { get; set; }
    }
}
