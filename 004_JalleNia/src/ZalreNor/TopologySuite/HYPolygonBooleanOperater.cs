/*
 * Applies a boolean overlay to two HYPolygons and returns the resulting pieces as a list of
 * HYPolygons. Both inputs are converted with shell closing on, and the overlay runs in the base
 * class. Only a Polygon or MultiPolygon result is converted back, and the first step that fails
 * returns false.
 */
using IGeometry = NetTopologySuite.Geometries.Geometry;
using ZalreNor.Geometry;
using NetTopologySuite.Geometries;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TopologyConvertTools;
using TopologyResultConvertTools;

namespace ZalreNor.TopologySuite
{
    /// <summary>
    /// 面状要素的布尔操作
    /// </summary>
    public class HYPolygonBooleanOperater : BaseBooleanOperater
    {
        /// <summary>
        /// 两个面要素进行布尔运算
        /// </summary>
        /// <param name="inputPolygonOne">输入面要素一</param>
        /// <param name="inputPolygonTwo">输入面要素二</param>
        /// <param name="useKind"></param>
        /// <param name="creatResults">输出的HYPolygon集合</param>
        /// <returns>是否返回成功</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryGetOperateResult(HYPolygon inputPolygonOne, HYPolygon inputPolygonTwo, BooleanOperatorKindEnum useKind, out List<HYPolygon> creatResults)
        {
            creatResults = null;
            TopologyConvertHelper convertHelper = TopologyConvertHelper.GetInstance();
            Polygon usedPolygonOne = null;
            Polygon usedPolygonTwo = null;
            IGeometry findGeometry = null;
            // If the first conversion fails, the second is not attempted; either failure returns
            // false.
            if (!convertHelper.TryUseHYPolygonToPolygon(inputPolygonOne, out usedPolygonOne, true) 
                || !convertHelper.TryUseHYPolygonToPolygon(inputPolygonTwo, out usedPolygonTwo, true))
            {
                return false;
            }
            if (!base.TryGetOperateResult(usedPolygonOne, usedPolygonTwo, useKind, out findGeometry))
            {
                return false;
            }
            // Example: intersecting two squares that share only an edge can give a LineString,
            // which is rejected here.
            if (!(findGeometry is Polygon) && !(findGeometry is MultiPolygon))
            {
                return false;
            }
            creatResults = new List<HYPolygon>();
            if (findGeometry is Polygon)
            {
                HYPolygon betterPolygon = null;
                if (!TopologyResultConvertHelper.TryUsePolygonToHYPolygon(findGeometry as Polygon, out betterPolygon))
                {
                    return false;
                }
                creatResults.Add(betterPolygon);
            }
            else {
                // The helper replaces the list created above with its own list, one entry per
                // member polygon.
                if (!TopologyResultConvertHelper.TryUseMulPolygonToHYPolygons(findGeometry as MultiPolygon, out creatResults))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
