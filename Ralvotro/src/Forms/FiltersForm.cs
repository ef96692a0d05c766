/*
 * The filters menu under the filter button: the item types and file extensions searches are
 * limited to. Apply sets the global include filter and tells the main window, which searches
 * again; no type and no extension means no filter.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DorneRix.Ralvotro.CommonOperationsAndControls;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.Forms
{
    /// <summary>
    /// Each of ten fixed information types gets a checkbox, stacked 22 pixels apart, and a box
    /// starts checked when the current global include filter already names that type. Apply builds
    /// a new include filter from the checked boxes and the typed extensions, or sets none when both
    /// are empty. Clear unchecks everything and drops both the include and the exclude filters.
    /// Both buttons then raise the global filters-changed broadcast. The filter state is held in
    /// GlobalFormOperations and not in the form, so closing the form loses nothing.
    /// </summary>
    public class FiltersForm : Form
    {
        /// <summary>
        /// Maps each type to its box so Apply can read which types are checked without looking up
        /// controls.
        /// </summary>
        public Dictionary<InformationType, CheckBox> TypeCheckBoxes = new Dictionary<InformationType, CheckBox>();
        public TextBox txtExtensions;
        public Button btnApply;
        public Button btnClear;
        private IDataAccess dataAccess;

        public FiltersForm(Point location, IDataAccess setDataAccess)
        {
            this.dataAccess = setDataAccess;
            // This is the running vertical position. After the ten boxes it is 8 + 10 × 22 = 228,
            // and every later control and the client height (228 + 82 = 310) are placed from it.
            int y = 8;
            foreach (InformationType type in new InformationType[] { GlobalsAkin.Email, GlobalsAkin.Person, GlobalsAkin.Organization, GlobalsAkin.Topic,
                GlobalsAkin.Word, GlobalsAkin.Excel, GlobalsAkin.PowerPoint, GlobalsAkin.Pdf, GlobalsAkin.Website, GlobalsAkin.Image })
            {
                CheckBox chk = new CheckBox();
                chk.Location = new Point(8, y);
                chk.Size = new Size(180, 20);
                chk.Text = type.Name;
                // With no include filter set, every box starts unchecked.
                chk.Checked = GlobalFormOperations.IncludeFilter != null && GlobalFormOperations.IncludeFilter.TypesToFilter.GetIsType(type);
                this.TypeCheckBoxes.Add(type, chk);
                this.Controls.Add(chk);
                y += 22;
            }
            Label lblExtensions = new Label();
            lblExtensions.Location = new Point(8, y + 4);
            lblExtensions.Size = new Size(180, 16);
            lblExtensions.Text = "File extensions (e.g. pdf, txt):";
            this.txtExtensions = new TextBox();
            this.txtExtensions.Location = new Point(8, y + 22);
            this.txtExtensions.Size = new Size(180, 20);
            if (GlobalFormOperations.IncludeFilter != null && GlobalFormOperations.IncludeFilter.FileExtensionFilters != null)
            {
                // Trim(',') removes the trailing comma of the stored form, so "PDF,TXT," shows as
                // "PDF,TXT". Apply adds the commas back.
                this.txtExtensions.Text = GlobalFormOperations.IncludeFilter.FileExtensionFilters.Trim(',');
            }
            this.btnApply = new Button();
            this.btnApply.Location = new Point(8, y + 50);
            this.btnApply.Text = "Apply";
            this.btnApply.Click += this.btnApply_Click;
            this.btnClear = new Button();
            this.btnClear.Location = new Point(113, y + 50);
            this.btnClear.Text = "Clear";
            this.btnClear.Click += this.btnClear_Click;

            this.Controls.Add(lblExtensions);
            this.Controls.Add(this.txtExtensions);
            this.Controls.Add(this.btnApply);
            this.Controls.Add(this.btnClear);
            this.ClientSize = new Size(196, y + 82);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.ShowInTaskbar = false;
            // Manual placement uses the location the caller passes in and does not centre the
            // window.
            this.StartPosition = FormStartPosition.Manual;
            this.Location = location;
            this.Text = "Filters";
        }

        private void btnApply_Click(object sender, EventArgs e)
        {
            // A fresh specification on each Apply means types unchecked since the last filter do
            // not carry over.
            InformationTypesSpecification types = new InformationTypesSpecification(GlobalsAkin.InfoTypesMap);
            foreach (KeyValuePair<InformationType, CheckBox> typeCheckBox in this.TypeCheckBoxes.Where(t => t.Value.Checked))
            {
                types.SetType(typeCheckBox.Key);
            }
            // "pdf, .TXT" becomes "PDF,TXT," - the form item extensions are matched in.
            string extensions = string.Concat(this.txtExtensions.Text.Split(new char[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Trim('.').ToUpperInvariant() + ","));
            // An extension list with no checked types still creates a filter, which then limits by
            // extension alone.
            if (types.HasTypes() || extensions.Length > 0)
            {
                // When no extensions are typed, null is passed, so only the types filter. Apply
                // leaves the exclude filter as it is.
                GlobalFormOperations.IncludeFilter = new SearchFilter(types, extensions.Length > 0 ? extensions : null, GlobalsAkin.InfoTypesMap);
            }
            else
            {
                GlobalFormOperations.IncludeFilter = null;
            }
            this.NotifyFiltersChanged();
        }

        private void btnClear_Click(object sender, EventArgs e)
        {
            foreach (CheckBox chk in this.TypeCheckBoxes.Values)
            {
                chk.Checked = false;
            }
            this.txtExtensions.Text = string.Empty;
            GlobalFormOperations.IncludeFilter = null;
            // Unlike Apply, Clear also drops the exclude filter.
            GlobalFormOperations.ExcludeFilter = null;
            this.NotifyFiltersChanged();
        }

        private void NotifyFiltersChanged()
        {
            // The broadcast is null when nothing subscribes, so it is checked before it is
            // invoked.
            if (GlobalFormOperations.FiltersChangedBroadCast != null)
            {
                GlobalFormOperations.FiltersChangedBroadCast();
            }
        }
    }
}
