/*
 * Drives a phone-number context menu attached to an items list. The menu's text box acts as an
 * input with a gray italic placeholder that is cleared on focus, mouse entry or a key press and
 * restored when left empty. Pressing Enter hands the typed number to CreateNewPhoneNumber, which
 * builds, parses and stores an item through dataAccess and adds it to itemsListControl. The Set
 * Type submenu rewrites the status and type codes of every selected list row, then saves and
 * refreshes each one. Both dataAccess and itemsListControl come from the constructor and are
 * shared by all of these handlers.
 */
using DorneRix.Ralvotro.WCFSharedContracts;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DorneRix.Ralvotro.CommonOperationsAndControls.ContextMenus
{
    public partial class ContextMenuPhoneNumbersControl : UserControl
    {
        /// <summary>
        /// Matches the text box's initial Text in the designer, so the first Enter recognises the
        /// placeholder and clears it.
        /// </summary>
        private const string AddPhoneNumLabel = "New Phone Number";
        
        private IDataAccess dataAccess;
        private ItemsListControl itemsListControl;

        /// <summary>
        /// Both arguments are stored unchecked and used by the creation and type-change handlers.
        /// </summary>
        public ContextMenuPhoneNumbersControl(IDataAccess setDataAccess, ItemsListControl setItemsListControl)
        {
            InitializeComponent();
            dataAccess = setDataAccess;
            itemsListControl = setItemsListControl;
        }

        private void ContextMenuEmailAddresses_Load(object sender, EventArgs e)
        {
        }

        private string GetSenderTextBoxLabel(ToolStripTextBox senderTextBox)
        {
            string label = null;
            switch (senderTextBox.Name)
            {
                // Must equal the designer Name of the text box; for any other name the label is
                // null, so Enter never clears the text and Leave puts null back into an empty box.
                case "toolStripTextBoxNewPhoneNumber":
                    label = AddPhoneNumLabel;
                    break;

            }
            return label;
        }

        /// <summary>
        /// Clears the box only while it still shows the placeholder, so text the user has typed is
        /// kept.
        /// </summary>
        private void TextControlEnterGeneric(ToolStripTextBox textBox, string controlLabel)
        {
            textBox.Focus();
            if (textBox.Text == controlLabel)
            {
                textBox.Text = string.Empty;
                textBox.Font = new System.Drawing.Font(textBox.Font.FontFamily, textBox.Font.Size, System.Drawing.FontStyle.Regular);
                textBox.ForeColor = System.Drawing.Color.Black;
                textBox.BackColor = GlobalFormOperations.TextBoxFieldEnterColor;
            }
        }

        /// <summary>
        /// Restores the placeholder only when the box is empty, then moves focus to the owning
        /// strip so the box stops accepting keystrokes.
        /// </summary>
        private void TextControlLeaveGeneric(ToolStripTextBox textBox, string controlLabel)
        {
            if (string.IsNullOrEmpty(textBox.Text))
            {
                textBox.Text = controlLabel;
                textBox.ForeColor = System.Drawing.Color.Gray;
                textBox.Font = new System.Drawing.Font(textBox.Font.FontFamily, textBox.Font.Size, System.Drawing.FontStyle.Italic);
                textBox.BackColor = System.Drawing.Color.White;
            }

            textBox.GetCurrentParent().Focus();
        }

        private void txtTextBoxGeneric_Enter(object sender, EventArgs e)
        {
            TextControlEnterGeneric((ToolStripTextBox)sender, GetSenderTextBoxLabel((ToolStripTextBox)sender));
        }

        private void txtTextBoxGeneric_Leave(object sender, EventArgs e)
        {
            TextControlLeaveGeneric((ToolStripTextBox)sender, GetSenderTextBoxLabel((ToolStripTextBox)sender));
        }

        /// <summary>
        /// SelectAll after clearing means existing typed text gets replaced by the next keystroke.
        /// </summary>
        private void txtTextBoxGeneric_MouseEnter(object sender, EventArgs e)
        {
            var senderTextBox = (ToolStripTextBox)sender;
            TextControlEnterGeneric((ToolStripTextBox)sender, GetSenderTextBoxLabel((ToolStripTextBox)sender));
            senderTextBox.SelectAll();
        }

        private void txtTextBoxGeneric_MouseLeave(object sender, EventArgs e)
        {
            TextControlLeaveGeneric((ToolStripTextBox)sender, GetSenderTextBoxLabel((ToolStripTextBox)sender));
        }

        /// <summary>
        /// The enter step runs before the Return check: if the box still shows "New Phone Number",
        /// it becomes empty first, so Enter creates nothing.
        /// </summary>
        private void txtTextBoxGeneric_KeyDown(object sender, KeyEventArgs e)
        {
            var senderTextBox = (ToolStripTextBox)sender;
            TextControlEnterGeneric((ToolStripTextBox)sender, GetSenderTextBoxLabel((ToolStripTextBox)sender));
            if (e.KeyCode == Keys.Return)
            {
                // Enter passes the text on only when something has been typed.
                if (!string.IsNullOrEmpty(senderTextBox.Text))
                {
                    CreateNewPhoneNumber(senderTextBox.Text);
                }
            }

        }

        /// <summary>
        /// Moving the pointer onto the submenu puts the placeholder back when nothing was typed and
        /// takes focus off the text box.
        /// </summary>
        private void setTypeToolStripMenuItem_MouseEnter(object sender, EventArgs e)
        {
            TextControlLeaveGeneric(toolStripTextBoxNewPhoneNumber, AddPhoneNumLabel);
        }

        /// <summary>
        /// Requires a parent topic whose ContextRelationId is above zero; with 0 or no topic no
        /// item is created. The menu is hidden in both cases.
        /// </summary>
        private void CreateNewPhoneNumber(string phoneNumberText)
        {
            if (itemsListControl.ParentTopic != null && itemsListControl.ParentTopic.ContextRelationId > 0)
            {
                var newPhoneNumber = dataAccess.CreateNewPhoneNumberItem(phoneNumberText, itemsListControl.ParentTopic, true);
                // Parsing happens before the item is passed to AddInfoObject and the list view.
                DataCompositionAndParsing.ParsePhoneParts(newPhoneNumber);
                dataAccess.AddInfoObject(newPhoneNumber);
                itemsListControl.AddItemToListView(newPhoneNumber, false, true, false, Color.Black, false);
            }
            else
            {
                // The message is constructed here and not used afterwards.
                var newMessage = new UserMessage("Operaton Cancelled", "You must create a name for the item first!", true, false);
            }
            contextMenuPhoneNumbers.Visible = false;
        }

        private void contextMenuPhoneNumbers_VisibleChanged(object sender, EventArgs e)
        {
            // The box is emptied before calling the leave routine so its empty check passes and
            // the placeholder returns, even if typed text was left over from the last opening.
            if (contextMenuPhoneNumbers.Visible)
            {
                toolStripTextBoxNewPhoneNumber.Text = string.Empty;
                TextControlLeaveGeneric(toolStripTextBoxNewPhoneNumber, AddPhoneNumLabel);
            }

        }

        /// <summary>
        /// With no selected rows nothing happens. Each row's Tag is cast to PhoneNumberItem; the
        /// second argument carries a phone type code despite its name.
        /// </summary>
        private void SetPhoneItemStatusAndType(int status, int emailAddrType)
        {
            if (itemsListControl.lstItems.SelectedItems.Count > 0)
            {
                foreach (var item in itemsListControl.lstItems.SelectedItems)
                {
                    var phoneItem = (PhoneNumberItem)((ListViewItem)item).Tag;
                    phoneItem.StatusWithinContextCode = status;
                    phoneItem.TypeWithinContextCode = emailAddrType;
                    // Every selected row is saved separately, then redrawn from the updated
                    // object.
                    dataAccess.UpdateInfoObject(phoneItem, ToDoDeadlineTypes.None, false, false, false, true);
                    itemsListControl.RefreshObjectInView(phoneItem);
                }
            }
        }

        /// <summary>
        /// Each type item here and below marks the number Current along with its type, so picking a
        /// type also revives a number marked Old.
        /// </summary>
        private void typeHomeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetPhoneItemStatusAndType((int)PhoneNumberItem.PhoneNumberStatus.Current, (int)PhoneNumberItem.PhoneNumberTypes.Home);
        }

        private void typeBusinessToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetPhoneItemStatusAndType((int)PhoneNumberItem.PhoneNumberStatus.Current, (int)PhoneNumberItem.PhoneNumberTypes.Business);
        }

        private void typeWorkToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetPhoneItemStatusAndType((int)PhoneNumberItem.PhoneNumberStatus.Current, (int)PhoneNumberItem.PhoneNumberTypes.Work);
        }

        private void typeMobileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetPhoneItemStatusAndType((int)PhoneNumberItem.PhoneNumberStatus.Current, (int)PhoneNumberItem.PhoneNumberTypes.Mobile);
        }

        private void typeHomeFaxToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetPhoneItemStatusAndType((int)PhoneNumberItem.PhoneNumberStatus.Current, (int)PhoneNumberItem.PhoneNumberTypes.HomeFax);
        }

        private void typeBusinessFaxToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetPhoneItemStatusAndType((int)PhoneNumberItem.PhoneNumberStatus.Current, (int)PhoneNumberItem.PhoneNumberTypes.BusinessFax);
        }

        private void typeCarPhoneToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetPhoneItemStatusAndType((int)PhoneNumberItem.PhoneNumberStatus.Current, (int)PhoneNumberItem.PhoneNumberTypes.CarPhone);
        }

        private void typePagerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetPhoneItemStatusAndType((int)PhoneNumberItem.PhoneNumberStatus.Current, (int)PhoneNumberItem.PhoneNumberTypes.Pager);
        }

        /// <summary>
        /// Only the status changes to Old; the existing type code stays.
        /// </summary>
        private void statusPreviousToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (itemsListControl.lstItems.SelectedItems.Count > 0)
            {
                foreach (var item in itemsListControl.lstItems.SelectedItems)
                {
                    var phoneItem = (PhoneNumberItem)((ListViewItem)item).Tag;
                    phoneItem.StatusWithinContextCode = (int)PhoneNumberItem.PhoneNumberStatus.Old;
                    dataAccess.UpdateInfoObject(phoneItem, ToDoDeadlineTypes.None, false, false, false, true);
                    itemsListControl.RefreshObjectInView(phoneItem);
                }
            }
        }

    }
}
