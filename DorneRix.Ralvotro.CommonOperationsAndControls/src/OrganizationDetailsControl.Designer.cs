namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    partial class OrganizationDetailsControl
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
            this.txtEmployeeCount = new System.Windows.Forms.TextBox();
            this.txtEmpIdNum = new System.Windows.Forms.TextBox();
            this.txtDBAName = new System.Windows.Forms.TextBox();
            this.txtOrgName = new System.Windows.Forms.TextBox();
            this.txtComputerCount = new System.Windows.Forms.TextBox();
            this.txtIndustryCode1 = new System.Windows.Forms.TextBox();
            this.txtIndustryCode2 = new System.Windows.Forms.TextBox();
            this.txtIndustryCode3 = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // txtEmployeeCount
            // 
            this.txtEmployeeCount.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtEmployeeCount.ForeColor = System.Drawing.Color.Gray;
            this.txtEmployeeCount.Location = new System.Drawing.Point(0, 24);
            this.txtEmployeeCount.Name = "txtEmployeeCount";
            this.txtEmployeeCount.Size = new System.Drawing.Size(76, 21);
            this.txtEmployeeCount.TabIndex = 14;
            this.txtEmployeeCount.Text = "Emp Count";
            this.txtEmployeeCount.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtEmployeeCount.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtEmployeeCount.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.txtEmployeeCount.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtEmployeeCount.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // txtEmpIdNum
            // 
            this.txtEmpIdNum.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtEmpIdNum.ForeColor = System.Drawing.Color.Gray;
            this.txtEmpIdNum.Location = new System.Drawing.Point(305, 0);
            this.txtEmpIdNum.Name = "txtEmpIdNum";
            this.txtEmpIdNum.Size = new System.Drawing.Size(82, 21);
            this.txtEmpIdNum.TabIndex = 13;
            this.txtEmpIdNum.Text = "Emp Id Num";
            this.txtEmpIdNum.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtEmpIdNum.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtEmpIdNum.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.txtEmpIdNum.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtEmpIdNum.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // txtDBAName
            // 
            this.txtDBAName.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDBAName.ForeColor = System.Drawing.Color.Gray;
            this.txtDBAName.Location = new System.Drawing.Point(157, 0);
            this.txtDBAName.Name = "txtDBAName";
            this.txtDBAName.Size = new System.Drawing.Size(146, 21);
            this.txtDBAName.TabIndex = 10;
            this.txtDBAName.Text = "Doing Business As Name";
            this.txtDBAName.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtDBAName.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtDBAName.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.txtDBAName.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtDBAName.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // txtOrgName
            // 
            this.txtOrgName.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtOrgName.ForeColor = System.Drawing.Color.Gray;
            this.txtOrgName.Location = new System.Drawing.Point(0, 0);
            this.txtOrgName.Name = "txtOrgName";
            this.txtOrgName.Size = new System.Drawing.Size(151, 21);
            this.txtOrgName.TabIndex = 8;
            this.txtOrgName.Text = "Organization Name";
            this.txtOrgName.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtOrgName.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtOrgName.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.txtOrgName.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtOrgName.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // txtComputerCount
            // 
            this.txtComputerCount.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtComputerCount.ForeColor = System.Drawing.Color.Gray;
            this.txtComputerCount.Location = new System.Drawing.Point(79, 24);
            this.txtComputerCount.Name = "txtComputerCount";
            this.txtComputerCount.Size = new System.Drawing.Size(72, 21);
            this.txtComputerCount.TabIndex = 15;
            this.txtComputerCount.Text = "Comp Count";
            this.txtComputerCount.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtComputerCount.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtComputerCount.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.txtComputerCount.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtComputerCount.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // txtIndustryCode1
            // 
            this.txtIndustryCode1.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtIndustryCode1.ForeColor = System.Drawing.Color.Gray;
            this.txtIndustryCode1.Location = new System.Drawing.Point(157, 24);
            this.txtIndustryCode1.Name = "txtIndustryCode1";
            this.txtIndustryCode1.Size = new System.Drawing.Size(68, 21);
            this.txtIndustryCode1.TabIndex = 16;
            this.txtIndustryCode1.Text = "Ind Code 1";
            this.txtIndustryCode1.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtIndustryCode1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtIndustryCode1.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.txtIndustryCode1.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtIndustryCode1.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // txtIndustryCode2
            // 
            this.txtIndustryCode2.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtIndustryCode2.ForeColor = System.Drawing.Color.Gray;
            this.txtIndustryCode2.Location = new System.Drawing.Point(228, 24);
            this.txtIndustryCode2.Name = "txtIndustryCode2";
            this.txtIndustryCode2.Size = new System.Drawing.Size(75, 21);
            this.txtIndustryCode2.TabIndex = 17;
            this.txtIndustryCode2.Text = "Ind Code 2";
            this.txtIndustryCode2.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtIndustryCode2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtIndustryCode2.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.txtIndustryCode2.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtIndustryCode2.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // txtIndustryCode3
            // 
            this.txtIndustryCode3.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtIndustryCode3.ForeColor = System.Drawing.Color.Gray;
            this.txtIndustryCode3.Location = new System.Drawing.Point(305, 24);
            this.txtIndustryCode3.Name = "txtIndustryCode3";
            this.txtIndustryCode3.Size = new System.Drawing.Size(82, 21);
            this.txtIndustryCode3.TabIndex = 18;
            this.txtIndustryCode3.Text = "Ind Code 3";
            this.txtIndustryCode3.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtIndustryCode3.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtIndustryCode3.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.txtIndustryCode3.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtIndustryCode3.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // OrganizationDetailsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.txtIndustryCode3);
            this.Controls.Add(this.txtIndustryCode2);
            this.Controls.Add(this.txtIndustryCode1);
            this.Controls.Add(this.txtComputerCount);
            this.Controls.Add(this.txtEmployeeCount);
            this.Controls.Add(this.txtEmpIdNum);
            this.Controls.Add(this.txtDBAName);
            this.Controls.Add(this.txtOrgName);
            this.Name = "OrganizationDetailsControl";
            this.Size = new System.Drawing.Size(390, 48);
            this.Load += new System.EventHandler(this.OrganizationDetailsControl_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox txtEmployeeCount;
        private System.Windows.Forms.TextBox txtEmpIdNum;
        private System.Windows.Forms.TextBox txtDBAName;
        private System.Windows.Forms.TextBox txtOrgName;
        private System.Windows.Forms.TextBox txtComputerCount;
        private System.Windows.Forms.TextBox txtIndustryCode1;
        private System.Windows.Forms.TextBox txtIndustryCode2;
        private System.Windows.Forms.TextBox txtIndustryCode3;
    }
}
