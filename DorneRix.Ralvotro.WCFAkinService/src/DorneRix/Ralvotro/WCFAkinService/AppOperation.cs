/*
 * Declares delegate types that set the signatures for application-side operations: showing and
 * clearing UI surfaces, placing an object at x/y coordinates, updating or associating
 * InfoObjectRalvotro objects, attaching email to a topic, and handing emails, contacts, tasks,
 * notes and calendar events to indexing. The types hold no logic; any method whose parameters and
 * return type match can be bound and invoked through them. Each indexing kind has single-item and
 * collection forms, all but email also have an update form, and every one returns bool.
 */
using System.Collections.Generic;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.WCFAkinService
{
	public delegate void AppOperationAddRecentObjectDelegate(InfoObjectRalvotro recentObject);

	/// <summary>
	/// The coordinates are plain ints; the delegate type enforces no range, so any bounds check
	/// belongs to the bound method.
	/// </summary>
	public delegate void AppOperationAddObjectToStickySurfaceAtLocationDelegate(InfoObjectRalvotro objectToAdd, int xLocation, int yLocation);

	public delegate void AppOperationShowAkinDelegate();

	public delegate void AppOperationClearDragSurfaceDelegate();
	/// <summary>
	/// If several methods are combined into one instance of this or any other non-void delegate
	/// here, invoking it runs them in order and returns only the last one's result.
	/// </summary>
	public delegate UpdateInfoObjectResult AppOperationUpdateInfoObjectDelegate(InfoObjectRalvotro objToUpdate, ToDoDeadlineTypes todoType, bool updateName, bool isItemToTopic, bool updateKeyWords);
	public delegate AssociateMoveObjectResult AppOperationAssociateObjectDelegate(InfoObjectRalvotro sourceObject, InfoObjectRalvotro targetObject, bool doMove, bool isLinked, bool associateChildren);
	public delegate AddAkinItemResult AppOperationAddEmailItemToTopicDelegate(InfoObjectRalvotro topic, EmailItemAkin emailItem);

	public delegate void AppOperationOpenItemInAkinDelegate(InfoObjectRalvotro itemToOpen);

	public delegate bool AppOperationAddNewEmailForIndexingDelegate(EmailItemAkin email);
	/// <summary>
	/// The collection is passed as a reference, so the bound method works on the caller's own
	/// instance rather than a copy.
	/// </summary>
	public delegate bool AppOperationAddNewEmailsForIndexingDelegate(ICollection<EmailItemAkin> emails);
	public delegate bool AppOperationAddNewContactForIndexingDelegate(InfoObjectRalvotro contact);
	public delegate bool AppOperationAddNewContactsForIndexingDelegate(ICollection<InfoObjectRalvotro> contacts);
	public delegate bool AppOperationUpdateIndexedContactDelegate(InfoObjectRalvotro contact);
	public delegate bool AppOperationAddNewTaskForIndexingDelegate(TaskItem task);
	public delegate bool AppOperationAddNewTasksForIndexingDelegate(ICollection<TaskItem> tasks);
	public delegate bool AppOperationUpdateIndexedTaskDelegate(TaskItem task);
	public delegate bool AppOperationAddNewNoteForIndexingDelegate(NoteItem note);
	public delegate bool AppOperationUpdateIndexedNoteDelegate(NoteItem note);
	public delegate bool AppOperationAddNewNotesForIndexingDelegate(ICollection<NoteItem> notes);
	public delegate bool AppOperationAddNewCalendarEventForIndexingDelegate(EventItem calendarEvent);
	public delegate bool AppOperationAddNewCalendarEventsForIndexingDelegate(ICollection<EventItem> calendarEvents);
	public delegate bool AppOperationUpdateIndexedCalendarEventDelegate(EventItem calendarEvent);

	public delegate ScanReceiveModes AppOperationGetScanReceiveModeDelegate();

	/// <summary>
	/// Returns void, so the invoker gets no sign that the progress report was handled.
	/// </summary>
	public delegate void AppOperationNotifyOutlookScanProgressDelegate(int progressCount, string itemName);
	public delegate void AppOperationNotifyOutlookSubScanCompleteDelegate(OutlookIndexingResult indexResult);

}
