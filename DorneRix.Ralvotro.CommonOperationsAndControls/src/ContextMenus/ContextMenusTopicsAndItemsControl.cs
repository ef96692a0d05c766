/*
 * Implements the right-click menus for a topics tree (contextMenuTopics) and an items list
 * (contextMenuItems). It reads the selection from the TopicControl tree and the ItemsListControl
 * list, writes changes through IDataAccess, and then refreshes the affected node or row. Before a
 * menu appears, its Opening/Opened handlers set which entries are visible and fill combo boxes;
 * VisibleChanged loads check states and keywords. While menu state is being filled in code,
 * populatingContextMenu is raised so the CheckedChanged and SelectedIndexChanged handlers do not
 * write back. Typing into the New Topic, New/Lookup Person or New/Lookup Organization boxes opens
 * one shared HoverSuggestionsForm (suggestHover). Each path that commits, switches box or closes
 * the menu closes, disposes and nulls that popup.
 */
using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.Ralvotro.CommonOperationsAndControls.SortingCompare;

using DorneRix.Ralvotro.CommonTypes;

using DorneRix.Ralvotro.WCFSharedContracts;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace DorneRix.Ralvotro.CommonOperationsAndControls.ContextMenus
{
    public partial class ContextMenusTopicsAndItemsControl : UserControl
    {
        /// <summary>
        /// Placeholder captions shown in gray italic while a box is empty. TextControlEnterGeneric
        /// compares the box text with these strings to tell a placeholder from real input. For
        /// example, a person box still reading "New/Lookup Person" is cleared on enter, while any
        /// other text is selected instead.
        /// </summary>
        private const string NewTopicLabel = "New Topic";
        private const string NewPersonLabel = "New/Lookup Person";
        private const string NewOrgLabel = "New/Lookup Organization";
        /// <summary>
        /// Used only when tree AfterSelect is forwarded to CommonTopicControlHandlers.
        /// </summary>
        private InformationTypesMap infoTypesMap;
        /// <summary>
        /// Source of the topics tree and of the multi-selection (SelectedTreeNodes) and pin set
        /// used throughout the handlers.
        /// </summary>
        private TopicControl topicControl;
        private ItemsListControl itemsListControl;
        /// <summary>
        /// Cached from topicControl in the constructor. Several handlers use this field and others
        /// call GetTreeViewTopics() again, so both must refer to the same tree.
        /// </summary>
        private TreeView treeViewTopics;
        private IDataAccess dataAccess;
        /// <summary>
        /// At most one suggestion popup exists at a time. Every close site disposes it and sets it
        /// to null, so HandleHoverSuggest builds a fresh one on the next keystroke. The IsDisposed
        /// check there covers a popup closed from its own side.
        /// </summary>
        private HoverSuggestionsForm suggestHover;
        /// <summary>
        /// Raised when Down moves focus into the popup list, which would otherwise make the topic
        /// menu close. contextMenuTopics_Closing cancels one close and clears the flag.
        /// DropDown_Closing cancels but leaves the flag set.
        /// </summary>
        private bool cancelTopicContextMenuClose;
        /// <summary>
        /// Called each time the items menu opens, to list the open items offered for association.
        /// When it is null, that combo is left as it was.
        /// </summary>
        private GetRegisteredOpenItemsDelegate getRegisteredOpenItemsHandler;
        /// <summary>
        /// True only while menu check boxes or combos are set from code. Handlers that persist
        /// changes test it first, so showing the current state never triggers a save or an Explorer
        /// launch.
        /// </summary>
        private bool populatingContextMenu;

        /// <summary>
        /// topicControl must not be null, because its tree is read here. The data access and
        /// callbacks are stored before InitializeComponent so they are in place before any
        /// designer-wired handler can run.
        /// </summary>
        public ContextMenusTopicsAndItemsControl(TopicControl setTopicControl, 
                                                 ItemsListControl setItemsListControl, 
                                                 IDataAccess setDataAccess,
                                                 GetRegisteredOpenItemsDelegate getRegisteredOpenItemsCallback,
                                                 InformationTypesMap setInfoTypesMap)
        {
            topicControl = setTopicControl;
            itemsListControl = setItemsListControl;
            treeViewTopics = topicControl.GetTreeViewTopics();
            dataAccess = setDataAccess;
            getRegisteredOpenItemsHandler = getRegisteredOpenItemsCallback;
            infoTypesMap = setInfoTypesMap;

            InitializeComponent();
            // Runs after InitializeComponent because both menus and their text boxes are only
            // created there. Each strip's own item collection is routed, so typed keys reach the
            // embedded ToolStripTextBoxes.
            GlobalFormOperations.RouteMenuTextBoxInput(contextMenuTopics, contextMenuTopics.Items);
            GlobalFormOperations.RouteMenuTextBoxInput(contextMenuItems, contextMenuItems.Items);
        }

        /// <summary>
        /// Attached to Load; it does nothing.
        /// </summary>
        private void ContextMenusTopicsAndItemsControl_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The shared handler runs first and handles Return (creating topics from the text). The
        /// suggestion popup is dealt with afterwards: a non-Return key refreshes the suggestions,
        /// and Return closes the popup.
        /// </summary>
        private void toolStripNewTopicTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            CommonTopicControlHandlers.toolStripNewTopicTextBox_KeyDown(sender, e, topicControl, contextMenuTopics, dataAccess);

            //suggestHover handling
            ToolStripTextBox textBox = (ToolStripTextBox)sender;

            if (e.KeyCode != Keys.Return)
            {
                // Any further typing clears the suggestion picked earlier. This makes the Return
                // handlers in the person and organization boxes create a new object instead of
                // associating a stale pick.
                GlobalFormOperations.HoverSuggestSelectedObject = null;
                // The popup is placed at the box's on-screen position. The text box location is
                // relative to its parent strip, so it is converted through that strip.
                Point location = textBox.GetCurrentParent().PointToScreen(textBox.TextBox.Location);
                HandleHoverSuggest(e, textBox, location);
            }
            else
            {
                if (suggestHover != null)
                {
                    suggestHover.Close();
                    suggestHover.Dispose();
                    suggestHover = null;
                }
            }
        }

        /// <summary>
        /// Shows the popup or refreshes it with results for the current text. On Down it hands
        /// keyboard focus to the list. All three text boxes use it.
        /// </summary>
        private void HandleHoverSuggest(KeyEventArgs e, ToolStripTextBox textBox, Point location)
        {
            // Any earlier subscription is removed first, so DropDown_Closing stays hooked only once
            // however many keys are typed.
            newItemToolStripMenuItem.DropDown.Closing -= DropDown_Closing;
            newItemToolStripMenuItem.DropDown.Closing += new ToolStripDropDownClosingEventHandler(DropDown_Closing);
            if (suggestHover == null || suggestHover.IsDisposed)
            {
                // A new popup is given the topic menu as owner, the inner TextBox as input source,
                // and SetSelectedSuggestedObjectHandler as the callback that runs when a
                // suggestion is chosen.
                suggestHover = new HoverSuggestionsForm(dataAccess, location, contextMenuTopics, textBox.TextBox, SetSelectedSuggestedObjectHandler, null, null, null, -1);
                suggestHover.Show();
                GetSuggestions(textBox);
            }
            else
            {
                GetSuggestions(textBox);
            }
            // Down only moves into the popup when there is at least one result. Row 0 is selected
            // so Return or Enter in the list acts on a real entry. The flag is set first because
            // activating the popup takes focus from the menu, and contextMenuTopics_Closing must
            // cancel that close.
            if (e.KeyCode == Keys.Down)
            {
                if(suggestHover != null)
                {
                    if (suggestHover.SuggestionsListControl.lstItems.Items.Count > 0)
                    {
                        cancelTopicContextMenuClose = true;
                        suggestHover.Activate();
                        suggestHover.SuggestionsListControl.Focus();
                        suggestHover.SuggestionsListControl.lstItems.Focus();
                        suggestHover.SuggestionsListControl.lstItems.Items[0].Selected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Runs when a suggestion is picked. With a tree node selected, the pick is associated
        /// under that node's object. Without one, it is added as a root topic unless a root node
        /// already has its value as key. Afterwards the popup and both menus are closed, whichever
        /// path ran.
        /// </summary>
        private void SetSelectedSuggestedObjectHandler(InfoObjectRalvotro selectedSuggestObject)
        {
            TreeNode selectedTopic = topicControl.GetTreeViewTopics().SelectedNode;
            List<InfoObjectRalvotro> objectsToProcess = new List<InfoObjectRalvotro>();
            if (selectedTopic != null)
            {
                InfoObjectRalvotro selectedTopicObject = (InfoObjectRalvotro)(topicControl.GetTreeViewTopics().SelectedNode).Tag;
                AssociateObjectWithSelectedObject(selectedSuggestObject, selectedTopicObject);
            }
            else
            {
                // Nodes.Find matches node Name keys, and the false argument limits the search to
                // root nodes. If a root named like the pick exists, objectsToProcess stays empty,
                // so AddNewTopicNodes receives an empty list.
                TreeNode[] existingTopicNodes = topicControl.GetTreeViewTopics().Nodes.Find(selectedSuggestObject.CurrentValue, false);
                if (existingTopicNodes.Length == 0)
                {   
                    //if the object is an inversion make sure to set relation ids and context path to null.
                    if (selectedSuggestObject.HasInversions)
                    {
                        // An object with inversions is placed at root as an inversion. Its
                        // relation ids, context path and file fields are cleared so it carries no
                        // position from another tree context.
                        selectedSuggestObject.IsInversion = true;
                        selectedSuggestObject.ContextRelationId = 0;
                        selectedSuggestObject.ParentContextRelationId = 0;
                        selectedSuggestObject.ContextPath = string.Empty;
                        selectedSuggestObject.FileExtension = null;
                        selectedSuggestObject.FilePath = null;
                    }

                    objectsToProcess.Add(selectedSuggestObject);
                }

                CommonTopicControlHandlers.AddNewTopicNodes(topicControl, objectsToProcess, dataAccess);
            }

            if (suggestHover != null)
            {
                suggestHover.Close();
                suggestHover.Dispose();
                suggestHover = null;
            }

            if (contextMenuTopics.Visible)
            {
                contextMenuTopics.Close();
            }

            if (contextMenuItems.Visible)
            {
                contextMenuItems.Close();
            }
        }

        /// <summary>
        /// Attached to the New Item submenu. A close is cancelled while the global mouse position
        /// lies strictly inside the popup bounds, for example when clicking a suggestion. Edge
        /// pixels count as outside. A close is also cancelled while cancelTopicContextMenuClose is
        /// set; this handler does not reset that flag.
        /// </summary>
        private void DropDown_Closing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            if (suggestHover != null)
            {
                Point globalMouse = GlobalMouseHandler.Instance.MousePosition;
                if (globalMouse.X > suggestHover.Bounds.Left)
                {
                    if (globalMouse.X < suggestHover.Bounds.Right)
                    {
                        if (globalMouse.Y > suggestHover.Bounds.Top)
                        {
                            if (globalMouse.Y < suggestHover.Bounds.Bottom)
                            {
                                e.Cancel = true;
                                cancelTopicContextMenuClose = false;
                            }
                        }
                    }
                }
                // Applies even when the mouse is outside the popup, so keyboard focus moving into
                // the list does not collapse the submenu.
                if (cancelTopicContextMenuClose)
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Queries only for text that is not empty or all spaces. Such a box leaves the previous results in the popup.
        /// Results are capped at 500 rows.
        /// </summary>
        private void GetSuggestions(ToolStripTextBox searchTextBox)
        {
            if (suggestHover != null)
            {
                if (!string.IsNullOrWhiteSpace(searchTextBox.Text))
                {
                    ICollection<InfoObjectSearchCompareResult> suggestionResults = dataAccess.SearchTopicsAndItemsCombinedResult(searchTextBox.Text,
                                                                                                                                 null,
                                                                                                                                 null,
                                                                                                                                 false,
                                                                                                                                 true,
                                                                                                                                 true,
                                                                                                                                 true);
                    suggestHover.SuggestionsListControl.ShowSearchResultItems(suggestionResults, null, true, false, 500);
                }
            }
        }

        /// <summary>
        /// The tree mouse handlers pass straight through to CommonTopicControlHandlers, with the
        /// cached tree and topicControl as context.
        /// </summary>
        private void treeViewTopics_MouseMove(object sender, MouseEventArgs e)
        {
            CommonTopicControlHandlers.treeViewTopics_MouseMove(sender, e, treeViewTopics, topicControl);
        }

        /// <summary>
        /// Entering the box discards its contents, whether placeholder or typed text.
        /// </summary>
        private void toolStripTextBox_MouseEnter(object sender, EventArgs e)
        {
            FocusMenuTextBoxForTextEntry((ToolStripTextBox)sender);
        }


        /// <summary>
        /// Requires the sender to have at least one drop-down item. Its first child is set to a
        /// gray prompt caption.
        /// </summary>
        private void noteToolStripMenuItem_MouseEnter(object sender, EventArgs e)
        {
            ToolStripMenuItem itemToReset = (ToolStripMenuItem)sender;
            itemToReset.DropDownItems[0].Text = "Type Title Here";
            itemToReset.DropDownItems[0].ForeColor = Color.LightGray;
        }
        
        /// <summary>
        /// Static so other controls can share it. It focuses the box, clears it and switches to
        /// black text, with no check for placeholder text.
        /// </summary>
        public static void FocusMenuTextBoxForTextEntry(ToolStripTextBox textBox)
        {
            textBox.Focus();
            textBox.Text = string.Empty;
            textBox.ForeColor = Color.Black;
        }
        
        /// <summary>
        /// Same reset as above, but through ResetToolStripMenuChildTextBox with a different
        /// caption.
        /// </summary>
        private void todoToolStripMenuItem_MouseEnter(object sender, EventArgs e)
        {
            ToolStripMenuItem itemToReset = (ToolStripMenuItem)sender;
            ResetToolStripMenuChildTextBox(itemToReset, "Enter Title Here");
        }

        /// <summary>
        /// Does nothing when the item has no drop-down children. Otherwise only the first child is
        /// reset.
        /// </summary>
        public static void ResetToolStripMenuChildTextBox(ToolStripMenuItem itemToReset, string resetLabelText)
        {
            if (itemToReset.DropDownItems.Count > 0)
            {
                itemToReset.DropDownItems[0].Text = resetLabelText;
                itemToReset.DropDownItems[0].ForeColor = Color.LightGray;
            }
        }

        private void treeViewTopics_MouseDown(object sender, MouseEventArgs e)
        {
            CommonTopicControlHandlers.treeViewTopics_MouseDown(sender, e, treeViewTopics, topicControl, dataAccess);
        }

        private void treeViewTopics_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            CommonTopicControlHandlers.treeViewTopics_NodeMouseClick(sender, e, topicControl);
        }

        private void treeViewTopics_MouseLeave(object sender, EventArgs e)
        {
            CommonTopicControlHandlers.treeViewTopics_MouseLeave(sender, e, topicControl);
        }

        private void treeViewTopics_AfterSelect(object sender, TreeViewEventArgs e)
        {
            CommonTopicControlHandlers.treeViewTopics_AfterSelect(sender, e, topicControl, dataAccess, infoTypesMap);
        }

        /// <summary>
        /// If the suggestion popup is visible, the first hover only closes it and returns, so
        /// preparing the box for input takes another hover. Otherwise sibling submenus are
        /// collapsed and the box is switched from placeholder to input style. The cast requires the
        /// box to sit directly in a ContextMenuStrip.
        /// </summary>
        private void newTopicFactToolStripMenuItem_MouseEnter(object sender, EventArgs e)
        {
            //before we do anything check to see if the hover suggest form is open.
            //if it is just close it and exit this routine 
            if (suggestHover != null)
            {
                if (suggestHover.Visible)
                {
                    suggestHover.Close();
                    suggestHover.Dispose();
                    suggestHover = null;
                    return;
                }
            }
            
            ToolStripTextBox textBox = (ToolStripTextBox)sender;

            //close any sub menus that are open in the parent menu.
            ContextMenuStrip parentMenu = (ContextMenuStrip)textBox.GetCurrentParent();
            foreach (ToolStripItem menuItem in parentMenu.Items)
            {
                ToolStripMenuItem dropDownItem = menuItem as ToolStripMenuItem;
                if (dropDownItem != null)
                {
                    dropDownItem.HideDropDown();
                }
            }

            //set focus on the textbox so automatically the hover suggest will open when the text is entered.
            textBox.Focus();
            textBox.Text = string.Empty;
            // Replaces the italic placeholder font with the same family and size in regular style.
            textBox.Font = new Font(textBox.Font.FontFamily, textBox.Font.Size, FontStyle.Regular);
            textBox.ForeColor = Color.Black;
            textBox.BackColor = GlobalFormOperations.TextBoxFieldEnterColor;
        }

        /// <summary>
        /// Finds the entry by its Name key in menuStrip.Items and restores the "New Topic" caption
        /// in silver italic. The lookup result is cast and used directly, so the key must match an
        /// item in that strip.
        /// </summary>
        public static void ResetTopicContextMenuLabels(ContextMenuStrip menuStrip)
        {
            ToolStripTextBox topicToolStripMenuItem = (ToolStripTextBox)menuStrip.Items["newTopicFactToolStripMenuItem"];
            topicToolStripMenuItem.Text = NewTopicLabel;
            topicToolStripMenuItem.Font = new Font(topicToolStripMenuItem.Font.FontFamily, topicToolStripMenuItem.Font.Size, FontStyle.Italic);
            topicToolStripMenuItem.ForeColor = Color.Silver;
        }

        /// <summary>
        /// Opens a new correlations window without blocking the menu.
        /// </summary>
        private void allToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frmCorrelations fCorrelations = new frmCorrelations();
            fCorrelations.Show();
        }
        
        /// <summary>
        /// Several sibling entries share this behavior: hovering them passes the New Topic box to
        /// toolStripNewTopicTextBox_MouseLeave. If the box is empty, it gets its placeholder back
        /// and loses keyboard focus.
        /// </summary>
        private void newItemToolStripMenuItem_MouseEnter(object sender, EventArgs e)
        {
            toolStripNewTopicTextBox_MouseLeave(newTopicToolStripMenuItem, e);
        }
        
        private void classTemplateToolStripMenuItem_MouseEnter(object sender, EventArgs e)
        {
            toolStripNewTopicTextBox_MouseLeave(newTopicToolStripMenuItem, e);
        }
        
        private void viewCorrelationsToolStripMenuItem1_MouseEnter(object sender, EventArgs e)
        {
            toolStripNewTopicTextBox_MouseLeave(newTopicToolStripMenuItem, e);
        }

        private void keywordsToolStripMenuItem_MouseEnter(object sender, EventArgs e)
        {
            toolStripNewTopicTextBox_MouseLeave(newTopicToolStripMenuItem, e);
        }

        /// <summary>
        /// The new To Do is linked to the selected tree object. It is left unlinked when nothing is
        /// selected or when the node's value is the "Non-Categorized Items" bucket, which is
        /// matched by display text.
        /// </summary>
        private void toolStripMenuItemToDo_Click(object sender, EventArgs e)
        {
            InfoObjectRalvotro associateTo = null;
            if (treeViewTopics.SelectedNode != null)
            {
                associateTo = (InfoObjectRalvotro)treeViewTopics.SelectedNode.Tag;
                if (associateTo.CurrentValue == "Non-Categorized Items")
                {
                    associateTo = null;
                }
            }
            GenericItemForm item = new GenericItemForm(associateTo, topicControl, itemsListControl, dataAccess, null, null, true);
            item.Text = "To Do";
            item.Show();
            // These adjustments are made after Show, so the form appears first and is then locked
            // to a to-do: the to-do box is checked and hidden, and the other kind check boxes are
            // hidden.
            item.chkToDo.Checked = true;
            item.chkToDo.Visible = false;
            item.ToggleToDoNoteVisible(false);
            item.chkAgreement.Visible = false;
            item.chkIssue.Visible = false;            
            item.chkResearch.Visible = false;
        }

        private void ContextMenusTopicsAndItemsControl_VisibleChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Runs only on becoming visible. With exactly one selected item, its to-do state and
        /// keywords are loaded. With zero or several, the keywords box is blanked so no single
        /// item's keywords appear to apply to all. The custom-ordering check is refreshed in both
        /// cases.
        /// </summary>
        private void contextMenuItems_VisibleChanged(object sender, EventArgs e)
        {
            if (contextMenuItems.Visible)
            {
                ICollection<Item> selectedItems = CommonItemControlHandlers.GetSelectedItemsFromListView(itemsListControl.lstItems, dataAccess);
                List<Item> selectedList = selectedItems.ToList();

                if (selectedList != null && selectedList.Count == 1)
                {
                    PopulateItemsContextMenu(selectedList[0]);
                }
                else
                {
                    toolStripTextBoxKeyWordsItem.Text = string.Empty;
                }

                GetSortGroupPropertiesForContextMenuItems();
            }
        }

        /// <summary>
        /// Loads a topic's state into the Set Properties submenu with saving suppressed. "Is
        /// Completed" is enabled only for to-dos and is checked when CompletedDate has a value. For
        /// example, a to-do with no completion date shows "Is To Do" checked, "Is Completed"
        /// enabled and unchecked.
        /// </summary>
        public void GetTopicPropertiesForContextMenu(InfoObjectRalvotro topic)
        {
            this.populatingContextMenu = true;

            if(topic.IsToDo == true)
            {
                isToDoTopicToolStripMenuItem1.Checked = true;
                isCompletedToolStripMenuItem1.Enabled = true;

                if(topic.CompletedDate != null)
                {
                    isCompletedToolStripMenuItem1.Checked = true;
                }
                else
                {
                    isCompletedToolStripMenuItem1.Checked = false;
                }
            }
            else
            {
                isToDoTopicToolStripMenuItem1.Checked = false;
                isCompletedToolStripMenuItem1.Enabled = false;
                isCompletedToolStripMenuItem1.Checked = false;
            }

            toolStripTextBoxKeyWordsTopic.Text = topic.KeyWords;

            this.populatingContextMenu = false;
        }

        /// <summary>
        /// The check mirrors ParentTopic.UseCustomChildOrdering and is cleared when the list has no
        /// parent topic. Raising the flag keeps useCustomOrderingToolStripMenuItem_CheckedChanged
        /// from saving the topic and reloading the list.
        /// </summary>
        public void GetSortGroupPropertiesForContextMenuItems()
        {
            this.populatingContextMenu = true;
            if (this.itemsListControl.ParentTopic != null && this.itemsListControl.ParentTopic.UseCustomChildOrdering)
            {
                this.useCustomOrderingToolStripMenuItem.Checked = true;
            }
            else
            {
                this.useCustomOrderingToolStripMenuItem.Checked = false;
            }
            this.populatingContextMenu = false;
        }

        /// <summary>
        /// The item version of GetTopicPropertiesForContextMenu. A null item leaves the check boxes
        /// and keywords as they were, and the flag is still lowered.
        /// </summary>
        public void PopulateItemsContextMenu(Item item)
        {
            this.populatingContextMenu = true;
            if (item != null)
            {
                if (item.IsToDo == true)
                {
                    isToDoToolStripMenuItem.Checked = true;
                    isCompletedToolStripMenuItem.Enabled = true;

                    if (item.CompletedDate != null)
                    {
                        isCompletedToolStripMenuItem.Checked = true;
                    }
                    else
                    {
                        isCompletedToolStripMenuItem.Checked = false;
                    }
                }
                else
                {
                    isToDoToolStripMenuItem.Checked = false;
                    isCompletedToolStripMenuItem.Enabled = false;
                    isCompletedToolStripMenuItem.Checked = false;
                }

                toolStripTextBoxKeyWordsItem.Text = item.KeyWords;
            }
            this.populatingContextMenu = false;
        }

        /// <summary>
        /// Applies the new check state to every selected row, not only the one whose state was
        /// displayed. Each item is saved through UpdateObjectsContextSpecificProperties, and every
        /// instance of it in the list is redrawn.
        /// </summary>
        private void isToDoToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
        {
            if (!this.populatingContextMenu)
            {
                ICollection<Item> selectedItems = CommonItemControlHandlers.GetSelectedItemsFromListView(itemsListControl.lstItems, dataAccess);
                foreach (Item selectedItem in selectedItems)
                {
                    selectedItem.IsToDo = isToDoToolStripMenuItem.Checked;
                    dataAccess.UpdateObjectsContextSpecificProperties(selectedItem);
                    itemsListControl.RefreshAllInstancesOfObjectInView(selectedItem);
                }
            }
        }

        /// <summary>
        /// Click and hover both preload the topic rename box.
        /// </summary>
        private void changeNameToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ChangeNameToolStripMenuEnter(sender, e);
        }

        /// <summary>
        /// Fills the rename box from the node's display text rather than from the object's value.
        /// Root-level objects with inversions get the text but a disabled box, and the method
        /// returns before focusing. Otherwise the text is selected so typing replaces it. Each call
        /// reloads the text, replacing anything typed so far.
        /// </summary>
        private void ChangeNameToolStripMenuEnter(object sender, EventArgs e)
        {
            TreeView topicsTree = topicControl.GetTreeViewTopics();
            if (topicsTree.SelectedNode != null)
            {
                InfoObjectRalvotro infoObject = (InfoObjectRalvotro)topicsTree.SelectedNode.Tag;

                txtChangeTopicName.Text = topicsTree.SelectedNode.Text;

                //if an object ha(s) inversions and it is root level, disable this control
                //we dont want to edit inversion names.
                if (infoObject.HasInversions && topicsTree.SelectedNode.Level == 0)
                {
                    txtChangeTopicName.Enabled = false;
                    return;
                }
                else
                {
                    txtChangeTopicName.Enabled = true;
                }

                txtChangeTopicName.Focus();
                txtChangeTopicName.Select(0, txtChangeTopicName.Text.Length);

            }
        }

        /// <summary>
        /// Return with non-blank text renames the selected topic node and hides the menu. Blank
        /// text leaves the menu open. Space title-cases the text typed so far.
        /// </summary>
        private void txtChangeTopicName_KeyDown(object sender, KeyEventArgs e)
        {
            ToolStripTextBox textBox = (ToolStripTextBox)sender;

            //process the value entered into the textbox to make sure it is first capital.
            switch (e.KeyCode)
            {
                case Keys.Return:
                    if (!string.IsNullOrWhiteSpace(textBox.Text))
                    {
                        TreeNode selectedNode = topicControl.GetTreeViewTopics().SelectedNode;
                        if (selectedNode != null)
                        {
                            InfoObjectRalvotro selectedObject = (InfoObjectRalvotro)selectedNode.Tag;
                            string toDoDeadlineText = TimeTransformsForForms.GetDeadlineTextFromDate(selectedObject.ToDoDeadline);
                            ToDoDeadlineTypes deadlineType = TimeTransformsForForms.ConvertStringToToDoType(toDoDeadlineText);
                            selectedObject.CurrentValue = DorneRix.Ralvotro.CommonAnalytics.StringNormalization.NormalizeToTitleCaseLongString(textBox.Text);

                            // For a person, the new name is split into its parts through
                            // ParseNameForPersonItem before saving. The parsed extra data it
                            // returns is not used here.
                            if (selectedObject.IsPerson)
                            {
                                DataCompositionAndParsing.ParseNameForPersonItem((PersonItem)selectedObject, dataAccess);
                            }

                            dataAccess.UpdateInfoObject(selectedObject, deadlineType, true, false, false, true);

                            // The node shows the normalized value, so the tree matches what was
                            // saved rather than the raw typed text.
                            topicControl.GetTreeViewTopics().SelectedNode.Text = selectedObject.CurrentValue;
                        }

                        contextMenuTopics.Visible = false;
                    }
                    break;
                // KeyDown runs before the space is inserted. nextIndex is SelectionStart + 1, and
                // a single character at that index is never empty, so the method returns whenever
                // nextIndex is inside the text. For example, with "new top" (length 7) and the
                // caret at 7 or 6, the text is title-cased; with the caret at 3 it is left alone.
                case Keys.Space:
                    int nextIndex = textBox.SelectionStart + 1;
                    //only normalize on next word.
                    if (nextIndex < textBox.Text.Length)
                    {
                        if (textBox.Text.Substring(nextIndex, 1) != string.Empty)
                        {
                            return;
                        }
                    }

                    textBox.Text = DorneRix.Ralvotro.CommonAnalytics.StringNormalization.NormalizeToTitleCaseLongString(textBox.Text);

                    // Moves the caret to the end after the text is replaced, so typing continues
                    // after the normalized words.
                    textBox.Select(textBox.Text.Length, textBox.Text.Length);

                    break;
            }
        }
        
        /// <summary>
        /// Runs when the box's AcceptsTab property value changes, not on typed keys. It hands the
        /// current text to the shared topic-creation routine.
        /// </summary>
        private void newTopicFactToolStripMenuItem_AcceptsTabChanged(object sender, EventArgs e)
        {
            ToolStripTextBox textBox = (ToolStripTextBox)sender;
            
            CommonTopicControlHandlers.CreateNewTopicsFromTextBoxText(textBox, topicControl, contextMenuTopics, dataAccess);
        }


        private void isSummaryItemToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
        {

        }
        
        private void isSummaryItemToolStripMenuItem_Click(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Finds the summary-items topic for the selected tree topic and the first selected item.
        /// Every selected item is then linked beneath it with a StructuralParentChild relation. The
        /// child path is the summary topic's path plus a backslash and the item value; for example
        /// "Projects\Summary" and "Report" give "Projects\Summary\Report". Nothing runs while the
        /// menu is being populated.
        /// </summary>
        private void makeThisItemASummaryItemToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!this.populatingContextMenu)
            {
                ICollection<Item> selectedItems = CommonItemControlHandlers.GetSelectedItemsFromListView(itemsListControl.lstItems, dataAccess);
                InfoObjectRalvotro summaryItemTopic = null;
                if (selectedItems != null)
                {
                    if (selectedItems.Count > 0)
                    {
                        summaryItemTopic = GlobalFormOperations.GetSummaryItemsTopicForSelectedTopicAndItem(topicControl, dataAccess, selectedItems.ToList<Item>()[0]);

                        foreach (Item selectedItem in selectedItems)
                        {
                            dataAccess.AddRelationUnique(RelationTypes.StructuralParentChild,
                                                         summaryItemTopic.ContextPath + "\\" + selectedItem.CurrentValue, selectedItem, 
                                                         summaryItemTopic.InfoObjectId, true, false, summaryItemTopic.ContextRelationId ,true, selectedItem.ContextRelationId, true);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Marks each selected item as a topic and saves it. The selected tree node's children are
        /// then reloaded so the new topics appear under it.
        /// </summary>
        private void makeThisItemATopicToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ICollection<Item> selectedItems = CommonItemControlHandlers.GetSelectedItemsFromListView(itemsListControl.lstItems, dataAccess);
            if (selectedItems != null && selectedItems.Count > 0)
            {
                foreach (Item selectedItem in selectedItems)
                {
                    selectedItem.IsTopic = true;
                    dataAccess.UpdateInfoObject(selectedItem, ToDoDeadlineTypes.Unspecified, false, true, false, true);
                }

                //refresh the list this item was selected from.
                CommonTopicControlHandlers.RefreshTreeNodeChildren(topicControl, treeViewTopics.SelectedNode, dataAccess, null);
            }
        }

        /// <summary>
        /// Same association rule as the To Do entry. The form is opened for a note and focus is put
        /// in its title field.
        /// </summary>
        private void toolStripMenuItemNote_Click(object sender, EventArgs e)
        {
            InfoObjectRalvotro associateTo = null;
            if (treeViewTopics.SelectedNode != null)
            {
                associateTo = (InfoObjectRalvotro)treeViewTopics.SelectedNode.Tag;
                if (associateTo.CurrentValue == "Non-Categorized Items")
                {
                    associateTo = null;
                }
            }
            GenericItemForm item = new GenericItemForm(associateTo, topicControl, itemsListControl, dataAccess, null, null, false);
            item.Text = "Note";
            item.Show();
            item.txtTitle.Focus();
        }

        /// <summary>
        /// Writes the to-do state to the single selected tree node only, even when several nodes
        /// are multi-selected.
        /// </summary>
        private void isToDoTopicToolStripMenuItem1_CheckStateChanged(object sender, EventArgs e)
        {
            if(!this.populatingContextMenu)
            {
                TreeNode selectedTopicNode = topicControl.GetTreeViewTopics().SelectedNode;
                if (selectedTopicNode != null)
                {
                    InfoObjectRalvotro selectedTopic = (InfoObjectRalvotro)selectedTopicNode.Tag;
                    selectedTopic.IsToDo = isToDoTopicToolStripMenuItem1.Checked;
                    dataAccess.UpdateObjectsContextSpecificProperties(selectedTopic);
                }
            }
        }
        
        /// <summary>
        /// In both directions the New Topic text is nulled and then passed to the MouseLeave
        /// handler, which puts back the placeholder because the box is now empty. On show, the
        /// selected topic's properties are loaded. On hide, the suggestion popup is closed as well.
        /// </summary>
        private void contextMenuTopics_VisibleChanged(object sender, EventArgs e)
        {
            if(contextMenuTopics.Visible == true)
            {
                //turn off the tool strip text bob before visiting the root level, otherwise it prompts a new topic context
                newTopicToolStripMenuItem.Text = null;
                toolStripNewTopicTextBox_MouseLeave(newTopicToolStripMenuItem, e);
                TreeNode selectedNode = topicControl.GetTreeViewTopics().SelectedNode;
                if (selectedNode != null)
                {
                    InfoObjectRalvotro selectedTopic = (InfoObjectRalvotro)selectedNode.Tag;

                    GetTopicPropertiesForContextMenu(selectedTopic);
                }

            }
            else
            {
                //turn off the tool strip text bob before visiting the root level, otherwise it prompts a new topic context
                newTopicToolStripMenuItem.Text = null;
                toolStripNewTopicTextBox_MouseLeave(newTopicToolStripMenuItem, e);

                //close the hover suggestion control if it's open.
                if (suggestHover != null)
                {
                    suggestHover.Close();
                    suggestHover.Dispose();
                    suggestHover = null;
                }
            }
        }

        /// <summary>
        /// Acts only when exactly one item is selected. A file path opens Explorer with that file
        /// selected; a directory path opens the directory; a path that is neither does nothing. For
        /// example, a path like D:\Docs\plan.txt gives the arguments ` /select,
        /// "D:\Docs\plan.txt"`, with its parent directory as working directory.
        /// </summary>
        private void openFileLocationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ICollection<Item> selectedItems = CommonItemControlHandlers.GetSelectedItemsFromListView(itemsListControl.lstItems, dataAccess);
            
            if (selectedItems.Count == 1)
            {
                Item selectedItem = selectedItems.ToList<Item>()[0];

                //if its a file that exists open its path.
                if (System.IO.File.Exists(selectedItem.FilePath))
                {
                    System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo("explorer.exe");
                    startInfo.Arguments = " /select, \"" + selectedItem.FilePath + "\"";
                    GlobalFormOperations.StartWindowsProgram(startInfo, StringParsing.ParseParentDirectoryFromFileOrDirPath(selectedItem.FilePath));
                }
                else if (System.IO.Directory.Exists(selectedItem.FilePath))
                {
                    System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo("explorer.exe");
                    startInfo.Arguments = "\"" + selectedItem.FilePath + "\"";
                    GlobalFormOperations.StartWindowsProgram(startInfo, selectedItem.FilePath);
                }
            }
        }

        /// <summary>
        /// Opens the organization details form for the selected tree object, or for none when no
        /// node is selected.
        /// </summary>
        private void organizationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TreeNode selectedNode = null;
            selectedNode = topicControl.GetTreeViewTopics().SelectedNode;
            InfoObjectRalvotro selectedObject = null;
            if (selectedNode != null)
            {
                selectedObject = (InfoObjectRalvotro)selectedNode.Tag;
            }

            PersonOrgDetailsForm detailsForm = new PersonOrgDetailsForm(dataAccess, InfoObjectTypes.Organization, selectedObject, this.topicControl);
            detailsForm.Show();
        }

        /// <summary>
        /// Uses the same mouse-inside-popup test as DropDown_Closing. Here the cancel flag is
        /// honoured once and then cleared. When a close goes ahead while the popup exists,
        /// DropDown_Closing is removed from the New Item submenu. With no popup, the close proceeds
        /// and the subscription is left in place; the -= before += in HandleHoverSuggest keeps it
        /// from being added twice.
        /// </summary>
        private void contextMenuTopics_Closing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            if (suggestHover != null)
            {
                Point globalMouse = GlobalMouseHandler.Instance.MousePosition;
                if (globalMouse.X > suggestHover.Bounds.Left)
                {
                    if (globalMouse.X < suggestHover.Bounds.Right)
                    {
                        if (globalMouse.Y > suggestHover.Bounds.Top)
                        {
                            if (globalMouse.Y < suggestHover.Bounds.Bottom)
                            {
                                e.Cancel = true;
                                cancelTopicContextMenuClose = false;
                            }
                        }
                    }
                }
                if (cancelTopicContextMenuClose)
                {
                    e.Cancel = true;
                    cancelTopicContextMenuClose = false;
                    return;
                }
                //remove the closing event on the sub context menu for suggesting new objects
                newItemToolStripMenuItem.DropDown.Closing -= DropDown_Closing;
            }
        }

        /// <summary>
        /// The tree is reloaded from the parent, or from the node itself at root. At root the
        /// node's Tag is first replaced with the converted object.
        /// </summary>
        private void convertToOrganizationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TreeView topicsTree = topicControl.GetTreeViewTopics();

            if (topicsTree.SelectedNode != null)
            {
                TreeNode selectedChildItem = topicsTree.SelectedNode;
                // The as-cast makes the conversion apply only to person objects; any other node is
                // ignored.
                PersonItem convertPerson = selectedChildItem.Tag as PersonItem;

                if (convertPerson != null)
                {
                    OrganizationItem newOrg = dataAccess.ConvertPersonToOrganization(convertPerson, true);
                    if (topicsTree.SelectedNode.Parent != null)
                    {
                        CommonTopicControlHandlers.RefreshTreeNodeChildren(topicControl, topicsTree.SelectedNode.Parent, dataAccess, null);
                    }
                    else
                    {
                        topicsTree.SelectedNode.Tag = newOrg;
                        CommonTopicControlHandlers.RefreshTreeNodeChildren(topicControl, topicsTree.SelectedNode, dataAccess, null);
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of convertToOrganizationToolStripMenuItem_Click: converts an organization node to
        /// a person. A non-root node is reloaded from its parent, and a root node gets the new
        /// person as Tag and is reloaded itself.
        /// </summary>
        private void convertToPersonToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TreeView topicsTree = topicControl.GetTreeViewTopics();

            if (topicsTree.SelectedNode != null)
            {
                TreeNode selectedChildItem = topicsTree.SelectedNode;
                OrganizationItem convertOrg = selectedChildItem.Tag as OrganizationItem;

                if (convertOrg != null)
                {
                    PersonItem newPerson = dataAccess.ConvertOrganizationToPerson(convertOrg, true);
                    if (topicsTree.SelectedNode.Parent != null)
                    {
                        CommonTopicControlHandlers.RefreshTreeNodeChildren(topicControl, topicsTree.SelectedNode.Parent, dataAccess, null);
                    }
                    else
                    {
                        topicsTree.SelectedNode.Tag = newPerson;
                        CommonTopicControlHandlers.RefreshTreeNodeChildren(topicControl, topicsTree.SelectedNode, dataAccess, null);
                    }
                }
            }
        }

        /// <summary>
        /// Converts each selected organization row in place. The row's Tag becomes the returned
        /// person and its first column reads "Person". Rows that are not organizations are skipped,
        /// and the list is not reloaded.
        /// </summary>
        private void itemToPersonToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (itemsListControl.lstItems.SelectedItems.Count > 0)
            {
                foreach (ListViewItem selectedItem in itemsListControl.lstItems.SelectedItems)
                {
                    OrganizationItem convertOrg = selectedItem.Tag as OrganizationItem;

                    if (convertOrg != null)
                    {
                        PersonItem newPerson = dataAccess.ConvertOrganizationToPerson(convertOrg, true);
                        selectedItem.Tag = newPerson;
                        selectedItem.Text = "Person";
                    }
                }
            }
        }

        /// <summary>
        /// Person-to-organization counterpart; converted rows show "Org".
        /// </summary>
        private void itemToOrganizationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (itemsListControl.lstItems.SelectedItems.Count > 0)
            {
                foreach (ListViewItem selectedItem in itemsListControl.lstItems.SelectedItems)
                {
                    PersonItem convertPerson = selectedItem.Tag as PersonItem;

                    if (convertPerson != null)
                    {
                        OrganizationItem newOrg = dataAccess.ConvertPersonToOrganization(convertPerson, true);
                        selectedItem.Tag = newOrg;
                        selectedItem.Text = "Org";
                    }
                }
            }
        }

        /// <summary>
        /// Saves the parent topic's UseCustomChildOrdering, reloads the list in the matching order,
        /// then switches the list's custom-ordering mode. The save and reload come before the mode
        /// switch. Without a parent topic nothing is saved, but the check mark still changes.
        /// </summary>
        private void useCustomOrderingToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
        {
            if (!this.populatingContextMenu)
            {
                if (useCustomOrderingToolStripMenuItem.Checked)
                {
                    if (itemsListControl.ParentTopic != null)
                    {
                        itemsListControl.ParentTopic.UseCustomChildOrdering = true;

                        dataAccess.UpdateInfoObject(itemsListControl.ParentTopic, ToDoDeadlineTypes.Unspecified, false, false, false, true);

                        this.RefreshListView(true);
                        itemsListControl.TurnOnCustomOrdering();
                    }
                }
                else
                {
                    if (itemsListControl.ParentTopic != null)
                    {
                        itemsListControl.ParentTopic.UseCustomChildOrdering = false;
                        dataAccess.UpdateInfoObject(itemsListControl.ParentTopic, ToDoDeadlineTypes.Unspecified, false, false, false, true);
                        this.RefreshListView(false);
                        itemsListControl.TurnOffCustomOrdering();
                    }
                }
            }
        }

        /// <summary>
        /// Needs a selected tree node, whose Tag is dereferenced. Subtopics are excluded from the
        /// query when the topic control hides them in the items list. If the query returns an
        /// updated topic object, it replaces the node's Tag. The last ShowItems argument is true
        /// when the list headers are currently clickable.
        /// </summary>
        private void RefreshListView(bool useCustomOrder)
        {
            InfoObjectRalvotro updatedTopicObject = null;
            TreeNode selectTopic = topicControl.GetTreeViewTopics().SelectedNode;
            ICollection<InfoObjectRalvotro> items = dataAccess.GetAllMembersOfTopic((InfoObjectRalvotro) selectTopic.Tag, useCustomOrder, !topicControl.ShowSubTopicsInItemsList, true, out updatedTopicObject, true);

            if (updatedTopicObject != null)
            {
                selectTopic.Tag = updatedTopicObject;
            }

            itemsListControl.ShowItems(items, true, false, (itemsListControl.lstItems.HeaderStyle == ColumnHeaderStyle.Clickable));
        }

        /// <summary>
        /// Only Return acts. When more than one tree node is multi-selected, each of their objects
        /// gets the typed keywords; otherwise the single selected node does. Existing keywords are
        /// replaced, not appended. The menu is then hidden.
        /// </summary>
        private void toolStripTextBoxKeyWordsTopic_KeyDown(object sender, KeyEventArgs e)
        {
            ToolStripTextBox textBox = (ToolStripTextBox)sender;
            TreeNode selectedTopicNode = topicControl.GetTreeViewTopics().SelectedNode;

            if (e.KeyCode == Keys.Return)
            {
                if (selectedTopicNode != null || topicControl.SelectedTreeNodes.Count > 0)
                {
                    if (topicControl.SelectedTreeNodes.Count > 1)
                    {
                        foreach (TreeNode selectedNode in topicControl.SelectedTreeNodes)
                        {
                            if (selectedNode != null)
                            {
                                InfoObjectRalvotro selectedTopic = selectedNode.Tag as InfoObjectRalvotro;
                                if (selectedTopic != null)
                                {
                                    GlobalFormOperations.UpdateKeyWordsForObject(selectedTopic, textBox.Text, dataAccess);
                                }
                            }
                        }
                    }
                    else
                    {
                        InfoObjectRalvotro selectedTopic = selectedTopicNode.Tag as InfoObjectRalvotro;
                        if (selectedTopic != null)
                        {
                            GlobalFormOperations.UpdateKeyWordsForObject(selectedTopic, textBox.Text, dataAccess);
                        }
                    }
                    contextMenuTopics.Visible = false;
                }
            }
        }

        /// <summary>
        /// Cancels the items menu only when there is no selected tree node and SelectedItems is
        /// null.
        /// </summary>
        private void contextMenuItems_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (topicControl.GetTreeViewTopics().SelectedNode == null && itemsListControl.lstItems.SelectedItems == null)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// The same shared generator backs both numeric entries; the flag chooses the large-id
        /// form.
        /// </summary>
        private void numericIdToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CommonTopicControlHandlers.GenerateNewTopicAsNumber(topicControl, contextMenuTopics, false, dataAccess);
        }

        private void generateNumberToolStripMenuItem_MouseEnter(object sender, EventArgs e)
        {
            toolStripNewTopicTextBox_MouseLeave(newTopicToolStripMenuItem, e);
        }

        /// <summary>
        /// Same generator as numericIdToolStripMenuItem_Click, with the large-id flag set.
        /// </summary>
        private void numericLargeIdToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CommonTopicControlHandlers.GenerateNewTopicAsNumber(topicControl, contextMenuTopics, true, dataAccess);
        }

        /// <summary>
        /// Date and date-plus-time share one generator; the flag adds the time part.
        /// </summary>
        private void dateGenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CommonTopicControlHandlers.GenerateNewTopicAsDate(topicControl, contextMenuTopics, false, dataAccess);
        }

        private void dateTimeGenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CommonTopicControlHandlers.GenerateNewTopicAsDate(topicControl, contextMenuTopics, true, dataAccess);
        }

        /// <summary>
        /// On Return, the typed keywords are written to the selected rows. With more than one row
        /// and non-empty text, they are appended to each row's existing keywords after ", ". For
        /// example, "alpha" plus typed "beta" becomes "alpha, beta", while a row with no keywords
        /// gets just "beta". With one row, or with empty text, each row's keywords are replaced.
        /// Afterwards the box is cleared and the menu hidden, whether or not anything was selected.
        /// </summary>
        private void toolStripTextBoxKeyWordsItem_KeyDown(object sender, KeyEventArgs e)
        {
            ToolStripTextBox textBox = (ToolStripTextBox)sender;
            
            if (e.KeyCode == Keys.Return)
            {
                bool tagList = false;
                string newKeyWords = textBox.Text;

                if(itemsListControl.lstItems.SelectedItems != null)
                {
                    if (itemsListControl.lstItems.SelectedItems.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(textBox.Text))
                        {
                            if (itemsListControl.lstItems.SelectedItems.Count > 1)
                            {
                                tagList = true;
                            }
                        }

                        //theres item(s) selected
                        foreach (ListViewItem selectedListItem in itemsListControl.lstItems.SelectedItems)
                        {
                            InfoObjectRalvotro selectedItem = selectedListItem.Tag as InfoObjectRalvotro;
                            if (selectedItem != null)
                            {
                                string keyWordsToSet = newKeyWords;
                                if (tagList && !string.IsNullOrEmpty(selectedItem.KeyWords))
                                {
                                    //theres multiple items selected, create a list style keyword tag
                                    keyWordsToSet = selectedItem.KeyWords + ", " + newKeyWords;
                                }

                                GlobalFormOperations.UpdateKeyWordsForObject(selectedItem, keyWordsToSet, dataAccess);
                            }
                        }
                    }
                }

                textBox.Text = string.Empty;
                contextMenuItems.Visible = false;
            }
        }

        private void keywordsToolStripMenuItem1_MouseEnter(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Hovering focuses the box and selects its preloaded keywords, so typing replaces them.
        /// </summary>
        private void toolStripTextBoxKeyWordsItem_MouseEnter(object sender, EventArgs e)
        {
            toolStripTextBoxKeyWordsItem.Focus();
            toolStripTextBoxKeyWordsItem.SelectAll();
        }

        /// <summary>
        /// Index 0 is the "[Select Open Item]" prompt added in contextMenuItems_Opened, so only
        /// later rows associate. Resetting the index to 0 there therefore does nothing here. Each
        /// selected row's object is associated with the chosen open item. A transient message then
        /// shows the count, placed 60 pixels left of and 30 above the mouse.
        /// </summary>
        private void toolStripCmbAssociateOpenItems_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!this.populatingContextMenu)
            {
                int countItemsAssociated = 0;

                if (toolStripCmbAssociateOpenItems.SelectedIndex > 0)
                {
                    InfoObjectRalvotro openItem = (InfoObjectRalvotro)toolStripCmbAssociateOpenItems.SelectedItem;

                    if (itemsListControl.lstItems.SelectedItems != null)
                    {
                        if (itemsListControl.lstItems.SelectedItems.Count > 0)
                        {
                            //theres item(s) selected
                            foreach (ListViewItem selectedListItem in itemsListControl.lstItems.SelectedItems)
                            {
                                InfoObjectRalvotro selectedItem = (InfoObjectRalvotro)selectedListItem.Tag;                                
                                dataAccess.AssociateObject(selectedItem, openItem, false, true, false, true);

                                countItemsAssociated++;
                            }

                            MessageTransient tempMessage = new MessageTransient(countItemsAssociated.ToString() + " items associated with the open item.", 2000, new System.Drawing.Point(GlobalMouseHandler.Instance.MousePosition.X - 60, GlobalMouseHandler.Instance.MousePosition.Y - 30), new Size(300, 25));
                        }
                    }
                }
            }
        }


        /// <summary>
        /// A box still showing its placeholder caption is cleared and switched to input style. A
        /// box with real text has it selected instead, so typing replaces it.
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
            else
            {
                textBox.SelectAll();
            }
        }

        /// <summary>
        /// Only an empty box gets its placeholder back; typed text is kept. The caller must pass
        /// the box's own label, which becomes the new text.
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
        }

        /// <summary>
        /// The Enter, Leave and MouseEnter/MouseLeave handlers below apply the style changes to
        /// whichever box raised them. GetSenderTextBoxLabel picks the matching placeholder.
        /// </summary>
        private void txtTextBoxGeneric_Enter(object sender, EventArgs e)
        {
            TextControlEnterGeneric((ToolStripTextBox)sender, GetSenderTextBoxLabel((ToolStripTextBox)sender));
        }

        private void txtTextBoxGeneric_Leave(object sender, EventArgs e)
        {
            TextControlLeaveGeneric((ToolStripTextBox)sender, GetSenderTextBoxLabel((ToolStripTextBox)sender));
        }

        /// <summary>
        /// Entering one of the two boxes empties the other, restores its placeholder and closes the
        /// popup. This way at most one of person or organization lookup has text and suggestions.
        /// </summary>
        private void txtTextBoxGeneric_MouseEnter(object sender, EventArgs e)
        {
            TextControlEnterGeneric((ToolStripTextBox)sender, GetSenderTextBoxLabel((ToolStripTextBox)sender));
            //reset the other person/organization text box.
            if ((ToolStripTextBox)sender == toolStripTxtNewOrganization)
            {
                toolStripTxtNewPerson.Text = string.Empty;
                TextControlLeaveGeneric(toolStripTxtNewPerson, NewPersonLabel);

                //close the hover suggestion control if it's open.
                if (suggestHover != null)
                {
                    suggestHover.Close();
                    suggestHover.Dispose();
                    suggestHover = null;
                }                
            }

            if ((ToolStripTextBox)sender == toolStripTxtNewPerson)
            {
                toolStripTxtNewOrganization.Text = string.Empty;
                TextControlLeaveGeneric(toolStripTxtNewOrganization, NewOrgLabel);
                //close the hover suggestion control if it's open.
                if (suggestHover != null)
                {
                    suggestHover.Close();
                    suggestHover.Dispose();
                    suggestHover = null;
                }
            }            
        }

        private void txtTextBoxGeneric_MouseLeave(object sender, EventArgs e)
        {
            TextControlLeaveGeneric((ToolStripTextBox)sender, GetSenderTextBoxLabel((ToolStripTextBox)sender));
        }

        /// <summary>
        /// Runs the same enter styling on a key press: the first key in a placeholder box clears
        /// it.
        /// </summary>
        private void txtTextBoxGeneric_KeyDown(object sender, KeyEventArgs e)
        {
            TextControlEnterGeneric((ToolStripTextBox)sender, GetSenderTextBoxLabel((ToolStripTextBox)sender));
        }

        /// <summary>
        /// Chooses the label by control Name. Names other than the two person/organization boxes
        /// yield null.
        /// </summary>
        private string GetSenderTextBoxLabel(ToolStripTextBox senderTextBox)
        {
            string textBoxLabel = null;

            switch (senderTextBox.Name)
            {
                case "toolStripTxtNewPerson":
                    textBoxLabel = NewPersonLabel;
                    break;
                case "toolStripTxtNewOrganization":
                    textBoxLabel = NewOrgLabel;
                    break;
            }
            return textBoxLabel;
        }

        /// <summary>
        /// Return with text either creates a person or links the suggestion picked from the popup.
        /// Afterwards the box, menu and popup are reset. Any other key refreshes the suggestions.
        /// </summary>
        private void toolStripTxtNewPerson_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return && !string.IsNullOrEmpty(toolStripTxtNewPerson.Text))
            {
                TreeNode selectedTopic = null;
                selectedTopic = topicControl.GetTreeViewTopics().SelectedNode;
                InfoObjectRalvotro selectedTopicObject = null;
                if (selectedTopic != null)
                {
                    selectedTopicObject = (InfoObjectRalvotro)selectedTopic.Tag;
                }

                if (GlobalFormOperations.HoverSuggestSelectedObject == null)
                {
                    ThreadStart newThreadEntry = null;

                    // The person is created from the raw text and then parsed. Parsing can change
                    // CurrentValue and returns extra key/value pairs such as phone numbers and
                    // email addresses. If the value is empty after parsing, nothing is saved, but
                    // the box, menu and popup are still reset below.
                    PersonItem newPerson = dataAccess.CreateNewPersonItemObject(toolStripTxtNewPerson.Text);
                    ContactComplete contact = new ContactComplete();
                    ICollection<KeyValuePair<string, string>> parsedPersonInfo = DataCompositionAndParsing.ParseNameForPersonItem(newPerson, dataAccess); //if parsed info contains, emails, phones convert straight to contact.
                    if (!string.IsNullOrEmpty(newPerson.CurrentValue))
                    {
                        dataAccess.AddInfoObject(newPerson);

                        if (selectedTopic != null)
                        {
                            // The new person is associated with the selected topic before the tree
                            // is updated, so the lookup by context path further down can find the
                            // association.
                            dataAccess.AssociateObject(newPerson, selectedTopicObject, false, true, false, true);
                        }

                        contact.Person = newPerson;

                        //if there are extra properties parsed out, normalize them into contact properties for the object.
                        if (parsedPersonInfo != null && parsedPersonInfo.Count > 0)
                        {
                            // Only "PhoneNumber" and "EmailAddress" pairs are stored, each as its
                            // own object tied to the person. The contact lists are created on
                            // first use, so a person with neither keeps null lists.
                            foreach (KeyValuePair<string, string> pair in parsedPersonInfo)
                            {
                                if (pair.Key == "PhoneNumber")
                                {
                                    PhoneNumberItem newPhone = dataAccess.CreateNewPhoneNumberItem(pair.Value, newPerson, true);
                                    dataAccess.AddInfoObject(newPhone);
                                    if (contact.PhoneNumbers == null)
                                    {
                                        contact.PhoneNumbers = new List<PhoneNumberItem>();
                                    }
                                    contact.PhoneNumbers.Add(newPhone);
                                }
                                else if (pair.Key == "EmailAddress")
                                {
                                    EmailAddressItem newEmail = dataAccess.CreateNewEmailAddressItem(pair.Value, newPerson, true);
                                    dataAccess.AddInfoObject(newEmail);
                                    if (contact.EmailAddresses == null)
                                    {
                                        contact.EmailAddresses = new List<EmailAddressItem>();
                                    }
                                    contact.EmailAddresses.Add(newEmail);
                                }
                            }
                        }

                        if (selectedTopicObject != null)
                        {
                            // Under a topic, the tree gets the context-specific object found by
                            // path. For example, topic path "Clients" and value "Contact1" give
                            // "Clients\Contact1". Without a topic, the bare new person is added.
                            InfoObjectRalvotro newPersonContext = dataAccess.GetObjectByContextPath(newPerson.InfoObjectId, selectedTopicObject.ContextPath + "\\" + newPerson.CurrentValue, true);
                            topicControl.AddInfoObjectToControl(newPersonContext, false);
                        }
                        else
                        {
                            topicControl.AddInfoObjectToControl(newPerson, false);
                        }

                        if (newThreadEntry == null)
                        {
                            newThreadEntry = () =>
                                {
                                    dataAccess.CreateContactItem(contact);
                                };
                        }

                        // CreateContactItem runs on a background thread so the menu does not wait
                        // on it. IsBackground means the thread does not keep the process alive at
                        // exit. The contact is not modified after Start in this method.
                        Thread newThread = new Thread(newThreadEntry);
                        newThread.IsBackground = true;
                        newThread.Start();
                    }
                }
                else
                {
                    //associate to existing
                    AssociateObjectWithSelectedObject(GlobalFormOperations.HoverSuggestSelectedObject, selectedTopicObject);
                }

                toolStripTxtNewPerson.Text = string.Empty;
                TextControlLeaveGeneric(toolStripTxtNewPerson, NewPersonLabel);

                contextMenuTopics.Close();
                
                if (suggestHover != null)
                {
                    suggestHover.Close();
                    suggestHover.Dispose();
                    suggestHover = null;
                }
            }
            else
            {
                // This branch also runs for Return on an empty box. The Return check below keeps
                // that case from opening suggestions.
                GlobalFormOperations.HoverSuggestSelectedObject = null;
                ToolStripTextBox textBox = (ToolStripTextBox)sender;
                if (e.KeyCode != Keys.Return)
                {
                    Point location = textBox.GetCurrentParent().PointToScreen(textBox.TextBox.Location);
                    HandleHoverSuggest(e, textBox, location);
                }
            }
        }

        /// <summary>
        /// With a topic, the object is associated with it as a parent link. On success, the new
        /// context object is fetched by the topic path plus a backslash and the object value, then
        /// added to the tree. On failure, a message is built when the result asks for one. Without
        /// a topic, the object is added to the tree only if its ParentContextRelationId is 0.
        /// </summary>
        private void AssociateObjectWithSelectedObject(InfoObjectRalvotro objectToAssociate, InfoObjectRalvotro selectedTopic)
        {
            InfoObjectRalvotro createdAssociationObject = null;
            if (selectedTopic != null)
            {
                //associate the new item, these are always parent associations
                AssociateMoveObjectResult associationResult = dataAccess.AssociateObject(objectToAssociate, selectedTopic, false, true, false, true);

                if (associationResult.Validated)
                {
                    createdAssociationObject = dataAccess.GetObjectByContextPath(objectToAssociate.InfoObjectId, selectedTopic.ContextPath + "\\" + objectToAssociate.CurrentValue, true);

                    topicControl.AddInfoObjectToControl(createdAssociationObject, false);
                }
                else
                {
                    if (associationResult.DisplayMessage)
                    {
                        UserMessage errorMessage = new UserMessage("Operation Cancelled!", associationResult.Message, true, false);
                    }
                }
            }
            else
            {
                if (objectToAssociate.ParentContextRelationId == 0)
                {
                    topicControl.AddInfoObjectToControl(objectToAssociate, false);
                }
            }
        }

        /// <summary>
        /// Organization counterpart of toolStripTxtNewPerson_KeyDown. There is no name parsing and
        /// no contact, and text made only of spaces does not count as input. The popup is placed
        /// from the drop-down's Location moved 88 pixels down, not from the box's screen point.
        /// </summary>
        private void toolStripTxtNewOrganization_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return && !string.IsNullOrWhiteSpace(toolStripTxtNewOrganization.Text))
            {
                TreeNode selectedTopic = null;
                selectedTopic = topicControl.GetTreeViewTopics().SelectedNode;
                
                InfoObjectRalvotro selectedTopicObject = null;
                if (selectedTopic != null)
                {
                    selectedTopicObject = (InfoObjectRalvotro)selectedTopic.Tag;
                }
                
                if (GlobalFormOperations.HoverSuggestSelectedObject == null)
                {
                    OrganizationItem newOrg = dataAccess.CreateNewOrganizationItemObject(toolStripTxtNewOrganization.Text);
                    dataAccess.AddInfoObject(newOrg);
                    if (selectedTopic != null)
                    {
                        dataAccess.AssociateObject(newOrg, selectedTopicObject, false, true, false ,true);
                    }
                    
                    if (selectedTopicObject != null)
                    {
                        InfoObjectRalvotro newOrgContext = dataAccess.GetObjectByContextPath(newOrg.InfoObjectId, selectedTopicObject.ContextPath + "\\" + newOrg.CurrentValue, true);
                        topicControl.AddInfoObjectToControl(newOrgContext, false);
                    }
                    else
                    {
                        topicControl.AddInfoObjectToControl(newOrg, false);
                    }
                }
                else
                {
                    AssociateObjectWithSelectedObject(GlobalFormOperations.HoverSuggestSelectedObject, selectedTopicObject);
                }

                toolStripTxtNewOrganization.Text = string.Empty;
                TextControlLeaveGeneric(toolStripTxtNewOrganization, NewOrgLabel);

                contextMenuTopics.Close();
                if (suggestHover != null)
                {
                    suggestHover.Close();
                    suggestHover.Dispose();
                    suggestHover = null;
                }
            }
            else
            {
                GlobalFormOperations.HoverSuggestSelectedObject = null;
                ToolStripTextBox textBox = (ToolStripTextBox)sender;
                if (e.KeyCode != Keys.Return)
                {
                    Point location = textBox.GetCurrentParent().Location;
                    location = new Point(location.X, location.Y + 88);
                    HandleHoverSuggest(e, textBox, location);
                }
            }
        }
        
        /// <summary>
        /// Hovering the Document entry empties both lookup boxes, restores their placeholders and
        /// closes the popup, so no stale suggestions stay over the submenu.
        /// </summary>
        private void toolStripMenuItem4_MouseEnter(object sender, EventArgs e)
        {
            toolStripTxtNewPerson.Text = string.Empty;
            toolStripTxtNewOrganization.Text = string.Empty;
            TextControlLeaveGeneric(toolStripTxtNewPerson, NewPersonLabel);
            TextControlLeaveGeneric(toolStripTxtNewOrganization, NewOrgLabel);
            //close the hover suggestion control if it's open.
            if (suggestHover != null)
            {
                suggestHover.Close();
                suggestHover.Dispose();
                suggestHover = null;
            }
        }

        /// <summary>
        /// Same reset as toolStripMenuItem4_MouseEnter.
        /// </summary>
        private void organizationToolStripMenuItem_MouseEnter(object sender, EventArgs e)
        {
            toolStripTxtNewPerson.Text = string.Empty;
            toolStripTxtNewOrganization.Text = string.Empty;
            TextControlLeaveGeneric(toolStripTxtNewPerson, NewPersonLabel);
            TextControlLeaveGeneric(toolStripTxtNewOrganization, NewOrgLabel);
            //close the hover suggestion control if it's open.
            if (suggestHover != null)
            {
                suggestHover.Close();
                suggestHover.Dispose();
                suggestHover = null;
            }
        }

        /// <summary>
        /// Opening the New Item submenu begins with both lookup boxes blank and no popup, using the
        /// same reset.
        /// </summary>
        private void newItemToolStripMenuItem_DropDownOpened(object sender, EventArgs e)
        {
            toolStripTxtNewPerson.Text = string.Empty;
            TextControlLeaveGeneric(toolStripTxtNewPerson, NewPersonLabel);
            toolStripTxtNewOrganization.Text = string.Empty;
            TextControlLeaveGeneric(toolStripTxtNewOrganization, NewOrgLabel);

            //close the hover suggestion control if it's open.
            if (suggestHover != null)
            {
                suggestHover.Close();
                suggestHover.Dispose();
                suggestHover = null;
            }
        }

        /// <summary>
        /// Static so other topic menus can share it. Nothing changes if the box has text. An empty
        /// box gets the "New Topic" placeholder in silver italic, and focus moves to its parent
        /// strip so typed keys no longer go into it.
        /// </summary>
        public static void toolStripNewTopicTextBox_MouseLeave(object sender, EventArgs e)
        {
            ToolStripTextBox textBox = (ToolStripTextBox)sender;
            if (string.IsNullOrEmpty(textBox.Text))
            {
                textBox.Text = NewTopicLabel;
                textBox.ForeColor = Color.Silver;

                Font origFont = textBox.Font;
                textBox.Font = new Font(origFont.FontFamily, origFont.Size, FontStyle.Italic);
                ToolStrip parent = textBox.GetCurrentParent();
                // Under Mono the open menu is a window of its own: focusing it deactivates the main window, which closes the menu
                if (parent != null && !GlobalFormOperations.RunningOnMono)
                {
                    textBox.GetCurrentParent().Focus();
                }

                textBox.BackColor = Color.White;
            }
        }

        /// <summary>
        /// Renames a copy of the first selected item and writes the row text and Tag (the renamed
        /// copy) only after the update succeeds, so a failed save leaves the in-memory object unchanged.
        /// </summary>
        private void txtChangeItemName_KeyDown(object sender, KeyEventArgs e)
        {
            // Only the first selected row is renamed, even when several are selected. The name is
            // written to SubItems[1], so the list must have at least two columns. As in the topic
            // rename, the deadline kind is kept and persons are re-parsed. The menu is hidden
            // after any Return with text, whether or not the save succeeded.
            ToolStripTextBox textBox = (ToolStripTextBox)sender;

            //process the value entered into the textbox to make sure it is first capital.
            switch (e.KeyCode)
            {
                case Keys.Return:
                    if (!string.IsNullOrEmpty(textBox.Text))
                    {
                        if(itemsListControl.lstItems.SelectedItems != null)
                        {
                            if(itemsListControl.lstItems.SelectedItems.Count > 0)
                            {
                                InfoObjectRalvotro selectedObject = itemsListControl.lstItems.SelectedItems[0].Tag as InfoObjectRalvotro;

                                if(selectedObject != null)
                                {
                                    InfoObjectRalvotro selectedObjectCopy = ObjectCloning.CopyInfoObject(selectedObject);
                                    
                                    string toDoDeadlineText = TimeTransformsForForms.GetDeadlineTextFromDate(selectedObjectCopy.ToDoDeadline);
                                    ToDoDeadlineTypes deadlineType = TimeTransformsForForms.ConvertStringToToDoType(toDoDeadlineText);

                                    selectedObjectCopy.CurrentValue = DorneRix.Ralvotro.CommonAnalytics.StringNormalization.NormalizeToTitleCaseLongString(textBox.Text);
                                    
                                    if (selectedObjectCopy.IsPerson)
                                    {
                                        DataCompositionAndParsing.ParseNameForPersonItem((PersonItem)selectedObjectCopy, dataAccess);
                                    }

                                    UpdateInfoObjectResult updateResult = dataAccess.UpdateInfoObject(selectedObjectCopy, deadlineType, true, false, false, true);

                                    if(updateResult.Success)
                                    {
                                        itemsListControl.lstItems.SelectedItems[0].SubItems[1].Text = selectedObjectCopy.CurrentValue;
                                        itemsListControl.lstItems.SelectedItems[0].Tag = selectedObjectCopy;
                                    }
                                    else
                                    {
                                        //return the error message so a user know whats up.
                                        UserMessage errorMessage = new UserMessage("Operation Failed!", updateResult.Message, true, false);
                                    }
                                }
                            }
                        }

                        contextMenuItems.Visible = false;
                    }
                    break;
                // Same title-casing rule as the topic rename box: normalization runs only when
                // SelectionStart + 1 is at or past the end of the text.
                case Keys.Space:
                    int nextIndex = textBox.SelectionStart + 1;
                    //only normalize on next word.
                    if (nextIndex < textBox.Text.Length)
                    {
                        if (textBox.Text.Substring(nextIndex, 1) != string.Empty)
                        {
                            return;
                        }
                    }

                    textBox.Text = DorneRix.Ralvotro.CommonAnalytics.StringNormalization.NormalizeToTitleCaseLongString(textBox.Text);

                    textBox.Select(textBox.Text.Length, textBox.Text.Length);

                    break;
            }
        }

        /// <summary>
        /// Hovering the topic Change Name entry preloads the box the same way a click does.
        /// </summary>
        private void changeNameToolStripMenuItem_MouseEnter(object sender, EventArgs e)
        {
            ChangeNameToolStripMenuEnter(sender, e);
        }

        /// <summary>
        /// Click and hover on the item Change Name entry both preload the item rename box.
        /// </summary>
        private void changeNameToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            ChangeItemNameToolStripEnter(sender, e);
        }

        /// <summary>
        /// Preloads the first selected item's name. The cast throws if that row's Tag is not an
        /// InfoObjectRalvotro.
        /// </summary>
        private void ChangeItemNameToolStripEnter(object sender, EventArgs e)
        {
            if (itemsListControl.lstItems.SelectedItems != null)
            {
                if (itemsListControl.lstItems.SelectedItems.Count > 0)
                {
                    InfoObjectRalvotro infoObject = (InfoObjectRalvotro)itemsListControl.lstItems.SelectedItems[0].Tag;

                    txtChangeItemName.Text = infoObject.CurrentValue;

                    txtChangeItemName.Enabled = true;

                    txtChangeItemName.Focus();
                    txtChangeItemName.Select(0, txtChangeItemName.Text.Length);
                }
            }
        }

        private void changeNameToolStripMenuItem1_MouseEnter(object sender, EventArgs e)
        {
            ChangeItemNameToolStripEnter(sender, e);
        }

        /// <summary>
        /// Records the selected topic object in the app-wide AkinClipboardItem as a cut (IsCopyItem
        /// false) and enables Paste. Nothing moves until a paste.
        /// </summary>
        private void cutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TreeView topicsTree = topicControl.GetTreeViewTopics();
            if (topicsTree.SelectedNode != null)
            {
                InfoObjectRalvotro selectedObject = (InfoObjectRalvotro)topicsTree.SelectedNode.Tag;
                GlobalFormOperations.AkinClipboardItem = new AkinClipBoardItem(selectedObject, false);

                pasteToolStripMenuItem.Enabled = true;
            }
        }

        /// <summary>
        /// With a selected node and a clipboard object, the object is associated under that topic.
        /// A cut passes isMove true and removeOriginals false; a copy passes the reverse. In the
        /// other branch the clipboard is read directly. A cut entry there is associated with a null
        /// target, and then the clipboard is cleared and Paste disabled.
        /// </summary>
        private void pasteHereToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TreeView topicsTree = topicControl.GetTreeViewTopics();
            if (topicsTree.SelectedNode != null && GlobalFormOperations.AkinClipboardItem != null && GlobalFormOperations.AkinClipboardItem.OperationObject != null)
            {
                InfoObjectRalvotro selectedTopic = (InfoObjectRalvotro)topicsTree.SelectedNode.Tag;
                bool isMove = false, removeOriginals = false;

                if (!GlobalFormOperations.AkinClipboardItem.IsCopyItem)
                {
                    isMove = true;
                }

                if (!isMove)
                {
                    removeOriginals = true;
                }

                dataAccess.AssociateObject(GlobalFormOperations.AkinClipboardItem.OperationObject, selectedTopic, isMove, removeOriginals, true, true);
            }
            else
            {
                if (!GlobalFormOperations.AkinClipboardItem.IsCopyItem)
                {
                    dataAccess.AssociateObject(GlobalFormOperations.AkinClipboardItem.OperationObject, null, true, false, true, true);
                    pasteToolStripMenuItem.Enabled = false;
                    GlobalFormOperations.AkinClipboardItem = null;
                }
            }

        }

        /// <summary>
        /// Same as cut, but the clipboard entry is marked as a copy.
        /// </summary>
        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TreeView topicsTree = topicControl.GetTreeViewTopics();
            if (topicsTree.SelectedNode != null)
            {
                InfoObjectRalvotro selectedObject = (InfoObjectRalvotro)topicsTree.SelectedNode.Tag;
                GlobalFormOperations.AkinClipboardItem = new AkinClipBoardItem(selectedObject, true);
                
                pasteToolStripMenuItem.Enabled = true;
            }
        }

        /// <summary>
        /// Sets item-menu visibility from the current selection and the include filter, then
        /// rebuilds the open-items combo. Several entries are only shown or hidden in some branches
        /// and otherwise keep the state from the previous open, or their initial hidden state.
        /// </summary>
        private void contextMenuItems_Opened(object sender, EventArgs e)
        {
            List<Item> selectedItems = CommonItemControlHandlers.GetSelectedItemsFromListView(itemsListControl.lstItems, dataAccess).ToList<Item>();

            if (GlobalFormOperations.IncludeFilter != null)
            {
                // Event-date sorting is offered only when the include filter covers both Event and
                // CalendarItem; with no filter it is hidden.
                if (GlobalFormOperations.IncludeFilter.TypesToFilter.GetIsType(GlobalsAkin.Event) &&
                    GlobalFormOperations.IncludeFilter.TypesToFilter.GetIsType(GlobalsAkin.CalendarItem))
                {
                    sortByEventDateToolStripMenuItem.Visible = true;
                }
                else
                {
                    sortByEventDateToolStripMenuItem.Visible = false;
                }
            }
            else
            {
                sortByEventDateToolStripMenuItem.Visible = false;
            }

            if (topicControl.GetTreeViewTopics().SelectedNode != null && !itemsListControl.ShowingSearchResults)
            {
                byNameToolStripMenuItem.Visible = true;
            }
            else
            {
                byNameToolStripMenuItem.Visible = false;
            }

            // For several selected items, each flag starts true and is cleared by any item that
            // lacks the trait. The result is true only if all items share it. For example, two
            // persons give isPerson true and isOrg false, so only "To Organization" is enabled. A
            // mix of people and organizations shows Convert but leaves both entries' enabled state
            // as it was before.
            if (selectedItems.Count > 1)
            {
                changeNameToolStripMenuItem1.Visible = false;
                bool isOrg = true, isPerson = true, isItemFunctioningPerson = true, isAddress = true, isPhone = true, canRenameFiles = true;

                if (itemsListControl.ShowingSearchResults)
                {
                    canRenameFiles = false;
                }

                foreach (Item selectedItem in selectedItems)
                {
                    // File renaming needs every item to be a scanned file with a parent relation,
                    // and the list must not be showing search results.
                    if (!selectedItem.IsScannedFile || selectedItem.ParentContextRelationId == 0)
                    {
                        canRenameFiles = false;
                    }
                    if (!selectedItem.IsOrganization)
                    {
                        isOrg = false;
                    }
                    if (!selectedItem.IsPerson)
                    {
                        isPerson = false;
                    }
                    if (!selectedItem.IsOrganization && !selectedItem.IsPerson)
                    {
                        isItemFunctioningPerson = false;
                    }
                    if (!selectedItem.IsAddress)
                    {
                        isAddress = false;
                    }
                    if (!selectedItem.IsPhoneNumber)
                    {
                        isPhone = false;
                    }
                }
                if (isItemFunctioningPerson)
                {
                    convertToolStripMenuItem1.Visible = true;
                    if (isPerson)
                    {
                        toOrganizationToolStripMenuItem.Enabled = true;
                        toPersonToolStripMenuItem.Enabled = false;
                    }
                    if (isOrg)
                    {
                        toOrganizationToolStripMenuItem.Enabled = false;
                        toPersonToolStripMenuItem.Enabled = true;
                    }
                }
                else
                {
                    convertToolStripMenuItem1.Visible = false;
                }
                //possible to support in the future.
                if (!isOrg && !isPerson && !isAddress && !isPhone)
                {
                    mergeItemsToolStripMenuItem.Visible = false;
                }

                if (canRenameFiles)
                {
                    renameFilesToCommonNameToolStripMenuItem.Visible = true;
                }
                else
                {
                    renameFilesToCommonNameToolStripMenuItem.Visible = false;
                }
            }
            else
            {
                showMeHowTheseAreRelatedToolStripMenuItem1.Visible = false;
                mergeItemsToolStripMenuItem.Visible = false;
                renameFilesToCommonNameToolStripMenuItem.Visible = false;
            }

            if (selectedItems.Count == 1)
            {
                if (selectedItems[0] != null)
                {
                    // Renaming in place is offered only for kinds other than person, organization,
                    // email, event, note, task or to-do. A website qualifies only when its
                    // FilePath names an existing file.
                    if (!selectedItems[0].IsPerson && !selectedItems[0].IsOrganization && !selectedItems[0].IsEmail && !selectedItems[0].IsEvent && !selectedItems[0].IsNote && !selectedItems[0].IsTask && !selectedItems[0].IsToDo)
                    {
                        if (!selectedItems[0].IsWebSite || System.IO.File.Exists(selectedItems[0].FilePath))
                        {
                            changeNameToolStripMenuItem1.Visible = true;
                        }
                        else
                        {
                            changeNameToolStripMenuItem1.Visible = false;
                        }
                    }
                    else
                    {
                        changeNameToolStripMenuItem1.Visible = false;
                    }

                    if (selectedItems[0].IsScannedDir || selectedItems[0].IsScannedFile)
                    {
                        openFileLocationToolStripMenuItem.Visible = true;
                    }
                    else
                    {
                        openFileLocationToolStripMenuItem.Visible = false;
                    }

                    if (selectedItems[0].IsScannedFile || selectedItems[0].IsEmail)
                    {
                        searchContentToolStripMenuItem.Visible = true;
                    }
                    else
                    {
                        searchContentToolStripMenuItem.Visible = false;
                    }

                    if (selectedItems[0].IsPerson || selectedItems[0].IsOrganization)
                    {
                        convertToolStripMenuItem1.Visible = true;
                        if (selectedItems[0].IsPerson)
                        {
                            toOrganizationToolStripMenuItem.Enabled = true;
                            toPersonToolStripMenuItem.Enabled = false;
                        }
                        else if (selectedItems[0].IsOrganization)
                        {
                            toOrganizationToolStripMenuItem.Enabled = false;
                            toPersonToolStripMenuItem.Enabled = true;
                        }
                    }
                    else
                    {
                        convertToolStripMenuItem1.Visible = false;
                    }
                }
            }
            else
            {
                // With no selection or several, the single-item actions are hidden.
                sendEmailToolStripMenuItem.Visible = false;
                openFileLocationToolStripMenuItem.Visible = false;
                searchContentToolStripMenuItem.Visible = false;
            }

            if (selectedItems.Count > 0)
            {
                copyItemNamesToolStripMenuItem.Visible = true;
            }
            else
            {
                // With nothing selected, Convert and Copy Item Info are hidden as well.
                convertToolStripMenuItem1.Visible = false;
                copyItemNamesToolStripMenuItem.Visible = false;
            }

            // The combo is rebuilt only when there is at least one open item: the prompt row goes
            // at index 0, followed by the items sorted by name. With no open items, the previous
            // contents remain.
            if (getRegisteredOpenItemsHandler != null)
            {
                List<InfoObjectRalvotro> openItems = getRegisteredOpenItemsHandler().ToList<InfoObjectRalvotro>();
                if (openItems.Count > 0)
                {
                    openItems.Sort(new SortInfoObjectByNameAsc());
                    toolStripCmbAssociateOpenItems.Items.Clear();
                    toolStripCmbAssociateOpenItems.Items.Add("[Select Open Item]");
                    foreach (InfoObjectRalvotro item in openItems)
                    {
                        toolStripCmbAssociateOpenItems.Items.Add(item);
                    }
                    toolStripCmbAssociateOpenItems.SelectedIndex = 0;
                }
            }
        }
                
        /// <summary>
        /// Starts winword.exe with no document and no working directory; nothing is linked to the
        /// selected topic.
        /// </summary>
        private void toolStripNewDoc_Click(object sender, EventArgs e)
        {
            GlobalFormOperations.StartWindowsProgram(new System.Diagnostics.ProcessStartInfo("winword.exe"), null);
        }
        
        /// <summary>
        /// Sets which topic-menu entries are visible from the selected node. Entries not reset in a
        /// branch keep their previous visibility.
        /// </summary>
        private void contextMenuTopics_Opening(object sender, CancelEventArgs e)
        {
            TreeNode selectedTopicNode = treeViewTopics.SelectedNode;

            if (selectedTopicNode != null)
            {
                InfoObjectRalvotro selectedTopic = (InfoObjectRalvotro)selectedTopicNode.Tag;

                keywordsToolStripMenuItem.Visible = true;
                viewContextToolStripMenuItem.Visible = true;
                openInNewWindowToolStripMenuItem.Visible = true;
                // Image indexes 4 and 5 are the node images for which "Show Hidden Sub-Topics" is
                // offered.
                if (selectedTopicNode.ImageIndex == 4 || selectedTopicNode.ImageIndex == 5)
                {
                    showHiddenSubTopicsToolStripMenuItem.Visible = true;
                }
                else
                {
                    showHiddenSubTopicsToolStripMenuItem.Visible = false;
                }

                // A node with an empty ContextPath hides the create, edit and clipboard entries.
                // Any other node shows them. Paste can be visible yet disabled, since it is only
                // enabled after a cut or copy.
                if(string.IsNullOrEmpty(selectedTopic.ContextPath))
                {
                    newTopicToolStripMenuItem.Visible = false;
                    newItemToolStripMenuItem.Visible = false;
                    topicPropertiesToolStripMenuItem.Visible = false;
                    cutToolStripMenuItem.Visible = false;
                    copyToolStripMenuItem.Visible = false;
                    pasteToolStripMenuItem.Visible = false;
                    generateTopicToolStripMenuItem.Visible = false;
                    changeNameToolStripMenuItem.Visible = false;
                    convertToolStripMenuItem.Visible = false;
                    openFileDirectoryLocationToolStripMenuItem.Visible = false;
                    copyItemInfoToolStripMenuItem.Visible = false;
                }
                else
                {
                    convertToolStripMenuItem.Visible = true;
                    copyItemInfoToolStripMenuItem.Visible = true;
                    newTopicToolStripMenuItem.Visible = newItemToolStripMenuItem.Visible = cutToolStripMenuItem.Visible = copyToolStripMenuItem.Visible = true;
                    pasteToolStripMenuItem.Visible = generateTopicToolStripMenuItem.Visible = changeNameToolStripMenuItem.Visible = true;
                }

                // Exactly one scanned directory path shows the single "Open File Directory
                // Location" entry. More than one shows the combo variant, which
                // contextMenuTopics_Opened fills.
                if(selectedTopic.IsScannedDir && selectedTopic.ContextRelationId > 0 && selectedTopic.TopicDirectoryPaths != null  && selectedTopic.TopicDirectoryPaths.Count == 1)
                {
                    openFileDirectoryLocationToolStripMenuItem.Visible = true;
                }
                else
                {
                    openFileDirectoryLocationToolStripMenuItem.Visible = false;
                }
                if (selectedTopic.IsScannedDir && selectedTopic.ContextRelationId > 0 && selectedTopic.TopicDirectoryPaths != null && selectedTopic.TopicDirectoryPaths.Count > 1)
                {
                    openFileDirectoriesLocationToolStripMenuItem.Visible = true;
                }
                else
                {
                    openFileDirectoriesLocationToolStripMenuItem.Visible = false;
                }

                if (topicControl.SelectedTreeNodes.Count > 1)
                {
                    showMeHowTheseAreRelatedToolStripMenuItem.Visible = true;
                }
                else
                {
                    showMeHowTheseAreRelatedToolStripMenuItem.Visible = false;
                }
            }
            else
            {
                //nothing is selected, this is the top level, default to create new topic option.
                newTopicToolStripMenuItem.Visible = true;
                topicPropertiesToolStripMenuItem.Visible = false;
                keywordsToolStripMenuItem.Visible = false;
                viewContextToolStripMenuItem.Visible = false;
                openInNewWindowToolStripMenuItem.Visible = false;
                showHiddenSubTopicsToolStripMenuItem.Visible = false;
                cutToolStripMenuItem.Visible = false;
                copyToolStripMenuItem.Visible = false;
                pasteToolStripMenuItem.Visible = false;
                generateTopicToolStripMenuItem.Visible = false;
                changeNameToolStripMenuItem.Visible = false;
                convertToolStripMenuItem.Visible = false;
                actionsToolStripMenuItem.Visible = false;
                pinToolStripMenuItem.Visible = false;
                openFileDirectoryLocationToolStripMenuItem.Visible = false;
                openFileDirectoriesLocationToolStripMenuItem.Visible = false;
            }

            // Pin is offered only when every multi-selected node is at root level. The caption
            // becomes "Unpin" if any of them is already pinned. For example, two root nodes with
            // one pinned show "Unpin", while a selected child node hides the entry. With an empty
            // multi-selection, Pin keeps the visibility set above.
            if (topicControl.SelectedTreeNodes.Count > 0)
            {
                bool showPin = true;
                bool isPinned = false;
                foreach (TreeNode selectedNode in topicControl.SelectedTreeNodes)
                {
                    if (selectedNode.Level > 0)
                    {
                        showPin = false;
                        break;
                    }

                    if (topicControl.PinnedNodes.Contains(selectedNode))
                    {
                        isPinned = true;
                    }
                }

                if (showPin)
                {
                    pinToolStripMenuItem.Visible = true;


                    if (isPinned)
                    {
                        pinToolStripMenuItem.Text = "Unpin";
                    }
                    else
                    {
                        pinToolStripMenuItem.Text = "Pin";
                    }
                }
                else
                {
                    pinToolStripMenuItem.Visible = false;
                }
            }
        }

        /// <summary>
        /// Collects the selected rows that are notes or documents and builds one composite document
        /// from them. Nothing is created when none qualify. Each row's Tag is cast directly, so
        /// every selected row must hold an InfoObjectRalvotro.
        /// </summary>
        private void createCompositeDocumentToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (itemsListControl != null && itemsListControl.lstItems.SelectedItems != null && itemsListControl.lstItems.SelectedItems.Count > 0)
            {
                //get the list of selected items.
                List<InfoObjectRalvotro> selectedItems = new List<InfoObjectRalvotro>(itemsListControl.lstItems.SelectedItems.Count);

                foreach (ListViewItem selectedItem in itemsListControl.lstItems.SelectedItems)
                {
                    InfoObjectRalvotro itemToProcess = (InfoObjectRalvotro)selectedItem.Tag;

                    // Includes notes and files whose extension is exactly DOC, DOCX or TXT.
                    if (itemToProcess.IsNote || new[] { "DOC", "DOCX", "TXT" }.Contains(itemToProcess.FileExtension))
                    {
                        selectedItems.Add(itemToProcess);
                    }
                }

                if (selectedItems.Count > 0)
                {
                    dataAccess.CreateCompositeDocument(selectedItems);
                }
            }
        }

        private void mergeItemsToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Compares the first two multi-selected nodes only; any further ones are ignored. The
        /// parent form's TopMost value is read before it is cleared and passed to the compare form.
        /// Clearing it on the parent lets BringToFront raise the new form above it.
        /// </summary>
        private void showMeHowTheseAreRelatedToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (topicControl.SelectedTreeNodes.Count > 1)
            {
                InfoObjectRalvotro object1 = (InfoObjectRalvotro)topicControl.SelectedTreeNodes[0].Tag;
                InfoObjectRalvotro object2 = (InfoObjectRalvotro)topicControl.SelectedTreeNodes[1].Tag;

                bool topMost = topicControl.ParentForm.TopMost;

                CompareObjectRelationsForm compareForm = new CompareObjectRelationsForm(object1, object2, topicControl, topMost, dataAccess);
                compareForm.Show();
                topicControl.ParentForm.TopMost = false;
                compareForm.BringToFront();
            }
        }
        
        /// <summary>
        /// The current caption decides between pinning and unpinning. Root-level nodes in the
        /// multi-selection are handled, and so is the single selected node when it is at root.
        /// Nodes below root are skipped.
        /// </summary>
        private void pinToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (pinToolStripMenuItem.Text == "Pin")
            {
                if (topicControl.SelectedTreeNodes.Count > 0)
                {
                    foreach (TreeNode selectedNode in topicControl.SelectedTreeNodes)
                    {
                        if (selectedNode.Level == 0)
                        {
                            topicControl.PinNode(selectedNode);
                        }
                    }
                }
                if (topicControl.GetTreeViewTopics().SelectedNode != null)
                {
                    if (topicControl.GetTreeViewTopics().SelectedNode.Level == 0)
                    {
                        topicControl.PinNode(topicControl.GetTreeViewTopics().SelectedNode);
                    }
                }
            }
            else if (pinToolStripMenuItem.Text == "Unpin")
            {
                if (topicControl.SelectedTreeNodes.Count > 0)
                {
                    foreach (TreeNode selectedNode in topicControl.SelectedTreeNodes)
                    {
                        if (selectedNode.Level == 0)
                        {
                            topicControl.UnpinNode(selectedNode);
                        }
                    }
                }
                if (topicControl.GetTreeViewTopics().SelectedNode != null)
                {
                    if (topicControl.GetTreeViewTopics().SelectedNode.Level == 0)
                    {
                        topicControl.UnpinNode(topicControl.GetTreeViewTopics().SelectedNode);
                    }
                }

            }
        }

        /// <summary>
        /// Opens the topic's one scanned directory in Explorer with the "/open" argument. It does
        /// nothing unless the topic has exactly one path and that directory exists.
        /// </summary>
        private void openFileDirectoryLocationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TreeNode selectedTopicNode = topicControl.GetTreeViewTopics().SelectedNode;
            if (selectedTopicNode != null)
            {
                InfoObjectRalvotro selectedTopic = (InfoObjectRalvotro)selectedTopicNode.Tag;

                if (selectedTopic != null && selectedTopic.TopicDirectoryPaths != null && selectedTopic.TopicDirectoryPaths.Count == 1)
                {
                    string scannedDirPath = selectedTopic.TopicDirectoryPaths.ToList<string>()[0];

                    //if its a dierctory that exists open it.
                    if (System.IO.Directory.Exists(scannedDirPath))
                    {
                        System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo("explorer.exe");

                        startInfo.Arguments = " /open, \"" + scannedDirPath + "\"";

                        GlobalFormOperations.StartWindowsProgram(startInfo, scannedDirPath);
                    }
                }
            }
        }

        /// <summary>
        /// Ignores the prompt row and empty text. Otherwise the chosen text is opened in Explorer
        /// as a directory, if it exists.
        /// </summary>
        private void toolStripCmbOpenTopicFileDirs_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!this.populatingContextMenu)
            {
                //get the selected item
                ToolStripComboBox selectedItem = (ToolStripComboBox)sender;

                if (!string.IsNullOrEmpty(selectedItem.Text) && selectedItem.Text != "[Select a Directory From Dropdown Menu]")
                {
                    string openPath = selectedItem.Text;

                    if (System.IO.Directory.Exists(openPath))
                    {
                        System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo("explorer.exe");
                        startInfo.Arguments = " /open, \"" + openPath + "\"";
                        GlobalFormOperations.StartWindowsProgram(startInfo, openPath);
                    }
                }
            }
        }
        
        /// <summary>
        /// Fills the directory combo once the menu is open, under the same conditions that made it
        /// visible in contextMenuTopics_Opening. The flag is raised while filling, because setting
        /// SelectedIndex to 0 would otherwise run
        /// toolStripCmbOpenTopicFileDirs_SelectedIndexChanged.
        /// </summary>
        private void contextMenuTopics_Opened(object sender, EventArgs e)
        {
            //this populates the file directory locations
            TreeNode selectedTopicNode = topicControl.GetTreeViewTopics().SelectedNode;
            if (selectedTopicNode != null)
            {
                InfoObjectRalvotro selectedTopicObject = null;
                
                if (selectedTopicNode.Tag != null)
                {
                    selectedTopicObject = (InfoObjectRalvotro)selectedTopicNode.Tag;
                }

                if (selectedTopicObject != null && selectedTopicObject.IsScannedDir && selectedTopicObject.ContextRelationId > 0 && selectedTopicObject.TopicDirectoryPaths != null && selectedTopicObject.TopicDirectoryPaths.Count > 1)
                {
                    this.populatingContextMenu = true;
                    toolStripCmbOpenTopicFileDirs.Items.Clear();
                    toolStripCmbOpenTopicFileDirs.Items.Add("[Select a Directory From Dropdown Menu]");
                    foreach (string directoryPath in selectedTopicObject.TopicDirectoryPaths)
                    {
                        toolStripCmbOpenTopicFileDirs.Items.Add(directoryPath);
                    }
                    toolStripCmbOpenTopicFileDirs.SelectedIndex = 0;
                    this.populatingContextMenu = false;
                }
            }
        }

        /// <summary>
        /// Gathers copies of the selected scanned-file objects, so the batch form works on copies
        /// and not on the list's own objects. At most 2000 files are accepted; for example, 2001
        /// selected files produce the limit message and no form. The selected tree node is read as
        /// the parent topic, and the form is shown modally.
        /// </summary>
        private void renameFilesToCommonNameToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (itemsListControl.lstItems.SelectedItems != null)
            {
                if (itemsListControl.lstItems.SelectedItems.Count > 0)
                {
                    List<InfoObjectRalvotro> selectedItems = new List<InfoObjectRalvotro>(itemsListControl.lstItems.SelectedItems.Count);

                    foreach (ListViewItem selectedListItem in itemsListControl.lstItems.SelectedItems)
                    {
                        if (selectedListItem.Tag != null)
                        {
                            InfoObjectRalvotro infoObject = (InfoObjectRalvotro)selectedListItem.Tag;
                            if (infoObject.IsScannedFile)
                            {
                                selectedItems.Add(ObjectCloning.CopyInfoObject(infoObject));
                            }
                        }
                    }
                    if (selectedItems != null)
                    {
                        if (selectedItems.Count > 0)
                        {
                            if (selectedItems.Count <= 2000)
                            {
                                InfoObjectRalvotro parentTopic = topicControl.GetTreeViewTopics().SelectedNode.Tag as InfoObjectRalvotro;
                                RenameFilesInBatchForm renameFilesForm = new RenameFilesInBatchForm(selectedItems, dataAccess, itemsListControl, parentTopic);
                                renameFilesForm.ShowDialog();
                            }
                            else
                            {
                                UserMessage limitHit = new UserMessage("Limit Reached", "This function only allows up to 2000 files to be changed at once. Please select 2000 or less files and try again.", true, false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each sort entry calls the list's matching sort method. Go by the menu captions, not the
        /// handler names: for example, ascendingToolStripMenuItem1 is the "Descending" entry under
        /// By Date Modified, and soonestToolStripMenuItem is "Descending" under By Event Date.
        /// </summary>
        private void ascendingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (itemsListControl != null)
            {
                itemsListControl.SortListByCreationDateAsc();
            }
        }

        private void descendingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (itemsListControl != null)
            {
                itemsListControl.SortListByCreationDateDesc();
            }
        }

        private void ascendingToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            if (itemsListControl != null)
            {
                itemsListControl.SortListByModifiedDateDesc();
            }
        }

        private void ascendingToolStripMenuItem2_Click(object sender, EventArgs e)
        {
            if (itemsListControl != null)
            {
                itemsListControl.SortListByModifiedDateAsc();
            }
        }

        private void soonestToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (itemsListControl != null)
            {
                itemsListControl.SortListByEventDateDesc();
            }
        }

        private void latestToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (itemsListControl != null)
            {
                itemsListControl.SortListByEventDateAsc();
            }
        }

        private void descendingToolStripMenuItem2_Click(object sender, EventArgs e)
        {
            if (itemsListControl != null)
            {
                itemsListControl.SortListByNameDesc();
            }
        }

        private void ascendingToolStripMenuItem4_Click(object sender, EventArgs e)
        {
            if (itemsListControl != null)
            {
                itemsListControl.SortListByNameAsc();
            }
        }

        /// <summary>
        /// The multi-select Convert submenu reuses the single-item conversions; both work on every
        /// selected row.
        /// </summary>
        private void toPersonToolStripMenuItem_Click(object sender, EventArgs e)
        {
            itemToPersonToolStripMenuItem_Click(sender, e);
        }

        private void toOrganizationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            itemToOrganizationToolStripMenuItem_Click(sender, e);
        }

        /// <summary>
        /// One row per item: the name, a tab and the id, plus a tab and the entry id when present,
        /// each row ending in "\r". With no row selected nothing is copied (SetText throws on an
        /// empty string).
        /// </summary>
        private void copyItemNamesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string output = string.Empty;
            foreach (ListViewItem selectedListItem in itemsListControl.lstItems.SelectedItems)
            {
                if (selectedListItem.Tag != null)
                {
                    InfoObjectRalvotro infoObject = (InfoObjectRalvotro)selectedListItem.Tag;
                    // For example, an item "Report" with id 42 and an entry id gives "Report", a
                    // tab, "42", a tab, the entry id, and then "\r". Rows with a null Tag are
                    // skipped.
                    output = output + infoObject.CurrentValue + "\t" + infoObject.InfoObjectId;
                    if (!string.IsNullOrEmpty(infoObject.OutlookEntryId))
                    {
                        output = output + "\t" + infoObject.OutlookEntryId;
                    }
                    output += "\r";
                }
            }
            if (output.Length > 0)
            {
                Clipboard.SetText(output);
            }
        }

        /// <summary>
        /// Builds a context view of every selected row that holds an InfoObjectRalvotro. The view
        /// is placed 100 pixels left of the items pane's top-left screen point and set TopMost.
        /// </summary>
        private void viewItemContextToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (itemsListControl.lstItems.SelectedItems != null)
            {
                if (itemsListControl.lstItems.SelectedItems.Count > 0)
                {
                    List<InfoObjectRalvotro> contextItems = new List<InfoObjectRalvotro>(10);
                    foreach (ListViewItem selectedListItem in itemsListControl.lstItems.SelectedItems)
                    {
                        InfoObjectRalvotro asset = selectedListItem.Tag as InfoObjectRalvotro;
                        if (asset != null)
                        {
                            contextItems.Add(asset);
                        }
                    }

                    Point locationOfPane = itemsListControl.PointToScreen(Point.Empty);
                    FlingTopicForm flingTopicForm = new FlingTopicForm(new Point(locationOfPane.X - 100, locationOfPane.Y), dataAccess, topicControl, null, null, null, false);
                    flingTopicForm.LoadObjects(contextItems);
                    flingTopicForm.TopMost = true;
                }
            }
        }

        private void viewContextToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenContextview();
        }

        /// <summary>
        /// Shared by View Context, Open In New Window and Show Hidden Sub-Topics. It needs a
        /// selected node. The multi-selection takes precedence when it is non-empty; otherwise the
        /// selected node alone is used. The view is placed at the topic pane's screen origin.
        /// </summary>
        private void OpenContextview()
        { 
            TreeNode selectedNode = topicControl.GetTreeViewTopics().SelectedNode;

            if (selectedNode != null)
            {
                List<InfoObjectRalvotro> contextItems = new List<InfoObjectRalvotro>(10);
                InfoObjectRalvotro asset = null;
                if(topicControl.SelectedTreeNodes == null || topicControl.SelectedTreeNodes.Count == 0)
                {
                    //no items selected but there is a node selected, use that for the contextview
                    asset = selectedNode.Tag as InfoObjectRalvotro;
                    if (asset != null)
                    {
                        contextItems.Add(asset);
                    }
                }
                else
                {
                    foreach (TreeNode selectedListItem in topicControl.SelectedTreeNodes)
                    {
                        asset = selectedListItem.Tag as InfoObjectRalvotro;
                        if (asset != null)
                        {
                            contextItems.Add(asset);
                        }
                    }
                }

                if (contextItems.Count > 0)
                {
                    Point locationOfPane = topicControl.PointToScreen(Point.Empty);
                    FlingTopicForm flingTopicForm = new FlingTopicForm(new Point(locationOfPane.X, locationOfPane.Y), dataAccess, topicControl, null, null, null, false);
                    flingTopicForm.LoadObjects(contextItems);
                    flingTopicForm.TopMost = true;
                }
            }
        }

        private void openInNewWindowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenContextview();
        }

        private void showHiddenSubTopicsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenContextview();
        }

        /// <summary>
        /// Hovering focuses the topic keywords box and selects its text, so typing replaces the
        /// loaded keywords.
        /// </summary>
        private void toolStripTextBoxKeyWordsTopic_MouseEnter(object sender, EventArgs e)
        {
            toolStripTextBoxKeyWordsTopic.Focus();
            toolStripTextBoxKeyWordsTopic.SelectAll();
        }

        /// <summary>
        /// Copies one line for the selected tree node, for example "Projects", a tab, "ObjID:7", a
        /// tab, "RelationID:3". A node with a null Tag copies nothing.
        /// </summary>
        private void copyItemInfoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string output = string.Empty;
            TreeNode selectedItem = treeViewTopics.SelectedNode;
            if (selectedItem != null)
            {
                if (selectedItem.Tag != null)
                {
                    InfoObjectRalvotro selectedObject = (InfoObjectRalvotro)selectedItem.Tag;

                    output = output + selectedObject.CurrentValue + "\tObjID:" + selectedObject.InfoObjectId + "\tRelationID:" + selectedObject.ContextRelationId;
                    Clipboard.SetText(output);
                }
            }
        }

        /// <summary>
        /// Runs only for exactly one selected item. The preview rectangle is this control's Bounds
        /// mapped to screen coordinates through the items list's parent. The preview opens at index
        /// 0 with empty search strings.
        /// </summary>
        private void searchContentToolStripMenuItem_Click(object sender, EventArgs e)
        {
            List<Item> selectedItems = CommonItemControlHandlers.GetSelectedItemsFromListView(itemsListControl.lstItems, dataAccess).ToList();
            if (selectedItems != null)
            {
                if (selectedItems.Count == 1)
                {
                    Rectangle formLocation = this.itemsListControl.Parent.RectangleToScreen(this.Bounds);
                    int selectIndex = 0;

                    GlobalFormOperations.ShowDeepSearchPreview(this, selectedItems[0], formLocation, selectIndex, dataAccess, false, string.Empty, string.Empty);
                }
            }
        }
    }
}
