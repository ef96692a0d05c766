/*
 * Records one text value seen in a domain, with the hashes of each place it occurred and a noise
 * score for later analysis.
 */
using System;
using System.Collections.Generic;
using static DorneRix.Ralvotro.CommonTypes.Globals;

namespace DorneRix.Ralvotro.SearchMatch.Analysis
{
    public class Sample
    {
        public string Text
        {
            get;
            set;
        }

        public string SampleDomain
        {
            get;
            set;
        }

        public List<long> Occurrences
        {
            get;
            set;
        }
       
        public Double ProbableNoiseScore
        {
            get;
            set;
        }

        public Sample(string setText, string setDomain, long hashOfValueOccurrence)
        {
            // Text is stored upper-cased with the invariant culture and trimmed, and a null
            // setText throws here; later writes through the Text setter are not normalized.
            Text = setText.ToUpperInvariant().Trim();
            SampleDomain = setDomain;
            // Starts with the one occurrence hash from the constructor; the capacity of 3 only
            // presizes the list.
            Occurrences = new List<long>(3);

            Occurrences.Add(hashOfValueOccurrence);
        }

        public long GetHashCode()
        {
            long                        hash = 0;
            // The hash depends only on Text and SampleDomain, not on Occurrences or the noise
            // score.
            hash = ValueHasherGeneric.GetHashAsLongUnicode(Text, SampleDomain);
            return hash;
        }
    }

   
}
