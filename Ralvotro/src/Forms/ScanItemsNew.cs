/*
 * The newer scan settings window: the scan folders of the core settings, added, removed and
 * enabled, saved through the host's save handler. An empty folder field adds nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DorneRix.Ralvotro.CommonTypes.Settings;

namespace DorneRix.Ralvotro.Forms
{
    /// <summary>
    /// Works on a SettingsCore object handed in by the caller, so adding and removing change that
    /// object at once. The list box is only a view of it, rebuilt by ShowDirectories after each
    /// change. Add refuses an empty entry and any entry AddReplaceScanDirectory reports false for;
    /// Remove acts on the selected path. Nothing is stored until Save, which saves the core
    /// settings, runs the optional callback and closes the window.
    /// </summary>
    public class ScanItemsNew : Form
    {
        public ListBox lstScanDirectories;
        public TextBox txtNewDirectory;
        public Button btnAdd;
        public Button btnRemove;
        public Button btnSave;
        public Label lblMessage;
        /// <summary>
        /// Every edit in this window goes straight to this object, so the caller sees added and
        /// removed folders even before Save.
        /// </summary>
        private SettingsCore coreSettings;
        /// <summary>
        /// Optional; Save skips it when it is null.
        /// </summary>
        private Action saveSettingsCallback;

        public ScanItemsNew(bool runRebuild, bool rebuildEmailCache, SettingsCore setCoreSettings, SettingsAppUI appUISettings, SettingsOutlook outlookSettings,
            SettingsWebBrowsers webBrowserSettings, SettingsServer serverSettings, Action setSaveSettingsCallback)
        {
            this.coreSettings = setCoreSettings;
            this.saveSettingsCallback = setSaveSettingsCallback;

            this.lstScanDirectories = new ListBox();
            this.txtNewDirectory = new TextBox();
            this.btnAdd = new Button();
            this.btnRemove = new Button();
            this.btnSave = new Button();
            this.lblMessage = new Label();

            this.lstScanDirectories.Location = new Point(12, 12);
            this.lstScanDirectories.Size = new Size(460, 160);
            this.txtNewDirectory.Location = new Point(12, 180);
            this.txtNewDirectory.Size = new Size(292, 20);
            this.btnAdd.Location = new Point(310, 178);
            this.btnAdd.Text = "Add";
            this.btnAdd.Click += this.btnAdd_Click;
            this.btnRemove.Location = new Point(391, 178);
            this.btnRemove.Text = "Remove";
            this.btnRemove.Click += this.btnRemove_Click;
            this.btnSave.Location = new Point(397, 210);
            this.btnSave.Text = "Save";
            this.btnSave.Click += this.btnSave_Click;
            this.lblMessage.Location = new Point(12, 212);
            this.lblMessage.Size = new Size(370, 20);

            this.ClientSize = new Size(484, 244);
            this.Controls.Add(this.lstScanDirectories);
            this.Controls.Add(this.txtNewDirectory);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.btnRemove);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.lblMessage);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Scan Settings";
            // The list is filled from the settings at construction, before the window is shown.
            this.ShowDirectories();
        }

        private void ShowDirectories()
        {
            // The list is cleared before refilling, so repeated calls never duplicate rows.
            this.lstScanDirectories.Items.Clear();
            foreach (ScanDirSetting dir in this.coreSettings.ScanDirectories)
            {
                this.lstScanDirectories.Items.Add(dir.DirectoryPath);
            }
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            string newDir = this.txtNewDirectory.Text.Trim();
            if (string.IsNullOrEmpty(newDir))
            {
                this.lblMessage.Text = "Please enter a folder to scan.";
                return;
            }
            // A false result is reported as a duplicate folder. The null second argument is passed
            // to AddReplaceScanDirectory as given.
            if (!this.coreSettings.AddReplaceScanDirectory(newDir, null))
            {
                this.lblMessage.Text = "This folder is already scanned.";
                return;
            }
            this.lblMessage.Text = string.Empty;
            // The box is cleared only on success, so rejected text stays in place for editing.
            this.txtNewDirectory.Text = string.Empty;
            this.ShowDirectories();
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            if (this.lstScanDirectories.SelectedItem != null)
            {
                // ShowDirectories adds only DirectoryPath strings, so the selected item is always
                // a string and the cast holds.
                this.coreSettings.RemoveScanDirectory((string)this.lstScanDirectories.SelectedItem);
                this.ShowDirectories();
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // The settings are saved before the callback, so the host's handler runs after the
            // save.
            this.coreSettings.Save();
            if (this.saveSettingsCallback != null)
            {
                this.saveSettingsCallback();
            }
            // Closing the window any other way leaves the edits in the settings object but does
            // not save them.
            this.Close();
        }
    }
}
