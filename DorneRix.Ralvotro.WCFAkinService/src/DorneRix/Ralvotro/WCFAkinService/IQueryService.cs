/*
 * Declares the WCF service contract through which a client, such as the add-in, talks to the
 * program. The client uses it to show the UI and pass it searches, to register client instances
 * and opened or closed items, and to send emails, contacts, tasks, notes and calendar events for
 * indexing. It also reports scan progress and reads or changes topics, items and relations.
 * One-way operations are notifications that return at once, with no result and no fault. Every
 * other operation is two-way, so the caller blocks until the reply arrives and receives service
 * faults as exceptions. Arguments reach the service as serialized copies, so the caller sees the
 * service's changes only through return values or out parameters.
 */
using System.Collections.Generic;
using System.ServiceModel;
using DorneRix.Ralvotro.ProcessManagement;
using DorneRix.Ralvotro.WCFSharedContracts;
using DorneRix.Ralvotro.CommonTypes;
using System.ServiceModel.Description;
using DorneRix.Ralvotro.WCFOutlookService;

namespace DorneRix.Ralvotro.WCFAkinService
{
	/// <summary>
	/// Service Contract for Query Service.
	/// </summary>
	[ServiceContract()]
	public interface IQueryService
	{
		/// <summary>
		/// One-way operations return before the app handles them, so faults in the handler are not
		/// reported to the caller.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void ShowAkin();
		/// <summary>
		/// Without IsOneWay the default is two-way, so the client waits until the search text has
		/// been handed to the UI.
		/// </summary>
		[OperationContract()]
		void SendSearchQueryToAkinUI(string searchText, int newLocationX, int newLocationY);
		/// <summary>
		/// Two-way because the client needs the returned ClientServiceInstance;
		/// currentClientServiceAddress is the address later passed to
		/// UnRegisterClientServiceInstance.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		ClientServiceInstance RegisterClientServiceInstance(ClientServiceType clientServiceType, ICollection<string> setClientItems, string currentClientServiceAddress);
		/// <summary>
		/// One-way, so the caller sends it and moves on, and gets no reply or fault even if the
		/// service cannot handle it.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void UnRegisterClientServiceInstance(string clientServiceInstanceAddress);
		/// <summary>
		/// The whole InfoObjectRalvotro is serialized. A derived type such as PersonItem can only
		/// travel in this parameter if the serializer knows that type.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void RegisterOpenedItem(InfoObjectRalvotro openedItem);
		[OperationContract(IsOneWay = true)]
		void RegisterClosedItem(InfoObjectRalvotro closedItem);
		/// <summary>
		/// One-way like the other surface operations, so the caller gets no result telling whether
		/// the object was placed at the given location.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void AddObjectToStickySurfaceAtLocation(InfoObjectRalvotro objectToAdd, int xLocation, int yLocation);
		[OperationContract(IsOneWay = true)]
		void ClearDragSurface();
		[OperationContract(IsOneWay = true)]
		void AddRecentObject(InfoObjectRalvotro recentObject);
		[OperationContract(IsOneWay = false)]
		InfoObjectRalvotro GetTopicById(uint infoObjectId, uint contextRelationId, uint parentContextRelationId, bool isTargetOfRelation, bool tryPopulateRelations);
		/// <summary>
		/// Shares its parameter and return types with the two operations below. Each is a separate
		/// two-way call, so fetching all three kinds costs three round trips.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		ICollection<InfoObjectRalvotro> GetAllAddressesForPersonOrOrg(InfoObjectRalvotro personOrOrg);
		[OperationContract(IsOneWay = false)]
		ICollection<InfoObjectRalvotro> GetAllEmailAddressesForPersonOrOrg(InfoObjectRalvotro personOrOrg);
		[OperationContract(IsOneWay = false)]
		ICollection<InfoObjectRalvotro> GetAllPhoneNumbersForPersonOrOrg(InfoObjectRalvotro personOrOrg);
		[OperationContract(IsOneWay = false)]
		AssociateMoveObjectResult AssociateObject(InfoObjectRalvotro sourceObject, InfoObjectRalvotro targetObject, bool doMove, bool isLinked, bool associateChildren);
		[OperationContract(IsOneWay = false)]
		InfoObjectRalvotro GetInfoObjectById(uint infoObjectId, uint contextRelationId);
		/// <summary>
		/// Returns bool rather than void. A false reply is an ordinary answer, while a failure in
		/// the service reaches the client as a fault exception instead.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		bool SendMessage(WcfMessageClientServer message);
		[OperationContract(IsOneWay = false)]
		bool CheckMessageEnqueuedOrProcessing(string messageId);
		/// <summary>
		/// The single and batch indexing operations each return one bool. A batch is therefore
		/// acknowledged as a whole, with no result per item.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		bool AddNewEmailForIndexing(EmailItemAkin email);
		/// <summary>
		/// processIndividually exists only on the contract; the matching delegate has no such
		/// parameter, so the service must decide how to use it before forwarding.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		bool AddNewEmailsForIndexing(ICollection<EmailItemAkin> emails, bool processIndividually);
		[OperationContract(IsOneWay = false)]
		bool AddNewContactForIndexing(InfoObjectRalvotro contact);
		[OperationContract(IsOneWay = false)]
		bool AddNewContactsForIndexing(ICollection<InfoObjectRalvotro> contacts);
		[OperationContract(IsOneWay = false)]
		bool UpdateIndexedContact(InfoObjectRalvotro contact);
		[OperationContract(IsOneWay = false)]
		bool AddNewTaskForIndexing(TaskItem task);
		[OperationContract(IsOneWay = false)]
		bool AddNewTasksForIndexing(ICollection<TaskItem> tasks);
		[OperationContract(IsOneWay = false)]
		bool UpdateIndexedTask(TaskItem task);
		[OperationContract(IsOneWay = false)]
		bool AddNewNoteForIndexing(NoteItem note);
		[OperationContract(IsOneWay = false)]
		bool UpdateIndexedNote(NoteItem note);
		[OperationContract(IsOneWay = false)]
		bool AddNewNotesForIndexing(ICollection<NoteItem> notes);
		[OperationContract(IsOneWay = false)]
		bool AddNewCalendarEventForIndexing(EventItem calendarEvent);
		[OperationContract(IsOneWay = false)]
		bool AddNewCalendarEventsForIndexing(ICollection<EventItem> calendarEvents);
		[OperationContract(IsOneWay = false)]
		bool UpdateIndexedCalendarEvent(EventItem calendarEvent);
		/// <summary>
		/// One-way, so a scan reporting progress never waits on the service and hears nothing if
		/// the report is not handled.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void NotifyOutlookScanProgress(int progressCount, string itemName);
		/// <summary>
		/// subScanType is also contract-only; the delegate receives just indexResult.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void NotifyOutlookSubScanComplete(SubScanTypes subScanType, OutlookIndexingResult indexResult);
		/// <summary>
		/// Two-way by default, unlike the other notifications, so the caller waits until the
		/// service has handled it.
		/// </summary>
		[OperationContract()]
		void NotifyNewEmailCacheFileReady();
		[OperationContract(IsOneWay = false)]
		AddAkinItemResult AddEmailItemToAkinTopic(InfoObjectRalvotro topic, EmailItemAkin emailItem);
		[OperationContract(IsOneWay = false)]
		InfoObjectRalvotro GetAkinItem(string filePath, string outlookEntryId);
		[OperationContract(IsOneWay = false)]
		ICollection<Relation> GetAllRelationsForObject(uint infoObjectId);
		/// <summary>
		/// Unlike the neighbouring lookups, this one takes a whole Relation rather than an id.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		InfoObjectRalvotro GetRootTopic(Relation relation);
		/// <summary>
		/// WCF returns out parameters to the client alongside the result, which only works because
		/// this operation is two-way.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		ICollection<InfoObjectRalvotro> GetAllMembersOfTopic(InfoObjectRalvotro topic, bool getCustomOrdering, bool itemsOnly, 
			bool addTopicItemHybridAsSelfMember, out InfoObjectRalvotro newTopicInst);
		[OperationContract(IsOneWay = false)]
		ICollection<InfoObjectRalvotro> GetNonCategorizedItems();
		/// <summary>
		/// Declared as IEnumerable, but WCF enumerates it while serializing the reply. The client
		/// gets every result at once rather than a lazy sequence, and any error raised during that
		/// enumeration happens after the method body has returned.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		IEnumerable<InfoObjectRalvotro> GetTopicsFiltered(ICollection<uint> idFilterList, bool rootTopicsOnly);
		[OperationContract(IsOneWay = false)]
		ICollection<InfoObjectRalvotro> GetChildTopics(uint parentContextRelationId, bool useCustomOrder, string contextPath);
		[OperationContract(IsOneWay = false)]
		UpdateInfoObjectResult UpdateInfoObject(InfoObjectRalvotro objToUpdate, ToDoDeadlineTypes todoType, bool updateName, bool isItemToTopic, bool updateKeyWords);
		/// <summary>
		/// Declared two-way with a void result, so the client still waits for the open request to
		/// finish and receives any fault.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		void OpenItemInAkin(InfoObjectRalvotro itemToOpen);
		/// <summary>
		/// The generic overload at the end of the contract drops onlyGetFirstInstanceOfItems and
		/// adds searchKeywordIndex. It keeps the other filters and flags in the same order.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		ICollection<InfoObjectSearchCompareResult> SearchTopicsAndItems(string searchText, SearchFilter excludeFilter, SearchFilter includeFilter, bool onlyFilterItems, bool searchTopics, bool searchItems, bool onlyGetFirstInstanceOfItems);
		[OperationContract(IsOneWay = false)]
		Relation GetFirstRelationForObject(uint infoObjectId);
		[OperationContract(IsOneWay = false)]
		Relation GetContextRelationForObject(uint infoObjectId, uint contextRelationId);
		[OperationContract(IsOneWay = false)]
		ICollection<InfoObjectRalvotro> GetCreateCompositeDocQueueItem();
		// The rest of the data-access contract (IDataAccess) the add-in reaches the program's data by; the
		// program passes each call to its own DataAccess, isUserRequestingData included.
		[OperationContract(IsOneWay = false)]
		ScanStatus GetScanStatus();
		[OperationContract(IsOneWay = false)]
		ProcessSyncType GetProcessSyncType();
		/// <summary>
		/// Pause and resume are two-way void calls. The caller waits until the service has handled
		/// each one and sees a fault if it throws.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		void PauseScanProcessing();
		[OperationContract(IsOneWay = false)]
		void ResumeScanProcessing();
		/// <summary>
		/// Each of the begin/end pair is its own call. The contract sets no SessionMode,
		/// IsInitiating or IsTerminating, so WCF itself does not enforce calling them in order.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		void BeginBatchFileRename();
		[OperationContract(IsOneWay = false)]
		void EndBatchFileRename();
		[OperationContract(IsOneWay = false)]
		bool GetDeserializedRelationsExist();
		/// <summary>
		/// Returns void with no out parameter, so whatever relations the service fills stay on the
		/// service side and no data comes back to the client.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		void PopulateRelationsForObject(uint infoObjectId, string contextPath, uint contextRelationId, bool getAllChildRelationsExplicit, bool isUserRequestingData);
		/// <summary>
		/// The nullable DateTime lets the reply carry no date at all, so callers must handle null.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		System.DateTime? GetModifiedDateOfItem(uint infoObjectId, uint parentContextRelationId, bool isUserRequestingData);
		[OperationContract(IsOneWay = false)]
		ICollection<string> GetTermsFromContentIndexByHashIds(ICollection<int> hashIds);
		[OperationContract(IsOneWay = false)]
		int GetMaxToDoPriority();
		[OperationContract(IsOneWay = false)]
		int GetMaxToDoPriorityGrouped();
		[OperationContract(IsOneWay = false)]
		void ClearRecentObjects(ICollection<int> indexesToRemove);
		[OperationContract(IsOneWay = false)]
		void CreateCompositeDocument(ICollection<InfoObjectRalvotro> docParts);
		[OperationContract(IsOneWay = false)]
		ICollection<InfoObjectRalvotro> GetAncestorsOfObject(InfoObjectRalvotro infoObject);
		[OperationContract(IsOneWay = false)]
		ICollection<Item> GetItemsBasedOnIdList(ICollection<uint> infoObjectIds, uint parentContextRelationId, InformationTypesSpecification excludedItemTypes, bool tryPopulateRelations, bool isUserRequestingData);
		[OperationContract(IsOneWay = false)]
		LocationItem CreateNewLocationItem(string locNameAddrOrGPS, InfoObjectRalvotro parentItem, bool isUserRequestingData);
		[OperationContract(IsOneWay = false)]
		PhoneNumberItem CreateNewPhoneNumberItem(string phoneNumber, InfoObjectRalvotro parentItem, bool isUserRequestingData);
		[OperationContract(IsOneWay = false)]
		EmailAddressItem CreateNewEmailAddressItem(string emailAddress, InfoObjectRalvotro parentItem, bool isUserRequestingData);
		/// <summary>
		/// Returns an object of the other type. The caller has to use that returned object, because
		/// the argument it sent was a serialized copy and is unchanged on the client.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		OrganizationItem ConvertPersonToOrganization(PersonItem person, bool isUserRequestingData);
		[OperationContract(IsOneWay = false)]
		PersonItem ConvertOrganizationToPerson(OrganizationItem organization, bool isUserRequestingData);
		/// <summary>
		/// Takes only a name and no isUserRequestingData flag, unlike the other create operations
		/// above.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		PersonItem CreateNewPersonItemObject(string personName);
		[OperationContract(IsOneWay = false)]
		OrganizationItem CreateNewOrganizationItemObject(string orgName);
		[OperationContract(IsOneWay = false)]
		ICollection<InfoObjectRalvotro> GetAllPeopleOrganizations(bool getPeopleOnly, bool getOrgsOnly, bool getPartnersOnly, bool getStakeholdersOnly, bool getCustomersOnly);
		/// <summary>
		/// Returns the same AssociateMoveObjectResult as AssociateObject, but the flags are ordered
		/// differently. Here associatingChildren comes before isLinking, while there isLinked comes
		/// before associateChildren, so positional calls must not be swapped between them.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		AssociateMoveObjectResult ValidateAssociateMoveObject(InfoObjectRalvotro sourceObject, InfoObjectRalvotro targetObject, bool doMove, bool associatingChildren, bool isLinking, bool isUserRequestingData);
		[OperationContract(IsOneWay = false)]
		DeleteRelationResult DeleteRelation(Relation relationToDelete, bool deleteDescendants, bool isUserRequestingData);
		[OperationContract(IsOneWay = false)]
		void DeleteItemFromTopic(Item itemToDelete, bool isUserRequestingData);
		[OperationContract(IsOneWay = false)]
		AddInfoObjectResult AddInfoObject(InfoObjectRalvotro infoObject);
		[OperationContract(IsOneWay = false)]
		ICollection<InfoObjectRalvotro> GetAllPeopleDataPage(long startRow, long endRow);
		[OperationContract(IsOneWay = false)]
		bool GetIsFirstNameUSA(string name);
		[OperationContract(IsOneWay = false)]
		InfoObjectRalvotro GetObjectByContextPath(string contextPath, bool isUserRequestingData);
		/// <summary>
		/// Overloads GetObjectByContextPath with an extra leading id. WCF rejects two operations
		/// with the same name in one contract, so this overload is exposed as
		/// GetObjectByParentIdAndContextPath, and generated clients see that name.
		/// </summary>
		[OperationContract(IsOneWay = false, Name = "GetObjectByParentIdAndContextPath")]
		InfoObjectRalvotro GetObjectByContextPath(uint objectOrParentInfoObjectId, string contextPath, bool isUserRequestingData);
		[OperationContract(IsOneWay = false)]
		InfoObjectRalvotro GetObjectByKeyOrId(uint id, string lookupKey, uint contextRelationId, bool isTopicOnly, bool isUserRequestingData);
		[OperationContract(IsOneWay = false)]
		Item GetItemById(uint itemId, uint parentContextRelationId, bool isUserRequestingData);
		[OperationContract(IsOneWay = false)]
		ICollection<InfoObjectRalvotro> GetSummaryItemsForTopic(uint parentContextRelationId);
		[OperationContract(IsOneWay = false)]
		InfoObjectRalvotro GetRootTopicByName(string topicName, bool isUserRequestingData);
		[OperationContract(IsOneWay = false)]
		InfoObjectRalvotro RefreshTopic(InfoObjectRalvotro topic, bool isUserRequestingData);
		/// <summary>
		/// Returns long, while object ids elsewhere in this contract are uint.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		long AddRelationUnique(RelationTypes relationType, string contextPath, InfoObjectRalvotro sourceObject, uint targetId, bool isSummaryItem, bool isTopicRelation, uint parentContextRelationId, bool isLinked, uint linkedContextRelationId, bool isUserRequestingData);
		[OperationContract(IsOneWay = false)]
		ICollection<Relation> GetToDoItemRelations(InfoObjectRalvotro topicFilter, bool orderByTopicPriority, ToDoDeadlineTypes todoType);
		/// <summary>
		/// Two-way with a void result. The object is sent as a copy, so any properties the service
		/// changes on it are not seen by the caller.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		void UpdateObjectsContextSpecificProperties(InfoObjectRalvotro infoObject);
		/// <summary>
		/// Overloads SearchTopicsAndItems above and returns SearchResultGeneric instead of
		/// InfoObjectSearchCompareResult. The Name keeps the two operation names distinct, so
		/// generated clients call this one SearchTopicsAndItemsGeneric.
		/// </summary>
		[OperationContract(IsOneWay = false, Name = "SearchTopicsAndItemsGeneric")]
		ICollection<SearchResultGeneric> SearchTopicsAndItems(string searchText, bool searchKeywordIndex, SearchFilter excludeFilter, SearchFilter includeFilter, bool onlyFilterItems, bool searchTopics, bool searchItems);

	}
}
