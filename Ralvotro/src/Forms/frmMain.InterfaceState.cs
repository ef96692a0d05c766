/*
 * Runs the main search window. Typing in the find box pauses background scanning. Once there are
 * three or more characters it restarts a System.Timers search timer, and that timer's Elapsed
 * handler starts a background thread that builds or refreshes up to three suggestion popups.
 * Pressing Enter or the search button instead closes those popups, waits out an active scan and
 * calls SearchMain directly. The interruptHoverSuggest flag is shared by keystrokes, the timer and
 * the suggestion thread, so a newer keystroke cancels a pending suggestion pass; work that touches
 * controls from other threads goes through Invoke.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using DorneRix.Ralvotro.CommonOperationsAndControls;
using DorneRix.Ralvotro.CommonOperationsAndControls.MouseKeyboard;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.Engine;
using DorneRix.Ralvotro.Engine.AutomatedScan;
using DorneRix.Ralvotro.Engine.Data;
using DorneRix.Ralvotro.WCFAkinService;
using DorneRix.Ralvotro.WCFSharedContracts;
using WinKeys = System.Windows.Forms.Keys;
namespace DorneRix.Ralvotro.Forms
{
    public partial class frmMain : RalvotroFormBase
    {
        /// <summary>
        /// Shows the busy panel over a disabled form body. The whole body runs on the UI thread
        /// through Invoke, including a one second wait before the panel appears, and nothing
        /// happens until the window handle exists. The panel is shown only while
        /// busyWithOperationFrm is null and cancelBusyOperationForm is false.
        /// </summary>
        public void StartAppBusyWithOperationBlocking(string caption, string message)
        {
            if (IsHandleCreated)
            {
                Invoke(new MethodInvoker(() =>
                {
                    if (busyWithOperationFrm == null)
                    {
                        //Sleep to see if this is a short operation, if so we don't show the form until at least n seconds if passed
                        Thread.Sleep(TimeSpan.FromSeconds(1.0));
                        if (cancelBusyOperationForm == false)
                        {
                            this.panelFormBody.Enabled = false;
                            lblOperationHeader.Text = caption;
                            lblOperationMessage.Text = message;
                            panelBusyWithOperation.Visible = true;
                            panelBusyWithOperation.BringToFront();
                            CenterBusyWithOperationPanel();

                            // Refresh forces an immediate repaint, so the caption and message are
                            // visible even if the UI thread stays busy with the operation that
                            // follows.
                            panelBusyWithOperation.Refresh();
                            cancelBusyOperationForm = false;
                        }
                    }
                }));
            }
        }


        /// <summary>
        /// Centers only horizontally and keeps the designer's Y position, e.g. a form width of 800
        /// and a panel width of 300 give locX = 400 - 150 = 250.
        /// </summary>
        private void CenterBusyWithOperationPanel()
        {
            int locX = (base.Width / 2) - (panelBusyWithOperation.Width / 2);
            panelBusyWithOperation.Location = new Point(locX, panelBusyWithOperation.Location.Y);
        }


        /// <summary>
        /// Reverses StartAppBusyWithOperationBlocking on the UI thread: it closes any
        /// busyWithOperationFrm, hides the panel and re-enables the form body. It ends by setting
        /// cancelBusyOperationForm back to false so that the next start call can show the panel
        /// again.
        /// </summary>
        public void StopAppBusyWithOperationBlocking()
        {
            if (IsHandleCreated)
            {
                Invoke(new MethodInvoker(() =>
                {
                    //If we canceled the call the form may not have been set non-null
                    cancelBusyOperationForm = true;

                    if ((busyWithOperationFrm != null) && (busyWithOperationFrm.IsDisposed == false))
                    {
                        busyWithOperationFrm.Close();
                        busyWithOperationFrm = null;
                    }

                    panelBusyWithOperation.Visible = false;

                    cancelBusyOperationForm = false;
                    panelFormBody.Enabled = true;
                }));
            }
        }


        /// <summary>
        /// Writes the pinned sticky surfaces to the application data directory;
        /// OpenSerializedStickySurfaces reads the same directory back when the form starts.
        /// </summary>
        public void SaveUIStateHandler()
        {
            FlingControlManager.SerializePinnedStickySurfaces(GlobalsAkin.AkinDataDirectoryPath, Engine.Data.DataAccess.Instance, true);
        }







        private void SetMainFormControlsBackground()
        {
           
        }








        public void SetToolTips()
        {
            // These labels head the result areas, so the tooltips explain which kind of match each
            // area holds.
            toolTip.SetToolTip(lblNameResults, "Names of files, folders, other items, and email subject lines");
            toolTip.SetToolTip(lblContentResults, "Content of files, emails, and other items");
            toolTip.SetToolTip(lblEmailResults, "Email that was SENT TO or is FROM someone, and/or Email having specific Keyword Tags.");
            toolTip.SetToolTip(lblEmailSubLabel, "Email that was SENT TO or is FROM someone, and/or Email having specific Keyword Tags.");
            toolTip.SetToolTip(lblKeywordResults, "Items found having keywords like the search value (Does not include Email)");
            toolTip.SetToolTip(btnBrowse, "Browse all topics");
            toolTip.SetToolTip(btnFilter, "Filter results");
            toolTip.SetToolTip(btnDeepSearch, "Deep Doc Content Search");
            // The search button shares its tooltip text with FindTopicLabel, the placeholder that
            // SetControlContents writes into the empty find box.
            toolTip.SetToolTip(this.btnSearch, FindTopicLabel);
        }


        /// <summary>
        /// Restores the surfaces saved by SaveUIStateHandler. SetSelectedItem is passed so that a
        /// restored surface can select items in this form, and
        /// AkinWCFService.GetRegisteredOpenItems supplies the items currently registered as open.
        /// </summary>
        public void OpenSerializedStickySurfaces()
        {
            FlingControlManager.OpenPinnedStickySurfaces(GlobalsAkin.AkinDataDirectoryPath, Engine.Data.DataAccess.Instance,
                                                          this.SetSelectedItem, AkinWCFService.GetRegisteredOpenItems, this);
        }

        /// <summary>
        /// Handles GlobalFormOperations.FiltersChangedBroadCast, which FormClosing unsubscribes. If
        /// the box holds real text and no tree node has been picked since the last search, the
        /// search is re-run. Otherwise the selected topic node is re-clicked, so the new filters
        /// apply to whatever the user is viewing. It does nothing while the app is closing.
        /// </summary>
        public void FiltersChangedHandler()
        {
            if (!appIsClosing)
            {
                if (nameSearchResultsControl.TopicControl.NodeSelectedAfterSearch == false &&
                    (!String.IsNullOrEmpty(txtFindTopics.Text)) && txtFindTopics.Text != FindTopicLabel)
                {
                    // Filter suffixes are stripped and the trimmed text is written back to the
                    // box, so the re-run searches only the plain term.
                    string filteredText = RemoveSearchFilterText(txtFindTopics.Text);
                    txtFindTopics.Text = filteredText;
                    SearchMain(filteredText, false, false);
                }
                else
                {
                    // Every guard must hold before the callback runs, because the selected node's
                    // Tag is cast to InfoObjectRalvotro and passed on.
                    if (GlobalFormOperations.ReClickTopicInTreeViewCallBack != null &&
                        nameSearchResultsControl.TopicControl.GetTreeViewTopics().Nodes.Count > 0 &&
                        nameSearchResultsControl.TopicControl.GetTreeViewTopics().SelectedNode != null)
                    {
                        GlobalFormOperations.ReClickTopicInTreeViewCallBack(
                            (InfoObjectRalvotro) nameSearchResultsControl.TopicControl.GetTreeViewTopics().SelectedNode.
                                                  Tag);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the text up to, but not including, the first '!' or '/'. For example,
        /// "report!pdf" gives "report", and "/x" gives an empty string. Null or empty input also
        /// gives an empty string.
        /// </summary>
        private string RemoveSearchFilterText(string searchText)
        {

            string filteredText = string.Empty;
            string nextStr = null;
            string filterChars = @"!/";
            if (!string.IsNullOrEmpty(searchText))
            {
                StringBuilder sb = new StringBuilder(searchText.Length);
                for (int i = 0; i < searchText.Length; i++)
                {
                    nextStr = searchText.Substring(i, 1);
                    // Each character is compared as a one-character substring against filterChars,
                    // and the loop stops at the first filter character.
                    if (filterChars.Contains(nextStr))
                    {
                        break;
                    }
                    sb.Append(nextStr);
                }

                filteredText = sb.ToString();
            }
            return filteredText;
        }



        public void ShowRighClickContextMenu()
        {
            TreeView treeView = nameSearchResultsControl.TopicControl.GetTreeViewTopics();
            // ContextMenuStrip.Show(Point) takes screen coordinates, which is why the global
            // hook's mouse position is used rather than a point relative to the tree.
            treeView.ContextMenuStrip.Show(GlobalMouseHandler.Instance.MousePosition);
        }

        private void ResetInterface()
        {
            searching = true;
            
            searching = false;
        }


        private void RefreshPersonOrganizationListControlHandler(InfoObjectRalvotro itemToRefresh)
        {
            // Callback that asks the person and organization list to redraw a single changed item
            // instead of reloading the whole list.
            personOrgListControl.RefreshObjectInView(itemToRefresh);
        }

        private void SetControlContents()
        {
            // This placeholder is recognized in txtFindTopics_KeyDown, which clears it and resets
            // the font and colour on the first keystroke.
            txtFindTopics.Text = FindTopicLabel;
        }

        /// <summary>
        /// Handles the global mouse hook's MouseDown. It only sets flags when the click lands
        /// inside a clipboard listener's bounds, and it never clears them here.
        /// </summary>
        private void MouseDown_Handler(object sender, MouseEventArgs e)
        {
            Point p = new Point(e.X, e.Y);
            if (clipboardListener != null && GlobalFormOperations.PointIsWithinBounds(p, clipboardListener.Bounds))
            {
                clipboardHandlerClicked = true;
            }

            if (genericClipboardListener != null && GlobalFormOperations.PointIsWithinBounds(p, genericClipboardListener.Bounds))
            {
                genericClipboardListenerClicked = true;
            }
        }

        /// <summary>
        /// Returns true if either axis difference exceeds the threshold, or if their product
        /// exceeds the threshold squared. For example, with threshold 10, the pair (8, 8) gives 64,
        /// which is not more than 100, so false. The pair (11, 2) passes on X alone, and (12, 9)
        /// passes on X as well.
        /// </summary>
        private bool GetMouseHasMovedSufficientlyForFling(int xDiff, int yDiff, int flingThreshold)
        {
            bool moveIsSufficient = false;
            int diffProduct = xDiff * yDiff;

            if (xDiff > flingThreshold || yDiff > flingThreshold || diffProduct > (flingThreshold * flingThreshold))
            {
                moveIsSufficient = true;
            }
            return moveIsSufficient;
        }

       

        private void treeView1_DragDrop(object sender, DragEventArgs e)
        {
            TreeView treeView = (TreeView)sender;
            Point p = new Point(e.X, e.Y);
            // Drag coordinates are in screen space, so they must be converted to the tree's client
            // space before GetNodeAt can find the drop target.
            p = treeView.PointToClient(p);
            TreeNode aNode = treeView.GetNodeAt(p);
            TreeNode newNode = (TreeNode)e.Data.GetData(typeof(TreeNode));
            // A clone is added because a TreeNode already belonging to a tree cannot be added to
            // another parent; the dragged source node stays where it was.
            aNode.Nodes.Add((TreeNode)newNode.Clone());
            aNode.Expand();
        }

        /// <summary>
        /// Allows a copy only when the payload is a TreeNode and the cursor is over an existing
        /// node. Selecting that node gives hover feedback, and it is the same node the drop will
        /// add to.
        /// </summary>
        private void treeTopicResultsByTopic_DragOver(object sender, DragEventArgs e)
        {
            TreeView treeView = (TreeView)sender;
            e.Effect = DragDropEffects.None;
            TreeNode data = (TreeNode)e.Data.GetData(typeof(TreeNode));
            if (data != null)
            {
                Point p = new Point(e.X, e.Y);
                p = treeView.PointToClient(p);
                TreeNode aNode = treeView.GetNodeAt(p);
                if (aNode != null)
                {
                    e.Effect = DragDropEffects.Copy;
                    treeView.SelectedNode = aNode;
                }
            }
        }

        private void treeTopicResultsByTopic_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {

        }

        private void treeTopicResultsByTopic_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Marks the click as handled by an item, so the global mouse handling can tell this
            // click apart from one on empty space.
            GlobalMouseHandler.Instance.ItemClicked = true;
        }

        private void lstTopicResultsByTopic_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void treeTopicResultsByTopic_ItemActivate(object sender, EventArgs e)
        {
            GlobalMouseHandler.Instance.ItemClicked = true;
        }


        /// <summary>
        /// Selects the node under the cursor on any mouse button, so a right-click context menu
        /// acts on the node clicked rather than on the earlier selection.
        /// </summary>
        private void treeTopicResultsByTopic_MouseDown(object sender, MouseEventArgs e)
        {
            TreeView treeView = (TreeView)sender;
            TreeNode aNode = treeView.GetNodeAt(e.Location);
            if (aNode != null)
            {
                treeView.SelectedNode = aNode;
                GlobalMouseHandler.Instance.ItemClicked = true;
            }
        }
        private void btnAllTopicItems_CheckedChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Owner-draws the tab headers by index. Tab 0 gets "Home" and a light green fill, tab 1
        /// gets "Browse Topics", tab 2 gets a light gray fill, and later tabs draw nothing.
        /// </summary>
        private void DrawTabHeader(DrawItemEventArgs e)
        {

            Brush greenBrush = new SolidBrush(Color.LightGreen);
            Brush grayBrush = new SolidBrush(Color.LightGray);


            Point textOrigin;
            Font tabFont = new Font("Bell MT", 12);
            Rectangle rect = e.Bounds;
            // Text starts 6 pixels inside the tab's left edge, at the tab's top.
            textOrigin = new Point(rect.Location.X + 6, e.Bounds.Y);

            switch (e.Index)
            {
                case 0:
                    e.Graphics.FillRectangle(greenBrush, e.Bounds);
                    e.Graphics.DrawString("Home",
                        tabFont, Brushes.Black,
                        textOrigin);
                    break;
                case 1:
                    e.Graphics.DrawString("Browse Topics",
                        tabFont, Brushes.Black,
                        textOrigin);
                    break;
                case 2:
                    e.Graphics.FillRectangle(grayBrush, e.Bounds);
                    break;
                case 3:
                    break;
                case 4:
                    break;
                default:
                    break;
            }
            greenBrush.Dispose();
            grayBrush.Dispose();
            tabFont.Dispose();
        }

        private void tabControl1_DrawItem(object sender, DrawItemEventArgs e)
        {
            DrawTabHeader(e);
        }

        /// <summary>
        /// Closing is turned into minimizing unless appIsClosing or reloadingForm is set. On a real
        /// close, the process-wide mouse hook and the filter broadcast are unhooked, so events stop
        /// reaching a form that is going away.
        /// </summary>
        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!appIsClosing && !reloadingForm)
            {
                // Setting Cancel keeps the form alive; it is then minimized, and the pinned sticky
                // surfaces are hidden with it.
                e.Cancel = true;

                //Minimize window
                if (IsHandleCreated)
                {
                    Invoke(new MethodInvoker(() =>
                    {
                        this.WindowState = FormWindowState.Minimized;
                        FlingControlManager.HidePinnedStickySurfaces();
                    }));
                }
            }
            else
            {
                if ((!this.ShowInTaskbar) && (reloadingForm == false))
                {
                    //Stop the show window notifier, it will have been toggling the visiblity of the tray later and would mess up the shutdown.
                    ShowWindowNotifier.Stop();
                }

                //Unhook single click mouse hooking global events
                GlobalFormOperations.FiltersChangedBroadCast -= FiltersChangedHandler;
                // The handler must be removed before the global mouse hook is released.
                GlobalMouseKeyboardHooker.MouseDown -= new EventHandler<MouseEventArgsRalvotro>(MouseDown_Handler);
                GlobalMouseKeyboardHooker.UnhookFromGlobalMouseEvents();
            }
        }

        private void treeTopicResultsByTopic_MouseMove(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// Called on each keystroke while no scan is actively Scanning. When the scan is not
        /// Stopped it is paused, and scanUnPauseTimer is restarted so its interval counts from this
        /// latest keystroke. The return value is true only in that case. When the scan is Stopped
        /// but the synchronizer is in Fetch mode, the timer is started without pausing anything.
        /// </summary>
        public bool PauseScanAndStartTimer()
        {
            bool processingWasRunning = false;
            if (ScanManager.Instance.ScanStatus.StatusType != ScanStatusTypes.Stopped)
            {
                // Stop before Start resets a running System.Timers.Timer, so continuous typing
                // keeps pushing its elapse time back.
                scanUnPauseTimer.Stop();
                ScanManager.Instance.PauseProcessing();
                processingWasRunning = true;
                scanUnPauseTimer.Start();
            }
            else
            {
                if (ScanManager.Instance.ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Fetch)
                {
                    scanUnPauseTimer.Start();
                }
            }
            return processingWasRunning;
        }

        /// <summary>
        /// Polls every 0.2 seconds while the scan status is Scanning, and gives up after about 2001
        /// polls, roughly 400 seconds, whether or not the scan has finished.
        /// </summary>
        private void WaitUntilFileProcessingComplete()
        {
            int count = 0;
            //Wait for background processing of file items to finish
            while (ScanManager.Instance.ScanStatus.StatusType == DorneRix.Ralvotro.WCFSharedContracts.ScanStatusTypes.Scanning)
            {
                Thread.Sleep(TimeSpan.FromSeconds(0.2));
                count++;
                if (count > 2000)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Runs a full search now, from Enter or the search button. Setting interruptHoverSuggest
        /// first makes any suggestion thread already queued skip its pass. Each of the three popups
        /// is then closed and disposed with no focus check, unlike CloseHoverSuggestHandler.
        /// </summary>
        private void DoSearch()
        {
            interruptHoverSuggest = true;
            if (suggestHover != null)
            {
                suggestHover.Close();
                suggestHover.Dispose();
                suggestHover = null;
            }
            if (additionalSuggestHover1 != null)
            {
                additionalSuggestHover1.Close();
                additionalSuggestHover1.Dispose();
                additionalSuggestHover1 = null;
            }
            if (additionalSuggestHover2 != null)
            {
                additionalSuggestHover2.Close();
                additionalSuggestHover2.Dispose();
                additionalSuggestHover2 = null;
            }

            txtFindTopics.Text = txtFindTopics.Text.Trim();
            // The timer is stopped so that a pending suggestion pass cannot open popups over the
            // results of this search.
            searchTimer.Stop();
            if (ScanManager.Instance.ScanStatus.StatusType == DorneRix.Ralvotro.WCFSharedContracts.ScanStatusTypes.Scanning)
            {
                WaitUntilFileProcessingComplete();
            }
            SearchMain(txtFindTopics.Text, false, false);
            if (ScanManager.IsDoingFullIndexRebuild == true)
            {
                // The notice is placed 50 pixels above the find box, in screen coordinates, so it
                // does not cover the results.
                Point loc = this.txtFindTopics.PointToScreen(new Point(0, -50));
                new MessageTransient("A full index rebuild and item scan is in progress. Your items may not be found at this moment, but will show up in search again once they are re-scanned.", 5000, loc, new Size(800, 20));
            }
        }




        private void btnSearch_Click(object sender, EventArgs e)
        {
            DoSearch();
        }

        /// <summary>
        /// Pauses scanning while the user types, runs the search on Enter, moves focus into the
        /// suggestion list on Down, and otherwise decides whether to start the suggestion timer or
        /// close the popups. Any keystroke clears NodeSelectedAfterSearch, which
        /// FiltersChangedHandler uses to choose between re-running the search and re-clicking a
        /// node.
        /// </summary>
        private void txtFindTopics_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            nameSearchResultsControl.TopicControl.NodeSelectedAfterSearch = false;
            if (ScanManager.Instance.ScanStatus.StatusType != ScanStatusTypes.Scanning)
            {
                PauseScanAndStartTimer();
            }

            if (e.KeyCode == WinKeys.Return)
            {
                DoSearch();
            }
            else //Not an Enter keypress, this is to start a search and has more to do with a key up than the enter key stuff
            {
                interruptHoverSuggest = true;

                // Down moves keyboard focus into the open suggestion list. If the list is empty,
                // MoveNextHoverSuggestHandler is called instead; otherwise the first item is
                // selected.
                if (e.KeyCode == WinKeys.Down && suggestHover != null)
                {
                    suggestHover.Activate();
                    suggestHover.SuggestionsListControl.Focus();
                    suggestHover.SuggestionsListControl.lstItems.Focus();
                    if (suggestHover.SuggestionsListControl.lstItems.Items.Count == 0)
                    {
                        MoveNextHoverSuggestHandler(true);
                    }

                    else
                    {
                        suggestHover.SuggestionsListControl.lstItems.Items[0].Selected = true;
                    }
                }

                string searchText = textBox.Text.Trim();
                string keyVal = System.Convert.ToChar((int)e.KeyCode).ToString(); // KeyCode: Mono's KeyValue keeps the modifier bits
                // KeyDown fires before the character reaches the box, so a letter key counts one
                // extra. For example, "ab" plus the key C gives 3, which exceeds 2 and starts the
                // timer.
                int searchTextLength = txtFindTopics.Text.Length;
                if (char.IsLetter(keyVal, 0) == true)
                    searchTextLength++;

                // The first keystroke on the placeholder only clears it and restores the normal
                // font and black text. No timer is started for that key.
                if (txtFindTopics.Text == FindTopicLabel)
                {
                    searchTimer.Stop();
                    txtFindTopics.Text = string.Empty;
                    txtFindTopics.Font = new Font(txtFindTopics.Font.FontFamily, txtFindTopics.Font.Size, FontStyle.Regular);
                    txtFindTopics.ForeColor = Color.Black;
                }
                else if (searchTextLength > 2)
                {
                    //Contents are ready for search, so start the timer or reset it
                    searchTimer.Stop();
                    searchTimer.Start();
                    keyDownArgs = e;
                }
                else if (txtFindTopics.Text.Length <= 2)
                {
                    // Once the text is two characters or fewer, the suggestion popups are closed,
                    // subject to the focus checks in CloseHoverSuggestHandler.
                    CloseHoverSuggestHandler();
                }
            }
        }



        /// <summary>
        /// Runs when the typing pause ends. It clears any previously chosen suggestion and resets
        /// interruptHoverSuggest. It reads the find box's screen position on the UI thread, then
        /// starts a background thread for HandleHoverSuggest, so fetching suggestions does not
        /// block typing.
        /// </summary>
        private void searchTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {


            searchTimer.Stop();

            GlobalFormOperations.HoverSuggestSelectedObject = null;
            interruptHoverSuggest = false;
            Point loc = new Point(0, 0);
            this.Invoke(new MethodInvoker(() =>
                                              {
                                                  // The location must be read on the UI thread through
                                                  // Invoke, because this handler's thread is not
                                                  // necessarily the UI thread.
                                                  loc = panelFormBody.PointToScreen(txtFindTopics.Location);
                                              }));

            Thread t = new Thread(() => { HandleHoverSuggest(keyDownArgs, txtFindTopics, loc); })
                                            {IsBackground = true};
            t.Start();
        }




        /// <summary>
        /// Runs on the background thread. If no popup exists, one is created and shown on the UI
        /// thread through Invoke and then filled with suggestions. If a popup exists, it is
        /// refilled, or all three popups are closed when the text is empty. Both paths finish by
        /// clearing interruptHoverSuggest, so that each interruption cancels exactly one pass.
        /// </summary>
        private void HandleHoverSuggest(KeyEventArgs e, TextBox textBox, Point location)
        {

            if (!interruptHoverSuggest)
            {
                string searchText = (string)Invoke(new Func<string>(() => textBox.Text.Trim()));
                string keyVal = "";

                if (e != null) keyVal = System.Convert.ToChar((int)e.KeyCode).ToString();
                if (suggestHover == null || suggestHover.IsDisposed)
                {
                    Invoke(new MethodInvoker(() =>
                                                 {
                                                     // The popup is given callbacks into this form: one
                                                     // selects a suggestion, one closes the popups, one
                                                     // reports whether the mouse is over any popup, and
                                                     // one moves to the next popup.
                                                     suggestHover =
                                                         new HoverSuggestionsForm(DataAccess.Instance, location, null,
                                                                                  textBox,
                                                                                  this.SetSelectedSuggestedObjectHandler,
                                                                                  CloseHoverSuggestHandler,
                                                                                  GetIsMouseOverSuggestHoverHandler,
                                                                                  
                                                                                  this.MoveNextHoverSuggestHandler, -1);
                                                     suggestHover.Show();
                                                     MenuCloseTimer.Start();

                                                 }));

                    if (!String.IsNullOrEmpty(searchText))
                    {
                        GetSuggestions(searchText, textBox, location);
                    }
                }
                else
                {
                    //Handle Mouse only selection, if the Down arrow is pressed we use that instead
                    if (e != null && e.KeyCode == WinKeys.Down)
                    {
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(searchText))
                        {
                            GetSuggestions(searchText, textBox, location);
                            MenuCloseTimer.Start();
                        }
                        else
                        {
                            // Each popup is closed through its own Invoke, because this code runs
                            // off the UI thread.
                            if (suggestHover != null && (!suggestHover.IsDisposed) && suggestHover.IsHandleCreated)
                            {
                                suggestHover.Invoke(new MethodInvoker(() =>
                                                                          {
                                                                              suggestHover.Close();
                                                                          }));
                            }
                            if (additionalSuggestHover1 != null && (additionalSuggestHover1.IsDisposed == false) && additionalSuggestHover1.IsHandleCreated == true)
                            {
                                additionalSuggestHover1.Invoke(new MethodInvoker(() =>
                                                                                     {
                                                                                         additionalSuggestHover1.Close();
                                                                                     }));
                            }
                            if (additionalSuggestHover2 != null && additionalSuggestHover2.IsDisposed == false && additionalSuggestHover2.IsHandleCreated == true)
                            {
                                additionalSuggestHover2.Invoke(new MethodInvoker(() =>
                                                                                     {
                                                                                         additionalSuggestHover2.Close();
                                                                                     }));
                            }
                        }
                    }
                }
                interruptHoverSuggest = false;
            }
            else
            {
                interruptHoverSuggest = false;
            }
        }
        /// <summary>
        /// Returns true when the global mouse position lies inside any of the three popups. The
        /// popups call it through the callback passed to them, for example to avoid closing while
        /// the mouse is over one.
        /// </summary>
        private bool GetIsMouseOverSuggestHoverHandler()
        {
            bool mouseIsOver = false;
            if (suggestHover != null)
            {
                Rectangle r = suggestHover.Bounds;
                if (GlobalFormOperations.PointIsWithinBounds(GlobalMouseHandler.Instance.MousePosition, r))
                {
                    mouseIsOver = true;
                }
            }

            if (additionalSuggestHover1 != null)
            {
                if (GlobalFormOperations.PointIsWithinBounds(GlobalMouseHandler.Instance.MousePosition,
                                                             additionalSuggestHover1.Bounds) == true)
                {
                    mouseIsOver = true;
                }
            }

            if (additionalSuggestHover2 != null)
            {
                if (GlobalFormOperations.PointIsWithinBounds(GlobalMouseHandler.Instance.MousePosition,
                                                             additionalSuggestHover2.Bounds) == true)
                {
                    mouseIsOver = true;
                }
            }

            return mouseIsOver;
        }

        /// <summary>
        /// Closes and disposes the main popup on its own UI thread, but only when neither its list
        /// nor the find box has focus, so that moving from the box into the list keeps it open. The
        /// additional popups are then handled the same way.
        /// </summary>
        private void CloseHoverSuggestHandler()
        {
            if (suggestHover != null && !suggestHover.IsDisposed)
            {
                // The empty catch absorbs exceptions from Invoke, such as when the popup's handle
                // is destroyed between the check and the call.
                try
                {
                    suggestHover.Invoke(new MethodInvoker(() =>
                                                              {
                                                                  if (
                                                                      !suggestHover.SuggestionsListControl.lstItems.
                                                                           Focused && !txtFindTopics.Focused)
                                                                  {
                                                                      suggestHover.Close();
                                                                      if (suggestHover != null)
                                                                      {
                                                                          suggestHover.Dispose();
                                                                      }
                                                                      suggestHover = null;
                                                                  }
                                                              }));
                }
                catch
                {
                }
            }
            CloseAdditionalSuggestHovers();
        }


        /// <summary>
        /// Applies the same focus-checked close, dispose and clear rules to the two additional
        /// popups, each on its own thread through Invoke, and each with its exceptions swallowed.
        /// </summary>
        private void CloseAdditionalSuggestHovers()
        {
            if (additionalSuggestHover1 != null && !additionalSuggestHover1.IsDisposed)
            {
                try
                {
                    additionalSuggestHover1.Invoke(new MethodInvoker(() =>
                                                                         {
                                                                             if (!additionalSuggestHover1.SuggestionsListControl.lstItems.Focused && !this.txtFindTopics.Focused)
                                                                             {
                                                                                 additionalSuggestHover1.Close();
                                                                                 if (additionalSuggestHover1 != null) additionalSuggestHover1.Dispose();
                                                                                 additionalSuggestHover1 = null;
                                                                             }
                                                                         }));
                }
                catch
                {
                }
            }
            if (additionalSuggestHover2 != null && !additionalSuggestHover2.IsDisposed)
            {
                try
                {
                    additionalSuggestHover2.Invoke(new MethodInvoker(() =>
                                                                         {
                                                                             if (additionalSuggestHover2 != null && !additionalSuggestHover2.IsDisposed && !additionalSuggestHover2.SuggestionsListControl.lstItems.Focused && !this.txtFindTopics.Focused)
                                                                             {
                                                                                 additionalSuggestHover2.Close();
                                                                                 if (additionalSuggestHover2 != null)
                                                                                     additionalSuggestHover2.Dispose();
                                                                                 additionalSuggestHover2 = null;
                                                                             }
                                                                         }));
                }
                catch
                {
                }
            }
        }
    }
}
