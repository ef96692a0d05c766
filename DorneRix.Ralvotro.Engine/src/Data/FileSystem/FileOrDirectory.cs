/*
 * Holds one listed file or folder: its name, full path, size, dates, whether it is a folder, a
 * link to a stored info object by id or by object, match data, and an error flag with a message
 * for display. One constructor takes every value ready-made and never touches the disk. The other
 * reads the values from the disk through the long-path file info helper, and uses the folder-size
 * helper for folders. Both constructors start the possible-match list empty.
 */
using System;
using System.Collections.Generic;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.Engine.Data.FileSystem
{
    /// <summary>
    /// Represents a file system object either file or folder
    /// </summary>
    public class FileOrDirectory
    {
        private long infoObjectId = 0;     // InfoObject table id for this item
        /// <summary>
        /// Stays null until a caller assigns it, because neither constructor sets it; infoObjectId
        /// likewise stays 0.
        /// </summary>
        private InfoObjectRalvotro infoObject = null;
        private long size;
        private bool isDir;
        /// <summary>
        /// MinValue marks a date that was never read; the path constructor leaves both dates at
        /// MinValue when the file info lookup returns null.
        /// </summary>
        private DateTime dateModified = DateTime.MinValue;
        private DateTime dateCreated = DateTime.MinValue;
        private bool findAnywhere = false;
        private List<string> possibleMatches = null;
        public ICollection<string> PossibleMatches
        {
            get
            {
                return possibleMatches;
            }
            // Any other collection type is copied into a List<string>; null leaves the field null.
            set
            {
                possibleMatches = value == null ? null : (value as List<string> ?? new List<string>(value));
            }
        }
        public bool FindAnywhere
        {
            get
            {
                return findAnywhere;
            }
            set
            {
                findAnywhere = value;
            }
        }

        public DateTime DateCreated
        {
            get
            {
                return dateCreated;
            }

            set
            {
                dateCreated = value;
            }
        }

        public InfoObjectRalvotro InfoObject
        {
            get
            {
                return infoObject;
            }

            set
            {
                infoObject = value;
            }
        }

        private string fileDirName = string.Empty;

        public string FileDirName
        {
            get { return fileDirName; }
            set { fileDirName = value; }
        }
        private string fileDirPath = string.Empty;
        public string FullPath
        {
            get { return fileDirPath; }
            set { fileDirPath = value; }
        }
        public bool IsDir
        {
            get { return isDir; }
            set { isDir = value; }
        }

        public long Size
        {
            get { return size; }
            set { size = value; }
        }

        /// <summary>
        /// Neither constructor sets these, so ErrorEncountered starts false and Message starts null
        /// until a caller assigns them.
        /// </summary>
        public bool ErrorEncountered { get; set; }
        public string Message { get; set; }

        public DateTime DateModified
        {
            get { return dateModified; }
            set { dateModified = value; }
        }

        public long InfoObjectId
        {
            get { return infoObjectId; }
            set { infoObjectId = value; }
        }

        /// <summary>
        /// Stores the given values as they are, so the caller must pass a name and full path that
        /// agree.
        /// </summary>
        public FileOrDirectory(string setName, string setPath, long setSize, bool setIsDir, DateTime setDateModified, DateTime setDateCreated)
        {
            fileDirName = setName;
            fileDirPath = setPath;    // This is full path including name
            size = setSize;
            isDir = setIsDir;
            dateModified = setDateModified;
            dateCreated = setDateCreated;

            PossibleMatches = new List<string>();
        }

        /// <summary>
        /// If the file info lookup returns null, the object keeps an empty name and path, size 0
        /// and MinValue dates, and IsDir stays false even when a folder was meant.
        /// </summary>
        public FileOrDirectory(string itemPath, bool isFile)
        {
            // Parameter: 'string' that represent Full Path
            // Parameter: 'isFile' - if true it is a file, otherwise a directory
            // Get the name first
            FileInfoRalvotro fi = FileOperationsCommon.GetFileInfoLongPath(itemPath);
            if (fi != null)
            {
                fileDirName = fi.FileName;
                fileDirPath = itemPath;
                if (isFile)
                {
                    if (fi != null)
                    {
                        size = fi.Size;
                        dateModified = fi.LastWriteTime;
                        dateCreated = fi.CreationTime;
                    }
                    isDir = false;
                }
                else
                {
                    // A folder's size comes from the folder-size helper and not from the file
                    // info, while its dates still come from the file info.
                    size = FileOperations.GetDirSize(itemPath);
                    isDir = true;
                    dateModified = fi.LastWriteTime;
                    dateCreated = fi.CreationTime;
                }
            }

            possibleMatches = new List<string>();
        }
    }
}
