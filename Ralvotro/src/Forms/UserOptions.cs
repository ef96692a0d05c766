/*
 * User options of the program: web page previews and the idle time before a drag becomes a
 * fling, kept in the database settings. An empty or non-numeric time keeps the stored value.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DorneRix.Ralvotro.Engine.Data;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.Forms
{
    /// <summary>
    /// The preview flag starts from its global, and the drag time starts from the stored setting
    /// text. Save sets both globals and both setting keys, then makes one SaveDatabaseSettings call
    /// and closes. The time is read as seconds in the invariant culture; the global gets ticks and
    /// the setting keeps the seconds text.
    /// </summary>
    public class UserOptions : Form
    {
        public CheckBox chkPreviewWebPages;
        public TextBox txtFlingDragSeconds;
        public Button btnSave;
        private Label lblFlingDragSeconds;

        public UserOptions()
        {
            this.chkPreviewWebPages = new CheckBox();
            this.lblFlingDragSeconds = new Label();
            this.txtFlingDragSeconds = new TextBox();
            this.btnSave = new Button();

            this.chkPreviewWebPages.Location = new Point(12, 12);
            this.chkPreviewWebPages.Size = new Size(300, 20);
            this.chkPreviewWebPages.Text = "Preview web pages";
            this.chkPreviewWebPages.Checked = GlobalsAkin.PreviewWebPages;
            this.lblFlingDragSeconds.Location = new Point(12, 42);
            this.lblFlingDragSeconds.Size = new Size(220, 20);
            this.lblFlingDragSeconds.Text = "Seconds before a drag becomes a fling:";
            this.txtFlingDragSeconds.Location = new Point(236, 40);
            this.txtFlingDragSeconds.Size = new Size(76, 20);
            // The stored text is shown as it is, with no parsing, so it appears exactly as Save
            // last wrote it.
            this.txtFlingDragSeconds.Text = DataManager.Instance.GetDatabaseSettingHavingValueOrSecondaryKey("FlingDragTicksThreshold", null, null).Value;
            this.btnSave.Location = new Point(237, 72);
            this.btnSave.Text = "Save";
            this.btnSave.Click += this.btnSave_Click;

            this.ClientSize = new Size(324, 106);
            this.Controls.Add(this.chkPreviewWebPages);
            this.Controls.Add(this.lblFlingDragSeconds);
            this.Controls.Add(this.txtFlingDragSeconds);
            this.Controls.Add(this.btnSave);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Options";
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            GlobalsAkin.PreviewWebPages = this.chkPreviewWebPages.Checked;
            // Boolean ToString gives "True" or "False".
            DataManager.Instance.WriteDatabaseSettingValueToKey("PreviewWebPages", this.chkPreviewWebPages.Checked.ToString());
            double seconds;
            // Under the invariant culture "1.5" parses, but "1,5" fails, because
            // NumberStyles.Float allows no group separators, and so the stored time stays.
            if (double.TryParse(this.txtFlingDragSeconds.Text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
            {
                // For example, 1.5 seconds gives 15,000,000 ticks, since one second is 10,000,000
                // ticks of 100 ns each.
                GlobalsAkin.FlingDragTicksThreshold = TimeSpan.FromSeconds(seconds).Ticks;
                DataManager.Instance.WriteDatabaseSettingValueToKey("FlingDragTicksThreshold", seconds.ToString(CultureInfo.InvariantCulture));
            }
            // This save runs even when the time did not parse, so the preview flag is stored in
            // every case.
            DataManager.Instance.SaveDatabaseSettings();
            this.Close();
        }
    }
}
