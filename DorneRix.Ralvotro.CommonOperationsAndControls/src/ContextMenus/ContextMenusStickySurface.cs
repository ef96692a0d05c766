/*
 * Drives a right-click menu for the rows of an items list control, where each row's Tag holds an
 * InfoObjectRalvotro. When the menu is opening, PopulateContextMenu shows or hides entries based
 * on the current selection, fills the keywords box and rebuilds the open-items combo. Each click
 * handler then walks the selected rows and acts on their objects: it saves keywords, associates
 * objects with an open item, builds a composite document, opens Explorer, copies names to the
 * clipboard, copies files and topic folders to a chosen folder, reorders rows, or removes them.
 * ItemsListControl must be assigned before the menu first opens. The populatingContextMenu flag
 * keeps the combo's change handler idle while the combo is being refilled.
 */
using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.Ralvotro.CommonOperationsAndControls.SortingCompare;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.WCFSharedContracts;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace DorneRix.Ralvotro.CommonOperationsAndControls.ContextMenus
{
    /// <summary>
    /// The menu is exposed through the public contextMenuListView field so other code can attach
    /// it. Most handlers dereference ItemsListControl without a null check, so it has to be set
    /// before any menu action runs.
    /// </summary>
    public class ContextMenusStickySurface : UserControl
    {
        /// <summary>
        /// Backend used to associate objects, build composite documents and list the members of a
        /// topic.
        /// </summary>
        IDataAccess dataAccess;
        /// <summary>
        /// True only while PopulateContextMenu runs. It stops the combo's SelectedIndexChanged
        /// handler from acting on the clear and reselect done during the rebuild.
        /// </summary>
        bool populatingContextMenu;
        ItemsListControl itemsListControl;
        /// <summary>
        /// Optional callback that supplies the open items shown in the associate combo. When it is
        /// null, the combo is left as it was.
        /// </summary>
        GetRegisteredOpenItemsDelegate getRegisteredOpenItemsHandler;
        /// <summary>
        /// Only used to build a playlist after music items have been copied, so it must be set
        /// before that menu action is used.
        /// </summary>
        StickySurfaceForm parentStickySurfaceForm;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStripMenuItem keywordsToolStripMenuItem;
        private System.Windows.Forms.ToolStripTextBox toolStripTxtKeyWords;
        private System.Windows.Forms.ToolStripMenuItem removeToolStripMenuItem;
        public System.Windows.Forms.ContextMenuStrip contextMenuListView;
        private System.Windows.Forms.ToolStripMenuItem associateToOpenItemsToolStripMenuItem;
        private System.Windows.Forms.ToolStripComboBox toolStripCmbAssociateOpenItems;
        private System.Windows.Forms.ToolStripMenuItem createCompositeDocumentToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openFileOrDirectoryLocationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyItemNamesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyItemsToFileDirectoryToolStripMenuItem;
        private System.Windows.Forms.FolderBrowserDialog folderBrowser;
        private System.Windows.Forms.ToolStripMenuItem moveToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem topToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem middleToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem bottomToolStripMenuItem;

        public StickySurfaceForm ParentStickySurfaceForm
        {
            get { return parentStickySurfaceForm; }
            set { parentStickySurfaceForm = value; }
        }

        public ItemsListControl ItemsListControl
        {
            get { return itemsListControl; }
            set { itemsListControl = value; }
        }

        //...................................CTOR........................................
        public ContextMenusStickySurface(IDataAccess setDataAccess, GetRegisteredOpenItemsDelegate getRegisteredOpenItemsCallback)
        {
            InitializeComponent();
            // Runs after InitializeComponent, because the menu and its items exist only from that
            // point.
            GlobalFormOperations.RouteMenuTextBoxInput(contextMenuListView, contextMenuListView.Items);
            dataAccess = setDataAccess;
            getRegisteredOpenItemsHandler = getRegisteredOpenItemsCallback;
        }
        //..................................................................
        private void ContextMenusStickySurface_Load(object sender, EventArgs e)
        {

        }
        
        private void contextMenuListView_VisibleChanged(object sender, EventArgs e)
        {

        }
        //...................................PopulateContextMenu...............................
        private void PopulateContextMenu()
        {
            // Every exit path of the method below must clear this flag again, or the associate
            // combo stops responding.
            populatingContextMenu = true;
            // Any selection shows the entries that work on a set of rows: copy names, keywords and
            // remove.
            if (itemsListControl.lstItems.SelectedItems != null && itemsListControl.lstItems.SelectedItems.Count > 0)
            {
                copyItemNamesToolStripMenuItem.Visible = true;
                keywordsToolStripMenuItem.Visible = true;

                // The open-location entry only handles a single row, so it is hidden for
                // multi-selections.
                if (itemsListControl.lstItems.SelectedItems.Count == 1)
                {
                    openFileOrDirectoryLocationToolStripMenuItem.Visible = true;
                }
                else
                {
                    openFileOrDirectoryLocationToolStripMenuItem.Visible = false;
                }

                removeToolStripMenuItem.Visible = true;

                // Only the first selected row decides whether the copy-to-directory entry shows;
                // the other rows are not checked. The 'as' cast keeps a row with a foreign Tag
                // from throwing here.
                InfoObjectRalvotro sobj = itemsListControl.lstItems.SelectedItems[0].Tag as InfoObjectRalvotro;
                if (sobj != null)
                {
                    bool isDir = false;
                    
                    // A pure topic (a topic that is not also an item) is tested through its first
                    // directory path. Anything else is tested through its FilePath. If a pure
                    // topic has no directory paths, isDir stays false.
                    if (sobj.IsTopic && (!sobj.IsItem))
                    {
                        if (sobj.TopicDirectoryPaths != null && sobj.TopicDirectoryPaths.Count > 0)
                        {
                            isDir = FileOperationsCommon.GetFileDirPathExists(sobj.TopicDirectoryPaths.ToList()[0], false);
                        }
                    }
                    else
                    {
                        isDir = FileOperationsCommon.GetFileDirPathExists(sobj.FilePath, true);
                    }

                    if (isDir)
                    {
                        copyItemsToFileDirectoryToolStripMenuItem.Visible = true;
                    }
                    else
                    {
                        copyItemsToFileDirectoryToolStripMenuItem.Visible = false;
                    }
                }
                else
                {
                    copyItemsToFileDirectoryToolStripMenuItem.Visible = false;
                }
            }
            else
            {
                copyItemNamesToolStripMenuItem.Visible = false;
                keywordsToolStripMenuItem.Visible = false;
                openFileOrDirectoryLocationToolStripMenuItem.Visible = false;
                removeToolStripMenuItem.Visible = false;
                copyItemsToFileDirectoryToolStripMenuItem.Visible = false;
            }

            // With one row, the box is prefilled with that row's current keywords so they can be
            // edited. With several rows it starts empty, and the KeyDown handler appends the text
            // instead of replacing.
            if (itemsListControl.lstItems.SelectedItems != null && itemsListControl.lstItems.SelectedItems.Count == 1)
            {
                // Here the Tag is cast directly, unlike the 'as' cast above, so a row whose Tag is
                // not an InfoObjectRalvotro throws at this point.
                InfoObjectRalvotro selectedObject = (InfoObjectRalvotro)itemsListControl.lstItems.SelectedItems[0].Tag;
                toolStripTxtKeyWords.Text = selectedObject.KeyWords;
            }
            else
            {
                toolStripTxtKeyWords.Text = string.Empty;
            }

            if (getRegisteredOpenItemsHandler != null)
            {
                // ToList gives a new list, so sorting it by name does not reorder whatever the
                // callback returned. The combo is rebuilt from scratch each time the menu opens.
                List<InfoObjectRalvotro> openItems = getRegisteredOpenItemsHandler().ToList();
                openItems.Sort(new SortInfoObjectByNameAsc());
                toolStripCmbAssociateOpenItems.Items.Clear();
                // Index 0 holds a placeholder string, not an InfoObjectRalvotro. The selection
                // handler acts only on an index above 0, so the placeholder is never cast.
                toolStripCmbAssociateOpenItems.Items.Add("[Select Open Item]");
                foreach (InfoObjectRalvotro o in openItems)
                {
                    toolStripCmbAssociateOpenItems.Items.Add(o);
                }
                toolStripCmbAssociateOpenItems.SelectedIndex = 0;
            }

            this.Refresh();
            populatingContextMenu = false;
        }
        //...................................removeToolStripMenuItem_Click...............................
        private void removeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Only the removal itself is passed to ItemsListControl. This handler just makes sure
            // something is selected.
            if (itemsListControl != null && itemsListControl.lstItems.SelectedItems.Count > 0)
            {
                itemsListControl.RemoveSelectedObjects();
            }
        }
        //...................................toolStripTxtKeyWords_KeyDown...............................      
        private void toolStripTxtKeyWords_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter commits. Other keys go on to the text box as normal typing.
            if (e.KeyCode == Keys.Return)
            {
                bool multipleSelections = false;
                // Empty text saves nothing, but the box is still cleared and the menu hidden
                // below.
                if (!String.IsNullOrEmpty(toolStripTxtKeyWords.Text) && itemsListControl.lstItems.SelectedItems != null && itemsListControl.lstItems.SelectedItems.Count > 0)
                {
                    if (itemsListControl.lstItems.SelectedItems.Count > 1)
                    {
                        multipleSelections = true;
                    }

                    string enteredKeyWords = toolStripTxtKeyWords.Text;

                    foreach (ListViewItem lvi in itemsListControl.lstItems.SelectedItems)
                    {
                        InfoObjectRalvotro selectedObject = (InfoObjectRalvotro)lvi.Tag;
                        string keyWords = enteredKeyWords;

                        // For a multi-selection, the text is appended to each object's existing
                        // keywords. Example: existing "red" plus entered "blue" gives "red, blue",
                        // while an object with no keywords gets just "blue". For a single row, the
                        // text replaces the keywords outright, since the box was prefilled with
                        // them.
                        if (multipleSelections && !String.IsNullOrEmpty(selectedObject.KeyWords))
                        {
                            keyWords = selectedObject.KeyWords + ", " + enteredKeyWords;
                        }

                        GlobalFormOperations.UpdateKeyWordsForObject(selectedObject, keyWords, dataAccess);
                    }
                }

                // Runs whether or not anything was saved, so the next opening starts from
                // PopulateContextMenu's prefill.
                toolStripTxtKeyWords.Text = string.Empty;
                contextMenuListView.Visible = false;
            }
        }
        //...................................toolStripTxtKeyWords_MouseEnter...............................
        private void toolStripTxtKeyWords_MouseEnter(object sender, EventArgs e)
        {
            // Focusing and selecting all on hover lets typing replace the prefilled keywords
            // straight away.
            toolStripTxtKeyWords.Focus();
            toolStripTxtKeyWords.SelectAll();
        }
        //...................................toolStripCmbAssociateOpenItems_SelectedIndexChanged...............................
        private void toolStripCmbAssociateOpenItems_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Counts the associated rows for the confirmation text.
            int counter = 0;
            // Index 0 is the placeholder, so only a real open item triggers association, and never
            // during a rebuild.
            if (!populatingContextMenu && toolStripCmbAssociateOpenItems.SelectedIndex > 0)
            {
                InfoObjectRalvotro openItem = (InfoObjectRalvotro)toolStripCmbAssociateOpenItems.SelectedItem;                

                if (itemsListControl.lstItems.SelectedItems != null && itemsListControl.lstItems.SelectedItems.Count > 0)
                {
                    foreach (ListViewItem lvi in itemsListControl.lstItems.SelectedItems)
                    {
                        InfoObjectRalvotro selectedObject = (InfoObjectRalvotro)lvi.Tag;
                        // Every selected row is associated with the one chosen open item, one
                        // backend call per row.
                        dataAccess.AssociateObject(selectedObject , openItem , false, true, false, true);
                        counter++;
                    }
                    // The text reports the count; for example, three selected rows give "3 items
                    // associated with the open item.". The message box is placed 60 pixels left of
                    // and 30 pixels above the current mouse position.
                    MessageTransient topMessage = new MessageTransient(counter.ToString() + " items associated with the open item." , 2000, new Point(GlobalMouseHandler.Instance.MousePosition.X - 60, GlobalMouseHandler.Instance.MousePosition.Y - 30), new Size(300,25));
                }
            }
        }
        //...................................createCompositeDocumentToolStripMenuItem_Click...............................
        private void createCompositeDocumentToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (itemsListControl != null && itemsListControl.lstItems.SelectedItems != null && itemsListControl.lstItems.SelectedItems.Count > 0)
            {
                // Capacity is set to the selection count, the most rows that can qualify.
                List<InfoObjectRalvotro> filesToCopy = new List<InfoObjectRalvotro>(itemsListControl.lstItems.SelectedItems.Count);

                foreach (ListViewItem lvi in itemsListControl.lstItems.SelectedItems)
                {
                    InfoObjectRalvotro selectedObject = (InfoObjectRalvotro)lvi.Tag;
                    // The extension test wraps the extension in commas so that only whole entries
                    // in the list match. Example: "DOC" gives ",DOC," and matches, while "OC" gives
                    // ",OC," and does not. Matching is case-sensitive, so a lowercase extension
                    // does not match.
                    if (selectedObject.IsNote || ",DOC,DOCX,TXT,".Contains("," + selectedObject.FileExtension + ","))
                    {
                        filesToCopy.Add(selectedObject);
                    }
                }

                // The backend is called only when at least one note or matching file was found, so
                // a selection with none of them does nothing.
                if (filesToCopy.Count > 0)
                {
                    dataAccess.CreateCompositeDocument(filesToCopy);
                }
            }
        }
        //...................................openFileOrDirectoryLocationToolStripMenuItem_Click...............................
        private void openFileOrDirectoryLocationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (itemsListControl.lstItems.SelectedItems != null && itemsListControl.lstItems.SelectedItems.Count == 1)
            {
                InfoObjectRalvotro selectedObject = (InfoObjectRalvotro)itemsListControl.lstItems.SelectedItems[0].Tag;

                // A file item whose path exists is shown in its parent folder, with the file
                // highlighted through Explorer's /select switch. The parent folder is passed as
                // the second argument.
                if (selectedObject.IsItem && FileOperationsCommon.GetFileDirPathExists(selectedObject.FilePath, true))
                {
                    GlobalFormOperations.StartWindowsProgram(new ProcessStartInfo("explorer.exe", " /select, " + selectedObject.FilePath), StringParsing.ParseParentDirectoryFromFileOrDirPath(selectedObject.FilePath));
                }
                else if (selectedObject.IsTopic && (!selectedObject.IsItem) && selectedObject.TopicDirectoryPaths != null && selectedObject.TopicDirectoryPaths.Count == 1)
                { 
                    //only take the first as we can only open 1 at a time.
                    string openDir = selectedObject.TopicDirectoryPaths.ToList()[0];

                    if (Directory.Exists(openDir))
                    {
                        GlobalFormOperations.StartWindowsProgram(new ProcessStartInfo("explorer.exe", " /open, " + openDir), openDir);
                    }
                }
            }
        }
        //...................................copyItemNamesToolStripMenuItem_Click...............................
        private void copyItemNamesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string clipBoardString = string.Empty;
            

            // Rows with a null Tag are skipped. Each name ends with a lone carriage return; for
            // example, rows "A" and "B" give "A\rB\r".
            foreach (ListViewItem lvi in itemsListControl.lstItems.SelectedItems)
            {
                if (lvi.Tag != null)
                {
                    InfoObjectRalvotro selectedObject = (InfoObjectRalvotro)lvi.Tag;
                    clipBoardString = clipBoardString + selectedObject.CurrentValue + "\r";
                }
            }
            Clipboard.SetText(clipBoardString);
        }
        //...................................copyItemsToFileDirectoryToolStripMenuItem_Click...............................
        private void copyItemsToFileDirectoryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            bool isMusic = false;
            if (itemsListControl.lstItems.SelectedItems.Count > 0)
            {
                // Any open search or preview hover form is closed before the modal folder dialog
                // is shown.
                if (GlobalFormOperations.ActiveNewSearchHoverForm != null && (!GlobalFormOperations.ActiveNewSearchHoverForm.IsDisposed))
                {
                    GlobalFormOperations.ActiveNewSearchHoverForm.Close();
                }

                if (GlobalFormOperations.ActivePreviewHoverForm != null && (!GlobalFormOperations.ActivePreviewHoverForm.IsDisposed))
                {
                    GlobalFormOperations.ActivePreviewHoverForm.Close();
                }

                // ShowDialog's result is not checked. Clearing SelectedPath first means a
                // cancelled dialog leaves it empty, and the copy block below is skipped.
                folderBrowser.SelectedPath = string.Empty;
                folderBrowser.ShowDialog();

                if (!string.IsNullOrEmpty(folderBrowser.SelectedPath))
                {
                    foreach (ListViewItem lvi in itemsListControl.lstItems.SelectedItems)
                    {
                        if (lvi.Tag != null)
                        {
                            InfoObjectRalvotro selectedObject = lvi.Tag as InfoObjectRalvotro;
                            if (selectedObject != null)
                            {
                                // The flag is set for any selected music object, whether or not
                                // its file is actually copied below.
                                if (selectedObject.IsMusic)
                                {
                                    isMusic = true;
                                }

                                // A pure topic becomes a subfolder named after its CurrentValue
                                // inside the chosen folder, created if missing. Its members are
                                // then copied into that subfolder recursively. Topics with an
                                // empty ContextPath are skipped entirely.
                                if (selectedObject.IsTopic && (!selectedObject.IsItem))
                                {
                                    if (!string.IsNullOrEmpty(selectedObject.ContextPath))
                                    {
                                        if (!FileOperationsCommon.GetFileDirPathExists(folderBrowser.SelectedPath + @"\" + selectedObject.CurrentValue, false))
                                        {
                                            Directory.CreateDirectory(folderBrowser.SelectedPath + @"\" + selectedObject.CurrentValue);
                                        }
                                        
                                        CopyTopicMembersToFileDirectory(folderBrowser.SelectedPath + @"\" + selectedObject.CurrentValue, selectedObject);
                                    }
                                }
                                else if (selectedObject.IsItem && (!string.IsNullOrEmpty(selectedObject.FilePath) && FileOperationsCommon.GetFileDirPathExists(selectedObject.FilePath, true)))
                                {
                                    // The file keeps its own name in the target folder.
                                    string fileName = StringParsing.ParseLastElementNameFromFileOrContextPath(selectedObject.FilePath);
                                    try
                                    {
                                        // File.Copy with two arguments does not overwrite, so a
                                        // name that already exists makes it throw. The empty catch
                                        // skips that file, and any other failed copy, without
                                        // notice, and the loop goes on.
                                        File.Copy(selectedObject.FilePath, folderBrowser.SelectedPath + @"\" + fileName);
                                    }
                                    catch { }
                                }
                            }
                        }
                    }

                    if (isMusic)
                    {
                        // The playlist is built in the target folder once, after all copies,
                        // whenever any selected object was music.
                        ParentStickySurfaceForm.CreatePlayList(true, folderBrowser.SelectedPath, null, false);
                    }

                    // Explorer opens on the target folder so the result can be seen.
                    GlobalFormOperations.StartWindowsProgram(new ProcessStartInfo("explorer.exe", " /open, " + folderBrowser.SelectedPath), folderBrowser.SelectedPath);
                }
            }
        }
        //------------------CopyTopicMembersToFileDirectory---------
        void CopyTopicMembersToFileDirectory(string fileDir, InfoObjectRalvotro topic)
        {
            InfoObjectRalvotro resultingAssociation = null;
            if (topic != null && (!string.IsNullOrEmpty(topic.ContextPath)))
            {
                
                // Asks the backend for the topic's members. When the backend also returns an
                // association object, that object replaces the local topic reference.
                var members = dataAccess.GetAllMembersOfTopic(topic, false, false, false, out resultingAssociation, true);
                if (resultingAssociation != null)
                {
                    topic = resultingAssociation;
                }

                if (members != null && members.Count > 0)
                {
                    foreach (InfoObjectRalvotro memb in members)
                    {
                        if (memb.IsTopic && (!memb.IsItem))
                        {
                            // The folder is created before the recursive call, so a sub-topic with
                            // an empty ContextPath still gets an empty folder: the call returns at
                            // once.
                            if (!FileOperationsCommon.GetFileDirPathExists(fileDir + @"\" + memb.CurrentValue, false))
                            {
                               System.IO.Directory.CreateDirectory(fileDir + @"\" + memb.CurrentValue);
                            }
                            CopyTopicMembersToFileDirectory(fileDir + @"\" + memb.CurrentValue, memb);
                        }
                        else if (memb.IsItem && (!string.IsNullOrEmpty(memb.FilePath) && FileOperationsCommon.GetFileDirPathExists(memb.FilePath, true)))
                        {
                            string fileName = StringParsing.ParseLastElementNameFromFileOrContextPath(memb.FilePath);
                            try
                            {
                                // As in the top-level copy, an existing target name or any copy
                                // error is swallowed and the file is skipped.
                                File.Copy(memb.FilePath, fileDir + @"\" + fileName);
                            }
                            catch { }
                        }
                    }
                }
            }
        }
        //...................................contextMenuListView_Opened...............................
        private void contextMenuListView_Opened(object sender, EventArgs e)
        {
            
        }
        //...................................contextMenuListView_Opening...............................
        private void contextMenuListView_Opening(object sender, CancelEventArgs e)
        {
            // Opening fires before the menu is drawn, so visibility and contents always reflect
            // the selection at the moment of the click.
            PopulateContextMenu();
        }
        //...................................topToolStripMenuItem_Click...............................
        private void topToolStripMenuItem_Click(object sender, EventArgs e)
        {
            int counter = 0;

            // The selected rows are first collected and removed, then inserted at 0, 1, 2 and so
            // on, so they keep their relative order. Example: rows A B C D E with B and D selected
            // leave A C E, and inserting B at 0 and D at 1 gives B D A C E.
            if (itemsListControl.lstItems.SelectedItems != null && itemsListControl.lstItems.SelectedItems.Count >= 1)
            {
                var movingItems = new List<ListViewItem>(itemsListControl.lstItems.SelectedItems.Count);

                foreach (ListViewItem o in itemsListControl.lstItems.SelectedItems)
                {
                    movingItems.Add(o);
                    itemsListControl.lstItems.Items.Remove(o);    
                }


                foreach (ListViewItem o in movingItems)
                {
                    itemsListControl.lstItems.Items.Insert(counter, o);
                    counter++;
                    // Marks the list as changed for ItemsListControl; it is set once per moved
                    // row.
                    itemsListControl.ListHasChanged = true;
                }
            }
        }
        //...................................middleToolStripMenuItem_Click...............................
        private void middleToolStripMenuItem_Click(object sender, EventArgs e)
        {
            int counter = 0;
            if (itemsListControl.lstItems.SelectedItems != null && itemsListControl.lstItems.SelectedItems.Count >= 1)
            {
                var movingItems = new List<ListViewItem>(itemsListControl.lstItems.SelectedItems.Count);

                foreach (ListViewItem o in itemsListControl.lstItems.SelectedItems)
                {
                    movingItems.Add(o);
                    itemsListControl.lstItems.Items.Remove(o);
                }

                // The start index is half of the rows left after removal, rounded down. Example: 5
                // rows with B and D selected leave A C E, 3 / 2 = 1, so B goes to 1 and D to 2,
                // giving A B D C E.
                counter =  itemsListControl.lstItems.Items.Count / 2;

                foreach (ListViewItem o in movingItems)
                {

                    // Keeps the insertion index within 0..Count, the range ListView's Insert
                    // accepts.
                    if (counter > itemsListControl.lstItems.Items.Count)
                    {
                        counter = itemsListControl.lstItems.Items.Count;
                    }

                    itemsListControl.lstItems.Items.Insert(counter, o);
                    counter++;
                    itemsListControl.ListHasChanged = true;
                }

                
            }
        }
        //...................................bottomToolStripMenuItem_Click...............................
        private void bottomToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (itemsListControl.lstItems.SelectedItems != null && itemsListControl.lstItems.SelectedItems.Count >= 1)
            {
                var movingItems = new List<ListViewItem>(itemsListControl.lstItems.SelectedItems.Count);

                foreach (ListViewItem o in itemsListControl.lstItems.SelectedItems)
                {
                    movingItems.Add(o);
                    itemsListControl.lstItems.Items.Remove(o);
                }


                foreach (ListViewItem o in movingItems)
                {
                    // Inserting at Count appends, so the moved rows land at the end in their
                    // original relative order.
                    itemsListControl.lstItems.Items.Insert(itemsListControl.lstItems.Items.Count, o);
                    itemsListControl.ListHasChanged = true;
                }
            }
        }
        //...................................Dispose...............................
        protected override void Dispose(bool disposing)
        {
            // The components container holds the context menu, so disposing it also releases the
            // menu along with the control.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        //...................................InitializeComponent...............................
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.contextMenuListView = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.associateToOpenItemsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripCmbAssociateOpenItems = new System.Windows.Forms.ToolStripComboBox();
            this.keywordsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripTxtKeyWords = new System.Windows.Forms.ToolStripTextBox();
            this.copyItemNamesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyItemsToFileDirectoryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.createCompositeDocumentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openFileOrDirectoryLocationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.moveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.topToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.middleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.bottomToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.folderBrowser = new System.Windows.Forms.FolderBrowserDialog();
            this.contextMenuListView.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuListView
            // 
            this.contextMenuListView.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.contextMenuListView.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.associateToOpenItemsToolStripMenuItem,
            this.keywordsToolStripMenuItem,
            this.copyItemNamesToolStripMenuItem,
            this.copyItemsToFileDirectoryToolStripMenuItem,
            this.createCompositeDocumentToolStripMenuItem,
            this.openFileOrDirectoryLocationToolStripMenuItem,
            this.moveToolStripMenuItem,
            this.removeToolStripMenuItem});
            this.contextMenuListView.Name = "contextMenuListView";
            this.contextMenuListView.Size = new System.Drawing.Size(357, 202);
            this.contextMenuListView.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuListView_Opening);
            this.contextMenuListView.Opened += new System.EventHandler(this.contextMenuListView_Opened);
            this.contextMenuListView.VisibleChanged += new System.EventHandler(this.contextMenuListView_VisibleChanged);
            // 
            // associateToOpenItemsToolStripMenuItem
            // 
            this.associateToOpenItemsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripCmbAssociateOpenItems});
            this.associateToOpenItemsToolStripMenuItem.Name = "associateToOpenItemsToolStripMenuItem";
            this.associateToOpenItemsToolStripMenuItem.Size = new System.Drawing.Size(356, 22);
            this.associateToOpenItemsToolStripMenuItem.Text = "Associate to Open Items";
            this.associateToOpenItemsToolStripMenuItem.Visible = false;
            // 
            // toolStripCmbAssociateOpenItems
            // 
            this.toolStripCmbAssociateOpenItems.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.toolStripCmbAssociateOpenItems.Font = new System.Drawing.Font("Calisto MT", 11F);
            this.toolStripCmbAssociateOpenItems.Name = "toolStripCmbAssociateOpenItems";
            this.toolStripCmbAssociateOpenItems.Size = new System.Drawing.Size(400, 25);
            this.toolStripCmbAssociateOpenItems.SelectedIndexChanged += new System.EventHandler(this.toolStripCmbAssociateOpenItems_SelectedIndexChanged);
            // 
            // keywordsToolStripMenuItem
            // 
            this.keywordsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripTxtKeyWords});
            this.keywordsToolStripMenuItem.Name = "keywordsToolStripMenuItem";
            this.keywordsToolStripMenuItem.Size = new System.Drawing.Size(356, 22);
            this.keywordsToolStripMenuItem.Text = "Keywords";
            // 
            // toolStripTxtKeyWords
            // 
            this.toolStripTxtKeyWords.Name = "toolStripTxtKeyWords";
            this.toolStripTxtKeyWords.Size = new System.Drawing.Size(400, 23);
            this.toolStripTxtKeyWords.KeyDown += new System.Windows.Forms.KeyEventHandler(this.toolStripTxtKeyWords_KeyDown);
            this.toolStripTxtKeyWords.MouseEnter += new System.EventHandler(this.toolStripTxtKeyWords_MouseEnter);
            // 
            // copyItemNamesToolStripMenuItem
            // 
            this.copyItemNamesToolStripMenuItem.Name = "copyItemNamesToolStripMenuItem";
            this.copyItemNamesToolStripMenuItem.Size = new System.Drawing.Size(356, 22);
            this.copyItemNamesToolStripMenuItem.Text = "Copy Item Name(s)";
            this.copyItemNamesToolStripMenuItem.Click += new System.EventHandler(this.copyItemNamesToolStripMenuItem_Click);
            // 
            // copyItemsToFileDirectoryToolStripMenuItem
            // 
            this.copyItemsToFileDirectoryToolStripMenuItem.Name = "copyItemsToFileDirectoryToolStripMenuItem";
            this.copyItemsToFileDirectoryToolStripMenuItem.Size = new System.Drawing.Size(356, 22);
            this.copyItemsToFileDirectoryToolStripMenuItem.Text = "Copy File Items to New Directory Location";
            this.copyItemsToFileDirectoryToolStripMenuItem.Click += new System.EventHandler(this.copyItemsToFileDirectoryToolStripMenuItem_Click);
            // 
            // createCompositeDocumentToolStripMenuItem
            // 
            this.createCompositeDocumentToolStripMenuItem.Name = "createCompositeDocumentToolStripMenuItem";
            this.createCompositeDocumentToolStripMenuItem.Size = new System.Drawing.Size(356, 22);
            this.createCompositeDocumentToolStripMenuItem.Text = "Create Composite Document";
            this.createCompositeDocumentToolStripMenuItem.Visible = false;
            this.createCompositeDocumentToolStripMenuItem.Click += new System.EventHandler(this.createCompositeDocumentToolStripMenuItem_Click);
            // 
            // openFileOrDirectoryLocationToolStripMenuItem
            // 
            this.openFileOrDirectoryLocationToolStripMenuItem.Name = "openFileOrDirectoryLocationToolStripMenuItem";
            this.openFileOrDirectoryLocationToolStripMenuItem.Size = new System.Drawing.Size(356, 22);
            this.openFileOrDirectoryLocationToolStripMenuItem.Text = "Open File or Directory Location";
            this.openFileOrDirectoryLocationToolStripMenuItem.Click += new System.EventHandler(this.openFileOrDirectoryLocationToolStripMenuItem_Click);
            // 
            // moveToolStripMenuItem
            // 
            this.moveToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.topToolStripMenuItem,
            this.middleToolStripMenuItem,
            this.bottomToolStripMenuItem});
            this.moveToolStripMenuItem.Name = "moveToolStripMenuItem";
            this.moveToolStripMenuItem.Size = new System.Drawing.Size(356, 22);
            this.moveToolStripMenuItem.Text = "Move";
            // 
            // topToolStripMenuItem
            // 
            this.topToolStripMenuItem.Name = "topToolStripMenuItem";
            this.topToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.topToolStripMenuItem.Text = "Top";
            this.topToolStripMenuItem.Click += new System.EventHandler(this.topToolStripMenuItem_Click);
            // 
            // middleToolStripMenuItem
            // 
            this.middleToolStripMenuItem.Name = "middleToolStripMenuItem";
            this.middleToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.middleToolStripMenuItem.Text = "Middle";
            this.middleToolStripMenuItem.Click += new System.EventHandler(this.middleToolStripMenuItem_Click);
            // 
            // bottomToolStripMenuItem
            // 
            this.bottomToolStripMenuItem.Name = "bottomToolStripMenuItem";
            this.bottomToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.bottomToolStripMenuItem.Text = "Bottom";
            this.bottomToolStripMenuItem.Click += new System.EventHandler(this.bottomToolStripMenuItem_Click);
            // 
            // removeToolStripMenuItem
            // 
            this.removeToolStripMenuItem.Name = "removeToolStripMenuItem";
            this.removeToolStripMenuItem.Size = new System.Drawing.Size(356, 22);
            this.removeToolStripMenuItem.Text = "Remove";
            this.removeToolStripMenuItem.Click += new System.EventHandler(this.removeToolStripMenuItem_Click);
            // 
            // ContextMenusStickySurface
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Font = new System.Drawing.Font("Calisto MT", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "ContextMenusStickySurface";
            this.Size = new System.Drawing.Size(225, 196);
            this.Load += new System.EventHandler(this.ContextMenusStickySurface_Load);
            this.contextMenuListView.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
