/*
 * Selects which part of a scan to run: All (0), one of five Outlook item types (1 to 5), or
 * ContentFileProduction (6). The alias groups map singular, plural and "Scan" names onto the same
 * five Outlook values.
 */
using System.Runtime.Serialization;

namespace DorneRix.Ralvotro.WCFSharedContracts
{
    [DataContract]
    public enum SubScanTypes
    {
        [EnumMember]
        All,
        [EnumMember]
        OutlookEmail,
        [EnumMember]
        OutlookContacts,
        [EnumMember]
        OutlookTasks,
        [EnumMember]
        OutlookNotes,
        [EnumMember]
        OutlookCalendarItems,
        // Names the callers use for the same sub scans
        [EnumMember]
        AllItems = All,
        [EnumMember]
        Email = OutlookEmail,
        [EnumMember]
        EmailItems = OutlookEmail,
        [EnumMember]
        EmailScan = OutlookEmail,
        [EnumMember]
        Contact = OutlookContacts,
        [EnumMember]
        Contacts = OutlookContacts,
        [EnumMember]
        ContactScan = OutlookContacts,
        [EnumMember]
        Task = OutlookTasks,
        [EnumMember]
        Tasks = OutlookTasks,
        [EnumMember]
        TaskScan = OutlookTasks,
        [EnumMember]
        Note = OutlookNotes,
        [EnumMember]
        Notes = OutlookNotes,
        [EnumMember]
        NotesScan = OutlookNotes,
        [EnumMember]
        Calendar = OutlookCalendarItems,
        [EnumMember]
        CalendarEvents = OutlookCalendarItems,
        [EnumMember]
        CalendarScan = OutlookCalendarItems,
        /// <summary>
        /// Set explicitly to 6, one past OutlookCalendarItems, so it is not an alias of any earlier
        /// member.
        /// </summary>
        [EnumMember]
        ContentFileProduction = 6,
    }
}
