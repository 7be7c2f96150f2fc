// The form's own InitializeComponent, missing from the first commit (its FrmProjectLineLayout.designer.cs
// belongs to another form). Written from what the form's code reads and wires: the design panel, the
// property grid (dgvLines: 名称/值/code), the equipment grid (dgvEquipment: five EquipmentInfo
// columns, guid last), the title box and the buttons whose handlers the pieces hold.
using System.Drawing;
using System.Windows.Forms;
using RenvoRa;

namespace SolteRia.LineLayout
{
    public partial class FrmProjectLineLayout
    {
        /// <summary>
        /// Builds the form's controls in code: a design panel, a title box, an equipment grid bound
        /// by property name to five columns, a three-column property grid, and eight buttons placed
        /// by InitButton. Handlers for the grids and the form are wired here, with layout suspended
        /// until every control is added.
        /// </summary>
        private Button btnZoomIn;
        private Button btnZoomOut;
        private Button btnPick;
        private Button btnAddElement;
        private Button btnDeleteSelected;
        private Button btnClearEquipment;

        private void InitializeComponent()
        {
            this.designPanel = new DesignPanel();
            this.dgvLines = new DataGridView();
            this.dgvEquipment = new DataGridView();
            this.column1 = new DataGridViewTextBoxColumn();
            this.column2 = new DataGridViewTextBoxColumn();
            this.column3 = new DataGridViewTextBoxColumn();
            this.column4 = new DataGridViewTextBoxColumn();
            this.column5 = new DataGridViewTextBoxColumn();
            this.column6 = new DataGridViewTextBoxColumn();
            this.column7 = new DataGridViewTextBoxColumn();
            this.column8 = new DataGridViewTextBoxColumn();
            this.txtTitle = new TextBox();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.btnZoomIn = new Button();
            this.btnZoomOut = new Button();
            this.btnPick = new Button();
            this.btnAddElement = new Button();
            this.btnDeleteSelected = new Button();
            this.btnClearEquipment = new Button();
            this.SuspendLayout();

            this.designPanel.Location = new Point(12, 40);
            this.designPanel.Size = new Size(700, 420);
            this.designPanel.Name = "designPanel";

            this.txtTitle.Location = new Point(12, 10);
            this.txtTitle.Size = new Size(300, 21);
            this.txtTitle.Name = "txtTitle";

            this.column1.DataPropertyName = "PipeType";
            this.column2.DataPropertyName = "PipeSystem";
            this.column3.DataPropertyName = "Standard";
            this.column4.DataPropertyName = "PipeMaterial";
            this.column5.DataPropertyName = "PipeGuid";
            this.dgvEquipment.AutoGenerateColumns = false;
            this.dgvEquipment.AllowUserToAddRows = false;
            this.dgvEquipment.Columns.AddRange(new DataGridViewColumn[] { this.column1, this.column2, this.column3, this.column4, this.column5 });
            this.dgvEquipment.Location = new Point(12, 470);
            this.dgvEquipment.Size = new Size(700, 150);
            this.dgvEquipment.Name = "dgvEquipment";
            this.dgvEquipment.CellDoubleClick += new DataGridViewCellEventHandler(this.DgvEquipment_CellDoubleClick);
            this.dgvEquipment.SelectionChanged += new System.EventHandler(this.DgvEquipment_SelectionChanged);

            this.column6.Name = "名称";
            this.column6.DataPropertyName = "PropertyName";
            this.column7.Name = "值";
            this.column7.DataPropertyName = "PropertyValue";
            this.column8.DataPropertyName = "codeValue";
            this.dgvLines.AutoGenerateColumns = false;
            this.dgvLines.AllowUserToAddRows = false;
            this.dgvLines.Columns.AddRange(new DataGridViewColumn[] { this.column6, this.column7, this.column8 });
            this.dgvLines.Location = new Point(720, 40);
            this.dgvLines.Size = new Size(260, 420);
            this.dgvLines.Name = "dgvLines";
            this.dgvLines.CellEndEdit += new DataGridViewCellEventHandler(this.DgvSection_CellEndEdit);
            this.dgvLines.SelectionChanged += new System.EventHandler(this.DgvSection_SelectionChanged);

            InitButton(this.btnZoomIn, "放大", 320, this.BtnZoomIn_Click);
            InitButton(this.btnZoomOut, "缩小", 400, this.BtnZoomOut_Click);
            InitButton(this.btnPick, "标注", 480, this.pickButton_Click);
            InitButton(this.btnAddElement, "添加", 720, this.BtnAddElement_Click);
            InitButton(this.btnDeleteSelected, "删除", 800, this.BtnDeleteSelected_Click);
            InitButton(this.btnClearEquipment, "清空", 880, this.BtnClearEquipment_Click);
            InitButton(this.btnOk, "确定", 720, this.Confirm_Click);
            InitButton(this.btnCancel, "取消", 800, this.Cancel_Click);
            this.btnOk.Top = this.btnCancel.Top = 590;

            this.ClientSize = new Size(992, 630);
            this.Controls.AddRange(new Control[] { this.designPanel, this.txtTitle, this.dgvEquipment, this.dgvLines,
                this.btnZoomIn, this.btnZoomOut, this.btnPick, this.btnAddElement, this.btnDeleteSelected, this.btnClearEquipment, this.btnOk, this.btnCancel });
            this.KeyPreview = true;
            this.Name = "FrmProjectLineLayout";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "管线截面";
            this.Load += new System.EventHandler(this.FrmProjectLineLayout_Load);
            this.KeyDown += new KeyEventHandler(this.FrmProjectLineLayout_KeyDown);
            this.FormClosed += new FormClosedEventHandler(this.FrmProjectLineLayout_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private static void InitButton(Button button, string text, int left, System.EventHandler click)
        {
            button.Text = text;
            // The name comes from the left offset, so a left of 720 gives "btn720".
            button.Name = "btn" + left;
            // Every button starts at top 8; btnOk and btnCancel are moved to 590 afterwards.
            button.Location = new Point(left, 8);
            button.Size = new Size(72, 26);
            button.Click += click;
        }
    }
}
