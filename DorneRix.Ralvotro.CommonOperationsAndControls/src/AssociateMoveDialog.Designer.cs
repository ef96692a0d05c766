namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    partial class AssociateMoveDialog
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
            this.btnAssociate = new System.Windows.Forms.Button();
            this.btnMove = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.chkChildren = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // btnAssociate
            // 
            this.btnAssociate.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(197)))), ((int)(((byte)(218)))), ((int)(((byte)(245)))));
            this.btnAssociate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnAssociate.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnAssociate.Location = new System.Drawing.Point(3, 3);
            this.btnAssociate.Name = "btnAssociate";
            this.btnAssociate.Size = new System.Drawing.Size(159, 23);
            this.btnAssociate.TabIndex = 0;
            this.btnAssociate.TabStop = false;
            this.btnAssociate.Text = "Associate";
            this.btnAssociate.UseVisualStyleBackColor = false;
            this.btnAssociate.Click += new System.EventHandler(this.btnAssociate_Click);
            // 
            // btnMove
            // 
            this.btnMove.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(197)))), ((int)(((byte)(218)))), ((int)(((byte)(245)))));
            this.btnMove.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnMove.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnMove.Location = new System.Drawing.Point(3, 55);
            this.btnMove.Name = "btnMove";
            this.btnMove.Size = new System.Drawing.Size(159, 23);
            this.btnMove.TabIndex = 1;
            this.btnMove.TabStop = false;
            this.btnMove.Text = "Move";
            this.btnMove.UseVisualStyleBackColor = false;
            this.btnMove.Click += new System.EventHandler(this.btnMove_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.BackColor = System.Drawing.Color.White;
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Font = new System.Drawing.Font("Calisto MT", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCancel.Location = new System.Drawing.Point(3, 84);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(159, 20);
            this.btnCancel.TabIndex = 0;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = false;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // chkChildren
            // 
            this.chkChildren.AutoSize = true;
            this.chkChildren.Location = new System.Drawing.Point(14, 32);
            this.chkChildren.Name = "chkChildren";
            this.chkChildren.Size = new System.Drawing.Size(148, 17);
            this.chkChildren.TabIndex = 4;
            this.chkChildren.Text = "Include Sub-Topics/Items";
            this.chkChildren.UseVisualStyleBackColor = true;
            // 
            // AssociateMoveDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(165, 108);
            this.ControlBox = false;
            this.Controls.Add(this.chkChildren);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnMove);
            this.Controls.Add(this.btnAssociate);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "AssociateMoveDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Load += new System.EventHandler(this.AssociateMoveDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Button btnAssociate;
        private System.Windows.Forms.Button btnMove;
        private System.Windows.Forms.Button btnCancel;
        public System.Windows.Forms.CheckBox chkChildren;
    }
}
