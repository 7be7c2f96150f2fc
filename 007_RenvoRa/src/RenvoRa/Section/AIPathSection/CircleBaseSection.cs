/*
 * Represents an ellipse element. The constructor scales the centre and both diameters by
 * designScale and keeps the four bounding-box corners in listPointF for Min/Max, and Draw paints
 * the ellipse from the centre and diameters. Unlike the base class, EndMove commits the move from
 * the temp offsets and also moves Location, and the hit test measures distance from the centre.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace RenvoRa.Section.AIPathSection
{
    [Serializable]
    public class CircleBaseSection : AIPathBaseSection
    {
        protected override Color brushColor => colors;

        /// <summary>
        /// Width and height of the ellipse after scaling by designScale.
        /// </summary>
        public float WDiameter;
        public float HDiameter;
        /// <summary>
        /// Returned as brushColor; it is set to black in the constructor, and the color argument
        /// becomes the line colour instead.
        /// </summary>
        public Color colors;
        public CircleBaseSection( PointF location, double wDiameter, double hDiameter, double designScale, Color color ) :
            base()
        {
            WDiameter = 0;
            HDiameter = 0;
            colors = Color.Black;
            // Example: location (10,20), diameters 6 and 4 and designScale 2 give Location
            // (20,40), WDiameter 12, HDiameter 8 and halfHeight 4.
            Location = new PointF(( float )( location.X * designScale ), ( float )( location.Y * designScale ));
            WDiameter = ( float )( wDiameter * designScale );
            HDiameter = ( float )( hDiameter * designScale );
            halfHeight = HDiameter / 2;
            _LineColor = color;
            setListPointF(Location, Angel);
        }
        protected override void setListPointF( PointF location, double angel )
        {
            // The list is cleared first, so calling this again replaces the corners rather than
            // adding to them.
            listPointF.Clear();
            listPointF.Add(new PointF(location.X + WDiameter / 2, location.Y + HDiameter / 2));
            listPointF.Add(new PointF(location.X + WDiameter / 2, location.Y - HDiameter / 2));
            listPointF.Add(new PointF(location.X - WDiameter / 2, location.Y - HDiameter / 2));
            listPointF.Add(new PointF(location.X - WDiameter / 2, location.Y + HDiameter / 2));

            base.setListPointF(location, angel);
        }
        public override void Draw( SectionDrawArgs args )
        {
            Graphics graph = args.Graphics;
            Pen pen = new Pen(_LineColor, _LineWidth);
            pen.LineJoin = LineJoin.Round;
            pen.DashStyle = (DashStyle)_LineType;


            // DrawEllipse takes the top-left corner of the bounding box, which is the centre minus
            // half of each diameter plus the drag offset.
            float p = Location.X - WDiameter / 2 + OffsetX;
            float p1 = Location.Y - HDiameter / 2 + OffsetY;
            graph.DrawEllipse(pen, p, p1, WDiameter, HDiameter);
            EndPosition = PointF.Empty;
            pen.Dispose();

        }
        public override void EndMove()
        {
            // Location moves by the temp offsets here, so later drawing starts from the committed
            // centre; all four offsets are then zeroed, and Min/Max are not recomputed.
            base.Location = new PointF(Location.X + ( float )tempOffsetX, Location.Y + ( float )tempOffsetY);
            int count = listPointF.Count;
            for ( int i = 0; i < count; i++ )
            {
                PointF newPoint = new PointF(listPointF[i].X + ( float )tempOffsetX, listPointF[i].Y + ( float )tempOffsetY);
                listPointF[i] = newPoint;
            }
            tempOffsetX = 0;
            tempOffsetY = 0;
            OffsetX = 0;
            OffsetY = 0;
        }
        /// <summary>
        /// 是否在图形内部
        /// </summary>
        public override bool PointIsInsection( PointF location, Graphics g )
        {
            // Compares the distance from the centre with half of WDiameter only, so the hit area
            // is a circle of that radius. Example: centre (0,0) and WDiameter 10; point (3,4) is
            // at distance 5 and counts as inside.
            double d = Math.Sqrt(Math.Pow(location.X - Location.X, 2) + Math.Pow(location.Y - Location.Y, 2));
            return d <= WDiameter / 2 ? true : false;
        }
    }
}
