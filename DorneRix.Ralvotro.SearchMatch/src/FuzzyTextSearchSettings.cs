using DorneRix.Transformers;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.DynamicProcessing;


namespace DorneRix.Ralvotro.SearchMatch
{
    public class FuzzyTextSearchSettings
    {
        /// <summary>
        /// Left at 0 unless set, so no minimum for an exact match applies by default.
        /// </summary>
        private double exactSimilarityThreshold;
        /// <summary>
        /// Matching ignores case unless this is set.
        /// </summary>
        private bool isCaseSensitive = false;
        /// <summary>
        /// 1000 comparisons and 1000 results are the defaults until changed.
        /// </summary>
        private int numberOfComparesLimit = 1000;
        private int maxResultListSize = 1000;
        /// <summary>
        /// Default threshold for offering word and phrase suggestions.
        /// </summary>
        private double sourceBasedFeaturesFoundThreshold = 0.3301;

        public bool IsCaseSensitive
        {
            get { return isCaseSensitive; }
            set { isCaseSensitive = value; }
        }

        /// <summary>
        /// A hard limit on the number of comparisons allowed to be performed for the current search.
        /// </summary>
        public int NumberOfComparesLimit
        {
            get { return numberOfComparesLimit; }
            set { numberOfComparesLimit = value; }
        }
        /// <summary>
        /// The minimum threshold for a search to provide a suggested list of words and phrases.  The higher the determination, 
        /// the formal the search terms need to be to receive a list of suggested words and phrases.
        /// </summary>
        public double SourceBasedFeaturesFoundThreshold
        {
            get { return sourceBasedFeaturesFoundThreshold; }
            set { sourceBasedFeaturesFoundThreshold = value; }
        }
        public double ExactSimilarityThreshold
        {
            get { return exactSimilarityThreshold; }
            set { exactSimilarityThreshold = value; }
        }

        public int MaxResultListSize
        {
            get { return maxResultListSize; }
            set { maxResultListSize = value; }
        }
        /// <summary>
        /// Null unless set; the settings supply no default relevance type.
        /// </summary>
        public IFuzzyRelevanceType ResultSetRelevanceType { get; set; }
    }
}
