/*
 * Plain property holders with no logic. Both response types carry Code and Message. One nests an
 * InfoPro whose list holds Infos records alongside paging counters, so an Infos reaches a caller
 * either directly or as an element of that list.
 */
using System.Collections.Generic;

namespace JalleNia.CloudFamily.DataModel
{
    /// <summary>
    /// Response carrying one page of results in Page; ProjectInfos differs only in holding an
    /// Infos under Detail.
    /// </summary>
    public class ProjectInfo
    {
        public int Code { get; set; }
        public string Message { get; set; }
        public InfoPro Page { get; set; }
    }

    /// <summary>
    /// 返回列表集
    /// </summary>
    public class ProjectInfos
    {
        public int Code { get; set; }
        public string Message { get; set; }
        public Infos Detail { get; set; }
    }

    /// <summary>
    /// 分页数据
    /// </summary>
    public class InfoPro
    {
        public int total { get; set; }
        /// <summary>
        /// Being a reference type, it stays null until assigned, so an unset list and an empty page
        /// are separate states a caller must check for.
        /// </summary>
        public List<Infos> list { get; set; }
        public int pageNum { get; set; }
        public int pageSize { get; set; }
        public int size { get; set; }
        public int startRow { get; set; }
        public int endRow { get; set; }
        public int pages { get; set; }
        public int prePage { get; set; }
        public int nextPage { get; set; }
        public bool toisFirstPagetal { get; set; }
        public bool isLastPage { get; set; }
        public bool hasPreviousPage { get; set; }
        public bool hasNextPage { get; set; }
        public int navigatePages { get; set; }
        /// <summary>
        /// Likewise null until assigned, not an empty array.
        /// </summary>
        public int[] navigatepageNums { get; set; }
        public int navigateFirstPage { get; set; }
        public int navigateLastPage { get; set; }
    }

}
