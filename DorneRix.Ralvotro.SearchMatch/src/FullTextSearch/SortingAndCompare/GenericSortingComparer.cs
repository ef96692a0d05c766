/*
 * Comparers that order search terms, term cluster items, term document occurrences and textual
 * aspects when handed to a sort. Six of the seven compare one key and return -1, 1 or 0. The
 * frequency-similarity comparer differs in two ways: it writes a computed ratio back onto the
 * items it compares, and it lets a highly similar but much rarer item move ahead of others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorneRix.Ralvotro.SearchMatch.FullTextSearch.ClusterGeneration;
using DorneRix.Ralvotro.SearchMatch.FullTextSearch.Search;
using DorneRix.Ralvotro.SearchMatch.FullTextSearch.Indexing;
using DorneRix.Ralvotro.SearchMatch.FullTextSearch.AspectIsolation;

namespace DorneRix.Ralvotro.SearchMatch.FullTextSearch.SortingAndCompare
{
    public class SearchTermSortFrequencyAsc : IComparer<SearchTerm>
    {
        public int Compare(SearchTerm x, SearchTerm y)
        {
            if (x.Frequency > y.Frequency)
                return 1;
            if (x.Frequency < y.Frequency)
                return -1;
            return 0;
        }
    }

    /// <summary>
    /// Uses string.CompareTo, which is culture-sensitive, and keeps only the sign of its result; it
    /// is called twice on the same pair.
    /// </summary>
    public class SearchTermSortAlpha : IComparer<SearchTerm>
        {
            public int Compare(SearchTerm x, SearchTerm y)
            {
                if (x.Term.CompareTo(y.Term) > 0)
                    return 1;
                if (x.Term.CompareTo(y.Term) < 0)
                    return -1;
                return 0;
            }
        }

    /// <summary>
    /// Descending order: the item with more detected aspects sorts first.
    /// </summary>
    class TermClusterItemSortByAspcectCountDesc : IComparer<TermClusterItem>
    {
        public int Compare(TermClusterItem x, TermClusterItem y)
        {
            if (x.AspectsDetectedCount < y.AspectsDetectedCount)
                return 1;
            if (x.AspectsDetectedCount > y.AspectsDetectedCount)
                return -1;
            return 0;
        }
    }


    class TermClusterItemSortByFrequencySimilarityDesc : IComparer<TermClusterItem>
    {
        /// <summary>
        /// Largest cross-document occurrence count, used as the denominator when filling in
        /// FrequencyOfMaxOccurr.
        /// </summary>
        private int maxOccurrAcrossDocsCount;

        internal TermClusterItemSortByFrequencySimilarityDesc(int setMaxOccurrAcrossDocsCount)
        {
            maxOccurrAcrossDocsCount = setMaxOccurrAcrossDocsCount;
        }
        public int Compare(TermClusterItem x, TermClusterItem y)
        {
            // FrequencyOfMaxOccurr is filled in on first comparison, and 0 is treated as not yet
            // computed, so an item whose true ratio is 0 is recomputed on every call. Example: 30
            // occurrences with a maximum of 120 stores 0.25.
            if (x.FrequencyOfMaxOccurr == 0)
            {
                x.FrequencyOfMaxOccurr = ((double)x.OccurrAcrossDocsCount / (double)maxOccurrAcrossDocsCount);
            }
            if (y.FrequencyOfMaxOccurr == 0)
            {
                y.FrequencyOfMaxOccurr = ((double)y.OccurrAcrossDocsCount / (double)maxOccurrAcrossDocsCount);
            }
            // An item with similarity above 0.8 whose occurrence count is below the other's and at
            // most a quarter of it sorts first, even if the other item is more similar. Example: x
            // at 0.85 with 10 occurrences against y with 40 gives 10/40 = 0.25, so x comes first.
            if (x.Similarity > 0.8 && x.OccurrAcrossDocsCount < y.OccurrAcrossDocsCount && ((double)x.OccurrAcrossDocsCount / (double)y.OccurrAcrossDocsCount) <= 0.25)
                return -1;
            if (y.Similarity > 0.8 && y.OccurrAcrossDocsCount < x.OccurrAcrossDocsCount && ((double)y.OccurrAcrossDocsCount / (double)x.OccurrAcrossDocsCount) <= 0.25)
                return 1;
            // Without that rarity rule, higher Similarity sorts first.
            if (x.Similarity > y.Similarity)
                return -1;
            if (x.Similarity < y.Similarity)
                return 1;
            return 0;
        }
    }

    class TermClusterItemSortBySimilarityDesc : IComparer<TermClusterItem>
    {
        public int Compare(TermClusterItem x, TermClusterItem y)
        {
            if (x.Similarity < y.Similarity)
                return 1;
            if (x.Similarity > y.Similarity)
                return -1;
            return 0;
        }
    }

    /// <summary>
    /// Ascending by the number of entries in each item's occurrence list.
    /// </summary>
    class TermDocOccurrencesSortAsc : IComparer<TermDocOccurences>
    {
        public int Compare(TermDocOccurences x, TermDocOccurences y)
        {
            if (x.DocOccurrences.ListOfOccurrences.Count < y.DocOccurrences.ListOfOccurrences.Count)
                return -1;
            if (x.DocOccurrences.ListOfOccurrences.Count > y.DocOccurrences.ListOfOccurrences.Count)
                return 1;
            return 0;
        }
    }

    /// <summary>
    /// Ascending by HashOfTextPart, so aspects with equal hashes end up next to each other.
    /// </summary>
    class TextualAspectsSortAsc : IComparer<TextualAspect>
    {
        public int Compare(TextualAspect x, TextualAspect y)
        {
            if (x.HashOfTextPart > y.HashOfTextPart)
                return 1;
            if (x.HashOfTextPart < y.HashOfTextPart)
                return -1;
            return 0;
        }
    }

}
