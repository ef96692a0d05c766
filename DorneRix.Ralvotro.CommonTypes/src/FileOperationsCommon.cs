/*
 * Static helpers for reading, rewriting, checking and locating files on Windows, plus a set that
 * reaches paths of 260 characters or more by adding the \\?\ or \\?\UNC\ prefix and calling
 * kernel32 through a nested P/Invoke class. Existence and info lookups route by length: short
 * paths go straight to System.IO, and long ones open the longest prefix that fits under the limit
 * and then walk the rest one directory listing at a time. A save check reads a leading flag and
 * stamp from a data file and its .tmp twin, then keeps the valid, newer copy under the main name.
 * Text extraction dispatches on file extension, and a separate character scanner pulls words out
 * of raw WordprocessingML. Some failures are written to System.Diagnostics.Trace as single
 * tab-separated lines, while others are returned as marker text or swallowed.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Diagnostics;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;
using System.Text;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;
/*
                                            *********************
*************************************************************************************************************
 A library o' file processing functions for Ralvotro Classes and projects that use them.*
*************************************************************************************************************
                                            *********************                             */
namespace DorneRix.Ralvotro.CommonTypes
{
    /// <summary>
    /// Every member is static, and the only shared mutable state is the EncoderUTF8 field, so the
    /// helpers can be called in any order and from any caller.
    /// </summary>
    public static class FileOperationsCommon
    {
        /// <summary>
        /// A path of this length or longer counts as long: GetPathExistsInfo and
        /// GetFileDirPathExists send it to the walking helpers, and those helpers keep each
        /// directly opened prefix below this length.
        /// </summary>
        private const int MaxFilePathLength = 260;

