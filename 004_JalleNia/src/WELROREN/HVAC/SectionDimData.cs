/*
 * Plain data holder for one element: its OperatorType, a vertical flag, its own line, the line
 * after one transformation of the graphics, and the foot point of the perpendicular to the
 * transformed point.
 */
using Autodesk.Revit.DB;
using JalleNia.CloudFamily.Utils.MepCurveHelp;

namespace WELROREN.HVAC
{
    public class SectionDimData
    {
        public Element Element { get; set; }

        public OperatorType Type { get; set; }

        /// <summary>
        /// 是否为垂直管
        /// </summary>
        public bool VercialPipe { get; set; }

        /// <summary>
        /// 管件本体直线
        /// </summary>
        public LineExtend Line { get; set; }

        /// <summary>
        /// 图形一次变换过后的直线
        /// </summary>
        public LineExtend LocationLine { get; set; }

        /// <summary>
        /// 垂线与图形变换后点的垂足点
        /// </summary>
        public XYZ PointPro { get; set; }
    }
}
