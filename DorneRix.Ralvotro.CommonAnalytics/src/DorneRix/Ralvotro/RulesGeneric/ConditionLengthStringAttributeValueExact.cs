/*
 * Tests, as a rule condition, the length of string attribute values against a limit. Evaluate
 * accepts a single InfoValueString, a collection of them, or a
 * CompareReferenceSetAttributeValueString pair. GetValueMeetsCondition compares each value's
 * length with Length under Operator, and the TrueIf flags combine the per-value results into one
 * answer. The private UseChangedValue flags read CurrentValue when true and StartOrPreviousValue
 * otherwise.
 */
using System;

using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.CommonAnalytics.Compare;
using DorneRix.DynamicProcessing;
using DorneRix.DynamicProcessing.Rules;

namespace DorneRix.Ralvotro.RulesGeneric
{
	[Serializable]
	public class ConditionLengthStringAttributeValueExact : Condition
	{
		#region Properties

		/// <summary>
		/// Compared with the string's length under Operator. For example, LessThan with Length 5
		/// accepts "abc" (3) and rejects "abcde" (5).
		/// </summary>
		public int Length { get; set; }
		public Operators Operator { get; set; }

		private bool UseChangedValueSource { get; set; }
		private bool UseChangedValueTarget { get; set; }
		public bool TrueIfSourceTrue { get; set; }
		public bool TrueIfTargetTrue { get; set; }
		public bool TrueIfAllInputsTrue { get; set; }
		public bool TrueIfAnyInputsTrue { get; set; }

		#endregion


		#region Constructors

		public ConditionLengthStringAttributeValueExact()
			: base()
		{
			this.Name = "New " + this.GetType().Name;
			this.Description = "This condition handles input of the type " + typeof(InfoValueString).Name +
				", or " + typeof(System.Collections.Generic.ICollection<InfoValueString>).Name +
				", or " + typeof(CompareReferenceSetAttributeValueString).Name;

			// Registers only the InfoValueString type name in SupportedInputTypes.
			this.SupportedInputTypes.Add(typeof(InfoValueString).Name);
		}

		public ConditionLengthStringAttributeValueExact(GetInputDelegate setGetInputCallback)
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

			// This type check runs only on a non-null passed input, before the callback is called.
			// A callback result of any other type therefore matches no branch below, and Evaluate
			// returns false.
			if (input != null && !(input is InfoValueString) && !(input is System.Collections.Generic.ICollection<InfoValueString>) && !(input is CompareReferenceSetAttributeValueString))
			{
				throw new ConditionException("The input type supplied is not supported by this condition type.");
			}

			// Operator is checked before the callback is called, so an unsupported operator throws
			// without any input being read.
			if (this.Operator != Operators.EqualTo && this.Operator != Operators.NotEqualTo &&
				this.Operator != Operators.LessThan && this.Operator != Operators.GreaterThan)
			{
				throw new ConditionException("The Operator specified is not supported by this condition type.");
			}


			//--Step 03:) Execute logic...
			if (this.GetInputCallback != null)
			{
				// The callback's result replaces any passed input.
				input = this.GetInputCallback(null);
			}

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

				if (inputAttrValCollection.Count == 0)
				{
					throw new ConditionException("AttributeValue Collection is empty!");
				}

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
						if (!this.TrueIfAllInputsTrue || this.TrueIfAnyInputsTrue)
						{
							return true;
						}
					}

					// With TrueIfAllInputsTrue on, evaluation stops with false at the first item
					// that does not meet the length test.
					if (this.TrueIfAllInputsTrue && !tmpCompValObjValue)
					{
						return false;
					}
				}

				// Reached only when no item returned early. With TrueIfAllInputsTrue on, every
				// item met the test, so the result is true. With it off, no item met the test, so
				// the result is false.
				evalResult = this.TrueIfAllInputsTrue;
			}
			//--Generic.String.Compare.ReferenceSet.Item
			else if (input is CompareReferenceSetAttributeValueString)
			{
				CompareReferenceSetAttributeValueString inputCompRefSetItem =
					(CompareReferenceSetAttributeValueString)input;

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


				// A passing Source or Target alone is enough when its own flag or
				// TrueIfAnyInputsTrue is on. Both passing is enough when both side flags are on or
				// TrueIfAllInputsTrue is on. Other pair cases fall through to false.
				if (sourceTMP && (this.TrueIfSourceTrue || this.TrueIfAnyInputsTrue))
				{
					return true;
				}

				if (targetTMP && (this.TrueIfTargetTrue || this.TrueIfAnyInputsTrue))
				{
					return true;
				}

				if (sourceTMP && targetTMP && ((this.TrueIfSourceTrue && this.TrueIfTargetTrue) || this.TrueIfAllInputsTrue))
				{
					return true;
				}
			}


			return evalResult;
		}

		#endregion


		#region Other

		/// <summary>
		/// Values must be non-null, since reading Length on null throws NullReferenceException. An
		/// operator outside the four cases leaves the result false, but Evaluate rejects such
		/// operators first.
		/// </summary>
		private bool GetValueMeetsCondition(string value)
		{
			//--Initialize variables.
			bool outcome = false;


			//--Step 01:) Determine whether the length of the supplied value meets the operator.
			switch (this.Operator)
			{
			case Operators.EqualTo:

				if (value.Length == this.Length)
				{
					return true;
				}

				break;

			case Operators.NotEqualTo:

				if (value.Length != this.Length)
				{
					return true;
				}

				break;

			case Operators.LessThan:

				if (value.Length < this.Length)
				{
					return true;
				}

				break;

			case Operators.GreaterThan:

				if (value.Length > this.Length)
				{
					return true;
				}

				break;
			}


			return outcome;
		}

		#endregion
	}
}
