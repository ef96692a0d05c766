/*
 * Runs one entity comparison as an Operation: it checks that the input is a
 * CompareReferenceSetEntities, makes sure the set carries an EntityCompareResult, then passes the
 * same set to each child attribute operation and each child rule in turn. The children work on the
 * shared set, and the returned OperationResult only reports success.
 */
using DorneRix.Akin.CommonTypes;
using DorneRix.DynamicProcessing;
using DorneRix.DynamicProcessing.Rules;
using System;
using System.Collections.Generic;

namespace DorneRix.Akin.CommonAnalytics.Compare.Operations
{
    [Serializable]
    public class CompareEntitiesOperation : Operation
    {
        public ICollection<CompareAttributeOperation> ChildOperations { get; set; }

        /// <summary>
        /// Used as the count for a newly created EntityCompareResult, so it must be at least 1 when
        /// the input set has no result yet, or the run throws.
        /// </summary>
        public Int32 ExpectedNumberOfCompareOperationResults { get; set; }

        public CompareEntitiesOperation(Operation setParentOperation)
            : base(setParentOperation)
        {
            this.Initialize();
        }

        public CompareEntitiesOperation(String setGetInputCallbackId, Operation setParentOperation)
            : base(setGetInputCallbackId, setParentOperation)
        {
            this.Initialize();
        }

        public void Initialize()
        {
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
            else if (!(input is CompareReferenceSetEntities))
            {
                throw new EntityCompareException("This operations expects input of the the type " + typeof(CompareReferenceSetEntities).Name);
            }

            CompareReferenceSetEntities compareRefSet = (CompareReferenceSetEntities)input;
            if (compareRefSet.CompareResult == null)
            {
                compareRefSet.CompareResult = new EntityCompareResult(ExpectedNumberOfCompareOperationResults);
            }

            if (ChildOperations.Count > 0)
            {
                // Children run in collection order and their return values are ignored.
                foreach (Operation childOp in ChildOperations)
                {
                    childOp.RunOperation(input);
                }
            }

            if (this.ChildRules.Count > 0)
            {
                foreach (Rule childRule in ChildRules)
                {
                    // Rules run after all attribute operations, so they see any work those
                    // operations did on the set.
                    childRule.RunRule(input, false);
                }
            }

            result.Success = true;
            return result;
        }
    }
}
