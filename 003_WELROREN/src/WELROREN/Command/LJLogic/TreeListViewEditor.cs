/*
 * Static helpers that build a TreeListView tree: items go either onto the control's root
 * collection or under an existing item, and text columns are then appended to them as subitems.
 * Each new item gets the given name, image index and check state and is expanded before being
 * attached.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace WELROREN.Command.LJLogic
{
    public class TreeListViewEditor
    {
        /// <summary>
        /// 在根位置添加item
        /// </summary>
        /// <param name="name"></param>
        /// <param name="imageIndex"></param>
        /// <returns></returns>
        public static TreeListViewItem AddRootItem(string name, int imageIndex, bool isChecked, TreeListView parent)
        {
            TreeListViewItem item = new TreeListViewItem(name, imageIndex);
            item.Checked = isChecked;
            item.Expand();
            parent.Items.Add(item);
            return item;
        }

        public static TreeListViewItem AddItem(string name, int imageIndex, bool isChecked, TreeListViewItem parent)
        {
            TreeListViewItem item = new TreeListViewItem(name, imageIndex);
            item.Checked = isChecked;
            item.Expand();
            parent.Items.Add(item);
            return item;
        }
        /// <summary>
        /// 添加列
        /// </summary>
        /// <param name="value"></param>
        /// <param name="parent"></param>
        public static ListViewItem.ListViewSubItem AddColumnItem(string value, TreeListViewItem parent)
        {
            // Appends after any subitems already present, so the order of calls decides which
            // column a value fills.
            var item = parent.SubItems.Add(value);
            return item;
        }
        /// <summary>
        /// 添加列
        /// </summary>
        /// <param name="values"></param>
        /// <param name="parent"></param>
        public static void AddColumnItems(List<string> values, int startIndex, TreeListViewItem parent)
        {
            // Values before startIndex are skipped: ["a","b","c"] with startIndex 1 adds "b" then
            // "c"; a startIndex at or past Count adds nothing.
            for (var i = startIndex; i < values.Count; i++)
            {
                var value = values[i];
                AddColumnItem(value, parent);
            }
        }
    }
}
