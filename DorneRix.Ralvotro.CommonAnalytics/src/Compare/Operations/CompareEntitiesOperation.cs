/*
 * Drives the comparison of one entity pair. It checks that the input is a
 * CompareReferenceSetEntities and makes sure the pair has an EntityCompareResult. It then runs
 * every child attribute operation and afterwards every child rule on the same input, so rules see
 * the pair only after all attribute comparisons have run.
 */
using System;
using System.Collections.Generic;
using DorneRix.DynamicProcessing;
using DorneRix.DynamicProcessing.Rules;

namespace DorneRix.Ralvotro.CommonAnalytics.Compare.Operations
{
    [Serializable()]
    public class CompareEntitiesOperation : Operation
    {
        public ICollection<CompareAttributeOperation> ChildOperations { get; set; }

        /// <summary>
        /// This defaults to 0 and must be at least 1 before a run on a pair without a result,
        /// because EntityCompareResult throws otherwise.
        /// </summary>
        public int ExpectedNumberOfCompareOperationResults { get; set; }

        public CompareEntitiesOperation(Operation setParentOperation) : base(setParentOperation) { this.Initialize(); }

        public CompareEntitiesOperation(string setGetInputCallbackId, Operation setParentOperation) : base(setGetInputCallbackId, setParentOperation) { this.Initialize(); }

        public void Initialize()
        {
            // This gives a default label such as "New CompareEntitiesOperation", or the derived
            // type's name in a subclass.
            this.Name = "New " + this.GetType().Name;
            this.ChildOperations = new List<CompareAttributeOperation>();
        }

        public override object RunOperation(object input)
        {
            OperationResult result = new OperationResult();

            if (input == null)
            {
                throw new ArgumentNullException("input");
            }
            if (typeof(CompareReferenceSetEntities).IsInstanceOfType(input) == false)
            {
                throw new EntityCompareException("This operations expects input of the the type " + typeof(CompareReferenceSetEntities).Name);
            }
            CompareReferenceSetEntities inputTyped = (CompareReferenceSetEntities)input;

            // An existing result is kept, so rerunning on the same pair reuses it until Clear
            // resets it to null.
            if (inputTyped.CompareResult == null)
            {
                inputTyped.CompareResult = new EntityCompareResult(this.ExpectedNumberOfCompareOperationResults);
            }

            if (this.ChildOperations.Count > 0)
            {
                foreach (Operation operation in this.ChildOperations)
                {
                    operation.RunOperation(input);
                }
            }

            if (this.ChildRules.Count > 0)
            {
                foreach (Rule rule in this.ChildRules)
                {
                    rule.RunRule(input, false);
                }
            }

            result.Success = true;

            return result;
        }
    }
}
