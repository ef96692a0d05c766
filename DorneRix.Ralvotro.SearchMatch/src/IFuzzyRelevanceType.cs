/*
 * Lets a relevance type report its name through a read-only property.
 */
namespace DorneRix.Ralvotro.SearchMatch
{
    public interface IFuzzyRelevanceType
    {
        string RelevanceTypeName
        { get; }
    }
}
