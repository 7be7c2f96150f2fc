/*
 * Builds a flat-ended buffer polygon around a point list: the list is converted to an NTS
 * LineString, buffered, and the single Polygon result is converted back into an HYPolygon.
 */
using IGeometry = NetTopologySuite.Geometries.Geometry;
using NetTopologySuite.Operation.Buffer;
using ZalreNor.Geometry;
using NetTopologySuite.Geometries;
using System.Runtime.CompilerServices;
using TopologyConvertTools;
using TopologyResultConvertTools;

namespace ZalreNor.TopologySuite
{
    /// <summary>
    /// 缓冲区构建器
    /// </summary>
    public static class BufferOperater
    {
        /// <summary>
        /// 制作线要素的缓冲区
        /// </summary>
        /// <param name="inputCurve">输入线Curve</param>
        /// <param name="inputDistance">缓冲距离</param>
        /// <param name="creatResult">输出的HYPolygon</param>
        /// <returns>是否返回成功</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool TryMakeCurveBuffer(HYMulPointXYZ inputCurve, double inputDistance, out HYPolygon creatResult)
        {
            creatResult = null;

            TopologyConvertHelper convertHelper = TopologyConvertHelper.GetInstance();
            LineString usecurve = null;
            // False means no ring closing, so open input stays a line; closed input still becomes
            // a LinearRing, and its buffer can contain a hole.
            if (!convertHelper.TryUseHYPointToLineString(inputCurve, out usecurve, false))
            {
                return false;
            }

            // Flat end caps cut the buffer off square at the line's end points instead of rounding
            // it.
            IGeometry buffCurve = usecurve.Buffer(inputDistance, EndCapStyle.Flat);
            // Any result that is not a single Polygon, such as a MultiPolygon, becomes null here,
            // and the conversion below then returns false.
            Polygon polygon = buffCurve as Polygon;
            if (!TopologyResultConvertHelper.TryUsePolygonToHYPolygon(polygon , out creatResult))
            {
                return false;
            }
            return true;
        }
    }
}
