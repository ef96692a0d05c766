/*
 * Wraps a string with two slots, a start-or-previous value and a current value, and marks
 * DataTypePrimitive as the string type in every constructor. The protected overrides connect these
 * typed properties to the untyped get/set hooks of InfoValue, casting object arguments to string.
 * Setting StartOrPreviousValue also overwrites CurrentValue, while setting CurrentValue leaves the
 * start value alone. As a result, setting the start value discards any separate current value.
 */
namespace DorneRix.Ralvotro.CommonTypes
{
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public class InfoValueString : InfoValue
    {
        private string startOrPreviousValue;
        private string currentValue;

        public InfoValueString()
            : base(true)
        {
            base.DataTypePrimitive = DataTypesGeneral.String.ToString();
        }

        public InfoValueString(bool setPreserveStartOrPreviousValue)
            : base(setPreserveStartOrPreviousValue)
        {
            base.DataTypePrimitive = DataTypesGeneral.String.ToString();
        }

        /// <summary>
        /// Both slots begin with the same text, so a freshly built value shows no difference
        /// between start and current.
        /// </summary>
        public InfoValueString(string strValue, bool setPreserveStartOrPreviousValue)
            : base(setPreserveStartOrPreviousValue)
        {
            this.startOrPreviousValue = strValue;
            this.currentValue = strValue;

            base.DataTypePrimitive = DataTypesGeneral.String.ToString();
        }

        public InfoValueString(string strValue, string domainStr, bool setPreserveStartOrPreviousValue)
            : base(setPreserveStartOrPreviousValue)
        {
            this.startOrPreviousValue = strValue;
            this.currentValue = strValue;
            this.Domain = domainStr;

            base.DataTypePrimitive = DataTypesGeneral.String.ToString();
        }

        #region properties

        [System.Runtime.Serialization.DataMemberAttribute()]
        public virtual string StartOrPreviousValue
        {
            get
            {
                return this.startOrPreviousValue;
            }
            // Also copies the value into currentValue: assigning "a" here after CurrentValue was
            // "b" leaves both slots at "a".
            set
            {
                this.startOrPreviousValue = value;
                this.currentValue = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public virtual string CurrentValue
        {
            get
            {
                return this.currentValue;
            }
            set
            {
                this.currentValue = value;
            }
        }

        #endregion

        protected override object GetStartOrPreviousValue() { return this.StartOrPreviousValue; }
        protected override void SetStartOrPreviousValue(object value) { this.StartOrPreviousValue = (string)value; }
        protected override object GetCurrentValue() { return this.CurrentValue; }
        /// <summary>
        /// The cast throws InvalidCastException when a non-string object is passed.
        /// </summary>
        protected override void SetCurrentValue(object value) { this.CurrentValue = (string)value; }

        /// <summary>
        /// Setting StartOrPreviousValue to null clears CurrentValue as well. DataTypePrimitive also
        /// becomes null, so a cleared value no longer reports the string type until it is set
        /// again.
        /// </summary>
        public override void Clear()
        {
            this.StartOrPreviousValue = null;
            base.SourceId = 0;
            base.SourceTypeId = 0;
            base.Domain = null;
            base.Culture = null;
            base.DataTypePrimitive = null;
            base.InfoTypes = null;
        }
    }
}
