namespace JalleNia.CloudFamily.DataModel
{
    /// <summary>
    /// 云构件详状态信息
    /// </summary>
    public class CloudFamilyInfo
    {
        /// <summary>
        /// 云构件ID
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// 云构件名称
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 类型ID
        /// </summary>
        public int categoryId { get; set; }
        /// <summary>
        /// 类型名称
        /// </summary>
        public string categoryName { get; set; }
        /// <summary>
        /// 上传用户ID
        /// </summary>
        public int userId { get; set; }
        /// <summary>
        /// 用户名称
        /// </summary>
        public string userName { get; set; }
        /// <summary>
        /// 简介
        /// </summary>
        public string introduction { get; set; }
        /// <summary>
        /// 下载次数
        /// </summary>
        public int downloadCount { get; set; }
        /// <summary>
        /// 收藏次数
        /// </summary>
        public int favoriteCount { get; set; }
        /// <summary>
        /// 产品参数
        /// </summary>
        public string productParams { get; set; }
        /// <summary>
        /// Revit版本
        /// </summary>
        public string revit { get; set; }
        /// <summary>
        /// 预览图
        /// </summary>
        public string image { get; set; }
        /// <summary>
        /// 预览文件名
        /// </summary>
        public string md5filename { get; set; }
        /// <summary>
        /// 构件模型文件路径
        /// </summary>
        public string modelFile { get; set; }
        /// <summary>
        /// Like the other string members, this stays null until something assigns it, so any reader
        /// must check for null before using it. The class does no parsing or validation of its own,
        /// so format checks fall to whoever fills or reads it.
        /// </summary>
        public string mtlFile { get; set; }

        /// <summary>
        /// Follows the same rule as mtlFile: it is null until assigned, and nothing in this class
        /// checks its content.
        /// </summary>
        public string explainFile { get; set; }
        /// <summary>
        /// 共享状态
        /// </summary>
        public int status { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public string createTime { get; set; }
        /// <summary>
        /// 更新时间
        /// </summary>
        public string updateTime { get; set; }
        /// <summary>
        /// 审核描述
        /// </summary>
        public string auditDescribe { get; set; }
        /// <summary>
        /// 更新用户
        /// </summary>
        public int updateUserId { get; set; }
        /// <summary>
        /// 附件ID
        /// </summary>
        public int attachmentid { get; set; }
        /// <summary>
        /// 文件大小
        /// </summary>
        public string fileSize { get; set; }
    }
}
