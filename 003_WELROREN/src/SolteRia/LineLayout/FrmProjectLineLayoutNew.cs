/*
 * Shows an editable cross-section of the pipes, ducts and cable trays in a passage inside a Revit
 * add-in, and writes the edited positions back into the room data. The constructor stores the
 * Revit document, the selection and the room model, and subscribes to the drawing panel's pick and
 * section-select events. The init methods fill the equipment grid and draw each line and the
 * support levels under it, all scaled by showScale. Selecting a section in the panel highlights
 * the matching rows in both grids. On OK, every drawn section is gathered by type and converted
 * back to model units, which refreshes tempPipes and moves the matching pipe in allRoomInfo;
 * projectState becomes 1 on OK and 0 on a cancel the user confirms.
 */
using RenvoRa;
using RenvoRa.Section;
using RenvoRa.Section.AIPathSection;
using WELROREN.DataModel;
using JalleNia.CloudFamily.Utils;
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Structure;
using WELROREN.Command.FormCmd;

namespace SolteRia.LineLayout
{
    /// <summary>
    /// 综合管线评审界面
    /// </summary>
	public partial class FrmProjectLineLayoutNew : System.Windows.Forms.Form
    {
        #region "变量"
        /// <summary>
        /// Holds the project information UniqueId of the Revit document, set in the constructor;
        /// InitBaseInfo does nothing while it is empty.
        /// </summary>
        string uniqueId = "";
        /// <summary>
        /// 选择
        /// </summary>
        Selection sel = null;
        /// <summary>
        /// The Revit document that SupportStandDim queries for levels and structural framing.
        /// </summary>
        Document doc = null;
        /// <summary>
        /// 项目状态
        /// </summary>
        public int projectState = -1;
        DrawInfoManager drawMana = null;
        /// <summary>
        /// 显示比例
        /// </summary>
        double showScale = 1;
        /// <summary>
        /// 通道宽度
        /// </summary>
        double passageWidth = 1700;
        /// <summary>
        /// 楼层框高度
        /// </summary>
        double frameHeight = 700;
        UIApplication uiApp = null;
        /// <summary>
        /// Offsets used by the drawing code; c is the support thickness (50) and half of it (25) is
        /// added above a line when its support level is computed; a is replaced by the frame height
        /// in the constructor.
        /// </summary>
        LayoutLocation _layoutLoaction = new LayoutLocation
        {
            a = 200,
            b = 50,
            d = 80,
            g = 50,
            e = 150,
            h = 100,
            i = 350,
            c = 50,
            qf = 200,
            rf = 100,
            j = 150,
            k = 80
        };

        /// <summary>
        /// When true, InitBaseInfo replaces allRoomInfo with a freshly initialised instance and
        /// leaves the equipment grid unfilled.
        /// </summary>
        bool isNewRoomInfo = false;
        /// <summary>
        /// Rebuilt by AddOrEditPipe on OK with one FormPipe per drawn pipe, carrying its size,
        /// system and model-unit position.
        /// </summary>
        public List<FormPipe> tempPipes = new List<FormPipe>();
        public List<FormDuct> tempDucts = new List<FormDuct>();
        public List<FormCableTray> tempCableTrays = new List<FormCableTray>();
        /// <summary>
        /// 界面所有模型数据
        /// </summary>
        public RoomInfoSeciton allRoomInfo = null;
        /// <summary>
        /// 项目id
        /// </summary>
        public int ProjectID = -1;
        /// <summary>
        /// 标题
        /// </summary>
        string title = "";
        /// <summary>
        /// Raised only while DesignPanel_SectionSelectEvent selects a dataGridView1 row, so
        /// anything that reads it during that selection change sees true.
        /// </summary>
        bool isRefreshMode = false;
        FrmTag frmTag = null;
        public List<ElementId> lstTw;
        #endregion

