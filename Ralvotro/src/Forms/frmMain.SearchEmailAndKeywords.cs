/*
 * Runs the e-mail sender/recipient search and the keyword-tag search for the main window, and adds
 * helpers that filter single items and turn mail entry IDs into strings. Each search queries
 * DataAccess.Instance with a filter that narrows the information types. Text with commas or
 * semicolons becomes one query per term, and the per-term result pairs are merged with
 * IntersectAndMergeMultiQueryTopicItemResponsesSet. Queries run on the calling thread, while every
 * control update goes through Invoke. The searches share searchCompletedCount, and the call that
 * brings it to 4 restores the global include and exclude filters that the caller passed in.
 */
using DorneRix.Ralvotro.CommonOperationsAndControls;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.Engine.Data;
using DorneRix.Ralvotro.SearchMatch;
using DorneRix.Ralvotro.WCFSharedContracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace DorneRix.Ralvotro.Forms
{
    public partial class frmMain : RalvotroFormBase
    {
        /// <summary>
        /// Searches for e-mail, calendar items and events that match the text, loads them into the
        /// e-mail panes, then shows the total of topic nodes and item rows. isLast is taken but not
        /// read here.
        /// </summary>
        private void SearchEmailToFrom(string searchText, SearchFilterRelevanceParsed parsedFilterRelevance, bool searchItemsOnly, bool searchTopics, SearchFilter origExcludeFilter, SearchFilter origIncludeFilter, bool isLast)
        {
            // Built with a type set that has only Email, CalendarItem and Event switched on. It
            // goes in the same argument slot that DoMultiKeywordTagSearch fills with its
            // includeFilter.
            SearchFilter overrideExcludeFilter = new SearchFilter(new InformationTypesSpecification(GlobalsAkin.InfoTypesMap), GlobalsAkin.InfoTypesMap);
            InformationTypesSpecification others = new InformationTypesSpecification(GlobalsAkin.InfoTypesMap);
            others.SetType(GlobalsAkin.Email); others.SetType(GlobalsAkin.CalendarItem); others.SetType(GlobalsAkin.Event);
            overrideExcludeFilter.TypesToFilter = others;
            // Every type is set except Email, CalendarItem, Event and Item. This is passed to the
            // loader in the slot where SearchKeywordTags passes emailType.
            InformationTypesSpecification excludeFilter = new InformationTypesSpecification(GlobalsAkin.InfoTypesMap);
            excludeFilter.SetAllTypesToTrueExcept(new List<InformationType>() { GlobalsAkin.Email, GlobalsAkin.CalendarItem, GlobalsAkin.Event, GlobalsAkin.Item });
            // Control.Invoke runs the block on the thread that owns the control and waits for it,
            // so the radio button is set before the query starts.
            emailToFromSearchResultsControl.Invoke(new MethodInvoker(() =>
            {
                emailToFromSearchResultsControl.radioSortBySimilarity.Visible = true;
                emailToFromSearchResultsControl.radioSortBySimilarity.Checked = true;
            }));
            // Either separator makes this a multi-term search. For "alice;bob" there are two
            // queries, and their results are intersected and merged.
            if (searchText.Contains(",") || searchText.Contains(";"))
            {
                List<SearchResultGeneric> responses = new List<SearchResultGeneric>(4);
                List<SearchResultGeneric> local_responses = null;
                // The value set here is replaced by the merge result below.
                List<List<KeyValuePair<uint, double?>>> finalSet = new List<List<KeyValuePair<uint, double?>>>(2);
                foreach (string kwsWC in searchText.Split(new char[] { ',', ';' }))
                {
                    // Empty pieces from separators next to each other or at the ends, as in "a,,b"
                    // or "a;", are skipped and send no query.
                    if (!string.IsNullOrEmpty(kwsWC))
                    {
                        local_responses = DataAccess.Instance.SearchTopicsAndItems(kwsWC, true, null, overrideExcludeFilter, true, searchTopics, true, new RalvotroFuzzyRelevanceType(FuzzyRelevanceTypesBuiltIn.DefaultLike)).ToList();
                        // Only the first two results of each query are kept, appended as a pair.
                        // The merge therefore receives 2 entries per non-empty term, in term
                        // order.
                        responses.Add(local_responses[0]); responses.Add(local_responses[1]);
                    }
                }
                finalSet = GlobalFormOperations.IntersectAndMergeMultiQueryTopicItemResponsesSet(responses);
                emailToFromSearchResultsControl.Invoke(new MethodInvoker(() =>
                {
                    // Turns on filtering in both panes before the results are loaded, so the
                    // loader can apply filters to the rows it adds.
                    emailToFromSearchResultsControl.TopicControl.UseFiltersForListViewSearchResults = true;
                    emailToFromSearchResultsControl.ItemsControl.UsesFilters = true;
                    // parsedKeyWords comes from RelevantKeyWords when that list has entries.
                    // Otherwise, and only when a received/sent specifier is set, it is parsed from
                    // SearchText. searchTextOnly carries that specifier, or null.
                    List<string> parsedKeyWords = null; string searchTextOnly = null;
                    if (parsedFilterRelevance != null)
                    {
                        if (parsedFilterRelevance.RelevantKeyWords != null && parsedFilterRelevance.RelevantKeyWords.Count > 0) { parsedKeyWords = parsedFilterRelevance.RelevantKeyWords.ToList(); }
                        if (!string.IsNullOrEmpty(parsedFilterRelevance.EmailReceivedOrSentSpecifier))
                        {
                            searchTextOnly = parsedFilterRelevance.EmailReceivedOrSentSpecifier;
                            if (parsedKeyWords == null && !string.IsNullOrEmpty(parsedFilterRelevance.SearchText))
                            {
                                // Splits on both separators, trims, upper-cases and drops empty
                                // pieces. For example " red; Blue ," gives ["RED", "BLUE"].
                                string[] kwsWC = parsedFilterRelevance.SearchText.Split(new char[] { ',', ';' }); parsedKeyWords = new List<string>(kwsWC.Length);
                                string trimUp;
                                foreach (string kwWC in kwsWC)
                                {
                                    trimUp = kwWC.Trim().ToUpperInvariant();
                                    if (!string.IsNullOrEmpty(trimUp)) { parsedKeyWords.Add(trimUp); }
                                }
                            }
                        }
                    }
                    // The final argument is 0 here, against 100 or 2000 in the keyword-tag search.
                    GlobalFormOperations.LoadTopicItemSearchResultsIntoControls(finalSet, emailToFromSearchResultsControl.TopicControl, emailToFromSearchResultsControl.ItemsControl, null, DataAccess.Instance, searchText, parsedKeyWords, searchTextOnly, searchItemsOnly, excludeFilter, 0);
                    emailToFromSearchResultsControl.LblItems.Text = "Emails having keyword tags like search";
                    emailToFromSearchResultsControl.LblTopics.Text = "Use this pane to look at email context";

                }));
            }
            else
            {
                // A single-term query that uses the same filter in the same argument slot as the
                // multi-term branch. The whole result sequence goes to the loader without merging.
                var responsesKeyWords = DataAccess.Instance.SearchTopicsAndItems(searchText, true, null, overrideExcludeFilter, true, searchTopics, true, new RalvotroFuzzyRelevanceType(FuzzyRelevanceTypesBuiltIn.DefaultLike));

                // Invoked through keyWordSearchResultsControl, but the block only updates the
                // e-mail panes.
                keyWordSearchResultsControl.Invoke(new MethodInvoker(() =>
                {
                    emailToFromSearchResultsControl.TopicControl.UseFiltersForListViewSearchResults = true;
                    emailToFromSearchResultsControl.ItemsControl.UsesFilters = true;
                    List<string> parsedKeyWords = null; string searchTextOnly = null;
                    // Same keyword and specifier parsing as in the multi-term branch, repeated
                    // inside this UI block.
                    if (parsedFilterRelevance != null)
                    {
                        if (parsedFilterRelevance.RelevantKeyWords != null && parsedFilterRelevance.RelevantKeyWords.Count > 0) { parsedKeyWords = parsedFilterRelevance.RelevantKeyWords.ToList(); }
                        if (!string.IsNullOrEmpty(parsedFilterRelevance.EmailReceivedOrSentSpecifier))
                        {
                            searchTextOnly = parsedFilterRelevance.EmailReceivedOrSentSpecifier;
                            if (parsedKeyWords == null && !string.IsNullOrEmpty(parsedFilterRelevance.SearchText))
                            {
                                string[] kwsWC = parsedFilterRelevance.SearchText.Split(new char[] { ',', ';' }); parsedKeyWords = new List<string>(kwsWC.Length);
                                string trimUp;
                                foreach (string kwWC in kwsWC)
                                {
                                    trimUp = kwWC.Trim().ToUpperInvariant();
                                    if (!string.IsNullOrEmpty(trimUp)) { parsedKeyWords.Add(trimUp); }
                                }
                            }
                        }
                    }
                    GlobalFormOperations.LoadTopicItemSearchResultsIntoControls(responsesKeyWords, emailToFromSearchResultsControl.TopicControl, emailToFromSearchResultsControl.ItemsControl, null, DataAccess.Instance, searchText, parsedKeyWords, searchTextOnly, searchItemsOnly, excludeFilter, 0);
                    emailToFromSearchResultsControl.LblItems.Text = "Emails having keyword tags like search";
                    emailToFromSearchResultsControl.LblTopics.Text = "Use this pane to look at email context";

                }));
            }
            // searchCompletedCount is shared with the other searches. The call that raises it to
            // exactly 4 puts back the global filters. Any other value leaves
            // GlobalFormOperations.ExcludeFilter and IncludeFilter as they are.
            searchCompletedCount += 1;
            if (searchCompletedCount == 4)
            {
                GlobalFormOperations.ExcludeFilter = origExcludeFilter;
                GlobalFormOperations.IncludeFilter = origIncludeFilter;
            }
            // Counts are read after the synchronous Invoke calls above, so they reflect the rows
            // just loaded: top-level tree nodes plus list rows.
            int topicsCount = 0; int itemsCount = 0;
            if (emailToFromSearchResultsControl.TopicControl.GetTreeViewTopics().Nodes != null)
            {
                topicsCount = emailToFromSearchResultsControl.TopicControl.GetTreeViewTopics().Nodes.Count;
            }
            if (emailToFromSearchResultsControl.ItemsControl.lstItems.Items != null)
            {
                itemsCount = emailToFromSearchResultsControl.ItemsControl.lstItems.Items.Count;
            }
            Invoke(new MethodInvoker(() =>
            {
                // The label text pads the count with spaces, and the sub-label's X position is
                // nudged by digit count. For example, 7 results moves it to 555 and 1234 moves it
                // to 549. Two- or three-digit totals keep 552.
                lblEmailResults.Text = "Email-                             (" + (topicsCount + itemsCount).ToString() + ")"; lblEmailSubLabel.Left = 552;
                if ((topicsCount + itemsCount).ToString().Length == 1) { lblEmailSubLabel.Left += 3; }
                else if ((topicsCount + itemsCount).ToString().Length == 4) { lblEmailSubLabel.Left -= 3; }
                searchingGif3.Visible = false;
            }));
        }

        /// <summary>
        /// Searches keyword tags across all non-mail types, loads the results into the keyword
        /// panes, and shows the combined count. Text with three or more words is also searched word
        /// by word.
        /// </summary>
        private void SearchKeywordTags(string searchText, SearchFilterRelevanceParsed parsedFilterRelevance, bool searchItemsOnly, bool searchTopics, SearchFilter origExcludeFilter, SearchFilter origIncludeFilter, bool isLast)
        {
            keyWordSearchResultsControl.Invoke(new MethodInvoker(() =>
            {
                keyWordSearchResultsControl.radioSortBySimilarity.Visible = true;
                keyWordSearchResultsControl.radioSortBySimilarity.Checked = true;
            }));
            // emailType marks Email and Event. It is added to the exclude filter and is also
            // passed to the loader as its type specification.
            InformationTypesSpecification emailType = new InformationTypesSpecification(GlobalsAkin.InfoTypesMap);
            emailType.SetType(GlobalsAkin.Email); emailType.SetType(GlobalsAkin.Event);
            SearchFilter overrideExcludeFilter = null;
            // When a global exclude filter exists, its Copy() gets Email and Event added, so the
            // object held in GlobalFormOperations.ExcludeFilter is not the one modified here.
            // Otherwise a fresh filter holding only those two types is used.
            if (GlobalFormOperations.ExcludeFilter != null)
            {
                overrideExcludeFilter = GlobalFormOperations.ExcludeFilter.Copy();
                overrideExcludeFilter.TypesToFilter.SetType(GlobalsAkin.Email);
                overrideExcludeFilter.TypesToFilter.SetType(GlobalsAkin.Event);
            }
            else
            {
                overrideExcludeFilter = new SearchFilter(new InformationTypesSpecification(GlobalsAkin.InfoTypesMap), GlobalsAkin.InfoTypesMap);
                overrideExcludeFilter.TypesToFilter = emailType;
            }
            List<SearchResultGeneric> responses = null;
            List<List<KeyValuePair<uint, double?>>> finalSet = null;
            if (searchText.Contains(",") || searchText.Contains(";"))
            {
                responses = new List<SearchResultGeneric>(4); finalSet = new List<List<KeyValuePair<uint, double?>>>(2);
                // Each comma- or semicolon-separated term is queried with the exclude filter. The
                // resulting pairs are merged, and the loader is given a final argument of 2000.
                responses = DoMultiKeywordTagSearch(searchText, overrideExcludeFilter, null, searchTopics);
                finalSet = GlobalFormOperations.IntersectAndMergeMultiQueryTopicItemResponsesSet(responses);
                keyWordSearchResultsControl.Invoke(new MethodInvoker(() =>
                {
                    keyWordSearchResultsControl.TopicControl.UseFiltersForListViewSearchResults = true;
                    keyWordSearchResultsControl.ItemsControl.UsesFilters = true;
                    List<string> parsedKeyWords = null; string searchTextOnly = null;
                    // Same keyword and received/sent parsing as in SearchEmailToFrom:
                    // RelevantKeyWords first, otherwise the upper-cased pieces of SearchText when
                    // a specifier is present.
                    if (parsedFilterRelevance != null)
                    {
                        if (parsedFilterRelevance.RelevantKeyWords != null && parsedFilterRelevance.RelevantKeyWords.Count > 0) { parsedKeyWords = parsedFilterRelevance.RelevantKeyWords.ToList(); }
                        if (!string.IsNullOrEmpty(parsedFilterRelevance.EmailReceivedOrSentSpecifier))
                        {
                            searchTextOnly = parsedFilterRelevance.EmailReceivedOrSentSpecifier;
                            if (parsedKeyWords == null && !string.IsNullOrEmpty(parsedFilterRelevance.SearchText))
                            {
                                string[] kwsWC = parsedFilterRelevance.SearchText.Split(new char[] { ',', ';' });
                                parsedKeyWords = new List<string>(kwsWC.Length);
                                string trimUp;
                                foreach (string kwWC in kwsWC)
                                {
                                    trimUp = kwWC.Trim().ToUpperInvariant();
                                    if (!string.IsNullOrEmpty(trimUp)) { parsedKeyWords.Add(trimUp); }
                                }
                            }
                        }
                    }
                    GlobalFormOperations.LoadTopicItemSearchResultsIntoControls(finalSet, keyWordSearchResultsControl.TopicControl, keyWordSearchResultsControl.ItemsControl, null, DataAccess.Instance, searchText, parsedKeyWords, searchTextOnly, searchItemsOnly, emailType, 2000);
                    keyWordSearchResultsControl.LblItems.Text = "Items having keyword tags like search";
                    keyWordSearchResultsControl.LblTopics.Text = "Topics having keyword tags like search";


                }));
            }
            else
            {
                bool doMultiQuery = false;
                // Counts spaces as the length lost by removing them. "red blue green" has 2 spaces
                // and so becomes a multi-query, while "red blue" with 1 space does not.
                int numSpaces = searchText.Length - searchText.Replace(" ", string.Empty).Length;
                if (numSpaces >= 2) { doMultiQuery = true; }
                // The whole phrase is always queried. Its result is loaded directly when there is
                // no multi-query, and otherwise joins the per-word results.
                var responsesKeyWords = DataAccess.Instance.SearchTopicsAndItems(searchText, true, overrideExcludeFilter, null, true, searchTopics, true);

                if (doMultiQuery)
                {
                    responses = new List<SearchResultGeneric>(4); finalSet = new List<List<KeyValuePair<uint, double?>>>(2);
                    // Spaces become commas so DoMultiKeywordTagSearch queries each word. Double
                    // spaces give empty pieces, which it skips.
                    string commaSeparatedText = searchText.Replace(" ", ",");
                    responses = DoMultiKeywordTagSearch(commaSeparatedText, overrideExcludeFilter, null, searchTopics);
                    // The phrase query's first two results are appended after the per-word pairs,
                    // so the merge sees the whole phrase as one more term.
                    responses.Add(responsesKeyWords.ElementAt(0)); responses.Add(responsesKeyWords.ElementAt(1));
                    finalSet = GlobalFormOperations.IntersectAndMergeMultiQueryTopicItemResponsesSet(responses);
                }
                keyWordSearchResultsControl.Invoke(new MethodInvoker(() =>
                {
                    keyWordSearchResultsControl.TopicControl.UseFiltersForListViewSearchResults = true;
                    keyWordSearchResultsControl.ItemsControl.UsesFilters = true;
                    List<string> parsedKeyWords = null; string searchTextOnly = null;
                    if (parsedFilterRelevance != null)
                    {
                        if (parsedFilterRelevance.RelevantKeyWords != null && parsedFilterRelevance.RelevantKeyWords.Count > 0) { parsedKeyWords = parsedFilterRelevance.RelevantKeyWords.ToList(); }
                        if (!string.IsNullOrEmpty(parsedFilterRelevance.EmailReceivedOrSentSpecifier))
                        {
                            searchTextOnly = parsedFilterRelevance.EmailReceivedOrSentSpecifier;
                            if (parsedKeyWords == null && !string.IsNullOrEmpty(parsedFilterRelevance.SearchText))
                            {
                                string[] kwsWC = parsedFilterRelevance.SearchText.Split(new char[] { ',', ';' });
                                parsedKeyWords = new List<string>(kwsWC.Length);
                                string trimUp;
                                foreach (string kwWC in kwsWC)
                                {
                                    trimUp = kwWC.Trim().ToUpperInvariant();
                                    if (!string.IsNullOrEmpty(trimUp)) { parsedKeyWords.Add(trimUp); }
                                }
                            }
                        }
                    }
                    // The single query is loaded with a final argument of 100, and the merged set
                    // with 2000.
                    if (!doMultiQuery)
                    {
                        GlobalFormOperations.LoadTopicItemSearchResultsIntoControls(responsesKeyWords, keyWordSearchResultsControl.TopicControl, keyWordSearchResultsControl.ItemsControl, null, DataAccess.Instance, searchText, parsedKeyWords, searchTextOnly, searchItemsOnly, emailType, 100);
                    }
                    else
                    {
                        GlobalFormOperations.LoadTopicItemSearchResultsIntoControls(finalSet, keyWordSearchResultsControl.TopicControl, keyWordSearchResultsControl.ItemsControl, null, DataAccess.Instance, searchText, parsedKeyWords, searchTextOnly, searchItemsOnly, emailType, 2000);
                    }
                    keyWordSearchResultsControl.LblItems.Text = "Items having keyword tags like search";
                    keyWordSearchResultsControl.LblTopics.Text = "Topics having keyword tags like search";

                }));
            }
            // Same shared counter as the e-mail search. Whichever of the searches reaches 4
            // restores the original global filters.
            searchCompletedCount += 1;
            if (searchCompletedCount == 4)
            {
                GlobalFormOperations.ExcludeFilter = origExcludeFilter;
                GlobalFormOperations.IncludeFilter = origIncludeFilter;
            }
            int topicsCount = 0; int itemsCount = 0;
            if (keyWordSearchResultsControl.TopicControl.GetTreeViewTopics().Nodes != null)
            {
                topicsCount = keyWordSearchResultsControl.TopicControl.GetTreeViewTopics().Nodes.Count;
            }
            if (keyWordSearchResultsControl.ItemsControl.lstItems.Items != null)
            {
                itemsCount = keyWordSearchResultsControl.ItemsControl.lstItems.Items.Count;
            }
            Invoke(new MethodInvoker(() =>
            {
                // Shows top-level topic nodes plus item rows, read after the loading Invoke has
                // finished.
                lblKeywordResults.Text = "Keyword Tag Results (" + (topicsCount + itemsCount).ToString() + ")";
                searchingGif4.Visible = false;
            }));
        }

        /// <summary>
        /// Runs one topic-and-item query per non-empty piece of searchText, split on commas and
        /// semicolons. It returns the first two results of each query in order, two entries per
        /// term. Text with no separators gives a single pair, and an empty string gives an empty
        /// list.
        /// </summary>
        private List<SearchResultGeneric> DoMultiKeywordTagSearch(string searchText, SearchFilter excludeFilter, SearchFilter includeFilter, bool searchTopics)
        {
            List<SearchResultGeneric> responses = new List<SearchResultGeneric>(4);
            List<SearchResultGeneric> local_responses = null;

            foreach (string kwsWC in searchText.Split(new char[] { ',', ';' }))
            {
                if (!string.IsNullOrEmpty(kwsWC))
                {
                    local_responses = DataAccess.Instance.SearchTopicsAndItems(kwsWC, true, excludeFilter, includeFilter, true, searchTopics, true).ToList();
                    responses.Add(local_responses[0]); responses.Add(local_responses[1]);
                }
            }
            return responses;
        }

        /// <summary>
        /// Decides whether one item is shown. First comes a type and extension stage, then a
        /// keyword and mail-direction stage. It returns false unless both stages accept the item.
        /// </summary>
        private bool CheckItemPassesFilter(InfoObjectRalvotro item, SearchFilter excludeFilter, 
            SearchFilter includeFilter, SearchFilterRelevanceParsed parsedFilterRelevance)
        {
            bool res = false; bool isValid = false; bool wasExcluded = false;
            // Filters found in parsedFilterRelevance replace the ones passed in, each one
            // separately.
            SearchFilter excludeFilterLocal = excludeFilter;
            SearchFilter includeFilterLocal = includeFilter;
            if (parsedFilterRelevance != null)
            {
                if (parsedFilterRelevance.ExcludeFilter != null)
                {
                    excludeFilterLocal = parsedFilterRelevance.ExcludeFilter;
                }
                if (parsedFilterRelevance.IncludeFilter != null)
                {
                    includeFilterLocal = parsedFilterRelevance.IncludeFilter;
                } 
            }
            // With neither filter present, the first stage passes every item.
            if (excludeFilterLocal != null || includeFilterLocal != null) { isValid = true; }
            if (isValid && excludeFilterLocal != null)
            { 
                // An exclude type set that is not empty excludes the item if it shares any type.
                // An extension list excludes the item when it contains the item's extension
                // followed by a comma, for example "pdf," inside "doc,pdf,".
                if (!excludeFilterLocal.TypesToFilter.IsNone && excludeFilterLocal.TypesToFilter.ContainsAnyTypes(item.GeneralItemTypes))
                {
                    wasExcluded = true;
                }
                if (!string.IsNullOrEmpty(excludeFilterLocal.FileExtensionFilters) && !string.IsNullOrEmpty(item.FileExtension) && excludeFilterLocal.FileExtensionFilters.Contains(item.FileExtension + ","))
                {
                    wasExcluded = true;
                }
            }
            // The first stage passes in several cases: when there are no filters; when the include
            // types or include extensions match; when an exclude filter with types or extensions
            // did not exclude the item; or when the item has the TopicOnly type, whatever the
            // exclusion.
            if (!isValid ||
                (isValid && ((includeFilterLocal != null && !includeFilterLocal.TypesToFilter.IsNone && includeFilterLocal.TypesToFilter.ContainsAnyTypes(item.GeneralItemTypes)) ||
                (includeFilterLocal != null && !string.IsNullOrEmpty(includeFilterLocal.FileExtensionFilters) && !string.IsNullOrEmpty(item.FileExtension) && includeFilterLocal.FileExtensionFilters.Contains(item.FileExtension + ","))
                || (excludeFilterLocal != null && !excludeFilterLocal.TypesToFilter.IsNone && !wasExcluded)
                || (excludeFilterLocal != null && !string.IsNullOrEmpty(excludeFilterLocal.FileExtensionFilters) && !wasExcluded) || (isValid && item.GeneralItemTypes.GetIsType(GlobalsAkin.TopicOnly)))) )
            {
                if (parsedFilterRelevance != null)
                {
                    // The second stage applies only when there are relevant keywords or a
                    // received/sent specifier. Otherwise the item is accepted at once.
                    if ((parsedFilterRelevance.RelevantKeyWords != null && parsedFilterRelevance.RelevantKeyWords.Count > 0)
                        || !string.IsNullOrEmpty(parsedFilterRelevance.EmailReceivedOrSentSpecifier))
                    {
                        // With no specifier, the outer condition guarantees RelevantKeyWords has
                        // entries. Each keyword is compared against the upper-cased KeyWords of
                        // the item.
                        if (string.IsNullOrEmpty(parsedFilterRelevance.EmailReceivedOrSentSpecifier))
                        {
                            bool keyWordMatch = false;
                            foreach (string keyWord in parsedFilterRelevance.RelevantKeyWords)
                            {
                                if (item.KeyWords.ToUpperInvariant().Contains(keyWord)) { keyWordMatch = true; break; } 
                                else { keyWordMatch = false; }
                            }
                            if (!keyWordMatch) { return res; }
                            res = true;
                        }
                        else
                        {
                            // With a specifier set, only e-mail items can pass. Non-e-mail items
                            // leave res false.
                            if (item.IsEmail && !string.IsNullOrEmpty(parsedFilterRelevance.EmailReceivedOrSentSpecifier))
                            {
                                bool keyWordMatch = false;
                                if (parsedFilterRelevance.RelevantKeyWords != null && parsedFilterRelevance.RelevantKeyWords.Count > 0)
                                {
                                    foreach (string keyWord in parsedFilterRelevance.RelevantKeyWords)
                                    {
                                        // A match also needs CurrentValue to contain "[" +
                                        // specifier + ":". For example, specifier X requires "[X:"
                                        // somewhere in the value.
                                        if (item.KeyWords.ToUpperInvariant().Contains(keyWord)
                                            && item.CurrentValue.Contains("[" + parsedFilterRelevance.EmailReceivedOrSentSpecifier + ":")) { keyWordMatch = true; break; }
                                        else { keyWordMatch = false; } 
                                    }
                                }
                                else if (item.CurrentValue.Contains("[" + parsedFilterRelevance.EmailReceivedOrSentSpecifier + ":")
                                    && item.KeyWords.ToUpperInvariant().Contains(parsedFilterRelevance.SearchText.ToUpperInvariant()))
                                {
                                    keyWordMatch = true;
                                }
                                if (!keyWordMatch) { return res; }
                                res = true;
                            }
                        }
                    }
                    else { res = true; }
                } else { res = true; }
            }
           
            return res;
        }

        /// <summary>
        /// Returns the text after the last '/' in url. For example "a/b/ID" gives "ID". A url with
        /// no slash, or one that ends in a slash, gives an empty string.
        /// </summary>
        private string ParseEntryIdFromMapiUrl(string url)
        {
            string entryId = string.Empty; int firstIndex = - 1;
            // Scans from the end so the first slash found is the last one in the string.
            for (int i = url.Length - 1; i > -1; i--)
            {
                if (url.Substring(i, 1) == "/") { firstIndex = i; break; }
            }
            if (firstIndex > -1)
            {
                entryId = url.Substring(firstIndex + 1, url.Length - (firstIndex + 1));
            }
            return entryId;
        }

        /// <summary>
        /// Turns each character of the string into two upper-case hex digits, so the output is
        /// twice the input length. An empty input gives an empty string.
        /// </summary>
        private string GetEntryIdFromEncodedStringWDS30(string strEIDEncoded)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(strEIDEncoded.Length);
            ulong maskA = 0xac00L, maskB, iVal, limit = ((ulong)strEIDEncoded.Length);
            for (ulong i = 0; i < limit; i++)
            {
                iVal = strEIDEncoded[((int)i)];
                // Subtracts 0xAC00 from the character's 16-bit value, then keeps the low byte. For
                // example, character 0xAC4F gives 0x4F, which is written as "4F". For characters
                // below 0xAC00 the ulong subtraction wraps, but the low byte still equals the
                // character's own low byte.
                maskB = ((iVal & 0xffffL) - maskA) & 0xffL;
                sb.AppendFormat("{0:X2}", maskB);
            }
            return sb.ToString();
        }
    }
}
