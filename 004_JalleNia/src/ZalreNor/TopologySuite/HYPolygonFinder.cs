/*
 * Turns a set of point-list curves into closed polygons, or into one enclosing polygon. Each curve
 * is converted to an NTS LineString, the lines are passed to a PolygonFinder, and the polygons it
 * returns are converted back into HYPolygons. A new PolygonFinder is created at the start of each
 * call and kept in a field while the call runs. TryGetPolygons skips curves that fail to convert,
 * while TryGetConvexHullPolygon fails on the first such curve.
 */
using ZalreNor.Geometry;
using NetTopologySuite.Geometries;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using TopologyConvertTools;
using RegionSearch;
using TopologyResultConvertTools;

namespace ZalreNor.TopologySuite
{
    /// <summary>
    /// 多个线要素制作多个闭合的面要素
    /// </summary>
    public class HYPolygonFinder
    {
        /// <summary>
        /// 几何要素节点分割器
        /// </summary>
        private PolygonFinder geometryNode = null;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public HYPolygonFinder()
        { 
        }

        /// <summary>
        /// 对于线的编辑来说，最好有复用性的方式，创建出来后，不应该打散
        /// 也不应该修补间断，如过修改了线的过程，那么应该走对多边形的编辑，而不是将线在考虑
        /// </summary>
        /// <param name="lstInputCurves">输入的用来分割的线要素集合</param>
        /// <param name="lstFindedPolygons">查找到的要素</param>
        /// <param name="lstCreatedPolygons">添加上间断连接线之后创建的多边形要素集合</param>
        /// <param name="ifSplitInput">是否对输入的线要素集合进行打散</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryGetPolygons(List<HYMulPointXYZ> lstInputCurves, out List<HYPolygon> lstFindedPolygons, out List<HYPolygon> lstCreatedPolygons, bool ifSplitInput = false)
        {
            // Both out lists are created before any check, so callers get empty lists, never null,
            // even when false is returned.
            lstFindedPolygons = new List<HYPolygon>();
            lstCreatedPolygons = new List<HYPolygon>();


            if (lstInputCurves == null)
            {
                return false;
            }

            geometryNode = new PolygonFinder();

            List<LineString> lstLineStrings = new List<LineString>();
            LineString lineString = null;
            TopologyConvertHelper curveConvert = TopologyConvertHelper.GetInstance();
            //先将输入的线转换为LineString
            foreach (HYMulPointXYZ onepolyline in lstInputCurves)
            {
                // Curves are converted without ring closing, so an open curve stays a LineString
                // and a closed one becomes a LinearRing.
                if (!curveConvert.TryUseHYPointToLineString(onepolyline, out lineString, false))
                {
                    // A null curve, a curve with a null point or one with fewer than two points is
                    // dropped, and the rest still go on.
                    continue;
                }
                if (null == lineString)
                {
                    continue;
                }
                lstLineStrings.Add(lineString);
            }

            List<Polygon> lstNeedResultPolygons = null;
            List<Polygon> lstCreatedPolygonss = null;
            //分离出线和面
            if (!geometryNode.TryFindPolygons(lstLineStrings, out lstNeedResultPolygons, out lstCreatedPolygonss, ifSplitInput))
            {
                return false;
            }
            // The field is released only on this path; the early return above leaves it set.
            geometryNode = null;
            // Found polygons and created polygons go into separate lists. If the first conversion
            // fails, the second is not attempted, and false is returned with whatever was already
            // added.
            if (!TryConvertPolygons(lstNeedResultPolygons, ref lstFindedPolygons)
                || !TryConvertPolygons(lstCreatedPolygonss, ref lstCreatedPolygons))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 通过线集合查找出最小面
        /// 而不是保持形状不变的最大面
        /// </summary>
        /// <param name="lstInputCurves">输入的用来分割的线要素集合</param>
        /// <param name="findPolygon">查找到的要素</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryGetConvexHullPolygon(List<HYMulPointXYZ> lstInputCurves, out HYPolygon findPolygon)
        {
            findPolygon = null;
            geometryNode = new PolygonFinder();

            List<LineString> lstLineStrings = new List<LineString>();
            LineString lineString = null;
            TopologyConvertHelper curveConvert = TopologyConvertHelper.GetInstance();
            //先将输入的线转换为LineString
            foreach (HYMulPointXYZ onepolyline in lstInputCurves)
            {
                if (!curveConvert.TryUseHYPointToLineString(onepolyline, out lineString, false))
                {
                    return false;
                }
                if (null == lineString)
                {
                    continue;
                }
                lstLineStrings.Add(lineString);
            }

            Polygon polygon = null;
            //找到最小面
            if (!geometryNode.TryGetConvexHull(lstLineStrings, out polygon))
            {
                return false;
            }

            List<HYPolygon> lstCreatedPolygons = null;
            List<Polygon> lstConvexHulls = new List<Polygon>() {polygon};
            // The list starts as null and TryConvertPolygons creates it; the count check guards
            // the [0] access below.
            if (!TryConvertPolygons(lstConvexHulls, ref lstCreatedPolygons) || lstCreatedPolygons.Count < 1)
            {
                return false;
            }
            findPolygon = lstCreatedPolygons[0];
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool TryConvertPolygons(List<Polygon> inputPolygons, ref List<HYPolygon> creatPolygons)
        {
            HYPolygon polygon = null;
            // A null list is created; otherwise results are appended to what the list already
            // holds.
            if (creatPolygons == null)
            {
                creatPolygons = new List<HYPolygon>();
            }
            foreach (Polygon onePolygonResult in inputPolygons)
            {
                // A null entry or a failed conversion stops the loop and returns false, and the
                // earlier results stay in the list.
                if (!TopologyResultConvertHelper.TryUsePolygonToHYPolygon(onePolygonResult, out polygon))
                {
                    return false;
                }

                if (polygon != null)
                {
                    creatPolygons.Add(polygon);
                }
            }
            return true;
        }
    }
}
