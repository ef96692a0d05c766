/*
 * Records change-tracking state for one meeting: entry id, subject and a changed flag.
 */
using DorneRix.Ralvotro.WCFOutlookService;
using DorneRix.Ralvotro.CommonTypes;

namespace OutlookAddIn
{
    public class MeetingChangeTracker : IChangeTrackingItem
    {
        public string EntryId { get; set; }

        /// <summary>
        /// Preset to Meeting, though the public setter can replace it.
        /// </summary>
        private ItemChangeTrackingType itemType = ItemChangeTrackingType.Meeting;
        public ItemChangeTrackingType ItemType { get { return itemType; } set { itemType = value; } }

        public bool HasChanged { get; set; }

        public string Subject { get; set; }

    }
}
