/*
 * Describes one possible match for a keyword repair: the data reference and topic folder it points
 * to, and name, path and combined similarity scores. The combined score orders candidates best
 * first in the score sorter.
 */
namespace DorneRix.Ralvotro.Engine.Data
{
    public class KeywordRepairCandidate
    {
        public DataReference CandidateDataRef { get; set; }

        public string CandidateTopicDirPath { get; set; }

        /// <summary>
        /// Name similarity to candidate
        /// </summary>
        public double NameSimilarity { get; set; }

        /// <summary>
        /// Path similarity to candidate
        /// </summary>
        public double PathSimilarity { get; set; }

        /// <summary>
        /// Similarity score of the entire item
        /// </summary>
        public double CombinedScore { get; set; }
    }
}
