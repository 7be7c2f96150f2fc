// Written from its callers (FormUpdateRfa): the dialog that edits a family's description. With the text alone it
// starts from that text; with isTip it shows the text as a hint above an empty box. OK hands the entry back in strInfo.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalleNia.CloudFamily.Command.Preview
{
    public class FormIntroduce : Form
    {
        public string strInfo;

        private readonly TextBox txtInfo = new TextBox();

        public FormIntroduce(string info) : this(info, false)
        {
        }

        public FormIntroduce(string info, bool isTip)
        {
            Label lblTip = new Label { AutoSize = true, Location = new Point(12, 9), Text = isTip ? info : "简介" };
            txtInfo.Multiline = true;
            txtInfo.Location = new Point(12, 30);
            txtInfo.Size = new Size(360, 120);
            txtInfo.Text = isTip ? "" : info;
            Button btnOk = new Button { Text = "确定", Location = new Point(216, 160) };
            btnOk.Click += btnOk_Click;
            Button btnCancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel, Location = new Point(297, 160) };
            Controls.Add(lblTip);
            Controls.Add(txtInfo);
            Controls.Add(btnOk);
            Controls.Add(btnCancel);
            CancelButton = btnCancel;
            ClientSize = new Size(384, 195);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            Text = "族简介";
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            strInfo = txtInfo.Text;
            DialogResult = DialogResult.OK;
        }
    }
}
