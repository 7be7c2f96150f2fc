using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace WELROREN.Command.FormCmd
{
	partial class FormOneKeyAnnnomation
	{
		private IContainer components = null;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
		{
			components = new Container();
			groupBox1 = new GroupBox();
			rbCableTray = new RadioButton();
			rbPipe = new RadioButton();
			rbDuct = new RadioButton();
			toolTip1 = new ToolTip(components);
			pictureBox3 = new PictureBox();
			pictureBox1 = new PictureBox();
			label1 = new Label();
			groupBox2 = new GroupBox();
			rbReverseIndex = new RadioButton();
			rbForwardIndex = new RadioButton();
			groupBox3 = new GroupBox();
			rbLeaderLine = new RadioButton();
			rbLightningLine = new RadioButton();
			rbStraightLine = new RadioButton();
			button1 = new Button();
			button2 = new Button();
			groupBox1.SuspendLayout();
			((ISupportInitialize)pictureBox3).BeginInit();
			((ISupportInitialize)pictureBox1).BeginInit();
			groupBox2.SuspendLayout();
			groupBox3.SuspendLayout();
			SuspendLayout();
			// 
			// groupBox1
			// 
			groupBox1.Controls.Add(rbCableTray);
			groupBox1.Controls.Add(rbPipe);
			groupBox1.Controls.Add(rbDuct);
			groupBox1.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, 134);
			groupBox1.Location = new Point(9, 42);
			groupBox1.Name = "groupBox1";
			groupBox1.Size = new Size(290, 54);
			groupBox1.TabIndex = 12;
			groupBox1.TabStop = false;
			groupBox1.Text = "构件类型设置";
			// 
			// rbCableTray
			// 
			rbCableTray.AutoSize = true;
			rbCableTray.Location = new Point(219, 22);
			rbCableTray.Margin = new Padding(2);
			rbCableTray.Name = "rbCableTray";
			rbCableTray.Size = new Size(50, 21);
			rbCableTray.TabIndex = 2;
			rbCableTray.TabStop = true;
			rbCableTray.Text = "桥架";
			rbCableTray.UseVisualStyleBackColor = true;
			rbCableTray.CheckedChanged += rbCableTray_CheckedChanged;
			// 
			// rbPipe
			// 
			rbPipe.AutoSize = true;
			rbPipe.Location = new Point(123, 22);
			rbPipe.Margin = new Padding(2);
			rbPipe.Name = "rbPipe";
			rbPipe.Size = new Size(50, 21);
			rbPipe.TabIndex = 1;
			rbPipe.TabStop = true;
			rbPipe.Text = "水管";
			rbPipe.UseVisualStyleBackColor = true;
			rbPipe.CheckedChanged += rbPipe_CheckedChanged;
			// 
			// rbDuct
			// 
			rbDuct.AutoSize = true;
			rbDuct.Checked = true;
			rbDuct.Location = new Point(30, 22);
			rbDuct.Margin = new Padding(2);
			rbDuct.Name = "rbDuct";
			rbDuct.Size = new Size(50, 21);
			rbDuct.TabIndex = 0;
			rbDuct.TabStop = true;
			rbDuct.Text = "风管";
			rbDuct.UseVisualStyleBackColor = true;
			rbDuct.CheckedChanged += rbDuct_CheckedChanged;
			// 
			// pictureBox3
			// 
			pictureBox3.Image = Properties.Resources.RightButtonImage();
			pictureBox3.Location = new Point(275, 9);
			pictureBox3.Margin = new Padding(2);
			pictureBox3.Name = "pictureBox3";
			pictureBox3.Size = new Size(24, 26);
			pictureBox3.SizeMode = PictureBoxSizeMode.Zoom;
			pictureBox3.TabIndex = 16;
			pictureBox3.TabStop = false;
			toolTip1.SetToolTip(pictureBox3, "箭头设置");
			pictureBox3.Click += pictureBox3_Click;
			// 
			// pictureBox1
			// 
			pictureBox1.Image = Properties.Resources.LeftButtonImage();
			pictureBox1.Location = new Point(248, 9);
			pictureBox1.Margin = new Padding(2);
			pictureBox1.Name = "pictureBox1";
			pictureBox1.Size = new Size(24, 26);
			pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
			pictureBox1.TabIndex = 15;
			pictureBox1.TabStop = false;
			toolTip1.SetToolTip(pictureBox1, "局部标注");
			pictureBox1.Click += pictureBox1_Click;
			// 
			// label1
			// 
			label1.AutoSize = true;
			label1.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, 134);
			label1.Location = new Point(9, 7);
			label1.Margin = new Padding(2, 0, 2, 0);
			label1.Name = "label1";
			label1.Size = new Size(144, 17);
			label1.TabIndex = 13;
			label1.Text = "批量标注快捷面板";
			// 
			// groupBox2
			// 
			groupBox2.Controls.Add(rbReverseIndex);
			groupBox2.Controls.Add(rbForwardIndex);
			groupBox2.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, 134);
			groupBox2.Location = new Point(7, 102);
			groupBox2.Name = "groupBox2";
			groupBox2.Size = new Size(292, 54);
			groupBox2.TabIndex = 17;
			groupBox2.TabStop = false;
			groupBox2.Text = "索引方向";
			// 
			// rbReverseIndex
			// 
			rbReverseIndex.AutoSize = true;
			rbReverseIndex.Location = new Point(182, 22);
			rbReverseIndex.Margin = new Padding(2);
			rbReverseIndex.Name = "rbReverseIndex";
			rbReverseIndex.Size = new Size(74, 21);
			rbReverseIndex.TabIndex = 2;
			rbReverseIndex.Text = "逆索引";
			rbReverseIndex.UseVisualStyleBackColor = true;
			rbReverseIndex.CheckedChanged += rbReverseIndex_CheckedChanged;
			// 
			// rbForwardIndex
			// 
			rbForwardIndex.AutoSize = true;
			rbForwardIndex.Checked = true;
			rbForwardIndex.Location = new Point(53, 22);
			rbForwardIndex.Margin = new Padding(2);
			rbForwardIndex.Name = "rbForwardIndex";
			rbForwardIndex.Size = new Size(74, 21);
			rbForwardIndex.TabIndex = 0;
			rbForwardIndex.TabStop = true;
			rbForwardIndex.Text = "正索引";
			rbForwardIndex.UseVisualStyleBackColor = true;
			rbForwardIndex.CheckedChanged += rbForwardIndex_CheckedChanged;
			// 
			// groupBox3
			// 
			groupBox3.Controls.Add(rbLeaderLine);
			groupBox3.Controls.Add(rbLightningLine);
			groupBox3.Controls.Add(rbStraightLine);
			groupBox3.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, 134);
			groupBox3.Location = new Point(7, 162);
			groupBox3.Margin = new Padding(2);
			groupBox3.Name = "groupBox3";
			groupBox3.Padding = new Padding(2);
			groupBox3.Size = new Size(292, 64);
			groupBox3.TabIndex = 28;
			groupBox3.TabStop = false;
			groupBox3.Text = "标注线类型";
			// 
			// rbLeaderLine
			// 
			rbLeaderLine.AutoSize = true;
			rbLeaderLine.Location = new Point(199, 25);
			rbLeaderLine.Name = "rbLeaderLine";
			rbLeaderLine.Size = new Size(74, 21);
			rbLeaderLine.TabIndex = 6;
			rbLeaderLine.TabStop = true;
			rbLeaderLine.Text = "引出线";
			rbLeaderLine.UseVisualStyleBackColor = true;
			rbLeaderLine.CheckedChanged += rbLeaderLine_CheckedChanged;
			// 
			// rbLightningLine
			// 
			rbLightningLine.AutoSize = true;
			rbLightningLine.Location = new Point(117, 25);
			rbLightningLine.Name = "rbLightningLine";
			rbLightningLine.Size = new Size(74, 21);
			rbLightningLine.TabIndex = 5;
			rbLightningLine.TabStop = true;
			rbLightningLine.Text = "闪电线";
			rbLightningLine.UseVisualStyleBackColor = true;
			rbLightningLine.CheckedChanged += rbLightningLine_CheckedChanged;
			// 
			// rbStraightLine
			// 
			rbStraightLine.AutoSize = true;
			rbStraightLine.Checked = true;
			rbStraightLine.Location = new Point(28, 25);
			rbStraightLine.Name = "rbStraightLine";
			rbStraightLine.Size = new Size(74, 21);
			rbStraightLine.TabIndex = 4;
			rbStraightLine.TabStop = true;
			rbStraightLine.Text = "直索引";
			rbStraightLine.UseVisualStyleBackColor = true;
			rbStraightLine.CheckedChanged += rbStraightLine_CheckedChanged;
			// 
			// button1
			// 
			button1.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, 134);
			button1.Location = new Point(188, 231);
			button1.Margin = new Padding(2);
			button1.Name = "button1";
			button1.Size = new Size(78, 28);
			button1.TabIndex = 29;
			button1.Text = "开始标注";
			button1.UseVisualStyleBackColor = true;
			button1.Click += button1_Click;
			// 
			// button2
			// 
			button2.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, 134);
			button2.Location = new Point(35, 231);
			button2.Margin = new Padding(2);
			button2.Name = "button2";
			button2.Size = new Size(75, 28);
			button2.TabIndex = 30;
			button2.Text = "设置";
			button2.UseVisualStyleBackColor = true;
			button2.Click += button2_Click;
			// 
			// FormOneKeyAnnnomation
			// 
			AutoScaleDimensions = new SizeF(6F, 12F);
			AutoScaleMode = AutoScaleMode.Font;
			BackColor = Color.White;
			ClientSize = new Size(309, 267);
			Controls.Add(button2);
			Controls.Add(button1);
			Controls.Add(groupBox3);
			Controls.Add(groupBox2);
			Controls.Add(groupBox1);
			Controls.Add(pictureBox3);
			Controls.Add(pictureBox1);
			Controls.Add(label1);
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			KeyPreview = true;
			Margin = new Padding(2);
			MaximumSize = new Size(326, 313);
			Name = "FormOneKeyAnnnomation";
			Text = "开始标注";
			TopMost = true;
			FormClosed += FormOneKeyAnnnomation_FormClosed;
			KeyPress += FormOneKeyAnnnomation_KeyPress;
			MouseLeave += FormOneKeyAnnnomation_MouseLeave;
			groupBox1.ResumeLayout(false);
			groupBox1.PerformLayout();
			((ISupportInitialize)pictureBox3).EndInit();
			((ISupportInitialize)pictureBox1).EndInit();
			groupBox2.ResumeLayout(false);
			groupBox2.PerformLayout();
			groupBox3.ResumeLayout(false);
			groupBox3.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}

		#endregion

		private GroupBox groupBox1;
		private RadioButton rbCableTray;
		private RadioButton rbPipe;
		private RadioButton rbDuct;
		private ToolTip toolTip1;
		private PictureBox pictureBox3;
		private PictureBox pictureBox1;
		private Label label1;
		private GroupBox groupBox2;
		private RadioButton rbForwardIndex;
		private RadioButton rbReverseIndex;
		private GroupBox groupBox3;
		private RadioButton rbLeaderLine;
		private RadioButton rbLightningLine;
		private RadioButton rbStraightLine;
		private Button button1;
		private Button button2;
	}
}
