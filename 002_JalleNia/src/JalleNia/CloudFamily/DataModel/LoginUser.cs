namespace JalleNia.CloudFamily.DataModel
{
    /// <summary>
    /// 本地登录用户信息
    /// </summary>
    public class LoginUser
    {
        /// <summary>
        /// 是否记住
        /// </summary>
        public string IsHis { get; set; }
        /// <summary>
        /// 姓名
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 口令
        /// </summary>
        public string Pwd { get; set; }
        /// <summary>
        /// 时间日期
        /// </summary>
        public long Time { get; set; }
        /// <summary>
        /// 登录用户id
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 是否管理员
        /// </summary>
        public int IsAdmin { get; set; }
        /// <summary>
        /// 职级
        /// </summary>
        public string descCode { get; set; }
    }
}
