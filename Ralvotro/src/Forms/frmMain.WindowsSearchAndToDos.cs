/*
 * Main-window logic that ties searching, to-do lists, pop-up menus and docked panels to form and
 * control events. Keyword searches query the Windows Search system index over OLE DB and return
 * ContentSearchResult rows, and the to-do lists are cleared and then refilled one deadline type at
 * a time. The search boxes share one set of enter and leave handlers. These handlers swap a gray
 * italic placeholder label for the user's text, with the label looked up by control name. Moves
 * and resizes go through HandleFormChange, which compares the current bounds with previousBounds,
 * so the handlers update previousBounds only after it runs. Database and scan commands go through
 * the shared DataManager and ScanManager singletons.
 */
using System;
using System.Collections.Generic;
using DorneRix.Ralvotro.Engine.Data;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DorneRix.Ralvotro.WCFSharedContracts;
using System.Net.Mail;
using DorneRix.Ralvotro.CommonOperationsAndControls;
using System.Threading;
using System.Timers;
using System.Media;
using System.Runtime.InteropServices;
using System.IO;

namespace DorneRix.Ralvotro.Forms 
{
    public partial class frmMain : RalvotroFormBase   
    {
        #region Windows File Content Search
        /// <summary>
        /// Reference: http://msdn.microsoft.com/en-us/library/windows/desktop/ee677607(v=vs.85).aspx
        /// </summary>
        private List<ContentSearchResult> SearchWindowsFileContents(string searchText)
        {
            // Capacity 10 is only a starting size; the list grows as rows arrive, up to the
            // 200-row query limit set below.
            List<ContentSearchResult> keywordSearchFileResults = new List<ContentSearchResult>(10);
            try
            {
                // A COMException from the search manager, the catalog or the query helper is
                // handled by the outer catch, which shows a message and returns the list still
                // empty.
                var searchObj = new Microsoft.Search.Interop.CSearchManagerClass();
                var catalogMgr = searchObj.GetCatalog("SystemIndex");
                var searchQueryHelper = catalogMgr.GetQueryHelper();
                // Caps the result set at 200 rows and, with the sort below, keeps the most
                // recently modified items first.
                searchQueryHelper.QueryMaxResults = 200;
                // Column order fixes the reader ordinals used below: 0 is item type, 1 is display
                // path and 2 is URL; the fourth column is selected but not read.
                searchQueryHelper.QuerySelectColumns = "System.ItemTypeText, System.ItemPathDisplay, System.ItemUrl, System.Search.EntryID";
                searchQueryHelper.QuerySorting = "System.DateModified DESC";
                // Turns the user's free text into Windows Search SQL that already carries the
                // columns, sort and row limit set above.
                string searchQuery = searchQueryHelper.GenerateSQLFromUserQuery(searchText);

                using (var connection = new System.Data.OleDb.OleDbConnection(searchQueryHelper.ConnectionString))
                {
                    connection.Open();
                    using (var command = new System.Data.OleDb.OleDbCommand(searchQuery, connection))
                    {
                        // Any failure while reading is swallowed here, so rows read before it stay
                        // in the returned list and the connection is still closed normally.
                        try
                        {
                            using (var dataReader = command.ExecuteReader())
                            {
                                while (dataReader.Read())
                                {
                                    ContentSearchResult result = new ContentSearchResult();
                                    // Each column goes through GetValue().ToString(), which
                                    // gives an empty string for a database null.
                                    result.ItemType = dataReader.GetValue(0).ToString();
                                    result.Path = dataReader.GetValue(1).ToString();
                                    result.URL = dataReader.GetValue(2).ToString();
                                    keywordSearchFileResults.Add(result);
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                    connection.Close();
                }
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // Invoke marshals the message onto the main form's thread, because Windows Forms
                // controls must only be touched from the thread that created them.
                frmMain main = MainForm as frmMain;

                main.Invoke(new MethodInvoker(delegate
                {
                    // Places a 400x20 transient note just below the keyword result list, at a
                    // point built from the list's Left and Bottom values converted to screen
                    // coordinates.
                    MessageTransient message = new MessageTransient("RALVOTRO content search is not working (Windows Search Service is disabled)", 3000, 
                        keyWordSearchResultsControl.ItemsControl.PointToScreen(new Point(keyWordSearchResultsControl.ItemsControl.Left, keyWordSearchResultsControl.ItemsControl.Bounds.Bottom)), 
                        new Size(400,20));
                }));
            }
            // Empty when the search service failed or no indexed item matched.
            return keywordSearchFileResults;
        }
        #endregion

        #region Methods For Handling Config Items

        #region Scanning

        private void scanForNewFilesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenScanSettings(false, false, false);
        }
        #endregion        

        #endregion

        /// <summary>
        /// Returns true when any word of the title, compared case-insensitively, is exactly one of
        /// the designations; e.g. "Sr. VP, Sales" splits into Sr, VP and Sales plus empty pieces
        /// that are skipped, and matches on VP, while "CEOs" matches nothing.
        /// </summary>
        private bool JobTitleContainsOfficerDesignation(string jobTitle)
        {
            string[] officerDesignations  = new string[] { "CEO", "COO", "CFO", "CTO", "CIO", "CCO", "CDO", "PRESIDENT", "VP", "TREASURY" };
            // Splitting on these separators lets "CFO/COO" or "R&D VP" match word by word; a null
            // title throws NullReferenceException here.
            string[] jobTitleWords = jobTitle.Split(new char[] { ' ', '.', ',', '\\', '/', '&' });
            foreach (string jobTitleWord in jobTitleWords)
            {
                if (!string.IsNullOrEmpty(jobTitleWord) && officerDesignations.Contains(jobTitleWord.ToUpperInvariant()))
                {
                    return true;
                }
            }
            return false;
        }

        //Need to only assign one of person or organization
        private void CreateEmailAddrObjectFromOutlookEmail(string emailAddress, PersonItem person, OrganizationItem organization)
        {
            // Person wins over organization: the organization branch runs only when no item was
            // made for a person, so at most one address item is created and added per call, and a
            // null or empty address creates nothing.
            EmailAddressItem newEmailAddrItem = null;
            if (!string.IsNullOrEmpty(emailAddress))
            {
                if (person != null)
                {
                    newEmailAddrItem = DataManager.Instance.CreateNewEmailAddressItem(emailAddress, person, true);
                    DataManager.Instance.AddInfoObject(newEmailAddrItem);
                }
                if (newEmailAddrItem == null && organization != null)
                {
                    newEmailAddrItem = DataManager.Instance.CreateNewEmailAddressItem(emailAddress, organization, true);
                    DataManager.Instance.AddInfoObject(newEmailAddrItem);
                }
                newEmailAddrItem = null;
            }
        }

        private void Application_ApplicationExit(object sender, EventArgs e)
        {
        }

        private Label lblToDoItems = null;
        private FlowLayoutPanel toDoItemsPanel = null;

        /// <summary>
        /// The eight to-do lists sit on a results tab of their own ("To-Do Items", its label beside
        /// Recent), the quick lists first, then the calendar lists. Each list's menu adds a
        /// to-do due as that list is and refreshes the lists; the tab hides when a search pane shows.
        /// </summary>
        private void LoadToDoControls()
        {
            lblToDoItems = new Label { Name = "lblToDoItems", Text = "To-Do Items", Font = lblRecentItems.Font, BackColor = lblKeywordResults.BackColor, Anchor = lblRecentItems.Anchor,
                Location = new Point(lblRecentItems.Left - 104, lblRecentItems.Top), Size = new Size(100, 22), TextAlign = ContentAlignment.MiddleCenter };
            lblToDoItems.Click += lblToDoItems_Click;
            lblToDoItems.MouseLeave += resultTab_MouseLeave;
            panelFormBody.Controls.Add(lblToDoItems);
            tabResults.Add(lblToDoItems);
            toDoItemsPanel = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true, Visible = false };
            panelResults.Controls.Add(toDoItemsPanel);
            toDoItemsPanel.BringToFront();
            foreach (var pane in resultPaneControls)
            {
                pane.VisibleChanged += (sender, e) => { if (((Control)sender).Visible) toDoItemsPanel.Visible = false; };
            }

            ToDoSelectedTopicView selectedTopicView = new ToDoSelectedTopicView();
            Func<string, ToDoDeadlineTypes, ItemsListControl> createToDoList = (caption, todoType) =>
            {
                GroupBox box = new GroupBox { Text = caption, Size = new Size(288, 360) };
                toDoItemsPanel.Controls.Add(box);
                ItemsListControl list = FactoryFormsAndControls.CreateItemsListControl(caption.Replace(" ", "") + "ToDoItems", box.DisplayRectangle, box,
                    AnchorStyleComposites.FullAnchor, todoType, true, null, ContextMenuStripTypes.RecentOpenHandled, SetSelectedItem, true, null, DataAccess.Instance, true);
                list.SetContextMenuStrip(new CommonOperationsAndControls.ContextMenus.ContextMenuToDoControl(DataAccess.Instance, list, selectedTopicView, LoadToDoItems).contextMenuStripToDo);
                return list;
            };
            unscheduledTodoItemsQuickControl = createToDoList("Unscheduled", ToDoDeadlineTypes.No_Deadline);
            todayToDoItemsControl = createToDoList("Today", ToDoDeadlineTypes.Due_Today);
            thisWeekToDoItemsControl = createToDoList("This Week", ToDoDeadlineTypes.Due_This_Week);
            nextWeekToDoItemsControl = createToDoList("Next Week", ToDoDeadlineTypes.Due_Next_Week);
            overdueToDoItemsQuickControl = createToDoList("Overdue", ToDoDeadlineTypes.Overdue);
            specificDayToDoItemsControl = createToDoList("Calendar Day", ToDoDeadlineTypes.Specific_Day);
            overdueToDoItemsCalendarControl = createToDoList("Calendar Overdue", ToDoDeadlineTypes.Overdue);
            unscheduledTodoItemsCalendarControl = createToDoList("Calendar Unscheduled", ToDoDeadlineTypes.No_Deadline);
        }

        /// <summary>
        /// Shows the to-do tab in place of the search panes and refills its lists.
        /// </summary>
        private void lblToDoItems_Click(object sender, EventArgs e)
        {
            SelectResultTab((Label)sender);
            ToggleVisibleResultsPane(null);
            toDoItemsPanel.Visible = true;
            LoadToDoItems();
        }

        /// <summary>
        /// All eight to-do lists are emptied first so the refills below start from a clean state.
        /// </summary>
        private void LoadToDoItems()
        {
            unscheduledTodoItemsQuickControl.ClearList(false);
            unscheduledTodoItemsCalendarControl.ClearList(false);
            todayToDoItemsControl.ClearList(false);
            specificDayToDoItemsControl.ClearList(false);
            thisWeekToDoItemsControl.ClearList(false);
            nextWeekToDoItemsControl.ClearList(false);
            overdueToDoItemsQuickControl.ClearList(false);
            overdueToDoItemsCalendarControl.ClearList(false);

            InfoObjectRalvotro selTopic = null;
            // No topic filter is applied, since selTopic stays null for every call.
            GetToDoItems(selTopic, ToDoDeadlineTypes.No_Deadline, null, null);
            // Due_Today must run before Due_This_Week because its returned list is passed to that
            // call as the exclusion list.
            List<InfoObjectRalvotro> excludeTodayItems = GetToDoItems(selTopic, ToDoDeadlineTypes.Due_Today, null, null);
            GetToDoItems(selTopic, ToDoDeadlineTypes.Due_This_Week, excludeTodayItems, null);
            GetToDoItems(selTopic, ToDoDeadlineTypes.Due_Next_Week, null, null);
            GetToDoItems(selTopic, ToDoDeadlineTypes.Overdue, null, null);
        }
        /// <summary>
        /// Picks the list controls that show the given deadline type; a type can feed more than one
        /// control, as Due_Today goes to both the today list and the specific-day list. They show the
        /// to-dos of that type (on specificDate when one is given) but those in exclusionList.
        /// </summary>
        private List<InfoObjectRalvotro> GetToDoItems(InfoObjectRalvotro selTopic, ToDoDeadlineTypes todoType, List<InfoObjectRalvotro> exclusionList, DateTime? specificDate)
        {
            List<ItemsListControl> itemControls = new List<ItemsListControl>();
            switch (todoType)
            {
                case ToDoDeadlineTypes.No_Deadline:
                    itemControls.Add(unscheduledTodoItemsQuickControl);
                    itemControls.Add(unscheduledTodoItemsCalendarControl);
                    break;
                case ToDoDeadlineTypes.Due_Today:
                    itemControls.Add(todayToDoItemsControl);
                    itemControls.Add(specificDayToDoItemsControl);
                    break;
                case ToDoDeadlineTypes.Due_This_Week:
                    itemControls.Add(thisWeekToDoItemsControl);
                    break;
                case ToDoDeadlineTypes.Due_Next_Week:
                    itemControls.Add(nextWeekToDoItemsControl);
                    break;
                case ToDoDeadlineTypes.Overdue:
                    itemControls.Add(overdueToDoItemsQuickControl);
                    itemControls.Add(overdueToDoItemsCalendarControl);
                    break;
                case ToDoDeadlineTypes.Specific_Day:
                    itemControls.Add(specificDayToDoItemsControl);
                    break;
            }
            // The returned list, the items shown, is what callers pass on as an exclusion list for
            // later calls.
            List<InfoObjectRalvotro> infoObjectsToExclude = DataAccess.Instance.GetToDoItemRelations(selTopic, false, todoType).Select(rel => rel.Source)
                .Where(item => exclusionList == null || !exclusionList.Any(excluded => excluded.InfoObjectId == item.InfoObjectId))
                .Where(item => specificDate == null || (item.ToDoDeadline != null && item.ToDoDeadline.Value.Date == specificDate.Value.Date)).ToList();
            foreach (ItemsListControl itemControl in itemControls)
            {
                itemControl.ShowItems(infoObjectsToExclude, true, false, false);
            }
            return infoObjectsToExclude;
        }
        #region Code to change group to prioritize by topic
        private void radioSelectedTopic_Click(object sender, EventArgs e)
        {
        }

        private void radioAllTopics_Click(object sender, EventArgs e)
        {
        }

        private void chkGroupPrioritizeByTopic_Click(object sender, EventArgs e)
        {
            // Changing the grouping option rebuilds every to-do list from scratch.
            this.LoadToDoItems();
        }
        #endregion

        #region General GUI Events For Main Controls
        /// <summary>
        /// Maps a search box, by its control Name, to the placeholder label shown while it is
        /// empty; an unrecognised name gives null, so renaming a box in the designer drops its
        /// placeholder handling.
        /// </summary>
        private string GetSenderTextBoxLabel(TextBox senderTextBox)
        {
            string senderResult = null;
            switch (senderTextBox.Name)
            {
                case "txtFindTopics"://Main Name Search box
                    return FindTopicLabel;
                case "txtFullNameSearch"://Full Name Search Box
                    return FullNameSearchLabel;
                case "txtFirstNameSearch":
                    return FirstNameSearchLabel;
                case "txtLastNameSearch":
                    return LastNameSearchLabel;
                case "txtEmailAddressSearchPeople":
                    return EmailAddressSearchLabel;
                case "txtAddressLinesSearch":
                    return AddressLinesSearchLabel;
                case "txtCitySearch":
                    return CitySearchLabel;
                case "txtPostalSearch":
                    return PostalSearchLabel;
                case "txtPhoneSearch":
                    return PhoneSearchLabel;
                default:
                    break;
            }
            return senderResult;
        }

        /// <summary>
        /// Same lookup for tool-strip text boxes; only the new-database box has a label.
        /// </summary>
        private string GetSenderToolTextBoxLabel(ToolStripTextBox senderTextBox)
        {
            string senderResult = null;
            switch (senderTextBox.Name)
            {
                case "toolStripTxtNewDatabase":
                    return NewDatabaseLabel;
                default:
                    break;
            }
            return senderResult;
        }

        /// <summary>
        /// The box counts as showing its placeholder only when its text equals the label exactly;
        /// that text is cleared and restyled to regular black, while real text is selected so
        /// typing replaces it.
        /// </summary>
        private void TextControlEnterGeneric(TextBox textBox, string controlLabel)
        {
            textBox.Focus();

            if (textBox.Text == controlLabel)
            {
                textBox.Text = String.Empty;
                textBox.Font = new Font(textBox.Font.FontFamily, textBox.Font.Size, FontStyle.Regular);
                textBox.ForeColor = Color.Black;
            }
            else
            {
                textBox.SelectAll();
            }
        }

        /// <summary>
        /// Tool-strip counterpart of TextControlEnterGeneric with the same placeholder rules.
        /// </summary>
        private void ToolTextControlEnterGeneric(ToolStripTextBox textBox, string controlLabel)
        {
            textBox.Focus();

            if (textBox.Text == controlLabel)
            {
                textBox.Text = String.Empty;
                textBox.Font = new Font(textBox.Font.FontFamily, textBox.Font.Size, FontStyle.Regular);
                textBox.ForeColor = Color.Black;
            }
            else
            {
                textBox.SelectAll();
            }
        }

        /// <summary>
        /// Restores the gray italic placeholder only when the box is empty, so user text is never
        /// overwritten on leave.
        /// </summary>
        private void TextControlLeaveGeneric(TextBox textBox, string controlLabel)
        {
            if (String.IsNullOrEmpty(textBox.Text))
            {
                textBox.Text = controlLabel;
                textBox.ForeColor = Color.Gray;
                textBox.Font = new Font(textBox.Font.FontFamily, textBox.Font.Size, FontStyle.Italic);
                textBox.BackColor = Color.White;
            }
        }
        /// <summary>
        /// Tool-strip counterpart of TextControlLeaveGeneric.
        /// </summary>
        private void ToolTextControlLeaveGeneric(ToolStripTextBox textBox, string controlLabel)
        {
            if (String.IsNullOrEmpty(textBox.Text))
            {
                textBox.Text = controlLabel;
                textBox.ForeColor = Color.Gray;
                textBox.Font = new Font(textBox.Font.FontFamily, textBox.Font.Size, FontStyle.Italic);
                textBox.BackColor = Color.White;
            }
        }

        /// <summary>
        /// Shared Enter handler for both box kinds; TextBox and ToolStripTextBox are unrelated
        /// types, so at most one cast succeeds and any other sender is ignored.
        /// </summary>
        private void txtTextBoxGeneric_Enter(object sender, EventArgs e)
        {
            ToolStripTextBox senderToolTextBox = sender as ToolStripTextBox;
            TextBox senderTextBox = sender as TextBox;
            if (senderTextBox != null)
            {
                TextControlEnterGeneric(senderTextBox, GetSenderTextBoxLabel(senderTextBox));
            }
            else if (senderToolTextBox != null)
            {
                ToolTextControlEnterGeneric(senderToolTextBox, GetSenderToolTextBoxLabel(senderToolTextBox));
            }
        }
        private void txtTextBoxGeneric_Leave(object sender, EventArgs e)
        {
            ToolStripTextBox senderToolTextBox = sender as ToolStripTextBox;
            TextBox senderTextBox = sender as TextBox;
            if (senderTextBox != null)
            {
                TextControlLeaveGeneric(senderTextBox, GetSenderTextBoxLabel(senderTextBox));
            }
            else if (senderToolTextBox != null)
            {
                ToolTextControlLeaveGeneric(senderToolTextBox, GetSenderToolTextBoxLabel(senderToolTextBox));
            }
        }
        /// <summary>
        /// Hovering acts like focusing: the box takes focus and its placeholder is cleared or its
        /// text selected.
        /// </summary>
        private void txtTextBoxGeneric_MouseEnter(object sender, EventArgs e)
        {
            ToolStripTextBox senderToolTextBox = sender as ToolStripTextBox;
            TextBox senderTextBox = sender as TextBox;
            if (senderTextBox != null)
            {
                TextControlEnterGeneric(senderTextBox, GetSenderTextBoxLabel(senderTextBox));
            }
            else if (senderToolTextBox != null)
            {
                ToolTextControlEnterGeneric(senderToolTextBox, GetSenderToolTextBoxLabel(senderToolTextBox));
            }
        }
        /// <summary>
        /// Moving the pointer out restores the placeholder only if the box is still empty.
        /// </summary>
        private void txtTextBoxGeneric_MouseLeave(object sender, EventArgs e)
        {
            ToolStripTextBox senderToolTextBox = sender as ToolStripTextBox;
            TextBox senderTextBox = sender as TextBox;
            if (senderTextBox != null)
            {
                TextControlLeaveGeneric(senderTextBox, GetSenderTextBoxLabel(senderTextBox));
            }
            else if (senderToolTextBox != null)
            {
                ToolTextControlLeaveGeneric(senderToolTextBox, GetSenderToolTextBoxLabel(senderToolTextBox));
            }
        }

        private void txtTextBoxGeneric_KeyDown(object sender, KeyEventArgs e)
        {
            // The direct casts accept only TextBox senders; anything else throws
            // InvalidCastException.
            if (((TextBox)sender).Text == GetSenderTextBoxLabel((TextBox)sender))
            {
                TextControlEnterGeneric((TextBox)sender, GetSenderTextBoxLabel((TextBox)sender));
            }
        }

        private void btnViewAllPeopleOrgs_Click(object sender, EventArgs e)
        {
        }

        #endregion

        /// <summary>
        /// Any resize closes an open scan form before the panels are repositioned.
        /// </summary>
        private void frmMain_SizeChanged(object sender, EventArgs e)
        {
            if (manualScanForm != null && !manualScanForm.IsDisposed)
            {
                manualScanForm.Close();
            }
            // HandleFormChange reads previousBounds to work out how far each edge moved, so
            // previousBounds must be updated only after it returns.
            HandleFormChange();
            previousBounds = this.Bounds;
            // Minimizing hides pinned surfaces, and also hides the form itself when it is not
            // shown in the taskbar; any other window state shows the surfaces again.
            if (this.WindowState == FormWindowState.Minimized)
            {
                FlingControlManager.HidePinnedStickySurfaces();
                if (!ShowInTaskbar)
                {
                    this.Visible = false;
                }
            }
            else
            {
                FlingControlManager.UnhidePinnedStickySurfaces();
            }
        }

        private void SetFilterItemsMenu()
        {
        }

        private void filters_MouseEnter(object sender, EventArgs e)
        {
            // MenuCloseTimer is started on every entry; a form it has hidden is shown again by the
            // second branch below.
            MenuCloseTimer.Start();

            //Get position of btnFilter on Ralvotro form
            Point location_formMain;
            Point formMainAddress = btnFilter.Location;
            // Anchors the menu 25 pixels below the filter button and converts from
            // panelMenuButtons client coordinates to screen; e.g. a button at (120, 8) gives the
            // client point (120, 33) before conversion.
            location_formMain = new Point(formMainAddress.X, btnFilter.Location.Y + 25);
            location_formMain = panelMenuButtons.PointToScreen(location_formMain);

            // Creates the form on first use or after it was disposed and shows it modeless and
            // topmost; a form that is already visible is left where it is.
            if (filtersForm == null || filtersForm.IsDisposed)
            {
                filtersForm = new FiltersForm(location_formMain, DataAccess.Instance);
                filtersForm.Show();
                filtersForm.TopMost = true;
            }

            //if form is created and hidden due to the timer event
            else if (filtersForm != null && !filtersForm.IsDisposed && filtersForm.Visible == false)
            {
                filtersForm.Visible = true;
                filtersForm.Location = location_formMain;
                filtersForm.TopMost = true;
            }
        }

        private void focusArea_MouseEnter(object sender, EventArgs e)
        {
        }

        private void SetRecentItemsMenu()
        {
        }

        private void RecentItems_MouseEnter(object sender, EventArgs e)
        {
            MenuCloseTimer.Start();

            //Get current form rectangle
            var formRectangle = Screen.GetBounds(this);

            //Get position of lblRecentItems on Ralvotro form
            Point location_formMain;
            // Anchors the menu 23 pixels below the label, in panelFormBody client coordinates.
            Point formMainAddress = lblRecentItems.Location;
            location_formMain = new Point(formMainAddress.X, lblRecentItems.Location.Y + 23);
            location_formMain = panelFormBody.PointToScreen(location_formMain);

            //Width of menu is used in case a user clicks the menu on the RHS of the form, so it still displays.
            if ((location_formMain.X + 457) > formRectangle.Right)
            {
                // Shifts the menu left so its right edge lines up with the label's; e.g. label X
                // 1500 and width 90 on a screen ending at 1920: 1500 + 457 = 1957 is past 1920, so
                // X becomes 1500 - 367 = 1133 and the menu ends at 1590, the label's right edge.
                location_formMain.X = location_formMain.X - (457 - lblRecentItems.Width);
            }

            if (recentItemsForm == null || recentItemsForm.IsDisposed)
            {
                recentItemsForm = new RecentForm(location_formMain, DataManager.Instance.GetRecentObjects(), DataAccess.Instance);
                // Shown modeless and topmost, like the filter menu.
                recentItemsForm.Show();
                recentItemsForm.TopMost = true;
            }

            //if form is created and hidden due to the timer event
            else if (recentItemsForm != null && !recentItemsForm.IsDisposed && recentItemsForm.Visible == false)
            {
                recentItemsForm.Visible = true;
                // Showing a hidden form again reloads its recent objects so the list reflects the
                // current data.
                recentItemsForm.RecentObjects = DataManager.Instance.GetRecentObjects();
                recentItemsForm.Location = location_formMain;
                recentItemsForm.TopMost = true;
            }
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            // PauseScanAndStartTimer reports whether it paused; only then does the UI thread wait
            // 0.3 seconds before the browse window opens, the same step OpenScanSettings takes.
            bool webSearchPaused = PauseScanAndStartTimer();
            if (webSearchPaused)
            {
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(0.3));
            }
            BrowseTopicsForm browseTopicsForm = new BrowseTopicsForm();
            browseTopicsForm.Show(this);
        }

        #region SettingsDropDown
        private void settingsToolStripMenuItem_Click(object sender, EventArgs e)
        { 
        }

        private void rebuildCurrentDatabaseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Redeploys the active database by name before automated scanning is restarted with
            // true, so the scan starts only after the deploy call returns. The items in memory are
            // dropped first, as the engine's own rebuild does, so the scan adds every item again.
            DataManager.Instance.ClearInMemoryItems();
            DataManager.Instance.DeployAkinDatabase(Program.ActiveDatabaseName);
            DorneRix.Ralvotro.Engine.AutomatedScan.ScanManager.Instance.StartAutomatedScanning(true);
        }

