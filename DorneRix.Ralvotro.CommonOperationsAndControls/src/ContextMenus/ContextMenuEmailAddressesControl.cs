/*
 * Drives a context menu for email-address items shown in an ItemsListControl: a text box for
 * adding a new address, plus "Set Type" entries that rewrite codes on the selected list items. The
 * text-box handlers swap the box between a grey italic placeholder and a black regular editing
 * state, using GetSenderTextBoxLabel to find which placeholder belongs to the sender. Pressing
 * Return creates and stores a new item through dataAccess, adds it to the list and hides the menu.
 * The type entries write status and type codes onto each selected item, persist it with
 * UpdateInfoObject and refresh its row.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DorneRix.Ralvotro.WCFSharedContracts;


namespace DorneRix.Ralvotro.CommonOperationsAndControls.ContextMenus
{
    public partial class ContextMenuEmailAddressesControl : UserControl
    {
        /// <summary>
        /// The enter handler tests Text against this label to decide whether to clear the box, so a
        /// typed entry identical to it would be wiped like the placeholder.
        /// </summary>
        const string AddEmailAddrLabel = "New Email Address";
        /// <summary>
        /// Set only by the constructor and dereferenced directly in the handlers, so it must not be
        /// null once the menu is used.
        /// </summary>
        private IDataAccess dataAccess;
     
        private ItemsListControl itemsListControl;
        public ContextMenuEmailAddressesControl(IDataAccess setDataAccess, ItemsListControl setItemsListControl)
        {
            InitializeComponent();
            dataAccess = setDataAccess;
            // InitializeComponent has already wired the handlers, but they only fire on later user
            // actions, after both fields are set.
            itemsListControl= setItemsListControl;
        }

        private void ContextMenuEmailAddresses_Load(object sender, EventArgs e)
        {

        }
     
        #region Generic control event-handling methods
        /// <summary>
        /// This method gets the find label string for whatever text box called this method
        /// </summary>
        /// <param name="senderTextBox"></param>
        /// <returns></returns>
        private string GetSenderTextBoxLabel(ToolStripTextBox senderTextBox)
        {
            // Any text box other than the one named case gets null, so the enter handler never
            // treats its text as a placeholder.
            string strRetVal = null;
            switch (senderTextBox.Name)
            {
                case "toolStripTextBoxNewEmailAddress":
                    strRetVal = AddEmailAddrLabel;
                    break;
            }
            return strRetVal;
        }
        private void TextControlEnterGeneric(ToolStripTextBox textBox, string controlLabel)
        {
            // Focusing first lets a mouse hover, not only a click, send keystrokes into the box.
            textBox.Focus();
            // Clearing only while the placeholder is showing keeps an address already typed
            // through repeated hovers and key presses.
            if (textBox.Text == controlLabel)
            {
                textBox.Text = string.Empty;
                textBox.Font = new Font(textBox.Font.FontFamily, textBox.Font.Size, FontStyle.Regular);
                textBox.ForeColor = Color.Black;
                textBox.BackColor = GlobalFormOperations.TextBoxFieldEnterColor;
            }
        }
        private void TextControlLeaveGeneric(ToolStripTextBox textBox, string controlLabel)
        {
            // Only an empty box gets the placeholder back; whitespace-only text is left as it is.
            if (string.IsNullOrEmpty(textBox.Text))
            {
                textBox.Text = controlLabel;
                textBox.ForeColor = Color.Gray;
                textBox.Font = new Font(textBox.Font.FontFamily, textBox.Font.Size, FontStyle.Italic);
                textBox.BackColor = Color.White;
            }
            // Handing focus to the owning strip takes keyboard input out of the box, for example
            // as soon as the mouse leaves it.
            textBox.GetCurrentParent().Focus();
        }
        private void txtTextBoxGeneric_MouseEnter(object sender, EventArgs e)
        {
            ToolStripTextBox textBox = (ToolStripTextBox)sender;
            string controlLabel = GetSenderTextBoxLabel((ToolStripTextBox)sender);
            TextControlEnterGeneric((ToolStripTextBox)sender,controlLabel); 
            // For a box holding typed text this highlights it so the next keystroke replaces it; a
            // just-cleared placeholder leaves nothing to select.
            textBox.SelectAll();
        }
        private void txtTextBoxGeneric_MouseLeave(object sender, EventArgs e)
        {
            TextControlLeaveGeneric((ToolStripTextBox)sender, GetSenderTextBoxLabel((ToolStripTextBox)sender));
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
        /// Every key press first clears the grey placeholder, so typing starts in an empty box;
        /// Return then submits the text if it is not blank, with no check that it is well
        /// formed.
        /// </summary>
        private void txtTextBoxGeneric_KeyDown(object sender, KeyEventArgs e)
        {
            ToolStripTextBox textBox = (ToolStripTextBox)sender;
            TextControlEnterGeneric((ToolStripTextBox)sender, GetSenderTextBoxLabel((ToolStripTextBox)sender));
            if (e.KeyCode == Keys.Return && !string.IsNullOrWhiteSpace(textBox.Text))
            {
                CreateNewEmailAddress(textBox.Text);
            }
        }
        #endregion

        private void setTypeToolStripMenuItem_MouseEnter(object sender, EventArgs e)
        {
            // Hovering the type submenu restores the placeholder if the box is empty and moves
            // focus off it.
            TextControlLeaveGeneric(toolStripTextBoxNewEmailAddress, AddEmailAddrLabel);
        }
        /// <summary>
        /// Create a new Email Address
        /// </summary>
        /// <param name="emailAddress"></param>
        private void CreateNewEmailAddress(string emailAddress)
        {
            // The item needs a parent topic with a positive ContextRelationId; a ContextRelationId
            // of 0 goes to the else branch and nothing is stored.
            if(itemsListControl.ParentTopic != null && itemsListControl.ParentTopic.ContextRelationId > 0) 
            { 
                EmailAddressItem emailAddressItem = dataAccess.CreateNewEmailAddressItem(
                    emailAddress, itemsListControl.ParentTopic, true);
                // Parsing runs before AddInfoObject, so whatever it sets on the item is present
                // when it is stored and listed.
                DataCompositionAndParsing.ParseEmailParts(emailAddressItem);
                dataAccess.AddInfoObject(emailAddressItem);
                itemsListControl.AddItemToListView(emailAddressItem, false, true, false, Color.Black, false);
            }
            else
            {
                UserMessage userMessage = new UserMessage("Operaton Cancelled", "You must create a name for the item first!", true, false);
            }
            // Reached in both branches, so the menu closes whether or not an address was added.
            this.contextMenuEmailAddress.Visible = false;
        }

        private void contextMenuEmailAddress_VisibleChanged(object sender, EventArgs e)
        {
            if (contextMenuEmailAddress.Visible)
            {
                // Clearing first makes TextControlLeaveGeneric see an empty box, so every opening
                // discards any half-typed address and shows the placeholder again.
                toolStripTextBoxNewEmailAddress.Text = string.Empty;
                TextControlLeaveGeneric(toolStripTextBoxNewEmailAddress, AddEmailAddrLabel);
            }
        }
        private void SetEmailItemStatusAndType(int status, int emailAddrType)
        {
            ListView.SelectedListViewItemCollection SelectedItems = itemsListControl.lstItems.SelectedItems;

            foreach (ListViewItem selectedItem in SelectedItems)
            {
                // Each selected row's Tag is cast to EmailAddressItem; a row holding another type
                // would throw InvalidCastException partway through, leaving earlier rows already
                // updated.
                EmailAddressItem selectedEmailItem = (EmailAddressItem)selectedItem.Tag;
                selectedEmailItem.StatusWithinContextCode = status;
                selectedEmailItem.TypeWithinContextCode = emailAddrType;
                dataAccess.UpdateInfoObject(selectedEmailItem, ToDoDeadlineTypes.None, false, false, false, true);
                itemsListControl.RefreshObjectInView(selectedEmailItem);
            }

        }
        private void typePersonalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Status 1 with type code 1; the business entry differs only in passing type code 2.
            SetEmailItemStatusAndType(1, 1);
        }

        private void typeBusinessToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetEmailItemStatusAndType(1, 2);
        }

        /// <summary>
        /// Sets status 2 only, leaving each item's existing type code unchanged, unlike the other
        /// two entries.
        /// </summary>
        private void typePreviousToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ListView.SelectedListViewItemCollection SelectedItems = itemsListControl.lstItems.SelectedItems;

            foreach (ListViewItem selectedItem in SelectedItems)
            {
                EmailAddressItem selectedEmailItem = (EmailAddressItem)selectedItem.Tag;
                selectedEmailItem.StatusWithinContextCode = 2;
                dataAccess.UpdateInfoObject(selectedEmailItem, ToDoDeadlineTypes.None, false, false, false, true);
                itemsListControl.RefreshObjectInView(selectedEmailItem);
            }
        }

    
    }
}
