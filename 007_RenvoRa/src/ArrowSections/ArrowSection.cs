/*
 * Represents a straight arrow: a line with a round start cap and an arrowhead at its end, drawn,
 * hit-tested, moved and reshaped through its two end points. The geometry lives in the inherited
 * StartPosition and EndPosition. During a drag, Move only records OffsetX and OffsetY, which Draw,
 * DrawBackground, PointIsInsection and HitTestHandle add on the fly, and EndMove later folds into
 * the positions. Endpoint editing pairs HitTestHandle, which returns the stored point whose handle
 * square was hit, with MoveHandle, which matches that point by value and shifts it. A point equal
 * to (0,0) is treated as unset, so drawing and hit testing skip such arrows.
 */
#region Usings
using System;
using RenvoRa;
using RenvoRa.Section;
using System.Drawing;
using RenvoRa.Types;
using System.Drawing.Drawing2D;
#endregion
namespace ArrowSections
{
    /// <summary>
    /// Angle and scale editing are switched off in ResetPositions, and Rotate, Scale and Insert do
    /// nothing, so the arrow changes shape only through its end points.
    /// </summary>
    [Serializable]
    class ArrowSection : RenvoRa.Section.BaseSection
    {
        private Color lineColor; //Line Color
        private int lineWidth; // Line Width
        /// <summary>
        /// Stored as an int and cast to System.Drawing.Drawing2D.DashStyle in CreatePen, so 0 means
        /// Solid.
        /// </summary>
        private int dashStyle; // Line Style
        /// <summary>
        /// Read only by PointIsInsection, which turns the hit area by this many degrees; Draw does
        /// not use it.
        /// </summary>
        public int Rotation = 0; //Rotation angle in degrees

        public PointF Anchor;

        public int LineWidth
        {
            get
            {
                return lineWidth;
            }
            set
            {
                lineWidth = value;
            }
        }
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
        public int DashStyle
        {
            get
            {
                return dashStyle;
            }
            set
            {
                dashStyle = value;
            }
        }
        /// <summary>
        /// Create a new arrow with the default parameters
        /// </summary>
        public ArrowSection()
        {
            lineColor = System.Drawing.Color.Black;
            lineWidth = 1;
            dashStyle = 0;//Solid
            Rotation = 0;
            Anchor = System.Drawing.PointF.Empty;
            CurrentType = SectionType.Arrow;
            ResetPositions();
        }
        /// <summary>
        /// Create a new arrow
        /// </summary>
        /// <param name="iLineWidth">the width of line</param>
        /// <param name="cLineColor">the color of line</param>
        /// <param name="iLineStyle">the style of line</param>
        public ArrowSection(int iLineWidth, Color cLineColor, int iLineStyle)
        {
            lineColor = System.Drawing.Color.Black;
            lineWidth = 1;
            dashStyle = 0;//Solid
            Rotation = 0;
            Anchor = System.Drawing.PointF.Empty;
            CurrentType = SectionType.Arrow;


            // A width of zero or less keeps the default of 1, and a style of -1 keeps solid, while
            // the color is always taken as given.
            if (iLineWidth > 0)
            {
                lineWidth = iLineWidth;
            }

            lineColor = cLineColor;

            if (iLineStyle != -1)
            {
                dashStyle = iLineStyle;
            }
            ResetPositions();
        }
        /// <summary>
        /// Reset the arrow's points
        /// </summary>
        public void ResetPositions()
        {
            // Both flags are cleared, so the arrow reports that it can be neither rotated nor
            // scaled. The points go back to (0,0), which the drawing and hit-testing code reads as
            // not yet placed.
            SupportRotate = false;
            SupportScale = false;
            StartPosition = PointF.Empty;
            Anchor = PointF.Empty;
            EndPosition = PointF.Empty;
        }
        protected Pen CreatePen()
        {
            // Builds a fresh pen on each call, with a round start cap and a filled 5 by 5
            // arrowhead at the line end. Any failure while building it yields null, and Draw then
            // draws nothing.
            Pen pen = null;
            try
            {
                pen = new Pen(LineColor, LineWidth);
                AdjustableArrowCap adjustableArrowCap = new AdjustableArrowCap(5, 5, true);
                pen.StartCap = LineCap.Round;
                pen.CustomEndCap = adjustableArrowCap;
                pen.DashStyle = (DashStyle)DashStyle;
                return pen;
            }
            catch (Exception)
            {
            }
            return null;
        }
        /// <summary>
        /// Clone
        /// </summary>
        /// <returns></returns>
        public override BaseSection Clone()
        {
            // MemberwiseClone copies every field, and since points and colors are value types the
            // copy can be moved without changing the original.
            return MemberwiseClone() as ArrowSection;
        }

