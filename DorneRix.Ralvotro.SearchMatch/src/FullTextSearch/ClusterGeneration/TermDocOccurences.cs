using DorneRix.Ralvotro.SearchMatch.FullTextSearch.Indexing;

namespace DorneRix.Ralvotro.SearchMatch.FullTextSearch.ClusterGeneration
{
    /// <summary>
    /// A term taking part in an intersection, together with the documents it appears in.
    /// </summary>
    internal class TermDocOccurences
    {
        internal int TermHash { get; set; }

        /// <summary>Gets or sets a representation of the max sim for the target term from any term in the total search term combo.</summary>
        internal double MaxSimForTerm { get; set; }

        /// <summary>
        /// The similarity of this term to the search term it matched, as opposed to MaxSimForTerm,
        /// which is the largest across the whole term combination.
        /// </summary>
        internal double Similarity { get; set; }
        
        /// <summary>
        /// Represents the documents in which the term occurred along with the frequency and associated positions of the term within
        /// each such document.
        /// </summary>
        internal DocOccurrencesAbstract DocOccurrences { get; set; }

        /// <summary>
        /// The number of search terms in the combination this entry belongs to.
        /// </summary>
        internal byte SearchTermCount { get; set; }

        internal TermDocOccurences(int setTermHash, double setSimilarity, DocOccurrencesAbstract setDocOccurrences, double setMaxSimForTerm, byte setSearchTermCount)
        {
            this.TermHash = setTermHash;

            this.Similarity = setSimilarity;

            this.DocOccurrences = setDocOccurrences;

            this.MaxSimForTerm = setMaxSimForTerm;

            this.SearchTermCount = setSearchTermCount;
        }
    }
}
