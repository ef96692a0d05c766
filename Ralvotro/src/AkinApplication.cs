/*
 * The program's application context, built by Program.Main. The constructor creates the main form
 * and starts the engine for a Windows program: InitializeEngine, then HookupEngine with the main
 * form's handlers, the query service's handlers and the update controller's callbacks.
 * InitializeData checks for Outlook and the add-in, loads the data, starts the scan manager and
 * the satellite clients, hosts the query service the Outlook add-in calls (its AppQuery/AppOperation handlers point at the engine),
 * tells a running add-in that the service is up, and makes the main form the context's MainForm. A data start-up that asks for an early exit sets
 * ShutdownAppEarly, which Program.Main reads before Application.Run.
 */
using System;
using System.Drawing;
using System.IO;
using System.ServiceModel;
using System.Threading;
using System.Windows.Forms;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.Engine;
using DorneRix.Ralvotro.Engine.AutomatedScan;
using DorneRix.Ralvotro.Engine.Data;
using DorneRix.Ralvotro.Engine.ProductManagement;
using DorneRix.Ralvotro.Engine.SatelliteClients;
using DorneRix.Ralvotro.Forms;
using DorneRix.Ralvotro.ProductManagement;
using DorneRix.Ralvotro.WCFAkinService;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro
{
    public class AkinApplication : ApplicationContext
    {
        private frmMain mainForm = null;
        private string initialSearchText = null;
        private Point newLocation = new Point(0, 0);
        private bool shutdownAppEarly = false;

        public bool ShutdownAppEarly
        {
            get { return shutdownAppEarly; }
        }

        /// <summary>
        /// Creates the main form (not shown in the taskbar: a second start brings it back through
        /// ShowWindowNotifier) and starts the engine with the form's handlers.
        /// </summary>
        public AkinApplication(string setInitialSearchText, Point setNewLocation, bool noRalvotroProcessStart)
        {
            initialSearchText = setInitialSearchText;
            newLocation = setNewLocation;

            EngineManager.Instance.Activating = true;
            EngineManager.Instance.InitializeEngine(EngineHostTypes.WindowsApplication, "RALVOTRO");
            EngineManager.Instance.Activating = false;

            mainForm = new frmMain(false);

            AkinWCFService.QueryService = new QueryService(GlobalsAkin.TracingEnabled);
            QueryService queryService = AkinWCFService.QueryService;

            EngineManager.Instance.HookupEngine(mainForm.rtfToPlainText, mainForm.NotifyScanActivityHandler, mainForm.GetLastUIActivityTicksHandler,
                mainForm.SendMessageTransientToUIFromEngineHandler, mainForm.SendUIMessageToUserFromEngineHandler,
                procSync => queryService.ScanProcessSynchronizer = procSync, queryService.CancelWCFOperations,
                procSync => queryService.ScanProcessSynchronizer = procSync,
                mainForm.StartAppBusyWithOperationBlocking, mainForm.StopAppBusyWithOperationBlocking, mainForm.SaveUIStateHandler,
                null, dbName => Program.ActiveDatabaseName = dbName, queryService.ClearProcessingQueues, null, mainForm.ShowMe, null);

            ProductUpdate.SendUIMessageToUserFromEngineCallback = mainForm.SendUIMessageToUserFromEngineHandler;
            ProductUpdate.NotifyHostProductUpdateStatusCallback = ProductUpdateController.Instance.StartUpdateDialog;
            ProductUpdate.ShowProductUpdateCheckMessageToUserCallback = ProductUpdateController.Instance.ShowMessage;
        }

        /// <summary>
        /// Loads the data; on success starts scanning, the satellite clients and the query service,
        /// and sets the main form. A failed start is written to the start-up error log so the next
        /// start rebuilds.
        /// </summary>
        public void InitializeData()
        {
            // Before the data load, which switches the Outlook scans off when Outlook or the add-in is not installed.
            ScanManager.CheckOutlookAndAddinInstallation();
            DataInitializationResult result = EngineManager.Instance.InitializeData();
            if (result.ShutDownEarly)
            {
                shutdownAppEarly = true;
                foreach (string message in result.Messages)
                {
                    new CommonOperationsAndControls.UserMessage("RALVOTRO", message, true, false);
                }
                return;
            }

            ScanManager.Instance.InitializeScanManager(null);
            SatelliteClientManager.Initialize();
            HostQueryService();

            mainForm.Shown += mainForm_Shown;
            MainForm = mainForm;
        }

        /// <summary>
        /// Runs the start search (/INITIALSEARCH) and places the window (/NEWLOC) once the form
        /// and its result panes have handles.
        /// </summary>
        private void mainForm_Shown(object sender, EventArgs e)
        {
            mainForm.OpenSerializedStickySurfaces();
            if (newLocation != new Point(0, 0))
            {
                mainForm.Location = newLocation;
            }
            if (!string.IsNullOrEmpty(initialSearchText))
            {
                mainForm.SearchMain(initialSearchText, true, false);
            }
        }

        /// <summary>
        /// Points the query service's handlers at the engine and opens its host with the endpoint of
        /// the program's .config (net.tcp on 127.0.0.1).
        /// </summary>
        private void HostQueryService()
        {
            QueryService qs = AkinWCFService.QueryService;
            DataAccess data = DataAccess.Instance;
            DataManager dm = DataManager.Instance;
            ScanManager sm = ScanManager.Instance;

            qs.AppQueryHandlerSendSearchQueryToAkinUI = (text, x, y) => mainForm.SendSearchToUI(text, new Point(x, y));
            qs.AppQueryHandlerGetInfoObjectById = (id, contextRelationId) => data.GetObjectByKeyOrId(id, null, contextRelationId, false, true);
            qs.AppQueryHandlerGetAkinItem = (filePath, entryId) => dm.GetAkinItem(filePath, entryId, true);
            qs.AppQueryHandlerGetAllRelationsForObject = id => data.GetAllRelationsForObject(id, true);
            qs.AppQueryHandlerGetRootTopic = relation => data.GetRootTopic(relation, true);
            qs.AppQueryHandlerGetAllMembersOfTopic = (InfoObjectRalvotro topic, bool customOrder, bool itemsOnly, bool addHybrid, out InfoObjectRalvotro newTopicInst) =>
                data.GetAllMembersOfTopic(topic, customOrder, itemsOnly, addHybrid, out newTopicInst, true);
            qs.AppQueryHandlerGetNonCategorizedItems = data.GetNonCategorizedItems;
            qs.AppQueryHandlerGetTopicsFiltered = (ids, rootOnly) => data.GetTopicsFiltered(ids, rootOnly, true);
            qs.AppQueryHandlerGetChildTopics = (parentId, customOrder, contextPath) => data.GetChildTopics(parentId, customOrder, contextPath, true);
            qs.AppQueryHandlerSearchTopicsAndItems = data.SearchTopicsAndItemsCombinedResult;
            qs.AppQueryHandlerGetFirstRelationForObject = id => data.GetFirstRelationForObject(id, true);
            qs.AppQueryHandlerGetContextRelationForObject = (id, contextRelationId) => data.GetContextRelationForObject(id, contextRelationId, true);
            qs.AppQueryHandlerGetAllAddressesForPersonOrOrg = p => data.GetAllAddressesForPersonOrOrg(p, true);
            qs.AppQueryHandlerGetAllEmailAddressesForPersonOrOrg = p => data.GetAllEmailAddressesForPersonOrOrg(p, true);
            qs.AppQueryHandlerGetAllPhoneNumbersForPersonOrOrg = p => data.GetAllPhoneNumbersForPersonOrOrg(p, true);
            qs.AppQueryHandlerGetTopicById = (id, contextRelationId, parentId, isTarget, populate) => data.GetTopicById(id, contextRelationId, parentId, isTarget, populate, true);

            qs.AppOperationHandlerShowAkin = data.ShowAkin;
            // The add-in's pane holds no topic of its own: a mail dropped on it goes to the topic selected here.
            qs.AppOperationHandlerAddEmailItem = (topic, emailItem) => dm.AddEmailItemToTopic(topic ?? Program.SelectedTopic, emailItem);
            qs.AppOperationHandlerUpdateInfoObject = (obj, todoType, updateName, isItemToTopic, updateKeyWords) => data.UpdateInfoObject(obj, todoType, updateName, isItemToTopic, updateKeyWords, true);
            qs.AppOperationHandlerOpenItemInAkin = data.OpenItemInAkin;
            qs.AppOperationHandlerAssociateObject = (source, target, doMove, isLinked, children) => data.AssociateObject(source, target, doMove, isLinked, children, true);
            qs.AppOperationHandlerAddRecentObject = recent => data.AddRecentObject(recent, true);
            qs.AppOperationHandlerAddObjectToStickySurfaceAtLocation = data.AddObjectToStickySurfaceAtLocation;
            qs.AppOperationHandlerClearDragSurface = data.ClearDragSurface;
            qs.AppOperationHandlerNotifyOutlookScanProgress = sm.NotifyOutlookScanProgress;
            qs.AppOperationHandlerNotifyOutlookSubScanComplete = indexResult => sm.OutlookIndexingResult = indexResult;
            qs.AppOperationHandlerAddNewEmailForIndexing = sm.AddNewEmailForIndexing;
            qs.AppOperationHandlerAddNewEmailsForIndexing = emails => sm.AddNewBatchOfEmailsForIndexing(emails, CancellationToken.None);
            qs.AppOperationHandlerAddNewContactForIndexing = sm.AddNewContactForIndexing;
            qs.AppOperationHandlerAddNewContactsForIndexing = contacts => sm.AddNewBatchOfContactsForIndexing(contacts, CancellationToken.None);
            qs.AppOperationHandlerUpdateIndexedContact = dm.UpdateIndexedContact;
            qs.AppOperationHandlerAddNewTaskForIndexing = sm.AddNewTaskForIndexing;
            qs.AppOperationHandlerAddNewTasksForIndexing = tasks => sm.AddNewBatchOfTasksForIndexing(tasks, CancellationToken.None);
            qs.AppOperationHandlerUpdateIndexedTask = dm.UpdateIndexedTask;
            qs.AppOperationHandlerAddNewNoteForIndexing = sm.AddNewNoteForIndexing;
            qs.AppOperationHandlerAddNewNotesForIndexing = notes => sm.AddNewBatchOfNotesForIndexing(notes, CancellationToken.None);
            qs.AppOperationHandlerUpdateIndexedNote = dm.UpdateIndexedNote;
            qs.AppOperationHandlerAddNewCalendarEventForIndexing = sm.AddNewCalendarEventForIndexing;
            qs.AppOperationHandlerAddNewCalendarEventsForIndexing = events => sm.AddNewBatchOfCalendarEventsForIndexing(events, CancellationToken.None);
            qs.AppOperationHandlerUpdateIndexedCalendarEvent = dm.UpdateIndexedCalendarEvent;
            qs.AppOperationHandlerGetScanReceiveMode = () => sm.ScanReceiveMode;
            qs.AppDataAccessHandler = data;
            qs.KickOffAutomatedScan = () => new Thread(() => sm.StartAutomatedScanning(true)) { IsBackground = true }.Start();
            // The add-in's Outlook content file (asked for by a scan) is ready: once that scan is over, the next automated scan reads it.
            qs.AppOperationHandlerNotifyNewEmailCacheFileReady = () => new Thread(() => { sm.WaitForScanOrFileOperationsToComplete(); sm.StartAutomatedScanning(true); }) { IsBackground = true }.Start();

            try
            {
                AkinWCFService.ServiceHost = new ServiceHost(qs);
                AkinWCFService.ServiceHost.Open();
                // A running add-in is told that the service is up, so it registers again on a channel to this start.
                new Thread(() => Engine.SatelliteClients.OfficeClients.OutlookClientProxy.SignalAkinServicePresence(0)) { IsBackground = true }.Start();
                Application.ApplicationExit += qs.ApplicationExitHandler;
                Application.ApplicationExit += (s, e) => AkinWCFService.ServiceHost.Abort();
            }
            catch (Exception ex) when (ex is CommunicationException || ex is InvalidOperationException || ex is System.Net.Sockets.SocketException)
            {
                // The program runs on without the add-in's channel (e.g. the port is taken; Mono: SocketException).
                FileOperationsCommon.TraceException(ex, "AkinApplication.HostQueryService", "The query service could not be opened", true, GlobalsAkin.ProductVersion);
            }
        }

        /// <summary>
        /// Appends an item to the start-up error log that DataManager reads at the next start
        /// (e.g. "RebuildAtNextStart=TRUE;").
        /// </summary>
        public void WriteStartupErrorLogFileItem(string logItem)
        {
            File.AppendAllText(GlobalsAkin.AkinDataDirectoryPath + @"\" + GlobalsAkin.StartupErrorLogFileName, logItem);
        }
    }
}
