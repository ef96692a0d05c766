// The Outlook add-in loaded by the example host (stubs/OutlookHost) into the stand-in Outlook,
// driven through its ribbon and its query service over netTcp on 127.0.0.1 (endpoints of the test App.config).
// VSTO allows one add-in object per process (Globals), so one host serves every test.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Windows.Forms;
using DorneRix.Ralvotro.WCFSharedContracts;
using Microsoft.Office.Tools.Ribbon;
using OutlookStandIn;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Ralvotro.Tests.AddIn
{
    /// <summary>
    /// Class fixture that xUnit creates once and shares across every test in AddInTests. The
    /// constructor starts the host on OutlookAddIn.dll, taken from beside the test assembly, and
    /// then waits for the add-in to be ready. Disposal happens after the last of those tests.
    /// </summary>
    public class AddInFixture : IDisposable
    {
        public readonly OutlookHost Host = new OutlookHost();
        public readonly OutlookAddIn.ThisAddIn AddIn;

        public AddInFixture()
        {
            // The directory is created before the host starts, because the tests later read
            // OLCONTDMPREADY and NMAIL.akn from it.
            Directory.CreateDirectory(GlobalsAkin.AkinDataDirectoryPath);
            Host.Start(Path.Combine(Path.GetDirectoryName(typeof(AddInFixture).Assembly.Location), "OutlookAddIn.dll"));
            AddIn = (OutlookAddIn.ThisAddIn)Host.AddIn;
            // Polls every 200 ms, up to 100 times (about 20 s), until the client exists and the
            // service reports "Opened". A timeout is not asserted here, so a slow start shows up
            // as failures in the tests themselves.
            for (int i = 0; i < 100 && (AddIn.AkinClient == null || AddIn.GetWCFServiceState() != "Opened"); i++)
            {
                Thread.Sleep(200);
            }
        }

        public void Dispose()
        {
            // The host is quit first, and the query service host is then closed on its own through
            // the add-in.
            Host.Quit();
            AddIn.WCFServiceHostOutlook.Close();
        }
    }

    /// <summary>
    /// All tests share one host and add-in, so any test that changes Outlook state restores it
    /// before it ends.
    /// </summary>
    public class AddInTests : IClassFixture<AddInFixture>
    {
        private readonly AddInFixture f;

        public AddInTests(AddInFixture fixture)
        {
            f = fixture;
        }

        /// <summary>
        /// Clicks a ribbon control and closes the dialogs it opens, returning their texts.
        /// </summary>
        private List<string> Click(string name)
        {
            var control = f.Host.RibbonControl(name);
            // Any control that is not a RibbonButton is cast to RibbonCheckBox, so other ribbon
            // control types throw InvalidCastException here.
            return WithDialogsClosed(() => { if (control is RibbonButton) ((RibbonButton)control).PerformClick(); else ((RibbonCheckBox)control).PerformClick(); });
        }

        /// <summary>
        /// A WinForms timer runs on the UI thread, so its ticks only fire while act pumps messages,
        /// for example inside a modal dialog's loop. Each tick records and closes every open modal
        /// form. It returns the texts in the order they were closed, or an empty list if act showed
        /// no modal form.
        /// </summary>
        internal static List<string> WithDialogsClosed(Action act)
        {
            var texts = new List<string>();
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                // The list is copied with ToList, because closing a form removes it from OpenForms
                // during the loop.
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(x => x.Modal).ToList())
                {
                    var field = form.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                    var message = form.GetType().GetProperty("Message");
                    // The text is taken from the form's private msgbox_text field if it has one.
                    // Otherwise it is the window title plus ": " and the form's Message property,
                    // if that property exists.
                    texts.Add(field != null ? (string)field.GetValue(form) : form.Text + (message != null ? ": " + message.GetValue(form) : ""));
                    form.Close();
                }
            };
            timer.Start();
            act();
            timer.Stop();
            return texts;
        }

        /// <summary>
        /// Calls get every 200 ms, seconds × 5 times (150 tries for the default 30 s), and returns
        /// the first non-null value, or null on timeout. An IOException, including a file that is
        /// missing or still locked, counts as "not yet".
        /// </summary>
        private static T WaitFor<T>(Func<T> get, int seconds = 30) where T : class
        {
            for (int i = 0; i < seconds * 5; i++)
            {
                try { T value = get(); if (value != null) return value; } catch (IOException) { }
                Thread.Sleep(200);
            }
            return null;
        }

        [Fact]
        public void StartShowsTopPaneRibbonAndOpensQueryService()
        {
            var pane = f.Host.Factory.TaskPanes.Single(p => p.Title == "Ralvotro");
            Assert.True(pane.Visible);
            Assert.IsType<OutlookAddIn.AkinTopPaneControl>(pane.Control);
            Assert.NotNull(f.Host.RibbonControl("btnSearch"));
            Assert.Equal("net.tcp://127.0.0.1:8732/OutlookAvailableDesktopHelperQueryService", f.AddIn.WCFServiceHostOutlook.Description.Endpoints[0].Address.ToString());
        }

        [Fact]
        public void ServiceCommunicationStateShowsOpenedService()
        {
            // The service state is shown in a dialog, so the captured dialog text is the state
            // itself.
            Assert.Equal(new[] { "Opened" }, Click("btnGetServiceState"));
        }

        [Fact]
        public void VersionShowsTheAddInVersion()
        {
            Assert.Equal("Version=" + typeof(OutlookAddIn.ThisAddIn).Assembly.GetName().Version, Click("btnVersion").Single());
        }

        [Fact]
        public void ShowSearchPaneShowsTheTopPaneAgain()
        {
            var pane = f.Host.Factory.TaskPanes.Single(p => p.Title == "Ralvotro");
            // The pane is hidden so that the button has to show it again, and the pane ends
            // visible for the tests that follow.
            pane.Visible = false;
            Click("btnShowSearch");
            Assert.True(pane.Visible);
        }

        [Fact]
        public void ReCacheWritesCacheFileTheEngineReads()
        {
            string path = GlobalsAkin.AkinDataDirectoryPath + "\\OLCONTDMPREADY";
            // The old file is deleted so that only a file written by this re-cache can satisfy the
            // wait.
            File.Delete(path);
            int[] header = null;
            // The add-in starts no re-cache while another scan of it runs, so the button is clicked again then.
            for (int i = 0; i < 5 && header == null; i++)
            {
                Assert.Equal(new[] { "The re-cache process has been started." }, Click("btnReCache"));
                // The engine reads an untransformed header: the record count, then the written-successfully flag.
                header = WaitFor(() =>
                {
                    // With FileShare.None the open fails with an IOException while another handle
                    // holds the file, and WaitFor then retries.
                    using (var br = new BinaryReader(File.Open(path, FileMode.Open, FileAccess.Read, FileShare.None)))
                    {
                        int count = br.ReadInt32();
                        // A false written-successfully flag returns null, so the wait continues
                        // for up to 10 s. If all five rounds end with null, header[0] throws and
                        // the test fails.
                        return br.ReadBoolean() ? new[] { count } : null;
                    }
                }, 10);
            }
            Assert.True(header[0] >= 6, "records: " + header[0]);
        }

        private EmailItemAkin ReceiveMailAndReadItFromTheNewMailFile(Outlook.MailItem mail)
        {
            f.Host.Application.ReceiveMail(mail);
            return WaitFor(() =>
            {
                using (var br = new BinaryReader(File.Open(GlobalsAkin.AkinDataDirectoryPath + "\\NMAIL.akn", FileMode.Open, FileAccess.Read, FileShare.None)))
                {
                    // Reading stops once fewer than two bytes remain in the stream.
                    while (br.BaseStream.Position < br.BaseStream.Length - 1)
                    {
                        // The placeholder values are replaced by DeserializeFromStream.
                        var email = new EmailItemAkin(0, "", "", "", "");
                        email.DeserializeFromStream(br);
                        if (email.OutlookEntryId == mail.EntryID) return email;
                    }
                }
                return null;
            });
        }

        [Fact]
        public void NewMailIsWrittenToTheNewMailFile()
        {
            Outlook.MailItem mail = f.Host.NewMail("Dave Brown", "dave@example.com", "Invoice 42", "Please pay invoice forty two by the end of the month.");
            EmailItemAkin written = ReceiveMailAndReadItFromTheNewMailFile(mail);
            Assert.StartsWith("Invoice 42-[R: ", written.CurrentValue);
        }

        [Fact]
        public void NewMailWithALongSubjectKeepsAsMuchOfItAsTheValueHasRoomFor()
        {
            // The phrase is 42 characters long, so eight copies joined by spaces make 8 × 42 + 7 =
            // 343 characters, more than the value can hold.
            string subject = string.Join(" ", Enumerable.Repeat("Minutes of the quarterly planning meeting,", 8));
            Outlook.MailItem mail = f.Host.NewMail("Dave Brown", "dave@example.com", subject, "The minutes are attached.");
            EmailItemAkin written = ReceiveMailAndReadItFromTheNewMailFile(mail);
            // The subject is cut so that it and the "-[R: sender date]" part fill the 300 characters of the value
            Assert.Equal(300, written.CurrentValue.Length);
            // The kept part of the subject, everything before "-[R: ", must be an unchanged prefix
            // of the original subject.
            Assert.StartsWith(subject.Substring(0, written.CurrentValue.IndexOf("-[R: ")), written.CurrentValue);
        }

        [Fact]
        public void NewMailIsWrittenToTheNewMailFileAfterAReCacheThatFoundNoAccounts()
        {
            // A profile whose accounts can't be read: the re-cache stops at once.
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            var accounts = (System.Collections.IList)typeof(Outlook.Accounts).GetField("List", flags).GetValue(f.Host.Application.Session.Accounts);
            var saved = accounts.Cast<object>().ToList();
            Func<bool> scanning = () => (bool)typeof(OutlookAddIn.ThisAddIn).GetField("outlookScanInProgress", flags).GetValue(f.AddIn);
            try
            {
                // Waits up to 60 s for any scan already running, so that the click below really
                // starts a new re-cache.
                Assert.True(SpinWait.SpinUntil(() => !scanning(), TimeSpan.FromSeconds(60)));
                accounts.Clear();
                Assert.Equal(new[] { "The re-cache process has been started." }, Click("btnReCache"));
                // The re-cache with no accounts has to end within 30 s, which clears the scanning
                // flag.
                Assert.True(SpinWait.SpinUntil(() => !scanning(), TimeSpan.FromSeconds(30)));
            }
            finally
            {
                // The accounts are restored even when an assertion fails, because the host is
                // shared with the other tests.
                accounts.Clear();
                saved.ForEach(a => accounts.Add(a));
            }
            Outlook.MailItem mail = f.Host.NewMail("Erin Wood", "erin@example.com", "Gravel delivery", "The quarry sends the gravel on Monday.");
            Assert.NotNull(ReceiveMailAndReadItFromTheNewMailFile(mail));
        }

        [Fact]
        public void DesktopScanRequestIsAcceptedByAddInService()
        {
            // The endpoint comes from the configuration entry with this name in the test
            // App.config.
            var factory = new ChannelFactory<DorneRix.Ralvotro.WCFOutlookService.IQueryService>("OutlookQueryServiceNamedPipe");
            WCFOpResponse response = factory.CreateChannel().InitiateContactsScanIndexing(false);
            factory.Close();
            Assert.True(response.Successful);
        }

        [Fact]
        public void ScanRequestedWhileOutlookHasNoWindowLeavesTheNextRequestAccepted()
        {
            // Outlook running without a window: ActiveExplorer() is null, so the contacts scan fails as it starts.
            var explorers = (System.Collections.IList)typeof(Outlook.Explorers).GetField("list", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(f.Host.Application.Explorers);
            // The explorers are copied so they can be added back after the list has been cleared.
            var saved = explorers.Cast<object>().ToList();
            var factory = new ChannelFactory<DorneRix.Ralvotro.WCFOutlookService.IQueryService>("OutlookQueryServiceNamedPipe");
            try
            {
                explorers.Clear();
                // A scan of another test may still run: the request is made again until the add-in takes it.
                WCFOpResponse first = factory.CreateChannel().InitiateContactsScanIndexing(false);
                // The request is retried every 500 ms, up to 60 times (about 30 s).
                for (int i = 0; i < 60 && !first.Successful; i++)
                {
                    Thread.Sleep(500);
                    first = factory.CreateChannel().InitiateContactsScanIndexing(false);
                }
                Assert.True(first.Successful, first.Message);
                // The pause lets the accepted scan start and fail while there is still no
                // explorer.
                Thread.Sleep(2000);
            }
            finally
            {
                saved.ForEach(x => explorers.Add(x));
            }
            // This second request must also be accepted, which means the failed scan did not leave
            // the add-in refusing new requests.
            WCFOpResponse response = factory.CreateChannel().InitiateContactsScanIndexing(false);
            factory.Close();
            Assert.True(response.Successful, response.Message);
        }

        [Fact]
        public void RibbonSearchWithEmptyBoxSendsNothing()
        {
            // Emptying the search box and then clicking Search must both finish without showing
            // any dialog.
            Assert.Empty(WithDialogsClosed(() => ((RibbonEditBox)f.Host.RibbonControl("txtSearch")).PerformTextChange(string.Empty)));
            Assert.Empty(Click("btnSearch"));
        }

        /// <summary>
        /// The Ralvotro.exe this test process started (the add-in starts it from the folder it runs from).
        /// </summary>
        internal static Process WaitForProgramStartedHere()
        {
            // Polls every 500 ms, up to 60 times (about 30 s), and returns the first matching
            // process or null.
            for (int i = 0; i < 60; i++)
            {
                Thread.Sleep(500);
                Process program = Process.GetProcesses().FirstOrDefault(IsProgramStartedHere);
                if (program != null) return program;
            }
            return null;
        }

        private static bool IsProgramStartedHere(Process p)
        {
            try
            {
                // The second field of /proc/<pid>/stat is the command name in parentheses and may
                // contain spaces, so parsing starts two characters after the last ')'. For "1234
                // (mono) S 999 ..." this gives "S 999 ...", and index [1], "999", is the parent
                // pid.
                string stat = File.ReadAllText("/proc/" + p.Id + "/stat");
                return stat.Substring(stat.LastIndexOf(')') + 2).Split(' ')[1] == Process.GetCurrentProcess().Id.ToString()
                    && File.ReadAllText("/proc/" + p.Id + "/cmdline").Contains("Ralvotro.exe");
            }
            catch (IOException)
            {
                // A process that exits between the listing and the read has no /proc entry, so the
                // read throws an IOException and the process is skipped.
                return false;
            }
        }

        [Fact]
        public void StartRalvotroStartsTheProgram()
        {
            Assert.Empty(Click("btnStartAkin"));
            Process program = WaitForProgramStartedHere();
            Assert.NotNull(program);
            // The program is killed and awaited, so it does not outlive the test or get matched by
            // a later wait.
            program.Kill();
            program.WaitForExit();
        }

        [Fact]
        public void PaneSearchEndingInABackslashStartsTheProgramWithThatSearch()
        {
            object pane = f.Host.Factory.TaskPanes.Single(p => p.Title == "Ralvotro").Control;
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            ((TextBox)pane.GetType().GetField("txtFindaKin", flags).GetValue(pane)).Text = @"C:\Reports\";
            Assert.Empty(WithDialogsClosed(() => pane.GetType().GetMethod("btnSearch_Click", flags).Invoke(pane, new object[] { null, EventArgs.Empty })));
            Process program = WaitForProgramStartedHere();
            Assert.NotNull(program);
            // /proc/<pid>/cmdline separates the arguments with NUL characters.
            string[] args = File.ReadAllText("/proc/" + program.Id + "/cmdline").Split('\0');
            program.Kill();
            program.WaitForExit();
            // The search text must arrive as the argument right after "/InitialSearch" with its
            // trailing backslash intact, followed by "/NEWLOC".
            Assert.Equal(@"C:\Reports\", args[Array.IndexOf(args, "/InitialSearch") + 1]);
            Assert.Equal("/NEWLOC", args[Array.IndexOf(args, "/InitialSearch") + 2]);
        }
    }
}
