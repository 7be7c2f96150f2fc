namespace JalleNia.CloudFamily.DataModel
{
    /// <summary>
    /// 构件类型信息
    /// </summary>
    public class TvNode
    {
        /// <summary>
        /// 构件类型id
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// 构件类型归属id
        /// </summary>
        public int parentId { get; set; }
        /// <summary>
        /// 构件类型名称
        /// </summary>
        public string categoryName { get; set; }
        /// <summary>
        /// 构件类型代码
        /// </summary>
        public string categoryCode { get; set; }
        /// <summary>
        /// 顺序
        /// </summary>
        public int seq { get; set; }
        /// <summary>
        /// 创建人
        /// </summary>
        public string createUser { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public string createTime { get; set; }
        /// <summary>
        /// 更新时间
        /// </summary>
        public string updateTime { get; set; }
        /// <summary>
        /// 更新人
        /// </summary>
        public string updateUser { get; set; }
    }
}
