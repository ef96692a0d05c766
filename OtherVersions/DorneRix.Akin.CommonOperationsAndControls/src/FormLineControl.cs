/*
 * Draws a straight line on a form by sizing this control to the line's bounding box, filling it
 * with the line color and clipping it to a thin shape through its Region. Draw chooses horizontal,
 * down-diagonal or up-diagonal from the two points and sets Location and size. StartDraw builds
 * the shape from that size, so it must run afterwards. Changes to LineColor or LineType show only
 * on the next Draw.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public class FormLineControl : UserControl
    {
        private System.ComponentModel.IContainer components;
        private LineType lineType = LineType.UpDiagonal;
        /// <summary>
        /// Thickness in pixels of the visible shape; no property changes it.
        /// </summary>
        private int lineWidth = 1;
        private Color lineColor = Color.LightBlue;

        public Color LineColor
        {
            get
            {
                return lineColor;
            }

            set
            {
                lineColor = value;
            }
        }

        public LineType LineType
        {
            get
            {
                return lineType;
            }
            set
            {
                lineType = value;
            }
        }

        public FormLineControl()
        {
            InitializeComponent();
        }

        public void Draw(Point pointA, Point pointB)
        {
            // The width is the X difference, so pointB is expected to lie right of pointA. A
            // horizontal line gets a 4-pixel-high box, but only lineWidth pixels of it stay
            // visible.
            if (pointA.Y == pointB.Y)
            {
                LineType = LineType.Horizontal;
                Location = pointA;
                Width = pointB.X - pointA.X;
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
                // For a rising line, the top edge comes from pointB's Y. For example, (10, 50) to
                // (110, 20) gives Location (10, 20), Width 100 and Height 30.
                Location = new Point(pointA.X, pointB.Y);
                Width = pointB.X - pointA.X;                
                Height = pointA.Y - pointB.Y;
            }
            StartDraw();
        }

        private void StartDraw()
        {
            GraphicsPath gp = null;
            // The whole control is painted in the line color, and only the Region decides which
            // pixels show.
            BackColor = lineColor;   
            
            switch (lineType)
            {
                case LineType.Horizontal:
                    gp = new GraphicsPath();
                    gp.AddRectangle(new Rectangle(0, 0, Width, lineWidth));
                    break;
                case LineType.DownDiagonal:                    
                    gp = new GraphicsPath();
                    // Four segments outline a band lineWidth thick running from the top-left
                    // corner to the bottom-right corner.
                    gp.AddLine(0, 0, 0, lineWidth);
                    gp.AddLine(0, lineWidth, Width, Height);
                    gp.AddLine(Width, Height, Width, Height - lineWidth);
                    gp.AddLine(Width, Height - lineWidth, 0, 0);                    
                    break;
                case LineType.UpDiagonal:
                    gp = new GraphicsPath();
                    // Here the band runs from the bottom-left corner to the top-right corner.
                    gp.AddLine(0, Height, 0, lineWidth);
                    gp.AddLine(0, Height - lineWidth, Width, 0);
                    gp.AddLine(Width, 0, Width, lineWidth);
                    gp.AddLine(Width, lineWidth, 0, Height);                                        
                    break;
            }
            Region oldRegion = Region;
            Region = new Region(gp);
            gp.Dispose();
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
