/*
 * Decides, as a rule condition, whether string attribute values are null or empty. Evaluate takes
 * a single InfoValueString, a collection of them, or a CompareReferenceSetAttributeValueString
 * holding a Source and a Target value. When GetInputCallback is set, its result replaces the
 * passed input. GetValueMeetsCondition tests each value, and the public TrueIf flags decide how
 * the per-value results combine into one answer. The two private UseChangedValue flags read
 * CurrentValue when true and StartOrPreviousValue otherwise.
 */
using System;

using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.CommonAnalytics.Compare;
using DorneRix.DynamicProcessing;
using DorneRix.DynamicProcessing.Rules;

namespace DorneRix.Ralvotro.RulesGeneric
{
    [Serializable]
    public class ConditionIsNullOrEmptyStringAttributeValue : Condition
    {
        #region Properties

        /// <summary>
        /// Applies to single values, to collection items and to the Source of a pair.
        /// UseChangedValueTarget applies only to the Target of a pair.
        /// </summary>
        private bool UseChangedValueSource { get; set; }
        private bool UseChangedValueTarget { get; set; }
        public bool TrueIfSourceNullEmpty { get; set; }
        public bool TrueIfTargetNullEmpty { get; set; }
        public bool TrueIfAllInputsNullEmpty { get; set; }
        public bool TrueIfAnyInputsNullEmpty { get; set; }

        #endregion


        #region Constructors

        public ConditionIsNullOrEmptyStringAttributeValue()
            : base()
        {
            // Name becomes "New ConditionIsNullOrEmptyStringAttributeValue". The collection type
            // appears in Description as ICollection`1, because Type.Name of a generic type carries
            // its arity.
            this.Name = "New " + this.GetType().Name;
            this.Description = "This condition handles input of the type " + typeof(InfoValueString).Name +
                ", or " + typeof(System.Collections.Generic.ICollection<InfoValueString>).Name +
                ", or " + typeof(CompareReferenceSetAttributeValueString).Name;
        }

        /// <summary>
        /// Unlike the parameterless constructor, this one sets neither Name nor Description.
        /// </summary>
        public ConditionIsNullOrEmptyStringAttributeValue(GetInputDelegate setGetInputCallback)
            : base(setGetInputCallback)
        {
        }

        #endregion


        #region Evaluate

