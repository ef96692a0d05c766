/*
 * Tests of the shared controls in DorneRix.Ralvotro.CommonOperationsAndControls, used the way the main
 * window does: search responses to results, the items list's sorting, the items menu's associate with an open item,
 * the associate hover's drop as a move, the item form's suggestion association over two saves, the person detail control's save, the item type column, the phone and address kinds,
 * a new address's country name, and the empty rename request;
 * and the mouse as Mono delivers it: right-button clicks on the items list, the global mouse-up after a
 * press off the topics, the topics menu's New Topic box; a pointer move after a drop has refilled the items list and a key
 * read as Alt+key after the topics menu closed from its New Topic box, the item menu's Open File Location with nothing to
 * open the folder, the preview's View More on a file that is gone, and the item menu's Change Name box's refused name and Copy Item
 * Info with no row selected; a row flung out of the items list;
 * a press after the items list was refilled, and a click outside the item menu after its Change Name box refused a name;
 * a root topic without sub-topics double-clicked in the topics tree; the Context Viewer's find box, and its Return on a blank box and close right after typing, and its suggestions popup at close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DorneRix.Ralvotro.CommonOperationsAndControls;
using DorneRix.Ralvotro.CommonOperationsAndControls.Formatting;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.WCFSharedContracts;
using Xunit;

namespace Ralvotro.Tests.Controls
{
    public class ControlsTests
    {
        // People added on top of the name results keep the results that were there.
        [Fact]
        public void PeopleAddedOnTopOfTheResultsKeepEveryResultThatWasListed()
        {
            var data = new FakeDataAccess();
            var list = new ItemsListControl(data.Instance, null, false, false, null, false, null, null, false);
            using (Show(list))
            {
                Func<uint, string, InfoObjectRalvotro> person = (id, name) => new PersonItem(id, name) { HasDeserializedRelations = true };
                list.ShowSearchResultItems(new List<InfoObjectSearchCompareResult> { new InfoObjectSearchCompareResult(NewItem(1, "Seed Order", 0), 0.9),
                    new InfoObjectSearchCompareResult(person(2, "Ann Lee"), 0.8), new InfoObjectSearchCompareResult(NewItem(3, "Bean Rows", 0), 0.7),
                    new InfoObjectSearchCompareResult(person(4, "Tom Hill"), 0.6) }, "seed", true, true, 0);

                list.AddPeopleToTopOfSearchResultItems(new List<InfoObjectSearchCompareResult> { new InfoObjectSearchCompareResult(person(5, "Eve Moss"), 0.5) }, true);

                Assert.Equal(new[] { "Ann Lee", "Bean Rows", "Eve Moss", "Seed Order", "Tom Hill" }, Names(list.lstItems).OrderBy(n => n));
            }
        }

        // A new person typed as "Last, First" in the people list's New Person box.
        [Fact]
        public void NewPersonTypedAsLastCommaFirstGetsItsFirstAndLastName()
        {
            var data = new FakeDataAccess();
            data.Answers["CreateNewPersonItemObject"] = args => new PersonItem(0, (string)args[0]);
            var list = new ItemsListControl(data.Instance, null, false, false, null, false, null, null, false);
            using (Show(list))
            {
                PersonItem added = DorneRix.Ralvotro.CommonOperationsAndControls.ContextMenus.ContextMenuPeopleOrgs.AddNewPerson("Lee, Ann", list, data.Instance);

                Assert.Equal("Ann", added.FirstName);
                Assert.Equal("Lee", added.LastName);
            }
        }

        // An item result that holds two of the search's keywords is listed once.
        [Fact]
        public void ResultHoldingTwoSearchKeywordsIsRankedOnce()
        {
            var garden = NewItem(1, "Garden Plan", 0);
            garden.KeyWords = "garden, seeds";
            var other = new InfoObjectSearchCompareResult(NewItem(2, "Tax Return", 0), 0.5);

            var ranked = GlobalFormOperations.AdjustItemPositionBasedOnRelevantKeywords(new List<InfoObjectSearchCompareResult> { other, new InfoObjectSearchCompareResult(garden, 0.4) }, new List<string> { "GARDEN", "SEEDS" }, null);

            Assert.Equal(new[] { "Garden Plan", "Tax Return" }, ranked.Select(r => r.ResultInfoObject.CurrentValue));
        }

        static Item NewItem(uint id, string name, int daysOld)
        {
            return new Item(id, name, string.Empty, string.Empty, InfoObjectTypes.Item) { ModifiedDateTime = DateTime.Today.AddDays(-daysOld), HasDeserializedRelations = true };
        }

        // Mono leaves the menus' text boxes undisposed, and their finalizers throw in GDI+ at the test domain's unload
        class ShownForm : Form
        {
            protected override void Dispose(bool disposing)
            {
                GlobalFormOperations.KeepMenuBoxesFromFinalizer();
                base.Dispose(disposing);
            }
        }

        static Form Show(Control control)
        {
            var form = new ShownForm { Width = 600, Height = 400 };
            control.Dock = DockStyle.Fill;
            form.Controls.Add(control);
            form.Show();
            Application.DoEvents();
            return form;
        }

        static string[] Names(ListView list)
        {
            return list.Items.Cast<ListViewItem>().Select(row => ((InfoObjectRalvotro)row.Tag).CurrentValue).ToArray();
        }

        static void Raise(Control control, string method, EventArgs e)
        {
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
        }

        static TopicsItemsSplitPanelControl NewPane(FakeDataAccess data)
        {
            return FactoryFormsAndControls.CreateTopicsItemsSplitPanelControl("Pane", new System.Drawing.Rectangle(0, 0, 500, 300), null, 200,
                null, null, null, false, () => new List<InfoObjectRalvotro>(), data.Instance, false, null, "Items");
        }

        static DorneRix.Ralvotro.CommonOperationsAndControls.ContextMenus.ContextMenusTopicsAndItemsControl Menus(TopicsItemsSplitPanelControl pane)
        {
            return pane.Controls.OfType<DorneRix.Ralvotro.CommonOperationsAndControls.ContextMenus.ContextMenusTopicsAndItemsControl>().Single();
        }

        [Fact]
        public void SearchResponsesBecomeResultsInClusterOrder()
        {
            var data = new FakeDataAccess();
            data.Answers["GetItemsBasedOnIdList"] = args => ((ICollection<uint>)args[0]).Select(id => NewItem(id, "Item " + id, 0)).ToList();
            var cluster = new ClusterItemGenericEvaluation(GlobalsAkin.InfoTypesMap) { InstanceIdsOfTextualValue = new List<uint> { 7, 3 } };
            cluster.CompareResult = new GenericStringCompareResult { Similarity = 0.9 };
            var responses = new List<SearchResultGeneric> { new SearchResultGeneric(), new SearchResultGeneric { ResultItems = new List<ClusterItemGenericEvaluation> { cluster } } };

            var results = GlobalFormOperations.GetInfoObjectSearchResultsFromSearchResponses(responses, false, true, data.Instance, false).ToList();

            Assert.Equal(new uint[] { 7, 3 }, results.Select(r => r.ResultInfoObject.InfoObjectId).ToArray());
            Assert.All(results, r => Assert.Equal(0.9, r.SimilarityScore));
        }

        [Fact]
        public void ItemsListSortsByNameAndByDate()
        {
            var data = new FakeDataAccess();
            var list = new ItemsListControl(data.Instance, null, false, false, null, false, null, null, false);
            using (Show(list))
            {
                list.ShowItems(new List<InfoObjectRalvotro> { NewItem(1, "Beta", 1), NewItem(2, "Alpha", 3), NewItem(3, "Gamma", 2) }, true, false, true);

                list.SortListByNameAsc();
                Assert.Equal(new[] { "Alpha", "Beta", "Gamma" }, Names(list.lstItems));

                list.SortListByModifiedDateDesc();
                Assert.Equal(new[] { "Beta", "Gamma", "Alpha" }, Names(list.lstItems));
            }
        }

        [Fact]
        public void ItemsMenuAssociatesSelectedItemWithAnOpenItem()
        {
            var data = new FakeDataAccess();
            var openItem = NewItem(9, "Open Document", 0);
            var pane = FactoryFormsAndControls.CreateTopicsItemsSplitPanelControl("Pane", new System.Drawing.Rectangle(0, 0, 500, 300), null, 200,
                null, null, null, false, () => new List<InfoObjectRalvotro> { openItem }, data.Instance, false, null, "Items");
            using (Show(pane))
            {
                var selected = NewItem(1, "Notes.txt", 0);
                pane.ItemsControl.ShowItems(new List<InfoObjectRalvotro> { selected }, true, false, true);
                pane.ItemsControl.lstItems.Items[0].Selected = true;
                var menus = pane.Controls.OfType<DorneRix.Ralvotro.CommonOperationsAndControls.ContextMenus.ContextMenusTopicsAndItemsControl>().Single();
                Func<string, object> member = name => menus.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menus);

                menus.GetType().GetMethod("contextMenuItems_Opened", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(menus, new object[] { menus.contextMenuItems, EventArgs.Empty });
                ((ToolStripComboBox)member("toolStripCmbAssociateOpenItems")).SelectedIndex = 1;

                var association = data.Calls.Single(c => c.Key == "AssociateObject").Value;
                Assert.Same(selected, association[0]);
                Assert.Same(openItem, association[1]);
                Assert.Equal(false, association[2]);   // associate, not move
            }
        }

        [Fact]
        public void AssociateHoverDropChosenAsMoveMovesTheItem()
        {
            var data = new FakeDataAccess();
            data.Answers["AssociateObject"] = args => new AssociateMoveObjectResult { Validated = true };
            var hover = new AssociateHoverControl(data.Instance, "Associate", new System.Drawing.Size(120, 30));
            using (Show(hover))
            {
                var target = new InfoObjectRalvotro(2, "Target", "", "", "Target", InfoObjectTypes.Topic) { ContextRelationId = 5 };
                var dropped = NewItem(1, "Notes.txt", 0);
                hover.ObjectMouseIsDraggingOver = target;
                var answerMove = new Timer { Interval = 50 };   // the user picks Move in the dialog
                answerMove.Tick += (s, e) =>
                {
                    var dialog = Application.OpenForms.OfType<AssociateMoveDialog>().FirstOrDefault();
                    if (dialog == null) return;
                    answerMove.Stop();
                    ((Button)typeof(AssociateMoveDialog).GetField("btnMove", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog)).PerformClick();
                };
                answerMove.Start();

                typeof(AssociateHoverControl).GetMethod("lblAssociateAll_DragDrop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(hover,
                    new object[] { hover, new DragEventArgs(new DataObject(new List<InfoObjectRalvotro> { dropped }), 0, 0, 0, DragDropEffects.Move, DragDropEffects.Move) });

                var move = data.Calls.Single(c => c.Key == "AssociateObject").Value;
                Assert.Same(dropped, move[0]);
                Assert.Same(target, move[1]);
                Assert.Equal(true, move[2]);   // doMove
            }
        }

        // A suggestion associated with a new item is written once, though the item is saved and then saved and closed.
        [Fact]
        public void SuggestionAssociatedWithANewItemIsWrittenOnceOverSaveThenSaveAndClose()
        {
            var data = new FakeDataAccess();
            data.Answers["AddInfoObject"] = args => { ((InfoObjectRalvotro)args[0]).InfoObjectId = 9; return new AddInfoObjectResult { InfoObject = (InfoObjectRalvotro)args[0], WasAdded = true }; };
            var form = new GenericItemForm(null, null, null, data.Instance, null, null, false);
            form.Show();
            using (form)
            {
                Application.DoEvents();
                form.txtTitle.Text = "Seed List";
                // The user drags the item's associate label onto a local suggestion and picks Associate
                typeof(GenericItemForm).GetMethod("AssociateControlDragStartHandler", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);
                var label = (AssociateLabelControl)typeof(GenericItemForm).GetField("associateLabelControl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                var hover = ((ItemsListControl)typeof(GenericItemForm).GetField("localSuggestionsControl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).AssociateHoverControl;
                var suggestion = NewItem(4, "Seed Catalog", 0);
                suggestion.ContextRelationId = 5;
                hover.ObjectMouseIsDraggingOver = suggestion;
                AnswerAssociateMoveDialog("btnAssociate");
                typeof(AssociateHoverControl).GetMethod("lblAssociateAll_DragDrop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(hover,
                    new object[] { hover, new DragEventArgs(new DataObject(label.ObjectsRepresentedByLabel.ToList()), 0, 0, 0, DragDropEffects.Move, DragDropEffects.Move) });

                foreach (var button in new[] { "btnSave", "btnSaveAndClose" })
                    ((Button)typeof(GenericItemForm).GetField(button, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).PerformClick();

                var association = data.Calls.Where(c => c.Key == "AssociateObject").Select(c => c.Value).Single();
                Assert.Equal(9u, ((InfoObjectRalvotro)association[0]).InfoObjectId);
                Assert.Same(suggestion, association[1]);
            }
        }

        static void AnswerAssociateMoveDialog(string button)
        {
            var answer = new Timer { Interval = 50 };
            answer.Tick += (s, e) =>
            {
                var dialog = Application.OpenForms.OfType<AssociateMoveDialog>().FirstOrDefault();
                if (dialog == null) return;
                answer.Stop();
                ((Button)typeof(AssociateMoveDialog).GetField(button, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog)).PerformClick();
            };
            answer.Start();
        }

        [Fact]
        public void PersonDetailsSavesAnEditedName()
        {
            var data = new FakeDataAccess();
            var refreshed = new List<InfoObjectRalvotro>();
            var details = new PersonDetailsControl(data.Instance, refreshed.Add);
            using (Show(details))
            {
                var person = new PersonItem(5, "Ann Lee") { FirstName = "Ann", LastName = "Lee" };
                details.ShowDetailForInfoObject(person, false);
                var firstName = details.txtFirstName;
                firstName.Text = "anna";
                typeof(PersonDetailsControl).GetMethod("txtTextBoxGeneric_KeyDown", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(details, new object[] { firstName, new KeyEventArgs(Keys.Return) });

                var update = data.Calls.Single(c => c.Key == "UpdateInfoObject").Value;
                Assert.Same(person, update[0]);
                Assert.Equal("Anna", person.FirstName);
                Assert.Contains("Anna", person.CurrentValue);
                Assert.Same(person, refreshed.Single());
            }
        }

        [Fact]
        public void DataFormatterAddsTheItemTypeColumn()
        {
            var item = NewItem(1, "Report.docx", 0);
            item.FileExtension = ".docx";
            var row = new ListViewItem(item.CurrentValue);

            DataFormatter.ListViewItemTypeFormat(item, row);

            Assert.Equal(GlobalFormOperations.GetItemTypeByExtension(".docx"), row.SubItems[1].Text);
            Assert.False(string.IsNullOrEmpty(row.SubItems[1].Text));
        }

        [Fact]
        public void PhoneNumbersAndAddressesGetTheirKindAsType()
        {
            var phone = new PhoneNumberItem(3, "555-1234") { TypeWithinContextCode = (int)PhoneNumberTypes.PhoneMobile, StatusWithinContextCode = (int)StatusOfRecord.Current };
            var address = new LocationItem(4, "1 Main St") { TypeWithinContextCode = (int)LocationTypes.Home, StatusWithinContextCode = (int)StatusOfRecord.Previous };

            Assert.Equal("Mobile", GlobalFormOperations.GetItemType(phone));
            Assert.Equal("PrevHome", GlobalFormOperations.GetItemType(address));
        }

        // A new address typed with a country's full name keeps it as the country's name, as an edited address does.
        [Fact]
        public void NewAddressTypedWithACountryNameStoresItAsTheName()
        {
            var data = new FakeDataAccess();
            var person = new PersonItem(3, "Ann Lee");
            var addresses = new InfoObjectRalvotro(6, "Addresses", "", "", @"Ann Lee\ContactInfo\Addresses", InfoObjectTypes.Topic);
            data.Answers["CreateNewLocationItem"] = args =>
            {
                var location = new LocationItem(0, (string)args[0]);
                location.Relations.Add(new RelationMemberOfTopic(0, RelationTypes.MemberOf, location, addresses, addresses.ContextPath + "\\" + args[0], false, false, 0));
                location.Relations.Add(new RelationMemberOfTopic(0, RelationTypes.MemberOf, location, person, "Ann Lee\\" + args[0], false, false, 0));
                return location;
            };
            var list = new ItemsListControl(data.Instance, null, false, false, null, false, null, null, false);
            using (Show(list))
            using (var form = new LocationDetailsForm(data.Instance, null, person, list))
            {
                form.Show();
                form.txtLocationName.Text = "Home";
                form.txtCountry.Text = "Canada";
                ((Button)typeof(LocationDetailsForm).GetField("btnSave", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).PerformClick();

                var added = (LocationItem)data.Calls.Single(c => c.Key == "AddInfoObject").Value[0];
                Assert.Equal("Canada", added.CountryName);
                Assert.Equal(string.Empty, added.CountryCode);
            }
        }

        [Fact]
        public void EmptyRenameRequestTouchesNothing()
        {
            var data = new FakeDataAccess();

            var result = GlobalFormOperations.RenameFilesToCommonName(new List<InfoObjectRalvotro> { NewItem(1, "a.txt", 0) }, "", true, "", data.Instance,
                new ProgressOfProcess(), "", "");

            Assert.True(result.Succeeded);
            Assert.Empty(data.Calls);
        }
        [Fact]
        public void RightClickOnAnItemRowKeepsTheItemMenuOpenAndOffARowDoesNothing()
        {
            var data = new FakeDataAccess();
            var pane = NewPane(data);
            using (Show(pane))
            {
                var item = NewItem(1, "Budget.txt", 0);
                item.ContextPath = @"\Budget.txt";
                item.HasDeserializedRelations = true;
                var list = pane.ItemsControl.lstItems;
                pane.ItemsControl.ShowItems(new List<InfoObjectRalvotro> { item }, true, false, true);
                list.Items[0].Selected = true;
                var row = list.Items[0].Bounds;
                // Mono: the right mouse-up opens the menu, then raises MouseClick (a preview opened now would close the menu)
                Menus(pane).contextMenuItems.Show(list, row.Location);
                Raise(list, "OnMouseClick", new MouseEventArgs(MouseButtons.Right, 1, row.X + 5, row.Y + 5, 0));
                Application.DoEvents();
                Assert.True(Menus(pane).contextMenuItems.Visible);
                Assert.True(GlobalFormOperations.ActivePreviewHoverForm == null || GlobalFormOperations.ActivePreviewHoverForm.IsDisposed);
                Menus(pane).contextMenuItems.Close();
                // Mono also raises it where the press left the row: nothing happens (no NullReferenceException)
                Raise(list, "OnMouseClick", new MouseEventArgs(MouseButtons.Right, 1, row.X + 5, row.Bottom + 150, 0));
                Raise(list, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, row.X + 5, row.Bottom + 150, 0));
            }
        }

        [Fact]
        public void PointerMoveAndPressAfterTheRowsAreReplacedUnderAPressOnRowThreeKeepTheList()
        {
            var pane = NewPane(new FakeDataAccess());
            using (Show(pane))
            {
                var list = pane.ItemsControl.lstItems;
                pane.ItemsControl.ShowItems(new List<InfoObjectRalvotro> { NewItem(1, "A.txt", 0), NewItem(2, "B.txt", 0), NewItem(3, "C.txt", 0) }, true, false, true);
                var row = list.Items[2].Bounds;
                // Mono: the rows take the mouse in a child of the list; a press on row 3 starts a drag, whose drop (Associate) shows a
                // topic's one item while the press's mouse move is still running; that move then goes on, as a move with the button down
                var rows = (Control)typeof(ListView).GetField("item_control", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(list);
                Raise(rows, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, list.Columns[0].Width + 10, row.Y + 3, 0));
                pane.ItemsControl.ShowItems(new List<InfoObjectRalvotro> { NewItem(4, "D.txt", 0) }, true, false, true);
                Raise(rows, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, list.Columns[0].Width + 10, row.Y - 40, 0));
                // The next press lands below the one row (it focused the pressed row at its old place, past the rows)
                Raise(rows, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, list.Columns[0].Width + 10, row.Y + 3, 0));

                Assert.Equal(new[] { "D.txt" }, Names(list));
            }
        }

        [DllImport("libX11")]
        static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11")]
        static extern int XSendEvent(IntPtr display, IntPtr window, bool propagate, long eventMask, int[] sentEvent);
        [DllImport("libX11")]
        static extern int XFlush(IntPtr display);

        [Fact]
        public void RowFlungRightOutOfTheItemsListOpensAWorkSurfaceWithIt()
        {
            var data = new FakeDataAccess();
            var pane = NewPane(data);
            using (var form = Show(pane))
            {
                pane.ItemsControl.ShowItems(new List<InfoObjectRalvotro> { NewItem(1, "A.txt", 0) }, true, false, true);
                var list = pane.ItemsControl.lstItems;
                var rows = (Control)typeof(ListView).GetField("item_control", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(list);
                var at = new System.Drawing.Point(list.Columns[0].Width + 10, list.Items[0].Bounds.Y + 3);
                GlobalMouseHandler.Instance.InitializeGlobalMouseHandler(data.Instance, null, null, () => new List<InfoObjectRalvotro>(), false, true, form);
                // A Context Viewer that an earlier test opened (its load moves it) would have this release taken as the end of its move
                GlobalMouseHandler.Instance.FormWasMoved = false;
                try
                {
                    // Mono: the press reaches the message filter, then the rows; a quick move right, out of the window, starts
                    // the list's DoDragDrop, whose drag loop takes the release (the message filter never sees it)
                    Cursor.Position = rows.PointToScreen(at);
                    var press = Message.Create(rows.Handle, 0x0201, (IntPtr)1, IntPtr.Zero);
                    Application.FilterMessage(ref press);
                    Raise(rows, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, at.X, at.Y, 0));
                    var off = form.PointToScreen(new System.Drawing.Point(form.Width + 200, at.Y));
                    Cursor.Position = off;
                    // The release as X delivers it, queued before the drag loop reads it: an XButtonEvent (ButtonRelease of
                    // button 1, held until then) on the rows' window, at the pointer off the window
                    var release = new int[48];
                    release[0] = 5;
                    release[8] = (int)rows.Handle;
                    release[18] = off.X; release[19] = off.Y; release[20] = 0x100; release[21] = 1; release[22] = 1;
                    IntPtr display = XOpenDisplay(IntPtr.Zero);
                    XSendEvent(display, rows.Handle, false, 8, release);
                    XFlush(display);
                    Raise(rows, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, at.X + 200, at.Y, 0));

                    Assert.Contains(Application.OpenForms.OfType<StickySurfaceForm>(), s => Names(s.GetItemsListControl().lstItems).Contains("A.txt"));
                }
                finally
                {
                    GlobalMouseHandler.Instance.ShutdownGlobalMouseHandler();
                    GlobalMouseKeyboardHooker.UnhookFromGlobalMouseEvents();
                    Application.OpenForms.OfType<StickySurfaceForm>().ToList().ForEach(s => s.Close());
                }
            }
        }

        [Fact]
        public void MouseUpAfterAPressOffTheTopicsIsNoFling()
        {
            var data = new FakeDataAccess();
            var topic = new InfoObjectRalvotro(2, "Garden", "", "", "Garden", InfoObjectTypes.Topic) { ContextRelationId = 5, ContextPath = "Garden" };
            data.Answers["GetObjectByKeyOrId"] = args => topic;
            data.Answers["GetAllMembersOfTopic"] = args => new List<InfoObjectRalvotro>();
            var pane = NewPane(data);
            using (Show(pane))
            {
                var tree = pane.TopicControl.GetTreeViewTopics();
                tree.Nodes.Add(new TreeNode("Garden") { Tag = topic });
                var node = tree.Nodes[0].Bounds;
                var up = typeof(GlobalMouseHandler).GetMethod("HookManager_MouseUp", BindingFlags.NonPublic | BindingFlags.Instance);
                // In the order the message filter raises them: a press on the node, its release, then a right press off
                // the nodes (the tree's MouseDown clears the clicked objects) and its release
                Raise(tree, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, node.X + 2, node.Y + 2, 0));
                up.Invoke(GlobalMouseHandler.Instance, new object[] { null, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) });
                Raise(tree, "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, node.X + 2, node.Bottom + 100, 0));
                up.Invoke(GlobalMouseHandler.Instance, new object[] { null, new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0) });

                Assert.Null(FlingControlManager.GetActiveFlingControlSource());
            }
        }

        [Fact]
        public void TopicsMenuStaysOpenWithItsNewTopicBox()
        {
            var data = new FakeDataAccess();
            data.Answers["AddInfoObject"] = args => new AddInfoObjectResult { InfoObject = (InfoObjectRalvotro)args[0], WasAdded = true };
            data.Answers["GetAllMembersOfTopic"] = args => new List<InfoObjectRalvotro>();
            var pane = NewPane(data);
            using (Show(pane))
            {
                var menu = Menus(pane).contextMenuTopics;
                menu.Show(pane.TopicControl.GetTreeViewTopics(), new System.Drawing.Point(20, 20));
                Application.DoEvents();
                var box = menu.Items.OfType<ToolStripTextBox>().Single(b => b.Name == "newTopicToolStripMenuItem");
                Assert.True(menu.Visible);
                Assert.True(box.Available);
                // Mono: the box's own MouseEnter (which focuses it for typing) comes only through the hosted text box
                Raise(box.TextBox, "OnMouseEnter", EventArgs.Empty);
                Assert.Equal(string.Empty, box.Text);
                // Mono: Return goes to the open menu, which clicks the focused box (closing itself first): the topic typed is made
                box.TextBox.AppendText("Garden");
                box.Select();
                typeof(ToolStripItem).GetMethod("ProcessDialogKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { Keys.Return });
                Assert.True(menu.Visible);
                Assert.Equal("Garden", pane.TopicControl.GetTreeViewTopics().Nodes[0].Text);
                // The box keeps the focus, so the next name typed goes into it and Return makes that topic too (under Mono it went nowhere)
                Assert.True(box.Focused);
                box.TextBox.AppendText("Tools");
                box.Select();
                typeof(ToolStripItem).GetMethod("ProcessDialogKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { Keys.Return });
                Assert.Equal(new[] { "Garden", "Tools" }, data.Calls.Where(c => c.Key == "AddInfoObject").Select(c => ((InfoObjectRalvotro)c.Value[0]).CurrentValue));
                menu.Close();
            }
        }

        /// <summary>The item menu opened on the one row that shows the item, selected as the right press selects it.</summary>
        static ContextMenuStrip OpenItemMenuOnItsRow(TopicsItemsSplitPanelControl pane, Item item)
        {
            var list = pane.ItemsControl.lstItems;
            pane.ItemsControl.ShowItems(new List<InfoObjectRalvotro> { item }, true, false, true);
            list.Items[0].Selected = true;
            Menus(pane).contextMenuItems.Show(list, list.Items[0].Bounds.Location);
            Application.DoEvents();
            return Menus(pane).contextMenuItems;
        }

        /// <summary>A pane whose data access answers for one item, Report.txt.</summary>
        static TopicsItemsSplitPanelControl NewPaneOnReportItem(out Item item)
        {
            var data = new FakeDataAccess();
            var report = item = NewItem(1, "Report.txt", 0);
            data.Answers["GetItemById"] = args => report;
            return NewPane(data);
        }

        /// <summary>The pointer rests on the item menu's Change Name (its sub-menu opens with the keyboard hold, its box gets the focus), and the name is emptied.</summary>
        static ToolStripTextBox EmptyChangeNameBox(ContextMenuStrip menu)
        {
            var changeName = menu.Items.OfType<ToolStripMenuItem>().Single(i => i.Name == "changeNameToolStripMenuItem1");
            changeName.ShowDropDown();
            typeof(ToolStripItem).GetMethod("OnMouseEnter", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(changeName, new object[] { EventArgs.Empty });
            var box = changeName.DropDownItems.OfType<ToolStripTextBox>().Single();
            box.Text = string.Empty;
            return box;
        }

        [Fact]
        public void OpenFileLocationThatNothingCanOpenSaysSoAndTheProgramGoesOn()
        {
            var data = new FakeDataAccess();
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ControlsTestsLocation");
            System.IO.Directory.CreateDirectory(folder);
            System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "Report.txt"), "report");
            var item = NewItem(1, "Report.txt", 0);
            item.IsScannedFile = true;
            item.FilePath = System.IO.Path.Combine(folder, "Report.txt").Replace('/', '\\');   // the \ form the scan stores
            data.Answers["GetItemById"] = args => item;
            var pane = NewPane(data);
            using (Show(pane))
            {
                OpenItemMenuOnItsRow(pane, item);
                string told = null;
                var closeMessage = new Timer { Interval = 50 };   // the user closes the message
                closeMessage.Tick += (s, e) =>
                {
                    var shown = Application.OpenForms.OfType<UserMessage>().FirstOrDefault();
                    if (shown == null) return;
                    closeMessage.Stop();
                    told = shown.Message;
                    shown.Close();
                };
                closeMessage.Start();
                // Mono finds no explorer.exe (an uncaught Win32Exception closed the program), and its shell start opens no folder
                Menus(pane).contextMenuItems.Items.OfType<ToolStripMenuItem>().Single(i => i.Name == "openFileLocationToolStripMenuItem").PerformClick();

                Assert.Equal("Ralvotro could not open " + folder.Replace('/', '\\') + ".", told);
            }
        }

        [Fact]
        public void ViewMoreOnAScannedFileThatIsGoneSaysSoAndTheProgramGoesOn()
        {
            var item = NewItem(1, "Gone.txt", 0);
            item.IsScannedFile = true;
            item.FileExtension = "TXT";
            item.FilePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ControlsTestsGone", "Gone.txt").Replace('/', '\\');
            using (var preview = new PreviewHoverForm(item, new FakeDataAccess().Instance, new Panel()))
            {
                // The shell start finds no file, and its Win32Exception closed the program
                Raise(preview.Controls["lblViewMore"], "OnClick", EventArgs.Empty);

                var shown = Application.OpenForms.OfType<UserMessage>().Single();
                string told = shown.Message;
                shown.Close();
                Assert.Equal("The file was not found. The file may have been moved or deleted.", told);
            }
        }

        [Fact]
        public void ItemMenuLeftOpenByARefusedNameClosesAtCopyItemInfoWithNoRowSelected()
        {
            Item item;
            var pane = NewPaneOnReportItem(out item);
            using (Show(pane))
            {
                var menu = OpenItemMenuOnItsRow(pane, item);
                // The name is emptied in Change Name's box, and Mono's open menu turns Return into the box's click
                var box = EmptyChangeNameBox(menu);
                box.Select();
                typeof(ToolStripItem).GetMethod("ProcessDialogKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { Keys.Return });
                Assert.True(menu.Visible);
                // The pointer moves onto Copy Item Info, the row is no longer selected, and Return: nothing is copied and the menu closes
                pane.ItemsControl.lstItems.Items[0].Selected = false;
                var copyItemInfo = menu.Items.OfType<ToolStripMenuItem>().Single(i => i.Name == "copyItemNamesToolStripMenuItem");
                copyItemInfo.Select();
                typeof(ToolStrip).GetMethod("ProcessDialogKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(menu, new object[] { Keys.Return });

                Assert.False(menu.Visible);
            }
        }

        [Fact]
        public void ItemMenuClosesOnAClickOutsideAfterItsChangeNameBoxRefusedAnEmptyName()
        {
            Item item;
            var pane = NewPaneOnReportItem(out item);
            using (Show(pane))
            {
                var menu = OpenItemMenuOnItsRow(pane, item);
                // The name is emptied in Change Name's box, and Return reaches the box
                var box = EmptyChangeNameBox(menu);
                Raise(box.TextBox, "OnKeyDown", new KeyEventArgs(Keys.Return));
                // A click on the list below the menu: Mono's message loop dismisses the strip that holds the keyboard
                Cursor.Position = pane.ItemsControl.lstItems.PointToScreen(new System.Drawing.Point(5, pane.ItemsControl.lstItems.Height - 5));
                object holder = typeof(Application).GetProperty("KeyboardCapture", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                typeof(ToolStrip).GetMethod("Dismiss", BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null).Invoke(holder, null);

                Assert.False(menu.Visible);
            }
        }

        [Fact]
        public void KeyReadAsAltKeyAfterTheTopicsMenuClosedFromItsNewTopicBoxKeepsTheProgram()
        {
            var pane = NewPane(new FakeDataAccess());
            using (Show(pane))
            {
                var menu = Menus(pane).contextMenuTopics;
                var tree = pane.TopicControl.GetTreeViewTopics();
                // Mono: the right button's release on the tree sends it WM_CONTEXTMENU, which opens its menu
                var point = tree.PointToScreen(new System.Drawing.Point(20, 20));
                var open = Message.Create(tree.Handle, 0x7B, tree.Handle, (IntPtr)((point.Y << 16) | point.X));
                typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tree, new object[] { open });
                Application.DoEvents();
                var box = menu.Items.OfType<ToolStripTextBox>().Single(b => b.Name == "newTopicToolStripMenuItem");
                Raise(box.TextBox, "OnMouseEnter", EventArgs.Empty);
                menu.Close(ToolStripDropDownCloseReason.Keyboard);
                Application.DoEvents();
                // Mono: with Alt taken as held (its release went to the window manager, as after Alt+F4), Escape comes as
                // WM_SYSCHAR to the control that has the focus, which the message loop pre-processes
                var focus = Control.FromHandle((IntPtr)typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI")
                    .GetMethod("GetFocus", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static).Invoke(null, null));
                var key = Message.Create(focus.Handle, 0x106, (IntPtr)27, IntPtr.Zero);
                focus.PreProcessControlMessage(ref key);

                Assert.False(box.Focused);
            }
        }

        [Fact]
        public void RootTopicWithoutSubTopicsDoubleClickedShowsNoPlaceholder()
        {
            var data = new FakeDataAccess();
            var topic = new InfoObjectRalvotro(2, "Projects", "", "", "Projects", InfoObjectTypes.Topic) { ContextRelationId = 5, ContextPath = "Projects", IsRootTopic = true };
            data.Answers["GetObjectByKeyOrId"] = args => topic;
            data.Answers["GetChildTopics"] = args => new List<InfoObjectRalvotro>();
            data.Answers["GetAllMembersOfTopic"] = args => new List<InfoObjectRalvotro>();
            var pane = NewPane(data);
            using (Show(pane))
            {
                pane.TopicControl.AddInfoObjectToRootView(topic);
                var tree = pane.TopicControl.GetTreeViewTopics();
                var node = tree.Nodes[0];
                // The second press of a double-click as Mono's X11 driver sends it, then the release
                var at = (IntPtr)(((node.Bounds.Y + 2) << 16) | (node.Bounds.X + 2));
                foreach (int msg in new[] { 0x203, 0x202 })
                    typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tree, new object[] { Message.Create(tree.Handle, msg, (IntPtr)1, at) });

                Assert.Empty(node.IsExpanded ? node.Nodes.Cast<TreeNode>().Select(n => n.Text) : new string[0]);
            }
        }

        /// <summary>View Context on the item menu of Report.txt's row, its data access answering the viewer's first calls: the Context Viewer and its Find box.</summary>
        static FlingTopicForm ViewContextOfReportRow(TopicsItemsSplitPanelControl pane, FakeDataAccess data, out TextBox findBox)
        {
            var item = NewItem(1, "Report.txt", 0);
            data.Answers["GetItemById"] = args => item;
            data.Answers["GetScanStatus"] = args => new ScanStatus();
            data.Answers["SearchTopicsAndItems"] = args => new List<SearchResultGeneric> { new SearchResultGeneric(), new SearchResultGeneric { ResultItems = new List<ClusterItemGenericEvaluation>() } };
            OpenItemMenuOnItsRow(pane, item);
            Menus(pane).contextMenuItems.Items.OfType<ToolStripMenuItem>().Single(i => i.Name == "viewItemContextToolStripMenuItem").PerformClick();
            var viewer = Application.OpenForms.OfType<FlingTopicForm>().Single();
            findBox = (TextBox)typeof(FlingTopicForm).GetField("txtFindTopics", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(viewer);
            return viewer;
        }

        [Fact]
        public void ContextViewerOpenedFromTheItemMenuShowsItsFindBoxInsideTheWindow()
        {
            var data = new FakeDataAccess();
            var pane = NewPane(data);
            TextBox box;
            using (Show(pane))
            using (var viewer = ViewContextOfReportRow(pane, data, out box))
            {
                Assert.True(viewer.ClientRectangle.Contains(viewer.RectangleToClient(box.RectangleToScreen(box.ClientRectangle))));
            }
        }

        [Fact]
        public void ContextViewerSearchesNothingForABlankFindBoxAndItsSearchTimerStopsWhenItCloses()
        {
            var data = new FakeDataAccess();
            var pane = NewPane(data);
            TextBox box;
            using (Show(pane))
            using (var viewer = ViewContextOfReportRow(pane, data, out box))
            {
                // "   " + Return: the engine's search throws for text with nothing to search for
                int searches = data.Calls.Count(c => c.Key == "SearchTopicsAndItems");
                box.Text = "   ";
                Raise(box, "OnKeyDown", new KeyEventArgs(Keys.Return));
                Assert.Equal(searches, data.Calls.Count(c => c.Key == "SearchTopicsAndItems"));
                // A name typed (its key restarts the suggestions timer), then the viewer closes: a tick would reach its disposed panel
                box.Text = "quib";
                Raise(box, "OnKeyDown", new KeyEventArgs(Keys.B));
                viewer.Close();
                Assert.False(((Timer)typeof(FlingTopicForm).GetField("searchTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(viewer)).Enabled);
            }
        }

        [Fact]
        public void ContextViewerClosesItsSuggestionsPopupWhenItCloses()
        {
            var data = new FakeDataAccess();
            data.Answers["SearchTopicsAndItemsCombinedResult"] = args => new List<InfoObjectSearchCompareResult>();
            var pane = NewPane(data);
            TextBox box;
            using (Show(pane))
            using (var viewer = ViewContextOfReportRow(pane, data, out box))
            {
                // A name typed and the suggestions timer's tick: the popup is shown; then the viewer closes
                box.Text = "quib";
                Raise(box, "OnKeyDown", new KeyEventArgs(Keys.B));
                typeof(FlingTopicForm).GetMethod("searchTimer_Tick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(viewer, new object[] { null, EventArgs.Empty });
                Assert.Single(Application.OpenForms.OfType<HoverSuggestionsForm>());
                viewer.Close();
                Assert.Empty(Application.OpenForms.OfType<HoverSuggestionsForm>());
            }
        }

        [Fact]
        public void ItemsListSortsByDeadlineAndByCreationDateWhenSomeItemsLackTheDate()
        {
            var data = new FakeDataAccess();
            var list = new ItemsListControl(data.Instance, null, false, false, null, false, null, null, false);
            using (Show(list))
            {
                var payRent = NewItem(1, "Pay Rent", 0);
                payRent.ToDoDeadline = DateTime.Today.AddDays(3);
                var callPlumber = NewItem(3, "Call Plumber", 0);
                callPlumber.ToDoDeadline = DateTime.Today.AddDays(1);
                var fixFence = NewItem(2, "Fix Fence", 0);
                fixFence.CreateDateTime = null;   // stored without a creation date
                list.ShowItems(new List<InfoObjectRalvotro> { payRent, fixFence, callPlumber }, true, false, true);

                list.SortListByEventDateAsc();
                Assert.Equal(new[] { "Call Plumber", "Pay Rent", "Fix Fence" }, Names(list.lstItems));

                list.SortListByCreationDateDesc();
                Assert.Equal("Fix Fence", Names(list.lstItems).Last());
            }
        }

        [Fact]
        public void ToDoDueTomorrowRenamedFromTheItemMenuStaysDueTomorrow()
        {
            var data = new FakeDataAccess();
            var toDo = NewItem(1, "Call Plumber", 0);
            toDo.ToDoDeadline = DorneRix.Ralvotro.CommonOperationsAndControls.Calendar.CalendarFunctions.GetTomorrowEndOf();
            data.Answers["GetItemById"] = args => toDo;
            data.Answers["UpdateInfoObject"] = args => new UpdateInfoObjectResult { Success = true };
            var pane = NewPane(data);
            using (Show(pane))
            {
                var box = EmptyChangeNameBox(OpenItemMenuOnItsRow(pane, toDo));
                box.Text = "Call The Plumber";
                Raise(box.TextBox, "OnKeyDown", new KeyEventArgs(Keys.Return));

                Assert.Equal(ToDoDeadlineTypes.Date_ByEndOfTomorrow, data.Calls.Single(c => c.Key == "UpdateInfoObject").Value[1]);
            }
        }
    }
}
