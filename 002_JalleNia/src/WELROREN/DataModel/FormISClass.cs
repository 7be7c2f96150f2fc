using RenvoRa.Section;
namespace WELROREN.DataModel
{
    /// <summary>
    /// Rectangular section size together with its section object. Nothing here keeps nWidth and
    /// nHeight matched to Section.
    /// </summary>
    public class FormISClass
    {
        public string strCaseName{get;set;}
        /// <summary>
        /// 风管道截面宽
        /// </summary>
        public int nWidth{get;set;}
        /// <summary>
        /// 风管道截面高
        /// </summary>
        public int nHeight{get;set;}
        /// <summary>
        /// 风管道截面类
        /// </summary>
        public RenvoRa.Section.AIPathSection.RecDuctSection Section{ get; set; }
    }
}
