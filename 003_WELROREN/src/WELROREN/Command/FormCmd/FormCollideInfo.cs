/*
 * Builds a report of hard clashes (physical intersections) between Revit elements and shows it in
 * a tree view. It can highlight a chosen clash in the model and export all clashes to a Word
 * document. The categories in lstOut1 decide which visible elements in the active view are
 * checked. Each of them is tested against every element in the whole document that intersects it.
 * Hits are kept only when their category is in lstOut2. ShowTree fills both the tree and the
 * elementVLs dictionary. Node selection and export then read that state, so the tree must be
 * built, on Load or Update, before either one is useful.
 */
using Autodesk.Revit.UI;
using WELROREN.Utils;
using WELROREN.Utils.ProgressBar;
using JalleNia.CloudFamily.Utils;
using OutWordS;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace WELROREN.Command.FormCmd
{
    /// <summary>
    /// 硬碰撞信息窗体
    /// </summary>
    public class FormCollideInfo : System.Windows.Forms.Form
    {
        /// <summary>
        /// Cached from the command data in the constructor and used later to reach the active
        /// document and to drive view changes when showing elements.
        /// </summary>
        UIApplication uiapp;
        Autodesk.Revit.DB.Document doc;
        [DllImport("user32.dll", EntryPoint = "SendMessageA")]
        public static extern int SendMessage(IntPtr hwnd, int wMsg, IntPtr wParam, IntPtr lParam);
        [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);
        /// <summary>
        /// 选择参与碰撞的单位
        /// </summary>
        public List<Autodesk.Revit.DB.ElementId> lstOut = new List<Autodesk.Revit.DB.ElementId>();
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="commandData"></param>
        /// <param name="lstOut11"></param>
        /// <param name="lstOut22"></param>
        public FormCollideInfo(ExternalCommandData commandData, List<string> lstOut11, List<string> lstOut22)
        {
            // Controls must exist before the constructor touches anCoLL below.
            InitializeComponent();
            uiapp = commandData.Application;
            m_commandData = commandData;
            doc = uiapp.ActiveUIDocument.Document;
            // The first list names the categories whose elements become clash sources. The second
            // names the categories accepted as clash partners. Both are matched against the exact
            // Chinese labels tested in IsElementSelected and GetSelectElement.
            this.lstOut1 = lstOut11;
            this.lstOut2 = lstOut22;
            // The tree is emptied here and again on Load, so nodes are only ever built by
            // ShowTree.
            anCoLL.Nodes.Clear();
            selection = uiapp.ActiveUIDocument.Selection;
        }
        /// <summary>
        /// Source-category labels; each one that yields elements becomes a second-level node under
        /// the root.
        /// </summary>
        List<string> lstOut1;
        /// <summary>
        /// Partner-category labels read by IsElementSelected; an empty list means no intersecting
        /// element is ever listed.
        /// </summary>
        List<string> lstOut2;
        Autodesk.Revit.UI.Selection.Selection selection;
        ExternalCommandData m_commandData;
        /// <summary>
        /// 过滤硬碰撞内容
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        private bool IsElementSelected(Autodesk.Revit.DB.Element a)
        {
            // Returns true as soon as any label in lstOut2 maps to the element's category; unknown
            // labels match nothing, and duplicate labels only repeat the same test.
            foreach (var cate in lstOut2)
            {
                if (cate.Equals("墙"))
                {
                    if (a.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_Walls)
                    {
                        return true;
                    }
                }
                if (cate.Equals("楼板"))
                {
                    if (a.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_Floors)
                    {
                        return true;
                    }
                }
                if (cate.Equals("结构柱"))
                {
                    if (a.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_StructuralColumns)
                    {
                        return true;
                    }
                }
                // This label accepts both structural and architectural columns, whereas the
                // separate structural-column label accepts only the structural category.
                if (cate.Equals("柱"))
                {
                    if (a.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_StructuralColumns || a.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_Columns)
                    {
                        return true;
                    }
                }
                if (cate.Equals("电力桥架"))
                {
                    if (a.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_CableTray)
                    {
                        return true;
                    }
                }
                if (cate.Equals("给排水管道"))
                {
                    if (a.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_PipeCurves)
                    {
                        return true;
                    }
                }
                // This label and the cable-tray label above both test the cable tray category, so
                // either one admits cable trays.
                if (cate.Equals("电气"))
                {
                    if (a.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_CableTray)
                    {
                        return true;
                    }
                }
                // As written, this label tests the mechanical equipment category, not pipe curves.
                if (cate.Equals("管道"))
                {
                    if (a.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_MechanicalEquipment)
                    {
                        return true;
                    }
                }
                if (cate.Equals("结构框架"))
                {
                    if (a.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_StructuralFraming)
                    {
                        return true;
                    }
                }
            }
            // Reached when no label in lstOut2 matched, including when lstOut2 is empty.
            return false;
        }

        /// <summary>
        /// 获取选择的单位
        /// </summary>
        /// <param name="lstOutInfo"></param>
        /// <returns></returns>
        public List<List<Autodesk.Revit.DB.Element>> GetSelectElement(List<string> lstOutInfo)
        {
            // The result holds one inner list per recognised label, in label order; unrecognised
            // labels add nothing, so the outer count can be smaller than the input count.
            List<List<Autodesk.Revit.DB.Element>> lst = new List<List<Autodesk.Revit.DB.Element>>();
            // Each collector is limited to elements visible in the active view, so what counts as
            // a clash source depends on which view is open when the tree is built.
            foreach (var cate in lstOutInfo)
            {
                if (cate.Equals("墙"))
                {
                    Autodesk.Revit.DB.FilteredElementCollector filter = new Autodesk.Revit.DB.FilteredElementCollector(doc, doc.ActiveView.Id);
                    List<Autodesk.Revit.DB.Element> lst0 = filter.OfCategory(Autodesk.Revit.DB.BuiltInCategory.OST_Walls).ToElements().ToList();
                    lst.Add(lst0);
                }
                if (cate.Equals("楼板"))
                {
                    Autodesk.Revit.DB.FilteredElementCollector filter = new Autodesk.Revit.DB.FilteredElementCollector(doc, doc.ActiveView.Id);
                    List<Autodesk.Revit.DB.Element> lst1 = filter.OfCategory(Autodesk.Revit.DB.BuiltInCategory.OST_Floors).ToElements().ToList();
                    lst.Add(lst1);
                }
                if (cate.Equals("结构柱"))
                {
                    Autodesk.Revit.DB.FilteredElementCollector filter = new Autodesk.Revit.DB.FilteredElementCollector(doc, doc.ActiveView.Id);
                    List<Autodesk.Revit.DB.Element> lst2 = filter.OfCategory(Autodesk.Revit.DB.BuiltInCategory.OST_StructuralColumns).ToElements().ToList();
                    lst.Add(lst2);
                }
                // Two collectors are needed because one OfCategory filter takes only a single
                // category; their results are merged into one list.
                if (cate.Equals("柱"))
                {
                    Autodesk.Revit.DB.FilteredElementCollector filter = new Autodesk.Revit.DB.FilteredElementCollector(doc, doc.ActiveView.Id);
                    List<Autodesk.Revit.DB.Element> lst3 = filter.OfCategory(Autodesk.Revit.DB.BuiltInCategory.OST_StructuralColumns).ToElements().ToList();
                    Autodesk.Revit.DB.FilteredElementCollector filter1 = new Autodesk.Revit.DB.FilteredElementCollector(doc, doc.ActiveView.Id);
                    List<Autodesk.Revit.DB.Element> lst4 = filter1.OfCategory(Autodesk.Revit.DB.BuiltInCategory.OST_Columns).ToElements().ToList();
                    // An element in both categories would appear twice, but the two built-in
                    // categories are distinct, so each element comes from only one query.
                    lst3.AddRange(lst4);
                    lst.Add(lst3);
                }
                if (cate.Equals("电力桥架"))
                {
                    Autodesk.Revit.DB.FilteredElementCollector filter = new Autodesk.Revit.DB.FilteredElementCollector(doc, doc.ActiveView.Id);
                    List<Autodesk.Revit.DB.Element> lst5 = filter.OfCategory(Autodesk.Revit.DB.BuiltInCategory.OST_CableTray).ToElements().ToList();
                    lst.Add(lst5);
                }
                if (cate.Equals("给排水管道"))
                {
                    Autodesk.Revit.DB.FilteredElementCollector filter = new Autodesk.Revit.DB.FilteredElementCollector(doc, doc.ActiveView.Id);
                    List<Autodesk.Revit.DB.Element> lst6 = filter.OfCategory(Autodesk.Revit.DB.BuiltInCategory.OST_PipeCurves).ToElements().ToList();
                    lst.Add(lst6);
                }
                if (cate.Equals("电气"))
                {
                    Autodesk.Revit.DB.FilteredElementCollector filter = new Autodesk.Revit.DB.FilteredElementCollector(doc, doc.ActiveView.Id);
                    List<Autodesk.Revit.DB.Element> lst7 = filter.OfCategory(Autodesk.Revit.DB.BuiltInCategory.OST_CableTray).ToElements().ToList();
                    lst.Add(lst7);
                }
                if (cate.Equals("管道"))
                {
                    Autodesk.Revit.DB.FilteredElementCollector filter = new Autodesk.Revit.DB.FilteredElementCollector(doc, doc.ActiveView.Id);
                    List<Autodesk.Revit.DB.Element> lst8 = filter.OfCategory(Autodesk.Revit.DB.BuiltInCategory.OST_MechanicalEquipment).ToElements().ToList();
                    lst.Add(lst8);
                }
                if (cate.Equals("结构框架"))
                {
                    Autodesk.Revit.DB.FilteredElementCollector filter = new Autodesk.Revit.DB.FilteredElementCollector( doc,doc.ActiveView.Id);
                    List<Autodesk.Revit.DB.Element> lst9 = filter.OfCategory(Autodesk.Revit.DB.BuiltInCategory.OST_StructuralFraming).ToElements().ToList();
                    lst.Add(lst9);
                }
            }
            // An empty input list returns an empty outer list.
            return lst;
        }
        private void FormCollideInfo_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            // Character 27 is Escape; KeyPreview is on, so the form sees it even when the tree has
            // focus.
            if (e.KeyChar == (char)27)
            {
                Close();
            }     
        }
        private void FormCollideInfo_Load(object sender, EventArgs e)
        {
            // Clearing first keeps a second Load or refresh from stacking duplicate root nodes.
            anCoLL.Nodes.Clear();
            ShowTree();
        }
        /// <summary>
        /// 显示
        /// </summary>
        private void ShowTree()
        {
            // The dictionary is rebuilt in step with the tree, so export always reflects the last
            // refresh.
            elementVLs.Clear();
            // Single root node; category nodes hang under it and clash-source nodes under them.
            TreeNode _node = anCoLL.Nodes.Add("硬碰撞信息");
            foreach (var cate in lstOut1)
            {
                
                TreeNode _node1 = new TreeNode(cate);
                // Called with one label, so the result is either empty (label not recognised) or a
                // single list of that category's visible elements.
                var lstX0 = GetSelectElement(new List<string>(new string[] { _node1.Text }));
                // Skipped categories get no node, so the tree shows only labels that produced
                // elements.
                if(lstX0.Count==0)
                {
                    continue;
                }
                // A recognised category with no visible elements is also left out of the tree.
                if (lstX0.Count == 1 && lstX0[0].Count == 0)
                {
                    continue;
                }
                _node.Nodes.Add(_node1);
                // This guard always passes here, because the empty case was skipped just above.
                if (lstX0.First().Count > 0)
                {
                    _node1.Nodes.Clear();
                }
                foreach (var itemX in lstX0.First())
                {
                    // This collector runs over the whole document, not just the active view, so
                    // partners may be elements hidden from the current view.
                    Autodesk.Revit.DB.FilteredElementCollector eleCollector = new Autodesk.Revit.DB.FilteredElementCollector(uiapp.ActiveUIDocument.Document);
                    // The second argument false keeps elements that intersect itemX rather than
                    // inverting the filter.
                    Autodesk.Revit.DB.ElementIntersectsElementFilter intersectsFilter = new Autodesk.Revit.DB.ElementIntersectsElementFilter(itemX, false);
                    eleCollector.WherePasses(intersectsFilter);
                    List<Autodesk.Revit.DB.ElementId> outlst = new List<Autodesk.Revit.DB.ElementId>();
                    outlst.Add(itemX.Id);
                    // Removes the source element itself so it is not reported as clashing with
                    // itself.
                    eleCollector.Excluding(outlst);
                    List<Autodesk.Revit.DB.Element> lstX4 = eleCollector.ToList();
                    // Elements that intersect nothing get no node and no dictionary entry.
                    if (lstX4.Count == 0)
                    {
                        continue;
                    }
                    // Node text ends with the numeric id; anCoLL_AfterSelect later recovers ids by
                    // keeping only the digits of this text.
                    string str = "类别：" + itemX.Category.Name + "   类型：" + GetEleName(itemX) + "  Id：" + itemX.Id.IntegerValue;
                    TreeNode tn = new TreeNode(str);
                    _node1.Nodes.Add(tn);
                    List<Autodesk.Revit.DB.Element> lstIsPUglList = new List<Autodesk.Revit.DB.Element>();
                    foreach (var item in lstX4)
                    {
                        // The candidate is an intersecting element of any category; only those
                        // whose category is in lstOut2 become child nodes and clash partners.
                        if (IsElementSelected(item))
                        {
                            string str1 = "         类别：" + item.Category.Name + "   类型：" + GetEleName(item) + "  Id：" + item.Id.IntegerValue;
                            tn.Nodes.Add(str1);
                            lstIsPUglList.Add(item);
                        }
                    }
                    // A source whose intersecting elements were all filtered out still gets a node
                    // and an entry with an empty list, so it is still exported. An element is
                    // added only once here, because each pass reads a single category.
                    elementVLs.Add(itemX, lstIsPUglList);
                }
            }
            // Expanding the tree shows every clash without user clicks.
            _node.ExpandAll();
        }
        /// <summary>
        /// 获取碰撞内容
        /// </summary>
        private Dictionary<Autodesk.Revit.DB.Element, List<Autodesk.Revit.DB.Element>> elementVLs = new Dictionary<Autodesk.Revit.DB.Element, List<Autodesk.Revit.DB.Element>>();
        /// <summary>
        /// 获取类别
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        private string GetEleName(Autodesk.Revit.DB.Element a)
        {
            // Walls, ducts and pipes return the family name of their type; cable trays and family
            // instances return the element's own Name; anything else, such as floors, returns an
            // empty string.
            if (a is Autodesk.Revit.DB.Wall)
            {
                return (a as Autodesk.Revit.DB.Wall).WallType.FamilyName;
            }
            else if (a is Autodesk.Revit.DB.Mechanical.Duct)
            {
                return (a as Autodesk.Revit.DB.Mechanical.Duct).DuctType.FamilyName;
            }
            else if (a is Autodesk.Revit.DB.Plumbing.Pipe)
            {
                return (a as Autodesk.Revit.DB.Plumbing.Pipe).PipeType.FamilyName;
            }
            else if (a is Autodesk.Revit.DB.Electrical.CableTray)
            {
                return (a as Autodesk.Revit.DB.Electrical.CableTray).Name;
            }
            else if (a is Autodesk.Revit.DB.FamilyInstance)
            {
                return (a as Autodesk.Revit.DB.FamilyInstance).Name;
            }
            else
                return "";
        }
        /// <summary>
        /// 节点选择
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void anCoLL_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // lstOut is cleared first, so after an id that cannot be parsed it stays empty and
            // nothing is shown.
            lstOut.Clear();
            // Keeps every digit in the node text, so for "... Id：12345" with no other digits the
            // id is 12345. The root and category nodes have no trailing id, and int.Parse of their
            // text throws, so the handler returns quietly.
            string strX4 = Regex.Replace(e.Node.Text, @"[^0-9]+", "");
            Autodesk.Revit.DB.FillPatternElement patternFilter = OutImageRevit.GetFillPatternElement(doc);
            try
            {
                // The selected node's own id comes first, followed by the ids of its direct
                // children (its clash partners); a partner leaf has no children, so only its own
                // id is used.
                int id = int.Parse(strX4);
                lstOut.Add(new Autodesk.Revit.DB.ElementId(id));
                // Only direct children are read, which matches the tree depth built by ShowTree.
                foreach (TreeNode item in e.Node.Nodes)
                {
                    string strX1 = Regex.Replace(item.Text, @"[^0-9]+", "");
                    int id1 = int.Parse(strX1);
                    Autodesk.Revit.DB.ElementId id2 = new Autodesk.Revit.DB.ElementId(id1);
                    lstOut.Add(id2);
                }
            }
            catch (Exception)
            {

                // Any parse failure, on the node or on a child, leaves the view unchanged.
                return;
            }
            // Hands the collected ids to the shared view helper, so the Revit view reflects the
            // selected clash group.
            OutImageRevit.SetUiView(uiapp, lstOut);
        }
        /// <summary>
        /// 导出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOut_Click(object sender, EventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "Word文档(*.doc,*.docx)|*.doc;*.docx";
            dialog.FilterIndex = 0;
            dialog.RestoreDirectory = true;
            dialog.Title = "请指定导出文档位置";
            dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);//默认存储在桌面
            // Default file name is the fixed report title followed by today's date as yyyyMMdd.
            dialog.FileName = string.Format("{0}{1}", "硬碰撞分析表", DateTime.Now.ToString("yyyyMMdd"));
            var result = dialog.ShowDialog();
            if (result != DialogResult.OK)
            {
                return;
            }

            // Temporary images are written to a folder named "word临时" under the dialog's initial
            // directory (the desktop), not beside the chosen file; CreateDirectory does nothing if
            // the folder already exists.
            var temp = Path.Combine(dialog.InitialDirectory, "word临时");
            Directory.CreateDirectory(temp);
            // Date string stored in every row of the report.
            var date = DateTime.Now.ToString("yyyy年M月d日");
            try
            {
                // Images are made only when this call returns a non-empty list; otherwise rows are
                // exported without pictures.
                var list = JalleNia.CloudFamily.Utils.CommonHelp.HideElement(doc);
                // Progress total equals the number of clash sources, one step per dictionary
                // entry.
                FormProgressBar form = new FormProgressBar(elementVLs.Count, "准备导出中...");
                // Row numbers start at 1 and follow the dictionary's enumeration order.
                int index = 1;

                var lstX = new List<WordCollideStruct>();
                foreach (var item in elementVLs)
                {
                    // The location is the key element's level name. When LevelId is -1, the
                    // invalid id, it falls back to the display string of the element's start-level
                    // parameter.
                    form.AddStep();
                    WordCollideStruct str = new WordCollideStruct();
                    //序号
                    str.strId = index.ToString();
                    //标高
                    if (item.Key.LevelId.IntegerValue != -1)
                        str.strLocation = (doc.GetElement(item.Key.LevelId) as Autodesk.Revit.DB.Level).Name;
                    else
                        str.strLocation = item.Key.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.RBS_START_LEVEL_PARAM).AsValueString();
                    //专业
                    str.strName = doc.Title;
                    // The document title is written as the discipline column.
                    str.strTime = date;
                    //构件信息
                    List<Autodesk.Revit.DB.ElementId> lstElementIds = new List<Autodesk.Revit.DB.ElementId>();
                    // The key element comes first, so the picture set and the text list the source
                    // before its partners.
                    lstElementIds.Add(item.Key.Id);
                    // One line for the source element, then one newline-separated line per
                    // partner; a source with no partners produces a single line.
                    string strX1 = "第一构件：类别：" + item.Key.Category.Name + "   类型：" + GetEleName(item.Key) + "  Id：" + item.Key.Id.IntegerValue;
                    foreach (var item1 in item.Value)
                    {
                        strX1 += "\n" + "第二构件：类别：" + item1.Category.Name + "   类型：" + GetEleName(item1) + "  Id：" + item1.Id.IntegerValue;
                        lstElementIds.Add(item1.Id);
                    }
                    str.strInfo = strX1;

                    // Before each image is rendered, the view is set to the same element group, so
                    // the picture matches the row.
                    if (list != null && list.Count > 0)
                    {
                        //构件图片

                        OutImageRevit.SetUiView(uiapp, lstElementIds);
                        // Image files are named by the source element id, so each source gets its
                        // own file.
                        string img = Path.Combine(temp, item.Key.Id.IntegerValue + ".png");
                        OutImageRevit.OutRevitImage(m_commandData, lstElementIds, img);
                        str.strImageDir = img;
                    }
                    lstX.Add(str);
                    index++;
                }

                #region 部分
                // The Word template and image folder are resolved under the product data location;
                // the generated document goes to the path picked in the dialog.
                String TheExePath = Path.Combine(JalleNia.CloudFamily.Utils.Product.DataLocation, "文档模板", "硬碰撞分析表.doc");
                string WordName = Path.Combine(JalleNia.CloudFamily.Utils.Product.DataLocation, "OutImage");
                OutWordCollide outWordImage = new OutWordCollide(TheExePath, temp, WordName, dialog.FileName);
                // The rows are passed in the order they were numbered.
                outWordImage.ExcuteOutWordCollide(lstX);
                #endregion
                System.Windows.Forms.MessageBox.Show("文档导出成功！");
            }
            catch (Exception)
            {
                // Any failure during export ends the handler with no message; the success box is
                // shown only if every step completed.
                return;
            }
        }

        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCencle_Click(object sender, EventArgs e)
        {
            // Sets a Cancel result for callers that show this form as a dialog, then closes it.
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            Close();
        }
        /// <summary>
        /// 点击节点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void anCoLL_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {

        }
        /// <summary>
        /// 更新信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnupdate_Click(object sender, EventArgs e)
        {
            // Rebuilds from the current active view and model, replacing both the tree and
            // elementVLs.
            anCoLL.Nodes.Clear();
            ShowTree();
        }
        /// <summary>
        /// The designer code never assigns this, so Dispose checks it for null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TreeView anCoLL;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button btnOut;
        private System.Windows.Forms.Button btnupdate;
        /// <summary>
        /// Disposes the designer container when disposing is true, then lets the base form release
        /// its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Lays out the tree and three image buttons and wires every event handler used above. The
        /// fixed tool-window border, MaximumSize and TopMost keep this small window at one size and
        /// above other windows. button1 is the cancel button.
        /// </summary>
        private void InitializeComponent()
        {
            anCoLL = new System.Windows.Forms.TreeView();
            button1 = new System.Windows.Forms.Button();
            btnOut = new System.Windows.Forms.Button();
            btnupdate = new System.Windows.Forms.Button();
            SuspendLayout();
            // 
            // anCoLL
            // 
            anCoLL.Location = new System.Drawing.Point(8, 12);
            anCoLL.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            anCoLL.Name = "anCoLL";
            anCoLL.Size = new System.Drawing.Size(397, 542);
            anCoLL.TabIndex = 0;
            anCoLL.AfterSelect += new TreeViewEventHandler(anCoLL_AfterSelect);
            anCoLL.NodeMouseClick += new TreeNodeMouseClickEventHandler(anCoLL_NodeMouseClick);
            // 
            // button1
            // 
            button1.BackColor = System.Drawing.Color.White;
            button1.BackgroundImage = Properties.Resources.btnSetum;
            button1.BackgroundImageLayout = ImageLayout.Zoom;
            button1.Location = new System.Drawing.Point(347, 560);
            button1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            button1.Name = "button1";
            button1.Size = new System.Drawing.Size(60, 50);
            button1.TabIndex = 1;
            button1.UseVisualStyleBackColor = false;
            button1.Click += new EventHandler(btnCencle_Click);
            // 
            // btnOut
            // 
            btnOut.BackColor = System.Drawing.Color.White;
            btnOut.BackgroundImage = Properties.Resources.btnExport;
            btnOut.BackgroundImageLayout = ImageLayout.Zoom;
            btnOut.Location = new System.Drawing.Point(281, 560);
            btnOut.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            btnOut.Name = "btnOut";
            btnOut.Size = new System.Drawing.Size(60, 50);
            btnOut.TabIndex = 3;
            btnOut.UseVisualStyleBackColor = false;
            btnOut.Click += new EventHandler(btnOut_Click);
            // 
            // btnupdate
            // 
            btnupdate.BackColor = System.Drawing.Color.White;
            btnupdate.BackgroundImage = Properties.Resources.btnUpdata;
            btnupdate.BackgroundImageLayout = ImageLayout.Zoom;
            btnupdate.Location = new System.Drawing.Point(216, 560);
            btnupdate.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            btnupdate.Name = "btnupdate";
            btnupdate.Size = new System.Drawing.Size(60, 50);
            btnupdate.TabIndex = 4;
            btnupdate.UseVisualStyleBackColor = false;
            btnupdate.Click += new EventHandler(btnupdate_Click);
            // 
            // FormCollideInfo
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = System.Drawing.Color.White;
            ClientSize = new System.Drawing.Size(411, 612);
            Controls.Add(btnupdate);
            Controls.Add(btnOut);
            Controls.Add(button1);
            Controls.Add(anCoLL);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            KeyPreview = true;
            Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            MaximizeBox = false;
            MaximumSize = new System.Drawing.Size(429, 659);
            MinimizeBox = false;
            Name = "FormCollideInfo";
            Text = "硬碰撞信息";
            TopMost = true;
            Load += new EventHandler(FormCollideInfo_Load);
            KeyPress += new KeyPressEventHandler(FormCollideInfo_KeyPress);
            ResumeLayout(false);
        }
    }
}
