/*
 * Hosts a floating viewer window that shows a topics tree beside an items list. The list is filled
 * either from objects handed to LoadObjects or from searches typed into the find box. The
 * constructor stores the data access and selection callbacks and calls Show, whose Load event
 * builds the split panel; LoadObjects and the search path then use that panel and the tree and
 * list controls that LoadObjects caches. Typing restarts a short timer whose tick fills a
 * suggestions popup, and Return runs a full search. A global mouse hook pauses the background scan
 * while the pointer is over the tree and closes the popup when the pointer strays.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.InteropServices;
using DorneRix.Ralvotro.WCFSharedContracts;
using DorneRix.Ralvotro.CommonAnalytics.Compare;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.ProcessManagement;
using DorneRix.Ralvotro.CommonAnalytics;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public partial class FlingTopicForm : RalvotroFormBase, IFlingControlSource
    {
        /// <summary>
        /// Hint text shown in the find box while it holds no input; it matches the designer's
        /// initial Text. The text-box handlers compare against it to tell the hint from real input,
        /// so text equal to this string is treated as no input.
        /// </summary>
        const string FindTopicLabel = "Find Topics and Items";
        /// <summary>
        /// Milliseconds without a qualifying key before the suggestions popup is queried; each such
        /// key restarts the count.
        /// </summary>
        const int SearchTimerInterval = 200;
        /// <summary>
        /// Milliseconds after the latest restart of scanUnPauseTimer before it fires and, for a
        /// Client process, resumes the scan.
        /// </summary>
        const int ScanUnPauseTimerInterval = 3000;
        /// <summary>
        /// Location passed to the constructor, kept so Load can put the window back there after
        /// building its controls.
        /// </summary>
        private Point newLocation = new Point(0,0);
        /// <summary>
        /// Toggled only by the Keep Open menu item, which the designer hides; within this class it
        /// is otherwise read only through KeepOpen.
        /// </summary>
        private bool keepOpen;
        /// <summary>
        /// Suggestions popup under the find box; null and disposed both mean no popup is open, and
        /// HandleHoverSuggest creates a new one in either case.
        /// </summary>
        private HoverSuggestionsForm suggestHover;
        /// <summary>
        /// Backs IsActiveSource; nothing in this class sets it other than that property.
        /// </summary>
        private bool itemClicked;
        private ICollection<InfoObjectRalvotro> clickedInfoObjects;
        private bool dragStarted;
        /// <summary>
        /// Object the similar-objects menu searches from. Only the topic and item selection
        /// handlers set it; LoadObjects declares a local of the same name that hides this field.
        /// </summary>
        private InfoObjectRalvotro selectedObject;
        IDataAccess dataAccess;
        /// <summary>
        /// Split panel created in Load; it is null until Load has run, so everything that touches
        /// it needs the form to have been shown first.
        /// </summary>
        private TopicsItemsSplitPanelControl splitPaneControl;
        /// <summary>
        /// topicControl and itemsListControl are cached from the split panel by LoadObjects, not by
        /// Load. SearchAkin, the similar-objects menu and the suggestion handler therefore need
        /// LoadObjects to have run once.
        /// </summary>
        private TopicControl topicControl;
        private ItemsListControl itemsListControl;
        /// <summary>
        /// Outer fling source handed to the split panel factory; Load then makes this form the
        /// fling source of the tree and list controls.
        /// </summary>
        private IFlingControlSource flingControlSource;
        /// <summary>
        /// Callbacks supplied by the caller and passed on to the split panel at creation. This
        /// form's own SetSelectedTopicHandler and SetSelectedItemHandler are separate methods,
        /// which LoadObjects adds to the tree and list.
        /// </summary>
        private SetSelectedAkinObjectDelegate setSelectedTopicHandler;
        private SetSelectedAkinObjectDelegate setSelectedItemHandler;
        private GetRegisteredOpenItemsDelegate getRegisteredOpenItemsHandler;
        /// <summary>
        /// Debounce timer for suggestions; Load creates it, and it is stopped on Return, on each
        /// tick and on closing.
        /// </summary>
        private System.Windows.Forms.Timer searchTimer;
        /// <summary>
        /// Key event from the latest key that restarted searchTimer; the tick passes it on so
        /// HandleHoverSuggest can tell a Down arrow from other keys.
        /// </summary>
        private KeyEventArgs keyDownArgs;
        /// <summary>
        /// One-shot resume timer created in the constructor; a pause while the scan runs stops and
        /// restarts it, so resuming waits for the full interval after the latest pause.
        /// </summary>
        private System.Windows.Forms.Timer scanUnPauseTimer;
        /// <summary>
        /// Copied from the constructor and passed to the split panel factory in Load.
        /// </summary>
        private bool isWcfClient;
        /// <summary>
        /// Flag values for the user32 SetWindowPos call. EnsureIsOnTop combines NOMOVE, NOSIZE,
        /// NOACTIVATE and SHOWWINDOW so that only the Z order changes and the window is shown
        /// without taking focus.
        /// </summary>
        const short SWP_NOMOVE = 0X2;
        const short SWP_NOSIZE = 1;
        const short SWP_NOZORDER = 0X4;
        const short SWP_NOACTIVATE = 0x0010;
        const int SWP_SHOWWINDOW = 0x0040;
        const int HWND_TOPMOST = -1;
        /// <summary>
        /// Binds to the Win32 SetWindowPos export; where user32 is absent the call throws, and
        /// EnsureIsOnTop catches that.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetWindowPos")]
        public static extern IntPtr SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int x, int Y, int cx, int cy, int wFlags);
        /// <summary>
        /// Auto-property with its own storage, independent of the isWcfClient field that the
        /// constructor fills.
        /// </summary>
        public bool IsWcfClient { get; set; }
        public bool DragStarted
        {
            get { return dragStarted; }
            set { dragStarted = value; }
        }
        public ICollection<InfoObjectRalvotro> ClickedInfoObjects
        {
            get { return clickedInfoObjects; }
            set { clickedInfoObjects = value; }
        }
        /// <summary>
        /// Exposes itemClicked under the name IsActiveSource; the value is only stored here, never
        /// computed.
        /// </summary>
        public bool IsActiveSource
        {
            get { return itemClicked; }
            set { itemClicked = value; }
        }
        public bool KeepOpen
        {
            get { return keepOpen; }
            set { keepOpen = value; }
        }
        
        /// <summary>
        /// Stores the collaborators, creates the scan resume timer and shows the window. Because
        /// Show raises Load, the split panel exists by the time the constructor returns. The search
        /// timer also exists only from Load on.
        /// </summary>
        public FlingTopicForm(Point setLocation, IDataAccess setDataAccess, IFlingControlSource setFlingControlSource,
            SetSelectedAkinObjectDelegate setSelectedTopicCallback, SetSelectedAkinObjectDelegate setSelectedItemCallback, GetRegisteredOpenItemsDelegate setGetRegisteredOpenItemsCallback,
            bool setIsWcfClient)
        {
            InitializeComponent();
            Location = setLocation;
            newLocation = setLocation;
            dataAccess = setDataAccess;
            flingControlSource = setFlingControlSource;
            setSelectedTopicHandler = setSelectedTopicCallback;
            setSelectedItemHandler = setSelectedItemCallback;
            getRegisteredOpenItemsHandler = setGetRegisteredOpenItemsCallback;
            isWcfClient = setIsWcfClient;
            scanUnPauseTimer = new System.Windows.Forms.Timer();
            scanUnPauseTimer.Interval = ScanUnPauseTimerInterval;
            scanUnPauseTimer.Tick += new EventHandler(scanUnPauseTimer_Tick);
            // Showing from inside the constructor raises Load at once, before the caller gets the
            // reference back.
            Show();
        }
        /// <summary>
        /// Instance form of the static EnsureIsOnTop, applied to this window.
        /// </summary>
        public void EnsureIsOnTop()
        {
            EnsureIsOnTop(this);
        }
        /// <summary>
        /// Raises a window of the program (this one, a work surface) to the top of the Z order without activating it.
        /// </summary>
        internal static void EnsureIsOnTop(Form form)
        {
            try
            {
                // Passing 0 as hWndInsertAfter means HWND_TOP, which places the window above other
                // non-topmost windows. The zero position and size are ignored because of
                // SWP_NOMOVE and SWP_NOSIZE.
                SetWindowPos(form.Handle, 0, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOACTIVATE | SWP_SHOWWINDOW );
            }
            catch (Exception ex) when (ex is EntryPointNotFoundException || ex is DllNotFoundException)
            {
                // No user32 under Mono: the managed way to the top of the Z order
                form.BringToFront();
            }
        }
        /// <summary>
        /// Builds the split panel inside panelTopicsItems and makes this form the fling source of
        /// its tree and list. It then restores the constructor's location, creates the search timer
        /// and sets the starting size of 681 by 330. Last, it subscribes to the global mouse hook,
        /// which FormClosing removes.
        /// </summary>
        private void FlingTopicForm_Load(object sender, EventArgs e)
        {
            // Keeps the title font family but sets its size to 9 points.
            FormTitleFont = new Font(FormTitleFont.FontFamily, 9);
            // The starting rectangle is derived from the form size at this moment; Dock = Fill
            // below then makes the panel follow panelTopicsItems.
            splitPaneControl = FactoryFormsAndControls.CreateTopicsItemsSplitPanelControl("topicView",
                new Rectangle(0,30, this.Width-10, this.Height-5), panelTopicsItems, 450,
                flingControlSource, setSelectedTopicHandler, setSelectedItemHandler,
                true, getRegisteredOpenItemsHandler, dataAccess, isWcfClient,
                null, "Items having names like search");
            splitPaneControl.Dock = DockStyle.Fill;
            // Integer division happens first, so the topics side gets four ninths of the width,
            // rounded down. A width of 681 would give 681 / 9 = 75, times 4 = 300 pixels. The
            // width used is the one before Width = 681 further down.
            splitPaneControl.splitContainer1.SplitterDistance = this.Width / 9 * 4;  // always leave more space for items
            // Routes the fling-source calls of the tree and list to this form instead of to the
            // outer source held in flingControlSource.
            splitPaneControl.TopicControl.ParentFlingControlSource = this;
            splitPaneControl.ItemsControl.ParentFlingControlSource = this;
            // Reapplies the location captured in the constructor after the panel has been built.
            Location = newLocation;
            searchTimer = new System.Windows.Forms.Timer();
            searchTimer.Interval = SearchTimerInterval;
            searchTimer.Tick += new EventHandler(searchTimer_Tick);
            Width = 681;
            Height = 330;
            
            // The hook is reached through its type and is global, so this subscription keeps the
            // form reachable and receiving moves until FormClosing removes it.
            GlobalMouseKeyboardHooker.MouseMove += new EventHandler<MouseKeyboard.MouseEventArgsRalvotro>(MouseMove_Handler);
            // Turning TopMost on and straight off raises the window above others once without
            // leaving it pinned; the Keep On Top menu item is what pins it.
            TopMost = true;
            TopMost = false;
        }
        public void EnsureSelectedIsVisible()
        {

        }
    
        /// <summary>
        /// Undoes what Load and the search path set up: the global mouse subscription, this form's
        /// entry in the shared list of open context views, any pending suggestion tick and the
        /// popup.
        /// </summary>
        private void FlingTopicForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Removing a freshly created delegate works because delegates compare equal by target
            // and method, so this detaches the one added in Load.
            GlobalMouseKeyboardHooker.MouseMove -= new EventHandler<MouseKeyboard.MouseEventArgsRalvotro>(MouseMove_Handler);
            GlobalFormOperations.activeContextViewForms.Remove(this);
            // A key typed just before the close restarted the timer; its tick would reach the closed form's controls
            searchTimer.Stop();
            // The removed mouse-move handler is what closed the suggestions popup; it goes with the viewer
            CloseSuggestionsPopup();
        }
        /// <summary>
        /// Closes and disposes the popup and clears the field, so the next suggestion tick builds a
        /// new one; does nothing when no live popup exists.
        /// </summary>
        private void CloseSuggestionsPopup()
        {
            if (suggestHover != null && !suggestHover.IsDisposed)
            {
                suggestHover.Close();
                suggestHover.Dispose();
                suggestHover = null;
            }
        }
        /// <summary>
        /// Handles every global mouse move while the form is open. The coordinates are tested
        /// against screen rectangles, so they are screen positions. The scan is paused while the
        /// pointer is over a topic tree that has nodes, and the suggestions popup closes once the
        /// pointer is neither over the find box nor near the popup.
        /// </summary>
        private void MouseMove_Handler(object sender, MouseEventArgs e)
        {
            Point mousePoint = new Point(e.X, e.Y);
            if (GlobalFormOperations.PointIsWithinBounds(mousePoint, splitPaneControl.RectangleToScreen(splitPaneControl.TopicControl.Bounds)))
            {
                if (splitPaneControl.TopicControl.GetTreeViewTopics().Nodes.Count > 0)
                {
                    PauseScanAndStartTimer();
                }
                 
            }
            if (suggestHover != null && !suggestHover.IsDisposed)
            {
                // check that the mouse is not within the suggestions form
                bool mouseIsInSuggestionsForm = false;
                // The popup rectangle is moved 50 pixels up and left and grown by 50, which widens
                // it only on the left and top. For example, a popup at (100, 200) sized 300 by 150
                // gives (50, 150) sized 350 by 200, which still ends at x 400 and y 350, like the
                // popup.
                int margin = 50;
                Point marginPoint = suggestHover.Location;
                marginPoint.X = marginPoint.X - margin;
                marginPoint.Y = marginPoint.Y - margin;
                Size marginSize = suggestHover.Size;
                marginSize.Height = marginSize.Height + margin;
                marginSize.Width = marginSize.Width + margin;
                // A pointer resting on the find box counts as inside, so moving from the box
                // toward the popup does not close it.
                if (GlobalFormOperations.PointIsWithinBounds(mousePoint, this.RectangleToScreen(txtFindTopics.Bounds)))
                {
                    mouseIsInSuggestionsForm = true;
                }
                if (!mouseIsInSuggestionsForm)
                {
                    Rectangle r = new Rectangle(marginPoint, marginSize);
                    // Close on a modelessly shown form disposes it, which is why the kept
                    // reference is treated as no popup through the IsDisposed checks.
                    if (GlobalFormOperations.PointIsWithinBounds(mousePoint, r))
                    {
                        mouseIsInSuggestionsForm = true;
                    }
                    if (!mouseIsInSuggestionsForm)
                    suggestHover.Close();
                }
            }
        }
        /// <summary>
        /// Returns true only when this call paused a running scan. In that case the resume timer is
        /// stopped and started again, so repeated calls keep pushing the resume 3000 ms past the
        /// latest one. When the scan is not running, a Client process still starts the timer so
        /// that a resume follows.
        /// </summary>
        public bool PauseScanAndStartTimer()
        {
            // needed in case scan was fired by some other node-loading operation while items searching --
            // also for search from FormSearch and from search text box in this form
            bool scanPaused = false;
            if (dataAccess.GetScanStatus().StatusType == ScanStatusTypes.Running)
            {
                scanUnPauseTimer.Stop();  // if was already running
                dataAccess.PauseScanProcessing();
                scanPaused = true;
                scanUnPauseTimer.Start();
            }
    
            else
            {
                if (dataAccess.GetProcessSyncType() == CommonTypes.ProcessSyncType.Client)
                {
                    scanUnPauseTimer.Start();
                }
            }
            return scanPaused;
        }
        /// <summary>
        /// Fires once per start: it stops itself, then asks for the scan to resume only when this
        /// process syncs as Client.
        /// </summary>
        private void scanUnPauseTimer_Tick(object sender, EventArgs e)
        {
            scanUnPauseTimer.Stop();
            if (dataAccess.GetProcessSyncType() == CommonTypes.ProcessSyncType.Client)
            {
                dataAccess.ResumeScanProcessing();
            }
        }
        public void TriggerMouseUp()
        {
        }
        /// <summary>
        /// Used to create a topic view without "related" folder because is an item view, or has object context view like search results 
        /// </summary>
        /// <param name="objectsToLoad"></param>
        public void LoadObjects(ICollection<InfoObjectRalvotro> objectsToLoad)
        {
            // Pauses a running scan first. When the scan was running, the method waits 0.3 s on
            // the calling thread before reading from dataAccess.
            bool scanPaused = PauseScanAndStartTimer();
            if (scanPaused)
            {
                Thread.Sleep(TimeSpan.FromSeconds(0.3));
            }
            // Caches the tree and list controls from the split panel built in Load; SearchAkin and
            // the menu handlers use these fields from here on.
            topicControl = splitPaneControl.TopicControl; // this has to be after split panel is created in load event
            itemsListControl = splitPaneControl.ItemsControl;
            // SelectingNodes stays true for the whole load and is cleared at the end of the
            // method.
            topicControl.SelectingNodes = true;
            if (objectsToLoad != null)
            {
                TreeView treeViewTopics = topicControl.GetTreeViewTopics();
                // Subscribes this form's own handlers, so selections in the tree and list update
                // selectedObject and the menu text.
                topicControl.SetSelectedTopicHandler += SetSelectedTopicHandler;
                topicControl.SetSelectedItemHandler += SetSelectedItemHandler;
                itemsListControl.SetSelectedItemHandler += SetSelectedItemHandler;
                // This local hides the field of the same name, so loading never changes what the
                // similar-objects menu searches from.
                InfoObjectRalvotro selectedObject = null;
                InfoObjectRalvotro lastAddedInfoObject = null;
                // Only a single-object load gets a lastAddedInfoObject and the extra expansion and
                // name-match work below; with several objects, each one is just added.
                if (objectsToLoad.Count == 1)
                {
                    lastAddedInfoObject = objectsToLoad.ToList()[0];
                }
                foreach(InfoObjectRalvotro loadObject in objectsToLoad)
                {
                    // Each loaded object is recorded as recent before it is placed in the tree.
                    dataAccess.AddRecentObject(loadObject, true);
                    selectedObject = null;
                    if (loadObject.IsTopic)
                    {
                        List<InfoObjectRalvotro> startingParentTopics = null;
                        selectedObject = ObjectCloning.CopyTopic(loadObject);
                        startingParentTopics = GetParentTopicsRootFirst(selectedObject, dataAccess); // recursive cloning won't work with topic loophole
                        if (startingParentTopics != null)
                        {
                            // The topic is appended as the final step of its ancestor path when
                            // the path has several steps, or one step whose ContextPath differs
                            // from the topic's. A path holding only the topic itself, which
                            // GetParentTopicsRootFirst returns for a self-rooted topic, stays as
                            // it is. For example, ancestors [A, B] become [A, B, topic].
                            if (startingParentTopics.Count > 1)
                            {
                                startingParentTopics.Add(selectedObject);
                            }
                            else if (startingParentTopics.Count == 1 &&
                                startingParentTopics[0].ContextPath != selectedObject.ContextPath)
                            {
                                startingParentTopics.Add(selectedObject);
                            }
                        }
                        
                        CommonTopicControlHandlers.LoadTopicIntoTree(selectedObject, topicControl.GetTreeViewTopics(), lastAddedInfoObject, 0, startingParentTopics, false, false, dataAccess, true);
                        
                        if (objectsToLoad.Count == 1)
                        {
                            // Picks the root node to expand. This is normally the first, but it is
                            // the second when the topic's ContextPath differs from its
                            // CurrentValue and the tree has more than one root.
                            int topicSelectedNodeIndex = 0;
                            if (selectedObject.ContextPath != selectedObject.CurrentValue)
                            {
                                if (treeViewTopics.Nodes.Count > 1)
                                {
                                    topicSelectedNodeIndex = 1; // if context path shown as a root parent
                                }
                            }
                            // Ids already added as name matches, so the last-name pass below does
                            // not add them a second time.
                            HashSet<long> pathTerminalIds = new HashSet<long>();
                            pathTerminalIds.Add(selectedObject.InfoObjectId);
                            // Assumes LoadTopicIntoTree left a root node at the chosen index.
                            treeViewTopics.Nodes[topicSelectedNodeIndex].Expand();
                            if (startingParentTopics != null)
                            {
                                // expand the selected object's parents
                                List<InfoObjectRalvotro> parentsList = startingParentTopics.ToList();
                                // Finds the first child that matches the path's first step by
                                // ContextRelationId and CurrentValue, selects it and lets
                                // ExpandNode open the rest of the path; only the first match is
                                // used.
                                foreach (TreeNode childNode in treeViewTopics.Nodes[topicSelectedNodeIndex].Nodes)
                                {
                                    InfoObjectRalvotro childTopic = (InfoObjectRalvotro)childNode.Tag;
                                    if (parentsList.Count > 0 && childTopic.ContextRelationId == parentsList[0].ContextRelationId && childTopic.CurrentValue == parentsList[0].CurrentValue)
                                    {
                                        treeViewTopics.SelectedNode = childNode;
                                        CommonTopicControlHandlers.ExpandNode(childNode, parentsList, treeViewTopics, true, childTopic);
                                        break;
                                    }
                                }
                            }
                            // select any people or organizations having the same name even if they were found to be similar by keywords etc.
                            if (selectedObject.IsPerson || selectedObject.IsOrganization)
                            {
                                // Searches by the topic's own name and turns the responses into
                                // scored matches. Persons or organizations scoring at least 0.5
                                // that are not the topic itself are added as extra grayed root
                                // nodes.
                                ICollection<SearchResultGeneric> personSearchResults = dataAccess.SearchTopicsAndItems(selectedObject.CurrentValue, false, null, null, false, true, true);
                                ICollection<InfoObjectSearchCompareResult> personSearchCompareResults = GlobalFormOperations.GetInfoObjectSearchResultsFromSearchResponses(personSearchResults, false, true, dataAccess, false);
                                foreach (InfoObjectSearchCompareResult personSearchCompareResult in personSearchCompareResults)
                                {
                                    if (personSearchCompareResult.ResultInfoObject.IsPerson || personSearchCompareResult.ResultInfoObject.IsOrganization)
                                    {
                                        if (personSearchCompareResult.SimilarityScore >= 0.5 && // it would already be the same as the last item, if it was a person or organization
                                            personSearchCompareResult.ResultInfoObject.InfoObjectId != selectedObject.InfoObjectId)
                                        {
                                            CommonTopicControlHandlers.LoadTopicIntoTree(personSearchCompareResult.ResultInfoObject, topicControl.GetTreeViewTopics(), null, 0, startingParentTopics, false, false, dataAccess, true);
                                            // Grays the node just added, which relies on
                                            // LoadTopicIntoTree appending it as the last root
                                            // node.
                                            topicControl.GetTreeViewTopics().Nodes[topicControl.GetTreeViewTopics().Nodes.Count - 1].ForeColor = Color.Gray;
                                            pathTerminalIds.Add(personSearchCompareResult.ResultInfoObject.InfoObjectId);
                                        }
                                    }
                                }
                                // if person, select person with same last name
                                if (selectedObject.IsPerson)
                                {
                                    PersonItem person = (PersonItem)selectedObject;
                                    // A second pass by last name appends and grays every person or
                                    // organization not already added above, with no similarity
                                    // threshold.
                                    personSearchResults = dataAccess.SearchTopicsAndItems(person.LastName, false, null, null, false, true, true);
                                    personSearchCompareResults = GlobalFormOperations.GetInfoObjectSearchResultsFromSearchResponses(personSearchResults, false, true, dataAccess, false);
                                    foreach (InfoObjectSearchCompareResult personSearchCompareResult in personSearchCompareResults)
                                    {
                                        if (personSearchCompareResult.ResultInfoObject.IsPerson || personSearchCompareResult.ResultInfoObject.IsOrganization)
                                        {
                                            if (!pathTerminalIds.Contains(personSearchCompareResult.ResultInfoObject.InfoObjectId))
                                            {
                                                CommonTopicControlHandlers.LoadTopicIntoTree(personSearchCompareResult.ResultInfoObject, topicControl.GetTreeViewTopics(), null, 0, startingParentTopics, false, false, dataAccess, true);
                                                topicControl.GetTreeViewTopics().Nodes[topicControl.GetTreeViewTopics().Nodes.Count - 1].ForeColor = Color.Gray;
                                            }
                                        }
                                    }
                                }

                            }
                        }
                        
                    }
                    else if (loadObject.IsItem && loadObject is Item)
                    {
                        selectedObject = ObjectCloning.CopyItem((Item)loadObject);
                        // Non-email items are placed under their parent topics. Emails use their
                        // own loader, and for a single email the first root node is fully
                        // expanded.
                        if (!selectedObject.IsEmail)
                        {
                            CommonTopicControlHandlers.LoadItemParentsIntoTree(topicControl, (Item)selectedObject, dataAccess, true, false);
                        }
                        else
                        {
                            CommonTopicControlHandlers.LoadEmailItemIntoTree(topicControl, selectedObject, dataAccess, true, false);
                            if (objectsToLoad.Count == 1)
                            {
                                topicControl.GetTreeViewTopics().Nodes[0].ExpandAll();
                            }
                        }
                        // The name-match work runs only for a single non-email item; an email
                        // skips it.
                        if (objectsToLoad.Count == 1 && !selectedObject.IsEmail)
                        {
                            string itemName = ((Item)selectedObject).CurrentValue;
                            HashSet<long> pathTerminalIds = new HashSet<long>();
                            pathTerminalIds.Add(selectedObject.InfoObjectId);
                            // select any people or organizations having the same name even if they were found to be similar by keywords etc.
                            if (selectedObject.IsPerson || selectedObject.IsOrganization)
                            {
                                ICollection<SearchResultGeneric> personSearchResults = dataAccess.SearchTopicsAndItems(selectedObject.CurrentValue, false, null, null, false, true, true);
                                ICollection<InfoObjectSearchCompareResult> personSearchCompareResults = GlobalFormOperations.GetInfoObjectSearchResultsFromSearchResponses(personSearchResults, false, true, dataAccess, false);
                                foreach (InfoObjectSearchCompareResult personSearchCompareResult in personSearchCompareResults)
                                {
                                    if (personSearchCompareResult.ResultInfoObject.IsPerson || personSearchCompareResult.ResultInfoObject.IsOrganization)
                                    {
                                        if (personSearchCompareResult.SimilarityScore >= 0.5 && // it would already be the same as the last item, if it was a person or organization
                                            personSearchCompareResult.ResultInfoObject.InfoObjectId != selectedObject.InfoObjectId)
                                        {
                                            CommonTopicControlHandlers.LoadItemParentsIntoTree(topicControl, personSearchCompareResult.ResultInfoObject, dataAccess, true, true);
                                            topicControl.GetTreeViewTopics().Nodes[topicControl.GetTreeViewTopics().Nodes.Count - 1].ForeColor = Color.Gray;
                                            pathTerminalIds.Add(personSearchCompareResult.ResultInfoObject.InfoObjectId);
                                        }
                                    }
                                }
                                // if person, select person with same last name
                                if (selectedObject.IsPerson)
                                {
                                    PersonItem person = (PersonItem)selectedObject;
                                    // On this item path the person is parsed into name parts
                                    // before its LastName is searched.
                                    DataCompositionAndParsing.ParseNameForPersonItem(person, dataAccess);
                                    personSearchResults = dataAccess.SearchTopicsAndItems(person.LastName, false, null, null, false, true, true);
                                    personSearchCompareResults = GlobalFormOperations.GetInfoObjectSearchResultsFromSearchResponses(personSearchResults, false, true, dataAccess, false);
                                    foreach (InfoObjectSearchCompareResult personSearchCompareResult in personSearchCompareResults)
                                    {
                                        if (personSearchCompareResult.ResultInfoObject.IsPerson || personSearchCompareResult.ResultInfoObject.IsOrganization)
                                        {
                                            if (!pathTerminalIds.Contains(personSearchCompareResult.ResultInfoObject.InfoObjectId))
                                            {
                                                CommonTopicControlHandlers.LoadItemParentsIntoTree(topicControl, personSearchCompareResult.ResultInfoObject, dataAccess, true, true);
                                                topicControl.GetTreeViewTopics().Nodes[topicControl.GetTreeViewTopics().Nodes.Count - 1].ForeColor = Color.Gray;
                                            }
                                        }
                                    }
                                }

                            }
                            else
                            {
                                // For any other item, the item's name is searched. Every result
                                // scoring at least 0.5, other than the item itself, is added under
                                // its parent topics without graying.
                                ICollection<SearchResultGeneric> namedSearchResponses = dataAccess.SearchTopicsAndItems(itemName, false, null, null, false, true, true);
                                ICollection<InfoObjectSearchCompareResult> namedSearchCompareResults = GlobalFormOperations.GetInfoObjectSearchResultsFromSearchResponses(namedSearchResponses, false, true, dataAccess, false);
                                foreach (InfoObjectSearchCompareResult filteredSearchCompareResult in namedSearchCompareResults)
                                {
                                    if (filteredSearchCompareResult.SimilarityScore >= 0.5 &&
                                        filteredSearchCompareResult.ResultInfoObject.InfoObjectId != selectedObject.InfoObjectId)
                                    {
                                        CommonTopicControlHandlers.LoadItemParentsIntoTree(topicControl, filteredSearchCompareResult.ResultInfoObject, dataAccess, true, true);
                                    }
                                }
                            }
                        }
                        
                    }
                }
            }
            // Reached on every path, including a null objectsToLoad, which loads nothing but still
            // pauses the scan and caches the controls.
            topicControl.SelectingNodes = false;
        }
        /// <summary>
        /// Selection callback for topics. A null selection shows and checks sort by similarity and
        /// hides the back button. A real topic hides that sort option, relabels the menu for topics
        /// and becomes selectedObject. Both cases uncheck sort by date.
        /// </summary>
        public void SetSelectedTopicHandler (InfoObjectRalvotro selectedTopic)
        {
            if (selectedTopic == null)
            {
                splitPaneControl.radioSortBySimilarity.Visible = true;
                splitPaneControl.radioSortByDate.Checked = false;
                splitPaneControl.radioSortBySimilarity.Checked = true;
                splitPaneControl.panelBackButton.Visible = false;
            }
            else
            {
                splitPaneControl.radioSortBySimilarity.Visible = false;
                splitPaneControl.radioSortByDate.Checked = false;
                showSimilarObjectsToolStripMenuItem.Text = "More Similar Topics";
                // ovewrite the interface selectedObject
                selectedObject = selectedTopic;
            }
        }
        /// <summary>
        /// Selection callback for items; a null selection is ignored, so the previous
        /// selectedObject and menu text stay.
        /// </summary>
        public void SetSelectedItemHandler(InfoObjectRalvotro selectedItem)
        {
            if (selectedItem != null)
            {
                showSimilarObjectsToolStripMenuItem.Text = "More Similar Items";
                selectedObject = selectedItem;
            }
        }
        /// <summary>
        /// Returns the context ancestors of the object, root first.
        /// </summary>
        /// <param name="childObject"></param>
        /// <param name="dataAccess"></param>
        /// <returns></returns>
        public List<InfoObjectRalvotro> GetParentTopicsRootFirst(InfoObjectRalvotro childObject, IDataAccess dataAccess)
        {
            // Returns null when the object has no relations. If its first relation points back at
            // the object itself, the object is its own root and the result is just that object.
            // Otherwise the chain of first-relation targets is walked upward, each step pushed on
            // a stack, then popped so the root comes first. For example, C → B → A, with A
            // targeting itself, pushes B then A and returns [A, B], without C.
            if (childObject.Relations.Count == 0)
            {
                return null;
            }
            List<InfoObjectRalvotro> returnTopics = new List<InfoObjectRalvotro>(3);
            Stack<InfoObjectRalvotro> nonTerminalPathTopics = new Stack<InfoObjectRalvotro>(3);
            if (childObject != null)
            {
                if (childObject.Relations != null &&
                    childObject.Relations.ToList()[0].Target.ContextRelationId == childObject.ContextRelationId &&
                    childObject.InfoObjectId == childObject.Relations.ToList()[0].Target.InfoObjectId)
                {
                    returnTopics.Add(childObject);
                    return returnTopics;
                }
                // When the first relation's source and target are the same, the walk is skipped
                // and an empty list, not null, is returned.
                List<Relation> relations = childObject.Relations.ToList();
                // if source is not target, walk up through the targets and collect them as path elements
                if (relations[0].Source != relations[0].Target)
                {
                    InfoObjectRalvotro firstPathObject = childObject.Relations.ToList()[0].Target;
                    while (firstPathObject != null)
                    {
                        // if we somehow don't have a relation, try to get one
                        if (firstPathObject.Relations == null ||
                            firstPathObject.Relations.Count == 0)
                        {
                            // A path object with no relations gets one fetched for its own id and
                            // context relation, stored on it so that the walk can continue.
                            firstPathObject.Relations = new List<Relation>();
                            firstPathObject.Relations.Add(dataAccess.GetContextRelationForObject(firstPathObject.InfoObjectId, firstPathObject.ContextRelationId, true));
                        }
                        List<Relation> grandparentRelations = firstPathObject.Relations.ToList();
                        // A relation that targets the object itself marks the root: push the
                        // object and stop.
                        if (grandparentRelations[0] != null && grandparentRelations[0].Target.ContextRelationId == firstPathObject.ContextRelationId &&
                            firstPathObject.InfoObjectId == grandparentRelations[0].Target.InfoObjectId
                           )
                        {
                            nonTerminalPathTopics.Push(firstPathObject);
                            firstPathObject = null;
                        }
                        else if (grandparentRelations[0] != null)
                        {
                            // Otherwise push this step and move on to its target.
                            nonTerminalPathTopics.Push(firstPathObject);
                            firstPathObject = grandparentRelations[0].Target;
                        }
                        else
                        {
                            // A null relation ends the walk without pushing the current object.
                            firstPathObject = null;
                        }
                    }
                    // Popping reverses the walk order, which puts the root first.
                    while (nonTerminalPathTopics.Count > 0)
                    {
                        returnTopics.Add(nonTerminalPathTopics.Pop());
                    }
                }
            }
            return returnTopics;
        }
        /// <summary>
        /// Searches by selectedObject's name. For an item, the scored results are shown in the
        /// items list. For a topic, the topics from the first id group of the responses are added
        /// as root nodes of the tree. Nothing happens until a selection handler has set
        /// selectedObject.
        /// </summary>
        private void showSimilarObjectsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (selectedObject != null)
            {
                ICollection<SearchResultGeneric> searchResponses = dataAccess.SearchTopicsAndItems(selectedObject.CurrentValue, false, null, null, false, true, true);
                if (selectedObject.IsItem)
                {
                    if (itemsListControl != null)
                    {
                        ICollection<InfoObjectSearchCompareResult> topicItemSearchResults = GlobalFormOperations.GetInfoObjectSearchResultsFromSearchResponses(searchResponses, false, true, dataAccess, false);
                        itemsListControl.ShowSearchResultItems(topicItemSearchResults, null, true, true, 1000);
                    }
                }
                else
                {
                    // Topics also need a selected tree node; without one, the user is told to
                    // select one.
                    TreeNode node = topicControl.GetTreeViewTopics().SelectedNode;
                    if (node != null)
                    {
                        // Only the first id list is used, and indexing [0] relies on the helper
                        // returning at least one list.
                        List<List<uint>> ItemIds = GlobalFormOperations.GetTopicItemSearchResponseIds(searchResponses, 100).ToList();
                        IEnumerable<InfoObjectRalvotro> topics = dataAccess.GetTopicsFiltered(ItemIds[0], false, true);
                        foreach (InfoObjectRalvotro topic in topics)
                        {
                            topicControl.AddInfoObjectToRootView(topic);
                        }
                    }
                    else
                    {
                        MessageBox.Show("You must select a topic first!");
                    }
                }
            }
        }
        private void FlingTopicForm_LocationChanged(object sender, EventArgs e)
        {
            HandleFormChange();

        }
        /// <summary>
        /// Runs on every move and resize. It closes the shared preview hover only when one of this
        /// form's own controls owns it, then tells the global mouse handler that a form moved.
        /// </summary>
        private void HandleFormChange()
        {
            if (GlobalFormOperations.ActivePreviewHoverForm != null && GlobalFormOperations.ActivePreviewHoverOwner != null)
            {
                if (GlobalFormOperations.ActivePreviewHoverOwner == itemsListControl || GlobalFormOperations.ActivePreviewHoverOwner == topicControl)
                {
                    GlobalFormOperations.ActivePreviewHoverForm.Close();
                }
            }
            GlobalMouseHandler.Instance.FormWasMoved = true;
        }

        private void FlingTopicForm_SizeChanged(object sender, EventArgs e)
        {
            HandleFormChange();
        }
        #region text box hints
        /// <summary>
        /// Switches a box from hint look to editing look. It focuses the box, selects all and
        /// clears the text only if it is still the hint, then shows regular blue text on the enter
        /// color. Real text is kept and left selected, so typing replaces it.
        /// </summary>
        private void TextControlEnter(TextBoxBase textBox, string controlLabel)
        {
            textBox.Focus();
            textBox.SelectAll();
            if (textBox.Text == controlLabel)
            {
                textBox.Text = String.Empty;
            }
            textBox.Font = new Font(textBox.Font.FontFamily, textBox.Font.Size, FontStyle.Regular);
            textBox.ForeColor = System.Drawing.Color.Blue;
            textBox.BackColor = GlobalFormOperations.TextBoxFieldEnterColor;

        }
        /// <summary>
        /// Restores the hint in gray italic when the box was left empty or still shows the hint;
        /// otherwise it shows the text in regular black. The background returns to white either
        /// way.
        /// </summary>
        private void TextControlLeave(TextBoxBase textBox, string controlLabel)
        {
            if (String.IsNullOrEmpty(textBox.Text) || textBox.Text == controlLabel)
            {
                textBox.Text = controlLabel;
                textBox.ForeColor = System.Drawing.Color.Gray;
                textBox.Font = new Font(textBox.Font.FontFamily, textBox.Font.Size, FontStyle.Italic);
            }
            else if (textBox.Text != controlLabel)
            {
                textBox.Font = new Font(textBox.Font.FontFamily, textBox.Font.Size, FontStyle.Regular);
                textBox.ForeColor = System.Drawing.Color.Black;
            }
            textBox.BackColor = System.Drawing.Color.White;
        }
        /// <summary>
        /// Maps a box to its hint by control name; only txtFindTopics has one, and any other box
        /// gets null.
        /// </summary>
        private string GetSenderTextBoxLabel(TextBoxBase senderTextBox)
        {
            string controlName = senderTextBox.Name;
            switch(controlName)
            {
                case "txtFindTopics":
                return FindTopicLabel;
                default:
                break;
            }
            return null;
        }
        #region event handlers
        /// <summary>
        /// The designer wires both Enter and MouseEnter of the find box to this handler, so just
        /// hovering over the box focuses it and clears the hint.
        /// </summary>
        private void txtTextBoxGeneric_Enter(object sender, EventArgs e)
        {
            TextControlEnter((TextBoxBase)sender,GetSenderTextBoxLabel((TextBoxBase)sender));
        }

        private void txtTextBoxGeneric_MouseEnter(object sender, EventArgs e)
        {
            TextControlEnter((TextBoxBase)sender,GetSenderTextBoxLabel((TextBoxBase)sender));
        }

        /// <summary>
        /// Wired to both Leave and MouseLeave of the find box, so moving the pointer off an empty
        /// box restores the hint.
        /// </summary>
        private void txtTextBoxGeneric_Leave(object sender, EventArgs e)
        {
            TextBoxBase senderTextBox = (TextBoxBase)sender;
            TextControlLeave(senderTextBox,GetSenderTextBoxLabel((TextBoxBase)sender));
        }
        private void txtTextBoxGeneric_MouseLeave(object sender, EventArgs e)
        {
            TextBoxBase senderTextBox = (TextBoxBase)sender;
            TextControlLeave(senderTextBox,GetSenderTextBoxLabel((TextBoxBase)sender));
        }

        // to allow typing, if they immediately click, instead of clicking in the text box
        private void txtTextBoxGeneric_KeyDown(object sender, KeyEventArgs e)
        {
            // While the hint is still shown, a key press first clears it, so the key lands in an
            // empty box.
            TextBoxBase senderTextBox = (TextBoxBase)sender;
            if (GetSenderTextBoxLabel(senderTextBox) == senderTextBox.Text)
            {
                TextControlEnter((TextBoxBase)sender, GetSenderTextBoxLabel((TextBoxBase)sender));
            }
            // Return searches at once: the popup is dropped and the pending tick cancelled before
            // the full search.
            if (e.KeyCode == Keys.Return)
            {
                if (suggestHover != null)
                {
                    suggestHover.Close();
                    suggestHover.Dispose();
                    suggestHover = null;
                }
                searchTimer.Stop(); // otherwise will search twice
                // As GetSuggestions: blank text (empty or only spaces) has nothing to search for
                if (!String.IsNullOrWhiteSpace(senderTextBox.Text))
                {
                    SearchAkin(senderTextBox.Text);
                }
            }
            else
            {
                // Other keys restart the debounce only once the text is not the hint and is longer
                // than 2 characters. KeyDown fires before the key changes the text, so typing abc
                // sees lengths 0, 1 and 2 and starts nothing. A fourth key sees 3 and starts the
                // timer, and the tick then reads the full current text.
                if (txtFindTopics.Text != FindTopicLabel)
                {
                    if (txtFindTopics.Text.Length > 2)
                    {
                        searchTimer.Stop();
                        searchTimer.Start();
                        keyDownArgs = e;
                    }
                }
            }
        }
        /// <summary>
        /// One-shot: it stops itself, clears the shared hover selection and opens or refreshes the
        /// popup at the find box's screen position.
        /// </summary>
        private void searchTimer_Tick(object sender, EventArgs e)
        {
            searchTimer.Stop();
            GlobalFormOperations.HoverSuggestSelectedObject = null;
            HandleHoverSuggest(keyDownArgs, txtFindTopics, panelFormBody.PointToScreen(this.txtFindTopics.Location));

        }
        #endregion Event Handlers
        #endregion
        #region search handling
        /// <summary>
        /// Creates and fills the popup when none is live; otherwise it refreshes the popup for any
        /// key except Down. A Down arrow with results present activates the popup and selects its
        /// first entry, so the arrow keys move from the box into the list.
        /// </summary>
        private void HandleHoverSuggest (KeyEventArgs e, TextBox textBox, Point location)
        {
            string searchText = textBox.Text;
            string key = e.KeyData.ToString();
            if (suggestHover == null || suggestHover.IsDisposed)
            {
                suggestHover = new HoverSuggestionsForm(dataAccess, location, null, textBox, new SetSelectedAkinObjectDelegate(SetSelectedSuggestedObjectHandler), null, null, null, -1);
                suggestHover.Show();
                GetSuggestions(searchText);
            }
            else if (e.KeyCode != Keys.Down)
            {
                GetSuggestions(searchText);
            }
            if (e.KeyCode == Keys.Down && suggestHover != null &&  suggestHover.SuggestionsListControl.lstItems.Items.Count > 0)
            {
                suggestHover.Activate();
                suggestHover.SuggestionsListControl.Focus();
                suggestHover.SuggestionsListControl.lstItems.Focus();
                suggestHover.SuggestionsListControl.lstItems.Items[0].Selected = true;
            }
        }
        private void GetSuggestions(string searchText)
        {
            // The blank-text check (empty or only spaces) avoids querying with nothing to search for.
            if (suggestHover != null && !String.IsNullOrWhiteSpace(searchText))
            {
                // Queries topics and items as one combined, scored result and shows it in the
                // popup's list together with the typed text.
                ICollection<InfoObjectSearchCompareResult> suggestions = dataAccess.SearchTopicsAndItemsCombinedResult(searchText, null, null, false, true, true, false);
                suggestHover.SuggestionsListControl.ShowSearchResultItems(suggestions, searchText, true, false, 500);
            }

        }
        /// <summary>
        /// Resets the viewer for a new search and then fills it. The reset runs through Invoke, so
        /// it happens on the thread that owns the controls; the search and the load that follow run
        /// on the calling thread. The labels are set last to say the content now comes from a name
        /// search.
        /// </summary>
        private void SearchAkin(string searchString)
        {
            this.Invoke(new MethodInvoker(delegate() 
            { 
                splitPaneControl.radioSortBySimilarity.Visible = true;
                splitPaneControl.radioSortBySimilarity.Checked = true;
                splitPaneControl.TopicControl.ClearNodes(false);
                splitPaneControl.ItemsControl.ClearList(true);
            }));
            
            ICollection<SearchResultGeneric> searchResponses = dataAccess.SearchTopicsAndItems(searchString, false, null, null, false, true, true);
            GlobalFormOperations.LoadTopicItemSearchResultsIntoControls(
                searchResponses, topicControl, itemsListControl, null, 
                dataAccess, null, null, null, false, 
                new InformationTypesSpecification(GlobalsAkin.InfoTypesMap), 100);
            splitPaneControl.LblItems.Text = "Items having names like search";
            splitPaneControl.LblTopics.Text = "Topics having names like search";
        }
        /// <summary>
        /// Runs when a suggestion is picked: the box takes the suggestion's text, a full search
        /// replaces the viewer's content and the popup closes. If that search left between 1 and 15
        /// items and the user had typed something, the suggestion's tokens that differ from the
        /// typed text are also searched and their results appended.
        /// </summary>
        private void SetSelectedSuggestedObjectHandler(InfoObjectRalvotro selectedSuggestObject)
        {
            string originalSearchString = txtFindTopics.Text;
            txtFindTopics.Text = selectedSuggestObject.CurrentValue;
            SearchAkin(selectedSuggestObject.CurrentValue);
            CloseSuggestionsPopup();
            // search by the differing tokens of the selection to add extra results
            if (itemsListControl.lstItems.Items.Count > 0 && itemsListControl.lstItems.Items.Count <= 15 && // don't need when too many results already will be returned by the suggestion
                itemsListControl.ShowingSearchResults &&
                !String.IsNullOrEmpty(originalSearchString))
            {
                InfoObjectRalvotro selectedItem = selectedSuggestObject;
                // Pairs each token of the typed text with its closest token in the suggestion.
                List<TokenCompareResult> tokenCompareResults = RalvotroStringComparer.GetClosestCorrespondingTokensFromTarget(originalSearchString, selectedItem.CurrentValue).ToList();
                if (tokenCompareResults.Count > 0)
                {
                    List<string> diffTokens = new List<string>(tokenCompareResults.Count);
                    foreach (TokenCompareResult compareResult in tokenCompareResults)
                    {
                        // Only suggestion tokens that are neither an exact match (similarity 1.0)
                        // nor marked as contained are searched.
                        if (compareResult.Similarity < 1.0 && !compareResult.IsContained)
                        {
                            diffTokens.Add(compareResult.TargetToken);
                        }
                    }
                    ICollection<SearchResultGeneric> targetResponses = dataAccess.SearchTopicsAndItems(StringComposition.ComposeStringFromTokens(diffTokens), false, null, null, false, true, true);
                    ICollection<InfoObjectSearchCompareResult> targetItemsSearchResults = GlobalFormOperations.GetInfoObjectSearchResultsFromSearchResponses(targetResponses, false, true, dataAccess, false);
                    if (targetItemsSearchResults != null)
                    {
                        foreach (InfoObjectSearchCompareResult targetItemsSearchResult in targetItemsSearchResults)
                        {
                            // Each result is added to both the visible list and its
                            // ItemSearchResults, keeping the two in step.
                            itemsListControl.AddItemToListView(targetItemsSearchResult.ResultInfoObject, true, false, false,
                                                               Color.Black, true);
                            itemsListControl.ItemSearchResults.Add(targetItemsSearchResult);
                        }
                    }
                }
            }
        }
        #endregion
        #region menu handling
        /// <summary>
        /// Flips keepOpen and relabels the item to show the action the next click takes.
        /// </summary>
        private void keepOpenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!keepOpen)
            {
                keepOpen = true;
                keepOpenToolStripMenuItem.Text = "Allow Auto-Close";
            }
            else
            {
                keepOpen = false;
                keepOpenToolStripMenuItem.Text = "Keep Open";
            }
        }
        private void keepOnTopToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The item's text holds the state. While it reads Keep On Top, a click pins the form
            // with TopMost, raises it and changes the text to Release; otherwise the click removes
            // the pin.
            if (keepOnTopToolStripMenuItem.Text == "Keep On Top")
            {
                TopMost = true;
                keepOnTopToolStripMenuItem.Text = "Release";
                this.BringToFront();
            }
            else
            {
                TopMost = false;
                keepOnTopToolStripMenuItem.Text = "Keep On Top";
            }
        }
        #endregion

        private void panelHeader_Paint_1(object sender, PaintEventArgs e)
        {

        }
    }
}
