namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    partial class FlingTopicForm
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FlingTopicForm));
            this.txtFindTopics = new System.Windows.Forms.TextBox();
            this.panel4 = new System.Windows.Forms.Panel();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.keepOnTopToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.keepOpenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showSimilarObjectsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panelTopicsItems = new System.Windows.Forms.Panel();
            this.panelFormBody.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.panelHeader.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelFormBody
            // 
            this.panelFormBody.Controls.Add(this.panelTopicsItems);
            this.panelFormBody.Controls.Add(this.txtFindTopics);
            this.panelFormBody.Controls.Add(this.menuStrip1);
            // 
            // lblFormTitle
            // 
            this.lblFormTitle.Text = "Context Viewer - Work Surface";
            // 
            // panelHeader
            // 
            this.panelHeader.Paint += new System.Windows.Forms.PaintEventHandler(this.panelHeader_Paint_1);
            // 
            // txtFindTopics
            // 
            this.txtFindTopics.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtFindTopics.BackColor = System.Drawing.Color.White;
            this.txtFindTopics.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtFindTopics.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtFindTopics.ForeColor = System.Drawing.Color.Gray;
            this.txtFindTopics.Location = new System.Drawing.Point(949, 1);
            this.txtFindTopics.Name = "txtFindTopics";
            this.txtFindTopics.Size = new System.Drawing.Size(246, 20);
            this.txtFindTopics.TabIndex = 3;
            this.txtFindTopics.TabStop = false;
            this.txtFindTopics.Text = "Find Topics and Items";
            this.txtFindTopics.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtFindTopics.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtFindTopics.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.txtFindTopics.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtFindTopics.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            // 
            // panel4
            // 
            this.panel4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel4.BackColor = System.Drawing.Color.Black;
            this.panel4.Location = new System.Drawing.Point(0, 24);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(24, 1);
            this.panel4.TabIndex = 39;
            // 
            // menuStrip1
            // 
            this.menuStrip1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.keepOnTopToolStripMenuItem,
            this.keepOpenToolStripMenuItem,
            this.showSimilarObjectsToolStripMenuItem});
            this.menuStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(1195, 24);
            this.menuStrip1.TabIndex = 1;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // keepOnTopToolStripMenuItem
            // 
            this.keepOnTopToolStripMenuItem.Name = "keepOnTopToolStripMenuItem";
            this.keepOnTopToolStripMenuItem.Size = new System.Drawing.Size(88, 20);
            this.keepOnTopToolStripMenuItem.Text = "Keep On Top";
            this.keepOnTopToolStripMenuItem.Click += new System.EventHandler(this.keepOnTopToolStripMenuItem_Click);
            // 
            // keepOpenToolStripMenuItem
            // 
            this.keepOpenToolStripMenuItem.Name = "keepOpenToolStripMenuItem";
            this.keepOpenToolStripMenuItem.Size = new System.Drawing.Size(77, 20);
            this.keepOpenToolStripMenuItem.Text = "Keep Open";
            this.keepOpenToolStripMenuItem.Visible = false;
            this.keepOpenToolStripMenuItem.Click += new System.EventHandler(this.keepOpenToolStripMenuItem_Click);
            // 
            // showSimilarObjectsToolStripMenuItem
            // 
            this.showSimilarObjectsToolStripMenuItem.Name = "showSimilarObjectsToolStripMenuItem";
            this.showSimilarObjectsToolStripMenuItem.Size = new System.Drawing.Size(118, 20);
            this.showSimilarObjectsToolStripMenuItem.Text = "More Similar Items";
            this.showSimilarObjectsToolStripMenuItem.Click += new System.EventHandler(this.showSimilarObjectsToolStripMenuItem_Click);
            // 
            // panelTopicsItems
            // 
            this.panelTopicsItems.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelTopicsItems.Location = new System.Drawing.Point(3, 27);
            this.panelTopicsItems.Name = "panelTopicsItems";
            this.panelTopicsItems.Size = new System.Drawing.Size(1189, 796);
            this.panelTopicsItems.TabIndex = 4;
            // 
            // FlingTopicForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 11F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.panel4);
            this.Font = new System.Drawing.Font("Calisto MT", 7.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormTitle = "Context Viewer - Work Surface";
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FlingTopicForm";
            this.Text = "Context Viewer - Work Surface";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FlingTopicForm_FormClosing);
            this.Load += new System.EventHandler(this.FlingTopicForm_Load);
            this.LocationChanged += new System.EventHandler(this.FlingTopicForm_LocationChanged);
            this.SizeChanged += new System.EventHandler(this.FlingTopicForm_SizeChanged);
            this.Controls.SetChildIndex(this.panelLeft, 0);
            this.Controls.SetChildIndex(this.panelRight, 0);
            this.Controls.SetChildIndex(this.panelBottom, 0);
            this.Controls.SetChildIndex(this.panel4, 0);
            this.Controls.SetChildIndex(this.panelHeader, 0);
            this.Controls.SetChildIndex(this.panelFormBody, 0);
            this.panelFormBody.ResumeLayout(false);
            this.panelFormBody.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.panelHeader.ResumeLayout(false);
            this.panelHeader.PerformLayout();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TextBox txtFindTopics;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem keepOnTopToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem keepOpenToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showSimilarObjectsToolStripMenuItem;
        private System.Windows.Forms.Panel panelTopicsItems;
    }
}
