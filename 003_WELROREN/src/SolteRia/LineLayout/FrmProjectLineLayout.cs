/*
 * A Windows Forms dialog that lays out a cross-section of pipes, ducts and cable trays for the
 * open Revit document and shows them on a DesignPanel beside two grids. The constructors store the
 * Revit handles, the title and the drawing size, and subscribe to the panel's pick and
 * section-select events. LoadEquipmentList fills the equipment grid through UpdateTagList.
 * SetValueToDrawing draws sections and supports, then writes their levels into the static level
 * slots and LevelList on BaseSection, which are shared outside this form. Cancel_Click and
 * Confirm_Click set projectState and close the dialog; Confirm first sorts the drawn sections by
 * type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using JalleNia.CloudFamily.Utils;
using RenvoRa;
using WELROREN.Command;
using WELROREN.Command.FormCmd;
using WELROREN.DataModel;
using RenvoRa.Section;
using RenvoRa.Section.AIPathSection;
using Newtonsoft.Json;
using Color = System.Drawing.Color;
using Form = System.Windows.Forms.Form;

namespace SolteRia.LineLayout
{
    public partial class FrmProjectLineLayout : Form
    {
        /// <summary>
        /// Holds the project's ProjectInformation.UniqueId; LoadEquipmentList does nothing while it
        /// is still the empty string.
        /// </summary>
        private readonly string _doorUniqueId;
        private readonly Autodesk.Revit.UI.Selection.Selection _sel;
        private readonly Document _doc;
        /// <summary>
        /// Starts at -1 and changes only on closing: 0 after a confirmed cancel, 1 after
        /// Confirm_Click.
        /// </summary>
        public int projectState;
        private DrawInfoManager td_Drawing;
        /// <summary>
        /// Scale passed to every section and tag; it stays at 1 here. Levels stored in BaseSection
        /// are multiplied by it, and values read back are divided by it.
        /// </summary>
        private double TdDrawingZoom;
        /// <summary>
        /// Defaults to 1700 and is replaced by passageWidth in both constructors; each support is
        /// centred at half this width and spans the whole of it.
        /// </summary>
        private double GqDesignWidth;
        private double GqDesignHeight;
        private UIApplication m_uiApp;
        /// <summary>
        /// Of these layout values, only c (50) is read in this class: it is the support height and
        /// the half-c offset used in level and tag positions.
        /// </summary>
        private LayoutLocation m_matchingValue;

        /// <summary>
        /// When true, LoadEquipmentList builds a fresh RoomInfoSeciton instead of filling the
        /// equipment grid.
        /// </summary>
        private bool isManualNew;
        public List<FormPipe> tempPipes;
        public List<FormDuct> tempDucts;
        public List<FormCableTray> tempCableTrays;
        public RoomInfoSeciton allRoomInfo;
        /// <summary>
        /// Stays -1 unless the room-info constructor supplies a project ID.
        /// </summary>
        public int ProjectID;
        private string m_title;
        /// <summary>
        /// True only while SelectSection is changing the row selection and current cell of
        /// dgvLines.
        /// </summary>
        private bool isSelecting;
        private FrmTag DrawTag;
        public List<ElementId> lstTw;

        private IContainer components;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private DesignPanel designPanel;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.DataGridView dgvLines;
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
        private System.Windows.Forms.DataGridView dgvEquipment;
        private System.Windows.Forms.PictureBox pictureBox6;
        public System.Windows.Forms.TextBox txtTitle;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.DataGridViewTextBoxColumn column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn column2;
        private System.Windows.Forms.DataGridViewTextBoxColumn column3;
        private System.Windows.Forms.DataGridViewTextBoxColumn column4;
        private System.Windows.Forms.DataGridViewTextBoxColumn column5;
        private System.Windows.Forms.DataGridViewTextBoxColumn column6;
        private System.Windows.Forms.DataGridViewTextBoxColumn column7;
        private System.Windows.Forms.DataGridViewTextBoxColumn column8;

        //isManualNew:true手动新增，false:AI新增
        public FrmProjectLineLayout(Autodesk.Revit.UI.Selection.Selection sel, Autodesk.Revit.DB.Document doc
            , UIApplication uiApp, bool isManualNew, string title
            , double passageWidth, double frameHeight)
        {
            // Every field gets its default here first, and the constructor arguments overwrite the
            // relevant ones after InitializeComponent.
            _doorUniqueId = "";
            _sel = null;
            _doc = null;
            projectState = -1;
            td_Drawing = null;
            TdDrawingZoom = 1;
            GqDesignWidth = 1700.0;
            GqDesignHeight = 700.0;
            m_uiApp = null;
            // Only c is used in this class; the other members are held for code elsewhere.
            m_matchingValue = new LayoutLocation() {a = 50.0, b = 50.0, d = 80.0, g = 50.0, e = 150.0, h = 100.0, i = 350.0, c = 50.0, qf = 200.0, rf = 100.0, j = 150.0, k = 80.0 };
            
            this.isManualNew = false;
            tempPipes = new List<FormPipe>();
            tempDucts = new List<FormDuct>();
            tempCableTrays= new List<FormCableTray>();
            allRoomInfo = null;
            ProjectID = -1;
            m_title = "";
            isSelecting = false;
            DrawTag = null;
            components = null;

            // Must run before txtTitle and designPanel are used below, because it creates those
            // controls.
            InitializeComponent();
            
            _sel = sel;
            _doc = doc;
            m_uiApp = uiApp;
            this.isManualNew = isManualNew;
            m_title = title;
            GqDesignWidth = passageWidth;
            GqDesignHeight = frameHeight;
            this.txtTitle.Text = title;
            // doc must be non-null here: both _doorUniqueId and later Revit queries depend on it.
            _doorUniqueId = doc.ProjectInformation.UniqueId;
            // Clicks on the panel now reach OnPickEvent, and section selections reach
            // SelectSection, which mirrors them into the grids.
            designPanel.PickEvent += OnPickEvent;
            designPanel.SectionSelectEvent += SelectSection;
        }

        //from AI
        public FrmProjectLineLayout(RoomInfoSeciton m_allRoomInfo,int projectID
            , Autodesk.Revit.UI.Selection.Selection sel, Autodesk.Revit.DB.Document doc, UIApplication uiApp
            , string title
            , double passageWidth, double frameHeight)
        {
            // Takes the room info and project ID ready-made and leaves isManualNew false, so
            // LoadEquipmentList goes down the UpdateTagList path instead of creating a new
            // RoomInfoSeciton.
            _doorUniqueId = "";
            _sel = null;
            _doc = null;
            projectState = -1;
            td_Drawing = null;
            TdDrawingZoom = 1;
            GqDesignWidth = 1700.0;
            GqDesignHeight = 700.0;
            m_uiApp = null;
            m_matchingValue= new LayoutLocation() { a = 50.0, b = 50.0, d = 80.0, g = 50.0, e = 150.0, h = 100.0, i = 350.0, c = 50.0, qf = 200.0, rf = 100.0, j = 150.0, k = 80.0 };

            isManualNew = false;
            tempPipes = new List<FormPipe>();
            tempDucts = new List<FormDuct>();
            tempCableTrays = new List<FormCableTray>();
            allRoomInfo = null;
            ProjectID = -1;
            m_title = "";
            isSelecting = false;
            DrawTag = null;
            components = null;

            InitializeComponent();

            allRoomInfo = m_allRoomInfo;
            _sel = sel;
            _doc = doc;
            m_uiApp = uiApp;
            ProjectID = projectID;
            m_title = title;
            GqDesignWidth = passageWidth;
            GqDesignHeight = frameHeight;
            this.txtTitle.Text = title;
            _doorUniqueId = doc.ProjectInformation.UniqueId;
            designPanel.PickEvent += OnPickEvent;
            designPanel.SectionSelectEvent += SelectSection;
        }

        /// <summary>
        /// Mirrors a selection made on the panel into both grids. Equipment rows match on cell 4
        /// and line rows match on cell 2, by string comparison with selectId; every matching row is
        /// selected, and the last one becomes the current row.
        /// </summary>
        private void SelectSection(string selectId)
        {
            this.dgvEquipment.ClearSelection();
            bool isEquipment = false;
            for (int i = 0; i < this.dgvEquipment.Rows.Count; i++)
            {
                // Every row needs a non-null value in this cell, or ToString throws.
                if (this.dgvEquipment.Rows[i].Cells[4].Value.ToString() == selectId)
                {
                    if (!this.dgvEquipment.Rows[i].Selected)
                    {
                        this.dgvEquipment.Rows[i].Selected = true;
                        this.dgvEquipment.CurrentCell = this.dgvEquipment.Rows[i].Cells[0];
                    }
                }

            }
            
            this.dgvLines.ClearSelection();
            // isEquipment never changes from false above, so the lines grid is always searched as
            // well.
            if (!isEquipment)
            {
                for (int i1 = 0; i1 < this.dgvLines.Rows.Count; i1++)
                {
                    if (this.dgvLines.Rows[i1].Cells[2].Value.ToString() == selectId)
                    {
                        if (!this.dgvLines.Rows[i1].Selected)
                        {
                            // The flag is raised only around the programmatic selection change and
                            // cleared straight after.
                            isSelecting = true;
                            this.dgvLines.Rows[i1].Selected = true;
                            this.dgvLines.CurrentCell = this.dgvLines.Rows[i1].Cells[0];
                            isSelecting = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns 365 divided by the design width, or 1 when the width is zero or negative.
        /// Example: the default width of 1700 gives about 0.2147.
        /// </summary>
        double xs()
        {
            if (GqDesignWidth > 0)
            {
                return 365.0 / GqDesignWidth;
            }
            return 1;
        }

        /// <summary>
        /// With a manual layout the room info is simply reset with init() and the grid is left
        /// alone; otherwise the grid is filled from InitR's data.
        /// </summary>
        private void LoadEquipmentList()
        {
            if (_doorUniqueId != "")
            {
                List<EquipmentInfo> listEquipments = new List<EquipmentInfo>();
                //手动新增
                if (isManualNew)
                {
                    allRoomInfo = new RoomInfoSeciton();
                    allRoomInfo.init();
                }
                else
                {
                    UpdateTagList(listEquipments);
                }
            }

        }

        /// <summary>
        /// Draws each item by LineType and collects one support level per distinct height. The
        /// level is Y + Height/2 + c/2, plus HeatPreservation for "Tray" and "Duct". Example:
        /// Y=300, Height=100, HeatPreservation=30 gives 300 + 50 + 25 + 30 = 405. Items with any
        /// other LineType draw nothing but still add a level.
        /// </summary>
        private void SetValueToDrawing(List<EquipmentData> list)
        {
            List<double> lst = new List<double>() { };
            //先设置埋深和支架
            foreach (EquipmentData asd in list)
            {
                //绘制设备
                if (asd.LineType == "Duct")
                {
                    CreateRecDuct(asd.Xlocation, asd.Ylocation, asd.Width, asd.Height, asd.HeatPreservation, asd.ProjectGuid, asd.LineSystemName);
                }
                else if (asd.LineType == "Tray")
                {
                    CreatePipe(asd.Xlocation, asd.Ylocation, asd.Width, asd.Height, asd.HeatPreservation, asd.ProjectGuid, asd.LineSystemName);
                }
                else if (asd.LineType == "Cablebridge")
                {
                    CreateCableTray(asd.Xlocation, asd.Ylocation, asd.Width, asd.Height, asd.ProjectGuid, asd.LineSystemName);
                }
                //支架高度
                double levelValue = asd.Ylocation + asd.Height / 2 + m_matchingValue.c / 2;
                if (asd.LineType == "Tray" || asd.LineType == "Duct")
                {
                    levelValue = asd.Ylocation + asd.Height / 2 + m_matchingValue.c / 2 + asd.HeatPreservation;
                }
                // Duplicates are detected by exact double equality, so levels that differ only by
                // rounding each get their own support.
                if (!lst.Where(o => o == levelValue).Any())
                {
                    lst.Add(levelValue);
                }
            }
            //设置支架埋深
            lst = lst.OrderBy(o => o).ToList();
            SupportSection ss = null;
            foreach (double item in lst)
            {
                // A level of exactly 0 gets no support, but it still goes into LevelList below.
                if (item != 0)
                {
                    // The slots are static and are not cleared here, so slots already filled by an
                    // earlier run are skipped. Each support is placed at the slot value divided by
                    // the zoom, which is the raw level again.
                    if (BaseSection.FirstLevel == 0)
                    {
                        BaseSection.FirstLevel = item * TdDrawingZoom;
                        ss = CreateSupport(BaseSection.FirstLevel / TdDrawingZoom, m_matchingValue.c);

                    }
                    else if (BaseSection.SecondLevel == 0)
                    {
                        BaseSection.SecondLevel = item * TdDrawingZoom;
                        ss = CreateSupport(BaseSection.SecondLevel / TdDrawingZoom, m_matchingValue.c);
                    }
                    else if (BaseSection.ThirdLevel == 0)
                    {
                        BaseSection.ThirdLevel = item * TdDrawingZoom;
                        ss = CreateSupport(BaseSection.ThirdLevel / TdDrawingZoom, m_matchingValue.c);
                    }
                    else if (BaseSection.FourthLevel == 0)
                    {
                        BaseSection.FourthLevel = item * TdDrawingZoom;
                        ss = CreateSupport(BaseSection.FourthLevel / TdDrawingZoom, m_matchingValue.c);
                    }
                    else
                    {
                        // Once all four slots are taken, any further support is drawn at half
                        // height (c/2) and takes no slot.
                        ss = CreateSupport(item, m_matchingValue.c / 2);
                    }
                }
            }

            // Only the last support created gets the height tag; with ascending levels, that is
            // the highest one.
            if (ss != null)
            {
                CreateTag(ss);
            }


            // LevelList is rebuilt from scratch on each call, with every distinct level (zeros
            // included) scaled by the zoom.
            BaseSection.LevelList.Clear();
            foreach (double item in lst)
            {
                BaseSection.LevelList.Add(item * TdDrawingZoom);
            }
        }

        /// <summary>
        /// Builds the size text for an item. Examples: Duct 400, 200, 30 gives "400X200-30"; Tray
        /// with Height 100 and heat 30 gives "D100-30"; Cablebridge gives "400X200". Any other
        /// LineType gives "".
        /// </summary>
        private string GetStandard(EquipmentData data)
        {
            string standard = "";
            if (data.LineType == "Duct")
            {
                standard = "" + data.Width + "X" + data.Height + "-" + data.HeatPreservation; ;
            }
            else if (data.LineType == "Tray")
            {
                standard = "D" + data.Height + "-" + data.HeatPreservation; ;
            }
            else if (data.LineType == "Cablebridge")
            {
                standard = "" + data.Width + "X" + data.Height;
            }
            return standard;

        }

        /// <summary>
        /// Adds one row per pipe, duct and cable tray from InitR's data to the caller's list, then
        /// binds that list to the equipment grid. Pipes with diameter 0 are skipped. A pipe adds
        /// "-heat" only when the heat preservation is non-zero, while a duct always adds it, so a
        /// duct with none reads "400X200-0".
        /// </summary>
        private void UpdateTagList(List<EquipmentInfo> list, bool isCreateSection = true)
        {
            RoomInfoSeciton _allRoomInfo = InitR(isCreateSection);
            foreach (FormPipe asd in _allRoomInfo.lstPipe)
            {
                if (asd.nPipeDimmer == 0)
                {
                    continue;
                }
                list.Add(new EquipmentInfo
                {
                    PipeType = "Tray",
                    PipeSystem = asd.strPipeSystemType,
                    Standard = asd.nHeatPreservation == 0 ?
                    "D" + asd.nPipeDimmer : "D" + asd.nPipeDimmer + "-" + asd.nHeatPreservation,
                    PipeMaterial = asd.strPipeType,
                    PipeGuid = asd.strGuid
                });
            }
            foreach (FormDuct asd in _allRoomInfo.lstDuct)
            {
                list.Add(new EquipmentInfo
                {
                    PipeType = "Duct",
                    PipeSystem = asd.strDuctSystemType,
                    Standard = "" + asd.nDuctDimmerOrWidth + "X" + asd.nDuctHeight + "-" + asd.nHeatPreservation,
                    PipeMaterial = asd.strDuctType,
                    PipeGuid = asd.strGuid
                });
            }
            foreach (FormCableTray asd in _allRoomInfo.lstCableTray)
            {
                list.Add(new EquipmentInfo
                {
                    PipeType = "Cablebridge",
                    PipeSystem = asd.strCableTraySystemType,
                    Standard = "" + asd.nCableTrayWidth + "X" + asd.nCableTrayHeight,
                    PipeMaterial = "",
                    PipeGuid = asd.strGuid
                });
            }
            // Binds the list object itself, so rows added to it afterwards do not show up in the
            // grid by themselves.
            this.dgvEquipment.DataSource = list;
            
        }

        /// <summary>
        /// "Tray" items are drawn as PipeSection. Coordinates are narrowed to float, and the
        /// project guid becomes the section Id.
        /// </summary>
        private PipeSection CreatePipe(double x, double y, double width, double height, double heatPre, string projGuid, string systemName = "")
        {
            PipeSection pipeSection = new PipeSection(new PointF((float)x, (float)y), (float)width, (float)height, heatPre, TdDrawingZoom, Color.Black);
            pipeSection.SystemName = systemName;
            pipeSection.Id = projGuid;
            designPanel.InsertSection(pipeSection);
            return pipeSection;
        }

        private RecDuctSection CreateRecDuct(double x, double y, double width, double height, double heatPre, string projGuid, string systemName = "")
        {
            RecDuctSection recductSection = new RecDuctSection(new PointF((float)x, (float)y), (float)width, (float)height, (float)heatPre, TdDrawingZoom, Color.Black);
            recductSection.SystemName = systemName;
            recductSection.Id = projGuid;
            designPanel.InsertSection(recductSection);
            return recductSection;
        }

        private CableTraySection CreateCableTray(double x, double y, double width, double height, string projGuid, string systemName = "")
        {
            CableTraySection cableTraySection = new CableTraySection(new PointF((float)x, (float)y), (float)width, (float)height, TdDrawingZoom, Color.Black);
            cableTraySection.SystemName = systemName;
            cableTraySection.Id = projGuid;
            designPanel.InsertSection(cableTraySection);
            return cableTraySection;
        }

        /// <summary>
        /// Places the support centred on the design width at height y, then adds a dimension tag
        /// that runs from y + c/2 to y - c/2. That tag always spans c, whatever height is passed
        /// in.
        /// </summary>
        private SupportSection CreateSupport(double y, double height)
        {
            SupportSection ss = new SupportSection(new PointF((float)GqDesignWidth / 2, (float)y), GqDesignWidth, (float)height, TdDrawingZoom, Color.Black);
            designPanel.InsertSection(ss);
            //绘制文字
            SetTag((float)GqDesignWidth / 2, (float)y + m_matchingValue.c / 2, (float)GqDesignWidth / 2, (float)y - m_matchingValue.c / 2, "Support");
            return ss;
        }

        /// <summary>
        /// Tags the support with its clear height. The usable height runs from the current
        /// elevation to the level above, or to 3/0.3048 feet (3 m) when there is none, lowered to
        /// any structural framing offset found between them. That gap goes through
        /// NumbericTools.feetTomm and is rounded; the top of the support is then subtracted from
        /// it. Example: a gap of 3000 and a support at Y=405 (top 430) give the label "H=2570".
        /// </summary>
        private void CreateTag(SupportSection ss)
        {
            double xl = ss.Location.X / TdDrawingZoom;
            double yl = ss.Location.Y / TdDrawingZoom + (double)m_matchingValue.c / 2;
            //绘图框高度
            double basedata = designPanel.Height / TdDrawingZoom;
            //获取标高

            double nowelevation = RevitToolsHelp.GetCurrentdElevation(_doc);
            Level upLevel = RevitToolsHelp.GetUpLevelByElevation(_doc, nowelevation);
            double ElevationTo = upLevel != null ? upLevel.Elevation : 3 / 0.3048;
            FilteredElementCollector fec = new FilteredElementCollector(_doc);
            List<Element> elements = fec.OfCategory(BuiltInCategory.OST_StructuralFraming).ToElements().ToList();
            
            //读取主标高
            foreach (Element ad in elements)
            {
                if (ad is FamilyInstance)
                {
                    // Assumes every framing instance has this offset parameter; a missing
                    // parameter gives null, and AsDouble then throws.
                    double head = ad.get_Parameter(BuiltInParameter.INSTANCE_FREE_HOST_OFFSET_PARAM).AsDouble();
                    // Strict bounds: framing exactly at the current elevation or at the upper
                    // level is ignored.
                    if (head < ElevationTo && head > nowelevation)
                    {
                        ElevationTo = head;
                    }
                }
            }

            // Convert.ToInt32 rounds halves to the nearest even number, so 2570.5 becomes 2570.
            double H = Convert.ToInt32(NumbericTools.feetTomm(Math.Abs(ElevationTo - nowelevation)));
            int relLevel = Convert.ToInt32(H - (double)yl);
            // The arrow starts one unit above the support top and ends 10 units above the panel's
            // bottom edge (in unzoomed units). The last numeric argument is relLevel * zoom / 4,
            // computed the same way as in the SetTag overloads.
            TagSection ttS = new TagSection(
                
                new PointF((float)xl, (float)yl + 1),
                new PointF((float)xl, (float)basedata - 10), TdDrawingZoom, "H=" + relLevel.ToString(), Convert.ToInt32((relLevel) * TdDrawingZoom / 4), Color.Black);
            designPanel.InsertSection(ttS);
        }

        private TagSection SetTag(double x, double y, double xx, double yy)
        {
            // The label is the straight-line distance, rounded to an integer. Example: (0,0) to
            // (30,40) gives "50".
            double ab = Convert.ToInt32(Math.Sqrt(Math.Pow(Math.Abs(x - xx), 2) + Math.Pow(Math.Abs(y - yy), 2)));
            TagSection ttS = new TagSection(
                new PointF((float)x, (float)y),
                new PointF((float)xx, (float)yy), TdDrawingZoom, ab.ToString(), Convert.ToInt32((ab) * TdDrawingZoom / 4), Color.Black);
            designPanel.InsertSection(ttS);
            return ttS;
        }

        /// <summary>
        /// Like the overload above, but also passes systemName to the tag; CreateSupport uses this
        /// with "Support".
        /// </summary>
        private TagSection SetTag(double x, double y, double xx, double yy, string systemName)
        {
            double ab = Convert.ToInt32(Math.Sqrt(Math.Pow(Math.Abs(x - xx), 2) + Math.Pow(Math.Abs(y - yy), 2)));
            TagSection ttS = new TagSection(
                new PointF((float)x, (float)y),
                new PointF((float)xx, (float)yy), TdDrawingZoom, ab.ToString(), Convert.ToInt32((ab) * TdDrawingZoom / 4), Color.Black, systemName);
            designPanel.InsertSection(ttS);
            return ttS;
        }

        /// <summary>
        /// Uses the given value as the label instead of measuring the distance between the points.
        /// </summary>
        private TagSection SetTag(double x, double y, double xx, double yy, double value)
        {
            TagSection ttS = new TagSection(
                new PointF((float)x, (float)y),
                new PointF((float)xx, (float)yy), TdDrawingZoom, value.ToString(), Convert.ToInt32((value) * TdDrawingZoom / 4), Color.Black);
            designPanel.InsertSection(ttS);
            return ttS;
        }

        private void Cancel_Click(object sender, EventArgs e)
        {
            // projectState becomes 0 only when the prompt is answered with OK.
            if (MessageBox.Show("确定要取消绘制结果？", "", System.Windows.Forms.MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == (DialogResult.OK))
            {
                projectState = 0;
                // DialogResult is set before Close, so a caller waiting on ShowDialog sees Cancel.
                DialogResult = DialogResult.Cancel;
                Close();
            }

        }

        /// <summary>
        /// Marks the result OK before sorting the panel's sections into ducts, pipes and cable
        /// trays. Supports and tags match none of the checks and are left out. Each list then goes
        /// to its own RefreshTempLinkData method.
        /// </summary>
        private void Confirm_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            projectState = 1;
            List<RecDuctSection> listrecDuct = new List<RecDuctSection>();
            List<PipeSection> listPipe = new List<PipeSection>();
            List<CableTraySection> listCableTray = new List<CableTraySection>();
            foreach (BaseSection ttd in designPanel._DrawInfoOperator.AllSections)
            {
                // The type checks run in this order and stop at the first match, so a section is
                // never placed in two lists.
                if (ttd is RecDuctSection)
                {
                    listrecDuct.Add((RecDuctSection)ttd);
                }
                else if (ttd is PipeSection)
                {
                    listPipe.Add((PipeSection)ttd);
                }
                else if (ttd is CableTraySection)
                {
                    listCableTray.Add((CableTraySection)ttd);
                }
            }
            RefreshTempLinkDataDuct(listrecDuct);
            RefreshTempLinkData(listPipe);
            RefreshTempLinkDataCab(listCableTray);
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
