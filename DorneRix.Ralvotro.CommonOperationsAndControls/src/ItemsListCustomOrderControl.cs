// Side panel of ItemsListControl that moves the selected items to the top or the bottom of the custom order; written
// from its callers.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    /// <summary>
    /// Two stacked buttons that only forward their clicks to the owning list; all reordering is
    /// done by ItemsListControl.
    /// </summary>
    public class ItemsListCustomOrderControl : UserControl
    {
        private ItemsListControl parentItemsListControl;
        private Button btnMoveToTop;
        private Button btnMoveToBottom;

        public ItemsListCustomOrderControl(ItemsListControl setParentItemsListControl)
        {
            // The parent must be set; if it is null, each click throws NullReferenceException in
            // the handlers below.
            this.parentItemsListControl = setParentItemsListControl;

            this.btnMoveToTop = new Button();
            this.btnMoveToTop.Text = "^";
            this.btnMoveToTop.Location = new Point(0, 0);
            this.btnMoveToTop.Size = new Size(29, 60);
            this.btnMoveToTop.Click += new EventHandler(this.btnMoveToTop_Click);
            this.btnMoveToBottom = new Button();
            this.btnMoveToBottom.Text = "v";
            // Each button is 29 x 60; the second starts at y = 65, leaving a 5 px gap, so both
            // show fully only when the panel is at least 125 px high.
            this.btnMoveToBottom.Location = new Point(0, 65);
            this.btnMoveToBottom.Size = new Size(29, 60);
            this.btnMoveToBottom.Click += new EventHandler(this.btnMoveToBottom_Click);

            this.Controls.Add(this.btnMoveToTop);
            this.Controls.Add(this.btnMoveToBottom);
        }

        private void btnMoveToTop_Click(object sender, EventArgs e)
        {
            // Acts on whatever is selected in the parent list at the time of the click.
            this.parentItemsListControl.MoveSelectedItemsToTop();
        }

        private void btnMoveToBottom_Click(object sender, EventArgs e)
        {
            this.parentItemsListControl.MoveSelectedItemsToBottom();
        }
    }
}
