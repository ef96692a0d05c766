/*
 * Tracks mouse state from a system-wide hook and, when a button is released, decides whether a
 * press that began on a fling-capable control becomes a drop onto another surface or a fling that
 * opens a new floating form. The single instance comes from Instance, and
 * InitializeGlobalMouseHandler must run first: it stores the data access, callbacks, WCF mode and
 * main form, then hooks and subscribes the three handlers. MouseDown records where and when the
 * left button went down. MouseMove tracks the position and drives the preview hover form. MouseUp
 * reads the active source from FlingControlManager and the surface under the cursor from
 * DragSurfaces, classifies the gesture from the shared fields, and clears the source's clicked
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DorneRix.Ralvotro.CommonOperationsAndControls.MouseKeyboard;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    /// <summary>
    /// The constructor is private, so the only instance is the one Instance creates on first read;
    /// all handler state lives in its fields and is shared between the three hook handlers.
    /// </summary>
    public sealed class GlobalMouseHandler
    {
        public TopicControl TopicControlMouseIsOver { get; set; }
        public ItemsListControl ListControlMouseIsOver { get; set; }

        /// <summary>
        /// Backing field for Instance; stays null until Instance is first read.
        /// </summary>
        private static GlobalMouseHandler instance = null;
        private Boolean globalMouseHandlerInitialized = false;
        /// <summary>
        /// Replaced on every hooked move event; the WCF sticky-surface save in MouseUp uses it as
        /// the drop location, not the computed fling position.
        /// </summary>
        private Point mousePosition = new Point();
        /// <summary>
        /// Set on each left press; MouseUp compares it with leftClickUpEndPosition to test the
        /// fling threshold and to place new fling forms.
        /// </summary>
        private Point leftClickDownStartPosition = new Point();
        /// <summary>
        /// Overwritten on every release, whatever the button, before the threshold test reads it.
        /// </summary>
        private Point leftClickUpEndPosition = new Point();
        /// <summary>
        /// Kept apart from leftClickDownStartPosition and read only to get the horizontal direction
        /// in MouseUp; a right release is compared against the last left press.
        /// </summary>
        private Point leftMouseDownStart = new Point();
        private Point leftMouseDownEnd = new Point();
        /// <summary>
        /// Set by a left press and cleared only when the fling branch in MouseUp runs; that branch
        /// requires it, so one press can give at most one fling.
        /// </summary>
        private Boolean leftClickIsDown = false;
        /// <summary>
        /// DateTime.Now.Ticks (100-nanosecond units) at the left press; reset to 0 on left release
        /// after the press duration is taken from it.
        /// </summary>
        private long leftClickDownStartTicks = 0;
        Boolean itemClicked = false;
        private Boolean leftMouseButtonDown = false;
        private Boolean rightMouseButtonDown = false;
        /// <summary>
        /// Exposed through DragSurfaceMouseIsOver; MouseUp reads
        /// DragSurfaces.CurrentDragSurfaceMouseIsOver rather than this field.
        /// </summary>
        private IDragSurface dragSurfaceMouseIsOver;
        private ITopicControl dragFromTopicControl;
        private Form mainForm;
        /// <summary>
        /// Static, and passed to each StickySurfaceForm created by a fling.
        /// </summary>
        public static Boolean ShowInTaskBar = true;

        private IDataAccess dataAccess;
        private GetRegisteredOpenItemsDelegate getRegisteredOpenItemsHandler;

        private SetSelectedAkinObjectDelegate setSelectedTopic;
        private SetSelectedAkinObjectDelegate setSelectedItem;
        /// <summary>
        /// When true, flung objects are saved through dataAccess.AddObjectToStickySurfaceAtLocation
        /// instead of opening a StickySurfaceForm, and releases from a source whose IsWcfClient
        /// differs are ignored.
        /// </summary>
        private Boolean isWcfClient = false;

        /// <summary>
        /// When true, the next MouseUp skips all gesture handling and only resets it to false, so a
        /// release that ends a form move is not treated as a drop or fling.
        /// </summary>
        Boolean formWasMoved = false;

        public Boolean FormWasMoved
        {
            get { return formWasMoved; }
            set { formWasMoved = value; }
        }

        public Boolean IsWcfClient
        {
            get { return isWcfClient; }
            set { isWcfClient = value; }
        }

        public Boolean GlobalMouseHandlerInitialized
        {
            get { return globalMouseHandlerInitialized; }
            set { globalMouseHandlerInitialized = value; }
        }

        private GlobalMouseHandler()
        {

        }

        /// <summary>
        /// Dependencies are stored before the hook is installed, so handlers firing right after
        /// subscription already have dataAccess and the callbacks. Each call subscribes the
        /// handlers again; calling it twice without ShutdownGlobalMouseHandler makes each handler
        /// run twice per event.
        /// </summary>
        public void InitializeGlobalMouseHandler(IDataAccess setDataAccess, SetSelectedAkinObjectDelegate setSelectedTopicCallback,
            SetSelectedAkinObjectDelegate setSelectedItemCallback, GetRegisteredOpenItemsDelegate setGetRegisteredOpenItemsCallback,
            Boolean setIsWcfClient, Boolean enableNow, Form setMainForm)
        {
            dataAccess = setDataAccess;
            getRegisteredOpenItemsHandler = setGetRegisteredOpenItemsCallback;
            setSelectedItem = setSelectedItemCallback;
            setSelectedTopic = setSelectedTopicCallback;
            isWcfClient = setIsWcfClient;
            mainForm = setMainForm;

            GlobalMouseKeyboardHooker.HookToGlobalMouseEvents();
            
            SubscribeMouseHandlers();

            // Set last, so it becomes true only if hooking and subscribing returned without
            // throwing.
            globalMouseHandlerInitialized = true;
        }

        /// <summary>
        /// Adds one subscription per handler each time it is called; callers that resubscribe after
        /// ShutdownGlobalMouseHandler get back to exactly one.
        /// </summary>
        public void SubscribeMouseHandlers()
        {
            GlobalMouseKeyboardHooker.MouseMove += new EventHandler<MouseEventArgsRalvotro>(HookManager_MouseMove);
            GlobalMouseKeyboardHooker.MouseDown += new EventHandler<MouseEventArgsRalvotro>(HookManager_MouseDown);
            GlobalMouseKeyboardHooker.MouseUp += new EventHandler<MouseEventArgsRalvotro>(HookManager_MouseUp);
        }

        /// <summary>
        /// Removing with new delegates works because delegates for the same method on the same
        /// instance compare equal. The global hook and GlobalMouseHandlerInitialized are left as
        /// they are.
        /// </summary>
        public void ShutdownGlobalMouseHandler()
        {
            GlobalMouseKeyboardHooker.MouseMove -= new EventHandler<MouseEventArgsRalvotro>(HookManager_MouseMove);
            GlobalMouseKeyboardHooker.MouseDown -= new EventHandler<MouseEventArgsRalvotro>(HookManager_MouseDown);
            GlobalMouseKeyboardHooker.MouseUp -= new EventHandler<MouseEventArgsRalvotro>(HookManager_MouseUp);
        }

        public Point MousePosition
        {
            get
            {
                return mousePosition;
            }
            set
            {
                mousePosition = value;
            }
        }

        public Point LeftClickDownStartPosition
        {
            get
            {
                return leftClickDownStartPosition;
            }
            set
            {
                leftClickDownStartPosition = value;
            }
        }

        public Boolean LeftClickIsDown
        {
            get
            {
                return leftClickIsDown;
            }
            set
            {
                leftClickIsDown = value;
            }
        }

        public long LeftClickDownStartTicks
        {
            get
            {
                return leftClickDownStartTicks;
            }
            set
            {
                leftClickDownStartTicks = value;
            }
        }

        public Boolean ItemClicked
        {
            get
            {
                return itemClicked;
            }
            set
            {
                itemClicked = value;
            }
        }

        public Point LeftClickUpEndPosition
        {
            get
            {
                return leftClickUpEndPosition;
            }
            set
            {
                leftClickUpEndPosition = value;
            }
        }

        public Boolean LeftMouseButtonDown
        {
            get
            {
                return leftMouseButtonDown;
            }
            set
            {
                leftMouseButtonDown = value;
            }
        }

        public Boolean RightMouseButtonDown
        {
            get
            {
                return rightMouseButtonDown;
            }
            set
            {
                rightMouseButtonDown = value;
            }
        }

        public Point LeftMouseDownStart
        {
            get
            {
                return leftMouseDownStart;
            }
            set
            {
                leftMouseDownStart = value;
            }
        }

        public Point LeftMouseDownEnd
        {
            get
            {
                return leftMouseDownEnd;
            }
            set
            {
                leftMouseDownEnd = value;
            }
        }

        public IDragSurface DragSurfaceMouseIsOver
        {
            get
            {
                return dragSurfaceMouseIsOver;
            }
            set
            {
                dragSurfaceMouseIsOver = value;
            }
        }

        public ITopicControl DragFromTopicControl
        {
            get
            {
                return dragFromTopicControl;
            }
            set
            {
                dragFromTopicControl = value;
            }
        }

        /// <summary>
        /// Creates the instance lazily on first access and returns that same object afterwards.
        /// </summary>
        public static GlobalMouseHandler Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GlobalMouseHandler();
                }

                return instance;
            }
        }

        /// <summary>
        /// Updates the shared position, then drives the active preview hover form: inside its
        /// bounds it becomes fully opaque, is marked as entered, its close timer stops and its
        /// preview object is recorded as recent on every move event; outside its bounds the close
        /// timer starts.
        /// </summary>
        void HookManager_MouseMove(object sender, MouseEventArgs e)
        {
            mousePosition = new Point(e.X, e.Y);

            // Both null and disposed forms are skipped, so a hover form closed elsewhere is never
            // touched here.
            if (GlobalFormOperations.ActivePreviewHoverForm != null)
            {
                if (GlobalFormOperations.ActivePreviewHoverForm.IsDisposed == false)
                {    
                    if (GlobalFormOperations.PointIsWithinBounds(
                        mousePosition,
                        GlobalFormOperations.ActivePreviewHoverForm.Bounds)
                        )
                    {
                        GlobalFormOperations.ActivePreviewHoverForm.Opacity = 1.0;
                        GlobalFormOperations.ActivePreviewHoverForm.MouseEnteredBounds = true;
                        GlobalFormOperations.ActivePreviewHoverForm.CloseTimer.Stop();

                        if (GlobalFormOperations.ActivePreviewHoverForm.PreviewObject != null)
                        {
                            /*
                             * Add it here as well b/c global mouse handler is
                             *  intercepting from RelationsCreationTabForm
                             *  and will also need to add it here
                             */
                            dataAccess.AddRecentObject(GlobalFormOperations.ActivePreviewHoverForm.PreviewObject, true);
                        }
                    }
                    else
                    {
                        // A preview pinned for keydown keeps its opacity when the mouse leaves,
                        // but its close timer still starts.
                        if (GlobalFormOperations.PreviewHoverIsPinnedForKeydown == false)
                        {
                            GlobalFormOperations.ActivePreviewHoverForm.Opacity = 0.65;
                        }
                        
                        GlobalFormOperations.ActivePreviewHoverForm.CloseTimer.Start();
                    }
                }
            }
        }

        //Handle mouse down
        void HookManager_MouseDown(object sender, MouseEventArgs e)
        {
            // A left press fills both the click-tracking fields (start ticks and position) and the
            // button-down fields; a right press only sets rightMouseButtonDown, so press timing is
            // measured for the left button only.
            if (e.Button == MouseButtons.Left)
            {
                leftClickIsDown = true;
                leftClickDownStartTicks = DateTime.Now.Ticks;
                leftClickDownStartPosition = new Point(e.X, e.Y);
            }

            if (e.Button == MouseButtons.Left)
            {
                leftMouseButtonDown = true;
                leftMouseDownStart = new Point(e.X, e.Y);
            }
            else if (e.Button == MouseButtons.Right)
            {
                rightMouseButtonDown = true;
            }
        }

        /// <summary>
        /// Runs on every hooked release. Unless a form was just moved, it updates button state,
        /// finds the fling source and the surface under the cursor, sets isDragFling from the
        /// object kinds, overrides it for quick moving releases, then either flings, drops onto a
        /// sticky surface, or does nothing, and clears the source's clicked objects.
        /// </summary>
        void HookManager_MouseUp(object sender, MouseEventArgs e)
        {
            if (!formWasMoved)
            {
                long clickDownTicks = 0;
                // Horizontal travel since the last left press. Example: down at X=500 and up at
                // X=420 gives -80, so direction becomes true and a fling opens a FlingTopicForm;
                // moving right or not moving gives a sticky surface instead.
                var xDiff = e.X - leftMouseDownStart.X;
                //Pont to the direction of the action (false = right)
                bool direction = false;

                if (xDiff < 0)
                {
                    direction = true;
                }

                // For a non-left release clickDownTicks stays 0 and the left-button fields are
                // left untouched.
                if (e.Button == MouseButtons.Left)
                {
                    leftMouseButtonDown = false;

                    clickDownTicks = DateTime.Now.Ticks - leftClickDownStartTicks;
                    leftClickDownStartTicks = 0;

                    leftMouseDownEnd = new Point(e.X, e.Y);
                }
                else if (e.Button == MouseButtons.Right)
                {
                    rightMouseButtonDown = false;
                }

                // Null when no fling-capable control is the active source; every later branch then
                // does nothing but reset formWasMoved.
                IFlingControlSource sourceControl = FlingControlManager.GetActiveFlingControlSource();

                if (sourceControl != null)
                {
                    // Mixing WCF-client and local sources is refused. This early return leaves the
                    // source's ClickedInfoObjects and IsActiveSource as they were.
                    if (isWcfClient && !sourceControl.IsWcfClient
                        || !isWcfClient && sourceControl.IsWcfClient
                        )
                    {
                        return;
                    }
                }

                Boolean isDragFling = false;
                List<InfoObjectRalvotro> clickedInfoObjects = null;
                InfoObjectRalvotro topic = null;

                if (sourceControl != null)
                {
                    // The list is a copy, and only its first entry, topic, is checked to pick the
                    // drag rules below, so a mixed selection is judged by the first object
                    // clicked.
                    clickedInfoObjects = sourceControl.ClickedInfoObjects.ToList();
                    if (clickedInfoObjects != null && clickedInfoObjects.Count > 0)
                    {
                        topic = clickedInfoObjects[0];
                    }
                }

                IDragSurface mouseIsOverDragSurface = DragSurfaces.CurrentDragSurfaceMouseIsOver;
                InfoObjectRalvotro mouseIsOverInfoObjectRalvotro = null;
                if (mouseIsOverDragSurface != null)
                {
                    mouseIsOverInfoObjectRalvotro = mouseIsOverDragSurface.ObjectMouseIsDraggingOver;
                }

                // For a topic source, the release is a drag when it lands on a sticky items list,
                // sticky topics tree or associate hover surface; or on a topic with a different
                // ContextRelationId; or, outside WCF mode, back onto the source itself when the
                // source's type name does not contain "TopicControl".
                if (sourceControl != null
                    && clickedInfoObjects.Count > 0
                    && topic.IsTopic
                    )
                {
                    if (
                        (
                        mouseIsOverDragSurface != null
                        && (
                        mouseIsOverDragSurface.DragSurfaceType == DragSurfaceTypes.StickyItemsList
                        || mouseIsOverDragSurface.DragSurfaceType == DragSurfaceTypes.StickyTopicsTree
                        || mouseIsOverDragSurface.DragSurfaceType == DragSurfaceTypes.AssociateHover
                        )
                        )
                        ||
                        (
                        mouseIsOverDragSurface != null
                        && mouseIsOverInfoObjectRalvotro != null
                        && mouseIsOverInfoObjectRalvotro.IsTopic
                        && topic.ContextRelationId != mouseIsOverInfoObjectRalvotro.ContextRelationId
                        )
                        ||
                        (
                        !sourceControl.GetType().ToString().Contains("TopicControl")
                        && sourceControl == mouseIsOverDragSurface
                        && !isWcfClient
                        )
                        )
                    {
                        isDragFling = true;
                    }
                }

                // For an item source, a drag is any release over a StickyItemsList, over any
                // surface with an object under the cursor, or over an AssociateHover surface;
                // since && binds tighter than ||, the first test needs only the surface type.
                if (sourceControl != null
                    && clickedInfoObjects.Count > 0
                    && topic.IsItem
                    )
                {
                    if (mouseIsOverDragSurface != null
                        && mouseIsOverDragSurface.DragSurfaceType == DragSurfaceTypes.StickyItemsList
                        || (mouseIsOverDragSurface != null && (mouseIsOverInfoObjectRalvotro != null || mouseIsOverDragSurface.DragSurfaceType == DragSurfaceTypes.AssociateHover))
                        )
                    {
                        isDragFling = true;
                    }
                }

                // Items and group topics dropped on an ItemsList count as drags when they land on
                // empty space (local mode only) or on an object from a different context relation.
                if (sourceControl != null
                   && clickedInfoObjects.Count > 0
                    )
                {
                    if (topic.IsItem || topic.IsGroupTopic)
                    {
                        if (mouseIsOverDragSurface != null
                        && mouseIsOverDragSurface.DragSurfaceType == DragSurfaceTypes.ItemsList
                        )
                        {
                            if (
                                (
                                mouseIsOverInfoObjectRalvotro == null
                                && !isWcfClient
                                )
                                ||
                                (
                                mouseIsOverInfoObjectRalvotro != null
                                && topic.ContextRelationId != mouseIsOverInfoObjectRalvotro.ContextRelationId
                                )
                                )
                            {
                                isDragFling = true;
                            }
                        }
                    }
                }

                // Measured in the same units as the event coordinates, on each axis, against the
                // left press position.
                const Int32 flingThreshold = 30;

                leftClickUpEndPosition = new Point(e.X, e.Y);
                Int32 xDiff2 = Math.Abs(leftClickUpEndPosition.X - leftClickDownStartPosition.X);
                Int32 yDiff = Math.Abs(leftClickUpEndPosition.Y - leftClickDownStartPosition.Y);

                // Uses leftClickDownStartPosition, not leftMouseDownStart, so it measures from the
                // same press the timing came from.
                Boolean mouseHasMovedSufficentlyForFling = GetMouseHasMovedSufficientlyForFling(xDiff2, yDiff, flingThreshold);

                //We will not approve the drag fling if it falls under our threshold for ticks (time from mouse down to mouse up)
                if (clickDownTicks < GlobalsAkin.FlingDragTicksThreshold)
                {
                    // A short press that moved far enough is treated as a fling even if the rules
                    // above marked a drop. Example: press shorter than
                    // GlobalsAkin.FlingDragTicksThreshold, moved 40 units to the right, ends with
                    // isDragFling false.
                    if (mouseHasMovedSufficentlyForFling)
                    {
                        isDragFling = false;
                    }
                }

                // isDragFling is only used here: when it is true this branch is skipped, and
                // nothing else in this method acts on the drop.
                if (!isDragFling
                    && sourceControl != null
                    && e.Button == MouseButtons.Left
                    && leftClickIsDown
                    && sourceControl.ClickedInfoObjects.Count > 0
                    )
                {
                    leftClickIsDown = false;

                    // A release that stays within the threshold skips both the tree load and the
                    // new-form fling, but still deactivates the source and clears its clicks
                    // below.
                    if (mouseHasMovedSufficentlyForFling)
                    {
                        // Where a new fling form opens, worked out from the press and release
                        // points.
                        Point flingPosition = StickySurfaceFlingPositioning.GetSurfaceFlingPosition(
                            leftClickDownStartPosition,
                            leftClickUpEndPosition
                            );

                        // Loads into a topics tree when the release is over a TopicsTree surface
                        // on empty space and not over the source. If the source is an
                        // ItemsListControl, its PairedTopicControl must not be that tree, unless
                        // the first clicked object is a topic or the press lasted longer than
                        // GlobalsAkin.FlingDragTicksThreshold. Any other case falls to the
                        // new-form fling.
                        if (mouseIsOverDragSurface != null
                            && mouseIsOverDragSurface.DragSurfaceType == DragSurfaceTypes.TopicsTree
                            && mouseIsOverDragSurface.ObjectMouseIsDraggingOver == null
                            && mouseIsOverDragSurface != sourceControl
                            && ((sourceControl is ItemsListControl && ((ItemsListControl)sourceControl).PairedTopicControl != mouseIsOverDragSurface) || ( !(sourceControl is ItemsListControl) || (sourceControl is ItemsListControl &&( sourceControl.ClickedInfoObjects.ToList()[0].IsTopic || (sourceControl is ItemsListControl && clickDownTicks > GlobalsAkin.FlingDragTicksThreshold))) ))
                            )
                        {
                            // Relies on each surface of type TopicsTree being a TopicControl; any
                            // other class would make this cast throw InvalidCastException.
                            TopicControl destControl = (TopicControl)mouseIsOverDragSurface;
                            System.Windows.Forms.TreeView topicsTreeView = destControl.GetTreeViewTopics();

                            foreach (InfoObjectRalvotro sourceInfoObjectRalvotro in sourceControl.ClickedInfoObjects)
                            {
                                Boolean topicExistsInList = false;

                                // Find matches node Name against CurrentValue and, with false,
                                // checks only root nodes, so objects already present at the top
                                // level are not loaded again.
                                TreeNode[] matchingNodes = topicsTreeView.Nodes.Find(
                                    sourceInfoObjectRalvotro.CurrentValue,
                                    false
                                    );

                                if (matchingNodes.Length > 0)
                                {
                                    topicExistsInList = true;
                                }

                                if (!topicExistsInList)
                                {
                                    if (sourceInfoObjectRalvotro.IsTopic)
                                    {
                                        // Topics go straight into the tree, emails are added and
                                        // then the last root node is expanded, and other items are
                                        // shown through their parent topics.
                                        CommonTopicControlHandlers.LoadTopicIntoTree(
                                            sourceInfoObjectRalvotro, topicsTreeView, null, 0,
                                            null, false, false, dataAccess, false);
                                    }
                                    else if (sourceInfoObjectRalvotro.IsEmail)
                                    {
                                        CommonTopicControlHandlers.LoadEmailItemIntoTree(destControl, sourceInfoObjectRalvotro,
                                             dataAccess, true, false);

                                        // Expands the last root node, on the basis that
                                        // LoadEmailItemIntoTree appended the email's node at the
                                        // end of the root list.
                                        Int32 newIndex = topicsTreeView.Nodes.Count;
                                        topicsTreeView.Nodes[newIndex - 1].ExpandAll();
                                    }
                                    else
                                    {
                                        CommonTopicControlHandlers.LoadItemParentsIntoTree(destControl, sourceInfoObjectRalvotro,
                                            dataAccess, true, false);
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (direction)
                            {
                                // A leftward fling opens a FlingTopicForm at the fling position
                                // holding all clicked objects; it is added to
                                // GlobalFormOperations.activeContextViewForms and the source is
                                // told the mouse was released.
                                FlingTopicForm newTopicControlForm = new FlingTopicForm(
                                    flingPosition, dataAccess, sourceControl,
                                    setSelectedTopic, setSelectedItem, this.getRegisteredOpenItemsHandler,
                                    isWcfClient
                                    );

                                newTopicControlForm.LoadObjects(sourceControl.ClickedInfoObjects);

                                GlobalFormOperations.activeContextViewForms.Add(newTopicControlForm);

                                sourceControl.TriggerMouseUp();
                            }
                            else
                            {
                                if (!isWcfClient)
                                {
                                    // A rightward fling outside WCF mode opens a new
                                    // StickySurfaceForm at the fling position and adds each
                                    // clicked object to its list.
                                    StickySurfaceForm stickyForm = new StickySurfaceForm(
                                        flingPosition, dataAccess, setSelectedItem, getRegisteredOpenItemsHandler, ShowInTaskBar
                                        );

                                    stickyForm.MainForm = mainForm;

                                    //Add the item to the sticky surface list
                                    foreach (InfoObjectRalvotro sourceInfoObjectRalvotro in sourceControl.ClickedInfoObjects)
                                    {
                                        InfoObjectRalvotro itemToAdd = sourceInfoObjectRalvotro;

                                        /*
                                         * This logic was created to resolve the problem of people not being drillable on the StickyItemsList when the item is dragged
                                         *   from the TopicsTree, because when a person is dragged from the TopicsTree (still saved with their inversions) they don't have
                                         *   a populated translations list, so when cloned and pushed to the StickyItemsList they also don't have a populated
                                         *   translations list because fo that shallow copy.  So instead we do check to see if it is a person and then if
                                         *   it is, we get a copy from the database and populate with the inversions and that works fine because they will
                                         *   have a populated inversions list when saved and drag/flung down to the StickyItemsList
                                         */
                                        if (sourceInfoObjectRalvotro.HasInversions
                                            && sourceInfoObjectRalvotro.ParentContextRelationId == 0)
                                        {
                                            if (sourceInfoObjectRalvotro.IsPerson || sourceInfoObjectRalvotro.IsOrganization)
                                            {
                                                itemToAdd = dataAccess.GetTopicById(sourceInfoObjectRalvotro.InfoObjectId,
                                                    0, 0, false, true, true);
                                            }
                                        }

                                        stickyForm.AddItemToList(itemToAdd);
                                    }

                                    sourceControl.EnsureSelectedIsVisible();
                                }
                                else
                                {
                                    //Add the item to the sticky surface list
                                    foreach (InfoObjectRalvotro infoObjectRalvotroToSave in sourceControl.ClickedInfoObjects)
                                    {
                                        // In WCF mode nothing opens here; each object is saved at
                                        // the last hooked mouse position.
                                        dataAccess.AddObjectToStickySurfaceAtLocation(infoObjectRalvotroToSave,
                                            mousePosition.X, mousePosition.Y);
                                    }

                                    sourceControl.EnsureSelectedIsVisible();
                                }
                            }
                        }
                    }

                    // After a fling the source stops being active. Clicked objects are cleared,
                    // except on a TopicControl with Ctrl or Shift held, so that a multi-selection
                    // carries on.
                    sourceControl.IsActiveSource = false;

                    TopicControl sourceTopicControl = sourceControl as TopicControl;

                    if (sourceTopicControl != null
                        && sourceTopicControl.CntrlOrShiftKeyIsDown == false
                        )
                    {
                        sourceControl.ClickedInfoObjects.Clear();
                    }
                    else if (sourceTopicControl == null)
                    {
                        sourceControl.ClickedInfoObjects.Clear();
                    }

                    // Clears the items-list drag origin after every fling-branch release.
                    DragSurfaces.DragFromItemsListControl = null;

                }
                else if (DragSurfaces.CurrentDragSurfaceMouseIsOver != null
                    && sourceControl != null
                    && sourceControl.ClickedInfoObjects.Count > 0)
                {
                    // Handles a release over a StickySurfaceForm that did not fling: the clicked
                    // objects are appended to that form's list.
                    StickySurfaceForm destControl = DragSurfaces.CurrentDragSurfaceMouseIsOver as StickySurfaceForm;

                    if (destControl != null)
                    {
                        ItemsListControl itemsListControl = sourceControl as ItemsListControl;

                        // Dropping a sticky form's own list back onto itself adds nothing; the
                        // return skips the final clear, so the clicked objects stay as they were.
                        if (itemsListControl == destControl.GetItemsListControl())
                        {
                            return;
                        }

                        foreach (InfoObjectRalvotro item in sourceControl.ClickedInfoObjects)
                        {
                            destControl.AddItemToList(item);
                        }

                        sourceControl.IsActiveSource = false;
                    }
                }

                // Runs on every path that does not return early, including drags, using the same
                // Ctrl/Shift rule for topic controls as the fling branch.
                if (sourceControl != null && sourceControl.ClickedInfoObjects != null)
                {
                    TopicControl sourceTopicControl = sourceControl as TopicControl;

                    if (sourceTopicControl != null
                        && sourceTopicControl.CntrlOrShiftKeyIsDown == false
                        )
                    {
                        sourceControl.ClickedInfoObjects.Clear();
                    }
                    else if (sourceTopicControl == null)
                    {
                        sourceControl.ClickedInfoObjects.Clear();
                    }
                }
            }

            // Reset on every path that reaches here; the early returns above happen only when it
            // was already false.
            formWasMoved = false;
        }

        /// <summary>
        /// True when either axis travel exceeds flingThreshold or their product exceeds its square.
        /// With 30: dx=31, dy=0 gives true on x; dx=30, dy=30 gives 900, not over 900, so false.
        /// </summary>
        private Boolean GetMouseHasMovedSufficientlyForFling(int xDiff, int yDiff, int flingThreshold)
        {
            Boolean mouseHasMovedSufficentlyForFling = false;

            Int32 xdyDiffMultiplied = xDiff * yDiff;

            if (xDiff > flingThreshold
                || yDiff > flingThreshold
                || xdyDiffMultiplied > (flingThreshold * flingThreshold)
                )
            {
                mouseHasMovedSufficentlyForFling = true;
            }

            return mouseHasMovedSufficentlyForFling;
        }
    }

}
