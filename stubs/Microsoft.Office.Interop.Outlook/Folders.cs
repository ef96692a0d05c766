// Stand-in for Microsoft.Office.Interop.Outlook (the host program, which can't be had here): accounts, stores,
// folders and item collections, held in memory. Collections are indexed from 1 as in Outlook.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Outlook
{
    internal static class EntryIds
    {
        private static int next;

        internal static string New()
        {
            return "00000000AC11" + System.Threading.Interlocked.Increment(ref next).ToString("X8");
        }
    }

    public class Recipient
    {
        public Recipient(string name, string address)
        {
            Name = name;
            Address = address;
        }

        public string Name { get; set; }

        public string Address { get; set; }
    }

    public class AddressEntry
    {
        public AddressEntry(string name, string address)
        {
            Name = name;
            Address = address;
        }

        public string Name { get; set; }

        public string Address { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }

    public class Recipients : IEnumerable
    {
        internal readonly List<Recipient> List = new List<Recipient>();

        public int Count
        {
            get { return List.Count; }
        }

        /// <summary>
        /// The given string becomes both the name and the address, with no address-book lookup;
        /// Outlook keeps a recipient added this way unresolved until it is resolved.
        /// </summary>
        public Recipient Add(string Name)
        {
            Recipient r = new Recipient(Name, Name);
            List.Add(r);
            return r;
        }

        public IEnumerator GetEnumerator()
        {
            return List.GetEnumerator();
        }
    }

    /// <summary>
    /// Only a settable count stands here; in Outlook the collection holds the attachments
    /// themselves and Count is read-only.
    /// </summary>
    public class Attachments
    {
        public int Count { get; set; }
    }

    public class Account
    {
        internal Account(Store deliveryStore, Recipient currentUser)
        {
            DeliveryStore = deliveryStore;
            CurrentUser = currentUser;
        }

        public Store DeliveryStore { get; private set; }

        public Recipient CurrentUser { get; private set; }
    }

    public class Accounts : IEnumerable
    {
        internal readonly List<Account> List = new List<Account>();

        public int Count
        {
            get { return List.Count; }
        }

        public Account this[object index]
        {
            get { return List[(int)index - 1]; }
        }

        public IEnumerator GetEnumerator()
        {
            return List.GetEnumerator();
        }
    }

    public class Stores : IEnumerable
    {
        internal readonly List<Store> List = new List<Store>();

        public int Count
        {
            get { return List.Count; }
        }

        public Store this[object Index]
        {
            get { return List[(int)Index - 1]; }
        }

        public IEnumerator GetEnumerator()
        {
            return List.GetEnumerator();
        }
    }

    /// <summary>
    /// A mail store: a root folder holding Outlook's default folders.
    /// </summary>
    public class Store
    {
        private readonly NameSpace session;
        private readonly MAPIFolder root;
        private readonly Dictionary<OlDefaultFolders, MAPIFolder> defaultFolders = new Dictionary<OlDefaultFolders, MAPIFolder>();

        internal Store(NameSpace session, string displayName)
        {
            this.session = session;
            DisplayName = displayName;
            StoreID = EntryIds.New();
            root = new Folder(session, displayName, StoreID);
            AddDefault(OlDefaultFolders.olFolderInbox, "Inbox");
            AddDefault(OlDefaultFolders.olFolderSentMail, "Sent Items");
            AddDefault(OlDefaultFolders.olFolderDeletedItems, "Deleted Items");
            AddDefault(OlDefaultFolders.olFolderOutbox, "Outbox");
            AddDefault(OlDefaultFolders.olFolderDrafts, "Drafts");
            AddDefault(OlDefaultFolders.olFolderCalendar, "Calendar");
            AddDefault(OlDefaultFolders.olFolderContacts, "Contacts");
            AddDefault(OlDefaultFolders.olFolderJournal, "Journal");
            AddDefault(OlDefaultFolders.olFolderNotes, "Notes");
            AddDefault(OlDefaultFolders.olFolderTasks, "Tasks");
            AddDefault(OlDefaultFolders.olFolderToDo, "To-Do List");
        }

        private void AddDefault(OlDefaultFolders type, string name)
        {
            defaultFolders[type] = root.Folders.Add(name);
        }

        public string DisplayName { get; set; }

        public string StoreID { get; private set; }

        public NameSpace Session
        {
            get { return session; }
        }

        public MAPIFolder GetRootFolder()
        {
            return root;
        }

        /// <summary>
        /// Outlook has more default folders than the constructor adds; asking for a type not added
        /// there throws KeyNotFoundException in this stub.
        /// </summary>
        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType)
        {
            return defaultFolders[FolderType];
        }
    }

    public class MAPIFolder
    {
        private readonly NameSpace session;

        internal MAPIFolder(NameSpace session, string name, string storeId)
        {
            this.session = session;
            Name = name;
            StoreID = storeId;
            EntryID = EntryIds.New();
            Folders = new Folders(this);
            Items = new Items(this);
        }

        public string Name { get; set; }

        public string EntryID { get; private set; }

        public string StoreID { get; private set; }

        public object Parent { get; internal set; }

        public NameSpace Session
        {
            get { return session; }
        }

        public Folders Folders { get; private set; }

        public Items Items { get; private set; }

        /// <summary>
        /// Host side: files the item in this folder; raises the folder's ItemAdd.
        /// </summary>
        public object AddItem(OutlookItem item)
        {
            if (item.Parent != null)
            {
                ((MAPIFolder)item.Parent).Items.List.Remove(item);
            }
            item.Parent = this;
            Items.List.Add(item);
            Items.OnItemAdd(item);
            return item;
        }

        internal object Find(string entryId)
        {
            if (EntryID == entryId)
            {
                return this;
            }
            foreach (OutlookItem item in Items.List)
            {
                if (item.EntryID == entryId)
                {
                    return item;
                }
            }
            foreach (MAPIFolder sub in Folders)
            {
                object found = sub.Find(entryId);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Outlook's newer name for a folder; every folder here is one.
    /// </summary>
    public class Folder : MAPIFolder
    {
        internal Folder(NameSpace session, string name, string storeId) : base(session, name, storeId)
        {
        }
    }

    public class Folders : IEnumerable
    {
        private readonly MAPIFolder parent;
        private readonly List<MAPIFolder> list = new List<MAPIFolder>();

        internal Folders(MAPIFolder parent)
        {
            this.parent = parent;
        }

        public int Count
        {
            get { return list.Count; }
        }

        public MAPIFolder this[object Index]
        {
            get
            {
                if (Index is string)
                {
                    // A name with no matching subfolder gives null in this stub, whereas Outlook
                    // throws a COMException.
                    return list.Find(f => f.Name == (string)Index);
                }
                return list[(int)Index - 1];
            }
        }

        /// <summary>
        /// Type is ignored and a name already in use gives a second folder of that name; Outlook
        /// creates the given folder type and refuses a duplicate name.
        /// </summary>
        public MAPIFolder Add(string Name, object Type = null)
        {
            MAPIFolder folder = new Folder(parent.Session, Name, parent.StoreID);
            folder.Parent = parent;
            list.Add(folder);
            return folder;
        }

        internal void Add(MAPIFolder folder)
        {
            list.Add(folder);
        }

        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }
    }

    public class Items : IEnumerable
    {
        private readonly MAPIFolder folder;
        internal readonly List<OutlookItem> List = new List<OutlookItem>();

        internal Items(MAPIFolder folder)
        {
            this.folder = folder;
        }

        public event ItemsEvents_ItemAddEventHandler ItemAdd;

        public int Count
        {
            get { return List.Count; }
        }

        /// <summary>
        /// Only numbers are accepted, and a string throws InvalidCastException on the cast; Outlook
        /// also takes a string matched against each item's default property.
        /// </summary>
        public object this[object Index]
        {
            get { return List[(int)Index - 1]; }
        }

        internal void OnItemAdd(object item)
        {
            if (ItemAdd != null)
            {
                ItemAdd(item);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return List.GetEnumerator();
        }
    }
}
