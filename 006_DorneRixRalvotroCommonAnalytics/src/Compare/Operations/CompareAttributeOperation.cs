using System;

using DorneRix.DynamicProcessing;

namespace DorneRix.Ralvotro.CommonAnalytics.Compare.Operations
{
    /// <summary>
    /// One attribute check inside an entity comparison; it names the attribute on each side through
    /// a map and the slot it writes in the entity result.
    /// </summary>
    [Serializable()]
    public class CompareAttributeOperation : Operation
    {
        /// <summary>
        /// Index of the ICompareResult instance we operate in.
        /// </summary>
        public int IndexOfAttributeCompareResult { get; set; }

        public EntityOrAttributeMap SourceAttributeMap { get; set; }

        public EntityOrAttributeMap TargetAttributeMap { get; set; }

        public object SourceAttributeReference { get; set; }

        public object TargetAttributeReference { get; set; }

        /// <summary>
        /// Both constructors pass through Initialize, so the maps and slot index are set the same
        /// way whichever base constructor runs.
        /// </summary>
        public CompareAttributeOperation(Operation setParentOperation, EntityOrAttributeMap setSourceAttributeMap, EntityOrAttributeMap setTargetAttributeMap, int setIndexOfAttributeCompareResult) : base(setParentOperation)
        {
            this.Initialize(setSourceAttributeMap, setTargetAttributeMap, setIndexOfAttributeCompareResult);
        }

        public CompareAttributeOperation(string setGetInputCallbackId, Operation setParentOperation, EntityOrAttributeMap setSourceAttributeMap, EntityOrAttributeMap setTargetAttributeMap, int setIndexOfAttributeCompareResult)
            : base(setGetInputCallbackId, setParentOperation)
        {
            this.Initialize(setSourceAttributeMap, setTargetAttributeMap, setIndexOfAttributeCompareResult);
        }

        /// <summary>
        /// Nothing here checks the index against the number of slots in the entity result; callers
        /// must keep it in range.
        /// </summary>
        public void Initialize(EntityOrAttributeMap setSourceAttributeMap, EntityOrAttributeMap setTargetAttributeMap, int setIndexOfAttributeCompareResult)
        {
            this.SourceAttributeMap = setSourceAttributeMap;
            this.TargetAttributeMap = setTargetAttributeMap;
            this.IndexOfAttributeCompareResult = setIndexOfAttributeCompareResult;
        }

    }
}
