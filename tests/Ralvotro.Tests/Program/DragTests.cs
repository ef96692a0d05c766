// An item of the search results dragged onto a topic node of the topics tree, in the program that
// ProgramTests starts; named C7_ so it runs after the item "Buy Seeds" is made (C_) and the window tests (C1..C6).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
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
        public void C7_ItemDraggedFromTheResultsOntoATopicNodeIsRelatedToIt()
        {
            StartProgram();
            InfoObjectRalvotro topic = new InfoObjectRalvotro(0, "Seeds To Order", string.Empty, string.Empty, "Seeds To Order", InfoObjectTypes.Topic) { IsRootTopic = true };
            topic.Relations.Add(new RelationMemberOfTopic(0, RelationTypes.Simple, topic, topic, "Seeds To Order", false, true, 0));
            topic = DataAccess.Instance.AddInfoObject(topic).InfoObject;
            TypeAndSearch("Seeds");
            TreeView tree = OnUI(() => mainForm.NameSearchResultsControl.TopicControl.GetTreeViewTopics());
            Assert.True(SpinWait.SpinUntil(() => NameResultItems().Any(t => t.Contains("Buy Seeds")) && SearchPartsDone()
                && OnUI(() => tree.Nodes.Cast<TreeNode>().Any(n => n.Text == "Seeds To Order")), TimeSpan.FromSeconds(60)), NameResultsLabel());

            // What Mono raises on the tree at the release over the node: DragDrop with the list's DoDragDrop data (the row's object)
            OnUI(() =>
            {
                TreeNode node = tree.Nodes.Cast<TreeNode>().First(n => n.Text == "Seeds To Order");
                Point at = tree.PointToScreen(new Point(node.Bounds.X + 5, node.Bounds.Y + 5));
                List<InfoObjectRalvotro> dragged = mainForm.NameSearchResultsControl.ItemsControl.lstItems.Items.Cast<ListViewItem>()
                    .Select(i => (InfoObjectRalvotro)i.Tag).Where(o => o.CurrentValue == "Buy Seeds").ToList();
                DragEventArgs drop = new DragEventArgs(new DataObject(dragged), 0, at.X, at.Y, DragDropEffects.All, DragDropEffects.Move);
                return mainForm.BeginInvoke(new MethodInvoker(() => typeof(Control).GetMethod("OnDragDrop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tree, new object[] { drop })));
            });
            // The drop asks Associate or Move: the user picks Associate
            AssociateMoveDialog dialog = WaitForForm<AssociateMoveDialog>();
            OnUI(() => { ((Button)typeof(AssociateMoveDialog).GetField("btnAssociate", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog)).PerformClick(); return true; });

            InfoObjectRalvotro used;
            Assert.True(SpinWait.SpinUntil(() => DataAccess.Instance.GetAllMembersOfTopic(topic, false, true, false, out used, true).Any(i => i.CurrentValue == "Buy Seeds"), TimeSpan.FromSeconds(10)));
        }
    }
}
