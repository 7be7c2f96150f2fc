/*
 * Converts NetTopologySuite results back into point-list types. A LineString becomes an
 * HYMulPointXYZ, a Polygon becomes an HYPolygon with shell and hole lists, and a MultiPolygon
 * becomes a list of HYPolygons. Each level calls the one below it and stops at the first failure.
 */
using ILinearRing = NetTopologySuite.Geometries.LinearRing;
using ZalreNor.Geometry;
using NetTopologySuite.Geometries;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace TopologyResultConvertTools
{
    /// <summary>
    /// 线要素与面要素之间相互转换的辅助操作
    /// </summary>
    internal static class TopologyResultConvertHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool TryUseLineStringToHYPoints(LineString inputLine, out HYMulPointXYZ outMulPath)
        {
            outMulPath = null;
            if (null == inputLine)
            {
                return false;
            }

            List<HYPointXYZ> tempPoints = new List<HYPointXYZ>();
            foreach (Coordinate coord in inputLine.Coordinates)
            {
                // Each NTS coordinate becomes one HYPointXYZ, including the repeated closing point
                // of a ring; Z is NaN for coordinates that were created from X and Y only.
                tempPoints.Add(new HYPointXYZ(coord.X, coord.Y, coord.Z, true, 3));
            }
            outMulPath = new HYMulPointXYZ(tempPoints);
            return outMulPath != null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool TryUsePolygonToHYPolygon(Polygon inPolygon,out HYPolygon outPolygon)
        {
            outPolygon = null;
            if (null == inPolygon)
            {
                return false;
            }

            HYMulPointXYZ shell = null;
            // The shell and each hole are LinearRings, which derive from LineString, so the same
            // converter handles all of them.
            if (!TryUseLineStringToHYPoints(inPolygon.Shell as LineString, out shell))//外壳
            {
                return false;
            }

            List<HYMulPointXYZ> holes = null;
            // holes stays null when the polygon has none, so HYPolygon receives null rather than
            // an empty list.
            if (inPolygon.Holes.Count() > 0)//内壳
            {
                holes = new List<HYMulPointXYZ>();
                HYMulPointXYZ holePath = null;
                foreach (ILinearRing ring in inPolygon.Holes)
                {
                    if (!TryUseLineStringToHYPoints(ring as LineString, out holePath))//内壳
                    {
                        return false;
                    }
                    holes.Add(holePath);
                }
            }
            outPolygon = new HYPolygon(shell, holes);
            return outPolygon != null;
        }

        /// <summary>
        /// 把Multipolygon转换为HYPolygon集合
        /// </summary>
        /// <param name="inputMulti"></param>
        /// <param name="txPolygons"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool TryUseMulPolygonToHYPolygons(MultiPolygon inputMulti, out List<HYPolygon> txPolygons)
        {
            txPolygons = null;
            if (null == inputMulti)
            {
                return false;
            }

            txPolygons = new List<HYPolygon>();
            HYPolygon abyPolygon = null;
            for (int i = 0; i < inputMulti.NumGeometries; i++)
            {
                if (inputMulti.GetGeometryN(i) is Polygon)
                {
                    // A member that fails to convert returns false, and txPolygons then still
                    // holds the polygons converted before it.
                    if (!TryUsePolygonToHYPolygon(inputMulti.GetGeometryN(i) as Polygon, out abyPolygon))
                    {
                        return false;
                    }
                    txPolygons.Add(abyPolygon);
                }
            }
            return txPolygons != null;
        }
    }
}
