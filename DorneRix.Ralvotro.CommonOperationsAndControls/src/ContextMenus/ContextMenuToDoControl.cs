using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.CommonOperationsAndControls.ContextMenus
{
    public partial class ContextMenuToDoControl : UserControl
    {
        private readonly IDataAccess dataAccess;
        private readonly ItemsListControl itemsListControl;

        // If on Selected Topic View mode and a topic is selected
        // Display the option for new ToDo item under the group topic of the selected topic
        private readonly ToDoSelectedTopicView selectedTopicView;

        private readonly UpdateToDoItemsControlsDelegate updateToDoItemsControlsHandler;
        /// <summary>
        /// Placeholder texts, also assigned as the initial Text in InitializeComponent. Placeholder
        /// state is detected by plain text equality, so a box into which the user typed exactly its
        /// label text is cleared on the next enter or key press.
        /// </summary>
        private const string AddToDoTopicLabel = "New ToDo for This Topic";
        private const string AddToDoNonCatLabel = "New ToDo Non-Categorized";

        public ContextMenuToDoControl(IDataAccess setDataAccess, 
            ItemsListControl setItemsListControl,
            ToDoSelectedTopicView setSelectedTopicView,
            UpdateToDoItemsControlsDelegate setUpdateToDoItemsControlsCallback)
        {
            InitializeComponent();
            // Must follow InitializeComponent, since the strip and its items exist only after it
            // has built them.
            GlobalFormOperations.RouteMenuTextBoxInput(contextMenuStripToDo, contextMenuStripToDo.Items);
            dataAccess = setDataAccess;
            itemsListControl = setItemsListControl;
            selectedTopicView = setSelectedTopicView;
            updateToDoItemsControlsHandler = setUpdateToDoItemsControlsCallback;
        }

        private void ContextMenuToDoControl_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Maps a box to its placeholder by the Name set in the designer, so these case strings
        /// must match those names; any other name yields null.
        /// </summary>
        private string GetSenderTextBoxLabel(ToolStripTextBox senderTextBox)
        {
            string vLabel = null;
            switch (senderTextBox.Name)
            {
                case "toolStripTxtNewToDoSelTopic":
                    return AddToDoTopicLabel;
                case "toolStripTxtNewToDoNonCat":
                    return AddToDoNonCatLabel;
            }

            return vLabel;
        }
        
        /// <summary>
        /// Focus comes first so the mouse-enter handler can select text afterwards. Only a box
        /// still showing its placeholder is changed, switching to regular black on the shared entry
        /// color, so typed text is never cleared here.
        /// </summary>
        private void TextControlEnterGeneric(ToolStripTextBox textBox, string controlLabel)
        {
            textBox.Focus();
            if (textBox.Text == controlLabel)
            {
                textBox.Text = string.Empty;
                textBox.Font = new Font(textBox.Font.FontFamily, textBox.Font.Size, FontStyle.Regular);
                textBox.ForeColor = Color.Black;
                textBox.BackColor = GlobalFormOperations.TextBoxFieldEnterColor;
            }
        }

        /// <summary>
        /// Restores the placeholder and its gray italic look only when the box is empty; typed text
        /// stays.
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
            // Takes focus away from the box even when it holds text, handing it to the owning tool
            // strip.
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
        private void txtTextBoxGeneric_MouseEnter(object sender, EventArgs e)
        {
            // On mouse hover we need to call Focus() first thing in order to be able to call txtDataEntryField.SelectAll()
            var txtDataEntryField = (ToolStripTextBox)sender;
            TextControlEnterGeneric((ToolStripTextBox)sender, GetSenderTextBoxLabel((ToolStripTextBox)sender));
            txtDataEntryField.SelectAll();
        }

        /// <summary>
        /// Moving the pointer off a box acts like losing focus, so an empty box gets its
        /// placeholder back at once.
        /// </summary>
        private void txtTextBoxGeneric_MouseLeave(object sender, EventArgs e)
        {
            TextControlLeaveGeneric((ToolStripTextBox)sender, GetSenderTextBoxLabel((ToolStripTextBox)sender));
        }

        /// <summary>
        /// Every key press first clears a showing placeholder, so the first typed character lands
        /// in an empty box; only Return submits.
        /// </summary>
        private void txtTextBoxGeneric_KeyDown(object sender, KeyEventArgs e)
        {
            var txtDataEntryField = (ToolStripTextBox)sender;
            TextControlEnterGeneric((ToolStripTextBox)sender, GetSenderTextBoxLabel(txtDataEntryField));
            if (e.KeyCode == Keys.Return)
            {
                InfoObjectRalvotro topic = null;
                // Only the topic box resolves a topic; Return in the non-categorized box passes a
                // null topic.
                if (txtDataEntryField.Name == toolStripTxtNewToDoSelTopic.Name)
                {
                    // A topic chosen in the selected-topic view wins. The list is consulted only
                    // when all topics are shown or none is selected, and only when exactly one row
                    // is selected.
                    if (selectedTopicView != null && !selectedTopicView.ShowingAllTopics && selectedTopicView.SelectedTopic != null)
                    {
                        topic = selectedTopicView.SelectedTopic;
                    }
                    else if (itemsListControl != null && itemsListControl.lstItems.SelectedItems != null && itemsListControl.lstItems.SelectedItems.Count == 1)
                    {
                        // The Tag of each list row is assumed to be an InfoObjectRalvotro; any
                        // other Tag makes this cast throw.
                        var groupTopicOrTopic = (InfoObjectRalvotro)itemsListControl.lstItems.SelectedItems[0].Tag;
                        if (groupTopicOrTopic.IsGroupTopic)
                        {
                            topic = groupTopicOrTopic;
                        }
                        else if (groupTopicOrTopic.Relations.Any())
                        {
                            // For an item that is not a group topic, the target of its first
                            // relation is looked up as its topic. With no relations, the topic
                            // stays null.
                            topic = dataAccess.GetTopicById(groupTopicOrTopic.Relations.ToList()[0].Target.InfoObjectId, groupTopicOrTopic.Relations.ToList()[0].Target.ContextRelationId, 0, false, true, true);
                        }
                    }
                }

                // The trimmed text is passed even when empty, together with the list type of the
                // attached list control.
                GlobalFormOperations.CreateNewToDoItemAndAddToDb(txtDataEntryField.Text.Trim(), topic, itemsListControl.ToDoItemsListType, dataAccess);
                txtDataEntryField.Text = string.Empty;
                txtDataEntryField.Focus();
                if (updateToDoItemsControlsHandler != null)
                {
                    updateToDoItemsControlsHandler();
                }
            }
        }

        /// <summary>
        /// Fires both when the menu shows and when it hides, so visibility is recomputed on each
        /// change as well as on Opening.
        /// </summary>
        private void contextMenuStripToDo_VisibleChanged(object sender, EventArgs e)
        {
            SetVisibleContextMenuOptions();
        }

        /// <summary>
        /// In all-topics mode the list selection decides: one group-topic row shows only the topic
        /// box, one other row shows both boxes, and zero or several rows show only the
        /// non-categorized box. Outside that mode a selected topic shows only the topic box; with
        /// no selected topic, the previous visibility is kept.
        /// </summary>
        private void SetVisibleContextMenuOptions()
        {
            if (selectedTopicView.ShowingAllTopics)
            {
                if (itemsListControl.lstItems.SelectedItems != null && itemsListControl.lstItems.SelectedItems.Count == 1 && ((InfoObjectRalvotro)itemsListControl.lstItems.SelectedItems[0].Tag).IsGroupTopic)
                {
                    toolStripTxtNewToDoSelTopic.Visible = true;
                    toolStripTxtNewToDoNonCat.Visible = false;
                }
                else if (itemsListControl.lstItems.SelectedItems != null && itemsListControl.lstItems.SelectedItems.Count == 1)
                {
                    toolStripTxtNewToDoSelTopic.Visible = true;
                    toolStripTxtNewToDoNonCat.Visible = true;
                }
                else
                {
                    toolStripTxtNewToDoSelTopic.Visible = false;
                    toolStripTxtNewToDoNonCat.Visible = true;
                }
            }
            else if (selectedTopicView.SelectedTopic != null)
            {
                toolStripTxtNewToDoSelTopic.Visible = true;
                toolStripTxtNewToDoNonCat.Visible = false;
            }

            // Repaints the strip at once so changed item visibility shows while the menu is open.
            contextMenuStripToDo.Invalidate();
            contextMenuStripToDo.Refresh();
        }

        private void contextMenuStripToDo_Opened(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Setting visibility before the menu appears keeps it from opening with items left from
        /// the previous selection.
        /// </summary>
        private void contextMenuStripToDo_Opening(object sender, CancelEventArgs e)
        {
            SetVisibleContextMenuOptions();
        }
    }
}
