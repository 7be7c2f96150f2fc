/*
 * Runs boolean operations between two flat Revit polygons through the HY polygon engine. Each
 * input is converted with RevitPolygonBuilder.TryGetHYPolygon at its own precision, and the two
 * heights must match. HYPolygonBooleanOperater then computes the result, and each result polygon
 * is rebuilt as Revit curves at the first input's height. Arcs from both inputs' shells and holes
 * are passed into that rebuild, so edges lying on them can return as arcs rather than short lines.
 * The overload taking RevitOperationDataBean accepts only two RevitPolygonDataBean instances and
 * widens the result list.
 */
using Autodesk.Revit.DB;
using ZalreNor;
using ZalreNor.Geometry;
using ZalreNor.TopologySuite;
using VelbeNex.RuntimeData;
using JalleNia.CloudFamily.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace VelbeNex.RevitTopologySuite
{
    /// <summary>
    /// Implements BooleanOperationSuite.IBooleanResultProvider, whose entry point is the overload
    /// below that takes the base type.
    /// </summary>
    public class RevitPolygonBooleanOperater : BooleanOperationSuite.IBooleanResultProvider
    {
        /// <summary>
        /// 获取Revit多边形的布尔运算结果
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryGetBooleanResult(RevitOperationDataBean inputOne, RevitOperationDataBean inputTwo, BooleanOperatorKindEnum inputKind, out List<RevitOperationDataBean> creatResult)
        {
            creatResult = null;
            // Any other subclass of RevitOperationDataBean, or null, makes the call fail with
            // creatResult null.
            if(!(inputOne is RevitPolygonDataBean) || !(inputTwo is RevitPolygonDataBean))
            {
                return false;
            }

            List<RevitPolygonDataBean> list_output = null;
            if (!TryGetBooleanResult(inputOne as RevitPolygonDataBean, inputTwo as RevitPolygonDataBean, inputKind, out list_output))
            {
                return false;
            }

            if (list_output == null)
            {
                return false;
            }

            // Cast only changes the element type; the same bean objects are returned.
            creatResult = list_output.Cast<RevitOperationDataBean>().ToList();
            return true;
        }

        /// <summary>
        /// 获取Revit多边形的布尔运算结果
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryGetBooleanResult(RevitPolygonDataBean inputOne, RevitPolygonDataBean inputTwo, BooleanOperatorKindEnum inputKind, out List<RevitPolygonDataBean> creatResult)
        {
            HYPolygon polygonOne = null;
            HYPolygon polygonTwo = null;

            creatResult = null;

            List<Arc> proBlur = null;

            if (null == inputOne || null == inputTwo)
            {
                return false;
            }
            //转换为标准HY多边形，使用较高的精度
            if (!RevitPolygonBuilder.TryGetHYPolygon(inputOne, out polygonOne , inputOne.PrecisionDegree)
                || !RevitPolygonBuilder.TryGetHYPolygon(inputTwo, out polygonTwo , inputTwo.PrecisionDegree))
            {
                return false;
            }

            // Heights are checked after conversion, so both beans have already been converted and
            // cached in TopologyPolygon when a mismatch returns false.
            if (!CommonHelp.IsEqual(inputOne.NowZ, inputTwo.NowZ))
            {
                return false;
            }

            //对于弧线而言，传入可能作为参考的弧线
            GetProbArc(inputOne , ref proBlur);
            GetProbArc(inputTwo, ref proBlur);

            //尝试进行布尔运算，获得HY多边形列表
            List<HYPolygon> list_Polygons = null;
            HYPolygonBooleanOperater operater = new HYPolygonBooleanOperater();

            // A failed operation returns false with creatResult still null.
            if (!operater.TryGetOperateResult(polygonOne , polygonTwo , inputKind , out list_Polygons))
            {
                return false;
            }

            //转换为Revit多边形列表，使用第一个Revit多边形的海拔高度
            creatResult = new List<RevitPolygonDataBean>();
            RevitPolygonDataBean polygonDataBean = null;
            
            // A null result list is treated as an empty result: true with an empty creatResult.
            if(null != list_Polygons)
            {
                foreach (var item in list_Polygons)
                {
                    // One result polygon that fails conversion fails the call, and creatResult
                    // keeps the polygons converted before it.
                    if (!RevitPolygonBuilder.TryGetRevitPolygon(item, inputOne.NowZ, out polygonDataBean , proBlur))
                    {
                        return false;
                    }

                    // A null bean means the result shell produced no curves; it is skipped rather
                    // than failing the call.
                    if(polygonDataBean != null)
                    {
                        creatResult.Add(polygonDataBean);
                    }
                }
            }

            return true;
        }
        //获取弧线
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetProbArc(RevitPolygonDataBean inputBean , ref List<Arc> ioArcs)
        {
            // Collects arcs from the shell and from every hole. ioArcs is created only when at
            // least one arc is found, so it can remain null.
            List<Arc> list_arcs = new List<Arc>();
            foreach (var item in inputBean.LstRevitCurve)
            {
                if (item is Arc)
                {
                    list_arcs.Add(item as Arc);
                }
            }

            if (null != inputBean.LstlstHolesCurves)
            {
                foreach (var item in inputBean.LstlstHolesCurves)
                {
                    foreach (var curve_temp in item)
                    {
                        if (curve_temp is Arc)
                        {
                            list_arcs.Add(curve_temp as Arc);
                        }
                    }
                }
            }

            if (list_arcs.Count == 0) { return; }

            if(null == ioArcs)
            {
                ioArcs = new List<Arc>();
            }

            ioArcs.AddRange(list_arcs);
        }
    }
}
