/*
 * Carries a rectangle's corner points, center, angle and area as settable properties built on
 * Revit XYZ values.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;


namespace JalleNia.CloudFamily.Utils
{
    public class RectData
    {
        public List<XYZ> boundary { get; set; }//坐标列表

        public XYZ center { get; set; }//中心位置

        public double theta { get; set; }//最小包围盒的角度

        public double area { get; set; }//面积
    }
}
