/*
 * Shows a floating tool window that collects a model choice, an angle, one of four directions, a
 * height, a width and a rectangular-or-round shape. The constructor restores the last choices from
 * a seven-entry history list, and closing the form writes the same seven entries back in the same
 * order. After construction, each option change or arrow click sets the public status field and
 * calls HideWindow, which sends focus and an Escape keystroke to the host window in
 * cmdOffMepCurve.wndRevit so the caller can react. The caller then calls GetData and reads the
 * results from the public fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using WELROREN.Command.Comprehensive;
using WELROREN.Command.Properties;
using WELROREN.Utils;
using System.Runtime.InteropServices;

namespace WELROREN.Command.FormCmd
{
    public class FormRoundBeamUseHand : Form
    {
        /// <summary>
        /// Starts at 1000, but GetData replaces it with height divided by 304.8 and negates it for
        /// directions 2 and 3.
        /// </summary>
        public double distance;
        /// <summary>
        /// Holds one of two fixed strings, chosen by GetData from the direction: directions 1 and 2
        /// share one value, and directions 3 and 4 share the other.
        /// </summary>
        public string SJORPY;
        public string model;
        /// <summary>
        /// Holds degrees while GetData reads the buttons, and radians once GetData returns.
        /// </summary>
        public double angle;
        public bool IsRect;

        public int status;
        //0表示不执行行为
        //1表示往上
        //2表示往下
        //3表示确认
        public int fx;
        public int height;
        public int width;
        /// <summary>
        /// Stays false while the constructor restores history, so the CheckedChanged handlers
        /// neither set status nor send keys for those programmatic changes.
        /// </summary>
        bool isInitialized;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labelHeight;
        private System.Windows.Forms.TextBox textBoxHeight;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.GroupBox groupBoxParam;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.GroupBox groupBoxShape;
        private System.Windows.Forms.RadioButton radioButtonRound;
        private System.Windows.Forms.RadioButton radioButtonRect;
        private System.Windows.Forms.GroupBox groupBoxModel;
        private System.Windows.Forms.RadioButton radioButton12;
        private System.Windows.Forms.RadioButton radioButton13;
        private System.Windows.Forms.GroupBox groupBoxDirection;
        private System.Windows.Forms.RadioButton radioButtonDirection4;
        private System.Windows.Forms.RadioButton radioButtonDirection3;
        private System.Windows.Forms.RadioButton radioButtonDirection2;
        private System.Windows.Forms.RadioButton radioButtonDirection1;
        private System.Windows.Forms.GroupBox groupBoxAngle;
        private System.Windows.Forms.TextBox textBoxAngle;
        private System.Windows.Forms.RadioButton radioButtonAngleCustom;
        private System.Windows.Forms.RadioButton radioButtonAngle60;
        private System.Windows.Forms.RadioButton radioButtonAngle45;
        private System.Windows.Forms.RadioButton radioButtonAngle22;
        private System.Windows.Forms.Label labelWidth;
        private System.Windows.Forms.TextBox textBoxWidth;
        private System.Windows.Forms.PictureBox pictureBox1;

        /// <summary>
        /// Used only to post WM_SETFOCUS to the host window.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hwnd, int wMsg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Used to synthesize an Escape key press and release.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);
        public FormRoundBeamUseHand()
        {
            InitializeComponent();
            distance = 1000;
            SJORPY = "FF0000";
            model = "UR_QT_Depth";
            angle = 90;
            IsRect = true;
            status = 0;
            fx = 1;
            height = 500;
            width = 500;
            isInitialized = false;
            // The designer leaves the angle box disabled, but its default checked angle button is
            // the custom one, so the box is enabled here.
            textBoxAngle.Enabled = true;
            isInitialized = false;

            // History is keyed by the form's Text and is applied only when exactly seven entries
            // come back. The order is model, angle preset, angle text, direction, height, width,
            // shape. Any other count keeps the designer defaults.
            List<string> info = SqlLiteHelp.GetHistory(this.Text);
            if (info.Count() == 7)
            {
                // "0" selects radioButton13, and any other value selects radioButton12.
                if (info[0] == "0")
                {
                    radioButton13.Checked = true;
                }
                else
                {
                    radioButton12.Checked = true;
                }
                // A value outside "0" to "3" matches no branch and leaves the designer's
                // custom-angle default checked.
                if (info[1] == "0")
                {
                    radioButtonAngle22.Checked = true;
                }
                if (info[1] == "1")
                {
                    radioButtonAngle45.Checked = true;
                }
                if (info[1] == "2")
                {
                    radioButtonAngle60.Checked = true;
                }
                if (info[1] == "3")
                {
                    radioButtonAngleCustom.Checked = true;
                }
                // Setting Text raises TextChanged, so a stored value that is not an integer is
                // reset to 90 by CheckText.
                textBoxAngle.Text = info[2];
                if (info[3] == "0")
                {
                    radioButtonDirection1.Checked = true;
                }
                if (info[3] == "1")
                {
                    radioButtonDirection2.Checked = true;
                }
                if (info[3] == "2")
                {
                    radioButtonDirection3.Checked = true;
                }
                if (info[3] == "3")
                {
                    radioButtonDirection4.Checked = true;
                }

                textBoxHeight.Text = info[4];
                textBoxWidth.Text = info[5];

                if (info[6] == "0")
                {
                    radioButtonRect.Checked = true;
                }
                else
                {
                    radioButtonRound.Checked = true;
                }
            }

            // From here on, every option change reaches the host through status and HideWindow.
            isInitialized = true;
        }

        /// <summary>
        /// Copies the control state into the public fields. It depends on CheckText having kept the
        /// three text boxes parseable as integers.
        /// </summary>
        public void GetData()
        {
            if (radioButton13.Checked)
            {
                model = "UR_QT_Round";
            }
            else
            {
                model = "UR_QT_Depth";
            }
            if (radioButtonAngle22.Checked)
                angle = 22;
            if (radioButtonAngle45.Checked)
                angle = 45;
            if (radioButtonAngle60.Checked)
                angle = 60;
            // When no preset is checked, the degrees come from the custom text box.
            if (radioButtonAngleCustom.Checked)
                angle = int.Parse(textBoxAngle.Text);

            height = int.Parse(textBoxHeight.Text);
            width = int.Parse(textBoxWidth.Text);
            // Example: height 500 gives distance of about 1.6404. Direction 2 or 3 then flips it
            // to about -1.6404.
            distance = height / 304.8;
            if (radioButtonDirection1.Checked)
            {
                fx = 1;
                SJORPY = "ED1C7B";
            }
            if (radioButtonDirection2.Checked)
            {
                fx = 2;
                SJORPY = "ED1C7B";
                distance = -distance;
            }
            if (radioButtonDirection3.Checked)
            {
                fx = 3;
                SJORPY = "FF0000";
                distance = -distance;
            }
            if (radioButtonDirection4.Checked)
            {
                fx = 4;
                SJORPY = "FF0000";
            }
            if (radioButtonRect.Checked)
                IsRect = true;
            else
                IsRect = false;
            // Converts degrees to radians, for example 45 becomes pi/4, about 0.7854. Because of
            // this, angle should be read only after GetData returns.
            angle = Math.PI * (angle / 180);
        }

        /// <summary>
        /// KeyPreview is on, so Escape (character 27) closes the form even while a text box has
        /// focus.
        /// </summary>
        private void myForm_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == 27)
            {
                this.Close();
            }
        }
        /// <summary>
        /// Text that int.Parse rejects, including empty or out-of-range text, is replaced by the
        /// default. That replacement raises TextChanged once more, and the second check then
        /// passes.
        /// </summary>
        private void CheckText(TextBox textbox, int moren)
        {
            try
            {
                int a1 = int.Parse(textbox.Text);

            }
            catch
            {
                textbox.Text = moren.ToString();
            }
        }

        private void label4_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Does nothing when no host window is known. Otherwise it sends WM_SETFOCUS and then a
        /// key-down (flag 0) and key-up (flag 2) of virtual key 27, the Escape key, so the
        /// keystroke goes to the focused window.
        /// </summary>
        private void HideWindow()
        {
            if (cmdOffMepCurve.wndRevit != null)
            {
                byte vkCode = (byte)27;
                int keyDown = 0;
                int keyUp = 2;
                int WM_SETFOCUS = 0x0007;
                SendMessage(cmdOffMepCurve.wndRevit.Handle, WM_SETFOCUS, IntPtr.Zero, IntPtr.Zero);
                keybd_event(vkCode, 0, keyDown, 0);
                keybd_event(vkCode, 0, keyUp, 0);
            }
        }

        /// <summary>
        /// MouseLeave also fires when the pointer moves onto a child control, so the cursor
        /// position is tested against the client area. Focus goes to the host only when the pointer
        /// is really outside; otherwise the form keeps focus.
        /// </summary>
        private void FormRoundBeamUseHand_MouseLeave(object sender, EventArgs e)
        {
            if (!this.ClientRectangle.Contains(this.PointToClient(Cursor.Position)))
            {
                int WM_SETFOCUS = 0x0007;
                if (cmdOffMepCurve.wndRevit != null)
                    SendMessage(cmdOffMepCurve.wndRevit.Handle, WM_SETFOCUS, IntPtr.Zero, IntPtr.Zero);
            }
            else
            {
                this.Focus();
            }
        }

        /// <summary>
        /// Falls back to 90 degrees when the angle text is not an integer.
        /// </summary>
        private void textBoxAngle_TextChanged(object sender, EventArgs e)
        {
            CheckText(textBoxAngle, 90);
        }

        /// <summary>
        /// Falls back to 500 when the height text is not an integer.
        /// </summary>
        private void textBoxHeight_TextChanged(object sender, EventArgs e)
        {
            CheckText(textBoxHeight, 500);
        }

        /// <summary>
        /// Falls back to 500 when the width text is not an integer.
        /// </summary>
        private void textBoxWidth_TextChanged(object sender, EventArgs e)
        {
            CheckText(textBoxWidth, 500);
        }
        /// <summary>
        /// Switching buttons raises CheckedChanged on both of them, so the Checked test makes only
        /// the newly selected button signal the host.
        /// </summary>
        private void radioButton13_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButton13.Checked && isInitialized)
            {
                status = 3;
                HideWindow();
            }
        }

        private void radioButton12_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButton12.Checked && isInitialized)
            {
                status = 3;
                HideWindow();
            }
        }

        /// <summary>
        /// A preset angle disables the custom text box. Only the custom button enables it again.
        /// </summary>
        private void radioButtonAngle22_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButtonAngle22.Checked && isInitialized)
            {
                textBoxAngle.Enabled = false;
                status = 3;
                HideWindow();
            }
        }

        private void radioButtonAngle45_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButtonAngle45.Checked && isInitialized)
            {
                textBoxAngle.Enabled = false;
                status = 3;
                HideWindow();
            }
        }

        private void radioButtonAngle60_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButtonAngle60.Checked && isInitialized)
            {
                textBoxAngle.Enabled = false;
                status = 3;
                HideWindow();
            }
        }

        private void radioButtonAngleCustom_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButtonAngleCustom.Checked && isInitialized)
            {
                textBoxAngle.Enabled = true;
                status = 3;
                HideWindow();
            }
        }

        private void radioButtonDirection1_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButtonDirection1.Checked && isInitialized)
            {
                status = 3;
                HideWindow();
            }
        }

        private void radioButtonDirection2_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButtonDirection2.Checked && isInitialized)
            {
                status = 3;
                HideWindow();
            }
        }

        private void radioButtonDirection3_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButtonDirection3.Checked && isInitialized)
            {
                status = 3;
                HideWindow();
            }
        }

        private void radioButtonDirection4_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButtonDirection4.Checked && isInitialized)
            {
                status = 3;
                HideWindow();
            }
        }

        /// <summary>
        /// Besides signalling the host, the shape buttons swap the text of label4. SetInformation
        /// can overwrite the same label.
        /// </summary>
        private void radioButtonRect_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButtonRect.Checked && isInitialized)
            {
                label4.Text = Resources.圆主梁_矩形_圆_忙L1Y5M6;
                status = 3;
                HideWindow();
            }
        }

        private void radioButtonRound_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButtonRound.Checked && isInitialized)
            {
                label4.Text = Resources.FormWindowText;
                status = 3;
                HideWindow();
            }
        }

        /// <summary>
        /// status 1 is the "up" action, matching the up image on this picture box.
        /// </summary>
        private void pictureBox1_Click(object sender, EventArgs e)
        {
            status = 1;
            HideWindow();
        }

        /// <summary>
        /// status 2 is the "down" action, matching the down image.
        /// </summary>
        private void pictureBox2_Click(object sender, EventArgs e)
        {
            status = 2;
            HideWindow();
        }
        /// <summary>
        /// Lets the caller put its own message in label4.
        /// </summary>
        public void SetInformation(string info)
        {
            label4.Text = info;
        }
        /// <summary>
        /// 窗口关闭事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FormRoundBeamUseHand_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Builds the list in the same order the constructor reads it. With one button checked
            // per group, the list has the seven entries the constructor requires.
            List<string> history = new List<string>();

            if (radioButton13.Checked)
            {
                history.Add("0");

            }
            else
            {
                history.Add("1");
            }
            if (radioButtonAngle22.Checked)
            {
                history.Add("0");
            }
            if (radioButtonAngle45.Checked)
            {
                history.Add("1");
            }
            if (radioButtonAngle60.Checked)
            {
                history.Add("2");
            }
            if (radioButtonAngleCustom.Checked)
            {
                history.Add("3");
            }
            history.Add(textBoxAngle.Text);
            if (radioButtonDirection1.Checked)
            {
                history.Add("0");
            }
            if (radioButtonDirection2.Checked)
            {
                history.Add("1");
            }
            if (radioButtonDirection3.Checked)
            {
                history.Add("2");
            }
            if (radioButtonDirection4.Checked)
            {
                history.Add("3");
            }
            history.Add(textBoxHeight.Text);
            history.Add(textBoxWidth.Text);
            if (radioButtonRect.Checked)
            {
                history.Add("0");
            }
            else
            {
                history.Add("1");
            }
            SqlLiteHelp.WriteHistoryData(this.Text, history);
            // Resets status to 0 so the host sees no pending action, then returns focus to the
            // host window.
            status = 0;
            HideWindow();
        }

        /// <summary>
        /// Releases the designer container, which owns the tooltip, before the base form is
        /// disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. It sets the defaults used when no history applies: radioButton12, the
        /// custom angle with 90, direction 1, height and width 500, and rectangle. It also turns on
        /// KeyPreview and hooks FormClosed, KeyPress and MouseLeave.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormRoundBeamUseHand));
            this.labelHeight = new System.Windows.Forms.Label();
            this.textBoxHeight = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.groupBoxParam = new System.Windows.Forms.GroupBox();
            this.groupBoxDirection = new System.Windows.Forms.GroupBox();
            this.radioButtonDirection3 = new System.Windows.Forms.RadioButton();
            this.radioButtonDirection4 = new System.Windows.Forms.RadioButton();
            this.radioButtonDirection2 = new System.Windows.Forms.RadioButton();
            this.radioButtonDirection1 = new System.Windows.Forms.RadioButton();
            this.groupBoxAngle = new System.Windows.Forms.GroupBox();
            this.textBoxAngle = new System.Windows.Forms.TextBox();
            this.radioButtonAngleCustom = new System.Windows.Forms.RadioButton();
            this.radioButtonAngle60 = new System.Windows.Forms.RadioButton();
            this.radioButtonAngle45 = new System.Windows.Forms.RadioButton();
            this.radioButtonAngle22 = new System.Windows.Forms.RadioButton();
            this.labelWidth = new System.Windows.Forms.Label();
            this.textBoxWidth = new System.Windows.Forms.TextBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.label4 = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.groupBoxShape = new System.Windows.Forms.GroupBox();
            this.radioButtonRound = new System.Windows.Forms.RadioButton();
            this.radioButtonRect = new System.Windows.Forms.RadioButton();
            this.groupBoxModel = new System.Windows.Forms.GroupBox();
            this.radioButton12 = new System.Windows.Forms.RadioButton();
            this.radioButton13 = new System.Windows.Forms.RadioButton();
            this.groupBoxParam.SuspendLayout();
            this.groupBoxDirection.SuspendLayout();
            this.groupBoxAngle.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.groupBoxShape.SuspendLayout();
            this.groupBoxModel.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelHeight
            // 
            this.labelHeight.AutoSize = true;
            this.labelHeight.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelHeight.Location = new System.Drawing.Point(16, 171);
            this.labelHeight.Name = "labelHeight";
            this.labelHeight.Size = new System.Drawing.Size(62, 17);
            this.labelHeight.TabIndex = 2;
            this.labelHeight.Text = "";
            // 
            // textBoxHeight
            // 
            this.textBoxHeight.Location = new System.Drawing.Point(109, 169);
            this.textBoxHeight.Name = "textBoxHeight";
            this.textBoxHeight.Size = new System.Drawing.Size(172, 23);
            this.textBoxHeight.TabIndex = 0;
            this.textBoxHeight.Text = "500";
            this.textBoxHeight.TextChanged += new System.EventHandler(this.textBoxHeight_TextChanged);
            // 
            // button1
            // 
            this.button1.BackColor = System.Drawing.Color.White;
            this.button1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("button1.BackgroundImage")));
            this.button1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.button1.Location = new System.Drawing.Point(660, 78);
            this.button1.Margin = new System.Windows.Forms.Padding(2);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(30, 32);
            this.button1.TabIndex = 5;
            this.button1.UseVisualStyleBackColor = false;
            this.button1.Click += new System.EventHandler(this.label4_Click);
            // 
            // groupBoxParam
            // 
            this.groupBoxParam.Controls.Add(this.groupBoxDirection);
            this.groupBoxParam.Controls.Add(this.groupBoxAngle);
            this.groupBoxParam.Controls.Add(this.labelWidth);
            this.groupBoxParam.Controls.Add(this.textBoxWidth);
            this.groupBoxParam.Controls.Add(this.labelHeight);
            this.groupBoxParam.Controls.Add(this.textBoxHeight);
            this.groupBoxParam.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.groupBoxParam.Location = new System.Drawing.Point(3, 93);
            this.groupBoxParam.Margin = new System.Windows.Forms.Padding(2);
            this.groupBoxParam.Name = "groupBoxParam";
            this.groupBoxParam.Padding = new System.Windows.Forms.Padding(2);
            this.groupBoxParam.Size = new System.Drawing.Size(297, 258);
            this.groupBoxParam.TabIndex = 8;
            this.groupBoxParam.TabStop = false;
            this.groupBoxParam.Text = "";
            // 
            // groupBoxDirection
            // 
            this.groupBoxDirection.Controls.Add(this.radioButtonDirection3);
            this.groupBoxDirection.Controls.Add(this.radioButtonDirection4);
            this.groupBoxDirection.Controls.Add(this.radioButtonDirection2);
            this.groupBoxDirection.Controls.Add(this.radioButtonDirection1);
            this.groupBoxDirection.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.groupBoxDirection.Location = new System.Drawing.Point(12, 94);
            this.groupBoxDirection.Margin = new System.Windows.Forms.Padding(2);
            this.groupBoxDirection.Name = "groupBoxDirection";
            this.groupBoxDirection.Padding = new System.Windows.Forms.Padding(2);
            this.groupBoxDirection.Size = new System.Drawing.Size(274, 60);
            this.groupBoxDirection.TabIndex = 13;
            this.groupBoxDirection.TabStop = false;
            this.groupBoxDirection.Text = "";
            // 
            // radioButtonDirection3
            // 
            this.radioButtonDirection3.AutoSize = true;
            this.radioButtonDirection3.Location = new System.Drawing.Point(148, 25);
            this.radioButtonDirection3.Margin = new System.Windows.Forms.Padding(2);
            this.radioButtonDirection3.Name = "radioButtonDirection3";
            this.radioButtonDirection3.Size = new System.Drawing.Size(38, 21);
            this.radioButtonDirection3.TabIndex = 2;
            this.radioButtonDirection3.TabStop = true;
            this.radioButtonDirection3.Text = "";
            this.radioButtonDirection3.UseVisualStyleBackColor = true;
            this.radioButtonDirection3.CheckedChanged += new System.EventHandler(this.radioButtonDirection3_CheckedChanged);
            // 
            // radioButtonDirection4
            // 
            this.radioButtonDirection4.AutoSize = true;
            this.radioButtonDirection4.Location = new System.Drawing.Point(206, 25);
            this.radioButtonDirection4.Margin = new System.Windows.Forms.Padding(2);
            this.radioButtonDirection4.Name = "radioButtonDirection4";
            this.radioButtonDirection4.Size = new System.Drawing.Size(38, 21);
            this.radioButtonDirection4.TabIndex = 3;
            this.radioButtonDirection4.TabStop = true;
            this.radioButtonDirection4.Text = "";
            this.radioButtonDirection4.UseVisualStyleBackColor = true;
            this.radioButtonDirection4.CheckedChanged += new System.EventHandler(this.radioButtonDirection4_CheckedChanged);
            // 
            // radioButtonDirection2
            // 
            this.radioButtonDirection2.AutoSize = true;
            this.radioButtonDirection2.Location = new System.Drawing.Point(88, 25);
            this.radioButtonDirection2.Margin = new System.Windows.Forms.Padding(2);
            this.radioButtonDirection2.Name = "radioButtonDirection2";
            this.radioButtonDirection2.Size = new System.Drawing.Size(38, 21);
            this.radioButtonDirection2.TabIndex = 1;
            this.radioButtonDirection2.TabStop = true;
            this.radioButtonDirection2.Text = "";
            this.radioButtonDirection2.UseVisualStyleBackColor = true;
            this.radioButtonDirection2.CheckedChanged += new System.EventHandler(this.radioButtonDirection2_CheckedChanged);
            // 
            // radioButtonDirection1
            // 
            this.radioButtonDirection1.AutoSize = true;
            this.radioButtonDirection1.Checked = true;
            this.radioButtonDirection1.Location = new System.Drawing.Point(27, 25);
            this.radioButtonDirection1.Margin = new System.Windows.Forms.Padding(2);
            this.radioButtonDirection1.Name = "radioButtonDirection1";
            this.radioButtonDirection1.Size = new System.Drawing.Size(38, 21);
            this.radioButtonDirection1.TabIndex = 0;
            this.radioButtonDirection1.TabStop = true;
            this.radioButtonDirection1.Text = "";
            this.radioButtonDirection1.UseVisualStyleBackColor = true;
            this.radioButtonDirection1.CheckedChanged += new System.EventHandler(this.radioButtonDirection1_CheckedChanged);
            // 
            // groupBoxAngle
            // 
            this.groupBoxAngle.Controls.Add(this.textBoxAngle);
            this.groupBoxAngle.Controls.Add(this.radioButtonAngleCustom);
            this.groupBoxAngle.Controls.Add(this.radioButtonAngle60);
            this.groupBoxAngle.Controls.Add(this.radioButtonAngle45);
            this.groupBoxAngle.Controls.Add(this.radioButtonAngle22);
            this.groupBoxAngle.Location = new System.Drawing.Point(12, 25);
            this.groupBoxAngle.Margin = new System.Windows.Forms.Padding(2);
            this.groupBoxAngle.Name = "groupBoxAngle";
            this.groupBoxAngle.Padding = new System.Windows.Forms.Padding(2);
            this.groupBoxAngle.Size = new System.Drawing.Size(274, 63);
            this.groupBoxAngle.TabIndex = 12;
            this.groupBoxAngle.TabStop = false;
            this.groupBoxAngle.Text = "";
            // 
            // textBoxAngle
            // 
            this.textBoxAngle.Enabled = false;
            this.textBoxAngle.Location = new System.Drawing.Point(206, 23);
            this.textBoxAngle.Margin = new System.Windows.Forms.Padding(2);
            this.textBoxAngle.Name = "textBoxAngle";
            this.textBoxAngle.Size = new System.Drawing.Size(56, 23);
            this.textBoxAngle.TabIndex = 9;
            this.textBoxAngle.Text = "90";
            this.textBoxAngle.TextChanged += new System.EventHandler(this.textBoxAngle_TextChanged);
            // 
            // radioButtonAngleCustom
            // 
            this.radioButtonAngleCustom.AutoSize = true;
            this.radioButtonAngleCustom.Checked = true;
            this.radioButtonAngleCustom.Location = new System.Drawing.Point(188, 30);
            this.radioButtonAngleCustom.Margin = new System.Windows.Forms.Padding(2);
            this.radioButtonAngleCustom.Name = "radioButtonAngleCustom";
            this.radioButtonAngleCustom.Size = new System.Drawing.Size(14, 13);
            this.radioButtonAngleCustom.TabIndex = 8;
            this.radioButtonAngleCustom.TabStop = true;
            this.radioButtonAngleCustom.UseVisualStyleBackColor = true;
            this.radioButtonAngleCustom.CheckedChanged += new System.EventHandler(this.radioButtonAngleCustom_CheckedChanged);
            // 
            // radioButtonAngle60
            // 
            this.radioButtonAngle60.AutoSize = true;
            this.radioButtonAngle60.Location = new System.Drawing.Point(133, 25);
            this.radioButtonAngle60.Margin = new System.Windows.Forms.Padding(2);
            this.radioButtonAngle60.Name = "radioButtonAngle60";
            this.radioButtonAngle60.Size = new System.Drawing.Size(40, 21);
            this.radioButtonAngle60.TabIndex = 7;
            this.radioButtonAngle60.Text = "";
            this.radioButtonAngle60.UseVisualStyleBackColor = true;
            this.radioButtonAngle60.CheckedChanged += new System.EventHandler(this.radioButtonAngle60_CheckedChanged);
            // 
            // radioButtonAngle45
            // 
            this.radioButtonAngle45.AutoSize = true;
            this.radioButtonAngle45.Location = new System.Drawing.Point(74, 25);
            this.radioButtonAngle45.Margin = new System.Windows.Forms.Padding(2);
            this.radioButtonAngle45.Name = "radioButtonAngle45";
            this.radioButtonAngle45.Size = new System.Drawing.Size(40, 21);
            this.radioButtonAngle45.TabIndex = 6;
            this.radioButtonAngle45.Text = "";
            this.radioButtonAngle45.UseVisualStyleBackColor = true;
            this.radioButtonAngle45.CheckedChanged += new System.EventHandler(this.radioButtonAngle45_CheckedChanged);
            // 
            // radioButtonAngle22
            // 
            this.radioButtonAngle22.AutoSize = true;
            this.radioButtonAngle22.Location = new System.Drawing.Point(8, 25);
            this.radioButtonAngle22.Margin = new System.Windows.Forms.Padding(2);
            this.radioButtonAngle22.Name = "radioButtonAngle22";
            this.radioButtonAngle22.Size = new System.Drawing.Size(50, 21);
            this.radioButtonAngle22.TabIndex = 5;
            this.radioButtonAngle22.Text = "";
            this.radioButtonAngle22.UseVisualStyleBackColor = true;
            this.radioButtonAngle22.CheckedChanged += new System.EventHandler(this.radioButtonAngle22_CheckedChanged);
            // 
            // labelWidth
            // 
            this.labelWidth.AutoSize = true;
            this.labelWidth.Location = new System.Drawing.Point(16, 213);
            this.labelWidth.Name = "labelWidth";
            this.labelWidth.Size = new System.Drawing.Size(62, 17);
            this.labelWidth.TabIndex = 7;
            this.labelWidth.Text = "";
            // 
            // textBoxWidth
            // 
            this.textBoxWidth.Location = new System.Drawing.Point(109, 213);
            this.textBoxWidth.Name = "textBoxWidth";
            this.textBoxWidth.Size = new System.Drawing.Size(172, 23);
            this.textBoxWidth.TabIndex = 6;
            this.textBoxWidth.Text = "500";
            this.textBoxWidth.TextChanged += new System.EventHandler(this.textBoxWidth_TextChanged);
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = Resources.ImageDown;
            this.pictureBox2.Location = new System.Drawing.Point(271, 7);
            this.pictureBox2.Margin = new System.Windows.Forms.Padding(2);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(24, 26);
            this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox2.TabIndex = 13;
            this.pictureBox2.TabStop = false;
            this.toolTip1.SetToolTip(this.pictureBox2, "");
            this.pictureBox2.Click += new System.EventHandler(this.pictureBox2_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label4.Location = new System.Drawing.Point(-1, 7);
            this.label4.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(168, 17);
            this.label4.TabIndex = 9;
            this.label4.Text = Resources.圆主梁_矩形_圆_忙L1Y5M6;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = Resources.ImageUp;
            this.pictureBox1.Location = new System.Drawing.Point(242, 7);
            this.pictureBox1.Margin = new System.Windows.Forms.Padding(2);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(24, 26);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabIndex = 12;
            this.pictureBox1.TabStop = false;
            this.toolTip1.SetToolTip(this.pictureBox1, "");
            this.pictureBox1.Click += new System.EventHandler(this.pictureBox1_Click);
            // 
            // groupBoxShape
            // 
            this.groupBoxShape.Controls.Add(this.radioButtonRound);
            this.groupBoxShape.Controls.Add(this.radioButtonRect);
            this.groupBoxShape.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.groupBoxShape.Location = new System.Drawing.Point(4, 354);
            this.groupBoxShape.Margin = new System.Windows.Forms.Padding(2);
            this.groupBoxShape.Name = "groupBoxShape";
            this.groupBoxShape.Padding = new System.Windows.Forms.Padding(2);
            this.groupBoxShape.Size = new System.Drawing.Size(296, 60);
            this.groupBoxShape.TabIndex = 11;
            this.groupBoxShape.TabStop = false;
            this.groupBoxShape.Text = "";
            // 
            // radioButtonRound
            // 
            this.radioButtonRound.AutoSize = true;
            this.radioButtonRound.Location = new System.Drawing.Point(200, 25);
            this.radioButtonRound.Margin = new System.Windows.Forms.Padding(2);
            this.radioButtonRound.Name = "radioButtonRound";
            this.radioButtonRound.Size = new System.Drawing.Size(50, 21);
            this.radioButtonRound.TabIndex = 1;
            this.radioButtonRound.TabStop = true;
            this.radioButtonRound.Text = "";
            this.radioButtonRound.UseVisualStyleBackColor = true;
            this.radioButtonRound.CheckedChanged += new System.EventHandler(this.radioButtonRound_CheckedChanged);
            // 
            // radioButtonRect
            // 
            this.radioButtonRect.AutoSize = true;
            this.radioButtonRect.Checked = true;
            this.radioButtonRect.Location = new System.Drawing.Point(48, 26);
            this.radioButtonRect.Margin = new System.Windows.Forms.Padding(2);
            this.radioButtonRect.Name = "radioButtonRect";
            this.radioButtonRect.Size = new System.Drawing.Size(50, 21);
            this.radioButtonRect.TabIndex = 0;
            this.radioButtonRect.TabStop = true;
            this.radioButtonRect.Text = "";
            this.radioButtonRect.UseVisualStyleBackColor = true;
            this.radioButtonRect.CheckedChanged += new System.EventHandler(this.radioButtonRect_CheckedChanged);
            // 
            // groupBoxModel
            // 
            this.groupBoxModel.Controls.Add(this.radioButton12);
            this.groupBoxModel.Controls.Add(this.radioButton13);
            this.groupBoxModel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.groupBoxModel.Location = new System.Drawing.Point(4, 30);
            this.groupBoxModel.Margin = new System.Windows.Forms.Padding(2);
            this.groupBoxModel.Name = "groupBoxModel";
            this.groupBoxModel.Padding = new System.Windows.Forms.Padding(2);
            this.groupBoxModel.Size = new System.Drawing.Size(296, 60);
            this.groupBoxModel.TabIndex = 14;
            this.groupBoxModel.TabStop = false;
            this.groupBoxModel.Text = "";
            // 
            // radioButton12
            // 
            this.radioButton12.AutoSize = true;
            this.radioButton12.Checked = true;
            this.radioButton12.Location = new System.Drawing.Point(183, 26);
            this.radioButton12.Margin = new System.Windows.Forms.Padding(2);
            this.radioButton12.Name = "radioButton12";
            this.radioButton12.Size = new System.Drawing.Size(74, 21);
            this.radioButton12.TabIndex = 1;
            this.radioButton12.TabStop = true;
            this.radioButton12.Text = "";
            this.radioButton12.UseVisualStyleBackColor = true;
            this.radioButton12.CheckedChanged += new System.EventHandler(this.radioButton12_CheckedChanged);
            // 
            // radioButton13
            // 
            this.radioButton13.AutoSize = true;
            this.radioButton13.Location = new System.Drawing.Point(48, 26);
            this.radioButton13.Margin = new System.Windows.Forms.Padding(2);
            this.radioButton13.Name = "radioButton13";
            this.radioButton13.Size = new System.Drawing.Size(74, 21);
            this.radioButton13.TabIndex = 0;
            this.radioButton13.Text = "";
            this.radioButton13.UseVisualStyleBackColor = true;
            this.radioButton13.CheckedChanged += new System.EventHandler(this.radioButton13_CheckedChanged);
            // 
            // FormRoundBeamUseHand
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(304, 418);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.groupBoxModel);
            this.Controls.Add(this.groupBoxParam);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.groupBoxShape);
            this.Controls.Add(this.button1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(326, 463);
            this.MinimizeBox = false;
            this.Name = "FormRoundBeamUseHand";
            this.Text = "FormRoundBeamUseHand";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormRoundBeamUseHand_FormClosed);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.myForm_KeyPress);
            this.MouseLeave += new System.EventHandler(this.FormRoundBeamUseHand_MouseLeave);
            this.groupBoxParam.ResumeLayout(false);
            this.groupBoxParam.PerformLayout();
            this.groupBoxDirection.ResumeLayout(false);
            this.groupBoxDirection.PerformLayout();
            this.groupBoxAngle.ResumeLayout(false);
            this.groupBoxAngle.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.groupBoxShape.ResumeLayout(false);
            this.groupBoxShape.PerformLayout();
            this.groupBoxModel.ResumeLayout(false);
            this.groupBoxModel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
