/*
 * Upper-cases a string attribute value as one Normalizer step. RunOperation takes its input from
 * the argument or, when set, from GetInputCallback, and checks ConditionSet if there is one. When
 * the condition holds, or no condition is set, it writes the invariant upper-case form of
 * StartOrPreviousValue into CurrentValue and passes the input to the base Normalizer. When the
 * condition fails, it still runs the base if AlwaysRunNormRules applies with child rules or
 * AlwaysRunSubNormalizers applies with child operations. Otherwise it returns a new
 * OperationResult marked successful.
 */
using System;
using dp = DorneRix.DynamicProcessing;
using at = DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Transformers.Normalizers
{
    [Serializable]
    public class NormalizerCaseUpperStringAttributeValue : Normalizer
    {
        public NormalizerCaseUpperStringAttributeValue(dp.Operation setParentOperation) : base (setParentOperation)
        {
            Initialize();
        }

        public NormalizerCaseUpperStringAttributeValue(string setGetInputCallbackId, dp.Operation setParentOperation) : base (setGetInputCallbackId, setParentOperation)
        {
            Initialize();
        }

        /// <summary>
        /// Both constructors call this; it sets the default name and lists InfoValueString as an
        /// accepted input type.
        /// </summary>
        public void Initialize()
        {
            Name = "New " + this.GetType().Name;            
            SupportedInputTypes.Add(typeof(at.InfoValueString).Name);
        }

        public override object RunOperation(object input)
        {
            dp.OperationResult opResult = new dp.OperationResult();

            if (input == null && GetInputCallback == null)
            {
                throw new ArgumentNullException("Both input and GetInputCallback are null.");
            }

            if (GetInputCallback != null)
            {
                // The callback gets null, and its result replaces any input that was passed in.
                input = GetInputCallback(null);
            }

            bool doProcess = true;
            if (ConditionSet != null)
            {
                doProcess = ConditionSet.Evaluate(input);
            }

            // do string.ToUpperInvariant()
            if (doProcess)
            {
                // An input that is not an InfoValue skips the upper-casing but still reaches the
                // base call below.
                at.InfoValue infoValue = input as at.InfoValue;
                if (infoValue != null)
                {
                    // A null or empty start value leaves CurrentValue unchanged; otherwise "abc"
                    // becomes "ABC".
                    if (infoValue.StartOrPreviousValue != null && 
                        (string)infoValue.StartOrPreviousValue != string.Empty)
                    {
                        infoValue.CurrentValue = ((string)infoValue.StartOrPreviousValue).ToUpperInvariant();
                    }
                }
            }

            if (doProcess)
            {
                return base.RunOperation(input);
            }
            else
            {
                if (AlwaysRunNormRules && ChildRules != null && ChildRules.Count > 0)
                {
                    return base.RunOperation(input);
                }
                if (AlwaysRunSubNormalizers && ChildOperations != null && ChildOperations.Count > 0)
                {
                    return base.RunOperation(input);
                }
                // The input is left untouched and no child rules or operations run.
                opResult.Success = true;
                return opResult;
            }
        }
    }
}
