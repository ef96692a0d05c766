using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.SearchMatch.FullTextSearch.Indexing;


namespace DorneRix.Ralvotro.SearchMatch
{
    /// <summary>
    /// This has been refactored to be delegate based in support of integrating search predictions into the search engine. We decided that 6/20/2016
    /// that we needed user-defined algorithms for scoring matches that were not so much a function of lexical transformations, but rather
    /// were meant to be predictions on what entities were likely related. For our generic entity search, we have defined a delegate
    /// in this file to handle that task.
    /// </summary>
    /// <param name="evaluatedItem"></param>
    /// <param name="searchSettings"></param>
    /// <param name="searchText"></param>
    /// <returns></returns>
    public delegate bool ApplyRelevanceInclusionAdjustmentRulesDelegate(ClusterItemGenericEvaluation evaluatedItem, FuzzyTextSearchSettings searchSettings, string searchText);
}
