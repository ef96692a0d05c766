/*
 * Shows a small tool window listing recently opened items. The constructor keeps a copy of the
 * items, the data access and a screen position. Load then builds the list control and its context
 * menu, fills the list and moves the window, and assigning RecentObjects later refills it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using DorneRix.Ralvotro.CommonOperationsAndControls;
using DorneRix.Ralvotro.CommonOperationsAndControls.ContextMenus;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro
{
    public partial class RecentForm : Form
    {
        private IDataAccess dataAccess;
        private List<InfoObjectRalvotro> recentObjects;
        ItemsListControl itemsListControl;
        ContextMenuRecentItemsControl recentItemsContextMenu;

        /// <summary>
        /// The setter copies the collection into a new list and redraws at once, so it must be used
        /// only after Load has created itemsListControl; a null value throws in ToList.
        /// </summary>
        public ICollection<InfoObjectRalvotro> RecentObjects
        {
            get { return this.recentObjects; }
            set 
            {
                this.recentObjects = value.ToList<InfoObjectRalvotro>();
                this.ShowRecentObjects();
            }
        }

        private Point newLocation = new Point(0, 0);

        /// <summary>
        /// The list copy means later adds or removes in the caller's collection do not show;
        /// setLocation is applied only in Load.
        /// </summary>
        public RecentForm(Point setLocation, ICollection<InfoObjectRalvotro> setRecentObjects, IDataAccess setDataAccess)
        {
            InitializeComponent();

            this.dataAccess = setDataAccess;
            this.newLocation = setLocation;
            this.recentObjects = setRecentObjects.ToList<InfoObjectRalvotro>();
        }

        private void RecentForm_Load(object sender, System.EventArgs e)
        {
            // Mono raises Load each time the window is made, also when the hidden form is shown again: the list is made once
            if (this.itemsListControl != null) return;
            //create our controls from the factory...
            this.itemsListControl = FactoryFormsAndControls.CreateItemsListControl(@"RecentItems",
                    new Rectangle(new Point(0, 0), new System.Drawing.Size(this.Width, this.Height)),
                    this, AnchorStyleComposites.FullAnchor,
                    ToDoDeadlineTypes.All, false, null, ContextMenuStripTypes.RecentOpenHandled,
                    null, false, null, this.dataAccess, true);

            this.recentItemsContextMenu = new ContextMenuRecentItemsControl(this.dataAccess, this.itemsListControl);
            this.itemsListControl.ContextMenuStrip = this.recentItemsContextMenu.contextMenuRecentItems;

            this.ShowRecentObjects();

            this.Location = this.newLocation;

            // The list covers the whole client area, so the close label is raised above it to stay
            // clickable.
            this.lblClose.BringToFront();
        }


        private void ShowRecentObjects()
        {
            if (this.recentObjects != null && this.recentObjects.Count > 0)
            {
                // The last argument passes whether the header is clickable; a null or empty list
                // just clears the rows.
                this.itemsListControl.ShowItems(this.recentObjects, true, false, (this.itemsListControl.lstItems.HeaderStyle == ColumnHeaderStyle.Clickable));
            }
            else
            {
                this.itemsListControl.lstItems.Items.Clear();
            }
        }

        /// <summary>
        /// Mono ends ShowDialog when the menu-close timer hides this form but leaves the main window
        /// disabled; a dialog result ends it as hiding does on Windows, and the main window works.
        /// </summary>
        protected override void OnVisibleChanged(System.EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (!this.Visible && this.Modal && GlobalFormOperations.RunningOnMono) this.DialogResult = DialogResult.Cancel;
        }

        private void lblClose_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

    }
}
