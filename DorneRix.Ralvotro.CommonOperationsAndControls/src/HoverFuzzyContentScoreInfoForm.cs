// Hover popup showing how a content search hit was scored (score, terms found, proximity); written from its callers.
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    /// <summary>
    /// Borderless, topmost popup whose only content is one label, with text built once in this
    /// constructor; moving the pointer off that label closes it.
    /// </summary>
    public class HoverFuzzyContentScoreInfoForm : Form
    {
        private Label lblScoreInfo;

        public HoverFuzzyContentScoreInfoForm(FuzzyContentSearchScoredDoc scoredDoc, Point location, int width, int height, IDataAccess dataAccess,
            bool proximityDetectionEnabled)
        {
            this.FormBorderStyle = FormBorderStyle.None;
            this.ShowInTaskbar = false;
            // Manual start position makes the form use the Location set next instead of a place
            // chosen by the system.
            this.StartPosition = FormStartPosition.Manual;
            this.TopMost = true;
            this.BackColor = Color.White;
            this.Location = location;
            this.Size = new Size(width, height);

            StringBuilder text = new StringBuilder();
            // Score is shown as a percentage of a fraction: 0.873 gives 87.3, which rounds to 87,
            // so "Score: 87%". Math.Round rounds midpoints to even by default, so 62.5 shows as
            // 62.
            text.AppendLine("Score: " + Math.Round(scoredDoc.Score * 100) + "%");
            // A null hash collection counts as zero terms found, so the line reads "0 of N"
            // instead of throwing.
            int termsFound = scoredDoc.termsFoundHashes == null ? 0 : scoredDoc.termsFoundHashes.Count;
            text.AppendLine("Search terms found: " + termsFound + " of " + scoredDoc.SearchTermCount);
            // The term lookup through dataAccess runs only when at least one found hash exists;
            // the returned terms are joined with ", ".
            if (scoredDoc.termsFoundHashes != null && termsFound > 0)
            {
                text.AppendLine("Found: " + string.Join(", ", dataAccess.GetTermsFromContentIndexByHashIds(scoredDoc.termsFoundHashes)));
            }
            if (scoredDoc.SecondaryTermsFoundHashes != null && scoredDoc.SecondaryTermsFoundHashes.Count > 0)
            {
                text.AppendLine("Related terms found: " + string.Join(", ", dataAccess.GetTermsFromContentIndexByHashIds(scoredDoc.SecondaryTermsFoundHashes)));
            }
            if (proximityDetectionEnabled)
            {
                // Both proximity scores are rounded to two decimals, so 0.456 and 1.2 show as
                // "0.46 / 1.2".
                text.AppendLine("Proximity: " + Math.Round(scoredDoc.PrimaryProximityScore, 2) + " / " + Math.Round(scoredDoc.SecondaryProximityScore, 2));
            }

            this.lblScoreInfo = new Label();
            // The label fills the whole form, so leaving the label means leaving the popup.
            this.lblScoreInfo.Dock = DockStyle.Fill;
            this.lblScoreInfo.Text = text.ToString();
            this.lblScoreInfo.MouseLeave += new EventHandler(this.lblScoreInfo_MouseLeave);
            this.Controls.Add(this.lblScoreInfo);

            // Stores this popup in the shared static, replacing any earlier reference held there.
            GlobalFormOperations.ActiveFuzzyContentScoreForm = this;
        }

        private void lblScoreInfo_MouseLeave(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