        public override bool Evaluate(object input)
        {
            //--Step 01:) Initialize variables.
            bool evalResult = false;
            bool tmpCompValObjValue = false;


            //--Step 02:) Check input values.
            if (input == null && this.GetInputCallback == null)
            {
                throw new ConditionException("Both input and GetInputCallback are null.");
            }

            if (this.GetInputCallback != null)
            {
                // The callback is called with null, and its return value is used even when an
                // input was passed.
                input = this.GetInputCallback(null);
            }

            // The type check runs on the input the callback supplied, when one is set.
            if (!(input is InfoValueString) && !(input is System.Collections.Generic.ICollection<InfoValueString>) && !(input is CompareReferenceSetAttributeValueString))
            {
                // A null returned by the callback also ends here, because every is test fails on
                // null.
                throw new ConditionException("The input type supplied is not supported by this condition type.");
            }


            //--Step 03:) Execute logic...

            //--Single AttributeValue
            if (input is InfoValueString)
            {
                InfoValueString inputAttrVal = (InfoValueString)input;
                if (!this.UseChangedValueSource)
                {
                    return this.GetValueMeetsCondition(inputAttrVal.StartOrPreviousValue);
                }
                else
                {
                    return this.GetValueMeetsCondition(inputAttrVal.CurrentValue);
                }
            }
            //--AttributeValue Collection
            else if (input is System.Collections.Generic.ICollection<InfoValueString>)
            {
                System.Collections.Generic.ICollection<InfoValueString> inputAttrValCollection = 
                    (System.Collections.Generic.ICollection<InfoValueString>)input;

                // An empty collection is an error rather than a false result.
                if (inputAttrValCollection.Count == 0)
                {
                    throw new ConditionException("AttributeValue Collection is empty!");
                }

                // If the loop finishes without returning, the result is this flag. With
                // TrueIfAllInputsNullEmpty on and TrueIfAnyInputsNullEmpty off, empty items pass
                // on, the first non-empty item returns false, and a fully empty collection returns
                // true. With TrueIfAllInputsNullEmpty off, the first empty item returns true, and
                // a collection with no empty item gives false.
                evalResult = this.TrueIfAllInputsNullEmpty;

                foreach (InfoValueString tmpAttrValItem in inputAttrValCollection)
                {
                    tmpCompValObjValue = false;

                    if (!this.UseChangedValueSource)
                    {
                        tmpCompValObjValue = this.GetValueMeetsCondition(tmpAttrValItem.StartOrPreviousValue);
                    }
                    else
                    {
                        tmpCompValObjValue = this.GetValueMeetsCondition(tmpAttrValItem.CurrentValue);
                    }

                    if (tmpCompValObjValue)
                    {
                        // TrueIfAnyInputsNullEmpty overrides the all-items rule, so with both
                        // flags on the first empty item returns true.
                        if (!this.TrueIfAllInputsNullEmpty || this.TrueIfAnyInputsNullEmpty)
                        {
                            return true;
                        }
                    }

                    // With TrueIfAllInputsNullEmpty on, the loop ends at the first item that
                    // is not null or empty.
                    if (this.TrueIfAllInputsNullEmpty && !tmpCompValObjValue)
                    {
                        return false;
                    }
                }
            }
            //--Generic.String.Compare.ReferenceSet.Item
            else if (input is CompareReferenceSetAttributeValueString)
            {
                CompareReferenceSetAttributeValueString inputCompRefSetItem =
                    (CompareReferenceSetAttributeValueString)input;

                // Source and Target must both be present before either one is read.
                if (inputCompRefSetItem.Source == null)
                {
                    throw new ConditionException(typeof(CompareReferenceSetAttributeValueString).Name + ".Source is null when it should contain a " +
                        typeof(InfoValueString).Name + " instance.");
                }

                if (inputCompRefSetItem.Target == null)
                {
                    throw new ConditionException(typeof(CompareReferenceSetAttributeValueString).Name + ".Target is null when it should contain a " +
                        typeof(InfoValueString).Name + " instance.");
                }

                bool sourceTMP = false;
                bool targetTMP = false;

                if (!this.UseChangedValueSource)
                {
                    sourceTMP = this.GetValueMeetsCondition(inputCompRefSetItem.Source.StartOrPreviousValue);
                }
                else
                {
                    sourceTMP = this.GetValueMeetsCondition(inputCompRefSetItem.Source.CurrentValue);
                }


                if (!this.UseChangedValueTarget)
                {
                    targetTMP = this.GetValueMeetsCondition(inputCompRefSetItem.Target.StartOrPreviousValue);
                }
                else
                {
                    targetTMP = this.GetValueMeetsCondition(inputCompRefSetItem.Target.CurrentValue);
                }


                // The checks run in order. A null or empty Source or Target alone is enough when
                // its own flag or TrueIfAnyInputsNullEmpty is on. Otherwise both must be null or
                // empty, with both side flags on or TrueIfAllInputsNullEmpty on. Any other pair
                // case falls through to the final return with false.
                if (sourceTMP && (this.TrueIfSourceNullEmpty || this.TrueIfAnyInputsNullEmpty))
                {
                    return true;
                }

                if (targetTMP && (this.TrueIfTargetNullEmpty || this.TrueIfAnyInputsNullEmpty))
                {
                    return true;
                }

                if (sourceTMP && targetTMP && (
                    (this.TrueIfSourceNullEmpty && this.TrueIfTargetNullEmpty)
                    || this.TrueIfAllInputsNullEmpty))
                {
                    return true;
                }
            }


            // Here evalResult is still false for the pair branch. For a collection scanned to its
            // end, it holds TrueIfAllInputsNullEmpty.
            return evalResult;
        }

        #endregion


        #region Other

        /// <summary>
        /// True only for null or a zero-length string; whitespace such as " " counts as a value.
        /// </summary>
        private bool GetValueMeetsCondition(string value)
        {
            //--Initialize variables.
            bool outcome = false;


            //--Step 01:) Determine whether the supplied value is null or empty.
            if (string.IsNullOrEmpty(value))
            {
                return true;
            }


            return outcome;
        }

        #endregion
    }
}
