// An Outlook task as the product holds it.
using System.Runtime.Serialization;

namespace DorneRix.Ralvotro.WCFSharedContracts
{
    [DataContract(IsReference = true)]
    public class TaskItem : Item
    {
        /// <summary>
        /// Passes InfoObjectTypes.Task to the base as the object type, then flags the item as a
        /// task and stores its Outlook entry id, which the base call does not take.
        /// </summary>
        public TaskItem(uint setInfoObjectId, string setName, string setDescription, string setKeyWords, string setOutlookEntryId) : base(setInfoObjectId, setName, setDescription, setKeyWords, InfoObjectTypes.Task)
        {
            IsTask = true;
            OutlookEntryId = setOutlookEntryId;
        }
    }
}
