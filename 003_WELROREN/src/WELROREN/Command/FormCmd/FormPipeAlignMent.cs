/*
 * Settings window for aligning pipe-like Revit elements: it gathers the user's choices into a
 * FormInfo or an alignment name and signals Revit's main window with Esc keystrokes. The
 * constructor fills the combo boxes and restores six saved values while the boss flag is false, so
 * the change handlers stay inert until it finishes. After that, every option change, icon click or
 * close sets the public status code and then calls SendKey. Closing the window saves the choices
 * back to history under the window title.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Runtime.InteropServices;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit;
using WELROREN.Utils;


namespace WELROREN.Command.FormCmd
{
    public partial class FormPipeAlignMent : System.Windows.Forms.Form
    {
        /// <summary>
        /// Read when the level list is filled and again each time GetElevation looks up the chosen
        /// level.
        /// </summary>
        Document doc;
        /// <summary>
        /// While false, every CheckedChanged handler does nothing, so the defaults and restored
        /// history set in the constructor neither send Esc nor swap the group boxes.
        /// </summary>
        bool boss = false;
        /// <summary>
        /// Set just before each SendKey call to record which action sent the Esc: 1 for the 单个调整
        /// icon, 2 for the 取消 icon, 3 for a mode or position change, 0 on close.
        /// </summary>
        public int status = 0;

        public FormPipeAlignMent(Autodesk.Revit.DB.Document mdoc)
        {
            InitializeComponent();

            this.doc = mdoc;

            this.comboBox1.Items.Clear();
            this.comboBox1.Items.Add("居底");
            this.comboBox1.Items.Add("居中");
            this.comboBox1.Items.Add("居中偏移");
            this.comboBox1.Items.Add("居顶");
            this.comboBox1.SelectedIndex = 0;

            boss = false;

            // Only level names are kept here; GetElevation finds the Level again by matching this
            // name.
            FilteredElementCollector col = new FilteredElementCollector(doc);
            ICollection<Element> listlevel = col.OfClass(typeof(Level)).ToElements().ToList();
            foreach (Element e in listlevel)
            {
                Level eR = e as Level;
                comboLevels.Items.Add(e.Name);
            }

            // Requires at least one Level in the document; with none the list is empty and setting
            // index 0 throws ArgumentOutOfRangeException.
            comboLevels.SelectedIndex = 0;

            groupBox3.Enabled = true;
            // Starts in auto mode: groupBox3 (the position buttons) is enabled and groupBox5 (the
            // manual combos and text boxes) is disabled.
            groupBox5.Enabled = false;

            this.comboBox3.SelectedIndex = 0;
            this.rbtnPipeGroup.Checked = true;

            this.txtEndEle.Enabled = false;
            this.txtTopEle.Enabled = false;

            // History is keyed by the window title; anything other than exactly six entries is
            // ignored and the defaults above stay in place.
            List<string> history = SqlLiteHelp.GetHistory(this.Text);
            // Entry order matches FormClosed: group or single, auto or manual, position code,
            // offset, end elevation, top elevation.
            if (history.Count() == 6)
            {
                if (history[0] == "是") this.rbtnPipeGroup.Checked = true;
                else this.rbtnSinglePipe.Checked = true;

                if (history[1] == "是")
                {
                    this.rbtnAutoAdjust.Checked = true;
                    this.rbtnManualAdjust.Checked = false;
                    this.groupBox3.Enabled = true;
                    this.groupBox5.Enabled = false;
                }
                else
                {
                    this.rbtnManualAdjust.Checked = true;
                    this.rbtnAutoAdjust.Checked = false;
                    this.groupBox3.Enabled = false;
                    this.groupBox5.Enabled = true;
                }

                // Position codes: 是 bottom, 否 mid-offset, 中心 middle, 居顶 top; any other value
                // leaves the default 居中 button checked.
                if (history[2] == "是") this.rbtnBottom.Checked = true;
                if (history[2] == "否") this.rbtnMidOffset.Checked = true;
                if (history[2] == "中心") this.rbtnMiddle.Checked = true;
                if (history[2] == "居顶") this.rbtnTop.Checked = true;
                this.txtOffset.Text = history[3];
                this.txtEndEle.Text = history[4];
                this.txtTopEle.Text = history[5];
            }
            boss = true;
        }

        private void FormPipeAlignMent_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Character 27 is Esc; KeyPreview is set on the form, so the key reaches this handler
            // even when a child control has focus. Closing runs FormClosed, which saves history.
            if (e.KeyChar == (char)27)
            {
                this.Close();
            }
        }

        public string GetSelectInfoType()
        {
            // Auto mode reads the position buttons; manual mode uses the main combo. If no
            // position button is checked, 居中 is returned. The names are the ones LogicAlignment
            // switches on: 居底 LowAlign, 居中 MidAlign, 居中偏移 (the sideways move) AlignSide,
            // 居顶 TopAlign, in comboBox1's item order.
            string[] types = { "LowAlign", "MidAlign", "AlignSide", "TopAlign" };
            if (rbtnAutoAdjust.Checked)
            {
                if (rbtnBottom.Checked) return types[0];
                if (rbtnMidOffset.Checked) return types[2];
                if (rbtnMiddle.Checked) return types[1];
                if (rbtnTop.Checked) return types[3];
            }
            else
            {
                return types[comboBox1.SelectedIndex];
            }
            return types[1];
        }

        #region Win32
        /// <summary>
        /// 调用：传输信息
        /// </summary>
        [DllImport(@"user32.dll", EntryPoint = "SendMessageA")]
        public static extern int SendMessage(IntPtr hwnd, int wMsg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern void keybd_event(
         byte bVk, //虚拟关键字
         byte bScan, // 一般为0
         int dwFlags, // 这里是整数类型 0 为按下，2为释放
         int dwExtraInfo // 这里是整数类型 一般情况下设成为 0
        );
        #endregion
        /// <summary>
        /// 向Revit发送ESC
        /// </summary>
        private void SendKey()
        {
            // Does nothing when no Revit window handle is held, so status changes still happen but
            // no keystroke is sent.
            if (WELROREN.Command.Comprehensive.PipeAlignmentEx.wndRevit != null)
            {

                byte chVirtualKey = 27; //虚拟键盘码27
                int nScanCode = 0;  //按下
                int dwFlgs = 2;// KEYUP          
                int dwKeyDown = 7;

                // Message code 7 goes to the Revit window first, then a synthetic Esc press (flag
                // 0) and release (flag 2) are injected into the input stream.
                SendMessage(WELROREN.Command.Comprehensive.PipeAlignmentEx.wndRevit.Handle, dwKeyDown, IntPtr.Zero, IntPtr.Zero);
                keybd_event(chVirtualKey, 0, nScanCode, 0);
                keybd_event(chVirtualKey, 0, dwFlgs, 0);
            }
        }

        private void pictureBox1_Click(object sender, EventArgs e)
        {
            this.status = 1;
            SendKey();
        }

        private void pictureBox3_Click(object sender, EventArgs e)
        {
            this.status = 2;
            SendKey();
        }

        private void FormPipeAlignMent_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Builds the history list in the same order the constructor reads it back.
            List<string> list = new List<string>();
            if (rbtnPipeGroup.Checked) list.Add("是");
            else list.Add("否");

            if (rbtnAutoAdjust.Checked) list.Add("是");
            else list.Add("否");

            // At most one of these adds an entry; if no position button is checked, only five
            // values are saved and the next load's count check skips restoring history.
            if (rbtnBottom.Checked) list.Add("是");
            if (rbtnMidOffset.Checked) list.Add("否");
            if (rbtnMiddle.Checked) list.Add("中心");
            if (rbtnTop.Checked) list.Add("居顶");
            list.Add(this.txtOffset.Text);
            list.Add(this.txtEndEle.Text);
            list.Add(this.txtTopEle.Text);
            SqlLiteHelp.WriteHistoryData(this.Text, list);
            status = 0;
            SendKey();
        }

        private void rbtnManualAdjust_CheckedChanged(object sender, EventArgs e)
        {
            // The boss guard keeps this from acting while the constructor is setting up the
            // buttons.
            if (rbtnManualAdjust.Checked && boss)
            {
                 rbtnAutoAdjust.Checked = false;
                this.groupBox3.Enabled = false;
                this.groupBox5.Enabled = true;
            }
        }

        private void rbtnAutoAdjust_CheckedChanged(object sender, EventArgs e)
        {
            if (rbtnAutoAdjust.Checked && boss)
            {
                rbtnManualAdjust.Checked = false;
                this.groupBox3.Enabled = true;
                this.groupBox5.Enabled = false;
            }
        }
        /// <summary>
        /// 检测副偏移量
        /// </summary>
        private void txtOffset_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // Checks only that the text is an int. Any failure, including empty text, "-",
                // "1.5" or a value past int.MaxValue, resets the box to "0". That reset fires this
                // handler once more, and the second pass parses cleanly.
                int offset = int.Parse(this.txtOffset.Text);
            }
            catch
            {
                this.txtOffset.Text = "0";
            }
        }
        /// <summary>
        /// 获取指定的信息
        /// </summary>
        public FormInfo GetFormInfo()
        {
            FormInfo info = new FormInfo();

            //系统调整类型
            if (rbtnPipeGroup.Checked)
            {
                info.IsH = true;

            }
            else
            {
                info.IsH = false;

            }

            // Auto is the fallback, so the result is true unless manual mode is explicitly
            // checked.
            if (rbtnManualAdjust.Checked) info.IsAuto = false;
            else info.IsAuto = true;

            if (checkBox1.Checked) info.IsDuct = true;
            else info.IsDuct = false;

            if (checkBox2.Checked) info.IsPipe = true;
            else info.IsPipe = false;

            if (checkBox3.Checked) info.IsCableTray = true;
            else info.IsCableTray = false;

            if (checkBox4.Checked) info.IsConduit = true;
            else info.IsConduit = false;

            // Codes 1 to 4 follow the button order bottom, mid-offset, middle, top; if none is
            // checked, nLocation keeps FormInfo's default.
            if (rbtnBottom.Checked)
                info.nLocation = 1;
            else if (rbtnMidOffset.Checked)
                info.nLocation = 2;
            else if (rbtnMiddle.Checked)
                info.nLocation = 3;
            else if (rbtnTop.Checked)
                info.nLocation = 4;

            info.strAlign = comboBox1.Text;

            // These int.Parse calls rely on the TextChanged handlers having already forced each
            // box to valid integer text.
            info.nOffset = int.Parse(this.txtOffset.Text);

            // Only the first entry, 自动调整, gives 0; every other entry of comboBox3 gives 30.
            if (this.comboBox3.Text.Equals("自动调整")) info.bBw = 0;
            else info.bBw = 30;

            info.nTop = int.Parse(this.txtEndEle.Text);
            info.nButton = int.Parse(this.txtTopEle.Text);

            info.dLevel = GetElevation();

            return info;
        }
        /// <summary>
        /// 返回所选标高的高程
        /// </summary>
        /// <returns></returns>
        private double GetElevation()
        {
            FilteredElementCollector col = new FilteredElementCollector(doc);
            ICollection<Element> col2 = col.OfClass(typeof(Level)).ToElements().ToList();

            // Returns the Elevation of the first level whose name equals the combo text, or 0 if
            // no name matches.
            foreach (Element e in col2)
            {
                Level lv = e as Level;

                if (e.Name == comboLevels.Text)
                {
                    return lv.Elevation;
                }
            }
            return 0;
        }

        private void rbtnSinglePipe_CheckedChanged(object sender, EventArgs e)
        {
            if (rbtnSinglePipe.Checked && boss)
            {
                // Single-run mode forces auto mode, which also fires rbtnAutoAdjust_CheckedChanged and
                // swaps the groups, and unlocks the two elevation boxes.
                rbtnAutoAdjust.Checked = true;

                this.txtEndEle.Enabled = true;
                this.txtTopEle.Enabled = true;

                // Code 3 plus Esc marks a mode change; in this single-pipe case it follows the
                // auto switch above.
                this.status = 3;
                SendKey();
            }
        }

        private void rbtnPipeGroup_CheckedChanged(object sender, EventArgs e)
        {
            if (rbtnPipeGroup.Checked && boss)
            {
                // Group mode forces manual mode, whose handler disables groupBox3 and enables
                // groupBox5; the elevation boxes are then locked again.
                rbtnManualAdjust.Checked = true;

                this.txtEndEle.Enabled = false;
                this.txtTopEle.Enabled = false;

                this.status = 3;
                SendKey();
            }
        }

        private void rbtnBottom_CheckedChanged(object sender, EventArgs e)
        {
            if (this.rbtnBottom.Checked && boss)
            {
                // Each position button sends Esc with code 3 only when it becomes checked; the
                // button being unchecked also fires CheckedChanged but does nothing.
                this.status = 3;
                SendKey();
            }
        }

        private void rbtnMidOffset_CheckedChanged(object sender, EventArgs e)
        {
            if (this.rbtnMidOffset.Checked && boss)
            {
                this.status = 3;
                SendKey();
            }
        }

        private void rbtnMiddle_CheckedChanged(object sender, EventArgs e)
        {
            if (this.rbtnMiddle.Checked && boss)
            {
                this.status = 3;
                SendKey();
            }
        }

        private void rbtnTop_CheckedChanged(object sender, EventArgs e)
        {
            if (this.rbtnTop.Checked && boss)
            {
                this.status = 3;
                SendKey();
            }
        }

		private void txtEndEle_TextChanged(object sender, EventArgs e)
		{
            try
            {
                // Same integer check as txtOffset_TextChanged; this keeps GetFormInfo's parse of
                // this box from throwing.
                int i = int.Parse(this.txtEndEle.Text);
            }
            catch
            {
                txtEndEle.Text = "0";
            }
        }

		private void txtTopEle_TextChanged(object sender, EventArgs e)
		{
            try
            {
                // Same check for the top-elevation box: any text that is not a valid int is
                // replaced with "0".
                int i = int.Parse(this.txtTopEle.Text);
            }
            catch
            {
                txtTopEle.Text = "0";
            }
        }
	}
}
