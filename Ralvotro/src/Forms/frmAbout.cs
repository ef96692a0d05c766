/*
 * About box: product name, version and activation status.
 */
using System.Drawing;
using System.Windows.Forms;
using DorneRix.Ralvotro.Engine.ProductManagement;

namespace DorneRix.Ralvotro.Forms
{
    /// <summary>
    /// Plain labels built in code show the fixed product name, the product version and the
    /// activation status. ProductActivation is asked once, at construction, so the status does not
    /// refresh while the box stays open. There are no event handlers; the OK button closes the box
    /// through its dialog result.
    /// </summary>
    public class frmAbout : Form
    {
        public Label lblProduct;
        public Label lblVersion;
        public Label lblActivation;
        private Button btnOK;

        public frmAbout()
        {
            this.lblProduct = new Label();
            this.lblVersion = new Label();
            this.lblActivation = new Label();
            this.btnOK = new Button();

            this.lblProduct.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold);
            this.lblProduct.Location = new Point(12, 12);
            this.lblProduct.Size = new Size(320, 24);
            this.lblProduct.Text = "RALVOTRO Desktop HyperSearch";
            this.lblVersion.Location = new Point(12, 44);
            this.lblVersion.Size = new Size(320, 20);
            // Application.ProductVersion is read from the running program's assembly attributes.
            this.lblVersion.Text = "Version " + Application.ProductVersion;
            this.lblActivation.Location = new Point(12, 68);
            this.lblActivation.Size = new Size(320, 20);
            this.lblActivation.Text = "Activation: " + ProductActivation.CheckActivationStatus();
            // With DialogResult set, a click closes a ShowDialog call with OK without needing a
            // Click handler.
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(257, 96);
            this.btnOK.Text = "OK";

            // AcceptButton makes the Enter key press OK.
            this.AcceptButton = this.btnOK;
            this.ClientSize = new Size(344, 130);
            this.Controls.Add(this.lblProduct);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.lblActivation);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "About RALVOTRO";
        }
    }
}
