/*
 * A fixed label that acts as both a drag source and a drop target for the objects listed in a
 * paired items list. Pressing on it drags every object in that list. Dropping a topic or items on
 * it associates each dropped object with every object the label represents, saving through the
 * data service for saved targets and queuing pairs for unsaved ones. The represented objects are
 * rebuilt from the paired list on mouse down and on each drag-over. DragSurfaces.CurrentDragSource
 * marks drags this control started, so it ignores them when dropped back on itself.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DorneRix.Ralvotro.WCFSharedContracts;
using DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public partial class AssociateLabelControl : UserControl, IDragSurface
    {

        private IDataAccess dataAccess;

        private Size newSize = new Size(0, 0);

        private Font newFont;

        private InfoObjectRalvotro objectMouseIsDraggingOver;

        /// <summary>
        /// Starts as AssociateHover but, unlike the hover control, can be changed through the
        /// setter.
        /// </summary>
        private DragSurfaceTypes dragSurfaceType = DragSurfaceTypes.AssociateHover;

        public DragSurfaceTypes DragSurfaceType
        {
            get { return dragSurfaceType; }
            set { dragSurfaceType = value; }
        }

        public InfoObjectRalvotro ObjectMouseIsDraggingOver
        {
            get { return objectMouseIsDraggingOver; }
            set { objectMouseIsDraggingOver = value; }
        }


        /// <summary>
        /// Holds (dropped object, target) for targets with no saved id, and (dropped object, null)
        /// when the label represents nothing.
        /// </summary>
        public ICollection<KeyValuePair<InfoObjectRalvotro, InfoObjectRalvotro>> QueuedAssociations
        {
            get { return queuedAssociations; }
            set { queuedAssociations = value; }
        }

        private ICollection<KeyValuePair<InfoObjectRalvotro, InfoObjectRalvotro>> queuedAssociations = new List<KeyValuePair<InfoObjectRalvotro, InfoObjectRalvotro>>();

        /// <summary>
        /// Optional; when null, the represented objects are only those set through
        /// ObjectsRepresentedByLabel.
        /// </summary>
        private ItemsListControl pairedItemsListControl;


        /// <summary>
        /// Run on mouse down and on drag enter over the label; may be null.
        /// </summary>
        private Action draggingNotifyHandler;

        public ICollection<InfoObjectRalvotro> ObjectsRepresentedByLabel
        {
            get { return objectsRepresentedByLabel; }
            set { objectsRepresentedByLabel = value; }
        }

        private ICollection<InfoObjectRalvotro> objectsRepresentedByLabel = new List<InfoObjectRalvotro>();


        /// <summary>
        /// A null or empty label text keeps the designer text; size and font are kept only when
        /// given, with both sides positive or non-null, and are applied in Load.
        /// </summary>
        public AssociateLabelControl(IDataAccess setDataAccess,  string setLabelText, Size setSize , Font setFont, ItemsListControl setPairedItemsListControl, Action draggingNotifyCallback)
        {
            InitializeComponent();

            this.dataAccess = setDataAccess;

            this.draggingNotifyHandler = draggingNotifyCallback;

            if (!string.IsNullOrEmpty(setLabelText))
            {
                this.lblAssociate.Text = setLabelText;

            }

            if ((setSize.Width > 0) && (setSize.Height > 0))
            {
                this.newSize = setSize;
            }

            if (setFont != null)
            {

                this.newFont = setFont;

            }

            this.pairedItemsListControl = setPairedItemsListControl;

        }

        private void AssociateLabelControl_Load(object sender, EventArgs e)
        {
            if ((newSize.Width > 0) && (newSize.Height > 0))
            {
                this.Size = newSize;
                // The label is resized together with the control, on top of being anchored on all
                // edges.
                this.lblAssociate.Size = newSize;
            }

            if (newFont != null)
            {
                this.lblAssociate.Font = newFont;

            }
        }

        /// <summary>
        /// Rebuilding on every drag-over keeps the represented objects equal to all rows of the
        /// paired list, not only the selected ones, at the moment of the drop.
        /// </summary>
        private void lblAssociate_DragOver(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.Move;

            if (pairedItemsListControl != null)
            {
                this.objectsRepresentedByLabel = new List<InfoObjectRalvotro>(pairedItemsListControl.lstItems.Items.Count);

                foreach (ListViewItem lvi in pairedItemsListControl .lstItems.Items)
                {

                    this.objectsRepresentedByLabel.Add((InfoObjectRalvotro)lvi.Tag);

                }




            }


        }

        private void lblAssociate_DragDrop(object sender, DragEventArgs e)
        {
            // Drags started by this label's own MouseDown are ignored, so its objects are not
            // associated with themselves.
            if (DragSurfaces.CurrentDragSource != this)
            {
                
                    List<InfoObjectRalvotro> itemsList = new List<InfoObjectRalvotro>();

                    InfoObjectRalvotro draggingObject = null;

                    itemsList = (List<InfoObjectRalvotro>)e.Data.GetData(itemsList.GetType());

                    int queuedCount = 0;

                    // A list of one topic becomes a single dragged object; otherwise a single
                    // InfoObjectRalvotro is tried, and both may come back null.
                    if (itemsList != null && itemsList.Count == 1 && itemsList[0].IsTopic)
                    {
                        draggingObject = itemsList[0];

                    }
                    else
                    {
                        draggingObject = new InfoObjectRalvotro(0, "", "", "", "", InfoObjectTypes.Topic);


                        draggingObject = (InfoObjectRalvotro)e.Data.GetData(draggingObject.GetType());



                    }

                    if ((objectsRepresentedByLabel != null) && (objectsRepresentedByLabel.Count > 0))
                    {
                        if (draggingObject != null)
                        {

                            foreach (InfoObjectRalvotro objectIoIsPairedWith in objectsRepresentedByLabel)
                            {
                                // The fixed flags sit in the positions the hover control fills
                                // with move, link and sub-item choices: no move, linked, no
                                // sub-items. The returned result is not checked. Targets with an
                                // id of zero or less are queued instead.
                                if (objectIoIsPairedWith.InfoObjectId > 0)
                                {
                                    dataAccess.AssociateObject(draggingObject, objectIoIsPairedWith, false, true, false, true);
                                }
                                else
                                {
                                    queuedAssociations.Add(new KeyValuePair<InfoObjectRalvotro, InfoObjectRalvotro>(draggingObject, objectIoIsPairedWith));
                                }

                            }

                            // The count includes queued pairs, so it equals the number of targets;
                            // for example, 3 represented objects give "3 new associations."
                            new MessageTransient(objectsRepresentedByLabel.Count + " new associations.", 1500, this.lblAssociate.PointToScreen(this.lblAssociate.Location), new Size(0, 0));

                        }
                        else if (itemsList != null)
                        {
                            // Every dropped item is paired with every represented object, so 2
                            // items and 3 targets make 6 calls or queued pairs and report 6.
                            foreach (InfoObjectRalvotro droptObject in itemsList)
                            {
                                foreach (InfoObjectRalvotro objectIoIsPairedWith in objectsRepresentedByLabel)
                                {

                                    if (objectIoIsPairedWith.InfoObjectId > 0)
                                    {
                                        dataAccess.AssociateObject(droptObject, objectIoIsPairedWith, false, true, false, true);
                                    }
                                    else
                                    {
                                        queuedAssociations.Add(new KeyValuePair<InfoObjectRalvotro, InfoObjectRalvotro>(droptObject, objectIoIsPairedWith));
                                    }

                                }

                            }

                            new MessageTransient((itemsList.Count * objectsRepresentedByLabel.Count) + " new associations.", 1500, this.lblAssociate.PointToScreen(this.lblAssociate.Location), new Size(0, 0));

                        }


                    }
                    else
                    {
                        // With no represented objects, each dropped object is queued with a null
                        // target, and the message appears only if something was queued.
                        if (draggingObject != null)
                        {
                            queuedAssociations.Add(new KeyValuePair<InfoObjectRalvotro, InfoObjectRalvotro>(draggingObject, null));
                            queuedCount++;
                        }

                        else if (itemsList != null)
                        {
                            foreach (InfoObjectRalvotro droptObject in itemsList)
                            {
                                queuedAssociations.Add(new KeyValuePair<InfoObjectRalvotro, InfoObjectRalvotro>(droptObject, null));
                                queuedCount++;

                            }
                        }

                        if (queuedCount > 0)
                        {

                            new MessageTransient(queuedCount + " new associations.", 1500, this.lblAssociate.PointToScreen(this.lblAssociate.Location), new Size(0, 0));

                        }

                    }

                
              
            }
        }

        /// <summary>
        /// The data handed to DoDragDrop is the rebuilt List&lt;InfoObjectRalvotro&gt;, so drop
        /// targets that read that type, such as the hover control, receive all of the paired list's
        /// objects. No drag starts when there are none.
        /// </summary>
        private void lblAssociate_MouseDown(object sender, MouseEventArgs e)
        {
            if (this.draggingNotifyHandler != null)
            {

                this.draggingNotifyHandler();

            }

            if (pairedItemsListControl != null)
            {
                this.objectsRepresentedByLabel = new List<InfoObjectRalvotro>(pairedItemsListControl.lstItems.Items.Count);

                foreach (ListViewItem lvi in pairedItemsListControl.lstItems.Items)
                {

                    this.objectsRepresentedByLabel.Add((InfoObjectRalvotro)lvi.Tag);

                }




            }


            if ((this.objectsRepresentedByLabel != null) && (objectsRepresentedByLabel.Count > 0))
            {
                // Set before DoDragDrop, which blocks until the drag ends, so this label's own
                // drop handler sees itself as the source.
                DragSurfaces.CurrentDragSource = this;
                this.DoDragDrop(this.objectsRepresentedByLabel, DragDropEffects.Move);

            }
        }

        /// <summary>
        /// Entering the control, not only its label, registers it as the current surface.
        /// </summary>
        private void AssociateLabelControl_DragEnter(object sender, DragEventArgs e)
        {
            DragSurfaces.CurrentDragSurfaceMouseIsOver = this;

        }

      

        

        /// <summary>
        /// Registers this label as the current surface and runs the notify callback, as MouseDown
        /// does.
        /// </summary>
        private void lblAssociate_DragEnter(object sender, DragEventArgs e)
        {
            DragSurfaces.CurrentDragSurfaceMouseIsOver = this;

            if (this.draggingNotifyHandler != null)
            {

                this.draggingNotifyHandler();

            }

        }

        
    }
}
