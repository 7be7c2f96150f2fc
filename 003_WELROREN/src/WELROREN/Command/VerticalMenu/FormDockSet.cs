// Written from its caller (CollideMenu.btnSet_Click): the settings dialog of the clash pane's height rules. It lists
// the stored rules (system name, lowest and highest height in mm), lets them be edited, and on OK stores them and
// hands them back in lstInfos.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using WELROREN.Utils;

namespace WELROREN.Agent.VerticalMenu
{
    public class FormDockSet : Form
    {
        public List<RuleInfo> lstInfos = new List<RuleInfo>();

        private readonly DataGridView dgvRules = new DataGridView();

        public FormDockSet()
        {
            dgvRules.Columns.Add("strSystem", "系统类型");
            dgvRules.Columns.Add("minHeight", "最低高度");
            dgvRules.Columns.Add("maxHeight", "最高高度");
            dgvRules.Dock = DockStyle.Top;
            dgvRules.Height = 260;
            foreach (RuleInfo rule in new SqlLiteHelp().GetRuleInfo())
            {
                dgvRules.Rows.Add(rule.strSystem, rule.minHeight, rule.maxHeight);
            }
            Button btnOk = new Button { Text = "确定", Location = new Point(230, 270) };
            btnOk.Click += btnOk_Click;
            Button btnCancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel, Location = new Point(315, 270) };
            Controls.Add(dgvRules);
            Controls.Add(btnOk);
            Controls.Add(btnCancel);
            CancelButton = btnCancel;
            ClientSize = new Size(400, 300);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "碰撞设置";
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            lstInfos.Clear();
            foreach (DataGridViewRow row in dgvRules.Rows)
            {
                if (row.IsNewRow || row.Cells[0].Value == null)
                {
                    continue;
                }
                lstInfos.Add(new RuleInfo
                {
                    strSystem = row.Cells[0].Value.ToString(),
                    minHeight = Convert.ToInt32(row.Cells[1].Value),
                    maxHeight = Convert.ToInt32(row.Cells[2].Value)
                });
            }
            new SqlLiteHelp().Update(lstInfos);
            DialogResult = DialogResult.OK;
        }
    }
}
