using System;
using DorneRix.Ralvotro.CommonOperationsAndControls.Interfaces.Data;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    using System.Drawing;
    using System.Windows.Forms;
    using DorneRix.Ralvotro.CommonAnalytics;
    using System.Linq;

    /// <summary>   A person details control.  </summary>
    public partial class PersonDetailsControl : UserControl, IDataDetailControl
    {
        /// <summary>
        /// Gets the Person.
        /// </summary>
        /// <value>
        /// The Person.
        /// </value>
        public PersonItem Person { get { return this.person; } }
        
        /// <summary>   The parent related to.  </summary>
        private InfoObjectRalvotro parentRelatedTo;

        /// <summary>   The data access.  </summary>
        private IDataAccess dataAccess;

        /// <summary>   The person.  </summary>
        private PersonItem person;

        /// <summary>   The refresh items list control call back.  </summary>
        private RefreshItemsListControlItemDelegate refreshItemsListControlCallBack;

        /// <summary>   The showing details.  </summary>
        private bool showingDetails = false;

        /// <summary>   The is saved.  </summary>
        private bool isSaved;

        /// <summary>   To be used to recognize if there has been changes to the orig value.  </summary>
        private string origPrefix = string.Empty;

        /// <summary>   To be used to recognize if there has been changes to the orig value.  </summary>
        private string origFirst = string.Empty;

        /// <summary>   To be used to recognize if there has been changes to the orig value.  </summary>
        private string origMiddle = string.Empty;

        /// <summary>   To be used to recognize if there has been changes to the orig value.  </summary>
        private string origLast = string.Empty;

        /// <summary>   To be used to recognize if there has been changes to the orig value.  </summary>
        private string origSuffix = string.Empty;

        /// <summary>   To be used to recognize if there has been changes to the orig value.  </summary>
        private string origLast2 = string.Empty;

        /// <summary>   To be used to recognize if there has been changes to the orig value.  </summary>
        private string origLast3 = string.Empty;

        /// <summary>   To be used to recognize if there has been changes to the orig value.  </summary>
        private string origFullName = string.Empty;

        /// <summary>   To be used to recognize if there has been changes to the orig value.  </summary>
        private string origUniqueId = string.Empty;

        /// <summary>   Label on the detail control.  </summary>
        private const string PrefixLabel = "Prefix";

        /// <summary>   Label on the detail control.  </summary>
        private const string FirstNameLabel = "First";

        /// <summary>   Label on the detail control.  </summary>
        private const string MidNameLabel = "Middle";

        /// <summary>   Label on the detail control.  </summary>
        private const string LastNameLabel = "Last";

        /// <summary>   Label on the detail control.  </summary>
        private const string SuffixLabel = "Suffix";

        /// <summary>   Label on the detail control.  </summary>
        private const string LastName2Label = "Last Name 2";

        /// <summary>   Label on the detail control.  </summary>
        private const string LastName3Label = "Last Name 3";

        /// <summary>   Label on the detail control.  </summary>
        private const string FullNameLabel  = "Full Name";

        /// <summary>    Type the Id or SSN associated with this person.</summary>
        private const string UniqueIdLabel  = "Id or SSN";

        /// <summary>   Label on the detail control.  </summary>
        private const string GenderLable = "Gender";

        /// <summary>
        /// Initializes a new instance of the <see cref="PersonDetailsControl"/> class.
        /// </summary>
        /// <param name="setDataAccess">                The set data access.</param>
        /// <param name="setRefreshItemsListControlCallBack">   The set items list call back.</param>
        public PersonDetailsControl(IDataAccess setDataAccess, RefreshItemsListControlItemDelegate setRefreshItemsListControlCallBack)
        {
            this.InitializeComponent();
            this.dataAccess = setDataAccess;
            this.refreshItemsListControlCallBack = setRefreshItemsListControlCallBack;
        }

        /// <summary>   Starts a new object of type for this detail control. </summary>
        /// <param name="setParentRelatedTo">   The set parent related to.  </param>
        /// <returns>   The new person item object.  </returns>
        public PersonItem StartNewPerson(InfoObjectRalvotro setParentRelatedTo)
        {
            // A new person starts with an empty current value. Save does not store it until a full
            // name has been composed.
            this.person = this.dataAccess.CreateNewPersonItemObject(string.Empty);
            parentRelatedTo = setParentRelatedTo;

            return this.person;
        }

        /// <summary>   Saves this person.  </summary>
        public void SavePerson()
        {
            // To Force internal saving registers
            if(this.ActiveControl != this.txtPrefix)
            {
                this.txtPrefix.Focus();
            }
            else
            {
                this.txtFullName.Focus();
            }

            this.Save();
        }

        /// <summary>   Saves this person.  </summary>
        public void Save()
        {
            if(this.person.InfoObjectId == 0)
            {
                if ((!string.IsNullOrEmpty(this.person.CurrentValue))
                    )
                {
                    // A new person is saved only once the composed full name is non-empty; until
                    // then Save does nothing. The first relation's context path is rewritten so
                    // its last name segment matches the full name, and the relation's source is
                    // given the same path so both stay in step. This assumes the new item already
                    // carries at least one relation; an empty relation list throws here.
                    string contextPath = this.person.Relations.ToList()[0].ContextPath;
                    contextPath = DorneRix.Ralvotro.CommonAnalytics.StringTransformation.ChangeNameInContextPath(this.person.CurrentValue, contextPath, false, null);
                    this.person.Relations.ToList()[0].ContextPath = contextPath;
                    this.person.Relations.ToArray()[0].Source.ContextPath = contextPath;

                    this.dataAccess.AddInfoObject(this.person);
                    // After the add, the control works on a copy made by ObjectCloning.CopyItem,
                    // so later edits go to that copy and not to the instance just handed to
                    // AddInfoObject.
                    this.person = (PersonItem)ObjectCloning.CopyItem(this.person);

                    if(this.parentRelatedTo != null)
                    {
                        // The child's context path is the parent's path, a backslash, then the
                        // person's full name. For example, a parent path "Root\Family" and a full
                        // name "Ann Lee" give "Root\Family\Ann Lee". This runs only when
                        // StartNewPerson was given a parent.
                        this.dataAccess.AddRelationUnique(
                            RelationTypes.ParentChild,
                            this.parentRelatedTo.ContextPath + "\\" + this.person.CurrentValue,
                            this.person,
                            this.parentRelatedTo.InfoObjectId,
                            false,
                            true,
                            this.parentRelatedTo.ContextRelationId,
                            true,
                            this.person.ContextRelationId,
                            true);
                    }
                }
            }
            else
            {
                // An existing record is written only while isSaved is false. UpdateItem sets the
                // flag to true after its own update, and UpdateAllProperties sets it back to
                // false.
                if( this.isSaved == false )
                {
                    this.dataAccess.UpdateInfoObject(this.person, ToDoDeadlineTypes.None, true, false, false, true);
                }
            }
        }

        /// <summary>   Shows the detail for information object.  </summary>
        /// <param name="infoObject">           The information object.  </param>
        /// <param name="calledByPairedControl">    True if the control was called in the context of another control.  </param>
        public void ShowDetailForInfoObject(InfoObjectRalvotro infoObject, bool calledByPairedControl)
        {
            if(infoObject.IsPerson)
            {
                // This flag stops the Enter handler from recording orig values while fields are
                // filled programmatically, and stops UpdateItem from writing anything during that
                // time.
                this.showingDetails = true;

                // The orig values are recorded here so that leaving a field without changing it
                // writes nothing.
                this.person = (PersonItem)infoObject;
                this.SetTextControlValue(this.txtPrefix, ((PersonItem)infoObject).Prefix);
                this.origPrefix = ((PersonItem)infoObject).Prefix;
                this.SetTextControlValue(this.txtFirstName, ((PersonItem)infoObject).FirstName);
                this.origFirst = ((PersonItem)infoObject).FirstName;
                this.SetTextControlValue(this.txtMiddleName, ((PersonItem)infoObject).MiddleName);
                this.origMiddle = ((PersonItem)infoObject).MiddleName;
                this.SetTextControlValue(this.txtLastName, ((PersonItem)infoObject).LastName);
                this.origLast = ((PersonItem)infoObject).LastName;
                this.SetTextControlValue(this.txtLastName2, ((PersonItem)infoObject).LastName2);
                this.origLast2 = ((PersonItem)infoObject).LastName2;
                this.SetTextControlValue(this.txtLastName3, ((PersonItem)infoObject).LastName3);
                this.origLast3 = ((PersonItem)infoObject).LastName3;
                this.SetTextControlValue(this.txtSuffix, ((PersonItem)infoObject).Suffix);
                this.origSuffix = ((PersonItem)infoObject).Suffix;
                this.SetTextControlValue(this.txtUniqueId, ((PersonItem)infoObject).UniqueId);
                this.origUniqueId = ((PersonItem)infoObject).UniqueId;
                this.SetTextControlValue(this.txtFullName, ((PersonItem)infoObject).CurrentValue);
                this.origFullName = ((PersonItem)infoObject).CurrentValue;

                this.showingDetails = false;
            }
        }

        /// <summary>   Sets a text control value.  </summary>
        /// <param name="textBox">  The textbox.</param>
        /// <param name="value">    The value.  </param>
        private void SetTextControlValue(TextBox textBox, string value)
        {
            // A null or empty value shows the field's hint label in grey italics. A real value
            // shows in blue regular type, so text that differs from the hint can be told apart by
            // its style.
            if (!string.IsNullOrEmpty(value))
            {
                textBox.Text = value;
                textBox.Font = new Font(textBox.Font.FontFamily, textBox.Font.Size, FontStyle.Regular);
                textBox.ForeColor = Color.Blue;
            }
            else
            {
                textBox.Text = this.GetSenderTextBoxLabel(textBox);
                textBox.ForeColor = Color.Gray;
                textBox.Font = new Font(textBox.Font.FontFamily, textBox.Font.Size, FontStyle.Italic);
            }
        }

        /// <summary>   
        /// using the control label (what is displayed on the text control when no value
        /// is entered for the control) to make the changes on the font and color of
        /// the text, clear the control text when coming in to type something and 
        /// this method changes color focus to accommoated for comming into the control
        /// From the code of a textbox_enter. 
        /// </summary>
        /// <param name="textBox">      The textbox.</param>
        /// <param name="controlLabel"> label on the text control.  </param>
        private void TextControlEnter(TextBox textBox, string controlLabel)
        {
            // This method also runs on MouseEnter, so just hovering takes focus and clears the
            // hint.
            textBox.Focus();
            textBox.SelectAll();

            // The hint is cleared only when the text exactly equals the label. Real text that
            // differs from the label is kept and selected.
            if (textBox.Text == controlLabel)
            {
                textBox.Text = string.Empty;
                this.SetTextBoxFontStyle(textBox, FontStyle.Regular);
                textBox.ForeColor = Color.Blue;
            }

            textBox.BackColor = GlobalFormOperations.TextBoxFieldEnterColor;
        }

        /// <summary>   A Textbox leaveing the control.  </summary>
        /// <param name="textBox">      The textbox.</param>
        /// <param name="controlLabel"> label on the text control.  </param>
        private void TextControlLeave(TextBox textBox, string controlLabel)
        {
            // An empty field gets its hint back on leave. Leave then calls UpdateItem, which skips
            // hint text, so clearing a field never writes an empty value.
            if (string.IsNullOrEmpty(textBox.Text))
            {
                textBox.Text = controlLabel;
                textBox.ForeColor = Color.Gray;
                this.SetTextBoxFontStyle(textBox, FontStyle.Italic);
            }

            textBox.BackColor = Color.White;
        }

        /// <summary>   Sets the font style of a textbox, releasing the font it replaces.  </summary>
        /// <param name="textBox">  The textbox.</param>
        /// <param name="style">    The font style.  </param>
        private void SetTextBoxFontStyle(TextBox textBox, FontStyle style)
        {
            Font oldFont = textBox.Font;
            if (oldFont.Style == style)
            {
                return;
            }

            textBox.Font = new Font(oldFont.FontFamily, oldFont.Size, style);
            if (oldFont != Control.DefaultFont && (textBox.Parent == null || oldFont != textBox.Parent.Font))
            {
                oldFont.Dispose();
            }
        }

        /// <summary>   Form the message to display on a textcontrol.  </summary>
        /// <param name="senderTextBox">    The sender text box.</param>
        /// <returns>   A string.  </returns>
        private string GetSenderTextBoxLabel(TextBox senderTextBox)
        {
            // The switch keys are the designer control names. Renaming a text box without changing
            // these cases makes it return null, so the field loses its hint.
            switch (senderTextBox.Name)
            {
                case "txtPrefix":
                    {
                        return PrefixLabel;
                    }

                case "txtFirstName":
                    {
                        return FirstNameLabel;
                    }

                case "txtMiddleName":
                    {
                        return MidNameLabel;
                    }

                case "txtLastName":
                    {
                        return LastNameLabel;
                    }

                case "txtSuffix":
                    {
                        return SuffixLabel;
                    }

                case "txtLastName2":
                    {
                        return LastName2Label;
                    }

                case "txtLastName3":
                    {
                        return LastName3Label;
                    }

                case "txtFullName":
                    {
                        return FullNameLabel;
                    }

                case "txtUniqueId":
                    {
                        return UniqueIdLabel;
                    }

                default:
                    {
                        return null;
                    }
            }
        }

        /// <summary>   Set the internal orig value for the submitted control.  </summary>
        /// <param name="senderTextBox">    The sender textbox.</param>
        private void SetSenderTextBoxOrigValue(TextBox senderTextBox)
        {
            switch (senderTextBox.Name)
            {
                case "txtPrefix":
                    {
                        this.origPrefix = senderTextBox.Text;
                        break;
                    }

                case "txtFirstName":
                    {
                        this.origFirst = senderTextBox.Text;
                        break;
                    }

                case "txtMiddleName":
                    {
                        this.origMiddle = senderTextBox.Text;
                        break;
                    }

                case "txtLastName":
                    {
                        this.origLast = senderTextBox.Text;
                        break;
                    }

                case "txtSuffix":
                    {
                        this.origSuffix = senderTextBox.Text;
                        break;
                    }

                case "txtLastName2":
                    {
                        this.origLast2 = senderTextBox.Text;
                        break;
                    }

                case "txtLastName3":
                    {
                        this.origLast3 = senderTextBox.Text;
                        break;
                    }

                case "txtFullName":
                    {
                        this.origFullName = senderTextBox.Text;
                        break;
                    }

                case "txtUniqueId":
                    {
                        this.origUniqueId = senderTextBox.Text;
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>   Get the orig value for the submitted control.   </summary>
        /// <param name="senderTextBox">    The sender text box.</param>
        /// <returns>   The sender text box orig value.  </returns>
        private string GetSenderTextBoxOrigValue(TextBox senderTextBox)
        {
            switch (senderTextBox.Name)
            {
                case "txtPrefix":
                    {
                        return this.origPrefix;
                    }

                case "txtFirstName":
                    {
                        return this.origFirst;
                    }

                case "txtMiddleName":
                    {
                        return this.origMiddle;
                    }

                case "txtLastName":
                    {
                        return this.origLast;
                    }

                case "txtSuffix":
                    {
                        return this.origSuffix;
                    }

                case "txtLastName2":
                    {
                        return this.origLast2;
                    }

                case "txtLastName3":
                    {
                        return this.origLast3;
                    }

                case "txtFullName":
                    {
                        return this.origFullName;
                    }

                case "txtUniqueId":
                    {
                        return this.origUniqueId;
                    }
                default:
                    {
                        return null;
                    }
            }
        }

        /// <summary>   Updates all properties.  </summary>
        private void UpdateAllProperties()
        {
            // A field that still shows its hint label is skipped, so the label text never reaches
            // the person. A real entry equal to its label, such as a last name of "Last", is
            // skipped in the same way.
            if (this.txtPrefix.Text != PrefixLabel)
            {
                this.person.Prefix = this.txtPrefix.Text;
                this.isSaved = false;
            }

            if (this.txtFirstName.Text != FirstNameLabel)
            {
                this.person.FirstName = this.txtFirstName.Text;
                this.isSaved = false;
            }

            if (this.txtMiddleName.Text != MidNameLabel)
            {
                this.person.MiddleName = this.txtMiddleName.Text;
                this.isSaved = false;
            }

            if (this.txtLastName.Text != LastNameLabel)
            {
                this.person.LastName = this.txtLastName.Text;
                this.isSaved = false;
            }

            if (this.txtSuffix.Text != SuffixLabel)
            {
                this.person.Suffix = this.txtSuffix.Text;
                this.isSaved = false;
            }

            if (this.txtLastName2.Text != LastName2Label)
            {
                this.person.LastName2 = this.txtLastName2.Text;
                this.isSaved = false;
            }

            if (this.txtLastName3.Text != LastName3Label)
            {
                this.person.LastName3 = this.txtLastName3.Text;
                this.isSaved = false;
            }

            if (this.txtFullName.Text != FullNameLabel)
            {
                this.person.CurrentValue = this.txtFullName.Text;
                this.isSaved = false;
            }

            if (this.txtUniqueId.Text != UniqueIdLabel)
            {
                this.person.UniqueId = this.txtUniqueId.Text;
                this.isSaved = false;
            }       
        }

        /// <summary>   Handles generic text box enter. </summary>
        /// <param name="sender">   Source of the event.  </param>
        /// <param name="e">        Event information.  </param>
        private void txtTextBoxGeneric_Enter(object sender, EventArgs e)
        {
            this.TextControlEnter((TextBox)sender, this.GetSenderTextBoxLabel((TextBox)sender));
            // The value captured when a field is entered is the baseline that UpdateItem compares
            // against on leave.
            if (!this.showingDetails)
            {
                this.SetSenderTextBoxOrigValue((TextBox)sender);
            }
        }

        /// <summary>   Handles generic text box mouse enter.   </summary>
        /// <param name="sender">   Source of the event.  </param>
        /// <param name="e">        Event information.  </param>
        private void txtTextBoxGeneric_MouseEnter(object sender, EventArgs e)
        {
            this.TextControlEnter((TextBox)sender, this.GetSenderTextBoxLabel((TextBox)sender));
        }

        /// <summary>   Handles generic text box leave.    </summary>
        /// <param name="sender">   Source of the event.  </param>
        /// <param name="e">        Event information.  </param>
        private void txtTextBoxGeneric_Leave(object sender, EventArgs e)
        {
            TextBox senderTextBox = (TextBox)sender;

            this.TextControlLeave(senderTextBox, GetSenderTextBoxLabel((TextBox)sender));

            this.UpdateItem(senderTextBox);
        }

        /// <summary>   Updates the item described by textBox.  </summary>
        /// <param name="textBox">  The text box.</param>
        private void UpdateItem(TextBox textBox)
        {
            // Nothing is written while ShowDetailForInfoObject is filling the fields, when the
            // text still equals the value captured on Enter, or when the field shows only its hint
            // label.
            if (!this.showingDetails && textBox.Text != this.GetSenderTextBoxOrigValue(textBox) &&
                textBox.Text != this.GetSenderTextBoxLabel(textBox))
            {
                // Each word is capitalised before it is copied into the person. For example, "van
                // der berg" becomes "Van Der Berg".
                textBox.Text = StringTransformation.UpperCaseFirstLetterOfEachToken(textBox.Text);

                // Every field is read, not only this one, so the person always reflects all
                // non-hint text at once.
                this.UpdateAllProperties();

                // The full name is always recomposed from the parts, so a value typed into
                // txtFullName is overwritten by the composed name on the same pass.
                string fullName = DataCompositionAndParsing.ComposePersonName(this.person);
                this.person.CurrentValue = fullName;
                this.txtFullName.Text = fullName;

                // An InfoObjectId above zero means the record is already stored, so it is updated
                // and the list refreshed. Zero means a new record, which goes through Save and its
                // add path instead.
                if (this.person.InfoObjectId > 0)
                {
                    if (this.isSaved == false)
                    {
                        this.dataAccess.UpdateInfoObject(this.person, ToDoDeadlineTypes.None, true, false, false, true);
                        this.isSaved = true;
                    }

                    if (this.refreshItemsListControlCallBack != null)
                    {
                        this.refreshItemsListControlCallBack(this.person);
                    }
                }
                else
                {
                    this.Save();
                }
            }
        }

        /// <summary>   Handles generic text box mouse leave.   </summary>
        /// <param name="sender">   Source of the event.  </param>
        /// <param name="e">        Event information.  </param>
        private void txtTextBoxGeneric_MouseLeave(object sender, EventArgs e)
        {
            TextBox senderTextBox = (TextBox)sender;

            this.TextControlLeave(senderTextBox, GetSenderTextBoxLabel((TextBox)sender));
        }

        /// <summary>   Handles generic text box key down.      </summary>
        /// <param name="sender">   Source of the event.  </param>
        /// <param name="e">        Key event information.        </param>
        private void txtTextBoxGeneric_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox senderTextBox = (TextBox)sender;
            // Typing into a field that still shows its hint clears the hint first, so the
            // keystroke does not end up after the label text.
            if (this.GetSenderTextBoxLabel(senderTextBox) == senderTextBox.Text)
            {
                this.TextControlEnter((TextBox)sender, GetSenderTextBoxLabel((TextBox)sender));
            }

            // Pressing Return commits the field right away without leaving it, but only while
            // isSaved is false. Any other key marks the record as having pending edits.
            if (e.KeyCode != Keys.Return)
            {
                this.isSaved = false;
            }

            if (e.KeyCode == Keys.Return && !this.isSaved)
            {
                this.UpdateItem(senderTextBox);
            }
        }

        /// <summary>   Sets the tool tips on the controls and the default gender.    </summary>
        /// <param name="sender">   Source of the event.  </param>
        /// <param name="e">        Event information.  </param>
        private void PersonDetailsControl_Load(object sender, EventArgs e)
        {
            ToolTip newToolTip = new ToolTip();
            newToolTip.SetToolTip(this.txtPrefix, PrefixLabel);
            newToolTip.SetToolTip(this.txtFirstName, "First Name");
            newToolTip.SetToolTip(this.txtMiddleName, "Middle Name");
            newToolTip.SetToolTip(this.txtLastName, "Last Name");
            newToolTip.SetToolTip(this.txtLastName2, LastName2Label);
            newToolTip.SetToolTip(this.txtLastName3, LastName3Label);
            newToolTip.SetToolTip(this.txtFullName, FullNameLabel);
            newToolTip.SetToolTip(this.txtSuffix, SuffixLabel);
            newToolTip.SetToolTip(this.txtUniqueId, UniqueIdLabel);

            // Index 0 is the "Gender" placeholder entry in the combo list.
            this.cmbGender.SelectedIndex = 0;
        }
    }
}
