using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.Ralvotro.CommonAnalytics.Compare;
using DorneRix.Ralvotro.CommonOperationsAndControls.Calendar;
using DorneRix.Ralvotro.CommonOperationsAndControls.Interfaces;
using DorneRix.Ralvotro.CommonOperationsAndControls.Interfaces.Data;
using DorneRix.Ralvotro.CommonOperationsAndControls.SortingCompare;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.ProcessManagement;
using DorneRix.Ralvotro.SearchMatch;
using DorneRix.Ralvotro.WCFSharedContracts;


namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    /// <summary>
    /// A user control that is at once a drag source (IFlingControlSource), a drop target
    /// (IDragSurface) and a custom control; the list itself is the public lstItems field, which
    /// other instances reach directly, for example through
    /// DragSurfaces.DragFromItemsListControl.lstItems while a drop is handled.
    /// </summary>
    public class ItemsListControl : UserControl, IFlingControlSource, IDragSurface, ICustomControl
    {
        #region Members & Properties

        /// <summary>
        /// Invoked once at the end of HandleToDoItemDragDrop, after all dropped and shifted to-do
        /// priorities have been written, so that other to-do lists can reload from the saved order.
        /// </summary>
        private UpdateToDoItemsControlsDelegate updateToDoItemsControlsCallBack;
        /// <summary>
        /// Period in milliseconds shared by dragScrollTimer and scrollTimer; while a drag rests
        /// near an edge, one row is scrolled every 200 ms.
        /// </summary>
        private const int DragScrollTimerInterval = 200;
        private const int ObjInfoHoverTimerInterval = 1000;
        private const int AssociateHoverTimerInterval = 500; //Associate hover control display delay for drag and drop
        /// <summary>
        /// Base for ids of the synthetic rows built from value suggestions: the first suggestion of
        /// a call gets base + 1 = 2000000000, the next 2000000001, and so on. Rows with an id above
        /// this base are treated as suggestions: a press on them runs a fresh search, and
        /// DoMouseDoubleClick does not open them as topics.
        /// </summary>
        private const uint SuggestionInfoObjectIdStart = 1999999999;

        /// <summary>
        /// Set when a left press lands while more than one row is selected;
        /// lstItems_SelectedIndexChanged is unsubscribed at that point, and this flag tells
        /// lstItems_MouseUp to subscribe it again exactly once.
        /// </summary>
        private bool multipleSels = false;

        /// <summary>
        /// Passed on to HoverFuzzyContentScoreInfoForm when a press opens the score hover for a
        /// content search result.
        /// </summary>
        private bool proximityDetectionEnabled = false;
        public bool ProximityDetectionEnabled
        {
            get { return proximityDetectionEnabled; }
            set { proximityDetectionEnabled = value; }
        }
        /// <summary>
        /// Row limit of the last ShowSearchResultItems call, where 0 means no limit;
        /// ShowCurrentSearchResults and the search started from a suggestion row reuse it.
        /// </summary>
        private int maxItemsToShow = 0;
        /// <summary>
        /// Index of the column last sorted by header click; -1 means none yet, so the first click
        /// on any column always starts ascending.
        /// </summary>
        private int sortColumn = -1;
        private int prevWidth = 0;
        /// <summary>
        /// Length of the double-click window: mouseClickTimer ticks once after 300 ms and clears
        /// the pending press, so only a second press on the same row before then counts as a double
        /// click.
        /// </summary>
        private const int MouseClickInterval = 300; //(300 milliseconds = 0.3 sec)
        /// <summary>
        /// Tick stamps of the first and second left press and of the first and second handled
        /// click; 0 means no press or click is pending, and mouseClickTimer_Tick sets all four back
        /// to 0.
        /// </summary>
        private long firstLeftMouseDownTicks = 0;
        private long nextLeftMouseDownTicks = 0;
        private long firstMouseClickTicks = 0;
        private long nextMouseClickTicks = 0;
        public RunSearchDelegate RunSearchHandler { get; set; }
        /// <summary>
        /// EnsureIsOnTop forwards to this source when it is set and does nothing otherwise.
        /// </summary>
        private IFlingControlSource parentFlingControlSource;
        /// <summary>
        /// Set true after a surface reorder or a custom-order drop changes row order; ClearList
        /// resets it to false.
        /// </summary>
        public bool ListHasChanged { get; set; }
        /// <summary>
        /// Client point of the current left press; HandleDragOperation measures the drag threshold
        /// from here, and lstItems_MouseUp resets it to (0,0).
        /// </summary>
        private Point leftDownStartPos = new Point(0, 0);
        /// <summary>
        /// True from a left press until lstItems_MouseUp or the end of DoDragDrop; it gates row
        /// selection on press, drag start, and the selection callbacks when right-click selection
        /// is prevented.
        /// </summary>
        private bool leftMouseButtonIsDown = false;
        /// <summary>
        /// True only while DoDragDrop runs, so mouse moves raised during the drag do not start a
        /// second drag.
        /// </summary>
        private bool isDragging = false;
        /// <summary>
        /// When true, a drag carries only a plain string and no object list, and lstItems_DragDrop
        /// ignores drops.
        /// </summary>
        private bool dragDropIsDeactivated = false;
        /// <summary>
        /// When true, lstItems_SelectedIndexChanged and HandleMouseClick act only while the left
        /// button is down, so a right-button selection change does not notify the paired controls.
        /// </summary>
        private bool preventRightClickSelect;
        /// <summary>
        /// Raised around bulk fills so lstItems_SelectedIndexChanged ignores the selection changes
        /// caused by clearing and adding rows.
        /// </summary>
        private bool populatingItems = false;
        /// <summary>
        /// The search results last shown; the merge methods rebuild the list from it and cast it to
        /// List, and DoMouseDoubleClick removes entries whose item no longer exists.
        /// </summary>
        private ICollection<InfoObjectSearchCompareResult> itemSearchResults;
        private SetSelectedAkinObjectDelegate setSelectedItemHandler;
        /// <summary>
        /// Set when a click lands on a row; lstItems_Scrolled then starts scrollTimer, and
        /// scrollTimer_Tick clears the flag.
        /// </summary>
        private bool itemWasClicked = false;
        private bool isStickyWorkSurfaceItemsControl;
        /// <summary>
        /// True after a left press on a row, false after a press on empty space; clickedInfoObjects
        /// holds the matching selection.
        /// </summary>
        private bool isActiveSource = false;
        /// <summary>
        /// Snapshot of the objects selected at the last left press on a row; null after a press on
        /// empty space.
        /// </summary>
        private ICollection<InfoObjectRalvotro> clickedInfoObjects;
        /// <summary>
        /// True while Ctrl or Shift is held over the list; it keeps primaryDragObjectContextIds
        /// accumulating and stops a press from clearing the selection. KeyUp, MouseLeave and the
        /// end of a drag clear it.
        /// </summary>
        private bool selectKeyDown = false;
        /// <summary>
        /// Topic whose members are shown; its own row is painted with a highlight in
        /// AddItemToListView, and custom-order drops reload its members.
        /// </summary>
        private InfoObjectRalvotro parentTopic;
        private IDataAccess dataAccess;
        private Timer mouseClickTimer = new Timer();
        /// <summary>
        /// True while the 300 ms double-click window of the last press is open.
        /// </summary>
        private bool mouseClickOnce = false;
        /// <summary>
        /// Passed to the creation and modified date sorters; each refill through ShowItems,
        /// ShowSearchResultItems or ShowCurrentSearchResults resets it to null.
        /// </summary>
        private string emailReceivedOrSentSpecifier = null;
        /// <summary>
        /// Row under the last left press and its index; -9999 marks a press on empty space, a value
        /// no row index can match, so the next press is never read as a double click.
        /// </summary>
        private ListViewItem selectedItem = null;
        private int selectedItemIndex = -1;
        /// <summary>
        /// None means this is not a to-do list; any other value sends every drop to
        /// HandleToDoItemDragDrop and gives the deadline date set on dropped objects.
        /// </summary>
        private ToDoDeadlineTypes toDoItemsListType;
        public string EmailReceivedOrSentSpecifier
        {
            get { return emailReceivedOrSentSpecifier; }
            set { emailReceivedOrSentSpecifier = value; }
        }
        /// <summary>
        /// Receives a copy of the first selected object whenever the selection changes.
        /// </summary>
        private IDataDetailControl pairedDataDetailControl;
        /// <summary>
        /// lstItems_DragDrop does nothing unless this is true.
        /// </summary>
        private bool allowDropOnControl;
        /// <summary>
        /// When true, DragOver places the insertion mark before or after the row under the cursor.
        /// </summary>
        private bool allowCustomOrdering;
        private Color insertionMarkColor = Color.LightBlue;
        /// <summary>
        /// Set when this list lives inside a hover suggestions form; Return, double click, the
        /// new-search suggestion hover and the info hovers on click are then skipped.
        /// </summary>
        private HoverSuggestionsForm parentHoverSuggest;
        public HoverSuggestionsForm ParentHoverSuggest
        {
            get { return parentHoverSuggest; }
            set { parentHoverSuggest = value; }
        }
        /// <summary>
        /// Keys of the rows already shown, used to skip duplicates: "id-contextRelationId" for
        /// stored objects (id 42 in relation 7 gives "42-7") and the upper-cased name for objects
        /// without an id ("Draft" gives "DRAFT").
        /// </summary>
        private HashSet<string> itemsAdded = new HashSet<string>();
        private DragSurfaceTypes dragSurfaceType = DragSurfaceTypes.ItemsList;
        /// <summary>
        /// Object under the cursor during a drag; handed to associateHoverControl when the
        /// associate hover opens and cleared when the cursor leaves the rows.
        /// </summary>
        private InfoObjectRalvotro objectMouseIsDraggingOver;
        /// <summary>
        /// Client point of the last DragOver, given to associateHoverControl along with the object
        /// under it.
        /// </summary>
        private Point mouseDragPosition = new Point(0,0);
        private ITopicControl pairedTopicControl;
        /// <summary>
        /// Child control shown over the drop target while a drag rests on a row.
        /// </summary>
        private AssociateHoverControl associateHoverControl;
        /// <summary>
        /// Timer that delays showing associateHoverControl; every use checks it for null, so no
        /// hover appears unless one has been assigned.
        /// </summary>
        private Timer associateHoverTimer;
        /// <summary>
        /// Info hover tied to the row under the cursor; closed and dropped whenever the cursor
        /// moves to another row or off the rows.
        /// </summary>
        private HoverObjectInfoForm objectInfoHover;
        private ListViewItem itemMouseIsOver;
        /// <summary>
        /// Row under the cursor in the last DragOver; dragScrollTimer_Tick steps one row up or down
        /// from it.
        /// </summary>
        private ListViewItem itemMouseIsDraggingOver;
        private Point mousePosition = new Point(0, 0);
        private bool showRowIcons = true;
        /// <summary>
        /// Width of the type column when it is shown: 100 with row icons, 70 without.
        /// </summary>
        private int firstColumnWidth = 100;
        /// <summary>
        /// Scrolls the list one row per tick while a drag is near the top or bottom edge; stopped
        /// at the first or last row, when the cursor leaves the edge zones, or on MouseUp.
        /// </summary>
        private Timer dragScrollTimer;
        /// <summary>
        /// One-shot timer restarted by every scroll that follows a click; when it fires,
        /// scrollTimer_Tick re-applies the current top row.
        /// </summary>
        private Timer scrollTimer;
        private ListViewItem topItem;
        /// <summary>
        /// Set in DragOver: near top when the cursor is less than 20 px below the list's top, near
        /// bottom when it is less than 30 px above its bottom.
        /// </summary>
        private bool mouseNearTop;
        private bool mouseNearBottom;
        /// <summary>
        /// Objects to select again after a drop once the rows have been rebuilt; ResetSelectedItems
        /// reads it, and a plain press or a mouse move with no drag pending clears it.
        /// </summary>
        private List<InfoObjectRalvotro> newSelectedItemsAfterDrop;
        /// <summary>
        /// Object of the row near the bottom of the visible area at the time of a drop;
        /// ResetSelectedItems scrolls it back into view.
        /// </summary>
        private InfoObjectRalvotro objectScrolledToOnDrop;
        private bool showingGrouped;
        private bool showingSearchResults;
        /// <summary>
        /// Last search text; a press on a row compares it with the row's name to offer a corrected
        /// search.
        /// </summary>
        private string searchedText;
        /// <summary>
        /// ContextRelationIds of the rows pressed for the current drag: a plain press starts a new
        /// list and a press with Ctrl or Shift adds to it. GetSelectedGroupTopicItemsFromListview
        /// marks the children with these ids as primary drag objects.
        /// </summary>
        private List<long> primaryDragObjectContextIds = new List<long>(3);
        private OpenOutlookItemDelegate openOutlookItemHandler;
        /// <summary>
        /// Side strips created in LoadCustomControls: the custom-order strip 29 px wide and the
        /// sorting strip 19 px wide; at most one is visible at a time, and the list is narrowed by
        /// its width.
        /// </summary>
        private ItemsListCustomOrderControl customOrderControl;
        private ItemsListSortingControl sortingControl;
        /// <summary>
        /// Row of the previous handled click; a second preview path opens only when the single
        /// selected row differs from it.
        /// </summary>
        private ListViewItem previousSelectedItem;
        private Action ResetInterfaceCallBack;
        private bool usesFilters;
        private bool previewHoverEnabled = true;
        /// <summary>
        /// "Same item / same name" tag hovers opened by the last click in a to-do or surface list;
        /// closed and rebuilt on each such click.
        /// </summary>
        private List<HoverObjectInfoForm> sameNameInfoHovers;
        /// <summary>
        /// When true, persons, organizations and locations open through dataAccess.OpenItemInAkin
        /// instead of local detail forms.
        /// </summary>
        private bool isWcfClient;
        /// <summary>
        /// Image preview form closed on clicks, on Return and on arrow keys that move off an image.
        /// </summary>
        private PreviewHoverImageForm imagePreview;

        public IFlingControlSource ParentFlingControlSource
        {
            get { return parentFlingControlSource; }
            set { parentFlingControlSource = value; }
        }

        public string SearchedText
        {
            get { return searchedText; }
            set { searchedText = value; }
        }

        public bool UsesFilters
        {
            get { return usesFilters; }
            set { usesFilters = value; }
        }

        public bool PreviewHoverEnabled
        {
            get { return previewHoverEnabled; }
            set { previewHoverEnabled = value; }
        }

        public bool IsWcfClient
        {
            get { return isWcfClient; }
            set { isWcfClient = value; }
        }

        public AssociateHoverControl AssociateHoverControl
        {
            get { return associateHoverControl; }
            set { associateHoverControl = value; }
        }

        public ICollection<InfoObjectSearchCompareResult> ItemSearchResults
        {
            get { return itemSearchResults; }
            set { itemSearchResults = value; }
        }

        public SetSelectedAkinObjectDelegate SetSelectedItemHandler
        {
            get { return setSelectedItemHandler; }
            set { setSelectedItemHandler = value; }
        }

        public OpenOutlookItemDelegate OpenOutlookItemHandler
        {
            get { return openOutlookItemHandler; }
            set { openOutlookItemHandler = value; }
        }

        public bool DragDropIsDeactivated
        {
            get { return dragDropIsDeactivated; }
            set { dragDropIsDeactivated = value; }
        }

        public bool ShowingGrouped
        {
            get { return showingGrouped; }
            set { showingGrouped = value; }
        }

        public bool ShowingSearchResults
        {
            get { return showingSearchResults; }
            set { showingSearchResults = value; }
        }

        public ITopicControl PairedTopicControl
        {
            get { return pairedTopicControl; }
            set { pairedTopicControl = value; }
        }

        public InfoObjectRalvotro ObjectMouseIsDraggingOver
        {
            get { return objectMouseIsDraggingOver; }
        }

        public DragSurfaceTypes DragSurfaceType
        {
            get { return dragSurfaceType; }
            set { dragSurfaceType = value; }
        }

        public bool AllowCustomOrdering
        {
            get { return allowCustomOrdering; }
            set { allowCustomOrdering = value; }
        }

        public bool AllowDropOnControl
        {
            get { return allowDropOnControl; }
            set { allowDropOnControl = value; }
        }

        public UpdateToDoItemsControlsDelegate UpdateToDoItemsControlsCallBack
        {
            get { return updateToDoItemsControlsCallBack; }
            set { updateToDoItemsControlsCallBack = value; }
        }

        public ToDoDeadlineTypes ToDoItemsListType
        {
            get { return toDoItemsListType; }
            set { toDoItemsListType = value; }
        }

        public IDataAccess DataAccess
        {
            get { return dataAccess; }
            set { dataAccess = value; }
        }

        public bool IsStickyWorkSurfaceItemsControl
        {
            get { return isStickyWorkSurfaceItemsControl; }
            set { isStickyWorkSurfaceItemsControl = value; }
        }

        /// <summary>
        /// Called on header clicks, after the sort direction is chosen and before Sort runs.
        /// </summary>
        public Action NotifyParentColumnSortedCallback { get; set; }

        public InfoObjectRalvotro ParentTopic
        {
            get { return parentTopic; }
            set
            {
                parentTopic = value;
                // Assigning a topic that uses custom child ordering shows the custom-order strip;
                // any other value hides it once the strip exists. Methods that write the
                // parentTopic field directly, such as ShowSearchResultItems, do not run this
                // toggle.
                if (parentTopic != null && parentTopic.UseCustomChildOrdering)
                {
                    TurnOnCustomOrdering();
                }
                else if (customOrderControl != null)
                {
                    TurnOffCustomOrdering();
                }
            }
        }

        public string UniqueId { get; set; }

        public bool SelectKeyDown
        {
            get { return selectKeyDown; }
            set { selectKeyDown = value; }
        }

        public ICollection<InfoObjectRalvotro> ClickedInfoObjects
        {
            get { return clickedInfoObjects; }
            set { clickedInfoObjects = value; }
        }

        public bool IsActiveSource
        {
            get { return isActiveSource; }
            set { isActiveSource = value; }
        }

        #endregion

        /// <summary>
        /// lstItems is created by LoadCustomListView right after InitializeComponent, so the
        /// insertion mark and image list can be set here; its columns, font and event handlers are
        /// only attached in ItemsListControl_Load.
        /// </summary>
        public ItemsListControl(IDataAccess setDataAccess, IDataDetailControl setPairedDataDetailControl, bool setAllowDrop, bool setAllowCustomOrdering, ITopicControl setPairedTopicControl, bool setShowRowIcons, SetSelectedAkinObjectDelegate setSelectedItemCallback, Action setResetInterfaceCallBack, bool setPreventRightClickSelect)
        {
            InitializeComponent();
            LoadCustomListView();
            preventRightClickSelect = setPreventRightClickSelect;
            this.ResetInterfaceCallBack = setResetInterfaceCallBack;
            this.Disposed += new EventHandler(ItemsListControl_Disposed);
            // Static broadcast subscription; it is removed again in ItemsListControl_Disposed.
            GlobalFormOperations.ObjectInfoChangedBroadcast += new ObjectInfoChangedDelegate(this.RefreshObjectInView);
            // Stored callbacks and paired controls: the selection handler and the detail control
            // are told about selection changes, and the topic control supplies the tree that
            // drops, double clicks and previews work with.
            this.setSelectedItemHandler = setSelectedItemCallback;
            this.pairedTopicControl = setPairedTopicControl;
            this.pairedDataDetailControl = setPairedDataDetailControl;
            this.dataAccess = setDataAccess;
            this.mouseClickTimer.Tick += new EventHandler(mouseClickTimer_Tick);
            this.mouseClickTimer.Interval = MouseClickInterval;
            this.allowDropOnControl = setAllowDrop;
            this.allowCustomOrdering = setAllowCustomOrdering;
            // Only has an effect where InsertionMark is drawn, which DragOver turns on by setting
            // its Index when custom ordering is allowed.
            this.lstItems.InsertionMark.Color = this.insertionMarkColor;
            // Created with zero size and no object; associateHoverTimer_Tick fills in the
            // dragged-over object and position before showing it.
            this.associateHoverControl = new AssociateHoverControl(setDataAccess, null, new Size(0, 0));
            this.Controls.Add(this.associateHoverControl);
            //scroll timer setup
            this.dragScrollTimer = new Timer();
            // Both timers tick every 200 ms and are only started by scroll or drag events.
            this.dragScrollTimer.Interval = DragScrollTimerInterval;
            this.dragScrollTimer.Tick += new EventHandler(dragScrollTimer_Tick);
            this.scrollTimer = new Timer();
            this.scrollTimer.Interval = DragScrollTimerInterval;
            this.scrollTimer.Tick += new EventHandler(scrollTimer_Tick);
            this.showRowIcons = setShowRowIcons;
            // Without icons the image list is removed and the type column shrinks from 100 to 70
            // px whenever AddItemToListView shows it.
            if (!showRowIcons)
            {
                this.lstItems.SmallImageList = null;
                firstColumnWidth = 70;
            }
        }

        private void lstItems_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            e.DrawBackground();
            System.Drawing.Brush brush = Brushes.Black; // Default text color
            if (e.ColumnIndex == 1)
            {
                brush = Brushes.Red;
            }
            else if (e.ColumnIndex == 2)
            {
                brush = Brushes.Green;
            }
            else if (e.ColumnIndex == 3)
            {
                brush = Brushes.Yellow;
            }
            e.Graphics.DrawString(e.SubItem.Text, this.lstItems.Font, brush, e.SubItem.Bounds, StringFormat.GenericDefault);
        }

        /// <summary>
        /// Make sure that the selected item is always in view
        /// </summary>
        public void EnsureSelectedIsVisible()
        {
            // Scrolls so the first selected row and up to six rows below it are visible. With 30
            // rows and row 10 selected, row 16 is made visible; with row 27 selected, 27 is not
            // below 24, so only row 27 itself is brought into view.
            if (lstItems != null && lstItems.SelectedItems != null && lstItems.SelectedItems.Count > 0)
	        {
                int currentIndexOfSelected = lstItems.SelectedItems[0].Index;
                if (currentIndexOfSelected < (this.lstItems.Items.Count - 6))
                {
                    lstItems.EnsureVisible(currentIndexOfSelected + 6);
                }
                else
                {
                    lstItems.EnsureVisible(currentIndexOfSelected);
                }
	        }
        }

        /// <summary>
        /// Runs once per scroll burst that follows a click. Setting TopItem to row 0 and then back
        /// to the saved index makes the ListView scroll again to the same top row; this is skipped
        /// while Ctrl or Shift is held.
        /// </summary>
        private void scrollTimer_Tick(object sender, EventArgs e)
        {
            scrollTimer.Stop();
            this.itemWasClicked = false;
            if (selectKeyDown != true)
            {
                topItem = this.lstItems.TopItem;
                if (topItem != null)
                {
                    int topIndex = topItem.Index;
                    this.lstItems.TopItem = this.lstItems.Items[0];
                    this.lstItems.TopItem = this.lstItems.Items[topIndex];
                }
            }
        }

        /// <summary>
        /// Forwards to the parent source when one is set; otherwise nothing happens.
        /// </summary>
        public void EnsureIsOnTop()
        {
            if (this.parentFlingControlSource != null)
            {
                this.parentFlingControlSource.EnsureIsOnTop();
            }
        }

        /// <summary>
        /// Undoes the constructor's subscription to ObjectInfoChangedBroadcast; the shared preview
        /// form is closed only if this control opened it.
        /// </summary>
        private void ItemsListControl_Disposed(object sender, EventArgs e)
        {
            GlobalFormOperations.ObjectInfoChangedBroadcast -= new ObjectInfoChangedDelegate(this.RefreshObjectInView);
            if (GlobalFormOperations.ActivePreviewHoverForm != null
                && GlobalFormOperations.ActivePreviewHoverOwner != null
                && ((object)GlobalFormOperations.ActivePreviewHoverOwner == this))
            {
                GlobalFormOperations.ActivePreviewHoverForm.Close();
            }
        }

        #region Event Handlers

        /// <summary>
        /// Columns, handlers and side strips are built here rather than in the constructor because
        /// their sizes and positions come from the control's final Width and Height.
        /// </summary>
        private void ItemsListControl_Load(object sender, EventArgs e)
        {
            LoadCustomControls();
            this.prevWidth = this.Width;
        }

        /// <summary>
        /// The list is created in code as a ListViewWithScrollDetect, whose Scrolled event drives
        /// lstItems_Scrolled.
        /// </summary>
        private void LoadCustomListView()
        {
            this.lstItems = new ListViewWithScrollDetect();
            this.Controls.Add(this.lstItems);
        }

        /// <summary>
        /// Configures lstItems and attaches all its handlers, so no list event reaches this control
        /// before Load. Column order is fixed here: type (0), name (1), created (2), modified (3);
        /// the rest of the code relies on Columns[0] as the type column and SubItems[1] as the
        /// name.
        /// </summary>
        private void LoadCustomControls()
        {
            this.lstItems.AllowDrop = true;
            this.lstItems.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lstItems.BackColor = System.Drawing.Color.White;
            this.lstItems.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lstItems.Columns.Clear();
            // Columns are cleared first so the four designer columns are the only ones present, in
            // this exact order.
            this.lstItems.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colItemType,
            this.colItemName,
            this.colItemCreateDate,
            this.colItemModDate});
            this.lstItems.Font = new System.Drawing.Font("Calibri", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lstItems.FullRowSelect = true;
            this.lstItems.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lstItems.HideSelection = false;
            this.lstItems.Location = new System.Drawing.Point(0, 0);
            this.lstItems.Margin = new System.Windows.Forms.Padding(0);
            this.lstItems.Name = "lstItems";
            this.lstItems.Size = new System.Drawing.Size(this.Width, this.Height);
            this.lstItems.SmallImageList = this.imageList1;
            this.lstItems.TabIndex = 0;
            this.lstItems.UseCompatibleStateImageBehavior = false;
            this.lstItems.View = System.Windows.Forms.View.Details;
            this.lstItems.SelectedIndexChanged += new System.EventHandler(this.lstItems_SelectedIndexChanged);
            this.lstItems.DragDrop += new System.Windows.Forms.DragEventHandler(this.lstItems_DragDrop);
            this.lstItems.DragEnter += new System.Windows.Forms.DragEventHandler(this.lstItems_DragEnter);
            this.lstItems.DragOver += new System.Windows.Forms.DragEventHandler(this.lstItems_DragOver);
            this.lstItems.DragLeave += new System.EventHandler(this.lstItems_DragLeave);
            this.lstItems.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lstItems_KeyDown);
            this.lstItems.KeyUp += new System.Windows.Forms.KeyEventHandler(this.lstItems_KeyUp);
            this.lstItems.Leave += new System.EventHandler(this.lstItems_Leave);
            this.lstItems.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lstItems_MouseClick);
            this.lstItems.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lstItems_MouseDown);
            this.lstItems.MouseEnter += new System.EventHandler(this.lstItems_MouseEnter);
            this.lstItems.MouseLeave += new System.EventHandler(this.lstItems_MouseLeave);
            this.lstItems.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lstItems_MouseMove);
            this.lstItems.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lstItems_MouseUp);
            this.lstItems.Scrolled += new System.EventHandler(this.lstItems_Scrolled);
            this.lstItems.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lstItems_ColumnClick);
            this.customOrderControl = new ItemsListCustomOrderControl(this);
            this.Controls.Add(this.customOrderControl);
            this.customOrderControl.Visible = false;
            this.customOrderControl.Width = 29;
            this.customOrderControl.Height = 127;
            // The order strip sits on the right edge, centred vertically: in a 304 px high
            // control, 304 / 2 - 127 / 2 = 152 - 63 = 89, using integer division.
            // ItemsListControl_Resize recentres it while it is visible.
            this.customOrderControl.Location = new Point(this.Width - this.customOrderControl.Width, this.Height / 2 - this.customOrderControl.Height / 2);
            this.customOrderControl.Anchor = AnchorStyleComposites.RightTopAnchor;
            this.sortingControl = new ItemsListSortingControl(this);
            this.Controls.Add(this.sortingControl);
            this.sortingControl.Visible = false;
            this.sortingControl.Width = 19;
            this.sortingControl.Height = 84;
            // The sorting strip sits at the top right and stays there through the right-top
            // anchor.
            this.sortingControl.Location = new Point(this.Width - this.sortingControl.Width, 0);
            this.sortingControl.Anchor = AnchorStyleComposites.RightTopAnchor;
        }

        /// <summary>
        /// Header click handler. Column 0, the type column, is never sorted. A new column starts
        /// ascending; clicking the same column again flips between ascending and descending.
        /// </summary>
        private void lstItems_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            if (e.Column > 0)
            {
                // Determine if clicked column is already the column that is being sorted.
                if (e.Column != this.sortColumn)
                {
                    // Set the sort column to the new column.
                    this.sortColumn = e.Column;
                    // Set the sort order to ascending by default.
                    this.lstItems.Sorting = SortOrder.Ascending;
                }
                else if (this.lstItems.Sorting == SortOrder.Ascending)
                {
                    // Set the sort order to descending.
                    this.lstItems.Sorting = SortOrder.Descending;
                }
                else
                {
                    // Set the sort order to ascending.
                    this.lstItems.Sorting = SortOrder.Ascending;
                }

                // Perform the sort with these new sort options.
                this.lstItems.BeginUpdate();
                // The parent is notified before Sort, between BeginUpdate and EndUpdate.
                if (this.NotifyParentColumnSortedCallback != null)
                {
                    this.NotifyParentColumnSortedCallback();
                }
                this.lstItems.Sort();
                this.lstItems.EndUpdate();
                // A sorter for the clicked column and the chosen direction is kept on the list;
                // ShowCurrentSearchResults, TurnOffCustomOrdering and the SortListBy methods set
                // it back to null.
                this.lstItems.ListViewItemSorter = new DorneRix.Ralvotro.CommonOperationsAndControls.SortingCompare.ListViewColumnClickSorter(e.Column, this.lstItems.Sorting);
            }
        }

        /// <summary>
        /// Each scroll stops scrollTimer and restarts it only after a click, so scrollTimer_Tick
        /// runs 200 ms after the last scroll event. Any shared preview form is closed because the
        /// rows moved under it.
        /// </summary>
        private void lstItems_Scrolled(object sender, EventArgs e)
        {
            scrollTimer.Stop();
            if (this.itemWasClicked)
            {
                scrollTimer.Start();
            }
            if (GlobalFormOperations.ActivePreviewHoverForm != null)
            {
                GlobalFormOperations.ActivePreviewHoverForm.Close();
            }
        }

        #endregion

        /// <summary>
        /// The SortListBy methods all work the same way: they show the sorting strip, tick the
        /// matching direction button, select the sort field in the combo, then sort a copy of the
        /// rows with a comparer and put them back. Nothing happens when the list is empty.
        /// </summary>
        public void SortListByCreationDateAsc()
        {
            if (this.lstItems != null && this.lstItems.Items.Count > 0)
            {
                this.TurnOnSorting();
                // The direction button is only changed when it does not already show the wanted
                // direction.
                if (this.sortingControl.btnAsc.Checked == false)
                {
                    this.sortingControl.btnAsc.Checked = true;
                }
                // PopulatingControls is raised around the combo change and lowered right after it,
                // marking the change as made by code. Index 0 is the creation-date field.
                this.sortingControl.PopulatingControls = true;
                this.sortingControl.cmbSortField.SelectedIndex = 0;
                this.sortingControl.PopulatingControls = false;
                // The rows are copied out before Items.Clear so the same ListViewItem objects,
                // with their Tags and colours, can be added back.
                List<ListViewItem> itemListForSort = this.GetListOfItemsInListView();
                // With no sorter and Sorting None, the ListView keeps rows in the order they are
                // added, so the comparer's order is what ends up on screen.
                this.lstItems.ListViewItemSorter = null;
                this.lstItems.Sorting = SortOrder.None;
                // The creation-date comparer also receives emailReceivedOrSentSpecifier, which the
                // refill methods reset to null.
                itemListForSort.Sort(new ListViewItemsSorterByCreationDateAsc(emailReceivedOrSentSpecifier));
                this.lstItems.Items.Clear();
                this.AddListViewItemsToListView(itemListForSort);
            }
        }

        /// <summary>
        /// Newest event date first. ToggleShowEventSortField(true) shows the event field in the
        /// combo and returns its index, which is selected.
        /// </summary>
        public void SortListByEventDateDesc()
        {
            if (this.lstItems != null && this.lstItems.Items.Count > 0)
            {
                this.TurnOnSorting();
                if (this.sortingControl.btnDesc.Checked == false)
                {
                    this.sortingControl.btnDesc.Checked = true;
                }
                this.sortingControl.PopulatingControls = true;
                int eventFieldIndex = this.sortingControl.ToggleShowEventSortField(true);
                this.sortingControl.cmbSortField.SelectedIndex = eventFieldIndex;
                this.sortingControl.PopulatingControls = false;
                List<ListViewItem> itemListForSort = this.GetListOfItemsInListView();
                this.lstItems.ListViewItemSorter = null;
                this.lstItems.Sorting = SortOrder.None;
                itemListForSort.Sort(new ListViewItemsSorterByEventDateDesc());
                this.lstItems.Items.Clear();
                this.AddListViewItemsToListView(itemListForSort);
            }
        }

        /// <summary>
        /// Oldest event date first, using the same combo field as SortListByEventDateDesc.
        /// </summary>
        public void SortListByEventDateAsc()
        {
            if (this.lstItems != null && this.lstItems.Items.Count > 0)
            {
                this.TurnOnSorting();
                if (this.sortingControl.btnAsc.Checked == false)
                {
                    this.sortingControl.btnAsc.Checked = true;
                }
                this.sortingControl.PopulatingControls = true;
                int eventFieldIndex = this.sortingControl.ToggleShowEventSortField(true);
                this.sortingControl.cmbSortField.SelectedIndex = eventFieldIndex;
                this.sortingControl.PopulatingControls = false;
                this.lstItems.ListViewItemSorter = null;
                this.lstItems.Sorting = SortOrder.None;
                List<ListViewItem> itemListForSort = this.GetListOfItemsInListView();
                itemListForSort.Sort(new ListViewItemsSorterByEventDateAsc());
                this.lstItems.Items.Clear();
                this.AddListViewItemsToListView(itemListForSort);
            }
        }

        /// <summary>
        /// Newest creation date first; combo index 0 as in SortListByCreationDateAsc.
        /// </summary>
        public void SortListByCreationDateDesc()
        {
            if (this.lstItems != null && this.lstItems.Items.Count > 0)
            {
                this.TurnOnSorting();
                if (this.sortingControl.btnDesc.Checked == false)
                {
                    this.sortingControl.btnDesc.Checked = true;
                }
                this.sortingControl.PopulatingControls = true;
                this.sortingControl.cmbSortField.SelectedIndex = 0;
                this.sortingControl.PopulatingControls = false;
                List<ListViewItem> itemListForSort = this.GetListOfItemsInListView();
                this.lstItems.ListViewItemSorter = null;
                this.lstItems.Sorting = SortOrder.None;
                itemListForSort.Sort(new ListViewItemsSorterByCreationDateDesc(emailReceivedOrSentSpecifier));
                this.lstItems.Items.Clear();
                this.AddListViewItemsToListView(itemListForSort);
            }
        }

        /// <summary>
        /// Oldest modification first; combo index 1 is the modified-date field.
        /// </summary>
        public void SortListByModifiedDateAsc()
        {
            if (this.lstItems != null && this.lstItems.Items.Count > 0)
            {
                this.TurnOnSorting();
                if (this.sortingControl.btnAsc.Checked == false)
                {
                    this.sortingControl.btnAsc.Checked = true;
                }
                this.sortingControl.PopulatingControls = true;
                this.sortingControl.cmbSortField.SelectedIndex = 1;
                this.sortingControl.PopulatingControls = false;
                List<ListViewItem> itemListForSort = this.GetListOfItemsInListView();
                this.lstItems.ListViewItemSorter = null;
                this.lstItems.Sorting = SortOrder.None;
                itemListForSort.Sort(new ListViewItemsSorterByModifiedDateAsc(emailReceivedOrSentSpecifier));
                this.lstItems.Items.Clear();
                this.AddListViewItemsToListView(itemListForSort);
            }
        }

        /// <summary>
        /// Newest modification first; combo index 1 as in SortListByModifiedDateAsc.
        /// </summary>
        public void SortListByModifiedDateDesc()
        {
            if (this.lstItems != null && this.lstItems.Items.Count > 0)
            {
                this.TurnOnSorting();
                if (this.sortingControl.btnDesc.Checked == false)
                {
                    this.sortingControl.btnDesc.Checked = true;
                }
                this.sortingControl.PopulatingControls = true;
                this.sortingControl.cmbSortField.SelectedIndex = 1;
                this.sortingControl.PopulatingControls = false;
                List<ListViewItem> itemListForSort = this.GetListOfItemsInListView();
                this.lstItems.ListViewItemSorter = null;
                this.lstItems.Sorting = SortOrder.None;
                itemListForSort.Sort(new ListViewItemsSorterByModifiedDateDesc(emailReceivedOrSentSpecifier));
                this.lstItems.Items.Clear();
                this.AddListViewItemsToListView(itemListForSort);
            }
        }

        /// <summary>
        /// Names in descending order; ToggleShowNameSortField(true) shows the name field in the
        /// combo and returns its index.
        /// </summary>
        public void SortListByNameDesc()
        {
            if (this.lstItems != null && this.lstItems.Items.Count > 0)
            {
                this.TurnOnSorting();
                if (this.sortingControl.btnDesc.Checked == false)
                {
                    this.sortingControl.btnDesc.Checked = true;
                }
                this.sortingControl.PopulatingControls = true;
                int nameFieldIndex = this.sortingControl.ToggleShowNameSortField(true);
                this.sortingControl.cmbSortField.SelectedIndex = nameFieldIndex;
                this.sortingControl.PopulatingControls = false;
                List<ListViewItem> itemListForSort = this.GetListOfItemsInListView();
                this.lstItems.ListViewItemSorter = null;
                this.lstItems.Sorting = SortOrder.None;
                itemListForSort.Sort(new ListViewItemsSorterByNameDesc());
                this.lstItems.Items.Clear();
                this.AddListViewItemsToListView(itemListForSort);
            }
        }

        /// <summary>
        /// Names in ascending order, using the same name field index.
        /// </summary>
        public void SortListByNameAsc()
        {
            if (this.lstItems != null && this.lstItems.Items.Count > 0)
            {
                this.TurnOnSorting();
                if (this.sortingControl.btnAsc.Checked == false)
                {
                    this.sortingControl.btnAsc.Checked = true;
                }
                this.sortingControl.PopulatingControls = true;
                int nameFieldIndex = this.sortingControl.ToggleShowNameSortField(true);
                this.sortingControl.cmbSortField.SelectedIndex = nameFieldIndex;
                this.sortingControl.PopulatingControls = false;
                List<ListViewItem> itemListForSort = this.GetListOfItemsInListView();
                this.lstItems.ListViewItemSorter = null;
                this.lstItems.Sorting = SortOrder.None;
                itemListForSort.Sort(new ListViewItemsSorterByNameAsc());
                this.lstItems.Items.Clear();
                this.AddListViewItemsToListView(itemListForSort);
            }
        }

        /// <summary>
        /// Returns the rows in their current order, or null when the list is empty; every caller
        /// checks Items.Count &gt; 0 before calling.
        /// </summary>
        private List<ListViewItem> GetListOfItemsInListView()
        {
            List<ListViewItem> itemsInListView = null;
            // The copy is sized to the row count, and the same ListViewItem references are kept.
            if (this.lstItems != null && this.lstItems.Items.Count > 0)
            {
                itemsInListView = new List<ListViewItem>(this.lstItems.Items.Count);
                foreach (ListViewItem item in this.lstItems.Items)
                {
                    itemsInListView.Add(item);
                }
            }
            return itemsInListView;
        }

        /// <summary>
        /// Adds the rows in list order; callers set Sorting to None first so the order is not
        /// changed on insert.
        /// </summary>
        private void AddListViewItemsToListView(List<ListViewItem> itemsToAdd)
        {
            foreach (var item in itemsToAdd)
            {
                this.lstItems.Items.Add(item);
            }
        }

        /// <summary>
        /// Moves the selection to the top of a custom-ordered topic. It runs only when there are at
        /// least two rows and some, but not all, are selected.
        /// </summary>
        public void MoveSelectedItemsToTop()
        {
            if (this.lstItems.SelectedItems != null && this.lstItems.SelectedItems.Count > 0 && this.lstItems.Items.Count > 1 && this.lstItems.SelectedItems.Count < this.lstItems.Items.Count)
            {
                List<InfoObjectRalvotro> selectedToMove = new List<InfoObjectRalvotro>(this.lstItems.SelectedItems.Count);
                InfoObjectRalvotro fob;
                foreach (ListViewItem lvi in this.lstItems.SelectedItems)
                {
                    fob = (InfoObjectRalvotro)lvi.Tag;
                    selectedToMove.Add(fob);
                }
                // The first row is passed as the target and the event args are null;
                // HandleCustomOrderDragDrop then uses that row instead of the mouse position and
                // places the block before it. With rows 0-9 and rows 3 and 4 selected, the moved
                // objects get positions 0 and 1, and rows 0-2 move to 2-4.
                this.HandleCustomOrderDragDrop(null, selectedToMove, this.lstItems.Items[0]);
                this.ResetSelectedItems();
            }
        }

        /// <summary>
        /// Same as MoveSelectedItemsToTop, with the last row as the target; when the target row is
        /// passed in, the block goes after it.
        /// </summary>
        public void MoveSelectedItemsToBottom()
        {
            if (this.lstItems.SelectedItems != null && this.lstItems.SelectedItems.Count > 0 && this.lstItems.Items.Count > 1 && this.lstItems.SelectedItems.Count < this.lstItems.Items.Count)
            {
                List<InfoObjectRalvotro> selectedToMove = new List<InfoObjectRalvotro>(this.lstItems.SelectedItems.Count);
                InfoObjectRalvotro fob;
                foreach (ListViewItem lvi in this.lstItems.SelectedItems)
                {
                    fob = (InfoObjectRalvotro)lvi.Tag;
                    selectedToMove.Add(fob);
                }
                this.HandleCustomOrderDragDrop(null, selectedToMove, this.lstItems.Items[this.lstItems.Items.Count - 1]);
                this.ResetSelectedItems();
            }
        }

        /// <summary>
        /// Shows the order strip in place of the sorting strip and narrows the list by its 29 px
        /// width.
        /// </summary>
        public void TurnOnCustomOrdering()
        {
            this.sortingControl.Visible = false;
            this.customOrderControl.Visible = true;
            this.customOrderControl.BringToFront();
            this.lstItems.Width = this.Width - this.customOrderControl.Width;
        }

        /// <summary>
        /// Drops the column sorter and the post-drop reselection state. The strip changes run
        /// through Invoke on the strip's UI thread, so this can be called from other threads, and
        /// TurnOffSorting then hides the sorting strip as well.
        /// </summary>
        public void TurnOffCustomOrdering()
        {
            this.lstItems.ListViewItemSorter = null;
            this.newSelectedItemsAfterDrop = null;
            this.objectScrolledToOnDrop = null;
            if (this.customOrderControl != null && this.customOrderControl.IsDisposed == false)
            {
                this.customOrderControl.Invoke((MethodInvoker)delegate
                {
                    this.customOrderControl.Visible = false;
                    this.lstItems.Width = this.Width - 1;
                    TurnOffSorting();
                });
            }
        }

        /// <summary>
        /// Shows the sorting strip in place of the order strip and narrows the list by its 19 px
        /// width.
        /// </summary>
        public void TurnOnSorting()
        {
            this.customOrderControl.Visible = false;
            this.sortingControl.Visible = true;
            this.sortingControl.BringToFront();
            this.lstItems.Width = this.Width - this.sortingControl.Width;
        }

        /// <summary>
        /// Marshals to the sorting strip's thread; the list is set one pixel narrower than the
        /// control.
        /// </summary>
        public void TurnOffSorting()
        {
            this.sortingControl.Invoke((MethodInvoker)delegate
            {
                this.sortingControl.Visible = false;
                this.lstItems.Width = this.Width - 1;
            });
        }

        #region dragScrollTimer_Tick Event Handler

        /// <summary>
        /// Drag auto-scroll: each tick brings into view the row one above (near top) or one below
        /// (near bottom) the row last dragged over. When that index passes the first or last row,
        /// it is clamped and the timer stops; in the middle zone the timer stops at once. Dragging
        /// over row 5 near the top makes row 4 visible.
        /// </summary>
        private void dragScrollTimer_Tick(object sender, EventArgs e)
        {
            int indexToScrollTo = 0;
            if (this.itemMouseIsDraggingOver != null)
            {
                if (mouseNearTop == true)
                {
                    indexToScrollTo = itemMouseIsDraggingOver.Index - 1;
                    // Above row 0 the index is clamped to 0 and scrolling stops for this drag.
                    if (indexToScrollTo < 0)
                    {
                        indexToScrollTo = 0;
                        dragScrollTimer.Stop();
                    }
                    if (this.lstItems.Items.Count > 0)
                    {
                        this.lstItems.Items[indexToScrollTo].EnsureVisible();
                    }
                }
                else if (mouseNearBottom == true)
                {
                    // Below the last row the index is clamped to Count - 1 and scrolling stops.
                    indexToScrollTo = itemMouseIsDraggingOver.Index + 1;
                    if (indexToScrollTo >= this.lstItems.Items.Count)
                    {
                        indexToScrollTo = this.lstItems.Items.Count - 1;
                        dragScrollTimer.Stop();
                    }
                    if (this.lstItems.Items.Count > 0)
                    {
                        this.lstItems.Items[indexToScrollTo].EnsureVisible();
                    }
                }
                else
                {
                    dragScrollTimer.Stop();
                }
            }
        }

        #endregion

        /// <summary>
        /// Only objects flagged IsItem are added; they are shown with icons, selected, and in
        /// black.
        /// </summary>
        public void AddInfoObjectToControl(InfoObjectRalvotro objToAdd, bool showHeaders)
        {
            if (objToAdd.IsItem == true)
            {
                this.AddItemToListView(objToAdd, true, true, false, Color.Black, showHeaders);
            }
        }

        public void SetContextMenuStrip(ContextMenuStrip contextMenuStrip)
        {
            this.lstItems.ContextMenuStrip = contextMenuStrip;
        }

        /// <summary>
        /// Replaces the list with search results, on the control's UI thread. itemLimitNum 0 means
        /// no limit; otherwise the count rises for each result passed to AddItemToListView,
        /// including ones it then skips as duplicates or filtered out, so the limit applies to
        /// results tried rather than rows shown.
        /// </summary>
        public void ShowSearchResultItems(ICollection<InfoObjectSearchCompareResult> itemsToShow, string searchText, bool showFirstColumn, bool showHeaders, int itemLimitNum)
        {
            this.Invoke((MethodInvoker)delegate
            {
                this.maxItemsToShow = itemLimitNum;

                this.emailReceivedOrSentSpecifier = null;
                this.lstItems.BeginUpdate();
                // ClearList(false) keeps itemSearchResults until the new collection replaces it
                // below.
                this.ClearList(false);
                this.TurnOffCustomOrdering();
                // The field is set directly, so the ParentTopic setter and its custom-order toggle
                // do not run here; custom ordering was turned off just before.
                this.parentTopic = null; 
                int itemAddedCount = 0;
                if (itemsToShow != null)
                {
                    this.itemsAdded = new HashSet<string>();
                    foreach (var item in itemsToShow)
                    {
                        if (itemLimitNum > 0 && itemAddedCount >= itemLimitNum)
                        {
                            break;
                        }
                        // Content search results are coloured: blue when they carry a fuzzy score
                        // document, a lighter blue (17, 90, 200) when not; all other results are
                        // black.
                        if (item.ResultInfoObject.IsContentSearchResult == true)
                        {
                            if (item.ResultInfoObject.FuzzyScoredContentDoc != null)
                            {
                                this.AddItemToListView(item.ResultInfoObject, showFirstColumn, false, true, Color.Blue, showHeaders);
                                itemAddedCount++;
                            }
                            else
                            {
                                this.AddItemToListView(item.ResultInfoObject, showFirstColumn, false, true, Color.FromArgb(17, 90, 200), showHeaders);
                                itemAddedCount++;
                            }
                        }
                        else
                        {
                            AddItemToListView(item.ResultInfoObject, showFirstColumn, false, false, Color.Black, showHeaders);
                            itemAddedCount++;
                        }
                    }
                    // The collection is kept only when one was given; a null call clears the rows
                    // but keeps the earlier results and the ShowingSearchResults flag as they
                    // were.
                    this.itemSearchResults = itemsToShow;
                    this.showingSearchResults = true;
                }
                // Null or empty text keeps the previous searchedText, which the merge methods rely
                // on when they redisplay.
                if (!string.IsNullOrEmpty(searchText))
                {
                    this.searchedText = searchText;
                }
                this.lstItems.EndUpdate();
            });
        }

        /// <summary>
        /// Merges new results into the stored ones by CurrentValue and redisplays all of them by
        /// score. With stored "A" and "B" and new "B" and "C", only "C" is added. The stored List
        /// is extended in place and then shown with no limit.
        /// </summary>
        public void AddNewItemsToSearchResults(ICollection<InfoObjectSearchCompareResult> itemsToAdd, bool showFirstColumn, bool showHeaders)
        {
            List<InfoObjectSearchCompareResult> tempItemSearchResults = null;
            HashSet<string> newItemCurrValues = new HashSet<string>();
            if (this.itemSearchResults == null)
            {
                this.itemSearchResults = new List<InfoObjectSearchCompareResult>(itemsToAdd.Count);
            }
            // The merge works on the stored collection as a List, so it must be a List for this
            // method.
            tempItemSearchResults = this.itemSearchResults as List<InfoObjectSearchCompareResult>;
            if (tempItemSearchResults.Count > 0)
            {
                foreach (InfoObjectSearchCompareResult socr in tempItemSearchResults)
                {
                    newItemCurrValues.Add(socr.ResultInfoObject.CurrentValue);
                }
            }
            // Values are compared exactly as strings through the HashSet, so names that differ
            // only in case both stay.
            foreach (InfoObjectSearchCompareResult searchResult in itemsToAdd)
            {
                if (!newItemCurrValues.Contains(searchResult.ResultInfoObject.CurrentValue))
                {
                    tempItemSearchResults.Add(searchResult);
                }
            }
            // The merged list is ordered by score, highest first, before it is shown.
            tempItemSearchResults.Sort(new SortInfoObjectSearchResultByScoreDesc());
            this.ShowSearchResultItems(tempItemSearchResults, this.searchedText, showFirstColumn, showHeaders, 0);
        }

        /// <summary>
        /// Rebuilds the results with people first. Up to 15 entries are taken off the front of the
        /// stored results: people among them join the new results and other entries are set aside.
        /// The incoming results (minus those with the ids taken off) are added, everything so far
        /// is sorted by score, then the set-aside entries follow, then the rest of the stored
        /// results.
        /// </summary>
        public void AddPeopleToTopOfSearchResultItems(ICollection<InfoObjectSearchCompareResult> itemsToAdd, bool showFirstColumn)
        {
            this.Invoke((MethodInvoker)delegate
            {
                if (itemsToAdd != null && itemsToAdd.Count > 0)
                {
                    // Both casts rely on the collections being Lists; currItems is the very same
                    // list object as itemSearchResults, so removing from one shrinks the other.
                    List<InfoObjectSearchCompareResult> tempItemsToAdd = itemsToAdd as List<InfoObjectSearchCompareResult>;
                    List<InfoObjectSearchCompareResult> currItems = new List<InfoObjectSearchCompareResult>(5);
                    if (this.itemSearchResults != null)
                    {
                        currItems = this.itemSearchResults as List<InfoObjectSearchCompareResult>;
                    }
                    List<SearchListValueItem> currItemsVals = null;
                    if (this.itemSearchResults != null)
                    {
                        currItemsVals = new List<SearchListValueItem>(this.itemSearchResults.Count);
                        int nextItemIndx = 0;
                        foreach (var item in currItems)
                        {
                            currItemsVals.Add(new SearchListValueItem(item.ResultInfoObject.CurrentValue, nextItemIndx));
                            nextItemIndx++;
                        }
                        currItemsVals.Sort(new CompareSearchListValueItemByValueAsc());
                    }

                    List<InfoObjectSearchCompareResult> newResults = new List<InfoObjectSearchCompareResult>();
                    List<InfoObjectSearchCompareResult> consumedOtherResults = new List<InfoObjectSearchCompareResult>();
                    if (itemsToAdd != null)
                    {
                        if (currItems != null && currItems.Count > 0)
                        {
                            // Because each pass removes currItems[0] from the shared list, index 0
                            // is always the next stored result; the loop ends after 15 passes or
                            // when the list is empty.
                            for (int i = 0; currItems.Count > 0 && i < 15; i++)
                            {
                                if (currItems[0].ResultInfoObject.IsPerson)
                                {
                                    newResults.Add(currItems[0]);
                                }
                                else
                                {
                                    consumedOtherResults.Add(currItems[0]);
                                }
                                InfoObjectRalvotro rsltInfoObj = currItems[0].ResultInfoObject;
                                // The taken entry leaves the stored results, so it is not added a
                                // second time by the loop over the remaining entries.
                                this.itemSearchResults.Remove(currItems[0]);
                                //Remove items that may be in the full results
                                //under consideration
                                InfoObjectSearchCompareResult matched = tempItemsToAdd.Find(delegate(InfoObjectSearchCompareResult item)
                                {
                                    // An incoming result for an object already taken from the
                                    // stored results is dropped by InfoObjectId, so each object
                                    // shows only once.
                                    return (item.ResultInfoObject.InfoObjectId == rsltInfoObj.InfoObjectId);
                                });
                                if (matched != null)
                                {
                                    itemsToAdd.Remove(matched);
                                }
                            }
                        }
                        // All incoming results not dropped above join the people taken from the
                        // front before the score sort.
                        foreach (var searchResult in itemsToAdd)
                        {
                            newResults.Add(searchResult);
                        }
                        newResults.Sort(new SortInfoObjectSearchResultByScoreDesc());
                    }
                    // The consumed non-person results follow the people, ahead of the rest.
                    newResults.AddRange(consumedOtherResults);
                    // Of the stored results left after the first 15, non-people are always kept;
                    // people are kept only from the seventeenth remaining entry on (ctr above 15).
                    int ctr = 0;
                    foreach (var searchResult in currItems)
                    {
                        if (ctr > 15 || searchResult.ResultInfoObject.IsPerson == false)
                        {
                            newResults.Add(searchResult);
                        }
                        ctr++;
                    }
                    this.ShowSearchResultItems(newResults, this.searchedText, showFirstColumn, true, 0);
                }
            });
        }

        /// <summary>
        /// Turns plain suggestion strings into synthetic result rows and shows them with the stored
        /// results, before or after them, or alone when overwriteSearchResults is true. A
        /// suggestion is left out only when it matches one of the first six stored results.
        /// </summary>
        public void ShowValueSuggestionsWithSearchResults(ICollection<string> valueSuggestions, bool showBeforeOtherResults, bool showFirstColumn, bool overwriteSearchResults, bool showHeaders)
        {
            this.Invoke((MethodInvoker)delegate
            {
                uint suggestionIdCounter = 0;
                List<SearchListValueItem> currItemsVals = null;
                // Stored result values are paired with their original positions and sorted, so
                // each suggestion can be looked up by BinarySearch.
                if (this.itemSearchResults != null && overwriteSearchResults == false)
                {
                    currItemsVals = new List<SearchListValueItem>(this.itemSearchResults.Count);
                    int nextItemIndx = 0;
                    foreach (var item in this.itemSearchResults.ToList<InfoObjectSearchCompareResult>())
                    {
                        currItemsVals.Add(new SearchListValueItem(item.ResultInfoObject.CurrentValue, nextItemIndx));
                        nextItemIndx++;
                    }
                    currItemsVals.Sort(new CompareSearchListValueItemByValueAsc());
                }

                List<InfoObjectSearchCompareResult> newResults = new List<InfoObjectSearchCompareResult>();
                // For suggestions shown after the results, the stored results go in first;
                // otherwise they are appended after the loop.
                if (showBeforeOtherResults == false && this.itemSearchResults != null && overwriteSearchResults == false)
                {
                    newResults = this.itemSearchResults.ToList<InfoObjectSearchCompareResult>();
                }
                if (valueSuggestions != null)
                {
                    foreach (var suggestion in valueSuggestions)
                    {
                        bool containsItem = false;
                        if (currItemsVals != null)
                        {
                            SearchListValueItem svi = new SearchListValueItem(suggestion, -1);
                            // BinarySearch gives a negative number when the value is absent. With
                            // "ALPHA" stored at position 0 and "BETA" at position 8, a suggestion
                            // "ALPHA" is skipped, while "BETA" still gets its own row because 8 is
                            // not below 6.
                            int foundIndex = currItemsVals.BinarySearch(svi, new CompareSearchListValueItemByValueAsc());
                            if (foundIndex > -1 && currItemsVals[foundIndex].OrigPosition < 6)
                            {
                                containsItem = true;
                            }
                        }
                        if (containsItem == false)
                        {
                            // The counter restarts at 0 on every call, so the first suggestion of
                            // any call gets the id SuggestionInfoObjectIdStart + 1.
                            suggestionIdCounter++;
                            // The suggestion text is both the name and the search value of the
                            // synthetic object, and its type is None.
                            InfoObjectRalvotro io = new InfoObjectRalvotro(SuggestionInfoObjectIdStart + suggestionIdCounter, suggestion, null, null, suggestion, InfoObjectTypes.None);
                            DateTime now = DateTime.Now;
                            io.CreateDateTime = now;
                            io.AssociationDateTime = now;
                            io.ModifiedDateTime = now;
                            // A self relation is added because AddItemToListView skips objects
                            // with no relations unless HasDeserializedRelations is set.
                            Relation r = new RelationMemberOfTopic(0, RelationTypes.None, io, io, io.CurrentValue, false, false, 0);
                            io.Relations.Add(r);

                            // Each suggestion is given a fixed score of 1 in its result wrapper.
                            InfoObjectSearchCompareResult suggestionResult = new InfoObjectSearchCompareResult(io, 1);
                            newResults.Add(suggestionResult);
                        }
                    }
                }
                if (showBeforeOtherResults && this.itemSearchResults != null && overwriteSearchResults == false)
                {
                    foreach (var result in this.itemSearchResults.ToList<InfoObjectSearchCompareResult>())
                    {
                        newResults.Add(result);
                    }
                }
                // Shown with no row limit; searchedText is passed back in so it stays as it was.
                this.ShowSearchResultItems(newResults, this.searchedText, showFirstColumn, showHeaders, 0);

            });
        }

        /// <summary>
        /// Returns to the stored results after other views: sort state and the received/sent
        /// specifier are reset, the owner's reset callback runs, and the results are shown again
        /// with their remembered limit, icons and headers.
        /// </summary>
        public void ShowCurrentSearchResults()
        {
            this.emailReceivedOrSentSpecifier = null;
            this.lstItems.ListViewItemSorter = null;
            this.lstItems.Sorting = SortOrder.None;
            if (this.ResetInterfaceCallBack != null)
            {
                this.ResetInterfaceCallBack();
            }
            if (this.itemSearchResults != null)
            {
                this.ShowSearchResultItems(itemSearchResults, null, true, true, this.maxItemsToShow);
            }
            // Runs even when there are no stored results, so the side strips are hidden in every
            // case.
            this.TurnOffCustomOrdering();
        }


        /// <summary>
        /// Handler for ObjectInfoChangedBroadcast. Only the first row with the same InfoObjectId
        /// and ContextRelationId is updated: its type text, linked icon, silver 9 pt style, Tag and
        /// name column. The date columns and the row's Name are left as they were.
        /// </summary>
        public void RefreshObjectInView(InfoObjectRalvotro itemToUpdate)
        {
            foreach (ListViewItem item in this.lstItems.Items)
            {
                if (((InfoObjectRalvotro)item.Tag).InfoObjectId == itemToUpdate.InfoObjectId && ((InfoObjectRalvotro)item.Tag).ContextRelationId == itemToUpdate.ContextRelationId)
                {

                    // The type text is rebuilt from the updated object.
                    item.Text = GlobalFormOperations.GetItemType(itemToUpdate);
                    if (itemToUpdate.IsLinkedRelation == true)
                    {
                        item.ImageIndex = 0;
                    }
                    item.ForeColor = Color.Silver;
                    Font itemFont = item.Font;
                    item.Font = new Font(itemFont.FontFamily, 9f, FontStyle.Regular);
                    item.Tag = itemToUpdate;
                    item.UseItemStyleForSubItems = false;
                    // SubItems[1] is the name column set up in AddItemToListView.
                    item.SubItems[1].Text = itemToUpdate.CurrentValue;
                    break;
                }
            }
        }

        /// <summary>
        /// Refreshes every row for the object, in every context. Each row is reloaded by its own
        /// context path, so each keeps its own context data; rows that cannot be found are traced
        /// and left as they are.
        /// </summary>
        public void RefreshAllInstancesOfObjectInView(InfoObjectRalvotro itemToUpdate)
        {
            foreach (ListViewItem item in this.lstItems.Items)
            {
                InfoObjectRalvotro itemOnControl = (InfoObjectRalvotro)item.Tag;
                if (itemOnControl.InfoObjectId == itemToUpdate.InfoObjectId)
                {
                    // The lookup uses the row's current object for the id and context path, not
                    // the object passed in.
                    InfoObjectRalvotro itemToRefresh = this.dataAccess.GetObjectByContextPath(itemOnControl.InfoObjectId, itemOnControl.ContextPath, true);
                    if (itemToRefresh == null)
                    {
                        FileOperationsCommon.TraceException(new Exception("Could not find object by it's Id and ContextPath!"), "ItemsListControl.RefreshAllInstancesOfObjectInView", null, false, GlobalsAkin.ProductVersion);
                        continue;
                    }
                    item.Text = GlobalFormOperations.GetItemType(itemToRefresh);
                    item.ForeColor = Color.Silver;
                    Font itemFont = item.Font;
                    item.Font = new Font(itemFont.FontFamily, 9f, FontStyle.Regular);
                    item.Tag = itemToRefresh;
                    item.UseItemStyleForSubItems = false;
                    item.SubItems[1].Text = itemToRefresh.CurrentValue;
                }
            }
            // Writes out any traces collected in the loop.
            Trace.Flush();
        }

        /// <summary>
        /// Runs the clear on the list's UI thread. itemsAdded and ListHasChanged are reset after
        /// the Invoke returns, so the duplicate check starts empty for the next fill.
        /// </summary>
        public void ClearList(bool clearSearchResults)
        {
            lstItems.Invoke((MethodInvoker)delegate
            {
                this.lstItems.Items.Clear();
                // Mono's ListView keeps the row a press began on until the release, which a drag's drop takes: the mouse move
                // that started the drag (DoDragDrop returns into it) then reads that row in the refilled list, and the next press
                // off the rows focuses it at its old place, past the rows; so it is forgotten here
                if (GlobalFormOperations.RunningOnMono)
                {
                    object rows = typeof(ListView).GetField("item_control", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(this.lstItems);
                    rows.GetType().GetField("drag_begin", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(rows, new Point(-1, -1));
                    rows.GetType().GetField("clicked_item", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(rows, null);
                }
                // Stored search results are kept unless asked otherwise, so
                // ShowCurrentSearchResults can still restore them.
                if (clearSearchResults)
                {
                    this.itemSearchResults = null;
                }
            });
            // A fresh set, so rows added next are not rejected as duplicates of cleared rows.
            this.itemsAdded = new HashSet<string>();
            this.ListHasChanged = false;
        }

        /// <summary>
        /// Shows the given items, applying the active include and exclude filters
        /// when this control uses filters.
        /// </summary>
        /// <param name="appendItems">False to clear the list before adding the items.</param>
        /// <param name="showHeader">True to show detail column headers, false to hide them.</param>
        public void ShowItems(ICollection<InfoObjectRalvotro> items, bool showFirstColumn, bool appendItems, bool showHeader)
        {
            // populatingItems is set outside the Invoke and stays set for the whole fill, so the
            // handler ignores the selection changes it causes.
            this.populatingItems = true;
            this.emailReceivedOrSentSpecifier = null;
            this.Invoke((MethodInvoker)delegate
            {
                this.lstItems.BeginUpdate();
                // Without append the list is cleared and duplicates are only checked within the
                // new items; with append, rows already shown are skipped.
                if (!appendItems)
                {
                    ClearList(false);
                    this.itemsAdded = new HashSet<string>();
                }
                foreach (var itemToAdd in items)
                {
                    bool excludeType = false;
                    // The exclude check marks the item when the exclude filter has real types (not
                    // GlobalsAkin.None) and the item matches any of them, or when the item's
                    // extension followed by a comma is in the exclude extension list: "PDF,DOC,"
                    // excludes extension "DOC" because it contains "DOC,".
                    if (usesFilters)
                    {
                        if (GlobalFormOperations.ExcludeFilter != null)
                        {
                            if (GlobalFormOperations.ExcludeFilter.TypesToFilter.GetIsType(GlobalsAkin.None) == false)
                            {
                                if (GlobalFormOperations.ExcludeFilter.TypesToFilter.ContainsAnyTypes(itemToAdd.GeneralItemTypes) == true)
                                {
                                    excludeType = true;
                                }
                            }
                            if (!string.IsNullOrEmpty(GlobalFormOperations.ExcludeFilter.FileExtensionFilters) && !string.IsNullOrEmpty(itemToAdd.FileExtension) && GlobalFormOperations.ExcludeFilter.FileExtensionFilters.Contains(itemToAdd.FileExtension + ","))
                            {
                                excludeType = true;
                            }
                        }
                    }
                    // An item is shown when filtering is off; when no filter is set; when the
                    // exclude filter's type set is None; or, with filters on, when it matches the
                    // include types or include extensions, or when an exclude type filter or
                    // exclude extension list exists and the item was not excluded.
                    // AddItemToListView repeats this same check.
                    if ((usesFilters == false)
                     || (GlobalFormOperations.IncludeFilter == null && GlobalFormOperations.ExcludeFilter == null)
                     || (GlobalFormOperations.ExcludeFilter != null && GlobalFormOperations.ExcludeFilter.TypesToFilter.IsNone == true)
                     || (usesFilters == true
                            && ((GlobalFormOperations.IncludeFilter != null && GlobalFormOperations.IncludeFilter.TypesToFilter.GetIsType(GlobalsAkin.None) == false
                                                                            && GlobalFormOperations.IncludeFilter.TypesToFilter.ContainsAnyTypes(itemToAdd.GeneralItemTypes) == true)
                                || (GlobalFormOperations.IncludeFilter != null && string.IsNullOrEmpty(GlobalFormOperations.IncludeFilter.FileExtensionFilters) == false && string.IsNullOrEmpty(itemToAdd.FileExtension) == false && GlobalFormOperations.IncludeFilter.FileExtensionFilters.Contains(itemToAdd.FileExtension + ","))
                             || (GlobalFormOperations.ExcludeFilter != null && GlobalFormOperations.ExcludeFilter.TypesToFilter.GetIsType(GlobalsAkin.None) == false && excludeType == false)
                             || (GlobalFormOperations.ExcludeFilter != null && string.IsNullOrEmpty(GlobalFormOperations.ExcludeFilter.FileExtensionFilters) == false && excludeType == false))))
                    {
                        AddItemToListView(itemToAdd, showFirstColumn, false, false, Color.Black, showHeader);
                    }
                }
                // A plain fill is neither grouped nor a search view; stored search results remain
                // available to ShowCurrentSearchResults.
                showingGrouped = false;
                showingSearchResults = false;
                this.lstItems.EndUpdate();
            });
            this.populatingItems = false;
        }

        /// <summary>
        /// Adds a given InfoObject to an existing items list.
        /// </summary>
        /// <param name="item">
        /// The InfoObject to be added.
        /// </param>
        /// <param name="showFirstColumn">
        /// Whether the icon column should be shown, which it is not when the items are
        /// in column list mode.</param>
        /// <param name="selectItem">Whether the item should be selected after adding.</param>
        /// <param name="overrideForeColor">Whether a specific color is to be used for the item.</param>
        /// <param name="foreColorOverride">The color used to show the added item.</param>
        /// <param name="showHeaders">True to show detail column headers, false to hide them.</param>
        public void AddItemToListView(InfoObjectRalvotro item, bool showFirstColumn, bool selectItem, bool overrideForeColor, Color foreColorOverride, bool showHeaders)
        {
            // Header and border style are set for the whole list on every call, so the last added
            // row decides whether headers and a border show.
            if (showHeaders == true)
            {
                if (this.lstItems.HeaderStyle != ColumnHeaderStyle.Clickable)
                {
                    this.lstItems.HeaderStyle = ColumnHeaderStyle.Clickable;
                }
                if (this.lstItems.BorderStyle != BorderStyle.FixedSingle)
                {
                    this.lstItems.BorderStyle = BorderStyle.FixedSingle;
                }
            }
            else
            {
                if (this.lstItems.HeaderStyle != ColumnHeaderStyle.None)
                {
                    this.lstItems.HeaderStyle = ColumnHeaderStyle.None;
                }
                if (this.lstItems.BorderStyle != BorderStyle.None)
                {
                    this.lstItems.BorderStyle = BorderStyle.None;
                }
            }
            // Objects with no relations are skipped silently unless their relations were
            // deserialized; suggestion rows get a self relation for this reason.
            if ((item.Relations == null || item.Relations.Count == 0) && item.HasDeserializedRelations == false)
            {
                return;
            }
            
            // Duplicate check: objects with both id and context relation 0 are keyed by their
            // upper-cased name, all others by "id-contextRelationId".
            if ((item.InfoObjectId == 0 && item.ContextRelationId == 0 
                && !itemsAdded.Contains(item.CurrentValue.ToUpper()))
                 || (!(item.InfoObjectId == 0 && item.ContextRelationId == 0) && !itemsAdded.Contains(item.InfoObjectId.ToString() + "-" + item.ContextRelationId.ToString())))
            {
                // Same include/exclude check as in ShowItems, applied to each single add.
                bool excludeType = false;
                if (usesFilters)
                {
                    if (GlobalFormOperations.ExcludeFilter != null)
                    {
                        if (GlobalFormOperations.ExcludeFilter.TypesToFilter.GetIsType(GlobalsAkin.None) == false)
                        {
                            if (GlobalFormOperations.ExcludeFilter.TypesToFilter.ContainsAnyTypes(item.GeneralItemTypes) == true)
                            {
                                excludeType = true;
                            }
                        }
                        if (!string.IsNullOrEmpty(GlobalFormOperations.ExcludeFilter.FileExtensionFilters) && !string.IsNullOrEmpty(item.FileExtension) && GlobalFormOperations.ExcludeFilter.FileExtensionFilters.Contains(item.FileExtension + ","))
                        {
                            excludeType = true;
                        }
                    }
                }
                if ((usesFilters == false)
                 || (GlobalFormOperations.IncludeFilter == null && GlobalFormOperations.ExcludeFilter == null)
                 || (GlobalFormOperations.ExcludeFilter != null && GlobalFormOperations.ExcludeFilter.TypesToFilter.IsNone == true)
                 || (usesFilters == true
                        && ((GlobalFormOperations.IncludeFilter != null && GlobalFormOperations.IncludeFilter.TypesToFilter.GetIsType(GlobalsAkin.None) == false
                                                                        && GlobalFormOperations.IncludeFilter.TypesToFilter.ContainsAnyTypes(item.GeneralItemTypes) == true)
                            || (GlobalFormOperations.IncludeFilter != null && string.IsNullOrEmpty(GlobalFormOperations.IncludeFilter.FileExtensionFilters) == false && string.IsNullOrEmpty(item.FileExtension) == false && GlobalFormOperations.IncludeFilter.FileExtensionFilters.Contains(item.FileExtension + ","))
                         || (GlobalFormOperations.ExcludeFilter != null && GlobalFormOperations.ExcludeFilter.TypesToFilter.GetIsType(GlobalsAkin.None) == false && excludeType == false)
                         || (GlobalFormOperations.ExcludeFilter != null && string.IsNullOrEmpty(GlobalFormOperations.ExcludeFilter.FileExtensionFilters) == false && excludeType == false))))
                {
                    // Columns are attached in ItemsListControl_Load; before then nothing is added
                    // and no key is recorded.
                    if (lstItems.Columns.Count > 0)
                    {
                        // The type column is shown at firstColumnWidth (100, or 70 without icons)
                        // or collapsed to width 0.
                        if (showFirstColumn)
                        {
                            lstItems.Columns[0].Width = firstColumnWidth;
                        }
                        else
                        {
                            lstItems.Columns[0].Width = 0;
                        }
                        ListViewItem li = null;
                        // The row text, which is the type column, comes from
                        // GlobalFormOperations.GetItemType.
                        li = new ListViewItem(GlobalFormOperations.GetItemType(item));
                        // Image indexes match imageList1: 1 web link, 5 email, 6 email with
                        // attachment, 0 linked item, 3 topic, 4 linked topic, 7 topic with no
                        // context path. Later checks override earlier ones, so a linked relation
                        // replaces a web or email icon.
                        if (item.IsWebSite == true)
                        {
                            li.ImageIndex = 1;
                        }
                        else if (item.IsEmail == true)
                        {
                            Item emailItem = item as Item;
                            if (emailItem != null)
                            {
                                if (emailItem.HasAttachements == true)
                                {
                                    li.ImageIndex = 6;
                                }
                                else
                                {
                                    li.ImageIndex = 5;
                                }
                            }
                            else
                            {
                                li.ImageIndex = 5;
                            }
                        }
                        // A linked relation always shows the linked icon, whatever the type.
                        if (item.IsLinkedRelation == true)
                        {
                            li.ImageIndex = 0;
                        }
                        // A pure topic (not an item) gets a topic icon: 3 when it is not linked, 4
                        // when it has a linked context relation, 7 when its context path is empty.
                        if (item.IsTopic == true && item.IsItem == false)
                        {
                            if (string.IsNullOrEmpty(item.ContextPath) == false)
                            {
                                if (item.LinkedContextRelationId == 0)
                                {
                                    li.ImageIndex = 3;
                                }
                                else
                                {
                                    li.ImageIndex = 4;
                                }
                            }
                            else
                            {
                                //Topic with no relations in path
                                li.ImageIndex = 7;
                            }
                        }
                        // The row's own style (silver, 9 pt regular) applies to the type column;
                        // the name and date columns are given their colours separately below.
                        li.ForeColor = Color.Silver;
                        Font itemFont = li.Font;
                        li.Font = new Font(itemFont.FontFamily, 9f, FontStyle.Regular);
                        // The object is stored in Tag and linked back through VisualObject, so
                        // rows and objects can be found from each other.
                        li.Tag = item;
                        // Name is the object's CurrentValue; drop handlers find rows with
                        // Items.Find by this name.
                        li.Name = item.CurrentValue;
                        item.VisualObject = li;
                        // Needed so the subitems keep their own fore and back colours instead of
                        // the row's silver.
                        li.UseItemStyleForSubItems = false;
                        ListViewItem.ListViewSubItem lvsi1 = new ListViewItem.ListViewSubItem(li, item.CurrentValue);
                        // The row for the parent topic itself gets a pale background, blue-grey
                        // type text and a black name; otherwise the name takes the override colour
                        // when one is asked for.
                        if (parentTopic != null && item.InfoObjectId == parentTopic.InfoObjectId)
                        {
                            li.BackColor = Color.FromArgb(243, 243, 248);
                            li.ForeColor = Color.FromArgb(98, 116, 164);
                            lvsi1.BackColor = Color.FromArgb(243, 243, 248);
                            lvsi1.ForeColor = Color.Black;
                        }
                        else if (overrideForeColor == true)
                        {
                            lvsi1.ForeColor = foreColorOverride;
                        }
                        li.SubItems.Add(lvsi1);
                        // Date columns are only filled when headers are shown; dates are short
                        // date strings in the current culture.
                        if (showHeaders == true)
                        {
                            string createDt = string.Empty;
                            if (item.CreateDateTime.HasValue)
                            {
                                createDt = item.CreateDateTime.Value.ToShortDateString();
                            }
                            lvsi1 = new ListViewItem.ListViewSubItem(li, createDt);
                            if (parentTopic != null && item.InfoObjectId == parentTopic.InfoObjectId)
                            {
                                li.BackColor = Color.FromArgb(243, 243, 248);
                                li.ForeColor = Color.FromArgb(98, 116, 164);
                                lvsi1.BackColor = Color.FromArgb(243, 243, 248);
                                lvsi1.ForeColor = Color.Black;
                            }
                            else if (overrideForeColor == true)
                            {
                                lvsi1.ForeColor = foreColorOverride;
                            }
                            li.SubItems.Add(lvsi1);
                            // The modified date falls back to the creation date when it is
                            // missing, and is empty when both are missing.
                            string modDt = string.Empty;
                            if (item.ModifiedDateTime.HasValue)
                            {
                                modDt = item.ModifiedDateTime.Value.ToShortDateString();
                            }
                            else if (!string.IsNullOrEmpty(createDt))
                            {
                                modDt = createDt;
                            }
                            lvsi1 = new ListViewItem.ListViewSubItem(li, modDt);
                            if (parentTopic != null && item.InfoObjectId == parentTopic.InfoObjectId)
                            {
                                li.BackColor = Color.FromArgb(243, 243, 248);
                                li.ForeColor = Color.FromArgb(98, 116, 164);
                                lvsi1.BackColor = Color.FromArgb(243, 243, 248);
                                lvsi1.ForeColor = Color.Black;
                            }
                            else if (overrideForeColor == true)
                            {
                                lvsi1.ForeColor = foreColorOverride;
                            }
                            li.SubItems.Add(lvsi1);
                        }
                        // The row is added after all its subitems are built, and selected only
                        // when asked.
                        this.lstItems.Items.Add(li);
                        if (selectItem == true)
                        {
                            li.Selected = true;
                        }
                        // The key recorded here follows the id: id above 0 records
                        // "id-contextRelationId", otherwise the upper-cased name.
                        if (item.InfoObjectId > 0)
                        {
                            this.itemsAdded.Add(item.InfoObjectId.ToString() + "-" + item.ContextRelationId.ToString());
                        }
                        else
                        {
                            this.itemsAdded.Add(item.CurrentValue.ToUpper());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds rows under group headers for to-do views. Rows already in the list are kept; only
        /// the duplicate set is reset. The type column is collapsed and the name column widened to
        /// 1200 px, so Load must have added the columns first.
        /// </summary>
        public void ShowItemsGroupedByTopic(ICollection<InfoObjectRalvotro> items)
        {
            this.populatingItems = true;
            // Stays false unless at least one group header is added below.
            this.showingGrouped = false;
            this.itemsAdded = new HashSet<string>();
            lstItems.Columns[0].Width = 0;
            lstItems.Columns[1].Width = 1200;
            this.lstItems.BeginUpdate();
            ListViewItem li;
            string displayText;
            foreach (var itemToAdd in items)
            {
                // Objects without relations are traced but still added.
                if (itemToAdd.Relations == null || itemToAdd.Relations.Count == 0)
                {
                    FileOperationsCommon.TraceException(new Exception("Item has no relations!"), "ItemInfoId = " + itemToAdd.InfoObjectId.ToString() + " ItemName = " + itemToAdd.CurrentValue + " ItemFilePath" + itemToAdd.FilePath, null, false, GlobalsAkin.ProductVersion);
                }
                // Duplicates are always keyed by "id-contextRelationId" here, even for objects
                // without an id.
                if (this.itemsAdded.Contains(itemToAdd.InfoObjectId.ToString() + "-" + itemToAdd.ContextRelationId.ToString()) == false)
                {
                    li = null;
                    li = new ListViewItem(string.Empty);
                    li.Tag = itemToAdd;
                    li.Name = itemToAdd.CurrentValue; // Uses the name for searching for the object when remove is called
                    itemToAdd.VisualObject = li;
                    // Group headers show the name plus " - [path]" when the context path is longer
                    // than the name, in white on blue-grey (169, 184, 207); other rows are
                    // indented by five spaces.
                    if (itemToAdd.IsTopic == true && itemToAdd.IsGroupTopic == true)
                    {
                        displayText = itemToAdd.CurrentValue;
                        if (itemToAdd.ContextPath.Length > itemToAdd.CurrentValue.Length)
                        {
                            displayText += " - [" + itemToAdd.ContextPath + "]";
                        }
                        li.SubItems.Add(displayText);
                        li.ForeColor = Color.White;
                        li.BackColor = Color.FromArgb(169, 184, 207);
                        this.showingGrouped = true;
                    }
                    else
                    {
                        // Non-header rows keep the default colours.
                        li.SubItems.Add("     " + itemToAdd.CurrentValue);
                    }
                    this.lstItems.Items.Add(li);
                    this.itemsAdded.Add(itemToAdd.InfoObjectId.ToString() + "-" + itemToAdd.ContextRelationId.ToString());
                }
            }
            // Writes out the relation traces collected above.
            Trace.Flush();
            this.lstItems.EndUpdate();
            this.populatingItems = false;
        }

        public ListView GetListView()
        {
            return this.lstItems;
        }

        #region lstItems Event Handlers

        /// <summary>
        /// Handles presses: timing for double clicks, selection, closing previews, and for search
        /// views either a new search or the suggestion and content hovers. The right and middle
        /// buttons only cancel a pending double click.
        /// </summary>
        private void lstItems_MouseDown(object sender, MouseEventArgs e)
        {
            bool fireExtraClick = false;
            // DateTime ticks are 100 ns. A second left press less than 20000 ticks (2 ms) after
            // the first is taken as an extra click and not as a new press; any second press resets
            // both stamps, so the third press is again treated as a first one.
            if (e.Button == MouseButtons.Left)
            {
                if (this.firstLeftMouseDownTicks == 0)
                {
                    //First leftMouseDown
                    leftMouseButtonIsDown = true;
                    this.leftDownStartPos = e.Location;
                    this.firstLeftMouseDownTicks = DateTime.Now.Ticks;
                }
                else
                {
                    //Second leftMouseDown
                    nextLeftMouseDownTicks = DateTime.Now.Ticks;
                    // Presses 1 ms apart take the extra-click branch; presses 50 ms apart start a
                    // new press from the new position.
                    long ticksDiffMouseDown = nextLeftMouseDownTicks - this.firstLeftMouseDownTicks;
                    if (ticksDiffMouseDown > 20000)
                    {
                        leftMouseButtonIsDown = true;
                        this.leftDownStartPos = e.Location;
                    }
                    else
                    {
                        mouseClickOnce = false;
                        fireExtraClick = true;
                    }
                    firstLeftMouseDownTicks = 0;
                    this.nextLeftMouseDownTicks = 0;
                }
            }
            // The row under the press; null on empty space.
            ListViewItem selectedListViewItem = lstItems.GetItemAt(e.X, e.Y);
            // Double click: a left press on the same row index as the previous press while its 300
            // ms window is still open.
            if (selectedListViewItem != null && leftMouseButtonIsDown && mouseClickOnce == true && selectedItemIndex == selectedListViewItem.Index)
            {
                this.mouseClickTimer.Stop();
                this.lstItems_MouseDoubleClick(sender, e);
                mouseClickOnce = false;
            }
            else if (leftMouseButtonIsDown)
            {
                // With a multi-selection the selection handler is detached so the press does not
                // report selection changes; lstItems_MouseUp attaches it again.
                if (this.lstItems.SelectedIndices.Count > 1)
                {
                    this.multipleSels = true;
                    this.lstItems.SelectedIndexChanged -= this.lstItems_SelectedIndexChanged;
                }

                // Every open preview hover is asked to start closing.
                if (GlobalFormOperations.OpenedPreviewHovers.Count > 0)
                {
                    for (int i = 0; i < GlobalFormOperations.OpenedPreviewHovers.Count; i++)
                    {
                        if (GlobalFormOperations.OpenedPreviewHovers[i] != null && GlobalFormOperations.OpenedPreviewHovers[i].IsDisposed == false)
                        {
                            GlobalFormOperations.OpenedPreviewHovers[i].StartClose();
                        }
                    }
                }
                // selectedItem is also used by lstItems_DragDrop to select the pressed row again
                // after a drop that no handler takes.
                this.selectedItem = selectedListViewItem;
                if (selectedListViewItem != null)
                {
                    this.selectedItemIndex = selectedListViewItem.Index;
                }
                else
                {
                    // Pressing empty space also drops the post-drop reselection.
                    selectedItemIndex = -9999;
                    this.newSelectedItemsAfterDrop = null;
                }
                // A press without Ctrl or Shift drops the remembered post-drop selection.
                if (selectKeyDown == false)
                {
                    this.newSelectedItemsAfterDrop = null;
                }
                // Selection is handled before the timer starts, so the double-click window counts
                // from this press.
                this.HandleMouseDownSelect(e, selectedListViewItem);
                mouseClickOnce = true;
                this.mouseClickTimer.Start();
                InfoObjectRalvotro io = null;
                if (selectedListViewItem != null && selectedListViewItem.Tag != null)
                {
                    io = (InfoObjectRalvotro)selectedListViewItem.Tag;
                }
                // Rows with an id below 1 or above the suggestion base, while the type column is
                // visible, start a new search for the row's text; the results replace this list
                // with the remembered limit.
                if (io != null && (io.InfoObjectId < 1 || io.InfoObjectId > SuggestionInfoObjectIdStart) && this.lstItems.Columns[0].Width > 0) // Item search results
                {
                    ICollection<DorneRix.Ralvotro.CommonTypes.SearchResultGeneric> searchResults = this.dataAccess.SearchTopicsAndItems(
                                                                                   io.CurrentValue
                                                                                , false
                                                                                , null
                                                                                , null
                                                                                , false
                                                                                , true
                                                                                , true);
                    // Search responses are converted into compare results before they are shown.
                    ICollection<InfoObjectSearchCompareResult> compareResults = GlobalFormOperations.GetInfoObjectSearchResultsFromSearchResponses(searchResults, false, true, this.dataAccess, false);
                    this.ShowSearchResultItems(compareResults, io.CurrentValue, true, true, this.maxItemsToShow);
                }
                else if (selectedListViewItem != null && this.parentHoverSuggest == null && !string.IsNullOrEmpty(this.searchedText))
                {
                    // Otherwise, in a search view outside a suggestions form, the search text is
                    // compared token by token with the row's name to offer a corrected search in a
                    // hover.
                    InfoObjectRalvotro currItemObj = selectedListViewItem.Tag as InfoObjectRalvotro;
                    // Tokens are split on space, hyphen, comma and period; empty pieces left by
                    // repeated separators are dropped.
                    string[] searchedTokensA = searchedText.Split(new char[] { ' ', '-', ',', '.' });
                    List<string> searchedTokensList = new List<string>(searchedTokensA.Length);
                    foreach (string t in searchedTokensA)
                    {
                        if (!string.IsNullOrEmpty(t))
                        {
                            searchedTokensList.Add(t);
                        }
                    }
                    List<string> suggestions = new List<string>();
                    string itemValue = selectedListViewItem.Name;
                    // For emails, email-related tokens are stripped from the name before
                    // comparing.
                    if (currItemObj != null && currItemObj.IsEmail == true)
                    {
                        itemValue = StringNormalization.StripEmailItemRelatedTokensFromString(itemValue);
                    }
                    // Each search token is paired with the closest token of the row's name, along
                    // with their similarity.
                    var mergedTokens = RalvotroStringComparer.GetClosestCorrespondingTokensFromTarget(searchedText, itemValue).ToList<TokenCompareResult>();
                    if (mergedTokens.Count > 0)
                    {
                        List<string> mergedTokensList = new List<string>(mergedTokens.Count);
                        // For persons with a one-token search: an exact match (similarity 1.0 or
                        // more) whose token differs from the whole upper-cased name suggests the
                        // full name; any other case suggests both the matched token and the full
                        // name.
                        if (currItemObj != null && currItemObj.IsPerson == true && mergedTokens != null && mergedTokens.Count > 0)
                        {
                            if (searchedTokensList.Count == 1)
                            {
                                if (mergedTokens[0].Similarity >= 1.0 && selectedListViewItem.Name.ToUpperInvariant() != mergedTokens[0].TargetToken)
                                {
                                    suggestions.Add(itemValue);
                                }
                                else
                                {
                                    suggestions.Add(mergedTokens[0].TargetToken);
                                    suggestions.Add(itemValue);
                                }
                            }
                            else if (searchedTokensList.Count > 1)
                            {
                                // For persons with several search tokens, all matched name tokens
                                // are composed into one string and offered if it differs from the
                                // upper-cased search text.
                                foreach (var item in mergedTokens)
                                {
                                    mergedTokensList.Add(item.TargetToken);
                                }
                                if (mergedTokensList.Count > 0)
                                {
                                    string currAutoCompleteValue = StringComposition.ComposeStringFromTokens(mergedTokensList);
                                    if (currAutoCompleteValue != this.searchedText.ToUpperInvariant())
                                    {
                                        suggestions.Add(currAutoCompleteValue);
                                    }
                                }
                            }
                        }
                        else if (mergedTokens != null && mergedTokens.Count > 0)
                        {
                            // For other rows, a name token is kept when its similarity is above
                            // 0.1 and below 1.0 (close but not exact) and the search token has at
                            // most 3 characters or the name token at least 3; a name token
                            // repeated in consecutive pairs is looked at only once.
                            string lastToken = string.Empty;
                            foreach (var item in mergedTokens)
                            {
                                if (item.TargetToken != lastToken)
                                {
                                    if (item.Similarity > 0.1 && item.Similarity < 1.0)
                                    {
                                        if (item.SourceToken.Length <= 3 || item.TargetToken.Length >= 3)
                                        {
                                            mergedTokensList.Add(item.TargetToken);
                                        }
                                    }
                                    lastToken = item.TargetToken;
                                }
                            }
                            // A composed suggestion is offered for a one-token search, or when at
                            // least two tokens were kept.
                            if (mergedTokensList.Count > 0)
                            {
                                if (searchedTokensList.Count <= 1 || mergedTokensList.Count >= 2)
                                {
                                    suggestions.Add(StringComposition.ComposeStringFromTokens(mergedTokensList));
                                }
                            }
                        }
                        // Only one new-search hover exists at a time; the old one is closed first.
                        if (GlobalFormOperations.ActiveNewSearchHoverForm != null && GlobalFormOperations.ActiveNewSearchHoverForm.IsDisposed == false)
                        {
                            GlobalFormOperations.ActiveNewSearchHoverForm.Close();
                        }
                        // The hover opens only for rows without a fuzzy score document; it is 25
                        // px tall for one suggestion and 48 px for more, placed 50 px right of and
                        // 60 px above the cursor.
                        if (currItemObj.FuzzyScoredContentDoc == null && suggestions.Count > 0)
                        {
                            Point loc1 = GlobalMouseHandler.Instance.MousePosition;
                            Point previewLocation = new Point(loc1.X + 50, GlobalMouseHandler.Instance.MousePosition.Y - 60);
                            int hoverHeight = 25;
                            if (suggestions.Count > 1)
                            {
                                hoverHeight = 48;
                            }
                            HoverNewSearchForm hnsf1 = new HoverNewSearchForm(suggestions, previewLocation, 270, hoverHeight, Color.White, Color.DarkBlue, true, this.dataAccess, this.RunSearchHandler);
                            hnsf1.Show();
                        }
                    }
                    // Content search results get a second hover: a score breakdown for events and
                    // notes that have a score document, or the deep-search preview for everything
                    // else.
                    if (currItemObj.IsContentSearchResult == true)
                    {
                        // The score hover is 383 x 147, placed 70 px right of and 160 px above the
                        // cursor; with no secondary terms found it shrinks to 85 px tall and sits
                        // 100 px above the cursor.
                        if (currItemObj.FuzzyScoredContentDoc != null && (currItemObj.IsEvent || currItemObj.IsNote))
                        {
                            int mvRight = 160;
                            int mvLeft = 70;
                            int width = 383;
                            int height = 147;
                            if (currItemObj.FuzzyScoredContentDoc.SecondaryTermsFoundHashes == null || currItemObj.FuzzyScoredContentDoc.SecondaryTermsFoundHashes.Count < 1)
                            {
                                height = 85;
                                mvRight = 100;
                            }
                            Point loc = GlobalMouseHandler.Instance.MousePosition;
                            Point previewLocation = new Point(loc.X + mvLeft, GlobalMouseHandler.Instance.MousePosition.Y - mvRight);
                            HoverFuzzyContentScoreInfoForm hfs = new HoverFuzzyContentScoreInfoForm(currItemObj.FuzzyScoredContentDoc, previewLocation, width, height, this.dataAccess, this.proximityDetectionEnabled);
                            hfs.Show();
                        }
                        else
                        {
                            // The deep preview is placed from the control's screen bounds, with a
                            // 35 px header offset on sticky surfaces.
                            Rectangle ownBounds = this.Parent.RectangleToScreen(this.Bounds);
                            int myHeadOffSet = 0;
                            if (this.isStickyWorkSurfaceItemsControl)
                            {
                                myHeadOffSet = 35;
                            }
                            string searchTerm = this.searchedText;
                            string otherTerm1 = string.Empty;
                            // When at least two terms were searched, only one was found and the
                            // score is below 0.44, the found term is looked up by its hash and
                            // passed as the extra term; otherwise the extra term stays empty.
                            if ((currItemObj.FuzzyScoredContentDoc != null && currItemObj.FuzzyScoredContentDoc.SearchTermCount >= 2) && (currItemObj.FuzzyScoredContentDoc.termsFoundHashes.Count == 1) && (currItemObj.FuzzyScoredContentDoc.Score < 0.44))
                            {
                                List<string> terms1 = this.dataAccess.GetTermsFromContentIndexByHashIds(currItemObj.FuzzyScoredContentDoc.termsFoundHashes) as List<string>;
                                if (terms1 != null)
                                {
                                    otherTerm1 = terms1[0];
                                }
                            }
                            GlobalFormOperations.ShowDeepSearchPreview(this, currItemObj, ownBounds, myHeadOffSet, this.dataAccess, false, searchTerm, otherTerm1);
                        }
                    }
                }
            }
            else if (fireExtraClick)
            {
                // After an extra click the double-click window is opened again, so the next press
                // on the same row can count as a double click.
                this.mouseClickOnce = true;
                fireExtraClick = false;
            }
            else
            {
                // Any other press cancels the pending double click.
                this.mouseClickOnce = false;
                this.mouseClickTimer.Stop();
            }
            // A HookHandle of 0 means no global mouse hook is installed yet, so one is installed.
            if (GlobalMouseKeyboardHooker.HookHandle == 0)
            {
                GlobalMouseKeyboardHooker.HookToGlobalMouseEvents();
            }
        }

        /// <summary>
        /// Records the pressed row for drags and adjusts the selection. A press without Ctrl or
        /// Shift on a row that is not selected clears the selection and selects that row; a press
        /// on an already selected row keeps the whole selection so it can be dragged.
        /// </summary>
        private void HandleMouseDownSelect(MouseEventArgs e, ListViewItem selectedListViewItem)
        {
            ListViewItem activeItem = selectedListViewItem;
            if (activeItem != null)
            {
                InfoObjectRalvotro io = (InfoObjectRalvotro)activeItem.Tag;
                // A plain press starts a new list of primary drag ids; with Ctrl or Shift the
                // pressed row's context relation is added to the existing list.
                if (selectKeyDown == false)
                {
                    this.primaryDragObjectContextIds = new List<long>(3);
                }
                // Rows without a context relation (0) are not recorded.
                if (io.ContextRelationId > 0)
                {
                    this.primaryDragObjectContextIds.Add(io.ContextRelationId);
                }
            }
            if (activeItem != null && this.leftMouseButtonIsDown == true)
            {
                bool itemIsAlreadySelected = false;
                if (lstItems.SelectedItems != null)
                {
                    foreach (ListViewItem item in lstItems.SelectedItems)
                    {
                        if (item == activeItem)
                        {
                            itemIsAlreadySelected = true;
                            break;
                        }
                    }
                }
                if (selectKeyDown == false && this.lstItems.Items.Count > 0 && itemIsAlreadySelected == false)
                {
                    this.lstItems.SuspendLayout();
                    // The handler is detached only around Clear, so the clear fires no callback
                    // and the Selected = true below fires it once for the new row.
                    this.lstItems.SelectedIndexChanged -= this.lstItems_SelectedIndexChanged;
                    lstItems.SelectedItems.Clear();
                    this.lstItems.SelectedIndexChanged += this.lstItems_SelectedIndexChanged;
                    this.lstItems.ResumeLayout();
                    activeItem.Selected = true;
                }
                // The control becomes the active source, and the current selection is snapshotted
                // for others to read.
                isActiveSource = true;
                clickedInfoObjects = new List<InfoObjectRalvotro>(lstItems.SelectedItems.Count);
                foreach (ListViewItem item in this.lstItems.SelectedItems)
                {
                    InfoObjectRalvotro fob = (InfoObjectRalvotro)item.Tag;
                    clickedInfoObjects.Add(fob);
                }
            }
            else
            {
                // A press off the rows, or any call without the left button down, leaves no active
                // source.
                isActiveSource = false;
                clickedInfoObjects = null;
            }
        }

        /// <summary>
        /// Collects a group's rows for dragging, from indexOfFirstChild until the next group header
        /// or the first row outside the group. A row belongs when its parent is the group, or when
        /// its parent is a row in the same block, so nested to-dos stay with their group.
        /// </summary>
        public void GetSelectedGroupTopicItemsFromListview(InfoObjectRalvotro groupTopic, List<InfoObjectRalvotro> listToPopulate, int indexOfFirstChild)
        {
            for (int i = indexOfFirstChild; i < lstItems.Items.Count; i++)
            {
                ListViewItem item1 = lstItems.Items[i];
                InfoObjectRalvotro item = (InfoObjectRalvotro)item1.Tag;
                // A group header ends the current group.
                if (item.IsGroupTopic)
                {
                    break;
                }
                else
                {
                    // With group context 1 and rows below whose parents are 1, 1 and then 9 (9
                    // being the second row's context), all three rows are taken; a row whose
                    // parent is neither the group nor any row in the block ends the walk.
                    if (item.ParentContextRelationId == groupTopic.ContextRelationId || (this.GetHasParentWithinToDoGroup(item, indexOfFirstChild)))
                    {
                        long itemRelId = item.ContextRelationId;
                        // Rows pressed for this drag, and every row of the ungrouped block (both
                        // group and row parent 0), are marked as primary drag objects.
                        if (itemRelId == this.primaryDragObjectContextIds.Find(delegate(long val) { return val == item.ContextRelationId; }) || groupTopic.ContextRelationId == 0 && item.ParentContextRelationId == 0)
                        {
                            // A copy is marked so the object behind the row keeps
                            // IsPrimaryDragObject as it was.
                            item = ObjectCloning.CopyInfoObject(item);
                            item.IsPrimaryDragObject = true;
                        }
                        listToPopulate.Add(item);
                    }
                    else
                    {
                        // The first row that does not belong ends the walk, even if later rows
                        // would match.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Reports whether a row from indexOfFirstChild up to the next group header has the given
        /// object's parent as its own ContextRelationId. Rows with ContextRelationId 0 are skipped.
        /// </summary>
        public bool GetHasParentWithinToDoGroup(InfoObjectRalvotro sourceObject, int indexOfFirstChild)
        {
            bool found = false;
            for (int i = indexOfFirstChild; i < lstItems.Items.Count; i++)
            {
                ListViewItem item1 = lstItems.Items[i];
                InfoObjectRalvotro item = (InfoObjectRalvotro)item1.Tag;
                if (item.IsGroupTopic)
                {
                    break;
                }
                else if (item.ContextRelationId > 0)
                {
                    // The first match ends the search.
                    if (item.ContextRelationId == sourceObject.ParentContextRelationId)
                    {
                        found = true;
                        break;
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// End of the double-click window: pending press and click stamps are cleared, so the next
        /// press starts a new sequence.
        /// </summary>
        private void mouseClickTimer_Tick(object sender, EventArgs e)
        {
            mouseClickTimer.Stop();
            this.mouseClickOnce = false;
            firstLeftMouseDownTicks = 0;
            nextLeftMouseDownTicks = 0;
            firstMouseClickTicks = 0;
            nextMouseClickTicks = 0;
        }

        /// <summary>
        /// Registers this list as the one under the mouse and as the current drag surface, and
        /// closes any shared object info hover.
        /// </summary>
        private void lstItems_MouseEnter(object sender, EventArgs e)
        {
            GlobalMouseHandler.Instance.ListControlMouseIsOver = this;
            if (GlobalFormOperations.ActiveObjectInfoHoverForm != null)
            {
                GlobalFormOperations.ActiveObjectInfoHoverForm.Close();
            }
            // A sticky-surface parent is told the mouse is over its drag surface.
            StickySurfaceForm parentForm = this.Parent as StickySurfaceForm;
            if (parentForm != null)
            {
                parentForm.SetMouseOverDragSurface(true);
            }
            DragSurfaces.CurrentDragSurfaceMouseIsOver = this;
        }

        /// <summary>
        /// Clears the modifier state on leave, so a Ctrl or Shift held while leaving does not keep
        /// extending the selection on return.
        /// </summary>
        private void lstItems_MouseLeave(object sender, EventArgs e)
        {
            StickySurfaceForm parentForm = this.Parent as StickySurfaceForm;
            if (parentForm != null)
            {
                parentForm.SetMouseOverDragSurface(false);
            }
            this.selectKeyDown = false;
        }

        /// <summary>
        /// Tracks the row under the cursor, closes info hovers when it changes, and then checks
        /// whether a drag should start.
        /// </summary>
        private void lstItems_MouseMove(object sender, MouseEventArgs e)
        {
            GlobalMouseHandler.Instance.ListControlMouseIsOver = this;
            // Each move starts the shared preview's close timer if it is not already running.
            if (GlobalFormOperations.ActivePreviewHoverForm != null && GlobalFormOperations.ActivePreviewHoverForm.CloseTimer.Enabled == false)
            {
                GlobalFormOperations.ActivePreviewHoverForm.CloseTimer.Start();
            }
            Point currentMousePosition = e.Location;
            this.mousePosition = e.Location;
            ListViewItem itemAtMousePos = lstItems.GetItemAt(e.X, e.Y);
            bool itemWasChanged = false;
            // Moving to another row, or off the rows, closes the shared info hover.
            if (itemAtMousePos != this.itemMouseIsOver)
            {
                itemWasChanged = true;
                if (GlobalFormOperations.ActiveObjectInfoHoverForm != null)
                {
                    GlobalFormOperations.ActiveObjectInfoHoverForm.Close();
                }
            }
            if (itemAtMousePos != null)
            {
                itemMouseIsOver = itemAtMousePos;
            }
            else
            {
                itemMouseIsOver = null;
            }
            // The hover for the previous row is closed and dropped.
            if (itemWasChanged == true && this.objectInfoHover != null)
            {
                this.objectInfoHover.Close();
                this.objectInfoHover = null;
            }
            // This block only closes hovers when the cursor is on no row; it never opens one.
            if (itemAtMousePos == null || this.objectInfoHover != null || itemWasChanged != true || leftMouseButtonIsDown == true)
            {
                if (itemAtMousePos == null && this.objectInfoHover != null)
                {
                    this.objectInfoHover.Close();
                    this.objectInfoHover = null;
                }
                if (itemAtMousePos == null && GlobalFormOperations.ActiveObjectInfoHoverForm != null)
                {
                    GlobalFormOperations.ActiveObjectInfoHoverForm.Close();
                }
            }

            // Runs on every move, so a drag starts as soon as the threshold is passed with the
            // button held.
            HandleDragOperation(currentMousePosition);

        }

        /// <summary>
        /// Starts a drag of the selection once the left button is held and the cursor has moved
        /// more than 4 px along either axis from the press point. A press at (100,50) starts
        /// dragging at (103,55) since dy is 5, but not at (104,54).
        /// </summary>
        private void HandleDragOperation(Point currentMousePosition)
        {
            if (isDragging != true && leftMouseButtonIsDown && this.lstItems.SelectedItems.Count > 0)
            {
                int differenceX = currentMousePosition.X - leftDownStartPos.X;
                int differenceY = currentMousePosition.Y - this.leftDownStartPos.Y;
                if (differenceX > 4 || differenceX < -4 || differenceY > 4 || differenceY < -4)
                {
                    // With drag and drop turned off, the drag surface in data access is cleared
                    // and a plain string is dragged, which carries no objects to any target.
                    if (dragDropIsDeactivated == false)
                    {
                        // Drop handlers compare themselves with this to tell a drop into the same
                        // list from one into another list.
                        DragSurfaces.DragFromItemsListControl = this;
                        List<InfoObjectRalvotro> dropObjectsList = new List<InfoObjectRalvotro>(this.lstItems.SelectedItems.Count);
                        // Grouped views drag whole groups; plain views drag exactly the selected
                        // objects.
                        if (this.showingGrouped == true)
                        {
                            List<InfoObjectRalvotro> groupAndChildToDoItems = new List<InfoObjectRalvotro>(this.lstItems.SelectedItems.Count);
                            bool groupItemsEncountered = false;
                            long previousContextRelationId = 0;
                            foreach (ListViewItem item in this.lstItems.SelectedItems)
                            {
                                //Add the groupTopic and the first child item, select all items up to the next group topic
                                InfoObjectRalvotro thisItem = (InfoObjectRalvotro)item.Tag;
                                // A selection with a second group header, or with items from two
                                // different parent groups, does not start a drag at all.
                                if (groupItemsEncountered == true && thisItem.IsGroupTopic == true)
                                {
                                    //No more than one grouptopic in a multi-selection
                                    return;
                                }
                                if (previousContextRelationId > 0 && thisItem.ParentContextRelationId > 0 && thisItem.ParentContextRelationId != previousContextRelationId)
                                {
                                    //Do not select more than one group's topic and its to do items
                                    return;
                                }
                                groupAndChildToDoItems.Add(thisItem);
                                if (thisItem.IsGroupTopic == true)
                                {
                                    groupItemsEncountered = true;
                                }
                                else
                                {
                                    previousContextRelationId = thisItem.ParentContextRelationId;
                                }
                            }
                            //clicked item was the groupTopic
                            if (groupAndChildToDoItems[0].IsGroupTopic == true)
                            {
                                // When the first selected row is a header, a copy of it is marked
                                // as the primary group object (only if it has a context relation),
                                // and its block is collected from the row after the first selected
                                // row.
                                InfoObjectRalvotro clickedObject = ObjectCloning.CopyInfoObject(groupAndChildToDoItems[0]);
                                if (clickedObject.ContextRelationId > 0)
                                {
                                    clickedObject.IsPrimaryDragObject = true;
                                    clickedObject.IsGroupTopic = true;
                                    dropObjectsList.Add(clickedObject);
                                }
                                // The walk starts right after the first selected row, so all the
                                // group's rows are dragged even if only some were selected.
                                this.GetSelectedGroupTopicItemsFromListview(groupAndChildToDoItems[0], dropObjectsList, this.lstItems.SelectedItems[0].Index + 1);
                            }
                            else if (groupAndChildToDoItems[0].ParentContextRelationId == 0)
                            {
                                // Top-level rows (parent 0) in a grouped view are dragged just as
                                // they were selected.
                                foreach (var item in groupAndChildToDoItems)
                                {
                                    dropObjectsList.Add(item);
                                }
                            }
                            else
                            {
                                // For a child row, the nearest header above it is found and the
                                // header with its whole block is dragged; this header object is
                                // neither copied nor marked as primary.
                                for (int i = this.lstItems.SelectedItems[0].Index - 1; i > -1; i--)
                                {
                                    ListViewItem item2 = this.lstItems.Items[i];
                                    InfoObjectRalvotro secondItem = (InfoObjectRalvotro)item2.Tag;
                                    if (secondItem.IsGroupTopic == true)
                                    {
                                        dropObjectsList.Add(secondItem);
                                        this.GetSelectedGroupTopicItemsFromListview(secondItem, dropObjectsList, i + 1);
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // In plain views the objects behind the rows are marked as primary
                            // drag objects directly, without copies.
                            foreach (ListViewItem item in this.lstItems.SelectedItems)
                            {
                                InfoObjectRalvotro fob = (InfoObjectRalvotro)item.Tag;
                                fob.IsPrimaryDragObject = true;
                                dropObjectsList.Add(fob);
                            }
                        }
                        // isDragging is set before DoDragDrop so the mouse moves raised during the
                        // drag do not start another one.
                        isDragging = true;
                        FlingControlManager.SetActiveFlingControlSource(this);
                        DragSurfaces.CurrentDragSource = this;
                        // DoDragDrop returns only when the drop or cancel is finished, so every
                        // line after it runs after the target has handled the drop.
                        this.lstItems.DoDragDrop(dropObjectsList, DragDropEffects.All);
                        // Press and modifier state is reset only after the drag has ended.
                        GlobalMouseKeyboardHooker.RaiseMouseUpAfterDrag();
                        // The first selected row, and up to six rows below it, are scrolled into
                        // view again after the drop.
                        this.EnsureSelectedIsVisible();
                        isDragging = false;
                        leftMouseButtonIsDown = false;
                        selectKeyDown = false;
                    }
                    else
                    {
                        this.dataAccess.ClearDragSurface();
                        this.lstItems.DoDragDrop("blah", DragDropEffects.All);
                    }
                }
                else
                {
                    // Below the threshold no drag exists yet.
                    isDragging = false;
                }
            }
            else
            {
                // Any move without a pending drag clears the remembered post-drop selection.
                this.newSelectedItemsAfterDrop = null;
            }
        }

        private bool MouseInsideBoundsOfListView()
        {
            Point mousePos = GlobalMouseHandler.Instance.MousePosition;
            if (this.lstItems.IsDisposed == false)
            {
                Rectangle bounds = this.lstItems.RectangleToScreen(this.lstItems.Bounds);
                if (mousePos.X > bounds.Left && mousePos.X < bounds.Right && mousePos.Y > bounds.Top && mousePos.Y < bounds.Bottom)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Keys: Ctrl+A selects all rows; Up and Down preview the row the selection is moving to;
        /// Ctrl and Shift set the select-key state; Delete removes rows on work surfaces; Return
        /// opens the selection as a double click would.
        /// </summary>
        private void lstItems_KeyDown(object sender, KeyEventArgs e)
        {
            bool imageIsAvailable = false;
            // Ctrl+A selects every row with the selection handler detached, so the paired controls
            // are not told once per row, and then returns without the other key handling.
            if (e.KeyCode == Keys.A && e.Control)
            {
                this.lstItems.SuspendLayout();
                this.lstItems.SelectedIndexChanged -= this.lstItems_SelectedIndexChanged;
                foreach (ListViewItem item in this.lstItems.Items)
                {
                    item.Selected = true;
                }
                this.lstItems.ResumeLayout();
                this.lstItems.SelectedIndexChanged += this.lstItems_SelectedIndexChanged;
                return;
            }
            else if (e.KeyCode == Keys.Down || e.KeyCode == Keys.Up)
            {
                // Arrow handling needs exactly one selected row; the index of the row the arrow
                // moves to is worked out here, while the ListView itself moves the selection.
                int index = -1;
                InfoObjectRalvotro io = null;
                if (this.lstItems.SelectedItems != null && this.lstItems.SelectedItems.Count == 1 && this.lstItems.SelectedItems[0].Index > -1)
                {
                    // At the first row Up keeps the index, and at the last row Down keeps it; in
                    // the middle the index moves by one.
                    index = this.lstItems.SelectedItems[0].Index;
                    //Don't move index if up cannot be moved or down cannot be moved, just reassign index
                    if ((e.KeyCode == Keys.Up && index > 0) || (e.KeyCode == Keys.Down && index < this.lstItems.Items.Count - 1))
                    {
                        if (e.KeyCode == Keys.Up && index > 0)
                        {
                            index--;
                        }
                        else if (e.KeyCode == Keys.Down && index < this.lstItems.Items.Count - 1)
                        {
                            index++;
                        }
                    }
                    io = this.lstItems.Items[index].Tag as InfoObjectRalvotro;
                    // The image preview is closed when the target row is not an image, the main
                    // window is maximized, a select key is held, this is a work surface, or
                    // previews are off.
                    if (io == null || io.IsImage == false || GlobalsAkin.MainAppWindowIsMaximized || selectKeyDown == true || isStickyWorkSurfaceItemsControl == true || this.previewHoverEnabled == false)
                    {
                        if (this.imagePreview != null && this.imagePreview.IsDisposed == false)
                        {
                            this.imagePreview.Close();
                            imageIsAvailable = false;
                        }
                    }
                }
                // The shared preview form is always closed before a new preview is shown.
                if (GlobalFormOperations.ActivePreviewHoverForm != null && GlobalFormOperations.ActivePreviewHoverForm.IsDisposed == false)
                {
                    GlobalFormOperations.ActivePreviewHoverForm.Close();
                }
                // The next row is previewed only outside work surfaces, with previews on, no
                // select key held and a paired topic control present; content search results are
                // skipped unless they are events or notes.
                if (io != null && index > -1 && imageIsAvailable == false && selectKeyDown == false && isStickyWorkSurfaceItemsControl == false && this.previewHoverEnabled == true && this.pairedTopicControl != null)
                {
                    if (io.IsContentSearchResult == false || io.IsEvent == true || io.IsNote == true)
                    {
                        //The tree control is used as a bounds guide rather than the item list
                        TreeView tv = this.pairedTopicControl.GetTreeViewTopics();
                        // The preview is placed from the topics tree's screen bounds, with no
                        // header offset.
                        Rectangle bds = tv.RectangleToScreen(tv.Bounds);
                        GlobalFormOperations.ShowPreviewHover(tv, io, bds, 0, this.dataAccess, true);
                    }
                }
            }
            // Ctrl or Shift marks the select key as held until the next KeyUp or MouseLeave.
            if (e.KeyCode == Keys.ControlKey || e.KeyCode == Keys.ShiftKey)
            {
                this.selectKeyDown = true;
            }
            // Delete is passed on, but rows are only removed on work surfaces.
            if (e.KeyCode == Keys.Delete && this.lstItems.SelectedItems.Count > 0)
            {
                this.RemoveSelectedObjects();
            }
            // Return opens the selection unless this list is in a suggestions form, closing any
            // image preview first.
            if (e.KeyCode == Keys.Return)
            {
                if (this.parentHoverSuggest == null)
                {
                    if (this.imagePreview != null && this.imagePreview.IsDisposed == false)
                    {
                        this.imagePreview.Close();
                    }
                    this.DoMouseDoubleClick();
                }
            }
        }

        /// <summary>
        /// Removes the selected rows from work-surface lists only; stored data is not changed.
        /// </summary>
        public void RemoveSelectedObjects()
        {
            if (this.lstItems.SelectedItems.Count > 0 && this.isStickyWorkSurfaceItemsControl == true)
            {
                // The selection is copied first, because removing rows changes SelectedItems while
                // it is being read.
                List<ListViewItem> selItems = new List<ListViewItem>(this.lstItems.SelectedItems.Count);
                foreach (ListViewItem item1 in this.lstItems.SelectedItems)
                {
                    selItems.Add(item1);
                }
                foreach (ListViewItem item1 in selItems)
                {
                    this.lstItems.Items.Remove(item1);
                    InfoObjectRalvotro itemToRemove = (InfoObjectRalvotro)item1.Tag;
                    // The row's duplicate key is removed as well, so the object can be added again
                    // later.
                    this.itemsAdded.Remove(itemToRemove.InfoObjectId.ToString() + "-" + itemToRemove.ContextRelationId.ToString());
                }
            }
        }

        /// <summary>
        /// Releasing any key clears the select-key state, not only Ctrl or Shift.
        /// </summary>
        private void lstItems_KeyUp(object sender, KeyEventArgs e)
        {
            this.selectKeyDown = false;
        }

        /// <summary>
        /// Drag feedback: marks this list as the surface under the drag, starts edge scrolling,
        /// tracks the row under the cursor for the associate hover, and places the insertion mark
        /// when custom ordering is allowed.
        /// </summary>
        private void lstItems_DragOver(object sender, DragEventArgs e)
        {
            // A sticky-surface parent is told instead of registering this list; otherwise the list
            // registers itself only when drops are allowed on it.
            StickySurfaceForm parentForm = this.Parent as StickySurfaceForm;
            if (parentForm != null)
            {
                parentForm.SetMouseOverDragSurface(true);
            }
            else if (this.lstItems.AllowDrop == true)
            {
                DragSurfaces.CurrentDragSurfaceMouseIsOver = this;
            }

            // Every drag over this list is offered as a move.
            e.Effect = DragDropEffects.Move;

            // Drag coordinates are in screen space, so they are turned into client coordinates
            // first.
            Point currentMousePosition = this.PointToClient(new Point(e.X, e.Y));
            // Edge zones: within 20 px of the list's top, or within 30 px of its bottom, the
            // drag-scroll timer starts.
            if (currentMousePosition.Y < lstItems.Bounds.Top + 20)
            {
                mouseNearTop = true;
                if (dragScrollTimer.Enabled == false)
                {
                    dragScrollTimer.Start();
                }
            }
            else
            {
                mouseNearTop = false;
            }
            if (currentMousePosition.Y > lstItems.Bottom - 30)
            {
                mouseNearBottom = true;
                if (dragScrollTimer.Enabled == false)
                {
                    dragScrollTimer.Start();
                }
            }
            else
            {
                mouseNearBottom = false;
            }
            mouseDragPosition = currentMousePosition;
            // The row under the cursor is stored for dragScrollTimer_Tick, and its object is
            // compared by reference with the previous one.
            ListViewItem itemAtMousePos = lstItems.GetItemAt(currentMousePosition.X, currentMousePosition.Y);
            itemMouseIsDraggingOver = itemAtMousePos;
            bool itemHasChanged = false;
            if (itemAtMousePos != null)
            {
                if ((object)this.objectMouseIsDraggingOver != (object)((InfoObjectRalvotro)itemAtMousePos.Tag))
                {
                    itemHasChanged = true;
                }
                this.objectMouseIsDraggingOver = (InfoObjectRalvotro)itemAtMousePos.Tag;
                bool extDrag = false;
                // extDrag is always false here, so on every DragOver over a row the associate
                // hover is hidden and its timer restarted.
                if (extDrag == false || itemHasChanged == true)
                {
                    this.associateHoverControl.Visible = false;
                    if (this.associateHoverTimer != null)
                    {
                        this.associateHoverTimer.Stop();
                        this.associateHoverTimer.Start();
                    }
                }
                // The insertion mark goes on the row under the cursor, after it when the cursor is
                // below the row's vertical middle: for a row from y=40 to y=60 the middle is 10
                // below its top, so y=51 puts the mark after it.
                if (allowCustomOrdering)
                {
                    lstItems.InsertionMark.Index = itemAtMousePos.Index;
                    Rectangle myRectangle = new Rectangle();
                    int midPoint = 0;
                    myRectangle = itemAtMousePos.Bounds;
                    int topOfMyRectangle = myRectangle.Top;
                    int bottomOfMyRectangle = itemAtMousePos.Bounds.Bottom;
                    int difOfMyRectangle = bottomOfMyRectangle - topOfMyRectangle;
                    midPoint = difOfMyRectangle / 2;
                    if (currentMousePosition.Y > (topOfMyRectangle + midPoint))
                    {
                        lstItems.InsertionMark.AppearsAfterItem = true;
                    }
                    else
                    {
                        lstItems.InsertionMark.AppearsAfterItem = false;
                    }
                }
            }
            else
            {
                // Off the rows the associate hover is hidden and no object is tracked.
                this.associateHoverControl.Visible = false;
                if (this.associateHoverTimer != null)
                {
                    this.associateHoverTimer.Stop();
                }
                objectMouseIsDraggingOver = null;
            }
        }

        private void associateHoverTimer_Tick(object sender, EventArgs e)
        {
            // The first tick shows the hover with the current dragged-over object and point; a
            // tick while it is already visible only stops the timer.
            if (this.associateHoverControl.Visible == false)
            {
                this.associateHoverControl.ObjectMouseIsDraggingOver = this.objectMouseIsDraggingOver;
                this.associateHoverControl.MouseDragPosition = this.mouseDragPosition;
                this.associateHoverControl.Visible = true;
                this.associateHoverControl.Show();
                this.associateHoverControl.BringToFront();
            }
            else if (this.associateHoverTimer != null)
            {
                this.associateHoverTimer.Stop();
            }
        }

        /// <summary>
        /// Same surface registration as DragOver, and drags entering this list are offered as
        /// moves.
        /// </summary>
        private void lstItems_DragEnter(object sender, DragEventArgs e)
        {
            StickySurfaceForm parentForm = this.Parent as StickySurfaceForm;
            if (parentForm != null)
            {
                parentForm.SetMouseOverDragSurface(true);
            }
            else if (this.lstItems.AllowDrop == true)
            {
                DragSurfaces.CurrentDragSurfaceMouseIsOver = this;
            }
            e.Effect = DragDropEffects.Move;
        }

        private void lstItems_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            DoMouseDoubleClick();
        }

        /// <summary>
        /// Opens the single selected row. Items open by kind: mail-like objects through the
        /// external client, persons, organizations and locations in detail forms, notes from the
        /// note application, files and web links through the shell; topics are selected in the
        /// paired tree or opened in a topic window.
        /// </summary>
        private void DoMouseDoubleClick()
        {
            // Any running message previewer process is ended first and its flag cleared.
            if (GlobalFormOperations.MSG32PreviewerProcStarted == true)
            {
                ProcessStarter.KillProcess("Ralvotro32MSGPreviewer");
                GlobalFormOperations.MSG32PreviewerProcStarted = false;
            }
            // Nothing opens from inside a suggestions form; the shared preview is closed only when
            // this control owns it.
            if (this.parentHoverSuggest == null)
            {
                if (GlobalFormOperations.ActivePreviewHoverForm != null && ((object)GlobalFormOperations.ActivePreviewHoverOwner == (object)this))
                {
                    GlobalFormOperations.ActivePreviewHoverForm.Close();
                }
                if (this.lstItems.SelectedItems != null && this.lstItems.SelectedItems.Count == 1)
                {
                    // Only objects of type Item take the item branch; other objects fall through
                    // to the topic handling further down.
                    Item selItem2 = this.lstItems.SelectedItems[0].Tag as Item;
                    if (selItem2 != null)
                    {
                        // Emails, notes, to-dos, events, persons and organizations open in the
                        // external client when its install check passes; otherwise one of two
                        // messages explains what is missing.
                        if ((selItem2.IsEmail || selItem2.IsNote || selItem2.IsToDo || selItem2.IsEvent || selItem2.IsPerson || selItem2.IsOrganization))
                        {
                            if (GlobalsAkin.OutlookInstallIsGood == true)
                            {
                                ClientServiceResponse response = this.dataAccess.OpenOutlookItemForViewing(selItem2.OutlookEntryId);
                                // When the client reports the item missing, it is removed from the
                                // stored results, announced for 4 s, deleted from its topic in
                                // data access, traced, and its row removed.
                                if (response != null && response.Success == false && response.ErrorMessage == "Outlook Item Not Found")
                                {
                                    List<InfoObjectSearchCompareResult> searchResults = this.itemSearchResults.ToList<InfoObjectSearchCompareResult>();
                                    InfoObjectSearchCompareResult matched = searchResults.Find(delegate(InfoObjectSearchCompareResult item)
                                    {
                                        return (item.ResultInfoObject.InfoObjectId == selItem2.InfoObjectId);
                                    });
                                    if (matched != null)
                                    {
                                        this.itemSearchResults.Remove(matched);
                                    }
                                    new MessageTransient("The item was removed or deleted!", 4000, this.PointToScreen(this.Location), new Size(200, 20));
                                    this.dataAccess.DeleteItemFromTopic(selItem2, true);
                                    FileOperationsCommon.TraceOperation(DateTime.Now, "Deleted Item in method ItemsListControl.DoMouseDoubleClick: " + selItem2.CurrentValue + " FilePath:" + selItem2.FilePath, true);
                                    this.lstItems.Items.Remove(this.lstItems.SelectedItems[0]);
                                }
                            }
                            else if (GlobalsAkin.OutlookInstalled == false)
                            {
                                new UserMessage("MS Outlook", "MS Outlook, or the correct version is not installed on this machine.", true, false);
                            }
                            else if (GlobalsAkin.OutlookAkinAddinInstalled == false)
                            {
                                new UserMessage("MS Outlook Ralvotro Addin", "The Ralvotro addin for MS Outlook is not installed for this user.", true, false);
                            }
                        }
                        else if (selItem2.IsNote == false)
                        {
                            // Notes that reach this branch open nothing here; other kinds open by
                            // type below.
                            if (selItem2.IsPerson)
                            {
                                // Persons and organizations open in a detail form showing a copy
                                // of the object, unless this is a WCF client, which asks data
                                // access to open them instead.
                                if (!this.isWcfClient)
                                {
                                    PersonOrgDetailsForm pform = new PersonOrgDetailsForm(this.dataAccess, InfoObjectTypes.Person, null, this);
                                    pform.Show();
                                    pform.Text = "Edit Person";
                                    pform.PersonOrgControl.ShowDetailForInfoObject(ObjectCloning.CopyInfoObject(selItem2), false);
                                    pform.TopMost = true;
                                }
                                else
                                {
                                    this.dataAccess.OpenItemInAkin(selItem2);
                                }
                            }
                            else if (selItem2.IsOrganization)
                            {
                                if (!this.isWcfClient)
                                {
                                    PersonOrgDetailsForm oform = new PersonOrgDetailsForm(this.dataAccess, InfoObjectTypes.Organization, null, this);
                                    oform.Show();
                                    oform.Text = "Edit Organization";
                                    oform.PersonOrgControl.ShowDetailForInfoObject(ObjectCloning.CopyInfoObject(selItem2), false);
                                    oform.TopMost = true;
                                }
                                else
                                {
                                    this.dataAccess.OpenItemInAkin(selItem2);
                                }
                            }
                            else if (selItem2.IsLocation)
                            {
                                if (!this.isWcfClient)
                                {
                                    LocationDetailsForm lform = new LocationDetailsForm(this.dataAccess, selItem2, null, this);
                                    // Location details open as a modal dialog.
                                    lform.ShowDialog();
                                }
                                else
                                {
                                    this.dataAccess.OpenItemInAkin(selItem2);
                                }
                            }
                            else if (selItem2.IsEvernote)
                            {
                                // Notes from the note application open only when its script
                                // directory is found.
                                string enScriptPath = GlobalsAkin.GetEverNoteENScriptDirPath();
                                if (!string.IsNullOrEmpty(enScriptPath))
                                {
                                    string dtstring = string.Empty;
                                    dtstring += selItem2.CreateDateTime.Value.Year.ToString();
                                    dtstring += selItem2.CreateDateTime.Value.Month.ToString("00"); //<20100120T152500Z
                                    dtstring += selItem2.CreateDateTime.Value.Day.ToString("00"); //<20100120T152500Z
                                    dtstring += "T";
                                    dtstring += selItem2.CreateDateTime.Value.Hour.ToString("00"); //<20100120T152500Z
                                    dtstring += selItem2.CreateDateTime.Value.Minute.ToString("00"); //<20100120T152500Z
                                    dtstring += selItem2.CreateDateTime.Value.Second.ToString("00"); //<20100120T152500Z
                                    dtstring += "Z"; //<20100120T152500Z
                                    Process enscriptProc = null;
                                    string noteTitle = selItem2.CurrentValue;
                                    if (noteTitle != null)
                                    {
                                        // Double quotes in the title are escaped with a backslash
                                        // so the title stays one quoted argument.
                                        noteTitle = noteTitle.Replace("\"", "\\\"");
                                    }
                                    string enScriptCli = "showNotes /q intitle:\"" + noteTitle + "\"";
                                    ProcessStarter.StartProcess("ENScript", enScriptCli, true, out enscriptProc);
                                    // The call waits for the note script process to exit before
                                    // going on.
                                    enscriptProc.WaitForExit();
                                }
                            }
                            else if (!(string.IsNullOrEmpty(selItem2.FilePath)) && selItem2.FileExtension != "AKN"
                                || (selItem2.IsWebSite && !(string.IsNullOrEmpty(selItem2.WebUrl))))
                            {
                                // Files with a path (other than "AKN" files) and web sites with a
                                // URL are opened through the shell.
                                try
                                {
                                    ProcessStartInfo startInfo = new ProcessStartInfo();
                                    // Web sites whose extension is not "URL" open their WebUrl;
                                    // everything else opens its FilePath, after checking the file
                                    // exists.
                                    if (selItem2.IsWebSite == true && selItem2.FileExtension != "URL")
                                    {
                                        System.Diagnostics.Process.Start(selItem2.WebUrl);
                                    }
                                    else
                                    {
                                        if (File.Exists(selItem2.FilePath) == false)
                                        {
                                            new UserMessage("Operation Cancelled!", "The file was not found. It may have been moved or deleted.", true, false);
                                        }
                                        else
                                        {
                                            startInfo.FileName = selItem2.FilePath;
                                            System.Diagnostics.Process.Start(startInfo);
                                        }
                                    }
                                }
                                catch (System.ComponentModel.Win32Exception ex)
                                {
                                    // Shell failures are shown to the user: a missing file
                                    // association gets its own message, and other failures a
                                    // message that differs for notes and other items.
                                    string message = null;
                                    if (ex.Message.Contains("No application is associated"))
                                    {
                                        message = "There does not appear to be an application associated with this file type on your system. Associate an application with this file type and then try again.";
                                    }
                                    else if (selItem2.IsEvernote == false)
                                    {
                                        message = "Ralvotro could not open the file. It may have been moved or deleted.";
                                    }
                                    else
                                    {
                                        message = "The Note no longer exists in Evernote. It will now be deleted from Ralvotro.";
                                    }
                                    new UserMessage("Operation Cancelled!", message, true, false);
                                }
                            }
                        }
                        // Every Item opened by double click is added to the recent objects, and
                        // nothing else is done for it.
                        this.dataAccess.AddRecentObject(selItem2, true);
                        return;
                    }
                    InfoObjectRalvotro selectedObject = this.lstItems.SelectedItems[0].Tag as InfoObjectRalvotro;
                    // Synthetic suggestion rows (ids at or above the base) are not opened.
                    if (selectedObject != null && selectedObject.InfoObjectId < SuggestionInfoObjectIdStart)
                    {
                        // In the main view, a topic row selects the child node with the same name
                        // under the tree's selected node, expanding that node first.
                        if (this.pairedTopicControl != null && selectedObject.IsTopic == true && this.isStickyWorkSurfaceItemsControl == false)
                        {
                            TreeView topicsTree = this.pairedTopicControl.GetTreeViewTopics();
                            TreeNode parentNode = topicsTree.SelectedNode;
                            if (parentNode == null)
                            {
                                return;
                            }
                            if (!parentNode.IsExpanded)
                            {
                                parentNode.Expand();
                            }
                            // Nodes.Find matches the node's Name key, searching direct children
                            // only.
                            TreeNode[] foundNodes = parentNode.Nodes.Find(selectedObject.CurrentValue, false);
                            if (foundNodes.Length > 0)
                            {
                                this.pairedTopicControl.SelectedTreeNodes.Clear();
                                topicsTree.SelectedNode.BackColor = Color.White;
                                // SelectingNodes is raised only around the selection change, and
                                // the tree's selected multi-node list is cleared first.
                                this.pairedTopicControl.SelectingNodes = true;
                                topicsTree.SelectedNode = foundNodes[0];
                                this.pairedTopicControl.SelectingNodes = false;
                            }
                        }
                        else
                        {
                            //Show topic windows here
                            Point thisScreenLocation = this.PointToScreen(this.Location);
                            // Elsewhere, or for non-topic objects, a topic window opens 100 px
                            // left of and 100 px below this control's screen point.
                            FlingTopicForm ftForm = new FlingTopicForm(new Point(thisScreenLocation.X - 100, thisScreenLocation.Y + 100), this.dataAccess, this, null, null, null, false);
                            ftForm.LoadObjects(new List<InfoObjectRalvotro>() { selectedObject });
                            ftForm.TopMost = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Forwards selection changes to the selected-item handler and the detail control, using
        /// the first selected row. Ignored during fills, and, when right-click selection is
        /// prevented, unless the left button is down.
        /// </summary>
        private void lstItems_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (populatingItems == false)
            {
                if (this.preventRightClickSelect == false || leftMouseButtonIsDown == true)
                {
                    ListViewItem itemSelected = null;
                    InfoObjectRalvotro itemInfo = null;
                    if (this.lstItems.SelectedItems.Count > 0)
                    {
                        itemSelected = this.lstItems.SelectedItems[0];
                        itemInfo = ((InfoObjectRalvotro)itemSelected.Tag);
                    }
                    // An empty selection notifies nobody.
                    if (itemInfo != null && this.setSelectedItemHandler != null)
                    {
                        this.setSelectedItemHandler(itemInfo);
                    }
                    if (this.pairedDataDetailControl != null && itemInfo != null)
                    {
                        //The same objects are used for the items list and the details, 
                        //so to clone one object for purposes of changes that may or may 
                        //not be indeed be saved:
                        this.pairedDataDetailControl.ShowDetailForInfoObject(ObjectCloning.CopyInfoObject(itemInfo), true);
                    }
                }
            }
        }



        #endregion

        /// <summary>
        /// Leaving the list during a drag unregisters it, hides the insertion mark (Index -1) and
        /// the associate hover.
        /// </summary>
        private void lstItems_DragLeave(object sender, EventArgs e)
        {
            DragSurfaces.CurrentDragSurfaceMouseIsOver = null;
            // An insertion mark Index of -1 hides the mark.
            lstItems.InsertionMark.Index = -1;
            if (this.associateHoverTimer != null)
            {
                this.associateHoverTimer.Stop();
            }
            this.associateHoverControl.Visible = false;
        }

        /// <summary>
        /// Routes a drop of an object list to one handler, in order: to-do lists, associating with
        /// the selected tree topic, custom ordering, work-surface reorder, or else reselecting the
        /// pressed row.
        /// </summary>
        private void lstItems_DragDrop(object sender, DragEventArgs e)
        {
            List<InfoObjectRalvotro> foundObjects = new List<InfoObjectRalvotro>();
            // GetData returns null for a drag that carries no object list, so foundObjects may be
            // null here.
            foundObjects = (List<InfoObjectRalvotro>)e.Data.GetData(foundObjects.GetType());
            bool alreadyContainsObject = false;
            //Check to see if we actually dropped onto the same topic - means the item is already associated
            if (this.pairedTopicControl != null && this.pairedTopicControl.GetTreeViewTopics().Nodes.Count == 1 && this.pairedTopicControl.GetTreeViewTopics().SelectedNode == null)
            {
                // With a single root and nothing selected, the root is selected, so the drop can
                // associate with it.
                this.pairedTopicControl.GetTreeViewTopics().SelectedNode = this.pairedTopicControl.GetTreeViewTopics().Nodes[0];
            }
            // The drop counts as already in this topic when a row has the first dropped object's
            // name.
            if (this.pairedTopicControl != null && this.pairedTopicControl.GetTreeViewTopics().SelectedNode != null && foundObjects != null && foundObjects.Count > 0)
            {
                ListViewItem[] isAlreadyInHere = lstItems.Items.Find(foundObjects[0].CurrentValue, false);
                if (isAlreadyInHere.Length > 0)
                {
                    alreadyContainsObject = true;
                }
            }

            // Drops are ignored entirely when drag and drop is turned off or drops on this control
            // are not allowed.
            if ((this.dragDropIsDeactivated == false) && this.allowDropOnControl == true)
            {
                //The source list is kept from scrolling while the drop is handled
                if (DragSurfaces.DragFromItemsListControl != null && (object)DragSurfaces.DragFromItemsListControl != this)
                {
                    DragSurfaces.DragFromItemsListControl.lstItems.Scrollable = false;
                }

                // A to-do list handles every drop itself, whatever else is set.
                if (this.toDoItemsListType != ToDoDeadlineTypes.None)
                {
                    HandleToDoItemDragDrop(e, foundObjects);
                }
                else if (this.pairedTopicControl != null && this.pairedTopicControl.GetTreeViewTopics().SelectedNode != null && foundObjects != null && foundObjects.Count > 0 && alreadyContainsObject == false)
                {
                    HandleAssociateItemsDrop(e, foundObjects);
                }
                else if (this.parentTopic != null && this.parentTopic.UseCustomChildOrdering == true)
                {
                    HandleCustomOrderDragDrop(e, foundObjects, null);
                }
                else if (this.isStickyWorkSurfaceItemsControl == true)
                {
                    this.HandleSurfaceReOrder(e, foundObjects);
                }
                else if (selectedItem != null && selectedItem.Index > -1)
                {
                    this.lstItems.Items[selectedItem.Index].Selected = true;
                }
                if (DragSurfaces.DragFromItemsListControl != null && (object)DragSurfaces.DragFromItemsListControl != this)
                {
                    DragSurfaces.DragFromItemsListControl.lstItems.Scrollable = true;
                }
            }
        }

        /// <summary>
        /// Associates each dropped object with the topic selected in the paired tree, skipping
        /// names already shown, and adds the newly stored object as a selected row.
        /// </summary>
        private void HandleAssociateItemsDrop(DragEventArgs e, List<InfoObjectRalvotro> droppedItems)
        {
            if (this.pairedTopicControl != null && this.pairedTopicControl.GetTreeViewTopics().SelectedNode != null)
            {
                // This local parentTopic is the tree's selected topic and hides the field of the
                // same name.
                InfoObjectRalvotro parentTopic = (InfoObjectRalvotro)this.pairedTopicControl.GetTreeViewTopics().SelectedNode.Tag;
                foreach (InfoObjectRalvotro item in droppedItems)
                {
                    // Names already present as rows are skipped, so a second drop of the same
                    // object does nothing.
                    ListViewItem[] isAlreadyInHere = lstItems.Items.Find(item.CurrentValue, false);
                    if (isAlreadyInHere.Length < 1)
                    {
                        this.dataAccess.AssociateObject(item, parentTopic, false, true, false, true);
                        // The new object is read back by its path, the topic's path plus a
                        // backslash and the object's name: topic "Work" and item "Plan" give
                        // "Work\Plan".
                        InfoObjectRalvotro newItem = this.dataAccess.GetObjectByContextPath(parentTopic.ContextPath + "\\" + item.CurrentValue, true);
                        this.AddItemToListView(newItem, true, true, false, Color.Black, false);
                    }
                }
            }
        }

        /// <summary>
        /// Reorders rows within a work-surface list by moving the dragged rows themselves; nothing
        /// is written to data access.
        /// </summary>
        private void HandleSurfaceReOrder(DragEventArgs e, List<InfoObjectRalvotro> droppedItems)
        {
            // Only drags that started in this same list are reordered.
            if ((object)this != (object)DragSurfaces.DragFromItemsListControl)
            {
                return;
            }
            int indexToInsert = 0;
            // The insertion mark's side is read before any rows move.
            bool dropLocationAppearsAfter = this.lstItems.InsertionMark.AppearsAfterItem;
            Point currentMousePosition = this.PointToClient(new Point(e.X, e.Y));
            ListViewItem itemAtMousePos = lstItems.GetItemAt(currentMousePosition.X, currentMousePosition.Y);
            if (droppedItems == null || droppedItems.Count == 0)
            {
                return;
            }
            this.newSelectedItemsAfterDrop = droppedItems;
            // Dropping below the last row targets the last row.
            if (itemAtMousePos == null)
            {
                if (this.lstItems.Items.Count > 0)
                {
                    itemAtMousePos = this.lstItems.Items[this.lstItems.Items.Count - 1];
                }
            }
            bool draggingUpwards = false;
            int indexOfItemAtFirstUnMoved = 0;
            // The first dragged object's row, found by name, decides the direction: when it sits
            // above the target, removing the dragged rows moves the target up by their count.
            ListViewItem[] isAlreadyInHere = lstItems.Items.Find(droppedItems[0].CurrentValue, false);
            if (isAlreadyInHere.Length == 1)
            {
                indexOfItemAtFirstUnMoved = isAlreadyInHere[0].Index;
                if (indexOfItemAtFirstUnMoved < itemAtMousePos.Index)
                {
                    draggingUpwards = true;
                }
            }
            else
            {
                FileOperationsCommon.TraceException(new Exception("One item should have been found and " + isAlreadyInHere.Length + " were found."), null, null, true, GlobalsAkin.ProductVersion);
            }
            // With rows A-F at 0-5, dragging B and C onto E (4) with the mark after: 4 - 2 = 2,
            // plus 1 gives 3; after removing B and C the list is A D E F, and inserting at 3 gives
            // A D E B C F.
            if (itemAtMousePos != null)
            {
                if (draggingUpwards == true)
                {
                    indexToInsert = itemAtMousePos.Index - droppedItems.Count;
                }
                else
                {
                    indexToInsert = itemAtMousePos.Index;
                }
                if (dropLocationAppearsAfter == true)
                {
                    indexToInsert++;
                }
            }
            else
            {
                FileOperationsCommon.TraceException(new Exception("lvi should not be null!"), "ItemsListControl.HandleSurfaceReOrder", null, true, GlobalsAkin.ProductVersion);
            }
            // Dropping onto one of the dragged rows changes nothing.
            foreach (InfoObjectRalvotro iof in droppedItems)
            {
                if (iof.InfoObjectId == ((InfoObjectRalvotro)itemAtMousePos.Tag).InfoObjectId)
                {
                    return;
                }
            }
            // Dragged rows are removed into a stack in drag order; names that match no row or
            // several rows are traced and skipped.
            Stack<ListViewItem> stackOfItemsToReInsert = new Stack<ListViewItem>(droppedItems.Count);
            foreach (InfoObjectRalvotro iof in droppedItems)
            {
                ListViewItem[] found = lstItems.Items.Find(iof.CurrentValue, false);
                if (found.Length == 1)
                {
                    stackOfItemsToReInsert.Push(found[0]);
                    lstItems.Items.Remove(found[0]);
                }
                else
                {
                    FileOperationsCommon.TraceException(new Exception("One item should have been found and " + found.Length + " were found."), "ItemsListControl.HandleSurfaceReOrder", null, false, GlobalsAkin.ProductVersion);
                }
            }
            Trace.Flush();
            // Past the end the rows are appended; otherwise they are popped and each inserted at
            // the same index, which puts the first dragged row first.
            if (indexToInsert > (this.lstItems.Items.Count - 1))
            {
                for (int i = stackOfItemsToReInsert.Count - 1; i >= 0; i--)
                {
                    // ElementAt on a stack enumerates from top, so appended rows are taken from
                    // the bottom up to keep drag order.
                    lstItems.Items.Add(stackOfItemsToReInsert.ElementAt(i));
                }
            }
            else
            {
                // C is popped first and inserted at 3, then B at 3 pushes C down, so the drag
                // order is kept.
                while (stackOfItemsToReInsert.Count > 0)
                {
                    lstItems.Items.Insert(indexToInsert, stackOfItemsToReInsert.Pop());
                }
            }
            // The paired topics tree is emptied after a work-surface reorder.
            if (this.pairedTopicControl != null && this.isStickyWorkSurfaceItemsControl)
            {
                this.pairedTopicControl.GetTreeViewTopics().Nodes.Clear();
            }
            // Marks the order as changed for the owner to read.
            this.ListHasChanged = true;
        }

        /// <summary>
        /// Writes new CustomOrderPosition values for a drop into a custom-ordered topic and reloads
        /// the topic's members. Dropped objects get consecutive positions from the insert index,
        /// and the rows between the old and new place shift by the number of objects moved.
        /// </summary>
        private void HandleCustomOrderDragDrop(DragEventArgs e, List<InfoObjectRalvotro> droppedItems, ListViewItem droppedOnListViewItem)
        {
            if (droppedItems == null)
            {
                return;
            }
            bool foundTopic = false;
            int startUpdIndx = 0;
            int indexToInsert = 0;
            // Read before any changes; ignored when a target row is passed in, as the Move methods
            // do.
            bool dropLocationAppearsAfter = this.lstItems.InsertionMark.AppearsAfterItem;
            // A target row passed in is used without reading the event args, which is why the Move
            // methods can pass null.
            ListViewItem itemAtMousePos = droppedOnListViewItem;
            if (itemAtMousePos == null)
            {
                Point currentMousePosition = this.PointToClient(new Point(e.X, e.Y));
                itemAtMousePos = lstItems.GetItemAt(currentMousePosition.X, currentMousePosition.Y);
            }
            // The row about 40 px above the list's bottom is remembered so ResetSelectedItems can
            // scroll it back into view after the reload.
            ListViewItem itemTopVisible = droppedOnListViewItem;
            if (itemTopVisible == null)
            {
                itemTopVisible = lstItems.GetItemAt(this.lstItems.Bounds.Left + 20, this.lstItems.Bounds.Bottom - 40);
            }
            if (itemTopVisible != null)
            {
                objectScrolledToOnDrop = (InfoObjectRalvotro)itemTopVisible.Tag;
            }
            // A drop below all rows targets the last row.
            if (itemAtMousePos == null && this.lstItems.Items.Count > 0)
            {
                itemAtMousePos = this.lstItems.Items[this.lstItems.Items.Count - 1];
            }
            if (itemAtMousePos != null)
            {
                indexToInsert = itemAtMousePos.Index;
            }
            this.newSelectedItemsAfterDrop = droppedItems;
            // Dropping onto one of the dragged objects changes nothing; dropped topics also make
            // the tree refresh below.
            foreach (InfoObjectRalvotro iof in droppedItems)
            {
                if (iof.InfoObjectId == ((InfoObjectRalvotro)itemAtMousePos.Tag).InfoObjectId)
                {
                    return;
                }
                if (iof.IsTopic)
                {
                    foundTopic = true;
                }
            }
            // dragItemsAreBelow is set when the first dragged object's row has a lower index than
            // the target row.
            bool dragItemsAreBelow = false;
            int origPosOfFirstItemDragged = 0;
            foreach (ListViewItem li in lstItems.Items)
            {
                if (((InfoObjectRalvotro)li.Tag).InfoObjectId == droppedItems[0].InfoObjectId)
                {
                    origPosOfFirstItemDragged = li.Index;
                    if (origPosOfFirstItemDragged >= indexToInsert)
                    {
                        break;
                    }
                    dragItemsAreBelow = true;
                    break;
                }
            }
            // With a target row passed in, the block goes after it when moving down and before it
            // when moving up.
            if (droppedOnListViewItem != null)
            {
                if (dragItemsAreBelow == true)
                {
                    dropLocationAppearsAfter = true;
                }
                else
                {
                    dropLocationAppearsAfter = false;
                }
            }
            // Dropping just before the row right after the dragged block, or just after the row
            // right before it, changes nothing. A single row at 2 dropped before row 3 gives 3 - 1
            // = 2 = 2 + 1 - 1, and a row at 5 dropped after row 4 gives 4 + 1 = 5, so both return.
            if (dropLocationAppearsAfter == false && dragItemsAreBelow == true)
            {
                indexToInsert -= 1;
                if (indexToInsert == (origPosOfFirstItemDragged + droppedItems.Count - 1))
                {
                    return;
                }
            }
            if (dropLocationAppearsAfter == true && dragItemsAreBelow == false)
            {
                indexToInsert += 1;
                if (indexToInsert == origPosOfFirstItemDragged)
                {
                    return;
                }
            }
            // The dropped objects take positions indexToInsert, indexToInsert + 1, and so on, each
            // saved at once.
            int endUbdIndx = indexToInsert;
            foreach (InfoObjectRalvotro fob in droppedItems)
            {
                fob.CustomOrderPosition = endUbdIndx;
                this.dataAccess.UpdateInfoObject(fob, ToDoDeadlineTypes.None, false, false, false, true);
                endUbdIndx++;
            }
            // Moving down: the rows after the dragged block up to the insert index move up by the
            // count. Moving up: the rows from the insert index up to the first dragged row move
            // down by the count. Moving row 5 before row 2 sets it to 2 and rows 2-4 to 3-5.
            if (dragItemsAreBelow == true)
            {
                startUpdIndx = origPosOfFirstItemDragged + droppedItems.Count;
                endUbdIndx = indexToInsert;
                for (int i = startUpdIndx; i <= endUbdIndx; i++)
                {
                    itemAtMousePos = this.lstItems.Items[i];
                    InfoObjectRalvotro fob = (InfoObjectRalvotro)itemAtMousePos.Tag;
                    fob.CustomOrderPosition = i - droppedItems.Count;
                    this.dataAccess.UpdateInfoObject(fob, ToDoDeadlineTypes.None, false, false, false, true);
                }
            }
            else
            {
                startUpdIndx = indexToInsert;
                endUbdIndx = origPosOfFirstItemDragged;
                for (int i = startUpdIndx; i < endUbdIndx; i++)
                {
                    itemAtMousePos = this.lstItems.Items[i];
                    InfoObjectRalvotro fob = (InfoObjectRalvotro)itemAtMousePos.Tag;
                    fob.CustomOrderPosition = i + droppedItems.Count;
                    this.dataAccess.UpdateInfoObject(fob, ToDoDeadlineTypes.None, false, false, false, true);
                }
            }
            // Rows are rebuilt from data access in the stored custom order, with or without
            // subtopics as the paired topic control says.
            this.lstItems.Items.Clear();
            InfoObjectRalvotro parent = null;
            // The topic control may return a fresher copy of the parent topic, which then replaces
            // the field.
            ICollection<InfoObjectRalvotro> itemsToAdd = this.dataAccess.GetAllMembersOfTopic(this.parentTopic, this.parentTopic.UseCustomChildOrdering, !this.pairedTopicControl.ShowSubTopicsInItemsList, true, out parent, true);
            if (parent != null)
            {
                this.parentTopic = parent;
            }
            // ShowItems clears the duplicate set and refills with filters applied.
            this.ShowItems(itemsToAdd, true, false, false);
            // When a topic was moved and the selected tree node is expanded, its children are
            // refreshed so the tree follows the new order.
            if (foundTopic && this.pairedTopicControl != null && this.pairedTopicControl.GetTreeViewTopics().SelectedNode != null && this.pairedTopicControl.GetTreeViewTopics().SelectedNode.IsExpanded)
            {
                CommonTopicControlHandlers.RefreshTreeNodeChildren(this.pairedTopicControl, this.pairedTopicControl.GetTreeViewTopics().SelectedNode, this.dataAccess, null);
            }
            this.ListHasChanged = true;
        }

        private void HandleToDoItemDragDrop(DragEventArgs e, List<InfoObjectRalvotro> droppedItems)
        {
            int newNum = 0;
            int firstUpdIndx = 0;
            // The insertion mark's side is read first; the branches below may override it.
            bool dropLocationAppearsAfter = this.lstItems.InsertionMark.AppearsAfterItem;
            bool dropLocationIsSameItemsList = false;
            int indexOfFirstChild = 0;
            // Reference comparison with the drag source tells a reorder within this list from a
            // drop coming from another list.
            if ((object)this == (object)DragSurfaces.DragFromItemsListControl)
            {
                dropLocationIsSameItemsList = true;
            }
            Point currPoint = this.PointToClient(new Point(e.X, e.Y));
            ListViewItem itemAtMousePos = lstItems.GetItemAt(currPoint.X, currPoint.Y);
            InfoObjectRalvotro removingObject = null;
            // The row 20 px in and 40 px above the bottom is remembered for scrolling back after
            // the drop.
            ListViewItem top = lstItems.GetItemAt(lstItems.Bounds.Left + 20, lstItems.Bounds.Bottom - 40);
            if (top != null)
            {
                objectScrolledToOnDrop = (InfoObjectRalvotro)top.Tag;
            }
            if (droppedItems != null && droppedItems.Count > 0)
            {
                // A drop below the rows, from another grouped list, goes after the last child of
                // the dropped object's group when that group is shown here; otherwise it targets
                // the last row.
                if (itemAtMousePos == null && lstItems.Items.Count > 0)
                {
                    //if the user is dragging from a group they are just going to
                    //want their items back to occupy their place in the previous 
                    //topic, so the item at the mouse is the first in the
                    //control unless it's a group topic
                    if (dropLocationIsSameItemsList == false && this.showingGrouped == true)
                    {
                        bool alreadyFoundGT = false;
                        InfoObjectRalvotro groupToFind = null;
                        foreach (var fob in droppedItems)
                        {
                            if (alreadyFoundGT == true)
                            {
                                break;
                            }
                            else
                            {
                                foreach (ListViewItem li in lstItems.Items)
                                {
                                    InfoObjectRalvotro inst = (InfoObjectRalvotro)li.Tag;
                                    // The first row that is the dropped object itself or its
                                    // parent becomes the target; it counts as the group to extend
                                    // only when the object is a header or the row is the object's
                                    // parent.
                                    if (fob.ContextRelationId == inst.ContextRelationId || (fob.ParentContextRelationId > 0 && fob.ParentContextRelationId == inst.ContextRelationId))
                                    {
                                        itemAtMousePos = li;
                                        alreadyFoundGT = true;
                                        //Found a parent topic with a sibling to the fob.Parent, this means
                                        //that the parentTopic wasn't part of the drag, and the child was right after it
                                        //this means that the topic isn't a group for the children getting dragged and we have to move
                                        //the children to the group topic position when they are dropped
                                        if (fob.IsGroupTopic == false && (fob.ParentContextRelationId <= 0 || fob.ParentContextRelationId != inst.ContextRelationId))
                                        {
                                            break;
                                        }
                                        groupToFind = inst;
                                        break;
                                    }
                                }
                            }
                        }
                        if (groupToFind != null)
                        {
                            // The target then moves down through the group's direct children, and
                            // the drop goes after the last one.
                            for (int i = itemAtMousePos.Index + 1; i < lstItems.Items.Count; i++)
                            {
                                if ((((InfoObjectRalvotro)lstItems.Items[i].Tag).ParentContextRelationId != groupToFind.ContextRelationId))
                                {
                                    break;
                                }
                                else
                                {
                                    itemAtMousePos = lstItems.Items[i];
                                }
                            }
                            dropLocationAppearsAfter = true;
                        }
                    }
                    else
                    {
                        itemAtMousePos = lstItems.Items[lstItems.Items.Count - 1];
                    }
                }
                // The target's current priority (grouped or flat) is the first new priority, and
                // its index is where the row shifting starts or ends.
                if (itemAtMousePos != null)
                {
                    removingObject = (InfoObjectRalvotro)itemAtMousePos.Tag;
                    if (this.showingGrouped == true)
                    {
                        newNum = removingObject.ToDoPriorityGrouped;
                    }
                    else
                    {
                        newNum = removingObject.ToDoPriority;
                    }
                    indexOfFirstChild = itemAtMousePos.Index;
                }

                if (droppedItems != null && droppedItems.Count > 0)
                {
                    // After a header drop only the header is reselected; otherwise all dropped
                    // objects are.
                    if (droppedItems[0].IsGroupTopic)
                    {
                        this.newSelectedItemsAfterDrop = new List<InfoObjectRalvotro>() { droppedItems[0] };
                    }
                    else
                    {
                        this.newSelectedItemsAfterDrop = droppedItems;
                    }
                    if (itemAtMousePos != null)
                    {
                        // Within the same list: dropping a group onto one of its own children, or
                        // onto a primary dragged row, aborts; dropping onto a non-primary dragged
                        // row keeps only the primary objects and scrolls to the first of them.
                        if (dropLocationIsSameItemsList == true)
                        {
                            bool alreadyFoundItem = false;
                            List<InfoObjectRalvotro> tempDroppedItems = new List<InfoObjectRalvotro>(3);
                            foreach (InfoObjectRalvotro fob in droppedItems)
                            {
                                //The parent group is being dropped onto one of its own children
                                if (fob.IsPrimaryDragObject == true && removingObject.ParentContextRelationId > 0 && fob.ContextRelationId == removingObject.ParentContextRelationId)
                                {
                                    return;
                                }
                                if (fob.IsPrimaryDragObject == true)
                                {
                                    tempDroppedItems.Add(fob);
                                }
                                if (fob.InfoObjectId == removingObject.InfoObjectId && fob.ContextRelationId == removingObject.ContextRelationId)
                                {
                                    alreadyFoundItem = true;
                                    if (fob.IsPrimaryDragObject == true)
                                    {
                                        objectScrolledToOnDrop = null;
                                        this.newSelectedItemsAfterDrop = null;
                                        return;
                                    }
                                }
                            }
                            if (alreadyFoundItem == true)
                            {
                                droppedItems = tempDroppedItems;
                                if (tempDroppedItems.Count > 0)
                                {
                                    objectScrolledToOnDrop = tempDroppedItems[0];
                                }
                                this.newSelectedItemsAfterDrop = tempDroppedItems;
                            }
                        }
                    }
                    // From another list only primary objects are kept, unless the first object is
                    // a primary group header, in which case the whole group is kept.
                    if (dropLocationIsSameItemsList == false && droppedItems.Count > 0)
                    {
                        if (droppedItems[0].IsGroupTopic == false || droppedItems[0].IsPrimaryDragObject == false)
                        {
                            List<InfoObjectRalvotro> tempDroppedItems = new List<InfoObjectRalvotro>(droppedItems.Count);
                            foreach (InfoObjectRalvotro fob in droppedItems)
                            {
                                if (fob.IsPrimaryDragObject == true)
                                {
                                    tempDroppedItems.Add(fob);
                                }
                            }
                            droppedItems = tempDroppedItems;
                        }
                    }
                    if (droppedItems.Count > 0)
                    {
                        bool draggingUpwards = false;
                        int indexOfItemAtFirstUnMoved = 0;
                        // The first dropped object's row index is compared with newNum, the
                        // target's priority number, to set draggingUpwards.
                        foreach (ListViewItem li in lstItems.Items)
                        {
                            if (((InfoObjectRalvotro)li.Tag).InfoObjectId == droppedItems[0].InfoObjectId)
                            {
                                indexOfItemAtFirstUnMoved = li.Index;
                                if (indexOfItemAtFirstUnMoved >= newNum)
                                {
                                    break;
                                }
                                draggingUpwards = true;
                                break;
                            }
                        }
                        // Same-list no-op checks work as in HandleCustomOrderDragDrop, on priority
                        // numbers; a drop from another list only adds 1 when the mark is after the
                        // target.
                        if (dropLocationIsSameItemsList == true)
                        {
                            if (dropLocationAppearsAfter == false
                                && draggingUpwards == true)
                            {
                                newNum--;
                                if (newNum == (indexOfItemAtFirstUnMoved + droppedItems.Count))
                                {
                                    return;
                                }
                            }
                            if (dropLocationAppearsAfter == true
                                && draggingUpwards == false)
                            {
                                newNum++;
                                if (newNum == indexOfItemAtFirstUnMoved)
                                {
                                    return;
                                }
                            }
                        }
                        else
                        {
                            if (dropLocationAppearsAfter == true)
                            {
                                newNum++;
                            }
                        }
                        // The deadline for every dropped object comes from this list's deadline
                        // type.
                        DateTime? toDoDate = CalendarFunctions.GetToDoDateFromDeadlineType(this.toDoItemsListType);
                        // Dropped objects get consecutive priorities from newNum; headers coming
                        // from another list are skipped and counted, and only to-do objects
                        // advance the number.
                        int startUpdIndx = newNum;
                        int skippedGroupTopics = 0;
                        foreach (InfoObjectRalvotro fob in droppedItems)
                        {
                            if (fob.IsGroupTopic == true && dropLocationIsSameItemsList == false)
                            {
                                skippedGroupTopics++;
                                continue;
                            }
                            else
                            {
                                // Everything but group headers is marked as a to-do here.
                                if (fob.IsGroupTopic == false)
                                {
                                    fob.IsToDo = true;
                                }
                                // Priorities are only set when there is a target row; with an
                                // empty list only the to-do flag and deadline change.
                                if (itemAtMousePos != null)
                                {
                                    if (this.showingGrouped == true)
                                    {
                                        fob.ToDoPriorityGrouped = startUpdIndx;
                                    }
                                    else
                                    {
                                        fob.ToDoPriority = startUpdIndx;
                                    }
                                }
                                fob.ToDoDeadline = toDoDate;
                                this.dataAccess.UpdateInfoObject(fob, toDoItemsListType, false, false, false, true);
                                if (fob.IsToDo == true)
                                {
                                    startUpdIndx++;
                                }
                            }
                        }
                        // Same list, moving down: each to-do row between the dragged block and the
                        // target has its priority lowered by the number dropped, since the
                        // expression reduces to old priority minus count; with 2 dropped, priority
                        // 7 becomes 5.
                        if (dropLocationIsSameItemsList == true)
                        {
                            if (draggingUpwards == true)
                            {
                                firstUpdIndx = indexOfItemAtFirstUnMoved + droppedItems.Count;
                                startUpdIndx = newNum;
                                for (int i = firstUpdIndx; i <= indexOfFirstChild; i++)
                                {
                                    itemAtMousePos = lstItems.Items[i];
                                    InfoObjectRalvotro fob = (InfoObjectRalvotro)itemAtMousePos.Tag;
                                    if (fob.IsToDo == true)
                                    {

                                        if (this.showingGrouped == true)
                                        {
                                            fob.ToDoPriorityGrouped = startUpdIndx - (droppedItems.Count + (startUpdIndx - fob.ToDoPriorityGrouped));
                                        }
                                        else
                                        {
                                            fob.ToDoPriority = startUpdIndx - (droppedItems.Count + (startUpdIndx - fob.ToDoPriority));
                                        }
                                        this.dataAccess.UpdateInfoObject(fob, toDoItemsListType, false, false, false, true);
                                        startUpdIndx++;
                                    }
                                }
                            }
                            else
                            {
                                // Same list, moving up: rows from the target (or just after it) up
                                // to the first dragged row get priorities from newNum plus the
                                // number dropped; with newNum 3 and one dropped object they get 4,
                                // 5, and so on.
                                if (dropLocationAppearsAfter == true)
                                {
                                    firstUpdIndx = indexOfFirstChild + 1;
                                }
                                else
                                {
                                    firstUpdIndx = indexOfFirstChild;
                                }
                                if (droppedItems[0].IsGroupTopic == true)
                                {
                                    skippedGroupTopics = 1;
                                }
                                else
                                {
                                    skippedGroupTopics = 0;
                                }
                                startUpdIndx = newNum;
                                for (int i = firstUpdIndx; i < indexOfItemAtFirstUnMoved; i++)
                                {
                                    itemAtMousePos = lstItems.Items[i];
                                    InfoObjectRalvotro fob = (InfoObjectRalvotro)itemAtMousePos.Tag;
                                    // Rows without a stored id are not saved, and only to-do rows
                                    // advance the numbering.
                                    if (fob.InfoObjectId > 0)
                                    {
                                        if (this.showingGrouped == true)
                                        {
                                            fob.ToDoPriorityGrouped = startUpdIndx + droppedItems.Count - skippedGroupTopics;
                                        }
                                        else
                                        {
                                            fob.ToDoPriority = startUpdIndx + droppedItems.Count - skippedGroupTopics;
                                        }
                                        this.dataAccess.UpdateInfoObject(fob, toDoItemsListType, false, false, false, true);
                                    }
                                    if (fob.IsToDo == true)
                                    {
                                        startUpdIndx++;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // From another list: every to-do row from the target on, other than
                            // headers, gets newNum plus the number of non-header objects dropped
                            // plus its distance from the start; here every row advances the count,
                            // even the ones skipped.
                            if (dropLocationAppearsAfter == true)
                            {
                                firstUpdIndx = indexOfFirstChild + 1;
                            }
                            else
                            {
                                firstUpdIndx = indexOfFirstChild;
                            }
                            startUpdIndx = newNum;
                            for (int i = firstUpdIndx; i < lstItems.Items.Count; i++)
                            {
                                itemAtMousePos = lstItems.Items[i];
                                InfoObjectRalvotro fob = (InfoObjectRalvotro)itemAtMousePos.Tag;
                                if (fob.IsToDo == true && fob.IsGroupTopic == false)
                                {
                                    if (this.showingGrouped == true)
                                    {
                                        fob.ToDoPriorityGrouped = startUpdIndx + (droppedItems.Count - skippedGroupTopics);
                                    }
                                    else
                                    {
                                        fob.ToDoPriority = startUpdIndx + (droppedItems.Count - skippedGroupTopics);
                                    }
                                    this.dataAccess.UpdateInfoObject(fob, toDoItemsListType, false, false, false, true);
                                }
                                startUpdIndx++;
                            }
                        }
                        // Once all priorities are written, the owner is called so other to-do
                        // lists can reload.
                        if (this.updateToDoItemsControlsCallBack != null)
                        {
                            this.updateToDoItemsControlsCallBack();
                        }
                    }
                }
            }
        }

        private void lstItems_Leave(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Lets other code end the press and drag state as a mouse-up would; the handler does not
        /// read its event args, so null is passed.
        /// </summary>
        public void TriggerMouseUp()
        {
            this.lstItems_MouseUp(lstItems, null);
        }

        /// <summary>
        /// Ends a press or drag: resets press state, hides the insertion mark and associate hover,
        /// stops the drag-scroll timer, selects the dropped objects again, and attaches the
        /// selection handler if MouseDown detached it.
        /// </summary>
        private void lstItems_MouseUp(object sender, MouseEventArgs e)
        {
            leftMouseButtonIsDown = false;
            leftDownStartPos = new Point(0, 0);
            isDragging = false;
            lstItems.InsertionMark.Index = -1;
            this.associateHoverControl.Visible = false;
            if (this.associateHoverTimer != null)
            {
                this.associateHoverTimer.Stop();
            }
            if (dragScrollTimer.Enabled == true)
            {
                dragScrollTimer.Stop();
            }
            // Runs after every mouse-up; it does nothing unless a drop left objects to select
            // again.
            ResetSelectedItems();
            // Attached again only when MouseDown detached it, so the handler is never attached
            // twice.
            if (multipleSels)
            {
                this.lstItems.SelectedIndexChanged += this.lstItems_SelectedIndexChanged;
                multipleSels = false;
            }
        }

        /// <summary>
        /// Reselects the items of the last drop and scrolls the item that was
        /// in view at the drop back into view.
        /// </summary>
        private void ResetSelectedItems()
        {
            // Each remembered object's row is found by id and context relation and selected.
            if (this.newSelectedItemsAfterDrop != null && this.newSelectedItemsAfterDrop.Count > 0)
            {
                bool ensureVisibleDone = false;
                // The old selection is cleared first, so only the dropped objects end up selected.
                this.lstItems.SelectedItems.Clear();
                foreach (InfoObjectRalvotro item in this.newSelectedItemsAfterDrop)
                {
                    foreach (ListViewItem li in this.lstItems.Items)
                    {
                        InfoObjectRalvotro liFob = (InfoObjectRalvotro)li.Tag;
                        if (liFob.InfoObjectId == item.InfoObjectId && liFob.ContextRelationId == item.ContextRelationId)
                        {
                            li.Selected = true;
                            // Once the remembered row has been scrolled into view, each later
                            // object stops at its first matching row.
                            if (ensureVisibleDone == true)
                            {
                                break;
                            }
                            // When the selected row is itself the remembered object, it is
                            // scrolled into view and the scan for this object stops.
                            if (objectScrolledToOnDrop != null && liFob.InfoObjectId == objectScrolledToOnDrop.InfoObjectId)
                            {
                                ensureVisibleDone = true;
                                li.EnsureVisible();
                                break;
                            }
                        }
                        // The remembered row is scrolled into view whenever the scan passes it,
                        // even if it is not one of the dropped objects.
                        if (objectScrolledToOnDrop != null && liFob.InfoObjectId == objectScrolledToOnDrop.InfoObjectId)
                        {
                            ensureVisibleDone = true;
                            li.EnsureVisible();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recentres the custom-order strip on the right edge while it is visible; the sorting
        /// strip stays put through its anchor.
        /// </summary>
        private void ItemsListControl_Resize(object sender, EventArgs e)
        {
            if (this.customOrderControl != null && this.customOrderControl.Visible == true)
            {
                this.customOrderControl.Location = new Point(this.Width - this.customOrderControl.Width, this.Height / 2 - this.customOrderControl.Height / 2);
            }
            this.prevWidth = this.Width;
        }

        /// <summary>
        /// Filters clicks before HandleMouseClick: a second click less than 150000 ticks (15 ms)
        /// after the handled one is dropped, and any second click resets the stamps. Clicks 10 ms
        /// apart run the handler once; clicks 40 ms apart run it twice.
        /// </summary>
        private void lstItems_MouseClick(object sender, MouseEventArgs e)
        {
            // Mono raises MouseClick at the mouse-up also where the press left its row, and for the right button after
            // it has opened the list's menu (a preview opened now closes it); Windows raises it on a row, before the menu.
            if (lstItems.GetItemAt(e.X, e.Y) == null || e.Button == MouseButtons.Right && lstItems.ContextMenuStrip != null && lstItems.ContextMenuStrip.Visible)
                return;
            // The first click is handled and its time stored; HandleMouseClick stores the time
            // again.
            if (firstMouseClickTicks == 0)
            {
                firstMouseClickTicks = DateTime.Now.Ticks;
                this.HandleMouseClick(sender, e);
            }
            else
            {
                this.nextMouseClickTicks = DateTime.Now.Ticks;
                long ticksDiffMouseClick = this.nextMouseClickTicks - this.firstMouseClickTicks;
                if (ticksDiffMouseClick > 150000)
                {
                    this.HandleMouseClick(sender, e);
                }
                // Both stamps are reset after any second click, so the third click is handled as a
                // first one.
                firstMouseClickTicks = 0;
                this.nextMouseClickTicks = 0;
            }
        }

        /// <summary>
        /// Shows previews and info hovers for a clicked row: loads missing relations, opens the
        /// preview hover, counts contexts or sibling items, and in to-do or surface lists tags rows
        /// that share the clicked row's name.
        /// </summary>
        private void HandleMouseClick(object sender, MouseEventArgs e)
        {
            firstMouseClickTicks = DateTime.Now.Ticks;
            // When right-click selection is prevented, only left-button clicks are handled.
            if (this.preventRightClickSelect == false || leftMouseButtonIsDown == true)
            {
                ListViewItem itemAtMousePos = lstItems.GetItemAt(e.X, e.Y);
                InfoObjectRalvotro tagAikInfoObj = null;
                bool hoveformUsedForPreview = false;
                FuzzyContentSearchScoredDoc scoreMap = null;
                if (itemAtMousePos != null)
                {
                    tagAikInfoObj = (InfoObjectRalvotro)itemAtMousePos.Tag;
                    this.itemWasClicked = true;
                    scoreMap = tagAikInfoObj.FuzzyScoredContentDoc;
                }
                int myHeadOffSet = 0;
                if (this.isStickyWorkSurfaceItemsControl)
                {
                    myHeadOffSet = 35;
                }

                // Any image preview is closed on every handled click.
                if (imagePreview != null && imagePreview.IsDisposed == false)
                {
                    imagePreview.Close();
                }
                // Stored objects whose relations are not loaded yet are reloaded by id; the fuzzy
                // score document and content-result flag are carried over, and the row's Tag is
                // replaced by the reloaded object.
                if (tagAikInfoObj.RelationsArePopulated == false && tagAikInfoObj.InfoObjectId > 0)
                {
                    bool isCSresult = tagAikInfoObj.IsContentSearchResult;
                    this.dataAccess.PopulateRelationsForObject(tagAikInfoObj.InfoObjectId, string.Empty, 0, false, true);
                    InfoObjectRalvotro templateIJAInfoObj = dataAccess.GetItemById(tagAikInfoObj.InfoObjectId, 0, true);
                    if (templateIJAInfoObj != null && templateIJAInfoObj.Relations != null && templateIJAInfoObj.Relations.Count > 0)
                    {
                        tagAikInfoObj = templateIJAInfoObj;
                        templateIJAInfoObj.FuzzyScoredContentDoc = scoreMap;
                        templateIJAInfoObj.IsContentSearchResult = isCSresult;
                        itemAtMousePos.Tag = tagAikInfoObj;

                    }
                }
                if (tagAikInfoObj != null)
                {
                    if (tagAikInfoObj.IsContentSearchResult == false || tagAikInfoObj.IsEvent == true || tagAikInfoObj.IsNote == true)
                    {
                        // First preview path: previews on, the object has a context path, exactly
                        // one row selected and no open shared preview.
                        if (this.previewHoverEnabled == true && hoveformUsedForPreview == false && string.IsNullOrEmpty(tagAikInfoObj.ContextPath) == false && this.lstItems.SelectedItems.Count == 1)
                        {
                            if (GlobalFormOperations.ActivePreviewHoverForm == null || GlobalFormOperations.ActivePreviewHoverForm.IsDisposed == true)
                            {
                                // The preview is placed from this control's screen bounds, or from
                                // the topics tree's bounds when the main window is maximized.
                                Rectangle bds = this.Parent.RectangleToScreen(this.Bounds);
                                if (GlobalsAkin.MainAppWindowIsMaximized && this.pairedTopicControl != null)
                                {
                                    //If main app window is maximized, use the tree
                                    //control as a bounds guide rather than the item list
                                    TreeView tv = this.pairedTopicControl.GetTreeViewTopics();
                                    bds = tv.RectangleToScreen(tv.Bounds);
                                }
                                GlobalFormOperations.ShowPreviewHover(this, tagAikInfoObj, bds, myHeadOffSet, this.dataAccess, false);
                                hoveformUsedForPreview = true;
                            }
                        }
                    }
                }
                // Second path: the single selected row differs from the previous click's row, so
                // the old preview is replaced.
                if (itemAtMousePos != null && this.previewHoverEnabled == true && hoveformUsedForPreview == false && string.IsNullOrEmpty(tagAikInfoObj.ContextPath) == false && this.lstItems.SelectedItems.Count == 1 && this.previousSelectedItem != this.lstItems.SelectedItems[0])
                {   
                    if (tagAikInfoObj != null && (tagAikInfoObj.IsContentSearchResult == false || tagAikInfoObj.IsEvent == true || tagAikInfoObj.IsNote == true))
                    {
                        // When no tracked preview is still open, the list of opened previews is
                        // started anew.
                        bool noOpenPreviews1 = true;
                        for(int i = 0; i<GlobalFormOperations.OpenedPreviewHovers.Count; i++)
                        {
                            if (GlobalFormOperations.OpenedPreviewHovers[i] != null && GlobalFormOperations.OpenedPreviewHovers[i].IsDisposed == false)
                            {
                                noOpenPreviews1 = false;
                            }
                        }
                        if (noOpenPreviews1 == true)
                        {
                            GlobalFormOperations.OpenedPreviewHovers = new List<PreviewHoverForm>(5);
                        }
                        // With more than two previews tracked, every one but the last is told to
                        // close and then closed.
                        if (GlobalFormOperations.OpenedPreviewHovers.Count > 2)
                        {
                            for (int i = 0; i < GlobalFormOperations.OpenedPreviewHovers.Count && GlobalFormOperations.OpenedPreviewHovers.Count - i > 1; i++)
                            {
                                if (GlobalFormOperations.OpenedPreviewHovers[i] != null && GlobalFormOperations.OpenedPreviewHovers[i].IsDisposed == false)
                                {
                                    GlobalFormOperations.OpenedPreviewHovers[i].StartClose();
                                    GlobalFormOperations.OpenedPreviewHovers[i].Close();
                                }
                            }
                        }
                        // A shared preview that has finished loading is closed at once; one still
                        // loading is tracked and told to start closing.
                        if (GlobalFormOperations.ActivePreviewHoverForm != null && GlobalFormOperations.ActivePreviewHoverForm.IsLoadingPreview == false)
                        {
                            GlobalFormOperations.ActivePreviewHoverForm.Close();
                        }
                        else
                        {
                            GlobalFormOperations.OpenedPreviewHovers.Add(GlobalFormOperations.ActivePreviewHoverForm);
                            GlobalFormOperations.ActivePreviewHoverForm.StartClose();
                        }
                        Rectangle bds = this.Parent.RectangleToScreen(this.Bounds);
                        if (GlobalsAkin.MainAppWindowIsMaximized && this.pairedTopicControl != null)
                        {
                            //If main app window is maximized, use the tree
                            //control as a bounds guide rather than the item list
                            TreeView tv = this.pairedTopicControl.GetTreeViewTopics();
                            bds = tv.RectangleToScreen(tv.Bounds);
                        }
                        GlobalFormOperations.ShowPreviewHover(this, tagAikInfoObj, bds, myHeadOffSet, this.dataAccess, false);
                        hoveformUsedForPreview = true;
                    }
                }
                else if (hoveformUsedForPreview == false && tagAikInfoObj != null && GlobalFormOperations.ActivePreviewHoverForm != null)
                {
                    GlobalFormOperations.ActivePreviewHoverForm.Close();
                }
                // Remembered for the next click's changed-row check.
                this.previousSelectedItem = itemAtMousePos;
                // Objects without a context path show how many contexts they have in a small hover
                // 20 px right of and 20 px above the click.
                if (this.parentHoverSuggest == null && string.IsNullOrEmpty(tagAikInfoObj.ContextPath) == true && hoveformUsedForPreview == false)
                {
                    List<Relation> rels = this.dataAccess.GetAllRelationsForObject(tagAikInfoObj.InfoObjectId, true).ToList<Relation>();
                    int fromRelsCount = 0;
                    if (rels != null)
                    {
                        foreach (Relation r in rels)
                        {
                            // Relations where this object is the source are counted, except the
                            // self relation with no parent context, which synthetic suggestion
                            // objects carry.
                            if (r.Source.InfoObjectId == tagAikInfoObj.InfoObjectId)
                            {
                                if (r.ParentContextRelationId == 0 && r.Target.InfoObjectId == tagAikInfoObj.InfoObjectId)
                                {
                                }
                                else
                                {
                                    fromRelsCount++;
                                }
                            }
                        }
                    }
                    string loc = string.Empty + fromRelsCount.ToString() + " Context(s)";
                    HoverObjectInfoForm hif = new HoverObjectInfoForm(string.Empty, loc, this.lstItems.PointToScreen(new Point(e.X + 20, e.Y - 20)), false, true, 200, 12, Color.White, Color.Black, true);
                    hif.Show();
                }
                else if (this.parentHoverSuggest == null)
                {
                    // Search results and work-surface rows that are items in a topic show how many
                    // sibling items their parent topic has.
                    if (this.showingSearchResults || this.isStickyWorkSurfaceItemsControl)
                    {
                        if (tagAikInfoObj.IsItem && tagAikInfoObj.ParentContextRelationId > 0)
                        {
                            // The parent is taken from the first relation's target and reloaded
                            // with the item's parent context.
                            InfoObjectRalvotro parentOfItem = tagAikInfoObj.Relations.ToList<Relation>()[0].Target;
                            parentOfItem = dataAccess.GetTopicById(parentOfItem.InfoObjectId, tagAikInfoObj.ParentContextRelationId, 0, false, true, true);
                            if (parentOfItem != null)
                            {
                                InfoObjectRalvotro topicUsed = null;
                                ICollection<InfoObjectRalvotro> allItems = dataAccess.GetAllMembersOfTopic(parentOfItem, false, true, false, out topicUsed, true);
                                if (topicUsed != null)
                                {
                                    parentOfItem = topicUsed;
                                }
                                // The count excludes the clicked item: a topic with 5 members
                                // shows "4 Sibling Items".
                                string nItems = (allItems.Count - 1).ToString() + " Sibling Items";
                                HoverObjectInfoForm hi = new HoverObjectInfoForm(string.Empty, nItems, lstItems.PointToScreen(new Point(e.X + 20, e.Y - 20)), false, true, 200, 12, Color.White, Color.Black, true);
                                hi.Show();
                            }
                            else
                            {
                                FileOperationsCommon.TraceException(new Exception("Parent cannot be null!"), "ItemsListControl.lstItems_MouseClick", null, false, GlobalsAkin.ProductVersion);
                            }

                        }
                    }
                }
                // In to-do and work-surface lists, clicking an item tags every other row with the
                // same name: blue for the same object in another context, orange for a different
                // object with the same name.
                if (this.toDoItemsListType != ToDoDeadlineTypes.None || this.isStickyWorkSurfaceItemsControl == true)
                {
                    if (tagAikInfoObj != null && tagAikInfoObj.IsItem == true)
                    {
                        // Tags from the previous click are closed before new ones are built.
                        if (this.sameNameInfoHovers != null && this.sameNameInfoHovers.Count > 0)
                        {
                            foreach (HoverObjectInfoForm form in this.sameNameInfoHovers)
                            {
                                form.Close();
                            }
                        }
                        this.sameNameInfoHovers = new List<HoverObjectInfoForm>(4);
                        HoverObjectInfoForm h2 = null;
                        foreach (ListViewItem item in this.lstItems.Items)
                        {
                            InfoObjectRalvotro itemFob = (InfoObjectRalvotro)item.Tag;
                            string displayText = null;
                            Color backColor = Color.White;
                            Color foreColor = Color.Black;
                            if (itemFob.CurrentValue == tagAikInfoObj.CurrentValue && itemFob.ContextRelationId != tagAikInfoObj.ContextRelationId && itemFob.InfoObjectId == tagAikInfoObj.InfoObjectId)
                            {
                                displayText = "<- Same Item Different Context";
                                backColor = Color.FromArgb(137, 190, 254);
                                foreColor = Color.Black;
                            }
                            if (itemFob.CurrentValue == tagAikInfoObj.CurrentValue && itemFob.ContextRelationId != tagAikInfoObj.ContextRelationId && itemFob.InfoObjectId != tagAikInfoObj.InfoObjectId)
                            {
                                displayText = "<- Different Item Same Name";
                                backColor = Color.FromArgb(253, 197, 66);
                                foreColor = Color.Black;
                            }
                            if (string.IsNullOrEmpty(displayText) == false)
                            {
                                // Only rows whose top lies within the list's visible screen bounds
                                // get a tag, placed 200 px right of the row's left edge.
                                Rectangle mainBounds = this.RectangleToScreen(lstItems.Bounds);
                                Rectangle itemBounds = lstItems.RectangleToScreen(item.Bounds);
                                if (itemBounds.Top >= mainBounds.Top && itemBounds.Top <= mainBounds.Bottom)
                                {
                                    h2 = new HoverObjectInfoForm(string.Empty, displayText, lstItems.PointToScreen(new Point(item.Bounds.Left + 200, item.Bounds.Top)), false, true, 225, 12, backColor, foreColor, false);
                                    h2.Opacity = 1.0;
                                    this.sameNameInfoHovers.Add(h2);
                                }
                            }
                        }
                        // Tags are created fully opaque, then shown and set to 75% opacity.
                        foreach (HoverObjectInfoForm form in this.sameNameInfoHovers)
                        {
                            form.Show();
                            form.Opacity = 0.75;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Designer dispose: the components container, which holds imageList1, is disposed with the
        /// control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Public so other instances and helper controls can reach the list directly; created in
        /// LoadCustomListView, not in InitializeComponent.
        /// </summary>
        public ListViewWithScrollDetect lstItems;
        private System.Windows.Forms.ColumnHeader colItemName;
        private System.Windows.Forms.ColumnHeader colItemType;
        private System.Windows.Forms.ColumnHeader colItemCreateDate;
        private System.Windows.Forms.ColumnHeader colItemModDate;
        /// <summary>
        /// Icon order matters: AddItemToListView and RefreshObjectInView pick icons by index 0-7 as
        /// named in InitializeComponent.
        /// </summary>
        private ImageList imageList1;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ItemsListControl));
            this.colItemType = new System.Windows.Forms.ColumnHeader();
            this.colItemName = new System.Windows.Forms.ColumnHeader();
            this.colItemCreateDate = new System.Windows.Forms.ColumnHeader();
            this.colItemModDate = new System.Windows.Forms.ColumnHeader();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // colItemType
            // 
            this.colItemType.Text = "";
            this.colItemType.Width = 80;
            // 
            // colItemName
            // 
            this.colItemName.Text = "Item Name";
            this.colItemName.Width = 280;
            // 
            // colItemCreateDate
            // 
            this.colItemCreateDate.Text = "Created";
            this.colItemCreateDate.Width = 80;
            // 
            // colItemModDate
            // 
            this.colItemModDate.Text = "Modified";
            this.colItemModDate.Width = 80;
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "LinkedItem.jpg");
            this.imageList1.Images.SetKeyName(1, "WebUrlIcon2424.ico");
            this.imageList1.Images.SetKeyName(2, "AssociateBackGround.ico");
            this.imageList1.Images.SetKeyName(3, "TopicIcon3D2424.jpg");
            this.imageList1.Images.SetKeyName(4, "LinkedTopic.ico");
            this.imageList1.Images.SetKeyName(5, "EmailIcon2424.png");
            this.imageList1.Images.SetKeyName(6, "EmailWithAttachmentIcon2424.png");
            this.imageList1.Images.SetKeyName(7, "Inversion3D_2424.jpg");
            // 
            // ItemsListControl
            // 
            this.AllowDrop = true;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "ItemsListControl";
            this.Size = new System.Drawing.Size(437, 304);
            this.Load += new System.EventHandler(this.ItemsListControl_Load);
            this.Resize += new System.EventHandler(this.ItemsListControl_Resize);
            this.ResumeLayout(false);

        }

        #endregion

    }
}
