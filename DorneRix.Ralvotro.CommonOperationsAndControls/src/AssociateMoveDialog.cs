/*
 * A modal choice box shown for a drop. Associate closes it with Yes, Move with No and Cancel with
 * Cancel, because setting DialogResult on a form shown with ShowDialog closes it; the caller reads
 * the public chkChildren after it closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public partial class AssociateMoveDialog : Form
    {
        /// <summary>
        /// The location is applied as given because the designer sets StartPosition to Manual; the
        /// size is then fixed at 167 by 110.
        /// </summary>
        public AssociateMoveDialog( Point setLocation)
        {
            InitializeComponent();
            this.Location = setLocation;
            this.Width = 167;
            this.Height = 110;

        }

        private void btnAssociate_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Yes;

        }

        private void btnMove_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.No;

        }

        private void AssociateMoveDialog_Load(object sender, EventArgs e)
        {

        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;

        }


    }
}
