/*
 * Draws a straight connector as a borderless control whose visible area is clipped to a thin
 * polygon and filled with the line color. Draw takes two points and picks horizontal,
 * down-diagonal or up-diagonal from their Y values. It then sizes the control to the box between
 * the points, and StartDraw builds the matching path and makes it the control's Region.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    /// <summary>
    /// The FLine control allows us to create lines with specific directions: Horizontal, Up-Diagonal, Down-Diagonal
    /// USel methods will Drwa automatically in the proper way.
    /// </summary>
    public class FormLineControl : UserControl
    {
        #region Public Props
        /// <summary>
        /// Setting LineType or LineColor does not repaint: both take effect only when Draw next
        /// runs StartDraw, and Draw overwrites LineType from the points anyway.
        /// </summary>
        public LineType LineType
        {
            get { return lineType; }
            set { lineType = value; }
        }

        public Color LineColor
        {
            get { return lineColor; }
            set { lineColor = value; }
        }
        #endregion

        #region Private Props
        private LineType lineType = LineType.UpDiagonal;
        /// <summary>
        /// Thickness in pixels of the band traced by the paths in StartDraw.
        /// </summary>
        private int lineWidth = 1;
        private Color lineColor = Color.LightBlue;
        private System.ComponentModel.IContainer components;
        #endregion

        public FormLineControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Width is pointB.X minus pointA.X, so pointB is expected to lie to the right of pointA.
        /// Example: A (10,50) and B (110,20) give UpDiagonal, Location (10,20), Width 100 and
        /// Height 30.
        /// </summary>
        public void Draw(Point pointA, Point pointB)
        {
            if (pointA.Y == pointB.Y)
            {
                LineType = LineType.Horizontal;
                Location = pointA;
                Width = pointB.X - pointA.X;
                // Fixed height for a horizontal line; the path itself covers only the top
                // lineWidth rows.
                Height = 4;
            }
            else if (pointA.Y < pointB.Y)
            {
                LineType = LineType.DownDiagonal;
                Location = pointA;
                Width = pointB.X - pointA.X;
                Height = pointB.Y - pointA.Y;
            }
            else if (pointA.Y > pointB.Y)
            {
                LineType = LineType.UpDiagonal;
                Location = new Point(pointA.X, pointB.Y);
                Width = pointB.X - pointA.X;
                Height = pointA.Y - pointB.Y;
            }
            StartDraw();
        }

        /// <summary>
        /// BackColor becomes the line color and the Region hides everything outside the path, so
        /// only the band shows. The down path runs from the top-left corner to the bottom-right,
        /// the up path from bottom-left to top-right.
        /// </summary>
        private void StartDraw()
        {
            GraphicsPath path = null;
            BackColor = lineColor;
            switch (lineType)
            {
                case LineType.Horizontal:
                    path = new System.Drawing.Drawing2D.GraphicsPath();
                    path.AddRectangle(new Rectangle(0, 0, Width, lineWidth));

                    break;
                case LineType.DownDiagonal:
                        path = new System.Drawing.Drawing2D.GraphicsPath();
                        path.AddLine(0, 0, 0, lineWidth);
                        path.AddLine(0, lineWidth, Width, Height);
                        path.AddLine(Width, Height, Width, Height - lineWidth);
                        path.AddLine(Width, Height - lineWidth, 0, 0);								

                    break;
                case LineType.UpDiagonal:
                    path = new System.Drawing.Drawing2D.GraphicsPath();
                    path.AddLine(0, Height, 0, lineWidth);
                    path.AddLine(0, Height - lineWidth, Width, 0);
                    path.AddLine(Width, 0, Width, lineWidth);
                    path.AddLine(Width, lineWidth, 0, Height);
                   

                    break;
            }
            // The previous Region is kept and disposed after the new one is assigned, so each
            // redraw releases the region it replaces.
            Region oldRegion = Region;
            Region = new Region(path);						
            path.Dispose();
            if (oldRegion != null)
            {
                oldRegion.Dispose();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // FLine
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "FLine";
            this.ResumeLayout(false);
        }
    }
}
