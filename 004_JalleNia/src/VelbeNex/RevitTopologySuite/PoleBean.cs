/*
 * Stores a line, the buffer distance applied to it and the polygon that buffer produced, all set
 * once by the constructor. It also tests whether two such poles' polygons intersect. The test asks
 * RevitPolygonRelateOperater for the relation kind between the two polygons and reports true only
 * for the Intersection kind.
 */
using Autodesk.Revit.DB;
using ZalreNor.Geometry;
using ZalreNor.TopologySuite;
using JalleNia.CloudFamily.Utils;
using System.Runtime.CompilerServices;

namespace VelbeNex.RevitTopologySuite
{
    /// <summary>
    /// Revit多边形实体(无裁剪线)
    /// </summary>
    public class PoleBean
    {
        #region Auto Property
        /// <summary>
        /// 使用的线
        /// </summary>
        public Line ThisLine { get; private set; }
        /// <summary>
        /// 使用的距离
        /// </summary>
        public double UseDistance { get; private set; }
        /// <summary>
        /// 输出的实体
        /// </summary>
        public RevitPolygonDataBean ThisPolygon { get; private set; }
        #endregion

        #region public func

        /// <summary>
        /// 是否与另一个Pole有相交
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IfIntersection(PoleBean inputBean)
        {
            // A missing pole or a missing polygon on either side counts as no intersection rather
            // than an error.
            if (!(null != inputBean && null != inputBean.ThisPolygon) || null == this.ThisPolygon)
            {
                return false;
            }

            // A new relate operater is created for every test.
            RevitPolygonRelateOperater relateOperater = new RevitPolygonRelateOperater();
            TopologyRelateKindEnum topologyRelateKindEnum;

            // A failed relation lookup and any relation kind other than Intersection both give
            // false.
            if (!relateOperater.TryGetPolygonRelate(this.ThisPolygon , inputBean.ThisPolygon , out topologyRelateKindEnum)
                || !(topologyRelateKindEnum == TopologyRelateKindEnum.Intersection))
            {
                return false;
            }

            return true;
        }
        #endregion

        #region 构造函数
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PoleBean(Line inputLine, double inputDistance, RevitPolygonDataBean inputRevitPolygonDataBean)
        {
            ThisLine = inputLine;
            UseDistance = inputDistance;
            ThisPolygon = inputRevitPolygonDataBean;
        }
        #endregion
    }
}
