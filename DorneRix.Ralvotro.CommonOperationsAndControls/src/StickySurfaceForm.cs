// A work surface window holding a list of items flung or dragged onto it; it can be pinned (kept with the main window),
// docked to the main window's edge, and save or open its items as a playlist; written from its callers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.Ralvotro.CommonOperationsAndControls.ContextMenus;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public class StickySurfaceForm : RalvotroFormBase, IDragSurface, IFlingControlSource
    {
        private const string PlaylistEntryTag = "#RALVOTRO:";

        private IDataAccess dataAccess;
        private ItemsListControl itemsListControl;
        private ContextMenusStickySurface contextMenus;
        private CheckBox chkPinned;
        private Color normalBackColor;

        public StickySurfaceForm(Point? location, IDataAccess setDataAccess, SetSelectedAkinObjectDelegate setSelectedItemCallback,
            GetRegisteredOpenItemsDelegate getRegisteredOpenItemsCallback, bool showInTaskbar)
        {
            this.dataAccess = setDataAccess;
            this.FormTitle = "Work Surface";
            this.ShowInTaskbar = showInTaskbar;
            this.Size = new Size(320, 400);
            if (location.HasValue)
            {
                this.StartPosition = FormStartPosition.Manual;
                this.Location = location.Value;
            }

            this.chkPinned = new CheckBox();
            this.chkPinned.Text = "Pin";
            this.chkPinned.AutoSize = true;
            this.chkPinned.Dock = DockStyle.Right;
            this.chkPinned.CheckedChanged += new EventHandler(this.chkPinned_CheckedChanged);
            this.panelHeader.Controls.Add(this.chkPinned);

            this.itemsListControl = new ItemsListControl(setDataAccess, null, true, true, null, true, setSelectedItemCallback, null, false);
            this.itemsListControl.IsStickyWorkSurfaceItemsControl = true;
            this.itemsListControl.DragSurfaceType = DragSurfaceTypes.StickyItemsList;
            this.itemsListControl.ParentFlingControlSource = this;
            this.itemsListControl.Dock = DockStyle.Fill;

            this.contextMenus = new ContextMenusStickySurface(setDataAccess, getRegisteredOpenItemsCallback);
            this.contextMenus.ParentStickySurfaceForm = this;
            this.contextMenus.ItemsListControl = this.itemsListControl;
            this.contextMenus.Visible = false;
            this.itemsListControl.SetContextMenuStrip(this.contextMenus.contextMenuListView);

            // The list sits on the form itself: it finds this surface as its Parent
            this.Controls.Add(this.itemsListControl);
            this.Controls.Add(this.contextMenus);
            this.itemsListControl.BringToFront();
            this.normalBackColor = this.BackColor;
            FlingControlManager.AddFlingControlSource(this.itemsListControl);
            this.FormClosed += new FormClosedEventHandler(this.StickySurfaceForm_FormClosed);
        }

        /// <summary>
        /// The program's main window (owner of docking).
        /// </summary>
        public Form MainForm { get; set; }

        public bool IsDocked { get; set; }

        public ICollection<InfoObjectRalvotro> ClickedInfoObjects { get; set; }

        public bool IsActiveSource { get; set; }

        public bool IsWcfClient { get; set; }

        /// <summary>
        /// Raises the surface to the top of the Z order without activating it, as FlingTopicForm is raised.
        /// </summary>
        public void EnsureIsOnTop()
        {
            FlingTopicForm.EnsureIsOnTop(this);
        }

        public void EnsureSelectedIsVisible()
        {
        }

        public void TriggerMouseUp()
        {
        }

        /// <summary>
        /// A pinned surface stays with the main window (FlingControlManager.PinnedStickySurfaces).
        /// </summary>
        public bool Pinned
        {
            get { return this.chkPinned.Checked; }
            set { this.chkPinned.Checked = value; }
        }

        public DockStyle DockPosition { get; set; }

        public DragSurfaceTypes DragSurfaceType
        {
            get { return DragSurfaceTypes.StickyItemsList; }
        }

        public InfoObjectRalvotro ObjectMouseIsDraggingOver
        {
            get { return null; }
        }

        public ItemsListControl GetItemsListControl()
        {
            return this.itemsListControl;
        }

        /// <summary>
        /// Adds an object to the surface unless it is already there; shows the surface.
        /// </summary>
        public void AddItemToList(InfoObjectRalvotro item)
        {
            foreach (ListViewItem row in this.itemsListControl.lstItems.Items)
            {
                InfoObjectRalvotro existing = row.Tag as InfoObjectRalvotro;
                if (existing != null && existing.InfoObjectId == item.InfoObjectId && existing.ContextRelationId == item.ContextRelationId)
                {
                    return;
                }
            }

            // The list fills through Invoke, so the surface is shown (has its handle) first
            if (!this.Visible)
            {
                this.Show();
            }

            this.itemsListControl.ShowItems(new List<InfoObjectRalvotro> { item }, true, true, false);
        }

        /// <summary>
        /// Marks the surface while something is dragged over it.
        /// </summary>
        public void SetMouseOverDragSurface(bool mouseIsOver)
        {
            this.BackColor = mouseIsOver ? Color.FromArgb(227, 231, 240) : this.normalBackColor;
            DragSurfaces.CurrentDragSurfaceMouseIsOver = mouseIsOver ? (IDragSurface)this : null;
        }

        /// <summary>
        /// Writes the surface's items as an .m3u playlist into folderPath (named playlistName, default the surface
        /// title). With useFolderCopies the entries name the copies in that folder, else the items' own files.
        /// openPlaylist opens it afterwards.
        /// </summary>
        public string CreatePlayList(bool useFolderCopies, string folderPath, string playlistName, bool openPlaylist)
        {
            StringBuilder playlist = new StringBuilder("#EXTM3U\r\n");
            foreach (ListViewItem row in this.itemsListControl.lstItems.Items)
            {
                InfoObjectRalvotro item = row.Tag as InfoObjectRalvotro;
                if (item == null || string.IsNullOrEmpty(item.FilePath))
                {
                    continue;
                }

                playlist.Append(PlaylistEntryTag + item.ContextPath + "\r\n");
                playlist.Append(useFolderCopies
                    ? folderPath + @"\" + StringParsing.ParseLastElementNameFromFileOrContextPath(item.FilePath)
                    : item.FilePath);
                playlist.Append("\r\n");
            }

            string playlistPath = folderPath + @"\" + (string.IsNullOrEmpty(playlistName) ? "Playlist" : playlistName) + ".m3u";
            File.WriteAllText(playlistPath, playlist.ToString());

            if (openPlaylist)
            {
                System.Diagnostics.Process.Start(playlistPath);
            }

            return playlistPath;
        }

        /// <summary>
        /// Asks for a playlist (.m3u) and shows on this surface the items whose files it names.
        /// </summary>
        public void OpenPlaylistClickHandle()
        {
            using (OpenFileDialog openDialog = new OpenFileDialog())
            {
                openDialog.Filter = "Playlists (*.m3u)|*.m3u";
                if (openDialog.ShowDialog() == DialogResult.OK)
                {
                    this.FormTitle = Path.GetFileNameWithoutExtension(openDialog.FileName);
                    foreach (string line in File.ReadAllLines(openDialog.FileName).Where(l => l.StartsWith(PlaylistEntryTag) || (l.Trim().Length > 0 && !l.StartsWith("#"))))
                    {
                        // Any other line names a file (comment lines start with "#"): its item is found by its path as the
                        // engine stores it, with "\" between the folders; a relative path is taken from the playlist's folder
                        // and made full (a "../" in it climbs out of that folder).
                        InfoObjectRalvotro item = line.StartsWith(PlaylistEntryTag)
                            ? this.dataAccess.GetObjectByContextPath(line.Substring(PlaylistEntryTag.Length), true)
                            : this.dataAccess.GetObjectByKeyOrId(0, Path.GetFullPath(Path.Combine(Path.GetDirectoryName(openDialog.FileName), line.Trim())).Replace('/', '\\'), 0, false, true);
                        if (item != null)
                        {
                            this.AddItemToList(item);
                        }
                    }

                    this.Show();
                }
            }
        }

        private void chkPinned_CheckedChanged(object sender, EventArgs e)
        {
            if (this.chkPinned.Checked)
                FlingControlManager.PinStickySurface(this);
            else
                FlingControlManager.UnpinStickySurface(this);
        }

        private void StickySurfaceForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            FlingControlManager.UnpinStickySurface(this);
            FlingControlManager.RemoveFlingControlSource(this.itemsListControl);
        }
    }
}
