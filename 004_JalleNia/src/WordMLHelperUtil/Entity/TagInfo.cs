namespace WordMLHelperUtil.Entity
{
    /// <summary>
    /// One fill area of the template, written there as {TagTips}. A tag that stands in a table
    /// carries that table's layout in Tbl, and the contents added to its cells are written into it.
    /// </summary>
    public class TagInfo
    {
        public string TagTips { get; set; }

        public TableStructureInfo Tbl { get; set; }
    }
}
