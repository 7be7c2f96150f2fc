using System.Collections.Generic;
using Autodesk.Revit.DB;
using RenvoRa.Section;

namespace WELROREN.DataModel
{
    /// <summary>
    /// 解析出来的管道信息类
    /// </summary>
    public class FormPipe:FormBase
    {

        /// <summary>
        /// 风管道截面类
        /// </summary>
        public FormISClass Surface{get;set;} 
        /// <summary>
        /// 管道顶偏移
        /// </summary>
        public int nPipeTop{get;set;}
        /// <summary>
        /// 管道左偏移
        /// </summary>
        public int nPipeLeft{get;set;}
        /// <summary>
        /// 管道系统Type
        /// </summary>
        public string strPipeSystemType{get;set;}
        /// <summary>
        /// 管道类型
        /// </summary>
        public string strPipeType{get;set;}
        /// <summary>
        /// 管径值
        /// </summary>
        public int nPipeDimmer{get;set;}

        /// <summary>
        /// 是否左对齐
        /// </summary>
        public bool blLeft{get;set;}

        /// <summary>
        /// 保温厚度
        /// </summary>
        public int nHeatPreservation{get;set;}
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
        /// 0, 1 or 2: the line-layout form groups pipes by it
        /// </summary>
        public int nBendSmall{get;set;}
        /// <summary>
        /// Layer order; the line-layout form sorts by it, highest first
        /// </summary>
        public int nLevel{get;set;}
    }
}
