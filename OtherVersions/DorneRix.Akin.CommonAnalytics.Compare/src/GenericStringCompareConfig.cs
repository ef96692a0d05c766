/*
 * Holds five float weights, each a read-write property over a private field with a fixed default;
 * no setter checks or clamps its value, so any float, including negatives or NaN, is accepted.
 */
namespace DorneRix.Akin.CommonAnalytics.Compare
{
    public class GenericStringCompareConfig
    {
        public float Isolated
        {
            get { return isolated; }
            set { isolated = value; }
        }
        public float NonDistorted
        {
            get { return nonDistorted; }
            set { nonDistorted = value; }
        }
        public float Distorted
        {
            get { return distorted; }
            set { distorted = value; }
        }
        public float PartialPresence
        {
            get { return partialPresence; }
            set { partialPresence = value; }
        }
        public float DistortedPartialPresence
        {
            get { return distortedPartialPresence; }
            set { distortedPartialPresence = value; }
        }

        #region readonly

        /// <summary>
        /// Every new instance starts with these values, and each one stays until its property
        /// setter replaces it.
        /// </summary>
        private float nonDistorted = 1.0f;
        private float distorted = 0.8f;
        private float partialPresence = 0.9696f;
        private float distortedPartialPresence = 0.1015f;
        private float isolated = 0.0105f;

        #endregion
    }
}
