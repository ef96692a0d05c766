/*
 * Pairs a text value and a hash of caller-chosen type T with a list of TextualAspect pieces.
 */
using System.Collections.Generic;

namespace DorneRix.Ralvotro.SearchMatch.AspectIsolation
{
    public class TextualAspectGroup<T>
    {
        public string TextValue { get; set; }
        public T HashOfTextValue { get; set; }
        public List<TextualAspect> TextualAspects { get; set; }
    }
}
