// Side panel of ItemsListControl that sorts the list by a date field or by name, ascending or descending; written from
// its callers (the SortListBy... methods of ItemsListControl).
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    /// <summary>
    /// Ascending and descending toggle buttons plus a field list; each effective change calls the
    /// single SortListBy... method of the parent that matches the field and direction.
    /// </summary>
    public class ItemsListSortingControl : UserControl
    {
        /// <summary>
        /// These strings are both the text shown in the field list and the switch keys in
        /// SortChoice_Changed, so each must stay unique.
        /// </summary>
        private const string CreationDateField = "Created";
        private const string ModifiedDateField = "Modified";
        private const string EventDateField = "Event Date";
        private const string NameField = "Name";

        private ItemsListControl parentItemsListControl;

        /// <summary>
        /// Public so the parent list can set them to mirror its own sort, with PopulatingControls
        /// set while it does.
        /// </summary>
        public RadioButton btnAsc;
        public RadioButton btnDesc;
        public ComboBox cmbSortField;

        public ItemsListSortingControl(ItemsListControl setParentItemsListControl)
        {
            this.parentItemsListControl = setParentItemsListControl;

            // Both radio buttons sit in this one container, so checking one unchecks the other.
            this.btnAsc = new RadioButton();
            this.btnAsc.Appearance = Appearance.Button;
            this.btnAsc.Text = "^";
            this.btnAsc.Location = new Point(0, 0);
            this.btnAsc.Size = new Size(19, 20);
            this.btnAsc.CheckedChanged += new EventHandler(this.SortChoice_Changed);
            this.btnDesc = new RadioButton();
            this.btnDesc.Appearance = Appearance.Button;
            this.btnDesc.Text = "v";
            this.btnDesc.Location = new Point(0, 22);
            this.btnDesc.Size = new Size(19, 20);
            // Descending is checked before its handler is attached, so this default raises no
            // sort.
            this.btnDesc.Checked = true;
            this.btnDesc.CheckedChanged += new EventHandler(this.SortChoice_Changed);
            this.cmbSortField = new ComboBox();
            // DropDownList allows only listed entries, so SelectedItem is one of the field
            // constants or null.
            this.cmbSortField.DropDownStyle = ComboBoxStyle.DropDownList;
            // Only the two date fields are listed at first; the event date and name fields are
            // added through the toggle methods.
            this.cmbSortField.Items.Add(CreationDateField);
            this.cmbSortField.Items.Add(ModifiedDateField);
            this.cmbSortField.Location = new Point(0, 44);
            // The closed box is 19 px wide, while DropDownWidth of 90 lets the open list show the
            // full field names.
            this.cmbSortField.Size = new Size(19, 21);
            this.cmbSortField.DropDownWidth = 90;
            // No field is selected at start, so nothing sorts until a field is picked.
            this.cmbSortField.SelectedIndexChanged += new EventHandler(this.SortChoice_Changed);

            this.Controls.Add(this.btnAsc);
            this.Controls.Add(this.btnDesc);
            this.Controls.Add(this.cmbSortField);
        }

        /// <summary>
        /// Set while the list mirrors its own sort into these controls, so their handlers do not sort again.
        /// </summary>
        public bool PopulatingControls { get; set; }

        /// <summary>
        /// Adds (or removes) the event date field in the field list; returns its index (-1 when removed).
        /// </summary>
        public int ToggleShowEventSortField(bool show)
        {
            return this.ToggleSortField(EventDateField, show);
        }

        /// <summary>
        /// Adds (or removes) the name field in the field list; returns its index (-1 when removed).
        /// </summary>
        public int ToggleShowNameSortField(bool show)
        {
            return this.ToggleSortField(NameField, show);
        }

        private int ToggleSortField(string field, bool show)
        {
            int index = this.cmbSortField.Items.IndexOf(field);

            // Repeated calls change nothing: showing a field already present returns its index,
            // and hiding a field already absent returns -1. Example: with Created and Modified
            // listed, showing Name returns 2.
            if (show && index < 0)
            {
                index = this.cmbSortField.Items.Add(field);
            }
            else if (!show && index >= 0)
            {
                this.cmbSortField.Items.RemoveAt(index);
                index = -1;
            }

            return index;
        }

        private void SortChoice_Changed(object sender, EventArgs e)
        {
            // Going from ascending to descending raises CheckedChanged on both buttons; the
            // unchecked-button test skips the one losing its check, so the list is sorted once.
            // For the combo box, sender is not a RadioButton, so button is null.
            RadioButton button = sender as RadioButton;
            if (this.PopulatingControls || this.cmbSortField.SelectedItem == null || (button != null && !button.Checked))
            {
                return;
            }

            // Example: field "Modified" with the up button checked calls
            // SortListByModifiedDateAsc.
            bool ascending = this.btnAsc.Checked;
            // A selected value that matches no case does nothing.
            switch ((string)this.cmbSortField.SelectedItem)
            {
                case CreationDateField:
                    if (ascending) this.parentItemsListControl.SortListByCreationDateAsc(); else this.parentItemsListControl.SortListByCreationDateDesc();
                    break;
                case ModifiedDateField:
                    if (ascending) this.parentItemsListControl.SortListByModifiedDateAsc(); else this.parentItemsListControl.SortListByModifiedDateDesc();
                    break;
                case EventDateField:
                    if (ascending) this.parentItemsListControl.SortListByEventDateAsc(); else this.parentItemsListControl.SortListByEventDateDesc();
                    break;
                case NameField:
                    if (ascending) this.parentItemsListControl.SortListByNameAsc(); else this.parentItemsListControl.SortListByNameDesc();
                    break;
            }
        }
    }
}
