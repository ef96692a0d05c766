/*
 * Runs the two halves of the desktop search on a background thread and pushes each step onto the
 * UI thread through Invoke. SearchNames matches topics and items by name, then adds person-name
 * suggestions or matching people. SearchContent ranks hits from the content index, then merges in
 * Windows Search file and Outlook hits that the content index did not already return. Both methods
 * bump the shared searchCompletedCount, and when it reaches four the global include and exclude
 * filters are restored from the saved copies passed in. Each pane's label then shows its final
 * count.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.Ralvotro.CommonOperationsAndControls;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.Engine;
using DorneRix.Ralvotro.Engine.Data;
using DorneRix.Ralvotro.Engine.SearchIndexes;
using DorneRix.Ralvotro.WCFSharedContracts;
using SWF = System.Windows.Forms;

namespace DorneRix.Ralvotro.Forms
{
    public partial class frmMain : RalvotroFormBase
    {
        /// <summary>
        /// Fills the name-and-subject pane. It loads the main search results (up to 2000), then,
        /// for short person-like queries, falls back to a suggested name, shows suggestion links or
        /// puts up to five matching people at the top. The origExcludeFilter and origIncludeFilter
        /// parameters are only used to restore the global filters once all searches finish; the
        /// search itself reads the current GlobalFormOperations filters. isLast is not read here.
        /// </summary>
        private void SearchNames(string searchText, SearchFilterRelevanceParsed parsedFilterRelevance, bool searchItemsOnly, bool searchTopics, SearchFilter origExcludeFilter, SearchFilter origIncludeFilter, bool isLast)
        {
            // Clears the previous results on the UI thread before the search starts. The topic
            // tree is kept when only items are searched, and the sorter is removed so results keep
            // the order they are loaded in.
            nameSearchResultsControl.Invoke(new MethodInvoker(() =>
            {
                nameSearchResultsControl.radioSortBySimilarity.Visible = true;
                nameSearchResultsControl.radioSortBySimilarity.Checked = true;
                if (!searchItemsOnly)
                {
                    nameSearchResultsControl.TopicControl.ClearNodes(false);
                }
                nameSearchResultsControl.ItemsControl.ClearList(true);
                nameSearchResultsControl.ItemsControl.lstItems.ListViewItemSorter = null;
            }));

            // Runs on the calling thread, not inside Invoke. Later code reads entries 0 and 1 of
            // this collection, so it expects at least two result groups back.
            ICollection <SearchResultGeneric> responsesStrong = DataAccess.Instance.SearchTopicsAndItems(searchText, false, GlobalFormOperations.ExcludeFilter, GlobalFormOperations.IncludeFilter, true, searchTopics, true);

            nameSearchResultsControl.Invoke(new MethodInvoker(() =>
            {
                // Turns on filter use in both controls before results are loaded, so the load at
                // the next step applies the active filters.
                nameSearchResultsControl.TopicControl.UseFiltersForListViewSearchResults = true;
                nameSearchResultsControl.ItemsControl.UsesFilters = true;
            }));


            try
            {
                // Loads up to 2000 results with the parsed relevance keywords and the
                // sent/received specifier. If it throws, the error is traced and the method still
                // goes on to the person-name step and the count update.
                GlobalFormOperations.LoadTopicItemSearchResultsIntoControls(responsesStrong, nameSearchResultsControl.TopicControl, nameSearchResultsControl.ItemsControl, null, DataAccess.Instance, searchText, parsedFilterRelevance.RelevantKeyWords, parsedFilterRelevance.EmailReceivedOrSentSpecifier, searchItemsOnly, new InformationTypesSpecification(GlobalsAkin.InfoTypesMap), 2000);
                nameSearchResultsControl.Invoke(new MethodInvoker(() =>
                {
                    nameSearchResultsControl.LblItems.Text = "Items having names like search";
                    nameSearchResultsControl.LblTopics.Text = "Topics having names like search";
                }));
            }
            catch (Exception ex)
            {
                FileOperationsCommon.TraceException(ex, "frmMain.SearchMain loading results into strongResultsSplitPaneControl" , "Error loading search results", true, GlobalsAkin.ProductVersion);
            }

            // The person-name step runs only when no filter is set at all, or when an include
            // filter names Person or Organization. A lone exclude filter with no include filter
            // skips it.
            InformationTypesSpecification types = new InformationTypesSpecification(GlobalsAkin.InfoTypesMap);
            types.SetType(GlobalsAkin.Person);
            types.SetType(GlobalsAkin.Organization);
            if (((GlobalFormOperations.ExcludeFilter == null) && (GlobalFormOperations.IncludeFilter == null)) || ((GlobalFormOperations.IncludeFilter != null) && GlobalFormOperations.IncludeFilter.TypesToFilter.ContainsAnyTypes(types)))
            {
                // Passed by ref, so whatever this rewrites becomes the search text for every later
                // step, including the length checks and the suggestion lookup.
                CheckNameSearchTokenRepresentation(ref searchText);

                // Counts spaces, not tokens, so "john a smith" (2 spaces) passes and "a b c d" (3
                // spaces) does not. Repeated inner spaces each count.
                int nonZeroLengthTokensCount = searchText.Trim().Count(i => i == ' ');
                if (nonZeroLengthTokensCount < 3)
                {
                    List<ClusterItemPersonNameEvaluation> simEvals = new List<ClusterItemPersonNameEvaluation>(20);
                    List<ClusterItemPersonNameEvaluation> simNameTokenEvals = new List<ClusterItemPersonNameEvaluation>(20);
                    // Fills simEvals and simNameTokenEvals as output lists. The returned info
                    // gives the token count, whether an exact name was found, and the best score
                    // with its name.
                    PersonNamePartSearchResultInfo nameInfo = SearchIndexManager.FindSimilarPersonNames(searchText, simEvals, simNameTokenEvals);
                    List<ClusterItemPersonNameEvaluation> suggestions = null;
                    // Suggestions are built only for multi-token queries; for a single token,
                    // suggestions stays null and the suggestion steps below are skipped.
                    if (nameInfo.SearchTokensCount > 1)
                    {
                        suggestions = SearchIndexManager.GetPersonNameSuggestionsFromSimilarNamePartsFound(simEvals, simNameTokenEvals).ToList();
                    }

                    bool loadedSuggestedName = false;
                    // Falls back to the first suggested name only when both result groups came
                    // back empty. The reload uses a limit of 100 and passes no relevance keywords
                    // or sender specifier. The original searchText is still passed for display.
                    if (responsesStrong.ToList()[0].ResultItems == null || responsesStrong.ToList()[0].ResultItems.Count == 0)
                    {
                        if (responsesStrong.ToList()[1].ResultItems == null || responsesStrong.ToList()[1].ResultItems.Count == 0)
                        {
                            if (suggestions != null && suggestions.Count > 0)
                            {
                                responsesStrong = DataAccess.Instance.SearchTopicsAndItems(suggestions[0].NameFound, false, GlobalFormOperations.ExcludeFilter, GlobalFormOperations.IncludeFilter, true, searchTopics, true);
                                nameSearchResultsControl.Invoke(new MethodInvoker(() =>
                                {
                                    GlobalFormOperations.LoadTopicItemSearchResultsIntoControls(responsesStrong, nameSearchResultsControl.TopicControl, nameSearchResultsControl.ItemsControl, null, DataAccess.Instance, searchText, null, null, searchItemsOnly, new InformationTypesSpecification(GlobalsAkin.InfoTypesMap), 100);
                                }));
                                // Marks the fallback as done so the suggestion links below are not
                                // shown on top of results that already come from a suggestion.
                                loadedSuggestedName = true;
                            }
                        }
                    }

                    // Shows suggestion links when the first entry of group 1 has a long string
                    // over 1.6 times the search length. For example, "smith" (5 characters) gives
                    // a threshold of 8, so a first hit whose long string is 9 characters or more
                    // brings up the suggestions.
                    if (!loadedSuggestedName && (suggestions != null) && (responsesStrong.ToList()[1].ResultItems != null) && (responsesStrong.ToList()[1].ResultItems.Count > 0) && (responsesStrong.ToList()[1].ResultItems[0].LengthOfLongString > (searchText.Length * 1.6)) && (suggestions.Count > 0))
                    {
                        List<string> suggestionsNames = new List<string>(suggestions.Count);
                        foreach (ClusterItemPersonNameEvaluation s in suggestions)
                        {
                            // Lower-cases each name first so the title-case normalization gets a
                            // uniform input.
                            suggestionsNames.Add(StringNormalization.NormalizeToTitleCaseLongString(s.NameFound.ToLowerInvariant()));
                        }

                        nameSearchResultsControl.ItemsControl.ShowValueSuggestionsWithSearchResults(suggestionsNames, true, true, false, true);
                    }

                    #region "Search Person For Exact or Similar Matches: Should be 1 token only"

                    // Looks up people only for a single-token query of at least 4 characters, and
                    // only when the name index found an exact match or a best score above 0.55.
                    if ((searchText.Length >= 4) && (nameInfo.SearchTokensCount == 1))
                    {
                        if (nameInfo.ExactFound || (nameInfo.HighestScoreFound > 0.55))
                        {
                            InformationTypesSpecification personTypes = new InformationTypesSpecification(GlobalsAkin.InfoTypesMap);
                            personTypes.SetType(GlobalsAkin.Person);
                            // The include filter limits this lookup to the Person type only, with
                            // no exclude filter.
                            SearchFilter includeFilter = new SearchFilter(personTypes, null, GlobalsAkin.InfoTypesMap);


                            string nameToUse = searchText;
                            // Searches the exact typed name when it was found; otherwise it
                            // searches the best-scoring similar name.
                            if (!nameInfo.ExactFound)
                            {
                                nameToUse = nameInfo.HighestScoringName;
                            }
                            ICollection<InfoObjectSearchCompareResult> responsesPerson = DataAccess.Instance.SearchTopicsAndItemsCombinedResult(nameToUse, null, includeFilter, false, false, true, false);

                            if (responsesPerson != null)
                            {
                                List<InfoObjectSearchCompareResult> searchResultItems = responsesPerson.ToList();

                                List<InfoObjectSearchCompareResult> firstPeople = new List<InfoObjectSearchCompareResult>(5);
                                // Keeps at most the first five people, in the order the search
                                // returned them.
                                int j = 0;

                                if (searchResultItems.Count > 0)
                                {
                                    foreach (InfoObjectSearchCompareResult res in searchResultItems)
                                    {
                                        if (j >= 5)
                                        {
                                            break;
                                        }

                                        firstPeople.Add(res);

                                        j++;
                                    }
                                }

                                // Runs outside Invoke, unlike the list updates above it.
                                nameSearchResultsControl.ItemsControl.AddPeopleToTopOfSearchResultItems(firstPeople, true);
                            }
                        }
                    }

                    #endregion
                }
            }

            int topicsCount = 0;
            int itemsCount = 0;

            // Counts top-level tree nodes plus list rows, so the label total reflects what the
            // controls hold after any fallback or people insertion.
            if (nameSearchResultsControl.TopicControl.GetTreeViewTopics().Nodes != null)
            {
                topicsCount = nameSearchResultsControl.TopicControl.GetTreeViewTopics().Nodes.Count;
            }

            if (nameSearchResultsControl.ItemsControl.lstItems.Items != null)
            {
                itemsCount = nameSearchResultsControl.ItemsControl.lstItems.Items.Count;
            }

            // Shared completion counter. The fourth completion among the searches that increment
            // it puts back the original global filters that were passed in.
            searchCompletedCount++;
            if (searchCompletedCount == 4)
            {
                GlobalFormOperations.ExcludeFilter = origExcludeFilter;
                GlobalFormOperations.IncludeFilter = origIncludeFilter;
            }
            Invoke(new MethodInvoker(() =>
            {
                // A doubled ampersand shows as one "&" in a WinForms label instead of being read
                // as a mnemonic marker. This also hides this pane's busy animation.
                lblNameResults.Text = "Name && Subject Results (" + (topicsCount + itemsCount) + ")";
                searchingGif1.Visible = false;

            }));
        }

        /// <summary>
        /// Fills the content pane. It keeps content-index hits above a score threshold, records doc
        /// ids that no longer resolve to an object, then appends Windows Search hits that are not
        /// already present. The list view is held in BeginUpdate for the whole merge and released
        /// just before the counts are read. isLast is not read here.
        /// </summary>
        private void SearchContent(string searchText, SearchFilterRelevanceParsed parsedFilterRelevance, bool searchItemsOnly, bool searchTopics, SearchFilter origExcludeFilter, SearchFilter origIncludeFilter, bool isLast)
        {
            // Skips the label update when the main form has no handle or has been disposed,
            // because Invoke needs a live handle.
            if (MainForm.IsHandleCreated && (!MainForm.IsDisposed))
            {
                MainForm.Invoke(new MethodInvoker(() =>
                {
                    contentSearchResultsControl.LblItems.Text = "Items having content like search";
                    contentSearchResultsControl.LblTopics.Text = "Use this pane to view item context";
                }));
            }
            contentSearchResultsControl.Invoke(new MethodInvoker(() =>
            {
                contentSearchResultsControl.radioSortBySimilarity.Visible = true;
                contentSearchResultsControl.radioSortBySimilarity.Checked = true;
            }));
            // Suspends list repainting until the EndUpdate near the end of the method. Both
            // Windows Search merging and the content-index pass add rows inside this window.
            contentSearchResultsControl.ItemsControl.Invoke(new MethodInvoker(() => { contentSearchResultsControl.ItemsControl.lstItems.BeginUpdate(); }));

            // Doc ids accepted from the content index, checked later so a file hit for the same
            // object is not added twice.
            HashSet<uint> itemsAlreadyAdded = new HashSet<uint>();
            int maxResults = 500;
            SearchFilter excludeFilter = null;
            SearchFilter includeFilter = null;
            excludeFilter = parsedFilterRelevance.ExcludeFilter;
            includeFilter = parsedFilterRelevance.IncludeFilter;

            // Uses the filters and search text parsed from the query, starting at offset 0 and
            // returning at most 500 documents.
            ICollection<FuzzyContentSearchScoredDoc> contentRslts = SearchIndexManager.SearchContentIndex(parsedFilterRelevance.SearchText, excludeFilter, includeFilter, 0, maxResults, GlobalsAkin.ProximityContentSearch);


            InfoObjectRalvotro rsltObj = null;
            List<InfoObjectSearchCompareResult> searchResultItems = new List<InfoObjectSearchCompareResult>(10);
            List<uint> itemsToDelete = new List<uint>(50);
            // Skips the whole content-index pass if the app is closing, the index returned null or
            // the form has no handle.
            if (!appIsClosing && contentRslts != null && IsHandleCreated)
            {
                contentSearchResultsControl.ItemsControl.Invoke(new MethodInvoker(() =>
                {
                    // The score cutoff depends on the term count of the first result: 1 term gives
                    // 0.40, 2 terms give 0.35, and more than 2 give 0.30. An empty result set or a
                    // term count of 0 keeps the 0.30 default.
                    double percentToUse = 0.30D;
                    int searchResultsCount = 0;

                    contentSearchResultsControl.ItemsControl.ProximityDetectionEnabled = !ContentIndexSettings.IgnoreProximity;

                    if (contentRslts.Count > 0)
                    {
                        // Casts the result to List, so it expects SearchContentIndex to return a
                        // List.
                        FuzzyContentSearchScoredDoc firstRslt = ((List<FuzzyContentSearchScoredDoc>)contentRslts)[0];
                        if (firstRslt.SearchTermCount == 1)
                        {
                            percentToUse = 0.40D;
                        }
                        else if (firstRslt.SearchTermCount == 2)
                        {
                            percentToUse = 0.35D;
                        }
                        else if (firstRslt.SearchTermCount > 2)
                        {
                            percentToUse = 0.30D;
                        }
                    }

                    foreach (FuzzyContentSearchScoredDoc rslt in contentRslts)
                    {
                        // Stops at the first result below the cutoff. Everything after it is
                        // skipped, which treats the results as ordered by descending score.
                        if (rslt.Score < percentToUse)
                        {
                            break;
                        }

                        // The object gets its fuzzy scored doc attached so the list can use it
                        // later, for example for proximity display.
                        rsltObj = DataManager.Instance.GetObjectByKeyOrId(rslt.DocId, null, 0, false, true);
                        if (rsltObj != null)
                        {
                            rsltObj.IsContentSearchResult = true;
                            rsltObj.FuzzyScoredContentDoc = rslt;
                        }

                        if (rsltObj != null)
                        {
                            InfoObjectSearchCompareResult res = new InfoObjectSearchCompareResult(rsltObj, rslt.Score);
                            // The content index already applied the parsed filters. This check
                            // also applies the current global filters and the relevance rules to
                            // the loaded object.
                            if (CheckItemPassesFilter(rsltObj, GlobalFormOperations.ExcludeFilter, GlobalFormOperations.IncludeFilter, parsedFilterRelevance))
                            {
                                // When the list has no existing search results, hits are collected
                                // and shown in one batch after the loop. Otherwise each one is
                                // appended straight into the list in blue and added to
                                // ItemSearchResults.
                                if ((contentSearchResultsControl.ItemsControl.ItemSearchResults == null) || (contentSearchResultsControl.ItemsControl.ItemSearchResults.Count == 0))
                                {
                                    searchResultItems.Add(res);
                                    itemsAlreadyAdded.Add(rslt.DocId);
                                    searchResultsCount++;
                                }
                                else
                                {
                                    contentSearchResultsControl.ItemsControl.AddItemToListView(rsltObj, true, false, true, Color.Blue, true);
                                    contentSearchResultsControl.ItemsControl.ItemSearchResults.Add(res);
                                    itemsAlreadyAdded.Add(rslt.DocId);
                                    searchResultsCount++;
                                }
                            }
                        }
                        else
                        {
                            // A doc id that no longer resolves to an object is collected, then
                            // reported to AddDeletedContentItems after the UI pass.
                            itemsToDelete.Add(rslt.DocId);
                        }
                    }

                    if ((searchResultItems != null) && (searchResultItems.Count > 0))
                    {
                        // Batch display capped at 5000, scored by the content-index score passed
                        // into each result.
                        contentSearchResultsControl.ItemsControl.ShowSearchResultItems(searchResultItems, parsedFilterRelevance.SearchText, true, true, 5000);
                    }
                }));
            }

            if (itemsToDelete.Count > 0)
            {
                DataManager.Instance.AddDeletedContentItems(itemsToDelete);
            }

            // Windows Search hits are gathered outside Invoke and merged on the UI thread only
            // when there are any.
            List<ContentSearchResult> resultsList = SearchWindowsFileContents(parsedFilterRelevance.SearchText);
            if (resultsList != null && resultsList.Count > 0)
            {
                contentSearchResultsControl.ItemsControl.Invoke(new MethodInvoker(() =>
                {
                    if (contentSearchResultsControl.ItemsControl.IsHandleCreated)
                    {
                        if (searchResultItems == null)
                        {
                            searchResultItems = new List<InfoObjectSearchCompareResult>(10);
                        }
                        foreach (ContentSearchResult rslt in resultsList)
                        {
                            rsltObj = null;
                            // An item type containing "OUTLOOK" is resolved by entry id. Anything
                            // else is resolved by file path, with "\My Documents\" rewritten to
                            // "\Documents\" before the lookup.
                            if (!rslt.ItemType.ToUpperInvariant().Contains("OUTLOOK"))
                            {
                                rsltObj = DataManager.Instance.GetItemBasedOnFilePath(rslt.Path.Replace("\\My Documents\\", "\\Documents\\"), false, true);
                                if (rsltObj != null)
                                {
                                    rsltObj.IsContentSearchResult = true;
                                }
                            }
                            else
                            {
                                string entryId = null;
                                // The entry id is taken from the MAPI URL and then decoded before
                                // the Outlook lookup.
                                entryId = ParseEntryIdFromMapiUrl(rslt.URL);
                                entryId = GetEntryIdFromEncodedStringWDS30(entryId);
                                rsltObj = DataManager.Instance.GetOutlookItemBasedOnEntryId(entryId);

                                if (rsltObj != null)
                                {
                                    rsltObj.IsContentSearchResult = true;
                                }
                            }

                            // Windows Search hits carry no score of their own, so they enter with
                            // score 0.
                            InfoObjectSearchCompareResult res = new InfoObjectSearchCompareResult(rsltObj, 0);
                            if (rsltObj != null)
                            {
                                // Compares the object id with the doc ids recorded from the
                                // content index, so an object found both ways appears only once.
                                if ((itemsAlreadyAdded.Count == 0) || (!itemsAlreadyAdded.Contains(rsltObj.InfoObjectId)))
                                {
                                    if (CheckItemPassesFilter(rsltObj, GlobalFormOperations.ExcludeFilter, GlobalFormOperations.IncludeFilter, parsedFilterRelevance))
                                    {
                                        // Same batch-or-append rule as the content-index pass.
                                        // Appended rows here use a different blue, (17, 90, 200),
                                        // rather than Color.Blue.
                                        if ((contentSearchResultsControl.ItemsControl.ItemSearchResults == null) || (contentSearchResultsControl.ItemsControl.ItemSearchResults.Count == 0))
                                        {
                                            searchResultItems.Add(res);
                                        }
                                        else
                                        {
                                            contentSearchResultsControl.ItemsControl.AddItemToListView(rsltObj, true, false, true, Color.FromArgb(17, 90, 200), true);
                                            contentSearchResultsControl.ItemsControl.ItemSearchResults.Add(res);
                                        }
                                    }
                                }
                            }
                        }

                        if ((searchResultItems != null) && (searchResultItems.Count > 0))
                        {
                            // If the content-index pass already showed a batch, searchResultItems
                            // still holds those entries, so this call receives them again together
                            // with the new file hits.
                            contentSearchResultsControl.ItemsControl.ShowSearchResultItems(searchResultItems, parsedFilterRelevance.SearchText, true, true, 5000);
                        }
                    }
                }));
            }

            // Hooks global mouse events on the main form's thread once the content search has run.
            MainForm.Invoke(new MethodInvoker(() => { GlobalMouseKeyboardHooker.HookToGlobalMouseEvents(); }));
            contentSearchResultsControl.ItemsControl.Invoke(new MethodInvoker(() =>
            {
                // Pairs with the BeginUpdate at the start. It runs even when the content-index
                // pass was skipped, so repainting always resumes.
                contentSearchResultsControl.ItemsControl.lstItems.EndUpdate();
                
            })); 

            int topicsCount = 0;
            int itemsCount = 0;

            if (contentSearchResultsControl.TopicControl.GetTreeViewTopics().Nodes != null)
            {
                topicsCount = contentSearchResultsControl.TopicControl.GetTreeViewTopics().Nodes.Count;
            }

            if (contentSearchResultsControl.ItemsControl.lstItems.Items != null)
            {
                itemsCount = contentSearchResultsControl.ItemsControl.lstItems.Items.Count;
            }

            // Same shared counter and restore rule as in SearchNames; whichever search finishes
            // fourth restores the original filters.
            searchCompletedCount++;
            if (searchCompletedCount == 4)
            {
                GlobalFormOperations.ExcludeFilter = origExcludeFilter;
                GlobalFormOperations.IncludeFilter = origIncludeFilter;
            }
            lblContentResults.Invoke(new MethodInvoker(() =>
            {
                // Total is top-level topic nodes plus list rows, and the pane's busy animation is
                // hidden.
                lblContentResults.Text = "Content Results (" + (topicsCount + itemsCount) + ")";
                searchingGif2.Visible = false;
            }));

        }
    }
}
