// The measuring tool window that LogicMeasureTools shows modeless while the user picks points; the
// first commit calls it but ships no file, so it is written from that caller: it shows the running
// length and area and holds the "delete guide lines" choice.
using System.Drawing;
using System.Windows.Forms;

namespace WELROREN.Command.FormCmd
{
    public class FormMeasureTools : Form
    {
        /// <summary>Total length of the picked segments, in metres.</summary>
        public TextBox textBox1;
        /// <summary>Area enclosed by the picked points, in square metres.</summary>
        public TextBox textBox2;
        /// <summary>When ticked, the guide lines drawn while picking are deleted at the end.</summary>
        public CheckBox checkBox1;

        public FormMeasureTools()
        {
            Text = "测量";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ClientSize = new Size(220, 100);
            textBox1 = new TextBox { Location = new Point(90, 10), Width = 120, ReadOnly = true };
            textBox2 = new TextBox { Location = new Point(90, 40), Width = 120, ReadOnly = true };
            checkBox1 = new CheckBox { Location = new Point(10, 70), AutoSize = true, Text = "删除辅助线" };
            Controls.AddRange(new Control[]
            {
                new Label { Location = new Point(10, 13), AutoSize = true, Text = "长度(m)" }, textBox1,
                new Label { Location = new Point(10, 43), AutoSize = true, Text = "面积(m²)" }, textBox2,
                checkBox1
            });
        }
    }
}
