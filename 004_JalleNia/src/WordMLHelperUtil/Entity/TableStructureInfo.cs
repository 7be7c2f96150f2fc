using System.Collections.Generic;

namespace WordMLHelperUtil.Entity
{
    /// <summary>
    /// The rows and cells of a template table; [row, column] gives the cell that takes contents.
    /// </summary>
    public class TableStructureInfo
    {
        public List<RowStructureInfo> Rows { get; } = new List<RowStructureInfo>();

        public CellStructureInfo this[int row, int column] => Rows[row].Cells[column];
    }

    public class RowStructureInfo
    {
        public List<CellStructureInfo> Cells { get; } = new List<CellStructureInfo>();
    }

    public class CellStructureInfo
    {
        /// <summary>
        /// TxtInfo and ImgInfo items, written in the order they were added.
        /// </summary>
        public List<object> Contents { get; } = new List<object>();

        public void AddContent(object content)
        {
            Contents.Add(content);
        }
    }
}
