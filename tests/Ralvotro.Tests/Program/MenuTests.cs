// More of the main window's menus and screens, clicked as the user does in the program
// that ProgramTests starts (same start and helpers); named D5..DN so they run before its shutdown (Z_).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DorneRix.Ralvotro;
using DorneRix.Ralvotro.CommonOperationsAndControls;
using DorneRix.Ralvotro.Engine.AutomatedScan;
using DorneRix.Ralvotro.Engine.Data;
using DorneRix.Ralvotro.Engine.ProductManagement;
using DorneRix.Ralvotro.Forms;
using DorneRix.Ralvotro.ProductManagement;
using DorneRix.Ralvotro.WCFSharedContracts;
using Xunit;

namespace Ralvotro.Tests.Desktop
{
    public partial class ProgramTests
    {
        /// <summary>Closes the message the program shows (on whichever thread shows it).</summary>
        private static void CloseMessage(string message)
        {
            // The predicate matches only the message with exactly this text, so other messages
            // still open do not end the wait; Close goes through Invoke because the message may be
            // owned by another thread than the test's.
            UserMessage shown = WaitForForm<UserMessage>(m => m.Message == message);
            shown.Invoke(new MethodInvoker(shown.Close));
        }

        /// <summary>True once the four parts of the last search (names, content, e-mail, keywords) have ended.</summary>
        private static bool SearchPartsDone()
        {
            // Field reads a private counter of the main window by its name; a count of 4 or more
            // is taken as all search parts having reported.
            return Field<int>("searchCompletedCount") >= 4;
        }

        [Fact]
        public void D5_BrowseTopicsShowsTheRootTopics()
        {
            StartProgram();
            // The click runs on the UI thread and returns true only because OnUI needs a value
            // back.
            OnUI(() => { Field<Button>("btnBrowse").PerformClick(); return true; });
            BrowseTopicsForm browse = WaitForForm<BrowseTopicsForm>();
            // The node texts are read before the form is closed, while its tree is still there.
            string[] topics = OnUI(() => browse.TopicControl.GetTreeViewTopics().Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray());
            // Owned by the main window, it stays in front of it (the window manager keeps it above)
            Form owner = OnUI(() => browse.Owner);
            OnUI(() => { browse.Close(); return true; });

            Assert.Contains(topics, t => t.Contains("Garden Project"));
            // The owner was captured before Close, so comparing it afterwards still holds.
            Assert.Same(mainForm, owner);
        }

        [Fact]
        public void D6_CheckForUpdatesReportsNoUpdateThenAnUpdate()
        {
            StartProgram();
            using (LicenceServer.LicenceServer server = LicenceServer.LicenceServer.Start(8765))
            {
                // The server reports the client's own version, so the first check has to end in
                // the up-to-date message.
                server.ApplicationVersion = GlobalsAkin.ProductVersion;
                ClickLater(Field<ToolStripMenuItem>("checkForUpdatesToolStripMenuItem"));
                CloseMessage("RALVOTRO is up-to-date.");

                // The second check starts only after the first one has cleared updateProcessing,
                // so the two checks do not overlap.
                Assert.True(SpinWait.SpinUntil(() => !ProductUpdate.updateProcessing, TimeSpan.FromSeconds(30)));
                // A server version other than the client's now leads the same menu item to the
                // update dialog instead of the message.
                server.ApplicationVersion = "9.0.0.0";
                ClickLater(Field<ToolStripMenuItem>("checkForUpdatesToolStripMenuItem"));
                ProductUpdateDialog dialog = WaitForForm<ProductUpdateDialog>();
                // Setting DialogResult through Invoke closes the modal dialog with No, which
                // declines the update before the server is disposed.
                dialog.Invoke(new MethodInvoker(() => dialog.DialogResult = DialogResult.No));
            }
        }

