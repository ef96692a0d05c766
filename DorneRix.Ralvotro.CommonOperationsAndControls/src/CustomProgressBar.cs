using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    /// <summary>
    ///     A better looking progress bar.
    /// </summary>
    public class CustomProgressBar : ProgressBar
    {
        /// <summary>
        ///     Default constructor. Inits OptimizedDoubleBuffer style.
        /// </summary>
        public CustomProgressBar()
        {
            //Main work: set style to OptimizedDoubleBuffer and UserPaint
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        /// <summary>
        ///     Overridden Paint event..
        /// </summary>
        /// <param name="e">PaintEventARgs.</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            //create a new image and get its drawing area
            using (Image imgProgress = new Bitmap(Width, Height))
            using (Graphics gp = Graphics.FromImage(imgProgress))
            {
                // Drawing goes to an off-screen bitmap first and is copied in one step to avoid
                // flicker.
                Rectangle rec = new Rectangle(0, 0, Width, Height);

                //draw default process bar. Aero, Classic..etc
                if (ProgressBarRenderer.IsSupported)
                    ProgressBarRenderer.DrawHorizontalBar(gp, rec);

                // A three-pixel margin leaves the stock bar's frame visible around the fill.
                rec.Inflate(new Size(-3, -3));
                // Example: a width of 100 shrinks to 94, and Value 50 of Maximum 200 gives 23. A
                // Maximum equal to Minimum gives NaN, and the integer cast of that is
                // undefined.
                rec.Width = (int)(rec.Width * ((double)(Value - Minimum) / (Maximum - Minimum)));
                // A zero-width rectangle would make the gradient brush constructor throw, so the
                // fill is never narrower than one pixel.
                if (rec.Width == 0) rec.Width = 1;

                //Gradient brush
                LinearGradientBrush brush = new LinearGradientBrush(rec, BackColor, ForeColor, LinearGradientMode.Vertical);

                //draw the progress
                gp.FillRectangle(brush, 3, 3, rec.Width, rec.Height);
                brush.Dispose();
                e.Graphics.DrawImage(imgProgress, 0, 0);

                //manual dipose since on using can cause some override problem
                imgProgress.Dispose();
            }
        }
    }
}
