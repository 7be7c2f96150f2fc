/*
 * Base type for plan geometry: it holds the source Revit curves and one height, starting from an
 * empty list and Z 0. TryGetCurvesHeight finds the height of a curve set by collecting each bound
 * curve's two end points and sorting them by Z. It outputs the lowest Z and returns true only when
 * the lowest and highest agree within 0.0001 under CommonHelp.IsEqual.
 */
using Autodesk.Revit.DB;
using JalleNia.CloudFamily.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace VelbeNex.RevitTopologySuite
{
    /// <summary>
    /// Revit几何体数据,所有的数据都默认需要投影到Z0平面上，并且高度使用Z值记录。
    /// </summary>
    public abstract class RevitOperationDataBean
    {
        /// <summary>
        /// 原始Revit曲线
        /// </summary>
        public List<Curve> LstRevitCurve { get; protected set; }

        /// <summary>
        /// 该多边形所在的高度
        /// </summary>
        public double NowZ { get; protected set; }

        /// <summary>
        /// 尝试获取给定曲线的海拔，输出最低点的高度；仅当曲线列表海拔高度一致时返回true，否则返回false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool TryGetCurvesHeight(List<Curve> inputLstCurves, out double outHeight)
        {
            outHeight = 0;

            if (inputLstCurves == null || inputLstCurves.Count == 0)
            {
                return false;
            }

            List<XYZ> XYZs = new List<XYZ>();

            foreach (Curve aCur in inputLstCurves)
            {
                // One unbound curve fails the whole list and leaves outHeight at 0.
                if (!aCur.IsBound)
                {
                    return false;
                }
                XYZs.Add(aCur.GetEndPoint(0));
                XYZs.Add(aCur.GetEndPoint(1));
            }

            if (XYZs.Count == 0 || 1 == XYZs.Count)
            {
                return false;
            }

            //便于最后判重，进行重排序
            XYZs = XYZs.OrderBy(k => k.Z).ToList();
            // The lowest Z is output even when the heights differ and false is returned.
            outHeight = XYZs[0].Z;

            // After sorting, comparing only the first and last Z covers every pair of end points.
            return CommonHelp.IsEqual(XYZs[0].Z, XYZs[XYZs.Count - 1].Z, 0.0001);
        }

        protected RevitOperationDataBean()
        {
            LstRevitCurve = new List<Curve>();
            NowZ = 0;
        }
    }
}
