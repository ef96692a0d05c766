/*
 * Windows file helpers: long-path access through kernel32 calls using the \\?\ and \\?\UNC\
 * prefixes, recursive directory sizing, recovery of persisted data files stored as a main file
 * plus a sibling .tmp copy, tab-separated trace logging, and text extraction from DOCX, RTF,
 * filter-readable and plain-text files. The long-path pieces build on each other: GetDirSize and
 * GetLongPathExists walk the tree with the lazy FindFirstFile/FindNextFile enumerators, and
 * GetFileOrDirectoryInfo combines GetFileInfoLongPath with GetDirSize. A persisted data file
 * starts with a Boolean flag and a timestamp string. CheckDataFileSavedSuccessfully reads these,
 * and SafeFileDeserializationCheck uses them to decide which copy survives.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32.SafeHandles;

using Microsoft.WindowsAPICodePack;
using Microsoft.WindowsAPICodePack.Shell;
using Microsoft.WindowsAPICodePack.Shell.PropertySystem;
using DocumentFormat.OpenXml.Packaging;
using DorneRix.Akin.CommonTypes;
using System.Text.RegularExpressions;
using System.Threading;

namespace DorneRix.Akin.CommonWindowsOperations
{
    /// <summary>
    /// Converts raw RTF file text into plain text. GetTextFromFileComplex calls it for .rtf files
    /// and throws if it is null.
    /// </summary>
    public delegate string ExtractTextFromRtfDelegate(string xmlDoc);

    public static class FileOperationsCommon
    {
        /// <summary>
        /// Paths at or above this length go to the segment-by-segment lookups in GetPathExistsInfo
        /// and GetFileDirPathExists; shorter paths use the plain File, Directory and Info classes.
        /// </summary>
        private const int MaxFilePathLength = 260; //Max 260 on most OSes

        /// <summary>
        /// Shared encoder used when reading plain-text source files; the StreamReader that uses it
        /// still honours a byte order mark if the file has one.
        /// </summary>
        public static UTF8Encoding EncoderUTF8 = new UTF8Encoding();


        /// <summary>
        /// For a directory, the size from the attribute call is replaced by the recursive total of
        /// its files. When the attributes can't be read the result is null and no size walk
        /// happens.
        /// </summary>
        public static FileInfoAkin GetFileOrDirectoryInfo(string itemPath, bool isFile)
        {
            var fi = GetFileInfoLongPath(itemPath);
            if (fi != null && !isFile) fi.Size = GetDirSize(itemPath);
            return fi;
        }



        /// <summary>
        /// Reads camera maker and model through the Windows Shell property system and joins them
        /// upper-cased with one space. For example, maker 'abc' and model 'x1' give 'ABC X1'. A
        /// missing property becomes an empty part, so a file with neither gives a single space.
        /// </summary>
        public static string GetBasicImageMetadataAsString(string filePath)
        {
            using (var shellFile = ShellObject.FromParsingName(filePath))
            {
                var metadataManufacturerProperty = shellFile.Properties.GetProperty(SystemProperties.System.Photo.CameraManufacturer);


                var metaDataManufacturerValue = GetMetadataValue(metadataManufacturerProperty);

                var metaDataTypeNameValue = GetMetadataValue(shellFile.Properties.GetProperty(SystemProperties.System.Photo.CameraModel));

                return metaDataManufacturerValue.ToUpperInvariant() + " " + metaDataTypeNameValue.ToUpperInvariant();
            }
        }

        /// <summary>
        /// Turns a missing property or a null value into an empty string, so the caller can call
        /// ToUpperInvariant without a null check.
        /// </summary>
        private static string GetMetadataValue(IShellProperty value)
        {
            return (value != null && value.ValueAsObject != null) ? value.ValueAsObject.ToString() : string.Empty;
        }

        /// <summary>
        /// Returns -1 when the directory does not exist, otherwise the recursive byte total.
        /// Callers must tell -1 apart from a real 0 for an empty directory.
        /// </summary>
        public static long GetDirSizeInfo(string path)
        {

            var pathExists = GetFileDirPathExists(path, false);

            if (!pathExists) return -1;

            return GetDirSize(path);

        }

        /// <summary>
        /// Adds the size of every file, read through GetFileAttributesEx, then recurses into each
        /// subdirectory, so the result covers the whole tree. A file whose attributes can't be read
        /// counts as 0. Both enumerators are lazy, and a folder that can't be listed yields no
        /// entries and so adds nothing.
        /// </summary>
        public static long GetDirSize(string dirPath)
        {
            long dirSize = 0;
            var fileEntries = GetDirFilesLongPath(dirPath);
            if (fileEntries != null)
                foreach (var fileEntry in fileEntries)
                {
                    var fileNameLength = GetFileSizeLongPath(fileEntry.Key);
                    dirSize += fileNameLength;
                }

            var subDirEntries = GetSubDirsLongPath(dirPath);
            if (subDirEntries == null)
            {
                return dirSize;

            }
            foreach (var subDirEntry in subDirEntries)
            {
                dirSize += GetDirSize(subDirEntry.Key);
            }

            return dirSize;
        }


        /// <summary>
        /// Scans backwards and stops at the last backslash, so only the final segment is tested for
        /// a dot. 'C:\a.b\c' gives false, 'C:\a\c.txt' gives true, and a dotted folder such as
        /// 'C:\x\v1.2' also gives true. Forward slashes are not treated as separators.
        /// </summary>
        public static bool GetPathLooksLikeFileLongPath(string path)
        {
            var containsExtension = false;
            if (!string.IsNullOrEmpty(path))
            {
                var curCharStr = string.Empty;
                for (var i = path.Length - 1; i >= 0; i--)
                {
                    curCharStr = path.Substring(i, 1);

                    if (curCharStr == @"\")
                    {
                        break;
                    }
                    if (curCharStr == ".")
                    {
                        return true;
                    }
                }
            }
            return containsExtension;
        }

        /// <summary>
        /// Returns everything before the last backslash. 'C:\a\b.txt' gives 'C:\a' and 'C:\a' gives
        /// 'C:'. Null, an empty string, or a path with no backslash gives an empty string.
        /// </summary>
        public static string GetParentDirFromPathLongPath(string path)
        {
            var result = string.Empty;
            if (!string.IsNullOrEmpty(path))
            {
                var curCharStr = string.Empty;
                for (var i = path.Length - 1; i >= 0; i--)
                {
                    curCharStr = path.Substring(i, 1);
                    if (curCharStr == @"\")
                    {
                        result = path.Substring(0, i);
                        return result;
                    }
                }
            }
            return result;//Parent not Found
        }

        /// <summary>
        /// Rewrites the file line by line into a sibling .tmp file, then deletes the original and
        /// moves the temp file into its place. Replacements run in collection order on each line,
        /// so earlier results feed later ones: the pairs (a→b),(b→c) turn 'a' into 'c'. Output is
        /// UTF-8 and line ends become Environment.NewLine. Any exception is traced and swallowed,
        /// so the caller gets no failure signal.
        /// </summary>
        public static void ReplaceTextInTextFile(string filePath, ICollection<KeyValuePair<string, string>> textReplacements)
        {
            try
            {
                if (textReplacements != null && textReplacements.Count > 0 && File.Exists(filePath))
                {
                    var oldliExtension = (new FileInfo(filePath)).Extension;
                    // ChangeExtension swaps the existing extension, so 'notes.txt' is staged as
                    // 'notes.tmp' in the same folder.
                    var tmpFilePath = Path.ChangeExtension(filePath, ".tmp");
                    using (var originalDs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                    using (var tmpDs = new FileStream(tmpFilePath, FileMode.Create, FileAccess.Write))
                    {
                        var dataReader = new StreamReader(originalDs, Encoding.UTF8, false, 4096);
                        var dataWriter = new StreamWriter(tmpDs, Encoding.UTF8, 4096);

                        string textLine = null;
                        while (!dataReader.EndOfStream)
                        {
                            textLine = dataReader.ReadLine();
                            // Empty lines skip the replacements but are still written, so the line
                            // count is preserved.
                            if (!string.IsNullOrEmpty(textLine))
                            {
                                foreach (var replacement in textReplacements)
                                {
                                    textLine = textLine.Replace(replacement.Key, replacement.Value);

                                }
                            }
                            dataWriter.WriteLine(textLine);
                        }
                        dataWriter.Flush();
                        tmpDs.Flush();
                        dataWriter.Close();
                        tmpDs.Close();

                        dataReader.Close();

                        originalDs.Close();
                    }

                    // File.Move needs the target name to be free, so the original is deleted
                    // first; both streams are already closed by the using block at this point.
                    File.Delete(filePath);
                    File.Move(tmpFilePath, filePath);
                }
            }
            catch (Exception ex)
            {
                const bool flushNow = true;
                TraceException(ex, MethodBase.GetCurrentMethod().Name, null, flushNow, "All");
            }
        }

        /// <summary>
        /// Writes one tab-separated trace line: local timestamp, 'Version:' plus productVersion,
        /// friendly message, context, exception message and stack trace. Empty fields still emit
        /// their tab, so the column count stays fixed. In the last two fields, CRLF and CR become
        /// spaces and tabs become three spaces, which keeps each entry on one line and its columns
        /// intact. ex must not be null, because ex.Message is read.
        /// </summary>
        public static void TraceException(Exception ex, string contextInfo, string friendlyMessage, bool flushNow, string productVersion)
        {
            var message = DateTime.Now.ToString();
            message = message + "\tVersion:" + productVersion;
            message += "\t";
            if (!string.IsNullOrEmpty(friendlyMessage))
            {
                message += friendlyMessage;
            }
            message += "\t";
            if (!string.IsNullOrEmpty(contextInfo))
            {
                message += contextInfo;
            }
            message += "\t";
            if (!string.IsNullOrEmpty(ex.Message))
            {
                message += ex.Message.Replace("\r\n", " ").Replace("\r", " ").Replace("\t", "   ");
            }
            message += "\t";
            if (ex.StackTrace != null)
            {
                message += ex.StackTrace.ToString().Replace("\r\n", " ").Replace("\r", " ").Replace("\t", "   ");
            }

            Trace.WriteLine(message);
            if (flushNow)
            {
                Trace.Flush();
            }
        }

        /// <summary>
        /// The timestamp is formatted by string concatenation, so it follows the current culture,
        /// followed by a tab and the message.
        /// </summary>
        public static void TraceOperation(DateTime timeStamp, string opMessage, bool flushNow)
        {
            Trace.WriteLine(timeStamp + "\t" + opMessage);
            if (flushNow)
                Trace.Flush();
        }


        /// <summary>
        /// Finds the folder by removing '\' plus nameOfFile from filePath and creates it if
        /// missing. For example, 'C:\out\a.bin' with 'a.bin' gives 'C:\out'. It then copies
        /// streamToWrite from its current position into a new or truncated file. The source stream
        /// is left open for the caller.
        /// </summary>
        public static void WriteStreamToFile(Stream streamToWrite, string filePath, string nameOfFile)
        {
            //Check and create virtual dir if needed
            var outputDiName = filePath.Replace(@"\" + nameOfFile, String.Empty);
            if (!Directory.Exists(outputDiName)) Directory.CreateDirectory(outputDiName);

            using (var outputStream = File.Create(filePath))
            {
                streamToWrite.CopyTo(outputStream);
                outputStream.Close();
            }

        }


        //Client OK
        public static string GetTextFromFileSimple(string filePath)
        {
            // Reads the whole file with StreamReader's default UTF-8 decoding and byte-order-mark
            // detection.
            string result = null;
            var fileStream = File.OpenRead(filePath);
            var streamReader = new StreamReader(fileStream);
            result = streamReader.ReadToEnd();
            streamReader.Close();
            fileStream.Close();

            return result;
        }


        //Client OK
        public static string TryGetUrlFromUrlFileContents(string filePath)
        {
            // A .url shortcut is INI-style text. 'BASEURL=' is searched first because 'URL=' also
            // occurs inside it; only when it is absent is 'URL=' used. A missing key, or a value
            // with no carriage return after it, gives an empty string.
            var fileContents = GetTextFromFileSimple(filePath);
            //FileContents as of 12/2010
            //[InternetShortcut]
            //URL=http://www.cnn.com/
            //Modified=20F06BA06D07BD014D

            var result = string.Empty;
            var indexOfUrlPrefix = "BASEURL=";
            var indexOfUrl = fileContents.IndexOf(indexOfUrlPrefix);
            if (indexOfUrl < 0)
            {
                indexOfUrlPrefix = "URL=";
                indexOfUrl = fileContents.IndexOf(indexOfUrlPrefix);
            }
            if (indexOfUrl > -1)
            {
                var returnCharIndex = fileContents.IndexOf("\r", indexOfUrl);
                var startIndexOfURL = indexOfUrl + indexOfUrlPrefix.Length;
                if (returnCharIndex > -1)
                {
                    result = fileContents.Substring(startIndexOfURL, returnCharIndex - startIndexOfURL);
                }
            }
            return result;
        }

        #region Safe File Deserialize
        /// <summary>
        /// Decides whether the main data file (path plus extension) may be deserialized,
        /// reconciling it with a sibling .tmp copy. Each copy is judged by
        /// CheckDataFileSavedSuccessfully: its leading flag must be true, and a read that throws
        /// counts as bad. Files are renamed or deleted as a side effect. IsOkToDeserialize is true
        /// only when a usable main file remains at the end.
        /// </summary>
        public static SafeFileDeserializeCheckResult SafeFileDeserializationCheck(string filePathWithoutExtension, string fileExtension)
        {
            var result = new SafeFileDeserializeCheckResult();

            var fullFilePath = filePathWithoutExtension + fileExtension;
            var tempFileName = filePathWithoutExtension + ".tmp";
            var safeFileExistsBeforeVerificationNeeded = false;
            string dirFileDate = null;
            string tempFileDate = null;
            // Main file missing: a good .tmp copy is promoted to the main name, a bad or
            // unreadable one is deleted, and with neither file present the result stays not OK.
            if (!File.Exists(fullFilePath))
            {
                //Safe file does not exist, but persist file does, recover
                if (File.Exists(tempFileName))
                {
                    try
                    {
                        //Persist file content is verified
                        var fileIsOk = CheckDataFileSavedSuccessfully(tempFileName, out tempFileDate);
                        if (fileIsOk)
                        {
                            File.Move(tempFileName, fullFilePath);
                            result.IsOkToDeserialize = true;
                            return result;
                        }
                        //Persist file content is corrupt
                        if (File.Exists(tempFileName)) File.Delete(tempFileName);
                        return result;
                    }
                    catch
                    {
                        //Persist file content is corrupt and cannot be read properly, force it out
                        if (File.Exists(tempFileName)) File.Delete(tempFileName);
                        return result;
                    }

                }
                //Dir file does not exist, persist file does not exist
                return result;

            }
            //Safe file exits, proceed further to see if persist also exists and needs to be verified
            safeFileExistsBeforeVerificationNeeded = true;
            //Safe file exits and persist file exists, verificaiton needed, so, dry run detection
            if (File.Exists(tempFileName))
            {
                // Both flags start false, so a check that throws counts as a bad file.
                bool mainFileOk = false;
                bool backupFileOk = false;

                //Use try catch for dirfile -solid version is a 0 bytes file
                try
                {
                    mainFileOk = CheckDataFileSavedSuccessfully(fullFilePath, out dirFileDate);
                }
                catch
                {
                }
                //Need to trap if closed, use try catch - crash consistent version
                try
                {
                    // A .tmp copy whose check throws is deleted at once, before the outcome is
                    // chosen below.
                    backupFileOk = CheckDataFileSavedSuccessfully(tempFileName, out tempFileDate);
                }
                catch
                {
                    if (File.Exists(tempFileName)) File.Delete(tempFileName);
                }

                //Main file ok, Temp file not deserializable = Use main dir file
                if (mainFileOk && !backupFileOk)
                {
                    result.IsOkToDeserialize = true;

                    result.TempFileFoundButCorrupt = true;
                    if (File.Exists(tempFileName)) File.Delete(tempFileName);
                    return result;

                }

                //Error in dir file, not persist file - throw away dirfile, use persis file for recovery
                if (!mainFileOk && backupFileOk)
                {
                    if (safeFileExistsBeforeVerificationNeeded) File.Delete(fullFilePath);
                    File.Move(tempFileName, fullFilePath);
                    result.IsOkToDeserialize = true;

                    return result;
                }


                //Both persist and main files are no good, permanent corrupt data
                if (!mainFileOk && !backupFileOk)
                {
                    //Permanently corrupt persisted file
                    if (File.Exists(fullFilePath)) File.Delete(fullFilePath);

                    if (File.Exists(tempFileName)) File.Delete(tempFileName);
                    return result;
                }

                //Both main and temp files are good, use more recent data
                var dirTime = Convert.ToDateTime(dirFileDate);
                var tempTime = Convert.ToDateTime(tempFileDate);

                if (dirTime.CompareTo(tempTime) >= 0)
                {
                    File.Delete(tempFileName); //Main file is safe, more recent, use it
                    result.IsOkToDeserialize = true;
                    return result;
                }
                //Temp file is more recent, Use temp file, delete main - delete old file before rename
                if (safeFileExistsBeforeVerificationNeeded)
                    File.Delete(fullFilePath);

                File.Move(tempFileName, fullFilePath);

                result.IsOkToDeserialize = true;

                return result;
            }

            //Persisted file does not exist, but main is there -check it out
            if (File.Exists(fullFilePath))
            {
                // Only the main file exists: if it is bad or unreadable it is left in place and
                // the result stays not OK.
                var dirFileOk = false;

                try
                {
                    dirFileOk = CheckDataFileSavedSuccessfully(fullFilePath, out dirFileDate);
                    if (dirFileOk)//Allow deserialization - it is all good so far
                    {
                        result.IsOkToDeserialize = true;
                        return result;
                    }
                }
                catch
                {
                    //File looks corrupt, but recovery is not possible
                }

            }

            return result;
        }
        #endregion

        //Client OK
        public static string GetFileOrDirectoryNameFromLongPath(string path)
        {

            //Resort to manual parsing of input string
            var curDirParts = path.Split('\\');
            // Split always returns at least one element, so this is the last backslash segment. A
            // trailing backslash gives an empty name: 'C:\a\' gives ''.
            if (curDirParts.Length > 0)
            {
                return curDirParts[curDirParts.Length - 1];
            }
            return string.Empty;

        }

        #region Local Persistence Methods
        //To prevent loss of data from unexpected crashes or error states


        public static bool CheckDataFileSavedSuccessfully(string filePath, out string dateTimeStamp)
        {
            // Reads the leading Boolean flag and the length-prefixed string written in
            // BinaryWriter format. The flag is the return value and the string comes back through
            // the out parameter. Any read error, including on a zero-byte or truncated file, is
            // traced and then thrown again, so callers must catch it to treat the file as bad.
            var isBackupDataFileIntact = false;

            FileStream fs = null;
            BinaryReader reader = null;
            dateTimeStamp = string.Empty;
            try
            {
                fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                reader = new BinaryReader(fs);
                isBackupDataFileIntact = reader.ReadBoolean();
                dateTimeStamp = reader.ReadString();
                fs.Close();
            }
            catch (Exception ex)
            {
                const bool flushNow = true;
                TraceException(ex, "Catch in GlobalFileOperations.CheckDataFileSavedSuccessfully", "Error trying to verify data file save", flushNow, string.Empty);
                throw ex; //also rethrow for calling code to handle, will throw exception if backup file is corrupt, normal dir file then used.
            }
            finally
            {
                // Closes the stream on the error path too; on success the earlier Close already
                // ran and a second Close has no effect.
                if (fs != null)
                {

                    fs.Close();
                }
            }

            return isBackupDataFileIntact;
        }

        #endregion

        #region Filesystem

        #region Winows API Ops
        /// <summary>
        /// P/Invoke declarations for the kernel32 calls used by the long-path helpers. Passing them
        /// paths prefixed with '\\?\' lifts the usual 260-character path limit.
        /// </summary>
        private static class Win32Native
        {

            [StructLayout(LayoutKind.Sequential)]
            public class SECURITY_ATTRIBUTES
            {
                public int nLength;
                public IntPtr pSecurityDescriptor;
                public int bInheritHandle;
            }

            [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
            public static extern bool CreateDirectory(string lpPathName, SECURITY_ATTRIBUTES lpSecurityAttributes);

            [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
            public static extern bool DeleteFile(string lpFileName);

            [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
            public static extern bool MoveFile(string lpExistingFileName, string lpNewFileName);

            [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
            public static extern bool CopyFile(string lpExistingFileName, string lpNewFileName, [MarshalAs(UnmanagedType.Bool)] bool bFailIfExists);

            [DllImport("kernel32.dll", EntryPoint = "CreateFile", CharSet = CharSet.Auto, SetLastError = true)]
            public static extern SafeFileHandle CreateFile(string lpFileName, int dwDesiredAccess,
                                                           FileShare dwShareMode, SECURITY_ATTRIBUTES securityAttrs, FileMode dwCreationDisposition,
                                                           int dwFlagsAndAttributes, IntPtr hTemplateFile);

            [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern bool GetFileAttributesEx(string lpFileName, GET_FILEEX_INFO_LEVELS fInfoLevelId, out WIN32_FILE_ATTRIBUTE_DATA fileData);

            public enum GET_FILEEX_INFO_LEVELS
            {
                GetFileExInfoStandard,
                GetFileExMaxInfoLevel
            }

            //Needed for get size of a file
            public struct FILETIME
            {
                public uint dwLowDateTime;
                public uint dwHighDateTime;
            }

            //Needed for Get size of file
            public struct WIN32_FILE_ATTRIBUTE_DATA
            {
                public FileAttributes dwFileAttributes;
                public FILETIME ftCreationTime;
                public FILETIME ftLastAccessTime;
                public FILETIME ftLastWriteTime;
                public uint nFileSizeHigh;
                public uint nFileSizeLow;
            }


            [DllImport("kernel32", CharSet = CharSet.Auto, SetLastError = true)]
            public static extern SafeSearchHandle FindFirstFile(string lpFileName, out WIN32_FIND_DATA lpFindData);

            [DllImport("kernel32", CharSet = CharSet.Auto, SetLastError = true)]
            public static extern bool FindNextFile(SafeSearchHandle hFindFile, out WIN32_FIND_DATA lpFindData);


            // Defining the CloseHandle method
            [DllImport("kernel32", SetLastError = true)]
            public static extern bool FindClose(IntPtr hFindFile);

            public const int MAX_PATH = 1000;
            public const int MAX_ALT_SIZE = 100;

            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
            public struct WIN32_FIND_DATA
            {
                public FileAttributes dwFileAttributes;
                public FILETIME ftCreationTime;
                public FILETIME ftLastAccessTime;
                public FILETIME ftLastWriteTime;
                public uint nFileSizeHigh;
                public uint nFileSizeLow;
                public uint dwReserved0;
                public uint dwReserved1;
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
                public string cFileName;

                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_ALT_SIZE)]
                public string cAlternateFileName;
            }

            /// <summary>
            /// Wraps a FindFirstFile search handle and releases it through FindClose when disposed.
            /// The using blocks in the enumerators therefore close the search even when a caller
            /// stops iterating early.
            /// </summary>
            public class SafeSearchHandle : SafeHandleZeroOrMinusOneIsInvalid
            {
                // Constructor calls base constructor specifying ownership
                // Required to ensure Win32 handle is closed
                public SafeSearchHandle()
                    : base(true)
                {
                }

                //Overriding the standard ReleaseHandle() method which is in the
                //base class SafeHandleZeroOrMinusOneIsInvalid

                override protected bool ReleaseHandle()
                {
                    return FindClose(handle);
                }
            }
        }
        #endregion


        /// <summary>
        /// Adds the long-path prefix: '\\srv\share\d' becomes '\\?\UNC\srv\share\d' and 'C:\d'
        /// becomes '\\?\C:\d'. The prefix turns off path normalization, so the input must be
        /// absolute and use backslashes. The Win32 success flag is returned and nothing is thrown.
        /// </summary>
        public static bool CreateDirectoryLongPath(string newDirPath)
        {
            //Prefix with \\?\ for UNC and \\?\UNC\ for long path
            if (newDirPath.StartsWith(@"\\"))
            {
                newDirPath = @"\\?\UNC\" + newDirPath.Substring(2, newDirPath.Length - 2);
            }
            else
            {
                newDirPath = @"\\?\" + newDirPath;
            }

            // Null security attributes give the new directory the default security descriptor.
            return Win32Native.CreateDirectory(newDirPath, null);
        }

        /// <summary>
        /// Uses the same prefixing as CreateDirectoryLongPath, and returns false rather than
        /// throwing when the file can't be deleted.
        /// </summary>
        public static bool DeleteFileLongPath(string filePath)
        {
            //Prefix with \\?\ for UNC and \\?\UNC\ for long path
            if (filePath.StartsWith(@"\\"))
            {
                filePath = @"\\?\UNC\" + filePath.Substring(2, filePath.Length - 2);
            }
            else
            {
                filePath = @"\\?\" + filePath;
            }


            return Win32Native.DeleteFile(filePath);

        }

        /// <summary>
        /// Both paths get the long-path prefix. bFailIfExists is the inverse of
        /// overWriteExistingFile, so passing false makes the copy fail when the target already
        /// exists.
        /// </summary>
        public static bool CopyFileLongPaths(string srcPath, string trgPath, bool overWriteExistingFile)
        {
            //Prefix with \\?\ for UNC and \\?\UNC\ for long path
            if (srcPath.StartsWith(@"\\"))
            {
                srcPath = @"\\?\UNC\" + srcPath.Substring(2, srcPath.Length - 2);
            }
            else
            {
                srcPath = @"\\?\" + srcPath;
            }

            //Prefix with \\?\ for UNC and \\?\UNC\ for long path
            if (trgPath.StartsWith(@"\\"))
            {
                trgPath = @"\\?\UNC\" + trgPath.Substring(2, trgPath.Length - 2);
            }
            else
            {
                trgPath = @"\\?\" + trgPath;
            }


            return Win32Native.CopyFile(srcPath, trgPath, !overWriteExistingFile);

        }

        /// <summary>
        /// Both paths get the long-path prefix. MoveFile fails and returns false when the target
        /// name already exists.
        /// </summary>
        public static bool MoveFileLongPaths(string srcPath, string trgPath)
        {
            //Prefix with \\?\ for UNC and \\?\UNC\ for long path
            if (srcPath.StartsWith(@"\\"))
            {
                srcPath = @"\\?\UNC\" + srcPath.Substring(2, srcPath.Length - 2);
            }
            else
            {
                srcPath = @"\\?\" + srcPath;
            }

            //Prefix with \\?\ for UNC and \\?\UNC\ for long path
            if (trgPath.StartsWith(@"\\"))
            {
                trgPath = @"\\?\UNC\" + trgPath.Substring(2, trgPath.Length - 2);
            }
            else
            {
                trgPath = @"\\?\" + trgPath;
            }


            return Win32Native.MoveFile(srcPath, trgPath);
        }

        /// <summary>
        /// Acts only when the lookup returns an existing FileInfo; a directory path or a missing
        /// file is ignored without error.
        /// </summary>
        public static void SetFileLastModifiedDate(string filePath, DateTime lastModDate)
        {

            if (!string.IsNullOrEmpty(filePath))
            {
                var fileInfo = GetPathExistsInfo(filePath, true) as FileInfo;

                if (fileInfo != null && fileInfo.Exists)
                {
                    fileInfo.LastWriteTime = lastModDate;
                }
            }

        }

        /// <summary>
        /// Returns an empty array for a null, empty or missing path. Existence is checked with the
        /// segment-walking lookup before the file is opened.
        /// </summary>
        public static byte[] GetAllFileBytes(string filePath)
        {
            var bytes = new byte[0];
            if (!string.IsNullOrEmpty(filePath))
            {
                var fExists = GetLongPathExists(filePath, true);

                if (fExists)
                {
                    // FileShare.ReadWrite lets the read go ahead while another process still has
                    // the file open for writing.
                    var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

                    var fLen = (int)fileStream.Length;
                    bytes = new byte[fLen];
                    fileStream.Read(bytes, 0, fLen);
                    fileStream.Close();

                }
            }
            return bytes;
        }

        /// <summary>
        /// Short paths get a plain FileInfo or DirectoryInfo whether or not the item exists, so
        /// callers must check Exists. Paths of 260 characters or more go through
        /// GetLongPathExistsInfo. Null or empty input gives null.
        /// </summary>
        public static FileSystemInfo GetPathExistsInfo(string path, bool isForFile)
        {
            if (!string.IsNullOrEmpty(path))
            {
                if (path.Length >= MaxFilePathLength)
                {
                    return GetLongPathExistsInfo(path, isForFile);
                }
                if (isForFile)
                {
                    return new FileInfo(path);
                }
                if (!isForFile)
                {
                    return new DirectoryInfo(path);
                }
            }

            return null;
        }

        /// <summary>
        /// Short paths use File.Exists or Directory.Exists according to the requested kind; long
        /// paths are resolved segment by segment by GetLongPathExists.
        /// </summary>
        public static bool GetFileDirPathExists(string path, bool isForFile)
        {
            var pathExists = false;
            if (!string.IsNullOrEmpty(path))
            {
                if (path.Length >= MaxFilePathLength)
                {
                    return GetLongPathExists(path, isForFile);
                }
                if (isForFile && File.Exists(path))
                {
                    return true;
                }
                if (!isForFile && Directory.Exists(path))
                {
                    return true;
                }
            }

            return pathExists;
        }

        /// <summary>
        /// Builds the longest prefix of backslash-separated segments that stays under 260
        /// characters and checks it with DirectoryInfo. It then finds each remaining folder by
        /// listing the current level through the long-path enumerator. For a file, the last segment
        /// is matched against the file names in the final folder. Names are compared with ==, so
        /// case must match exactly.
        /// </summary>
        private static bool GetLongPathExists(string path, bool isForFile)
        {

            var exists = false;
            if (!string.IsNullOrEmpty(path))
            {

                if (path.Length < MaxFilePathLength)
                {
                    if (isForFile)
                    {
                        return File.Exists(path);
                    }
                    return Directory.Exists(path);
                }
                var pathDirs = path.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                // RemoveEmptyEntries drops the two empty leading parts of a UNC path, so '\\' is
                // added back before the server name.
                var curPathBuilder = new StringBuilder((path.StartsWith(@"\\") ? @"\\" : string.Empty) + pathDirs[0]);
                var endIndex = 1;
                for (var i = 1; i < pathDirs.Length; i++)
                {
                    // The +1 counts the backslash to be appended. When the loop stops here,
                    // endIndex is left at the first segment that still has to be found by listing.
                    if (curPathBuilder.Length + pathDirs[i].Length + 1 >= MaxFilePathLength)
                    {
                        break;
                    }
                    curPathBuilder.Append("\\" + pathDirs[i]);
                    endIndex += 1;
                }
                DirectoryInfo curDir = new DirectoryInfo(curPathBuilder.ToString());

                exists = curDir.Exists;
                // When every segment fitted in the prefix and a directory was asked for, the
                // DirectoryInfo check alone gives the answer.
                if (exists && endIndex == pathDirs.Length && !isForFile)
                {
                    return true;
                }
                if (exists)
                {
                    var lastFoundPath = curDir.FullName;
                    var countOfPaths = pathDirs.Length;
                    // The last segment of a file path is the file name, so the folder walk stops
                    // one segment short.
                    if (isForFile)
                        countOfPaths -= 1;

                    while (endIndex < countOfPaths && exists)
                    {
                        exists = false;

                        var subDirESender = GetSubDirsLongPath(lastFoundPath);
                        foreach (var subDir in subDirESender)
                        {
                            if (subDir.Value == pathDirs[endIndex])
                            {
                                lastFoundPath = subDir.Key;
                                exists = true;
                                break;
                            }
                        }
                        // endIndex advances even after a miss, but a miss also clears exists,
                        // which ends the loop.
                        endIndex += 1;

                    }
                    if (isForFile)
                    {
                        if (exists)
                        {
                            exists = false;
                            var dirFilesESender = GetDirFilesLongPath(lastFoundPath);
                            foreach (var fileEntry in dirFilesESender)
                            {

                                //Match filter
                                if (fileEntry.Value == pathDirs[pathDirs.Length - 1])
                                {
                                    exists = true;
                                    break;
                                }
                            }
                        }

                    }
                    return exists;
                }

            }

            return exists;
        }

        /// <summary>
        /// Works like GetLongPathExists but returns an info object. The prefix under 260 characters
        /// is opened as a DirectoryInfo; for a file request, it is tried as a FileInfo when the
        /// prefix itself is the file. The leftover segments are then matched level by level with
        /// GetDirectories and finally GetFiles. fsInfo is updated at each match during the walk and
        /// at the final file match.
        /// </summary>
        private static FileSystemInfo GetLongPathExistsInfo(string path, bool isForFile)
        {
            FileSystemInfo fsInfo = null;
            if (!string.IsNullOrEmpty(path))
            {
                var pathDirs = path.Split('\\');
                // Unlike GetLongPathExists, this split keeps empty parts. A UNC path '\\srv\share'
                // splits into '', '', 'srv', 'share', and the loop rebuilds '\\srv' from them.
                var curPathBuilder = new StringBuilder(pathDirs[0]);

                for (var i = 1; i < pathDirs.Length; i++)
                {
                    if (curPathBuilder.Length + pathDirs[i].Length + 1 >= MaxFilePathLength)
                    {
                        // At the split point, pathDirs is narrowed to the segments not yet in the
                        // prefix, so the walk below starts its index at 0.
                        pathDirs = pathDirs.Skip(i).ToArray();
                        break;
                    }
                    curPathBuilder.Append("\\" + pathDirs[i]);
                }
                DirectoryInfo curDir = new DirectoryInfo(curPathBuilder.ToString());

                var exists = curDir.Exists;
                if (isForFile && !exists)
                {
                    // For a file request, the prefix itself may be the file, when the file name
                    // was the last segment that fitted.
                    var checkAndDisposeFileInfo = new FileInfo(curPathBuilder.ToString());
                    if (checkAndDisposeFileInfo.Exists)
                    {
                        return checkAndDisposeFileInfo; //File path finished exactly at MaxFilePathLength
                    }
                }

                if (exists)
                {
                    var curPathsPos = 0;
                    var countOfPaths = pathDirs.Length;
                    if (isForFile)
                        countOfPaths -= 1;

                    // Each pass lists the subdirectories of curDir and steps into the one whose
                    // name matches the next segment exactly; a miss ends the walk.
                    while (curPathsPos < countOfPaths && exists)
                    {
                        exists = false;
                        foreach (var subDir in curDir.GetDirectories())
                        {
                            if (subDir.Name == pathDirs[curPathsPos])
                            {
                                curDir = subDir;
                                exists = true;
                                fsInfo = subDir;
                                break;
                            }
                        }
                        curPathsPos += 1;
                    }
                    if (isForFile)
                    {
                        if (exists)
                        {
                            exists = false;
                            foreach (var file in curDir.GetFiles())
                            {


                                //Match filter
                                if (file.Name == pathDirs[pathDirs.Length - 1])
                                {
                                    exists = true;
                                    fsInfo = file;
                                    break;
                                }
                            }
                        }
                    }
                }

            }
            return fsInfo;
        }

        /// <summary>
        /// Gets full paths and names of subdirectories, for long paths
        /// </summary>
        /// <param name="dirPath"></param>
        /// <returns></returns>
        public static IEnumerable<KeyValuePair<string, string>> GetSubDirsLongPath(string dirPath)
        {
            // '*' lists every entry; the overload keeps only directories.
            return GetSubDirsLongPath(dirPath, "*");
        }

        /// <summary>
        /// This is a lazy iterator: nothing runs until enumeration starts, and the search handle is
        /// closed when enumeration ends or is abandoned. It yields (full path, name) pairs for each
        /// directory entry except '.' and '..'. An invalid handle, as for a missing or unlistable
        /// folder, yields nothing.
        /// </summary>
        public static IEnumerable<KeyValuePair<string, string>> GetSubDirsLongPath(string dirPath, string searchPattern)
        {

            var path = string.Empty;

            //Prefix with \\?\ for UNC and \\?\UNC\ for long path
            if (dirPath.StartsWith(@"\\"))
            {
                path = @"\\?\UNC\" + dirPath.Substring(2, dirPath.Length - 2);
            }
            else
            {
                path = @"\\?\" + dirPath;
            }

            var pathWithPattern = Path.Combine(path, searchPattern);

            Win32Native.WIN32_FIND_DATA findData;
            using (var handle = Win32Native.FindFirstFile(pathWithPattern, out findData))
            {
                if (handle.IsInvalid)
                    yield break;

                do
                {
                    if (((findData.dwFileAttributes & FileAttributes.Directory) != 0) &&
                        ((findData.cFileName != ".") && (findData.cFileName != "..")))
                    {
                        // The key is built from the caller's unprefixed dirPath, so paths come
                        // back in the same form the caller passed in.
                        yield return new KeyValuePair<string, string>(Path.Combine(dirPath, findData.cFileName), findData.cFileName);
                    }
                }
                while (Win32Native.FindNextFile(handle, out findData));
            }
        }


        /// <summary>
        /// Gets full paths and names of files, for long paths
        /// </summary>
        /// <param name="dirPath"></param>
        /// <returns></returns>
        public static IEnumerable<KeyValuePair<string, string>> GetDirFilesLongPath(string dirPath)
        {
            return GetDirFilesLongPath(dirPath, "*");
        }

        /// <summary>
        /// Same lazy FindFirstFile walk as GetSubDirsLongPath, but it yields only entries without
        /// the Directory attribute, giving (full path, name) pairs for files.
        /// </summary>
        public static IEnumerable<KeyValuePair<string, string>> GetDirFilesLongPath(string dirPath, string searchPattern)
        {

            string path = string.Empty;

            //Prefix with \\?\ for UNC and \\?\UNC\ for long path
            if (dirPath.StartsWith(@"\\"))
            {
                path = @"\\?\UNC\" + dirPath.Substring(2, dirPath.Length - 2);
            }
            else
            {
                path = @"\\?\" + dirPath;
            }

            string pathWithPattern = Path.Combine(path, searchPattern);

            Win32Native.WIN32_FIND_DATA findData;
            using (var handle = Win32Native.FindFirstFile(pathWithPattern, out findData))
            {
                if (handle.IsInvalid)
                    yield break;

                do
                {
                    if (((findData.dwFileAttributes & FileAttributes.Directory) == 0) &&
                        ((findData.cFileName != ".") && (findData.cFileName != "..")))
                        yield return new KeyValuePair<string, string>(Path.Combine(dirPath, findData.cFileName), findData.cFileName);
                }
                while (Win32Native.FindNextFile(handle, out findData));
            }
        }



        /// <summary>
        /// Joins the two 32-bit halves of the size: high 1 and low 5 give 4294967296 + 5 =
        /// 4294967301 bytes. A failed attribute call, as for a missing file, returns 0 instead of
        /// throwing.
        /// </summary>
        public static long GetFileSizeLongPath(string filePath)
        {
            var path = string.Empty;

            //Prefix with \\?\ for UNC and \\?\UNC\ for long path
            if (filePath.StartsWith(@"\\"))
            {
                path = @"\\?\UNC\" + filePath.Substring(2, filePath.Length - 2);
            }
            else
            {
                path = @"\\?\" + filePath;
            }


            Win32Native.WIN32_FILE_ATTRIBUTE_DATA fileData;
            if (!Win32Native.GetFileAttributesEx(path, Win32Native.GET_FILEEX_INFO_LEVELS.GetFileExInfoStandard, out fileData))
            {
                return 0;
            }

            return ((long)fileData.nFileSizeHigh << 32) + fileData.nFileSizeLow;
        }

        /// <summary>
        /// Returns null when the attributes can't be read. Otherwise it fills in the last path
        /// segment as the name, the 64-bit size, and the creation and last-write times in local
        /// time. FullPath keeps the caller's unprefixed path.
        /// </summary>
        public static FileInfoAkin GetFileInfoLongPath(string filePath)
        {

            var fileInfo = new FileInfoAkin();
            fileInfo.FullPath = filePath;
            var path = string.Empty;

            //Prefix with \\?\ for UNC and \\?\UNC\ for long path
            if (filePath.StartsWith(@"\\"))
            {
                path = @"\\?\UNC\" + filePath.Substring(2, filePath.Length - 2);
            }
            else
            {
                path = @"\\?\" + filePath;
            }


            Win32Native.WIN32_FILE_ATTRIBUTE_DATA fileData;
            if (!Win32Native.GetFileAttributesEx(path, Win32Native.GET_FILEEX_INFO_LEVELS.GetFileExInfoStandard, out fileData))
            {
                return null;
            }


            fileInfo.FileName = GetFileOrDirectoryNameFromLongPath(filePath);
            fileInfo.Size = ((long)fileData.nFileSizeHigh << 32) + fileData.nFileSizeLow;
            fileInfo.CreationTime = ConvertToDateTime(fileData.ftCreationTime);
            fileInfo.LastWriteTime = ConvertToDateTime(fileData.ftLastWriteTime);

            return fileInfo;
        }

        /// <summary>
        /// Joins the two 32-bit halves of a FILETIME (100-nanosecond ticks since 1601 UTC);
        /// FromFileTime converts the result to local time.
        /// </summary>
        private static DateTime ConvertToDateTime(Win32Native.FILETIME fileTime)
        {
            ulong high = fileTime.dwHighDateTime;
            uint low = fileTime.dwLowDateTime;
            high = (high << 32);
            return DateTime.FromFileTime((long)(high | low));
        }


        #endregion

        #region GetTextFromFile

        /// <summary>
        /// Chooses an extractor from the upper-cased extension: the Open XML SDK for DOCX,
        /// FileFilterReader for other Office, PDF, HTML, MSG and ONE files, the caller's callback
        /// for RTF, and a raw read for the listed text and source types. Read failures return a
        /// message starting with '|=&gt;|[' instead of throwing, so callers must check that prefix.
        /// DOCX errors are not caught here, and unknown extensions give null. A cancelled token
        /// returns an empty string without calling setTextCallback.
        /// </summary>
        public static string GetTextFromFileComplex(string fullFilePath,
            ExtractTextFromRtfDelegate getTextFromRtfCallback,
            SetTextDelegate setTextCallback, CancellationToken cancelTok)
        {
            const string readerErrorPrefix = "|=>|[";
            // 'a.Docx' gives 'DOCX'; a file with no extension gives an empty string, matches no
            // branch and leads to a null result.
            var fileExtension = Path.GetExtension(fullFilePath).ToUpperInvariant().Replace(".", string.Empty);

            string plainText = null;
            if (fileExtension == "DOCX")
            {
                plainText = GetPlainTextFromWordOpenXMLDocFile(fullFilePath);
            }
            else if (fileExtension == "DOCX" || fileExtension == "PPTX"
                || fileExtension == "XLSX"
                || fileExtension == "PDF" ||
                fileExtension == "DOC" || fileExtension == "PPT" || fileExtension == "ONE"
                || fileExtension == "HTM" || fileExtension == "HTML"
                || fileExtension == "MSG")
            {
                try
                {
                    // The cancellation token is passed on to the filter reader; any exception from
                    // opening or reading becomes the error-prefixed message.
                    var reader = new FileFilterReader(fullFilePath , cancelTok);
                    try
                    {
                        plainText = reader.ReadToEnd();
                    }
                    finally
                    {
                        reader.Close();
                    }
                }
                catch (Exception)
                {
                    return (readerErrorPrefix + "File may be locked, in use, or you may not have the correct Windows Filters installed for this file type.]");
                }

            }
            //rtf
            else if (fileExtension == "RTF")
            {
                // An RTF request with no callback throws before the file is opened.
                if (getTextFromRtfCallback == null)
                    throw new NullReferenceException("getTextFromRtfCallback");
                //OpenXmlDocument does not provide plain text - XML IS returned
                try
                {
                    var xmlDoc = string.Empty;
                    try
                    {
                        using (var fileStream = new FileStream(fullFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        using (var reader = new StreamReader(fileStream))
                        {
                            xmlDoc = reader.ReadToEnd();
                        }
                    }
                    catch
                    {
                        return (readerErrorPrefix + "File may be locked or in use.]");
                    }
                    // Checked between the read and the conversion, so a cancelled request skips
                    // the callback.
                    if (cancelTok.IsCancellationRequested)
                        return string.Empty;

                    if (!string.IsNullOrEmpty(xmlDoc))
                    {
                        plainText = getTextFromRtfCallback.Invoke(xmlDoc);
                    }
                }
                catch
                {
                    return (readerErrorPrefix + "File may be locked or in use.]");
                }
            }
            else if (fileExtension == "TXT" || fileExtension == "SQL" || fileExtension == "CS" || fileExtension == "C" || fileExtension == "CPP"
                || fileExtension == "H" || fileExtension == "JS")
            {
                try
                {
                    var fileStream = new FileStream(fullFilePath, FileMode.Open, FileAccess.Read);
                    // Passing true turns on byte-order-mark detection, so a file with a UTF-16
                    // mark is not decoded as UTF-8.
                    var reader = new StreamReader(fileStream, EncoderUTF8, true);
                    plainText = reader.ReadToEnd();
                    reader.Close();
                    fileStream.Close();
                }
                catch
                {
                    return readerErrorPrefix + "File may be locked or in use.]";
                }
            }

            //redundant - but aids with readability & debug
            if (cancelTok.IsCancellationRequested)
                return string.Empty;

            // The callback is also called when the text is null, as for an unmatched extension.
            if (setTextCallback != null)
            {
                setTextCallback.Invoke(plainText);
            }

            return plainText;
        }


        /// <summary>
        /// Opens the file read-only, walks the main document body into a StringBuilder, then
        /// collapses runs of spaces and line breaks. Errors from opening, such as a file that is
        /// not a Word package, propagate to the caller.
        /// </summary>
        public static string GetPlainTextFromWordOpenXMLDocFile(string fullFilePath)
        {
            var plainText = new StringBuilder(5000);

            var settings = new OpenSettings(); //docx generates "The component (word/theme/theme1.xml) is not a valid..." with default settings

            using (var wordprocessingDocument = WordprocessingDocument.Open(fullFilePath, false))
            {
                var body = wordprocessingDocument.MainDocumentPart.Document.Body;
                GetOpenXmlElementPlainText(body, plainText);
            }

            var result = plainText.ToString();
            if (!string.IsNullOrEmpty(result))
            {
                result = ConsolidateNewLinesAndSpacesInText(result);
            }

            return result;

        }
        /// <summary>
        /// Collapses runs of whitespace: a run containing any space becomes one space, and a run of
        /// CR/LF only becomes one blank line (CRLF CRLF) before the next character. 'a \r\n b'
        /// gives 'a b', and 'a\n\nb' gives 'a\r\n\r\nb'. Output for a run is written only before a
        /// following character, so trailing whitespace is dropped. Tabs are copied as ordinary
        /// characters.
        /// </summary>
        public static string ConsolidateNewLinesAndSpacesInText(string text)
        {
            var result = new StringBuilder(text.Length);
            var curCharStr = string.Empty;
            var encounteredLineFeed = false;
            var encounteredSpace = false;

            for (var i = 0; i < text.Length; i++)
            {
                curCharStr = text.Substring(i, 1);
                if (curCharStr == " ")
                {
                    encounteredSpace = true;
                    continue;
                }
                else if (curCharStr == "\r" || curCharStr == "\n")
                {
                    encounteredLineFeed = true;
                    continue;
                }
                else
                {
                    if (encounteredSpace)
                    {
                        result.Append(" ");
                    }
                    else if (encounteredLineFeed)
                    {
                        result.Append("\r\n\r\n");
                    }
                    result.Append(curCharStr);
                    encounteredSpace = false;
                    encounteredLineFeed = false;
                }

            }
            return result.ToString();
        }

        //http://stackoverflow.com/questions/1501624/docx-obtain-all-texts
        public static void GetOpenXmlElementPlainText(DocumentFormat.OpenXml.OpenXmlElement element, StringBuilder sb)
        {
            // Recursive walk keyed on the local element name: 't' adds its text, 'cr' and 'br' add
            // a newline, 'tab' adds a tab, and 'p' recurses and then adds two line ends through
            // AppendLine(NewLine). Every other element is descended into, so text nested in runs
            // or tables is still reached.
            foreach (var childElement in element.Elements())
            {
                switch (childElement.LocalName)
                {
                    // Text
                    case "t":
                        sb.Append(childElement.InnerText);
                        break;

                    // Carriage return / Break
                    case "cr":
                    case "br":
                        sb.Append(Environment.NewLine);
                        break;

                    // Tab
                    case "tab":
                        sb.Append("\t");
                        break;

                    // Paragraph
                    case "p":
                        GetOpenXmlElementPlainText(childElement, sb);
                        sb.AppendLine(Environment.NewLine); //Needed for formatted lists
                        
                        break;

                    default:
                        GetOpenXmlElementPlainText(childElement, sb);
                        break;
                }
            }
        }


        /// <summary>
        /// Returns the raw XML of the main document part, or null when the file can't be opened or
        /// the part can't be read; every exception is swallowed.
        /// </summary>
        public static string GetWordOpenXMLDocFromFile(string fullFilePath)
        {
            string result = null;
            try
            {
                using (WordprocessingDocument myDoc = WordprocessingDocument.Open(fullFilePath, false))
                {
                    try
                    {
                        using (StreamReader partReader = new StreamReader(myDoc.MainDocumentPart.GetStream()))
                        {

                            result = partReader.ReadToEnd();
                        }
                    }
                    catch
                    {
                        myDoc.Dispose();
                    }
                }
            }
            catch (FileFormatException)
            {
                //not handled
            }
            catch (Exception)
            {
                //not handled
            }

            return result;
        }


        /// <summary>
        /// Extracts text content from Word Xml document text
        /// </summary>
        /// <param name="xmlDoc">Xml Doc Text as string</param>
        /// <returns>Extracted text</returns>
        public static string GetPlainTextFromOpenXMLDocument(string xmlDoc)
        {
            // Scans WordprocessingML text character by character without an XML parser. At each
            // '<' the tag name is read up to a space or '>' and classified by XML.GetXMLTagType.
            // That class sets flags for paragraphs, hidden text, run colour and list numbering.
            // Once a run-text open tag is complete, an inner loop consumes characters up to
            // '</w:t>', splitting words at separator characters and appending them to plainText.
            // The capacity of one third of the input length is only a size hint.
            var plainText = new StringBuilder(xmlDoc.Length / 3);
            var curChar = string.Empty;
            var spaceChar = " ";
            var tAttrContent = "\"";
            // Characters that end a word inside run text. They are not copied, except that '-' is
            // kept when the word buffer holds exactly one character.
            var lexSpecialChars = " .,\t-_()+…{}[]=@!/?<>;~˜:\"|*”&~*#”“\"\r\n\\";
            // prevSkippedCloser holds a word kept back at a closing tag so it can be written
            // before the next word or when list numbering appears. The two counters show whether
            // list-numbering tags came in between.
            string prevSkippedCloser = null;
            var skippedTagsCountPrev = 0;
            var skippedTagsCount = 0;
            StringBuilder attributeValue = null;
            StringBuilder style = null;
            var descUniqueAspects = DocumentAspectTypes.Invalid;
            var inOperationTag = new StringBuilder(20);
            var inHiddenText = false;
            var textLineGenerationStarted = false;
            var awaitingRunTextOpenCloser = false;
            var targetNodeReached = false;
            var inParagraph = false;
            var elementFound = false;
            var getAttributeValue = false;


            for (var i = 0; i < xmlDoc.Length; i++)
            {
                curChar = xmlDoc.Substring(i, 1);
                // Collects the tag name. For '<w:t xml:space=...' style becomes '<w:t ' and i
                // stops on the space; for '<w:p>' i stops on '>'.
                if (curChar == "<")
                {
                    elementFound = true;

                    style = new StringBuilder(10);
                    style.Append(curChar);
                    curChar = string.Empty;
                    while (curChar != spaceChar && curChar != ">" && i < xmlDoc.Length)
                    {
                        i++;
                        if (i < xmlDoc.Length)
                        {
                            curChar = xmlDoc.Substring(i, 1);
                            style.Append(curChar);
                        }
                    }
                    if (style.Length > 0)
                    {
                        // GetXMLTagType may also change elementFound through its ref argument.
                        descUniqueAspects = XML.GetXMLTagType(style.ToString(), ref elementFound);
                    }
                }
                else if (curChar == ">")
                {
                    elementFound = false;
                    // A run-text open tag that had attributes becomes active only when its closing
                    // '>' is reached.
                    if (awaitingRunTextOpenCloser)
                        descUniqueAspects = DocumentAspectTypes.DocXRunTextOpen;
                    if (getAttributeValue)
                        getAttributeValue = false;
                }
                else if (curChar != spaceChar && i != xmlDoc.Length - 1) //don't process attribute value delimiter if no csv string with attribute values was just parsed
                {
                    // A quote seen inside a tag, while in a paragraph or after a run colour tag,
                    // starts an attribute value that is read up to the next quote into
                    // attributeValue.
                    if (curChar == tAttrContent)
                    {
                        if (inParagraph || getAttributeValue)
                        {
                            if (elementFound)
                            {

                                curChar = string.Empty;
                                attributeValue = new StringBuilder(10);
                                while (curChar != tAttrContent && i < xmlDoc.Length)
                                {
                                    i++;
                                    if (i < xmlDoc.Length)
                                    {
                                        curChar = xmlDoc.Substring(i, 1);

                                        if (curChar != tAttrContent)
                                        {
                                            attributeValue.Append(curChar);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                if (descUniqueAspects == DocumentAspectTypes.DocXRunProperties)
                {
                    //Do nothing
                }
                else if (descUniqueAspects == DocumentAspectTypes.ListNumbering)
                {
                    // When list numbering appears, any word kept back earlier is written first,
                    // followed by a space.
                    if (!string.IsNullOrEmpty(prevSkippedCloser))
                    {
                        plainText.Append(prevSkippedCloser.Trim() + spaceChar);
                        prevSkippedCloser = null;
                    }
                    inParagraph = false;
                    skippedTagsCount++;
                }
                else if (descUniqueAspects == DocumentAspectTypes.DocXRunTextOpen && !elementFound)
                {
                    // Text capture starts only once the run-text tag is closed, meaning it had no
                    // attributes or its '>' has just been seen.
                    textLineGenerationStarted = true;
                    awaitingRunTextOpenCloser = false;
                }
                else if (descUniqueAspects == DocumentAspectTypes.DocXRunTextOpen && elementFound)
                {
                    //Tag has attributes, text starts once the tag is closed
                    awaitingRunTextOpenCloser = true;
                }
                else if (descUniqueAspects == DocumentAspectTypes.NoProofGrammarAndSpelling)
                {
                    textLineGenerationStarted = false;
                }
                else if (descUniqueAspects == DocumentAspectTypes.ParagraphBeginning)
                {
                    inParagraph = true;
                }
                else if (descUniqueAspects == DocumentAspectTypes.ParagraphClosed)
                {
                    inParagraph = false;
                }
                else if (descUniqueAspects == DocumentAspectTypes.LineBreak
                    || descUniqueAspects == DocumentAspectTypes.Tab
                    || descUniqueAspects == DocumentAspectTypes.Hyperlink)
                {
                    //Do nothing
                }
                else if (descUniqueAspects == DocumentAspectTypes.RunColor)
                {
                    getAttributeValue = true;
                }
                else if (getAttributeValue && elementFound && attributeValue != null && attributeValue.ToString() == "000000")
                {
                    // Attribute capture stops once a captured value reads "000000".
                    getAttributeValue = false;
                }
                else if (descUniqueAspects == DocumentAspectTypes.HiddenTextBeginning)
                {
                    inHiddenText = true;
                }
                else if (descUniqueAspects == DocumentAspectTypes.HiddenTextEnd)
                {
                    inHiddenText = false;
                }

                #region open/close rtf element filter app layer combo
                // The inner loop consumes run text until '</w:t>', compared case-insensitively,
                // then i += 5 moves past that tag so the outer loop carries on after it.
                if (textLineGenerationStarted)
                {
                    var scannedCharsCount = 0;
                    //Multi char processing of each approved text, trim as needed, append line break
                    while (!targetNodeReached && (i + 1) < xmlDoc.Length)
                    {
                        i++;
                        curChar = xmlDoc.Substring(i, 1);

                        if (curChar == "<" && xmlDoc.Substring(i, 6).ToUpperInvariant() == "</W:T>")
                        {
                            targetNodeReached = true;
                            textLineGenerationStarted = false;
                            i += 5;
                        }

                        //Build on text element content until final marker
                        if (!targetNodeReached && i < xmlDoc.Length)
                        {
                            //Append one char or open a new line
                            if (!lexSpecialChars.Contains(curChar) || (curChar == "-" && inOperationTag.Length == 1))
                            {
                                //Write out any list element before adding it
                                if (scannedCharsCount == 0 && skippedTagsCount == skippedTagsCountPrev
                                    && !string.IsNullOrEmpty(prevSkippedCloser))
                                {
                                    // Right after a list-numbering tag, a kept-back word is joined
                                    // in front of the first character of the new run.
                                    inOperationTag.Append(prevSkippedCloser); //reconstitute list element

                                    prevSkippedCloser = null;
                                }
                                inOperationTag.Append(curChar);
                            }
                            else //cut and replace line as needed
                            {
                                //Write out any list element before adding it
                                if (scannedCharsCount == 0 && skippedTagsCount == skippedTagsCountPrev
                                    && !string.IsNullOrEmpty(prevSkippedCloser))
                                {
                                    inOperationTag.Append(prevSkippedCloser);//reconstitute list element
                                }
                                // A separator ends the current word. A buffer holding only a space
                                // is discarded; otherwise the trimmed word plus one space is
                                // appended unless the text is hidden. For 'Hello world', 'Hello '
                                // is written at the space and 'world' is flushed at the closing
                                // tag.
                                var lineToAdd = inOperationTag.ToString();
                                if (lineToAdd == spaceChar) //garbage line
                                    lineToAdd = string.Empty;

                                //Do Filtering as tag collection is completed and processed
                                if (!string.IsNullOrEmpty(lineToAdd) && !inHiddenText)
                                {
                                    plainText.Append(lineToAdd.Trim() + spaceChar);

                                    prevSkippedCloser = null;
                                }
                                inOperationTag.Clear();
                            }

                        }


                        //Continue To Span Closing tag processing
                        else if (inOperationTag != null && inOperationTag.Length > 0 && !string.IsNullOrEmpty(inOperationTag.ToString().Trim()))
                        {
                            // At the closing tag the pending word is written with a line break.
                            // When at least 30 characters remain and the next 30 contain
                            // BOOKMARKSTART, or the word is 3 characters or fewer, it is held in
                            // prevSkippedCloser instead, along with the current list-tag count.
                            var lineToAdd = inOperationTag.ToString();
                            if (lineToAdd == spaceChar) //garbage line
                                lineToAdd = string.Empty;

                            //Do Filtering as tag collection is completed and processed
                            if (!string.IsNullOrEmpty(lineToAdd) && !inHiddenText)
                            {
                                bool suppressUnnecessaryNewLine = false; //Use to supress generation of new lines before and after bookmark - keeps spacing reasonable for end users if they are looking at plain text
                                if (i + 30 < xmlDoc.Length)
                                {
                                    if (targetNodeReached)
                                    {
                                        if (xmlDoc.Substring(i, 30).ToUpperInvariant().Contains("BOOKMARKSTART"))
                                            suppressUnnecessaryNewLine = true;
                                        //Suppress lines that look like whitespace
                                        else if (lineToAdd.Length <= 3)
                                            suppressUnnecessaryNewLine = true;
                                    }
                                }

                                if (!suppressUnnecessaryNewLine)
                                    plainText.Append(lineToAdd.Trim() + "\r\n");

                                if (suppressUnnecessaryNewLine)
                                {
                                    prevSkippedCloser = lineToAdd;
                                    skippedTagsCountPrev = skippedTagsCount;
                                }
                            }
                            inOperationTag.Clear(); //reset for next span
                        }
                        scannedCharsCount++;
                    }
                    // Any run-text tag that was waiting for its '>' is cancelled once a text run
                    // has been consumed.
                    awaitingRunTextOpenCloser = false;
                }

                if (attributeValue != null && attributeValue.Length > 0)
                {
                    attributeValue = null;
                }

                // A tag's classification applies to a single outer character; resetting it stops a
                // later character from triggering the same branch again.
                if (descUniqueAspects != DocumentAspectTypes.Invalid)
                {
                    descUniqueAspects = DocumentAspectTypes.Invalid;
                }

                // Reset for each outer character so the next run-text tag starts a fresh inner
                // loop.
                targetNodeReached = false;
                #endregion
            }
            return plainText.ToString();
        }

        #endregion
    }

}
