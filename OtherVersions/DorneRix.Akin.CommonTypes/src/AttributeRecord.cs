using System;
using System.Collections.Generic;

namespace DorneRix.Akin.CommonTypes
{
    public abstract class AttributeRecord : RecordPart
    {
        private InfoValue value;
        private List<EntityRecord> entityRecords;
        private Action recordChangeHandler;
        
        public int Id { get; set; }
        public AttributeDefinitionString Definition { get; set; }

        public Action RecordChangeHandler
        {
            get { return this.recordChangeHandler; }
            set
            {
                if (entityRecords != null && entityRecords.Count > 0 && this.recordChangeHandler != null)
                {
                    foreach (EntityRecord entRec in entityRecords)
                    {
                        entRec.RecordChangeBroadcast -= this.recordChangeHandler;
                    }
                }
                
                this.recordChangeHandler = value;

                if (this.recordChangeHandler != null && entityRecords != null && entityRecords.Count > 0)
                {
                    foreach (EntityRecord entRec in entityRecords)
                    {
                        entRec.RecordChangeBroadcast += this.recordChangeHandler;
                    }
                }
            }
        }

        public override InfoValue Value
        {
            get
            {
                if (this.RecordChanged)
                {
                    this.BuildValue();
                }
                this.RecordChanged = false;

                return this.value;
            }
            
            set
            {
                if (this.SubAttributeRecords != null && this.SubAttributeRecords.Count > 0)
                {
                    throw new AttributeException("You cannot set the value when this attribute has SubAttributeRecords it is composed of. You must set the SubAttributeRecords individually.");
                }

                if (this.entityRecords != null && this.entityRecords.Count > 0)
                {
                    throw new AttributeException("You cannot set the value when this attribute has entity records it is composed of. You must set the entity records individually.");
                }

                this.value = value;
                this.RecordChanged = false;
            }
        }


        public ICollection<AttributeRecord> SubAttributeRecords { get; set; }

        public ICollection<EntityRecord> EntityRecords
        {
            get
            {
                return entityRecords == null ? new List<EntityRecord>().AsReadOnly() : entityRecords.AsReadOnly();
            }
        }

        /// <summary>
        /// When there is just one entity record we can assume the whole record was made up of this entity definition
        /// Usually this means the definition was entered as a whole word, with no other text involved
        /// When there are multiple entity records these describe a different definition and those entities were inserted in the body
        /// of the text of this entity. The SubAttributeRecords make up part of the text of this record, and the added entity records
        /// make up a definition that describes part of the content of this attribute record.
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

            if (rec.Definition != this.Definition.EntityDefinition)
            {
                throw new AttributeException("The EntityRecord being added must have a reference to the same EntityDefinition instance as the Definition.EntityDefinition in this record.");
            }

            if (entityRecords == null)
            {
                if (initCapacity < 1) initCapacity = 1;
                entityRecords = new List<EntityRecord>(initCapacity);
            }

            entityRecords.Add(rec);
            if (this.recordChangeHandler != null)
            {
                rec.RecordChangeBroadcast += this.recordChangeHandler;
            }
        }
        
        public AttributeRecord(Action setRecordChangeHandler)
        {
            this.recordChangeHandler = setRecordChangeHandler;
        }

        public virtual void Clear()
        {
        }
        
        public abstract bool GetIsSameAttributeAs(AttributeRecord targAttr);
        
        public virtual void BuildValue()
        {
            if (this.entityRecords != null && this.entityRecords.Count > 1)
            {
                // when two EntityRecords are present the value is another InfoValue set elsewhere.
                // multiple definitions are being concatenated, so we want to leave the value null until it is set elsewhere.
                this.value = null;
                return;
            }

            InfoValue startValue = EntityRecord.BuildValueFromAttributeRecords(this.SubAttributeRecords);

            if (this.entityRecords != null && this.entityRecords[0].Value != null)
            {
                if (this.entityRecords[0].Value.DataTypePrimitive == DataTypesGeneral.String.ToString() || startValue.DataTypePrimitive == DataTypesGeneral.String.ToString())
                {
                    this.value = new InfoValueString();
                    this.value.StartOrPreviousValue = startValue.CurrentValue + this.Definition.ConcatenationInsertString + this.entityRecords[0].Value.CurrentValue;
                }
                else
                {
                    // whether long double or decimal, decimal is the best type for calculations
                    decimal calcValue = Convert.ToDecimal(startValue.CurrentValue) + Convert.ToDecimal(this.entityRecords[0].Value.CurrentValue);

                    this.value = EntityRecord.GetBestNumericAttributeValueTypeForValue(calcValue);
                }
            }
            else
            {
                this.value = startValue;
            }
        }
    }
}
