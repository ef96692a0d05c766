/*
 * Pairs a piece of text with a hash of it whose type T the caller chooses; the two properties are
 * set independently, so nothing keeps the hash in step with the text.
 */
namespace DorneRix.Ralvotro.SearchMatch.AspectIsolation
{
    public class TextualAspect<T>
    {
        private                     string              textPart;
        private                     T                   hashOfTextPart;

        public string TextPart
        {
            get
            {
                return textPart;
            }
            set
            {
                textPart = value;
            }
        }

        public T HashOfTextPart
        {
            get
            {
                return hashOfTextPart;
            }
            set
            {
                hashOfTextPart = value;
            }
        }

    }
}
