// The add-in, scan side: the desktop program (AkinApplication with its engine and query service, started in this process
// as Program.Main starts it) takes Outlook items from the add-in. The engine looks for Outlook by process name, so for
// the scan the add-in runs in the example host as a process of its own (OutlookHost.exe, with the host's sample items).
// A new mail raised in the stand-in reaches the index through the NMAIL file that the engine's timer job reads.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Windows.Forms;
using DorneRix.Ralvotro;
using DorneRix.Ralvotro.Engine;
using DorneRix.Ralvotro.Engine.AutomatedScan;
using DorneRix.Ralvotro.Engine.Data;
using DorneRix.Ralvotro.Forms;
using DorneRix.Ralvotro.WCFSharedContracts;
using OutlookStandIn;
using Xunit;

namespace Ralvotro.Tests.AddInScan
{
    public class AddInScanTests
    {
        internal static readonly string BinDir = Path.GetDirectoryName(typeof(AddInScanTests).Assembly.Location);
        private static readonly object startLock = new object();

        /// <summary>
        /// Once per run, as ProgramTests.StartProgram: AkinApplication, InitializeData and the message loop on an STA
        /// thread, until the main window is shown.
        /// </summary>
        internal static void StartProgram()
        {
            lock (startLock)
            {
                if (frmMain.MainForm == null)
                {
                    GlobalsAkin.Initialize();
                    GlobalsAkin.ProductVersion = Application.ProductVersion;
                    GlobalsAkin.PreviewCacheDataFolderPath = GlobalsAkin.AkinDataDirectoryPath + @"\" + GlobalsAkin.PreviewCacheDataFolderName;
                    Directory.CreateDirectory(GlobalsAkin.PreviewCacheDataFolderPath);
                    Thread uiThread = new Thread(() =>
                    {
                        AkinApplication context = new AkinApplication(null, new System.Drawing.Point(0, 0), false);
                        typeof(AkinApplication).Assembly.GetType("DorneRix.Ralvotro.Program").GetField("AppContext").SetValue(null, context);
                        context.InitializeData();
                        Application.Run(context);
                    }) { IsBackground = true };
                    uiThread.SetApartmentState(ApartmentState.STA);
                    uiThread.Start();
                    Assert.True(SpinWait.SpinUntil(() => frmMain.MainForm != null && frmMain.MainForm.IsHandleCreated && frmMain.MainForm.Visible, TimeSpan.FromSeconds(120)));
                }
            }
        }

        /// <summary>
        /// Runs a scan job as the scan queue starts one, once the scan the program started with is over.
        /// </summary>
        internal static void RunScan(ScanSettings settings)
        {
            bool started = false;
            ManualResetEvent done = new ManualResetEvent(false);
            ScanCompletedDelegate completed = result => { if (started) done.Set(); };
            ScanManager.Instance.ScanCompletedCallBack += completed;
            Assert.True(SpinWait.SpinUntil(() => ScanManager.Instance.StartNewScan(settings, false, true).Started || !Sleep(), TimeSpan.FromSeconds(300)));
            started = true;
            Assert.True(done.WaitOne(TimeSpan.FromSeconds(300)));
            ScanManager.Instance.ScanCompletedCallBack -= completed;
        }

        private static bool Sleep()
        {
            Thread.Sleep(500);
            return true;
        }

        internal static string[] Found(string name)
        {
            return DataAccess.Instance.SearchTopicsAndItemsCombinedResult(name, null, null, false, false, true, false)
                .Select(r => r.ResultInfoObject.CurrentValue).Where(v => v.StartsWith(name)).ToArray();
        }

        private static Process Start(string fileName, string arguments)
        {
            return Process.Start(new ProcessStartInfo(fileName, arguments) { UseShellExecute = false, RedirectStandardInput = true });
        }

        [Fact]
        public void OutlookScanBringsContactsTasksNotesCalendarAndMailIntoTheIndex()
        {
            StartProgram();
            // The add-in sends to the program only while a process named Ralvotro runs (ClientProxy); here the program
            // runs inside the test runner, so a process of that name stands beside it.
            Process programName = StartNamed("Ralvotro");
            Process outlook = Start("mono", "\"" + Path.Combine(BinDir, "OutlookHost.exe") + "\"");
            try
            {
                RunScan(new ScanSettings { ScanOutlookContacts = true, ScanOutlookTasks = true, ScanOutlookNotes = true, ScanOutlookCalendar = true, ScanOutlookEmail = true });

                Assert.All(new[] { "Bob Miller", "Prepare budget slides", "Printer phone number", "Budget meeting", "Quarterly budget review" }, name => Assert.NotEmpty(Found(name)));
            }
            finally
            {
                outlook.StandardInput.WriteLine();
                outlook.WaitForExit(20000);
                programName.Kill();
            }
        }

