// The outcome of associating or moving an object under another.
using System.Runtime.Serialization;

namespace DorneRix.Ralvotro.WCFSharedContracts
{
    /// <summary>
    /// IsReference makes the serializer keep object identity, so a SourceObject reached twice in
    /// one message is sent once and rebuilt as a single instance.
    /// </summary>
    [DataContract(IsReference = true)]
    public class AssociateMoveObjectResult
    {
        [DataMember]
        public bool Validated { get; set; }
        /// <summary>
        /// Starts as true, so Message is shown unless a caller turns this off.
        /// </summary>
        [DataMember]
        public bool DisplayMessage { get; set; } = true;
        [DataMember]
        public string Message { get; set; }
        [DataMember]
        public bool ItemsMoved { get; set; }
        [DataMember]
        public long NewRelationCreatedId { get; set; }
        [DataMember]
        public InfoObjectRalvotro SourceObject { get; set; }
    }
}
