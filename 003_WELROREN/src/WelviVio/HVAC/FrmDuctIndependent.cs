/*
 * Builds a fixed-size dialog of check boxes, radio groups and a level combo box for marking
 * independent ducts, then loads a hard-coded mark setting and font setting into public fields.
 * Every option handler ends in RefreshMark, which does nothing until MarkSetting has been loaded.
 * The leader-line and multiple-duct handlers also change which reference-line controls are
 * enabled, set IsChangeSel and call SaveSetting. Closing the form calls SaveSetting too, and
 * pressing Escape closes it.
 */
namespace WelviVio.HVAC
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    public class FrmDuctIndependent : Form
    {
        /// <summary>
        /// Binds to the ANSI entry point of the Win32 SendMessage, so the managed name differs from
        /// the exported one.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessageA")]
        public static extern int SendMessage(IntPtr hwnd, int wMsg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Binds the Win32 call that synthesizes a key press or release from a virtual-key code and
        /// flags.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "keybd_event")]
        public static extern void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);

        /// <summary>
        /// InitializeComponent must run before InitForm, because LoadSetting and RefreshMark read
        /// controls that only exist after it. IsInit is true only while InitForm runs.
        /// </summary>
        public FrmDuctIndependent()
        {
            this.MarkSetting = null;
            this.IsChangeSel = false;
            this.commFont = null;
            this.IsInit = false;
            this.components = null;
            this.InitializeComponent();
            this.IsInit = true;
            this.InitForm();
            this.IsInit = false;
        }

        /// <summary>
        /// Builds a new DuctMarkSet from literals on each call, so every caller gets the same
        /// values and nothing is read from storage.
        /// </summary>
        public WELROREN.Command.LJLogic.DuctMarkSet GetDuctMarkSetting()
        {
            return new WELROREN.Command.LJLogic.DuctMarkSet
            {
                MarkContent = "RyC:Size\n0#FAD:HightOffset\nFJ:Height",
                OffsetPrefix = "0#FAD:",
                OffsetSuffix = "\nFJ:",
                Splite = "\n",
                TubeLength = 1000.0,
                DuctSuffix = ":",
                DuctPrefix = "RyC:",
                UnitVisible = "D",
                PrefixSource = "D#B:D#BBCDEF\nC8E:E0C8\n0#FAD:FABBCD\nD60:D60\nEF2:F20EF\n558D19:558D1",
                SignSource = "FJ/1蚌╊25:FJ/1蚌╊25\nGJ/104Δ25:GJ/104Δ25\n79°:79°",
                SpliteSource = "1:1\n2:2\n3:3",
                DrawMarkSign = "FJ/1蚌╊25"
            };
        }

        private void InitForm()
        {
            this.LoadSetting();
        }

        /// <summary>
        /// Returns true at the first combo item whose ToString equals MarkSetting.OffsetPrefix. It
        /// needs MarkSetting to be loaded, because a null MarkSetting throws here.
        /// </summary>
        private bool ContainsOffsetPrefix()
        {
            bool found = false;
            foreach (object item in this.cbmLevel.Items)
            {
                if (item.ToString() == this.MarkSetting.OffsetPrefix)
                {
                    found = true;
                    break;
                }
            }
            return found;
        }

        private void LoadSetting()
        {
            // MarkSetting is assigned before RefreshMark runs, because RefreshMark returns at once
            // while it is null.
            this.MarkSetting = this.GetDuctMarkSetting();
            this.commFont = this.GetFontSetting();
            this.RefreshMark();
        }

        private void SaveSetting()
        {
        }

        private void BtnSure_Click(object sender, EventArgs e)
        {
        }

        private void ChbLevel_CheckedChanged(object sender, EventArgs e)
        {
            // The level combo box can be used only while the level check box is ticked.
            this.cbmLevel.Enabled = this.chbLevel.Checked;
            this.RefreshMark();
        }

        private void FrmDuctIndependent_FormClosed(object sender, FormClosedEventArgs e)
        {
            this.SaveSetting();
        }

        private void ChbMark_CheckedChanged(object sender, EventArgs e)
        {
            this.RefreshMark();
        }

        private void CbmLevel_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.RefreshMark();
        }

        private void RefreshMark()
        {
            // Handlers can fire before LoadSetting has run, and this guard makes those early calls
            // do nothing.
            if (this.MarkSetting == null)
            {
                return;
            }
            if (this.rboSingle.Checked)
            {
            }
        }

        /// <summary>
        /// Both the upper and the lower reference line give "D". Any other state, such as rboOnLine
        /// checked or no button checked, gives "H".
        /// </summary>
        private string GetReferenceLine()
        {
            if (this.rboUpLine.Checked)
            {
                return "D";
            }
            if (this.rboDownLine.Checked)
            {
                return "D";
            }
            return "H";
        }

        private void FrmDuctIndependent_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Key character 27 is Escape.
            if (e.KeyChar == 27)
            {
                base.Close();
            }
        }

        private void FrmDuctIndependent_Load(object sender, EventArgs e)
        {
        }

        private void FrmDuctIndependent_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        private void RboMultiple_CheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged fires both when the button is checked and when it is unchecked.
            // groupBox3 is changed only on the checked transition: it is disabled when a leader
            // line is chosen and enabled otherwise.
            if (this.rboMultiple.Checked)
            {
                if (this.rboLine.Checked)
                {
                    this.groupBox3.Enabled = false;
                }
                else
                {
                    this.groupBox3.Enabled = true;
                }
            }
            this.RefreshMark();
            this.IsChangeSel = true;
            this.SaveSetting();
        }

        private void RboReferenceLine_CheckedChanged(object sender, EventArgs e)
        {
            this.RefreshMark();
        }

        private void RboLine_CheckedChanged(object sender, EventArgs e)
        {
            // Runs on both transitions, so checking rboNoLine re-enables the three reference-line
            // buttons through rboLine's unchecked event.
            this.rboUpLine.Enabled = !this.rboLine.Checked;
            this.rboOnLine.Enabled = !this.rboLine.Checked;
            this.rboDownLine.Enabled = !this.rboLine.Checked;
            this.RefreshMark();
            this.IsChangeSel = true;
            this.SaveSetting();
        }

        private void RboSingle_CheckedChanged(object sender, EventArgs e)
        {
            this.RefreshMark();
        }

        private void RboNoLine_CheckedChanged(object sender, EventArgs e)
        {
            this.RefreshMark();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The three reference-line buttons share one handler, and chbCode, chbSize, chbAir and
        /// chbSpeed share ChbMark_CheckedChanged. cbmLevel uses DropDownList style, so only its
        /// three listed items can be selected.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(FrmDuctIndependent));
            this.btnSure = new Button();
            this.groupBox3 = new GroupBox();
            this.rboDownLine = new RadioButton();
            this.rboOnLine = new RadioButton();
            this.rboUpLine = new RadioButton();
            this.groupBox1 = new GroupBox();
            this.rboLine = new RadioButton();
            this.rboNoLine = new RadioButton();
            this.groupBox2 = new GroupBox();
            this.rboMultiple = new RadioButton();
            this.rboSingle = new RadioButton();
            this.groupBox6 = new GroupBox();
            this.chbSpeed = new CheckBox();
            this.chbAir = new CheckBox();
            this.cbmLevel = new ComboBox();
            this.chbLevel = new CheckBox();
            this.chbSize = new CheckBox();
            this.chbCode = new CheckBox();
            this.groupBox8 = new GroupBox();
            this.pictureBox1 = new PictureBox();
            this.groupBox3.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.groupBox8.SuspendLayout();
            ((ISupportInitialize)this.pictureBox1).BeginInit();
            this.SuspendLayout();
            this.btnSure.Location = new Point(37, 474);
            this.btnSure.Margin = new Padding(2);
            this.btnSure.Name = "btnSure";
            this.btnSure.Size = new Size(68, 24);
            this.btnSure.TabIndex = 5;
            this.btnSure.Text = "确定";
            this.btnSure.UseVisualStyleBackColor = true;
            this.btnSure.Click += this.BtnSure_Click;
            this.groupBox3.Controls.Add(this.rboDownLine);
            this.groupBox3.Controls.Add(this.rboOnLine);
            this.groupBox3.Controls.Add(this.rboUpLine);
            this.groupBox3.Location = new Point(10, 386);
            this.groupBox3.Margin = new Padding(2);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Padding = new Padding(2);
            this.groupBox3.Size = new Size(135, 84);
            this.groupBox3.TabIndex = 4;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "参照线";
            this.rboDownLine.AutoSize = true;
            this.rboDownLine.Location = new Point(14, 60);
            this.rboDownLine.Margin = new Padding(2);
            this.rboDownLine.Name = "rboDownLine";
            this.rboDownLine.Size = new Size(71, 16);
            this.rboDownLine.TabIndex = 2;
            this.rboDownLine.TabStop = true;
            this.rboDownLine.Text = "下参照线";
            this.rboDownLine.UseVisualStyleBackColor = true;
            this.rboDownLine.CheckedChanged += this.RboReferenceLine_CheckedChanged;
            this.rboOnLine.AutoSize = true;
            this.rboOnLine.Location = new Point(14, 41);
            this.rboOnLine.Margin = new Padding(2);
            this.rboOnLine.Name = "rboOnLine";
            this.rboOnLine.Size = new Size(71, 16);
            this.rboOnLine.TabIndex = 1;
            this.rboOnLine.TabStop = true;
            this.rboOnLine.Text = "原位置线";
            this.rboOnLine.UseVisualStyleBackColor = true;
            this.rboOnLine.CheckedChanged += this.RboReferenceLine_CheckedChanged;
            this.rboUpLine.AutoSize = true;
            this.rboUpLine.Location = new Point(14, 20);
            this.rboUpLine.Margin = new Padding(2);
            this.rboUpLine.Name = "rboUpLine";
            this.rboUpLine.Size = new Size(71, 16);
            this.rboUpLine.TabIndex = 0;
            this.rboUpLine.TabStop = true;
            this.rboUpLine.Text = "上参照线";
            this.rboUpLine.UseVisualStyleBackColor = true;
            this.rboUpLine.CheckedChanged += this.RboReferenceLine_CheckedChanged;
            this.groupBox1.Controls.Add(this.rboLine);
            this.groupBox1.Controls.Add(this.rboNoLine);
            this.groupBox1.Location = new Point(10, 315);
            this.groupBox1.Margin = new Padding(2);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new Padding(2);
            this.groupBox1.Size = new Size(135, 65);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "是否引线";
            this.rboLine.AutoSize = true;
            this.rboLine.Location = new Point(14, 41);
            this.rboLine.Margin = new Padding(2);
            this.rboLine.Name = "rboLine";
            this.rboLine.Size = new Size(59, 16);
            this.rboLine.TabIndex = 1;
            this.rboLine.TabStop = true;
            this.rboLine.Text = "有引线";
            this.rboLine.UseVisualStyleBackColor = true;
            this.rboLine.CheckedChanged += this.RboLine_CheckedChanged;
            this.rboNoLine.AutoSize = true;
            this.rboNoLine.Location = new Point(14, 20);
            this.rboNoLine.Margin = new Padding(2);
            this.rboNoLine.Name = "rboNoLine";
            this.rboNoLine.Size = new Size(59, 16);
            this.rboNoLine.TabIndex = 0;
            this.rboNoLine.TabStop = true;
            this.rboNoLine.Text = "无引线";
            this.rboNoLine.UseVisualStyleBackColor = true;
            this.rboNoLine.CheckedChanged += this.RboNoLine_CheckedChanged;
            this.groupBox2.Controls.Add(this.rboMultiple);
            this.groupBox2.Controls.Add(this.rboSingle);
            this.groupBox2.Location = new Point(10, 240);
            this.groupBox2.Margin = new Padding(2);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Padding = new Padding(2);
            this.groupBox2.Size = new Size(135, 67);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "多管多否";
            this.rboMultiple.AutoSize = true;
            this.rboMultiple.Location = new Point(14, 41);
            this.rboMultiple.Margin = new Padding(2);
            this.rboMultiple.Name = "rboMultiple";
            this.rboMultiple.Size = new Size(71, 16);
            this.rboMultiple.TabIndex = 1;
            this.rboMultiple.TabStop = true;
            this.rboMultiple.Text = "相邻多管";
            this.rboMultiple.UseVisualStyleBackColor = true;
            this.rboMultiple.CheckedChanged += this.RboMultiple_CheckedChanged;
            this.rboSingle.AutoSize = true;
            this.rboSingle.Location = new Point(14, 20);
            this.rboSingle.Margin = new Padding(2);
            this.rboSingle.Name = "rboSingle";
            this.rboSingle.Size = new Size(71, 16);
            this.rboSingle.TabIndex = 0;
            this.rboSingle.TabStop = true;
            this.rboSingle.Text = "独立单管";
            this.rboSingle.UseVisualStyleBackColor = true;
            this.rboSingle.CheckedChanged += this.RboSingle_CheckedChanged;
            this.groupBox6.Controls.Add(this.chbSpeed);
            this.groupBox6.Controls.Add(this.chbAir);
            this.groupBox6.Controls.Add(this.cbmLevel);
            this.groupBox6.Controls.Add(this.chbLevel);
            this.groupBox6.Controls.Add(this.chbSize);
            this.groupBox6.Controls.Add(this.chbCode);
            this.groupBox6.Location = new Point(10, 134);
            this.groupBox6.Margin = new Padding(2);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Padding = new Padding(2);
            this.groupBox6.Size = new Size(135, 98);
            this.groupBox6.TabIndex = 1;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "标注设置";
            this.chbSpeed.AutoSize = true;
            this.chbSpeed.Location = new Point(67, 70);
            this.chbSpeed.Margin = new Padding(2);
            this.chbSpeed.Name = "chbSpeed";
            this.chbSpeed.Size = new Size(48, 16);
            this.chbSpeed.TabIndex = 5;
            this.chbSpeed.Text = "流速";
            this.chbSpeed.UseVisualStyleBackColor = true;
            this.chbSpeed.CheckedChanged += this.ChbMark_CheckedChanged;
            this.chbAir.AutoSize = true;
            this.chbAir.Location = new Point(5, 70);
            this.chbAir.Margin = new Padding(2);
            this.chbAir.Name = "chbAir";
            this.chbAir.Size = new Size(48, 16);
            this.chbAir.TabIndex = 4;
            this.chbAir.Text = "风量";
            this.chbAir.UseVisualStyleBackColor = true;
            this.chbAir.CheckedChanged += this.ChbMark_CheckedChanged;
            this.cbmLevel.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbmLevel.FormattingEnabled = true;
            this.cbmLevel.Items.AddRange(new object[]
            {
                "FJ/1蚌╊25",
                "RyC:0#FAD:FABBCD",
                "1"
            });
            this.cbmLevel.Location = new Point(68, 45);
            this.cbmLevel.Margin = new Padding(2);
            this.cbmLevel.Name = "cbmLevel";
            this.cbmLevel.Size = new Size(44, 20);
            this.cbmLevel.TabIndex = 3;
            this.cbmLevel.SelectedIndexChanged += this.CbmLevel_SelectedIndexChanged;
            this.chbLevel.AutoSize = true;
            this.chbLevel.Location = new Point(5, 45);
            this.chbLevel.Margin = new Padding(2);
            this.chbLevel.Name = "chbLevel";
            this.chbLevel.Size = new Size(48, 16);
            this.chbLevel.TabIndex = 2;
            this.chbLevel.Text = "标高";
            this.chbLevel.UseVisualStyleBackColor = true;
            this.chbLevel.CheckedChanged += this.ChbLevel_CheckedChanged;
            this.chbSize.AutoSize = true;
            this.chbSize.Location = new Point(68, 21);
            this.chbSize.Margin = new Padding(2);
            this.chbSize.Name = "chbSize";
            this.chbSize.Size = new Size(48, 16);
            this.chbSize.TabIndex = 1;
            this.chbSize.Text = "尺寸";
            this.chbSize.UseVisualStyleBackColor = true;
            this.chbSize.CheckedChanged += this.ChbMark_CheckedChanged;
            this.chbCode.AutoSize = true;
            this.chbCode.Location = new Point(5, 21);
            this.chbCode.Margin = new Padding(2);
            this.chbCode.Name = "chbCode";
            this.chbCode.Size = new Size(48, 16);
            this.chbCode.TabIndex = 0;
            this.chbCode.Text = "编号";
            this.chbCode.UseVisualStyleBackColor = true;
            this.chbCode.CheckedChanged += this.ChbMark_CheckedChanged;
            this.groupBox8.Controls.Add(this.pictureBox1);
            this.groupBox8.Location = new Point(10, 10);
            this.groupBox8.Margin = new Padding(2);
            this.groupBox8.Name = "groupBox8";
            this.groupBox8.Padding = new Padding(2);
            this.groupBox8.Size = new Size(135, 118);
            this.groupBox8.TabIndex = 0;
            this.groupBox8.TabStop = false;
            this.groupBox8.Text = "管道示例";
            this.pictureBox1.Image = (Image)componentResourceManager.GetObject("pictureBox1.Image");
            this.pictureBox1.Location = new Point(5, 14);
            this.pictureBox1.Margin = new Padding(2);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(125, 100);
            this.pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            base.AutoScaleDimensions = new SizeF(6f, 12f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(151, 508);
            base.Controls.Add(this.btnSure);
            base.Controls.Add(this.groupBox3);
            base.Controls.Add(this.groupBox1);
            base.Controls.Add(this.groupBox2);
            base.Controls.Add(this.groupBox6);
            base.Controls.Add(this.groupBox8);
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            base.Margin = new Padding(2);
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "FrmDuctIndependent";
            base.ShowInTaskbar = false;
            this.Text = "独立风管标记";
            base.FormClosing += this.FrmDuctIndependent_FormClosing;
            base.FormClosed += this.FrmDuctIndependent_FormClosed;
            base.Load += this.FrmDuctIndependent_Load;
            base.KeyPress += this.FrmDuctIndependent_KeyPress;
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.groupBox8.ResumeLayout(false);
            ((ISupportInitialize)this.pictureBox1).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Returns a new font setting built from fixed literals on each call.
        /// </summary>
        public WELROREN.Command.LJLogic.CommonFont GetFontSetting()
        {
            return new WELROREN.Command.LJLogic.CommonFont
            {
                Font = "chineset.shx",
                FontHeight = 3.0,
                FontGWRotia = 0.7,
                Align = "MiddleLeft",
                LeadRotia = 1.1,
                Presice = "0.0",
                LeadDistance = 2.0,
                TubeDistance = 2.0
            };
        }

        /// <summary>
        /// Stays null until LoadSetting assigns it.
        /// </summary>
        public WELROREN.Command.LJLogic.DuctMarkSet MarkSetting;

        /// <summary>
        /// Set to true by the multiple-duct and leader-line handlers; only the constructor sets it
        /// back to false.
        /// </summary>
        public bool IsChangeSel;

        public WELROREN.Command.LJLogic.CommonFont commFont;

        public bool IsInit;

        /// <summary>
        /// Left null by the constructor, which is why Dispose checks it before disposing.
        /// </summary>
        private IContainer components;

        private GroupBox groupBox8;

        private PictureBox pictureBox1;

        private GroupBox groupBox6;

        public CheckBox chbSpeed;

        public CheckBox chbAir;

        public CheckBox chbLevel;

        public CheckBox chbSize;

        public CheckBox chbCode;

        private GroupBox groupBox2;

        private GroupBox groupBox1;

        private GroupBox groupBox3;

        private Button btnSure;

        public RadioButton rboMultiple;

        public RadioButton rboSingle;

        public RadioButton rboLine;

        public RadioButton rboNoLine;

        public RadioButton rboDownLine;

        public RadioButton rboOnLine;

        public RadioButton rboUpLine;

        public ComboBox cbmLevel;
    }
}
