namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    partial class LocationDetailsForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LocationDetailsForm));
            this.txtLocationName = new System.Windows.Forms.TextBox();
            this.txtDescription = new System.Windows.Forms.TextBox();
            this.txtGPSCoordinates = new System.Windows.Forms.TextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.txtHouseNum = new System.Windows.Forms.TextBox();
            this.txtStreetName = new System.Windows.Forms.TextBox();
            this.txtStreetType = new System.Windows.Forms.TextBox();
            this.txtStreetDirection = new System.Windows.Forms.TextBox();
            this.radioDirBefore = new System.Windows.Forms.RadioButton();
            this.radioDirAfter = new System.Windows.Forms.RadioButton();
            this.txtAptSuite = new System.Windows.Forms.TextBox();
            this.txtPOBox = new System.Windows.Forms.TextBox();
            this.txtCity = new System.Windows.Forms.TextBox();
            this.txtStateProvince = new System.Windows.Forms.TextBox();
            this.txtPostalCode = new System.Windows.Forms.TextBox();
            this.txtBuildingNum = new System.Windows.Forms.TextBox();
            this.txtFloor = new System.Windows.Forms.TextBox();
            this.txtAddressLine1 = new System.Windows.Forms.TextBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel4 = new System.Windows.Forms.Panel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.txtAddressLine2 = new System.Windows.Forms.TextBox();
            this.txtAddressLine3 = new System.Windows.Forms.TextBox();
            this.txtCountry = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtLocationName
            // 
            this.txtLocationName.BackColor = System.Drawing.Color.White;
            this.txtLocationName.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtLocationName.ForeColor = System.Drawing.Color.Gray;
            this.txtLocationName.Location = new System.Drawing.Point(6, 4);
            this.txtLocationName.Margin = new System.Windows.Forms.Padding(4);
            this.txtLocationName.Name = "txtLocationName";
            this.txtLocationName.Size = new System.Drawing.Size(336, 21);
            this.txtLocationName.TabIndex = 0;
            this.txtLocationName.Text = "Location Name";
            this.txtLocationName.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtLocationName.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtLocationName.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.txtLocationName.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtLocationName.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // txtDescription
            // 
            this.txtDescription.BackColor = System.Drawing.Color.White;
            this.txtDescription.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDescription.ForeColor = System.Drawing.Color.Gray;
            this.txtDescription.Location = new System.Drawing.Point(350, 4);
            this.txtDescription.Margin = new System.Windows.Forms.Padding(4);
            this.txtDescription.Multiline = true;
            this.txtDescription.Name = "txtDescription";
            this.txtDescription.Size = new System.Drawing.Size(426, 50);
            this.txtDescription.TabIndex = 1;
            this.txtDescription.Text = "Location Description";
            this.txtDescription.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtDescription.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtDescription.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.txtDescription.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtDescription.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // txtGPSCoordinates
            // 
            this.txtGPSCoordinates.BackColor = System.Drawing.Color.White;
            this.txtGPSCoordinates.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtGPSCoordinates.ForeColor = System.Drawing.Color.Gray;
            this.txtGPSCoordinates.Location = new System.Drawing.Point(94, 33);
            this.txtGPSCoordinates.Margin = new System.Windows.Forms.Padding(4);
            this.txtGPSCoordinates.Name = "txtGPSCoordinates";
            this.txtGPSCoordinates.Size = new System.Drawing.Size(153, 21);
            this.txtGPSCoordinates.TabIndex = 2;
            this.txtGPSCoordinates.Text = "GPS Coordinates";
            this.txtGPSCoordinates.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtGPSCoordinates.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtGPSCoordinates.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtGPSCoordinates.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.txtGPSCoordinates.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtGPSCoordinates.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(74)))), ((int)(((byte)(80)))), ((int)(((byte)(113)))));
            this.panel1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(74)))), ((int)(((byte)(80)))), ((int)(((byte)(113)))));
            this.panel1.Location = new System.Drawing.Point(4, 59);
            this.panel1.Margin = new System.Windows.Forms.Padding(4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(778, 1);
            this.panel1.TabIndex = 5;
            // 
            // txtHouseNum
            // 
            this.txtHouseNum.BackColor = System.Drawing.Color.White;
            this.txtHouseNum.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtHouseNum.ForeColor = System.Drawing.Color.Gray;
            this.txtHouseNum.Location = new System.Drawing.Point(4, 66);
            this.txtHouseNum.Margin = new System.Windows.Forms.Padding(4);
            this.txtHouseNum.Name = "txtHouseNum";
            this.txtHouseNum.Size = new System.Drawing.Size(80, 21);
            this.txtHouseNum.TabIndex = 3;
            this.txtHouseNum.Text = "House Num";
            this.txtHouseNum.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtHouseNum.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtHouseNum.Leave += new System.EventHandler(this.txtHouseNum_Leave);
            this.txtHouseNum.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtHouseNum.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // txtStreetName
            // 
            this.txtStreetName.BackColor = System.Drawing.Color.White;
            this.txtStreetName.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtStreetName.ForeColor = System.Drawing.Color.Gray;
            this.txtStreetName.Location = new System.Drawing.Point(92, 66);
            this.txtStreetName.Margin = new System.Windows.Forms.Padding(4);
            this.txtStreetName.Name = "txtStreetName";
            this.txtStreetName.Size = new System.Drawing.Size(141, 21);
            this.txtStreetName.TabIndex = 4;
            this.txtStreetName.Text = "Street Name";
            this.txtStreetName.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtStreetName.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtStreetName.Leave += new System.EventHandler(this.txtStreetName_Leave);
            this.txtStreetName.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtStreetName.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // txtStreetType
            // 
            this.txtStreetType.BackColor = System.Drawing.Color.White;
            this.txtStreetType.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtStreetType.ForeColor = System.Drawing.Color.Gray;
            this.txtStreetType.Location = new System.Drawing.Point(241, 66);
            this.txtStreetType.Margin = new System.Windows.Forms.Padding(4);
            this.txtStreetType.Name = "txtStreetType";
            this.txtStreetType.Size = new System.Drawing.Size(99, 21);
            this.txtStreetType.TabIndex = 5;
            this.txtStreetType.Text = "Street Type";
            this.txtStreetType.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtStreetType.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtStreetType.Leave += new System.EventHandler(this.txtStreetType_Leave);
            this.txtStreetType.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtStreetType.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // txtStreetDirection
            // 
            this.txtStreetDirection.BackColor = System.Drawing.Color.White;
            this.txtStreetDirection.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtStreetDirection.ForeColor = System.Drawing.Color.Gray;
            this.txtStreetDirection.Location = new System.Drawing.Point(0, 0);
            this.txtStreetDirection.Margin = new System.Windows.Forms.Padding(4);
            this.txtStreetDirection.Name = "txtStreetDirection";
            this.txtStreetDirection.Size = new System.Drawing.Size(80, 21);
            this.txtStreetDirection.TabIndex = 6;
            this.txtStreetDirection.Text = "Street Direction";
            this.txtStreetDirection.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtStreetDirection.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtStreetDirection.Leave += new System.EventHandler(this.txtStreetDirection_Leave);
            this.txtStreetDirection.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtStreetDirection.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // radioDirBefore
            // 
            this.radioDirBefore.AutoSize = true;
            this.radioDirBefore.Checked = true;
            this.radioDirBefore.Font = new System.Drawing.Font("Calisto MT", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.radioDirBefore.Location = new System.Drawing.Point(4, 25);
            this.radioDirBefore.Margin = new System.Windows.Forms.Padding(4);
            this.radioDirBefore.Name = "radioDirBefore";
            this.radioDirBefore.Size = new System.Drawing.Size(131, 17);
            this.radioDirBefore.TabIndex = 7;
            this.radioDirBefore.TabStop = true;
            this.radioDirBefore.Text = "Direction Before Street";
            this.radioDirBefore.UseVisualStyleBackColor = true;
            this.radioDirBefore.CheckedChanged += new System.EventHandler(this.radioDirBefore_CheckedChanged);
            // 
            // radioDirAfter
            // 
            this.radioDirAfter.AutoSize = true;
            this.radioDirAfter.Font = new System.Drawing.Font("Calisto MT", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.radioDirAfter.Location = new System.Drawing.Point(4, 45);
            this.radioDirAfter.Margin = new System.Windows.Forms.Padding(4);
            this.radioDirAfter.Name = "radioDirAfter";
            this.radioDirAfter.Size = new System.Drawing.Size(124, 17);
            this.radioDirAfter.TabIndex = 8;
            this.radioDirAfter.TabStop = true;
            this.radioDirAfter.Text = "Direction After Street";
            this.radioDirAfter.UseVisualStyleBackColor = true;
            this.radioDirAfter.CheckedChanged += new System.EventHandler(this.radioDirAfter_CheckedChanged);
            // 
            // txtAptSuite
            // 
            this.txtAptSuite.BackColor = System.Drawing.Color.White;
            this.txtAptSuite.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtAptSuite.ForeColor = System.Drawing.Color.Gray;
            this.txtAptSuite.Location = new System.Drawing.Point(4, 90);
            this.txtAptSuite.Margin = new System.Windows.Forms.Padding(4);
            this.txtAptSuite.Name = "txtAptSuite";
            this.txtAptSuite.Size = new System.Drawing.Size(80, 21);
            this.txtAptSuite.TabIndex = 9;
            this.txtAptSuite.Text = "Apt/Suite#";
            this.txtAptSuite.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtAptSuite.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtAptSuite.Leave += new System.EventHandler(this.txtAptSuite_Leave);
            this.txtAptSuite.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtAptSuite.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // txtPOBox
            // 
            this.txtPOBox.BackColor = System.Drawing.Color.White;
            this.txtPOBox.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtPOBox.ForeColor = System.Drawing.Color.Gray;
            this.txtPOBox.Location = new System.Drawing.Point(170, 90);
            this.txtPOBox.Margin = new System.Windows.Forms.Padding(4);
            this.txtPOBox.Name = "txtPOBox";
            this.txtPOBox.Size = new System.Drawing.Size(63, 21);
            this.txtPOBox.TabIndex = 11;
            this.txtPOBox.Text = "PO Box#";
            this.txtPOBox.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtPOBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtPOBox.Leave += new System.EventHandler(this.txtPOBox_Leave);
            this.txtPOBox.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtPOBox.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // txtCity
            // 
            this.txtCity.BackColor = System.Drawing.Color.White;
            this.txtCity.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtCity.ForeColor = System.Drawing.Color.Gray;
            this.txtCity.Location = new System.Drawing.Point(193, 163);
            this.txtCity.Margin = new System.Windows.Forms.Padding(4);
            this.txtCity.Name = "txtCity";
            this.txtCity.Size = new System.Drawing.Size(80, 21);
            this.txtCity.TabIndex = 13;
            this.txtCity.Text = "City";
            this.txtCity.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtCity.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtCity.Leave += new System.EventHandler(this.txtCity_Leave);
            this.txtCity.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtCity.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // txtStateProvince
            // 
            this.txtStateProvince.BackColor = System.Drawing.Color.White;
            this.txtStateProvince.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtStateProvince.ForeColor = System.Drawing.Color.Gray;
            this.txtStateProvince.Location = new System.Drawing.Point(281, 163);
            this.txtStateProvince.Margin = new System.Windows.Forms.Padding(4);
            this.txtStateProvince.Name = "txtStateProvince";
            this.txtStateProvince.Size = new System.Drawing.Size(110, 21);
            this.txtStateProvince.TabIndex = 14;
            this.txtStateProvince.Text = "State/Province";
            this.txtStateProvince.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtStateProvince.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtStateProvince.Leave += new System.EventHandler(this.txtStateProvince_Leave);
            this.txtStateProvince.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtStateProvince.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // txtPostalCode
            // 
            this.txtPostalCode.BackColor = System.Drawing.Color.White;
            this.txtPostalCode.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtPostalCode.ForeColor = System.Drawing.Color.Gray;
            this.txtPostalCode.Location = new System.Drawing.Point(399, 163);
            this.txtPostalCode.Margin = new System.Windows.Forms.Padding(4);
            this.txtPostalCode.Name = "txtPostalCode";
            this.txtPostalCode.Size = new System.Drawing.Size(88, 21);
            this.txtPostalCode.TabIndex = 15;
            this.txtPostalCode.Text = "Postal Code";
            this.txtPostalCode.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtPostalCode.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtPostalCode.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.txtPostalCode.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtPostalCode.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // txtBuildingNum
            // 
            this.txtBuildingNum.BackColor = System.Drawing.Color.White;
            this.txtBuildingNum.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtBuildingNum.ForeColor = System.Drawing.Color.Gray;
            this.txtBuildingNum.Location = new System.Drawing.Point(92, 90);
            this.txtBuildingNum.Margin = new System.Windows.Forms.Padding(4);
            this.txtBuildingNum.Name = "txtBuildingNum";
            this.txtBuildingNum.Size = new System.Drawing.Size(70, 21);
            this.txtBuildingNum.TabIndex = 10;
            this.txtBuildingNum.Text = "Building#";
            this.txtBuildingNum.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtBuildingNum.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtBuildingNum.Leave += new System.EventHandler(this.txtBuildingNum_Leave);
            this.txtBuildingNum.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtBuildingNum.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // txtFloor
            // 
            this.txtFloor.BackColor = System.Drawing.Color.White;
            this.txtFloor.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtFloor.ForeColor = System.Drawing.Color.Gray;
            this.txtFloor.Location = new System.Drawing.Point(241, 90);
            this.txtFloor.Margin = new System.Windows.Forms.Padding(4);
            this.txtFloor.Name = "txtFloor";
            this.txtFloor.Size = new System.Drawing.Size(99, 21);
            this.txtFloor.TabIndex = 12;
            this.txtFloor.Text = "Floor";
            this.txtFloor.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtFloor.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtFloor.Leave += new System.EventHandler(this.txtFloor_Leave);
            this.txtFloor.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtFloor.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // txtAddressLine1
            // 
            this.txtAddressLine1.BackColor = System.Drawing.Color.White;
            this.txtAddressLine1.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtAddressLine1.ForeColor = System.Drawing.Color.Gray;
            this.txtAddressLine1.Location = new System.Drawing.Point(516, 66);
            this.txtAddressLine1.Margin = new System.Windows.Forms.Padding(4);
            this.txtAddressLine1.Multiline = true;
            this.txtAddressLine1.Name = "txtAddressLine1";
            this.txtAddressLine1.Size = new System.Drawing.Size(258, 42);
            this.txtAddressLine1.TabIndex = 17;
            this.txtAddressLine1.Text = "Address Line 1";
            this.txtAddressLine1.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtAddressLine1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtAddressLine1.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.txtAddressLine1.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtAddressLine1.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.txtStreetDirection);
            this.panel2.Controls.Add(this.radioDirBefore);
            this.panel2.Controls.Add(this.radioDirAfter);
            this.panel2.Location = new System.Drawing.Point(353, 66);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(138, 64);
            this.panel2.TabIndex = 6;
            // 
            // panel4
            // 
            this.panel4.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(74)))), ((int)(((byte)(80)))), ((int)(((byte)(113)))));
            this.panel4.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(74)))), ((int)(((byte)(80)))), ((int)(((byte)(113)))));
            this.panel4.Location = new System.Drawing.Point(498, 68);
            this.panel4.Margin = new System.Windows.Forms.Padding(4);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(1, 82);
            this.panel4.TabIndex = 7;
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(403, 199);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 36);
            this.btnCancel.TabIndex = 22;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(294, 199);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 36);
            this.btnSave.TabIndex = 21;
            this.btnSave.Text = "Save";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            this.btnSave.Leave += new System.EventHandler(this.btnSave_Leave);
            // 
            // txtAddressLine2
            // 
            this.txtAddressLine2.BackColor = System.Drawing.Color.White;
            this.txtAddressLine2.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtAddressLine2.ForeColor = System.Drawing.Color.Gray;
            this.txtAddressLine2.Location = new System.Drawing.Point(516, 109);
            this.txtAddressLine2.Margin = new System.Windows.Forms.Padding(4);
            this.txtAddressLine2.Name = "txtAddressLine2";
            this.txtAddressLine2.Size = new System.Drawing.Size(258, 21);
            this.txtAddressLine2.TabIndex = 18;
            this.txtAddressLine2.Text = "Address Line 2";
            this.txtAddressLine2.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtAddressLine2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtAddressLine2.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.txtAddressLine2.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtAddressLine2.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // txtAddressLine3
            // 
            this.txtAddressLine3.BackColor = System.Drawing.Color.White;
            this.txtAddressLine3.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtAddressLine3.ForeColor = System.Drawing.Color.Gray;
            this.txtAddressLine3.Location = new System.Drawing.Point(516, 131);
            this.txtAddressLine3.Margin = new System.Windows.Forms.Padding(4);
            this.txtAddressLine3.Name = "txtAddressLine3";
            this.txtAddressLine3.Size = new System.Drawing.Size(258, 21);
            this.txtAddressLine3.TabIndex = 19;
            this.txtAddressLine3.Text = "Address Line 3";
            this.txtAddressLine3.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtAddressLine3.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtAddressLine3.Leave += new System.EventHandler(this.txtAddressLine3_Leave);
            this.txtAddressLine3.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtAddressLine3.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // txtCountry
            // 
            this.txtCountry.BackColor = System.Drawing.Color.White;
            this.txtCountry.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtCountry.ForeColor = System.Drawing.Color.Gray;
            this.txtCountry.Location = new System.Drawing.Point(497, 163);
            this.txtCountry.Margin = new System.Windows.Forms.Padding(4);
            this.txtCountry.Name = "txtCountry";
            this.txtCountry.Size = new System.Drawing.Size(88, 21);
            this.txtCountry.TabIndex = 16;
            this.txtCountry.Text = "Country";
            this.txtCountry.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtCountry.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtCountry.Leave += new System.EventHandler(this.txtCountry_Leave);
            this.txtCountry.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtCountry.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Font = new System.Drawing.Font("Calisto MT", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(-2, 45);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(87, 17);
            this.label1.TabIndex = 26;
            this.label1.Text = "Address";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(235)))), ((int)(((byte)(242)))));
            this.panel3.Controls.Add(this.txtDescription);
            this.panel3.Controls.Add(this.txtLocationName);
            this.panel3.Controls.Add(this.txtGPSCoordinates);
            this.panel3.Location = new System.Drawing.Point(-2, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(786, 59);
            this.panel3.TabIndex = 0;
            // 
            // LocationDetailsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(784, 247);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.txtCountry);
            this.Controls.Add(this.txtAddressLine3);
            this.Controls.Add(this.txtAddressLine2);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.panel4);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.txtAddressLine1);
            this.Controls.Add(this.txtFloor);
            this.Controls.Add(this.txtBuildingNum);
            this.Controls.Add(this.txtPostalCode);
            this.Controls.Add(this.txtStateProvince);
            this.Controls.Add(this.txtCity);
            this.Controls.Add(this.txtPOBox);
            this.Controls.Add(this.txtAptSuite);
            this.Controls.Add(this.txtStreetType);
            this.Controls.Add(this.txtStreetName);
            this.Controls.Add(this.txtHouseNum);
            this.Font = new System.Drawing.Font("Calisto MT", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LocationDetailsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Location / Address";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.AddressDetailsForm_Load);
            this.LocationChanged += new System.EventHandler(this.LocationDetailsForm_LocationChanged);
            this.SizeChanged += new System.EventHandler(this.LocationDetailsForm_SizeChanged);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        public System.Windows.Forms.TextBox txtLocationName;
        public System.Windows.Forms.TextBox txtDescription;
        public System.Windows.Forms.TextBox txtGPSCoordinates;
        private System.Windows.Forms.Panel panel1;
        public System.Windows.Forms.TextBox txtHouseNum;
        public System.Windows.Forms.TextBox txtStreetName;
        public System.Windows.Forms.TextBox txtStreetType;
        public System.Windows.Forms.TextBox txtStreetDirection;
        private System.Windows.Forms.RadioButton radioDirBefore;
        private System.Windows.Forms.RadioButton radioDirAfter;
        public System.Windows.Forms.TextBox txtAptSuite;
        public System.Windows.Forms.TextBox txtPOBox;
        public System.Windows.Forms.TextBox txtCity;
        public System.Windows.Forms.TextBox txtStateProvince;
        public System.Windows.Forms.TextBox txtPostalCode;
        public System.Windows.Forms.TextBox txtBuildingNum;
        public System.Windows.Forms.TextBox txtFloor;
        public System.Windows.Forms.TextBox txtAddressLine1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnSave;
        public System.Windows.Forms.TextBox txtAddressLine2;
        public System.Windows.Forms.TextBox txtAddressLine3;
        public System.Windows.Forms.TextBox txtCountry;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel panel3;
    }
}
