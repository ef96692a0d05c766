/*
 * Defines the result types for comparing two entities. An EntityCompareResult carries the overall
 * similarity, its classification, a relevance group and one AttributeCompareResult slot per
 * expected attribute comparison. EntityOrAttributeMap locates an attribute by index, with
 * SubItemMap chaining into nested sub-attributes. EntityCompareException reports invalid input
 * within this assembly.
 */
using System;
using System.Collections.Generic;

namespace DorneRix.Ralvotro.CommonAnalytics.Compare
{
    public class AttributeCompareResult
    {
    }
    public class EntityOrAttributeMap
    {
        public bool IsEntity { get; set; }
        public int IndexPosition { get; set; }
        public EntityOrAttributeMap SubItemMap { get; set; }
    }
    class EntityCompareException : Exception
    {
        public EntityCompareException() : base() { }
        public EntityCompareException(string message) : base(message) { }
        public EntityCompareException(string message, Exception inner) : base(message, inner) { }
    }
    public class EntityCompareResult
    {
        public double Similarity { get; set; }
        public SimilarityClassifications SimilarityClassification { get; set; }
        private int relevanceGroup;
        public int RelevanceGroup
        {
            get { return relevanceGroup; }
            set 
            {
                // Negative groups are clamped rather than rejected, so setting -3 stores 0.
                if (value < 0)
                    value = 0;
                relevanceGroup = value; 
            }
        }
        public int NumberOfExpectedAttributeCompareResults { get; set; }
        public ICollection<AttributeCompareResult> AttributeCompareResults { get; set; }

        public EntityCompareResult(int setNumExpectedAttributeCompareResults)
        {
            // A count of zero or less is refused, so every result has at least one attribute slot.
            if (setNumExpectedAttributeCompareResults < 1)
                throw new EntityCompareException("NumberOfExpectedAttributeCompareResults must be greater than 0.");
            this.NumberOfExpectedAttributeCompareResults = setNumExpectedAttributeCompareResults;
            // The list is pre-filled with empty placeholder results so slots can be addressed by
            // index: an expected count of 3 gives three entries at indexes 0 to 2.
            this.AttributeCompareResults = new List<AttributeCompareResult>(this.NumberOfExpectedAttributeCompareResults);
            for (int n = 0; n < this.NumberOfExpectedAttributeCompareResults; n++)
            {
                AttributeCompareResult ar = new AttributeCompareResult();
                this.AttributeCompareResults.Add(ar);
            }
        }
    }
}
