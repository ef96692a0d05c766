/*
 * Mutable record of update-related values, all held as text except SystemTime, with no parsing or
 * checking of its own. The constructor sets every string property to empty, so readers see null
 * only if a caller later assigns it. SystemTime is not set there and keeps DateTime's default,
 * DateTime.MinValue, until assigned.
 */
using System;

namespace DorneRix.Ralvotro.Engine.ProductManagement
{
    public class SystemInfo
    {
        public DateTime SystemTime
        {
            get;
            set;
        }

        public string UpdaterVersion
        {
            get;
            set;
        }

        public string ApplicationVersion
        {
            get;
            set;
        }

        public string DownloadLocation
        {
            get;
            set;
        }

        public string UpdateFileName
        {
            get;
            set;
        }

        public string UpdateFileHash
        {
            get;
            set;
        }
        
        public string UpdateMsiFileName
        {
            get;
            set;
        }

        public string UpdateMsiFileHash
        {
            get;
            set;
        }

        public string UpdateInitFileName
        {
            get;
            set;
        }

        public string UpdateInitFileHash
        {
            get;
            set;
        }
        
        public string ServerStatus
        {
            get;
            set;
        }

        public string PostStatus
        {
            get;
            set;
        }

        /// <summary>
        /// The interval is stored as text, so any numeric value has to be parsed by callers; an
        /// unset instance holds an empty string, not zero.
        /// </summary>
        public string CheckInterval
        {
            get;
            set;
        }

        /// <summary>
        /// Also kept as text rather than bool, so callers decide how to read it; an empty string is
        /// the default.
        /// </summary>
        public string MandatoryUpdate
        {
            get;
            set;
        }

        public string ReleaseNotes
        {
            get;
            set;
        }

        public SystemInfo()
        {
            UpdaterVersion = string.Empty;
            ApplicationVersion = string.Empty;
            DownloadLocation = string.Empty;
            UpdateFileName = string.Empty;
            UpdateFileHash = string.Empty;
            UpdateMsiFileName = string.Empty;
            UpdateMsiFileHash = string.Empty;
            UpdateInitFileName = string.Empty;
            UpdateInitFileHash = string.Empty;
            ServerStatus = string.Empty;
            PostStatus = string.Empty;
            CheckInterval = string.Empty;
            MandatoryUpdate = string.Empty;
            ReleaseNotes = string.Empty;
        }
    }
}
