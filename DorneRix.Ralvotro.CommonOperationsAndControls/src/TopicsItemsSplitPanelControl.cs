// A topics tree beside an items list in a split container, as the search result panes and the fling form use it
// (made by FactoryFormsAndControls.CreateTopicsItemsSplitPanelControl); written from its callers.
using System;
using System.Drawing;
using System.Windows.Forms;
using DorneRix.Ralvotro.CommonOperationsAndControls.ContextMenus;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    /// <summary>
    /// Places a topics tree, which it is given already built, in the left pane under an 18-pixel
    /// "Topics" label. It places a given items list in the right pane under a header of sort and
    /// subtopic options. It then relays the header clicks to those two controls.
    /// </summary>
    public class TopicsItemsSplitPanelControl : UserControl
    {
        private TopicControl topicControl;
        private ItemsListControl itemsControl;
        private ContextMenusTopicsAndItemsControl contextMenus;
        /// <summary>
        /// Kept only so the RunSearchHandler getter can return what was last set. The setter also
        /// passes the same delegate to both child controls.
        /// </summary>
        private RunSearchDelegate runSearchHandler;

        public SplitContainer splitContainer1;
        public RadioButton radioSortBySimilarity;
        public RadioButton radioSortByDate;
        public CheckBox chkShowSubtopicsInList;
        public Panel panelBackButton;
        private Button btnBack;
        private Label lblTopics;
        private Label lblItems;
        private Panel panelItemsHeader;

        public TopicsItemsSplitPanelControl(TopicControl setTopicControl, ItemsListControl setItemsControl, ContextMenusTopicsAndItemsControl setContextMenus)
        {
            this.topicControl = setTopicControl;
            this.itemsControl = setItemsControl;
            this.contextMenus = setContextMenus;

            this.splitContainer1 = new SplitContainer();
            this.lblTopics = new Label();
            this.lblItems = new Label();
            this.panelItemsHeader = new Panel();
            this.radioSortBySimilarity = new RadioButton();
            this.radioSortByDate = new RadioButton();
            this.chkShowSubtopicsInList = new CheckBox();
            this.panelBackButton = new Panel();
            this.btnBack = new Button();

            // Layout is held while the docked children are added and is resumed without an
            // immediate pass, so the panes are arranged once and not after each add.
            this.SuspendLayout();
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.Name = "splitContainer1";

            this.lblTopics.Dock = DockStyle.Top;
            this.lblTopics.Height = 18;
            this.lblTopics.Text = "Topics";
            this.topicControl.Dock = DockStyle.Fill;
            // The fill control is added before its top-docked label, because later controls dock
            // first. The label takes its strip and the tree fills what remains. Reversing the two
            // adds would let the tree lie under the label.
            this.splitContainer1.Panel1.Controls.Add(this.topicControl);
            this.splitContainer1.Panel1.Controls.Add(this.lblTopics);

            this.lblItems.AutoSize = true;
            this.lblItems.Location = new Point(2, 3);
            this.radioSortBySimilarity.Text = "Similarity";
            this.radioSortBySimilarity.AutoSize = true;
            this.radioSortBySimilarity.Location = new Point(240, 1);
            // Similarity is checked before its handler is attached, so building the control does
            // not trigger a re-show of search results.
            this.radioSortBySimilarity.Checked = true;
            this.radioSortBySimilarity.CheckedChanged += new EventHandler(this.radioSortBySimilarity_CheckedChanged);
            this.radioSortByDate.Text = "Date";
            this.radioSortByDate.AutoSize = true;
            this.radioSortByDate.Location = new Point(320, 1);
            this.radioSortByDate.CheckedChanged += new EventHandler(this.radioSortByDate_CheckedChanged);
            this.chkShowSubtopicsInList.Text = "Subtopics";
            this.chkShowSubtopicsInList.AutoSize = true;
            this.chkShowSubtopicsInList.Location = new Point(380, 1);
            this.chkShowSubtopicsInList.Visible = false;
            this.chkShowSubtopicsInList.CheckedChanged += new EventHandler(this.chkShowSubtopicsInList_CheckedChanged);
            this.btnBack.Text = "<";
            this.btnBack.Dock = DockStyle.Fill;
            this.btnBack.Click += new EventHandler(this.btnBack_Click);
            // The header controls have fixed positions, so the back button stays at x 470 whatever
            // the pane width is.
            this.panelBackButton.Size = new Size(24, 20);
            this.panelBackButton.Location = new Point(470, 0);
            // The back button starts hidden and is shown only while the subtopics box is checked.
            this.panelBackButton.Visible = false;
            this.panelBackButton.Controls.Add(this.btnBack);
            this.panelItemsHeader.Dock = DockStyle.Top;
            this.panelItemsHeader.Height = 22;
            this.panelItemsHeader.Controls.Add(this.lblItems);
            this.panelItemsHeader.Controls.Add(this.radioSortBySimilarity);
            this.panelItemsHeader.Controls.Add(this.radioSortByDate);
            this.panelItemsHeader.Controls.Add(this.chkShowSubtopicsInList);
            this.panelItemsHeader.Controls.Add(this.panelBackButton);
            // Here too the list is added before its header so that the header docks first at the
            // top.
            this.itemsControl.Dock = DockStyle.Fill;
            this.splitContainer1.Panel2.Controls.Add(this.itemsControl);
            this.splitContainer1.Panel2.Controls.Add(this.panelItemsHeader);

            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.contextMenus);
            // The context menu control is hosted as a hidden child, and only its menus are used.
            this.contextMenus.Visible = false;
            this.ResumeLayout(false);
        }

        public TopicControl TopicControl
        {
            get { return this.topicControl; }
        }

        public ItemsListControl ItemsControl
        {
            get { return this.itemsControl; }
        }

        public Label LblTopics
        {
            get { return this.lblTopics; }
        }

        public Label LblItems
        {
            get { return this.lblItems; }
        }

        /// <summary>
        /// The search both the topics tree and the items list start (magnifying glass, follow-up searches).
        /// </summary>
        public RunSearchDelegate RunSearchHandler
        {
            get { return this.runSearchHandler; }
            set
            {
                // Assigning null clears the handler here and on both child controls alike.
                this.runSearchHandler = value;
                this.topicControl.RunSearchHandler = value;
                this.itemsControl.RunSearchHandler = value;
            }
        }

        private void radioSortByDate_CheckedChanged(object sender, EventArgs e)
        {
            // Both radio buttons raise CheckedChanged when the choice moves, so each handler acts
            // only for the button that became checked.
            if (this.radioSortByDate.Checked)
            {
                this.itemsControl.SortListByModifiedDateDesc();
            }
        }

        private void radioSortBySimilarity_CheckedChanged(object sender, EventArgs e)
        {
            // Going back to similarity re-shows the stored results only when the list is showing
            // search results. Otherwise the list keeps its current order.
            if (this.radioSortBySimilarity.Checked && this.itemsControl.ShowingSearchResults)
            {
                this.itemsControl.ShowCurrentSearchResults();
            }
        }

        private void chkShowSubtopicsInList_CheckedChanged(object sender, EventArgs e)
        {
            // One box drives two things: the tree listing subtopics among the items, and the back
            // button that climbs out of them.
            this.topicControl.ShowSubTopicsInItemsList = this.chkShowSubtopicsInList.Checked;
            this.panelBackButton.Visible = this.chkShowSubtopicsInList.Checked;
        }

        /// <summary>
        /// Goes back up to the parent of the selected topic.
        /// </summary>
        private void btnBack_Click(object sender, EventArgs e)
        {
            TreeView tree = this.topicControl.GetTreeViewTopics();
            // With nothing selected, or at a root topic, the click does nothing. Otherwise,
            // selecting the parent node moves the tree one level up.
            if (tree.SelectedNode != null && tree.SelectedNode.Parent != null)
            {
                tree.SelectedNode = tree.SelectedNode.Parent;
            }
        }
    }
}
