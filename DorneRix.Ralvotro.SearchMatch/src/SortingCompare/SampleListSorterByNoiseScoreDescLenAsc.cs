/*
 * Puts the samples with the highest ProbableNoiseScore first; among equal scores, shorter text
 * comes first, then fewer occurrences. Example: two samples scoring 0.9 with lengths 3 and 8 put
 * the 3-character one first, and both precede any sample scoring 0.5.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorneRix.Ralvotro.SearchMatch.Analysis;

namespace DorneRix.Ralvotro.SearchMatch.SortingCompare
{
    public class SampleListSorterByNoiseScoreDescLenAsc : IComparer<Sample>
    {
        public int Compare(Sample x, Sample y)
        {
            if (x.ProbableNoiseScore < y.ProbableNoiseScore)
                return 1;
            if (x.ProbableNoiseScore > y.ProbableNoiseScore)
                return -1;
            if (x.Text.Length < y.Text.Length)
                return -1;
            if (x.Text.Length > y.Text.Length)
                return 1;
            if (x.Occurrences.Count < y.Occurrences.Count)
                return -1;
            if (x.Occurrences.Count > y.Occurrences.Count)
                return 1;
            return 0;
        }
    }
}