        #region "控件"
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private RenvoRa.DesignPanel designPanel;
        private System.Windows.Forms.GroupBox groupBox3;
        /// <summary>
        /// Searched on column 2 by DesignPanel_SectionSelectEvent.
        /// </summary>
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.PictureBox pictureBox3;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.PictureBox pictureBox4;
        private System.Windows.Forms.PictureBox pictureBox5;
        /// <summary>
        /// Bound to the EquipmentInfo list built in GetBaseLineInfo and searched on column 4 when a
        /// section is selected in the panel.
        /// </summary>
        private System.Windows.Forms.DataGridView dgv_CostSearch;
        private System.Windows.Forms.PictureBox pictureBox6;
        public System.Windows.Forms.TextBox txtTitle;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column4;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column5;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column6;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column7;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column8;
        private System.Windows.Forms.Button button2;
        #endregion

        /// <summary>
        /// title is shown in txtTitle; passageWidth and frameHeight size the drawing, and
        /// frameHeight also sets the a offset.
        /// </summary>
        public FrmProjectLineLayoutNew(RoomInfoSeciton m_allRoomInfo, int projectID, Selection sel, Document doc, UIApplication uiApp, string title, double passageWidth, double frameHeight)
        {
            InitializeComponent();

            allRoomInfo = m_allRoomInfo;
            this.sel = sel;
            this.doc = doc;
            this.uiApp = uiApp;
            this.ProjectID = projectID;
            this.title = title;
            this.passageWidth = passageWidth;
            this.frameHeight = frameHeight;

            txtTitle.Text = title;

            // A document with no project information UniqueId would leave uniqueId empty and turn
            // InitBaseInfo into a no-op.
            uniqueId = doc.ProjectInformation.UniqueId;

            designPanel.PickEvent += DesignPanel_PickEvent;
            designPanel.SectionSelectEvent += DesignPanel_SectionSelectEvent;

            // The cast truncates: a frame height of 700.6 gives a = 700.
            _layoutLoaction.a = (int)frameHeight;

        }

        /// <summary>
        /// Highlights every grid row whose key cell text equals the selected section's string,
        /// first in dgv_CostSearch (column 4) and then in dataGridView1 (column 2); if several rows
        /// match, all are selected and the current cell ends on the last one.
        /// </summary>
        private void DesignPanel_SectionSelectEvent(string str)
        {
            // Clearing first means only the rows matching this selection stay highlighted.
            dgv_CostSearch.ClearSelection();
            bool isfind = false;
            for (int i = 0; i < dgv_CostSearch.Rows.Count; i++)
            {
                if (dgv_CostSearch.Rows[i].Cells[4].Value.ToString() == str)
                {
                    if (!dgv_CostSearch.Rows[i].Selected)
                    {
                        dgv_CostSearch.Rows[i].Selected = true;
                        dgv_CostSearch.CurrentCell = dgv_CostSearch.Rows[i].Cells[0];


                    }
                }
            }
            dataGridView1.ClearSelection();
            if (!isfind)
            {
                for (int i = 0; i < dataGridView1.Rows.Count; i++)
                {
                    if (dataGridView1.Rows[i].Cells[2].Value.ToString() == str)
                    {
                        if (!dataGridView1.Rows[i].Selected)
                        {
                            isRefreshMode = true;
                            dataGridView1.Rows[i].Selected = true;
                            dataGridView1.CurrentCell = dataGridView1.Rows[i].Cells[0];
                            isRefreshMode = false;

                        }
                    }
                }
            }
        }

