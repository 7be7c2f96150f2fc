/*
 * Exposes Revit's connector profile types as static read-only properties, giving callers short
 * names for round, rectangular, oval and invalid profiles. Each getter returns its
 * ConnectorProfileType member directly and keeps no state.
 */
using Autodesk.Revit.DB;

namespace JalleNia.CloudFamily.RevitAPI2016
{
    /// <summary>
    /// Every member is static, so callers read the profiles without creating an instance.
    /// </summary>
    public class ConnectorSharp
    {
        /// <summary>
        /// 圆
        /// </summary>
        public static ConnectorProfileType Round
        {
            get
            {
                return ConnectorProfileType.Round;
            }
        }

        /// <summary>
        /// 矩形
        /// </summary>
        public static ConnectorProfileType Rect
        {
            get
            {
                // The short name Rect maps to ConnectorProfileType.Rectangular.
                return ConnectorProfileType.Rectangular;
            }
        }

        /// <summary>
        /// 椭圆
        /// </summary>
        public static ConnectorProfileType Oval
        {
            get
            {
                return ConnectorProfileType.Oval;
            }
        }

        /// <summary>
        /// 无效形状
        /// </summary>
        public static ConnectorProfileType Invalid
        {
            get
            {
                return ConnectorProfileType.Invalid;
            }
        }
    }
}
