// Written from its caller (FormMyProject): the paging bar under each family list. DrawControl shows the page and the
// record count the list's request gave; first/previous/next/last set PageIndex and raise OnPageChanged, whose handler
// requests that page and draws the bar again.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalleNia.CloudFamily.Utils.CustomControls
{
    public class Pager2 : UserControl
    {
        public event EventHandler OnPageChanged;

        public int PageIndex { get; set; } = 1;

        public int PageSize { get; set; } = 40;

        public int RecordCount { get; set; }

        public int PageCount => Math.Max(1, (RecordCount + PageSize - 1) / PageSize);

        private readonly Label lblInfo = new Label { AutoSize = true, Margin = new Padding(3, 8, 3, 3) };

        private readonly Button btnFirst, btnPrev, btnNext, btnLast;

        public Pager2()
        {
            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill };
            btnFirst = AddButton(panel, "首页", () => 1);
            btnPrev = AddButton(panel, "上一页", () => PageIndex - 1);
            btnNext = AddButton(panel, "下一页", () => PageIndex + 1);
            btnLast = AddButton(panel, "末页", () => PageCount);
            panel.Controls.Add(lblInfo);
            Controls.Add(panel);
            DrawControl(0);
        }

        private Button AddButton(FlowLayoutPanel panel, string text, Func<int> page)
        {
            Button button = new Button { Text = text, AutoSize = true };
            button.Click += (s, e) =>
            {
                PageIndex = Math.Max(1, Math.Min(page(), PageCount));
                OnPageChanged?.Invoke(this, EventArgs.Empty);
            };
            panel.Controls.Add(button);
            return button;
        }

        public void DrawControl(int count)
        {
            RecordCount = count;
            lblInfo.Text = string.Format("第 {0}/{1} 页，共 {2} 条", PageIndex, PageCount, RecordCount);
            btnFirst.Enabled = btnPrev.Enabled = PageIndex > 1;
            btnNext.Enabled = btnLast.Enabled = PageIndex < PageCount;
        }
    }
}
