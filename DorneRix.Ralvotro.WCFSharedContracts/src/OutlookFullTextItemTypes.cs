/*
 * Numbers Outlook item types for serialization, from Unknown at 1 to Meeting at 6, with alias
 * names that share those values. No member holds 0, so an unset field of this type matches no
 * name.
 */
using System;
using System.Runtime.Serialization;

namespace DorneRix.Ralvotro.WCFSharedContracts
{
    [DataContract, Flags]
    public enum OutlookFullTextItemTypes
    {
        [EnumMember]
        Unknown = 1,
        [EnumMember]
        Email = 2,
        [EnumMember]
        Note = 3,
        [EnumMember]
        Task = 4,
        [EnumMember]
        Appointment = 5,
        [EnumMember]
        Meeting = 6,
        // Names the callers use for the same item types
        [EnumMember]
        Mail = Email,
        [EnumMember]
        MailItem = Email,
        [EnumMember]
        NoteItem = Note,
        [EnumMember]
        TaskItem = Task,
        [EnumMember]
        AppointmentItem = Appointment,
        /// <summary>
        /// CalendarEvent and Event both equal Appointment (5), not Meeting (6).
        /// </summary>
        [EnumMember]
        CalendarEvent = Appointment,
        [EnumMember]
        Event = Appointment,
        [EnumMember]
        MeetingItem = Meeting,
        [EnumMember]
        CalendarMeeting = Meeting,
    }
}
