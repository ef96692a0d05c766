/*
 * Resolves a string attribute value from a compare reference set and hands it to the base
 * Normalizer. RunOperation throws when both the input and GetInputCallback are null. When the
 * callback is set, its result takes precedence over the argument. Initialize, called by both
 * constructors, sets a default name and lists CompareReferenceSetAttributeValueString as an
 * accepted input type.
 */
using System;
using dp = DorneRix.DynamicProcessing;
using cc = DorneRix.Ralvotro.CommonAnalytics.Compare;
using at = DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Transformers.Normalizers
{
    [Serializable]
    public class NormalizerCaseUpperStringAttributeValueCompareSet : Normalizer
    {
        public NormalizerCaseUpperStringAttributeValueCompareSet(dp.Operation setParentOperation) : base (setParentOperation)
        {
            Initialize();
        }

        public NormalizerCaseUpperStringAttributeValueCompareSet(string setGetInputCallbackId, dp.Operation setParentOperation) : base (setGetInputCallbackId, setParentOperation)
        {
            Initialize();
        }

        public void Initialize()
        {
            Name = "New " + this.GetType().Name;
            SupportedInputTypes.Add(typeof(cc.CompareReferenceSetAttributeValueString).Name);
        }

        public override object RunOperation(object input)
        {
            if (input == null && GetInputCallback == null)
            {
                throw new ArgumentNullException("Both input and GetInputCallback are null.");
            }

            if (GetInputCallback != null)
            {
                // The callback gets null and its result replaces the argument; no ConditionSet
                // check happens here.
                input = GetInputCallback(null);
            }

            return base.RunOperation(input);
        }
    }
}
