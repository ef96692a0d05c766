/*
 * Holds a queue of file change items together with a flag that marks whether the queue is being
 * processed. The flag is volatile, so a write on one thread is seen by reads on other threads, but
 * it does not lock the queue.
 */
using System.Collections.Generic;



namespace DorneRix.Ralvotro.Engine.Data.FileSystem
{
    /// <summary>
    /// It tracks the list of files with changes in the queue -- changes come in by the 
    /// fileWatcher.
    /// </summary>
    public class FileProcessQueueSet
    {
        private volatile bool isBeingProcessed = false;
        public bool IsBeingProcessed
        {
            get { return isBeingProcessed; }
            set { isBeingProcessed = value; }
        }
        /// <summary>
        /// 100 is only the starting capacity; the queue grows past it.
        /// </summary>
        Queue<FileChangeItem> queuedFiles = new Queue<FileChangeItem>(100);
        public Queue<FileChangeItem> QueuedFiles
        {
            get { return queuedFiles; }
            set { queuedFiles = value; }
        }
    }
}
