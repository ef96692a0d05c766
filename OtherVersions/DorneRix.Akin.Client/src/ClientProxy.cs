/*
 * Sends requests from a client process to the running Akin application over a WCF named-pipe
 * channel built from the "AkinQueryServiceNamedPipe" endpoint configuration, and keeps that
 * channel registered and rebuilt. The constructor starts registration on a separate thread, which
 * either registers with the service or, when no Akin process runs, stores a local
 * ClientServiceInstance in the manager. Closing or Faulted events from the factory or channel
 * start registration again, with a new factory each time. Most forwarding methods share one shape:
 * check that the Akin process runs, call CheckAndClearFaults, call the service, and on an
 * exception set connectionFailed and return false or null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text.RegularExpressions;
using System.Threading;
using System.Timers;
using DorneRix.Akin.CommonTypes;
using DorneRix.Akin.ProcessManagement;
using DorneRix.Akin.WCFAkinService;
using DorneRix.Akin.WCFSharedContracts;

namespace DorneRix.Akin.Client
{
    public class ClientProxy
    {
        /// <summary>
        /// Set by the forwarding methods when a service call throws; CheckAndClearFaults reads it
        /// to force a rebuild of the factory and channel before the next call, then clears it.
        /// </summary>
        bool connectionFailed;
        /// <summary>
        /// Replaced under channelLock by StartClientServiceRegistration and CheckAndClearFaults, so
        /// the instance built here is swapped out during construction.
        /// </summary>
        ChannelFactory<IQueryService> pipeFactory = new ChannelFactory<IQueryService>("AkinQueryServiceNamedPipe");
        private ClientServiceType clientServiceType;
        private ClientServiceInstanceManager clientServiceInstanceManager;
        /// <summary>
        /// The channel the forwarding methods call through; it stays null until
        /// RegisterClientServiceInstance or a rebuild in CheckAndClearFaults creates one from the
        /// current factory.
        /// </summary>
        private IQueryService pipeQueryServiceProxy;
        /// <summary>
        /// True while RegisterClientServiceInstance runs; GetInfoObjectById and
        /// AddEmailItemToAkinTopic read it so they do not start a second registration during one
        /// already in progress.
        /// </summary>
        private bool isRegistering;
        /// <summary>
        /// Guards every swap of pipeFactory and pipeQueryServiceProxy so the registration thread,
        /// the event handlers and the callers cannot interleave rebuilds; it is not held during the
        /// service calls themselves.
        /// </summary>
        private readonly object channelLock = new object();
        private StreamWriter traceWriter = null;
        /// <summary>
        /// Once set by SignalAkinWCFServicePresence, the Closing and Faulted handlers re-register
        /// at once instead of waiting 5 seconds; nothing in this class sets it back to false.
        /// </summary>
        bool akinWCFServiceHasSignaled;
        /// <summary>
        /// Kept so the registration thread can build a new manager with the same callback the
        /// constructor received.
        /// </summary>
        ClientServiceInstanceIdChangedDelegate clientServiceInstanceIdChangedCallback;     
        private System.Timers.Timer checkAkinCommTimer = null;

        /// <summary>
        /// Only stored and exposed through the property; nothing in this class opens or closes it.
        /// </summary>
        ServiceHost outlookServiceHostListening = null;
        public ServiceHost OutlookServiceHostListening
        {
            get { return this.outlookServiceHostListening; }
            set { this.outlookServiceHostListening = value; }
        }

        public ClientServiceInstanceManager ClientServiceInstanceManager
        {
            get { return clientServiceInstanceManager; }
        }


        /// <summary>
        /// Registration runs on its own thread, so the constructor returns before it finishes and
        /// the manager's ClientServiceInstance may still be unset when the first forwarding calls
        /// arrive.
        /// </summary>
        public ClientProxy(ClientServiceType setClientServiceType, ClientServiceInstanceIdChangedDelegate setClientServiceInstanceIdChangedCallBack)
        {
            this.clientServiceType = setClientServiceType;
            this.clientServiceInstanceManager = new ClientServiceInstanceManager(setClientServiceType, setClientServiceInstanceIdChangedCallBack);
            this.clientServiceInstanceIdChangedCallback = setClientServiceInstanceIdChangedCallBack;

            StartClientServiceRegistration();
        }
        private void checkAkinCommTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
        }

        /// <summary>
        /// Closes the trace writer only when one has been set; with none set the call does nothing.
        /// </summary>
        public void ApplicationExitHandler()
        {
            if(this.traceWriter != null)
            {
                this.traceWriter.Close();
            }
        }
        /// <summary>
        /// Builds a fresh factory with the Closing and Faulted handlers attached, then decides on a
        /// new thread whether to register with the service or store a local instance. The thread is
        /// created with default settings, so it is a foreground thread and keeps the process alive
        /// until it ends. The old factory is unhooked here but not closed.
        /// </summary>
        void StartClientServiceRegistration()
        {
            lock (this.channelLock)
            {
                // Handlers come off the retiring factory and channel first, so a later Closing or
                // Faulted from those objects cannot start yet another registration and build
                // another factory.
                DetachChannelHandlers(pipeFactory);
                DetachChannelHandlers(this.pipeQueryServiceProxy as ICommunicationObject);
                pipeFactory = new ChannelFactory<IQueryService>("AkinQueryServiceNamedPipe");
                pipeFactory.Closing += pipeFactory_Closing;
                pipeFactory.Faulted += pipeFactory_Faulted;
            }
            
            Thread registrationThread = new Thread(new ThreadStart(() =>
                                                      {
                                                          // The check is by the process name "Akin"; a running
                                                          // process does not guarantee its pipe endpoint is
                                                          // ready, in which case the registration below
                                                          // returns null.
                                                          bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                                                          if (akinRunning)
                                                          {
                                                              // The return value is dropped because
                                                              // RegisterClientServiceInstance stores its result in
                                                              // the manager itself.
                                                              RegisterClientServiceInstance(clientServiceType);
                                                          }
                                                          else
                                                          {
                                                              // Builds a manager from the type and callback the
                                                              // constructor saved when none is present.
                                                              if(this.clientServiceInstanceManager == null)
                                                              {
                                                                  this.clientServiceInstanceManager = new ClientServiceInstanceManager(this.clientServiceType, this.clientServiceInstanceIdChangedCallback);
                                                              }

                                                              // With no Akin process, a local instance named after
                                                              // the service type plus "QueryService" is stored, so
                                                              // a type whose ToString() gives X is named
                                                              // "XQueryService"; no call goes over the pipe.
                                                              this.clientServiceInstanceManager.ClientServiceInstance = new ClientServiceInstance(this.clientServiceType, this.clientServiceType.ToString() + "QueryService", null);
                                                          }
                                                      }));
            registrationThread.Start();
        }
        /// <summary>
        /// Creates a new channel from the current factory, hooks its events and asks the service to
        /// register this client, storing the result in the manager. It returns null without
        /// contacting the service when the factory is missing, faulted, closing or closed, and
        /// returns null on every exception from the call.
        /// </summary>
        public ClientServiceInstance RegisterClientServiceInstance(ClientServiceType clientServiceType)
        {
            try
            {
                this.isRegistering = true;
                IQueryService proxy;
                lock (this.channelLock)
                {
                    // A factory in the Created, Opening or Opened state passes; the other three
                    // states mean a rebuild through StartClientServiceRegistration or
                    // CheckAndClearFaults must come first.
                    if (this.pipeFactory == null ||
                    pipeFactory.State == CommunicationState.Faulted ||
                    pipeFactory.State == CommunicationState.Closing ||
                    pipeFactory.State == CommunicationState.Closed)
                    {
                        return null;
                    }

                    // The previous channel is unhooked before the field is overwritten so its
                    // later Closing or Faulted events do not trigger another registration.
                    DetachChannelHandlers(this.pipeQueryServiceProxy as ICommunicationObject);
                    this.pipeQueryServiceProxy = pipeFactory.CreateChannel();
                    // A local copy is taken inside the lock so the rest of this call uses this
                    // channel even if another thread swaps the field afterwards.
                    proxy = this.pipeQueryServiceProxy;
                }
                try
                {
                    ((ICommunicationObject)proxy).Closing += pipeFactory_Closing;
                    ((ICommunicationObject)proxy).Faulted += pipeFactory_Faulted;

                    // The current instance's Address is sent as the id when there is one;
                    // otherwise an empty string is sent.
                    string id = string.Empty;
                    if (this.clientServiceInstanceManager.ClientServiceInstance != null &&
                    !string.IsNullOrEmpty(this.clientServiceInstanceManager.ClientServiceInstance.Address))
                    {
                        id = this.clientServiceInstanceManager.ClientServiceInstance.Address;
                    }

                    try
                    {
                        // Whatever the service returns, including null, replaces the manager's
                        // current instance.
                        this.clientServiceInstanceManager.ClientServiceInstance =
                            proxy.RegisterClientServiceInstance(clientServiceType, null, id);
                    }
                    catch
                    {
                        // The rethrown exception is caught by the enclosing catch right below,
                        // which turns it into a null return.
                        throw;
                    }

                    this.isRegistering = false;

                    return this.ClientServiceInstanceManager.ClientServiceInstance;
                }
                catch
                {
                    // Every exception from channel setup and the service call ends here, including
                    // endpoint and faulted ones, so the two typed catches below only see
                    // exceptions from the locked section; connectionFailed is not set on this
                    // path.
                    return null;
                }
            }
            catch (EndpointNotFoundException)
            {
                this.isRegistering = false;
                return null;
            }
            catch (CommunicationObjectFaultedException)
            {
                this.isRegistering = false;
                return null;
            }
            finally
            {
                // Clears the flag on every exit, including the early null return when the factory
                // is unusable.
                this.isRegistering = false;
            }
        }

        /// <summary>
        /// Runs on whatever thread raises the event and blocks it for 5 seconds unless the service
        /// has signaled, then rebuilds the factory and registers again.
        /// </summary>
        private void pipeFactory_Faulted(object sender, EventArgs e)
        {
            if (!this.akinWCFServiceHasSignaled)
                Thread.Sleep(TimeSpan.FromSeconds(5));
            StartClientServiceRegistration();
        }

        /// <summary>
        /// Same as the Faulted handler: a closing factory or channel leads to a new factory and a
        /// new registration attempt.
        /// </summary>
        private void pipeFactory_Closing(object sender, EventArgs e)
        {
            if (!this.akinWCFServiceHasSignaled)
                Thread.Sleep(TimeSpan.FromSeconds(5));
            StartClientServiceRegistration();
        }
        /// <summary>
        /// The flag is set before registration starts so any Closing or Faulted event raised during
        /// it re-registers without the 5-second wait.
        /// </summary>
        public void SignalAkinWCFServicePresence()
        {
            this.akinWCFServiceHasSignaled = true;
            StartClientServiceRegistration();
        }
        /// <summary>
        /// Unlike most forwarding methods this makes no process check; any failure, including a
        /// null channel or a null instance in the manager, is caught and only sets
        /// connectionFailed.
        /// </summary>
        public void UnRegisterClientServiceInstance()
        {
            try
            {
                this.CheckAndClearFaults();

                this.pipeQueryServiceProxy.UnRegisterClientServiceInstance(this.clientServiceInstanceManager.ClientServiceInstance.Address);
            }
            catch
            {
                connectionFailed = true;
            }
        }
        /// <summary>
        /// Accepts null; removing a handler that was never attached leaves the event unchanged.
        /// </summary>
        private void DetachChannelHandlers(ICommunicationObject target)
        {
            if (target != null)
            {
                target.Closing -= pipeFactory_Closing;
                target.Faulted -= pipeFactory_Faulted;
            }
        }
        /// <summary>
        /// Called before each service call. When the factory is faulted or the previous call
        /// failed, it unhooks and closes the old factory, waits, and creates a new factory and
        /// channel. Only the factory state and the flag are checked, so a faulted channel on a
        /// healthy factory is rebuilt only after a call through it has failed and set
        /// connectionFailed.
        /// </summary>
        private void CheckAndClearFaults()
        {
            lock (this.channelLock)
            {
                if (this.pipeFactory.State == CommunicationState.Faulted || this.connectionFailed)
                {
                    DetachChannelHandlers(this.pipeFactory);
                    DetachChannelHandlers(this.pipeQueryServiceProxy as ICommunicationObject);
                    // A factory already closing or closed is not closed again; otherwise Close is
                    // given a 1-second timeout.
                    if (this.pipeFactory.State != CommunicationState.Closing && this.pipeFactory.State != CommunicationState.Closed)
                    {
                        this.pipeFactory.Close(TimeSpan.FromSeconds(1));
                    }
                    // Together with the 1-second close, the first call after a failure can take
                    // about 2.3 seconds longer than usual.
                    Thread.Sleep(TimeSpan.FromSeconds(1.3));
                    this.pipeFactory = new ChannelFactory<IQueryService>("AkinQueryServiceNamedPipe");
                    this.pipeFactory.Closing += pipeFactory_Closing;
                    this.pipeFactory.Faulted += pipeFactory_Faulted;
                    this.pipeQueryServiceProxy = this.pipeFactory.CreateChannel();
                }
                // Cleared whether or not a rebuild happened, so one failure causes at most one
                // rebuild.
                this.connectionFailed = false;
            }
        }
        /// <summary>
        /// When Akin is not running it is started and the method waits 3 seconds; the ShowAkin
        /// request goes over the pipe only when the process was already running at the check.
        /// </summary>
        public void ShowAkin()
        {
            try
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if (!akinRunning)
                {
                    DorneRix.Akin.ProcessManagement.ProcessStarter.StartProcess("Akin");
                    Thread.Sleep(TimeSpan.FromSeconds(3));
                }
                if (akinRunning)
                {
                    this.CheckAndClearFaults();
                    this.pipeQueryServiceProxy.ShowAkin();
                }
            }
            catch
            {
                connectionFailed = true;
            }
        }
        /// <summary>
        /// Notifies the service that an item was opened; does nothing when Akin is not running, and
        /// a failure only sets connectionFailed.
        /// </summary>
        public void RegisterOpenedItem(InfoObjectAkin openedItem)
        {
            try
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if (akinRunning)
                {
                    this.CheckAndClearFaults();
                    this.pipeQueryServiceProxy.RegisterOpenedItem(openedItem);
                }
            }
            catch
            {
                connectionFailed = true;
            }
        }
        public void RegisterClosedItem(InfoObjectAkin closedItem)
        {
            try
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if (akinRunning)
                {
                    this.CheckAndClearFaults();
                    this.pipeQueryServiceProxy.RegisterClosedItem(closedItem);
                }
            }
            catch
            {
                connectionFailed = true;
            }
        }
        /// <summary>
        /// False is returned when Akin is not running, when the service returns false, or when the
        /// call throws, so a caller cannot tell these cases apart.
        /// </summary>
        public bool AddNewEmailForIndexing(EmailItemAkin email)
        {
                 bool added = false;
            try
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if (akinRunning)
                {
                    this.CheckAndClearFaults();
                    added = this.pipeQueryServiceProxy.AddNewEmailForIndexing(email);
                }
            }
            catch
            {
                connectionFailed = true;
            }
            return added;
        }
        /// <summary>
        /// processIndividually is passed through to the service unchanged; false covers both a
        /// service refusal and a failed or skipped call.
        /// </summary>
        public bool AddNewEmailsForIndexing(ICollection<EmailItemAkin> emails, bool processIndividually)
        {
            bool results = false;
            try
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if (akinRunning)
                {
                    this.CheckAndClearFaults();
                    results= this.pipeQueryServiceProxy.AddNewEmailsForIndexing(emails, processIndividually);
                }
            }
            catch
            {
                connectionFailed = true;
            }
            return results;
        }
        /// <summary>
        /// Same pattern as the email methods: false also means Akin was not running or the call
        /// failed.
        /// </summary>
        public bool AddNewContactForIndexing(InfoObjectAkin contact)
        {
            bool added = false;
            try
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if (akinRunning)
                {
                    this.CheckAndClearFaults();
                    added = this.pipeQueryServiceProxy.AddNewContactForIndexing(contact);
                }
            }
            catch
            {
                connectionFailed = true;
            }
            return added;
        }
        public bool AddNewContactsForIndexing(ICollection<InfoObjectAkin> contacts)
        {
            bool added = false;
            try
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if (akinRunning)
                {
                    this.CheckAndClearFaults();
                    added = this.pipeQueryServiceProxy.AddNewContactsForIndexing(contacts);
                }
            }
            catch (Exception)
            {
                connectionFailed = true;
            }

            // This wait runs after every call, including when Akin is not running or the call
            // failed, so each call takes at least 2 seconds.
            Thread.Sleep(TimeSpan.FromSeconds(2));
            return added;
        }

        /// <summary>
        /// Returns the service's result; false also covers a missing Akin process or a failed call.
        /// </summary>
        public bool UpdateIndexedContact(InfoObjectAkin contact)
        {
            bool updated = false;
            try
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if (akinRunning)
                {
                    this.CheckAndClearFaults();
                    updated = this.pipeQueryServiceProxy.UpdateIndexedContact(contact);
                }
            }
            catch
            {
                connectionFailed = true;
            }
            return updated;
        }
        /// <summary>
        /// Task, note and calendar event methods below all follow the same check, rebuild and call
        /// pattern, with false for a missing process or a failure.
        /// </summary>
        public bool AddNewTaskForIndexing(TaskItem task)
        {
            bool added = false;
            try
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if (akinRunning)
                {
                    this.CheckAndClearFaults();
                    added = this.pipeQueryServiceProxy.AddNewTaskForIndexing(task);
                }
            }
            catch
            {
                connectionFailed = true;
            }
            return added;
        }
        public bool AddNewTasksForIndexing(ICollection<TaskItem> tasks)
        {
            bool added = false;
            try
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if (akinRunning)
                {
                    this.CheckAndClearFaults();
                    added = this.pipeQueryServiceProxy.AddNewTasksForIndexing(tasks);
                }
            }
            catch
            {
                connectionFailed = true;
            }
            return added;
        }
        public bool UpdateIndexedTask(TaskItem task)
        {
            bool updated = false;
            try
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if (akinRunning)
                {
                    this.CheckAndClearFaults();
                    updated = this.pipeQueryServiceProxy.UpdateIndexedTask(task);
                }
            }
            catch
            {
                connectionFailed = true;
            }
            return updated;
        }
        public bool AddNewNoteForIndexing(NoteItem note)
        {
            bool added = false;
            try
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if (akinRunning)
                {
                    this.CheckAndClearFaults();
                    added = this.pipeQueryServiceProxy.AddNewNoteForIndexing(note);
                }
            }
            catch
            {
                connectionFailed = true;
            }
            return added;
        }
        public bool AddNewNotesForIndexing(ICollection<NoteItem> notes)
        {
            bool added = false;
            try
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if (akinRunning)
                {
                    this.CheckAndClearFaults();
                    added = this.pipeQueryServiceProxy.AddNewNotesForIndexing(notes);
                }
            }
            catch
            {
                connectionFailed = true;
            }
            return added;
        }
        public bool UpdateIndexedNote(NoteItem note)
        {
            bool updated = false;
            try
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if (akinRunning)
                {
                    this.CheckAndClearFaults();
                    updated = this.pipeQueryServiceProxy.UpdateIndexedNote(note);
                }
            }
            catch
            {
                connectionFailed = true;
            }
            return updated;
        }
        public bool AddNewCalendarEventForIndexing(EventItem calendarEvent)
        {
            bool added = false;
            try
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if (akinRunning)
                {
                    this.CheckAndClearFaults();
                    added = this.pipeQueryServiceProxy.AddNewCalendarEventForIndexing(calendarEvent);
                }
            }
            catch
            {
                connectionFailed = true;
            }
            return added;
        }
        public bool AddNewCalendarEventsForIndexing(ICollection<EventItem> calendarEvents)
        {
            bool added = false;
            try
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if (akinRunning)
                {
                    this.CheckAndClearFaults();
                    added = this.pipeQueryServiceProxy.AddNewCalendarEventsForIndexing(calendarEvents);
                }
            }
            catch
            {
                connectionFailed = true;
            }
            return added;
        }
        public bool UpdateIndexedCalendarEvent(EventItem calendarEvent)
        {
            bool updated = false;
            try
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if (akinRunning)
                {
                    this.CheckAndClearFaults();
                    updated = this.pipeQueryServiceProxy.UpdateIndexedCalendarEvent(calendarEvent);
                }
            }
            catch
            {
                connectionFailed = true;
            }
            return updated;
        }
        /// <summary>
        /// Progress reports are fire-and-forget; when Akin is not running they are dropped without
        /// any error reaching the caller.
        /// </summary>
        public void NotifyOutlookScanProgress(int progressCount, string itemName)
        {
            try
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if (akinRunning)
                {
                    this.CheckAndClearFaults();
                    this.pipeQueryServiceProxy.NotifyOutlookScanProgress(progressCount, itemName);
                }
            }
            catch
            {
                connectionFailed = true;
            }
        }
        /// <summary>
        /// A failed completion notice only sets connectionFailed, so the caller is not told the
        /// service missed it.
        /// </summary>
        public void NotifyOutlookSubScanComplete(SubScanTypes subScanType, OutlookIndexingResult indexResult)
        {
            try
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if (akinRunning)
                {
                    this.CheckAndClearFaults();
                    this.pipeQueryServiceProxy.NotifyOutlookSubScanComplete(subScanType, indexResult);
                }
            }
            catch
            {
                connectionFailed = true;
            }
        }
        public void NotifyNewEmailCacheFileReady()
        {
            try
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if (akinRunning)
                {
                    this.CheckAndClearFaults();
                    this.pipeQueryServiceProxy.NotifyNewEmailCacheFileReady();
                }
            }
            catch
            {
                connectionFailed = true;
            }
        }
        public void AddRecentObject(InfoObjectAkin recentObject)
        {
            try
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if (akinRunning)
                {
                    this.CheckAndClearFaults();
                    this.pipeQueryServiceProxy.AddRecentObject(recentObject);
                }
            }
            catch
            {
                connectionFailed = true;
            }
        }
        public void ClearDragSurface()
        {
            try
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if (akinRunning)
                {
                    this.CheckAndClearFaults();
                    this.pipeQueryServiceProxy.ClearDragSurface();
                }
            }
            catch
            {
                connectionFailed = true;
            }
        }
        public void AddObjectToStickySurfaceAtLocation(InfoObjectAkin objectToAdd, int xLocation, int yLocation)
        {
            try
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if (akinRunning)
                {
                    this.CheckAndClearFaults();
                    this.pipeQueryServiceProxy.AddObjectToStickySurfaceAtLocation(objectToAdd, xLocation, yLocation);
                }
            }
            catch
            {
                connectionFailed = true;
            }
        }
        /// <summary>
        /// Null is returned both when Akin is not running and when the call fails; an empty
        /// collection can come only from the service.
        /// </summary>
        public ICollection<InfoObjectAkin> GetAllAddressesForPersonOrOrg(InfoObjectAkin personOrOrg)
        {
            try
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if (akinRunning)
                {
                    this.CheckAndClearFaults();
                    return this.pipeQueryServiceProxy.GetAllAddressesForPersonOrOrg(personOrOrg);
                }
            }
            catch
            {
                connectionFailed = true;
                return null;
            }

            return null;
        }
        public ICollection<InfoObjectAkin> GetAllEmailAddressesForPersonOrOrg(InfoObjectAkin personOrOrg)
        {
            try
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if (akinRunning)
                {
                    this.CheckAndClearFaults();
                    return this.pipeQueryServiceProxy.GetAllEmailAddressesForPersonOrOrg(personOrOrg);
                }
            }
            catch
            {
                connectionFailed = true;
                return null;
            }

            return null;
        }
        public ICollection<InfoObjectAkin> GetAllPhoneNumbersForPersonOrOrg(InfoObjectAkin personOrOrg)
        {
            try
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if (akinRunning)
                {
                    this.CheckAndClearFaults();
                    return this.pipeQueryServiceProxy.GetAllPhoneNumbersForPersonOrOrg(personOrOrg);
                }
            }
            catch
            {
                connectionFailed = true;
                return null;
            }

            return null;
        }
        /// <summary>
        /// The three flags are passed through unchanged; null means no result was obtained, either
        /// because Akin was not running or because the call failed.
        /// </summary>
        public AssociateMoveObjectResult AssociateObject(InfoObjectAkin sourceObject, InfoObjectAkin targetObject, bool doMove, bool isLinked, bool associateChildren)
        {
            try
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if (akinRunning)
                {
                    this.CheckAndClearFaults();
                    return this.pipeQueryServiceProxy.AssociateObject(sourceObject, targetObject, doMove, isLinked, associateChildren);
                }
            }
            catch
            {
                connectionFailed = true;
                return null;
            }
            return null;
        }
        /// <summary>
        /// Null covers a missing process and a failed call as well as any null the service itself
        /// returns.
        /// </summary>
        public Relation GetFirstRelationForObject(UInt32 infoObjectId)
        {
            try
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if (akinRunning)
                {
                    this.CheckAndClearFaults();
                    return this.pipeQueryServiceProxy.GetFirstRelationForObject(infoObjectId);
                }
            }
            catch
            {
                connectionFailed = true;
                return null;
            }

            return null;
        }
        public Relation GetContextRelationForObject(UInt32 infoObjectId, UInt32 contextRelationId)
        {
            try
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if (akinRunning)
                {
                    this.CheckAndClearFaults();
                    return this.pipeQueryServiceProxy.GetContextRelationForObject(infoObjectId, contextRelationId);
                }

            }
            catch
            {
                connectionFailed = true;
                return null;
            }
            return null;
        }
        /// <summary>
        /// Returns the service's collection as received, or null when Akin is not running or the
        /// call fails.
        /// </summary>
        public ICollection<InfoObjectAkin> GetCreateCompositeDocQueueItem()
        {
            try
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if (akinRunning)
                {
                    this.CheckAndClearFaults();
                    return this.pipeQueryServiceProxy.GetCreateCompositeDocQueueItem();
                }
            }
            catch
            {
                connectionFailed = true;
                return null;
            }
            return null;
        }
        /// <summary>
        /// The item is opened only when Akin is already running; this method never starts the
        /// process.
        /// </summary>
        public void OpenItemInAkin(InfoObjectAkin itemToOpen)
        {
            try
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if (akinRunning)
                {
                    this.CheckAndClearFaults();
                    this.pipeQueryServiceProxy.OpenItemInAkin(itemToOpen);
                }
            }
            catch
            {
                connectionFailed = true;
            }
        }
        /// <summary>
        /// Registers first only when there is no manager and no registration is running, and only
        /// if Akin runs. Only EndpointNotFoundException is caught here, so other exceptions from
        /// the rebuild or the call, such as a faulted channel, reach the caller and do not set
        /// connectionFailed.
        /// </summary>
        public InfoObjectAkin GetInfoObjectById(UInt32 infoObjectId, UInt32 contextRelationId)
        {
            if (clientServiceInstanceManager == null && !isRegistering)
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if(akinRunning)
                {
                    RegisterClientServiceInstance(clientServiceType);
                }
            }
            try
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if (akinRunning)
                {
                    this.CheckAndClearFaults();
                    return this.pipeQueryServiceProxy.GetInfoObjectById(infoObjectId, contextRelationId);
                }
            }
            catch (EndpointNotFoundException)
            {
                connectionFailed = true;
                return null;
            }

            return null;
        }
        /// <summary>
        /// The ids and both flags go to the service unchanged; null is returned for a missing
        /// process or any failure.
        /// </summary>
        public InfoObjectAkin GetTopicById(UInt32 infoObjectId, UInt32 contextRelationId, UInt32 parentContextRelationId, bool isTargetOfRelation, bool tryPopulateRelations)
        {

            try
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if (akinRunning)
                {
                    this.CheckAndClearFaults();
                    return this.pipeQueryServiceProxy.GetTopicById(infoObjectId, contextRelationId, parentContextRelationId, isTargetOfRelation, tryPopulateRelations);
                }
            }
            catch
            {
                connectionFailed = true;
                return null;
            }
            return null;
        }
        /// <summary>
        /// Escapes a value for a double-quoted Windows command-line argument. Backslashes before a
        /// quote are doubled and the quote is escaped, so a\"b becomes a\\\"b; trailing backslashes
        /// are doubled so the caller's closing quote is not escaped, so C:\dir\ becomes C:\dir\\.
        /// Null and empty values are returned as they are.
        /// </summary>
        private static string EscapeCommandLineArgument(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            string escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            return Regex.Replace(escaped, @"(\\+)$", @"$1$1");
        }
        /// <summary>
        /// Returns null on success and an error message otherwise. When Akin is not running the
        /// search goes to the new process as command-line arguments instead of over the pipe: text
        /// say "hi" at 100,200 gives /InitialSearch "say \"hi\"" /NEWLOC "100,200".
        /// </summary>
        public string SendSearchQueryToAkinUI(string searchText, int newLocationX, int newLocationY)
        {
            try
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if(!akinRunning)
                {
                    try
                    {
                        bool processStarted = DorneRix.Akin.ProcessManagement.ProcessStarter.StartProcess("Akin", "/InitialSearch \"" + EscapeCommandLineArgument(searchText) + "\" /NEWLOC \"" + newLocationX + "," + newLocationY + "\"");
                        // A start that returns false gets the same message as a start that throws.
                        if (!processStarted)
                        {
                            return "The AKIN service was not running, so we tried starting it, and we were unable. If AKIN is not running, please start it manually. If it is running, please shut it down and re-start it manually.";
                        }
                    }
                    catch (Exception)
                    {
                        string errorMessage = "The AKIN service was not running, so we tried starting it, and we were unable. If AKIN is not running, please start it manually. If it is running, please shut it down and re-start it manually.";
                        return errorMessage;
                    }
                }
                else
                {
                    this.CheckAndClearFaults();
                    this.pipeQueryServiceProxy.SendSearchQueryToAkinUI(searchText, newLocationX, newLocationY);
                }
            }
            catch (Exception)
            {
                // Reached when the rebuild or the pipe call fails while Akin was running; the
                // starting path has its own catch above.
                connectionFailed = true;

                string errorMessage = "Could not communicate with or start AKIN service. It may be in the middle of starting up or shutting down. Either wait, or start/re-start AKIN manually.";
                return errorMessage;
            }
            return null;
        }
        /// <summary>
        /// All filters and flags are passed through unchanged; null is returned for a missing
        /// process or a failure.
        /// </summary>
        public ICollection<InfoObjectSearchCompareResult> SearchTopicsAndItems(string searchText, SearchFilter excludeFilter, SearchFilter includeFilter, bool onlyFilterItems, bool searchTopics, bool searchItems, bool onlyGetFirstInstanceOfItems)
        {
            try
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if (akinRunning)
                {
                    this.CheckAndClearFaults();
                    return this.pipeQueryServiceProxy.SearchTopicsAndItems(searchText, excludeFilter, includeFilter, onlyFilterItems, searchTopics, searchItems, onlyGetFirstInstanceOfItems);
                }
            }
            catch
            {
                connectionFailed = true;
                return null;
            }

            return null;
        }
        /// <summary>
        /// Returns the service's item for the given path and entry id, or null when Akin is not
        /// running or the call fails.
        /// </summary>
        public InfoObjectAkin GetAkinItem(string filePath, string entryId)
        {
            try
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if (akinRunning)
                {
                    this.CheckAndClearFaults();
                    return this.pipeQueryServiceProxy.GetAkinItem(filePath, entryId);
                }
            }
            catch
            {
                connectionFailed = true;
                return null;
            }
            return null;
        }
        public ICollection<Relation> GetAllRelationsForObject(UInt32 infoObjectId)
        {
            try
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if (akinRunning)
                {
                    this.CheckAndClearFaults();
                    return this.pipeQueryServiceProxy.GetAllRelationsForObject(infoObjectId);
                }
            }
            catch
            {
                connectionFailed = true;
                return null;
            }
            return null;
        }
        /// <summary>
        /// Null covers a missing process and a failed call as well as a null from the service.
        /// </summary>
        public InfoObjectAkin GetRootTopic(Relation relation)
        {
            try
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if (akinRunning)
                {
                    this.CheckAndClearFaults();
                    return this.pipeQueryServiceProxy.GetRootTopic(relation);
                }
            }
            catch
            {
                connectionFailed = true;
                return null;
            }
            return null;
        }
        /// <summary>
        /// newTopicInst is set to null first so it has a value on every return path; only a
        /// successful service call replaces it.
        /// </summary>
        public ICollection<InfoObjectAkin> GetAllMembersOfTopic(InfoObjectAkin topic, bool getCustomOrdering, bool itemsOnly, bool addTopicItemHybridAsSelfMember, out InfoObjectAkin newTopicInst)
        {
            newTopicInst = null;
            try
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if (akinRunning)
                {
                    this.CheckAndClearFaults();
                    return this.pipeQueryServiceProxy.GetAllMembersOfTopic(topic, getCustomOrdering, itemsOnly, addTopicItemHybridAsSelfMember, out newTopicInst);
                }
            }
            catch
            {
                connectionFailed = true;
                return null;
            }
            return null;
        }
        /// <summary>
        /// Returns the service's collection, or null when Akin is not running or the call fails.
        /// </summary>
        public ICollection<InfoObjectAkin> GetNonCategorizedItems()
        {
            try
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if (akinRunning)
                {
                    this.CheckAndClearFaults();
                    return this.pipeQueryServiceProxy.GetNonCategorizedItems();
                }
            }
            catch
            {
                connectionFailed = true;
                return null;
            }
            return null;
        }
        /// <summary>
        /// The sequence from the service is returned as received, without copying it.
        /// </summary>
        public IEnumerable<InfoObjectAkin> GetTopicsFiltered(ICollection<UInt32> idFilterList, bool rootTopicsOnly)
        {
            try
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if (akinRunning)
                {
                    this.CheckAndClearFaults();
                    IEnumerable<InfoObjectAkin> result= this.pipeQueryServiceProxy.GetTopicsFiltered(idFilterList, rootTopicsOnly);
                    return result;
                }
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                connectionFailed = true;
                return null;
            }
            return null;
        }
        /// <summary>
        /// contextPath and the ordering flag go to the service unchanged; null means Akin was not
        /// running or the call failed.
        /// </summary>
        public ICollection<InfoObjectAkin> GetChildTopics(UInt32 parentContextRelationId, bool useCustomOrder, string contextPath)
        {
            try
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if (akinRunning)
                {
                    this.CheckAndClearFaults();
                    return this.pipeQueryServiceProxy.GetChildTopics(parentContextRelationId, useCustomOrder, contextPath);
                }
            }
            catch
            {
                connectionFailed = true;
                return null;
            }
            return null;
        }
        /// <summary>
        /// result stays null, so a missing process or a failed call returns null and only a
        /// completed call returns the service's result.
        /// </summary>
        public UpdateInfoObjectResult UpdateInfoObject(InfoObjectAkin objToUpdate, ToDoDeadlineTypes todoType, bool updateName, bool isItemToTopic, bool updateKeyWords)
        {
            UpdateInfoObjectResult result = null;
            try
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if (akinRunning)
                {
                    this.CheckAndClearFaults();
                    return this.pipeQueryServiceProxy.UpdateInfoObject(objToUpdate, todoType, updateName, isItemToTopic, updateKeyWords);
                }
            }
            catch
            {
                connectionFailed = true;
            }

            return result;
        }
        /// <summary>
        /// Retries on EndpointNotFoundException or CommunicationObjectFaultedException while Akin
        /// runs and attempts is below 2, waiting 3 seconds before each retry. A caller passing 0
        /// gets up to three calls and 6 seconds of waiting before the default result with its
        /// message comes back. Other exceptions reach the caller.
        /// </summary>
        public AddAkinItemResult AddEmailItemToAkinTopic(InfoObjectAkin topic, EmailItemAkin emailItem, int attempts)
        {
            AddAkinItemResult result = new AddAkinItemResult();
            result.Message = "Could not communicate with aKin. Please start it manually.";
            int maximunAttemptsNumber = 2;
            try
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if (akinRunning)
                {
                    this.CheckAndClearFaults();
                    // On success the service's result is returned in place of the default one.
                    return this.pipeQueryServiceProxy.AddEmailItemToAkinTopic(topic, emailItem);
                }
            }
            catch (EndpointNotFoundException)
            {
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if (akinRunning && attempts < maximunAttemptsNumber)
                {
                    attempts ++;
                    // Registration is attempted only when none is running and the manager holds no
                    // instance; these catches do not set connectionFailed, so the retry rebuilds
                    // the channel only if the factory itself is faulted.
                    if (!isRegistering && this.clientServiceInstanceManager.ClientServiceInstance == null)
                    {
                        RegisterClientServiceInstance(clientServiceType);
                    }
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(3));
                    return AddEmailItemToAkinTopic(topic, emailItem, attempts);
                }
            }
            catch (CommunicationObjectFaultedException)
            {
                // Same retry rule as the endpoint case above, counted against the same attempts
                // value.
                bool akinRunning = DorneRix.Akin.ProcessManagement.ProcessStarter.IsProcessRunning("Akin");
                if (akinRunning && attempts < maximunAttemptsNumber)
                {
                    attempts ++;
                    if (!isRegistering && this.clientServiceInstanceManager.ClientServiceInstance == null)
                    {
                        RegisterClientServiceInstance(clientServiceType);
                    }
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(3));
                    return AddEmailItemToAkinTopic(topic, emailItem, attempts);
                }
            }          
            // Reached when Akin is not running or the retries are used up, with the default
            // message set at the start.
            return result;
        }
    }
}
