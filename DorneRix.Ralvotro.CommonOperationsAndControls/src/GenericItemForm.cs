/*
 * Creates or updates one note, to-do or task item through IDataAccess from a Windows Forms editor.
 * Load builds the suggestion lists, text editor and associate label, then fills the fields from
 * the edited item or finds a free default title. Save inserts an item built from the fields when
 * nothing is stored yet, otherwise writes the fields back onto the stored item, and then writes
 * any queued associations. Several boxes show their own label as grey placeholder text, so the
 * save paths clear those labels before reading the fields and restore them afterwards. Showing the
 * to-do note or the bibliography panel moves and resizes the body by fixed amounts, and each show
 * must be undone by a matching hide.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.SearchMatch;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    /// <summary>
    /// Editor form for notes, to-dos and tasks. One instance edits one item: editItem when opened
    /// on an existing item, otherwise a new item built from the fields on the first save.
    /// </summary>
    public class GenericItemForm : Form
    {
        #region Private Member Variables

        /// <summary>
        /// ToggleClearRestLabels and the Enter, Leave and KeyDown handlers compare box text against
        /// exactly these strings, so text equal to a label counts as a placeholder rather than user
        /// input.
        /// </summary>
        private const string TitleLabel = "Title";
        private const string HoursRequiredLabel = "Hours Required";
        private const string ToDoNoteLabel = "Context Specific Note";

        /// <summary>
        /// Placeholder texts for the bibliography boxes. GetSenderTextBoxLabel looks them up by box
        /// name so the shared Enter and Leave handlers can grey them out or clear them.
        /// </summary>
        private const string VolNameLabel = "Volume Name (Journal)";
        private const string SeriesLabel = "Series";
        private const string VolNumLabel = "Vol Num";
        private const string IssueNumLabel = "Issue Num";
        private const string PubTitleLabel = "Title of Book, Journal, or Conference";
        private const string PublisherLabel = "Publisher";
        private const string PubPlaceLabel = "Place of Publication or Conference";
        private const string PageLabel = "Page";
        private const string ParagraphLabel = "Paragraph";
        private const string WebUrlLabel = "Web URL";
        private const string EditionLabel = "Edition";
        private const string YearLabel = "Year";
        private const string ChapterTitleLabel = "Title of Chapter, Paper, or Article";
        private const string AuthorsLabel = "Author(s)";
        private const string ChapterNumLabel = "Ch. Num";
        private const string DateAccessedLabel = "Date Accessed";
        private const string EditorsLabel = "Editor(s)";
        private const string ConfDateLabel = "Conference Date";

        /// <summary>
        /// Vertical offset of the bibliography toggle label above the Save &amp; Close button. It
        /// is 18 while the bibliography panel is hidden and 100 while it is shown, and
        /// lblShowBibliography_Click keeps it in step with the panel.
        /// </summary>
        private int lblBibliographyPosDiff = 18;

        /// <summary>
        /// Body editor built in InitializeCustomControls. Its Rtf becomes the item's ObjPreview on
        /// save, and its browser document stream, when present, is written to the item's file.
        /// </summary>
        private TextEditorControl textEditControl;
        private TopicControl topicControl;
        /// <summary>
        /// List the form was opened from, and it may be null. After an update it is asked to
        /// refresh every shown instance of the saved item.
        /// </summary>
        private ItemsListControl openedFromItemsListControl;
        /// <summary>
        /// Tree node that was selected when the form opened. SaveAndClose selects it again. It
        /// stays null when no topic control was given.
        /// </summary>
        private TreeNode selectedNode;
        /// <summary>
        /// Topic that a new item joins. Its ContextPath prefixes both the membership path and the
        /// default-title lookups. A null topic means a new item gets no membership relation.
        /// </summary>
        private InfoObjectRalvotro memberOfTopic;
        private IDataAccess dataAccess;
        /// <summary>
        /// Item last built from the fields by SetNewItem. Its id is 0 until SaveItem passes it to
        /// AddInfoObject.
        /// </summary>
        private InfoObjectRalvotro newItem;
        /// <summary>
        /// Item being edited. It is null for a new item until the first SaveItem points it at
        /// newItem. A positive InfoObjectId makes Save update instead of insert.
        /// </summary>
        private InfoObjectRalvotro editItem;
        /// <summary>
        /// True only while PopulateControls copies stored values into the controls. The change
        /// handlers check it so that loading does not open drop-downs or reset the hours box.
        /// </summary>
        private bool populatingControls;
        /// <summary>
        /// Suggestion lists placed in the upper and lower panes of the right-hand split. The local
        /// list's hover control also holds associations that CreateAssociations writes on save.
        /// </summary>
        private ItemsListControl localSuggestionsControl;
        private ItemsListControl webSuggestionsControl;
        /// <summary>
        /// Drag source for this item. Its QueuedAssociations are written by CreateAssociations once
        /// the item has a stored id.
        /// </summary>
        private AssociateLabelControl associateLabelControl;
        /// <summary>
        /// Handed on unchanged to both suggestion lists when they are built.
        /// </summary>
        private SetSelectedAkinObjectDelegate setSelectedAkinItemHandler;
        /// <summary>
        /// Fixed in the constructor. For a new item it decides IsTask, and a task is always saved
        /// with IsToDo set.
        /// </summary>
        private bool isTask;
        /// <summary>
        /// Last accepted title, restored when the title box is emptied. It starts empty, and Load
        /// sets it from the title shown after PopulateControls.
        /// </summary>
        private string thisItemsName = string.Empty;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// A null setEditItem opens a new item and setIsTask decides whether it is a task;
        /// otherwise the item's own IsTask wins. A non-null topic must carry a ContextPath, because
        /// new items get their path from it.
        /// </summary>
        public GenericItemForm(InfoObjectRalvotro setMemberOfTopic, TopicControl setTopicControl, ItemsListControl setOpenedFromItemsListControl,
                               IDataAccess setDataAccess, Item setEditItem,
                               SetSelectedAkinObjectDelegate setSelectedAkinItemCallback, bool setIsTask)
        {
            // Builds the designer controls first. The custom controls wait until Load, because
            // they need the data access and edit item assigned below.
            InitializeComponent();

            // Keeps the editor above the main window while items are dragged between them.
            this.TopMost = true;
            this.dataAccess = setDataAccess;
            // For an existing item the stored IsTask overrides setIsTask, so this form cannot turn
            // an existing note into a task or back.
            if (setEditItem == null)
            {
                this.isTask = setIsTask;
            }
            else
            {
                this.isTask = setEditItem.IsTask;
            }
            
            if (setMemberOfTopic != null)
            {
                // Topic membership builds paths as ContextPath + "\" + title, so an empty topic
                // path is rejected before any state is assigned.
                if (string.IsNullOrEmpty(setMemberOfTopic.ContextPath))
                {
                    throw new ArgumentNullException("TopicContextPath");
                }
            }

            // Assign Callback Handler Delegate
            this.setSelectedAkinItemHandler = setSelectedAkinItemCallback;

            // Assign variables to all the constructored variables in this component.
            this.editItem = setEditItem;
            this.memberOfTopic = setMemberOfTopic;
            this.topicControl = setTopicControl;
            this.openedFromItemsListControl = setOpenedFromItemsListControl;
            if (this.topicControl != null)
            {
                // Remembers the tree selection at open time so SaveAndClose can select it again
                // afterwards.
                this.selectedNode = this.topicControl.GetTreeViewTopics().SelectedNode;
            }
        }

        #endregion

        #region Direct Event Handlers

        /// <summary>
        /// Load runs once before the form is first shown. The order matters: PopulateControls
        /// writes into the editor built by InitializeCustomControls, and the combo defaults are set
        /// before it so stored values can replace them.
        /// </summary>
        private void GenericItemForm_Load(object sender, EventArgs e)
        {
            this.InitializeCustomControls();

            // Both combos start on their first entry, such as "Unscheduled", before
            // PopulateControls may replace them with the stored values.
            this.cmbToDoTimeRequired.SelectedItem = this.cmbToDoTimeRequired.Items[0];
            this.cmbDeadlineType.SelectedItem = this.cmbDeadlineType.Items[0];
            // For an item stored as a to-do this checks To Do, which shows the deadline panel and
            // note box and moves the body down 48 px before the bibliography panel's height is
            // given to the body below.
            this.PopulateControls();
            this.panelBibliography.Visible = false;
            // The designer height includes the bibliography panel. The form shrinks by the panel
            // height and the body grows by the same amount, so hiding costs no space.
            // lblShowBibliography_Click reverses both steps, and the pair must stay balanced.
            this.Height -= this.panelBibliography.Height;
            this.splitContainerBody.Height += this.panelBibliography.Height;
            // Baseline title that the Leave and MouseLeave handlers restore when the title box is
            // cleared.
            this.thisItemsName = this.txtTitle.Text;
            // Starts the publication type on its first entry, the "{Publication/Reference Type}"
            // placeholder.
            this.cmbPubType.SelectedIndex = 0;
        }

        /// <summary>
        /// Creates the two suggestion lists, the body editor and the associate label, and places
        /// them in the designer containers. Load calls it exactly once, before PopulateControls.
        /// </summary>
        private void InitializeCustomControls()
        {
            // The local list and the web list below take the same arguments and differ only in the
            // pane they are added to.
            this.localSuggestionsControl = new ItemsListControl(this.dataAccess, null, false, false, null, false, this.setSelectedAkinItemHandler, null, false);
            this.localSuggestionsControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.splitContainerLocalWeb.Panel1.Controls.Add(this.localSuggestionsControl);
            // Both lists share one context menu, so its items act on whichever list was
            // right-clicked.
            this.localSuggestionsControl.ContextMenuStrip = this.contextMenuStripSuggestions;
            this.localSuggestionsControl.Location = new Point(0, 20);
            // Width 254 is fixed at start. The four-side anchor then keeps the same margins as the
            // pane resizes.
            this.localSuggestionsControl.Width = 254;
            // The top 20 px of each suggestion pane are left for its "Local" or "Web" suggestions
            // caption.
            this.localSuggestionsControl.Height = this.splitContainerLocalWeb.Panel1.Height - 20;
            this.localSuggestionsControl.Visible = true;
            this.localSuggestionsControl.TabStop = false;
            // Registers the list as a source with FlingControlManager. The web list below is
            // registered the same way.
            FlingControlManager.AddFlingControlSource(this.localSuggestionsControl);

            // Set up exactly like the local list, but in the lower pane.
            this.webSuggestionsControl = new ItemsListControl(this.dataAccess, null, false, false, null, false, this.setSelectedAkinItemHandler, null, false);
            this.webSuggestionsControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.splitContainerLocalWeb.Panel2.Controls.Add(this.webSuggestionsControl);
            this.webSuggestionsControl.ContextMenuStrip = this.contextMenuStripSuggestions;
            this.webSuggestionsControl.Location = new Point(0, 20);
            this.webSuggestionsControl.Width = 254;
            this.webSuggestionsControl.Height = this.splitContainerLocalWeb.Panel2.Height - 20;
            this.webSuggestionsControl.Visible = true;
            this.webSuggestionsControl.TabStop = false;
            FlingControlManager.AddFlingControlSource(this.webSuggestionsControl);

            // The editor shares the Save & Close button and the current item. Both suggestion
            // lists are paired to it below so it can fill them.
            this.textEditControl = new TextEditorControl(this.dataAccess, this.btnSaveAndClose, true, this.editItem);
            this.textEditControl.PairedLocalSuggestionItemsListControl = this.localSuggestionsControl;
            this.textEditControl.PairedWebSuggestionItemsListControl = this.webSuggestionsControl;
            this.splitContainerBody.Panel1.Controls.Add(this.textEditControl);
            this.textEditControl.Location = new Point(0, 0);
            // 680 by 390 matches the designer's SplitterDistance of 680 and body height of 390, so
            // the editor fills the left panel at start and then follows it through its anchors.
            this.textEditControl.Size = new Size(680, 390);
            this.textEditControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            // Follows the title box at tab index 9, so tabbing moves from the title into the body.
            this.textEditControl.txtTextBody.TabIndex = 10;

            // The label starts with no objects and a zero size. AssociateControlDragStartHandler
            // fills its object list when a drag begins.
            this.associateLabelControl = new AssociateLabelControl(this.dataAccess, null, new Size(0, 0), null, null, 
                this.AssociateControlDragStartHandler);
            this.panel1.Controls.Add(this.associateLabelControl);
            // x 680 lines the label up with the splitter. GenericItemForm_SizeChanged and
            // splitContainerBody_SplitterMoved keep it there afterwards.
            this.associateLabelControl.Location = new Point(680, 35);
            this.associateLabelControl.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.associateLabelControl.Visible = true;
            // Brought to the front so it is drawn above the other controls in panel1.
            this.associateLabelControl.BringToFront();
        }

        /// <summary>
        /// Runs when a drag starts from the associate label. Each drag starts with a fresh list
        /// holding only this item. An unsaved item is first built from the current fields, with id
        /// 0.
        /// </summary>
        private void AssociateControlDragStartHandler()
        {
            this.associateLabelControl.ObjectsRepresentedByLabel = new List<InfoObjectRalvotro>();
            if (this.associateLabelControl.ObjectsRepresentedByLabel == null || 
                this.associateLabelControl.ObjectsRepresentedByLabel.Count == 0)
            {
                this.associateLabelControl.ObjectsRepresentedByLabel = new List<InfoObjectRalvotro>();
                // For an unsaved item SetNewItem runs on every drag. It rebuilds newItem from the
                // current fields and toggles the placeholder labels off and on again.
                if (this.editItem == null)
                {
                    this.SetNewItem();
                    this.associateLabelControl.ObjectsRepresentedByLabel.Add(this.newItem);
                }
                else
                {
                    this.associateLabelControl.ObjectsRepresentedByLabel.Add(this.editItem);
                }
            }
        }

        /// <summary>
        /// Shows the date and time pickers only for "Specific DateTime" and hides them for any
        /// other choice. GetDeadlineDateFromText receives both pickers in every case.
        /// </summary>
        private void cmbDeadlineType_SelectedValueChanged(object sender, EventArgs e)
        {
            if (this.cmbDeadlineType.SelectedItem != null)
            {
                // Must match the "Specific DateTime" entry text exactly. Only that choice shows
                // the date and time pickers.
                bool valid = this.cmbDeadlineType.Text == "Specific DateTime";
                if (valid)
                {
                    this.dateTimePicker1.Visible = true;
                    this.dateTimePicker2.Visible = true;
                }
                else
                {
                    this.dateTimePicker1.Visible = false;
                    this.dateTimePicker2.Visible = false;
                }
            }
        }

        /// <summary>
        /// Mirrors the To Do box onto the to-do controls. It also runs when PopulateControls
        /// changes Checked, and populatingControls then tells ToggleToDoItemsVisibility not to open
        /// the deadline list.
        /// </summary>
        private void chkToDo_CheckedChanged(object sender, EventArgs e)
        {
            if (this.chkToDo.Checked)
            {
                this.ToggleToDoItemsVisibility(true);
            }
            else
            {
                this.ToggleToDoItemsVisibility(false);
            }
        }

        /// <summary>
        /// Shows or hides the deadline panel, time-required combo, Completed box and note box
        /// together. Each call also moves and resizes the body through ToggleToDoNoteVisible, so
        /// shows and hides must alternate.
        /// </summary>
        private void ToggleToDoItemsVisibility(bool visible)
        {
            if (visible)
            {
                this.panelDeadline.Visible = true;
                // Focus goes to the deadline list so a deadline can be picked straight after
                // ticking To Do.
                this.cmbDeadlineType.Focus();
                // While PopulateControls loads a stored to-do, the deadline list must not drop
                // open by itself.
                if (!this.populatingControls)
                {
                    // Opens the deadline list at once when the user ticks To Do.
                    this.cmbDeadlineType.DroppedDown = true;
                }

                this.cmbToDoTimeRequired.Visible = true;
                this.chkCompleted.Visible = true;
                this.ToggleToDoNoteVisible(true);
            }
            else
            {
                // Hiding mirrors the show branch, including moving the body back up and restoring
                // its height.
                this.panelDeadline.Visible = false;
                this.cmbToDoTimeRequired.Visible = false;
                this.chkCompleted.Visible = false;
                this.ToggleToDoNoteVisible(false);
            }
        }

        /// <summary>
        /// Moves the body down 48 px, from y 78 to 126, and shrinks it by 46 px to make room for
        /// the note box; hiding undoes both. Calls must alternate: two "show" calls in a row shrink
        /// the body twice.
        /// </summary>
        public void ToggleToDoNoteVisible(bool visible)
        {
            if (visible)
            {
                this.txtToDoNote.Visible = true;
                // 126 = 78 + 48. This makes room for the 49 px note box, which the designer places
                // at y 78 with the body's width.
                this.splitContainerBody.Location = new Point(1, 126);
                this.splitContainerBody.Height = this.splitContainerBody.Height - 46;
            }
            else
            {
                this.txtToDoNote.Visible = false;
                // 78 is the body's designer position, just below panel1, which starts at y 3 and
                // is 76 high.
                this.splitContainerBody.Location = new Point(1, 78);
                this.splitContainerBody.Height = this.splitContainerBody.Height + 46;
            }
        }
        
        private void btnSaveAndClose_Click(object sender, EventArgs e)
        {
            this.SaveAndClose();
        }

        /// <summary>
        /// Saves and closes in one step. The form stays open when the title is empty, because Save
        /// then only showed its message and stored nothing.
        /// </summary>
        private void SaveAndClose()
        {
            this.Save();
            if (string.IsNullOrEmpty(this.txtTitle.Text))
            {
                return;
            }

            // With no topic control there is no tree to refresh, and the form just closes.
            if (this.topicControl != null)
            {
                // A TreeView raises its selection events only when the selection changes. Clearing
                // it first makes re-selecting the same node refresh the topic view.
                this.topicControl.GetTreeViewTopics().SelectedNode = null;
                this.topicControl.GetTreeViewTopics().SelectedNode = this.selectedNode;
            }

            this.Close();
        }

        /// <summary>
        /// Saves without closing. The first Save of a new item makes it the editItem, so later
        /// clicks update it instead of inserting it again.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
           this.Save(); 
        }

        /// <summary>
        /// A blank title stops the save with a message. An item with a positive id has already been
        /// stored and is updated. An id of 0, or no item at all, is inserted as new. Associations
        /// are created only after the item exists.
        /// </summary>
        private void Save()
        {
            if (string.IsNullOrEmpty(this.txtTitle.Text))
            {
                MessageBox.Show("You must enter a title!");
                return;
            }

            if (this.editItem != null)
            {
                if (this.editItem.InfoObjectId > 0)
                {
                    this.UpdateItem();
                }
                else
                {
                    // An editItem with id 0 was built but never stored. SaveItem builds a fresh
                    // item from the fields and replaces that object.
                    this.SaveItem();
                }
            }
            else
            {
                this.SaveItem();
            }

            // Must come after SaveItem or UpdateItem, because associations need editItem with a
            // stored id.
            this.CreateAssociations();
        }

        /// <summary>
        /// Writes two kinds of queued associations. Pairs dropped on the associate label pass the
        /// queued key as the first object and this item as the second. Pairs queued on the local
        /// list's hover control pass this item first and the queued value second.
        /// </summary>
        private void CreateAssociations()
        {
            // Queued label associations are written only once the item has a positive id, then
            // cleared so a second Save does not repeat them.
            if (this.associateLabelControl.QueuedAssociations.Count > 0 && this.editItem != null && this.editItem.InfoObjectId > 0)
            {
                // Each queued pair is written once against the stored item, and every pair gets
                // the same four flags.
                foreach (KeyValuePair<InfoObjectRalvotro, InfoObjectRalvotro> kvp in this.associateLabelControl.QueuedAssociations)
                {
                    this.dataAccess.AssociateObject(kvp.Key, this.editItem, false, true, true, true);
                }
                this.associateLabelControl.QueuedAssociations.Clear();
            }

            // Until the local list has created its hover control there is nothing queued from the
            // suggestions.
            if (this.localSuggestionsControl.AssociateHoverControl != null)
            {
                if (this.localSuggestionsControl.AssociateHoverControl.QueuedAssociations.Count > 0)
                {
                    // Enumerates a snapshot of the hover control's queue rather than the live
                    // collection, then clears the queue so a second Save does not repeat it.
                    List<KeyValuePair<InfoObjectRalvotro, InfoObjectRalvotro>>  currentQueueCopy = new List<KeyValuePair<InfoObjectRalvotro, InfoObjectRalvotro>>(this.localSuggestionsControl.AssociateHoverControl.QueuedAssociations);
                    foreach (KeyValuePair<InfoObjectRalvotro, InfoObjectRalvotro> kvp in currentQueueCopy)
                            {
                                // The key of each hover pair is not used; only the value is
                                // associated with this item.
                                this.dataAccess.AssociateObject(this.editItem, kvp.Value, false, true, true, true);
                            }
                    this.localSuggestionsControl.AssociateHoverControl.QueuedAssociations.Clear();
                }
            }
        }

        #region Text Box Label Texts Transformation

        /// <summary>
        /// Toggles placeholder text on the title, note and hours boxes. A box showing its label is
        /// emptied, and an empty box gets the label back. Called once before reading the fields, so
        /// labels are not stored, and once after, to restore them. For example, "Title" becomes ""
        /// and "" becomes "Title". Real text is never touched.
        /// </summary>
        private void ToggleClearRestLabels()
        {
            if (this.txtTitle.Text == TitleLabel)
            {
                this.txtTitle.Text = string.Empty;
            }
            else if (string.IsNullOrEmpty(this.txtTitle.Text))
            {
                this.txtTitle.Text = TitleLabel;
            }

            // A hidden note box still holds its label. Clearing it here makes SetNewItem and
            // UpdateItem see an empty note and skip it.
            if (this.txtToDoNote.Text == ToDoNoteLabel)
            {
                this.txtToDoNote.Text = string.Empty;
            }
            else if (string.IsNullOrEmpty(this.txtToDoNote.Text))
            {
                this.txtToDoNote.Text = ToDoNoteLabel;
            }

            // The hours box is toggled like the others, although the save paths read the
            // time-required combo text and not this box.
            if (this.txtHoursRequired.Text == HoursRequiredLabel)
            {
                this.txtHoursRequired.Text = string.Empty;
            }
            else if (string.IsNullOrEmpty(this.txtHoursRequired.Text))
            {
                this.txtHoursRequired.Text = HoursRequiredLabel;
            }
        }
        #endregion

        #region Save to Database
        private void SaveItem()
        {
            // Builds newItem from the fields, inserts it, writes any browser document to the
            // item's file, then adopts it as editItem so the next Save updates instead of
            // inserting again.
            this.SetNewItem();
            this.dataAccess.AddInfoObject(this.newItem);

            // The browser document is written only when one is loaded and the new item has a file
            // path. The name passed to the write is the last element of that path.
            if (this.textEditControl.webBrowserControl.DocumentStream != null && this.newItem.FilePath != null)
            {
                FileOperationsCommon.WriteStreamToFile(this.textEditControl.webBrowserControl.DocumentStream, this.newItem.FilePath, StringParsing.ParseLastElementNameFromFileOrContextPath(this.newItem.FilePath));
            }

            // From here on the form edits the stored item, and the text editor is pointed at it
            // too.
            this.editItem = this.newItem;
            this.textEditControl.EditItem = this.editItem;
        }

        /// <summary>
        /// Builds newItem from the fields without storing it. SaveItem and the drag handler call
        /// it. The two ToggleClearRestLabels calls bracket the reads, so the boxes show their
        /// labels again afterwards.
        /// </summary>
        private void SetNewItem()
        {
            this.ToggleClearRestLabels();

            string title = GlobalFormOperations.NormalizeStringForSQLInsert(this.txtTitle.Text);
            // Id 0 marks the item as not yet stored. The normalized title is also used in the
            // topic path below.
            this.newItem = new Item(0, title, string.Empty, string.Empty, InfoObjectTypes.Note);

            // The preview is the editor's full RTF text, normalized the same way as the title.
            this.newItem.ObjPreview = GlobalFormOperations.NormalizeStringForSQLInsert(this.textEditControl.txtTextBody.Rtf);
            this.newItem.IsTask = this.isTask;
            // The URL comes from the text editor, not from the bibliography Web URL box.
            this.newItem.WebUrl = this.textEditControl.ThisWebUrl;
            // A task is always stored as a to-do, whatever the checkbox shows.
            if (this.isTask)
            {
                this.newItem.IsToDo = true;
            }
            else
            {
                this.newItem.IsToDo = this.chkToDo.Checked;
            }

            // Every item built here is marked as a note, whether or not it is also a to-do or a
            // task.
            this.newItem.IsNote = true;
            this.newItem.IsResearch = this.chkResearch.Checked;
            this.newItem.IsIssueBug = this.chkIssue.Checked;
            this.newItem.IsAgreement = this.chkAgreement.Checked;

            // Completion is stamped with the save time, not a user-chosen date.
            if (this.chkCompleted.Checked)
            {
                this.newItem.CompletedDate = DateTime.Now;
            }

            if (!string.IsNullOrEmpty(this.txtToDoNote.Text))
            {
                this.newItem.ToDoNote = this.txtToDoNote.Text;
            }

            // Both values are parsed from the combo texts. An untouched form passes "Time Required
            // {Unspecified}" and "Unscheduled", the first entries selected in Load.
            this.newItem.ToDoTimeRequiredHours = TimeTransformsForForms.ConvertToDoTimeRequiredTextToDouble(this.cmbToDoTimeRequired.Text);
            this.newItem.ToDoDeadline = TimeTransformsForForms.GetDeadlineDateFromText(this.cmbDeadlineType.Text, this.dateTimePicker1, this.dateTimePicker2);
            if (this.memberOfTopic != null)
            {
                // Topic membership path is the topic path plus the title. For example, topic
                // "Projects" and title "Plan" give "Projects\Plan".
                RelationMemberOfTopic rMot = new RelationMemberOfTopic(0, RelationTypes.MemberOfTopic, this.newItem, this.memberOfTopic, this.memberOfTopic.ContextPath + "\\" + title, false, false, this.memberOfTopic.ContextRelationId);
                // The relation is added to newItem before SaveItem passes the item to
                // AddInfoObject.
                this.newItem.Relations.Add(rMot);
            }

            this.ToggleClearRestLabels();
        }
        #endregion

        #region Update Database
        /// <summary>
        /// Writes the field values back onto editItem. A changed title is reported to
        /// UpdateInfoObject as relationsToSearchChanged.
        /// </summary>
        private void UpdateItem()
        {
            // Labels are cleared first so that a title or note still showing its placeholder is
            // not compared or stored as real text.
            this.ToggleClearRestLabels();

            bool relationsToSearchChanged = false;
            // The comparison is exact and case-sensitive. For example, changing "Plan" to "plan"
            // counts as a title change.
            if (this.editItem.CurrentValue != this.txtTitle.Text)
            {
                this.editItem.CurrentValue = this.txtTitle.Text;
                relationsToSearchChanged = true;
            }

            // An emptied note box leaves the stored note as it was, rather than clearing it.
            if (!string.IsNullOrEmpty(this.txtToDoNote.Text))
            {
                this.editItem.ToDoNote = this.txtToDoNote.Text;
            }

            // An email body is shown read-only and may be HTML or plain text, so it is not written
            // back as the preview.
            if (!this.editItem.IsEmail)
            {
                this.editItem.ObjPreview = this.textEditControl.txtTextBody.Rtf;
            }

            // IsToDo follows the box. For a task the box is hidden, but it still holds the stored
            // value that PopulateControls set.
            this.editItem.IsToDo = this.chkToDo.Checked;
            // An existing completion date is kept on later saves. Unchecking Completed clears it.
            if (!this.editItem.CompletedDate.HasValue && this.chkCompleted.Checked)
            {
                this.editItem.CompletedDate = DateTime.Now;
            }
            else if (!this.chkCompleted.Checked)
            {
                this.editItem.CompletedDate = null;
            }

            // The deadline is recomputed from the combo and pickers on every save.
            this.editItem.ToDoDeadline = TimeTransformsForForms.GetDeadlineDateFromText(this.cmbDeadlineType.Text, this.dateTimePicker1, this.dateTimePicker2);

            // Set estimated time of completion
            this.editItem.ToDoTimeRequiredHours = TimeTransformsForForms.ConvertToDoTimeRequiredTextToDouble(this.cmbToDoTimeRequired.Text);

            this.editItem.IsIssueBug = this.chkIssue.Checked;
            this.editItem.IsResearch = this.chkResearch.Checked;
            this.editItem.IsAgreement = this.chkAgreement.Checked;

            // Update object parameters themselves
            this.dataAccess.UpdateInfoObject(this.editItem, TimeTransformsForForms.ConvertStringToToDoType(this.cmbDeadlineType.Text), relationsToSearchChanged, false, false, true);

            // Same file write as in SaveItem, but to editItem's path.
            if (this.textEditControl.webBrowserControl.DocumentStream != null && this.editItem.FilePath != null)
            {
                FileOperationsCommon.WriteStreamToFile(this.textEditControl.webBrowserControl.DocumentStream, this.editItem.FilePath, StringParsing.ParseLastElementNameFromFileOrContextPath(this.editItem.FilePath));
            }

            // Other views showing the same object are refreshed with the saved values.
            if (this.openedFromItemsListControl != null)
            {
                this.openedFromItemsListControl.RefreshAllInstancesOfObjectInView(this.editItem);
            }

            this.ToggleClearRestLabels();
        }
        #endregion

        #endregion

        #region Supporting methods

        /// <summary>
        /// Closes without saving. Field edits and queued associations are not written.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Existing items load their fields with populatingControls set, so the change handlers
        /// skip their interactive side effects. New items only get a unique default title.
        /// </summary>
        private void PopulateControls()
        {
            if (this.editItem != null)
            {
                this.populatingControls = true;
                {
                    // Shows the stored id, for example "ID:42".
                    this.lblItemId.Text = "ID:" + this.editItem.InfoObjectId;
                    this.txtTitle.Text = this.editItem.CurrentValue;
                    // Applies the placeholder styling: grey italic when empty, black regular when
                    // filled.
                    this.txtTextBoxGeneric_Leave(this.txtTitle, null);
                    // A null or empty stored note is turned back into the grey placeholder by the
                    // Leave handler on the next line.
                    this.txtToDoNote.Text = this.editItem.ToDoNote;
                    this.txtTextBoxGeneric_Leave(this.txtToDoNote, null);
                    if (this.editItem.IsEmail)
                    {
                        // Closes the RTF group after the appended notice so the text stays valid
                        // RTF.
                        string extraRtfEnding = "\\par\r\n}";
                        // Any item with IsEmail set is cast to EmailItemAkin here, so such items
                        // must be of that type.
                        EmailItemAkin eMail = (EmailItemAkin)this.editItem;
                        string eMailPreview = this.editItem.ObjPreview;
                        string eMailBody = string.Empty;
                        // With no body, the stored preview is shown with a notice appended.
                        // Otherwise BodyFormat chooses the view: "HTML" goes to the browser view,
                        // "RTF" loads as rich text, and anything else loads as plain text.
                        if (string.IsNullOrEmpty(eMail.Body))
                        {
                            eMailBody = eMailPreview +
                                        "<<<---Email content could not be retrieved. Make sure outlook is running, and that the email is available within Outlook--->>>" +
                                        extraRtfEnding;
                            this.textEditControl.txtTextBody.Rtf = eMailBody;
                        }
                        else if (eMail.BodyFormat == "HTML")
                        {
                            this.textEditControl.ShowBodyAsHtml(eMail.Body);    
                        }
                        else if (eMail.BodyFormat == "RTF")
                        {
                            this.textEditControl.txtTextBody.Rtf = eMail.Body;
                        }
                        else
                        {
                            this.textEditControl.txtTextBody.Text = eMail.Body;
                        }

                        this.textEditControl.txtTextBody.ReadOnly = true;
                    }
                    else
                    {
                        // Non-email items load their stored RTF preview, which is the same text
                        // SetNewItem and UpdateItem write back.
                        this.textEditControl.txtTextBody.Rtf = this.editItem.ObjPreview;
                    }

                    this.chkIssue.Checked = this.editItem.IsIssueBug;
                    this.chkResearch.Checked = this.editItem.IsResearch;
                    this.chkAgreement.Checked = this.editItem.IsAgreement;
                    // Completed is only set here and never cleared, because a fresh form starts
                    // with it unchecked.
                    if (this.editItem.CompletedDate != null)
                    {
                        this.chkCompleted.Checked = true;
                    }

                    // Stored hours are turned back into one of the combo texts. With
                    // populatingControls set, the change handler leaves the hours box alone.
                    this.cmbToDoTimeRequired.SelectedItem = TimeTransformsForForms.ConvertToDoTimeRequiredHoursToText(this.editItem.ToDoTimeRequiredHours);
                    var timeString = TimeTransformsForForms.GetDeadlineTextFromDate(this.editItem.ToDoDeadline);
                    this.cmbDeadlineType.SelectedItem = timeString;
                    // The pickers are filled only for "Specific DateTime". Both get the full
                    // deadline: the first shows the date and the second, in Time format, shows the
                    // time.
                    if (this.editItem.ToDoDeadline != null && this.cmbDeadlineType.Text == "Specific DateTime")
                    {
                        this.dateTimePicker1.Value = this.editItem.ToDoDeadline.Value;
                        this.dateTimePicker2.Value = this.editItem.ToDoDeadline.Value;
                    }

                    // Setting Checked runs chkToDo_CheckedChanged when the value changes. With
                    // populatingControls set, it shows the to-do controls without opening the
                    // deadline list.
                    this.chkToDo.Checked = this.editItem.IsToDo;
                    // Tasks hide the to-do, note and flag controls, because a task is always a
                    // to-do.
                    if (this.editItem.IsTask)
                    {
                        this.chkToDo.Visible = false;
                        this.ToggleToDoNoteVisible(false);
                        this.chkAgreement.Visible = false;
                        this.chkIssue.Visible = false;
                        this.chkResearch.Visible = false;
                    }

                    if (this.editItem.IsToDo)
                    {
                        this.Text = "ToDo";
                    }

                    this.populatingControls = false;
                }
            }
            else
            {
                string titleBase = "New Note";
                string newTitle = string.Empty;
                bool isUnique = true;
                int titleCount = 0;
                string suffixString = string.Empty;
                string checkPath = string.Empty;
                // Tries "New Note", then "New Note 1", "New Note 2" and so on, until no object
                // exists at that path under the topic, or at the bare title when there is no
                // topic. The box shows the title without the topic prefix.
                while (isUnique)
                {
                    if (titleCount > 0)
                    {
                        suffixString = " " + titleCount;
                    }

                    checkPath = (titleBase + suffixString).Trim();
                    newTitle = checkPath;
                    if (this.memberOfTopic != null)
                    {
                        newTitle = this.memberOfTopic.ContextPath + "\\" + checkPath;
                    }

                    // Each candidate costs one lookup, and the loop ends only when a lookup
                    // returns null. For example, if "New Note" and "New Note 1" exist, the box
                    // shows "New Note 2".
                    InfoObjectRalvotro existing = this.dataAccess.GetObjectByContextPath(newTitle, true);
                    if (existing == null)
                    {
                        isUnique = false;
                        break;
                    }

                    titleCount++;
                }

                this.txtTitle.Text = checkPath;
            }
        }

        /// <summary>
        /// Enter on any choice except "Specific DateTime" moves straight to the body. For that
        /// choice focus stays, so the pickers can be set next.
        /// </summary>
        private void cmbDeadlineType_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                if (this.cmbDeadlineType.Text != "Specific DateTime")
                {
                    this.textEditControl.txtTextBody.Focus();
                }
            }
        }

        private void txtKeyWords_KeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// After the placeholder handling, an emptied title falls back to the last accepted name;
        /// otherwise the new text becomes that name. Focus then moves to the note box if it is
        /// visible, otherwise to the body.
        /// </summary>
        private void txtTitle_Leave(object sender, EventArgs e)
        {
            this.txtTextBoxGeneric_Leave(sender, e);
            if (string.IsNullOrEmpty(this.txtTitle.Text))
            {
                this.txtTitle.Text = this.thisItemsName;
            }
            else
            {
                this.thisItemsName = this.txtTitle.Text;
            }

            // Focus goes to the note box only while the to-do controls are shown.
            if (!this.txtToDoNote.Visible)
            {
                this.textEditControl.txtTextBody.Focus();
            }
            else
            {
                this.txtToDoNote.Focus();
            }
        }

        private void cmbToDoTimeRequired_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!this.populatingControls)
            {
                // Only "More Than One Day" asks for an explicit hour count. Any other choice
                // resets that box to its grey italic placeholder and hides it.
                if (this.cmbToDoTimeRequired.SelectedItem != null && this.cmbToDoTimeRequired.SelectedItem.ToString() == "More Than One Day")
                {
                    this.txtHoursRequired.Visible = true;
                }
                else
                {
                    this.txtHoursRequired.Text = HoursRequiredLabel;
                    // The italic font is built from the current font, so its family and size are
                    // kept.
                    this.txtHoursRequired.Font = new Font(this.txtHoursRequired.Font, FontStyle.Italic);
                    this.txtHoursRequired.Visible = false;
                }
            }
        }

        /// <summary>
        /// Showing the panel grows the form by the panel height and shrinks the body by the same
        /// amount, so the body's bottom edge stays put. Hiding reverses this.
        /// </summary>
        private void lblShowBibliography_Click(object sender, EventArgs e)
        {
            if (!this.panelBibliography.Visible)
            {
                // 100 leaves room above Save & Close for the label and the 79 px panel. For
                // example, a button top of 575 puts the label at 475 and the panel at 490, so the
                // panel ends at 569.
                this.lblBibliographyPosDiff = 100;
                this.panelBibliography.Visible = true;
                this.lblShowBibliography.Text = "Hide Bibliographic Info -";
                this.Height += this.panelBibliography.Height;
                this.splitContainerBody.Height = this.splitContainerBody.Height - this.panelBibliography.Height;
            }
            else
            {
                // 18 puts the label just above the buttons again once the panel is hidden.
                this.lblBibliographyPosDiff = 18;
                this.panelBibliography.Visible = false;
                this.lblShowBibliography.Text = "Show Bibliographic Info +";
                this.Height -= this.panelBibliography.Height;
                this.splitContainerBody.Height = this.splitContainerBody.Height + this.panelBibliography.Height;
            }
        }

        private void GenericItemForm_SizeChanged(object sender, EventArgs e)
        {
            // Tells the shared mouse handler that screen positions of this form changed.
            GlobalMouseHandler.Instance.FormWasMoved = true;
            // Under Mono the font auto-scaling resizes the form before Load has made the custom controls
            if (this.associateLabelControl == null)
                return;
            // The label is kept at a fixed offset above Save & Close, since the buttons are
            // bottom-anchored. For example, a button top of 575 with the panel hidden gives 557.
            // The panel sits 15 px below the label.
            int lblShowBibY = this.btnSaveAndClose.Bounds.Top - this.lblBibliographyPosDiff;
            this.lblShowBibliography.Location = new Point(this.lblShowBibliography.Location.X, lblShowBibY);
            this.panelBibliography.Location = new Point(this.panelBibliography.Location.X, this.lblShowBibliography.Location.Y + 15);
            // Keeps the associate label over the suggestion side, starting at the splitter and as
            // wide as the right panel.
            this.associateLabelControl.Location = new Point(this.splitContainerBody.SplitterDistance, this.associateLabelControl.Location.Y);
            this.associateLabelControl.Width = this.splitContainerBody.Panel2.Width;
        }

        /// <summary>
        /// Other keys, and Enter after the save, pass through the shared placeholder handling.
        /// </summary>
        private void txtTitle_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // Enter in the title saves and closes at once.
                this.SaveAndClose();
            }

            this.txtTextBoxGeneric_KeyDown(sender, e);
        }

        /// <summary>
        /// Uses the same placement as GenericItemForm_SizeChanged, so the associate label follows
        /// the splitter after the user moves it.
        /// </summary>
        private void splitContainerBody_SplitterMoved(object sender, SplitterEventArgs e)
        {
            this.associateLabelControl.Location = new Point(this.splitContainerBody.SplitterDistance, this.associateLabelControl.Location.Y);
            this.associateLabelControl.Width = this.splitContainerBody.Panel2.Width;
        }

        /// <summary>
        /// Same fallback as txtTitle_Leave, but it runs before the placeholder styling, so an
        /// emptied title gets the last accepted name back instead of the label.
        /// </summary>
        private void txtTitle_MouseLeave(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(this.txtTitle.Text))
            {
                this.txtTitle.Text = this.thisItemsName;
            }
            else
            {
                this.thisItemsName = this.txtTitle.Text;
            }

            this.txtTextBoxGeneric_MouseLeave(sender, e);
        }

        /// <summary>
        /// Sets the same flag as GenericItemForm_SizeChanged whenever the form moves.
        /// </summary>
        private void GenericItemForm_LocationChanged(object sender, EventArgs e)
        {
            GlobalMouseHandler.Instance.FormWasMoved = true;
        }

        /// <summary>
        /// Entering a box that shows its label empties it, selects any text and switches to the
        /// editing style.
        /// </summary>
        private void TextControlEnter(System.Windows.Forms.TextBoxBase textBox, string controlLabel)
        {
            // Taking focus here means a mouse hover also moves the caret into the box.
            textBox.Focus();
            textBox.SelectAll();
            if (textBox.Text == controlLabel)
            {
                textBox.Text = string.Empty;
            }

            // Blue regular text on the enter color marks the box as being edited. TextControlLeave
            // switches back to grey or black.
            textBox.Font = new Font(textBox.Font.FontFamily, textBox.Font.Size, FontStyle.Regular);
            textBox.ForeColor = Color.Blue;
            textBox.BackColor = GlobalFormOperations.TextBoxFieldEnterColor;
        }

        /// <summary>
        /// An empty box, or one still showing its label, gets the label back in grey italic. Real
        /// text is shown in black regular.
        /// </summary>
        private void TextControlLeave(System.Windows.Forms.TextBoxBase textBox, string controlLabel)
        {
            if (string.IsNullOrEmpty(textBox.Text) || textBox.Text == controlLabel)
            {
                textBox.Text = controlLabel;
                textBox.ForeColor = Color.Gray;
                textBox.Font = new Font(textBox.Font.FontFamily, textBox.Font.Size, FontStyle.Italic);
            }
            else if (textBox.Text != controlLabel)
            {
                textBox.Font = new Font(textBox.Font.FontFamily, textBox.Font.Size, FontStyle.Regular);
                textBox.ForeColor = Color.Black;
            }

            textBox.BackColor = Color.White;
        }

        /// <summary>
        /// Maps a box's Name to its placeholder label. Unknown boxes give null, so none of their
        /// text counts as a label.
        /// </summary>
        private string GetSenderTextBoxLabel(System.Windows.Forms.TextBoxBase senderTextBox)
        {
            switch (senderTextBox.Name)
            {
                case "txtTitle":
                    return TitleLabel;
                case "txtHoursRequired":
                    return HoursRequiredLabel;
                case "txtToDoNote":
                    return ToDoNoteLabel;
                case "txtVolumeName":
                    return VolNameLabel;
                case "txtSeries":
                    return SeriesLabel;
                case "txtVolumeNum":
                    return VolNumLabel;
                case "txtIssueNum":
                    return IssueNumLabel;
                case "txtPublicationTitle":
                    return PubTitleLabel;
                case "txtPublisher":
                    return PublisherLabel;
                case "txtPubPlace":
                    return PubPlaceLabel;
                case "txtPage":
                    return PageLabel;
                case "txtParagraph":
                    return ParagraphLabel;
                case "txtWebUrl":
                    return WebUrlLabel;
                case "txtEdition":
                    return EditionLabel;
                case "txtPubYear":
                    return YearLabel;
                case "txtChapterTitle":
                    return ChapterTitleLabel;
                case "txtAuthors":
                    return AuthorsLabel;
                case "txtChapterNum":
                    return ChapterNumLabel;
                case "txtDateAccessed":
                    return DateAccessedLabel;
                case "txtEditors":
                    return EditorsLabel;
                case "txtConfDate":
                    return ConfDateLabel;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Keyboard entry and mouse hover share the same placeholder clearing.
        /// </summary>
        private void txtTextBoxGeneric_Enter(object sender, EventArgs e)
        {
            this.TextControlEnter((System.Windows.Forms.TextBoxBase)sender, this.GetSenderTextBoxLabel((System.Windows.Forms.TextBoxBase)sender));
        }

        private void txtTextBoxGeneric_MouseEnter(object sender, EventArgs e)
        {
            this.TextControlEnter((System.Windows.Forms.TextBoxBase)sender, this.GetSenderTextBoxLabel((System.Windows.Forms.TextBoxBase)sender));
        }

        /// <summary>
        /// Keyboard exit and mouse leave both restore either the grey placeholder or the normal
        /// black styling.
        /// </summary>
        private void txtTextBoxGeneric_Leave(object sender, EventArgs e)
        {
            System.Windows.Forms.TextBoxBase senderBox = (System.Windows.Forms.TextBoxBase)sender;

            this.TextControlLeave(senderBox, this.GetSenderTextBoxLabel((System.Windows.Forms.TextBoxBase)sender));
        }

        private void txtTextBoxGeneric_MouseLeave(object sender, EventArgs e)
        {
            System.Windows.Forms.TextBoxBase senderBox = (System.Windows.Forms.TextBoxBase)sender;

            this.TextControlLeave(senderBox, this.GetSenderTextBoxLabel((System.Windows.Forms.TextBoxBase)sender));
        }

        private void txtTextBoxGeneric_KeyDown(object sender, KeyEventArgs e)
        {
            System.Windows.Forms.TextBoxBase senderBox = (System.Windows.Forms.TextBoxBase)sender;

            // Typing into a box that still shows its label first clears it, so keystrokes do not
            // append to the label.
            if (this.GetSenderTextBoxLabel(senderBox) == senderBox.Text)
            {
                this.TextControlEnter((System.Windows.Forms.TextBoxBase)sender, this.GetSenderTextBoxLabel((System.Windows.Forms.TextBoxBase)sender));
            }
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Holds designer components, such as the suggestion context menu. Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Public, like the check boxes below, so other classes can read or set the title and flags
        /// directly.
        /// </summary>
        public System.Windows.Forms.TextBox txtTitle;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnSaveAndClose;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Panel panelDeadline;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cmbDeadlineType;
        private System.Windows.Forms.DateTimePicker dateTimePicker1;
        private System.Windows.Forms.DateTimePicker dateTimePicker2;
        private System.Windows.Forms.Label lblItemId;
        public System.Windows.Forms.CheckBox chkToDo;
        public System.Windows.Forms.CheckBox chkIssue;
        public System.Windows.Forms.CheckBox chkCompleted;
        public System.Windows.Forms.CheckBox chkResearch;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ComboBox cmbToDoTimeRequired;
        public System.Windows.Forms.CheckBox chkAgreement;
        private System.Windows.Forms.TextBox txtAuthors;
        private System.Windows.Forms.TextBox txtPublicationTitle;
        private System.Windows.Forms.TextBox txtPage;
        private System.Windows.Forms.TextBox txtParagraph;
        private System.Windows.Forms.TextBox txtChapterNum;
        private System.Windows.Forms.TextBox txtChapterTitle;
        private System.Windows.Forms.TextBox txtVolumeNum;
        private System.Windows.Forms.TextBox txtIssueNum;
        private System.Windows.Forms.TextBox txtVolumeName;
        private System.Windows.Forms.TextBox txtHoursRequired;
        private System.Windows.Forms.Panel panelBibliography;
        private System.Windows.Forms.Label lblShowBibliography;
        private System.Windows.Forms.SplitContainer splitContainerBody;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripSuggestions;
        private System.Windows.Forms.ToolStripMenuItem associateSuggestionWithMyItemToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem associateThisItemToSuggestionToolStripMenuItem;
        private System.Windows.Forms.SplitContainer splitContainerLocalWeb;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.RichTextBox txtToDoNote;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtPublisher;
        private System.Windows.Forms.TextBox txtEdition;
        private System.Windows.Forms.TextBox txtPubPlace;
        private System.Windows.Forms.TextBox txtSeries;
        private System.Windows.Forms.TextBox txtWebUrl;
        private System.Windows.Forms.TextBox txtDateAccessed;
        private System.Windows.Forms.ComboBox cmbPubType;
        private System.Windows.Forms.TextBox txtPubYear;
        private System.Windows.Forms.TextBox txtEditors;
        private System.Windows.Forms.TextBox txtConfDate;

        /// <summary>
        /// Releases the component container only on explicit disposal, then lets the base form
        /// dispose its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates every designer control and sets its position, size, placeholder text and
        /// styling. It wires each placeholder box's Enter, Leave, MouseEnter, MouseLeave and
        /// KeyDown events to the shared handlers above. The body at y 78 and 390 high, the 79 px
        /// bibliography panel and the buttons at y 575 are the base values that the layout code
        /// adds to and subtracts from.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GenericItemForm));
            this.txtTitle = new System.Windows.Forms.TextBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnSaveAndClose = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.chkToDo = new System.Windows.Forms.CheckBox();
            this.chkIssue = new System.Windows.Forms.CheckBox();
            this.chkCompleted = new System.Windows.Forms.CheckBox();
            this.panelDeadline = new System.Windows.Forms.Panel();
            this.dateTimePicker2 = new System.Windows.Forms.DateTimePicker();
            this.cmbDeadlineType = new System.Windows.Forms.ComboBox();
            this.dateTimePicker1 = new System.Windows.Forms.DateTimePicker();
            this.label2 = new System.Windows.Forms.Label();
            this.lblItemId = new System.Windows.Forms.Label();
            this.chkResearch = new System.Windows.Forms.CheckBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.txtHoursRequired = new System.Windows.Forms.TextBox();
            this.chkAgreement = new System.Windows.Forms.CheckBox();
            this.cmbToDoTimeRequired = new System.Windows.Forms.ComboBox();
            this.txtAuthors = new System.Windows.Forms.TextBox();
            this.txtPublicationTitle = new System.Windows.Forms.TextBox();
            this.txtPage = new System.Windows.Forms.TextBox();
            this.txtParagraph = new System.Windows.Forms.TextBox();
            this.txtChapterNum = new System.Windows.Forms.TextBox();
            this.txtChapterTitle = new System.Windows.Forms.TextBox();
            this.txtVolumeNum = new System.Windows.Forms.TextBox();
            this.txtIssueNum = new System.Windows.Forms.TextBox();
            this.txtVolumeName = new System.Windows.Forms.TextBox();
            this.panelBibliography = new System.Windows.Forms.Panel();
            this.txtConfDate = new System.Windows.Forms.TextBox();
            this.txtEditors = new System.Windows.Forms.TextBox();
            this.txtPubYear = new System.Windows.Forms.TextBox();
            this.cmbPubType = new System.Windows.Forms.ComboBox();
            this.txtDateAccessed = new System.Windows.Forms.TextBox();
            this.txtWebUrl = new System.Windows.Forms.TextBox();
            this.txtSeries = new System.Windows.Forms.TextBox();
            this.txtPubPlace = new System.Windows.Forms.TextBox();
            this.txtEdition = new System.Windows.Forms.TextBox();
            this.txtPublisher = new System.Windows.Forms.TextBox();
            this.lblShowBibliography = new System.Windows.Forms.Label();
            this.splitContainerBody = new System.Windows.Forms.SplitContainer();
            this.splitContainerLocalWeb = new System.Windows.Forms.SplitContainer();
            this.panel4 = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.contextMenuStripSuggestions = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.associateSuggestionWithMyItemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.associateThisItemToSuggestionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.txtToDoNote = new System.Windows.Forms.RichTextBox();
            this.panelDeadline.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panelBibliography.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerBody)).BeginInit();
            this.splitContainerBody.Panel2.SuspendLayout();
            this.splitContainerBody.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerLocalWeb)).BeginInit();
            this.splitContainerLocalWeb.Panel1.SuspendLayout();
            this.splitContainerLocalWeb.Panel2.SuspendLayout();
            this.splitContainerLocalWeb.SuspendLayout();
            this.contextMenuStripSuggestions.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtTitle
            // 
            this.txtTitle.AccessibleDescription = "";
            this.txtTitle.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtTitle.ForeColor = System.Drawing.Color.Gray;
            this.txtTitle.Location = new System.Drawing.Point(2, 54);
            this.txtTitle.Name = "txtTitle";
            this.txtTitle.Size = new System.Drawing.Size(245, 21);
            this.txtTitle.TabIndex = 9;
            this.txtTitle.Text = " Title";
            this.txtTitle.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtTitle.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTitle_KeyDown);
            this.txtTitle.Leave += new System.EventHandler(this.txtTitle_Leave);
            this.txtTitle.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtTitle.MouseLeave += new System.EventHandler(this.txtTitle_MouseLeave);
            // 
            // btnSave
            // 
            this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnSave.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(215)))), ((int)(((byte)(255)))));
            this.btnSave.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSave.Font = new System.Drawing.Font("Bell MT", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnSave.Location = new System.Drawing.Point(360, 575);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(121, 35);
            this.btnSave.TabIndex = 13;
            this.btnSave.Text = "Save";
            this.btnSave.UseVisualStyleBackColor = false;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnSaveAndClose
            // 
            this.btnSaveAndClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnSaveAndClose.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(215)))), ((int)(((byte)(255)))));
            this.btnSaveAndClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSaveAndClose.Font = new System.Drawing.Font("Bell MT", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnSaveAndClose.Location = new System.Drawing.Point(235, 575);
            this.btnSaveAndClose.Name = "btnSaveAndClose";
            this.btnSaveAndClose.Size = new System.Drawing.Size(119, 35);
            this.btnSaveAndClose.TabIndex = 12;
            this.btnSaveAndClose.Text = "Save && Close";
            this.btnSaveAndClose.UseVisualStyleBackColor = false;
            this.btnSaveAndClose.Click += new System.EventHandler(this.btnSaveAndClose_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnCancel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(215)))), ((int)(((byte)(255)))));
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCancel.Font = new System.Drawing.Font("Bell MT", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCancel.Location = new System.Drawing.Point(570, 575);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(122, 35);
            this.btnCancel.TabIndex = 14;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = false;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // chkToDo
            // 
            this.chkToDo.AutoSize = true;
            this.chkToDo.Font = new System.Drawing.Font("Bell MT", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkToDo.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(58)))), ((int)(((byte)(54)))), ((int)(((byte)(97)))));
            this.chkToDo.Location = new System.Drawing.Point(243, 3);
            this.chkToDo.Name = "chkToDo";
            this.chkToDo.Size = new System.Drawing.Size(65, 21);
            this.chkToDo.TabIndex = 3;
            this.chkToDo.Text = "To Do";
            this.chkToDo.UseVisualStyleBackColor = true;
            this.chkToDo.CheckedChanged += new System.EventHandler(this.chkToDo_CheckedChanged);
            // 
            // chkIssue
            // 
            this.chkIssue.AutoSize = true;
            this.chkIssue.Font = new System.Drawing.Font("Bell MT", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkIssue.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(58)))), ((int)(((byte)(54)))), ((int)(((byte)(97)))));
            this.chkIssue.Location = new System.Drawing.Point(67, 3);
            this.chkIssue.Name = "chkIssue";
            this.chkIssue.Size = new System.Drawing.Size(56, 21);
            this.chkIssue.TabIndex = 0;
            this.chkIssue.Text = "Issue";
            this.chkIssue.UseVisualStyleBackColor = true;
            // 
            // chkCompleted
            // 
            this.chkCompleted.AutoSize = true;
            this.chkCompleted.Font = new System.Drawing.Font("Bell MT", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkCompleted.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(58)))), ((int)(((byte)(54)))), ((int)(((byte)(97)))));
            this.chkCompleted.Location = new System.Drawing.Point(321, 3);
            this.chkCompleted.Name = "chkCompleted";
            this.chkCompleted.Size = new System.Drawing.Size(88, 21);
            this.chkCompleted.TabIndex = 3;
            this.chkCompleted.Text = "Completed";
            this.chkCompleted.UseVisualStyleBackColor = true;
            // 
            // panelDeadline
            // 
            this.panelDeadline.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelDeadline.Controls.Add(this.dateTimePicker2);
            this.panelDeadline.Controls.Add(this.cmbDeadlineType);
            this.panelDeadline.Controls.Add(this.dateTimePicker1);
            this.panelDeadline.Controls.Add(this.label2);
            this.panelDeadline.Location = new System.Drawing.Point(415, 5);
            this.panelDeadline.Name = "panelDeadline";
            this.panelDeadline.Size = new System.Drawing.Size(263, 67);
            this.panelDeadline.TabIndex = 5;
            this.panelDeadline.Visible = false;
            // 
            // dateTimePicker2
            // 
            this.dateTimePicker2.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dateTimePicker2.Location = new System.Drawing.Point(58, 45);
            this.dateTimePicker2.Name = "dateTimePicker2";
            this.dateTimePicker2.ShowUpDown = true;
            this.dateTimePicker2.Size = new System.Drawing.Size(200, 20);
            this.dateTimePicker2.TabIndex = 8;
            this.dateTimePicker2.Visible = false;
            // 
            // cmbDeadlineType
            // 
            this.cmbDeadlineType.BackColor = System.Drawing.Color.White;
            this.cmbDeadlineType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbDeadlineType.Font = new System.Drawing.Font("Bell MT", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmbDeadlineType.FormattingEnabled = true;
            this.cmbDeadlineType.Items.AddRange(new object[] {
            "Unscheduled",
            "Today",
            "Tomorrow",
            "This Week",
            "Next Week",
            "This Month",
            "Specific DateTime"});
            this.cmbDeadlineType.Location = new System.Drawing.Point(58, 1);
            this.cmbDeadlineType.Name = "cmbDeadlineType";
            this.cmbDeadlineType.Size = new System.Drawing.Size(200, 23);
            this.cmbDeadlineType.TabIndex = 6;
            this.cmbDeadlineType.SelectedValueChanged += new System.EventHandler(this.cmbDeadlineType_SelectedValueChanged);
            this.cmbDeadlineType.KeyDown += new System.Windows.Forms.KeyEventHandler(this.cmbDeadlineType_KeyDown);
            // 
            // dateTimePicker1
            // 
            this.dateTimePicker1.Location = new System.Drawing.Point(58, 25);
            this.dateTimePicker1.Name = "dateTimePicker1";
            this.dateTimePicker1.Size = new System.Drawing.Size(200, 20);
            this.dateTimePicker1.TabIndex = 7;
            this.dateTimePicker1.Visible = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Bell MT", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(58)))), ((int)(((byte)(54)))), ((int)(((byte)(97)))));
            this.label2.Location = new System.Drawing.Point(-1, -1);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(56, 17);
            this.label2.TabIndex = 0;
            this.label2.Text = "Deadline";
            // 
            // lblItemId
            // 
            this.lblItemId.AutoSize = true;
            this.lblItemId.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(58)))), ((int)(((byte)(54)))), ((int)(((byte)(97)))));
            this.lblItemId.Location = new System.Drawing.Point(4, 9);
            this.lblItemId.Name = "lblItemId";
            this.lblItemId.Size = new System.Drawing.Size(36, 13);
            this.lblItemId.TabIndex = 10;
            this.lblItemId.Text = "ID = 0";
            // 
            // chkResearch
            // 
            this.chkResearch.AutoSize = true;
            this.chkResearch.Font = new System.Drawing.Font("Bell MT", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkResearch.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(58)))), ((int)(((byte)(54)))), ((int)(((byte)(97)))));
            this.chkResearch.Location = new System.Drawing.Point(67, 25);
            this.chkResearch.Name = "chkResearch";
            this.chkResearch.Size = new System.Drawing.Size(79, 21);
            this.chkResearch.TabIndex = 1;
            this.chkResearch.Text = "Research";
            this.chkResearch.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.txtHoursRequired);
            this.panel1.Controls.Add(this.chkAgreement);
            this.panel1.Controls.Add(this.cmbToDoTimeRequired);
            this.panel1.Controls.Add(this.lblItemId);
            this.panel1.Controls.Add(this.txtTitle);
            this.panel1.Controls.Add(this.chkResearch);
            this.panel1.Controls.Add(this.chkCompleted);
            this.panel1.Controls.Add(this.chkToDo);
            this.panel1.Controls.Add(this.panelDeadline);
            this.panel1.Controls.Add(this.chkIssue);
            this.panel1.Location = new System.Drawing.Point(1, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(942, 76);
            this.panel1.TabIndex = 13;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(58)))), ((int)(((byte)(54)))), ((int)(((byte)(97)))));
            this.label1.Location = new System.Drawing.Point(3, 38);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(31, 14);
            this.label1.TabIndex = 12;
            this.label1.Text = "Title";
            // 
            // txtHoursRequired
            // 
            this.txtHoursRequired.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtHoursRequired.ForeColor = System.Drawing.Color.Gray;
            this.txtHoursRequired.Location = new System.Drawing.Point(274, 52);
            this.txtHoursRequired.Name = "txtHoursRequired";
            this.txtHoursRequired.Size = new System.Drawing.Size(100, 21);
            this.txtHoursRequired.TabIndex = 11;
            this.txtHoursRequired.Text = "Hours Required";
            this.txtHoursRequired.Visible = false;
            this.txtHoursRequired.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtHoursRequired.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtHoursRequired.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.txtHoursRequired.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtHoursRequired.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // chkAgreement
            // 
            this.chkAgreement.AutoSize = true;
            this.chkAgreement.Font = new System.Drawing.Font("Bell MT", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkAgreement.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(58)))), ((int)(((byte)(54)))), ((int)(((byte)(97)))));
            this.chkAgreement.Location = new System.Drawing.Point(142, 3);
            this.chkAgreement.Name = "chkAgreement";
            this.chkAgreement.Size = new System.Drawing.Size(92, 21);
            this.chkAgreement.TabIndex = 2;
            this.chkAgreement.Text = "Agreement";
            this.chkAgreement.UseVisualStyleBackColor = true;
            // 
            // cmbToDoTimeRequired
            // 
            this.cmbToDoTimeRequired.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbToDoTimeRequired.FormattingEnabled = true;
            this.cmbToDoTimeRequired.Items.AddRange(new object[] {
            "Time Required {Unspecified}",
            "  5 Minutes",
            "10 Minutes",
            "15 Minutes",
            "20 Minutes",
            "30 Minutes",
            "45 Minutes",
            "1 Hour",
            "1.5 Hours",
            "2 Hours",
            "3 Hours",
            "Half Day",
            "All Day",
            "More Than One Day"});
            this.cmbToDoTimeRequired.Location = new System.Drawing.Point(243, 25);
            this.cmbToDoTimeRequired.Name = "cmbToDoTimeRequired";
            this.cmbToDoTimeRequired.Size = new System.Drawing.Size(166, 21);
            this.cmbToDoTimeRequired.TabIndex = 4;
            this.cmbToDoTimeRequired.Visible = false;
            this.cmbToDoTimeRequired.SelectedIndexChanged += new System.EventHandler(this.cmbToDoTimeRequired_SelectedIndexChanged);
            // 
            // txtAuthors
            // 
            this.txtAuthors.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtAuthors.ForeColor = System.Drawing.Color.Gray;
            this.txtAuthors.Location = new System.Drawing.Point(558, 29);
            this.txtAuthors.Name = "txtAuthors";
            this.txtAuthors.Size = new System.Drawing.Size(191, 21);
            this.txtAuthors.TabIndex = 15;
            this.txtAuthors.Text = "Author(s)";
            this.txtAuthors.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtAuthors.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtAuthors.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.txtAuthors.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtAuthors.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // txtPublicationTitle
            // 
            this.txtPublicationTitle.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtPublicationTitle.ForeColor = System.Drawing.Color.Gray;
            this.txtPublicationTitle.Location = new System.Drawing.Point(188, 3);
            this.txtPublicationTitle.Name = "txtPublicationTitle";
            this.txtPublicationTitle.Size = new System.Drawing.Size(262, 21);
            this.txtPublicationTitle.TabIndex = 16;
            this.txtPublicationTitle.Text = "Title of Book, Journal, or Conference";
            this.txtPublicationTitle.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtPublicationTitle.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtPublicationTitle.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.txtPublicationTitle.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtPublicationTitle.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // txtPage
            // 
            this.txtPage.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtPage.ForeColor = System.Drawing.Color.Gray;
            this.txtPage.Location = new System.Drawing.Point(188, 55);
            this.txtPage.Name = "txtPage";
            this.txtPage.Size = new System.Drawing.Size(51, 21);
            this.txtPage.TabIndex = 17;
            this.txtPage.Text = "Page";
            this.txtPage.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtPage.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtPage.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.txtPage.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtPage.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // txtParagraph
            // 
            this.txtParagraph.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtParagraph.ForeColor = System.Drawing.Color.Gray;
            this.txtParagraph.Location = new System.Drawing.Point(243, 55);
            this.txtParagraph.Name = "txtParagraph";
            this.txtParagraph.Size = new System.Drawing.Size(60, 21);
            this.txtParagraph.TabIndex = 18;
            this.txtParagraph.Text = "Paragraph";
            this.txtParagraph.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtParagraph.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtParagraph.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.txtParagraph.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtParagraph.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // txtChapterNum
            // 
            this.txtChapterNum.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtChapterNum.ForeColor = System.Drawing.Color.Gray;
            this.txtChapterNum.Location = new System.Drawing.Point(755, 4);
            this.txtChapterNum.Name = "txtChapterNum";
            this.txtChapterNum.Size = new System.Drawing.Size(55, 21);
            this.txtChapterNum.TabIndex = 19;
            this.txtChapterNum.Text = "Ch. Num";
            this.txtChapterNum.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtChapterNum.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtChapterNum.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.txtChapterNum.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtChapterNum.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // txtChapterTitle
            // 
            this.txtChapterTitle.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtChapterTitle.ForeColor = System.Drawing.Color.Gray;
            this.txtChapterTitle.Location = new System.Drawing.Point(508, 4);
            this.txtChapterTitle.Name = "txtChapterTitle";
            this.txtChapterTitle.Size = new System.Drawing.Size(241, 21);
            this.txtChapterTitle.TabIndex = 20;
            this.txtChapterTitle.Text = "Title of Chapter, Paper, or Article";
            this.txtChapterTitle.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtChapterTitle.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtChapterTitle.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.txtChapterTitle.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtChapterTitle.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // txtVolumeNum
            // 
            this.txtVolumeNum.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtVolumeNum.ForeColor = System.Drawing.Color.Gray;
            this.txtVolumeNum.Location = new System.Drawing.Point(59, 55);
            this.txtVolumeNum.Name = "txtVolumeNum";
            this.txtVolumeNum.Size = new System.Drawing.Size(55, 21);
            this.txtVolumeNum.TabIndex = 21;
            this.txtVolumeNum.Text = "Vol Num";
            this.txtVolumeNum.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtVolumeNum.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtVolumeNum.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.txtVolumeNum.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtVolumeNum.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // txtIssueNum
            // 
            this.txtIssueNum.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtIssueNum.ForeColor = System.Drawing.Color.Gray;
            this.txtIssueNum.Location = new System.Drawing.Point(118, 55);
            this.txtIssueNum.Name = "txtIssueNum";
            this.txtIssueNum.Size = new System.Drawing.Size(64, 21);
            this.txtIssueNum.TabIndex = 22;
            this.txtIssueNum.Text = "Issue Num";
            this.txtIssueNum.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtIssueNum.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtIssueNum.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.txtIssueNum.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtIssueNum.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // txtVolumeName
            // 
            this.txtVolumeName.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtVolumeName.ForeColor = System.Drawing.Color.Gray;
            this.txtVolumeName.Location = new System.Drawing.Point(2, 29);
            this.txtVolumeName.Name = "txtVolumeName";
            this.txtVolumeName.Size = new System.Drawing.Size(180, 21);
            this.txtVolumeName.TabIndex = 23;
            this.txtVolumeName.Text = "Volume Name (Journal)";
            this.txtVolumeName.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtVolumeName.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtVolumeName.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.txtVolumeName.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtVolumeName.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // panelBibliography
            // 
            this.panelBibliography.BackColor = System.Drawing.Color.WhiteSmoke;
            this.panelBibliography.Controls.Add(this.txtConfDate);
            this.panelBibliography.Controls.Add(this.txtEditors);
            this.panelBibliography.Controls.Add(this.txtPubYear);
            this.panelBibliography.Controls.Add(this.cmbPubType);
            this.panelBibliography.Controls.Add(this.txtDateAccessed);
            this.panelBibliography.Controls.Add(this.txtWebUrl);
            this.panelBibliography.Controls.Add(this.txtSeries);
            this.panelBibliography.Controls.Add(this.txtPubPlace);
            this.panelBibliography.Controls.Add(this.txtAuthors);
            this.panelBibliography.Controls.Add(this.txtEdition);
            this.panelBibliography.Controls.Add(this.txtPublisher);
            this.panelBibliography.Controls.Add(this.txtVolumeName);
            this.panelBibliography.Controls.Add(this.txtPublicationTitle);
            this.panelBibliography.Controls.Add(this.txtIssueNum);
            this.panelBibliography.Controls.Add(this.txtPage);
            this.panelBibliography.Controls.Add(this.txtVolumeNum);
            this.panelBibliography.Controls.Add(this.txtParagraph);
            this.panelBibliography.Controls.Add(this.txtChapterTitle);
            this.panelBibliography.Controls.Add(this.txtChapterNum);
            this.panelBibliography.Location = new System.Drawing.Point(1, 482);
            this.panelBibliography.Name = "panelBibliography";
            this.panelBibliography.Size = new System.Drawing.Size(942, 79);
            this.panelBibliography.TabIndex = 24;
            this.panelBibliography.Visible = false;
            // 
            // txtConfDate
            // 
            this.txtConfDate.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtConfDate.ForeColor = System.Drawing.Color.Gray;
            this.txtConfDate.Location = new System.Drawing.Point(309, 55);
            this.txtConfDate.Name = "txtConfDate";
            this.txtConfDate.Size = new System.Drawing.Size(116, 21);
            this.txtConfDate.TabIndex = 35;
            this.txtConfDate.Text = "Conference Date";
            this.txtConfDate.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtConfDate.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtConfDate.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.txtConfDate.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtConfDate.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // txtEditors
            // 
            this.txtEditors.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtEditors.ForeColor = System.Drawing.Color.Gray;
            this.txtEditors.Location = new System.Drawing.Point(755, 28);
            this.txtEditors.Name = "txtEditors";
            this.txtEditors.Size = new System.Drawing.Size(184, 21);
            this.txtEditors.TabIndex = 32;
            this.txtEditors.Text = "Editor(s)";
            this.txtEditors.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtEditors.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtEditors.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.txtEditors.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtEditors.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // txtPubYear
            // 
            this.txtPubYear.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtPubYear.ForeColor = System.Drawing.Color.Gray;
            this.txtPubYear.Location = new System.Drawing.Point(508, 28);
            this.txtPubYear.Name = "txtPubYear";
            this.txtPubYear.Size = new System.Drawing.Size(44, 21);
            this.txtPubYear.TabIndex = 31;
            this.txtPubYear.Text = "Year";
            this.txtPubYear.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtPubYear.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtPubYear.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.txtPubYear.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtPubYear.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // cmbPubType
            // 
            this.cmbPubType.BackColor = System.Drawing.Color.White;
            this.cmbPubType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPubType.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmbPubType.FormattingEnabled = true;
            this.cmbPubType.Items.AddRange(new object[] {
            "{Publication/Reference Type}",
            "Book",
            "Work in Edited Book",
            "Edited Book",
            "Conference Paper",
            "Conference Proceedings",
            "Report",
            "Academic Thesis",
            "Journal Article",
            "Electronic Document",
            "Online Journal Article",
            "Online Web Site",
            "CD-ROM"});
            this.cmbPubType.Location = new System.Drawing.Point(2, 3);
            this.cmbPubType.Name = "cmbPubType";
            this.cmbPubType.Size = new System.Drawing.Size(180, 22);
            this.cmbPubType.TabIndex = 30;
            // 
            // txtDateAccessed
            // 
            this.txtDateAccessed.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDateAccessed.ForeColor = System.Drawing.Color.Gray;
            this.txtDateAccessed.Location = new System.Drawing.Point(755, 55);
            this.txtDateAccessed.Name = "txtDateAccessed";
            this.txtDateAccessed.Size = new System.Drawing.Size(86, 21);
            this.txtDateAccessed.TabIndex = 29;
            this.txtDateAccessed.Text = "Date Accessed";
            this.txtDateAccessed.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtDateAccessed.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtDateAccessed.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.txtDateAccessed.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtDateAccessed.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // txtWebUrl
            // 
            this.txtWebUrl.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtWebUrl.ForeColor = System.Drawing.Color.Gray;
            this.txtWebUrl.Location = new System.Drawing.Point(431, 55);
            this.txtWebUrl.Name = "txtWebUrl";
            this.txtWebUrl.Size = new System.Drawing.Size(318, 21);
            this.txtWebUrl.TabIndex = 28;
            this.txtWebUrl.Text = "Web URL";
            this.txtWebUrl.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtWebUrl.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtWebUrl.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.txtWebUrl.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtWebUrl.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // txtSeries
            // 
            this.txtSeries.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtSeries.ForeColor = System.Drawing.Color.Gray;
            this.txtSeries.Location = new System.Drawing.Point(3, 55);
            this.txtSeries.Name = "txtSeries";
            this.txtSeries.Size = new System.Drawing.Size(53, 21);
            this.txtSeries.TabIndex = 27;
            this.txtSeries.Text = "Series";
            this.txtSeries.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtSeries.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtSeries.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.txtSeries.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtSeries.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // txtPubPlace
            // 
            this.txtPubPlace.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtPubPlace.ForeColor = System.Drawing.Color.Gray;
            this.txtPubPlace.Location = new System.Drawing.Point(309, 28);
            this.txtPubPlace.Name = "txtPubPlace";
            this.txtPubPlace.Size = new System.Drawing.Size(193, 21);
            this.txtPubPlace.TabIndex = 26;
            this.txtPubPlace.Text = "Place of Publication or Conference";
            this.txtPubPlace.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtPubPlace.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtPubPlace.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.txtPubPlace.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtPubPlace.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // txtEdition
            // 
            this.txtEdition.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtEdition.ForeColor = System.Drawing.Color.Gray;
            this.txtEdition.Location = new System.Drawing.Point(456, 4);
            this.txtEdition.Name = "txtEdition";
            this.txtEdition.Size = new System.Drawing.Size(46, 21);
            this.txtEdition.TabIndex = 25;
            this.txtEdition.Text = "Edition";
            this.txtEdition.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtEdition.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtEdition.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.txtEdition.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtEdition.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // txtPublisher
            // 
            this.txtPublisher.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtPublisher.ForeColor = System.Drawing.Color.Gray;
            this.txtPublisher.Location = new System.Drawing.Point(188, 29);
            this.txtPublisher.Name = "txtPublisher";
            this.txtPublisher.Size = new System.Drawing.Size(115, 21);
            this.txtPublisher.TabIndex = 24;
            this.txtPublisher.Text = "Publisher";
            this.txtPublisher.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtPublisher.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtPublisher.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.txtPublisher.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtPublisher.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // lblShowBibliography
            // 
            this.lblShowBibliography.AutoSize = true;
            this.lblShowBibliography.Font = new System.Drawing.Font("Calisto MT", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblShowBibliography.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(58)))), ((int)(((byte)(54)))), ((int)(((byte)(97)))));
            this.lblShowBibliography.Location = new System.Drawing.Point(1, 469);
            this.lblShowBibliography.Name = "lblShowBibliography";
            this.lblShowBibliography.Size = new System.Drawing.Size(130, 13);
            this.lblShowBibliography.TabIndex = 25;
            this.lblShowBibliography.Text = "Show Bibliographic Info +";
            this.lblShowBibliography.Click += new System.EventHandler(this.lblShowBibliography_Click);
            // 
            // splitContainerBody
            // 
            this.splitContainerBody.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainerBody.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.splitContainerBody.Location = new System.Drawing.Point(1, 78);
            this.splitContainerBody.Name = "splitContainerBody";
            // 
            // splitContainerBody.Panel2
            // 
            this.splitContainerBody.Panel2.BackColor = System.Drawing.SystemColors.Control;
            this.splitContainerBody.Panel2.Controls.Add(this.splitContainerLocalWeb);
            this.splitContainerBody.Size = new System.Drawing.Size(942, 390);
            this.splitContainerBody.SplitterDistance = 680;
            this.splitContainerBody.SplitterWidth = 2;
            this.splitContainerBody.TabIndex = 0;
            this.splitContainerBody.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitContainerBody_SplitterMoved);
            // 
            // splitContainerLocalWeb
            // 
            this.splitContainerLocalWeb.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainerLocalWeb.Location = new System.Drawing.Point(0, -1);
            this.splitContainerLocalWeb.Name = "splitContainerLocalWeb";
            this.splitContainerLocalWeb.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainerLocalWeb.Panel1
            // 
            this.splitContainerLocalWeb.Panel1.BackColor = System.Drawing.Color.White;
            this.splitContainerLocalWeb.Panel1.Controls.Add(this.panel4);
            this.splitContainerLocalWeb.Panel1.Controls.Add(this.label3);
            // 
            // splitContainerLocalWeb.Panel2
            // 
            this.splitContainerLocalWeb.Panel2.BackColor = System.Drawing.Color.White;
            this.splitContainerLocalWeb.Panel2.Controls.Add(this.panel2);
            this.splitContainerLocalWeb.Panel2.Controls.Add(this.label4);
            this.splitContainerLocalWeb.Size = new System.Drawing.Size(298, 384);
            this.splitContainerLocalWeb.SplitterDistance = 197;
            this.splitContainerLocalWeb.SplitterWidth = 2;
            this.splitContainerLocalWeb.TabIndex = 1;
            // 
            // panel4
            // 
            this.panel4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel4.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(71)))), ((int)(((byte)(65)))), ((int)(((byte)(103)))));
            this.panel4.Location = new System.Drawing.Point(2, 0);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(286, 1);
            this.panel4.TabIndex = 3;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(58)))), ((int)(((byte)(54)))), ((int)(((byte)(97)))));
            this.label3.Location = new System.Drawing.Point(0, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(102, 14);
            this.label3.TabIndex = 0;
            this.label3.Text = "Local Suggestions";
            // 
            // panel2
            // 
            this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(71)))), ((int)(((byte)(65)))), ((int)(((byte)(103)))));
            this.panel2.Location = new System.Drawing.Point(2, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(286, 1);
            this.panel2.TabIndex = 4;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(58)))), ((int)(((byte)(54)))), ((int)(((byte)(97)))));
            this.label4.Location = new System.Drawing.Point(0, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(98, 14);
            this.label4.TabIndex = 0;
            this.label4.Text = "Web Suggestions";
            // 
            // contextMenuStripSuggestions
            // 
            this.contextMenuStripSuggestions.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.associateSuggestionWithMyItemToolStripMenuItem,
            this.associateThisItemToSuggestionToolStripMenuItem});
            this.contextMenuStripSuggestions.Name = "contextMenuStripSuggestions";
            this.contextMenuStripSuggestions.Size = new System.Drawing.Size(253, 48);
            // 
            // associateSuggestionWithMyItemToolStripMenuItem
            // 
            this.associateSuggestionWithMyItemToolStripMenuItem.Name = "associateSuggestionWithMyItemToolStripMenuItem";
            this.associateSuggestionWithMyItemToolStripMenuItem.Size = new System.Drawing.Size(252, 22);
            this.associateSuggestionWithMyItemToolStripMenuItem.Text = "Associate Suggestion to This Item";
            // 
            // associateThisItemToSuggestionToolStripMenuItem
            // 
            this.associateThisItemToSuggestionToolStripMenuItem.Name = "associateThisItemToSuggestionToolStripMenuItem";
            this.associateThisItemToSuggestionToolStripMenuItem.Size = new System.Drawing.Size(252, 22);
            this.associateThisItemToSuggestionToolStripMenuItem.Text = "Associate This Item to Suggestion";
            // 
            // txtToDoNote
            // 
            this.txtToDoNote.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtToDoNote.BackColor = System.Drawing.Color.White;
            this.txtToDoNote.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtToDoNote.Font = new System.Drawing.Font("Calisto MT", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtToDoNote.ForeColor = System.Drawing.Color.Gray;
            this.txtToDoNote.Location = new System.Drawing.Point(1, 78);
            this.txtToDoNote.Name = "txtToDoNote";
            this.txtToDoNote.Size = new System.Drawing.Size(942, 49);
            this.txtToDoNote.TabIndex = 26;
            this.txtToDoNote.Text = "Context Specific Note";
            this.txtToDoNote.Visible = false;
            this.txtToDoNote.Enter += new System.EventHandler(this.txtTextBoxGeneric_Enter);
            this.txtToDoNote.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtTextBoxGeneric_KeyDown);
            this.txtToDoNote.Leave += new System.EventHandler(this.txtTextBoxGeneric_Leave);
            this.txtToDoNote.MouseEnter += new System.EventHandler(this.txtTextBoxGeneric_MouseEnter);
            this.txtToDoNote.MouseLeave += new System.EventHandler(this.txtTextBoxGeneric_MouseLeave);
            // 
            // GenericItemForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(945, 617);
            this.Controls.Add(this.txtToDoNote);
            this.Controls.Add(this.splitContainerBody);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.lblShowBibliography);
            this.Controls.Add(this.panelBibliography);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSaveAndClose);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "GenericItemForm";
            this.Text = "Note";
            this.Load += new System.EventHandler(this.GenericItemForm_Load);
            this.LocationChanged += new System.EventHandler(this.GenericItemForm_LocationChanged);
            this.SizeChanged += new System.EventHandler(this.GenericItemForm_SizeChanged);
            this.panelDeadline.ResumeLayout(false);
            this.panelDeadline.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panelBibliography.ResumeLayout(false);
            this.panelBibliography.PerformLayout();
            this.splitContainerBody.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerBody)).EndInit();
            this.splitContainerBody.ResumeLayout(false);
            this.splitContainerLocalWeb.Panel1.ResumeLayout(false);
            this.splitContainerLocalWeb.Panel1.PerformLayout();
            this.splitContainerLocalWeb.Panel2.ResumeLayout(false);
            this.splitContainerLocalWeb.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerLocalWeb)).EndInit();
            this.splitContainerLocalWeb.ResumeLayout(false);
            this.contextMenuStripSuggestions.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
