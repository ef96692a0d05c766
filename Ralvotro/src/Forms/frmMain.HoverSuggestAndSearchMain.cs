/*
 * Builds the person-name suggestion popups, applies a chosen suggestion, and starts the main
 * search across the four result areas. OpenAdditionalHoverSuggestForms looks up names similar to
 * the typed text. It either fills the main popup with combined full-name suggestions or opens up
 * to two extra popups to its right, one for each list of name-part matches.
 * SetSelectedSuggestedObjectHandler uses GetSuggestHoverIndex to tell which popup the choice came
 * from. A choice from the main popup runs SearchMain. A choice from an extra popup swaps one word
 * of the search text and asks HandleHoverSuggest for fresh suggestions. SearchMain clears every
 * result area through ClearAllResults, applies any filters parsed from the text, and then starts
 * one background thread for the visible area and another for all other areas. The popup fields,
 * interruptHoverSuggest and the global filters are shared with the keystroke and timer code.
 */
using DorneRix.Ralvotro.CommonOperationsAndControls;
using DorneRix.Ralvotro.Engine.AutomatedScan;
using DorneRix.Ralvotro.Engine.Data;
using DorneRix.Ralvotro.Engine.SearchIndexes;
using DorneRix.Ralvotro.WCFAkinService;

namespace DorneRix.Ralvotro.Forms
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using System.Drawing;

    using DorneRix.Ralvotro.WCFSharedContracts;
    using DorneRix.Ralvotro.CommonTypes;
    using DorneRix.Ralvotro.CommonAnalytics;
    using DorneRix.Ralvotro.CommonAnalytics.Compare;

    public partial class frmMain : RalvotroFormBase
    {
        /// <summary>
        /// Runs on whatever thread calls it; every popup is created, moved or closed through
        /// Invoke. interruptHoverSuggest is checked between stages, so a newer keystroke stops the
        /// pass and the popups are left as they were.
        /// </summary>
        public void OpenAdditionalHoverSuggestForms(string searchText, TextBox textBox, Point location)
        {
            // Counts spaces in the trimmed text. For example, "anna maria lopez" has two spaces
            // and is handled, while "a b c d" has three and only closes the extra popups.
            int spaceCount = searchText.Trim().Count(i => i == ' ');

            if (spaceCount < 3 && !interruptHoverSuggest)
            {
                // Scanning is paused for as long as suggestions are being computed, so index
                // lookups do not compete with the scanner.
                ScanManager.Instance.PauseProcessing();
                // The resume timer lifts this pause as it lifts a keystroke's.
                PauseScanAndStartTimer();

                // Both lists start empty, and FindSimilarPersonNames fills them in place. The
                // first list feeds additionalSuggestHover1 and the second feeds
                // additionalSuggestHover2.
                List<ClusterItemPersonNameEvaluation> nameFoundCopy = new List<ClusterItemPersonNameEvaluation>(20);
                List<ClusterItemPersonNameEvaluation> sndNameFoundCopy = new List<ClusterItemPersonNameEvaluation>(20);


                SearchIndexManager.FindSimilarPersonNames(searchText, nameFoundCopy, sndNameFoundCopy);

                List<ClusterItemPersonNameEvaluation> combinedItems = null;
                // Combined full-name suggestions are built only when the text has at least one
                // space, meaning there are two or more name parts to pair up.
                if (spaceCount > 0)
                {
                    combinedItems = SearchIndexManager.GetPersonNameSuggestionsFromSimilarNamePartsFound(nameFoundCopy, sndNameFoundCopy).ToList();
                }

                // The lookup can take a while, so a keystroke that arrived during it cancels the
                // pass before any popup changes.
                if (interruptHoverSuggest)
                {
                    return;
                }

                if (combinedItems != null && combinedItems.Count > 0)
                {
                    // The capacity matches the number of combined items, because each item adds
                    // exactly one string.
                    List<string> uniqueAll = new List<string>(combinedItems.Count);
                    foreach (ClusterItemPersonNameEvaluation item in combinedItems)
                    {
                        // Each name is lowercased before title-casing, so the normalizer always
                        // receives lowercase input whatever case the index stored.
                        uniqueAll.Add(StringNormalization.NormalizeToTitleCaseLongString(item.NameFound.ToLowerInvariant()));
                    }
                    // Combined suggestions replace the main popup's list. The extra popups are
                    // then closed, because the part-by-part lists no longer apply.
                    suggestHover.SuggestionsListControl.ShowValueSuggestionsWithSearchResults(uniqueAll, true, false, false, false);

                    CloseAdditionalSuggestHovers();

                    return;
                }

                if (nameFoundCopy.Count > 0 || sndNameFoundCopy.Count > 0)
                {
                    if (nameFoundCopy.Count > 0)
                    {
                        MethodInvoker hoverUpdate_1 = null;

                        // Moves the anchor one popup width to the right. For example, with X =
                        // 100, a main popup width of 200 and a separation of 10, this popup goes
                        // to X = 310.
                        location = new Point(location.X + suggestHover.Width + suggestHoverSeparation, location.Y);

                        var uniqueFirstNames = new List<string>(nameFoundCopy.Count);
                        foreach (ClusterItemPersonNameEvaluation item in nameFoundCopy)
                        {
                            if (interruptHoverSuggest)
                            {
                                return;
                            }
                            uniqueFirstNames.Add(StringNormalization.NormalizeToTitleCaseLongString(item.NameFound.ToLowerInvariant()));
                        }

                        // The popup is created inside Invoke, so it is built on the UI thread. Its
                        // selection event is routed to SetSelectedSuggestedObjectHandler, just
                        // like the main popup's.
                        if (additionalSuggestHover1 == null || additionalSuggestHover1.IsDisposed)
                        {
                            Invoke(new MethodInvoker(() =>
                            {
                                additionalSuggestHover1 = new HoverSuggestionsForm(RalvotroMode.TokenSuggest, null, TokenSrcEnum.FirstName, false, false);
                                additionalSuggestHover1.HoverSuggestSelectedEvent += SetSelectedSuggestedObjectHandler;
                            }));
                        }

                        // An interruption after creation closes the new popup rather than leaving
                        // it empty on screen.
                        if (interruptHoverSuggest)
                        {
                            if (additionalSuggestHover1 != null && !additionalSuggestHover1.IsDisposed)
                            {
                                Invoke(new MethodInvoker(() => additionalSuggestHover1.Close()));
                            }
                            return;
                        }

                        if (additionalSuggestHover1 != null && !additionalSuggestHover1.IsDisposed)
                        {
                            // Invoke runs this lambda synchronously, so it reads location before
                            // the second-popup branch moves it further right.
                            hoverUpdate_1 = () =>
                            {
                                additionalSuggestHover1.Location = location;
                                additionalSuggestHover1.SuggestionsListControl.ShowValueSuggestionsWithSearchResults(uniqueFirstNames, true, false, false, false);
                            };
                            Invoke(hoverUpdate_1);
                        }
                    }
                    else
                    {
                        // No first-list matches means any earlier first-list popup is now stale.
                        if (additionalSuggestHover1 != null && !additionalSuggestHover1.IsDisposed)
                        {
                            additionalSuggestHover1.Invoke(new MethodInvoker(() => additionalSuggestHover1.Close()));
                        }
                    }

                    MethodInvoker hoverUpdate_2 = null;

                    if (sndNameFoundCopy.Count > 0)
                    {
                        // Continuing the example, a first popup at X = 310 that is 150 wide puts
                        // this one at X = 470. Without a first popup, it would sit at X = 310.
                        if (nameFoundCopy.Count > 0)
                        {
                            // show above the last one shown
                            location = new Point(location.X + additionalSuggestHover1.Width + suggestHoverSeparation, location.Y);
                        }
                        else
                        {
                            // show above the first one shown
                            location = new Point(location.X + suggestHover.Width + suggestHoverSeparation, location.Y);
                        }

                        if (interruptHoverSuggest)
                        {
                            return;
                        }

                        var uniqueLastNames = new List<string>(sndNameFoundCopy.Count);
                        foreach (ClusterItemPersonNameEvaluation item in sndNameFoundCopy)
                        {
                            if (interruptHoverSuggest)
                            {
                                return;
                            }
                            uniqueLastNames.Add(StringNormalization.NormalizeToTitleCaseLongString(item.NameFound.ToLowerInvariant()));
                        }

                        // This popup is created and checked for interruption exactly as
                        // additionalSuggestHover1 was above.
                        if (additionalSuggestHover2 == null || additionalSuggestHover2.IsDisposed)
                        {
                            Invoke(new MethodInvoker(() =>
                            {
                                additionalSuggestHover2 = new HoverSuggestionsForm(RalvotroMode.TokenSuggest, null, TokenSrcEnum.FirstName, false, false);
                                additionalSuggestHover2.HoverSuggestSelectedEvent += SetSelectedSuggestedObjectHandler;
                            }));
                        }

                        if (interruptHoverSuggest)
                        {
                            if (additionalSuggestHover2 != null && !additionalSuggestHover2.IsDisposed)
                            {
                                Invoke(new MethodInvoker(() => additionalSuggestHover2.Close()));
                            }
                            return;
                        }

                        if (additionalSuggestHover2 != null && !additionalSuggestHover2.IsDisposed)
                        {
                            // Invoke is synchronous here too, so the captured location and
                            // uniqueLastNames are read before the method returns.
                            hoverUpdate_2 = () =>
                            {
                                additionalSuggestHover2.Location = location;
                                additionalSuggestHover2.SuggestionsListControl.ShowValueSuggestionsWithSearchResults(uniqueLastNames, true, false, false, false);
                            };
                            Invoke(hoverUpdate_2);
                        }

                    }
                    else
                    {
                        // No second-list matches means any earlier second-list popup is closed.
                        if (additionalSuggestHover2 != null && !additionalSuggestHover2.IsDisposed)
                        {
                            additionalSuggestHover2.Invoke(new MethodInvoker(() => additionalSuggestHover2.Close()));
                        }

                    }
                }
                else
                {
                    // Neither list found anything, so both extra popups are closed. The main popup
                    // is left alone.
                    if (additionalSuggestHover1 != null && !additionalSuggestHover1.IsDisposed)
                    {
                        additionalSuggestHover1.Invoke(new MethodInvoker(() => additionalSuggestHover1.Close()));
                    }
                    if (additionalSuggestHover2 != null && !additionalSuggestHover2.IsDisposed)
                    {
                        additionalSuggestHover2.Invoke(new MethodInvoker(() => additionalSuggestHover2.Close()));
                    }
                }
            }
            else
            {
                // Three or more spaces, or an interruption, means the extra popups do not apply
                // and both are closed.
                if (additionalSuggestHover1 != null && !additionalSuggestHover1.IsDisposed)
                {
                    additionalSuggestHover1.Invoke(new MethodInvoker(() => additionalSuggestHover1.Close()));
                }
                if (additionalSuggestHover2 != null && !additionalSuggestHover2.IsDisposed)
                {
                    additionalSuggestHover2.Invoke(new MethodInvoker(() => additionalSuggestHover2.Close()));
                }
            }
        }

        /// <summary>
        /// Tells which popup holds keyboard focus. The main popup is checked first and returns 0;
        /// the extra popups return 1 or 2. The result is -1 when no popup has focus.
        /// </summary>
        private int GetSuggestHoverIndex()
        {
            if (suggestHover != null && suggestHover.ContainsFocus)
            {
                return 0;
            }
            else if (additionalSuggestHover1 != null && additionalSuggestHover1.ContainsFocus)
            {
                return 1;
            }
            else if (additionalSuggestHover2 != null && additionalSuggestHover2.ContainsFocus)
            {
                return 2;
            }

            return -1;
        }

        /// <summary>
        /// Registered as the selection callback for all three popups. The popup that has focus
        /// decides the outcome: the main popup starts a full search, and an extra popup edits one
        /// word of the text.
        /// </summary>
        private void SetSelectedSuggestedObjectHandler(InfoObjectRalvotro selectedSuggestObject)
        {
            // The text is saved before either branch overwrites the box, because both branches
            // need the words that were searched before the choice.
            string searchWords_PreviousSearch = txtFindTopics.Text;
            int suggestHoverIndex = GetSuggestHoverIndex();
            if (suggestHoverIndex == 0)
            {
                // The chosen value is stripped of email-related tokens before it becomes the
                // search text.
                txtFindTopics.Text = StringNormalization.StripEmailItemRelatedTokensFromString(selectedSuggestObject.CurrentValue);
                // Passes false for changeTextInSearchBox because the box was already set on the
                // line above.
                SearchMain(txtFindTopics.Text, false, false);

                //if there is previous content searched and options are within search settings, then enhance the search with the name parts
                ItemsListControl list = nameSearchResultsControl.ItemsControl;
                var listView = list.lstItems;
                // Extra results are appended only when the name list holds between 1 and 15 items,
                // shows search results, and there was earlier search text.
                if (listView.Items.Count > 0 && listView.Items.Count <= 15 && list.ShowingSearchResults && !string.IsNullOrEmpty(searchWords_PreviousSearch))
                {
                    InfoValueString valueNamePart = selectedSuggestObject;
                    // Matches tokens of the earlier text against the chosen value. Only target
                    // tokens that are neither exact (similarity 1) nor contained are kept, so the
                    // follow-up search covers only the new name parts.
                    var tokenComparisons = RalvotroStringComparer.GetClosestCorrespondingTokensFromTarget(searchWords_PreviousSearch, valueNamePart.CurrentValue).ToList();
                    if (tokenComparisons.Count > 0)
                    {
                        var nameSuggestParts = new List<string>(tokenComparisons.Count);
                        foreach (var item in tokenComparisons)
                        {
                            if (item.Similarity < 1 && !item.IsContained)
                            {
                                nameSuggestParts.Add(item.TargetToken);
                            }
                        }


                        // The follow-up search uses the global filters as they stand, including
                        // any filters SearchMain just applied from the text.
                        var origIncludeFilter = GlobalFormOperations.IncludeFilter;
                        var origExcludeFilter = GlobalFormOperations.ExcludeFilter;
                        ICollection<SearchResultGeneric> searchResults = DataAccess.Instance.SearchTopicsAndItems(StringComposition.ComposeStringFromTokens(nameSuggestParts), false,
                            origExcludeFilter, origIncludeFilter, true, true, true);

                        var searchCompareResult = GlobalFormOperations.GetInfoObjectSearchResultsFromSearchResponses(searchResults, false, true, DataAccess.Instance, false);
                        if (searchCompareResult != null)
                        {
                            foreach (InfoObjectSearchCompareResult item in searchCompareResult)
                            {
                                // Each result is added both to the list view and to
                                // ItemSearchResults, which keeps the two collections in step.
                                list.AddItemToListView(item.ResultInfoObject, true, false, false, Color.Black, list.lstItems.HeaderStyle == ColumnHeaderStyle.Clickable);

                                list.ItemSearchResults.Add(item);
                            }

                        }
                    }

                }

                // All three popups are closed, disposed and cleared once the choice is handled.
                // DoSearch does the same, without any focus check.
                if (suggestHover != null && !suggestHover.IsDisposed)
                {
                    this.suggestHover.Close();
                    if (this.suggestHover != null)
                    {
                        this.suggestHover.Dispose();
                        this.suggestHover = null;
                    }
                }
                if (additionalSuggestHover1 != null && !additionalSuggestHover1.IsDisposed)
                {
                    additionalSuggestHover1.Close();
                    if (additionalSuggestHover1 != null)
                    {
                        additionalSuggestHover1.Dispose();
                        additionalSuggestHover1 = null;
                    }
                }
                if (additionalSuggestHover2 != null && !additionalSuggestHover2.IsDisposed)
                {
                    additionalSuggestHover2.Close();
                    if (additionalSuggestHover2 != null)
                    {
                        additionalSuggestHover2.Dispose();
                        additionalSuggestHover2 = null;
                    }
                }
            }
            else
            {
                // Rebuilds the earlier text as words, splitting on spaces and commas and dropping
                // empty entries such as the one between ", ".
                string[] words = searchWords_PreviousSearch.Split(new char[] { ' ', ',' });
                var wordsList = new List<string>(words.Length);
                for (int i = 0; i < words.Length; i++)
                {
                    if (!string.IsNullOrEmpty(words[i]))
                    {
                        wordsList.Add(words[i]);
                    }
                }

                // The popup index picks the word to replace: popup 1 replaces the first word and
                // popup 2 the second. For example, "jon smth" with "Smith" chosen from popup 2
                // becomes "jon Smith". Any other index replaces the first word.
                if (suggestHoverIndex > 0 && (suggestHoverIndex - 1) < wordsList.Count)
                {
                    wordsList[suggestHoverIndex - 1] = selectedSuggestObject.CurrentValue;
                }
                else
                {
                    wordsList[0] = selectedSuggestObject.CurrentValue;
                }

                // The words are joined back with single spaces, and the trailing space is trimmed.
                string searchText = string.Empty;
                foreach (var item in wordsList)
                {
                    searchText += item + " ";
                }
                searchText = searchText.Trim();

                txtFindTopics.Text = searchText;
                // Called directly with no key arguments, on the current thread, so suggestions are
                // refreshed for the edited text at the box's screen position.
                HandleHoverSuggest(null, txtFindTopics, panelFormBody.PointToScreen(txtFindTopics.Location));
            }

        }

        /// <summary>
        /// Lets callers on any thread show a search in this window. All the work runs on the UI
        /// thread through Invoke, and the window is then moved to newLocation.
        /// </summary>
        public void SendSearchToUI(string searchText, Point newLocation)
        {
            Invoke(new MethodInvoker(() =>
            {
                TextBox searchTextBox = txtFindTopics;
                searchTextBox.Text = searchText;

                // The box is emptied and restyled from the placeholder look. SearchMain then
                // writes searchText back, because changeTextInSearchBox is true.
                searchTextBox.Text = string.Empty;
                searchTextBox.Font = new Font(searchTextBox.Font.FontFamily, searchTextBox.Font.Size, FontStyle.Regular);
                searchTextBox.ForeColor = Color.Black;

                SearchMain(searchText, true,false);

                if (WindowState == FormWindowState.Minimized)
                {
                    WindowState = FormWindowState.Normal;
                }

                Location = newLocation;

                // set this ralvotro form to the top left of the last clicked element
                TopMost = true;
                // TopMost is switched on and straight off again, so the window comes to the front
                // without staying above other windows.
                BringToFront();
                TopMost = false;

            }));
        }

        /// <summary>
        /// Starts a search and returns without waiting for it. Result areas are cleared first, and
        /// each area is filled later by its own search thread.
        /// </summary>
        public void SearchMain(string searchText, bool changeTextInSearchBox, bool searchItemsOnly)
        {
            #region Setup Searching

            // The flag is set for the setup work below and cleared before every return.
            searching = true;

            ClearAllResults();

            this.searchCompletedCount = 0;

            bool searchTopics = true;
            if (searchItemsOnly)
            {
                searchTopics = false;
            }

            // An empty argument falls back to the box's text. Otherwise the box is updated only
            // when the caller asks for it.
            if (string.IsNullOrEmpty(searchText))
            {
                searchText = txtFindTopics.Text;
            }
            else if (changeTextInSearchBox)
            {
                txtFindTopics.Text = searchText;
            }

            searchText = searchText.Trim();
            // The placeholder text counts as no search at all.
            if (searchText == FindTopicLabel || string.IsNullOrEmpty(searchText))
            {
                searching = false;

                return;
            }

            GlobalMouseKeyboardHooker.UnhookFromGlobalMouseEvents();

            // The filters are captured before parsing. These earlier values are the ones passed to
            // every search thread, while the parsed filters travel in parsedFilterRelevance.
            var origExcludeFilter = GlobalFormOperations.ExcludeFilter;
            var origIncludeFilter = GlobalFormOperations.IncludeFilter;
            // The notice appears for 3000 ms beside the filter button whenever either captured
            // filter has any types set.
            if ((origExcludeFilter != null && origExcludeFilter.TypesToFilter != null && origExcludeFilter.TypesToFilter.HasTypes()) ||
                (origIncludeFilter != null && origIncludeFilter.TypesToFilter != null && origIncludeFilter.TypesToFilter.HasTypes()))
            {
                Invoke(new MethodInvoker(() => { 
                    new MessageTransient("Filters are on!", 3000, panelFormBody.PointToScreen(new Point(btnFilter.Location.X + 26, btnFilter.Location.Y + 5)), new Size(90, 15)); }));
            }


            #endregion

            // Splits filter and relevance markers out of the text. Only the plain remainder is
            // searched.
            SearchFilterRelevanceParsed parsedFilterRelevance = SearchFilterParsing.ParseSearchTextFilterAndRelevantPartsFromSearchString(searchText, GlobalsAkin.InfoTypesMap);

            searchText = parsedFilterRelevance.SearchText;

            if (!string.IsNullOrEmpty(parsedFilterRelevance.EmailReceivedOrSentSpecifier))
            {
                // An email sent-to or from specifier switches to the email results area, as if its
                // label had been clicked.
                this.lblEmailResults_Click(this.lblEmailResults, new EventArgs());
            }
            {
                // Parsed filters replace the global ones only when present, so a search without
                // filter markers keeps the current filters.
                if (parsedFilterRelevance.ExcludeFilter != null)
                {
                    GlobalFormOperations.ExcludeFilter = (parsedFilterRelevance.ExcludeFilter);
                }
                if (parsedFilterRelevance.IncludeFilter != null)
                {
                    GlobalFormOperations.IncludeFilter = (parsedFilterRelevance.IncludeFilter);
                }
            }

            #region Setup Threads and Search

            System.Threading.Thread searchThread = null;

            // Parsing can leave nothing to search, for example when the text held only filter
            // markers.
            if (!string.IsNullOrEmpty(searchText))
            {
                if (this.IsHandleCreated && !IsDisposed)
                {
                    Invoke(new MethodInvoker(() =>
                                {
                                    this.searchingGif1.Visible = true;
                                    this.searchingGif2.Visible = true;
                                    this.searchingGif3.Visible = true;
                                    this.searchingGif4.Visible = true;

                                }));

                }

                // searchIndex marks the visible area, from 0 for names to 3 for keywords, and
                // stays -1 when no label matches.
                int searchIndex = this.selectedLabel == this.lblNameResults ? 0 : -1;

                if (this.selectedLabel == this.lblNameResults)
                {
                    
                    // The visible area's search gets its own thread, so its results are not queued
                    // behind the other areas.
                    searchThread = new System.Threading.Thread(() => SearchNames(
                        searchText, 
                        parsedFilterRelevance, 
                        searchItemsOnly, 
                        searchTopics,
                        origExcludeFilter, 
                        origIncludeFilter, 
                        false));
                    searchThread.IsBackground = true;
                    searchThread.Start();
                }
                else if (this.selectedLabel == this.lblContentResults)
                {
                    searchIndex = 1;

                    searchThread = new System.Threading.Thread(() => SearchContent(
                        searchText, 
                        parsedFilterRelevance,
                        searchItemsOnly, 
                        false,
                        origExcludeFilter, 
                        origIncludeFilter, 
                        false));
                    searchThread.IsBackground = true;
                    searchThread.Start();
                    
                }
                else if (this.selectedLabel == this.lblEmailResults)
                {
                    searchIndex = 2;

                    searchThread = new System.Threading.Thread(() => SearchEmailToFrom(
                        searchText, 
                        parsedFilterRelevance, 
                        searchItemsOnly, 
                        false,
                        origExcludeFilter, 
                        origIncludeFilter, 
                        false));
                    searchThread.IsBackground = true;
                    searchThread.Start();
                    
                }
                else if (this.selectedLabel == this.lblKeywordResults)
                {
                    searchIndex = 3;

                    searchThread = new System.Threading.Thread(() => SearchKeywordTags(
                        searchText, 
                        parsedFilterRelevance, 
                        searchItemsOnly, 
                        searchTopics,
                        origExcludeFilter, 
                        origIncludeFilter, 
                        false));
                    searchThread.IsBackground = true;
                    searchThread.Start();
                    
                }

                // Runs every other area's search in turn on one thread, skipping position
                // searchIndex. For that skip to leave out the search already started,
                // searchTypeMethodsList must follow the 0 to 3 order used above.
                var searchAllThread = new System.Threading.Thread(() =>
                {
                    int i = 0;
                    foreach (SearchTypeDelegate searchTypeMethod in searchTypeMethodsList)
                    {
                        if (i != searchIndex)
                        {
                            bool showProgress = false;
                            // Only the last method in the list reports progress. For example, with
                            // four methods and searchIndex 1, only the call at position 3 gets
                            // true; when searchIndex is 3, no call here gets true.
                            if (i == searchTypeMethodsList.Count - 1)
                            {
                                showProgress = true;
                            }
                            searchTypeMethod(searchText, 
                                parsedFilterRelevance, 
                                searchItemsOnly, 
                                searchTopics,
                                origExcludeFilter, 
                                origIncludeFilter, 
                                showProgress);
                        }
                        i++;
                    }
                } );
                searchAllThread.IsBackground = true;
                searchAllThread.Start();
            }
            else
            {
                ClearAllResults();
            }

            #endregion

            // The flag is cleared once the threads have started, not when they finish.
            searching = false;

        }

        /// <summary>
        /// Resets all four result areas, each on its own thread through Invoke, so it can be called
        /// from any thread. Each area loses its tree nodes, list items, sorting, stored results and
        /// searched text, and its header count goes back to 0.
        /// </summary>
        private void ClearAllResults()
        {
            this.nameSearchResultsControl.Invoke(new MethodInvoker(() =>
            {
                nameSearchResultsControl.TopicControl.ClearNodes(false);
                this.nameSearchResultsControl.ItemsControl.ClearList(true);
                this.nameSearchResultsControl.ItemsControl.lstItems.ListViewItemSorter = null;
                this.nameSearchResultsControl.ItemsControl.lstItems.Sorting = SortOrder.None;
                this.nameSearchResultsControl.ItemsControl.ItemSearchResults = null;
                this.nameSearchResultsControl.ItemsControl.SearchedText = null;
                // In label text, "&&" shows a single ampersand instead of marking a mnemonic.
                this.lblNameResults.Text = "Name && Subject Results (  0  )";
            }));

            this.contentSearchResultsControl.Invoke(new MethodInvoker(() =>
            {
                contentSearchResultsControl.TopicControl.ClearNodes(false);
                this.contentSearchResultsControl.ItemsControl.ClearList(true);
                this.contentSearchResultsControl.ItemsControl.lstItems.ListViewItemSorter = null;
                this.contentSearchResultsControl.ItemsControl.lstItems.Sorting = SortOrder.None;
                this.contentSearchResultsControl.ItemsControl.ItemSearchResults = null;
                this.contentSearchResultsControl.ItemsControl.SearchedText = null;
                this.lblContentResults.Text = "Content Results (  0  )";

            }));

            this.emailToFromSearchResultsControl.Invoke(new MethodInvoker(() =>
            {
                emailToFromSearchResultsControl.TopicControl.ClearNodes(false);
                this.emailToFromSearchResultsControl.ItemsControl.ClearList(true);
                this.emailToFromSearchResultsControl.ItemsControl.lstItems.ListViewItemSorter = null;
                this.emailToFromSearchResultsControl.ItemsControl.lstItems.Sorting = SortOrder.None;
                this.emailToFromSearchResultsControl.ItemsControl.ItemSearchResults = null;
                this.emailToFromSearchResultsControl.ItemsControl.SearchedText = null;
                this.lblEmailResults.Text = "Email-                             (  0  )";
            }));

            this.keyWordSearchResultsControl.Invoke(new MethodInvoker(() =>
            {
                keyWordSearchResultsControl.TopicControl.ClearNodes(false);
                this.keyWordSearchResultsControl.ItemsControl.ClearList(true);
                this.keyWordSearchResultsControl.ItemsControl.lstItems.ListViewItemSorter = null;
                this.keyWordSearchResultsControl.ItemsControl.lstItems.Sorting = SortOrder.None;
                this.keyWordSearchResultsControl.ItemsControl.ItemSearchResults = null;
                this.keyWordSearchResultsControl.ItemsControl.SearchedText = null;
                this.lblKeywordResults.Text = "Keyword Tag Results (  0  )";
            }));

            // A final refresh repaints the emptied areas straight away.
            Invoke(new MethodInvoker(() => { this.Refresh(); }));
        }

        /// <summary>
        /// Rewrites the caller's string in place when it has more than three words and every word
        /// after the first is at most four characters long. Those words are then joined with no
        /// spaces after the first word. For example, "John A. B. C." splits into John, A, B, C and
        /// becomes "John ABC". "Mary Ann Lee Smithson" is left unchanged because "Smithson" is
        /// longer than four characters.
        /// </summary>
        private void CheckNameSearchTokenRepresentation(ref string searchText)
        {
            if (string.IsNullOrEmpty(searchText))
            {
                return;
            }

            string[] words = searchText.Split(new char[] { ' ', ',', '.' }, StringSplitOptions.RemoveEmptyEntries);
            // if the code is less than 3 then we have already taken care of
            if (words.Length > 3)
            {
                bool allSingleCharacterPresent = true;
                System.Text.StringBuilder singleCharsFound = new System.Text.StringBuilder(20);
                // The loop starts at 1, so the first word is kept as it is whatever its length.
                for (int i = 1; i < words.Length; i++)
                {
                    if (words[i].Length > 4)
                    {
                        allSingleCharacterPresent = false;
                        break;
                    }
                    singleCharsFound.Append(words[i]);
                }
                if (allSingleCharacterPresent && singleCharsFound.Length > 0)
                {
                    searchText = words[0] + " " + singleCharsFound.ToString();
                }
            }
        }
    }
}
