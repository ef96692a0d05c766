/*
 * Describes one term in one document: its text and hash, how often it occurs here and across
 * documents, and its formatting flags. UniqueDocTermsSortByRelevance orders terms by these flags
 * and then by FrequencyOverDocs.
 */
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.CommonAnalytics;

namespace DorneRix.Ralvotro.SearchMatch.FullTextSearch.Indexing
{
    public class UniqueDocumentTerm
    {
        public string Term { get; set; }

        public int TermHash { get; set; }

        public double FrequencyOverDocs { get; set; }

        public bool InTitle;

        public bool InSubTitle;

        public bool InHeading;

        public bool IsBold;

        public bool IsItalic;

        public bool IsHighlighted;

        public bool IsColored;

        public bool InBulletOrList;

        public bool IsHyperLink;

        public int OccurrenceCountThisDoc { get; set; }

        public double FrequencyThisDoc { get; set; }

        public bool InTopOfDocument { get; set; }
    }
}
