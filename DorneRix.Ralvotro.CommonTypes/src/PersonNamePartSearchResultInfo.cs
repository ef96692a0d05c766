/*
 * Plain property bag with no logic, filled and read by callers.
 */
namespace DorneRix.Ralvotro.CommonTypes
{
    public class PersonNamePartSearchResultInfo
    {
        public int SearchTokensCount { get; set; }
        public bool ExactFound { get; set; }
        public double HighestScoreFound { get; set; }
        public string HighestScoringName { get; set; }
    }
}
