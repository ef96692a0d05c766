using System;
using System.Collections.Generic;

namespace DorneRix.Ralvotro.SearchMatch.ClusterGeneration
{
    #region <<<class ClusterSet>>>
    /// <summary>
    /// Class with attributes that represent a collection of objects of type List of (generic type T) ClusterItem objects, which keep references to record items that make up clusters of records that are "similar" to keys in a lookup.
    /// </summary>
    /// <typeparam name="T">The type of List member HashOfValue within list objects of type of List of type T ClusterItem.</typeparam>
    public class ClusterSet<T>
    {
        #region <<<Attributes>>>
        /// <summary>
        /// Gets or sets a boolean value indicating whether this ClusterSetObj has an error.
        /// </summary>
        /// <value>
        /// Boolean value indicating whether this ClusterSetObj has an error.
        /// </value>
        private bool hasError;
        internal bool HasError
        {
            get { return hasError; }
            set { hasError = value; }
        }

        /// <summary>
        /// Gets or sets ClusterItems, a list of objects of type ClusterItem that were indicated by the reference lookup dictionary to match the textual aspects of a given textual string that was able to generate one or more textual aspects.
        /// </summary>
        /// <value>
        /// A List of type ClusterItem, whereby for every item there is a stored count that represents how many aspects the string in question matched against the original source string when the textual aspects were generated in the first place per AspectIsolator.GetTextualAspects().
        /// </value>
        private List<ClusterItem<T>> clusterItems;
        internal List<ClusterItem<T>> ClusterItems
        {
            get { return clusterItems; }
            set { clusterItems = value; }
        }
        #endregion
        #region <<<Constructors>>>
        /// <summary>
        /// Initializes a new instance of the <see cref="ClusterSet<T>" /> class, which specifies the permitted minimum initial size of the list of ClusterItem&lt;T&gt; objects.
        /// This version specifies the minimum size for the list of objects of type of List ofClusterItem objects to a default value (10000).
        /// </summary>
        internal ClusterSet()
        {
            // With no size given, the list starts with room for 10000 items so a large result set
            // does not keep resizing it.
            this.clusterItems = new List<ClusterItem<T>>(10000);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="ClusterSet<T>" /> class, which specifies the permitted minimum initial size of the list of ClusterItem&lt;T&gt; objects.
        /// </summary>
        /// <param name="initialSizeOfClusterValueHashesList">The list of ClusterItem&lt;T&gt; objects.</param>
        internal ClusterSet(int initialSizeOfClusterValueHashesList)
        {
            this.clusterItems = new List<ClusterItem<T>>(initialSizeOfClusterValueHashesList);
        }
        #endregion
    }
    #endregion
}
