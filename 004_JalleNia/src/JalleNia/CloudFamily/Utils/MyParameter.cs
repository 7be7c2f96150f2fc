namespace JalleNia.CloudFamily.Utils
{
    /// <summary>
    /// 参数属性类
    /// </summary>
    public class MyParameter
    {
        /// <summary>
        /// 参数名称
        /// </summary>
        public string ParaName { get; set; }
        /// <summary>
        /// 参数信息
        /// </summary>
        public string ParaVal { get; set; }
        /// <summary>
        /// 参数单位
        /// </summary>
        public string Unit { get; set; }
    }
}
