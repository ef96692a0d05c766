// The Evernote scan through ScanManager.StartNewScan, with the ENScript.exe stand-in (stubs/ENScript) put
// where GlobalsAkin.GetEverNoteENScriptDirPath looks (Program Files, the user profile under Mono; README step) and
// two notes in its stand-in notebook. The engine is started once by EngineDataTests' StartEngine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.Engine.AutomatedScan;
using DorneRix.Ralvotro.Engine.Data;
using DorneRix.Ralvotro.Engine.SearchIndexes;
using DorneRix.Ralvotro.WCFSharedContracts;
using Xunit;

namespace Ralvotro.Tests.Engine
{
    public partial class EngineTests
    {
        [Fact]
        public void EvernoteNotesBecomeEvernoteItemsFoundByContent()
        {
            DataAccess data = StartEngine();
            string programDir = Path.Combine(Home, "Program Files", "Evernote", "Evernote");
            Directory.CreateDirectory(programDir);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ENScript.exe"), Path.Combine(programDir, "ENScript.exe"), true);
            string notebook = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Evernote Notebook");
            Directory.CreateDirectory(notebook);
            File.WriteAllText(Path.Combine(notebook, "Boiler Service.txt"), "Ask the landlord to book the gas engineer before winter.");
            File.WriteAllText(Path.Combine(notebook, "Seed Order.txt"), "Heritage tomatoes, sweet basil and runner beans.");

            ScanSettings settings = new ScanSettings();
            settings.ScanEvernote = true;
            settings.ScanEvernoteContent = true;
            // Each note adds the one progress step that it completes, so the scan's progress bar ends full.
            ProgressOfProcess progress = ScanManager.Instance.ScanProgress;
            int stepsOpen = progress.TotalSteps - progress.StepsCompleted;
            RunScan(settings);
            Assert.Equal(stepsOpen, progress.TotalSteps - progress.StepsCompleted);

            string[] notes = MemberNames(data, data.GetRootTopicByName(BuiltInTopics.Evernote.ToString(), true));
            Assert.Contains("Boiler Service", notes);
            Assert.Contains("Seed Order", notes);
            ICollection<FuzzyContentSearchScoredDoc> found = SearchIndexManager.SearchContentIndex("gas engineer", null, null, 0, 10, GlobalsAkin.ProximityContentSearch);
            Assert.Equal("Boiler Service", data.GetItemById(found.First().DocId, 0, true).CurrentValue);
        }
    }
}
