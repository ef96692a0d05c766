// The correlations window the topics context menu opens ("All"); written from its caller in its plainest form.
using System.Drawing;
using System.Windows.Forms;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public class frmCorrelations : Form
    {
        public frmCorrelations()
        {
            this.Text = "Correlations";
            this.ClientSize = new Size(400, 300);
            this.StartPosition = FormStartPosition.CenterScreen;
        }
    }
}
