// WCFSharedContracts - cloning a topic with its members and typing an item by its file extension.
using DorneRix.Ralvotro.WCFSharedContracts;
using Xunit;

namespace Ralvotro.Tests.Foundation
{
    public partial class FoundationTests
    {
        /// <summary>
        /// The topic starts with id 7 and one member relation; every check below compares the copy
        /// with these inputs.
        /// </summary>
        [Fact]
        public void CopyTopicKeepsValuesAndMembers()
        {
            var topic = new InfoObjectRalvotro(7, "Projects", "All projects", "plan", "Projects", InfoObjectTypes.Topic);
            var member = new Item(8, "Plan.docx", string.Empty, string.Empty, InfoObjectTypes.Item);
            // The relation's source is the item and its target the topic, so the copy can be
            // checked for keeping the very same item instance as its member.
            topic.Relations.Add(new RelationMemberOfTopic(1, RelationTypes.MemberOfTopic, member, topic, @"Projects\Plan.docx", false, false, 0));

            InfoObjectRalvotro copy = ObjectCloning.CopyTopic(topic);

            Assert.NotSame(topic, copy);
            // Six values are compared at once as boxed objects; the id is written 7u because a
            // boxed int 7 does not equal a boxed uint 7.
            Assert.Equal(new object[] { 7u, "Projects", "All projects", "Projects", true, true },
                         new object[] { copy.InfoObjectId, copy.CurrentValue, copy.Description, copy.ContextPath, copy.IsTopic, copy.IsRootTopic });
            // Assert.Single fails unless exactly one relation was copied, and returns it so that
            // its source can be checked by reference.
            Assert.Same(member, Assert.Single(copy.Relations).Source);
            Assert.True(copy.GeneralItemTypes.GetIsType(GlobalsAkin.TopicOnly));
        }

        [Fact]
        public void FileExtensionGivesItemTypes()
        {
            // The extension is set after construction, in upper case and without a dot, the form
            // the item types are looked up by.
            var item = new Item(9, "Report.docx", string.Empty, string.Empty, InfoObjectTypes.Item) { FileExtension = "DOCX" };

            Assert.True(item.IsWord && item.IsContentSearchable);
            Assert.True(item.GeneralItemTypes.GetIsType(GlobalsAkin.Word) && item.GeneralItemTypes.GetIsType(GlobalsAkin.Item));
            // The Excel type stays clear, so the DOCX extension sets only the Word-related types
            // and not every type.
            Assert.False(item.GeneralItemTypes.GetIsType(GlobalsAkin.Excel));

            // An extension of no known type keeps the types the item has.
            item.FileExtension = "XYZ";
            Assert.True(item.GeneralItemTypes.GetIsType(GlobalsAkin.Word) && item.GeneralItemTypes.GetIsType(GlobalsAkin.Item));
        }
    }
}
