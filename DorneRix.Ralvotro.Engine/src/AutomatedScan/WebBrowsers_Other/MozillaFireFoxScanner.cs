/*
 * Imports Firefox bookmarks as website items in the data store by reading a profile's
 * places.sqlite directly. ScanFirefoxBookmarkBackups finds a profile folder and loads moz_places
 * into a dictionary keyed by place id and moz_bookmarks into one keyed by bookmark id.
 * CreateItemsFromFireFoxBookmarks then joins each bookmark's fk to a place to get its url, keeps
 * new title/url pairs, and stores them under the built-in Websites root topic. The caller's hash
 * set of name/url keys is read and extended to skip pairs already present. ParseFirefoxJsonText is
 * a separate string-search importer for JSON bookmark text that follows the same
 * collect-then-store path.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Data.SQLite;

using DorneRix.Ralvotro.WCFSharedContracts;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.Engine.Data;
using DorneRix.Ralvotro.Engine.Data.FileSystem;

namespace DorneRix.Ralvotro.Engine.AutomatedScan.WebBrowsers_Other
{
    public static class MozillaFireFoxScanner
    {

        // places is where url is mapped to a document id, 
        // bookmarks is a list with it's own url, with a refer to a document id

        private static string ProfileLocationBase = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + @"\AppData\Roaming\Mozilla\Firefox\Profiles";

        /// <summary>
        /// Returns false when the profile root, a *.default profile folder, or its places.sqlite is
        /// missing. Once places.sqlite exists it returns true, even when reading it failed or no
        /// bookmark was added. Database errors are swallowed and only leave the dictionaries null.
        /// </summary>
        public static bool ScanFirefoxBookmarkBackups(CancellationToken cancelToken, ProgressOfProcess scanProgress, HashSet<string> urlsAlreadyAddedHashset)
        {
            // Both stay null until the database reads succeed; items are created only when both
            // hold at least one entry.
            Dictionary<int, FirefoxPlacesTableItem> placesLookupDict = null; // key id
            Dictionary<int, FirefoxBookmarksItem> bookMarksLookupDict = null;// key id
            cancelToken.ThrowIfCancellationRequested();

            ProfileLocationBase = ProfileLocationBase.Replace("[UserName]", Environment.UserName);

            // pattern is specific id .default
            // grab last alphabetical instead of first.

            string firefoxProfileDir = string.Empty;

            if (System.IO.Directory.Exists(ProfileLocationBase))
            {
                cancelToken.ThrowIfCancellationRequested();

                // Only top-level folders matching *.default are considered. The last entry of the
                // array GetDirectories returns is used, and the array is not sorted here.
                var profileDirs = Directory.GetDirectories(ProfileLocationBase, "*.default", SearchOption.TopDirectoryOnly);
                if (profileDirs.Length > 0)
                {
                    // take last one
                    firefoxProfileDir = profileDirs[profileDirs.Length - 1];
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }


            string placesFilePath = string.Empty;
            cancelToken.ThrowIfCancellationRequested();
            // now take one from profile
            if (!String.IsNullOrEmpty(firefoxProfileDir))
            {
                placesFilePath = firefoxProfileDir + @"\places.sqlite";
            }
            else
            {
                return false;
            }

            if (!String.IsNullOrEmpty(placesFilePath))
            {
                if (!File.Exists(placesFilePath))
                {
                    return false;
                }

                cancelToken.ThrowIfCancellationRequested();

                // Each table is read through its own connection to the same file. Any exception is
                // caught and dropped, including Dictionary.Add throwing on a duplicate id. If the
                // second read fails, places is filled but bookmarks stays null, and nothing is
                // imported.
                try
                {
                    placesLookupDict = GetFirefoxPlaces(placesFilePath);
                    bookMarksLookupDict = GetFirefoxBookMarks(placesFilePath);
                }
                catch (Exception)
                {
                }
            }
            else
            {
                return false;
            }

            cancelToken.ThrowIfCancellationRequested();

            // create items

            if (placesLookupDict != null && placesLookupDict.Count > 0 &&
                                bookMarksLookupDict != null && bookMarksLookupDict.Count > 0)
            {
                // Only reached when both tables produced at least one row; otherwise the method
                // still returns true with nothing added.
                CreateItemsFromFireFoxBookmarks(placesLookupDict, bookMarksLookupDict, cancelToken, scanProgress, urlsAlreadyAddedHashset);
            }


            return true;
        }



        // no bookmark value, bookmark has fk which reference id in places, and title
        // so query places for id then get title and url


        private static Dictionary<int, FirefoxPlacesTableItem> GetFirefoxPlaces(string filePath)
        {
            // Loads every moz_places row into a dictionary keyed by place id. SQL NULL in id, url
            // or title becomes 0 or an empty string. Two rows with the same key make
            // Dictionary.Add throw, as does any open or query error; all of these propagate to
            // ScanFirefoxBookmarkBackups, which swallows them.
            SQLiteConnection dbConnection = null;

            var itemDict = new Dictionary<int, FirefoxPlacesTableItem>(100);

            string connectionString = "URI=file:" + filePath;
            // cnn and dbConnection are the same object. The using block disposes it even if the
            // read throws; the explicit Close only runs when the read succeeds.
            using (SQLiteConnection cnn = dbConnection = new SQLiteConnection(connectionString))
            {
                dbConnection.Open();

                string sql = "SELECT id, url, title FROM moz_places";


                using (SQLiteCommand mycommand = new SQLiteCommand(sql, dbConnection))
                {
                    using (SQLiteDataReader reader = mycommand.ExecuteReader())
                    {
                        // Index 0, is the place id

                        while (reader.Read())
                        {
                            var id = 0;
                            var url = string.Empty;
                            var title = string.Empty;

                            if (!reader.IsDBNull(0))
                            {
                                id = reader.GetInt32(0);
                            }

                            if (!reader.IsDBNull(1))
                            {
                                url = reader.GetString(1);
                            }

                            if (!reader.IsDBNull(2))
                            {
                                title = reader.GetString(2);
                            }

                            itemDict.Add(id, new FirefoxPlacesTableItem(id, url, title));
                        }
                    }
                }

                dbConnection.Close();
            }

            return itemDict;
        }

        /// <summary>
        /// Loads every moz_bookmarks row into a dictionary keyed by bookmark id, keeping fk as
        /// PlacesId so CreateItemsFromFireFoxBookmarks can look up the url in the places
        /// dictionary. A NULL fk becomes 0, which that method treats as having no url, so such rows
        /// are never imported. NULL handling, duplicate ids and error propagation follow the same
        /// rules as GetFirefoxPlaces.
        /// </summary>
        private static Dictionary<int, FirefoxBookmarksItem> GetFirefoxBookMarks(string filePath)
        {
            SQLiteConnection dbConnection = null;

            var itemDict = new Dictionary<int, FirefoxBookmarksItem>(100);

            string connectionString = "URI=file:" + filePath;
            using (SQLiteConnection cnn = dbConnection = new SQLiteConnection(connectionString))
            {
                dbConnection.Open();

                string sql = "SELECT id, fk, title, dateAdded, lastModified FROM moz_bookmarks";


                using (SQLiteCommand mycommand = new SQLiteCommand(sql, dbConnection))
                {
                    using (SQLiteDataReader reader = mycommand.ExecuteReader())
                    {
                        // Index 0, is the bookmarks id
                        // String tag index 2

                        while (reader.Read())
                        {
                            var id = 0;
                            var fk = 0;
                            var title = string.Empty;
                            // The scan time is kept for dateAdded and lastModified when a row has
                            // no value for them.
                            var dateAdded = DateTime.Now;
                            var lastModified = DateTime.Now;

                            if (!reader.IsDBNull(0))
                            {
                                id = reader.GetInt32(0);
                            }

                            if (!reader.IsDBNull(1))
                            {
                                fk = reader.GetInt32(1);
                            }

                            if (!reader.IsDBNull(2))
                            {
                                title = reader.GetString(2);
                            }

                            if (!reader.IsDBNull(3))
                            {
                                // The column is read as microseconds since the Unix epoch in UTC,
                                // and multiplying by 10 turns it into 100-nanosecond ticks. For
                                // example, 1,000,000 becomes 10,000,000 ticks, one second after
                                // the epoch, and is then shifted to local time.
                                dateAdded = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddTicks(reader.GetInt64(3) * 10).ToLocalTime();
                            }

                            if (!reader.IsDBNull(4))
                            {
                                // Same microsecond-to-tick conversion as dateAdded.
                                lastModified = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddTicks(reader.GetInt64(4) * 10).ToLocalTime();
                            }

                            var newItem = new FirefoxBookmarksItem(id, fk, title);



                            newItem.DateAdded = dateAdded;
                            newItem.LastModified = lastModified;
                            itemDict.Add(id, newItem);
                        }
                    }
                }

                dbConnection.Close();
            }

            return itemDict;
        }


        /// <summary>
        /// Joins bookmarks to places and stores the new ones. For each bookmark, a PlacesId above 0
        /// that is found in places supplies the url. The title always comes from the bookmark row;
        /// the place's own title is not used. A pair is kept when title and url are both non-empty
        /// and its key is not yet in the hash set. Unlike the JSON parsers, there is no HTTP/HTTPS
        /// check here, so any url scheme stored in moz_places passes.
        /// </summary>
        private static void CreateItemsFromFireFoxBookmarks(Dictionary<int, FirefoxPlacesTableItem> places, Dictionary<int, FirefoxBookmarksItem> bookmarks, CancellationToken cancelToken, ProgressOfProcess scanProgress, HashSet<string> urlsAlreadyAddedHashset)
        {
            List<InfoObjectRalvotro> webLinksList = new List<InfoObjectRalvotro>(100);
            cancelToken.ThrowIfCancellationRequested();

            scanProgress.UpdateMessage = "Scanning Firefox Bookmarks...";

            string bookMarkTitle = string.Empty;
            string bookMarkUrl = string.Empty;
            FirefoxPlacesTableItem placesListItem;
            if (bookmarks != null && bookmarks.Count > 0 && places != null && places.Count > 0)
            {

                foreach (var bookmarkItem in bookmarks.Values.ToList()) // itterate on copy of list 
                {
                    // TerminateAllProcessing or a cancel ends collection early. A cancel then
                    // throws at the ThrowIfCancellationRequested before storing, so nothing is
                    // stored. TerminateAllProcessing alone still lets the partial list be stored.
                    if (GlobalsAkin.TerminateAllProcessing || cancelToken.IsCancellationRequested)
                    {
                        break;
                    }

                    bookMarkTitle = bookmarkItem.Title;
                    bookMarkUrl = null;
                    // get place item url
                    if (bookmarkItem.PlacesId > 0)
                    {
                        placesListItem = null;
                        // A bookmark whose fk matches no place id keeps a null url and is skipped
                        // below.
                        if (places.TryGetValue(bookmarkItem.PlacesId, out placesListItem))
                        {
                            bookMarkUrl = placesListItem.Url;
                        }
                    }

                    if (!String.IsNullOrEmpty(bookMarkTitle) && !String.IsNullOrEmpty(bookMarkUrl))
                    {
                        // The key comes from title and url together; it is checked and then added,
                        // so a repeated pair from another bookmark row is skipped.
                        var urlHashKey = DataManager.Instance.CreateUrlHashKeyFromNameAndUrl(bookMarkTitle, bookMarkUrl);
                        if (!urlsAlreadyAddedHashset.Contains(urlHashKey))
                        {

                            Item webSiteItem = new Item(0, bookMarkTitle,
                                                     null, null,
                                                  InfoObjectTypes.ActionItem);
                            // A temporary path; it is replaced with a path under the Websites
                            // topic before the item is stored.
                            webSiteItem.ContextPath = bookMarkTitle;
                            webSiteItem.WebUrl = bookMarkUrl;
                            webSiteItem.IsWebSite = true;
                            webSiteItem.IsFromScan = true;
                            // These dates come from the bookmark row, or the scan time when the
                            // row has none.
                            webSiteItem.CreateDateTime = bookmarkItem.DateAdded; // get date added
                            webSiteItem.ModifiedDateTime = bookmarkItem.LastModified; // get last modified
                            webLinksList.Add(webSiteItem);

                            urlsAlreadyAddedHashset.Add(urlHashKey);
                        }
                    }
                }


            }


            // add scan relations

            if (webLinksList.Count > 0)
            {
                cancelToken.ThrowIfCancellationRequested();

                // Steps are registered before the topic lookup, and each stored link completes
                // one.
                scanProgress.AddSteps(webLinksList.Count);
                scanProgress.UpdateMessage = "Adding " + webLinksList.Count + " Firefox Bookmarks.";

                InfoObjectRalvotro websitesTopic;
                websitesTopic = DataManager.Instance.GetRootTopicByName(BuiltInTopics.Websites.ToString(), false);
                // If the Websites root topic is not found, the error is traced and none of the
                // collected links is stored.
                if (websitesTopic != null)
                {
                    string newContextPath;
                    RelationMemberOfTopic newRelation;
                    foreach (var webLink in webLinksList)
                    {
                        // Cancellation is checked before the relation is built, so a link is left
                        // unchanged once a cancel is seen.
                        if (cancelToken.IsCancellationRequested)
                        {
                            break;
                        }
                        // For a topic path Websites and an item whose CurrentValue is News, the
                        // item and its Is relation both get the path Websites\News.
                        newContextPath = websitesTopic.ContextPath + "\\" + webLink.CurrentValue;
                        webLink.ContextPath = newContextPath;

                        newRelation = new RelationMemberOfTopic(0, RelationTypes.Is, webLink, websitesTopic, newContextPath, false, false, websitesTopic.ContextRelationId);

                        webLink.Relations.Add(newRelation);

                        var result = DataManager.Instance.AddInfoObject(webLink);

                        scanProgress.AddStepsComplete(1);

                        // update scan items count to show in results
                        ScanManager.Instance.TotalItemsScanned++;
                    }
                }
                else
                {
                    // Caould not find it!
                    FileOperationsCommon.TraceException(new Exception("Could not find built-in topic Websites!"), "MizillaFireFoxScanner.ParseChromeJsonText", null, true, GlobalsAkin.ProductVersion);

                }

            }


        }




        /// <summary>
        /// Scans JSON bookmark text with string searches. It finds the next "title":" marker (no
        /// space after the colon), reads to the next quote, and then finds the next "uri":" marker
        /// after it. The uri is used only when exactly one "type":" marker lies between the title's
        /// closing quote and that uri, and only when it contains HTTP: or HTTPS:. New pairs are
        /// stored under the Websites root topic in the same way as in
        /// CreateItemsFromFireFoxBookmarks.
        /// </summary>
        private static void ParseFirefoxJsonText(string jsonText, CancellationToken cancelToken, ProgressOfProcess scanProgress, HashSet<string> urlsAlreadyAddedHashset)
        {
            var jsonCurrentIndex = 0;
            var jsonTargetStringIndex = 0;

            var subStringIndex = 0;
            var subStringEndIndex = 0;

            string urlNameValue = String.Empty;
            string urlValue = String.Empty;



            List<InfoObjectRalvotro> webLinksList = new List<InfoObjectRalvotro>(100);
            cancelToken.ThrowIfCancellationRequested();

            scanProgress.UpdateMessage = "Scanning Firefox Bookmarks...";

            while (!GlobalsAkin.TerminateAllProcessing &&
                     jsonCurrentIndex < jsonText.Length &&
                     jsonTargetStringIndex >= 0 &&
                     !cancelToken.IsCancellationRequested)
            {
                // The loop ends when a marker search leaves jsonTargetStringIndex at -1, at the
                // end of the text, on cancellation, or on TerminateAllProcessing.
                urlNameValue = String.Empty;
                urlValue = String.Empty;

                //loop until we get a url string  (title : "") with value

                jsonTargetStringIndex = jsonText.IndexOf("\"title\":\"", jsonCurrentIndex);
                if (jsonTargetStringIndex > -1)
                {
                    // 9 is the length of the "title":" marker, so a marker at index 100 puts the
                    // title's first character at 109.
                    subStringIndex = jsonTargetStringIndex + 9;
                    subStringEndIndex = jsonText.IndexOf("\"", subStringIndex);
                    if (subStringEndIndex > -1)
                    {
                        urlNameValue = jsonText.Substring(subStringIndex, (subStringEndIndex - subStringIndex));
                    }

                    if (!String.IsNullOrEmpty(urlNameValue)) // Try to find url value
                    {
                        jsonCurrentIndex = subStringEndIndex + 1;

                        // check if it is a url
                        jsonTargetStringIndex = jsonText.IndexOf("\"uri\":\"", jsonCurrentIndex);
                        if (jsonTargetStringIndex > -1)
                        {
                            // The uri position is saved because jsonTargetStringIndex is reused
                            // for the type searches.
                            int uriIndex = jsonTargetStringIndex;

                            // see if there are multiple types
                            jsonTargetStringIndex = -1; // reset
                            // Counts type markers before the uri. Title, one type, then uri gives
                            // 1, and the uri is read. Two types before the uri give 2, and the uri
                            // is skipped; so does 0. If the type search returns -1, the outer loop
                            // ends after this pass.
                            int typeOccurences = 0;
                            while (!GlobalsAkin.TerminateAllProcessing && jsonTargetStringIndex < uriIndex)
                            {
                                jsonTargetStringIndex = jsonText.IndexOf("\"type\":\"", jsonCurrentIndex);
                                if (jsonTargetStringIndex > -1 && jsonTargetStringIndex < uriIndex)
                                {
                                    // Each hit moves the search start one past it, so the next
                                    // search finds the following type marker.
                                    jsonCurrentIndex = jsonTargetStringIndex + 1;
                                    typeOccurences++;
                                }
                                else
                                {
                                    break;
                                }

                            } // end while to get type occurences

                            // subStringEndIndex still marks the title's closing quote, so this
                            // undoes the moves made while counting types.
                            jsonCurrentIndex = subStringEndIndex + 1;

                            if (typeOccurences == 1)
                            {
                                // 7 is the length of the "uri":" marker.
                                subStringIndex = uriIndex + 7;
                                subStringEndIndex = jsonText.IndexOf("\"", subStringIndex);
                                if (subStringEndIndex > -1)
                                {
                                    urlValue = jsonText.Substring(subStringIndex, (subStringEndIndex - subStringIndex));
                                    if (!urlValue.ToUpperInvariant().Contains("HTTP:") && !urlValue.ToUpperInvariant().Contains("HTTPS:")) // make sure it is url
                                    {
                                        urlValue = string.Empty;
                                    }
                                }
                            } // end if type is URL

                        } // end try to get value


                    } // end if urlname found

                    // A pair is stored only if its title/url key is not yet in the caller's set;
                    // the key is then added to that set.
                    if (!String.IsNullOrEmpty(urlNameValue) && !String.IsNullOrEmpty(urlValue))
                    {
                        var urlHashKey = DataManager.Instance.CreateUrlHashKeyFromNameAndUrl(urlNameValue, urlValue);
                        if (!urlsAlreadyAddedHashset.Contains(urlHashKey))
                        {

                            Item webSiteItem = new Item(0, urlNameValue,
                                                     null, null,
                                                  InfoObjectTypes.ActionItem);
                            webSiteItem.ContextPath = urlNameValue;
                            webSiteItem.WebUrl = urlValue;
                            webSiteItem.IsWebSite = true;
                            webSiteItem.IsFromScan = true;
                            webLinksList.Add(webSiteItem);

                            urlsAlreadyAddedHashset.Add(urlHashKey);
                        }
                    }
                }

                // Moves past the uri's closing quote when a uri was read, otherwise past the
                // title's closing quote.
                jsonCurrentIndex = subStringEndIndex + 1;

            } // end while

            // add scan relations

            if (webLinksList.Count > 0)
            {
                // A cancel during the scan throws here, so none of the collected links is stored.
                cancelToken.ThrowIfCancellationRequested();

                scanProgress.AddSteps(webLinksList.Count);
                scanProgress.UpdateMessage = "Adding " + webLinksList.Count + " Firefox Bookmarks.";

                // find websites folder
                var websitesTopic = DataManager.Instance.GetRootTopicByName(BuiltInTopics.Websites.ToString(), false);

                if (websitesTopic != null)
                {
                    string newContextPath;
                    RelationMemberOfTopic newRelation;
                    foreach (var webLink in webLinksList)
                    {
                        // Checked before the relation is built, so once a cancel is seen, no
                        // further link is changed or stored.
                        if (cancelToken.IsCancellationRequested)
                        {
                            break;
                        }
                        newContextPath = websitesTopic.ContextPath + "\\" + webLink.CurrentValue;
                        webLink.ContextPath = newContextPath;

                        newRelation = new RelationMemberOfTopic(0, RelationTypes.Is, webLink, websitesTopic, newContextPath, false, false, websitesTopic.ContextRelationId);

                        webLink.Relations.Add(newRelation);

                        var result = DataManager.Instance.AddInfoObject(webLink);

                        scanProgress.AddStepsComplete(1);

                        // update scan items count to show in results
                        ScanManager.Instance.TotalItemsScanned++;
                    }
                }
                else
                {
                    // Caould not find it!
                    FileOperationsCommon.TraceException(new Exception("Could not find built-in topic Websites!"), "MizillaFireFoxScanner.ParseChromeJsonText", null, true, GlobalsAkin.ProductVersion);

                }


            }


        }
    } // end class
}
