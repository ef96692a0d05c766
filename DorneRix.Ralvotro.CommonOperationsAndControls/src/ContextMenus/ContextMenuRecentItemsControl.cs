/*
 * Supplies a context menu for a list of recent items, with one entry that removes the selected
 * rows and one that clears the whole history. Each click handler first tells the data access
 * object which recent entries to clear, then removes the matching rows from the list view of the
 * list control given to the constructor. That list control may be null, in which case only the
 * data access call runs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.CommonOperationsAndControls.ContextMenus
{
    public class ContextMenuRecentItemsControl : UserControl
    {
        IDataAccess dataAccess;
        private ItemsListControl itemsListControl;

        private System.ComponentModel.IContainer components;
        private ToolStripMenuItem clearRecentItemsHistoryToolStripMenuItem;
        public ContextMenuStrip contextMenuRecentItems;
        private ToolStripMenuItem clearItemToolStripMenuItem;

        public ContextMenuRecentItemsControl(IDataAccess setDataAccess, ItemsListControl setItemsListControl)
        {
            InitializeComponent();

            dataAccess = setDataAccess;
            this.itemsListControl = setItemsListControl;
        }

        private void clearRecentItemsHistoryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The clear-all entry passes null rather than a collection of indices, then removes
            // every row from the list view.
            dataAccess.ClearRecentObjects((ICollection<int>)null);

            if (this.itemsListControl != null)
            {
                this.itemsListControl.lstItems.Items.Clear();
            }
        }

        private void clearItemToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.itemsListControl != null)
            {
                if (this.itemsListControl.lstItems != null)
                {
                    if (this.itemsListControl.lstItems.SelectedItems.Count > 0)
                    {
                        List<ListViewItem> items = new List<ListViewItem>(this.itemsListControl.lstItems.SelectedItems.Count);

                        // The indices and row objects are both gathered before anything is
                        // removed, because removing a row shifts the Index of later rows and
                        // changes SelectedItems during enumeration.
                        List<int> idx = new List<int>(this.itemsListControl.lstItems.SelectedItems.Count);

                        foreach (ListViewItem lvi in this.itemsListControl.lstItems.SelectedItems)
                        {
                            idx.Add(lvi.Index);

                            items.Add(lvi);
                        }

                        // Indices are list view positions taken before removal, e.g. selected rows
                        // 1 and 3 send [1, 3].
                        dataAccess.ClearRecentObjects(idx);

                        foreach (ListViewItem lvi in items)
                        {
                            this.itemsListControl.lstItems.Items.Remove(lvi);
                        }
                    }
                }
            }

        }

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // The components container owns the context menu strip, so disposing it also
                // disposes the menu.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the menu with its two entries and wires their Click handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.contextMenuRecentItems = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.clearRecentItemsHistoryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.clearItemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuRecentItems.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuRecentItems
            // 
            this.contextMenuRecentItems.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.clearItemToolStripMenuItem,
            this.clearRecentItemsHistoryToolStripMenuItem});
            this.contextMenuRecentItems.Name = "contextMenuRecentItems";
            this.contextMenuRecentItems.Size = new System.Drawing.Size(201, 70);
            // 
            // clearRecentItemsHistoryToolStripMenuItem
            // 
            this.clearRecentItemsHistoryToolStripMenuItem.Font = new System.Drawing.Font("Leelawadee", 10F);
            this.clearRecentItemsHistoryToolStripMenuItem.Name = "clearRecentItemsHistoryToolStripMenuItem";
            this.clearRecentItemsHistoryToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
            this.clearRecentItemsHistoryToolStripMenuItem.Text = "Clear All History";
            this.clearRecentItemsHistoryToolStripMenuItem.Click += new System.EventHandler(this.clearRecentItemsHistoryToolStripMenuItem_Click);
            // 
            // clearItemToolStripMenuItem
            // 
            this.clearItemToolStripMenuItem.Font = new System.Drawing.Font("Leelawadee", 10F);
            this.clearItemToolStripMenuItem.Name = "clearItemToolStripMenuItem";
            this.clearItemToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
            this.clearItemToolStripMenuItem.Text = "Clear Selected Items";
            this.clearItemToolStripMenuItem.Click += new System.EventHandler(this.clearItemToolStripMenuItem_Click);
            // 
            // ContextMenuRecentItemsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ContextMenuRecentItemsControl";
            this.contextMenuRecentItems.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
