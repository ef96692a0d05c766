// Service contract of the query service the Outlook add-in hosts (written from QueryService and
// from the desktop side's OutlookClientProxy, which calls it).
using System.ServiceModel;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.WCFOutlookService
{
    /// <summary>
    /// Service Contract for the Outlook Query Service; the IClientService operations come with it.
    /// </summary>
    [ServiceContract()]
    public interface IQueryService : IClientService
    {
        /// <summary>
        /// Returns true when the service status is Running or Ok, so a caller can use it as a probe
        /// before sending work.
        /// </summary>
        [OperationContract]
        bool ConfirmServiceIsListening();
        /// <summary>
        /// One-way: the caller gets no reply and learns nothing about whether a handler ran or
        /// failed.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SignalAkinServicePresence();
        [OperationContract]
        void InterruptOutlookItemScan();
        /// <summary>
        /// The four values reach the host's export handler unchanged; when no handler is assigned,
        /// the caller receives a default response.
        /// </summary>
        [OperationContract]
        WCFOpResponse InitiateOutlookItemsContentFileOutput(int getTopNEmails, int getTopNTerms, bool getAllAccounts, bool runTrace);
        [OperationContract]
        WCFOpResponse InitiateContactsScanIndexing(bool runTrace);
        [OperationContract]
        WCFOpResponse InitiateTasksScanIndexing(bool runTrace);
        [OperationContract]
        WCFOpResponse InitiateNotesScanIndexing(bool runTrace);
        [OperationContract]
        WCFOpResponse InitiateCalendarScanIndexing(bool runTrace);
        /// <summary>
        /// The folder ID, email ID and index reach the host's email scan handler as given, without
        /// validation.
        /// </summary>
        [OperationContract]
        WCFOpResponse InitiateEmailScanIndexing(string LastFolderEntryId, string LastEmailEntryId, int IndexOfLastEmail);
        /// <summary>
        /// Returns the host handler's string, or null when no handler is assigned.
        /// </summary>
        [OperationContract]
        string CreateContactItem(ContactComplete grpContact);
        /// <summary>
        /// The lookup operations return null when the item cannot be found or converted, instead of
        /// faulting the call.
        /// </summary>
        [OperationContract]
        EmailItemAkin GetEmailItemByEntryId(string entryId, string storeId);
        [OperationContract]
        void SetSelectedItemInFolder(string folderEntryId, string itemEntryId);
        [OperationContract]
        ContactComplete GetContactItemByEntryId(string entryId, string storeId);
        [OperationContract]
        TaskItem GetTaskItemByEntryId(string entryId, string storeId);
        [OperationContract]
        NoteItem GetNoteItemByEntryId(string entryId, string storeId);
        [OperationContract]
        EventItem GetCalendarItemByEntryId(string entryId, string storeId);
        /// <summary>
        /// A missing item is reported through the response's error fields rather than as a fault.
        /// </summary>
        [OperationContract]
        ClientServiceResponse OpenOutlookItemForViewing(string entryId);
    }
}
