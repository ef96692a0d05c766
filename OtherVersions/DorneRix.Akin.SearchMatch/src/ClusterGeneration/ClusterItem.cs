/*
 * Pairs a value id found by ClusterBuilder with the number of fragment lists it was found in, and
 * its internal constructor limits creation to this assembly.
 */
namespace DorneRix.Akin.SearchMatch.ClusterGeneration {
    public class ClusterItem<T> {
        private T valueId;
        private int aspectsDetectedCount;

        public T ValueId {
            get { return valueId; }
            set { valueId = value; }
        }

        public int AspectsDetectedCount {
            get { return aspectsDetectedCount; }
            set { aspectsDetectedCount = value; }
        }

        internal ClusterItem(T setValueId, int setAspectsDetectedCount) {
            valueId = setValueId;
            aspectsDetectedCount = setAspectsDetectedCount;
        }
    }
}
