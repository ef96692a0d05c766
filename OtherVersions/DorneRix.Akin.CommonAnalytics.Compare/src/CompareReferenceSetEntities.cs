/*
 * Holds the source and target EntityRecord for one entity comparison, together with the
 * EntityCompareResult that CompareEntitiesOperation creates on first use. Assigning either side
 * sets AreSame from GetIsSameEntityAs, false whenever a side is null; the getters do not recheck,
 * so edits to a record after assignment leave the flag as it was. Clear resets the pair for the
 * next comparison.
 */
using DorneRix.Akin.CommonTypes;
using System;

namespace DorneRix.Akin.CommonAnalytics.Compare
{
    internal class CompareReferenceSetEntities : CompareReferenceSet
    {
        private EntityRecord source;
        private EntityRecord target;

        public Boolean ReUseSourceTargetEntityObjects { get; set; }
        
        public EntityCompareResult CompareResult { get; set; }

        public EntityRecord Source
        {
            get
            {
                return source;
            }
            set
            {
                source = value;
                if ((source != null) &&
                    (target != null) &&
                    source.GetIsSameEntityAs(target))
                {
                    this.AreSame = true;
                }
                else
                {
                    this.AreSame = false;
                }
            }
        }

        public EntityRecord Target
        {
            get
            {
                return target;
            }
            set
            {
                target = value;
                if ((source != null) &&
                    (target != null) &&
                    source.GetIsSameEntityAs(target))
                {
                    this.AreSame = true;
                }
                else
                {
                    this.AreSame = false;
                }
            }
        }

        /// <summary>
        /// Neither record is created here, so until both are assigned, Clear in reuse mode has
        /// nothing to empty.
        /// </summary>
        public CompareReferenceSetEntities(Boolean setReUseSourceTargetEntityObjects)
            : base()
        {
            ReUseSourceTargetEntityObjects = setReUseSourceTargetEntityObjects;
        }

        public void Clear()
        {
            if (ReUseSourceTargetEntityObjects == false)
            {
                source = null;
                target = null;
            }
            else
            {
                if (source != null)
                {
                    source.Clear();
                }

                if (target != null)
                {
                    target.Clear();
                }
            }

            AreSame = false;
            // Dropping the result makes the next CompareEntitiesOperation run build a fresh
            // EntityCompareResult for this set.
            CompareResult = null;
        }
    }
}
