using System.Runtime.Serialization;

namespace DorneRix.Akin.WCFSharedContracts
{
    [DataContract(IsReference=true)]
    public class TopicSearchResult : InfoObjectSearchResult
    {
        private double similarityScore;
        private InfoObjectAkin resultInfoObject;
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
        public override InfoObjectAkin ResultInfoObject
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
        public TopicSearchResult(InfoObjectAkin setInfoObject, double setSimilarityScore)
        {
            similarityScore = setSimilarityScore;
            resultInfoObject = setInfoObject;
        }
        
    }
}
