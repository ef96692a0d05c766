/*
 * Carries a key prompt dialog's outcome together with the entered activation key.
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
