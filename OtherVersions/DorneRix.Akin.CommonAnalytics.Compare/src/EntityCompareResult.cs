/*
 * Collects the outcome of one entity comparison: an overall similarity, its classification, a
 * relevance group and one placeholder per expected attribute comparison.
 */
using System;
using System.Collections.Generic;

namespace DorneRix.Akin.CommonAnalytics.Compare
{
    public class EntityCompareResult
    {
        private Int32 relevanceGroup;

        public Double Similarity { get; set; }

        public SimilarityClassifications SimilarityClassification { get; set; }

        public Int32 RelevanceGroup
        {
            get
            {
                return relevanceGroup;
            }
            // Negative values are clamped, so setting -3 stores 0.
            set
            {
                if (value < 0)
                {
                    value = 0;
                }
                relevanceGroup = value;
            }
        }

        public Int32 NumberOfExpectedAttributeCompareResults { get; set; }

        public ICollection<AttributeCompareResult> AttributeCompareResults { get; set; }

        /// <summary>
        /// Throws EntityCompareException when the count is below 1; otherwise fills the collection
        /// with that many empty AttributeCompareResult objects, so a count of 3 yields three
        /// entries at positions 0 to 2 before any attribute comparison runs.
        /// </summary>
        public EntityCompareResult(Int32 setNumExpectedAttributeCompareResults)
        {
            EntityCompareException entityException;
            if (setNumExpectedAttributeCompareResults < 1)
            {
                entityException = new EntityCompareException("NumberOfExpectedAttributeCompareResults must be greater than 0.");
                throw entityException;
            }

            this.NumberOfExpectedAttributeCompareResults = setNumExpectedAttributeCompareResults;
            this.AttributeCompareResults = new List<AttributeCompareResult>(NumberOfExpectedAttributeCompareResults);
            for (Int32 i = 0; i < NumberOfExpectedAttributeCompareResults; i++)
            {
                AttributeCompareResult compareResult = new AttributeCompareResult();
                AttributeCompareResults.Add(compareResult);
            }
        }
    }
}
