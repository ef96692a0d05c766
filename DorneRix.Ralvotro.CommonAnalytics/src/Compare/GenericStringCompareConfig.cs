/*
 * Default weights for each correlation type, multiplied into every hit's score by
 * GetScoreBasedOnPresenceType. NonDistorted is the full 1, and the others scale down from it.
 */
using DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Ralvotro.CommonAnalytics.Compare
{
    public class GenericStringCompareConfig
    {
        private double nonDistorted = (double)1;
        public double Isolated
        {
            get { return isolated; }
            set { isolated = value; }
        }

        public double NonDistorted
        {
            get { return nonDistorted; }
            set { nonDistorted = value; }
        }

        /// <summary>
        /// Distorted, PartialPresence, DistortedPartialPresence and Isolated are further scaled by
        /// the positional multipliers, so their effective weights can be far lower.
        /// </summary>
        private double distorted = (double)0.80;
        public double Distorted
        {
            get { return distorted; }
            set { distorted = value; }
        }

        private double partialPresence = 0.9696;
        public double PartialPresence
        {
            get { return partialPresence; }
            set { partialPresence = value; }
        }

        private double distortedPartialPresence = 0.1015;
        public double DistortedPartialPresence
        {
            get { return distortedPartialPresence; }
            set { distortedPartialPresence = value; }
        }

        private double isolated = 0.0105;
    }
}
