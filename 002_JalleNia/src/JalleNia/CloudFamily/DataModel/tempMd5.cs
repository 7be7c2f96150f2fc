namespace JalleNia.CloudFamily.DataModel
{
    /// <summary>
    /// 临时MD5文件
    /// </summary>
    public class tempMd5
    {
        /// <summary>
        /// MD5对应文件名
        /// </summary>
        public string rfaFileMD5Name { get; set; }
    }
}
