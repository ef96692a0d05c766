/*
 * Exposes a term's occurrence profiles through a plain auto-property, with no behaviour beyond
 * storage.
 */
using System.Collections.Generic;

namespace DorneRix.Ralvotro.SearchMatch.FullTextSearch.Indexing
{
    internal class DocOccurrencesMultiProfile: DocOccurrencesAbstract
    {
        internal override List<OccurrenceProfileAbstract> ListOfOccurrences { get; set; }
    }
}
