using System.Collections.Generic;


using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

using WELROREN.Command.Properties;
using Autodesk.Revit.DB;
using WELROREN.Utils;
using WELROREN.Command.Comprehensive;

namespace WELROREN.Command.FormCmd
{
    partial class FormPipeAlignMent
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            groupBox1 = new GroupBox();
            radioButton3 = new RadioButton();
            radioButton2 = new RadioButton();
            radioButton1 = new RadioButton();
            label1 = new Label();
            comboBox1 = new ComboBox();
            pictureBox3 = new PictureBox();
            pictureBox1 = new PictureBox();
            label3 = new Label();
            groupBox2 = new GroupBox();
            checkBox4 = new CheckBox();
            checkBox3 = new CheckBox();
            checkBox2 = new CheckBox();
            checkBox1 = new CheckBox();
            groupBox3 = new GroupBox();
            rbtnTop = new RadioButton();
            rbtnMiddle = new RadioButton();
            rbtnMidOffset = new RadioButton();
            rbtnBottom = new RadioButton();
            rbtnAutoAdjust = new RadioButton();
            groupBox5 = new GroupBox();
            txtTopEle = new TextBox();
            label4 = new Label();
            txtEndEle = new TextBox();
            label6 = new Label();
            comboBox3 = new ComboBox();
            label10 = new Label();
            txtOffset = new TextBox();
            label11 = new Label();
            comboLevels = new ComboBox();
            label12 = new Label();
            rbtnManualAdjust = new RadioButton();
            groupBox4 = new GroupBox();
            rbtnSinglePipe = new RadioButton();
            rbtnPipeGroup = new RadioButton();
            tip = new ToolTip(components);
            groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pictureBox3).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pictureBox1).BeginInit();
            groupBox2.SuspendLayout();
            groupBox3.SuspendLayout();
            groupBox5.SuspendLayout();
            groupBox4.SuspendLayout();
            SuspendLayout();
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(radioButton3);
            groupBox1.Controls.Add(radioButton2);
            groupBox1.Controls.Add(radioButton1);
            groupBox1.Location = new System.Drawing.Point(399, 266);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new System.Drawing.Size(280, 72);
            groupBox1.TabIndex = 0;
            groupBox1.TabStop = false;
            groupBox1.Text = "操作";
            // 
            // radioButton3
            // 
            radioButton3.AutoSize = true;
            radioButton3.Location = new System.Drawing.Point(207, 20);
            radioButton3.Name = "radioButton3";
            radioButton3.Size = new System.Drawing.Size(71, 16);
            radioButton3.TabIndex = 4;
            radioButton3.Text = "打断-Ⅱ";
            radioButton3.UseVisualStyleBackColor = true;
            // 
            // radioButton2
            // 
            radioButton2.AutoSize = true;
            radioButton2.Location = new System.Drawing.Point(108, 19);
            radioButton2.Name = "radioButton2";
            radioButton2.Size = new System.Drawing.Size(95, 16);
            radioButton2.TabIndex = 1;
            radioButton2.Text = "打断-不结束";
            radioButton2.UseVisualStyleBackColor = true;
            // 
            // radioButton1
            // 
            radioButton1.AutoSize = true;
            radioButton1.Checked = true;
            radioButton1.Location = new System.Drawing.Point(9, 19);
            radioButton1.Name = "radioButton1";
            radioButton1.Size = new System.Drawing.Size(95, 16);
            radioButton1.TabIndex = 0;
            radioButton1.TabStop = true;
            radioButton1.Text = "打断-结束";
            radioButton1.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(11, 30);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(68, 17);
            label1.TabIndex = 3;
            label1.Text = "主调整方式";
            // 
            // comboBox1
            // 
            comboBox1.BackColor = System.Drawing.Color.White;
            comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox1.FormattingEnabled = true;
            comboBox1.Location = new System.Drawing.Point(84, 27);
            comboBox1.Name = "comboBox1";
            comboBox1.Size = new System.Drawing.Size(94, 25);
            comboBox1.TabIndex = 2;
            // 
            // pictureBox3
            // 
            pictureBox3.Image = Resources.RightButtonImage();
            pictureBox3.Location = new System.Drawing.Point(344, 3);
            pictureBox3.Margin = new Padding(2);
            pictureBox3.Name = "pictureBox3";
            pictureBox3.Size = new System.Drawing.Size(24, 26);
            pictureBox3.SizeMode = PictureBoxSizeMode.Zoom;
            pictureBox3.TabIndex = 11;
            pictureBox3.TabStop = false;
            tip.SetToolTip(pictureBox3, "取消");
            pictureBox3.Click += pictureBox3_Click;
            // 
            // pictureBox1
            // 
            pictureBox1.Image = Resources.LeftButtonImage();
            pictureBox1.Location = new System.Drawing.Point(312, 3);
            pictureBox1.Margin = new Padding(2);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new System.Drawing.Size(24, 26);
            pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
            pictureBox1.TabIndex = 10;
            pictureBox1.TabStop = false;
            tip.SetToolTip(pictureBox1, "单个调整");
            pictureBox1.Click += pictureBox1_Click;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Font = new System.Drawing.Font("Microsoft YaHei UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 134);
            label3.Location = new System.Drawing.Point(9, 8);
            label3.Margin = new Padding(2, 0, 2, 0);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(144, 17);
            label3.TabIndex = 8;
            label3.Text = "请选择至少两根管道";
            // 
            // groupBox2
            // 
            groupBox2.Controls.Add(checkBox4);
            groupBox2.Controls.Add(checkBox3);
            groupBox2.Controls.Add(checkBox2);
            groupBox2.Controls.Add(checkBox1);
            groupBox2.Font = new System.Drawing.Font("Microsoft YaHei UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 134);
            groupBox2.Location = new System.Drawing.Point(382, 114);
            groupBox2.Margin = new Padding(2);
            groupBox2.Name = "groupBox2";
            groupBox2.Padding = new Padding(2);
            groupBox2.Size = new System.Drawing.Size(336, 59);
            groupBox2.TabIndex = 13;
            groupBox2.TabStop = false;
            groupBox2.Text = "调整图层";
            // 
            // checkBox4
            // 
            checkBox4.AutoSize = true;
            checkBox4.Checked = true;
            checkBox4.CheckState = CheckState.Checked;
            checkBox4.Location = new System.Drawing.Point(251, 26);
            checkBox4.Margin = new Padding(2);
            checkBox4.Name = "checkBox4";
            checkBox4.Size = new System.Drawing.Size(61, 25);
            checkBox4.TabIndex = 15;
            checkBox4.Text = "桥架";
            checkBox4.UseVisualStyleBackColor = true;
            // 
            // checkBox3
            // 
            checkBox3.AutoSize = true;
            checkBox3.Checked = true;
            checkBox3.CheckState = CheckState.Checked;
            checkBox3.Location = new System.Drawing.Point(177, 26);
            checkBox3.Margin = new Padding(2);
            checkBox3.Name = "checkBox3";
            checkBox3.Size = new System.Drawing.Size(61, 25);
            checkBox3.TabIndex = 14;
            checkBox3.Text = "线管";
            checkBox3.UseVisualStyleBackColor = true;
            // 
            // checkBox2
            // 
            checkBox2.AutoSize = true;
            checkBox2.Checked = true;
            checkBox2.CheckState = CheckState.Checked;
            checkBox2.Location = new System.Drawing.Point(109, 26);
            checkBox2.Margin = new Padding(2);
            checkBox2.Name = "checkBox2";
            checkBox2.Size = new System.Drawing.Size(61, 25);
            checkBox2.TabIndex = 13;
            checkBox2.Text = "水管";
            checkBox2.UseVisualStyleBackColor = true;
            // 
            // checkBox1
            // 
            checkBox1.AutoSize = true;
            checkBox1.Checked = true;
            checkBox1.CheckState = CheckState.Checked;
            checkBox1.Location = new System.Drawing.Point(36, 26);
            checkBox1.Margin = new Padding(2);
            checkBox1.Name = "checkBox1";
            checkBox1.Size = new System.Drawing.Size(61, 25);
            checkBox1.TabIndex = 12;
            checkBox1.Text = "风管";
            checkBox1.UseVisualStyleBackColor = true;
            // 
            // groupBox3
            // 
            groupBox3.Controls.Add(rbtnTop);
            groupBox3.Controls.Add(rbtnMiddle);
            groupBox3.Controls.Add(rbtnMidOffset);
            groupBox3.Controls.Add(rbtnBottom);
            groupBox3.Font = new System.Drawing.Font("Microsoft YaHei UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 134);
            groupBox3.Location = new System.Drawing.Point(4, 90);
            groupBox3.Margin = new Padding(2);
            groupBox3.Name = "groupBox3";
            groupBox3.Padding = new Padding(2);
            groupBox3.Size = new System.Drawing.Size(364, 63);
            groupBox3.TabIndex = 14;
            groupBox3.TabStop = false;
            // 
            // rbtnTop
            // 
            rbtnTop.AutoSize = true;
            rbtnTop.Location = new System.Drawing.Point(272, 25);
            rbtnTop.Margin = new Padding(2);
            rbtnTop.Name = "rbtnTop";
            rbtnTop.Size = new System.Drawing.Size(74, 21);
            rbtnTop.TabIndex = 15;
            rbtnTop.Text = "居顶";
            rbtnTop.UseVisualStyleBackColor = true;
            rbtnTop.CheckedChanged += rbtnTop_CheckedChanged;
            // 
            // rbtnMiddle
            // 
            rbtnMiddle.AutoSize = true;
            rbtnMiddle.Checked = true;
            rbtnMiddle.Location = new System.Drawing.Point(183, 25);
            rbtnMiddle.Margin = new Padding(2);
            rbtnMiddle.Name = "rbtnMiddle";
            rbtnMiddle.Size = new System.Drawing.Size(74, 21);
            rbtnMiddle.TabIndex = 5;
            rbtnMiddle.TabStop = true;
            rbtnMiddle.Text = "居中";
            rbtnMiddle.UseVisualStyleBackColor = true;
            rbtnMiddle.CheckedChanged += rbtnMiddle_CheckedChanged;
            // 
            // rbtnMidOffset
            // 
            rbtnMidOffset.AutoSize = true;
            rbtnMidOffset.Location = new System.Drawing.Point(104, 25);
            rbtnMidOffset.Margin = new Padding(2);
            rbtnMidOffset.Name = "rbtnMidOffset";
            rbtnMidOffset.Size = new System.Drawing.Size(62, 21);
            rbtnMidOffset.TabIndex = 1;
            rbtnMidOffset.Text = "居中偏移";
            rbtnMidOffset.UseVisualStyleBackColor = true;
            rbtnMidOffset.CheckedChanged += rbtnMidOffset_CheckedChanged;
            // 
            // rbtnBottom
            // 
            rbtnBottom.AutoSize = true;
            rbtnBottom.Location = new System.Drawing.Point(31, 25);
            rbtnBottom.Margin = new Padding(2);
            rbtnBottom.Name = "rbtnBottom";
            rbtnBottom.Size = new System.Drawing.Size(62, 21);
            rbtnBottom.TabIndex = 0;
            rbtnBottom.Text = "居底";
            rbtnBottom.UseVisualStyleBackColor = true;
            rbtnBottom.CheckedChanged += rbtnBottom_CheckedChanged;
            // 
            // rbtnAutoAdjust
            // 
            rbtnAutoAdjust.AutoSize = true;
            rbtnAutoAdjust.Checked = true;
            rbtnAutoAdjust.Font = new System.Drawing.Font("Microsoft YaHei UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 134);
            rbtnAutoAdjust.Location = new System.Drawing.Point(144, 198);
            rbtnAutoAdjust.Margin = new Padding(2);
            rbtnAutoAdjust.Name = "rbtnAutoAdjust";
            rbtnAutoAdjust.Size = new System.Drawing.Size(74, 21);
            rbtnAutoAdjust.TabIndex = 16;
            rbtnAutoAdjust.TabStop = true;
            rbtnAutoAdjust.Text = "自动调整";
            rbtnAutoAdjust.UseVisualStyleBackColor = true;
            rbtnAutoAdjust.CheckedChanged += rbtnAutoAdjust_CheckedChanged;
            // 
            // groupBox5
            // 
            groupBox5.Controls.Add(txtTopEle);
            groupBox5.Controls.Add(label4);
            groupBox5.Controls.Add(txtEndEle);
            groupBox5.Controls.Add(label6);
            groupBox5.Controls.Add(comboBox3);
            groupBox5.Controls.Add(label10);
            groupBox5.Controls.Add(txtOffset);
            groupBox5.Controls.Add(label11);
            groupBox5.Controls.Add(comboLevels);
            groupBox5.Controls.Add(label12);
            groupBox5.Controls.Add(comboBox1);
            groupBox5.Controls.Add(label1);
            groupBox5.Font = new System.Drawing.Font("Microsoft YaHei UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 134);
            groupBox5.Location = new System.Drawing.Point(4, 210);
            groupBox5.Margin = new Padding(2);
            groupBox5.Name = "groupBox5";
            groupBox5.Padding = new Padding(2);
            groupBox5.Size = new System.Drawing.Size(364, 128);
            groupBox5.TabIndex = 15;
            groupBox5.TabStop = false;
            // 
            // txtTopEle
            // 
            txtTopEle.Location = new System.Drawing.Point(308, 95);
            txtTopEle.Margin = new Padding(2);
            txtTopEle.Name = "txtTopEle";
            txtTopEle.Size = new System.Drawing.Size(49, 23);
            txtTopEle.TabIndex = 14;
            txtTopEle.Text = "0";
            txtTopEle.TextChanged += txtTopEle_TextChanged;
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(196, 98);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(98, 17);
            label4.TabIndex = 13;
            label4.Text = "对齐顶部高程";
            // 
            // txtEndEle
            // 
            txtEndEle.Location = new System.Drawing.Point(129, 97);
            txtEndEle.Margin = new Padding(2);
            txtEndEle.Name = "txtEndEle";
            txtEndEle.Size = new System.Drawing.Size(49, 23);
            txtEndEle.TabIndex = 12;
            txtEndEle.Text = "0";
            txtEndEle.TextChanged += txtEndEle_TextChanged;
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.Location = new System.Drawing.Point(11, 97);
            label6.Name = "label6";
            label6.Size = new System.Drawing.Size(98, 17);
            label6.TabIndex = 11;
            label6.Text = "对齐末端高程";
            // 
            // comboBox3
            // 
            comboBox3.BackColor = System.Drawing.Color.White;
            comboBox3.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox3.FormattingEnabled = true;
            comboBox3.Items.AddRange(new object[] { "自动调整", "齐底对齐", "齐中对齐", "中心对齐", "齐线对齐", "齐面底对齐", "齐面中对齐", "齐面向顶部对齐", "齐设置高程", "对齐方式10", "对齐方式11", "对齐方式12", "对齐方式13", "对齐方式14", "" });
            comboBox3.Location = new System.Drawing.Point(246, 59);
            comboBox3.Name = "comboBox3";
            comboBox3.Size = new System.Drawing.Size(111, 25);
            comboBox3.TabIndex = 8;
            // 
            // label10
            // 
            label10.AutoSize = true;
            label10.Location = new System.Drawing.Point(196, 66);
            label10.Name = "label10";
            label10.Size = new System.Drawing.Size(44, 17);
            label10.TabIndex = 9;
            label10.Text = "副调整";
            // 
            // txtOffset
            // 
            txtOffset.Location = new System.Drawing.Point(129, 61);
            txtOffset.Margin = new Padding(2);
            txtOffset.Name = "txtOffset";
            txtOffset.Size = new System.Drawing.Size(49, 23);
            txtOffset.TabIndex = 7;
            txtOffset.Text = "0";
            txtOffset.TextChanged += txtOffset_TextChanged;
            // 
            // label11
            // 
            label11.AutoSize = true;
            label11.Location = new System.Drawing.Point(11, 64);
            label11.Name = "label11";
            label11.Size = new System.Drawing.Size(86, 17);
            label11.TabIndex = 6;
            label11.Text = "水平副偏移值";
            // 
            // comboLevels
            // 
            comboLevels.BackColor = System.Drawing.Color.White;
            comboLevels.DropDownStyle = ComboBoxStyle.DropDownList;
            comboLevels.FormattingEnabled = true;
            comboLevels.Location = new System.Drawing.Point(281, 25);
            comboLevels.Name = "comboLevels";
            comboLevels.Size = new System.Drawing.Size(76, 25);
            comboLevels.TabIndex = 4;
            // 
            // label12
            // 
            label12.AutoSize = true;
            label12.Location = new System.Drawing.Point(196, 28);
            label12.Name = "label12";
            label12.Size = new System.Drawing.Size(68, 17);
            label12.TabIndex = 5;
            label12.Text = "对齐标高值";
            // 
            // rbtnManualAdjust
            // 
            rbtnManualAdjust.AutoSize = true;
            rbtnManualAdjust.Font = new System.Drawing.Font("Microsoft YaHei UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 134);
            rbtnManualAdjust.Location = new System.Drawing.Point(12, 198);
            rbtnManualAdjust.Margin = new Padding(2);
            rbtnManualAdjust.Name = "rbtnManualAdjust";
            rbtnManualAdjust.Size = new System.Drawing.Size(74, 21);
            rbtnManualAdjust.TabIndex = 10;
            rbtnManualAdjust.TabStop = true;
            rbtnManualAdjust.Text = "单独调整";
            rbtnManualAdjust.UseVisualStyleBackColor = true;
            rbtnManualAdjust.CheckedChanged += rbtnManualAdjust_CheckedChanged;
            // 
            // groupBox4
            // 
            groupBox4.Controls.Add(rbtnSinglePipe);
            groupBox4.Controls.Add(rbtnPipeGroup);
            groupBox4.Font = new System.Drawing.Font("Microsoft YaHei UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 134);
            groupBox4.Location = new System.Drawing.Point(5, 30);
            groupBox4.Margin = new Padding(2);
            groupBox4.Name = "groupBox4";
            groupBox4.Padding = new Padding(2);
            groupBox4.Size = new System.Drawing.Size(363, 54);
            groupBox4.TabIndex = 16;
            groupBox4.TabStop = false;
            groupBox4.Text = "系统调整";
            // 
            // rbtnSinglePipe
            // 
            rbtnSinglePipe.AutoSize = true;
            rbtnSinglePipe.Location = new System.Drawing.Point(231, 21);
            rbtnSinglePipe.Margin = new Padding(2);
            rbtnSinglePipe.Name = "rbtnSinglePipe";
            rbtnSinglePipe.Size = new System.Drawing.Size(74, 21);
            rbtnSinglePipe.TabIndex = 1;
            rbtnSinglePipe.Text = "单个管道";
            rbtnSinglePipe.UseVisualStyleBackColor = true;
            rbtnSinglePipe.CheckedChanged += rbtnSinglePipe_CheckedChanged;
            // 
            // rbtnPipeGroup
            // 
            rbtnPipeGroup.AutoSize = true;
            rbtnPipeGroup.Checked = true;
            rbtnPipeGroup.Location = new System.Drawing.Point(57, 21);
            rbtnPipeGroup.Margin = new Padding(2);
            rbtnPipeGroup.Name = "rbtnPipeGroup";
            rbtnPipeGroup.Size = new System.Drawing.Size(74, 21);
            rbtnPipeGroup.TabIndex = 0;
            rbtnPipeGroup.TabStop = true;
            rbtnPipeGroup.Text = "群组管道";
            rbtnPipeGroup.UseVisualStyleBackColor = true;
            rbtnPipeGroup.CheckedChanged += rbtnPipeGroup_CheckedChanged;
            // 
            // FormPipeAlignMent
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = System.Drawing.Color.White;
            ClientSize = new System.Drawing.Size(377, 157);
            Controls.Add(rbtnAutoAdjust);
            Controls.Add(rbtnManualAdjust);
            Controls.Add(groupBox4);
            Controls.Add(groupBox5);
            Controls.Add(groupBox3);
            Controls.Add(groupBox2);
            Controls.Add(pictureBox3);
            Controls.Add(pictureBox1);
            Controls.Add(label3);
            Controls.Add(groupBox1);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            KeyPreview = true;
            MaximizeBox = false;
            MaximumSize = new System.Drawing.Size(395, 217);
            MinimizeBox = false;
            Name = "FormPipeAlignMent";
            Text = "管线调整工具";
            FormClosed += FormPipeAlignMent_FormClosed;
            KeyPress += FormPipeAlignMent_KeyPress;
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)pictureBox3).EndInit();
            ((System.ComponentModel.ISupportInitialize)pictureBox1).EndInit();
            groupBox2.ResumeLayout(false);
            groupBox2.PerformLayout();
            groupBox3.ResumeLayout(false);
            groupBox3.PerformLayout();
            groupBox5.ResumeLayout(false);
            groupBox5.PerformLayout();
            groupBox4.ResumeLayout(false);
            groupBox4.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private GroupBox groupBox1;
        private RadioButton radioButton3;
        private RadioButton radioButton2;
        private RadioButton radioButton1;
        private Label label1;
        private ComboBox comboBox1;
        private PictureBox pictureBox3;
        private PictureBox pictureBox1;
        private Label label3;
        private GroupBox groupBox2;
        private CheckBox checkBox4;
        private CheckBox checkBox3;
        private CheckBox checkBox2;
        private CheckBox checkBox1;
        private GroupBox groupBox3;
        private RadioButton rbtnTop;
        private RadioButton rbtnMiddle;
        private RadioButton rbtnMidOffset;
        private RadioButton rbtnBottom;
        private RadioButton rbtnAutoAdjust;
        private GroupBox groupBox5;
        private TextBox txtTopEle;
        private Label label4;
        private TextBox txtEndEle;
        private Label label6;
        private ComboBox comboBox3;
        private Label label10;
        private TextBox txtOffset;
        private Label label11;
        private ComboBox comboLevels;
        private Label label12;
        private RadioButton rbtnManualAdjust;
        private GroupBox groupBox4;
        private RadioButton rbtnSinglePipe;
        private RadioButton rbtnPipeGroup;
		private ToolTip tip;
	}
}
