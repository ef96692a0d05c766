/*
 * Attribute records form a tree that passes change flags upward. RecordPart marks itself changed
 * and then repeats this on its ParentRecord. AttributeRecord stores a value, optional child
 * attribute records and optional linked entity records, whose RecordChangeBroadcast event is
 * subscribed to the current change handler. Reading Value rebuilds it through BuildValue when the
 * record is marked changed. The rebuild combines the children's total with the value of one linked
 * entity record. A value can be set directly only on leaf records that have no children and no
 * linked entity records.
 */
using System;
using System.Collections.Generic;
using DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Ralvotro.CommonTypes
{
    public abstract class RecordPart
    {

        #region Properties

        public abstract InfoValue Value { get; set; }
        public bool RecordChanged { get; set; }
        #region AutoRecordChange Implementation Members
        public RecordPart ParentRecord { get; set; }
        /// <summary>
        /// The flag is set on this part and then on each ancestor in turn, so a change deep in the
        /// tree makes every record above it rebuild on its next Value read. ParentRecord links must
        /// not form a cycle, because the walk stops only at a null parent.
        /// </summary>
        public virtual void HandleRecordChanged()
        {
            this.RecordChanged = true;
            if (this.ParentRecord != null)
            {
                this.ParentRecord.HandleRecordChanged();
            }
        }
        #endregion AutoRecordChange Implementation Members

        #endregion Properties

        #region Methods
        
        /// <summary>
        /// Compares the value's primitive type name with the string forms of the five numeric
        /// DataTypesGeneral members. A null or empty name gives false.
        /// </summary>
        public bool GetDataTypeIsNumeric()
        {
            if (this.Value == null || string.IsNullOrEmpty(this.Value.DataTypePrimitive))
            {
                return false;
            }
            else if (this.Value.DataTypePrimitive == DataTypesGeneral.NumberAnyNonNegative.ToString()
                || this.Value.DataTypePrimitive == DataTypesGeneral.NumberFractional.ToString()
                || this.Value.DataTypePrimitive == DataTypesGeneral.NumberFractionalNonNegative.ToString()
                || this.Value.DataTypePrimitive == DataTypesGeneral.NumberWhole.ToString()
                || this.Value.DataTypePrimitive == DataTypesGeneral.NumberWholeNonNegative.ToString()
                )
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Tests the runtime type of the current value, not the declared type name. A null value or
        /// a string gives false. Besides the integer, floating-point and decimal types, bool also
        /// counts as numeric here.
        /// </summary>
        public bool GetCurrentValueDataTypeIsPrimitiveNumeric()
        {
            if (this.Value == null || this.Value.CurrentValue == null || this.Value.CurrentValue is String)
            {
                return false;
            }
            else if ((this.Value.CurrentValue is int)
             || (this.Value.CurrentValue is uint)
             || (this.Value.CurrentValue is long)
             || (this.Value.CurrentValue is ulong)
             || (this.Value.CurrentValue is float)
             || (this.Value.CurrentValue is double)
             || (this.Value.CurrentValue is short)
             || (this.Value.CurrentValue is ushort)
             || (this.Value.CurrentValue is byte)
             || (this.Value.CurrentValue is sbyte)
             || (this.Value.CurrentValue is decimal)
             || (this.Value.CurrentValue is bool)
             )
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion Methods

    }

    public abstract class AttributeRecord :RecordPart
    {

        private InfoValue value;

        #region CollapsedEntityRecords
        /// <summary>
        /// Created by AddEntityRecord on first use, so it stays null until the first entity record
        /// is linked.
        /// </summary>
        private List<EntityRecord> entityRecords;
            #region AutoRecordChange Implementation Members
            private Action recordChangeHandler;
            public Action RecordChangeHandler
            {
                get { return this.recordChangeHandler; }
                // The old handler is first removed from every linked entity record and the new one
                // is then added, so each record's RecordChangeBroadcast holds only the current
                // handler. Assigning null just detaches the old one.
                set
                {
                    if (this.entityRecords != null && this.entityRecords.Count > 0
                       && this.recordChangeHandler != null)
                    {
                        foreach (var entityRecord in this.entityRecords)
                        {
                            entityRecord.RecordChangeBroadcast -= this.recordChangeHandler;
                        }
                    }

                    this.recordChangeHandler = value;

                    if (this.recordChangeHandler != null && this.entityRecords != null
                        && this.entityRecords.Count > 0)
                    {
                        foreach (var entityRecord in this.entityRecords)
                        {
                            entityRecord.RecordChangeBroadcast += this.recordChangeHandler;
                        }
                    }
                }
            }

            #endregion AutoRecordChange Implementation Members

        #endregion CollapsedEntityRecords

        #region Properties

        public int Id { get; set; }
        public AttributeDefinitionString Definition { get; set; }
        public override InfoValue Value 
        {
            // The value is rebuilt only when RecordChanged is set, and the flag is cleared
            // afterwards. Repeated reads reuse the cached value until HandleRecordChanged marks
            // the record again.
            get
            {
                if (this.RecordChanged == true)
                {
                    BuildValue();
                }
                this.RecordChanged = false;
                return this.value;
            }
            set
            {
                // Direct assignment is limited to leaf records. Composite values come only from
                // BuildValue.
                if (this.SubAttributeRecords != null && this.SubAttributeRecords.Count > 0)
                {
                    throw new AttributeException("You cannot set the value when this attribute has SubAttributeRecords it is composed of. You must set the SubAttributeRecords individually.");
                }
                if (this.entityRecords != null && this.entityRecords.Count > 0)
                {
                    throw new AttributeException("You cannot set the value when this attribute has entity records it is composed of. You must set the entity records individually.");
                }

                this.value = value;
                // Clearing the flag stops the next read from rebuilding and overwriting the value
                // that was just set.
                this.RecordChanged = false;
            }
        }
        public ICollection<AttributeRecord> SubAttributeRecords { get; set; }    
        /// <summary>
        /// Return maybe null.
        /// </summary>
        public ICollection<EntityRecord> EntityRecords
        {
            // Callers get a read-only view, so links can be added only through AddEntityRecord.
            get {return this.entityRecords == null ? null : this.entityRecords.AsReadOnly(); }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// The checks run in order: a definition must exist, then its entity definition, then
        /// rec.Definition must be that exact instance. An equal but separate entity definition is
        /// rejected. initCapacity is used only when the list is first created and is raised to at
        /// least 1. Adding the same record twice links it and subscribes the handler twice.
        /// </summary>
        public void AddEntityRecord(EntityRecord rec, int initCapacity)
        {
            if (this.Definition == null)
            {
                throw new AttributeException("The Attribute definition must be set first!");
            }
            if (this.Definition.EntityDefinition == null)
            {
                throw new AttributeException("The Definition.EntityDefinition must be set before an EntityRecord reference can be added!");
            }
            if (!Object.ReferenceEquals(rec.Definition, this.Definition.EntityDefinition))
            {
                throw new AttributeException("The EntityRecord being added must have a reference to the same EntityDefinition instance as the Definition.EntityDefinition in this record.");
            }

            if (this.entityRecords == null)
            {
                if (initCapacity < 1)
                {
                    initCapacity = 1;
                }
                this.entityRecords = new List<EntityRecord>(initCapacity);
            }
            this.entityRecords.Add(rec);
            // A record linked while no handler is set gets subscribed later, when
            // RecordChangeHandler is assigned.
            if (this.recordChangeHandler != null)
            {
                rec.RecordChangeBroadcast += this.recordChangeHandler;
            }
        }

        #endregion Methods

        #region Constructors

        public AttributeRecord(Action setRecordChangeHandler)
        {
            // Only stores the handler. Entity records linked later pick it up in AddEntityRecord.
            this.recordChangeHandler = setRecordChangeHandler;
        }

        #endregion Constructors

        #region Methods

        public abstract bool GetIsSameAttributeAs(AttributeRecord targAttr);

        public abstract void Clear();

        public virtual void BuildValue()
        {
            // With more than one linked entity record there is no single value to combine, so the
            // value is left null.
            if (this.entityRecords != null && this.entityRecords.Count > 1)
            {
                this.value = null;
                return;
            }

            // The children's combined value comes from
            // EntityRecord.BuildValueFromAttributeRecords, and it becomes the whole value when no
            // entity record with a value is linked.
            InfoValue subTotal = EntityRecord.BuildValueFromAttributeRecords(this.SubAttributeRecords);
            if (this.entityRecords != null && this.entityRecords[0].Value != null)
            {
                #region Evaluate add new value to previous value and set value.

                // If either side's primitive type is String, the two current values are joined
                // with the definition's ConcatenationInsertString. For example, "John" and "Smith"
                // with the default space give "John Smith" as the StartOrPreviousValue of a new
                // InfoValueString.
                if ((this.entityRecords[0].Value.DataTypePrimitive == DataTypesGeneral.String.ToString())
                    || (subTotal.DataTypePrimitive == DataTypesGeneral.String.ToString()))
                {
                    this.value = new InfoValueString();
                    this.value.StartOrPreviousValue = subTotal.CurrentValue + this.Definition.ConcatenationInsertString + this.entityRecords[0].Value.CurrentValue;
                }
                else
                {
                    // Otherwise both current values are cast to decimal and added, so 2.5 and 3
                    // give 5.5. EntityRecord.GetBestNumericAttributeValueTypeForValue then chooses
                    // the value object that holds the result.
                    decimal calcValue = Convert.ToDecimal(subTotal.CurrentValue) + Convert.ToDecimal(this.entityRecords[0].Value.CurrentValue);
                    this.value = EntityRecord.GetBestNumericAttributeValueTypeForValue(calcValue);
                }

                #endregion Evaluate add new value to previous value and set value.
            }
            else
            {
                this.value = subTotal;
            }
        }

        #endregion Methods
    }
}
