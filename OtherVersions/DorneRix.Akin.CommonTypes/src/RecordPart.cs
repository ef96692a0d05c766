/*
 * Abstract base for records arranged in a parent chain. Each part can mark itself and every
 * ancestor as changed, and offers two numeric checks on its Value: one against the declared
 * primitive type name and one against the runtime type of the current value.
 */
namespace DorneRix.Akin.CommonTypes
{
    public abstract class RecordPart
    {
        public bool RecordChanged { get; set; }
        public RecordPart ParentRecord { get; set; }
        
        /// <summary>
        /// Recurses upward, so a change in a child also sets RecordChanged on its parent, on that
        /// parent's parent, and so on up to the root, whose ParentRecord is null.
        /// </summary>
        public virtual void HandleRecordChanged()
        {
            this.RecordChanged = true;
            if (this.ParentRecord != null)
            {
                this.ParentRecord.HandleRecordChanged();
            }
        }

        public abstract InfoValue Value { get; set; }
        
        public bool GetDataTypeIsNumeric()
        {
            // A missing Value, or an empty type name, counts as non-numeric.
            if(this.Value == null || string.IsNullOrEmpty(this.Value.DataTypePrimitive))
            {     
                return false;
            }

            // The comparison is against the enum member names produced by ToString, and only these
            // five DataTypesGeneral members count as numeric.
            if (this.Value.DataTypePrimitive == DataTypesGeneral.NumberAnyNonNegative.ToString() || 
                this.Value.DataTypePrimitive == DataTypesGeneral.NumberFractional.ToString()    || 
                this.Value.DataTypePrimitive == DataTypesGeneral.NumberFractionalNonNegative.ToString()   || 
                this.Value.DataTypePrimitive == DataTypesGeneral.NumberWhole.ToString()          || 
                this.Value.DataTypePrimitive == DataTypesGeneral.NumberWholeNonNegative.ToString())
            {
                return true;
            }

            return false;
        }

        public bool GetCurrentValueDataTypeIsPrimitiveNumeric()
        {
            // Strings are rejected early, so a numeric-looking text such as "42" still returns
            // false.
            if (this.Value == null || this.Value.CurrentValue == null || this.Value.CurrentValue is string)
            {
                return false;
            }

            // Here bool counts as numeric, while char and any other boxed type fall through to
            // false.
            if (this.Value.CurrentValue is int || 
                this.Value.CurrentValue is uint || 
                this.Value.CurrentValue is long || 
                this.Value.CurrentValue is ulong || 
                this.Value.CurrentValue is float || 
                this.Value.CurrentValue is double || 
                this.Value.CurrentValue is short || 
                this.Value.CurrentValue is ushort || 
                this.Value.CurrentValue is byte || 
                this.Value.CurrentValue is sbyte || 
                this.Value.CurrentValue is decimal || 
                this.Value.CurrentValue is bool )
            {
                return true;
            }

            return false;
        }
    }
}
