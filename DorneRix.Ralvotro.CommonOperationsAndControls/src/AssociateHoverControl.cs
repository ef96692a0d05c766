/*
 * A small floating drop target that sits beside the mouse during a drag. When something is dropped
 * on it, it associates or moves the dropped topic or items under the topic held in
 * ObjectMouseIsDraggingOver. That topic and MouseDragPosition have to be set before a drop,
 * because with a null topic a drop only hides the control. DragEnter and DragLeave register and
 * clear this control in DragSurfaces. A drop reads its objects either from a grouped to-do list's
 * selection or from the drag data. After the user answers AssociateMoveDialog, saved objects go to
 * the data service and unsaved ones are added to QueuedAssociations; a children-changed broadcast
 * then goes out and the control hides.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public partial class AssociateHoverControl : UserControl , IDragSurface
    {
        /// <summary>
        /// Fixed to AssociateHover; the property exposes it without a setter.
        /// </summary>
        private DragSurfaceTypes dragSurfaceType = DragSurfaceTypes.AssociateHover;

        public DragSurfaceTypes DragSurfaceType
        {
            get { return dragSurfaceType ; }
        }

        private Size newSize = new Size(0, 0);

        /// <summary>
        /// Target topic for a drop; when null, a drop only hides the control and DragEnter clears
        /// the current surface.
        /// </summary>
        private InfoObjectRalvotro objectMouseIsDraggingOver;

        public InfoObjectRalvotro ObjectMouseIsDraggingOver
        {
            get { return objectMouseIsDraggingOver; }
            set { objectMouseIsDraggingOver = value; }
        }


        /// <summary>
        /// Pairs of (dropped object, target) whose dropped object had no saved id yet; the setter
        /// lets the collection be replaced from outside.
        /// </summary>
        public ICollection<KeyValuePair<InfoObjectRalvotro, InfoObjectRalvotro>> QueuedAssociations
        {
            get { return queuedAssociations; }
            set { queuedAssociations = value; }
        }

        private ICollection<KeyValuePair<InfoObjectRalvotro,InfoObjectRalvotro>> queuedAssociations = new List<KeyValuePair<InfoObjectRalvotro,InfoObjectRalvotro>>();


        /// <summary>
        /// Places the control 20 pixels right of and 8 above the pointer, so a pointer at (300,
        /// 200) puts it at (320, 192). Every set also resets the size to 89 by 24, the label's
        /// size, which replaces any size applied in Load.
        /// </summary>
        public Point MouseDragPosition 
        {
            set
            {
                mouseDragPosition = value;
                this.Location = new Point(mouseDragPosition.X + 20, mouseDragPosition.Y - 8);

                this.Width = 89;
                this.Height = 24;
                

            }


        }

        private Point mouseDragPosition;

        private IDataAccess dataAccess;

        /// <summary>
        /// A null or empty label text falls back to "Associate/Move"; the size is kept only when
        /// both sides are positive and is applied in Load.
        /// </summary>
        public AssociateHoverControl( IDataAccess setDataAccess, string  setLabelText, Size setSize)
        {
            InitializeComponent();

            this.dataAccess = setDataAccess;

            if(!string.IsNullOrEmpty(setLabelText))
            {
                this.lblAssociate.Text = setLabelText;

            }
            else
            {
                this.lblAssociate.Text = "Associate/Move";

            }

            if ((setSize.Width > 0) && (setSize.Height > 0))
            {
                this.newSize = setSize;
            }

        }

        private void AssociateHoverControl_Load(object sender, EventArgs e)
        {
            if ((newSize.Width > 0) && (newSize.Height > 0))
            {
                this.Size = newSize;
            }


        }

        /// <summary>
        /// Always reports Move, whatever the data holds, so the drop is accepted.
        /// </summary>
        private void lblAssociate_DragOver(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.Move;
        }

        /// <summary>
        /// Chooses where the dropped objects come from, asks associate, move or cancel, then hands
        /// the work to the helpers below; the control is hidden at the end unless the user cancels.
        /// </summary>
        private void lblAssociateAll_DragDrop(object sender, DragEventArgs e)
        {
            if (e.Data != null)
            {
                List<InfoObjectRalvotro> itemsList = new List<InfoObjectRalvotro>();

                InfoObjectRalvotro draggingObject = null;

                // With a grouped to-do list as the drag origin, the drag data is not read. The
                // dropped items are the Tags of that list's selected rows, and draggingObject
                // stays null so the items path is taken.
                if ((DragSurfaces.DragFromItemsListControl != null) &&
                    (DragSurfaces.DragFromItemsListControl.ToDoItemsListType != ToDoDeadlineTypes.None) && 
                    (DragSurfaces.DragFromItemsListControl.ShowingGrouped)
                    )
                {
                    ItemsListControl itemsLsitControl = DragSurfaces.DragFromItemsListControl;

                    if ((itemsLsitControl.lstItems.SelectedItems != null) && (itemsLsitControl.lstItems.SelectedItems.Count > 0))
                    {
                        foreach (ListViewItem lvi in itemsLsitControl.lstItems.SelectedItems)
                        {
                            itemsList.Add((InfoObjectRalvotro)lvi.Tag);
                        }

                    }


                }
                else
                {
                    // GetData returns null when the data holds no List<InfoObjectRalvotro>; a list of
                    // exactly one topic is handled as a single dragged object.
                    itemsList = (List<InfoObjectRalvotro>)e.Data.GetData(itemsList.GetType());                      

                   if (itemsList != null &&  itemsList.Count == 1 && itemsList[0].IsTopic) 
                    {
                        draggingObject = itemsList[0];

                    }
                    else
                    {
                        // This throwaway instance only supplies the type for GetData; the result
                        // is null when the data holds no single InfoObjectRalvotro.
                        draggingObject = new InfoObjectRalvotro(0, "", "", "", "", InfoObjectTypes.Topic);
                     

                        draggingObject = (InfoObjectRalvotro)e.Data.GetData(draggingObject.GetType());
                    


                    }
                
                }

                {                
                    if ((draggingObject != null || itemsList != null))
                    {
                        if (objectMouseIsDraggingOver != null)
                        {

                            bool moveChildren = false;
                            bool associateChildren = false;

                            // A list dropped on a target whose string value is "Summary Items"
                            // skips the dialog, leaving both child flags false, which later
                            // becomes a plain associate.
                            if ((draggingObject == null) && (itemsList != null) && (objectMouseIsDraggingOver.CurrentValue == "Summary Items"))
                            {
                                // Do nothing
                            }
                            else
                            {
                                // Associate maps to Yes, Move to No and Cancel to Cancel;
                                // ShowDialog blocks until one is clicked.
                                AssociateMoveDialog associateMoveDialog = new AssociateMoveDialog(this.PointToScreen(new Point(this.Location.X - 250, this.Location.Y)));

                                associateMoveDialog.TopMost = true;

                                DialogResult result = associateMoveDialog.ShowDialog();




                                if (result == DialogResult.No)
                                {
                                    moveChildren = true;
                                }

                                if (associateMoveDialog.chkChildren.Checked)
                                {
                                    associateChildren = true;

                                }

                                associateMoveDialog.Dispose();

                                // Returning here also skips the hide at the end, so the control
                                // stays visible after a cancel.
                                if (result == DialogResult.Cancel)
                                {

                                    return;

                                }
                            }


                            // The flags are passed on in swapped roles: doMove becomes the
                            // helpers' isLinked and moveChildren their doMove. So Associate gives
                            // isLinked true with doMove false, and Move gives isLinked false with
                            // doMove true.
                            bool doMove = false;

                            if (moveChildren == false)
                            {
                                doMove = true;

                            }
                              
                                // draggingObject is null only on the items path; a list of one
                                // topic was already turned into draggingObject, so it takes the
                                // single-object call, which broadcasts at once.
                                if ((draggingObject == null) && (itemsList != null))
                                {

                                    AddSelectedItemsToDropTopic(itemsList, objectMouseIsDraggingOver, doMove, moveChildren, associateChildren);

                                }
                                else if (draggingObject != null)
                                {
                                    AddSelectedObjectToDropTopic(draggingObject, objectMouseIsDraggingOver, doMove, moveChildren,true, associateChildren);

                                }


                            
                        }
                    }

                }
            }

            this.Visible = false;

        }

        /// <summary>
        /// Objects with an id above zero go to AssociateObject, which receives doMove before
        /// isLinked, the reverse of this method's order. An unvalidated result shows its message,
        /// but the broadcast still follows. Objects with an id of zero or less are queued with
        /// their target and trigger no broadcast.
        /// </summary>
        private void AddSelectedObjectToDropTopic(InfoObjectRalvotro droppedTopic, InfoObjectRalvotro objectDroppedOn, bool isLinked, bool doMove, bool broadCastTopicChange, bool associateChildren)
        {


            if (droppedTopic.InfoObjectId > 0)
            {

                AssociateMoveObjectResult amor = dataAccess.AssociateObject(droppedTopic, objectDroppedOn, doMove, isLinked,associateChildren,true);

                if (amor.Validated == false)
                {
                    new UserMessage("Operation Cancelled.", amor.Message, true);

                }

                if (broadCastTopicChange == true)
                {

                    this.BroadcastTopicChildMayHaveChanged(objectDroppedOn);





                }

            }
            else
            {

                queuedAssociations.Add(new KeyValuePair<InfoObjectRalvotro, InfoObjectRalvotro>(droppedTopic, objectDroppedOn));

            }

        }

        /// <summary>
        /// Items whose ContextRelationId equals the target's are skipped, and the rest are sent
        /// without broadcasting. One broadcast follows the loop even when nothing was sent: for
        /// three items where one shares the target's relation id, two are sent and one broadcast
        /// goes out.
        /// </summary>
        private void AddSelectedItemsToDropTopic(List<InfoObjectRalvotro> itemsDropped, InfoObjectRalvotro objectDroppedOn , bool isLinked,  bool doMove, bool associateChildren)
           {            

            foreach (InfoObjectRalvotro droppedTopic in itemsDropped)
            {

                if (droppedTopic.ContextRelationId != objectDroppedOn.ContextRelationId)
                {

                    AddSelectedObjectToDropTopic(droppedTopic, objectDroppedOn, isLinked, doMove, false, associateChildren);                

                }

            }

            BroadcastTopicChildMayHaveChanged(objectDroppedOn);

        }

        /// <summary>
        /// Sends nothing unless the global handler is set; a topic with a parent relation id above
        /// zero broadcasts the Target of its first relation instead of itself.
        /// </summary>
        private void BroadcastTopicChildMayHaveChanged(InfoObjectRalvotro topic)
        {
            //we can tell that a topic in the database has changed and is alert to theTopic's change in children
            if (GlobalFormOperations.ChildrenChangedForTopicBroadcast != null)
            {

                if (topic.ParentContextRelationId > 0)
                {
                    GlobalFormOperations.ChildrenChangedForTopicBroadcast(topic.Relations.ToList()[0].Target);                       

                }
                else
                {
                    GlobalFormOperations.ChildrenChangedForTopicBroadcast(topic);                     


                }



            }
        
        }
        /// <summary>
        /// Shows the control, and registers it as the current drag surface only when a target topic
        /// is set; otherwise it clears the current surface.
        /// </summary>
        private void lblAssociateAll_DragEnter(object sender, DragEventArgs e)
        {
           this.Visible = true;

            if (objectMouseIsDraggingOver != null)
            {
                DragSurfaces.CurrentDragSurfaceMouseIsOver = this;

            }
            else
            {
                DragSurfaces.CurrentDragSurfaceMouseIsOver = null;
            }
            
        }

        /// <summary>
        /// Leaving does not hide the control; only a completed drop does.
        /// </summary>
        private void lblAssociateAll_DragLeave(object sender, EventArgs e)
        {
            DragSurfaces.CurrentDragSurfaceMouseIsOver = null;
        }

        
    }
}
