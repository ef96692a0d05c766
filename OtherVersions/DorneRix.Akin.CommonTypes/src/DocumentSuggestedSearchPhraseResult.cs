/*
 * Data holder for one suggested search phrase: its position in a document, its similarity and
 * proximity figures, and its absolute start and end positions.
 */
namespace DorneRix.Akin.CommonTypes
{
    public class DocumentSuggestedSearchPhraseResult
    {
        public int DocumentIndexPos { get; set; }
        public double SimilarityScore { get; set; }
        public int Proximity { get; set; }
        public int ProxFragmentation { get; set; }
        public string SuggestedSearchPhrase { get; set; }
        public int StartPosAbsolute { get; set; }
        public int EndPosAbsolute { get; set; }
    }
}
