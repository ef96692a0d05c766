// Issue 8: more of the main window's menus and screens, clicked as the user does in the program
// that ProgramTests starts (same start and helpers); named D5..DG so they run before its shutdown (Z_).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DorneRix.Ralvotro;
using DorneRix.Ralvotro.CommonOperationsAndControls;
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
            UserMessage shown = WaitForForm<UserMessage>(m => m.Message == message);
            shown.Invoke(new MethodInvoker(shown.Close));
        }

        /// <summary>True once the four parts of the last search (names, content, e-mail, keywords) have ended.</summary>
        private static bool SearchPartsDone()
        {
            return Field<int>("searchCompletedCount") >= 4;
        }

        [Fact]
        public void D5_BrowseTopicsShowsTheRootTopics()
        {
            StartProgram();
            OnUI(() => { Field<Button>("btnBrowse").PerformClick(); return true; });
            BrowseTopicsForm browse = WaitForForm<BrowseTopicsForm>();
            string[] topics = OnUI(() => browse.TopicControl.GetTreeViewTopics().Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray());
            OnUI(() => { browse.Close(); return true; });

            Assert.Contains(topics, t => t.Contains("Garden Project"));
        }

        [Fact]
        public void D6_CheckForUpdatesReportsNoUpdateThenAnUpdate()
        {
            StartProgram();
            using (LicenceServer.LicenceServer server = LicenceServer.LicenceServer.Start(8765))
            {
                server.ApplicationVersion = GlobalsAkin.ProductVersion;
                ClickLater(Field<ToolStripMenuItem>("checkForUpdatesToolStripMenuItem"));
                CloseMessage("RALVOTRO is up-to-date.");

                Assert.True(SpinWait.SpinUntil(() => !ProductUpdate.updateProcessing, TimeSpan.FromSeconds(30)));
                server.ApplicationVersion = "9.0.0.0";
                ClickLater(Field<ToolStripMenuItem>("checkForUpdatesToolStripMenuItem"));
                ProductUpdateDialog dialog = WaitForForm<ProductUpdateDialog>();
                dialog.Invoke(new MethodInvoker(() => dialog.DialogResult = DialogResult.No));
            }
        }

        [Fact]
        public void D7_ScanSettingsListTheScannedFolders()
        {
            StartProgram();
            ClickLater(Field<ToolStripMenuItem>("scanForNewFilesToolStripMenuItem"));
            ScanItemsForm scan = WaitForForm<ScanItemsForm>();
            string[] folders = OnUI(() => { string[] f = scan.lstScanDirectories.Items.Cast<string>().ToArray(); scan.Close(); return f; });

            Assert.NotEmpty(folders);
            Assert.Equal(DataManager.Instance.CoreSettings.ScanDirectories.Select(d => d.DirectoryPath), folders);
        }

        [Fact]
        public void D8_OptionsAreSavedInTheDatabaseSettings()
        {
            StartProgram();
            bool preview = GlobalsAkin.PreviewWebPages;
            ClickLater(Field<ToolStripMenuItem>("optionsToolStripMenuItem"));
            UserOptions options = WaitForForm<UserOptions>();
            OnUI(() => { options.chkPreviewWebPages.Checked = !preview; options.btnSave.PerformClick(); return true; });

            Assert.Equal(!preview, GlobalsAkin.PreviewWebPages);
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
            Assert.False(OnUI(() => Field<ToolStripMenuItem>("privateCloudSettingsToolStripMenuItem").Available));
            Assert.True(OnUI(() => Field<ToolStripMenuItem>("buyProToolStripMenuItem").Available));
        }

        [Fact]
        public void DA_DirectoryCompareListsFilesMissingInTheTarget()
        {
            StartProgram();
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
                compare.btnCompare.PerformClick();
                string[] m = compare.lstMissingFiles.Items.Cast<string>().ToArray();
                compare.Close();
                return m;
            });

            Assert.Equal(new[] { "b.txt" }, missing);
        }

        [Fact]
        public void DC_HelpLinkWithNoBrowserToOpenItSaysSoAndTheProgramGoesOn()
        {
            StartProgram();
            ClickLater(Field<ToolStripMenuItem>("viewDocumentationOnlineToolStripMenuItem"));
            CloseMessage(ProductManagementStrings.NoBrowserError);

            Assert.True(uiThread.IsAlive);
        }

        [Fact]
        public void DD_DeepDocumentSearchListsTheLinesHoldingTheTerms()
        {
            StartProgram();
            string file = Path.Combine(Path.GetTempPath(), "MenuTestsDeep.txt");
            File.WriteAllText(file, "apples in autumn\nplums in summer\npear trees in autumn\n");
            OnUI(() => { mainForm.btnDeepSearch.PerformClick(); return true; });
            DeepDocumentSearchForm deep = WaitForForm<DeepDocumentSearchForm>();
            string[] lines = OnUI(() =>
            {
                TextBox[] boxes = deep.Controls.OfType<TextBox>().ToArray();
                boxes[0].Text = file;
                boxes[1].Text = "autumn";
                deep.Controls.OfType<Button>().Single().PerformClick();
                string[] l = deep.Controls.OfType<ListBox>().Single().Items.Cast<string>().ToArray();
                deep.Close();
                return l;
            });

            Assert.Equal(new[] { "apples in autumn", "pear trees in autumn" }, lines);
        }

        [Fact]
        public void DE_ResultLabelsSwitchTheResultTabs()
        {
            StartProgram();
            Func<string, bool> clickShows = (tab) => OnUI(() =>
            {
                Label label = Field<Label>("lbl" + tab + "Results");
                typeof(Label).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(label, new object[] { EventArgs.Empty });
                return Field<TopicsItemsSplitPanelControl>(tab.ToLowerInvariant() + "SearchResultsControl").Visible && !Field<TopicsItemsSplitPanelControl>(tab == "Name" ? "contentSearchResultsControl" : "nameSearchResultsControl").Visible;
            });

            Assert.True(clickShows("Content"));
            Assert.True(clickShows("Name"));
        }

        private static string[] SurfaceItems(StickySurfaceForm surface)
        {
            return OnUI(() => surface.GetItemsListControl().lstItems.Items.Cast<ListViewItem>().Select(i => ((InfoObjectRalvotro)i.Tag).CurrentValue.ToString()).ToArray());
        }

        [Fact]
        public void DF_OpenPlaylistShowsItsItemsOnAWorkSurface()
        {
            StartProgram();
            string playlist = Path.Combine(Path.GetTempPath(), "MenuTestsPlaylist.m3u");
            File.WriteAllText(playlist, "#EXTM3U\r\n#RALVOTRO:" + DataAccess.Instance.SearchTopicsAndItemsCombinedResult("Buy Seeds", null, null, false, false, true, false).First().ResultInfoObject.ContextPath + "\r\n");
            ClickLater(Field<ToolStripMenuItem>("openPlaylistToolStripMenuItem"));
            // Mono's file dialog: its file name box and Open button.
            Form dialog = WaitForForm<Form>(f => f.GetType().Name == "DialogForm");
            dialog.Invoke(new MethodInvoker(() =>
            {
                Func<Control, IEnumerable<Control>> all = null;
                all = c => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(all(x)));
                all(dialog).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = playlist;
                all(dialog).OfType<Button>().First(b => b.Text.Replace("&", "") == "Open").PerformClick();
            }));
            StickySurfaceForm surface = WaitForForm<StickySurfaceForm>(s => s.FormTitle == "MenuTestsPlaylist");
            string[] items = SurfaceItems(surface);
            OnUI(() => { surface.Close(); return true; });

            Assert.Equal(new[] { "Buy Seeds" }, items);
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
                StickySurfaceForm surface = new StickySurfaceForm(null, DataAccess.Instance, mainForm.SetSelectedItem, AkinWCFService.GetRegisteredOpenItems, mainForm.ShowInTaskbar);
                surface.MainForm = mainForm;
                surface.FormTitle = "MenuTestsSurface";
                surface.AddItemToList(seeds);
                surface.Pinned = true;
                mainForm.SaveUIStateHandler();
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
                OnUI(() => { dialog.btnActivate.PerformClick(); return true; });
                CloseMessage(ProductManagementStrings.NotActivactedError);

                Assert.Equal(0, server.ActivationRequestsRefused);
            }
        }
    }
}
