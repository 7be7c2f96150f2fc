using System.Windows.Forms;

namespace WELROREN.Command.FormCmd
{
    partial class FormCollide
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
            this.groupBoxA = new System.Windows.Forms.GroupBox();
            this.btnInvertA = new System.Windows.Forms.Button();
            this.btnToggleA = new System.Windows.Forms.Button();
            this.btnSelectAllA = new System.Windows.Forms.Button();
            this.listViewA = new System.Windows.Forms.ListView();
            this.groupBoxB = new System.Windows.Forms.GroupBox();
            this.btnInvertB = new System.Windows.Forms.Button();
            this.btnToggleB = new System.Windows.Forms.Button();
            this.listViewB = new System.Windows.Forms.ListView();
            this.btnSelectAllB = new System.Windows.Forms.Button();
            this.btnRun = new System.Windows.Forms.Button();
            this.groupBoxA.SuspendLayout();
            this.groupBoxB.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxA
            // 
            this.groupBoxA.Controls.Add(this.btnInvertA);
            this.groupBoxA.Controls.Add(this.btnToggleA);
            this.groupBoxA.Controls.Add(this.btnSelectAllA);
            this.groupBoxA.Controls.Add(this.listViewA);
            this.groupBoxA.Font = new System.Drawing.Font("黑体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.groupBoxA.Location = new System.Drawing.Point(6, 10);
            this.groupBoxA.Margin = new System.Windows.Forms.Padding(2);
            this.groupBoxA.Name = "groupBox1";
            this.groupBoxA.Padding = new System.Windows.Forms.Padding(2);
            this.groupBoxA.Size = new System.Drawing.Size(191, 461);
            this.groupBoxA.TabIndex = 0;
            this.groupBoxA.TabStop = false;
            this.groupBoxA.Text = "A类碰撞对象";
            // 
            // btnInvertA
            // 
            this.btnInvertA.BackColor = System.Drawing.Color.Gainsboro;
            this.btnInvertA.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.btnInvertA.Location = new System.Drawing.Point(137, 429);
            this.btnInvertA.Margin = new System.Windows.Forms.Padding(2);
            this.btnInvertA.Name = "selectA";
            this.btnInvertA.Size = new System.Drawing.Size(46, 28);
            this.btnInvertA.TabIndex = 3;
            this.btnInvertA.Text = "反选";
            this.btnInvertA.UseVisualStyleBackColor = false;
            this.btnInvertA.Click += new System.EventHandler(this.btnInvertA_Click);
            // 
            // btnToggleA
            // 
            this.btnToggleA.BackColor = System.Drawing.Color.Gainsboro;
            this.btnToggleA.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.btnToggleA.Location = new System.Drawing.Point(76, 429);
            this.btnToggleA.Margin = new System.Windows.Forms.Padding(2);
            this.btnToggleA.Name = "invert";
            this.btnToggleA.Size = new System.Drawing.Size(57, 28);
            this.btnToggleA.TabIndex = 2;
            this.btnToggleA.Text = "全选/清除";
            this.btnToggleA.UseVisualStyleBackColor = false;
            this.btnToggleA.Click += new System.EventHandler(this.btnToggleA_Click);
            // 
            // btnSelectAllA
            // 
            this.btnSelectAllA.BackColor = System.Drawing.Color.Gainsboro;
            this.btnSelectAllA.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.btnSelectAllA.Location = new System.Drawing.Point(31, 429);
            this.btnSelectAllA.Margin = new System.Windows.Forms.Padding(2);
            this.btnSelectAllA.Name = "selAll";
            this.btnSelectAllA.Size = new System.Drawing.Size(41, 28);
            this.btnSelectAllA.TabIndex = 1;
            this.btnSelectAllA.Text = "全选";
            this.btnSelectAllA.UseVisualStyleBackColor = false;
            this.btnSelectAllA.Click += new System.EventHandler(this.btnSelectAllA_Click);
            // 
            // listViewA
            // 
            this.listViewA.CheckBoxes = true;
            this.listViewA.Location = new System.Drawing.Point(5, 20);
            this.listViewA.Margin = new System.Windows.Forms.Padding(2);
            this.listViewA.Name = "treeList";
            this.listViewA.Size = new System.Drawing.Size(178, 407);
            this.listViewA.TabIndex = 0;
            this.listViewA.UseCompatibleStateImageBehavior = false;
            this.listViewA.View = System.Windows.Forms.View.List;
            // 
            // groupBoxB
            // 
            this.groupBoxB.Controls.Add(this.btnInvertB);
            this.groupBoxB.Controls.Add(this.btnToggleB);
            this.groupBoxB.Controls.Add(this.listViewB);
            this.groupBoxB.Controls.Add(this.btnSelectAllB);
            this.groupBoxB.Font = new System.Drawing.Font("黑体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.groupBoxB.Location = new System.Drawing.Point(201, 13);
            this.groupBoxB.Margin = new System.Windows.Forms.Padding(2);
            this.groupBoxB.Name = "groupBox2";
            this.groupBoxB.Padding = new System.Windows.Forms.Padding(2);
            this.groupBoxB.Size = new System.Drawing.Size(192, 458);
            this.groupBoxB.TabIndex = 1;
            this.groupBoxB.TabStop = false;
            this.groupBoxB.Text = "B类碰撞对象";
            // 
            // btnInvertB
            // 
            this.btnInvertB.BackColor = System.Drawing.Color.Gainsboro;
            this.btnInvertB.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.btnInvertB.Location = new System.Drawing.Point(135, 427);
            this.btnInvertB.Margin = new System.Windows.Forms.Padding(2);
            this.btnInvertB.Name = "selectB";
            this.btnInvertB.Size = new System.Drawing.Size(49, 28);
            this.btnInvertB.TabIndex = 6;
            this.btnInvertB.Text = "反选";
            this.btnInvertB.UseVisualStyleBackColor = false;
            this.btnInvertB.Click += new System.EventHandler(this.btnInvertB_Click);
            // 
            // btnToggleB
            // 
            this.btnToggleB.BackColor = System.Drawing.Color.Gainsboro;
            this.btnToggleB.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.btnToggleB.Location = new System.Drawing.Point(77, 427);
            this.btnToggleB.Margin = new System.Windows.Forms.Padding(2);
            this.btnToggleB.Name = "invertB";
            this.btnToggleB.Size = new System.Drawing.Size(55, 28);
            this.btnToggleB.TabIndex = 5;
            this.btnToggleB.Text = "全选/清除";
            this.btnToggleB.UseVisualStyleBackColor = false;
            this.btnToggleB.Click += new System.EventHandler(this.btnToggleB_Click);
            // 
            // listViewB
            // 
            this.listViewB.CheckBoxes = true;
            this.listViewB.Location = new System.Drawing.Point(6, 15);
            this.listViewB.Margin = new System.Windows.Forms.Padding(2);
            this.listViewB.Name = "treeB";
            this.listViewB.Size = new System.Drawing.Size(178, 408);
            this.listViewB.TabIndex = 1;
            this.listViewB.UseCompatibleStateImageBehavior = false;
            this.listViewB.View = System.Windows.Forms.View.List;
            // 
            // btnSelectAllB
            // 
            this.btnSelectAllB.BackColor = System.Drawing.Color.Gainsboro;
            this.btnSelectAllB.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.btnSelectAllB.Location = new System.Drawing.Point(30, 427);
            this.btnSelectAllB.Margin = new System.Windows.Forms.Padding(2);
            this.btnSelectAllB.Name = "allB";
            this.btnSelectAllB.Size = new System.Drawing.Size(43, 28);
            this.btnSelectAllB.TabIndex = 4;
            this.btnSelectAllB.Text = "全选";
            this.btnSelectAllB.UseVisualStyleBackColor = false;
            this.btnSelectAllB.Click += new System.EventHandler(this.btnSelectAllB_Click);
            // 
            // btnRun
            // 
            this.btnRun.BackColor = System.Drawing.Color.Gainsboro;
            this.btnRun.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.btnRun.Location = new System.Drawing.Point(336, 470);
            this.btnRun.Margin = new System.Windows.Forms.Padding(2);
            this.btnRun.Name = "Run";
            this.btnRun.Size = new System.Drawing.Size(53, 32);
            this.btnRun.TabIndex = 2;
            this.btnRun.Text = "确认";
            this.btnRun.UseVisualStyleBackColor = false;
            this.btnRun.Click += new System.EventHandler(this.btnRun_Click);
            // 
            // FormCollide
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(399, 503);
            this.Controls.Add(this.btnRun);
            this.Controls.Add(this.groupBoxB);
            this.Controls.Add(this.groupBoxA);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(416, 549);
            this.MinimizeBox = false;
            this.Name = "CollisionList";
            this.Text = "碰撞对象设置";
            this.Load += new System.EventHandler(this.FormCollide_Load);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.FormCollide_KeyPress);
            this.groupBoxA.ResumeLayout(false);
            this.groupBoxB.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        private System.Windows.Forms.GroupBox groupBoxA;
        private System.Windows.Forms.Button btnInvertA;
        private System.Windows.Forms.Button btnToggleA;
        private System.Windows.Forms.Button btnSelectAllA;
        private System.Windows.Forms.ListView listViewA;
        private System.Windows.Forms.GroupBox groupBoxB;
        private System.Windows.Forms.Button btnInvertB;
        private System.Windows.Forms.Button btnToggleB;
        private System.Windows.Forms.ListView listViewB;
        private System.Windows.Forms.Button btnSelectAllB;
        private System.Windows.Forms.Button btnRun;
    }
}
