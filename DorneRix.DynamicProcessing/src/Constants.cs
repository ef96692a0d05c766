namespace DorneRix.DynamicProcessing
{
    public static class Constants
    {
        #region Condition Setter/Operator strings

        /// <summary>
        /// The string to set ConditionSets and Conditions to "AND" for multi-Condition evaluation.
        /// </summary>
        public const string AndOperator = "AND";

        /// <summary>
        /// The string to set ConditionSets and Conditions to "OR" for multi-Condition evaluation.
        /// </summary>
        public const string OrOperator = "OR";
        #endregion
    }
}
