// The family library browser (cmdFamilyManager); the first commit calls it but ships no file, so it
// is written from that caller: a tree of the family files under the library folder
// (Product.FamilyLocation), filled once into the caller's root node so every reopening shows the
// same tree. OK hands over the chosen file (FamilyFilePath, FamilyName); "我的项目" closes with Abort,
// which the caller takes to open the project families instead.
using System;
using System.IO;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using JalleNia.CloudFamily.DataModel;
using JalleNia.CloudFamily.Utils;
using Form = System.Windows.Forms.Form;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace WELROREN.Command.FormCmd
{
    public class FormFamilyManager : Form
    {
        public string FamilyFilePath;
        public string FamilyName;
        public TreeView treeView1;

        public FormFamilyManager(TreeNode nodeTree, ExternalCommandData commandData, UIApplication uiApp, int versionNumber, string account, ProjectInfos projectInfos)
        {
            Text = "族库";
            ClientSize = new Size(320, 420);
            if (nodeTree.Nodes.Count == 0 && Directory.Exists(Product.FamilyLocation))
            {
                AddFolder(nodeTree, Product.FamilyLocation);
            }
            treeView1 = new TreeView { Location = new Point(10, 10), Size = new Size(300, 365) };
            treeView1.Nodes.Add(nodeTree);
            nodeTree.Expand();
            treeView1.NodeMouseDoubleClick += buttonOk_Click;
            Button ok = new Button { Location = new Point(10, 385), Text = "确定" };
            Button project = new Button { Location = new Point(95, 385), Text = "我的项目", DialogResult = DialogResult.Abort };
            Button cancel = new Button { Location = new Point(235, 385), Text = "取消", DialogResult = DialogResult.Cancel };
            ok.Click += buttonOk_Click;
            Controls.AddRange(new Control[] { treeView1, ok, project, cancel });
            CancelButton = cancel;
            // The caller keeps the root node for the next opening; it leaves this tree when closed.
            FormClosed += (s, e) => treeView1.Nodes.Remove(nodeTree);
        }

        private static void AddFolder(TreeNode parent, string dir)
        {
            foreach (string sub in Directory.GetDirectories(dir))
            {
                TreeNode node = new TreeNode(Path.GetFileName(sub));
                AddFolder(node, sub);
                parent.Nodes.Add(node);
            }
            foreach (string file in Directory.GetFiles(dir, "*.rfa"))
            {
                parent.Nodes.Add(new TreeNode(Path.GetFileNameWithoutExtension(file)) { Tag = file });
            }
        }

        /// <summary>Only a family file node closes the dialog; folders do nothing.</summary>
        private void buttonOk_Click(object sender, EventArgs e)
        {
            string file = treeView1.SelectedNode?.Tag as string;
            if (file == null)
            {
                return;
            }
            FamilyFilePath = file;
            FamilyName = Path.GetFileNameWithoutExtension(file);
            DialogResult = DialogResult.OK;
        }
    }
}
