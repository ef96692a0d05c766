namespace DorneRix.Ralvotro.Engine.Data
{

    /// <summary>
    /// only need to track context path and rel id during updates
    /// </summary>
    public class ChildContextChangeItem
    {
        public uint RelationId
        {
            get;
            set;
        }
        public string ContextPath
        {
            get;
            set;
        }

        public uint TargetId
        {
            get;
            set;
        }

        public uint SourceId
        {
            get;
            set;
        }

        public bool IsTopicRel
        {
            get;
            set;
        }

        /// <summary>
        /// The number of backslashes in the context path.
        /// </summary>
        public int BackSlashesCount
        {
            get;
            set;
        }

        // comma seperated word list for works, phrases for sentences
        public string KeyWords
        {
            get;
            set;
        }


        /// <summary>
        /// Five slots by default; a setter can replace the array with one of any length, or with
        /// null.
        /// </summary>
        private string[] topDirPathsArr = new string[5];

        public string[] TopDirPathsArr
        {
            get
            {
                return this.topDirPathsArr;
            }

            set
            {
                this.topDirPathsArr = value;
            }
        }


    } // end class
}
