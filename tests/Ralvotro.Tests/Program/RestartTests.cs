// What the shutdown of ProgramTests (Z_DataSaved...) saved, read back as the next start reads its data
// files; named Z_R so they run after that shutdown and before the new process of Z_SavedItem...
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DorneRix.Ralvotro.CommonOperationsAndControls;
using DorneRix.Ralvotro.Engine.Data;
using DorneRix.Ralvotro.WCFSharedContracts;
using Xunit;

namespace Ralvotro.Tests.Desktop
{
    public partial class ProgramTests
    {
        [Fact]
        public void Z_R1_PinnedSurfaceRestoredAtAStartIsSavedAgainAsItWasRead()
        {
            // A start (as InitializeData reads the data files) with a work surface pinned at the last shutdown
            DataManager.Instance.SwitchActiveDatabase(GlobalsAkin.DefaultUserDatabaseName);
            string file = GlobalsAkin.AkinDataDirectoryPath + @"\PinnedStickySurfaces.txt";
            File.WriteAllText(file, "SURFACE|20|20|300|200|False|None|Seeds\r\nITEM|Garden Project\\Buy Seeds\r\n");

            // The window's Shown restores it, the next shutdown (SaveUIStateHandler) saves it
            FlingControlManager.OpenPinnedStickySurfaces(GlobalsAkin.AkinDataDirectoryPath, DataAccess.Instance, null, null, null);
            FlingControlManager.SerializePinnedStickySurfaces(GlobalsAkin.AkinDataDirectoryPath, DataAccess.Instance, true);
            Application.OpenForms.OfType<StickySurfaceForm>().ToList().ForEach(s => s.Close());

            Assert.Equal(new[] { "ITEM|Garden Project\\Buy Seeds" }, File.ReadAllLines(file).Where(l => l.StartsWith("ITEM|")));
        }

        [Fact]
        public void Z_R2_ToDosAddedBeforeTheShutdownAreListedAfterANewStart()
        {
            Assert.Equal(new[] { "Call Plumber", "Water Plants" }, DataAccess.Instance.GetToDoItemRelations(null, false, ToDoDeadlineTypes.Due_Today).Select(r => r.Source.CurrentValue).OrderBy(n => n));
            Assert.Equal(new[] { "Fix Fence" }, DataAccess.Instance.GetToDoItemRelations(null, false, ToDoDeadlineTypes.No_Deadline).Select(r => r.Source.CurrentValue));
        }
    }
}
