/*
 * A small Windows Forms tool window lets the user pick an automatic-connection angle (30°, 45°,
 * 60° or a typed value) and a rectangular or round section. The constructor restores the last
 * choices from SqlLiteHelp history, keyed by the form caption, and FormClosed writes them back.
 * GetData copies the radio state into the public Angle and IsRect fields. Clicking the close or
 * return icon, or switching the section, sets status and calls Cancel, which messages the window
 * in cmdAutoConnect.wndRevit and injects an Escape keystroke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

using WELROREN.Utils;
using WELROREN.Command.Comprehensive;

namespace WELROREN.Command.FormCmd
{
    //设置自动连接的角度
    public class AutoConnectMepCurve : Form
    {
        /// <summary>
        /// Stays false while the constructor restores history, so the section CheckedChanged
        /// handlers do not set status or call Cancel during setup.
        /// </summary>
        bool isInit = false;
        public int Angle = 90;
        public bool IsRect = true;
        /// <summary>
        /// Set to 1 by the close icon, 2 by the return icon, 3 by a section change, and 0 when the
        /// form closes.
        /// </summary>
        public int status = 0;

        //
        // 摘要:
        //     Windows 属性。
        public const int WM_KEYDOWN = 256;
        //
        // 摘要:
        //     Windows 属性。
        public const int WM_KEYUP = 257;

        private IContainer components = null;
        private GroupBox groupBox1;
        private TextBox textBox_input;
        private RadioButton U44;
        private RadioButton U43;
        private RadioButton U42;
        private RadioButton U41;
        private Label label1;
        private PictureBox pictureBox_closed;
        private PictureBox pictureBox_return;
        private ToolTip toolTip1;
        private GroupBox groupBox2;
        private RadioButton oval;
        private RadioButton rect;

        [DllImport("user32.dll", EntryPoint = "SendMessageA", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        public static extern int SendMessage(IntPtr hwnd, int wMsg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);
        public AutoConnectMepCurve()
        {
            InitializeComponent();
            isInit = false;
            // The history is expected to hold three entries in the order FormClosed writes them:
            // angle radio name, custom text, and section key ("U41" for rectangle, anything else
            // for round). With any other count, the designer defaults of 60° and rectangle stay.
            var data = SqlLiteHelp.GetHistory(this.Text);
            if (data.Count == 3)
            {
                if (data[0] == "U41")
                {
                    U41.Checked = true;
                }
                if (data[0] == "U42")
                {
                    U42.Checked = true;
                }
                if (data[0] == "U43")
                {
                    U43.Checked = true;
                }
                if (data[0] == "U44")
                {
                    U44.Checked = true;
                }
                textBox_input.Text = data[1];
                if (data[2] == "U41") rect.Checked = true;
                else
                    oval.Checked = true;
            }
            isInit = true;

        }

        /// <summary>
        /// 获取点击信息。
        /// </summary>
        public void GetData()
        {
            if (U41.Checked) Angle = 30;
            if (U42.Checked) Angle = 45;
            if (U43.Checked) Angle = 60;
            // The TextChanged handler keeps the text an integer, so the text "75" gives Angle 75.
            if (U44.Checked) Angle = int.Parse(textBox_input.Text);
            if (rect.Checked) IsRect = true; else IsRect = false;
        }
        /// <summary>
        /// The custom text box is editable only while the custom-angle radio is checked.
        /// </summary>
        private void U44_CheckedChanged(object sender, EventArgs e)
        {
            if (U44.Checked)
            {
                textBox_input.Enabled = true;
            }
            else
            {
                textBox_input.Enabled = false;
            }
        }

        /// <summary>
        /// Text that int.Parse rejects, such as letters, an empty box or a value beyond int range,
        /// is replaced by "0". That assignment raises this event again, and "0" parses.
        /// </summary>
        private void textBox_input_TextChanged(object sender, EventArgs e)
        {
            try
            {
                int i = int.Parse(textBox_input.Text);
            }
            catch
            {
                textBox_input.Text = "0";
            }
        }
        //关闭窗口
        private void AutoConnectMepCurve_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            // KeyPreview is true, so Escape (27) reaches the form even when a child control has
            // focus. Closing then runs FormClosed.
            if (e.KeyChar == 27)
            {
                Close();
            }
        }
        private void AutoConnectMepCurve_MouseLeave(object sender, EventArgs e)
        {
            // Leaving the client area sends message 7 to the host window. A MouseLeave that fires
            // while the cursor is still inside takes focus back instead.
            if (!ClientRectangle.Contains(PointToClient(Cursor.Position)))
            {
                int msg = 7;
                if (cmdAutoConnect.wndRevit != null)
                    SendMessage(cmdAutoConnect.wndRevit.Handle, msg, IntPtr.Zero, IntPtr.Zero);
            }
            else
            {
                Focus();
            }
        }
        private void label_meaning_U41_Click(object sender, EventArgs e)
        {
            status = 1;

            Cancel();
        }
        private void label_rect_Click(object sender, EventArgs e)
        {
            // rect and oval share a group box, so a switch raises CheckedChanged on both. Only the
            // newly checked one passes this test, so Cancel runs once per change.
            if (rect.Checked && isInit)
            {
                status = 3;
                Cancel();
            }

        }

        private void label_oval_Click(object sender, EventArgs e)
        {
            if (oval.Checked && isInit)
            {
                status = 3;
                Cancel();
            }
        }
        /// <summary>
        /// This does nothing when wndRevit is null. Otherwise it sends message 7 to that window,
        /// then a synthetic Escape key-down (flags 0) and key-up (flags 2).
        /// </summary>
        private void Cancel()
        {
            if (cmdAutoConnect.wndRevit != null)
            {
                byte vk = (byte)Keys.Escape;
                int dwFlags = 0;
                int dwExtraInfo1 = 2;
                int msg = 7;
                SendMessage(cmdAutoConnect.wndRevit.Handle, msg, IntPtr.Zero, IntPtr.Zero);
                keybd_event(vk, 0, dwFlags, 0);
                keybd_event(vk, 0, dwExtraInfo1, 0);
            }
        }
        private void AutoConnectMepCurve_FormClosed(object sender, FormClosedEventArgs e)
        {
            List<string> list = new List<string>();
            // "U41" is the default when no angle radio is checked. For example, 45° with round
            // gives the list ["U42", text, "U42"].
            string angle = "U41";
            if (U41.Checked) angle = "U41";
            if (U42.Checked) angle = "U42";
            if (U43.Checked) angle = "U43";
            if (U44.Checked) angle = "U44";
            list.Add(angle);
            list.Add(textBox_input.Text.ToString());
            if (rect.Checked)
            {
                list.Add("U41");
            }
            else
            {
                list.Add("U42");
            }

            SqlLiteHelp.WriteHistoryData(this.Text, list);
            // This overwrites any earlier status before the final Cancel.
            status = 0;

            Cancel();
        }
        private void unitPictureBox1_Click(object sender, EventArgs e)
        {
            status = 2;
            byte vk = (byte)Keys.Escape;
            int dwFlags = 0;

            int dwExtraInfo1 = 2;
            int msg = 7;
            if (cmdAutoConnect.wndRevit != null)
                SendMessage(cmdAutoConnect.wndRevit.Handle, msg, IntPtr.Zero, IntPtr.Zero);
            keybd_event(vk, 0, dwFlags, 0);
            keybd_event(vk, 0, dwExtraInfo1, 0);
        }

        private void label_meaning_closed_Click(object sender, EventArgs e)
        {
            status = 1;
            Cancel();

        }

        private void label_return_Click(object sender, EventArgs e)
        {
            status = 2;
            Cancel();
        }

        /// <summary>
        /// components is disposed only on an explicit dispose, not during finalization.
        /// </summary>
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
            textBox_input = new TextBox();
            U44 = new RadioButton();
            U43 = new RadioButton();
            U42 = new RadioButton();
            U41 = new RadioButton();
            label1 = new Label();
            pictureBox_closed = new PictureBox();
            pictureBox_return = new PictureBox();
            toolTip1 = new ToolTip(components);
            groupBox2 = new GroupBox();
            oval = new RadioButton();
            rect = new RadioButton();
            groupBox1.SuspendLayout();
            ((ISupportInitialize)pictureBox_closed).BeginInit();
            ((ISupportInitialize)pictureBox_return).BeginInit();
            groupBox2.SuspendLayout();
            SuspendLayout();
            //
            // groupBox1
            //
            groupBox1.Controls.Add(textBox_input);
            groupBox1.Controls.Add(U44);
            groupBox1.Controls.Add(U43);
            groupBox1.Controls.Add(U42);
            groupBox1.Controls.Add(U41);
            groupBox1.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, 134);
            groupBox1.Location = new Point(7, 31);
            groupBox1.Margin = new Padding(2);
            groupBox1.Name = "groupBox1";
            groupBox1.Padding = new Padding(2);
            groupBox1.Size = new Size(296, 63);
            groupBox1.TabIndex = 0;
            groupBox1.TabStop = false;
            groupBox1.Text = "角度";
            //
            // textBox_input
            //
            textBox_input.Enabled = false;
            textBox_input.Location = new Point(228, 26);
            textBox_input.Margin = new Padding(2);
            textBox_input.Name = "textBox_input";
            textBox_input.Size = new Size(45, 23);
            textBox_input.TabIndex = 4;
            textBox_input.Text = "0";
            textBox_input.TextChanged += new EventHandler(textBox_input_TextChanged);
            //
            // U44
            //
            U44.AutoSize = true;
            U44.Location = new Point(202, 30);
            U44.Margin = new Padding(2);
            U44.Name = "U44";
            U44.Size = new Size(14, 13);
            U44.TabIndex = 3;
            U44.UseVisualStyleBackColor = true;
            U44.CheckedChanged += new EventHandler(U44_CheckedChanged);
            //
            // U43
            //
            U43.AutoSize = true;
            U43.Checked = true;
            U43.Location = new Point(146, 27);
            U43.Margin = new Padding(2);
            U43.Name = "U43";
            U43.Size = new Size(40, 21);
            U43.TabIndex = 2;
            U43.TabStop = true;
            U43.Text = "60°";
            U43.UseVisualStyleBackColor = true;
            //
            // U42
            //
            U42.AutoSize = true;
            U42.Location = new Point(89, 27);
            U42.Margin = new Padding(2);
            U42.Name = "U42";
            U42.Size = new Size(40, 21);
            U42.TabIndex = 1;
            U42.Text = "45°";
            U42.UseVisualStyleBackColor = true;
            //
            // U41
            //
            U41.AutoSize = true;
            U41.Location = new Point(33, 27);
            U41.Margin = new Padding(2);
            U41.Name = "U41";
            U41.Size = new Size(40, 21);
            U41.TabIndex = 0;
            U41.Text = "30°";
            U41.UseVisualStyleBackColor = true;
            //
            // label1
            //
            label1.AutoSize = true;
            label1.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, 134);
            label1.Location = new Point(5, 9);
            label1.Margin = new Padding(2, 0, 2, 0);
            label1.Name = "label1";
            label1.Size = new Size(144, 17);
            label1.TabIndex = 1;
            label1.Text = "设置自动连接的角度";
            //
            // pictureBox_closed
            //
            pictureBox_closed.Image = Properties.Resources.Close;
            pictureBox_closed.Location = new Point(248, 8);
            pictureBox_closed.Margin = new Padding(2);
            pictureBox_closed.Name = "pictureBox_closed";
            pictureBox_closed.Size = new Size(24, 26);
            pictureBox_closed.SizeMode = PictureBoxSizeMode.Zoom;
            pictureBox_closed.TabIndex = 6;
            pictureBox_closed.TabStop = false;
            toolTip1.SetToolTip(pictureBox_closed, "关闭");
            pictureBox_closed.Click += new EventHandler(label_meaning_closed_Click);
            //
            // pictureBox_return
            //
            pictureBox_return.Image = Properties.Resources.Return;
            pictureBox_return.Location = new Point(277, 8);
            pictureBox_return.Margin = new Padding(2);
            pictureBox_return.Name = "pictureBox_return";
            pictureBox_return.Size = new Size(24, 26);
            pictureBox_return.SizeMode = PictureBoxSizeMode.Zoom;
            pictureBox_return.TabIndex = 7;
            pictureBox_return.TabStop = false;
            toolTip1.SetToolTip(pictureBox_return, "返回");
            pictureBox_return.Click += new EventHandler(label_return_Click);
            //
            // groupBox2
            //
            groupBox2.Controls.Add(oval);
            groupBox2.Controls.Add(rect);
            groupBox2.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, 134);
            groupBox2.Location = new Point(7, 98);
            groupBox2.Margin = new Padding(2);
            groupBox2.Name = "groupBox2";
            groupBox2.Padding = new Padding(2);
            groupBox2.Size = new Size(296, 60);
            groupBox2.TabIndex = 3;
            groupBox2.TabStop = false;
            groupBox2.Text = "截面";
            //
            // oval
            //
            oval.AutoSize = true;
            oval.Location = new Point(174, 26);
            oval.Margin = new Padding(2);
            oval.Name = "oval";
            oval.Size = new Size(50, 21);
            oval.TabIndex = 1;
            oval.TabStop = true;
            oval.Text = "圆形";
            oval.UseVisualStyleBackColor = true;
            oval.CheckedChanged += new EventHandler(label_oval_Click);
            //
            // rect
            //
            rect.AutoSize = true;
            rect.Checked = true;
            rect.Location = new Point(48, 26);
            rect.Margin = new Padding(2);
            rect.Name = "rect";
            rect.Size = new Size(50, 21);
            rect.TabIndex = 0;
            rect.TabStop = true;
            rect.Text = "矩形";
            rect.UseVisualStyleBackColor = true;
            rect.CheckedChanged += new EventHandler(label_rect_Click);
            //
            // AutoConnectMepCurve
            //
            AutoScaleDimensions = new SizeF(6F, 12F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            ClientSize = new Size(308, 160);
            Controls.Add(pictureBox_return);
            Controls.Add(pictureBox_closed);
            Controls.Add(groupBox2);
            Controls.Add(label1);
            Controls.Add(groupBox1);
            ForeColor = SystemColors.ActiveCaptionText;
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            KeyPreview = true;
            Margin = new Padding(2);
            MaximizeBox = false;
            MaximumSize = new Size(326, 205);
            MinimizeBox = false;
            Name = "AutoConnectMepCurve";
            Text = "自动连接";
            FormClosed += new FormClosedEventHandler(AutoConnectMepCurve_FormClosed);
            KeyPress += new KeyPressEventHandler(AutoConnectMepCurve_KeyPress);
            MouseLeave += new EventHandler(AutoConnectMepCurve_MouseLeave);
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            ((ISupportInitialize)pictureBox_closed).EndInit();
            ((ISupportInitialize)pictureBox_return).EndInit();
            groupBox2.ResumeLayout(false);
            groupBox2.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
