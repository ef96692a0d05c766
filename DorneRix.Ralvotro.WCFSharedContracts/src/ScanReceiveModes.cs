namespace DorneRix.Ralvotro.WCFSharedContracts
{
    public enum ScanReceiveModes
    {
        NotReceiving,
        ReceivingOutlookEmail,
        ReceivingOutlookContacts,
        ReceivingOutlookTasks,
        ReceivingOutlookNotes,
        ReceivingOutlookCalendarItems,
        // The query service's names for the same modes: while a type is received, its items are queued.
        LocalToServer = NotReceiving,
        LocalEmailsToQueue = ReceivingOutlookEmail,
        LocalContactsToQueue = ReceivingOutlookContacts,
        LocalTasksToQueue = ReceivingOutlookTasks,
        LocalNotesToQueue = ReceivingOutlookNotes,
        LocalCalendarEventsToQueue = ReceivingOutlookCalendarItems
    }
}
