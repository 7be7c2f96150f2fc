/*
 * Wraps a Revit Line that stands for a pipe centreline and answers geometric questions about it
 * against other lines: parallelism in 3D or in plan, spacing and unit offset vectors between
 * parallel lines, intersections, whether points or lines lie on it, projections, and point pairs
 * placed along its direction. The end points are cached at construction and most tests work from
 * them, while IntersectionPoint(Line), GetProject, MakeUnBound and GetLineXYZList use the stored
 * Line itself. Comparisons usually copy the other line into a fresh PipeExtend or Line, so the
 * caller's line is not unbounded. Plan-view methods flatten points to z = 0 first, and tests use a
 * fixed 0.0001 tolerance.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace Model
{
    public class PipeExtend
    {
        /// <summary>
        /// The wrapped line; with the Line constructor it is the caller's own object, so
        /// MakeUnBound changes that same Line.
        /// </summary>
        private Line baseLine;

        /// <summary>
        /// Cached bound state; IsBound refreshes it from baseLine on every read.
        /// </summary>
        private bool bound;

        /// <summary>
        /// Stays at the origin when the wrapper is built from an unbound line, as does endPoint, so
        /// point-based tests then work on a zero-length segment.
        /// </summary>
        private XYZ startPoint;

        private XYZ endPoint;

        public PipeExtend(XYZ start, XYZ end)
        {
            // These defaults are overwritten just below; only bound = true survives.
            baseLine = null;
            bound = true;
            startPoint = new XYZ(0, 0, 0);
            endPoint = new XYZ(0, 0, 0);
            baseLine = Line.CreateBound(start, end);
            startPoint = start;
            endPoint = end;
        }

        public PipeExtend(Line line)
        {
            baseLine = null;
            bound = true;
            startPoint = new XYZ(0, 0, 0);
            endPoint = new XYZ(0, 0, 0);
            baseLine = line;
            // End points can only be read from a bound line, so an unbound input keeps the origin
            // defaults and marks the wrapper unbound.
            if (line.IsBound)
            {
                 startPoint = line.GetEndPoint(0);
                 endPoint = line.GetEndPoint(1);
            }
            else
            {
                bound = false;
            }
        }

        public XYZ StartPoint
        {
            get
            {
                return startPoint;
            }
        }

        public XYZ EndPoint
        {
            get
            {
                return endPoint;
            }
        }

        public void MakeUnBound()
        {
            // Extends baseLine to infinity in place; later IntersectionPoint(Line) and GetProject
            // then act on the full infinite line.
            bound = false;
            baseLine.MakeUnbound();
        }

        public bool IsBound
        {
            get
            {
                // Re-reads the state from baseLine, so a change made through the Line property is
                // picked up here.
                bound = baseLine.IsBound;
                return bound;
            }
        }



        public Line Line
        {
            get
            {
                return baseLine;
            }
        }

        /// <summary>
        /// 是否平行,在同一个平面
        /// </summary>
        /// <param name="otherLine"></param>
        /// <returns></returns>
        public bool IsParallel(Line otherLine)
        {
            bool result = false;
            PipeExtend otherPipe = new PipeExtend(otherLine.GetEndPoint(0), otherLine.GetEndPoint(1));
            // Only direction is compared, so two parallel lines far apart, or collinear ones, both
            // pass; AngleTo gives 0 to pi, and either end means parallel whether the lines run the
            // same way or opposite.
            XYZ direction1 = startPoint - endPoint;
            XYZ direction2 = otherPipe.StartPoint - otherPipe.EndPoint;
            double angle = direction1.AngleTo(direction2);
            if (System.Math.Abs(angle - System.Math.PI) < 0.0001 || angle < 0.0001)
            {
                //平行,在同一个平面
                result = true;
            }
            return result;
        }

        /// <summary>
        /// 管道是否平行，忽略z轴
        /// </summary>
        /// <param name="otherLine"></param>
        /// <returns></returns>
        public bool IsXYParallel(Line otherLine)
        {
            bool result = false;
            PipeExtend otherPipe = new PipeExtend(otherLine.GetEndPoint(0), otherLine.GetEndPoint(1));
            // Dropping Z means a sloped pipe and a flat pipe with the same plan direction count as
            // parallel.
            XYZ direction1 = new XYZ(startPoint.X, startPoint.Y, 0) - new XYZ(endPoint.X, endPoint.Y, 0);
            XYZ direction2 = new XYZ(otherPipe.StartPoint.X, otherPipe.StartPoint.Y, 0) - new XYZ(otherPipe.EndPoint.X, otherPipe.EndPoint.Y, 0);
            double angle = direction1.AngleTo(direction2);
            if (System.Math.Abs(angle - System.Math.PI) < 0.0001 || angle < 0.0001)
            {
                //平行,在同一个平面
                result = true;
            }
            return result;
        }

        /// <summary>
        /// 两平行之间的距离
        /// </summary>
        /// <param name="otherLine"></param>
        /// <returns></returns>
        public double GetDistance(Line otherLine)
        {
            double result = -1;
            // Returns -1 when not parallel, so callers must treat a negative result as no answer.
            if (this.IsParallel(otherLine))
            {
                PipeExtend otherPipe = new PipeExtend(otherLine.GetEndPoint(0), otherLine.GetEndPoint(1));
                // The copy is made unbound so the distance is measured to the infinite line, not
                // clamped to its ends; e.g. this (0,0,0)-(10,0,0) and other (20,3,0)-(25,3,0) give
                // 3.
                otherPipe.MakeUnBound();
                result = otherPipe.Line.Distance(startPoint);
            }
            return result;
        }

        /// <summary>
        /// 在xy平面内是否平行，并且返回距离
        /// </summary>
        /// <param name="otherLine"></param>
        /// <returns></returns>
        public double GetXYDistance(Line otherLine)
        {
            double result = -1;
            if (this.IsXYParallel(otherLine))
            {
                // Both the other line and this start point are flattened to z = 0, so other
                // (0,3,7)-(5,3,9) against this (0,0,0)-(10,0,0) gives 3 regardless of height.
                PipeExtend otherPipe = new PipeExtend(otherLine.GetEndPoint(0), otherLine.GetEndPoint(1));
                XYZ stp = new XYZ(otherPipe.StartPoint.X, otherPipe.StartPoint.Y, 0);
                XYZ ep = new XYZ(otherPipe.EndPoint.X, otherPipe.EndPoint.Y, 0);
                Line line = Line.CreateBound(stp, ep);
                line.MakeUnbound();
                XYZ xyz = new XYZ(startPoint.X, startPoint.Y, 0);
                result = line.Distance(xyz);
            }
            return result;
        }

        /// <summary>
        /// xy平面内两平行管道的垂直向量
        /// </summary>
        /// <param name="otherLine"></param>
        /// <returns></returns>
        public XYZ GetXYVector(Line otherLine)
        {
            XYZ result = new XYZ(0, 0, 0);
            if (this.IsXYParallel(otherLine))
            {
                PipeExtend otherPipe = new PipeExtend(otherLine.GetEndPoint(0), otherLine.GetEndPoint(1));
                XYZ stp = new XYZ(otherPipe.StartPoint.X, otherPipe.StartPoint.Y, 0);
                XYZ ep = new XYZ(otherPipe.EndPoint.X, otherPipe.EndPoint.Y, 0);
                // l1 is this line in plan, made infinite so the foot of the perpendicular is
                // always found on it.
                Line l1 = Line.CreateBound(new XYZ(startPoint.X, startPoint.Y, 0), new XYZ(endPoint.X, endPoint.Y, 0));
                l1.MakeUnbound();
                // Despite the name this is the other line's plan direction; crossing it with the Z
                // axis gives a horizontal vector perpendicular to it, and l2 runs along that
                // vector through stp.
                XYZ normalvector = stp - ep;
                XYZ normal = new XYZ(0, 0, 1);
                XYZ cp = normalvector.CrossProduct(normal).Normalize() + stp;
                Line l2 = Line.CreateBound(stp, cp);
                l2.MakeUnbound();
                IntersectionResultArray point = new IntersectionResultArray();
                // The intersection is the foot of the perpendicular from stp onto this line.
                // Example: this (0,0)-(10,0), other (0,3)-(5,3): normalvector (-5,0,0), cross
                // gives (0,5,0), l2 is x = 0, foot (0,0,0), result (0,-1,0), pointing from the
                // other line toward this one.
                SetComparisonResult result1 = l1.Intersect(l2, out point);
                if (result1 != SetComparisonResult.Disjoint)
                {
                    if (!point.IsEmpty)
                    {
                        result = point.get_Item(0).XYZPoint;
                    }
                }
                // When the foot lands on stp, as when both lines coincide in plan, the zero vector
                // is returned instead of normalizing a zero-length difference.
                if (!stp.IsAlmostEqualTo(result))
                {
                    result = (result - stp).Normalize();
                }
                else
                {
                    result = new XYZ(0, 0, 0);
                }
            }
            return result;
        }

        /// <summary>
        /// 另外一根线向当前线投影垂直向量
        /// </summary>
        /// <param name="otherLine"></param>
        /// <returns></returns>
        public XYZ GetVector(Line otherLine)
        {
            XYZ result = new XYZ(0, 0, 0);
            if (this.IsXYParallel(otherLine))
            {
                PipeExtend otherPipe = new PipeExtend(otherLine.GetEndPoint(0), otherLine.GetEndPoint(1));
                // otherPipe.Line is a new Line built by the constructor, so unbounding it leaves
                // otherLine alone.
                Line l1 = otherPipe.Line;
                l1.MakeUnbound();
                IntersectionResult proret = new IntersectionResult();
                // The check above is in plan but the projection is 3D; e.g. this start (0,0,0)
                // onto other (0,3,0)-(5,3,0) projects to (0,3,0), giving (0,-1,0), from the other
                // line toward this one.
                proret = l1.Project(startPoint);
                XYZ pro = new XYZ();
                if (proret != null)
                {
                    pro = proret.XYZPoint;
                }
                if (pro != null)
                {
                    result = (startPoint - pro).Normalize();
                }
            }
            return result;
        }

        /// <summary>
        /// 求与另外一根线的交点
        /// </summary>
        /// <param name="otherLine"></param>
        /// <returns></returns>
        public XYZ IntersectionPoint(Line otherLine)
        {
            XYZ result = new XYZ();
            result = null;
            IntersectionResultArray intersectionResults = new IntersectionResultArray();
            // Uses baseLine as it stands, so a bound line only reports crossings within its ends;
            // null means no intersection.
            SetComparisonResult intersectionResult = baseLine.Intersect(otherLine, out intersectionResults);
            if (intersectionResult != SetComparisonResult.Disjoint)
            {
                if (intersectionResults != null)
                {
                    if (!intersectionResults.IsEmpty)
                    {
                        result = intersectionResults.get_Item(0).XYZPoint;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 求另外一根线的交点是否有交点，是否包含延长线
        /// </summary>
        /// <param name="otherLine"></param>
        /// <param name="unBound"></param>
        /// <returns></returns>
        public XYZ IntersectionPoint(Line otherLine, bool unBound)
        {
            XYZ result;
            result = null;
            // Fresh infinite copies of both lines are intersected, so crossings on the extensions
            // count and neither input line is changed.
            Line thisLine = Autodesk.Revit.DB.Line.CreateBound(startPoint, endPoint);
            thisLine.MakeUnbound();
            Line compareLine = Autodesk.Revit.DB.Line.CreateBound(otherLine.GetEndPoint(0), otherLine.GetEndPoint(1));
            compareLine.MakeUnbound();
            IntersectionResultArray intersectionResults = new IntersectionResultArray();
            SetComparisonResult intersectionResult = thisLine.Intersect(compareLine, out intersectionResults);
            if (intersectionResult != SetComparisonResult.Disjoint)
            {
                if (intersectionResults != null)
                {
                    if (!intersectionResults.IsEmpty)
                    {
                        result = intersectionResults.get_Item(0).XYZPoint;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 确定一个点是否在线上
        /// </summary>
        /// <param name="xyz"></param>
        /// <returns></returns>
        public bool IsPointOnLine(XYZ xyz)
        {
            bool result = false;
            // By the triangle inequality the two distances sum to the length only on the segment;
            // with ends (0,0,0) and (10,0,0), point (4,0,0) gives 4+6-10 = 0, but (4,1,0) gives
            // about 0.206 and fails.
            double dis = xyz.DistanceTo(startPoint) + xyz.DistanceTo(endPoint) - startPoint.DistanceTo(endPoint);
            if (System.Math.Abs(dis) < 0.0001)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// 确定一个点是否在线的延长线上
        /// </summary>
        /// <param name="xyz"></param>
        /// <returns></returns>
        public bool IsPointOnLineExtension(XYZ xyz)
        {
            bool result = false;
            double distance1 = xyz.DistanceTo(startPoint);
            double distance2 = xyz.DistanceTo(endPoint);
            double distance3 = startPoint.DistanceTo(endPoint);
            // The distance difference equals the length only on the line beyond an end; point
            // (12,0,0) gives |12-2|-10 = 0, while (4,0,0) gives |4-6|-10 = -8. The end points pass
            // this test and IsPointOnLine alike.
            double dis = System.Math.Abs(distance1 - distance2) - distance3;
            if (System.Math.Abs(dis) < (0.0001))
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// 确定一个点是否在线或者在线的延长线上
        /// </summary>
        /// <param name="xyz"></param>
        /// <returns></returns>
        public bool IsPointOnCurveLine(XYZ xyz)
        {
            bool result = false;
            // Together the two tests cover the whole infinite line through startPoint and
            // endPoint.
            if (IsPointOnLine(xyz) || IsPointOnLineExtension(xyz))
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// 确定一个线是否在线或者在线的延长线上
        /// </summary>
        /// <param name="otherLine"></param>
        /// <returns></returns>
        public bool IsLineOnLine(Line otherLine)
        {
            bool result = false;
            // Both ends of the other line on this infinite line means the two are collinear,
            // whether or not they overlap.
            if (IsPointOnCurveLine(otherLine.GetEndPoint(0)))
            {
                if (IsPointOnCurveLine(otherLine.GetEndPoint(1)))
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// 找到一个点在线上的投影坐标
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public XYZ GetProject(XYZ point)
        {
            IntersectionResult proret = new IntersectionResult();
            // Projects onto baseLine in its current bound or unbound state, so the result depends
            // on whether MakeUnBound was called; null when Revit returns no result.
            proret = baseLine.Project(point);
            XYZ pro = null;
            if (proret != null)
            {
                pro = proret.XYZPoint;
            }
            return pro;
        }

        /// <summary>
        /// 计算点xyz向方向延伸到配置距离后的一直构建的线
        /// </summary>
        /// <param name="globalPoint"></param>
        /// <param name="distance"></param>
        /// <returns></returns>
        public List<XYZ> GetLineXYZList(XYZ globalPoint, double distance)
        {
            List<XYZ> result = new List<XYZ>();
            XYZ sp = null;
            XYZ ep = null;
            // The unit direction runs from end to start; sp is distance along it from globalPoint
            // and ep the same distance the other way. Example: line (0,0,0)-(10,0,0), globalPoint
            // (5,2,0), distance 3 give sp (2,2,0) and ep (8,2,0).
            sp = (this.baseLine.GetEndPoint(0) - this.baseLine.GetEndPoint(1)).Normalize() * distance + globalPoint;
            ep = -(this.baseLine.GetEndPoint(0) - this.baseLine.GetEndPoint(1)).Normalize() * distance + globalPoint;
            result.Add(sp);
            result.Add(ep);
            return result;
        }


    }
}
