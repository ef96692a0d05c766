// The engine, data side: topics, items and relations through EngineManager.InitializeEngine +
// InitializeData and DataAccess as the program calls them; saving and reloading the data files;
// the update check and the activation against the licence-server stand-in (stubs/LicenceServer).
// HOME is a temporary folder (test.sh), so the data files land under it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DorneRix.Ralvotro.Engine;
using DorneRix.Ralvotro.Engine.Data;
using DorneRix.Ralvotro.Engine.ProductManagement;
using DorneRix.Ralvotro.Engine.SearchIndexes;
using DorneRix.Ralvotro.WCFSharedContracts;
using Xunit;

namespace Ralvotro.Tests.Engine
{
    public partial class EngineTests
    {
        /// <summary>
        /// Static, so every test in this partial class shares one lock. The lock makes the check of
        /// engineStarted and the start sequence a single step, so two callers at once cannot both
        /// run InitializeEngine.
        /// </summary>
        private static readonly object engineLock = new object();
        /// <summary>
        /// Set only after both start-up asserts pass. If an assert throws part-way, the flag stays
        /// false and the next caller runs the whole start again.
        /// </summary>
        private static bool engineStarted;

        /// <summary>
        /// Starts the engine once per run as Program.Main and the program's start-up do: the data
        /// folder under the documents folder, then InitializeEngine and InitializeData.
        /// </summary>
        internal static DataAccess StartEngine()
        {
            lock (engineLock)
            {
                if (!engineStarted)
                {
                    // The version and all folder paths are set here, before InitializeEngine and
                    // InitializeData run below.
                    GlobalsAkin.Initialize();
                    GlobalsAkin.ProductVersion = "1.0.0.0";
                    // Built with a backslash, in the Windows form the engine's paths use. With
                    // HOME as MyDocuments this gives a path such as "<HOME>\RalvotroData".
                    GlobalsAkin.AkinDataDirectoryPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + @"\RalvotroData";
                    GlobalsAkin.AkinConfigDirectoryPath = GlobalsAkin.AkinDataDirectoryPath;
                    // The preview cache path is the data folder joined to
                    // PreviewCacheDataFolderName with a backslash.
                    GlobalsAkin.PreviewCacheDataFolderPath = GlobalsAkin.AkinDataDirectoryPath + @"\" + GlobalsAkin.PreviewCacheDataFolderName;
                    // CreateDirectory does nothing if the folder already exists, so a data folder
                    // left by an earlier start is reused as it is.
                    Directory.CreateDirectory(GlobalsAkin.AkinDataDirectoryPath);
                    EngineManager.Instance.InitializeEngine(EngineHostTypes.WindowsApplication, "Ralvotro");
                    DataInitializationResult result = EngineManager.Instance.InitializeData();
                    // The result's messages are joined with "; ", so a start that shuts down early
                    // shows every reason in the failure text.
                    Assert.False(result.ShutDownEarly, string.Join("; ", result.Messages));
                    Assert.True(DataManager.Instance.DataSuccessfullyLoadedIntoMemory);
                    engineStarted = true;
                }
            }
            // Returns the same singleton on every call, whether or not this call started the
            // engine.
            return DataAccess.Instance;
        }

