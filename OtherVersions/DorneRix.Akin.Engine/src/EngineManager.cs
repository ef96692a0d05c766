/*
 * Holds the single engine object that a host reaches through Instance to start the engine and
 * connect it to the host. InitializeEngine runs while Activating is true. It records the host kind
 * and product name, picks the default database name, attaches string and status handlers to
 * GlobalsAkin, runs the activation step and prepares the database settings. HookupEngine, or any
 * single Method… property, stores a host callback and subscribes it to events on DataManager,
 * ScanManager, FileOperations, ProductUpdate, DataAccess or OutlookClientProxy. InitializeData
 * starts the data manager, and GetHostHasUI answers from the stored host kind.
 */
using System;
using System.Windows.Forms;
using System.Data.Odbc;
using System.Collections.Generic;
using System.Media;
using System.ServiceModel;
using Microsoft.WindowsAPICodePack.Taskbar;
using DorneRix.Ralvotro.CommonOperationsAndControls;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.WCFSharedContracts;
using DorneRix.Ralvotro.Tendril;


namespace DorneRix.Ralvotro.Engine
{
    /// <summary>
    /// Singleton class manage the engine used by the Akin host
    /// </summary>
    public sealed class EngineManager
    {
        /// <summary>
        /// Flag, true by default, to request initialization.  You must set this to false when done.
        /// </summary>
        public volatile bool Activating = true;

        /// <summary>
        /// Stays false until InitializeEngine reaches its end. It then holds the activation result:
        /// the DoActivationCheck answer, or true when Globals.SyncAnalysisPool is set.
        /// </summary>
        public volatile bool Activated;

        #region Hookup Members

        /// <summary>
        /// Each callback field below is written only through its property. The property's setter
        /// also subscribes the value to one or more engine events, and the getter returns the
        /// field.
        /// </summary>
        private RichTextBox richTextboxToUseForRtfTranslate;

        private Action methodToNotifyHostOfScanActivity;

        private DorneRix.Ralvotro.Engine.AutomatedScan.GetLastUIActivityTicksDelegate methodToAskHostForLastUIActivityInTicks;

        private SendMessageTransientToUIFromEngineDelegate methodToSendHostATransientUIMessage;

        private SendUIMessageToUserFromEngineDelegate methodToSendHostAUIUserMessage;

        private SendUIFileDirChangeLogEvent methodToSendHostUIFileDirChangeDetected;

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

        /// <summary>
        /// Set only by InitializeEngine, so it reads null until that has run.
        /// </summary>
        private string hostProductName;
        public string HostProductName
        {
            get
            {
                return hostProductName;
            }
        }
        public OpenItemInUIDelegate MethodToTellHostUIToDisplayItem
        {
            get
            {
                return methodToTellHostUIToDisplayItem;
            }
            set
            {
                // Each assignment removes the delegate of the earlier one from the event and
                // adds the new one, so only the delegate the getter returns stays subscribed;
                // assigning null leaves none. The same holds for every setter in this region.
                DorneRix.Ralvotro.Engine.Data.DataAccess.OpenItemInUICallback -= methodToTellHostUIToDisplayItem;
                methodToTellHostUIToDisplayItem = value;
                DorneRix.Ralvotro.Engine.Data.DataAccess.OpenItemInUICallback += methodToTellHostUIToDisplayItem;
            }
        }

        public Action MethodToTellHostUIToShowItself
        {
            get
            {
                return methodToTellHostUIToShowItself;
            }
            set
            {
                DorneRix.Ralvotro.Engine.Data.DataAccess.ShowUICallback -= methodToTellHostUIToShowItself;
                methodToTellHostUIToShowItself = value;
                DorneRix.Ralvotro.Engine.Data.DataAccess.ShowUICallback += methodToTellHostUIToShowItself;
            }
        }

