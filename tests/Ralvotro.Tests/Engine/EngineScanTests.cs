// The engine, scan side: a folder of text files and the Firefox/Chrome bookmark files scanned into
// topics and items through ScanManager.StartNewScan (the call the program's scan queue makes),
// content and people-name search as the main form calls SearchIndexManager. The engine is
// started once by EngineDataTests' StartEngine; HOME is a temporary folder (test.sh).
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.Engine.AutomatedScan;
using DorneRix.Ralvotro.Engine.Data;
using DorneRix.Ralvotro.Engine.Data.FileSystem;
using DorneRix.Ralvotro.Engine.SearchIndexes;
using DorneRix.Ralvotro.WCFSharedContracts;
using Xunit;

namespace Ralvotro.Tests.Engine
{
    public partial class EngineTests
    {
        private static readonly string Home = Environment.GetEnvironmentVariable("HOME");

        /// <summary>
        /// Runs one scan job as the program's scan queue does, after the start-up call that
        /// readies the scan manager ("NOSCAN": no automated scan of the default folders).
        /// </summary>
        private static ScanResult RunScan(ScanSettings settings)
        {
            if (!ScanManager.Instance.Initialized)
            {
                ScanManager.Instance.InitializeScanManager("NOSCAN");
            }
            ScanResult finished = null;
            ManualResetEvent done = new ManualResetEvent(false);
            ScanManager.Instance.ScanCompletedCallBack = result => { finished = result; done.Set(); };
            Assert.True(ScanManager.Instance.StartNewScan(settings, false, true).Started);
            Assert.True(done.WaitOne(TimeSpan.FromSeconds(120)));
            Assert.True(finished.Finished, finished.Message ?? "");
            return finished;
        }

        private static string[] WebsiteNames(DataAccess data)
        {
            return MemberNames(data, data.GetRootTopicByName(BuiltInTopics.Websites.ToString(), true));
        }

        private static void ScanFolderWithContent(string folder)
        {
            ScanSettings settings = new ScanSettings();
            settings.ScanFileDirs = true;
            settings.FileScanDirectories = new List<string> { folder };
            settings.CreateNewTopicForRootOfScannedFileDirs = true;
            settings.ScanFileContent = true;
            settings.FileScanContentDirectories = new List<string> { folder };
            RunScan(settings);
        }

        [Fact]
        public void ScannedFolderGivesTopicsAndItemsFoundByContent()
        {
            DataAccess data = StartEngine();
            // The engine handles paths in Windows form; MONO_IOMAP maps them to this machine's.
            string folder = Home.Replace('/', '\\') + @"\ScanMe";
            Directory.CreateDirectory(folder + @"\Recipes");
            File.WriteAllText(folder + @"\Recipes\Lemon Cake.txt", "Whisk the eggs with lemon zest and caster sugar, then fold in the flour.");
            File.WriteAllText(folder + @"\Garage Notes.txt", "The bicycle chain needs oil and the left tyre a new valve.");

            ScanFolderWithContent(folder);

            InfoObjectRalvotro recipes = DataManager.Instance.GetTopicBasedOnDirectoryPath(folder + @"\Recipes", true);
            Assert.NotNull(recipes);
            Assert.Contains("Lemon Cake.txt", MemberNames(data, recipes));

            ICollection<FuzzyContentSearchScoredDoc> found = SearchIndexManager.SearchContentIndex("bicycle chain", null, null, 0, 10, GlobalsAkin.ProximityContentSearch);
            Assert.NotEmpty(found);
            Assert.Equal("Garage Notes.txt", data.GetItemById(found.First().DocId, 0, true).CurrentValue);
        }

