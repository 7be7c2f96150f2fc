/*
 * Holds two integer choices for air-conditioner pipe tags: the tag position and the tag style.
 */
namespace WELROREN.Command.LJLogic
{
    public class FrmAirConditionerPipeTagStruct
    {

        /// <summary>
        /// 当前选择的标注位置
        /// </summary>
        public int nSignLocation { get; set; }
        public int nSignStyle { get; set; }
    }
}
