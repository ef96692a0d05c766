/*
 * Forwards an add-in's requests to a separate local program, found by the process name "Ralvotro",
 * over a named-pipe WCF channel: items to index, progress notices, searches and lookups. The
 * constructor starts registration on a new thread. If the process is running, that thread
 * registers this client's instance over the pipe; otherwise it gives the instance manager a
 * locally built instance. Faulted or Closing events on the registration factory and channels start
 * registration again, after a 5-second pause until SignalAkinWCFServicePresence is called. The
 * forwarding members look the process up, let CheckAndClearFaults rebuild the factory and channel
 * when needed, then call the channel. Channel creation and registration hold channelGate, the lock
 * also given to OneCallAtATime.Wrap for the channel's calls.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using System.Collections;
using System.ServiceModel;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Security;
using System.ServiceModel.Security.Tokens;
using System.IO.Pipes;
using System.Threading;
using System.Timers;
using System.Text.RegularExpressions;
using DorneRix.Ralvotro.ProcessManagement;

using DorneRix.Ralvotro.WCFSharedContracts;
using DorneRix.Ralvotro.WCFAkinService;
using DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Ralvotro.Client
{
    /// <summary>
    /// Every service call checks first that the "Ralvotro" process is running, then rebuilds the
    /// channel if needed. A failure sets connectionFailed so the next call rebuilds the channel,
    /// and the method returns false, null or nothing instead of throwing, except where a narrower
    /// catch is noted.
    /// </summary>
    public class ClientProxy
    {
        /// <summary>
        /// Set by the catch of any failed forwarding call. CheckAndClearFaults reads and clears it,
        /// so the next call rebuilds the factory and channel once instead of reusing the channel
        /// that failed.
        /// </summary>
        private bool connectionFailed = false;
        /// <summary>
        /// The type sent with every registration: the constructor's, the restarts from the Faulted
        /// and Closing handlers, and the retries in GetInfoObjectById and AddEmailItemToAkinTopic.
        /// </summary>
        private ClientServiceType clientServiceType;

        /// <summary>
        /// Built in the constructor. It holds the current ClientServiceInstance, whose Address is
        /// sent again as existingAddress on re-registration and is sent by
        /// UnRegisterClientServiceInstance.
        /// </summary>
        private ClientServiceInstanceManager clientServiceInstanceManager = null;
        public ClientServiceInstanceManager ClientServiceInstanceManager
        {
            get { return clientServiceInstanceManager; }
        }

        /// <summary>
        /// The constructor's call to StartClientServiceRegistration replaces this factory straight
        /// away. Only factories made there get the Faulted and Closing handlers; those made by
        /// CheckAndClearFaults get none.
        /// </summary>
        private ChannelFactory<IQueryService> pipeFactory =
            new ChannelFactory<IQueryService>("AkinQueryServiceNamedPipe");

        /// <summary>
        /// The channel every forwarding call uses. It stays null until a registration or
        /// CheckAndClearFaults creates one, and CheckAndClearFaults creates one whenever it is
        /// null, so callers dereference it right after that check.
        /// </summary>
        private IQueryService pipeQueryServiceProxy;
        /// <summary>
        /// The one lock for both creating a channel and the wrapped channel's calls. A registration
        /// holds it for its whole attempt, so forwarding calls wait behind a registration in
        /// progress.
        /// </summary>
        private readonly object channelGate = new object();

        /// <summary>
        /// GetInfoObjectById and AddEmailItemToAkinTopic read this without the lock and skip
        /// starting their own registration while it is true.
        /// </summary>
        private bool isRegistering = false;

        private System.IO.StreamWriter traceWriter;

        /// <summary>
        /// False until SignalAkinWCFServicePresence runs, then true for the rest of the object's
        /// life. While it is false, each restart from the Faulted or Closing handler first blocks
        /// the raising thread for 5 seconds.
        /// </summary>
        private bool akinWCFServiceHasSignaled = false;
        private ClientServiceInstanceIdChangedDelegate clientServiceInstanceIdChangedCallback;

        private System.Timers.Timer checkRalvotroCommTimer;
        /// <summary>
        /// Only stored for callers; nothing in this class opens, closes or reads the host.
        /// </summary>
        private ServiceHost outlookServiceHostListening;
        public ServiceHost OutlookServiceHostListening
        {
            get { return outlookServiceHostListening; }
            set { outlookServiceHostListening = value; }
        }

        /// <summary>
        /// The callback is kept as well as handed to the manager, so the registration thread can
        /// build a manager with the same callback if it finds none. Registration runs on its own
        /// thread, so the constructor returns before an instance exists, and the first calls may
        /// find ClientServiceInstance unset.
        /// </summary>
        public ClientProxy(ClientServiceType setClientServiceType, ClientServiceInstanceIdChangedDelegate setClientServiceInstanceIdChangedCallBack)
        {
            this.clientServiceType = setClientServiceType;
            this.clientServiceInstanceManager = new ClientServiceInstanceManager(setClientServiceType, setClientServiceInstanceIdChangedCallBack);
            this.clientServiceInstanceIdChangedCallback = setClientServiceInstanceIdChangedCallBack;

            StartClientServiceRegistration();
        }

        #region timer methods
        private void checkRalvotroCommTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
        }
        #endregion

        #region Registration

        /// <summary>
        /// Closes the trace writer when one is set. It neither unregisters the instance nor closes
        /// the pipe factory or channel.
        /// </summary>
        public void ApplicationExitHandler()
        {
            if (this.traceWriter != null)
            {
                this.traceWriter.Close();
            }
        }

        private void StartClientServiceRegistration()
        {
            // Each run builds a new factory from the endpoint name, so a restart from the Faulted
            // or Closing handlers never reuses the factory that raised the event.
            this.pipeFactory = new ChannelFactory<IQueryService>("AkinQueryServiceNamedPipe");

            // WCF raises Closing on the thread that calls Close. Closing a factory made here, for
            // example from CheckAndClearFaults, therefore runs pipeFactory_Closing inline, with
            // its pause and a new registration, before Close returns.
            this.pipeFactory.Closing += new EventHandler(pipeFactory_Closing);
            this.pipeFactory.Faulted += new EventHandler(pipeFactory_Faulted);

            // The thread is not marked as background, so a registration still waiting on the pipe
            // keeps the process alive until it ends.
            Thread t = new Thread(
                    new ThreadStart(
                        () =>
                        {
                            bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                            if (isRalvotroRunning)
                            {
                                this.RegisterClientServiceInstance(clientServiceType);
                            }
                            else
                            {
                                // The constructor sets the manager, so this rebuild uses the
                                // stored type and callback only if the field is null at this
                                // point.
                                if (clientServiceInstanceManager == null)
                                {
                                    clientServiceInstanceManager = new DorneRix.Ralvotro.Client.ClientServiceInstanceManager(clientServiceType, clientServiceInstanceIdChangedCallback);
                                }

                                // With the process down, the manager gets an instance built here,
                                // named from the type, so a value X gives "XQueryService", with
                                // null as the third argument. Its Address, when not empty, is what
                                // the next successful registration sends as existingAddress.
                                this.clientServiceInstanceManager.ClientServiceInstance = new DorneRix.Ralvotro.WCFSharedContracts.ClientServiceInstance(clientServiceType,
                                    clientServiceType.ToString() + "QueryService", null);
                            }
                        }
                    ));

                t.Start();
        }

        /// <summary>
        /// Returns the manager's instance after a successful service call, and null otherwise. The
        /// lock's body is the whole try statement, so the catches below also run while channelGate
        /// is held.
        /// </summary>
        public ClientServiceInstance RegisterClientServiceInstance(ClientServiceType clientServiceType)
        {
            // Mono connects a channel when it is created and the service opens the connections it
            // accepts one at a time, in order. Registrations run on several threads at once, so the
            // channel is created and called under the gate of its calls: no other channel connects
            // or is called in between, which would leave both waiting for good.
            lock (this.channelGate)
            try
            {
                // isRegistering stays true until the method ends normally, returns early for an
                // unusable factory, or one of the catches runs.
                this.isRegistering = true;

                // An unusable factory ends this attempt without a retry. A new attempt with a
                // fresh factory comes only from a later Faulted or Closing event or from
                // SignalAkinWCFServicePresence.
                if (this.pipeFactory == null
                    || this.pipeFactory.State == System.ServiceModel.CommunicationState.Faulted
                    || this.pipeFactory.State == System.ServiceModel.CommunicationState.Closing
                    || this.pipeFactory.State == System.ServiceModel.CommunicationState.Closed)
                {
                    this.isRegistering = false;
                    return null;
                }

                // The field takes the new channel before the registration call, so forwarding
                // calls use this channel even if the call below fails. Its handlers then restart
                // registration when it faults or closes.
                this.pipeQueryServiceProxy = OneCallAtATime.Wrap(this.pipeFactory.CreateChannel(), this.channelGate);

                try
                {
                    ((ICommunicationObject)this.pipeQueryServiceProxy).Closing += new EventHandler(pipeFactory_Closing);
                    ((ICommunicationObject)this.pipeQueryServiceProxy).Faulted += new EventHandler(pipeFactory_Faulted);

                    // Stays empty when there is no instance or its Address is empty. Otherwise the
                    // last known address, whether registered or built locally, goes with the new
                    // registration.
                    string existingAddress = string.Empty;

                    if (this.clientServiceInstanceManager.ClientServiceInstance != null
                        && !string.IsNullOrEmpty(this.clientServiceInstanceManager.ClientServiceInstance.Address))
                    {
                        existingAddress = this.clientServiceInstanceManager.ClientServiceInstance.Address;
                    }

                    try
                    {
                        // A failed call keeps the previous instance and returns null.
                        this.clientServiceInstanceManager.ClientServiceInstance =
                            this.pipeQueryServiceProxy.RegisterClientServiceInstance(clientServiceType, null, existingAddress);
                    }
                    catch { this.isRegistering = false; return null; }
                    // The manager's instance, just replaced by the service's answer, is what the
                    // caller gets back.
                    this.isRegistering = false;
                    return ClientServiceInstanceManager.ClientServiceInstance;
                }
                catch
                { this.isRegistering = false; return null; }
            }
            catch (EndpointNotFoundException)
            {
                // The outer catches see only what is thrown before the inner try: the state
                // checks, CreateChannel and Wrap. Anything thrown after the channel is stored ends
                // in the inner bare catch. Exception types not listed here propagate to the
                // caller.
                this.isRegistering = false;
                return null;
            }
            // Mono connects in CreateChannel and throws the SocketException that .NET wraps in an
            // EndpointNotFoundException.
            catch (System.Net.Sockets.SocketException)
            {
                this.isRegistering = false;
                return null;
            }
            catch (CommunicationObjectFaultedException)
            {
                this.isRegistering = false;
                // WCF throws this when CreateChannel runs on a factory that became Faulted after
                // the state check.
                return null;
            }
            // A factory that another registration thread closed after the state check above
            // (ObjectDisposedException is one): this attempt is dropped as for a closed factory.
            catch (InvalidOperationException)
            {
                this.isRegistering = false;
                return null;
            }
        }

        /// <summary>
        /// Raised by a registration factory or by a registration channel, on whichever thread
        /// reported the failure, which this handler blocks for up to 5 seconds. A factory failure
        /// and a channel failure each start their own registration thread.
        /// </summary>
        void pipeFactory_Faulted(object sender, EventArgs e)
        {
            if (!akinWCFServiceHasSignaled)
            {
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(5));
            }

            this.StartClientServiceRegistration();
        }

        /// <summary>
        /// Closing is raised by an ordinary Close as well as by a failure. Any close of a
        /// registration factory or channel, including the one CheckAndClearFaults performs,
        /// therefore starts a new registration.
        /// </summary>
        void pipeFactory_Closing(object sender, EventArgs e)
        {
            if (!akinWCFServiceHasSignaled)
            {
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(5));
            }
            this.StartClientServiceRegistration();
        }

        /// <summary>
        /// The flag is set before registering, so restarts triggered from now on skip the 5-second
        /// wait. The registration itself starts at once, on a new thread.
        /// </summary>
        public void SignalAkinWCFServicePresence()
        {
            this.akinWCFServiceHasSignaled = true;
            this.StartClientServiceRegistration();
        }

        /// <summary>
        /// Unlike the members below, it sends without checking for the process. If there is no
        /// instance or the call fails, the exception lands in the catch and only sets
        /// connectionFailed.
        /// </summary>
        public void UnRegisterClientServiceInstance()
        {
            try
            {
                CheckAndClearFaults();

                this.pipeQueryServiceProxy.UnRegisterClientServiceInstance(this.clientServiceInstanceManager.ClientServiceInstance.Address);
            }
            catch
            {
                connectionFailed = true;
            }
        }

        /// <summary>
        /// If the factory has faulted, an earlier call failed, or no channel was made yet (the
        /// program was not running when the client registered), the factory and channel are
        /// rebuilt before the next call. The flag is then cleared whether or not a rebuild
        /// happened.
        /// </summary>
        private void CheckAndClearFaults()
        {
            if (this.pipeFactory.State == CommunicationState.Faulted || this.connectionFailed || this.pipeQueryServiceProxy == null)
            {
                // Only a factory that is not already Closing or Closed is closed, within a
                // 1-second limit.
                if (this.pipeFactory.State != CommunicationState.Closing && this.pipeFactory.State != CommunicationState.Closed)
                {
                    this.pipeFactory.Close(TimeSpan.FromSeconds(1));
                }
                // This pause is spent on the calling thread. The first call after a failure
                // therefore takes at least 1.3 seconds longer, plus up to 1 second for Close.
                Thread.Sleep(TimeSpan.FromSeconds(1.3));
                
                // This factory gets no Faulted or Closing handlers either. Its failures show up
                // only through the state check at the start of the next call, never by starting a
                // registration.
                this.pipeFactory = new ChannelFactory<IQueryService>("AkinQueryServiceNamedPipe");

                // The new channel has no Faulted or Closing handlers attached, unlike the channels
                // created during registration, so its faults do not start re-registration. It is
                // created and opened under the gate of its calls, as a registration's channel is.
                lock (this.channelGate)
                {
                    this.pipeQueryServiceProxy = OneCallAtATime.Wrap(this.pipeFactory.CreateChannel(), this.channelGate);
                    ((ICommunicationObject)this.pipeQueryServiceProxy).Open();
                }
            }

            // If anything above throws, this line is skipped and the flag stays set. The caller's
            // catch sets it again as well, so the next call tries the rebuild again.
            this.connectionFailed = false;
        }
        #endregion

        #region calls Akin WCF

        public void ShowAkin()
        {
            try
            {
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                // After starting the process, nothing is sent on this call, because isRalvotroRunning
                // is still false. The 3 seconds only give the process time to come up before the
                // method returns.
                if (!isRalvotroRunning)
                {
                    // Mono finds no program by its bare name; it is started from the folder the add-in runs from.
                    if (!DorneRix.Ralvotro.ProcessManagement.ProcessStarter.StartProcess("Ralvotro"))
                        DorneRix.Ralvotro.ProcessManagement.ProcessStarter.StartProcess(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Ralvotro.exe"));
                    Thread.Sleep(TimeSpan.FromSeconds(3));
                }
                if (isRalvotroRunning)
                {
                    // Reached only when the process was already running at the check above. The
                    // same call sequence is used by every member that follows.
                    CheckAndClearFaults();

                    this.pipeQueryServiceProxy.ShowAkin();
                }
            }
            catch
            {
                connectionFailed = true;
            }
        }

        /// <summary>
        /// Like the other forwarding members, it checks the process on each call. When the process
        /// is down it drops the item; nothing is queued for later delivery.
        /// </summary>
        public void RegisterOpenedItem(InfoObjectRalvotro openedItem)
        {
            try
            {
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                if (isRalvotroRunning)
                {
                    CheckAndClearFaults();

                    this.pipeQueryServiceProxy.RegisterOpenedItem(openedItem);
                }
            }
            catch
            {
                connectionFailed = true;
            }
        }

        /// <summary>
        /// A failed delivery is recorded only in connectionFailed; the caller gets no sign that the
        /// closed item was not passed on.
        /// </summary>
        public void RegisterClosedItem(InfoObjectRalvotro closedItem)
        {
            try
            {
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                if (isRalvotroRunning)
                {
                    CheckAndClearFaults();

                    this.pipeQueryServiceProxy.RegisterClosedItem(closedItem);
                }
            }
            catch
            {
                connectionFailed = true;
            }
        }
        #region indexing methods

        /// <summary>
        /// False comes from three cases the caller cannot tell apart: the process is not running,
        /// the call threw, or the service answered false.
        /// </summary>
        public bool AddNewEmailForIndexing(EmailItemAkin email)
        {
            bool result = false;

            try
            {
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                if (isRalvotroRunning)
                {
                    CheckAndClearFaults();

                    result = this.pipeQueryServiceProxy.AddNewEmailForIndexing(email);
                }
            }
            catch
            {
                connectionFailed = true;
            }

            return result;
        }

        /// <summary>
        /// The whole collection goes in one call, with processIndividually passed through
        /// unchanged. One failure makes the result false for the entire batch.
        /// </summary>
        public bool AddNewEmailsForIndexing(ICollection<EmailItemAkin> emails, bool processIndividually)
        {
            bool result = false;

            try
            {
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                if (isRalvotroRunning)
                {
                    CheckAndClearFaults();

                    result = this.pipeQueryServiceProxy.AddNewEmailsForIndexing(emails, processIndividually);
                }
            }
            catch
            {
                connectionFailed = true;
            }

            return result;
        }

        /// <summary>
        /// Same call sequence and same three-way false as AddNewEmailForIndexing.
        /// </summary>
        public bool AddNewContactForIndexing(InfoObjectRalvotro contact)
        {
            bool result = false;

            try
            {
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                if (isRalvotroRunning)
                {
                    CheckAndClearFaults();

                    result = this.pipeQueryServiceProxy.AddNewContactForIndexing(contact);
                }
            }
            catch
            {
                connectionFailed = true;
            }

            return result;
        }

        /// <summary>
        /// Same sequence as the single-contact call, plus a fixed pause after it.
        /// </summary>
        public bool AddNewContactsForIndexing(ICollection<InfoObjectRalvotro> contacts)
        {
            bool result = false;

            try
            {
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                if (isRalvotroRunning)
                {
                    CheckAndClearFaults();

                    result = this.pipeQueryServiceProxy.AddNewContactsForIndexing(contacts);
                }
            }
            catch (Exception ex)
            {
                connectionFailed = true;
            }
            // The pause runs after success, after failure and when the process is down. Every
            // batch call therefore takes at least 2 seconds on the calling thread.
            Thread.Sleep(TimeSpan.FromSeconds(2));
            return result;
        }

        /// <summary>
        /// An update reports false in the same three cases as an add, so a false result does not
        /// show whether the service was reached.
        /// </summary>
        public bool UpdateIndexedContact(InfoObjectRalvotro contact)
        {
            bool result = false;

            try
            {
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                if (isRalvotroRunning)
                {
                    CheckAndClearFaults();

                    result = this.pipeQueryServiceProxy.UpdateIndexedContact(contact);
                }
            }
            catch
            {
                connectionFailed = true;
            }

            return result;
        }

        public bool AddNewTaskForIndexing(TaskItem task)
        {
            bool result = false;

            try
            {
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                if (isRalvotroRunning)
                {
                    CheckAndClearFaults();

                    result = this.pipeQueryServiceProxy.AddNewTaskForIndexing(task);
                }
            }
            catch
            {
                connectionFailed = true;
            }

            return result;
        }

        /// <summary>
        /// Unlike the contacts batch, the task batch returns as soon as the call ends, with no
        /// pause.
        /// </summary>
        public bool AddNewTasksForIndexing(ICollection<TaskItem> tasks)
        {
            bool result = false;

            try
            {
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                if (isRalvotroRunning)
                {
                    CheckAndClearFaults();

                    result = this.pipeQueryServiceProxy.AddNewTasksForIndexing(tasks);
                }
            }
            catch
            {
                connectionFailed = true;
            }

            return result;
        }

        public bool UpdateIndexedTask(TaskItem task)
        {
            bool result = false;

            try
            {
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                if (isRalvotroRunning)
                {
                    CheckAndClearFaults();

                    result = this.pipeQueryServiceProxy.UpdateIndexedTask(task);
                }
            }
            catch
            {
                connectionFailed = true;
            }

            return result;
        }

        /// <summary>
        /// Notes follow the same pattern as tasks: single add, batch add and update, each returning
        /// false on any failure.
        /// </summary>
        public bool AddNewNoteForIndexing(NoteItem note)
        {
            bool result = false;

            try
            {
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                if (isRalvotroRunning)
                {
                    CheckAndClearFaults();

                    result = this.pipeQueryServiceProxy.AddNewNoteForIndexing(note);
                }
            }
            catch
            {                connectionFailed = true;
            }

            return result;
        }

        public bool AddNewNotesForIndexing(ICollection<NoteItem> notes)
        {
            bool result = false;

            try
            {
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                if (isRalvotroRunning)
                {
                    CheckAndClearFaults();

                    result = this.pipeQueryServiceProxy.AddNewNotesForIndexing(notes);
                }
            }
            catch
            {
                connectionFailed = true;
            }

            return result;
        }

        public bool UpdateIndexedNote(NoteItem note)
        {
            bool result = false;

            try
            {
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                if (isRalvotroRunning)
                {
                    CheckAndClearFaults();

                    result = this.pipeQueryServiceProxy.UpdateIndexedNote(note);
                }
            }
            catch
            {
                connectionFailed = true;
            }

            return result;
        }

        /// <summary>
        /// Calendar events use the same pattern; the event object is passed through unchanged.
        /// </summary>
        public bool AddNewCalendarEventForIndexing(EventItem calendarEvent)
        {
            bool result = false;

            try
            {
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                if (isRalvotroRunning)
                {
                    CheckAndClearFaults();

                    result = this.pipeQueryServiceProxy.AddNewCalendarEventForIndexing(calendarEvent);
                }
            }
            catch
            {
                connectionFailed = true;
            }

            return result;
        }

        /// <summary>
        /// One call for the whole collection, so a failure loses the result for every event in it.
        /// </summary>
        public bool AddNewCalendarEventsForIndexing(ICollection<EventItem> calendarEvents)
        {
            bool result = false;

            try
            {
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                if (isRalvotroRunning)
                {
                    CheckAndClearFaults();

                    result = this.pipeQueryServiceProxy.AddNewCalendarEventsForIndexing(calendarEvents);
                }
            }
            catch
            {
                connectionFailed = true;
            }

            return result;
        }

        public bool UpdateIndexedCalendarEvent(EventItem calendarEvent)
        {
            bool result = false;

            try
            {
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                if (isRalvotroRunning)
                {
                    CheckAndClearFaults();

                    result = this.pipeQueryServiceProxy.UpdateIndexedCalendarEvent(calendarEvent);
                }
            }
            catch
            {
                connectionFailed = true;
            }

            return result;
        }

        /// <summary>
        /// Each progress report looks the process up and may run CheckAndClearFaults. After a
        /// failure, the next report can therefore spend the rebuild's pauses on the scanning
        /// thread.
        /// </summary>
        public void NotifyOutlookScanProgress(int progressCount, string itemName)
        {
            try
            {
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                if (isRalvotroRunning)
                {
                    CheckAndClearFaults();

                    this.pipeQueryServiceProxy.NotifyOutlookScanProgress(progressCount, itemName);
                }
            }
            catch
            {
                connectionFailed = true;
            }
        }

        /// <summary>
        /// The sub-scan type and indexing result are forwarded as given. As with the other
        /// notifications, nothing is sent while the process is down.
        /// </summary>
        public void NotifyOutlookSubScanComplete(SubScanTypes subScanType, OutlookIndexingResult indexResult)
        {
            try
            {
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                if (isRalvotroRunning)
                {
                    CheckAndClearFaults();

                    this.pipeQueryServiceProxy.NotifyOutlookSubScanComplete(subScanType, indexResult);
                }
            }
            catch
            {
                connectionFailed = true;
            }
        }

        /// <summary>
        /// The notice carries no data, so a notice lost while the process is down is not sent again
        /// later.
        /// </summary>
        public void NotifyNewEmailCacheFileReady()
        {
            try
            {
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                if (isRalvotroRunning)
                {
                    CheckAndClearFaults();

                    this.pipeQueryServiceProxy.NotifyNewEmailCacheFileReady();
                }
            }
            catch
            {
                connectionFailed = true;
            }
        }
        #endregion

        /// <summary>
        /// Adds nothing locally; the object reaches the program only if the process is running and
        /// the call succeeds.
        /// </summary>
        public void AddRecentObject(InfoObjectRalvotro recentObject)
        {
            try
            {
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                if (isRalvotroRunning)
                {
                    CheckAndClearFaults();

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
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                if (isRalvotroRunning)
                {
                    CheckAndClearFaults();

                    this.pipeQueryServiceProxy.ClearDragSurface();
                }
            }
            catch
            {
                connectionFailed = true;
            }
        }

        /// <summary>
        /// The coordinates go to the service unchanged; this class does no range checking on them.
        /// </summary>
        public void AddObjectToStickySurfaceAtLocation(InfoObjectRalvotro objectToAdd, int xLocation, int yLocation)
        {
            try
            {
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                if (isRalvotroRunning)
                {
                    CheckAndClearFaults();

                    this.pipeQueryServiceProxy.AddObjectToStickySurfaceAtLocation(objectToAdd, xLocation, yLocation);
                }
            }
            catch
            {
                connectionFailed = true;
            }
        }

        /// <summary>
        /// Null covers both the process not running and a failed call.
        /// </summary>
        public ICollection<InfoObjectRalvotro> GetAllAddressesForPersonOrOrg(InfoObjectRalvotro personOrOrg)
        {
            try
            {
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                if (isRalvotroRunning)
                {
                    CheckAndClearFaults();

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

        public ICollection<InfoObjectRalvotro> GetAllEmailAddressesForPersonOrOrg(InfoObjectRalvotro personOrOrg)
        {
            try
            {
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                if (isRalvotroRunning)
                {
                    CheckAndClearFaults();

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

        public ICollection<InfoObjectRalvotro> GetAllPhoneNumbersForPersonOrOrg(InfoObjectRalvotro personOrOrg)
        {
            try
            {
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                if (isRalvotroRunning)
                {
                    CheckAndClearFaults();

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
        /// All five arguments are forwarded unchanged; null comes back when the process is down or
        /// the call fails.
        /// </summary>
        public AssociateMoveObjectResult AssociateObject(InfoObjectRalvotro sourceObject, InfoObjectRalvotro targetObject, bool doMove, bool isLinked, bool associateChildren)
        {
            try
            {
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                if (isRalvotroRunning)
                {
                    CheckAndClearFaults();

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
        /// Looks the relation up by id in the program; null when it cannot be reached.
        /// </summary>
        public Relation GetFirstRelationForObject(uint infoObjectId)
        {
            try
            {
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                if (isRalvotroRunning)
                {
                    CheckAndClearFaults();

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

        public Relation GetContextRelationForObject(uint infoObjectId, uint contextRelationId)
        {
            try
            {
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                if (isRalvotroRunning)
                {
                    CheckAndClearFaults();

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
        /// Takes no arguments; the result is whatever the service returns, or null on any failure.
        /// </summary>
        public ICollection<InfoObjectRalvotro> GetCreateCompositeDocQueueItem()
        {
            try
            {
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                if (isRalvotroRunning)
                {
                    CheckAndClearFaults();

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

        public void OpenItemInAkin(InfoObjectRalvotro itemToOpen)
        {
            try
            {
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                if (isRalvotroRunning)
                {
                    CheckAndClearFaults();

                    this.pipeQueryServiceProxy.OpenItemInAkin(itemToOpen);
                }
            }
            catch
            {
                connectionFailed = true;
            }
        }
        
        /// <summary>
        /// When the registration step below runs, it runs synchronously on the caller's thread and
        /// takes channelGate, so it waits for any registration or channel call already in progress.
        /// </summary>
        public InfoObjectRalvotro GetInfoObjectById(uint infoObjectId, uint contextRelationId)
        {
            if (clientServiceInstanceManager == null && !isRegistering)
            {
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                if (isRalvotroRunning)
                {
                    this.RegisterClientServiceInstance(this.clientServiceType);
                }
            }

            try
            {
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                if (isRalvotroRunning)
                {
                    CheckAndClearFaults();

                    return this.pipeQueryServiceProxy.GetInfoObjectById(infoObjectId, contextRelationId);
                }
            }
            catch (EndpointNotFoundException)
            {
                connectionFailed = true;
                return null;
            }
            catch
            {
                connectionFailed = true;
                return null;
            }

            return null;
        }

        /// <summary>
        /// All five arguments are passed through unchanged, including both relation ids and the two
        /// flags.
        /// </summary>
        public InfoObjectRalvotro GetTopicById(uint infoObjectId, uint contextRelationId, uint parentContextRelationId,
                                                bool isTargetOfRelation, bool tryPopulateRelations)
        {
            try
            {
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                if (isRalvotroRunning)
                {


                    CheckAndClearFaults();

                    return this.pipeQueryServiceProxy.GetTopicById(infoObjectId, contextRelationId, parentContextRelationId,
                                                                   isTargetOfRelation, tryPopulateRelations);
                    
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
        /// Returns null once the search is handed over, either over the pipe or as start-up
        /// arguments to a newly started process. It returns a message only when that fails.
        /// </summary>
        public string SendSearchQueryToAkinUI(string searchText, int newLocationX, int newLocationY)
        {
            try
            {
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                // When the process is not running, the search is passed as start-up arguments
                // instead of over the pipe. Null becomes an empty string, double quotes are
                // backslash-escaped and backslashes before a quote or at the end are doubled, so the
                // text stays one quoted argument. For example, a 12 "x" search becomes
                // "/InitialSearch \"a 12 \\\"x\\\"\"".
                if (!isRalvotroRunning)
                {
                    bool result = false;
                    try
                    {
                        // Backslashes that are not followed by a quote and not at the end stay as
                        // they are: a\b is unchanged. A trailing run is doubled, so a\ becomes
                        // a\\, and the closing quote added after it is not escaped.
                        string quotedSearchText = Regex.Replace(Regex.Replace(searchText ?? string.Empty, @"(\\*)""", @"$1$1\"""), @"(\\+)\z", "$1$1");
                        // The location becomes one quoted pair. For example, 100 and 200 give
                        // /NEWLOC "100,200".
                        result = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.StartProcess("Ralvotro", "/InitialSearch \"" + quotedSearchText + "\" /NEWLOC \"" + newLocationX + "," + newLocationY + "\"");
                        // Mono finds no program by its bare name; it is started from the folder the add-in runs from.
                        if (!result)
                            result = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.StartProcess(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Ralvotro.exe"), "/InitialSearch \"" + quotedSearchText + "\" /NEWLOC \"" + newLocationX + "," + newLocationY + "\"");
                    }
                    catch (Exception)
                    {
                        // A start that throws counts as one that failed.
                    }
                    // When a start succeeds, nothing is sent over the pipe; the new process
                    // receives the search only through its arguments.
                    if (!result)
                    {
                        return "The Ralvotro service was not running, so we tried starting it, and we were unable. If Ralvotro is not running, please start it manually. If it is running, please shut it down and re-start it manually.";
                    }
                }
                else
                {
                    // The running branch returns null after the send. Any exception here,
                    // including one from the rebuild, gives the second message below.
                    CheckAndClearFaults();

                    this.pipeQueryServiceProxy.SendSearchQueryToAkinUI(searchText, newLocationX, newLocationY);                 
                }                
            }
            catch (Exception ex)
            {
                connectionFailed = true;
                return "Could not communicate with or start Ralvotro service. It may be in the middle of starting up or shutting down. Either wait, or start/re-start Ralvotro manually.";
            }
            return null;
        }

        /// <summary>
        /// All seven arguments go to the service unchanged; the filters are not checked here.
        /// </summary>
        public ICollection<InfoObjectSearchCompareResult> SearchTopicsAndItems(string searchText,
                                            SearchFilter excludeFilter, SearchFilter includeFilter,
                                            bool onlyFilterItems, bool searchTopics, bool searchItems, bool onlyGetFirstInstanceOfItems)
        {
            try
            {
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                if (isRalvotroRunning)
                {


                    CheckAndClearFaults();                    

                    return this.pipeQueryServiceProxy.SearchTopicsAndItems(searchText,
                        excludeFilter, includeFilter, onlyFilterItems, searchTopics, searchItems, onlyGetFirstInstanceOfItems);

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
        /// Both lookup keys are forwarded as given; null when the process is down or the call
        /// fails.
        /// </summary>
        public InfoObjectRalvotro GetAkinItem(string filePath, string entryId)
        {
            try
            {
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                if (isRalvotroRunning)
                {
                    CheckAndClearFaults();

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

        /// <summary>
        /// Null on any failure, as for the single-relation lookup.
        /// </summary>
        public ICollection<Relation> GetAllRelationsForObject(uint infoObjectId)
        {
            try
            {
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                if (isRalvotroRunning)
                {
                    CheckAndClearFaults();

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

        public InfoObjectRalvotro GetRootTopic(Relation relation)
        {
            try
            {
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                if (isRalvotroRunning)
                {
                    CheckAndClearFaults();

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
        /// The out value is assigned first because C# requires it on every path. It stays null when
        /// the process is down or the call fails before the service sets it.
        /// </summary>
        public ICollection<InfoObjectRalvotro> GetAllMembersOfTopic(InfoObjectRalvotro topic, bool getCustomOrdering, bool itemsOnly, bool addTopicItemHybridAsSelfMember, out InfoObjectRalvotro newTopicInst)
        {
            newTopicInst = null;

            try
            {
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                if (isRalvotroRunning)
                {
                    CheckAndClearFaults();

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

        public ICollection<InfoObjectRalvotro> GetNonCategorizedItems()
        {
            try
            {
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                if (isRalvotroRunning)
                {
                    CheckAndClearFaults();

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
        /// The service's sequence is returned as received.
        /// </summary>
        public IEnumerable<InfoObjectRalvotro> GetTopicsFiltered(ICollection<uint> idFilterList, bool rootTopicsOnly)
        {           
            try
            {
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                if (isRalvotroRunning)
                {
                    CheckAndClearFaults();

                    IEnumerable<InfoObjectRalvotro> results = this.pipeQueryServiceProxy.GetTopicsFiltered(idFilterList, rootTopicsOnly);

                    return results;

                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                connectionFailed = true;
                return null;
            }

            return null;
        }

        /// <summary>
        /// The context path string is forwarded as given, along with the relation id and ordering
        /// flag.
        /// </summary>
        public ICollection<InfoObjectRalvotro> GetChildTopics(uint parentContextRelationId, bool useCustomOrder, string contextPath)
        {
            try
            {
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                if (isRalvotroRunning)
                {
                    CheckAndClearFaults();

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
        /// The result stays null unless the service call returns, so null means the process was
        /// down or the call failed.
        /// </summary>
        public UpdateInfoObjectResult UpdateInfoObject(InfoObjectRalvotro objToUpdate, ToDoDeadlineTypes todoType, bool updateName, bool isItemToTopic, bool updateKeyWords)
        {
            UpdateInfoObjectResult result = null;

            try
            {
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                if (isRalvotroRunning)
                {
                    CheckAndClearFaults();

                    return this.pipeQueryServiceProxy.UpdateInfoObject(objToUpdate, todoType, updateName, isItemToTopic, updateKeyWords);
                    
                }
            }
            catch
            {
                connectionFailed = true;
            }

            return result;
        }

        public AddAkinItemResult AddEmailItemToAkinTopic(InfoObjectRalvotro topic, EmailItemAkin emailItem, int attempts)
        {            
            // This result, with its message, is returned when the process is down, or when a
            // caught failure happens and no retry is left.
            AddAkinItemResult result = new AddAkinItemResult();
            result.Message = "Could not communicate with aKin. Please start it manually.";
            // Attempt counting. Called with attempts 0, the method tries up to three times: 0
            // fails, becomes 1 and retries; that fails, becomes 2 and retries; a third failure
            // stops at 2 < 2. Called with 2, it makes no retry at all.
            int maxAttempts = 2;

            try
            {
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                if (isRalvotroRunning)
                {
                    CheckAndClearFaults();

                    // Only the two exception types below are caught; any other propagates to the
                    // caller without setting connectionFailed.
                    return this.pipeQueryServiceProxy.AddEmailItemToAkinTopic(topic, emailItem);                    
                }
            }
            catch (EndpointNotFoundException)
            {
                connectionFailed = true;
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");
                if (isRalvotroRunning && attempts < maxAttempts)
                {
                    attempts++;
                    // Registration runs here on the caller's thread and holds channelGate.
                    // connectionFailed is already set, so the retry's CheckAndClearFaults still
                    // rebuilds the factory and channel that registration made.
                    if (!this.isRegistering && this.clientServiceInstanceManager.ClientServiceInstance == null)
                    {
                        this.RegisterClientServiceInstance(this.clientServiceType);
                    }
                    // Each retry waits 3 seconds first, so two retries add at least 6 seconds.
                    Thread.Sleep(TimeSpan.FromSeconds(3));
                    return this.AddEmailItemToAkinTopic(topic, emailItem, attempts);
                }
            }
            catch (CommunicationObjectFaultedException)
            {
                connectionFailed = true;
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");
                if (isRalvotroRunning && attempts < maxAttempts)
                {
                    attempts++;
                    if (!this.isRegistering && this.clientServiceInstanceManager.ClientServiceInstance == null)
                    {
                        this.RegisterClientServiceInstance(this.clientServiceType);
                    }
                    // Same retry path as for a missing endpoint, taken when the channel is already
                    // Faulted.
                    Thread.Sleep(TimeSpan.FromSeconds(3));
                    return this.AddEmailItemToAkinTopic(topic, emailItem, attempts);
                }


            }
            return result;
        }

        /// <summary>
        /// Makes one call on the program's service as the members above do; the add-in's data
        /// access passes its calls through here. Returns the type's default when the process is
        /// not running or the call fails.
        /// </summary>
        public T CallAkinService<T>(Func<IQueryService, T> serviceCall)
        {
            try
            {
                bool isRalvotroRunning = DorneRix.Ralvotro.ProcessManagement.ProcessStarter.IsProcessRunning("Ralvotro");

                if (isRalvotroRunning)
                {
                    CheckAndClearFaults();

                    // The delegate gets the channel stored at this moment; a reference it keeps
                    // still points to that channel after a later rebuild replaces the field. For
                    // bool the failure value is false, for reference types null.
                    return serviceCall(this.pipeQueryServiceProxy);
                }
            }
            catch
            {
                connectionFailed = true;
            }

            return default(T);
        }

        public void CallAkinService(Action<IQueryService> serviceCall)
        {
            // The Action is wrapped as a call returning true, and that result is discarded, so a
            // failure shows only through connectionFailed.
            this.CallAkinService(q => { serviceCall(q); return true; });
        }

        #endregion
    }
}
