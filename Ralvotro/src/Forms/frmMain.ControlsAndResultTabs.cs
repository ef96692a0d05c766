/*
 * Drives the main search window: it builds four result panes with one tab label each, and keeps
 * exactly one tab highlighted with its pane shown. Scan progress and completion callbacks arrive
 * off the UI thread and are marshalled onto it to update the status icon and progress bar. A
 * mouse-move handler, also run by a close timer, shares the pointer position globally. It pauses
 * the scan while the pointer rests on a populated topic tree and closes the filters, recent-items
 * and suggestion pop-ups once the pointer leaves them. A timer later resumes the paused scan and
 * clears finished status. The fields selectedLabel, resultPaneControls and tabResults, filled in
 * LoadCustomControls, are shared by all of these and must be set before the tab and mouse handlers
 * run.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.Engine.AutomatedScan;
using DorneRix.Ralvotro.Engine.Data;
using DorneRix.Ralvotro.Engine.SatelliteClients;
using DorneRix.Ralvotro.CommonOperationsAndControls;
using DorneRix.Ralvotro.CommonOperationsAndControls.MouseKeyboard;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.Forms
{
    public partial class frmMain : RalvotroFormBase
    {
        private void LoadCustomControls()
        {
            // Initialize the search controls and add for each an event to process a search request 
            // when a particular item is selected as a target for pivoting (i.e. magnifying glass to 
            // start a search cycle)
            nameSearchResultsControl = FactoryFormsAndControls.CreateTopicsItemsSplitPanelControl(
                "StrongSearchResults",
                new Rectangle(0, 0, panelResults.Width - 20, panelResults.Height - 96),
                panelResults, 507, null, SetSelectedTopic, SetSelectedItem,
                true, AkinWCFService.GetRegisteredOpenItems, DataAccess.Instance,
                false, null, "Items having name or subject like search");

            nameSearchResultsControl.Dock = DockStyle.Fill;
            nameSearchResultsControl.ItemsControl.UsesFilters = true;
            nameSearchResultsControl.RunSearchHandler += new RunSearchDelegate(SearchMain);
            nameSearchResultsControl.Visible = true;
            resultPaneControls.Add(nameSearchResultsControl);

            contentSearchResultsControl = FactoryFormsAndControls.CreateTopicsItemsSplitPanelControl(
                "ContentSearchResults",
                new Rectangle(0, 16, panelResults.Width, panelResults.Height - 72),
                panelResults, 507, null, SetSelectedTopic, SetSelectedItem,
                false, AkinWCFService.GetRegisteredOpenItems, DataAccess.Instance,
                false, ResetInterface, "Items having content like search");
            contentSearchResultsControl.Dock = DockStyle.Fill;
            contentSearchResultsControl.ItemsControl.UsesFilters = true;
            contentSearchResultsControl.RunSearchHandler += new RunSearchDelegate(SearchMain);
            contentSearchResultsControl.Visible = false;
            resultPaneControls.Add(contentSearchResultsControl);

            emailToFromSearchResultsControl = FactoryFormsAndControls.CreateTopicsItemsSplitPanelControl(
                "EmailToFromSearchResults",
                new Rectangle(0, 16, panelResults.Width, panelResults.Height - 72),
                panelResults, 507, null, SetSelectedTopic, SetSelectedItem,
                false, AkinWCFService.GetRegisteredOpenItems, DataAccess.Instance,
                false, ResetInterface, "Emails having keyword tags like search");
            emailToFromSearchResultsControl.Dock = DockStyle.Fill;
            emailToFromSearchResultsControl.ItemsControl.UsesFilters = true;
            emailToFromSearchResultsControl.RunSearchHandler += new RunSearchDelegate(SearchMain);
            emailToFromSearchResultsControl.Visible = false;
            resultPaneControls.Add(emailToFromSearchResultsControl);

            // Keyword
            keyWordSearchResultsControl = FactoryFormsAndControls.CreateTopicsItemsSplitPanelControl(
                "KeyWordSearchResults",
                new Rectangle(0, 16, panelResults.Width, panelResults.Height - 72),
                panelResults, 507, null, SetSelectedTopic, SetSelectedItem,
                true, AkinWCFService.GetRegisteredOpenItems, DataAccess.Instance,
                false, ResetInterface, "Items having keyword tags like search");
            keyWordSearchResultsControl.Dock = DockStyle.Fill;
            keyWordSearchResultsControl.ItemsControl.UsesFilters = true;
            keyWordSearchResultsControl.RunSearchHandler += new RunSearchDelegate(SearchMain);
            keyWordSearchResultsControl.Visible = false;
            resultPaneControls.Add(keyWordSearchResultsControl);

            // tabResults is the set SelectResultTab walks to un-highlight the other tabs, so a tab
            // label missing from it would stay highlighted after another tab is chosen.
            tabResults.Add(lblNameResults);
            tabResults.Add(lblContentResults);
            tabResults.Add(lblEmailResults);
            tabResults.Add(lblEmailSubLabel); 
            tabResults.Add(lblKeywordResults);
            selectedLabel = lblNameResults;
        }

        /// <summary>
        /// Stores the chosen item globally, then pushes it to connected satellite clients, so they
        /// always see the same selection as Program.SelectedItem.
        /// </summary>
        public void SetSelectedItem(InfoObjectRalvotro selectedItem)
        {
            Program.SelectedItem = selectedItem;
            SatelliteClientManager.NotifyClientsOfAkinItemSelection(selectedItem);
        }

        public void SetSelectedTopic(InfoObjectRalvotro selectedTopic)
        {
            // A null topic means no topic is chosen, so the name pane falls back to sorting by
            // similarity and hides the subtopic and back-button controls; with a topic, similarity
            // sort is hidden, and the back button shows only when subtopics are listed.
            if (selectedTopic == null)
            {
                nameSearchResultsControl.chkShowSubtopicsInList.Visible = false;
                nameSearchResultsControl.radioSortBySimilarity.Visible = true;
                nameSearchResultsControl.radioSortByDate.Checked = false;
                nameSearchResultsControl.radioSortBySimilarity.Checked = true;
                nameSearchResultsControl.panelBackButton.Visible = false;
            }
            else
            {
                nameSearchResultsControl.chkShowSubtopicsInList.Visible = true;
                nameSearchResultsControl.radioSortBySimilarity.Visible = false;
                nameSearchResultsControl.radioSortByDate.Checked = false;
                if (nameSearchResultsControl.chkShowSubtopicsInList.Checked == true)
                {
                    nameSearchResultsControl.panelBackButton.Visible = true;
                }
            }
            // The global is updated only after the pane's controls are set, and clients are told
            // last.
            Program.SelectedTopic = selectedTopic;
            SatelliteClientManager.NotifyClientsOfAkinTopicSelection(selectedTopic);
        }

        public void ShowMe()
        {
            // When called from another thread, the call is re-run on the UI thread through Invoke,
            // and this call returns so the form is never touched off-thread.
            if (InvokeRequired)
            {
                Invoke(new ShowMeDelegate(ShowMe));
                return;
            }
           
            Visible = true;
            WindowState = FormWindowState.Normal;
            // Setting TopMost on and straight off brings the window to the front without leaving
            // it always on top.
            TopMost = true;
            TopMost = false;
            // Mono: showing the minimized window raises SizeChanged while it still reads Minimized,
            // and frmMain_SizeChanged hides it again; it is shown once the restore comes through.
            // Under a window manager the TopMost toggle does not raise the window either; Activate does.
            if (!Visible && GlobalFormOperations.RunningOnMono)
            {
                EventHandler showAgain = null;
                showAgain = (s, e) => { if (WindowState != FormWindowState.Minimized) { SizeChanged -= showAgain; Visible = true; Activate(); } };
                SizeChanged += showAgain;
            }
            else if (GlobalFormOperations.RunningOnMono)
            {
                Activate();
            }
        }
        
        public void ScanCompletedHandler(ScanResult result)
        {
            // Invoke needs a live window handle, so nothing is marshalled while the app closes or
            // before the handle exists.
            if (!appIsClosing && IsHandleCreated)
            {
                pictureBoxAppStatus.Invoke(new MethodInvoker(() =>
                    {
                        // The three checks run in order and each overwrites appStatusText, so the
                        // last match wins: Finished beats the error text, and Cancelled beats
                        // both; e.g. Finished and Cancelled both true gives "Scan was cancelled.".
                        if (result.Error || (!result.Finished))
                        {
                            appStatusText = "An error occured while scanning and the job did not complete.";
                        }

                        if (result.Finished)
                        {
                            appStatusText = "Scan completed successfully.";
                        }

                        if (result.Cancelled)
                        {
                            appStatusText = "Scan was cancelled.";
                        }
                        progressBar1.Value = 0;
                        progressBar1.Visible = false;
                        pictureBoxAppStatus.Visible = false;
                    }
                ));

                // The busy-with-operation form is released only if one is showing and the app is
                // not shutting down.
                if (!shuttingDown && busyWithOperationFrm != null)
                {     
                    MainForm.StopAppBusyWithOperationBlocking();

                }
            }
        }

        public void UpdateScanProgressHandler(ProgressOfProcess progress)
        {
            int maxMessageLen = 100;
            // Progress is drawn only while the scan is not paused and not cancelled; otherwise the
            // else branch at most refreshes the status icon.
            if (!appIsClosing && ScanManager.Instance.ScanProcessSynchronizer.ProcessSyncType != ProcessSyncType.Paused && !progress.Cancelled)
            {
                bool statusTextUpdated = false;
                // prevAppStatusText keeps the raw, untruncated message, so a repeated message is
                // detected and the icon is not redrawn for it.
                if (prevAppStatusText != progress.UpdateMessage)
                {
                    statusTextUpdated = true;
                    appStatusText = progress.UpdateMessage;
                    // Long messages are cut to 100 characters plus an ellipsis; e.g. a
                    // 150-character message is shown as its first 100 characters followed by
                    // "...", 103 in all.
                    if (appStatusText.Length > maxMessageLen)
                    {
                        appStatusText = appStatusText.Substring(0, maxMessageLen) + "...";
                    }
                    prevAppStatusText = progress.UpdateMessage;
                }


                if (IsHandleCreated)
                {
                    // Control.Invoke waits until the UI thread has run the delegate, so
                    // SuspendLayout, the icon and bar updates, and ResumeLayout happen in this
                    // order.
                    this.Invoke(new MethodInvoker(() => { this.SuspendLayout(); }));
                    if (statusTextUpdated)
                    {
                        pictureBoxAppStatus.Invoke(new MethodInvoker(() => { pictureBoxAppStatus.Visible = true; pictureBoxAppStatus.Refresh(); }));
                    }
                    if (progressBar1.IsHandleCreated)
                    {
                        progressBar1.Invoke(new MethodInvoker(() =>
                        {
                            progressBar1.Visible = true;
                            if (progress.Cancelled)
                            {
                                progressBar1.Maximum = 100;
                                progressBar1.Value = 0;
                                return;
                            }
                            // TotalSteps is set first; when BatchSteps is positive, the bar
                            // instead tracks progress within the current batch.
                            progressBar1.Maximum = progress.TotalSteps;
                            try
                            {
                                if (progress.BatchSteps > 0)
                                {
                                    progressBar1.Maximum = progress.BatchSteps;
                                    progressBar1.Value = progress.BatchStepsCompleted;
                                }
                                else
                                {
                                    progressBar1.Value = progress.StepsCompleted;
                                }
                            }
                            catch
                            {
                                // Setting a Value above Maximum makes ProgressBar throw, and here
                                // the bar is then shown as full at StepsCompleted; e.g. TotalSteps
                                // 50 with StepsCompleted 60 ends as 60 of 60.
                                progressBar1.Maximum = progress.StepsCompleted;
                                progressBar1.Value = progress.StepsCompleted;
                            }
                        }
                        ));
                    }

                    this.Invoke(new MethodInvoker(() => { this.ResumeLayout(); }));
                }


            }
            else
            {
                if (!appIsClosing && !progress.Cancelled && IsHandleCreated)
                {
                    pictureBoxAppStatus.Invoke(new MethodInvoker(() => 
                    {
                        // While paused, only the status icon is redrawn, so it can show the paused
                        // state without touching the bar.
                        if (progress.Paused)
                        {
                            SuspendLayout();
                            pictureBoxAppStatus.Refresh();
                            ResumeLayout();
                        }
                    }));
                }
            }
        }

        private void resultTab_MouseEnter(object sender, EventArgs e)
        {
            // Records which tab the pointer is over; the label is null if the sender is not a
            // Label.
            labelToSelect = sender as Label;
        }

        private void SelectResultTab(Label resultTabLabel)
        {
            // The Name check runs on the label passed in, so the email tab and its sub label are
            // handled as one tab.
            selectedLabel = resultTabLabel;
            if (selectedLabel.Name == "lblEmailSubLabel")
            {
                selectedLabel = lblEmailResults;
            }
            // Selected tabs use the blue background with white text, and the tab's searching
            // animation is recoloured to match so it blends in.
            resultTabLabel.BackColor = Color.FromArgb(142, 189, 240);
            resultTabLabel.ForeColor = Color.White;

            switch (resultTabLabel.Name)
            {
                case "lblNameResults":
                    searchingGif1.BackColor = Color.FromArgb(142, 189, 240);
                    break;

                case "lblContentResults":
                    searchingGif2.BackColor = Color.FromArgb(142, 189, 240);
                    break;

                // The email tab and its sub label are drawn as a single tab, so highlighting
                // either also highlights the other.
                case "lblEmailResults":
                    searchingGif3.BackColor = Color.FromArgb(142, 189, 240);
                    lblEmailSubLabel.BackColor = Color.FromArgb(142, 189, 240);
                    lblEmailSubLabel.ForeColor = Color.White;
                    break;

                case "lblEmailSubLabel":
                    searchingGif3.BackColor = Color.FromArgb(142, 189, 240);
                    lblEmailResults.BackColor = Color.FromArgb(142, 189, 240);
                    lblEmailResults.ForeColor = Color.White;
                    break;

                case "lblKeywordResults":
                    searchingGif4.BackColor = Color.FromArgb(142, 189, 240);
                    break;

                default:
                    break;
            }
            
            // Every other tab is passed to resultTab_MouseLeave, which un-highlights it unless it
            // is selectedLabel; the email pair is skipped so the partner label keeps its
            // highlight.
            foreach (Label otherTabLabel in tabResults)
            {
                if (otherTabLabel != resultTabLabel)
                {
                    if (!(resultTabLabel == lblEmailResults && otherTabLabel == lblEmailSubLabel))
                    {
                        if (!(resultTabLabel == lblEmailSubLabel && otherTabLabel == lblEmailResults))
                        {
                            resultTab_MouseLeave(otherTabLabel, null);
                        }
                    }
                }
            }
        }

        private void DeselectResultTab(Label resultTabLabel)
        {
            // Only a non-selected tab is drawn in the pale unselected colours, with its animation
            // and, for email, its partner label to match.
            if (resultTabLabel != selectedLabel)
            {
                resultTabLabel.BackColor = Color.FromArgb(225, 233, 244);
                resultTabLabel.ForeColor = Color.Black;

                switch (resultTabLabel.Name)
                {
                    case "lblNameResults":
                        searchingGif1.BackColor = Color.FromArgb(225, 233, 244);
                        break;

                    case "lblContentResults":
                        searchingGif2.BackColor = Color.FromArgb(225, 233, 244);
                        break;

                    case "lblEmailResults":
                        searchingGif3.BackColor = Color.FromArgb(225, 233, 244);
                        lblEmailSubLabel.BackColor = Color.FromArgb(225, 233, 244);
                        lblEmailSubLabel.ForeColor = Color.Black;
                        break;

                    case "lblEmailSubLabel":
                        searchingGif3.BackColor = Color.FromArgb(225, 233, 244);
                        lblEmailResults.BackColor = Color.FromArgb(225, 233, 244);
                        lblEmailResults.ForeColor = Color.Black;
                        break;

                    case "lblKeywordResults":
                        searchingGif4.BackColor = Color.FromArgb(225, 233, 244);
                        break;

                    default:
                        break;
                }
            }

            // Afterwards the selected tab is always redrawn highlighted and its pane shown, so
            // un-highlighting a partner label cannot leave the selected email tab half-coloured.
            if (selectedLabel != null)
            {
                selectedLabel.BackColor = Color.FromArgb(142, 189, 240);
                selectedLabel.ForeColor = Color.White;

                if (selectedLabel == lblEmailResults)
                {
                    lblEmailSubLabel.BackColor = Color.FromArgb(142, 189, 240);
                    lblEmailSubLabel.ForeColor = Color.White;
                }
                else if (selectedLabel == lblEmailSubLabel)
                {
                    lblEmailResults.BackColor = Color.FromArgb(142, 189, 240);
                    lblEmailResults.ForeColor = Color.White;
                }

                if (selectedLabel == lblNameResults)
                {
                    ToggleVisibleResultsPane(nameSearchResultsControl);
                }
                else if (selectedLabel == lblContentResults)
                {
                    ToggleVisibleResultsPane(contentSearchResultsControl);
                }
                else if (selectedLabel == lblEmailResults || selectedLabel == lblEmailSubLabel)
                {
                    ToggleVisibleResultsPane(emailToFromSearchResultsControl);
                }
                else if (selectedLabel == lblKeywordResults)
                {
                    ToggleVisibleResultsPane(keyWordSearchResultsControl);
                }
            }
        }

        private void resultTab_MouseLeave(object sender, EventArgs e)
        {
            // Leaving any tab stops both menu selection timers, so a pending hover selection is
            // dropped.
            menuTempSelectTimer.Stop();
            menuCommitSelectTimer.Stop();
            Label resultTabLabel = (Label)sender;
            if (resultTabLabel != selectedLabel)
            {
                DeselectResultTab(resultTabLabel);
            }
        }

        private void lblNameResults_Click(object sender, EventArgs e)
        {
            // selectedLabel must be set before SelectResultTab, because that method and
            // DeselectResultTab use it to decide which tab keeps its highlight.
            selectedLabel = (Label)sender;
            SelectResultTab(selectedLabel);
            ToggleVisibleResultsPane(nameSearchResultsControl);
        }

        private void lblContentResults_Click(object sender, EventArgs e)
        {
            selectedLabel = (Label)sender;
            SelectResultTab(selectedLabel);
            ToggleVisibleResultsPane(contentSearchResultsControl);
        }

        private void lblEmailResults_Click(object sender, EventArgs e)
        {
            selectedLabel = (Label)sender;
            // A click on the email sub label selects the main email tab, so selectedLabel always
            // points at lblEmailResults for the email pane.
            if (selectedLabel == lblEmailSubLabel)
            {
                selectedLabel = lblEmailResults;
            }
            SelectResultTab(selectedLabel);
            ToggleVisibleResultsPane(emailToFromSearchResultsControl);
        }

        private void lblKeywordResults_Click(object sender, EventArgs e)
        {
            selectedLabel = (Label)sender;
            SelectResultTab(selectedLabel);
            ToggleVisibleResultsPane(keyWordSearchResultsControl);
        }

        private void MenuCloseTimer_Tick(object sender, EventArgs e)
        {
            // Each tick runs the same checks as a real mouse move, so pop-ups close even when the
            // pointer stops moving after leaving them.
            mouseMoveMessageFilter_TheMouseMoved();
        }

        private void mouseMoveMessageFilter_TheMouseMoved()
        {
            // Shares the pointer position and activity time with the rest of the app and clears
            // the idle flag; the focus timer below reads this position.
            currMousePos = Cursor.Position;
            lastMouseMoveTicks = DateTime.Now.Ticks;
            GlobalsAkin.IsIdle = false;
            GlobalMouseHandler.Instance.MousePosition = currMousePos;

            // closeOthers stays true only if no pop-up is open; in that case MenuCloseTimer is
            // stopped at the end, since there is nothing left to watch.
            bool closeOthers = true;
            // While the manual scan form is hidden, a pointer over the topic tree of a visible
            // pane that has at least one node pauses the scan.
            if (manualScanForm == null || !manualScanForm.Visible)
            {
                foreach (var pane in resultPaneControls)
                {
                    if (!(pane == null || pane.IsDisposed || !pane.Visible))
                    {
                        if (GlobalFormOperations.PointIsWithinBounds(currMousePos, pane.RectangleToScreen(pane.TopicControl.Bounds)))
                        {
                            if (pane.TopicControl.GetTreeViewTopics().Nodes.Count > 0)
                            {
                                PauseScanAndStartTimer();
                            }
                        }
                    }
                }
            }


            if (filtersForm != null && filtersForm.Visible) closeOthers = false;
            if (filtersForm != null && filtersForm.Visible)
            {
                // The filters form's hit area is stretched 25 pixels upward; e.g. a 200x100 form
                // at (300,200) counts as (300,175) to (500,300). Pointing at the filter button
                // also keeps the form open.
                if (!GlobalFormOperations.PointIsWithinBounds(currMousePos,
                         new Rectangle(new Point(
                             filtersForm.Location.X,
                             filtersForm.Location.Y - 25),
                                new Size(filtersForm.Width, filtersForm.Height + 25)
                         )
                    ) &&
                !GlobalFormOperations.PointIsWithinBounds(currMousePos, panelMenuButtons.RectangleToScreen(btnFilter.Bounds)) &&
                filtersForm != null)
                {
                    filtersForm.Visible = false;
                    MenuCloseTimer.Stop();
                    // set focus to topiclist listview
                    if (selectedLabel != null)
                    {
                        // After the filters close, keyboard focus goes back to the current pane's
                        // item list, and the first item is selected if none is, so arrow keys work
                        // at once.
                        var control = GetResultsControlCorrespondingToLabel(selectedLabel);
                        if (control != null && !control.IsDisposed)
                        {
                            control.ItemsControl.Focus();
                            if (control.ItemsControl.lstItems.Items.Count > 0)
                            {
                                if (control.ItemsControl.lstItems.SelectedItems == null || control.ItemsControl.lstItems.SelectedItems.Count < 1)
                                {
                                    control.ItemsControl.lstItems.Items[0].Selected = true;
                                }
                            }
                        }
                    }

                }

            }

            if (recentItemsForm != null && recentItemsForm.Visible) closeOthers = false;
            // The check also runs when the recent-items label is still highlighted, so the
            // highlight is reset once the pointer leaves even if the form itself is hidden.
            if ((recentItemsForm != null && recentItemsForm.Visible) ||
                (recentItemsForm != null && lblRecentItems.BackColor != recentItemsNonSelBackColor))
            {
                if (!GlobalFormOperations.PointIsWithinBounds(currMousePos, recentItemsForm.Bounds) &&
                    !GlobalFormOperations.PointIsWithinBounds(currMousePos, panelFormBody.RectangleToScreen(lblRecentItems.Bounds)))
                {
                    if (recentItemsForm != null)
                    {
                        recentItemsForm.Visible = false;
                        MenuCloseTimer.Stop();
                    }
                    lblRecentItems.BackColor = recentItemsNonSelBackColor;
                    lblRecentItems.ForeColor = Color.White;
                }
            }
            else if (recentItemsForm == null || !recentItemsForm.Visible)
            {
                lblRecentItems.BackColor = recentItemsNonSelBackColor;
                lblRecentItems.ForeColor = Color.White;
            }


            if (suggestHover != null && !suggestHover.IsDisposed)
            {
                // An open suggestion pop-up keeps the close timer running.
                closeOthers = false;
                // increase number of pixels around the dimensions to include
                int iAddEachSide = 50;
                bool suggestValid = false;
                // The origin moves 50 pixels up and left while the size grows by 50, so the right
                // and bottom edges stay put; e.g. a 200x100 pop-up at (400,300) becomes 250x150 at
                // (350,250).
                var origin = suggestHover.Location;
                origin.X = origin.X - iAddEachSide;
                origin.Y = origin.Y - iAddEachSide;
                var sizes = suggestHover.Size;
                sizes.Height = sizes.Height + iAddEachSide;
                sizes.Width = sizes.Width + iAddEachSide;

                if (GlobalFormOperations.PointIsWithinBounds(currMousePos, panelFormBody.RectangleToScreen(txtFindTopics.Bounds)))
                {
                    suggestValid = true;
                }

                // Each extra suggestion pop-up widens the area to the right by its width plus
                // suggestHoverSeparation, so moving across to it does not close the set.
                if (additionalSuggestHover1 != null && !additionalSuggestHover1.IsDisposed)
                {
                    sizes.Width = sizes.Width + additionalSuggestHover1.Width + suggestHoverSeparation;
                }

                if (additionalSuggestHover2 != null && !additionalSuggestHover2.IsDisposed)
                {
                    sizes.Width = sizes.Width + additionalSuggestHover2.Width + suggestHoverSeparation;
                }

                Rectangle suggestHoverBounds = new Rectangle(origin, sizes);

                if (GlobalFormOperations.PointIsWithinBounds(currMousePos, suggestHoverBounds))
                {
                    suggestValid = true;
                }

                // The pop-ups close only when the pointer is outside both the search box and the
                // enlarged area and neither the search box nor the suggestion list has focus; the
                // extra pop-ups close with the main one.
                if (!suggestValid && !txtFindTopics.Focused && !suggestHover.SuggestionsListControl.lstItems.Focused)
                {
                    MenuCloseTimer.Stop();
                    suggestHover.Close();
                    if (additionalSuggestHover1 != null && !additionalSuggestHover1.IsDisposed)
                    {
                        additionalSuggestHover1.Close();
                    }
                    if (additionalSuggestHover2 != null && !additionalSuggestHover2.IsDisposed)
                    {
                        additionalSuggestHover2.Close();
                    }
                }
            }

            if (closeOthers)
            {
                MenuCloseTimer.Stop();
            }
        }

        private TopicsItemsSplitPanelControl GetResultsControlCorrespondingToLabel(Label refLabel)
        {
            // The email tab and its sub label map to the same pane; any other label returns null,
            // which callers check for.
            if (refLabel == lblNameResults) return nameSearchResultsControl;
            if (refLabel == lblContentResults) return contentSearchResultsControl;
            if (refLabel == lblEmailResults || refLabel == lblEmailSubLabel) return emailToFromSearchResultsControl;
            if (refLabel == lblKeywordResults) return keyWordSearchResultsControl;
            return null;
        }

        private void SubscribeGlobalMouseHandler()
        {
            GlobalMouseKeyboardHooker.MouseDown += MouseDown_Handler;
        }

        protected override void WndProc(ref Message m)
        {
            // When Windows asks to end the session, shutdown runs without the usual prompt before
            // the message reaches the base handler.
            if (m.Msg == WM_QUERYENDSESSION)
            {
                noPromptOnShutdown = true;
                ShutDownRalvotro();
            }
            base.WndProc(ref m);
        }

        private void scanUnPauseTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // The timer is stopped first so this handler runs once per pause; it runs on a
            // thread-pool thread, which is why it may sleep and must use Invoke for UI work.
            scanUnPauseTimer.Stop();

            // The scan status is read before resuming and is used for the checks below.
            var scanStatus = ScanManager.Instance.ScanStatus;

            if (ScanManager.Instance.ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Paused)
            {
                bool resumedProcessing = false;
                // Resuming is retried every three seconds until ScanManager reports success.
                while (!resumedProcessing)
                {
                    resumedProcessing = ScanManager.Instance.ResumeProcessing();
                    if (!resumedProcessing)
                    {
                        Thread.Sleep(TimeSpan.FromSeconds(3));
                    }
                }
            }
            
            
            if (scanStatus.StatusType == ScanStatusTypes.Scanning)
            {
                // A status that still says Scanning while its task has ended is cleared here: the
                // text is emptied and the bar hidden, except a faulted task, which shows "Scan
                // Error." and leaves the bar as it is.
                if (scanStatus.TaskStatus == TaskStatus.Canceled || scanStatus.TaskStatus == TaskStatus.Faulted || scanStatus.TaskStatus == TaskStatus.RanToCompletion)
                {
                    if (!String.IsNullOrEmpty(appStatusText))
                    {
                        MainForm.Invoke(new MethodInvoker(() =>
                            {
                                if (scanStatus.TaskStatus == TaskStatus.Faulted)
                                {
                                    appStatusText = "Scan Error.";
                                    return;
                                }
                                appStatusText = String.Empty;
                                progressBar1.Value = 0;
                                progressBar1.Visible = false;

                            }
                        ));
                    }
                }
            }
        }

        private void focusFilterRecentMenuTimer_Tick(object sender, EventArgs e)
        {
            // The timer is one-shot: the recent-items menu opens only if the pointer is still over
            // its label when the delay ends, using the position shared by the mouse handler.
            focusFilterRecentOpenMenuTimer.Stop();
            if (focusFilterRecentTimerShowLabel != null &&
                focusFilterRecentTimerShowLabel == lblRecentItems &&
                GlobalFormOperations.PointIsWithinBounds(GlobalMouseHandler.Instance.MousePosition,
                    panelFormBody.RectangleToScreen(lblRecentItems.Bounds)
                ))
            {
                RecentItems_MouseEnter(sender, e);
            }
            // The stored label is cleared either way, so a later tick cannot reopen the menu for a
            // stale hover.
            focusFilterRecentTimerShowLabel = null;
        }
    }
}
