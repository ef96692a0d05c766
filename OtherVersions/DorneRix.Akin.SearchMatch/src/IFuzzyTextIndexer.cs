/*
 * Defines the status values for an index, the outcomes of a dictionary insert and the kinds of
 * term entry. Declares the IIndexer contract for writing, loading, finalizing and truncating an
 * index. Adds callbacks that deliver initial search results, status changes and the id of each
 * indexed item.
 */
namespace DorneRix.Akin.SearchMatch {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using DorneRix.Akin.CommonAnalytics;
    using DorneRix.Akin.CommonTypes;
    using DorneRix.Akin.CommonTypes.SimilarityEvaluation;

    public enum StatusOfIndex {
        /// <summary>
        /// NonInitialized is the zero value, so a default StatusOfIndex reads as not initialized.
        /// </summary>
        NonInitialized = 0,
        Empty,
        Building,
        Ready,
        Error
    }

    public enum TextualValueDictionaryInsertResult {
        InsertFailed = 0,
        NewValueAdded,
        NewInstanceOfValueAdded
    }

    public enum TermEntryType {
        GenericTerm = 0,
        Abbreviation,
        FirstLastCharOfTermDomainEncoded
    }

    public interface IIndexer {

        /// <summary>
        /// This method returns nothing and takes the time stamp as a string, unlike the loaders,
        /// which return bool.
        /// </summary>
        void SerializeToStream(Stream ms, string timeStamp);

        bool DeserializeFromStream(Stream ms);

        /// <summary>
        /// This overload also takes a set of UInt32 item ids along with the stream.
        /// </summary>
        bool DeserializeFromStream(Stream ms,HashSet<UInt32>  deletedItems);

        bool FinalizeIndex(bool doGCCollect);

        void TruncateIndex();

    }



    public delegate void SetInitialDocumentWordResultsDelegate(System.Collections.Generic.ICollection<DorneRix.Akin.CommonTypes.DocumentWordSearchResult> lexicalSearchResults, System.Collections.Generic.ICollection<DorneRix.Akin.CommonTypes.DocumentWordSearchResult> relatedWordsForFirstResult, System.Threading.CancellationToken cancelToken);

    public delegate void StatusChanged(StatusOfIndex newStatus);

    public delegate void NotifyItemContentIndexedDelegate(uint infoObjectId);
}
