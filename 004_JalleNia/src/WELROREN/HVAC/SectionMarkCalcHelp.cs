/*
 * Holds two data classes: BaseMark records a transformed horizontal point, a cut line, the element
 * it belongs to and linked and vertical flags, while MarkParameter groups BaseMark entries in one
 * list.
 */
using Autodesk.Revit.DB;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using System.Collections.Generic;

namespace WELROREN.HVAC
{
    public class BaseMark
    {
        /// <summary>
        /// 转换后的水平位置坐标位置
        /// </summary>
        public XYZ PPoint { get; set; }

        /// <summary>
        /// 转换后的管件剪切的直线
        /// </summary>
        public LineExtend Line { get; set; }

        /// <summary>
        /// 该基点所挂构件
        /// </summary>
        public Element element { get; set; }

        /// <summary>
        /// 是不是导入构件
        /// </summary>
        public bool IsLinkedElement { get; set; } = false;

        /// <summary>
        /// 是否为垂直标记
        /// </summary>
        public bool VercialPipe { get; set; }
    }

    public class MarkParameter
    {
        public IList<BaseMark> Collection { get; set; }

        public MarkParameter()
        {
            // A capacity of 2 only presizes an empty list, which can still grow past two entries.
            Collection = new List<BaseMark>(2);
        }
    }
}