        /// <summary>
        /// Clone
        /// </summary>
        /// <param name="deltaPoint">the delta between the old location and new location</param>
        /// <returns></returns>
        public override BaseSection Clone(PointF deltaPoint)
        {
            ArrowSection arrowSection = MemberwiseClone() as ArrowSection;
            // The argument becomes the clone's start point and the end is shifted by the same
            // amount, which keeps length and direction. For example, start (10,10), end (50,10)
            // and an argument of (20,30) give a clone from (20,30) to (60,30). An argument of
            // (0,0) returns an unchanged copy.
            if (arrowSection != null && deltaPoint != PointF.Empty)
            {
                arrowSection.StartPosition = deltaPoint;
                arrowSection.EndPosition.X = arrowSection.EndPosition.X + (deltaPoint.X - StartPosition.X);
                arrowSection.EndPosition.Y = arrowSection.EndPosition.Y + (deltaPoint.Y - StartPosition.Y);
            }
            return arrowSection;
        }
        /// <summary>
        /// Draw the arrow
        /// </summary>
        /// <param name="drawingArgs"></param>
        public override void Draw(SectionDrawArgs drawingArgs)
        {
            Pen pen = CreatePen();
            if (pen != null)
            {
                // The offsets are added to copies, so a drag preview draws at the moved place
                // while the stored positions stay put until EndMove.
                PointF startPt = StartPosition;
                PointF endPt = EndPosition;
                startPt.X = startPt.X + OffsetX;
                startPt.Y = startPt.Y + OffsetY;
                endPt.X = endPt.X + OffsetX;
                endPt.Y = endPt.Y + OffsetY;
                // If either shifted point lands on (0,0), nothing is drawn.
                if (startPt != PointF.Empty && endPt != PointF.Empty)
                {
                    drawingArgs.Graphics.DrawLine(pen, startPt, endPt);
                    pen.Dispose();
                }
            }
        }
        /// <summary>
        /// draw background
        /// </summary>
        /// <param name="drawingArgs"></param>
        public override void DrawBackground(SectionDrawArgs drawingArgs)
        {
            Graphics graphics = drawingArgs.Graphics;
            SolidBrush solidBrush = new SolidBrush(System.Drawing.Color.Black);
            // Handle 0 is the start and handle 1 the end; each gets a black square placed and
            // sized by GetHandleRectangle from the line width.
            for (int i = 0; i < 2; i++)
            {
                PointF startPt = StartPosition;
                PointF endPt = EndPosition;
                startPt.X = startPt.X + OffsetX;
                startPt.Y = startPt.Y + OffsetY;
                endPt.X = endPt.X + OffsetX;
                endPt.Y = endPt.Y + OffsetY;
                Rectangle handleRectangle = GetHandleRectangle(i, LineWidth, startPt, endPt);
                graphics.FillRectangle(solidBrush, handleRectangle);
            }
            solidBrush.Dispose();
        }

