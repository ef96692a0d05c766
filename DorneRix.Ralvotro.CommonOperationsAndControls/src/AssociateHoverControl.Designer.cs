namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    partial class AssociateHoverControl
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
            this.lblAssociate.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(197)))), ((int)(((byte)(218)))), ((int)(((byte)(245)))));
            this.lblAssociate.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblAssociate.Font = new System.Drawing.Font("Calisto MT", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAssociate.Location = new System.Drawing.Point(0, 0);
            this.lblAssociate.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblAssociate.Name = "lblAssociate";
            this.lblAssociate.Size = new System.Drawing.Size(89, 24);
            this.lblAssociate.TabIndex = 5;
            this.lblAssociate.Text = "Associate/Move";
            this.lblAssociate.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblAssociate.DragDrop += new System.Windows.Forms.DragEventHandler(this.lblAssociateAll_DragDrop);
            this.lblAssociate.DragEnter += new System.Windows.Forms.DragEventHandler(this.lblAssociateAll_DragEnter);
            this.lblAssociate.DragOver += new System.Windows.Forms.DragEventHandler(this.lblAssociate_DragOver);
            this.lblAssociate.DragLeave += new System.EventHandler(this.lblAssociateAll_DragLeave);
            // 
            // AssociateHoverControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.lblAssociate);
            this.Font = new System.Drawing.Font("Calisto MT", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "AssociateHoverControl";
            this.Size = new System.Drawing.Size(89, 25);
            this.Load += new System.EventHandler(this.AssociateHoverControl_Load);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Label lblAssociate;
    }
}
