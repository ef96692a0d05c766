/*
 * Captures screen areas into bitmaps, turns bitmaps grey and finds where a small bitmap appears
 * inside a larger one by exact pixel comparison. FindImageWithinImage uses the small image's
 * top-left pixel as an anchor. FindPixelColorInImage scans row by row for that colour,
 * AssessImageSimilarityStartingAtLocation checks the whole image at each hit, and the scan resumes
 * one pixel later after a mismatch. All pixel access goes through GetPixel and SetPixel.
 */
using System.Drawing;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public static class ScreenImageRecognition
    {
        /// <summary>
        /// Copies the screen area starting at startPoint to the bitmap's top-left corner. The
        /// caller owns the returned bitmap.
        /// </summary>
        public static Bitmap GetScreenImage(int screenWidth, int screenHeight, Point startPoint)
        {
            Bitmap bmpScreenCapture = new Bitmap(screenWidth, screenHeight);
            using (Graphics g = Graphics.FromImage(bmpScreenCapture))
            g.CopyFromScreen(startPoint, Point.Empty, new Size(screenWidth, screenHeight));
            return bmpScreenCapture;
        }

        /// <summary>
        /// Changes Bmp in place and returns the same instance. Each pixel becomes a weighted sum of
        /// its channels, truncated to an int, with alpha set opaque. Example: pure red 255,0,0
        /// gives 76.
        /// </summary>
        public static Bitmap ConvertBitmapToGrayScale(Bitmap Bmp)
        {
            int rgb;
            Color c;
            for (int y = 0; y < Bmp.Height; y++)
                for (int x = 0; x < Bmp.Width; x++)
                {
                    c = Bmp.GetPixel(x, y);
                    rgb = (int)(c.R * 0.3 + c.G * 0.59 + c.B * 0.11);
                    Bmp.SetPixel(x, y, Color.FromArgb(rgb, rgb, rgb));
                }
            return Bmp;
        }

        public static Bitmap GetBitmapFromFile(string filePath)
        {
            return new Bitmap(filePath);
        }

        /// <summary>
        /// imageToFind must be at least one pixel in size, since its pixel at 0,0 is read as the
        /// anchor. Returns the top-left corner of the first full match in row order, or -1,-1.
        /// </summary>
        public static Point FindImageWithinImage(Bitmap imageToFind, Bitmap imageToSearch)
        {
            Point imageToSearchStart = new Point(0, 0);
            Point NOT_FOUND = new Point(-1, -1);
            Point imagePosition;
            bool found = false;
            Color referencePixelColor = imageToFind.GetPixel(0, 0);
            while (!found)
            {
                imagePosition = FindPixelColorInImage(referencePixelColor, imageToSearchStart, imageToSearch);
                if (imagePosition.Y > -1)
                {
                    // Every candidate is tested, including those in the last column.
                    if (imagePosition.X < imageToSearch.Width)
                    {
                        bool similar = AssessImageSimilarityStartingAtLocation(imageToFind, imageToSearch, imagePosition);
                        if (similar)
                        {
                            return imagePosition;
                        }
                    }
                }
                else
                {
                    return NOT_FOUND;
                }
                // After a mismatch, the search resumes at the next column, or at column 0 of the
                // next row. Example: in a 100 by 50 image, a failed candidate at 99,10 restarts
                // the scan at 0,11, and one at 99,49 ends it.
                if (imagePosition.X + 1 < imageToSearch.Width)
                {
                    imageToSearchStart.X = imagePosition.X + 1;
                    imageToSearchStart.Y = imagePosition.Y;
                }
                else
                {
                    imageToSearchStart.X = 0;
                    if (imagePosition.Y + 1 < imageToSearch.Height)
                    {
                        imageToSearchStart.Y = imagePosition.Y + 1;
                    }
                    else
                    {
                        return NOT_FOUND;
                    }
                }
            }
            return NOT_FOUND;
        }

        /// <summary>
        /// Compares every pixel for exact colour equality and returns on the first difference. A
        /// region running past the right or bottom edge counts as a mismatch. xOffset and yOffset
        /// stay equal to x and y.
        /// </summary>
        public static bool AssessImageSimilarityStartingAtLocation(Bitmap imageToFind, Bitmap imageToSearch, Point imageToSearchStart)
        {
            bool result = true;
            int xOffset = 0;
            int yOffset = 0;
            for (int y = 0; y < imageToFind.Height; y++)
            {
                xOffset = 0;
                for (int x = 0; x < imageToFind.Width; x++)
                {
                    Color imageToFindPixelColor = imageToFind.GetPixel(x, y);
                    int imageToSearchXPixel = imageToSearchStart.X + xOffset;
                    int imageToSearchYPixel = imageToSearchStart.Y + yOffset;
                    if (imageToSearchXPixel < imageToSearch.Width && imageToSearchYPixel < imageToSearch.Height)
                    {
                        Color imageToSearchPixelColor = imageToSearch.GetPixel(imageToSearchXPixel, imageToSearchYPixel);
                        if (imageToSearchPixelColor != imageToFindPixelColor)
                        {
                            return false;
                        }
                        else
                        {
                            xOffset++;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                yOffset++;
            }
            return result;
        }

        /// <summary>
        /// Searches in row order from startPoint. firstLoop is false only during the first row, so
        /// that row starts at startPoint.X and later rows start at column 0. Returns -1,-1 if the
        /// colour is not found.
        /// </summary>
        public static Point FindPixelColorInImage(Color pixelColor, Point startPoint, Bitmap imageToSearch)
        {
            Point NOT_FOUND = new Point(-1, -1);
            bool firstLoop = false;
            int x2 = startPoint.X;
            for (int y2 = startPoint.Y; y2 < imageToSearch.Height; y2++)
            {
                if (firstLoop)
                {
                    x2 = 0;
                }
                for (int x = x2; x < imageToSearch.Width; x++)
                {
                    Color c = imageToSearch.GetPixel(x, y2);
                    if (c == pixelColor)
                    {
                        return new Point(x, y2);
                    }
                }
                if (!firstLoop)
                {
                    firstLoop = true;
                }
            }
            return NOT_FOUND;
        }
    }
}
