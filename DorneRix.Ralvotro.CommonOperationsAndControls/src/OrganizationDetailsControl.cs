/*
 * A WinForms control shows an organization item's fields in eight text boxes and writes edits back
 * through a data access object. An empty box shows its label as a gray italic placeholder, which
 * turns into blue regular text when the box is entered. Leaving a box or pressing Return calls
 * UpdateItem. UpdateItem copies every box that does not show its placeholder into the item. It
 * then either updates an item that is already stored and runs the list refresh callback, or calls
 * Save to add a new item. StartNewOrganization or ShowDetailForInfoObject must set the item before
 * any box is left or Return is pressed, because the update path uses that item directly.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public partial class OrganizationDetailsControl : UserControl, Interfaces.Data.IDataDetailControl
    {
        #region Constants

        /// <summary>
        /// These are the placeholder texts. They match the designer's initial Text values, and
        /// comparing a box's text against them decides whether the box holds real input.
        /// </summary>
        private const string OrgNameLabel = "Organization Name";
        private const string DBANameLabel = "Doing Business As Name";
        private const string EmployerIdLabel = "Emp Id Num";
        private const string EmpCountLabel = "Emp Count";
        private const string CompCountLabel = "Comp Count";
        private const string IndCode1Label = "Ind Code 1";
        private const string IndCode2Label = "Ind Code 2";
        private const string IndCode3Label = "Ind Code 3";

        #endregion Constants

        #region Privates

        /// <summary>
        /// This is the item a newly added organization is related to in Save; when it is null, no
        /// relation is added.
        /// </summary>
        private InfoObjectRalvotro parentRelatedTo;
        private OrganizationItem organization;
        private IDataAccess dataAccess;
        /// <summary>
        /// This is true only while ShowDetailForInfoObject fills the boxes. While it is set, Enter
        /// records no baseline and UpdateItem writes nothing.
        /// </summary>
        private bool showingDetails;
        /// <summary>
        /// This is cleared when any property is copied or a key other than Return is pressed, and
        /// set after UpdateInfoObject. It stops Return from repeating an update that has already
        /// been stored.
        /// </summary>
        private bool isSaved;

        /// <summary>
        /// This is invoked after an existing item is updated so its list entry can be redrawn; it
        /// may be null, in which case the call is skipped.
        /// </summary>
        private RefreshItemsListControlItemDelegate refreshItemsListControlCallBack;

        #endregion Privates

        #region Public Properties

        public OrganizationItem Organization
        {
            get { return organization; }
        }

        #endregion Public Properties

        #region Privates

        /// <summary>
        /// These hold the text each box had when it was last loaded or entered. UpdateItem compares
        /// against them to skip boxes whose text did not change.
        /// </summary>
        private string origOrgName = string.Empty;
        private string origDBAName = string.Empty;
        private string origEmpId = string.Empty;
        private string origEmpCount = string.Empty;
        private string origCompCount = string.Empty;
        private string origIndCode1 = string.Empty;
        private string origIndCode2 = string.Empty;
        private string origIndCode3 = string.Empty;

        #endregion Privates

        #region Constructor

        /// <summary>
        /// Every save path uses the data access object; the callback may be null.
        /// </summary>
        public OrganizationDetailsControl(IDataAccess setDataAccess, RefreshItemsListControlItemDelegate setRefreshItemsListControlCallBack)
        {
            InitializeComponent();

            dataAccess = setDataAccess;

            refreshItemsListControlCallBack = setRefreshItemsListControlCallBack;
        }

        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// This creates a blank item with an empty current value and remembers the parent. Save
        /// adds the item only once it has a non-empty CurrentValue and an id of 0.
        /// </summary>
        public OrganizationItem StartNewOrganization(InfoObjectRalvotro setParentRelatedTo)
        {
            organization = dataAccess.CreateNewOrganizationItemObject(String.Empty);

            parentRelatedTo = setParentRelatedTo;
            return organization;
        }

        /// <summary>
        /// Moving focus raises the Leave handler of the box being edited, so its text reaches the
        /// item before Save runs. If the name box already has focus, focus goes to the DBA box
        /// instead, because focusing the active box would not raise Leave.
        /// </summary>
        public void SaveOrganization()
        {
            if (this.ActiveControl != txtOrgName)
            {
                txtOrgName.Focus();
            }
            else
            {
                txtDBAName.Focus();
            }

            Save();
        }

        public void Save()
        {
            // Only an item that is not yet stored (id 0) and has a name gets added; otherwise this
            // does nothing.
            if (organization.InfoObjectId == 0 && !string.IsNullOrEmpty(organization.CurrentValue))
            {
                // The first relation's context path is rewritten to carry the current name before
                // the add. Relations must have at least one entry, or indexing [0] throws.
                string contextPath = organization.Relations.ToList()[0].ContextPath;
                contextPath = StringTransformation.ChangeNameInContextPath(organization.CurrentValue,
                                                                               contextPath, false, null);
                organization.Relations.ToList()[0].ContextPath = contextPath;

                dataAccess.AddInfoObject(organization);

                // After the add, work continues on a copy made by ObjectCloning.CopyItem, and
                // later edits go to that copy.
                organization = (OrganizationItem)ObjectCloning.CopyItem(organization);

                if (parentRelatedTo != null)
                {
                    // The relation path is the parent's context path, a backslash, then the name.
                    // For example, parent path P and name Acme give P\Acme.
                    dataAccess.AddRelationUnique(RelationTypes.AdministerServicesRelatedItem, parentRelatedTo.ContextPath + @"\" + organization.CurrentValue, organization, parentRelatedTo.InfoObjectId,
                                                false, true, parentRelatedTo.ContextRelationId,
                                                true, organization.ContextRelationId, true);
                }

            }
        }

        /// <summary>
        /// Non-organization items are ignored. Each box is filled and its loaded value is recorded
        /// as the original. The counts are recorded only when above 0; for example, an employee
        /// count of 0 shows the placeholder and leaves origEmpCount as it was.
        /// </summary>
        public void ShowDetailForInfoObject(InfoObjectRalvotro infoObject, bool calledByPairedControl)
        {
            if (infoObject.IsOrganization)
            {
                showingDetails = true;

                organization = (OrganizationItem) infoObject;

                SetTextControlValue(txtOrgName, organization.OrgName);
                origOrgName = organization.OrgName;

                SetTextControlValue(txtDBAName, organization.DbaName);
                origDBAName = organization.DbaName;

                SetTextControlValue(txtEmpIdNum, organization.EmployerIdNum);
                origEmpId = organization.EmployerIdNum;

                SetTextControlValue(txtEmployeeCount, organization.EmployeeCount.ToString());
                if (organization.EmployeeCount > 0)
                {
                    origEmpCount = organization.EmployeeCount.ToString();
                }
                SetTextControlValue(txtComputerCount, organization.ComputerCount.ToString());
                if (organization.ComputerCount > 0)
                {
                    origCompCount = organization.ComputerCount.ToString();
                }

                SetTextControlValue(txtIndustryCode1, organization.IndustryCode1);
                origIndCode1 = organization.IndustryCode1;

                SetTextControlValue(txtIndustryCode2, organization.IndustryCode2);
                origIndCode2 = organization.IndustryCode2;

                SetTextControlValue(txtIndustryCode3, organization.IndustryCode3);
                origIndCode3 = organization.IndustryCode3;

                showingDetails = false;
            }
        }

        #endregion

        #region Privates
        
        /// <summary>
        /// A real value shows in blue regular text. A null, empty or "0" value shows the box's
        /// placeholder in gray italic, so a zero count displays as its label.
        /// </summary>
        private void SetTextControlValue(TextBox textBox, string value)
        {
            if (!String.IsNullOrEmpty(value) && ((value != "0")))
            {
                textBox.Text = value;
                textBox.Font = new Font(textBox.Font.FontFamily, textBox.Font.Size, FontStyle.Regular);
                textBox.ForeColor = Color.Blue;
            }
            else
            {
                textBox.Text = GetSenderTextBoxLabel(textBox);
                textBox.ForeColor = Color.Gray;
                textBox.Font = new Font(textBox.Font.FontFamily, textBox.Font.Size, FontStyle.Italic);

            }
        }

        private void TextControlEnter(TextBox textBox, string controlLabel)
        {
            textBox.Focus();

            textBox.SelectAll();

            // The text is cleared only while the box still shows its placeholder, so real input
            // stays in place, selected, ready to be typed over.
            if (textBox.Text == controlLabel)
            {
                textBox.Text = String.Empty;
                Font oldFont = textBox.Font;
                textBox.Font = new Font(textBox.Font.FontFamily, textBox.Font.Size, FontStyle.Regular);
                // The replaced font is disposed only after the new one has been assigned.
                oldFont.Dispose();
                textBox.ForeColor = Color.Blue;
            }

            // The highlight color marks the box as active until TextControlLeave resets it to
            // white.
            textBox.BackColor = Color.FromArgb(249, 228, 187);
        }

        private void TextControlLeave(TextBox textBox, string controlLabel)
        {
            // An emptied box gets its placeholder back in gray italic; any other text is left
            // unchanged.
            if (String.IsNullOrEmpty(textBox.Text))
            {
                textBox.Text = controlLabel;
                textBox.ForeColor = Color.Gray;
                Font oldFont = textBox.Font;
                textBox.Font = new Font(textBox.Font.FontFamily, textBox.Font.Size, FontStyle.Italic);
                oldFont.Dispose();

            }
            textBox.BackColor = Color.White;
        }

        /// <summary>
        /// This maps a box to its placeholder by the box's Name; a name not listed yields null.
        /// </summary>
        private string GetSenderTextBoxLabel(TextBox senderTextBox)
        {
            switch (senderTextBox.Name)
            {
                case "txtOrgName":
                    return OrgNameLabel;
                case "txtDBAName":
                    return DBANameLabel;
                case "txtEmpIdNum":
                    return EmployerIdLabel;
                case "txtEmployeeCount":
                    return EmpCountLabel;
                case "txtComputerCount":
                    return CompCountLabel;
                case "txtIndustryCode1":
                    return IndCode1Label;
                case "txtIndustryCode2":
                    return IndCode2Label;
                case "txtIndustryCode3":
                    return IndCode3Label;
                default:
                    return null;
            }
        }

        /// <summary>
        /// This stores the box's current text as its baseline. It is called on Enter so that
        /// UpdateItem on Leave can tell whether the text changed.
        /// </summary>
        private void SetSenderTextBoxOrigValue(TextBox senderTextBox)
        {
            switch (senderTextBox.Name)
            {
                case "txtOrgName":
                    origOrgName = senderTextBox.Text;
                    break;
                case "txtDBAName":
                    origDBAName = senderTextBox.Text;
                    break;
                case "txtEmpIdNum":
                    origEmpId = senderTextBox.Text;
                    break;
                case "txtEmployeeCount":
                    origEmpCount = senderTextBox.Text;
                    break;
                case "txtComputerCount":
                    origCompCount = senderTextBox.Text;
                    break;
                case "txtIndustryCode1":
                    origIndCode1 = senderTextBox.Text;
                    break;
                case "txtIndustryCode2":
                    origIndCode2 = senderTextBox.Text;
                    break;
                case "txtIndustryCode3":
                    origIndCode3 = senderTextBox.Text;
                    break;
            }
        }

        /// <summary>
        /// This returns the recorded baseline for the box, or null for a name not listed.
        /// </summary>
        private string GetSenderTextBoxOrigValue(TextBox senderTextBox)
        {
            switch (senderTextBox.Name)
            {
                case "txtOrgName":
                    return origOrgName;
                case "txtDBAName":
                    return origDBAName;
                case "txtEmpIdNum":
                    return origEmpId;
                case "txtEmployeeCount":
                    return origEmpCount;
                case "txtComputerCount":
                    return origCompCount;
                case "txtIndustryCode1":
                    return origIndCode1;
                case "txtIndustryCode2":
                    return origIndCode2;
                case "txtIndustryCode3":
                    return origIndCode3;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Every box that does not show its placeholder is copied into the item, and the name also
        /// becomes CurrentValue. Counts are copied only when the text parses as an int; for
        /// example, "12" sets 12, while "twelve" keeps the old count. Any copy clears isSaved.
        /// </summary>
        private void UpdateAllProperties()
        {
            if (txtOrgName.Text != OrgNameLabel)
            {
                organization.OrgName = txtOrgName.Text;
                organization.CurrentValue = organization.OrgName;
                isSaved = false;
            }
            if (txtDBAName.Text != DBANameLabel)
            {
                organization.DbaName = txtDBAName.Text;
                isSaved = false;
            }

            if (txtEmpIdNum.Text != EmployerIdLabel)
            {
                organization.EmployerIdNum = txtEmpIdNum.Text;
                isSaved = false;                
            }
            int employeeCount;
            if (txtEmployeeCount.Text != EmpCountLabel && int.TryParse(txtEmployeeCount.Text, out employeeCount))
            {
                organization.EmployeeCount = employeeCount;
                isSaved = false;                
            }
            int computerCount;
            if (txtComputerCount.Text != CompCountLabel && int.TryParse(txtComputerCount.Text, out computerCount))
            {
                organization.ComputerCount = computerCount;
                isSaved = false;                
            }
            if (txtIndustryCode1.Text != IndCode1Label)
            {
                organization.IndustryCode1 = txtIndustryCode1.Text;
                isSaved = false;                
            }
            if (txtIndustryCode2.Text != IndCode2Label)
            {
                organization.IndustryCode2 = txtIndustryCode2.Text;
                isSaved = false;                
            }
            if (txtIndustryCode3.Text != IndCode3Label)
            {
                organization.IndustryCode3 = txtIndustryCode3.Text;
                isSaved = false;                
            }

        }
        #endregion Privates

        #region Events

        #region TextBox Events

        /// <summary>
        /// Focus entry highlights the box and clears its placeholder. Outside detail loading, it
        /// also records the box's text as the baseline for change detection.
        /// </summary>
        private void txtTextBoxGeneric_Enter(object sender, EventArgs e)
        {
            TextControlEnter(((TextBox)sender), GetSenderTextBoxLabel((TextBox)sender));

            if (!showingDetails)
            {
                SetSenderTextBoxOrigValue((TextBox)sender);
            }
        }

        /// <summary>
        /// Hovering highlights the box and clears the placeholder the way focus does, but records
        /// no baseline.
        /// </summary>
        private void txtTextBoxGeneric_MouseEnter(object sender, EventArgs e)
        {
            TextControlEnter(((TextBox)sender), GetSenderTextBoxLabel((TextBox)sender));
        }

        /// <summary>
        /// The placeholder is restored before UpdateItem runs, so an emptied box compares equal to
        /// its label and is not written.
        /// </summary>
        private void txtTextBoxGeneric_Leave(object sender, EventArgs e)
        {
            TextBox currentTextBox = ((TextBox) sender);

            TextControlLeave(currentTextBox, GetSenderTextBoxLabel((TextBox)sender));

            UpdateItem(currentTextBox);
        }

        /// <summary>
        /// This writes only when details are not loading, the text differs from its baseline, and
        /// the text is not the placeholder. The text is title-cased first, then every box is copied
        /// into the item.
        /// </summary>
        private void UpdateItem(TextBox textBox)
        {
            if (!showingDetails)
            {
                if (textBox.Text != GetSenderTextBoxOrigValue(textBox))
                {
                    if (textBox.Text != GetSenderTextBoxLabel(textBox))
                    {
                        textBox.Text = StringTransformation.UpperCaseFirstLetterOfEachToken(textBox.Text);
                        UpdateAllProperties();

                        // A stored item has an id above 0 and is updated in place. An item with id
                        // 0 goes through Save, which adds it once it has a name.
                        if (organization.InfoObjectId > 0)
                        {
                            // Persist editted item
                            if (!isSaved)
                            {
                                dataAccess.UpdateInfoObject(organization, ToDoDeadlineTypes.None, true, false, false, true);
                                // Marking the item saved stops a following Return with no typing
                                // from sending the same update again.
                                isSaved = true;
                            }

                            // Need to refresh Items List Control Item
                            if (refreshItemsListControlCallBack != null)
                            {
                                refreshItemsListControlCallBack(organization);
                            }
                        }
                        else
                        {
                            Save();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When the mouse leaves, an empty box gets its placeholder back, but unlike a focus Leave
        /// nothing is written.
        /// </summary>
        private void txtTextBoxGeneric_MouseLeave(object sender, EventArgs e)
        {
            TextControlLeave(((TextBox)sender), GetSenderTextBoxLabel((TextBox)sender));
        }

        /// <summary>
        /// A key pressed while the placeholder is still showing clears it first, so the typed text
        /// replaces the label. Any key other than Return marks the item unsaved, and Return with
        /// unsaved changes runs UpdateItem at once.
        /// </summary>
        private void txtTextBoxGeneric_KeyDown(object sender, KeyEventArgs e)
        {
            var thisTextBox = ((TextBox) sender);

            if (GetSenderTextBoxLabel(thisTextBox) == thisTextBox.Text)
            {
                TextControlEnter(((TextBox)sender), GetSenderTextBoxLabel((TextBox)sender));
            }
            if (e.KeyCode != Keys.Return)
            {
                isSaved = false;
            }
            if (e.KeyCode == Keys.Return && !isSaved)
            {
                UpdateItem(thisTextBox);
            }
        }

        #endregion TextBox Events

        /// <summary>
        /// Tooltips give the full field names, since the placeholders inside the boxes are
        /// abbreviated.
        /// </summary>
        private void OrganizationDetailsControl_Load(object sender, EventArgs e)
        {
            var toolTip = new ToolTip();
            toolTip.SetToolTip(this.txtOrgName, OrgNameLabel);
            toolTip.SetToolTip(this.txtDBAName, DBANameLabel);
            toolTip.SetToolTip(this.txtEmpIdNum, "Employer Id Number");
            toolTip.SetToolTip(this.txtEmployeeCount, "Employee Count");
            toolTip.SetToolTip(this.txtComputerCount, "Computer Count");
            toolTip.SetToolTip(this.txtIndustryCode1, "Industry Code 1");
            toolTip.SetToolTip(this.txtIndustryCode2, "Industry Code 2");
            toolTip.SetToolTip(this.txtIndustryCode3, "Industry Code 3");
        }

        #endregion Events
    }
}
