/*
 * Lists the kinds of items a scan setting can target; the data-contract attributes make each value
 * serialize by its member name.
 */
using System.Runtime.Serialization;

namespace DorneRix.Ralvotro.CommonTypes.ScanSettings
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

        /// <summary>
        /// The Word content scan setting passes this value to its base constructor.
        /// </summary>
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
