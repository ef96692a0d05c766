/*
 * Orders samples by ascending text length and breaks ties by ascending occurrence count; a
 * 4-character sample comes before a 6-character one whatever their occurrences.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorneRix.Ralvotro.SearchMatch.Analysis;


namespace DorneRix.Ralvotro.SearchMatch.SortingCompare
{
    public class SampleListSorterByLenOccurrAsc : IComparer<Sample>
    {
        public int Compare(Sample x, Sample y)
        {
            if (x.Text.Length < y.Text.Length)
                return -1;
            if (x.Text.Length > y.Text.Length)
                return 1;
            // A sort uses only the sign, so -11 has the same effect as -1.
            if (x.Occurrences.Count < y.Occurrences.Count)
                return -11;
            if (x.Occurrences.Count > y.Occurrences.Count)
                return 1;
            return 0;
        }
    }
}
