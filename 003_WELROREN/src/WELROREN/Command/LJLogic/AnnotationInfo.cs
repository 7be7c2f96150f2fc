/*
 * Holds the data for annotating a set of elements: the elements and their typed counterparts of T,
 * an extended line, a tag location, a direction, reference, extreme and end points, a tolerance
 * and a set of detail curves. It has no behaviour of its own, so callers fill every property.
 */
using Autodesk.Revit.DB;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using System.Collections.Generic;

namespace WELROREN.Command.LJLogic
{
    public class AnnotationInfo<T>
    {
        /// <summary>
        /// 需要标注的图元
        /// </summary>
        public List<Element> Elements { get; set; }
        /// <summary>
        /// 需要标注的真实图元
        /// </summary>
        public List<T> TrueInstances { get; set; }
        /// <summary>
        /// 图元延伸Line对象
        /// </summary>
        public LineExtend LineExtend { get; set; }
        /// <summary>
        /// 标签放置点
        /// </summary>
        public XYZ TagLocation { get; set; }
        /// <summary>
        /// 方向向量
        /// </summary>
        public WELROREN.Utils.DirectionVector DirectionVector { get; set; }
        /// <summary>
        /// 单向(后面是反向)
        /// </summary>
        public XYZ vVector { get; set; }
        /// <summary>
        /// 参考点
        /// </summary>
        public XYZ MarkPoint { get; set; }
        public XYZ MarkPoint1 { get; set; }

        public XYZ MaxPoint { get; set; }
        public XYZ MinPoint { get; set; }

        public XYZ EndPoint1 { get; set; }
        public XYZ EndPoint { get; set; }

        /// <summary>
        /// 容差值
        /// </summary>
        public double ToleranceOffset { get; set; }

        public ElementSet AllDetailCurve { get; set; }

        public double fontHigtht;
        public double fontWidth;

        public double leadDistance;
        public double lineLenght;

        /// <summary>
        /// Defaults are font height and width 1, lead distance 0 and line length 900. Every other
        /// member starts null or 0 until it is set.
        /// </summary>
        public AnnotationInfo()
        {
            fontHigtht = 1;
            fontWidth = 1;
            leadDistance = 0;
            lineLenght = 900;

        }
    }
}
