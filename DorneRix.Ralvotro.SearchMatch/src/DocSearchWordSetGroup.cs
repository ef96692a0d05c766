/*
 * Pairs a group number with a list of term statistics and holds no behavior beyond storing them.
 */
using System;
using System.Collections.Generic;
using DorneRix.Ralvotro.CommonAnalytics.Compare;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.SearchMatch.Analysis;
using DorneRix.Ralvotro.SearchMatch.SortingCompare;


namespace DorneRix.Ralvotro.SearchMatch
{
    public class DocSearchWordSetGroup
    {
        public UInt16                           GroupNum
        {
            get;
            set;
        }

        /// <summary>
        /// Stays null after the parameterless constructor until a caller assigns a list.
        /// </summary>
        public List<TermEntryStatistic>         WordSet
        {
            get;
            set;
        }

        public DocSearchWordSetGroup()
        {
            
        }
    }
}
