/*
 * Answers the shared data-access contract inside the add-in by passing every request straight to
 * the AkinClient held on Globals.ThisAddIn. Whatever that client returns or throws reaches the
 * caller unchanged. Callers reach the forwarding methods through one lazily created instance
 * exposed by a static property. Most methods take an isUserRequestingData flag that the contract
 * requires but the client calls never receive, so user and background requests behave the same
 * here. The file also defines an empty FolderData class and a record that pairs an Outlook folder
 * with an item index.
 */
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace OutlookAddIn
{
    public class DataAccess : IDataAccess
    {
        /// <summary>
        /// The instance is created on the first read of this property, without a lock. Every later
        /// read returns that same object. It has no fields of its own, so all real state lives in
        /// the client it forwards to.
        /// </summary>
        public static DataAccess Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DataAccess();
                }

                return instance;
            }
        }
        /// <summary>
        /// Stays null until Instance is first read, and is never reset afterwards.
        /// </summary>
        private static DataAccess instance;

        /// <summary>
        /// Shows Ralvotro Main Form
        /// </summary>
        public void ShowAkin()
        {
            // Does nothing itself, so any failure to show the main form comes from the client.
            Globals.ThisAddIn.AkinClient.ShowAkin();
        }

        /// <summary>
        /// Function to Add Info Object to the databse as a Recent Item
        /// </summary>
        /// <param name="recentObject">The Object to add as a recent item.</param>
        /// <param name="isUserRequestingData">Is this a user requested (synchronous) operation.</param>
        public void AddRecentObject(InfoObjectRalvotro recentObject, bool isUserRequestingData)
        {
            // Only the object is forwarded. The isUserRequestingData flag is dropped, so the
            // client cannot tell a user request from a background one.
            Globals.ThisAddIn.AkinClient.AddRecentObject(recentObject);
        }

        /// <summary>
        /// Removes all message wells open on the current surface.
        /// </summary>
        public void ClearDragSurface()
        {
            Globals.ThisAddIn.AkinClient.ClearDragSurface();
        }

        /// <summary>
        /// Function to add an object to the sticky surface at a location.
        /// </summary>
        public void AddObjectToStickySurfaceAtLocation(InfoObjectRalvotro objectToAdd, int xLocation, int yLocation)
        {
            // The coordinates go to the client exactly as received, with no range or sign check at
            // this level.
            Globals.ThisAddIn.AkinClient.AddObjectToStickySurfaceAtLocation(objectToAdd, xLocation, yLocation);
        }

        /// <summary>
        /// Function to Get the ContextRelation for an object.
        /// </summary>
        /// <returns>The relation.</returns>
        public Relation GetContextRelationForObject(uint infoObjectId, uint contextRelationId, bool isUserRequestingData)
        {
            // Both ids are uint and are passed in the same order they arrive, so swapping them at
            // the call site would still compile but ask for a different relation.
            return Globals.ThisAddIn.AkinClient.GetContextRelationForObject(infoObjectId, contextRelationId);
        }


        /// <summary>
        /// Function to Search Items matching the searchText and returns a list of results
        /// </summary>
        /// <param name="searchText">A string that needs to be searched.</param>
        /// <param name="excludeFilter">The exclude filter for search.</param>
        /// <param name="includeFilter">The include filter for search.</param>
        /// <param name="onlyFilterItems">Is search just for items.</param>
        /// <param name="searchTopics">Should Topics be included in search</param>
        /// <param name="searchItems">Should Items be included in search</param>
        /// <param name="onlyGetFirstInstanceOfItems">Should only get first instance of item and not any duplicates.</param>
        /// <returns>A Collection of search results.</returns>
        public System.Collections.Generic.ICollection<InfoObjectSearchCompareResult> SearchTopicsAndItemsCombinedResult(string searchText, SearchFilter excludeFilter, SearchFilter includeFilter, bool onlyFilterItems, bool searchTopics, bool searchItems, bool onlyGetFirstInstanceOfItems)
        {
            // The contract name differs from the client method it calls. All seven arguments keep
            // their order, and five of them are bools, so a mismatch in order would compile
            // silently.
            return Globals.ThisAddIn.AkinClient.SearchTopicsAndItems(searchText, excludeFilter, includeFilter, onlyFilterItems, searchTopics, searchItems, onlyGetFirstInstanceOfItems);
        }


        /// <summary>
        /// Call this method to open an item in the outlook add-in using an easy to use UI.
        /// </summary>
        public void OpenItemInAkin(InfoObjectRalvotro itemToOpen)
        {
            Globals.ThisAddIn.AkinClient.OpenItemInAkin(itemToOpen);
        }

        /// <summary>
        /// Function to get all addresses for the given person or org.
        /// </summary>
        /// <param name="personOrOrg">A PersonItem or an OrganizationItem.</param>
        /// <param name="isUserRequestingData">Is this a user requested (synchronous) operation.</param>
        /// <returns>A Collection of LocationItems that are parents of the PersonItem or OrganizationItem</returns>
        public System.Collections.Generic.ICollection<InfoObjectRalvotro> GetAllAddressesForPersonOrOrg(InfoObjectRalvotro personOrOrg, bool isUserRequestingData)
        {
            // The same forwarding pattern holds for the address, email and phone lookups. The
            // person or organization object is passed through, and the flag is not.
            return Globals.ThisAddIn.AkinClient.GetAllAddressesForPersonOrOrg(personOrOrg);
        }


        /// <summary>
        /// Function to get all email addresses for the given person or org.
        /// </summary>
        /// <param name="personOrOrg">A PersonItem or an OrganizationItem.</param>
        /// <param name="isUserRequestingData">Is this a user requested (synchronous) operation.</param>
        /// <returns>A Collection of EmailAddressItem that are parents of the PersonItem or OrganizationItem</returns>
        public System.Collections.Generic.ICollection<InfoObjectRalvotro> GetAllEmailAddressesForPersonOrOrg(InfoObjectRalvotro personOrOrg, bool isUserRequestingData)
        {
            return Globals.ThisAddIn.AkinClient.GetAllEmailAddressesForPersonOrOrg(personOrOrg);
        }

        /// <summary>
        /// Function to get all phone numers for the given person or org.
        /// </summary>
        /// <param name="personOrOrg">A PersonItem or an OrganizationItem.</param>
        /// <param name="isUserRequestingData">Is this a user requested (synchronous) operation.</param>
        /// <returns>A Collection of PhoneNumberItem that are parents of the PersonItem or OrganizationItem</returns>
        public System.Collections.Generic.ICollection<InfoObjectRalvotro> GetAllPhoneNumbersForPersonOrOrg(InfoObjectRalvotro personOrOrg, bool isUserRequestingData)
        {
            return Globals.ThisAddIn.AkinClient.GetAllPhoneNumbersForPersonOrOrg(personOrOrg);
        }


        /// <summary>
        /// doMove, isLinked and associateChildren are bools passed by position. Their order must
        /// match the client signature exactly, or a move could run as a link without any compile
        /// error.
        /// </summary>
        public AssociateMoveObjectResult AssociateObject(InfoObjectRalvotro sourceObject, InfoObjectRalvotro targetObject, bool doMove, bool isLinked, bool associateChildren, bool isUserRequestingData)
        {
            return Globals.ThisAddIn.AkinClient.AssociateObject(sourceObject, targetObject, doMove, isLinked, associateChildren);
        }


        /// <summary>
        /// Gets a topic by id
        /// </summary>
        public InfoObjectRalvotro GetTopicById(uint infoObjectId, uint contextRelationId, uint parentContextRelationId, bool isTargetOfRelation, bool tryPopulateRelations, bool isUserRequestingData)
        {
            // Three of the bool arguments map by position onto the client call. The last flag,
            // isUserRequestingData, is the only one left out.
            return Globals.ThisAddIn.AkinClient.GetTopicById(infoObjectId, contextRelationId, parentContextRelationId, isTargetOfRelation, tryPopulateRelations);
        }


        public InfoObjectRalvotro GetRootTopic(Relation relation, bool isUserRequestingData)
        {
            // The relation is handed over unchanged, and resolving its root topic is left entirely
            // to the client.
            return Globals.ThisAddIn.AkinClient.GetRootTopic(relation);
        }

        public Relation GetFirstRelationForObject(uint infoObjectId, bool isUserRequestingData)
        {
            return Globals.ThisAddIn.AkinClient.GetFirstRelationForObject(infoObjectId);
        }


        public System.Collections.Generic.ICollection<Relation> GetAllRelationsForObject(uint infoObjectId, bool isUserRequestingData)
        {
            // The result collection is returned directly from the client, not copied, so the
            // caller works with the same object.
            return Globals.ThisAddIn.AkinClient.GetAllRelationsForObject(infoObjectId);
        }


        public System.Collections.Generic.IEnumerable<InfoObjectRalvotro> GetTopicsFiltered(System.Collections.Generic.ICollection<uint> idFilterList, bool rootTopicsOnly, bool isUserRequestingData)
        {
            // The id filter list is passed by reference as given. Whether null or empty means no
            // filter is decided by the client.
            return Globals.ThisAddIn.AkinClient.GetTopicsFiltered(idFilterList, rootTopicsOnly);
        }


        /// <summary>
        /// Gets all child topics of the specified topic.
        /// </summary>
        /// <param name="parentContextRelationId">The parent context relation id</param>
        /// <param name="useCustomOrder">Determines if the full relation is set in expectation of custom ordering.</param>
        /// <param name="contextPath">Only pass context path if the Relation is false, use empty string otherwise.</param>
        public System.Collections.Generic.ICollection<InfoObjectRalvotro> GetChildTopics(uint parentContextRelationId, bool useCustomOrder, string contextPath, bool isUserRequestingData)
        {
            // contextPath is forwarded untouched. When the relation path is not in use, the caller
            // is the one expected to pass an empty string.
            return Globals.ThisAddIn.AkinClient.GetChildTopics(parentContextRelationId, useCustomOrder, contextPath);
        }


        public System.Collections.Generic.ICollection<InfoObjectRalvotro> GetAllMembersOfTopic(InfoObjectRalvotro topic, bool getCustomOrdering, bool itemsOnly, bool addTopicItemHybridAsSelfMember, out InfoObjectRalvotro newTopicInst, bool isUserRequestingData)
        {
            // The client's out parameter hands back the new topic instance, if any.
            newTopicInst = null;
            return Globals.ThisAddIn.AkinClient.GetAllMembersOfTopic(topic, getCustomOrdering, itemsOnly, addTopicItemHybridAsSelfMember, out newTopicInst);
        }


        public System.Collections.Generic.ICollection<InfoObjectRalvotro> GetNonCategorizedItems()
        {
            // The signature has no isUserRequestingData flag, unlike its neighbours, so this call
            // matches the client method one to one.
            return Globals.ThisAddIn.AkinClient.GetNonCategorizedItems();
        }

        public UpdateInfoObjectResult UpdateInfoObject(InfoObjectRalvotro objToUpdate, ToDoDeadlineTypes todoType, bool updateName, bool isItemToTopic, bool updateKeyWords, bool isUserRequestingData)
        {
            return Globals.ThisAddIn.AkinClient.UpdateInfoObject(objToUpdate, todoType, updateName, isItemToTopic, updateKeyWords);
        }

        // The members below complete the contract. Outlook lookups go to the add-in's own Outlook query service; the
        // rest go to the program's query service through the client, as the ones above do.

        public ClientServiceResponse OpenOutlookItemForViewing(string entryId)
        {
            return Globals.ThisAddIn.OutlookQueryService.OpenOutlookItemForViewing(entryId);
        }

        public void CreateContactItem(ContactComplete grpContact)
        {
            Globals.ThisAddIn.CreateContactItemInOutlook(grpContact);
        }

        public EmailItemAkin GetOutlookEmailItem(string entryId, string storeId)
        {
            return Globals.ThisAddIn.OutlookQueryService.GetEmailItemByEntryId(entryId, storeId);
        }

        public void SetSelectedOutlookItemInFolder(string folderEntryId, string itemEntryId)
        {
            Globals.ThisAddIn.OutlookQueryService.SetSelectedItemInFolder(folderEntryId, itemEntryId);
        }

        public ContactComplete GetOutlookContactComplete(string entryId, string storeId)
        {
            return Globals.ThisAddIn.OutlookQueryService.GetContactItemByEntryId(entryId, storeId);
        }

        public TaskItem GetOutlookTaskItem(string entryId, string storeId)
        {
            return Globals.ThisAddIn.OutlookQueryService.GetTaskItemByEntryId(entryId, storeId);
        }

        public NoteItem GetOutlookNoteItem(string entryId, string storeId)
        {
            return Globals.ThisAddIn.OutlookQueryService.GetNoteItemByEntryId(entryId, storeId);
        }

        public EventItem GetOutlookCalendarItem(string entryId, string storeId)
        {
            return Globals.ThisAddIn.OutlookQueryService.GetCalendarItemByEntryId(entryId, storeId);
        }

        public ScanStatus GetScanStatus() { return Globals.ThisAddIn.AkinClient.CallAkinService(q => q.GetScanStatus()); }
        public ProcessSyncType GetProcessSyncType() { return Globals.ThisAddIn.AkinClient.CallAkinService(q => q.GetProcessSyncType()); }
        public void PauseScanProcessing() { Globals.ThisAddIn.AkinClient.CallAkinService(q => q.PauseScanProcessing()); }
        public void ResumeScanProcessing() { Globals.ThisAddIn.AkinClient.CallAkinService(q => q.ResumeScanProcessing()); }
        public void BeginBatchFileRename() { Globals.ThisAddIn.AkinClient.CallAkinService(q => q.BeginBatchFileRename()); }
        public void EndBatchFileRename() { Globals.ThisAddIn.AkinClient.CallAkinService(q => q.EndBatchFileRename()); }
        public bool GetDeserializedRelationsExist() { return Globals.ThisAddIn.AkinClient.CallAkinService(q => q.GetDeserializedRelationsExist()); }
        public void PopulateRelationsForObject(uint infoObjectId, string contextPath, uint contextRelationId, bool getAllChildRelationsExplicit, bool isUserRequestingData) { Globals.ThisAddIn.AkinClient.CallAkinService(q => q.PopulateRelationsForObject(infoObjectId, contextPath, contextRelationId, getAllChildRelationsExplicit, isUserRequestingData)); }
        public System.DateTime? GetModifiedDateOfItem(uint infoObjectId, uint parentContextRelationId, bool isUserRequestingData) { return Globals.ThisAddIn.AkinClient.CallAkinService(q => q.GetModifiedDateOfItem(infoObjectId, parentContextRelationId, isUserRequestingData)); }
        public System.Collections.Generic.ICollection<string> GetTermsFromContentIndexByHashIds(System.Collections.Generic.ICollection<int> hashIds) { return Globals.ThisAddIn.AkinClient.CallAkinService(q => q.GetTermsFromContentIndexByHashIds(hashIds)); }
        public int GetMaxToDoPriority() { return Globals.ThisAddIn.AkinClient.CallAkinService(q => q.GetMaxToDoPriority()); }
        public int GetMaxToDoPriorityGrouped() { return Globals.ThisAddIn.AkinClient.CallAkinService(q => q.GetMaxToDoPriorityGrouped()); }
        public void ClearRecentObjects(System.Collections.Generic.ICollection<int> indexesToRemove) { Globals.ThisAddIn.AkinClient.CallAkinService(q => q.ClearRecentObjects(indexesToRemove)); }
        public void CreateCompositeDocument(System.Collections.Generic.ICollection<InfoObjectRalvotro> docParts) { Globals.ThisAddIn.AkinClient.CallAkinService(q => q.CreateCompositeDocument(docParts)); }
        public System.Collections.Generic.ICollection<InfoObjectRalvotro> GetAncestorsOfObject(InfoObjectRalvotro infoObject) { return Globals.ThisAddIn.AkinClient.CallAkinService(q => q.GetAncestorsOfObject(infoObject)); }
        public System.Collections.Generic.ICollection<Item> GetItemsBasedOnIdList(System.Collections.Generic.ICollection<uint> infoObjectIds, uint parentContextRelationId, InformationTypesSpecification excludedItemTypes, bool tryPopulateRelations, bool isUserRequestingData) { return Globals.ThisAddIn.AkinClient.CallAkinService(q => q.GetItemsBasedOnIdList(infoObjectIds, parentContextRelationId, excludedItemTypes, tryPopulateRelations, isUserRequestingData)); }
        public LocationItem CreateNewLocationItem(string locNameAddrOrGPS, InfoObjectRalvotro parentItem, bool isUserRequestingData) { return Globals.ThisAddIn.AkinClient.CallAkinService(q => q.CreateNewLocationItem(locNameAddrOrGPS, parentItem, isUserRequestingData)); }
        public PhoneNumberItem CreateNewPhoneNumberItem(string phoneNumber, InfoObjectRalvotro parentItem, bool isUserRequestingData) { return Globals.ThisAddIn.AkinClient.CallAkinService(q => q.CreateNewPhoneNumberItem(phoneNumber, parentItem, isUserRequestingData)); }
        public EmailAddressItem CreateNewEmailAddressItem(string emailAddress, InfoObjectRalvotro parentItem, bool isUserRequestingData) { return Globals.ThisAddIn.AkinClient.CallAkinService(q => q.CreateNewEmailAddressItem(emailAddress, parentItem, isUserRequestingData)); }
        public OrganizationItem ConvertPersonToOrganization(PersonItem person, bool isUserRequestingData) { return Globals.ThisAddIn.AkinClient.CallAkinService(q => q.ConvertPersonToOrganization(person, isUserRequestingData)); }
        public PersonItem ConvertOrganizationToPerson(OrganizationItem organization, bool isUserRequestingData) { return Globals.ThisAddIn.AkinClient.CallAkinService(q => q.ConvertOrganizationToPerson(organization, isUserRequestingData)); }
        public PersonItem CreateNewPersonItemObject(string personName) { return Globals.ThisAddIn.AkinClient.CallAkinService(q => q.CreateNewPersonItemObject(personName)); }
        public OrganizationItem CreateNewOrganizationItemObject(string orgName) { return Globals.ThisAddIn.AkinClient.CallAkinService(q => q.CreateNewOrganizationItemObject(orgName)); }
        public System.Collections.Generic.ICollection<InfoObjectRalvotro> GetAllPeopleOrganizations(bool getPeopleOnly, bool getOrgsOnly, bool getPartnersOnly, bool getStakeholdersOnly, bool getCustomersOnly) { return Globals.ThisAddIn.AkinClient.CallAkinService(q => q.GetAllPeopleOrganizations(getPeopleOnly, getOrgsOnly, getPartnersOnly, getStakeholdersOnly, getCustomersOnly)); }
        // A move is an association that moves the children too, as in the program; a topic copy needs no data.
        public AssociateMoveObjectResult MoveObject(InfoObjectRalvotro sourceObject, InfoObjectRalvotro targetObject, bool isLinked, bool isUserRequestingData) { return AssociateObject(sourceObject, targetObject, true, isLinked, true, isUserRequestingData); }
        public AssociateMoveObjectResult ValidateAssociateMoveObject(InfoObjectRalvotro sourceObject, InfoObjectRalvotro targetObject, bool doMove, bool associatingChildren, bool isLinking, bool isUserRequestingData) { return Globals.ThisAddIn.AkinClient.CallAkinService(q => q.ValidateAssociateMoveObject(sourceObject, targetObject, doMove, associatingChildren, isLinking, isUserRequestingData)); }
        public DeleteRelationResult DeleteRelation(Relation relationToDelete, bool deleteDescendants, bool isUserRequestingData) { return Globals.ThisAddIn.AkinClient.CallAkinService(q => q.DeleteRelation(relationToDelete, deleteDescendants, isUserRequestingData)); }
        public void DeleteItemFromTopic(Item itemToDelete, bool isUserRequestingData) { Globals.ThisAddIn.AkinClient.CallAkinService(q => q.DeleteItemFromTopic(itemToDelete, isUserRequestingData)); }
        public AddInfoObjectResult AddInfoObject(InfoObjectRalvotro infoObject) { return Globals.ThisAddIn.AkinClient.CallAkinService(q => q.AddInfoObject(infoObject)); }
        public System.Collections.Generic.ICollection<InfoObjectRalvotro> GetAllPeopleDataPage(long startRow, long endRow) { return Globals.ThisAddIn.AkinClient.CallAkinService(q => q.GetAllPeopleDataPage(startRow, endRow)); }
        public bool GetIsFirstNameUSA(string name) { return Globals.ThisAddIn.AkinClient.CallAkinService(q => q.GetIsFirstNameUSA(name)); }
        public InfoObjectRalvotro GetObjectByContextPath(string contextPath, bool isUserRequestingData) { return Globals.ThisAddIn.AkinClient.CallAkinService(q => q.GetObjectByContextPath(contextPath, isUserRequestingData)); }
        public InfoObjectRalvotro GetObjectByContextPath(uint objectOrParentInfoObjectId, string contextPath, bool isUserRequestingData) { return Globals.ThisAddIn.AkinClient.CallAkinService(q => q.GetObjectByContextPath(objectOrParentInfoObjectId, contextPath, isUserRequestingData)); }
        public InfoObjectRalvotro GetObjectByKeyOrId(uint id, string lookupKey, uint contextRelationId, bool isTopicOnly, bool isUserRequestingData) { return Globals.ThisAddIn.AkinClient.CallAkinService(q => q.GetObjectByKeyOrId(id, lookupKey, contextRelationId, isTopicOnly, isUserRequestingData)); }
        public Item GetItemById(uint itemId, uint parentContextRelationId, bool isUserRequestingData) { return Globals.ThisAddIn.AkinClient.CallAkinService(q => q.GetItemById(itemId, parentContextRelationId, isUserRequestingData)); }
        public System.Collections.Generic.ICollection<InfoObjectRalvotro> GetSummaryItemsForTopic(uint parentContextRelationId) { return Globals.ThisAddIn.AkinClient.CallAkinService(q => q.GetSummaryItemsForTopic(parentContextRelationId)); }
        public InfoObjectRalvotro GetRootTopicByName(string topicName, bool isUserRequestingData) { return Globals.ThisAddIn.AkinClient.CallAkinService(q => q.GetRootTopicByName(topicName, isUserRequestingData)); }
        public InfoObjectRalvotro RefreshTopic(InfoObjectRalvotro topic, bool isUserRequestingData) { return Globals.ThisAddIn.AkinClient.CallAkinService(q => q.RefreshTopic(topic, isUserRequestingData)); }
        public InfoObjectRalvotro CopyTopic(InfoObjectRalvotro topicToCopy) { return ObjectCloning.CopyTopic(topicToCopy); }
        public long AddRelationUnique(RelationTypes relationType, string contextPath, InfoObjectRalvotro sourceObject, uint targetId, bool isSummaryItem, bool isTopicRelation, uint parentContextRelationId, bool isLinked, uint linkedContextRelationId, bool isUserRequestingData) { return Globals.ThisAddIn.AkinClient.CallAkinService(q => q.AddRelationUnique(relationType, contextPath, sourceObject, targetId, isSummaryItem, isTopicRelation, parentContextRelationId, isLinked, linkedContextRelationId, isUserRequestingData)); }
        public System.Collections.Generic.ICollection<Relation> GetToDoItemRelations(InfoObjectRalvotro topicFilter, bool orderByTopicPriority, ToDoDeadlineTypes todoType) { return Globals.ThisAddIn.AkinClient.CallAkinService(q => q.GetToDoItemRelations(topicFilter, orderByTopicPriority, todoType)); }
        public void UpdateObjectsContextSpecificProperties(InfoObjectRalvotro infoObject) { Globals.ThisAddIn.AkinClient.CallAkinService(q => q.UpdateObjectsContextSpecificProperties(infoObject)); }
        public System.Collections.Generic.ICollection<SearchResultGeneric> SearchTopicsAndItems(string searchText, bool searchKeywordIndex, SearchFilter excludeFilter, SearchFilter includeFilter, bool onlyFilterItems, bool searchTopics, bool searchItems) { return Globals.ThisAddIn.AkinClient.CallAkinService(q => q.SearchTopicsAndItems(searchText, searchKeywordIndex, excludeFilter, includeFilter, onlyFilterItems, searchTopics, searchItems)); }
    }


    /// <summary>
    /// Has no fields or behaviour. The explicit constructor does nothing beyond what a default one
    /// would do.
    /// </summary>
    public class FolderData
    {
        public FolderData()
        {
        }
    }


    /// <summary>
    /// This record stores a Outlook.MAPiFolder and an int value for the last received index.
    /// </summary>
    public class FolderItemIndexRecord
    {
        /// <summary>
        /// Holds the Outlook folder reference exactly as given to the constructor. Both properties
        /// have public setters, so they can be replaced later.
        /// </summary>
        public Microsoft.Office.Interop.Outlook.MAPIFolder Folder { get; set; }
        /// <summary>
        /// The index is stored as given. Neither the constructor nor the setter checks it against
        /// the folder's item count.
        /// </summary>
        public int ItemIndex { get; set; }

        public FolderItemIndexRecord(Microsoft.Office.Interop.Outlook.MAPIFolder setFolder, int setItemIndex)
        {
            Folder = setFolder;
            ItemIndex = setItemIndex;
        }
    }
}
