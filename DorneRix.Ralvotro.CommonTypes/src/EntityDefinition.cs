/*
 * Base types for definitions. The base holds an id, a name, a description and a default insert
 * string. The attribute definition adds a primitive type name, an information-types specification,
 * child definitions and a link to its owning entity definition. Subclasses must create empty
 * records that are wired to a change handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Ralvotro.CommonTypes
{
    public abstract class EntityDefinitionPart
    {
        public int Id { get; set; }

        public string Name { get; set; }
        public string Description { get; set; }

        #region Defaults affecting all objects based on this definition.

        /// <summary>
        /// Defaults to a single space. AttributeRecord.BuildValue puts it between the two parts
        /// when it joins string values.
        /// </summary>
        private string concatenationInsertString = " ";
        public string ConcatenationInsertString
        {
            get { return concatenationInsertString; }
            set { concatenationInsertString = value; }
        }

        #endregion Defaults affecting all objects based on this definition.
    }

    [Serializable()]
    public abstract class AttributeDefinition : EntityDefinitionPart
    {
        #region Abstract and Virtual Members

        public abstract AttributeRecord GetNewEmptyAttributeRecord(System.Action recordChangeHandler);

        #endregion Abstract and Virtual Members

        #region Properties

        public string DataTypePrimitive { get; set; }
        public InformationTypesSpecification InfoTypes { get; set; }
        public ICollection<AttributeDefinition> SubAttributes { get; set; }
        public EntityDefinition EntityDefinition { get; set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// A null map is rejected before anything is built. Capacities below 1 are raised to 1, so
        /// SubAttributes always starts as an empty list and never as null.
        /// </summary>
        public AttributeDefinition(int subAttrInitCapacity, int infoTypesInitCapacity, InformationTypesMap infoTypesMap)
        {
            if (infoTypesMap == null)
            {
                throw new ArgumentNullException("infoTypesMap");
            }

            if (subAttrInitCapacity < 1)
            {
                subAttrInitCapacity = 1;
            }
            SubAttributes = new List<AttributeDefinition>(subAttrInitCapacity);

            if (infoTypesInitCapacity < 1)
            { infoTypesInitCapacity = 1; }
            InfoTypes = new InformationTypesSpecification(infoTypesMap);
        }

        #endregion Constructors
    }

    /// <summary>
    /// An entity is defined by its attribute definitions; EntityRecord makes one attribute record
    /// for each of them.
    /// </summary>
    [Serializable()]
    public class EntityDefinition : EntityDefinitionPart
    {
        public ICollection<AttributeDefinition> Attributes { get; set; }

        public EntityDefinition()
        {
            Attributes = new List<AttributeDefinition>();
        }
    }
}
