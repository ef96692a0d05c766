/*
 * Tests of the shared controls in DorneRix.Ralvotro.CommonOperationsAndControls (009), used the way the main
 * window does: search responses to results, the items list's sorting, the items menu's associate with an open item,
 * the associate hover's drop as a move, the person detail control's save, the item type column, the phone and address kinds, and the empty rename request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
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
        static Item NewItem(uint id, string name, int daysOld)
        {
            return new Item(id, name, string.Empty, string.Empty, InfoObjectTypes.Item) { ModifiedDateTime = DateTime.Today.AddDays(-daysOld), HasDeserializedRelations = true };
        }

        static Form Show(Control control)
        {
            var form = new Form { Width = 600, Height = 400 };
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

        [Fact]
        public void EmptyRenameRequestTouchesNothing()
        {
            var data = new FakeDataAccess();

            var result = GlobalFormOperations.RenameFilesToCommonName(new List<InfoObjectRalvotro> { NewItem(1, "a.txt", 0) }, "", true, "", data.Instance,
                new ProgressOfProcess(), "", "");

            Assert.True(result.Succeeded);
            Assert.Empty(data.Calls);
        }
    }
}
