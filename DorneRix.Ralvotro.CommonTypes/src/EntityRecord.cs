/*
 * Holds one entity's attribute records, plus collections of earlier attribute-record sets, and
 * exposes a combined value built from the current records. The Value getter rebuilds that value
 * through BuildValueFromAttributeRecords only when RecordChanged is set, so reads between changes
 * reuse the cached field. The constructor creates one empty record per attribute definition and
 * passes HandleRecordChanged to each. Clear and GetIsSameEntityAs walk the same collections,
 * casting each record to AttributeRecordString.
 */
namespace DorneRix.Ralvotro.CommonTypes
{
    [System.SerializableAttribute()]
    public class EntityRecord : RecordPart
    {
        
        /// <summary>
        /// Cached combined value. It stays null until the Value getter first finds RecordChanged
        /// set, and each rebuild replaces it.
        /// </summary>
        private InfoValue value;
        
        public int Id { get; set; }

        public EntityDefinition Definition { get; set; }

        public string SubClassification { get; set; }

        public System.Action RecordChangeBroadcast { get; set; }

        public override InfoValue Value
        {
            get
            {
                if (this.RecordChanged)
                {
                    this.BuildValue();
                }

                return this.value;
            }

            set
            {
                // The value can only be derived from the attribute records, so every assignment
                // throws AttributeException.
                throw new AttributeException("Directly setting the value of an entity record is not permitted.");
            }
        }


        public System.Collections.Generic.ICollection<AttributeRecord> AttributeRecords { get; set; }
        public System.Collections.Generic.ICollection<System.Collections.Generic.ICollection<AttributeRecord>> HistoricalRecords { get; set; }
      
        public EntityRecord(EntityDefinition setDefinition, int historicalRecsInitCapacity, string setSubClassification)
        {
            this.Definition = setDefinition;
            this.SubClassification = setSubClassification;
            
            // The attribute list's capacity is at least 1, so a definition with no attributes
            // still gets a list, just an empty one.
            var attDefsCount = this.Definition.Attributes.Count;
            if(attDefsCount < 1)
            {
                attDefsCount = 1;
            }

            this.AttributeRecords = new System.Collections.Generic.List<AttributeRecord>(attDefsCount);

            if(historicalRecsInitCapacity < 1)
            {
                historicalRecsInitCapacity = 1; // Should be one or greater!
            }

            this.HistoricalRecords = new System.Collections.Generic.List<System.Collections.Generic.ICollection<AttributeRecord>>(historicalRecsInitCapacity);
            
            // Records are added in definition order, and GetIsSameEntityAs pairs records by this
            // position.
            foreach(AttributeDefinitionString attributeDef in this.Definition.Attributes)
            {
                this.AttributeRecords.Add(attributeDef.GetNewEmptyAttributeRecord(this.HandleRecordChanged));
            }
        }

        private void BuildValue()
        {
            this.value = EntityRecord.BuildValueFromAttributeRecords(this.AttributeRecords);
        }

        /// <summary>
        /// Returns null for a null or empty collection. Otherwise it walks the records in order:
        /// string records are appended as text, numeric records are summed while no string has been
        /// seen, and records of any other primitive type are skipped. With numeric records 5 and 7
        /// only, the sum 12 goes to GetBestNumericAttributeValueTypeForValue and comes back as an
        /// InfoValueByte. If every numeric record has a null current value, the sum stays 0 and a
        /// byte value of 0 is returned rather than null.
        /// </summary>
        public static InfoValue BuildValueFromAttributeRecords(System.Collections.Generic.ICollection<AttributeRecord> attrRecords)
        {
            InfoValue resultInfoValue = null;

            if (attrRecords != null && attrRecords.Count > 0)
            {
                bool containsString = false;
                decimal currentTotalNumericValue = 0m;
                var resultStringBuilder = new System.Text.StringBuilder(25);

                foreach(AttributeRecord attRec in attrRecords)
                {
                    if (attRec.Value.DataTypePrimitive == DataTypesGeneral.String.ToString()) // If even one string, then the value is string, else it's a number.
                    {
                        containsString = true;
                        
                        if(attRec.Value != null && attRec.Value.CurrentValue != null)
                        {
                            resultStringBuilder.Append(attRec.Value.CurrentValue.ToString());
                        }
                    }
                    else if (attRec.Value.DataTypePrimitive == DataTypesGeneral.NumberAny.ToString() || attRec.GetDataTypeIsNumeric())
                    {
                        // Numbers seen before the first string are added to the sum and their text
                        // is kept too, so if a string appears later, 5, "A", 7 builds "5A7".
                        if (!containsString)  // Only accumulate number if no string is detected yet
                        {
                            if (attRec.Value != null && attRec.Value.CurrentValue != null)
                            {
                                resultStringBuilder.Append(attRec.Value.CurrentValue.ToString());

                                // A numeric record may hold its value as text. A non-empty string
                                // such as "3" is converted by Convert.ToDecimal, while an empty
                                // string adds nothing to the sum.
                                if (attRec.Value.CurrentValue is string && !System.String.IsNullOrEmpty((string)attRec.Value.CurrentValue))
                                {
                                    currentTotalNumericValue += System.Convert.ToDecimal(attRec.Value.CurrentValue);
                                }
                                else if(attRec.GetCurrentValueDataTypeIsPrimitiveNumeric())
                                {
                                    currentTotalNumericValue += System.Convert.ToDecimal(attRec.Value.CurrentValue); //Conversion possible here because .CurrentValueDataTypeIsPrimitiveNumeric() is true if prmitive number
                                }
                            }
                        }
                        else // Add it to the starting string if one has been detected:
                        {
                            // Once a string has been seen, numbers are only appended as text and
                            // are no longer added to the sum.
                            if (attRec.Value != null && attRec.Value.CurrentValue != null)
                            {
                                if (attRec.Value != null && attRec.Value.CurrentValue != null)
                                {
                                    resultStringBuilder.Append(attRec.Value.CurrentValue.ToString());
                                }
                            }
                        }
                    }
                }

                // A string result with no text, for example when every string record's current
                // value is null, yields null rather than an empty string value.
                if (containsString)
                {
                    if (resultStringBuilder.Length > 0)
                    {
                        resultInfoValue = new InfoValueString(resultStringBuilder.ToString(), true);
                    }
                    else
                    {
                        resultInfoValue = null;
                    }
                }
                else
                {
                    // Reached only when no string record was seen, so the sum holds every numeric
                    // value that was read.
                    resultInfoValue = EntityRecord.GetBestNumericAttributeValueTypeForValue(currentTotalNumericValue);
                }
            }

            return resultInfoValue;
        }