        #region "初始化数据"
        /// <summary>
        /// Maps the passage width onto 365 panel units: a width of 1700 gives 365 / 1700 ≈ 0.2147;
        /// a zero or negative width falls back to 1 to avoid dividing by zero.
        /// </summary>
        double GetScale()
        {
            if (passageWidth > 0)
            {
                return 365 / passageWidth;
            }
            else
            {
                return 1;
            }
        }
        /// <summary>
        /// Fills the equipment grid for the current document, or starts from an empty room model
        /// when isNewRoomInfo is set.
        /// </summary>
        void InitBaseInfo()
        {
            if (uniqueId != "")
            {
                List<EquipmentInfo> lstEquipment = new List<EquipmentInfo>();
                if (isNewRoomInfo)
                {
                    allRoomInfo = new RoomInfoSeciton();
                    allRoomInfo.init();
                }
                else
                {
                    GetBaseLineInfo(lstEquipment);
                }
            }
        }
        /// <summary>
        /// Draws one section per equipment row, chosen by LineType; rows with any other type draw
        /// nothing but still add a support level.
        /// </summary>
        void InitEquipmentData(List<EquipmentData> equipmentList)
        {
            List<double> litsLevel = new List<double>();
            foreach (EquipmentData pd in equipmentList)
            {
                if (pd.LineType == "PIPE")
                {
                    RenvoRa.Section.AIPathSection.PipeSection pSender = CreatePipe(pd.Xlocation, pd.Ylocation, pd.Width, pd.Height, pd.HeatPreservation, pd.ProjectGuid, pd.LineSystemName);

                }
                else if (pd.LineType == "DUCT")
                {
                    RenvoRa.Section.AIPathSection.RecDuctSection rSender = CreateDuct(pd.Xlocation, pd.Ylocation, pd.Width, pd.Height, pd.HeatPreservation, pd.ProjectGuid, pd.LineSystemName);

                }
                else if(pd.LineType== "CABLETRAY")
                {

                    RenvoRa.Section.AIPathSection.CableTraySection cSender = CreateCableTray(pd.Xlocation, pd.Ylocation, pd.Width, pd.Height, pd.ProjectGuid, pd.LineSystemName);


                }
                // The level is the line's centre plus half its height plus half the support
                // thickness; e.g. Ylocation 300 and Height 100 give 300 + 50 + 25 = 375.
                double krzzgao = pd.Ylocation + pd.Height / 2 + _layoutLoaction.c / 2;
                if (pd.LineType == "DUCT" || pd.LineType == "PIPE")
                {
                    // Pipes and ducts also add their insulation, so the same pipe with 20 of
                    // insulation gives 395.
                    krzzgao = pd.Ylocation + pd.Height / 2 + _layoutLoaction.c / 2 + pd.HeatPreservation;
                }
                // Only exact duplicates are merged, so two lines that sit at the same level share
                // one support.
                if (litsLevel.Where(d => d == krzzgao).Any() != true)
                {
                    litsLevel.Add(krzzgao);
                }
            }

            //更新楼层高度。
            litsLevel = litsLevel.OrderBy(d => d).ToList();
            // Ends up holding the support drawn for the highest level, because the levels are
            // sorted ascending.
            SupportSection llll = null;
            foreach (double level in litsLevel)
            {
                // A level of 0 is skipped, since 0 also marks an unused level slot below.
                if (level == 0)
                {

                    continue;
                }
                // The BaseSection level fields are accessed through the type, so they are shared
                // beyond this form; the first four distinct nonzero levels fill whichever slots
                // are still 0, in ascending order.
                if (BaseSection.FirstLevel == 0)
                {

                    // The slot stores the level in panel units, and dividing by showScale hands
                    // the model-unit level back to the support drawing.
                    BaseSection.FirstLevel = level * showScale;
                    llll = IDrawSupportTrunk(BaseSection.FirstLevel / showScale, _layoutLoaction.c);
                }
                else if (BaseSection.SecondLevel == 0)
                {

                    BaseSection.SecondLevel = level * showScale;
                    llll = IDrawSupportTrunk(BaseSection.SecondLevel / showScale, _layoutLoaction.c);
                }
                else if (BaseSection.ThirdLevel == 0)
                {

                    BaseSection.ThirdLevel = level * showScale;
                    llll = IDrawSupportTrunk(BaseSection.ThirdLevel / showScale, _layoutLoaction.c);
                }
                else if (BaseSection.FourthLevel == 0)
                {

                    BaseSection.FourthLevel = level * showScale;
                    llll = IDrawSupportTrunk(BaseSection.FourthLevel / showScale, _layoutLoaction.c);
                }
                else
                {
                    // Once all four slots are filled, any further level gets a support half as
                    // thick, drawn directly at the model-unit level.
                    llll = IDrawSupportTrunk(level, _layoutLoaction.c / 2);
                }

            }

            // Nothing is dimensioned when every level was 0 or the list was empty.
            if (llll != null)
            {
                SupportStandDim(llll);
            }
        }

