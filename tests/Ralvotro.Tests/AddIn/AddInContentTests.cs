// Mail bodies reach the content index through the add-in's content file (OLCONTDMPREADY, then the records it
// appends to OLCONTDMP.akn for mails received or sent), with the program and scan helpers of AddInScanTests. A process of
// its own (one add-in per process: its Globals take one factory), with the add-in in the test's host.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Windows.Forms;
using DorneRix.Ralvotro.Engine.AutomatedScan;
using DorneRix.Ralvotro.Engine.Data;
using DorneRix.Ralvotro.Engine.SearchIndexes;
using DorneRix.Ralvotro.Forms;
using DorneRix.Ralvotro.WCFSharedContracts;
using OutlookStandIn;
using Ralvotro.Tests.AddInScan;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Ralvotro.Tests.AddInContent
{
    public class AddInContentTests
    {
        /// <summary>
        /// Content Results as the main form shows them: each document found resolved to its item's name.
        /// </summary>
        private static string[] FoundByContent(string text)
        {
            return (SearchIndexManager.SearchContentIndex(text, null, null, 0, 10, GlobalsAkin.ProximityContentSearch) ?? new DorneRix.Ralvotro.CommonTypes.FuzzyContentSearchScoredDoc[0])
                .Select(d => DataAccess.Instance.GetObjectByKeyOrId(d.DocId, null, 0, false, true)?.CurrentValue).ToArray();
        }

        [Fact]
        public void MailBodiesReachTheContentIndexThroughTheAddInsContentFile()
        {
            AddInScanTests.StartProgram();
            // The engine finds Outlook by a process name and the add-in the program by its own (see above).
            Process programName = AddInScanTests.StartNamed("Ralvotro");
            Process outlookName = AddInScanTests.StartNamed("OUTLOOK");
            OutlookHost host = new OutlookHost();
            host.Application.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderInbox).AddItem(host.NewMail("Erin Wood", "erin@example.com", "Gravel delivery", "The quarry sends the quintessa"));
            host.Start(Path.Combine(AddInScanTests.BinDir, "OutlookAddIn.dll"));
            try
            {
                // A first scan asks the add-in for its content file; the scan after the file is ready reads it.
                AddInScanTests.RunScan(new ScanSettings { ScanOutlookEmail = true, ScanEmailContent = true, BuildNewEmailFile = true });
                Assert.True(SpinWait.SpinUntil(() => File.Exists(ScanManager.EmailCacheFileReadyPath) || FoundByContent("quintessa").Any(), TimeSpan.FromSeconds(60)));
                AddInScanTests.RunScan(new ScanSettings { ScanOutlookEmail = true, ScanEmailContent = true });
                Assert.Single(FoundByContent("quintessa"), v => v.StartsWith("Gravel delivery"));

                // A sent mail's record is appended to the content file; the engine's new-mail job reads it.
                Outlook.MailItem sent = host.NewMail("Ann User", "ann@example.com", "Hedge trimming", "Please trim the marrowfield hedge by the old oak");
                sent.To = "Erin Wood";
                host.Application.SendMail(sent);
                // So is a received mail's, whose item replaces the one the job adds first from NMAIL.akn.
                long contentFileLength = new FileInfo(ScanManager.EmailCacheFilePath).Length;
                host.Application.ReceiveMail(host.NewMail("Dave Brown", "dave@example.com", "Invoice 42", "Please pay the tamarind invoice"));
                Assert.True(SpinWait.SpinUntil(() => File.Exists(GlobalsAkin.AkinDataDirectoryPath + @"\NMAIL.akn") && new FileInfo(ScanManager.EmailCacheFilePath).Length > contentFileLength, TimeSpan.FromSeconds(30)));
                Thread.Sleep(1000);
                AddInScanTests.RunScan(new ScanSettings { ReadInNewEmails = true, ScanEmailContent = true });
                Assert.Single(FoundByContent("marrowfield"), v => v.StartsWith("Hedge trimming"));
                // A body's last word keeps its last letter in the add-in's record and in the index.
                Assert.Single(FoundByContent("oak"), v => v.StartsWith("Hedge trimming"));
                Assert.Single(AddInScanTests.Found("Hedge trimming"));
                // The add-in's own search (over the wire, the first instance of each name) finds each mail once.
                Assert.All(new[] { "Hedge trimming", "Invoice 42" }, name => Assert.Single(OutlookAddIn.DataAccess.Instance.SearchTopicsAndItemsCombinedResult(name, null, null, false, true, true, true)));

                // Rebuild Indexes (Scan Settings) drops the items; its scan reads the content file's records again.
                frmMain.MainForm.BeginInvoke(new MethodInvoker(() => frmMain.MainForm.OpenScanSettings(false, false, false)));
                ScanItemsForm scan = null;
                Assert.True(SpinWait.SpinUntil(() => (scan = Application.OpenForms.OfType<ScanItemsForm>().FirstOrDefault()) != null && scan.Visible, TimeSpan.FromSeconds(30)));
                // A content search made while the rebuild's scan refills the index is not asked: the results are read once it has ended.
                ManualResetEvent rebuilt = new ManualResetEvent(false);
                ScanManager.Instance.ScanCompletedCallBack += result => rebuilt.Set();
                scan.Invoke(new MethodInvoker(() => { scan.btnRebuild.PerformClick(); scan.Close(); }));
                Func<string, string, bool> foundByContent = (word, name) => FoundByContent(word).Any(v => v != null && v.StartsWith(name));
                Assert.True(rebuilt.WaitOne(TimeSpan.FromSeconds(60)));
                Assert.True(foundByContent("quintessa", "Gravel delivery") && foundByContent("marrowfield", "Hedge trimming") && foundByContent("tamarind", "Invoice 42") && AddInScanTests.Found("Prepare budget slides").Any());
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
