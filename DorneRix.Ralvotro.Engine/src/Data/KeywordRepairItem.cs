/*
 * Holds one file or topic whose keywords may be repaired, with its path, keyword string,
 * back-slash count, time stamp, fix type and last modified time, all set together by the
 * constructor.
 */
using System;

namespace DorneRix.Ralvotro.Engine.Data
{
    /// <summary>
    /// An item or topic whose keywords are considered for repair
    /// </summary>
    public class KeywordRepairItem
    {
        public string Name { get; set; }

        public string FileDirPath { get; set; }

        public bool IsTopic { get; set; }

        public string Keywords { get; set; }

        /// <summary>
        /// Path depth counted in back slashes; the back-slash sorter places shallower entries first
        /// among topics and among items.
        /// </summary>
        public int BackSlashCount { get; set; }

        /// <summary>
        /// For entries on the same path, the path-and-date sorter puts newer time stamps first.
        /// </summary>
        public DateTime TimeStamp { get; set; }

        public KeywordRepairFixType FixedType { get; set; }

        public DateTime LastModifiedTime { get; set; }

        public KeywordRepairItem(string setName, bool setIsTopic, string setFileDirPath, int setBackSlashCount, string setKeywords, DateTime setTimeStamp, KeywordRepairFixType setFixedType, DateTime setLastModifiedTime)
        {
            Name = setName;
            FileDirPath = setFileDirPath;
            IsTopic = setIsTopic;
            Keywords = setKeywords;
            BackSlashCount = setBackSlashCount;
            TimeStamp = setTimeStamp;
            FixedType = setFixedType;
            LastModifiedTime = setLastModifiedTime;
        }
    }
}
