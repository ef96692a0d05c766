using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    using System;
    
    public class TopicControl : UserControl, ITopicControl, IFlingControlSource, IDragSurface, Interfaces.ICustomControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                GlobalFormOperations.ReClickTopicInTreeViewCallBack -= this.ReClickTopicInTreeViewHandler;
                GlobalFormOperations.ChildrenChangedForTopicBroadcast -= ChildrenChangedForTopicHandler;
                GlobalFormOperations.ObjectInfoChangedBroadcast -= RefreshObjectInView;
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TopicControl));
            this.treeViewTopics = new System.Windows.Forms.TreeView();
            this.treeNodeImageList = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // treeViewTopics
            // 
            this.treeViewTopics.AllowDrop = true;
            this.treeViewTopics.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.treeViewTopics.BackColor = System.Drawing.Color.White;
            this.treeViewTopics.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.treeViewTopics.Font = new System.Drawing.Font("Calibri", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.treeViewTopics.HideSelection = false;
            this.treeViewTopics.ImageIndex = 0;
            this.treeViewTopics.ImageList = this.treeNodeImageList;
            this.treeViewTopics.Location = new System.Drawing.Point(0, 0);
            this.treeViewTopics.Margin = new System.Windows.Forms.Padding(4);
            this.treeViewTopics.Name = "treeViewTopics";
            this.treeViewTopics.SelectedImageIndex = 2;
            this.treeViewTopics.ShowPlusMinus = false;
            this.treeViewTopics.Size = new System.Drawing.Size(421, 379);
            this.treeViewTopics.TabIndex = 0;
            this.treeViewTopics.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.treeViewTopics_AfterCollapse);
            this.treeViewTopics.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeViewTopics_BeforeExpand);
            this.treeViewTopics.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeViewTopics_BeforeSelect);
            this.treeViewTopics.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewTopics_AfterSelect);
            this.treeViewTopics.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeViewTopics_NodeMouseClick);
            this.treeViewTopics.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeViewTopics_NodeMouseDoubleClick);
            this.treeViewTopics.DragDrop += new System.Windows.Forms.DragEventHandler(this.treeViewTopics_DragDrop);
            this.treeViewTopics.DragEnter += new System.Windows.Forms.DragEventHandler(this.treeViewTopics_DragEnter);
            this.treeViewTopics.DragOver += new System.Windows.Forms.DragEventHandler(this.treeViewTopics_DragOver);
            this.treeViewTopics.DragLeave += new System.EventHandler(this.treeViewTopics_DragLeave);
            this.treeViewTopics.GotFocus += new System.EventHandler(this.treeViewTopics_GotFocus);
            this.treeViewTopics.KeyDown += new System.Windows.Forms.KeyEventHandler(this.treeViewTopics_KeyDown);
            this.treeViewTopics.KeyUp += new System.Windows.Forms.KeyEventHandler(this.treeViewTopics_KeyUp);
            this.treeViewTopics.Leave += new System.EventHandler(this.treeViewTopics_Leave);
            this.treeViewTopics.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeViewTopics_MouseDown);
            this.treeViewTopics.MouseEnter += new System.EventHandler(this.treeViewTopics_MouseEnter);
            this.treeViewTopics.MouseLeave += new System.EventHandler(this.treeViewTopics_MouseLeave);
            this.treeViewTopics.MouseMove += new System.Windows.Forms.MouseEventHandler(this.treeViewTopics_MouseMove);
            this.treeViewTopics.MouseUp += new System.Windows.Forms.MouseEventHandler(this.treeViewTopics_MouseUp);
            // 
            // treeNodeImageList
            // 
            this.treeNodeImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("treeNodeImageList.ImageStream")));
            this.treeNodeImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.treeNodeImageList.Images.SetKeyName(0, "TopicIcon3D2424.jpg");
            this.treeNodeImageList.Images.SetKeyName(1, "Inversion3D_2424.ico");
            this.treeNodeImageList.Images.SetKeyName(2, "TopicIcon3D2424_Outline.jpg");
            this.treeNodeImageList.Images.SetKeyName(3, "Inversion3D_2424_Outline.ico");
            this.treeNodeImageList.Images.SetKeyName(4, "InversionParent3D2424.ico");
            this.treeNodeImageList.Images.SetKeyName(5, "InversionParent3D2424_OUTLINE.ico");
            this.treeNodeImageList.Images.SetKeyName(6, "InversionRootParent.ico");
            this.treeNodeImageList.Images.SetKeyName(7, "InversionRootParentOutline.ico");
            this.treeNodeImageList.Images.SetKeyName(8, "ItemContextDisplay2.ico");
            this.treeNodeImageList.Images.SetKeyName(9, "YellowFolderLargeSolid.ico");
            this.treeNodeImageList.Images.SetKeyName(10, "YellowFolderLargeOutline.ico");
            this.treeNodeImageList.Images.SetKeyName(11, "PersonItem.ico");
            this.treeNodeImageList.Images.SetKeyName(12, "PersonItemOutline.ico");
            this.treeNodeImageList.Images.SetKeyName(13, "PersonItemInverted.ico");
            this.treeNodeImageList.Images.SetKeyName(14, "PersonItemInvertedOutline.ico");
            this.treeNodeImageList.Images.SetKeyName(15, "Email.ico");
            this.treeNodeImageList.Images.SetKeyName(16, "EmailOutline.ico");
            this.treeNodeImageList.Images.SetKeyName(17, "OrgItem.ico");
            this.treeNodeImageList.Images.SetKeyName(18, "OrgItemInversion.ico");
            this.treeNodeImageList.Images.SetKeyName(19, "OrgItemInversionOutline.ico");
            this.treeNodeImageList.Images.SetKeyName(20, "TopicItemHybrid.ico");
            this.treeNodeImageList.Images.SetKeyName(21, "TopicItemHybrid_Outline.ico");
            this.treeNodeImageList.Images.SetKeyName(22, "LinkedTopic.ico");
            this.treeNodeImageList.Images.SetKeyName(23, "LinkedTopic_Outline.ico");
            this.treeNodeImageList.Images.SetKeyName(24, "LinkedTopicItem.ico");
            this.treeNodeImageList.Images.SetKeyName(25, "LinkedTopicItem_Outline.ico");
            this.treeNodeImageList.Images.SetKeyName(26, "ItemLocation.ico");
            this.treeNodeImageList.Images.SetKeyName(27, "ItemLocationOutline.ico");
            this.treeNodeImageList.Images.SetKeyName(28, "ItemOriginalLocation.ico");
            this.treeNodeImageList.Images.SetKeyName(29, "ItemOriginalLocationOutline.ico");
            this.treeNodeImageList.Images.SetKeyName(30, "NextTopicPage.ico");
            this.treeNodeImageList.Images.SetKeyName(31, "QueryIcon2424.png");
            this.treeNodeImageList.Images.SetKeyName(32, "QueryIconSelected2424.png");
            // 
            // TopicControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.WhiteSmoke;
            this.Controls.Add(this.treeViewTopics);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "TopicControl";
            this.Size = new System.Drawing.Size(421, 379);
            this.Load += new System.EventHandler(this.TopicControl_Load);
            this.ResumeLayout(false);

        }

        #endregion

        public RunSearchDelegate RunSearchHandler { get; set; }

        public Action ResetPairedListLabelText
        {
            get { return this.resetPairedListLabelText; }
            set { this.resetPairedListLabelText = value; }
        }
        private const int ObjInfoHoverTimerInterval = 1000;

        private Color SelectedTreeNodeBackColor = Color.FromArgb(227, 231, 240);

        private InformationTypesMap infoTypesMap;

        private IFlingControlSource parentFlingControlSource;
        public IFlingControlSource ParentFlingControlSource
        {
            get { return parentFlingControlSource; }
            set { parentFlingControlSource = value; }
        }

        private bool previewHoverEnabled = true;
        public bool PreviewHoverEnabled
        {
            get { return this.previewHoverEnabled; }
            set { this.previewHoverEnabled = value; }
        }

        private bool infoHoverEnabled = true;
        public bool InfoHoverEnabled
        {
            get { return this.infoHoverEnabled; }
            set { this.infoHoverEnabled = value; }
        }


        private List<TreeNode> selectedTreeNodes = new List<TreeNode>();

        private List<TreeNode> pinnedNodes = new List<TreeNode>();

        public List<TreeNode> PinnedNodes
        {
            get { return pinnedNodes; }
            set { pinnedNodes = value; }
        }

        private bool selectingNodes = false;
        private bool cntrlOrShiftKeyIsDown;
        private TreeNode previousSelectedNode;

        public bool UseFiltersForListViewSearchResults
        {
            get { return this.useFiltersForListViewSearchResults; }
            set { this.useFiltersForListViewSearchResults = value; }
        }

        public bool NodeSelectedAfterSearch
        {
            get { return this.nodeSelectedAfterSearch; }
            set { this.nodeSelectedAfterSearch = value; }
        }

        private bool dragDropIsDeactivated = false;

        private int pageSize = 1000;
        public int PageSize
        {
            get { return this.pageSize; }
            set { this.pageSize = value; }
        }

        private int indexOfLastTopicAdded = -1;
        public int IndexOfLastTopicAdded
        {
            get { return this.indexOfLastTopicAdded; }
            set { this.indexOfLastTopicAdded = value; }
        }

        public List<InfoObjectRalvotro> TopicsSet { get; set; }

        private HashSet<string> rootTopicsAddedToTree = new HashSet<string>();
        public HashSet<string> RootTopicsAddedToTree
        {
            get { return this.rootTopicsAddedToTree; }
            set { this.rootTopicsAddedToTree = value; }
        }

        public bool SelectingNodes
        {
            get { return this.selectingNodes; }
            set { this.selectingNodes = value; }
        }

        private bool isWcfClient = false;
        public bool IsWcfClient
        {
            get { return this.isWcfClient; }
            set { this.isWcfClient = value; }
        }

        public bool DragDropIsDeactivated
        {
            get { return dragDropIsDeactivated; }
            set { dragDropIsDeactivated = value; }
        }

        private bool isStickyWorkSufraceTopicControl = false;
        public bool IsStickyWorkSurfaceTopicControl
        {
            get { return this.isStickyWorkSufraceTopicControl; }
            set { this.isStickyWorkSufraceTopicControl = value; }
        }

        private bool showSubTopicsInItemsList = false;
        public bool ShowSubTopicsInItemsList
        {
            get { return this.showSubTopicsInItemsList; }
            set { this.showSubTopicsInItemsList = value; }
        }

        private Label topicsLabel;
        public Label TopicsLabel
        {
            get { return topicsLabel; }
            set { topicsLabel = value; }
        }

        private bool leftMouseButtonIsDown;
        private Point leftDownStartPos = new Point(0, 0);
        private bool isDragging;
        private TreeNode nodeMouseIsOver;

        public TreeNode NodeMouseIsOver
        {
            get
            {
                return this.nodeMouseIsOver;
            }
            set
            {
                this.nodeMouseIsOver = value;
            }
        }
        private InfoObjectRalvotro objectMouseIsDraggingOver;

        public InfoObjectRalvotro ObjectMouseIsDraggingOver
        {
            get { return objectMouseIsDraggingOver; }
        }

        private DragSurfaceTypes dragSurfaceType = DragSurfaceTypes.TopicsTree;
        public DragSurfaceTypes DragSurfaceType
        {
            get { return dragSurfaceType; }
            set { dragSurfaceType = value; }
        }

        private SetSelectedAkinObjectDelegate setSelectedTopicHandler;
        public SetSelectedAkinObjectDelegate SetSelectedTopicHandler
        {
            get { return setSelectedTopicHandler; }
            set { setSelectedTopicHandler = value; }
        }

        private SetSelectedAkinObjectDelegate setSelectedItemHandler;
        public SetSelectedAkinObjectDelegate SetSelectedItemHandler
        {
            get { return setSelectedItemHandler; }
            set { setSelectedItemHandler = value; }
        }

        private InfoObjectRalvotro previousSelectedObject;
        public InfoObjectRalvotro PreviousSelectedObject
        {
            get { return this.previousSelectedObject; }
            set { this.previousSelectedObject = value; }
        }

        private IDataAccess dataAccess;

        private TreeNode dragNode;
        public TreeNode DragNode
        {
            get { return this.dragNode; }
            set { this.dragNode = value; }
        }

        private IFlingControlSource flingControlSource;
        public IFlingControlSource FlingControlSource
        {
            get { return this.flingControlSource; }
            set { this.flingControlSource = value; }
        }

        private bool isActiveSource;
        public bool IsActiveSource
        {
            get { return isActiveSource; }
            set { isActiveSource = value; }
        }

        private List<long> rootTopicsInView = new List<long>(10);
        public List<long> RootTopicsInView
        {
            get { return this.rootTopicsInView; }
            set { this.rootTopicsInView = value; }
        }

        private ItemsListControl pairedItemsListControl;
        public ItemsListControl PairedItemsListControl
        {
            get { return pairedItemsListControl; }
            set { pairedItemsListControl = value; }
        }

        private Label pairedItemsListLabel;
        public Label PairedItemsListLabel
        {
            get { return pairedItemsListLabel; }
            set { pairedItemsListLabel = value; }
        }

        private ICollection<InfoObjectRalvotro> clickedInfoObjects;
        public ICollection<InfoObjectRalvotro> ClickedInfoObjects
        {
            get { return clickedInfoObjects; }
            set { clickedInfoObjects = value; }
        }

        private ICollection<TopicSearchResult> topicSearchResults;
        public ICollection<TopicSearchResult> TopicSearchResults
        {
            get { return this.topicSearchResults; }
            set { this.topicSearchResults = value; }
        }

        private ICollection<InfoObjectSearchCompareResult> itemSearchResults;
        public ICollection<InfoObjectSearchCompareResult> ItemSearchResults
        {
            get { return this.itemSearchResults; }
            set { this.itemSearchResults = value; }
        }

        public bool MouseInTreeNode
        {
            get { return this.mouseInTreeNode; }
            set { this.mouseInTreeNode = value; }
        }

        public bool LeftMouseButtonIsDown
        {
            get { return leftMouseButtonIsDown; }
            set { leftMouseButtonIsDown = value; }
        }

        public Point LeftDownStartPos
        {
            get { return leftDownStartPos; }
            set { leftDownStartPos = value; }
        }

        public bool IsDragging
        {
            get { return isDragging; }
            set { isDragging = value; }
        }

        public bool NodeSelected
        {
            get { return nodeSelected; }
            set { nodeSelected = value; }
        }

        public bool CntrlOrShiftKeyIsDown
        {
            get { return cntrlOrShiftKeyIsDown; }
            set { cntrlOrShiftKeyIsDown = value; }
        }

        public List<TreeNode> SelectedTreeNodes
        {
            get { return selectedTreeNodes; }
            set { selectedTreeNodes = value; }
        }

        private HoverObjectInfoForm objectInfoHover = null;
        private Point mousePosition = new Point(0, 0);
        private bool nodeSelected = false;
        private bool mouseInTreeNode;
        private bool nodeSelectedAfterSearch;
        private TreeView treeViewTopics;
        private ImageList treeNodeImageList;
        private bool useFiltersForListViewSearchResults;
        private Action resetPairedListLabelText;

        public TopicControl(IDataAccess setDataAccess, SetSelectedAkinObjectDelegate setSelectedTopicCallback,
        SetSelectedAkinObjectDelegate setSelectedItemCallback, InformationTypesMap setInfoTypesMap)
        {
            InitializeComponent();

            this.dataAccess = setDataAccess;

            this.setSelectedTopicHandler = setSelectedTopicCallback;
            this.setSelectedItemHandler = setSelectedItemCallback;

            GlobalFormOperations.ReClickTopicInTreeViewCallBack += this.ReClickTopicInTreeViewHandler;
            GlobalFormOperations.ChildrenChangedForTopicBroadcast += ChildrenChangedForTopicHandler;

            GlobalFormOperations.ObjectInfoChangedBroadcast += RefreshObjectInView;

            this.infoTypesMap = setInfoTypesMap;

        }

        public void EnsureSelectedIsVisible()
        {
        }

        public void PinNode(TreeNode node)
        {
            TreeNode foundNode = pinnedNodes.Find(delegate(TreeNode item)
            {
                return item.Name == node.Name;
            });

            if (foundNode == null)
            {
                pinnedNodes.Add(node);
            }
        }

        public void UnpinNode(TreeNode node)
        {
            pinnedNodes.Remove(node);
        }

        public void EnsureIsOnTop()
        {
            if (parentFlingControlSource != null)
            {
                parentFlingControlSource.EnsureIsOnTop();
            }
        }

        public void ClearNodes(bool clearPinned)
        {
            this.Invoke(new MethodInvoker(() => 
            {
                if (clearPinned)
                {
                    this.treeViewTopics.Nodes.Clear();
                    this.treeViewTopics.Refresh();
                }
                else
                {
                    if (this.pinnedNodes.Count > 0)
                    {
                        List<TreeNode> nonPinnedNodes = new List<TreeNode>(this.treeViewTopics.Nodes.Count);

                        for (int i = 0; i < this.treeViewTopics.Nodes.Count; i++)
                        {
                            TreeNode node = this.treeViewTopics.Nodes[i];

                            TreeNode foundNode = pinnedNodes.Find(delegate(TreeNode item)
                            {
                                return item.Name == node.Name;
                            });

                            if (foundNode == null)
                            {
                                nonPinnedNodes.Add(node);
                            }
                        }

                        foreach (TreeNode node in nonPinnedNodes)
                        {
                            this.treeViewTopics.Nodes.Remove(node);
                        }
                    }
                    else
                    {
                        this.treeViewTopics.Nodes.Clear();
                        this.treeViewTopics.Refresh();
                    }
                }
            }));
        }

        public void RefreshObjectInView(InfoObjectRalvotro objectToUpdate)
        {
            if (objectToUpdate.IsTopic)
            {
                if (this.treeViewTopics.IsDisposed == false)
                {
                    foreach (TreeNode node in this.treeViewTopics.Nodes)
                    {
                        InfoObjectRalvotro nodeInfoObj = node.Tag as InfoObjectRalvotro;

                        if (nodeInfoObj == null)
                        {
                            continue;
                        }

                        if (nodeInfoObj.InfoObjectId == objectToUpdate.InfoObjectId)
                        {
                            node.Text = objectToUpdate.CurrentValue;
                            node.Name = objectToUpdate.CurrentValue;
                            nodeInfoObj.CurrentValue = objectToUpdate.CurrentValue;

                        }

                        if (objectToUpdate.ContextRelationId > 0)
                        {
                            if (nodeInfoObj.ContextRelationId > 0)
                            {
                                if (nodeInfoObj.ContextRelationId == objectToUpdate.ContextRelationId)
                                {
                                    CommonTopicControlHandlers.RefreshTreeNodeChildren(this, node, this.dataAccess, null);
                                }
                            }
                        }

                        UpdateObjectInChildren(node, objectToUpdate);
                    }
                }
            }
        }

        public void SetSelectedTreeNodesBackColor(bool onOrOff)
        {
            foreach (TreeNode node in this.selectedTreeNodes)
            {
                if (onOrOff)
                {
                    node.BackColor = this.SelectedTreeNodeBackColor;
                }
                else
                {
                    node.BackColor = Color.White;
                }
            }
        }

        private void UpdateObjectInChildren(TreeNode parentNode, InfoObjectRalvotro objectToUpdate)
        {
            foreach (TreeNode node in parentNode.Nodes)
            {
                InfoObjectRalvotro nodeInfoObj = node.Tag as InfoObjectRalvotro;

                if (nodeInfoObj != null)
                {
                    if (nodeInfoObj.InfoObjectId == objectToUpdate.InfoObjectId)
                    {
                        node.Text = objectToUpdate.CurrentValue;
                        node.Name = objectToUpdate.CurrentValue;
                        nodeInfoObj.CurrentValue = objectToUpdate.CurrentValue;

                        if (nodeInfoObj.InfoObjectId == objectToUpdate.InfoObjectId)
                        {
                            if (nodeInfoObj.ContextRelationId > 0)
                            {
                                if (nodeInfoObj.ContextRelationId == objectToUpdate.ContextRelationId)
                                {
                                    CommonTopicControlHandlers.RefreshTreeNodeChildren(this, node, this.dataAccess, null);
                                }
                            }
                        }

                    }

                    UpdateObjectInChildren(node, objectToUpdate);
                }
            }
        }

        public void AddInfoObjectToRootView(InfoObjectRalvotro objToAdd)
        {
            if (objToAdd.IsTopic)
            {
                TreeNode[] nodesFound = this.treeViewTopics.Nodes.Find(objToAdd.CurrentValue, true);

                if (nodesFound.Length == 0)
                {
                    CommonTopicControlHandlers.LoadTopicIntoTree(objToAdd, this.treeViewTopics, objToAdd, 0, null, false, false, this.dataAccess, false);
                }
            }
        }

        public void AddInfoObjectToControl(InfoObjectRalvotro objToAdd, bool showHeader)
        {
            if (objToAdd.IsTopic)
            {
                InfoObjectRalvotro topicsRootTopic = null;

                TreeView topics = GetTreeViewTopics();

                if (objToAdd.ParentContextRelationId > 0)
                {
                    Relation rel = objToAdd.Relations.ToList<Relation>()[0];
                    InfoObjectRalvotro source = rel.Target;

                    topicsRootTopic = dataAccess.GetTopicById(source.InfoObjectId, source.ContextRelationId, 0, false, true, true);
                }

                if ((topics.SelectedNode == null) || (topicsRootTopic != null))
                {
                    TreeNode topicsRootNode = null;

                    if (topicsRootTopic != null)
                    {
                        if ((topics.SelectedNode != null) && (topicsRootTopic.CurrentValue == topics.SelectedNode.Text))
                        {
                            topicsRootNode = topics.SelectedNode;
                        }
                        else
                        {
                            if (topics.Nodes.ContainsKey(topicsRootTopic.CurrentValue) == true)
                            {
                                topicsRootNode = topics.Nodes.Find(topicsRootTopic.CurrentValue, false)[0];
                            }
                            else
                            {
                                topicsRootNode = new TreeNode(topicsRootTopic.CurrentValue);
                                topicsRootNode.Name = topicsRootTopic.CurrentValue;
                                topicsRootNode.Tag = topicsRootTopic;
                                topicsRootTopic.VisualObject = topicsRootNode;

                                ICollection<InfoObjectRalvotro> childTopics = dataAccess.GetChildTopics(topicsRootTopic.ContextRelationId, false,
                                    topicsRootTopic.ContextPath, true);

                                if ((childTopics != null) && (childTopics.Count > 1))
                                {
                                    topicsRootNode.ImageIndex = 4;
                                }

                                topics.Nodes.Add(topicsRootNode);
                            }
                        }
                    }

                    TreeNode newNode = new TreeNode(objToAdd.CurrentValue);
                    newNode.Name = objToAdd.CurrentValue;
                    newNode.Tag = objToAdd;

                    if (objToAdd.IsOrganization)
                    {
                        newNode.ImageIndex = 17;
                    }

                    if (objToAdd.IsPerson)
                    {
                        newNode.ImageIndex = 11;
                    }

                    if (topicsRootNode != null)
                    {
                        topicsRootNode.Nodes.Add(newNode);
                        topicsRootNode.Expand();
                        topics.SelectedNode = newNode;
                    }
                    else
                    {
                        topics.Nodes.Add(newNode);
                    }
                }
                else
                {
                    TreeNode newNode = new TreeNode(objToAdd.CurrentValue);
                    newNode.Tag = objToAdd;

                    topics.SelectedNode.Nodes.Add(newNode);
                }
            }
        }

        public void SetContextMenuStrip(ContextMenuStrip contextMenuStrip)
        {
            treeViewTopics.ContextMenuStrip = contextMenuStrip;
        }

        public void ShowItemsForTopic(ICollection<InfoObjectRalvotro> itemsToShow)
        {
            if (this.isStickyWorkSufraceTopicControl == false)
            {
                if (pairedItemsListControl != null)
                {
                    if (itemsToShow != null)
                    {
                        if (GlobalFormOperations.ExcludeFilter != null)
                        {
                            pairedItemsListControl.UsesFilters = true;
                        }
                        else
                        {
                            pairedItemsListControl.UsesFilters = false;
                        }

                        pairedItemsListControl.ShowItems(itemsToShow, true, false, true);
                    }
                    else
                    {
                        pairedItemsListControl.ClearList(false);
                    }
                }
            }
        }

        public void ShowInitialContext()
        {
            if (this.treeViewTopics.Nodes.Count == 1)
            {
                InfoObjectRalvotro nodeInfoObj = (InfoObjectRalvotro)this.treeViewTopics.Nodes[0].Tag;

                if (nodeInfoObj.IsItem)
                {
                    Relation itemMatchContextRelation = this.dataAccess.GetFirstRelationForObject(nodeInfoObj.InfoObjectId, true);
                    string contextPathRootNodeName = StringParsing.GetRootOfContextPath(itemMatchContextRelation.ContextPath);

                    foreach (TreeNode node in this.treeViewTopics.Nodes[0].Nodes)
                    {
                        if (node.Name == contextPathRootNodeName)
                        {
                            ExpandItemContextPath(node, itemMatchContextRelation.ContextPath, nodeInfoObj);
                            break;
                        }
                    }
                }
            }
        }

        public void ExpandItemContextPath(TreeNode nodeToExpand, string contextPath, InfoObjectRalvotro itemToFind)
        {
            nodeToExpand.Expand();

            foreach (TreeNode childNode in nodeToExpand.Nodes)
            {
                InfoObjectRalvotro childTopic = (InfoObjectRalvotro)childNode.Tag;

                if (contextPath.Contains(childTopic.ContextPath))
                {
                    if (childNode == null)
                    {
                        break;
                    }

                    this.treeViewTopics.SelectedNode = childNode;

                    if (this.treeViewTopics.SelectedNode == null)
                    {
                        break;
                    }

                    this.treeViewTopics.SelectedNode.EnsureVisible();

                    this.ExpandItemContextPath(childNode, contextPath, itemToFind);

                    break;
                }
            }
        }

        public TreeView GetTreeViewTopics()
        {
            return treeViewTopics;
        }

        #region GUI Event Handlers

        private void treeViewTopics_GotFocus(object sender, EventArgs e)
        {
            if (clickedInfoObjects == null)
            {
                this.treeViewTopics.SelectedNode = null;
            }
        }

        private void treeViewTopics_AfterSelect(object sender, TreeViewEventArgs e)
        {
            CommonTopicControlHandlers.treeViewTopics_AfterSelect(sender, e, this, dataAccess, infoTypesMap);
        }

        private void treeViewTopics_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            CommonTopicControlHandlers.treeViewTopics_BeforeExpand(sender, e,this, dataAccess);
        }

        private void TopicControl_Load(object sender, EventArgs e)
        {

        }

        private void treeViewTopics_MouseDown(object sender, MouseEventArgs e)
        {
            CommonTopicControlHandlers.treeViewTopics_MouseDown(sender, e, treeViewTopics, this, this.dataAccess);

            if (GlobalMouseKeyboardHooker.HookHandle == 0)
            {
                GlobalMouseKeyboardHooker.HookToGlobalMouseEvents();
            }
        }

        private void treeViewTopics_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            CommonTopicControlHandlers.treeViewTopics_NodeMouseClick(sender, e, this);

            TreeNode node = treeViewTopics.GetNodeAt(e.X, e.Y);

            InfoObjectRalvotro infoObject = null;
            bool nodeIsRootTopic = false;
            bool hasInversions = false;
            bool isInversion = false;
            List<string> inversionContextPaths = new List<string>();

            if (node != null)
            {
                if (node.Tag == null)
                {
                    if (node.Text == "Get next page of topics...")
                    {
                        CommonTopicControlHandlers.LoadTopicIdsIntoTree(this, null, null, null, -1, dataAccess, false, false, false, false, true, true);
                    }

                    return;
                }

                infoObject = (InfoObjectRalvotro)node.Tag;

                nodeIsRootTopic = infoObject.IsRootTopic;
                hasInversions = infoObject.HasInversions;
                isInversion = infoObject.IsInversion;
                inversionContextPaths = infoObject.InversionContextPaths;

                if ((infoObject.IsItem == false) || (string.IsNullOrEmpty(infoObject.ContextPath) == true))
                {
                    if (GlobalFormOperations.ActivePreviewHoverForm != null)
                    {
                        GlobalFormOperations.ActivePreviewHoverForm.Close();
                    }
                }
            }
            else
            {
                if (GlobalFormOperations.ActivePreviewHoverForm != null)
                {
                    GlobalFormOperations.ActivePreviewHoverForm.Close();
                }

                return;
            }

            int nodeOffset = 0;

            if (this.isStickyWorkSufraceTopicControl == true)
            {
                nodeOffset = 35;
            }

            bool previewDisplayed = false;

            if ((this.previewHoverEnabled == true) && (infoObject != null) && (infoObject.IsItem))
            {
                if ((this.selectedTreeNodes.Count == 1) && 
                    ((infoObject.IsContentSearchResult == false) || (infoObject.IsEvent) || (infoObject.IsNote)))
                {
                    if ((GlobalFormOperations.ActivePreviewHoverForm == null) || 
                        (GlobalFormOperations.ActivePreviewHoverForm.IsDisposed == true))
                    {
                        if (infoObject.InfoObjectId > 0)
                        {
                            Control control = this;

                            Rectangle controlBounds = this.Parent.RectangleToScreen(this.Bounds);

                            if (GlobalsAkin.MainAppWindowIsMaximized == true)
                            {
                                ListView lstItems = this.pairedItemsListControl.lstItems;

                                controlBounds = lstItems.RectangleToScreen(lstItems.Bounds);
                            }

                            GlobalFormOperations.ShowPreviewHover(control, infoObject, controlBounds, nodeOffset, dataAccess, false);
                            previewDisplayed = true;
                        }
                    }
                }
            }

            if ((previewDisplayed == false) && (previewHoverEnabled == true) && (node != null) && (this.selectedTreeNodes.Count == 1) && 
                (clickedInfoObjects.Count == 1) && (this.previousSelectedNode != selectedTreeNodes[0]) &&
                (infoObject != null) && (infoObject.IsItem))
            {
                if ((infoObject.IsContentSearchResult == false) || (infoObject.IsEvent) || (infoObject.IsNote))
                {
                    if (GlobalFormOperations.ActivePreviewHoverForm != null)
                    {
                        GlobalFormOperations.ActivePreviewHoverForm.Close();
                    }

                    GlobalFormOperations.ShowPreviewHover(this, infoObject, this.Parent.RectangleToScreen(this.Bounds), nodeOffset, dataAccess, false);
                    previewDisplayed = true;
                }
            }

            previousSelectedNode = node;

            if ((this.infoHoverEnabled == true) && (node != null) && (previewDisplayed == false))
            {
                string infoText = string.Empty;

                if ((infoObject.RelationsArePopulated == false) && (infoObject.InfoObjectId != 0))
                {
                    dataAccess.PopulateRelationsForObject(infoObject.InfoObjectId, infoObject.ContextPath, infoObject.ContextRelationId, true, true);

                    uint setInfoObjectIdToGet = infoObject.InfoObjectId;
                    uint setContextRelationIdToGet = infoObject.ContextRelationId;

                    InfoObjectRalvotro tempTopic = null;

                    tempTopic = dataAccess.GetTopicById(setInfoObjectIdToGet, setContextRelationIdToGet, 0, false, false, true);

                    if (tempTopic != null)
                    {
                        infoObject = tempTopic;
                        infoObject.IsRootTopic = nodeIsRootTopic;
                        infoObject.HasInversions = hasInversions;
                        infoObject.IsInversion = isInversion;
                        infoObject.InversionContextPaths = inversionContextPaths;
                    }
                    else
                    {
                        this.treeViewTopics.Nodes.Remove(node);
                        return;
                    }

                    node.Tag = infoObject;
                }

                ICollection<InfoObjectRalvotro> childTopics = dataAccess.GetChildTopics(infoObject.ContextRelationId, false, infoObject.ContextPath, true);

                if ((node.Level == 0) && (infoObject.IsInversion == true))
                {
                    List<Relation> allRelations = dataAccess.GetAllRelationsForObject(infoObject.InfoObjectId, true).ToList<Relation>();

                    int hiddenParents = 0;

                    if (allRelations != null)
                    {
                        foreach (Relation relation in allRelations)
                        {
                            if (relation.Source.InfoObjectId == infoObject.InfoObjectId)
                            {
                                if ((relation.ParentContextRelationId != 0) || 
                                    (relation.Target.InfoObjectId != infoObject.InfoObjectId))
                                {
                                    hiddenParents++;
                                }
                            }
                        }
                    }

                    infoText = hiddenParents + " Context(s)";

                    HoverObjectInfoForm hoverContexts = new HoverObjectInfoForm(string.Empty, infoText, 
                        treeViewTopics.PointToScreen(new Point((node.Bounds.Right + 2), node.Bounds.Top)), 
                        false, true, 200, 12, Color.White, Color.Black, true);

                    hoverContexts.Show();
                    return;
                }

                if (node.IsExpanded == false)
                {
                    infoText = childTopics.Count.ToString() + " Sub-Topics";

                    HoverObjectInfoForm hoverSubtopics = new HoverObjectInfoForm(string.Empty, infoText,
                        this.treeViewTopics.PointToScreen(new Point((node.Bounds.Right + 2), node.Bounds.Top)),
                        false, true, 200, 12, Color.White, Color.Black, true);

                    hoverSubtopics.Show();
                    return;
                }
                else
                {
                    int hiddenSubtopics = childTopics.Count - node.Nodes.Count;

                    if ((hiddenSubtopics > 0) || (infoObject.IsInversion == true))
                    {
                        infoText = hiddenSubtopics.ToString() + " Hidden Sub-Topics";

                        HoverObjectInfoForm hoverSubtopics = new HoverObjectInfoForm(string.Empty, infoText,
                            this.treeViewTopics.PointToScreen(new Point((node.Bounds.Right + 2), node.Bounds.Top)),
                            false, true, 200, 12, Color.White, Color.Black, true);

                        hoverSubtopics.Show();
                    }
                }
            }
        }

        private void treeViewTopics_MouseLeave(object sender, EventArgs e)
        {
            this.dragNode = null;
        }

        private bool MouseInObjectInfoHoverBounds()
        {
            Point mousePosOnScreen = this.treeViewTopics.PointToScreen(this.mousePosition);

            if (this.objectInfoHover != null)
            {
                if (mousePosOnScreen.X >= this.objectInfoHover.Bounds.Left)
                {
                    if (mousePosOnScreen.X <= this.objectInfoHover.Bounds.Right)
                    {
                        if (mousePosOnScreen.Y >= this.objectInfoHover.Bounds.Top)
                        {
                            if (mousePosOnScreen.Y <= this.objectInfoHover.Bounds.Bottom)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        private void treeViewTopics_MouseMove(object sender, MouseEventArgs e)
        {
            GlobalMouseHandler.Instance.TopicControlMouseIsOver = this;

            if (GlobalFormOperations.ActivePreviewHoverForm != null)
            {
                GlobalFormOperations.ActivePreviewHoverForm.CloseTimer.Start();
            }

            this.mousePosition = e.Location;

            CommonTopicControlHandlers.treeViewTopics_MouseMove(sender, e, this.treeViewTopics, this);

            bool selectedNodeChanged = false;

            TreeNode nodeOver = this.treeViewTopics.GetNodeAt(e.Location);

            if (nodeOver != NodeMouseIsOver)
            {
                selectedNodeChanged = true;
            }

            if ((nodeOver != null) && (this.ExpandedNodeBoundsContainsPoint(nodeOver, e.Location)))
            {
                NodeMouseIsOver = nodeOver;
            }
            else
            {
                NodeMouseIsOver = null;
            }

            if ((selectedNodeChanged == true) && (objectInfoHover != null))
            {
                objectInfoHover.Close();
                objectInfoHover = null;
            }

            if ((nodeOver != null) && (objectInfoHover == null) && (this.ExpandedNodeBoundsContainsPoint(nodeOver, e.Location)) && 
                (selectedNodeChanged != false))
            {
                if (nodeOver.Tag != null)
                {
                    InfoObjectRalvotro probe = (InfoObjectRalvotro)nodeOver.Tag;
                    bool isAContact = this.GetIsSpecialTopic(probe);
                }
            }
            else if ((nodeOver == null) && (objectInfoHover != null))
            {
                objectInfoHover.Close();
                objectInfoHover = null;
            }

            if ((dragDropIsDeactivated == false) && (isDragging == false) && (leftMouseButtonIsDown == true))
            {
                if (this.treeViewTopics.SelectedNode != null)
                {
                    int xdelta = mousePosition.X - leftDownStartPos.X;
                    int ydelta = mousePosition.Y - leftDownStartPos.Y;

                    if ((xdelta > 4) || (xdelta < -4) || (ydelta > 4) || (ydelta < -4))
                    {
                        GlobalMouseHandler.Instance.DragFromTopicControl = this;

                        dragNode = nodeOver;

                        List<InfoObjectRalvotro> objectsToDrag = new List<InfoObjectRalvotro>();

                        foreach (TreeNode node in this.selectedTreeNodes)
                        {
                            if (node.Tag != null)
                            {
                                InfoObjectRalvotro infoObj = (InfoObjectRalvotro)node.Tag;

                                if ((infoObj.HasInversions) && (infoObj.ParentContextRelationId == 0))
                                {
                                    if ((infoObj.IsPerson) || (infoObj.IsOrganization))
                                    {
                                        infoObj = dataAccess.GetTopicById(infoObj.InfoObjectId, 0, 0, false, true, true);
                                    }
                                }

                                objectsToDrag.Add(infoObj);
                            }
                        }

                        if (objectsToDrag.Count > 0)
                        {
                            this.isDragging = true;
                            DragSurfaces.CurrentDragSource = this;

                            treeViewTopics.DoDragDrop(objectsToDrag, DragDropEffects.Move);
                            GlobalMouseKeyboardHooker.RaiseMouseUpAfterDrag();

                            this.isDragging = false;
                            this.leftMouseButtonIsDown = false;
                            this.cntrlOrShiftKeyIsDown = false;
                        }
                    }
                    else
                    {
                        this.isDragging = false;
                    }
                }
            }
        }

        private bool MouseInsideBoundsOfTreeView()
        {
            Point mousePosition = GlobalMouseHandler.Instance.MousePosition;

            if (this.treeViewTopics.IsDisposed == false)
            {
                Rectangle treeViewTopicsRect = this.treeViewTopics.RectangleToScreen(this.treeViewTopics.Bounds);

                if ((mousePosition.X > treeViewTopicsRect.Left) && (mousePosition.X < treeViewTopicsRect.Right))
                {
                    if ((mousePosition.Y > treeViewTopicsRect.Top) && (mousePosition.Y < treeViewTopicsRect.Bottom))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private bool GetIsSpecialTopic(InfoObjectRalvotro topic)
        {
            bool returnValue = false;

            if (topic.IsPerson)
            {
                return true;
            }

            if (topic.IsOrganization)
            {
                return true;
            }

            if (topic.IsLocation)
            {
                return true;
            }

            return returnValue;
        }

        private string GetSpecialTopicInfo(InfoObjectRalvotro topic)
        {
            string returnValue = string.Empty;

            if (topic.IsPerson)
            {
                returnValue = "100 Sample Street Exampletown, XX 00000\r\nHome:(555)010-0100 Cell:(555)010-0199";
            }
            else if (topic.IsOrganization)
            {
            }
            else if (topic.IsLocation)
            {
            }

            return returnValue;
        }

        private void treeViewTopics_DragOver(object sender, DragEventArgs e)
        {
            //check if the pointer is over a TreeNode
            e.Effect = DragDropEffects.Move;

            Point pointOver = treeViewTopics.PointToClient(new Point(e.X, e.Y));

            TreeNode node = treeViewTopics.GetNodeAt(pointOver);

            if (node != null)
            {
                if (this.ExpandedNodeBoundsContainsPoint(node, pointOver))
                {
                    this.objectMouseIsDraggingOver = (InfoObjectRalvotro)node.Tag;
                }
                else
                {
                    this.objectMouseIsDraggingOver = null;
                }
            }
            else
            {
                this.objectMouseIsDraggingOver = null;
            }
        }

        private TopicsItemsSplitPanelControl GetParentTopicsItemsSplitPanelControl()
        {
            Control control = this.Parent;

            while (control != null)
            {
                TopicsItemsSplitPanelControl container = control as TopicsItemsSplitPanelControl;

                if (container != null)
                {
                    return container;
                }

                control = control.Parent;
            }

            return null;
        }

        private void treeViewTopics_DragEnter(object sender, DragEventArgs e)
        {
            TopicsItemsSplitPanelControl splitPanel = this.GetParentTopicsItemsSplitPanelControl();

            if (splitPanel != null)
            {
                DragSurfaces.CurrentDragSurfaceMouseIsOver = this;
            }
            else if (this.dragSurfaceType == DragSurfaceTypes.StickyTopicsTree)
            {
                DragSurfaces.CurrentDragSurfaceMouseIsOver = this;
            }

            e.Effect = DragDropEffects.Move;
        }

        public bool ExpandedNodeBoundsContainsPoint(TreeNode node, Point point)
        {
            int leftBoundsOfExpandedNode = node.Bounds.Left - 24;

            if (point.X >= leftBoundsOfExpandedNode)
            {
                if (point.X <= node.Bounds.Right)
                {
                    if (point.Y >= node.Bounds.Top)
                    {
                        if (point.Y <= node.Bounds.Bottom)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        private void treeViewTopics_DragDrop(object sender, DragEventArgs e)
        {
            TreeView treeCtrl = (TreeView)sender; //get the treeview whose DragDrop event was fired

            // Get Client Coordinates
            Point pointOver = treeCtrl.PointToClient(new Point(e.X, e.Y));
            //project the point over the control and see what TreeNode it is over

            TreeNode droppedOnNode = treeCtrl.GetNodeAt(pointOver);

            if ((this.dragDropIsDeactivated == false) && (this.isWcfClient == false))
            {
                if (droppedOnNode != null)
                {
                    this.HandleDropOnNode(droppedOnNode, pointOver, treeCtrl, e.Data);
                    return;
                }

                if (this.isStickyWorkSufraceTopicControl == true)
                {
                    this.HandleDropOnStickyWorkSurface(e.Data, treeCtrl);
                }
            }
        }

        private void HandleDropOnStickyWorkSurface(IDataObject data, TreeView tree)
        {
            InfoObjectRalvotro droppedObject = null;

            List<InfoObjectRalvotro> droppedItems = new List<InfoObjectRalvotro>();
            droppedItems = (List<InfoObjectRalvotro>)data.GetData(droppedItems.GetType());

            if ((droppedItems != null) && (droppedItems.Count == 1) && (droppedItems[0].IsTopic))
            {
                droppedObject = droppedItems[0];
            }
            else
            {
                InfoObjectRalvotro item = new InfoObjectRalvotro(0, string.Empty, string.Empty, string.Empty, string.Empty, InfoObjectTypes.Topic);

                droppedObject = (InfoObjectRalvotro)data.GetData(item.GetType());
            }

            if ((droppedItems == null) && (droppedObject != null))
            {
                droppedItems = new List<InfoObjectRalvotro>() { droppedObject };
            }

            if (droppedItems != null)
            {
                if (droppedItems.Count > 0)
                {
                    foreach (var droppedItem in droppedItems)
                    {
                        if (droppedItem.IsTopic)
                        {
                            bool exists = false;

                            foreach (TreeNode node in tree.Nodes)
                            {
                                InfoObjectRalvotro topicInTree = (InfoObjectRalvotro)node.Tag;

                                if (topicInTree.InfoObjectId == droppedItem.InfoObjectId)
                                {
                                    exists = true;
                                    break;
                                }
                            }

                            if (exists == false)
                            {
                                CommonTopicControlHandlers.LoadTopicIntoTree(droppedItem, tree, droppedItem, 0, null, false, false, this.dataAccess, false);

                                if (this.pairedItemsListControl != null)
                                {
                                    this.pairedItemsListControl.AddItemToListView(droppedItem, true, true, false, Color.Black, this.pairedItemsListControl.lstItems.HeaderStyle == ColumnHeaderStyle.Clickable);
                                }
                            }
                        }
                    }
                }
            }
        }

        private void HandleDropOnNode(TreeNode droppedOnNode, Point dropPoint, TreeView tree, IDataObject data)
        {
            InfoObjectRalvotro droppedOnTopic = (InfoObjectRalvotro)droppedOnNode.Tag;
            selectingNodes = true;

            if (droppedOnTopic != null)
            {
                TreeNode rootNode = CommonTopicControlHandlers.GetRootNodeOfTreeNode(droppedOnNode);
                TreeNode actualContextRootNode = CommonTopicControlHandlers.GetActualContextRootNode(droppedOnNode);

                if ((GlobalMouseHandler.Instance.DragFromTopicControl == this) && (this.dragNode != null))
                {
                    if (droppedOnNode.Tag == dragNode.Tag)
                    {
                        return;
                    }
                }

                if (data != null)
                {
                    List<InfoObjectRalvotro> droppedItems = new List<InfoObjectRalvotro>();
                    InfoObjectRalvotro droppedObject = null;

                    if (DragSurfaces.DragFromItemsListControl != null)
                    {
                        if ((DragSurfaces.DragFromItemsListControl.ToDoItemsListType != ToDoDeadlineTypes.None) &&
                            (DragSurfaces.DragFromItemsListControl.ShowingGrouped == true))
                        {
                            ItemsListControl itemsListControl = DragSurfaces.DragFromItemsListControl;

                            if (itemsListControl.lstItems.SelectedItems != null)
                            {
                                if (itemsListControl.lstItems.SelectedItems.Count > 0)
                                {
                                    foreach (ListViewItem selectedListViewItem in itemsListControl.lstItems.SelectedItems)
                                    {
                                        droppedItems.Add((InfoObjectRalvotro)selectedListViewItem.Tag);
                                    }
                                }
                            }
                        }
                        else
                        {
                            droppedItems = (List<InfoObjectRalvotro>)data.GetData(droppedItems.GetType());

                            if ((droppedItems != null) && (droppedItems.Count == 1) && (droppedItems[0].IsTopic))
                            {
                                droppedObject = droppedItems[0];
                            }
                            else
                            {
                                droppedObject = new InfoObjectRalvotro(0, string.Empty, string.Empty, string.Empty, string.Empty, InfoObjectTypes.Topic);
                                droppedObject = (InfoObjectRalvotro)data.GetData(droppedObject.GetType());

                                if (droppedObject == null)
                                {
                                    droppedObject = new Item(0, string.Empty, string.Empty, string.Empty, InfoObjectTypes.Item);
                                    droppedObject = (Item)data.GetData(droppedObject.GetType());
                                }
                            }
                        }
                    }
                    else
                    {
                        droppedItems = (List<InfoObjectRalvotro>)data.GetData(droppedItems.GetType());

                        if ((droppedItems != null) && (droppedItems.Count == 1) && (droppedItems[0].IsTopic))
                        {
                            droppedObject = droppedItems[0];
                        }
                        else
                        {
                            droppedObject = new InfoObjectRalvotro(0, string.Empty, string.Empty, string.Empty, string.Empty, InfoObjectTypes.Topic);
                            droppedObject = (InfoObjectRalvotro)data.GetData(droppedObject.GetType());

                            if (droppedObject == null)
                            {
                                droppedObject = new Item(0, string.Empty, string.Empty, string.Empty, InfoObjectTypes.Item);
                                droppedObject = (Item)data.GetData(droppedObject.GetType());
                            }
                        }
                    }

                    if ((droppedItems != null) || (droppedObject != null))
                    {
                        if (droppedOnNode != null)
                        {
                            if (this.ExpandedNodeBoundsContainsPoint(droppedOnNode, dropPoint))
                            {
                                bool doCopy = false;
                                bool associateChildren = false;

                                bool showMessage = true;

                                AssociateMoveObjectResult result = null;
                                if (droppedObject != null)
                                {
                                    result = dataAccess.ValidateAssociateMoveObject(droppedObject, droppedOnTopic, false, false, false, true);
                                    showMessage = result.Validated;
                                }

                                if (showMessage == true)
                                {
                                    DialogResult dialogResult = DialogResult.OK;

                                    if ((droppedObject != null) || (droppedItems == null) || 
                                        (droppedOnTopic.CurrentValue != "Summary Items"))
                                    {
                                        Point mousePos = GlobalMouseHandler.Instance.MousePosition;
                                        AssociateMoveDialog dialog = new AssociateMoveDialog(new Point(mousePos.X - 25, GlobalMouseHandler.Instance.MousePosition.Y - 15));
                                        dialog.TopMost = true;
                                        dialogResult = dialog.ShowDialog();

                                        if (dialog.chkChildren.Checked)
                                        {
                                            associateChildren = true;
                                        }

                                        if (dialogResult == DialogResult.No)
                                        {
                                            doCopy = true;
                                        }

                                        if (dialogResult == DialogResult.Cancel)
                                        {
                                            return;
                                        }
                                    }

                                    bool doMove = false;

                                    if (doCopy == false)
                                    {
                                        doMove = true;
                                    }

                                    showMessage = true;

                                    if (droppedObject != null)
                                    {
                                        result = dataAccess.ValidateAssociateMoveObject(droppedObject, droppedOnTopic, false, associateChildren, doMove, true);
                                        showMessage = result.Validated;
                                    }

                                    if (showMessage == true)
                                    {
                                        if ((droppedObject == null) && (droppedItems != null))
                                        {
                                            this.AddSelectedItemsToDroppedOnTopic(droppedItems, droppedOnTopic, doMove, doCopy, associateChildren);
                                        }
                                        else if ((droppedObject != null) && (droppedObject.IsGroupTopic == false))
                                        {
                                            this.AddSelectedObjectToDroppedOnTopic(droppedObject, droppedOnTopic, droppedOnNode, doMove, doCopy, actualContextRootNode,
                                                        associateChildren);
                                        }

                                        tree.SelectedNode = null;
                                        selectingNodes = true;
                                        tree.SelectedNode = droppedOnNode;
                                    }
                                    else
                                    {
                                        if (result.DisplayMessage == true)
                                        {
                                            new UserMessage("Operation Cancelled!", result.Message, true, false);
                                        }
                                    }
                                }
                                else
                                {
                                    if (result.DisplayMessage == true)
                                    {
                                        new UserMessage("Operation Cancelled!", result.Message, true, false);
                                    }
                                }
                            }
                        }           
                    }
                }
            }

            selectingNodes = false;
        }

        private void AddSelectedObjectToDroppedOnTopic(InfoObjectRalvotro droppedObject, InfoObjectRalvotro droppedOnTopic, TreeNode droppedOnNode,
            bool isLinked, bool doMove, TreeNode actualContextRootNode, bool associateChildren)
        {
            selectingNodes = true;

            bool hadInversionParent = droppedObject.HasInversions;

            AssociateMoveObjectResult result = dataAccess.AssociateObject(droppedObject, droppedOnTopic, doMove, isLinked, associateChildren, true);

            droppedObject.HasInversions = hadInversionParent;

            if (result.Validated == true)
            {
                long newRelationCreatedId = result.NewRelationCreatedId;

                if ((result.ItemsMoved == true) || (newRelationCreatedId > 0))
                {
                    if (droppedOnNode != null)
                    {
                        List<InfoObjectRalvotro> objToRefresh = null;

                        if (droppedOnTopic.IsInversion == true)
                        {
                            InfoObjectRalvotro newInversion = this.dataAccess
                                .GetObjectByContextPath(droppedObject.InfoObjectId, droppedOnTopic.ContextPath + "\\" + droppedObject.CurrentValue, true);

                            if (newInversion != null)
                            {
                                objToRefresh = new List<InfoObjectRalvotro>();
                                objToRefresh.Add(newInversion);
                            }
                        }

                        selectingNodes = true;

                        CommonTopicControlHandlers.RefreshTreeNodeChildren(this, droppedOnNode, this.dataAccess, objToRefresh);
                        
                        if (this.FlingControlSource != null)
                        {
                            TopicControl sourceTopicControl = this.FlingControlSource as TopicControl;

                            if (sourceTopicControl != null)
                            {
                                if (actualContextRootNode != null)
                                {
                                    foreach (TreeNode node in sourceTopicControl.GetTreeViewTopics().Nodes)
                                    {
                                        if (node.Text == actualContextRootNode.Text)
                                        {
                                            CommonTopicControlHandlers.RefreshTreeNodeChildren(this, node, this.dataAccess, null);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (doMove == true)
                            {
                                ListViewItem itemInList = droppedObject.VisualObject as ListViewItem;
                                TreeNode objectTreeNode = null;

                                if (itemInList != null)
                                {
                                    TreeNode[] nodes = this.treeViewTopics.Nodes.Find(droppedObject.CurrentValue, true);

                                    foreach (TreeNode node in nodes)
                                    {
                                        InfoObjectRalvotro nodeTag = (InfoObjectRalvotro)node.Tag;

                                        if ((nodeTag.InfoObjectId == droppedObject.InfoObjectId) && 
                                            (nodeTag.ContextRelationId == droppedObject.ContextRelationId))
                                        {
                                            objectTreeNode = node;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    objectTreeNode = droppedObject.VisualObject as TreeNode;
                                }

                                if (objectTreeNode != null)
                                {
                                    CommonTopicControlHandlers.RefreshTreeNodeChildren(this, objectTreeNode.Parent, this.dataAccess, null);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                new UserMessage("Operation Cancelled.", result.Message, true, false);
            }

            selectingNodes = false;
        }

        private void AddSelectedItemsToDroppedOnTopic(List<InfoObjectRalvotro> droppedItems, InfoObjectRalvotro droppedOnTopic,
            bool isLinked, bool doMove, bool associateChildren)
        {
            foreach (InfoObjectRalvotro moveItem in droppedItems)
            {
                if (moveItem.IsGroupTopic == false)
                {
                    this.AddSelectedObjectToDroppedOnTopic(moveItem, droppedOnTopic, null, isLinked, doMove, null, associateChildren);
                }
            }
        }

        private void treeViewTopics_MouseEnter(object sender, EventArgs e)
        {
            GlobalMouseHandler.Instance.TopicControlMouseIsOver = this;

            TopicsItemsSplitPanelControl container = this.Parent as TopicsItemsSplitPanelControl;
        }

        private void treeViewTopics_DragLeave(object sender, EventArgs e)
        {
            CommonTopicControlHandlers.treeViewTopics_MouseLeave(sender, e, this);

            TopicsItemsSplitPanelControl splitPanel = this.GetParentTopicsItemsSplitPanelControl();

            if (splitPanel != null)
            {
                DragSurfaces.CurrentDragSurfaceMouseIsOver = null;
            }
        }

        private void ReClickTopicInTreeViewHandler(InfoObjectRalvotro topicToClick)
        {
            TreeNode[] nodesFound = this.treeViewTopics.Nodes.Find(topicToClick.CurrentValue, true);

            if (nodesFound.Length > 0)
            {
                if (this.IsHandleCreated == true)
                {
                    this.treeViewTopics.Invoke(new MethodInvoker(() =>
                    {
                        foreach (TreeNode node in nodesFound)
                        {
                            if (node == this.treeViewTopics.SelectedNode)
                            {
                                this.treeViewTopics.SelectedNode = this.treeViewTopics.Nodes[0];
                                this.treeViewTopics.SelectedNode = node;

                                CommonTopicControlHandlers.GetItemsForNode(node, this, this.dataAccess);
                                break;
                            }
                        }
                    }));
                }
            }
        }

        private void ChildrenChangedForTopicHandler(InfoObjectRalvotro topic)
        {
            if (this.treeViewTopics.IsDisposed == false)
            {
                TreeNode[] nodes = this.treeViewTopics.Nodes.Find(topic.CurrentValue, true);

                if (nodes.Length > 0)
                {
                    foreach (TreeNode node in nodes)
                    {
                        string nodesContextPath = ((InfoObjectRalvotro)node.Tag).ContextPath;
                        string argsContextPath = topic.ContextPath;

                        if (nodesContextPath == argsContextPath)
                        {
                            if ((node.Nodes != null) && (node.Nodes.Count > 0))
                            {
                                node.Nodes.Clear();
                            }

                            node.Nodes.Add("placeholder");
                            node.Collapse();
                            node.Expand();
                            break;
                        }
                    }
                }
            }
        }

        private void treeViewTopics_Leave(object sender, EventArgs e)
        {
        }

        private void treeViewTopics_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Tag != null)
            {
                e.Node.Nodes.Clear();
                TreeNode nodePlaceholder = new TreeNode("placeholder");
                e.Node.Nodes.Add(nodePlaceholder);
            }
        }

        private void treeViewTopics_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if ((e.Node.Nodes == null) || (e.Node.Nodes.Count == 0))
            {
                if (e.Node.Tag != null)
                {
                    TreeNode nodePlaceholder = new TreeNode("placeholder");
                    e.Node.Nodes.Add(nodePlaceholder);
                }

                e.Node.Collapse();
            }

            if (e.Node.Tag != null)
            {
                InfoObjectRalvotro clickedOnInfoObj = (InfoObjectRalvotro)e.Node.Tag;

                dataAccess.AddRecentObject(clickedOnInfoObj, true);
            }
        }

        private void treeViewTopics_KeyDown(object sender, KeyEventArgs e)
        {
            this.selectingNodes = true;

            if (((this.cntrlOrShiftKeyIsDown == false) && (e.KeyCode == Keys.ControlKey)) || (e.KeyCode == Keys.ShiftKey) ||
                (e.KeyCode == Keys.Menu))
            {
                this.cntrlOrShiftKeyIsDown = true;

                if (this.treeViewTopics.SelectedNode != null)
                {
                    if (this.clickedInfoObjects == null)
                    {
                        clickedInfoObjects = new List<InfoObjectRalvotro>();
                    }

                    this.clickedInfoObjects.Add((InfoObjectRalvotro)this.treeViewTopics.SelectedNode.Tag);

                    this.selectedTreeNodes.Add(treeViewTopics.SelectedNode);
                }
            }

            if (this.treeViewTopics.SelectedNode != null)
            {
                if (e.KeyCode == Keys.Delete)
                {
                    int depth = this.treeViewTopics.SelectedNode.Level;

                    if (depth == 0)
                    {
                        this.RemovePinnedNode(this.treeViewTopics.SelectedNode);
                        this.treeViewTopics.Nodes.Remove(this.treeViewTopics.SelectedNode);
                    }
                }
            }

            selectingNodes = false;
        }

        private void RemovePinnedNode(TreeNode node)
        {
            pinnedNodes.Remove(node);
        }

        private void DeleteTopic(TreeNode node, InfoObjectRalvotro topic)
        {
            selectingNodes = true;

            DialogResult dialogResult = MessageBox.Show("Are you sure you want to delete this topic?", 
                "Are you sure?",System.Windows.Forms.MessageBoxButtons.YesNo);

            if (dialogResult == System.Windows.Forms.DialogResult.Yes)
            {
                this.dataAccess.DeleteRelation(topic.Relations.ToList<Relation>()[0], true, true);

                this.treeViewTopics.Nodes.Remove(node);
            }

            selectingNodes = false;
        }

        public void TriggerMouseUp()
        {
            this.cntrlOrShiftKeyIsDown = false;
            this.treeViewTopics_MouseUp(treeViewTopics, null);
        }

        private void treeViewTopics_MouseUp(object sender, MouseEventArgs e)
        {
            this.leftMouseButtonIsDown = false;
            this.leftDownStartPos = new Point(0, 0);
            this.isDragging = false;

            if (this.cntrlOrShiftKeyIsDown == false)
            {
                this.clickedInfoObjects = new List<InfoObjectRalvotro>();
                this.SetSelectedTreeNodesBackColor(false);
                this.SelectedTreeNodes = new List<TreeNode>(5);
            }

            if (this.treeViewTopics.SelectedNode != null)
            {
                this.treeViewTopics.SelectedNode.EnsureVisible();
            }
        }

        private void treeViewTopics_KeyUp(object sender, KeyEventArgs e)
        {
            this.cntrlOrShiftKeyIsDown = false;
        }

        private void treeViewTopics_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            if (this.selectingNodes == false)
            {
                e.Cancel = true;
            }
        }

        #endregion
    }
}