        public Action MethodToTellHostKeywordsHaveChanged
        {
            get
            {
                return methodToTellHostKeywordsHaveChanged;
            }
            set
            {
                DorneRix.Ralvotro.Engine.Data.DataManager.Instance.AlertKeywordsChangedCallback -= methodToTellHostKeywordsHaveChanged;
                DorneRix.Ralvotro.Engine.Data.FileSystem.FileOperations.AlertKeywordsChangedCallback -= methodToTellHostKeywordsHaveChanged;
                methodToTellHostKeywordsHaveChanged = value;
                // One delegate is subscribed to two sources, so keyword changes raised by either
                // DataManager or FileOperations reach the host.
                DorneRix.Ralvotro.Engine.Data.DataManager.Instance.AlertKeywordsChangedCallback += methodToTellHostKeywordsHaveChanged;
                DorneRix.Ralvotro.Engine.Data.FileSystem.FileOperations.AlertKeywordsChangedCallback += methodToTellHostKeywordsHaveChanged;
            }
        }

        public Action MethodToTellHostToClearAnyProcessingQueues
        {
            get
            {
                return methodToTellHostToClearAnyProcessingQueues;
            }
            set
            {
                DorneRix.Ralvotro.Engine.Data.DataManager.Instance.ClearWCFServiceProcessingQueuesCallback -= methodToTellHostToClearAnyProcessingQueues;
                methodToTellHostToClearAnyProcessingQueues = value;
                DorneRix.Ralvotro.Engine.Data.DataManager.Instance.ClearWCFServiceProcessingQueuesCallback += methodToTellHostToClearAnyProcessingQueues;
            }
        }

        public SetActiveDatabaseNameDelegate MethodToTellHostNameOfActiveDatabase
        {
            get
            {
                return methodToTellHostNameOfActiveDatabase;
            }
            set
            {
                DorneRix.Ralvotro.Engine.Data.DataManager.Instance.SetActiveDatabaseNameCallback -= methodToTellHostNameOfActiveDatabase;
                methodToTellHostNameOfActiveDatabase = value;
                DorneRix.Ralvotro.Engine.Data.DataManager.Instance.SetActiveDatabaseNameCallback += methodToTellHostNameOfActiveDatabase;
            }
        }

        public CreateShortcutDelegate MethodToTellUIHostToCreateDesktopShortcut
        {
            get
            {
                return methodToTellUIHostToCreateDesktopShortcut;
            }
            set
            {
                DorneRix.Ralvotro.Engine.Data.DataManager.Instance.CreateShortCutCallback -= methodToTellUIHostToCreateDesktopShortcut;
                methodToTellUIHostToCreateDesktopShortcut = value;
                DorneRix.Ralvotro.Engine.Data.DataManager.Instance.CreateShortCutCallback += methodToTellUIHostToCreateDesktopShortcut;
            }
        }

        public Action MethodToTellHostToSaveItsStateForShutdown
        {
            get
            {
                return methodToTellHostToSaveItsStateForShutdown;
            }
            set
            {
                DorneRix.Ralvotro.Engine.Data.DataManager.Instance.SaveHostStateCallback -= methodToTellHostToSaveItsStateForShutdown;
                methodToTellHostToSaveItsStateForShutdown = value;
                DorneRix.Ralvotro.Engine.Data.DataManager.Instance.SaveHostStateCallback += methodToTellHostToSaveItsStateForShutdown;
            }
        }

        public StopAppBusyWithOperationBlockingDelegate MethodToTellHostToStopBlockingOperations
        {
            get
            {
                return methodToTellHostToStopBlockingOperations;
            }
            set
            {
                DorneRix.Ralvotro.Engine.Data.DataManager.Instance.StopAppBusyWithOperationBockingCallback -= methodToTellHostToStopBlockingOperations;
                DorneRix.Ralvotro.Engine.ProductManagement.ProductUpdate.StopAppBusyWithOperationBlockingCallback -= methodToTellHostToStopBlockingOperations;
                methodToTellHostToStopBlockingOperations = value;
                // DataManager and ProductUpdate both get this delegate. The start-blocking
                // property below subscribes to the same two classes.
                DorneRix.Ralvotro.Engine.Data.DataManager.Instance.StopAppBusyWithOperationBockingCallback += methodToTellHostToStopBlockingOperations;
                DorneRix.Ralvotro.Engine.ProductManagement.ProductUpdate.StopAppBusyWithOperationBlockingCallback += methodToTellHostToStopBlockingOperations;
            }
        }

