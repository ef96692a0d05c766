using System.Runtime.Serialization;

namespace DorneRix.Akin.WCFSharedContracts
{
    [DataContract]
    public enum RelationTypes
    {
        [EnumMember]
        MemberOfTopic
    }
}