        [Fact]
        public void D7_ScanSettingsListTheScannedFolders()
        {
            StartProgram();
            // The menu item is clicked through ClickLater, not OnUI, so the test thread is free to
            // wait for the form the click opens.
            ClickLater(Field<ToolStripMenuItem>("scanForNewFilesToolStripMenuItem"));
            ScanItemsForm scan = WaitForForm<ScanItemsForm>();
            // The folder list is read and the form closed in one UI call.
            string[] folders = OnUI(() => { string[] f = scan.lstScanDirectories.Items.Cast<string>().ToArray(); scan.Close(); return f; });

            Assert.NotEmpty(folders);
            // Order and contents have to match the directory paths in the core settings exactly.
            Assert.Equal(DataManager.Instance.CoreSettings.ScanDirectories.Select(d => d.DirectoryPath), folders);
        }

        [Fact]
        public void D8_OptionsAreSavedInTheDatabaseSettings()
        {
            StartProgram();
            // The current value is kept so that the test flips it whichever way it is set.
            bool preview = GlobalsAkin.PreviewWebPages;
            ClickLater(Field<ToolStripMenuItem>("optionsToolStripMenuItem"));
            UserOptions options = WaitForForm<UserOptions>();
            OnUI(() => { options.chkPreviewWebPages.Checked = !preview; options.btnSave.PerformClick(); return true; });

            Assert.Equal(!preview, GlobalsAkin.PreviewWebPages);
            // The database setting holds the bool as its ToString text, so "True" or "False" is
            // expected.
            Assert.Equal((!preview).ToString(), DataManager.Instance.GetDatabaseSettingHavingValueOrSecondaryKey("PreviewWebPages", null, null).Value);
        }

        [Fact]
        public void D9_AboutShowsTheActivationStatusAndTheUnactivatedTierMenus()
        {
            StartProgram();
            ClickLater(Field<ToolStripMenuItem>("aboutToolStripMenuItem"));
            frmAbout about = WaitForForm<frmAbout>();
            string activation = OnUI(() => { string a = about.lblActivation.Text; about.Close(); return a; });

            Assert.Equal("Activation: NotActivated", activation);
            // Available is checked rather than Visible: Available tells whether the item is set to
            // be shown even while its menu is closed, where Visible would be false.
            Assert.False(OnUI(() => Field<ToolStripMenuItem>("privateCloudSettingsToolStripMenuItem").Available));
            Assert.True(OnUI(() => Field<ToolStripMenuItem>("buyProToolStripMenuItem").Available));
        }

        [Fact]
        public void DA_DirectoryCompareListsFilesMissingInTheTarget()
        {
            StartProgram();
            // Two temporary folders: the source has a.txt and b.txt, the target only a.txt.
            string source = Path.Combine(Path.GetTempPath(), "MenuTestsSource"), target = Path.Combine(Path.GetTempPath(), "MenuTestsTarget");
            Directory.CreateDirectory(source);
            Directory.CreateDirectory(target);
            File.WriteAllText(Path.Combine(source, "a.txt"), "a");
            File.WriteAllText(Path.Combine(source, "b.txt"), "b");
            File.WriteAllText(Path.Combine(target, "a.txt"), "a");

            ClickLater(Field<ToolStripMenuItem>("directoryCompareToolToolStripMenuItem"));
            DirectoryAnalysisToolForm compare = WaitForForm<DirectoryAnalysisToolForm>();
            string[] missing = OnUI(() =>
            {
                compare.txtSourceDir.Text = source;
                compare.txtTargetDir.Text = target;
                // The list is read in the same UI call right after the click, so the comparison
                // has to fill it before PerformClick returns.
                compare.btnCompare.PerformClick();
                string[] m = compare.lstMissingFiles.Items.Cast<string>().ToArray();
                compare.Close();
                return m;
            });

            // Only the file name of the one file missing from the target is listed, not its path.
            Assert.Equal(new[] { "b.txt" }, missing);
        }

        [Fact]
        public void DC_HelpLinkWithNoBrowserToOpenItSaysSoAndTheProgramGoesOn()
        {
            StartProgram();
            ClickLater(Field<ToolStripMenuItem>("viewDocumentationOnlineToolStripMenuItem"));
            // With no browser to open the link, the program shows the NoBrowserError message;
            // closing it lets the test go on.
            CloseMessage(ProductManagementStrings.NoBrowserError);

            // The UI thread still being alive shows the failed launch did not end the program.
            Assert.True(uiThread.IsAlive);
        }