        public StartAppBusyWithOperationBlockingDelegate MethodToTellHostToTempBlockOperations
        {
            get
            {
                return methodToTellHostToTempBlockOperations;
            }
            set
            {
                DorneRix.Ralvotro.Engine.Data.DataManager.Instance.StartAppBusyWithOperationBlockingCallback -= methodToTellHostToTempBlockOperations;
                DorneRix.Ralvotro.Engine.ProductManagement.ProductUpdate.StartAppBusyWithOperationBlockingCallback -= methodToTellHostToTempBlockOperations;
                methodToTellHostToTempBlockOperations = value;
                DorneRix.Ralvotro.Engine.Data.DataManager.Instance.StartAppBusyWithOperationBlockingCallback += methodToTellHostToTempBlockOperations;
                DorneRix.Ralvotro.Engine.ProductManagement.ProductUpdate.StartAppBusyWithOperationBlockingCallback += methodToTellHostToTempBlockOperations;
            }
        }

        /// <summary>
        /// Shares its delegate type with MethodToSendHostAScanProcessSynchronizer but is subscribed
        /// to a different ScanManager event, ResetHostWCFServiceInterfaceCallback.
        /// </summary>
        public SetScanProcessSynchronizerDelegate MethodToTellHostToResetWCFService
        {
            get
            {
                return methodToTellHostToResetWCFService;
            }
            set
            {
                DorneRix.Ralvotro.Engine.AutomatedScan.ScanManager.ResetHostWCFServiceInterfaceCallback -= methodToTellHostToResetWCFService;
                methodToTellHostToResetWCFService = value;
                DorneRix.Ralvotro.Engine.AutomatedScan.ScanManager.ResetHostWCFServiceInterfaceCallback += methodToTellHostToResetWCFService;
            }
        }

        public Action MethodToTellHostToCancelWCFOperations
        {
            get
            {
                return methodToTellHostToCancelWCFOperations;
            }
            set
            {
                DorneRix.Ralvotro.Engine.AutomatedScan.ScanManager.CancelWCFOperationsCallback -= methodToTellHostToCancelWCFOperations;
                methodToTellHostToCancelWCFOperations = value;
                DorneRix.Ralvotro.Engine.AutomatedScan.ScanManager.CancelWCFOperationsCallback += methodToTellHostToCancelWCFOperations;
            }
        }

        public SetScanProcessSynchronizerDelegate MethodToSendHostAScanProcessSynchronizer
        {
            get
            {
                return methodToSendHostAScanProcessSynchronizer;
            }
            set
            {
                DorneRix.Ralvotro.Engine.AutomatedScan.ScanManager.SetScanProcessSynchronizerCallback -= methodToSendHostAScanProcessSynchronizer;
                methodToSendHostAScanProcessSynchronizer = value;
                DorneRix.Ralvotro.Engine.AutomatedScan.ScanManager.SetScanProcessSynchronizerCallback += methodToSendHostAScanProcessSynchronizer;
            }
        }