        /// <summary>
        /// judge Point is insertion with Line
        /// </summary>
        /// <param name="point"></param>
        /// <param name="g"></param>
        /// <returns></returns>
        public override bool PointIsInsection(PointF point, Graphics g)
        {
            PointF startPt = StartPosition;
            PointF endPt = EndPosition;
            startPt.X = startPt.X + OffsetX;
            startPt.Y = startPt.Y + OffsetY;
            endPt.X = endPt.X + OffsetX;
            endPt.Y = endPt.Y + OffsetY;
            // (0,0) counts as no point, so a click exactly at the origin, or an arrow with an end
            // there, never hits.
            if (point == PointF.Empty || startPt == PointF.Empty || endPt == PointF.Empty)
            {
                return false;
            }
            bool result;
            using (GraphicsPath graphicsPath = new GraphicsPath())
            {
                // A pen at least 6 wide gives thin arrows a usable click band. A zero-length line
                // is nudged by one pixel on each axis so the path has a segment to widen.
                Pen pen = new Pen(System.Drawing.Color.Black, (LineWidth < 6) ? 6 : LineWidth);
                if (startPt.Equals(endPt))
                {
                    endPt.X += 1f;
                    endPt.Y += 1f;
                }
                graphicsPath.AddLine(startPt.X, startPt.Y, endPt.X, endPt.Y);
                graphicsPath.Widen(pen);
                // Before the test, the widened band is turned by Rotation degrees around the
                // centre of its own bounds.
                if (Rotation != 0)
                {
                    RectangleF bounds = graphicsPath.GetBounds();
                    Matrix matrix = new Matrix();
                    matrix.RotateAt(Rotation, new PointF(bounds.Left + bounds.Width / 2f, bounds.Top + bounds.Height / 2f), MatrixOrder.Append);
                    graphicsPath.Transform(matrix);
                    matrix.Dispose();
                }
                Region region = new Region(graphicsPath);
                result = region.IsVisible(point);
            }
            return result;
        }

