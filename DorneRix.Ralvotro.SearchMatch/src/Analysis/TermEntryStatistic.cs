/*
 * Collects a term or phrase with its hash and every position where it occurs, plus flags and a
 * GroupId that scoring code sets; DocSearchComboSet reads the position lists to match terms across
 * documents.
 */
using System;
using System.Collections.Generic;

namespace DorneRix.Ralvotro.SearchMatch.Analysis
{
    public class TermEntryStatistic
    {
        public string Term
        {
            get;
            set;
        }

        public Int32 TermHash
        {
            get;
            set;
        }

        public Boolean IsPhrase
        {
            get;
            set;
        }

        public Double SimilarityToSearchTerm
        {
            get;
            set;
        }

        public List<TermEntryPosition>           OccurrencePositions
        {
            get;
            set;
        }

        public Boolean IsTransitiveResult
        {
            get;
            set;
        }

        /// <summary>
        /// DocSearchComboSet overwrites this with each statistic's index in the combo list before
        /// it re-sorts that list.
        /// </summary>
        public UInt16 GroupId
        {
            get;
            set;
        }

        public Boolean IsLexicalResult
        {
            get;
            set;
        }

        public TermEntryStatistic(string setTerm, Int32 setTermHash)
        {
            Term = setTerm;
            TermHash = setTermHash;
            OccurrencePositions = new List<TermEntryPosition>(10);
        }

        /// <summary>
        /// Copies only Term, TermHash and IsPhrase; the copy's OccurrencePositions is the same list
        /// object, so a position added through one shows in the other, and the remaining flags stay
        /// at their defaults.
        /// </summary>
        public TermEntryStatistic Copy()
        {
            TermEntryStatistic              copy = new TermEntryStatistic(Term, TermHash);
            copy.IsPhrase = IsPhrase;
            copy.OccurrencePositions = this.OccurrencePositions;
            return copy;
        }
    }
}
