/*
 * Holds a queue of IndexItems that is filled and drained under a status gate. AddItemsToBatch
 * works only while BatchStatus is ReceivingBatches and GetNextItemFromBatch only while it is
 * Ready, and InitializeThreadBatch replaces the queue and resets the status to EmptyReady. Both
 * locks use the queue object itself, so producers and consumers of one batch exclude each other.
 * The status field is volatile, so a change made on one thread is seen by others; moving between
 * states is left to callers.
 */
using System;
using System.Collections.Generic;

namespace DorneRix.Ralvotro.SearchMatch.FullTextSearch.Indexing
{
    public class ThreadBatch
    {
        private Queue<IndexItem> itemsToIndex;

        private volatile ThreadBatchStatusTypes batchStatus;

        public ThreadBatchStatusTypes BatchStatus
        {
            get { return batchStatus; }
            set
            {
                batchStatus = value;
            }
        }

        public string BatchStatusMessage { get; set; }

        public Queue<IndexItem> ItemsToIndex
        {
            get { return itemsToIndex; }
            set { itemsToIndex = value; }
        }


        public ThreadBatch(int setInitialBatchCount)
        {
            InitializeThreadBatch(setInitialBatchCount);
        }

        /// <summary>
        /// Replaces the queue rather than clearing it, so any items still queued are dropped with
        /// the old object.
        /// </summary>
        public void InitializeThreadBatch(int setInitialBatchCount)
        {
            itemsToIndex = new Queue<IndexItem>(setInitialBatchCount);

            batchStatus = ThreadBatchStatusTypes.EmptyReady;
        }

        /// <summary>
        /// Returns false without checking any items when the status is not ReceivingBatches. Items
        /// must have non-empty text and strictly ascending DocIDs above 0 within one call: 3, 7, 9
        /// are queued, while 3, 7, 7 throws at the second 7. The order is not checked against items
        /// queued by earlier calls.
        /// </summary>
        public bool AddItemsToBatch(ICollection<IndexItem> itemsToAdd)
        {
            if (BatchStatus == ThreadBatchStatusTypes.ReceivingBatches && itemsToIndex != null)
            {

                BatchStatus = ThreadBatchStatusTypes.ReceivingBatches;
                lock (itemsToIndex)
                {
                    var docIdCheck = (uint) 0;
                    var validItems = new List<IndexItem>(itemsToAdd.Count);

                    // One bad item throws mid-loop, and nothing from this call is queued.
                    foreach (var itemToAdd in itemsToAdd)
                    {
                        if (string.IsNullOrEmpty(itemToAdd.ItemText))
                        {
                            throw new Exception("Empty documents cannot be added to the index!");
                        }

                        if (itemToAdd.DocID > 0 && itemToAdd.DocID > docIdCheck)
                        {
                            validItems.Add(itemToAdd);
                            docIdCheck = itemToAdd.DocID;
                            continue;
                        }

                        throw new Exception("Documents must be added in order of Document Id ascending!");
                    }

                    foreach (var validItem in validItems)
                    {
                        itemsToIndex.Enqueue(validItem);
                    }
                }

                return true;
            }

            return false;
        }


        public IndexItem GetNextItemFromBatch()
        {
            IndexItem result = null;

            // The count is read outside the lock, so concurrent readers may both see one item
            // left; it is checked again inside the lock.
            if (BatchStatus == ThreadBatchStatusTypes.Ready && itemsToIndex != null && itemsToIndex.Count > 0)
            {
                lock (itemsToIndex)
                {
                    if (itemsToIndex.Count > 0)
                    {
                        result = itemsToIndex.Dequeue();
                    }
                }
            }
            else
            {
                return null;
            }

            return result;
        }

        /// <summary>
        /// Reads Count without taking the lock, so the value can be out of date by the time it is
        /// used.
        /// </summary>
        public int GetCurrentBatchCount()
        {
            if (itemsToIndex != null && itemsToIndex.Count > 0)
            {
                return itemsToIndex.Count;
            }

            return 0;
        }
    }
}