        #region Path/File operations without OS backup/restoration, privilege, read-only etc. capabilities, can also be used for remote remote file operations (map or RDP)
        /// <summary>
        /// Returns true when a dot appears after the last backslash, so "C:\dir\a.txt" and a bare
        /// "readme.md" give true. "C:\dir\" gives false because its last character is a backslash,
        /// and a null or empty path also gives false.
        /// </summary>
        public static bool GetPathLooksLikeFileLongPath(string path)
        {
            // This value stays false; a true result comes only from the early return inside the
            // loop.
            Boolean returnVal = false;
            if (!String.IsNullOrEmpty(path))
            {
                string lastChar = String.Empty;
                // The scan runs from the last character toward the first, so only the final
                // segment is examined.
                for (int c = (path.Length - 1); c >= 0; c--)
                {
                    lastChar = path.Substring(c, 1);
                    // A backslash ends the search, because any dot before it lies in a directory
                    // name; "C:\v1.2\data" therefore returns false.
                    if (lastChar == "\\")
                        break;
                    if (lastChar == ".")
                        return true;
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Returns everything before the last backslash. "C:\a\b.txt" gives "C:\a", "C:\a\" gives
        /// "C:\a", "C:\x" gives "C:", and a path with no backslash, an empty path or a null path
        /// gives an empty string. Only the backslash counts as a separator.
        /// </summary>
        public static string GetParentDirFromPathLongPath(string path)
        {
            string resultDir = String.Empty;
            if (!String.IsNullOrEmpty(path))
            {
                string lastChar = String.Empty;
                for (int c = (path.Length - 1); c >= 0; c--)
                {
                    lastChar = path.Substring(c, 1);
                    if (lastChar == "\\")
                    {
                        resultDir = path.Substring(0, c);
                        return resultDir;
                    }
                }
            }
            return resultDir;
        }

        /// <summary>
        /// Changes bookmark values that are defined in the textReplacements collection to the new values.
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="textReplacements"></param>
        public static void ReplaceTextInTextFile(string filePath, ICollection<KeyValuePair<string, string>> textReplacements)
        {
            // A null path makes File.Exists false, so a null path, a missing file, or a null or
            // empty replacement set all return without touching anything.
            if (textReplacements == null || textReplacements.Count == 0 || !File.Exists(filePath))
                return;

            try
            {
                // The rewritten text goes to a sibling file with a .tmp extension, which then
                // replaces the original.
                FileInfo fi = new FileInfo(filePath);
                string extension = fi.Extension;

                // Only the final extension is swapped, so "C:\x.txt\y.txt" gives "C:\x.txt\y.tmp".
                string newFilePath = String.IsNullOrEmpty(extension) ? filePath + ".tmp" : Path.ChangeExtension(filePath, ".tmp");
                // The source is opened read-only. FileMode.Create on the target truncates any
                // existing .tmp file of the same name.
                FileStream originalFileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                FileStream newFileStream = new FileStream(newFilePath, FileMode.Create, FileAccess.Write);

                // Input is decoded as UTF-8 with byte-order-mark detection turned off. Output uses
                // Encoding.UTF8, which carries a byte-order mark, so the rewritten file begins
                // with one. Both sides use 4096-character buffers.
                StreamReader sr = new StreamReader(originalFileStream, System.Text.Encoding.UTF8, false , 4096);
                StreamWriter sw = new StreamWriter(newFileStream, System.Text.Encoding.UTF8, 4096);

                string textLine = null;

                // ReadLine strips each line ending and WriteLine adds Environment.NewLine. As a
                // result, line endings in the result are uniform, and a last line that had no
                // ending gains one.
                while (!sr.EndOfStream)
                {
                    textLine = sr.ReadLine();
                    // Empty lines are written back unchanged without running the replacements.
                    if (!String.IsNullOrEmpty(textLine))
                    {
                        // Replacements run in collection order, each on the output of the one
                        // before. With the pairs ("a","b") then ("b","c"), a line "a" ends as "c".
                        foreach (KeyValuePair<string, string> textReplacement in textReplacements)
                        {
                            textLine = textLine.Replace(textReplacement.Key, textReplacement.Value);
                        }
                    }
                    sw.WriteLine(textLine);
                }
                
                // Both streams are flushed and closed before the swap, because the delete and move
                // below need the file handles released.
                sw.Flush();
                newFileStream.Flush();
                sw.Close();
                newFileStream.Close();
                sr.Close();
                originalFileStream.Close();

                // The original is deleted first and the temp file is then renamed into its place;
                // between these two steps the content exists only in the .tmp file.
                File.Delete(filePath);
                File.Move(newFilePath, filePath);
            }
            catch (Exception ex)
            {
                // Failures are traced with the method name as context and "All" as the version
                // text. Nothing is rethrown, so the caller gets no signal that the rewrite failed.
                FileOperationsCommon.TraceException(ex, MethodBase.GetCurrentMethod().Name, null, true, "All");
            }
        }

        /// <summary>
        /// Builds one tab-separated line: local time, "Version:" plus productVersion, friendly
        /// message, context, exception message and stack trace. An empty field still gets its tab,
        /// so the columns stay aligned. ex must not be null, because its Message is read without a
        /// check.
        /// </summary>
        public static void TraceException(Exception ex, string contextInfo, string friendlyMessage = null, bool flushNow = true, string productVersion = null)
        {
            // DateTime.ToString with no arguments formats by the current culture, so the time
            // column differs between machines.
            var errMessage = DateTime.Now.ToString();
            errMessage += "\tVersion:" + productVersion;
            errMessage += "\t";
            if (!String.IsNullOrEmpty(friendlyMessage))
                errMessage += friendlyMessage;
            errMessage += "\t";
            if (!String.IsNullOrEmpty(contextInfo))
                errMessage += contextInfo;
            errMessage += "\t";
            if (!String.IsNullOrEmpty(ex.Message))
                errMessage += ex.Message.Replace("\r\n", " ").Replace("\r", " ").Replace("\t", "   ");
            errMessage += "\t";
            if (ex.StackTrace != null)
                errMessage += ex.StackTrace.ToString().Replace("\r\n", " ").Replace("\r", " ").Replace("\t", "   ");
            // Trace.WriteLine goes to every configured trace listener. By default the flush is
            // forced so the entry is written immediately.
            Trace.WriteLine(errMessage);
            if (flushNow)
                Trace.Flush();
        }

        /// <summary>
        /// Writes the timestamp and the message separated by a tab, matching the first column of
        /// TraceException's format.
        /// </summary>
        public static void TraceOperation(DateTime timeStamp, string opMessage, bool flushNow = true)
        {
            Trace.WriteLine(timeStamp.ToString() + "\t" + opMessage);
            if (flushNow)
                Trace.Flush();
        }

        /// <summary>
        /// Write the given Stream to a File using the specified path.
        /// </summary>
        /// <param name="streamToWrite"></param>
        /// <param name="filePath"></param>
        /// <param name="nameOfFile"></param>
        public static void WriteStreamToFile(Stream streamToWrite, string filePath, string nameOfFile)
        {
            // The directory is derived by removing "\" plus the file name from the full path, so
            // "C:\out\a.txt" with "a.txt" gives "C:\out". The directory is created when it is
            // missing.
            var path = filePath.Replace("\\" + nameOfFile, string.Empty);
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
            // File.Create overwrites any existing file at that path.
            var fileStream = File.Create(filePath);
            // Stream.CopyTo copies from the stream's current position, so a stream that has
            // already been read must be rewound by the caller.
            streamToWrite.CopyTo(fileStream);
            fileStream.Close();
        }

        /// <summary>
        ///  A quick simple way to return the contents of a file as a string, that is for cases where you don't need to jump through a bunch of hoops.
        /// Note: Assumes that we already know where the file is, is not locked, and you can easily read it as a string.
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static string GetTextFromFileSimple(string filePath)
        {
            string fileText = null;
            // The default StreamReader detects the encoding from a byte-order mark and falls back
            // to UTF-8. Open and read errors reach the caller.
            FileStream fileStream = File.OpenRead(filePath);
            StreamReader streamReader = new StreamReader(fileStream);
            fileText = streamReader.ReadToEnd();
            streamReader.Close();
            fileStream.Close();
            return fileText;
        }

        public static string TryGetUrlFromUrlFileContents(string filePath)
        {
            var fileText = GetTextFromFileSimple(filePath);
            string urlValue = String.Empty;
            // BASEURL= is tried first, and URL= only when it is absent, because "BASEURL=" itself
            // contains "URL=" and a plain URL= search could land inside it.
            string urlKeyWord = "BASEURL=";
            int keyIndex = fileText.IndexOf(urlKeyWord);
            if (keyIndex < 0)
            {
                urlKeyWord = "URL=";
                keyIndex = fileText.IndexOf(urlKeyWord);
            }
            if (keyIndex > -1)
            {
                // The value runs from just after the key up to the next "\r". "URL=abc\r\n" yields
                // "abc". A key with no carriage return after it, as in a last line without one,
                // yields an empty string.
                int lineBreak = fileText.IndexOf("\r", keyIndex);
                int start = (keyIndex + urlKeyWord.Length);
                if (lineBreak > -1)
                {
                    urlValue = fileText.Substring(start, (lineBreak - start));
                }
            }
            return urlValue;
        }

        /// <summary>
        /// Most Serializble data files, are saved in a v. specific way, as evidenced in the code below.
        /// </summary>
        /// <param name="filePathWithoutExtension"></param>
        /// <param name="fileExtension"></param>
        /// <returns></returns>
        public static SafeFileDeserializeCheckResult SafeFileDeserializationCheck(string filePathWithoutExtension, string fileExtension)
        {
            // Any path that finds no usable file returns this object without setting
            // IsOkToDeserialize.
            SafeFileDeserializeCheckResult resultData = new SafeFileDeserializeCheckResult();
            // The temp name replaces the extension rather than adding to it: "data" with ".bin"
            // pairs "data.bin" with "data.tmp".
            string sourceFilePath = filePathWithoutExtension + fileExtension;
            string tmpFile = filePathWithoutExtension + ".tmp";
            bool mainFileExists = false;
            string sourceFileSaveDate = null;
            string tmpFileSaveDate = null;
            // With no main file, a temp file whose saved flag reads true is renamed to the main
            // name and accepted. A temp file with a false flag is deleted.
            if (!File.Exists(sourceFilePath))
            {
                if (File.Exists(tmpFile))
                {
                    try
                    {
                        // CheckDataFileSavedSuccessfully returns the flag stored in the file and
                        // passes out the stored stamp. It rethrows on any read error, which the
                        // catch below handles.
                        bool tmpIsOkRecoveryCandidate = CheckDataFileSavedSuccessfully(tmpFile, out tmpFileSaveDate);
                        if (tmpIsOkRecoveryCandidate)
                        {
                            File.Move(tmpFile, sourceFilePath);
                            resultData.IsOkToDeserialize = true;
                            return resultData;
                        }
                        else
                        {
                            if (File.Exists(tmpFile))
                                File.Delete(tmpFile);
                            return resultData;
                        }
                    }
                    catch
                    {
                        // A temp file that cannot be read counts as corrupt and is removed.
                        if (File.Exists(tmpFile))
                            File.Delete(tmpFile);
                        return resultData;
                    }
                }
                else
                {
                    // Neither file exists, so there is nothing to load.
                    return resultData;
                }
            }
            else
            {
                // With both files present, each one is checked on its own. A check that throws
                // leaves that file's state false, and a temp file that throws is deleted at once.
                mainFileExists = true;
                if (File.Exists(tmpFile))
                {
                    bool mainFileOk = false;
                    bool tmpFileOk = false;
                    try { mainFileOk = CheckDataFileSavedSuccessfully(sourceFilePath, out sourceFileSaveDate); }
                    catch { }
                    try { tmpFileOk = CheckDataFileSavedSuccessfully(tmpFile, out tmpFileSaveDate); }
                    catch { if (File.Exists(tmpFile)) File.Delete(tmpFile); }
                    // Main valid and temp bad: the main file is kept, and TempFileFoundButCorrupt
                    // tells the caller that a broken temp was discarded.
                    if ((mainFileOk == true) && (tmpFileOk == false))
                    {
                        resultData.IsOkToDeserialize = true;
                        resultData.TempFileFoundButCorrupt = true;
                        if (File.Exists(tmpFile)) File.Delete(tmpFile);
                        return resultData;
                    }
                    else if ((mainFileOk == false) && (tmpFileOk == true))
                    {
                        // Main bad and temp valid: the main file is deleted first so the move
                        // below, which does not overwrite, can take its name.
                        if (mainFileExists)
                            File.Delete(sourceFilePath); // mainFile is corrupt
                        File.Move(tmpFile, sourceFilePath);
                        resultData.IsOkToDeserialize = true;
                        return resultData;
                    }
                    else if ((mainFileOk == false) && (tmpFileOk == false))
                    {
                        // When both are bad, both files are removed and the result says not to
                        // deserialize.
                        if (File.Exists(sourceFilePath))
                            File.Delete(sourceFilePath); // mainFile is corrupt
                        if (File.Exists(tmpFile)) File.Delete(tmpFile);
                        return resultData;
                    }
                    else // Main File and Tmp File are both Ok. So check which one is newer.
                    {
                        // The stamps are parsed with Convert.ToDateTime under the current culture.
                        // This branch has no try, so a stamp that does not parse throws out of the
                        // method.
                        DateTime sourceFileDate = Convert.ToDateTime(sourceFileSaveDate);
                        DateTime tmpFileDate = Convert.ToDateTime(tmpFileSaveDate);
                        // A tie favours the main file: equal stamps keep main and delete the temp
                        // file.
                        if (sourceFileDate.CompareTo(tmpFileDate) >= 0)
                        {
                            File.Delete(tmpFile);
                            resultData.IsOkToDeserialize = true;
                            return resultData;
                        }
                        else // Tmp File is newer than mainFile
                        {
                            // The temp file is newer, so it replaces the main file under the main
                            // name.
                            if (mainFileExists)
                                File.Delete(sourceFilePath); // mainFile is older than tmp
                            File.Move(tmpFile, sourceFilePath);
                            resultData.IsOkToDeserialize = true;
                            return resultData;
                        }
                    }
                }
                else // tmpFile doesn't exist
                {
                    // With only a main file, a true flag accepts it. A false flag or a read error
                    // returns not-ok but, unlike the temp file, the main file is left on disk.
                    if (File.Exists(sourceFilePath))
                    {
                        bool mainFileOk = false;
                        try
                        {
                            mainFileOk = CheckDataFileSavedSuccessfully(sourceFilePath, out sourceFileSaveDate);
                            if (mainFileOk == true)
                            {
                                resultData.IsOkToDeserialize = true;
                                return resultData;
                            }
                        }
                        catch
                        { return resultData; }
                    }
                    return resultData;
                }
            }
        }

        public static string GetFileOrDirectoryNameFromLongPath(string path)
        {
            string pathStr = path;
            // Returns the text after the last backslash: "C:\a\b.txt" gives "b.txt", and a path
            // ending in a backslash gives an empty string. A null path throws.
            string[] subDirNames = pathStr.Split('\\');
            if (subDirNames.Length > 0)
            {
                return subDirNames[subDirNames.Length - 1];
            }
            return string.Empty;
        }

        /// <summary>
        /// The file must begin with a BinaryWriter-style bool followed by a length-prefixed string.
        /// The bool is returned and the string is passed out as the save stamp.
        /// </summary>
        public static bool CheckDataFileSavedSuccessfully(string filePath, out string dateTimeStamp)
        {
            Boolean checkState = false;
            FileStream fileStream = null;
            BinaryReader reader = null;
            dateTimeStamp = string.Empty;
            try
            {
                // The file is opened read-only without sharing, so a file held open by a writer
                // throws here.
                fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                reader = new BinaryReader(fileStream);
                // The first byte is read as the flag, and any non-zero byte reads as true. An
                // empty file throws EndOfStreamException.
                checkState = reader.ReadBoolean();
                // ReadString reads a 7-bit-encoded length and then that many UTF-8 bytes. If the
                // read fails, dateTimeStamp stays empty.
                dateTimeStamp = reader.ReadString();
                fileStream.Close();
            }
            catch (Exception ex)
            {
                // Errors are traced and then rethrown, so callers must catch;
                // SafeFileDeserializationCheck wraps every call for that reason.
                FileOperationsCommon.TraceException(ex, "Catch in GlobalFileOperations.CheckDataFileSavedSuccessfully", "Error trying to verify data file save", true, string.Empty);
                throw ex;
            }
            finally
            {
                if (fileStream != null)
                    fileStream.Close();
            }
            // Control reaches this return only after both reads succeed, and the finally block has
            // already closed the stream.
            return checkState;
        }

        public static bool CreateDirectoryLongPath(string newDirPath)
        {
            // "\\server\share\d" becomes "\\?\UNC\server\share\d", and "C:\d" becomes "\\?\C:\d".
            // The prefix turns off Win32 path normalization, so the input must be absolute, use
            // backslashes and contain no "." or ".." segments.
            if (newDirPath.StartsWith(@"\\")) // starts with unc share, not supported by SL or WinRT
                newDirPath = @"\\?\UNC\" + newDirPath.Substring(2, newDirPath.Length - 2);
            else
                newDirPath = @"\\?\" + newDirPath;
            // Win32 CreateDirectory makes only the last level, so its parent must already exist. A
            // null security argument gives the default descriptor. SetLastError is on, so
            // Marshal.GetLastWin32Error can explain a false result.
            return Win32Native.CreateDirectory(newDirPath, null);
        }

        /// <summary>
        /// The path is prefixed as in CreateDirectoryLongPath. This import has SetLastError off, so
        /// the returned bool is the only report of failure.
        /// </summary>
        public static bool DeleteFileLongPath(string filePath)
        {
            if (filePath.StartsWith(@"\\")) // starts with unc share, not supported by SL or WinRT
                filePath = @"\\?\UNC\" + filePath.Substring(2, filePath.Length - 2);
            else
                filePath = @"\\?\" + filePath;
            return Win32Native.DeleteFile(filePath);
        }

        public static bool CopyFileLongPaths(string srcPath, string trgPath, bool overWriteExistingFile)
        {
            if (srcPath.StartsWith(@"\\")) // starts with unc share, not supported by SL or WinRT
                srcPath = @"\\?\UNC\" + srcPath.Substring(2, srcPath.Length - 2);
            else
                srcPath = @"\\?\" + srcPath;

            if (trgPath.StartsWith(@"\\")) // starts with unc share, not supported by SL or WinRT
                trgPath = @"\\?\UNC\" + trgPath.Substring(2, trgPath.Length - 2);
            else
                trgPath = @"\\?\" + trgPath;

            // CopyFile's flag means fail-if-exists, so it is the inverse of overWriteExistingFile:
            // passing true replaces an existing target.
            return Win32Native.CopyFile(srcPath, trgPath, !overWriteExistingFile);
        }

        public static bool MoveFileLongPaths(string srcPath, string trgPath)
        {
            if (srcPath.StartsWith(@"\\")) // starts with unc share, not supported by SL or WinRT
                srcPath = @"\\?\UNC\" + srcPath.Substring(2, srcPath.Length - 2);
            else
                srcPath = @"\\?\" + srcPath;

            if (trgPath.StartsWith(@"\\")) // starts with unc share, not supported by SL or WinRT
                trgPath = @"\\?\UNC\" + trgPath.Substring(2, trgPath.Length - 2);
            else
                trgPath = @"\\?\" + trgPath;

            // Win32 MoveFile fails when the target already exists, so the caller must remove it
            // first.
            return Win32Native.MoveFile(srcPath, trgPath);
        }

        public static void SetFileLastModifiedDate(string filePath, DateTime lastModDate)
        {
            if (!string.IsNullOrEmpty(filePath))
            {
                // Routing through GetPathExistsInfo lets long paths resolve by directory walking.
                // A missing file, or an empty or null path, leaves the date unchanged without
                // error.
                FileInfo fileInfo = GetPathExistsInfo(filePath, true) as FileInfo;
                if (fileInfo != null && fileInfo.Exists)
                {
                    // LastWriteTime is set in local time.
                    fileInfo.LastWriteTime = lastModDate;
                }
            }
        }

        public static byte[] GetAllFileBytes(string filePath)
        {
            byte[] fileData = new byte[0];
            if (!string.IsNullOrEmpty(filePath))
            {
                // A missing file or an empty path returns a zero-length array instead of throwing.
                bool fileExists = FileOperationsCommon.GetLongPathExists(filePath, true);
                if (fileExists)
                {
                    // FileShare.ReadWrite lets the read proceed while another process has the file
                    // open for writing.
                    FileStream fileStream = new FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, FileShare.ReadWrite);
                    int length = (int)fileStream.Length;
                    fileData = new byte[length];
                    fileStream.Read(fileData, 0, length);
                    fileStream.Close();
                }
            }
            return fileData;
        }

        public static FileSystemInfo GetPathExistsInfo(string path, bool isForFile)
        {
            if (!string.IsNullOrEmpty(path))
            {
                // For short paths the info object is created without checking existence, so the
                // caller must test Exists. For long paths a missing target returns null.
                if (path.Length >= MaxFilePathLength)
                    return GetLongPathExistsInfo(path, isForFile);
                if (isForFile) return new FileInfo(path);
                if (!isForFile) return new DirectoryInfo(path);
            }
            return null;
        }

        public static bool GetFileDirPathExists(string path, bool isForFile)
        {
            bool returnExists = false;
            if (!string.IsNullOrEmpty(path))
            {
                // Short paths use File.Exists or Directory.Exists; long paths are resolved by the
                // directory walk.
                if (path.Length >= MaxFilePathLength)
                    return GetLongPathExists(path, isForFile);

                if (isForFile && System.IO.File.Exists(path))
                    return true;
                if (!isForFile && System.IO.Directory.Exists(path))
                    return true;
            }
            return returnExists;
        }

        /// <summary>
        /// Opens the longest prefix that fits under the limit directly, then confirms each
        /// remaining segment by listing its parent through the \\?\ enumeration helper. Take a
        /// 300-character "C:\p1\...\p9\x.txt" whose prefix ends at p6: p7, p8 and p9 are each found
        /// in their parent's subdirectory list, and x.txt is then found in p9's file list.
        /// </summary>
        static bool GetLongPathExists(string path, bool isForFile)
        {
            bool returnExists = false;
            if (!string.IsNullOrEmpty(path))
            {
                // Paths under the limit are answered directly by System.IO.
                if (path.Length < MaxFilePathLength)
                {
                    if (isForFile)
                        return System.IO.File.Exists(path);
                    else
                        return System.IO.Directory.Exists(path);
                }

                string pathStr = path;
                // Empty segments are removed, and any leading backslashes, such as the "\\" of a
                // UNC path, are put back on testPath.
                string[] subDirNames = pathStr.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                // "C:\A\B" starts the prefix as "C:", and "\\srv\share\d" starts it as "\\srv".
                StringBuilder testPath = new StringBuilder(pathStr.Substring(0, pathStr.Length - pathStr.TrimStart('\\').Length) + subDirNames[0]);
                int index = 1;
                for (int i = 1; i < subDirNames.Length; i++)
                {
                    // The test uses >= so the prefix always stays below MaxFilePathLength
                    // characters; index counts how many segments the prefix holds.
                    if (testPath.Length + subDirNames[i].Length + 1 >= MaxFilePathLength)
                        break;
                    testPath.Append(@"\" + subDirNames[i]);
                    index++;
                }
                DirectoryInfo directoryInfo = new DirectoryInfo(testPath.ToString());
                bool directoryExists = directoryInfo.Exists;
                // When the whole path fit into the prefix and it exists as a directory, a
                // directory lookup is answered at once.
                if (directoryExists == true && index == subDirNames.Length)
                {
                    if (isForFile == false)
                        return true;
                }
                // If the opened prefix does not exist, the result is false without any listing.
                if (directoryExists)
                {
                    // FullName gives an absolute form, which the \\?\ prefix added later by the
                    // enumeration helper needs.
                    string parentDirPathStr = directoryInfo.FullName;
                    int lastSubDirNameIndex = subDirNames.Length;
                    // For a file, the last segment is left out of the directory walk and matched
                    // against the file list instead.
                    if (isForFile)
                        lastSubDirNameIndex = lastSubDirNameIndex - 1;

                    // Each pass lists one directory, so the cost grows with the number of segments
                    // beyond the prefix. The walk stops as soon as a segment is not found.
                    while (index < lastSubDirNameIndex && directoryExists)
                    {
                        directoryExists = false;
                        IEnumerable<KeyValuePair<string, string>> subDirNameKeyValues = GetSubDirsLongPath(parentDirPathStr);
                        foreach (KeyValuePair<string, string> subDirNameKeyValue in subDirNameKeyValues)
                        {
                            // Names are compared ordinally ignoring case, as the file system is
                            // case-insensitive.
                            if (String.Equals(subDirNameKeyValue.Value, subDirNames[index], StringComparison.OrdinalIgnoreCase))
                            {
                                // The key is the child's full path without the \\?\ prefix; it
                                // becomes the next directory to list.
                                parentDirPathStr = subDirNameKeyValue.Key;
                                directoryExists = true;
                                break;
                            }
                        }
                        index++;
                    }

                    if (isForFile)
                    {
                        if (directoryExists)
                        {
                            directoryExists = false;
                            // The final segment must match a file, not a subdirectory, because
                            // GetDirFilesLongPath yields only entries without the directory
                            // attribute.
                            IEnumerable<KeyValuePair<string, string>> subFileNameKeyValues = GetDirFilesLongPath(parentDirPathStr);
                            foreach (KeyValuePair<string, string> subFileNameKeyValue in subFileNameKeyValues)
                            {
                                if (String.Equals(subFileNameKeyValue.Value, subDirNames[subDirNames.Length - 1], StringComparison.OrdinalIgnoreCase))
                                {
                                    directoryExists = true;
                                    break;
                                }
                            }
                        }
                    }
                    returnExists = directoryExists;
                }
            }
            return returnExists;
        }

        /// <summary>
        /// Resolves like GetLongPathExists but returns the matching FileInfo or DirectoryInfo, and
        /// lists children through DirectoryInfo instead of the \\?\ helpers.
        /// </summary>
        static FileSystemInfo GetLongPathExistsInfo(string path, bool isForFile)
        {
            FileSystemInfo returnInfo = null;
            if (!string.IsNullOrEmpty(path))
            {
                string pathStr = path;
                // Empty segments are kept, so the rebuilt prefix regains leading backslashes:
                // "\\srv\x" splits into "", "", "srv", "x" and is rebuilt as "\", then "\\", then
                // "\\srv".
                string[] subDirNames = pathStr.Split(new char[] { '\\' });
                StringBuilder testPath = new StringBuilder(subDirNames[0]);
                for (int i = 1; i < subDirNames.Length; i++)
                {
                    // When the limit is reached, subDirNames is cut down to the segments not yet
                    // in testPath, and the walk below indexes from 0 into that remainder.
                    if (testPath.Length + subDirNames[i].Length + 1 >= MaxFilePathLength)
                    {
                        subDirNames = subDirNames.Skip(i).ToArray<string>();
                        break;
                    }
                    testPath.Append(@"\" + subDirNames[i]);
                }
                DirectoryInfo directoryInfo = new DirectoryInfo(testPath.ToString());
                bool directoryExists = directoryInfo.Exists;
                // When the prefix is not a directory and a file was asked for, the prefix itself
                // is tried as a file.
                if (isForFile && directoryExists == false)
                {
                    FileInfo finalFileInfo = new FileInfo(testPath.ToString());
                    if (finalFileInfo.Exists)
                        return finalFileInfo;
                }

                if (directoryExists)
                {
                    DirectoryInfo parentDirInfo = directoryInfo;
                    int index = 0;
                    int lastSubDirNameIndex = subDirNames.Length;
                    if (isForFile)
                        lastSubDirNameIndex = lastSubDirNameIndex - 1;

                    while (index < lastSubDirNameIndex && directoryExists)
                    {
                        directoryExists = false;
                        // Names are matched ordinally ignoring case against the entries
                        // GetDirectories returns for the current parent.
                        DirectoryInfo[] subDirsInfo = parentDirInfo.GetDirectories();
                        foreach (DirectoryInfo subDirInfo in subDirsInfo)
                        {
                            if (String.Equals(subDirInfo.Name, subDirNames[index], StringComparison.OrdinalIgnoreCase))
                            {
                                parentDirInfo = subDirInfo;
                                directoryExists = true;
                                // returnInfo tracks the deepest match so far; the check at the end
                                // clears it if any later step fails.
                                returnInfo = subDirInfo;
                                break;
                            }
                        }
                        index++;
                    }

                    if (isForFile)
                    {
                        if (directoryExists)
                        {
                            directoryExists = false;
                            // The last element of the remaining segments is the file name, matched
                            // among the files of the deepest directory found.
                            FileInfo[] subFilesInfo = parentDirInfo.GetFiles();
                            foreach (FileInfo subFileInfo in subFilesInfo)
                            {
                                if (String.Equals(subFileInfo.Name, subDirNames[subDirNames.Length - 1], StringComparison.OrdinalIgnoreCase))
                                {
                                    directoryExists = true;
                                    returnInfo = subFileInfo;
                                    break;
                                }
                            }
                        }
                    }
                    // A partial match is never returned: any failed step yields null.
                    if (!directoryExists)
                        returnInfo = null;
                }
            }
            return returnInfo;
        }

        public static IEnumerable<KeyValuePair<string, string>> GetSubDirsLongPath(string dirPath)
        {
            // "*" matches every entry; the overload filters out non-directories and the "." and
            // ".." entries.
            return GetSubDirsLongPath(dirPath, "*");
        }

        /// <summary>
        /// An iterator, so nothing runs until enumeration starts. The search handle stays open
        /// until enumeration ends or the enumerator is disposed.
        /// </summary>
        public static IEnumerable<KeyValuePair<string, string>> GetSubDirsLongPath(string dirPath, string searchPattern)
        {
            var longPath = string.Empty;
            // The prefix rule matches the other long-path helpers, so dirPath must be absolute and
            // use backslashes.
            if (dirPath.StartsWith(@"\\")) // starts with unc share reference, not supported by SL or WinRT
                longPath = @"\\?\UNC\" + dirPath.Substring(2, dirPath.Length - 2);
            else
                longPath = @"\\?\" + dirPath;

            // The search pattern follows Win32 wildcard rules for FindFirstFile, not .NET
            // globbing.
            string path = Path.Combine(longPath, searchPattern);
            Win32Native.WIN32_FIND_DATA findData;

            // Disposing the SafeSearchHandle calls FindClose, even when the caller stops
            // enumerating early.
            using (Win32Native.SafeSearchHandle findHandle = Win32Native.FindFirstFile(path, out findData))
            {
                // A missing directory or a pattern with no match gives an invalid handle, so the
                // sequence is empty and no exception is thrown.
                if (!findHandle.IsInvalid)
                {
                    do
                    {
                        // Any entry carrying the directory attribute counts, and "." and ".." are
                        // skipped so the walk never loops back on itself.
                        if ((findData.dwFileAttributes & FileAttributes.Directory) != 0 && findData.cFileName != "." && findData.cFileName != "..")
                        {
                            // The key pairs the caller's unprefixed dirPath with the entry name,
                            // and the value is the bare name used for matching.
                            yield return new KeyValuePair<string, string>(System.IO.Path.Combine(dirPath, findData.cFileName), findData.cFileName);
                        }
                    } while (Win32Native.FindNextFile(findHandle, out findData));
                }
            }
        }

        public static IEnumerable<KeyValuePair<string, string>> GetDirFilesLongPath(string dirPath)
        {
            return GetDirFilesLongPath(dirPath, "*");
        }

        /// <summary>
        /// Works like GetSubDirsLongPath with the attribute test inverted, so only entries without
        /// the directory flag are yielded.
        /// </summary>
        public static IEnumerable<KeyValuePair<string, string>> GetDirFilesLongPath(string dirPath, string searchPattern)
        {
            var longPath = string.Empty;
            if (dirPath.StartsWith(@"\\")) // starts with unc share reference, not supported by SL or WinRT
                longPath = @"\\?\UNC\" + dirPath.Substring(2, dirPath.Length - 2);
            else
                longPath = @"\\?\" + dirPath;

            string path = Path.Combine(longPath, searchPattern);
            Win32Native.WIN32_FIND_DATA findData;
            using (Win32Native.SafeSearchHandle findHandle = Win32Native.FindFirstFile(path, out findData))
            {
                if (!findHandle.IsInvalid)
                {
                    do
                    {
                        if ((findData.dwFileAttributes & FileAttributes.Directory) == 0 && findData.cFileName != "." && findData.cFileName != "..")
                        {
                            yield return new KeyValuePair<string, string>(System.IO.Path.Combine(dirPath, findData.cFileName), findData.cFileName);
                        }
                    } while (Win32Native.FindNextFile(findHandle, out findData));
                }
            }
        }

        public static long GetFileSizeLongPath(string filePath)
        {
            string longPath = string.Empty;
            if (filePath.StartsWith(@"\\")) // starts with unc share reference, not supported by SL or WinRT
                longPath = @"\\?\UNC\" + filePath.Substring(2, filePath.Length - 2);
            else
                longPath = @"\\?\" + filePath;

            Win32Native.WIN32_FILE_ATTRIBUTE_DATA fileAttributes;
            // A failed lookup returns 0, so a missing file and an empty file give the same result.
            if (!Win32Native.GetFileAttributesEx(longPath, Win32Native.GET_FILEEX_INFO_LEVELS.GetFileExInfoStandard, out fileAttributes))
                return 0;

            // The shift binds tighter than |, so this is (high << 32) | low. With high 1 and low 5
            // the size is 4294967301.
            return (long)fileAttributes.nFileSizeHigh << 32 | fileAttributes.nFileSizeLow;
        }

        /// <summary>
        /// Returns null when the attributes cannot be read. Otherwise it fills name, size and times
        /// from a single GetFileAttributesEx call.
        /// </summary>
        public static FileInfoRalvotro GetFileInfoLongPath(string filePath)
        {
            FileInfoRalvotro fileInfo = new FileInfoRalvotro();
            // FullPath keeps the caller's form without the \\?\ prefix.
            fileInfo.FullPath = filePath;

            string longPath = string.Empty;
            if (filePath.StartsWith(@"\\")) // starts with unc share reference, not supported by SL or WinRT
                longPath = @"\\?\UNC\" + filePath.Substring(2, filePath.Length - 2);
            else
                longPath = @"\\?\" + filePath;

            Win32Native.WIN32_FILE_ATTRIBUTE_DATA fileAttributes;
            if (!Win32Native.GetFileAttributesEx(longPath, Win32Native.GET_FILEEX_INFO_LEVELS.GetFileExInfoStandard, out fileAttributes))
                return null;

            fileInfo.FileName = GetFileOrDirectoryNameFromLongPath(filePath);
            fileInfo.Size = (long)fileAttributes.nFileSizeHigh << 32 | fileAttributes.nFileSizeLow;
            // Both times are converted to local time by ConvertToDateTime.
            fileInfo.CreationTime = ConvertToDateTime(fileAttributes.ftCreationTime);
            fileInfo.LastWriteTime = ConvertToDateTime(fileAttributes.ftLastWriteTime);
            return fileInfo;
        }

        /// <summary>
        /// Joins the two 32-bit halves into one 64-bit count of 100-nanosecond ticks; high 2 and
        /// low 3 give 8589934595. DateTime.FromFileTime reads that count as UTC since 1601 and
        /// returns local time.
        /// </summary>
        static DateTime ConvertToDateTime(Win32Native.FILETIME fileTime)
        {
            ulong high = fileTime.dwHighDateTime;
            uint low = fileTime.dwLowDateTime;
            high <<= 32;
            return DateTime.FromFileTime((long)(high | low));
        }

        /// <summary>
        /// kernel32 imports and the structures they fill. Field order in the structs follows the
        /// native layout, since the marshaller copies them in sequence.
        /// </summary>
        private static class Win32Native
        {
            public const int MAX_PATH = 1000;       // 260=MAX_PATH is defined on windows, but we need to support longer path names.
            public const int MAX_ALT_SIZE = 100;

            /// <summary>
            /// The Unicode entry point is needed for \\?\ paths. SetLastError is on, so failures
            /// can be read with Marshal.GetLastWin32Error.
            /// </summary>
            [DllImport("kernel32.dll", EntryPoint = "GetFileAttributesEx", SetLastError = true, CharSet = CharSet.Unicode)]
            public static extern bool GetFileAttributesEx(string lpFileName, GET_FILEEX_INFO_LEVELS fInfoLevelId, out WIN32_FILE_ATTRIBUTE_DATA fileData);

            [DllImport("kernel32.dll", EntryPoint = "CopyFile", SetLastError = false, CharSet = CharSet.Unicode)]
            public static extern bool CopyFile(string lpExistingFileName, string lpNewFileName, bool bFailIfExists);

            [DllImport("kernel32.dll", EntryPoint = "MoveFile", SetLastError = false, CharSet = CharSet.Unicode)]
            public static extern bool MoveFile(string lpExistingFileName, string lpNewFileName);

            [DllImport("kernel32.dll", EntryPoint = "DeleteFile", SetLastError = false, CharSet = CharSet.Unicode)]
            public static extern bool DeleteFile(string lpFileName);

            /// <summary>
            /// CharSet.Auto resolves to the Unicode entry point on Windows NT-family systems, which
            /// the \\?\ prefix requires.
            /// </summary>
            [DllImport("kernel32.dll", EntryPoint = "CreateDirectory", SetLastError = true, CharSet = CharSet.Auto)]
            public static extern bool CreateDirectory(String lpPathName, SECURITY_ATTRIBUTES lpSecurityAttributes);

            [DllImport("kernel32.dll", EntryPoint = "CreateFile", SetLastError = true, CharSet = CharSet.Auto)]
            public static extern SafeFileHandle CreateFile(
              String lpFileName,    // file name
              int dwDesiredAccess,          // access mode
              FileShare dwShareMode,        // share mode
              SECURITY_ATTRIBUTES securityAttrs, // Security attributes
              FileMode dwCreationDisposition,    // how to create
              int dwFlagsAndAttributes,     // file attributes
              IntPtr hTemplateFile);        // handle to template file

            /// <summary>
            /// The handle comes back wrapped in SafeSearchHandle, so FindClose runs on dispose or
            /// finalization.
            /// </summary>
            [DllImport("kernel32", EntryPoint = "FindFirstFile", SetLastError = true, CharSet = CharSet.Auto)]
            public static extern SafeSearchHandle FindFirstFile(String lpFileName, out WIN32_FIND_DATA lpFindData);

            [DllImport("kernel32", EntryPoint = "FindNextFile", SetLastError = true, CharSet = CharSet.Auto)]
            public static extern bool FindNextFile(SafeSearchHandle hFindFile, out WIN32_FIND_DATA lpFindData);

            /// <summary>
            /// Called only from SafeSearchHandle.ReleaseHandle with the raw handle value.
            /// </summary>
            [DllImport("kernel32", EntryPoint = "FindClose", SetLastError = true)]
            public static extern bool FindClose(IntPtr hFindFile);

            /// <summary>
            /// Declared as a class so that null can be passed for the pointer argument of
            /// CreateDirectory.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            public class SECURITY_ATTRIBUTES
            {
                public int nLength = 0;
                public System.IntPtr pSecurityDescriptor = new System.IntPtr();
                public int bInheritHandle = 0;
                public SECURITY_ATTRIBUTES() { }
            };

            /// <summary>
            /// Zero and -1 both count as invalid, which covers the failure value FindFirstFile
            /// returns.
            /// </summary>
            public class SafeSearchHandle : SafeHandleZeroOrMinusOneIsInvalid
            {
                /// <summary>
                /// Passing true makes the handle owned, so ReleaseHandle runs. The marshaller needs
                /// this parameterless constructor to create the wrapper for a returned handle.
                /// </summary>
                public SafeSearchHandle() : base(true) { }

                /// <summary>
                /// Returning FindClose's result tells the runtime whether the release succeeded.
                /// </summary>
                override protected bool ReleaseHandle()
                {
                    return FindClose(handle);
                }
            }

            /// <summary>
            /// The low half comes first, matching the native FILETIME order.
            /// </summary>
            public struct FILETIME
            {
                public uint dwLowDateTime;
                public uint dwHighDateTime;
            }

            /// <summary>
            /// GetFileExInfoStandard has the value 0 and selects the WIN32_FILE_ATTRIBUTE_DATA
            /// layout.
            /// </summary>
            public enum GET_FILEEX_INFO_LEVELS
            {
                GetFileExInfoStandard,
                GetFileExMaxInfoLevel
            }

            /// <summary>
            /// Filled by GetFileAttributesEx; the size is split into high and low halves, which
            /// callers join with a shift.
            /// </summary>
            public struct WIN32_FILE_ATTRIBUTE_DATA
            {
                public FileAttributes dwFileAttributes;
                public FILETIME ftCreationTime;
                public FILETIME ftLastAccessTime;
                public FILETIME ftLastWriteTime;
                public uint nFileSizeHigh;
                public uint nFileSizeLow;
            }

            /// <summary>
            /// CharSet.Auto marshals the name fields as wide characters on Windows NT-family
            /// systems.
            /// </summary>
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

                /// <summary>
                /// Sized by MAX_PATH above. With CharSet.Auto this is 1000 wide
                /// characters, not the native 260.
                /// </summary>
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
                public string cFileName;

                /// <summary>
                /// Holds the short alternate name for the entry, when one exists.
                /// </summary>
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_ALT_SIZE)]
                public string cAlternateFileName;
            }
        }

        /// <summary>
        /// Returns the text from a give file that is determined to be simple text. If other types of file's text are needed a more completed 
        /// get test function will be needed.
        /// </summary>
        /// <param name="fullFilePath"> The full path of the file to get text from. </param>
        /// <param name="cancelTok"> The cancellation token if the work should be canceled from external neans. </param>
        /// <returns> The plain text from the file, without any markup. </returns>
        public static string GetTextFromFileComplex(string fullFilePath, ExtractTextFromRtfDelegate getTextFromRtfCallback, SetTextDelegate setTextCallback, System.Threading.CancellationToken cancelTok)
        {
            // Return value constructed such that if caller uses text from return value instead of through call back, they still will know.
            string returnValue = "|=>|[";
            // "Report.Docx" gives "DOCX", and a path with no extension gives an empty string,
            // which matches none of the branches.
            var fileExtension = Path.GetExtension(fullFilePath).ToUpperInvariant().Replace(".", String.Empty);
            // For an extension not listed, fileText stays null; that null is passed to the
            // callback and returned.
            string fileText = null;

            // .docx files are read through the Open XML SDK. This branch has no try, so errors
            // opening the document reach the caller.
            if (fileExtension == "DOCX")
            {
                fileText = FileOperationsCommon.GetPlainTextFromWordOpenXMLDocFile(fullFilePath);
            }
            else if (fileExtension == "DOCX" || fileExtension == "PPTX" || fileExtension == "XLSX" || fileExtension == "PDF" ||
                        fileExtension == "DOC" || fileExtension == "PPT" || fileExtension == "ONE" || fileExtension == "HTM" || fileExtension == "HTML" ||
                        fileExtension == "MSG")
            {
                try
                {
                    // The reader is built from the path and the cancellation token and read to the
                    // end. Any failure returns the marker prefix with a bracketed message instead
                    // of throwing.
                    FileFilterReader fileFilterReader = new FileFilterReader(fullFilePath, cancelTok);
                    fileText = fileFilterReader.ReadToEnd();
                    fileFilterReader.Close();
                }
                catch (Exception ex)
                {
                    return returnValue + "File may be locked, in use, or you may not have the correct Windows Filters installed for this file type.]";
                }
            }
            else if (fileExtension == "RTF")
            {
                // A missing RTF callback is raised before the try blocks, so it reaches the caller
                // rather than becoming a marker string.
                if (getTextFromRtfCallback == null)
                    throw new System.NullReferenceException("getTextFromRtfCallback");
                try
                {
                    string rtfCapture = String.Empty;
                    try 
                    {
                        // FileShare.ReadWrite allows the read while another program holds the file
                        // open for writing.
                        FileStream rtfFileStream = new FileStream(fullFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, FileShare.ReadWrite);
                        StreamReader rtfFileReader = new StreamReader(rtfFileStream);
                        rtfCapture = rtfFileReader.ReadToEnd();
                        rtfFileReader.Close();
                    }
                    catch
                    {
                        return returnValue + "File may be locked or in use.]";
                    }
                    // Cancellation is checked after reading but before the callback's conversion,
                    // so a cancelled call skips the conversion.
                    if (cancelTok.IsCancellationRequested)
                        return String.Empty;
                    if (!String.IsNullOrEmpty(rtfCapture))
                    {
                        // The raw RTF text goes to the callback, and an empty file leaves fileText
                        // null. An exception from the callback is caught by the outer catch and
                        // becomes the locked-file marker.
                        fileText = getTextFromRtfCallback.Invoke(rtfCapture);
                    }
                }
                catch
                {
                    return returnValue + "File may be locked or in use.]";
                }
            }
            else if (fileExtension == "TXT" || fileExtension == "SQL" || fileExtension == "CS" || fileExtension == "C" || fileExtension == "CPP" || fileExtension == "H" || fileExtension == "JS")
            {
                try
                {
                    FileStream fileStream = new FileStream(fullFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                    // BOM detection is on, so a UTF-16 file with a byte-order mark decodes
                    // correctly; without a mark the shared UTF-8 encoder is used.
                    StreamReader streamReader = new StreamReader(fileStream, FileOperationsCommon.EncoderUTF8, true);
                    fileText = streamReader.ReadToEnd();
                    streamReader.Close();
                    fileStream.Close();
                }
                catch
                {
                    return returnValue + "File may be locked or in use.]";
                }
            }
            // A cancelled call returns an empty string and never calls setTextCallback. Error
            // paths return early and also skip the callback.
            if (cancelTok.IsCancellationRequested)
                return String.Empty;
            // The callback receives the same value that is returned, including null.
            if (setTextCallback != null)
                setTextCallback.Invoke(fileText);

            return fileText;
        }

        /// <summary>
        /// The parameterless UTF8Encoding emits no byte-order mark and replaces invalid bytes
        /// instead of throwing. It is a public mutable field, so replacing it changes how
        /// GetTextFromFileComplex decodes text files.
        /// </summary>
        public static UTF8Encoding EncoderUTF8 = new System.Text.UTF8Encoding();

        public static string GetPlainTextFromWordOpenXMLDocFile(string fullFilePath)
        {
            StringBuilder plainText = new StringBuilder(5000);
            OpenSettings settings = new OpenSettings();

            // The document is opened read-only and disposed when the block ends.
            using (WordprocessingDocument wordDoc = WordprocessingDocument.Open(fullFilePath, false))
            {
                // Only the body of the main document part is walked; headers, footers and notes
                // live in other parts and are not read.
                OpenXmlElement element = wordDoc.MainDocumentPart.Document.Body;
                FileOperationsCommon.GetOpenXmlElementPlainText(element, plainText);
            }

            string returnText = plainText.ToString();
            // Text from paragraphs ends with runs of newlines, which
            // ConsolidateNewLinesAndSpacesInText reduces to single blank lines.
            if (!String.IsNullOrEmpty(returnText))
                returnText = FileOperationsCommon.ConsolidateNewLinesAndSpacesInText(returnText);

            return returnText;
        }

        // Any carritage returns or runs of multiple spaces are consolidated.
        public static string ConsolidateNewLinesAndSpacesInText(string text)
        {
            // Runs of spaces become one space and runs of CR or LF become "\r\n\r\n". "a
            // b\r\n\r\nc " becomes "a b\r\n\r\nc", and a single "\n" between words also becomes a
            // blank line.
            StringBuilder consolidateText = new StringBuilder(text.Length);
            string currentChar = string.Empty;
            bool lastCharWasCR = false;
            bool lastCharWasSP = false;
            for (int i = 0; i < text.Length; i++)
            {
                currentChar = text.Substring(i, 1);
                // Only the space character counts; tabs and other whitespace pass through
                // unchanged.
                if (currentChar == " ")
                    lastCharWasSP = true;
                else if (currentChar == "\r" || currentChar == "\n")
                    lastCharWasCR = true;
                else
                {
                    // When both spaces and line breaks came before a character, the space wins: "a
                    // \r\nb" becomes "a b". Whitespace at the end of the text is dropped because
                    // it is written only before the next visible character.
                    if (lastCharWasSP)
                        consolidateText.Append(" ");
                    else if (lastCharWasCR)
                        consolidateText.Append("\r\n\r\n");
                    consolidateText.Append(currentChar);
                    lastCharWasSP = false;
                    lastCharWasCR = false;
                }
            }
            
            return consolidateText.ToString();
        }

        /// <summary>
        /// Walks the element tree depth first and appends text in document order. The switch
        /// matches on local name only, so the namespace is not checked.
        /// </summary>
        public static void GetOpenXmlElementPlainText(OpenXmlElement element, StringBuilder sb)
        {
            foreach (OpenXmlElement el in element.Elements())
            {
                switch (el.LocalName)
                {
                    // A text element's InnerText is taken whole; continue skips the recursive call
                    // at the end of the loop.
                    case "t":
                        sb.Append(el.InnerText);
                        continue;
                    // Both names produce a newline.
                    case "cr":                          // carriage return
                    case "br":                          // page break
                        sb.Append(Environment.NewLine);
                        continue;
                    case "tab":                         // tab character
                        sb.Append("\t");
                        continue;
                    case "p":                           // new pargraph mark
                        // A paragraph's children are read first, then
                        // AppendLine(Environment.NewLine) adds two newlines, so the paragraph "Hi"
                        // becomes "Hi" followed by two line breaks.
                        FileOperationsCommon.GetOpenXmlElementPlainText(el, sb);
                        sb.AppendLine(Environment.NewLine);
                        continue;
                }
                // Any other element, such as a run or table cell, is recursed into so that nested
                // text is reached.
                FileOperationsCommon.GetOpenXmlElementPlainText(el, sb);
            }
        }

        /// <summary>
        /// Returns the raw XML of the main document part, or null if the file cannot be opened or
        /// read; every exception is swallowed.
        /// </summary>
        public static string GetWordOpenXMLDocFromFile(string fullFilePath)
        {
            string extractText = null;
            try
            {
                // Open the word document (not editable).
                using (WordprocessingDocument wordDoc = WordprocessingDocument.Open(fullFilePath, false))
                {
                    try
                    {
                        // The part stream is read as text with the StreamReader's default encoding
                        // detection.
                        using (StreamReader openXmlStreamReader = new StreamReader(wordDoc.MainDocumentPart.GetStream()))
                        {
                            extractText = openXmlStreamReader.ReadToEnd();
                        }
                    }
                    catch { wordDoc.Dispose(); }
                }
            }
            catch (System.IO.FileFormatException fex)
            {
            }
            catch (Exception ex)
            {
            }
            return extractText;
        }

        /// <summary>
        /// Classifies a tag fragment as captured by GetPlainTextFromOpenXMLDocument, running from
        /// '&lt;' to the first space or '&gt;' inclusive. isInTag is true when the fragment ended
        /// at a space, meaning attributes follow before '&gt;'. "&lt;w:p " gives ParagraphStart
        /// with true, and "&lt;w:p&gt;" gives ParagraphStart with false.
        /// </summary>
        public static DocumentAspectTypes GetXMLTagType(string typeText, out bool isInTag)
        {
            string sp = " ";
            // Upper-casing makes the match case-insensitive, but the prefix must still be exactly
            // "w:".
            typeText = typeText.ToUpperInvariant();

            // Every bare <w:sdt> block is treated as a table of contents; a w:sdt tag with
            // attributes falls through to Unknown.
            if (typeText == "<W:SDT>")
            {
                isInTag = false;
                return DocumentAspectTypes.TableOfContentsStart;
            }
            else if (typeText == "</W:SDT>")
            {
                isInTag = false;
                return DocumentAspectTypes.TableOfContentsEnd;
            }
            else if (typeText == "<W:P" + sp)
            {
                isInTag = true;
                return DocumentAspectTypes.ParagraphStart;
            }
            else if (typeText == "<W:P>")
            {
                isInTag = false;
                return DocumentAspectTypes.ParagraphStart;
            }
            else if (typeText == "</W:P>")
            {
                isInTag = false;
                return DocumentAspectTypes.ParagraphEnd;
            }
            else if (typeText == "<W:T" + sp)
            {
                isInTag = true;
                return DocumentAspectTypes.TextInParagraphStart;
            }
            else if (typeText == "<W:T>")
            {
                isInTag = false;
                return DocumentAspectTypes.TextInParagraphStart;
            }
            else if (typeText == "<W:PSTYLE" + sp)
            {
                isInTag = true;
                return DocumentAspectTypes.TextStyleChangeAreaStart;
            }
            else if (typeText == "<W:R" + sp)
            {
                isInTag = true;
                return DocumentAspectTypes.TextStyleChangeAreaStart;
            }
            else if (typeText == "<W:R>")
            {
                isInTag = false;
                return DocumentAspectTypes.TextStyleChangeAreaStart;
            }
            else if (typeText == "</W:R>")
            {
                isInTag = false;
                return DocumentAspectTypes.TextStyleChangeAreaEnd;
            }
            else if (typeText == sp + "VAL=\"")
            {
                isInTag = true;
                return DocumentAspectTypes.StyleChangeValue;
            }
            else if (typeText == "<W:B/>")
            {
                isInTag = false;
                return DocumentAspectTypes.Bold;
            }
            else if (typeText == "<W:I/>")
            {
                isInTag = false;
                return DocumentAspectTypes.Italic;
            }
            else if (typeText == "<W:HIGHLIGHT" + sp)
            {
                isInTag = true;

                return DocumentAspectTypes.Highlighted;
            }
            else if (typeText == "<W:COLOR" + sp)
            {
                isInTag = true;
                return DocumentAspectTypes.ForeColorChange;
            }
            else
            {
                // Unknown fragments, "</w:t>" among them, report isInTag as true until the next
                // '>' clears it.
                isInTag = true;
                return DocumentAspectTypes.Unknown;
            }
        }

        /// <summary>
        /// Scans WordprocessingML one character at a time. Tags are classified with GetXMLTagType,
        /// the text inside each w:t element is split into words, and the words are appended with
        /// spaces, or with "\r\n" after a run's last word. A short last word is held so it can join
        /// the next run in the same paragraph, and text inside table-of-contents blocks is skipped.
        /// </summary>
        public static string GetPlainTextFromOpenXMLDocument(string xmlDoc)
        {
            // A third of the XML length is only an initial capacity hint.
            StringBuilder returnPlainText = new StringBuilder((xmlDoc.Length / 3));
            string nxtChr = string.Empty;
            string space = " ";
            string quoteMark = "\"";
            // Any of these characters ends a word and is not copied to the output. A hyphen right
            // after a single character is kept: "e-mail" stays whole, while "co-op" splits into
            // "co" and "op".
            string wordStopper = " .,\t-_()+…{}[]=@!/?<>;~˜:\"|*”&~*#”“\"\r\n\\";
            UInt16 charCount = 0;
            int charPos = 0;
            string prevWord = null;
            // styleNum counts paragraph ends, and prevStyleNum records the paragraph in which a
            // word was held, so a held word joins only text from the same paragraph.
            int prevStyleNum = 0;
            int styleNum = 0;
            StringBuilder tagValueBlock = null;
            StringBuilder xmlTagBlock = null;
            DocumentAspectTypes tagProp = DocumentAspectTypes.Unknown;
            StringBuilder tmpWordBuilder = new StringBuilder(20);
            // These flags carry the scanner's state from one character to the next;
            // markEndOfUnknownTag is set inside run and paragraph-style tags, which is where
            // quoted values are read.
            bool isTOC = false;
            bool inWord = false;
            bool possibleOneWord = false;
            bool endOfTextFound = false;
            bool markEndOfUnknownTag = false;
            bool inUnknownTag = false;
            bool inForeColorTag = false;
            // The inner loops below advance i themselves, so one pass of this loop can consume a
            // whole tag or a whole text run.
            for (int i = 0; i < xmlDoc.Length; i++)
            {
                nxtChr = xmlDoc.Substring(i, 1);

                // On '<' the tag name is captured into xmlTagBlock. inUnknownTag then takes the
                // isInTag result, so it stays true only when attributes follow.
                if (nxtChr == "<")
                {
                    inUnknownTag = true;
                    xmlTagBlock = new StringBuilder(10);
                    xmlTagBlock.Append(nxtChr);
                    nxtChr = string.Empty;
                    // Reading stops at the first space or '>' (both kept) or at the end of input,
                    // and i is left on that last character.
                    while ((nxtChr != space && (nxtChr != ">")) && (i < xmlDoc.Length))
                    {
                        i++;
                        if (i < xmlDoc.Length)
                        {
                            nxtChr = xmlDoc.Substring(i, 1);
                            xmlTagBlock.Append(nxtChr);
                        }
                    }
                    if (xmlTagBlock.Length > 0)
                    {
                        tagProp = GetXMLTagType(xmlTagBlock.ToString(), out inUnknownTag);
                    }
                }
                else if (nxtChr == ">")
                {
                    // This '>' closes an attribute-bearing tag. For "<w:t
                    // xml:space=\"preserve\">Hi</w:t>", the fragment "<w:t " sets possibleOneWord,
                    // and this '>' turns it into a text start so reading begins on the next
                    // character.
                    inUnknownTag = false;
                    if (possibleOneWord == true)
                        tagProp = DocumentAspectTypes.TextInParagraphStart;
                    if (inForeColorTag == true)
                        inForeColorTag = false;
                }
                else if (nxtChr != space && i != (xmlDoc.Length - 1))
                {
                    if (nxtChr == quoteMark)
                    {
                        // Quoted values are read only while inside a run or paragraph-style tag,
                        // or a color tag, that is still open. For "<w:pStyle w:val=\"Heading1\"/>"
                        // the value Heading1 is captured without its quotes.
                        if (markEndOfUnknownTag || inForeColorTag)
                        {
                            if (inUnknownTag)
                            {
                                nxtChr = string.Empty;
                                tagValueBlock = new StringBuilder(10);
                                // i is left on the closing quote, so the value's characters are
                                // not scanned again.
                                while ((nxtChr != quoteMark) && (i < xmlDoc.Length))
                                {
                                    i++;
                                    if (i < xmlDoc.Length)
                                    {
                                        nxtChr = xmlDoc.Substring(i, 1);
                                        if (nxtChr != quoteMark)
                                        {
                                            tagValueBlock.Append(nxtChr);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // The captured value, upper-cased, is visible only for this pass; it is cleared at
                // the end of the loop.
                string colorTag = String.Empty;
                if (tagValueBlock != null)
                    colorTag = tagValueBlock.ToString().ToUpperInvariant();

                // At most one branch runs per pass. The tag type from this pass is tested first,
                // then the captured value.
                if (tagProp == DocumentAspectTypes.ParagraphStart)
                {
                }
                else if (tagProp == DocumentAspectTypes.ParagraphEnd)
                {
                    // A word held from the previous run is written at paragraph end with a
                    // trailing space, so it is not lost when no further text follows.
                    if (!String.IsNullOrEmpty(prevWord))
                    {
                        returnPlainText.Append(prevWord.Trim() + " ");
                        prevWord = null;
                    }
                    markEndOfUnknownTag = false;
                    styleNum++;
                }
                else if (tagProp == DocumentAspectTypes.TextInParagraphStart)
                {
                    // "<w:t>" starts reading at once; "<w:t " waits for its closing '>' via
                    // possibleOneWord.
                    if (!inUnknownTag)
                    {
                        inWord = true;
                        possibleOneWord = false;
                    }
                    else if (inUnknownTag == true)
                        possibleOneWord = true;
                }
                else if (tagProp == DocumentAspectTypes.TextInParagraphEnd)
                {
                    inWord = false;
                }
                else if (tagProp == DocumentAspectTypes.TextStyleChangeAreaStart)
                {
                    // Opening a run or paragraph style enables reading of quoted values; "</w:r>"
                    // disables it.
                    markEndOfUnknownTag = true;
                }
                else if (tagProp == DocumentAspectTypes.TextStyleChangeAreaEnd)
                {
                    markEndOfUnknownTag = false;
                }
                else if (tagProp == DocumentAspectTypes.Bold)
                {
                }
                else if (tagProp == DocumentAspectTypes.Italic)
                {
                }
                else if (tagProp == DocumentAspectTypes.Highlighted)
                {
                }
                else if (tagProp == DocumentAspectTypes.ForeColorChange)
                {
                    // The flag stays set until the next '>' or until a quoted value of 000000 is
                    // read while the tag is still open.
                    inForeColorTag = true;

                }
                else if (inForeColorTag == true && inUnknownTag != false && colorTag != null && colorTag == "000000")
                {
                    inForeColorTag = false;
                }
                else if (markEndOfUnknownTag == true && colorTag != null && colorTag == "TITLE")
                {
                }
                else if (markEndOfUnknownTag == true && colorTag != null && colorTag == "SUBTITLE")
                {
                }
                else if (markEndOfUnknownTag == true && colorTag != null && colorTag.Contains("HEADING"))
                {
                }
                else if (markEndOfUnknownTag == true && colorTag != null && colorTag == "LISTPARAGRAPH")
                {
                }
                else if (markEndOfUnknownTag == true && colorTag != null && colorTag == "HYPERLINK")
                {
                }
                else if (tagProp == DocumentAspectTypes.TableOfContentsStart)
                {
                    // While isTOC is set, words are read but neither written nor held, so
                    // table-of-contents text is dropped.
                    isTOC = true;
                }
                else if (tagProp == DocumentAspectTypes.TableOfContentsEnd)
                {
                    isTOC = false;
                }

                // Reads the text run starting from the character after the current one, and
                // continues until "</w:t>" or the end of input.
                if (inWord == true)
                {
                    // wpBreaks counts the characters read in this run. A held word is merged only
                    // when wpBreaks is 0, meaning the run's very first character continues it.
                    int wpBreaks = 0;
                    while ((!endOfTextFound && (i + 1) < xmlDoc.Length))
                    {
                        i++;
                        nxtChr = xmlDoc.Substring(i, 1);

                        // The closing tag is found by a case-insensitive six-character look ahead.
                        // Adding 5 leaves i on its '>', so the outer loop resumes after the tag.
                        if (nxtChr == "<" && xmlDoc.Substring(i, 6).ToUpperInvariant() == "</W:T>")
                        {
                            endOfTextFound = true;
                            inWord = false;
                            i = i + 5;

                        }

                        if (!endOfTextFound && i < xmlDoc.Length)
                        {
                            // For example, runs "Hel" and "lo" in one paragraph: "Hel" was held,
                            // the first 'l' here pulls it in, and the run ends as "Hello".
                            if (!wordStopper.Contains(nxtChr) || (nxtChr == "-" && tmpWordBuilder.Length == 1))
                            {
                                if (wpBreaks == 0 && prevStyleNum == styleNum && prevWord != null && prevWord.Length > 0)
                                {
                                    charCount--;
                                    charPos--;
                                    tmpWordBuilder.Append(prevWord);
                                    prevWord = null;
                                }
                                tmpWordBuilder.Append(nxtChr);
                            }
                            else
                            {
                                // A stopper as the run's first character still attaches the held
                                // word, which is then written before the stopper is dropped.
                                if (wpBreaks == 0 && prevStyleNum == styleNum && prevWord != null && prevWord.Length > 0)
                                {
                                    charCount--;
                                    charPos--;
                                    tmpWordBuilder.Append(prevWord);
                                }
                                string tmpWord = tmpWordBuilder.ToString();
                                if (tmpWord == space)
                                    tmpWord = string.Empty;
                                // Each completed word is written trimmed and followed by a space;
                                // nothing is written inside a table of contents.
                                if (tmpWord != null && tmpWord.Length > 0 && !isTOC)
                                {
                                    charCount++;

                                    returnPlainText.Append(tmpWord.Trim() + space);
                                    prevWord = null;
                                }
                                tmpWordBuilder.Clear();
                            }
                        }
                        else
                        {
                            // Reached when the run has ended. The last word is either written
                            // followed by "\r\n" or held for the next run.
                            if (tmpWordBuilder != null && tmpWordBuilder.Length > 0 && !String.IsNullOrEmpty(tmpWordBuilder.ToString().Trim()))
                            {
                                string tmpWord = tmpWordBuilder.ToString();
                                if (tmpWord == space)
                                    tmpWord = string.Empty;
                                if (tmpWord != null && tmpWord.Length > 0 && !isTOC)
                                {
                                    charCount++;
                                    bool markPrevWord = false;
                                    // The word is held when it has three or fewer characters, or
                                    // when "bookmarkStart" appears within the next 30 characters.
                                    // Within 30 characters of the document's end it is always
                                    // written.
                                    if (i + 30 < xmlDoc.Length)
                                    {
                                        if (endOfTextFound)
                                        {
                                            if (xmlDoc.Substring(i, 30).ToUpperInvariant().Contains("BOOKMARKSTART"))
                                                markPrevWord = true;
                                            else if (tmpWord.Length <= 3)
                                                markPrevWord = true;
                                        }
                                    }
                                    if (!markPrevWord)
                                        returnPlainText.Append(tmpWord.Trim() + "\r\n");

                                    if (markPrevWord)
                                    {
                                        // Storing the paragraph number lets the next run, and the
                                        // paragraph-end flush, tell whether the held word still
                                        // belongs to the current paragraph.
                                        prevWord = tmpWord;
                                        prevStyleNum = styleNum;
                                    }
                                }
                                tmpWordBuilder.Clear();
                            }
                        }
                        // Incremented once per character read, including the character that starts
                        // the closing tag.
                        wpBreaks++;
                    }
                    // Cleared after every run so the next attribute-bearing text tag must set it
                    // again.
                    possibleOneWord = false;
                }
                if (tagValueBlock != null)
                {
                    // A captured value is kept for only one pass, so a later tag cannot see it.
                    if (tagValueBlock.Length > 0)
                        tagValueBlock = null;
                }
                // Resetting the tag type each pass makes each tag's action run once, on the pass
                // that read it.
                if (tagProp != DocumentAspectTypes.Unknown)
                    tagProp = DocumentAspectTypes.Unknown;

                if (tagProp == DocumentAspectTypes.ParagraphStart && inUnknownTag == false)
                {
                    inWord = false;
                }
                // Cleared so the next text run's read loop is not skipped.
                endOfTextFound = false;
            }
            return returnPlainText.ToString();
        }
        #endregion
    }
}
