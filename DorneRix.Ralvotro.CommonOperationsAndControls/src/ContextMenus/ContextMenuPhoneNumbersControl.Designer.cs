namespace DorneRix.Ralvotro.CommonOperationsAndControls.ContextMenus
{
    partial class ContextMenuPhoneNumbersControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.contextMenuPhoneNumbers = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripTextBoxNewPhoneNumber = new System.Windows.Forms.ToolStripTextBox();
            this.setTypeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.typeHomeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.typeBusinessToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.typeWorkToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.typeMobileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.typeHomeFaxToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.typeBusinessFaxToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.typeCarPhoneToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.typePagerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusPreviousToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.isPrimaryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuPhoneNumbers.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuPhoneNumbers
            // 
            this.contextMenuPhoneNumbers.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.contextMenuPhoneNumbers.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripTextBoxNewPhoneNumber,
            this.setTypeToolStripMenuItem,
            this.isPrimaryToolStripMenuItem,
            this.deleteToolStripMenuItem});
            this.contextMenuPhoneNumbers.Name = "contextMenuEmailAddress";
            this.contextMenuPhoneNumbers.Size = new System.Drawing.Size(261, 118);
            this.contextMenuPhoneNumbers.VisibleChanged += new System.EventHandler(this.contextMenuPhoneNumbers_VisibleChanged);
            // 
            // toolStripTextBoxNewPhoneNumber
            // 
            this.toolStripTextBoxNewPhoneNumber.Font = new System.Drawing.Font("Calisto MT", 11F, System.Drawing.FontStyle.Italic);
            this.toolStripTextBoxNewPhoneNumber.ForeColor = System.Drawing.Color.Gray;
            this.toolStripTextBoxNewPhoneNumber.Name = "toolStripTextBoxNewPhoneNumber";
            this.toolStripTextBoxNewPhoneNumber.Size = new System.Drawing.Size(200, 24);
            this.toolStripTextBoxNewPhoneNumber.Text = "New Phone Number";
            this.toolStripTextBoxNewPhoneNumber.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.toolStripTextBoxNewPhoneNumber.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.toolStripTextBoxNewPhoneNumber.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.toolStripTextBoxNewPhoneNumber.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.toolStripTextBoxNewPhoneNumber.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // setTypeToolStripMenuItem
            // 
            this.setTypeToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.typeHomeToolStripMenuItem,
            this.typeBusinessToolStripMenuItem,
            this.typeWorkToolStripMenuItem,
            this.typeMobileToolStripMenuItem,
            this.typeHomeFaxToolStripMenuItem,
            this.typeBusinessFaxToolStripMenuItem,
            this.typeCarPhoneToolStripMenuItem,
            this.typePagerToolStripMenuItem,
            this.statusPreviousToolStripMenuItem});
            this.setTypeToolStripMenuItem.Name = "setTypeToolStripMenuItem";
            this.setTypeToolStripMenuItem.Size = new System.Drawing.Size(260, 22);
            this.setTypeToolStripMenuItem.Text = "Set Type";
            this.setTypeToolStripMenuItem.MouseEnter += new System.EventHandler(this.setTypeToolStripMenuItem_MouseEnter);
            // 
            // typeHomeToolStripMenuItem
            // 
            this.typeHomeToolStripMenuItem.Name = "typeHomeToolStripMenuItem";
            this.typeHomeToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.typeHomeToolStripMenuItem.Text = "Home";
            this.typeHomeToolStripMenuItem.Click += new System.EventHandler(this.typeHomeToolStripMenuItem_Click);
            // 
            // typeBusinessToolStripMenuItem
            // 
            this.typeBusinessToolStripMenuItem.Name = "typeBusinessToolStripMenuItem";
            this.typeBusinessToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.typeBusinessToolStripMenuItem.Text = "Business";
            this.typeBusinessToolStripMenuItem.Click += new System.EventHandler(this.typeBusinessToolStripMenuItem_Click);
            // 
            // typeWorkToolStripMenuItem
            // 
            this.typeWorkToolStripMenuItem.Name = "typeWorkToolStripMenuItem";
            this.typeWorkToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.typeWorkToolStripMenuItem.Text = "Work";
            this.typeWorkToolStripMenuItem.Click += new System.EventHandler(this.typeWorkToolStripMenuItem_Click);
            // 
            // typeMobileToolStripMenuItem
            // 
            this.typeMobileToolStripMenuItem.Name = "typeMobileToolStripMenuItem";
            this.typeMobileToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.typeMobileToolStripMenuItem.Text = "Mobile";
            this.typeMobileToolStripMenuItem.Click += new System.EventHandler(this.typeMobileToolStripMenuItem_Click);
            // 
            // typeHomeFaxToolStripMenuItem
            // 
            this.typeHomeFaxToolStripMenuItem.Name = "typeHomeFaxToolStripMenuItem";
            this.typeHomeFaxToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.typeHomeFaxToolStripMenuItem.Text = "Home Fax";
            this.typeHomeFaxToolStripMenuItem.Click += new System.EventHandler(this.typeHomeFaxToolStripMenuItem_Click);
            // 
            // typeBusinessFaxToolStripMenuItem
            // 
            this.typeBusinessFaxToolStripMenuItem.Name = "typeBusinessFaxToolStripMenuItem";
            this.typeBusinessFaxToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.typeBusinessFaxToolStripMenuItem.Text = "Business Fax";
            this.typeBusinessFaxToolStripMenuItem.Click += new System.EventHandler(this.typeBusinessFaxToolStripMenuItem_Click);
            // 
            // typeCarPhoneToolStripMenuItem
            // 
            this.typeCarPhoneToolStripMenuItem.Name = "typeCarPhoneToolStripMenuItem";
            this.typeCarPhoneToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.typeCarPhoneToolStripMenuItem.Text = "Car Phone";
            this.typeCarPhoneToolStripMenuItem.Click += new System.EventHandler(this.typeCarPhoneToolStripMenuItem_Click);
            // 
            // typePagerToolStripMenuItem
            // 
            this.typePagerToolStripMenuItem.Name = "typePagerToolStripMenuItem";
            this.typePagerToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.typePagerToolStripMenuItem.Text = "Pager";
            this.typePagerToolStripMenuItem.Click += new System.EventHandler(this.typePagerToolStripMenuItem_Click);
            // 
            // statusPreviousToolStripMenuItem
            // 
            this.statusPreviousToolStripMenuItem.Name = "statusPreviousToolStripMenuItem";
            this.statusPreviousToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.statusPreviousToolStripMenuItem.Text = "Previous";
            this.statusPreviousToolStripMenuItem.Click += new System.EventHandler(this.statusPreviousToolStripMenuItem_Click);
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.Size = new System.Drawing.Size(260, 22);
            this.deleteToolStripMenuItem.Text = "Delete";
            // 
            // isPrimaryToolStripMenuItem
            // 
            this.isPrimaryToolStripMenuItem.Checked = true;
            this.isPrimaryToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.isPrimaryToolStripMenuItem.Name = "isPrimaryToolStripMenuItem";
            this.isPrimaryToolStripMenuItem.Size = new System.Drawing.Size(260, 22);
            this.isPrimaryToolStripMenuItem.Text = "Is Primary";
            // 
            // ContextMenuPhoneNumbersControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Font = new System.Drawing.Font("Calisto MT", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "ContextMenuPhoneNumbersControl";
            this.Size = new System.Drawing.Size(225, 196);
            this.Load += new System.EventHandler(this.ContextMenuEmailAddresses_Load);
            this.contextMenuPhoneNumbers.ResumeLayout(false);
            this.contextMenuPhoneNumbers.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.ToolStripTextBox toolStripTextBoxNewPhoneNumber;
        private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem setTypeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem typeHomeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem typeBusinessToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem typeWorkToolStripMenuItem;
        public System.Windows.Forms.ContextMenuStrip contextMenuPhoneNumbers;
        private System.Windows.Forms.ToolStripMenuItem typeMobileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem typeHomeFaxToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem typeBusinessFaxToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem typeCarPhoneToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem typePagerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem statusPreviousToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem isPrimaryToolStripMenuItem;
    }
}
