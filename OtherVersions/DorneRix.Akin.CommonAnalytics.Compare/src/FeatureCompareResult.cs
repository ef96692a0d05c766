/*
 * Records how one source object compared with one target object: a similarity score, an assessment
 * level, a match classification and sets of shared context, topic and item identifiers.
 */
using DorneRix.Akin.CommonTypes;
using System;
using System.Collections.Generic;

namespace DorneRix.Akin.CommonAnalytics.Compare
{
    public class FeatureCompareResult : ICompareResult
    {
        /// <summary>
        /// Starts as IsNotMatch, so a result nobody classifies reads as no match.
        /// </summary>
        private SimilarityClassifications similarityClassification = SimilarityClassifications.IsNotMatch;

        private SimilarityAssessmentLevels assessmentLevel;

        public Object SourceObject { get; set; }

        public Object TargetObject { get; set; }

        public float Similarity { get; set; }

        public SimilarityAssessmentLevels AssessmentLevel 
        { 
            get
            {
                return assessmentLevel;
            }
            set
            {
                assessmentLevel = value;
            }
        }
        
        public SimilarityClassifications SimilarityClassification 
        {
            get
            {
                return similarityClassification;
            }
            set
            {
                similarityClassification = value;
            }
        }

        /// <summary>
        /// None of the shared-identifier collections is created here; each stays null until a
        /// caller assigns one.
        /// </summary>
        public ICollection<Int64> SharedParentContexts {get; set;}

        public ICollection<Int64> SharedParentTopics {get;set;}

        public ICollection<Int64> SharedSubTopics {get;set;}

        public ICollection<Int64> SharedSubItems {get;set;}


    }
}
