// Stand-in for the message box wrapper that ControlJudgement and 003 call and no file holds:
// an information box with the "提示" caption the project's other boxes use.
using System.Windows.Forms;

namespace JalleNia.CloudFamily.Utils
{
    public static class MyMessageBox
    {
        public static DialogResult Information(string text)
        {
            return MessageBox.Show(text, "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
