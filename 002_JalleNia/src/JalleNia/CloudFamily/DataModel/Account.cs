/*
 * Holds one account's fields as public auto-properties with no logic or checks, so any value,
 * including null strings and zero ids, is stored as set.
 */
namespace JalleNia.CloudFamily.DataModel
{
    public class Account
    {
        public int id { set; get; }
        public string userName { set; get; }
        public string mobile { set; get; }
        public string password { set; get; }
        public string email { set; get; }
        public int promotionCodeId { set; get; }
        public int promotionUrlId { set; get; }
        public double Integral { set; get; }
        public string aliPayAccount { set; get; }
        public int buyYears { set; get; }
        public int status { set; get; }
        public int userType { set; get; }
        public int userVip { set; get; }
        /// <summary>
        /// The three time fields are strings, so nothing here parses or enforces their format.
        /// </summary>
        public string loginTime { set; get; }
        public string createTime { set; get; }
        public string updateTime { set; get; }
        public string companyName { set; get; }
        public string promotedCode { set; get; }

        /// <summary>
        /// Unset, these int links read as zero rather than null.
        /// </summary>
        public int companyUserId { set; get; }
        public int engineerId { set; get; }

        public string image { set; get; }
        public string descode { get; set; }
    }
}
