/*
 * Plain data classes with no logic: ServerData holds a numeric code, a message and a list of
 * dataInfo category records, and ServerUrl pairs an id with a type string and a URL string.
 */
using System.Collections.Generic;

namespace JalleNia.CloudFamily.DataModel
{
    public class ServerData
    {
        public int code { get; set; }

        public string msg { get; set; }

        /// <summary>
        /// No initializer, so this stays null until assigned.
        /// </summary>
        public List<dataInfo> data { get; set; }
    }

    public class dataInfo
    {
        public int id { get; set; }

        public int parentId { get; set; }

        public string categoryName { get; set; }
        public string categoryCode { get; set; }

        public int seq { get; set; }

        public string createUser { get; set; }
        /// <summary>
        /// Times are kept as raw strings and never parsed here.
        /// </summary>
        public string createTime { get; set; }

        public string updateTime { get; set; }

        public string updateUser { get; set; }
    }

    public class ServerUrl
    {
        public int id { get; set; }

        public string strType { get; set; }

        public string strUrl { get; set; }
    }
}
