/*
 * Builds a PoleBean around a Revit line. The line is turned into HY points flattened to Z 0,
 * buffered by BufferOperater at inputDistance, and the buffer polygon is rebuilt as Revit curves.
 * Any failed step returns false with creatPole null.
 */
using Autodesk.Revit.DB;
using ZalreNor;
using ZalreNor.Geometry;
using ZalreNor.TopologySuite;
using VelbeNex.RuntimeData;
using System.Runtime.CompilerServices;

namespace VelbeNex.RevitTopologySuite
{
    public static class RevitBufferOperater
    {
        /// <summary>
        /// 生成平面线的Buffer多边形，输入的线仅当为平面线（尾端不需要指定）
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool TryMakeLineBuffer(Line inputLine , double inputDistance , out PoleBean creatPole)
        {
            creatPole = null;

            HYMulPointXYZ list_points = null;
            if (!RevitPolygonBuilder.TryGetCurveMulPoint(inputLine, out list_points)) { return false; }

            HYPolygon outputPolygon = null;
            if (!BufferOperater.TryMakeCurveBuffer(list_points , inputDistance, out outputPolygon)) { return false; }

            RevitPolygonDataBean polygonDataBean = null;
            // Every polygon point takes the Z of the line's start, so a sloped line's buffer lies
            // at its start height. If the shell yields no curves, the pole is still created with a
            // null ThisPolygon, which IfIntersection treats as no intersection.
            if(!RevitPolygonBuilder.TryGetRevitPolygon(outputPolygon, inputLine.GetEndPoint(0).Z,out polygonDataBean)) { return false; }

            creatPole = new PoleBean(inputLine, inputDistance, polygonDataBean);

            return true;
        }
    }
}
