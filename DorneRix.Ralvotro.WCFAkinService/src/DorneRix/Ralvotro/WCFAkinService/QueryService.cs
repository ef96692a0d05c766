/*
 * Acts as a single WCF service object that other processes call into, and passes almost every call
 * on to handler delegates or an IDataAccess object that the host program attaches after
 * construction. When nothing is attached, calls return null, false, a default value or nothing.
 * Items to index arrive one at a time or in collections. Depending on the scan receive mode and
 * the batch size, they go straight to a handler or into one of five per-type queues, which
 * thread-pool tasks drain when the five-second timer, a batch add or a sub-scan completion calls
 * for it. Volatile busy flags mark each type's drain, and the completion notice waits on them. A
 * second, ten-minute timer probes registered client service instances over a named pipe and drops
 * those that do not answer.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using DorneRix.Ralvotro.WCFSharedContracts;
using System.ServiceModel;
using System.Diagnostics;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.ProcessManagement;
using System.Timers;
using System.Threading;
using System.Threading.Tasks;
using DorneRix.Ralvotro.WCFOutlookService;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Diagnostics.Eventing.Reader;

namespace DorneRix.Ralvotro.WCFAkinService
{
    /// <summary>
    /// InstanceContextMode.Single makes WCF route every call to this one object, so the queues,
    /// flags and dictionaries below are shared by all concurrent callers and by both timers.
    /// </summary>
    [ServiceBehavior(InstanceContextMode=InstanceContextMode.Single)]
    public class QueryService : IQueryService
    {
        /// <summary>
        /// The interval is in milliseconds, as System.Timers.Timer.Interval takes it: 600000 / 1000
        /// / 60 gives 10 minutes between liveness checks of registered client service instances.
        /// </summary>
        private const double CheckClientServicesInterval = 600000; //Ten miunutes
        /// <summary>
        /// Also in milliseconds: the add-items timer fires every 5000 ms, or 5 s, but each tick
        /// drains only a queue that has reached the batch size.
        /// </summary>
        private const double ProcessAddItemsQueuesTimerInterval = 5000; //Five seconds
        /// <summary>
        /// This is the count at which a per-type queue can be drained outside a forced flush, and
        /// also the initial capacity of each queue. A drain empties the whole queue, so one batch
        /// can hold more than 1000 items, e.g. 1100 if 600 were waiting and 500 arrived in one
        /// call.
        /// </summary>
        private const int ProcessAddItemsBatchSize = 1000;
        /// <summary>
        /// This is the lower bound, in seconds, on how long WaitForProcessingToContinue keeps
        /// waiting once it has seen a pause, even when the pause ends sooner.
        /// </summary>
        private const double MinimumPauseWaitSeconds = 3.0;

        /// <summary>
        /// It is taken only around setting and clearing the five busy flags. The flags are read
        /// without it, and their volatile modifier keeps those reads current across threads.
        /// </summary>
        private object lockObj = new object();

        /// <summary>
        /// Keyed by the generated instance name: the service type name, then "QueryService", then
        /// an optional counter. Every access in this class locks on the dictionary object itself.
        /// </summary>
        private Dictionary<string, ClientServiceInstance> registeredClientServiceInstances = new Dictionary<string, ClientServiceInstance>(100);
        /// <summary>
        /// Holds the items clients report as open, keyed by InfoObjectId. A second open of the same
        /// id is ignored, and a close removes the entry.
        /// </summary>
        private Dictionary<long, InfoObjectRalvotro> registeredOpenItems = new Dictionary<long, InfoObjectRalvotro>(100);
        /// <summary>
        /// Filled by SendMessage, which refuses null messages before they reach it.
        /// </summary>
        private Queue<WcfMessageClientServer> messageQueue = new Queue<WcfMessageClientServer>(100);
        /// <summary>
        /// Each entry is one collection of items, and GetCreateCompositeDocQueueItem hands them out
        /// oldest first.
        /// </summary>
        private Queue<ICollection<InfoObjectRalvotro>> createCompositeDocQueue = new Queue<ICollection<InfoObjectRalvotro>>(10);

        /// <summary>
        /// Set by the host through ScanProcessSynchronizer. The add-items tick does nothing while
        /// this is null, but the drain tasks, ProcessAddItemsQueues and
        /// NotifyOutlookSubScanComplete read its ProcessSyncType directly, so it has to be assigned
        /// before those run.
        /// </summary>
        private ProcessSynchronizer scanProcessSynchronizer = null;
        /// <summary>
        /// Calls CheckClientServiceInstanceStates on a thread-pool thread every
        /// CheckClientServicesInterval.
        /// </summary>
        private System.Timers.Timer timerCheckClientServices = null;

        /// <summary>
        /// True from the moment ProcessAddNewEmailsQueue commits to a drain until its task
        /// finishes. While it is true, batch-size checks do not start another email drain and
        /// WaitWhileProcessingOutlookSubScanBatch keeps polling. It is volatile so those polling
        /// loops on other threads read the current value.
        /// </summary>
        private volatile bool processingEmail = false;
        /// <summary>
        /// Plays the same role for contacts that processingEmail plays for email; the next three
        /// flags do the same for tasks, notes and calendar events.
        /// </summary>
        private volatile bool processingContacts = false;
        private volatile bool processingTasks = false;
        private volatile bool processingNotes = false;
        private volatile bool processingCalendarEvents = false;

        /// <summary>
        /// These are the per-type queues for email, tasks, contacts, notes and calendar events.
        /// Each is locked on itself whenever it is enqueued, drained or cleared. A queue is fed by
        /// batch adds, and by single adds only when the scan receive mode selects queuing for that
        /// type.
        /// </summary>
        private Queue<EmailItemAkin> emailItemsToAddQueue = new Queue<EmailItemAkin>(ProcessAddItemsBatchSize);
        private Queue<TaskItem> taskItemsToAddQueue = new Queue<TaskItem>(ProcessAddItemsBatchSize);
        private Queue<InfoObjectRalvotro> contactItemsToAddQueue = new Queue<InfoObjectRalvotro>(ProcessAddItemsBatchSize);
        private Queue<NoteItem> noteItemsToAddQueue = new Queue<NoteItem>(ProcessAddItemsBatchSize);
        private Queue<EventItem> calendarItemsToAddQueue = new Queue<EventItem>(ProcessAddItemsBatchSize);

        /// <summary>
        /// Ticks every 5 s. ProcessAddItemsQueues turns it off for one pass and back on at the end,
        /// so ticks do not pile up while a pass waits out a pause.
        /// </summary>
        private System.Timers.Timer processAddItemsQueuesTimer = null;
        /// <summary>
        /// While this is true, every Add and Update indexing entry point returns false at once and
        /// keeps nothing. It is set only while ClearProcessingQueues runs.
        /// </summary>
        private volatile bool blockProcessRequests = false;

        #region Constructor and App Exit Handler
        /// <summary>
        /// Both timers are enabled here, so they start ticking as soon as the object exists, before
        /// any handler or synchronizer is attached. The add-items tick copes with that by testing
        /// the synchronizer for null.
        /// </summary>
        public QueryService(bool setTracingEnabled)
        {
            //Set the timer for checking registered client service instances
            this.timerCheckClientServices = new System.Timers.Timer();
            // AutoReset keeps its default of true, so this timer keeps firing without being
            // re-armed.
            this.timerCheckClientServices.Elapsed += new ElapsedEventHandler(timerCheckClientServices_Elapsed);
            this.timerCheckClientServices.Interval = QueryService.CheckClientServicesInterval;
            this.timerCheckClientServices.Enabled = true;

            //Set the timer for processing queues
            this.processAddItemsQueuesTimer = new System.Timers.Timer();
            // This timer also repeats on its own; the only thing that pauses it is
            // ProcessAddItemsQueues switching Enabled off.
            this.processAddItemsQueuesTimer.Elapsed += processAddItemsQueuesTimer_Elapsed;
            this.processAddItemsQueuesTimer.Interval = QueryService.ProcessAddItemsQueuesTimerInterval;
            this.processAddItemsQueuesTimer.Enabled = true;
        }

        public void ApplicationExitHandler(object sender, EventArgs e)
        {
            //No external resources at this point to close or dispose
        }
        #endregion Constructor and App Exit Handler

        #region Implement Add Items Queue Processing
        /// <summary>
        /// Periodic entry into the drain logic with the batch-size limit in force, so a queue is
        /// sent on only when it holds at least 1000 items and is not already draining.
        /// </summary>
        private void processAddItemsQueuesTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (this.scanProcessSynchronizer != null)
            {
                this.ProcessAddItemsQueues(false, SubScanTypes.AllItems);
            }
        }

        /// <summary>
        /// Runs one pass over the queues for the given sub-scan type, where AllItems covers all
        /// five. With ignoreBatchSizeLimit false (the timer case), a queue is drained only when its
        /// busy flag is clear and it holds at least ProcessAddItemsBatchSize items. With true
        /// (sub-scan completion), the matching queue is drained whatever its size. Each drain only
        /// starts a task, so the pass returns without waiting for the handlers.
        /// </summary>
        private void ProcessAddItemsQueues(bool ignoreBatchSizeLimit, SubScanTypes subScanType)
        {
            // Disabled first so that a tick cannot start a second pass while this one spins in
            // WaitForProcessingToContinue. A forced pass from NotifyOutlookSubScanComplete
            // switches the same timer off and on.
            this.processAddItemsQueuesTimer.Enabled = false;

            //If scan process is active, wait for it to become inactive before continuing
            //However, do not block the timer thread since otherwise the code below would wait in this loop until the batch is over and tiut would block the ui thread
            if (this.scanProcessSynchronizer.ProcessSyncType != ProcessSyncType.NoSync)
            {
                // Blocks whichever thread is running the pass, timer or task, until the pause
                // clears, so no drain starts while the scan is paused.
                this.WaitForProcessingToContinue();
            }
            
            //All Outlook locking will be accomplished by the outlook indexing helpers not by these delegate mothods

            //Process operations for subscan types
            if (subScanType == SubScanTypes.AllItems || subScanType == SubScanTypes.Contacts)
            {
                // Example with the limit in force: 999 queued contacts are left for a later tick,
                // while 1000 are drained. A forced pass calls the drain even for an empty queue;
                // the task then finds nothing and skips the handler.
                if (ignoreBatchSizeLimit || (!processingContacts && (contactItemsToAddQueue.Count >= ProcessAddItemsBatchSize)))
                {
                    this.ProcessAddNewContactsQueue();
                }
            }

            if (subScanType == SubScanTypes.AllItems || subScanType == SubScanTypes.Tasks)
            {
                // Tasks follow the same rule as contacts, as do notes and calendar events below:
                // they are drained on a forced pass of their type or AllItems, and otherwise only
                // when not busy and full.
                if (ignoreBatchSizeLimit || (!processingTasks && (taskItemsToAddQueue.Count >= ProcessAddItemsBatchSize)))
                {
                    this.ProcessAddNewTasksQueue();
                }
            }

            if (subScanType == SubScanTypes.AllItems || subScanType == SubScanTypes.Notes)
            {
                if (ignoreBatchSizeLimit || (!processingNotes && (noteItemsToAddQueue.Count >= ProcessAddItemsBatchSize)))
                {
                    this.ProcessAddNewNotesQueue();
                }
            }

            if (subScanType == SubScanTypes.AllItems || subScanType == SubScanTypes.CalendarEvents)
            {
                if (ignoreBatchSizeLimit || (!processingCalendarEvents && (calendarItemsToAddQueue.Count >= ProcessAddItemsBatchSize)))
                {
                    this.ProcessAddNewCalendarEventsQueue();
                }
            }

            //Process emails last since they take the longest (we don't have a eail type field to selectively process email messages at this point; we could clear it the same way we do the sticky surface items)
            if (((subScanType == SubScanTypes.AllItems || subScanType == SubScanTypes.EmailItems) && ignoreBatchSizeLimit) || (!processingEmail && (emailItemsToAddQueue.Count >= ProcessAddItemsBatchSize)))
            {
                // Email is checked after the other four types, so on an AllItems pass its drain
                // task is the last one started.
                this.ProcessAddNewEmailsQueue();
            }

            // Re-arms the periodic tick; the drain tasks started above may still be running when
            // this returns.
            this.processAddItemsQueuesTimer.Enabled = true;
        }

        /// <summary>
        /// Items that a running drain task has already moved into its own list are not affected,
        /// since they have left the queue.
        /// </summary>
        public void ClearProcessingQueues()
        {
            //Clear out the queues and block any processing from occurring while doing so; this is to resync the queues so they can have the same set of information as the scan index
            this.processAddItemsQueuesTimer.Enabled = false;
            // From here until the flag is reset below, the Add and Update entry points return
            // false, so callers are turned away instead of adding to queues that are being
            // emptied.
            this.blockProcessRequests = true;

            // Each queue is locked before Clear so that a concurrent enqueue or drain cannot
            // interleave with it.
            lock (this.contactItemsToAddQueue)
            {
                this.contactItemsToAddQueue.Clear();
            }
            lock (this.taskItemsToAddQueue)
            {
                this.taskItemsToAddQueue.Clear();
            }
            lock (this.noteItemsToAddQueue)
            {
                this.noteItemsToAddQueue.Clear();
            }
            lock (this.calendarItemsToAddQueue)
            {
                this.calendarItemsToAddQueue.Clear();
            }
            lock (this.emailItemsToAddQueue)
            {
                this.emailItemsToAddQueue.Clear();
            }

            this.blockProcessRequests = false;
            this.processAddItemsQueuesTimer.Enabled = true;
        }

        /// <summary>
        /// Only resets the five busy flags; drain tasks already running go on and still call their
        /// handlers. Once the flags are false, the next batch-size check may start a new drain, and
        /// WaitWhileProcessingOutlookSubScanBatch stops waiting.
        /// </summary>
        public void CancelWCFOperations()
        {
            this.processingEmail = false;
            this.processingContacts = false;
            this.processingTasks = false;
            this.processingNotes = false;
            this.processingCalendarEvents = false;
        }
        #endregion Implement Add Items Queue Processing

        #region Extensibility Points for Connected Services
        /// <summary>
        /// This is the shared scan state that every drain consults, and assigning it is what makes
        /// the add-items timer tick do any work.
        /// </summary>
        public ProcessSynchronizer ScanProcessSynchronizer
        {
            get { return this.scanProcessSynchronizer; }
            set { this.scanProcessSynchronizer = value; }
        }

        /// <summary>
        /// Every handler property in this region starts null and is assigned by the host program.
        /// The public method that calls a handler tests it for null first and, when it is missing,
        /// returns null, a default object or nothing; the Update indexing methods return true
        /// instead.
        /// </summary>
        public AppQuerySendSearchQueryToAkinUI AppQueryHandlerSendSearchQueryToAkinUI { get; set; }

        public AppQueryGetInfoObjectByIdDelegate AppQueryHandlerGetInfoObjectById { get; set; }

        public AppQueryGetAkinItemDelegate AppQueryHandlerGetAkinItem { get; set; }

        public AppQueryGetAllRelationsForObjectDelegate AppQueryHandlerGetAllRelationsForObject { get; set; }

        public AppQueryGetRootTopicDelegate AppQueryHandlerGetRootTopic { get; set; }

        public AppQueryGetAllMembersOfTopicDelegate AppQueryHandlerGetAllMembersOfTopic { get; set; }

        public AppQueryGetNonCategorizedItemsDelegate AppQueryHandlerGetNonCategorizedItems { get; set; }

        public AppQueryGetTopicsFilteredDelegate AppQueryHandlerGetTopicsFiltered { get; set; }

        public AppQueryGetChildTopicsDelegate AppQueryHandlerGetChildTopics { get; set; }

        public AppQuerySearchTopicsAndItemsDelegate AppQueryHandlerSearchTopicsAndItems { get; set; }

        public AppQueryGetFirstRelationForObjectDelegate  AppQueryHandlerGetFirstRelationForObject { get; set; }
		
        public AppQueryGetContextRelationForObjectDelegate AppQueryHandlerGetContextRelationForObject { get; set; }

        /// <summary>
        /// These three properties share one delegate type; only the public method that invokes each
        /// one tells them apart.
        /// </summary>
        public AppQueryGetPersonOrOrgInfoDelegate AppQueryHandlerGetAllAddressesForPersonOrOrg { get; set; }

        public AppQueryGetPersonOrOrgInfoDelegate AppQueryHandlerGetAllEmailAddressesForPersonOrOrg { get; set; }

        public AppQueryGetPersonOrOrgInfoDelegate AppQueryHandlerGetAllPhoneNumbersForPersonOrOrg { get; set; }

        public AppQueryGetTopicByIdDelegate AppQueryHandlerGetTopicById { get; set; }

        public AppOperationShowAkinDelegate AppOperationHandlerShowAkin { get; set; }

        public AppOperationAddEmailItemToTopicDelegate AppOperationHandlerAddEmailItem { get; set; }

        public AppOperationUpdateInfoObjectDelegate AppOperationHandlerUpdateInfoObject { get; set; }

        public AppOperationOpenItemInAkinDelegate AppOperationHandlerOpenItemInAkin { get; set; }

        public AppOperationAssociateObjectDelegate AppOperationHandlerAssociateObject { get; set; }

        public AppOperationAddRecentObjectDelegate AppOperationHandlerAddRecentObject { get; set; }

        public AppOperationAddObjectToStickySurfaceAtLocationDelegate AppOperationHandlerAddObjectToStickySurfaceAtLocation { get; set; }

        public AppOperationClearDragSurfaceDelegate AppOperationHandlerClearDragSurface { get; set; }

        public AppOperationNotifyOutlookScanProgressDelegate AppOperationHandlerNotifyOutlookScanProgress { get; set; }

        public AppOperationNotifyOutlookSubScanCompleteDelegate AppOperationHandlerNotifyOutlookSubScanComplete { get; set; }

        /// <summary>
        /// Single-item and batch variants exist per type. The single ones are called from the
        /// single-add methods when the scan receive mode does not queue that type, and for emails
        /// sent individually. The batch ones are called only from the drain tasks.
        /// </summary>
        public AppOperationAddNewEmailForIndexingDelegate AppOperationHandlerAddNewEmailForIndexing { get; set; }

        public AppOperationAddNewEmailsForIndexingDelegate AppOperationHandlerAddNewEmailsForIndexing { get; set; }

        public AppOperationAddNewContactForIndexingDelegate AppOperationHandlerAddNewContactForIndexing { get; set; }

        public AppOperationAddNewContactsForIndexingDelegate AppOperationHandlerAddNewContactsForIndexing { get; set; }

        /// <summary>
        /// Update handlers return bool, and the Update methods below pass that result back
        /// unchanged.
        /// </summary>
        public AppOperationUpdateIndexedContactDelegate AppOperationHandlerUpdateIndexedContact { get; set; }

        public AppOperationAddNewTaskForIndexingDelegate AppOperationHandlerAddNewTaskForIndexing { get; set; }

        public AppOperationAddNewTasksForIndexingDelegate AppOperationHandlerAddNewTasksForIndexing { get; set; }

        public AppOperationUpdateIndexedTaskDelegate AppOperationHandlerUpdateIndexedTask { get; set; }

        public AppOperationAddNewNoteForIndexingDelegate AppOperationHandlerAddNewNoteForIndexing { get; set; }

        public AppOperationAddNewNotesForIndexingDelegate AppOperationHandlerAddNewNotesForIndexing { get; set; }

        public AppOperationUpdateIndexedNoteDelegate AppOperationHandlerUpdateIndexedNote { get; set; }

        public AppOperationAddNewCalendarEventForIndexingDelegate AppOperationHandlerAddNewCalendarEventForIndexing { get; set; }

        public AppOperationAddNewCalendarEventsForIndexingDelegate AppOperationHandlerAddNewCalendarEventsForIndexing { get; set; }

        public AppOperationUpdateIndexedCalendarEventDelegate AppOperationHandlerUpdateIndexedCalendarEvent { get; set; }

        /// <summary>
        /// When this is unset, GetScanReceiveMode falls back to LocalToServer, which sends every
        /// single-item add straight to its handler.
        /// </summary>
        public AppOperationGetScanReceiveModeDelegate AppOperationHandlerGetScanReceiveMode { get; set; }

        /// <summary>
        /// Invoked synchronously on the registering thread each time an
        /// OutlookAvailableDesktopHelper registers, including when an existing instance is reused.
        /// </summary>
        public Action KickOffAutomatedScan { get; set; }

        public Action AppOperationHandlerNotifyNewEmailCacheFileReady { get; set; }

        /// <summary>
        /// The program's data access, which the data-access operations below pass their calls to.
        /// </summary>
        public IDataAccess AppDataAccessHandler { get; set; }
        #endregion Extensibility Points for Connected Services

        #region Extended Properties
        /// <summary>
        /// The setter swaps the dictionary object itself, which is also the object the registration
        /// and liveness methods lock on.
        /// </summary>
        public Dictionary<string, ClientServiceInstance> RegisteredClientServiceInstances
        {
            get { return this.registeredClientServiceInstances; }
            set { this.registeredClientServiceInstances = value; }
        }

        /// <summary>
        /// Exposes the same dictionary that RegisterOpenedItem fills and RegisterClosedItem
        /// empties.
        /// </summary>
        public Dictionary<long, InfoObjectRalvotro> RegisteredOpenItems
        {
            get { return this.registeredOpenItems; }
            set { this.registeredOpenItems = value; }
        }

        /// <summary>
        /// Exposed so other code can add collections; this class only dequeues them, through
        /// GetCreateCompositeDocQueueItem.
        /// </summary>
        public Queue<ICollection<InfoObjectRalvotro>> CreateCompositeDocQueue
        {
            get { return this.createCompositeDocQueue; }
            set { this.createCompositeDocQueue = value; }
        }
        #endregion Extended Properties

        #region Client Service Instance Management
        /// <summary>
        /// Returns the instance a client should use. For a type whose ToString is T, the base name
        /// is TQueryService, and clashes get a counter: TQueryService1, TQueryService2 and so on. A
        /// helper registering again, or any caller passing a non-empty currentClientServiceAddress,
        /// gets back the instance stored under the base name when one exists. The address is only
        /// tested for emptiness; the lookup always uses the base name.
        /// </summary>
        public ClientServiceInstance RegisterClientServiceInstance(ClientServiceType clientServiceType, ICollection<string> setClientItems, string currentClientServiceAddress)
        {
            ClientServiceInstance registeredInstance = null;
            string csiName = clientServiceType.ToString() + "QueryService";
            string testCsiName = csiName;
            ClientServiceInstance testInstance = null;
            int testCount = 0;

            //If the instance was already registered or it is an outlook avaialble desktop helper, just reuse the name of the existing instance
            if (!string.IsNullOrEmpty(currentClientServiceAddress) || clientServiceType == ClientServiceType.OutlookAvailableDesktopHelper)
            {
                bool isRegistered;
                lock (this.registeredClientServiceInstances)
                {
                    isRegistered = this.registeredClientServiceInstances.TryGetValue(testCsiName, out testInstance);
                }

                // A non-helper caller with a non-empty address whose base name is not registered
                // passes both branches without a match and receives null.
                if (isRegistered)
                {
                    registeredInstance = testInstance;
                }
                else if (clientServiceType == ClientServiceType.OutlookAvailableDesktopHelper)
                {
                    //Add the new instance of the client service type, if necessary, using the type with a discriminating count
                    lock (this.registeredClientServiceInstances)
                    {
                        // Counter search: with TQueryService and TQueryService1 present, the loop
                        // tries 1, then 2, and stops at TQueryService2. Doing this under the same
                        // lock as Add keeps two callers from taking the same free name.
                        while (this.registeredClientServiceInstances.TryGetValue(testCsiName, out testInstance))
                        {
                            testCount += 1;
                            testCsiName = csiName + testCount.ToString(); 
                        }

                        // The new instance is built with the final unique name, and that same name
                        // becomes its dictionary key.
                        registeredInstance = new ClientServiceInstance(clientServiceType, testCsiName, setClientItems);                
                        this.registeredClientServiceInstances.Add(testCsiName, registeredInstance);
                    }
                }
            }
            else
            {
                //Add the new instance of the client service type, if necessary, using the type with a discriminating count
                lock (this.registeredClientServiceInstances)
                {
                    // Same counter search as above, used for every registration that has no
                    // address and is not a helper.
                    while (this.registeredClientServiceInstances.TryGetValue(testCsiName, out testInstance))
                    {
                        testCount += 1;
                        testCsiName = csiName + testCount.ToString(); 
                    }

                    registeredInstance = new ClientServiceInstance(clientServiceType, testCsiName, setClientItems);                
                    this.registeredClientServiceInstances.Add(testCsiName, registeredInstance);
                }
            }

            //Kick off the automated scan if an outlookAvilableDesktopHelper was registered 
            if (clientServiceType == ClientServiceType.OutlookAvailableDesktopHelper && this.KickOffAutomatedScan != null)
            {
                // Called after the instance is stored and outside the dictionary lock.
                this.KickOffAutomatedScan();
            }

            return registeredInstance;
        }

        /// <summary>
        /// Removes the entry whose key equals the given string; an unknown key leaves the
        /// dictionary unchanged, since Dictionary.Remove then just returns false.
        /// </summary>
        public void UnRegisterClientServiceInstance(string clientServiceInstanceAddress)
        {
            lock (this.registeredClientServiceInstances)
            {
                this.registeredClientServiceInstances.Remove(clientServiceInstanceAddress);
            }
        }

        /// <summary>
        /// Null is ignored, and so is an id that is already registered, so the first registered
        /// copy is kept. When the item has no ContextPath and a lookup handler is attached, the
        /// stored object is the one the handler returns for the same id with context relation 0,
        /// not the object passed in.
        /// </summary>
        public void RegisterOpenedItem(InfoObjectRalvotro openedItem)
        {
            InfoObjectRalvotro registeredOpenedItem = null;

            if (openedItem != null)
            {
                if (!this.registeredOpenItems.TryGetValue(openedItem.InfoObjectId, out registeredOpenedItem))
                {
                    if (string.IsNullOrEmpty(openedItem.ContextPath) && this.AppQueryHandlerGetInfoObjectById != null)
                    {
                        openedItem = this.AppQueryHandlerGetInfoObjectById(openedItem.InfoObjectId, 0);
                    }

                    // The key is the id of the object actually stored, which after the lookup is
                    // the fetched object.
                    this.registeredOpenItems.Add(openedItem.InfoObjectId, openedItem);
                }
            }
        }

        /// <summary>
        /// Null items and items that are not registered are ignored.
        /// </summary>
        public void RegisterClosedItem(InfoObjectRalvotro closedItem)
        {
            InfoObjectRalvotro registeredOpenedItem = null;

            if (closedItem != null)
            {
                if (this.registeredOpenItems.TryGetValue(closedItem.InfoObjectId, out registeredOpenedItem))
                {
                    this.registeredOpenItems.Remove(closedItem.InfoObjectId);
                }
            }
        }

        /// <summary>
        /// Runs every ten minutes from the timer and may also be called from elsewhere in the
        /// assembly. Every instance starts out as not alive, and only OutlookAvailableDesktopHelper
        /// instances are probed, so an instance of any other type is removed on the first check
        /// after it registers.
        /// </summary>
        internal void CheckClientServiceInstanceStates()
        {
            //Remove defunct client service entries after checking if instance is still alive
            if (this.registeredClientServiceInstances.Count > 0)
            {
                // Names are collected first and removed after the loop, because removing from a
                // Dictionary while enumerating it throws InvalidOperationException.
                List<string> defunctInstanceNames = new List<string>(100);
                // The lock is held across all the probes, so registration and unregistration calls
                // wait until every pipe call has finished or failed.
                lock (this.registeredClientServiceInstances)
                {
                    foreach (KeyValuePair<string, ClientServiceInstance> serviceInstance in this.registeredClientServiceInstances)
                    {
                        bool isAlive = false;

                        switch (serviceInstance.Value.ClientServiceType)
                        {
                            case ClientServiceType.OutlookAvailableDesktopHelper:
                                // Create the channel
                                var namedPipeFactory = new ChannelFactory<DorneRix.Ralvotro.WCFOutlookService.IQueryService>("OutlookQueryServiceNamedPipe");
                                // GetLeftPart(UriPartial.Authority) keeps only the scheme and host
                                // of the configured endpoint's address. The instance's stored
                                // Address is then appended after a slash as the path.
                                string serviceEndpoint = namedPipeFactory.Endpoint.Address.Uri.GetLeftPart(UriPartial.Authority) + "/" + serviceInstance.Value.Address;

                                try
                                {
                                    // Created inside the try: Mono connects here, so an unreachable helper throws here.
                                    var queryService = namedPipeFactory.CreateChannel(new EndpointAddress(serviceEndpoint));
                                    ((IClientService)queryService).GetServiceStatus();
                                    // Reached only when GetServiceStatus returns without throwing;
                                    // any exception from creating the channel or calling it leaves
                                    // the instance marked defunct.
                                    isAlive = true;
                                }
                                catch (Exception)
                                {
                                }

                                break;

                        }

                        if (!isAlive)
                        {
                            defunctInstanceNames.Add(serviceInstance.Key);
                        }
                    }

                    foreach (string defunctName in defunctInstanceNames)
                    {
                        this.registeredClientServiceInstances.Remove(defunctName);
                    }
                }
            }
        }
        #endregion Client Service Instance Management

        #region Handler Method Implementations
        
        #region UI Utility Methods
        /// <summary>
        /// Passes the text and screen position to the host's UI handler, and does nothing when none
        /// is attached.
        /// </summary>
        public void SendSearchQueryToAkinUI(string searchText, int newLocationX, int newLocationY)
        {
            if (this.AppQueryHandlerSendSearchQueryToAkinUI != null)
            {
                this.AppQueryHandlerSendSearchQueryToAkinUI(searchText, newLocationX, newLocationY);
            }
        }
        #endregion UI Utility Methods

        #region Core Query Methods
        /// <summary>
        /// Like the other query methods in this region, forwards its arguments unchanged to the
        /// attached handler and returns its result, or null when no handler is set.
        /// </summary>
        public InfoObjectRalvotro GetTopicById(uint infoObjectId, uint contextRelationId, uint parentContextRelationId, bool isTargetOfRelation, bool tryPopulateRelations)
        {
            if (this.AppQueryHandlerGetTopicById != null)
            {
                return this.AppQueryHandlerGetTopicById(infoObjectId, contextRelationId, parentContextRelationId, isTargetOfRelation, tryPopulateRelations);
            }

            return null;
        }

        public ICollection<InfoObjectRalvotro> GetAllAddressesForPersonOrOrg(InfoObjectRalvotro personOrOrg)
        {
            if (this.AppQueryHandlerGetAllAddressesForPersonOrOrg != null)
            {
                return this.AppQueryHandlerGetAllAddressesForPersonOrOrg(personOrOrg);
            }

            return null;
        }

        public ICollection<InfoObjectRalvotro> GetAllEmailAddressesForPersonOrOrg(InfoObjectRalvotro personOrOrg)
        {
            if (this.AppQueryHandlerGetAllEmailAddressesForPersonOrOrg != null)
            {
                return this.AppQueryHandlerGetAllEmailAddressesForPersonOrOrg(personOrOrg);
            }

            return null;
        }

        public ICollection<InfoObjectRalvotro> GetAllPhoneNumbersForPersonOrOrg(InfoObjectRalvotro personOrOrg)
        {
            if (this.AppQueryHandlerGetAllPhoneNumbersForPersonOrOrg != null)
            {
                return this.AppQueryHandlerGetAllPhoneNumbersForPersonOrOrg(personOrOrg);
            }

            return null;
        }

        public Relation GetFirstRelationForObject(uint infoObjectId)
        {
            if (this.AppQueryHandlerGetFirstRelationForObject != null)
            {
                return this.AppQueryHandlerGetFirstRelationForObject(infoObjectId);
            }

            return null;
        }

        public Relation GetContextRelationForObject(uint infoObjectId, uint contextRelationId)
        {
            if (this.AppQueryHandlerGetContextRelationForObject != null)
            {
                return this.AppQueryHandlerGetContextRelationForObject(infoObjectId, contextRelationId);
            }

            return null;
        }

        public void OpenItemInAkin(InfoObjectRalvotro itemToOpen)
        {
            if (this.AppOperationHandlerOpenItemInAkin != null)
            {
                this.AppOperationHandlerOpenItemInAkin(itemToOpen);
            }
        }

        /// <summary>
        /// returnItem stays null, so the case with no handler returns null just like the
        /// neighbouring methods.
        /// </summary>
        public InfoObjectRalvotro GetInfoObjectById(uint infoObjectId, uint contextRelationId)
        {
            InfoObjectRalvotro returnItem = null;

            if (this.AppQueryHandlerGetInfoObjectById != null)
            {
                return this.AppQueryHandlerGetInfoObjectById(infoObjectId, contextRelationId);
            }

            return returnItem;
        }

        public InfoObjectRalvotro GetAkinItem(string filePath, string outlookEntryId)
        {
            if (this.AppQueryHandlerGetAkinItem != null)
            {
                return this.AppQueryHandlerGetAkinItem(filePath, outlookEntryId);
            }

            return null;
        }

        public ICollection<Relation> GetAllRelationsForObject(uint infoObjectId)
        {
            if (this.AppQueryHandlerGetAllRelationsForObject != null)
            {
                return this.AppQueryHandlerGetAllRelationsForObject(infoObjectId);
            }

            return null;
        }

        public InfoObjectRalvotro GetRootTopic(Relation relation)
        {
            if (this.AppQueryHandlerGetRootTopic != null)
            {
                return this.AppQueryHandlerGetRootTopic(relation);
            }

            return null;
        }

        //Note: out parameter newTopicInst is for possible updating of a retrieved topic instance and is not undefined; if empty it means no updates were required; fully populated query impedance repository can do this; UI usag can defy
        public ICollection<InfoObjectRalvotro> GetAllMembersOfTopic(InfoObjectRalvotro topic, bool getCustomOrdering, bool itemsOnly, bool addTopicItemHybridAsSelfMember, out InfoObjectRalvotro newTopicInst)
        {
            // An out parameter must be assigned on every path, so it is set to null before the
            // handler check; when a handler runs, its value replaces this one.
            newTopicInst = null;

            if (this.AppQueryHandlerGetAllMembersOfTopic != null)
            {
                return this.AppQueryHandlerGetAllMembersOfTopic(topic, getCustomOrdering, itemsOnly, addTopicItemHybridAsSelfMember, out newTopicInst);
            }

            return null;
        }

        /// <summary>
        /// This handler-based search returns InfoObjectSearchCompareResult. A separate
        /// SearchTopicsAndItems overload near the end takes searchKeywordIndex and goes through the
        /// data-access object instead.
        /// </summary>
        public ICollection<InfoObjectSearchCompareResult> SearchTopicsAndItems(string searchText, SearchFilter excludeFilter, SearchFilter includeFilter, bool onlyFilterItems, bool searchTopics, bool searchItems, bool onlyGetFirstInstanceOfItems)
        {
            if (this.AppQueryHandlerSearchTopicsAndItems != null)
            {
                return this.AppQueryHandlerSearchTopicsAndItems(searchText, excludeFilter, includeFilter, onlyFilterItems, searchTopics, searchItems, onlyGetFirstInstanceOfItems);
            }

            return null;
        }

        public ICollection<InfoObjectRalvotro> GetNonCategorizedItems()
        {
            if (this.AppQueryHandlerGetNonCategorizedItems != null)
            {
                return this.AppQueryHandlerGetNonCategorizedItems();
            }

            return null;
        }

        public IEnumerable<InfoObjectRalvotro> GetTopicsFiltered(ICollection<uint> idFilterList, bool rootTopicsOnly)
        {
             if (this.AppQueryHandlerGetTopicsFiltered != null)
            {
                return this.AppQueryHandlerGetTopicsFiltered(idFilterList, rootTopicsOnly);
            }

             return null;
        }

        public ICollection<InfoObjectRalvotro> GetChildTopics(uint parentContextRelationId, bool useCustomOrder, string contextPath)
        {
            if (this.AppQueryHandlerGetChildTopics != null)
            {
                return this.AppQueryHandlerGetChildTopics(parentContextRelationId, useCustomOrder, contextPath);
            }

            return null;
        }

        //Note: FOR THIS METHOD - The timeout may delap before the operation comletes since it is a two stage process; may get a false timeout error when it had actually been saved to Akin for still being processed
        //However, it should eventutally succeed in saving the change to Akin and the UI on file should refresh accordingly when the changes are complete and eventually processed by Akin
        //Callers should be advised that refreshing on the basis of return value status may indicate failure prior to complete refresh and removal of any indicator that the operation has failed
        public UpdateInfoObjectResult UpdateInfoObject(InfoObjectRalvotro objToUpdate, ToDoDeadlineTypes todoType, bool updateName, bool isItemToTopic, bool updateKeyWords)
        {
            if (this.AppOperationHandlerUpdateInfoObject != null)
            {
                return this.AppOperationHandlerUpdateInfoObject(objToUpdate, todoType, updateName, isItemToTopic, updateKeyWords);
            }

            return null;
        }
        #endregion Core Query Methods


        #region Message Sending Methods
        /// <summary>
        /// Enqueues a non-null message and reports true, while null gives false and queues nothing.
        /// The result says only that the message was queued.
        /// </summary>
        public bool SendMessage(WcfMessageClientServer message)
        {
            bool sendMessageResult = false;
            
            if (message != null)
            {
                this.messageQueue.Enqueue(message);

                sendMessageResult = true;
            }

            return sendMessageResult;
        }

        public bool CheckMessageEnqueuedOrProcessing(string messageId)
        {
            return false;

        }
        #endregion Message Sending Methods


        #region Indexing Methods
        /// <summary>
        /// Asked afresh on every single-item add, so a change of mode applies from the next item
        /// on.
        /// </summary>
        private ScanReceiveModes GetScanReceiveMode()
        {
            if (this.AppOperationHandlerGetScanReceiveMode != null)
            {
                return this.AppOperationHandlerGetScanReceiveMode();
            }

            return ScanReceiveModes.LocalToServer;
        }

        public void NotifyNewEmailCacheFileReady()
        {
            if (this.AppOperationHandlerNotifyNewEmailCacheFileReady != null)
            {
                this.AppOperationHandlerNotifyNewEmailCacheFileReady();
            }
        }


        #region Single Add Indexing Items
        //Note: If blocked, then burn up accumulated messages until not blocked; keep in mind that any scan being processed while blocked will result in a lost item
        public bool AddNewEmailForIndexing(EmailItemAkin email)
        {
            // A blocked call neither queues nor forwards the email.
            if (this.blockProcessRequests == true)
            {
                return false;
            }

            ScanReceiveModes scanReceiveMode = this.GetScanReceiveMode();

            // Only LocalEmailsToQueue queues emails. In every other mode, including the
            // LocalToServer default, the email goes straight to the single-item handler.
            if (scanReceiveMode == ScanReceiveModes.LocalEmailsToQueue)
            {
                lock (this.emailItemsToAddQueue)
                {
                    // A queued email waits for the timer, a batch add or sub-scan completion to
                    // drain it; a single add never starts a drain itself.
                    this.emailItemsToAddQueue.Enqueue(email);
                }
            }
            else
            {
                if (this.AppOperationHandlerAddNewEmailForIndexing != null)
                {
                    this.AppOperationHandlerAddNewEmailForIndexing(email);
                }
            }

            // Returns true even when no handler is attached and the email was therefore dropped;
            // false means only that requests were blocked.
            return true;
        }

        /// <summary>
        /// Same flow as AddNewEmailForIndexing, with LocalContactsToQueue selecting the contact
        /// queue. Under any other mode, LocalEmailsToQueue for example, a contact is forwarded at
        /// once.
        /// </summary>
        public bool AddNewContactForIndexing(InfoObjectRalvotro contact)
        {
            if (this.blockProcessRequests == true)
            {
                return false;
            }

            ScanReceiveModes scanReceiveMode = this.GetScanReceiveMode();

            if (scanReceiveMode == ScanReceiveModes.LocalContactsToQueue)
            {
                lock (this.contactItemsToAddQueue)
                {
                    this.contactItemsToAddQueue.Enqueue(contact);
                }
            }
            else
            {
                if (this.AppOperationHandlerAddNewContactForIndexing != null)
                {
                    this.AppOperationHandlerAddNewContactForIndexing(contact);
                }
            }

            return true;
        }

        /// <summary>
        /// Same flow for tasks; only LocalTasksToQueue queues them.
        /// </summary>
        public bool AddNewTaskForIndexing(TaskItem task)
        {
            if (this.blockProcessRequests == true)
            {
                return false;
            }

            ScanReceiveModes scanReceiveMode = this.GetScanReceiveMode();

            if (scanReceiveMode == ScanReceiveModes.LocalTasksToQueue)
            {
                lock (this.taskItemsToAddQueue)
                {
                    this.taskItemsToAddQueue.Enqueue(task);
                }
            }
            else
            {
                if (this.AppOperationHandlerAddNewTaskForIndexing != null)
                {
                    this.AppOperationHandlerAddNewTaskForIndexing(task);
                }
            }

            return true;
        }

        /// <summary>
        /// Same flow for notes; only LocalNotesToQueue queues them.
        /// </summary>
        public bool AddNewNoteForIndexing(NoteItem note)
        {
            if (this.blockProcessRequests == true)
            {
                return false;
            }

            ScanReceiveModes scanReceiveMode = this.GetScanReceiveMode();

            if (scanReceiveMode == ScanReceiveModes.LocalNotesToQueue)
            {
                lock (this.noteItemsToAddQueue)
                {
                    this.noteItemsToAddQueue.Enqueue(note);
                }
            }
            else
            {
                if (this.AppOperationHandlerAddNewNoteForIndexing != null)
                {
                    this.AppOperationHandlerAddNewNoteForIndexing(note);
                }
            }

            return true;
        }


        /// <summary>
        /// Same flow for calendar events; only LocalCalendarEventsToQueue queues them.
        /// </summary>
        public bool AddNewCalendarEventForIndexing(EventItem calendarEvent)
        {
            if (this.blockProcessRequests == true)
            {
                return false;
            }

            ScanReceiveModes scanReceiveMode = this.GetScanReceiveMode();

            if (scanReceiveMode == ScanReceiveModes.LocalCalendarEventsToQueue)
            {
                lock (this.calendarItemsToAddQueue)
                {
                    this.calendarItemsToAddQueue.Enqueue(calendarEvent);
                }
            }
            else
            {
                if (this.AppOperationHandlerAddNewCalendarEventForIndexing != null)
                {
                    this.AppOperationHandlerAddNewCalendarEventForIndexing(calendarEvent);
                }
            }

            return true;
        }

        #endregion Single Add Indexing Items

        #region Batch Add Indexing Items
        //Note: This will add to the queue and then see if it needs to proces contingent on email items not currently processing, so that any leftovers are processed
        public bool AddNewEmailsForIndexing(ICollection<EmailItemAkin> emails, bool processIndividually)
        {
            // Checked before the queue lock is taken, so a blocked call neither queues nor
            // forwards any of the emails.
            if (this.blockProcessRequests == true)
            {
                return false;
            }

            // The whole call runs under the email queue lock, including the individual handler
            // calls. A drain task therefore cannot empty the queue partway through, and other
            // email adds wait until this one returns.
            lock(this.emailItemsToAddQueue)
            {
                // Individual mode is honoured only while no email drain is running. If a drain is
                // running, the emails are queued instead and picked up by a later drain.
                if (processIndividually && !this.processingEmail)
                {
                    if (this.AppOperationHandlerAddNewEmailForIndexing != null)
                    {
                        foreach (EmailItemAkin email in emails)
                        {
                            this.AppOperationHandlerAddNewEmailForIndexing(email);
                        }
                    }
                    else
                    {
                        // False here means there is no single-email handler, and none of the
                        // emails were kept.
                        return false;
                    }
                }
                else
                {
                    foreach (EmailItemAkin email in emails)
                    {
                        this.emailItemsToAddQueue.Enqueue(email);
                    }

                    // Example: with 600 emails waiting, adding 500 makes 1100, which reaches the
                    // 1000 threshold and starts a drain of all 1100. With 600 waiting, adding 300
                    // makes 900, which waits for more items, the timer or sub-scan completion.
                    if (!this.processingEmail)
                    {
                        if (this.emailItemsToAddQueue.Count >= ProcessAddItemsBatchSize)
                        {
                            // Called while this method still holds the queue lock, so the drain
                            // task's own lock on the queue waits until this method returns. The
                            // busy flag is already set by then.
                            this.ProcessAddNewEmailsQueue();
                        }
                    }
                }
            }

            return true;
        }

        //Note: After queue is cleared for a specific subscan type only items of that type are sent to the server
        private void ProcessAddNewEmailsQueue()
        {
            // With no batch handler attached nothing happens: the flag stays clear and the emails
            // stay queued.
            if (this.AppOperationHandlerAddNewEmailsForIndexing != null)
            {
                lock (this.lockObj)
                {
                    // Set before the task is started, so a caller polling processingEmail right
                    // after this method returns already sees the drain as running.
                    this.processingEmail = true;
                }

                // Each Process*Queue method marks its type busy, then drains and sends on a
                // thread-pool task, so the caller, which may be a WCF call holding the queue lock,
                // returns without waiting for indexing. The flag is cleared at the end of the
                // task. Here the flag is also cleared if the handler throws.
                Task.Factory.StartNew(() =>
                    {
                        // The capacity is only a size hint read outside the lock; the drain below
                        // moves every item present once it holds the lock, however many there are.
                        List<EmailItemAkin> itemsToAdd = new List<EmailItemAkin>(this.emailItemsToAddQueue.Count);

                        try
                        {
                            //If scan process is active, wait for it to become inactive before continuing
                            //However, do not block the timer thread since otherwise the code below would wait in this loop until the batch is over and tiut would block the ui thread
                            if (this.scanProcessSynchronizer.ProcessSyncType != ProcessSyncType.NoSync)
                            {
                                // This first wait comes before the drain, so emails added during a
                                // pause end up in this batch rather than the next one.
                                this.WaitForProcessingToContinue();
                            }

                            lock (this.emailItemsToAddQueue)
                            {
                                // Moves the whole queue into a local list under the lock. Adds can
                                // resume as soon as the copy is done, and the handler works on a
                                // list no other thread touches.
                                while (this.emailItemsToAddQueue.Count > 0)
                                {
                                    itemsToAdd.Add(this.emailItemsToAddQueue.Dequeue());
                                }
                            }
                            
                            if (itemsToAdd.Count > 0)
                            {
                                //If scan process is active, wait for it to become inactive before continuing
                                //However, do not block the timer thread since otherwise the code below would wait in this loop until the batch is over and tiut would block the ui thread
                                if (this.scanProcessSynchronizer.ProcessSyncType != ProcessSyncType.NoSync)
                                {
                                    // Checked again because a pause can start after the first
                                    // check, and the handler must not be called while the scan is
                                    // paused.
                                    this.WaitForProcessingToContinue();
                                }

                                // One call per drain, carrying everything that was collected.
                                this.AppOperationHandlerAddNewEmailsForIndexing(itemsToAdd);
                            }
                        }
                        finally
                        {
                            lock (this.lockObj)
                            {
                                this.processingEmail = false;
                            }
                        }
                    });
            }
        }

        //Note: This will add to the queue and then see if it needs to proces contingent on contact items not currently processing, so that any leftovers are processed
        public bool AddNewContactsForIndexing(ICollection<InfoObjectRalvotro> contacts)
        {
            // Same as AddNewEmailsForIndexing but without the individual path: every contact is
            // queued, and a drain starts once the queue holds at least 1000 and none is running.
            if (this.blockProcessRequests == true)
            {
                return false;
            }

            lock(this.contactItemsToAddQueue)
            {
                foreach (InfoObjectRalvotro contact in contacts)
                {
                    this.contactItemsToAddQueue.Enqueue(contact);
                }

                if (!this.processingContacts)
                {
                    if (this.contactItemsToAddQueue.Count >= ProcessAddItemsBatchSize)
                    {
                        this.ProcessAddNewContactsQueue();
                    }
                }
            }

            return true;
        }

        //Note: After queue is cleared for a specific subscan type only items of that type are sent to the server
        private void ProcessAddNewContactsQueue()
        {
            // Mirrors ProcessAddNewEmailsQueue for contacts: the flag is set before the task
            // starts, there are two pause waits and one handler call with the whole queue, and the
            // flag is cleared in finally.
            if (this.AppOperationHandlerAddNewContactsForIndexing != null)
            {
                lock (this.lockObj)
                {
                    this.processingContacts = true;
                }

                Task.Factory.StartNew(() =>
                    {
                        List<InfoObjectRalvotro> itemsToAdd = new List<InfoObjectRalvotro>(this.contactItemsToAddQueue.Count);

                        try
                        {
                            //If scan process is active, wait for it to become inactive before continuing
                            //However, do not block the timer thread since otherwise the code below would wait in this loop until the batch is over and tiut would block the ui thread
                            if (this.scanProcessSynchronizer.ProcessSyncType != ProcessSyncType.NoSync)
                            {
                                this.WaitForProcessingToContinue();
                            }

                            lock (this.contactItemsToAddQueue)
                            {
                                while (this.contactItemsToAddQueue.Count > 0)
                                {
                                    itemsToAdd.Add(this.contactItemsToAddQueue.Dequeue());
                                }
                            }
                        
                            if (itemsToAdd.Count > 0)
                            {
                                //If scan process is active, wait for it to become inactive before continuing
                                //However, do not block the timer thread since otherwise the code below would wait in this loop until the batch is over and tiut would block the ui thread
                                if (this.scanProcessSynchronizer.ProcessSyncType != ProcessSyncType.NoSync)
                                {
                                    this.WaitForProcessingToContinue();
                                }
                            
                                this.AppOperationHandlerAddNewContactsForIndexing(itemsToAdd);
                            }
                        }
                        finally
                        {
                            lock (this.lockObj)
                            {
                                this.processingContacts = false;
                            }
                        }
                    });
            }
        }

        /// <summary>
        /// Unlike the add methods, nothing is queued here and the update goes straight to the
        /// handler. With no handler the result is true, because the || short-circuits; a blocked
        /// call gives false.
        /// </summary>
        public bool UpdateIndexedContact(InfoObjectRalvotro contact)
        {
            if (this.blockProcessRequests == true)
            {
                return false;
            }

            return this.AppOperationHandlerUpdateIndexedContact == null || this.AppOperationHandlerUpdateIndexedContact(contact);
        }

        //Note: This will add to the queue and then see if it needs to proces contingent on task items not currently processing, so that any leftovers are processed
        public bool AddNewTasksForIndexing(ICollection<TaskItem> tasks)
        {
            // Tasks follow the batch rule that contacts use: queue everything, and drain at 1000
            // or more when not busy.
            if (this.blockProcessRequests == true)
            {
                return false;
            }

            lock(this.taskItemsToAddQueue)
            {
                foreach (TaskItem task in tasks)
                {
                    this.taskItemsToAddQueue.Enqueue(task);
                }

                if (!this.processingTasks)
                {
                    if (this.taskItemsToAddQueue.Count >= ProcessAddItemsBatchSize)
                    {
                        this.ProcessAddNewTasksQueue();
                    }
                }
            }

            return true;
        }

        //Note: After queue is cleared for a specific subscan type only items of that type are sent to the server
        private void ProcessAddNewTasksQueue()
        {
            // Same drain steps as the contact queue, applied to tasks and processingTasks.
            if (this.AppOperationHandlerAddNewTasksForIndexing != null)
            {
                lock (this.lockObj)
                {
                    this.processingTasks = true;
                }

                Task.Factory.StartNew(() =>
                    {
                        List<TaskItem> itemsToAdd = new List<TaskItem>(this.taskItemsToAddQueue.Count);

                        try
                        {
                            //If scan process is active, wait for it to become inactive before continuing
                            //However, do not block the timer thread since otherwise the code below would wait in this loop until the batch is over and tiut would block the ui thread
                            if (this.scanProcessSynchronizer.ProcessSyncType != ProcessSyncType.NoSync)
                            {
                                this.WaitForProcessingToContinue();
                            }

                            lock (this.taskItemsToAddQueue)
                            {
                                while (this.taskItemsToAddQueue.Count > 0)
                                {
                                    itemsToAdd.Add(this.taskItemsToAddQueue.Dequeue());
                                }
                            }
                        
                            if (itemsToAdd.Count > 0)
                            {
                                //If scan process is active, wait for it to become inactive before continuing
                                //However, do not block the timer thread since otherwise the code below would wait in this loop until the batch is over and tiut would block the ui thread
                                if (this.scanProcessSynchronizer.ProcessSyncType != ProcessSyncType.NoSync)
                                {
                                    this.WaitForProcessingToContinue();
                                }
                            
                                this.AppOperationHandlerAddNewTasksForIndexing(itemsToAdd);
                            }
                        }
                        finally
                        {
                            lock (this.lockObj)
                            {
                                this.processingTasks = false;
                            }
                        }
                    });
            }
        }

        /// <summary>
        /// Same result rule as UpdateIndexedContact: false when blocked, true without a handler,
        /// otherwise the handler's answer.
        /// </summary>
        public bool UpdateIndexedTask(TaskItem task)
        {
            if (this.blockProcessRequests == true)
            {
                return false;
            }

            return this.AppOperationHandlerUpdateIndexedTask == null || this.AppOperationHandlerUpdateIndexedTask(task);
        }

        //Note: This will add to the queue and then see if it needs to proces contingent on note items not currently processing, so that any leftovers are processed
        public bool AddNewNotesForIndexing(ICollection<NoteItem> notes)
        {
            // Notes follow the batch rule that contacts use: queue everything, and drain at 1000
            // or more when not busy.
            if (this.blockProcessRequests == true)
            {
                return false;
            }

            lock(this.noteItemsToAddQueue)
            {
                foreach (NoteItem note in notes)
                {
                    this.noteItemsToAddQueue.Enqueue(note);
                }

                if (!this.processingNotes)
                {
                    if (this.noteItemsToAddQueue.Count >= ProcessAddItemsBatchSize)
                    {
                        this.ProcessAddNewNotesQueue();
                    }
                }
            }

            return true;
        }

        //Note: After queue is cleared for a specific subscan type only items of that type are sent to the server
        private void ProcessAddNewNotesQueue()
        {
            // Same drain steps as the contact queue, applied to notes and processingNotes.
            if (this.AppOperationHandlerAddNewNotesForIndexing != null)
            {
                lock (this.lockObj)
                {
                    this.processingNotes = true;
                }

                Task.Factory.StartNew(() =>
                    {
                        List<NoteItem> itemsToAdd = new List<NoteItem>(this.noteItemsToAddQueue.Count);

                        try
                        {
                            //If scan process is active, wait for it to become inactive before continuing
                            //However, do not block the timer thread since otherwise the code below would wait in this loop until the batch is over and tiut would block the ui thread
                            if (this.scanProcessSynchronizer.ProcessSyncType != ProcessSyncType.NoSync)
                            {
                                this.WaitForProcessingToContinue();
                            }

                            lock (this.noteItemsToAddQueue)
                            {
                                while (this.noteItemsToAddQueue.Count > 0)
                                {
                                    itemsToAdd.Add(this.noteItemsToAddQueue.Dequeue());
                                }
                            }
                        
                            if (itemsToAdd.Count > 0)
                            {
                                //If scan process is active, wait for it to become inactive before continuing
                                //However, do not block the timer thread since otherwise the code below would wait in this loop until the batch is over and tiut would block the ui thread
                                if (this.scanProcessSynchronizer.ProcessSyncType != ProcessSyncType.NoSync)
                                {
                                    this.WaitForProcessingToContinue();
                                }
                            
                                this.AppOperationHandlerAddNewNotesForIndexing(itemsToAdd);
                            }
                        }
                        finally
                        {
                            lock (this.lockObj)
                            {
                                this.processingNotes = false;
                            }
                        }
                    });
            }
        }
         
        /// <summary>
        /// Same result rule as UpdateIndexedContact, applied to notes.
        /// </summary>
        public bool UpdateIndexedNote(NoteItem note)
        {
            if (this.blockProcessRequests == true)
            {
                return false;
            }

            return this.AppOperationHandlerUpdateIndexedNote == null || this.AppOperationHandlerUpdateIndexedNote(note);
        }

        //Note: This will add to the queue and then see if it needs to proces contingent on calendarEvent items not currently processing, so that any leftovers are processed
        public bool AddNewCalendarEventsForIndexing(ICollection<EventItem> calendarEvents)
        {
            // Calendar events follow the batch rule that contacts use: queue everything, and drain
            // at 1000 or more when not busy.
            if (this.blockProcessRequests == true)
            {
                return false;
            }

            lock(this.calendarItemsToAddQueue)
            {
                foreach (EventItem calendarEvent in calendarEvents)
                {
                    this.calendarItemsToAddQueue.Enqueue(calendarEvent);
                }

                if (!this.processingCalendarEvents)
                {
                    if (this.calendarItemsToAddQueue.Count >= ProcessAddItemsBatchSize)
                    {
                        this.ProcessAddNewCalendarEventsQueue();
                    }
                }
            }

            return true;
        }

        //Note: After queue is cleared for a specific subscan type only items of that type are sent to the server
        private void ProcessAddNewCalendarEventsQueue()
        {
            // Same drain steps as the contact queue, applied to calendar events and
            // processingCalendarEvents.
            if (this.AppOperationHandlerAddNewCalendarEventsForIndexing != null)
            {
                lock (this.lockObj)
                {
                    this.processingCalendarEvents = true;
                }

                Task.Factory.StartNew(() =>
                    {
                        List<EventItem> itemsToAdd = new List<EventItem>(this.calendarItemsToAddQueue.Count);

                        try
                        {
                            //If scan process is active, wait for it to become inactive before continuing
                            //However, do not block the timer thread since otherwise the code below would wait in this loop until the batch is over and tiut would block the ui thread
                            if (this.scanProcessSynchronizer.ProcessSyncType != ProcessSyncType.NoSync)
                            {
                                this.WaitForProcessingToContinue();
                            }

                            lock (this.calendarItemsToAddQueue)
                            {
                                while (this.calendarItemsToAddQueue.Count > 0)
                                {
                                    itemsToAdd.Add(this.calendarItemsToAddQueue.Dequeue());
                                }
                            }
                        
                            if (itemsToAdd.Count > 0)
                            {
                                //If scan process is active, wait for it to become inactive before continuing
                                //However, do not block the timer thread since otherwise the code below would wait in this loop until the batch is over and tiut would block the ui thread
                                if (this.scanProcessSynchronizer.ProcessSyncType != ProcessSyncType.NoSync)
                                {
                                    this.WaitForProcessingToContinue();
                                }

                                this.AppOperationHandlerAddNewCalendarEventsForIndexing(itemsToAdd);
                            }
                        }
                        finally
                        {
                            lock (this.lockObj)
                            {
                                this.processingCalendarEvents = false;
                            }
                        }
                    });
            }
        }

        /// <summary>
        /// Same result rule as UpdateIndexedContact, applied to calendar events.
        /// </summary>
        public bool UpdateIndexedCalendarEvent(EventItem calendarEvent)
        {
            if (this.blockProcessRequests == true)
            {
                return false;
            }

            return this.AppOperationHandlerUpdateIndexedCalendarEvent == null || this.AppOperationHandlerUpdateIndexedCalendarEvent(calendarEvent);
        }
        #endregion Batch Add Indexing Items
        #endregion Indexing Methods
        

        #region App Operation Methods
        /// <summary>
        /// Forwarded at once, with none of the pause waiting that the sub-scan completion notice
        /// does.
        /// </summary>
        public void NotifyOutlookScanProgress(int progressCount, string itemName)
        {
            if (this.AppOperationHandlerNotifyOutlookScanProgress != null)
            {
                this.AppOperationHandlerNotifyOutlookScanProgress(progressCount, itemName);
            }
        }

        /// <summary>
        /// Makes the completion notice follow the last batch of its type. The pause wait runs on
        /// the calling thread and the rest runs on a task, so the caller returns before the flush
        /// and the notice happen.
        /// </summary>
        public void NotifyOutlookSubScanComplete(SubScanTypes subScanType, OutlookIndexingResult indexResult)
        {
            if (this.AppOperationHandlerNotifyOutlookSubScanComplete != null)
            {
                //If scan process is active, wait for it to become inactive before continuing
                //However, do not block the timer thread since otherwise the code below would wait in this loop until the batch is over and tiut would block the ui thread
                if (this.scanProcessSynchronizer.ProcessSyncType != ProcessSyncType.NoSync)
                {
                    this.WaitForProcessingToContinue();
                }

                Task.Factory.StartNew(() =>
                    {
                        //Don't allow the scan to complete yet until any remaining items are processed on the synchronous operation
                        this.WaitWhileProcessingOutlookSubScanBatch(subScanType);

                        //Clear the queue of any remaining unprocessed items for the subscan
                        this.ProcessAddItemsQueues(true, subScanType);
                        // Needed because ProcessAddItemsQueues only starts drain tasks. The busy
                        // flag, set before each task starts, is what this second wait watches
                        // until the forced batch has been handed to the handler.
                        this.WaitWhileProcessingOutlookSubScanBatch(subScanType);

                        //Then do the notification
                        this.AppOperationHandlerNotifyOutlookSubScanComplete(indexResult);
                    });
            }
        }

        /// <summary>
        /// Polls the busy flag of the one type named, every 0.3 s, until it clears. For AllItems or
        /// any other value no branch matches and the method returns at once, so an AllItems
        /// completion is notified without waiting for the drains.
        /// </summary>
        private void WaitWhileProcessingOutlookSubScanBatch(SubScanTypes subScanType)
        {
            if (subScanType == SubScanTypes.EmailItems)
            {
                while (this.processingEmail)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(0.3));
                }
            }
            else if (subScanType == SubScanTypes.Contacts)
            {
                while (this.processingContacts)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(0.3));
                }
            }
            else if (subScanType == SubScanTypes.Tasks)
            {
                while (this.processingTasks)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(0.3));
                }
            }
            else if (subScanType == SubScanTypes.Notes)
            {
                while (this.processingNotes)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(0.3));
                }
            }
            else if (subScanType == SubScanTypes.CalendarEvents)
            {
                while (this.processingCalendarEvents)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(0.3));
                }
            }
        }

        /// <summary>
        /// Loops without sleeping, and only when the synchronizer is Paused on entry. It keeps
        /// looping while the state stays Paused, then keeps going after a return to NoSync until
        /// MinimumPauseWaitSeconds have passed since entry. Example: a pause that ends 1.2 s in
        /// holds the caller until 3.0 s, while a 5 s pause releases it on the first NoSync read.
        /// Any other sync state ends the wait at once.
        /// </summary>
        private void WaitForProcessingToContinue()
        {
            DateTime startWaitTime = DateTime.Now;
            double pauseWaitSeconds = 0.0;

            if (this.scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Paused)
            {
                while (this.scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.Paused ||
                    (this.scanProcessSynchronizer.ProcessSyncType == ProcessSyncType.NoSync && pauseWaitSeconds < QueryService.MinimumPauseWaitSeconds))
                {
                    // Elapsed time is measured from entry to this method, not from the end of the
                    // pause.
                    pauseWaitSeconds = DateTime.Now.Subtract(startWaitTime).TotalSeconds;
                }
            }
        }

        public void ShowAkin()
        {
            if (this.AppOperationHandlerShowAkin != null)
            {
                this.AppOperationHandlerShowAkin();
            }
        }

        public void ClearDragSurface()
        {
            if (this.AppOperationHandlerClearDragSurface != null)
            {
                this.AppOperationHandlerClearDragSurface();
            }
        }

        /// <summary>
        /// A null object is dropped before the handler check, even when a handler is attached.
        /// </summary>
        public void AddObjectToStickySurfaceAtLocation(InfoObjectRalvotro objectToAdd, int xLocation, int yLocation)
        {
            if (objectToAdd != null && this.AppOperationHandlerAddObjectToStickySurfaceAtLocation != null)
            {
                this.AppOperationHandlerAddObjectToStickySurfaceAtLocation(objectToAdd, xLocation, yLocation);
            }
        }

        /// <summary>
        /// A null object is dropped before the handler check, even when a handler is attached.
        /// </summary>
        public void AddRecentObject(InfoObjectRalvotro recentObject)
        {
            if (recentObject != null && this.AppOperationHandlerAddRecentObject != null)
            {
                this.AppOperationHandlerAddRecentObject(recentObject);
            }
        }

        /// <summary>
        /// Returns null when no handler is attached; a caller sees the same value when the handler
        /// itself returns null.
        /// </summary>
        public AssociateMoveObjectResult AssociateObject(InfoObjectRalvotro sourceObject, InfoObjectRalvotro targetObject, bool doMove, bool isLinked, bool associateChildren)
        {
            if (this.AppOperationHandlerAssociateObject != null)
            {
                return this.AppOperationHandlerAssociateObject(sourceObject, targetObject, doMove, isLinked, associateChildren);
            }

            return null;
        }

        /// <summary>
        /// Unlike the methods that return null, this one yields a newly constructed
        /// AddAkinItemResult when no handler is attached.
        /// </summary>
        public AddAkinItemResult AddEmailItemToAkinTopic(InfoObjectRalvotro topic, EmailItemAkin emailItem)
        {
            AddAkinItemResult addEmailResult = new AddAkinItemResult();

            if (this.AppOperationHandlerAddEmailItem != null)
            {
                return this.AppOperationHandlerAddEmailItem(topic, emailItem);
            }

            return addEmailResult;
        }
        #endregion App Operation Methods
        
        /// <summary>
        /// Hands out the oldest queued collection, or null when the queue is empty, so callers can
        /// poll without Dequeue throwing on an empty queue.
        /// </summary>
        public ICollection<InfoObjectRalvotro> GetCreateCompositeDocQueueItem()
        {
            ICollection<InfoObjectRalvotro> itemList = null;

            if (this.createCompositeDocQueue.Count > 0)
            {
                itemList = this.createCompositeDocQueue.Dequeue();
            }

            return itemList;
        }

        #region Data Access Methods
        /// <summary>
        /// Runs one data-access call on the program's handler; with none attached a call returns the
        /// type's default, as the handler methods above return null.
        /// </summary>
        private T CallDataAccess<T>(Func<IDataAccess, T> call)
        {
            if (this.AppDataAccessHandler != null)
            {
                return call(this.AppDataAccessHandler);
            }

            return default(T);
        }

        /// <summary>
        /// Overload for calls with no result; with no data-access object attached, the call is
        /// skipped without any signal to the caller.
        /// </summary>
        private void CallDataAccess(Action<IDataAccess> call)
        {
            if (this.AppDataAccessHandler != null)
            {
                call(this.AppDataAccessHandler);
            }
        }

        /// <summary>
        /// Every member from here to the end of the region forwards its arguments unchanged to the
        /// IDataAccess method of the same name through CallDataAccess. With no object attached, the
        /// value-returning ones give default(T): false for bool, 0 for int and long, null for
        /// references and for DateTime?, and the zero value for an enum.
        /// </summary>
        public ScanStatus GetScanStatus() { return this.CallDataAccess(d => d.GetScanStatus()); }
        public ProcessSyncType GetProcessSyncType() { return this.CallDataAccess(d => d.GetProcessSyncType()); }
        /// <summary>
        /// This method does not itself touch scanProcessSynchronizer; any effect on the drains'
        /// pause waits depends on what the data-access object does.
        /// </summary>
        public void PauseScanProcessing() { this.CallDataAccess(d => d.PauseScanProcessing()); }
        public void ResumeScanProcessing() { this.CallDataAccess(d => d.ResumeScanProcessing()); }
        /// <summary>
        /// Begin and End are passed on as separate calls; this class keeps no count or pairing
        /// between them.
        /// </summary>
        public void BeginBatchFileRename() { this.CallDataAccess(d => d.BeginBatchFileRename()); }
        public void EndBatchFileRename() { this.CallDataAccess(d => d.EndBatchFileRename()); }
        public bool GetDeserializedRelationsExist() { return this.CallDataAccess(d => d.GetDeserializedRelationsExist()); }
        public void PopulateRelationsForObject(uint infoObjectId, string contextPath, uint contextRelationId, bool getAllChildRelationsExplicit, bool isUserRequestingData) { this.CallDataAccess(d => d.PopulateRelationsForObject(infoObjectId, contextPath, contextRelationId, getAllChildRelationsExplicit, isUserRequestingData)); }
        public System.DateTime? GetModifiedDateOfItem(uint infoObjectId, uint parentContextRelationId, bool isUserRequestingData) { return this.CallDataAccess(d => d.GetModifiedDateOfItem(infoObjectId, parentContextRelationId, isUserRequestingData)); }
        public ICollection<string> GetTermsFromContentIndexByHashIds(ICollection<int> hashIds) { return this.CallDataAccess(d => d.GetTermsFromContentIndexByHashIds(hashIds)); }
        /// <summary>
        /// Returns 0 when no data-access object is attached, as does the grouped variant below.
        /// </summary>
        public int GetMaxToDoPriority() { return this.CallDataAccess(d => d.GetMaxToDoPriority()); }
        public int GetMaxToDoPriorityGrouped() { return this.CallDataAccess(d => d.GetMaxToDoPriorityGrouped()); }
        public void ClearRecentObjects(ICollection<int> indexesToRemove) { this.CallDataAccess(d => d.ClearRecentObjects(indexesToRemove)); }
        public void CreateCompositeDocument(ICollection<InfoObjectRalvotro> docParts) { this.CallDataAccess(d => d.CreateCompositeDocument(docParts)); }
        public ICollection<InfoObjectRalvotro> GetAncestorsOfObject(InfoObjectRalvotro infoObject) { return this.CallDataAccess(d => d.GetAncestorsOfObject(infoObject)); }
        public ICollection<Item> GetItemsBasedOnIdList(ICollection<uint> infoObjectIds, uint parentContextRelationId, InformationTypesSpecification excludedItemTypes, bool tryPopulateRelations, bool isUserRequestingData) { return this.CallDataAccess(d => d.GetItemsBasedOnIdList(infoObjectIds, parentContextRelationId, excludedItemTypes, tryPopulateRelations, isUserRequestingData)); }
        public LocationItem CreateNewLocationItem(string locNameAddrOrGPS, InfoObjectRalvotro parentItem, bool isUserRequestingData) { return this.CallDataAccess(d => d.CreateNewLocationItem(locNameAddrOrGPS, parentItem, isUserRequestingData)); }
        public PhoneNumberItem CreateNewPhoneNumberItem(string phoneNumber, InfoObjectRalvotro parentItem, bool isUserRequestingData) { return this.CallDataAccess(d => d.CreateNewPhoneNumberItem(phoneNumber, parentItem, isUserRequestingData)); }
        public EmailAddressItem CreateNewEmailAddressItem(string emailAddress, InfoObjectRalvotro parentItem, bool isUserRequestingData) { return this.CallDataAccess(d => d.CreateNewEmailAddressItem(emailAddress, parentItem, isUserRequestingData)); }
        public OrganizationItem ConvertPersonToOrganization(PersonItem person, bool isUserRequestingData) { return this.CallDataAccess(d => d.ConvertPersonToOrganization(person, isUserRequestingData)); }
        public PersonItem ConvertOrganizationToPerson(OrganizationItem organization, bool isUserRequestingData) { return this.CallDataAccess(d => d.ConvertOrganizationToPerson(organization, isUserRequestingData)); }
        public PersonItem CreateNewPersonItemObject(string personName) { return this.CallDataAccess(d => d.CreateNewPersonItemObject(personName)); }
        public OrganizationItem CreateNewOrganizationItemObject(string orgName) { return this.CallDataAccess(d => d.CreateNewOrganizationItemObject(orgName)); }
        public ICollection<InfoObjectRalvotro> GetAllPeopleOrganizations(bool getPeopleOnly, bool getOrgsOnly, bool getPartnersOnly, bool getStakeholdersOnly, bool getCustomersOnly) { return this.CallDataAccess(d => d.GetAllPeopleOrganizations(getPeopleOnly, getOrgsOnly, getPartnersOnly, getStakeholdersOnly, getCustomersOnly)); }
        public AssociateMoveObjectResult ValidateAssociateMoveObject(InfoObjectRalvotro sourceObject, InfoObjectRalvotro targetObject, bool doMove, bool associatingChildren, bool isLinking, bool isUserRequestingData) { return this.CallDataAccess(d => d.ValidateAssociateMoveObject(sourceObject, targetObject, doMove, associatingChildren, isLinking, isUserRequestingData)); }
        public DeleteRelationResult DeleteRelation(Relation relationToDelete, bool deleteDescendants, bool isUserRequestingData) { return this.CallDataAccess(d => d.DeleteRelation(relationToDelete, deleteDescendants, isUserRequestingData)); }
        public void DeleteItemFromTopic(Item itemToDelete, bool isUserRequestingData) { this.CallDataAccess(d => d.DeleteItemFromTopic(itemToDelete, isUserRequestingData)); }
        public AddInfoObjectResult AddInfoObject(InfoObjectRalvotro infoObject) { return this.CallDataAccess(d => d.AddInfoObject(infoObject)); }
        /// <summary>
        /// startRow and endRow are passed on as given, so any range checking is left to the
        /// data-access object.
        /// </summary>
        public ICollection<InfoObjectRalvotro> GetAllPeopleDataPage(long startRow, long endRow) { return this.CallDataAccess(d => d.GetAllPeopleDataPage(startRow, endRow)); }
        public bool GetIsFirstNameUSA(string name) { return this.CallDataAccess(d => d.GetIsFirstNameUSA(name)); }
        /// <summary>
        /// Two overloads share this name; the second passes an object or parent id along with the
        /// path.
        /// </summary>
        public InfoObjectRalvotro GetObjectByContextPath(string contextPath, bool isUserRequestingData) { return this.CallDataAccess(d => d.GetObjectByContextPath(contextPath, isUserRequestingData)); }
        public InfoObjectRalvotro GetObjectByContextPath(uint objectOrParentInfoObjectId, string contextPath, bool isUserRequestingData) { return this.CallDataAccess(d => d.GetObjectByContextPath(objectOrParentInfoObjectId, contextPath, isUserRequestingData)); }
        public InfoObjectRalvotro GetObjectByKeyOrId(uint id, string lookupKey, uint contextRelationId, bool isTopicOnly, bool isUserRequestingData) { return this.CallDataAccess(d => d.GetObjectByKeyOrId(id, lookupKey, contextRelationId, isTopicOnly, isUserRequestingData)); }
        public Item GetItemById(uint itemId, uint parentContextRelationId, bool isUserRequestingData) { return this.CallDataAccess(d => d.GetItemById(itemId, parentContextRelationId, isUserRequestingData)); }
        public ICollection<InfoObjectRalvotro> GetSummaryItemsForTopic(uint parentContextRelationId) { return this.CallDataAccess(d => d.GetSummaryItemsForTopic(parentContextRelationId)); }
        public InfoObjectRalvotro GetRootTopicByName(string topicName, bool isUserRequestingData) { return this.CallDataAccess(d => d.GetRootTopicByName(topicName, isUserRequestingData)); }
        public InfoObjectRalvotro RefreshTopic(InfoObjectRalvotro topic, bool isUserRequestingData) { return this.CallDataAccess(d => d.RefreshTopic(topic, isUserRequestingData)); }
        /// <summary>
        /// A caller gets 0 back when no data-access object is attached.
        /// </summary>
        public long AddRelationUnique(RelationTypes relationType, string contextPath, InfoObjectRalvotro sourceObject, uint targetId, bool isSummaryItem, bool isTopicRelation, uint parentContextRelationId, bool isLinked, uint linkedContextRelationId, bool isUserRequestingData) { return this.CallDataAccess(d => d.AddRelationUnique(relationType, contextPath, sourceObject, targetId, isSummaryItem, isTopicRelation, parentContextRelationId, isLinked, linkedContextRelationId, isUserRequestingData)); }
        public ICollection<Relation> GetToDoItemRelations(InfoObjectRalvotro topicFilter, bool orderByTopicPriority, ToDoDeadlineTypes todoType) { return this.CallDataAccess(d => d.GetToDoItemRelations(topicFilter, orderByTopicPriority, todoType)); }
        public void UpdateObjectsContextSpecificProperties(InfoObjectRalvotro infoObject) { this.CallDataAccess(d => d.UpdateObjectsContextSpecificProperties(infoObject)); }
        /// <summary>
        /// This overload goes to the data-access object and returns SearchResultGeneric. The
        /// earlier handler-based overload returns InfoObjectSearchCompareResult and has no
        /// searchKeywordIndex parameter.
        /// </summary>
        public ICollection<SearchResultGeneric> SearchTopicsAndItems(string searchText, bool searchKeywordIndex, SearchFilter excludeFilter, SearchFilter includeFilter, bool onlyFilterItems, bool searchTopics, bool searchItems) { return this.CallDataAccess(d => d.SearchTopicsAndItems(searchText, searchKeywordIndex, excludeFilter, includeFilter, onlyFilterItems, searchTopics, searchItems)); }
        #endregion Data Access Methods

        #endregion Handler Method Implementations
        
        #region Timer Events
        /// <summary>
        /// Runs on a thread-pool thread every ten minutes. The timer keeps running during the
        /// check, so a check that takes longer than the interval can overlap the next one, which
        /// then waits on the dictionary lock.
        /// </summary>
        private void timerCheckClientServices_Elapsed(object sender, ElapsedEventArgs e)
        {
            this.CheckClientServiceInstanceStates();
        }
        #endregion Timer Events
    }
}
