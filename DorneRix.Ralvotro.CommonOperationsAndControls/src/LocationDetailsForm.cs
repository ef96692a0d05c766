using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.WCFSharedContracts;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public partial class LocationDetailsForm : Form
    {
        #region Text Boxes
        /// <summary>
        /// Each constant is the same text the designer gives its box, because placeholder detection
        /// compares Text with these strings. If one side changes without the other, the placeholder
        /// is treated as real input and is saved.
        /// </summary>
        private const string LocationNameLabel = "Location Name";
        private const string LocationDescrLabel = "Location Description";
        private const string GpsCoordinateLabel = "GPS Coordinates";
        private const string HouseNumLabel = "House Num";
        private const string StreetNameLabel = "Street Name";
        private const string StreetTypeLabel = "Street Type";
        private const string AptSuiteLabel = "Apt/Suite#";
        private const string BuildingNumLabel = "Building#";
        private const string POBoxLabel = "PO Box#";
        private const string FloorLabel = "Floor";
        private const string StreetDirectionLabel = "Street Direction";
        private const string CityLabel = "City";
        private const string StateLabel = "State/Province";
        private const string PostalCodeLabel = "Postal Code";
        private const string CountryLabel = "Country";
        private const string AddressLine1Label = "Address Line 1";
        private const string AddressLine2Label = "Address Line 2";
        private const string AddressLine3Label = "Address Line 3";
        #endregion
        /// <summary>
        /// A null editItem means create mode, and Save then builds a new item under parentItem.
        /// itemsListControl receives the new item, or is asked to refresh the edited one.
        /// </summary>
        private IDataAccess dataAccess;
        private InfoObjectRalvotro editItem;
        private InfoObjectRalvotro parentItem;
        private ItemsListControl itemsListControl;
        /// <summary>
        /// PopulateControls reads editItem only once, in the Load handler. Setting this after the
        /// form has loaded changes what Save writes to, but not what the boxes show.
        /// </summary>
        public InfoObjectRalvotro EditItem
        {
            get { return editItem; }
            set{ editItem = value; }
        }
        /// <summary>
        /// InitializeComponent must run first, since it creates every control that the handlers and
        /// PopulateControls touch.
        /// </summary>
        public LocationDetailsForm(IDataAccess setDataAccess, InfoObjectRalvotro setEditItem, InfoObjectRalvotro setParentItem, ItemsListControl setItemsListControl)
        {
            InitializeComponent();
            this.dataAccess = setDataAccess;
            editItem = setEditItem;
            parentItem = setParentItem;
            itemsListControl = setItemsListControl;
        }
        /// <summary>
        /// Filling happens on Load rather than in the constructor, so the designer text has already
        /// been set and can serve as the fallback placeholder.
        /// </summary>
        private void AddressDetailsForm_Load(object sender, EventArgs e)
        {
            this.PopulateControls();
        }
        #region Populate, Focus, and Text Control Label Management
        private void PopulateControls()
        {
            // If editItem is not a LocationItem, the cast throws InvalidCastException. A null
            // editItem stays null, the block is skipped, and every box keeps its designer
            // placeholder.
            var locItem = (LocationItem)this.editItem;
            if (locItem != null)
            {
                // The name is copied only when it is non-empty; otherwise the designer placeholder
                // is left as it is.
                if (!string.IsNullOrEmpty(locItem.AltLocationName))
                {
                    this.txtLocationName.Text = locItem.AltLocationName;
                    TextControlLeave(txtLocationName, LocationNameLabel);
                }
                // Each remaining field is assigned and then passed through TextControlLeave. A
                // null or empty value becomes the gray italic label, and any other value turns
                // blue regular. For example, a null Description is shown as "Location Description"
                // in gray.
                this.txtDescription.Text = locItem.Description;
                TextControlLeave(txtDescription, LocationDescrLabel);
                this.txtGPSCoordinates.Text = locItem.GPSCoordinates;
                TextControlLeave(txtGPSCoordinates, GpsCoordinateLabel);
                this.txtHouseNum.Text = locItem.HouseNum;
                TextControlLeave(txtHouseNum, HouseNumLabel);
                this.txtStreetName.Text = locItem.StreetName;
                TextControlLeave(txtStreetName, StreetNameLabel);
                this.txtStreetType.Text = locItem.StreetType;
                TextControlLeave(txtStreetType, StreetTypeLabel);
                this.txtStreetDirection.Text = locItem.StreetDirection;
                TextControlLeave(txtStreetDirection, StreetDirectionLabel);
                if (locItem.DirectionBeforeAfterStreet == true)
                {
                    this.radioDirBefore.Checked = true;
                    this.radioDirAfter.Checked = false;
                }
                else
                {
                    this.radioDirBefore.Checked = false;
                    this.radioDirAfter.Checked = true;
                }
                this.txtAptSuite.Text = locItem.AptSuite;
                TextControlLeave(txtAptSuite, AptSuiteLabel);
                this.txtBuildingNum.Text = locItem.Building;
                TextControlLeave(txtBuildingNum, BuildingNumLabel);
                this.txtPOBox.Text = locItem.POBox;
                TextControlLeave(txtPOBox, POBoxLabel);
                this.txtFloor.Text = locItem.Floor;
                TextControlLeave(txtFloor, FloorLabel);
                this.txtAddressLine1.Text = locItem.AddressLine1;
                TextControlLeave(txtAddressLine1, AddressLine1Label);
                this.txtAddressLine2.Text = locItem.AddressLine2;
                TextControlLeave(txtAddressLine2, AddressLine2Label);
                this.txtAddressLine3.Text = locItem.AddressLine3;
                TextControlLeave(txtAddressLine3, AddressLine3Label);
                this.txtCity.Text = locItem.City;
                TextControlLeave(txtCity, CityLabel);
                // Only StateAbbrev and CountryCode are shown here. An item saved with only a
                // CountryName shows the Country placeholder.
                this.txtStateProvince.Text = locItem.StateAbbrev;
                TextControlLeave(txtStateProvince, StateLabel);
                this.txtPostalCode.Text = locItem.PostalCode;
                TextControlLeave(txtPostalCode, PostalCodeLabel);
                this.txtCountry.Text = locItem.CountryCode;
                TextControlLeave(txtCountry, CountryLabel);
            }
        }
        /// <summary>
        /// For a non-empty value, this shows the value in blue regular text. For an empty value, it
        /// shows the box's label from GetSenderTextBoxLabel in gray italic.
        /// </summary>
        private void SetTextControlValue(TextBox textBox, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                textBox.Text = value;
                textBox.Font = new System.Drawing.Font(textBox.Font.FontFamily, textBox.Font.Size, FontStyle.Regular);
                textBox.ForeColor = System.Drawing.Color.Blue;
            }
            else
            {
                textBox.Text = GetSenderTextBoxLabel(textBox);
                textBox.ForeColor = System.Drawing.Color.Gray;
                textBox.Font = new System.Drawing.Font(textBox.Font.FontFamily, textBox.Font.Size, FontStyle.Italic);
            }
        }
        /// <summary>
        /// When the box holds its placeholder, this clears it and sets the typing style, so input
        /// does not start after the label. A real value stays selected, so typing replaces it. The
        /// Focus call means that hovering with the mouse also moves focus, which fires Leave on the
        /// box that had focus before.
        /// </summary>
        private void TextControlEnter(TextBox textBox, string controlLabel)
        {
            textBox.Focus();
            textBox.SelectAll();
            if (textBox.Text == controlLabel)
            {
                textBox.Text = string.Empty;
                textBox.Font = new System.Drawing.Font(textBox.Font.FontFamily, textBox.Font.Size, FontStyle.Regular);
                textBox.ForeColor = System.Drawing.Color.Blue;
            }
            textBox.BackColor = GlobalFormOperations.TextBoxFieldEnterColor;
        }
        /// <summary>
        /// Two steps run in order. First, an empty box gets its label in gray italic. Then any text
        /// other than the label is styled blue regular. So "" becomes "Street Name" in gray, while
        /// "Oak" stays and turns blue. Text that is typed exactly equal to the label is treated as
        /// the placeholder.
        /// </summary>
        private void TextControlLeave(TextBox textBox, string controlLabel)
        {
            if (string.IsNullOrEmpty(textBox.Text))
            { // Put Label in place
                textBox.Text = controlLabel;
                textBox.ForeColor = System.Drawing.Color.Gray;
                textBox.Font = new System.Drawing.Font(textBox.Font.FontFamily, textBox.Font.Size, FontStyle.Italic);
            }
            if (textBox.Text != controlLabel)
            { // Set value
                textBox.Font = new System.Drawing.Font(textBox.Font.FontFamily, textBox.Font.Size, FontStyle.Regular);
                textBox.ForeColor = System.Drawing.Color.Blue;
            }
            textBox.BackColor = System.Drawing.Color.White;
        }
        #endregion
        #region Generic / TextBox Event Handling
        /// <summary>
        /// This maps a box's Name to its placeholder label for the 18 address and location boxes.
        /// Any other control returns null.
        /// </summary>
        private string GetSenderTextBoxLabel(TextBox senderTextBox)
        {
            switch (senderTextBox.Name)
            {
                case nameof(txtLocationName):
                    return LocationNameLabel;
                case nameof(txtDescription):
                    return LocationDescrLabel;
                case nameof(txtGPSCoordinates):
                    return GpsCoordinateLabel;
                case nameof(txtHouseNum):
                    return HouseNumLabel;
                case nameof(txtStreetName):
                    return StreetNameLabel;
                case nameof(txtStreetType):
                    return StreetTypeLabel;
                case nameof(txtAptSuite):
                    return AptSuiteLabel;
                case nameof(txtBuildingNum):
                    return BuildingNumLabel;
                case nameof(txtPOBox):
                    return POBoxLabel;
                case nameof(txtFloor):
                    return FloorLabel;
                case nameof(txtStreetDirection):
                    return StreetDirectionLabel;
                case nameof(txtCity):
                    return CityLabel;
                case nameof(txtStateProvince):
                    return StateLabel;
                case nameof(txtPostalCode):
                    return PostalCodeLabel;
                case nameof(txtCountry):
                    return CountryLabel;
                case nameof(txtAddressLine1):
                    return AddressLine1Label;
                case nameof(txtAddressLine2):
                    return AddressLine2Label;
                case nameof(txtAddressLine3):
                    return AddressLine3Label;
                default:
                    return null;
            }
        }
        /// <summary>
        /// Focus entering a box clears its placeholder and highlights it.
        /// </summary>
        private void txtTextBoxGeneric_Enter(object sender, EventArgs e)
        {
            TextControlEnter((TextBox)sender, GetSenderTextBoxLabel((TextBox)sender));
        }
        /// <summary>
        /// Hovering runs the same routine as focus entering, so passing the mouse over a box clears
        /// its placeholder and takes focus.
        /// </summary>
        private void txtTextBoxGeneric_MouseEnter(object sender, EventArgs e)
        {
            TextControlEnter((TextBox)sender, GetSenderTextBoxLabel((TextBox)sender));
        }
        /// <summary>
        /// When focus leaves, the placeholder is restored if the box is empty, and the box is
        /// styled and set back to a white background.
        /// </summary>
        private void txtTextBoxGeneric_Leave(object sender, EventArgs e)
        {
            var senderControl = (TextBox)sender;
            this.TextControlLeave(senderControl, GetSenderTextBoxLabel((TextBox)sender));
        }
        /// <summary>
        /// When the mouse leaves, the same routine runs as when focus leaves.
        /// </summary>
        private void txtTextBoxGeneric_MouseLeave(object sender, EventArgs e)
        {
            var senderControl = (TextBox)sender;
            this.TextControlLeave(senderControl, GetSenderTextBoxLabel((TextBox)sender));
        }
        /// <summary>
        /// KeyDown fires before the character is inserted. Clearing a lingering placeholder here
        /// keeps the key from being appended to the label text.
        /// </summary>
        private void txtTextBoxGeneric_KeyDown(object sender, KeyEventArgs e)
        {
            var senderControl = ((TextBox)sender);
            if (GetSenderTextBoxLabel(senderControl) == senderControl.Text)
            {
                TextControlEnter((TextBox)sender, GetSenderTextBoxLabel((TextBox)sender));
            }
            if (e.KeyCode == Keys.Return)
            {
                this.Save();
            }
        }
        #endregion
        #region  Action Methods
        private void Save()
        {
            // Placeholders are blanked first, so neither branch below stores label text such as
            // "City" as data.
            this.RemoveLabels();
            if (this.editItem == null)
            {
                string locationName = string.Empty;
                if (string.IsNullOrEmpty(this.txtAddressLine1.Text))
                {
                    locationName = this.txtLocationName.Text;
                }
                else
                {
                    locationName = FormLocationNameFromAddress();
                }
                // The new item is created under parentItem. Its AltLocationName always receives
                // the name box text, even when the name passed in was built from the address.
                var locItem = this.dataAccess.CreateNewLocationItem(locationName, this.parentItem, true);
                locItem.AltLocationName = this.txtLocationName.Text;
                // This takes the relation at index 1 of the new item's Relations, removes it, and
                // re-attaches its Target through AssociateObject after the item has been added.
                // Each ToList call builds a fresh list, and both pick index 1. Fewer than two
                // relations would make the index throw ArgumentOutOfRangeException.
                var relationToRemove = locItem.Relations.ToList()[1];
                locItem.Relations.Remove(locItem.Relations.ToList()[1]);
                locItem.AddressLine1 = this.txtAddressLine1.Text;
                locItem.AddressLine2 = this.txtAddressLine2.Text;
                locItem.AddressLine3 = this.txtAddressLine3.Text;
                locItem.AptSuite = this.txtAptSuite.Text;
                locItem.Description = this.txtDescription.Text;
                locItem.Floor = this.txtFloor.Text;
                locItem.GPSCoordinates = this.txtGPSCoordinates.Text;
                locItem.HouseNum = this.txtHouseNum.Text;
                locItem.Building = this.txtBuildingNum.Text;
                locItem.POBox = this.txtPOBox.Text;
                locItem.City = this.txtCity.Text;
                locItem.PostalCode = this.txtPostalCode.Text;
                locItem.StateAbbrev = this.txtStateProvince.Text;
                // On this path the state text fills both the abbreviation and the full name. The
                // edit path writes only StateAbbrev.
                locItem.StateProvFullName = this.txtStateProvince.Text;
                locItem.StreetDirection = this.txtStreetDirection.Text;
                locItem.StreetName = this.txtStreetName.Text;
                locItem.StreetType = this.txtStreetType.Text;
                // As on the edit path, up to 3 characters are a country code and longer text a
                // country name.
                if (this.txtCountry.Text.Length < 4)
                {
                    locItem.CountryCode = this.txtCountry.Text;
                }
                else
                {
                    locItem.CountryName = this.txtCountry.Text;
                }
                // The order is add, then associate with the saved relation target, then show in
                // the list. AssociateObject receives an item that has already been added.
                dataAccess.AddInfoObject(locItem);
                dataAccess.AssociateObject(locItem, relationToRemove.Target, false, true, false, true);
                this.itemsListControl.AddInfoObjectToControl(locItem, false);
            }
            else
            {
                UpdateEditItemProperties();
                this.dataAccess.UpdateInfoObject(this.editItem, ToDoDeadlineTypes.None, true, false, false, true);
                this.itemsListControl.RefreshObjectInView(this.editItem);
            }
            // Both paths close the form without setting DialogResult.
            this.Close();
        }
        private string FormLocationNameFromAddress()
        {
            string locationName = this.txtAddressLine1.Text;
            if (!string.IsNullOrEmpty(this.txtAddressLine2.Text))
            {
                locationName = locationName + " " + this.txtAddressLine2.Text;
            }
            if (!string.IsNullOrEmpty(this.txtAddressLine3.Text))
            {
                locationName = locationName + " " + this.txtAddressLine3.Text;
            }
            if (!string.IsNullOrEmpty(this.txtCity.Text))
            {
                locationName = locationName + " " + this.txtCity.Text;
            }
            if (!string.IsNullOrEmpty(this.txtStateProvince.Text))
            {
                locationName = locationName + " " + this.txtStateProvince.Text;
            }
            if (!string.IsNullOrEmpty(this.txtPostalCode.Text))
            {
                locationName = locationName + " " + this.txtPostalCode.Text;
            }
            if (!string.IsNullOrEmpty(this.txtCountry.Text))
            {
                locationName = locationName + " " + this.txtCountry.Text;
            }
            return locationName;
        }
        /// <summary>
        /// Save calls RemoveLabels before this method, so every box still at its placeholder is
        /// empty here. Each comparison with the label then passes, and the field is written as an
        /// empty string.
        /// </summary>
        private void UpdateEditItemProperties()
        {
            var loc = (LocationItem)this.editItem;
            if (txtLocationName.Text != this.GetSenderTextBoxLabel(txtLocationName))
            {
                loc.AltLocationName = txtLocationName.Text;
                if(!string.IsNullOrEmpty(txtLocationName.Text) && (string.IsNullOrEmpty(txtAddressLine1.Text) || txtAddressLine1.Text == AddressLine1Label))
                {
                    loc.CurrentValue = txtLocationName.Text;
                }
            }
            if (txtDescription.Text != this.GetSenderTextBoxLabel(txtDescription))
            {
                loc.Description = txtDescription.Text;
            }
            if (txtGPSCoordinates.Text != this.GetSenderTextBoxLabel(txtGPSCoordinates))
            {
                loc.GPSCoordinates = txtGPSCoordinates.Text;
            }
            if (txtHouseNum.Text != this.GetSenderTextBoxLabel(txtHouseNum))
            {
                loc.HouseNum = txtHouseNum.Text;
            }
            if (txtStreetName.Text != this.GetSenderTextBoxLabel(txtStreetName))
            {
                loc.StreetName = txtStreetName.Text;
            }
            if (txtStreetType.Text != this.GetSenderTextBoxLabel(txtStreetType))
            {
                loc.StreetType = txtStreetType.Text;
            }
            if (txtStreetDirection.Text != this.GetSenderTextBoxLabel(txtStreetDirection))
            {
                loc.StreetDirection = txtStreetDirection.Text;
            }
            if (txtAptSuite.Text != this.GetSenderTextBoxLabel(txtAptSuite))
            {
                loc.AptSuite = txtAptSuite.Text;
            }
            if (txtBuildingNum.Text != this.GetSenderTextBoxLabel(txtBuildingNum))
            {
                loc.Building = txtBuildingNum.Text;
            }
            if (txtPOBox.Text != this.GetSenderTextBoxLabel(txtPOBox))
            {
                loc.POBox = txtPOBox.Text;
            }
            if (txtFloor.Text != this.GetSenderTextBoxLabel(txtFloor))
            {
                loc.Floor = txtFloor.Text;
            }
            if (txtAddressLine1.Text != this.GetSenderTextBoxLabel(txtAddressLine1))
            {
                loc.AddressLine1 = txtAddressLine1.Text;
                if (string.IsNullOrEmpty(txtLocationName.Text) || txtLocationName.Text == LocationNameLabel)
                {
                    loc.CurrentValue = FormLocationNameFromAddress();
                }
            }
            if (txtAddressLine2.Text != this.GetSenderTextBoxLabel(txtAddressLine2))
            {
                loc.AddressLine2 = txtAddressLine2.Text;
            }
            if (txtAddressLine3.Text != this.GetSenderTextBoxLabel(txtAddressLine3))
            {
                loc.AddressLine3 = txtAddressLine3.Text;
            }
            if (txtCity.Text != this.GetSenderTextBoxLabel(txtCity))
            {
                loc.City = txtCity.Text;
            }
            if (txtStateProvince.Text != this.GetSenderTextBoxLabel(txtStateProvince))
            {
                loc.StateAbbrev = txtStateProvince.Text;
            }
            if (txtPostalCode.Text != this.GetSenderTextBoxLabel(txtPostalCode))
            {
                loc.PostalCode = txtPostalCode.Text;
            }
            if (txtCountry.Text != this.GetSenderTextBoxLabel(txtCountry))
            {
                // Only one of CountryCode or CountryName is written, and the other keeps its
                // previous value. A three-letter entry such as "USA" goes to CountryCode, while
                // "Peru" goes to CountryName.
                if (txtCountry.Text.Length < 4)
                {
                    loc.CountryCode = txtCountry.Text;
                }
                else
                {
                    loc.CountryName = txtCountry.Text;
                }
            }
        }
        /// <summary>
        /// A box whose text equals its label is set to an empty string; its styling is left
        /// unchanged. Save calls this before reading any box, and Save closes the form afterwards.
        /// </summary>
        private void RemoveLabels()
        {
            if (this.txtLocationName.Text == this.GetSenderTextBoxLabel(this.txtLocationName))
            {
                this.txtLocationName.Text = string.Empty;
            }
            if (this.txtDescription.Text == this.GetSenderTextBoxLabel(this.txtDescription))
            {
                this.txtDescription.Text = string.Empty;
            }
            if (this.txtGPSCoordinates.Text == this.GetSenderTextBoxLabel(this.txtGPSCoordinates))
            {
                this.txtGPSCoordinates.Text = string.Empty;
            }
            if (this.txtHouseNum.Text == this.GetSenderTextBoxLabel(this.txtHouseNum))
            {
                this.txtHouseNum.Text = string.Empty;
            }
            if (this.txtStreetName.Text == this.GetSenderTextBoxLabel(this.txtStreetName))
            {
                this.txtStreetName.Text = string.Empty;
            }
            if (this.txtStreetType.Text == this.GetSenderTextBoxLabel(this.txtStreetType))
            {
                this.txtStreetType.Text = string.Empty;
            }
            if (this.txtStreetDirection.Text == this.GetSenderTextBoxLabel(this.txtStreetDirection))
            {
                this.txtStreetDirection.Text = string.Empty;
            }
            if (this.txtAptSuite.Text == this.GetSenderTextBoxLabel(this.txtAptSuite))
            {
                this.txtAptSuite.Text = string.Empty;
            }
            if (this.txtBuildingNum.Text == this.GetSenderTextBoxLabel(this.txtBuildingNum))
            {
                this.txtBuildingNum.Text = string.Empty;
            }
            if (this.txtPOBox.Text == this.GetSenderTextBoxLabel(this.txtPOBox))
            {
                this.txtPOBox.Text = string.Empty;
            }
            if (this.txtFloor.Text == this.GetSenderTextBoxLabel(this.txtFloor))
            {
                this.txtFloor.Text = string.Empty;
            }
            if (this.txtAddressLine1.Text == this.GetSenderTextBoxLabel(this.txtAddressLine1))
            {
                this.txtAddressLine1.Text = string.Empty;
            }
            if (this.txtAddressLine2.Text == this.GetSenderTextBoxLabel(this.txtAddressLine2))
            {
                this.txtAddressLine2.Text = string.Empty;
            }
            if (this.txtAddressLine3.Text == this.GetSenderTextBoxLabel(this.txtAddressLine3))
            {
                this.txtAddressLine3.Text = string.Empty;
            }
            if (this.txtCity.Text == this.GetSenderTextBoxLabel(this.txtCity))
            {
                this.txtCity.Text = string.Empty;
            }
            if (this.txtStateProvince.Text == this.GetSenderTextBoxLabel(this.txtStateProvince))
            {
                this.txtStateProvince.Text = string.Empty;
            }
            if (this.txtPostalCode.Text == this.GetSenderTextBoxLabel(this.txtPostalCode))
            {
                this.txtPostalCode.Text = string.Empty;
            }
            if (this.txtCountry.Text == this.GetSenderTextBoxLabel(this.txtCountry))
            {
                this.txtCountry.Text = string.Empty;
            }
        }
        #endregion
        #region Control and Form Event Handling
        /// <summary>
        /// The Save button runs the same routine as pressing Return in a box.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            this.Save();
        }
        /// <summary>
        /// Sets DialogResult to Cancel and does nothing else. On a form shown with ShowDialog,
        /// setting DialogResult closes it; nothing is written.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }
        private void txtHouseNum_Leave(object sender, EventArgs e)
        {
            if (this.txtHouseNum.Text != HouseNumLabel)
            {
                this.FormAddressLines();
            }
            this.txtTextBoxGeneric_Leave(sender, e);
        }
        private void txtStreetName_Leave(object sender, EventArgs e)
        {
            if (this.txtStreetName.Text != StreetNameLabel)
            {
                this.txtStreetName.Text = StringTransformation.ToProperTitleCase(this.txtStreetName.Text);
                this.FormAddressLines();
            }
            this.txtTextBoxGeneric_Leave(sender, e);
        }
        private void txtStreetType_Leave(object sender, EventArgs e)
        {
            if (this.txtStreetType.Text != StreetTypeLabel)
            {
                this.txtStreetType.Text = StringTransformation.ToProperTitleCase(this.txtStreetType.Text);
                this.FormAddressLines();
            }
            this.txtTextBoxGeneric_Leave(sender, e);
        }
        private void txtAptSuite_Leave(object sender, EventArgs e)
        {
            this.FormAddressLines();
            this.txtTextBoxGeneric_Leave(sender, e);
        }
        private void txtBuildingNum_Leave(object sender, EventArgs e)
        {
            this.FormAddressLines();
            this.txtTextBoxGeneric_Leave(sender, e);
        }
        private void txtPOBox_Leave(object sender, EventArgs e)
        {
            this.FormAddressLines();
            this.txtTextBoxGeneric_Leave(sender, e);
        }
        private void txtFloor_Leave(object sender, EventArgs e)
        {
            this.FormAddressLines();
            this.txtTextBoxGeneric_Leave(sender, e);
        }
        private void txtStreetDirection_Leave(object sender, EventArgs e)
        {
            if (this.txtStreetDirection.Text != StreetDirectionLabel)
            {
                this.txtStreetDirection.Text = this.txtStreetDirection.Text.ToUpperInvariant();
                this.FormAddressLines();
            }
            this.txtTextBoxGeneric_Leave(sender, e);
        }
        private void radioDirBefore_CheckedChanged(object sender, EventArgs e)
        {
            this.FormAddressLines();
        }
        private void radioDirAfter_CheckedChanged(object sender, EventArgs e)
        {
            this.FormAddressLines();
        }
        private void FormAddressLines()
        {
            var houseNum = this.txtHouseNum.Text.Replace(HouseNumLabel, string.Empty);
            var streetDirection = this.txtStreetDirection.Text.Replace(StreetDirectionLabel, string.Empty);
            var streetName = this.txtStreetName.Text.Replace(StreetNameLabel, string.Empty);
            var streetType = this.txtStreetType.Text.Replace(StreetTypeLabel, string.Empty);
            if (!string.IsNullOrEmpty(this.txtHouseNum.Text) && this.txtHouseNum.Text != HouseNumLabel)
            {
                this.txtAddressLine1.Text = houseNum + " ";
                if (!string.IsNullOrEmpty(streetDirection))
                {
                    if (this.radioDirBefore.Checked)
                    {
                        this.txtAddressLine1.Text += streetDirection + " " + streetName + " " + streetType;
                    }
                    else if (this.radioDirAfter.Checked)
                    {
                        this.txtAddressLine1.Text += streetName + " " + streetType + " " + streetDirection;
                    }
                }
                else
                {
                    this.txtAddressLine1.Text += streetName + " " + streetType;
                }
            }
        }
        private void txtAddressLine3_Leave(object sender, EventArgs e)
        {
            this.txtTextBoxGeneric_Leave(sender, e);
            this.txtCity.Focus();
        }
        /// <summary>
        /// Country entries longer than three characters are title-cased, and shorter ones are
        /// upper-cased. So "usa" becomes "USA" and "peru" becomes "Peru", matching the length split
        /// Save uses between code and name. Focus then moves to Save.
        /// </summary>
        private void txtCountry_Leave(object sender, EventArgs e)
        {
            if (this.txtCountry.Text != CountryLabel)
            {
                if (this.txtCountry.Text.Length > 3)
                {
                    this.txtCountry.Text = StringTransformation.ToProperTitleCase(this.txtCountry.Text);
                }
                else
                {
                    this.txtCountry.Text = this.txtCountry.Text.ToUpperInvariant();
                }
            }
            this.txtTextBoxGeneric_Leave(sender, e);
            this.btnSave.Focus();
        }
        private void btnSave_Leave(object sender, EventArgs e)
        {
            this.txtAddressLine1.Focus();
        }
        /// <summary>
        /// The city is title-cased unless the box still shows its placeholder.
        /// </summary>
        private void txtCity_Leave(object sender, EventArgs e)
        {
            if (this.txtCity.Text != CityLabel)
            {
                this.txtCity.Text = StringTransformation.ToProperTitleCase(this.txtCity.Text);
            }
            this.txtTextBoxGeneric_Leave(sender, e);
        }
        /// <summary>
        /// The cut-off here is two characters, not three as for Country. "ny" becomes "NY", while
        /// "ohio" becomes "Ohio".
        /// </summary>
        private void txtStateProvince_Leave(object sender, EventArgs e)
        {
            if (this.txtStateProvince.Text != StateLabel)
            {
                if (this.txtStateProvince.Text.Length > 2)
                {
                    this.txtStateProvince.Text = StringTransformation.ToProperTitleCase(this.txtStateProvince.Text);
                }
                else
                {
                    this.txtStateProvince.Text = this.txtStateProvince.Text.ToUpperInvariant();
                }
            }
            this.txtTextBoxGeneric_Leave(sender, e);
        }
        #endregion
        /// <summary>
        /// Moving the form sets the shared FormWasMoved flag on the GlobalMouseHandler singleton.
        /// </summary>
        private void LocationDetailsForm_LocationChanged(object sender, EventArgs e)
        {
            GlobalMouseHandler.Instance.FormWasMoved = true;
        }

        /// <summary>
        /// Resizing the form sets the same shared flag as moving it does.
        /// </summary>
        private void LocationDetailsForm_SizeChanged(object sender, EventArgs e)
        {
            GlobalMouseHandler.Instance.FormWasMoved = true;
        }
    }
}
