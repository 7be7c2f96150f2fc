/*
 * Relates two HYPolygons topologically, either as a raw DE-9IM intersection matrix or reduced to
 * one TopologyRelateKindEnum value. The enum overload gets its matrix from the matrix overload,
 * which converts both outlines with ring closing on and calls the base RelateOp wrapper. It then
 * tests the matrix predicates in a fixed order, and the first match wins.
 */
using ZalreNor.Geometry;
using NetTopologySuite.Geometries;
using System;
using System.Runtime.CompilerServices;
using TopologyConvertTools;

namespace ZalreNor.TopologySuite
{
    /// <summary>
    /// 闭合的面要素，进行拓扑关系判定计算
    /// </summary>
    public class HYPolygonRelateOperater : BaseRelateOperater
    {
        /// <summary>
        /// 几何体形状比较是否有拓扑关系，返回拓扑关系矩阵
        /// </summary>
        /// <param name="inputPolygonOne">输入几何体</param>
        /// <param name="inputPolygonTwo">输入几何体</param>
        /// <param name="relateResult">返回的拓扑关系矩阵</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryGetGeometryRelate(HYPolygon inputPolygonOne, HYPolygon inputPolygonTwo, out IntersectionMatrix relateResult)
        {
            relateResult = null;
            if (inputPolygonOne == null || inputPolygonTwo == null)
            {
                return false;
            }

            TopologyConvertHelper convertHelper =  TopologyConvertHelper.GetInstance();
            Polygon usedPolygonOne = null;
            Polygon usedPolygonTwo = null;
            // The closing flag is true, so open outlines are accepted.
            if (!convertHelper.TryUseHYPolygonToPolygon(inputPolygonOne, out usedPolygonOne, true ) 
                || !convertHelper.TryUseHYPolygonToPolygon(inputPolygonTwo, out usedPolygonTwo, true))
            {
                return false;
            }
            return base.TryGetGeometryRelate(usedPolygonOne, usedPolygonTwo, out relateResult);
        }

        /// <summary>
        /// 几何体形状比较集具体拓扑关系
        /// </summary>
        /// <param name="inputPolygonOne">输入几何体</param>
        /// <param name="inputPolygonTwo">输入几何体</param>
        /// <param name="relateResult">返回的拓扑关系矩阵</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryGetGeometryRelate(HYPolygon inputPolygonOne, HYPolygon inputPolygonTwo, out TopologyRelateKindEnum relateResult)
        {
            // Disjoint is only a default, and a false return also leaves Disjoint, so callers must
            // check the return value.
            relateResult = TopologyRelateKindEnum.Disjoint;

            IntersectionMatrix useMatrix = null;
            if (!TryGetGeometryRelate(inputPolygonOne, inputPolygonTwo, out useMatrix) 
                || useMatrix == null)
            {
                return false;
            }

            try
            {
                // Disjoint is tested first, so every later branch sees only polygons that share at
                // least one point.
                if (useMatrix.IsDisjoint())
                {
                    relateResult = TopologyRelateKindEnum.Disjoint;
                }
                else if (useMatrix.IsTouches(Dimension.Curve, Dimension.Curve))
                {
                    //线☞线☞触
                    relateResult = TopologyRelateKindEnum.Touches;
                }
                else if (useMatrix.IsEquals(Dimension.Curve, Dimension.Curve))
                {
                    relateResult = TopologyRelateKindEnum.Equal;
                }
                else if (useMatrix.IsWithin())
                {
                    relateResult = TopologyRelateKindEnum.Within;
                }
                else if (useMatrix.IsContains())
                {
                    relateResult = TopologyRelateKindEnum.Contains;
                }
                else if (useMatrix.IsOverlaps(Dimension.Surface, Dimension.Surface))
                {
                    relateResult = TopologyRelateKindEnum.Overlaps;
                }
                else
                {
                    relateResult = TopologyRelateKindEnum.Intersection;
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
