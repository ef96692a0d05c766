/*
 * Base of the typed value holders (InfoValueString, InfoValueByte, ... InfoValueDecimal): a start or
 * previous value, a current value, and where the value came from (source, domain, culture, types).
 * Records read and write the values through the base as objects; each subclass keeps them typed.
 */
using System.Runtime.Serialization;

namespace DorneRix.Ralvotro.CommonTypes
{
    /// <summary>
    /// With IsReference set, DataContractSerializer writes an instance that is reached more than
    /// once a single time and refers back to it by id, so shared values keep their identity after a
    /// round trip.
    /// </summary>
    [DataContract(IsReference = true)]
    public abstract class InfoValue
    {
        /// <summary>
        /// Not a DataMember, so this flag is not written out; a deserialized instance does not get
        /// it from the constructor argument.
        /// </summary>
        public bool PreserveStartOrPreviousValue { get; set; }

        [DataMember]
        public uint SourceId { get; set; }

        [DataMember]
        public uint SourceTypeId { get; set; }

        [DataMember]
        public string Domain { get; set; }

        /// <summary>
        /// Culture and InfoTypes carry no DataMember, so they are left out of the serialized form.
        /// </summary>
        public GeoLinguisticCulture Culture { get; set; }

        [DataMember]
        public string DataTypePrimitive { get; set; }

        public InformationTypesSpecification InfoTypes { get; set; }

        /// <summary>
        /// The value as an object; a subclass that holds a typed value maps it here.
        /// </summary>
        public object StartOrPreviousValue
        {
            // Dispatches to the subclass, so an InfoValueNumber reached through the base returns
            // its typed value boxed.
            get { return this.GetStartOrPreviousValue(); }
            set { this.SetStartOrPreviousValue(value); }
        }

        public object CurrentValue
        {
            get { return this.GetCurrentValue(); }
            set { this.SetCurrentValue(value); }
        }

        /// <summary>
        /// Each subclass must implement these four hooks; the object-typed properties above have no
        /// storage of their own.
        /// </summary>
        protected abstract object GetStartOrPreviousValue();
        protected abstract void SetStartOrPreviousValue(object value);
        protected abstract object GetCurrentValue();
        protected abstract void SetCurrentValue(object value);

        public abstract void Clear();

        /// <summary>
        /// Only the flag is set here; DataTypePrimitive is set by subclass constructors, and the
        /// source fields stay at 0 or null.
        /// </summary>
        public InfoValue(bool setPreserveStartOrPreviousValue)
        {
            this.PreserveStartOrPreviousValue = setPreserveStartOrPreviousValue;
        }
    }

    /// <summary>
    /// A number held in its own primitive type. Setting the start value also sets the current
    /// value, as in InfoValueString.
    /// </summary>
    [DataContract(IsReference = true)]
    public abstract class InfoValueNumber<T> : InfoValue where T : struct
    {
        private T startOrPreviousValue;
        private T currentValue;

        [DataMember]
        public new virtual T StartOrPreviousValue
        {
            get { return this.startOrPreviousValue; }
            set
            {
                // Writing the start value overwrites the current value too, so set start first:
                // start 5 then current 7 leaves 5 and 7, while the reverse order leaves 5 and 5.
                this.startOrPreviousValue = value;
                this.currentValue = value;
            }
        }

        [DataMember]
        public new virtual T CurrentValue
        {
            get { return this.currentValue; }
            set { this.currentValue = value; }
        }

        protected InfoValueNumber(T numValue, bool setPreserveStartOrPreviousValue, DataTypesGeneral dataType)
            : base(setPreserveStartOrPreviousValue)
        {
            this.startOrPreviousValue = numValue;
            this.currentValue = numValue;
            // Stores the enum member's name as text, not its number.
            base.DataTypePrimitive = dataType.ToString();
        }

        protected override object GetStartOrPreviousValue() { return this.StartOrPreviousValue; }
        /// <summary>
        /// Convert.ChangeType converts through IConvertible: int 300 into a byte throws
        /// OverflowException, the double 2.5 into an int rounds to even and gives 2, and null
        /// throws InvalidCastException.
        /// </summary>
        protected override void SetStartOrPreviousValue(object value) { this.StartOrPreviousValue = (T)System.Convert.ChangeType(value, typeof(T)); }
        protected override object GetCurrentValue() { return this.CurrentValue; }
        /// <summary>
        /// Unlike the start setter, this changes only the current value.
        /// </summary>
        protected override void SetCurrentValue(object value) { this.CurrentValue = (T)System.Convert.ChangeType(value, typeof(T)); }

        public override void Clear()
        {
            // Going through the start setter also resets the current value to default, while
            // DataTypePrimitive and PreserveStartOrPreviousValue are kept.
            this.StartOrPreviousValue = default(T);
            base.SourceId = 0;
            base.SourceTypeId = 0;
            base.Domain = null;
            base.Culture = null;
            base.InfoTypes = null;
        }
    }

    [DataContract(IsReference = true)]
    public class InfoValueByte : InfoValueNumber<byte>
    {
        /// <summary>
        /// Only byte is tagged NumberWholeNonNegative; short, int and long are NumberWhole.
        /// </summary>
        public InfoValueByte(byte numValue, bool setPreserveStartOrPreviousValue)
            : base(numValue, setPreserveStartOrPreviousValue, DataTypesGeneral.NumberWholeNonNegative) { }
    }

    [DataContract(IsReference = true)]
    public class InfoValueShort : InfoValueNumber<short>
    {
        public InfoValueShort(short numValue, bool setPreserveStartOrPreviousValue)
            : base(numValue, setPreserveStartOrPreviousValue, DataTypesGeneral.NumberWhole) { }
    }

    [DataContract(IsReference = true)]
    public class InfoValueInt : InfoValueNumber<int>
    {
        public InfoValueInt(int numValue, bool setPreserveStartOrPreviousValue)
            : base(numValue, setPreserveStartOrPreviousValue, DataTypesGeneral.NumberWhole) { }
    }

    [DataContract(IsReference = true)]
    public class InfoValueLong : InfoValueNumber<long>
    {
        public InfoValueLong(long numValue, bool setPreserveStartOrPreviousValue)
            : base(numValue, setPreserveStartOrPreviousValue, DataTypesGeneral.NumberWhole) { }
    }

    [DataContract(IsReference = true)]
    public class InfoValueFloat : InfoValueNumber<float>
    {
        /// <summary>
        /// Both float and double are tagged NumberFractional, so the tag alone does not tell them
        /// apart.
        /// </summary>
        public InfoValueFloat(float numValue, bool setPreserveStartOrPreviousValue)
            : base(numValue, setPreserveStartOrPreviousValue, DataTypesGeneral.NumberFractional) { }
    }

    [DataContract(IsReference = true)]
    public class InfoValueDouble : InfoValueNumber<double>
    {
        public InfoValueDouble(double numValue, bool setPreserveStartOrPreviousValue)
            : base(numValue, setPreserveStartOrPreviousValue, DataTypesGeneral.NumberFractional) { }
    }

    [DataContract(IsReference = true)]
    public class InfoValueDecimal : InfoValueNumber<decimal>
    {
        /// <summary>
        /// Decimal is the one type tagged NumberAny.
        /// </summary>
        public InfoValueDecimal(decimal numValue, bool setPreserveStartOrPreviousValue)
            : base(numValue, setPreserveStartOrPreviousValue, DataTypesGeneral.NumberAny) { }
    }
}
