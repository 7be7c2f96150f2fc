using System.Windows.Forms;

namespace TelviNex
{
    /// <summary>
    /// The small tool window shown beside the line jig while lines are drawn; it is the jig's user
    /// form.
    /// </summary>
    public class LineJigForm : Form
    {
        public LineJigForm()
        {
            Text = "绘制直线";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            ClientSize = new System.Drawing.Size(160, 40);
        }
    }
}
