/*
 * Models a polyline whose vertices are PointF values boxed in an ArrayList, drawn with a pen built
 * from LineColor, LineWidth and a dash style taken from LineType. Move only sets OffsetX/OffsetY,
 * and every drawing and hit-testing routine adds that offset to each point until EndMove writes it
 * into the stored points and clears it. Endpoint editing takes two steps: GetEndpoint finds the
 * stored point whose handle lies under a location, and MoveEndPoint then shifts every point equal
 * to it. Hit testing widens each segment into a band at least 6 pixels wide; Rotate, Scale and
 * Insert do nothing.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

namespace RenvoRa.Section
{
    #region 直线
    /// <summary>
    ///  直线
    /// </summary>
    [Serializable]
    public class LineSection : BaseSection
    {
        private Color _lineColor;
        private int _lineWidth;
        /// <summary>
        /// Cast directly to DashStyle in Draw, so 0 is Solid, 1 Dash, 2 Dot and so on.
        /// </summary>
        private int _lineType;
        /// <summary>
        /// Read only by PointInLine, where it rotates the hit region; Draw does not rotate the
        /// line.
        /// </summary>
        private int _rotation;
        /// <summary>
        /// Holds boxed PointF values; every reader casts entries to PointF, so an element of any
        /// other type makes those reads throw InvalidCastException.
        /// </summary>
        private ArrayList _pointArray;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private float _scaleWidth;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private float _scaleHeight;

        /// <summary>
        /// Constant 2, whatever the number of points in the line.
        /// </summary>
        public int HandleCount
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return 2; }
        }

        /// <summary>
        /// Used as the pen width in Draw, passed to GetHandleRectangle for the handle rectangles,
        /// used as the thickness of flat bounding boxes, and sets the hit band width once it
        /// exceeds 6.
        /// </summary>
        public int LineWidth 
        { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _lineWidth; }   
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _lineWidth = value; } 
        }
        public Color LineColor 
        { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _lineColor; }  
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _lineColor = value; } 
        }
        public int LineType
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _lineType; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _lineType = value; }
        }
        public ArrayList PointArray 
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _pointArray; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _pointArray = value; }
        }
        public int Rotation
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _rotation; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { if (value > 360) _rotation = value - 360; else if (value < -360) _rotation = value + 360; else _rotation = value;}
        }
        public float ScaleWidth
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get => _scaleWidth;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set => _scaleWidth = value;
        }
        public float ScaleHeight
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get => _scaleHeight;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set => _scaleHeight = value;
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public LineSection()
        {
            _lineColor = Color.Black;
            _lineWidth = 1;
            _lineType = 0;  //LineSectionType.Soild
            _rotation = 0;
            CurrentType = Types.SectionType.Line;
            SupportRotate = false;
            // Rotate and Scale are empty for lines, and these flags report both as unsupported.
            SupportScale = false;
            _pointArray = new ArrayList();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public LineSection(int lineWidth, Color lineColor, int type)
        {
            // Starts from the same defaults as the parameterless constructor, then overrides them:
            // a width of 0 or less keeps 1, a type of -1 keeps solid (0), and the colour is always
            // taken.
            _lineColor = Color.Black;
            _lineWidth = 1;
            _lineType = 0;  //LineSectionType.Soild
            _rotation = 0;
            CurrentType = Types.SectionType.Line;
            _pointArray = new ArrayList();
            if (lineWidth > 0)
            {
                _lineWidth = lineWidth;
            }
            _lineColor = lineColor;
            if (type != -1)
            {
                _lineType = type; ;
            }

        }

        /// <summary>
        /// 旋转图元
        /// </summary>
        /// <param name="angle"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Rotate(int angle)
        {
        }

        /// <summary>
        /// 缩放图元
        /// </summary>
        /// <param name="scaleWidth"></param>
        /// <param name="scaleHeight"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Scale(int scaleWidth, int scaleHeight)
        {

        }

        /// <summary>
        /// 移动过程
        /// </summary>
        /// <param name="deltaX"></param>
        /// <param name="deltaY"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Move(double deltaX, double deltaY)
        {
            // The offset replaces the previous one and is rounded with ties to even; the stored
            // points change only in EndMove.
            OffsetX = Convert.ToInt32(deltaX);
            OffsetY = Convert.ToInt32(deltaY);
        }

        /// <summary>
        /// 结束移动
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void EndMove()
        {
            // PointF is a value type, so each shifted point is written back into the list;
            // changing the unboxed copy alone would leave the stored point unchanged. Offsets are
            // zeroed afterwards so they are not applied a second time.
            for (int i = _pointArray.Count, j = 0; j < i; j++)
            {
                PointF pointF = new PointF(((PointF)_pointArray[j]).X + OffsetX, ((PointF)_pointArray[j]).Y + OffsetY);
                _pointArray[j] = pointF;
            }
            OffsetX = 0;
            OffsetY = 0;
        }

        /// <summary>
        /// 获得锚点
        /// </summary>
        /// <param name="location"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public PointF GetEndpoint(PointF location)
        {
            // Segments are scanned in order, testing the start handle (0) and then the end handle
            // (1) of each; the first hit returns the stored point without the drag offset, which
            // MoveEndPoint can then match by equality. No hit returns PointF.Empty, which cannot
            // be told apart from a real point at (0,0).
            Rectangle handleRect = Rectangle.Empty;
            Rectangle handleRect2 = Rectangle.Empty;
            Region region = new Region();
            for (int i = 0; i < _pointArray.Count - 1; i++)
            {
                PointF startPoint = (PointF)_pointArray[i];
                PointF endPoint = (PointF)_pointArray[i + 1];
                // Handles are placed at the offset positions so the test matches where
                // DrawBackground shows them during a drag.
                startPoint.X += OffsetX;
                startPoint.Y += OffsetY;
                endPoint.X += OffsetX;
                endPoint.Y += OffsetY;
                handleRect = GetHandleRectangle(0, LineWidth, startPoint, endPoint);
                // The single region is reused: MakeEmpty followed by Union leaves it covering
                // exactly the current handle rectangle.
                region.MakeEmpty();
                region.Union(handleRect);
                if (region.IsVisible(location))
                {
                    region.Dispose();
                    return (PointF)_pointArray[i];
                }
                handleRect2 = GetHandleRectangle(1, LineWidth, startPoint, endPoint);
                region.MakeEmpty();
                region.Union(handleRect2);
                if (region.IsVisible(location))
                {
                    region.Dispose();
                    return (PointF)_pointArray[i + 1];
                }
            }
            region.Dispose();
            return PointF.Empty;
        }
        /// <summary>
        /// 根据定位点移动锚点
        /// </summary>
        /// <param name="sPoint"></param>
        /// <param name="deltaX"></param>
        /// <param name="deltaY"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void MoveEndPoint(PointF sPoint, int deltaX, int deltaY)
        {
            // Every point exactly equal to sPoint moves, so coincident vertices, such as a closed
            // outline's first and last point, move together. A new list replaces PointArray, so
            // anyone holding the old ArrayList keeps the old coordinates.
            if (_pointArray == null)
            {
                return;
            }
            PointF point;
            ArrayList arrayList = new ArrayList();
            for (int i = 0; i < this.PointArray.Count; i++)
            {

                point = (PointF)this.PointArray[i];
                if (sPoint == point)
                {
                    point.X += deltaX;
                    point.Y += deltaY;
                }
                arrayList.Add(point);
            }
            PointArray = arrayList;
        }

        /// <summary>
        /// 绘制背景
        /// </summary>
        /// <param name="args"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void DrawBackground(SectionDrawArgs args)
        {


            // Fills the start handle of each segment inside the loop and the end handle of the
            // last segment once after it; with fewer than two points the loop never runs,
            // rectangle2 stays empty and nothing is filled.
            Graphics graphics = args.Graphics;
            SolidBrush brush = new SolidBrush(Color.Black);
            Rectangle rectangle = Rectangle.Empty;
            Rectangle rectangle2 = Rectangle.Empty;

            for (int i = 0; i < _pointArray.Count - 1; i++)
            {
                PointF pt = (PointF)_pointArray[i];
                PointF pt2 = (PointF)_pointArray[i + 1];
                pt.X += OffsetX;
                pt.Y += OffsetY;
                pt2.X += OffsetX;
                pt2.Y += OffsetY;

                rectangle = GetHandleRectangle(0, LineWidth, pt, pt2);
                rectangle2 = GetHandleRectangle(1, LineWidth, pt, pt2);

                graphics.FillRectangle(brush, rectangle);
            }
            if (rectangle2 != Rectangle.Empty)
            {
                graphics.FillRectangle(brush, rectangle2);
            }
            brush.Dispose();
        }

        /// <summary>
        /// 绘制
        /// </summary>
        /// <param name="args"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Draw(SectionDrawArgs args)
        {
            // EndPosition, when set, is appended as a provisional last vertex, so one stored point
            // plus EndPosition already draws a segment; fewer than two points in total draw
            // nothing. It is cleared after drawing, so it has to be set again before each draw
            // that should show it.
            Graphics graphics = args.Graphics;
            Pen pen = new Pen(LineColor, LineWidth);
            // Round joins smooth the corners where consecutive segments of the polyline meet.
            pen.LineJoin = LineJoin.Round;
            pen.DashStyle = (DashStyle)_lineType;
            int pointCount = _pointArray.Count;
            if (EndPosition != PointF.Empty)
            {
                pointCount++;
            }
            if (pointCount <= 1) return;
            PointF[] points = new PointF[pointCount];
            for (int i = 0; i < _pointArray.Count; i++)
            {
                points[i] = (PointF)_pointArray[i];
                points[i].X += OffsetX;
                points[i].Y += OffsetY;
            }
            // The count check confirms that the extra slot reserved for EndPosition exists before
            // it is filled.
            if (EndPosition != PointF.Empty && _pointArray.Count < pointCount)
            {
                points[_pointArray.Count] = EndPosition;
                // EndPosition is shifted by the drag offset just like the stored points.
                points[_pointArray.Count].X += OffsetX;
                points[_pointArray.Count].Y += OffsetY;
            }

            graphics.DrawLines(pen, points);
            EndPosition = PointF.Empty;
            pen.Dispose();
        }

        /// <summary>
        /// 获取正常状态图元参数
        /// </summary>
        /// <param name="graphics"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override SectionDrawArgs GetNormalDrawArgs(Graphics graphics)
        {
            if (graphics == null)
                throw new ArgumentNullException(Localization.StringResources.aPt9zw0oHG(900));
            // Line args carry an empty rectangle because Draw and DrawBackground work from the
            // points, not from args.Rectangle; the selected variant below builds identical args
            // with the Normal status.
            RectangleF rectangleF = RectangleF.Empty;
            return new SectionDrawArgs(this, graphics, Types.SectionStatusType.Normal, rectangleF);
        }
        /// <summary>
        /// 获取选中状态图元参数
        /// </summary>
        /// <param name="graphics"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override SectionDrawArgs GetSelectedDrawArgs(Graphics graphics)
        {
            if (graphics == null)
                throw new ArgumentNullException(Localization.StringResources.aPt9zw0oHG(900));
            RectangleF rectangleF = RectangleF.Empty;
            return new SectionDrawArgs(this, graphics, Types.SectionStatusType.Normal, rectangleF);
        }
        /// <summary>
        /// 获取插入状态图元参数
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="mouseLocation"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override SectionDrawArgs GetInsertDrawArgs(Graphics graphics, PointF mouseLocation)
        {
            if (graphics == null)
                throw new ArgumentNullException(Localization.StringResources.aPt9zw0oHG(900));
            RectangleF rectangleF = RectangleF.Empty;
            return new SectionDrawArgs(this, graphics, Types.SectionStatusType.Inserting, rectangleF);
        }
        /// <summary>
        /// 获取正在移动状态图元参数
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="deltaX"></param>
        /// <param name="deltaY"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override SectionDrawArgs GetMoveDrawArgs(Graphics graphics, int deltaX, int deltaY)
        {
            if (graphics == null)
                throw new ArgumentNullException(Localization.StringResources.aPt9zw0oHG(900));
            RectangleF rectangleF = RectangleF.Empty;
            return new SectionDrawArgs(this, graphics, Types.SectionStatusType.Inserting, rectangleF);
        }

        /// <summary>
        /// 插入完成之后进行的处理过程操作
        /// </summary>
        /// <param name="postion"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Insert(PointF postion)
        {

        }

        /// <summary>
        /// A binary round trip yields a deep copy, including a new ArrayList of points; any
        /// exception is rethrown to the caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override BaseSection Clone()
        {
            LineSection lineSection;
            try
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    formatter.Serialize(stream, this);
                    stream.Seek(0, SeekOrigin.Begin);
                    lineSection = formatter.Deserialize(stream) as LineSection;
                }
            }
            catch (Exception e)
            {

                throw e;
            }
            return lineSection;

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override BaseSection Clone(PointF movePoint)
        {
            LineSection lineSection;
            try
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    formatter.Serialize(stream, this);
                    stream.Seek(0, SeekOrigin.Begin);
                    lineSection = formatter.Deserialize(stream) as LineSection;
                    // The copy is translated so its first point lands on movePoint and the rest
                    // keep their distances from it; e.g. points (10,10) and (30,20) with movePoint
                    // (100,50) give a shift of (90,40) and the points (100,50) and (120,60). A
                    // movePoint of (0,0) or an empty point list leaves the copy where the original
                    // is.
                    if (lineSection != null && _pointArray.Count > 0 && movePoint != PointF.Empty)
                    {
                        ArrayList arrayList = new ArrayList();
                        arrayList.Add(movePoint);
                        PointF firstPoint = (PointF)_pointArray[0];
                        float seleX = movePoint.X - firstPoint.X;
                        float seleY = movePoint.Y - firstPoint.Y;
                        PointF newPoint = PointF.Empty;
                        for (int j = 1; j < _pointArray.Count; j++)
                        {
                            newPoint = (PointF)_pointArray[j];
                            newPoint.X += seleX;
                            newPoint.Y += seleY;
                            arrayList.Add(newPoint);
                        }
                        // Only the clone's list is replaced; this section's points are read but
                        // not changed.
                        lineSection._pointArray = arrayList;
                    }
                }
            }
            catch (Exception e)
            {

                throw e;
            }
            return lineSection;

        }
        /// <summary>
        /// 根据测试点包容关系区域
        /// </summary>
        /// <param name="point"></param>
        /// <param name="g"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool PointIsInsection(PointF point, Graphics g)
        {
            // (0,0) never counts as a hit, and neither an empty list nor a single point, which
            // forms no segment, can return true.
            if (point == PointF.Empty)
                return false;
            if (PointArray.Count <= 0) return false;
            PointF pointOne, pointTwo;
            for (int i = 0; i < PointArray.Count - 1; i++)
            {
                pointOne = (PointF)PointArray[i];
                pointTwo = (PointF)PointArray[i + 1];
                pointOne.X += OffsetX;
                pointOne.Y += OffsetY;
                pointTwo.X += OffsetX;
                pointTwo.Y += OffsetY;
                // Segments with an end lying on (0,0) after the offset is added are skipped.
                if (pointOne != PointF.Empty && pointTwo != PointF.Empty)
                {
                    if (PointInLine(point, pointOne, pointTwo))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 获得鼠标样式
        /// </summary>
        /// <param name="handleNumber"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Cursor GetHandleCursor(int handleNumber)
        {

            // Every handle number, listed or not, gets the default cursor.
            switch (handleNumber)
            {
                case 1:
                case 2:
                default:
                    return Cursors.Default;
            }
        }
        /// <summary>
        /// 根据潜点和锚点移动
        /// </summary>
        /// <param name="point"></param>
        /// <param name="handleNumber"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void MoveHandleTo(Point point, int handleNumber)
        {
            // Handle numbers are 1-based and clamped to the list: 0 selects the first point, and 5
            // with three points selects the third. With an empty list the index becomes -1 and the
            // ArrayList indexer throws ArgumentOutOfRangeException.
            if (handleNumber < 1) handleNumber = 1;
            if (handleNumber > _pointArray.Count) handleNumber = _pointArray.Count;
            _pointArray[handleNumber - 1] = (PointF)point;
        }
        /// <summary>
        /// 判断两点内矩形是否包含潜点
        /// </summary>
        /// <param name="point"></param>
        /// <param name="startPoint"></param>
        /// <param name="endPoint"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool PointInLine(PointF point, PointF startPoint, PointF endPoint)
        {
            if (point == PointF.Empty || startPoint == PointF.Empty || endPoint == PointF.Empty) //若存在空的点，则退出
                return false;
            using (GraphicsPath graphicsPath = new GraphicsPath())
            {
                // The hit band is at least 6 pixels wide, so a 1-pixel line can still be hit;
                // wider lines use their own width.
                Pen pen = new Pen(Color.Black, LineWidth < 6 ? 6 : LineWidth); //画笔. 
                // A zero-length segment is stretched by (1,1) so the widened path is not empty;
                // e.g. both ends at (5,5) become a segment from (5,5) to (6,6).
                if (startPoint.Equals(endPoint))
                {
                    endPoint.X += 1;
                    endPoint.Y += 1;
                }
                graphicsPath.AddLine(startPoint.X, startPoint.Y, endPoint.X, endPoint.Y);
                graphicsPath.Widen(pen);  //将画笔对区域的影响加入到该区域中. 
                Region region;
                // A non-zero Rotation turns the widened band about the centre of its bounding box
                // before the region is built.
                if (Rotation != 0)
                {
                    RectangleF rectangleF = graphicsPath.GetBounds();
                    //创建一个Matrix对象存储GraphicsPath对象旋转的矩阵. 
                    Matrix matrix = new Matrix();
                    matrix.RotateAt(Rotation, new PointF(rectangleF.Left + (rectangleF.Width / 2),
                        rectangleF.Top + (rectangleF.Height / 2)), MatrixOrder.Append);
                    graphicsPath.Transform(matrix);  //将graphicsPath对象进行matrix的矩阵变换
                    matrix.Dispose();
                }

                //由路径创建图元区域
                region = new Region(graphicsPath);
                // IsVisible tests the point against the filled widened band, so it accepts points
                // up to about half the pen width away from the segment.
                return region.IsVisible(point);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override RectangleF GetRectangle(Graphics g)
        {
            // Bounds come from the stored points without the drag offset. A purely horizontal line
            // gets LineWidth as its height and a purely vertical one LineWidth as its width, e.g.
            // (10,20) and (50,20) give x 10, y 20, width 40, height LineWidth; an empty list or
            // points that all coincide give RectangleF.Empty.
            RectangleF rectangleF = RectangleF.Empty;
            if (_pointArray.Count <= 0)
            {
                return rectangleF;
            }
            PointF xy = (PointF)_pointArray[0];
            float minX = xy.X;
            float minY = xy.Y;
            float maxX = xy.X;
            float maxY = xy.Y;
            PointF subxy;
            for (int i = 1; i < _pointArray.Count; i++)
            {
                subxy = (PointF)_pointArray[i];
                minX = subxy.X > minX ? minX : subxy.X;
                minY = subxy.Y > minY ? minY : subxy.Y;
                maxX = subxy.X > maxX ? subxy.X : maxX;
                maxY = subxy.Y > maxY ? subxy.Y : maxY;
            }
            if (minX != maxX && minY != maxY)
            {
                rectangleF = new RectangleF(minX, minY, maxX - minX, maxY - minY);
            }
            else if (minX != maxX && minY == maxY)
            {
                rectangleF = new RectangleF(minX, minY, maxX - minX, LineWidth);
            }
            else if (minX == maxX && minY != maxY)
            {
                rectangleF = new RectangleF(minX, minY, LineWidth, maxY - minY);
            }
            else
            {
                rectangleF = RectangleF.Empty;
            }

            return rectangleF;
        }
    }



    #endregion


}