        public SendUIMessageToUserFromEngineDelegate MethodToSendHostAUIUserMessage
        {
            get
            {
                return methodToSendHostAUIUserMessage;
            }
            set
            {
                DorneRix.Ralvotro.Engine.AutomatedScan.ScanManager.SendUIMessageToUserCallback -= methodToSendHostAUIUserMessage;
                DorneRix.Ralvotro.Engine.Data.DataManager.Instance.SendUIMessageToUserCallback -= methodToSendHostAUIUserMessage;
                DorneRix.Ralvotro.Engine.SatelliteClients.OfficeClients.OutlookClientProxy.SendUIMessageToUserFromEngineCallback -= methodToSendHostAUIUserMessage;
                methodToSendHostAUIUserMessage = value;
                // One host delegate receives user messages from three senders: ScanManager,
                // DataManager and OutlookClientProxy.
                DorneRix.Ralvotro.Engine.AutomatedScan.ScanManager.SendUIMessageToUserCallback += methodToSendHostAUIUserMessage;
                DorneRix.Ralvotro.Engine.Data.DataManager.Instance.SendUIMessageToUserCallback += methodToSendHostAUIUserMessage;
                DorneRix.Ralvotro.Engine.SatelliteClients.OfficeClients.OutlookClientProxy.SendUIMessageToUserFromEngineCallback += methodToSendHostAUIUserMessage;
            }
        }

        public SendUIFileDirChangeLogEvent MethodToSendHostUIFileDirChangeDetected
        {
            get
            {
                return methodToSendHostUIFileDirChangeDetected;
            }
            set
            {
                DorneRix.Ralvotro.Engine.Data.DataManager.Instance.SendUIFileDirChangeLogEventCallback -= methodToSendHostUIFileDirChangeDetected;
                methodToSendHostUIFileDirChangeDetected = value;
                DorneRix.Ralvotro.Engine.Data.DataManager.Instance.SendUIFileDirChangeLogEventCallback += methodToSendHostUIFileDirChangeDetected;
            }
        }

        public SendMessageTransientToUIFromEngineDelegate MethodToSendHostATransientMessage
        {
            get
            {
                return methodToSendHostATransientUIMessage;
            }
            set
            {
                DorneRix.Ralvotro.Engine.AutomatedScan.ScanManager.SendMessageTransientToUICallback -= methodToSendHostATransientUIMessage;
                methodToSendHostATransientUIMessage = value;
                DorneRix.Ralvotro.Engine.AutomatedScan.ScanManager.SendMessageTransientToUICallback += methodToSendHostATransientUIMessage;
            }
        }

        public DorneRix.Ralvotro.Engine.AutomatedScan.GetLastUIActivityTicksDelegate MethodToAskHostForLastUIActivityInTicks
        {
            get
            {
                return methodToAskHostForLastUIActivityInTicks;
            }
            set
            {
                DorneRix.Ralvotro.Engine.AutomatedScan.ScanManager.GetLastUIActivityTicksCallback -= methodToAskHostForLastUIActivityInTicks;
                methodToAskHostForLastUIActivityInTicks = value;
                DorneRix.Ralvotro.Engine.AutomatedScan.ScanManager.GetLastUIActivityTicksCallback += methodToAskHostForLastUIActivityInTicks;
            }
        }

        public Action MethodToNotifyHostOfScanActivity
        {
            get
            {
                return methodToNotifyHostOfScanActivity;
            }
            set
            {
                DorneRix.Ralvotro.Engine.AutomatedScan.ScanManager.NotifyScanActivityCallback -= methodToNotifyHostOfScanActivity;
                methodToNotifyHostOfScanActivity = value;
                DorneRix.Ralvotro.Engine.AutomatedScan.ScanManager.NotifyScanActivityCallback += methodToNotifyHostOfScanActivity;
            }
        }

        public RichTextBox RichTextboxToUseForRtfTranslate
        {
            get
            {
                return richTextboxToUseForRtfTranslate;
            }
            set
            {
                richTextboxToUseForRtfTranslate = value;
                // Unlike the callbacks, this is a plain assignment to the static
                // ContentItemFeeder.rtfBox. A later value replaces the earlier box instead of
                // being added to it.
                DorneRix.Ralvotro.Engine.Data.FileSystem.ContentItemFeeder.rtfBox = richTextboxToUseForRtfTranslate;
            }
        }


        #endregion

        // The static reference to this singleton class.
        private static EngineManager instance;

        public static EngineManager Instance
        {
            get
            {
                // Creates the instance on first read, and every later read returns that same
                // object. GetHostHasUI relies on this when it reads Instance instead of this.
                if (instance == null)
                {
                    instance = new EngineManager();
                }
                return instance;
            }
        }


