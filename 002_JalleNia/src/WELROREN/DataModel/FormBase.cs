namespace WELROREN.DataModel
{
    /// <summary>
    /// Fields shared by pipes and cable trays: the element id and the drawing order.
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

    }
}
