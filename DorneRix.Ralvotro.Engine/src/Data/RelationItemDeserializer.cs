/*
 * Reads a binary relations file one record at a time. Open reads a header made of a save-success
 * flag, a time-stamp string and a record count. Each GetNextItem call then passes the shared
 * BinaryReader to the supplied delegate, which reads one record and builds its object. Callers
 * must call Open first and then call GetNextItem until it returns null. Reaching the count closes
 * the file on its own, and Close can also be called early.
 */
using System;
using System.Linq;
using System.IO;

namespace DorneRix.Ralvotro.Engine.Data
{
    /// <summary>
    /// Deserializes a Akin data references' Relations file
    /// </summary>
    public class RelationItemDeserializer
    {
        /// <summary>
        /// Does the actual record parsing; while it is null, GetNextItem always returns null.
        /// </summary>
        DeserializeItemDelegate deserializeItemHandler = null;
        private string filePath = null;
        FileStream fs = null;
        BinaryReader br = null;
        int count = 0;  // Count shows the total number of items saved in the serialized file
        bool lastSaveSuccessful = false;
        string fileDateTimeStamp = string.Empty;
        bool isFirstRecord = true;
        /// <summary>
        /// Counts the records handed out so far and is compared with count; Open does not reset it.
        /// </summary>
        int nextItemPos = 0;
	    /// <summary>
	    /// Set by Open and cleared by Close; GetNextItem checks it so that no read is attempted
	    /// after Close.
	    /// </summary>
	    bool isOpen = false;

	    public int Count
        {
            get { return count; }
        }

        public bool LastSaveSuccessful
        {
            get { return lastSaveSuccessful; }
        }
        public string FileDateTimeStamp
        {
            get { return fileDateTimeStamp; }
        }

        public int NextItemPos
        {
            get { return nextItemPos; }
        }

        public RelationItemDeserializer(string setFilePath, DeserializeItemDelegate setDeserializeItemHandler)
        {
            filePath = setFilePath;
            deserializeItemHandler = setDeserializeItemHandler;
        }

        /// <summary>
        /// Open before deserializing
        /// </summary>
        public void Open()
        {
            // filePath is directory + \RelationTypeName.dr, example: ..\Personal\RelationData\MoneyToSpend\DataReferencesList.dr
            if (string.IsNullOrEmpty(filePath) == false)
            {
                try
                {
                    fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                    br = new BinaryReader(fs);
                    if (fs.Length == 0)
                        throw new System.Exception("Empty File!");
                }
                catch (System.Exception ex)
                {
                    Close();
                    // Any failure to open, including the empty-file case just above, is rethrown
                    // as a general exception that carries the inner message and stack trace.
                    throw new System.Exception("Could not open file for deserialization!\r " + ex.Message + ' ' + ex.StackTrace.ToString());
                }
                // Deserialization Binary Create Time stamps first creation
                isOpen = true; // This is necessary
                // The header must be read in the order it was written: a bool, then a
                // length-prefixed string, then a 32-bit count. Reading in another order shifts
                // every later field.
                try
                {
                    this.lastSaveSuccessful = br.ReadBoolean();
                    this.fileDateTimeStamp = br.ReadString();
                    this.count = br.ReadInt32();
                }
                catch
                {
                    Close();
                    throw;
                }
                isFirstRecord = true;
            }
            else
            {
                throw new System.Exception("File Path is Empty!");
            }
        }

        /// <summary>
        /// Closes the deserialization process
        /// </summary>
        public void Close()
        {
            if (br != null)
                br.Close();
            if (fs != null)
                fs.Close();
            isOpen = false;
        }

        /// <summary>
        /// Returns the next item from the file
        /// </summary>
        /// <returns></returns>
        public DeserializedObjectBase GetNextItem()
        {
            // Worked case: with count 3, the first three calls return records, and only the first
            // is passed isFirstRecord true. The fourth call closes the file and returns null, and
            // later calls return null because isOpen is false.
            if (isOpen && deserializeItemHandler != null)
            {
                if (nextItemPos < count)
                {
                    // The position advances before the delegate runs, so a record whose read
                    // throws is still counted.
                    nextItemPos++;
                    DeserializedObjectBase obj = deserializeItemHandler(br, isFirstRecord);
                    isFirstRecord = false;
                    return obj;
                }
                else
                {
                    Close();
                }
            }
            return null;

        }
    }
}
