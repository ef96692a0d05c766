/*
 * Holds one shared engine object that a host uses to start the engine and to hand it the host's
 * callbacks. InitializeEngine does the startup work. It picks the host type, names the user
 * database, adds string and status handlers to GlobalsAkin, runs activation and loads database
 * settings. HookupEngine passes each host callback through a property setter. The setter stores
 * the callback and subscribes it to the matching event on DataManager, ScanManager, DataAccess,
 * FileOperations, ProductUpdate or OutlookClientProxy, so engine code reaches the host only by
 * raising those events. InitializeData hands data startup to DataManager and returns its result.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DorneRix.Ralvotro.Engine.SatelliteClients.OfficeClients;
using DorneRix.Ralvotro.WCFSharedContracts;
using DataManager = DorneRix.Ralvotro.Engine.Data.DataManager;
using DorneRix.Ralvotro.Engine.ProductManagement;
using DorneRix.Ralvotro.Engine.AutomatedScan;
using DorneRix.Transformers;
using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.Ralvotro.Tendril;


namespace DorneRix.Ralvotro.Engine
{
    /// <summary>
    /// Singleton that initializes engine core and provides an entry point to access the other 
    /// pertinent objects in the engine. All objects providing access to API functions, have 
    /// methods to retrieve DataManager and this manager from their current references. You
    /// will never assign these reference such as DataManager = DataManager.Instance, but
    /// rather new class DataOperations().. ;  EngineManager manager = EngineManager.Instance;
    /// This way you will always have same shared instances available in any new objects
    /// being instanced in API functions. Singleton prevents duplicate instances at host level.
    /// </summary>
    /// <example>
    /// //engine
    /// EngineManager Manager.Instance = "RALVOTRO";
    /// //host
    /// EngineManager Manager.Instance = "RALVOTRO";
    /// </example>

    public sealed class EngineManager
    {
        /// <summary>
        /// Created by Instance on its first read and kept for the life of the process; the
        /// constructor is private, so no other code can make a second instance.
        /// </summary>
        private static EngineManager instance;
        private RichTextBox richTextboxToUseForRtfTranslate;
        /// <summary>
        /// Each callback field below keeps the delegate most recently assigned through its
        /// property, which is what its getter returns; the live subscriptions are held by the
        /// engine events the setters add to.
        /// </summary>
        private Action methodToNotifyHostOfScanActivity;
        private AutomatedScan.GetLastUIActivityTicksDelegate methodToAskHostForLastUIActivityInTicks;
        private SendMessageTransientToUIFromEngineDelegate methodToSendHostATransientUIMessage;
        private SendUIMessageToUserFromEngineDelegate methodToSendHostAUIUserMessage;
        private SetScanProcessSynchronizerDelegate methodToSendHostAScanProcessSynchronizer;
        private Action methodToTellHostToCancelWCFOperations;
        private SetScanProcessSynchronizerDelegate methodToTellHostToResetWCFService;
        private StartAppBusyWithOperationBlockingDelegate methodToTellHostToTempBlockOperations;
        private StopAppBusyWithOperationBlockingDelegate methodToTellHostToStopBlockingOperations;
        private Action methodToTellHostToSaveItsStateForShutdown;
        private CreateShortcutDelegate methodToTellUIHostToCreateDesktopShortcut;
        private SetActiveDatabaseNameDelegate methodToTellHostNameOfActiveDatabase;
        private Action methodToTellHostToClearAnyProcessingQueues;
        private Action methodToTellHostKeywordsHaveChanged;
        private Action methodToTellHostUIToShowItself;
        private OpenItemInUIDelegate methodToTellHostUIToDisplayItem;
        private string hostProductName;

        public string HostProductName
        {
            get { return hostProductName; }
        }

        public OpenItemInUIDelegate MethodToTellHostUIToDisplayItem
        {
            get { return methodToTellHostUIToDisplayItem; }
            // Subscribes the delegate to the static DataAccess event, so data code can ask the
            // host to open an item. Each assignment replaces the subscription made by an
            // earlier assignment; assigning null leaves none.
            set
            {
                Data.DataAccess.OpenItemInUICallback -= methodToTellHostUIToDisplayItem;
                methodToTellHostUIToDisplayItem = value;
                Data.DataAccess.OpenItemInUICallback += methodToTellHostUIToDisplayItem;
            }
        }

        public Action MethodToTellHostUIToShowItself
        {
            get { return methodToTellHostUIToShowItself; }
            set
            {
                Data.DataAccess.ShowUICallback -= methodToTellHostUIToShowItself;
                methodToTellHostUIToShowItself = value;
                Data.DataAccess.ShowUICallback += methodToTellHostUIToShowItself;
            }
        }

        public Action MethodToTellHostKeywordsHaveChanged
        {
            get { return methodToTellHostKeywordsHaveChanged; }
            // One host delegate is added to two sources, the DataManager instance and the static
            // FileOperations event, so a keyword change raised by either reaches the host.
            set
            {
                DataManager.Instance.AlertKeywordsChangedCallback -= methodToTellHostKeywordsHaveChanged;
                DorneRix.Ralvotro.Engine.Data.FileSystem.FileOperations.AlertKeywordsChangedCallback -= methodToTellHostKeywordsHaveChanged;
                methodToTellHostKeywordsHaveChanged = value;
                DataManager.Instance.AlertKeywordsChangedCallback += methodToTellHostKeywordsHaveChanged;
                DorneRix.Ralvotro.Engine.Data.FileSystem.FileOperations.AlertKeywordsChangedCallback += methodToTellHostKeywordsHaveChanged;
            }
        }

        public Action MethodToTellHostToClearAnyProcessingQueues
        {
            get { return methodToTellHostToClearAnyProcessingQueues; }
            set
            {
                DataManager.Instance.ClearWCFServiceProcessingQueuesCallback -= methodToTellHostToClearAnyProcessingQueues;
                methodToTellHostToClearAnyProcessingQueues = value;
                // The subscription is made on the object DataManager.Instance returns at the
                // moment of assignment, so that object must be obtainable before the host assigns
                // this property.
                DataManager.Instance.ClearWCFServiceProcessingQueuesCallback += methodToTellHostToClearAnyProcessingQueues;
            }
        }

        public SetActiveDatabaseNameDelegate MethodToTellHostNameOfActiveDatabase
        {
            get { return methodToTellHostNameOfActiveDatabase; }
            set
            {
                DataManager.Instance.SetActiveDatabaseNameCallback -= methodToTellHostNameOfActiveDatabase;
                methodToTellHostNameOfActiveDatabase = value;
                DataManager.Instance.SetActiveDatabaseNameCallback += methodToTellHostNameOfActiveDatabase;
            }
        }

        public CreateShortcutDelegate MethodToTellUIHostToCreateDesktopShortcut
        {
            get { return methodToTellUIHostToCreateDesktopShortcut; }
            set
            {
                DataManager.Instance.CreateShortCutCallback -= methodToTellUIHostToCreateDesktopShortcut;
                methodToTellUIHostToCreateDesktopShortcut = value;
                DataManager.Instance.CreateShortCutCallback += methodToTellUIHostToCreateDesktopShortcut;
            }
        }

        public Action MethodToTellHostToSaveItsStateForShutdown
        {
            get { return methodToTellHostToSaveItsStateForShutdown; }
            set
            {
                DataManager.Instance.SaveHostStateCallback -= methodToTellHostToSaveItsStateForShutdown;
                methodToTellHostToSaveItsStateForShutdown = value;
                DataManager.Instance.SaveHostStateCallback += methodToTellHostToSaveItsStateForShutdown;
            }
        }

        public StopAppBusyWithOperationBlockingDelegate MethodToTellHostToStopBlockingOperations
        {
            get { return methodToTellHostToStopBlockingOperations; }
            // Registered on both DataManager and the static ProductUpdate event, so blocking
            // started by data work or by a product update is ended through the same host method;
            // it pairs with MethodToTellHostToTempBlockOperations below, which is wired to the
            // same two sources.
            set
            {
                DataManager.Instance.StopAppBusyWithOperationBockingCallback -= methodToTellHostToStopBlockingOperations;
                ProductUpdate.StopAppBusyWithOperationBlockingCallback -= methodToTellHostToStopBlockingOperations;
                methodToTellHostToStopBlockingOperations = value;
                DataManager.Instance.StopAppBusyWithOperationBockingCallback += methodToTellHostToStopBlockingOperations;
                ProductUpdate.StopAppBusyWithOperationBlockingCallback += methodToTellHostToStopBlockingOperations;
            }
        }

        public StartAppBusyWithOperationBlockingDelegate MethodToTellHostToTempBlockOperations
        {
            get { return methodToTellHostToTempBlockOperations; }
            set
            {
                DataManager.Instance.StartAppBusyWithOperationBlockingCallback -= methodToTellHostToTempBlockOperations;
                ProductUpdate.StartAppBusyWithOperationBlockingCallback -= methodToTellHostToTempBlockOperations;
                methodToTellHostToTempBlockOperations = value;
                DataManager.Instance.StartAppBusyWithOperationBlockingCallback += methodToTellHostToTempBlockOperations;
                ProductUpdate.StartAppBusyWithOperationBlockingCallback += methodToTellHostToTempBlockOperations;
            }
        }

        public SetScanProcessSynchronizerDelegate MethodToTellHostToResetWCFService
        {
            get { return methodToTellHostToResetWCFService; }
            // Shares SetScanProcessSynchronizerDelegate's signature with
            // MethodToSendHostAScanProcessSynchronizer but is added to a different ScanManager
            // event, so the two host methods are never confused.
            set
            {
                ScanManager.ResetHostWCFServiceInterfaceCallback -= methodToTellHostToResetWCFService;
                methodToTellHostToResetWCFService = value;
                ScanManager.ResetHostWCFServiceInterfaceCallback += methodToTellHostToResetWCFService;
            }
        }

        public Action MethodToTellHostToCancelWCFOperations
        {
            get { return methodToTellHostToCancelWCFOperations; }
            set
            {
                ScanManager.CancelWCFOperationsCallback -= methodToTellHostToCancelWCFOperations;
                methodToTellHostToCancelWCFOperations = value;
                ScanManager.CancelWCFOperationsCallback += methodToTellHostToCancelWCFOperations;
            }
        }

        public SetScanProcessSynchronizerDelegate MethodToSendHostAScanProcessSynchronizer
        {
            get { return methodToSendHostAScanProcessSynchronizer; }
            set
            {
                ScanManager.SetScanProcessSynchronizerCallback -= methodToSendHostAScanProcessSynchronizer;
                methodToSendHostAScanProcessSynchronizer = value;
                ScanManager.SetScanProcessSynchronizerCallback += methodToSendHostAScanProcessSynchronizer;
            }
        }

        public SendUIMessageToUserFromEngineDelegate MethodToSendHostAUIUserMessage
        {
            get { return methodToSendHostAUIUserMessage; }
            // User messages can come from three sources, scan code, data code and the Outlook
            // client proxy, and all three events get this same delegate.
            set
            {
                ScanManager.SendUIMessageToUserCallback -= methodToSendHostAUIUserMessage;
                DataManager.Instance.SendUIMessageToUserCallback -= methodToSendHostAUIUserMessage;
                OutlookClientProxy.SendUIMessageToUserFromEngineCallback -= methodToSendHostAUIUserMessage;
                methodToSendHostAUIUserMessage = value;
                ScanManager.SendUIMessageToUserCallback += methodToSendHostAUIUserMessage;
                DataManager.Instance.SendUIMessageToUserCallback += methodToSendHostAUIUserMessage;
                OutlookClientProxy.SendUIMessageToUserFromEngineCallback += methodToSendHostAUIUserMessage;
            }
        }

        public SendMessageTransientToUIFromEngineDelegate MethodToSendHostATransientMessage
        {
            get { return methodToSendHostATransientUIMessage; }
            // Transient messages reach the host only from ScanManager, unlike user messages, which
            // have three sources.
            set
            {
                ScanManager.SendMessageTransientToUICallback -= methodToSendHostATransientUIMessage;
                methodToSendHostATransientUIMessage = value;
                ScanManager.SendMessageTransientToUICallback += methodToSendHostATransientUIMessage;
            }
        }

        public AutomatedScan.GetLastUIActivityTicksDelegate MethodToAskHostForLastUIActivityInTicks
        {
            get { return methodToAskHostForLastUIActivityInTicks; }
            // Lets ScanManager pull the time of the host's last UI activity, in ticks, by invoking
            // the host's delegate when it needs the value.
            set
            {
                ScanManager.GetLastUIActivityTicksCallback -= methodToAskHostForLastUIActivityInTicks;
                methodToAskHostForLastUIActivityInTicks = value;
                ScanManager.GetLastUIActivityTicksCallback += methodToAskHostForLastUIActivityInTicks;
            }
        }

        public Action MethodToNotifyHostOfScanActivity {
            get { return methodToNotifyHostOfScanActivity; }
            set
            {
                ScanManager.NotifyScanActivityCallback -= methodToNotifyHostOfScanActivity;
                methodToNotifyHostOfScanActivity = value;
                ScanManager.NotifyScanActivityCallback += methodToNotifyHostOfScanActivity;
            }
        }

        public RichTextBox RichTextboxToUseForRtfTranslate
        {
            get { return richTextboxToUseForRtfTranslate; }
            // Hands the host's RichTextBox to the static ContentItemFeeder.rtfBox field for RTF
            // conversion; unlike the callbacks this is a plain replacement, so the last assignment
            // wins.
            set
            {
                richTextboxToUseForRtfTranslate = value;
                Data.FileSystem.ContentItemFeeder.rtfBox = richTextboxToUseForRtfTranslate;
            }
        }

        //this is for engine voting, decide engine capabilities based on which host - the way to make
        //multiple clients use the engine differently from the same engine code
        private EngineHostTypes hostType;

        /// <summary>
        /// A property for accessing this class' reference to a singleton (and this will limit the
        /// ability to get multiple instances that can work long distances in different ways
        /// AKIN = null;
        /// EngineManager manager = EngineManager.Instance
        /// Manager.HostType = foobar;
        /// No matter I get a reference on host or engine its always same instance
        /// </summary>
        /// <value>
        /// The instance reference.
        /// </value>
        /// <example>
        /// RalvotroWindowsApp_new.Ralvotro EngineInstance has reference to EngineInstace.Manager.Instance AKIN
        /// Manager.Instance
        /// which has access to Manager.GetDataManagerReference() (returns the same instance
        /// everywhere and no possibility of multiple instances) which has 
        /// DataManager.GetDataManagerReference() (returns same thing as previous plus guarantees
        /// the line with Instance has been run) which has Database
        /// in a host you may see EngineManager Manager.Instance AKIN, then Manager.GetDataManagerReference and then DataManager.
        /// </example>


        public static EngineManager Instance
        {
            get
            {
                // The first read creates the object; every later read returns that same one.
                if (instance == null)
                {
                    instance = new EngineManager();
                }
                return instance;
            }
        }

        public EngineHostTypes HostType
        {
            get
            {
                return hostType;
            }
            set
            {
                // Changing HostType after InitializeEngine changes what GetHostHasUI reports but
                // does not redo the database name chosen from the host type.
                hostType = value;
            }
        }

        /// <summary>
        /// Volatile so a flag written on one thread is read fresh on another. Activated ends equal
        /// to the activation outcome of the last completed InitializeEngine call.
        /// </summary>
        public volatile bool Activated = false;
        /// <summary>
        /// Starts true, so the first InitializeEngine call passes its guard; the guard's message
        /// expects the host to set it false once initialization is done, and this class never does
        /// so.
        /// </summary>
        public volatile bool Activating = true;

        private EngineManager() { }

        /// <summary>
        /// Both settings collections start null and are not filled by this class.
        /// </summary>
        public ICollection<KeyValuePair<string, string>> ServiceConfigAndDataSettings=null;

        public ICollection<KeyValuePair<string, string>> ServiceScanSettings=null;
        
        public void InitializeEngine(EngineHostTypes setEngineHostType, string setHostProductName)
        {
            // Throws unless Activating is true, and in that case the method changes nothing.
            if (!Activating)
            {
                throw new Exception("Error! Before calling InitializeEngine you must set Activating = true, and remember to set Activating = false after initialization is complete.");
            }

            hostType = setEngineHostType;
            
            int myOSVersionMajor = System.Environment.OSVersion.Version.Major;
            int myOSVersionMinor = System.Environment.OSVersion.Version.Minor;
            
            // Only major 6 with minor 2 sets IsWindows8; any other version leaves the flag as it
            // was, since this method never sets it false.
            if(myOSVersionMajor == 6 && myOSVersionMinor == 2)
            {
                GlobalsAkin.IsWindows8 = true;
            }

            // Desktop hosts get one database per Windows user, with spaces removed: for a user
            // named "Lab User" the name becomes "RalvotroDb_LabUser". Every other host type shares
            // "RalvotroDb".
            if (hostType == EngineHostTypes.WindowsApplication)
            {
                GlobalsAkin.DefaultUserDatabaseName = "RalvotroDb_" + System.Environment.UserName.Replace(" ", String.Empty);
            }
            else
            {
                GlobalsAkin.DefaultUserDatabaseName = "RalvotroDb";
            }
            
            DataManager dataM=DataManager.Instance;

            // The handlers are added to the GlobalsAkin events, not assigned, so a repeated
            // InitializeEngine call adds them again.
            GlobalsAkin.TransformString_K += new TransformStringDelegate_K(AKINTransformer.Transform);
            GlobalsAkin.InvertString_K += new InvertStringDelegate_K(AKINTransformer.Invert);

            // One status code change is broadcast to three listeners, in scan, file and form code,
            // called in the order they are added here.
            GlobalsAkin.NotifyStatCodeChangeBroadcaster_K += new NotifyStatCodeChangeDelegate_K(ScanManager.StatChanged_K);
            GlobalsAkin.NotifyStatCodeChangeBroadcaster_K += new NotifyStatCodeChangeDelegate_K(Data.FileSystem.FileOperations.StatChanged_K);
            GlobalsAkin.NotifyStatCodeChangeBroadcaster_K += new NotifyStatCodeChangeDelegate_K(CommonOperationsAndControls.GlobalFormOperations.StatChanged_K);

            // Ends false only when the activation check fails; the SyncCommunication branch always
            // sets it true.
            bool registrationSuccessful=false;

            if (!GlobalsAkin.SyncCommunication)
            {
                // Activation runs only when SyncCommunication is false; if DoActivationCheck
                // returns false, the default settings list is not built and Activated ends false.
                ProductActivation productActivation = ProductActivation.Instance;
                if (productActivation.DoActivationCheck())
                {
                    registrationSuccessful = true;
                    DataManager.Instance.InitializeDefaultDbSettingsList(registrationSuccessful);
                }
            }
            else
            {
                // With SyncCommunication set, activation is skipped and the two GlobalsAkin flags
                // are raised before the settings list is built.
                GlobalsAkin.SuspendEncapsulation = true;
                GlobalsAkin.GrabProxy = true;
                registrationSuccessful = true;
                DataManager.Instance.InitializeDefaultDbSettingsList(registrationSuccessful);
            }

            // These two steps run whether or not activation succeeded, so database settings are
            // checked and loaded even when Activated ends false; the repair step comes before
            // deserialization.
            DataManager.Instance.CheckRepairDbSettings();
            DataManager.Instance.DeserializeDatabaseSettings();

            // Set last, so Activated becomes true only after settings have loaded; an exception in
            // any earlier step leaves it unchanged.
            Activated = registrationSuccessful;
        }

        public void HookupEngine(RichTextBox setRichTextboxToUseForRtfTranslate, Action setMethodToNotifyHostOfScanActivity, AutomatedScan.GetLastUIActivityTicksDelegate setMethodToAskHostForLastUIActivityInTicks, SendMessageTransientToUIFromEngineDelegate setMethodToSendHostATransientMessage, SendUIMessageToUserFromEngineDelegate setMethodToSendHostAUIUserMessage, SetScanProcessSynchronizerDelegate setMethodToSendHostAScanProcessSynchronizer, Action setMethodToTellHostToCancelWCFOperations, SetScanProcessSynchronizerDelegate setMethodToTellHostToResetWCFService, StartAppBusyWithOperationBlockingDelegate setMethodToTellHostToTempBlockOperations, StopAppBusyWithOperationBlockingDelegate setMethodToTellHostToStopBlockingOperations, Action setMethodToTellHostToSaveItsStateForShutdown,CreateShortcutDelegate setMethodToTellUIHostToCreateDesktopShortcut,SetActiveDatabaseNameDelegate setMethodToTellHostNameOfActiveDatabase,Action setMethodToTellHostToClearAnyProcessingQueues,Action setMethodToTellHostKeywordsHaveChanged,Action setMethodToTellHostUIToShowItself,OpenItemInUIDelegate setMethodToTellHostUIToDisplayItem)
        {
            // Each assignment goes through the property setter, not the field, so every callback
            // is both stored and subscribed to its engine events; passing null for one stores null
            // and subscribes nothing.
            RichTextboxToUseForRtfTranslate = setRichTextboxToUseForRtfTranslate;
            MethodToNotifyHostOfScanActivity = setMethodToNotifyHostOfScanActivity;
            MethodToAskHostForLastUIActivityInTicks = setMethodToAskHostForLastUIActivityInTicks;
            MethodToSendHostATransientMessage = setMethodToSendHostATransientMessage;
            MethodToSendHostAUIUserMessage = setMethodToSendHostAUIUserMessage;
            MethodToSendHostAScanProcessSynchronizer = setMethodToSendHostAScanProcessSynchronizer;
            MethodToTellHostToCancelWCFOperations = setMethodToTellHostToCancelWCFOperations;
            MethodToTellHostToResetWCFService = setMethodToTellHostToResetWCFService;
            MethodToTellHostToTempBlockOperations = setMethodToTellHostToTempBlockOperations;
            MethodToTellHostToStopBlockingOperations = setMethodToTellHostToStopBlockingOperations;
            MethodToTellHostToSaveItsStateForShutdown = setMethodToTellHostToSaveItsStateForShutdown;
            MethodToTellUIHostToCreateDesktopShortcut = setMethodToTellUIHostToCreateDesktopShortcut;
            MethodToTellHostNameOfActiveDatabase = setMethodToTellHostNameOfActiveDatabase;
            MethodToTellHostToClearAnyProcessingQueues = setMethodToTellHostToClearAnyProcessingQueues;
            MethodToTellHostKeywordsHaveChanged = setMethodToTellHostKeywordsHaveChanged;
            MethodToTellHostUIToShowItself = setMethodToTellHostUIToShowItself;
            MethodToTellHostUIToDisplayItem = setMethodToTellHostUIToDisplayItem;
        }

        public Data.DataInitializationResult InitializeData()
        {
            // The work happens inside DataManager; its result is passed back as is for the host to
            // act on.
            return DataManager.Instance.InitializeDataManager();
        }

        public bool GetHostHasUI()
        {
            // Reads the type through Instance, which is this same object. Only desktop, generic UI
            // and web service with UI hosts count as having a UI; any other host type returns
            // false.
            if (Instance.HostType == EngineHostTypes.WindowsApplication || 
                Instance.HostType == EngineHostTypes.GenericUIApp || 
                Instance.HostType == EngineHostTypes.WebServiceWithUI)
            {
                return true;
            }
            return false;
        }
    }
}