        /// <summary>
        /// Builds the size label: a duct 400 by 200 with 30 insulation gives "W400xH200(30", a pipe
        /// of height 100 gives "D100(30", a cable tray gives "W400xH200", and any other type gives
        /// an empty string.
        /// </summary>
        string GetStandard(EquipmentData line)
        {
            string result = "";
            if (line.LineType == "DUCT")
            {
                result = "W" + line.Width + "x" + "H" + line.Height + "(" + line.HeatPreservation;
            }
            else if (line.LineType == "PIPE")
            {
                result = "D" + line.Height + "(" + line.HeatPreservation;
            }
            else if (line.LineType == "CABLETRAY")
            {
                result = "W" + line.Width + "x" + "H" + line.Height;
            }

            return result;
        }

        /// <summary>
        /// Turns the room model returned by GetBaseLinePlanInfo into EquipmentInfo rows in the
        /// caller's list and binds that same list to dgv_CostSearch; isOnlySelf is passed straight
        /// through.
        /// </summary>
        void GetBaseLineInfo(List<EquipmentInfo> list, bool isOnlySelf = true)
        {
            RoomInfoSeciton lst = GetBaseLinePlanInfo(isOnlySelf);


            foreach (FormPipe p in lst.lstPipe)
            {
                // Pipes with a zero diameter get no grid row.
                if (p.nPipeDimmer == 0)
                {
                    continue;
                }
                list.Add(new EquipmentInfo()
                {
                    PipeType = "PIPE",
                    PipeSystem = p.strPipeSystemType,
                    Standard = p.nHeatPreservation == 0 ? "D" + p.nPipeDimmer : "D" + p.nPipeDimmer + "(" + p.nHeatPreservation,
                    PipeMaterial = p.strPipeType,
                    PipeGuid = p.strGuid
                });



            }
            foreach (FormDuct p in lst.lstDuct)
            {
                list.Add(new EquipmentInfo()
                {
                    PipeType = "DUCT",
                    PipeSystem = p.strDuctSystemType,
                    Standard = "W" + p.nDuctDimmerOrWidth + "x" + "H" + p.nDuctHeight + "(" + p.nHeatPreservation,
                    PipeMaterial = p.strDuctType,
                    PipeGuid = p.strGuid
                }

                   );
            }
            foreach (FormCableTray p in lst.lstCableTray)
            {
                list.Add(new EquipmentInfo()
                {
                    PipeType = "CABLETRAY",
                    PipeSystem = p.strCableTraySystemType,
                    Standard = "W" + p.nCableTrayWidth + "x" + "H" + p.nCableTrayHeight,
                    PipeMaterial = "",
                    PipeGuid = p.strGuid
                }

                   );
            }
            dgv_CostSearch.DataSource = list;
        }
        #endregion

