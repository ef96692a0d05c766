/*
 * Search hit that pairs a result info object with its similarity score, sent as a subtype of
 * InfoObjectSearchResult with shared references kept. The constructor stores both values as given:
 * it enforces no range on the score and accepts a null info object. The data contract serializer
 * does not run this constructor when it reads an instance back.
 */
using System.Runtime.Serialization;

namespace DorneRix.Ralvotro.WCFSharedContracts
{
    [DataContract(IsReference=true)]
    public class TopicSearchResult : InfoObjectSearchResult
    {
        private double similarityScore;
        private InfoObjectRalvotro resultInfoObject;
        [DataMember]
        public override double SimilarityScore
        {
            get
            {
                return similarityScore;
            }
            set
            {
                similarityScore = value;
            }
        }
        [DataMember]
        public override InfoObjectRalvotro ResultInfoObject
        {
            get
            {
                return resultInfoObject;
            }
            set
            {
                resultInfoObject = value;
            }
        }
        public TopicSearchResult(InfoObjectRalvotro setInfoObject, double setSimilarityScore)
        {
            similarityScore = setSimilarityScore;
            resultInfoObject = setInfoObject;
        }
        
    }
}
