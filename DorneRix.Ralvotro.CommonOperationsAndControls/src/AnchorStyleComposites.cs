/*
 * Named combinations of AnchorStyles flags for anchoring a control to several container edges at
 * once, letting callers pass one value instead of OR-ing the edge flags at each use.
 */
using System.Windows.Forms;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public static class AnchorStyleComposites
    {
        /// <summary>
        /// Anchoring to all four edges makes a control stretch both ways as its container is
        /// resized.
        /// </summary>
        public static AnchorStyles FullAnchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        public static AnchorStyles LeftTopAnchor = AnchorStyles.Top | AnchorStyles.Left;
        public static AnchorStyles LeftTopRightAnchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        public static AnchorStyles LeftTopBottomAnchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
        public static AnchorStyles LeftBottomRightAnchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        public static AnchorStyles RightTopAnchor = AnchorStyles.Top | AnchorStyles.Right;
        public static AnchorStyles RightTopBottomAnchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
    }
}
