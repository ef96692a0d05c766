using System;
using System.Collections.Generic;
using System.Linq;

namespace DorneRix.DynamicProcessing.Rules
{
    [Serializable]
    public abstract class Condition
    {
        #region public properties
        /// <summary>
        /// A numeric ID for the condition
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// A reference to the set this belongs to.
        /// </summary>
        public int ParentConditionSetId { get; set; }

      
        /// <summary>
        /// an Id int to determine the priority of this condition. if there are multiple conditions on a single parent condition set, this determines which Evaluates first.
        /// </summary>
        public int PrecedenceId { get; set; }

        /// <summary>
        /// Condition's Name property
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Condition's Description property
        /// </summary>
        public string Description { set; get; }

        /// <summary>
        /// Set the input parameter type strings supported by the condition.
        /// For example, if you want to evaluate conditions on String inputs, you'd use those 
        /// type strings here. 
        /// </summary>
        public ICollection<string> SupportedInputTypes { get; set; }

        /// <summary>
        /// To use a call back to a service that provides inputs, set this to a method 
        /// that conforms to the GetInputDelegate signature.
        /// </summary>
        public GetInputDelegate GetInputCallback { get; set; }

        #endregion

        #region public methods
        public abstract bool Evaluate(object input);

        /// <summary>
        /// Step down through the tree and ensure we have lists at all nodes.
        /// </summary>
        public virtual void ConvertCollectionsToLists()
        {
            SupportedInputTypes = SupportedInputTypes.ToList();
        }
        #endregion

        #region public constructors
        /// <summary>
        /// Creates a Condition.
        /// </summary>
        public Condition()
        { }

        /// <summary>
        /// Creates a Condition and sets the GetInputCallback to the given method.
        /// </summary>
        /// <param name="setGetInputCallback">The GetInput delegate method.</param>
        public Condition(GetInputDelegate setGetInputCallback)
        {
            GetInputCallback = setGetInputCallback;
        }
        #endregion
    }

    [Serializable]
    public class ConditionException : Exception
    {
        public ConditionException()
        { }

        public ConditionException(string message)
            : base(message)
        { }

        public ConditionException(string message, Exception inner)
            : base(message, inner)
        { }
    }
}
