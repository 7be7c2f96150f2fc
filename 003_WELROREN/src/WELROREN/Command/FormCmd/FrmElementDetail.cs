// Written from its caller (FrmProjectLineLayout.BtnAddElement_Click); the first commit names the form
// but has it nowhere. Choose pipe, duct or cable tray, its system (and pipe material) from the model's
// types, and type its sizes: textBox1 diameter or width, textBox2 height, textBox3 insulation.
using System;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using JalleNia.CloudFamily.Utils;
using Form = System.Windows.Forms.Form;
using Point = System.Drawing.Point;

namespace WELROREN.Command.FormCmd
{
    /// <summary>
    /// Modal dialog whose controls are public: the caller reads the radio buttons, combos and text
    /// boxes directly once ShowDialog returns OK.
    /// </summary>
    public class FrmElementDetail : Form
    {
        public RadioButton radioButton1;
        public RadioButton radioButton2;
        public RadioButton radioButton3;
        public ComboBox cboPipeSystem;
        public ComboBox cboPipeMaterial;
        public ComboBox cboDuctSystem;
        public ComboBox cboCTSystem;
        public TextBox textBox1;
        public TextBox textBox2;
        public TextBox textBox3;
        private Button btnOk;

        /// <summary>
        /// Id of the new element, made once per dialog.
        /// </summary>
        public string strGuid = Guid.NewGuid().ToString();

        /// <summary>
        /// InitializeComponent must run first, because Fill adds items to combos that it creates.
        /// </summary>
        public FrmElementDetail(Document doc)
        {
            InitializeComponent();
            Fill(cboPipeSystem, doc, typeof(PipingSystemType));
            // The material combo lists PipeType names, so a material choice here is a pipe type
            // name.
            Fill(cboPipeMaterial, doc, typeof(PipeType));
            Fill(cboDuctSystem, doc, typeof(MechanicalSystemType));
            Fill(cboCTSystem, doc, typeof(CableTrayType));
        }

        /// <summary>
        /// Adds names in the order the helper returns them, keeping any repeats. It selects the
        /// first name when there is one; an empty list leaves no selection and empty Text.
        /// </summary>
        private static void Fill(ComboBox box, Document doc, Type type)
        {
            foreach (string name in RevitToolsHelp.GetElementNameByClass(type, doc))
            {
                box.Items.Add(name);
            }
            if (box.Items.Count > 0)
            {
                box.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// btnOk carries DialogResult OK and is the AcceptButton, so Enter or a click closes the
        /// dialog with OK. The sizes come back as unconverted text.
        /// </summary>
        private void InitializeComponent()
        {
            radioButton1 = new RadioButton { Text = "管道", Checked = true, Location = new Point(12, 12), AutoSize = true };
            radioButton2 = new RadioButton { Text = "风管", Location = new Point(92, 12), AutoSize = true };
            radioButton3 = new RadioButton { Text = "桥架", Location = new Point(172, 12), AutoSize = true };
            cboPipeSystem = new ComboBox { Location = new Point(12, 40), Width = 240, DropDownStyle = ComboBoxStyle.DropDownList };
            cboPipeMaterial = new ComboBox { Location = new Point(12, 68), Width = 240, DropDownStyle = ComboBoxStyle.DropDownList };
            cboDuctSystem = new ComboBox { Location = new Point(12, 96), Width = 240, DropDownStyle = ComboBoxStyle.DropDownList };
            cboCTSystem = new ComboBox { Location = new Point(12, 124), Width = 240, DropDownStyle = ComboBoxStyle.DropDownList };
            textBox1 = new TextBox { Location = new Point(12, 152), Width = 72 };
            textBox2 = new TextBox { Location = new Point(96, 152), Width = 72 };
            textBox3 = new TextBox { Location = new Point(180, 152), Width = 72 };
            btnOk = new Button { Text = "确定", Location = new Point(180, 184), DialogResult = DialogResult.OK };
            Controls.AddRange(new System.Windows.Forms.Control[] { radioButton1, radioButton2, radioButton3, cboPipeSystem, cboPipeMaterial, cboDuctSystem, cboCTSystem, textBox1, textBox2, textBox3, btnOk });
            AcceptButton = btnOk;
            ClientSize = new System.Drawing.Size(264, 220);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            Text = "添加图元";
        }
    }
}