        [Fact]
        public void BrowserBookmarksAndFavoritesInTheUserProfileBecomeWebsiteItems()
        {
            // The user profile folder is HOME under Mono.
            DataAccess data = StartEngine();
            string profile = Path.Combine(Home, "AppData", "Roaming", "Mozilla", "Firefox", "Profiles", "t1x2.default");
            Directory.CreateDirectory(profile);
            // On another thread: Mono's WCF can leave a completed ambient transaction on the test thread.
            System.Threading.Tasks.Task.Run(() =>
            {
                using (SQLiteConnection db = new SQLiteConnection("URI=file:" + Path.Combine(profile, "places.sqlite") + ";Enlist=False"))
                {
                    db.Open();
                    new SQLiteCommand("CREATE TABLE moz_places (id INTEGER PRIMARY KEY, url TEXT, title TEXT);" +
                                      "CREATE TABLE moz_bookmarks (id INTEGER PRIMARY KEY, fk INTEGER, title TEXT, dateAdded INTEGER, lastModified INTEGER);" +
                                      "INSERT INTO moz_places VALUES (7, 'https://www.rust-lang.org/', 'Rust');" +
                                      "INSERT INTO moz_bookmarks VALUES (1, NULL, 'menu', 0, 0);" +
                                      "INSERT INTO moz_bookmarks VALUES (2, 7, 'Rust Language', 0, 0);", db).ExecuteNonQuery();
                }
            }).Wait();

            string chrome = Path.Combine(Home, "AppData", "Local", "Google", "Chrome", "User Data", "Default");
            Directory.CreateDirectory(chrome);
            File.WriteAllText(Path.Combine(chrome, "Bookmarks"),
                "{ \"roots\": { \"bookmark_bar\": { \"children\": [ {\n \"name\": \"Mono Project\",\n \"type\": \"url\",\n \"url\": \"https://www.mono-project.com/\"\n } ],\n \"name\": \"Bookmarks bar\",\n \"type\": \"folder\" } } }");

            string favorites = Path.Combine(Home, "Favorites");
            Directory.CreateDirectory(favorites);
            File.WriteAllText(Path.Combine(favorites, "Tide Tables.url"), "[InternetShortcut]\r\nURL=https://tides.example.org/\r\n");
            File.WriteAllText(Path.Combine(favorites, "Ferry Times.url"), "[InternetShortcut]\r\nURL=https://ferry.example.org/\r\n");

            ScanSettings settings = new ScanSettings();
            settings.ScanFirefoxFavorites = true;
            settings.ScanChromeFavorites = true;
            settings.ScanIEFavorites = true;
            // The favourites folder as the program's scan reads it from its settings.
            settings.IEFavoritesScanDirectory = DataManager.Instance.GetFirstDatabaseSettingsForKey("IEFavoritesDirectory").Value;
            RunScan(settings);

            Assert.Contains("Rust Language", WebsiteNames(data));
            Assert.Contains("Mono Project", WebsiteNames(data));
            Assert.Contains("Tide Tables.url", WebsiteNames(data));
            Assert.Contains("Ferry Times.url", WebsiteNames(data));
        }

        private static string[] ItemsNamedLike(DataAccess data, string searchText)
        {
            return data.SearchTopicsAndItems(searchText, false, null, null, false, false, true).Where(r => r.ResultItems != null).SelectMany(r => r.ResultItems)
                .SelectMany(c => c.InstanceIdsOfTextualValue).Select(id => data.GetItemById(id, 0, true)?.CurrentValue).ToArray();
        }

        /// <summary>
        /// Content search results as the main form shows them: each document id resolved with
        /// GetObjectByKeyOrId (ids that no longer resolve are left out).
        /// </summary>
        private static string[] ItemsWithContent(DataAccess data, string searchText)
        {
            return (SearchIndexManager.SearchContentIndex(searchText, null, null, 0, 10, GlobalsAkin.ProximityContentSearch) ?? new FuzzyContentSearchScoredDoc[0]).Select(d => data.GetObjectByKeyOrId(d.DocId, null, 0, false, true)?.CurrentValue).ToArray();
        }

        /// <summary>
        /// Waits until the watcher's queues have been worked off in the given state.
        /// </summary>
        private static void WaitForWatcher(Func<bool> state)
        {
            Assert.True(SpinWait.SpinUntil(() => state() && !FileOperations.ProcessingQueues, TimeSpan.FromSeconds(60)));
        }

        [Fact]
        public void FileAddedRenamedAndDeletedInWatchedDocumentsIsFollowed()
        {
            // The program's start watches the documents folder (HOME under Mono) with FileSystemWatcher
            // and scans it.
            DataAccess data = StartEngine();
            string folder = Home.Replace('/', '\\') + @"\Harbour";
            Directory.CreateDirectory(folder);
            File.WriteAllText(folder + @"\Tide Table.txt", "High water at the harbour mouth comes at noon.");
            ScanFolderWithContent(folder);
            File.WriteAllText(folder + @"\Trawler Survey.txt", "Seventeen trawlers moored beside the breakwater at low tide.");
            WaitForWatcher(() => ItemsWithContent(data, "trawlers breakwater").Contains("Trawler Survey.txt"));
            Assert.Contains("Trawler Survey.txt", ItemsNamedLike(data, "Trawler Survey"));

            // Renamed as a user does (Mono's File.Move links and unlinks, which the watcher hands on
            // as a new file and a deleted one).
            System.Diagnostics.Process.Start("mv", "\"" + Path.Combine(Home, "Harbour", "Trawler Survey.txt") + "\" \"" + Path.Combine(Home, "Harbour", "Dredger Survey.txt") + "\"").WaitForExit();
            WaitForWatcher(() => ItemsWithContent(data, "trawlers breakwater").Contains("Dredger Survey.txt"));
            Assert.DoesNotContain("Trawler Survey.txt", ItemsWithContent(data, "trawlers breakwater"));
            Assert.Contains("Dredger Survey.txt", ItemsNamedLike(data, "Dredger Survey"));
            Assert.DoesNotContain("Trawler Survey.txt", ItemsNamedLike(data, "Trawler Survey"));

            File.Delete(folder + @"\Dredger Survey.txt");
            WaitForWatcher(() => DataManager.Instance.GetItemBasedOnFilePath(folder + @"\Dredger Survey.txt", true, false) == null);
            Assert.DoesNotContain("Dredger Survey.txt", ItemsWithContent(data, "trawlers breakwater"));
            Assert.DoesNotContain("Dredger Survey.txt", ItemsNamedLike(data, "Dredger Survey"));
        }

