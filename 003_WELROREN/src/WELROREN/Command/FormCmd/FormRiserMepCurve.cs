// The riser drawing tool window (LogicCreateVerMepCurve shows it modeless and reads it before every
// riser); the first commit calls it but ships no file, so it is written from that caller: kind,
// shape, type, system, size (mm), the two end offsets (mm), the optional level and the sideways
// offset, read through GetFormType, and status (0 finish, 1 undo the last riser, 2 restart, 3 go on).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using JalleNia.CloudFamily.Utils;
using UIApplication = Autodesk.Revit.UI.UIApplication;
using Form = System.Windows.Forms.Form;

namespace WELROREN.Command.FormCmd
{
    /// <summary>
    /// One reading of the riser window. Sizes stay in millimetres; offsets are in feet.
    /// </summary>
    public class formType
    {
        public string strSelecttype;
        public string strCurveOrRect;
        public string strType;
        public string strSystemType;
        public double dimmer;
        public double height;
        public double level1Offset;
        public double level2Offsset;
        public bool IsSelectLevel;
        public string level1;
        public int offType;
        public double offsetWidth;
        public double offsetHeight;
        public double angle;
    }

    public class FormRiserMepCurve : Form
    {
        public int status;
        private Document doc;
        private TableLayoutPanel table;
        private ComboBox comboKind;
        private ComboBox comboShape;
        private ComboBox comboType;
        private ComboBox comboSystem;
        private NumericUpDown numDimmer;
        private NumericUpDown numHeight;
        private NumericUpDown numLevel1Offset;
        private NumericUpDown numLevel2Offset;
        private CheckBox checkLevel;
        private ComboBox comboLevel;
        private ComboBox comboOffType;
        private NumericUpDown numOffsetWidth;
        private NumericUpDown numOffsetHeight;
        private NumericUpDown numAngle;

        public FormRiserMepCurve(UIApplication uiApp)
        {
            doc = uiApp.ActiveUIDocument.Document;
            Text = "立管";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            table = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Dock = DockStyle.Fill };
            comboKind = AddCombo("类别", new[] { "风管", "管道", "桥架", "线管" });
            comboShape = AddCombo("形状", new[] { "圆形", "矩形" });
            comboType = AddCombo("类型", new string[0]);
            comboSystem = AddCombo("系统", new string[0]);
            comboSystem.DropDownStyle = ComboBoxStyle.DropDown;
            numDimmer = AddNumber("宽/直径(mm)", 100, 0);
            numHeight = AddNumber("高(mm)", 100, 0);
            numLevel1Offset = AddNumber("底偏移(mm)", 0, -100000);
            numLevel2Offset = AddNumber("顶偏移(mm)", 3000, -100000);
            checkLevel = new CheckBox { Text = "指定标高", AutoSize = true };
            comboLevel = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            comboLevel.Items.AddRange(Names(typeof(Level)));
            table.Controls.Add(checkLevel);
            table.Controls.Add(comboLevel);
            comboOffType = AddCombo("偏移方式", new[] { "0", "1", "2" });
            numOffsetWidth = AddNumber("X偏移(mm)", 0, -100000);
            numOffsetHeight = AddNumber("Y偏移(mm)", 0, -100000);
            numAngle = AddNumber("角度(°)", 0, -90);
            numAngle.Maximum = 90;
            Button undo = new Button { Text = "撤销" };
            Button restart = new Button { Text = "重来" };
            undo.Click += (s, e) => status = 1;
            restart.Click += (s, e) => status = 2;
            table.Controls.Add(undo);
            table.Controls.Add(restart);
            Controls.Add(table);
            comboKind.SelectedIndexChanged += comboKind_SelectedIndexChanged;
            comboKind.SelectedIndex = 0;
            comboShape.SelectedIndex = 1;
            comboOffType.SelectedIndex = 0;
            if (comboLevel.Items.Count > 0)
            {
                comboLevel.SelectedIndex = 0;
            }
        }

        private ComboBox AddCombo(string label, string[] items)
        {
            ComboBox combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            combo.Items.AddRange(items);
            table.Controls.Add(new Label { Text = label, AutoSize = true });
            table.Controls.Add(combo);
            return combo;
        }

        private NumericUpDown AddNumber(string label, decimal value, decimal minimum)
        {
            NumericUpDown number = new NumericUpDown { Minimum = minimum, Maximum = 100000, Value = value };
            table.Controls.Add(new Label { Text = label, AutoSize = true });
            table.Controls.Add(number);
            return number;
        }

        private object[] Names(Type elementClass)
        {
            return RevitToolsHelp.GetElementNameByClass(elementClass, doc).Distinct().ToArray<object>();
        }

        /// <summary>
        /// Fills the type and system lists for the chosen kind: ducts choose their system by its
        /// name in the type list, pipes a pipe type and a piping system, cable trays a tray type and
        /// a free service text, conduits a conduit type.
        /// </summary>
        private void comboKind_SelectedIndexChanged(object sender, EventArgs e)
        {
            Type[] types = { typeof(MechanicalSystemType), typeof(PipeType), typeof(CableTrayType), typeof(ConduitType) };
            comboType.Items.Clear();
            comboType.Items.AddRange(Names(types[comboKind.SelectedIndex]));
            comboSystem.Items.Clear();
            if (comboKind.SelectedIndex == 1)
            {
                comboSystem.Items.AddRange(Names(typeof(PipingSystemType)));
            }
            comboType.SelectedIndex = comboType.Items.Count > 0 ? 0 : -1;
            comboSystem.SelectedIndex = comboSystem.Items.Count > 0 ? 0 : -1;
        }

        public formType GetFormType()
        {
            // LogicCreateVerMepCurve sizes a rectangular duct with dimmer as its height and height as its width.
            bool rectDuct = comboKind.SelectedIndex == 0 && comboShape.SelectedIndex == 1;
            return new formType
            {
                strSelecttype = comboKind.Text,
                strCurveOrRect = comboShape.Text,
                strType = comboType.Text,
                strSystemType = comboSystem.Text,
                dimmer = (double)(rectDuct ? numHeight : numDimmer).Value,
                height = (double)(rectDuct ? numDimmer : numHeight).Value,
                level1Offset = (double)numLevel1Offset.Value / 304.8,
                level2Offsset = (double)numLevel2Offset.Value / 304.8,
                IsSelectLevel = checkLevel.Checked,
                level1 = comboLevel.Text,
                offType = comboOffType.SelectedIndex,
                offsetWidth = (double)numOffsetWidth.Value / 304.8,
                offsetHeight = (double)numOffsetHeight.Value / 304.8,
                angle = (double)numAngle.Value
            };
        }
    }
}
