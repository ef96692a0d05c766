using System.Runtime.Serialization;

namespace DorneRix.Akin.WCFSharedContracts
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
    }
}
