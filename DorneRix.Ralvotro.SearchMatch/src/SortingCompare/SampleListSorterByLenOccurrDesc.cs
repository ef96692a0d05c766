/*
 * Longer text first, and among equal lengths the sample with more occurrences first. Example:
 * lengths 6 and 4 put the 6-character sample first without consulting occurrences.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorneRix.Ralvotro.SearchMatch.Analysis;

namespace DorneRix.Ralvotro.SearchMatch.SortingCompare
{
    public class SampleListSorterByLenOccurrDesc : IComparer<Sample>
    {
        public int Compare(Sample x, Sample y)
        {
            if (x.Text.Length < y.Text.Length)
                return 1;
            if (x.Text.Length > y.Text.Length)
                return -1;
            if (x.Occurrences.Count < y.Occurrences.Count)
                return 1;
            if (x.Occurrences.Count > y.Occurrences.Count)
                return -1;
            return 0;
        }
    }
}
