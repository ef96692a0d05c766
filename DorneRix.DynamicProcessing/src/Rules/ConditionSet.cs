using System;
using System.Collections.Generic;
using System.Linq;

namespace DorneRix.DynamicProcessing.Rules
{
    /// <summary>
    /// A series of Conditions that are evaluated against some input. Is used as both the root node in the ConditionTree,
    /// the parent node for each set that belongs to it, as well as the parent node for each Condition object.
    /// </summary>
    [Serializable]
    public class ConditionSet
    {
        #region public poperties
        /// <summary>
        /// A numeric ID for the condition set
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// If this is a child set, this references the parent set
        /// </summary>
        public int ParentConditionSetId { get; set; }

        /// <summary>
        /// Name of the ConditionSet. Used when the ConditionSet is
        /// the root node.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The description of the ConditionSet.
        /// Used when the ConditionSet is the root node.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// If the set needs to call back for its input, this property
        /// must conform to the GetInputDelegate signature.
        /// </summary>
        public GetInputDelegate GetInputCallback { get; set; }

        /// <summary>
        /// If there are multiple Conditions or ConditionSets, is set to one of the Constants 
        /// class values: Constants.AndOperator or Constants.OrOperator
        /// </summary>
        public string SetOperator { get; set; }

        /// <summary>
        /// The collection of Conditions that belong to this ConditionSet
        /// </summary>
        public ICollection<Condition> Conditions { get; set; }

        /// <summary>
        /// The Collection of ConditionSets that belong to this ConditionSet
        /// </summary>
        public ICollection<ConditionSet> ConditionSets { get; set; }
        #endregion

        #region public methods
        /// <summary>
        /// Step down through the tree and ensure we have lists at all nodes.
        /// </summary>
        public virtual void ConvertCollectionsToLists()
        {
            Conditions = Conditions.ToList();

            foreach (Condition condition in Conditions)
                condition.ConvertCollectionsToLists();

            ConditionSets = ConditionSets.ToList();

            foreach (ConditionSet conditionSet in ConditionSets)
                conditionSet.ConvertCollectionsToLists();
        }
        #endregion


        #region public constructors
        public ConditionSet()
        {
            Initialize();
        }

        /// <summary>
        /// Creates a ConditionSet with the GetInputCallback method to use 
        /// to provide the input for evaluation.
        /// </summary>
        /// <param name="setGetInputCallback">The delegate method to call 
        /// to get the input via a callback.</param>
        public ConditionSet(GetInputDelegate setGetInputCallback)
        {
            GetInputCallback = setGetInputCallback;
            Initialize();
        }

        #endregion

        #region public methods
        public virtual void Initialize()
        {
            Conditions = new List<Condition>();
            ConditionSets = new List<ConditionSet>();

        }

        public virtual bool Evaluate(object input)
        {
            bool result = false;

            if (input == null && GetInputCallback == null)
                throw new ArgumentNullException("Both input and GetInputCallback are null.");

            if (GetInputCallback != null)
                input = GetInputCallback(null);

            if (SetOperator == Constants.AndOperator)
                result = true;

            if (SetOperator == null)
                throw new ConditionException("SetOperator cannot be null!");

            if (Conditions != null && Conditions.Count > 0)
            {
                foreach (Condition condition in Conditions)
                {
                    bool conResult = condition.Evaluate(input);

                    if (conResult == true && SetOperator == Constants.OrOperator)
                        return true;

                    if (conResult == false && SetOperator == Constants.AndOperator)
                        return false;
                }
            }

            if (ConditionSets != null && ConditionSets.Count > 0)
            {
                foreach (ConditionSet conSet in ConditionSets)
                {
                    bool conResult = conSet.Evaluate(input);

                    if (conResult == true && SetOperator == Constants.OrOperator)
                        return true;

                    if (conResult == false && SetOperator == Constants.AndOperator)
                        return false;
                }
            }

            return result;
        }
        #endregion
    }
}
