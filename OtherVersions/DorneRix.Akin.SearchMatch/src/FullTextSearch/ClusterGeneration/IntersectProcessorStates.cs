/*
 * Declares the lifecycle states of an intersect processor; the enum is visible only inside this
 * assembly.
 */
namespace DorneRix.Akin.SearchMatch.FullTextSearch.ClusterGeneration {
    using DorneRix.Akin.CommonTypes;
    using DorneRix.Akin.SearchMatch.FullTextSearch;

    internal enum IntersectProcessorStates {
        Uninitialized = 0, Available, Busy, Error
    }
}