        private void settingsToolStripMenuItem1_VisibleChanged(object sender, EventArgs e)
        {
        }

        private void settingsToolStripMenuItem1_DropDownOpened(object sender, EventArgs e)
        {
            // populatingMenuControls is true only while the menu items are being populated.
            populatingMenuControls = true;
            PopulateDatabaseToolStripMenuItems();
            populatingMenuControls = false;
        }

        private void PopulateDatabaseToolStripMenuItems()
        {
            ICollection<DatabaseSetting> databaseOptions = DataManager.Instance.GetDatabaseSettingsForKey(DatabaseSettingKeys.ManagedDatabase);
            string userFriendlyName;
            foreach (var db in databaseOptions)
            {
                userFriendlyName = db.Value;
                if(userFriendlyName != GlobalsAkin.DefaultUserDatabaseName)
                {
                    // Removes the first five characters, the length of "Ralvotro", from every
                    // non-default value without checking them; e.g. "RalvotroWork" gives "Work".
                    userFriendlyName = userFriendlyName.Substring("Ralvotro".Length, userFriendlyName.Length - "Ralvotro".Length);
                }
            }
        }

        #endregion

        private void toolStripCmbSwitchDbs_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void ClearTopicItemControls()
        {
            // Emptying the text first lets TextControlLeaveGeneric put the placeholder back,
            // leaving the box in its initial state before both result panes' topic trees and item
            // lists are emptied.
            txtFindTopics.Text = String.Empty;
            TextControlLeaveGeneric(txtFindTopics, GetSenderTextBoxLabel(txtFindTopics));
            nameSearchResultsControl.TopicControl.GetTreeViewTopics().Nodes.Clear();
            nameSearchResultsControl.ItemsControl.ClearList(true);
            keyWordSearchResultsControl.TopicControl.GetTreeViewTopics().Nodes.Clear();
            keyWordSearchResultsControl.ItemsControl.ClearList(true);
        }

