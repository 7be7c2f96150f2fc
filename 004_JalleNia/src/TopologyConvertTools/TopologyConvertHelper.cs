/*
 * Converts HYMulPointXYZ point lists and HYPolygon outlines into NetTopologySuite LineString,
 * LinearRing and Polygon objects, and also offers a WKT line reader, a segment splitter and a
 * collection builder. A single lazily created instance holds one GeometryFactory with floating
 * precision, so every geometry made here shares that precision model. Conversion runs from polygon
 * to shell and hole point lists, then from each list to X/Y coordinates. Those coordinates become
 * a ring when the first and last points coincide and a line otherwise, and the rings then make a
 * polygon. Every Try method catches NTS exceptions and reports them as false with a null output.
 */
using IGeometry = NetTopologySuite.Geometries.Geometry;
using ZalreNor.Geometry;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace TopologyConvertTools
{
    /// <summary>
    /// 线要素与面要素之间相互转换的辅助操作
    /// </summary>
    internal partial class TopologyConvertHelper
    {
        /// <summary>
        /// 几何工厂
        /// </summary>
        private GeometryFactory geometryFactory;

        /// <summary>
        /// Shared instance, created on the first GetInstance call and reused by every later caller.
        /// </summary>
        private static TopologyConvertHelper instance = null;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private TopologyConvertHelper()
        {
            //几何工厂的精度优先级
            geometryFactory = new GeometryFactory(new PrecisionModel(PrecisionModels.Floating));
        }

        /// <summary>
        /// 获取实例
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static TopologyConvertHelper GetInstance()
        {
            if (instance == null)
            {
                instance = new TopologyConvertHelper();
            }
            return instance;
        }

        /// <summary>
        /// 线转wkt字符串为线
        /// </summary>
        /// <param name="wkt"></param>
        /// <param name="curve"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool TryReadLineStringFromWkt(string wkt, out LineString curve)
        {
            curve = null;
            try
            {
                WKTReader reader = new WKTReader(geometryFactory);
                // The as-cast makes valid WKT of another geometry type, such as a POLYGON, yield
                // null and return false; a LINEARRING passes, because LinearRing derives from
                // LineString.
                curve = reader.Read(wkt) as LineString;
                return null != curve;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// 线拆分为线段
        /// </summary>
        /// <param name="inputCurve"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal List<LineSegment> SplitToSegments(LineString inputCurve)
        {
            List<LineSegment> segmentList = new List<LineSegment>();
            // A line of n coordinates gives n - 1 segments, each running from one vertex to the
            // next; a one-coordinate line gives an empty list, and a null line throws
            // NullReferenceException.
            for (int i = 1; i < inputCurve.Coordinates.Length; i++)
            {
                segmentList.Add(new LineSegment(inputCurve.Coordinates[i - 1], inputCurve.Coordinates[i]));
            }
            return segmentList;
        }

        /// <summary>
        /// 多个线要素制作集合要素
        /// </summary>
        /// <param name="inputCurves"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal IGeometry BuildGeometry(List<IGeometry> inputCurves)
        {
            // NTS picks the narrowest type for the result: lines only give a MultiLineString,
            // mixed types give a GeometryCollection, a single item comes back as itself, and an
            // empty list gives an empty GeometryCollection.
            return geometryFactory.BuildGeometry(inputCurves);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool TryUseHYPointToLineString(HYMulPointXYZ inputLine, out LineString outCurve, bool isPolygonShell = false)
        {
            outCurve = null;
            // A shell needs at least three input points. A plain line has no minimum here, but
            // TryCreateCurve later rejects fewer than two coordinates.
            if (inputLine == null || (isPolygonShell && inputLine.Size < 3))
            {
                return false;
            }

            List<Coordinate> lstTemp = new List<Coordinate>();
            foreach (HYPointXYZ point in inputLine)
            {
                // One null point fails the whole conversion; it is not skipped.
                if (point == null)
                {
                    return false;
                }
                // Z is dropped here, so all geometry built downstream is two-dimensional.
                lstTemp.Add(CreateCoordinate(point.X, point.Y));
            }

            // Example: a square given as four corners gets its first corner appended, which makes
            // five coordinates and so a closed ring; a list that is already closed is left as it
            // is.
            if (isPolygonShell && !lstTemp[0].Equals2D(lstTemp[lstTemp.Count - 1]))
            {
                lstTemp.Add(lstTemp[0]);
            }

            // TryCreateCurve tests closure itself, so a plain line whose ends happen to coincide
            // also comes back as a LinearRing.
            if ( TryCreateCurve(lstTemp, out outCurve ) )
            {
                return true;
            }
            else {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool TryUseHYPointsToPolygon(HYMulPointXYZ shellPoints, out Polygon outPolygon, bool isShellPolygon = false, List<HYMulPointXYZ> holesList = null)
        {
            outPolygon = null;
            LineString shellCurve = null;
            List<LinearRing> ringList = null;
            // The shell must come back as a LinearRing; an open LineString means the points did
            // not close.
            if (!TryUseHYPointToLineString(shellPoints, out shellCurve, isShellPolygon) || !(shellCurve is LinearRing))
            {
                return false;
            }
            if (holesList != null)
            {
                ringList = new List<LinearRing>();
                LineString tempCurve = null;
                foreach (HYMulPointXYZ holePoints in holesList)
                {
                    // Holes use the same closing flag as the shell, and one bad hole fails the
                    // whole polygon.
                    if (!TryUseHYPointToLineString(holePoints, out tempCurve, isShellPolygon) || !(tempCurve is LinearRing))
                    {
                        return false;
                    }
                    ringList.Add(tempCurve as LinearRing);
                }
            }
            
            // With no hole list, ringList stays null and the polygon is built from the shell
            // alone; an empty hole list gives an empty hole array.
            return TryCreatePolygon(shellCurve as LinearRing, out outPolygon, ringList);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool TryUseHYPolygonToPolygon(HYPolygon inputPolygon, out Polygon outPolygon, bool isPolygon = false)
        {
            outPolygon = null;
            if (inputPolygon == null)
            {
                return false;
            }

            // isPolygon defaults to false, so callers must pass true to have open outlines closed.
            return TryUseHYPointsToPolygon(inputPolygon.ShellPoints, out outPolygon, isPolygon, inputPolygon.LstHolPoints);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Coordinate CreateCoordinate(double x, double y)
        {
            return new Coordinate(x, y);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool TryCreateCurve(List<Coordinate> coordinateList, out LineString curve)
        {
            curve = null;
            // Fewer than two coordinates cannot form any line.
            if (coordinateList == null || coordinateList.Count < 2)
            {
                return false;
            }
            //为多边形
            if (coordinateList[0].Equals2D(coordinateList[coordinateList.Count - 1]))
            {
                LinearRing shell = null;
                // The returned bool is not needed here, because a failed ring leaves shell null
                // and the next check turns that into false; a closed list is never retried as a
                // plain line. Example: the shell A, B, A passes the three-point check, is already
                // closed and has only three coordinates, so this fails.
                TryCreateLinearRing(coordinateList, out shell);
                curve = shell;
                return null != curve;
            }
            else
            {
                //非多边形
                return TryCreateLineString(coordinateList, out curve);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool TryCreateLinearRing(List<Coordinate> ringCoordinates, out LinearRing ring)
        {
            ring = null;
            try
            {
                // NTS rejects a ring of fewer than four coordinates, which gives false here.
                ring = geometryFactory.CreateLinearRing(ringCoordinates.ToArray());
                return null != ring;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool TryCreateLineString(List<Coordinate> lineSegs, out LineString curve)
        {
            curve = null;
            try
            {
                curve = geometryFactory.CreateLineString(lineSegs.ToArray()) as LineString;
                return null != curve;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool TryCreatePolygon(LinearRing shell, out Polygon face, List<LinearRing> ringList = null)
        {
            face = null;
            try
            {
                // The hole-less overload is used when no hole list was given.
                if (ringList == null)
                {
                    face = geometryFactory.CreatePolygon(shell) as Polygon;
                }
                else
                {
                    face = geometryFactory.CreatePolygon(shell, ringList.ToArray()) as Polygon;
                }
                return null != face;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