        [Fact]
        public void RenamedScannedFileIsMovedAndOneWhoseFileIsGoneIsRefused()
        {
            // A folder scanned once and not watched (as on a drive that is unplugged later), renamed
            // as the change-name box of the item list sends it
            DataAccess data = StartEngine();
            // The "N" format gives 32 hex digits without dashes, so each run scans a fresh folder.
            // Slashes become backslashes to match the engine's path form.
            string folder = Path.Combine(Path.GetTempPath(), "RenameScan" + Guid.NewGuid().ToString("N")).Replace('/', '\\');
            Directory.CreateDirectory(folder);
            File.WriteAllText(folder + @"\Boat Log.txt", "Sailed at dawn.");
            File.WriteAllText(folder + @"\Crew List.txt", "Ann and Bob.");
            ScanFolderWithContent(folder);
            // The file is deleted only after the scan, so the engine still holds an item for Crew
            // List.txt while its file is gone.
            File.Delete(folder + @"\Crew List.txt");

            InfoObjectRalvotro boat = DataManager.Instance.GetItemBasedOnFilePath(folder + @"\Boat Log.txt", true, false);
            // The new name goes into CurrentValue. The File.Exists check after the update shows
            // the update renamed the file on disk to match.
            boat.CurrentValue = "Ship Log.txt";
            Assert.True(data.UpdateInfoObject(boat, ToDoDeadlineTypes.None, true, false, false, true).Success);
            Assert.True(File.Exists(folder + @"\Ship Log.txt"));

            InfoObjectRalvotro crew = DataManager.Instance.GetItemBasedOnFilePath(folder + @"\Crew List.txt", true, false);
            crew.CurrentValue = "Deck Crew.txt";
            // This update must fail because there is no file to rename. The item has to keep its
            // old FilePath and still be found under that path.
            Assert.False(data.UpdateInfoObject(crew, ToDoDeadlineTypes.None, true, false, false, true).Success);
            Assert.Equal(folder + @"\Crew List.txt", crew.FilePath);
            Assert.NotNull(DataManager.Instance.GetItemBasedOnFilePath(folder + @"\Crew List.txt", true, false));
        }

        private static InfoObjectRalvotro AddTopic(DataAccess data, string name)
        {
            // An id of 0 is used for an object not yet stored. The topic is marked as a root
            // topic.
            InfoObjectRalvotro topic = new InfoObjectRalvotro(0, name, string.Empty, string.Empty, name, InfoObjectTypes.Topic);
            topic.IsRootTopic = true;
            // A root topic carries a Simple relation from itself to itself, with the topic's name
            // as its context path.
            topic.Relations.Add(new RelationMemberOfTopic(0, RelationTypes.Simple, topic, topic, name, false, true, 0));
            // Returns the object that AddInfoObject hands back, not the one built here, so callers
            // work with the engine's copy.
            return data.AddInfoObject(topic).InfoObject;
        }

        private static Item AddItem(DataAccess data, InfoObjectRalvotro topic, string name)
        {
            Item item = new Item(0, name, "", "", InfoObjectTypes.ItemKeyPhrase);
            // The item's context path hangs under its topic's. For example, "Garden Project" and
            // "Buy Seeds" give "Garden Project\Buy Seeds".
            item.ContextPath = topic.ContextPath + @"\" + name;
            item.IsFirstRelation = true;
            // Links the item to the topic through the topic's ContextRelationId, so the item
            // becomes a member of that particular context of the topic.
            item.AddUniqueRelation(new RelationMemberOfTopic(0, RelationTypes.CommonMemberOfTopicRelation, item, topic, item.ContextPath, false, false, topic.ContextRelationId));
            return (Item)data.AddInfoObject(item).InfoObject;
        }

        private static string[] MemberNames(DataAccess data, InfoObjectRalvotro topic)
        {
            InfoObjectRalvotro newTopicInst;
            // The out topic instance is not used. Only the members' CurrentValue names are
            // compared by the tests.
            return data.GetAllMembersOfTopic(topic, false, true, false, out newTopicInst, true).Select(m => m.CurrentValue).ToArray();
        }

        /// <summary>
        /// Saves, then reloads the data files and the saved indexes as a start reads them, and finds the named
        /// object as a search lists it.
        /// </summary>
        private static InfoObjectRalvotro SaveReloadAndFind(DataAccess data, string name)
        {
            // Saving comes first because switching to the default database reads the data files
            // again. Without the save, objects added since the last save would not be there.
            DataManager.Instance.SaveDatabase();
            DataManager.Instance.SwitchActiveDatabase(GlobalsAkin.DefaultUserDatabaseName);
            // The saved search indexes are loaded again too, so the search below runs on what a
            // fresh start would see.
            SearchIndexManager.InitializeSearchIndexes(true, false);
            // First throws if the search finds nothing, so a name missing after the reload fails
            // the test here.
            return data.SearchTopicsAndItemsCombinedResult(name, null, null, false, false, true, false).First().ResultInfoObject;
        }

