/*
 * Draws a dimension-style marker between two points, with an optional text label. CreateTab scales
 * both points by designScale and keeps them in fields. It decides the orientation and builds three
 * two-point strokes: a tick at each end and a main line that overshoots each end by 4 units. The
 * text constructors call CreateTab first, because the label is centred on the fields it fills.
 * Draw strokes the three segments, shifted by the drag offset, and resets the line colour to black
 * afterwards. PointIsInsection hit-tests against the scaled segment through GetPointIsInLine.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SystemColor = System.Drawing.Color;

namespace RenvoRa.Section.AIPathSection
{
    [Serializable]
    public class TagSection : AIPathBaseSection
    {
        /// <summary>
        /// Starts as true. CreateTab sets it to false when the scaled Y values differ by more than
        /// 0.01. The text constructors then pass it on to the label.
        /// </summary>
        private bool isHorizontal = true;
        /// <summary>
        /// 字体类
        /// </summary>
        public TxtSection tagFontSecion = null;

        /// <summary>
        /// 标记绘图点
        /// </summary>
        private List<List<PointF>> points = null;

        /// <summary>
        /// A fresh GUID string is assigned in every constructor.
        /// </summary>
        public string TagGuid = "";

        private double y = 0;

        private double y2 = 0;

        private double x = 0;

        private double x2 = 0;

        /// <summary>
        /// 标记无文字
        /// </summary>
        public TagSection(PointF location1, PointF location2, double designScale, SystemColor color)
        {
            TagGuid = Guid.NewGuid().ToString();
            // This assignment only changes the local parameter, and CreateTab then receives that
            // value as the line colour.
            color = SystemColor.FromArgb(23, 125, 127);
            Location = new PointF((float)(location1.X * designScale), (float)(location1.Y * designScale));
            CreateTab(location1, location2, designScale, color);
        }

        /// <summary>
        /// 标记带文字
        /// </summary>
        public TagSection(PointF location1, PointF location2, double designScale, string strTxt, int fontSize, SystemColor color)
        {
            // The font size is clamped to the range 7 to 9. For example, 12 becomes 9 and 5
            // becomes 7.
            if (fontSize < 7)
            {
                fontSize = 7;
            }
            else if (fontSize > 9)
            {
                fontSize = 9;
            }

            Location = new PointF((float)(location1.X * designScale), (float)(location1.Y * designScale));
            TagGuid = Guid.NewGuid().ToString();
            color = SystemColor.FromArgb(23, 125, 127);

            // The marker lines are black here, while the label gets the colour set just above.
            CreateTab(location1, location2, designScale, SystemColor.Black);

            // The label's centre is the midpoint of the scaled end points. It is valid only
            // because CreateTab has already filled x, y, x2 and y2.
            PointF point = new PointF((float)((x + x2) / 2), (float)((y + y2) / 2));
            tagFontSecion = new TxtSection(point, strTxt, color, fontSize, 1, isHorizontal);

        }

        /// <summary>
        /// 标记带文字
        /// </summary>
        public TagSection(PointF location1, PointF location2, double designScale, string strTxt, int fontSize, SystemColor color, string strGuid)
        {
            if (fontSize < 7)
            {
                fontSize = 7;
            }
            else if (fontSize > 9)
            {
                fontSize = 9;
            }

            Location = new PointF((float)(location1.X * designScale), (float)(location1.Y * designScale));
            // Id is taken from the caller, while TagGuid is still newly generated.
            Id = strGuid;
            TagGuid = Guid.NewGuid().ToString();
            color = SystemColor.FromArgb(23, 125, 127);

            CreateTab(location1, location2, designScale, SystemColor.Black);

            PointF point = new PointF((float)((x + x2) / 2), (float)((y + y2) / 2));
            tagFontSecion = new TxtSection(point, strTxt, color, fontSize, 1, isHorizontal);

        }

        /// <summary>
        /// 标注形状数据
        /// </summary>
        private void CreateTab(PointF a, PointF b, double designScale, SystemColor color)
        {
            this._LineWidth = 1;

            _LineColor = color;

            // The scaled end points are kept in fields because PointIsInsection tests against this
            // segment later, and the text constructors centre the text on them.
            y = a.Y * designScale;
            y2 = b.Y * designScale;

            x = a.X * designScale;
            x2 = b.X * designScale;

            // A drop of up to 0.01 in Y still counts as horizontal.
            if (Math.Abs(y - y2) > 0.01)
            {
                isHorizontal = false;
            }

            if (isHorizontal)
            {
                // Horizontal layout. Each end gets a vertical tick running from 9 above to 4
                // below. The main line is pushed 4 units outward at both ends. For example, with
                // x=0 and x2=100 it runs from −4 to 104.
                List<PointF> listPoint = new List<PointF>() { new PointF((float)x, (float)(y - 9)), new PointF((float)x, (float)(y + 4)) };
                List<PointF> listPoint2 = new List<PointF>() { new PointF((float)(x > x2 ? x + 4 : x - 4), (float)y), new PointF((float)(x2 > x ? x2 + 4 : x2 - 4), (float)y2) };
                List<PointF> listPoint3 = new List<PointF>() { new PointF((float)x2, (float)(y2 + 4)), new PointF((float)x2, (float)(y2 - 9)) };

                points = new List<List<PointF>>() { listPoint, listPoint2, listPoint3 };
            }
            else
            {
                // Vertical layout. The same pattern is rotated, so the ticks run along X and the
                // main line overshoots in Y.
                List<PointF> listPoint = new List<PointF>() { new PointF((float)(x - 9), (float)y), new PointF((float)(x + 4), (float)y) };
                List<PointF> listPoint2 = new List<PointF>() { new PointF((float)x, (float)(y > y2 ? y + 4 : y - 4)), new PointF((float)x2, (float)(y2 > y ? y2 + 4 : y2 - 4)) };
                List<PointF> listPoint3 = new List<PointF>() { new PointF((float)(x2 + 4), (float)y2), new PointF((float)(x2 - 9), (float)y2) };

                points = new List<List<PointF>>() { listPoint, listPoint2, listPoint3 };
            }
        }

        /// <summary>
        /// Sets the line colour to red, and the next Draw uses it before resetting it to black.
        /// </summary>
        public override void DrawBackground(SectionDrawArgs args)
        {
            _LineColor = Color.Red;
        }
        public override void Draw(SectionDrawArgs args)
        {
            Graphics g = args.Graphics;
            System.Drawing.Pen p = new System.Drawing.Pen(_LineColor, _LineWidth);
            p.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
            p.DashStyle = (System.Drawing.Drawing2D.DashStyle)_LineType;

            int count = points.Count;

            //有第二个点
            if (EndPosition != PointF.Empty)
            {
                count++;
            }
            if (count <= 1) return;

            // Only the first and last point of each stroke are used, and each one is shifted by
            // the live drag offset.
            foreach (var item in points)
            {
                var listPointF = new PointF[2];

                listPointF[0] = item.First();
                listPointF[1] = item.Last();
                listPointF[0].X = listPointF[0].X + OffsetX;
                listPointF[0].Y = listPointF[0].Y + OffsetY;
                listPointF[1].X = listPointF[1].X + OffsetX;
                listPointF[1].Y = listPointF[1].Y + OffsetY;

                g.DrawLines(p, listPointF);
            }


           



            //重置临时坐标
            EndPosition = PointF.Empty;
            // This undoes a red colour set by DrawBackground. It also turns any other line colour,
            // such as the teal from the no-text constructor, to black after the first Draw.
            _LineColor = SystemColor.Black;//恢复正常颜色
            p.Dispose();
        }

        public override bool PointIsInsection(PointF location, Graphics g)
        {
            bool result = false;
            // Accepts points within 3 units of the segment. The segment is tested without any drag
            // offset.
            result = GetPointIsInLine(location, new PointF((float)x, (float)y), new PointF((float)x2, (float)y2), 3.0);
            return result;
        }

        /// <summary>
        /// Projects pf onto the line through p1 and p2 and accepts only a foot of the perpendicular
        /// strictly between the ends, at most range away. For example, with p1=(0,0), p2=(10,0) and
        /// pf=(5,2): a=50, c=100, r=0.5, the foot is (5,0) and d=2. That is true for a range of 3.
        /// </summary>
        public static bool GetPointIsInLine(PointF pf, PointF p1, PointF p2, double range)
        {

            //垂足为f，f = p2+ t[(p2-p1) * (pf-p1)/(p2-p1) * (p2-p1)]
            double a = (p2.X - p1.X) * (pf.X - p1.X) + (p2.Y - p1.Y) * (pf.Y - p1.Y);
            // A non-positive dot product means the projection falls at or before p1. This also
            // rejects a zero-length segment, where a is 0.
            if (a <= 0.0f)
                return false;

            double c = (p2.X - p1.X) * (p2.X - p1.X) + (p2.Y - p1.Y) * (p2.Y - p1.Y);

            // A projection at or beyond p2 is rejected, and this check also keeps r below 1.
            if (a >= c)
                return false;

            double r = a / c;
            //垂足的坐标
            double fx = p1.X + (p2.X - p1.X) * r;
            double fy = p1.Y + (p2.Y - p1.Y) * r;

            double d = Math.Sqrt((pf.X - fx) * (pf.X - fx) + (fy - pf.Y) * (fy - pf.Y));
            if (d > range)
                return false;

            return true;

        }


    }
}
