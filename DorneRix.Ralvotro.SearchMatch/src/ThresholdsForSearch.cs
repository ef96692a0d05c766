using System.Linq;

namespace DorneRix.Ralvotro.SearchMatch
{
    /// <summary>
    /// Encapsulates several properties that we need for deciding whether or not a match
    /// exists that meets some minimum search criteria.
    /// </summary>
    public class ThresholdsForSearch
    {
        /// <summary>
        /// The default of 100 caps how many result list entries are ever recorded; a value of zero
        /// would leave no room for any entry.
        /// </summary>
        private int numberOfComparesLimit = 100;

        /// <summary>
        /// We limit the number of list entries that we will ever record for search results (e.g. 100).
        /// Any time we are about to create another entry for that list,
        /// we first make sure this count is no greater than that.
        /// Any overflow is discarded. This matters most for dictionary searches, of course.
        /// </summary>
        public int NumberOfComparesLimit
        {
            get { return numberOfComparesLimit; }
            set { numberOfComparesLimit = value; }
        }

        /// <summary>
        /// The default of 100 is a performance cutoff. Searching stops once this many candidates
        /// are found, so some later matches, including perfect ones, may never be seen.
        /// </summary>
        private int maxResultListSize = 100;

        /// <summary>
        /// This is an important number for performance reasons. We will exit search operations (e.g. fuzzy search)
        /// late in the processing after we have found at least this many possible candidates,
        /// because our expectation is that we don't really need more. We may have missed some perfect matches
        /// that would have been found later in the searching -- we cannot afford to search that far through dictionaries/vectors. 
        /// And we may have missed some weaker matches that also would be available from
        /// deeper searches. We will not much care, because our goal is not to find every possible
        /// approximating item in say a string dictionary, but to find just a certain number of them.
        /// </summary>
        public int MaxResultListSize
        {
            get { return maxResultListSize; }
            set { maxResultListSize = value; }
        }

        /// <summary>
        /// Scores at or below 0.33 are treated as not similar at all. Only scores strictly above
        /// this pass from vector space operations.
        /// </summary>
        private double generalSimilarityThreshold = 0.33;

        /// <summary>
        /// This is used for thresholding calculations. If a score measuring attenuation of similarity that we calculate
        /// is <= GeneralSimilarityThreshold, we don't consider the two things to be similar at all anymore. That means we won't
        /// bother analyzing things if their similarity score gets at this small a value, because we don't care about
        /// such insignificant matches. The max similarity layers will be sorted by similarity score and the max similarity measure
        /// for a given layer may be better than this for some highly lexical based matches, but beyond that, 
        /// most matches we will end up with will have attenuation with a similarlity score below this threshold. We will only
        /// return matches that have a similarity score better than this from the vector space operations. Some matches from dictionaries
        /// will have a user-determined similarity score that is below this value, but dictionaries cannot slip in non-exact matches(may also be called fuzzy matches)
        /// that have really bad similarity scores.
        /// </summary>
        public double GeneralSimilarityThreshold
        {
            get { return generalSimilarityThreshold; }
            set { generalSimilarityThreshold = value; }
        }

        /// <summary>
        /// This has no initializer, so it starts at 0.0. Until it is set, any score of 0 or more
        /// counts as exact.
        /// </summary>
        private double exactSimilarityThreshold;

        /// <summary>
        /// This is used for thresholding calculations. If a score measuring attenuation of similarity that we calculate
        /// is >= ExactSimilarityThreshold, we consider the two things to be an exact match.
        /// </summary>
        public double ExactSimilarityThreshold
        {
            get { return exactSimilarityThreshold; }
            set { exactSimilarityThreshold = value; }
        }
    }
}
