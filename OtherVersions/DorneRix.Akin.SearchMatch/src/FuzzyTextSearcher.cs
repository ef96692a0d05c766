/*
 * Declares the match mode, which returns all matches, only exact matches or only non-exact
 * matches, and a callback that gives a bool for an evaluated item against the search text.
 */
namespace DorneRix.Akin.SearchMatch {
    using DorneRix.Akin.CommonAnalytics;
    using DorneRix.Akin.CommonTypes;
    using DorneRix.Akin.ProcessManagement;

    public enum FuzzySearchType {
        /// <summary>
        /// This is the zero value, so an unset FuzzySearchType means all matches.
        /// </summary>
        GetAllMatches = 0,
        GetExactMatchOnly,
        GetNonExactMatchOnly
    }
    
    public delegate bool ApplyRelevanceInclusionAdjustmentRulesDelegate(ClusterItemGenericEvaluation evaluatedItem, FuzzyTextSearchSettings searchSettings, string searchText);

}
