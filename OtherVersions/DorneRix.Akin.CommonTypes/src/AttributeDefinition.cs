/*
 * Abstract base for attribute definitions. A definition carries a primitive data type name, its
 * information types and nested sub-attributes. Each concrete subclass decides which record type
 * GetNewEmptyAttributeRecord creates.
 */
using System;
using System.Collections.Generic;

namespace DorneRix.Akin.CommonTypes
{
    [Serializable]
    public abstract class AttributeDefinition : EntityDefinitionPart
    {
        /// <summary>
        /// The DataTypePrimitive is a generic format based on the intent of the attribute.
        /// </summary>
        public string DataTypePrimitive { get; set; }
        public InformationTypesSpecification InfoTypes { get; set; }
        public ICollection<AttributeDefinition> SubAttributes { get; set; }
        public EntityDefinition EntityDefinition { get; set; }
        
        /// <summary>
        /// The change handler goes to the new record so that the record can report edits back to
        /// its owner.
        /// </summary>
        public abstract AttributeRecord GetNewEmptyAttributeRecord(Action recordChangeHandler);

        public AttributeDefinition(int subAttrInitCapacity, int infoTypesInitCapacity, InformationTypesMap infoTypesMap)
        {
            // The map is required because the InformationTypesSpecification below is built from
            // it.
            if (infoTypesMap == null) throw new ArgumentNullException("infoTypesMap");

            // Zero or negative capacities are raised to 1, so the List constructor is never given
            // a negative capacity, which it rejects with an exception.
            if (subAttrInitCapacity < 1) subAttrInitCapacity = 1;
            this.SubAttributes = new List<AttributeDefinition>(subAttrInitCapacity);

            if (infoTypesInitCapacity < 1) infoTypesInitCapacity = 1;
            this.InfoTypes = new InformationTypesSpecification(infoTypesMap);
        }
    }
}
