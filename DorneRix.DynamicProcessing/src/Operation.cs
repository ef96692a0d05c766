using System;
using System.Collections.Generic;
using System.Linq;

namespace DorneRix.DynamicProcessing
{
    [Serializable]
    public abstract class Operation
    {
        #region public properties
        /// <summary>
        /// The operation's Id.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Optional. Populates the current instance with a reference to the parent Operation that owns this operation.
        /// </summary>
        public Operation ParentOperation { get; set; }
        
        /// <summary>
        /// an Id int to determine the priority of this operation. if there are multiple operations on a single parent operation, this determines which runs first.
        /// </summary>
        public int PrecedenceId { get; set; }

        /// <summary>
        /// Set the operation's name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Set the operation's description
        /// </summary>
        public string Description { get; set; }
        
        /// <summary>
        /// Set the operation's usage notes
        /// </summary>
        public string UsageNotes { get; set; }
        
        /// <summary>
        /// Set to true to suppress garbage collection when running this operation.
        /// See also SuppressGCCollectUntilSubOpsComplete.
        /// </summary>
        public bool SuppressGCCollect { get; set; }

        /// <summary>
        /// Set to true to suppress garbage collection until all of the operation's child operations complete.
        /// </summary>
        public bool SuppressGCCollectUntilSubOpsComplete { get; set; }

        /// <summary>
        /// Set to true to enable tracing for this operation.
        /// </summary>
        public bool EnableTracing { get; set; }

        /// <summary>
        /// Set this to true to pass the operation output to the next operation as the input.
        /// </summary>
        public bool PassOutputToNextOperation { get; set; }

        /// <summary>
        /// To use a call back to a service that provides inputs, set this to a method 
        /// that conforms to the GetInputDelegate signature.
        /// </summary>
        public GetInputDelegate GetInputCallback { get; set; }

        /// <summary>
        /// A method that returns the reference to the GetInputCallback method because 
        /// serialization doesn't serialize Delegates.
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
        /// The method id (string) for the GetInput method. 
        /// When you set this to an Id and GetRefToGetInputCallback is set, 
        /// the GetInputCallback method will be mapped to the delegate automatically.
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
        /// Set the output type strings supported by the operation.
        /// </summary>
        public ICollection<string> SupportedOutputTypes { get; set; }

        /// <summary>
        /// Set the input parameter type strings supported by the operation.
        /// For example, if you want to evaluate rules on String inputs, you'd use those 
        /// type strings here. 
        /// </summary>
        public ICollection<string> SupportedInputTypes { get; set; }

        /// <summary>
        /// A collection of wrapped Operations that are used to perform the Work of the Operation.
        /// </summary>
        public ICollection<Operation> ChildOperations { get; set; }

        /// <summary>
        /// A collection of Rules that belong to the Operation.
        /// </summary>
        public ICollection<Rules.Rule> ChildRules { get; set; }
        #endregion

        #region public methods
        public abstract object RunOperation(object input);


        /// <summary>
        /// Step down through the tree and ensure we have lists at all nodes.
        /// </summary>
        public virtual void ConvertCollectionsToLists()
        {
            SupportedOutputTypes = SupportedOutputTypes.ToList();
            SupportedInputTypes = SupportedInputTypes.ToList();

            ChildOperations = ChildOperations.ToList();

            foreach (Operation operation in ChildOperations)
            {
                operation.ConvertCollectionsToLists();
            }

            ChildRules = ChildRules.ToList();

            foreach (Rules.Rule rule in ChildRules)
            {
                rule.ConvertCollectionsToLists();
            }
        }

        /// <summary>
        /// Allows you to manually set the Operation's parent Operation. 
        /// Used when creating sub-operations that need a reference back to their parent.
        /// </summary>
        /// <param name="setParentOperation">The parent Operation.</param>
        public Operation(Operation setParentOperation)
        {
            ParentOperation = setParentOperation;

            Initialize();
        }

        public Operation(string setGetInputCallbackId, Operation setParentOperation)
        {
            IdOfGetInputCallback = setGetInputCallbackId;
            ParentOperation = setParentOperation;
            Initialize();
        }

        public virtual void Initialize()
        {
            SupportedOutputTypes = new List<string>();
            SupportedInputTypes = new List<string>();
            ChildOperations = new List<Operation>();
            ChildRules = new List<Rules.Rule>();
        }
        #endregion
    }

    [Serializable]
    class OperationException : Exception
    {
        public OperationException()
        { }

        public OperationException(string message)
            : base(message)
        { }

        public OperationException(string message, Exception inner)
            : base(message, inner)
        { }
    }
}