        [Fact]
        public void DD_DeepDocumentSearchListsTheLinesHoldingTheTerms()
        {
            StartProgram();
            string file = Path.Combine(Path.GetTempPath(), "MenuTestsDeep.txt");
            // Lines end in "\n"; two of the three hold "autumn".
            File.WriteAllText(file, "apples in autumn\nplums in summer\npear trees in autumn\n");
            OnUI(() => { mainForm.btnDeepSearch.PerformClick(); return true; });
            DeepDocumentSearchForm deep = WaitForForm<DeepDocumentSearchForm>();
            string[] lines = OnUI(() =>
            {
                // The text boxes are taken in the order of the form's Controls collection: the
                // first takes the file path, the second the terms.
                TextBox[] boxes = deep.Controls.OfType<TextBox>().ToArray();
                boxes[0].Text = file;
                boxes[1].Text = "autumn";
                // Single fails if the form has more than one button or list directly among its
                // controls.
                deep.Controls.OfType<Button>().Single().PerformClick();
                string[] l = deep.Controls.OfType<ListBox>().Single().Items.Cast<string>().ToArray();
                deep.Close();
                return l;
            });

            // The matching lines come back in file order, with the line about plums left out.
            Assert.Equal(new[] { "apples in autumn", "pear trees in autumn" }, lines);
        }

        [Fact]
        public void DE_ResultLabelsSwitchTheResultTabs()
        {
            StartProgram();
            // The tab name is either "Content" or "Name"; it builds both the label's field name
            // (lblContentResults) and the results control's field name
            // (contentSearchResultsControl).
            Func<string, bool> clickShows = (tab) => OnUI(() =>
            {
                Label label = Field<Label>("lbl" + tab + "Results");
                // OnClick is protected, so it is invoked by reflection to raise the label's Click
                // as a mouse click would.
                typeof(Label).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(label, new object[] { EventArgs.Empty });
                // The chosen tab's control must be visible and the other hidden: for "Name" the
                // other is the content control, for any other tab the name control.
                return Field<TopicsItemsSplitPanelControl>(tab.ToLowerInvariant() + "SearchResultsControl").Visible && !Field<TopicsItemsSplitPanelControl>(tab == "Name" ? "contentSearchResultsControl" : "nameSearchResultsControl").Visible;
            });

            Assert.True(clickShows("Content"));
            // Content is clicked first, so this second click checks the switch back to the name
            // results.
            Assert.True(clickShows("Name"));
        }

        private static string[] SurfaceItems(StickySurfaceForm surface)
        {
            // Each row's Tag holds the InfoObjectRalvotro it shows, read here for its current
            // value.
            return OnUI(() => surface.GetItemsListControl().lstItems.Items.Cast<ListViewItem>().Select(i => ((InfoObjectRalvotro)i.Tag).CurrentValue.ToString()).ToArray());
        }

        /// <summary>Application > Open Playlist, the playlist picked in Mono's file dialog (its file name box and Open button).</summary>
        private static StickySurfaceForm OpenPlaylist(string playlist)
        {
            ClickLater(Field<ToolStripMenuItem>("openPlaylistToolStripMenuItem"));
            // The file dialog is found by its type name, "DialogForm", and may be shown on another
            // thread, so it is filled in through Invoke.
            Form dialog = WaitForForm<Form>(f => f.GetType().Name == "DialogForm");
            dialog.Invoke(new MethodInvoker(() =>
            {
                Func<Control, IEnumerable<Control>> all = null;
                // The recursive lambda is declared null first so it can call itself; it yields
                // each control and then all of its descendants, depth first.
                all = c => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(all(x)));
                // Matching the exact ComboBox type with the DropDown style picks the editable
                // file-name box, not subclasses or drop-down lists.
                all(dialog).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = playlist;
                // The "&" of a mnemonic is removed before the button text is compared with "Open".
                all(dialog).OfType<Button>().First(b => b.Text.Replace("&", "") == "Open").PerformClick();
            }));
            // The surface is titled with the playlist's file name without its extension, such as
            // "MenuTestsPlaylist" for MenuTestsPlaylist.m3u.
            return WaitForForm<StickySurfaceForm>(s => s.FormTitle == Path.GetFileNameWithoutExtension(playlist));
        }

