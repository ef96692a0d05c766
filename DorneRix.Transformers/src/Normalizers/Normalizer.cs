/*
 * Gives normalization steps their shared run logic. A step first gets its input, then passes it to
 * each child operation in order, then runs each child rule against it, and reports success. The
 * input comes from the caller, but when a callback is set, the callback supplies it instead. The
 * stored else-if flag is handed to every rule run. The condition set is converted along with the
 * base collections.
 */
using System;
using DorneRix.DynamicProcessing;
using DorneRix.DynamicProcessing.Rules;
using DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Transformers.Normalizers
{
    /// <summary>
    /// Normalizer Base Class.
    /// </summary>
    [Serializable()]
    public abstract class Normalizer : Operation
    {              
        /// <summary>
        /// This forces all Else-If operations to be executed if there rules all return true.
        /// The default behaviour is to stop defined Else-If operations once a rule returns true.
        /// </summary>
        public bool RunAllElseIfOperations { get; set; }

        public bool AlwaysRunSubNormalizers { get; set; }

        public bool AlwaysRunNormRules { get; set; }
        
        /// <summary>
        /// Rule set to test before running subnormalizers/processes.
        /// </summary>
        public ConditionSet ConditionSet { get; set; }

        /// <summary>
        /// Converts collections to lists.
        /// </summary>
        public override void ConvertCollectionsToLists()
        {
            // ConditionSet is optional; when assigned it is converted first, and then the base
            // converts its own collections.
            if (ConditionSet != null)
            {
                ConditionSet.ConvertCollectionsToLists();
            }

            base.ConvertCollectionsToLists();
        }           

        /// <summary>
        /// Normalizer constructor.
        /// </summary>
        /// <param name="setParentOperation">Parent operation.</param>
        public Normalizer(Operation setParentOperation)
            : base(setParentOperation)
        {                       
            // These are all the other Normalizers/operations which this 
            // Normalizer can link to using "Else If".
            this.SupportedOutputTypes.Add(typeof(OperationResult).Name);
        }

        /// <summary>
        /// Normalizer constructor.
        /// </summary>
        /// <param name="setGetInputCallbackId">Org query Id for this normalizer.</param>
        /// <param name="setParentOperation">Parent operation.</param>
        public Normalizer(string setGetInputCallbackId, Operation setParentOperation)
            : base(setGetInputCallbackId, setParentOperation)
        {                        
        }

        /// <summary>
        /// Concrete implementation
        /// über-ruling RunOperation in the base class.
        /// Execute this operation, its children and then its rules.
        /// </summary>
        /// <param name="input">The input data.</param>
        /// <returns>OperationResult which always returns a true for the time being.</returns>
        public override object RunOperation(object input)
        {
            // Prepare Return Value
            OperationResult rtnOperationResult = new OperationResult();
                         
            // Check for processing requirements and fact to be executed on.
            if (input == null && GetInputCallback == null)
            {
                // Thrown only when neither source of input exists. A null input with a callback
                // set still goes on, and so does a non-null input without one.
                throw new NormalizeException("Both input and GetInputCallback are null.");
            }

            if (GetInputCallback != null)
            {
                // A set callback always wins: it is called with null, and its result replaces
                // whatever input the caller passed, even a non-null one.
                input = GetInputCallback(null);
            }                

            // Run children.
            if (ChildOperations != null && ChildOperations.Count > 0)
            {
                foreach (Operation childOperation in this.ChildOperations)
                {                    
                    // Every child gets the same input, one after another in list order, and the
                    // results they return are discarded.
                    childOperation.RunOperation(input);                    
                }
            }

            // Run child rules.
            if (ChildRules != null && ChildRules.Count > 0)
            {
                foreach (Rule rule in ChildRules)
                {                    
                    // Rules run only after every child operation has finished, and each gets
                    // RunAllElseIfOperations as its second argument.
                    rule.RunRule(input, this.RunAllElseIfOperations);                    
                }
            }

            // Success is set without condition once this point is reached. An exception from a
            // child operation or rule propagates instead of producing a false result.
            rtnOperationResult.Success = true;

            return rtnOperationResult;
        }
    }
}
