// Settings, run-state flags, fixed file names and the information type map shared by every part of
// the product (desktop program, engine, services and the Outlook add-in).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Ralvotro.WCFSharedContracts
{
    /// <summary>
    /// Holds references used throughout the application.
    /// </summary>
    public static class GlobalsAkin
    {
        #region Paths and fixed file names
        /// <summary>
        /// The data directory, Documents\RalvotroData; the program sets it again at start, the add-in uses this value
        /// </summary>
        public static string AkinDataDirectoryPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + @"\RalvotroData";
        /// <summary>
        /// The configuration directory, the data directory
        /// </summary>
        public static string AkinConfigDirectoryPath = AkinDataDirectoryPath;
        public static string PreviewCacheDataFolderName = "PreviewCache";
        public static string PreviewCacheDataFolderPath = string.Empty;
        /// <summary>
        /// The directory of the program's binaries, without a trailing separator
        /// </summary>
        public static string AppDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        public static string MyDocumentsDirectory = string.Empty;
        /// <summary>
        /// The folder that holds every user's profile folder (C:\Users on Windows)
        /// </summary>
        public static string SystemUsersPath = Environment.GetEnvironmentVariable("SystemDrive") + @"\Users";
        /// <summary>
        /// The name of the data folder under the user's Documents folder
        /// </summary>
        public static string UserDataFolderName = "RalvotroData";
        /// <summary>
        /// The extension of the product's own data files
        /// </summary>
        public static string FileExtension = "AKN";
        public static string IndependentDataFileNameNoExt = "ComSettings";
        public static string DefaultUserDatabaseName = "RalvotroDb";
        public static string FileExtensionsIgnoreFileName = "IgnoreFileExtensions.akn";
        public static string KeyWordAutoRepairQueueFileName = "KeyWordRepairQueue.akn";
        public static string KeyWordsSerializedFileName = "KeyWords.akn";
        public static string KeyWordsTransferFileName = "KeyWordsTransfer.akn";
        public static string NickNameFileName = "NickNames.akn";
        public static string StartupErrorLogFileName = "StartupErrorLog.akn";
        /// <summary>
        /// Further extensions shown as text, as ",EXT1,EXT2,"
        /// </summary>
        public static string OtherTextFileExtensions = string.Empty;
        #endregion

        #region Run state and switches
        public static string ProductVersion = "0.0.0.0";
        public static bool TracingEnabled = false;
        public static bool Debug = false;
        public static volatile bool TerminateAllProcessing = false;
        public static volatile bool SystemSleeping = false;
        public static volatile bool IsIdle = false;
        public static bool ExitAllowed = false;
        public static bool RebuildRequired = false;
        public static bool AppWasAutoStarted = false;
        public static bool AppFirstTimeRun = false;
        public static bool AddToStartup = false;
        public static bool Updated = false;
        public static bool SuspendEncapsulation = false;
        public static bool JustUnlocked = false;
        public static bool GrabProxy = false;
        public static bool SyncCommunication = false;
        public static bool IsWindows8 = false;
        public static bool MainAppWindowIsMaximized = false;
        public static bool AutoStartOutlook = false;
        public static bool PreviewWebPages = true;
        public static bool OutlookInstalled = false;
        public static bool OutlookInstallIsGood = false;
        public static bool OutlookAkinAddinInstalled = false;
        public static bool OutlookIs32Bit = false;
        public static string OfficeVersionInstalled = string.Empty;
        /// <summary>
        /// A mouse press held shorter than this many ticks is a fling, longer a drag (0.3 seconds)
        /// </summary>
        public static long FlingDragTicksThreshold = TimeSpan.FromSeconds(0.3).Ticks;
        /// <summary>
        /// Word distance within which content search terms count as near each other
        /// </summary>
        public static byte ProximityContentSearch = 5;
        #endregion

        #region Status code delegates
        public static TransformStringDelegate_K TransformString_K;
        public static InvertStringDelegate_K InvertString_K;
        public static NotifyStatCodeChangeDelegate_K NotifyStatCodeChangeBroadcaster_K;
        #endregion

        #region Language references
        public static WordDomainReferenceSet LangRefUser;
        public static WordDomainReferenceSet LangRefEnglish;
        #endregion

        #region Information types
        public static InformationTypesMap InfoTypesMap;
        public static InformationType None;
        public static InformationType Item;
        public static InformationType TopicOnly;
        public static InformationType Topic;
        public static InformationType Email;
        public static InformationType Event;
        public static InformationType CalendarItem;
        public static InformationType Person;
        public static InformationType Organization;
        public static InformationType Note;
        public static InformationType Task;
        public static InformationType Word;
        public static InformationType Excel;
        public static InformationType PowerPoint;
        public static InformationType Pdf;
        public static InformationType OneNote;
        public static InformationType Evernote;
        public static InformationType Image;
        public static InformationType Video;
        public static InformationType Music;
        public static InformationType Website;

        /// <summary>
        /// Every type that marks an item (all but none, unknown and the topic types)
        /// </summary>
        private static List<InformationType> itemTypes;

        /// <summary>
        /// Builds the information type map. Index 0 is "none" and index 1 "unknown", as
        /// InformationTypesSpecification expects; the named types follow.
        /// </summary>
        static GlobalsAkin()
        {
            InfoTypesMap = new InformationTypesMap();
            int index = 0;
            None = AddInfoType("None", ref index);
            AddInfoType("Unknown", ref index);
            Item = AddInfoType("Item", ref index);
            TopicOnly = AddInfoType("TopicOnly", ref index);
            Topic = AddInfoType("Topic", ref index);
            Email = AddInfoType("Email", ref index);
            Event = AddInfoType("Event", ref index);
            CalendarItem = AddInfoType("CalendarItem", ref index);
            Person = AddInfoType("Person", ref index);
            Organization = AddInfoType("Organization", ref index);
            Note = AddInfoType("Note", ref index);
            Task = AddInfoType("Task", ref index);
            Word = AddInfoType("Word", ref index);
            Excel = AddInfoType("Excel", ref index);
            PowerPoint = AddInfoType("PowerPoint", ref index);
            Pdf = AddInfoType("Pdf", ref index);
            OneNote = AddInfoType("OneNote", ref index);
            Evernote = AddInfoType("Evernote", ref index);
            Image = AddInfoType("Image", ref index);
            Video = AddInfoType("Video", ref index);
            Music = AddInfoType("Music", ref index);
            Website = AddInfoType("Website", ref index);

            itemTypes = new List<InformationType>() { Item, Email, Event, CalendarItem, Person, Organization, Note, Task, Word, Excel,
                                                      PowerPoint, Pdf, OneNote, Evernote, Image, Video, Music, Website };
        }

        private static InformationType AddInfoType(string name, ref int index)
        {
            InformationType infoType = new InformationType(name, index);
            InfoTypesMap.AddType(infoType);
            index++;
            return infoType;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Resets the run-state flags at program start; paths and the version are set by the caller
        /// afterwards.
        /// </summary>
        public static void Initialize()
        {
            TerminateAllProcessing = false;
            SystemSleeping = false;
            IsIdle = false;
            ExitAllowed = false;
        }

        /// <summary>
        /// The information types of a file by its extension (upper case, without the dot, e.g. "DOCX"):
        /// Item and the type of the file. An extension of no known type gives a specification of "none".
        /// </summary>
        public static InformationTypesSpecification GetGeneralItemTypeByExtension(string fileExtension)
        {
            InformationTypesSpecification typesSpec = new InformationTypesSpecification(InfoTypesMap);
            if (string.IsNullOrEmpty(fileExtension))
            {
                return typesSpec;
            }

            InformationType fileType = null;
            // The same extensions that GlobalFormOperations.GetItemTypeByExtension labels Word, Excel,
            // PowerPoint, Pdf, OneNote, Image, Video and Music.
            switch (fileExtension.Trim().TrimStart('.').ToUpperInvariant())
            {
                case "DOCX": case "DOC": case "DOT": case "DOTX":
                    fileType = Word;
                    break;
                case "XLSX": case "XLS":
                    fileType = Excel;
                    break;
                case "PPTX": case "PPS": case "PPT":
                    fileType = PowerPoint;
                    break;
                case "PDF":
                    fileType = Pdf;
                    break;
                case "ONE":
                    fileType = OneNote;
                    break;
                case "BMP": case "JPG": case "JPEG": case "JPE": case "JFIF": case "GIF": case "TIFF": case "PNG": case "TNG": case "DDS":
                    fileType = Image;
                    break;
                case "MP4": case "AVI": case "MOV":
                    fileType = Video;
                    break;
                case "WAV": case "MP3": case "M4A":
                    fileType = Music;
                    break;
                case "URL":
                    fileType = Website;
                    break;
            }

            if (fileType != null)
            {
                typesSpec.SetType(Item);
                typesSpec.SetType(fileType);
            }

            return typesSpec;
        }

        /// <summary>
        /// True when the specification holds any item type (anything but none, unknown and the topic types)
        /// </summary>
        public static bool TypeSpecificationIncludesItems(InformationTypesSpecification typesSpec)
        {
            if (typesSpec == null)
            {
                return false;
            }

            foreach (InformationType itemType in itemTypes)
            {
                if (typesSpec.GetIsType(itemType))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The special folder's path; where it has none (Mono has no Program Files or Favorites folder), the folder of
        /// the given name in the user profile stands in.
        /// </summary>
        public static string GetFolderPathOrProfileFolder(Environment.SpecialFolder folder, string profileFolderName)
        {
            string path = Environment.GetFolderPath(folder);
            return path.Length > 0 ? path : Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + @"\" + profileFolderName;
        }

        /// <summary>
        /// The Evernote program directory (the one holding ENScript.exe), or an empty string when
        /// Evernote is not installed.
        /// </summary>
        public static string GetEverNoteENScriptDirPath()
        {
            List<string> programDirs = new List<string>()
            {
                Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
                GetFolderPathOrProfileFolder(Environment.SpecialFolder.ProgramFiles, "Program Files")
            };

            foreach (string programDir in programDirs)
            {
                if (!string.IsNullOrEmpty(programDir))
                {
                    string evernoteDir = programDir + @"\Evernote\Evernote";
                    if (Directory.Exists(evernoteDir))
                    {
                        return evernoteDir;
                    }
                }
            }

            return string.Empty;
        }
        #endregion
    }
}
