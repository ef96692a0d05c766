// The main window's to-do lists (the "To-Do Items" results tab), filled through the menu of each
// list as the user adds a to-do, in the program that ProgramTests starts; named DT_ so they run before Z_. The box
// typed into with the pointer and Return as Mono delivers them. A search started with that tab shown.
// A name of spaces typed into the to-do, New Topic and Change Name boxes.
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DorneRix.Ralvotro.CommonOperationsAndControls;
using DorneRix.Ralvotro.Engine.Data;
using DorneRix.Ralvotro.WCFSharedContracts;
using Xunit;

namespace Ralvotro.Tests.Desktop
{
    public partial class ProgramTests
    {
        /// <summary>Types the name into the list menu's "New ToDo Non-Categorized" box and presses Return.</summary>
        private static void AddToDo(string listField, string name)
        {
            // Runs on the UI thread, finds the single "toolStripTxtNewToDoNonCat" box in the named
            // list's context menu, fills it, and raises Return on it. Single throws if the menu
            // holds none or more than one such box, so a renamed or duplicated box fails the test
            // here. The lambda returns true only to give OnUI a result.
            OnUI(() =>
            {
                ToolStripTextBox box = Field<ItemsListControl>(listField).lstItems.ContextMenuStrip.Items.OfType<ToolStripTextBox>().Single(t => t.Name == "toolStripTxtNewToDoNonCat");
                box.Text = name;
                // OnKeyDown is protected, so it is reached by reflection; invoking it raises the
                // box's KeyDown with Return as a key press would, with no keyboard needed.
                typeof(ToolStripTextBox).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { new KeyEventArgs(Keys.Return) });
                return true;
            });
        }

        /// <summary>
        /// Joins the texts of each row's columns with "|", so a row with the columns "Call Plumber"
        /// and "Today" reads "Call Plumber|Today"; callers match rows with Contains, so neither the
        /// column order nor the count matters.
        /// </summary>
        private static string[] ToDoListItems(string listField)
        {
            return OnUI(() => Field<ItemsListControl>(listField).lstItems.Items.Cast<ListViewItem>()
                .Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(c => c.Text))).ToArray());
        }

        [Fact]
        public void DT_1_ToDosAddedInTheTodayAndUnscheduledListsAreListedThere()
        {
            StartProgram();
            // Raises the label's Click through the protected OnClick, which shows the "To-Do
            // Items" tab before anything is added to its lists.
            OnUI(() => { typeof(Label).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Field<Label>("lblToDoItems"), new object[] { System.EventArgs.Empty }); return true; });
            AddToDo("todayToDoItemsControl", "Call Plumber");
            AddToDo("unscheduledTodoItemsQuickControl", "Fix Fence");

            // Each to-do shows only in the list it was typed into: "Fix Fence" from the
            // unscheduled box must not appear in the today list.
            Assert.Contains(ToDoListItems("todayToDoItemsControl"), t => t.Contains("Call Plumber"));
            Assert.DoesNotContain(ToDoListItems("todayToDoItemsControl"), t => t.Contains("Fix Fence"));
            Assert.Contains(ToDoListItems("unscheduledTodoItemsQuickControl"), t => t.Contains("Fix Fence"));
        }

        [Fact]
        public void DT_2_ThisWeekListLeavesOutWhatIsDueTodayAndANamelessToDo()
        {
            StartProgram();
            // "Call Plumber" from DT_1 is among the data's due-this-week to-dos, yet the this-week
            // list below must stay empty, so that list leaves out what is due today.
            Assert.Contains(DataAccess.Instance.GetToDoItemRelations(null, false, ToDoDeadlineTypes.Due_This_Week), r => r.Source.CurrentValue == "Call Plumber");
            // An empty name typed into the this-week box; the empty list below shows it was not
            // added.
            AddToDo("thisWeekToDoItemsControl", string.Empty);

            Assert.Empty(ToDoListItems("thisWeekToDoItemsControl"));
            Assert.Contains(ToDoListItems("todayToDoItemsControl"), t => t.Contains("Call Plumber"));
        }
        [Fact]
        public void DT_3_ToDoTypedIntoTheTodayBoxWithPointerAndReturnAsMonoRaisesThem()
        {
            StartProgram();
            OnUI(() =>
            {
                ToolStripTextBox box = Field<ItemsListControl>("todayToDoItemsControl").lstItems.ContextMenuStrip.Items.OfType<ToolStripTextBox>().Single(t => t.Name == "toolStripTxtNewToDoNonCat");
                // Mono: the pointer enters the hosted text box only, and the open menu turns Return into the box's Click
                typeof(Control).GetMethod("OnMouseEnter", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box.TextBox, new object[] { System.EventArgs.Empty });
                // Text is appended to the hosted TextBox rather than set on the ToolStripTextBox,
                // as typing into it does.
                box.TextBox.AppendText("Water Plants");
                // Stands in for Return, which the open menu turns into this Click under Mono.
                box.PerformClick();
                return true;
            });

            Assert.Contains(ToDoListItems("todayToDoItemsControl"), t => t.Contains("Water Plants"));
        }

        [Fact]
        public void DT_4_NameSearchStartedWithTheToDoTabShownListsTheItem()
        {
            StartProgram();
            // The same Click as in DT_1, raised through the shared Raise helper instead of inline
            // reflection.
            Raise(Field<Label>("lblToDoItems"), "OnClick", System.EventArgs.Empty);
            TypeAndSearch("Buy Seeds");

            // Both the "Buy Seeds" row and the end of every search part are waited for; on timeout
            // the results label text becomes the failure message.
            Assert.True(System.Threading.SpinWait.SpinUntil(() => NameResultItems().Any(t => t.Contains("Buy Seeds")) && SearchPartsDone(), System.TimeSpan.FromSeconds(30)), NameResultsLabel());
        }

        [Fact]
        public void DT_5_ANameOfSpacesInTheToDoNewTopicAndChangeNameBoxesIsRefusedAsAnEmptyOne()
        {
            StartProgram();
            AddToDo("todayToDoItemsControl", "   ");
            // The spaces-only name must not be saved as a today to-do with a blank name.
            Assert.DoesNotContain(DataAccess.Instance.GetToDoItemRelations(null, false, ToDoDeadlineTypes.Today), r => string.IsNullOrWhiteSpace(r.Source.CurrentValue));

            var topic = NewRootTopic("Bean Rows");
            ContextMenuStrip menu = NameResultsMenus().contextMenuTopics;
            TreeView tree = OnUI(() => mainForm.NameSearchResultsControl.TopicControl.GetTreeViewTopics());
            TreeNode node = OnUI(() =>
            {
                tree.SelectedNode = null;
                mainForm.NameSearchResultsControl.TopicControl.AddInfoObjectToControl(topic, false);
                // A sub-topic named with three spaces is asked for under "Bean Rows"; the empty
                // child list checked at the end shows it was refused.
                NewSubTopicsThroughMenu(tree, menu, "Bean Rows", "   ");
                TreeNode bean = OpenTopicsMenuOn(tree, menu, "Bean Rows");
                // The topic is renamed to three spaces through its menu; the node keeping "Bean
                // Rows" below shows the rename was refused.
                RenameThroughMenu(menu.Items.OfType<ToolStripMenuItem>().Single(i => i.Name == "changeNameToolStripMenuItem"), "   ");
                menu.Close();
                return bean;
            });

            Assert.Equal("Bean Rows", OnUI(() => node.Text));
            Assert.Empty(DataAccess.Instance.GetChildTopics(topic.ContextRelationId, false, topic.ContextPath, true));
        }
    }
}