        [Fact]
        public void QueuedScansOfSiblingFoldersWhoseNamesBeginAlikeBothRun()
        {
            // Two new folders queued as the file watcher queues them, the longer name first; the queue timer starts
            // one job a minute.
            StartEngine();
            if (!ScanManager.Instance.Initialized)
            {
                ScanManager.Instance.InitializeScanManager("NOSCAN");
            }
            string folder = Home.Replace('/', '\\') + @"-Orchards";
            Directory.CreateDirectory(folder + @"\Orchard Plans");
            Directory.CreateDirectory(folder + @"\Orchard");
            File.WriteAllText(folder + @"\Orchard Plans\Planting Plan.txt", "Two rows of damsons along the south wall.");
            File.WriteAllText(folder + @"\Orchard\Pruning Diary.txt", "The old pear tree was pruned in February.");

            ScanManager.Instance.AddBasicScanJobForFileDirectory(folder + @"\Orchard Plans");
            ScanManager.Instance.AddBasicScanJobForFileDirectory(folder + @"\Orchard");

            Assert.True(SpinWait.SpinUntil(() => DataManager.Instance.GetItemBasedOnFilePath(folder + @"\Orchard\Pruning Diary.txt", true, false) != null &&
                                                 DataManager.Instance.GetItemBasedOnFilePath(folder + @"\Orchard Plans\Planting Plan.txt", true, false) != null, TimeSpan.FromSeconds(200)));
            Assert.True(SpinWait.SpinUntil(() => ScanManager.Instance.ScanStatus.StatusType == ScanStatusTypes.None, TimeSpan.FromSeconds(60)));
        }

        /// <summary>
        /// A contact as the Outlook add-in hands it over: a person with first and last name.
        /// </summary>
        private static void AddContact(DataAccess data, string firstName, string lastName)
        {
            PersonItem person = data.CreateNewPersonItemObject(firstName + " " + lastName);
            person.FirstName = firstName;
            person.LastName = lastName;
            data.AddInfoObject(person);
        }

        [Fact]
        public void PeopleNameSearchFindsAddedContactDespiteTypos()
        {
            DataAccess data = StartEngine();
            AddContact(data, "Jennifer", "Walsh");
            AddContact(data, "Gregory", "Whitfield");

            List<ClusterItemPersonNameEvaluation> firstNames = new List<ClusterItemPersonNameEvaluation>();
            List<ClusterItemPersonNameEvaluation> lastNames = new List<ClusterItemPersonNameEvaluation>();
            SearchIndexManager.FindSimilarPersonNames("Jenifer Walsch", firstNames, lastNames);

            Assert.Contains(firstNames, n => n.NameFound == "JENNIFER");
            Assert.Contains(lastNames, n => n.NameFound == "WALSH");
        }

        [Fact]
        public void PeopleNameSearchWithoutResultListsIsRefused()
        {
            StartEngine();
            Assert.Throws<Exception>(() => SearchIndexManager.FindSimilarPersonNames("Jennifer", null, null));
        }
    }
}

// The engine's probe of the Outlook add-in when the add-in takes the connection but does not answer (busy or hung). A
// process of its own: the probe's channel factory is shared, and its send timeout is shortened before its first use.
namespace Ralvotro.Tests.OutlookProbe
{
    using System.Net;
    using System.Net.Sockets;
    using System.Reflection;
    using System.ServiceModel;
    using DorneRix.Ralvotro.Engine.SatelliteClients.OfficeClients;

    public class OutlookProbeTests
    {
        [Fact]
        public void ProbeOfAnAddInThatDoesNotAnswerReturnsToItsCaller()
        {
            var factory = (ChannelFactory)typeof(OutlookClientProxy).GetField("outlookPipeFactory", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            factory.Endpoint.Binding.SendTimeout = TimeSpan.FromSeconds(2);
            var addIn = new TcpListener(IPAddress.Loopback, factory.Endpoint.Address.Uri.Port);
            addIn.Start();
            try
            {
                // The add-in accepts the connection and its preamble (net.tcp: up to the end record 0x0C, acknowledged
                // with 0x0B), then leaves the call unanswered
                addIn.BeginAcceptTcpClient(result =>
                {
                    NetworkStream stream = addIn.EndAcceptTcpClient(result).GetStream();
                    int read;
                    do { read = stream.ReadByte(); } while (read != 0x0C && read != -1);
                    stream.WriteByte(0x0B);
                }, null);

                // The callers make this call inside their own catch blocks, so a timeout thrown here left them
                OutlookClientProxy.InitializeOutlookCommunication();
            }
            finally
            {
                addIn.Stop();
            }
        }
    }
}
