/*
 * Converts between HY point polygons and Revit curve loops. Revit to HY: each curve of a loop
 * contributes its start point, or every tessellation point for an arc, and only the loop's last
 * curve adds its end point. Points are flattened to Z 0, and TryGetHYPolygon caches the result on
 * the bean. HY to Revit: points are lifted to one Z and consecutive pairs become lines, but runs
 * of short segments on a reference arc are gathered into an EnhanceArc and emitted as one arc.
 * Segments too short for a Revit line merge into the previous collinear line or lose their end
 * point.
 */
using Autodesk.Revit.DB;
using ZalreNor.Geometry;
using VelbeNex.RevitTopologySuite;
using JalleNia.CloudFamily.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace VelbeNex.RuntimeData
{
    /// <summary>
    /// Converts between FENVEVEX point polygons and Revit curve loops. The Revit-to-FENVEVEX
    /// direction flattens points to Z 0 by default, while the FENVEVEX-to-Revit direction places
    /// every point at one given Z.
    /// </summary>
    internal static class RevitPolygonBuilder
    {
        /// <summary>
        /// 通过世界坐标HYPolygon闭合(尾部无尖角,图形外沿按顺时针,外沿和内沿按照特定顺序排列）获取Revit多边形
        /// group:HYRuntimeData
        /// </summary>
        /// <param name="inputPoints">2维的HY闭合polygon</param>
        /// <param name="inputZ">点的Z坐标</param>
        /// <param name="creatRevitPolygonDataBean">输出的Revit多边形实体</param>
        /// <param name="useArcs">可参考的阔线弧</param>
        /// <returns>1.成功返回true,否则返回false. 2.输出null,外环未闭合或不完整</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool TryGetRevitPolygon(HYPolygon inputPoints, double inputZ, out RevitPolygonDataBean creatRevitPolygonDataBean, List<Arc> useArcs = null)
        {
            // creatRevitPolygonDataBean stays null on every false return and also when the shell
            // yields no curves.
            creatRevitPolygonDataBean = null;

            List<Curve> list_Boundary = null;
            List<List<Curve>> list_Holes = null;

            List<Curve> temp_list = null;

            // The shell is converted first; if it fails, no hole is attempted.
            if (!TryGetCurves(inputPoints.ShellPoints,inputZ,out list_Boundary, useArcs)) { return false; }

            // list_Holes stays null, not empty, when the polygon has no holes, and the bean
            // receives it as is.
            if (inputPoints.LstHolPoints != null && inputPoints.LstHolPoints.Count != 0)
            {
                list_Holes = new List<List<Curve>>();

                foreach (var item in inputPoints.LstHolPoints)
                {
                    temp_list = null;

                    // One failed hole fails the whole conversion, so no partial polygon is
                    // returned.
                    if (!TryGetCurves(item, inputZ, out temp_list, useArcs))
                    {
                        return false;
                    }

                    if (temp_list != null)
                    {
                        list_Holes.Add(temp_list);
                    }
                }
            }
            
            // A shell whose segments were all absorbed or dropped gives zero curves; the method
            // then still returns true but outputs null.
            if(list_Boundary.Count > 0)
            {
                creatRevitPolygonDataBean = new RevitPolygonDataBean(list_Boundary , list_Holes);
            }

            return true;
        }
        /// <summary>
        /// 通过世界坐标HYMulPointXYZ获取Curve列表
        /// group:HYRuntimeData
        /// </summary>
        /// <param name="inputPoints">支持首尾结尾断开的HY闭合polygon</param>
        /// <param name="inputZ">点的Z坐标</param>
        /// <param name="creatCurves">输出Curve列表</param>
        /// <param name="useArcs">可参考的阔线弧</param>
        /// <param name="ifSmoothLine">转换时，是否用线弧替换直线</param>
        /// <returns>1.成功返回true,否则返回false. 2.输出null,点数量不足或所有点过于接近</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool TryGetCurves(HYMulPointXYZ inputPoints, double inputZ, out List<Curve> creatCurves, List<Arc> useArcs = null, bool ifSmoothLine = false)
        {
            creatCurves = null;
            // A null sequence fails; creatCurves is allocated only after this check.
            if (inputPoints == null) { return false; }

            List<XYZ> points_list = new List<XYZ>();
            creatCurves = new List<Curve>();

            Curve tempCurve = null;

            EnhanceArc data_use_arc = null;

            XYZ startPointTemp = null;
            XYZ endPointTemp = null;

            // ToRevitPoint throws on a null point, and that exception is turned into a false
            // return here.
            try
            {
                foreach (var item in inputPoints)
                {
                    points_list.Add(ToRevitPoint(item, inputZ));
                }
            }
            catch (Exception)
            {
                return false;
            }

            // At least two points are needed to form one segment.
            if (points_list.Count < 2) { return false; }

            try
            {
                // Caches the mean tessellation step of each reference arc for this call, so each
                // arc is tessellated once however many segments are tested against it.
                Dictionary<Arc, double> keyValuePairs = new Dictionary<Arc, double>();

                // The bound is re-read on each pass because MergeCollinearSegment can remove
                // points, and both helpers can step a back. With ifSmoothLine false there are
                // Count - 1 segments and none from the last point back to the first. A shell that
                // repeats its first point at the end, as TryGetLoopMulPoint produces, is still
                // closed. With true the closing segment is added, and that is the only way the
                // else branch below is reached.
                for (int a = 0; a < GetSegmentCount(ifSmoothLine, points_list); a++)
                {
                    tempCurve = null;

                    if (a != points_list.Count - 1)
                    {
                        startPointTemp = points_list[a];
                        endPointTemp = points_list[a + 1];
                    }
                    else
                    {
                        startPointTemp = points_list[a];
                        endPointTemp = points_list[0];
                    }

                    // May set tempCurve, open or close the pending arc, remove a point from
                    // points_list, or move a back one step so a segment is processed again.
                    MakeSegmentCurve(useArcs, ref tempCurve, ref data_use_arc, startPointTemp, endPointTemp, ref a, ref creatCurves, ref points_list, ref keyValuePairs);

                    // tempCurve is null when the segment was absorbed into the pending arc or
                    // dropped as too short.
                    if (null != tempCurve)
                    {
                        creatCurves.Add(tempCurve);
                    }
                }

                // An arc still open after the last segment has not been emitted yet, so it is
                // built here. An exception from CreateArc is caught below and fails the whole
                // call, unlike in MakeSegmentCurve, where it only drops the arc.
                if (data_use_arc != null)
                {
                    tempCurve = data_use_arc.CreateArc();
                    if (null != tempCurve )
                    {
                        creatCurves.Add(tempCurve);
                    }
                }

                return true;
            }
            catch (Exception )
            {
                return false;
            }
        }

        /// <summary>
        /// HY点转换为指定高度的Revit点
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static XYZ ToRevitPoint(HYPointXYZ inputPoint, double inputZ)
        {
            // Throws instead of returning null so that TryGetCurves catches it and fails the whole
            // conversion.
            if (inputPoint == null)
            {
                throw new ArgumentNullException();
            }

            return new XYZ(inputPoint.X, inputPoint.Y, inputZ);
        }

        /// <summary>
        /// 处理一段线段：尝试并入参考弧，否则生成直线
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void MakeSegmentCurve(List<Arc> useArcs, ref Curve creatCurve, ref EnhanceArc nowArc, XYZ startPoint, XYZ endPoint, ref int index, ref List<Curve> nowCurves, ref List<XYZ> nowPoints, ref Dictionary<Arc, double> arcStepLengths)
        {
            // No arc is pending, so the segment either starts a new arc or becomes a line.
            if (nowArc == null)
            {
                if (useArcs != null)
                {
                    // The loop does not stop at the first match, so when several reference arcs
                    // fit, the last one in the list is used.
                    foreach (Arc oneArc in useArcs)
                    {
                        // A segment fits an arc only when both ends lie on it and it is shorter
                        // than twice that arc's mean tessellation step, so a long chord between
                        // two arc points stays a straight line.
                        if (CommonHelp.IfPointOnCurve(oneArc, startPoint, true)
                            && CommonHelp.IfPointOnCurve(oneArc, endPoint, true)
                            && IfSegmentFitArc(oneArc, startPoint, endPoint, ref arcStepLengths, 2d))
                        {
                            nowArc = new EnhanceArc(oneArc);
                            nowArc.AppendPoint(startPoint);
                            nowArc.AppendPoint(endPoint);
                        }
                    }
                }

                if (nowArc == null)
                {
                    // TryCreateLine returns null when Revit rejects the segment, for example when
                    // its ends are closer than Revit's shortest allowed curve.
                    creatCurve = TryCreateLine(startPoint, endPoint);
                    if (null == creatCurve)
                    {
                        MergeCollinearSegment(startPoint, endPoint, ref creatCurve, ref index, ref nowCurves, ref nowPoints);
                    }
                }
            }
            else
            {
                // Only endPoint is tested because startPoint is the previous segment's end and is
                // already appended to the arc.
                if (nowArc.IfPointOnArc(endPoint))
                {
                    nowArc.AppendPoint(endPoint);
                }
                else
                {
                    // A failed arc is dropped, so the points it had gathered produce no curve.
                    try
                    {
                        creatCurve = nowArc.CreateArc();
                    }
                    catch (Exception)
                    {
                        creatCurve = null;
                    }

                    // Closes the arc and steps index back one, so after the loop's increment the
                    // same segment is handled again with no pending arc. Example: an arc gathers
                    // p0 to p3 and p4 is off the arc at index 3. The arc p0–p3 is emitted, index
                    // becomes 2, and the next pass treats p3–p4 as a fresh segment.
                    nowArc = null;
                    index = index - 1;
                }
            }
        }

        /// <summary>
        /// 获取需要处理的线段数量
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetSegmentCount(bool ifSmoothLine, List<XYZ> inputPoints)
        {
            // With 4 points, true gives 4 segments including p3 to p0, and false gives 3.
            return ifSmoothLine ? inputPoints.Count : inputPoints.Count - 1;
        }

        /// <summary>
        /// 尝试创建直线，失败返回null
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Curve TryCreateLine(XYZ startPoint, XYZ endPoint)
        {
            Curve creatLine;
            try
            {
                // Line.CreateBound throws for coincident or too close points; that is mapped to
                // null.
                creatLine = Line.CreateBound(startPoint, endPoint);
            }
            catch (Exception)
            {
                creatLine = null;
            }
            return creatLine;
        }

        /// <summary>
        /// 线段长度是否小于参考弧离散步长的指定倍数
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IfSegmentFitArc(Arc inputArc, XYZ startPoint, XYZ endPoint, ref Dictionary<Arc, double> arcStepLengths, double useTimes = 2d)
        {
            // The step length is the mean chord length of Revit's tessellation of the arc.
            double segmentLength = startPoint.DistanceTo(endPoint);
            double stepLength = 0d;

            // Computed on first use and stored in the caller's dictionary, keyed by the arc
            // instance.
            if (!arcStepLengths.TryGetValue(inputArc, out stepLength))
            {
                List<XYZ> tessellatePoints = inputArc.Tessellate().ToList();
                double sumLength = 0d;
                for (int i = 0; i < tessellatePoints.Count - 1; i++)
                {
                    sumLength += tessellatePoints[i].DistanceTo(tessellatePoints[i + 1]);
                }
                // Example: 5 tessellation points with chords of 0.5 give (4 × 0.5) / 4 = 0.5, so
                // with useTimes 2 a segment fits only if it is shorter than 1.0.
                sumLength /= tessellatePoints.Count - 1;
                arcStepLengths.Add(inputArc, sumLength);
                stepLength = sumLength;
            }

            return segmentLength < useTimes * stepLength;
        }

        /// <summary>
        /// 线段过短时，与上一条同向直线合并，否则移除多余点
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void MergeCollinearSegment(XYZ startPoint, XYZ endPoint, ref Curve creatCurve, ref int index, ref List<Curve> nowCurves, ref List<XYZ> nowPoints)
        {
            // Direction of the short segment, compared with the previous curve's direction.
            XYZ useDirection = (endPoint - startPoint).Normalize();
            Curve lastCurve = null;

            if (nowCurves.Count > 0)
            {
                lastCurve = nowCurves[nowCurves.Count - 1];
            }

            // If the previous curve is a line pointing the same way within
            // CommonHelp.GetPrecision(4), the short segment is folded into it by rebuilding one
            // line from that line's start to endPoint.
            if (null != lastCurve && lastCurve is Line && (lastCurve as Line).Direction.IsAlmostEqualTo(useDirection, CommonHelp.GetPrecision(4)))
            {
                XYZ lastStartPoint = lastCurve.GetEndPoint(0);
                creatCurve = TryCreateLine(lastStartPoint, endPoint);
                if (null != creatCurve)
                {
                    // The old line is removed only once the longer line exists; if rebuilding
                    // fails, creatCurve is null and the short segment is simply dropped.
                    nowCurves.RemoveAt(nowCurves.Count - 1);
                }
            }
            else
            {
                creatCurve = null;
                // Otherwise endPoint is removed from the points and index is stepped back, so the
                // next pass joins startPoint to the following point. Example: with p1 almost on
                // p0, at index 0 p1 is removed, index becomes -1, and the next pass builds p0–p2.
                // On the closing segment, where endPoint is the first point, nothing is removed
                // and the segment is dropped.
                if (index < nowPoints.Count - 1)
                {
                    nowPoints.RemoveAt(index + 1);
                    index = index - 1;
                }
            }
        }

        /// <summary>
        /// Revit多边形转换为HY多边形，结果缓存在多边形实体中
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool TryGetHYPolygon(RevitPolygonDataBean inputBean, out HYPolygon creatPolygon, int usePrecision = 3)
        {
            creatPolygon = null;
            // A null bean fails without touching any cache.
            if (inputBean == null) { return false; }

            // When TopologyPolygon already holds a polygon it is returned as is, so usePrecision has
            // no effect on a later call for the same bean.
            if (inputBean.TopologyPolygon != null)
            {
                creatPolygon = inputBean.TopologyPolygon;
                return true;
            }

            HYMulPointXYZ shellPoints = null;
            List<HYMulPointXYZ> list_HolePoints = null;
            HYMulPointXYZ temp_points = null;

            // A failure of the shell or of any hole returns false before the cache is set, so a
            // later call retries the conversion.
            if (!TryGetLoopMulPoint(inputBean.LstRevitCurve, out shellPoints, true, true, usePrecision)) { return false; }

            if (inputBean.LstlstHolesCurves != null && inputBean.LstlstHolesCurves.Count != 0)
            {
                list_HolePoints = new List<HYMulPointXYZ>();
                foreach (var item in inputBean.LstlstHolesCurves)
                {
                    if (!TryGetLoopMulPoint(item, out temp_points, true, true, usePrecision))
                    {
                        return false;
                    }
                    list_HolePoints.Add(temp_points);
                }
            }

            creatPolygon = new HYPolygon(shellPoints, list_HolePoints);
            // Caching here makes later calls for this bean return this same polygon object.
            inputBean.TopologyPolygon = creatPolygon;
            return true;
        }

        /// <summary>
        /// 单条曲线转换为HYMulPointXYZ
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool TryGetCurveMulPoint(Curve inputCurve, out HYMulPointXYZ creatPoints, bool ifToZ0 = true, int usePrecision = 3)
        {
            creatPoints = null;
            if (null == inputCurve) { return false; }

            List<HYPointXYZ> list_points = new List<HYPointXYZ>();
            // Unlike loop conversion, a single curve always adds its end point, so a line gives
            // two points.
            if (!TryGetCurvePoints(inputCurve, out list_points, true, ifToZ0, usePrecision)) { return false; }

            try
            {
                // A failure of the HYMulPointXYZ constructor becomes a false return with null
                // output.
                creatPoints = new HYMulPointXYZ(list_points);
            }
            catch (Exception)
            {
                creatPoints = null;
                return false;
            }

            return true;
        }

        /// <summary>
        /// 曲线环转换为HYMulPointXYZ
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool TryGetLoopMulPoint(List<Curve> inputCurves, out HYMulPointXYZ creatPoints, bool ifOnlyLastEnd = true, bool ifToZ0 = true, int usePrecision = 3)
        {
            creatPoints = null;
            if (inputCurves == null || inputCurves.Count == 0) { return false; }

            List<HYPointXYZ> list_points = new List<HYPointXYZ>();
            List<HYPointXYZ> temp_points = new List<HYPointXYZ>();
            bool ifAddEnd = false;

            for (int i = 0; i < inputCurves.Count; i++)
            {
                // Consecutive curves are expected to share end points, so only the last curve adds
                // its end unless ifOnlyLastEnd is false. Example: lines A→B, B→C and C→A give A,
                // B, C, A, closing the loop by repeating A.
                ifAddEnd = i == inputCurves.Count - 1 || !ifOnlyLastEnd;
                if (!TryGetCurvePoints(inputCurves[i], out temp_points, ifAddEnd, ifToZ0, usePrecision))
                {
                    return false;
                }
                list_points.AddRange(temp_points);
            }

            creatPoints = new HYMulPointXYZ(list_points);
            return true;
        }

        /// <summary>
        /// 获取曲线的离散点，弧线使用细分点
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool TryGetCurvePoints(Curve inputCurve, out List<HYPointXYZ> creatPoints, bool ifAddEnd = false, bool ifToZ0 = true, int usePrecision = 3)
        {
            creatPoints = null;
            // Unbound curves fail because they have no end points to take.
            if (null == inputCurve || !inputCurve.IsBound) { return false; }

            creatPoints = new List<HYPointXYZ>();
            try
            {
                if (inputCurve is Arc)
                {
                    // An arc contributes every tessellation point, which in Revit includes both
                    // its ends. Other curve types contribute only their start point, so their
                    // interior shape is not followed.
                    for (int i = 0; i < inputCurve.Tessellate().Count; i++)
                    {
                        creatPoints.Add(ToHYPoint(inputCurve.Tessellate()[i], ifToZ0, usePrecision));
                    }
                }
                else
                {
                    creatPoints.Add(ToHYPoint(inputCurve.GetEndPoint(0), ifToZ0, usePrecision));
                }

                if (ifAddEnd)
                {
                    // For an arc, the end added is its last tessellation point.
                    if (inputCurve is Arc)
                    {
                        creatPoints.Add(ToHYPoint(inputCurve.Tessellate()[inputCurve.Tessellate().Count - 1], ifToZ0, usePrecision));
                    }
                    else
                    {
                        creatPoints.Add(ToHYPoint(inputCurve.GetEndPoint(1), ifToZ0, usePrecision));
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Revit点转换为HY点
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static HYPointXYZ ToHYPoint(XYZ inputPoint, bool ifToZ0 = true, int usePrecision = 3)
        {
            if (inputPoint == null)
            {
                throw new ArgumentNullException();
            }

            // With ifToZ0 the Z value is replaced by 0, so curves at different heights map to the
            // same plan points.
            if (ifToZ0)
            {
                return new HYPointXYZ(inputPoint.X, inputPoint.Y, 0d, false, usePrecision);
            }

            return new HYPointXYZ(inputPoint.X, inputPoint.Y, inputPoint.Z, false, usePrecision);
        }
    }
}
