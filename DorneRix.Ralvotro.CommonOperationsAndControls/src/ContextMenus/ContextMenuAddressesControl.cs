/*
 * Provides a context menu for an address list held by an ItemsListControl. Its entries open a
 * LocationDetailsForm for a new address, or rewrite the status and type codes of every selected
 * LocationItem, saving each through IDataAccess and redrawing its row. Both collaborators arrive
 * through the constructor and are used by every action. A group of generic ToolStripTextBox
 * handlers swaps a grey italic placeholder in and out, and on Return creates a phone number item
 * under the list's parent topic.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using DorneRix.Ralvotro.WCFSharedContracts;
using DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Ralvotro.CommonOperationsAndControls.ContextMenus
{
    public partial class ContextMenuAddressesControl : UserControl
    {
        #region Private Fields

        private WCFSharedContracts.IDataAccess dataAccess;

        /// <summary>
        /// The list whose selected rows the type items change; its ParentTopic is also the parent
        /// of newly created items.
        /// </summary>
        private ItemsListControl itemsListControl;

        /// <summary>
        /// The placeholder for the box named toolStripTextBoxNewPhoneNumber; the enter and leave
        /// helpers compare the box text with it to tell the placeholder from typed input.
        /// </summary>
        private const string AddPhoneNumLabel = @"New Phone Number";
        
        #endregion

        public ContextMenuAddressesControl(WCFSharedContracts.IDataAccess setDataAccess, ItemsListControl setItemsListControl)
        {
            InitializeComponent();

            dataAccess = setDataAccess;
            itemsListControl = setItemsListControl;
        }

        private void ContextMenuEmailAddresses_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Looks the label up by the box's Name; only toolStripTextBoxNewPhoneNumber has one, and
        /// any other name yields null.
        /// </summary>
        private string GetSenderTextBoxLabel(ToolStripTextBox senderTextBox)
        {
            string strTextBoxLabel = null;

            switch (senderTextBox.Name)
            {
                case "toolStripTextBoxNewPhoneNumber":
                    return AddPhoneNumLabel;
                default:
                    break;
            }

            return strTextBoxLabel;
        }

        /// <summary>
        /// Clears only a box whose text still equals the label, so text the user typed is never
        /// wiped; the box is then restyled for input.
        /// </summary>
        private void TextControlEnterGeneric(ToolStripTextBox textBox, string controlLabel)
        {
            textBox.Focus();
            if (textBox.Text == controlLabel)
            {
                textBox.Text = string.Empty;
                textBox.Font = new Font(textBox.Font.FontFamily, textBox.Font.Size, FontStyle.Regular);
                textBox.ForeColor = Color.Black;
                textBox.BackColor = Color.FromArgb(249, 228, 187);
            }
        }

        /// <summary>
        /// Puts the grey italic label back only into an empty box, then moves focus to the strip
        /// holding the box in either case.
        /// </summary>
        private void TextControlLeaveGeneric(ToolStripTextBox textBox, string controlLabel)
        {
            if (string.IsNullOrEmpty(textBox.Text))
            {
                textBox.Text = controlLabel;
                textBox.ForeColor = Color.Gray;
                textBox.Font = new Font(textBox.Font.FontFamily, textBox.Font.Size, FontStyle.Italic);
                textBox.BackColor = Color.White;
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
        /// Hovering acts like entering, and any text that remains is selected so that typing
        /// replaces it.
        /// </summary>
        private void txtTextBoxGeneric_MouseEnter(object sender, EventArgs e)
        {
            ToolStripTextBox inTextbox = (ToolStripTextBox)sender;
            
            TextControlEnterGeneric((ToolStripTextBox)sender, GetSenderTextBoxLabel((ToolStripTextBox)sender));

            inTextbox.SelectAll();
        }

        private void txtTextBoxGeneric_MouseLeave(object sender, EventArgs e)
        {
            TextControlLeaveGeneric((ToolStripTextBox)sender, GetSenderTextBoxLabel((ToolStripTextBox)sender));
        }

        /// <summary>
        /// Each key first clears the placeholder, because KeyDown arrives before the character is
        /// inserted; Return then submits the current text.
        /// </summary>
        private void txtTextBoxGeneric_KeyDown(object sender, KeyEventArgs e)
        {
            ToolStripTextBox inTextbox = (ToolStripTextBox)sender;

            TextControlEnterGeneric((ToolStripTextBox)sender, GetSenderTextBoxLabel((ToolStripTextBox)sender));

            if (e.KeyCode == Keys.Return)
            {
                CreateNewPhoneNumber(inTextbox.Text);
            }
        }

        private void setTypeToolStripMenuItem_MouseEnter(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Creates the item only when the list has a parent topic whose ContextRelationId is above
        /// zero: build, parse its parts, store, then append to the list. The menu is hidden whether
        /// the item was created or the user saw the message instead.
        /// </summary>
        private void CreateNewPhoneNumber(string phoneNumberText)
        {
            if (itemsListControl.ParentTopic != null && itemsListControl.ParentTopic.ContextRelationId > 0)
            {
                WCFSharedContracts.PhoneNumberItem newItem 
                    = dataAccess.CreateNewPhoneNumberItem(phoneNumberText, itemsListControl.ParentTopic, true);

                DataCompositionAndParsing.ParsePhoneParts(newItem);
                dataAccess.AddInfoObject(newItem);
                itemsListControl.AddItemToListView(newItem, false, true, false, Color.Black, false);
            }
            else
            {
                new UserMessage("Operaton Cancelled", "You must create a name for the item first!", true, false);
            }
            contextMenuAddresses.Visible = false;
        }

        private void contextMenuPhoneNumbers_VisibleChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// For each selected row, takes the LocationItem from its Tag, sets both codes, saves the
        /// item and refreshes the row; with no selection it does nothing. For example, Home passes
        /// status 1 and type 11.
        /// </summary>
        private void SetLocationItemStatusAndType(int status, int emailAddrType)
        {
            if (itemsListControl.lstItems.SelectedItems.Count > 0)
            {
                foreach (ListViewItem currLVItem in itemsListControl.lstItems.SelectedItems)
                {
                    LocationItem currEmail = (LocationItem)currLVItem.Tag;
                    currEmail.StatusWithinContextCode = status;
                    currEmail.TypeWithinContextCode = emailAddrType;

                    dataAccess.UpdateInfoObject(currEmail, default(ToDoDeadlineTypes), false, false, false, true);

                    itemsListControl.RefreshObjectInView(currEmail);

                }
            }
        }

        private void typeHomeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetLocationItemStatusAndType(1, 11);
        }

        private void typePersonalMailToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetLocationItemStatusAndType(1, 12);
        }

        private void typeBusinessLocationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetLocationItemStatusAndType(1, 13);
        }

        private void typeBusinessMailingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetLocationItemStatusAndType(1, 14);
        }

        private void typeWorkOfficeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetLocationItemStatusAndType(1, 15);
        }

        /// <summary>
        /// Same loop as SetLocationItemStatusAndType, but it only sets the status to 2 and keeps
        /// each item's type code.
        /// </summary>
        private void statusPreviousToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (itemsListControl.lstItems.SelectedItems.Count > 0)
            {
                foreach (ListViewItem currLVItem in itemsListControl.lstItems.SelectedItems)
                {
                    LocationItem currEmail = (LocationItem)currLVItem.Tag;
                    currEmail.StatusWithinContextCode = 2;

                    dataAccess.UpdateInfoObject(currEmail, default(ToDoDeadlineTypes), false, false, false, true);

                    itemsListControl.RefreshObjectInView(currEmail);


                }
            }
        }

        /// <summary>
        /// Opens the details dialog modally with no existing item; the using block disposes it
        /// after ShowDialog returns.
        /// </summary>
        private void newAddressToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (LocationDetailsForm newDetailsForm = new LocationDetailsForm(dataAccess, null, itemsListControl.ParentTopic, itemsListControl))
            {
                newDetailsForm.ShowDialog();
            }
        }
    }
}
