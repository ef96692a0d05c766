// One Outlook item's record for the content (cache) file, held in a batch until the batch is written.
using System;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace OutlookAddIn
{
    /// <summary>
    /// AddContentItem fills a batch with these when it is not writing at once.
    /// WriteContentBatchToMemoryStream then writes each one as a content record and clears the
    /// list.
    /// </summary>
    public class BatchContentItem
    {
        public OutlookFullTextItemTypes ItemType { get; set; }
        public string FolderEntryId { get; set; }
        /// <summary>
        /// One-based position of the item in its folder's Items collection, taken from the scan
        /// loop.
        /// </summary>
        public int EntryIndex { get; set; }
        public string EntryId { get; set; }
        public string ItemSubject { get; set; }
        public string KeyWords { get; set; }
        /// <summary>
        /// Terms from ParseContentForIndexing. AddContentItem only batches items whose text is not
        /// null or empty.
        /// </summary>
        public string ItemText { get; set; }
        /// <summary>
        /// For emails this is the sent time when the account user sent the mail, and the received
        /// time otherwise.
        /// </summary>
        public DateTime CreationDateTime { get; set; }
        public string ContextPath { get; set; }
        public bool HasAttachments { get; set; }

        public BatchContentItem(OutlookFullTextItemTypes itemType, string folderEntryId, int entryIndex, string entryId, string itemSubject, string keyWords, string itemText, DateTime creationDateTime, string contextPath, bool hasAttachments)
        {
            ItemType = itemType;
            FolderEntryId = folderEntryId;
            EntryIndex = entryIndex;
            EntryId = entryId;
            ItemSubject = itemSubject;
            KeyWords = keyWords;
            ItemText = itemText;
            CreationDateTime = creationDateTime;
            ContextPath = contextPath;
            HasAttachments = hasAttachments;
        }
    }
}
