/*
 * Builds, stores and queries several in-memory search indexes over the objects held by
 * DataManager: a main text index and a keyword index (each split into topic domain "0" and item
 * domain "1"), an email sender/receiver index, a people-names index and a full-text content index.
 * InitializeSearchIndexes must run first. It tries to restore each index from its file, and on any
 * failure it recreates them all and rebuilds from memory. Add, delete and search calls then work
 * on the shared static index fields, and SaveSearchIndexes writes them back through a temporary
 * file. Text searches pass ApplyRelevanceInclusionRulesAndFinalAdjust as a callback, and it
 * assigns each candidate a relevance group and decides whether the candidate is kept.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Threading;
using System.Runtime.Serialization.Json;
using System.IO;
using System.Data.SQLite;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.CommonTypes.SortingAndCompare;
using DorneRix.Ralvotro.CommonOperationsAndControls;
using DorneRix.Transformers;
using DorneRix.Ralvotro.WCFSharedContracts;
using DorneRix.Ralvotro.Engine.Data;
using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.Ralvotro.ProcessManagement;
using DorneRix.Ralvotro.Engine.SearchIndexes;
using DorneRix.Ralvotro.SearchMatch;
using DorneRix.Ralvotro.SearchMatch.FullTextSearch.Indexing;

namespace DorneRix.Ralvotro.Engine.SearchIndexes
{
    /// <summary>
    /// Static holder for all index instances, their file locations and the reference name lists, so
    /// every member shares one set of indexes per process.
    /// </summary>
    public static class SearchIndexManager
    {
        #region Constants

        /// <summary>
        /// Index base paths carry no extension: SerializeIndex, DeserializeIndex and the delete and
        /// exists helpers append ".ind" or ".tmp" themselves, so the same base path names both the
        /// final and the temporary file.
        /// </summary>
        public static string searchIndexFilePath = GlobalsAkin.AkinDataDirectoryPath + @"\" + "SearchIndex_" + GlobalsAkin.DefaultUserDatabaseName;
        public static string keywordSearchIndexFilePath = GlobalsAkin.AkinDataDirectoryPath + @"\" + "KeyWordSearchIndex_" + GlobalsAkin.DefaultUserDatabaseName;
        public static string emailSenderReceiverIndexFilePath = GlobalsAkin.AkinDataDirectoryPath + @"\" + "EmailSenderReceiverIndex_" + GlobalsAkin.DefaultUserDatabaseName;
        public static string peopleNamesIndexFilePath = GlobalsAkin.AkinDataDirectoryPath + @"\" + "PeopleNamesSearchIndex_" + GlobalsAkin.DefaultUserDatabaseName;
        public static string contentIndexFilePath = GlobalsAkin.AkinDataDirectoryPath + @"\" + "ContentIndex_" + GlobalsAkin.DefaultUserDatabaseName;
        /// <summary>
        /// Unlike the index paths, this one is a complete file name that is read as is.
        /// </summary>
        public static string deletedContentItemsFilePath = GlobalsAkin.AkinDataDirectoryPath + @"\" + "DelContItms.akn";
        /// <summary>
        /// Ids read from the deleted-items file, handed to the content index when it is
        /// deserialized. LoadContentDeletedItems replaces this set with a new instance, so a
        /// reference held from before that call sees the old contents.
        /// </summary>
        public static HashSet<uint> deletedContentItems = new HashSet<uint>();

        /// <summary>
        /// Appended to each index base path for the finished file. Writes go to ".tmp" first and
        /// are renamed to this extension.
        /// </summary>
        public const string IndexFileExtension = ".ind";
        /// <summary>
        /// These names are passed to the index constructors, both during initialization and when
        /// DeleteSerializedSearchIndexFiles recreates the indexes.
        /// </summary>
        public const string SearchIndexName = "SearchIndex";
        public const string KeyWordSearchIndexName = "KeyWordSearchIndex";
        public const string PeopleNamesSearchIndexName = "PeopleNamesSearchIndex";
        public const string EmailSenderReceiverIndexName = "EmailSenderReceiverIndex";
        public const string ContentIndexName = "ContentIndex";

        #endregion Constants

        #region Static fields

        /// <summary>
        /// Set by AddInMemoryDataToSearchIndex to the total number of data references, counting
        /// topics and items alike.
        /// </summary>
        public static int ItemsLoadedIntoMemoryCount = 0;
        /// <summary>
        /// Holds string hash codes of the names read by LoadCommonFirstNamesUSA, not the names
        /// themselves.
        /// </summary>
        public static HashSet<int> USAFirstNamesCommon = null;
        /// <summary>
        /// Becomes true only at the end of InitializeSearchIndexes, after loading or rebuilding has
        /// finished.
        /// </summary>
        public static bool Initialized = false;

        #region Private text search modules

        /// <summary>
        /// Each of these stays null until InitializeSearchIndexes or
        /// DeleteSerializedSearchIndexFiles creates it. KeyWordSearchIndex and
        /// PeopleNamesSearchIndex are private and are reached only through the methods here.
        /// </summary>
        public static IndexerMultiInstanceSearchGeneric SearchIndex;
        static IndexerMultiInstanceSearchGeneric KeyWordSearchIndex;
        public static IndexerUniqueValueLookupGeneric EmailSenderReceiverSearchIndex;
        static IndexerSearchPeopleNames PeopleNamesSearchIndex;
        public static IndexerFullTextFuzzy ContentIndex;

        #endregion Private text search modules

        /// <summary>
        /// One sorter instance is shared by every topic and item search call.
        /// </summary>
        public static ClusterItemEvalsSortComputerScan searchRsltSorter = new ClusterItemEvalsSortComputerScan(0, true);
        /// <summary>
        /// InitializeSearchIndexes sets the Person and Organization types on this specification,
        /// and every add call in this class passes it to the index.
        /// </summary>
        public static InformationTypesSpecification ClearFileExtensionTypes = new InformationTypesSpecification(GlobalsAkin.InfoTypesMap);

        #endregion Static fields

        #region Methods

        public static void AddObjectsToSearchIndex(InfoObjectRalvotro infoObject)
        {
        }

        /// <summary>
        /// Returns at once. The work runs on one background thread that calls KeepIndexesAlive on
        /// each index that is not null, one after another in the order listed.
        /// </summary>
        public static void KeepIndexesAlive()
        {
            Thread indexProcessorThread = new Thread
                 (
                     delegate()
                     {
                         if (SearchIndex != null)
                         {
                             SearchIndex.KeepIndexesAlive();
                         }

                         if (KeyWordSearchIndex != null)
                         {
                             KeyWordSearchIndex.KeepIndexesAlive();
                         }

                         if (EmailSenderReceiverSearchIndex != null)
                         {
                             EmailSenderReceiverSearchIndex.KeepIndexesAlive();
                         }

                         if (PeopleNamesSearchIndex != null)
                         {
                             PeopleNamesSearchIndex.KeepIndexesAlive();
                         }

                         if (ContentIndex != null)
                         {
                             ContentIndex.KeepIndexesAlive();
                         }
                     }
                 );
            indexProcessorThread.IsBackground = true; //this thread will terminate when the application terminates
            indexProcessorThread.Start();
        }

        /// <summary>
        /// Copies each ContentIndexSettings value onto the content index. ContentIndex must already
        /// exist, so call this only after it has been constructed.
        /// </summary>
        static void SetContentIndexSettings()
        {
            ContentIndex.IgnoreProximity = (ContentIndexSettings.IgnoreProximity);
            ContentIndex.LimitToTopNTerms = (ContentIndexSettings.LimitToTopNTerms);
            ContentIndex.AllowSubTitles = (ContentIndexSettings.AllowSubTitles);
            ContentIndex.AllowHeadings = (ContentIndexSettings.AllowHeadings);
            ContentIndex.AllowHighlighted = (ContentIndexSettings.AllowHighlighted);
            ContentIndex.AllowBold = (ContentIndexSettings.AllowBold);
            ContentIndex.AllowItalic = (ContentIndexSettings.AllowItalic);
            ContentIndex.AllowNoneButTop = (ContentIndexSettings.AllowNoneButTop);
        }

        /// <summary>
        /// Passed to the content index constructor as its per-item callback. Ids with no data
        /// reference are ignored. The flag changes only in memory and is not written out here.
        /// </summary>
        public static void HandleNotifyItemContentIndexed(uint infoObjectId)
        {
            DataReference dataRef;
            if (DataManager.Instance.DataRefsByIdDict.TryGetValue(infoObjectId, out dataRef))
            {
                //Update the DataRef structure without rewriting the entire dataRef file again until later when all content is indexed.
                dataRef.HasIndexedContent = true;
            }
        }

        /// <summary>
        /// Flow: build the indexes, try to restore each from its file in a fixed chain, rebuild
        /// everything on any failure, then load the name reference data. With mainIndexesOnly true,
        /// only the main and keyword indexes are created, unless a failed restore triggers a full
        /// rebuild.
        /// </summary>
        public static void InitializeSearchIndexes(bool useSerializedFiles, bool mainIndexesOnly)
        {
            // Marks Person and Organization on the shared specification before any add call uses
            // it.
            ClearFileExtensionTypes.SetType(GlobalsAkin.Person);
            ClearFileExtensionTypes.SetType(GlobalsAkin.Organization);

            SearchIndex = new IndexerMultiInstanceSearchGeneric(SearchIndexName, CreateNewFilterItemTypesObjectHandler, GlobalsAkin.InfoTypesMap);            
            KeyWordSearchIndex = new IndexerMultiInstanceSearchGeneric(KeyWordSearchIndexName, CreateNewFilterItemTypesObjectHandler, GlobalsAkin.InfoTypesMap);

            if (!mainIndexesOnly)
            {
                EmailSenderReceiverSearchIndex = new IndexerUniqueValueLookupGeneric(EmailSenderReceiverIndexName, GlobalsAkin.InfoTypesMap);
                PeopleNamesSearchIndex = new IndexerSearchPeopleNames(PeopleNamesSearchIndexName);
                ContentIndex = new IndexerFullTextFuzzy(1, 15, GetNumProcsToUseForContentSearch(), ContentIndexName, GetShouldTerminateProcessingHandler, HandleNotifyItemContentIndexed, GlobalsAkin.LangRefEnglish );
                
                // Loaded before the content index is deserialized further down, because that call
                // receives deletedContentItems.
                LoadContentDeletedItems();
            }

            // Each restore step runs only while every earlier step succeeded. The first failure
            // skips the remaining ones and forces the rebuild below.
            bool okToProceed = true;

            if (useSerializedFiles)
            {
                okToProceed = DeserializeIndex(SearchIndex, searchIndexFilePath, null);

                if (okToProceed)
                {
                    SearchIndex.StatusOfIndexes = StatusOfIndex.IndexingCompleted;//have to set this since we are using only normalized index
                    okToProceed = DeserializeIndex(KeyWordSearchIndex, keywordSearchIndexFilePath, null);
                }

                if (okToProceed)
                {
                    KeyWordSearchIndex.StatusOfIndexes = StatusOfIndex.IndexingCompleted;//have to set this since we are using only normalized index
                    // With mainIndexesOnly true, the short-circuit counts this step as passed
                    // without touching PeopleNamesSearchIndex, which is still null in that mode.
                    okToProceed = mainIndexesOnly || DeserializeIndex(PeopleNamesSearchIndex, peopleNamesIndexFilePath, null);
                }
            }

            if (useSerializedFiles && !mainIndexesOnly)
            {
                if (okToProceed)
                {
                    okToProceed = DeserializeIndex(EmailSenderReceiverSearchIndex, emailSenderReceiverIndexFilePath, null);
                }
            }

            if (useSerializedFiles && !mainIndexesOnly)
            {
                if (okToProceed)
                {
                    okToProceed = DeserializeIndex(ContentIndex, contentIndexFilePath, deletedContentItems);
                }
            }

            // DeleteSerializedSearchIndexFiles recreates all five indexes, including those skipped
            // under mainIndexesOnly, then deletes every index file and clears the content flags.
            // The rebuild then refills only the main, keyword and people-names indexes from
            // DataManager.
            if (!okToProceed)
            {
                DeleteSerializedSearchIndexFiles();
                AddInMemoryDataToSearchIndex();
            }

            // After a rebuild the people-names index is empty, so the name lists must go through
            // the non-serialized path, which adds first names and nicknames to it.
            if (!okToProceed)
            {
                useSerializedFiles = false;//we need to load up the special lists
            }

            if (!mainIndexesOnly)
            {
                LoadReferenceData(useSerializedFiles);
            }

            // Settings are applied only when the content index was not restored from files. After
            // a rebuild, DeleteSerializedSearchIndexFiles has already applied them once.
            if (!mainIndexesOnly && !useSerializedFiles)
            {
                SetContentIndexSettings();
            }

            Initialized = true;
        }
        
        /// <summary>
        /// Reads the file as a run of 4-byte unsigned ids until the stream ends, skips zero ids,
        /// lets the set drop duplicates, and then deletes the file, so each list is consumed once.
        /// </summary>
        static void LoadContentDeletedItems()
        {
            string delListFilePath = deletedContentItemsFilePath;
            deletedContentItems = new HashSet<uint>();
            if (File.Exists(delListFilePath))
            {
                FileStream delListFs = new FileStream(delListFilePath, FileMode.Open, FileAccess.Read);
                BinaryReader brDelList = new BinaryReader(delListFs);

                while (brDelList.BaseStream.Position < brDelList.BaseStream.Length)
                {
                    try
                    {
                        uint id = brDelList.ReadUInt32();
                        if (id > 0)
                        {
                            deletedContentItems.Add(id);
                        }
                    }
                    catch (Exception e)
                    {

                    }
                }
                brDelList.Close();
                delListFs.Close();

                File.Delete(delListFilePath);
            }
        }

        /// <summary>
        /// Builds the whole index image in memory, writes it to "&lt;path&gt;.tmp", then removes
        /// any existing "&lt;path&gt;.ind" and renames the temporary file. The previous ".ind"
        /// stays in place until the new data is fully written.
        /// </summary>
        static void SerializeIndex(IValueLookupIndex index, string filePath, string timeStamp)
        {
            // 200000 is only the starting capacity. The memory stream grows as the index writes to
            // it.
            MemoryStream ms = new MemoryStream(200000);

            index.SerializeToStream(ms, timeStamp);
            FileStream fs = new FileStream(filePath + ".tmp", FileMode.Create, FileAccess.Write);
            try
            {
                ms.WriteTo(fs);
                ms.Flush();
                fs.Flush();
            }
            finally
            {
                fs.Close();
            }
            ms.Close();

            // File.Move throws if the target exists, so the old file has to be deleted first.
            if (File.Exists(filePath + IndexFileExtension))
            {
                File.Delete(filePath + IndexFileExtension);
            }

            File.Move(filePath + ".tmp", filePath + IndexFileExtension);
        }

        /// <summary>
        /// Returns false when the helper check refuses the file or when the index reports that
        /// loading failed. Otherwise the whole file is copied into memory and passed to the index,
        /// together with the ids to drop.
        /// </summary>
        static bool DeserializeIndex(IValueLookupIndex index, string filePath, HashSet<uint> deletedItems)
        {
            bool isOkToLoadIndex = false;

            SafeFileDeserializeCheckResult safetyCheckResult = FileOperationsCommon.SafeFileDeserializationCheck(filePath, IndexFileExtension);

            if (safetyCheckResult.IsOkToDeserialize)
            {
                // Opens the ".ind" file only. A leftover ".tmp" from an interrupted save is never
                // read here.
                FileStream fsDeserializeSource = new FileStream(filePath + IndexFileExtension, FileMode.Open, FileAccess.Read);
                MemoryStream ms = new MemoryStream(200000);
                try
                {
                    fsDeserializeSource.CopyTo(ms, 200000);
                    fsDeserializeSource.Flush();
                    isOkToLoadIndex = index.DeserializeFromStream(ms, deletedItems);
                }
                finally
                {
                    fsDeserializeSource.Close();
                    ms.Close();
                }
            }

            return isOkToLoadIndex;
        }

        /// <summary>
        /// Leaves one processor free when there are at least three. For example, 2 processors give
        /// 1 worker, 3 give 2 and 8 give 7.
        /// </summary>
        static int GetNumProcsToUseForContentSearch()
        {
            int numProcs = Environment.ProcessorCount;
            if (numProcs < 3)
            {
                return 1;
            }
            else
            {
                return numProcs - 1;
            }
        }

        /// <summary>
        /// Writes every index that exists, all with the same timestamp. Each index file is replaced
        /// separately through its own temporary file.
        /// </summary>
        public static void SaveSearchIndexes(string timeStamp)
        {
            if (SearchIndex != null)
            {
                SerializeIndex(SearchIndex, searchIndexFilePath, timeStamp);
            }

            if (KeyWordSearchIndex != null)
            {
                SerializeIndex(KeyWordSearchIndex, keywordSearchIndexFilePath, timeStamp);
            }

            if (PeopleNamesSearchIndex != null)
            {
                SerializeIndex(PeopleNamesSearchIndex, peopleNamesIndexFilePath, timeStamp);
            }

            if (EmailSenderReceiverSearchIndex != null)
            {
                SerializeIndex(EmailSenderReceiverSearchIndex, emailSenderReceiverIndexFilePath, timeStamp);
            }

            if (ContentIndex != null)
            {
                SerializeIndex(ContentIndex, contentIndexFilePath, timeStamp);
            }
        }

        /// <summary>
        /// Despite the name, this first replaces all five indexes with new empty instances and
        /// reloads the deleted-items list, consuming that file, and only then deletes the index
        /// files from disk. It finally clears every HasIndexedContent flag, since the new content
        /// index holds nothing.
        /// </summary>
        public static void DeleteSerializedSearchIndexFiles()
        {
            SearchIndex = new IndexerMultiInstanceSearchGeneric(SearchIndexName, CreateNewFilterItemTypesObjectHandler, GlobalsAkin.InfoTypesMap);
            KeyWordSearchIndex = new IndexerMultiInstanceSearchGeneric(KeyWordSearchIndexName, CreateNewFilterItemTypesObjectHandler, GlobalsAkin.InfoTypesMap);
            EmailSenderReceiverSearchIndex = new IndexerUniqueValueLookupGeneric(EmailSenderReceiverIndexName, GlobalsAkin.InfoTypesMap);
            PeopleNamesSearchIndex = new IndexerSearchPeopleNames(PeopleNamesSearchIndexName);
            ContentIndex = new IndexerFullTextFuzzy(1, 15, GetNumProcsToUseForContentSearch(), ContentIndexName, GetShouldTerminateProcessingHandler, HandleNotifyItemContentIndexed, GlobalsAkin.LangRefEnglish);
            LoadContentDeletedItems();

            // The content index is a new instance here, so its settings must be applied again.
            SetContentIndexSettings();

            DeleteSerialziedIndexFile(searchIndexFilePath);
            DeleteSerialziedIndexFile(keywordSearchIndexFilePath);
            DeleteSerialziedIndexFile(emailSenderReceiverIndexFilePath);
            DeleteSerialziedIndexFile(peopleNamesIndexFilePath);
            DeleteSerialziedIndexFile(contentIndexFilePath);

            ClearContentIndexedFlagFromDataRefs();
        }

        /// <summary>
        /// Resets the in-memory flag on every data reference so it matches the empty content index.
        /// </summary>
        static void ClearContentIndexedFlagFromDataRefs()
        {
            foreach (DataReference dataRef in DataManager.Instance.DataRefsByIdDict.Values)
            {
                dataRef.HasIndexedContent = false;
            }
        }

        /// <summary>
        /// Removes both the finished and the temporary file for one base path. Either may be
        /// missing.
        /// </summary>
        static void DeleteSerialziedIndexFile(string filePath)
        {
            if (File.Exists(filePath + IndexFileExtension))
            {
                File.Delete(filePath + IndexFileExtension);
            }

            if (File.Exists(filePath + ".tmp"))
            {
                File.Delete(filePath + ".tmp");
            }
        }

        /// <summary>
        /// Factory passed to the text index constructors, so each call gives them a new, separate
        /// type specification.
        /// </summary>
        static InformationTypesSpecification CreateNewFilterItemTypesObjectHandler()
        {
            return new InformationTypesSpecification(GlobalsAkin.InfoTypesMap);
        }

        /// <summary>
        /// Passed to the content index so it can check the global stop flag.
        /// </summary>
        static bool GetShouldTerminateProcessingHandler()
        {
            return GlobalsAkin.TerminateAllProcessing;
        }

        /// <summary>
        /// This contains inclusion rules that cause matches to rise up higher because the adjusted normalized similarity percentage
        /// determined by the similarity measure algorithm did not adequately consider a match relevant, such as when the only one word was searched
        /// for and is contained exactly. It also will adjust the relevance group to a more relevant group when further vetting passes its tests.
        /// </summary>
        /// <param name="evaluatedItem"></param>
        /// <param name="searchSettings"></param>
        /// <param name="searchText"></param>
        /// <returns></returns>
        static bool ApplyRelevanceInclusionRulesAndFinalAdjust(ClusterItemGenericEvaluation evaluatedItem, FuzzyTextSearchSettings searchSettings, string searchText)
        {
            // Called by the text indexes for each candidate. The first block counts how many query
            // words show up in the context paths of the candidate's relations, the if/else chain
            // sets a relevance group, and the thresholds then decide whether the candidate is
            // kept.
            bool isValid = false;

            List<string> relationNameParts = null;
            byte totalTermsPartsInRelations = 0;
            byte totalPartsInRelations = 0;
            byte totalPartsOfTermsOfTermsFound = 0;
            // containment is short/long; for a short of 6 and a long of 24 it is 0.25 and
            // notContained is 0.75.
            double shortLen = evaluatedItem.LengthOfShortString;
            double longLen = evaluatedItem.LengthOfLongString;
            double containment = shortLen / longLen;
            double notContained = 1 - containment;
            // Stays null unless the gate below passes, and then totalTermsPartsInRelations and
            // totalPartsInRelations stay 0, so the relation-based rule further down can never
            // fire.
            List<List<RelationalContext>> relationsList = null;


            //Gather data on what was found and the total set of corresponding relations of all of the items. This data will later be used
            //as part of the relevance determination.
            if (evaluatedItem.InstanceIdsOfTextualValue != null && evaluatedItem.InstanceIdsOfTextualValue.Count > 0 &&
                     searchText.Length >= 7 && evaluatedItem.CompareResult.CharactersContainedInContextCount >= 3 &&
                     !evaluatedItem.ItemType.GetIsType(GlobalsAkin.Email) && !evaluatedItem.ItemType.GetIsType(GlobalsAkin.CalendarItem) &&
                     !evaluatedItem.ItemType.GetIsType(GlobalsAkin.Event) && !evaluatedItem.ItemType.GetIsType(GlobalsAkin.Note) && !evaluatedItem.ItemType.GetIsType(GlobalsAkin.Organization) &&
                     !evaluatedItem.ItemType.GetIsType(GlobalsAkin.Person) && !evaluatedItem.ItemType.GetIsType(GlobalsAkin.Task))
            {
                // Reached only when the value has instance ids, the query is at least 7
                // characters, at least 3 characters matched in context, and the item type is none
                // of email, calendar item, event, note, organization, person or task.
                relationsList = new List<List<RelationalContext>>(evaluatedItem.InstanceIdsOfTextualValue.Count);

                foreach (uint id in evaluatedItem.InstanceIdsOfTextualValue)
                {
                    // The "as" cast gives null when the returned collection is not a List, and
                    // such objects are skipped in the same way as objects with no relations.
                    List<RelationalContext> relationsForThisObject = DataManager.Instance.GetAllRelationalContextsForObject(id) as List<RelationalContext>;

                    if (relationsForThisObject != null && relationsForThisObject.Count > 0)
                    {
                        relationsList.Add(relationsForThisObject);
                    }
                }

                if (relationsList.Count > 0)
                {
                    // Splitting on single spaces turns repeated spaces into empty parts, which are
                    // skipped and not counted in totalTermsPartsInRelations.
                    string[] searchTextParts = searchText.Split(new char[] { ' ' });
                    relationNameParts = new List<string>(searchTextParts.Length);
                    foreach (string searchTextPart in searchTextParts)
                    {
                        string searchTextPartUpper = null;
                        bool termFound = false;
                        if (!string.IsNullOrEmpty(searchTextPart))
                        {
                            totalTermsPartsInRelations++;
                            searchTextPartUpper = searchTextPart.ToUpperInvariant();

                            // Only the first relation of the first object's relation list is
                            // compared by name. Query words found there are left out of
                            // relationNameParts, but they still count in
                            // totalTermsPartsInRelations.
                            if (relationsList[0][0].Name.ToUpperInvariant().Contains(searchTextPartUpper))
                            {
                                //the search part is contained in the name of the first relation itself
                                termFound = true;
                            }

                            if (!termFound)
                            {
                                relationNameParts.Add(searchTextPartUpper);
                            }
                        }
                    }

                    if (relationNameParts != null && relationNameParts.Count > 0)
                    {
                        totalPartsOfTermsOfTermsFound = 0;
                        foreach (List<RelationalContext> relationCollection in relationsList)
                        {
                            totalPartsOfTermsOfTermsFound = 0;
                            //For each term in the relation list walked, identify whether any of the search term parts can be identified
                            //in the context path of the relations.
                            foreach (var relation in relationCollection)
                            {
                                // The count is reset for every relation, so totalPartsInRelations
                                // ends up as the largest number of remaining query words found in
                                // any single relation's context path, never a sum across
                                // relations. Topic relations never add to the count.
                                totalPartsOfTermsOfTermsFound = 0;
                                if (relation != null)
                                {
                                    foreach (string namePart in relationNameParts)
                                    {
                                        if (!relation.IsTopicRelation && relation.ContextPath.ToUpperInvariant().Contains(namePart))
                                        {
                                            totalPartsOfTermsOfTermsFound++;
                                        }
                                    }

                                    if (totalPartsOfTermsOfTermsFound > totalPartsInRelations)
                                    {
                                        totalPartsInRelations = totalPartsOfTermsOfTermsFound;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            //Determine the relevance group for the source text we were searching for and one of its occurrances.
            {
                // The chain is first-match-wins, and lower group numbers are tested first, so a
                // candidate gets the lowest group whose rule it meets. If no rule matches,
                // RelevanceGroup keeps whatever value it came in with.
                InformationTypesSpecification searchForOnlySpecificTypes = new InformationTypesSpecification(GlobalsAkin.InfoTypesMap);
                searchForOnlySpecificTypes.SetType(GlobalsAkin.Person);
                searchForOnlySpecificTypes.SetType(GlobalsAkin.Organization);

                //if we are searching for dates, an exact match result goes to the top group
                if (searchSettings.ResultSetRelevanceType.RelevanceTypeName == FuzzyRelevanceTypesBuiltIn.DateExactOrNothing.ToString() &&
                    searchText.Length >= 9 &&
                    (evaluatedItem.TextualValueNormalized.Contains(searchText) || evaluatedItem.OriginalTextualValue.ToUpperInvariant().Contains(searchText)))
                {
                    // Date searches need a query of at least 9 characters. It is compared as given
                    // against the normalized value and against the upper-cased original value.
                    evaluatedItem.CompareResult.RelevanceGroup = 0;
                    // Group 0 matches also get 1.0 added to their similarity.
                    evaluatedItem.CompareResult.Similarity = evaluatedItem.CompareResult.Similarity + 1.0f;
                }
                else if (evaluatedItem.CompareResult.TokensContainedExact >= 2 &&
                    evaluatedItem.CompareResult.SourceTokenCount == evaluatedItem.CompareResult.TokensContainedExact && shortLen >= 10 && evaluatedItem.CompareResult.Containment == 1.0F)
                {
                    //At least 2 partial or exact matches and every search part is in the item
                    evaluatedItem.CompareResult.RelevanceGroup = 0;
                    // Needs at least two query tokens, all of them exactly contained, a short
                    // string of at least 10 characters and full containment. The same similarity
                    // boost as the date rule is then applied.
                    evaluatedItem.CompareResult.Similarity = evaluatedItem.CompareResult.Similarity + 1.0F;
                }
                else if (evaluatedItem.CompareResult.Similarity >= 0.7 ||
                    ((evaluatedItem.ItemType.GetIsType(GlobalsAkin.Person) || evaluatedItem.ItemType.GetIsType(GlobalsAkin.Organization)) &&
                    evaluatedItem.CompareResult.TokensContainedExact >= evaluatedItem.CompareResult.SourceTokenCount - .25))
                {
                    //Anything with a high similarity or is a Person or Org item and almost all of the search parts are contained
                    evaluatedItem.CompareResult.RelevanceGroup = 1;
                }
                else if (evaluatedItem.CompareResult.Similarity >= 0.5 && (evaluatedItem.CompareResult.Containment == 1.0F) &&
                  evaluatedItem.CompareResult.CompactSource.Length >= 5 && evaluatedItem.CompareResult.CharactersSequentiallyContained >= 5
                  )
                {
                    //a perfectly contained result with a good amount of correllation, a source of 5 or more in length and
                    //a lot of sequential matching within
                    evaluatedItem.CompareResult.RelevanceGroup = 1;
                }
                else if (evaluatedItem.CompareResult.SourceTokenCount > 1 &&
                    evaluatedItem.CompareResult.NumTokensStronglyMatched == evaluatedItem.CompareResult.SourceTokenCount)
                {
                    //Every one of several search parts is strongly matched
                    evaluatedItem.CompareResult.RelevanceGroup = 1;
                }
                else if (evaluatedItem.CompareResult.SourceTokenCount > 2 &&
                    evaluatedItem.CompareResult.Containment == 1.0F)
                {
                    //More than 2 search words with 100% containment
                    evaluatedItem.CompareResult.RelevanceGroup = 1;
                }
                else if (evaluatedItem.CompareResult.SourceTokenCount == 2 && evaluatedItem.CompareResult.Containment >= 0.7 &&
                       (evaluatedItem.ItemType.GetIsType(GlobalsAkin.Person) || evaluatedItem.ItemType.GetIsType(GlobalsAkin.Organization)))
                {
                    //2 item source having some containment and the item is a person or organization
                    evaluatedItem.CompareResult.RelevanceGroup = 1;
                }
                else if (shortLen >= 12 && evaluatedItem.CompareResult.SourceTokenCount >= 2 &&
                            evaluatedItem.CompareResult.Containment == 1.0F)
                {
                    //Multiple search words perfectly contained in a long text
                    evaluatedItem.CompareResult.RelevanceGroup = 1;
                }
                else if (shortLen >= 15 && evaluatedItem.CompareResult.SourceTokenCount >= 2 &&
                            evaluatedItem.CompareResult.Containment > 0.7 &&
                            evaluatedItem.CompareResult.TokensContainedExact > 1.3)
                {
                    //Multiple search words in a longer text that is mostly contained
                    evaluatedItem.CompareResult.RelevanceGroup = 1;
                }
                else if (shortLen >= 7 && evaluatedItem.CompareResult.Containment == 1.0F && evaluatedItem.CompareResult.CharactersSequentiallyContained >= shortLen)
                {
                    //Seven or more long result is perfectly contained and all of the characters are matched in sequence
                    evaluatedItem.CompareResult.RelevanceGroup = 1;
                }
                else if (shortLen > 8 && evaluatedItem.CompareResult.SourceTokenCount >= 2 &&
                    evaluatedItem.CompareResult.Containment >= 0.8 && containment > 0.5 && evaluatedItem.CompareResult.CharactersSequentiallyContained >= 4)
                {
                    //Multiple search words, a high containment and at least 4 sequential characters in the result
                    evaluatedItem.CompareResult.RelevanceGroup = 1;
                }
                else if (shortLen > 8 && evaluatedItem.CompareResult.SourceTokenCount >= 2 &&
                    evaluatedItem.CompareResult.Similarity >= 0.6 && evaluatedItem.CompareResult.TokensContainedExact > 1.5)
                {
                    //Multiple search words with a minimum similarity and more than 1.5 of the search terms contained
                    evaluatedItem.CompareResult.RelevanceGroup = 1;
                }
                else if (shortLen >= 10 && evaluatedItem.CompareResult.SourceTokenCount > 1
                            && evaluatedItem.CompareResult.Containment > 0.65 &&
                            evaluatedItem.CompareResult.Similarity > 0.56 && evaluatedItem.CompareResult.CharactersSequentiallyContained > 5)
                {
                    //Multiple search words in text of ten or more with good containment, similarity and more than 5 sequential characters
                    evaluatedItem.CompareResult.RelevanceGroup = 1;
                }
                else if (evaluatedItem.CompareResult.SourceTokenCount == 1 && evaluatedItem.CompareResult.TokensContainedExact > .8
                    && evaluatedItem.ItemType.ContainsAnyTypes(searchForOnlySpecificTypes))
                {
                    //1 search item matching a person or organization, we always treat as relevant
                    evaluatedItem.CompareResult.RelevanceGroup = 1;
                }
                else if (totalTermsPartsInRelations > 0 && totalPartsInRelations > 0 && ((double)totalPartsInRelations / (double)totalTermsPartsInRelations >= .50))
                {
                    // Relation-based rule: at least half of the query words must appear together
                    // in one relation path. For example, for "budget report 2024" there are 3
                    // parts. If BUDGET is in the first relation's name, REPORT and 2024 are the
                    // remaining words, and one context path holding both gives 2/3, which is at
                    // least 0.5.
                    evaluatedItem.CompareResult.RelevanceGroup = 1;
                }
                else if (evaluatedItem.CompareResult.Similarity > 0.45 && shortLen > 5)
                {
                    // The local containment and notContained values are length ratios of the short
                    // and long strings. They are separate from CompareResult.Containment, which
                    // comes from the comparer.
                    evaluatedItem.CompareResult.RelevanceGroup = 2;
                }
                else if (evaluatedItem.CompareResult.Similarity >= 0.3 &&
                         evaluatedItem.CompareResult.Containment == 1.0F &&
                         evaluatedItem.CompareResult.ContainedAtStartDetected)
                {
                    //Perfectly contained and found at the start
                    evaluatedItem.CompareResult.RelevanceGroup = 2;
                }
                else if (shortLen >= 6 && evaluatedItem.CompareResult.Containment == 1.0F &&
                        evaluatedItem.CompareResult.CharactersSequentiallyContained == shortLen)
                {
                    //Perfectly contained and all of the characters are sequential
                    evaluatedItem.CompareResult.RelevanceGroup = 2;
                }
                else if (evaluatedItem.LengthOfShortString >= 5 &&
                           evaluatedItem.CompareResult.Containment >= 1.0 && notContained > .7)
                {
                    // notContained > 0.7 means the short string is under 30% of the long one. For
                    // example, a short length of 5 and a long length of 20 give 0.75, so a fully
                    // contained match lands in group 2.
                    evaluatedItem.CompareResult.RelevanceGroup = 2;
                }
                else if (evaluatedItem.LengthOfShortString >= 5 &&
                          evaluatedItem.CompareResult.Containment == 1.0F && evaluatedItem.CompareResult.ContainedAtStartDetected)
                {
                    // This only applies when the length-ratio rule above failed. For example, a
                    // short length of 5 and a long length of 10 give notContained 0.5, so a match
                    // contained at the start gets group 3.
                    evaluatedItem.CompareResult.RelevanceGroup = 3;
                }
                else if (evaluatedItem.CompareResult.Containment >= 1.0 &&
                    ((evaluatedItem.LengthOfShortString >= 5 && notContained > .65) ||
                    (evaluatedItem.LengthOfShortString >= 4 && notContained > .71)))
                {
                    // There are two length bands. A short length of 5 needs notContained over
                    // 0.65, so 5 of 15 (0.667) passes. A short length of 4 needs over 0.71, so 4
                    // of 15 (0.733) passes but 4 of 13 (0.692) does not.
                    evaluatedItem.CompareResult.RelevanceGroup = 3;
                }
                else if (evaluatedItem.CompareResult.Similarity >= 0.4 && evaluatedItem.LengthOfShortString >= 5 &&
                       evaluatedItem.CompareResult.Containment == 1.0F)
                {
                    evaluatedItem.CompareResult.RelevanceGroup = 3;
                }
                else if (shortLen >= 6 && evaluatedItem.CompareResult.Containment >= .55 && evaluatedItem.CompareResult.ContainedAtStartDetected)
                {
                    // Partly contained values at least 6 characters long can still reach group 3
                    // when the match is found at the start.
                    evaluatedItem.CompareResult.RelevanceGroup = 3;
                }
                else if (evaluatedItem.CompareResult.SourceTokenCount > 1 && evaluatedItem.CompareResult.NumTokensStronglyMatched >= 2
                        && evaluatedItem.CompareResult.Containment >= 0.75)
                {
                    //Multiple-word searches with at least two search terms strongly matched
                    evaluatedItem.CompareResult.RelevanceGroup = 3;
                }
                else if (evaluatedItem.CompareResult.Containment == 1.0F && evaluatedItem.CompareResult.ContainedAtStartDetected)
                {
                    // This catches starting matches of any length that the length-limited rules
                    // above let through.
                    evaluatedItem.CompareResult.RelevanceGroup = 4;
                }
                else if (evaluatedItem.CompareResult.Containment >= 0.9 && notContained > .5)
                {
                    // Requires nearly full containment while the short string is under half the
                    // long one.
                    evaluatedItem.CompareResult.RelevanceGroup = 4;
                }
                else if (evaluatedItem.CompareResult.Similarity >= 0.3 && shortLen >= 5 && evaluatedItem.CompareResult.Containment >= 0.7 && containment >= 0.3)
                {
                    // The length ratio containment >= 0.3 means the short string is at least 30%
                    // of the long one. For example, 6 of 20 passes.
                    evaluatedItem.CompareResult.RelevanceGroup = 4;
                }
                else if (evaluatedItem.CompareResult.Containment >= 0.7 && notContained > .5)
                {
                    // Partial containment where the short string is under half the long one.
                    evaluatedItem.CompareResult.RelevanceGroup = 5;
                }
                else if (shortLen >= 6 &&
                        evaluatedItem.CompareResult.Containment > 0.55 &&
                        notContained < 0.8 &&
                        evaluatedItem.CompareResult.Similarity > 0.15 &&
                        evaluatedItem.CompareResult.TokensContainedExact > 0.8)
                {
                    // notContained < 0.8 means the short string is over 20% of the long one, so
                    // this covers values that are not lost inside a much longer text.
                    evaluatedItem.CompareResult.RelevanceGroup = 5;
                }
                else if (evaluatedItem.CompareResult.Similarity >= 0.28)
                {
                    // The two group 6 rules are the last ones. A candidate matching neither keeps
                    // its incoming group.
                    evaluatedItem.CompareResult.RelevanceGroup = 6;
                }
                else if (evaluatedItem.CompareResult.Containment == 1.0F)
                {
                    //Perfect containment, this is the lowest inclusion group.
                    evaluatedItem.CompareResult.RelevanceGroup = 6;
                }
            }

            // This runs before the check below and writes into searchSettings, so the
            // ExactSimilarityThreshold tested next is the one chosen for this candidate's short
            // string length.
            SetSpecificThresholdsForCompare(evaluatedItem, searchSettings);

            // Every group set by the chain is between 0 and 6 and passes here. Other candidates
            // survive only if their incoming group is at most 10 or their similarity reaches the
            // threshold.
            if (evaluatedItem.CompareResult.RelevanceGroup <= 10 || evaluatedItem.CompareResult.Similarity >= searchSettings.ExactSimilarityThreshold)
            {
                isValid = true;
            }

            return isValid;
        }

        /// <summary>
        /// This modifies the search settings used for a similarity characteristic determiner so that we can adjust the settings a bit,
        /// such as when the source or query is too short we need to be more lenient.
        /// Modifies the similarity and partial settings
        /// </summary>
        /// <param name="clusterItemEval"></param>
        /// <param name="settings"></param>
        static void SetSpecificThresholdsForCompare(ClusterItemGenericEvaluation clusterItemEval, FuzzyTextSearchSettings settings)
        {
            // The bands are checked in order and the first match wins. For example, a short length
            // of 12 with a long length of 30 is not above 40, 21 or 18; 30 is more than twice 12
            // and 12 is not above 13, so the band ">= 8" applies, giving 0.33 and 0.13. With a
            // long length of 20 instead, the ">= 10" band gives 0.18.
            if (clusterItemEval.LengthOfShortString > 40)
            {
                settings.SourceBasedFeaturesFoundThreshold = 0.40F;
                settings.ExactSimilarityThreshold = 0.40F;
            }
            else if (clusterItemEval.LengthOfShortString > 21)
            {
                settings.SourceBasedFeaturesFoundThreshold = 0.33F;
                settings.ExactSimilarityThreshold = 0.20F;
            }
            else if (clusterItemEval.LengthOfShortString > 18)
            {
                settings.SourceBasedFeaturesFoundThreshold = 0.33F;
                settings.ExactSimilarityThreshold = 0.15F;
            }
            else if (clusterItemEval.LengthOfShortString >= 10 && clusterItemEval.LengthOfLongString <= 2 * clusterItemEval.LengthOfShortString)
            {
                settings.SourceBasedFeaturesFoundThreshold = 0.33F;
                settings.ExactSimilarityThreshold = 0.18F;
            }
            else if (clusterItemEval.LengthOfShortString > 13)
            {
                settings.SourceBasedFeaturesFoundThreshold = 0.33F;
                settings.ExactSimilarityThreshold = 0.15F;
            }
            else if (clusterItemEval.LengthOfShortString >= 8)
            {
                settings.SourceBasedFeaturesFoundThreshold = 0.33F;
                settings.ExactSimilarityThreshold = 0.13F;
            }
            else if (clusterItemEval.LengthOfShortString > 4)
            {
                settings.SourceBasedFeaturesFoundThreshold = 0.15F;
                settings.ExactSimilarityThreshold = 0.08F;
            }
            else
            {

                settings.SourceBasedFeaturesFoundThreshold = 0.15F;
                // Short strings of 4 characters or fewer get a zero exact-similarity threshold, so
                // any similarity reaches it.
                settings.ExactSimilarityThreshold = 0.00F;
            }
        }

        /// <summary>
        /// Only the main, keyword and people-names indexes are cleared. The email and content
        /// indexes keep their data.
        /// </summary>
        public static void ClearSearchIndexes()
        {
            if (SearchIndex != null)
            {
                SearchIndex.ClearIndexes();
            }

            if (KeyWordSearchIndex != null)
            {
                KeyWordSearchIndex.ClearIndexes();
            }

            if (PeopleNamesSearchIndex != null)
            {
                PeopleNamesSearchIndex.ClearIndexes();
            }
        }

        /// <summary>
        /// Only the main, keyword and people-names files are checked, and a leftover ".tmp" counts
        /// as present.
        /// </summary>
        public static bool GetSerializedSearchIndexFilesExist()
        {
            if (!GetSerializedFileExists(searchIndexFilePath))
            {
                return false;
            }

            if (!GetSerializedFileExists(keywordSearchIndexFilePath))
            {
                return false;
            }

            if (!GetSerializedFileExists(peopleNamesIndexFilePath))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// True when either the finished ".ind" file or the temporary file exists for the base
        /// path.
        /// </summary>
        static bool GetSerializedFileExists(string fileName)
        {
            if (File.Exists(fileName + IndexFileExtension))
            {
                return true;
            }

            if (File.Exists(fileName + ".tmp"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Load and persist the common first names and any nicknames
        /// </summary>
        /// <param name="useSerializedFiles"></param>
        public static void LoadReferenceData(bool useSerializedFiles)
        {
            // The first-names hash set is filled in both modes, but names are added to the people
            // index only when the indexes were not restored from files.
            LoadCommonFirstNamesUSA(useSerializedFiles);

            if (!useSerializedFiles)//if files are serialized, no need to add nicknames at this time, they are already found
            {
                LoadCommonNickNames();
            }
        }

        /// <summary>
        /// File layout: an Int32 record count, then for each record an Int32 name key, a
        /// length-prefixed string, an Int32 related-term count and that many Int32 related ids.
        /// Each record replaces the RelatedTerms list of the entry found by its key.
        /// </summary>
        static void LoadCommonNickNames()
        {
            using (BinaryReader reader = new BinaryReader(File.Open(GlobalsAkin.AppDirectory + "\\" + GlobalsAkin.NickNameFileName, FileMode.Open, FileAccess.Read)))
            {
                int numNames = reader.ReadInt32();

                for (int i = 0; i < numNames; i++)
                {
                    int idHash = reader.ReadInt32();
                    string nickName = reader.ReadString();

                    TermEntry dispEntry = PeopleNamesSearchIndex.GetFirstNameEntryByKey(idHash);
                    // A key missing from the index gets a new entry built from the nickname, which
                    // is added before its related terms are set.
                    if (dispEntry == null)
                    {
                        //this should never happen, but even if it does we just need to treat it
                        dispEntry = new TermEntry(nickName, 3, TermEntryType.Normal);
                        PeopleNamesSearchIndex.AddFirstNameAndAllNickNameHashesToIndex(idHash, dispEntry, null);
                    }

                    int cnt = reader.ReadInt32();

                    dispEntry.RelatedTerms = new List<int>(cnt);
                    for (int j = 0; j < cnt; j++)
                    {
                        int relId = reader.ReadInt32();

                        dispEntry.RelatedTerms.Add(relId);
                    }
                }
            }
        }

        /// <summary>
        /// Reads one name per line. Names are trimmed, blank lines are skipped, and reading stops
        /// early once TerminateAllProcessing is set.
        /// </summary>
        static void LoadCommonFirstNamesUSA(bool usingSerializedFiles)
        {
            FileStream fs = new FileStream(GlobalsAkin.AppDirectory + "\\USAFirstNamesCommon.csv", FileMode.Open, FileAccess.Read);
            StreamReader sr = new StreamReader(fs);

            USAFirstNamesCommon = new HashSet<int>();
            // One value object is reused for every line and cleared before each name is set.
            InfoValueString firstName = new InfoValueString();

            while (!GlobalsAkin.TerminateAllProcessing && !sr.EndOfStream)
            {
                string name = sr.ReadLine();
                name = name.Trim();

                if (!string.IsNullOrEmpty(name))
                {
                    // Only the hash code of the trimmed name is kept, so lookups must hash the
                    // same trimmed text.
                    USAFirstNamesCommon.Add(name.GetHashCode());

                    if (!usingSerializedFiles)
                    {
                        firstName.Clear();
                        firstName.StartOrPreviousValue = name;
                        PeopleNamesSearchIndex.AddFirstNameToIndex(firstName, false, null);
                    }
                }
            }

            sr.Close();
            fs.Close();
        }

        /// <summary>
        /// Walks every data reference once. Pure topics go to the topic batch, anything flagged as
        /// an item goes to the item batch even if it is also a topic, objects with keywords are
        /// also collected for the keyword index, and people are added to the names index as they
        /// are met.
        /// </summary>
        public static void AddInMemoryDataToSearchIndex()
        {
            ICollection<InfoObjectDomainBatch> liveBatches = new List<InfoObjectDomainBatch>(2);
            ICollection<InfoObjectDomainBatch> keyWordBatches = new List<InfoObjectDomainBatch>(2);

            List<InfoObjectTextBase> topics = new List<InfoObjectTextBase>(10000);
            List<InfoObjectTextBase> items = new List<InfoObjectTextBase>(10000);
            List<InfoObjectTextBase> topicsWithKeyWords = new List<InfoObjectTextBase>(10000);
            List<InfoObjectTextBase> itemsWithKeyWords = new List<InfoObjectTextBase>(10000);

            foreach (var instance in DataManager.Instance.DataRefsByIdDict)
            {
                if (instance.Value.IsTopic && !instance.Value.IsItem)
                {
                    InfoObjectRalvotro topic = instance.Value.AsTopic(0, false, false, false);
                    topics.Add(topic);

                    if (!string.IsNullOrEmpty(topic.KeyWords))
                    {
                        topicsWithKeyWords.Add(topic);
                    }
                }
                else if (instance.Value.IsItem)
                {
                    Item item = instance.Value.AsItem(0, 0, false);
                    items.Add(item);

                    if (!string.IsNullOrEmpty(item.KeyWords))
                    {
                        itemsWithKeyWords.Add(item);
                    }

                    if (instance.Value.IsPerson)
                    {
                        // Only items flagged IsPerson reach the names index, and
                        // AddPersonToNamesIndex ignores them unless both first and last names are
                        // set.
                        AddPersonToNamesIndex((PersonItem)instance.Value.AsInfoObject(0, 0, false, false));
                    }
                }
            }

            // Domain strings must match those used by the single-object add, delete and search
            // methods, or lookups will miss these entries.
            liveBatches.Add(new InfoObjectDomainBatch(topics, "0")); //0 => Topic
            liveBatches.Add(new InfoObjectDomainBatch(items, "1")); //1 => Item
            keyWordBatches.Add(new InfoObjectDomainBatch(topicsWithKeyWords, "0")); //0 => Topic
            keyWordBatches.Add(new InfoObjectDomainBatch(itemsWithKeyWords, "1")); //1 => Item

            SearchIndex.AddLongTextValuesFromInfoObjectCollections(liveBatches, false, false, 10000, false, true, false, null, null, ClearFileExtensionTypes);
            KeyWordSearchIndex.AddLongTextValuesFromInfoObjectCollections(keyWordBatches, false, false, 10000, true, true, false, null, null, ClearFileExtensionTypes);

            // Counts all data references, not only the objects added to batches.
            ItemsLoadedIntoMemoryCount = DataManager.Instance.DataRefsByIdDict.Count;
        }

        /// <summary>
        /// The name must match the value originally indexed, because the id is removed from the
        /// entry for that value. An object that is both topic and item is removed from both
        /// domains.
        /// </summary>
        public static void DeleteObjectFromSearchIndex(string objName, uint infoObjectId, bool isTopic, bool isItem)
        {
            InfoValueString obj = new InfoValueString();

            obj.StartOrPreviousValue = objName;

            if (isTopic)
            {
                obj.Domain = "0"; //0 => topic
                SearchIndex.DeleteIdFromInstanceIdList(obj, false, infoObjectId, null);
            }

            if (isItem)
            {
                obj.Domain = "1"; //1 => item
                SearchIndex.DeleteIdFromInstanceIdList(obj, false, infoObjectId, null);
            }
        }

        public static void DeleteObjectFromKeyWordSearchIndex(uint infoObjectId, string objKeywords, bool isTopic, bool isItem)
        {
            if (!string.IsNullOrEmpty(objKeywords))
            {
                // Deletion splits keywords on commas and semicolons, the same way adding does.
                string[] keywords = objKeywords.Split(new char[] { ',', ';' });
                // One value object is reused and cleared before each keyword and domain, as in
                // AddItemToKeyWordSearchIndex.
                InfoValueString obj = new InfoValueString();

                foreach (string keyword in keywords)
                {
                    // Only empty strings and exactly one space are skipped. Other keywords are
                    // trimmed before lookup.
                    if (!string.IsNullOrEmpty(keyword) && keyword != " ")
                    {
                        if (isTopic)
                        {
                            obj.Clear();

                            obj.StartOrPreviousValue = keyword.Trim();
                            obj.Domain = "0"; //0 => topic

                            KeyWordSearchIndex.DeleteIdFromInstanceIdList(obj, false, infoObjectId, null);
                        }

                        if (isItem)
                        {
                            obj.Clear();

                            obj.StartOrPreviousValue = keyword.Trim();
                            obj.Domain = "1"; //1 => item

                            KeyWordSearchIndex.DeleteIdFromInstanceIdList(obj, false, infoObjectId, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The topic part indexes the current value in domain "0", and the item part indexes it in
        /// domain "1", so an object that is both is added twice.
        /// </summary>
        public static void AddItemToSearchIndex(InfoObjectRalvotro itemToAdd)
        {
            InfoValueString obj = new InfoValueString();

            if (itemToAdd.IsTopic)
            {
                obj.StartOrPreviousValue = itemToAdd.CurrentValue;
                obj.Domain = "0"; //0 => topic

                SearchIndex.AddNewLongTextualValue(obj, itemToAdd.InfoObjectId, false, itemToAdd.GeneralItemTypes, itemToAdd.FileExtension, null,
                    ClearFileExtensionTypes, itemToAdd.IsEmail || itemToAdd.IsEvent);

                // For pure topics named 6 characters or fewer, the parent name from the context
                // path plus a space plus the topic name is indexed as well. For example, a topic
                // "Q3" whose parsed parent is "Sales" is also findable as "Sales Q3".
                if ((itemToAdd.IsTopic && !itemToAdd.IsItem) && !string.IsNullOrEmpty(itemToAdd.ContextPath) && itemToAdd.CurrentValue.Length <= 6)
                {
                    string parentName = StringParsing.ParseParentNameFromContextPath(itemToAdd.ContextPath);
                    // When the parent name is the same as the topic name, the combined entry is
                    // not added.
                    if (parentName != itemToAdd.CurrentValue)
                    {
                        string name = parentName + " " + itemToAdd.CurrentValue;
                        obj.Clear();

                        obj.StartOrPreviousValue = name;
                        obj.Domain = "0"; //0 => topic

                        SearchIndex.AddNewLongTextualValue(obj, itemToAdd.InfoObjectId, false, itemToAdd.GeneralItemTypes, itemToAdd.FileExtension, null,
                            ClearFileExtensionTypes, itemToAdd.IsEmail || itemToAdd.IsEvent);
                    }
                }
            }

            if (itemToAdd.IsItem)
            {
                // The object is not cleared here. Both value and domain are overwritten, but any
                // other state left from the topic branch stays.
                obj.StartOrPreviousValue = itemToAdd.CurrentValue;
                obj.Domain = "1"; //1 => item

                SearchIndex.AddNewLongTextualValue(obj, itemToAdd.InfoObjectId, false, itemToAdd.GeneralItemTypes, itemToAdd.FileExtension, null,
                    ClearFileExtensionTypes, itemToAdd.IsEmail || itemToAdd.IsEvent);
            }
        }

        public static void AddItemToKeyWordSearchIndex(InfoObjectRalvotro itemToAdd)
        {
            if (!string.IsNullOrEmpty(itemToAdd.KeyWords))
            {
                InfoValueString obj = new InfoValueString();

                // Keywords are split on commas and semicolons. For example, "alpha; beta,,gamma"
                // becomes "alpha", " beta", "" and "gamma". The empty piece is skipped and " beta"
                // is trimmed to "beta".
                string[] keywords = itemToAdd.KeyWords.Split(new char[] { ',', ';' });

                foreach (string keyword in keywords)
                {
                    if (!string.IsNullOrEmpty(keyword) && keyword != " ")
                    {
                        if (itemToAdd.IsTopic)
                        {
                            obj.Clear();

                            obj.StartOrPreviousValue = keyword.Trim();
                            obj.Domain = "0"; //0 => topic

                            KeyWordSearchIndex.AddNewLongTextualValue(obj, itemToAdd.InfoObjectId, false, itemToAdd.GeneralItemTypes, itemToAdd.FileExtension, null,
                                ClearFileExtensionTypes);
                        }

                        if (itemToAdd.IsItem)
                        {
                            obj.Clear();

                            obj.StartOrPreviousValue = keyword.Trim();
                            obj.Domain = "1"; //1 => item

                            KeyWordSearchIndex.AddNewLongTextualValue(obj, itemToAdd.InfoObjectId, false, itemToAdd.GeneralItemTypes, itemToAdd.FileExtension, null,
                                ClearFileExtensionTypes);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Persons without both a first and a last name are silently left out of the names index.
        /// </summary>
        public static void AddPersonToNamesIndex(PersonItem person)
        {
            if (person != null && !string.IsNullOrEmpty(person.FirstName) && !string.IsNullOrEmpty(person.LastName))
            {
                InfoValueString firstName = new InfoValueString(person.FirstName, true);
                InfoValueString lastName = new InfoValueString(person.LastName, true);

                PeopleNamesSearchIndex.AddMostRelevantPersonToIndex(firstName, lastName, null, null);
            }
        }

        /// <summary>
        /// Sorts the caller's list in place, then keeps each value once by comparing it with the
        /// previous one. For example, [5, 3, 5, 1] is sorted to [1, 3, 5, 5] and returns [1, 3, 5].
        /// </summary>
        static List<Int64> DedupeIds(List<Int64> ids)
        {
            List<Int64> deduped = new List<long>(ids.Count);

            ids.Sort();
            long lastVal = -1;

            foreach (long id in ids)
            {
                if (id != lastVal)
                {
                    deduped.Add(id);
                }

                lastVal = id;
            }

            return deduped;
        }

        /// <summary>
        /// Always returns two entries: topics at index 0 and items at index 1, with an empty result
        /// for a side that was not searched, so callers can index the list by position.
        /// </summary>
        public static List<SearchResultGeneric> SearchForTopicsAndItems(string searchText, bool searchKeyWordIndex, SearchFilter excludeFilter,
            SearchFilter includeFilter, bool onlyFilterItems, bool searchTopics, bool searchItems)
        {
            List<SearchResultGeneric> results = new List<SearchResultGeneric>(2);

            if (searchTopics)
            {
                // With onlyFilterItems set, topics are searched with no include or exclude filter
                // at all.
                if (onlyFilterItems)
                {
                    results.Add(SearchForTopics(searchText, searchKeyWordIndex, null, null, FuzzySearchType.Basic, -1));
                }
                else
                {
                    if (includeFilter == null)
                    {
                        includeFilter = new SearchFilter(new InformationTypesSpecification(GlobalsAkin.InfoTypesMap), GlobalsAkin.InfoTypesMap);
                    }
                    else
                    {
                        // The filter is copied so that setting TopicOnly does not change the
                        // caller's object.
                        includeFilter = includeFilter.Copy();
                    }

                    includeFilter.TypesToFilter.SetType(GlobalsAkin.TopicOnly);

                    results.Add(SearchForTopics(searchText, searchKeyWordIndex, excludeFilter, includeFilter, FuzzySearchType.Basic, -1));
                }
            }
            else
            {
                results.Add(new SearchResultGeneric());
            }

            // If topics were searched with a filter, includeFilter now refers to that topic copy.
            // It is copied again, and TopicOnly and Topic are removed so the item search does not
            // inherit them.
            if (searchItems)
            {
                if (includeFilter == null)
                {
                    includeFilter = new SearchFilter(new InformationTypesSpecification(GlobalsAkin.InfoTypesMap), GlobalsAkin.InfoTypesMap);
                }
                else
                {
                    includeFilter = includeFilter.Copy();
                }

                includeFilter.TypesToFilter.UnSetType(GlobalsAkin.TopicOnly);

                includeFilter.TypesToFilter.UnSetType(GlobalsAkin.Topic);

                // The Item type is added when the first type flag is set or when the filter names
                // no item types, so the item search always has an item type to match.
                if (includeFilter.TypesToFilter.TypesContained[0] || !GlobalsAkin.TypeSpecificationIncludesItems(includeFilter.TypesToFilter))
                {
                    includeFilter.TypesToFilter.SetType(GlobalsAkin.Item);
                }

                results.Add(SearchForItems(searchText, searchKeyWordIndex, excludeFilter, includeFilter, FuzzySearchType.Basic, -1));
            }
            else
            {
                results.Add(new SearchResultGeneric());
            }

            return results;
        }

        /// <summary>
        /// Same two-entry layout as the other overload, but the item search uses the caller's
        /// original include filter unchanged plus the given relevance type. Only the topic search
        /// gets a modified copy.
        /// </summary>
        public static List<SearchResultGeneric> SearchForTopicsAndItems(string searchText, bool searchKeyWordIndex, SearchFilter excludeFilter,
    SearchFilter includeFilter, bool onlyFilterItems, bool searchTopics, bool searchItems, IFuzzyRelevanceType resultSetRelevanceType)
        {
            List<SearchResultGeneric> results = new List<SearchResultGeneric>(2);
            SearchFilter itemIncludeFilter = includeFilter;

            if (searchTopics)
            {
                if (onlyFilterItems)
                {
                    results.Add(SearchForTopics(searchText, searchKeyWordIndex, null, null, FuzzySearchType.Basic, -1));
                }
                else
                {
                    if (includeFilter == null)
                    {
                        includeFilter = new SearchFilter(new InformationTypesSpecification(GlobalsAkin.InfoTypesMap), GlobalsAkin.InfoTypesMap);
                    }
                    else
                    {
                        includeFilter = includeFilter.Copy();
                    }

                    includeFilter.TypesToFilter.SetType(GlobalsAkin.TopicOnly);

                    results.Add(SearchForTopics(searchText, searchKeyWordIndex, excludeFilter, includeFilter, FuzzySearchType.Basic, -1));
                }
            }
            else
            {
                results.Add(new SearchResultGeneric());
            }

            if (searchItems)
            {
                results.Add(SearchForItems(searchText, searchKeyWordIndex, excludeFilter, itemIncludeFilter, FuzzySearchType.Basic, -1, resultSetRelevanceType));
            }
            else
            {
                results.Add(new SearchResultGeneric());
            }

            return results;
        }

        /// <summary>
        /// Searches domain "0" of the main or keyword index with the basic textual relevance type.
        /// Each candidate goes through ApplyRelevanceInclusionRulesAndFinalAdjust, and the shared
        /// sorter orders the results.
        /// </summary>
        public static SearchResultGeneric SearchForTopics(string searchText, bool searchKeyWordIndex, SearchFilter excludeFilter, SearchFilter includeFilter, FuzzySearchType searchType, double simThresholdOverride)
        {
            SearchResultGeneric results = null;

            InfoValueString obj = new InfoValueString();

            obj.StartOrPreviousValue = searchText;
            obj.Domain = "0"; //0 => topic

            if (!searchKeyWordIndex)
            {
                results = SearchIndex.SearchForTextualValue(obj, false, null, false, excludeFilter, includeFilter, searchType, simThresholdOverride,
                    new RalvotroFuzzyRelevanceType(FuzzyRelevanceTypesBuiltIn.BasicTextual), true, searchRsltSorter, ApplyRelevanceInclusionRulesAndFinalAdjust);
            }
            else
            {
                results = KeyWordSearchIndex.SearchForTextualValue(obj, false, null, false, excludeFilter, includeFilter, searchType, simThresholdOverride,
                    new RalvotroFuzzyRelevanceType(FuzzyRelevanceTypesBuiltIn.BasicTextual), false, searchRsltSorter, ApplyRelevanceInclusionRulesAndFinalAdjust);
            }

            return results;
        }

        /// <summary>
        /// Convenience overload that fixes the relevance type to basic textual.
        /// </summary>
        public static SearchResultGeneric SearchForItems(string searchText, bool searchKeyWordIndex, SearchFilter excludeFilter, SearchFilter includeFilter, FuzzySearchType searchType, double simThresholdOverride)
        {
            SearchResultGeneric results = null;

            results = SearchForItems(searchText, searchKeyWordIndex, excludeFilter, includeFilter, searchType, simThresholdOverride,
                new RalvotroFuzzyRelevanceType(FuzzyRelevanceTypesBuiltIn.BasicTextual));

            return results;
        }

        /// <summary>
        /// Searches domain "1". Apart from the domain and the caller-supplied relevance type, the
        /// calls match those in SearchForTopics.
        /// </summary>
        public static SearchResultGeneric SearchForItems(string searchText, bool searchKeyWordIndex, SearchFilter excludeFilter, SearchFilter includeFilter,
            FuzzySearchType searchType, double simThresholdOverride, IFuzzyRelevanceType resultSetRelevanceType)
        {
            SearchResultGeneric results = null;

            InfoValueString obj = new InfoValueString();

            obj.StartOrPreviousValue = searchText;
            obj.Domain = "1"; //1 => item

            if (!searchKeyWordIndex)
            {
                results = SearchIndex.SearchForTextualValue(obj, false, null, false, excludeFilter, includeFilter, searchType, simThresholdOverride,
                    resultSetRelevanceType, true, searchRsltSorter, ApplyRelevanceInclusionRulesAndFinalAdjust);
            }
            else
            {
                results = KeyWordSearchIndex.SearchForTextualValue(obj, false, null, false, excludeFilter, includeFilter, searchType, simThresholdOverride,
                    resultSetRelevanceType, false, searchRsltSorter, ApplyRelevanceInclusionRulesAndFinalAdjust);
            }

            return results;
        }

        /// <summary>
        /// Returns null, not an empty collection, when the content index is missing or its indexing
        /// has not completed, so callers must check for null.
        /// </summary>
        public static ICollection<FuzzyContentSearchScoredDoc> SearchContentIndex(string searchText, SearchFilter excludeFilter, SearchFilter includeFilter, double simThresholdOverride, int getTopNResults, byte proximity)
        {
            if (ContentIndex != null && ContentIndex.IndexStatusType == IndexStatusTypes.IndexingCompleted)
            {
                ICollection<FuzzyContentSearchScoredDoc> rslts = ContentIndex.SearchFullTextIndex(searchText, -1, proximity, true, !ContentIndex.IgnoreProximity, 
                    (ushort)4100,
                    1000,
                    getTopNResults, true);


                return rslts;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Both output collections must be non-null. An empty name, or one made only of spaces and
        /// commas, returns default results. A comma switches to "last, first" order, and names with
        /// three or more parts return default results without searching.
        /// </summary>
        public static PersonNamePartSearchResultInfo FindSimilarPersonNames(string nameToSearch, ICollection<ClusterItemPersonNameEvaluation> firstNamesFound,
                ICollection<ClusterItemPersonNameEvaluation> lastNamesFound)
        {
            if (firstNamesFound == null || lastNamesFound == null)
            {
                throw new Exception("The caller must supply an initialized list set for firstNamesFound and lastNamesFound arguments");
            }

            PersonNamePartSearchResultInfo results = new PersonNamePartSearchResultInfo();

            if (string.IsNullOrEmpty(nameToSearch))
            {
                return results;
            }

            bool isLastFirst = false;

            if (nameToSearch.IndexOf(",") > -1)
            {
                isLastFirst = true;
            }

            // Splitting on both spaces and commas leaves empty pieces, and SearchTokensCount
            // counts them. For example, "Smith, John" splits into "Smith", "" and "John", giving a
            // count of 3 and the parts "Smith" and "John".
            string[] searchNameParts = nameToSearch.Split(new char[] { ' ', ',' });
            results.SearchTokensCount = searchNameParts.Length;

            List<string> nameParts = new List<string>(searchNameParts.Length);

            int nameCnt = 0;
            for (nameCnt = 0; nameCnt < searchNameParts.Length; nameCnt++)
            {
                if (!string.IsNullOrEmpty(searchNameParts[nameCnt]))
                {
                    nameParts.Add(searchNameParts[nameCnt]);
                }
            }

            if (nameParts.Count == 0)
            {
                return results;
            }

            InfoValueString firstOrLastName = new InfoValueString(nameParts[0], true); //person item name search, processor is true

            // The first-name search runs only when there is no comma, and the last-name search
            // always runs. The higher top similarity wins, and a score of at least 1.0 marks
            // ExactFound.
            if (nameParts.Count == 1)
            {
                List<ClusterItemPersonNameEvaluation> firstNames;
                //A single name part may be either a first or a last name, so both are searched
                if (!isLastFirst)
                {
                    firstNames = PeopleNamesSearchIndex.FindSimilarFirstNames(firstOrLastName, null, true).ToList();

                    if (firstNames.Count > 0 && firstNames[0].CompareResult.Similarity > 0)
                    {
                        results.HighestScoreFound = firstNames[0].CompareResult.Similarity;
                        results.HighestScoringName = firstNames[0].NameFound;
                        if (firstNames[0].CompareResult.Similarity >= 1.0F)
                        {
                            results.ExactFound = true;
                        }
                    }

                    GetSimilarNamesFoundIntoResultsCollection(firstNames, firstNamesFound);
                }

                InfoValueString lastOrFirstName = new InfoValueString(nameParts[0], true); //person item name search, procesor is true

                List<ClusterItemPersonNameEvaluation> lastNames = PeopleNamesSearchIndex.FindSimilarLastNames(lastOrFirstName, null, true).ToList();

                if (lastNames.Count > 0 && lastNames[0].CompareResult.Similarity > results.HighestScoreFound)
                {
                    results.HighestScoreFound = lastNames[0].CompareResult.Similarity;
                    results.HighestScoringName = lastNames[0].NameFound;
                    if (lastNames[0].CompareResult.Similarity >= 1.0F)
                    {
                        results.ExactFound = true;
                    }
                }

                GetSimilarNamesFoundIntoResultsCollection(lastNames, lastNamesFound);
            }
            else if (nameParts.Count == 2 && !isLastFirst)
            {
                //We grab both some possible first names and possible last names
                List<ClusterItemPersonNameEvaluation> firstNames = PeopleNamesSearchIndex.FindSimilarFirstNames(firstOrLastName, null, true).ToList();

                if (firstNames.Count > 0 && firstNames[0].CompareResult.Similarity > results.HighestScoreFound)
                {
                    results.HighestScoreFound = firstNames[0].CompareResult.Similarity;
                    results.HighestScoringName = firstNames[0].NameFound;
                    if (firstNames[0].CompareResult.Similarity >= 1.0F)
                    {
                        results.ExactFound = true;
                    }
                }

                GetSimilarNamesFoundIntoResultsCollection(firstNames, firstNamesFound);

                InfoValueString lastName = new InfoValueString(nameParts[1], true); //person item name search, procesor is true

                List<ClusterItemPersonNameEvaluation> lastNames = PeopleNamesSearchIndex.FindSimilarLastNames(lastName, null, true).ToList();

                if (lastNames.Count > 0 && lastNames[0].CompareResult.Similarity > results.HighestScoreFound)
                {
                    results.HighestScoreFound = lastNames[0].CompareResult.Similarity;
                    results.HighestScoringName = lastNames[0].NameFound;
                    if (lastNames[0].CompareResult.Similarity >= 1.0F)
                    {
                        results.ExactFound = true;
                    }
                }

                GetSimilarNamesFoundIntoResultsCollection(lastNames, lastNamesFound);
            }
            else if (nameParts.Count == 2)
            {
                // For "last, first", the second part is searched as a first name and the first
                // part as a last name.
                if (isLastFirst)
                {
                    InfoValueString firstName = new InfoValueString(nameParts[1], true); //person item name search, procesor is true

                    List<ClusterItemPersonNameEvaluation> firstNames = PeopleNamesSearchIndex.FindSimilarFirstNames(firstName, null, true).ToList();

                    if (firstNames.Count > 0 && firstNames[0].CompareResult.Similarity > results.HighestScoreFound)
                    {
                        results.HighestScoreFound = firstNames[0].CompareResult.Similarity;
                        results.HighestScoringName = firstNames[0].NameFound;
                        if (firstNames[0].CompareResult.Similarity >= 1.0F)
                        {
                            results.ExactFound = true;
                        }
                    }

                    GetSimilarNamesFoundIntoResultsCollection(firstNames, firstNamesFound);

                    List<ClusterItemPersonNameEvaluation> lastNames = PeopleNamesSearchIndex.FindSimilarLastNames(firstOrLastName, null, true).ToList();

                    if (lastNames.Count > 0 && lastNames[0].CompareResult.Similarity > results.HighestScoreFound)
                    {
                        results.HighestScoreFound = lastNames[0].CompareResult.Similarity;
                        results.HighestScoringName = lastNames[0].NameFound;
                        if (lastNames[0].CompareResult.Similarity >= 1.0F)
                        {
                            results.ExactFound = true;
                        }
                    }

                    GetSimilarNamesFoundIntoResultsCollection(lastNames, lastNamesFound);
                }
            }

            return results;
        }

        /// <summary>
        /// Copies the found names into the results in order. When the first one is an exact match,
        /// copying stops after six entries: partsFound reaches 6, which is above 5, right after the
        /// sixth add. Returns whether that first entry was exact.
        /// </summary>
        private static bool GetSimilarNamesFoundIntoResultsCollection(List<ClusterItemPersonNameEvaluation> namesFound, ICollection<ClusterItemPersonNameEvaluation> resultsCollection)
        {
            bool exactMatchFound = false;
            int partsFound = 0;
            if (namesFound.Count > 0 && namesFound[0].ExactMatch)
            {
                exactMatchFound = true;
            }

            foreach (var result in namesFound)
            {
                resultsCollection.Add(result);

                partsFound++;
                if (exactMatchFound && partsFound > 5)
                {
                    break;
                }
            }

            return exactMatchFound;
        }

        /// <summary>
        /// Forwards both collections to the people index, which builds the combined name
        /// suggestions.
        /// </summary>
        public static ICollection<ClusterItemPersonNameEvaluation> GetPersonNameSuggestionsFromSimilarNamePartsFound(
            ICollection<ClusterItemPersonNameEvaluation> firstNamesFound, ICollection<ClusterItemPersonNameEvaluation> lastNamesFound)
        {
            return PeopleNamesSearchIndex.GetPersonNameSuggestionsFromSimilarNamePartsFound(firstNamesFound, lastNamesFound, true, 10);
        }

        /// <summary>
        /// Keeps the order of the evaluation collection. Each instance id is paired with the item
        /// having that id and with its evaluation's similarity, and Enumerable.First throws
        /// InvalidOperationException when no item has the id.
        /// </summary>
        private static List<InfoObjectSearchCompareResult> SortItemsBySearchItemScore(List<Item> items, ICollection<ClusterItemGenericEvaluation> itemSearchCluster)
        {
            List<InfoObjectSearchCompareResult> sortedResult = new List<InfoObjectSearchCompareResult>(items.Count());

            foreach (var evalClusterItem in itemSearchCluster)
            {
                foreach (var instId in evalClusterItem.InstanceIdsOfTextualValue)
                {
                    Item item = items.First(candidate => candidate.InfoObjectId == instId);

                    if (item != null)
                    {
                        sortedResult.Add(new InfoObjectSearchCompareResult(item, evalClusterItem.CompareResult.Similarity));
                    }
                }
            }

            return sortedResult;
        }

        /// <summary>
        /// Sorts a copy of the evaluations, leaving the caller's collection unchanged, then pairs
        /// each instance id with its object and similarity. Ids with no matching object are skipped
        /// through the catch, so the result may be shorter than the number of ids.
        /// </summary>
        private static List<InfoObjectSearchCompareResult> SortObjectsBySearchItemScore(List<InfoObjectRalvotro> infoObjects, ICollection<ClusterItemGenericEvaluation> itemSearchCluster)
        {
            List<InfoObjectSearchCompareResult> sortedResult = new List<InfoObjectSearchCompareResult>(infoObjects.Count());

            List<ClusterItemGenericEvaluation> itemSearchClusterSorted = itemSearchCluster.ToList();

            itemSearchClusterSorted.Sort(new ClusterItemEvalsSortComputerScan(0, false));

            foreach (var evalClusterItem in itemSearchClusterSorted)
            {
                foreach (var instId in evalClusterItem.InstanceIdsOfTextualValue)
                {
                    try
                    {
                        InfoObjectRalvotro resultInfoObject = infoObjects.First(item => item.InfoObjectId == instId);

                        if (resultInfoObject != null)
                        {
                            sortedResult.Add(new InfoObjectSearchCompareResult(resultInfoObject, evalClusterItem.CompareResult.Similarity));
                        }
                    }
                    catch (InvalidOperationException e)
                    {
                        //out of sync data between collection and search engine
                    }
                }
            }

            return sortedResult;
        }

        #endregion Methods
    }
}
