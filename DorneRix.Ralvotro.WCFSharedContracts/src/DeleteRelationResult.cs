// The outcome of deleting a relation (and its descendants).
using System.Runtime.Serialization;

namespace DorneRix.Ralvotro.WCFSharedContracts
{
    [DataContract(IsReference = true)]
    public class DeleteRelationResult
    {
        [DataMember]
        public bool AllItemsDeletedSuccessfully { get; set; }
    }
}
