/*
 * Models a round pipe cross-section with an optional insulation ring around it. The constructor
 * scales the insulation thickness by designScale and then rebuilds the corner list. The corner
 * list, Draw and the hit test all add that thickness to the bare diameter. Draw strokes two
 * concentric ellipses: the outer one includes the insulation and the inner one is the pipe itself.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace RenvoRa.Section.AIPathSection
{
    [Serializable]
    public class PipeSection : CircleBaseSection
    {
        private const string PipeSectionName = "PipeSection";
        /// <summary>
        /// Insulation thickness in drawing units, already multiplied by designScale. Zero means the
        /// two ellipses drawn in Draw coincide.
        /// </summary>
        public float HeatPreservation;

        public PipeSection(PointF location, double Diameter, double Diameters, double heatPreservation, double designScale,
            Color color) : base(location, Diameter, Diameters, designScale, color)
        {
            HeatPreservation = 0;
            _LineColor = Color.FromArgb(230, 131, 108); //default line color
            Name = PipeSectionName;
            HeatPreservation = (float)(heatPreservation * designScale);
            // Rebuilt here, after HeatPreservation is assigned, so that the corners include the
            // scaled insulation.
            setListPointF(Location, Angel);
        }

        /// <summary>
        /// Stores the four corners of the box around the outer ellipse. They go in the order +X+Y,
        /// +X−Y, −X−Y, −X+Y and are not closed back to the first point. The angel argument is not
        /// used.
        /// </summary>
        protected override void setListPointF(PointF location, double angel)
        {
            listPointF.Clear();
           
            listPointF.Add(new PointF(location.X + WDiameter / 2 + HeatPreservation,
                location.Y + HDiameter / 2 + HeatPreservation));
            listPointF.Add(new PointF(location.X + WDiameter / 2 + HeatPreservation,
                location.Y - HDiameter / 2 - HeatPreservation));
            listPointF.Add(new PointF(location.X - WDiameter / 2 - HeatPreservation,
                location.Y - HDiameter / 2 - HeatPreservation));
            listPointF.Add(new PointF(location.X - WDiameter / 2 - HeatPreservation,
                location.Y + HDiameter / 2 + HeatPreservation));
        }

        public override void Draw(SectionDrawArgs args)
        {
            Graphics g = args.Graphics;
            Pen p = new Pen(_LineColor, _LineWidth);
            p.LineJoin = LineJoin.Round;
            p.DashStyle = (DashStyle)_LineType;

            // The outer ellipse grows by HeatPreservation on every side. For example, with
            // WDiameter=100 and HeatPreservation=10 it is 120 wide and starts at Location.X−60
            // plus the drag offset.
            float offsetX = Location.X - WDiameter / 2 + OffsetX - HeatPreservation;
            float offsetY = Location.Y - HDiameter / 2 + OffsetY - HeatPreservation;
            g.DrawEllipse(p, offsetX, offsetY, WDiameter + HeatPreservation * 2, HDiameter + HeatPreservation * 2);

            offsetX = Location.X - WDiameter / 2 + OffsetX;
            offsetY = Location.Y - HDiameter / 2 + OffsetY;
            g.DrawEllipse(p, offsetX, offsetY, WDiameter, HDiameter);

            //重置临时坐标
            EndPosition = PointF.Empty;
            p.Dispose();
        }

        /// <summary>
        /// Hit-tests against a circle whose radius is half of WDiameter plus the insulation.
        /// HDiameter and the drag offsets are ignored. With WDiameter=100 and HeatPreservation=10,
        /// a click 59 units from Location hits and one 61 units away misses.
        /// </summary>
        public override bool PointIsInsection(PointF location, Graphics g)
        {
            //点到圆心距离
            double distance = Math.Sqrt((Math.Pow((location.X - Location.X), 2) + Math.Pow((location.Y - Location.Y), 2)));

            if (distance <= WDiameter / 2 + HeatPreservation)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
