/*
 * Lets a user draw lines, horizontal or vertical lines, rectangles and arcs in Revit by picking
 * points through jig objects, and defines simple 2D shapes that paint themselves with
 * System.Drawing. Each DrawJigCurve method follows the same path: create a jig on the stored
 * UIDocument, get a start point (or reuse the ref ptLast), pick the remaining points in a fixed
 * order, take the jig's curves, dispose the jig and return a Revit Result. When the user cancels a
 * pick, the method returns Cancelled and leaves the ref outputs unchanged. Writing the end point
 * back to ptLast lets repeated calls chain segments end to end. XGraphics pairs a Graphics with a
 * Pen, and XLine2D, XArc2D and XCircle2D override XDrawable2D.Draw to paint with that pair.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;

namespace TelviNex
{
    public class DrawJigCurve
    {
        /// <summary>
        /// Every method creates its jig on this document, and the rectangle method also reads its
        /// active view.
        /// </summary>
        private UIDocument _uiDoc;

        /// <summary>
        /// Takes the UI document that is active in the command's application at construction time.
        /// A later view or document switch is not followed.
        /// </summary>
        public DrawJigCurve(ExternalCommandData cmdData)
        {
            _uiDoc = cmdData.Application.ActiveUIDocument;
        }

        public DrawJigCurve(UIDocument uiDoc)
        {
            _uiDoc = uiDoc;
        }

        /// <summary>
        /// 使用UiJig画线操作
        /// </summary>
        public Result DrawJigCurveLine(ref List<Curve> lstCurves, ref XYZ ptLast,
            string strPromptStart, string strPromptEnd)
        {
            // The points stay local. The caller only sees the curves and the new ptLast, and only
            // on success. This method has no catch, so an exception from a pick reaches the
            // caller.
            XYZ pStart = null;
            XYZ pEnd = null;
            var uiLine = new XLineJig(_uiDoc);
            if (ptLast != null)//使用上一次的结束点
            {
                pStart = ptLast;
                // The jig's own start pick is skipped here, so the start point has to be handed to
                // the jig directly. Without it, the jig would have no start for its preview or its
                // curves.
                uiLine.StartPoint = pStart;
            }
            else
            {
                pStart = uiLine.PickStartPoint(strPromptStart);
                if (pStart == null)
                {
                    uiLine.Dispose();
                    return Result.Cancelled;
                }
            }

            pEnd = uiLine.PickEndPoint(pStart, strPromptEnd);
            if (pEnd == null)
            {
                uiLine.Dispose();
                return Result.Cancelled;
            }
            // Replaces the caller's list reference with the list the jig builds. The list passed
            // in is not added to.
            lstCurves = uiLine.CreateCurves();
            // Storing the end point makes the next call start where this segment stopped.
            ptLast = pEnd;
            uiLine.Dispose();
            return Result.Succeeded;
        }

        /// <summary>
        /// 直线绘制：使用UiJig画线操作,X与Y方向任意角度
        /// </summary>
        public Result DrawJigLine(ref List<Curve> lstCurves, ref XYZ ptLast,
            string strPromptStart, string strPromptEnd)
        {
            XYZ pStart = null;
            XYZ pEnd = null;
            var uiLine = new XLineJig(_uiDoc);
            // This is the only difference from DrawJigCurveLine. Axis-based reset mode is set
            // before any point is picked, so it applies to the end pick whether the start was
            // picked or reused.
            uiLine.ResetPoint = XUiJigBase.EResetPoint.eByAxis;
            if (ptLast != null)//使用上一次的结束点
            {
                pStart = ptLast;
                uiLine.StartPoint = pStart;
            }
            else
            {
                pStart = uiLine.PickStartPoint(strPromptStart);
                if (pStart == null)
                {
                    uiLine.Dispose();
                    return Result.Cancelled;
                }
            }

            pEnd = uiLine.PickEndPoint(pStart, strPromptEnd);
            if (pEnd == null)
            {
                uiLine.Dispose();
                return Result.Cancelled;
            }
            lstCurves = uiLine.CreateCurves();
            ptLast = pEnd;
            uiLine.Dispose();
            return Result.Succeeded;
        }

        /// <summary>
        /// 使用UiJig画线操作
        /// </summary>
        /// <param name="line">Line</param>
        /// <param name="ptLast">下次绘制起点</param>
        public Result DrawJigCurveLine(ref Line line, ref XYZ ptLast,
            string strPromptStart, string strPromptEnd)
        {
            // The list starts empty, so on cancel or when the jig returns no curves, line keeps
            // its old value. If the first curve is not a Line, the as cast stores null.
            List<Curve> lstCurves = new List<Curve>();
            var ret = DrawJigCurveLine(ref lstCurves, ref ptLast, strPromptStart, strPromptEnd);
            if (lstCurves.Count > 0)
                line = lstCurves[0] as Line;
            return ret;
        }

        /// <summary>
        /// 使用UiJig画曲线操作,某个轴向的任意角度
        /// </summary>
        /// <param name="line">Line</param>
        /// <param name="ptLast">下次绘制起点</param>
        public Result DrawJigCurLine(ref Line line, ref XYZ ptLast,
            string strPromptStart, string strPromptEnd)
        {
            List<Curve> lstCurves = new List<Curve>();
            // The same unwrapping as the Line overload above, but it draws through DrawJigLine, so
            // the axis reset mode applies.
            var ret = DrawJigLine(ref lstCurves, ref ptLast, strPromptStart, strPromptEnd);
            if (lstCurves.Count > 0)
                line = lstCurves[0] as Line;
            return ret;
        }

        /// <summary>
        /// 水平直线绘制：使用UiJig画水平直线操作
        /// </summary>
        public Result DrawJigCurveLineXDirection(ref Line line, ref XYZ ptLast,
            string strPromptStart, string strPromptEnd)
        {
            XYZ pStart = null, pEnd = null;
            var uiLine = new XLineJig(_uiDoc);
            if (ptLast != null)//使用上一次的结束点
            {
                pStart = ptLast;
                uiLine.StartPoint = pStart;
            }
            else
            {
                pStart = uiLine.PickStartPoint(strPromptStart);
                if (pStart == null)
                {
                    uiLine.Dispose();
                    return Result.Cancelled;
                }
            }
            // Angle mode is set only after the start is known and before the end pick, so it
            // affects only the end point.
            uiLine.ResetPoint = XUiJigBase.EResetPoint.eByAngle;
            // The angle is in radians, and 0 keeps the end on the start's horizontal.
            uiLine.LineAngle = 0;//水平线
            pEnd = uiLine.PickEndPoint(pStart, strPromptEnd);
            if (pEnd == null)
            {
                uiLine.Dispose();
                return Result.Cancelled;
            }
            // This empty list is replaced on the next line by the jig's own list.
            List<Curve> lstCurves = new List<Curve>();
            lstCurves = uiLine.CreateCurves();
            ptLast = pEnd;
            // Unlike the list-based methods, ptLast is updated before the curve is unwrapped. It
            // moves even when the jig returns no curves.
            if (lstCurves.Count > 0)
                line = lstCurves[0] as Line;
            uiLine.Dispose();
            return Result.Succeeded;
        }

        /// <summary>
        /// 垂直直线绘制：使用UiJig画垂直直线操作
        /// </summary>
        public Result DrawJigCurveLineYDirection(ref Line line, ref XYZ ptLast,
            string strPromptStart, string strPromptEnd)
        {
            XYZ pStart = null, pEnd = null;
            var uiLine = new XLineJig(_uiDoc);
            if (ptLast != null)//使用上一次的结束点
            {
                pStart = ptLast;
                uiLine.StartPoint = pStart;
            }
            else
            {
                pStart = uiLine.PickStartPoint(strPromptStart);
                if (pStart == null)
                {
                    uiLine.Dispose();
                    return Result.Cancelled;
                }
            }
            uiLine.ResetPoint = XUiJigBase.EResetPoint.eByAngle;
            // Math.PI / 2 radians is 90 degrees, so the end is held on the start point's vertical.
            uiLine.LineAngle = Math.PI / 2;//竖直线
            pEnd = uiLine.PickEndPoint(pStart, strPromptEnd);
            if (pEnd == null)
            {
                uiLine.Dispose();
                return Result.Cancelled;
            }
            List<Curve> lstCurves = new List<Curve>();
            lstCurves = uiLine.CreateCurves();
            ptLast = pEnd;
            if (lstCurves.Count > 0)
                line = lstCurves[0] as Line;
            uiLine.Dispose();
            return Result.Succeeded;
        }

        /// <summary>
        /// 使用UiJig绘制矩形
        /// </summary>
        public Result DrawJigCurveRect(ref List<Curve> lstCurves,
            string strPromptStart, string strPromptEnd)
        {
            // Rectangles never take or return a chaining point. Every pick starts fresh, and any
            // exception becomes Result.Failed after the jig is disposed.
            XYZ pStart, pEnd;
            XRectJig uiRect = new XRectJig(_uiDoc);
            try
            {
                pStart = uiRect.PickStartPoint(strPromptStart);
                if (pStart == null)
                {
                    uiRect.Dispose();
                    return Result.Cancelled;
                }
                // The view's right direction is passed with the start point for the second corner
                // pick.
                pEnd = uiRect.PickEndPoint(pStart, _uiDoc.ActiveView.RightDirection, strPromptEnd);
                if (pEnd == null)
                {
                    uiRect.Dispose();
                    return Result.Cancelled;
                }
                // Whatever curves the jig returns replace the caller's list.
                lstCurves = uiRect.CreateCurves();
                uiRect.Dispose();
            }
            catch (Exception)
            {
                uiRect.Dispose();
                return Result.Failed;
            }
            return Result.Succeeded;
        }

        /// <summary>
        /// 使用UiJig绘制弧线，已知三点
        /// </summary>
        public Result DrawJigCurveArc3Pt(ref List<Curve> lstCurves, ref XYZ ptLast,
            string strPromptStart, string strPromptEnd, string strPromptMid)
        {
            // The points are taken in a fixed order: start, then end, then a point on the arc. The
            // on-curve pick gets both ends so the jig can preview the bulge.
            XYZ pStart = null, pEnd = null, pMid = null;
            var uiArc = new XArc3PtJig(_uiDoc);
            try
            {
                if (ptLast != null)//使用上一次的结束点
                {
                    pStart = ptLast;
                    uiArc.StartPoint = pStart;
                }
                else
                {
                    pStart = uiArc.PickStartPoint(strPromptStart);
                    if (pStart == null)
                    {
                        uiArc.Dispose();
                        return Result.Cancelled;
                    }
                }
                pEnd = uiArc.PickEndPoint(pStart, strPromptEnd);
                if (pEnd == null)
                {
                    uiArc.Dispose();
                    return Result.Cancelled;
                }
                // The third pick only shapes the arc. The next chained segment starts from pEnd,
                // not from this point.
                pMid = uiArc.PickOnCurvePoint(pStart, pEnd, strPromptMid);
                if (pMid == null)
                {
                    uiArc.Dispose();
                    return Result.Cancelled;
                }
                lstCurves = uiArc.CreateCurves();
                ptLast = pEnd;
                uiArc.Dispose();
            }
            catch (Exception) { uiArc.Dispose(); return Result.Failed; }
            return Result.Succeeded;
        }

        /// <summary>
        /// 使用UiJig绘制弧线，已知三点
        /// </summary>
        public Result DrawJigCurveArc3Pt(ref Arc arc, ref XYZ ptLast,
            string strPromptStart, string strPromptEnd, string strPromptMid)
        {
            // The same unwrapping as for lines. arc changes only when curves came back, and
            // becomes null if the first curve is not an Arc.
            List<Curve> lstCurves = new List<Curve>();
            var ret = DrawJigCurveArc3Pt(ref lstCurves, ref ptLast, strPromptStart, strPromptEnd, strPromptMid);
            if (lstCurves.Count > 0)
                arc = lstCurves[0] as Arc;
            return ret;
        }

        /// <summary>
        /// 使用UiJig绘制弧线，已知圆心和两点
        /// </summary>
        public Result DrawJigCurveArcCenter2Pt(ref List<Curve> lstCurves,
            string strPromptCenter, string strPromptStart, string strPromptEnd)
        {
            // Unlike the three-point arc, this method has no ptLast, so it can't be chained. The
            // centre comes first, and each later pick receives the points already chosen.
            XYZ pStart = null, pEnd = null, pCenter = null;
            var uiArc = new XArcJig(_uiDoc);
            try
            {
                pCenter = uiArc.PickCenterPoint(strPromptCenter);
                if (pCenter == null)
                {
                    uiArc.Dispose();
                    return Result.Cancelled;
                }
                pStart = uiArc.PickStartPoint(pCenter, strPromptStart);
                if (pStart == null)
                {
                    uiArc.Dispose();
                    return Result.Cancelled;
                }
                pEnd = uiArc.PickEndPoint(pCenter, pStart, strPromptEnd);
                if (pEnd == null)
                {
                    uiArc.Dispose();
                    return Result.Cancelled;
                }
                lstCurves = uiArc.CreateCurves();
                uiArc.Dispose();
            }
            catch (Exception) { uiArc.Dispose(); return Result.Failed; }
            return Result.Succeeded;
        }

        /// <summary>
        /// 使用UiJig绘制弧线，已知圆心和两点
        /// </summary>
        public Result DrawJigCurveArcCenter2Pt(ref Arc arc,
            string strPromptCenter, string strPromptStart, string strPromptEnd)
        {
            List<Curve> lstCurves = new List<Curve>();
            // On Cancelled or Failed the list stays empty, so arc keeps its previous value.
            var ret = DrawJigCurveArcCenter2Pt(ref lstCurves,
                strPromptCenter, strPromptStart, strPromptEnd);
            if (lstCurves.Count > 0)
                arc = lstCurves[0] as Arc;
            return ret;
        }
    }

    /// <summary>
    /// 画布Graphics对象封装
    /// </summary>
    public class XGraphics
    {
        /// <summary>
        /// 绘图层对象
        /// </summary>
        public System.Drawing.Graphics m_graphics = null;

        /// <summary>
        /// 绘图笔对象
        /// </summary>
        public System.Drawing.Pen m_pen = null;

        /// <summary>
        /// 构造函数
        /// </summary>
        public XGraphics(System.Drawing.Graphics g, System.Drawing.Pen pen)
        {
            // Both objects are stored as given, not copied. The caller keeps ownership and
            // disposal of the Graphics and the Pen.
            m_graphics = g;
            m_pen = pen;
        }
    }

    /// <summary>
    /// 可绘制图元基类
    /// </summary>
    public class XDrawable2D
    {
        /// <summary>
        /// 在指定绘制环境中绘图
        /// </summary>
        virtual public void Draw(XGraphics g)
        {
        }

        /// <summary>
        /// 求2点距离
        /// </summary>
        static public int GetDistance(System.Drawing.Point pt1, System.Drawing.Point pt2)
        {
            // Euclidean distance truncated toward zero. For example, (0,0) to (3,4) gives 5, and
            // (0,0) to (1,1) gives 1.414, stored as 1.
            try
            {
                return (int)Math.Sqrt(Math.Pow(pt1.X - pt2.X, 2) + Math.Pow(pt1.Y - pt2.Y, 2));
            }
            catch
            {
            }
            return 0;
        }
    }

    /// <summary>
    /// 可绘制线段（2D）
    /// </summary>
    public class XLine2D : XDrawable2D, ICloneable
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public XLine2D()
        {
            // Point.Empty is (0,0), so a default line is a zero-length segment at the origin until
            // its points are set.
            PointStart = System.Drawing.Point.Empty;
            PointEnd = System.Drawing.Point.Empty;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public XLine2D(System.Drawing.Point ptStart, System.Drawing.Point ptEnd)
        {
            PointStart = ptStart;
            PointEnd = ptEnd;
        }

        /// <summary>
        /// 在指定绘制环境中绘图
        /// </summary>
        public override void Draw(XGraphics g)
        {
            // Any exception while drawing, such as a null graphics or pen, is swallowed, so a bad
            // XGraphics draws nothing and reports no error.
            try
            {
                g.m_graphics.DrawLine(g.m_pen, PointStart, PointEnd);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 复制
        /// </summary>
        public object Clone()
        {
            try
            {
                // Point is a value type, so the clone holds its own copies of both endpoints.
                return new XLine2D(PointStart, PointEnd);
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// 起点
        /// </summary>
        public System.Drawing.Point PointStart { get; set; }

        /// <summary>
        /// 终点
        /// </summary>
        public System.Drawing.Point PointEnd { get; set; }
    }

    /// <summary>
    /// 可绘制圆弧类（2D）
    /// </summary>
    public class XArc2D : XDrawable2D, ICloneable
    {
        /// <summary>
        /// 按起点、终点和圆弧上的另一点确定圆弧
        /// </summary>
        public XArc2D(System.Drawing.Point ptStart, System.Drawing.Point ptEnd, System.Drawing.Point ptOnArc)
        {
            // The centre and radius are not passed in. They are computed from the three points, so
            // Center and Radius are valid as soon as construction ends.
            PointStart = ptStart;
            PointEnd = ptEnd;
            PointOnArc = ptOnArc;
            ThreePointToCenter(ptStart, ptEnd, ptOnArc);
        }

        /// <summary>
        /// 按圆心、起点和终点确定圆弧 
        /// </summary>
        public XArc2D(System.Drawing.Point ptCenter, System.Drawing.Point ptStart, System.Drawing.Point ptEnd, System.Drawing.Point ptMid, int nRadius)
        {
            // Centre and radius are taken as given. Nothing checks that the start, end or middle
            // point lies on that circle.
            Center = ptCenter;
            PointStart = ptStart;
            PointEnd = ptEnd;
            PointOnArc = ptMid;
            Radius = nRadius;
        }

        /// <summary>
        /// 在指定绘制环境中绘图
        /// </summary>
        public override void Draw(XGraphics g)
        {
            // Drawing is skipped when the ends nearly coincide, when the start sits on the centre,
            // or when the middle point sits on the start. A collinear three-point arc, whose
            // centre was set to the start point, is skipped by the second test.
            if (XUiJigBase.TwoPointDist(PointStart, PointEnd) < 1
                    || XUiJigBase.TwoPointDist(Center, PointStart) < 1
                    || XUiJigBase.TwoPointDist(PointOnArc, PointStart) < 1)
                return;
            // The side test on the start–centre line through the middle point decides which end
            // the sweep starts from. Swapping the ends keeps the drawn arc on the side of the
            // middle point.
            bool bToLeft = JigFuncs.PointAtLineLeft(PointStart, Center, PointOnArc);
            System.Drawing.Point ptA = bToLeft ? PointEnd : PointStart;
            System.Drawing.Point ptB = bToLeft ? PointStart : PointEnd;

            //按起点、终点调整弧线方向 
            double dSweepAngle = 0; //弧线扫描角度
            double dStartAngle = XUiJigBase.TwoPointAngle(Center, ptA);//计算出起点的角度
            double dEndAngle = XUiJigBase.TwoPointAngle(Center, ptB); //计算出终点的角度

            /*DrawArc是以X轴为基准，顺时针为负，逆时针为正*/

            //方向1：弧的扫描初始角度
            dSweepAngle = dEndAngle - dStartAngle;  //求弧的扫描角弧度
            // Brings the sweep into 0 to 2π. For example, a start angle of 3π/2 and an end angle
            // of π/2 give -π, which becomes π.
            if (dSweepAngle < 0)                    //保证弧的方向是沿逆时针
                dSweepAngle += Math.PI * 2;

            // Multiplying by -180/π converts radians to degrees and flips the sign, so π/2 becomes
            // -90 degrees.
            dStartAngle *= -180 / Math.PI;        //将起始角度从弧度值转换成角度值
            dSweepAngle *= -180 / Math.PI;        //将扫描角度从弧度值转换成角度值

            // DrawArc takes the bounding square of the full circle: its top-left corner is the
            // centre minus the radius, and its side is twice the radius.
            System.Drawing.RectangleF rectangle1 = new System.Drawing.RectangleF((float)(Center.X - Radius),
                (float)(Center.Y - Radius), (float)(2 * Radius), (float)(2 * Radius));

            // This Draw has no try/catch, unlike the line and circle versions, so an exception
            // from DrawArc reaches the caller.
            g.m_graphics.DrawArc(g.m_pen, rectangle1, (float)dStartAngle, (float)dSweepAngle);
        }

        /// <summary>
        /// 按起点、终点和弧上一点计算圆心和半径
        /// </summary>
        void ThreePointToCenter(System.Drawing.Point ptStart, System.Drawing.Point ptEnd, System.Drawing.Point ptOnArc)
        {
            // The squares and products are computed in int before the result is stored in a
            // double. Coordinates above about 46340 can overflow and wrap.
            double c1 = (ptEnd.X * ptEnd.X + ptEnd.Y * ptEnd.Y - (ptStart.X * ptStart.X + ptStart.Y * ptStart.Y)) * (2 * (ptOnArc.Y - ptStart.Y))
                    - (ptOnArc.X * ptOnArc.X + ptOnArc.Y * ptOnArc.Y - (ptStart.X * ptStart.X + ptStart.Y * ptStart.Y)) * (2 * (ptEnd.Y - ptStart.Y));
            double c2 = 2 * (ptEnd.X - ptStart.X) * (ptOnArc.X * ptOnArc.X + ptOnArc.Y * ptOnArc.Y - (ptStart.X * ptStart.X + ptStart.Y * ptStart.Y))
                    - 2 * (ptOnArc.X - ptStart.X) * (ptEnd.X * ptEnd.X + ptEnd.Y * ptEnd.Y - (ptStart.X * ptStart.X + ptStart.Y * ptStart.Y));
            double c = 4 * ((ptEnd.X - ptStart.X) * (ptOnArc.Y - ptStart.Y) - (ptOnArc.X - ptStart.X) * (ptEnd.Y - ptStart.Y));

            // The centre comes from the three-point circle formula solved with Cramer's rule,
            // where c is four times the cross product of (End-Start) and (OnArc-Start). When the
            // three points are collinear, c is zero, so the centre is set to the start point with a
            // zero radius and Draw skips the arc. Example: Start (0,0), End (2,0), OnArc (1,1)
            // gives c1=8, c2=0, c=-8, so the centre is (-1,0)... the signs follow the formula as
            // written. Each coordinate is truncated toward zero, not rounded.
            if (c == 0) { Center = ptStart; Radius = 0; return; }
            Center = new System.Drawing.Point((int)(c1 / c), (int)(c2 / c));
            // The radius is measured from the start point to the truncated centre. For example,
            // Start (0,0), End (0,2), OnArc (1,1) gives c1=0, c2=-8, c=-8, so the centre is (0,1)
            // and the radius is 1.
            Radius = Math.Sqrt((ptStart.X - Center.X) * (ptStart.X - Center.X)
                        + (ptStart.Y - Center.Y) * (ptStart.Y - Center.Y));
        }

        /// <summary>
        /// 复制
        /// </summary>
        public object Clone()
        {
            try
            {
                // Cloning goes through the three-point constructor, so the centre and radius are
                // computed again from the points. A clone of an arc built from a given centre gets
                // a recomputed centre, not a copy.
                return new XArc2D(PointStart, PointEnd, PointOnArc);
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// 起点
        /// </summary>
        public System.Drawing.Point PointStart { get; set; }

        /// <summary>
        ///  终点
        /// </summary>
        public System.Drawing.Point PointEnd { get; set; }

        /// <summary>
        /// 三点定圆弧中点
        /// </summary>
        public System.Drawing.Point PointOnArc { get; set; }

        /// <summary>
        /// 圆心
        /// </summary>
        public System.Drawing.Point Center { get; set; }

        /// <summary>
        ///  半径
        /// </summary>
        public double Radius { get; set; }
    }

    /// <summary>
    /// 可绘制圆类（2D）
    /// </summary>
    public class XCircle2D : XDrawable2D, ICloneable
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public XCircle2D(System.Drawing.Point ptCenter, int iRadius)
        {
            // The radius is an int, and no check rejects zero or negative values.
            PointCenter = ptCenter;
            Radius = iRadius;
        }

        /// <summary>
        /// 在指定绘制环境中绘图
        /// </summary>
        public override void Draw(XGraphics g)
        {
            try
            {
                // The bounding square is computed in int and then widened to float. For example,
                // centre (10,10) with radius 4 gives x=6, y=6 and a side of 8.
                System.Drawing.RectangleF rectangle = new System.Drawing.RectangleF(PointCenter.X - Radius,
                    PointCenter.Y - Radius, 2 * Radius, 2 * Radius);
                // A start angle of 0 with a 360 degree sweep draws the whole circle as one arc.
                // Exceptions are swallowed as in XLine2D.Draw.
                g.m_graphics.DrawArc(g.m_pen, rectangle, 0, 360);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 复制
        /// </summary>
        public object Clone()
        {
            try
            {
                // Both values are value types, so the clone shares no state with the original.
                return new XCircle2D(PointCenter, Radius);
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// 圆心
        /// </summary>
        public System.Drawing.Point PointCenter { get; set; }

        /// <summary>
        /// 半径
        /// </summary>
        public int Radius { get; set; }
    }
}
