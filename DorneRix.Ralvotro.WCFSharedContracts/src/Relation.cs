/*
 * Abstract data contract for a link from a Source info object to a Target, carrying relation ids,
 * a context path and a generation source. KnownType lets a RelationMemberOfTopic travel wherever a
 * Relation is declared. IsReference keeps an object that appears more than once as a single
 * instance in the serialized graph.
 */
using System.Runtime.Serialization;
using DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Ralvotro.WCFSharedContracts
{
    [DataContract(IsReference=true)]
    [KnownType(typeof(RelationMemberOfTopic))]
    public abstract class Relation
    {
        [DataMember]
        public abstract uint RelationId { get; set; }
        public abstract bool IsDeleted { get; set; }
        [DataMember]
        public abstract RelationTypes RelationType { get; set; }
        [DataMember]
        public abstract string ContextPath { get; set; }
        [DataMember]
        public abstract InfoObjectRalvotro Source { get; set; }
        [DataMember]
        public abstract InfoObjectRalvotro Target { get; set; }
        [DataMember]
        public abstract uint ParentContextRelationId { get; set; }
        [DataMember]
        public abstract uint LinkedContextRelationId { get; set; }
        [DataMember]
        public abstract bool IsFirstRelation { get; set; }
        [DataMember]
        public abstract byte GenerationSourceType { get; set; }

    }
}
