// An Outlook note as the product holds it.
using System.Runtime.Serialization;

namespace DorneRix.Ralvotro.WCFSharedContracts
{
    [DataContract(IsReference = true)]
    public class NoteItem : Item
    {
        /// <summary>
        /// This is the only item here whose constructor takes an Outlook entry id. It is stored on
        /// the base OutlookEntryId, and IsNote is set, after the base is tagged as Note.
        /// </summary>
        public NoteItem(uint setInfoObjectId, string setName, string setDescription, string setKeyWords, string setOutlookEntryId) : base(setInfoObjectId, setName, setDescription, setKeyWords, InfoObjectTypes.Note)
        {
            IsNote = true;
            OutlookEntryId = setOutlookEntryId;
        }
    }
}
