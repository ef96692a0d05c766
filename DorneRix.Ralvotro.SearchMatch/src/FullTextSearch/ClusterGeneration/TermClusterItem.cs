/*
 * Carries one term's data for clustering: its hash, similarity, occurrence count across documents,
 * maximum-occurrence frequency, detected aspect count and document occurrences.
 */
using DorneRix.Ralvotro.SearchMatch.FullTextSearch.Indexing;

namespace DorneRix.Ralvotro.SearchMatch.FullTextSearch.ClusterGeneration
{
    internal class TermClusterItem
    {
        private int termHash;

        private int aspectsDetectedCount;

        internal double Similarity { get; set; }

        internal int OccurrAcrossDocsCount { get; set; }

        internal double FrequencyOfMaxOccurr { get; set; }

        internal int TermHash
        {
            get
            {
                return termHash;
            }

            set
            {
                termHash = value;
            }
        }

        internal int AspectsDetectedCount
        {
            get
            {
                return aspectsDetectedCount;
            }

            set
            {
                aspectsDetectedCount = value;
            }
        }

        internal DocOccurrencesAbstract DocOccurrences { get; set; }
        
        /// <summary>
        /// Only the hash and the aspect count are set here. Similarity and the counts stay 0, and
        /// DocOccurrences stays null, until they are assigned.
        /// </summary>
        internal TermClusterItem(int setHashOfValue, int setAspectsDetectedCount)
        {
            this.termHash = setHashOfValue;

            this.aspectsDetectedCount = setAspectsDetectedCount;
        }
    }
}
