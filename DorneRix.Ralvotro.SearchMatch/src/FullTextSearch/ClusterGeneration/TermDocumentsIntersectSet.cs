/*
 * Groups the term occurrence entries that are processed together as one intersect set.
 */
using System.Collections.Generic;

namespace DorneRix.Ralvotro.SearchMatch.FullTextSearch.ClusterGeneration
{
    internal class TermDocumentsIntersectSet
    {
        internal List<TermDocOccurences> TermsAndTheirOccurrences { get; set; }
        
        /// <summary>
        /// setNumTerms sets only the initial capacity; the list starts empty.
        /// </summary>
        internal TermDocumentsIntersectSet(byte setNumTerms)
        {
            this.TermsAndTheirOccurrences = new List<TermDocOccurences>(setNumTerms);
        }
    }
}
