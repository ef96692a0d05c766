// Issue 9, the add-in's DataAccess: its calls reach the desktop program's data over the program's query
// service (netTcp on 127.0.0.1). The add-in runs in the example host; the program is the real Ralvotro.exe,
// started by the add-in itself (ShowAkin) in this test process's HOME.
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

        public ProgramFixture()
        {
            Directory.CreateDirectory(GlobalsAkin.AkinDataDirectoryPath);
            Host.Start(Path.Combine(Path.GetDirectoryName(typeof(ProgramFixture).Assembly.Location), "OutlookAddIn.dll"));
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

        public AddInDataAccessTests(ProgramFixture fixture)
        {
            data = fixture.Data;
        }

        private InfoObjectRalvotro AddTopic(string name)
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

            InfoObjectRalvotro clients = AddTopic("Clients");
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
            InfoObjectRalvotro topic = AddTopic("Suppliers");
            Assert.Equal("You cannot associate a topic or item with itself!", data.ValidateAssociateMoveObject(topic, topic, false, false, false, true).Message);
        }
    }
}