        /// <summary>
        /// Set by InitializeEngine or the public setter and read by GetHostHasUI.
        /// </summary>
        private EngineHostTypes hostType;
        public EngineHostTypes HostType
        {
            get
            {
                return hostType;
            }
            set
            {
                hostType = value;
            }
        }

        /// <summary>
        /// Configuration and data settings of the service
        /// </summary>
        public ICollection<KeyValuePair<string, string>> ServiceConfigAndDataSettings;

        /// <summary>
        /// Scan settings of the service
        /// </summary>
        public ICollection<KeyValuePair<string, string>> ServiceScanSettings;

        /// <summary>
        /// Private, so Instance is the only way to obtain an EngineManager.
        /// </summary>
        private EngineManager()
        {

        }

        public void InitializeEngine(EngineHostTypes setEngineHostType, string setHostProductName)
        {
            // Requires Activating to be true. The field starts true and nothing in this class sets
            // it false, so a host that clears it must set it back before calling again.
            if (!Activating)
            {
                throw new Exception("Error! Before calling InitializeEngine you must set Activating = true, and remember to set Activating = false after initialization is complete.");
            }

            hostType = setEngineHostType;
            hostProductName = setHostProductName;

            var major = Environment.OSVersion.Version.Major;
            var minor = Environment.OSVersion.Version.Minor;

            // Only version 6.2 sets GlobalsAkin.IsWindows8. Any other version leaves the flag at
            // its existing value, because nothing here sets it false.
            if (major == 6 && minor == 2)
            {
                GlobalsAkin.IsWindows8 = true;
            }

            // Windows8App hosts get a per-user name with only spaces removed from the account
            // name, e.g. user "A B" gives "AkinDb_AB". Every other host kind shares "AkinDb".
            if (hostType == EngineHostTypes.Windows8App)
            {
                GlobalsAkin.DefaultUserDatabaseName = @"AkinDb_" + Environment.UserName.Replace(" ", string.Empty);
            }
            else
            {
                GlobalsAkin.DefaultUserDatabaseName = @"AkinDb";
            }

            var dataManager = DorneRix.Ralvotro.Engine.Data.DataManager.Instance;

            // These are += subscriptions, so calling InitializeEngine more than once attaches each
            // handler again. The status broadcaster fans out to ScanManager, FileOperations and
            // GlobalFormOperations in the order they are added.
            GlobalsAkin.TransformString_K += DorneRix.Ralvotro.Tendril.AKINTransformer.Transform;
            GlobalsAkin.InvertString_K += DorneRix.Ralvotro.Tendril.AKINTransformer.Invert;
            GlobalsAkin.NotifyStatCodeChangeBroadcaster_K += DorneRix.Ralvotro.Engine.AutomatedScan.ScanManager.StatChanged_K;
            GlobalsAkin.NotifyStatCodeChangeBroadcaster_K += DorneRix.Ralvotro.Engine.Data.FileSystem.FileOperations.StatChanged_K;
            GlobalsAkin.NotifyStatCodeChangeBroadcaster_K += DorneRix.Ralvotro.CommonOperationsAndControls.GlobalFormOperations.StatChanged_K;
            
            var shouldUseHardwareBasedSecuritySalt = false;

            // The activation result is set in one of two ways. Normally DoActivationCheck decides,
            // and the default settings list is built only when it returns true. When
            // Globals.SyncAnalysisPool is set, the check is skipped, two other Globals flags are
            // set, the result is forced to true and the list is built.
            if (!DorneRix.Ralvotro.CommonTypes.Globals.SyncAnalysisPool)
            {
                var aProductAcquirer = DorneRix.Ralvotro.Engine.ProductManagement.ProductActivation.Instance;
                shouldUseHardwareBasedSecuritySalt = aProductAcquirer.DoActivationCheck();
                if (shouldUseHardwareBasedSecuritySalt)
                {
                    dataManager.InitializeDefaultDbSettingsList(shouldUseHardwareBasedSecuritySalt);
                }
            }
            else
            {
                Globals.SuspendEncapsulation = true;
                Globals.GrabResources = true;
                shouldUseHardwareBasedSecuritySalt = true;
                dataManager.InitializeDefaultDbSettingsList(shouldUseHardwareBasedSecuritySalt);
            }

            // Runs in both branches, whether or not activation succeeded. The repair step always
            // comes before settings are deserialized.
            dataManager.CheckRepairDbSettings();
            dataManager.DeserializeDatabaseSettings();
            // Written last as a volatile field, so a reader that sees true also sees the settings
            // steps above completed.
            this.Activated = shouldUseHardwareBasedSecuritySalt;

        }

