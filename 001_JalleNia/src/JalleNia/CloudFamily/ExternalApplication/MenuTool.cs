/*
 * Builds the add-in's Revit ribbon from XML menu files and offers helpers to change it afterwards.
 * CreateMyRibbon reads a comma-separated file list from an INI setting. GetRibbonMenu parses each
 * file into MyTab, MyRibbonPanel and MyPushButton objects. CreateTabs turns them into Revit tabs,
 * panels and push buttons with images and tooltips, and SortTab then moves the created tabs to the
 * front of the ribbon in list order. Tooltips richer than plain text go through the
 * Autodesk.Windows ribbon, found by tab id and by panel and item automation names. The other
 * methods enable, disable, hide or look up ribbon parts by name or id once the ribbon exists.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Media.Imaging;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.IO;
using JalleNia.CloudFamily.Utils;
using System.Xml;
using Autodesk.Windows;
using UIFramework;
using System.Reflection;
using JalleNia.CloudFamily.MainPortal;

namespace JalleNia.CloudFamily.ExternalApplication
{
    public class MenuTool
    {
        #region 菜单文件,自动化创建
        /// <summary>
        /// 自动化创建菜单
        /// </summary>
        /// <param name="application"></param>
        public static void CreateMyRibbon(UIControlledApplication application)
        {

            string split = ",";
            string xmlFileParameters = IniHelper.GetSetting("Ribbon", "MyRibbonFile", Product.DefaultConfigFile, "BIMSpace2016");
            // The setting holds file names separated by commas. Each name gets '.xml' appended
            // unless it already ends with it (case ignored) and is placed under
            // Product.DataLocation, so 'Main,Extra.XML' yields DataLocation\Main.xml and
            // DataLocation\Extra.XML.
            string[] xmlFiles = xmlFileParameters.Split(split.ToCharArray());
            string xmlFile = string.Empty;
            string[] xmlFilesArray = new string[xmlFiles.Length];
            for (int k = 0; k < xmlFiles.Length; k++)
            {
                xmlFile = xmlFiles[k];
                if (!xmlFile.EndsWith(".xml", StringComparison.CurrentCultureIgnoreCase))
                {
                    xmlFile += ".xml";
                }
                xmlFilesArray[k] = Path.Combine(Product.DataLocation, xmlFile);
            }
            // Parsing and creation are separate steps: every file is read into the entity model
            // first, then CreateTabs builds the ribbon and returns the tab names that SortTab
            // needs.
            IList<MyTab> lstMyTab = GetRibbonMenu(xmlFilesArray);
            string[] tabNames = CreateTabs(application, lstMyTab);
            //调换位置
            SortTab(tabNames);
        }


        #region 调整顺序
        /// <summary>
        /// 调整BIMSpace菜单顺序
        /// </summary>
        /// <param name="tabNames"></param>
        public static void SortTab(string[] tabNames)
        {
            // A null or empty array, which is what CreateTabs returns when there are no tabs,
            // leaves the ribbon unchanged.
            if (tabNames == null || tabNames.Length == 0)
            {
                return;
            }
            IList<RibbonTab> removeTabs = new List<RibbonTab>();
            RibbonControl ribbonControl = ComponentManager.Ribbon;
            // Tabs are removed from the last name to the first, then each is inserted at index 0
            // in that collected order, which puts them at the front in tabNames order. For [A, B,
            // C], removal collects C, B, A and the inserts leave A, B, C first. Names with no tab
            // whose RibbonTab.Name matches are skipped.
            for (int i = tabNames.Length - 1; i >= 0; i--)
            {
                RibbonTab tabToMove = ribbonControl.Tabs.FirstOrDefault(x => x.Name == tabNames[i]);
                if (tabToMove != null)
                {
                    ribbonControl.Tabs.Remove(tabToMove);
                    removeTabs.Add(tabToMove);
                }
            }

            foreach (RibbonTab rTab in removeTabs)
            {
                ribbonControl.Tabs.Insert(0, rTab);
            }

        }
        #endregion


        #region 自动化创建菜单
        /// <summary>
        /// 获得菜单列表
        /// </summary>
        /// <param name="xmlFiles"></param>
        /// <returns></returns>
        public static IList<MyTab> GetRibbonMenu(IList<string> xmlFiles)
        {
            // Returns null rather than an empty list when no file is given. Otherwise it returns
            // one MyTab per named Tab element, in file order and then document order.
            if (xmlFiles == null || xmlFiles.Count() <= 0)
            {
                return null;
            }
            string tabName = string.Empty;
            string ribbonPanelName = string.Empty;
            IList<MyTab> lstMyTabs = new List<MyTab>();
            foreach (string xmlFile in xmlFiles)
            {
                XmlHelper xmlHelper = new XmlHelper(xmlFile);
                XmlNodeList xnTabList = xmlHelper.GetNodes("Tab");
                foreach (XmlNode xmlnodeTab in xnTabList)
                {
                    XmlElement xElementTab = xmlnodeTab as XmlElement;
                    tabName = xElementTab.GetAttribute("Name");
                    // Tab and panel elements without a Name attribute are skipped; GetAttribute
                    // returns an empty string for a missing attribute, which IsNullOrEmpty
                    // catches.
                    if (string.IsNullOrEmpty(tabName))
                    {
                        continue;
                    }
                    MyTab myTab = new MyTab(tabName);
                    // Panels are looked up again by an XPath filter on the tab's Name rather than
                    // taken as children of xmlnodeTab. Buttons are found the same way, with the
                    // panel's Name added to the filter.
                    XmlNodeList xnPanelList = xmlHelper.GetNodes(string.Format("Tab[@Name='{0}']/RibbonPanel", tabName));
                    foreach (XmlNode xmlnodePanel in xnPanelList)
                    {
                        XmlElement xElementPanel = xmlnodePanel as XmlElement;
                        ribbonPanelName = xElementPanel.GetAttribute("Name");

                        if (string.IsNullOrEmpty(ribbonPanelName))
                        {
                            continue;
                        }
                        MyRibbonPanel myRibbonPanel = new MyRibbonPanel(ribbonPanelName);
                        XmlNodeList xnpbList = xmlHelper.GetNodes(string.Format("Tab[@Name='{0}']/RibbonPanel[@Name='{1}']/PushButton", tabName, ribbonPanelName));
                        foreach (XmlNode xmlnodePushButton in xnpbList)
                        {
                            MyPushButton myPushButton = new MyPushButton();
                            XmlElement xElementPushButton = xmlnodePushButton as XmlElement;
                            // Missing button attributes become empty strings. Title, Content,
                            // ExpandedContent, ExpandedVideo and ExpandedImage are never read from
                            // the XML, so they stay null.
                            myPushButton.ButtonName = xElementPushButton.GetAttribute("Name");
                            myPushButton.ButtonText = xElementPushButton.GetAttribute("Text");
                            myPushButton.DllName = xElementPushButton.GetAttribute("DllName");
                            myPushButton.ClassFullName = xElementPushButton.GetAttribute("ClassName");
                            myPushButton.RibbonImage = xElementPushButton.GetAttribute("RibbonImage");
                            myPushButton.MenuImage = xElementPushButton.GetAttribute("MenuImage");
                            myPushButton.AvailabilityClassName = xElementPushButton.GetAttribute("AvailabilityClassName");
                            myPushButton.ToolTip = xElementPushButton.GetAttribute("ToolTip");

                            myRibbonPanel.MyPushButtons.Add(myPushButton);
                        }
                        myTab.MyRibbonPanels.Add(myRibbonPanel);
                    }
                    lstMyTabs.Add(myTab);
                }
            }
            return lstMyTabs;
        }

        /// <summary>
        /// 创建菜单选项卡和面板以及按钮
        /// </summary>
        /// <param name="application"></param>
        /// <param name="tabs"></param>
        /// <returns></returns>
        public static string[] CreateTabs(UIControlledApplication application, IList<MyTab> tabs)
        {
            if (tabs == null || tabs.Count <= 0)
            {
                return null;
            }
            string[] tabNames = new string[tabs.Count];
            // The loop runs from the last tab to the first but stores each name at its own index,
            // so tabNames keeps the order of tabs. The Revit tabs are created in reverse list
            // order, which SortTab later replaces with list order.
            for (int k = tabs.Count - 1; k >= 0; k--)
            {
                tabNames[k] = tabs[k].TabName;
                application.CreateRibbonTab(tabs[k].TabName);
                for (int i = 0; i < tabs[k].MyRibbonPanels.Count; i++)
                {
                    MyRibbonPanel myRibbonPanel = tabs[k].MyRibbonPanels[i];
                    Autodesk.Revit.UI.RibbonPanel panel = application.CreateRibbonPanel(tabs[k].TabName, myRibbonPanel.PanelName);
                    for (int j = 0; j < myRibbonPanel.MyPushButtons.Count; j++)
                    {
                        MyPushButton myPushButton = myRibbonPanel.MyPushButtons[j];
                        // The button runs the command class ClassFullName from the assembly at
                        // Product.BinLocation\DllName. ButtonName is its internal name and
                        // ButtonText its caption.
                        PushButtonData pbData = new PushButtonData(
                                    myPushButton.ButtonName,        // button internal name  
                                    myPushButton.ButtonText,        // button display text
                                    Path.Combine(Product.BinLocation, myPushButton.DllName),         // addin DLL name 
                                    myPushButton.ClassFullName	    // addin full name--命名空间.模块名称
                            );
                        // AddItem returns the general ribbon item type, so the cast is needed to
                        // set the image and availability properties of a push button.
                        PushButton pb = (PushButton)panel.AddItem(pbData);
                        // LargeImage and Image load from absolute URIs under Product.ResLocation,
                        // built from RibbonImage and MenuImage respectively.
                        pb.LargeImage = new BitmapImage(new Uri(Path.Combine(Product.ResLocation, myPushButton.RibbonImage), UriKind.Absolute));
                        pb.Image = new BitmapImage(new Uri(Path.Combine(Product.ResLocation, myPushButton.MenuImage), UriKind.Absolute));
                        // An empty AvailabilityClassName leaves the button's availability class
                        // unset.
                        if (!string.IsNullOrEmpty(myPushButton.AvailabilityClassName))
                        {
                            pb.AvailabilityClassName = myPushButton.AvailabilityClassName;
                        }
                        //设置图标提示信息
                        SetRibbonItemToolTip(tabs[k].TabName, myRibbonPanel.PanelName, pb, myPushButton);
                    }
                }
            }
            return tabNames;
        }
        #region 图标提示
        /// <summary>
        /// 设置按钮的提示信息
        /// </summary>
        /// <param name="tabName"></param>
        /// <param name="ribbonPanelName"></param>
        /// <param name="item"></param>
        /// <param name="myButton"></param>
        public static void SetRibbonItemToolTip(string tabName, string ribbonPanelName, Autodesk.Revit.UI.RibbonItem item, MyPushButton myButton)
        {
            // A non-empty ToolTip string is set directly on the Revit API item. Otherwise a richer
            // Autodesk.Windows tooltip is built. For buttons coming from GetRibbonMenu, its Title
            // falls back to ButtonText and Content and ExpandedContent are null.
            if (!string.IsNullOrEmpty(myButton.ToolTip))
            {
                item.ToolTip = myButton.ToolTip;
            }
            else
            {
                // ExpandedVideo and ExpandedImage become null when their files do not exist,
                // because GetUri and GetBitmapImage check File.Exists first.
                RibbonToolTip ribbonToolTip = new RibbonToolTip()
                {
                    Title = string.IsNullOrEmpty(myButton.Title) ? myButton.ButtonText : myButton.Title,
                    Content = myButton.Content,
                    ExpandedContent = myButton.ExpandedContent,
                    ExpandedVideo = GetUri(myButton.ExpandedVideo),
                    ExpandedImage = GetBitmapImage(myButton.ExpandedImage)
                };
                // The rich tooltip is set on the underlying Autodesk.Windows item, found by tab
                // id, panel name and ButtonText as the item's automation name. If no item matches,
                // no tooltip is set.
                Autodesk.Windows.RibbonItem ribbonItem = GetRibbonItemByName(tabName, ribbonPanelName, myButton.ButtonText);
                if (ribbonItem != null)
                {
                    ribbonItem.ToolTip = ribbonToolTip;
                }
            }
        }
        #endregion
        #endregion
        #endregion



        /// <summary>
        /// 设置菜单是否可用
        /// </summary>
        /// <param name="tabName">选项卡名称</param>
        ///  <param name="enabled">是否可用,false:不可用,true:可用</param>
        /// <returns></returns>
        public static void SetMenuEnabled(string tabName, bool enabled)
        {
            RibbonControl ribbon = ComponentManager.Ribbon;

            RibbonTabCollection tabs = ribbon.Tabs;
            // Matches on tab.Id, not the display name, and changes only the first matching tab.
            foreach (RibbonTab tab in tabs)
            {
                if (tab.Id == tabName)
                {
                    tab.IsEnabled = enabled;
                    break;
                }
            }
        }

        /// <summary>
        /// 禁用某些菜单
        /// </summary>
        /// <param name="application"></param>
        /// <param name="tabNames"></param>
        public static void DisableAllRibbon(UIControlledApplication application, IList<string> tabNames)
        {
            // Disables every item in every panel of each listed tab through the Revit API; the
            // tabs and panels themselves keep their state.
            foreach (string tabName in tabNames)
            {
                foreach (Autodesk.Revit.UI.RibbonPanel panel in application.GetRibbonPanels(tabName))
                {
                    foreach (Autodesk.Revit.UI.RibbonItem item in panel.GetItems())
                    {
                        item.Enabled = false;
                    }
                }
            }
        }


        /// <summary>
        /// 设置菜单可见性
        /// </summary>
        /// <param name="tabName"></param>
        /// <param name="visible"></param>
        public static void SetMenuVisible(string tabName, bool visible)
        {
            RibbonControl ribbon = ComponentManager.Ribbon;
            RibbonTabCollection tabs = ribbon.Tabs;
            // As in SetMenuEnabled, only the first tab whose Id equals tabName is changed.
            foreach (RibbonTab tab in tabs)
            {
                if (tab.Id == tabName)
                {
                    tab.IsVisible = visible;
                    break;
                }
            }
        }

        /// <summary>
        /// 设置菜单某个面板可见性
        /// </summary>
        /// <param name="tabName"></param>
        /// <param name="panelName"></param>
        /// <param name="visible"></param>
        public static void SetMenuVisible(string tabName, string panelName, bool visible)
        {
            RibbonControl ribbon = ComponentManager.Ribbon;
            RibbonTabCollection tabs = ribbon.Tabs;
            // Unlike the tab overload, this does not stop at the first match. Every tab with the
            // given Id has its panel of that name shown or hidden, and tabs without that panel are
            // left alone.
            foreach (RibbonTab tab in tabs)
            {
                if (tab.Id == tabName)
                {
                    Autodesk.Windows.RibbonPanel ribbonPanel = tab.FindPanel(panelName);
                    if (ribbonPanel != null)
                    {
                        ribbonPanel.IsVisible = visible;
                    }
                }
            }
        }
        /// <summary>
        /// 获得位图
        /// </summary>
        /// <param name="imagePath"></param>
        /// <returns></returns>
        public static BitmapImage GetBitmapImage(string imagePath)
        {
            // Returns null for a path that does not exist, including a null or empty path, so
            // SetRibbonItemToolTip gets no image rather than an exception.
            if (File.Exists(imagePath))
            {
                Uri uri = new Uri(imagePath, UriKind.RelativeOrAbsolute);
                return new BitmapImage(uri);
            }
            return null;
        }

        public static Uri GetUri(string videoFile)
        {
            // Same rule as GetBitmapImage: a URI only for an existing file, null otherwise.
            if (File.Exists(videoFile))
            {
                return new Uri(videoFile, UriKind.RelativeOrAbsolute);
            }
            return null;
        }
        public static Autodesk.Windows.RibbonItem GetRibbonItemByName(string tabName, string panelRibbonName, string itemName)
        {
            // Searches the UIFramework ribbon: the tab by Id, the panel by its
            // Source.AutomationName, and the item by AutomationName among the panel source's
            // top-level items. Returns the first match, or null when nothing matches.
            RibbonControl ribbon = RevitRibbonControl.RibbonControl;
            foreach (RibbonTab tab in ribbon.Tabs)
            {
                if (tab.Id != tabName)
                {
                    continue;
                }
                foreach (Autodesk.Windows.RibbonPanel panel in tab.Panels)
                {
                    if (panel.Source.AutomationName != panelRibbonName)
                    {
                        continue;
                    }
                    foreach (Autodesk.Windows.RibbonItem item in panel.Source.Items)
                    {
                        if (item.AutomationName == itemName)
                        {
                            return item;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 通过反射 获取Autodesk.Windows.RibbonButton.RibbonItem
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static Autodesk.Windows.RibbonItem GetRibbonItem(Autodesk.Revit.UI.RibbonItem item)
        {
            // Reaches the Autodesk.Windows item behind a Revit API item by invoking the non-public
            // instance method getRibbonItem on the item's runtime type. A returned object of any
            // other type gives null.
            Type ty = item.GetType();
            MethodInfo meds = ty.GetMethod("getRibbonItem", BindingFlags.NonPublic | BindingFlags.Instance);
            object obj = meds.Invoke(item, null);
            return obj as Autodesk.Windows.RibbonItem;
        }
    }
}