        public void SetTitleTextForForm()
        {
            string dbDisplayName = Program.ActiveDatabaseName;
            // The length check keeps Substring in range, so a non-default name shorter than the
            // prefix is kept whole; "RalvotroProjects" becomes "Projects".
            if (dbDisplayName != GlobalsAkin.DefaultUserDatabaseName && dbDisplayName.Length >= "Ralvotro".Length)
            {
                dbDisplayName = dbDisplayName.Substring("Ralvotro".Length, dbDisplayName.Length - "Ralvotro".Length);
            }
        }

        private void toolStripCmbDeleteDbs_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void frmMain_Move(object sender, EventArgs e)
        {
        }

        private void lblFocusArea_MouseEnter(object sender, EventArgs e)
        {
        }

        private void lblRecentItems_MouseEnter(object sender, EventArgs e)
        {
            // Highlights the label while the pointer is over it.
            lblRecentItems.BackColor = Color.FromArgb(225, 233, 244);
            lblRecentItems.ForeColor = Color.Black;
            SetRecentItemsMenu();
            // Stores the label and the mouse position at entry before the open-menu timer starts.
            focusFilterRecentTimerShowLabel = lblRecentItems;
            focusFilterRecentMouseEnterPos = GlobalMouseHandler.Instance.MousePosition;
            focusFilterRecentOpenMenuTimer.Start();
            // HookHandle 0 means no global mouse hook is installed, so the hook is set up at most
            // once rather than on every entry.
            if (GlobalMouseKeyboardHooker.HookHandle == 0)
            {
                GlobalMouseKeyboardHooker.HookToGlobalMouseEvents();
            }
        }

