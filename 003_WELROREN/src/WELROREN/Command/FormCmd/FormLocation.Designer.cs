namespace WELROREN.Command.FormCmd
{
    partial class FormLocation
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormLocation));
            this.comboBox_project = new System.Windows.Forms.ComboBox();
            this.label_project = new System.Windows.Forms.Label();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.Column_Index = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_ProjectName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Describe = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_LevelName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_SelectId = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label_LevelName = new System.Windows.Forms.Label();
            this.pictureBox_del = new System.Windows.Forms.PictureBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.comboBox_LevelName = new System.Windows.Forms.ComboBox();
            this.textBox_Describe = new System.Windows.Forms.TextBox();
            this.label_Describe = new System.Windows.Forms.Label();
            this.textBox_ProjectName = new System.Windows.Forms.TextBox();
            this.label_ProjectName = new System.Windows.Forms.Label();
            this.button_Cancel = new System.Windows.Forms.Button();
            this.button_ModelDel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_del)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // comboBox_project
            // 
            this.comboBox_project.FormattingEnabled = true;
            this.comboBox_project.Location = new System.Drawing.Point(68, 6);
            this.comboBox_project.Name = "comboBox_project";
            this.comboBox_project.Size = new System.Drawing.Size(551, 20);
            this.comboBox_project.TabIndex = 0;
            this.comboBox_project.SelectedIndexChanged += new System.EventHandler(this.comboBox_project_SelectedIndexChanged);
            // 
            // label_project
            // 
            this.label_project.AutoSize = true;
            this.label_project.Location = new System.Drawing.Point(11, 10);
            this.label_project.Name = "label_project";
            this.label_project.Size = new System.Drawing.Size(53, 12);
            this.label_project.TabIndex = 1;
            this.label_project.Text = "";
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.BackgroundColor = System.Drawing.Color.White;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column_Index,
            this.Column_ProjectName,
            this.Column_Describe,
            this.Column_LevelName,
            this.Column_SelectId});
            this.dataGridView1.Location = new System.Drawing.Point(8, 34);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.RowTemplate.Height = 23;
            this.dataGridView1.Size = new System.Drawing.Size(617, 337);
            this.dataGridView1.TabIndex = 2;
            this.dataGridView1.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView1_CellMouseClick);
            // 
            // Column_Index
            // 
            this.Column_Index.HeaderText = "";
            this.Column_Index.Name = "Column_Index";
            this.Column_Index.Width = 50;
            // 
            // Column_ProjectName
            // 
            this.Column_ProjectName.HeaderText = "";
            this.Column_ProjectName.Name = "Column_ProjectName";
            // 
            // Column_Describe
            // 
            this.Column_Describe.HeaderText = "";
            this.Column_Describe.Name = "Column_Describe";
            this.Column_Describe.Width = 250;
            // 
            // Column_LevelName
            // 
            this.Column_LevelName.HeaderText = "";
            this.Column_LevelName.Name = "Column_LevelName";
            // 
            // Column_SelectId
            // 
            this.Column_SelectId.HeaderText = "";
            this.Column_SelectId.Name = "Column_SelectId";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label_LevelName);
            this.groupBox1.Controls.Add(this.pictureBox_del);
            this.groupBox1.Controls.Add(this.pictureBox1);
            this.groupBox1.Controls.Add(this.comboBox_LevelName);
            this.groupBox1.Controls.Add(this.textBox_Describe);
            this.groupBox1.Controls.Add(this.label_Describe);
            this.groupBox1.Controls.Add(this.textBox_ProjectName);
            this.groupBox1.Controls.Add(this.label_ProjectName);
            this.groupBox1.Location = new System.Drawing.Point(104, 445);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(385, 143);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "";
            // 
            // label_LevelName
            // 
            this.label_LevelName.AutoSize = true;
            this.label_LevelName.Location = new System.Drawing.Point(22, 102);
            this.label_LevelName.Name = "label_LevelName";
            this.label_LevelName.Size = new System.Drawing.Size(29, 12);
            this.label_LevelName.TabIndex = 5;
            this.label_LevelName.Text = "";
            // 
            // pictureBox_del
            // 
            this.pictureBox_del.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_del.Image")));
            this.pictureBox_del.Location = new System.Drawing.Point(343, 121);
            this.pictureBox_del.Name = "pictureBox_del";
            this.pictureBox_del.Size = new System.Drawing.Size(20, 20);
            this.pictureBox_del.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox_del.TabIndex = 15;
            this.pictureBox_del.TabStop = false;
            this.pictureBox_del.Click += new System.EventHandler(this.panel_del_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(321, 121);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(20, 20);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 16;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Click += new System.EventHandler(this.pictureBox1_Click);
            // 
            // comboBox_LevelName
            // 
            this.comboBox_LevelName.FormattingEnabled = true;
            this.comboBox_LevelName.Location = new System.Drawing.Point(66, 99);
            this.comboBox_LevelName.Name = "comboBox_LevelName";
            this.comboBox_LevelName.Size = new System.Drawing.Size(301, 20);
            this.comboBox_LevelName.TabIndex = 4;
            // 
            // textBox_Describe
            // 
            this.textBox_Describe.Location = new System.Drawing.Point(66, 43);
            this.textBox_Describe.Multiline = true;
            this.textBox_Describe.Name = "textBox_Describe";
            this.textBox_Describe.Size = new System.Drawing.Size(301, 53);
            this.textBox_Describe.TabIndex = 3;
            // 
            // label_Describe
            // 
            this.label_Describe.AutoSize = true;
            this.label_Describe.Location = new System.Drawing.Point(7, 47);
            this.label_Describe.Name = "label_Describe";
            this.label_Describe.Size = new System.Drawing.Size(53, 12);
            this.label_Describe.TabIndex = 2;
            this.label_Describe.Text = "";
            // 
            // textBox_ProjectName
            // 
            this.textBox_ProjectName.Location = new System.Drawing.Point(66, 16);
            this.textBox_ProjectName.Name = "textBox_ProjectName";
            this.textBox_ProjectName.Size = new System.Drawing.Size(301, 21);
            this.textBox_ProjectName.TabIndex = 1;
            // 
            // label_ProjectName
            // 
            this.label_ProjectName.AutoSize = true;
            this.label_ProjectName.Location = new System.Drawing.Point(7, 20);
            this.label_ProjectName.Name = "label_ProjectName";
            this.label_ProjectName.Size = new System.Drawing.Size(53, 12);
            this.label_ProjectName.TabIndex = 0;
            this.label_ProjectName.Text = "";
            // 
            // button_Cancel
            // 
            this.button_Cancel.BackColor = System.Drawing.Color.Gainsboro;
            this.button_Cancel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.button_Cancel.Location = new System.Drawing.Point(576, 377);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new System.Drawing.Size(49, 32);
            this.button_Cancel.TabIndex = 17;
            this.button_Cancel.Text = "";
            this.button_Cancel.UseVisualStyleBackColor = false;
            this.button_Cancel.Click += new System.EventHandler(this.pictureBox2_Click);
            // 
            // button_ModelDel
            // 
            this.button_ModelDel.BackColor = System.Drawing.Color.Gainsboro;
            this.button_ModelDel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.button_ModelDel.Location = new System.Drawing.Point(522, 377);
            this.button_ModelDel.Name = "button_ModelDel";
            this.button_ModelDel.Size = new System.Drawing.Size(49, 32);
            this.button_ModelDel.TabIndex = 18;
            this.button_ModelDel.Text = "提示";
            this.button_ModelDel.UseVisualStyleBackColor = false;
            this.button_ModelDel.Click += new System.EventHandler(this.button_ModelDel_Click);
            // 
            // FormLocation
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(631, 417);
            this.Controls.Add(this.button_ModelDel);
            this.Controls.Add(this.button_Cancel);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.comboBox_project);
            this.Controls.Add(this.label_project);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.MaximumSize = new System.Drawing.Size(647, 456);
            this.Name = "FormLocation";
            this.Text = "";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.FormLocation_KeyPress);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_del)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ComboBox comboBox_project;
        private System.Windows.Forms.Label label_project;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox textBox_Describe;
        private System.Windows.Forms.Label label_Describe;
        private System.Windows.Forms.TextBox textBox_ProjectName;
        private System.Windows.Forms.Label label_ProjectName;
        private System.Windows.Forms.PictureBox pictureBox_del;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label_LevelName;
        private System.Windows.Forms.ComboBox comboBox_LevelName;
        private System.Windows.Forms.Button button_Cancel;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Index;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_ProjectName;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Describe;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_LevelName;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_SelectId;
        private System.Windows.Forms.Button button_ModelDel;
    }
}
