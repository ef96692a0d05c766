/*
 * Pairs a source and target EntityRecord with the EntityCompareResult built for them, and keeps
 * AreSame current on every assignment. AreSame is true only when both records are non-null and the
 * source reports GetIsSameEntityAs the target. CompareEntitiesOperation creates the result when it
 * is null. Clear drops or clears the records per ReUseSourceTargetEntityObjects and resets AreSame
 * and CompareResult.
 */
using DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Ralvotro.CommonAnalytics.Compare
{
    internal class CompareReferenceSetEntities : CompareReferenceSet
    {
        public bool ReUseSourceTargetEntityObjects { get; set; }

        public EntityCompareResult CompareResult { get; set; }

        private EntityRecord source;
        public EntityRecord Source
        {
            get { return source; }
            set
            {
                source = value;
                if (source != null && target != null && source.GetIsSameEntityAs(target))
                    this.AreSame = true;
                else
                    this.AreSame = false;
            }
        }

        private EntityRecord target;
        public EntityRecord Target
        {
            get { return target; }
            set
            {
                target = value;
                if (source != null && target != null && source.GetIsSameEntityAs(target))
                    this.AreSame = true;
                else
                    this.AreSame = false;
            }
        }
        /// <summary>
        /// Both records start null here, unlike the attribute-value set, so nothing is cleared in
        /// place until both sides have been assigned.
        /// </summary>
        public CompareReferenceSetEntities(bool setReUseSourceTargetEntityObjects)
        {
            this.ReUseSourceTargetEntityObjects = setReUseSourceTargetEntityObjects;
        }
        public void Clear()
        {
            if (this.ReUseSourceTargetEntityObjects == false)
            {
                this.source = null;
                this.target = null;
            }
            else
            {
                if (this.source != null)
                    this.source.Clear();
                if (this.target != null)
                    this.target.Clear();
            }
            this.AreSame = false;
            // Nulling the result lets the next CompareEntitiesOperation run build a fresh one for
            // the reused pair.
            this.CompareResult = null;
        }
    }
}
