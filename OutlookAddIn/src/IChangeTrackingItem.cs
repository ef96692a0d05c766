// What the add-in records about an Outlook item it tracks for changes (TaskChangeTracker, NoteChangeTracker,
// MeetingChangeTracker), and the kinds of item tracked.
namespace OutlookAddIn
{
    public enum ItemChangeTrackingType
    {
        Task,
        Note,
        Meeting
    }

    public interface IChangeTrackingItem
    {
        string EntryId { get; set; }

        ItemChangeTrackingType ItemType { get; set; }

        bool HasChanged { get; set; }

        string Subject { get; set; }
    }
}
