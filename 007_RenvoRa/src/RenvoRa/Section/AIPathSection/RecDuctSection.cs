/*
 * Models a rectangular duct cross-section with an optional insulation layer. setListPointF builds
 * an outer closed rectangle that includes the scaled insulation. It builds an inner rectangle at
 * the bare size only when the insulation is positive. EndMove commits a finished drag by shifting
 * every point, the corner fields and Location by the pending temporary offset, then clearing the
 * offsets. Draw strokes the outer outline and, when there is insulation, the inner outline too.
 * Both are shifted by the live drag offset and may be extended to a pending EndPosition.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace RenvoRa.Section.AIPathSection
{
    [Serializable]
    public class RecDuctSection : RectangleBaseSection
    {
        private const string RecDuctSectionName = "RecDuctSection";
        public float HeatPreservation;
        /// <summary>
        /// Bare-size rectangle that is drawn inside the insulated one. It stays empty until
        /// HeatPreservation is positive.
        /// </summary>
        protected List<PointF> innerListPointF;
        public RecDuctSection(PointF location, double Width, double Height, double HeatPreservation, double designScale, Color color) : base(location, Width, Height, designScale, color)
        {
            this.HeatPreservation = 0;
            innerListPointF = new List<PointF>();
            _LineColor = Color.FromArgb(24, 83, 141); //default line color
            Name = RecDuctSectionName;
            // The parameter shadows the field, so this. selects the field. The thickness is stored
            // already scaled.
            this.HeatPreservation = (float)(HeatPreservation * designScale);
            setListPointF(Location, Angel);
        }
        /// <summary>
        /// Upper means +Y here. For example, with location (0,0), width 200, height 100 and
        /// insulation 10, the outer corners are UR (110,60) and LL (−110,−60). The inner corners
        /// are (100,50) and (−100,−50).
        /// </summary>
        protected override void setListPointF(PointF location, double angel)
        {
            UpperRightCorner = new PointF(location.X + width / 2 + HeatPreservation, location.Y + height / 2 + HeatPreservation);
            LowerRightCorner = new PointF(location.X + width / 2 + HeatPreservation, location.Y - height / 2 - HeatPreservation);
            LowerLeftCorner = new PointF(location.X - width / 2 - HeatPreservation, location.Y - height / 2 - HeatPreservation);
            UpperLeftCorner = new PointF(location.X - width / 2 - HeatPreservation, location.Y + height / 2 + HeatPreservation);

            PointF inner_a = new PointF(location.X + width / 2, location.Y + height / 2);
            PointF inner_b = new PointF(location.X + width / 2, location.Y - height / 2);
            PointF inner_c = new PointF(location.X - width / 2, location.Y - height / 2);
            PointF inner_d = new PointF(location.X - width / 2, location.Y + height / 2);

            listPointF.Clear();
            listPointF.Add(UpperRightCorner);
            listPointF.Add(LowerRightCorner);
            listPointF.Add(LowerLeftCorner);
            listPointF.Add(UpperLeftCorner);
            // The first corner is repeated so that DrawLines closes the rectangle. The list ends
            // up with five points.
            listPointF.Add(UpperRightCorner);

            // With no insulation the inner list is neither cleared nor filled, and Draw does not
            // use it.
            if (HeatPreservation > 0)
            {
                innerListPointF.Clear();
                innerListPointF.Add(inner_a);
                innerListPointF.Add(inner_b);
                innerListPointF.Add(inner_c);
                innerListPointF.Add(inner_d);
                innerListPointF.Add(inner_a);
            }

        }

        /// <summary>
        /// Applies the drag preview permanently. The inner points share indexes with the outer ones
        /// and are shifted only while the inner list has that many entries.
        /// </summary>
        public override void EndMove()
        {
            int count = listPointF.Count;
            for (int i = 0; i < count; i++)
            {
                PointF f = new PointF(listPointF[i].X + (float)tempOffsetX, listPointF[i].Y + (float)tempOffsetY);
                listPointF[i] = f;
                if (innerListPointF.Count > i)
                {
                    PointF if_ = new PointF(innerListPointF[i].X + (float)tempOffsetX, innerListPointF[i].Y + (float)tempOffsetY);
                    innerListPointF[i] = if_;
                }
            }
            //同时重置描述位置
            UpperRightCorner = new PointF(UpperRightCorner.X + (float)tempOffsetX, UpperRightCorner.Y + (float)tempOffsetY);
            LowerRightCorner = new PointF(LowerRightCorner.X + (float)tempOffsetX, LowerRightCorner.Y + (float)tempOffsetY);
            LowerLeftCorner = new PointF(LowerLeftCorner.X + (float)tempOffsetX, LowerLeftCorner.Y + (float)tempOffsetY);
            UpperLeftCorner = new PointF(UpperLeftCorner.X + (float)tempOffsetX, UpperLeftCorner.Y + (float)tempOffsetY);

            Location = new PointF(Location.X + (float)tempOffsetX, Location.Y + (float)tempOffsetY);


            // The pending and display offsets are both zeroed, so the next Draw does not add the
            // drag a second time.
            tempOffsetX = 0;
            tempOffsetY = 0;

            OffsetX = 0;
            OffsetY = 0;
        }

        public override void Draw(SectionDrawArgs args)
        {
            Graphics g = args.Graphics;
            System.Drawing.Pen p = new System.Drawing.Pen(_LineColor, _LineWidth);
            p.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
            p.DashStyle = (DashStyle)_LineType;

            int count = listPointF.Count;
            // A set EndPosition adds one extra vertex after the closed outline. That lets a point
            // being placed show as a trailing segment.
            if (EndPosition != PointF.Empty)
            {
                count++;
            }
            // DrawLines needs at least two points.
            if (count <= 1) return;
            PointF[] ps = new PointF[count];
            for (int i = 0; i < listPointF.Count; i++)
            {
                ps[i] = listPointF[i];
                //以下偏移是因为拖动而形成的
                ps[i].X = ps[i].X + OffsetX; ;
                ps[i].Y = ps[i].Y + OffsetY;
            }
            if (EndPosition != PointF.Empty)
            {
                ps[listPointF.Count] = new PointF(EndPosition.X + OffsetX, EndPosition.Y + OffsetY);
            }
            g.DrawLines(p, ps);

            // The inner outline uses the same pen, drag offset and optional EndPosition vertex as
            // the outer one.
            if (HeatPreservation > 0)
            {
                count = innerListPointF.Count;
                if (EndPosition != PointF.Empty)
                {
                    count++;
                }
                if (count <= 1) return;
                ps = new PointF[count];
                for (int i = 0; i < listPointF.Count; i++)
                {
                    ps[i] = innerListPointF[i];
                    //以下偏移是因为拖动而形成的
                    ps[i].X = ps[i].X + OffsetX; ;
                    ps[i].Y = ps[i].Y + OffsetY;
                }

                if (EndPosition != PointF.Empty && listPointF.Count < count)
                {
                    int point_index = listPointF.Count;
                    ps[point_index] = EndPosition;
                    //以下偏移是因为拖动而形成的
                    ps[point_index].X = ps[point_index].X + OffsetX; ;
                    ps[point_index].Y = ps[point_index].Y + OffsetY;
                }
                g.DrawLines(p, ps);
            }

            //重置临时坐标
            EndPosition = PointF.Empty;
            p.Dispose();
        }
    }
}
