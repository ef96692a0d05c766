/*
 * Fits an image into a target rectangle without changing its aspect ratio and produces the resized
 * bitmap. GetNewRectangleScaledBasedOnImage computes the placement, and GetScaledImage renders an
 * image at that rectangle's width and height.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;


namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public static class ImageProcessing
    {
        /// <summary>
        /// Calculates target size based on image and target bounds       
        ///  http://stackoverflow.com/questions/6501109/c-sharp-programmatically-resizing-image-to-fit-within-canvas-without-change    
        /// </summary>
        /// <param name="sourceImage"></param>
        /// <param name="targetBounds"></param>
        /// <returns></returns>
        public static Rectangle GetNewRectangleScaledBasedOnImage(Image sourceImage, Rectangle targetBounds)
        {
            //Center image if less than max image bounds to ensure (preview) image center is clean
            if (sourceImage.Width < targetBounds.Width && sourceImage.Height < targetBounds.Height)
            {
                // An image smaller than the target in both dimensions keeps its size and is
                // centered. For example, 100 by 50 in a 207 by 181 area at the origin gives (53,
                // 65, 100, 50) after integer division.
                return new Rectangle(targetBounds.X + (targetBounds.Width - sourceImage.Width)/ 2, 
                    targetBounds.Y + (targetBounds.Height - sourceImage.Height) / 2, sourceImage.Width, sourceImage.Height);
            }

            int width = sourceImage.Width;
            int height = sourceImage.Height;

            float widthScaleFactor = 0;
            float heightScaleFactor = 0;
            float ultimateFactor = 0;

            // Both target-to-source ratios are taken and the smaller one is applied, so the result
            // fits in both directions. For example, 800 by 600 into 207 by 181 uses 0.25875 and
            // gives 207 by 155.
            heightScaleFactor = targetBounds.Width / (float)width;
            widthScaleFactor = targetBounds.Height / (float)height;

            if (widthScaleFactor < heightScaleFactor)
                ultimateFactor = widthScaleFactor;
            else
                ultimateFactor = heightScaleFactor;

            int preimgWidth = (int)(width * ultimateFactor);
            int preimgHeight = (int)(height * ultimateFactor);

            // Extreme aspect ratios can round a side down to 0, so it is kept at 1 pixel.
            if (preimgWidth.Equals(0)) preimgWidth = 1;
            if (preimgHeight.Equals(0)) preimgHeight = 1;

            Rectangle tempRect = new Rectangle(targetBounds.X, targetBounds.Y, preimgWidth, preimgHeight);

            // The leftover space is split evenly; in the example, Y moves down by 13, giving (0,
            // 13, 207, 155). Convert.ToInt32 rounds halves to even.
            if (tempRect.Height < targetBounds.Height)
            {
                tempRect.Y = tempRect.Y + Convert.ToInt32((targetBounds.Height - tempRect.Height) / 2f);
            }

            if (tempRect.Width < targetBounds.Width)
            {
                tempRect.X = tempRect.X + Convert.ToInt32((targetBounds.Width - tempRect.Width) / 2f);
            }

            return tempRect;
        }

        /// <summary>
        /// Given a source image and the target size, return the
        /// scaled (sized) image to fit the target dimensions.
        /// http://stackoverflow.com/questions/1922040/resize-an-image-c-sharp
        /// </summary>
        /// <param name="sourceImage"></param> 
        /// <param name="scaledBounds"></param> 
        /// <returns> The scaled image</returns>
        public static Image GetScaledImage(Image sourceImage, Rectangle scaledBounds)
        {
            // Only the size of scaledBounds is used. The drawing is cloned and the working bitmap
            // disposed in finally, and any failure returns null.
            Bitmap target = new Bitmap(scaledBounds.Width, scaledBounds.Height);
            Graphics graphics = Graphics.FromImage(target);
            try
            {
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.DrawImage(sourceImage, 0, 0, scaledBounds.Width, scaledBounds.Height);
                graphics.Dispose();
                return (Image)target.Clone();
            }
            catch
            {
                return null;               
            }
            finally
            {
                graphics.Dispose();
                target.Dispose();
                target = null;
                graphics = null;               
            }        
        }       
    }
}
