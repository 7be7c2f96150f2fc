using Autodesk.Revit.DB;

namespace WELROREN.Command.LJLogic
{
    /// <summary>
    /// Holds the points of a range annotation; each point stays null until it is assigned.
    /// </summary>
    public class RangeAnnotation
    {
        public XYZ EndPoint1 { get; set; }
        /// <summary>
        /// 终绘制点
        /// </summary>
        public XYZ EndPoint { get; set; }
        /// <summary>
        /// 标记点
        /// </summary>
        public XYZ MarkPoint { get; set; }
        /// <summary>
        /// 标记点1，用于立管范围标记附加尺寸标注
        /// </summary>
        public XYZ MarkPoint1 { get; set; }
    }
}