        public override void Insert(PointF postion)
        {
        }
        /// <summary>
        /// Move the shape a distance of deltaX & deltaY on the drawing canvas.
        /// </summary>
        /// <param name="deltaX">The distance to move in the X direction.</param>
        /// <param name="deltaY">The distance to move in the Y direction.</param>
        public override void Move(double deltaX, double deltaY)
        {
            // Each call replaces the offset rather than adding to it, so callers pass the total
            // distance since the drag began. Convert.ToInt32 rounds halves to even, so 2.5 becomes
            // 2 and 3.5 becomes 4.
            OffsetX = System.Convert.ToInt32(deltaX);
            OffsetY = System.Convert.ToInt32(deltaY);
        }
        /// <summary>
        /// Apply the offset after moving
        /// </summary>
        public override void EndMove()
        {
            // Folding the offset into both points and then zeroing it ends the drag; without the
            // reset, the offset would be added again at every later draw.
            StartPosition.X += OffsetX;
            EndPosition.X += OffsetX;
            StartPosition.Y += OffsetY;
            EndPosition.Y += OffsetY;
            OffsetX = 0;
            OffsetY = 0;
        }
        public override void Rotate(int angle)
        {
        }
        public override void Scale(int scaleWidth, int scaleHeight)
        {
        }
        /// <summary>
        /// Get the head point whose handle contains the given point
        /// </summary>
        /// <param name="ptHead"></param>
        /// <returns></returns>
        public PointF HitTestHandle(PointF ptHead)
        {
            // Handles are placed around the offset points, but the stored, unshifted point is
            // returned so it matches MoveHandle's comparison. The start handle is tested first, so
            // where both squares overlap the start wins. A miss returns (0,0).
            PointF startPt = StartPosition;
            PointF endPt = EndPosition;
            startPt.X += OffsetX;
            startPt.Y += OffsetY;
            endPt.X += OffsetX;
            endPt.Y += OffsetY;
            Region region = new Region();
            Rectangle handleRectangle = GetHandleRectangle(0, LineWidth, startPt, endPt);
            region.MakeEmpty();
            region.Union(handleRectangle);
            if (region.IsVisible(ptHead))
            {
                region.Dispose();
                return StartPosition;
            }
            Rectangle handleRectangle2 = GetHandleRectangle(1, LineWidth, startPt, endPt);
            region.MakeEmpty();
            region.Union(handleRectangle2);
            if (region.IsVisible(ptHead))
            {
                region.Dispose();
                return EndPosition;
            }
            region.Dispose();
            return PointF.Empty;
        }
        /// <summary>
        /// Add a offset to start or end point
        /// </summary>
        /// <param name="ptHead"></param>
        /// <param name="deltaX"></param>
        /// <param name="deltaY"></param>
        public void MoveHandle(PointF ptHead, int deltaX, int deltaY)
        {
            // The point is matched by exact value against the stored positions, so it should come
            // from HitTestHandle. When start and end coincide only the start moves, and a point
            // matching neither changes nothing.
            if (ptHead == StartPosition)
            {
                StartPosition.X += deltaX;
                StartPosition.Y += deltaY;
            }
            else if (ptHead == EndPosition)
            {
                EndPosition.X += deltaX;
                EndPosition.Y += deltaY;
            }

        }
        /// <summary>
        /// Create the drawArg in inserting
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="mouseLocation"></param>
        /// <returns></returns>
        public override SectionDrawArgs GetInsertDrawArgs(Graphics graphics, PointF mouseLocation)
        {
            // All four draw-argument builders return the same Selected status with an empty
            // rectangle, whatever state they are asked for, and each throws on a null Graphics.
            if (graphics == null)
            {
                throw new ArgumentNullException("graphics");
            }
            RectangleF empty = RectangleF.Empty;
            return new SectionDrawArgs(this, graphics, SectionStatusType.Selected, empty);
        }
        /// <summary>
        /// Create the drawArg in moving
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="iDeltaX"></param>
        /// <param name="iDeltaY"></param>
        /// <returns></returns>
        public override SectionDrawArgs GetMoveDrawArgs(Graphics graphics, int iDeltaX, int iDeltaY)
        {
            if (graphics == null)
            {
                throw new ArgumentNullException("graphics");
            }
            RectangleF empty = RectangleF.Empty;
            return new SectionDrawArgs(this, graphics, SectionStatusType.Selected, empty);
        }
        /// <summary>
        /// Create normal drawArg
        /// </summary>
        /// <param name="graphics"></param>
        /// <returns></returns>
        public override SectionDrawArgs GetNormalDrawArgs(Graphics graphics)
        {
            if (graphics == null)
            {
                throw new ArgumentNullException("graphics");
            }
            RectangleF empty = RectangleF.Empty;
            return new SectionDrawArgs(this, graphics, SectionStatusType.Selected, empty);
        }
        /// <summary>
        /// Create selected drawArg
        /// </summary>
        /// <param name="graphics"></param>
        /// <returns></returns>
        public override SectionDrawArgs GetSelectedDrawArgs(Graphics graphics)
        {
            if (graphics == null)
            {
                throw new ArgumentNullException("graphics");
            }
            RectangleF empty = RectangleF.Empty;
            return new SectionDrawArgs(this, graphics, SectionStatusType.Selected, empty);
        }
        /// <summary>
        /// Get the rectangle spanned by the arrow, empty for a horizontal or vertical arrow
        /// </summary>
        /// <param name="g"></param>
        /// <returns></returns>
        public override RectangleF GetRectangle(Graphics g)
        {
            RectangleF result = RectangleF.Empty;
            // Width and height are end minus start, so they are negative when the end lies left of
            // or above the start. For example, start (40,40) and end (10,60) give (40,40) with
            // size -30 by 20. Equal X or equal Y values give an empty rectangle.
            if (StartPosition.X != EndPosition.X && StartPosition.Y != EndPosition.Y)
            {
                result = new RectangleF(StartPosition.X, StartPosition.Y, EndPosition.X - StartPosition.X, EndPosition.Y - StartPosition.Y);
            }
            return result;
        }




    }

}
