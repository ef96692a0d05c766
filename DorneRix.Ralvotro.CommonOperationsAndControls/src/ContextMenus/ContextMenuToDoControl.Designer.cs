namespace DorneRix.Ralvotro.CommonOperationsAndControls.ContextMenus
{
    partial class ContextMenuToDoControl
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.contextMenuStripToDo = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripTxtNewToDoSelTopic = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripTxtNewToDoNonCat = new System.Windows.Forms.ToolStripTextBox();
            this.contextMenuStripToDo.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStripToDo
            // 
            this.contextMenuStripToDo.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.contextMenuStripToDo.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripTxtNewToDoSelTopic,
            this.toolStripTxtNewToDoNonCat});
            this.contextMenuStripToDo.Name = "contextMenuStrip1";
            this.contextMenuStripToDo.Size = new System.Drawing.Size(361, 56);
            this.contextMenuStripToDo.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripToDo_Opening);
            this.contextMenuStripToDo.Opened += new System.EventHandler(this.contextMenuStripToDo_Opened);
            this.contextMenuStripToDo.VisibleChanged += new System.EventHandler(this.contextMenuStripToDo_VisibleChanged);
            // 
            // toolStripTxtNewToDoSelTopic
            // 
            this.toolStripTxtNewToDoSelTopic.Font = new System.Drawing.Font("Calisto MT", 11F, System.Drawing.FontStyle.Italic);
            this.toolStripTxtNewToDoSelTopic.ForeColor = System.Drawing.Color.DarkGray;
            this.toolStripTxtNewToDoSelTopic.Name = "toolStripTxtNewToDoSelTopic";
            this.toolStripTxtNewToDoSelTopic.Size = new System.Drawing.Size(300, 24);
            this.toolStripTxtNewToDoSelTopic.Text = AddToDoTopicLabel;
            this.toolStripTxtNewToDoSelTopic.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.toolStripTxtNewToDoSelTopic.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.toolStripTxtNewToDoSelTopic.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.toolStripTxtNewToDoSelTopic.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.toolStripTxtNewToDoSelTopic.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // toolStripTxtNewToDoNonCat
            // 
            this.toolStripTxtNewToDoNonCat.Font = new System.Drawing.Font("Calisto MT", 11F, System.Drawing.FontStyle.Italic);
            this.toolStripTxtNewToDoNonCat.ForeColor = System.Drawing.Color.DarkGray;
            this.toolStripTxtNewToDoNonCat.Name = "toolStripTxtNewToDoNonCat";
            this.toolStripTxtNewToDoNonCat.Size = new System.Drawing.Size(300, 24);
            this.toolStripTxtNewToDoNonCat.Text = AddToDoNonCatLabel;
            this.toolStripTxtNewToDoNonCat.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.toolStripTxtNewToDoNonCat.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.toolStripTxtNewToDoNonCat.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.toolStripTxtNewToDoNonCat.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.toolStripTxtNewToDoNonCat.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // ContextMenuToDoControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Font = new System.Drawing.Font("Calisto MT", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "ContextMenuToDoControl";
            this.Size = new System.Drawing.Size(225, 196);
            this.Load += new System.EventHandler(this.ContextMenuToDoControl_Load);
            this.contextMenuStripToDo.ResumeLayout(false);
            this.contextMenuStripToDo.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.ToolStripTextBox toolStripTxtNewToDoSelTopic;
        private System.Windows.Forms.ToolStripTextBox toolStripTxtNewToDoNonCat;
        public System.Windows.Forms.ContextMenuStrip contextMenuStripToDo;
    }
}