        /// <summary>
        /// A process of this name (a copy of sleep, for ten minutes).
        /// </summary>
        internal static Process StartNamed(string name)
        {
            string path = Path.Combine(Directory.CreateDirectory(Path.Combine(Environment.GetEnvironmentVariable("HOME"), "bin")).FullName, name);
            if (!File.Exists(path)) File.Copy("/bin/sleep", path);
            return Start(path, "600");
        }

        [Fact]
        public void NewMailReachesTheIndexAtTheEnginesNewMailRead()
        {
            StartProgram();
            OutlookHost host = new OutlookHost();
            host.Start(Path.Combine(BinDir, "OutlookAddIn.dll"));
            try
            {
                host.Application.ReceiveMail(host.NewMail("Dave Brown", "dave@example.com", "Invoice 42", "Please pay invoice forty two by the end of the month."));
                Assert.True(SpinWait.SpinUntil(() => File.Exists(GlobalsAkin.AkinDataDirectoryPath + @"\NMAIL.akn"), TimeSpan.FromSeconds(30)));

                // The job the engine's timer queues every fifth pass.
                RunScan(new ScanSettings { ReadInNewEmails = true });

                Assert.NotEmpty(Found("Invoice 42"));
            }
            finally
            {
                host.Quit();
                ServiceHost addInService = ((OutlookAddIn.ThisAddIn)host.AddIn).WCFServiceHostOutlook;
                if (addInService != null) addInService.Close();
            }
        }
    }
}

// The add-in's content file (OLCONTDMP.akn) after a record appended to it was cut short, read by the program's scan. A
// process of its own: the scans that the add-in's ready notice starts keep the scanner busy for the tests after it.
namespace Ralvotro.Tests.AddInScanRepair
{
    using Ralvotro.Tests.AddInScan;

    public class AddInScanRepairTests
    {
        [Fact]
        public void ContentFileWhoseLastRecordWasCutShortIsCutBackToItsWholeRecords()
        {
            AddInScanTests.StartProgram();
            // The engine finds Outlook by a process name and the add-in the program by its own.
            Process programName = AddInScanTests.StartNamed("Ralvotro");
            Process outlookName = AddInScanTests.StartNamed("OUTLOOK");
            Process outlook = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(AddInScanTests.BinDir, "OutlookHost.exe") + "\"") { UseShellExecute = false, RedirectStandardInput = true });
            try
            {
                // A first scan asks the add-in for its content file; a scan after the file is ready reads it.
                AddInScanTests.RunScan(new ScanSettings { ScanOutlookEmail = true, ScanEmailContent = true, BuildNewEmailFile = true });
                Assert.True(SpinWait.SpinUntil(() => File.Exists(ScanManager.EmailCacheFileReadyPath) || File.Exists(ScanManager.EmailCacheFilePath), TimeSpan.FromSeconds(60)));
                AddInScanTests.RunScan(new ScanSettings { ScanEmailContent = true });
                Assert.True(SpinWait.SpinUntil(() => !File.Exists(ScanManager.EmailCacheFileReadyPath) && ScanManager.Instance.ScanStatus.StatusType == ScanStatusTypes.None, TimeSpan.FromSeconds(60)));

                // Outlook closed while the add-in appended a record: only the record's first 18 bytes are in the file.
                byte[] whole = File.ReadAllBytes(ScanManager.EmailCacheFilePath);
                File.WriteAllBytes(ScanManager.EmailCacheFilePath, whole.Concat(whole.Skip(5).Take(18)).ToArray());
                AddInScanTests.RunScan(new ScanSettings { ScanEmailContent = true });

                Assert.Equal(whole, File.ReadAllBytes(ScanManager.EmailCacheFilePath));
            }
            finally
            {
                outlook.StandardInput.WriteLine();
                outlook.WaitForExit(20000);
                programName.Kill();
                outlookName.Kill();
            }
        }
    }
}

