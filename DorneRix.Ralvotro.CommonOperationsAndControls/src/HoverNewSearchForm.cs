// Hover popup offering follow-up searches for an item; clicking one runs that search; written from its callers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    /// <summary>
    /// Popup with one link per suggestion; clicking a link closes the popup and hands that
    /// suggestion to the run-search delegate.
    /// </summary>
    public class HoverNewSearchForm : Form
    {
        private RunSearchDelegate runSearchHandler;
        private bool closeOnMouseLeave;

        public HoverNewSearchForm(ICollection<string> suggestions, Point location, int width, int height, Color backColor, Color foreColor,
            bool setCloseOnMouseLeave, IDataAccess dataAccess, RunSearchDelegate setRunSearchHandler)
        {
            this.runSearchHandler = setRunSearchHandler;
            this.closeOnMouseLeave = setCloseOnMouseLeave;
            this.FormBorderStyle = FormBorderStyle.None;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.TopMost = true;
            this.BackColor = backColor;
            this.Location = location;
            this.Size = new Size(width, height);

            // Links stack from y = 2, each 20 px high and 22 px apart, so the third link sits at y
            // = 46.
            int top = 2;
            foreach (string suggestion in suggestions)
            {
                LinkLabel link = new LinkLabel();
                link.Text = "Search: " + suggestion;
                // Tag keeps the bare suggestion because Text carries the "Search: " prefix; the
                // click handler reads Tag.
                link.Tag = suggestion;
                link.LinkColor = foreColor;
                link.AutoSize = false;
                link.Location = new Point(4, top);
                link.Size = new Size(width - 8, 20);
                link.LinkClicked += new LinkLabelLinkClickedEventHandler(this.link_LinkClicked);
                this.Controls.Add(link);
                top += 22;
            }

            GlobalFormOperations.ActiveNewSearchHoverForm = this;
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            // The form's MouseLeave also fires when the pointer moves onto one of its links, so
            // the screen-position test keeps the popup open while the pointer is still inside its
            // bounds.
            if (this.closeOnMouseLeave && !this.Bounds.Contains(Control.MousePosition))
            {
                this.Close();
            }
        }

        private void link_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The suggestion is read before Close, which disposes the form and its links.
            string searchText = (string)((LinkLabel)sender).Tag;
            this.Close();

            // With no handler, a click only closes the popup.
            if (this.runSearchHandler != null)
            {
                this.runSearchHandler(searchText, true, false);
            }
        }
    }
}
