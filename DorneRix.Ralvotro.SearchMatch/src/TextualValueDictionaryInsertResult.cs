/*
 * Names the three outcomes of inserting into a textual value dictionary.
 */
namespace DorneRix.Ralvotro.SearchMatch
{
    public enum TextualValueDictionaryInsertResult
    {
        InsertFailed = 0,
        NewValueAdded = 1,
        NewInstanceOfValueAdded = 2
    }
}
