/*
 * Converts an HYPolygon into a NetTopologySuite polygon and returns either its centroid or an
 * interior point as an HYPointXYZ, reporting failure through a bool instead of throwing. Both
 * internal entry points follow the same path: convert with the TopologyConvertHelper singleton,
 * run a private NTS helper that turns exceptions into false, then wrap the coordinate. A centroid
 * can fall outside a concave polygon; the interior point lies inside it.
 */
using IPoint = NetTopologySuite.Geometries.Point;
using ZalreNor.Geometry;
using NetTopologySuite.Algorithm;
using NetTopologySuite.Geometries;
using System;
using System.Runtime.CompilerServices;
using TopologyConvertTools;

namespace TopologyCentroidTools
{
    /// <summary>
    /// 几何图形中心的计算方式
    /// </summary>
    internal static class PolygonCentroidHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool TryGetCentroid(Geometry inputGeo, out Coordinate outCentroi)
        {
            // The out parameter is assigned before anything else, so every false return leaves it
            // null.
            outCentroi = null;
            try
            {
                Centroid daCentroid = new Centroid(inputGeo);
                outCentroi = daCentroid.GetCentroid();
                // A null coordinate counts as failure, so true always comes with a non-null
                // centroid.
                return outCentroi != null;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool TryGetPolygonCentroid(HYPolygon inputPoly, out HYPointXYZ findCentroid)
        {
            findCentroid = null;
            Polygon usePoly = null;
            TopologyConvertHelper convertHelper = TopologyConvertHelper.GetInstance();
            // A failed conversion ends the call with findCentroid still null.
            if (!convertHelper.TryUseHYPolygonToPolygon(inputPoly, out usePoly, true))
            {
                return false;
            }

            Coordinate daCentroid = null;
            if (!TryGetCentroid(usePoly, out daCentroid))
            {
                return false;
            }
            // Z is copied as is; a 2D NTS coordinate carries NaN there. The fixed 3 here is the
            // value that decimalCount defaults to in TryGetPolygonInteriorPoint.
            HYPointXYZ usePoint = new HYPointXYZ(daCentroid.X, daCentroid.Y, daCentroid.Z, true, 3);
            findCentroid = usePoint;
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool TryGetInteriorPoint(Geometry inputGeo, out Coordinate outCentroi)
        {
            outCentroi = null;
            try
            {
                // NTS picks a point inside the geometry, unlike the area-weighted centroid.
                IPoint dainriorPoints = inputGeo.InteriorPoint;
                if (dainriorPoints is NetTopologySuite.Geometries.Point)
                {
                    outCentroi = dainriorPoints.Coordinate;
                }
                else if (dainriorPoints is MultiPoint)
                {
                    outCentroi = dainriorPoints.Coordinates[0];
                }
                else
                {
                    // Any other result type is treated as failure.
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// 计算多边形内部点
        /// </summary>
        /// <param name="inputPoly"></param>
        /// <param name="findCentroid"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool TryGetPolygonInteriorPoint(HYPolygon inputPoly, out HYPointXYZ findCentroid, int decimalCount = 3)
        {
            findCentroid = null;

            Polygon usePoly = null;
            TopologyConvertHelper convertHelper = TopologyConvertHelper.GetInstance();
            if (!convertHelper.TryUseHYPolygonToPolygon(inputPoly, out usePoly, true))
            {
                return false;
            }

            Coordinate daInrior = null;
            if (!TryGetInteriorPoint(usePoly, out daInrior))
            {
                return false;
            }
            // The caller's decimalCount is passed through, so the result can differ from the
            // centroid path, which always passes 3.
            HYPointXYZ usePoint = new HYPointXYZ( daInrior.X, daInrior.Y, daInrior.Z, true, decimalCount );
            findCentroid = usePoint;
            return true;
        }
    }
}
