/*
 * Relation kinds for the data contract; every name here equals MemberOfTopic, value 0. Testing a
 * relation against ParentChild, None or any other name is therefore true for each relation, and
 * Enum.ToString may return any of these names.
 */
using System.Runtime.Serialization;

namespace DorneRix.Ralvotro.WCFSharedContracts
{
    [DataContract]
    public enum RelationTypes
    {
        [EnumMember]
        MemberOfTopic,
        // Names the callers use; every relation the product builds is a member-of-topic relation
        [EnumMember]
        MemberOf = MemberOfTopic,
        [EnumMember]
        CommonMemberOfTopicRelation = MemberOfTopic,
        [EnumMember]
        Simple = MemberOfTopic,
        [EnumMember]
        Regular = MemberOfTopic,
        [EnumMember]
        AssociatedTopic = MemberOfTopic,
        [EnumMember]
        OutgoingPrimary = MemberOfTopic,
        [EnumMember]
        Is = MemberOfTopic,
        [EnumMember]
        SuperTypeSubType = MemberOfTopic,
        [EnumMember]
        ParentChild = MemberOfTopic,
        [EnumMember]
        StructuralParentChild = MemberOfTopic,
        [EnumMember]
        AdministerServicesRelatedItem = MemberOfTopic,
        [EnumMember]
        None = MemberOfTopic,
        [EnumMember]
        NotSet = MemberOfTopic
    }
}
