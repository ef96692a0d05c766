/*
 * Records one source token paired with one target token, together with a similarity score and an
 * IsContained flag, all set by the constructor and freely settable afterwards.
 */
using DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Ralvotro.CommonAnalytics.Compare
{
    public class TokenCompareResult : ICompareResult
    {
        public double Similarity { get; set; }
        public string SourceToken { get; set; }
        public string TargetToken { get; set; }
        public bool IsContained { get; set; }

        public TokenCompareResult(string setSourceToken, string setTargetToken, double setSimilarity, bool setIsContained)
        {
            this.Similarity = setSimilarity;
            this.SourceToken = setSourceToken;
            this.TargetToken = setTargetToken;
            this.IsContained = setIsContained;
        }
    }
}
