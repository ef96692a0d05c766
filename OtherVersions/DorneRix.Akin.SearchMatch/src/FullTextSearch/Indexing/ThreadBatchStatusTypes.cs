/*
 * Lists the states of a thread batch, with Uninitialized as the zero default. The values match
 * IndexStatusTypes except that ProcessingBatches is absent.
 */
namespace DorneRix.Akin.SearchMatch.FullTextSearch.Indexing {
    using DorneRix.Akin.CommonTypes;
    using DorneRix.Akin.CommonTypes.Threading;
    using DorneRix.Akin.CommonTypes.SimilarityEvaluation;
    using DorneRix.Akin.ProcessManagement.ConcurrentCollections;
    using DorneRix.Akin.CommonTypes.Container;

    public enum ThreadBatchStatusTypes {
        Uninitialized = 0, EmptyReady, Ready, ReceivingBatches, BusyProcessing, Error
    }

}
