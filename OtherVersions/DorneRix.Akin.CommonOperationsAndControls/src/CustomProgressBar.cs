/*
 * A ProgressBar that paints itself. It draws the themed bar background when visual styles are
 * available, then a vertical gradient from BackColor to ForeColor over the filled share.
 * Everything is drawn into an offscreen bitmap that is copied to the screen in one step.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    /// <summary>
    /// Custom ProgressBar class with extra painting options. 
    /// </summary>
    public class CustomProgressBar : ProgressBar
    {
        /// <summary>
        /// UserPaint routes all drawing through OnPaint, and OptimizedDoubleBuffer buffers it.
        /// </summary>
        public CustomProgressBar()
        {
            // Modify the ControlStyles flags
            // http://msdn.microsoft.com/en-us/library/system.windows.forms.controlstyles.aspx
            SetStyle(ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            using (Image backgroundImage = new Bitmap(Width, Height))
            using (Graphics g = Graphics.FromImage(backgroundImage))
            {
                Rectangle bounds = new Rectangle(0, 0, Width, Height);
                if (ProgressBarRenderer.IsSupported)
                    ProgressBarRenderer.DrawHorizontalBar(g, bounds);
                bounds.Inflate(new Size(-3, -3));
                // For example, with Width 200, Value 50 and Maximum 100, the inset width 194
                // becomes 97 and is filled from (3, 3). A width of 0 is raised to 1 because
                // LinearGradientBrush rejects an empty rectangle.
                bounds.Width = (int)(bounds.Width * ((double)Value / Maximum));
                if (bounds.Width == 0) bounds.Width = 1;
                using (LinearGradientBrush brush = new LinearGradientBrush(bounds, BackColor, ForeColor, LinearGradientMode.Vertical))
                    g.FillRectangle(brush, 3, 3, bounds.Width, bounds.Height);
                e.Graphics.DrawImage(backgroundImage, 0, 0);
                backgroundImage.Dispose();
            }
        }
    }
}
