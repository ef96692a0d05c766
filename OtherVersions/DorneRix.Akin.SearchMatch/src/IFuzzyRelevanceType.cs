/*
 * Lists the built-in relevance kinds and declares an interface that exposes only a relevance type
 * name.
 */
namespace DorneRix.Akin.SearchMatch {

    public enum FuzzyRelevanceTypesBuiltIn {
        Generic,
        Email,
        EmailToFrom,
        Keywords
    }

    public interface IFuzzyRelevanceType {

        string RelevanceTypeName { get; }

    }
}
