/*
 * Shows the update prompt for one version and keeps the "don't remind me" choice in a two-line
 * settings file, ComSettings.akn, in an RalvotroData folder under the user's Personal folder. The
 * constructor reads line two, and if it names the offered version the checkbox starts checked.
 * Checking the box rewrites the file, keeping line one's post time and writing the offered version
 * as line two. The buttons set DialogResult to Yes or No, which the caller reads from ShowDialog.
 */
using System;
using System.Windows.Forms;
using System.IO;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.WCFSharedContracts;
using System.Drawing;
using DorneRix.Ralvotro.CommonOperationsAndControls;
using System.Linq;
using DorneRix.Ralvotro.Forms;
using DorneRix.Ralvotro.Engine.Data;
using DorneRix.Ralvotro.Engine.ProductManagement;

namespace DorneRix.Ralvotro.ProductManagement
{
    /// <summary> This class presents the Product update dialog when an update is available </summary>
    public partial class ProductUpdateDialog : Form
    {
        #region Properties.
        /// <summary>
        /// The version being offered; when null or empty the settings file is neither read nor
        /// written.
        /// </summary>
        private string currentUpdateVersion;

        /// <summary> Indicates the result of the request. </summary>
        public Engine.ProductManagement.RequestResult ReturnValue { get; set; }
        #endregion

        #region constructor/destructor
        public ProductUpdateDialog(string statusText, string updateVersion)
        {
            InitializeComponent();

            // A null or empty text keeps the designer's default question.
            if (!string.IsNullOrEmpty(statusText))
            {
                lblStatus.Text = statusText;
            }
            currentUpdateVersion = updateVersion;
            if (!string.IsNullOrEmpty(currentUpdateVersion))
            {
                try
                {
                    string systemDriveLetter = Environment.GetEnvironmentVariable("SystemDrive");
                    string ralvotroAppDataDirPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\RalvotroData";
                    string comSettingsFilePath = ralvotroAppDataDirPath + @"\ComSettings." + "AKN".ToLowerInvariant();
                    string currentComSettingsFileLine = String.Empty;
                    string currentUpdateVersionFromFile = String.Empty;
                    string currentLastPostTime = String.Empty;

                    // With no settings file the stored version stays empty and the box starts
                    // unchecked.
                    if (File.Exists(comSettingsFilePath))
                    {
                        using (StreamReader sr = new StreamReader(comSettingsFilePath))
                        {
                            sr.ReadLine();//first line holds the last post time
                            currentComSettingsFileLine = sr.ReadLine();//second line holds the update version
                        }
                        if (!currentComSettingsFileLine.Contains('='))
                        {
                            try
                            {
                                // The Version constructor throws on a malformed string, which the
                                // catch below turns into no stored version.
                                Version lastProductUpdateVersion = new Version(currentComSettingsFileLine);
                                currentUpdateVersionFromFile = currentComSettingsFileLine;
                            }
                            catch
                            {
                                currentUpdateVersionFromFile = string.Empty;
                            }
                        }
                        else
                        {
                            string[] postVersionValues = currentComSettingsFileLine.Split('=');
                            if (postVersionValues.Length > 1)
                            {
                                if (string.Compare(postVersionValues[1], "NULL") == 0)
                                {
                                    currentUpdateVersionFromFile = string.Empty;
                                }
                                else
                                {
                                    currentUpdateVersionFromFile = postVersionValues[1];
                                }
                            }
                            else
                            {
                                currentUpdateVersionFromFile = string.Empty;
                            }

                        }
                    }
                    if (!string.IsNullOrEmpty(currentUpdateVersionFromFile) && string.Compare(currentUpdateVersionFromFile, currentUpdateVersion, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // Setting Checked here raises chkDontRemind_CheckedChanged, which rewrites
                        // the file with the same version.
                        chkDontRemind.Checked = true;
                    }
                }
                catch (Exception e)
                {
                    // Read failures are traced and the dialog still opens.
                    FileOperationsCommon.TraceException(e, "ProductUpdateDialog - Check post information", "Failed to check the version.", true, GlobalsAkin.ProductVersion);
                }
            }

            // Set on every path; nothing in this class changes it later.
            ReturnValue = RequestResult.NoOperation;
        }

        #endregion

        #region Event Handlers

        private void btnUpdate_Click(object sender, EventArgs e)
        {
            // ShowDialog returns Yes, which StartUpdateDialog takes as consent to install.
            DialogResult = DialogResult.Yes;
            Close();
        }

        private void ProductUpdateDialog_FormClosing(object sender, FormClosingEventArgs e)
        {

        }

        private void ProductUpdateDialog_Load(object sender, EventArgs e)
        {
            this.BackColor = Color.White;
            this.Refresh();
        }

        #endregion

        private void btnDontUpdate_Click(object sender, EventArgs e)
        {
            // No leaves the caller's install branch skipped.
            DialogResult = DialogResult.No;
            Close();
        }

        /// <summary>
        /// Unchecking writes nothing, so a version saved earlier stays recorded.
        /// </summary>
        private void chkDontRemind_CheckedChanged(object sender, EventArgs e)
        {
            if (chkDontRemind.Checked && !string.IsNullOrEmpty(currentUpdateVersion))
            {
                try
                {
                    string systemDriveLetter = Environment.GetEnvironmentVariable("SystemDrive");
                    string ralvotroAppDataDirPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\RalvotroData";
                    string comSettingsFilePath = ralvotroAppDataDirPath + @"\ComSettings." + "AKN".ToLowerInvariant();
                    string currentLastPostTime = string.Empty;
                    // Creates the folder so the write below can succeed on a first run.
                    if (!Directory.Exists(ralvotroAppDataDirPath))
                    {
                        Directory.CreateDirectory(ralvotroAppDataDirPath);
                    }

                    if (File.Exists(comSettingsFilePath))
                    {
                        String currentLine = string.Empty;
                        using (StreamReader sr = new StreamReader(comSettingsFilePath))
                        {
                            currentLine = sr.ReadLine();
                        }
                        // A bare first line is kept as the time; with '=' the text after the first
                        // '=' is used, so "LastPostTime=5" keeps "5".
                        if (!currentLine.Contains('='))
                        {
                            currentLastPostTime = currentLine;
                        }
                        else
                        {
                            String[] timestampValues = currentLine.Split('=');
                            if (timestampValues.Length > 1)
                            {
                                currentLastPostTime = timestampValues[1];
                            }
                            else
                            {
                                currentLastPostTime = "NULL";
                            }
                        }

                        using (StreamWriter writer = new StreamWriter(comSettingsFilePath, false/*false = overwrite*/))
                        {
                            writer.WriteLine("LastPostTime=" + currentLastPostTime);
                            writer.WriteLine("UpdateVersion=" + currentUpdateVersion);
                            writer.Flush();
                        }
                    }
                    else
                    {
                        // A new file has no post time, so NULL is written, which the reader in the
                        // constructor skips for line two.
                        using (StreamWriter writer = File.CreateText(comSettingsFilePath))
                        {
                            writer.WriteLine("LastPostTime=NULL");
                            writer.WriteLine("UpdateVersion=" + currentUpdateVersion);
                            writer.Flush();
                        }
                    }
                }
                catch (Exception ex)
                {
                    FileOperationsCommon.TraceException(ex, "Set post information", "Failed to set the post time.", true, GlobalsAkin.ProductVersion);
                }
            }
        }
    }
}
