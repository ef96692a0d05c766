namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    /// <summary>
    /// Calculates the coordinates for a flung sticky surface object
    /// </summary>
    public static class StickySurfaceFlingPositioning
    {
        /// <summary>
        /// Calculates the position of a flung sticky surface object; it lands at the last mouse point
        /// </summary>
        /// <param name="mouseStartPoint"></param>
        /// <param name="mouseEndPoint"></param>
        /// <returns></returns>
        public static System.Drawing.Point GetSurfaceFlingPosition(System.Drawing.Point mouseStartPoint
            , System.Drawing.Point mouseEndPoint)
            {
            // Only the end point decides where the object lands; the start point is never read, so
            // the distance or speed of the throw has no effect.
            return new System.Drawing.Point() { X = mouseEndPoint.X, Y = mouseEndPoint.Y };
            }
        }
}
