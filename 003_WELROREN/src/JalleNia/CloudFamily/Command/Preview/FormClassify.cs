// Written from its caller (FormUpdateRfa): picks the category a family is uploaded under. The categories come from
// the server named in the settings (UrlManage.GetCategoryUrl) and are shown as a tree by parentId; OK hands back the
// chosen category's name (selectText) and id (catorId). No answer from the server leaves the tree empty.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using JalleNia.CloudFamily.DataModel;
using JalleNia.CloudFamily.Utils;
using JalleNia.Until;

namespace JalleNia.CloudFamily.Command.Preview
{
    public class FormClassify : Form
    {
        public string selectText;

        public int catorId;

        private readonly TreeView tvClassify = new TreeView();

        // type is the kind of category list; its one caller asks for 1 (family categories), the only list there is.
        public FormClassify(int type)
        {
            tvClassify.Location = new Point(12, 12);
            tvClassify.Size = new Size(300, 360);
            Button btnOk = new Button { Text = "确定", Location = new Point(156, 380) };
            btnOk.Click += btnOk_Click;
            Button btnCancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel, Location = new Point(237, 380) };
            Controls.Add(tvClassify);
            Controls.Add(btnOk);
            Controls.Add(btnCancel);
            CancelButton = btnCancel;
            ClientSize = new Size(324, 415);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            Text = "族分类";
            Load += FormClassify_Load;
        }

        private void FormClassify_Load(object sender, EventArgs e)
        {
            ServerStatusInfo<List<TvNode>> result = null;
            try
            {
                result = JsonHelper.Deserialize<ServerStatusInfo<List<TvNode>>>(CommonHelp.getHtml(UrlManage.GetCategoryUrl()));
            }
            catch (Exception)
            {
            }
            if (result == null || result.code != 200 || result.data == null)
            {
                return;
            }
            Dictionary<int, TreeNode> nodes = new Dictionary<int, TreeNode>();
            foreach (TvNode node in result.data)
            {
                nodes[node.id] = new TreeNode(node.categoryName) { Tag = node };
            }
            foreach (TvNode node in result.data)
            {
                TreeNodeCollection parent = nodes.TryGetValue(node.parentId, out TreeNode p) ? p.Nodes : tvClassify.Nodes;
                parent.Add(nodes[node.id]);
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            if (!(tvClassify.SelectedNode?.Tag is TvNode node))
            {
                return;
            }
            selectText = node.categoryName;
            catorId = node.id;
            DialogResult = DialogResult.OK;
        }
    }
}
