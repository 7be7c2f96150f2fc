// The opening settings dialog (FormOpeningSet's settings button); the first commit calls it but ships
// no file, so it is written from its callers: it edits a copy of the opening options (OpneSetInfo)
// and the opening-family table, and hands them back as m_info on OK.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using WELROREN.DataModel;

namespace WELROREN.Command.FormCmd
{
    /// <summary>
    /// Modal dialog built around the info passed in. The caller's object is only read, and the
    /// edited values come back in m_info.
    /// </summary>
    public class FormOpenSet : Form
    {
        /// <summary>
        /// Stays null until OK is pressed, so after Cancel the caller should keep its own
        /// OpneSetInfo.
        /// </summary>
        public OpneSetInfo m_info;
        private NumericUpDown numHDN;
        private CheckBox checkBw;
        private CheckBox checkWallPz;
        private CheckBox checkHbHole;
        private NumericUpDown numHbHoleDis;
        private CheckBox checkQzHole;
        private NumericUpDown numQzHoleDis;
        /// <summary>
        /// Holds copies of info.lstPara rows. The grid edits these copies, so the caller's list
        /// changes only through m_info.lstPara.
        /// </summary>
        private BindingList<AddTypePara> paras;

        public FormOpenSet(OpneSetInfo info)
        {
            Text = "开洞设置";
            ClientSize = new Size(480, 330);
            // NewNumber clamps the stored value into 0 to 10000 before showing it.
            numHDN = NewNumber(120, 10, info.nHDN);
            checkBw = new CheckBox { Location = new Point(200, 10), AutoSize = true, Text = "保温", Checked = info.isBw };
            checkWallPz = new CheckBox { Location = new Point(300, 10), AutoSize = true, Text = "给墙排布", Checked = info.isWallPz };
            checkHbHole = new CheckBox { Location = new Point(10, 40), AutoSize = true, Text = "楼板洞深(mm)", Checked = info.isHbHole };
            numHbHoleDis = NewNumber(120, 40, info.nHbHoleDis);
            checkQzHole = new CheckBox { Location = new Point(200, 40), AutoSize = true, Text = "墙洞深(mm)", Checked = info.isQzHole };
            numQzHoleDis = NewNumber(310, 40, info.nQzHoleDis);
            // The table is edited on copies, so Cancel leaves the caller's list untouched.
            paras = new BindingList<AddTypePara>(info.lstPara.Select(p => new AddTypePara { Opens = p.Opens, Lines = p.Lines, Familys = p.Familys, FamilyTypes = p.FamilyTypes }).ToList());
            // The grid binds to paras, so edits in its cells are written straight into the copied
            // AddTypePara objects.
            DataGridView grid = new DataGridView { Location = new Point(10, 70), Size = new Size(460, 220), DataSource = paras };
            Button ok = new Button { Location = new Point(310, 298), Text = "确定" };
            Button cancel = new Button { Location = new Point(395, 298), Text = "取消", DialogResult = DialogResult.Cancel };
            ok.Click += buttonOk_Click;
            Controls.AddRange(new Control[]
            {
                new Label { Location = new Point(10, 13), AutoSize = true, Text = "洞口外扩(mm)" }, numHDN, checkBw, checkWallPz,
                checkHbHole, numHbHoleDis, checkQzHole, numQzHoleDis, grid, ok, cancel
            });
            CancelButton = cancel;
        }

        /// <summary>
        /// NumericUpDown throws when Value lies outside Minimum to Maximum, so the value is clamped
        /// first. For example, -50 shows as 0 and 20000 shows as 10000, and pressing OK then
        /// returns the clamped number.
        /// </summary>
        private NumericUpDown NewNumber(int x, int y, int value)
        {
            return new NumericUpDown { Location = new Point(x, y), Width = 70, Maximum = 10000, Value = Math.Max(0, Math.Min(10000, value)) };
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // Builds a new OpneSetInfo instead of changing the one passed to the constructor.
            // lstPara takes the edited copies as a fresh list.
            m_info = new OpneSetInfo
            {
                nHDN = (int)numHDN.Value,
                isBw = checkBw.Checked,
                isWallPz = checkWallPz.Checked,
                isHbHole = checkHbHole.Checked,
                nHbHoleDis = (int)numHbHoleDis.Value,
                isQzHole = checkQzHole.Checked,
                nQzHoleDis = (int)numQzHoleDis.Value,
                lstPara = paras.ToList()
            };
            // Closes the modal form with OK; the caller is expected to read m_info at that point.
            DialogResult = DialogResult.OK;
        }
    }
}
