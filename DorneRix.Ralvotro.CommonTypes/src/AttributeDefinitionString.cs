/*
 * A concrete attribute definition whose records are string attribute records. It passes
 * construction straight to the base and hands out new records.
 */
using System;
using DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Ralvotro.CommonTypes
{
    [Serializable()]
    public class AttributeDefinitionString : AttributeDefinition
    {
        #region Override Methods

        public override AttributeRecord GetNewEmptyAttributeRecord(System.Action recordChangeHandler)
        {
            // The record constructor builds one empty child record for each sub-attribute
            // definition, so the whole subtree is created by this call.
            AttributeRecordString returnRec = new AttributeRecordString(this, recordChangeHandler);
            returnRec.Definition = this;

            return returnRec;
        }

        #endregion Override Methods

        #region Constructors

        public AttributeDefinitionString(int subAttrInitCapacity, int infoTypesInitCapacity, InformationTypesMap infoTypesMap)
            : base(subAttrInitCapacity, infoTypesInitCapacity, infoTypesMap)
        {
        }

        #endregion Constructors
    }
}
