/*
 * Holds one piece of text and an integer hash that callers set separately; this class does not
 * keep the two values consistent.
 */
namespace DorneRix.Ralvotro.SearchMatch.AspectIsolation
{
    public class TextualAspect
    {
        private string textPart;
        private int hashOfTextPart;

        public string TextPart
        {
            get { return textPart; }
            set { textPart = value; }
        }

        public int HashOfTextPart
        {
            get { return hashOfTextPart; }
            set { hashOfTextPart = value; }
        }
    }
}
