/*
 * String-typed attribute definition whose factory returns an AttributeRecordString tied to this
 * definition.
 */
using System;

namespace DorneRix.Akin.CommonTypes
{
    [Serializable]
    public class AttributeDefinitionString : AttributeDefinition
    {
        public AttributeDefinitionString(int subAttrInitCapacity, int infoTypesInitCapacity, InformationTypesMap infoTypesMap) :
            base(subAttrInitCapacity, infoTypesInitCapacity, infoTypesMap)
        {

        }

        public override AttributeRecord GetNewEmptyAttributeRecord(Action recordChangeHandler)
        {
            // The object initializer runs after the constructor, so Definition always ends up as
            // this definition, whatever the constructor assigned.
            return new AttributeRecordString(this, recordChangeHandler)
                        {
                            Definition = this
                        };
        }
    }
}
