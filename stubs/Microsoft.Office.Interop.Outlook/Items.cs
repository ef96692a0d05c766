// Stand-in for Microsoft.Office.Interop.Outlook (the host program, which can't be had here): mail, contact, task,
// note, appointment and meeting items, held in memory. OutlookItem is the stand-in's own common base.
using System;

namespace Microsoft.Office.Interop.Outlook
{
    public abstract class OutlookItem
    {
        private readonly NameSpace session;

        internal OutlookItem(NameSpace session)
        {
            this.session = session;
            // Every item gets an entry id as soon as it is built; in Outlook a new item's EntryID
            // stays empty until it is first saved.
            EntryID = EntryIds.New();
            CreationTime = DateTime.Now;
        }

        public string EntryID { get; private set; }

        public string Subject { get; set; }

        public string Body { get; set; }

        public dynamic RTFBody { get; set; }

        public DateTime CreationTime { get; set; }

        public object Parent { get; internal set; }

        public NameSpace Session
        {
            get { return session; }
        }

        internal abstract OlDefaultFolders DefaultFolder { get; }

        /// <summary>
        /// Opens the item in its own window (the active inspector); nothing is drawn here.
        /// </summary>
        public void Display(object Modal = null)
        {
            // Modal is ignored; Outlook shows the window modally when it is true.
            DisplayCount++;
            session.Application.OpenInspector(this);
        }

        /// <summary>
        /// Host side: how often the item was shown.
        /// </summary>
        public int DisplayCount { get; private set; }

        /// <summary>
        /// Saves a new item into the default folder of its kind.
        /// </summary>
        public void Save()
        {
            // An item already in a folder is left where it is, since its changes already live in
            // memory; only a new item is filed.
            if (Parent == null)
            {
                session.GetDefaultFolder(DefaultFolder).AddItem(this);
            }
        }

        public void Close(OlInspectorClose SaveMode)
        {
            // Any other mode does nothing here, so olPromptForSave discards without asking,
            // whereas Outlook asks the user when the item has unsaved changes.
            if (SaveMode == OlInspectorClose.olSave)
            {
                Save();
            }
        }
    }

    public class MailItem : OutlookItem
    {
        public MailItem(NameSpace session) : base(session)
        {
            BodyFormat = OlBodyFormat.olFormatPlain;
            Attachments = new Attachments();
            Recipients = new Recipients();
            // Both times are set at creation; Outlook reports a far-future placeholder for a mail
            // not yet sent or received.
            SentOn = DateTime.Now;
            ReceivedTime = DateTime.Now;
        }

        internal override OlDefaultFolders DefaultFolder
        {
            get { return OlDefaultFolders.olFolderDrafts; }
        }

        public OlBodyFormat BodyFormat { get; set; }

        public string HTMLBody { get; set; }

        public string SenderName { get; set; }

        public string SenderEmailAddress { get; set; }

        public AddressEntry Sender { get; set; }

        public string SentOnBehalfOfName { get; set; }

        public string To { get; set; }

        public string CC { get; set; }

        public string BCC { get; set; }

        public DateTime SentOn { get; set; }

        public DateTime ReceivedTime { get; set; }

        public string TaskSubject { get; set; }

        public string Companies { get; set; }

        public Attachments Attachments { get; private set; }

        public Recipients Recipients { get; private set; }
    }

    public interface _ContactItem
    {
        void Display(object Modal = null);

        void Close(OlInspectorClose SaveMode);
    }

    public class ContactItem : OutlookItem, _ContactItem
    {
        public ContactItem(NameSpace session) : base(session)
        {
        }