        /// <summary>
        /// Opens a playlist naming the "Buy Seeds" item by its context path on a work surface, as Application > Open Playlist does.
        /// </summary>
        private static StickySurfaceForm OpenBuySeedsPlaylist(string fileName)
        {
            StartProgram();
            string playlist = Path.Combine(Path.GetTempPath(), fileName);
            // The playlist holds the #EXTM3U header and one #RALVOTRO: line with the context path
            // of the first search result; First throws if "Buy Seeds" has not been made yet.
            File.WriteAllText(playlist, "#EXTM3U\r\n#RALVOTRO:" + DataAccess.Instance.SearchTopicsAndItemsCombinedResult("Buy Seeds", null, null, false, false, true, false).First().ResultInfoObject.ContextPath + "\r\n");
            return OpenPlaylist(playlist);
        }

        [Fact]
        public void DF_OpenPlaylistShowsItsItemsOnAWorkSurface()
        {
            StickySurfaceForm surface = OpenBuySeedsPlaylist("MenuTestsPlaylist.m3u");
            // A click on the main window activates it: each fling source, the surface's list among them, is raised
            OnUI(() => typeof(Form).GetMethod("OnActivated", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(mainForm, new object[] { EventArgs.Empty }));
            string[] items = SurfaceItems(surface);
            OnUI(() => { surface.Close(); return true; });

            Assert.Equal(new[] { "Buy Seeds" }, items);
        }

        [Fact]
        public void DS_KeywordTypedInTheWorkSurfaceMenuIsFoundOnTheKeywordTagResultsTab()
        {
            StickySurfaceForm surface = OpenBuySeedsPlaylist("MenuTestsKeywords.m3u");
            OnUI(() =>
            {
                // The surface's menu on its selected row: the Keywords box gets the text and Return as Mono delivers it
                ContextMenuStrip menu = surface.Controls.OfType<DorneRix.Ralvotro.CommonOperationsAndControls.ContextMenus.ContextMenusStickySurface>().Single().contextMenuListView;
                ListView list = surface.GetItemsListControl().lstItems;
                // The row is selected before the menu is shown, so the menu acts on that item.
                list.Items[0].Selected = true;
                menu.Show(list, list.Items[0].Bounds.Location);
                RenameThroughMenu(menu.Items.OfType<ToolStripMenuItem>().Single(i => i.Name == "keywordsToolStripMenuItem"), "Seedlings");
                GlobalFormOperations.KeepMenuBoxesFromFinalizer();
                surface.Close();
                return true;
            });

            // The search runs in the main window, where the keyword results tab is read.
            TypeAndSearch("Seedlings");
            Func<string[]> keywordResults = () => OnUI(() => Field<TopicsItemsSplitPanelControl>("keyWordSearchResultsControl").ItemsControl.lstItems.Items.Cast<ListViewItem>().Select(i => ((InfoObjectRalvotro)i.Tag).CurrentValue.ToString()).ToArray());
            // The wait ends when all four search parts are done and the keyword tab lists "Buy
            // Seeds"; on failure the tab's items, joined by ";", are shown.
            Assert.True(SpinWait.SpinUntil(() => SearchPartsDone() && keywordResults().Contains("Buy Seeds"), TimeSpan.FromSeconds(60)), string.Join(";", keywordResults()));
        }

        [Fact]
        public void DG_PinnedWorkSurfaceIsSavedAtShutdownAndReopenedAtTheNextStart()
        {
            StartProgram();
            InfoObjectRalvotro seeds = DataAccess.Instance.SearchTopicsAndItemsCombinedResult("Buy Seeds", null, null, false, false, true, false).First().ResultInfoObject;
            // A work surface as the main window opens one, an item put on it and pinned; then the shutdown's save
            // (SaveHostStateCallback) and the start's restore (on Shown).
            OnUI(() =>
            {
                // The surface is built with the data access and main window callbacks that the
                // main window passes when it opens one.
                StickySurfaceForm surface = new StickySurfaceForm(null, DataAccess.Instance, mainForm.SetSelectedItem, AkinWCFService.GetRegisteredOpenItems, mainForm.ShowInTaskbar);
                surface.MainForm = mainForm;
                surface.FormTitle = "MenuTestsSurface";
                surface.AddItemToList(seeds);
                // Pinned is set before the save so that the surface is among those the save
                // writes.
                surface.Pinned = true;
                mainForm.SaveUIStateHandler();
                // The surface is closed before the restore, so the form found next can only be the
                // one the restore opened.
                surface.Close();
                mainForm.OpenSerializedStickySurfaces();
                return true;
            });
            StickySurfaceForm reopened = WaitForForm<StickySurfaceForm>(s => s.FormTitle == "MenuTestsSurface");
            string[] items = SurfaceItems(reopened);
            OnUI(() => { reopened.Close(); return true; });

            Assert.Equal(new[] { "Buy Seeds" }, items);
        }

        [Fact]
        public void DB_AnEmptyActivationKeyIsNotSent()
        {
            StartProgram();
            using (LicenceServer.LicenceServer server = LicenceServer.LicenceServer.Start(8765))
            {
                ClickLater(Field<ToolStripMenuItem>("activateTheProductToolStripMenuItem"));
                ActivationRegistrationDialog dialog = WaitForForm<ActivationRegistrationDialog>();
                // Activate is clicked with the key box left empty.
                OnUI(() => { dialog.btnActivate.PerformClick(); return true; });
                CloseMessage(ProductManagementStrings.NotActivactedError);

                // No refused request on the server means the empty key never reached it.
                Assert.Equal(0, server.ActivationRequestsRefused);
            }
        }

        // Several items below are shown only for a licence tier (GrabProxy, SuspendEncapsulation)
        // or never (Test Mode): the unactivated product clicks them hidden. A hidden button takes
        // no click, and Rebuild Current Database has no menu item: their handlers are run.
        private static void RunHandler(string handler)
        {
            // The handler gets a null sender and empty arguments; BeginInvoke keeps the test
            // thread free while the handler shows its message boxes.
            mainForm.BeginInvoke(new MethodInvoker(() => typeof(frmMain).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(mainForm, new object[] { null, EventArgs.Empty })));
        }

        [Fact]
        public void DH_AddSearchSourceCopiesTheNoiseAnalysisToTheClipboard()
        {
            StartProgram();
            RunHandler("btnAddSearchSource_Click");
            // Two message boxes appear one after another; each is found by the type name
            // "MessageBoxForm" and closed in turn.
            for (int i = 0; i < 2; i++)
            {
                Form box = WaitForForm<Form>(f => f.GetType().Name == "MessageBoxForm");
                box.Invoke(new MethodInvoker(box.Close));
            }
            string copied = null;
            // The clipboard is read on the UI thread until it holds text; the assignment inside
            // the lambda keeps that text for the check below.
            Assert.True(SpinWait.SpinUntil(() => (copied = OnUI(() => Clipboard.GetText())).Length > 0, TimeSpan.FromSeconds(30)));

            // The copied analysis starts with a tab-separated header row ending in CRLF.
            Assert.StartsWith("TEXT\tDOMAIN\tNoise Score\tOccurrCount\r\n", copied);
        }

        [Fact]
        public void DI_ScanSettingsNewAddsAFolderAndRefusesAnEmptyOne()
        {
            StartProgram();
            string folder = Path.Combine(Path.GetTempPath(), "MenuTestsScanFolder");
            ClickLater(Field<ToolStripMenuItem>("scanSettingsNewToolStripMenuItem"));
            ScanItemsNew settings = WaitForForm<ScanItemsNew>();
            string message = OnUI(() =>
            {
                // Add is first clicked with an empty folder box to get the refusal message, then
                // again with a real folder.
                settings.btnAdd.PerformClick();
                string m = settings.lblMessage.Text;
                settings.txtNewDirectory.Text = folder;
                settings.btnAdd.PerformClick();
                settings.btnSave.PerformClick();
                return m;
            });

            Assert.Equal("Please enter a folder to scan.", message);
            Assert.Contains(folder, DataManager.Instance.CoreSettings.ScanDirectories.Select(d => d.DirectoryPath));
            // The folder is removed again so that the saved scan folders are as they were before
            // the test.
            DataManager.Instance.CoreSettings.RemoveScanDirectory(folder);
        }

        private static bool Found(string name)
        {
            // While a scan writes, a search may give no result list.
            return DataAccess.Instance.SearchTopicsAndItemsCombinedResult(name, null, null, false, false, true, false)?.Any() == true;
        }

        [Fact]
        public void DJ_ARebuildFindsTheScannedItemsAgain()
        {
            StartProgram();
            // The file goes into the HOME folder; the e-mail cache file in the data folder is made
            // so the later rebuild can be seen to delete it.
            string file = Environment.GetEnvironmentVariable("HOME") + @"\MenuTestsRebuild.txt", emailCache = GlobalsAkin.AkinDataDirectoryPath + @"\OLCONTDMP.akn";
            File.WriteAllText(file, "quince jelly");
            File.WriteAllText(emailCache, "");
            // Rebuild Current Database: the file in the documents folder is indexed by the scan after it.
            RunHandler("rebuildCurrentDatabaseToolStripMenuItem_Click");
            Assert.True(SpinWait.SpinUntil(() => OnUI(() => Found("MenuTestsRebuild.txt")), TimeSpan.FromSeconds(60)));
            // The rebuild dropped the root topic "Garden Project", which was made by hand.
            Assert.Null(DataAccess.Instance.GetRootTopicByName("Garden Project", true));
            // The scan after it has ended (a rebuild while a scan runs starts no new one).
            Assert.True(SpinWait.SpinUntil(() => ScanManager.Instance.ScanStatus.TaskStatus == System.Threading.Tasks.TaskStatus.RanToCompletion, TimeSpan.FromSeconds(60)));

            // The rebuild of indexes and e-mail cache that an upgrade starts: the item indexed before is found again.
            mainForm.BeginInvoke(new MethodInvoker(() => mainForm.OpenScanSettings(false, true, true)));
            ScanItemsForm scan = WaitForForm<ScanItemsForm>();
            // The status label has to read "Rebuilding" and the earlier file has to be found again
            // before the form is closed.
            Assert.True(SpinWait.SpinUntil(() => OnUI(() => scan.lblStatus.Text.StartsWith("Rebuilding") && Found("MenuTestsRebuild.txt")), TimeSpan.FromSeconds(60)));
            OnUI(() => { scan.Close(); return true; });
            // The rebuild removed the e-mail cache file written above.
            Assert.False(File.Exists(emailCache));

            // The rebuild dropped the items made by hand; they are made again for the later tests.
            File.Delete(file);
            // The C_ test is called directly to make "Buy Seeds" again for the tests that run
            // later.
            C_ItemCreatedThroughDataAccessIsFoundByANameSearch();
        }

        [Fact]
        public void DK_TestModeWritesTheSettingTheNextStartReads()
        {
            StartProgram();
            // The test mode setting is stored as the text "TRUE" or "FALSE".
            Func<string> testMode = () => DataManager.Instance.GetFirstDatabaseSettingsForKey(DatabaseSettingKeys.IsInTestMode).Value;
            ClickLater(Field<ToolStripMenuItem>("testModeToolStripMenuItem"));
            Assert.True(SpinWait.SpinUntil(() => testMode() == "TRUE", TimeSpan.FromSeconds(30)));
            Assert.True(DataManager.Instance.UseTestFileScanSubDirectory);

            // A second click sets test mode back off, so later tests do not run in it.
            ClickLater(Field<ToolStripMenuItem>("testModeToolStripMenuItem"));
            Assert.True(SpinWait.SpinUntil(() => testMode() == "FALSE", TimeSpan.FromSeconds(30)));
        }

        [Fact]
        public void DL_PrivateCloudSettingsSaveTheSyncFolder()
        {
            StartProgram();
            // The current sync folder is kept so that both the property and the stored setting can
            // be put back at the end.
            string syncDir = DataManager.Instance.SyncDir;
            ClickLater(Field<ToolStripMenuItem>("privateCloudSettingsToolStripMenuItem"));
            PrivateCloudSettings cloud = WaitForForm<PrivateCloudSettings>();
            OnUI(() => { cloud.txtSyncDir.Text = Path.GetTempPath(); cloud.btnSave.PerformClick(); return true; });

            Assert.Equal(Path.GetTempPath(), DataManager.Instance.GetFirstDatabaseSettingsForKey("SyncDir").Value);
            DataManager.Instance.SyncDir = syncDir;
            DataManager.Instance.WriteDatabaseSettingValueToKey("SyncDir", syncDir);
        }

        [Fact]
        public void DM_BuyProWithNoBrowserToOpenTheStoreSaysSo()
        {
            StartProgram();
            ClickLater(Field<ToolStripMenuItem>("buyProToolStripMenuItem"));
            CloseMessage(ProductManagementStrings.NoBrowserError);

            Assert.Equal(ActivationStatus.NotActivated, ProductActivation.CheckActivationStatus());
        }

        [Fact]
        public void DN_ActivateUpgradeWithAnyKeyIsRefused()
        {
            StartProgram();
            using (LicenceServer.LicenceServer server = LicenceServer.LicenceServer.Start(8765))
            {
                ClickLater(Field<ToolStripMenuItem>("activateUpgradeToolStripMenuItem"));
                ActivationRegistrationDialog dialog = WaitForForm<ActivationRegistrationDialog>();
                // Any key is sent here; the server refuses it and the program shows
                // NotUpgradedError.
                OnUI(() => { dialog.txtActivationKey.Text = "TEST-KEY"; dialog.btnActivate.PerformClick(); return true; });
                CloseMessage(ProductManagementStrings.NotUpgradedError);

                // Exactly one request reached the server and was refused, and the status stays
                // NotActivated.
                Assert.Equal(1, server.ActivationRequestsRefused);
                Assert.Equal(ActivationStatus.NotActivated, ProductActivation.CheckActivationStatus());
            }
        }

        // Help > Troubleshooting Topics > ... > Hangs when clicking document shows the note that ships beside the
        // program (the runner's folder stands for the program's here).
        [Fact]
        public void DU_HangsWhenClickingDocumentShowsTheNoteShippedWithTheProgram()
        {
            StartProgram();
            // The note is looked for beside the running program, in Application.StartupPath.
            string note = Path.Combine(Application.StartupPath, "UserMessageWin8Office2013.rtf");
            // copied records whether the test put the note there, so the finally block deletes
            // only a copy it made itself.
            bool copied = !File.Exists(note);
            if (copied)
            {
                // The copy comes from the folder of the assembly that holds frmMain.
                File.Copy(Path.Combine(Path.GetDirectoryName(typeof(frmMain).Assembly.Location), "UserMessageWin8Office2013.rtf"), note);
            }
            try
            {
                ClickLater(Field<ToolStripMenuItem>("hangsWhenClickingDocumentToolStripMenuItem"));
                UserMessageRichText shown = WaitForForm<UserMessageRichText>(f => f.Text == "Office 2013 Document Preview Hangs");
                string text = OnUI(() => { string t = shown.Controls.OfType<RichTextBox>().Single().Text; shown.Close(); return t; });

                Assert.Contains("Office 2013 or 2016", text);
            }
            finally
            {
                if (copied)
                {
                    File.Delete(note);
                }
            }
        }

        [System.Runtime.InteropServices.DllImport("libX11")]
        private static extern IntPtr XOpenDisplay(IntPtr name);
        [System.Runtime.InteropServices.DllImport("libX11")]
        private static extern int XGetWindowAttributes(IntPtr display, IntPtr window, byte[] attributes);

        // The topics menu that a right-click opens on a node stays open for Cut/Copy/Paste. Mono raises the
        // tree's NodeMouseClick after the menu is shown; it shows the node's popup. Xvfb has no window manager here: a
        // window manager focuses each window it maps (the main window then loses the focus and the menu closes) but
        // leaves an override-redirect window alone, which the test reads from the X server.
        [Fact]
        public void DP_TopicsMenuOpenedOnANodeIsNotClosedByTheNodePopupTheClickShows()
        {
            StartProgram();
            TypeAndSearch("Garden Project");
            TreeView tree = OnUI(() => mainForm.NameSearchResultsControl.TopicControl.GetTreeViewTopics());
            // The node is found again on each call and only while collapsed, so it is not taken
            // from a stale reference.
            Func<TreeNode> node = () => tree.Nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text == "Garden Project" && !n.IsExpanded);
            Assert.True(SpinWait.SpinUntil(() => OnUI(node) != null, TimeSpan.FromSeconds(60)));
            HoverObjectInfoForm popup = OnUI(() =>
            {
                System.Drawing.Rectangle bounds = node().Bounds;
                // The menu is shown first and NodeMouseClick raised after it, in the order Mono
                // uses; the popup that the click opens is returned.
                tree.ContextMenuStrip.Show(tree, bounds.Location);
                typeof(TreeView).GetMethod("OnNodeMouseClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tree,
                    new object[] { new TreeNodeMouseClickEventArgs(node(), MouseButtons.Right, 1, bounds.X + 2, bounds.Y + 2) });
                return GlobalFormOperations.ActiveObjectInfoHoverForm;
            });
            bool overrideRedirect = IsOverrideRedirect(popup);
            OnUI(() => { tree.ContextMenuStrip.Close(); popup.Close(); return true; });

            Assert.True(overrideRedirect, "a window manager would focus the popup and close the menu");
        }

