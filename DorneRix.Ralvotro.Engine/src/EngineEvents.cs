using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.Engine.AutomatedScan;
using DorneRix.Ralvotro.Engine.Data;
using DorneRix.Ralvotro.Engine.ProductManagement;
using DorneRix.Ralvotro.ProcessManagement;
using DorneRix.Ralvotro.WCFSharedContracts;
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace DorneRix.Ralvotro.Engine
{
    public enum EngineHostTypes
    {
        AkinDesktopUIApp,
        GenericUIApp,
        WebService,
        WebServiceWithUI,
        WindowsServiceForFileServer,
        WindowsServiceForGenericItemIndexing,
        WindowsServiceForGenericItemIndexingDistributed,
        // Names the callers use for the desktop program itself.
        WindowsApplication = AkinDesktopUIApp,
        WindowsClient = AkinDesktopUIApp,
        Local = AkinDesktopUIApp
    }

    /// <summary>
    /// Called once per record while reading a binary stream; isFirstRecord lets the reader handle
    /// anything that only precedes the first record.
    /// </summary>
    public delegate DorneRix.Ralvotro.Engine.Data.DeserializedObjectBase DeserializeItemDelegate(BinaryReader br, bool isFirstRecord);

    public delegate void CreateShortcutDelegate(string shortcutPath);

    /// <summary>
    /// Lets the engine ask the host to open an item, so the engine holds no UI code of its own.
    /// </summary>
    public delegate void OpenItemInUIDelegate(InfoObjectRalvotro objectToOpen);
    /// <summary>
    /// Starts the app tree views and menus showing the busy cursor
    /// </summary>
    public delegate void StartAppBusyWithOperationBlockingDelegate(string caption, string message);
    /// <summary>
    /// Stops the app tree views and menus from showing the busy cursor
    /// </summary>
    public delegate void StopAppBusyWithOperationBlockingDelegate();

    /// <summary>
    /// Sends a standard informational message to the user from the engine layer via the UI
    /// </summary>
    /// <param name="title"></param>
    /// <param name="message"></param>
    public delegate void SendUIMessageToUserFromEngineDelegate(string title, string message);
    /// <summary>
    /// Sends a message that the user does not need to interact with - the message goes away automatically in a specified number of 
    /// milliseconds
    /// </summary>
    /// <param name="message"></param>
    public delegate void SendMessageTransientToUIFromEngineDelegate(string message, int suggestedDisplayTimeInMilliseconds, int suggestedInitialWidth);
    /// <summary>
    /// Called when there is a change in a directory path as the application is running
    /// </summary>
    /// <param name="timeStamp"></param>
    /// <param name="origName"></param>
    /// <param name="newName"></param>
    /// <param name="parentDirPath"></param>
    public delegate void SendUIFileDirChangeLogEvent(DateTime timeStamp
        , string origName
        , string newName
        , string parentDirPath);

    /// <summary>
    /// Tells the host which database is active so its display can follow database switches.
    /// </summary>
    public delegate void SetActiveDatabaseNameDelegate(string activeDbName);

    /// <summary>
    /// Hands the host the synchronizer used for scanning so the host can coordinate with a running
    /// scan.
    /// </summary>
    public delegate void SetScanProcessSynchronizerDelegate(ProcessSynchronizer procSync);

    /// <summary>
    /// When blockUIWhileUpdating is true the host is expected to keep the UI busy until the update
    /// finishes.
    /// </summary>
    public delegate void NotifyHostProductUpdateStatusDelegate
        (
        bool blockUIWhileUpdating
        , UpdateStatusResultTypes updateCheckResult
        , string updateVersion
        );

    /// <summary>
    /// isForUpgrade tells the host whether the key prompt is for a new activation or for an
    /// upgrade.
    /// </summary>
    public delegate ActivateKeyPromptResult PromptUserForActivationKeyDelegate(bool isForUpgrade);


    /// <summary>
    /// daysLeft is the number of evaluation days left, shown so the user can choose to keep
    /// evaluating or activate now.
    /// </summary>
    public delegate DialogResult PromptUserEvaluateOrActivateDelegate(int daysLeft);
    /// <summary>
    /// Used once evaluation no longer applies, so the only choices offered are activating or
    /// cancelling.
    /// </summary>
    public delegate DialogResult PromptUserMustActivateOrCancelDelegate();
    public delegate void ShowProductUpdateCheckMessageToUserDelegate(String title, String message);
}

namespace DorneRix.Ralvotro.Engine.AutomatedScan
{
    public delegate void ScanCompletedDelegate(ScanResult scanResult);

    /// <summary>
    /// Returns ticks of the latest UI activity, which the automated scan can compare against the
    /// current time.
    /// </summary>
    public delegate long GetLastUIActivityTicksDelegate();

    public enum ScanType
    {
        FullIndexRebuild,
        FullIncremental,
        SingleFilePath,
        PartialScan,
        Other
    }
}

namespace DorneRix.Ralvotro.Engine.Data
{
    public enum ConnectionUsageStates
    {
        Available,
        Busy,
        Error,
        Closed
    }

    public enum KeywordRepairFixType
    {
        NotFixed,
        ConfidentFix,
        ProbableFix,
        PossiblyFixed
    }
}