        internal override OlDefaultFolders DefaultFolder
        {
            get { return OlDefaultFolders.olFolderContacts; }
        }

        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string Title { get; set; }
        public string Suffix { get; set; }
        public string CompanyName { get; set; }
        public string JobTitle { get; set; }
        public string WebPage { get; set; }
        public string AssistantName { get; set; }
        public string YomiFirstName { get; set; }
        public string YomiLastName { get; set; }
        public string YomiCompanyName { get; set; }
        public string Email1Address { get; set; }
        public string Email1AddressType { get; set; }
        public string Email1DisplayName { get; set; }
        public string Email2Address { get; set; }
        public string Email2AddressType { get; set; }
        public string Email2DisplayName { get; set; }
        public string Email3Address { get; set; }
        public string Email3AddressType { get; set; }
        public string Email3DisplayName { get; set; }
        public string HomeTelephoneNumber { get; set; }
        public string Home2TelephoneNumber { get; set; }
        public string HomeFaxNumber { get; set; }
        public string MobileTelephoneNumber { get; set; }
        public string BusinessTelephoneNumber { get; set; }
        public string Business2TelephoneNumber { get; set; }
        public string BusinessFaxNumber { get; set; }
        public string CompanyMainTelephoneNumber { get; set; }
        public string AssistantTelephoneNumber { get; set; }
        public string CarTelephoneNumber { get; set; }
        public string OtherTelephoneNumber { get; set; }
        public string OtherFaxNumber { get; set; }
        public string PagerNumber { get; set; }
        public string PrimaryTelephoneNumber { get; set; }
        public string IMAddress { get; set; }
        public string MailingAddress { get; set; }
        public string HomeAddress { get; set; }
        public string HomeAddressStreet { get; set; }
        public string HomeAddressCity { get; set; }
        public string HomeAddressState { get; set; }
        public string HomeAddressPostalCode { get; set; }
        public string HomeAddressCountry { get; set; }
        public string HomeAddressPostOfficeBox { get; set; }
        public string BusinessAddress { get; set; }
        public string BusinessAddressStreet { get; set; }
        public string BusinessAddressCity { get; set; }
        public string BusinessAddressState { get; set; }
        public string BusinessAddressPostalCode { get; set; }
        public string BusinessAddressCountry { get; set; }
        public string BusinessAddressPostOfficeBox { get; set; }
    }

    public class TaskItem : OutlookItem
    {
        public TaskItem(NameSpace session) : base(session)
        {
            RTFBody = new byte[0];
            StartDate = DateTime.Now;
            DueDate = DateTime.Now;
        }

        internal override OlDefaultFolders DefaultFolder
        {
            get { return OlDefaultFolders.olFolderTasks; }
        }

        public DateTime StartDate { get; set; }
        public DateTime DueDate { get; set; }
        public string Owner { get; set; }
        public OlTaskOwnership Ownership { get; set; }
        public int Ordinal { get; set; }
        /// <summary>
        /// Left at its default, olImportanceLow, whereas Outlook gives a new task normal
        /// importance.
        /// </summary>
        public OlImportance Importance { get; set; }
        public bool IsRecurring { get; set; }
        public OlTaskStatus Status { get; set; }
        public bool TeamTask { get; set; }
        public int TotalWork { get; set; }
        public string Categories { get; set; }
    }

    public class NoteItem : OutlookItem
    {
        public NoteItem(NameSpace session) : base(session)
        {
        }

        internal override OlDefaultFolders DefaultFolder
        {
            get { return OlDefaultFolders.olFolderNotes; }
        }
    }

    public class AppointmentItem : OutlookItem
    {
        public AppointmentItem(NameSpace session) : base(session)
        {
            Recipients = new Recipients();
            Start = DateTime.Now;
        }

        internal override OlDefaultFolders DefaultFolder
        {
            get { return OlDefaultFolders.olFolderCalendar; }
        }

        public string Organizer { get; set; }

        public DateTime Start { get; set; }

        public Recipients Recipients { get; private set; }
    }

    public class MeetingItem : OutlookItem
    {
        public MeetingItem(NameSpace session) : base(session)
        {
            Recipients = new Recipients();
            SentOn = DateTime.Now;
        }

        internal override OlDefaultFolders DefaultFolder
        {
            get { return OlDefaultFolders.olFolderCalendar; }
        }

        public string SenderName { get; set; }

        public string SenderEmailAddress { get; set; }

        public DateTime SentOn { get; set; }

        public Recipients Recipients { get; private set; }
    }
}