        #region "显示单个模型"
        /// <summary>
        /// x and y give the section's location, x1 and y1 its two sizes, o the insulation and p the
        /// id; SystemName and Id are set before InsertSection, so the panel receives a complete
        /// section.
        /// </summary>
        RenvoRa.Section.AIPathSection.PipeSection CreatePipe(double x, double y, double x1, double y1, double o, string p, string name = "")
        {
            RenvoRa.Section.AIPathSection.PipeSection sender =
               new RenvoRa.Section.AIPathSection.PipeSection(new PointF(
                    (float)x, (float)y),
                   (float)x1
                  , (float)y1, o,
                   showScale, System.Drawing.Color.Black);
            sender.SystemName = name;
            sender.Id = p;
            designPanel.InsertSection(sender);
            return sender;
        }
        /// <summary>
        /// Same pattern as CreatePipe, except the insulation is passed as a float.
        /// </summary>
        RecDuctSection CreateDuct(double x, double y, double x1, double y1, double o, string p, string name = "")
        {
            RenvoRa.Section.AIPathSection.RecDuctSection sender =
                new RenvoRa.Section.AIPathSection.RecDuctSection(
                    new PointF((float)x, (float)y),
                    (float)x1
                    , (float)y1,
                    (float)o,
                     showScale, System.Drawing.Color.Black);
            sender.SystemName = name;
            sender.Id = p;
            designPanel.InsertSection(sender);
            return sender;
        }


        /// <summary>
        /// Cable trays take no insulation value.
        /// </summary>
        CableTraySection CreateCableTray(double x, double y, double x1, double y1, string p, string name = "")
        {
            RenvoRa.Section.AIPathSection.CableTraySection sender =
                new RenvoRa.Section.AIPathSection.CableTraySection(
                    new PointF((float)x, (float)y),
                    (float)x1,
                    (float)y1,
                     showScale, System.Drawing.Color.Black);
            sender.SystemName = name;
            sender.Id = p;
            designPanel.InsertSection(sender);
            return sender;
        }