        [Fact]
        public void TopicWithTwoRelatedItemsListsThemAsMembers()
        {
            DataAccess data = StartEngine();
            InfoObjectRalvotro garden = AddTopic(data, "Garden Project");
            AddItem(data, garden, "Buy Seeds");
            AddItem(data, garden, "Mend Fence");

            // The names are sorted because the test does not rely on the order in which members
            // are returned.
            Assert.Equal(new[] { "Buy Seeds", "Mend Fence" }, MemberNames(data, garden).OrderBy(n => n));
        }

        [Fact]
        public void MovedItemChangesTopicAndDeletedRelationLeavesIt()
        {
            DataAccess data = StartEngine();
            InfoObjectRalvotro kitchen = AddTopic(data, "Kitchen Plans");
            InfoObjectRalvotro attic = AddTopic(data, "Attic Plans");
            Item paint = AddItem(data, kitchen, "Paint Walls");

            // After the move, the item must be gone from the old topic and listed under the new
            // one.
            data.MoveObject(paint, attic, false, true);
            Assert.DoesNotContain("Paint Walls", MemberNames(data, kitchen));
            Assert.Contains("Paint Walls", MemberNames(data, attic));

            // Takes only the relation that points at the attic, so deleting it leaves any other
            // relation of the item alone.
            Relation inAttic = data.GetAllRelationsForObject(paint.InfoObjectId, true).First(r => r.Target.InfoObjectId == attic.InfoObjectId);
            data.DeleteRelation(inAttic, false, true);
            Assert.DoesNotContain("Paint Walls", MemberNames(data, attic));
        }

        [Fact]
        public void SavedTopicsAreThereAfterReloadFromFiles()
        {
            DataAccess data = StartEngine();
            InfoObjectRalvotro travel = AddTopic(data, "Travel Notes");
            AddItem(data, travel, "Book Ferry");

            // The save and reload are done inline here, without rebuilding the indexes, because
            // the topic is looked up by name rather than found by search.
            DataManager.Instance.SaveDatabase();
            DataManager.Instance.SwitchActiveDatabase(GlobalsAkin.DefaultUserDatabaseName);

            InfoObjectRalvotro reloaded = data.GetRootTopicByName("Travel Notes", true);
            Assert.NotNull(reloaded);
            Assert.Equal(new[] { "Book Ferry" }, MemberNames(data, reloaded));
        }

        [Fact]
        public void ItemFoundBySearchAfterReloadIsAssociatedWithATopic()
        {
            // A search result row dropped on a topic after a restart, as the topic tree's drop calls it
            DataAccess data = StartEngine();
            AddItem(data, AddTopic(data, "Porch Repairs"), "Sand Railing");
            AddTopic(data, "Shed Repairs");

            // The found object comes from the reloaded data, not from the instance AddItem
            // returned.
            InfoObjectRalvotro found = SaveReloadAndFind(data, "Sand Railing");
            InfoObjectRalvotro shed = data.GetRootTopicByName("Shed Repairs", true);
            // Validated reports whether the association was accepted. Membership is then checked
            // separately through the shed topic.
            Assert.True(data.AssociateObject(found, shed, false, true, false, true).Validated);
            Assert.Equal(new[] { "Sand Railing" }, MemberNames(data, shed));
        }

        [Fact]
        public void ItemFoundBySearchAfterReloadIsSavedAsTheItemFormSavesIt()
        {
            // The found item's relations are not loaded yet when its update runs
            DataAccess data = StartEngine();
            AddItem(data, AddTopic(data, "Loft Repairs"), "Patch Skylight");

            InfoObjectRalvotro found = SaveReloadAndFind(data, "Patch Skylight");
            // The reload leaves the found item's relations unloaded (see the comment above), and
            // its update must still succeed.
            Assert.True(data.UpdateInfoObject(found, ToDoDeadlineTypes.None, false, false, false, true).Success);
        }

