/*
 * Holds one page of CloudFamilyInfo records with paging counters and query flags; it contains no
 * logic of its own.
 */
using System.Collections.Generic;

namespace JalleNia.CloudFamily.DataModel
{
    public class CloudFamilyInfos
    {
        /// <summary>
        /// This stays null until assigned, because nothing here initialises the list.
        /// </summary>
        public List<CloudFamilyInfo> records { get; set; }

        public int total { get; set; }
        public int size { get; set; }
        public int current { get; set; }
        public int[] orders { get; set; }
        public bool optimizeCountSql { get; set; }
        public bool hitCount { get; set; }
        public string countId { get; set; }
        public string maxLimit { get; set; }
        public bool SearchCount { get; set; }
        public int pages { get; set; }
    }
}
