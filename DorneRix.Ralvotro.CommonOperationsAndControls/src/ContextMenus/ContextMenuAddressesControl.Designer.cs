namespace DorneRix.Ralvotro.CommonOperationsAndControls.ContextMenus
{
    partial class ContextMenuAddressesControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.contextMenuAddresses = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.newAddressToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.setTypeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.typeHomeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.typePersonalMailToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.typeBusLocationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.typeBusMailToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.typeWorkOfficeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusPreviousToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.isPrimaryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuAddresses.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuAddresses
            // 
            this.contextMenuAddresses.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.contextMenuAddresses.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newAddressToolStripMenuItem,
            this.setTypeToolStripMenuItem,
            this.isPrimaryToolStripMenuItem,
            this.deleteToolStripMenuItem});
            this.contextMenuAddresses.Name = "contextMenuEmailAddress";
            this.contextMenuAddresses.Size = new System.Drawing.Size(163, 114);
            this.contextMenuAddresses.VisibleChanged += new System.EventHandler(this.contextMenuPhoneNumbers_VisibleChanged);
            // 
            // newAddressToolStripMenuItem
            // 
            this.newAddressToolStripMenuItem.Name = "newAddressToolStripMenuItem";
            this.newAddressToolStripMenuItem.Size = new System.Drawing.Size(162, 22);
            this.newAddressToolStripMenuItem.Text = "New Address";
            this.newAddressToolStripMenuItem.Click += new System.EventHandler(this.newAddressToolStripMenuItem_Click);
            // 
            // setTypeToolStripMenuItem
            // 
            this.setTypeToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.typeHomeToolStripMenuItem,
            this.typePersonalMailToolStripMenuItem,
            this.typeBusLocationToolStripMenuItem,
            this.typeBusMailToolStripMenuItem,
            this.typeWorkOfficeToolStripMenuItem,
            this.statusPreviousToolStripMenuItem});
            this.setTypeToolStripMenuItem.Name = "setTypeToolStripMenuItem";
            this.setTypeToolStripMenuItem.Size = new System.Drawing.Size(162, 22);
            this.setTypeToolStripMenuItem.Text = "Set Type";
            this.setTypeToolStripMenuItem.MouseEnter += new System.EventHandler(this.setTypeToolStripMenuItem_MouseEnter);
            // 
            // typeHomeToolStripMenuItem
            // 
            this.typeHomeToolStripMenuItem.Name = "typeHomeToolStripMenuItem";
            this.typeHomeToolStripMenuItem.Size = new System.Drawing.Size(192, 22);
            this.typeHomeToolStripMenuItem.Text = "Home";
            this.typeHomeToolStripMenuItem.Click += new System.EventHandler(this.typeHomeToolStripMenuItem_Click);
            // 
            // typePersonalMailToolStripMenuItem
            // 
            this.typePersonalMailToolStripMenuItem.Name = "typePersonalMailToolStripMenuItem";
            this.typePersonalMailToolStripMenuItem.Size = new System.Drawing.Size(192, 22);
            this.typePersonalMailToolStripMenuItem.Text = "Personal Mailing";
            this.typePersonalMailToolStripMenuItem.Click += new System.EventHandler(this.typePersonalMailToolStripMenuItem_Click);
            // 
            // typeBusLocationToolStripMenuItem
            // 
            this.typeBusLocationToolStripMenuItem.Name = "typeBusLocationToolStripMenuItem";
            this.typeBusLocationToolStripMenuItem.Size = new System.Drawing.Size(192, 22);
            this.typeBusLocationToolStripMenuItem.Text = "Business Location";
            this.typeBusLocationToolStripMenuItem.Click += new System.EventHandler(this.typeBusinessLocationToolStripMenuItem_Click);
            // 
            // typeBusMailToolStripMenuItem
            // 
            this.typeBusMailToolStripMenuItem.Name = "typeBusMailToolStripMenuItem";
            this.typeBusMailToolStripMenuItem.Size = new System.Drawing.Size(192, 22);
            this.typeBusMailToolStripMenuItem.Text = "Business Mailing";
            this.typeBusMailToolStripMenuItem.Click += new System.EventHandler(this.typeBusinessMailingToolStripMenuItem_Click);
            // 
            // typeWorkOfficeToolStripMenuItem
            // 
            this.typeWorkOfficeToolStripMenuItem.Name = "typeWorkOfficeToolStripMenuItem";
            this.typeWorkOfficeToolStripMenuItem.Size = new System.Drawing.Size(192, 22);
            this.typeWorkOfficeToolStripMenuItem.Text = "Work Office";
            this.typeWorkOfficeToolStripMenuItem.Click += new System.EventHandler(this.typeWorkOfficeToolStripMenuItem_Click);
            // 
            // statusPreviousToolStripMenuItem
            // 
            this.statusPreviousToolStripMenuItem.Name = "statusPreviousToolStripMenuItem";
            this.statusPreviousToolStripMenuItem.Size = new System.Drawing.Size(192, 22);
            this.statusPreviousToolStripMenuItem.Text = "Previous";
            this.statusPreviousToolStripMenuItem.Click += new System.EventHandler(this.statusPreviousToolStripMenuItem_Click);
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.Size = new System.Drawing.Size(162, 22);
            this.deleteToolStripMenuItem.Text = "Delete";
            // 
            // isPrimaryToolStripMenuItem
            // 
            this.isPrimaryToolStripMenuItem.Checked = true;
            this.isPrimaryToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.isPrimaryToolStripMenuItem.Name = "isPrimaryToolStripMenuItem";
            this.isPrimaryToolStripMenuItem.Size = new System.Drawing.Size(162, 22);
            this.isPrimaryToolStripMenuItem.Text = "Is Primary";
            // 
            // ContextMenuAddressesControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Font = new System.Drawing.Font("Calisto MT", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "ContextMenuAddressesControl";
            this.Size = new System.Drawing.Size(225, 196);
            this.Load += new System.EventHandler(this.ContextMenuEmailAddresses_Load);
            this.contextMenuAddresses.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem setTypeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem typeHomeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem typePersonalMailToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem typeBusLocationToolStripMenuItem;
        public System.Windows.Forms.ContextMenuStrip contextMenuAddresses;
        private System.Windows.Forms.ToolStripMenuItem typeBusMailToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem typeWorkOfficeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem statusPreviousToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem newAddressToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem isPrimaryToolStripMenuItem;
    }
}