        /// <summary>
        /// Draws a support spanning the whole passage width, centred at half the width and at the
        /// given level, then a vertical dimension one support thickness tall (from level + 25 to
        /// level − 25, labelled 50) titled "双通道层高".
        /// </summary>
        SupportSection IDrawSupportTrunk(double level1, double width)
        {
            RenvoRa.Section.AIPathSection.SupportSection sender0 =
                      new RenvoRa.Section.AIPathSection.SupportSection(new PointF((float)passageWidth / 2.0f, (float)level1), passageWidth, width, showScale, System.Drawing.Color.Black);

            designPanel.InsertSection(sender0);
            // The dimension always spans c, even when the support itself was drawn with c / 2.
            DrawButtStandDim((float)passageWidth / 2.0f, (float)level1 + _layoutLoaction.c / 2, (float)passageWidth / 2.0f, (float)level1 - _layoutLoaction.c / 2, "双通道层高");
            return sender0;
        }
        /// <summary>
        /// Adds a vertical "管线层高" tag running from just above the given support down to near the
        /// bottom of the panel.
        /// </summary>
        void SupportStandDim(RenvoRa.Section.AIPathSection.SupportSection sender)
        {
            // The support's panel position is converted back to model units; ny1 is the support's
            // top face, half a thickness above its centre.
            double nx1 = sender.Location.X / showScale;
            double ny1 = sender.Location.Y / showScale + _layoutLoaction.c / 2;
            double ny2 = designPanel.Height / showScale;
            double currElevation = RevitToolsHelp.GetCurrentdElevation(doc);
            Level uplevel = RevitToolsHelp.GetUpLevelByElevation(doc, currElevation);
            // Without a level above, the ceiling defaults to 3000 mm expressed in Revit's internal
            // feet (3000 / 304.8 ≈ 9.84).
            double maxElevation = uplevel != null ? uplevel.Elevation : 3000 / 304.8;
            FilteredElementCollector fec = new FilteredElementCollector(doc);
            List<Autodesk.Revit.DB.Element> floors = fec.OfCategory(BuiltInCategory.OST_StructuralFraming).ToElements().ToList();
            foreach (var item in floors)
            {
                if (item is FamilyInstance)
                {
                    double st_elevation = item.get_Parameter(BuiltInParameter.FAMILY_LEVEL_OFFSET_PARAM).AsDouble();
                    // Keeps the lowest structural framing level offset lying strictly between the
                    // current elevation and the ceiling found so far.
                    if (st_elevation < maxElevation && st_elevation > currElevation)
                    {
                        maxElevation = st_elevation;
                    }

                }
            }


            double ny3 = Convert.ToInt32(frameHeight);

            // The labelled height is the frame height minus the support top; e.g. 700 − (395 + 25)
            // = 280 gives "管线层高280" and a size argument of 280 × showScale / 4 = 70.
            int height = Convert.ToInt32(ny3 - ny1);

            // The end points are pulled in by 1 and 10 so the tag does not touch the support or
            // the panel edge.
            RenvoRa.Section.AIPathSection.TagSection sec1 = new RenvoRa.Section.AIPathSection.TagSection(new PointF((float)nx1, (float)ny1 + 1), new PointF((float)nx1, (float)ny2 - 10), showScale, "管线层高" + height.ToString(), Convert.ToInt32(height * showScale / 4.0f), System.Drawing.Color.Black);
            designPanel.InsertSection(sec1);


            return;
        }
        /// <summary>
        /// Labels a segment with its own length: from (0,0) to (300,400) the text is "500" and the
        /// size argument is 500 × showScale / 4 = 125; Convert.ToInt32 rounds halves to the nearest
        /// even number.
        /// </summary>
        TagSection DrawTextLine(double x1, double x2, double x3, double x4)
        {
            double l = Convert.ToInt32(System.Math.Sqrt(System.Math.Pow(System.Math.Abs(x1 - x3), 2) + Math.Pow(System.Math.Abs(x2 - x4), 2)));
            RenvoRa.Section.AIPathSection.TagSection sender =
                new RenvoRa.Section.AIPathSection.TagSection(new PointF((float)x1, (float)x2), new PointF((float)x3, (float)x4), showScale, l.ToString(), Convert.ToInt32(l * showScale / 4.0f), System.Drawing.Color.Black);
            designPanel.InsertSection(sender);
            return sender;
        }
        /// <summary>
        /// Same as DrawTextLine, but it also passes the caption na to the tag.
        /// </summary>
        TagSection DrawButtStandDim(double x1, double x2, double x3, double x4, string na)
        {
            double l = Convert.ToInt32(System.Math.Sqrt(System.Math.Pow(System.Math.Abs(x1 - x3), 2) + Math.Pow(System.Math.Abs(x2 - x4), 2)));
            RenvoRa.Section.AIPathSection.TagSection sender =
                new RenvoRa.Section.AIPathSection.TagSection(new PointF((float)x1, (float)x2), new PointF((float)x3, (float)x4), showScale, l.ToString(), Convert.ToInt32(l * showScale / 4.0f), System.Drawing.Color.Black, na);
            designPanel.InsertSection(sender);
            return sender;
        }
        /// <summary>
        /// Uses the caller's value l as the label instead of measuring the segment, so a fractional
        /// l is shown with its decimals.
        /// </summary>
        TagSection DrawMTextLine(double x1, double x2, double x3, double x4, double l)
        {
            RenvoRa.Section.AIPathSection.TagSection sender =
                   new RenvoRa.Section.AIPathSection.TagSection(new PointF((float)x1, (float)x2), new PointF((float)x3, (float)x4), showScale, l.ToString(), Convert.ToInt32(l * showScale / 4.0f), System.Drawing.Color.Black);
            designPanel.InsertSection(sender);
            return sender;
        }


        #endregion


        #region "事件"

        /// <summary>
        /// projectState becomes 0, and Close is called, only when the user answers Cancel in the
        /// message box; any other answer leaves projectState unchanged.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            if (System.Windows.Forms.MessageBox.Show("综合管线提示", "", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.Cancel)
            {
                projectState = 0;
                Close();
            }

        }

