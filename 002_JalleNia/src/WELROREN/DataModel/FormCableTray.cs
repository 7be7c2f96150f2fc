using System.Collections.Generic;
using Autodesk.Revit.DB;
using RenvoRa.Section;

namespace WELROREN.DataModel
{
    /// <summary>
    /// Cable tray counterpart of FormPipe. Height and width take the place of the diameter, and
    /// there is no insulation thickness or pipe type.
    /// </summary>
    public class FormCableTray:FormBase
    {
        /// <summary>
        /// 风管道截面类
        /// </summary>
        public FormISClass Surface{get;set;} 
        /// <summary>
        /// 桥架顶偏移
        /// </summary>
        public int nCableTrayTop{get;set;}
        /// <summary>
        /// 桥架左偏移
        /// </summary>
        public int nCableTrayLeft{get;set;}
        /// <summary>
        /// 桥架系统Type
        /// </summary>
        public string strCableTraySystemType{get;set;}
        /// <summary>
        /// 桥架高
        /// </summary>
        public int nCableTrayHeight{get;set;}
        /// <summary>
        ///  桥架宽
        /// </summary>
        public int nCableTrayWidth{get;set;}
        /// <summary>
        /// 是否左对齐
        /// </summary>
        public bool blLeft{get;set;}

        /// <summary>
        /// 部件信息列表
        /// </summary>
        public List<BaseSection> LstSection{get;set;}
        /// <summary>
        /// 元素
        /// </summary>
        public Element elem{get;set;}
        /// <summary>
        /// 管道的绘制方向
        /// </summary>
        public int nDirection{get;set;}
        /// <summary>
        /// 0, 1 or 2: the tray counterpart of FormPipe.nBendSmall
        /// </summary>
        public int DirectionOfDuct{get;set;}
        /// <summary>
        /// Layer order; the line-layout form sorts by it, highest first
        /// </summary>
        public int nCableTrayLevel{get;set;}
    }
}
