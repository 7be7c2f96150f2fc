/*
 * Provides WinForms TreeView helpers: depth-first lookup of nodes by Text, singly or as a path of
 * names, collection of leaves, node creation with a Tag value, and custom drawing of the selected
 * and focused node. The lookups share one rule from the single-node search: a node matches its own
 * Text only when it has no children, but any descendant can match. The path lookup chains that
 * search, starting each name below the previous match.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace JalleNia.CloudFamily.Utils
{
    public class TreeViewTools
    {
        /// <summary>
        /// 获取选择的节点
        /// </summary>
        /// <param name="tv"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static TreeNode GetSelectedNode(TreeView tv, string[] name)
        {
            // Each root is tried in order. An empty name array skips every root and returns null.
            TreeNode tn = null;
            foreach (TreeNode node in tv.Nodes)
            {
                if (name.Count() <= 0)
                {
                    continue;
                }

                TreeNode findTn = node;
                int i = 0;
                for (; i < name.Count(); i++)
                {
                    if (findTn == null)
                    {
                        continue;
                    }
                    else
                    {
                        // The next name is searched anywhere below the current match, not only
                        // among its direct children. With Root→A→B→C, the names {"A","C"} return
                        // C.
                        tn = GetSelectedNode(findTn, name[i]);
                        if (tn != null)
                        {
                            findTn = tn;
                        }
                        else
                        {
                            break;
                        }
                    }
                }

                // Only a fully matched path stops the scan. A partial match leaves tn null and
                // moves on to the next root.
                if (i == name.Count())
                {
                    if (tn != null)
                    {
                        break;
                    }
                }
            }

            return tn;
        }

        /// <summary>
        /// 获取树节点下的所有叶子节点
        /// </summary>
        /// <param name="tn"></param>
        /// <returns></returns>
        public static List<TreeNode> GetAllChildNode(TreeNode tn)
        {
            List<TreeNode> result = new List<TreeNode>();
            // A leaf, the start node included, returns itself. Other nodes return their leaves
            // from left to right, and null gives an empty list.
            if (tn == null)
            {
                return result;
            }

            if (tn.Nodes == null || tn.Nodes.Count < 1)
            {
                result.Add(tn);
            }
            else
            {
                foreach (TreeNode item in tn.Nodes)
                {
                    result.AddRange(GetAllChildNode(item));
                }
            }

            return result;
        }

        /// <summary>
        /// 获取选择的节点
        /// </summary>
        /// <param name="tn"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static TreeNode GetSelectedNode(TreeNode tn, string name)
        {
            TreeNode ntCh = null;
            if (tn == null)
            {
                return ntCh;
            }

            // A matching node that has children is not returned itself. The search continues into
            // its subtree instead.
            if (tn.Text == name && tn.GetNodeCount(true) == 0)
            {
                return tn;
            }

            foreach (TreeNode child in tn.Nodes)
            {
                // A matching direct child wins before its own subtree is searched. An earlier
                // sibling's whole subtree is still searched before any later sibling.
                if (child.Text == name)
                {
                    ntCh = child;
                    break;
                }
                else
                {
                    ntCh = GetSelectedNode(child, name);
                    if (ntCh != null)
                    {
                        break;
                    }
                }
            }
            return ntCh;
        }

        /// <summary>
        /// 递归获取树表中名称匹配的第一个节点
        /// </summary>
        /// <param name="tv"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static TreeNode GetSelectedNode(TreeView tv, string name)
        {
            TreeNode tn = null;
            // Returns the first match across the roots in order, or null when there is none.
            foreach (TreeNode node in tv.Nodes)
            {
                if (node == null)
                {
                    continue;
                }

                tn = GetSelectedNode(node, name);
                if (tn != null)
                {
                    break;
                }
            }

            return tn;
        }
      

        public static TreeNode GetFirstNode(TreeNode tn)
        {
            TreeNode result = null;
            if (tn == null)
            {

            }
            else
            {
                // Follows the first child down to a leaf. Because every non-null node yields a
                // result, the loop always stops at the first child. Null input returns null.
                if (tn.Nodes == null || tn.Nodes.Count < 1)
                {
                    result = tn;
                }
                else
                {
                    foreach (TreeNode item in tn.Nodes)
                    {
                        result = GetFirstNode(item);
                        if (result != null)
                        {
                            break;
                        }
                    }
                }
            }

            return result;
        }

        public static TreeNode CreatTreeViewNode(string nodeText, string nodeValue)
        {
            // The value is kept in Tag, so callers read it back by casting Tag to string.
            TreeNode tn = new TreeNode();
            tn.Text = nodeText;
            tn.Tag = nodeValue;
            return tn;
        }

        private static void TreeView_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            // Default drawing stays enabled for every node. The selected branch adds a dark blue
            // fill and white text.
            e.DrawDefault = true;
            // If the node is selected
            if ((e.State & TreeNodeStates.Selected) != 0)
            {
                e.Graphics.FillRectangle(System.Drawing.Brushes.DarkBlue, e.Node.Bounds);

                // Retrieve the node font. If the node font has not been set,
                // use the TreeView font.
                var font = ((TreeNode)e.Node).NodeFont ?? ((TreeView)sender).Font;

                // Draw the node text.
                e.Graphics.DrawString(e.Node.Text, font, System.Drawing.Brushes.White,
                    System.Drawing.Rectangle.Inflate(e.Bounds, 2, 0));
            }
            else
            {
                e.DrawDefault = true;
                
            }

            // If the focus the TreeView control,
            if ((e.State & TreeNodeStates.Focused) != 0)
            {
                using (System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Color.Black))
                {
                    pen.DashStyle = DashStyle.Dot;

                    // Create a rectangle by resizing the node bounds,
                    // leaving some room between the node text
                   System.Drawing.Rectangle rect = e.Node.Bounds;
                    // DrawRectangle covers one pixel more than the width and height given, so
                    // shrinking by one keeps the dotted outline inside the node bounds.
                    rect.Size = new System.Drawing.Size(rect.Width - 1, rect.Height - 1);

                    // Draw the focus rectangle.
                    e.Graphics.DrawRectangle(pen, rect);
                }
            }
        }

        public static void SetTreeViewFocus(TreeView tv)
        {
            // HideSelection false keeps the selection visible when the tree loses focus, and
            // OwnerDrawText is what makes DrawNode fire. Each call adds another subscription, so
            // calling it twice on one tree runs the handler twice per node.
            tv.HideSelection = false;
            tv.DrawMode = TreeViewDrawMode.OwnerDrawText;
            // Attach event handlers.
            tv.DrawNode += TreeView_DrawNode;
        }

    }
}
