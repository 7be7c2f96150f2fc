namespace WELROREN.Command.FormCmd
{
    using System.Collections.Generic;
    using WELROREN.DataModel;

    /// <summary>
    /// 打开界面记录信息
    /// </summary>
    public class OpneSetInfo
    {
        public int nHDN { get; set; }

        public bool isBw { get; set; }

        /// <summary>
        /// 是否给墙排布
        /// </summary>
        public bool isWallPz { get; set; }

        /// <summary>
        /// 实例参数
        /// </summary>
        public List<AddTypePara> lstPara { get; set; }

        /// <summary>
        /// On/off flag for this hole option; its depth is stored separately, as a whole number, in
        /// nHbHoleDis.
        /// </summary>
        public bool isHbHole { get; set; }

        /// <summary>
        /// 孔深度
        /// </summary>
        public int nHbHoleDis { get; set; }

        /// <summary>
        /// Same pairing, with the depth held in nQzHoleDis.
        /// </summary>
        public bool isQzHole { get; set; }

        /// <summary>
        /// 孔深度
        /// </summary>
        public int nQzHoleDis { get; set; }
    }
}
