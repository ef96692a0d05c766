// The outcome of adding an item (such as an e-mail from the add-in) to a topic.
using System.Runtime.Serialization;

namespace DorneRix.Ralvotro.WCFSharedContracts
{
    [DataContract(IsReference = true)]
    public class AddAkinItemResult
    {
        [DataMember]
        public bool Success { get; set; }
        [DataMember]
        public string Message { get; set; }
        [DataMember]
        public InfoObjectRalvotro CurrentSelectedTopic { get; set; }
    }
}
