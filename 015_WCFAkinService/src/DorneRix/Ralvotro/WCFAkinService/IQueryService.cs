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
		[OperationContract(IsOneWay = true)]
		void UnRegisterClientServiceInstance(string clientServiceInstanceAddress);
		[OperationContract(IsOneWay = true)]
		void RegisterOpenedItem(InfoObjectRalvotro openedItem);
		[OperationContract(IsOneWay = true)]
		void RegisterClosedItem(InfoObjectRalvotro closedItem);
		[OperationContract(IsOneWay = true)]
		void AddObjectToStickySurfaceAtLocation(InfoObjectRalvotro objectToAdd, int xLocation, int yLocation);
		[OperationContract(IsOneWay = true)]
		void ClearDragSurface();
		[OperationContract(IsOneWay = true)]
		void AddRecentObject(InfoObjectRalvotro recentObject);
		[OperationContract(IsOneWay = false)]
		InfoObjectRalvotro GetTopicById(uint infoObjectId, uint contextRelationId, uint parentContextRelationId, bool isTargetOfRelation, bool tryPopulateRelations);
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
		[OperationContract(IsOneWay = false)]
		bool SendMessage(WcfMessageClientServer message);
		[OperationContract(IsOneWay = false)]
		bool CheckMessageEnqueuedOrProcessing(string messageId);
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
		[OperationContract(IsOneWay = false)]
		ICollection<InfoObjectSearchCompareResult> SearchTopicsAndItems(string searchText, SearchFilter excludeFilter, SearchFilter includeFilter, bool onlyFilterItems, bool searchTopics, bool searchItems, bool onlyGetFirstInstanceOfItems);
		[OperationContract(IsOneWay = false)]
		Relation GetFirstRelationForObject(uint infoObjectId);
		[OperationContract(IsOneWay = false)]
		Relation GetContextRelationForObject(uint infoObjectId, uint contextRelationId);
		[OperationContract(IsOneWay = false)]
		ICollection<InfoObjectRalvotro> GetCreateCompositeDocQueueItem();

	}
}
