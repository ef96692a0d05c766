/*
 * Fills and navigates three suggestion popups: the main suggestHover and two extra ones,
 * additionalSuggestHover1 and additionalSuggestHover2. GetSuggestions fills the main popup in
 * stages: a combined topic and item search, similar email senders, person-name suggestions, and
 * people pushed to the top. It then may open the extra popups and closes the main one when nothing
 * is showing. MoveNextHoverSuggestHandler moves keyboard focus between whichever popups are alive,
 * flags the popup being left with IsMoving, then focuses the target's list and selects its first
 * row. Long steps check interruptHoverSuggest and return early, leaving whatever was already shown
 * in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime;
using System.Reflection;
using DorneRix.Ralvotro.CommonOperationsAndControls;
using DorneRix.Ralvotro.Engine.Data;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.WCFSharedContracts;
using DorneRix.Ralvotro.Engine;
using DorneRix.Ralvotro.ProcessManagement;
using DorneRix.Ralvotro.Engine.SearchIndexes;
using Microsoft.Search.Interop;
using System.Data.Odbc;
using Microsoft.WindowsAPICodePack.Shell;
using DorneRix.Ralvotro.CommonAnalytics;
using System.Diagnostics.CodeAnalysis;

namespace DorneRix.Ralvotro.Forms
{
    public partial class frmMain : RalvotroFormBase
    {
        #region hover suggest

        /// <summary>
        /// Cycles focus among the popups in a fixed order chosen by moveDirection. With true: main
        /// goes to extra1 (else extra2), extra1 goes to extra2 (else main), extra2 goes to main
        /// only if main has items (else extra1). With false: main goes to extra2 (else extra1),
        /// extra1 goes to main (else extra2), extra2 goes to extra1 (else main). For example, with
        /// only main and extra1 open, both directions from main land on extra1. Returns false when
        /// no popup contains focus or no other live popup exists.
        /// </summary>
        bool MoveNextHoverSuggestHandler(bool moveDirection)
        {
            bool success = false;
            // Set to the target popup's list once a target is chosen; the shared block after the
            // branches focuses it.
            ListView itemsList = null;

            // Exactly one branch runs, picked by which popup currently holds focus; a target is
            // skipped when it is null or disposed.
            if (moveDirection) //Move to previously hover suggestion
            {
                if (suggestHover != null && suggestHover.ContainsFocus)
                {
                    if (additionalSuggestHover1 != null && !additionalSuggestHover1.IsDisposed)
                    {
                        // The popup being left is flagged before focus moves off it.
                        suggestHover.IsMoving = true;

                        // Invoke marshals the Focus call onto the thread that owns the form.
                        Invoke((MethodInvoker)(() =>
                        {
                            additionalSuggestHover1.Focus();
                        }));

                        itemsList = additionalSuggestHover1.SuggestionsListControl.lstItems;
                        success = true;
                    }
                    else if (additionalSuggestHover2 != null && !additionalSuggestHover2.IsDisposed)
                    {
                        suggestHover.IsMoving = true;
                        additionalSuggestHover2.Focus();
                        itemsList = additionalSuggestHover2.SuggestionsListControl.lstItems;
                        success = true;
                    }
                }
                else if (additionalSuggestHover1 != null && additionalSuggestHover1.ContainsFocus)
                {
                    if (additionalSuggestHover2 != null && !additionalSuggestHover2.IsDisposed)
                    {
                        additionalSuggestHover1.IsMoving = true;
                        additionalSuggestHover2.Focus();
                        itemsList = additionalSuggestHover2.SuggestionsListControl.lstItems;
                        success = true;
                    }
                    else if (suggestHover != null && !suggestHover.IsDisposed)
                    {
                        additionalSuggestHover1.IsMoving = true;
                        suggestHover.Focus();
                        itemsList = suggestHover.SuggestionsListControl.lstItems;
                        success = true;
                    }
                }
                else if (additionalSuggestHover2 != null && additionalSuggestHover2.ContainsFocus)
                {
                    // Unlike the other targets, the main popup is only chosen here when its list
                    // has items; an empty main popup sends focus to extra1 instead.
                    if (suggestHover != null && !suggestHover.IsDisposed && suggestHover.SuggestionsListControl.lstItems.Items.Count > 0)
                    {
                        additionalSuggestHover2.IsMoving = true;
                        suggestHover.Focus();
                        itemsList = suggestHover.SuggestionsListControl.lstItems;
                        success = true;
                    }
                    else if (additionalSuggestHover1 != null && !additionalSuggestHover1.IsDisposed)
                    {
                        additionalSuggestHover2.IsMoving = true;
                        additionalSuggestHover1.Focus();
                        itemsList = additionalSuggestHover1.SuggestionsListControl.lstItems;
                        success = true;
                    }
                }
            }
            else //Move to next hover suggestion
            {
                // The "next" direction walks the popups in the opposite order to the branch above.
                if (suggestHover != null && suggestHover.ContainsFocus)
                {
                    if (additionalSuggestHover2 != null && !additionalSuggestHover2.IsDisposed)
                    {
                        suggestHover.IsMoving = true;
                        Invoke((MethodInvoker)(() =>
                        {
                            additionalSuggestHover2.Focus();
                        }));

                        itemsList = additionalSuggestHover2.SuggestionsListControl.lstItems;
                        success = true;
                    }
                    else if (additionalSuggestHover1 != null && !additionalSuggestHover1.IsDisposed)
                    {
                        suggestHover.IsMoving = true;
                        Invoke((MethodInvoker)(() =>
                        {
                            additionalSuggestHover1.Focus();
                        }));

                        itemsList = additionalSuggestHover1.SuggestionsListControl.lstItems;
                        success = true;
                    }
                }
                else if (additionalSuggestHover1 != null && additionalSuggestHover1.ContainsFocus)
                {
                    if (suggestHover != null && !suggestHover.IsDisposed)
                    {
                        additionalSuggestHover1.IsMoving = true;
                        Invoke((MethodInvoker)(() =>
                        {
                            suggestHover.Focus();
                        }));
                        itemsList = suggestHover.SuggestionsListControl.lstItems;
                        success = true;
                    }
                    else if (additionalSuggestHover2 != null && !additionalSuggestHover2.IsDisposed)
                    {
                        additionalSuggestHover1.IsMoving = true;
                        Invoke((MethodInvoker)(() =>
                        {
                            additionalSuggestHover2.Focus();
                        }));

                        itemsList = additionalSuggestHover2.SuggestionsListControl.lstItems;
                        success = true;
                    }
                }
                else if (additionalSuggestHover2 != null && additionalSuggestHover2.ContainsFocus)
                {
                    if (additionalSuggestHover1 != null && !additionalSuggestHover1.IsDisposed)
                    {
                        additionalSuggestHover2.IsMoving = true;
                        Invoke((MethodInvoker)(() =>
                        {
                            additionalSuggestHover1.Focus();
                        }));

                        itemsList = additionalSuggestHover1.SuggestionsListControl.lstItems;
                        success = true;
                    }
                    else if (suggestHover != null && !suggestHover.IsDisposed)
                    {
                        additionalSuggestHover2.IsMoving = true;
                        Invoke((MethodInvoker)(() =>
                        {
                            suggestHover.Focus();
                        }));
                        itemsList = suggestHover.SuggestionsListControl.lstItems;
                        success = true;
                    }
                }
            }
            // Runs only when some target was found. Focus moves into the list, and the first row
            // is selected so arrow keys start from the top. An empty list is only focused.
            if (itemsList != null)
            {
                Invoke((MethodInvoker)(() =>
                {
                    itemsList.Focus();
                    if (itemsList.Items.Count > 0)
                    {
                        itemsList.SelectedItems.Clear();
                        itemsList.Items[0].Selected = true;
                    }
                }));
            }
            // True exactly when itemsList was set, so callers can tell whether focus actually
            // moved.
            return success;
        }

        /// <summary>
        /// GetSuggestions function is used to retrieve data from the search index, based on input passed
        /// </summary>
        void GetSuggestions(string searchText, TextBox textBox, Point location)
        {
            // Does nothing when the main popup or its list control is gone, the text is null or
            // empty, or an interrupt is already pending.
            if (suggestHover != null && !suggestHover.IsDisposed && !suggestHover.SuggestionsListControl.IsDisposed && !string.IsNullOrEmpty(searchText) && !interruptHoverSuggest)
            {
                try
                {
                    // First stage: a combined topic and item search using the global include and
                    // exclude filters. Its results replace the main popup's list.
                    ICollection<InfoObjectSearchCompareResult> responseCombined = DorneRix.Ralvotro.Engine.Data.DataAccess.Instance.
                        SearchTopicsAndItemsCombinedResult(searchText, GlobalFormOperations.ExcludeFilter, GlobalFormOperations.IncludeFilter,
                        true, true, true, true);

                    suggestHover.SuggestionsListControl.ShowSearchResultItems(responseCombined, searchText, false, false, 500);

                    // cleanedSearchText is a copy passed by ref, so
                    // CheckNameSearchTokenRepresentation may rewrite it for the email and name
                    // searches. searchText stays as typed for the length checks and for display.
                    string cleanedSearchText = searchText;
                    CheckNameSearchTokenRepresentation(ref cleanedSearchText);

                    // The email sender search needs more than three characters. For example,
                    // "anna" (4) is searched but "ann" is not.
                    if (searchText.Length > 3)
                    {
                        //Find similar email senders with searchText cleaned
                        InfoObjectSearchCompareResult searchResultItem = null;
                        var infoValue = new InfoValueString();
                        infoValue.StartOrPreviousValue = cleanedSearchText;
                        var emailSenders = SearchIndexManager.EmailSenderReceiverSearchIndex.SearchForSimilarValues
                            (infoValue, 100, 0.33, 20);
                        var similarEmailSearchResults = new List<InfoObjectSearchCompareResult>(emailSenders.ResultItems.Count);
                        // Returning inside this loop drops the whole batch of sender results,
                        // because nothing is added until the loop ends.
                        foreach (ClusterItemGenericEvaluation item in emailSenders.ResultItems)
                        {
                            if (interruptHoverSuggest)
                            {
                                return;
                            }
                            // Each sender's text is wrapped in a placeholder InfoObjectRalvotro with
                            // id 0 and type NotSet. It gets a relation pointing to itself, so it
                            // fits the InfoObjectSearchCompareResult shape that
                            // AddNewItemsToSearchResults takes. The sender's similarity becomes
                            // the result score.
                            var resultInfoObject = new InfoObjectRalvotro(0u, item.OriginalTextualValue, string.Empty, string.Empty,
                                string.Empty, InfoObjectTypes.NotSet);
                            var newRelationMember = new RelationMemberOfTopic(0u, RelationTypes.NotSet, resultInfoObject,
                                resultInfoObject, string.Empty, false, false, 0);
                            resultInfoObject.Relations = new List<Relation>();
                            resultInfoObject.Relations.Add(newRelationMember);
                            searchResultItem = new InfoObjectSearchCompareResult(resultInfoObject, item.CompareResult.Similarity);
                            similarEmailSearchResults.Add(searchResultItem);
                        }

                        suggestHover.SuggestionsListControl.AddNewItemsToSearchResults(similarEmailSearchResults, false, false);
                    }

                    {
                        // Counts every space in the trimmed cleaned text, including repeated ones.
                        // Name search runs only with fewer than three spaces. For example, "john
                        // paul smith" has 2 spaces and is searched, while a four-word query is
                        // not.
                        int spaceCount = cleanedSearchText.Trim().Count(i => (i == ' '));
                        //Search for any person names in search index  
                        if (spaceCount < 3 )
                        {
                            if (interruptHoverSuggest)
                            {
                                return;
                            }
                            //Check for full names and name part search
                            var queryResults = new List<ClusterItemPersonNameEvaluation>(20);
                            var queryResultsParts = new List<ClusterItemPersonNameEvaluation>(20);

                            // Fills queryResults and queryResultsParts. The returned summary gives
                            // the token count, exact match flag, best score and best name used
                            // below.
                            var partsSearchResult = SearchIndexManager.FindSimilarPersonNames(cleanedSearchText, queryResults, queryResultsParts);
                            List<ClusterItemPersonNameEvaluation> personSearchResults = null;
                            bool nameSearchResultsShown = false;

                            if (interruptHoverSuggest)
                            {
                                return;
                            }
                            // Combined name suggestions are built only for multi-token input, so
                            // personSearchResults stays null for a single word.
                            if (partsSearchResult.SearchTokensCount > 1)
                            {
                                personSearchResults =
                                    SearchIndexManager.GetPersonNameSuggestionsFromSimilarNamePartsFound(queryResults, queryResultsParts).ToList();
                            }

                            // When the first search found nothing, it is re-run with the top
                            // person suggestion's name, and those results replace the list.
                            // nameSearchResultsShown then stops the text-suggestion step below.
                            if (responseCombined == null || responseCombined.Count == 0)
                            {
                                if (personSearchResults != null && personSearchResults.Count > 0)
                                {
                                    if (interruptHoverSuggest)
                                    {
                                        return;
                                    }
                                    responseCombined = DataAccess.Instance.SearchTopicsAndItemsCombinedResult(personSearchResults[0].NameFound, GlobalFormOperations.ExcludeFilter, GlobalFormOperations.IncludeFilter,
                                        true, true, true, true);
                                    nameSearchResultsControl.Invoke(new MethodInvoker(() =>
                                    {
                                        suggestHover.SuggestionsListControl.ShowSearchResultItems(responseCombined, searchText, false, false, 500);
                                    }));
                                    if (interruptHoverSuggest)
                                    {
                                        return;
                                    }
                                    nameSearchResultsShown = true;
                                }
                            }
                            // Otherwise the name texts are offered only when the first combined
                            // result is more than 1.6 times longer than the typed text. For
                            // example, 10 typed characters against a 17-character first value
                            // gives 17 > 16, so they are shown; a 16-character value is not.
                            if (!nameSearchResultsShown && personSearchResults != null && personSearchResults.Count > 0 && responseCombined != null && responseCombined.Count > 0 &&
                                (responseCombined.ToList()[0].ResultInfoObject).CurrentValue.Length > searchText.Length * 1.6)
                            {
                                if (interruptHoverSuggest)
                                {
                                    return;
                                }
                                var textSuggestions = new List<string>(personSearchResults.Count);
                                foreach (ClusterItemPersonNameEvaluation item in personSearchResults)
                                {
                                    // Names are lower-cased first, so the title-casing step sees
                                    // uniform input regardless of the index's casing.
                                    textSuggestions.Add(StringNormalization.NormalizeToTitleCaseLongString(item.NameFound.ToLowerInvariant()));
                                }
                                suggestHover.SuggestionsListControl.ShowValueSuggestionsWithSearchResults(textSuggestions, true, false, false, false);
                            }

                            //Person search results on top of search results
                            if (searchText.Length >= 5 && partsSearchResult.SearchTokensCount == 1)
                            {
                                if (partsSearchResult.ExactFound || partsSearchResult.HighestScoreFound > 0.55)
                                {
                                    var findStr = searchText;
                                    if (interruptHoverSuggest)
                                    {
                                        return;
                                    }
                                    if (!partsSearchResult.ExactFound)
                                    {
                                        findStr = partsSearchResult.HighestScoringName;
                                    }
                                    // The filter is restricted to the Person type, and the global
                                    // exclude filter is not applied to this search.
                                    var infoTypeSpec = new InformationTypesSpecification(GlobalsAkin.InfoTypesMap);
                                    infoTypeSpec.SetType(GlobalsAkin.Person);
                                    var searchFilter = new SearchFilter(infoTypeSpec, null, GlobalsAkin.InfoTypesMap);

                                    responseCombined = DataAccess.Instance.
                                        SearchTopicsAndItemsCombinedResult(findStr, null, searchFilter, false, true, true, true);

                                    List<InfoObjectSearchCompareResult> searchResultsList = responseCombined.ToList();
                                    var noEmptyResultList = new List<InfoObjectSearchCompareResult>(5);
                                    if (interruptHoverSuggest)
                                    {
                                        return;
                                    }
                                    // Items are copied only when there is at least one result;
                                    // with zero, an empty list is passed on.
                                    if (searchResultsList.Count > 0)
                                    {
                                        foreach (InfoObjectSearchCompareResult item in searchResultsList)
                                        {
                                            if (interruptHoverSuggest)
                                            {
                                                return;
                                            }
                                            {
                                                noEmptyResultList.Add(item);
                                            }
                                        }
                                    }
                                    if (interruptHoverSuggest)
                                    {
                                        return;
                                    }
                                    // Whatever was collected is placed above the existing entries
                                    // in the main popup.
                                    suggestHover.SuggestionsListControl.AddPeopleToTopOfSearchResultItems(noEmptyResultList, false);
                                }
                            }

                        }
                    }
                    // Both Person and Organization are set, so an include filter naming either
                    // type qualifies.
                    var infoTypeSpecOrgPerson = new InformationTypesSpecification(GlobalsAkin.InfoTypesMap);
                    infoTypeSpecOrgPerson.SetType(GlobalsAkin.Person);
                    infoTypeSpecOrgPerson.SetType(GlobalsAkin.Organization);
                    // The extra popups open when no global filter is set, or when the include
                    // filter covers person or organization. When only an exclude filter is set,
                    // they are not opened.
                    if ((GlobalFormOperations.ExcludeFilter == null && GlobalFormOperations.IncludeFilter == null) ||
                        (GlobalFormOperations.IncludeFilter != null && GlobalFormOperations.IncludeFilter.TypesToFilter.ContainsAnyTypes(infoTypeSpecOrgPerson)))
                    {
                        OpenAdditionalHoverSuggestForms(cleanedSearchText, textBox, location);
                    }


                    // The main popup closes only when its list ended up empty and neither extra
                    // popup is visible. The Close call is marshalled onto the popup's own thread.
                    if (suggestHover != null && suggestHover.SuggestionsListControl.lstItems.Items.Count == 0)
                    {
                        if (!(additionalSuggestHover1 != null && !additionalSuggestHover1.IsDisposed && additionalSuggestHover1.Visible) &&
                           !(additionalSuggestHover2 != null && !additionalSuggestHover2.IsDisposed && additionalSuggestHover2.Visible))
                        {
                            suggestHover.Invoke(new MethodInvoker(() =>
                            {
                                suggestHover.Close();
                            }));
                        }
                    }
                }
                catch (Exception exc)
                {
                    // Every exception is swallowed, so a failing stage leaves the popups with
                    // whatever earlier stages already showed.
                    if (exc != null)
                    { }
                }
            }
        }

        #endregion
    }
}
