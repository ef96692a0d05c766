/*
 * Pairs a source and a target InfoValueString and keeps the inherited AreSame flag true only when
 * both exist and their StartOrPreviousValue values compare equal with ==. Each setter recomputes
 * the flag, and each getter recomputes it again through CheckAreSame, so changes made to the held
 * objects after assignment still show when they are read. Clear either drops both references or
 * empties them in place, depending on ReUseSourceTargetObjects.
 */
using System;
using DorneRix.Akin.CommonTypes;

namespace DorneRix.Akin.CommonAnalytics.Compare
{
    public class CompareReferenceSetAttributeValueString : CompareReferenceSet
    {
        private InfoValueString source;
        private InfoValueString target;

        /// <summary>
        /// When true, Clear empties the existing source and target objects instead of discarding
        /// them, so the same instances serve the next comparison.
        /// </summary>
        public Boolean ReUseSourceTargetObjects { get; set; }
        
        public InfoValueString Source 
            {
                get
                {
                    this.CheckAreSame();
                    return source;
                }
                set
                {
                    source = value;
                    if ((source != null) &&
                        (target != null) &&
                        source.StartOrPreviousValue == target.StartOrPreviousValue)
                    {
                        this.AreSame = true;
                    }
                    else
                    {
                        this.AreSame = false;
                    }
                }
            }

        public InfoValueString Target 
            {
                get
                {
                    this.CheckAreSame();
                    return target;
                }
                set
                {
                    target = value;
                    if ((source != null) &&
                        (target != null) &&
                        source.StartOrPreviousValue == target.StartOrPreviousValue)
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
        /// Both sides start as fresh empty objects rather than null, so in reuse mode Clear has
        /// instances to empty from the first call.
        /// </summary>
        public CompareReferenceSetAttributeValueString(Boolean setReUseSourceTargetObjects)
            : base()
        {
            source = new InfoValueString();
            target = new InfoValueString();
            this.ReUseSourceTargetObjects = setReUseSourceTargetObjects;
        }

        public void Clear()
        {
            if (this.ReUseSourceTargetObjects == false)
            {
                source = null;
                target = null;
            }
            else
            {
                if (source != null)
                {
                    ((InfoValue)source).Clear();
                }

                if (target != null)
                {
                    ((InfoValue)target).Clear();
                }
            }

            // The flag is reset directly; reading Source or Target afterwards recomputes it from
            // whatever the two sides then hold.
            this.AreSame = false;
        }

        /// <summary>
        /// Shared by both getters; a null on either side always yields false.
        /// </summary>
        private void CheckAreSame()
        {
            if ((source != null) &&
                (target != null) &&
                source.StartOrPreviousValue == target.StartOrPreviousValue)
            {
                this.AreSame = true;
            }
            else
            {
                this.AreSame = false;
            }
        }
    }
}
