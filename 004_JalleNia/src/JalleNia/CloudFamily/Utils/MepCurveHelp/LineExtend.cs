/*
 * Wraps a Revit Line together with cached start and end points, and offers the geometry used for
 * MEP curve work: parallel and perpendicular tests, distances, intersections, projections and
 * evenly spaced points along a segment. Most tests read only the cached endpoints. The Line
 * property, GetDistance(XYZ), GetProject, the unflagged IntersectionPoint overloads, MakeUnBound,
 * IsBound and GetLineXYZList go through m_Line instead. Where a method needs an infinite line, it
 * mostly builds a fresh Line from endpoints and unbinds that, leaving the wrapped line as it was.
 * The static helpers wrap the Lines they receive and combine IntersectionPoint, IsPointOnLine and
 * GetProject to classify two center lines or derive a new point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace JalleNia.CloudFamily.Utils.MepCurveHelp
{
    public class LineExtend
    {
        /// <summary>
        /// Null when the two-point constructor gets points that are almost equal, because
        /// Line.CreateBound refuses a zero-length line; members that go through m_Line need it set.
        /// </summary>
        private Line m_Line;
        /// <summary>
        /// Mirrors whether m_Line is bound: the IsBound getter refreshes it from m_Line and
        /// MakeUnBound clears it.
        /// </summary>
        private bool m_IsBound;
        /// <summary>
        /// For an unbound Line given to a constructor, this and m_EndPoint keep the origin
        /// defaults, so endpoint-based members then see a zero-length segment.
        /// </summary>
        private XYZ m_StartPoint;
        private XYZ m_EndPoint;

        /// <summary>
        /// 根据起终点构造延长线
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        public LineExtend(XYZ start, XYZ end)
        {
            m_Line = null;
            m_IsBound = true;
            m_StartPoint = new XYZ(0, 0, 0);
            m_EndPoint = new XYZ(0, 0, 0);
            // Only distinct points get a Line; the endpoints below are cached either way, so
            // endpoint-only members still work on a degenerate pair.
            if (!start.IsAlmostEqualTo(end))
            {
                m_Line = Line.CreateBound(start,end);
            }
            
            m_StartPoint = start;
            m_EndPoint = end;
        }

        /// <summary>
        /// 根据直线构造延长线
        /// </summary>
        /// <param name="line"></param>
        public LineExtend(Line line)
        {
            m_Line = null;
            m_IsBound = true;
            m_StartPoint = new XYZ(0, 0, 0);
            m_EndPoint = new XYZ(0, 0, 0);

            // Stores the caller's Line itself rather than a new one, so MakeUnBound later changes
            // the caller's object too.
            m_Line = line;
            if (line.IsBound)
            {
                m_StartPoint = line.GetEndPoint(0);
                m_EndPoint = line.GetEndPoint(1);
            }
            else
            {
                // An unbound line has no end points to read, so the cached points stay at the
                // origin.
                m_IsBound = false;
            }

        }

        /// <summary>
        /// 根据直线构造延长线
        /// </summary>
        /// <param name="line"></param>
        public LineExtend(Line line, bool bl)
        {
            m_Line = null;
            m_IsBound = true;
            m_StartPoint = new XYZ(0, 0, 0);
            m_EndPoint = new XYZ(0, 0, 0);

            // Same steps as the single-argument constructor.
            m_Line = line;
            if (line.IsBound)
            {
                m_StartPoint = line.GetEndPoint(0);
                m_EndPoint = line.GetEndPoint(1);
            }
            else
            {
                m_IsBound = false;
            }

        }

        /// <summary>
        /// 中点
        /// </summary>
        public XYZ MidPoint => (m_StartPoint + m_EndPoint) / 2; 

        /// <summary>
        /// 归一
        /// </summary>
        public XYZ Normalize => (m_EndPoint - m_StartPoint).Normalize();

        /// <summary>
        /// 起点
        /// </summary>
        public XYZ StartPoint => m_StartPoint;

        /// <summary>
        /// 终点
        /// </summary>
        public XYZ EndPoint => m_EndPoint;

        /// <summary>
        /// 设置为无边界的
        /// </summary>
        public void MakeUnBound()
        {
            m_IsBound = false;
            // Unbinds m_Line in place, but the cached endpoints keep their values, so MidPoint,
            // IsPointOnLine and the like still treat the object as the original segment.
            m_Line.MakeUnbound();
        }

        public bool IsBound
        {
            get
            {
                // Re-read from m_Line on every call, so a change made to a shared Line elsewhere
                // shows up here.
                m_IsBound = m_Line.IsBound;
                return m_IsBound;
            }
        }

        /// <summary>
        /// 获取线
        /// </summary>
        public Line Line => m_Line;

        /// <summary>
        /// 方向向量
        /// </summary>
        public XYZ LineVector => StartPoint.Subtract(EndPoint).Normalize();

        /// <summary>
        /// 是否平行
        /// </summary>
        /// <param name="otherLine"></param>
        /// <param name="dOffSet">弧度误差</param>
        /// <returns></returns>
        public bool IsParallel(Line otherLine, double dOffSet = 0.0001)
        {
            bool result = false;
            // Only the other line's end points are used, so a bound Line is needed here.
            LineExtend otherL = new LineExtend(otherLine.GetEndPoint(0), otherLine.GetEndPoint(1));
            XYZ dir1 = m_StartPoint - m_EndPoint;
            XYZ dir2 = otherL.StartPoint - otherL.EndPoint;
            // AngleTo returns 0 to π, so parallel lines give an angle near 0 when they point the
            // same way and near π when they point opposite ways. For example, (1,0,0) against
            // (-1,0,0) gives π and counts as parallel; dOffSet is that tolerance in radians.
            double dJ = dir1.AngleTo(dir2);
            if (Math.Abs(dJ - Math.PI) < dOffSet || dJ < dOffSet)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// 判定两条线的相对位置(位置一定在范围内，超过范围不管)
        /// 0：两条线超出对方范围没有相交,
        /// 1：两条线相交,
        /// 2：第二条线和第一条线相交,
        /// 3：两条线都超出了范围，
        /// 4：第一条线和第二条相交，
        /// 5：完全包含线
        /// </summary>
        /// <param name="Rline">原始线</param>
        /// <param name="line">调整线</param>
        /// <param name="rd">原始线直径</param>
        /// <param name="d">调整线直径</param>     
        public static int judgeTwoLineRelativePosition(Line Rline, Line line, double rd, double d)
        {
            int type = 0;
            XYZ sp = Rline.GetEndPoint(0);
            XYZ ep = Rline.GetEndPoint(1);
            XYZ sp1 = line.GetEndPoint(0);
            XYZ ep1 = line.GetEndPoint(1);
            // l wraps the adjusted line and l1 the original, which is the reverse of what the
            // parameter order might suggest.
            LineExtend l = new LineExtend(line);
            LineExtend l1 = new LineExtend(Rline);
            //与中心线相交时
            XYZ ins = l.IntersectionPoint(Rline, 0.001);
            //不相交时
            if (ins != null)
            {
                // A crossing of the extended lines, or a near miss within 0.001 from the fallback
                // in IntersectionPoint(Line, double), counts as crossing wherever it falls along
                // the segments.
                type = 1;
            }
            else if (ins == null)
            {
                // The first point is checked against the adjusted segment and measured to its
                // ends; the second is checked against the original segment and measured to its
                // ends.
                XYZ center = RevitToolsHelp.GetDLineP(sp, ep, sp1, ep1);
                XYZ centerl = RevitToolsHelp.GetDLineP(sp1, ep1, sp, ep);

                //判断点是否在线上
                bool isOnL = l1.IsPointOnLine(centerl);
                bool isOnOL = l.IsPointOnLine(center);

                //开始判断中心与端点的距离
                double ct = Math.Abs(center.DistanceTo(sp1));
                double ce = Math.Abs(center.DistanceTo(ep1));

                // Keeps the distance to the nearer end of the adjusted line.
                double min = ct - ce > 0 ? ce : ct;

                // True when that point is at least 1.2 adjusted diameters from the nearer end,
                // with 1e-8 slack. For d = 0.5, a distance of 0.7 gives 0.7 − 0.6 = 0.1, so it is
                // true; 0.5 gives false.
                bool isOverstepO = min - 1.2 * d >= 0.00000001;

                //开始判断中心与端点的距离
                double ctl = Math.Abs(centerl.DistanceTo(sp));
                double cel = Math.Abs(centerl.DistanceTo(ep));

                double minl = ctl - cel > 0 ? cel : ctl;

                // Same test on the original line with rd. The branches below cover every
                // combination of isOnL and isOnOL, so once no crossing is found the result is one
                // of 2 to 5.
                bool isOverstep = minl - 1.2 * rd >= 0.00000001;

                //判断线的相对位置
                if (isOnL && !isOnOL)
                {
                    // Only the original segment holds its point: 2 if that point is clear of the
                    // original's ends, otherwise 3.
                    if (isOverstep)
                        type = 2;
                    else
                        type = 3;
                }
                else if (!isOnL && isOnOL)
                {
                    // Only the adjusted segment holds its point: 4 if it is clear of the adjusted
                    // line's ends, otherwise 3.
                    if (isOverstepO)
                        type = 4;
                    else
                        type = 3;
                }
                else if (isOnL && isOnOL)
                {
                    // Both points lie on their segments: 5 when both are clear, 4 or 2 when only
                    // one is, and 3 when neither is.
                    if (isOverstep && isOverstepO)
                        type = 5;
                    else if (!isOverstep && isOverstepO)
                        type = 4;
                    else if (isOverstep && !isOverstepO)
                        type = 2;
                    else if (!isOverstep && !isOverstepO)
                        type = 3;
                }
                else if (!isOnL && !isOnOL)
                {
                    // Neither point lies on its segment.
                    type = 3;
                }
            }

            return type;
        }


        /// <summary>
        /// 判定两条线的相对位置
        /// 0：两条线无关系,
        /// 1：两条线相交,
        /// 2：第二条线和第一条线相交,
        /// 3：两条线都超出了范围，
        /// 4：第一条线和第二条相交，
        /// 5：要往两边调整(第二条线在第一条线内部，往两边调整的)
        /// 6：你往哪边调整都行
        /// </summary>
        /// <param name="Rline">原始线</param>
        /// <param name="rdiamter">原始线直径</param>
        /// <param name="line">调整线</param>
        /// <param name="diameter">调整线直径</param>     
        public static int judgeTwoLineTheirAreInTerst(Line Rline, double rdiamter, Line line, double diameter)
        {
            int type = 0;
            XYZ sp = Rline.GetEndPoint(0);
            XYZ ep = Rline.GetEndPoint(1);
            XYZ sp1 = line.GetEndPoint(0);
            XYZ ep1 = line.GetEndPoint(1);
            LineExtend l = new LineExtend(line);
            LineExtend l1 = new LineExtend(Rline);
            //与中心线相交时
            XYZ ins = l.IntersectionPoint(Rline, 0.001);
            double rl = sp.DistanceTo(ep);
            double l4 = sp1.DistanceTo(ep1);
            double min = rdiamter - diameter > 0 ? rdiamter : diameter;
            // Without an intersection or near miss the result stays 0. Otherwise the four branches
            // below cover every combination, so the result is one of 2 to 6.
            if (ins != null)
            {
                double ct = Math.Abs(ins.DistanceTo(sp1));
                double ce = Math.Abs(ins.DistanceTo(ep1));
                double min1 = ct - ce > 0 ? ce : ct;

                // True when the crossing is at least two adjusted diameters from the adjusted
                // line's nearer end. For diameter 0.25, a distance of 0.6 gives 0.6 − 0.5 = 0.1,
                // so it is true.
                bool isOverstepO = min1 - 2 * diameter >= 0.00000001;

                double ctl = Math.Abs(ins.DistanceTo(sp));
                double cel = Math.Abs(ins.DistanceTo(ep));
                double minl = ctl - cel > 0 ? cel : ctl;

                // Same room test on the original line, against two of its diameters.
                bool isOverstep = minl - 2 * rdiamter >= 0.00000001;

                //第二条线和第一条线相交
                if (l.IsPointOnLine(ins) && !l1.IsPointOnLine(ins))
                {
                    // The crossing lies on the adjusted segment only: 2 if there is room on it,
                    // otherwise 3.
                    if (isOverstepO)
                        type = 2;
                    else
                        type = 3;
                }
                else if (l1.IsPointOnLine(ins) && l.IsPointOnLine(ins))
                {
                    // The crossing lies on both segments. Room on the adjusted line wins and gives
                    // 2, then room on the original gives 4, otherwise 6.
                    if (isOverstepO)
                        type = 2;
                    else if (isOverstep)
                        type = 4;
                    else
                        type = 6;
                }
                else if (l1.IsPointOnLine(ins) && !l.IsPointOnLine(ins))
                {
                    //必须得移出去
                    if (isOverstep)
                        type = 4;
                    else
                        type = 5;
                }
                else if (!l1.IsPointOnLine(ins) && !l.IsPointOnLine(ins))
                {
                    // The crossing lies on neither segment, only on their extensions.
                    type = 6;
                }

            }

            return type;
        }


        /// <summary>
        /// 获取延长方向为新的XYZ
        /// 目前只用到了与CenterLIne相交的部分中心线（需要延长线段）
        /// </summary>
        /// <param name="line1">分支中心线（绝对平行的）</param>
        /// <param name="line2"></param>
        /// <param name="distance"></param>
        /// <returns></returns>
        public static XYZ get45NewXYZ(Line line1, Line line2, double distance, XYZ nowxyz)
        {
            List<XYZ> result = new List<XYZ>();
            //先将两条线都转换成一个平面中的线
            Line line = Line.CreateBound(new XYZ(line1.GetEndPoint(0).X, line1.GetEndPoint(0).Y, 0), new XYZ(line1.GetEndPoint(1).X, line1.GetEndPoint(1).Y, 0));
            // Both lines are flattened to Z = 0 so the intersection ignores elevation. A vertical
            // line collapses to a point in plan, which Line.CreateBound refuses.
            Line l = Line.CreateBound(new XYZ(line2.GetEndPoint(0).X, line2.GetEndPoint(0).Y, 0), new XYZ(line2.GetEndPoint(1).X, line2.GetEndPoint(1).Y, 0));
            LineExtend lineExtend = new LineExtend(line);
            // Extends both plan lines before intersecting. The result is null when they are
            // parallel in plan.
            XYZ ins = lineExtend.IntersectionPoint(l, false);

            LineExtend l1 = new LineExtend(line1);

            //先处理line1
            LineExtend copy = new LineExtend(line1.GetEndPoint(0), line1.GetEndPoint(1));
            // The copy is built from points, so line1 stays bound, and unbinding lets the
            // projection land past line1's ends instead of being clamped.
            copy.MakeUnBound();
            // Brings the plan crossing back onto the 3D line1. For line1 from (0,0,3) to (10,0,3)
            // and a crossing at (4,0,0), newxyz is (4,0,3).
            XYZ newxyz = copy.GetProject(ins);
            XYZ spe = line1.GetEndPoint(0);
            XYZ epe = line1.GetEndPoint(1);

            // Takes the end of line1 farther from newxyz, so le runs from that end toward newxyz.
            XYZ dp = spe.DistanceTo(newxyz) > epe.DistanceTo(newxyz) ? spe : epe;

            LineExtend le = new LineExtend(dp, newxyz);
            // Gives the points that lie distance before and after newxyz along le. With dp
            // (0,0,0), newxyz (10,0,0) and distance 2, these are (8,0,0) and (12,0,0); the return
            // keeps whichever is nearer nowxyz, which is (8,0,0) for nowxyz at (9,0,0).
            result = le.GetLineXYZList(newxyz, distance);
            //此处的方向需注意有负数 因为它可能是往回绕圈
            return result.ElementAt(0).DistanceTo(nowxyz) < result.ElementAt(1).DistanceTo(nowxyz) ? result.ElementAt(0) : result.ElementAt(1);
        }

        public static XYZ getNewLine(Line line1, Line line2)
        {
            List<XYZ> result = new List<XYZ>();
            //先将两条线都转换成一个平面中的线
            Line line = Line.CreateBound(new XYZ(line1.GetEndPoint(0).X, line1.GetEndPoint(0).Y, 0), new XYZ(line1.GetEndPoint(1).X, line1.GetEndPoint(1).Y, 0));
            Line l = Line.CreateBound(new XYZ(line2.GetEndPoint(0).X, line2.GetEndPoint(0).Y, 0), new XYZ(line2.GetEndPoint(1).X, line2.GetEndPoint(1).Y, 0));

            LineExtend lineExtend = new LineExtend(line);
            XYZ ins = null;
            // Directions are compared in 3D. When they match, or the plan lines do not meet,
            // line1's end point stands in for the intersection, so the result is that end
            // projected onto line1.
            if (!line1.Direction.IsAlmostEqualTo(line2.Direction))
            {
                ins = lineExtend.IntersectionPoint(l, false) ?? line1.GetEndPoint(1);
            }
            else
            {
                ins = line1.GetEndPoint(1);
            }

            LineExtend l1 = new LineExtend(line1);

            //先处理line1
            LineExtend copy = new LineExtend(line1.GetEndPoint(0), line1.GetEndPoint(1));
            // Unbound so that ins can project past line1's ends; the copy keeps line1 itself
            // bound.
            copy.MakeUnBound();
            // Restores the elevation along line1. With line1 at Z = 3 and a plan crossing at
            // (4,0,0), the result is (4,0,3).
            XYZ newxyz = copy.GetProject(ins);
            Line newLine = Line.CreateBound(newxyz, line2.GetEndPoint(1));
            line2 = newLine;
            return newxyz;
        }

        /// <summary>
        /// 是否XY面平行（根据线的始末点判断线是否平行
        /// 此处根据需要做了处理，目前是对与顶面底面上的点做了一般处理
        /// </summary>
        /// <param name="otherLine">其他线</param>
        /// <returns></returns>
        public bool IsXYParallel(Line otherLine)
        {
            bool result = false;

            LineExtend otherL = new LineExtend(otherLine.GetEndPoint(0), otherLine.GetEndPoint(1));

            XYZ dir1 = new XYZ(m_StartPoint.X, m_StartPoint.Y, 0) - new XYZ(m_EndPoint.X, m_EndPoint.Y, 0);
            XYZ dir2 = new XYZ(otherL.StartPoint.X, otherL.StartPoint.Y, 0) - new XYZ(otherL.EndPoint.X, otherL.EndPoint.Y, 0);
            // Same angle test as IsParallel, with a fixed 0.0001 rad tolerance, but on directions
            // flattened to the XY plane, so lines at different slopes can still count as parallel.
            double dJ = dir1.AngleTo(dir2);

            if (Math.Abs(dJ - Math.PI) < 0.0001 || dJ < 0.0001)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// 延长线到某个点的距离
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public double GetDistance(XYZ point)
        {
            double result = 0;
            // Goes through m_Line, so the result is the distance to the segment while bound and to
            // the infinite line after MakeUnBound.
            result = m_Line.Distance(point);
            return result;
        }

        public bool IsNearEndPoint(XYZ point)
        {
            bool result = false;
            // True when the point is strictly within 0.1 of either cached end.
            if (point.DistanceTo(StartPoint) < 0.1) result = true;
            if (point.DistanceTo(EndPoint) < 0.1) result = true;
            return result;
        }

        public bool IsNearEndPoint(XYZ point, double l)
        {
            bool result = false;
            // Same test as above with a caller-given threshold.
            if (point.DistanceTo(StartPoint) < l) result = true;
            if (point.DistanceTo(EndPoint) < l) result = true;
            return result;
        }

        /// <summary>
        /// 线到线的距离(现在需要和面平行或者垂直等等)
        /// </summary>
        /// <param name="otherLine"></param>
        /// <returns></returns>
        public double GetDistance(Line otherLine)
        {
            double result = -1;
            // Returns −1 unless the lines are parallel in 3D. For parallel lines, the distance
            // from this start to the other line's infinite extension equals the gap between the
            // lines.
            if (IsParallel(otherLine, 0.0001))
            {
                LineExtend t = new LineExtend(otherLine.GetEndPoint(0), otherLine.GetEndPoint(1));
                t.MakeUnBound();
                result = t.Line.Distance(m_StartPoint);
            }

            return result;
        }

        /// <summary>
        /// XY面上的直线距离
        /// </summary>
        /// <param name="otherLine"></param>
        /// <returns></returns>
        public double GetXYDistance(Line otherLine)
        {
            double result = -1;
            // Returns −1 unless the lines are parallel in plan. The gap is measured from this
            // line's start to the other line extended, in the plane chosen below.
            if (IsXYParallel(otherLine))
            {
                LineExtend o = new LineExtend(otherLine.GetEndPoint(0), otherLine.GetEndPoint(1));
                XYZ otherStartPoint = new XYZ(o.StartPoint.X, o.StartPoint.Y, 0);
                XYZ otherEndPoint = new XYZ(o.EndPoint.X, o.EndPoint.Y, 0);
                Line oLine = null;
                XYZ selfStartPoint = new XYZ(m_StartPoint.X, m_StartPoint.Y, 0);
                // The other line has no extent in plan, so the measurement moves to the XZ plane.
                // It moves to the YZ plane instead when the X values agree within 0.0001. For
                // example, an upright line through plan (3,5) against a start at plan (3,2) would
                // give 0 in XZ; YZ gives 3.
                if (otherStartPoint.IsAlmostEqualTo(otherEndPoint))
                {
                    otherStartPoint = new XYZ(o.StartPoint.X, 0, o.StartPoint.Z);
                    otherEndPoint = new XYZ(o.EndPoint.X, 0, o.EndPoint.Z);
                    selfStartPoint = new XYZ(m_StartPoint.X, 0, m_StartPoint.Z);
                    if (Math.Abs(otherStartPoint.X - m_StartPoint.X) < 0.0001)
                    {
                        otherStartPoint = new XYZ(0, o.StartPoint.Y, o.StartPoint.Z);
                        otherEndPoint = new XYZ(0, o.EndPoint.Y, o.EndPoint.Z);
                        selfStartPoint = new XYZ(0, m_StartPoint.Y, m_StartPoint.Z);
                    }
                    //此处证明线已经无端点了
                }

                oLine = Line.CreateBound(otherStartPoint, otherEndPoint);
                // Unbound so the distance is to the whole line and not clamped to its ends.
                oLine.MakeUnbound();
                result = oLine.Distance(selfStartPoint);

            }
            return result;
        }

        /// <summary>
        /// 获取不平行直线之间的公垂线距离
        /// </summary>
        /// <param name="otherLine"></param>
        /// <returns></returns>
        public double GetDPLineDistance(Line otherLine)
        {
            double result = -1;
            if (!IsParallel(otherLine, 0.0001))
            {
                XYZ dp = otherLine.GetEndPoint(0);
                XYZ ep = otherLine.GetEndPoint(1);

                XYZ center = RevitToolsHelp.GetDLineP(m_StartPoint, m_EndPoint, dp, ep);
                XYZ centerl = RevitToolsHelp.GetDLineP(dp, ep, m_StartPoint, m_EndPoint);

                result = center.DistanceTo(centerl);
            }
            return result;
        }

        /// <summary>
        /// 获取XY面上的垂直方向
        /// </summary>
        /// <param name="otherLine"></param>
        /// <returns></returns>
        public XYZ GetXYVector(Line otherLine)
        {
            XYZ result = new XYZ(0, 0, 0);
            // The default (0,0,0) is returned when the lines are not parallel in plan.
            if (IsXYParallel(otherLine))
            {
                LineExtend o = new LineExtend(otherLine.GetEndPoint(0), otherLine.GetEndPoint(1));
                XYZ otherStartPoint = new XYZ(o.StartPoint.X, o.StartPoint.Y, 0);
                XYZ otherEndPoint = new XYZ(o.EndPoint.X, o.EndPoint.Y, 0);

                Line oLine = null;
                XYZ direction = new XYZ(0, 0, 1);
                // Chooses the working plane by the same rule as GetXYDistance: XY normally, XZ or
                // YZ when the other line is upright in plan. direction holds that plane's normal.
                if (otherStartPoint.IsAlmostEqualTo(otherEndPoint))
                {
                    otherStartPoint = new XYZ(o.StartPoint.X, 0, o.StartPoint.Z);
                    otherEndPoint = new XYZ(o.EndPoint.X, 0, o.EndPoint.Z);
                    oLine = Line.CreateBound(new XYZ(m_StartPoint.X, 0, m_StartPoint.Z), new XYZ(m_EndPoint.X, 0, m_EndPoint.Z));
                    direction = new XYZ(0, 1, 0);
                    if (Math.Abs(otherStartPoint.X - m_StartPoint.X) < 0.0001)
                    {
                        otherStartPoint = new XYZ(0, o.StartPoint.Y, o.StartPoint.Z);
                        otherEndPoint = new XYZ(0, o.EndPoint.Y, o.EndPoint.Z);
                        oLine = Line.CreateBound(new XYZ(0, m_StartPoint.Y, m_StartPoint.Z), new XYZ(0, m_EndPoint.Y, m_EndPoint.Z));
                        direction = new XYZ(1, 0, 0);
                    }
                    //此处证明线已经无端点了
                }
                else
                {
                    oLine = Line.CreateBound(new XYZ(m_StartPoint.X, m_StartPoint.Y, 0), new XYZ(m_EndPoint.X, m_EndPoint.Y, 0));
                }

                oLine.MakeUnbound();
                XYZ direct = otherStartPoint - otherEndPoint;
                // Crossing the other line's direction with the plane normal gives the in-plane
                // perpendicular. For a line running along +X, direct is (−L,0,0), and crossing it
                // with Z gives (0,L,0), normalized to (0,1,0). The sign does not matter because
                // nLine is unbound.
                XYZ result1 = direct.CrossProduct(direction).Normalize() + otherStartPoint;
                Line nLine = Line.CreateBound(otherStartPoint, result1);
                nLine.MakeUnbound();
                IntersectionResultArray inters = new IntersectionResultArray();
                // The perpendicular through the other line's start meets this line, extended, at
                // the foot point, which becomes the result.
                SetComparisonResult nums = oLine.Intersect(nLine, out inters);
                if (SetComparisonResult.Disjoint != nums)
                {
                    if (!inters.IsEmpty)
                    {
                        result = inters[0].XYZPoint;
                    }
                }

                // Turns the foot point into a unit vector from the other line's start toward this
                // line. This is skipped when the two points coincide, since that difference has no
                // direction.
                if (!otherStartPoint.IsAlmostEqualTo(result))
                {
                    result = (result - otherStartPoint).Normalize();
                }
            }
            return result;
        }

        /// <summary>
        /// 获取从另一条线指向本线起点的垂直方向
        /// </summary>
        /// <param name="otherLine"></param>
        /// <returns></returns>
        public XYZ GetVector(Line otherLine)
        {
            XYZ result = new XYZ(0, 0, 0);
            // Plan parallelism only gates the work. The projection itself is 3D, and the default
            // (0,0,0) comes back when the lines are not parallel.
            if (IsXYParallel(otherLine))
            {
                LineExtend o = new LineExtend(otherLine.GetEndPoint(0), otherLine.GetEndPoint(1));
                Line oLine = o.Line;
                // This unbinds the wrapper's new Line, not otherLine, so the caller's line stays
                // bound.
                oLine.MakeUnbound();
                IntersectionResult inter = new IntersectionResult();
                inter = oLine.Project(m_StartPoint);

                XYZ newResult = new XYZ();

                if (inter != null)
                {
                    newResult = inter.XYZPoint;
                }

                if (newResult != null)
                {
                    // The unit vector points from the foot on the other line toward this start.
                    result = (m_StartPoint - newResult).Normalize();
                }
            }

            return result;
        }

        /// <summary>
        /// 与另外一根线的交点（导线）
        /// </summary>
        /// <param name="otherLine"></param>
        /// <returns></returns>
        public XYZ IntersectionPoint(Line otherLine)
        {
            XYZ xyz = new XYZ();
            xyz = null;
            IntersectionResultArray inters = new IntersectionResultArray();
            // Uses m_Line in whatever bound state it has and otherLine as given. Any outcome other
            // than Disjoint that comes with results yields the first point; otherwise the result
            // is null.
            SetComparisonResult nums = m_Line.Intersect(otherLine, out inters);
            if (SetComparisonResult.Disjoint != nums)
            {
                if ((inters != null) && !inters.IsEmpty)
                {
                    xyz = inters[0].XYZPoint;
                }
            }
            return xyz;
        }


        /// <summary>
        /// 与另外一根线的交点（导线）
        /// </summary>
        /// <param name="otherLine"></param>
        /// <returns></returns>
        public XYZ IntersectionPoint(Curve otherLine)
        {
            XYZ xyz = new XYZ();
            xyz = null;
            IntersectionResultArray inters = new IntersectionResultArray();
            // Same as the Line overload, for any Curve. Where an arc crosses twice, only the first
            // reported point is returned.
            SetComparisonResult nums = m_Line.Intersect(otherLine, out inters);
            if (SetComparisonResult.Disjoint != nums)
            {
                if ((inters != null) && !inters.IsEmpty)
                {
                    xyz = inters[0].XYZPoint;
                }
            }
            return xyz;
        }


        /// <summary>
        /// 不改变线状态，求和其他线的交点，无边界求交点
        /// </summary>
        /// <param name="otherLine">与这根线求交的线</param>
        /// <returns></returns>
        public XYZ IntersectionPoint(Line otherLine,bool unBound)
        {
            XYZ xyz = new XYZ();
            xyz = null;
            //更改线
            Line l1 = Line.CreateBound(m_StartPoint, m_EndPoint);
            l1.MakeUnbound();

            Line l2 = Line.CreateBound(otherLine.GetEndPoint(0), otherLine.GetEndPoint(1));
            l2.MakeUnbound();
            //求交点
            IntersectionResultArray inters = new IntersectionResultArray();
            SetComparisonResult nums = l1.Intersect(l2, out inters);
            if (SetComparisonResult.Disjoint != nums)
            {
                if ((inters != null) && !inters.IsEmpty)
                {
                    xyz = inters[0].XYZPoint;
                }
            }

            return xyz;
        }

        /// <summary>
        /// 与另外一根线的交点
        /// </summary>
        /// <param name="otherLine"></param>
        /// <param name="dev">垂直距离误差</param>
        /// <returns></returns>
        public XYZ IntersectionPoint(Line otherLine,double dev)
        {
            XYZ xyz = new XYZ();
            xyz = null;
            //更改线

            Line l1 = Line.CreateBound(m_StartPoint, m_EndPoint);

            // The end points are read before l1 is unbound, since an unbound Line has no end
            // points to return; the fallback below needs them.
            XYZ l1p = l1.GetEndPoint(0);
            XYZ l1ep = l1.GetEndPoint(1);
            XYZ l2p = otherLine.GetEndPoint(0);
            XYZ l2ep = otherLine.GetEndPoint(1);

            l1.MakeUnbound();

            Line l2 = Line.CreateBound(otherLine.GetEndPoint(0), otherLine.GetEndPoint(1));
            l2.MakeUnbound();

            //求交点
            IntersectionResultArray inters = new IntersectionResultArray();
            SetComparisonResult nums = l1.Intersect(l2, out inters);
            if (SetComparisonResult.Disjoint != nums)
            {
                if ((inters != null) && !inters.IsEmpty)
                {
                    xyz = inters[0].XYZPoint;
                }
            }

            //如果没有交点，按公垂线距离判断
            if (xyz == null)
            {
                // When the extended lines do not meet, the two points from
                // RevitToolsHelp.GetDLineP, one per argument order, are compared. If they are
                // closer than dev, the first is accepted as the crossing; the judge methods rely
                // on this with dev = 0.001.
                XYZ center = RevitToolsHelp.GetDLineP(l1p, l1ep, l2p, l2ep);
                XYZ centerl = RevitToolsHelp.GetDLineP(l2p, l2ep, l1p, l1ep);

                double dt = centerl.DistanceTo(center);

                if(dt < dev)
                {
                    xyz = center;
                }
            }

            return xyz;
        }


        /// <summary>
        /// 本线有边界，另一根线无边界，求交点
        /// </summary>
        /// <param name="otherLine">与这根线求交的线</param>
        /// <returns></returns>
        public XYZ IntersectionPoint(bool unBound,Line otherLine)
        {
            XYZ xyz = new XYZ();
            xyz = null;
            //更改线
            Line l1 = Line.CreateBound(m_StartPoint, m_EndPoint);

            // Only the other line is unbound, so a returned point always lies within this segment,
            // while it may be past the other line's ends.
            Line l2 = Line.CreateBound(otherLine.GetEndPoint(0), otherLine.GetEndPoint(1));
            l2.MakeUnbound();
            //求交点
            IntersectionResultArray inters = new IntersectionResultArray();
            SetComparisonResult nums = l1.Intersect(l2, out inters);
            if (SetComparisonResult.Disjoint != nums)
            {
                if ((inters != null) && !inters.IsEmpty)
                {
                    xyz = inters[0].XYZPoint;
                }
            }
            return xyz;
        }


        /// <summary>
        /// 获取线上，离点最近的点
        /// </summary>
        /// <param name="basePoint">基础点</param>
        /// <returns></returns>
        public XYZ GetNearlyPoint(XYZ basePoint)
        {
            XYZ result = null;

            double m_S = m_StartPoint.DistanceTo(basePoint);
            double m_E = m_EndPoint.DistanceTo(basePoint);

            // On a tie the start point is returned.
            result = m_S > m_E ? m_EndPoint : m_StartPoint;

            return result;
        }

        /// <summary>
        /// 获取线上，离点最远的点
        /// </summary>
        /// <param name="basePoint">基础点</param>
        /// <returns></returns>
        public XYZ GetFarawayPoint(XYZ basePoint)
        {
            XYZ result = null;

            double m_S = m_StartPoint.DistanceTo(basePoint);
            double m_E = m_EndPoint.DistanceTo(basePoint);

            // On a tie the start point is returned, the same end GetNearlyPoint gives.
            result = m_S < m_E ? m_EndPoint : m_StartPoint;

            return result;
        }


        /// <summary>
        /// 是否与line相互垂直
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        public bool IsVertical(Line line)
        {
            // A null line gives false rather than an exception.
            if (line == null)
                return false;

            XYZ dir = StartPoint.Subtract(EndPoint).Normalize();
            XYZ otherDir = line.GetEndPoint(0).Subtract(line.GetEndPoint(1)).Normalize();
            double angle = dir.AngleTo(otherDir);

            // AngleTo lies between 0 and π, so the π/2 test with a 0.009 rad tolerance decides;
            // the direction sense of either line makes no difference.
            if (Math.Abs(angle - System.Math.PI / 2) < 0.009 || Math.Abs(angle - System.Math.PI * 3 / 2) < 0.009)
                return true;

            return false;
        }

        /// <summary>
        /// 是否与line相互垂直
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        public bool IsVertical(Line line, double value)
        {
            if (line == null)
                return false;

            XYZ dir = StartPoint.Subtract(EndPoint).Normalize();
            XYZ otherDir = line.GetEndPoint(0).Subtract(line.GetEndPoint(1)).Normalize();
            double angle = dir.AngleTo(otherDir);

            // Same test as the overload above, with a caller-given radian tolerance.
            if (Math.Abs(angle - System.Math.PI / 2) <value || Math.Abs(angle - System.Math.PI * 3 / 2) < value)
                return true;

            return false;
        }



        /// <summary>
        /// 判断点是否在线段上
        /// </summary>
        /// <param name="xyz"></param>
        /// <returns></returns>
        public bool IsPointOnLine(XYZ xyz)
        {
            bool result = false;
            // The two distances sum to the length only for points on the segment. For
            // (0,0,0)–(10,0,0), the point (4,0,0) gives 4 + 6 − 10 = 0, so it is true; (4,1,0)
            // gives about 0.206, so it is false.
            if (Math.Abs(xyz.DistanceTo(m_StartPoint) + xyz.DistanceTo(m_EndPoint) - m_StartPoint.DistanceTo(m_EndPoint)) < 0.0001)
            {
                result = true;
            }
            return result;
        }


        /// <summary>
        /// 判断点是否在延长线上
        /// </summary>
        /// <param name="xyz"></param>
        /// <returns></returns>
        public bool IsPointOnLineExtension(XYZ xyz)
        {
            bool result = false;
            // The distance difference equals the length only beyond the ends, or at them. For
            // (0,0,0)–(10,0,0), the point (12,0,0) gives |12 − 2| = 10, so it is true; (4,0,0)
            // gives 2, so it is false.
            if (Math.Abs(Math.Abs(xyz.DistanceTo(m_StartPoint) - xyz.DistanceTo(m_EndPoint)) - m_StartPoint.DistanceTo(m_EndPoint)) < 0.0001)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// 是否在对应线或其延长线上
        /// </summary>
        /// <param name="xyz"></param>
        /// <returns></returns>
        public bool IsPointOnCurveLine(XYZ xyz)
        {
            bool result = false;
            // Together the two tests cover the whole infinite line, within the same 0.0001
            // tolerance.
            if (IsPointOnLine(xyz) || IsPointOnLineExtension(xyz))
            {
                result = true;
            }

            return result;
        }


        /// <summary>
        /// 目标线是否在本线上
        /// </summary>
        /// <param name="otherLine"></param>
        /// <returns></returns>
        public bool IsLineOnLine(Line otherLine)
        {
            bool result = false;
            //两个点都在线上
            if (IsPointOnCurveLine(otherLine.GetEndPoint(0)) && IsPointOnCurveLine(otherLine.GetEndPoint(1)))
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// 获取某个点在线上的投影点
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public XYZ GetProject(XYZ point)
        {
            IntersectionResult result = new IntersectionResult();
            // Projection onto a bound line stops at its ends, which is why callers that need the
            // foot past the ends unbind a copy first.
            result = m_Line.Project(point);
            XYZ xyz = null;
            if (result != null)
            {
                xyz = result.XYZPoint;
            }
            return xyz;
        }

        /// <summary>
        /// 与自身不平行的某点的垂直交点
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public XYZ GetVertial(XYZ point)
        {
            XYZ result = null;
            XYZ lowPoint = m_StartPoint;
            XYZ hightPoint = m_EndPoint;

            XYZ temp = null;
            // Orders the ends so the height is interpolated upward from the lower one.
            if (lowPoint.Z > hightPoint.Z)
            {
                temp = lowPoint;
                lowPoint = hightPoint;
                hightPoint = temp;
            }

            double zLong = hightPoint.Z - lowPoint.Z;
            double distance = new XYZ(lowPoint.X, lowPoint.Y, 0).DistanceTo(new XYZ(hightPoint.X, hightPoint.Y, 0));
            double preDistance = new XYZ(lowPoint.X, lowPoint.Y, 0).DistanceTo(new XYZ(point.X, point.Y, 0));


            // Scales the rise by the plan distance from the lower end. For low (0,0,0), high
            // (10,0,5) and point (4,3,·), the plan distance is 5, so Z = 5·5/10 = 2.5.
            double newZLong = (zLong * preDistance) / distance;
            result = new XYZ(point.X, point.Y, lowPoint.Z + newZLong);

            return result;
        }

        /// <summary>
        /// 获取半径列表
        /// </summary>
        /// <param name="globalPoint">参照点,参照点决定拉伸方向</param>
        /// <param name="count">点数量</param>
        /// <param name="radio">半径误差</param>
        /// <param name="offSet">高度偏移</param>
        /// <returns></returns>
        public List<XYZ> GetLayLineXYZList(XYZ globalPoint, int count, double radio, double offSet)
        {
            List<XYZ> result = new List<XYZ>();

            // Rejects a null reference point, fewer than one point, or a negative margin ratio.
            if (globalPoint == null || count < 1 || radio < -0.0001)
            {
                throw new Exception("获取线上点出现问题，请联系管理员");
            }

            XYZ sp = null;
            XYZ ep = null;

            //找参考的终点
            if (m_StartPoint.DistanceTo(globalPoint) > m_EndPoint.DistanceTo(globalPoint))
            {
                sp = new XYZ(m_EndPoint.X, m_EndPoint.Y, offSet);
                ep = new XYZ(m_StartPoint.X, m_StartPoint.Y, offSet);
            }
            else
            {
                sp = new XYZ(m_StartPoint.X, m_StartPoint.Y, offSet);
                ep = new XYZ(m_EndPoint.X, m_EndPoint.Y, offSet);
            }

            // A single point with no margin is returned at sp, which avoids dividing by count − 1
            // + 2·radio = 0 below.
            if (count == 1 && radio < 0.0001)
            {
                result.Add(sp);
                return result;
            }

            XYZ direct = (ep - sp).Normalize();
            double d = ep.DistanceTo(sp);


            //radio  坐标/count = d/(count - 1 + 2*radio)

            double r = d / (count - 1 + 2 * radio);

            // With spacing r and end margins r·radio, the last point lands at d − r1, so both ends
            // get equal margins. For d = 10, count = 4 and radio = 0.5, r = 2.5 and the points sit
            // at 1.25, 3.75, 6.25 and 8.75.
            double r1 = r * radio;

            for (int i = 0; i < count; i++)
            {
                result.Add(sp + (r1 + r * i) * direct);
            }


            return result;
        }

        /// <summary>
        /// 获取半径列表
        /// </summary>
        /// <param name="globalPoint">参照点,参照点决定拉伸方向</param>
        /// <param name="distance">相邻两点距离</param>
        /// <param name="sideDistance">端点距离</param>
        /// <param name="offSet">高度偏移</param>
        /// <returns></returns>
        public List<XYZ> GetLayLineXYZList(XYZ globalPoint, double distance, double sideDistance, double offSet)
        {
            List<XYZ> result = new List<XYZ>();

            // Rejects a null reference point and negative spacings.
            if (globalPoint == null || distance < -0.0001 || sideDistance < -0.0001)
            {
                throw new Exception("获取线上点出现问题，请联系管理员");
            }


            XYZ sp = null;
            XYZ ep = null;

            //找参考的终点
            if (m_StartPoint.DistanceTo(globalPoint) > m_EndPoint.DistanceTo(globalPoint))
            {
                // As in the count overload, the end nearer globalPoint starts the row, at height
                // offSet.
                sp = new XYZ(m_EndPoint.X, m_EndPoint.Y, offSet);
                ep = new XYZ(m_StartPoint.X, m_StartPoint.Y, offSet);
            }
            else
            {
                sp = new XYZ(m_StartPoint.X, m_StartPoint.Y, offSet);
                ep = new XYZ(m_EndPoint.X, m_EndPoint.Y, offSet);
            }

            XYZ direct = (ep - sp).Normalize();
            double d = ep.DistanceTo(sp);

            if (d > sideDistance)
            {
                // Counts the steps of size distance that fit after the first offset. For d = 10,
                // sideDistance = 1 and distance = 3, m = 4 and the points sit at 1, 4, 7 and 10;
                // the far end gets no margin.
                int m = Convert.ToInt32(Math.Floor((d - sideDistance) / distance + 1));
                for (int i = 0; i < m; i++)
                {
                    result.Add(sp + (sideDistance + distance * i) * direct);
                }
            }
            else
            {
                // The line has to be longer than the end offset.
                throw new Exception("线太短了不能进行此项操作");
            }

            return result;
        }



        /// <summary>
        /// 获取能找到起始点的两个点
        /// </summary>
        /// <param name="globalPoint"></param>
        /// <param name="distance">最远距离</param>
        /// <returns></returns>
        public List<XYZ> GetLineXYZList(XYZ globalPoint, double distance)
        {
            List<XYZ> result = new List<XYZ>();

            XYZ startP = null;
            XYZ endP = null;

            // Reads m_Line's end points, so it needs a bound m_Line. globalPoint need not lie on
            // the line: the two points lie distance away along the line direction, the first
            // toward m_Line's start and the second toward its end.
            startP = (m_Line.GetEndPoint(0) - m_Line.GetEndPoint(1)).Normalize() * distance + globalPoint;
            endP = -(m_Line.GetEndPoint(0) - m_Line.GetEndPoint(1)).Normalize() * distance + globalPoint;

            result.Add(startP);
            result.Add(endP);

            return result;
        }

        /// <summary>
        /// 求斜率k
        /// </summary>
        /// <returns></returns>
        public double lookForK(XYZ start, XYZ end)
        {
            double _x = start.X;
            double x = end.X;
            double _y = start.Y;
            double y = end.Y;

            double slope = 0;
            // Plan slope dy/dx. Equal X values give ±Infinity, or NaN when Y is also equal, since
            // double division does not throw.
            slope = (y - _y) / (x - _x);

            return slope;
        }
    }




}
