// The program's query service (WCFAkinService), the add-in's client of it (Client) and the add-in's query
// service (WCFOutlookService), over netTcp on 127.0.0.1 with the endpoints of the test App.config. The client
// only talks while a process named "Ralvotro" runs: a mono process of an assembly copied as
// Ralvotro.exe (the C# shell, waiting on its input) stands in for the program.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using DorneRix.Ralvotro.Client;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.ProcessManagement;
using DorneRix.Ralvotro.WCFAkinService;
using DorneRix.Ralvotro.WCFSharedContracts;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Ralvotro.Tests.Services
{
    /// <summary>
    /// xUnit builds a new instance for each test and calls Dispose after it, so every test gets its
    /// own process, its own service object and at most one host.
    /// </summary>
    public class ServicesTests : IDisposable
    {
        /// <summary>
        /// Kept so that Dispose can kill the process started in the constructor.
        /// </summary>
        private readonly Process ralvotro;
        private readonly QueryService service = new QueryService(false);
        /// <summary>
        /// Set by HostAndConnect or by DesktopGetsOutlookItemByEntryId; it stays null in
        /// UnreachableServiceGivesMessage, which is why Dispose checks it.
        /// </summary>
        private ServiceHost host;

        public ServicesTests()
        {
            // A fresh directory per test, with the Guid in "N" format (32 hex digits, no hyphens),
            // so that copies made by different test instances never collide.
            string dir = Path.Combine(Path.GetTempPath(), "ralvotro-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // The C# shell is taken from the directory of the runtime's core library and saved
            // under the name Ralvotro.exe, so that the started process carries the name the client
            // looks for.
            File.Copy(Path.Combine(Path.GetDirectoryName(typeof(object).Assembly.Location), "csharp.exe"), Path.Combine(dir, "Ralvotro.exe"));
            // Standard input is redirected but never written or closed, so the process keeps
            // running until Dispose kills it.
            ralvotro = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(dir, "Ralvotro.exe") + "\"") { UseShellExecute = false, RedirectStandardInput = true });
            Assert.True(ProcessStarter.IsProcessRunningWithRetry("Ralvotro", 10, 1));
            // Given to the service before any host is opened on it.
            service.ScanProcessSynchronizer = new ProcessSynchronizer(new ProgressOfProcess()) { ProcessSyncType = ProcessSyncType.NoSync };
        }

        /// <summary>
        /// Opens the host before building the client, so the client has a service to register with,
        /// then blocks until the registration callback fires; callers can rely on registration
        /// being complete.
        /// </summary>
        private ClientProxy HostAndConnect()
        {
            host = new ServiceHost(service);
            host.Open();
            var registered = new ManualResetEvent(false);
            var client = new ClientProxy(ClientServiceType.OutlookAddin, m => registered.Set());
            // The 30-second bound turns a registration that never arrives into a failed test
            // instead of a hang.
            Assert.True(registered.WaitOne(TimeSpan.FromSeconds(30)));
            return client;
        }

        public void Dispose()
        {
            if (host != null) host.Close();
            ralvotro.Kill();
        }

        [Fact]
        public void ClientRegistersAndGetsItsInstanceAddress()
        {
            ClientProxy client = HostAndConnect();
            Assert.Equal("OutlookAvailableDesktopHelperQueryService", client.ClientServiceInstanceManager.ClientServiceInstance.Address);
            Assert.True(service.RegisteredClientServiceInstances.ContainsKey("OutlookAvailableDesktopHelperQueryService"));
        }

        [Fact]
        public void BatchOfEmailsReachesIndexingHandler()
        {
            ClientProxy client = HostAndConnect();
            ICollection<EmailItemAkin> received = null;
            var done = new ManualResetEvent(false);
            service.AppOperationHandlerAddNewEmailsForIndexing = emails => { received = emails; done.Set(); return true; };
            // 1000 items with a 500-character body each, so one call carries about 500,000
            // characters of body text.
            var batch = Enumerable.Range(0, 1000).Select(i => new EmailItemAkin(0, "Mail " + i, "", "", "E" + i) { Body = new string('x', 500) }).ToList();

            Assert.True(client.AddNewEmailsForIndexing(batch, false));
            // The handler may run after the call returns, so received is read only once the event
            // is set.
            Assert.True(done.WaitOne(TimeSpan.FromSeconds(30)));
            Assert.Equal(1000, received.Count);
            // E999 is the id of the last generated item, so this also checks that the order is
            // kept.
            Assert.Equal("E999", received.Last().OutlookEntryId);
        }

        [Fact]
        public void BatchAfterAFailedBatchReachesIndexingHandler()
        {
            ClientProxy client = HostAndConnect();
            int calls = 0;
            var done = new ManualResetEvent(false);
            // Indexing the first batch fails; the next batch is still indexed.
            service.AppOperationHandlerAddNewEmailsForIndexing = emails => { if (Interlocked.Increment(ref calls) == 1) throw new InvalidOperationException("index busy"); done.Set(); return true; };
            var batch = Enumerable.Range(0, 1000).Select(i => new EmailItemAkin(0, "Mail " + i, "", "", "E" + i)).ToList();

            // The test needs true from both calls, even from the first one, whose handler throws.
            Assert.True(client.AddNewEmailsForIndexing(batch, false));
            Assert.True(client.AddNewEmailsForIndexing(batch, false));
            // Only the second handler call, where calls reaches 2, sets the event; Interlocked is
            // used because the handler calls may run on different threads.
            Assert.True(done.WaitOne(TimeSpan.FromSeconds(30)));
        }

        [Fact]
        public void SearchQueryReachesUIHandler()
        {
            ClientProxy client = HostAndConnect();
            string text = null;
            int x = 0, y = 0;
            service.AppQueryHandlerSendSearchQueryToAkinUI = (t, nx, ny) => { text = t; x = nx; y = ny; };

            // Null means the query was delivered, and the checks below run without waiting, so the
            // handler must have run before the call returns.
            Assert.Null(client.SendSearchQueryToAkinUI("annual report", 120, 80));
            Assert.Equal("annual report", text);
            Assert.Equal(120, x);
            Assert.Equal(80, y);
        }

        [Fact]
        public void DesktopGetsOutlookItemByEntryId()
        {
            var outlook = new Outlook.Application("Ann User", "ann@example.com");
            var mail = (Outlook.MailItem)outlook.CreateItem(Outlook.OlItemType.olMailItem);
            mail.BodyFormat = Outlook.OlBodyFormat.olFormatPlain;
            mail.Body = "Quarterly figures attached";
            // The mail is put in the inbox so that the lookup by its EntryID below can find it.
            outlook.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderInbox).AddItem(mail);
            host = new ServiceHost(new DorneRix.Ralvotro.WCFOutlookService.QueryService(outlook.ActiveExplorer(), outlook));
            host.Open();
            // The endpoint is read by name from the test configuration.
            var factory = new ChannelFactory<DorneRix.Ralvotro.WCFOutlookService.IQueryService>("OutlookQueryServiceNamedPipe");

            EmailItemAkin email = factory.CreateChannel().GetEmailItemByEntryId(mail.EntryID, null);
            Assert.Equal(mail.EntryID, email.OutlookEntryId);
            Assert.Equal("Quarterly figures attached", email.Body);
            // Only the factory is closed here; the host is closed in Dispose.
            factory.Close();
        }

        [Fact]
        public void UnreachableServiceGivesMessage()
        {
            // No host is opened in this test, so there is nothing for the client to reach.
            var client = new ClientProxy(ClientServiceType.OutlookAddin, m => { });
            // A failed call comes back as a message string rather than as an exception.
            Assert.StartsWith("Could not communicate", client.SendSearchQueryToAkinUI("annual report", 0, 0));
        }
    }
}
