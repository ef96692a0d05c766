// Dialog that renames the selected files to a common name, prefix, suffix or extension through
// GlobalFormOperations.RenameFilesToCommonName; written from its callers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    /// <summary>
    /// The controls are built in code. Rename passes every text field and the checkbox to
    /// RenameFilesToCommonName, refreshes each changed item in the supplied list control and closes
    /// with OK.
    /// </summary>
    public class RenameFilesInBatchForm : Form
    {
        private ICollection<InfoObjectRalvotro> objectsToRename;
        private IDataAccess dataAccess;
        private ItemsListControl itemsListControl;
        private InfoObjectRalvotro parentTopic;
        private TextBox txtCommonName;
        private TextBox txtPrefix;
        private TextBox txtSuffix;
        private TextBox txtExtension;
        private CheckBox chkPreserveExtension;
        private Button btnRename;
        private Button btnCancel;

        public RenameFilesInBatchForm(ICollection<InfoObjectRalvotro> setObjectsToRename, IDataAccess setDataAccess,
            ItemsListControl setItemsListControl, InfoObjectRalvotro setParentTopic)
        {
            this.objectsToRename = setObjectsToRename;
            this.dataAccess = setDataAccess;
            this.itemsListControl = setItemsListControl;
            this.parentTopic = setParentTopic;

            // The title uses the collection size, so three objects give "Rename 3 Files".
            this.Text = "Rename " + setObjectsToRename.Count + " Files";
            this.ClientSize = new Size(330, 190);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            // Rows are 30 px apart at 10, 40, 70 and 100. The checkbox at 128 and the buttons at
            // 155 still fit within the client height of 190.
            this.txtCommonName = this.AddField("Common name", 10);
            this.txtPrefix = this.AddField("Prefix", 40);
            this.txtSuffix = this.AddField("Suffix", 70);
            this.txtExtension = this.AddField("Extension", 100);
            this.chkPreserveExtension = new CheckBox();
            this.chkPreserveExtension.Text = "Keep each file's extension";
            // Checked by default, so each file keeps its own extension unless the user clears it.
            this.chkPreserveExtension.Checked = true;
            this.chkPreserveExtension.AutoSize = true;
            this.chkPreserveExtension.Location = new Point(100, 128);
            this.btnRename = new Button();
            this.btnRename.Text = "Rename";
            this.btnRename.Location = new Point(160, 155);
            this.btnRename.Click += new EventHandler(this.btnRename_Click);
            this.btnCancel = new Button();
            this.btnCancel.Text = "Cancel";
            // Cancel's DialogResult closes the dialog without calling the rename. CancelButton
            // maps Escape to it, and AcceptButton maps Enter to Rename.
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(245, 155);
            this.Controls.Add(this.chkPreserveExtension);
            this.Controls.Add(this.btnRename);
            this.Controls.Add(this.btnCancel);
            this.AcceptButton = this.btnRename;
            this.CancelButton = this.btnCancel;
        }

        /// <summary>
        /// The label sits 3 px below the box's top and ends at x = 98, just left of the box at x =
        /// 100. Only the text box is returned, so the label is not referenced again.
        /// </summary>
        private TextBox AddField(string caption, int top)
        {
            Label label = new Label();
            label.Text = caption;
            label.Location = new Point(10, top + 3);
            label.Size = new Size(88, 18);
            TextBox textBox = new TextBox();
            textBox.Location = new Point(100, top);
            textBox.Size = new Size(220, 20);
            this.Controls.Add(label);
            this.Controls.Add(textBox);
            return textBox;
        }

        private void btnRename_Click(object sender, EventArgs e)
        {
            // TextBox.Text gives an empty string for an empty field, so every argument is a
            // string. How the common name, prefix, suffix and extension combine is decided by
            // RenameFilesToCommonName. Each click creates a new ProgressOfProcess.
            RenameFileGroupResult result = GlobalFormOperations.RenameFilesToCommonName(this.objectsToRename, this.txtCommonName.Text,
                this.chkPreserveExtension.Checked, this.txtExtension.Text, this.dataAccess, new ProgressOfProcess(),
                this.txtPrefix.Text, this.txtSuffix.Text);

            if (!result.Succeeded)
            {
                // When the result's Message is null, the fixed fallback text is used instead.
                new UserMessage("Rename Incomplete", result.Message ?? "One or more files could not be renamed.", true, false);
            }

            // Show the new names
            foreach (InfoObjectRalvotro renamed in result.ObjectsChanged)
            {
                // Only ObjectsChanged is refreshed, so failed objects keep their current entries
                // in the view.
                this.itemsListControl.RefreshObjectInView(renamed);
            }

            // OK is returned whether or not every rename succeeded. Partial failure is reported
            // only through the message above.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
