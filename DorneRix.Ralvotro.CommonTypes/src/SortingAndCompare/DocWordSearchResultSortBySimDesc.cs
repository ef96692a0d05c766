/*
 * Orders search results by Similarity, highest first. Equal scores return 0, and List.Sort is not
 * stable, so their relative order may change.
 */
using System.Collections.Generic;

namespace DorneRix.Ralvotro.CommonTypes.SortingAndCompare
{
    public class DocWordSearchResultSortBySimDesc : IComparer<DocumentWordSearchResult>
    {
        #region Methods

        public int Compare(DocumentWordSearchResult x, DocumentWordSearchResult y)
        {
            // Descending!
            if (x.Similarity < y.Similarity)
            {
                return 1;
            }
            else if (x.Similarity > y.Similarity)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        #endregion Methods
    }
}
