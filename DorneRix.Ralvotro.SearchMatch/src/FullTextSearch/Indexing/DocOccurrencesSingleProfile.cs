/*
 * Stores the occurrence list as a plain auto-property and adds no members of its own.
 */
using System.Collections.Generic;

namespace DorneRix.Ralvotro.SearchMatch.FullTextSearch.Indexing
{
    internal class DocOccurrencesSingleProfile: DocOccurrencesAbstract
    {
        internal override List<OccurrenceProfileAbstract> ListOfOccurrences { get; set; }
    }
}
