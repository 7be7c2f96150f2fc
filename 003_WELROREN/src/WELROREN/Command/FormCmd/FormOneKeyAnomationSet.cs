// The label settings of the one-key annotation window (FormOneKeyAnnnomation's settings button); the
// first commit calls it but ships no file, so it is written from its callers: which parts each duct,
// pipe and cable tray label shows, the level position, the label style and the font size, handed
// back as infoSet (every switch 1 = shown, 0 = not).
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WELROREN.Command.FormCmd
{
    /// <summary>
    /// Modal dialog: the caller reads infoSet only after ShowDialog returns OK. Cancel, Esc or
    /// closing the window leaves infoSet null.
    /// </summary>
    public class FormOneKeyAnomationSet : Form
    {
        /// <summary>
        /// Stays null until buttonOk_Click builds it. Each OK press replaces it with a new object
        /// rather than updating the old one.
        /// </summary>
        public InfoSet infoSet;
        /// <summary>
        /// Item order in each of the three lists fixes the index that buttonOk_Click reads for each
        /// field. Inserting or reordering items shifts every field after that point.
        /// </summary>
        private CheckedListBox listDuct;
        private CheckedListBox listPipe;
        private CheckedListBox listCable;
        private NumericUpDown numStyle;
        private NumericUpDown numFontSize;

        public FormOneKeyAnomationSet()
        {
            Text = "标注设置";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ClientSize = new Size(470, 230);
            // Ticked as the annotation window's defaults; the last item is the level position
            // (ticked = 1).
            listDuct = NewList(10, "风管", new[] { "系统", "系统缩写", "尺寸", "风量", "风速", "编号", "标高", "标高位置" }, new[] { 1, 1, 1, 1, 1, 0, 1, 1 });
            // Pipes start with only the size part (index 2) ticked. The level position (index 5)
            // starts unticked, so it returns 0.
            listPipe = NewList(165, "水管", new[] { "系统", "系统缩写", "尺寸", "编号", "标高", "标高位置" }, new[] { 0, 0, 1, 0, 0, 0 });
            listCable = NewList(320, "桥架", new[] { "系统", "尺寸", "颜色样式", "标高", "标高位置" }, new[] { 1, 1, 1, 1, 0 });
            // NumericUpDown keeps its default range of 0 to 100, so the style starts at 1 and the
            // font size at 3, both within that range.
            numStyle = new NumericUpDown { Location = new Point(60, 195), Width = 50, Value = 1 };
            numFontSize = new NumericUpDown { Location = new Point(180, 195), Width = 50, Value = 3 };
            // The OK button has no DialogResult of its own. The dialog closes only because
            // buttonOk_Click assigns DialogResult after building infoSet.
            Button ok = new Button { Location = new Point(300, 195), Text = "确定" };
            Button cancel = new Button { Location = new Point(385, 195), Text = "取消", DialogResult = DialogResult.Cancel };
            ok.Click += buttonOk_Click;
            Controls.AddRange(new Control[]
            {
                new Label { Location = new Point(10, 198), AutoSize = true, Text = "样式" }, numStyle,
                new Label { Location = new Point(130, 198), AutoSize = true, Text = "字号" }, numFontSize, ok, cancel
            });
            // Makes Esc behave like the Cancel button.
            CancelButton = cancel;
        }

        /// <summary>
        /// Places the title label at (x, 10) and the list below it at (x, 30). The ticks array
        /// needs at least as many entries as items, otherwise ticks[i] throws. CheckOnClick lets a
        /// single click toggle a tick.
        /// </summary>
        private CheckedListBox NewList(int x, string title, string[] items, int[] ticks)
        {
            CheckedListBox list = new CheckedListBox { Location = new Point(x, 30), Size = new Size(140, 155), CheckOnClick = true };
            for (int i = 0; i < items.Length; i++)
            {
                list.Items.Add(items[i], ticks[i] == 1);
            }
            Controls.Add(new Label { Location = new Point(x, 10), AutoSize = true, Text = title });
            Controls.Add(list);
            return list;
        }

        /// <summary>
        /// Turns a tick into the 1/0 switch the settings use. For example, listDuct index 5 ("编号")
        /// starts unticked, so isNum is 0 unless the user ticks it.
        /// </summary>
        private static int On(CheckedListBox list, int index)
        {
            return list.GetItemChecked(index) ? 1 : 0;
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // Each field reads a fixed index in its list. The last index of each list is the level
            // position and goes into strLevel rather than an is-switch.
            infoSet = new InfoSet
            {
                info1 = new DuctInfoSet
                {
                    isSystem = On(listDuct, 0), isSystemSx = On(listDuct, 1), isSize = On(listDuct, 2), isDuctL = On(listDuct, 3),
                    isDuctSpeed = On(listDuct, 4), isNum = On(listDuct, 5), isLevel = On(listDuct, 6), strLevel = On(listDuct, 7)
                },
                info2 = new PipeInfoSet
                {
                    isSystem = On(listPipe, 0), isSystemSx = On(listPipe, 1), isSize = On(listPipe, 2),
                    isNum = On(listPipe, 3), isLevel = On(listPipe, 4), strLevel = On(listPipe, 5)
                },
                info3 = new CableInfoSet
                {
                    isSystem = On(listCable, 0), isSize = On(listCable, 1), isYsStyle = On(listCable, 2),
                    isLevel = On(listCable, 3), strLevel = On(listCable, 4)
                },
                nStyle = (int)numStyle.Value,
                nFontSize = (int)numFontSize.Value
            };
            // Assigning DialogResult on a modal form closes it and makes ShowDialog return OK.
            DialogResult = DialogResult.OK;
        }
    }
}
