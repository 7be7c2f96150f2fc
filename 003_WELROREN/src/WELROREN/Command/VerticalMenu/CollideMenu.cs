/*
 * A Revit dockable pane that finds elements which intersect other elements or break height rules,
 * and shows them as a two-level tree bound to TreeGrid. UpdateTable reads the added, modified and
 * deleted lists passed to SetElement and builds rows through AddResultTree. AddResultTree runs an
 * intersection filter on the document passed to SetDocument and labels each element with
 * GetCollisType, which checks its height against rules loaded from SQLite in the constructor or
 * replaced through the settings form. Checking a row inserts its child rows after it, and
 * unchecking removes them recursively. Double-click and the buttons pass the element id and an
 * action code of 1, 2 or 3 to a RequestHandler through Raise. SetDocument must run before
 * UpdateTable, because the filters and height lookups use doc.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;

using JalleNia.CloudFamily.Utils;
using WELROREN.Utils;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using Element = Autodesk.Revit.DB.Element;
using Visibility = System.Windows.Visibility;
using WELROREN.Agent.VerticalMenu;
namespace WELROREN.Command.VerticalMenu
{
    /// <summary>
    /// 主页面
    /// </summary>
    public partial class CollideMenu : System.Windows.Controls.UserControl, IDockablePaneProvider
    {
        Document doc;

        /// <summary>
        /// Element changes supplied by SetElement. UpdateTable handles additions first, then
        /// modifications, then deletions. They start empty so that UpdateTable works before
        /// SetElement is called.
        /// </summary>
        List<Element> lstModis;
        List<Element> lstAdds;
        List<ElementId> lstDels;

        /// <summary>
        /// Rows built during one UpdateTable call. AddResultTree also appends to it directly, so it
        /// must exist before AddResultTree runs; UpdateTable creates it first.
        /// </summary>
        ObservableCollection<CollideInfo> collisInfoDatas;
        /// <summary>
        /// Flat list shown in TreeGrid. Parent rows and any expanded child rows sit side by side in
        /// display order, and child rows are marked by IsSub.
        /// </summary>
        ObservableCollection<CollideInfo> ResultCollis;

        /// <summary>
        /// Height rules used by GetCollisType. They are loaded from SQLite in the constructor and
        /// replaced when the settings form closes with OK.
        /// </summary>
        List<RuleInfo> ruleInfosAll;

        /// <summary>
        /// Running counter that gives every row, parent or child, a distinct IdIndex. Rows for the
        /// same element can share Id, so StsChanged and removeResultCollis match rows by IdIndex
        /// instead. The counter is never reset, even by Clear.
        /// </summary>
        int iIndex = 0;

        /// <summary>
        /// Receives (element id, action) requests: 1 for double-click or check toggle, 2 for the
        /// remove button, 3 for the out button.
        /// </summary>
        DockablePaneCollide.RequestHandler EventRaiseUpdate;


        public CollideMenu()
        {
            lstModis = new List<Element>();
            lstAdds = new List<Element>();
            lstDels = new List<ElementId>();
            iIndex = 0;
            InitializeComponent();

            ResultCollis = new ObservableCollection<CollideInfo>();

            SqlLiteHelp sqlLiteHelp = new SqlLiteHelp();
            ruleInfosAll = sqlLiteHelp.GetRuleInfo();
            EventRaiseUpdate = new DockablePaneCollide.RequestHandler();

        }
        /// <summary>
        /// Registers the control as the pane content, docked on the left at first.
        /// </summary>
        public void SetupDockablePane(DockablePaneProviderData data)
        {
            data.FrameworkElement = this;
            data.InitialState = new DockablePaneState();
            data.InitialState.DockPosition = DockPosition.Left;
        }
        /// <summary>
        /// Called when a row's IsChecked changes. It always raises action 1 for the row's element
        /// first. When the row is checked, its children are inserted directly below it in order,
        /// unchecked, with this handler attached so they can expand in turn. If any child is
        /// already listed, insertion stops there. When the row is unchecked, every descendant is
        /// removed.
        /// </summary>
        private void StsChanged(object sender, PropertyChangedEventArgs e)
        {
            CollideInfo collideInfo = sender as CollideInfo;
            if (collideInfo == null)
                return;
            int iId = int.Parse(collideInfo.Id);

            ElementId eid = new ElementId(iId);
            EventRaiseUpdate.Raise(iId, 1);
            if (collideInfo.IsChecked)//高亮所有子级
            {
                // Insertion point just after the parent. It is incremented for each child so the
                // children keep their order; for example, a parent at index 4 gets children at 5,
                // 6 and 7.
                int iResultIndex = ResultCollis.IndexOf(collideInfo) + 1;
                for (int i = 0; i < collideInfo.Subordinates.Count; i++)
                {
                    var childCollis = collideInfo.Subordinates[i];
                    CollideInfo collis = ResultCollis.FirstOrDefault(t => t.IdIndex == childCollis.IdIndex);
                    if (collis != null)
                        return;
                    childCollis.PropertyChanged += StsChanged;
                    childCollis.IsChecked = false;
                    ResultCollis.Insert(iResultIndex++, childCollis);
                }
            }
            else if (!collideInfo.IsChecked)//移除所有子级
            {
                for (int i = 0; i < collideInfo.Subordinates.Count; i++)
                {
                    var childCollis = collideInfo.Subordinates[i];
                    removeResultCollis(childCollis);
                }
            }
        }
        private void collisionSelect_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

            var vDataGrid = sender as System.Windows.Controls.DataGrid;
            var m = (CollideInfo)vDataGrid.CurrentItem;
            if (m != null)
            {
                
                string sInfo = m.Id.ToString();
                int iId = int.Parse(sInfo);
                EventRaiseUpdate.Raise(iId, 1);
            }
        }

        /// <summary>
        /// Removes a row's whole subtree, depth first: descendants are removed before the row
        /// itself, which is matched by IdIndex and not by element Id.
        /// </summary>
        void removeResultCollis(CollideInfo ss)
        {
            for (int j = 0; j < ss.Subordinates.Count; j++)
            {
                var childCollis = ss.Subordinates[j];

                removeResultCollis(childCollis);
            }
            for (int i = 0; i < ResultCollis.Count; i++)
            {
                var xx = ResultCollis[i];
                if (xx.IdIndex == ss.IdIndex)
                {
                    ResultCollis.Remove(xx);
                }
            }
        }

        //切换文档对象
        public void SetDocument(Document docs)
        {
            doc = docs;
        }
        //设置碰撞元素数据对象
        public void SetElement(List<Element> lstModis, List<Element> lstAdds, List<ElementId> lstDels)
        {
            this.lstModis = lstModis;
            this.lstAdds = lstAdds;
            this.lstDels = lstDels;
        }

        /// <summary>
        /// After OK in the confirmation box, raises action 2 for the selected row. It then rebuilds
        /// the list, keeping only top-level rows other than the selected one. The selected row's
        /// children are cleared, and all expanded child rows disappear from the view.
        /// </summary>
        private void btnDel_Click(object sender, RoutedEventArgs e)
        {

            CollideInfo collis = (CollideInfo)(TreeGrid.SelectedItem);
            if (collis == null)
                return;
            MessageBoxButtons buttons = MessageBoxButtons.OKCancel;
                DialogResult result;

                // Displays the MessageBox.
                result = System.Windows.Forms.MessageBox.Show("移除之后如需恢复，请重空间定位", "碰撞不处理后移除结果", buttons);

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                string sInfo = collis.Id.ToString();
                int iId = int.Parse(sInfo);
                EventRaiseUpdate.Raise(iId, 2);
                ObservableCollection<CollideInfo> value = new ObservableCollection<CollideInfo>();
                foreach(var t in ResultCollis)
                {
                    if (t.Id == collis.Id)
                    {
                        t.Subordinates.Clear();
                    }
                    else if (!t.IsSub)
                        value.Add(t);
                }
                ResultCollis = value;
             // Setting ItemsSource to null first makes the grid rebind, because ResultCollis now
             // points to a new collection.
             TreeGrid.ItemsSource = null;
                TreeGrid.ItemsSource = ResultCollis;
            }

        }

        /// <summary>
        /// Clears the displayed rows only. The element lists and the IdIndex counter stay as they
        /// are.
        /// </summary>
        private void btnClear_Click(object sender, RoutedEventArgs e)
        {//清空
            ResultCollis.Clear();
            TreeGrid.ItemsSource = null;
        }

        /// <summary>
        /// Raises action 3 for the element of the selected row. The list is not changed.
        /// </summary>
        private void btnOut_Click(object sender, RoutedEventArgs e)
        {
            CollideInfo collis = (CollideInfo)(TreeGrid.SelectedItem);
            if (collis == null)
                return;

            string sInfo = collis.Id.ToString();
            int iId = int.Parse(sInfo);
            EventRaiseUpdate.Raise(iId, 3);
        }

        private void btnSet_Click(object sender, RoutedEventArgs e)
        {
            FormDockSet formDockSet = new FormDockSet();
            if (formDockSet.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                ruleInfosAll = formDockSet.lstInfos;
            }

        }

        /// <summary>
        /// Builds the label from two parts: "碰撞" when blag says the element intersects something,
        /// then "空间不符" when a matching rule's range excludes its height. An empty result means
        /// neither applies. Both bounds count as out of range: with min 2600 and max 3000, heights
        /// 2600 and 3000 fail, and 2700 passes.
        /// </summary>
        private string GetCollisType(Element vFirstElem, bool blag)//获得碰撞类型
        {
            string iRetValue = "";

            if (blag)
                iRetValue += "碰撞";
            double dHeight = GetElementHeight(vFirstElem);  

            string typeName = GetElementSystemTypeName(vFirstElem);

            foreach (var t in ruleInfosAll)//空间不符
            {
                // A rule applies when its strSystem equals the element's non-empty system name or
                // contains it. Only the first rule that is broken appends "空间不符". A rule that matches but
                // is in range lets the loop go on.
                if (!string.IsNullOrEmpty(typeName) && (t.strSystem.Equals(typeName) || t.strSystem.Contains(typeName)))
                {
                    if (dHeight <= t.minHeight)
                    {
                        iRetValue += "空间不符";
                        break;
                    }
                    else if (dHeight >= t.maxHeight)
                    {
                        iRetValue += "空间不符";
                        break;
                    }
                }




            }
            return iRetValue;
        }

        /// <summary>
        /// Returns null when a row with this element's Id is already shown. It also returns null
        /// when nothing intersects the element. In that case, if the element breaks a height rule,
        /// a childless row is added straight to collisInfoDatas, and if not, nothing is added.
        /// Otherwise it returns a parent row that holds one collapsed child row per intersecting
        /// element. The parent is indented 10 and the children 30.
        /// </summary>
        CollideInfo AddResultTree(Element vFirstElem)
        {
            foreach (var cc in ResultCollis)
            {
                string dd = vFirstElem.Id.ToString();
               
                if (cc.Id == dd)
                {
                    return null;
                   
                }
            }

            //过滤相交的对象
            ElementIntersectsElementFilter filter = new ElementIntersectsElementFilter(vFirstElem, false);
            FilteredElementCollector filteredElementCollector = new FilteredElementCollector(doc);
            filteredElementCollector.WherePasses(filter);
            List<ElementId> elementIds = new List<ElementId>();
            elementIds.Add(vFirstElem.Id);
            // The element itself would pass its own intersection filter, so it is excluded from
            // the results.
            filteredElementCollector.Excluding(elementIds);
            if (filteredElementCollector.Count() == 0)
            {
                string collidType = GetCollisType(vFirstElem, false);
                if (string.IsNullOrEmpty(collidType))
                {
                    return null;
                }
                // Rows for rule breaks only are labelled "空间不符" and have no children, so the
                // deletion pass in UpdateTable keeps them even when they have no children.
                CollideInfo pInfo = new CollideInfo(vFirstElem.Id.ToString(), GetElementSystemType(vFirstElem),
                    GetElementHeight(vFirstElem), GetElementSystemTypeName(vFirstElem));
                pInfo.MarginLeft = 10;
                pInfo.IdIndex = iIndex++;
                pInfo.strCollidType = collidType;
                pInfo.IsSub = false;
                collisInfoDatas.Add(pInfo);
                return null;
            }

            CollideInfo cis = new CollideInfo(vFirstElem.Id.ToString(), GetElementSystemType(vFirstElem),
                GetElementHeight(vFirstElem), GetElementSystemTypeName(vFirstElem));
            cis.MarginLeft = 10;
            cis.IdIndex = iIndex++;
            cis.strCollidType = GetCollisType(vFirstElem, true);

            cis.IsSub = false;
            foreach (Element vElement in filteredElementCollector) //遍历
            {
                CollideInfo cisSub = new CollideInfo(vElement.Id.ToString(), GetElementSystemType(vElement),
                    GetElementHeight(vElement), GetElementSystemTypeName(vElement));
                cisSub.MarginLeft = 30;
                cisSub.IsVisible = Visibility.Collapsed;
                cisSub.IdIndex = iIndex++;
                cisSub.strCollidType = GetCollisType(vElement, true);
                cisSub.IsSub = true;
                cis.Subordinates.Add(cisSub);

            }
            return cis;

        }
        /// <summary>
        /// Rebuilds the grid from the pending changes. New rows are attached to StsChanged before
        /// they are appended to ResultCollis, so checking them can expand their children.
        /// </summary>
        public void UpdateTable()//刷新表格
        {
            //初始化
            collisInfoDatas = new ObservableCollection<CollideInfo>();
            foreach (var t in lstAdds)
            {
                CollideInfo pInfo = AddResultTree(t);

                if (pInfo != null)
                    collisInfoDatas.Add(pInfo);
            } 
            foreach (var t in collisInfoDatas)
            {
                t.PropertyChanged += StsChanged;
                ResultCollis.Add(t);
            }

            // Rows up to this count came from the added elements and are already attached. The
            // loop after the modification pass attaches and appends only the rows added after this
            // point.
            int iAddedCount = collisInfoDatas.Count;
            // A modified element that is already listed, as a parent or a child, only has its
            // height refreshed; its collision label is not recomputed. An element that is not
            // listed is checked for collisions as if it were new. The inner break leaves only the
            // child loop, so the outer loop keeps scanning the remaining parents.
            foreach (var t in lstModis)
            {
                bool blag = false;
                foreach (var listedRow in ResultCollis)
                {
                    if (listedRow.Id == t.Id.ToString())
                    {
                        listedRow.dHeight = GetElementHeight(t);
                        blag = true;
                        break;
                    }

                    foreach (var s in listedRow.Subordinates)
                    {
                        if (s.Id == t.Id.ToString())
                        {
                            s.dHeight = GetElementHeight(t);
                            blag = true;
                            break;
                        }

                    }

                }
                if (!blag)
                {
                    CollideInfo pInfo = AddResultTree(t);

                    if (pInfo != null)
                        collisInfoDatas.Add(pInfo);
                } 
            }
            for (int i = iAddedCount; i < collisInfoDatas.Count; i++)
            {
                collisInfoDatas[i].PropertyChanged += StsChanged;
                ResultCollis.Add(collisInfoDatas[i]);
            }

            // Drops rows for deleted elements and removes deleted children from each remaining
            // row. A row whose label is exactly "碰撞" and that has lost all its children is dropped
            // too. Rows with "空间不符" in the label stay, because they still break a rule.
            if (lstDels.Count > 0)//对删除的处理
            {
                List<string> id = new List<string>();
                foreach (var t in lstDels)
                {
                    id.Add(t.ToString());
                }

                ObservableCollection<CollideInfo> resultDels = new ObservableCollection<CollideInfo>();
                foreach (var t in ResultCollis)
                {
                    if (id.Contains(t.Id))
                        continue;
                    else
                    {
                        ObservableCollection<CollideInfo> value = new ObservableCollection<CollideInfo>();
                        foreach (var s in t.Subordinates)
                        {
                            if (id.Contains(s.Id))
                                continue;
                            else
                                value.Add(s);
                        }
                        t.Subordinates.Clear();
                        t.Subordinates = value;
                        if (value.Count == 0 &&t.strCollidType.Equals("碰撞"))
                        {
                            continue;
                        }
                        resultDels.Add(t);
                    }
                }
                ResultCollis = resultDels;
            }

            TreeGrid.ItemsSource = null;
            TreeGrid.ItemsSource = ResultCollis;

        }
        /// <summary>
        /// Returns the height above the nearest level in millimetres, rounded to one decimal place.
        /// Revit works internally in feet, hence the factor 304.8. The height is measured at the
        /// curve's start point. MEP curves other than cable trays also subtract
        /// CommonHelp.GetOffsetH. For example, Z 10 ft, level 0 ft and offset 0.5 ft give 9.5 ×
        /// 304.8 = 2895.6. Floors and all other elements return 0.
        /// </summary>
        private double GetElementHeight(Element elem)//获得标高
        {
            if (elem is MEPCurve || elem is Wall)
            {

                // MEP curves and walls are assumed to have curve-based locations here.
                Curve curve = (elem.Location as LocationCurve).Curve;
                Level level = RevitToolsHelp.GetLevelClose(doc.ActiveView.GenLevel, curve.GetEndPoint(0), doc);
                if (elem is MEPCurve)
                {
                    if (elem is CableTray)
                    {
                        return Math.Round((curve.GetEndPoint(0).Z - level.Elevation) * 304.8, 1);
                    }
                    else
                        return Math.Round((curve.GetEndPoint(0).Z - level.Elevation - CommonHelp.GetOffsetH(elem)) * 304.8, 1);
                }
                else
                    return Math.Round((curve.GetEndPoint(0).Z - level.Elevation) * 304.8, 1);

            }
            else if (elem is Floor)
            {
                return 0;

            }
            else
                return 0;

        }
        /// <summary>
        /// Coarse category label shown in the grid. MEP curves other than the four listed kinds,
        /// and all unlisted element types, return an empty string.
        /// </summary>
        private string GetElementSystemType(Element elem) //得到系统类型
        {
            if (elem is Wall || elem is Floor)
            {
                return "土建";
            }
            else if (elem is MEPCurve)
            {
                if (elem is Duct)
                {
                    return "风管";
                }
                else if (elem is Pipe)
                {
                    return "水管";
                }
                else if (elem is CableTray)
                {
                    return "Cable Tray";
                }
                else if (elem is Conduit)
                {
                    return "Conduit";
                }
                return "";
            }
            else if (elem is FamilyInstance)
            {
                return "族实例";
            }
            else
                return "";
        }
        /// <summary>
        /// Name matched against each rule's strSystem in GetCollisType. It is the system type for
        /// ducts and pipes, the family and type for walls, cable trays and conduits, and the
        /// instance name for family instances. It is empty for anything else, and an empty name
        /// matches no rule.
        /// </summary>
        private string GetElementSystemTypeName(Element elem) //得到系统类型
        {
            if (elem is Duct)
            {
                return (elem as Duct).get_Parameter(BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM).AsValueString();
            }
            else if (elem is Pipe)
            {
                return (elem as Pipe).get_Parameter(BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM).AsValueString();
            }
            else if (elem is Wall)
            {
                return (elem as Wall).get_Parameter(BuiltInParameter.ELEM_FAMILY_AND_TYPE_PARAM).AsValueString();
            }
            else if (elem is CableTray)
                return (elem as CableTray).get_Parameter(BuiltInParameter.ELEM_FAMILY_AND_TYPE_PARAM).AsValueString();

            else if (elem is Conduit)
                return (elem as Conduit).get_Parameter(BuiltInParameter.ELEM_FAMILY_AND_TYPE_PARAM).AsValueString();
            else if (elem is FamilyInstance)
                return (elem as FamilyInstance).Name;
            else
                return "";

        }
    }
    /// <summary>
    /// One grid row for an element. Top-level rows and their children use the same type, and IsSub
    /// tells them apart.
    /// </summary>
    public class CollideInfo : INotifyPropertyChanged
    {
        public CollideInfo()
        {
            _bisChecked = false;
            _isVisible = System.Windows.Visibility.Visible;
        }

        public CollideInfo(string id, string strType1, double height, string strSystemTypes)
        {
            _bisChecked = false;
            _isVisible = System.Windows.Visibility.Visible;
            Id = id;
            strType = strType1;
            dHeight = height;
            strSystemType = strSystemTypes;
        }


        /// <summary>
        /// Id
        /// </summary>
        private string _id;
        /// <summary>
        /// Revit element id as text. StsChanged and the button handlers parse it back with
        /// int.Parse.
        /// </summary>
        public string Id
        {
            get { return _id; }
            set
            {
                _id = value;
            }
        }

        private int _idIndex;
        /// <summary>
        /// Distinct per row, taken from CollideMenu's counter, and used as the row's identity when
        /// rows are inserted or removed.
        /// </summary>
        public int IdIndex
        {
            get { return _idIndex; }
            set
            {
                _idIndex = value;
            }
        }
        /// <summary>
        /// type
        /// </summary>
        public string _strType;
        /// <summary>
        /// 属性类型
        /// </summary>
        public string strType
        {
            get { return _strType; }
            set
            {
                _strType = value;
            }
        }
        ///<summary>
        ///系统类型
        /// </summary>
        public string _strSystemType;
        public string strSystemType
        {
            get { return _strSystemType; }
            set
            {
                _strSystemType = value;
            }
        }
        private double _dHeight;
        /// <summary>
        /// 标高
        /// </summary>
        public double dHeight
        {
            get { return _dHeight; }
            set
            {
                _dHeight = value;
            }
        }
        private double _marginLeft;
        public double MarginLeft
        {
            get { return _marginLeft; }
            set
            {
                _marginLeft = value;
            }
        }

        private string _strCollidType;
        /// <summary>
        ///碰撞类型
        /// </summary>
        public string strCollidType
        {
            get { return _strCollidType; }
            set
            {
                _strCollidType = value;
            }
        }
        private bool _isSub;
        public bool IsSub
        {
            get { return _isSub; }
            set { _isSub = value; }
        }

        private bool _bisChecked;
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked
        {
            get { return _bisChecked; }
            // Only IsChecked notifies listeners. Changes to other properties, such as dHeight,
            // reach the grid only when CollideMenu rebinds ItemsSource.
            set
            {
                _bisChecked = value;
                if (PropertyChanged != null)
              PropertyChanged(this, new PropertyChangedEventArgs("IsChecked"));
            }
        }

        private Visibility _isVisible;
        /// <summary>
        /// 是否显示
        /// </summary>
        public Visibility IsVisible
        {
            get { return _isVisible; }
            set
            {
                _isVisible = value;
            }
        }

        private ObservableCollection<CollideInfo> _subordinates;
        /// <summary>
        /// 下级分支
        /// </summary>
        public ObservableCollection<CollideInfo> Subordinates
        {
            // Created on first access, so callers can add children without checking for null.
            get { return _subordinates ?? (_subordinates = new ObservableCollection<CollideInfo>()); }
            set
            {
                _subordinates = value;
             
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

    }
}
