/*
 * Holds a baseline element id, a top level id and an integer direction as settable values.
 */
using Autodesk.Revit.DB;

namespace JalleNia.CloudFamily.RevitAPI2016
{
    /// <summary>
    /// 基线数据
    /// </summary>
    public class BaseLineInfo
    {
        public ElementId BaseLineID { get; set; }
        public ElementId TopLevelID { get; set; }
        public int BaseLineDirection { get; set; }
    }
}
