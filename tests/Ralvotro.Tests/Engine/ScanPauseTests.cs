// A file added in a watched folder while the scan is held paused by another caller (the add-in's or a
// topic window's PauseScanProcessing, the suggestion popup) is taken in and leaves the scan status free for searches.
// A search that throws (text of only spaces) undoes the pause it made for an idle scan.
// The update check replaces an updater that an earlier update left in the download folder, and offers no
// mandatory update to a client that already runs the server's version.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.Engine.AutomatedScan;
using DorneRix.Ralvotro.Engine.Data;
using DorneRix.Ralvotro.Engine.ProductManagement;
using DorneRix.Ralvotro.WCFSharedContracts;
using Xunit;

namespace Ralvotro.Tests.Engine
{
    public partial class EngineTests
    {
        [Fact]
        public void FileAddedWhileTheScanIsHeldPausedIsFoundByASearch()
        {
            DataAccess data = StartEngine();
            string folder = Home.Replace('/', '\\') + @"\Quay";
            Directory.CreateDirectory(folder);
            File.WriteAllText(folder + @"\Tide Gauge.txt", "The gauge reads four metres at the quay wall.");
            ScanFolderWithContent(folder);

            data.PauseScanProcessing();
            try
            {
                File.WriteAllText(folder + @"\Mooring Plan.txt", "Berths for the ferry and two pilot boats.");
                WaitForWatcher(() => DataManager.Instance.GetItemBasedOnFilePath(folder + @"\Mooring Plan.txt", true, false) != null);
                Task<string[]> search = Task.Run(() => ItemsNamedLike(data, "Mooring Plan"));
                Assert.True(search.Wait(TimeSpan.FromSeconds(30)), "the search waited on the scan status " + ScanManager.Instance.ScanStatus.StatusType);
                Assert.Contains("Mooring Plan.txt", search.Result);
            }
            finally
            {
                data.ResumeScanProcessing();
            }
        }

        [Fact]
        public void ASearchThatThrowsLeavesTheScanNotPaused()
        {
            DataAccess data = StartEngine();
            Assert.True(SpinWait.SpinUntil(() => ScanManager.Instance.ScanStatus.StatusType == ScanStatusTypes.Idle, TimeSpan.FromSeconds(60)));
            Assert.ThrowsAny<Exception>(() => data.SearchTopicsAndItemsCombinedResult("   ", null, null, false, true, true, true));
            Assert.Equal(ProcessSyncType.ContinueProcessing, ScanManager.Instance.ScanProcessSynchronizer.ProcessSyncType);
        }

        [Fact]
        public void UpdateCheckReplacesAnUpdaterLeftFromAnEarlierUpdate()
        {
            StartEngine();
            // The download folder GetProductUpdateAsync uses, with the updater an earlier update left there.
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + @"\Downloads\RalvotroDownLoads\";
            Directory.CreateDirectory(folder);
            File.WriteAllText(folder + "RalvotroUpdater.exe", "updater of an earlier update");
            using (LicenceServer.LicenceServer server = LicenceServer.LicenceServer.Start(8765))
            {
                server.ApplicationVersion = "9.0.0.0";
                Assert.Equal(UpdateStatusResultTypes.UpdateAvailable, CheckForUpdates());
            }
            Assert.Equal("updater stand-in", File.ReadAllText(folder + "RalvotroUpdater.exe"));
        }

        [Fact]
        public void UpdateCheckOffersNoMandatoryUpdateToAClientThatRunsTheServersVersion()
        {
            StartEngine();
            using (LicenceServer.LicenceServer server = LicenceServer.LicenceServer.Start(8765))
            {
                server.MandatoryUpdate = GlobalsAkin.ProductVersion;
                server.ApplicationVersion = GlobalsAkin.ProductVersion;
                Assert.Equal(UpdateStatusResultTypes.NoUpdateAvailable, CheckForUpdates());
            }
        }
    }
}