        private void lblFilters_MouseEnter(object sender, EventArgs e)
        {
            SetFilterItemsMenu();
            // Records the mouse position at entry and starts the open-menu timer, without storing
            // a label.
            focusFilterRecentMouseEnterPos = GlobalMouseHandler.Instance.MousePosition;
            focusFilterRecentOpenMenuTimer.Start();
        }

        private void lblFocusArea_Click(object sender, EventArgs e)
        {
            // A click stops the open-menu timer started on hover and acts directly.
            focusFilterRecentOpenMenuTimer.Stop();
            focusArea_MouseEnter(sender,e);
        }

        private void lblFilters_Click(object sender, EventArgs e)
        {
            focusFilterRecentOpenMenuTimer.Stop();
            // Acts as a toggle: a visible filter menu is hidden and nothing else happens;
            // otherwise the menu is opened and the global hook installed if missing.
            if (filtersForm != null && !filtersForm.IsDisposed && filtersForm.Visible)
            {
                filtersForm.Visible = false;
                return;
            }
            SetFilterItemsMenu();
            filters_MouseEnter(sender,e);
            if (GlobalMouseKeyboardHooker.HookHandle == 0)
            {
                GlobalMouseKeyboardHooker.HookToGlobalMouseEvents();
            }
        }
        private void lblRecentItems_Click(object sender, EventArgs e)
        {
            focusFilterRecentOpenMenuTimer.Stop();
            SetRecentItemsMenu();
            RecentItems_MouseEnter(sender, e);
        }

