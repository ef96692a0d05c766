/*
 * Pairs two strings and keeps AreSame equal to whether they match, recomputed on each assignment.
 */
using DorneRix.Akin.CommonTypes;
using System;

namespace DorneRix.Akin.CommonAnalytics.Compare
{
    public class CompareReferenceSetString : CompareReferenceSet
    {
        private String source;
        private String target;

        public String Source
        {
            get
            {
                return source;
            }
            set
            {
                source = value;
                // String == compares by value, ordinal and case-sensitive, so "ab" and "AB" differ
                // while two nulls count as the same.
                if (source == target)
                {
                    AreSame = true;
                }
                else
                {
                    AreSame = false;
                }
            }
        }

        public String Target
        {
            get
            {
                return target;
            }
            set
            {
                target = value;
                if (source == target)
                {
                    AreSame = true;
                }
                else
                {
                    AreSame = false;
                }
            }
        }

        /// <summary>
        /// Both sides go back to null with the flag set to false, ready for a new pair.
        /// </summary>
        public void Clear()
        {
            source = null;
            target = null;
            AreSame = false;
        }
    }
}
