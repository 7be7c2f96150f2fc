/*
 * Runs a NetTopologySuite overlay (a boolean operation) on two geometries and returns the result
 * through an out parameter, with a bool for success. Derived classes reach it through the
 * protected instance wrapper, and other code in the assembly through the static method. Null
 * inputs, a null result and any exception from the overlay all give false.
 */
using IGeometry = NetTopologySuite.Geometries.Geometry;
using NetTopologySuite.Operation.Overlay;
using System;
using System.Runtime.CompilerServices;

namespace ZalreNor.TopologySuite
{
    public abstract class BaseBooleanOperater
    {
        /// <summary>
        /// 几何体进行布尔操作的函数
        /// </summary>
        /// <param name="inputGeometryOne"></param>
        /// <param name="inputGemetryTwo"></param>
        /// <param name="useKind"></param>
        /// <param name="results"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool TryGetOperateResult(IGeometry inputGeometryOne, IGeometry inputGemetryTwo, BooleanOperatorKindEnum useKind, out IGeometry results)
        {
            return TryOverlayGeometry(inputGeometryOne, inputGemetryTwo, useKind, out results);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool TryOverlayGeometry(IGeometry inputGeometryOne, IGeometry inputGemetryTwo, BooleanOperatorKindEnum useKind, out IGeometry results)
        {
            results = null;
            if (inputGeometryOne == null || inputGemetryTwo == null)
            {
                return false;
            }

            try
            {
                OverlayOp op = new OverlayOp(inputGeometryOne, inputGemetryTwo);
                //枚举值加一即为对应的叠加运算类型
                SpatialFunction overlayOpCode = (SpatialFunction)((int)useKind + 1);
                // The result can be of any geometry type, including lower-dimensional ones, so
                // callers check its type.
                results = OverlayOp.Overlay(inputGeometryOne, inputGemetryTwo, overlayOpCode);
                if (results == null)
                {
                    return false;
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
