/*
 * Draws a support section as a filled polygon built from the base class's point list. An optional
 * trailing EndPosition vertex is added, and everything is shifted by the live drag offset. The
 * fill and default outline colour are the same fixed colour. Move and DrawBackground are
 * overridden with empty bodies.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace RenvoRa.Section.AIPathSection
{
    [Serializable]
    public class SupportSection : RectangleBaseSection
    {
        /// <summary>
        /// A fixed fill colour. The colour passed to the constructor does not change it.
        /// </summary>
        protected override Color brushColor
        {
            get { return Color.FromArgb(164, 196, 191); }
        }

        public SupportSection(PointF location, double Width, double Height, double designScale, Color color) : base(location, Width, Height, designScale, color)
        {
            _LineColor = Color.FromArgb(164, 196, 191); //default line color
            // A fixed display name that is set regardless of the constructor arguments.
            Name = "支吊架";
        }

        public override void Draw(SectionDrawArgs args)
        {
            Graphics g = args.Graphics;
            System.Drawing.Pen p = new System.Drawing.Pen(_LineColor, _LineWidth);
            p.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
            p.DashStyle = (DashStyle)_LineType;

            int count = listPointF.Count;
            //有第二个点
            if (EndPosition != PointF.Empty)
            {
                count++;
            }
            // DrawLines needs at least two points, so with fewer the method returns before drawing
            // anything.
            if (count <= 1) return;

            PointF[] ps = new PointF[count];
            for (int i = 0; i < listPointF.Count; i++)
            {
                ps[i] = listPointF[i];
                //以下偏移是因为拖动而形成的
                ps[i].X = ps[i].X + OffsetX;
                ps[i].Y = ps[i].Y + OffsetY;
            }

            // The trailing vertex is filled only when space for it was reserved above. It gets the
            // same drag offset as the stored points.
            if (EndPosition != PointF.Empty && listPointF.Count < count)
            {
                int point_index = listPointF.Count;
                ps[point_index].X = EndPosition.X;
                ps[point_index].Y = EndPosition.Y;

                //以下偏移是因为拖动而形成的
                ps[point_index].X = ps[point_index].X + OffsetX;
                ps[point_index].Y = ps[point_index].Y + OffsetY;

            }

            g.DrawLines(p, ps);


            SolidBrush sb = new SolidBrush(brushColor);
            // The fill uses the same shifted array as the outline, so any EndPosition vertex is
            // part of the filled area.
            g.FillPolygon(sb, ps);
            sb.Dispose();



            //重置临时坐标
            EndPosition = PointF.Empty;
            p.Dispose();
        }
        /// <summary>
        /// Empty, so calls to Move leave this section where it is.
        /// </summary>
        public override void Move(double deltaX, double deltaY)
        {
        }

        public override void DrawBackground(SectionDrawArgs args)
        {
        }
    }
}
