/*
 * Computes the DE-9IM intersection matrix of two geometries with NetTopologySuite's RelateOp. It
 * has a protected wrapper for subclasses and an internal static method that returns false on null
 * input or on any exception thrown during the computation.
 */
using NetTopologySuite.Geometries;
using IGeometry = NetTopologySuite.Geometries.Geometry;
using NetTopologySuite.Operation.Relate;
using System;
using System.Runtime.CompilerServices;

namespace ZalreNor.TopologySuite
{
    public abstract class BaseRelateOperater
    {
        /// <summary>
        /// 几何体拓扑关系计算
        /// </summary>
        /// <param name="inputGeometryOne"></param>
        /// <param name="inputGemetryTwo"></param>
        /// <param name="relateResult"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool TryGetGeometryRelate(IGeometry inputGeometryOne, IGeometry inputGemetryTwo, out IntersectionMatrix relateResult)
        {
            return TryRelateGeometry(inputGeometryOne, inputGemetryTwo, out relateResult);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool TryRelateGeometry(IGeometry inputGeometryOne, IGeometry inputGemetryTwo, out IntersectionMatrix relateResult)
        {
            relateResult = null;
            if (inputGeometryOne == null || inputGemetryTwo == null)
            {
                return false;
            }

            try
            {
                // The matrix records how the interiors, boundaries and exteriors of the two
                // geometries meet; callers test it with the IntersectionMatrix predicates.
                relateResult = RelateOp.Relate(inputGeometryOne, inputGemetryTwo);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
