/*
 * Directory compare tool: lists the files of a source folder that a target folder does not hold at
 * the same relative path (the folders are the ADAT source/target of the user interface settings).
 * A folder that is empty or does not exist is reported and nothing is compared.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace DorneRix.Ralvotro.Forms
{
    /// <summary>
    /// The two folder boxes start from the user interface settings when they exist, and Compare
    /// walks every file under the source tree, turns each one into a path relative to the source
    /// root and checks for a file at that same relative path under the target. Files that are found
    /// are skipped; the others go into the list, and the count goes into the message label. The
    /// settings are written back only after both folders pass the existence check, so an entry that
    /// fails never replaces the stored paths. The comparison runs one way only, so files found only
    /// in the target are never listed.
    /// </summary>
    public class DirectoryAnalysisToolForm : Form
    {
        public TextBox txtSourceDir;
        public TextBox txtTargetDir;
        public Button btnCompare;
        public ListBox lstMissingFiles;
        public Label lblMessage;

        public DirectoryAnalysisToolForm()
        {
            this.txtSourceDir = new TextBox();
            this.txtTargetDir = new TextBox();
            this.btnCompare = new Button();
            this.lstMissingFiles = new ListBox();
            this.lblMessage = new Label();

            this.txtSourceDir.Location = new Point(12, 12);
            this.txtSourceDir.Size = new Size(460, 20);
            // With no settings object the boxes start empty and the user must type both folders.
            this.txtSourceDir.Text = Program.AppUISettings != null ? Program.AppUISettings.ADATSourceDirPath : string.Empty;
            this.txtTargetDir.Location = new Point(12, 38);
            this.txtTargetDir.Size = new Size(460, 20);
            this.txtTargetDir.Text = Program.AppUISettings != null ? Program.AppUISettings.ADATTargetDirPath : string.Empty;
            this.btnCompare.Location = new Point(397, 64);
            this.btnCompare.Text = "Compare";
            this.btnCompare.Click += this.btnCompare_Click;
            this.lblMessage.Location = new Point(12, 68);
            this.lblMessage.Size = new Size(380, 20);
            this.lstMissingFiles.Location = new Point(12, 94);
            this.lstMissingFiles.Size = new Size(460, 250);

            this.ClientSize = new Size(484, 356);
            this.Controls.Add(this.txtSourceDir);
            this.Controls.Add(this.txtTargetDir);
            this.Controls.Add(this.btnCompare);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.lstMissingFiles);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Directory Compare Tool";
        }

        private void btnCompare_Click(object sender, EventArgs e)
        {
            string sourceDir = this.txtSourceDir.Text.Trim();
            string targetDir = this.txtTargetDir.Text.Trim();
            // The list is cleared before validation, so a rejected entry leaves an empty list
            // instead of the previous results.
            this.lstMissingFiles.Items.Clear();
            if (!Directory.Exists(sourceDir) || !Directory.Exists(targetDir))
            {
                this.lblMessage.Text = "Please enter two existing folders.";
                return;
            }
            if (Program.AppUISettings != null)
            {
                Program.AppUISettings.ADATSourceDirPath = sourceDir;
                Program.AppUISettings.ADATTargetDirPath = targetDir;
            }
            // AllDirectories makes the walk recursive, so files in nested subfolders are compared
            // by their full relative path.
            foreach (string file in Directory.GetFiles(sourceDir, "*", SearchOption.AllDirectories))
            {
                // For source "C:\A" and file "C:\A\sub\x.txt", Substring(4) gives "\sub\x.txt" and
                // the trim gives "sub\x.txt". For source "C:\A\" the cut already removes the
                // separator, so the trim does nothing.
                string relativePath = file.Substring(sourceDir.Length).TrimStart(Path.DirectorySeparatorChar, '\\');
                // File.Exists is false for a directory, so a folder in the target with the file's
                // name counts as missing.
                if (!File.Exists(Path.Combine(targetDir, relativePath)))
                {
                    this.lstMissingFiles.Items.Add(relativePath);
                }
            }
            this.lblMessage.Text = this.lstMissingFiles.Items.Count + " file(s) missing in the target folder.";
        }
    }
}
