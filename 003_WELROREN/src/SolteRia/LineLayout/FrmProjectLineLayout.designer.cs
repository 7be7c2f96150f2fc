namespace SolteRia.LineLayout
{
    partial class FrmProjectLineLayout
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private global::System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmProjectLineLayout));
            this.btnClose = new System.Windows.Forms.Button();
            this.gbFaceList = new System.Windows.Forms.GroupBox();
            this.dgFaceList = new System.Windows.Forms.DataGridView();
            this.FaceType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FaceName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FaceCount = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FaceDefaultValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FaceValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.btnMoveDown = new System.Windows.Forms.PictureBox();
            this.btnMoveUp = new System.Windows.Forms.PictureBox();
            this.gbDesign = new System.Windows.Forms.GroupBox();
            this.labelTips1 = new System.Windows.Forms.Label();
            this.labelTips2 = new System.Windows.Forms.Label();
            this.designPanel = new RenvoRa.DesignPanel();
            this.gbRuleList = new System.Windows.Forms.GroupBox();
            this.dgRuleList = new System.Windows.Forms.DataGridView();
            this.TypeName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Value = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ClassName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.gbItemList = new System.Windows.Forms.GroupBox();
            this.btnRunAlgorithmBtn = new System.Windows.Forms.PictureBox();
            this.btnCalculateCurve = new System.Windows.Forms.PictureBox();
            this.btnCalculatePoint = new System.Windows.Forms.PictureBox();
            this.labelPoint = new System.Windows.Forms.Label();
            this.picLine = new System.Windows.Forms.PictureBox();
            this.labelLine = new System.Windows.Forms.Label();
            this.labelCurve = new System.Windows.Forms.Label();
            this.labelDelete = new System.Windows.Forms.Label();
            this.labelMove = new System.Windows.Forms.Label();
            this.labelEdit = new System.Windows.Forms.Label();
            this.txtTitle = new System.Windows.Forms.TextBox();
            this.gbTitle = new System.Windows.Forms.GroupBox();
            this.btnCalculate = new System.Windows.Forms.Button();
            this.gbFaceList.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgFaceList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnMoveDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnMoveUp)).BeginInit();
            this.gbDesign.SuspendLayout();
            this.gbRuleList.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgRuleList)).BeginInit();
            this.gbItemList.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnRunAlgorithmBtn)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnCalculateCurve)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnCalculatePoint)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picLine)).BeginInit();
            this.gbTitle.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnClose
            // 
            this.btnClose.BackColor = System.Drawing.Color.White;
            this.btnClose.BackgroundImage = global::WELROREN.Command.Properties.Resources.退出暗色_架空;
            this.btnClose.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.btnClose.Location = new System.Drawing.Point(1205, 738);
            this.btnClose.Margin = new System.Windows.Forms.Padding(4);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(40, 40);
            this.btnClose.TabIndex = 7;
            this.btnClose.UseVisualStyleBackColor = false;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // gbFaceList
            // 
            this.gbFaceList.Controls.Add(this.dgFaceList);
            this.gbFaceList.Location = new System.Drawing.Point(13, 76);
            this.gbFaceList.Margin = new System.Windows.Forms.Padding(4);
            this.gbFaceList.Name = "gbFaceList";
            this.gbFaceList.Padding = new System.Windows.Forms.Padding(4);
            this.gbFaceList.Size = new System.Drawing.Size(339, 530);
            this.gbFaceList.TabIndex = 2;
            this.gbFaceList.TabStop = false;
            this.gbFaceList.Text = "面列表（双击修改名称）";
            // 
            // dgFaceList
            // 
            this.dgFaceList.AllowUserToAddRows = false;
            this.dgFaceList.AllowUserToDeleteRows = false;
            this.dgFaceList.AllowUserToOrderColumns = true;
            this.dgFaceList.AllowUserToResizeColumns = false;
            this.dgFaceList.AllowUserToResizeRows = false;
            this.dgFaceList.BackgroundColor = System.Drawing.Color.White;
            this.dgFaceList.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dgFaceList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgFaceList.ColumnHeadersVisible = false;
            this.dgFaceList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.FaceType,
            this.FaceName,
            this.FaceCount,
            this.FaceDefaultValue,
            this.FaceValue});
            this.dgFaceList.Location = new System.Drawing.Point(12, 20);
            this.dgFaceList.Margin = new System.Windows.Forms.Padding(4);
            this.dgFaceList.MultiSelect = false;
            this.dgFaceList.Name = "dgFaceList";
            this.dgFaceList.RowHeadersVisible = false;
            this.dgFaceList.RowTemplate.Height = 23;
            this.dgFaceList.Size = new System.Drawing.Size(319, 489);
            this.dgFaceList.TabIndex = 15;
            this.dgFaceList.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgFaceList_CellDoubleClick);
            this.dgFaceList.SelectionChanged += new System.EventHandler(this.dgFaceList_SelectionChanged);
            // 
            // FaceType
            // 
            this.FaceType.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.FaceType.DataPropertyName = "Type";
            this.FaceType.HeaderText = "TYPE";
            this.FaceType.Name = "FaceType";
            this.FaceType.ReadOnly = true;
            this.FaceType.Width = 5;
            // 
            // FaceName
            // 
            this.FaceName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.FaceName.DataPropertyName = "Title";
            this.FaceName.HeaderText = "title";
            this.FaceName.Name = "FaceName";
            this.FaceName.ReadOnly = true;
            this.FaceName.Width = 5;
            // 
            // FaceCount
            // 
            this.FaceCount.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.FaceCount.DataPropertyName = "Count";
            this.FaceCount.HeaderText = "参照";
            this.FaceCount.Name = "FaceCount";
            this.FaceCount.ReadOnly = true;
            this.FaceCount.Width = 5;
            // 
            // FaceDefaultValue
            // 
            this.FaceDefaultValue.DataPropertyName = "DefaultValue";
            this.FaceDefaultValue.HeaderText = "DefaultValue";
            this.FaceDefaultValue.Name = "FaceDefaultValue";
            this.FaceDefaultValue.ReadOnly = true;
            this.FaceDefaultValue.Visible = false;
            // 
            // FaceValue
            // 
            this.FaceValue.DataPropertyName = "Value";
            this.FaceValue.HeaderText = "FaceValue";
            this.FaceValue.Name = "FaceValue";
            this.FaceValue.ReadOnly = true;
            this.FaceValue.Visible = false;
            // 
            // btnMoveDown
            // 
            this.btnMoveDown.Image = ((System.Drawing.Image)(resources.GetObject("btnMoveDown.Image")));
            this.btnMoveDown.Location = new System.Drawing.Point(124, 28);
            this.btnMoveDown.Margin = new System.Windows.Forms.Padding(4);
            this.btnMoveDown.Name = "btnMoveDown";
            this.btnMoveDown.Size = new System.Drawing.Size(27, 25);
            this.btnMoveDown.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.btnMoveDown.TabIndex = 14;
            this.btnMoveDown.TabStop = false;
            this.btnMoveDown.Click += new System.EventHandler(this.labelMove_Click);
            // 
            // btnMoveUp
            // 
            this.btnMoveUp.Image = ((System.Drawing.Image)(resources.GetObject("btnMoveUp.Image")));
            this.btnMoveUp.Location = new System.Drawing.Point(13, 28);
            this.btnMoveUp.Margin = new System.Windows.Forms.Padding(4);
            this.btnMoveUp.Name = "btnMoveUp";
            this.btnMoveUp.Size = new System.Drawing.Size(27, 25);
            this.btnMoveUp.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.btnMoveUp.TabIndex = 14;
            this.btnMoveUp.TabStop = false;
            this.btnMoveUp.Click += new System.EventHandler(this.picMoveUp_Click);
            // 
            // gbDesign
            // 
            this.gbDesign.Controls.Add(this.labelTips1);
            this.gbDesign.Controls.Add(this.labelTips2);
            this.gbDesign.Controls.Add(this.designPanel);
            this.gbDesign.Location = new System.Drawing.Point(364, 15);
            this.gbDesign.Margin = new System.Windows.Forms.Padding(4);
            this.gbDesign.Name = "gbDesign";
            this.gbDesign.Padding = new System.Windows.Forms.Padding(4);
            this.gbDesign.Size = new System.Drawing.Size(571, 722);
            this.gbDesign.TabIndex = 3;
            this.gbDesign.TabStop = false;
            this.gbDesign.Text = "直接在草图区域绘制天花草图 ( 点+线=面 )";
            // 
            // labelTips1
            // 
            this.labelTips1.AutoSize = true;
            this.labelTips1.BackColor = System.Drawing.Color.White;
            this.labelTips1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.labelTips1.Location = new System.Drawing.Point(543, 696);
            this.labelTips1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelTips1.Name = "labelTips1";
            this.labelTips1.Size = new System.Drawing.Size(22, 15);
            this.labelTips1.TabIndex = 17;
            this.labelTips1.Text = "↓";
            // 
            // labelTips2
            // 
            this.labelTips2.AutoSize = true;
            this.labelTips2.BackColor = System.Drawing.SystemColors.Window;
            this.labelTips2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.labelTips2.Location = new System.Drawing.Point(13, 698);
            this.labelTips2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelTips2.Name = "labelTips2";
            this.labelTips2.Size = new System.Drawing.Size(22, 15);
            this.labelTips2.TabIndex = 16;
            this.labelTips2.Text = "提示";
            // 
            // designPanel
            // 
            this.designPanel.ActiveTool = RenvoRa.Types.DrawToolType.Node;
            this.designPanel.AllowDrop = true;
            this.designPanel.AutoScroll = true;
            this.designPanel.BackColor = System.Drawing.Color.White;
            this.designPanel.CanNotEdit = false;
            this.designPanel.CanvasDeltaX = 0F;
            this.designPanel.CanvasDeltaY = 0F;
            this.designPanel.CurrentPoint = new System.Drawing.Point(0, 0);
            this.designPanel.Cursor = System.Windows.Forms.Cursors.Default;
            this.designPanel.DesignAreaOffsetX = 0;
            this.designPanel.DesignAreaOffsetY = 0;
            this.designPanel.DesignStatus = RenvoRa.Types.DesignStatusType.Normal;
            this.designPanel.Font = new System.Drawing.Font("MS UI Gothic", 9F);
            this.designPanel.LastUpdatedSection = null;
            this.designPanel.Location = new System.Drawing.Point(9, 26);
            this.designPanel.Margin = new System.Windows.Forms.Padding(5);
            this.designPanel.MouseOffsetX = 0F;
            this.designPanel.MouseOffsetY = 0F;
            this.designPanel.Name = "designPanel";
            this.designPanel.Size = new System.Drawing.Size(553, 689);
            this.designPanel.TabIndex = 0;
            this.designPanel.ZoomFactor = 1F;
            // 
            // gbRuleList
            // 
            this.gbRuleList.Controls.Add(this.dgRuleList);
            this.gbRuleList.Location = new System.Drawing.Point(943, 15);
            this.gbRuleList.Margin = new System.Windows.Forms.Padding(4);
            this.gbRuleList.Name = "gbRuleList";
            this.gbRuleList.Padding = new System.Windows.Forms.Padding(4);
            this.gbRuleList.Size = new System.Drawing.Size(302, 722);
            this.gbRuleList.TabIndex = 4;
            this.gbRuleList.TabStop = false;
            this.gbRuleList.Text = "规则列表（双击设置规则）";
            // 
            // dgRuleList
            // 
            this.dgRuleList.AllowUserToAddRows = false;
            this.dgRuleList.AllowUserToDeleteRows = false;
            this.dgRuleList.AllowUserToOrderColumns = true;
            this.dgRuleList.AllowUserToResizeColumns = false;
            this.dgRuleList.AllowUserToResizeRows = false;
            this.dgRuleList.BackgroundColor = System.Drawing.Color.White;
            this.dgRuleList.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dgRuleList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgRuleList.ColumnHeadersVisible = false;
            this.dgRuleList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.TypeName,
            this.Value,
            this.ClassName});
            this.dgRuleList.Location = new System.Drawing.Point(9, 26);
            this.dgRuleList.Margin = new System.Windows.Forms.Padding(4);
            this.dgRuleList.MultiSelect = false;
            this.dgRuleList.Name = "dgRuleList";
            this.dgRuleList.RowHeadersVisible = false;
            this.dgRuleList.RowTemplate.Height = 23;
            this.dgRuleList.Size = new System.Drawing.Size(285, 689);
            this.dgRuleList.TabIndex = 0;
            this.dgRuleList.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.RuleList_CellEndEdit);
            this.dgRuleList.SelectionChanged += new System.EventHandler(this.RuleList_SelectionChanged);
            // 
            // TypeName
            // 
            this.TypeName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.TypeName.DataPropertyName = "TypeName";
            this.TypeName.HeaderText = "规则名称";
            this.TypeName.Name = "TypeName";
            this.TypeName.ReadOnly = true;
            this.TypeName.Width = 5;
            // 
            // Value
            // 
            this.Value.DataPropertyName = "Value";
            this.Value.HeaderText = "值";
            this.Value.Name = "Value";
            this.Value.Width = 43;
            // 
            // ClassName
            // 
            this.ClassName.DataPropertyName = "ClassName";
            this.ClassName.HeaderText = "ClassName";
            this.ClassName.Name = "ClassName";
            this.ClassName.Visible = false;
            // 
            // gbItemList
            // 
            this.gbItemList.Controls.Add(this.btnRunAlgorithmBtn);
            this.gbItemList.Controls.Add(this.btnCalculateCurve);
            this.gbItemList.Controls.Add(this.btnMoveDown);
            this.gbItemList.Controls.Add(this.btnCalculatePoint);
            this.gbItemList.Controls.Add(this.btnMoveUp);
            this.gbItemList.Controls.Add(this.labelPoint);
            this.gbItemList.Controls.Add(this.picLine);
            this.gbItemList.Controls.Add(this.labelLine);
            this.gbItemList.Controls.Add(this.labelCurve);
            this.gbItemList.Controls.Add(this.labelDelete);
            this.gbItemList.Controls.Add(this.labelMove);
            this.gbItemList.Controls.Add(this.labelEdit);
            this.gbItemList.Location = new System.Drawing.Point(13, 621);
            this.gbItemList.Margin = new System.Windows.Forms.Padding(4);
            this.gbItemList.Name = "gbItemList";
            this.gbItemList.Padding = new System.Windows.Forms.Padding(4);
            this.gbItemList.Size = new System.Drawing.Size(343, 116);
            this.gbItemList.TabIndex = 5;
            this.gbItemList.TabStop = false;
            this.gbItemList.Text = "操作（选中面列表内的面然后进行操作）";
            // 
            // btnRunAlgorithmBtn
            // 
            this.btnRunAlgorithmBtn.Image = ((System.Drawing.Image)(resources.GetObject("btnRunAlgorithmBtn.Image")));
            this.btnRunAlgorithmBtn.Location = new System.Drawing.Point(240, 28);
            this.btnRunAlgorithmBtn.Margin = new System.Windows.Forms.Padding(4);
            this.btnRunAlgorithmBtn.Name = "btnRunAlgorithmBtn";
            this.btnRunAlgorithmBtn.Size = new System.Drawing.Size(27, 25);
            this.btnRunAlgorithmBtn.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.btnRunAlgorithmBtn.TabIndex = 15;
            this.btnRunAlgorithmBtn.TabStop = false;
            this.btnRunAlgorithmBtn.Click += new System.EventHandler(this.labelRunAlgorithmBtn_Click);
            // 
            // btnCalculateCurve
            // 
            this.btnCalculateCurve.Image = ((System.Drawing.Image)(resources.GetObject("btnCalculateCurve.Image")));
            this.btnCalculateCurve.Location = new System.Drawing.Point(124, 66);
            this.btnCalculateCurve.Margin = new System.Windows.Forms.Padding(4);
            this.btnCalculateCurve.Name = "btnCalculateCurve";
            this.btnCalculateCurve.Size = new System.Drawing.Size(27, 25);
            this.btnCalculateCurve.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.btnCalculateCurve.TabIndex = 11;
            this.btnCalculateCurve.TabStop = false;
            this.btnCalculateCurve.Click += new System.EventHandler(this.labelCalculateCurve_Click);
            // 
            // btnCalculatePoint
            // 
            this.btnCalculatePoint.Image = ((System.Drawing.Image)(resources.GetObject("btnCalculatePoint.Image")));
            this.btnCalculatePoint.Location = new System.Drawing.Point(240, 66);
            this.btnCalculatePoint.Margin = new System.Windows.Forms.Padding(4);
            this.btnCalculatePoint.Name = "btnCalculatePoint";
            this.btnCalculatePoint.Size = new System.Drawing.Size(27, 25);
            this.btnCalculatePoint.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.btnCalculatePoint.TabIndex = 10;
            this.btnCalculatePoint.TabStop = false;
            this.btnCalculatePoint.Click += new System.EventHandler(this.labelCalculatePoint_Click);
            // 
            // labelPoint
            // 
            this.labelPoint.AutoSize = true;
            this.labelPoint.Location = new System.Drawing.Point(153, 32);
            this.labelPoint.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelPoint.Name = "labelPoint";
            this.labelPoint.Size = new System.Drawing.Size(37, 15);
            this.labelPoint.TabIndex = 12;
            this.labelPoint.Text = "Point";
            this.labelPoint.Click += new System.EventHandler(this.labelMove_Click);
            // 
            // picLine
            // 
            this.picLine.Image = ((System.Drawing.Image)(resources.GetObject("picLine.Image")));
            this.picLine.Location = new System.Drawing.Point(13, 66);
            this.picLine.Margin = new System.Windows.Forms.Padding(4);
            this.picLine.Name = "picLine";
            this.picLine.Size = new System.Drawing.Size(27, 25);
            this.picLine.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picLine.TabIndex = 7;
            this.picLine.TabStop = false;
            this.picLine.Click += new System.EventHandler(this.picLine_Click);
            // 
            // labelLine
            // 
            this.labelLine.AutoSize = true;
            this.labelLine.Location = new System.Drawing.Point(153, 71);
            this.labelLine.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelLine.Name = "labelLine";
            this.labelLine.Size = new System.Drawing.Size(37, 15);
            this.labelLine.TabIndex = 6;
            this.labelLine.Text = "Line";
            this.labelLine.Click += new System.EventHandler(this.labelCalculateCurve_Click);
            // 
            // labelCurve
            // 
            this.labelCurve.AutoSize = true;
            this.labelCurve.Location = new System.Drawing.Point(269, 71);
            this.labelCurve.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelCurve.Name = "labelCurve";
            this.labelCurve.Size = new System.Drawing.Size(37, 15);
            this.labelCurve.TabIndex = 5;
            this.labelCurve.Text = "Curve";
            this.labelCurve.Click += new System.EventHandler(this.labelCalculatePoint_Click);
            // 
            // labelDelete
            // 
            this.labelDelete.AutoSize = true;
            this.labelDelete.Location = new System.Drawing.Point(269, 32);
            this.labelDelete.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelDelete.Name = "labelDelete";
            this.labelDelete.Size = new System.Drawing.Size(37, 15);
            this.labelDelete.TabIndex = 4;
            this.labelDelete.Text = "Delete";
            this.labelDelete.Click += new System.EventHandler(this.labelRunAlgorithmBtn_Click);
            // 
            // labelMove
            // 
            this.labelMove.AutoSize = true;
            this.labelMove.Location = new System.Drawing.Point(43, 71);
            this.labelMove.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelMove.Name = "labelMove";
            this.labelMove.Size = new System.Drawing.Size(37, 15);
            this.labelMove.TabIndex = 2;
            this.labelMove.Text = "Move";
            this.labelMove.Click += new System.EventHandler(this.picLine_Click);
            // 
            // labelEdit
            // 
            this.labelEdit.AutoSize = true;
            this.labelEdit.Location = new System.Drawing.Point(43, 32);
            this.labelEdit.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelEdit.Name = "labelEdit";
            this.labelEdit.Size = new System.Drawing.Size(37, 15);
            this.labelEdit.TabIndex = 3;
            this.labelEdit.Text = "Edit";
            this.labelEdit.Click += new System.EventHandler(this.picMoveUp_Click);
            // 
            // txtTitle
            // 
            this.txtTitle.Location = new System.Drawing.Point(12, 19);
            this.txtTitle.Margin = new System.Windows.Forms.Padding(4);
            this.txtTitle.Name = "txtTitle";
            this.txtTitle.Size = new System.Drawing.Size(317, 25);
            this.txtTitle.TabIndex = 1;
            // 
            // gbTitle
            // 
            this.gbTitle.Controls.Add(this.txtTitle);
            this.gbTitle.Location = new System.Drawing.Point(17, 15);
            this.gbTitle.Margin = new System.Windows.Forms.Padding(4);
            this.gbTitle.Name = "gbTitle";
            this.gbTitle.Padding = new System.Windows.Forms.Padding(4);
            this.gbTitle.Size = new System.Drawing.Size(339, 54);
            this.gbTitle.TabIndex = 8;
            this.gbTitle.TabStop = false;
            this.gbTitle.Text = "项目名";
            // 
            // btnCalculate
            // 
            this.btnCalculate.Location = new System.Drawing.Point(1265, 578);
            this.btnCalculate.Margin = new System.Windows.Forms.Padding(4);
            this.btnCalculate.Name = "btnCalculate";
            this.btnCalculate.Size = new System.Drawing.Size(100, 29);
            this.btnCalculate.TabIndex = 10;
            this.btnCalculate.Text = "我看，算了";
            this.btnCalculate.UseVisualStyleBackColor = true;
            this.btnCalculate.Click += new System.EventHandler(this.btnCalculate_Click);
            // 
            // FrmCeilingLayoutG
            // 
            this.AcceptButton = this.btnClose;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(1258, 782);
            this.Controls.Add(this.btnCalculate);
            this.Controls.Add(this.gbTitle);
            this.Controls.Add(this.gbItemList);
            this.Controls.Add(this.gbRuleList);
            this.Controls.Add(this.gbDesign);
            this.Controls.Add(this.gbFaceList);
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmCeilingLayoutG";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "CEILING LAYOUT";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FrmCeilingLayout_FormClosed);
            this.Load += new System.EventHandler(this.FrmCeilingLayout_Load);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.FrmCeilingLayout_KeyUp);
            this.gbFaceList.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgFaceList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnMoveDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnMoveUp)).EndInit();
            this.gbDesign.ResumeLayout(false);
            this.gbDesign.PerformLayout();
            this.gbRuleList.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgRuleList)).EndInit();
            this.gbItemList.ResumeLayout(false);
            this.gbItemList.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnRunAlgorithmBtn)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnCalculateCurve)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnCalculatePoint)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picLine)).EndInit();
            this.gbTitle.ResumeLayout(false);
            this.gbTitle.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.GroupBox gbFaceList;
        private System.Windows.Forms.DataGridView dgFaceList;
        private System.Windows.Forms.PictureBox btnMoveDown;
        private System.Windows.Forms.PictureBox btnMoveUp;
        private System.Windows.Forms.GroupBox gbDesign;
        private System.Windows.Forms.GroupBox gbRuleList;
        private System.Windows.Forms.DataGridView dgRuleList;
        private System.Windows.Forms.GroupBox gbItemList;
        private System.Windows.Forms.PictureBox btnRunAlgorithmBtn;
        private System.Windows.Forms.PictureBox btnCalculateCurve;
        private System.Windows.Forms.PictureBox btnCalculatePoint;
        private System.Windows.Forms.Label labelPoint;
        private System.Windows.Forms.PictureBox picLine;
        private System.Windows.Forms.Label labelLine;
        private System.Windows.Forms.Label labelCurve;
        private System.Windows.Forms.Label labelDelete;
        private System.Windows.Forms.Label labelMove;
        private System.Windows.Forms.Label labelEdit;
        private System.Windows.Forms.TextBox txtTitle;
        private System.Windows.Forms.GroupBox gbTitle;
        private System.Windows.Forms.Label labelTips1;
        private System.Windows.Forms.Label labelTips2;
        private RenvoRa.DesignPanel designPanel;
        private System.Windows.Forms.Button btnCalculate;
        private System.Windows.Forms.DataGridViewTextBoxColumn FaceType;
        private System.Windows.Forms.DataGridViewTextBoxColumn FaceName;
        private System.Windows.Forms.DataGridViewTextBoxColumn FaceCount;
        private System.Windows.Forms.DataGridViewTextBoxColumn FaceDefaultValue;
        private System.Windows.Forms.DataGridViewTextBoxColumn FaceValue;
        private System.Windows.Forms.DataGridViewTextBoxColumn TypeName;
        private System.Windows.Forms.DataGridViewTextBoxColumn Value;
        private System.Windows.Forms.DataGridViewTextBoxColumn ClassName;
    }
}
