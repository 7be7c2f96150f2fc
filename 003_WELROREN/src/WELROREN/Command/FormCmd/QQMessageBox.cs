// The short notice box LogicAlignment shows when it is done ("对齐完成"); the first commit calls it
// but ships no file, so it is written from that caller: the text with an OK button, and a Cancel
// button when asked for.
using System.Drawing;
using System.Windows.Forms;

namespace QQMessageBoxs
{
    public class QQMessageBox : Form
    {
        public QQMessageBox(string message, bool showCancel)
        {
            Text = "提示";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(240, 90);
            Button ok = new Button { Location = new Point(showCancel ? 70 : 150, 55), Text = "确定", DialogResult = DialogResult.OK };
            Controls.Add(new Label { Location = new Point(12, 15), Size = new Size(216, 35), Text = message });
            Controls.Add(ok);
            AcceptButton = ok;
            if (showCancel)
            {
                Button cancel = new Button { Location = new Point(150, 55), Text = "取消", DialogResult = DialogResult.Cancel };
                Controls.Add(cancel);
                CancelButton = cancel;
            }
        }
    }
}
