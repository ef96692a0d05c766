using System.Collections.Generic;
using DorneRix.Ralvotro.SearchMatch.FullTextSearch.ClusterGeneration;
using DorneRix.Ralvotro.SearchMatch.FullTextSearch.Indexing;


namespace DorneRix.Ralvotro.SearchMatch.FullTextSearch.Search
{
    public class SearchTerm
    {
        // Per respective Domain Term looked up
        public string Term { get; set; }
        /// <summary>
        /// -1 marks a frequency that has not been set; the constructor always overwrites it.
        /// </summary>
        private double frequency = -1;
        public double Frequency
        {
            get { return frequency; }
            set { frequency = value; }
        }
        /// <summary>
        /// The maximum similarity found amongst any related search terms found for this one.  Typically, this will be '1'.
        /// </summary>
        public double MaxSimilarity { get; set; }
        /// <summary>
        /// The hash assignment of the main search term this related term was found to be similar to
        /// </summary>
        public int TermHash { get; set; }
        /// <summary>
        /// In the case of related search terms, this defines the main search term that is being carried along with the related term
        /// </summary>
        public List<SearchTerm> OriginatingParentTerms { get; set; }
        internal DocOccurrencesAbstract DocOccurrences { get; set; }
        internal TermClusterSet SimilarTerms { get; set; }

        /// <summary>
        /// The byte caps how many similar terms the TermClusterSet is built to hold, so at most
        /// 255.
        /// </summary>
        public SearchTerm(int setTermHash, string setTerm, double setFrequency, byte setMaxNumSimilarSearchTermsToFind)
        {
            Term = setTerm;
            Frequency = setFrequency;
            TermHash = setTermHash;
            // SimilarTerms is created here, but DocOccurrences and OriginatingParentTerms stay
            // null until set by the caller.
            SimilarTerms = new TermClusterSet(setMaxNumSimilarSearchTermsToFind);
        }
    }
}
