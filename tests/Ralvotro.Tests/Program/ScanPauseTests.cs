// The scan pause the search box's suggestion popup makes is lifted by the main window's resume timer, in
// the program that ProgramTests starts (same start and helpers); named C8 so it runs after the item "Buy Seeds" is made.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.Engine.AutomatedScan;
using DorneRix.Ralvotro.Engine.Data;
using DorneRix.Ralvotro.Engine.Data.FileSystem;
using Xunit;

namespace Ralvotro.Tests.Desktop
{
    public partial class ProgramTests
    {
        [Fact]
        public void C8_ReturnAfterTheSuggestionsAndTheNextScanJobShowsTheResults()
        {
            StartProgram();
            string folder = Environment.GetEnvironmentVariable("HOME").Replace('/', '\\') + @"\Allotment";
            Directory.CreateDirectory(folder);
            File.WriteAllText(folder + @"\Seed Order.txt", "Peas, beans and carrots for the spring beds.");
            // The file watcher takes the new file in first (its pass sets the scan status of its own).
            Assert.True(SpinWait.SpinUntil(() => DataManager.Instance.GetItemBasedOnFilePath(folder + @"\Seed Order.txt", true, false) != null && !FileOperations.ProcessingQueues, TimeSpan.FromSeconds(60)));

            TypeForSuggestions("Buy See", Keys.E);
            Assert.True(SpinWait.SpinUntil(() => ScanManager.Instance.ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.PauseProcessing, TimeSpan.FromSeconds(30)), "the popup paused nothing");
            // The next scan job starts as the scan queue starts it, then Return is pressed.
            ScanSettings settings = new ScanSettings { ScanFileDirs = true, FileScanDirectories = new List<string> { folder } };
            Assert.True(SpinWait.SpinUntil(() => ScanManager.Instance.StartNewScan(settings, false, false).Started, TimeSpan.FromSeconds(60)));
            Task pressed = Task.Run(() => Raise(mainForm.txtFindTopics, "OnKeyDown", new KeyEventArgs(Keys.Return)));

            Assert.True(pressed.Wait(TimeSpan.FromSeconds(30)), "Return held the window");
            Assert.True(SpinWait.SpinUntil(() => NameResultItems().Any(t => t.Contains("Buy Seeds")) && SearchPartsDone(), TimeSpan.FromSeconds(30)), NameResultsLabel());
        }
    }
}
