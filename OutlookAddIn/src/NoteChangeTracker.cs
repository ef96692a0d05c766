/*
 * Records change-tracking state for one note: entry id, subject and a changed flag.
 */
using DorneRix.Ralvotro.WCFOutlookService;
using DorneRix.Ralvotro.CommonTypes;

namespace OutlookAddIn
{
    public class NoteChangeTracker : IChangeTrackingItem
    {
        public string EntryId { get; set; }

        /// <summary>
        /// Preset to Note, though the public setter can replace it.
        /// </summary>
        private ItemChangeTrackingType itemType = ItemChangeTrackingType.Note;
        public ItemChangeTrackingType ItemType { get { return itemType; } set { itemType = value; } }

        public bool HasChanged { get; set; }

        public string Subject { get; set; }
    }
}
