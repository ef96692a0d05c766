// A message box in the program's style: a title, a message and an OK button, shown as soon as it is made; written from its callers.
using System.Drawing;
using System.Windows.Forms;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public class UserMessage : Form
    {
        private Label lblMessage;
        private Button btnOk;

        /// <summary>
        /// Shows the message at once: modal (waits for OK) when showModal is set, else beside the caller.
        /// </summary>
        public UserMessage(string title, string message, bool showModal, bool topMost = false)
        {
            this.Text = title;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ShowInTaskbar = false;
            this.TopMost = topMost;
            this.ClientSize = new Size(380, 150);
            this.BackColor = Color.White;

            this.lblMessage = new Label();
            this.lblMessage.Text = message;
            this.lblMessage.Location = new Point(12, 12);
            this.lblMessage.Size = new Size(356, 90);
            this.lblMessage.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            this.btnOk = new Button();
            this.btnOk.Text = "OK";
            this.btnOk.DialogResult = DialogResult.OK;
            this.btnOk.Location = new Point(293, 115);
            this.btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.btnOk);
            this.AcceptButton = this.btnOk;

            if (showModal)
                this.ShowDialog();
            else
                this.Show();
        }

        public string Message
        {
            get { return this.lblMessage.Text; }
        }
    }
}
