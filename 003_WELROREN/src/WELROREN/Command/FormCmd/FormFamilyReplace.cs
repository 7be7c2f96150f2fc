// The family replace choice that LogicFamilyReplace opens before each replacement; the first commit
// calls it but ships no file, so it is written from that caller: selectIndex 0 replaces the one
// instance picked next, 1 every instance of the picked instance's type.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WELROREN.Command.FormCmd
{
    public class FormFamilyReplace : Form
    {
        public int selectIndex;
        private RadioButton radioOne;
        private RadioButton radioAll;

        public FormFamilyReplace()
        {
            Text = "族替换";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(220, 100);
            radioOne = new RadioButton { Location = new Point(10, 10), AutoSize = true, Text = "替换单个", Checked = true };
            radioAll = new RadioButton { Location = new Point(10, 35), AutoSize = true, Text = "替换同类型全部" };
            Button ok = new Button { Location = new Point(50, 65), Text = "确定" };
            Button cancel = new Button { Location = new Point(135, 65), Text = "取消", DialogResult = DialogResult.Cancel };
            ok.Click += buttonOk_Click;
            Controls.AddRange(new Control[] { radioOne, radioAll, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>Takes the chosen mode and closes with OK.</summary>
        private void buttonOk_Click(object sender, EventArgs e)
        {
            selectIndex = radioOne.Checked ? 0 : 1;
            DialogResult = DialogResult.OK;
        }
    }
}
