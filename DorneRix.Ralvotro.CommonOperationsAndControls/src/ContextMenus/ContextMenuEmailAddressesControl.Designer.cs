namespace DorneRix.Ralvotro.CommonOperationsAndControls.ContextMenus
{
    partial class ContextMenuEmailAddressesControl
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
            this.contextMenuEmailAddress = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripTextBoxNewEmailAddress = new System.Windows.Forms.ToolStripTextBox();
            this.setTypeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.typePersonalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.typeBusinessToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.typePrevPersonalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showOtherEmailAddressesFromDomainToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sendEmailToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.isPrimaryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuEmailAddress.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuEmailAddress
            // 
            this.contextMenuEmailAddress.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.contextMenuEmailAddress.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripTextBoxNewEmailAddress,
            this.setTypeToolStripMenuItem,
            this.isPrimaryToolStripMenuItem,
            this.showOtherEmailAddressesFromDomainToolStripMenuItem,
            this.sendEmailToolStripMenuItem,
            this.deleteToolStripMenuItem});
            this.contextMenuEmailAddress.Name = "contextMenuEmailAddress";
            this.contextMenuEmailAddress.Size = new System.Drawing.Size(361, 162);
            this.contextMenuEmailAddress.VisibleChanged += new System.EventHandler(this.contextMenuEmailAddress_VisibleChanged);
            // 
            // toolStripTextBoxNewEmailAddress
            // 
            this.toolStripTextBoxNewEmailAddress.Font = new System.Drawing.Font("Calisto MT", 11F, System.Drawing.FontStyle.Italic);
            this.toolStripTextBoxNewEmailAddress.ForeColor = System.Drawing.Color.Gray;
            this.toolStripTextBoxNewEmailAddress.Name = "toolStripTextBoxNewEmailAddress";
            this.toolStripTextBoxNewEmailAddress.Size = new System.Drawing.Size(300, 24);
            this.toolStripTextBoxNewEmailAddress.Text = AddEmailAddrLabel;
            this.toolStripTextBoxNewEmailAddress.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.toolStripTextBoxNewEmailAddress.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.toolStripTextBoxNewEmailAddress.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.toolStripTextBoxNewEmailAddress.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.toolStripTextBoxNewEmailAddress.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // setTypeToolStripMenuItem
            // 
            this.setTypeToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.typePersonalToolStripMenuItem,
            this.typeBusinessToolStripMenuItem,
            this.typePrevPersonalToolStripMenuItem});
            this.setTypeToolStripMenuItem.Name = "setTypeToolStripMenuItem";
            this.setTypeToolStripMenuItem.Size = new System.Drawing.Size(360, 22);
            this.setTypeToolStripMenuItem.Text = "Set Type";
            this.setTypeToolStripMenuItem.MouseEnter += new System.EventHandler(this.setTypeToolStripMenuItem_MouseEnter);
            // 
            // typePersonalToolStripMenuItem
            // 
            this.typePersonalToolStripMenuItem.Name = "typePersonalToolStripMenuItem";
            this.typePersonalToolStripMenuItem.Size = new System.Drawing.Size(131, 22);
            this.typePersonalToolStripMenuItem.Text = "Personal";
            this.typePersonalToolStripMenuItem.Click += new System.EventHandler(this.typePersonalToolStripMenuItem_Click);
            // 
            // typeBusinessToolStripMenuItem
            // 
            this.typeBusinessToolStripMenuItem.Name = "typeBusinessToolStripMenuItem";
            this.typeBusinessToolStripMenuItem.Size = new System.Drawing.Size(131, 22);
            this.typeBusinessToolStripMenuItem.Text = "Business";
            this.typeBusinessToolStripMenuItem.Click += new System.EventHandler(this.typeBusinessToolStripMenuItem_Click);
            // 
            // typePrevPersonalToolStripMenuItem
            // 
            this.typePrevPersonalToolStripMenuItem.Name = "typePrevPersonalToolStripMenuItem";
            this.typePrevPersonalToolStripMenuItem.Size = new System.Drawing.Size(131, 22);
            this.typePrevPersonalToolStripMenuItem.Text = "Previous";
            this.typePrevPersonalToolStripMenuItem.Click += new System.EventHandler(this.typePreviousToolStripMenuItem_Click);
            // 
            // showOtherEmailAddressesFromDomainToolStripMenuItem
            // 
            this.showOtherEmailAddressesFromDomainToolStripMenuItem.Name = "showOtherEmailAddressesFromDomainToolStripMenuItem";
            this.showOtherEmailAddressesFromDomainToolStripMenuItem.Size = new System.Drawing.Size(360, 22);
            this.showOtherEmailAddressesFromDomainToolStripMenuItem.Text = "Find Contacts in Same Domain";
            // 
            // sendEmailToolStripMenuItem
            // 
            this.sendEmailToolStripMenuItem.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.sendEmailToolStripMenuItem.Name = "sendEmailToolStripMenuItem";
            this.sendEmailToolStripMenuItem.Size = new System.Drawing.Size(360, 22);
            this.sendEmailToolStripMenuItem.Text = "Send Email";
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.Size = new System.Drawing.Size(360, 22);
            this.deleteToolStripMenuItem.Text = "Delete";
            // 
            // isPrimaryToolStripMenuItem
            // 
            this.isPrimaryToolStripMenuItem.Checked = true;
            this.isPrimaryToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.isPrimaryToolStripMenuItem.Name = "isPrimaryToolStripMenuItem";
            this.isPrimaryToolStripMenuItem.Size = new System.Drawing.Size(360, 22);
            this.isPrimaryToolStripMenuItem.Text = "Is Primary";
            // 
            // ContextMenuEmailAddressesControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Font = new System.Drawing.Font("Calisto MT", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "ContextMenuEmailAddressesControl";
            this.Size = new System.Drawing.Size(225, 196);
            this.Load += new System.EventHandler(this.ContextMenuEmailAddresses_Load);
            this.contextMenuEmailAddress.ResumeLayout(false);
            this.contextMenuEmailAddress.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ToolStripTextBox toolStripTextBoxNewEmailAddress;
        private System.Windows.Forms.ToolStripMenuItem sendEmailToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem setTypeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem typePersonalToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem typeBusinessToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem typePrevPersonalToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showOtherEmailAddressesFromDomainToolStripMenuItem;
        public System.Windows.Forms.ContextMenuStrip contextMenuEmailAddress;
        private System.Windows.Forms.ToolStripMenuItem isPrimaryToolStripMenuItem;
    }
}
