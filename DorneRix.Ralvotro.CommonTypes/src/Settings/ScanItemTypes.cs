/*
 * Lists the kinds of content a scan can cover, from directories and office files to Outlook items.
 */
using System.Runtime.Serialization;

namespace DorneRix.Ralvotro.CommonTypes.Settings
{
    /// <summary>
    /// Values serialize by member name, so renaming one breaks stored data.
    /// </summary>
    [DataContract]
    public enum ScanItemTypes 
    { 
        [EnumMember]
        FileDirectory, 
        [EnumMember]
        SyncFileDir,
        [EnumMember]
        FileGeneral, 
        [EnumMember]
        FileMSWord, 
        [EnumMember]
        FileMSExcel, 
        [EnumMember]
        FileOneNote,
        [EnumMember]
        Evernote, 
        [EnumMember]
        OutlookEmail, 
        [EnumMember]
        OutlookNotes, 
        [EnumMember]
        OutlookTasks, 
        [EnumMember]
        OutlookCalendar 
    }
}
