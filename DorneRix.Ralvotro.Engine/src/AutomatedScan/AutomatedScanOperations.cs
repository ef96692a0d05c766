/*
 * Holds plain data records for the scanner: the result of writing an email cache file, one record
 * parsed from such a file, and a scan job waiting in a queue. The types share no state and need no
 * call order. Only the parsed record has behaviour, a reset back to the state of a new instance.
 */
using System;
using DorneRix.Ralvotro.WCFSharedContracts;


namespace DorneRix.Ralvotro.Engine.AutomatedScan
{
    
        public class EmailCacheFileInfo
        {
            public bool WrittenSuccessfully { get; set; }
            public int CountOfRecords { get; set; }
            public bool FileInUse { get; set; }
        }

    public class OutlookCacheFileRecord
    {
        /// <summary>
        /// Starts as Mail, so a record whose type is never assigned reads as Mail rather than the
        /// enum's zero value.
        /// </summary>
        private OutlookFullTextItemTypes itemType = OutlookFullTextItemTypes.Mail;

        public long RecStartStreamPos { get; set; }
        public string RecordStart { get; set; }
        public bool RecStartDetected { get; set; }
        public DateTime? CreateDate { get; set; }
        public OutlookFullTextItemTypes ItemType
        {
            get
            {
                return itemType;
            }
            set
            {
                itemType = value;
            }
        }

        public string FolderEntryId { get; set; }
        public int EntryIndex { get; set; }
        public string EntryId { get; set; }
        public string ItemSubject { get; set; }
        public string ContextPath { get; set; }
        public string Keywords { get; set; }
        public string ItemText { get; set; }
        public bool HasAttachments { get; set; }
        public string RecordEnd { get; set; }
        public bool RecEndDetected { get; set; }

        /// <summary>
        /// Resets every property to what a fresh instance holds, including ItemType back to Mail,
        /// so a reused instance carries nothing over from the previous record.
        /// </summary>
        public void Clear()
        {
            RecStartStreamPos = 0;
            RecordStart = null;
            RecStartDetected = false;
            CreateDate = null;
            ItemType = OutlookFullTextItemTypes.Mail;
            FolderEntryId = null;
            EntryIndex = 0;
            EntryId = null;
            ItemSubject = null;
            ContextPath = null;
            Keywords = null;
            ItemText = null;
            RecordEnd = null;
            RecEndDetected = false;
            HasAttachments = false;
        }
    }

    public class QueuedScanJob
    {
        public bool MarkedForDelete { get; set; }
        public int QueueID { get; set; }
        public int Priority { get; set; }
        public bool IsContentChangeSpecific { get; set; }

        public ScanSettings ScanSettings { get; set; }
        public int IgnoreTypesScannedWithinLastNMinutes { get; set; }
        /// <summary>
        /// Unlike CreateDate this is not nullable, so an unset job reports DateTime.MinValue rather
        /// than null.
        /// </summary>
        public DateTime TimeScanned { get; set; }
    }
}
