using Autodesk.Revit.DB;
using RenvoRa.Section;
using System.Collections.Generic;

namespace WELROREN.DataModel
{
    /// <summary>
    /// 启动Revit主页面传参
    /// </summary>
    public class FormDuct : FormBase
    {
        /// <summary>
        /// 管段
        /// </summary>
        public FormISClass Surface { get; set; }
        /// <summary>
        /// 顶部偏移量
        /// </summary>
        public int nDuctTop { get; set; }
        /// <summary>
        /// 尾部偏移量
        /// </summary>
        public int nDuctLeft { get; set; }
        /// <summary>
        /// 管道系统类型
        /// </summary>
        public string strDuctSystemType { get; set; }

        /// <summary>
        /// 管道类型
        /// </summary>
        public string strDuctType { get; set; }
        /// <summary>
        /// 口径或宽度
        /// </summary>
        public int nDuctDimmerOrWidth { get; set; }
        /// <summary>
        /// 高度
        /// </summary>
        public int nDuctHeight { get; set; }

        /// <summary>
        /// 所在位置左或右 left=true right=false
        /// </summary>
        public bool blLeft { get; set; }

        /// <summary>
        /// 保温层厚度，
        /// </summary>
        public int nHeatPreservation { get; set; }

        /// <summary>
        /// 绘制的楼层截面
        /// </summary>
        public List<BaseSection> LstSection { get; set; }

        /// <summary>
        /// 标记类型elemType
        /// </summary>
        public Element elem { get; set; }
        /// <summary>
        /// 方向0 竖向
        /// 1 横向
        /// </summary>

        public int nDirection { get; set; }
        /// <summary>
        /// 0, 1 or 2: the duct counterpart of FormPipe.nBendSmall
        /// </summary>
        public int DirectionOfDuct { get; set; }
        /// <summary>
        /// Layer order; the line-layout form sorts by it, highest first
        /// </summary>
        public int nDuctLevel { get; set; }
    }
}
