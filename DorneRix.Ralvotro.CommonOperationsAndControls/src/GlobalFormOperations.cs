using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.WCFSharedContracts;
using DorneRix.Ralvotro.SearchMatch;
using DorneRix.Ralvotro.CommonOperationsAndControls.SortingCompare;
using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.Ralvotro.CommonOperationsAndControls.Calendar;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public static class GlobalFormOperations
    {
        private static string ClassId = "4";

        /// <summary>True in Mono's runtime, whose WinForms and X11 driver the program's Mono route-arounds (README) are for.</summary>
        public static readonly bool RunningOnMono = Type.GetType("Mono.Runtime") != null;

        // For user experience messages.
        public const string PlaceHoderText = "placeholder";
        public const string SummaryItemsTopicName = "Summary Items";
        public const string NonCategorizedItemsNodeText = "Non-Categorized Items";
        public const string GetNextPageTopicsText = "Get next page of topics...";

        // Object locations
        /// <summary>
        /// This absolute max should be set to the number that may reasonably be expected to be retrieved in a dynamic request.
        /// It is no longer meant for hard list maximums obtained in static data queries. Re-implementing static lookup limits 
        /// would likely improve performance, however.
        /// </summary>
        public const int TopNItemInstanceLimit = 100;

        public static Color TextBoxFieldEnterColor = Color.FromArgb(245, 190, 61);
        public static Color NextTopicPageForeColor = Color.Blue;

        public static ICollection<FlingTopicForm> activeContextViewForms = new List<FlingTopicForm>();

        /// <summary>
        /// To access the reclick method on the topic control.
        /// </summary>
        public static ReClickTopicInTreeViewDelegate ReClickTopicInTreeViewCallBack = null;

        /// <summary>
        /// Create a broadcastable delegate that tells all relevant controls that a topic child has changed.
        /// </summary>
        public static ChildrenChangedForTopicDelegate ChildrenChangedForTopicBroadcast = null;                

        // For mind map item selection to the data folder.
        public static ObjectInfoChangedDelegate ObjectInfoChangedBroadcast = null;       

        public static AkinClipBoardItem AkinClipboardItem = null;

        /// <summary>
        /// Holds the currently selected object while the hover pre-selector is live.
        /// </summary>
        public static InfoObjectRalvotro HoverSuggestSelectedObject = null;

        public static HoverObjectInfoForm ActiveObjectInfoHoverForm = null;
        public static HoverFuzzyContentScoreInfoForm ActiveFuzzyContentScoreForm = null;
        public static PreviewHoverForm ActivePreviewHoverForm = null;
        public static DeepDocumentSearchForm ActiveDeepContentSearchForm = null;        
        public static bool PreviewHoverIsPinnedForKeydown = false;

        public static Control ActivePreviewHoverOwner = null;

        public static volatile bool MSG32PreviewerProcStarted = false;

        /// <summary>
        /// Maintain a list of the items that have preview opens on top of each other
        /// to keep track of and make access to those that are behind easier.
        /// </summary>
        public static List<PreviewHoverForm> OpenedPreviewHovers = new List<PreviewHoverForm>(5);

        public static Point? PreviewHoverPosition = null;
        public static Size? PreviewHoverSize = null;

        public static HoverNewSearchForm ActiveNewSearchHoverForm = null;

        public static Action FiltersChangedBroadCast = null;
        public static SearchFilter ExcludeFilter = null;
        /// <summary>
        /// Used only in search match type approach.
        /// </summary>
        public static SearchFilter IncludeFilter = null;

        /// <summary>
        /// This serves as the parent form when there are no docked forms.
        /// </summary>
        public static System.Windows.Forms.Form MainForm = null;

        private static string StatCode_K = null;

        #region "Operational actions, particularly in relation to displaying in controls."

        public static void StatChanged_K(string statCodeThatChanged)
        {
            // The code is only rewritten when both transform callbacks are set. Otherwise
            // StatCode_K keeps its previous value.
            if ((GlobalsAkin.TransformString_K != null) && (GlobalsAkin.InvertString_K != null))
            {
                string decpStat = GlobalsAkin.InvertString_K(statCodeThatChanged);
                // The inverted string must be at least 3 characters long or Substring throws. Only
                // its first 3 characters are kept, followed by ClassId.
                decpStat = decpStat.Substring(0, 3) + ClassId;
                StatCode_K = GlobalsAkin.TransformString_K(decpStat);
            }
        }

        public static ICollection<InfoObjectSearchCompareResult> GetInfoObjectSearchResultsFromSearchResponses(ICollection<SearchResultGeneric> responses, bool getTopics, bool getItems, IDataAccess dataAccess, bool onlyGetFirstInstanceOfItems)
        {
            List<SearchResultGeneric> responsesList = responses.ToList();
            List<InfoObjectSearchCompareResult> searchResultItems = null;

            // When the stored code is set and decodes to "NOG" followed by ClassId, this method
            // returns null without searching. Callers must handle a null result.
            if (!String.IsNullOrEmpty(GlobalFormOperations.StatCode_K))
            {
                string decpStat = GlobalsAkin.InvertString_K(GlobalFormOperations.StatCode_K);
                if (String.Compare(decpStat, "NOG" + ClassId, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // Stats do not match.
                    return searchResultItems;
                }
            }

            int itemLimit = GlobalFormOperations.TopNItemInstanceLimit;
            if (onlyGetFirstInstanceOfItems)
            {
                // Passing true limits each item cluster to its first instance, so only one item
                // per matched text is looked up.
                itemLimit = 1;
            }
            
            List<List<uint>> resultsIdLists = GetTopicItemSearchResponseIds(responses, itemLimit).ToList();

            // Index 0 holds topic ids and index 1 holds item ids, in the order
            // GetTopicItemSearchResponseIds adds them.
            List<uint> topicResults = resultsIdLists[0];
            List<uint> itemResults = resultsIdLists[1];

            // Capacity is sized for items. If topics are fetched, the list is replaced by the
            // topic query result before any item is added.
            List<InfoObjectRalvotro> infoObjects = new List<InfoObjectRalvotro>(itemResults.Count);

            if (getTopics && topicResults.Count > 0)
            {
                infoObjects = dataAccess.GetTopicsFiltered(topicResults, false, true).ToList();
            }

            List<Item> items = null;
            if (getItems && itemResults.Count > 0)
            {
                items = dataAccess.GetItemsBasedOnIdList(itemResults, 0, new InformationTypesSpecification(GlobalsAkin.InfoTypesMap), false, true).ToList();
            }
            
            // Concatenate sources together since they may not be enumerated the same (and it is also more efficient to combine the lookups first too).
            if (getItems && items != null)
            {
                // Items are added after the topics so that a single id-to-object lookup can serve
                // the whole ranking.
                foreach (Item item in items)
                {
                    infoObjects.Add(item);
                }
            }

            // Here both responses are present, so the item clusters are merged into the topic
            // response and ranked against one combined list of objects.
            if (responsesList[0] != null && responsesList[1] != null 
                && responsesList[0].ResultItems != null && responsesList[1].ResultItems != null)
            {
                if (!getTopics)
                {
                    // The topic response's cluster list is replaced, not cleared. Topic clusters
                    // are then left out of the ranking while the caller's response object is
                    // changed as a side effect.
                    responsesList[0].ResultItems = new List<ClusterItemGenericEvaluation>(responsesList[1].ResultItems.Count);                    
                }
                if (getItems)
                {
                    // We are combining both results here.
                    foreach (ClusterItemGenericEvaluation itemToAdd in responsesList[1].ResultItems)
                    {
                        // Item clusters are appended to the response passed in by the caller, so
                        // its topic response keeps the merged list after this method returns.
                        responsesList[0].ResultItems.Add(itemToAdd);
                    }
                }

                // infoObjects holds topics first and then items. Both go into one dictionary keyed
                // by id, so a topic and an item may not share an InfoObjectId.
                searchResultItems = SortObjectsBySearchItemScore(infoObjects, responsesList[0].ResultItems, dataAccess);
            }
            else if (getTopics && responsesList[0] != null && responsesList[0].ResultItems != null)
            {                
                searchResultItems = SortObjectsBySearchItemScore(infoObjects, responsesList[0].ResultItems, dataAccess);
            }
            else if (getItems && responsesList[1] != null && responsesList[1].ResultItems != null)
            {
                // Only getting items.
                searchResultItems = SortObjectsBySearchItemScore(infoObjects, responsesList[1].ResultItems, dataAccess);
            }

            // The result stays null when neither branch applies, for example when both responses
            // are null or lack ResultItems.
            return searchResultItems;
        }

        /// <summary>
        /// Gets a collection of idlists for the topics and items in the response list passed in.
        /// 
        /// Note that if only a certain number of instances up to TopNItemInstanceLimit should be
        /// returned, pass the number to get
        /// into the final parameter.  All instances will be returned when less than 1 is passed into this
        /// parameter instead.
        /// </summary>
        /// <param name="responses"></param>
        /// <returns>idlisttopics = 0, idlistitems= 1</returns>
        public static ICollection<List<uint>> GetTopicItemSearchResponseIds(ICollection<SearchResultGeneric> responses, int getTopNInstancesOfItems)
        {
            List<SearchResultGeneric> responsesList = responses.ToList();
            List<List<uint>> resultIdLists = new List<List<uint>>(2);

            List<uint> topicLongIdList = new List<uint>(10);
            List<uint> itemLongIdList = new List<uint>(10);

            // The list must have at least two entries: index 0 holds the topic response and index
            // 1 the item response. Neither entry may be null, because ResultItems is read without
            // a check.
            if (responsesList[0].ResultItems != null && responsesList[0].ResultItems.Count > 0)
            {
                foreach (ClusterItemGenericEvaluation topicSearchItem in responsesList[0].ResultItems)
                {
                    foreach (uint instanceId in topicSearchItem.InstanceIdsOfTextualValue)
                    {
                        topicLongIdList.Add(instanceId);
                    }
                }
                // Topics take every instance with no limit. Deduping after the loop means an id
                // shared by several clusters is looked up only once.
                topicLongIdList = DedupeIdList(topicLongIdList);
            }

            if (responsesList[1].ResultItems != null && responsesList[1].ResultItems.Count > 0)
            {
                int itemLocalLimitCounter;
                foreach (ClusterItemGenericEvaluation itemSearchItem in responsesList[1].ResultItems)
                {
                    itemLocalLimitCounter = 0;
                    foreach (uint instanceId in itemSearchItem.InstanceIdsOfTextualValue)
                    {
                        itemLongIdList.Add(instanceId);
                        itemLocalLimitCounter++;
                        // The limit counts instances per cluster, not in total. With a limit of 1
                        // and three clusters holding 4, 2 and 0 ids, 2 ids are collected before
                        // dedupe. A limit below 1 collects every instance.
                        if (getTopNInstancesOfItems > 0 && itemLocalLimitCounter >= getTopNInstancesOfItems)
                        {
                            break;
                        }
                    }
                }
                itemLongIdList = DedupeIdList(itemLongIdList);
            }

            resultIdLists.Add(topicLongIdList);
            resultIdLists.Add(itemLongIdList);

            return resultIdLists;
        }

        /// <summary>
        /// Convert response information into information that is passable to the user controls (topic tree and items list) for loading the controls.
        /// 
        /// Note that if only a certain number of instances up to TopNItemInstanceLimit should be
        /// returned, pass the number to get
        /// into the final parameter.  All instances will be returned when less than 1 is passed into this
        /// parameter instead.
        /// </summary>
        /// <param name="responses"></param>
        /// <param name="topicsFoundTopicControl"></param>
        /// <param name="itemsFoundItemsListControl"></param>
        /// <param name="expandPathTopics">Topics that may be relevant to search based on prior response.  This is particularly important when multiple keywords match another
        /// phrase, and if the next search of the phrase still matches all keywords the same, the expanded focus of the search in the topic tree would be more intuitive if restored to the same position.</param>
        public static void LoadTopicItemSearchResultsIntoControls(ICollection<SearchResultGeneric> responses, ITopicControl topicsFoundTopicControl, ItemsListControl itemsFoundItemsListControl,
            ICollection<InfoObjectRalvotro> expandPathTopics, IDataAccess dataAccess, string searchText, ICollection<string> relevantKeywords, string emailReceivedOrSentSpecifier, bool doNotClearTopics,
            InformationTypesSpecification excludedItemTypes, int getTopNInstancesOfItems)
        {
            // Same early exit as the other search loaders. When it fires, neither control is
            // cleared or filled.
            if (!String.IsNullOrEmpty(GlobalFormOperations.StatCode_K))
            {
                string decpStat = GlobalsAkin.InvertString_K(GlobalFormOperations.StatCode_K);
                if (String.Compare(decpStat, "NOG" + ClassId, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // Stats do not match.
                    return;
                }
            }

            List<SearchResultGeneric> responsesList = responses.ToList();

            // Ids are gathered with the same per-cluster instance limit that ShowSearchResultItems
            // receives below, so the list and the lookup agree.
            List<List<uint>> resultIdLists = GetTopicItemSearchResponseIds(responses, getTopNInstancesOfItems).ToList();
            
            // Load the topics into the topic control.
            if (responsesList[0].ResultItems != null && responsesList[0].ResultItems.Count > 0)
            {
                // Found some topics to insert.                           
                if (topicsFoundTopicControl != null)
                {
                    // This call will always expand the topics to the relevant subnodes.
                    CommonTopicControlHandlers.LoadTopicIdsIntoTree(topicsFoundTopicControl, resultIdLists[0], expandPathTopics, null, 0, responsesList[0].ResultItems, dataAccess, false, false, true, false, false, false);
                }
            }
            else
            {
                // Did not find any topics.
                if (topicsFoundTopicControl != null && !doNotClearTopics)
                {
                    // Passing false to ClearNodes follows the topic control's own convention. The
                    // nodes are only cleared when the caller did not ask to keep its topics.
                    topicsFoundTopicControl.ClearNodes(false);
                }
            }

            // Load the items into the items list control.
            if (itemsFoundItemsListControl != null && responsesList[1].ResultItems != null && responsesList[1].ResultItems.Count > 0)
            {
                // Found some items to insert.
                List<Item> itemsAdd = dataAccess.GetItemsBasedOnIdList(resultIdLists[1], 0, excludedItemTypes, false, true).ToList();
                
                // Working Rule: a Q returns a set of results that correlate to other results, upon intersect we would
                // only show those results that are of >=2 basic score, or those that have either basic 1 score or those that
                // contain a phrasing from the Q.
                //
                // Presently item search results tend to echo the text of the Q much more closely than topics.  So using the Q as an
                // intersection filter might result in item results being empty in many cases.

                // Sort order for the items also needs to be passed in.
                List<InfoObjectSearchCompareResult> itemSearchResultsOrder = GlobalFormOperations.SortItemsBySearchClusterPosition(itemsAdd, responsesList[1].ResultItems);

                // Re-ranking happens only when there is something to match on: a keyword, or a
                // sent/received email specifier.
                if ((relevantKeywords != null && relevantKeywords.Count > 0) || !String.IsNullOrEmpty(emailReceivedOrSentSpecifier))
                {
                    // Perform the adjustment of item position based on relevant keywords.
                    itemSearchResultsOrder = GlobalFormOperations.AdjustItemPositionBasedOnRelevantKeywords(itemSearchResultsOrder, relevantKeywords, emailReceivedOrSentSpecifier);
                }

                itemsFoundItemsListControl.ShowSearchResultItems(itemSearchResultsOrder, searchText, true, true, getTopNInstancesOfItems);
            }
            else
            {
                // Did not find any items.
                // Clear the item results.  
                if (itemsFoundItemsListControl != null)
                {
                    // Don't clear if the topics were sent in and are not null, and there is a selection in the topic tree.
                    if (itemsFoundItemsListControl != null && 
                        (topicsFoundTopicControl == null || 
                        (topicsFoundTopicControl != null && topicsFoundTopicControl.GetTreeViewTopics().SelectedNode == null)))
                    {
                        itemsFoundItemsListControl.ClearList(true);
                        itemsFoundItemsListControl.SearchedText = searchText;
                    }
                }
            }            
        }

        /// <summary>
        /// Convert response information into information that is passable to the user controls (topic tree and items list) for loading the controls.
        /// 
        /// Note that this method is for the Term Intersection Model Retrieval.
        /// 
        /// Note that if only a certain number of instances up to TopNItemInstanceLimit should be
        /// returned, pass the number to get
        /// into the final parameter.  All instances will be returned when less than 1 is passed into this
        /// parameter instead.
        /// </summary>
        /// <param name="responses"></param>
        /// <param name="topicsFoundTopicControl"></param>
        /// <param name="itemsFoundItemsListControl"></param>
        /// <param name="expandPathTopics">Topics that may be relevant to search based on prior response.  This is particularly important when multiple keywords match another
        /// phrase, and if the next search of the phrase still matches all keywords the same, the expanded focus of the search in the topic tree would be more intuitive if restored to the same position.</param>
        public static void LoadTopicItemSearchResultsIntoControls(ICollection<List<KeyValuePair<uint, double?>>> responses, ITopicControl topicsFoundTopicControl, ItemsListControl itemsFoundItemsListControl,
            ICollection<InfoObjectRalvotro> expandPathTopics, IDataAccess dataAccess, string searchText, ICollection<string> relevantKeywords, string emailSendOrReceive, bool doNotClearTopics, InformationTypesSpecification excludedItemTypes,
            int getTopNInstancesOfItems)
        {
            // Same early exit as the other search loaders, applied before any control is touched.
            if (!String.IsNullOrEmpty(GlobalFormOperations.StatCode_K))
            {
                string decpStat = GlobalsAkin.InvertString_K(GlobalFormOperations.StatCode_K);
                if (String.Compare(decpStat, "NOG" + ClassId, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // Stats do not match.
                    return;
                }
            }

            List<List<KeyValuePair<uint, double?>>> responsesList = responses.ToList();

            // Each score list is flattened to its keys in the same order, so index 0 gives topic
            // ids and index 1 gives item ids. Both lists must be non-null.
            List<List<uint>> resultIdLists = GetLongKeyIdsFromKeyValuePairCollections(responses.ToList());

            // Load the topics into the topic control.
            if (responsesList[0] != null && responsesList[0].Count > 0)
            {
                // Found some topics to insert.                           
                if (topicsFoundTopicControl != null)
                {
                    // This call will always expand the topics to the relevant subnodes.
                    CommonTopicControlHandlers.LoadTopicIdsIntoTree(topicsFoundTopicControl, resultIdLists[0], expandPathTopics, null, 0, responsesList[0], dataAccess, false, false, true, false, false, false);
                }
            }
            else
            {
                // Did not find any topics.
                if (topicsFoundTopicControl != null && !doNotClearTopics)
                {
                    topicsFoundTopicControl.ClearNodes(false);
                }
            }

            // Load the items into the items list control.
            if (itemsFoundItemsListControl != null && responsesList[1] != null && responsesList[1].Count > 0)
            {
                // Found some items to insert.
                List<Item> itemsAdd = dataAccess.GetItemsBasedOnIdList(resultIdLists[1], 0, excludedItemTypes, false, true).ToList();

                // Filter on mail type.
                if (!String.IsNullOrEmpty(emailSendOrReceive))
                {
                    // We will remove non-matching types.
                    List<Item> filteredItems = new List<Item>(itemsAdd.Count);

                    foreach (Item item in itemsAdd)
                    {
                        // Check item type and specifier.
                        if (item.IsEmail)
                        {
                            // CurrentValue is upper-cased but the specifier is not, so the caller
                            // must pass it in upper case to get a match.
                            if (item.CurrentValue.ToUpperInvariant().Contains("[" + emailSendOrReceive + ":"))
                            {
                                // Verify presence of keyword in request if there are relevant keywords
                                if (relevantKeywords != null && relevantKeywords.Count > 0)
                                {
                                    foreach (string keyword in relevantKeywords)
                                    {
                                        // Keywords are matched against upper-cased KeyWords text,
                                        // so they only match if they are already upper case. The
                                        // loop stops at the first hit, so an item is kept once.
                                        if (item.KeyWords.ToUpperInvariant().Contains(keyword))
                                        {
                                            // This is an item to keep.
                                            filteredItems.Add(item);
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    filteredItems.Add(item);
                                }
                            }
                        }
                    }

                    // With a specifier set, every non-email item and every email without the
                    // specifier is dropped before ranking.
                    itemsAdd = filteredItems;
                }

                // The ranking follows the score list's order, and each pair's score must be
                // non-null.
                List<InfoObjectSearchCompareResult> itemSearchResultsOrder = GlobalFormOperations.SortItemsBySearchItemScore(itemsAdd, responsesList[1]);                
                itemsFoundItemsListControl.ShowSearchResultItems(itemSearchResultsOrder, searchText, true, true, getTopNInstancesOfItems);
            }
            else
            {
                // Did not find any items.
                // Clear the item results.  
                if (itemsFoundItemsListControl != null)
                {
                    // Don't clear if the topics were sent in and are not null, and there is a selection in the topic tree.
                    if (itemsFoundItemsListControl != null &&
                        (topicsFoundTopicControl == null ||
                        (topicsFoundTopicControl != null && topicsFoundTopicControl.GetTreeViewTopics().SelectedNode == null)))
                    {
                        itemsFoundItemsListControl.ClearList(true);
                        itemsFoundItemsListControl.SearchedText = searchText;
                    }
                }
            }
        }

        /// <summary>
        /// Perform a pass that reduces to those that have either basic count 1 score or
        /// those that contain a phrasing from the Q.  Preserves prior ordering for results
        /// above the ordering value of the above mentioned qualifier.
        /// </summary>
        /// <param name="searchResultItems"></param>
        /// <param name="relevantKeywords"></param>
        /// <param name="emailReceivedOrSentSpecifier"></param>
        /// <returns></returns>
        public static List<InfoObjectSearchCompareResult> AdjustItemPositionBasedOnRelevantKeywords(List<InfoObjectSearchCompareResult> searchResultItems, ICollection<string> relevantKeywords, string emailReceivedOrSentSpecifier)
        {
            // Matched results keep their original relative order and go first. Everything
            // unmatched follows in its original order as well.
            List<InfoObjectSearchCompareResult> results = new List<InfoObjectSearchCompareResult>(searchResultItems.Count);
            List<InfoObjectSearchCompareResult> stragglers = new List<InfoObjectSearchCompareResult>(searchResultItems.Count);

            string emailSpecifier = null;

            if (!String.IsNullOrEmpty(emailReceivedOrSentSpecifier))
            {
                // Only "S" or "R" produce a specifier. Any other non-empty value is treated as if
                // no specifier had been given.
                if (emailReceivedOrSentSpecifier == "S" || emailReceivedOrSentSpecifier == "R")
                {
                    // This value should be valid.
                    emailSpecifier = "[" + emailReceivedOrSentSpecifier + ":";
                }
            }

            bool addedResult;

            foreach (InfoObjectSearchCompareResult searchResult in searchResultItems)
            {
                addedResult = false;

                // A null keyword collection is treated as empty, so only the email-specifier pass
                // below can move a result forward.
                foreach (string keyword in relevantKeywords ?? Enumerable.Empty<string>())
                {
                    if (addedResult)
                    {
                        break;
                    }
                    if (String.IsNullOrEmpty(emailSpecifier))
                    {
                        // Keywords are compared with upper-cased text, so only upper-case keywords
                        // can match. A result containing several keywords is added only once.
                        if (searchResult.ResultInfoObject.KeyWords.ToUpperInvariant().Contains(keyword))
                        {
                            // This keyword is within this result.
                            results.Add(searchResult);
                            addedResult = true;
                        }
                    }
                    else
                    {
                        if (searchResult.ResultInfoObject.IsEmail)
                        {
                            // Assemble the email first and last names and look to stipulate another match to adjust priority as necessary.
                            string[] fullnames = searchResult.ResultInfoObject.KeyWords.ToUpperInvariant().Split(new char[] { ',', ';' });
                            
                            if (fullnames != null && fullnames.Length > 0)
                            {
                                // One comparer is reused for every name. Clear is called before
                                // each pair so no earlier values carry over.
                                CommonAnalytics.Compare.CompareReferenceSetAttributeValueString testCompare = new CommonAnalytics.Compare.CompareReferenceSetAttributeValueString(true);

                                GenericStringCompareResult pssc = null;

                                foreach(string tempName in fullnames)
                                {
                                    // Do a simple string matching phase on this.
                                    testCompare.Clear();

                                    testCompare.Source.StartOrPreviousValue = tempName;
                                    testCompare.Target.StartOrPreviousValue = keyword;

                                    pssc = CommonAnalytics.Compare.RalvotroStringComparer.GetGenericStringSimilarity(testCompare, null);

                                    // A name counts as a match when its similarity is at least
                                    // 0.73, or when the keyword appears anywhere in the full
                                    // upper-cased KeyWords text.
                                    if (pssc.Similarity >= 0.73 
                                        || searchResult.ResultInfoObject.KeyWords.ToUpperInvariant().Contains(keyword))
                                    {
                                        // This keyword is within this result.
                                        if (searchResult.ResultInfoObject.CurrentValue.ToUpperInvariant().Contains(emailSpecifier))
                                        {
                                            // This is an outgoing email, and contains name keywords from the search.
                                            results.Add(searchResult);
                                            addedResult = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // No split entries.
                                if (searchResult.ResultInfoObject.KeyWords.ToUpperInvariant().Contains(keyword))
                                {
                                    // This keyword is within this result.
                                    if (searchResult.ResultInfoObject.CurrentValue.ToUpperInvariant().Contains(emailSpecifier))
                                    {
                                        // This is an outgoing email, and contains name keywords from the search.
                                        results.Add(searchResult);
                                        addedResult = true;
                                    }
                                }
                            }                            
                        }
                    }
                }

                if (!String.IsNullOrEmpty(emailSpecifier))
                {
                    // Without keywords, any email that carries the specifier is moved forward on
                    // that basis alone.
                    if (relevantKeywords == null || relevantKeywords.Count == 0)
                    {
                        if (searchResult.ResultInfoObject.IsEmail)
                        {
                            if (searchResult.ResultInfoObject.CurrentValue.ToUpperInvariant().Contains(emailSpecifier))
                            {
                                results.Add(searchResult);
                                addedResult = true;
                            }
                        }
                    }
                }

                // A result that matched nothing keeps its place by joining the stragglers appended
                // after all matches.
                if (!addedResult)
                {
                    stragglers.Add(searchResult);
                }
            }

            foreach (InfoObjectSearchCompareResult straggler in stragglers)
            {
                results.Add(straggler);
            }

            return results;
        }

        /// <summary>
        /// Sorts the items in the resulting collection by using the proper positions in the ranked cluster list.
        /// </summary>
        /// <param name="items"></param>
        /// <param name="clusterItemsList"></param>
        /// <returns></returns>
        public static List<InfoObjectSearchCompareResult> SortItemsBySearchClusterPosition(List<Item> items, ICollection<ClusterItemGenericEvaluation> clusterItemsList)
        {
            // ToDictionary throws if two items share an InfoObjectId, so the items passed in must
            // have distinct ids.
            Dictionary<uint, Item> itemDict = items.ToDictionary(i => i.InfoObjectId);
            List<InfoObjectSearchCompareResult> results = new List<InfoObjectSearchCompareResult>(items.Count());

            Item itemGot = null;
            foreach (ClusterItemGenericEvaluation clusterItem in clusterItemsList)
            {
                if (clusterItem.InstanceIdsOfTextualValue != null)
                {
                    List<Item> instancesOfItem = new List<Item>(clusterItem.InstanceIdsOfTextualValue.Count);
                    foreach (uint id in clusterItem.InstanceIdsOfTextualValue)
                    {
                        // TryGetValue sets itemGot to null on a miss. Ids that were not fetched,
                        // or were filtered out by type, are skipped without error.
                        itemDict.TryGetValue(id, out itemGot);

                        if (itemGot != null)
                        {
                            instancesOfItem.Add(itemGot);
                        }
                    }
                    // Cluster order sets the ranking. Within one cluster, instances are ordered
                    // newest-modified first.
                    instancesOfItem.Sort(new ItemsSorterByModifiedDateDesc());
                    foreach (Item item in instancesOfItem)
                    {
                        // Every instance takes the similarity of its cluster, so all items from
                        // one cluster share a score.
                        results.Add(new InfoObjectSearchCompareResult(item, clusterItem.CompareResult.Similarity));
                    }
                }
            }

            return results;
        }

        private static List<InfoObjectSearchCompareResult> SortItemsBySearchItemScore(List<Item> items, List<KeyValuePair<uint, double?>> itemSearchResults)
        {
            List<InfoObjectSearchCompareResult> results = new List<InfoObjectSearchCompareResult>(items.Count());
            Dictionary<uint, Item> itemDict = items.ToDictionary(i => i.InfoObjectId);

            Item itemGot = null;

            foreach (KeyValuePair<uint, double?> pairResult in itemSearchResults)
            {
                // Score pairs with no matching fetched item are skipped, so the result can be
                // shorter than the score list.
                itemDict.TryGetValue(pairResult.Key, out itemGot);

                if (itemGot != null)
                {
                    // Value.Value throws when a score is null. Every pair that matches an item
                    // must therefore carry a score.
                    results.Add(new InfoObjectSearchCompareResult(itemGot, pairResult.Value.Value));
                }
            }

            return results;
        }

        public static List<InfoObjectSearchCompareResult> SortObjectsBySearchItemScore(List<InfoObjectRalvotro> infoObjects, ICollection<ClusterItemGenericEvaluation> itemSearchCluster, IDataAccess dataAccess)
        {
            List<InfoObjectSearchCompareResult> results = new List<InfoObjectSearchCompareResult>(infoObjects.Count());
            // ToDictionary rejects duplicate ids before the try block below is reached, so that
            // catch does not cover this line.
            Dictionary<uint, InfoObjectRalvotro> objDict = infoObjects.ToDictionary(i => i.InfoObjectId);

            List<ClusterItemGenericEvaluation> itemSearchClusterDesc = itemSearchCluster.ToList();
            // The clusters are sorted by the comparer with its -1 and false arguments before
            // ranking. This sorts a copy, so the caller's collection keeps its order.
            itemSearchClusterDesc.Sort(new CommonTypes.SortingAndCompare.ClusterItemEvalsSortComputerScan(-1, false));

            InfoObjectRalvotro itemGot = null;
            foreach (ClusterItemGenericEvaluation clusterItem in itemSearchClusterDesc)
            {
                foreach (uint instanceID in clusterItem.InstanceIdsOfTextualValue)
                {
                    try
                    {
                        objDict.TryGetValue(instanceID, out itemGot);

                        if (itemGot != null)
                        {
                            results.Add(new InfoObjectSearchCompareResult(itemGot, clusterItem.CompareResult.Similarity));
                        }
                    }
                    catch (InvalidOperationException)
                    {
                        // Exception may have been due to a duplicate ID, which should never happen, but if so we don't want to hang.
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// This method removes an instance id of an item if it shows up more than once the the looked-up items.
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public static List<uint> DedupeIdList(List<uint> ids)
        {
            List<uint> newList = new List<uint>(ids.Count);

            // This sorts the caller's list in place, so the caller loses its ranked order. The
            // result comes back in ascending id order, for example [5, 3, 5] gives [3, 5].
            ids.Sort();

            // Temporarily 1999999999.
            uint checkAgainst = 1999999999;

            foreach (uint id in ids)
            {
                if (id != checkAgainst)
                {
                    newList.Add(id);
                }

                checkAgainst = id;
            }

            return newList;
        }

        /// <summary>
        /// This method just takes the response collection of key value pair lists, which has items in position [0] that are topics, and [1] that are items, intersects them
        /// without losing the position of the keys that are common between the lists, and then does the same for intersecting the count values.
        /// </summary>
        /// <param name="multiQueryRespSet"></param>
        /// <returns></returns>
        public static List<List<KeyValuePair<uint, double?>>> IntersectAndMergeMultiQueryTopicItemResponsesSet(List<SearchResultGeneric> multiQueryRespSet)
        {
            List<List<KeyValuePair<uint, double?>>> mergedIntersectedResponses = new List<List<KeyValuePair<uint, double?>>>(2);

            int topicResponseIndex = 0;
            int itemResponseIndex = 1;

            Dictionary<uint, double?> topicResponseDict = new Dictionary<uint, double?>(GlobalFormOperations.TopNItemInstanceLimit);
            Dictionary<uint, double?> itemResponseDict = new Dictionary<uint, double?>(GlobalFormOperations.TopNItemInstanceLimit);

            double? itemGot;
            if (multiQueryRespSet != null && multiQueryRespSet.Count > 0)
            {
                // Entries are read in pairs, topics at even indexes and items at the following odd
                // index. An odd count makes the last topic entry's partner index out of range.
                for (int i = 0; i < multiQueryRespSet.Count; i += 2)
                {
                    topicResponseIndex = i;
                    itemResponseIndex = i + 1;

                    // Add all consolidating results from the lists in the collection.
                    // (This method returns either TopicLongIdList or ItemLongIdList)
                    if (multiQueryRespSet[topicResponseIndex].ResultItems != null)
                    {
                        foreach (ClusterItemGenericEvaluation evalTopic in multiQueryRespSet[topicResponseIndex].ResultItems)
                        {
                            // Every instance id of a cluster gets that cluster's full similarity,
                            // so an id shared by two clusters of one query is counted twice.
                            foreach (uint id in evalTopic.InstanceIdsOfTextualValue)
                            {
                                itemGot = null;

                                if (topicResponseDict.TryGetValue(id, out itemGot))
                                {
                                    // The key is there, therefore, update the value by summation with the current value corresponding to the key.
                                    topicResponseDict[id] = itemGot + evalTopic.CompareResult.Similarity;
                                }
                                else
                                {
                                    // The key is not there.  Create the value corresponding to the key.
                                    topicResponseDict.Add(id, evalTopic.CompareResult.Similarity);
                                }
                            }
                        }
                    }                    

                    if (multiQueryRespSet[itemResponseIndex].ResultItems != null)
                    {
                        foreach (ClusterItemGenericEvaluation evalItem in multiQueryRespSet[itemResponseIndex].ResultItems)
                        {
                            foreach (uint id in evalItem.InstanceIdsOfTextualValue)
                            {
                                itemGot = null;

                                if (itemResponseDict.TryGetValue(id, out itemGot))
                                {
                                    // The key is there, therefore, update the value by summation with the current value corresponding to the key.
                                    itemResponseDict[id] = itemGot + evalItem.CompareResult.Similarity;
                                }
                                else
                                {
                                    // The key is not there.  Create the value corresponding to the key.
                                    itemResponseDict.Add(id, evalItem.CompareResult.Similarity);
                                }
                            }
                        }
                    }
                }
            }

            // Regenerate to the resulting lists.
            List<KeyValuePair<uint, double?>> mergedTopics = new List<KeyValuePair<uint, double?>>(topicResponseDict.Count);
            List<KeyValuePair<uint, double?>> mergedItems = new List<KeyValuePair<uint, double?>>(itemResponseDict.Count);

            foreach (KeyValuePair<uint, double?> item in topicResponseDict)
            {
                mergedTopics.Add(item);
            }

            foreach (KeyValuePair<uint, double?> item in itemResponseDict)
            {
                mergedItems.Add(item);
            }

            // Conclude by sorting the results by count score descending.
            if (mergedTopics.Count > 0)
            {
                // The dictionary's order is not relied on. The final order comes only from this
                // descending score sort.
                mergedTopics.Sort(new SortKvpByDoubleDesc());
            }
            if (mergedItems.Count > 0)
            {
                mergedItems.Sort(new SortKvpByDoubleDesc());
            }

            // The output keeps the usual layout: index 0 for topics, index 1 for items.
            mergedIntersectedResponses.Add(mergedTopics);
            mergedIntersectedResponses.Add(mergedItems);

            return mergedIntersectedResponses;
        }

        private static List<List<uint>> GetLongKeyIdsFromKeyValuePairCollections(List<List<KeyValuePair<uint, double?>>> kvpLists)
        {
            List<List<uint>> ids = new List<List<uint>>(2);
            List<uint> topicIds = new List<uint>(kvpLists[0].Count);
            List<uint> itemIds = new List<uint>(kvpLists[1].Count);

            foreach (KeyValuePair<uint, double?> kvp in kvpLists[0])
            {
                topicIds.Add(kvp.Key);
            }
            foreach (KeyValuePair<uint, double?> kvp in kvpLists[1])
            {
                itemIds.Add(kvp.Key);
            }

            ids.Add(topicIds);
            ids.Add(itemIds);

            return ids;
        }

        #endregion

        #region "Rename objects based on common name."

        /// <summary>
        /// Performs a rename batch of the infoobjects to share a common name and to share a common file extension (which may be "null" to indicate
        /// no extension will be placed.)  If the common name is null, the current name of each object will be used and can be modified by the
        /// prefix and/or suffix passed in are not null.  It handles filtering for those with a likely incorrect extension that were inserted
        /// without providing such information, and validates whether or not the object exists before attempting the rename operation.
        /// </summary>
        /// <param name="commonName"></param>
        /// <param name="preserveExtension"></param>
        /// <param name="commonExtension"></param>
        /// <returns></returns>
        public static RenameFileGroupResult RenameFilesToCommonName(ICollection<InfoObjectRalvotro> objectsToRename, string commonName, bool preserveExtension, string commonExtension, IDataAccess dataAccess,
            ProgressOfProcess progress, string prefix, string suffix)
        {
            RenameFileGroupResult result = new RenameFileGroupResult();
            result.Succeeded = true;
            string parentDir = null;

            // Check that at least one such variable is set before proceeding.
            if (!String.IsNullOrEmpty(commonName) || !String.IsNullOrEmpty(prefix) ||
                !String.IsNullOrEmpty(suffix) || !String.IsNullOrEmpty(commonExtension))
            {
                // BeginBatchFileRename is only called when there is something to do, and it always
                // pairs with EndBatchFileRename below, even when the object list is empty.
                dataAccess.BeginBatchFileRename();

                // Remove the disallowed file name characters from these strings.
                commonName = StringTransformation.RemoveUnallowedFileNameCharacters(commonName);
                commonExtension = StringTransformation.RemoveUnallowedFileNameCharacters(commonExtension);
                prefix = StringTransformation.RemoveUnallowedFileNameCharacters(prefix);
                suffix = StringTransformation.RemoveUnallowedFileNameCharacters(suffix);

                if (objectsToRename != null && objectsToRename.Count > 0)
                {
                    // Signal that batch processing shouldn't update the directory this time.
                    dataAccess.PauseScanProcessing();

                    // Depending on whether or not a common name is specified, some automatic instance incrementing
                    // may be performed.
                    int instanceCounter = 1;
                    
                    List<InfoObjectRalvotro> objs = objectsToRename.ToList();

                    // Get the existing group of files in this directory.
                    parentDir = FileOperationsCommon.GetParentDirFromPathLongPath(objs[0].FilePath);
                    string[] existingFilesInCurDir = Directory.GetFiles(parentDir, "*.*");
                    
                    // Analysis of current max instance count.
                    bool checkedAnyNameModification = false;
                    if (!String.IsNullOrEmpty(commonName))
                    {
                        // We need to consider the disk here.
                        string existingFileName;
                        foreach (string existingFilePath in existingFilesInCurDir)
                        {
                            existingFileName = StringParsing.ParseLastElementNameFromFileOrContextPath(existingFilePath);

                            if (!checkedAnyNameModification)
                            {
                                // Every existing file whose name contains the common name,
                                // ignoring case, is checked for a trailing number. The counter
                                // starts one past the largest one found. For example, an existing
                                // "Report_0000004.docx" makes the first new name end in 0000005.
                                if (existingFileName.ToUpperInvariant().Contains(commonName.ToUpperInvariant()))
                                {
                                    // We modified the name of an existing file on the system, either by disambiguation of the future renaming operation or by auto-instancing to distinguish renamed files from the same parent directory.
                                    // Append a number to distinguish the names from each other.
                                    string numAppendText = StringParsing.ParseAppendedNumericFromFileName(existingFileName);
                                    int numAppend = -1;
                                    if (Int32.TryParse(numAppendText, out numAppend))
                                    {
                                        if (instanceCounter <= numAppend)
                                        {
                                            // This indicates that the current value is higher or equal to the max instances on the file system, so we increment to one over the max.
                                            instanceCounter = numAppend + 1;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Perform the processing here, append a number or other designation to certain rectified items.
                    string newTitle;
                    string instanceNum;
                    UpdateInfoObjectResult uioResult;

                    // Progress bar:
                    progress.AddSteps(objs.Count);

                    foreach (InfoObjectRalvotro iAobj in objs)
                    {
                        // Clear the new title.
                        newTitle = null;

                        // Get the extension.
                        string fileExtensionLocal = iAobj.FileExtension.ToLowerInvariant();

                        // Seven digits is the padding width. Once the counter reaches 10000000 it
                        // no longer fits, so the batch stops with an exception after scanning is
                        // resumed.
                        if (instanceCounter.ToString().Length > 7)
                        {
                            dataAccess.ResumeScanProcessing();
                            throw new Exception("File instance numeric overflow.");
                        }

                        // Generate the instance number.
                        instanceNum = GeneratePaddedNumString(instanceCounter, 7);

                        // Alter the newname according to the rename specification.
                        if (!String.IsNullOrEmpty(commonName))
                        {
                            // A common name replaces the whole title, for example
                            // "Report_0000005". Prefix and suffix are only used when no common
                            // name is given.
                            newTitle = commonName + "_" + instanceNum;
                        }
                        else
                        {
                            // When auto rename, the current name will have to be historically junctioned and the prefix/suffix updated accordingly.
                            string cvWithoutExtension = StringNormalization.RemoveFileExtension(iAobj.CurrentValue);

                            if (!String.IsNullOrEmpty(prefix))
                            {
                                cvWithoutExtension = prefix + "_" + cvWithoutExtension;
                            }
                            if (!String.IsNullOrEmpty(suffix))
                            {
                                cvWithoutExtension = cvWithoutExtension + "_" + suffix;
                            }
                            newTitle = cvWithoutExtension;
                        }
                        // Check whether or not to revert to the extension in the info object, rather than the specified one in the extension parameter.
                        if (!preserveExtension && !String.IsNullOrEmpty(commonExtension))
                        {
                            newTitle = newTitle + "." + commonExtension;
                        }
                        else
                        {
                            // Preserve the current extension.
                            newTitle = newTitle + "." + fileExtensionLocal;
                        }
                        
                        try
                        {
                            // CurrentValue is set before the update is sent. A failed update
                            // leaves the object carrying the new title in memory.
                            iAobj.CurrentValue = newTitle;

                            // Send the update including the new current value, but do not update the directory in the table.
                            uioResult = dataAccess.UpdateInfoObject(iAobj, ToDoDeadlineTypes.None, true, false, false, true);

                            if (uioResult.Success)
                            {
                                result.ObjectsChanged.Add(iAobj);
                                // The counter only advances on success, so a failed rename does
                                // not use up an instance number.
                                instanceCounter++;
                            }
                            else
                            {                                
                                result.ObjectsFailed.Add(iAobj);
                                result.Succeeded = false;
                                // Only the not-successful path sets Message. Exception failures
                                // below mark the result failed but leave Message unset.
                                result.Message = "One or more files could not be renamed, likely due to another file with the same name already existing in the directory.";
                            }

                            // Progress increment.
                            progress.AddStepsComplete(1);
                        }
                        catch (FileNotFoundException)
                        {
                            // Can't rename it, so it doesn't exist (strongly suspected just logical out of date, if not likely very out of date already.)
                            result.Succeeded = false;
                            result.ObjectsFailed.Add(iAobj);

                            // Progress increment.
                            progress.AddStepsComplete(1);
                        }
                        catch (UnauthorizedAccessException)
                        {
                            // Can't rename it, so it doesn't exist (strongly suspected just logical out of date, if not likely very out of date already.)
                            result.Succeeded = false;
                            result.ObjectsFailed.Add(iAobj);

                            // Progress increment.
                            progress.AddStepsComplete(1);
                        }
                        catch (Exception)
                        {
                            dataAccess.ResumeScanProcessing();
                            dataAccess.EndBatchFileRename();
                            throw;
                        }
                    }

                    // Restart the refresh timer.
                    dataAccess.ResumeScanProcessing();
                }

                dataAccess.EndBatchFileRename();
            }
            else
            {
                // No command specified, so no action to perform.
            }                       

            return result;
        }

        // Generates a padded number string based on the number of digits specified in the parameter.
        // Returns null if the string does not have enough digits to pad to the specified number.
        public static string GeneratePaddedNumString(int numToGenerate, int numDigitsToPad)
        {
            string prefinal = numToGenerate.ToString();

            // A number with more digits than requested returns null rather than being cut. For
            // example, 42 with 7 digits gives "0000042", and 12345678 with 7 gives null.
            if (numDigitsToPad < prefinal.Length)
            {
                // Can't do it, lost digits to parameter digit length.
                return null;
            }
            else
            {
                int numPaddingDigits = numDigitsToPad - prefinal.Length;

                StringBuilder sb = new StringBuilder(numDigitsToPad);

                for (int i = 0; i < numPaddingDigits; i++)
                {
                    sb.Append("0");
                }

                return sb.ToString() + prefinal;
            }
        }

        #endregion

        /// <summary>
        /// Under Mono a text box on a menu gets no MouseEnter (its host does not pass on the box's own; the handlers focus
        /// the box for typing there) and never sees Return (the open menu takes the key, closes itself as for a clicked item,
        /// which resets the box, then raises the box's Click): the menu stays open and the box gets both as .NET raises them.
        /// </summary>
        public static void RouteMenuTextBoxInput(ToolStripDropDown menu, ToolStripItemCollection items)
        {
            foreach (ToolStripItem item in items)
            {
                ToolStripTextBox box = item as ToolStripTextBox;
                if (box != null && RunningOnMono)
                {
                    box.TextBox.MouseEnter += (sender, e) => typeof(ToolStripItem).GetMethod("OnMouseEnter", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(box, new object[] { e });
                    // The box's own click only: a box that a refused name leaves focused in its closed sub-menu kept the menu open for the next
                    // item's click by Return, which took the menu's keyboard hold (no key or outside click closed it)
                    menu.Closing += (sender, e) => e.Cancel |= e.CloseReason == ToolStripDropDownCloseReason.ItemClicked && box.Focused && box.Visible;
                    // Mono leaves the focus in the box of the closed menu: a key it reads as Alt+key (WM_SYSCHAR) then reaches
                    // ToolStripManager.ProcessMenuKey, which casts the box's top window (the menu) to Form; it goes back where the menu was opened
                    Control openedOn = null;
                    menu.Opened += (sender, e) => openedOn = ((ContextMenuStrip)menu).SourceControl;
                    menu.Closed += (sender, e) => { if (box.Focused && openedOn != null) openedOn.Focus(); };
                    box.Click += (sender, e) =>
                    {
                        typeof(ToolStripControlHost).GetMethod("OnKeyDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(box, new object[] { new KeyEventArgs(Keys.Return) });
                        // The menu left open (a name refused, a topic made) lost its keyboard hold in that close: without it no key or outside
                        // click closes it; the box, which lost the focus too, gets it back for the next name (typing went nowhere)
                        if (menu.Visible) typeof(ToolStrip).GetProperty("KeyboardActive", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(menu, true);
                        if (menu.Visible) box.Focus();
                    };
                }
                else if (item is ToolStripDropDownItem)
                {
                    // Mono's outside click closes only the open sub-menu (it holds the keyboard, as a box's does once the pointer
                    // rests on its entry) and leaves the menu without the hold, so no key or outside click closed it: it closes too
                    ToolStripDropDown owner = (ToolStripDropDown)item.Owner;
                    if (RunningOnMono && ((ToolStripDropDownItem)item).HasDropDownItems) ((ToolStripDropDownItem)item).DropDown.Closed += (sender, e) => { if (e.CloseReason == ToolStripDropDownCloseReason.AppClicked && owner.Visible && !owner.Bounds.Contains(Control.MousePosition)) owner.Close(e.CloseReason); };
                    RouteMenuTextBoxInput(menu, ((ToolStripDropDownItem)item).DropDownItems);
                }
            }
        }

        /// <summary>
        /// Under Mono a ContextMenuStrip made with a container is not put in it, and a disposed menu item leaves the items of its
        /// drop-down, so the menus' text and combo boxes outlive the closed windows. Their finalizers, run as the process (or a
        /// test domain) ends, lay out a drop-down with GDI+ objects already finalized and throw, a fatal error. The boxes of the
        /// open windows' and the result panes' menus are taken off the finalizer's list before the shutdown closes them.
        /// </summary>
        public static void KeepMenuBoxesFromFinalizer()
        {
            if (!RunningOnMono) return;
            Func<Control, IEnumerable<Control>> allControls = null;
            allControls = c => new[] { c }.Concat(c.Controls.Cast<Control>().SelectMany(allControls));
            Func<ToolStripItemCollection, IEnumerable<ToolStripItem>> allItems = null;
            allItems = items => items.Cast<ToolStripItem>().SelectMany(i => new[] { i }.Concat(i is ToolStripDropDownItem ? allItems(((ToolStripDropDownItem)i).DropDownItems) : new ToolStripItem[0]));
            List<Control> controls = Application.OpenForms.Cast<Control>().Concat(FlingControlManager.FlingControlSources.OfType<Control>()).SelectMany(allControls).ToList();
            foreach (ToolStripControlHost host in controls.Select(c => c.ContextMenuStrip).Concat(controls.OfType<ToolStrip>()).Where(m => m != null).SelectMany(m => allItems(m.Items)).OfType<ToolStripControlHost>().ToList())
            {
                GC.SuppressFinalize(host);
            }
        }

        /// <summary>
        /// Mono's X11 driver honours neither WS_EX_NOACTIVATE nor ShowWithoutActivation: a window manager focuses each window
        /// it maps, which deactivates the main window and closes its open menu. Under Mono the form is made a captionless
        /// WS_POPUP, a window that no window manager takes.
        /// </summary>
        public static void KeepPopupFromWindowManager(CreateParams createParams)
        {
            if (RunningOnMono) createParams.Style = (createParams.Style | unchecked((int)0x80000000)) & ~0x00C00000;
        }

        /// <summary>
        /// Starts a Windows program by name (explorer.exe, winword.exe), which Mono cannot find (Win32Exception): under Mono
        /// the folder is handed to Process.Start as a file item is (the desktop's opener takes it where one is installed),
        /// and where nothing can be started the program says so and goes on.
        /// </summary>
        public static void StartWindowsProgram(System.Diagnostics.ProcessStartInfo startInfo, string folder)
        {
            try { System.Diagnostics.Process.Start(RunningOnMono && folder != null ? new System.Diagnostics.ProcessStartInfo(folder) : startInfo); }
            catch (System.ComponentModel.Win32Exception) { new UserMessage("Operation Cancelled!", "Ralvotro could not open " + (folder ?? startInfo.FileName) + ".", true, false); }
        }

        #region "Previewer display handling."

        /// <summary>
        /// Displays the information in the passed in preview hover object next to the specified control.
        /// </summary>
        /// <param name="referenceControl"></param>
        public static void ShowPreviewHover(Control referenceControl, InfoObjectRalvotro previewObject, Rectangle refControlBounds, int bufferY, IDataAccess dataAccess, bool isFromKeyPress)
        {
            int bufferX = 170;
            int Yadjust = -50;
            int posX = 0;

            // Only one of the two hover kinds is open at a time. Opening a preview closes any deep
            // search form first.
            if (ActiveDeepContentSearchForm != null)
            {
                ActiveDeepContentSearchForm.Close();
            }

            string previewFile = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) +
                @"\RalvotroData\PreviewPinned.akn";

            // If this file exists, the pinned flag is set to true. Nothing in this method sets it
            // back to false.
            if (File.Exists(previewFile))
            {
                PreviewHoverIsPinnedForKeydown = true;
            }

            // Only objects whose id is below 2000000000 get a preview form. Any other id leaves
            // the method without creating or changing a window, though the deep search form has
            // already been closed above.
            if (previewObject.InfoObjectId < 2000000000)
            {
                PreviewHoverForm pf = new PreviewHoverForm(previewObject, dataAccess, referenceControl);

                Point mp = GlobalMouseHandler.Instance.MousePosition;
                Rectangle screenBounds = Screen.GetBounds(referenceControl);

                bool atScreenTopForHoverToOpen = false;
                bool atScreenLeftForHoverToOpen = false;
                bool atScreenBottomForHoverToOpen = false;

                // First conditional checks whether cursor is high enough.
                if ((mp.Y + Yadjust - pf.Height) < screenBounds.Top)
                {
                    atScreenTopForHoverToOpen = true;
                }

                // Second conditional checks whether cursor is close enough to topic space.
                if ((mp.X - bufferX - pf.Width) < screenBounds.Left && screenBounds.Width > 1024)
                {
                    atScreenLeftForHoverToOpen = true;
                }

                // In case the document is opened in this manner on a different resolution.
                if (isFromKeyPress || GlobalsAkin.MainAppWindowIsMaximized)
                {
                    if (PreviewHoverPosition == null)
                    {
                        pf.NewLocation = new Point(refControlBounds.X, refControlBounds.Y);
                        pf.MovedAutomatic = true;
                    }
                    else
                    {
                        pf.NewLocation = (Point)PreviewHoverPosition;
                        pf.MovedAutomatic = true;
                    }

                    pf.Opacity = 1;
                    if (PreviewHoverSize != null)
                    {
                        pf.Size = (Size)PreviewHoverSize;
                    }
                    else
                    {
                        pf.Width = refControlBounds.Width;
                        pf.Height = refControlBounds.Height;
                    }
                    
                    pf.CloseTimer.Interval = 3000;

                    GlobalFormOperations.ActivePreviewHoverForm = pf;
                    GlobalFormOperations.ActivePreviewHoverOwner = referenceControl;

                    return;
                }

                // Default location to open is to left of area.
                if (!atScreenTopForHoverToOpen && !atScreenLeftForHoverToOpen)
                {
                    // On screens 1024 wide or less, posX stays 0 and the form opens at the left
                    // screen edge.
                    if (screenBounds.Width > 1024)
                        posX = mp.X - bufferX - pf.Width;

                    if (PreviewHoverPosition == null)
                    {
                        // Default placement puts the form left of and above the cursor. For
                        // example, mouse (1500, 800) and a 600x400 form give (1500-170-600,
                        // 800-50-400) = (730, 350).
                        pf.NewLocation = new Point(posX, mp.Y + Yadjust - pf.Height);
                        pf.MovedAutomatic = true;
                    }
                    else
                    {
                        // A saved position always wins over the computed one, so a user-placed
                        // hover reopens where it was left.
                        pf.NewLocation = (Point)PreviewHoverPosition;
                        pf.MovedAutomatic = true;
                    }

                    if (PreviewHoverSize != null)
                    {
                        pf.Size = (Size)PreviewHoverSize;
                    }

                    // The preview form is only recorded here, not shown. Displaying it is left to
                    // whoever reads ActivePreviewHoverForm.
                    GlobalFormOperations.ActivePreviewHoverForm = pf;
                    GlobalFormOperations.ActivePreviewHoverOwner = referenceControl;

                    return;
                }
                // Check if hover will be off the left of the screen.
                else if (atScreenLeftForHoverToOpen)
                {
                    // Use a Y offset if the hover is too near to the top of the screen.
                    int newY = mp.Y + Yadjust - pf.Height;
                    if (atScreenTopForHoverToOpen)
                    {
                        // When the cursor is also near the top, the form moves below the cursor,
                        // 50 pixels down, instead of above it.
                        newY = mp.Y + 50;
                    }

                    if (PreviewHoverPosition == null)
                    {
                        // Near the left edge, the form opens 170 pixels to the right of the
                        // cursor.
                        pf.NewLocation = new Point(mp.X + bufferX, newY);
                        pf.MovedAutomatic = true;
                    }
                    else
                    {
                        pf.NewLocation = (Point)PreviewHoverPosition;
                        pf.MovedAutomatic = true;
                    }

                    if (PreviewHoverSize != null)
                    {
                        pf.Size = (Size)PreviewHoverSize;
                    }

                    GlobalFormOperations.ActivePreviewHoverForm = pf;
                    GlobalFormOperations.ActivePreviewHoverOwner = referenceControl;

                    return;
                }

                // Only get here if hover is adjusted away from the edge of the screen.
                atScreenBottomForHoverToOpen = false;

                // First conditional tests if there is room for hover below.
                if (mp.Y + 50 > screenBounds.Bottom)
                {
                    atScreenBottomForHoverToOpen = true;
                }

                // Second conditional tests if there is room for hover to right.
                if ((mp.X - bufferX - pf.Width) < screenBounds.Left && screenBounds.Width > 1024)
                {
                    atScreenLeftForHoverToOpen = true;
                }

                // Default location for hover.
                // Below the cursor to the left if there is room.
                if (!atScreenBottomForHoverToOpen && !atScreenLeftForHoverToOpen)
                {
                    if (screenBounds.Width > 1024)
                        posX = mp.X - bufferX - pf.Width;

                    if (PreviewHoverPosition == null)
                    {
                        pf.NewLocation = new Point(posX, mp.Y + 50);
                        pf.MovedAutomatic = true;
                    }
                    else
                    {
                        pf.NewLocation = (Point)PreviewHoverPosition;
                        pf.MovedAutomatic = true;
                    }

                    if (PreviewHoverSize != null)
                    {
                        pf.Size = (Size)PreviewHoverSize;
                    }

                    GlobalFormOperations.ActivePreviewHoverForm = pf;
                    GlobalFormOperations.ActivePreviewHoverOwner = referenceControl;

                    return;
                }

                atScreenBottomForHoverToOpen = false;

                // When no placement fits, the form is disposed and no hover is recorded.
                pf.Dispose();
            }
        }

        /// <summary>
        /// Displays the information in the passed in preview hover object next to the specified control.
        /// </summary>
        /// <param name="referenceControl"></param>
        public static void ShowDeepSearchPreview(Control referenceControl, InfoObjectRalvotro previewObject, Rectangle refControlBounds, int bufferY, IDataAccess dataAccess, bool isFromKeyPress,
            string searchText, string hiddenSearchText)
        {
            try
            {
                int bufferX = 170;
                int Yadjust = -50;
                int posX = 0;

                // Close preview hover before showing "active, multiple" hovers.
                if (ActivePreviewHoverForm != null && !ActivePreviewHoverForm.IsDisposed)
                {
                    ActivePreviewHoverForm.Close();
                }

                if (ActiveDeepContentSearchForm != null)
                {
                    ActiveDeepContentSearchForm.Close();
                }                

                if (previewObject.InfoObjectId < 2000000000)
                {
                    // The deep search form is shown before it is placed. Later Location and Size
                    // changes move a visible window.
                    DeepDocumentSearchForm pf = new DeepDocumentSearchForm(previewObject, 20, true, searchText, dataAccess, hiddenSearchText);
                    pf.Show();
                    pf.WindowState = FormWindowState.Normal;

                    Point mp = GlobalMouseHandler.Instance.MousePosition;
                    Rectangle screenBounds = Screen.GetBounds(referenceControl);

                    bool atScreenTopForHoverToOpen = false;
                    bool atScreenLeftForHoverToOpen = false;
                    bool atScreenBottomForHoverToOpen = false;

                    // First conditional checks whether cursor is high enough.
                    if ((mp.Y + Yadjust - pf.Height) < screenBounds.Top)
                    {
                        atScreenTopForHoverToOpen = true;
                    }

                    // Second conditional checks whether cursor is close enough to topic space.
                    if ((mp.X - bufferX - pf.Width) < screenBounds.Left && screenBounds.Width > 1024)
                    {
                        atScreenLeftForHoverToOpen = true;
                    }

                    // In case the document is opened in this manner on a different resolution.
                    if (isFromKeyPress || GlobalsAkin.MainAppWindowIsMaximized)
                    {
                        // This follows the same placement rules as ShowPreviewHover, but sets
                        // Location directly because the form is already shown.
                        if (PreviewHoverPosition == null)
                        {
                            pf.MovedAutomatic = true;
                            pf.Location = new Point(refControlBounds.X, refControlBounds.Y);
                        }
                        else
                        {
                            pf.MovedAutomatic = true;
                            pf.Location = (Point)PreviewHoverPosition;
                        }

                        pf.Opacity = 1;
                        if (PreviewHoverSize != null)
                        {
                            pf.Size = (Size)PreviewHoverSize;
                        }
                        else
                        {
                            pf.Width = refControlBounds.Width;
                            pf.Height = refControlBounds.Height;
                        }

                        return;
                    }

                    // Default location to open is to left of area.
                    if (!atScreenTopForHoverToOpen && !atScreenLeftForHoverToOpen)
                    {
                        if (screenBounds.Width > 1024)
                            posX = mp.X - bufferX - pf.Width;

                        if (PreviewHoverPosition == null)
                        {
                            pf.MovedAutomatic = true;
                            pf.Location = new Point(posX, mp.Y + Yadjust - pf.Height);
                        }
                        else
                        {
                            pf.MovedAutomatic = true;
                            pf.Location = (Point)PreviewHoverPosition;
                        }

                        if (PreviewHoverSize != null)
                        {
                            pf.Size = (Size)PreviewHoverSize;
                        }

                        return;
                    }
                    // Check if hover will be off the left of the screen.
                    else if (atScreenLeftForHoverToOpen)
                    {
                        // Use a Y offset if the hover is too near to the top of the screen.
                        int newY = mp.Y + Yadjust - pf.Height;
                        if (atScreenTopForHoverToOpen)
                        {
                            newY = mp.Y + 50;
                        }

                        if (PreviewHoverPosition == null)
                        {
                            pf.MovedAutomatic = true;
                            pf.Location = new Point(mp.X + bufferX, newY);
                        }
                        else
                        {
                            pf.MovedAutomatic = true;
                            pf.Location = (Point)PreviewHoverPosition;
                        }

                        if (PreviewHoverSize != null)
                        {
                            pf.Size = (Size)PreviewHoverSize;
                        }

                        return;
                    }

                    // Only get here if hover is adjusted away from the edge of the screen.
                    atScreenBottomForHoverToOpen = false;

                    // First conditional tests if there is room for hover below.
                    if ((mp.Y + 50) > screenBounds.Bottom)
                    {
                        atScreenBottomForHoverToOpen = true;
                    }

                    // Second conditional tests if there is room for hover to right.
                    if ((mp.X - bufferX - pf.Width) < screenBounds.Left && screenBounds.Width > 1024)
                    {
                        atScreenLeftForHoverToOpen = true;
                    }

                    // Default location for hover.
                    // Below the cursor to the left if there is room.
                    if (!atScreenBottomForHoverToOpen && !atScreenLeftForHoverToOpen)
                    {
                        if (screenBounds.Width > 1024)
                            posX = mp.X - bufferX - pf.Width;

                        if (PreviewHoverPosition == null)
                        {
                            pf.MovedAutomatic = true;
                            pf.Location = new Point(posX, mp.Y + 50);
                        }
                        else
                        {
                            pf.MovedAutomatic = true;
                            pf.Location = (Point)PreviewHoverPosition;
                        }

                        if (PreviewHoverSize != null)
                        {
                            pf.Size = (Size)PreviewHoverSize;
                        }

                        return;
                    }

                    atScreenBottomForHoverToOpen = false;

                    // When no placement fits, the shown form is closed again.
                    pf.Close();
                }
            }
            catch (Exception)
            {
                // Show a transient window on the screen to say that the app-based 
                // display was out of focus, was already open, or required an existing
                // window to be closed to work.
                Point location = new Point(refControlBounds.X, refControlBounds.Y);

                Size size = new Size(400, 25);
                new MessageTransient("The item cannot be opened to extract text, because it is already open or in use.",
                    3000, location, size, Color.Yellow, Color.Black);
            }
        }

        public static bool PointIsWithinBounds(Point point, Rectangle bounds)
        {
            bool isWithinBounds = true;

            // Right and Bottom count as inside, unlike Rectangle.Contains, so a point on the far
            // edge still matches.
            if (point.X < bounds.Left || point.X > bounds.Right
                || point.Y < bounds.Top || point.Y > bounds.Bottom)
            {
                isWithinBounds = false;
            }

            return isWithinBounds;
        }

        #endregion

        #region "Static utility methods, and methods that require following an architectural change due to counter to intuition code duplication throughout related controls."

        public static InfoObjectRalvotro CreateNewToDoItemAndAddToDb(string itemName, InfoObjectRalvotro parentObject, ToDoDeadlineTypes deadlineType, IDataAccess dataAccess)
        {
            Item newItem = null;
            // An empty name creates nothing and returns null.
            if (!String.IsNullOrEmpty(itemName))
            {
                itemName = StringNormalization.NormalizeToTitleCaseLongString(itemName);

                string contextPathNewItem = itemName;
                if (parentObject != null)
                {
                    // The new item's context path nests under its parent's path with a backslash,
                    // for example "Projects\Call Supplier".
                    contextPathNewItem = parentObject.ContextPath + @"\" + itemName;
                }

                // Id 0 marks a new object. Its real id comes from AddInfoObject.
                newItem = new Item(0, itemName, "", "", InfoObjectTypes.ItemKeyPhrase);
                newItem.ContextPath = contextPathNewItem;
                newItem.IsFirstRelation = true;
                newItem.ToDoDeadline = CalendarFunctions.GetToDoDateFromDeadlineType(deadlineType);
                newItem.IsNote = true;
                newItem.IsToDo = true;
                newItem.IsTask = true;

                if (parentObject != null)
                {
                    // The relation records the parent's ContextRelationId, so the item hangs under
                    // the same context the parent was found in.
                    RelationMemberOfTopic relationParentTopic = new RelationMemberOfTopic(0, RelationTypes.CommonMemberOfTopicRelation, newItem, parentObject, contextPathNewItem, false, false, parentObject.ContextRelationId);

                    newItem.AddUniqueRelation(relationParentTopic);
                }

                dataAccess.AddInfoObject(newItem);
            }
            else
            {
                return null;
            }

            return newItem;
        }

        public static int GetImageIndexForTreeNode(InfoObjectRalvotro infoObject, bool isRoot)
        {
            return GetImageIndexForTreeNode(infoObject, isRoot, false);
        }

        public static int GetImageIndexForTreeNode(InfoObjectRalvotro infoObject, bool isRootNode, bool showGrayBarInPlaceOfFolder)
        {
            int imageId = 0;
            if (showGrayBarInPlaceOfFolder)
            {
                // 4 is only a starting value. Any later match below replaces it.
                imageId = 4;
            }

            // Later checks override earlier ones, so the last match wins: email over person over
            // organization over linked relation over item or topic kind.
            if (infoObject.IsItem && infoObject.IsTopic)
            {
                imageId = 20;
            }
            else if (infoObject.IsItem && !infoObject.IsTopic)
            {
                imageId = 8;
            }
            else if (isRootNode && infoObject.IsInversion)
            {
                imageId = 1;
            }

            if (!showGrayBarInPlaceOfFolder)
            {
                if (infoObject.IsLinkedRelation && !infoObject.IsItem)
                {
                    imageId = 22;
                }
                else if (infoObject.IsLinkedRelation)
                {
                    imageId = 24;
                }
            }

            if (infoObject.IsOrganization)
            {
                imageId = 17;
            }

            if (infoObject.IsPerson)
            {
                imageId = 11;
            }

            if (infoObject.IsEmail)
            {
                imageId = 15;
            }

            return imageId;
        }

        /// <summary>
        /// Adjusts keyword normalization for the object and updates it in the database.
        /// </summary>
        /// <param name="objectToUpdate"></param>
        /// <param name="keyWords"></param>
        /// <param name="dataAccess"></param>
        public static void UpdateKeyWordsForObject(InfoObjectRalvotro objectToUpdate, string keyWords, IDataAccess dataAccess)
        {
            // Keywords are normalized to title case before they are stored.
            keyWords = StringNormalization.NormalizeToTitleCaseLongString(keyWords);

            objectToUpdate.KeyWords = keyWords;

            // Force re-retrieval and update of the context relation if it is missing.
            if (String.IsNullOrEmpty(objectToUpdate.ContextPath) && String.IsNullOrEmpty(objectToUpdate.ContextPath))
            {
                // Cannot deduce context relationship id here, need to explicitly find it again.
                Relation rel = dataAccess.GetFirstRelationForObject(objectToUpdate.InfoObjectId, true);
                // The first relation found supplies the missing path and ids. A null relation here
                // would throw.
                objectToUpdate.ContextPath = rel.ContextPath;
                objectToUpdate.ContextRelationId = rel.RelationId;
                objectToUpdate.ParentContextRelationId = rel.ParentContextRelationId;

                if (objectToUpdate.Relations == null)
                {
                    objectToUpdate.Relations = new List<Relation>();
                }
                // The fetched relation is added only when the object has none, so existing
                // relations are never duplicated.
                if (objectToUpdate.Relations.Count == 0)
                {
                    objectToUpdate.Relations.Add(rel);
                }
            }

            // The update runs whether or not the context was refreshed.
            dataAccess.UpdateInfoObject(objectToUpdate, ToDoDeadlineTypes.None, false, false, true, true);           
        }

        public static InfoObjectRalvotro GetSummaryItemsTopicForSelectedTopicAndItem(TopicControl topicControl, IDataAccess dataAccess, Item selectedItem)
        {
            TreeView treeViewTopics = topicControl.GetTreeViewTopics();

            if (treeViewTopics.SelectedNode != null)
            {
                InfoObjectRalvotro selectedTopic = (InfoObjectRalvotro)treeViewTopics.SelectedNode.Tag;

                // If the selected item is also the subject of the treeview selection, and it has a parent, use that as the highlighted topic.
                if (selectedItem.IsTopic)
                {
                    // When the selected item is the selected topic itself, the selection moves to
                    // its parent. The tree's visible selection changes as a side effect.
                    if (selectedTopic.InfoObjectId == selectedItem.InfoObjectId)
                    {
                        if (treeViewTopics.SelectedNode.Parent != null)
                        {
                            treeViewTopics.SelectedNode = treeViewTopics.SelectedNode.Parent;
                            selectedTopic = (InfoObjectRalvotro)treeViewTopics.SelectedNode.Tag;
                        }
                    }
                }

                // Find or create a summary items area below the object.
                if (treeViewTopics.SelectedNode.Nodes.Count > 0)
                {
                    // Only the first child is checked for an existing summary node. A summary node
                    // in any other position leads to a new one being created.
                    if (treeViewTopics.SelectedNode.Nodes[0].Text == GlobalFormOperations.SummaryItemsTopicName)
                    {
                        return (InfoObjectRalvotro)treeViewTopics.SelectedNode.Nodes[0].Tag;
                    }
                    else
                    {
                        InfoObjectRalvotro newSummaryTopic = CreateNewSummaryItemsTopic(selectedTopic, dataAccess);
                        AddSummaryItemsNodeToTreeNode(treeViewTopics.SelectedNode, newSummaryTopic);
                        return newSummaryTopic;
                    }
                }
                else
                {
                    // Just add a node.
                    InfoObjectRalvotro newSummaryTopic = CreateNewSummaryItemsTopic(selectedTopic, dataAccess);
                    AddSummaryItemsNodeToTreeNode(treeViewTopics.SelectedNode, newSummaryTopic);
                    return newSummaryTopic;
                }
            }

            return null;
        }

        private static void AddSummaryItemsNodeToTreeNode(TreeNode node, InfoObjectRalvotro summaryItemsTopic)
        {
            // The node's text and name are taken from the topic's value, and the summary topic is
            // always created with SummaryItemsTopicName, so the first-child check above can find
            // it.
            TreeNode newNode = new TreeNode(summaryItemsTopic.CurrentValue);
            newNode.Name = summaryItemsTopic.CurrentValue;
            newNode.Tag = summaryItemsTopic;
            newNode.ImageIndex = 9;

            // Insert as first topic.
            if (node.Nodes.Count == 0)
            {
                node.Nodes.Add(newNode);
            }
            else
            {
                // Existing children are removed and added again behind the new node so that it
                // becomes the first child. Placeholder nodes are dropped along the way.
                List<TreeNode> selNodes = new List<TreeNode>();
                foreach (TreeNode nodeT in node.Nodes)
                {
                    if (nodeT.Text != GlobalFormOperations.PlaceHoderText)
                    {
                        selNodes.Add(nodeT);
                    }
                }

                node.Nodes.Clear();
                node.Nodes.Add(newNode);
                foreach (TreeNode nodeT in selNodes)
                {
                    node.Nodes.Add(nodeT);
                }
            }           

            if (!node.IsExpanded)
            {
                // The node is expanded so the new summary node is visible at once.
                node.Expand();
            }
        }

        private static InfoObjectRalvotro CreateNewSummaryItemsTopic(InfoObjectRalvotro selectedTopic, IDataAccess dataAccess)
        {
            // The path uses the literal "Summary Items", which must stay equal to
            // SummaryItemsTopicName for the path and the display name to agree.
            string newPath = selectedTopic.ContextPath + @"\" + "Summary Items";
            InfoObjectRalvotro newTopic = new InfoObjectRalvotro(0, GlobalFormOperations.SummaryItemsTopicName, String.Empty, String.Empty, newPath, InfoObjectTypes.Topic);

            // Insert rel to selected node topic with context path specified.
            RelationMemberOfTopic relTopicToSelectedTopic = new RelationMemberOfTopic(0, RelationTypes.CommonMemberOfTopicRelation, newTopic, selectedTopic, newPath, false, true, selectedTopic.ContextRelationId);
            // The new topic's first relation points to the selected topic, and the object returned
            // by AddInfoObject replaces the local one so the stored id is used.
            relTopicToSelectedTopic.IsFirstRelation = true;
            newTopic.Relations.Add(relTopicToSelectedTopic);
            newTopic = dataAccess.AddInfoObject(newTopic).InfoObject;

            return newTopic;
        }

        #endregion

        #region "Topic path splitting utility."

        public static bool ContextPathContainsAnyContextsFromList(string contextPath, ICollection<string> contextsThatMayBeContained)
        {
            bool containsAny = false;

            foreach (string item in contextsThatMayBeContained)
            {
                // This is a plain substring test, so "Car" also matches a path segment such as
                // "Cart".
                if (contextPath.Contains(item))
                {
                    containsAny = true;
                    break;
                }
            }
            return containsAny;
        }

        public static string NormalizeStringForSQLInsert(string propertyString)
        {
            // Quotes are doubled and the value is trimmed. For example, " O'Neil " becomes
            // "O''Neil".
            propertyString = propertyString.Replace("'", "''");
            propertyString = propertyString.Replace("\"", "\"\"");

            return propertyString.Trim();
        }

        /// <summary>
        /// Calculates the root level from the context path, where the backslashes
        /// are delimiters.  Presumes a fully qualified context path is given.
        /// </summary>
        /// <param name="contextPath"></param>
        /// <returns></returns>
        public static int GetLevelFromContextPathEnd(string contextPath)
        {
            char delim = '\\';

            string[] splitContextPathArray = contextPath.Split(delim);

            // The level is the number of backslashes. For example, "A\B\C" gives 2 and "A" gives
            // 0.
            int level = splitContextPathArray.Length - 1;

            return level;
        }

        /// <summary>
        /// Gets the last topic in a context path when given a tree that is normalized as an object context path.  
        /// Does not support forward slash or extra alphanumeric delimiters.
        /// </summary>
        /// <param name="contextPath"></param>
        /// <returns></returns>
        public static string GetLastTopicInTopicContextPath(string contextPath)
        {
            char delim = '\\';

            string[] splitContextPathArray = contextPath.Split(delim);

            // With no backslash, the whole path is returned. A trailing backslash returns an empty
            // string.
            return splitContextPathArray[splitContextPathArray.Length - 1];
        }

        public static ICollection<InfoObjectRalvotro> GetTopicsFromContextPath(string contextPath, string parentTopicName, int parentTopicLevel, bool ignoreTopicsPriorToParent)
        {
            List<InfoObjectRalvotro> topicsInPath = new List<InfoObjectRalvotro>(10);

            // Same early exit as the search loaders. An empty list is returned.
            if (!String.IsNullOrEmpty(GlobalFormOperations.StatCode_K))
            {
                string decpStat = GlobalsAkin.InvertString_K(GlobalFormOperations.StatCode_K);
                if (String.Compare(decpStat, "NOG" + ClassId, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // Stats do not match.
                    return topicsInPath;
                }
            }

            string delim = @"\";

            string pathChar = String.Empty;
            StringBuilder topicBuilder = new StringBuilder(25);
            StringBuilder contextBuilder = new StringBuilder(contextPath.Length);
            bool foundParentTopic = false;
            int level = 0;
            int numDelims = 0;
            for (int i = 0; i < contextPath.Length; i++)
            {
                pathChar = contextPath.Substring(i, 1);

                if (pathChar != delim)
                {
                    topicBuilder.Append(pathChar);
                }
                else
                {
                    if (numDelims > 0)
                    {
                        contextBuilder.Append(delim);
                    }
                    contextBuilder.Append(topicBuilder.ToString());

                    // Topic is at pathChar's position.
                    if (ignoreTopicsPriorToParent && foundParentTopic != false)
                    {
                        InfoObjectRalvotro topic = new InfoObjectRalvotro(0, topicBuilder.ToString(), String.Empty, String.Empty, contextBuilder.ToString(), InfoObjectTypes.Topic);
                        topicsInPath.Add(topic);
                    }
                    else if (topicBuilder.ToString() == parentTopicName 
                        && level == parentTopicLevel)
                    {
                        foundParentTopic = true;
                    }
                    else
                    {
                        if (!ignoreTopicsPriorToParent)
                        {
                            InfoObjectRalvotro topic = new InfoObjectRalvotro(0, topicBuilder.ToString(), String.Empty, String.Empty, contextBuilder.ToString(), InfoObjectTypes.Topic);
                            topicsInPath.Add(topic);
                        }
                    }

                    numDelims++;
                    topicBuilder = new StringBuilder(25);
                    level++;
                }

                if (i + 1 >= contextPath.Length)
                {
                    // Add last element.
                    if (numDelims > 0)
                    {
                        contextBuilder.Append(delim);
                    }
                    contextBuilder.Append(topicBuilder.ToString());

                    // The last segment is added unless it is the parent's name and the parent has
                    // not been found yet. With ignoring on, it is still added even when the parent
                    // was never found.
                    if (topicBuilder.ToString() != parentTopicName || foundParentTopic)
                    {
                        InfoObjectRalvotro topic = new InfoObjectRalvotro(0, topicBuilder.ToString(), String.Empty, String.Empty, contextBuilder.ToString(), InfoObjectTypes.Topic);
                        topicsInPath.Add(topic);
                    }
                }
            }

            return topicsInPath;
        }

        /// <summary>
        /// Merge a collection of various topic paths together. Uses a dictionary to ensure no duplication.
        /// </summary>
        /// <param name="topicCollections"></param>
        /// <returns></returns>
        public static ICollection<InfoObjectRalvotro> MergeCollectionOfTopicsLists(ICollection<ICollection<InfoObjectRalvotro>> topicCollections)
        {
            List<InfoObjectRalvotro> mergedTopics = new List<InfoObjectRalvotro>(10);
            Dictionary<string, InfoObjectRalvotro> dictOfContexts = new Dictionary<string, InfoObjectRalvotro>(10);
            
            InfoObjectRalvotro existingTopic;
            foreach (ICollection<InfoObjectRalvotro> listOfTopics in topicCollections)
            {
                foreach (InfoObjectRalvotro topic in listOfTopics)
                {
                    existingTopic = null;
                    if (topic != null)
                    {
                        // The first topic seen for each context path is kept. Null topics are
                        // skipped.
                        if (!dictOfContexts.TryGetValue(topic.ContextPath, out existingTopic))
                        {
                            dictOfContexts.Add(topic.ContextPath, topic);
                        }
                    }                    
                }
            }

            // The output order is the dictionary's enumeration order, not the input order.
            foreach (KeyValuePair<string, InfoObjectRalvotro> pair in dictOfContexts)
            {
                mergedTopics.Add(pair.Value);
            }

            return mergedTopics;
        }

        public static ICollection<TreeNode> CreateTreeHiearchyFromTopicList(ICollection<InfoObjectRalvotro> topics, TreeNode refParentTreeNode)
        {
            InfoObjectRalvotro parentInfoObject = (InfoObjectRalvotro)refParentTreeNode.Tag;
            List<TreeNode> expandReady = new List<TreeNode>(10);

            Dictionary<long, TreeNode> idNodePair = new Dictionary<long, TreeNode>(GlobalFormOperations.TopNItemInstanceLimit);
            Dictionary<long, TreeNode> inBetweenNodes = new Dictionary<long, TreeNode>(GlobalFormOperations.TopNItemInstanceLimit);

            TreeNode topicNode, existingNode = null;
            foreach (InfoObjectRalvotro io in topics)
            {
                topicNode = new TreeNode(io.CurrentValue);
                topicNode.Tag = io;

                // Inversion icon 1 is only used when the parent node's icon is not 0, 2 or 6.
                // Otherwise the node gets the plain folder icon 0.
                if (io.IsInversion && (refParentTreeNode.ImageIndex != 0 && refParentTreeNode.ImageIndex != 2 && refParentTreeNode.ImageIndex != 6))
                {
                    topicNode.ImageIndex = 1;
                }
                else
                {
                    topicNode.ImageIndex = 0;
                }

                // Multi-instance check.  Add uniquely.
                existingNode = null;
                // The first node for an id wins. Later topics with the same id still get attached
                // to in-between nodes below.
                if (!idNodePair.TryGetValue(io.InfoObjectId, out existingNode))
                {
                    idNodePair.Add(io.InfoObjectId, topicNode);
                }

                foreach (Relation rel in io.Relations)
                {
                    InfoObjectRalvotro source = rel.Source;
                    InfoObjectRalvotro target = rel.Target;

                    // Only the first relation sourced from this topic with a different target is
                    // used. Both break statements stop after it, whether or not the node was
                    // attached.
                    if ((target.InfoObjectId != source.InfoObjectId) && io.InfoObjectId == source.InfoObjectId)
                    {
                        if (TargetIsSameAsRelationContextRoot(source.CurrentValue, target.CurrentValue, rel.ContextPath))
                        { break; }

                        TreeNode existingInBetweenNode = null;
                        // In-between nodes group topics by their relation target. Children are
                        // later moved onto the real node of that target when it is in the list.
                        if (!inBetweenNodes.TryGetValue(target.InfoObjectId, out existingInBetweenNode))
                        {                            
                            TreeNode inBetweenNode = new TreeNode(target.CurrentValue);
                            inBetweenNode.Nodes.Add(topicNode);
                            inBetweenNodes.Add(target.InfoObjectId, inBetweenNode);
                        }
                        else
                        {
                            // In between node exists already.
                            existingInBetweenNode.Nodes.Add(topicNode);
                        }
                        break;
                    }
                }
            }

            // Ensure that all tree nodes with a relation higher up in the pairings list end up in the tree view root node.
            TreeNode targetNode;
            foreach (KeyValuePair<long, TreeNode> idnp in inBetweenNodes)
            {
                targetNode = null;
                if (idNodePair.TryGetValue(idnp.Key, out targetNode))
                {
                    foreach (TreeNode inBetweenChild in idnp.Value.Nodes)
                    {
                        // Adding a node to another collection removes it from its old one. The
                        // foreach therefore runs over a collection that this call shrinks.
                        targetNode.Nodes.Add(inBetweenChild);
                    }                    
                }
            }

            // Give empty nodes a placeholder child so they still show as folders.
            foreach (KeyValuePair<long, TreeNode> idNode in idNodePair)
            {
                // Childless nodes get a placeholder child so the tree still shows an expand marker
                // for them.
                if (idNode.Value.Nodes.Count < 1)
                {
                    TreeNode ph = new TreeNode(GlobalFormOperations.PlaceHoderText);
                    idNode.Value.Nodes.Add(ph);
                }
            }
            
            // Make children in the hiearchy where the parent relation is present in the path.
            bool addedToExpandList = false;
            foreach (KeyValuePair<long, TreeNode> idnp in idNodePair)
            {
                addedToExpandList = false;
                TreeNode tn = idnp.Value;
                InfoObjectRalvotro ioc = (InfoObjectRalvotro)tn.Tag;

                foreach (Relation rel in ioc.Relations)
                {
                    if (addedToExpandList)
                    {
                        break;
                    }

                    InfoObjectRalvotro source = rel.Source;
                    InfoObjectRalvotro target = rel.Target;

                    // First, we take the case where the parent relation pairing is the same as the parent passed in
                    // and between different ids used to increment.
                    if (target.InfoObjectId == parentInfoObject.InfoObjectId && source.InfoObjectId != target.InfoObjectId && source.InfoObjectId == ioc.InfoObjectId)
                    {
                        // A direct child of the passed parent is expanded when its context lies
                        // under the parent's path, or when it was reparented.
                        if (source.ContextIsParentContext(parentInfoObject.ContextPath) || source.IsReparented)
                        {                            
                            expandReady.Add(idnp.Value);
                            addedToExpandList = true;
                            continue;
                        }
                    }

                    // Second, find any inversions in the list.
                    if (source.InfoObjectId == target.InfoObjectId)
                    {
                        if (parentInfoObject.InversionContextPaths.Count > 0 
                            && source.ContextPath == StringParsing.GetRootOfContextPath(parentInfoObject.InversionContextPaths[0]))
                        {
                            // This is a first inversion entry where the context is deeper on the tree than the specified expandPath parent (and implicitly the user input)
                            // and where the parent does not have the expected context id, marking it as a true inversion.  
                            ((InfoObjectRalvotro)idnp.Value.Tag).IsInversion = true;
                            expandReady.Add(idnp.Value);
                            addedToExpandList = true;                            
                        }
                        // Exception for breadcrumb element (making even "true" inversions show up in search expand paths).
                        else if (target.CurrentValue != GetParentNameFromContextPath(source.ContextPath))
                        {
                            // This is an inversion where the relation target is not the direct parent (since direct implies multipath) (it can either be a loop or a closed hypernode or inverted equipartition.)
                            ((InfoObjectRalvotro)idnp.Value.Tag).IsInversion = true;
                            expandReady.Add(idnp.Value);
                            addedToExpandList = true;
                        }
                        else
                        {
                            // Inverse Loop Test.
                            // Checks to see if the child relation subject (source name) is already used as a relation pairing in the parent relation.
                            // This is to detect non-direct loops.
                            foreach (Relation cp in parentInfoObject.Relations)
                            {
                                // A child whose name is the root of one of the parent's relation
                                // paths is flagged as an inversion, because that indicates an
                                // indirect loop.
                                if (StringParsing.GetRootOfContextPath(cp.ContextPath) == source.CurrentValue && source.InfoObjectId != parentInfoObject.InfoObjectId)
                                {
                                    // Not HSE
                                    ((InfoObjectRalvotro)idnp.Value.Tag).IsInversion = true;
                                    expandReady.Add(idnp.Value);
                                    addedToExpandList = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return expandReady;
        }

        public static string GetParentNameFromContextPath(string contextPath)
        {
            char delim = '\\';

            string[] splitContextPathArray = contextPath.Split(delim);
            if (splitContextPathArray.Length > 1)
            {
                // The parent is the second-to-last segment, for example "B" for "A\B\C". A single
                // segment returns itself.
                return splitContextPathArray[splitContextPathArray.Length - 2];
            }
            
            return splitContextPathArray[0];
        }

        /// <summary>
        /// Searches the context path for the last two elements as the pairing.  Assumes that
        /// the resulting element and the second to last element are the only pairing that
        /// may be true in the relation.
        /// 
        /// This catches topics like main note with relation: main note:note0010 (i.e. relations
        /// to itself).
        /// </summary>
        /// <param name="targetName"></param>
        /// <param name="relationContextPath"></param>
        /// <returns></returns>
        public static bool TargetIsSameAsRelationContextRoot(string sourceName, string targetName, string relationContextPath)
        {
            char delim = '\\';

            string[] splitContextPathArray = relationContextPath.Split(delim);

            // Came from outside view, and there is only the source and the target, so no context to check.
            if (splitContextPathArray.Length == 1 || splitContextPathArray.Length == 2)
            {
                if (splitContextPathArray[0] == targetName)
                {
                    return true;
                }
            }

            // Else we need to dig further into the context path to check for ancestors.
            else if (splitContextPathArray[splitContextPathArray.Length - 1] == sourceName
                && splitContextPathArray[splitContextPathArray.Length - 2] != targetName
                && targetName == splitContextPathArray[0])
            {
                return true;
            }

            return false;
        }

        #endregion

        #region "Extension classification."

        public static string GetItemType(InfoObjectRalvotro item)
        {
            string returnString = String.Empty;

            // Ids below 1 or at 1999999999 and above are labelled "Suggested". Any later label
            // replaces it rather than being added to it.
            if (item.InfoObjectId < 1 
                || item.InfoObjectId >= 1999999999)
            {
                returnString = "Suggested";
            }

            if (item.IsToDo)
            {
                returnString = "ToDo-";
            }

            // This is a topic.
            if (item.IsTopic && !item.IsItem)
            {
                returnString = "Topic";
            }

            // User has defined an email address, and wants better results
            // when filtering emails.
            if (item.IsEmail)
            {
                returnString += "Email";
            }

            if (item.IsLocation)
            {
                // Cast this to the Location Item Type.
                LocationItem loc = (LocationItem)item;

                // A negative type code gets the generic label. Current and previous statuses map
                // each known type to a short label, and other statuses keep the label already
                // built.
                if (loc.TypeWithinContextCode < 0)
                {
                    returnString += "Location";
                }
                else if (loc.StatusWithinContextCode == (int)LocationStatusTypes.Current)
                {
                    if (loc.TypeWithinContextCode == (int)LocationTypes.Home)
                    {
                        returnString = "Home";
                    }
                    if (loc.TypeWithinContextCode == (int)LocationTypes.Mailing)
                    {
                        returnString = "Mailing";
                    }
                    if (loc.TypeWithinContextCode == (int)LocationTypes.Business)
                    {
                        returnString = "Business";
                    }
                    if (loc.TypeWithinContextCode == (int)LocationTypes.BusinessMailing)
                    {
                        returnString = "BusMail";
                    }
                    if (loc.TypeWithinContextCode == (int)LocationTypes.Office)
                    {
                        returnString = "Office";
                    }
                }
                else if (loc.StatusWithinContextCode == (int)LocationStatusTypes.Previous)
                {
                    if (loc.TypeWithinContextCode == (int)LocationTypes.Home)
                    {
                        returnString = "PrevHome";
                    }
                    if (loc.TypeWithinContextCode == (int)LocationTypes.Mailing)
                    {
                        returnString = "PrevMail";
                    }
                    if (loc.TypeWithinContextCode == (int)LocationTypes.Business)
                    {
                        returnString = "PrevBus";
                    }
                    if (loc.TypeWithinContextCode == (int)LocationTypes.BusinessMailing)
                    {
                        returnString = "PrevBusMail";
                    }
                    if (loc.TypeWithinContextCode == (int)LocationTypes.Office)
                    {
                        returnString = "PrevOffice";
                    }
                }
            }

            if (item.IsEmailAddress)
            {
                // Cast this to the Email Item Type.
                EmailAddressItem email = (EmailAddressItem)item;

                if (email.TypeWithinContextCode < 0)
                {
                    returnString = "EmailAddr";
                }
                else if (email.StatusWithinContextCode == (int)EmailStatusTypes.Current)
                {
                    if (email.TypeWithinContextCode == (int)EmailAddressTypes.Personal)
                    {
                        returnString = "Personal";
                    }
                    if (email.TypeWithinContextCode == (int)EmailAddressTypes.Business)
                    {
                        returnString = "Business";
                    }
                }
                else if (email.StatusWithinContextCode == (int)EmailStatusTypes.Previous)
                {
                    if (email.TypeWithinContextCode == (int)EmailAddressTypes.Personal)
                    {
                        returnString = "PrevPer";
                    }
                    if (email.TypeWithinContextCode == (int)EmailAddressTypes.Business)
                    {
                        returnString = "PrevBus";
                    }
                }
            }

            if (item.IsPhoneNumber)
            {
                PhoneNumberItem phone = (PhoneNumberItem)item;

                if (phone.TypeWithinContextCode < 0)
                {
                    returnString = "Phone";
                }
                else if (phone.StatusWithinContextCode == (int)PhoneStatusTypes.Current)
                {
                    if (phone.TypeWithinContextCode == (int)PhoneNumberTypes.PhoneWork)
                    {
                        returnString = "Work";
                    }
                    if (phone.TypeWithinContextCode == (int)PhoneNumberTypes.PhoneBusiness)
                    {
                        returnString = "Business";
                    }
                    if (phone.TypeWithinContextCode == (int)PhoneNumberTypes.PhoneHome)
                    {
                        returnString = "Home";
                    }
                    if (phone.TypeWithinContextCode == (int)PhoneNumberTypes.PhoneMobile)
                    {
                        returnString = "Mobile";
                    }
                    if (phone.TypeWithinContextCode == (int)PhoneNumberTypes.PhoneCar)
                    {
                        returnString = "Car";
                    }
                    if (phone.TypeWithinContextCode == (int)PhoneNumberTypes.PhonePager)
                    {
                        returnString = "Pager";
                    }
                    if (phone.TypeWithinContextCode == (int)PhoneNumberTypes.FaxHome)
                    {
                        returnString = "FaxHome";
                    }
                    if (phone.TypeWithinContextCode == (int)PhoneNumberTypes.FaxBusiness)
                    {
                        returnString = "FaxBus";
                    }
                }
                else if (phone.StatusWithinContextCode == (int)PhoneStatusTypes.Previous)
                {
                    if (phone.TypeWithinContextCode == (int)PhoneNumberTypes.PhoneWork)
                    {
                        returnString = "PrevWork";
                    }
                    if (phone.TypeWithinContextCode == (int)PhoneNumberTypes.PhoneBusiness)
                    {
                        returnString = "PrevBus";
                    }
                    if (phone.TypeWithinContextCode == (int)PhoneNumberTypes.PhoneHome)
                    {
                        returnString = "PrevHome";
                    }
                    if (phone.TypeWithinContextCode == (int)PhoneNumberTypes.PhoneMobile)
                    {
                        returnString = "PrevCell";
                    }
                    if (phone.TypeWithinContextCode == (int)PhoneNumberTypes.PhoneCar)
                    {
                        returnString = "PrevCar";
                    }
                    if (phone.TypeWithinContextCode == (int)PhoneNumberTypes.PhonePager)
                    {
                        returnString = "PrevPager";
                    }
                    if (phone.TypeWithinContextCode == (int)PhoneNumberTypes.FaxHome)
                    {
                        returnString = "PrevFax";
                    }
                    // Both fax types map to the same "PrevFax" label for previous numbers.
                    if (phone.TypeWithinContextCode == (int)PhoneNumberTypes.FaxBusiness)
                    {
                        returnString = "PrevFax";
                    }
                }
            }

            // These category labels are appended in a fixed order, so an object in several
            // categories gets a joined label such as "PersonCustomer".
            if (item.IsNote)
            {
                returnString += "Note";
            }
            if (item.IsPerson)
            {
                returnString += "Person";
            }
            if (item.IsOrganization)
            {
                returnString += "Org";
            }
            if (item.IsAgreement)
            {
                returnString += "Agree";
            }
            if (item.IsCustomer)
            {
                returnString += "Customer";
            }
            if (item.IsIssueBug)
            {
                returnString += "Issue";
            }
            if (item.IsProduct)
            {
                returnString += "Product";
            }
            if (item.IsProject)
            {
                returnString += "Project";
            }
            if (item.IsResearch)
            {
                returnString += "Research";
            }
            if (item.IsStakeholder)
            {
                returnString += "Stakehldr";
            }
            if (item.IsTeam)
            {
                returnString += "Team";
            }
            if (item.IsEvent)
            {
                // Events with an OutlookEntryId are labelled as calendar entries, and all others
                // as events.
                if (item.OutlookEntryId != null)
                {
                    returnString += "Calendar";
                }
                else
                {
                    returnString += "Event";
                }
            }
            if (item.IsWebSite)
            {
                returnString += "Web";
            }
            if (item.IsEvernote)
            {
                returnString += "Evernote";
            }

            if (returnString == "ToDo-" || String.IsNullOrEmpty(returnString))
            {
                returnString += GetItemTypeByExtension(item.FileExtension);
            }

            return returnString;
        }

        public static string GetItemTypeByExtension(string extension)
        {
            string returnString = String.Empty;

            if (!String.IsNullOrEmpty(extension))
            {
                // Cases are matched exactly and in upper case, so "docx" falls to the default
                // branch. The default returns the extension itself as the label.
                switch (extension)
                {
                    case "DOCX":
                    case "DOC":
                        returnString = "Word";
                        break;
                    case "DOT":
                    case "DOTX":
                        returnString = "WordTemplate";
                        break;
                    case "XLSX":
                    case "XLS":
                        returnString = "Excel";
                        break;
                    case "PPTX":
                    case "PPS":
                    case "PPT":
                        returnString = "PowerPoint";
                        break;
                    case "TXT":
                        returnString = "Text";
                        break;
                    case "PDF":
                        returnString = "Pdf";
                        break;
                    case "PUB":
                        returnString = "Publisher";
                        break;
                    case "ONE":
                        returnString = "OneNote";
                        break;
                    case "HLP":
                        returnString = "Help";
                        break;
                    case "MDB":
                        returnString = "Access";
                        break;
                    case "BMP":
                    case "JPG":
                    case "JPEG":
                    case "JPE":
                    case "JFIF":
                    case "GIF":
                    case "TIFF":
                    case "PNG":
                    case "TNG":
                    case "DDS":
                        returnString = "Image";
                        break;
                    case "ICO":
                        returnString = "Icon";
                        break;
                    case "MP4":
                    case "AVI":
                    case "MOV":
                        returnString = "Video";
                        break;
                    case "WAV":
                    case "MP3":
                    case "M4A":
                        returnString = "Music";
                        break;
                    case "WPL":
                    case "M3U":
                        returnString = "PlayList";
                        break;
                    case "MID":
                        returnString = "MIDI";
                        break;
                    case "CS":
                    case "CC":
                    case "CPP":
                        returnString = "Class";
                        break;
                    case "H":
                    case "HPP":
                        returnString = "Header";
                        break;
                    case "HTM":
                    case "HTML":
                        returnString = "HTML";
                        break;
                    case "XML":
                        returnString = "XML";
                        break;
                    case "XSL":
                        returnString = "XMLStyle";
                        break;
                    case "XSD":
                        returnString = "Schema";
                        break;
                    case "SQL":
                        returnString = "SQL";
                        break;
                    case "THMX":
                        returnString = "Theme";
                        break;
                    case "BIN":
                        returnString = "Binary";
                        break;
                    case "EXE":
                        returnString = "App";
                        break;
                    case "BAT":
                        returnString = "Batch";
                        break;
                    case "CMD":
                        returnString = "Command";
                        break;
                    case "BAK":
                        returnString = "Backup";
                        break;
                    case "CBL":
                        returnString = "Cobol";
                        break;
                    case "DAT":
                        returnString = "Data";
                        break;
                    case "DLL":
                        returnString = "DLL";
                        break;
                    case "INI":
                        returnString = "INI";
                        break;
                    case "JAR":
                        returnString = "Java";
                        break;
                    case "JS":
                        returnString = "JavaScript";
                        break;
                    case "LOG":
                        returnString = "LOG";
                        break;
                    case "PHP":
                        returnString = "Script";
                        break;
                    case "REG":
                        returnString = "Registry";
                        break;
                    case "SWP":
                        returnString = "Swap";
                        break;
                    case "SYS":
                        returnString = "System";
                        break;
                    case "ZIP":
                        returnString = "Zipped";
                        break;
                    default:
                        returnString = extension;
                        break;
                }
            }
            return returnString;
        }

        #endregion
    }
}