        /// <summary>Whether the form's X window is one no window manager takes (override-redirect), read from the X server.</summary>
        private static bool IsOverrideRedirect(Form form)
        {
            // Hwnd is a type inside the Windows Forms assembly, found by name; ObjectFromHandle
            // maps the form's handle to its Hwnd, whose WholeWindow is the X window.
            Type hwnd = typeof(Form).Assembly.GetType("System.Windows.Forms.Hwnd");
            IntPtr window = (IntPtr)hwnd.GetProperty("WholeWindow", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(OnUI(() => hwnd.GetMethod("ObjectFromHandle", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static).Invoke(null, new object[] { form.Handle })));
            byte[] attributes = new byte[256];
            // XOpenDisplay with a null name opens the display named by the DISPLAY variable;
            // XGetWindowAttributes returns zero if it could not read the window.
            Assert.NotEqual(0, XGetWindowAttributes(XOpenDisplay(IntPtr.Zero), window, attributes));
            return BitConverter.ToInt32(attributes, 120) != 0;
        }

        [Fact]
        public void DQ_ItemMenuOpenedAfterALeftClickIsNotClosedByThePreviewTheClickShows()
        {
            StartProgram();
            NewItemSearched("Hedge Project", "Hedge Trimming");
            ListView list = mainForm.NameSearchResultsControl.ItemsControl.lstItems;
            Form preview = OnUI(() =>
            {
                System.Drawing.Rectangle row = list.Items[0].Bounds;
                list.Items[0].Selected = true;
                // The row is selected, then a left click on it is raised through the protected
                // OnMouseClick, which shows the preview that is returned.
                typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, new object[] { new MouseEventArgs(MouseButtons.Left, 1, row.X + 2, row.Y + 2, 0) });
                return (Form)GlobalFormOperations.ActivePreviewHoverForm;
            });
            bool overrideRedirect = IsOverrideRedirect(preview);
            OnUI(() => { preview.Close(); return true; });

            Assert.True(overrideRedirect, "a window manager would focus the preview and close the item menu a right-click opens");
        }
    }
}
