using System;
using System.Collections.Generic;
using DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Ralvotro.SearchMatch
{
    //We pass this delegate into the indexer at creation time so that we can tell
    //the calling context that we have finished indexing a document. The GenericRepositoryManager needs
    //this information to mark documents it has been tracking as fully indexed and ready for clustering.
    //We may want to make this more sophisticated in the future and pass the InfoObjectId and some sort of
    //indication about success or failure. For now, we are simply marking the document as being fully ready
    //for clustering.
    /// <summary>
    /// We pass this delegate into the indexer at creation time so that we can tell
    /// the calling context that we have finished indexing a document. The GenericRepositoryManager needs
    /// this information to mark documents it has been tracking as fully indexed and ready for clustering.
    /// We may want to make this more sophisticated in the future and pass the InfoObjectId and some sort of
    /// indication about success or failure. For now, we are simply marking the document as being fully ready
    /// for clustering.
    /// </summary>
    /// <param name="infoObjectId"></param>
    public delegate void NotifyItemContentIndexedDelegate(UInt32 infoObjectId);

    //We have created this separate delegate because the callers we support in the Intelligence Engine do
    //not want us to push results to the visibility layers we serve. Instead, they want some object that
    //will account for thread safety (like a background worker) to service these results. We just want
    //to set some state and notify any registered delegate that the property has been set.
    /// <summary>
    /// We have created this separate delegate because the callers we support in the Intelligence Engine do
    /// not want us to push results to the visibility layers we serve. Instead, they want some object that
    /// will account for thread safety (like a background worker) to service these results. We just want
    /// to set some state and notify any registered delegate that the property has been set.
    /// </summary>
    /// <param name="lexicalSearchResults"></param>
    /// <param name="relatedWordsForFirstResult"></param>
    /// <param name="cancelToken"></param>
    public delegate void SetInitialDocumentWordResultsDelegate(ICollection<DocumentWordSearchResult> lexicalSearchResults, ICollection<DocumentWordSearchResult> relatedWordsForFirstResult, System.Threading.CancellationToken cancelToken);
}