        public void HookupEngine(RichTextBox setRichTextboxToUseForRtfTranslate, Action setMethodToNotifyHostOfScanActivity,
            DorneRix.Ralvotro.Engine.AutomatedScan.GetLastUIActivityTicksDelegate
            setMethodToAskHostForLastUIActivityInTicks, SendMessageTransientToUIFromEngineDelegate
            setMethodToSendHostATransientMessage, SendUIMessageToUserFromEngineDelegate
            setMethodToSendHostAUIUserMessage, SendUIFileDirChangeLogEvent
            setMethodToSendHostUIFileDirChangeDetected, SetScanProcessSynchronizerDelegate
            setMethodToSendHostAScanProcessSynchronizer, Action setMethodToTellHostToCancelWCFOperations,
            SetScanProcessSynchronizerDelegate setMethodToTellHostToResetWCFService, StartAppBusyWithOperationBlockingDelegate
            setMethodToTellHostToTempBlockOperations, StopAppBusyWithOperationBlockingDelegate
            setMethodToTellHostToStopBlockingOperations, Action setMethodToTellHostToSaveItsStateForShutdown,
            CreateShortcutDelegate setMethodToTellUIHostToCreateDesktopShortcut, SetActiveDatabaseNameDelegate
            setMethodToTellHostNameOfActiveDatabase, Action setMethodToTellHostToClearAnyProcessingQueues,
            Action setMethodToTellHostKeywordsHaveChanged, Action setMethodToTellHostUIToShowItself,
            OpenItemInUIDelegate setMethodToTellHostUIToDisplayItem)
        {
            // Assigns through each property rather than the fields so that every setter's
            // subscriptions happen. Calling HookupEngine twice therefore subscribes every callback
            // twice.
            RichTextboxToUseForRtfTranslate = setRichTextboxToUseForRtfTranslate;

            MethodToNotifyHostOfScanActivity = setMethodToNotifyHostOfScanActivity;
            MethodToAskHostForLastUIActivityInTicks = setMethodToAskHostForLastUIActivityInTicks;
            MethodToSendHostATransientMessage = setMethodToSendHostATransientMessage;
            MethodToSendHostAUIUserMessage = setMethodToSendHostAUIUserMessage;
            MethodToSendHostUIFileDirChangeDetected = setMethodToSendHostUIFileDirChangeDetected;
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

        /// <summary>
        /// Public method to initialize data even if we wanted to wait for hook to provide functionality
        /// </summary>
        public DorneRix.Ralvotro.Engine.Data.DataInitializationResult InitializeData()
        {
            // Returns DataManager's result unchanged and checks neither Activating nor Activated
            // first.
            return DorneRix.Ralvotro.Engine.Data.DataManager.Instance.InitializeDataManager();
        }

        public bool GetHostHasUI()
        {
            // True only for Windows8App, GenericUIApp and WebServiceWithUI; any other host kind
            // returns false.
            if ((Instance.HostType == EngineHostTypes.Windows8App) || Instance.HostType == EngineHostTypes.GenericUIApp ||
                Instance.HostType == EngineHostTypes.WebServiceWithUI)
            {
                return true;
            }

            return false;
        }
    }

}
