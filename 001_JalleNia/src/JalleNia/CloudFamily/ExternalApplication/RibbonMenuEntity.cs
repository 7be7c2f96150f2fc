/*
 * Three-level menu model of tab, panels and push buttons. MenuTool.GetRibbonMenu fills it from XML
 * and MenuTool.CreateTabs reads it to build the Revit ribbon.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace JalleNia.CloudFamily.ExternalApplication
{
    #region 菜单来源于xml--菜单实体
    public class MyTab
    {
        private string _tabName;
        public string TabName
        {
            get
            {
                return _tabName;
            }
            set
            {
                _tabName = value;
            }
        }
        /// <summary>
        /// The panel list starts empty, so GetRibbonMenu can add panels without a null check; a tab
        /// with no panels still gets created.
        /// </summary>
        public IList<MyRibbonPanel> MyRibbonPanels = new List<MyRibbonPanel>();
        public MyTab(string tabName)
        {
            _tabName = tabName;
        }
    }
    public class MyRibbonPanel
    {
        private string _panelName;
        public string PanelName
        {
            get
            {
                return _panelName;
            }
            set
            {
                _panelName = value;
            }
        }
        /// <summary>
        /// The button list starts empty, so a panel with no PushButton elements is still created,
        /// just without buttons.
        /// </summary>
        public IList<MyPushButton> MyPushButtons = new List<MyPushButton>();
        public MyRibbonPanel(string panelName)
        {
            _panelName = panelName;
        }
    }

    /// <summary>
    /// 放置菜单信息的类
    /// </summary>
    public class MyPushButton
    {
        public string ButtonName { get; set; }
        public string ButtonText { get; set; }
        public string DllName { get; set; }
        public string ClassFullName { get; set; }
        public string RibbonImage { get; set; }
        public string MenuImage { get; set; }
        public string ToolTip { get; set; }
        public string AvailabilityClassName { get; set; }
        /// <summary>
        /// Title, Content, ExpandedContent, ExpandedVideo and ExpandedImage are used by
        /// SetRibbonItemToolTip only when ToolTip is empty.
        /// </summary>
        public string Title { get; set; }
        public string Content { get; set; }
        public string ExpandedContent { get; set; }
        public string ExpandedVideo { get; set; }
        public string ExpandedImage { get; set; }
    }
    #endregion
}
