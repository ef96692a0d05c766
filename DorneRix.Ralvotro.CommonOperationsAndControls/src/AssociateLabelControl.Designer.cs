namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    partial class AssociateLabelControl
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
            this.lblAssociate = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblAssociate
            // 
            this.lblAssociate.AllowDrop = true;
            this.lblAssociate.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblAssociate.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(174)))), ((int)(((byte)(208)))), ((int)(((byte)(251)))));
            this.lblAssociate.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAssociate.ForeColor = System.Drawing.Color.Black;
            this.lblAssociate.Location = new System.Drawing.Point(-1, -1);
            this.lblAssociate.Name = "lblAssociate";
            this.lblAssociate.Size = new System.Drawing.Size(263, 43);
            this.lblAssociate.TabIndex = 1;
            this.lblAssociate.Text = "Associate (This Item)";
            this.lblAssociate.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblAssociate.DragDrop += new System.Windows.Forms.DragEventHandler(this.lblAssociate_DragDrop);
            this.lblAssociate.DragEnter += new System.Windows.Forms.DragEventHandler(this.lblAssociate_DragEnter);
            this.lblAssociate.DragOver += new System.Windows.Forms.DragEventHandler(this.lblAssociate_DragOver);
            this.lblAssociate.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lblAssociate_MouseDown);
            // 
            // AssociateLabelControl
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(189)))), ((int)(((byte)(201)))), ((int)(((byte)(215)))));
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.lblAssociate);
            this.Name = "AssociateLabelControl";
            this.Size = new System.Drawing.Size(261, 42);
            this.Load += new System.EventHandler(this.AssociateLabelControl_Load);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.AssociateLabelControl_DragEnter);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Label lblAssociate;
    }
}
