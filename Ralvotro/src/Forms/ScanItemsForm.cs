/*
 * Scan settings: the folders the scans watch, a scan now, and the rebuild of the indexes (and of
 * the e-mail cache), which the form starts at once when it is opened for a rebuild.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using DorneRix.Ralvotro.CommonTypes.Settings;
using DorneRix.Ralvotro.Engine.AutomatedScan;
using DorneRix.Ralvotro.Engine.Data;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.Forms
{
    public class ScanItemsForm : Form
    {
        public ListBox lstScanDirectories;
        public Button btnScanNow;
        public Button btnRebuild;
        public Label lblStatus;
        private bool runRebuild;
        private bool rebuildEmailCache;

        public ScanItemsForm(bool setRunRebuild, bool setRebuildEmailCache)
        {
            this.runRebuild = setRunRebuild;
            this.rebuildEmailCache = setRebuildEmailCache;

            this.lstScanDirectories = new ListBox();
            this.btnScanNow = new Button();
            this.btnRebuild = new Button();
            this.lblStatus = new Label();

            this.lstScanDirectories.Location = new Point(12, 12);
            this.lstScanDirectories.Size = new Size(460, 160);
            foreach (ScanDirSetting dir in DataManager.Instance.CoreSettings.ScanDirectories)
            {
                this.lstScanDirectories.Items.Add(dir.DirectoryPath);
            }
            this.btnScanNow.Location = new Point(12, 180);
            this.btnScanNow.Size = new Size(100, 23);
            this.btnScanNow.Text = "Scan Now";
            this.btnScanNow.Click += (s, e) => this.StartScan(false);
            this.btnRebuild.Location = new Point(118, 180);
            this.btnRebuild.Size = new Size(120, 23);
            this.btnRebuild.Text = "Rebuild Indexes";
            this.btnRebuild.Click += (s, e) => this.StartScan(true);
            this.lblStatus.Location = new Point(12, 210);
            this.lblStatus.Size = new Size(460, 20);
            this.lblStatus.Text = "Scan status: " + ScanManager.Instance.ScanStatus.StatusType;

            this.ClientSize = new Size(484, 240);
            this.Controls.Add(this.lstScanDirectories);
            this.Controls.Add(this.btnScanNow);
            this.Controls.Add(this.btnRebuild);
            this.Controls.Add(this.lblStatus);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Scan Settings";
            this.Shown += (s, e) => { if (this.runRebuild) this.StartScan(true); };
        }

        /// <summary>
        /// A rebuild drops the items in memory and redeploys the active database (and drops the
        /// e-mail cache when asked) before the automated scan runs, as the rebuild menu of the main
        /// window does.
        /// </summary>
        private void StartScan(bool rebuild)
        {
            if (rebuild)
            {
                if (this.rebuildEmailCache && File.Exists(GlobalsAkin.AkinDataDirectoryPath + @"\OLCONTDMP.akn"))
                {
                    File.Delete(GlobalsAkin.AkinDataDirectoryPath + @"\OLCONTDMP.akn");
                }
                DataManager.Instance.ClearInMemoryItems();
                DataManager.Instance.DeployAkinDatabase(Program.ActiveDatabaseName);
            }
            this.lblStatus.Text = rebuild ? "Rebuilding indexes and scanning..." : "Scanning...";
            new Thread(() => ScanManager.Instance.StartAutomatedScanning(true)) { IsBackground = true }.Start();
        }
    }
}
