/*
 * Orders textual aspects by ascending HashOfTextPart; aspects with equal hashes compare as equal,
 * so TextPart plays no part in the order.
 */
using System.Collections.Generic;
using DorneRix.Ralvotro.SearchMatch.AspectIsolation;

namespace DorneRix.Ralvotro.SearchMatch.SortingCompare
{
    public class TextualAspectsSortAsc : IComparer<TextualAspect>
    {
        public int Compare(TextualAspect x, TextualAspect y)
        {
            if (x.HashOfTextPart > y.HashOfTextPart)
                return 1;
            if (x.HashOfTextPart < y.HashOfTextPart)
                return -1;
            return 0;
        }
    }
}
