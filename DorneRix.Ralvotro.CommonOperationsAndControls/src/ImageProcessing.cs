/*
 * Fits images into target rectangles. One method computes where an image should go inside given
 * bounds, keeping its aspect ratio and centering it; the other renders a resized copy of an image
 * at a given size.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public static class ImageProcessing
    {
        #region Public Comp
        /// <summary>
        /// An image smaller than the bounds on both sides keeps its own size and is only centered,
        /// and integer division drops odd half pixels. Otherwise the smaller of the two scale
        /// ratios is used, which also enlarges an image that is smaller on just one side.
        /// </summary>
        public static System.Drawing.Rectangle GetNewRectangleScaledBasedOnImage(System.Drawing.Image sourceImage, System.Drawing.Rectangle targetBounds)
        {
            if (sourceImage.Width < targetBounds.Width && sourceImage.Height < targetBounds.Height)
            {
                return new Rectangle((targetBounds.X + (targetBounds.Width - sourceImage.Width)/2),
                                     (targetBounds.Y + (targetBounds.Height - sourceImage.Height)/2), sourceImage.Width,
                                     sourceImage.Height);
            }
            else
            {
                int sourceWidth = sourceImage.Width;
                int sourceHeight = sourceImage.Height;

                float percentChange = 0;
                float nPercentW = 0;
                float nPercentH = 0;

                nPercentW = ((float)targetBounds.Width / (float)sourceWidth);
                nPercentH = ((float)targetBounds.Height / (float)sourceHeight);

                // Example: a 400x200 image fitted into (0,0,100,100) has ratios 0.25 and 0.5. The
                // scale 0.25 gives 100x50, and centering adds 25 to Y, giving (0,25,100,50).
                if (nPercentH < nPercentW)
                    percentChange = nPercentH;
                else
                    percentChange = nPercentW;

                int destWidth = (int)(sourceWidth * percentChange);
                int destHeight = (int)(sourceHeight * percentChange);
                // A very thin image can truncate to zero here, so one pixel is kept as the
                // minimum.
                if (destWidth.Equals(0))
                    destWidth = 1;

                if (destHeight.Equals(0))
                    destHeight = 1;

                Rectangle newRect = new Rectangle(targetBounds.X, targetBounds.Y, destWidth,
                                          destHeight);

                //If the image generates height or width of it smaller than the source container.. Adjust it so it will be centered
                if (newRect.Height < targetBounds.Height)
                    newRect.Y = newRect.Y + System.Convert.ToInt32(((float)targetBounds.Height - (float)newRect.Height) / 2f);

                if (newRect.Width < targetBounds.Width)
                    newRect.X = newRect.X + System.Convert.ToInt32(((float)targetBounds.Width - (float)newRect.Width) / 2f);

                return newRect;
            }
        }

        /// <summary>
        /// Only the width and height of scaledBounds are used, and the whole source is stretched
        /// into them with bicubic interpolation. A zero or negative size makes the Bitmap
        /// constructor throw outside the try, so the caller gets that exception; a failure while
        /// drawing returns null instead.
        /// </summary>
        public static System.Drawing.Image GetScaledImage(System.Drawing.Image sourceImage, Rectangle scaledBounds)
        {
            
            Bitmap b = new Bitmap(scaledBounds.Width, scaledBounds.Height);
            Graphics g = Graphics.FromImage(b);

            
            try
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(sourceImage, 0, 0, scaledBounds.Width, scaledBounds.Height);
                g.Dispose();
                // A clone is returned because the finally block disposes b before the caller could
                // use it.
                return (System.Drawing.Image)b.Clone();
            }

            catch
            {
                return null;
            }

            finally
            {
                g.Dispose();
                b.Dispose();
                b = null;
                g = null;
            }
            
        }
        #endregion
    }
}
