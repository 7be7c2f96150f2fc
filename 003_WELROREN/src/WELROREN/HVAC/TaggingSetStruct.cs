namespace WELROREN.HVAC
{
    /// <summary>
    /// 管线标注的设置参数
    /// </summary>
    public class TaggingSetStruct
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public TaggingSetStruct()
        {
            // Every kind starts off, so a new settings object labels no pipes, ducts, cable trays
            // or conduits until a switch is set.
            this.SetPipe = false;
            this.SetDuct = false;
            this.SetCableTray = false;
            this.SetConduit = false;
        }

        /// <summary>
        /// 设定水管
        /// </summary>
        public bool SetPipe { get; set; }

        /// <summary>
        /// 设定风管
        /// </summary>
        public bool SetDuct { get; set; }

        /// <summary>
        /// 设定桥架
        /// </summary>
        public bool SetCableTray { get; set; }

        /// <summary>
        /// 设定线管
        /// </summary>
        public bool SetConduit { get; set; }
    }
}
