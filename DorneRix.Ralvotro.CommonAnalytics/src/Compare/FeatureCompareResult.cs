using System.Collections.Generic;
using DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Ralvotro.CommonAnalytics.Compare
{
    /// <summary>
    /// Similarity result between two arbitrary objects, along with the level at which the match was
    /// found.
    /// </summary>
    public class FeatureCompareResult : ICompareResult
    {
        public object SourceObject { get; set; }
        
        public object TargetObject { get; set; }

        public double Similarity { get; set; }
        
        private SimilarityAssessmentLevels assessmentLevel;
        /// <summary>
        /// How we found the match
        /// </summary>
        public SimilarityAssessmentLevels AssessmentLevel
        {
            get { return this.assessmentLevel; }
            set { this.assessmentLevel = value; }
        }
        
        /// <summary>
        /// Starts as IsNotMatch, so a result is a non-match until something classifies it
        /// otherwise.
        /// </summary>
        private SimilarityClassifications similarityClassification = SimilarityClassifications.IsNotMatch;
        /// <summary>
        /// Whether we thought this was a definite, probable, possible or no match relationship.
        /// </summary>
        public SimilarityClassifications SimilarityClassification
        {
            get { return this.similarityClassification; }
            set { this.similarityClassification = value; }
        }

        /// <summary>
        /// Used for improving matching results over time
        /// </summary>
        public ICollection<long> SharedParentContexts { get; set; }

        /// <summary>
        /// Used for improving matching results over time
        /// </summary>
        public ICollection<long> SharedParentTopics { get; set; }

        /// <summary>
        /// Used for improving matching results over time
        /// </summary>
        public ICollection<long> SharedSubTopics { get; set; }

        /// <summary>
        /// Used for improving matching results over time
        /// </summary>
        public ICollection<long> SharedSubItems { get; set; }


    }
}
