// The beam height analysis settings (BeamHeightAnalysis command); the first commit calls it but
// ships no file, so it is written from its callers: a table of height bands (upper bound in metres)
// and their colours, handed to LogicBeamHeight as dicColor. Colours are written "RGB r g b", the
// form CommonHelp.getColor reads.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace WELROREN.Command.FormCmd
{
    public class BeamAnalysis : Form
    {
        public Dictionary<double, string> dicColor = new Dictionary<double, string>();
        public DataGridView dataGridView1;

        public BeamAnalysis()
        {
            Text = "梁高分析";
            ClientSize = new Size(260, 240);
            dataGridView1 = new DataGridView { Location = new Point(10, 10), Size = new Size(240, 185), RowHeadersVisible = false };
            dataGridView1.Columns.Add("height", "梁高≤(m)");
            dataGridView1.Columns.Add("color", "颜色");
            dataGridView1.Columns[1].ReadOnly = true;
            dataGridView1.CellDoubleClick += dataGridView1_CellDoubleClick;
            AddBand(0.5, Color.Green);
            AddBand(0.8, Color.Yellow);
            AddBand(1.2, Color.Orange);
            Button ok = new Button { Location = new Point(90, 205), Text = "确定" };
            Button cancel = new Button { Location = new Point(175, 205), Text = "取消", DialogResult = DialogResult.Cancel };
            ok.Click += buttonOk_Click;
            Controls.AddRange(new Control[] { dataGridView1, ok, cancel });
            CancelButton = cancel;
        }

        private void AddBand(double height, Color color)
        {
            int row = dataGridView1.Rows.Add(height, "");
            dataGridView1.Rows[row].Cells[1].Style.BackColor = color;
        }

        private void dataGridView1_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            PickCellColor(dataGridView1, e, 1);
        }

        /// <summary>
        /// A double click on a cell of the colour column lets the user pick that cell's colour.
        /// </summary>
        internal static void PickCellColor(DataGridView grid, DataGridViewCellEventArgs e, int colorColumn)
        {
            if (e.RowIndex < 0 || e.ColumnIndex != colorColumn)
            {
                return;
            }
            DataGridViewCell cell = grid.Rows[e.RowIndex].Cells[colorColumn];
            using (ColorDialog dialog = new ColorDialog { Color = cell.Style.BackColor })
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    cell.Style.BackColor = dialog.Color;
                }
            }
        }

        /// <summary>
        /// Rows without a number are skipped; a height given twice keeps its last colour.
        /// </summary>
        private void buttonOk_Click(object sender, EventArgs e)
        {
            dicColor.Clear();
            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                double height;
                if (row.IsNewRow || !double.TryParse(Convert.ToString(row.Cells[0].Value), out height))
                {
                    continue;
                }
                Color color = row.Cells[1].Style.BackColor;
                dicColor[height] = "RGB " + color.R + " " + color.G + " " + color.B;
            }
            DialogResult = DialogResult.OK;
        }
    }
}
