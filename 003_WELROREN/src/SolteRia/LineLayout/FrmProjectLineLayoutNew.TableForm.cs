/*
 * Builds a table layout inside a design panel and lets the user preview it, give it a title and
 * choose which properties it shows. doInit creates either a standalone component section or a
 * table section added to the panel, and stores the result in _currentSection. doResetUI reads the
 * section that doInit stored: it points the panel at it, copies its title into the text box and
 * fills the selection grid. After that, every handler works on designPanel.CurrentSection. The
 * title box, the add, remove and clear actions and the grid edit handlers change that section, and
 * UpdateSelect then rebuilds the selection grid from the section's own list. GenerateTable and
 * GenerateChem both set up the same 20 × 8 table with the same three child sections.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using RenvoRa;
using RenvoRa.Document;
using RenvoRa.EventManager;
using RenvoRa.Helpers;
using RenvoRa.Document.Table;
using RenvoRa.Document.Table.Configuration;
using RenvoRa.Commands;
using RenvoRa.Document.Text;
using RenvoRa.Section;
using RenvoRa.Types;
using HYAP.Extend.Forms;
using HYAP.Extend.Helpers;

namespace SolteRia.LineLayout
{
    public partial class FrmProjectLineLayoutNew : Form
    {
        /// <summary>
        /// Only lays out the controls. No section is built here.
        /// </summary>
        public FrmProjectLineLayoutNew()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Holds whichever section doInit made active last, either the component section or the
        /// table section.
        /// </summary>
        private DesignSection _currentSection = null;
        /// <summary>
        /// Built by GenerateChem, which assigns this field itself. doInit checks it for null to
        /// decide whether a rebuild must be confirmed first.
        /// </summary>
        private DesignSection _ComponentSection = null;
        /// <summary>
        /// Replaced on every doInit call whose mode is not 1, including the nested doInit(0) made
        /// while the component section is rebuilt.
        /// </summary>
        private DesignSection _TableSection = null;
        #region 
        /// <summary>
        /// Mode 1 builds the component section and makes it current. Any other mode adds a new
        /// table section to the panel. Drawing is held off until the new section is active.
        /// </summary>
        private void doInit(int mode)
        {
            // These three panel flags are reset at the start of every call, whichever mode is
            // chosen.
            designPanel.AutoModified = false;
            designPanel.AllowDraw = false;
            designPanel.CanNotEdit = false;
            // For example, doInit(1) with no component section skips the prompt and builds one. A
            // later doInit(1) asks first, and on Yes it builds a new table section through
            // doInit(0) before it rebuilds the component section.
            if (mode == 1)
            {
                if (_ComponentSection != null)
                {
                    // Answering No leaves both sections and the active section as they were.
                    // Drawing is switched back on before this returns.
                    if (MessageBox.Show("Do you want to rebuild an instance?Modified data will be lost.", "Form.ProductCode", MessageBoxButtons.YesNo) == DialogResult.No)
                    {
                        designPanel.AllowDraw = true;
                        return;
                    }
                    // The nested call builds a fresh table section and re-enables drawing. The
                    // component section is then dropped and rebuilt from scratch below.
                    doInit(0);
                    _ComponentSection = null;
                }
                GenerateChem();
                // GenerateChem sets the field rather than returning a section, so it must run
                // before this assignment.
                this._currentSection = _ComponentSection;
            }
            else
            {
                // GenerateTable adds the section to the panel while building it, so the panel
                // already holds it before SetActiveSection.
                _TableSection = GenerateTable();
                this._currentSection = _TableSection;
            }

            // After a component rebuild, this replaces the table section that the nested doInit(0)
            // made active.
            designPanel.SetActiveSection(_currentSection);
            designPanel.AllowDraw = true;
        }

        /// <summary>
        /// Builds the table section in three stages. First come the grid and its borders. Next come
        /// three child sections: one typed by pipe number, one typed by pipe models and one with a
        /// fixed value, plus two hand-added items for the second. Last, with updates off, the
        /// method sizes, merges, binds and attaches them. It returns the section so that doInit can
        /// store it.
        /// </summary>
        private DesignSection GenerateTable() 
        {
            DesignSection ds = designPanel.AddRectangularSection(CommonVariable.ProjectDirectory, 0, 0);
            DesignTableConfig config = new DesignTableConfig();
            config.TableBackgroundColor = Color.White;
            config.BorderConfig.BorderColor = Color.White;
            config.RowHeight = 18;
            // GenerateChem sets the same four config values.
            config.CanResizeWithFont = false;

            DesignTable dt;
            DesignTableSection dts1;
            DesignTableSection dts2;
            DesignTableSection dts3;

            // The border and section indices used below must stay within the table built here.
            dt = ds.AddTable(20, 8, config);

            // Rows 0 and 2 get a lower border. Columns 0 and 2 to 6 get a right border, and column
            // 1 is left out.
            dt.RowHasDown(0);
            dt.RowHasDown(2);
            dt.ColumnHasRight(0);
            dt.ColumnHasRight(2);
            dt.ColumnHasRight(3);
            dt.ColumnHasRight(4);
            dt.ColumnHasRight(5);
            dt.ColumnHasRight(6);
            dt.SetSelectEnable(false);
            // dts1 and dts2 share the first three numbers, 0, 10 and 3, and differ only in the
            // fourth, 3 against 5.
            dts1 = dt.CreateTableSection(0, 10, 3, 3, SectionTypeEnum.ByPipeNumber);
            // With automatic values off, this cell shows the fixed text rather than reading the
            // "Number" field.
            dts1.AutoValue = false;
            dts1.AutoValueField = "Number";
            // Pads the number to three digits, so 7 gives "IW5-007". Values of 1000 or more keep
            // all their digits, so 1234 gives "IW5-1234".
            dts1.FixedValue = "IW5-"+ Number.ToString("000");
            // This cell is right-aligned, while the other two children use MiddleLeft. All three
            // use black 2.5 Calibri.
            dts1.SetTextFormat(Color.Black, 2.5f, TextAlignment.MiddleRight, "Calibri");

            // The second flag is true only for dts2, which is also the only child with AutoValue
            // on.
            dts1.SetSelectProperty(true, false, "Number", "", true, "", "");

            dts1.SetProperty();


            dts2 = dt.CreateTableSection(0, 10, 3, 5, SectionTypeEnum.ByPipeModels);
            dts2.AutoValue = true;
            dts2.AutoValueField = "FerrulesText";
            dts2.FixedValue = "";
            dts2.SetTextFormat(Color.Black, 2.5f, TextAlignment.MiddleLeft, "Calibri");

            dts2.SetSelectProperty(true, true, "FerrulesText", "", true, "", "");

            dts2.SetProperty();

            // dts3 is the only FixedValue child, and it is the one merged and resized below.
            dts3 = dt.CreateTableSection(3, 3, 1, 3, SectionTypeEnum.FixedValue);
            dts3.AutoValue = false;
            dts3.AutoValueField = "";
            dts3.FixedValue = "第1版";
            dts3.SetTextFormat(Color.Black, 2.5f, TextAlignment.MiddleLeft, "Calibri");

            dts3.SetSelectProperty(true, false, "", "", true, "", "");

            dts3.SetProperty();

            // Automatic data is turned off before the two items are added by hand.
            dts2.AutoGenerateData = false;
            dts2.AddItem("AutoValue2", "FixedValue2");
            dts2.AddItem("AutoValue5", "FixedValue5");

            // Updates stay off while the sizes, the merge and the bindings change. Data is
            // regenerated once, after updates are switched back on.
            ds.EnableUpdate = false;
            dts3.ResizeHeight = 40;
            dt.MergeCell(3, 0, 3, 3);
            dts3.ResizeWidth = 25;
            // PlotWithRatio is set only on dts3.
            dts3.PlotWithRatio = true;

            // The child sections are attached only after the table is bound. The bound section
            // returned here is given its own 40 × 80 size.
            DesignTableSection dts = ds.BindTable(dt, false);
            // The children are attached in the order dts1, dts2, dts3, which GenerateChem repeats.
            ds.AddChileTableSection(dts1);
            ds.AddChileTableSection(dts2);
            ds.AddChileTableSection(dts3);
            // These sizes go to the bound section. dts3 keeps the 25 wide by 40 high set earlier.
            dts.ResizeWidth = 40;
            dts.ResizeHeight = 80;
            ds.EnableUpdate = true;
            ds.EnforceGenerateData();
            // doInit stores this result in _TableSection.
            return ds;
        }

        /// <summary>
        /// This builds the same layout as GenerateTable, with three differences. The section is
        /// created directly rather than added to the panel. Font resizing is off for the property
        /// list. The layout is set to Title.
        /// </summary>
        private void GenerateChem()
        {
            // The section reaches the panel only when doInit passes it to SetActiveSection.
            _ComponentSection = new DesignSection(null);

            DesignTableConfig config = new DesignTableConfig();
            config.TableBackgroundColor = Color.White;
            config.BorderConfig.BorderColor = Color.White;
            config.RowHeight = 18;
            config.CanResizeWithFont = false;

            DesignTable dt;
            DesignTableSection dts1;
            DesignTableSection dts2;
            DesignTableSection dts3;

            dt = _ComponentSection.AddTable(20, 8, config);

            dt.RowHasDown(0);
            dt.RowHasDown(2);
            dt.ColumnHasRight(0);
            dt.ColumnHasRight(2);
            dt.ColumnHasRight(3);
            dt.ColumnHasRight(4);
            dt.ColumnHasRight(5);
            dt.ColumnHasRight(6);
            dt.SetSelectEnable(false);
            dts1 = dt.CreateTableSection(0, 10, 3, 3, SectionTypeEnum.ByPipeNumber);
            dts1.AutoValue = false;
            dts1.AutoValueField = "Number";
            // This gives the same fixed number text as GenerateTable, so both layouts show the
            // same label.
            dts1.FixedValue = "IW5-" + Number.ToString("000");
            dts1.SetTextFormat(Color.Black, 2.5f, TextAlignment.MiddleRight, "Calibri");

            dts1.SetSelectProperty(true, false, "Number", "", true, "", "");

            dts1.SetProperty();


            dts2 = dt.CreateTableSection(0, 10, 3, 5, SectionTypeEnum.ByPipeModels);
            dts2.AutoValue = true;
            dts2.AutoValueField = "FerrulesText";
            dts2.FixedValue = "";
            dts2.SetTextFormat(Color.Black, 2.5f, TextAlignment.MiddleLeft, "Calibri");

            dts2.SetSelectProperty(true, true, "FerrulesText", "", true, "", "");

            dts2.SetProperty();

            dts3 = dt.CreateTableSection(3, 3, 1, 3, SectionTypeEnum.FixedValue);
            dts3.AutoValue = false;
            dts3.AutoValueField = "";
            dts3.FixedValue = "第1版";
            dts3.SetTextFormat(Color.Black, 2.5f, TextAlignment.MiddleLeft, "Calibri");

            dts3.SetSelectProperty(true, false, "", "", true, "", "");

            dts3.SetProperty();

            dts2.AutoGenerateData = false;
            dts2.AddItem("AutoValue2", "FixedValue2");
            dts2.AddItem("AutoValue5", "FixedValue5");

            _ComponentSection.EnableUpdate = false;
            dts3.ResizeHeight = 40;
            dt.MergeCell(3, 0, 3, 3);
            dts3.ResizeWidth = 25;
            dts3.PlotWithRatio = true;
            dts2.ResizeFont = false;


            // The bound section returned here is not kept, so it gets no size of its own, unlike
            // in GenerateTable.
            _ComponentSection.BindTable(dt, false);
            _ComponentSection.AddChileTableSection(dts1);
            _ComponentSection.AddChileTableSection(dts2);
            _ComponentSection.AddChileTableSection(dts3);
            // The title layout is set after the children are attached and while updates are still
            // off, so the regeneration that follows already uses it.
            _ComponentSection.SetLayoutType(SectionLayoutType.Title);
            _ComponentSection.EnableUpdate = true;
            _ComponentSection.EnforceGenerateData();
        }
        /// <summary>
        /// Points the panel at the section doInit last made current, copies that section's title
        /// into txtTitle and refreshes the selection grid. If the new text differs from the box's
        /// old text, setting it raises TextChanged. When txtTitle_TextChanged is attached to that
        /// event, it writes the same title back and then regenerates and redraws the section.
        /// </summary>
        private void doResetUI()
        {
            // The panel's current section must be set before the title is read from it.
            designPanel.CurrentSection = _currentSection;
            txtTitle.Text = designPanel.CurrentSection.TitleText;
            // UpdateSelect runs after this regeneration, so it reads the section's select list as
            // it stands now.
            designPanel.CurrentSection.EnforceGenerateData();
            UpdateSelect();
        }
        #endregion 加载
        #region 属性选择框
        /// <summary>
        /// Every add, remove, clear and edit path calls this afterwards so the grid matches the
        /// section. The first and last cell of each row are filled with empty text.
        /// </summary>
        public void UpdateSelect() 
        {
            // The grid is cleared and rebuilt in full on every change, which drops any selection
            // or scroll position.
            dgvSelectProperty.Rows.Clear();
            List<SelectProperty> spl = this.designPanel.CurrentSection.GetAllSelectProperty();
            foreach (SelectProperty sp in spl) 
            {
                // Only properties marked for display get a row, so row positions need not match
                // positions in the section's list.
                if (sp.Display)
                {
                    // Column 2 carries PropertyName. The double-click and edit handlers read the
                    // property back from there, so the column order must stay as it is.
                    this.dgvSelectProperty.Rows.Add(new object[] { "", sp.PropertyText, sp.PropertyName, sp.UseRegex, sp.RegexText, sp.RepalceText, "" });
                }
            }
        }
        /// <summary>
        /// AddSelect, RemoveSelect and ClearSelect each make one change to the current section by
        /// property name and then rebuild the grid.
        /// </summary>
        private void AddSelect(string propertyName)
        {
            this.designPanel.CurrentSection.AddSelect(propertyName);
            UpdateSelect();
        }
        private void RemoveSelect(string propertyName) 
        {
            this.designPanel.CurrentSection.RemoveSelect(propertyName);
            UpdateSelect();
        }
        /// <summary>
        /// Makes a single section call and a single rebuild, however many rows are listed.
        /// </summary>
        private void ClearSelect() 
        {
            this.designPanel.CurrentSection.ClearSelect();
            UpdateSelect();
        }
        private void dgvSelectProperty_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // RowIndex is -1 for the header row.
            if (e.RowIndex != -1)
            {
                // The property dialog always opens in Pipe mode from here.
                FrmProjectLinePropertySelect.ProjectMode mode = FrmProjectLinePropertySelect.ProjectMode.Pipe;
                // This reads from the current row rather than e.RowIndex. Both point at the
                // clicked row only while a double-click also selects it.
                String propertName = this.dgvSelectProperty.CurrentRow.Cells[2].Value.ToString();
                // The dialog gets the current section object and the property name read from
                // column 2.
                FrmProjectLinePropertySelect frmPre = new FrmProjectLinePropertySelect(mode, this.designPanel.CurrentSection, propertName);
                frmPre.StartPosition = FormStartPosition.CenterParent;
                // The dialog is modal, so the list is refreshed only after it closes.
                frmPre.ShowDialog();
                UpdateSelect();
            }
        }
        private void dgvSelectProperty_SelectionChanged(object sender, EventArgs e)
        {
            if (dgvSelectProperty.SelectedRows.Count > 1)
                return;
        }
        #endregion
        #region 文本
        private void txtTitle_TextChanged(object sender, EventArgs e)
        {
            // The title is regenerated and redrawn on every keystroke.
            this.designPanel.CurrentSection.TitleText = this.txtTitle.Text;
            this.designPanel.CurrentSection.EnforceGenerateData();
            // The redraw comes after the regeneration, so it shows the new title.
            this.designPanel.UpdateSectionDisplay();
        }
        #endregion
        #region Page
        private void FrmProjectLineLayoutNew_Load(object sender, EventArgs e)
        {
        }
        private void FrmProjectLineLayoutNew_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Detaches the panel's mouse handlers when the dialog closes.
            designPanel.RemoveMouseDownEvent();
            designPanel.RemoveMouseMoveEvent();
        }
        #endregion 
        #region 按钮动作
        private void btnCreate_Click(object sender, EventArgs e)
        {
            doCreateDrawingFrm();
        }
        private void btnRebuild_Click(object sender, EventArgs e)
        {
            // The rebuild button always goes through mode 0, so it never touches the component
            // section.
            doInit(0);
        }
        private void AlignLeft_Click(object sender, EventArgs e)//左对齐
        {
            // Alignment applies to whatever cells the panel has selected.
            designPanel.TableCellAlign(TextAlignment.TopLeft);
        }
        private void AlignRight_Click(object sender, EventArgs e)//右对齐
        {
            // This is the same as AlignLeft_Click but uses TopRight.
            designPanel.TableCellAlign(TextAlignment.TopRight);
        }
        private void Add_Click(object sender, EventArgs e)//添加
        {
            // Entries that are null or hidden are skipped. Each AddSelect rebuilds the grid, so
            // adding n properties rebuilds it n times.
            List<SelectProperty> spl = this.designPanel.SelectedComponentPropertyNames();
            foreach (SelectProperty sp in spl)
            {
                // A null entry is skipped before Display is read.
                if (sp != null && sp.Display)
                {
                    AddSelect(sp.PropertyName);
                }
            }
        }
        private void CancelAdd_Click(object sender, EventArgs e)//取消添加
        {
            // This mirrors Add_Click and rebuilds the grid once per property removed.
            List<SelectProperty> spl = this.designPanel.SelectedComponentPropertyNames();
            foreach (SelectProperty sp in spl)
            {
                if (sp != null && sp.Display)
                {
                    RemoveSelect(sp.PropertyName);
                }
            }
        }
        private void Clear_Click(object sender, EventArgs e)//清除
        {
            ClearSelect();
        }
        #endregion 
        #region 属性更改
        /// <summary>
        /// Stores an edited value under the name kept in the same row, then rebuilds the selection
        /// grid.
        /// </summary>
        private void dgvProperty_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView dm = (DataGridView)sender;
            // Column 1 is colPropertyValue, the one column of this grid that can be edited.
            // colPropertyText is read-only and colPropertyName is hidden. RowIndex -1 is the
            // header row.
            if (dm.CurrentCell.ColumnIndex == 1 && e.RowIndex != -1)
            {
                DataGridViewCell cell = dm.CurrentCell;
                // The edited text is stored under the property name taken from column 2 of the
                // same row.
                String str = cell.Value.ToString();
                String name = dm.Rows[cell.RowIndex].Cells[2].Value.ToString();
                this.designPanel.CurrentSection.EditSelect(name, str);
                // UpdateSelect rebuilds dgvSelectProperty. The rows of this grid stay as they were
                // edited.
                UpdateSelect();
            }
        }
        private void dgvProperty_SelectionChanged(object sender, EventArgs e)
        {
            if (dgvProperty.SelectedRows.Count > 1)
                return;
        }
        private void FrmProjectLineLayoutNew_KeyUp(object sender, KeyEventArgs e)
        {
        }
        #endregion 
        #region 设计器
        /// <summary>
        /// Each action has a picture and a label, and both are wired to the same click handler.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmProjectLineLayoutNew));
            this.grpSelectProperty = new System.Windows.Forms.GroupBox();
            this.dgvSelectProperty = new System.Windows.Forms.DataGridView();
            this.colSelectIndex = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colSelectText = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colSelectName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colSelectUseRegex = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colSelectRegex = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.picAlignLeft = new System.Windows.Forms.PictureBox();
            this.picAdd = new System.Windows.Forms.PictureBox();
            this.grpPreview = new System.Windows.Forms.GroupBox();
            this.lblRightMark = new System.Windows.Forms.Label();
            this.lblLeftMark = new System.Windows.Forms.Label();
            this.grpProperty = new System.Windows.Forms.GroupBox();
            this.dgvProperty = new System.Windows.Forms.DataGridView();
            this.colPropertyText = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPropertyValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPropertyName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.grpOperation = new System.Windows.Forms.GroupBox();
            this.picExtra = new System.Windows.Forms.PictureBox();
            this.picAlignRight = new System.Windows.Forms.PictureBox();
            this.picAlign = new System.Windows.Forms.PictureBox();
            this.lblAlignLeft = new System.Windows.Forms.Label();
            this.picOption = new System.Windows.Forms.PictureBox();
            this.lblAlignRight = new System.Windows.Forms.Label();
            this.lblAlign = new System.Windows.Forms.Label();
            this.lblExtra = new System.Windows.Forms.Label();
            this.lblOption = new System.Windows.Forms.Label();
            this.lblAdd = new System.Windows.Forms.Label();
            this.txtTitle = new System.Windows.Forms.TextBox();
            this.grpTitle = new System.Windows.Forms.GroupBox();
            this.btnCreate = new System.Windows.Forms.Button();
            this.btnRebuild = new System.Windows.Forms.Button();
            this.designPanel = new RenvoRa.DesignPanel();
            this.grpSelectProperty.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvSelectProperty)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picAlignLeft)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picAdd)).BeginInit();
            this.grpPreview.SuspendLayout();
            this.grpProperty.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvProperty)).BeginInit();
            this.grpOperation.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picExtra)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picAlignRight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picAlign)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picOption)).BeginInit();
            this.grpTitle.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpSelectProperty
            // 
            this.grpSelectProperty.Controls.Add(this.dgvSelectProperty);
            this.grpSelectProperty.Location = new System.Drawing.Point(13, 76);
            this.grpSelectProperty.Margin = new System.Windows.Forms.Padding(4);
            this.grpSelectProperty.Name = "grpSelectProperty";
            this.grpSelectProperty.Padding = new System.Windows.Forms.Padding(4);
            this.grpSelectProperty.Size = new System.Drawing.Size(339, 399);
            this.grpSelectProperty.TabIndex = 2;
            this.grpSelectProperty.TabStop = false;
            this.grpSelectProperty.Text = "";
            // 
            // dgvSelectProperty
            // 
            this.dgvSelectProperty.AllowUserToAddRows = false;
            this.dgvSelectProperty.AllowUserToDeleteRows = false;
            this.dgvSelectProperty.AllowUserToOrderColumns = true;
            this.dgvSelectProperty.AllowUserToResizeColumns = false;
            this.dgvSelectProperty.AllowUserToResizeRows = false;
            this.dgvSelectProperty.BackgroundColor = System.Drawing.Color.White;
            this.dgvSelectProperty.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dgvSelectProperty.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvSelectProperty.ColumnHeadersVisible = false;
            this.dgvSelectProperty.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colSelectIndex,
            this.colSelectText,
            this.colSelectName,
            this.colSelectUseRegex,
            this.colSelectRegex});
            this.dgvSelectProperty.Location = new System.Drawing.Point(8, 26);
            this.dgvSelectProperty.Margin = new System.Windows.Forms.Padding(4);
            this.dgvSelectProperty.MultiSelect = false;
            this.dgvSelectProperty.Name = "dgvSelectProperty";
            this.dgvSelectProperty.RowHeadersVisible = false;
            this.dgvSelectProperty.RowTemplate.Height = 23;
            this.dgvSelectProperty.Size = new System.Drawing.Size(319, 365);
            this.dgvSelectProperty.TabIndex = 15;
            this.dgvSelectProperty.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvSelectProperty_CellDoubleClick);
            this.dgvSelectProperty.SelectionChanged += new System.EventHandler(this.dgvSelectProperty_SelectionChanged);
            // 
            // colSelectIndex
            // 
            this.colSelectIndex.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.colSelectIndex.DataPropertyName = "";
            this.colSelectIndex.HeaderText = "";
            this.colSelectIndex.Name = "colSelectIndex";
            this.colSelectIndex.ReadOnly = true;
            this.colSelectIndex.Width = 5;
            // 
            // colSelectText
            // 
            this.colSelectText.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.colSelectText.DataPropertyName = "";
            this.colSelectText.HeaderText = "";
            this.colSelectText.Name = "colSelectText";
            this.colSelectText.ReadOnly = true;
            this.colSelectText.Width = 5;
            // 
            // colSelectName
            // 
            this.colSelectName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.colSelectName.DataPropertyName = "";
            this.colSelectName.HeaderText = "";
            this.colSelectName.Name = "colSelectName";
            this.colSelectName.ReadOnly = true;
            this.colSelectName.Width = 5;
            // 
            // colSelectUseRegex
            // 
            this.colSelectUseRegex.DataPropertyName = "";
            this.colSelectUseRegex.HeaderText = "";
            this.colSelectUseRegex.Name = "colSelectUseRegex";
            this.colSelectUseRegex.ReadOnly = true;
            this.colSelectUseRegex.Visible = false;
            // 
            // colSelectRegex
            // 
            this.colSelectRegex.DataPropertyName = "";
            this.colSelectRegex.HeaderText = "colSelectRegex";
            this.colSelectRegex.Name = "colSelectRegex";
            this.colSelectRegex.ReadOnly = true;
            this.colSelectRegex.Visible = false;
            // 
            // picAlignLeft
            // 
            this.picAlignLeft.Image = ((System.Drawing.Image)(resources.GetObject("picAlignLeft.Image")));
            this.picAlignLeft.Location = new System.Drawing.Point(124, 28);
            this.picAlignLeft.Margin = new System.Windows.Forms.Padding(4);
            this.picAlignLeft.Name = "picAlignLeft";
            this.picAlignLeft.Size = new System.Drawing.Size(27, 25);
            this.picAlignLeft.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picAlignLeft.TabIndex = 14;
            this.picAlignLeft.TabStop = false;
            this.picAlignLeft.Click += new System.EventHandler(this.AlignLeft_Click);
            // 
            // picAdd
            // 
            this.picAdd.Image = ((System.Drawing.Image)(resources.GetObject("picAdd.Image")));
            this.picAdd.Location = new System.Drawing.Point(13, 28);
            this.picAdd.Margin = new System.Windows.Forms.Padding(4);
            this.picAdd.Name = "picAdd";
            this.picAdd.Size = new System.Drawing.Size(27, 25);
            this.picAdd.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picAdd.TabIndex = 14;
            this.picAdd.TabStop = false;
            this.picAdd.Click += new System.EventHandler(this.Add_Click);
            // 
            // grpPreview
            // 
            this.grpPreview.Controls.Add(this.lblLeftMark);
            this.grpPreview.Controls.Add(this.lblRightMark);
            this.grpPreview.Controls.Add(this.designPanel);
            this.grpPreview.Location = new System.Drawing.Point(364, 15);
            this.grpPreview.Margin = new System.Windows.Forms.Padding(4);
            this.grpPreview.Name = "grpPreview";
            this.grpPreview.Padding = new System.Windows.Forms.Padding(4);
            this.grpPreview.Size = new System.Drawing.Size(571, 584);
            this.grpPreview.TabIndex = 3;
            this.grpPreview.TabStop = false;
            this.grpPreview.Text = "";
            // 
            // lblRightMark
            // 
            this.lblRightMark.AutoSize = true;
            this.lblRightMark.BackColor = System.Drawing.Color.White;
            this.lblRightMark.ForeColor = System.Drawing.Color.FromArgb(255, 128, 128);
            this.lblRightMark.Location = new System.Drawing.Point(541, 563);
            this.lblRightMark.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblRightMark.Name = "lblRightMark";
            this.lblRightMark.Size = new System.Drawing.Size(22, 15);
            this.lblRightMark.TabIndex = 17;
            this.lblRightMark.Text = "";
            // 
            // lblLeftMark
            // 
            this.lblLeftMark.AutoSize = true;
            this.lblLeftMark.BackColor = System.Drawing.SystemColors.Window;
            this.lblLeftMark.ForeColor = System.Drawing.Color.FromArgb(255, 128, 128);
            this.lblLeftMark.Location = new System.Drawing.Point(8, 557);
            this.lblLeftMark.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblLeftMark.Name = "lblLeftMark";
            this.lblLeftMark.Size = new System.Drawing.Size(22, 15);
            this.lblLeftMark.TabIndex = 16;
            this.lblLeftMark.Text = "";
            // 
            // grpProperty
            // 
            this.grpProperty.Controls.Add(this.dgvProperty);
            this.grpProperty.Location = new System.Drawing.Point(943, 15);
            this.grpProperty.Margin = new System.Windows.Forms.Padding(4);
            this.grpProperty.Name = "grpProperty";
            this.grpProperty.Padding = new System.Windows.Forms.Padding(4);
            this.grpProperty.Size = new System.Drawing.Size(301, 722);
            this.grpProperty.TabIndex = 4;
            this.grpProperty.TabStop = false;
            this.grpProperty.Text = "";
            // 
            // dgvProperty
            // 
            this.dgvProperty.AllowUserToAddRows = false;
            this.dgvProperty.AllowUserToDeleteRows = false;
            this.dgvProperty.AllowUserToOrderColumns = true;
            this.dgvProperty.AllowUserToResizeColumns = false;
            this.dgvProperty.AllowUserToResizeRows = false;
            this.dgvProperty.BackgroundColor = System.Drawing.Color.White;
            this.dgvProperty.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dgvProperty.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvProperty.ColumnHeadersVisible = false;
            this.dgvProperty.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colPropertyText,
            this.colPropertyValue,
            this.colPropertyName});
            this.dgvProperty.Location = new System.Drawing.Point(9, 26);
            this.dgvProperty.Margin = new System.Windows.Forms.Padding(4);
            this.dgvProperty.MultiSelect = false;
            this.dgvProperty.Name = "dgvProperty";
            this.dgvProperty.RowHeadersVisible = false;
            this.dgvProperty.RowTemplate.Height = 23;
            this.dgvProperty.Size = new System.Drawing.Size(285, 689);
            this.dgvProperty.TabIndex = 0;
            this.dgvProperty.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvProperty_CellEndEdit);
            this.dgvProperty.SelectionChanged += new System.EventHandler(this.dgvProperty_SelectionChanged);
            // 
            // colPropertyText
            // 
            this.colPropertyText.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.colPropertyText.DataPropertyName = "";
            this.colPropertyText.HeaderText = "";
            this.colPropertyText.Name = "colPropertyText";
            this.colPropertyText.ReadOnly = true;
            this.colPropertyText.Width = 5;
            // 
            // colPropertyValue
            // 
            this.colPropertyValue.DataPropertyName = "";
            this.colPropertyValue.HeaderText = "";
            this.colPropertyValue.Name = "colPropertyValue";
            this.colPropertyValue.Width = 43;
            // 
            // colPropertyName
            // 
            this.colPropertyName.DataPropertyName = "";
            this.colPropertyName.HeaderText = "colPropertyName";
            this.colPropertyName.Name = "colPropertyName";
            this.colPropertyName.Visible = false;
            // 
            // grpOperation
            // 
            this.grpOperation.Controls.Add(this.picExtra);
            this.grpOperation.Controls.Add(this.picAlignRight);
            this.grpOperation.Controls.Add(this.picAlignLeft);
            this.grpOperation.Controls.Add(this.picAlign);
            this.grpOperation.Controls.Add(this.picAdd);
            this.grpOperation.Controls.Add(this.lblAlignLeft);
            this.grpOperation.Controls.Add(this.picOption);
            this.grpOperation.Controls.Add(this.lblAlignRight);
            this.grpOperation.Controls.Add(this.lblAlign);
            this.grpOperation.Controls.Add(this.lblExtra);
            this.grpOperation.Controls.Add(this.lblOption);
            this.grpOperation.Controls.Add(this.lblAdd);
            this.grpOperation.Location = new System.Drawing.Point(13, 483);
            this.grpOperation.Margin = new System.Windows.Forms.Padding(4);
            this.grpOperation.Name = "grpOperation";
            this.grpOperation.Padding = new System.Windows.Forms.Padding(4);
            this.grpOperation.Size = new System.Drawing.Size(343, 116);
            this.grpOperation.TabIndex = 5;
            this.grpOperation.TabStop = false;
            this.grpOperation.Text = "";
            // 
            // picExtra
            // 
            this.picExtra.Image = ((System.Drawing.Image)(resources.GetObject("picExtra.Image")));
            this.picExtra.Location = new System.Drawing.Point(226, 66);
            this.picExtra.Margin = new System.Windows.Forms.Padding(4);
            this.picExtra.Name = "picExtra";
            this.picExtra.Size = new System.Drawing.Size(27, 25);
            this.picExtra.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picExtra.TabIndex = 15;
            this.picExtra.TabStop = false;
            this.picExtra.Visible = false;
            this.picExtra.Click += new System.EventHandler(this.Extra_Click);
            // 
            // picAlignRight
            // 
            this.picAlignRight.Image = ((System.Drawing.Image)(resources.GetObject("picAlignRight.Image")));
            this.picAlignRight.Location = new System.Drawing.Point(124, 66);
            this.picAlignRight.Margin = new System.Windows.Forms.Padding(4);
            this.picAlignRight.Name = "picAlignRight";
            this.picAlignRight.Size = new System.Drawing.Size(27, 25);
            this.picAlignRight.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picAlignRight.TabIndex = 11;
            this.picAlignRight.TabStop = false;
            this.picAlignRight.Click += new System.EventHandler(this.AlignRight_Click);
            // 
            // picAlign
            // 
            this.picAlign.Image = ((System.Drawing.Image)(resources.GetObject("picAlign.Image")));
            this.picAlign.Location = new System.Drawing.Point(16, 66);
            this.picAlign.Margin = new System.Windows.Forms.Padding(4);
            this.picAlign.Name = "picAlign";
            this.picAlign.Size = new System.Drawing.Size(27, 25);
            this.picAlign.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picAlign.TabIndex = 10;
            this.picAlign.TabStop = false;
            this.picAlign.Click += new System.EventHandler(this.Align_Click);
            // 
            // lblAlignLeft
            // 
            this.lblAlignLeft.AutoSize = true;
            this.lblAlignLeft.Location = new System.Drawing.Point(153, 32);
            this.lblAlignLeft.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblAlignLeft.Name = "lblAlignLeft";
            this.lblAlignLeft.Size = new System.Drawing.Size(37, 15);
            this.lblAlignLeft.TabIndex = 12;
            this.lblAlignLeft.Text = "";
            this.lblAlignLeft.Click += new System.EventHandler(this.AlignLeft_Click);
            // 
            // picOption
            // 
            this.picOption.Image = ((System.Drawing.Image)(resources.GetObject("picOption.Image")));
            this.picOption.Location = new System.Drawing.Point(225, 27);
            this.picOption.Margin = new System.Windows.Forms.Padding(4);
            this.picOption.Name = "picOption";
            this.picOption.Size = new System.Drawing.Size(27, 25);
            this.picOption.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picOption.TabIndex = 7;
            this.picOption.TabStop = false;
            this.picOption.Click += new System.EventHandler(this.Option_Click);
            // 
            // lblAlignRight
            // 
            this.lblAlignRight.AutoSize = true;
            this.lblAlignRight.Location = new System.Drawing.Point(153, 71);
            this.lblAlignRight.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblAlignRight.Name = "lblAlignRight";
            this.lblAlignRight.Size = new System.Drawing.Size(37, 15);
            this.lblAlignRight.TabIndex = 6;
            this.lblAlignRight.Text = "";
            this.lblAlignRight.Click += new System.EventHandler(this.AlignRight_Click);
            // 
            // lblAlign
            // 
            this.lblAlign.AutoSize = true;
            this.lblAlign.Location = new System.Drawing.Point(45, 71);
            this.lblAlign.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblAlign.Name = "lblAlign";
            this.lblAlign.Size = new System.Drawing.Size(37, 15);
            this.lblAlign.TabIndex = 5;
            this.lblAlign.Text = "";
            this.lblAlign.Click += new System.EventHandler(this.Align_Click);
            // 
            // lblExtra
            // 
            this.lblExtra.AutoSize = true;
            this.lblExtra.Location = new System.Drawing.Point(261, 71);
            this.lblExtra.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblExtra.Name = "lblExtra";
            this.lblExtra.Size = new System.Drawing.Size(37, 15);
            this.lblExtra.TabIndex = 4;
            this.lblExtra.Text = "";
            this.lblExtra.Visible = false;
            this.lblExtra.Click += new System.EventHandler(this.Extra_Click);
            // 
            // lblOption
            // 
            this.lblOption.AutoSize = true;
            this.lblOption.Location = new System.Drawing.Point(255, 32);
            this.lblOption.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblOption.Name = "lblOption";
            this.lblOption.Size = new System.Drawing.Size(37, 15);
            this.lblOption.TabIndex = 2;
            this.lblOption.Text = "";
            this.lblOption.Click += new System.EventHandler(this.Option_Click);
            // 
            // lblAdd
            // 
            this.lblAdd.AutoSize = true;
            this.lblAdd.Location = new System.Drawing.Point(43, 32);
            this.lblAdd.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblAdd.Name = "lblAdd";
            this.lblAdd.Size = new System.Drawing.Size(37, 15);
            this.lblAdd.TabIndex = 3;
            this.lblAdd.Text = "";
            this.lblAdd.Click += new System.EventHandler(this.Add_Click);
            // 
            // txtTitle
            // 
            this.txtTitle.Location = new System.Drawing.Point(12, 19);
            this.txtTitle.Margin = new System.Windows.Forms.Padding(4);
            this.txtTitle.Name = "txtTitle";
            this.txtTitle.Size = new System.Drawing.Size(317, 25);
            this.txtTitle.TabIndex = 1;
            // 
            // grpTitle
            // 
            this.grpTitle.Controls.Add(this.txtTitle);
            this.grpTitle.Location = new System.Drawing.Point(17, 15);
            this.grpTitle.Margin = new System.Windows.Forms.Padding(4);
            this.grpTitle.Name = "grpTitle";
            this.grpTitle.Padding = new System.Windows.Forms.Padding(4);
            this.grpTitle.Size = new System.Drawing.Size(339, 54);
            this.grpTitle.TabIndex = 8;
            this.grpTitle.TabStop = false;
            this.grpTitle.Text = "";
            // 
            // btnCreate
            // 
            this.btnCreate.Location = new System.Drawing.Point(1265, 578);
            this.btnCreate.Margin = new System.Windows.Forms.Padding(4);
            this.btnCreate.Name = "btnCreate";
            this.btnCreate.Size = new System.Drawing.Size(100, 29);
            this.btnCreate.TabIndex = 10;
            this.btnCreate.Text = "";
            this.btnCreate.UseVisualStyleBackColor = true;
            this.btnCreate.Click += new System.EventHandler(this.btnCreate_Click);
            // 
            // btnRebuild
            // 
            this.btnRebuild.BackColor = System.Drawing.Color.White;
            this.btnRebuild.BackgroundImage = global::WELROREN.Command.Properties.Resources.Refresh;
            this.btnRebuild.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.btnRebuild.Location = new System.Drawing.Point(895, 597);
            this.btnRebuild.Margin = new System.Windows.Forms.Padding(4);
            this.btnRebuild.Name = "btnRebuild";
            this.btnRebuild.Size = new System.Drawing.Size(40, 40);
            this.btnRebuild.TabIndex = 11;
            this.btnRebuild.UseVisualStyleBackColor = false;
            this.btnRebuild.Click += new System.EventHandler(this.btnRebuild_Click);
            // 
            // designPanel
            // 
            this.designPanel.ActiveTool = default(RenvoRa.Types.DrawToolType);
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
            this.designPanel.DesignStatus = default(RenvoRa.Types.DesignStatusType);
            this.designPanel.Font = new System.Drawing.Font("", 9F);
            this.designPanel.LastUpdatedSection = null;
            this.designPanel.Location = new System.Drawing.Point(9, 26);
            this.designPanel.Margin = new System.Windows.Forms.Padding(5);
            this.designPanel.MouseOffsetX = 0F;
            this.designPanel.MouseOffsetY = 0F;
            this.designPanel.Name = "designPanel";
            this.designPanel.Size = new System.Drawing.Size(553, 532);
            this.designPanel.TabIndex = 0;
            this.designPanel.ZoomFactor = 1F;
            // 
            // FrmProjectLineLayoutNew
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(1378, 752);
            this.Controls.Add(this.btnRebuild);
            this.Controls.Add(this.btnCreate);
            this.Controls.Add(this.grpTitle);
            this.Controls.Add(this.grpOperation);
            this.Controls.Add(this.grpProperty);
            this.Controls.Add(this.grpPreview);
            this.Controls.Add(this.grpSelectProperty);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmProjectLineLayoutNew";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FrmProjectLineLayoutNew_FormClosed);
            this.Load += new System.EventHandler(this.FrmProjectLineLayoutNew_Load);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.FrmProjectLineLayoutNew_KeyUp);
            this.grpSelectProperty.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvSelectProperty)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picAlignLeft)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picAdd)).EndInit();
            this.grpPreview.ResumeLayout(false);
            this.grpPreview.PerformLayout();
            this.grpProperty.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvProperty)).EndInit();
            this.grpOperation.ResumeLayout(false);
            this.grpOperation.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picExtra)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picAlignRight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picAlign)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picOption)).EndInit();
            this.grpTitle.ResumeLayout(false);
            this.grpTitle.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox grpSelectProperty;
        private System.Windows.Forms.DataGridView dgvSelectProperty;
        /// <summary>
        /// The order of these columns sets the cell indices that UpdateSelect and the handlers use.
        /// colSelectName sits at index 2.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn colSelectIndex;
        private System.Windows.Forms.DataGridViewTextBoxColumn colSelectText;
        private System.Windows.Forms.DataGridViewTextBoxColumn colSelectName;
        /// <summary>
        /// colSelectUseRegex and colSelectRegex are hidden, so the rows carry their values without
        /// showing them.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn colSelectUseRegex;
        private System.Windows.Forms.DataGridViewTextBoxColumn colSelectRegex;
        private System.Windows.Forms.PictureBox picAlignLeft;
        private System.Windows.Forms.PictureBox picAdd;
        private System.Windows.Forms.GroupBox grpPreview;
        private System.Windows.Forms.Label lblRightMark;
        private System.Windows.Forms.Label lblLeftMark;
        private System.Windows.Forms.GroupBox grpProperty;
        /// <summary>
        /// This grid has three columns. Index 1 is the editable value and index 2 is the hidden
        /// name that dgvProperty_CellEndEdit reads.
        /// </summary>
        private System.Windows.Forms.DataGridView dgvProperty;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPropertyText;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPropertyValue;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPropertyName;
        private System.Windows.Forms.GroupBox grpOperation;
        /// <summary>
        /// picExtra and lblExtra start hidden, so their shared click handler can only run once
        /// something makes them visible.
        /// </summary>
        private System.Windows.Forms.PictureBox picExtra;
        private System.Windows.Forms.PictureBox picAlignRight;
        private System.Windows.Forms.PictureBox picAlign;
        private System.Windows.Forms.Label lblAlignLeft;
        private System.Windows.Forms.PictureBox picOption;
        private System.Windows.Forms.Label lblAlignRight;
        private System.Windows.Forms.Label lblAlign;
        private System.Windows.Forms.Label lblExtra;
        private System.Windows.Forms.Label lblOption;
        private System.Windows.Forms.Label lblAdd;
        private System.Windows.Forms.TextBox txtTitle;
        private System.Windows.Forms.GroupBox grpTitle;
        private System.Windows.Forms.Button btnCreate;
        /// <summary>
        /// Wired to btnRebuild_Click, which rebuilds only the table section.
        /// </summary>
        private System.Windows.Forms.Button btnRebuild;
        /// <summary>
        /// Sits inside grpPreview. Every section that doInit builds is shown and edited through
        /// this panel.
        /// </summary>
        private RenvoRa.DesignPanel designPanel;
        #endregion
    }
}