// A mail dragged from the explorer onto the add-in's pane, in a process of its own (one add-in per process).
namespace Ralvotro.Tests.AddInDrop
{
    using Ralvotro.Tests.AddInData;
    using Ralvotro.Tests.AddInScan;

    public class AddInDropTests
    {
        [Fact]
        public void MailDroppedOnThePaneIsAddedToTheTopicSelectedInTheProgram()
        {
            AddInScanTests.StartProgram();
            // The add-in finds the program by its process name.
            Process programName = AddInScanTests.StartNamed("Ralvotro");
            OutlookHost host = new OutlookHost();
            host.Start(Path.Combine(AddInScanTests.BinDir, "OutlookAddIn.dll"));
            OutlookAddIn.ThisAddIn addIn = (OutlookAddIn.ThisAddIn)host.AddIn;
            try
            {
                Assert.True(SpinWait.SpinUntil(() => addIn.AkinClient != null && addIn.GetWCFServiceState() == "Opened", TimeSpan.FromSeconds(20)));
                InfoObjectRalvotro topic = AddInDataAccessTests.AddTopic(DataAccess.Instance, "Garden Works");
                typeof(AkinApplication).Assembly.GetType("DorneRix.Ralvotro.Program").GetField("SelectedTopic").SetValue(null, topic);

                // The user selects a mail in the explorer and drags it onto the pane, as Outlook offers it: a file group
                // descriptor, moved or copied. The pane accepts it and the drop hands it to the program.
                host.Application.ActiveExplorer().Select(host.NewMail("Erin Wood", "erin@example.com", "Seed order", "Two packets of beans"));
                object pane = host.Factory.TaskPanes.Single(p => p.Title == "Ralvotro").Control;
                foreach (string raise in new[] { "OnDragEnter", "OnDragOver", "OnDragDrop" })
                {
                    var e = new DragEventArgs(new DataObject("FileGroupDescriptor", new MemoryStream()), 1, 10, 10, DragDropEffects.Copy | DragDropEffects.Move, DragDropEffects.None);
                    pane.GetType().GetMethod(raise, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(pane, new object[] { e });
                    Assert.True(raise == "OnDragDrop" || (e.Effect & e.AllowedEffect) != DragDropEffects.None);
                }

                InfoObjectRalvotro newTopicInst;
                Assert.Contains(DataAccess.Instance.GetAllMembersOfTopic(topic, false, true, false, out newTopicInst, true), m => m.CurrentValue.StartsWith("Seed order"));
            }
            finally
            {
                host.Quit();
                if (addIn.WCFServiceHostOutlook != null) addIn.WCFServiceHostOutlook.Close();
                programName.Kill();
            }
        }
    }
}

// A calendar scan with a meeting whose sender has a name but no address, with the add-in in the test's host (a process of
// its own: one add-in per process).
namespace Ralvotro.Tests.AddInScanMeeting
{
    using Ralvotro.Tests.AddInScan;
    using Outlook = Microsoft.Office.Interop.Outlook;

    public class AddInScanMeetingTests
    {
        [Fact]
        public void CalendarScanGoesOnPastAMeetingWhoseSenderHasNoAddress()
        {
            AddInScanTests.StartProgram();
            // The engine finds Outlook by a process name and the add-in the program by its own.
            Process programName = AddInScanTests.StartNamed("Ralvotro");
            Process outlookName = AddInScanTests.StartNamed("OUTLOOK");
            OutlookHost host = new OutlookHost();
            Outlook.MeetingItem meeting = new Outlook.MeetingItem(host.Application.Session);
            meeting.Subject = "Supplier visit";
            meeting.SenderName = "Bob Miller";
            meeting.Save();
            host.Start(Path.Combine(AddInScanTests.BinDir, "OutlookAddIn.dll"));
            try
            {
                AddInScanTests.RunScan(new ScanSettings { ScanOutlookCalendar = true });

                Assert.NotEmpty(AddInScanTests.Found("Budget meeting"));
            }
            finally
            {
                host.Quit();
                ServiceHost addInService = ((OutlookAddIn.ThisAddIn)host.AddIn).WCFServiceHostOutlook;
                if (addInService != null) addInService.Close();
                programName.Kill();
                outlookName.Kill();
            }
        }
    }
}
