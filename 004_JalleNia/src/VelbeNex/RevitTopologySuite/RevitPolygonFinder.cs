/*
 * Finds polygons from loose Revit curves. All curves must lie at one common height. Each curve
 * becomes an HYMulPointXYZ sequence through RevitPolygonBuilder.TryGetCurveMulPoint, and the whole
 * set goes to a fresh HYPolygonFinder. That finder returns either found and creatable polygons, or
 * a convex hull. TryCheckToResult then turns each resulting HYPolygon back into a
 * RevitPolygonDataBean at the input height. RevitPolygonRelateOperater converts two beans into
 * HYPolygons, each at its own precision, and asks HYPolygonRelateOperater how they relate
 * topologically.
 */
using Autodesk.Revit.DB;
using ZalreNor.Geometry;
using VelbeNex.RuntimeData;
using ZalreNor.TopologySuite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelbeNex.RevitTopologySuite
{
    /// <summary>
    /// 面寻找类
    /// </summary>
    public class RevitPolygonFinder
    {
        /// <summary>
        /// Replaced with a new finder at the start of each search, so no search results carry over
        /// between calls.
        /// </summary>
        private HYPolygonFinder topologyPolygonFinder = null;

        /// <summary>
        /// 尝试通过指定线做Revit面搜寻与分割老的获取被分割后的新面，usePrecisionDegree指定三维坐标的容差精度最大为6,最小为0，其中0使用整型容差，其余使用三维歼计面单位的long累积类型使用。lstInputCurves中需要具有相同的NowZ值
        /// </summary>
        /// <param name="lstInputCurves"></param>
        /// <param name="lstFindedValue"></param>
        /// <param name="lstCreatedValue"></param>
        /// <param name="ifSplitInput"></param>
        /// <param name="usePrecisionDegree"></param>
        /// <param name="ifUseArcBack"></param>
        /// <returns></returns>
        public bool TryGetPolygon(List<Curve> lstInputCurves, out List<RevitPolygonDataBean> lstFindedValue, out List<RevitPolygonDataBean> lstCreatedValue, bool ifSplitInput = false, int usePrecisionDegree = 3, bool ifUseArcBack = false)
        {
            // Both outputs are created first, so callers get empty lists rather than null on any
            // false return.
            lstFindedValue = new List<RevitPolygonDataBean>();
            lstCreatedValue = new List<RevitPolygonDataBean>();
            if (lstInputCurves == null)
            {
                return false;
            }
            double tempZ = 0;
            // A null list returns false, but curves at different heights throw.
            if (!RevitOperationDataBean.TryGetCurvesHeight(lstInputCurves, out tempZ))
            {
                throw new ArgumentException();
            }
            topologyPolygonFinder = new HYPolygonFinder();
            // Arcs from the input are collected to be passed to the polygon rebuild. Unless
            // ifUseArcBack is set, an empty list is used instead.
            List<Arc> lstExtraData = lstInputCurves.Where(l => (null != l) && (l is Arc)).Select(l => l as Arc).ToList();
            if (!ifUseArcBack)
            {
                lstExtraData = new List<Arc>();//暂时不要返回圆对象，等待时间性能优化处理
            }
            List<HYMulPointXYZ> inputPoints = new List<HYMulPointXYZ>();
            HYMulPointXYZ temphymulp = null;
            foreach (var curve in lstInputCurves)
            {
                // Null entries are skipped. A single curve that cannot be converted to points
                // fails the whole call.
                if (null == curve)
                {//无法识别的曲线，暂时没有加入Prompt
                    continue;
                }
                if (!RevitPolygonBuilder.TryGetCurveMulPoint(curve, out temphymulp, true, usePrecisionDegree))
                {
                    return false;
                }
                inputPoints.Add(temphymulp);//不一定是LineElement,boundary获取的是CurveElement
            }
            List<HYPolygon> creatableresult = null;
            List<HYPolygon> findableresult = null;
            // The finder separates its results into found and creatable polygons. ifSplitInput is
            // passed straight through.
            if (!topologyPolygonFinder.TryGetPolygons(inputPoints, out findableresult, out creatableresult, ifSplitInput))
            {
                return false;
            }
            // If any polygon fails to convert, the call returns false. lstFindedValue may already
            // hold beans added before the failure.
            if (!TryCheckToResult(findableresult, ref lstFindedValue, tempZ, lstExtraData))
            {
                return false;
            }
            if (!TryCheckToResult(creatableresult, ref lstCreatedValue, tempZ, lstExtraData))
            {
                return false;
            }
            // Even when the finder succeeds, the call reports false if both lists came back empty.
            if (lstFindedValue.Count == 0 && lstCreatedValue.Count == 0)
            {
                return false;
            }
            return true;
        }

        public bool TryGetConvexHullPolygon(List<Curve> lstInputCurves, out RevitPolygonDataBean findValue, int usePrecisionDegree = 3)
        {
            findValue = null;
            if (lstInputCurves == null)
            {
                return false;
            }
            double tempZ = 0;
            if (!RevitOperationDataBean.TryGetCurvesHeight(lstInputCurves, out tempZ))
            {
                throw new ArgumentException();
            }
            topologyPolygonFinder = new HYPolygonFinder();
            List<HYMulPointXYZ> inputPoints = new List<HYMulPointXYZ>();
            HYMulPointXYZ temphymulp = null;
            foreach (var curve in lstInputCurves)
            {
                if (null == curve)
                {//无法识别的曲线，暂时没有加入Prompt
                    continue;
                }
                if (!RevitPolygonBuilder.TryGetCurveMulPoint(curve, out temphymulp, true, usePrecisionDegree))
                {
                    return false;
                }
                inputPoints.Add(temphymulp);//不一定是LineElement,boundary获取的是CurveElement
            }
            HYPolygon convexhullpolygon = null;
            if (!topologyPolygonFinder.TryGetConvexHullPolygon(inputPoints, out convexhullpolygon))
            {
                return false;
            }
            List<RevitPolygonDataBean> outputResult = new List<RevitPolygonDataBean>();
            List<HYPolygon> outputResulttemp = new List<HYPolygon>() { convexhullpolygon };
            // Called without arcs. Success also needs at least one bean, because null conversion
            // results are skipped.
            if ((!TryCheckToResult(outputResulttemp, ref outputResult, tempZ)) || outputResult.Count < 1)
            {
                return false;
            }
            findValue = outputResult[0];
            return true;
        }


        private bool TryCheckToResult(List<HYPolygon> inputpolygon, ref List<RevitPolygonDataBean> returnResult, double tempz, List<Arc> inputArcs = null)
        {
            // The list is passed by ref so a null list can be replaced with a new one that the
            // caller then sees.
            if (returnResult == null)
            {
                returnResult = new List<RevitPolygonDataBean>();
            }
            RevitPolygonDataBean temp = null;
            foreach (var polygon in inputpolygon)
            {
                if (!RevitPolygonBuilder.TryGetRevitPolygon(polygon, tempz, out temp, inputArcs))
                {
                    return false;
                }
                // A successful conversion that yields null is skipped without failing the whole
                // batch.
                if (temp != null)
                {
                    returnResult.Add(temp);
                }
            }
            return true;
        }

    }

    /// <summary>
    /// 面对的关系
    /// </summary>
    public class RevitPolygonRelateOperater
    {
        public bool TryGetPolygonRelate(RevitPolygonDataBean inputOne, RevitPolygonDataBean inputTwo, out TopologyRelateKindEnum relateResult)
        {
            // This default is returned even when the call fails, so it means nothing unless the
            // result is true.
            relateResult = TopologyRelateKindEnum.Contains;
            HYPolygon temponepolygon = null;
            HYPolygon tempanotherpolygon = null;
            // Each bean is converted at its own PrecisionDegree. Either conversion failing returns
            // false before any relation is computed.
            if ((!RevitPolygonBuilder.TryGetHYPolygon(inputOne, out temponepolygon, inputOne.PrecisionDegree))
                || (!RevitPolygonBuilder.TryGetHYPolygon(inputTwo, out tempanotherpolygon, inputTwo.PrecisionDegree)))
            {
                return false;
            }
            HYPolygonRelateOperater polygonRO = new HYPolygonRelateOperater();
            return polygonRO.TryGetGeometryRelate(temponepolygon, tempanotherpolygon, out relateResult);
        }
    }
}
