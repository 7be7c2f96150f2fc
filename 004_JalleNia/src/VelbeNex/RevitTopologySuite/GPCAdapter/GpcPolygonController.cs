/*
 * Converts between Revit curve loops and GPC polygons, flattening to the XY plane. In one
 * direction, Revit curves are tessellated into XPoint2D contours and added to a Polygon as shell
 * or hole. In the other, a polygon's contour points are flattened into one sequence, split by
 * SolveHole into groups at repeated points, cut into rings wherever a point recurs, thinned by
 * SimplifyArea, and rebuilt as closed loops of bound Lines at z = 0. All methods are static and
 * share no state; results nest as group, then ring, then curve.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using Autodesk.Revit.DB;
using Gpc;

namespace VelbeNex.RevitTopologySuite.GPCAdapter
{
    public class GpcPolygonController
    {
        /// <summary>
        /// 将多边形转换为Revit的环-边曲线集合
        /// </summary>
        /// <param name="intPolygon"></param>
        /// <returns></returns>
        public static List<List<List<Autodesk.Revit.DB.Curve>>> PolygonToArarCurve(IPolygon intPolygon)
        {
            // Both contour kinds are read back as GraphicsPath vertices; external and internal
            // points are later joined into one array, external first.
            GraphicsPath GP1 = intPolygon.ToGraphicsPath(ContourType.External, GraphicsPathType.Alternate);
            GraphicsPath GP2 = intPolygon.ToGraphicsPath(ContourType.Internal, GraphicsPathType.Alternate);
            PointF[] pts1 = null;
            bool p1_ok = true;
            // Reading PathPoints may throw; a failure only marks that contour set as absent, so
            // the other set can still be used.
            try
            {
                pts1 = GP1.PathPoints;
            }
            catch
            {
                p1_ok = false;
            }
            PointF[] pts2 = null;
            bool p2_ok = true;
            try
            {
                pts2 = GP2.PathPoints;
            }
            catch
            {
                p2_ok = false;
            }
            // Example: 4 external and 3 internal points give an array of 7, with internal points
            // at indices 4 to 6.
            int iArrSize = 0;
            if (p1_ok)
            {
                iArrSize += pts1.Count();
            }
            if (p2_ok)
            {
                iArrSize += pts2.Count();
            }
            PointF[] ptsShow;
            ptsShow = new PointF[iArrSize];
            if (p1_ok)
            {
                for (int i = 0; i < pts1.Count(); i++)
                {
                    ptsShow[i] = new PointF(pts1[i].X, pts1[i].Y);
                }
            }
            if (p2_ok)
            {
                // Internal points start after the external ones, or at 0 when the external set
                // could not be read.
                int iOffset = p1_ok ? pts1.Count() : 0;
                for (int i = iOffset; i < iArrSize; i++)
                {
                    ptsShow[i] = new PointF(pts2[i - iOffset].X, pts2[i - iOffset].Y);
                }
            }
            // Without readable external points the result is null, even if internal points were
            // read.
            List<List<List<Autodesk.Revit.DB.Curve>>> envCreases = null;
            if (p1_ok)
            {
                envCreases = PolygonPointsToRevitEnvCurves(ptsShow);
            }
            return envCreases;
        }

        /// <summary>
        /// 构造以线轮廓为边界的多边形
        /// </summary>
        /// <param name="lstInputShellCurves"></param>
        /// <param name="lstlstHolCurves"></param>
        /// <returns></returns>
        public static Polygon ConstructPolygon(List<Autodesk.Revit.DB.Curve> lstInputShellCurves, List<List<Autodesk.Revit.DB.Curve>> lstlstHolCurves = null)
        {
            Polygon intPolygon = null;
            intPolygon = new Polygon();
            try
            {
                List<XPoint2D> pnts = new List<XPoint2D>();
                // A null shell returns null, while a null hole list just means the polygon has no
                // holes.
                if (lstInputShellCurves == null)
                {
                    return null;
                }

                // Contours with fewer than three points are skipped without error, so the shell
                // can be absent while holes are still added.
                pnts = _revitCurvesToPoints(lstInputShellCurves);
                if (pnts.Count > 2)
                {
                    intPolygon.AddContour(pnts.ToArray(), false); // 外轮廓
                }
                if (lstlstHolCurves != null)
                {
                    foreach (List<Autodesk.Revit.DB.Curve> lstHolCurves in lstlstHolCurves)
                    {
                        pnts = _revitCurvesToPoints(lstHolCurves);
                        if (pnts.Count > 2)
                        {
                            intPolygon.AddContour(pnts.ToArray(), true); // 内轮廓
                        }
                    }
                }

                return intPolygon;
            }
            catch (Exception)
            {
                // Any exception returns the polygon with whatever contours were added before it,
                // so callers cannot tell a partial result from a full one.
                return intPolygon;
            }
        }



        /// <summary>
        /// 压缩点集
        /// </summary>
        /// <param name="pts"></param>
        /// <returns></returns>
        public static List<XYZ> CompressPoints(List<XPoint2D> pts)
        {
            // Each point is compared with the last kept point rather than the previous input
            // point, so a run of near-identical points collapses to its first one. Example: (0,0),
            // (0,0), (1,0) gives (0,0), (1,0). With fewer than two input points the result is
            // empty, not a single point.
            List<XYZ> lstPts = new List<XYZ>();
            if (pts.Count > 1)
            {
                lstPts.Add(new XYZ(pts[0].X, pts[0].Y, 0));
                for (int i = 1; i < pts.Count; i++)
                {
                    XYZ preXYZ = lstPts[lstPts.Count - 1];
                    XYZ testPnt = new XYZ(pts[i].X, pts[i].Y, 0);
                    if (testPnt.DistanceTo(preXYZ) < 0.0000000001)
                    {
                        continue;
                    }
                    else
                    {
                        lstPts.Add(testPnt);
                    }
                }
            }

            return lstPts;
        }

        /// <summary>
        /// 将多边形转化为点集
        /// </summary>
        /// <param name="input"></param>
        /// <param name="inputType"></param>
        /// <returns></returns>
        public static List<XPoint2D> GetPolygonPoints(Polygon input, ContourType inputType)
        {
            List<XPoint2D> res = new List<XPoint2D>();
            // Every contour of the requested type is appended to one flat list with no separators,
            // so contour boundaries are lost; an exception keeps the points gathered so far.
            try
            {
                foreach (XPoint2DList val in input.ToXPolygon(inputType))
                {
                    foreach (var pt in val.Vertex)
                    {
                        res.Add(pt);
                    }
                }
            }
            catch (Exception)
            {

            }
            return res;
        }

        /// <summary>
        /// 将点集转化为闭合面积实体边界线
        /// </summary>
        /// <param name="pts"></param>
        /// <returns></returns>
        public static List<List<Autodesk.Revit.DB.Curve>> ConvertPointToAreaCurves(List<XPoint2D> pts)
        {
            if (pts.Count > 1)
            {
                // The closing point is appended to the caller's own list, so the list passed in
                // grows by one.
                pts.Add(pts[0]);
            }
            List<XYZ> arrXYZ = CompressPoints(pts);
            List<XYZ> lstXYZPreUse = new List<XYZ>();
            List<List<XYZ>> arXYZs = new List<List<XYZ>>();
            for (int i = 0; i < arrXYZ.Count; i++)
            {
                // A ring is emitted only at the final point, and only if that point matches one
                // already collected, normally the appended copy of the first point. Earlier
                // repeats are simply kept, so at most one ring comes out.
                if (IsPointContain(lstXYZPreUse, arrXYZ[i]) && i == arrXYZ.Count - 1)
                {
                    List<XYZ> tempLst = SimplifyArea(lstXYZPreUse);
                    if (tempLst.Count > 2)
                    {
                        arXYZs.Add(tempLst);
                    }
                    lstXYZPreUse = new List<XYZ>();
                }
                else
                {
                    lstXYZPreUse.Add(arrXYZ[i]);
                }
            }
            List<List<Autodesk.Revit.DB.Curve>> lstAreaCurves = new List<List<Autodesk.Revit.DB.Curve>>();
            foreach (var setPoints in arXYZs)
            {
                List<Autodesk.Revit.DB.Curve> tempLineArr = new List<Autodesk.Revit.DB.Curve>();
                // The modulo makes the last segment run from the final point back to the first,
                // closing the loop.
                for (int j = 0; j < (setPoints.Count); j++)
                {
                    int temp = (j + 1) % setPoints.Count;
                    XYZ SP = new XYZ(setPoints[j].X, setPoints[j].Y, 0);
                    XYZ EP = new XYZ(setPoints[temp].X, setPoints[temp].Y, 0);
                    Autodesk.Revit.DB.Curve myLine = Autodesk.Revit.DB.Line.CreateBound(SP, EP);
                    tempLineArr.Add(myLine);
                }
                lstAreaCurves.Add(tempLineArr);
            }
            return lstAreaCurves;
        }

        /// <summary>
        /// 将多边形点集之间生产闭合的面积实体边界线
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        private static List<List<List<Autodesk.Revit.DB.Curve>>> PolygonPointsToRevitEnvCurves(PointF[] a)
        {
            // 将绘制的点集合转为Revit的PolyLine对象数组
            List<XYZ> arrXYZ = TkPoint2RevitPoint(a);
            // 将绘制的点集按照Hole分开
            List<List<XYZ>> arXYZs = SolveHole(arrXYZ);
            List<List<List<XYZ>>> lstCreasesBattalion = new List<List<List<XYZ>>>();
            foreach (var v1 in arXYZs)
            {
                List<XYZ> lstXYZPreUse = new List<XYZ>();
                List<List<XYZ>> lowCreasesBatallion = new List<List<XYZ>>();
                // Points accumulate until one recurs; the accumulated run becomes a ring, and the
                // recurring point itself is not carried into the next ring.
                foreach (var v2 in v1)
                {
                    if (IsPointContain(lstXYZPreUse, v2))
                    {
                        var vtemp = SimplifyArea(lstXYZPreUse);
                        // Rings with fewer than three points after simplification are dropped, as
                        // are trailing points that never close a ring.
                        if (vtemp.Count > 2)
                        {
                            lowCreasesBatallion.Add(vtemp);
                        }
                        lstXYZPreUse = new List<XYZ>();
                    }
                    else
                    {
                        lstXYZPreUse.Add(v2);
                    }
                }
                lstCreasesBattalion.Add(lowCreasesBatallion);
            }
            // 将Revit的PolyLine对象数组转变为曲线数组
            List<List<List<Autodesk.Revit.DB.Curve>>> envCreases = new List<List<List<Autodesk.Revit.DB.Curve>>>();
            // Each ring becomes a closed loop of Lines, with its last segment returning to the
            // first point.
            foreach (var creasesBatallin in lstCreasesBattalion)
            {
                List<List<Autodesk.Revit.DB.Curve>> crasesBattalion = new List<List<Autodesk.Revit.DB.Curve>>();
                foreach (var creases in creasesBatallin)
                {
                    List<Autodesk.Revit.DB.Curve> tempLineArr = new List<Autodesk.Revit.DB.Curve>();
                    for (int j = 0; j < (creases.Count); j++)
                    {
                        int temp = (j + 1) % creases.Count;
                        XYZ SP = new XYZ(creases[j].X, creases[j].Y, 0);
                        XYZ EP = new XYZ(creases[temp].X, creases[temp].Y, 0);
                        Autodesk.Revit.DB.Curve myLine = Autodesk.Revit.DB.Line.CreateBound(SP, EP);
                        tempLineArr.Add(myLine);
                    }
                    crasesBattalion.Add(tempLineArr);
                }
                envCreases.Add(crasesBattalion);
            }
            return envCreases;
        }

        /// <summary>
        /// 将System.Drawing.PointF类型数组转化为Autodesk.Revit.DB.XYZ类型数组
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        private static List<XYZ> TkPoint2RevitPoint(PointF[] a)
        {
            List<XYZ> arrXYZ = new List<XYZ>();
            // Same thinning as CompressPoints, applied to GDI+ points: near-identical neighbours
            // are dropped, and input of fewer than two points yields an empty list.
            if (a.Length > 1)
            {
                arrXYZ.Add(new XYZ(a[0].X, a[0].Y, 0));
                for (int i = 1; i < a.Length; i++)
                {
                    XYZ preXYZ = arrXYZ[arrXYZ.Count - 1];
                    XYZ testPnt = new XYZ(a[i].X, a[i].Y, 0);
                    if (testPnt.DistanceTo(preXYZ) < 0.0000000001)
                    {
                        continue;
                    }
                    else
                    {
                        arrXYZ.Add(testPnt);
                    }
                }
            }
            return arrXYZ;
        }

        /// <summary>
        /// 获取指定区间内包含的子区间（不重不含）
        /// </summary>
        /// <param name="a">记录被包含子区间的序号</param>
        /// <param name="b">全部区间</param>
        /// <param name="c">指定区间</param>
        /// <returns></returns>
        private static List<IntervalHelper.Interval> GetInnerIntervals(ref List<int> a, List<IntervalHelper.Interval> b, IntervalHelper.Interval c)
        {
            // Indices of every interval strictly inside c are appended to a, which accumulates
            // across calls. Example: c = [0,20] and b = [[2,5],[1,6]]: [2,5] is added first, then
            // [1,6] strictly contains it and replaces it, so d = [[1,6]] and a gets 0 and 1.
            List<IntervalHelper.Interval> d = new List<IntervalHelper.Interval>();

            int cnt = 0;
            for (int i = 0; i < b.Count; i++)
            {
                IntervalHelper.Interval cur = b[i];    // 当前子区间
                // Comparisons are strict, so an interval sharing an endpoint with c, or c itself,
                // is not counted.
                if (cur.Start > c.Start && cur.End < c.End)
                {
                    a.Add(i);

                    bool add_cur = false;
                    if (cnt == 0)
                    {
                        d.Add(b[i]);
                    }
                    else
                    {
                        // 维护d中的不重不含区间
                        for (int j = 0; j < d.Count; j++)
                        {
                            IntervalHelper.Interval tar = d[j];    // 目标子区间

                            // An existing entry nested in cur is overwritten by cur; an entry
                            // containing cur is skipped; any other relation flags cur to be
                            // appended once after the scan.
                            if (tar.Start > cur.Start && tar.End < cur.End)
                            {
                                // tar << cur
                                d[j] = cur;     // cur覆盖tar
                            }
                            else if (tar.Start < cur.Start && tar.End > cur.End)
                            {
                                // tar >> cur
                                continue;
                            }
                            else
                            {
                                add_cur = true;
                            }
                        }

                        if (add_cur)
                        {
                            d.Add(cur);
                        }
                    }

                    ++cnt;
                }
            }

            return d;
        }

        /// <summary>
        /// 将一些点集按照洞分开成若干组
        /// </summary>
        /// <param name="a"></param>
        private static List<List<XYZ>> SolveHole(List<XYZ> a)
        {
            List<List<XYZ>> arXYZs = new List<List<XYZ>>();
            List<int> lstBHole = new List<int>();           //  洞的起始点
            List<int> lstBeBHole = new List<int>();         //  洞的终点
            for (int i = 0; i < a.Count; i++)
            {
                for (int j = 0; j < a.Count; j++)
                {
                    if (i == j)
                    {
                        continue;
                    }
                    else
                    {
                        // For each point only the first other point within 1e-6 is considered, and
                        // the break stops the search there.
                        if (a[i].DistanceTo(a[j]) < 0.000001)
                        {
                            // The pair is recorded only if i is not already an end and j not
                            // already a start. For A, B, C, A this records (0,3) from i = 0, then
                            // skips i = 3 because 3 is already an end.
                            if (lstBeBHole.IndexOf(i) == -1 && lstBHole.IndexOf(j) == -1)
                            {
                                lstBHole.Add(i);
                                lstBeBHole.Add(j);
                            }
                            break;
                        }
                    }
                }   
            }

            List<IntervalHelper.Interval> lstTagCreases = new List<IntervalHelper.Interval>();
            for (int i = 0; i < lstBHole.Count; i++)
            {
                // Each recorded pair becomes an index interval from the first occurrence to its
                // repeat.
                IntervalHelper.Interval vTemp = new IntervalHelper.Interval();
                vTemp.Start = lstBHole[i];
                vTemp.End = lstBeBHole[i];
                lstTagCreases.Add(vTemp);
            }

            List<int> lstUseHole = new List<int>();
            // arXYZs[i] is built from lstTagCreases[i], so indices that GetInnerIntervals records
            // in lstUseHole select windows directly.
            for (int i = 0; i < lstTagCreases.Count; i++)               //  S1.迭代Tag
            {
                List<XYZ> gWindow = new List<XYZ>();
                // The window spans the repeated point at both ends, inclusive.
                for (int j = lstTagCreases[i].Start; j <= lstTagCreases[i].End; j++)
                {
                    gWindow.Add(a[j]);
                }
                List<IntervalHelper.Interval> lstHole = new List<IntervalHelper.Interval>(); //  预处理的洞
                lstHole = GetInnerIntervals(ref lstUseHole, lstTagCreases, lstTagCreases[i]);

                foreach (var creases in lstHole)              //  在Tag下迭代可能包含的洞
                {
                    // Starting at Start + 1 leaves the nested interval's first point in place,
                    // while matches of its later points are removed from the window.
                    for (int j = creases.Start + 1; j <= creases.End; j++)
                    {
                        XYZ temp = a[j];                        //  精简洞
                        for (int l = 0; l < gWindow.Count; l++)
                        {
                            if (gWindow[l].DistanceTo(temp) < 0.000001)
                            {
                                gWindow.RemoveAt(l);
                            }
                        }
                    }
                }
                arXYZs.Add(gWindow);
            }

            List<XYZ> lstExternal = new List<XYZ>();
            List<List<XYZ>> newArXYZ = new List<List<XYZ>>();
            // Windows of intervals nested inside another become separate groups, while all
            // non-nested windows are concatenated into one list appended last. With no repeated
            // points there are no intervals, and the result is a single empty group.
            for (int i = 0; i < arXYZs.Count; i++)
            {
                if (lstUseHole.IndexOf(i) == -1)
                {
                    lstExternal.AddRange(arXYZs[i]);
                }
                else
                {
                    newArXYZ.Add(arXYZs[i]);
                }
            }
            newArXYZ.Add(lstExternal);
            return newArXYZ;
        }

        /// <summary>
        /// 将点集转化为按洞分组的闭合边界线
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        private static List<List<List<Autodesk.Revit.DB.Curve>>> PointsToRevitEnvCurves(List<XPoint2D> a)
        {
            // Same pipeline as PolygonPointsToRevitEnvCurves, but it starts from XPoint2D and
            // thins points with CompressPoints.
            List<XYZ> arrXYZ = CompressPoints(a);
            List<List<XYZ>> arXYZs = SolveHole(arrXYZ);
            List<List<List<XYZ>>> lstCreasesBattalion = new List<List<List<XYZ>>>();
            foreach (var v1 in arXYZs)
            {
                List<XYZ> lstXYZPreUse = new List<XYZ>();
                List<List<XYZ>> lowCreasesBatallion = new List<List<XYZ>>();
                foreach (var v2 in v1)
                {
                    // A recurring point closes the current run into a ring, which is kept only if
                    // it still has at least three points after SimplifyArea.
                    if (IsPointContain(lstXYZPreUse, v2))
                    {
                        var vtemp = SimplifyArea(lstXYZPreUse);
                        if (vtemp.Count > 2)
                        {
                            lowCreasesBatallion.Add(vtemp);
                        }
                        lstXYZPreUse = new List<XYZ>();
                    }
                    else
                    {
                        lstXYZPreUse.Add(v2);
                    }
                }
                lstCreasesBattalion.Add(lowCreasesBatallion);
            }
            //************************以上完成创建边界线的点集********************

            //将Revit的PolyLine对象数组转变为曲线数组
            List<List<List<Autodesk.Revit.DB.Curve>>> envCreases = new List<List<List<Autodesk.Revit.DB.Curve>>>();
            foreach (var creasesBatallin in lstCreasesBattalion)
            {
                List<List<Autodesk.Revit.DB.Curve>> crasesBattalion = new List<List<Autodesk.Revit.DB.Curve>>();
                foreach (var creases in creasesBatallin)
                {
                    List<Autodesk.Revit.DB.Curve> tempLineArr = new List<Autodesk.Revit.DB.Curve>();
                    for (int j = 0; j < (creases.Count); j++)
                    {
                        int temp = (j + 1) % creases.Count;
                        XYZ SP = new XYZ(creases[j].X, creases[j].Y, 0);
                        XYZ EP = new XYZ(creases[temp].X, creases[temp].Y, 0);
                        Autodesk.Revit.DB.Curve myLine = Autodesk.Revit.DB.Line.CreateBound(SP, EP);
                        tempLineArr.Add(myLine);
                    }
                    crasesBattalion.Add(tempLineArr);
                }
                envCreases.Add(crasesBattalion);
            }
            return envCreases;
        }

        /// <summary>
        /// 比较某个数组是否包含指定的点
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        private static bool IsPointContain(List<XYZ> a, XYZ b)
        {
            // Linear scan with a 1e-10 tolerance, much tighter than the 1e-6 that SolveHole uses
            // for matching points.
            foreach (var v in a)
            {
                if (b.IsAlmostEqualTo(v, 0.0000000001)) return true;
            }
            return false;
        }

        /// <summary>
        /// 精简区域，删除多余的点
        /// </summary>
        /// <param name="input"></param>
        private static List<XYZ> SimplifyArea(List<XYZ> input)
        {
            // Inputs of fewer than two points are returned as the same list instance, unchanged.
            if (input.Count < 2) return input;
            List<XYZ> lstSimplifyArea = new List<XYZ>();

            for (int i = 0; i < input.Count; i++)
            {
                // The next index wraps, so the last point is tested against the first.
                int j = (i + 1) % input.Count;
                XYZ t1 = new XYZ(input[i].X, input[i].Y, 0);
                XYZ t2 = new XYZ(input[j].X, input[j].Y, 0);

                //用距离约束，删除较近的点
                if (t1.DistanceTo(t2) < 2.6246719160104988)
                {
                    continue;
                }
                else
                    lstSimplifyArea.Add(t1);
            }

            List<XYZ> newSimplifyArea = new List<XYZ>();
            int n = lstSimplifyArea.Count;
            // A point is removed when its incoming and outgoing directions match within 1e-5, so
            // it sits on a straight run. Example: (0,0), (5,0), (10,0), (10,10), (0,10) loses
            // (5,0). A full reversal keeps the point, because opposite directions differ.
            for (int i = 0; i < n; i++)
            {
                XYZ pre = lstSimplifyArea[i] - lstSimplifyArea[(i - 1 + n) % n];
                XYZ suf = lstSimplifyArea[(i + 1) % n] - lstSimplifyArea[i];

                if (!pre.Normalize().IsAlmostEqualTo(suf.Normalize(), 0.00001))
                    newSimplifyArea.Add(lstSimplifyArea[i]);
            }

            return newSimplifyArea;

        }

        /// <summary>
        /// 将Revit曲线转化为点集
        /// </summary>
        /// <param name="input"></param>
        private static List<XPoint2D> _revitCurvesToPoints(List<Autodesk.Revit.DB.Curve> input)
        {
            List<XPoint2D> pnts = new List<XPoint2D>();
            IList<XYZ> tessP;
            foreach (var v in input)
            {
                tessP = v.Tessellate();
                // Index 0 of each tessellation is skipped, so curves that each start where the
                // previous one ends give every vertex once. For a square of four lines, only the
                // end corners are kept, and the first start returns as the last end.
                for (int i = 1; i < tessP.Count; i++)
                {
                    // Z is discarded; only X and Y reach the polygon.
                    pnts.Add(new XPoint2D(tessP[i].X, tessP[i].Y));
                }
            }
            return pnts;
        }
    }
}
