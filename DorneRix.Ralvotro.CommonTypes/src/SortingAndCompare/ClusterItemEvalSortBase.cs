/*
 * Comparer for sorting evaluations, with RelevanceGroup ascending as the primary key when
 * UseRelevanceGroup is on and Similarity descending as the next key. Example: groups 1 and 2 put x
 * first; in the same group, similarities 0.8 and 0.5 also put x first (-1). Equal keys give 0.
 */
using System.Collections.Generic;

namespace DorneRix.Ralvotro.CommonTypes.SortingAndCompare
{
    public class ClusterItemEvalSortBase : IComparer<ClusterItemGenericEvaluation>
    {
        /// <summary>
        /// When false, only Similarity decides the order.
        /// </summary>
        public bool UseRelevanceGroup
        {
            get { return this.useRelevanceGroup; }
            set { this.useRelevanceGroup = value; }
        }

        /// <summary>
        /// Not read by this class; the derived comparer uses it as the reference length.
        /// </summary>
        int searchTextLength;
        public int SearchTextLength
        {
            get { return this.searchTextLength; }
            set { this.searchTextLength = value; }
        }

        bool useRelevanceGroup = true;


        #region Constructor

        public ClusterItemEvalSortBase(int setSearchTextLength, bool setUseRelevanceGroup)
        {
            this.searchTextLength = setSearchTextLength;
            this.useRelevanceGroup = setUseRelevanceGroup;
        }

        #endregion Constructor


        #region Methods

        /// <summary>
        /// Virtual so that derived comparers can replace the whole ordering.
        /// </summary>
        public virtual int Compare(ClusterItemGenericEvaluation x, ClusterItemGenericEvaluation y)
        {
            if (this.useRelevanceGroup && x.CompareResult.RelevanceGroup > y.CompareResult.RelevanceGroup)
            {
                return 1;
            }
            else if (this.useRelevanceGroup && x.CompareResult.RelevanceGroup < y.CompareResult.RelevanceGroup)
            {
                return -1;
            }
            else
            {
                if (x.CompareResult.Similarity > y.CompareResult.Similarity)
                {
                    return -1;
                }
                else if (x.CompareResult.Similarity < y.CompareResult.Similarity)
                {
                    return 1;
                }
            }
            return 0;
        }

        #endregion Methods
    }
}
