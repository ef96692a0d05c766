/*
 * Prompts for the activation key. While the dialog object exists it is the engine's key prompt
 * (ProductActivation.PromptUserForActivationKeyCallback): StartActivationKeyRegistration shows it
 * modally and sends the key entered to the product server. An empty key is not sent.
 */
using System.Drawing;
using System.Windows.Forms;
using DorneRix.Ralvotro.Engine;
using DorneRix.Ralvotro.Engine.ProductManagement;

namespace DorneRix.Ralvotro.ProductManagement
{
    /// <summary>
    /// The layout is fixed in code: the label and text box span 360 pixels, and the two buttons
    /// share one row below them in a 384 by 102 client area.
    /// </summary>
    public class ActivationRegistrationDialog : Form
    {
        public TextBox txtActivationKey;
        public Button btnActivate;
        private Button btnCancel;
        private Label lblPrompt;

        public ActivationRegistrationDialog()
        {
            this.lblPrompt = new Label();
            this.txtActivationKey = new TextBox();
            this.btnActivate = new Button();
            this.btnCancel = new Button();

            this.lblPrompt.Location = new Point(12, 12);
            this.lblPrompt.Size = new Size(360, 20);
            this.lblPrompt.Text = "Enter your RALVOTRO activation key:";
            this.txtActivationKey.Location = new Point(12, 36);
            this.txtActivationKey.Size = new Size(360, 20);
            this.btnActivate.Location = new Point(216, 68);
            this.btnActivate.Text = "Activate";
            // Setting DialogResult on a button makes a click close the modal dialog, and
            // ShowDialog then returns that value: OK here, Cancel for the other button.
            this.btnActivate.DialogResult = DialogResult.OK;
            this.btnCancel.Location = new Point(297, 68);
            this.btnCancel.Text = "Cancel";
            this.btnCancel.DialogResult = DialogResult.Cancel;

            // Enter presses Activate and Escape presses Cancel.
            this.AcceptButton = this.btnActivate;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(384, 102);
            this.Controls.Add(this.lblPrompt);
            this.Controls.Add(this.txtActivationKey);
            this.Controls.Add(this.btnActivate);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Activate RALVOTRO";

            // A dialog built later overwrites this registration, so only the newest dialog
            // receives prompts.
            ProductActivation.PromptUserForActivationKeyCallback = this.PromptForActivationKey;
        }

        private ActivateKeyPromptResult PromptForActivationKey(bool isForUpgrade)
        {
            this.Text = isForUpgrade ? "Activate RALVOTRO Upgrade" : "Activate RALVOTRO";
            ActivateKeyPromptResult result = new ActivateKeyPromptResult();
            result.DiagResult = this.ShowDialog();
            // The key is read after ShowDialog returns, whatever the result, so a cancelled prompt
            // still carries any typed text. The text box is never cleared, so reopening the dialog
            // shows the last entry.
            result.ActivationKey = this.txtActivationKey.Text.Trim();
            return result;
        }

        protected override void Dispose(bool disposing)
        {
            // Delegates compare equal when their target and method match, so the newly made
            // delegate matches only this instance's registration, and another dialog's prompt is
            // left in place.
            if (ProductActivation.PromptUserForActivationKeyCallback == (PromptUserForActivationKeyDelegate)this.PromptForActivationKey)
            {
                ProductActivation.PromptUserForActivationKeyCallback = null;
            }
            base.Dispose(disposing);
        }
    }
}
