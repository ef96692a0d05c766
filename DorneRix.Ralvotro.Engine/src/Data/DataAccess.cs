/*
 * Gives the organizer's UI and service callers one place to reach data, mail-client records,
 * search and scan control. Most members pass their arguments straight to DataManager's singleton,
 * the mail-client proxy or SearchIndexManager. The isUserRequestingData flag lets user work go
 * ahead of background work: user calls raise a shared counter and background calls wait on it.
 * Searches coordinate with ScanManager, either pausing an idle explicit-sync scan and resuming it
 * afterwards or waiting out file processing. BeginBatchFileRename and EndBatchFileRename must be
 * called as a pair. UI actions go through static callbacks that do nothing while unset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Data.SqlClient;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.Engine.Data.FileSystem;
using DorneRix.Ralvotro.Engine.SearchIndexes;
using DorneRix.Ralvotro.Engine.SatelliteClients.OfficeClients;
using DorneRix.Ralvotro.WCFOutlookService;
using DorneRix.Ralvotro.WCFSharedContracts;
using Microsoft.WindowsAPICodePack.Shell;
using DorneRix.Ralvotro.Engine.AutomatedScan;
using DorneRix.Ralvotro.SearchMatch;
using DorneRix.Ralvotro.CommonOperationsAndControls;

namespace DorneRix.Ralvotro.Engine.Data
{
    /// <summary>
    /// Implements IDataAccess as a facade with no per-instance state, so the object from Instance
    /// serves only as an entry point and as the instance handed to search-result conversion.
    /// </summary>
    public class DataAccess : IDataAccess
    {
        /// <summary>
        /// Backing field for the shared instance; it stays null until Instance is first read.
        /// </summary>
        private static DataAccess instance;
        public static DataAccess Instance{
            get
            {
                // The first read creates the instance, and later reads return that same object.
                if (instance == null)
                {
                    instance = new DataAccess();
                }
                return instance;
            }
        }

        /// <summary>
        /// ShowAkin invokes this; while it is null, ShowAkin does nothing.
        /// </summary>
        public static Action ShowUICallback { get; set; }
        /// <summary>
        /// OpenItemInAkin invokes this with the item to open; while it is null, that call does
        /// nothing.
        /// </summary>
        public static OpenItemInUIDelegate OpenItemInUICallback { get; set; }

        public ICollection<string> GetTermsFromContentIndexByHashIds(ICollection<int> hashIds)
        {
            // Returns null, not an empty collection, when the id list is null or empty or the
            // content index is not set, so callers must check for null.
            if (hashIds != null && hashIds.Count > 0 && SearchIndexManager.ContentIndex != null)
            {
                return SearchIndexManager.ContentIndex.GetKnownTermsBasedOnHashIdsList(hashIds);
            }
            return null;
        }

        public void ShowAkin()
        {
            if (ShowUICallback != null)
            {
                ShowUICallback();
            }
        }

        /// <summary>
        /// True exactly when the deserialized relations dictionary keyed by parent context id is
        /// non-null, however many entries it holds.
        /// </summary>
        public bool GetDeserializedRelationsExist()
        {
            if (DataManager.Instance.RelationsByParentContextIdDeserializedDict != null)
            {
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Loads the relations of an object in the given context path and context relation through
        /// DataManager.
        /// </summary>
        public void PopulateRelationsForObject(uint infoObjectId, string contextPath, uint contextRelationId, bool getAllChildRelationsExplicit, bool isUserRequestingData)
        {
            // A user request raises a shared counter for the length of the work, and background
            // callers (the else branch) block in WaitWhileUsersGetData while user requests are in
            // flight. The increment here and DecramentUserDataRequests below must stay paired.
            if (isUserRequestingData)
            {
                DataManager.Instance.IncrementUserDataRequests();
            }
            else
            {
                DataManager.Instance.WaitWhileUsersGetData();
            }
            try
            {
                DataManager.Instance.PopulateRelationsForDataReferenceOrObject(null, infoObjectId, contextPath, false, contextRelationId, getAllChildRelationsExplicit, isUserRequestingData);
            }
            finally
            {
                if (isUserRequestingData)
                {
                    // Releases the counter taken above, also when population throws, so that
                    // waiting background work can proceed.
                    DataManager.Instance.DecramentUserDataRequests();
                }
            }
        }

        /// <summary>
        /// Sets both FileOperations flags before a series of renames. EndBatchFileRename is the
        /// method in this class that clears them, so each Begin needs a matching End.
        /// </summary>
        public void BeginBatchFileRename()
        {
            FileOperations.BatchFileNameUpdateInProgress = true;
            FileOperations.IgnoreFileChanges = true;
        }

        public void EndBatchFileRename()
        {
            // Keeps both flags set for another half second, with the calling thread blocked for
            // that time, before clearing them.
            System.Threading.Thread.Sleep(TimeSpan.FromSeconds(.5));
            FileOperations.BatchFileNameUpdateInProgress = false;
            FileOperations.IgnoreFileChanges = false;
        }

        /// <summary>
        /// SearchTopicsAndItems pauses the scan only when this value is Explicit and the scan is
        /// idle.
        /// </summary>
        public ProcessSyncType GetProcessSyncType()
        {
            return ScanManager.Instance.ScanProcessSynchronizer.ProcessSyncType;
        }
        public ScanStatus GetScanStatus()
        {
            return ScanManager.Instance.ScanStatus;
        }
        /// <summary>
        /// Pauses the background scan; ResumeScanProcessing is its counterpart.
        /// </summary>
        public void PauseScanProcessing()
        {
            ScanManager.Instance.PauseProcessing();
        }
        /// <summary>
        /// Blocks until ScanManager accepts the resume, with no limit on attempts. After each
        /// refusal (ResumeProcessing returning false) it sleeps three seconds and tries again, so
        /// two refusals followed by success take about six seconds.
        /// </summary>
        public void ResumeScanProcessing()
        {
            bool resumed = false;
            while (resumed == false)
            {
                resumed = ScanManager.Instance.ResumeProcessing();
                if (resumed == false)
                {
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(3));
                }
            }
        }

        /// <summary>
        /// Asks the mail-client proxy to open the record with this entry id and returns the proxy's
        /// response unchanged.
        /// </summary>
        public ClientServiceResponse OpenOutlookItemForViewing(string entryId)
        {
            return OutlookClientProxy.OpenOutlookItemForViewing(entryId, 0);
        }

        /// <summary>
        /// Sends the contact to the mail client through the proxy and returns nothing to the
        /// caller.
        /// </summary>
        public void CreateContactItem(ContactComplete grpContact)
        {
            OutlookClientProxy.SendContactToOutlook(grpContact, 0);
        }

        public ICollection<InfoObjectRalvotro> GetAncestorsOfObject(InfoObjectRalvotro infoObject)
        {
            return DataManager.Instance.GetAncestorsOfObject(infoObject);
        }

        public DateTime? GetModifiedDateOfItem(uint infoObjectId, uint parentContextRelationId, bool isUserRequestingData)
        {
            return DataManager.Instance.GetModifiedDateOfItem(infoObjectId, parentContextRelationId, isUserRequestingData);
        }

        /// <summary>
        /// Hands the item to OpenItemInUICallback when one is set; otherwise the request is dropped
        /// without notice.
        /// </summary>
        public void OpenItemInAkin(InfoObjectRalvotro itemToOpen)
        {
            if (OpenItemInUICallback != null)
            {
                OpenItemInUICallback(itemToOpen);
            }
        }

        public void AddRecentObject(InfoObjectRalvotro recentObject, bool isUserRequestingData)
        {
            DataManager.Instance.AddRecentObject(recentObject, isUserRequestingData);
        }

        /// <summary>
        /// Removes the recent-object entries at the given indexes, so the indexes refer to
        /// DataManager's recent-object list.
        /// </summary>
        public void ClearRecentObjects(ICollection<int> indexesToRemove)
        {
            DataManager.Instance.ClearRecentObjects(indexesToRemove);
        }

        /// <summary>
        /// Nulls the shared static that records which drag surface the mouse is over, which affects
        /// every reader of DragSurfaces.
        /// </summary>
        public void ClearDragSurface()
        {
            DragSurfaces.CurrentDragSurfaceMouseIsOver = null;
        }

        public void AddObjectToStickySurfaceAtLocation(InfoObjectRalvotro objectToAdd, int xLocation, int yLocation)
        {
        }

        public void CreateCompositeDocument(ICollection<InfoObjectRalvotro> docParts)
        {
        }

        /// <summary>
        /// From here on, lookups pass their arguments unchanged to DataManager's singleton,
        /// including isUserRequestingData.
        /// </summary>
        public Relation GetContextRelationForObject(uint infoObjectId, uint contextRelationId, bool isUserRequestingData)
        {
            return DataManager.Instance.GetContextRelationForObject(infoObjectId, contextRelationId, isUserRequestingData);
        }
        public ICollection<Item> GetItemsBasedOnIdList(ICollection<uint> infoObjectIds, uint parentContextRelationId, InformationTypesSpecification excludedItemTypes, bool tryPopulateRelations, bool isUserRequestingData)
        {
            return DataManager.Instance.GetItemsBasedOnIdList(infoObjectIds, parentContextRelationId, excludedItemTypes, tryPopulateRelations, isUserRequestingData);
        }

        public int GetMaxToDoPriority()
        {
            return DataManager.Instance.GetMaxToDoPriority();
        }

        public int GetMaxToDoPriorityGrouped()
        {
            return DataManager.Instance.GetMaxToDoPriorityGrouped();
        }
        public ICollection<InfoObjectRalvotro> GetAllAddressesForPersonOrOrg(InfoObjectRalvotro personOrOrg, bool isUserRequestingData)
        {
            return DataManager.Instance.GetAllAddressesForPersonOrOrg(personOrOrg, isUserRequestingData);
        }

        public ICollection<InfoObjectRalvotro> GetAllEmailAddressesForPersonOrOrg(InfoObjectRalvotro personOrOrg, bool isUserRequestingData)
        {
            return DataManager.Instance.GetAllEmailAddressesForPersonOrOrg(personOrOrg, isUserRequestingData);
        }

        public ICollection<InfoObjectRalvotro> GetAllPhoneNumbersForPersonOrOrg(InfoObjectRalvotro personOrOrg, bool isUserRequestingData)
        {
            return DataManager.Instance.GetAllPhoneNumbersForPersonOrOrg(personOrOrg, isUserRequestingData);
        }

        public LocationItem CreateNewLocationItem(string locNameAddrOrGPS, InfoObjectRalvotro parentItem, bool isUserRequestingData)
        {
            return DataManager.Instance.CreateNewLocationItem(locNameAddrOrGPS, parentItem, isUserRequestingData);
        }

        public PhoneNumberItem CreateNewPhoneNumberItem(string phoneNumber, InfoObjectRalvotro parentItem, bool isUserRequestingData)
        {
            return DataManager.Instance.CreateNewPhoneNumberItem(phoneNumber, parentItem, isUserRequestingData);
        }

        public EmailAddressItem CreateNewEmailAddressItem(string emailAddress, InfoObjectRalvotro parentItem, bool isUserRequestingData)
        {
            return DataManager.Instance.CreateNewEmailAddressItem(emailAddress, parentItem, isUserRequestingData);
        }

        public OrganizationItem ConvertPersonToOrganization(PersonItem person, bool isUserRequestingData)
        {
            return DataManager.Instance.ConvertPersonToOrganization(person, isUserRequestingData);
        }

        public PersonItem ConvertOrganizationToPerson(OrganizationItem organization, bool isUserRequestingData)
        {
            return DataManager.Instance.ConvertOrganizationToPerson(organization, isUserRequestingData);
        }

        public PersonItem CreateNewPersonItemObject(string personName)
        {
            return DataManager.Instance.CreateNewPersonItemObject(personName);
        }

        public OrganizationItem CreateNewOrganizationItemObject(string orgName)
        {
            return DataManager.Instance.CreateNewOrganizationItemObject(orgName);
        }

        /// <summary>
        /// Mail-client lookups go straight to the proxy, with the entry id and store id together
        /// naming the record.
        /// </summary>
        public EmailItemAkin GetOutlookEmailItem(string entryId, string storeId)
        {
            return OutlookClientProxy.GetOutlookEmailItem(entryId, storeId, 0);
        }

        public void SetSelectedOutlookItemInFolder(string folderEntryId, string itemEntryId)
        {
            OutlookClientProxy.SetSelectedFolder(folderEntryId, itemEntryId, 0);
        }

        public ContactComplete GetOutlookContactComplete(string entryId, string storeId)
        {
            return OutlookClientProxy.GetContactItemByEntryId(entryId, storeId, 0);
        }

        public TaskItem GetOutlookTaskItem(string entryId, string storeId)
        {
            return OutlookClientProxy.GetTaskItemByEntryId(entryId, storeId, 0);
        }

        public NoteItem GetOutlookNoteItem(string entryId, string storeId)
        {
            return OutlookClientProxy.GetNoteItemByEntryId(entryId, storeId, 0);
        }

        public EventItem GetOutlookCalendarItem(string entryId, string storeId)
        {
            return OutlookClientProxy.GetCalendarItemByEntryId(entryId, storeId, 0);
        }

        /// <summary>
        /// The five flags are passed through as given, and DataManager interprets how they combine.
        /// </summary>
        public ICollection<InfoObjectRalvotro> GetAllPeopleOrganizations(bool getPeopleOnly, bool getOrgsOnly, bool getPartnersOnly, bool getStakeholdersOnly, bool getCustomersOnly)
        {
            return  DataManager.Instance.GetAllPeopleOrganizations(getPeopleOnly, getOrgsOnly, getPartnersOnly, getStakeholdersOnly, getCustomersOnly);
        }

        public AssociateMoveObjectResult AssociateObject(InfoObjectRalvotro sourceObject, InfoObjectRalvotro targetObject, bool doMove, bool isLinked, bool associateChildren, bool isUserRequestingData)
        {
            return DataManager.Instance.AssociateObject(sourceObject, targetObject, doMove, isLinked, associateChildren, isUserRequestingData);
        }

        /// <summary>
        /// A move is an association with doMove and associateChildren forced to true, so a move
        /// always includes the source's children.
        /// </summary>
        public AssociateMoveObjectResult MoveObject(InfoObjectRalvotro sourceObject, InfoObjectRalvotro targetObject, bool isLinked, bool isUserRequestingData)
        {
            return AssociateObject(sourceObject, targetObject, true, isLinked, true, isUserRequestingData);
        }

        public AssociateMoveObjectResult ValidateAssociateMoveObject(InfoObjectRalvotro sourceObject, InfoObjectRalvotro targetObject, bool doMove, bool associatingChildren, bool isLinking,  bool isUserRequestingData)
        {
            return DataManager.Instance.ValidateAssociateMoveObject(sourceObject, targetObject, doMove, associatingChildren, isLinking, isUserRequestingData);
        }

        /// <summary>
        /// Passes false and null for DataManager's two extra parameters, which callers of this
        /// entry point cannot set.
        /// </summary>
        public DeleteRelationResult DeleteRelation(Relation relationToDelete, bool deleteDescendants, bool isUserRequestingData)
        {
            return DataManager.Instance.DeleteRelation(relationToDelete, deleteDescendants, false, null, isUserRequestingData);
        }
        public void DeleteItemFromTopic(Item itemToDelete, bool isUserRequestingData)
        {
            DataManager.Instance.DeleteItemFromTopic(itemToDelete, isUserRequestingData);
        }
        public AddInfoObjectResult AddInfoObject(InfoObjectRalvotro infoObject)
        {
            return DataManager.Instance.AddInfoObject(infoObject);
        }
        /// <summary>
        /// RefreshTopic calls the DataManager counterpart of this lookup with a null key and
        /// isTopicOnly set to true.
        /// </summary>
        public InfoObjectRalvotro GetObjectByKeyOrId(uint id, string lookupKey, uint contextRelationId, bool isTopicOnly, bool isUserRequestingData)
        {
            return DataManager.Instance.GetObjectByKeyOrId(id, lookupKey, contextRelationId, isTopicOnly, isUserRequestingData);
        }

        public InfoObjectRalvotro GetObjectByContextPath(string contextPath, bool isUserRequestingData)
        {
            return DataManager.Instance.GetObjectByContextPath(contextPath, isUserRequestingData);
        }

        /// <summary>
        /// Overload that takes an object or parent id along with the context path.
        /// </summary>
        public InfoObjectRalvotro GetObjectByContextPath(uint objectOrParentInfoObjectId, string contextPath, bool isUserRequestingData)
        {
            return DataManager.Instance.GetObjectByContextPath(objectOrParentInfoObjectId, contextPath, isUserRequestingData);
        }

        public ICollection<InfoObjectRalvotro> GetAllPeopleDataPage(long startRow, long endRow)
        {
            return DataManager.Instance.GetAllPeopleDataPage(startRow, endRow);
        }

        /// <summary>
        /// Normalizes the name by upper-casing it with the invariant culture and removing periods,
        /// hyphens, apostrophes and spaces. For example, "mary-ann" and "Mary Ann" both become
        /// "MARYANN". The name must not be null, because ToUpperInvariant is called on it directly.
        /// </summary>
        public bool GetIsFirstNameUSA(string name)
        {
            name = name.ToUpperInvariant().Replace(".", string.Empty).Replace("-", string.Empty).Replace("'", string.Empty).Replace(" ", string.Empty);
            // Membership is tested by the normalized string's GetHashCode, so the set holds hash
            // codes rather than names.
            return SearchIndexManager.USAFirstNamesCommon.Contains(name.GetHashCode());
        }

        public Item GetItemById(uint itemId, uint parentContextRelationId, bool isUserRequestingData)
        {
            return DataManager.Instance.GetItemById(itemId, parentContextRelationId, isUserRequestingData);
        }

        public InfoObjectRalvotro GetTopicById(uint infoObjectId, uint contextRelationId, uint parentContextRelationId, bool isTargetOfRelation, bool tryPopulateRelations, bool isUserRequestingData)
        {
            return DataManager.Instance.GetTopicById(infoObjectId, contextRelationId, parentContextRelationId, isTargetOfRelation, tryPopulateRelations, isUserRequestingData);
        }

        public InfoObjectRalvotro GetRootTopic(Relation relation, bool isUserRequestingData)
        {
            return DataManager.Instance.GetRootTopic(relation, isUserRequestingData);
        }

        public InfoObjectRalvotro GetRootTopicByName(string topicName, bool isUserRequestingData)
        {
            return DataManager.Instance.GetRootTopicByName(topicName, isUserRequestingData);
        }

        public Relation GetFirstRelationForObject(uint infoObjectId, bool isUserRequestingData)
        {
            return DataManager.Instance.GetFirstRelationForObject(infoObjectId, isUserRequestingData);
        }

        public ICollection<Relation> GetAllRelationsForObject(uint infoObjectId, bool isUserRequestingData)
        {
            return DataManager.Instance.GetAllRelationsForObject(infoObjectId, isUserRequestingData);
        }

        public IEnumerable<InfoObjectRalvotro> GetTopicsFiltered(ICollection<uint> idFilterList, bool rootTopicsOnly, bool isUserRequestingData)
        {
            return DataManager.Instance.GetTopicsFiltered(idFilterList, rootTopicsOnly, isUserRequestingData);
        }

        public ICollection<InfoObjectRalvotro> GetSummaryItemsForTopic(uint parentContextRelationId)
        {
            return DataManager.Instance.GetSummaryItemsForTopic(parentContextRelationId);
        }

        public ICollection<InfoObjectRalvotro> GetChildTopics(uint parentContextRelationId, bool useCustomOrder, string contextPath, bool isUserRequestingData)
        {
            return DataManager.Instance.GetChildTopics(parentContextRelationId, useCustomOrder, contextPath, isUserRequestingData);
        }

        /// <summary>
        /// Reloads the topic by id and context relation with the topic-only flag set. It then
        /// copies the caller's context path and inversion paths onto the fresh instance, so the
        /// result keeps the context of the object passed in. The topic must not be null.
        /// </summary>
        public InfoObjectRalvotro RefreshTopic(InfoObjectRalvotro topic, bool isUserRequestingData)
        {
            InfoObjectRalvotro ret = DataManager.Instance.GetObjectByKeyOrId(topic.InfoObjectId, null, topic.ContextRelationId, true, isUserRequestingData);
            ret.ContextPath = topic.ContextPath;
            ret.InversionContextPaths = topic.InversionContextPaths;
            return ret;
        }

        /// <summary>
        /// ObjectCloning does the copying; this method adds no logic of its own.
        /// </summary>
        public InfoObjectRalvotro CopyTopic(InfoObjectRalvotro topicToCopy)
        {
            return ObjectCloning.CopyTopic(topicToCopy);
        }

        /// <summary>
        /// Passes false for DataManager's extra argument before isUserRequestingData, and returns
        /// DataManager's long result unchanged.
        /// </summary>
        public long AddRelationUnique(RelationTypes relationType, string contextPath, InfoObjectRalvotro sourceObject, uint targetId, bool isSummaryItem, bool isTopicRelation, uint parentContextRelationId, bool isLinked, uint linkedContextRelationId, bool isUserRequestingData)
        {
            return DataManager.Instance.AddRelationUnique(relationType, contextPath, sourceObject, targetId, isSummaryItem, isTopicRelation, parentContextRelationId, isLinked, linkedContextRelationId, false, isUserRequestingData);
        }

        /// <summary>
        /// DataManager fills newTopicInst, and it is passed back through the out parameter.
        /// </summary>
        public ICollection<InfoObjectRalvotro> GetAllMembersOfTopic(InfoObjectRalvotro topic, bool getCustomOrdering, bool itemsOnly, bool addTopicItemHybridAsSelfMember, out InfoObjectRalvotro newTopicInst, bool isUserRequestingData)
        {
            return DataManager.Instance.GetAllMembersOfTopic(topic, getCustomOrdering, itemsOnly, addTopicItemHybridAsSelfMember, out newTopicInst, isUserRequestingData);
        }

        public ICollection<InfoObjectRalvotro> GetNonCategorizedItems()
        {
            return DataManager.Instance.GetNonCategorizedItems();
        }

        public ICollection<Relation> GetToDoItemRelations(InfoObjectRalvotro topicFilter, bool orderByTopicPriority, ToDoDeadlineTypes todoType)
        {
            return DataManager.Instance.GetToDoItemRelations(topicFilter, orderByTopicPriority, todoType);
        }

        public void UpdateObjectsContextSpecificProperties(InfoObjectRalvotro infoObject)
        {
            DataManager.Instance.UpdateObjectsContextSpecificProperties(infoObject);
        }
        public UpdateInfoObjectResult UpdateInfoObject(InfoObjectRalvotro objToUpdate, ToDoDeadlineTypes todoType, bool updateName, bool isItemToTopic, bool updateKeyWords, bool isUserRequestingData)
        {
            return DataManager.Instance.UpdateInfoObject(objToUpdate, todoType, updateName, isItemToTopic, updateKeyWords, isUserRequestingData);
        }

        /// <summary>
        /// Runs the non-keyword search, then converts the raw hits into compare results through
        /// GlobalFormOperations. It passes two fixed true flags, the shared instance and
        /// onlyGetFirstInstanceOfItems.
        /// </summary>
        public ICollection<InfoObjectSearchCompareResult> SearchTopicsAndItemsCombinedResult(string searchText, SearchFilter excludeFilter, SearchFilter includeFilter, bool onlyFilterItems, bool searchTopics, bool searchItems, bool onlyGetFirstInstanceOfItems)
        {
            ICollection<SearchResultGeneric> results = SearchTopicsAndItems(searchText, false, excludeFilter, includeFilter, onlyFilterItems, searchTopics, searchItems);
            ICollection<InfoObjectSearchCompareResult> retResults = GlobalFormOperations.GetInfoObjectSearchResultsFromSearchResponses(results, true, true, instance, onlyGetFirstInstanceOfItems);
            return retResults;
        }

        /// <summary>
        /// Polls the scan status every 0.2 seconds and returns once it is no longer
        /// ProcessingFiles. There is no timeout, so the caller blocks for as long as file
        /// processing lasts.
        /// </summary>
        private void WaitUntilFileProcessingComplete()
        {
            while (ScanManager.Instance.ScanStatus.StatusType == ScanStatusTypes.ProcessingFiles)
            {
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(.2));
            }
        }

        /// <summary>
        /// Queries the search index while keeping in step with the background scan, choosing by
        /// scan state. An idle scan under explicit sync is paused for the search and resumed
        /// afterwards. A scan that is processing files is waited out first. In any other state the
        /// search runs at once.
        /// </summary>
        public ICollection<SearchResultGeneric> SearchTopicsAndItems(string searchText, bool searchKeywordIndex, SearchFilter excludeFilter, SearchFilter includeFilter, bool onlyFilterItems, bool searchTopics, bool searchItems)
        {
            bool resumeScan = false;

            // Parses the raw text for filter and relevance parts, but only the cleaned SearchText
            // of the result is used below.
            SearchFilterRelevanceParsed parsedSearchFilterAndRelevantParts = SearchFilterParsing.ParseSearchTextFilterAndRelevantPartsFromSearchString(searchText, GlobalsAkin.InfoTypesMap);
            searchText = parsedSearchFilterAndRelevantParts.SearchText;

            // resumeScan records that this call made the pause, so only a pause made here is
            // undone afterwards; a scan in any other state is left as it was found.
            if (ScanManager.Instance.ScanStatus.StatusType == ScanStatusTypes.Idle 
                && ScanManager.Instance.ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Explicit)
            {
                resumeScan = true;
                ScanManager.Instance.PauseProcessing();
                // Sleeps 0.1 seconds after pausing, before the index is queried.
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(.1));
            }
            else if (ScanManager.Instance.ScanStatus.StatusType == ScanStatusTypes.ProcessingFiles)
            {
                WaitUntilFileProcessingComplete();
            }
            // The search runs only after any pause or wait above has finished.
            try
            {
                return SearchIndexManager.SearchForTopicsAndItems(searchText, searchKeywordIndex, excludeFilter, includeFilter, onlyFilterItems, searchTopics, searchItems);
            }
            finally
            {
                if (resumeScan == true)
                {
                    // Resumes the scan this call paused, retrying every three seconds until
                    // ResumeProcessing reports success, so the method never returns while its own
                    // pause is still in place.
                    bool resumed = false;
                    while (resumed == false)
                    {
                        resumed = ScanManager.Instance.ResumeProcessing();
                        if (resumed == false)
                        {
                            System.Threading.Thread.Sleep(TimeSpan.FromSeconds(3));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Follows the same pause, wait and resume flow as the overload above, but also passes
        /// resultSetRelevanceType to the index search. Any change to the scan coordination has to
        /// be made in both overloads.
        /// </summary>
        public ICollection<SearchResultGeneric> SearchTopicsAndItems(string searchText, bool searchKeywordIndex, SearchFilter excludeFilter, SearchFilter includeFilter, bool onlyFilterItems, bool searchTopics, bool searchItems, IFuzzyRelevanceType resultSetRelevanceType)
        {
            bool resumeScan = false;
            SearchFilterRelevanceParsed parsedSearchFilterAndRelevantParts = SearchFilterParsing.ParseSearchTextFilterAndRelevantPartsFromSearchString(searchText, GlobalsAkin.InfoTypesMap);
            searchText = parsedSearchFilterAndRelevantParts.SearchText;
            if (ScanManager.Instance.ScanStatus.StatusType == ScanStatusTypes.Idle 
                && ScanManager.Instance.ScanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Explicit)
            {
                resumeScan = true;
                ScanManager.Instance.PauseProcessing();
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(.1));
            }
            else if (ScanManager.Instance.ScanStatus.StatusType == ScanStatusTypes.ProcessingFiles)
            {
                WaitUntilFileProcessingComplete();
            }
            try
            {
                return SearchIndexManager.SearchForTopicsAndItems(searchText, searchKeywordIndex, excludeFilter, includeFilter, onlyFilterItems, searchTopics, searchItems, resultSetRelevanceType);
            }
            finally
            {
                // Resumes only a pause made by this call, retrying every three seconds until
                // ScanManager accepts.
                if (resumeScan == true)
                {
                    bool resumed = false;
                    while (resumed == false)
                    {
                        resumed = ScanManager.Instance.ResumeProcessing();
                        if (resumed == false)
                        {
                            System.Threading.Thread.Sleep(TimeSpan.FromSeconds(3));
                        }
                    }
                }
            }
        }
    }
}
