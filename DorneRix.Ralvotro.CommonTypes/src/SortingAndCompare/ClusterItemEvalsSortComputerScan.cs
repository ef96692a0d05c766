/*
 * Comparer for computer-scan results that always orders by RelevanceGroup first, ascending,
 * whatever UseRelevanceGroup says. Within a group, it can favour items whose text length is close
 * to the search length before falling back to Similarity, highest first. That length rule applies
 * only when both similarities are below 2, UseRelevanceGroup is true and the shared group is below
 * 4. Closeness is the shorter length divided by the longer, so it lies between 0 and 1.
 */
namespace DorneRix.Ralvotro.CommonTypes.SortingAndCompare
{
    public class ClusterItemEvalsSortComputerScan : ClusterItemEvalSortBase
    {
        #region Members

        /// <summary>
        /// Scratch values overwritten on every call that takes the length branch; they carry
        /// nothing from one call to the next.
        /// </summary>
        double xPercOfLen;
        double yPercOfLen;

        #endregion Members


        #region Constructor

        public ClusterItemEvalsSortComputerScan(int setSearchTextLength, bool setUseRelevanceGroup)
            :base(setSearchTextLength, setUseRelevanceGroup)
        {
            // Do nothing.
        }

        #endregion Constructor


        #region Methods

        public override int Compare(ClusterItemGenericEvaluation x, ClusterItemGenericEvaluation y)
        {
            // If these relevance grps are not equal, we can determine the sort!
            if (x.CompareResult.RelevanceGroup > y.CompareResult.RelevanceGroup)
            {
                return 1;
            }
            else if (x.CompareResult.RelevanceGroup < y.CompareResult.RelevanceGroup)
            {
                return -1;
            }
            else 
            {
                // Reaching here means both groups are equal, so testing only x's group below 4
                // covers both items.
                if (x.CompareResult.Similarity < 2 &&
                    y.CompareResult.Similarity < 2 &&
                    this.UseRelevanceGroup == true &&
                    x.CompareResult.RelevanceGroup < 4)
                {
                    // Determine the similarity to the length of the search term.
                    if (this.SearchTextLength < x.OriginalTextualValue.Length)
                    {
                        // Example: with a search length of 10, text of length 4 gives 0.4, and
                        // text of length 16 gives 10/16 = 0.625.
                        this.xPercOfLen = ((double)this.SearchTextLength) / ((double)x.OriginalTextualValue.Length);
                    }
                    else
                    {
                        this.xPercOfLen = ((double)x.OriginalTextualValue.Length) / ((double)this.SearchTextLength);
                    }
                    if (this.SearchTextLength < y.OriginalTextualValue.Length)
                    {
                        this.yPercOfLen = ((double)this.SearchTextLength) / ((double)y.OriginalTextualValue.Length);
                    }
                    else
                    {
                        this.yPercOfLen = ((double)y.OriginalTextualValue.Length) / ((double)this.SearchTextLength);
                    }

                    // An item at or above 0.5 sorts ahead of one below it. In the example, x at
                    // 0.4 and y at 0.625 return 1, so y comes first. When both are on the same
                    // side, Similarity decides.
                    if (this.xPercOfLen >= 0.5 && this.yPercOfLen < 0.5)
                    {
                        return -1;
                    }
                    else if (this.xPercOfLen < 0.5 && this.yPercOfLen >= 0.5)
                    {
                        return 1;
                    }
                    else
                    {
                        // They are both the same, so continue on...
                        if (x.CompareResult.Similarity > y.CompareResult.Similarity)
                        {
                            return -1;
                        }
                        else if (x.CompareResult.Similarity < y.CompareResult.Similarity)
                        {
                            return 1;
                        }
                    }
                }
                else
                {
                    // Outside the length rule, Similarity alone decides, highest first.
                    if (x.CompareResult.Similarity > y.CompareResult.Similarity)
                    {
                        return -1;
                    }
                    else if (x.CompareResult.Similarity < y.CompareResult.Similarity)
                    {
                        return 1;
                    }
                }
            }
            return 0;
        }

        #endregion Methods
    }
}
