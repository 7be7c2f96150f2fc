/*
 * Draws a cable tray as a rectangle outline with both diagonals crossing it. The outline vertices
 * come from this class's setListPointF and are drawn by the base polyline Draw. The diagonals are
 * kept separately in crossLines and drawn after the outline with the same pen settings and drag
 * offset. EndMove rebuilds the diagonals from Location plus the pending temp offsets, and then the
 * base call commits the outline.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using RenvoRa.Section;

namespace RenvoRa.Section.AIPathSection
{
    [Serializable]
    public class CableTraySection : RectangleBaseSection
    {
        public CableTraySection( PointF location, double Width, double Height, double designScale, Color color )
            : base(location, Width, Height, designScale, color)
        {
            // The line colour is fixed here after the base constructor has run, whatever color was
            // passed in.
            _LineColor = Color.FromArgb(229, 75, 77);
            Name = "CableTraySection";
        }
        /// <summary>
        /// 交叉线段
        /// </summary>
        private List<List<PointF>> crossLines = null;
        protected override void setListPointF( PointF location, double angel )
        {
            // Corners are Location ± half width and height, and the first corner is added again at
            // the end so the base polyline closes the rectangle. Points are appended to listPointF
            // rather than replacing its contents.
            UpperRightCorner = new PointF(location.X + width / 2, location.Y + height / 2);
            LowerRightCorner = new PointF(location.X + width / 2, location.Y - height / 2);
            LowerLeftCorner = new PointF(location.X - width / 2, location.Y - height / 2);
            UpperLeftCorner = new PointF(location.X - width / 2, location.Y + height / 2);
            listPointF.Add(UpperRightCorner);
            listPointF.Add(LowerRightCorner);
            listPointF.Add(LowerLeftCorner);
            listPointF.Add(UpperLeftCorner);
            listPointF.Add(UpperRightCorner);
            // Each diagonal joins opposite corners: one runs from upper-right to lower-left, and
            // two from lower-right to upper-left.
            List<PointF> one = new List<PointF>()
            {
                new PointF(location.X + width / 2, location.Y + height / 2),
                new PointF(location.X - width / 2, location.Y - height / 2)
            };
            List<PointF> two = new List<PointF>()
            {
                new PointF(location.X + width / 2, location.Y - height / 2),
                new PointF(location.X - width / 2, location.Y + height / 2)
            };
            crossLines = new List<List<PointF>>()
            {
                one,two
            };
            // Called last so that Min/Max are computed from the corners just added.
            base.setListPointF(location, angel);
        }
        public override void Draw( SectionDrawArgs args )
        {
            base.Draw(args);
            Graphics graph = args.Graphics;
            Pen pen = new Pen(_LineColor, _LineWidth);
            pen.LineJoin = LineJoin.Round;
            pen.DashStyle = (DashStyle)_LineType;
            // setListPointF must have run first because it creates crossLines; with its two
            // diagonals the count check passes.
            int softCount = crossLines.Count;
            if ( EndPosition != PointF.Empty )
            {
                ++softCount;
            }
            if ( softCount <= 1 )
            {
                return;
            }

            // Each diagonal is drawn as a two-point line shifted by the current drag offset.
            foreach ( var item in crossLines )
            {
                PointF[] points = new PointF[2];
                points[0] = item.First();
                points[1] = item.Last();
                points[0].X += OffsetX;
                points[0].Y += OffsetY;

                points[1].X += OffsetX;
                points[1].Y += OffsetY;

                graph.DrawLines(pen, points);
            }
            pen.Dispose();
        }
        public override void EndMove()
        {
            // Diagonals are rebuilt from Location plus the double temp offsets recorded by Move,
            // while the base call shifts the outline by the integer OffsetX/OffsetY.
            crossLines = new List<List<PointF>>()
            {
                new List<PointF>() {new PointF(
                                       Location.X + width / 2 + (float)tempOffsetX, Location.Y + height / 2 + (float)tempOffsetY),
                                   new PointF(Location.X - width / 2 + (float)tempOffsetX, Location.Y - height / 2 + (float)tempOffsetY)},
                new List<PointF>() {
                    new PointF(Location.X + width / 2 + (float)tempOffsetX, Location.Y - height / 2 + (float)tempOffsetY),
                    new PointF(Location.X - width / 2 + (float)tempOffsetX,Location.Y +  height / 2 + (float)tempOffsetY)
                }
            };



            base.EndMove();
        }
    }
}
