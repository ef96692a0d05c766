/*
 * Private cloud settings: the shared sync folder (database setting "SyncDir") whose GDTData
 * subfolders the engine keeps per machine. An empty folder field is refused.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DorneRix.Ralvotro.Engine.Data;

namespace DorneRix.Ralvotro.Forms
{
    /// <summary>
    /// The box starts from the engine's current SyncDir. Save trims the entry, sets that in-memory
    /// value, writes it under its settings key and saves the settings, in that order, and then
    /// closes. A rejected entry keeps the window open and shows a message.
    /// </summary>
    public class PrivateCloudSettings : Form
    {
        public TextBox txtSyncDir;
        public Button btnSave;
        public Label lblMessage;

        public PrivateCloudSettings()
        {
            Label lblSyncDir = new Label();
            this.txtSyncDir = new TextBox();
            this.btnSave = new Button();
            this.lblMessage = new Label();

            lblSyncDir.Location = new Point(12, 12);
            lblSyncDir.Size = new Size(360, 20);
            lblSyncDir.Text = "Private cloud sync folder:";
            this.txtSyncDir.Location = new Point(12, 34);
            this.txtSyncDir.Size = new Size(360, 20);
            // Shows the value the engine holds now, not a fresh read from the settings store.
            this.txtSyncDir.Text = DataManager.Instance.SyncDir;
            this.btnSave.Location = new Point(297, 62);
            this.btnSave.Text = "Save";
            this.btnSave.Click += this.btnSave_Click;
            this.lblMessage.Location = new Point(12, 66);
            this.lblMessage.Size = new Size(280, 20);

            this.ClientSize = new Size(384, 96);
            this.Controls.Add(lblSyncDir);
            this.Controls.Add(this.txtSyncDir);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.lblMessage);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Private Cloud Settings";
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            string syncDir = this.txtSyncDir.Text.Trim();
            // Because the text is trimmed first, an entry of only spaces is refused too. Whether
            // the folder exists is not checked.
            if (string.IsNullOrEmpty(syncDir))
            {
                this.lblMessage.Text = "Please enter the sync folder.";
                return;
            }
            // The live value and the stored key are set separately; leaving out either step lets
            // the two disagree.
            DataManager.Instance.SyncDir = syncDir;
            DataManager.Instance.WriteDatabaseSettingValueToKey("SyncDir", syncDir);
            // Written keys are followed by this save, the same pattern UserOptions uses.
            DataManager.Instance.SaveDatabaseSettings();
            this.Close();
        }
    }
}
