/*
 * Plain data holder that pairs a Revit Element with an OperatorType, a LineExtend, a point list
 * and two flags, with no behaviour of its own.
 */
using Autodesk.Revit.DB;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using System.Collections.Generic;

namespace WELROREN.HVAC
{
    public class FilterType
    {
        public Element Element { get; set; }

        public OperatorType Type { get; set; }

        public LineExtend Line { get; set; }

        /// <summary>
        /// Starts as null, so callers must assign a list before adding points.
        /// </summary>
        public List<XYZ> LstPointPro { get; set; }

        /// <summary>
        /// 是否为垂直管
        /// </summary>
        public bool VercialPipe { get; set; }

        /// <summary>
        /// 是不是导入构件
        /// </summary>
        public bool IsLinkedElement { get; set; } = false;
    }
}
