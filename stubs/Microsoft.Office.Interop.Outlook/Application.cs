// Stand-in for Microsoft.Office.Interop.Outlook (the host program, which can't be had here): the application, its
// session and explorers. Everything is held in memory; the methods marked "host side" are what the example host
// (stubs/OutlookHost) calls in place of a user, and they raise the events the add-in subscribes.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Outlook
{
    public delegate void ApplicationEvents_11_NewMailExEventHandler(string EntryIDCollection);
    public delegate void ApplicationEvents_11_NewMailEventHandler();
    public delegate void ApplicationEvents_11_ItemSendEventHandler(object Item, ref bool Cancel);
    public delegate void ApplicationEvents_11_QuitEventHandler();
    public delegate void ExplorerEvents_10_SelectionChangeEventHandler();
    public delegate void ExplorersEvents_NewExplorerEventHandler(Explorer Explorer);
    public delegate void ItemsEvents_ItemAddEventHandler(object Item);

    public interface ApplicationEvents_11_Event
    {
        event ApplicationEvents_11_NewMailExEventHandler NewMailEx;
        event ApplicationEvents_11_NewMailEventHandler NewMail;
        event ApplicationEvents_11_ItemSendEventHandler ItemSend;
        event ApplicationEvents_11_QuitEventHandler Quit;
    }

    public class Application : ApplicationEvents_11_Event
    {
        private readonly NameSpace session;
        private readonly Explorers explorers = new Explorers();
        private ApplicationEvents_11_QuitEventHandler quit;
        private Inspector activeInspector;

        /// <summary>
        /// Host side: an Outlook with one account whose store holds the default folders, and one explorer.
        /// </summary>
        public Application(string userName, string userAddress)
        {
            session = new NameSpace(this);
            session.AddAccount(userName, userAddress);
            explorers.Add(new Explorer(this));
        }

        public event ApplicationEvents_11_NewMailExEventHandler NewMailEx;
        public event ApplicationEvents_11_NewMailEventHandler NewMail;
        public event ApplicationEvents_11_ItemSendEventHandler ItemSend;

        event ApplicationEvents_11_QuitEventHandler ApplicationEvents_11_Event.Quit
        {
            add { quit += value; }
            remove { quit -= value; }
        }

        public NameSpace Session
        {
            get { return session; }
        }

        public Explorers Explorers
        {
            get { return explorers; }
        }

        public Explorer ActiveExplorer()
        {
            return explorers.Count > 0 ? explorers[1] : null;
        }

        public Inspector ActiveInspector()
        {
            return activeInspector;
        }

        /// <summary>
        /// Host side: an item opened in its own window becomes the active inspector.
        /// </summary>
        internal void OpenInspector(object item)
        {
            activeInspector = new Inspector(item);
        }

        public NameSpace GetNamespace(string Type)
        {
            return session;
        }

        public object CreateItem(OlItemType ItemType)
        {
            switch (ItemType)
            {
                case OlItemType.olContactItem:
                    return new ContactItem(session);
                case OlItemType.olTaskItem:
                    return new TaskItem(session);
                case OlItemType.olNoteItem:
                    return new NoteItem(session);
                case OlItemType.olAppointmentItem:
                    return new AppointmentItem(session);
                default:
                    return new MailItem(session);
            }
        }

        /// <summary>
        /// Host side: a mail arrives in the inbox; raises NewMail and NewMailEx with its entry id.
        /// </summary>
        public void ReceiveMail(MailItem mail)
        {
            session.GetDefaultFolder(OlDefaultFolders.olFolderInbox).AddItem(mail);
            if (NewMail != null)
            {
                NewMail();
            }
            if (NewMailEx != null)
            {
                NewMailEx(mail.EntryID);
            }
        }

        /// <summary>
        /// Host side: the user sends a mail; raises ItemSend and, unless cancelled, files it in Sent Items.
        /// </summary>
        public void SendMail(MailItem mail)
        {
            bool cancel = false;
            if (ItemSend != null)
            {
                ItemSend(mail, ref cancel);
            }
            if (!cancel)
            {
                mail.SentOn = System.DateTime.Now;
                session.GetDefaultFolder(OlDefaultFolders.olFolderSentMail).AddItem(mail);
            }
        }

        /// <summary>
        /// Closes Outlook: raises the Quit event.
        /// </summary>
        public void Quit()
        {
            if (quit != null)
            {
                quit();
            }
        }
    }

    public class NameSpace
    {
        private readonly Application application;
        private readonly Accounts accounts = new Accounts();
        private readonly Stores stores = new Stores();

        internal NameSpace(Application application)
        {
            this.application = application;
        }

        public Application Application
        {
            get { return application; }
        }

        public Accounts Accounts
        {
            get { return accounts; }
        }

        public Stores Stores
        {
            get { return stores; }
        }

        /// <summary>
        /// The root folders of every store.
        /// </summary>
        public Folders Folders
        {
            get
            {
                Folders roots = new Folders(null);
                foreach (Store s in stores)
                {
                    roots.Add(s.GetRootFolder());
                }
                return roots;
            }
        }

        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType)
        {
            return stores[1].GetDefaultFolder(FolderType);
        }

        public MAPIFolder GetFolderFromID(string EntryIDFolder, object EntryIDStore = null)
        {
            return GetItemFromID(EntryIDFolder, EntryIDStore) as MAPIFolder;
        }

        /// <summary>
        /// The item or folder with this entry id in any store; a COMException when there is none, as in Outlook.
        /// </summary>
        public dynamic GetItemFromID(string EntryIDItem, object EntryIDStore = null)
        {
            foreach (Store s in stores)
            {
                object found = s.GetRootFolder().Find(EntryIDItem);
                if (found != null)
                {
                    return found;
                }
            }
            throw new System.Runtime.InteropServices.COMException("The item could not be found.");
        }

        /// <summary>
        /// Host side: adds an account with its own store.
        /// </summary>
        public Account AddAccount(string userName, string userAddress)
        {
            Store store = new Store(this, userName);
            stores.List.Add(store);
            Account account = new Account(store, new Recipient(userName, userAddress));
            accounts.List.Add(account);
            return account;
        }
    }

    public class Explorers : IEnumerable
    {
        private readonly List<Explorer> list = new List<Explorer>();

        public event ExplorersEvents_NewExplorerEventHandler NewExplorer;

        public int Count
        {
            get { return list.Count; }
        }

        public Explorer this[object index]
        {
            get { return list[(int)index - 1]; }
        }

        /// <summary>
        /// Host side: a new explorer window opens; raises NewExplorer.
        /// </summary>
        public Explorer Add(Explorer explorer)
        {
            list.Add(explorer);
            if (NewExplorer != null)
            {
                NewExplorer(explorer);
            }
            return explorer;
        }

        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }
    }

    public class Explorer
    {
        private readonly Application application;
        private readonly Selection selection = new Selection();
        private readonly Microsoft.Office.Core.CommandBars commandBars = new Microsoft.Office.Core.CommandBars();

        public Explorer(Application application)
        {
            this.application = application;
            CurrentFolder = application.Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox);
        }

        public event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;

        public NameSpace Session
        {
            get { return application.Session; }
        }

        public Selection Selection
        {
            get { return selection; }
        }

        public Microsoft.Office.Core.CommandBars CommandBars
        {
            get { return commandBars; }
        }

        public MAPIFolder CurrentFolder { get; set; }

        public int Left { get; set; }

        public int Top { get; set; }

        public void Activate()
        {
        }

        public void Display()
        {
        }

        public void ClearSelection()
        {
            selection.List.Clear();
        }

        public void AddToSelection(object Item)
        {
            selection.List.Add(Item);
            if (SelectionChange != null)
            {
                SelectionChange();
            }
        }

        /// <summary>
        /// Host side: the user selects these items; raises SelectionChange.
        /// </summary>
        public void Select(params object[] items)
        {
            selection.List.Clear();
            selection.List.AddRange(items);
            if (SelectionChange != null)
            {
                SelectionChange();
            }
        }
    }

    /// <summary>
    /// The selected items of an explorer, indexed from 1 as in Outlook.
    /// </summary>
    public class Selection : IEnumerable
    {
        internal readonly List<object> List = new List<object>();

        public int Count
        {
            get { return List.Count; }
        }

        public object this[object Index]
        {
            get { return List[(int)Index - 1]; }
        }

        public IEnumerator GetEnumerator()
        {
            return List.GetEnumerator();
        }
    }

    public class Inspector
    {
        private readonly Microsoft.Office.Interop.Word.Document wordEditor = new Microsoft.Office.Interop.Word.Document();

        public Inspector(object currentItem)
        {
            CurrentItem = currentItem;
        }

        public object CurrentItem { get; private set; }

        public object WordEditor
        {
            get { return wordEditor; }
        }

        public void Activate()
        {
        }
    }
}
