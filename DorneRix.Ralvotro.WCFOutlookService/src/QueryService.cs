/*
 * Exposes the Outlook add-in's query operations over WCF and runs them against the Outlook objects
 * held by the instance. Calls fall into two groups. Operations such as the scan and export
 * starters forward their arguments to delegates the host assigns, and return a default response
 * when none is set. Lookup and display operations resolve items by EntryID through the explorer's
 * session, convert them into the shared contract types and release the COM reference. Lookup
 * failures are swallowed so that the caller receives null. The explorer and application must come
 * through the two-argument constructor before any lookup or display call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.ServiceModel;
using DorneRix.Ralvotro.WCFSharedContracts;
using DorneRix.Ralvotro.CommonTypes;
using Office = Microsoft.Office.Interop.Outlook;


namespace DorneRix.Ralvotro.WCFOutlookService
{
    /// <summary>
    /// InstanceContextMode.Single makes one instance serve every call, so the explorer, status and
    /// handlers the host sets on it are shared by all clients.
    /// </summary>
    [ServiceBehavior(InstanceContextMode=InstanceContextMode.Single)]
    public class QueryService : IQueryService, IClientService
    {
        #region Constructors

        /// <summary>
        /// Leaves the explorer and application null; lookups then fail inside their catch blocks
        /// and return null, and SetSelectedItemInFolder does nothing.
        /// </summary>
        public QueryService()
        {
        }

        /// <summary>
        /// The explorer supplies the session used for every EntryID lookup and the window that
        /// SetSelectedItemInFolder drives; the application is used only to reach the active
        /// inspector after an item opens.
        /// </summary>
        public QueryService(Office.Explorer setOutlookExplorer, Office.Application setOutlookApp)
        {
            this.outlookExplorer = setOutlookExplorer;
            this.outlookApp = setOutlookApp;
        }

        #endregion

        #region Members

        /// <summary>
        /// The service only forwards to this handler and returns its response unchanged.
        /// </summary>
        public InitiateOutlookItemsContentFileOutputDelegate InitiateOutlookItemsContentFileOutputHandler { get; set; }
        /// <summary>
        /// Contacts, tasks, notes and calendar starters share one delegate type, each taking only
        /// the runTrace flag.
        /// </summary>
        public InitiateScanIndexingDelegate InitiateContactsScanIndexingHandler { get; set; }
        public InitiateScanIndexingDelegate InitiateTasksScanIndexingHandler { get; set; }
        public InitiateScanIndexingDelegate InitiateNotesScanIndexingHandler { get; set; }
        public InitiateScanIndexingDelegate InitiateCalendarScanIndexingHandler { get; set; }
        public InitiateEmailScanIndexingDelegate InitiateEmailScanIndexingHandler { get; set; }
        /// <summary>
        /// When unset, an interrupt request is silently ignored.
        /// </summary>
        public Action InterruptOutlookItemScanHandler { get; set; }

        public Action SignalAkinServicePresenceHandler { get; set; }
        
        private Office.Explorer outlookExplorer;
        private Office.Application outlookApp;
        /// <summary>
        /// Within this class only the initializer sets this, so the status stays Running and
        /// ConfirmServiceIsListening returns true.
        /// </summary>
        private QueryServiceStatus serviceStatus = QueryServiceStatus.Running;

        /// <summary>
        /// These back the three properties below and are invoked from SetSelectedAkinTopic,
        /// SetSelectedAkinItem and UpdateItemContext, each of which does nothing when its delegate
        /// is null.
        /// </summary>
        private SetSelectedAkinObjectDelegate selectedAkinTopicSelectionHandler;
        private SetSelectedAkinObjectDelegate selectedAkinItemSelectionHandler;
        private UpdateItemContextDelegate updateItemContextHandler;
        #endregion

        #region Properties

        public UpdateItemContextDelegate UpdateItemContextHandler
        {
            get
            {
                return this.updateItemContextHandler;
            }
            set
            {
                this.updateItemContextHandler = value;
            }
        }
        
        public SetSelectedAkinObjectDelegate SelectedAkinItemSelectionHandler
        {
            get
            {
                return this.selectedAkinItemSelectionHandler;
            }
            set
            {
                this.selectedAkinItemSelectionHandler = value;
            }
        }

        public SetSelectedAkinObjectDelegate SelectedAkinTopicSelectionHandler
        {
            get
            {
                return this.selectedAkinTopicSelectionHandler;
            }
            set
            {
                this.selectedAkinTopicSelectionHandler = value;
            }
        }

        /// <summary>
        /// Backs CreateContactItem; its string result goes straight back to the WCF caller.
        /// </summary>
        public CreateContactItemDelegate AppOperationCreateContactItemHandler { get; set; }
        #endregion

        #region Public Methods

        public bool ConfirmServiceIsListening()
        {
            // Ok counts as listening as well as Running; any other status yields false.
            if (this.serviceStatus == QueryServiceStatus.Running || this.serviceStatus == QueryServiceStatus.Ok)
            {
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// Because the contract marks this one-way, an exception from the handler is not reported
        /// back to the caller.
        /// </summary>
        public void SignalAkinServicePresence()
        {
            if (this.SignalAkinServicePresenceHandler != null)
            {
                this.SignalAkinServicePresenceHandler();
            }
        }

        public void InterruptOutlookItemScan()
        {
            if (this.InterruptOutlookItemScanHandler != null)
            {
                this.InterruptOutlookItemScanHandler();
            }
        }

        /// <summary>
        /// With no handler assigned, the caller gets a freshly constructed WCFOpResponse carrying
        /// whatever defaults that type has.
        /// </summary>
        public WCFOpResponse InitiateOutlookItemsContentFileOutput(int getTopNEmails, int getTopNTerms, bool getAllAccounts, bool runTrace)
        {
            WCFOpResponse resp = new WCFOpResponse();
            if (this.InitiateOutlookItemsContentFileOutputHandler != null)
            {
                resp = InitiateOutlookItemsContentFileOutputHandler(getTopNEmails, getTopNTerms, getAllAccounts, runTrace);
            } else {
                return resp;
            }
            return resp;
        }

        /// <summary>
        /// Same pattern as the export starter: the delegate's response, or a new default response.
        /// </summary>
        public WCFOpResponse InitiateContactsScanIndexing(bool runTrace)
        {
            WCFOpResponse resp = new WCFOpResponse();
            if (this.InitiateContactsScanIndexingHandler != null)
            {
                resp = InitiateContactsScanIndexingHandler(runTrace);
            } else {
                return resp;
            }
            return resp;
        }

        /// <summary>
        /// No try block wraps the handler, so its exceptions propagate to WCF instead of becoming a
        /// default response.
        /// </summary>
        public WCFOpResponse InitiateTasksScanIndexing(bool runTrace)
        {
            WCFOpResponse resp = new WCFOpResponse();
            if (this.InitiateTasksScanIndexingHandler != null)
            {
                resp = InitiateTasksScanIndexingHandler(runTrace);
            }
            return resp;
        }

        public WCFOpResponse InitiateNotesScanIndexing(bool runTrace)
        {
            WCFOpResponse resp = new WCFOpResponse();
            if (this.InitiateNotesScanIndexingHandler != null)
            {
                resp = InitiateNotesScanIndexingHandler(runTrace);
            }
            return resp;
        }

        public WCFOpResponse InitiateCalendarScanIndexing(bool runTrace)
        {
            WCFOpResponse resp = new WCFOpResponse();
            if (this.InitiateCalendarScanIndexingHandler != null)
            {
                resp = InitiateCalendarScanIndexingHandler(runTrace);
            }
            return resp;
        }

        /// <summary>
        /// Null IDs or a negative index reach the handler exactly as the caller sent them.
        /// </summary>
        public WCFOpResponse InitiateEmailScanIndexing(string LastFolderEntryId, string LastEmailEntryId, int IndexOfLastEmail)
        {
            WCFOpResponse resp = new WCFOpResponse();
            if (this.InitiateEmailScanIndexingHandler != null)
            {
                resp = InitiateEmailScanIndexingHandler(LastFolderEntryId, LastEmailEntryId, IndexOfLastEmail);
            }
            return resp;
        }

        /// <summary>
        /// Null comes back both when no handler is set and when the handler itself returns null, so
        /// callers cannot tell these cases apart.
        /// </summary>
        public string CreateContactItem(ContactComplete grpContact)
        {
            if (this.AppOperationCreateContactItemHandler != null)
            {
                return this.AppOperationCreateContactItemHandler(grpContact);
            }
            return null;
        }

        /// <summary>
        /// Every exception in the try block is swallowed, so a failed lookup, a failed conversion
        /// or an unset explorer all produce null.
        /// </summary>
        public EmailItemAkin GetEmailItemByEntryId(string entryId, string storeId)
        {
            EmailItemAkin retItem = null;
            try
            {
                // A null or empty storeId uses the single-argument lookup against the default
                // store; otherwise the store ID is passed along to locate the item.
                Office.MailItem emlItem = string.IsNullOrEmpty(storeId)
                    ? this.outlookExplorer.Session.GetItemFromID(entryId)
                    : this.outlookExplorer.Session.GetItemFromID(entryId, storeId);
                // The converter throws ArgumentNullException for a null item, which the catch also
                // turns into a null result.
                retItem = GetAkinEmailItemFromOutlookMailItem(emlItem);
                // The item's fields are already copied into the contract object, so the COM
                // reference is dropped at once.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(emlItem);
                emlItem = null;
            } catch { }

            return retItem;
        }

        /// <summary>
        /// Selects and opens an email item in a folder
        /// </summary>
        /// <param name="folderEntryId">
        /// The EntryId of the folder where the Mailitem is stored.
        /// </param>
        /// <param name="itemEntryId">
        /// The EntryId of the Mailitem.
        /// </param>
        public void SetSelectedItemInFolder(string folderEntryId, string itemEntryId)
        {
            // Nothing happens without an explorer, or when the folder or mail item lookup returns
            // null.
            if (this.outlookExplorer != null)
            {
                Office.MAPIFolder itemMapiFolder = this.outlookExplorer.Session.GetFolderFromID(folderEntryId);
                if (itemMapiFolder != null)
                {
                    // The explorer window is activated before its folder is changed.
                    this.outlookExplorer.Activate();
                    this.outlookExplorer.CurrentFolder = itemMapiFolder;
                    // A second default folder is chosen so the explorer can be moved away from the
                    // target folder and back; using Deleted Items when the target is the Inbox
                    // keeps the two folders different.
                    Office.MAPIFolder selectAfterFolder = null;
                    // The comparison uses the folder's display name exactly as written, so only a
                    // folder named "Inbox" takes the first branch.
                    if (itemMapiFolder.Name == "Inbox")
                    {
                        selectAfterFolder = this.outlookExplorer.Session.GetDefaultFolder(Office.OlDefaultFolders.olFolderDeletedItems);
                    } else {
                        selectAfterFolder = this.outlookExplorer.Session.GetDefaultFolder(Office.OlDefaultFolders.olFolderInbox);
                    }

                    // The item lookup passes only the entry ID, without a store ID.
                    Office.MailItem itemMailItem = this.outlookExplorer.Session.GetItemFromID(itemEntryId);
                    if (itemMailItem != null)
                    {
                        // The selection is replaced while the target folder is current, before the
                        // detour through the other folder.
                        this.outlookExplorer.ClearSelection();
                        this.outlookExplorer.AddToSelection(itemMailItem);
                        // If the default folder cannot be resolved, the detour is skipped and the
                        // target folder is simply displayed.
                        if (selectAfterFolder != null)
                        {
                            this.outlookExplorer.CurrentFolder = selectAfterFolder;
                            this.outlookExplorer.Display();
                        }
                        // The target folder is made current again and displayed last, so the
                        // explorer ends on the folder holding the selected item.
                        this.outlookExplorer.CurrentFolder = itemMapiFolder;
                        this.outlookExplorer.Display();
                        // The IsComObject check comes first because ReleaseComObject throws for
                        // objects that are not COM wrappers.
                        if (System.Runtime.InteropServices.Marshal.IsComObject(itemMailItem)) System.Runtime.InteropServices.Marshal.ReleaseComObject(itemMailItem);
                        itemMailItem = null;
                    }
                    // The folder wrapper is released whether or not the mail item was found.
                    if (System.Runtime.InteropServices.Marshal.IsComObject(itemMapiFolder)) System.Runtime.InteropServices.Marshal.ReleaseComObject(itemMapiFolder);
                    itemMapiFolder = null;
                }
            }
        }

        /// <summary>
        /// As with email lookups, any exception yields null, including a null result from the
        /// converter when the item is missing.
        /// </summary>
        public ContactComplete GetContactItemByEntryId(string entryId, string storeId)
        {
            ContactComplete retContactItem = null;
            try
            {
                Office.ContactItem contItem = this.outlookExplorer.Session.GetItemFromID(entryId);
                retContactItem = GetAkinContactItemFromOutlookContactItem(contItem);
                // The contact's fields are already copied, so the COM reference is released here.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(contItem);
                contItem = null;
            } catch { }
            return retContactItem;
        }

        /// <summary>
        /// Returns null on any failure; the converter reads the task's RTF body, so that read
        /// happens inside the try as well.
        /// </summary>
        public TaskItem GetTaskItemByEntryId(string entryId, string storeId)
        {
            TaskItem retTaskItem = null;
            try
            {
                Office.TaskItem taskItem = this.outlookExplorer.Session.GetItemFromID(entryId);
                retTaskItem = GetAkinTaskItemFromOutlookTaskItem(taskItem);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(taskItem);
                taskItem = null;
            } catch { }
            return retTaskItem;
        }

        public NoteItem GetNoteItemByEntryId(string entryId, string storeId)
        {
            NoteItem retNoteItem = null;
            try
            {
                Office.NoteItem outNoteItem = this.outlookExplorer.Session.GetItemFromID(entryId);
                retNoteItem = GetAkinNoteItemFromOutlookNoteItem(outNoteItem);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(outNoteItem);
                outNoteItem = null;
            } catch { }
            return retNoteItem;
        }

        /// <summary>
        /// Calendar lookups accept either an appointment or a meeting item, with appointments
        /// tested first; anything else, or a failed lookup, yields null.
        /// </summary>
        public EventItem GetCalendarItemByEntryId(string entryId, string storeId)
        {
            EventItem retEvtItem = null;
            try
            {
                // The result is held as object so it can be tested against both interfaces with
                // as, which gives null instead of throwing on a mismatch.
                object evtItem = this.outlookExplorer.Session.GetItemFromID(entryId);
                Office.AppointmentItem apptItem = evtItem as Office.AppointmentItem;
                Office.MeetingItem meetItem = evtItem as Office.MeetingItem;
                if (apptItem != null)
                {
                    retEvtItem = GetAkinEventItemFromOutlookAppointmentItem(apptItem);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(apptItem);
                    apptItem = null;
                } else if (meetItem != null) {
                    retEvtItem = GetAkinEventItemFromOutlookMeetingItem(meetItem);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(meetItem);
                    meetItem = null;
                }
            } catch { }
            return retEvtItem;
        }

        /// <summary>
        /// Returns the same status that ConfirmServiceIsListening tests.
        /// </summary>
        public QueryServiceStatus GetServiceStatus()
        {
            return this.serviceStatus;
        }

        public void SendTextToItem(string text)
        {
        }

        public void SetSelectedAkinTopic(InfoObjectRalvotro akinTopic)
        {
            if (this.selectedAkinTopicSelectionHandler != null)
            {
                this.selectedAkinTopicSelectionHandler(akinTopic);
            }
        }

        public void SetSelectedAkinItem(InfoObjectRalvotro akinItem)
        {
            if (this.selectedAkinItemSelectionHandler != null)
            {
                this.selectedAkinItemSelectionHandler(akinItem);
            }
        }

        public void UpdateItemContext(InfoObjectRalvotro item)
        {
            if (this.updateItemContextHandler != null)
            {
                this.updateItemContextHandler(item);
            }
        }

        /// <summary>
        /// Opens an Outlook item to view using the item's EntryID
        /// </summary>
        /// <param name="entryId">
        /// The EntryId of the Outlook item such as Mailitem, Postitem, Taskitem, Appointmententitem, etc..
        /// </param>
        public ClientServiceResponse OpenOutlookItemForViewing(string entryId)
        {
            // Success is set only in a branch that matched and displayed the item, so an empty ID,
            // a failed lookup or an unhandled item type all return without it.
            ClientServiceResponse result = new ClientServiceResponse();
            // A null or empty ID skips all work and returns the fresh response.
            if (!string.IsNullOrEmpty(entryId))
            {
                object itemObject = null;
                try
                {
                    itemObject = this.outlookExplorer.Session.GetItemFromID(entryId);
                }
                catch (Exception ex)
                {
                    // The failure is recorded but execution continues: itemObject stays null,
                    // every cast below fails, Success is not set, and the inspector step is
                    // skipped.
                    result.ErrorMessage = "Outlook Item Not Found";
                    result.StackTrace = ex.StackTrace.ToString();
                }

                // Types are tried in the order mail, contact, note, task, meeting, appointment;
                // the first cast that succeeds wins, and Display(false) opens the item
                // non-modally.
                Office.MailItem emlItem = itemObject as Office.MailItem;
                if (emlItem != null)
                {
                    emlItem.Display(false);
                    result.Success = true;
                    if (System.Runtime.InteropServices.Marshal.IsComObject(emlItem)) System.Runtime.InteropServices.Marshal.ReleaseComObject(emlItem);
                    emlItem = null;
                } else {
                    Office.ContactItem cntItem = itemObject as Office.ContactItem;
                    if (cntItem != null)
                    {
                        cntItem.Display(false);
                        if (System.Runtime.InteropServices.Marshal.IsComObject(cntItem)) System.Runtime.InteropServices.Marshal.ReleaseComObject(cntItem);
                        cntItem = null;
                        result.Success = true;
                    } else {
                        Office.NoteItem noteItem = itemObject as Office.NoteItem;
                        if (noteItem != null)
                        {
                            noteItem.Display(false);
                            result.Success = true;
                            if (System.Runtime.InteropServices.Marshal.IsComObject(noteItem)) System.Runtime.InteropServices.Marshal.ReleaseComObject(noteItem);
                            noteItem = null;
                        } else {
                            Office.TaskItem taskItem = itemObject as Office.TaskItem;
                            if (taskItem != null)
                            {
                                taskItem.Display(false);
                                result.Success = true;
                                if (System.Runtime.InteropServices.Marshal.IsComObject(taskItem)) System.Runtime.InteropServices.Marshal.ReleaseComObject(taskItem);
                                taskItem = null;
                            } else {
                                Office.MeetingItem mtgItem = itemObject as Office.MeetingItem;
                                if (mtgItem != null)
                                {
                                    mtgItem.Display(false);
                                    result.Success = true;
                                    if (System.Runtime.InteropServices.Marshal.IsComObject(mtgItem)) System.Runtime.InteropServices.Marshal.ReleaseComObject(mtgItem);
                                    mtgItem = null;
                                } else {
                                    Office.AppointmentItem apptItem = itemObject as Office.AppointmentItem;
                                    if (apptItem != null)
                                    {
                                        apptItem.Display(false);
                                        result.Success = true;
                                        if (System.Runtime.InteropServices.Marshal.IsComObject(apptItem)) System.Runtime.InteropServices.Marshal.ReleaseComObject(apptItem);
                                        apptItem = null;
                                    }
                                }
                            }
                        }
                    }
                }

                // Only after an item was displayed does this ask the application for its active
                // inspector and activate it.
                if (result.Success)
                {
                    Office.Inspector itemInspector = this.outlookApp.ActiveInspector();
                    itemInspector.Activate();
                }
            }
            return result;
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Builds the contract email with ID 0 and empty strings apart from the EntryID, then fills
        /// in the body and folder fields from the Outlook item; a null item throws before any field
        /// is read.
        /// </summary>
        private EmailItemAkin GetAkinEmailItemFromOutlookMailItem(Office.MailItem mailItem)
        {
            if (mailItem == null)
            {
                throw new ArgumentNullException("mailItem");
            }

            EmailItemAkin email = new EmailItemAkin(0, string.Empty, string.Empty, string.Empty, mailItem.EntryID);

            // Body text and a format tag travel together: the HTML body is tagged "HTML", the
            // converted RTF body "RTF", and the plain Body text "PLAIN" for both the plain format
            // and any other format.
            if (mailItem.BodyFormat == Office.OlBodyFormat.olFormatHTML)
            {
                email.Body = mailItem.HTMLBody;
                email.BodyFormat = "HTML";
            } else if (mailItem.BodyFormat == Office.OlBodyFormat.olFormatRichText) {
                // RTFBody is a byte array; converting it from ISO-8859-1 to UTF-8 and then
                // decoding gives each byte as the matching Latin-1 character, so byte 0xE9 becomes
                // "é" and the RTF markup stays as text.
                byte[] bodyBytes = Encoding.Convert(Encoding.GetEncoding("iso-8859-1"), Encoding.UTF8, mailItem.RTFBody);
                email.Body = Encoding.UTF8.GetString(bodyBytes, 0, bodyBytes.Length);
                email.BodyFormat = "RTF";
            } else if (mailItem.BodyFormat == Office.OlBodyFormat.olFormatPlain) {
                email.Body = mailItem.Body;
                email.BodyFormat = "PLAIN";
            } else {
                email.Body = mailItem.Body;
                email.BodyFormat = "PLAIN";
            }

            // The parent is tested as both Folder and MAPIFolder; Folder is used when that cast
            // succeeds, and the folder fields stay unset when the parent is neither.
            if ((null != mailItem.Parent) && ((null != mailItem.Parent as Office.Folder) || (null != mailItem.Parent as Office.MAPIFolder)))
            {
                Office.Folder parentFolder = null;
                Office.MAPIFolder parentMapiFolder = null;
                parentFolder = mailItem.Parent as Office.Folder;
                parentMapiFolder = mailItem.Parent as Office.MAPIFolder;
                if (parentFolder != null)
                {
                    email.OutlookFolderEntryId = parentFolder.EntryID;
                    email.OutlookFolderName = parentFolder.Name;
                    email.OutlookFolderStoreId = parentFolder.StoreID;
                } else if (parentMapiFolder != null) {
                    email.OutlookFolderEntryId = parentMapiFolder.EntryID;
                    email.OutlookFolderName = parentMapiFolder.Name;
                    email.OutlookFolderStoreId = parentMapiFolder.StoreID;
                }
            }
            
            return email;
        }

        /// <summary>
        /// Returns null for a null item; otherwise each non-empty Outlook field adds data, and each
        /// list is created only with its first entry, so a contact with no phone numbers has a null
        /// PhoneNumbers list rather than an empty one.
        /// </summary>
        private ContactComplete GetAkinContactItemFromOutlookContactItem(Office.ContactItem contactItem)
        {
            ContactComplete cont = null;
            if (contactItem != null)
            {
                cont = new ContactComplete();

                if (!string.IsNullOrEmpty(contactItem.FirstName) || !string.IsNullOrEmpty(contactItem.LastName))
                {
                    // The display name joins first and last name with one space, so a contact with
                    // no first name gets a name that starts with a space, while the separate
                    // fields hold the raw values.
                    cont.Person = new PersonItem(0, contactItem.FirstName + " " + contactItem.LastName);
                    cont.Person.FirstName = contactItem.FirstName;
                    cont.Person.LastName = contactItem.LastName;
                }

                if (!string.IsNullOrEmpty(contactItem.CompanyName))
                {
                    cont.Organization = new OrganizationItem(0, contactItem.CompanyName);
                    cont.Organization.CurrentValue = contactItem.CompanyName;
                }

                if (!string.IsNullOrEmpty(contactItem.Email1Address))
                {
                    cont.EmailAddresses = new List<EmailAddressItem>();
                    string usedIMAddress = string.Empty; 
                    // When Email1Address holds no "@" but IMAddress does, the IM address is stored
                    // in its place, so the first entry is an @-style address whenever either field
                    // has one.
                    if (!contactItem.Email1Address.Contains("@") && contactItem.IMAddress.Contains("@"))
                    {
                        usedIMAddress = contactItem.IMAddress;
                    } else {
                        usedIMAddress = contactItem.Email1Address;
                    }
                    cont.EmailAddresses.Add(new EmailAddressItem(0, usedIMAddress));
                }

                // Email2 and Email3 are appended in order and create the list themselves when
                // Email1 was empty.
                if (!string.IsNullOrEmpty(contactItem.Email2Address))
                {
                    if (cont.EmailAddresses == null)
                    {
                        cont.EmailAddresses = new List<EmailAddressItem>();
                    }
                    cont.EmailAddresses.Add(new EmailAddressItem(0, contactItem.Email2Address));
                }

                if (!string.IsNullOrEmpty(contactItem.Email3Address))
                {
                    if (cont.EmailAddresses == null)
                    {
                        cont.EmailAddresses = new List<EmailAddressItem>();
                    }
                    cont.EmailAddresses.Add(new EmailAddressItem(0, contactItem.Email3Address));
                }

                // Primary, home and second home numbers are all tagged Home, so a number entered
                // in two of these fields appears twice.
                if (!string.IsNullOrEmpty(contactItem.PrimaryTelephoneNumber))
                {
                    if (cont.PhoneNumbers == null)
                    {
                        cont.PhoneNumbers = new List<PhoneNumberItem>();
                    }
                    PhoneNumberItem phItem = new PhoneNumberItem(0, contactItem.PrimaryTelephoneNumber);
                    phItem.TypeWithinContextCode = (int)PhoneNumberItem.PhoneNumberTypes.Home;
                    cont.PhoneNumbers.Add(phItem);
                }

                if (!string.IsNullOrEmpty(contactItem.HomeTelephoneNumber))
                {
                    if (cont.PhoneNumbers == null)
                    {
                        cont.PhoneNumbers = new List<PhoneNumberItem>();
                    }
                    PhoneNumberItem phItem = new PhoneNumberItem(0, contactItem.HomeTelephoneNumber);
                    phItem.TypeWithinContextCode = (int)PhoneNumberItem.PhoneNumberTypes.Home;
                    cont.PhoneNumbers.Add(phItem);
                }

                if (!string.IsNullOrEmpty(contactItem.Home2TelephoneNumber))
                {
                    if (cont.PhoneNumbers == null)
                    {
                        cont.PhoneNumbers = new List<PhoneNumberItem>();
                    }
                    PhoneNumberItem phItem = new PhoneNumberItem(0, contactItem.Home2TelephoneNumber);
                    phItem.TypeWithinContextCode = (int)PhoneNumberItem.PhoneNumberTypes.Home;
                    cont.PhoneNumbers.Add(phItem);
                }

                if (!string.IsNullOrEmpty(contactItem.MobileTelephoneNumber))
                {
                    if (cont.PhoneNumbers == null)
                    {
                        cont.PhoneNumbers = new List<PhoneNumberItem>();
                    }
                    PhoneNumberItem phItem = new PhoneNumberItem(0, contactItem.MobileTelephoneNumber);
                    phItem.TypeWithinContextCode = (int)PhoneNumberItem.PhoneNumberTypes.Mobile;
                    cont.PhoneNumbers.Add(phItem);
                }

                if (!string.IsNullOrEmpty(contactItem.BusinessTelephoneNumber))
                {
                    if (cont.PhoneNumbers == null)
                    {
                        cont.PhoneNumbers = new List<PhoneNumberItem>();
                    }
                    PhoneNumberItem phItem = new PhoneNumberItem(0, contactItem.BusinessTelephoneNumber);
                    phItem.TypeWithinContextCode = (int)PhoneNumberItem.PhoneNumberTypes.Business;
                    cont.PhoneNumbers.Add(phItem);
                }

                if (!string.IsNullOrEmpty(contactItem.AssistantTelephoneNumber))
                {
                    if (cont.PhoneNumbers == null)
                    {
                        cont.PhoneNumbers = new List<PhoneNumberItem>();
                    }
                    PhoneNumberItem phItem = new PhoneNumberItem(0, contactItem.AssistantTelephoneNumber);
                    // The assistant's number is tagged Work, apart from the main business number,
                    // which is tagged Business.
                    phItem.TypeWithinContextCode = (int)PhoneNumberItem.PhoneNumberTypes.Work;
                    cont.PhoneNumbers.Add(phItem);
                }

                if (!string.IsNullOrEmpty(contactItem.HomeAddress))
                {
                    if (cont.LocationAddresses == null)
                    {
                        cont.LocationAddresses = new List<LocationItem>();
                    }
                    // Line breaks are flattened: "\r" becomes a space first, so no "\r\n" remains
                    // when that pattern is searched, and the leftover "\n" is removed; "1
                    // Main\r\nTown" ends as "1 Main Town", while a lone "\n" joins lines with no
                    // space.
                    LocationItem locItem = new LocationItem(0, contactItem.HomeAddress.Replace("\r", " ").Replace("\r\n", " ").Replace("\n", string.Empty));
                    locItem.TypeWithinContextCode = (int)LocationTypes.Home;
                    cont.LocationAddresses.Add(locItem);
                }

                if (!string.IsNullOrEmpty(contactItem.MailingAddress))
                {
                    if (cont.LocationAddresses == null)
                    {
                        cont.LocationAddresses = new List<LocationItem>();
                    }
                    LocationItem locItem = new LocationItem(0, contactItem.MailingAddress.Replace("\r", " ").Replace("\r\n", " ").Replace("\n", string.Empty));
                    // The mailing address is tagged BusinessMailing when the contact has a company
                    // name, and Mailing otherwise.
                    if (string.IsNullOrEmpty(contactItem.CompanyName))
                    {
                        locItem.TypeWithinContextCode = (int)LocationTypes.Mailing;
                    } else {
                        locItem.TypeWithinContextCode = (int)LocationTypes.BusinessMailing;
                    }
                    cont.LocationAddresses.Add(locItem);
                }

                if (!string.IsNullOrEmpty(contactItem.BusinessAddress))
                {
                    if (cont.LocationAddresses == null)
                    {
                        cont.LocationAddresses = new List<LocationItem>();
                    }
                    LocationItem locItem = new LocationItem(0, contactItem.BusinessAddress.Replace("\r", " ").Replace("\r\n", " ").Replace("\n", string.Empty));
                    locItem.TypeWithinContextCode = (int)LocationTypes.Business;
                    cont.LocationAddresses.Add(locItem);
                }
            }
            return cont;
        }

        private TaskItem GetAkinTaskItemFromOutlookTaskItem(Office.TaskItem taskItem)
        {
            TaskItem outLookTaskItem = null;
            if (taskItem != null)
            {
                outLookTaskItem = new TaskItem(0, taskItem.Subject, null, null, taskItem.EntryID);
                byte[] bodyBytes = Encoding.Convert(Encoding.GetEncoding("iso-8859-1"), Encoding.UTF8, taskItem.RTFBody);
                outLookTaskItem.ToDoNote = Encoding.UTF8.GetString(bodyBytes, 0, bodyBytes.Length);
            }
            return outLookTaskItem;
        }

        private NoteItem GetAkinNoteItemFromOutlookNoteItem(Office.NoteItem noteItem)
        {
            NoteItem outNote = null;
            if (noteItem != null)
            {
                outNote = new NoteItem(0, noteItem.Subject, null, null, noteItem.EntryID);
                outNote.ToDoNote = noteItem.Body;
            }
            return outNote;
        }

        private EventItem GetAkinEventItemFromOutlookAppointmentItem(Office.AppointmentItem apptItem)
        {
            EventItem akinApptItem = null;
            if (apptItem != null)
            {
                akinApptItem = new EventItem(0, apptItem.Subject, null, null, apptItem.EntryID);

                byte[] bodyBytes = Encoding.Convert(Encoding.GetEncoding("iso-8859-1"), Encoding.UTF8, apptItem.RTFBody);
                akinApptItem.ToDoNote = Encoding.UTF8.GetString(bodyBytes, 0, bodyBytes.Length);
            }
            return akinApptItem;
        }

        /// <summary>
        /// Meetings map exactly like appointments, so both calendar kinds reach the caller as the
        /// same EventItem shape.
        /// </summary>
        private EventItem GetAkinEventItemFromOutlookMeetingItem(Office.MeetingItem meetItem)
        {
            EventItem akinMeetItem = null;
            if (meetItem != null)
            {
                akinMeetItem = new EventItem(0, meetItem.Subject, null, null, meetItem.EntryID);
                byte[] bodyBytes = Encoding.Convert(Encoding.GetEncoding("iso-8859-1"), Encoding.UTF8, meetItem.RTFBody);
                akinMeetItem.ToDoNote = Encoding.UTF8.GetString(bodyBytes, 0, bodyBytes.Length);
            }
            return akinMeetItem;
        }

        #endregion
    }
}
