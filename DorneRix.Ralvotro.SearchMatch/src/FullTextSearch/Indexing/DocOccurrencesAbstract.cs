/*
 * Declares the list of per-document occurrence profiles that subclasses expose for a term.
 */
using System.Collections.Generic;

namespace DorneRix.Ralvotro.SearchMatch.FullTextSearch.Indexing
{
    internal abstract class DocOccurrencesAbstract
    {
        internal abstract List<OccurrenceProfileAbstract> ListOfOccurrences { get; set; }
    }
}
