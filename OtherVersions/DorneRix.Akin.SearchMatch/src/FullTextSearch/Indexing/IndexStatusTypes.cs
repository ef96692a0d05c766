/*
 * Lists the states of the indexing queue, with Uninitialized as the zero default. Unlike
 * ThreadBatchStatusTypes, it also has ProcessingBatches.
 */
namespace DorneRix.Akin.SearchMatch.FullTextSearch.Indexing {
    using System.Collections.Concurrent;
    using DorneRix.Akin.CommonTypes;
    using DorneRix.Akin.CommonTypes.Threading;
    using DorneRix.Akin.CommonTypes.Container;
    using DorneRix.Akin.ProcessManagement.ConcurrentCollections;

    public enum IndexStatusTypes {
        Uninitialized = 0, EmptyReady, Ready, ReceivingBatches, BusyProcessing, ProcessingBatches, Error
    }
}
