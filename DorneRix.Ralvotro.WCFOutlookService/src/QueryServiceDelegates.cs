// Handler signatures the add-in's query service forwards its scan requests to (written from QueryService).
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.WCFOutlookService
{
    public delegate WCFOpResponse InitiateOutlookItemsContentFileOutputDelegate(int getTopNEmails, int getTopNTerms, bool getAllAccounts, bool runTrace);

    public delegate WCFOpResponse InitiateScanIndexingDelegate(bool runTrace);

    public delegate WCFOpResponse InitiateEmailScanIndexingDelegate(string lastFolderEntryId, string lastEmailEntryId, int indexOfLastEmail);

    public delegate string CreateContactItemDelegate(ContactComplete contact);
}
