/*
 * Tests whether a point lies inside, on, or outside a polygon in the XY plane. The curve and
 * LineExtend overloads gather segment endpoints into a vertex list and delegate to the XYZ
 * overload. That overload translates everything so the point is the origin and tracks which
 * quadrant each vertex falls in. It sums the quadrant steps along the closed outline, so one full
 * turn around the origin totals ±4. Tolerant comparison helpers support the quadrant and on-edge
 * checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;


namespace JalleNia.CloudFamily.Utils
{
    public static class XYZUtilityMethod
    {
        public const double _epsPoint = 0.0001;
        public const double _epsAngle = 0.0001;

        /// <summary>
        /// 点是否在多边形框线中
        /// </summary>
        /// <param name="lstCurves"></param>
        /// <param name="pt"></param>
        /// <returns>存在返回1，不存在返回-1</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int PointInPloygon(List<Autodesk.Revit.DB.Curve> lstCurves, Autodesk.Revit.DB.XYZ pt)
        {
            // Each curve adds both endpoints, so shared corners appear twice; Distinct keeps the
            // first occurrence, leaving vertices in curve order.
            List<Autodesk.Revit.DB.XYZ> lstXYZ = new List<Autodesk.Revit.DB.XYZ>();
            foreach (var curve in lstCurves)
            {
                var pt1 = curve.GetEndPoint(0);
                var pt2 = curve.GetEndPoint(1);
                lstXYZ.Add(pt1);
                lstXYZ.Add(pt2);
            }
            lstXYZ = lstXYZ.Distinct().ToList();

            return PointInPloygon(lstXYZ, pt);
        }


        /// <summary>
        /// 点是否在多边形框线中
        /// </summary>
        /// <param name="lstCurves"></param>
        /// <param name="pt"></param>
        /// <returns>存在返回1，不存在返回-1</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int PointInPloygon(List<MepCurveHelp.LineExtend> lstCurves, Autodesk.Revit.DB.XYZ pt)
        {
            List<Autodesk.Revit.DB.XYZ> lstXYZ = new List<Autodesk.Revit.DB.XYZ>();
            foreach (var curve in lstCurves)
            {
                var pt1 = curve.StartPoint;
                var pt2 = curve.EndPoint;
                lstXYZ.Add(pt1);
                lstXYZ.Add(pt2);
            }
            lstXYZ = lstXYZ.Distinct().ToList();
            // First() throws on an empty curve list, before the fewer-than-3 check in the XYZ
            // overload can return -1.
            pt = CommonHelp.SetZValue(pt, lstXYZ.First().Z);
            return PointInPloygon(lstXYZ, pt);
        }


        #region M: Ray_Crossing_Number_Algorithm ，射线法判断点是否在多边形内
        /// <summary>
        /// 判断val1>=val2
        /// </summary>
        /// <param name="val1"></param>
        /// <param name="val2"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Greaterthan_Or_Equal(double val1, double val2)
        {
            // True when val1 >= val2 - 1e-9, so a coordinate like -1e-12 is treated as zero.
            return !LessThan(val1, val2);
        }

        /// <summary>
        /// 增加额外的无限小的数，val1<(val2-Eps)
        /// </summary>
        /// <param name="val1"></param>
        /// <param name="val2"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool LessThan(double val1, double val2)
        {
            // Strict less-than with a 1e-9 margin: LessThan(1, 1 + 1e-10) is false.
            return val1 - val2 < -1e-9;
        }

        /// <summary>
        /// 增加额外的无限小的数，val1<(val2-eps)
        /// </summary>
        /// <param name="val1"></param>
        /// <param name="val2"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool LessThan(double val1, double val2, double eps)
        {
            return val1 - val2 < -eps;
        }


        /// <summary>
        /// 增加额外的无限小的数，比较val1==val2
        /// </summary>
        /// <param name="val1"></param>
        /// <param name="val2"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsEqual(double val1, double val2, double eps)
        {
            // True when |val1 - val2| <= eps, e.g. IsEqual(0.00005, 0, 0.0001) is true.
            return !LessThan(val1, val2, eps) && !LessThan(val2, val1, eps);
        }

        /// <summary>
        /// 射线法判断点是否在多边形内。4象限划分法
        /// </summary>
        /// <param name="lstCurves">多边形的顶点，首尾不同时自动闭合</param>
        /// <param name="pt">传入点</param>
        /// <returns>在内，返回1；点在多边形上返回0，在多边形外返回-1</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int PointInPloygon(List<Autodesk.Revit.DB.XYZ> lstCurves, Autodesk.Revit.DB.XYZ pt)
        {
            int residual = 0, bendQuadrant, fistQuadrant;
            // Works on a copy so appending the closing vertex never changes the caller's list.
            List<Autodesk.Revit.DB.XYZ> lst = lstCurves.GetRange(0, lstCurves.Count);
            //点的个数小于3一定在多边形外
            if (lst.Count < 3)
            {
                return -1;
            }
            Autodesk.Revit.DB.XYZ start = lst[0];
            Autodesk.Revit.DB.XYZ end = lst[lst.Count - 1];
            bool matches = start == end;
            // Appending the first vertex closes the outline, so the loop also walks the last edge
            // back to the start.
            if (!matches)
            {
                lst.Add(start);
            }
            List<Autodesk.Revit.DB.XYZ> newLst = new List<Autodesk.Revit.DB.XYZ>();
            var originV = new Autodesk.Revit.DB.XYZ(0, 0, 0);
            // Adding origin - pt to every vertex moves the test point to the origin, so quadrants
            // are judged around it.
            var newOrginrV = originV - pt;
            for (var i = 0; i < lst.Count; i++)
            {
                var temp = lst[i];
                temp = temp + newOrginrV;

                newLst.Add(temp);
            }
            // pt1 ends up as the zero vector; its distance to a translated vertex is that vertex's
            // distance from pt.
            var pt1 = pt;
            pt1 = pt1 + newOrginrV;
            //判断出第一个点的象限
            if (Greaterthan_Or_Equal(newLst[0].X, 0))
            {
                if (Greaterthan_Or_Equal(newLst[0].Y, 0)) fistQuadrant = 0;
                else fistQuadrant = 3;
            }
            else
            {
                if (Greaterthan_Or_Equal(newLst[0].Y, 0)) fistQuadrant = 1;
                else fistQuadrant = 2;
            }

            //遍历点
            for (var i = 1; i < newLst.Count; i++)
            {
                Autodesk.Revit.DB.XYZ start1 = newLst[i - 1];
                Autodesk.Revit.DB.XYZ end1 = newLst[i];
                // A vertex within 0.0001 of the point counts as on the boundary.
                if (IsEqual(pt1.DistanceTo(start1), 0, 0.0001))
                {
                    return 0;
                }
                var edgePt1 = new Autodesk.Revit.DB.XYZ(start1.X, start1.Y, start1.Z);
                var edgePt2 = new Autodesk.Revit.DB.XYZ(end1.X, end1.Y, end1.Z);
                edgePt1 = edgePt1.Normalize();
                edgePt2 = edgePt2.Normalize();
                // Z component of the cross product of the two unit vectors; its sign says whether
                // the edge turns counterclockwise around the origin.
                var result = edgePt2.Y * edgePt1.X - edgePt2.X * edgePt1.Y;
                if (Math.Abs(result) < 0.0001)
                {
                    // The origin is collinear with the edge, and opposite-signed components put it
                    // between the endpoints, so it lies on the edge.
                    if (edgePt1.X * edgePt2.X <= 0.0001 && edgePt1.Y * edgePt2.Y <= 0.0001)
                    {
                        return 0;
                    }
                }
                //遍历判断每个点的象限
                if (Greaterthan_Or_Equal(end1.X, 0))
                {
                    if (Greaterthan_Or_Equal(end1.Y, 0)) bendQuadrant = 0;
                    else bendQuadrant = 3;
                }
                else
                {
                    if (Greaterthan_Or_Equal(end1.Y, 0)) bendQuadrant = 1;
                    else bendQuadrant = 2;
                }
                //进入下一个象限
                if (bendQuadrant == (fistQuadrant + 1) % 4)
                {
                    residual++;
                }
                //跨越两个象限，按方向判断
                else if (bendQuadrant == (fistQuadrant + 2) % 4)
                {
                    // A jump to the opposite quadrant is ambiguous, so the cross product sign
                    // picks +2 or -2.
                    if (result > 0.0) residual += 2; else residual -= 2;
                }
                //回到上一个象限
                else if (bendQuadrant == (fistQuadrant + 3) % 4)
                {
                    residual--;
                }
                fistQuadrant = bendQuadrant;
            }
            // Square (1,1),(-1,1),(-1,-1),(1,-1) around the origin visits quadrants 0,1,2,3,0,
            // giving 4 and returning 1. For pt (5,0) the quadrants are 1,1,2,2,1, giving 0 and
            // returning -1.
            if (residual == 0) return -1; else if (Math.Abs(residual) == 4) return 1; else return 0;
        }
        #endregion
    }
}
