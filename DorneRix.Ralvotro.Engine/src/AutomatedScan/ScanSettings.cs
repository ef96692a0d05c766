/*
 * Carries one scan's choices: the scan type, which sources to read and whether to read their
 * content as well, the directories to scan, e-mail limits and cache options, and the cancellation
 * token for the run. Every member is a plain settable property, so callers fill in only what they
 * need after construction.
 */
#region Using Directives

using System.Collections.Generic;
using System.Threading;

using DorneRix.Ralvotro.CommonAnalytics;

#endregion

namespace DorneRix.Ralvotro.Engine.AutomatedScan
{
    public class ScanSettings
    {
        #region Constructor

        public ScanSettings()
        {
            // A new object defaults to a partial scan. Every flag starts false, MaxNumEmailsToScan
            // starts at zero and the directory collections start null. CancelToken starts at its
            // default, which never signals cancellation.
            this.ScanType = ScanType.PartialScan;
        }

        #endregion

        #region Property Methods

        public bool UseTestFiles { get; set; }

        public ScanType ScanType { get; set; }

        /// <summary>
        /// These collections can stay null unless a caller assigns them, so readers must check for
        /// null before enumerating.
        /// </summary>
        public ICollection<string> FileScanDirectories { get; set; }

        public ICollection<string> FileScanContentDirectories { get; set; }

        public string IEFavoritesScanDirectory { get; set; }

        public bool ScanFileDirs { get; set; }

        public bool ScanFileContent { get; set; }

        public bool CreateNewTopicForRootOfScannedFileDirs { get; set; }

        public bool ScanIEFavorites { get; set; }

        public bool ScanFirefoxFavorites { get; set; }

        public bool ScanChromeFavorites { get; set; }

        public bool ScanOutlookTasks { get; set; }

        public bool ScanTaskContent { get; set; }

        public bool ScanOutlookContacts { get; set; }

        public bool ScanOutlookGlobalAddressList { get; set; }

        public bool ScanOutlookNotes { get; set; }

        public bool ScanNotesContent { get; set; }

        public bool ScanOutlookCalendar { get; set; }

        public bool ScanCalendarContent { get; set; }

        public bool ScanOutlookEmail { get; set; }

        public bool ScanEvernote { get; set; }

        public bool ScanEvernoteContent { get; set; }

        public bool ScanEmailContent { get; set; }

        public int MaxNumEmailsToScan { get; set; }

        public bool ScanDeletedEmail { get; set; }

        public bool ScanContentAllAccounts { get; set; }

        public bool BuildNewEmailFile { get; set; }

        public bool ReadInNewEmails { get; set; }

        /// <summary>
        /// A token left at its default makes IsCancellationRequested always false and
        /// ThrowIfCancellationRequested never throw.
        /// </summary>
        public CancellationToken CancelToken { get; set; }

        #endregion
    }
}