        [Fact]
        public void AncestorsOfAnItemAfterReloadAreReturned()
        {
            // The parent topic's relations are not loaded yet when the walk reaches it
            DataAccess data = StartEngine();
            AddItem(data, AddTopic(data, "Cellar Shelves"), "Stack Crates");

            // As the relations compare form passes it: the object in one context, with that relation
            InfoObjectRalvotro found = SaveReloadAndFind(data, "Stack Crates");
            // Uses the first stored relation to give the object a single context, as the form
            // passes it.
            Relation rel = data.GetAllRelationsForObject(found.InfoObjectId, true).First();
            found.Relations = new List<Relation> { rel };
            found.ContextPath = rel.ContextPath;
            // The walk runs on a pool thread with a 30-second limit, so a walk that never returns
            // fails the test instead of hanging the run.
            Task<ICollection<InfoObjectRalvotro>> walk = Task.Run(() => data.GetAncestorsOfObject(found));
            Assert.True(walk.Wait(TimeSpan.FromSeconds(30)));
            Assert.Equal(new[] { "Cellar Shelves" }, walk.Result.Select(a => a.CurrentValue));
        }

        [Fact]
        public void SecondItemOfANameEndingInOneKeepsTheNameAndGetsANumber()
        {
            // The second item's file name is made unique with a counter
            DataAccess data = StartEngine();
            // Both items below use the same name under the same topic, so their file names
            // collide.
            InfoObjectRalvotro office = AddTopic(data, "Office Moves");
            AddItem(data, office, "Room 101");
            Item second = AddItem(data, office, "Room 101");

            // The counter is added after a space, keeping "101" intact. The second "Room 101" is
            // stored as "Room 101 2.AKN".
            Assert.EndsWith(@"\Room 101 2.AKN", second.FilePath);
        }

        [Fact]
        public void EmailPreviewShowsBracesOfTheSubject()
        {
            // The preview that the item form shows, after a restart, while Outlook cannot give the body
            DataAccess data = StartEngine();
            // Braces in the subject are RTF group marks, so the preview has to carry them as text
            // and not as groups.
            EmailItemAkin email = new EmailItemAkin(0, "Budget {Q3} review", "", "", "ENTRY-Q3-REVIEW");
            email.Subject = "Budget {Q3} review";
            email.FromName = "Ann";
            email.To = "Bob";
            email.SentOn = new DateTime(2026, 3, 2);
            Item added = (Item)data.AddInfoObject(email).InfoObject;
            DataManager.Instance.SaveDatabase();
            DataManager.Instance.SwitchActiveDatabase(GlobalsAkin.DefaultUserDatabaseName);

            Item stored = data.GetItemById(added.InfoObjectId, 0, true);
            using (RichTextBox box = new RichTextBox())
            {
                // The stored preview is closed with a paragraph end and a closing brace before
                // RichTextBox parses it as RTF.
                box.Rtf = stored.ObjPreview + "\\par\r\n}";
                Assert.Contains("[Subject: Budget {Q3} review]", box.Text);
            }
        }

        [Fact]
        public void UpdateCheckReportsNoUpdateThenAnUpdateFromTheServer()
        {
            StartEngine();
            // The licence-server stub listens on port 8765 and is stopped when the using block
            // ends.
            using (LicenceServer.LicenceServer server = LicenceServer.LicenceServer.Start(8765))
            {
                Assert.Equal(UpdateStatusResultTypes.NoUpdateAvailable, CheckForUpdates());
                server.ApplicationVersion = "9.0.0.0";
                Assert.Equal(UpdateStatusResultTypes.UpdateAvailable, CheckForUpdates());
            }
        }

