/*
 * Holds a source and target string attribute value and keeps the inherited AreSame flag current.
 * Each setter recomputes it, so it is true only when both sides are non-null and their
 * StartOrPreviousValue values are equal. Clear either drops both values or clears them in place,
 * depending on ReUseSourceTargetObjects, and always resets AreSame.
 */
using DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Ralvotro.CommonAnalytics.Compare
{
    public class CompareReferenceSetAttributeValueString : CompareReferenceSet
    {
        public bool ReUseSourceTargetObjects { get; set; }

        private InfoValueString source;
        public InfoValueString Source
        {
            get { return source; }
            set
            {
                source = value;
                // Assigning null to either side makes AreSame false, even when the other side is
                // also null.
                if (source != null && target != null && source.StartOrPreviousValue == target.StartOrPreviousValue)
                    this.AreSame = true;
                else
                    this.AreSame = false;
            }
        }

        private InfoValueString target;
        public InfoValueString Target
        {
            get { return target; }
            set
            {
                target = value;
                if (source != null && target != null && source.StartOrPreviousValue == target.StartOrPreviousValue)
                    this.AreSame = true;
                else
                    this.AreSame = false;
            }
        }
        public CompareReferenceSetAttributeValueString(bool setReUseSourceTargetObjects)
        {
            // The fields are written directly, bypassing the setters, so AreSame is not recomputed
            // here.
            this.source = new InfoValueString();
            this.target = new InfoValueString();
            this.ReUseSourceTargetObjects = setReUseSourceTargetObjects;
        }
        public void Clear()
        {
            if (this.ReUseSourceTargetObjects == false)
            {
                this.source = null;
                this.target = null;

            }
            else
            {
                // The null checks are still needed in reuse mode, because the setters accept null.
                if (this.source != null)
                    this.source.Clear();
                if (this.target != null)
                    this.target.Clear();
            }
            this.AreSame = false;
        }
    }
}