        /// <summary>
        /// Marks the project as accepted and collects every drawn line section by type; supports,
        /// tags and other sections fall through all three tests and are ignored.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            projectState = 1;
            List<RenvoRa.Section.AIPathSection.RecDuctSection> lstDuct = new List<RecDuctSection>();
            List<RenvoRa.Section.AIPathSection.PipeSection> lstPipe = new List<PipeSection>();
            List<RenvoRa.Section.AIPathSection.CableTraySection> lstCableTray = new List<CableTraySection>();

            foreach (var item in designPanel._DrawInfoOperator.AllSections)
            {

                // RecDuctSection is tested before PipeSection, so a section that matched both
                // would be treated as a duct.
                if (item is RenvoRa.Section.AIPathSection.RecDuctSection)
                {

                    lstDuct.Add((RenvoRa.Section.AIPathSection.RecDuctSection)item);
                }
                else if (item is RenvoRa.Section.AIPathSection.PipeSection)
                {

                    lstPipe.Add((RenvoRa.Section.AIPathSection.PipeSection)item);
                }
                else if (item is RenvoRa.Section.AIPathSection.CableTraySection)
                {
                    lstCableTray.Add((RenvoRa.Section.AIPathSection.CableTraySection)item);
                }
            }
            // Ducts, pipes and cable trays are each written back by their own method before the
            // form closes.
            AddOrEditDuct(lstDuct);
            AddOrEditPipe(lstPipe);
            AddOrEditCableTray(lstCableTray);
            DialogResult = DialogResult.OK;
            this.Close();

        }
        /// <summary>
        /// Converts each drawn pipe back to model units by dividing by showScale, records it in
        /// tempPipes and moves the pipe in allRoomInfo whose guid matches its Id.
        /// </summary>
        void AddOrEditPipe(List<RenvoRa.Section.AIPathSection.PipeSection> listControl)
        {
            // tempPipes is cleared first so it only holds the result of this OK.
            tempPipes.Clear();
            foreach (RenvoRa.Section.AIPathSection.PipeSection item in listControl)
            {
                EquipmentData sender = new EquipmentData()
                {
                    ProjectGuid = item.Id,
                    LineType = "PIPE",
                    Height = Convert.ToInt32(item.HDiameter / showScale),
                    Width = Convert.ToInt32(item.WDiameter / showScale),
                    HAlign = Convert.ToBoolean(item.IsHAlign),
                    Xlocation = Convert.ToBoolean(item.IsHAlign) ?
                    Convert.ToInt32(item.Location.X / showScale)
                    : Convert.ToInt32(passageWidth - item.Location.X / showScale),
                    Ylocation = Convert.ToInt32(item.Location.Y / showScale),
                    LineSystemName = item.SystemName,
                    projectID = 1,
                    HeatPreservation = Convert.ToInt32(item.HeatPreservation / showScale),
                    SectionLevel = item.GetLevel()
                };


                FormPipe dbGoods = new FormPipe();
                // The section's width is stored as the pipe diameter; the pipe type text is always
                // "采暖供回水".
                dbGoods.nPipeDimmer = sender.Width;
                dbGoods.strPipeSystemType = sender.LineSystemName;
                dbGoods.strPipeType = "采暖供回水";
                dbGoods.nPipeLeft = sender.Xlocation;
                dbGoods.nPipeTop = sender.Ylocation;
                tempPipes.Add(dbGoods);
                // A section whose Id matches no pipe in allRoomInfo only appears in tempPipes.
                foreach (FormPipe item1 in allRoomInfo.lstPipe)
                {
                    // The pipe in allRoomInfo whose guid equals the section's Id is moved, so
                    // pipes with the same size and system each keep their own position.
                    if (item1.strGuid == sender.ProjectGuid)
                    {
                        item1.nPipeLeft = sender.Xlocation;
                        item1.nPipeTop = sender.Ylocation;
                        // Only the first pipe with a matching guid is moved.
                        break;
                    }
                }
            }

        }
        #endregion

    }
}
