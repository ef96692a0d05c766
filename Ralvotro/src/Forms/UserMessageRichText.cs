/*
 * A message window whose text is an RTF file shipped beside the program (welcome notice, known
 * issue notes); a file that cannot be read leaves the window empty.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace DorneRix.Ralvotro.Forms
{
    public class UserMessageRichText : Form
    {
        private RichTextBox rtbMessage;
        private Button btnOK;

        public UserMessageRichText(Point location, string rtfFilePath, string title)
        {
            this.rtbMessage = new RichTextBox();
            this.btnOK = new Button();

            this.rtbMessage.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.rtbMessage.Location = new Point(8, 8);
            this.rtbMessage.ReadOnly = true;
            this.rtbMessage.Size = new Size(584, 340);
            if (File.Exists(rtfFilePath))
            {
                this.rtbMessage.LoadFile(rtfFilePath, RichTextBoxStreamType.RichText);
            }

            this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnOK.Location = new Point(517, 356);
            this.btnOK.Text = "OK";
            this.btnOK.Click += (s, e) => this.Close();

            this.ClientSize = new Size(600, 388);
            this.Controls.Add(this.rtbMessage);
            this.Controls.Add(this.btnOK);
            this.Text = title;
            // (0,0) means no particular place: the window is centred.
            if (location == new Point(0, 0))
            {
                this.StartPosition = FormStartPosition.CenterScreen;
            }
            else
            {
                this.StartPosition = FormStartPosition.Manual;
                this.Location = location;
            }
        }
    }
}
