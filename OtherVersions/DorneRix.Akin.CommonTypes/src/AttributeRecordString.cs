/*
 * Creates and compares attribute records whose definition is an AttributeDefinitionString. The
 * constructor asks each sub-attribute definition for an empty child record and passes the same
 * change handler to each one. Clear and GetIsSameAttributeAs then work down that child tree
 * recursively. Both recursive loops cast every child to AttributeRecordString, so a child of any
 * other record type throws InvalidCastException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DorneRix.Akin.CommonTypes
{
    public class AttributeRecordString : AttributeRecord
    {
        public AttributeRecordString(AttributeDefinitionString setDefinition, Action recordChangeHandler) : base(recordChangeHandler)
        {
            this.Definition = setDefinition;

            int initCap = this.Definition.SubAttributes.Count;
            if (initCap < 1) initCap = 1;

            // With no sub-attributes no list is created and SubAttributeRecords stays null; Clear
            // and the comparison both treat null as having no children.
            if (this.Definition.SubAttributes.Count > 0)
            {
                this.SubAttributeRecords = new List<AttributeRecord>(initCap);

                foreach (AttributeDefinitionString attr in this.Definition.SubAttributes)
                {
                    SubAttributeRecords.Add(attr.GetNewEmptyAttributeRecord(recordChangeHandler));
                }
            }
        }

        public override void Clear()
        {
            this.Id = 0;
            // Reading Value runs BuildValue first when RecordChanged is set (see the base getter),
            // so the value may be rebuilt just before it is cleared.
            if (this.Value != null) this.Value.Clear();
            
            if (this.SubAttributeRecords != null)
            {
                foreach (AttributeRecordString attrRec in this.SubAttributeRecords)
                {
                    attrRec.Clear();
                }
            }
        }
        
        public override bool GetIsSameAttributeAs(AttributeRecord targAttr)
        {
            bool sameAttr = false;

            // attributes being the same instance is the highest priority
            if (this.Definition != targAttr.Definition)
            {
                return false;    
            }

            // Reading Value on either side may rebuild it first. Object.Equals treats two null
            // current values as equal.
            if(!Object.Equals(this.Value.CurrentValue, targAttr.Value.CurrentValue))
            {
                return false;
            }

            // A null child collection counts as zero children, so a record with null matches one
            // with an empty collection.
            int subAttrCount = this.SubAttributeRecords != null ? this.SubAttributeRecords.Count : 0;
            int targSubAttrCount = targAttr.SubAttributeRecords != null ? targAttr.SubAttributeRecords.Count : 0;

            if (subAttrCount != targSubAttrCount)
            {
                return false;
            }

            if (subAttrCount > 0)
            {
                int subAttrIdx = 0;
                // Children are paired by position through ElementAt, so the same children in a
                // different order do not match.
                foreach (AttributeRecordString attr in this.SubAttributeRecords)
                {
                    if (!attr.GetIsSameAttributeAs(targAttr.SubAttributeRecords.ElementAt(subAttrIdx)))
                    {
                        return false;
                    }
                    subAttrIdx++;
                }
            }
            
            sameAttr = true;

            return sameAttr;
        }
    }
}
