/*
 * Dialog that collects pipe arrangement options and hands them to callers through public getters.
 * The options are classify or not, spacing or center-line measure, a distance, an outer-wall flag
 * and a divide mode. The constructor restores the last five choices from SqlLiteHelp history keyed
 * by the form's Text, and the FormClosed handler writes them back in the same order. Each option
 * change or image click stores a code in the public status field and then calls
 * RefreshRevitWindow. That method messages the window held in OrderMEPBySpacing.wndRevit and sends
 * an Escape keystroke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Permissions;
using WELROREN.Command.Comprehensive;
using WELROREN.Utils;
using WELROREN.Command.Properties;
using System.Runtime.InteropServices;

namespace WELROREN.Command.FormCmd
{
    public class FormGetPipeSpacing : Form
    {
        /// <summary>
        /// Gate that stays false while the constructor applies restored values, so their
        /// CheckedChanged handlers skip setting status and calling RefreshRevitWindow;
        /// GetSpacingType and GetMode also return their second value while it is false.
        /// </summary>
        private bool bPipeCurves = false;
        /// <summary>
        /// Stays 0 until an action: 3 after any option change, 1 after a pictureBox2 click, 2 after
        /// a pictureBox3 click.
        /// </summary>
        public int status = 0;

        private IContainer components = null;
        private GroupBox groupBoxSpacing;
        private Label labelDistance;
        private TextBox textBoxDistance;
        private RadioButton radioButtonCenterLine;
        private RadioButton radioButtonSpacing;
        private CheckBox checkBoxOuterWall;
        public Label label3;
        private GroupBox groupBoxMode;
        private RadioButton radioButtonNoDivide;
        private RadioButton radioButtonDivide;
        private GroupBox groupBoxPipeType;
        private RadioButton radioButtonNoClassify;
        private RadioButton radioButtonClassify;
        private PictureBox pictureBox3;
        private PictureBox pictureBox2;
        private ToolTip toolTip1;

        [DllImport("user32.dll", EntryPoint = "SendMessageA")]
        public static extern int SendMessage(IntPtr hwnd, int wMsg, IntPtr wParam, IntPtr lParam);
        //引入Windows API
        [DllImport("user32.dll", EntryPoint = "keybd_event")]
        public static extern void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);

        public FormGetPipeSpacing()
        {
            InitializeComponent();
            radioButtonSpacing.Checked = true;
            checkBoxOuterWall.Enabled = false;
            bPipeCurves = false;

            // Entries in order are classify, spacing, distance text, outer wall and divide; any
            // other count leaves the designer defaults, and for the radio pairs a value other than
            // "true" or "false" also keeps the default.
            List<string> list = SqlLiteHelp.GetHistory(Text);
            if (list.Count == 5)
            {
                if (list[0] == "true")
                {
                    radioButtonClassify.Checked = true;
                }
                if (list[0] == "false")
                {
                    radioButtonNoClassify.Checked = true;
                }
                if (list[1] == "true")
                {
                    radioButtonSpacing.Checked = true;
                }
                if (list[1] == "false")
                {
                    // Checking this runs radioButtonCenterLine_CheckedChanged, which re-enables
                    // checkBoxOuterWall even though the constructor disabled it, because only the
                    // status part of that handler is gated.
                    radioButtonCenterLine.Checked = true;
                }

                textBoxDistance.Text = list[2];
                // Any value but "true" clears the box.
                if (list[3] == "true")
                    checkBoxOuterWall.Checked = true;
                else
                    checkBoxOuterWall.Checked = false;

                if (list[4] == "true")
                    radioButtonDivide.Checked = true;
                if (list[4] == "false")
                    radioButtonNoDivide.Checked = true;
            }

            // Opening the gate only now keeps the restore above from reporting status 3.
            bPipeCurves = true;
        }

        private void RefreshRevitWindow()
        {
            if (OrderMEPBySpacing.wndRevit != null)
            {
                // Sends the message to the stored handle, then presses and releases Escape (flag 0
                // is key down, 2 is key up); nothing happens while the holder's wndRevit is null.
                byte VK_ESCAPE = 27;
                int KEYEVENTF_EXTENDEDKEY = 0;
                int KEYEVENTF_KEYUP = 2;
                int WM_CLOSE = 0x0007;
                SendMessage(OrderMEPBySpacing.wndRevit.Handle, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
                keybd_event(VK_ESCAPE, 0, KEYEVENTF_EXTENDEDKEY, 0);
                keybd_event(VK_ESCAPE, 0, KEYEVENTF_KEYUP, 0);
            }
        }
        // 点击间距选项
        private void radioButtonSpacing_CheckedChanged(object sender, EventArgs e)
        {
            // The outer-wall option is offered only for center-line measuring, and the center-line
            // handler turns it back on.
            checkBoxOuterWall.Enabled = false;
            if (radioButtonSpacing.Checked && bPipeCurves)
            {
                status = 3;
                RefreshRevitWindow();
            }
        }
        // 点击中心线
        private void radioButtonCenterLine_CheckedChanged(object sender, EventArgs e)
        {
            checkBoxOuterWall.Enabled = true;
            if (radioButtonCenterLine.Checked && bPipeCurves)
            {
                status = 3;
                RefreshRevitWindow();
            }
        }

        // 点击拉动间距
        private void radioButtonDivide_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButtonDivide.Checked && bPipeCurves)
            {
                label3.Text = "拉动管道可等分";
                status = 3;
                RefreshRevitWindow();
            }
        }
        // 点击拉动间距
        private void radioButtonNoDivide_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButtonNoDivide.Checked && bPipeCurves)
            {
                label3.Text = "管道不等分可等间距";
                status = 3;
                RefreshRevitWindow();
            }
        }

        // ------------ 处理管道分类

        private void radioButtonClassify_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButtonClassify.Checked && bPipeCurves)
            {
                status = 3;
                RefreshRevitWindow();
            }
        }

        private void radioButtonNoClassify_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButtonNoClassify.Checked && bPipeCurves)
            {
                status = 3;
                RefreshRevitWindow();
            }
        }

        private void pictureBox2_Click(object sender, EventArgs e)
        {
            status = 1;
            RefreshRevitWindow();
        }

        private void pictureBox3_Click(object sender, EventArgs e)
        {
            status = 2;
            RefreshRevitWindow();
        }
        // =========================================  Button
        private void button1_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }


        public bool GetBw()
        {
            return checkBoxOuterWall.Checked;
        }


        public int GetSpacingType()
        {

            // Returns 0 for spacing measure and 1 for center line.
            if (radioButtonSpacing.Checked && bPipeCurves)
                return 0;
            else return 1;
        }

        public int GetDis()
        {
            string myString = textBoxDistance.Text;

            // Throws on non-integer text; textBoxDistance_TextChanged normally keeps the box
            // parseable.
            int number = int.Parse(myString);

            return number;
        }

        public int GetMode()
        {
            // Returns 1 for divide and 2 for no divide.
            if (radioButtonDivide.Checked && bPipeCurves)
                return 1;
            else
                return 2;
        }

        private void textBoxDistance_TextChanged(object sender, EventArgs e)
        {
            string myString = textBoxDistance.Text;
            try
            {
                // For example, "", "12a" or "99999999999" (above int.MaxValue) fail the parse, so
                // the box is reset to "100". That assignment raises this event again, and the
                // second parse succeeds, which ends the loop. Clearing the box to retype therefore
                // shows "100" at once.
                int number = int.Parse(myString);
            }
            catch
            {
                textBoxDistance.Text="100";
            }
        }

        private void Form1_KeyPress(object sender, KeyPressEventArgs e)
        {
            // KeyPreview is set, so Esc (27) reaches the form even while a child control has
            // focus.
            if (e.KeyChar == (char)27)
            {
                Close();
            }
        }

        public int GetBreakDist()
        {
            return int.Parse(textBoxDistance.Text);
        }


        // 鼠标离开自动激活主窗口
        private void Form1_MouseLeave(object sender, EventArgs e)
        {
            // 判断光标是否在客户区范围内
            if (!this.ClientRectangle.Contains(this.PointToClient(Cursor.Position)))
            {
                // Only a distance of 0 lets the message go to BreakPipe's window; any other value
                // leaves the handler without action.
                int hh = GetBreakDist();
                if (hh != 0) return;
                const int WM_CLOSE = 0x0007;
                if (BreakPipe.wndRevit != null)
                    SendMessage(BreakPipe.wndRevit.Handle, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
            }
            else
            {
                // 如果没有离开重新获取焦点
                this.Focus();
            }
        }
        // 窗口关闭
        private void FormGetPipeSpacing_FormClosed(object sender, FormClosedEventArgs e)
        {
            // 需要记住UI选择参数
            List<string> aa = new List<string>();
            // Written in the same order the constructor reads them; the distance is stored as raw
            // text.
            if (radioButtonClassify.Checked)
                aa.Add("true");
            else
                aa.Add("false");
            if (radioButtonSpacing.Checked)
                aa.Add("true");
            else
                aa.Add("false");
            aa.Add(textBoxDistance.Text);
            if (checkBoxOuterWall.Checked)
                aa.Add("true");
            else
                aa.Add("false");
            if (radioButtonDivide.Checked)
                aa.Add("true");
            else
                aa.Add("false");

            SqlLiteHelp.WriteHistoryData(Text, aa);

            // Closing also messages the window held in OrderMEPBySpacing.wndRevit and sends
            // Escape, just as option changes do.
            RefreshRevitWindow();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer defaults are Classify, Spacing and Divide checked with a distance of "100"; the
        /// constructor may overwrite them from history afterwards.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            groupBoxSpacing = new GroupBox();
            checkBoxOuterWall = new CheckBox();
            textBoxDistance = new TextBox();
            radioButtonCenterLine = new RadioButton();
            radioButtonSpacing = new RadioButton();
            labelDistance = new Label();
            label3 = new Label();
            groupBoxMode = new GroupBox();
            radioButtonNoDivide = new RadioButton();
            radioButtonDivide = new RadioButton();
            groupBoxPipeType = new GroupBox();
            radioButtonNoClassify = new RadioButton();
            radioButtonClassify = new RadioButton();
            pictureBox3 = new PictureBox();
            pictureBox2 = new PictureBox();
            toolTip1 = new ToolTip(components);
            groupBoxSpacing.SuspendLayout();
            groupBoxMode.SuspendLayout();
            groupBoxPipeType.SuspendLayout();
            ((ISupportInitialize)pictureBox3).BeginInit();
            ((ISupportInitialize)pictureBox2).BeginInit();
            SuspendLayout();
            // 
            // groupBoxSpacing
            // 
            groupBoxSpacing.Controls.Add(checkBoxOuterWall);
            groupBoxSpacing.Controls.Add(textBoxDistance);
            groupBoxSpacing.Controls.Add(radioButtonCenterLine);
            groupBoxSpacing.Controls.Add(radioButtonSpacing);
            groupBoxSpacing.Controls.Add(labelDistance);
            groupBoxSpacing.Font = new Font("", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            groupBoxSpacing.Location = new Point(8, 86);
            groupBoxSpacing.Name = "groupBoxSpacing";
            groupBoxSpacing.Size = new Size(291, 86);
            groupBoxSpacing.TabIndex = 0;
            groupBoxSpacing.TabStop = false;
            groupBoxSpacing.Text = "";
            // 
            // checkBoxOuterWall
            // 
            checkBoxOuterWall.AutoSize = true;
            checkBoxOuterWall.Location = new Point(191, 22);
            checkBoxOuterWall.Name = "checkBoxOuterWall";
            checkBoxOuterWall.Size = new Size(87, 21);
            checkBoxOuterWall.TabIndex = 3;
            checkBoxOuterWall.Text = "";
            checkBoxOuterWall.UseVisualStyleBackColor = true;
            // 
            // textBoxDistance
            // 
            textBoxDistance.Location = new Point(112, 58);
            textBoxDistance.Name = "textBoxDistance";
            textBoxDistance.Size = new Size(138, 23);
            textBoxDistance.TabIndex = 2;
            textBoxDistance.Text = "100";
            textBoxDistance.TextChanged += new EventHandler(textBoxDistance_TextChanged);
            // 
            // radioButtonCenterLine
            // 
            radioButtonCenterLine.AutoSize = true;
            radioButtonCenterLine.Location = new Point(107, 22);
            radioButtonCenterLine.Name = "radioButtonCenterLine";
            radioButtonCenterLine.Size = new Size(74, 21);
            radioButtonCenterLine.TabIndex = 1;
            radioButtonCenterLine.Text = "";
            radioButtonCenterLine.UseVisualStyleBackColor = true;
            radioButtonCenterLine.CheckedChanged += new EventHandler(radioButtonCenterLine_CheckedChanged);
            // 
            // radioButtonSpacing
            // 
            radioButtonSpacing.AutoSize = true;
            radioButtonSpacing.Checked = true;
            radioButtonSpacing.Location = new Point(19, 22);
            radioButtonSpacing.Name = "radioButtonSpacing";
            radioButtonSpacing.Size = new Size(74, 21);
            radioButtonSpacing.TabIndex = 0;
            radioButtonSpacing.TabStop = true;
            radioButtonSpacing.Text = "";
            radioButtonSpacing.UseVisualStyleBackColor = true;
            radioButtonSpacing.CheckedChanged += new EventHandler(radioButtonSpacing_CheckedChanged);
            // 
            // labelDistance
            // 
            labelDistance.Location = new Point(38, 59);
            labelDistance.Name = "labelDistance";
            labelDistance.Size = new Size(80, 21);
            labelDistance.TabIndex = 0;
            labelDistance.Text = "";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Font = new Font("", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            label3.Location = new Point(11, 7);
            label3.Margin = new Padding(2, 0, 2, 0);
            label3.Name = "label3";
            label3.Size = new Size(144, 17);
            label3.TabIndex = 9;
            label3.Text = "";
            // 
            // groupBoxMode
            // 
            groupBoxMode.Controls.Add(radioButtonNoDivide);
            groupBoxMode.Controls.Add(radioButtonDivide);
            groupBoxMode.Font = new Font("", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            groupBoxMode.Location = new Point(10, 175);
            groupBoxMode.Name = "groupBoxMode";
            groupBoxMode.Size = new Size(291, 50);
            groupBoxMode.TabIndex = 11;
            groupBoxMode.TabStop = false;
            groupBoxMode.Text = "";
            // 
            // radioButtonNoDivide
            // 
            radioButtonNoDivide.AutoSize = true;
            radioButtonNoDivide.Location = new Point(188, 23);
            radioButtonNoDivide.Name = "radioButtonNoDivide";
            radioButtonNoDivide.Size = new Size(50, 21);
            radioButtonNoDivide.TabIndex = 1;
            radioButtonNoDivide.Text = "";
            radioButtonNoDivide.UseVisualStyleBackColor = true;
            radioButtonNoDivide.CheckedChanged += new EventHandler(radioButtonNoDivide_CheckedChanged);
            // 
            // radioButtonDivide
            // 
            radioButtonDivide.AutoSize = true;
            radioButtonDivide.Checked = true;
            radioButtonDivide.Location = new Point(48, 23);
            radioButtonDivide.Name = "radioButtonDivide";
            radioButtonDivide.Size = new Size(50, 21);
            radioButtonDivide.TabIndex = 0;
            radioButtonDivide.TabStop = true;
            radioButtonDivide.Text = "";
            radioButtonDivide.UseVisualStyleBackColor = true;
            radioButtonDivide.CheckedChanged += new EventHandler(radioButtonDivide_CheckedChanged);
            // 
            // groupBoxPipeType
            // 
            groupBoxPipeType.Controls.Add(radioButtonNoClassify);
            groupBoxPipeType.Controls.Add(radioButtonClassify);
            groupBoxPipeType.Font = new Font("", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            groupBoxPipeType.Location = new Point(8, 32);
            groupBoxPipeType.Name = "groupBoxPipeType";
            groupBoxPipeType.Size = new Size(291, 50);
            groupBoxPipeType.TabIndex = 12;
            groupBoxPipeType.TabStop = false;
            groupBoxPipeType.Text = "";
            // 
            // radioButtonNoClassify
            // 
            radioButtonNoClassify.AutoSize = true;
            radioButtonNoClassify.Font = new Font("", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            radioButtonNoClassify.Location = new Point(188, 21);
            radioButtonNoClassify.Name = "radioButtonNoClassify";
            radioButtonNoClassify.Size = new Size(50, 21);
            radioButtonNoClassify.TabIndex = 1;
            radioButtonNoClassify.Text = "";
            radioButtonNoClassify.UseVisualStyleBackColor = true;
            radioButtonNoClassify.CheckedChanged += new EventHandler(radioButtonNoClassify_CheckedChanged);
            // 
            // radioButtonClassify
            // 
            radioButtonClassify.AutoSize = true;
            radioButtonClassify.Checked = true;
            radioButtonClassify.Font = new Font("", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            radioButtonClassify.Location = new Point(48, 21);
            radioButtonClassify.Name = "radioButtonClassify";
            radioButtonClassify.Size = new Size(50, 21);
            radioButtonClassify.TabIndex = 0;
            radioButtonClassify.TabStop = true;
            radioButtonClassify.Text = "";
            radioButtonClassify.UseVisualStyleBackColor = true;
            radioButtonClassify.CheckedChanged += new EventHandler(radioButtonClassify_CheckedChanged);
            // 
            // pictureBox3
            // 
            pictureBox3.Image = Resources.ButtonImage2;
            pictureBox3.Location = new Point(270, 7);
            pictureBox3.Margin = new Padding(2);
            pictureBox3.Name = "pictureBox3";
            pictureBox3.Size = new Size(24, 26);
            pictureBox3.SizeMode = PictureBoxSizeMode.Zoom;
            pictureBox3.TabIndex = 14;
            pictureBox3.TabStop = false;
            toolTip1.SetToolTip(pictureBox3, "");
            pictureBox3.Click += new EventHandler(pictureBox3_Click);
            // 
            // pictureBox2
            // 
            pictureBox2.Image = Resources.ButtonImage1;
            pictureBox2.Location = new Point(242, 7);
            pictureBox2.Margin = new Padding(2);
            pictureBox2.Name = "pictureBox2";
            pictureBox2.Size = new Size(24, 26);
            pictureBox2.SizeMode = PictureBoxSizeMode.Zoom;
            pictureBox2.TabIndex = 13;
            pictureBox2.TabStop = false;
            toolTip1.SetToolTip(pictureBox2, "");
            pictureBox2.Click += new EventHandler(pictureBox2_Click);
            // 
            // FormGetPipeSpacing
            // 
            AutoScaleDimensions = new SizeF(6f, 12f);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            ClientSize = new Size(309, 231);
            Controls.Add(pictureBox3);
            Controls.Add(pictureBox2);
            Controls.Add(groupBoxPipeType);
            Controls.Add(groupBoxMode);
            Controls.Add(label3);
            Controls.Add(groupBoxSpacing);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            KeyPreview = true;
            MaximizeBox = false;
            MaximumSize = new Size(326, 277);
            MinimizeBox = false;
            Name = "FormGetPipeSpacing";
            Text = "";
            FormClosed += new FormClosedEventHandler(FormGetPipeSpacing_FormClosed);
            KeyPress += new KeyPressEventHandler(Form1_KeyPress);
            MouseLeave += new EventHandler(Form1_MouseLeave);
            groupBoxSpacing.ResumeLayout(false);
            groupBoxSpacing.PerformLayout();
            groupBoxMode.ResumeLayout(false);
            groupBoxMode.PerformLayout();
            groupBoxPipeType.ResumeLayout(false);
            groupBoxPipeType.PerformLayout();
            ((ISupportInitialize)pictureBox3).EndInit();
            ((ISupportInitialize)pictureBox2).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
