/*
 * A WinForms user control that carries a context menu for adding people and organizations and for
 * converting selected list rows between the two kinds. Two menu text boxes show a gray italic hint
 * label while empty. Their focus, mouse and key events all pass through a pair of helpers that
 * clear or restore that hint, and the helpers look up each box's label by the control's Name.
 * Pressing Return on a non-blank entry calls the static AddNewPerson or AddNewOrganization. Each
 * of these creates the item through IDataAccess, stores it and then adds it to the list view. The
 * Convert submenu swaps each selected row's tagged object for its converted counterpart and
 * relabels the row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.CommonOperationsAndControls.ContextMenus
{
    /// <summary>
    /// Hosts the people/organization context menu, which adds typed names to the shared list view
    /// and data store and flips selected entries between person and organization.
    /// </summary>
    public class ContextMenuPeopleOrgs : UserControl
    {
        #region Instantiation and Load

        /// <summary>
        /// These strings are both the initial designer text and the hint the helpers compare
        /// against, so an entry that exactly equals a label is treated as the empty hint state.
        /// </summary>
        const string AddNewPersonLabel = "Add New Person";
        const string AddNewOrgLabel = "Add New Organization";

        /// <summary>
        /// The list view and data store come from the constructor and are used by the commit and
        /// convert handlers; the static add methods take them as arguments instead, so they work
        /// without an instance.
        /// </summary>
        ItemsListControl itemsListControl;
        IDataAccess dataAccess;

        private IContainer components;
        private ToolStripTextBox toolStripTextBoxNewPerson;
        /// <summary>
        /// It is created inside the components container in InitializeComponent, so Dispose
        /// releases it along with this control.
        /// </summary>
        public ContextMenuStrip contextMenuStripPeopleOrgs;
        private ToolStripTextBox toolStripTextBoxNewOrganization;
        private ToolStripMenuItem keyWordsToolStripMenuItem;
        private ToolStripTextBox toolStripTextBoxKeyWords;
        private ToolStripMenuItem convertToolStripMenuItem;
        private ToolStripMenuItem toPersonToolStripMenuItem;
        private ToolStripMenuItem toOrganizationToolStripMenuItem;

        public ContextMenuPeopleOrgs(
            ItemsListControl setItemsListControl,
            IDataAccess setDataAccess)
        {
            // Fields are set before InitializeComponent so the handlers it wires up can use them.
            itemsListControl = setItemsListControl;
            dataAccess = setDataAccess;

            InitializeComponent();
        }

        private void ContextMenuPeopleOrgs_Load(object sender, EventArgs e)
        {
        }

        #endregion

        #region People

        #region Add New Person

        private void toolStripTextBoxNewPerson_KeyDown(object sender, KeyEventArgs e)
        {
            // This handler is wired only to the person box, so tsTextBox and the
            // toolStripTextBoxNewPerson field cleared below are the same object.
            ToolStripTextBox tsTextBox = (ToolStripTextBox)sender;

            // Any other key first clears the hint text, so typing into a box that shows its label
            // starts from empty.
            switch (e.KeyCode)
            {
                case Keys.Tab:
                    // Tab moves on without committing; like the organization box, only Return commits.
                    break;

                case Keys.Return:

                    // An empty or whitespace name makes no person.
                    if (!string.IsNullOrWhiteSpace(tsTextBox.Text))
                    {
                        // The text is passed exactly as typed, so surrounding spaces are kept; the
                        // returned item is not needed here.
                        AddNewPerson(tsTextBox.Text, this.itemsListControl, this.dataAccess);
                    }

                    // Clearing first lets the leave step put the gray italic hint back.
                    toolStripTextBoxNewPerson.Text = string.Empty;
                    TextControlLeaveGeneric(
                        (ToolStripTextBox)sender,
                        GetSenderTextBoxLabel((ToolStripTextBox)sender));
                    break;

                default:

                    // KeyDown fires before the character is inserted, so the hint clears first.
                    // For example, a box showing "Add New Person" becomes empty when J is pressed,
                    // and then J lands in it. Once real text is present this call changes nothing.
                    TextControlEnterGeneric(
                        (ToolStripTextBox)sender,
                        GetSenderTextBoxLabel((ToolStripTextBox)sender));

                    break;
            }
        }

        /// <summary>
        /// Order matters: the name is parsed into the item before it is stored, and only a stored
        /// item is shown in the list.
        /// </summary>
        public static PersonItem AddNewPerson(
            string personName,
            ItemsListControl itemsListControl, 
            IDataAccess dataAccess)
        {
            PersonItem p = dataAccess.CreateNewPersonItemObject(personName);

            DataCompositionAndParsing.ParseNameForPersonItem(p, dataAccess);
                        
            dataAccess.AddInfoObject(p);

            // Both add paths pass the same flag set and black colour, so new people and new
            // organizations are added to the list the same way.
            itemsListControl.AddItemToListView(p, false, true, false, Color.Black, false);

            return p;
        }

        #endregion

        #region Add New Organization

        /// <summary>
        /// Matches on the control's Name, so renaming a text box in the designer breaks the hint
        /// label; unknown names give null.
        /// </summary>
        private string GetSenderTextBoxLabel(ToolStripTextBox senderTextBox)
        {
            string senderTextBoxLabel = null;

            // The case strings must match the Name values set in InitializeComponent. The keywords
            // box has no case here and gets null.
            switch (senderTextBox.Name)
            {
                case "toolStripTextBoxNewPerson":
                    return AddNewPersonLabel;

                case "toolStripTextBoxNewOrganization":
                    return AddNewOrgLabel;

                default:

                    break;
            }

            return senderTextBoxLabel;
        }
        
        /// <summary>
        /// Only clears the box when it still shows its hint, so text the user typed is never wiped.
        /// </summary>
        private void TextControlEnterGeneric(ToolStripTextBox textBox, string controlLabel)
        {
            // Focus is called on mouse hover as well, so merely pointing at a box moves keyboard
            // input into it.
            textBox.Focus();

            // A typed value equal to the label is treated as the hint and cleared.
            if (textBox.Text == controlLabel)
            {
                textBox.Text = string.Empty;

                // Only the style changes here; family and size carry over from the designer's
                // Calisto MT 10 so the hint and the typed text stay the same size.
                textBox.Font = new System.Drawing.Font(
                            textBox.Font.FontFamily,
                            textBox.Font.Size,
                            FontStyle.Regular);

                textBox.ForeColor = System.Drawing.Color.Black;

                // The entry colour comes from the shared GlobalFormOperations setting, while the
                // leave step resets the box to plain white.
                textBox.BackColor = GlobalFormOperations.TextBoxFieldEnterColor;
            }
        }

        /// <summary>
        /// Restores the hint only on empty text, so a half-typed name survives focus or mouse
        /// leaving.
        /// </summary>
        private void TextControlLeaveGeneric(ToolStripTextBox textBox, string controlLabel)
        {
            // The test is IsNullOrEmpty, not whitespace, so a box holding only spaces keeps them
            // and shows no hint. Return, however, still refuses to commit such an entry.
            if (string.IsNullOrEmpty(textBox.Text))
            {
                textBox.Text = controlLabel;

                textBox.ForeColor = System.Drawing.Color.Gray;

                textBox.Font = new System.Drawing.Font(
                            textBox.Font.FontFamily,
                            textBox.Font.Size,
                            FontStyle.Italic);

                // White is the resting back colour that pairs with the gray italic hint set just
                // above.
                textBox.BackColor = Color.White;
            }
        }
        
        #endregion

        #endregion
        #region Organizations

        /// <summary>
        /// Enter and Leave are wired to both entry boxes. Together with the mouse handlers they
        /// make the hint react to focus and to hover alike.
        /// </summary>
        private void txtTextBoxGeneric_Enter(object sender, EventArgs e)
        {
            TextControlEnterGeneric(
                (ToolStripTextBox)sender,
                GetSenderTextBoxLabel((ToolStripTextBox)sender));
        }

        private void txtTextBoxGeneric_Leave(object sender, EventArgs e)
        {
            TextControlLeaveGeneric(
                (ToolStripTextBox)sender,
                GetSenderTextBoxLabel((ToolStripTextBox)sender));
        }

        /// <summary>
        /// Mouse hover runs the same clear-hint step as focus, and mouse leave restores it if the
        /// box is empty.
        /// </summary>
        private void txtTextBoxGeneric_MouseEnter(object sender, EventArgs e)
        {
            TextControlEnterGeneric(
                (ToolStripTextBox)sender, 
                GetSenderTextBoxLabel((ToolStripTextBox)sender));
        }

        private void txtTextBoxGeneric_MouseLeave(object sender, EventArgs e)
        {
            TextControlLeaveGeneric(
                (ToolStripTextBox)sender,
                GetSenderTextBoxLabel((ToolStripTextBox)sender));
        }

        private void txtTextBoxGeneric_KeyDown(object sender, KeyEventArgs e)
        {
            TextControlEnterGeneric(
                (ToolStripTextBox)sender,
                GetSenderTextBoxLabel((ToolStripTextBox)sender));
        }

        #region Convert Between People and Organizations

        /// <summary>
        /// Unlike the person box, Tab has no case here, so it falls to the default branch and
        /// clears a showing hint.
        /// </summary>
        private void toolStripTextBoxNewOrganization_KeyDown(object sender, KeyEventArgs e)
        {
            ToolStripTextBox tsTextBox = (ToolStripTextBox)sender;

            switch (e.KeyCode)
            {
                case Keys.Return:

                    if (!string.IsNullOrWhiteSpace(tsTextBox.Text))
                    {
                        AddNewOrganization(tsTextBox.Text, this.itemsListControl, this.dataAccess);
                    }

                    // As in the person path, the box is emptied first so the leave helper below
                    // finds it empty and puts the hint back.
                    toolStripTextBoxNewOrganization.Text = string.Empty;
                    TextControlLeaveGeneric(
                        (ToolStripTextBox)sender,
                        GetSenderTextBoxLabel((ToolStripTextBox)sender));

                    break;

                default:

                    TextControlEnterGeneric(
                        (ToolStripTextBox)sender,
                        GetSenderTextBoxLabel((ToolStripTextBox)sender));

                    break;
            }
        }

        /// <summary>
        /// Unlike the person path, the name is not parsed before storing.
        /// </summary>
        public static OrganizationItem AddNewOrganization(
            string organizationName,
            ItemsListControl itemsListControl,
            IDataAccess dataAccess)
        {
            OrganizationItem org = dataAccess.CreateNewOrganizationItemObject(organizationName);

            dataAccess.AddInfoObject(org);

            // The organization row is added with the same flags and colour as a person row.
            itemsListControl.AddItemToListView(org, false, true, false, Color.Black, false);

            return org;
        }

        /// <summary>
        /// Only selected rows holding an OrganizationItem are converted; people and other tags are
        /// skipped, and the loop is empty when nothing is selected.
        /// </summary>
        private void itemToPersonToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.itemsListControl.lstItems.SelectedItems.Count > 0)
            {
                foreach (ListViewItem lvItem in this.itemsListControl.lstItems.SelectedItems)
                {
                    OrganizationItem org = lvItem.Tag as OrganizationItem;

                    if (org != null)
                    {
                        // The data access returns a new person object, and the old organization
                        // object is no longer referenced by this row.
                        PersonItem person = this.dataAccess.ConvertOrganizationToPerson(org, true);

                        // The row keeps its place but its Tag is swapped to the new object, so
                        // later lookups on this row see the person.
                        lvItem.Tag = person;
                        // Text is the row's first column. It now names the kind so the row matches
                        // its new Tag.
                        lvItem.Text = "Person";
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of the person conversion: only PersonItem rows change, and their label becomes
        /// "Org".
        /// </summary>
        private void itemToOrganizationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.itemsListControl.lstItems.SelectedItems.Count > 0)
            {
                foreach (ListViewItem lvItem in this.itemsListControl.lstItems.SelectedItems)
                {
                    PersonItem person = lvItem.Tag as PersonItem;

                    if (person != null)
                    {
                        OrganizationItem org = this.dataAccess.ConvertPersonToOrganization(person, true);

                        lvItem.Tag = org;
                        lvItem.Text = "Org";
                    }
                }
            }
        }

        #endregion

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// components owns the context menu strip, so disposing here also releases the menu and its
        /// items.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both entry boxes start in the same gray italic label state that TextControlLeaveGeneric
        /// restores. The Name values set here are the keys that GetSenderTextBoxLabel matches on.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.contextMenuStripPeopleOrgs = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripTextBoxNewPerson = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripTextBoxNewOrganization = new System.Windows.Forms.ToolStripTextBox();
            this.keyWordsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripTextBoxKeyWords = new System.Windows.Forms.ToolStripTextBox();
            this.convertToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toPersonToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toOrganizationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStripPeopleOrgs.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStripPeopleOrgs
            // 
            this.contextMenuStripPeopleOrgs.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripTextBoxNewPerson,
            this.toolStripTextBoxNewOrganization,
            this.keyWordsToolStripMenuItem,
            this.convertToolStripMenuItem});
            this.contextMenuStripPeopleOrgs.Name = "contextMenuStripPeople";
            this.contextMenuStripPeopleOrgs.Size = new System.Drawing.Size(211, 120);
            // 
            // toolStripTextBoxNewPerson
            // 
            this.toolStripTextBoxNewPerson.Font = new System.Drawing.Font("Calisto MT", 10F, System.Drawing.FontStyle.Italic);
            this.toolStripTextBoxNewPerson.ForeColor = System.Drawing.Color.Gray;
            this.toolStripTextBoxNewPerson.Name = "toolStripTextBoxNewPerson";
            this.toolStripTextBoxNewPerson.Size = new System.Drawing.Size(150, 23);
            this.toolStripTextBoxNewPerson.Text = AddNewPersonLabel;
            this.toolStripTextBoxNewPerson.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.toolStripTextBoxNewPerson.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.toolStripTextBoxNewPerson.KeyDown += new System.Windows.Forms.KeyEventHandler(this.toolStripTextBoxNewPerson_KeyDown);
            this.toolStripTextBoxNewPerson.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.toolStripTextBoxNewPerson.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // toolStripTextBoxNewOrganization
            // 
            this.toolStripTextBoxNewOrganization.Font = new System.Drawing.Font("Calisto MT", 10F, System.Drawing.FontStyle.Italic);
            this.toolStripTextBoxNewOrganization.ForeColor = System.Drawing.Color.Gray;
            this.toolStripTextBoxNewOrganization.Name = "toolStripTextBoxNewOrganization";
            this.toolStripTextBoxNewOrganization.Size = new System.Drawing.Size(150, 23);
            this.toolStripTextBoxNewOrganization.Text = AddNewOrgLabel;
            this.toolStripTextBoxNewOrganization.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.toolStripTextBoxNewOrganization.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.toolStripTextBoxNewOrganization.KeyDown += new System.Windows.Forms.KeyEventHandler(this.toolStripTextBoxNewOrganization_KeyDown);
            this.toolStripTextBoxNewOrganization.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.toolStripTextBoxNewOrganization.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // keyWordsToolStripMenuItem
            // 
            this.keyWordsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripTextBoxKeyWords});
            this.keyWordsToolStripMenuItem.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.keyWordsToolStripMenuItem.Name = "keyWordsToolStripMenuItem";
            this.keyWordsToolStripMenuItem.Size = new System.Drawing.Size(210, 22);
            this.keyWordsToolStripMenuItem.Text = "KeyWords";
            // 
            // toolStripTextBoxKeyWords
            // 
            this.toolStripTextBoxKeyWords.Name = "toolStripTextBoxKeyWords";
            this.toolStripTextBoxKeyWords.Size = new System.Drawing.Size(400, 23);
            // 
            // convertToolStripMenuItem
            // 
            this.convertToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toPersonToolStripMenuItem,
            this.toOrganizationToolStripMenuItem});
            this.convertToolStripMenuItem.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.convertToolStripMenuItem.Name = "convertToolStripMenuItem";
            this.convertToolStripMenuItem.Size = new System.Drawing.Size(210, 22);
            this.convertToolStripMenuItem.Text = "Convert";
            // 
            // toPersonToolStripMenuItem
            // 
            this.toPersonToolStripMenuItem.Name = "toPersonToolStripMenuItem";
            this.toPersonToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.toPersonToolStripMenuItem.Text = "To Person";
            this.toPersonToolStripMenuItem.Click += new System.EventHandler(this.itemToPersonToolStripMenuItem_Click);
            // 
            // toOrganizationToolStripMenuItem
            // 
            this.toOrganizationToolStripMenuItem.Name = "toOrganizationToolStripMenuItem";
            this.toOrganizationToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.toOrganizationToolStripMenuItem.Text = "To Organization";
            this.toOrganizationToolStripMenuItem.Click += new System.EventHandler(this.itemToOrganizationToolStripMenuItem_Click);
            // 
            // ContextMenuPeopleOrgs
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ContextMenuPeopleOrgs";
            this.Load += new System.EventHandler(this.ContextMenuPeopleOrgs_Load);
            this.contextMenuStripPeopleOrgs.ResumeLayout(false);
            this.contextMenuStripPeopleOrgs.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
