/*
 * Holds change-tracking data for one item: an entry id, a subject, a changed flag and an item
 * type, with no logic of its own.
 */
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using Microsoft.Office.Tools.Outlook;
using OutlookAddIn;

namespace OutlookAddIn
{
  public class TaskChangeTracker : IChangeTrackingItem
  {
    public string EntryId
    {
      get;
      set;
    }

    /// <summary>
    /// Starts as Task, but the ItemType setter can overwrite it with any other value.
    /// </summary>
    private ItemChangeTrackingType itemType = ItemChangeTrackingType.Task;
    public ItemChangeTrackingType ItemType
    {
      get
      {
        return itemType;
      }
      set
      {
        itemType = value;
      }
    }

    public bool HasChanged
    {
      get;
      set;
    }

    public string Subject
    {
      get;
      set;
    }

  }
}
