namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    partial class PersonDetailsControl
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
            this.txtUniqueId = new System.Windows.Forms.TextBox();
            this.txtFullName = new System.Windows.Forms.TextBox();
            this.txtLastName3 = new System.Windows.Forms.TextBox();
            this.txtLastName2 = new System.Windows.Forms.TextBox();
            this.txtLastName = new System.Windows.Forms.TextBox();
            this.txtMiddleName = new System.Windows.Forms.TextBox();
            this.txtFirstName = new System.Windows.Forms.TextBox();
            this.txtPrefix = new System.Windows.Forms.TextBox();
            this.txtSuffix = new System.Windows.Forms.TextBox();
            this.cmbGender = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // txtUniqueId
            // 
            this.txtUniqueId.BackColor = System.Drawing.Color.White;
            this.txtUniqueId.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtUniqueId.ForeColor = System.Drawing.Color.Gray;
            this.txtUniqueId.Location = new System.Drawing.Point(376, 29);
            this.txtUniqueId.Name = "txtUniqueId";
            this.txtUniqueId.Size = new System.Drawing.Size(142, 21);
            this.txtUniqueId.TabIndex = 8;
            this.txtUniqueId.Text = "Id or SSN";
            this.txtUniqueId.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtUniqueId.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtUniqueId.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.txtUniqueId.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtUniqueId.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // txtFullName
            // 
            this.txtFullName.BackColor = System.Drawing.Color.White;
            this.txtFullName.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtFullName.ForeColor = System.Drawing.Color.Gray;
            this.txtFullName.Location = new System.Drawing.Point(3, 29);
            this.txtFullName.Name = "txtFullName";
            this.txtFullName.Size = new System.Drawing.Size(367, 21);
            this.txtFullName.TabIndex = 7;
            this.txtFullName.Text = "Full Name";
            this.txtFullName.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtFullName.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtFullName.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.txtFullName.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtFullName.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // txtLastName3
            // 
            this.txtLastName3.BackColor = System.Drawing.Color.White;
            this.txtLastName3.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtLastName3.ForeColor = System.Drawing.Color.Gray;
            this.txtLastName3.Location = new System.Drawing.Point(524, 3);
            this.txtLastName3.Name = "txtLastName3";
            this.txtLastName3.Size = new System.Drawing.Size(100, 21);
            this.txtLastName3.TabIndex = 6;
            this.txtLastName3.Text = "Last Name 3";
            this.txtLastName3.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtLastName3.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtLastName3.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.txtLastName3.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtLastName3.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // txtLastName2
            // 
            this.txtLastName2.BackColor = System.Drawing.Color.White;
            this.txtLastName2.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtLastName2.ForeColor = System.Drawing.Color.Gray;
            this.txtLastName2.Location = new System.Drawing.Point(431, 3);
            this.txtLastName2.Name = "txtLastName2";
            this.txtLastName2.Size = new System.Drawing.Size(87, 21);
            this.txtLastName2.TabIndex = 5;
            this.txtLastName2.Text = "Last Name 2";
            this.txtLastName2.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtLastName2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtLastName2.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.txtLastName2.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtLastName2.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // txtLastName
            // 
            this.txtLastName.BackColor = System.Drawing.Color.White;
            this.txtLastName.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtLastName.ForeColor = System.Drawing.Color.Gray;
            this.txtLastName.Location = new System.Drawing.Point(262, 3);
            this.txtLastName.Name = "txtLastName";
            this.txtLastName.Size = new System.Drawing.Size(108, 21);
            this.txtLastName.TabIndex = 3;
            this.txtLastName.Text = "Last";
            this.txtLastName.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtLastName.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtLastName.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.txtLastName.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtLastName.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // txtMiddleName
            // 
            this.txtMiddleName.BackColor = System.Drawing.Color.White;
            this.txtMiddleName.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtMiddleName.ForeColor = System.Drawing.Color.Gray;
            this.txtMiddleName.Location = new System.Drawing.Point(168, 3);
            this.txtMiddleName.Name = "txtMiddleName";
            this.txtMiddleName.Size = new System.Drawing.Size(88, 21);
            this.txtMiddleName.TabIndex = 2;
            this.txtMiddleName.Text = "Middle";
            this.txtMiddleName.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtMiddleName.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtMiddleName.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.txtMiddleName.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtMiddleName.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // txtFirstName
            // 
            this.txtFirstName.BackColor = System.Drawing.Color.White;
            this.txtFirstName.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtFirstName.ForeColor = System.Drawing.Color.Gray;
            this.txtFirstName.Location = new System.Drawing.Point(57, 3);
            this.txtFirstName.Name = "txtFirstName";
            this.txtFirstName.Size = new System.Drawing.Size(105, 21);
            this.txtFirstName.TabIndex = 1;
            this.txtFirstName.Text = "First";
            this.txtFirstName.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtFirstName.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtFirstName.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.txtFirstName.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtFirstName.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // txtPrefix
            // 
            this.txtPrefix.BackColor = System.Drawing.Color.White;
            this.txtPrefix.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtPrefix.ForeColor = System.Drawing.Color.Gray;
            this.txtPrefix.Location = new System.Drawing.Point(3, 3);
            this.txtPrefix.Name = "txtPrefix";
            this.txtPrefix.Size = new System.Drawing.Size(48, 21);
            this.txtPrefix.TabIndex = 0;
            this.txtPrefix.Text = "Prefix";
            this.txtPrefix.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtPrefix.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtPrefix.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.txtPrefix.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtPrefix.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // txtSuffix
            // 
            this.txtSuffix.BackColor = System.Drawing.Color.White;
            this.txtSuffix.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtSuffix.ForeColor = System.Drawing.Color.Gray;
            this.txtSuffix.Location = new System.Drawing.Point(376, 3);
            this.txtSuffix.Name = "txtSuffix";
            this.txtSuffix.Size = new System.Drawing.Size(49, 21);
            this.txtSuffix.TabIndex = 4;
            this.txtSuffix.Text = "Suffix";
            this.txtSuffix.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtSuffix.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtSuffix.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.txtSuffix.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtSuffix.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // cmbGender
            // 
            this.cmbGender.BackColor = System.Drawing.Color.White;
            this.cmbGender.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbGender.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cmbGender.Font = new System.Drawing.Font("Calisto MT", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmbGender.ForeColor = System.Drawing.Color.Black;
            this.cmbGender.FormattingEnabled = true;
            this.cmbGender.Items.AddRange(new object[] {
            "Gender",
            "Male",
            "Female"});
            this.cmbGender.Location = new System.Drawing.Point(524, 28);
            this.cmbGender.Name = "cmbGender";
            this.cmbGender.Size = new System.Drawing.Size(100, 23);
            this.cmbGender.TabIndex = 9;
            // 
            // PersonDetailsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.cmbGender);
            this.Controls.Add(this.txtSuffix);
            this.Controls.Add(this.txtPrefix);
            this.Controls.Add(this.txtUniqueId);
            this.Controls.Add(this.txtFullName);
            this.Controls.Add(this.txtLastName3);
            this.Controls.Add(this.txtLastName2);
            this.Controls.Add(this.txtLastName);
            this.Controls.Add(this.txtMiddleName);
            this.Controls.Add(this.txtFirstName);
            this.Name = "PersonDetailsControl";
            this.Size = new System.Drawing.Size(636, 56);
            this.Load += new System.EventHandler(this.PersonDetailsControl_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>   The text box unique id.    </summary>
        public System.Windows.Forms.TextBox txtUniqueId;

        /// <summary>   The text box full name.    </summary>
        public System.Windows.Forms.TextBox txtFullName;

        /// <summary>   The text box last name 3.  </summary>
        public System.Windows.Forms.TextBox txtLastName3;

        /// <summary>   The text box last name 2.  </summary>
        public System.Windows.Forms.TextBox txtLastName2;

        /// <summary>   The text box last name.    </summary>
        public System.Windows.Forms.TextBox txtLastName;

        /// <summary>   The text box middle name.  </summary>
        public System.Windows.Forms.TextBox txtMiddleName;

        /// <summary>   The text box first name.   </summary>
        public System.Windows.Forms.TextBox txtFirstName;

        /// <summary>   The text box prefix.      </summary>
        public System.Windows.Forms.TextBox txtPrefix;

        /// <summary>   The text box suffix.  </summary>
        public System.Windows.Forms.TextBox txtSuffix;

        /// <summary>   The combobox gender.  </summary>
        private System.Windows.Forms.ComboBox cmbGender;


    }
}
