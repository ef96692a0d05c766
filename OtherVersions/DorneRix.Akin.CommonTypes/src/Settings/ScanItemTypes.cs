/*
 * Kinds of source a scan can cover: file directories, synced files, general and specific Office
 * files, and note, email, task and calendar stores. Members are serialized by name, so renaming
 * one breaks existing data.
 */
using System.Runtime.Serialization;

namespace DorneRix.Akin.CommonTypes.Settings
{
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
