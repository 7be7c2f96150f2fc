/*
 * Keeps a list of vertices for a drawing element on a drawing split into levels, works out their
 * bounding box, and paints them as a polyline with filled handle rectangles. While a drag is in
 * progress, Move sets the horizontal offset to the given value but changes the vertical offset
 * only in jumps between the bands bounded by FirstLevel through FourthLevel. Draw and
 * DrawBackground add the current offset to each vertex on screen, and EndMove later writes it into
 * the vertices and zeroes it. Subclasses fill listPointF in setListPointF and then call the base
 * version so Min and Max follow the new vertices. Clone makes a deep copy by a binary
 * serialization round trip.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using RenvoRa.Section;
using RenvoRa.Types;

namespace RenvoRa.Section.AIPathSection
{
    [Serializable]
    public class AIPathBaseSection : BaseSection
    {
        protected virtual Color brushColor => Color.Green;
        public string Id { get; set; }
        /// <summary>
        /// When true, Move only records the requested deltas in the temp offsets and leaves
        /// OffsetX/OffsetY untouched, so the drawn position does not follow the drag.
        /// </summary>
        public bool blMove = false;
        /// <summary>
        ///     半高
        /// </summary>
        public double halfHeight { get; set; } = 0;

        public List<string> tagGuids = new List<string>();
        /// <summary>
        /// 最大坐标
        /// </summary>
        public PointF Max { get; set; }

        /// <summary>
        /// 最小坐标
        /// </summary>
        public PointF Min { get; set; }

        /// <summary>
        /// 系统名称
        /// </summary>
        public string SystemName { get; set; }

        public bool IsHAlign;
        /// <summary>
        /// 画线颜色
        /// </summary>
        protected Color _LineColor = Color.Black;

        /// <summary>
        /// Used as the pen width in Draw and also passed to GetHandleRectangle in DrawBackground.
        /// </summary>
        protected int _LineWidth = 2;

        /// <summary>
        /// Cast straight to DashStyle when drawing, so the default 0 gives a solid line.
        /// </summary>
        protected int _LineType = 0;

        /// <summary>
        /// Vertices in committed coordinates; drag offsets are added only while drawing until
        /// EndMove writes them in, and getMinMax derives Min/Max from this list.
        /// </summary>
        protected List<PointF> listPointF = new List<PointF>();
        /// <summary>
        /// Each new instance gets a fresh GUID string as Id; Clone keeps the Id of the source,
        /// because deserialization does not run this constructor.
        /// </summary>
        public AIPathBaseSection()
        {
            tempOffsetY = 0;
            tempOffsetX = 0;
            IsHAlign = true;
            Id = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Pending drag offsets kept as doubles; OffsetX/OffsetY receive the same values through
        /// Convert.ToInt32, which rounds to the nearest integer with ties going to even.
        /// </summary>
        protected double tempOffsetY = 0;
        protected double tempOffsetX = 0;

        /// <summary>
        /// The base step only refreshes Min and Max, so overrides must fill listPointF before
        /// calling it.
        /// </summary>
        protected virtual void setListPointF( PointF location, double angel )
        {

            getMinMax(); ;

        }

        /// <summary>
        /// 判断点是否在图区域内部，包括边界
        /// </summary>
        /// <param name="p"></param>
        public bool isPointInside( PointF p )
        {
            // Inclusive box test against the last computed Min/Max; pending offsets are not
            // applied, so during a drag it tests the committed position.
            return Max.X >= p.X && Max.Y >= p.Y &&
                   p.X >= Min.X && p.Y >= Min.Y;
        }


        protected void getMinMax()
        {
            // Min takes the smallest X and the smallest Y separately and Max the largest of each,
            // so the corners need not be vertices: for (0,5) and (4,1), Min is (0,1) and Max is
            // (4,5).
            var orderX = listPointF.OrderBy(s => s.X).ToList();
            var orderY = listPointF.OrderBy(s => s.Y).ToList();
            // With an empty list Min and Max keep their previous values, which start as (0,0).
            if (orderX != null && orderY != null && orderX.Count > 0 && orderY.Count > 0)
            {
                Min = new PointF(orderX.FirstOrDefault().X, orderY.FirstOrDefault().Y);
                Max = new PointF(orderX.Last().X, orderY.Last().Y);
            }

        }
        /// <summary>
        /// 选中tag
        /// </summary>
        public void selectSection()
        {

            SolidBrush bui = new SolidBrush(Color.FromArgb(1, 158, 213));
        }
        public override void DrawBackground( SectionDrawArgs args )
        {
            Graphics graph = args.Graphics;
            SolidBrush bui = new SolidBrush(Color.Black);

            Rectangle firstRectangle = Rectangle.Empty;
            Rectangle secondRectangle = Rectangle.Empty;

            // Segment i joins vertices i and i+1, shifted by the drag offset; only the index-0
            // handle is filled inside the loop.
            for ( int i = 0; i < listPointF.Count - 1; i++ )
            {
                PointF start = listPointF[i];
                PointF end = listPointF[i + 1];
                start.X += OffsetX;
                start.Y += OffsetY;
                end.X += OffsetX;
                end.Y += OffsetY;
                firstRectangle = GetHandleRectangle(0, _LineWidth, start, end);
                secondRectangle = GetHandleRectangle(1, _LineWidth, start, end);

                graph.FillRectangle(bui, firstRectangle);
            }
            // After the loop secondRectangle holds the index-1 handle of the last segment only; it
            // stays Empty when there are fewer than two vertices, and in that case nothing is
            // filled.
            if ( secondRectangle != Rectangle.Empty )
            {
                graph.FillRectangle(bui, secondRectangle);
            }

            bui.Dispose();
        }
        /// <summary>
        ///     绘制折线
        /// </summary>
        public override void Draw( SectionDrawArgs args )
        {
            Graphics graph = args.Graphics;
            Pen pen = new Pen(_LineColor, _LineWidth);
            pen.LineJoin = LineJoin.Round;
            pen.DashStyle = ( DashStyle )_LineType;
            // softCount is the number of vertices plus one when EndPosition is set;
            // Graphics.DrawLines needs at least two points, which is why the method returns early
            // at one or zero.
            int softCount = listPointF.Count;
            if ( EndPosition != PointF.Empty )
            {
                ++softCount;
            }
            if ( softCount <= 1 )
            {
                return;
            }
            PointF[] points = new PointF[softCount];
            for ( int i = 0; i < listPointF.Count; i++ )
            {
                points[i] = listPointF[i];
                points[i].X += OffsetX;
                points[i].Y += OffsetY;
            }
            // EndPosition goes into the extra last slot, shifted by the same offset as the
            // vertices, giving a trailing segment from the last vertex.
            if ( EndPosition != PointF.Empty && listPointF.Count < softCount )
            {
                points[listPointF.Count] = EndPosition;
                points[listPointF.Count].X += OffsetX;
                points[listPointF.Count].Y += OffsetY;
            }
            graph.DrawLines(pen, points);
            // EndPosition is cleared after every paint, so a caller that wants the trailing
            // segment must set it again before each Draw.
            EndPosition = PointF.Empty;
            pen.Dispose();
        }

        public override void Scale( int scaleWidth, int scaleHeight )
        {
        }

        /// <summary>
        /// 获取图纸层级
        /// </summary>
        /// <returns></returns>
        public int GetLevel()
        {
            // The level number is 1 plus the count of levels lying below Location.Y, and a level
            // equal to Location.Y within 0.0001 stops the count. Example: LevelList {300,100} and
            // Location.Y 150 sort to 100,300; 150 passes 100, giving 2, and stops at 300, so the
            // result is 2. An empty list returns 1.
            var orderLevelList = LevelList.OrderBy(s => s).ToList();

            int levelNo = 1;
            foreach ( var item in orderLevelList )
            {
                if ( Location.Y < item || Convert.ToDouble(Math.Abs(Location.Y - item)) < 0.0001 )
                {
                    break;
                }
                levelNo++;
            }
            return levelNo;
        }
        /// <summary>
        ///     更改位置
        /// </summary>
        public override void Move( double deltaX, double deltaY )
        {
            if ( blMove )
            {
                tempOffsetX = deltaX;
                tempOffsetY = deltaY;
            }
            else
            {
                // OffsetX is set to deltaX, not added to, so each call replaces the previous
                // horizontal offset.
                OffsetX = Convert.ToInt32(deltaX);
                // Without a positive FirstLevel there are no bands: only tempOffsetX is recorded
                // and the vertical offset stays as it was.
                if ( FirstLevel <= 0 )
                {
                    tempOffsetX = deltaX;
                    return;
                }

                // When SecondLevel is missing or not greater than FirstLevel, only the horizontal
                // offset is applied and any vertical offset is cleared.
                if ( FirstLevel >= SecondLevel || SecondLevel <= 0 )
                {
                    tempOffsetX = deltaX;
                    OffsetX = Convert.ToInt32(deltaX);
                    tempOffsetY = 0;
                    OffsetY = Convert.ToInt32(0);
                    return;
                }


                #region 第一图纸区域

                // The band is chosen from Location.Y + OffsetY + halfHeight. Inside a band a drag
                // moves nothing vertically; only a deltaY that carries that value past a level
                // makes OffsetY jump by the band height. Example: FirstLevel 100, SecondLevel 300,
                // Location.Y 50, halfHeight 10, OffsetY 0 gives 60, the first band; deltaY 60
                // gives 120 > 100, so OffsetY grows by 200.
                if ( Location.Y + OffsetY + halfHeight < FirstLevel )
                {
                    if ( deltaY > 0 && Location.Y + halfHeight + deltaY > FirstLevel )
                    {
                        // If the committed position already lies in the target band, clearing both
                        // offsets returns the element there instead of adding a jump.
                        if ( Location.Y + halfHeight > FirstLevel &&
                             Location.Y + halfHeight < SecondLevel )
                        {
                            OffsetY = 0;
                            tempOffsetY = 0;
                        }
                        else
                        {
                            deltaY = Convert.ToInt32(SecondLevel - FirstLevel);
                            tempOffsetY += deltaY;
                            OffsetY += Convert.ToInt32(deltaY);
                        }
                    }
                }
                #endregion

                #region 第二图纸区域

                else if ( Location.Y + OffsetY + halfHeight > FirstLevel &&
                          Location.Y + OffsetY + halfHeight < SecondLevel )
                {
                    // Moving up out of the second band mirrors the case above with a negative jump
                    // of FirstLevel − SecondLevel; moving down into the third band requires a
                    // positive ThirdLevel.
                    if ( deltaY < 0 && Location.Y + deltaY + halfHeight < FirstLevel )
                    {
                        if ( Location.Y + halfHeight < FirstLevel )
                        {
                            OffsetY = 0;
                            tempOffsetY = 0;
                        }
                        else
                        {
                            deltaY = Convert.ToInt32(FirstLevel - SecondLevel);
                            tempOffsetY += deltaY;
                            OffsetY += Convert.ToInt32(deltaY);
                        }
                    }
                    else if ( deltaY > 0 && Location.Y + halfHeight + deltaY > SecondLevel && ThirdLevel > 0 )
                    {
                        if ( Location.Y + halfHeight > SecondLevel &&
                             Location.Y + halfHeight < ThirdLevel )
                        {
                            OffsetY = 0;
                            tempOffsetY = 0;
                        }
                        else
                        {
                            deltaY = Convert.ToInt32(ThirdLevel - SecondLevel);
                            tempOffsetY += deltaY;
                            OffsetY += Convert.ToInt32(deltaY);
                        }
                    }
                }

                #endregion

                #region 第三图纸区域

                else if ( ThirdLevel > 0 && Location.Y + OffsetY + halfHeight > SecondLevel &&
                          Location.Y + OffsetY + halfHeight < ThirdLevel )
                {
                    // The same rules apply one band lower: up by SecondLevel − ThirdLevel, and
                    // down into the fourth band only when FourthLevel is positive.
                    if ( deltaY < 0 && Location.Y + deltaY + halfHeight < SecondLevel )
                    {
                        if ( Location.Y + halfHeight < SecondLevel )
                        {
                            OffsetY = 0;
                            tempOffsetY = 0;
                        }
                        else
                        {
                            deltaY = Convert.ToInt32(SecondLevel - ThirdLevel);
                            tempOffsetY += deltaY;
                            OffsetY += Convert.ToInt32(deltaY);
                        }
                    }
                    else if ( deltaY > 0 && Location.Y + halfHeight + deltaY > ThirdLevel && FourthLevel > 0 )
                    {
                        if ( Location.Y + halfHeight > ThirdLevel &&
                             Location.Y + halfHeight < FourthLevel )
                        {
                            OffsetY = 0;
                            tempOffsetY = 0;
                        }
                        else
                        {
                            deltaY = Convert.ToInt32(FourthLevel - ThirdLevel);
                            tempOffsetY += deltaY;
                            OffsetY += Convert.ToInt32(deltaY);
                        }
                    }
                }

                #endregion

                #region 第四图纸区

                else if ( FourthLevel > 0 && Location.Y + OffsetY + halfHeight > ThirdLevel &&
                          Location.Y + OffsetY + halfHeight < FourthLevel )
                {
                    // The fourth band only allows moving back up, since no lower band is checked.
                    if ( deltaY < 0 && Location.Y + deltaY + halfHeight < ThirdLevel )
                    {
                        if ( Location.Y + halfHeight < ThirdLevel )
                        {
                            OffsetY = 0;
                            tempOffsetY = 0;
                        }
                        else
                        {
                            deltaY = Convert.ToInt32(ThirdLevel - FourthLevel);
                            tempOffsetY += deltaY;
                            OffsetY += Convert.ToInt32(deltaY);
                        }
                    }
                }

                #endregion

                // Every path that reaches the band checks ends here, including one where no band
                // matched, such as a value lying exactly on a level, because the comparisons are
                // strict.
                tempOffsetX = deltaX;
            }
        }
        /// <summary>
        ///     更改位置
        /// </summary>
        public void TranslateMove( double deltaX, double deltaY )
        {
            // Sets both offsets directly, with no level snapping and no blMove check.
            OffsetX = Convert.ToInt32(deltaX);
            tempOffsetX = deltaX;
            OffsetY = Convert.ToInt32(deltaY);
            tempOffsetY = deltaY;
        }

        /// <summary>
        /// Adds the integer offsets to every vertex and zeroes OffsetX/OffsetY; the temp offsets,
        /// Location and Min/Max are left unchanged here.
        /// </summary>
        public override void EndMove()
        {
            int count = listPointF.Count;
            for ( int i = 0; i < count; i++ )
            {
                PointF newPoint = new PointF(listPointF[i].X + OffsetX, listPointF[i].Y + OffsetY);
                listPointF[i] = newPoint;
            }
            OffsetX = 0;
            OffsetY = 0;
        }

        public override void Rotate( int angle )
        {
            PointF res = new PointF();
        }
        /// <summary>
        ///     获得管段正常绘制时的DrawArgs
        /// </summary>
        public override SectionDrawArgs GetNormalDrawArgs( Graphics graphics )
        {
            // The draw-args factories each reject a null Graphics and pass an empty rectangle;
            // they differ only in the status they set.
            if ( graphics == null )
                throw new ArgumentNullException("graphics");

            RectangleF empty = RectangleF.Empty;
            return new SectionDrawArgs(this, graphics, SectionStatusType.Normal, empty);
        }

        /// <summary>
        ///     获得管段选中时的DrawArgs
        /// </summary>
        public override SectionDrawArgs GetSelectedDrawArgs( Graphics graphics )
        {
            if ( graphics == null )
                throw new ArgumentNullException("graphics");

            RectangleF empty = RectangleF.Empty;
            return new SectionDrawArgs(this, graphics, SectionStatusType.Normal, empty);
        }

        /// <summary>
        ///     获得管段插入时的DrawArgs
        /// </summary>
        /// <param name="graphics">实行绘制操作的对象</param>
        /// <param name="mouseLocation">鼠标的当前位置</param>
        /// <returns>告诉绘图程序如何画该管段的对象</returns>
        public override SectionDrawArgs GetInsertDrawArgs( Graphics graphics, PointF mouseLocation )
        {
            if ( graphics == null )
                throw new ArgumentNullException("graphics");

            var r = RectangleF.Empty;
            return new SectionDrawArgs(this, graphics, SectionStatusType.Inserting, r);
        }

        /// <summary>
        ///     获得管段移动时的DrawArgs
        /// </summary>
        /// <param name="graphics">实行绘制操作的对象</param>
        /// <param name="deltaX">鼠标移动的X值，正数为向右移动，负数为向左移动</param>
        /// <param name="deltaY">鼠标移动的Y值，正数为向下移动，负数为向上移动</param>
        /// <returns>告诉绘图程序如何画该管段的对象</returns>
        public override SectionDrawArgs GetMoveDrawArgs( Graphics graphics, int deltaX, int deltaY )
        {
            if ( graphics == null )
                throw new ArgumentNullException("graphics");

            RectangleF empty = RectangleF.Empty;
            return new SectionDrawArgs(this, graphics, SectionStatusType.Inserting, empty);
        }

        /// <summary>
        ///     插入对象
        /// </summary>
        public override void Insert( PointF postion )
        {
        }

        /// <summary>
        ///     克隆对象 :深拷贝,图元的一个副本
        /// </summary>
        /// <returns>返回克隆结果</returns>
        public override BaseSection Clone()
        {
            // Deep copy by a BinaryFormatter round trip: every field reachable from this object,
            // including subclass fields, must be serializable, otherwise Serialize throws and the
            // exception propagates. The copy keeps the same Id.
            BaseSection section;
            try
            {
                using ( MemoryStream ms = new MemoryStream() )
                {
                    BinaryFormatter bmf = new BinaryFormatter();
                    bmf.Serialize(ms, this);
                    ms.Seek(0, SeekOrigin.Begin);
                    section = bmf.Deserialize(ms) as BaseSection;
                }
            }
            catch ( Exception ex )
            {
                throw ex;
            }
            return section;
        }

        /// <summary>
        /// 图纸包含
        /// </summary>
        /// <returns></returns>
        public override bool PointIsInsection( PointF location, Graphics g )
        {
            // Always false at this level; CircleBaseSection overrides it with a distance test.
            return false;
        }

        /// <summary>
        /// 获取图纸边界
        /// </summary>
        /// <returns></returns>
        public override RectangleF GetRectangle( Graphics g )
        {
            RectangleF rectangleF = RectangleF.Empty;
            return rectangleF;
        }
    }
}
