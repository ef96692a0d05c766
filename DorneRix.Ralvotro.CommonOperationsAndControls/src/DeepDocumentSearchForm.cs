// Window listing the passages (lines) of one document that hold the search terms; opened as a hover beside a content
// search hit or on its own with a file and search text to fill in; written from its callers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    /// <summary>
    /// The window only reads the file and lists matching lines. Each search clears the list and
    /// reads the file again from disk, so edits to the file show up on the next click of Search.
    /// </summary>
    public class DeepDocumentSearchForm : Form
    {
        /// <summary>
        /// Cap on listed lines. ShowPassages checks it only after adding a line, so a value of zero
        /// or less still lists the first match before stopping.
        /// </summary>
        private int maxResults;
        /// <summary>
        /// Terms always searched alongside the box's text but never shown in it, so the user cannot
        /// delete them by editing the search box.
        /// </summary>
        private string hiddenSearchText;
        private TextBox txtFilePath;
        private TextBox txtSearch;
        private Button btnSearch;
        private ListBox lstPassages;

        /// <summary>
        /// The chained constructor reads previewObject.FilePath before this body runs, so a null
        /// previewObject throws before any window is built.
        /// </summary>
        public DeepDocumentSearchForm(InfoObjectRalvotro previewObject, int setMaxResults, bool isHover, string searchText, IDataAccess dataAccess,
            string setHiddenSearchText)
            : this(previewObject.FilePath, searchText, setMaxResults, isHover, setHiddenSearchText)
        {
            // This runs after the chained constructor, so the item's value replaces the "Deep
            // Document Search" title set there.
            this.Text = previewObject.CurrentValue;
        }

        public DeepDocumentSearchForm(string filePath, string searchText, int setMaxResults, bool isHover, string setHiddenSearchText)
        {
            this.maxResults = setMaxResults;
            this.hiddenSearchText = setHiddenSearchText;
            this.Text = "Deep Document Search";
            this.ClientSize = new Size(460, 300);
            // Only the stand-alone window gets a taskbar button.
            this.ShowInTaskbar = !isHover;
            if (isHover)
            {
                this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
                // With a manual start position, the window opens wherever its Location is set by
                // its opener.
                this.StartPosition = FormStartPosition.Manual;
                this.TopMost = true;
                // The static reference keeps only the newest hover, so opening a second hover
                // overwrites the first one's entry.
                GlobalFormOperations.ActiveDeepContentSearchForm = this;
            }

            this.txtFilePath = new TextBox();
            this.txtFilePath.Text = filePath;
            this.txtFilePath.Location = new Point(4, 4);
            this.txtFilePath.Size = new Size(452, 20);
            this.txtFilePath.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtSearch = new TextBox();
            this.txtSearch.Text = searchText;
            this.txtSearch.Location = new Point(4, 28);
            this.txtSearch.Size = new Size(372, 20);
            this.txtSearch.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.btnSearch = new Button();
            this.btnSearch.Text = "Search";
            this.btnSearch.Location = new Point(380, 27);
            this.btnSearch.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnSearch.Click += new EventHandler(this.btnSearch_Click);
            this.lstPassages = new ListBox();
            this.lstPassages.Location = new Point(4, 54);
            this.lstPassages.Size = new Size(452, 242);
            this.lstPassages.HorizontalScrollbar = true;
            this.lstPassages.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.Controls.Add(this.txtFilePath);
            this.Controls.Add(this.txtSearch);
            this.Controls.Add(this.btnSearch);
            this.Controls.Add(this.lstPassages);
            // Pressing Enter in either text box runs the same search as clicking the button.
            this.AcceptButton = this.btnSearch;

            // This call must come after the text boxes are filled, because ShowPassages reads its
            // file path and terms from them.
            this.ShowPassages();
        }

        /// <summary>
        /// Set when the window was placed by the program rather than by the user.
        /// </summary>
        public bool MovedAutomatic { get; set; }

        private void btnSearch_Click(object sender, EventArgs e)
        {
            this.ShowPassages();
        }

        /// <summary>
        /// Lists the lines of the document holding any of the search terms (the visible and the hidden search text),
        /// up to the form's maximum.
        /// </summary>
        private void ShowPassages()
        {
            this.lstPassages.Items.Clear();
            string filePath = this.txtFilePath.Text;
            // For example, box "alpha" and hidden "beta" give "alpha beta". An empty box gives "
            // beta", and Trim reduces that to "beta". If both are empty the result is empty and
            // the method returns early.
            string terms = (this.txtSearch.Text + " " + this.hiddenSearchText).Trim();
            if (string.IsNullOrEmpty(filePath) || string.IsNullOrEmpty(terms) || !FileOperationsCommon.GetFileDirPathExists(filePath, true))
            {
                return;
            }

            // Upper-casing both the terms and each line makes matching case-insensitive.
            // RemoveEmptyEntries drops the gaps made by double spaces; an empty term would
            // otherwise match every line.
            string[] searchTerms = terms.ToUpperInvariant().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // A null read is treated as an empty document, which yields no passages.
            string contents = FileOperationsCommon.GetTextFromFileSimple(filePath) ?? string.Empty;
            // Splitting on CR and LF separately, then dropping empties, turns CRLF endings and
            // blank lines into nothing, so only non-empty lines are tested.
            foreach (string line in contents.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string upperLine = line.ToUpperInvariant();
                // A line matches if any single term occurs in it as a substring, so "ART" also
                // matches "PARTY".
                if (searchTerms.Any(term => upperLine.Contains(term)))
                {
                    // The trimmed line is listed in its original case; only the comparison uses
                    // upper case.
                    this.lstPassages.Items.Add(line.Trim());
                    if (this.lstPassages.Items.Count >= this.maxResults)
                    {
                        break;
                    }
                }
            }
        }
    }
}
