/*
 * Lists the client applications a service can stand for, as data contract members: None is 0,
 * Outlook 1, Word 2, Excel 3 and PowerPoint 4.
 */
using System.Runtime.Serialization;

namespace DorneRix.Ralvotro.WCFSharedContracts
{
    [DataContract]
    public enum ClientServiceType
    {
        [EnumMember]
        None,
        [EnumMember]
        Outlook,
        [EnumMember]
        Word,
        [EnumMember]
        Excel,
        [EnumMember]
        PowerPoint,
        // The Outlook add-in is the Outlook-available desktop helper
        [EnumMember]
        OutlookAddin = Outlook,
        [EnumMember]
        OutlookAvailableDesktopHelper = Outlook
    }
}
