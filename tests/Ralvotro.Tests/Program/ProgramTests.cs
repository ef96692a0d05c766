// The desktop program as Program.Main starts it (AkinApplication with the start search of
// /INITIALSEARCH, engine, main window) on its own UI thread under Xvfb, HOME a temporary folder (test.sh), and its searches
// typed into the search box. The tests run in name order: the last one shuts the program down
// through its menu and reloads the data files the shutdown wrote.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DorneRix.Ralvotro;
using DorneRix.Ralvotro.Engine.Data;
using DorneRix.Ralvotro.Forms;
using DorneRix.Ralvotro.WCFSharedContracts;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

namespace Ralvotro.Tests.Desktop
{
    public class ByNameOrderer : ITestCaseOrderer
    {
        public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase
        {
            return testCases.OrderBy(t => t.TestMethod.Method.Name);
        }
    }

    [TestCaseOrderer("Ralvotro.Tests.Desktop.ByNameOrderer", "Ralvotro.Tests")]
    public partial class ProgramTests
    {
        private static readonly object startLock = new object();
        private static frmMain mainForm;
        private static Thread uiThread;

        /// <summary>
        /// Once per run, as Program.Main starts the program after reading "/INITIALSEARCH Orchard"
        /// (Main itself can't run inside the test runner: it names the entry assembly): the data
        /// folder under the documents folder, then AkinApplication, InitializeData and the message
        /// loop on an STA thread, until the main window is shown.
        /// </summary>
        private static frmMain StartProgram()
        {
            lock (startLock)
            {
                if (uiThread == null)
                {
                    GlobalsAkin.Initialize();
                    GlobalsAkin.ProductVersion = Application.ProductVersion;
                    GlobalsAkin.AkinDataDirectoryPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + @"\RalvotroData";
                    GlobalsAkin.AkinConfigDirectoryPath = GlobalsAkin.AkinDataDirectoryPath;
                    GlobalsAkin.PreviewCacheDataFolderPath = GlobalsAkin.AkinDataDirectoryPath + @"\" + GlobalsAkin.PreviewCacheDataFolderName;
                    Directory.CreateDirectory(GlobalsAkin.PreviewCacheDataFolderPath);
                    uiThread = new Thread(() =>
                    {
                        AkinApplication context = new AkinApplication("Orchard", new System.Drawing.Point(0, 0), false);
                        typeof(AkinApplication).Assembly.GetType("DorneRix.Ralvotro.Program").GetField("AppContext").SetValue(null, context);
                        context.InitializeData();
                        Application.Run(context);
                    }) { IsBackground = true };
                    uiThread.SetApartmentState(ApartmentState.STA);
                    uiThread.Start();
                    SpinWait.SpinUntil(() => frmMain.MainForm != null && frmMain.MainForm.IsHandleCreated && frmMain.MainForm.Visible, TimeSpan.FromSeconds(120));
                    mainForm = frmMain.MainForm;
                    // The start search (/INITIALSEARCH) runs once the window is shown; later searches wait for it.
                    SpinWait.SpinUntil(() => mainForm == null || NameResultsLabel() == "Name && Subject Results (0)", TimeSpan.FromSeconds(60));
                }
                Assert.True(mainForm != null, "the main window did not open");
            }
            return mainForm;
        }

        private static T OnUI<T>(Func<T> func)
        {
            return (T)mainForm.Invoke(func);
        }

        private static T Field<T>(string name)
        {
            return (T)typeof(frmMain).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mainForm);
        }

        /// <summary>Types the text into the search box and presses the search button.</summary>
        private static void TypeAndSearch(string text)
        {
            OnUI(() => { mainForm.txtFindTopics.Text = text; Field<Button>("btnSearch").PerformClick(); return true; });
        }

