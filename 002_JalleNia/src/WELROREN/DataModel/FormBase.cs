using static Tools.PropSetting;

namespace WELROREN.DataModel
{
    /// <summary>
    /// Fields shared by pipes, ducts and cable trays: the element id, the drawing order and how
    /// the line-layout form places them.
    /// </summary>
    public class FormBase
    {
        /// <summary>
        /// 元素ID(字符串的，避免大数)
        /// </summary>
        public string strGuid{get;set;}
        /// <summary>
        /// 平面图的绘制顺序(1,2,3...)
        /// </summary>
        public int Level{get;set;}
        /// <summary>
        /// Angle in degrees; the line-layout form compares it with ±30, ±60 and ±120
        /// </summary>
        public int nSurroundingAngle{get;set;}
        /// <summary>
        /// Layout direction (I or II)
        /// </summary>
        public LayoutDirection enmLayoutDirEx{get;set;}
        /// <summary>
        /// Anchor location, compared with the form's anchor names
        /// </summary>
        public string strAnchorLocationExtend{get;set;}

    }
}
