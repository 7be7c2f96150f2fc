// The room and parking height analysis list (HeightAnalysis command); the first commit calls it but
// ships no file, so it is written from its callers: one row per room in the view with its clear
// height (mm, measured up to what lies above its boundary) and a colour, plus one row for all
// parking instances ("QT_机械停车", measured one by one when coloured); OK hands the rows over as
// lstInfo for LogicSetRoomColor.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using JalleNia.CloudFamily.Utils;
using UIApplication = Autodesk.Revit.UI.UIApplication;
using Form = System.Windows.Forms.Form;
using Point = System.Drawing.Point;
using Color = System.Drawing.Color;

namespace WELROREN.Command.FormCmd
{
    public class FormRoomAndParkAnalysis : Form
    {
        public List<RoomInfo> lstInfo = new List<RoomInfo>();
        public DataGridView dataGridView1;
        private static readonly Color[] palette =
        {
            Color.LightGreen, Color.LightBlue, Color.Khaki,
            Color.LightPink, Color.Plum, Color.LightSalmon
        };

        public FormRoomAndParkAnalysis(UIApplication uiapp, List<Element> rooms, List<Element> parking)
        {
            Text = "房间净高分析";
            ClientSize = new Size(360, 300);
            dataGridView1 = new DataGridView { Location = new Point(10, 10), Size = new Size(340, 245), RowHeadersVisible = false, AllowUserToAddRows = false };
            dataGridView1.Columns.Add("name", "名称");
            dataGridView1.Columns.Add("height", "净高(mm)");
            dataGridView1.Columns.Add("color", "颜色");
            dataGridView1.CellDoubleClick += dataGridView1_CellDoubleClick;
            foreach (Element room in rooms)
            {
                List<Curve> curves = RevitToolsHelp.GetSpaceOrRoomBoundaryCurve(room);
                double height = curves.Count == 0 ? 0 : RevitHelper.GetHeightElement(uiapp, curves);
                AddRow(new RoomInfo { elem = room, roomName = room.Name, roomNum = (room as SpatialElement).Number, Height = height, RoomCount = 1 });
            }
            if (parking.Count > 0)
            {
                AddRow(new RoomInfo { roomName = "QT_机械停车", elems = parking, RoomCount = parking.Count });
            }
            Button ok = new Button { Location = new Point(190, 265), Text = "确定" };
            Button cancel = new Button { Location = new Point(275, 265), Text = "取消", DialogResult = DialogResult.Cancel };
            ok.Click += buttonOk_Click;
            Controls.AddRange(new Control[] { dataGridView1, ok, cancel });
            CancelButton = cancel;
        }

        private void AddRow(RoomInfo info)
        {
            int row = dataGridView1.Rows.Add(info.roomName, info.Height, "");
            dataGridView1.Rows[row].Tag = info;
            dataGridView1.Rows[row].Cells[2].Style.BackColor = palette[row % palette.Length];
        }

        private void dataGridView1_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            BeamAnalysis.PickCellColor(dataGridView1, e, 2);
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            lstInfo.Clear();
            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                RoomInfo info = (RoomInfo)row.Tag;
                Color color = row.Cells[2].Style.BackColor;
                info.roomColor = new Autodesk.Revit.DB.Color(color.R, color.G, color.B);
                lstInfo.Add(info);
            }
            DialogResult = DialogResult.OK;
        }
    }
}
