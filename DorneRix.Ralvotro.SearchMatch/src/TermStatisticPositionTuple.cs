/*
 * Pairs a term statistic with a term position so both can be carried and sorted as one item.
 */
using DorneRix.Ralvotro.SearchMatch.Analysis;



namespace DorneRix.Ralvotro.SearchMatch
{
    public class TermStatisticPositionTuple
    {
        public TermEntryStatistic Statistic { get; set; }
        public TermEntryPosition Position { get; set; }
    }
}
