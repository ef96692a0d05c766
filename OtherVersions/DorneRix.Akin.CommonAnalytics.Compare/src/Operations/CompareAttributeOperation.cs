/*
 * Holds the settings for one attribute comparison: a source and a target EntityOrAttributeMap, an
 * attribute result index and two object references.
 */
using DorneRix.DynamicProcessing;
using System;

namespace DorneRix.Akin.CommonAnalytics.Compare.Operations
{
    [Serializable]
    public class CompareAttributeOperation : Operation
    {
        public Int32 IndexOfAttributeCompareResult { get; set; }
        
        public EntityOrAttributeMap SourceAttributeMap { get; set; }

        public EntityOrAttributeMap TargetAttributeMap { get; set; }

        /// <summary>
        /// The two reference properties are not set by the constructors or Initialize; they stay
        /// null until assigned elsewhere.
        /// </summary>
        public Object SourceAttributeReference { get; set; }

        public Object TargetAttributeReference { get; set; }

        /// <summary>
        /// Both constructors hand their base arguments to Operation and then run the same
        /// Initialize, so maps and index are set the same way whichever is used.
        /// </summary>
        public CompareAttributeOperation(Operation setParentOperation, EntityOrAttributeMap setSourceAttributeMap, EntityOrAttributeMap setTargetAttributeMap, Int32 setIndexOfAttributeCompareResult)
            : base(setParentOperation)
        {
            Initialize(setSourceAttributeMap, setTargetAttributeMap, setIndexOfAttributeCompareResult);
        }

        public CompareAttributeOperation(String setGetInputCallbackId, Operation setParentOperation, EntityOrAttributeMap setSourceAttributeMap, EntityOrAttributeMap setTargetAttributeMap, Int32 setIndexOfAttributeCompareResult)
            : base(setGetInputCallbackId, setParentOperation)
        {
            Initialize(setSourceAttributeMap, setTargetAttributeMap, setIndexOfAttributeCompareResult);
        }

        /// <summary>
        /// Public, so a caller can also repoint an existing operation at other maps and another
        /// index.
        /// </summary>
        public void Initialize(EntityOrAttributeMap setSourceAttributeMap, EntityOrAttributeMap setTargetAttributeMap, Int32 setIndexOfAttributeCompareResult)
        {
            this.SourceAttributeMap = setSourceAttributeMap;
            this.TargetAttributeMap = setTargetAttributeMap;
            this.IndexOfAttributeCompareResult = setIndexOfAttributeCompareResult;
        }
    }
}
