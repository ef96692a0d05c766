using System;
using System.Collections.Generic;

namespace DorneRix.Akin.CommonTypes
{
    /// <summary>
    /// Only those with access to the DynamicProcessing project can see what this is taken from.
    /// </summary>
	public class FileOrDirectory
	{
        private string fileDirName = string.Empty;
        private string fileDirPath = string.Empty;
        private long infoObjectId = 0L;
        private object infoObject = null;
        private long size = 0L;
        private bool isDir = false;
        private DateTime dateModified;
        private DateTime dateCreated;
        private bool findAnywhere = false;
        private List<string> possibleMatches;

        public List<FileInfoType> FileInfoTypes { get; set; }

        public ICollection<string> PossibleMatches
        {
            get { return this.possibleMatches; }
            set { this.possibleMatches = value == null ? null : (value as List<string> ?? new List<string>(value)); }
        }

        public bool FindAnywhere
        {
            get { return this.findAnywhere; }
            set { this.findAnywhere = value; }
        }

        public DateTime DateCreated
        {
            get { return this.dateCreated; }
            set { this.dateCreated = value; }
        }

        public object InfoObject
        {
            get { return this.infoObject; }
            set { this.infoObject = value; }
        }

        public string FileDirName
        {
            get { return this.fileDirName;}
            set { this.fileDirName = value; }
        }

        public string FullPath
        {
            get { return this.fileDirPath; }
            set { this.fileDirPath = value; }
        }

        public bool IsDir
        {
            get { return this.isDir; }
            set { this.isDir = value; }
        }

        public long Size
        {
            get { return this.size; }
            set { this.size = value; }
        }
        
        public bool ErrorEncountered { get; set; }

        public string Message { get; set; }

        public DateTime DateModified
        {
            get { return this.dateModified; }
            set { this.dateModified = value; }
        }

        /// <summary>
        /// this is the Id of the object the user wants returned from the data store. 
        /// It's used when returning information to a 'FILE_WRAPPER' (used in DynamicPanel) that was created based 
        /// on information retrieved with the 'SECURITY_RETREIVAL_BLOB' object - so a path can then be returned to the client,
        /// then the client creates an obfuscated SECURITY_RETREIVAL_BLOB from the Id that is intended for the data store.
        /// </summary>
        public long InfoObjectId
        {
            get { return this.infoObjectId; }
            set { this.infoObjectId = value; }
        }

        public FileOrDirectory(string setName,
                               string setPath,
                               long setSize,
                               bool setIsDir,
                               DateTime setDateModified,
                               DateTime setDateCreated)
		{   
			this.fileDirName = setName;
			this.fileDirPath = setPath;
            this.size = setSize;
			this.isDir = setIsDir;
			this.dateModified = setDateModified;
            this.dateCreated = setDateCreated;
            this.PossibleMatches = new List<string>();
		}

        public FileOrDirectory(string itemPath, bool isFile, FileInfoAkin fi)
        {
            if (fi != null)
            {
                this.fileDirName = fi.FileName;
                this.fileDirPath = itemPath;
                this.size = fi.Size;
                this.dateModified = fi.LastWriteTime;
                this.dateCreated = fi.CreationTime;

                if (isFile)
                {
                    this.isDir = false;
                    FileInfoTypes = fi.FileInfoTypes;
                }
                else
                {
                    this.isDir = true;
                }
            }

            this.possibleMatches = new List<string>();
        }

        public void InitFileInfo()
        {
        }
	}
}
