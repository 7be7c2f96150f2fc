/*
 * Presents the options for breaking pipes: three exclusive modes, a whole-number distance and two
 * image buttons. Each user action writes a code into the public status field and then, when
 * BreakPipe.wndRevit is set, sends message 7 to that window and presses and releases key 27. The
 * caller can then read status, GetSelectMode and GetBreakDist. The constructor restores the mode
 * and distance from history keyed by the form's Text, and the form writes them back when it
 * closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Linq;
using System.ComponentModel;
using System.Drawing;

namespace WELROREN.Command.FormCmd
{
    public class FormBreakMep : Form
    {
        /// <summary>
        /// Stays false while the constructor restores history, so the CheckedChanged handlers it
        /// triggers do not signal the window.
        /// </summary>
        private bool isLoaded;
        /// <summary>
        /// 3 after a mode change or mouse leave, 1 and 2 from the two image buttons, 0 after
        /// closing.
        /// </summary>
        public int status;
        private IContainer components;
        private GroupBox groupBox1;
        private Label label5;
        private TextBox distance;
        private RadioButton radioButton2;
        private RadioButton radioButton1;
        private ToolTip toolTip1;
        private PictureBox pictureBox4;
        private PictureBox pictureBox3;
        public Label label3;
        public RadioButton radioButton3;

        [DllImport("user32.dll", EntryPoint = "SendMessageA")]
        public static extern int SendMessage(IntPtr hwnd, int wMsg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);

        public FormBreakMep()
        {
            isLoaded = false;
            status = 0;
            components = null;
            InitializeComponent();
            isLoaded = false;
            List<string> a = WELROREN.Utils.SqlLiteHelp.GetHistory(Text);
            // History is used only as a pair of mode letter and distance; any other count keeps
            // the designer defaults of the first mode and "10".
            if (a.Count == 2)
            {
                if (a[0] == "N")
                {
                    radioButton1.Checked = true;
                }
                if (a[0] == "P")
                {
                    radioButton2.Checked = true;
                }
                if (a[0] == "S")
                {
                    radioButton3.Checked = true;
                }
                // The distance is restored even when the letter matches no mode.
                distance.Text = a[1];
            }
            isLoaded = true;
        }

        private void radioButton1_CheckedChanged(object a, EventArgs c)
        {
            label3.Text = "请选择要打断的管道:";
            distance.Enabled = true;
            if (radioButton1.Checked && isLoaded)
            {
                status = 3;
                SendEscapeToRevit();
            }
        }

        private void radioButton2_CheckedChanged(object a, EventArgs c)
        {
            label3.Text = "请选择要打断的管道端点:";
            // Endpoint mode takes no distance, so the box is disabled.
            distance.Enabled = false;
            if (radioButton2.Checked && isLoaded)
            {
                status = 3;
                SendEscapeToRevit();
            }
        }

        private void radioButton3_CheckedChanged(object a, EventArgs c)
        {
            label3.Text = "请指定打断点:";
            distance.Enabled = true;
            if (radioButton3.Checked && isLoaded)
            {
                status = 3;
                SendEscapeToRevit();
            }
        }

        private void distance_TextChanged(object a, EventArgs c)
        {
            string d = distance.Text;
            // Any text that is not an int, the empty string included, becomes "10". That
            // assignment raises this handler again, and "10" parses.
            try
            {
                int k = int.Parse(d);
            }
            catch
            {
                distance.Text = "10";
            }
        }

        internal bool IsEndPointMode()
        {
            return radioButton2.Checked;
        }

        public int GetSelectMode()
        {
            if (radioButton1.Checked)
            {
                return 1;
            }
            else if (radioButton2.Checked)
            {
                return 2;
            }
            else if (radioButton3.Checked)
            {
                return 3;
            }
            // Falls back to mode 1 if no button is checked.
            return 1;
        }

        public int GetBreakDist()
        {
            // Parses whatever the box holds, relying on the TextChanged reset to keep it numeric.
            if (string.IsNullOrEmpty(distance.Text))
            {
                distance.Text = "10";
            }
            return int.Parse(distance.Text);
        }

        public void Setv()
        {
            distance.Text = "10";
        }

        private void SendEscapeToRevit()
        {
            if (WELROREN.Command.Comprehensive.BreakPipe.wndRevit != null)
            {
                // Flag 0 presses key 27 and flag 2 releases it.
                byte c = 27;
                int d = 0;
                int k = 2;
                int o = 7;
                SendMessage(WELROREN.Command.Comprehensive.BreakPipe.wndRevit.Handle, o, IntPtr.Zero, IntPtr.Zero);
                keybd_event(c, 0, d, 0);
                keybd_event(c, 0, k, 0);
            }
        }

        private void FormBreakMep_MouseLeave(object a, EventArgs c)
        {
            // MouseLeave also fires when the pointer moves onto a child control, so only a real
            // exit from the client area signals the window.
            if (!ClientRectangle.Contains(PointToClient(Cursor.Position)))
            {
                int o = GetBreakDist();
                // A zero distance only sends message 7, without a status change or keystroke.
                if (o != 0)
                {
                    status = 3;
                    SendEscapeToRevit();
                }
                else
                {
                    int r = 7;
                    if (WELROREN.Command.Comprehensive.BreakPipe.wndRevit != null)
                        SendMessage(WELROREN.Command.Comprehensive.BreakPipe.wndRevit.Handle, r, IntPtr.Zero, IntPtr.Zero);
                }
            }
            else
            {
                // The pointer is still inside the form, so focus is kept here.
                Focus();
            }
        }

        private void FormBreakMep_KeyPress(object a, KeyPressEventArgs c)
        {
            // KeyPreview is on, so character 27 reaches this handler from any child control.
            if (c.KeyChar == 27)
            {
                Close();
            }
        }

        private void FormBreakMep_FormClosed(object a, FormClosedEventArgs c)
        {
            // Written as mode letter then distance, the two-item layout the constructor expects to
            // read back.
            List<string> d = new List<string>();
            if (radioButton1.Checked) d.Add("N");
            if (radioButton2.Checked) d.Add("P");
            if (radioButton3.Checked) d.Add("S");
            d.Add(distance.Text);
            WELROREN.Utils.SqlLiteHelp.WriteHistoryData(Text, d);
            // Reset after saving so the final signal reports 0.
            status = 0;
            SendEscapeToRevit();
        }

        private void pictureBox3_Click(object a, EventArgs c)
        {
            status = 1;
            SendEscapeToRevit();
        }

        private void pictureBox4_Click(object a, EventArgs c)
        {
            status = 2;
            SendEscapeToRevit();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            groupBox1 = new GroupBox();
            radioButton3 = new RadioButton();
            distance = new TextBox();
            radioButton2 = new RadioButton();
            radioButton1 = new RadioButton();
            label5 = new Label();
            toolTip1 = new ToolTip(components);
            pictureBox4 = new PictureBox();
            pictureBox3 = new PictureBox();
            label3 = new Label();
            groupBox1.SuspendLayout();
            ((ISupportInitialize)pictureBox4).BeginInit();
            ((ISupportInitialize)pictureBox3).BeginInit();
            SuspendLayout();
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(radioButton3);
            groupBox1.Controls.Add(distance);
            groupBox1.Controls.Add(radioButton2);
            groupBox1.Controls.Add(radioButton1);
            groupBox1.Controls.Add(label5);
            groupBox1.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, 134);
            groupBox1.Location = new Point(4, 30);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new Size(295, 93);
            groupBox1.TabIndex = 0;
            groupBox1.TabStop = false;
            groupBox1.Text = "选项:";
            // 
            // radioButton3
            // 
            radioButton3.AutoSize = true;
            radioButton3.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, 134);
            radioButton3.Location = new Point(200, 22);
            radioButton3.Name = "radioButton3";
            radioButton3.Size = new Size(74, 21);
            radioButton3.TabIndex = 4;
            radioButton3.Text = "指定点";
            toolTip1.SetToolTip(radioButton3, "鼠标向右滚动滚轮，可切换打断模式");
            radioButton3.UseVisualStyleBackColor = true;
            radioButton3.CheckedChanged += radioButton3_CheckedChanged;
            // 
            // distance
            // 
            distance.Location = new Point(136, 56);
            distance.Name = "distance";
            distance.Size = new Size(103, 23);
            distance.TabIndex = 2;
            distance.Text = "10";
            distance.TextChanged += distance_TextChanged;
            // 
            // radioButton2
            // 
            radioButton2.AutoSize = true;
            radioButton2.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, 134);
            radioButton2.Location = new Point(109, 22);
            radioButton2.Name = "radioButton2";
            radioButton2.Size = new Size(74, 21);
            radioButton2.TabIndex = 1;
            radioButton2.Text = "端接部件";
            toolTip1.SetToolTip(radioButton2, "鼠标向右滚动滚轮，可切换打断模式");
            radioButton2.UseVisualStyleBackColor = true;
            radioButton2.CheckedChanged += radioButton2_CheckedChanged;
            // 
            // radioButton1
            // 
            radioButton1.AutoSize = true;
            radioButton1.Checked = true;
            radioButton1.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, 134);
            radioButton1.Location = new Point(17, 25);
            radioButton1.Name = "radioButton1";
            radioButton1.Size = new Size(74, 21);
            radioButton1.TabIndex = 0;
            radioButton1.TabStop = true;
            radioButton1.Text = "管道节点";
            toolTip1.SetToolTip(radioButton1, "鼠标向右滚动滚轮，可切换打断模式");
            radioButton1.UseVisualStyleBackColor = true;
            radioButton1.CheckedChanged += radioButton1_CheckedChanged;
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, 134);
            label5.Location = new Point(50, 58);
            label5.Name = "label5";
            label5.Size = new Size(86, 17);
            label5.TabIndex = 3;
            label5.Text = "未指定点时：";
            // 
            // pictureBox4
            // 
            pictureBox4.Image = Properties.Resources.RightButtonImage();
            pictureBox4.Location = new Point(277, 2);
            pictureBox4.Margin = new Padding(2);
            pictureBox4.Name = "pictureBox4";
            pictureBox4.Size = new Size(24, 26);
            pictureBox4.SizeMode = PictureBoxSizeMode.Zoom;
            pictureBox4.TabIndex = 11;
            pictureBox4.TabStop = false;
            toolTip1.SetToolTip(pictureBox4, "确定");
            pictureBox4.Click += pictureBox4_Click;
            // 
            // pictureBox3
            // 
            pictureBox3.Image = Properties.Resources.LeftButtonImage();
            pictureBox3.Location = new Point(248, 2);
            pictureBox3.Margin = new Padding(2);
            pictureBox3.Name = "pictureBox3";
            pictureBox3.Size = new Size(24, 26);
            pictureBox3.SizeMode = PictureBoxSizeMode.Zoom;
            pictureBox3.TabIndex = 10;
            pictureBox3.TabStop = false;
            toolTip1.SetToolTip(pictureBox3, "帮助");
            pictureBox3.Click += pictureBox3_Click;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, 134);
            label3.Location = new Point(6, 9);
            label3.Margin = new Padding(2, 0, 2, 0);
            label3.Name = "label3";
            label3.Size = new Size(180, 17);
            label3.TabIndex = 8;
            label3.Text = "请选择要打断的管道节点:";
            // 
            // BreakMepForm
            // 
            AutoScaleDimensions = new SizeF(6F, 12F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            ClientSize = new Size(307, 128);
            Controls.Add(pictureBox4);
            Controls.Add(pictureBox3);
            Controls.Add(label3);
            Controls.Add(groupBox1);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            KeyPreview = true;
            MaximizeBox = false;
            MaximumSize = new Size(324, 173);
            MinimizeBox = false;
            Name = "BreakMepForm";
            Text = "BreakMepForm";
            FormClosed += FormBreakMep_FormClosed;
            KeyPress += FormBreakMep_KeyPress;
            MouseLeave += FormBreakMep_MouseLeave;
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            ((ISupportInitialize)pictureBox4).EndInit();
            ((ISupportInitialize)pictureBox3).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
