/*
 * Splits a raw search string into the plain text to search for, relevance keywords, a single
 * specifier letter and an include or exclude type filter.
 * ParseSearchTextFilterAndRelevantPartsFromSearchString uppercases the input and scans it up to
 * three times. The first pass keeps everything before the first '*', '/' or '!'. The second
 * collects comma- or semicolon-separated keywords after '/'. The third cuts out the '*' or '!'
 * section and hands it to ParseFilteringFromFilterText, which turns it into one SearchFilter of
 * information types and file extensions and returns it through either the include or the exclude
 * out parameter, leaving the other null. The markers are read by position, so their order in the
 * text decides what each pass picks up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.CommonAnalytics;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    /// <summary>
    /// Both methods are static and share no fields, so calls are independent of each other.
    /// </summary>
    public static class SearchFilterParsing
    {
        /// <summary>
        /// Example: "BUDGET *WORD, .PDF /S JONES" gives SearchText "BUDGET ", specifier "S",
        /// keyword "JONES", and an include filter for Word items with extensions ".PDF,". If "[R:"
        /// or "[S:" starts one to three characters after the first marker, only the text before
        /// that marker is kept, with reply and forward tags removed, and no keywords or filters are
        /// parsed.
        /// </summary>
        public static SearchFilterRelevanceParsed ParseSearchTextFilterAndRelevantPartsFromSearchString(string searchText, InformationTypesMap infoTypesMap)
        {
            // Set when the first marker is followed within three characters by "[R:" or "[S:".
            // Once set, it stops all keyword and filter parsing.
            bool origSearchTextIsForSearchAfterEmailParsed = false;
            SearchFilterRelevanceParsed searchFilterRelevanceParsed = new SearchFilterRelevanceParsed();
            searchFilterRelevanceParsed.RelevantKeyWords = new List<string>(3);
            // Uppercasing here makes every later match case-insensitive, including the type names
            // in ParseFilteringFromFilterText. searchText must not be null, since it is uppercased
            // before the emptiness check below.
            searchText = searchText.ToUpperInvariant();
            string token = String.Empty;
            StringBuilder searchTextForSearch = new StringBuilder(searchText.Length);
            bool hasFilters = false;
            bool onlyHasRelevanceFilters = false;
            // For an empty string nothing is parsed: SearchText is not assigned and
            // RelevantKeyWords stays an empty list.
            if (!String.IsNullOrEmpty(searchText))
            {
                // Parse the base search text out of the whole.
                for (int i = 0; i < searchText.Length; i++)
                {
                    // Each character is handled as a one-character string so it can be tested
                    // against the comma-delimited sets. The trailing comma added to the token
                    // keeps a ',' in the text from matching.
                    token = searchText.Substring(i, 1);
                    // Check for filter characters.
                    if ("*,/,!,".Contains(token + ","))
                    {
                        // Cycle through the next few characters to look for keywords before applying the filters.
                        for (int j = i + 1; j < i + 4 && j < searchText.Length; j++)
                        {
                            // Substring(j, 3) needs j + 3 <= Length, so a "[R:" that ends exactly
                            // at the end of the text is still found.
                            if (j + 3 > searchText.Length)
                            {
                                break;
                            }

                            // The enclosing loop checks the three positions after the marker.
                            // Example: in "X *[R:" the marker is at index 2 and "[R:" starts at 3,
                            // so the flag is set.
                            token = searchText.Substring(j, 3);
                            // Look for a filter keywords that define step in the after email protocol.
                            if (token == "[R:" || token == "[S:")
                            {
                                origSearchTextIsForSearchAfterEmailParsed = true;
                            }
                        }

                        // If the search is for another email after this one was parsed out of text then don't save the relevance string.
                        if (origSearchTextIsForSearchAfterEmailParsed)
                        {
                            // Leaving here with hasFilters still false skips the second and third
                            // passes entirely.
                            break;
                        }

                        // Any marker without a nearby "[R:" or "[S:" enables the later passes. The
                        // scan stops at the first marker whatever follows it, because the later
                        // passes rescan the whole text.
                        hasFilters = true;

                        // Finish the cycle.
                        break;
                    }
                    else
                    {
                        // Append text character.
                        searchTextForSearch.Append(token);
                    }
                }

                // Now store the original relevance search text.
                searchFilterRelevanceParsed.SearchText = searchTextForSearch.ToString();
                if (origSearchTextIsForSearchAfterEmailParsed)
                {
                    // Replace removes every occurrence, not only a leading one, and the result is
                    // not trimmed. So "RE: RE: PLAN" keeps the spaces that followed each removed
                    // tag.
                    searchFilterRelevanceParsed.SearchText = searchFilterRelevanceParsed.SearchText.Replace("RE:", string.Empty).Replace("FW:", string.Empty).Replace("AUTOMATIC REPLY:", string.Empty);
                }

                if (hasFilters)
                {
                    // Collect the actual filter keyword or phrase.
                    searchTextForSearch = new StringBuilder(searchText.Length);
                    token = string.Empty;

                    // Turns true at the first '/' and stays true. From then on, characters are
                    // collected as keyword text.
                    bool hasRelevanceFilters = false;
                    
                    // Cycle through again to parse the filter out of the search text.
                    try
                    {
                        // Second pass. After a '/', characters are collected as keywords until a
                        // character from the set [-, !, *] appears. For "/S WORD" the 'S' becomes
                        // EmailReceivedOrSentSpecifier and " WORD" is collected.
                        for (int i = 0; i < searchText.Length; i++)
                        {
                            token = searchText.Substring(i, 1);
                            // Only '-', '!' and '*' end the keyword run, so a second '/' lands in
                            // this branch and is kept as text. A character becomes the specifier
                            // only when it directly follows '/' and is itself followed by a space
                            // or the end of the text.
                            if (hasRelevanceFilters && !"-,!,*,".Contains(token + ","))
                            {
                                // Filters are close to special characters.
                                // Check for akin specific "from" and "to" filtering.
                                if ((i - 1 >= 0) && ((i + 1 < searchText.Length && (searchText.Substring(i - 1, 3) == "/S " || searchText.Substring(i - 1, 3) == "/R ")) || (i + 1 >= searchText.Length && (searchText.Substring(i - 1, 2) == "/S" || searchText.Substring(i - 1, 2) == "/R"))))
                                {
                                    // Save the "received" or "sent" email specifier.
                                    searchFilterRelevanceParsed.EmailReceivedOrSentSpecifier = token;
                                }
                                else
                                {
                                    // Example: "/SMITH" does not match "/S ", so its 'S' is kept
                                    // and the keyword is SMITH.
                                    searchTextForSearch.Append(token);
                                }
                            }
                            else if ("/,".Contains(token + ","))
                            {
                                // "/" indicates a Relevance filter is forthcoming.
                                hasRelevanceFilters = true;
                            }
                            else
                            {
                                // Reaching here with hasRelevanceFilters set means token is '-', '!'
                                // or '*', so the keyword run ends. The flag is then set so that any
                                // '*' or '!' section is still parsed below.
                                if (hasRelevanceFilters)
                                {
                                    // Relevance filters are finished at this point.
                                    onlyHasRelevanceFilters = true;
                                    break;
                                }
                                else if ("*,!,".Contains(token + ","))
                                {
                                    // A '*' or '!' before any '/' only records that an include or
                                    // exclude section exists. The scan keeps going so it can reach
                                    // the keywords after it.
                                    onlyHasRelevanceFilters = true;
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }

                    // Any exception in the loop above is swallowed, and whatever text was
                    // collected by then is still split here. Example: " SMITH; JONES," yields
                    // SMITH and JONES, and the empty piece after the last comma is dropped.
                    string[] strSearchTypes = searchTextForSearch.ToString().Split(new char[] { ',', ';' });
                    if (strSearchTypes.Length > 0)
                    {
                        string searchTypeTrim;
                        foreach (string searchType in strSearchTypes)
                        {
                            searchTypeTrim = searchType.Trim();
                            if (!String.IsNullOrEmpty(searchTypeTrim))
                            {
                                searchFilterRelevanceParsed.RelevantKeyWords.Add(searchTypeTrim);
                            }
                        }
                    }

                    // Set by a '*' or '!' anywhere before the '/', or by a '-', '!' or '*' that
                    // ends the keyword run. When only a '-' set it, the third pass copies nothing
                    // and both filters come back null.
                    if (onlyHasRelevanceFilters)
                    {
                        // Prepare to parse the filters before they are sent to the service depending on their place in the string (prepended with "*=include" or "!=exclude").
                        searchTextForSearch = new StringBuilder(searchText.Length);
                        token = string.Empty;
                        // Third pass: it copies from the first '*' or '!' up to, but not
                        // including, the next '/'. This lets the include or exclude section sit
                        // either before or after the keywords.
                        bool parsedIncludeOrExcludeChars = false;
                        for (int i = 0; i < searchText.Length; i++)
                        {
                            token = searchText.Substring(i, 1);
                            if (parsedIncludeOrExcludeChars && !"/,".Contains(token + ","))
                            {
                                searchTextForSearch.Append(token);
                            }
                            else if ("*,!,".Contains(token + ","))
                            {
                                parsedIncludeOrExcludeChars = true;
                                searchTextForSearch.Append(token);
                            }
                            else if (parsedIncludeOrExcludeChars)
                            {
                                // Example: in "*WORD /S JONES" the copy is "*WORD " and stops at
                                // the '/'.
                                break;
                            }
                        }

                        SearchFilter filterForExclusion = null;
                        SearchFilter filterForInclusion = null;

                        // At most one of the two is set, depending on whether the copied text
                        // starts with '*' or '!'. The other comes back null.
                        ParseFilteringFromFilterText(searchTextForSearch.ToString(), infoTypesMap, out filterForExclusion, out filterForInclusion);

                        searchFilterRelevanceParsed.ExcludeFilter = filterForExclusion;
                        searchFilterRelevanceParsed.IncludeFilter = filterForInclusion;
                    }
                }
            }

            return searchFilterRelevanceParsed;
        }

        /// <summary>
        /// Expects text whose first non-blank character is '*' for an include filter or '!' for an
        /// exclude filter, followed by comma- or semicolon-separated type names or extensions.
        /// Empty text, or any other first character, returns both filters as null.
        /// </summary>
        public static void ParseFilteringFromFilterText(string searchText, InformationTypesMap infoTypesMap, out SearchFilter excludeFilter, out SearchFilter includeFilter)
        {
            excludeFilter = new SearchFilter(new InformationTypesSpecification(WCFSharedContracts.GlobalsAkin.InfoTypesMap), infoTypesMap);
            includeFilter = new SearchFilter(new InformationTypesSpecification(WCFSharedContracts.GlobalsAkin.InfoTypesMap), infoTypesMap);
            bool isIncludeFilter = true;

            if (String.IsNullOrEmpty(searchText))
            {
                excludeFilter = null;
                includeFilter = null;
                return;
            }

            searchText = searchText.Trim();
            if (searchText.Substring(0, 1) != "*" && searchText.Substring(0, 1) != "!")
            {
                excludeFilter = null;
                includeFilter = null;
                return;
            }

            if (searchText.Substring(0, 1) == "!")
            {
                isIncludeFilter = false;
            }
            // Only one marker character is dropped. So "!!EMAIL" leaves "!EMAIL", which matches no
            // type.
            searchText = searchText.Substring(1, searchText.Length - 1);

            // Only the out parameter for the direction chosen by the marker survives. The filter
            // built below is assigned to it at the end.
            SearchFilter filter = null;
            if (!isIncludeFilter)
            {
                includeFilter = null;
            }
            else
            {
                excludeFilter = null;
            }

   
            StringBuilder fileExtensionsFilter = new StringBuilder(10);
            // Uppercasing again lets direct callers pass mixed case. Split returns at least one
            // element for any string, so the branch below always runs and a filter is returned
            // even when no entry is recognised.
            string[] strSearchTypes = searchText.ToUpperInvariant().Split(new char[] { ',', ';' });
            if (strSearchTypes.Length > 0)
            {
                // This filter's type specification is built from the infoTypesMap argument, not
                // from the shared map used for the placeholders at the top.
                filter = new SearchFilter(new InformationTypesSpecification(infoTypesMap), infoTypesMap);
                string searchTypeTrim;
                foreach (string searchType in strSearchTypes)
                {
                    searchTypeTrim = searchType.Trim();
                    if (searchTypeTrim.Length > 0)
                    {
                        // Entries starting with '.' or '*.' are collected as extensions in a
                        // comma-terminated list instead of being treated as types. Example: ".PDF;
                        // *.DOC" gives ".PDF,*.DOC,".
                        if (searchTypeTrim.Substring(0, 1) == "." || (searchTypeTrim.Length > 1 && searchTypeTrim.Substring(0, 2) == "*."))
                        {
                            fileExtensionsFilter.Append(searchTypeTrim + ",");
                            continue;
                        }
                    }

                    // Matching is exact against the trimmed entry, and several aliases lead to the
                    // same type. Entries that match nothing, including empty ones, are ignored.
                    if (searchTypeTrim == "WORD")
                    {
                        filter.TypesToFilter.SetType(WCFSharedContracts.GlobalsAkin.Word);
                    }
                    else if (searchTypeTrim == "EXCEL")
                    {
                        filter.TypesToFilter.SetType(WCFSharedContracts.GlobalsAkin.Excel);
                    }
                    else if (searchTypeTrim == "EVER" || searchTypeTrim == "EVERNOTE")
                    {
                        filter.TypesToFilter.SetType(WCFSharedContracts.GlobalsAkin.Evernote);
                    }
                    else if (searchTypeTrim == "PPT" || searchTypeTrim == "POWERPOINT" || searchTypeTrim == "PP")
                    {
                        filter.TypesToFilter.SetType(WCFSharedContracts.GlobalsAkin.PowerPoint);
                    }
                    else if (searchTypeTrim == "ONE" || searchTypeTrim == "ONENOTE")
                    {
                        filter.TypesToFilter.SetType(WCFSharedContracts.GlobalsAkin.OneNote);
                    }
                    else if (searchTypeTrim == "MAIL" || searchTypeTrim == "EMAIL" || searchTypeTrim == "EM")
                    {
                        filter.TypesToFilter.SetType(WCFSharedContracts.GlobalsAkin.Email);
                    }
                    else if (searchTypeTrim == "PEOPLE" || searchTypeTrim == "PERSON" || searchTypeTrim == "PER")
                    {
                        filter.TypesToFilter.SetType(WCFSharedContracts.GlobalsAkin.Person);
                    }
                    else if (searchTypeTrim.Contains("ORG"))
                    {
                        // This is a substring test, so any entry containing ORG, such as ORGS or
                        // ORGANIZATION, selects Organization. It is checked only after the exact
                        // names above.
                        filter.TypesToFilter.SetType(WCFSharedContracts.GlobalsAkin.Organization);
                    }
                    else if (searchTypeTrim == "WEB" || searchTypeTrim == "SITE" || searchTypeTrim == "WEBSITE" || searchTypeTrim == "WS" || searchTypeTrim == "URL")
                    {
                        filter.TypesToFilter.SetType(WCFSharedContracts.GlobalsAkin.Website);
                    }
                    else if (searchTypeTrim == "CAL" || searchTypeTrim == "CALENDAR" || searchTypeTrim == "EVENT")
                    {
                        filter.TypesToFilter.SetType(WCFSharedContracts.GlobalsAkin.Event);
                    }
                    else if (searchTypeTrim == "NOTES" || searchTypeTrim == "NOTE" || searchTypeTrim == "NT")
                    {
                        filter.TypesToFilter.SetType(WCFSharedContracts.GlobalsAkin.Note);
                    }
                    else if (searchTypeTrim == "IMG" || searchTypeTrim == "IMAGE" || searchTypeTrim == "IMAGES" || searchTypeTrim == "PIC" || searchTypeTrim == "PHOTO")
                    {
                        filter.TypesToFilter.SetType(WCFSharedContracts.GlobalsAkin.Image);
                    }
                    else if (searchTypeTrim == "MUSIC" || searchTypeTrim == "MUS" || searchTypeTrim == "MSC" || searchTypeTrim == "SONG" || searchTypeTrim == "SNG")
                    {
                        filter.TypesToFilter.SetType(WCFSharedContracts.GlobalsAkin.Music);
                    }
                    else if (searchTypeTrim == "VID" || searchTypeTrim == "VIDEO" || searchTypeTrim == "MOV" || searchTypeTrim == "MOVIE" || searchTypeTrim == "FILM" || searchTypeTrim == "FLM")
                    {
                        filter.TypesToFilter.SetType(WCFSharedContracts.GlobalsAkin.Video);
                    }
                }

                // FileExtensionFilters is assigned only when at least one extension was found.
                // Otherwise it keeps whatever value SearchFilter gives it.
                if (fileExtensionsFilter.ToString().Length > 0)
                {
                    filter.FileExtensionFilters = fileExtensionsFilter.ToString();
                }
            }

            if (isIncludeFilter)
            {
                includeFilter = filter;
            }
            else
            {
                excludeFilter = filter;
            }
            return;
        }
    }
}
