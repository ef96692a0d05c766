// The outcome of adding an info object: the object, whether a new record or relation was made, and
// the engine's data record for it (kept as object: the engine type lives above this library).
using System.Runtime.Serialization;

namespace DorneRix.Ralvotro.WCFSharedContracts
{
    [DataContract(IsReference = true)]
    public class AddInfoObjectResult
    {
        [DataMember]
        public InfoObjectRalvotro InfoObject { get; set; }
        [DataMember]
        public bool WasAdded { get; set; }
        [DataMember]
        public bool NewRelationCreated { get; set; }
        [DataMember]
        public bool HasIndexedContent { get; set; }
        [DataMember]
        public string PrevEmailInstanceDeletedEntryId { get; set; }
        public object DataReferenceObject { get; set; }
    }
}
