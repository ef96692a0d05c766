using System;

namespace DorneRix.Ralvotro.SearchMatch.FullTextSearch.ClusterGeneration
{
    /// <summary>
    /// Tuning values passed to the full-text search. The constructor stores them without checking
    /// any range.
    /// </summary>
    public class FullTextSearchSettings
    {
        /// <summary>
        /// Gets or sets a value indicating the number of "chunks" of terms to compare to a single term from the index.  Higher
        /// terms includes increases fuzziness into search.
        /// </summary>
        public int NumTermSimComparesLimit { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the threshold above which occurred terms will be included in document clusters
        /// to which term intersection will be processed and document scoring will take place. Range 0 up to 1
        /// </summary>
        public double GeneralTermSimilarityThreshold { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the threshold above which result items must reach in terms of sum of term
        /// similarity to be included in final result output.
        /// </summary>
        public double FineTermSimilarityThreashold { get; set; }

        /// <summary>
        /// Initializes a new instance of the FullTextSearchSettings class.
        /// </summary>
        public FullTextSearchSettings(int setNumTermSimComparesLimit, double setGeneralTermSimilarityThreshold, double setFineTermSimilarityThreashold)
        {
            this.NumTermSimComparesLimit = setNumTermSimComparesLimit;

            this.GeneralTermSimilarityThreshold = setGeneralTermSimilarityThreshold;

            this.FineTermSimilarityThreashold = setFineTermSimilarityThreashold;
        }
    }
}
