/*
 * Imports notes from Evernote by running its ENScript tool to write one XML export file, then
 * turns each note into an item under the Evernote root topic, with a copy of the note in its own
 * HTML file, and sends the note text to the full-text index. ScanEverNote drives the run. It
 * checks the tool path, exports the notes and loads the XML. For each note it reads the title,
 * content, dates and tags, finds any existing item by the note's file path, then adds or updates
 * that item and writes the HTML file when the note is new or changed. Text from new notes goes
 * into thread batch 0, which is ended every ten items. Text from changed notes goes through
 * AddContentUpdateItem into the ContentItemsToUpdate list instead. Pausing relies on the static
 * ScanProcessSynchronizer, which ScanEverNote sets before its first CheckForPausedProcess call;
 * after the loop, files in the Evernote folder that this run did not produce are deleted.
 */
#define TRACE

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.IO.Compression;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Threading;

using DorneRix.Ralvotro.ProcessManagement;
using DorneRix.Ralvotro.WCFSharedContracts;
using DorneRix.Ralvotro.Engine.SearchIndexes;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.Engine.Data;
using DorneRix.Ralvotro.SearchMatch.FullTextSearch.Indexing;
using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.Ralvotro.CommonOperationsAndControls;
using DorneRix.Ralvotro.SearchMatch;
using Microsoft.WindowsAPICodePack.Shell;
using Microsoft.WindowsAPICodePack.Shell.PropertySystem;
using System.Xml;
using System.Management;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;


namespace DorneRix.Ralvotro.Engine.AutomatedScan.WebBrowsers_Other
{
    /// <summary>
    /// Keeps its scan state in static fields, so two scans running at once would share and
    /// overwrite the synchronizer and the update list.
    /// </summary>
    public static class EverNoteScanner
    {
        #region Public fields

        /// <summary>
        /// Shortest time in seconds that WaitForProcessingToContinue holds the scan once a pause
        /// began, even if Continue is signalled sooner.
        /// </summary>
        public const double MinimumPauseWaitSeconds                                  = 3.0;
        /// <summary>
        /// Number of queued index items at which the thread batch is ended during the note loop;
        /// leftover items are ended after the loop.
        /// </summary>
        public const int    MaxNumDocsBatchSize                                      = 10;
        /// <summary>
        /// The single thread batch slot of the full-text index used for every batch call in this
        /// scan.
        /// </summary>
        public const int    ThreadIndex                                              = 0;
        
        #endregion

        #region Scan state fields

        /// <summary>
        /// Read by CheckForPausedProcess on every call, so it must be set before that runs;
        /// ScanEverNote assigns it before its first pause check.
        /// </summary>
        public static ProcessSynchronizer ScanProcessSynchronizer                    = null;
        /// <summary>
        /// Receives content updates from AddContentUpdateItem for notes already indexed. It is
        /// static and is not cleared anywhere in this class, so its items build up across scans.
        /// The 100 is only the starting capacity.
        /// </summary>
        public static List<IndexItem> ContentItemsToUpdate                           = new List<IndexItem>(100);

        #endregion

