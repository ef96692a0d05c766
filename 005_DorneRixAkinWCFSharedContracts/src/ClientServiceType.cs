using System.Runtime.Serialization;

namespace DorneRix.Akin.WCFSharedContracts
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
        PowerPoint
    }
}