        private static UpdateStatusResultTypes CheckForUpdates()
        {
            // Nullable, so it stays null until the callback runs. The callback sets it before
            // signalling done.
            UpdateStatusResultTypes? reported = null;
            ManualResetEvent done = new ManualResetEvent(false);
            // As the program's host does, a window is made on the check's pool thread.
            ProductUpdate.NotifyHostProductUpdateStatusCallback = (block, result, version) => { new Form().Dispose(); reported = result; done.Set(); };
            // The previous check frees updateProcessing only after it has notified the host.
            Assert.True(SpinWait.SpinUntil(() => !ProductUpdate.updateProcessing, TimeSpan.FromSeconds(10)));
            // Started only after the previous check has finished, so the callback above receives
            // this check's result.
            ProductUpdate.CheckForUpdates(false, true);
            Assert.True(done.WaitOne(TimeSpan.FromSeconds(60)));
            // Value is read only after done was signalled, and the callback sets reported before
            // it signals.
            return reported.Value;
        }

        [Fact]
        public void ActivationRefusedByTheServerLeavesTheProductUnactivated()
        {
            StartEngine();
            using (LicenceServer.LicenceServer server = LicenceServer.LicenceServer.Start(8765))
            {
                // Replaces the key prompt with an immediate OK and a fixed key, so no dialog
                // appears during activation.
                ProductActivation.PromptUserForActivationKeyCallback = upgrade => new ActivateKeyPromptResult { DiagResult = DialogResult.OK, ActivationKey = "TEST-KEY" };

                Assert.False(ProductActivation.Instance.StartActivationKeyRegistration(false));
                // The stub counted exactly one refused request, so the key was sent to it once.
                Assert.Equal(1, server.ActivationRequestsRefused);
                // Both the stored status and the engine's flag must still show the product as not
                // activated after the refusal.
                Assert.Equal(ActivationStatus.NotActivated, ProductActivation.CheckActivationStatus());
                Assert.False(EngineManager.Instance.Activated);
            }
        }

        [Fact]
        public void ActivationAfterSeveralUpdateChecksIsRefusedAtOnce()
        {
            StartEngine();
            using (LicenceServer.LicenceServer server = LicenceServer.LicenceServer.Start(8765))
            {
                // Five update checks run first, each pinging the stub once (see the count of 5
                // below).
                for (int i = 0; i < 5; i++)
                {
                    Assert.Equal(UpdateStatusResultTypes.NoUpdateAvailable, CheckForUpdates());
                }
                ProductActivation.PromptUserForActivationKeyCallback = upgrade => new ActivateKeyPromptResult { DiagResult = DialogResult.OK, ActivationKey = "MADE-UP-KEY" };
                Stopwatch watch = Stopwatch.StartNew();

                Assert.False(ProductActivation.Instance.StartActivationKeyRegistration(false));
                // The refusal must come back within 10 seconds of starting the registration.
                Assert.InRange(watch.Elapsed.TotalSeconds, 0, 10);
                Assert.Equal(5, server.PingsAnswered);
                Assert.Equal(1, server.ActivationRequestsRefused);
            }
        }

        [Fact]
        public void ItemLookupWithoutPathOrEntryIdIsRefused()
        {
            StartEngine();
            // With neither a path nor an entry id there is nothing to look the item up by.
            // Assert.Throws requires exactly ArgumentNullException, not a subclass.
            Assert.Throws<ArgumentNullException>(() => DataManager.Instance.GetAkinItem(null, null, true));
        }

        [Fact]
        public void ItemReReadByItsIdIsFoundWhenThePathTheTreeHoldsIsGone()
        {
            // As the topic tree re-reads a clicked item: its id, with the file path the node held before a rename
            DataAccess data = StartEngine();
            Item burners = AddItem(data, AddTopic(data, "Stove Repairs"), "Clean Burners");

            // The path passed is one that no stored item has, so the object can only be found
            // through its id.
            InfoObjectRalvotro found = data.GetObjectByKeyOrId(burners.InfoObjectId, @"C:\Notes\Old Burners.AKN", burners.ContextRelationId, false, true);
            // The null-conditional makes a failed lookup fail this assert instead of throwing
            // NullReferenceException.
            Assert.Equal("Clean Burners", found?.CurrentValue);
        }
    }
}
