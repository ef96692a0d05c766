/*
 * Carries a file's name, full path, size, last-write time and creation time as plain settable
 * properties.
 */
using System;
using System.Linq;

namespace DorneRix.Ralvotro.CommonTypes
{
    /// <summary>
    /// This is just the essential file info that would typically be returned from a file search.
    /// </summary>
    public class FileInfoRalvotro
    {
        #region Properties

        public string FileName { get; set; }

        public string FullPath { get; set; }

        public Int64 Size { get; set; }
        
        public DateTime LastWriteTime { get; set; }
        
        public DateTime CreationTime { get; set; }

        #endregion Properties
    }
}