        /// <summary>Waits for a screen the main window opened (modal ones run their own loop).</summary>
        private static T WaitForForm<T>(Func<T, bool> match = null) where T : Form
        {
            T form = null;
            Assert.True(SpinWait.SpinUntil(() => (form = OnUI(() => Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && (match == null || match(f))))) != null,
                TimeSpan.FromSeconds(60)), typeof(T).Name + " did not open");
            return form;
        }

        private static void ClickLater(ToolStripMenuItem menuItem)
        {
            mainForm.BeginInvoke(new MethodInvoker(() => menuItem.PerformClick()));
        }

        private static string NameResultsLabel()
        {
            return OnUI(() => Field<Label>("lblNameResults").Text);
        }

        private static string[] NameResultItems()
        {
            return OnUI(() => mainForm.NameSearchResultsControl.ItemsControl.lstItems.Items.Cast<ListViewItem>()
                .Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(c => c.Text))).ToArray());
        }

        [Fact]
        public void A_ProgramStartsWithAnEmptyDataFolderAndShowsTheMainWindow()
        {
            StartProgram();
            Assert.Equal("RALVOTRO Desktop HyperSearch", OnUI(() => mainForm.FormTitle));
            Assert.True(File.Exists(GlobalsAkin.AkinDataDirectoryPath + @"\DatabaseSettings.akn"));
            Assert.True(DataManager.Instance.DataSuccessfullyLoadedIntoMemory);
        }

        [Fact]
        public void B_InitialSearchSwitchRunsThatSearchAtStart()
        {
            StartProgram();
            // SearchNames writes the count without the padding ClearAllResults leaves.
            Assert.Equal("Name && Subject Results (0)", NameResultsLabel());
            Assert.Equal("Orchard", OnUI(() => mainForm.txtFindTopics.Text));
        }

        [Fact]
        public void C_ItemCreatedThroughDataAccessIsFoundByANameSearch()
        {
            StartProgram();
            DataAccess data = DataAccess.Instance;
            InfoObjectRalvotro topic = new InfoObjectRalvotro(0, "Garden Project", string.Empty, string.Empty, "Garden Project", InfoObjectTypes.Topic);
            topic.IsRootTopic = true;
            topic.Relations.Add(new RelationMemberOfTopic(0, RelationTypes.Simple, topic, topic, "Garden Project", false, true, 0));
            topic = data.AddInfoObject(topic).InfoObject;
            Item item = new Item(0, "Buy Seeds", "", "", InfoObjectTypes.ItemKeyPhrase);
            item.ContextPath = topic.ContextPath + @"\Buy Seeds";
            item.IsFirstRelation = true;
            item.AddUniqueRelation(new RelationMemberOfTopic(0, RelationTypes.CommonMemberOfTopicRelation, item, topic, item.ContextPath, false, false, topic.ContextRelationId));
            data.AddInfoObject(item);

            TypeAndSearch("Buy Seeds");

            Assert.True(SpinWait.SpinUntil(() => NameResultItems().Any(t => t.Contains("Buy Seeds")), TimeSpan.FromSeconds(60)), NameResultsLabel() + " " + string.Join(";", NameResultItems()) + " nodes:" + OnUI(() => string.Join(";", mainForm.NameSearchResultsControl.TopicControl.GetTreeViewTopics().Nodes.Cast<TreeNode>().Select(n => n.Text))));
            Assert.NotEqual("Name && Subject Results (0)", NameResultsLabel());
        }

        [Fact]
        public void D_SearchOfThePlaceholderTextRunsNoSearch()
        {
            StartProgram();
            TypeAndSearch("Search Topics and Items");

            Assert.Equal("Name && Subject Results (  0  )", NameResultsLabel());
            Assert.Empty(NameResultItems());
        }

        [Fact]
        public void D1_RecentItemsListsTheItemJustOpenedAndTheWindowWorksAfterIt()
        {
            StartProgram();
            InfoObjectRalvotro seeds = DataAccess.Instance.SearchTopicsAndItemsCombinedResult("Buy Seeds", null, null, false, false, true, false).First().ResultInfoObject;
            DataAccess.Instance.AddRecentObject(seeds, true);
            mainForm.BeginInvoke(new MethodInvoker(() => Field<Label>("lblRecentItems").GetType().GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Field<Label>("lblRecentItems"), new object[] { EventArgs.Empty })));

            RecentForm recent = WaitForForm<RecentForm>();
            string[] listed = OnUI(() => recent.Controls.OfType<DorneRix.Ralvotro.CommonOperationsAndControls.ItemsListControl>().Single().lstItems.Items.Cast<ListViewItem>()
                .Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(c => c.Text))).ToArray());
            Assert.Contains(listed, t => t.Contains("Buy Seeds"));

            // The pointer leaves the list: the menu-close timer hides it, and the main window takes input again.
            Cursor.Position = new System.Drawing.Point(0, 0);
            Assert.True(SpinWait.SpinUntil(() => OnUI(() => !recent.Visible && mainForm.Enabled), TimeSpan.FromSeconds(10)), "the main window stayed disabled");
        }

        [Fact]
        public void D1_RecentItemsShownAgainListsTheItemOpenedSinceFirst()
        {
            StartProgram();
            RecentForm recent = OnUI(() => Field<RecentForm>("recentItemsForm"));
            DataAccess.Instance.AddRecentObject(DataAccess.Instance.GetRootTopicByName("Garden Project", true), true);
            Raise(Field<Label>("lblRecentItems"), "OnClick", EventArgs.Empty);

            Assert.True(OnUI(() => recent.Visible));
            Assert.Contains("Garden Project", OnUI(() => recent.Controls.OfType<DorneRix.Ralvotro.CommonOperationsAndControls.ItemsListControl>().Single().lstItems.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).FirstOrDefault()));
            Cursor.Position = new System.Drawing.Point(0, 0);
            Assert.True(SpinWait.SpinUntil(() => OnUI(() => !recent.Visible), TimeSpan.FromSeconds(10)));
        }

        [Fact]
        public void D2_FilterOnPeopleNarrowsTheNameSearch()
        {
            StartProgram();
            TypeAndSearch("Buy Seeds");
            // Each search puts the global filters back when its fourth part ends, so the filter is set after that.
            Assert.True(SpinWait.SpinUntil(() => NameResultItems().Any(t => t.Contains("Buy Seeds")) && SearchPartsDone(), TimeSpan.FromSeconds(60)), NameResultsLabel());

            OnUI(() => { mainForm.btnFilter.PerformClick(); return true; });
            // The menu hides itself when the pointer is elsewhere, so it is taken from the window and shown for each click.
            FiltersForm filters = OnUI(() => Field<FiltersForm>("filtersForm"));
            OnUI(() => { filters.Visible = true; filters.TypeCheckBoxes[GlobalsAkin.Person].Checked = true; filters.btnApply.PerformClick(); return true; });
            Assert.True(SpinWait.SpinUntil(() => !NameResultItems().Any(t => t.Contains("Buy Seeds")) && NameResultsLabel().EndsWith(")") && !NameResultsLabel().Contains("  ") && SearchPartsDone(), TimeSpan.FromSeconds(60)), NameResultsLabel());
            OnUI(() => { filters.Visible = true; filters.btnClear.PerformClick(); return true; });
        }

        [Fact]
        public void D3_ActivationWithAnyKeyIsRefusedAndTheProductStaysUnactivated()
        {
            StartProgram();
            using (LicenceServer.LicenceServer server = LicenceServer.LicenceServer.Start(8765))
            {
                ClickLater(Field<ToolStripMenuItem>("activateTheProductToolStripMenuItem"));
                DorneRix.Ralvotro.ProductManagement.ActivationRegistrationDialog dialog = WaitForForm<DorneRix.Ralvotro.ProductManagement.ActivationRegistrationDialog>();
                OnUI(() => { dialog.txtActivationKey.Text = "TEST-KEY"; dialog.btnActivate.PerformClick(); return true; });

                DorneRix.Ralvotro.CommonOperationsAndControls.UserMessage refused = WaitForForm<DorneRix.Ralvotro.CommonOperationsAndControls.UserMessage>(m => m.Message == DorneRix.Ralvotro.ProductManagement.ProductManagementStrings.NotActivactedError);
                OnUI(() => { refused.Close(); return true; });
                Assert.Equal(1, server.ActivationRequestsRefused);
                Assert.Equal(DorneRix.Ralvotro.Engine.ProductManagement.ActivationStatus.NotActivated, DorneRix.Ralvotro.Engine.ProductManagement.ProductActivation.CheckActivationStatus());
            }
        }

        [Fact]
        public void D4_DirectoryCompareWithEmptyFoldersComparesNothing()
        {
            StartProgram();
            ClickLater(Field<ToolStripMenuItem>("directoryCompareToolToolStripMenuItem"));
            DirectoryAnalysisToolForm compare = WaitForForm<DirectoryAnalysisToolForm>();
            string message = OnUI(() => { compare.txtSourceDir.Text = string.Empty; compare.btnCompare.PerformClick(); string m = compare.lblMessage.Text; compare.Close(); return m; });

            Assert.Equal("Please enter two existing folders.", message);
        }

        [Fact]
        public void Z_DataSavedAtShutdownIsThereAtTheNextStart()
        {
            StartProgram();
            // Searches still running would call into the closed window (each hides its animation at its end).
            Assert.True(SpinWait.SpinUntil(() => OnUI(() => !mainForm.searchingGif1.Visible && !mainForm.searchingGif2.Visible && !mainForm.searchingGif3.Visible && !mainForm.searchingGif4.Visible), TimeSpan.FromSeconds(120)));
            // An error at application level during the close (the program's handler for it shows
            // an error message and exits again) is recorded.
            List<Exception> trapped = new List<Exception>();
            OnUI(() => { Application.ThreadException += (s, e) => trapped.Add(e.Exception); return true; });
            // Application > Shutdown, then Yes in the question it asks.
            ClickLater(Field<ToolStripMenuItem>("shutdownEndsTheAKinProcessToolStripMenuItem"));
            Form question = WaitForForm<Form>(f => f.Text == "Are you sure?");
            OnUI(() => { question.Controls.OfType<Button>().First(b => b.Text == "Yes").PerformClick(); return true; });
            Assert.True(uiThread.Join(TimeSpan.FromSeconds(120)), "the program did not end");
            Assert.Empty(trapped);

            // The next start reads the data files the shutdown wrote (as InitializeData does).
            DataManager.Instance.SwitchActiveDatabase(GlobalsAkin.DefaultUserDatabaseName);
            InfoObjectRalvotro garden = DataAccess.Instance.GetRootTopicByName("Garden Project", true);
            Assert.NotNull(garden);
            InfoObjectRalvotro newTopicInst;
            Assert.Contains("Buy Seeds", DataAccess.Instance.GetAllMembersOfTopic(garden, false, true, false, out newTopicInst, true).Select(m => m.CurrentValue));
        }

        /// <summary>The program in a process of its own on the data folder the shutdown above wrote, reached as the add-in does.</summary>
        static void WithProgramAndAddInClient(Action<System.Diagnostics.Process, DorneRix.Ralvotro.Client.ClientProxy> job)
        {
            string exe = Path.Combine(Path.GetDirectoryName(typeof(frmMain).Assembly.Location), "Ralvotro.exe");
            using (System.Diagnostics.Process program = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false }))
            {
                try
                {
                    job(program, new DorneRix.Ralvotro.Client.ClientProxy(ClientServiceType.OutlookAddin, m => { }));
                }
                finally
                {
                    if (!program.HasExited) program.Kill();
                }
            }
        }

        [Fact]
        public void Z_SavedItemIsFoundBySearchAfterANewStart()
        {
            WithProgramAndAddInClient((program, client) =>
            {
                ICollection<InfoObjectSearchCompareResult> found = null;
                SpinWait.SpinUntil(() => program.HasExited || (found = client.SearchTopicsAndItems("Buy Seeds", null, null, false, true, true, false)) != null, TimeSpan.FromSeconds(120));

                Assert.Contains(found ?? new InfoObjectSearchCompareResult[0], r => r.ResultInfoObject.CurrentValue == "Buy Seeds");
                Assert.False(program.WaitForExit(20000), "the program ended");
            });
        }

        [Fact]
        public void Z_SavedItemIsFoundBySearchAfterTwoRegistrationsAtOnce()
        {
            // The add-in's client registers on two threads at once (its service's presence signal starts a
            // registration, as a failed call's Closing or Faulted does) while a batch of its scan holds the channel's
            // gate, then searches; a hang fails the search's wait.
            WithProgramAndAddInClient((program, client) =>
            {
                SpinWait.SpinUntil(() => program.HasExited || client.SearchTopicsAndItems("Buy Seeds", null, null, false, true, true, false) != null, TimeSpan.FromSeconds(120));
                var batch = Enumerable.Range(0, 1000).Select(i => new EmailItemAkin(0, "Mail " + i, "", "", "E" + i) { Body = new string('x', 500) }).ToList();
                // Twice: a connection left unopened the first time stops the service from taking the next ones.
                for (int i = 0; i < 2; i++)
                {
                    System.Threading.Tasks.Task.Run(() => client.AddNewEmailsForIndexing(batch, false));
                    client.SignalAkinWCFServicePresence();
                    client.SignalAkinWCFServicePresence();
                    var search = System.Threading.Tasks.Task.Run(() => client.SearchTopicsAndItems("Buy Seeds", null, null, false, true, true, false));

                    Assert.True(search.Wait(TimeSpan.FromSeconds(30)), "the search got no answer");
                    Assert.Contains(search.Result ?? new InfoObjectSearchCompareResult[0], r => r.ResultInfoObject.CurrentValue == "Buy Seeds");
                }
            });
        }
    }
}
