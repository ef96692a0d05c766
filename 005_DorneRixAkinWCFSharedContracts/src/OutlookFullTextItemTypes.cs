using System;
using System.Runtime.Serialization;

namespace DorneRix.Akin.WCFSharedContracts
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
    }
}
