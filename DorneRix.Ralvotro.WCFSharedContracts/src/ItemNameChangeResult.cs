// Result of renaming an item's file on disk (engine FileOperations.ChangeFileName): whether the rename
// succeeded, and the reason when it did not.
using System.Runtime.Serialization;

namespace DorneRix.Ralvotro.WCFSharedContracts
{
    [DataContract(IsReference=true)]
    public class ItemNameChangeResult
    {
        [DataMember]
        public bool Success { get; set; }
        [DataMember]
        public string Message { get; set; }
    }
}
