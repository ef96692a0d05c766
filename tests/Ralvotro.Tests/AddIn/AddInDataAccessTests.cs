// The add-in's DataAccess: its calls reach the desktop program's data over the program's query
// service (netTcp on 127.0.0.1). The add-in runs in the example host; the program is the real Ralvotro.exe,
// started by the add-in itself (ShowAkin) in this test process's HOME. That program finds Outlook and the
// add-in at its start, so its own scan and the mail sent from Outlook reach its index.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.WCFSharedContracts;
using OutlookStandIn;
using Xunit;

namespace Ralvotro.Tests.AddInData
{
    public class ProgramFixture : IDisposable
    {
        public readonly OutlookHost Host = new OutlookHost();
        public readonly OutlookAddIn.DataAccess Data = OutlookAddIn.DataAccess.Instance;
        private readonly System.Diagnostics.Process outlookName;

        public ProgramFixture()
        {
            Directory.CreateDirectory(GlobalsAkin.AkinDataDirectoryPath);
            // The stand-in writes the keys of an Outlook and add-in installation, so the program started below keeps its
            // Outlook scans on; its scan asks the add-in only while a process named Outlook runs (here the add-in runs
            // inside the test runner, so a process of that name stands beside it).
            Host.Start(Path.Combine(Path.GetDirectoryName(typeof(ProgramFixture).Assembly.Location), "OutlookAddIn.dll"));
            string nameDir = Directory.CreateDirectory(Path.Combine(Environment.GetEnvironmentVariable("HOME"), "bin")).FullName;
            File.Copy("/bin/sleep", Path.Combine(nameDir, "OUTLOOK"), true);
            outlookName = System.Diagnostics.Process.Start(Path.Combine(nameDir, "OUTLOOK"), "900");
            for (int i = 0; i < 100 && ((OutlookAddIn.ThisAddIn)Host.AddIn).AkinClient == null; i++)
            {
                Thread.Sleep(200);
            }
            Data.ShowAkin();
            // The program answers once its data is loaded and its query service is open.
            for (int i = 0; i < 120 && Data.GetScanStatus() == null; i++)
            {
                Thread.Sleep(1000);
            }
        }

        public void Dispose()
        {
            Host.Quit();
            outlookName.Kill();
            foreach (var program in System.Diagnostics.Process.GetProcesses().Where(IsProgramStartedHere))
            {
                program.Kill();
                program.WaitForExit();
            }
        }

        private static bool IsProgramStartedHere(System.Diagnostics.Process p)
        {
            try
            {
                string stat = File.ReadAllText("/proc/" + p.Id + "/stat");
                return stat.Substring(stat.LastIndexOf(')') + 2).Split(' ')[1] == System.Diagnostics.Process.GetCurrentProcess().Id.ToString()
                    && File.ReadAllText("/proc/" + p.Id + "/cmdline").Contains("Ralvotro.exe");
            }
            catch (IOException)
            {
                return false;
            }
        }
    }

    public class AddInDataAccessTests : IClassFixture<ProgramFixture>
    {
        private readonly OutlookAddIn.DataAccess data;
        private readonly OutlookHost host;

        public AddInDataAccessTests(ProgramFixture fixture)
        {
            data = fixture.Data;
            host = fixture.Host;
        }

        /// <summary>
        /// Whether searches in the program find, for each text, an item whose name starts with it; asked every second.
        /// </summary>
        private bool FoundWithin(int seconds, params string[] names)
        {
            for (int i = 0; i < seconds; i++, Thread.Sleep(1000))
            {
                if (names.All(name => (data.SearchTopicsAndItems(name, false, null, null, false, false, true) ?? new SearchResultGeneric[0])
                    .Where(r => r.ResultItems != null).SelectMany(r => r.ResultItems).Any(c => c.OriginalTextualValue.StartsWith(name)))) return true;
            }
            return false;
        }

        [Fact]
        public void ProgramsScanAtItsStartBringsTheOutlookItemsOfTheAddIn()
        {
            Assert.True(FoundWithin(300, "Bob Miller", "Prepare budget slides", "Printer phone number", "Budget meeting"));
        }

        [Fact]
        public void MailSentFromOutlookIsFoundInTheProgram()
        {
            Microsoft.Office.Interop.Outlook.MailItem mail = host.NewMail("Ann User", "ann@example.com", "Venue contract signed", "The venue contract is signed.");
            mail.To = "Bob Miller";
            host.Application.SendMail(mail);
            Assert.True(FoundWithin(60, "Venue contract signed"));
        }

        internal static InfoObjectRalvotro AddTopic(IDataAccess data, string name)
        {
            InfoObjectRalvotro topic = new InfoObjectRalvotro(0, name, string.Empty, string.Empty, name, InfoObjectTypes.Topic);
            topic.IsRootTopic = true;
            topic.Relations.Add(new RelationMemberOfTopic(0, RelationTypes.Simple, topic, topic, name, false, true, 0));
            return data.AddInfoObject(topic).InfoObject;
        }

        [Fact]
        public void PersonIsAddedFoundMovedToATopicAndItsRelationDeleted()
        {
            Assert.NotNull(data.GetScanStatus());
            PersonItem person = data.CreateNewPersonItemObject("ann smith");
            Assert.Equal("Ann Smith", person.CurrentValue);
            InfoObjectRalvotro added = data.AddInfoObject(person).InfoObject;
            Assert.Equal("Ann Smith", data.GetObjectByKeyOrId(added.InfoObjectId, null, 0, false, true).CurrentValue);

            InfoObjectRalvotro clients = AddTopic(data, "Clients");
            // Search results (cluster items) cross the wire too.
            Assert.Contains("Clients", data.SearchTopicsAndItems("Clients", false, null, null, false, true, false).First().ResultItems.Select(c => c.OriginalTextualValue));
            Assert.True(data.MoveObject(added, clients, false, true).ItemsMoved);
            Relation inClients = data.GetAllRelationsForObject(added.InfoObjectId, true).First(r => r.Target.InfoObjectId == clients.InfoObjectId);
            data.DeleteRelation(inClients, false, true);
            Assert.DoesNotContain(data.GetAllRelationsForObject(added.InfoObjectId, true) ?? new Relation[0], r => r.Target.InfoObjectId == clients.InfoObjectId);
        }

        [Fact]
        public void TopicCannotBeAssociatedWithItself()
        {
            InfoObjectRalvotro topic = AddTopic(data, "Suppliers");
            Assert.Equal("You cannot associate a topic or item with itself!", data.ValidateAssociateMoveObject(topic, topic, false, false, false, true).Message);
        }

        [Fact]
        public void TopicCanBeMovedIntoATopicWhoseNameBeginsWithItsName()
        {
            // "Vendors" is no ancestor of "Vendors Archive", though its path is a prefix of the other's.
            InfoObjectRalvotro vendors = AddTopic(data, "Vendors");
            InfoObjectRalvotro archive = AddTopic(data, "Vendors Archive");
            AssociateMoveObjectResult move = data.ValidateAssociateMoveObject(vendors, archive, true, true, false, true);
            Assert.True(move.Validated, move.Message);
        }
    }
}
