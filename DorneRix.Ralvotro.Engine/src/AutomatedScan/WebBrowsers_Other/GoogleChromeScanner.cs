/*
 * Imports bookmarks from the Default Chrome profile's Bookmarks file as website items in the data
 * store. ScanChromeBookmarks finds and reads the file, then passes the whole text to
 * ParseChromeJsonText. That method walks the text with plain string searches rather than a JSON
 * parser, collects new name/url pairs, and adds each one under the built-in Websites root topic.
 * The caller's hash set of name/url keys is read and extended, so a pair already in the set is
 * skipped and pairs added here are seen by any later scan given the same set. Afterwards the full
 * name/url list from the data store is written to a tab-separated file in the sync folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Threading;

using DorneRix.Ralvotro.WCFSharedContracts;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.Engine.Data;
using DorneRix.Ralvotro.Engine.Data.FileSystem;

namespace DorneRix.Ralvotro.Engine.AutomatedScan.WebBrowsers_Other
{
    public static class GoogleChromeScanner
    {

        /// <summary>
        /// Under the current user's profile folder; only the Default Chrome profile is read.
        /// </summary>
        private static string BookmarksFilePathBase = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + @"\AppData\Local\Google\Chrome\User Data\Default\Bookmarks";

        /// <summary>
        /// Returns false only when the Bookmarks file does not exist. Once the file is read it
        /// returns true, whether or not any bookmark was added. A pending cancel throws
        /// OperationCanceledException before the read and again before parsing.
        /// </summary>
        public static bool ScanChromeBookmarks(CancellationToken cancelToken, ProgressOfProcess scanProgress, HashSet<string> urlsAlreadyAddedHashset)
        {

            cancelToken.ThrowIfCancellationRequested();

            // get file path 
            string filePath = BookmarksFilePathBase.Replace("[UserName]", Environment.UserName);

            // read file.
            string fileText = string.Empty;
            if (File.Exists(filePath))
            {
                fileText = FileOperations.ReadAllTextFromFile(filePath);
            }
            else
            {
                return false;
            }

            cancelToken.ThrowIfCancellationRequested();
          
            ParseChromeJsonText(fileText, cancelToken, scanProgress, urlsAlreadyAddedHashset);

            return true;


        } //  end method


        /// <summary>
        /// Walks the text one entry at a time. It finds the next "name": " marker and reads up to
        /// the next quote. It then looks for a "type": " marker after the name; if that type is URL
        /// in any letter case, it looks for the next "url": " marker after the name. A pair is kept
        /// only when name and url are both non-empty, the url contains HTTP: or HTTPS:, and its key
        /// is not yet in the hash set. The markers must have exactly one space after the colon:
        /// text written as "name":"x" is never matched. Collected items are stored only after the
        /// whole text has been scanned.
        /// </summary>
        private static void ParseChromeJsonText(string jsonText, CancellationToken cancelToken, ProgressOfProcess scanProgress, HashSet<string> urlsAlreadyAddedHashset)
        {
            var jsonCurrentIndex = 0;
            var jsonTargetStringIndex = 0;

            var subStringIndex = 0;
            var subStringEndIndex = 0;

            string urlNameValue = String.Empty;
            string urlValue = String.Empty;



            List<InfoObjectRalvotro> webLinksList = new List<InfoObjectRalvotro>(100);
            cancelToken.ThrowIfCancellationRequested();

            scanProgress.UpdateMessage = "Scanning Chrome Bookmarks...";


            var typeValue = String.Empty;

            // parse chrome bookmarks file

            // type value -> if "URL" then that is a url.



            while (!GlobalsAkin.TerminateAllProcessing &&
                            jsonCurrentIndex < jsonText.Length &&
                            jsonTargetStringIndex >= 0 &&
                            !cancelToken.IsCancellationRequested)
            {
                // jsonTargetStringIndex keeps the last marker search result, so any search that
                // returns -1 ends the loop at its next check. The loop also ends at the end of the
                // text, on cancellation, or on TerminateAllProcessing.
                typeValue = null;
                urlNameValue = String.Empty;
                urlValue = String.Empty;

                //loop until we get a url string  (name : "") with value

                jsonTargetStringIndex = jsonText.IndexOf("\"name\": \"", jsonCurrentIndex);
                if (jsonTargetStringIndex > -1)
                {
                    // 9 is the length of the "name": " marker. For a marker at index 40, the name
                    // starts at 49 and runs up to the next quote.
                    subStringIndex = jsonTargetStringIndex + 9;
                    subStringEndIndex = jsonText.IndexOf("\"", subStringIndex);
                    if (subStringEndIndex > -1)
                    {
                        urlNameValue = jsonText.Substring(subStringIndex, (subStringEndIndex - subStringIndex));
                    }

                    // An empty name ("name": "") skips the type and url searches; the loop then
                    // moves on just past that empty value's closing quote.
                    if (!String.IsNullOrEmpty(urlNameValue)) // Try to find url value
                    {
                        jsonCurrentIndex = subStringEndIndex + 1;

                        // check if it is a url
                        jsonTargetStringIndex = jsonText.IndexOf("\"type\": \"", jsonCurrentIndex);
                        if (jsonTargetStringIndex > -1)
                        {
                            subStringIndex = jsonTargetStringIndex + 9;
                            subStringEndIndex = jsonText.IndexOf("\"", subStringIndex);
                            if (subStringEndIndex > -1)
                            {
                                typeValue = jsonText.Substring(subStringIndex, (subStringEndIndex - subStringIndex));


                                if (typeValue.ToUpperInvariant() == "URL")
                                {
                                    // The url search starts after the name's closing quote, not
                                    // after the type, so it returns the first url marker following
                                    // the name. 8 is the length of the "url": " marker.
                                    jsonTargetStringIndex = jsonText.IndexOf("\"url\": \"", jsonCurrentIndex);
                                    if (jsonTargetStringIndex > -1)
                                    {
                                        subStringIndex = jsonTargetStringIndex + 8;
                                        subStringEndIndex = jsonText.IndexOf("\"", subStringIndex);
                                        if (subStringEndIndex > -1)
                                        {
                                            urlValue = jsonText.Substring(subStringIndex, (subStringEndIndex - subStringIndex));
                                            if (!urlValue.ToUpperInvariant().Contains("HTTP:") && !urlValue.ToUpperInvariant().Contains("HTTPS:")) // make sure it is url
                                            {
                                                urlValue = string.Empty;
                                            }
                                        }
                                    }
                                } // end if type is URL
                            } // end if found type value
                        } // if found type

                    } // end try to get value


                } // end if urlname found

                // Items are only collected here. If a cancel arrives during the scan, the loop
                // ends and the ThrowIfCancellationRequested before storing throws, so no collected
                // item is stored.
                if (!String.IsNullOrEmpty(urlNameValue) && !String.IsNullOrEmpty(urlValue))
                {
                    // Check already added
                    var urlHashKey = DataManager.Instance.CreateUrlHashKeyFromNameAndUrl(urlNameValue, urlValue);
                    if (!urlsAlreadyAddedHashset.Contains(urlHashKey))
                    {


                        // ContextPath starts as the bare name and is replaced with a path under
                        // the Websites topic when the item is stored.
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

                // subStringEndIndex holds the closing quote of the last value read (name, type or
                // url), so the next name search starts after this entry's fields.
                jsonCurrentIndex = subStringEndIndex + 1;

            } // end while

            // add scan relations

            if (webLinksList.Count > 0)
            {
                cancelToken.ThrowIfCancellationRequested();

                // find websites folder
                var websitesTopic = DataManager.Instance.GetRootTopicByName(BuiltInTopics.Websites.ToString(), false);

                // The Websites root topic is looked up once for the whole batch. If it is missing,
                // the error is traced and none of the collected links is stored.
                if (websitesTopic != null)
                {

                    // Progress gains one step for each collected link, and each stored link
                    // completes one step.
                    scanProgress.AddSteps(webLinksList.Count);
                    scanProgress.UpdateMessage = "Adding " + webLinksList.Count + " Chrome Bookmarks.";

                    string newContextPath;
                    RelationMemberOfTopic newRelation;
                    foreach (var webLink in webLinksList)
                    {
                        // For a topic path Websites and an item whose CurrentValue is Docs, the
                        // path becomes Websites\Docs. The same path goes on the Is relation, which
                        // links the item to the topic and carries the topic's ContextRelationId.
                        newContextPath = websitesTopic.ContextPath + "\\" + webLink.CurrentValue;
                        webLink.ContextPath = newContextPath;

                        newRelation = new RelationMemberOfTopic(0, RelationTypes.Is, webLink, websitesTopic, newContextPath, false, false, websitesTopic.ContextRelationId);
                        webLink.Relations.Add(newRelation);

                        // Cancellation is checked after the relation is attached but before
                        // AddInfoObject. The link being prepared when the cancel is seen is
                        // therefore not stored, and the loop ends.
                        if (cancelToken.IsCancellationRequested)
                        {
                            break;
                        }
                        var result = DataManager.Instance.AddInfoObject(webLink);



                        scanProgress.AddStepsComplete(1);

                        // update scan items count to show in results
                        ScanManager.Instance.TotalItemsScanned++;
                    } // end for each websit in list
                }
                else
                {
                    // Caould not find it!
                    FileOperationsCommon.TraceException(new Exception("Could not find built-in topic Websites!"), "GoogleChromeScanner.ParseChromeJsonText", null, true, GlobalsAkin.ProductVersion);

                }
            }

            // The export runs whether or not any bookmark was added. It happens only when a sync
            // folder is set and SyncDir\GDTData\<machine name> already exists; that folder is
            // never created here.
            var dataDir = DataManager.Instance.SyncDir;

            // Write Out To File
            if (!String.IsNullOrEmpty(dataDir))
            {
                var systemDir = dataDir + @"\GDTData\" + Environment.MachineName;

                if (System.IO.Directory.Exists(systemDir))
                {
                    FileStream fs = null;
                    StreamWriter sw = null;
                    try
                    {
                        // write out whole list of names and urls.
                        var allUrlsList = DataManager.Instance.GetAllUrlsAsNameUrlTuple() as List<Tuple<string, string>>;

                        // write it out for debugging.
                        if (allUrlsList != null && allUrlsList.Count > 0)
                        {
                            // FileMode.Create replaces any earlier WebsiteUrlsALL.akn, so the file
                            // holds only the latest export, with one name, tab, url line per
                            // entry.
                            fs = new FileStream(systemDir + @"\WebsiteUrlsALL.akn", FileMode.Create, FileAccess.Write);

                            sw = new StreamWriter(fs);

                            foreach (var item in allUrlsList)
                            {
                                sw.WriteLine(item.Item1 + "\t" + item.Item2);
                            }

                            sw.Flush();
                            fs.Flush();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Export errors are traced and not rethrown, so a failed write does not
                        // fail the scan. The finally block closes the writer first and then the
                        // stream.
                        FileOperationsCommon.TraceException(ex, "GoogleChromeScanner.ParseChromeJsonText", null, true, GlobalsAkin.ProductVersion);
                    }
                    finally
                    {
                        if (sw != null)
                        {
                            sw.Close();
                        }
                        if (fs != null)
                        {
                            fs.Close();
                        }
                    }
                }
            }
        } // end method


    } // end class
}
