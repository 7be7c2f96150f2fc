using System.Collections.Generic;

namespace JalleNia.CloudFamily.DataModel
{
    /// <summary>
    /// 返回格式化数据
    /// </summary>
    public class TvNodes
    {
        /// <summary>
        /// 状态代码
        /// </summary>
        public int code { get; set; }
        /// <summary>
        /// 返回信息
        /// </summary>
        public string msg { get; set; }
        /// <summary>
        /// 数据
        /// </summary>
        public List<TvNode> data { get; set; }
    }
}
