/*
 * Holds the candidate items produced by ClusterBuilder. The parameterless constructor reserves
 * room for 10000 items, while ClusterBuilder uses the other constructor with a capacity of 100.
 * HasError is a plain settable flag.
 */
using System.Collections.Generic;

namespace DorneRix.Akin.SearchMatch.ClusterGeneration {
    public class ClusterSet<T> {
        private bool hasError;
        private List<ClusterItem<T>> clusterItems;

        public bool HasError {
            get { return hasError; }
            set { hasError = value; }
        }

        public List<ClusterItem<T>> ClusterItems {
            get { return clusterItems; }
            set { clusterItems = value; }
        }

        public ClusterSet() {
            clusterItems = new List<ClusterItem<T>>(10000);
        }

        public ClusterSet(int initialSizeOfClusterValueHashesList) {
            clusterItems = new List<ClusterItem<T>>(initialSizeOfClusterValueHashesList);
        }
    }
}