        /// <summary>
        /// Picks the narrowest InfoValue type that can hold the number and returns a new value of
        /// that type.
        /// </summary>
        public static InfoValue GetBestNumericAttributeValueTypeForValue(decimal numVal)
        {
            InfoValue resultInfoValue = null;

            // numVal % 1 is zero only for whole numbers, so 12.0m counts as whole. Upper bounds
            // are strict: 255 skips byte and becomes a short, as do 300 and -5. A whole number
            // beyond the long range falls through to decimal.
            if (numVal % 1 == 0) // Whole number, not a decimal/float/double
            {
                // Each step also checks the lower bound, so negative whole numbers go to a
                // signed type.
                if (numVal >= byte.MinValue && numVal < byte.MaxValue)
                {
                    resultInfoValue = new InfoValueByte((byte)numVal, true);
                }
                else if (numVal >= short.MinValue && numVal < short.MaxValue)
                {
                    resultInfoValue = new InfoValueShort((short)numVal, true);
                }
                else if (numVal >= int.MinValue && numVal < int.MaxValue)
                {
                    resultInfoValue = new InfoValueInt((int)numVal, true);
                }
                else if (numVal >= long.MinValue && numVal < long.MaxValue)
                {
                    resultInfoValue = new InfoValueLong((long)numVal, true);
                }
                else
                {
                    resultInfoValue = new InfoValueDecimal(numVal, true);
                }
            }
            else // Is a floating point number (not a whole number)
            {
                // Worked cases: 0.5 survives the round trip through float and becomes a float.
                // 1.23456789 has nine significant digits, so it loses digits as a float but not as
                // a double, and becomes a double. A value with more digits than a double keeps
                // stays a decimal.
                float floatMaxVal = float.MaxValue;
                double doubleMaxVal = double.MaxValue;
                
                // Every decimal is below float.MaxValue, so a type is taken only when it keeps
                // every digit: about seven significant digits for float, fifteen for double.
                if ((double)numVal < floatMaxVal && (decimal)(float)numVal == numVal)
                {
                    resultInfoValue = new InfoValueFloat((float)numVal, true);
                }
                else if ((double)numVal < doubleMaxVal && (decimal)(double)numVal == numVal)
                {
                    resultInfoValue = new InfoValueDouble((double)numVal, true);
                }
                else
                {
                    resultInfoValue = new InfoValueDecimal(numVal, true);
                }
            }

            return resultInfoValue;
        }
        
        /// <summary>
        /// Resets Id to 0 and clears every current and historical attribute record in place. The
        /// collections keep their entries, and Definition and SubClassification are left unchanged.
        /// </summary>
        public void Clear()
        {
            this.Id = 0;

            if(this.AttributeRecords != null && this.AttributeRecords.Count > 0)
            {
                foreach(AttributeRecordString attlRec in this.AttributeRecords)
                {
                    attlRec.Clear();
                }
            }

            if(this.HistoricalRecords != null && this.HistoricalRecords.Count > 0)
            {
                // The history holds collections of attribute records; each record in them is cleared.
                foreach(System.Collections.Generic.ICollection<AttributeRecord> histAttRecs in this.HistoricalRecords)
                {
                    foreach(AttributeRecordString histAttRec in histAttRecs)
                    {
                        histAttRec.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Two entities match only when they share the same definition instance (not an equal copy)
        /// and have the same number of attribute records. Each record must also match the one at
        /// the same position in the other entity, via GetIsSameAttributeAs. Two entities with the
        /// same definition and no attribute records count as the same.
        /// </summary>
        public bool GetIsSameEntityAs(EntityRecord targEnt)
        {
            if(object.ReferenceEquals(this.Definition, targEnt.Definition) == false)
            {
                return false;
            }
            
            if(this.AttributeRecords.Count != targEnt.AttributeRecords.Count)
            {
                return false;
            }
            
            if(this.AttributeRecords.Count > 0)
            {
                var attIndex = 0;

                // ElementAt pairs records by position, so both collections must list attributes in
                // the same order to match.
                foreach(AttributeRecordString sourceAttRec in this.AttributeRecords)
                {
                    if(sourceAttRec.GetIsSameAttributeAs((AttributeRecordString)System.Linq.Enumerable.ElementAt(targEnt.AttributeRecords, attIndex)) == false)
                    {
                        return false;
                    }
                    
                    attIndex++;
                }
            }

            return true;
        }
    }
}
