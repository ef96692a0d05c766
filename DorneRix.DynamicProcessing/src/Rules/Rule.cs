using System;
using System.Collections.Generic;
using System.Linq;

namespace DorneRix.DynamicProcessing.Rules
{
    [Serializable]
    public class Rule
    {
        #region public properties

        /// <summary>
        /// A numeric ID for the rule.
        /// </summary>
        public int IdNumeric { get; set; }


        /// <summary>
        /// an Id int to determine the priority of this rule. if there are multiple rules that belong to a single parent expression, this determines which runs first.
        /// </summary>
        public int PrecedenceId { get; set; }

        /// <summary>
        /// Set the output type strings supported by the rule.
        /// By default contains the OperationResult type name.
        /// </summary>
        public ICollection<string> SupportedOutputTypes { get; set; }

        /// <summary>
        /// Set the input parameter type strings supported by the rule.
        /// For example, if you want to evaluate rules on String inputs, you'd use those 
        /// type strings here.
        /// </summary>
        public ICollection<string> SupportedInputTypes { get; set; }

        /// <summary>
        /// To use a call back to a service that provides inputs, set this to a method 
        /// that conforms to the GetInputDelegate signature.
        /// </summary>
        public GetInputDelegate GetInputCallback { get; set; }

        /// <summary>
        /// Set this to the delegate that returns the GetInput method by id.
        /// Required when you want to map the GetInputCallback by setting IdOfGetInputCallback.
        /// </summary>
        private GetRefToGetInputCallbackDelegate getRefToGetInputCallback;
        public GetRefToGetInputCallbackDelegate GetRefToGetInputCallback
        {
            get { return getRefToGetInputCallback; }
            set
            {
                getRefToGetInputCallback = value;
                if (!string.IsNullOrEmpty(idOfGetInputCallback) && value != null)
                    GetInputCallback = value(idOfGetInputCallback);
            }
        }

        /// <summary>
        /// Optional. The id of the GetInput callback. When set and GetRefToGetInputCallback 
        /// is set, the GetInputCallback is mapped automatically.
        /// </summary>
        private string idOfGetInputCallback;

        public string IdOfGetInputCallback
        {
            get { return idOfGetInputCallback; }
            set
            {
                idOfGetInputCallback = value;
                if (!string.IsNullOrEmpty(value) && GetRefToGetInputCallback != null)
                    GetInputCallback = GetRefToGetInputCallback(value);
            }
        }

        /// <summary>
        /// Set to true to run all else-if operations after running the if operations.
        /// </summary>
        public bool RunAllElseIfOperations { get; set; }

        /// <summary>
        /// Set this to true to pass the rule output to the next rule as the input.
        /// </summary>
        public bool PassOutputToNextRule { get; set; }

        /// <summary>
        /// Name of the Rule 
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The notes on the Rules's (not conditions or operations) purpose or implementation details
        /// </summary>
        public string Description { set; get; }

        /// <summary>
        /// Notes on instructions for using the Rule
        /// </summary>
        public string UsageNotes { set; get; }
        /// <summary>
        /// The highest level condition set that references additional condition sets and conditions.
        /// Evaluates to true or false.
        /// </summary>
        public ConditionSet SetOfConditions { get; set; }

        /// <summary>
        /// A collection of Operations to run if the SetOfConditions evaluates to true.
        /// </summary>
        public ICollection<Operation> TrueOperations { get; set; }

        /// <summary>
        /// A collection of Operations to run if the SetOfConditions evaluates to false. The key is 
        /// a wrapper conditionSet object that determines which, if any, KeyValuePair to process. 
        /// </summary>
        public ICollection<KeyValuePair<ConditionSet, Operation>> ElseOperations { get; set; }
        #endregion
        #region public constructors
        public Rule()
        {

            SupportedInputTypes = new List<string>();
            SupportedOutputTypes = new List<string>();
            SupportedOutputTypes.Add(typeof(OperationResult).Name);
            TrueOperations = new List<Operation>();
            ElseOperations = new List<KeyValuePair<ConditionSet, Operation>>();

        }

        /// <summary>
        /// Runs the rule 
        /// </summary>
        /// <param name="input">Any valid object type or null if
        /// the GetInputCallback is set.</param>
        /// <param name="runAllElseIfOperations">Whether to run all else-if operations.</param>
        /// <returns>An OperationResult.</returns>
        public virtual object RunRule(object input, bool runAllElseIfOperations)
        {
            OperationResult result = new OperationResult();

            if (input == null && GetInputCallback == null)
                throw new RuleException("Both input and GetInputCallback are null.");

            if (GetInputCallback != null)
                input = GetInputCallback(null);

            return result;
        }

        /// <summary>
        /// Step down through the tree and ensure we have lists at all nodes.
        /// </summary>
        public virtual void ConvertCollectionsToLists()
        {
            SupportedInputTypes = SupportedInputTypes.ToList();
            SupportedOutputTypes = SupportedOutputTypes.ToList();
            if (SetOfConditions != null)
                SetOfConditions.ConvertCollectionsToLists();
            TrueOperations = TrueOperations.ToList();

            foreach (Operation operation in TrueOperations)
            {
                operation.ConvertCollectionsToLists();
            }

            ElseOperations = ElseOperations.ToList();

            foreach (KeyValuePair<ConditionSet, Operation> kVp in ElseOperations)
            {
                if (kVp.Key != null)
                    kVp.Key.ConvertCollectionsToLists();

                if (kVp.Value != null)
                    kVp.Value.ConvertCollectionsToLists();
            }
        }
        #endregion

    }
    
    [Serializable]
    public class RuleException : Exception
    {
        public RuleException()
        { }

        public RuleException(string message)
            : base(message)
        { }

        public RuleException(string message, Exception inner)
            : base(message, inner)
        { }
    }
}
