// An item and a topic renamed through their menus' Change Name box in the program that ProgramTests starts,
// with Return as Mono delivers it (the open menu turning Return into the box's click), and a relation deleted by a cut
// and paste through the topics menu; named DR_ so they run before Z_. Topics renamed through that menu after
// their parent's rename or a change of their keyword tag.
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DorneRix.Ralvotro.CommonOperationsAndControls;
using DorneRix.Ralvotro.CommonOperationsAndControls.ContextMenus;
using DorneRix.Ralvotro.Engine.Data;
using DorneRix.Ralvotro.WCFSharedContracts;
using Xunit;

namespace Ralvotro.Tests.Desktop
{
    public partial class ProgramTests
    {
        private static ContextMenusTopicsAndItemsControl NameResultsMenus()
        {
            return mainForm.NameSearchResultsControl.Controls.OfType<ContextMenusTopicsAndItemsControl>().Single();
        }

        /// <summary>The pointer rests on the menu's Change Name entry, then the box gets the text and Return.</summary>
        private static void RenameThroughMenu(ToolStripMenuItem changeName, string text)
        {
            // Opening the Change Name drop-down shows its text box as it appears when the pointer
            // rests on the entry; the box can't take text or keys while the drop-down is closed.
            changeName.ShowDropDown();
            // OnMouseEnter is protected, so it is raised by reflection to stand in for the pointer
            // arriving on the entry.
            typeof(ToolStripItem).GetMethod("OnMouseEnter", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(changeName, new object[] { System.EventArgs.Empty });
            // Single throws unless the drop-down holds exactly one text box, so a menu that gains
            // or loses a box fails here rather than later.
            ToolStripTextBox box = changeName.DropDownItems.OfType<ToolStripTextBox>().Single();
            box.Text = text;
            box.Select();
            // Return goes through ProcessDialogKey on the focused box, the path by which the open
            // menu turns Return into the box's click; Select above gives the box that focus.
            typeof(ToolStripItem).GetMethod("ProcessDialogKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { Keys.Return });
        }

        /// <summary>The right press on a node selects it; Mono opens the topics menu at the release.</summary>
        private static TreeNode OpenTopicsMenuOn(TreeView tree, ContextMenuStrip menu, string text)
        {
            // The search covers the whole tree, not just the roots, and takes the first match in
            // pre-order; it throws if no node carries that text.
            TreeNode node = AllNodes(tree.Nodes).First(n => n.Text == text);
            // The press lands two pixels inside the node's bounds, so the tree's own mouse
            // handling selects that node; only the press is raised, not the release.
            typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tree, new object[] { new MouseEventArgs(MouseButtons.Right, 1, node.Bounds.X + 2, node.Bounds.Y + 2, 0) });
            // The release is never raised, so the menu is shown by hand at the node's corner.
            menu.Show(tree, node.Bounds.Location);
            return node;
        }

        /// <summary>Sub-topics made with the New Topic box of the menu opened on the topic.</summary>
        private static void NewSubTopicsThroughMenu(TreeView tree, ContextMenuStrip menu, string topic, params string[] names)
        {
            // Each name opens and closes the menu once, so every new sub-topic is made from a
            // fresh menu on the parent's node.
            foreach (string name in names)
            {
                OpenTopicsMenuOn(tree, menu, topic);
                ToolStripTextBox newTopic = menu.Items.OfType<ToolStripTextBox>().Single(b => b.Name == "newTopicToolStripMenuItem");
                // The pointer is made to enter the inner TextBox control itself, not the
                // ToolStripTextBox wrapping it.
                typeof(Control).GetMethod("OnMouseEnter", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(newTopic.TextBox, new object[] { System.EventArgs.Empty });
                // AppendText adds to whatever the box already holds, so the box is expected to
                // start empty on each opening.
                newTopic.TextBox.AppendText(name);
                newTopic.Select();
                typeof(ToolStripItem).GetMethod("ProcessDialogKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(newTopic, new object[] { Keys.Return });
                // Closing the menu lets the next pass open it on the parent again.
                menu.Close();
            }
        }

        private static System.Collections.Generic.IEnumerable<TreeNode> AllNodes(TreeNodeCollection nodes)
        {
            // Pre-order flattening: for Orchard Plan with children Apples and Pears the sequence
            // is Orchard Plan, Apples, Pears. It is lazy, so each call reads the tree as it stands
            // at that moment.
            return nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(AllNodes(n.Nodes)));
        }

        private static InfoObjectRalvotro NewRootTopic(string name)
        {
            // A root topic carries a Simple relation to itself, built the same way as the Garden
            // Project topic in test C.
            InfoObjectRalvotro topic = new InfoObjectRalvotro(0, name, "", "", name, InfoObjectTypes.Topic) { IsRootTopic = true };
            topic.Relations.Add(new RelationMemberOfTopic(0, RelationTypes.Simple, topic, topic, name, false, true, 0));
            // The returned object is the one AddInfoObject gives back; callers rely on it for
            // ContextPath and ContextRelationId.
            return DataAccess.Instance.AddInfoObject(topic).InfoObject;
        }

        private static void NewItemUnder(InfoObjectRalvotro topic, string name)
        {
            // The item's path is the topic's path plus a backslash and the name, so Paint Shed
            // under Shed Project ends in \Paint Shed.
            Item item = new Item(0, name, "", "", InfoObjectTypes.ItemKeyPhrase) { ContextPath = topic.ContextPath + @"\" + name, IsFirstRelation = true };
            // The relation ties the item to the topic through the topic's ContextRelationId, as
            // the item in test C is tied to Garden Project.
            item.AddUniqueRelation(new RelationMemberOfTopic(0, RelationTypes.CommonMemberOfTopicRelation, item, topic, item.ContextPath, false, false, topic.ContextRelationId));
            DataAccess.Instance.AddInfoObject(item);
        }

        /// <summary>An item made under a new root topic, searched for until the name results list it.</summary>
        private static void NewItemSearched(string topicName, string name)
        {
            NewItemUnder(NewRootTopic(topicName), name);
            TypeAndSearch(name);
            // Waiting for both the row and SearchPartsDone means a rename that follows acts on
            // results no later search part will replace.
            Assert.True(SpinWait.SpinUntil(() => NameResultItems().Any(t => t.Contains(name)) && SearchPartsDone(), System.TimeSpan.FromSeconds(60)));
        }

        /// <summary>The item menu opened on the first result row, and the row's name changed in its Change Name box.</summary>
        private static void RenameFirstResultThroughMenu(string text)
        {
            ContextMenuStrip menu = NameResultsMenus().contextMenuItems;
            ListView list = mainForm.NameSearchResultsControl.ItemsControl.lstItems;
            // All three steps run in a single UI call. Row 0 is selected before the menu opens, so
            // the rename acts on the first result row.
            OnUI(() => { list.Items[0].Selected = true; menu.Show(list, list.Items[0].Bounds.Location); RenameThroughMenu(menu.Items.OfType<ToolStripMenuItem>().Single(i => i.Name == "changeNameToolStripMenuItem1"), text); return true; });
        }

        [Fact]
        public void DR_1_ItemRenamedIsFoundUnderItsNewNameAndAnEmptyNameIsRefused()
        {
            StartProgram();
            NewItemSearched("Shed Project", "Paint Shed");

            // The menu and its Change Name entry are fetched once and reused below for the
            // empty-name attempt.
            ContextMenuStrip menu = NameResultsMenus().contextMenuItems;
            ToolStripMenuItem changeName = menu.Items.OfType<ToolStripMenuItem>().Single(i => i.Name == "changeNameToolStripMenuItem1");
            ListView list = mainForm.NameSearchResultsControl.ItemsControl.lstItems;
            // The new name shares words with the old one, so the later search for it finds the
            // item only if the rename was stored.
            RenameFirstResultThroughMenu("Paint Garden Shed");
            TypeAndSearch("Paint Garden Shed");
            Assert.True(SpinWait.SpinUntil(() => NameResultItems().Any(t => t.Contains("Paint Garden Shed")) && SearchPartsDone(), System.TimeSpan.FromSeconds(60)), string.Join(";", NameResultItems()));

            // An empty name renames nothing; the menu left open still closes on Escape (Mono: the key goes to the open menu)
            bool closed = OnUI(() =>
            {
                list.Items[0].Selected = true;
                menu.Show(list, list.Items[0].Bounds.Location);
                RenameThroughMenu(changeName, string.Empty);
                // 0x100 is the Windows key-down message; here it carries Escape to the menu's own
                // handle.
                Message escape = Message.Create(menu.Handle, 0x100, (System.IntPtr)Keys.Escape, System.IntPtr.Zero);
                // PreProcessMessage hands the key to the open menu, where the key goes under Mono,
                // instead of posting it through the message loop.
                menu.PreProcessMessage(ref escape);
                return !menu.Visible;
            });
            // After the refused empty name, the row still shows the name set by the first rename.
            Assert.Contains(NameResultItems(), t => t.Contains("Paint Garden Shed"));
            Assert.True(closed, "the menu left open by the refused name did not close");
        }

        [Fact]
        public void DR_1B_ItemRenamedTwiceWithoutASearchBetweenIsFoundUnderItsLastName()
        {
            StartProgram();
            NewItemSearched("Hedge Project", "Trim Hedge");
            // No search between the two: the second rename starts from what the first left on the row
            RenameFirstResultThroughMenu("Trim Low Hedge");
            RenameFirstResultThroughMenu("Trim Tall Hedge");
            TypeAndSearch("Trim Tall Hedge");
            Assert.True(SpinWait.SpinUntil(() => NameResultItems().Any(t => t.Contains("Trim Tall Hedge")) && SearchPartsDone(), System.TimeSpan.FromSeconds(60)), string.Join(";", NameResultItems()));
        }

        [Fact]
        public void DR_2_TopicRenamedThroughTheMenuOpenedOnItsNode()
        {
            StartProgram();
            InfoObjectRalvotro topic = NewRootTopic("Tool Shed");
            ContextMenuStrip menu = NameResultsMenus().contextMenuTopics;
            TreeView tree = OnUI(() => mainForm.NameSearchResultsControl.TopicControl.GetTreeViewTopics());
            string renamed = OnUI(() =>
            {
                // No search lists this topic, so it is put into the tree directly before the menu
                // is opened on its node.
                mainForm.NameSearchResultsControl.TopicControl.AddInfoObjectToControl(topic, false);
                TreeNode node = OpenTopicsMenuOn(tree, menu, "Tool Shed");
                RenameThroughMenu(menu.Items.OfType<ToolStripMenuItem>().Single(i => i.Name == "changeNameToolStripMenuItem"), "Garden Tool Shed");
                // The node's text is read inside the same UI call, right after the rename.
                return node.Text;
            });

            Assert.Equal("Garden Tool Shed", renamed);
            // Besides the node's text, the stored root topic must now be found under its new name.
            Assert.NotNull(DataAccess.Instance.GetRootTopicByName("Garden Tool Shed", true));
        }
        [Fact]
        public void DR_3_SubTopicCutAndPastedUnderAnotherIsNoLongerUnderItsTopic()
        {
            StartProgram();
            InfoObjectRalvotro orchard = NewRootTopic("Orchard Plan");
            ContextMenuStrip menu = NameResultsMenus().contextMenuTopics;
            TreeView tree = OnUI(() => mainForm.NameSearchResultsControl.TopicControl.GetTreeViewTopics());
            orchard = OnUI(() =>
            {
                // Clearing the selection leaves only the node pressed next selected when the menu
                // acts.
                tree.SelectedNode = null;
                mainForm.NameSearchResultsControl.TopicControl.AddInfoObjectToControl(orchard, false);
                NewSubTopicsThroughMenu(tree, menu, "Orchard Plan", "Apples", "Pears");
                OpenTopicsMenuOn(tree, menu, "Apples");
                // Cut on Apples, then Paste Here on Pears: a move that should end the relation
                // between Apples and Orchard Plan.
                menu.Items.OfType<ToolStripMenuItem>().Single(i => i.Name == "cutToolStripMenuItem").PerformClick();
                OpenTopicsMenuOn(tree, menu, "Pears");
                menu.Items.OfType<ToolStripMenuItem>().Single(i => i.Name == "pasteToolStripMenuItem").DropDownItems.OfType<ToolStripMenuItem>().Single(i => i.Name == "pasteHereToolStripMenuItem").PerformClick();
                // Each node's Tag holds its InfoObjectRalvotro; it is taken back to the test
                // thread for the data checks.
                return (InfoObjectRalvotro)AllNodes(tree.Nodes).First(n => n.Text == "Orchard Plan").Tag;
            });

            System.Func<InfoObjectRalvotro, InfoObjectRalvotro[]> children = t => DataAccess.Instance.GetChildTopics(t.ContextRelationId, false, t.ContextPath, true).ToArray();
            // Orchard Plan keeps only Pears as a child, so the relation to Apples was deleted and
            // not merely hidden in the tree.
            Assert.Equal(new[] { "Pears" }, children(orchard).Select(c => c.CurrentValue));
            // Apples now sits one level down, under Pears.
            Assert.Equal(new[] { "Apples" }, children(children(orchard)[0]).Select(c => c.CurrentValue));
        }

        [Fact]
        public void DR_4_SubTopicRenamedTwiceAfterItsTopicsRenameKeepsItsTopicAndItems()
        {
            StartProgram();
            InfoObjectRalvotro orchard = NewRootTopic("Fruit Orchard");
            ContextMenuStrip menu = NameResultsMenus().contextMenuTopics;
            ToolStripMenuItem changeName = menu.Items.OfType<ToolStripMenuItem>().Single(i => i.Name == "changeNameToolStripMenuItem");
            TreeView tree = OnUI(() => mainForm.NameSearchResultsControl.TopicControl.GetTreeViewTopics());
            string[] shown = OnUI(() =>
            {
                tree.SelectedNode = null;
                mainForm.NameSearchResultsControl.TopicControl.AddInfoObjectToControl(orchard, false);
                NewSubTopicsThroughMenu(tree, menu, "Fruit Orchard", "Apple Trees", "Cherry Trees");
                TreeNode orchardNode = AllNodes(tree.Nodes).First(n => n.Text == "Fruit Orchard");
                // Nodes[0] is Apple Trees, the first sub-topic made, so the item goes under the
                // sub-topic that is renamed twice below.
                NewItemUnder((InfoObjectRalvotro)orchardNode.Nodes[0].Tag, "Prune Branches");
                // The root is renamed first, then the sub-topic twice, the second time from the
                // name the first rename gave it: Apple Trees becomes Pear Trees, then Plum Trees.
                foreach (string[] rename in new[] { new[] { "Fruit Orchard", "Fruit Grove" }, new[] { "Apple Trees", "Pear Trees" }, new[] { "Pear Trees", "Plum Trees" } })
                {
                    OpenTopicsMenuOn(tree, menu, rename[0]);
                    RenameThroughMenu(changeName, rename[1]);
                }
                // Reading the same node objects after the renames shows the tree updates its nodes
                // in place.
                return new[] { orchardNode.Text }.Concat(orchardNode.Nodes.Cast<TreeNode>().Select(n => n.Text)).ToArray();
            });

            Assert.Equal(new[] { "Fruit Grove", "Plum Trees", "Cherry Trees" }, shown);
            InfoObjectRalvotro grove = DataAccess.Instance.GetRootTopicByName("Fruit Grove", true);
            // Sorted by name the sub-topics are Cherry Trees then Plum Trees, so subTopics[1] is
            // the twice-renamed one that should still hold the item.
            InfoObjectRalvotro[] subTopics = DataAccess.Instance.GetChildTopics(grove.ContextRelationId, false, grove.ContextPath, true).OrderBy(c => c.CurrentValue).ToArray();
            Assert.Equal(new[] { "Cherry Trees", "Plum Trees" }, subTopics.Select(c => c.CurrentValue));
            InfoObjectRalvotro newTopicInst;
            Assert.Equal(new[] { "Prune Branches" }, DataAccess.Instance.GetAllMembersOfTopic(subTopics[1], false, true, false, out newTopicInst, true).Select(m => m.CurrentValue));
        }

        [Fact]
        public void DR_5_TopicWithAKeywordTagRenamedIsFoundByTheKeywordUnderItsNewName()
        {
            StartProgram();
            InfoObjectRalvotro hut = NewRootTopic("Garden Hut");
            ContextMenuStrip menu = NameResultsMenus().contextMenuTopics;
            TreeView tree = OnUI(() => mainForm.NameSearchResultsControl.TopicControl.GetTreeViewTopics());
            OnUI(() =>
            {
                // A press on the tree's empty space first ends the selection of the nodes pressed before
                typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tree, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 2, tree.Height - 2, 0) });
                mainForm.NameSearchResultsControl.TopicControl.AddInfoObjectToControl(hut, false);
                OpenTopicsMenuOn(tree, menu, "Garden Hut");
                // The keywords entry has a text box of its own, so the same helper sets the tag
                // shingle roof.
                RenameThroughMenu(menu.Items.OfType<ToolStripMenuItem>().Single(i => i.Name == "keywordsToolStripMenuItem"), "shingle roof");
                // The menu is opened on the node again before the rename, which still finds the
                // node under its old name.
                OpenTopicsMenuOn(tree, menu, "Garden Hut");
                RenameThroughMenu(menu.Items.OfType<ToolStripMenuItem>().Single(i => i.Name == "changeNameToolStripMenuItem"), "Garden Cabin");
                return true;
            });

            // The search uses different capitals from the tag as typed, and the check below reads
            // the keyword results tree, not the name results.
            TypeAndSearch("Shingle Roof");
            TreeView keywordTopics = OnUI(() => Field<TopicsItemsSplitPanelControl>("keyWordSearchResultsControl").TopicControl.GetTreeViewTopics());
            // The topic must appear in the keyword results under its new name, showing that the
            // tag follows the rename.
            Assert.True(SpinWait.SpinUntil(() => SearchPartsDone() && OnUI(() => keywordTopics.Nodes.Cast<TreeNode>().Any(n => n.Text == "Garden Cabin")), System.TimeSpan.FromSeconds(60)), OnUI(() => string.Join(";", keywordTopics.Nodes.Cast<TreeNode>().Select(n => n.Text))));
        }
    }
}