        /// <summary>
        /// Runs one full Evernote scan. It returns early, doing nothing, when the index is missing
        /// or not Pausing or Ready, when the tool is not found, when the export cannot be loaded,
        /// or when it holds no notes. Content is only indexed when scanSettings.ScanEvernoteContent
        /// is set; items, tags and HTML files are kept up to date either way.
        /// </summary>
        public static void ScanEverNote(System.Threading.CancellationToken cancelToken, ScanSettings scanSettings, DorneRix.Ralvotro.SearchMatch.IndexerFullTextFuzzy fullTextIndex, ProgressOfProcess progress, ProcessSynchronizer setScanProgressSynchronizer)
        {
            // Cancelling before the call throws here, before any shared state is changed.
            cancelToken.ThrowIfCancellationRequested();

            ScanProcessSynchronizer = setScanProgressSynchronizer;
            // Gives the content index the same synchronizer, so both follow the same pause and
            // continue signals.
            SearchIndexManager.ContentIndex.ScanProcessSynchronizer = ScanProcessSynchronizer;

            // Get searchable content from Evernote via an export file
            // and store each note as an item data reference
            string tempFileName = "EverNoteExport.xml";
            // This folder holds the export and one HTML file per note. The cleanup at the end
            // deletes any other file in it, so nothing else should be stored here.
            string tempFileDir = GlobalsAkin.AkinDataDirectoryPath + "\\EverNote";
            string evernoteTempXmlPath = tempFileDir + "\\" + tempFileName;
            
            // Names of files that the cleanup must keep. The export file is added first so the
            // cleanup never removes it; each note's HTML file name is added as that note is read.
            HashSet<string> ExportedFileExclusions = new HashSet<string>();
            ExportedFileExclusions.Add(tempFileName);

            // Parent topic for new Evernote items. Its ContextPath and ContextRelationId are used
            // when each new item's relation is built.
            InfoObjectRalvotro evernoteTopic = DataManager.Instance.GetRootTopicByName(BuiltInTopics.Evernote.ToString(), false);


            if (GlobalsAkin.TracingEnabled) FileOperationsCommon.TraceOperation(DateTime.Now, "ScanEverNote method called.", false);

            if (fullTextIndex != null)
            {

                // Any other index status skips the whole scan and goes straight to the exit trace.
                if (((fullTextIndex.IndexStatusType == IndexStatusTypes.Pausing) || (fullTextIndex.IndexStatusType == IndexStatusTypes.Ready)))
                {
                    CheckForPausedProcess();

                   // Checked in three steps below. Only the empty-path case is traced just when
                   // tracing is on; a missing folder or a missing ENScript.exe is always traced
                   // before returning.
                   string everNoteENScriptDirPath = GlobalsAkin.GetEverNoteENScriptDirPath();

                   if (GlobalsAkin.TracingEnabled) FileOperationsCommon.TraceOperation(DateTime.Now, "Checking Evernote utility path and AKIN data directories.", false);

                   // The folder is created before the tool checks, so it exists even when the scan
                   // stops because the tool is missing.
                   if (!Directory.Exists(tempFileDir))
                       Directory.CreateDirectory(tempFileDir);

                   if (string.IsNullOrEmpty(everNoteENScriptDirPath))
                    {
                        if (GlobalsAkin.TracingEnabled) FileOperationsCommon.TraceException(new Exception("A path for the Evernote utility was not found!"), "Trapped in ScanEverNote", null, false, GlobalsAkin.ProductVersion);
                        return;
                    }
                    else if (!Directory.Exists(everNoteENScriptDirPath))
                    {
                        FileOperationsCommon.TraceException(new Exception("The Evernote utility path does not exist: " + everNoteENScriptDirPath), "Trapped in ScanEverNote", null, false, GlobalsAkin.ProductVersion);
                        return;
                    }                                      
                    else if (!File.Exists(everNoteENScriptDirPath + "\\ENScript.exe"))
                    {
                        FileOperationsCommon.TraceException(new Exception("The Evernote utility ENScript.exe does not exist in path:" + everNoteENScriptDirPath + "\\ENScript.exe"), "Trapped in ScanEverNote", null, false, GlobalsAkin.ProductVersion);
                        return;
                    }
                    else
                    {
                        if (GlobalsAkin.TracingEnabled) FileOperationsCommon.TraceOperation(DateTime.Now, "AKIN and Evernote directories were found and the Evernote utility exists.", false);  
                    }
                 
                  
                    if (!string.IsNullOrEmpty(everNoteENScriptDirPath))
                    {
                                // Shown to the user while the export runs and notes are read.
                                progress.UpdateMessage = "Scanning Evernote...";                               

                                // Removes a previous export so that the File.Exists checks after
                                // the export only see a file written by this run; without this, an
                                // old export could be read again.
                                if (File.Exists(evernoteTempXmlPath))
                                { 
                                    try
                                    {
                                      File.Delete(evernoteTempXmlPath);
                                    }
                                    catch (Exception exd)
                                    {
                                        FileOperationsCommon.TraceException(exd, "Trapped in ScanEverNote", null, false, GlobalsAkin.ProductVersion);
                                    }
                                }

                                if (GlobalsAkin.TracingEnabled) FileOperationsCommon.TraceOperation(DateTime.Now, "Generating Evernote export file.", false);

                                try
                                {
                                     if (File.Exists(evernoteTempXmlPath))
                                        File.Delete(evernoteTempXmlPath);
                                }
                                catch (Exception exf)
                                {
                                    FileOperationsCommon.TraceException(exf, "Trapped in ScanEverNote", "Could not delete existing Evernote export file.", false, GlobalsAkin.ProductVersion);
                                }

                                Process exportProcess = null;
                                // The bare program name is tried first. If that start fails, the
                                // full path under the checked tool folder is used. Both calls pass
                                // the same export arguments, which write every note to
                                // evernoteTempXmlPath.
                                if (!ProcessStarter.StartProcess("ENScript", "exportNotes /q \"any:\" /f \"" + evernoteTempXmlPath + "\"", true, out exportProcess))
                                    ProcessStarter.StartProcess(everNoteENScriptDirPath + "\\ENScript.exe", "exportNotes /q \"any:\" /f \"" + evernoteTempXmlPath + "\"", true, out exportProcess); // Mono finds no program by its bare name (Windows App Paths)
                                // Blocks until ENScript has finished writing the export, since the
                                // file is read right after.
                                exportProcess.WaitForExit();

                                if (GlobalsAkin.TracingEnabled) FileOperationsCommon.TraceOperation(DateTime.Now, "Evernote export file generation completed.", false);

                            // If the tool wrote no file, reading is skipped, and the cleanup below
                            // is skipped too, because it also needs the export to exist.
                            if (File.Exists(evernoteTempXmlPath))
                            {

                                if (GlobalsAkin.TracingEnabled) FileOperationsCommon.TraceOperation(DateTime.Now, "Starting read Evernote export file.", false);

                                List<KeyValuePair<string, string>> nbspFind2replaces = new List<KeyValuePair<string, string>>();
                                // These replacements are applied in order over the whole file. The
                                // later, looser patterns ("nbsp;" and "nbsp") also match inside
                                // text that is not an entity. XmlDocument does not define the
                                // &nbsp; entity, so the load would fail if it were left in.
                                nbspFind2replaces.Add(new KeyValuePair<string, string>("&nbsp;", "&#160;"));
                                nbspFind2replaces.Add(new KeyValuePair<string, string>("nbsp;", "&#160;"));
                                nbspFind2replaces.Add(new KeyValuePair<string, string>("nbsp", "&#160;"));

                                // Rewrites the export file in place before the load, so the XML
                                // parser sees &#160; instead of an entity it does not know.
                                FileOperationsCommon.ReplaceTextInTextFile(evernoteTempXmlPath, nbspFind2replaces);

                                XmlDocument xmlDoc = new XmlDocument();
                                // With no resolver, the load does not fetch external resources
                                // such as a DTD named in the export.
                                xmlDoc.XmlResolver = null;

                                try
                                {
                                    xmlDoc.Load(evernoteTempXmlPath);
                                }
                                catch (Exception exLoad)
                                {
                                    // A file that cannot be parsed ends the scan here, before any
                                    // batch is started and before the cleanup runs.
                                    FileOperationsCommon.TraceException(exLoad, MethodBase.GetCurrentMethod().Name, null, true, GlobalsAkin.ProductVersion);
                                    return;
                                }

                                // Matches every element named note at any depth in the export, in
                                // document order.
                                XmlNodeList noteNodesList = xmlDoc.GetElementsByTagName("note");

                                // The first batch is opened before the loop. Later batches are
                                // opened inside the loop once the previous one reports Complete or
                                // Ready.
                                if (scanSettings.ScanEvernoteContent)
                                   fullTextIndex.StartBatchAddOnThread(ThreadIndex, MaxNumDocsBatchSize);

                                CheckForPausedProcess();

                                if (GlobalsAkin.TracingEnabled)
                                {
                                    if ((noteNodesList != null) && (noteNodesList.Count > 0))
                                        FileOperationsCommon.TraceOperation(DateTime.Now, "XML nodes found in export file.", false);
                                    else
                                        FileOperationsCommon.TraceOperation(DateTime.Now, "No XML nodes were found in export file.", false);
                                }

                                // An export with no notes returns here, so stale HTML files are
                                // not cleaned up on this run.
                                if ((noteNodesList == null) || (noteNodesList.Count == 0))
                                {
                                    FileOperationsCommon.TraceOperation(DateTime.Now, "No XML nodes were found in export file.", false);
                                    return;
                                }

                                string title;
                                string newFileName;
                                string newFilePath;
                                string content;
                                string cleanedUpContent;
                                string dateCreated;
                                DateTime createdDate;
                                string dateUpdated;
                                DateTime modifiedDate;
                                string tags;
                                bool createDateUpdated;
                                bool modDateUpdated;

                                Item akinItem = null;

                                DataReference dataRef = null;

                                // Each note is handled inside its own try block, so one failing
                                // note is traced and the loop moves on to the next.
                                foreach (XmlNode node in noteNodesList)
                                {
                                    CheckForPausedProcess();

                                    // Adds one progress step for each note, the one that
                                    // AddStepsComplete marks done after the note.
                                    progress.AddSteps(1);

                                    if (GlobalsAkin.TracingEnabled) FileOperationsCommon.TraceOperation(DateTime.Now, "Scanning new Evernote export XML node.", false);

                                    if (scanSettings.ScanEvernoteContent)
                                    {
                                        // After EndBatchAddOnThread has run, the slot reports
                                        // Complete or Ready, and a new batch is opened here before
                                        // more items are added to it.
                                        if ((fullTextIndex.ThreadBatches[ThreadIndex].BatchStatus == ThreadBatchStatusTypes.Complete) || (fullTextIndex.ThreadBatches[ThreadIndex].BatchStatus == ThreadBatchStatusTypes.Ready))
                                            fullTextIndex.StartBatchAddOnThread(ThreadIndex, MaxNumDocsBatchSize);                                    
                                    }

                                    // This call is outside the per-note try, so a cancel here
                                    // throws out of the method, skipping the final batch end and
                                    // the file cleanup.
                                    cancelToken.ThrowIfCancellationRequested();

                                    newFileName = null;
                                    newFilePath = null;
                                    title = null;
                                    content = null;
                                    cleanedUpContent = null;
                                    dateCreated = null;
                                    // Fallback dates 50 years before now. createdDate only matters
                                    // once a created date has been parsed. A note with no
                                    // parseable updated date keeps this old modifiedDate, so it
                                    // never counts as newer than a stored item.
                                    createdDate = DateTime.Now.AddYears(-50);
                                    dateUpdated = null;
                                    modifiedDate = DateTime.Now.AddYears(-50);
                                    tags = null;

                                    if (cancelToken.IsCancellationRequested)
                                        break;

                                    try
                                    {
                                        if ((node.ChildNodes != null) && (node.ChildNodes.Count > 0))
                                        {
                                            if (GlobalsAkin.TracingEnabled) FileOperationsCommon.TraceOperation(DateTime.Now, "Child attribute nodes found inside Evernote export XML node.", false);

                                            // Get the note title, content, dates and tags from the child nodes
                                            foreach (XmlNode childNode in node.ChildNodes)
                                            {
                                                CheckForPausedProcess();

                                                // This break only leaves the child loop; the check
                                                // after the loop then leaves the note loop as well.
                                                if (cancelToken.IsCancellationRequested) break;

                                                // Child elements with any other name are ignored. If
                                                // a note has more than one title, content, created
                                                // or updated element, the last one wins.
                                                switch (childNode.Name)
                                                {
                                                    case "title":
                                                        title = childNode.InnerText;
                                                        break;
                                                    case "content":
                                                         content = childNode.InnerText;
                                                        break;  
                                                      case "created":                                                   
                                                        dateCreated = childNode.InnerText;                                                        
                                                        break;
                                                      case "updated":                                                     
                                                        dateUpdated = childNode.InnerText;                                                                                                               
                                                        break;                                                    
                                                      // Tags are gathered into one comma-separated string,
                                                      // with semicolons inside a tag turned into commas.
                                                      // For example, tags "a;b" and "c" give "a,b,c".
                                                      case "tag":
                                                        if (!string.IsNullOrEmpty(tags))
                                                            tags += ",";
                                                        tags += childNode.InnerText.Replace(";",",");
                                                        break;
                                               }
                                            }

                                            if (GlobalsAkin.TracingEnabled) FileOperationsCommon.TraceOperation(DateTime.Now, "Evernote export XML Node Title:" + title, false);

                                            // Leaving the note loop here skips AddStepsComplete
                                            // for this note and all later steps.
                                            if (cancelToken.IsCancellationRequested) break;

                                            // Notes whose title or content is missing or only
                                            // whitespace get no item, no HTML file and no
                                            // exclusion, so an older HTML file for them is removed
                                            // by the cleanup.
                                            if (title != null && !String.IsNullOrEmpty(title.Trim()) && content != null && !String.IsNullOrEmpty(content.Trim()))
                                            {
                                                // The normalized title is used both for the item's
                                                // name and in the HTML file name.
                                                title = StringNormalization.NormalizeToTitleCaseLongString(title.Trim());

                                                if (GlobalsAkin.TracingEnabled) FileOperationsCommon.TraceOperation(DateTime.Now, "Evaluating Evernote export node content.", false);

                                                
                                                if (!String.IsNullOrEmpty(content))
                                                {
                                                    // Removes the XML declaration from the note markup;
                                                    // the same text, minus the declaration, is written
                                                    // to the note's HTML file later.
                                                    content = content.Replace(@"<?xml version=""1.0"" encoding=""UTF-8""?>", string.Empty);
                                                    // Replaces every tag, including tags that span line
                                                    // breaks, with a space to get plain text for
                                                    // indexing. For example, "<div>Hi</div><br/>"
                                                    // becomes "Hi" after the trim.
                                                    cleanedUpContent = Regex.Replace(content, "<(.|\\n)*?>", " ").Trim();
                                                }

                                                // Get exported created and modified dates
                                                if (!String.IsNullOrEmpty(dateCreated))
                                                {                                                
                                                    // A created date that cannot be parsed leaves
                                                    // newFilePath null, so the note is skipped by the
                                                    // path check below.
                                                    DateTime? pageCreatedDate = ParseEverNoteDateTime(dateCreated);

                                                    if (pageCreatedDate.HasValue)
                                                    {
                                                        createdDate = pageCreatedDate.Value;
                                                        // The name is built from the raw created-date text,
                                                        // not the parsed date, so the same note gives the
                                                        // same path on every scan, and that path is the key
                                                        // for finding its item. Two notes with the same
                                                        // title and created text share one path.
                                                        newFileName = ToFileNamePart(title + "_" + dateCreated) + ".html";
                                                        newFilePath = tempFileDir + "\\" + newFileName;
                                                        
                                                    }                                              
                                                }

                                                if (!String.IsNullOrEmpty(dateUpdated))
                                                {
                                                    DateTime? pageUpdatedDate = ParseEverNoteDateTime(dateUpdated);

                                                    if (pageUpdatedDate.HasValue)                                                    
                                                        modifiedDate = pageUpdatedDate.Value;
                                                                                                       
                                                }
                                             
                                                try
                                                {
                                                    // A HashSet accepts a null name, and adding a name
                                                    // that is already present is ignored, so this step
                                                    // only fails on unexpected errors.
                                                    ExportedFileExclusions.Add(newFileName);
                                                }
                                                catch (Exception exSetexcl)
                                                {
                                                    FileOperationsCommon.TraceException(exSetexcl, "ScanEverNote method", null, false, GlobalsAkin.ProductVersion);
                                                    continue;
                                                }


                                                // Only index if not indexed already or modified since previous index
                                                if (!string.IsNullOrEmpty(newFilePath))
                                                {
                                                    createDateUpdated = false;
                                                    modDateUpdated = false;

                                                    akinItem = null;
                                                    dataRef = null;

                                                   // The item lookup is by the HTML file path, not by
                                                   // any Evernote id, so renaming a note or changing
                                                   // its created date gives a new path and a new item.
                                                   if (DataManager.Instance.DataRefsByNameOrPathDict.TryGetValue(new AkinString(newFilePath), out dataRef))
                                                       akinItem = dataRef.AsItem(0, 0, false);
                                                       


                                                   if (GlobalsAkin.TracingEnabled) FileOperationsCommon.TraceOperation(DateTime.Now, "Evernote export node index existence.", false);

                                                   // If item with same file path does not exist, then add it
                                                   // Else, if item with same file path exists but with a newer modified date, update it
                                                   if (akinItem != null)
                                                   {
                                                       // Marks the existing item as found by this scan.
                                                       akinItem.IsFromScan = true;

                                                       //Update structured content if the doc changed
                                                       if (!dataRef.HasIndexedContent)
                                                           createDateUpdated = true;
                                                       else if (akinItem.ModifiedDateTime.HasValue)
                                                       {                                                         
                                                            // The note only counts as changed when its updated
                                                            // date is later than the stored one.
                                                            int compare = modifiedDate.CompareTo(akinItem.ModifiedDateTime.Value);

                                                            if (compare > 0)
                                                            {

                                                                // The default DateTime.ToString format shows whole
                                                                // seconds only, so a difference of less than a
                                                                // second does not mark the note as changed.
                                                                if (modifiedDate.ToString() != akinItem.ModifiedDateTime.Value.ToString())
                                                                    modDateUpdated = true;
                                                            }                                                        
                                                       }

                                                       // Update tag keywords
                                                       if (!string.IsNullOrEmpty(tags)) 
                                                       {
                                                           // Tags not already among the keywords are appended
                                                           // to them on every scan, so a note rescanned several
                                                           // times keeps each tag once.
                                                           akinItem.KeyWords = MergeKeyWords(akinItem.KeyWords, tags);

                                                            UpdateInfoObjectResult result = DataManager.Instance.UpdateInfoObject(akinItem, ToDoDeadlineTypes.None, false, false, true, false);
                                                              
                                                            if (!result.Success)
                                                            {
                                                                Exception ex = new Exception("Could not update InfoObject for Evernote Keyword Tags");
                                                                FileOperationsCommon.TraceException(ex, "Trapped in ScanEverNote.", null, false, GlobalsAkin.ProductVersion);
                                                            }
                                                       }
                                                   }
                                                   else
                                                   {
                                                       CheckForPausedProcess();

                                                       
                                                       // The new item is built here and passed to
                                                       // AddInfoObject, which returns the stored item and
                                                       // its data reference. Those two replace akinItem and
                                                       // dataRef for the rest of this note.
                                                       Item newItem = new Item(0, title, null, null, InfoObjectTypes.Item);
                                                       newItem.FilePath = newFilePath;
                                                       newItem.IsFromScan = true;
                                                       newItem.FileExtension = "HTML";
                                                       newItem.IsEvernote = true;
                                                       newItem.CreateDateTime = createdDate;                                                    
                                                       newItem.ModifiedDateTime = modifiedDate;

                                                       if (!string.IsNullOrEmpty(tags))
                                                           newItem.KeyWords = tags;
                                                       

                                                       // The relation path is the topic's context path, a
                                                       // backslash, and the item's current value.
                                                       string relationContextPath = evernoteTopic.ContextPath + "\\" + newItem.CurrentValue;
                                                       RelationMemberOfTopic newRelationMemberOfTopic = new RelationMemberOfTopic(0, RelationTypes.SuperTypeSubType, newItem, evernoteTopic, relationContextPath, false, false, evernoteTopic.ContextRelationId);
                                                       newRelationMemberOfTopic.IsFirstRelation = false;
                                                       newItem.Relations.Add(newRelationMemberOfTopic);

                                                       // Waits for any database save in progress to finish
                                                       // before the new item is added.
                                                       if (DataManager.Instance.SavingDatabase)
                                                           DataManager.Instance.WaitForDatabaseSaveToComplete();

                                                       AddInfoObjectResult infoAndDataRefs = DataManager.Instance.AddInfoObject(newItem);

                                                       akinItem = (Item)infoAndDataRefs.InfoObject;
                                                       dataRef = (DataReference)infoAndDataRefs.DataReferenceObject;

                                                       // A new item always has its HTML file written and
                                                       // its content sent to the batch.
                                                       createDateUpdated = true;
                                                   }
                                    
                                                   // Store a copy of the node html into its own html file                                                     

                                                   if (createDateUpdated || modDateUpdated)
                                                   {
                                                       try
                                                       {
                                                           if (GlobalsAkin.TracingEnabled) FileOperationsCommon.TraceOperation(DateTime.Now, "Creating Evernote export node unique html file.", false);

                                                           // FileMode.Create overwrites an existing copy. A write
                                                           // failure goes to the per-note handler below, so the
                                                           // note is not indexed and is tried again next scan.
                                                           FileStream file = new FileStream(tempFileDir + "\\" + newFileName, FileMode.Create, FileAccess.Write, FileShare.Read);
                                                           StreamWriter writer = new StreamWriter(file);
                                                           // Writes the note markup without the XML
                                                           // declaration, not the tag-stripped text.
                                                           writer.Write(content);
                                                           writer.Flush();
                                                           file.Flush();
                                                           file.Close();
                                                       }
                                                       catch { throw; }
                                                   }


                                                   // A null item is traced and thrown, and the per-note
                                                   // catch below then traces it again and moves on to
                                                   // the next note.
                                                   if (akinItem == null)
                                                   {
                                                       Exception ex = new Exception("akinItem should not be null!");
                                                       FileOperationsCommon.TraceException(ex, "Trapped in ScanEverNote.", null, true, GlobalsAkin.ProductVersion);
                                                       throw ex;                                            
                                                   }
                                                    
                                                    
                                                    IndexItemTypes itemType = IndexItemTypes.EverNoteNote;
                                                    string content2InsertInHtml;
                                                    bool allowLineBreakInserts = false;
                                                    string indexContent;

                                                    // If existing index item, update html content
                                                    if (modDateUpdated && scanSettings.ScanEvernoteContent)
                                                    {
                                                        if (GlobalsAkin.TracingEnabled) FileOperationsCommon.TraceOperation(DateTime.Now, "Updating Evernote export node content.", false);

                                                        content2InsertInHtml = cleanedUpContent;

                                                        if (!string.IsNullOrEmpty(content2InsertInHtml))
                                                        {
                                                            // Passes 500, or 0 when
                                                            // ContentIndexSettings.GetAllOneNoteAndEvernoteContent
                                                            // is set, as the item's GetTopNTermsOverride.
                                                            int getTopNTermsOverride = 500;

                                                            if (ContentIndexSettings.GetAllOneNoteAndEvernoteContent)
                                                                getTopNTermsOverride = 0;

                                                            AddContentUpdateItem(akinItem.InfoObjectId, content2InsertInHtml, itemType, allowLineBreakInserts, getTopNTermsOverride);
                                                        }
                                                    }
                                                    // Else, if new index item, insert html content
                                                    else if (createDateUpdated && scanSettings.ScanEvernoteContent)
                                                    {
                                                        if (GlobalsAkin.TracingEnabled) FileOperationsCommon.TraceOperation(DateTime.Now, "Indexing new Evernote export node content.", false);

                                                        indexContent = cleanedUpContent;

                                                        if (!string.IsNullOrEmpty(indexContent))
                                                        {

                                                            // The handler passed here lets the index set
                                                            // HasIndexedContent and the modified date on the
                                                            // item's data reference by its id.
                                                            IndexItem newIndexItem = new IndexItem(new SetItemHasIndexedContentDelegate(SetItemHasIndexedContentHandler));
                                                            newIndexItem.DocID = akinItem.InfoObjectId;
                                                            newIndexItem.AllowLineBreakInserts = allowLineBreakInserts;
                                                            newIndexItem.ItemText = indexContent;
                                                            newIndexItem.IndexItemType = itemType;
                                                            newIndexItem.GetTopNTermsOverride = 500;

                                                            if (ContentIndexSettings.GetAllOneNoteAndEvernoteContent)
                                                                newIndexItem.GetTopNTermsOverride = 0;

                                                            fullTextIndex.AddBatchItems(new List<IndexItem> { newIndexItem }, ThreadIndex);

                                                            // Set as soon as the item is queued, not after
                                                            // indexing finishes, so the next scan treats the
                                                            // note as already indexed.
                                                            dataRef.HasIndexedContent = true;

                                                          
                                                        }
                                                    }

                                                    // If a thread batch was requested and its items to index are full, execute it on its thread
                                                    if ((scanSettings.ScanEvernoteContent && (fullTextIndex.ThreadBatches[ThreadIndex].ItemsToIndex.Count >= MaxNumDocsBatchSize)))
                                                    {
                                                        int batchTimeLimitMilliseconds = -1;
                                                        fullTextIndex.EndBatchAddOnThread(ThreadIndex, batchTimeLimitMilliseconds);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // Errors in one note, including write failures and the
                                        // null-item error, are traced and do not stop the scan.
                                        FileOperationsCommon.TraceException(ex, "Trapped in ScanEverNote", null, false, GlobalsAkin.ProductVersion);
                                    }
                                    
                                    // Runs for every note that reached the try, whether it was
                                    // indexed, skipped or failed.
                                    progress.AddStepsComplete(1);
                                }

                                
                                // Ends the last batch if it still holds fewer than ten items.
                                if (scanSettings.ScanEvernoteContent && (fullTextIndex.ThreadBatches[ThreadIndex].ItemsToIndex.Count > 0))
                                {
                                    int batchTimeLimitMilliseconds = -1;
                                    fullTextIndex.EndBatchAddOnThread(ThreadIndex, batchTimeLimitMilliseconds);
                                }
                            }


                                // Delete exported Evernote docs for Evernote notes that were deleted from Evernote (not found now),
                                // only when the export was written and the scan was not cancelled partway
                                string[] files = Directory.GetFiles(tempFileDir);
                                // Deletes every file in the folder whose name was not added to the
                                // exclusions on this run. For example, the HTML file of a note
                                // that was deleted or renamed in Evernote is removed. Files that
                                // cannot be deleted are skipped without tracing.
                                if (files.Length > 0 && File.Exists(evernoteTempXmlPath) && !cancelToken.IsCancellationRequested)
                                {
                                    for (int g = 0; g < files.Length; g++)
                                    {
                                        string fileName = Path.GetFileName(files[g]);

                                        if (!ExportedFileExclusions.Contains(fileName))
                                        {
                                            try
                                            {
                                                File.Delete(files[g]);
                                            }
                                            catch (Exception)
                                            {
                                            }
                                        }

                                    }
                                    
                                }
                    }

                    // Writes out buffered trace output; the TRACE define above keeps these Trace
                    // calls in the build.
                    Trace.Flush();
                }
            }
         

            if (GlobalsAkin.TracingEnabled) FileOperationsCommon.TraceOperation(DateTime.Now, "ScanEverNote method exited.", true);
        }

        /// <summary>
        /// Builds an index item for changed content and appends it to ContentItemsToUpdate. Nothing
        /// happens when the id is 0 or the content is empty.
        /// </summary>
        public static void AddContentUpdateItem(uint infoObjectId, string newContent, IndexItemTypes itemType, bool allowLineBreakInserts, int getTopNTermsOverride)
        {
            if (infoObjectId > 0 && !String.IsNullOrEmpty(newContent))
            {
                IndexItem newIndexItem = new IndexItem(new SetItemHasIndexedContentDelegate(SetItemHasIndexedContentHandler));
                newIndexItem.DocID = infoObjectId;
                newIndexItem.AllowLineBreakInserts = allowLineBreakInserts;

                // A value below 0 leaves the item's default GetTopNTermsOverride in place; 0 and
                // up are copied over.
                if (getTopNTermsOverride > -1)
                    newIndexItem.GetTopNTermsOverride = getTopNTermsOverride;

                newIndexItem.ItemText = newContent;
                newIndexItem.IndexItemType = itemType;

                ContentItemsToUpdate.Add(newIndexItem);
                                                            
            }
        }

        /// <summary>
        /// Called by the index through the delegate given to each IndexItem. It looks up the data
        /// reference by id and sets its flag, and also its modified time when asked. Ids not in
        /// DataRefsByIdDict are ignored.
        /// </summary>
        private static void SetItemHasIndexedContentHandler(uint infoObjectId, bool hasIndexedContent, bool updateModifiedDate)
        {
            DataReference dataRef = null;

            if (DataManager.Instance.DataRefsByIdDict.TryGetValue(infoObjectId, out dataRef))
            {
                if (updateModifiedDate)
                    dataRef.ModifiedDateTime = DateTime.Now;

                dataRef.HasIndexedContent = hasIndexedContent;
            }
        }

        #region Helper methods

        /// <summary>
        /// When a pause is requested, sets the content index status to Pausing while waiting, then
        /// puts back the status it had before, so the index status is unchanged once the scan
        /// resumes.
        /// </summary>
        private static void CheckForPausedProcess()
        {
            // If a process is attempting to pause this current process, wait here until it signals it to continue
            if (ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Pause)
            {
                IndexStatusTypes indexStatus = SearchIndexManager.ContentIndex.IndexStatusType;
                SearchIndexManager.ContentIndex.IndexStatusType = IndexStatusTypes.Pausing;

                WaitForProcessingToContinue();

                SearchIndexManager.ContentIndex.IndexStatusType = indexStatus;
            }
        }

        /// <summary>
        /// Wait while the scan is paused, or for the minimum pause wait time after it is told to continue
        /// </summary>
        private static void WaitForProcessingToContinue()
        {
            // Elapsed time is measured from this call, so the minimum wait counts from the moment
            // the pause was seen, not from the Continue signal.
            DateTime startTime = DateTime.Now;

            double secsWaited = 0;
            
            if (ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Pause)
            {
                // Loops without sleeping. It keeps looping while paused unless all processing is
                // being ended, and after Continue it keeps looping until MinimumPauseWaitSeconds
                // have passed. For example, a 1-second pause is held for 3 seconds, while a
                // 5-second pause ends as soon as Continue is seen. Any other sync type ends the
                // loop.
                while ((!GlobalsAkin.TerminateAllProcessing && ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Pause) || (ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Continue && secsWaited < MinimumPauseWaitSeconds))
                {
                    secsWaited = DateTime.Now.Subtract(startTime).TotalSeconds;
                }

                return;
            }
        }

        /// <summary>
        /// Appends to the comma-separated existing keywords each added keyword not already present.
        /// </summary>
        private static string MergeKeyWords(string existing, string added)
        {
            // With no existing keywords the added list is returned as given, so repeated tags
            // within it are not removed.
            if (string.IsNullOrEmpty(existing))
                return added;

            // Matching is exact and case-sensitive, with no trimming. For example, "a,b" merged
            // with "b,c" gives "a,b,c", but "b" and " b" would both be kept.
            List<string> keyWords = new List<string>(existing.Split(','));
            foreach (string keyWord in added.Split(','))
            {
                if (!keyWords.Contains(keyWord))
                    keyWords.Add(keyWord);
            }
            return string.Join(",", keyWords);
        }

        private static string ToFileNamePart(string name)
        {
            // Replaces each character that is not allowed in a file name with an underscore and
            // keeps the length. For example, "Plan: A/B" becomes "Plan_ A_B".
            char[] invalidChars = Path.GetInvalidFileNameChars();
            char[] nameChars = name.ToCharArray();

            for (int i = 0; i < nameChars.Length; i++)
            {
                if (Array.IndexOf(invalidChars, nameChars[i]) >= 0)
                    nameChars[i] = '_';
            }

            return new string(nameChars);
        }

        /// <summary>
        /// Reads a compact date: yyyyMMdd in characters 0 to 7, a skipped separator at index 8,
        /// then HHmmss in characters 9 to 14. Anything after that, such as a trailing Z, is
        /// ignored. The time is used as written, with no time zone conversion.
        /// </summary>
        private static DateTime? ParseEverNoteDateTime(string dateStr)
        {
            DateTime? newDateTime = null;
            // date format like  20130714T132732Z
            string datePart = dateStr.Substring(0,8);

            // A string shorter than 15 characters throws from Substring here; this is outside the
            // try below, so the exception goes to the caller.
            string timePart = dateStr.Substring(9,6);

            string yr = datePart.Substring(0,4);
            string mo = datePart.Substring(4,2);
            string d = datePart.Substring(6,2);

            string hr = timePart.Substring(0,2);
            string mi = timePart.Substring(2,2);
            string s = timePart.Substring(4,2);
            

            try
            {
                // Values that are not a valid date, such as month 13, are traced and give null
                // instead of throwing.
                newDateTime = Convert.ToDateTime(yr + "-"  + mo + "-" + d + " " +  hr + ":" + mi + ":" + s);
            }
            catch (Exception exDateTime)
            {
                FileOperationsCommon.TraceException(exDateTime, "Trapped in ParseEverNoteDateTime", null, false, GlobalsAkin.ProductVersion);
            }

            return newDateTime;
        }

        #endregion
    }
}
