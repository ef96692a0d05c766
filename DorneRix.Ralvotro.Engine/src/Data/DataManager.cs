/*
 * Keeps the engine's items and relations in in-memory dictionaries behind one lazily created
 * instance, and writes them and the database settings to files. Each data file is written to a
 * .tmp file first and only then replaces the .dat file, and any itemizing scan is paused during
 * the save and resumed after it. Readers and writers coordinate through a request counter, the id
 * of the writing thread and volatile flags such as savingDatabase, deletingData and UsingDbFiles,
 * waited on with bounded sleep loops. Shutdown blocks the host, interrupts scans, has the host
 * save its state, waits for or runs a save, writes keywords and email state, then marks the
 * manager finalized.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Concurrent;
using System.Text;
using System.Timers;

using DorneRix.Ralvotro.ProcessManagement;
using DorneRix.Ralvotro.WCFSharedContracts;
using DorneRix.Ralvotro.CommonOperationsAndControls;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.CommonTypes.Settings;
using DorneRix.Ralvotro.Engine.SearchIndexes;
using DorneRix.Ralvotro.Engine.AutomatedScan;
using DorneRix.Ralvotro.SearchMatch;


namespace DorneRix.Ralvotro.Engine.Data
{
    public sealed partial class DataManager
    {
        /// <summary>
        /// Constant true that UseSerializedFiles returns; because it is a const, it cannot be
        /// switched at run time.
        /// </summary>
        private const bool useSerializedFiles = true;
        private const string DataRefRecMarker = "|DR|";
        private const string RelationRecMarker = "|RL|";
        private const string AppSettingsFileName = "AppSettings.ini";
        private const string ManagedDbSettingKey = "ManagedDatabase";
        private const string TopicIdentifier = "-[#Topic#]";
        /// <summary>
        /// Initial capacity of the four main dictionaries below, so they need no rehashing until
        /// they hold 10000 entries.
        /// </summary>
        private const int InitialInfoObjDictSize = 10000;
        /// <summary>
        /// Initial capacity of the connection pool list only; the list can still grow past five
        /// entries.
        /// </summary>
        private const int ConnectionPoolSize = 5;
        
        /// <summary>
        /// The constructor also uses this key as the name of the environment variable it reads the
        /// system drive from.
        /// </summary>
        public const string SettingKeySystemDrive = "SystemDrive";
        public const string SettingKeyLastOutlookEmailFolderRead = "EntryIdOfLastOutlookEmailFolderRead";
        public const string SettingKeyLastOutlookEmailRead = "EntryIdOfLastOutlookEmailRead";
        public const string SettingKeyIndexOfLastOutlookEmailRead = "IndexOfLastOutlookEmailRead";

        private const string InfoObjectsTableName = "dbo.InfoObjects";
        private const string RelationsTableName = "dbo.Relations";
        private const string PeopleTableName = "dbo.People";
        private const string OrgsTableName = "dbo.Organizations";
        private const string LocationTableName = "dbo.Locations";
        private const string PhoneTableName = "dbo.PhoneNumbers";
        private const string EmailAddressTableName = "dbo.EmailAddresses";
        private const string CustomOrderTableName = "dbo.CustomContextOrdering";
        private const string DatabaseSettingsTableName = "dbo.DatabaseSettings";

        private static string StatusCode_K;

        /// <summary>
        /// The setter ignores null or empty values and values equal to the current code, so
        /// listeners are told only about real changes.
        /// </summary>
        public static string StatCode_K
        {
            get
            {
                return StatusCode_K;
            }
            set
            {
                // string.Compare returns nonzero when the stored code is still null, so the first
                // non-empty value always broadcasts. For example, setting "A" twice notifies once,
                // and setting "B" afterwards notifies again.
                if (!string.IsNullOrEmpty(value) && string.Compare(StatusCode_K, value) != 0)
                {
                    if (GlobalsAkin.NotifyStatCodeChangeBroadcaster_K != null)
                    {
                        // Listeners are called before the field is updated, so a listener that
                        // reads StatCode_K during this call still sees the old code.
                        GlobalsAkin.NotifyStatCodeChangeBroadcaster_K.Invoke(value);
                    }

                    StatusCode_K = value;
                }
            }
        }

        /// <summary>
        /// These setters replace the whole dictionary, so a caller that kept the old reference
        /// keeps reading the old contents.
        /// </summary>
        public Dictionary<AkinString, DataReference> DataRefsByNameOrPathDict
        {
            get { return this.dataRefsByNameOrPathDict; }
            set { this.dataRefsByNameOrPathDict = value; }
        }

        public Dictionary<uint, DataReference> DataRefsByIdDict
        {
            get { return this.dataRefsByIdDict; }
            set { this.dataRefsByIdDict = value; }
        }

        public Dictionary<uint, ICollection<Relation>> RelationsByParentContextIdDict
        {
            get { return this.relationsByParentContextIdDict; }
            set { this.relationsByParentContextIdDict = value; }
        }

        /// <summary>
        /// The backing field has no initializer, so this can return null until something assigns
        /// it; the timer handler checks for null before using it.
        /// </summary>
        public Dictionary<uint, ICollection<DeserializedRelation>> RelationsByParentContextIdDeserializedDict
        {
            get { return this.relationsByParentContextIdDeserializedDict; }
            set { this.relationsByParentContextIdDeserializedDict = value; }
        }

        /// <summary>
        /// The property name differs from its backing field, populatedParentRelationContextPaths.
        /// </summary>
        public HashSet<string> ContextPathsWithPopulatedRelations
        {
            get { return this.populatedParentRelationContextPaths; }
            set { this.populatedParentRelationContextPaths = value; }
        }

        public Dictionary<string, uint> OutlookEntryIdDict
        {
            get { return this.outlookEntryIdDict; }
            set { this.outlookEntryIdDict = value; }
        }

        /// <summary>
        /// Set while data is loaded from files into memory; the field is volatile, so other threads
        /// see a change without locking.
        /// </summary>
        public bool LoadingData
        {
            get { return this.loadingData; }
            set { this.loadingData = value; }
        }

        /// <summary>
        /// While this is true, GetCountOfUniqueItemsInMemory and SaveDatabase first call
        /// WaitForDataDeleteToFinish.
        /// </summary>
        public bool DeletingData
        {
            get { return this.deletingData; }
            set { this.deletingData = value; }
        }

        public bool KeywordAutoRepairRunning
        {
            get { return this.keywordAutoRepairRunning; }
            set { this.keywordAutoRepairRunning = value; }
        }

        public bool KeywordAutoRepairNeeded
        {
            get { return this.keywordAutoRepairNeeded; }
            set { this.keywordAutoRepairNeeded = value; }
        }

        public bool ShowAppInTaskBar
        {
            get { return this.showAppInTaskBar; }
            set { this.showAppInTaskBar = value; }
        }

        /// <summary>
        /// SaveDatabase uses this flag as its re-entry guard, and FinalizeApplicationShutdown waits
        /// on it before deciding whether to save.
        /// </summary>
        public bool SavingDatabase
        {
            get { return this.savingDatabase; }
            set { this.savingDatabase = value; }
        }

        
        public string MyDocumentsDir
        {
            get { return this.myDocumentsDir; }
            set { this.myDocumentsDir = value; }
        }

        public bool DataSuccessfullyLoadedIntoMemory
        {
            get { return this.dataSuccessfullyLoadedIntoMemory; }
            set { this.dataSuccessfullyLoadedIntoMemory = value; }
        }

        public string SystemDrive
        {
            get { return this.systemDrive; }
            set { this.systemDrive = value; }
        }

        public string InfoObjectsFileName
        {
            get { return this.infoObjectsFileName; }
            set { this.infoObjectsFileName = value; }
        }

        public string EntryIdOfLastOutlookEmailFolderRead
        {
            get { return this.entryIdOfLastOutlookEmailFolderRead; }
            set { this.entryIdOfLastOutlookEmailFolderRead = value; }
        }

        public string EntryIdOfLastOutlookEmailRead
        {
            get { return this.entryIdOfLastOutlookEmailRead; }
            set { this.entryIdOfLastOutlookEmailRead = value; }
        }

        public int IndexOfLastOutlookEmailRead
        {
            get { return this.indexOfLastOutlookEmailRead; }
            set { this.indexOfLastOutlookEmailRead = value; }
        }
        
        public bool UseTestFileScanSubDirectory
        {
            get { return this.useTestFileScanSubDirectory; }
        }

        public ICollection<string> MonitoredFileDirectories
        {
            get { return this.monitoredFileDirectories; }
            set { this.monitoredFileDirectories = value; }
        }

        /// <summary>
        /// Holds text naming the caller that claimed the settings temp file, or empty when nobody
        /// has. SaveDatabaseSettings claims it only when it is empty and clears only its own claim,
        /// and the text is added to traced exceptions.
        /// </summary>
        private volatile string dbSettingsTmpFileUser = string.Empty;

        
        public bool ImportingItems
        {
            get { return this.importingItems; }
            set { this.importingItems = value; }
        }

        public bool ItemsWereAdded { get; set; }

        public bool ShutdownAppEarly
        {
            get { return this.shutdownAppEarly; }
            set { this.shutdownAppEarly = value; }
        }

        /// <summary>
        /// Zero means no thread is writing. WaitWhileThreadWritingData compares this with the
        /// current managed thread id, so the writing thread does not wait on itself.
        /// </summary>
        public int ThreadWritingDataID
        {
            get { return this.threadWritingDataID; }
            set { this.threadWritingDataID = value; }
        }

        public DorneRix.Ralvotro.CommonTypes.Settings.SettingsCore CoreSettings
        {
            get { return this.coreSettings; }
            set { this.coreSettings = value; }
        }

        public string SyncDir { get; set; }

        /// <summary>
        /// The host supplies these callbacks. FinalizeApplicationShutdown throws when the
        /// save-state callback is missing, and also when the block or unblock callback is missing
        /// and busyOpOpened is false.
        /// </summary>
        public StartAppBusyWithOperationBlockingDelegate StartAppBusyWithOperationBlockingCallback { get; set; }
        public StopAppBusyWithOperationBlockingDelegate StopAppBusyWithOperationBockingCallback { get; set; }
        public Action SaveHostStateCallback { get; set; }
        public SendUIMessageToUserFromEngineDelegate SendUIMessageToUserCallback { get; set; }
        public SendUIFileDirChangeLogEvent SendUIFileDirChangeLogEventCallback { get; set; }
        public CreateShortcutDelegate CreateShortCutCallback { get; set; }
        public SetActiveDatabaseNameDelegate SetActiveDatabaseNameCallback { get; set; }
        public Action ClearWCFServiceProcessingQueuesCallback { get; set; }
        public Action AlertKeywordsChangedCallback { get; set; }
        /// <summary>
        /// SaveDatabase invokes this after a save once the manager is finalized, so the UI can exit
        /// after a save that was still running.
        /// </summary>
        public Action ExitAppNowSignalUICallback { get; set; }
             
        /// <summary>
        /// The capacity of 100 is only an initial size; the queue grows as items are added.
        /// </summary>
        private System.Collections.Generic.Queue<KeywordRepairItem> keywordRepairItemQueue = new System.Collections.Generic.Queue<KeywordRepairItem>(100);
       
        
        /// <summary>
        /// SaveDatabase sets this to true for the duration of the save and resets it in its finally
        /// block. FinalizeApplicationShutdown does not start a save while it is true.
        /// </summary>
        public bool UsingDbFiles  // true when data is being serialized from memory
        {
            get { return this.usingDbFiles; }
            set { this.usingDbFiles = value; }
        }
        
        public bool UseSerializedFiles {
            get {
                return useSerializedFiles;
            }
        }
        
       
        /// <summary>
        /// Private, so the only way to reach it is through Instance. It builds the core settings
        /// and default settings list, requires the data and config directory paths, loads the
        /// optional language reference file, derives the data file base names and creates the data
        /// directory if needed.
        /// </summary>
        private DataManager()
        {
            // Three true entries that are passed to SettingsCore as its filter index flags.
            List<bool> filterIndexBools = new List<bool>();
            filterIndexBools.Add(true);
            filterIndexBools.Add(true);
            filterIndexBools.Add(true);
            
            // SaveDatabaseSettings is passed as a method group, so the settings object can trigger
            // a write of the database settings file.
            this.coreSettings = new Ralvotro.CommonTypes.Settings.SettingsCore(filterIndexBools, this.SaveDatabaseSettings);

            InitializeDefaultDbSettingsList();

            // An empty data or config directory path is traced and then thrown, which stops
            // construction. Instance is then left null, so the next access tries again.
            if (string.IsNullOrEmpty(GlobalsAkin.AkinDataDirectoryPath))
            {
                Exception ex = new Exception("GlobalsAkin.AkinDataDirectoryPath cannot be null or empty! DataManager load has stopped!");

                Ralvotro.CommonTypes.FileOperationsCommon.TraceException(ex, MethodBase.GetCurrentMethod().Name, null, true, GlobalsAkin.ProductVersion);

                throw ex;
            }

            if (string.IsNullOrEmpty(GlobalsAkin.AkinConfigDirectoryPath))
            {
                Exception ex = new Exception("GlobalsAkin.AkinConfigDirectoryPath cannot be null or empty! DataManager load has stopped!");

                Ralvotro.CommonTypes.FileOperationsCommon.TraceException(ex, MethodBase.GetCurrentMethod().Name, null, true, GlobalsAkin.ProductVersion);

                throw ex;
            }

            // The language file is looked for beside the executing assembly, not in the data
            // directory.
            string langRefFile = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\WordRelationsEnglish.akn";

            // If the file is missing, no error is raised and GlobalsAkin.LangRefEnglish is left as
            // it was.
            if (File.Exists(langRefFile))
            {
                FileStream langRefFileStream = null;
                
                // The file is opened read-only with FileShare.Read, so other readers can open it
                // at the same time; the stream is closed once the reference object has been built
                // from it.
                langRefFileStream = new FileStream(langRefFile, FileMode.Open, FileAccess.Read, FileShare.Read);

                try
                {
                    GlobalsAkin.LangRefEnglish = new LanguageReferenceEnglish(langRefFileStream);
                }
                finally
                {
                    langRefFileStream.Close();
                }

                // A user reference set is merged into the English set only when one has already
                // been loaded.
                if (GlobalsAkin.LangRefUser != null)
                {
                    GlobalsAkin.LangRefEnglish.MergeDomainReferenceSets(
                        new List<WordDomainReferenceSet>()
                        {
                                GlobalsAkin.LangRefUser
                        },
                        false);
                }
            }

            // Environment.GetEnvironmentVariable returns null when the variable is not set (Mono),
            // and then the root of the user's profile path stands for the system drive.
            this.systemDrive = Environment.GetEnvironmentVariable(DataManager.SettingKeySystemDrive) ?? Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));
            
           
            // These are base names without extensions. For example, a data directory D:\Data and a
            // database name User give D:\Data\UserObj, which SaveDatabase writes as UserObj.tmp
            // and then moves to UserObj.dat.
            this.infoObjectsFileName = GlobalsAkin.AkinDataDirectoryPath + @"\" + GlobalsAkin.DefaultUserDatabaseName + "Obj";
            this.relationsFileName = GlobalsAkin.AkinDataDirectoryPath + @"\" + GlobalsAkin.DefaultUserDatabaseName + "Rel";

            // A failure to create the directory is traced and rethrown, so no instance is created
            // without a data directory.
            if (!Directory.Exists(GlobalsAkin.AkinDataDirectoryPath))
            {
                try
                {
                    Directory.CreateDirectory(GlobalsAkin.AkinDataDirectoryPath);
                }
                catch (Exception ex)
                {
                    Ralvotro.CommonTypes.FileOperationsCommon.TraceException(ex, MethodBase.GetCurrentMethod().Name, @"GlobalsAkin.AkinDataDirectoryPath=" + GlobalsAkin.AkinDataDirectoryPath, true, GlobalsAkin.ProductVersion);

                    throw ex;
                }
            }
        }

        
        /// <summary>
        /// Set by FinalizeApplicationShutdown once its writes are done. SaveDatabase reads it after
        /// saving to decide whether to signal the UI to exit.
        /// </summary>
        private volatile bool finalized = false;
        
        public bool Finalized
        {
            get
            {
                return this.finalized;
            }
            set
            {
                this.finalized = value;
            }
        }
        
        /// <summary>
        /// The timer is stopped first so a new Elapsed event cannot start while this handler runs,
        /// and it is restarted at the end. Each tick therefore begins 30 seconds after the previous
        /// handler finished.
        /// </summary>
        private void keywordRepairTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            this.keywordRepairTimer.Stop();

            // The flag is cleared before the repair runs, so a request raised during the repair
            // stays set for the next tick.
            if (this.keywordAutoRepairNeeded)
            {
                this.keywordAutoRepairNeeded = false;
                this.AttemptKeyWordAutoRepair(false);
            }

            try
            {
                // The values these lookups return are discarded; the calls only read the
                // dictionaries.
                if (this.dataRefsByIdDict != null && this.dataRefsByIdDict.Count > 0)
                {
                    DataReference testDataRef = null;

                    this.dataRefsByIdDict.TryGetValue(100, out testDataRef);

                    if (testDataRef != null)
                    {
                        this.dataRefsByNameOrPathDict.TryGetValue(new AkinString("Websites"), out testDataRef);
                    }

                    if (this.relationsByParentContextIdDeserializedDict != null && this.relationsByParentContextIdDeserializedDict.Count > 0)
                    {
                        ICollection<DeserializedRelation> testRelations = null;

                        this.relationsByParentContextIdDeserializedDict.TryGetValue(100, out testRelations);
                    }

                    if (this.relationsByParentContextIdDict != null && this.relationsByParentContextIdDict.Count > 0)
                    {
                        ICollection<Relation> testRelations = null;
                        this.relationsByParentContextIdDict.TryGetValue(100, out testRelations);
                    }
                }

                SearchIndexManager.KeepIndexesAlive();
            }
            catch { }

            this.keywordRepairTimer.Start();
        }
        
        
        /// <summary>
        /// There are two lookups for the same DataReference objects, one by AkinString name or path
        /// and one by numeric id.
        /// </summary>
        private Dictionary<AkinString, DataReference> dataRefsByNameOrPathDict = new Dictionary<AkinString, DataReference>(InitialInfoObjDictSize);
        private Dictionary<uint, DataReference> dataRefsByIdDict = new Dictionary<uint, DataReference>(InitialInfoObjDictSize);
        
        private Dictionary<uint, ICollection<Relation>> relationsByParentContextIdDict = new Dictionary<uint, ICollection<Relation>>(InitialInfoObjDictSize);
        private Dictionary<uint, ICollection<DeserializedRelation>> relationsByParentContextIdDeserializedDict;
        private HashSet<string> populatedParentRelationContextPaths = new HashSet<string>();

        private Dictionary<string, uint> outlookEntryIdDict = new Dictionary<string, uint>(InitialInfoObjDictSize);
                
        private System.Timers.Timer keywordRepairTimer;
        /// <summary>
        /// 30 seconds becomes 30000 milliseconds, the unit System.Timers.Timer uses for its
        /// interval.
        /// </summary>
        private double KeywordRepairTimerInterval = TimeSpan.FromSeconds(30).TotalMilliseconds;

        private volatile uint maxInfoObjectId = 0;
        private volatile uint maxRelationId = 0;
        
        /// <summary>
        /// This is a public field rather than a property so that Interlocked can take it by ref. It
        /// counts readers that are currently requesting data.
        /// </summary>
        public int UsersRequestingData = 0;

               
        private HashSet<uint> deletedContentItems = new HashSet<uint>();

        private List<InfoObjectRalvotro> recentObjects = new List<InfoObjectRalvotro>(50);

        private DeserializedRelation desRelation;

        private volatile int threadWritingDataID = 0;
        
        private List<DatabaseSetting> databaseSettings = new List<DatabaseSetting>();
        
        private volatile bool usingDbFiles = false; //  we are saving db from memory to files
        private volatile bool dataChanged = false;
        private volatile bool databaseSettingsChanged = false;
        private volatile bool savingDatabase = false;
        private volatile bool creatingNewDb = false;

        private volatile bool keywordAutoRepairFileInUse = false;
        private volatile bool keywordAutoRepairRunning = false;
        
        private volatile bool keywordsFileInUse = false;

        /// <summary>
        /// Unlike the flags around it, this field is not volatile; the timer handler reads it and
        /// clears it.
        /// </summary>
        private bool keywordAutoRepairNeeded = false;
        
        private string infoObjectsFileName = null;
        private string relationsFileName = null;

        private List<DatabaseSetting> defaultDbSettings = null;

        private string myDocumentsDir = String.Empty;

        private DorneRix.Ralvotro.CommonTypes.Settings.SettingsCore coreSettings = null;
             
        private bool showAppInTaskBar = false;

        private bool dataSuccessfullyLoadedIntoMemory = false;

        private string systemDrive = string.Empty;

        private string entryIdOfLastOutlookEmailFolderRead;
        private string entryIdOfLastOutlookEmailRead;
        private int indexOfLastOutlookEmailRead = 0;

        private ICollection<string> monitoredFileDirectories = new List<string>(2);

        private bool importingItems = false;
        private bool useTestFileScanSubDirectory = false;
        private bool serverVersionAccepted = false;

        private bool shutdownAppEarly = false;

        private bool initializingBuiltInTopics = false;
        private volatile bool loadingData = false;  // when the app is loading data into memory from files
        private volatile bool deletingData = false;

        private bool dbIndexesCreated = false;

        private int connectionTimeout = 10;
        private string activeDbConnString = string.Empty;
        private string defaultDbConnStr = string.Empty;
        private string activeSqlServerName = string.Empty;
        private string masterConnString = string.Empty;
        private List<ManagedConnection> connectionPool = new List<ManagedConnection>(ConnectionPoolSize);
        
        
        
        private static DataManager instance = null;
        /// <summary>
        /// The instance is created on first access. If the constructor throws, instance stays null
        /// and the next access runs the constructor again.
        /// </summary>
        public static DataManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DataManager();
                }

                return instance;
            }
        }

        /// <summary>
        /// Only items flagged IsEmail are exported; their names are joined with single spaces into
        /// one UTF-8 file in a fixed folder. FileMode.Create overwrites an earlier export, and
        /// nothing is written when the id dictionary is null or empty.
        /// </summary>
        public void ExportAllItemsAsTxtDoc()
        {
            if (this.dataRefsByIdDict != null && this.dataRefsByIdDict.Values.Count > 0)
            {
                StringBuilder sb = new StringBuilder(100000);

                foreach (DataReference dataRef in this.dataRefsByIdDict.Values)
                {
                    if (dataRef.IsEmail)
                    {
                        sb.Append(dataRef.Name + " ");
                    }
                }

                string outputPath = @"C:\AkinItemsOut";

                if (!Directory.Exists(outputPath))
                {
                    Directory.CreateDirectory(outputPath);
                }

                string fileName = "AllAkinItems" + ".txt";

                using (FileStream fs = new FileStream(outputPath + @"\" + fileName, FileMode.Create))
                {
                    using (StreamWriter tw = new StreamWriter(fs, Encoding.UTF8))
                    {
                        tw.Write(sb.ToString());
                        tw.Flush();
                        fs.Flush();

                        tw.Close();
                        fs.Close();
                    }
                }
            }
        }
        
        /// <summary>
        /// Interlocked.Increment keeps concurrent increments from being lost. The call goes through
        /// Instance, which is this same object.
        /// </summary>
        public void IncrementUserDataRequests()
        {
            System.Threading.Interlocked.Increment(ref DataManager.Instance.UsersRequestingData);
        }

        public void DecramentUserDataRequests()
        {
            // The decrement is skipped when the count is already zero.
            int current;
            while ((current = DataManager.instance.UsersRequestingData) > 0)
            {
                if (System.Threading.Interlocked.CompareExchange(ref DataManager.Instance.UsersRequestingData, current - 1, current) == current)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Polls every 0.2 seconds, at most 10 times. If a reader is still counted after about 2
        /// seconds, it removes one request and returns. For example, a count stuck at 1 drops to 0
        /// after the tenth check, so a reader that never decremented cannot hold the caller
        /// indefinitely.
        /// </summary>
        public void WaitWhileUsersGetData()
        {
            int counter = 0;
            int max = 10;

            if (this.UsersRequestingData > 0)
            {
                while (this.UsersRequestingData > 0)
                {
                    if (counter >= max)
                    {
                        this.DecramentUserDataRequests();
                        
                        return;
                    } 
                    
                    counter++;   
                    
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(0.2));
                }
            }
        }

        /// <summary>
        /// Polls every 0.2 seconds, at most 5 times, so it waits at most about 1 second. On timeout
        /// it returns without changing threadWritingDataID, and the caller continues even if
        /// another thread is still writing.
        /// </summary>
        public void WaitWhileThreadWritingData()
        {
            int counter = 0;
            int max = 5;

            if (this.threadWritingDataID > 0)
            {
                while (this.threadWritingDataID > 0 && this.threadWritingDataID != Thread.CurrentThread.ManagedThreadId)
                {
                    if (counter >= max)
                    {
                        return;
                    }

                    counter++;

                    Thread.Sleep(TimeSpan.FromSeconds(0.2));
                }
            }
        }
                              
        /// <summary>
        /// Waits for any running delete before counting. If reading Count throws
        /// InvalidOperationException, it sleeps one second, waits for the delete again and calls
        /// itself until a count is read.
        /// </summary>
        public int GetCountOfUniqueItemsInMemory()
        {
            int count = 0;

            if (this.deletingData)
            {
                this.WaitForDataDeleteToFinish();
            }

            try
            {
                count = this.dataRefsByIdDict.Count;
            }
            catch (InvalidOperationException)
            {
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));

                this.WaitForDataDeleteToFinish();
                
                return GetCountOfUniqueItemsInMemory();
            }

            return count;
        }

        /// <summary>
        /// Iterates a ToList snapshot so DeleteDataReference can remove entries from the dictionary
        /// during the loop. An item is deleted only when both its Relations and its
        /// DeserializedAsSourceRelations are null or empty.
        /// </summary>
        public void RemoveAllDataRefsWithoutRelations()
        {
            foreach (DataReference dataRef in this.dataRefsByIdDict.Values.ToList()) // create backup list clone to safely delete
            {
                if (dataRef.Relations == null || dataRef.Relations.Count == 0)
                {
                    if (dataRef.DeserializedAsSourceRelations == null || dataRef.DeserializedAsSourceRelations.Count == 0)
                    {
                        DeleteDataReference(dataRef);
                    }
                }
            }
        }
                
        public void OptimizeAndClean()
        {
            this.RemoveAllDataRefsWithoutRelations();

            this.OptimizeMemory();
        }

        /// <summary>
        /// The order matters: the dictionaries and search indexes are reset first, then reloaded
        /// from the files, and only then is the in-memory data added back to the search indexes.
        /// </summary>
        public void OptimizeMemory()
        {
            this.InitializeInMemoryDictionaries();

            SearchIndexManager.InitializeSearchIndexes(false, true);

            this.LoadAllInfoObjectsIntoMemory();

            SearchIndexManager.AddInMemoryDataToSearchIndex();
        }

        /// <summary>
        /// When alreadySaved is true, no save is run. When busyOpOpened is true, the caller has
        /// already opened the blocking operation, so neither the start nor the stop callback is
        /// invoked and missing ones are not an error.
        /// </summary>
        public void FinalizeApplicationShutdown(bool alreadySaved, bool busyOpOpened)
        {
            bool lessCompleteShutdown = false;

            if (alreadySaved)
            {
                lessCompleteShutdown = true;
            }

            if (this.StartAppBusyWithOperationBlockingCallback != null && !busyOpOpened)
            {
                this.StartAppBusyWithOperationBlockingCallback.Invoke("Initiating Shutdown", "Shutting down...");
            }
            else if (!busyOpOpened)
            {
                throw new Exception("StartAppBusyWithOperationBlockingCallback cannot be null. The engine must be able to notify the host to block during finalization.");
            }
            
            // Any scan that is not idle is interrupted, and the one-second sleep gives it time to
            // stop before the host state and data are written.
            if (ScanManager.Instance.ScanStatus.StatusType != ScanStatusTypes.Idle)
            {
                ScanManager.Instance.InterruptScan();

                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));
            }
                           
            if (this.SaveHostStateCallback != null)
            {
                this.SaveHostStateCallback.Invoke();
            }
            else
            {
                throw new Exception("SaveHostStateCallback cannot be null. The engine must be able to notify the host to save its state during finalization.");
            }

            // If another thread is saving, this spins until savingDatabase turns false, which it
            // sees because the field is volatile. It then skips its own save, since that save has
            // just written the data.
            if (this.savingDatabase)
            {
                lessCompleteShutdown = true;

                do
                {
                }
                while (this.savingDatabase);
            }

            // A save runs here only if no caller reported one done, no save was waited on, and no
            // file save is marked in progress.
            if (!lessCompleteShutdown && !this.UsingDbFiles && !this.savingDatabase)
            {
                this.SaveDatabase();
            }

            // The email scan position and keywords are written whether or not a save ran above.
            this.WriteLastEmailScanInfo();

            this.SerializeKeyWords();
                        
            // Set only after all writes are done; a SaveDatabase that reads it afterwards signals
            // the UI to exit.
            this.finalized = true;

            if (this.StopAppBusyWithOperationBockingCallback != null && !busyOpOpened)
            {
                this.StopAppBusyWithOperationBockingCallback.Invoke();
            }
            else if (!busyOpOpened)
            {
                throw new Exception("StopAppBusyWithOperationBockingCallback cannot be null. The engine must be able to notify the host to unblock during finalization.");
            }
        }

        /// <summary>
        /// Removes the .tmp and .dat files for both items and relations. The settings file and the
        /// search indexes are not touched.
        /// </summary>
        public void DeleteDatabaseFiles()
        {
            if (File.Exists(this.infoObjectsFileName + ".tmp"))
            {
                File.Delete(this.infoObjectsFileName + ".tmp");
            }

            if (File.Exists(this.infoObjectsFileName + ".dat"))
            {
                File.Delete(this.infoObjectsFileName + ".dat");
            }

            if (File.Exists(this.relationsFileName + ".tmp"))
            {
                File.Delete(this.relationsFileName + ".tmp");
            }

            if (File.Exists(this.relationsFileName + ".dat"))
            {
                File.Delete(this.relationsFileName + ".dat");
            }
        }

        private readonly object savingDatabaseLock = new object();

        private bool TryBeginSavingDatabase()
        {
            lock (this.savingDatabaseLock)
            {
                if (this.savingDatabase)
                {
                    return false;
                }

                this.savingDatabase = true;
                return true;
            }
        }

        /// <summary>
        /// Saves the database values
        /// </summary>
        /// <returns>Returns the amount of time it took to save</returns>
        public string SaveDatabase()
        {
            string timeString = null;

            bool resumeTask = false;
            long ticksStart = 0;


            // Re-entry guard: a second caller while a save runs skips all the writes and gets a
            // null time string, but still flushes the trace and checks for shutdown.
            if (this.TryBeginSavingDatabase())
            {
                FileStream fileStream = null;

                try
                {
                    this.savingDatabase = true;
                     
                    // One timestamp is passed to the item, relation and search index writers, so
                    // all three files carry the same status stamp.
                    string dbStatus = DateTime.Now.ToString();

                    // Only an itemizing scan is paused. The one-second sleep lets it settle, and
                    // resumeTask tells the finally block to resume it.
                    if (ScanManager.Instance.ScanStatus.StatusType == ScanStatusTypes.Itemizing)
                    {
                        ScanManager.Instance.PauseProcessing();

                        resumeTask = true;

                        System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));
                    }

                    
                    ticksStart = DateTime.Now.Ticks;

                    // Settings are written before UsingDbFiles is set and before any data file,
                    // and they are written even if the data files below fail.
                    this.SaveDatabaseSettings();
                       
                    // lets all the routines which normally shortcut file writes update InfoObjects and Consolidated Files
                    this.UsingDbFiles = true;
                    
                    // Waits for any running delete so the serialized files do not capture a partly
                    // deleted state.
                    if(this.deletingData)
                    {
                        this.WaitForDataDeleteToFinish();
                    }

                    // The .dat file is replaced only after the .tmp stream has been fully written
                    // and closed, so a failure while serializing leaves the previous .dat in
                    // place. File.Move does not overwrite, which is why the old .dat is deleted
                    // first.
                    fileStream = new FileStream(this.infoObjectsFileName + ".tmp", FileMode.Create, FileAccess.Write);
                    this.SerializeInfoObjects(fileStream, dbStatus);
                    fileStream.Flush();
                    fileStream.Close();

                    if (File.Exists(this.infoObjectsFileName + ".dat"))
                    {
                        File.Delete(this.infoObjectsFileName + ".dat");
                    }

                    File.Move(this.infoObjectsFileName + ".tmp", this.infoObjectsFileName + ".dat");

                    // Uses the same temp-then-move steps for relations; if the item step threw,
                    // this step is not reached.
                    fileStream = new FileStream(this.relationsFileName + ".tmp", FileMode.Create, FileAccess.Write);
                    this.SerializeRelations(fileStream, dbStatus);
                    fileStream.Flush();
                    fileStream.Close();

                    if (File.Exists(this.relationsFileName + ".dat"))
                    {
                        File.Delete(this.relationsFileName + ".dat");
                    }

                    File.Move(this.relationsFileName + ".tmp", this.relationsFileName + ".dat");

                    SearchIndexManager.SaveSearchIndexes(dbStatus);
                }
                catch (Exception ex)
                {
                    // Closes whichever stream was open when the failure happened. The exception is
                    // traced, not rethrown, so the caller still receives a time string.
                    if (fileStream != null && fileStream.CanWrite)
                    {
                        fileStream.Flush();
                        fileStream.Close();
                    }

                    Ralvotro.CommonTypes.FileOperationsCommon.TraceException(ex, "Trapped in SaveDatabase method", null, true, GlobalsAkin.ProductVersion);
                }
                finally
                {
                    this.savingDatabase = false;
                    
                    this.UsingDbFiles = false;
                    
                    // The elapsed time is measured in ticks of 100 nanoseconds. For example,
                    // 25,000,000 ticks is 2.5 seconds, formatted by TimeFromTicks.
                    long ticksEnd = DateTime.Now.Ticks;
                    long ticksRun = ticksEnd - ticksStart;

                    timeString = TimeTransformsForForms.TimeFromTicks(ticksRun);

                    if (resumeTask)
                    {
                        bool resumed = false;

                        // Resuming is retried every 3 seconds until ScanManager reports success,
                        // so this method returns only after the paused scan is running again.
                        while (!resumed)
                        {
                            resumed = ScanManager.Instance.ResumeProcessing();

                            if (!resumed)
                            {
                                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(3));
                            }
                        }
                    }
                }
            }

            Trace.Flush();

            // if, while saving, the app has been finalized, we shutdown now
            if (this.finalized && this.ExitAppNowSignalUICallback != null)
            {
                // This also runs when the re-entry guard skipped the save, so a shutdown that
                // finalized during another caller's save still reaches the UI.
                this.ExitAppNowSignalUICallback.Invoke();
            }

            return timeString;
        }
        
        /// <summary>
        /// Writes a completion flag as false, a timestamp, a count and then six fields per setting
        /// to DatabaseSettings.tmp. It then rewinds to set the flag to true and renames the file to
        /// DatabaseSettings.akn. A file whose flag is still false shows that the write was cut off.
        /// </summary>
        public void SaveDatabaseSettings()
        {
            FileStream fs = null;
            BinaryWriter writer = null;

            bool thisMethodAllocatedTmpFile = false;

            try
            {
                // The marker is claimed only when it is empty. If another caller holds it, this
                // method still writes the file but leaves that caller's marker in place at the
                // end.
                if (string.IsNullOrEmpty(this.dbSettingsTmpFileUser))
                {
                    this.dbSettingsTmpFileUser = "SaveDatabaseSettings() is using tmp file";
                    thisMethodAllocatedTmpFile = true;
                }

                // "AKN".ToLowerInvariant() gives "akn", so the final file is DatabaseSettings.akn
                // in the data directory, the same name DeserializeDatabaseSettings reads.
                string dbSettingsFileDat = GlobalsAkin.AkinDataDirectoryPath + "\\" + "DatabaseSettings" + "." + "AKN".ToLowerInvariant();
                string dbSettingsFileTmp = GlobalsAkin.AkinDataDirectoryPath + "\\" + "DatabaseSettings" + ".tmp";

                fs = new FileStream(dbSettingsFileTmp, FileMode.Create, FileAccess.Write);
                writer = new BinaryWriter(fs);

                writer.Write(false); // will be set to true at the very end of writing operations
                writer.Write(DateTime.Now.ToString()); // datetime of database status

                // A null settings list is written with a count of 0, so a reader finds an empty
                // list instead of missing data.
                if (this.databaseSettings == null)
                {
                    writer.Write(0);
                }
                else
                {
                    writer.Write(this.databaseSettings.Count);

                    foreach (DatabaseSetting stg in this.databaseSettings)
                    {
                        writer.Write(stg.Key);
                        writer.Write(stg.SecondaryKey);
                        writer.Write(stg.Value);
                        writer.Write(stg.ValueAlias);
                        writer.Write(stg.IsActive);
                        writer.Write(stg.IsPrimary);
                    }
                }

                writer.BaseStream.Position = 0; // return to beginning of file to write status flag

                // BinaryWriter writes a bool as one byte, so this overwrites only the leading flag
                // and leaves the timestamp and records as written.
                writer.Write(true); // parsing status prop write - sets to true indicating it has been fully written to disk

                writer.Flush();
                fs.Flush();
                fs.Close();

                // Cleared as soon as the temporary file is complete, before the rename.
                databaseSettingsChanged = false;

                // File.Move throws when the destination exists, so the old settings file is
                // removed first.
                if (File.Exists(dbSettingsFileDat))
                {
                    File.Delete(dbSettingsFileDat);
                }

                // A failed rename is traced here with the marker text and does not reach the outer
                // catch.
                try
                {
                    File.Move(dbSettingsFileTmp, dbSettingsFileDat);
                }
                catch (Exception moveEx)
                {
                    Ralvotro.CommonTypes.FileOperationsCommon.TraceException(moveEx, "Trapped in SaveDatabaseSettings method when trying to rename temp file. " + this.dbSettingsTmpFileUser, null, true, GlobalsAkin.ProductVersion);

                }

                Trace.Flush();
            }
            catch (Exception ex)
            {
                // The writer is flushed before the stream is closed so buffered bytes reach the
                // stream first. The error is then traced and not rethrown.
                if (writer != null && fs.CanWrite)
                {
                    writer.Flush();
                }

                if (fs != null && fs.CanWrite)
                {
                    fs.Flush();
                    fs.Close();
                }

                Ralvotro.CommonTypes.FileOperationsCommon.TraceException(ex, "Trapped in SaveDatabaseSettings method. " + this.dbSettingsTmpFileUser, null, true, GlobalsAkin.ProductVersion);
            }

            // The marker is released only by the call that claimed it, so a call running inside
            // another claim leaves it set.
            if (thisMethodAllocatedTmpFile)
            {
                this.dbSettingsTmpFileUser = string.Empty;
            }
        }

        /// <summary>
        /// The path is built without an extension because SafeFileDeserializationCheck takes the
        /// base path and the ".akn" extension separately. Default settings are used when the check
        /// rejects the file or when reading it fails.
        /// </summary>
        public void DeserializeDatabaseSettings()
        {
            string databaseSettingsPath = GlobalsAkin.AkinDataDirectoryPath + @"\" + @"DatabaseSettings";

            SafeFileDeserializeCheckResult checkItems = FileOperationsCommon.SafeFileDeserializationCheck(databaseSettingsPath, "." + "AKN".ToLowerInvariant());

            if (checkItems.IsOkToDeserialize)
            {
                bool settingsSucceeded = this.DeserializeDatabaseSettings(databaseSettingsPath + "." + "AKN".ToLowerInvariant());
                
                if (!settingsSucceeded)
                {
                    this.PopulateDbSettingsFromDefault();
                }
                else
                {
                    // ensure all db settings are added
                    this.EnsureAllDbSettingsPresent();
                }
            }
            else
            {
                this.PopulateDbSettingsFromDefault();
            }
        }
    }
}
