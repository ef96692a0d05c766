/*
 * A string attribute record that builds its child records from its definition and supports
 * clearing and deep comparison. The constructor walks the definition's SubAttributes and asks each
 * one for a new empty record with the same change handler, so a whole tree is created at once.
 * Clear and GetIsSameAttributeAs then recurse through that tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Ralvotro.CommonTypes
{
    public class AttributeRecordString : AttributeRecord
    {
        #region Override Methods

        /// <summary>
        /// Resets the id and the value, then recurses into each child. Reading Value here may first
        /// rebuild it if the record is marked changed.
        /// </summary>
        public override void Clear()
        {
            this.Id = 0;
            if (this.Value != null) this.Value.Clear();
            if (this.SubAttributeRecords != null)
            {
                foreach (AttributeRecordString attr in this.SubAttributeRecords)
                {
                    attr.Clear();
                }
            }
        }

        /// <summary>
        /// Two records match only if they share the same definition instance, the same current
        /// value and the same child count, and their children match pairwise in collection order.
        /// The current values are compared with Object.Equals, which tests value equality.
        /// </summary>
        public override bool GetIsSameAttributeAs(AttributeRecord targAttr)
        {
            if (!Object.ReferenceEquals(this.Definition, targAttr.Definition))
            {
                return false;
            }
            if (!Object.Equals(this.Value.CurrentValue, targAttr.Value.CurrentValue))
            {
                return false;
            }
            int subCount = this.SubAttributeRecords == null ? 0 : this.SubAttributeRecords.Count;
            int targSubCount = targAttr.SubAttributeRecords == null ? 0 : targAttr.SubAttributeRecords.Count;
            if (subCount != targSubCount)
            {
                return false;
            }

            if (subCount > 0)
            {
                int index = 0;
                foreach (AttributeRecordString rec in this.SubAttributeRecords)
                {
                    if (rec.GetIsSameAttributeAs(targAttr.SubAttributeRecords.ElementAt(index)) == false)
                    {
                        return false;
                    }

                    index++;
                }
            }

            return true;
        }

        #endregion Override Methods

        #region Constructors

        public AttributeRecordString(AttributeDefinitionString setDefinition, System.Action recordChangeHandler)
            : base(recordChangeHandler)
        {
            this.Definition = setDefinition;

            // The capacity is raised to 1 when there are no sub-attributes. The list is created
            // only when there is at least one, so SubAttributeRecords stays null for leaf
            // definitions.
            int capacity = this.Definition.SubAttributes.Count;
            if (capacity < 1)
            {
                capacity = 1;
            }

            if (this.Definition.SubAttributes.Count > 0)
            {
                this.SubAttributeRecords = new List<AttributeRecord>(capacity);
                foreach (AttributeDefinitionString attr in this.Definition.SubAttributes)
                {
                    this.SubAttributeRecords.Add(attr.GetNewEmptyAttributeRecord(recordChangeHandler));
                }
            }
        }

        #endregion Constructors
    }
}
