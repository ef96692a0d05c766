namespace DorneRix.Akin.WCFSharedContracts
{
    public enum ScanReceiveModes
    {
        NotReceiving,
        ReceivingOutlookEmail,
        ReceivingOutlookContacts,
        ReceivingOutlookTasks,
        ReceivingOutlookNotes,
        ReceivingOutlookCalendarItems
    }
}
