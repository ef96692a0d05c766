/*
 * Compares one mapped attribute across the two entities of a CompareReferenceSetEntities input.
 * Each side's EntityOrAttributeMap picks an attribute record by index and may step down through
 * sub-attribute records. The resolved records are stored on the operation. When child rules exist,
 * the two records' values are wrapped as InfoValueString in a new
 * CompareReferenceSetAttributeValueString, and each rule receives that pair in turn.
 */
using System;
using System.Linq;
using DorneRix.DynamicProcessing;
using DorneRix.DynamicProcessing.Rules;
using DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Ralvotro.CommonAnalytics.Compare.Operations
{
    [Serializable()]
    public class CompareAttributeOperation : Operation
    {
        /// <summary>
        /// Index of the ICompareResult instance we operate in.
        /// </summary>
        public int IndexOfAttributeCompareResult { get; set; }

        public EntityOrAttributeMap SourceAttributeMap { get; set; }

        public EntityOrAttributeMap TargetAttributeMap { get; set; }

        /// <summary>
        /// These are overwritten on each RunOperation, so they hold only the latest call's records;
        /// they are typed object but are assigned AttributeRecord values here.
        /// </summary>
        public object SourceAttributeReference { get; set; }

        public object TargetAttributeReference { get; set; }

        public CompareAttributeOperation(Operation setParentOperation, EntityOrAttributeMap setSourceAttributeMap, EntityOrAttributeMap setTargetAttributeMap, int setIndexOfAttributeCompareResult) : base(setParentOperation)
        {
            this.Initialize(setSourceAttributeMap, setTargetAttributeMap, setIndexOfAttributeCompareResult);
        }

        public CompareAttributeOperation(string setGetInputCallbackId, Operation setParentOperation, EntityOrAttributeMap setSourceAttributeMap, EntityOrAttributeMap setTargetAttributeMap, int setIndexOfAttributeCompareResult)
            : base(setGetInputCallbackId, setParentOperation)
        {
            this.Initialize(setSourceAttributeMap, setTargetAttributeMap, setIndexOfAttributeCompareResult);
        }

        public void Initialize(EntityOrAttributeMap setSourceAttributeMap, EntityOrAttributeMap setTargetAttributeMap, int setIndexOfAttributeCompareResult)
        {
            this.SourceAttributeMap = setSourceAttributeMap;
            this.TargetAttributeMap = setTargetAttributeMap;
            this.IndexOfAttributeCompareResult = setIndexOfAttributeCompareResult;
        }

        /// <summary>
        /// Finds the mapped attribute record on each side of the entity pair, keeps them as the
        /// attribute references and runs the rules on their two values.
        /// </summary>
        public override object RunOperation(object input)
        {
            OperationResult result = new OperationResult();

            if (input == null)
            {
                throw new ArgumentNullException("input");
            }
            // Instances of types derived from CompareReferenceSetEntities also pass this check.
            if (typeof(CompareReferenceSetEntities).IsInstanceOfType(input) == false)
            {
                throw new EntityCompareException("This operations expects input of the the type " + typeof(CompareReferenceSetEntities).Name);
            }
            CompareReferenceSetEntities inputTyped = (CompareReferenceSetEntities)input;

            // An out-of-range map index or a null entity throws here, before any rule runs.
            this.SourceAttributeReference = GetMappedAttributeRecord(inputTyped.Source, this.SourceAttributeMap);
            this.TargetAttributeReference = GetMappedAttributeRecord(inputTyped.Target, this.TargetAttributeMap);

            if (this.ChildRules.Count > 0)
            {
                // The pair is new on each call. AreSame is computed as Source and then Target are
                // assigned. A value that is not an InfoValueString becomes null, which leaves
                // AreSame false.
                CompareReferenceSetAttributeValueString valuePair = new CompareReferenceSetAttributeValueString(false);
                valuePair.Source = ((AttributeRecord)this.SourceAttributeReference).Value as InfoValueString;
                valuePair.Target = ((AttributeRecord)this.TargetAttributeReference).Value as InfoValueString;

                foreach (Rule rule in this.ChildRules)
                {
                    rule.RunRule(valuePair, false);
                }
            }

            // RunRule return values are discarded, so Success is true whenever no exception was
            // thrown.
            result.Success = true;

            return result;
        }

        /// <summary>
        /// The map's index picks the entity's attribute record; each SubItemMap steps down into that
        /// record's sub-attribute records.
        /// </summary>
        private static AttributeRecord GetMappedAttributeRecord(EntityRecord entity, EntityOrAttributeMap map)
        {
            // For a map with IndexPosition 2 whose SubItemMap has IndexPosition 0, this takes the
            // entity's third attribute record and then that record's first sub-attribute record.
            AttributeRecord record = entity.AttributeRecords.ElementAt(map.IndexPosition);
            for (EntityOrAttributeMap subMap = map.SubItemMap; subMap != null; subMap = subMap.SubItemMap)
            {
                record = record.SubAttributeRecords.ElementAt(subMap.IndexPosition);
            }
            return record;
        }

    }
}