        #region Form Move Control
        private void frmMain_LocationChanged(object sender, EventArgs e)
        {
            // Same order as in frmMain_SizeChanged: reposition from the old bounds, then store the
            // new ones.
            HandleFormChange();
            previousBounds = this.Bounds;
        }

        #endregion
        private void HandleFormChange()
        {
            // Nothing is repositioned while the form is reloading or before both result controls
            // exist.
            if (!reloadingForm)
            {
                if (nameSearchResultsControl != null && keyWordSearchResultsControl != null)
                {
                    // Closes the preview hover form only when one of the four search-result
                    // sub-controls owns it; previews owned elsewhere stay open.
                    if (GlobalFormOperations.ActivePreviewHoverForm != null && GlobalFormOperations.ActivePreviewHoverOwner != null)
                    {
                        if (GlobalFormOperations.ActivePreviewHoverOwner == nameSearchResultsControl.ItemsControl
                        || GlobalFormOperations.ActivePreviewHoverOwner == nameSearchResultsControl.TopicControl
                        || GlobalFormOperations.ActivePreviewHoverOwner == keyWordSearchResultsControl.ItemsControl
                        || GlobalFormOperations.ActivePreviewHoverOwner == keyWordSearchResultsControl.TopicControl)
                        {
                            GlobalFormOperations.ActivePreviewHoverForm.Close();
                        }
                    }
                    GlobalMouseHandler.Instance.FormWasMoved = true;

                    if (FlingControlManager.PinnedStickySurfaces.Count > 0)
                    {
                        foreach (StickySurfaceForm pinnedItem in FlingControlManager.PinnedStickySurfaces)
                        {
                            // Only docked surfaces follow the form. Each delta is previous minus
                            // current, so moving the form 50 pixels right gives -50, and
                            // subtracting that shifts a surface 50 pixels right.
                            if (pinnedItem.IsDocked)
                            {
                                bool leftRightDockChanged = false;
                                bool topBottomDockChanged = false;
                                //Check X axis first!
                                int leftRightMove = previousBounds.Left - this.Bounds.Left;
                                // A left-edge change moves every surface not docked on the right,
                                // and the flag set here skips the right-edge check so a surface is
                                // shifted horizontally only once.
                                if (leftRightMove > 0 || leftRightMove < 0)
                                {
                                    if (pinnedItem.DockPosition != DockStyle.Right)
                                    {
                                        // IsDocked is cleared while Location is set and restored
                                        // afterwards, so the surface is moved undocked and ends up
                                        // docked again.
                                        pinnedItem.IsDocked = false;
                                        pinnedItem.Location = new Point(pinnedItem.Bounds.Left - leftRightMove, pinnedItem.Bounds.Top);
                                        pinnedItem.IsDocked = true;
                                        leftRightDockChanged = true;
                                    }
                                }
                                int rightMove = previousBounds.Right - this.Bounds.Right;
                                if (!leftRightDockChanged)
                                {
                                    // Runs only when the left edge did not move this surface:
                                    // widening from the right edge by 40 gives a left delta of 0
                                    // and a right delta of -40, so surfaces not docked left shift
                                    // 40 right and left-docked ones stay; a whole-window move
                                    // reaches right-docked surfaces here.
                                    if (rightMove > 0 || rightMove < 0)
                                    {
                                        if (pinnedItem.DockPosition != DockStyle.Left)
                                        {
                                            pinnedItem.IsDocked = false;
                                            pinnedItem.Location = new Point(pinnedItem.Bounds.Left - rightMove, pinnedItem.Bounds.Top);
                                            pinnedItem.IsDocked = true;
                                        }
                                    }
                                }
                                int topMove = previousBounds.Top - this.Bounds.Top;
                                // Vertical handling mirrors the horizontal: a top-edge change
                                // moves surfaces not docked at the bottom, and the bottom-edge
                                // check runs only if that did not move this surface.
                                if (topMove > 0 || topMove < 0)
                                {
                                    if (pinnedItem.DockPosition != DockStyle.Bottom)
                                    {
                                        pinnedItem.IsDocked = false;
                                        pinnedItem.Location = new Point(pinnedItem.Bounds.Left, pinnedItem.Bounds.Top - topMove);
                                        pinnedItem.IsDocked = true;
                                        topBottomDockChanged = true;
                                    }
                                }
                                int bottomMove = previousBounds.Bottom - this.Bounds.Bottom;
                                if (!topBottomDockChanged)
                                {
                                    if (bottomMove > 0 || bottomMove < 0)
                                    {
                                        if (pinnedItem.DockPosition != DockStyle.Top)
                                        {
                                            pinnedItem.IsDocked = false;
                                            pinnedItem.Location = new Point(pinnedItem.Bounds.Left, pinnedItem.Bounds.Top - bottomMove);
                                            pinnedItem.IsDocked = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private void lblSearch_Click(object sender, EventArgs e)
        {
            // The search runs only for real text, not for the gray placeholder label.
            if (!string.IsNullOrEmpty(this.txtFindTopics.Text) && this.txtFindTopics.Text != FindTopicLabel)
            {
                SearchMain(this.txtFindTopics.Text, false, false);
            }
            // Every suggestion hover is closed, disposed and set to null so later null checks
            // treat it as gone, whether or not a search ran.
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
        }

        private void testModeToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
        {
            // Checkbox changes while loading is true are ignored, so setting the box during load
            // writes nothing.
            if (!loading)
            {
                if (testModeToolStripMenuItem.Checked == true)
                {
                    // Scan directories are reset for the chosen mode before the flag is stored as
                    // the string "TRUE" or "FALSE".
                    DataManager.Instance.ResetFileScanDirectories(true);
                    DataManager.Instance.WriteDatabaseSettingValueToKey(DatabaseSettingKeys.IsInTestMode, "TRUE");
                }
                else
                {
                    DataManager.Instance.ResetFileScanDirectories(false);
                    DataManager.Instance.WriteDatabaseSettingValueToKey(DatabaseSettingKeys.IsInTestMode, "FALSE");
                }
            }
        }

        public void OpenScanSettings(bool showInitialUserMessage, bool runRebuild, bool rebuildEmailCache)
        {
            bool webSearchPaused = false;
            // No pause is tried for a rebuild, and without a reported pause there is no 0.3 second
            // wait.
            if (!runRebuild)
            {
                webSearchPaused = PauseScanAndStartTimer();
            }
            if (webSearchPaused)
            {
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(0.3));
            }
            if (manualScanForm == null)
            {
                // With no scan form yet and showInitialUserMessage set, only the notices are shown
                // and the method returns without opening a scan form; a scan form that exists but
                // is disposed skips the notices.
                if (showInitialUserMessage)
                {//If existing user has never seen this before

                    #region Windows 8 Notice
                    if (GlobalsAkin.IsWindows8)
                    {
                        // The Windows 8 notice is an extra RTF file read from the startup folder
                        // and shown only when GlobalsAkin.IsWindows8 is true, alongside the
                        // welcome message.
                        string removeFRMfileName = System.Windows.Forms.Application.StartupPath + @"\UserMessageWin8Office2013.rtf";
                        UserMessageRichText userMessagerMove = new UserMessageRichText(new Point(0, 0), removeFRMfileName, "Windows 8 MS Office 2013 Issue Notice");
                        userMessagerMove.Show();
                    }
                    #endregion

                    #region Open Welcome file
                    string fileName = System.Windows.Forms.Application.StartupPath + @"\InitialUserMessage.rtf";
                    UserMessageRichText userWelcome = new UserMessageRichText(new Point(0,0), fileName, "Welcome User");
                    userWelcome.Show();
                    #endregion
                    return;
                }
            }
            // A fresh ScanItemsForm is always built with the requested rebuild flags, and an
            // existing undisposed one is closed first; ShowDialog blocks until the user closes it.
            if (manualScanForm == null ||  manualScanForm.IsDisposed)
            {
                manualScanForm = new ScanItemsForm(runRebuild, rebuildEmailCache);
                manualScanForm.ShowDialog();
            }
            else
            {
                manualScanForm.Close();
                manualScanForm = new ScanItemsForm(runRebuild, rebuildEmailCache);
                manualScanForm.ShowDialog();
            }

        }
    }
}
