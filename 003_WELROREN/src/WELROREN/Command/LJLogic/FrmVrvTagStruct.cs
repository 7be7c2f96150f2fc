/*
 * Holds the VRV tag form's choices as integers, including position, style, prefix and numbering,
 * plus the tag text in strSignTxt.
 */
namespace WELROREN.Command.LJLogic
{
    public class FrmVrvTagStruct
    {

        /// <summary>
        /// 当前选择的标注位置
        /// </summary>
        public int nSignLocation { get; set; }
        public int nSignStyle { get; set; }
        public int nCustom { get; set; }
        public int nModeld { get; set; }//新族or新建
        public int nLocation { get; set; }
        public int nSignPre { get; set; }//前缀选择
        public string strSignTxt { get; set; }
        public int nSignPreStyle { get; set; }//独显or齐显
        public int nNumber { get; set; }
        public int nIncrease { get; set; }//增量
        /// <summary>
        /// An int flag, not a bool, like the other choices here.
        /// </summary>
        public int nCurrentView { get; set; }//是否当前视图
    }
}
