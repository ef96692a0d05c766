/*
 * Pairs a term hash with a relevance value; the constructor sets both, and both stay writable.
 */
namespace DorneRix.Ralvotro.SearchMatch.FullTextSearch.Indexing
{
    internal class TermRelevanceEntry
    {
        internal int TermHash { get; set; }

        internal double Relevance { get; set; }

        internal TermRelevanceEntry(int setTermHash, double setRelevance)
        {
            TermHash = setTermHash;
            Relevance = setRelevance;
        }
    }
}
