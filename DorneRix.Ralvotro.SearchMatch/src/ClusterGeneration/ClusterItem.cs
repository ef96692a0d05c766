namespace DorneRix.Ralvotro.SearchMatch.ClusterGeneration
{
    #region <<<Class ClusterItem>>>
    /// <summary>
    /// Class that represents an obect containing one record item (invisible by default) that is part of a cluster generated for being the detected result within a "mass storage" database or file and represents the corresponding similar value copared to the index (member of ClusterSet object list).
    /// </summary>
    /// <typeparam name="T">The type of HashOfValue, allows for versatility in index key size.</typeparam>
    public class ClusterItem<T>
    {
        #region <<<Attributes>>>
        /// <summary>
        /// Gets or sets the HashOfValue, a member of type T (a 64 type hash value, the largest hash for the .NET string object type).
        /// </summary>
        /// <value>
        /// A member of type T (a 64 type hash value, the largest hash for the .NET string object type).
        /// </value>
        private T hashOfValue;
        public T HashOfValue
        {
            get { return hashOfValue; }
            set { hashOfValue = value; }
        }
        /// <summary>
        /// Gets or sets the AspectsDetectedCount, the count of textual aspects detected for the value.
        /// </summary>
        /// <value>
        /// A member of type int type, which is the count of how many "textual aspects" of the attempted match were found in like positions with the key of the lookup object and also the record in-querstion and its hashOfValue.
        /// </value>
        private int aspectsDetectedCount;
        public int AspectsDetectedCount
        {
            get { return aspectsDetectedCount; }
            set { aspectsDetectedCount = value; }
        }
        #endregion
        #region <<<Constructors>>>
        /// <summary>
        /// Initializes a new instance of the <see cref="ClusterItem<T>" /> class, of which body statements are used only of a public constructor setting attribute values during instantiation.
        /// </summary>
        /// <param name="setHashOfValue">The hashOfValue.</param>
        /// <param name="setAspectsDetectedCount">The aspectsDetectedCount.</param>
        internal ClusterItem(T setHashOfValue, int setAspectsDetectedCount)
        {
            // The constructor is internal, so these items are made only inside this assembly.
            this.hashOfValue = setHashOfValue;
            this.aspectsDetectedCount = setAspectsDetectedCount;
        }
        #endregion
    }
    #endregion
}
