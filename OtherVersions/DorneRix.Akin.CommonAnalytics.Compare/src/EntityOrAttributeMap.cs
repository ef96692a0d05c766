/*
 * Describes a position within nested entities or attributes, chaining deeper levels through
 * SubItemMap.
 */
using System;

namespace DorneRix.Akin.CommonAnalytics.Compare
{
    public class EntityOrAttributeMap
    {
        public Boolean IsEntity { get; set; }

        public Int32 IndexPosition { get; set; }

        public EntityOrAttributeMap SubItemMap { get; set; }
    }
}
