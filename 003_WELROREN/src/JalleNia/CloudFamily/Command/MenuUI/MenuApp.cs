/*
 * Builds a custom Revit ribbon at startup and moves that tab to the front. OnStartup creates the
 * tab, then adds panels of push, split, pulldown and combo-box items. Each button points at a
 * command class by its full type name inside this same assembly, and most also name a shared
 * availability class. Button images are loaded through GetBitmapImage, which returns null when the
 * file is absent. Once every panel exists, the tab is found in the underlying Autodesk.Windows
 * ribbon by its name, removed and reinserted at index 0. The private helpers resolve a Revit API
 * ribbon item to its Autodesk.Windows counterpart so a tooltip object can be assigned to it
 * directly.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Reflection;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Application = Autodesk.Revit.ApplicationServices.Application;
using System.Runtime.CompilerServices;

namespace JalleNia.CloudFamily.Command.MenuUI
{
	public class MenuApp : IExternalApplication
	{
		/// <summary>
		/// Returns Succeeded without touching the ribbon or any other state, so nothing built in
		/// OnStartup is torn down here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Autodesk.Revit.UI.Result OnShutdown(UIControlledApplication application)
		{
			return Autodesk.Revit.UI.Result.Succeeded;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Autodesk.Revit.UI.Result OnStartup(UIControlledApplication application)
		{
			// All ribbon building sits in one try block, so any exception stops the build at that
			// point and reports Failed. Items created after the throwing call are never added.
			try
			{
				// This tab name is the key the rest of the code relies on. Every CreateRibbonPanel
				// call, the reordering loop below and the Id test in GetAcRibbonItem_ must use
				// exactly the same string.
				application.CreateRibbonTab("JCFamilyPlugin");
				// The panel title created here is also the AutomationName that GetAcRibbonItem_
				// searches for, so renaming this panel changes what that helper can find.
				var pannel = application.CreateRibbonPanel("JCFamilyPlugin", "族加载");
				// PushButtonData takes an internal name, the displayed text, the assembly path and
				// a full class name. When the button is clicked, Revit loads that class from the
				// assembly at this path, so the class string must match an existing type exactly.
				PushButton fastLoad = pannel.AddItem(new PushButtonData(
					"快速加载族", "快速加载族",
					 System.Reflection.Assembly.GetExecutingAssembly().Location,
					 "JalleNia.CloudFamily.Command.Load_ReMe.CmdLodReme_Ribbon")
				) as PushButton;
				fastLoad.ToolTip = "快速加载预存路径的族";
				fastLoad.LongDescription = "打开下载的目录文件夹，方便用户管理下载的族，点击右键拾取按钮设置预存路径，点击文件夹选择按钮选择族的保存路径";
				// GetBitmapImage returns null for a missing file, and the button then simply has
				// no large image.
				fastLoad.LargeImage = GetBitmapImage(@"C:\LJRevitAddInFile\Image\FastLoad1.png");
				// Names a class that Revit queries to decide whether the button is enabled. The
				// same class is reused for nearly every button in this file.
				fastLoad.AvailabilityClassName = "JalleNia.CloudFamily.Command.Load_ReMe.CmdAvail";

				var pannelSkyfamly = application.CreateRibbonPanel("JCFamilyPlugin", "天河族库下载");
				// The split button starts empty and gets its members through AddPushButton on the
				// SplitButton returned by AddItem, not through this data object.
				var dropSkyFamilyDown = new SplitButtonData("SkyD族库下载", "SkyD族库下载");
				var mainSkyFamily = pannelSkyfamly.AddItem(dropSkyFamilyDown) as SplitButton;
				PushButtonData splitSkyD = new PushButtonData("SkyD族列表", "SkyD族列表",
					 System.Reflection.Assembly.GetExecutingAssembly().Location,
					 "JalleNia.CloudFamily.Command.Load_ReMe.CmdLodReme_Ribbon");
				splitSkyD.LargeImage = GetBitmapImage(@"C:\LJRevitAddInFile\Image\FastLoad1.png");
				mainSkyFamily.AddPushButton(splitSkyD);
				PushButtonData skyDownD = new PushButtonData("SkyD下载", "SkyD下载",
				 System.Reflection.Assembly.GetExecutingAssembly().Location,
				 "JalleNia.CloudFamily.Command.Load_ReMe.CmdLodReme_Ribbon");
				skyDownD.LargeImage = GetBitmapImage(@"C:\LJRevitAddInFile\Image\FastLoad1.png");
				mainSkyFamily.AddPushButton(skyDownD);
				// The separator goes after the split button, so the pulldown added next sits on
				// the other side of the divider.
				pannelSkyfamly.AddSeparator();

				// A pulldown is only a container. Its own image is what the panel shows, and its
				// children run the commands.
				var pulldownbut = new PulldownButtonData("下载工具", "下载/反馈");
				pulldownbut.LargeImage = GetBitmapImage(@"C:\LJRevitAddInFile\Image\FastLoad1.png");
				PushButtonData pushdatadown = new PushButtonData("天族条目", "下载天族",
					 System.Reflection.Assembly.GetExecutingAssembly().Location,
					 "JalleNia.CloudFamily.Command.Load_ReMe.CmdLodReme_Ribbon");

				// Children must be added to the PulldownButton that AddItem returns, which is why
				// this happens before the two AddPushButton calls.
				var downTool = pannelSkyfamly.AddItem(pulldownbut) as PulldownButton;
				downTool.AddPushButton(pushdatadown);
				PushButtonData feedbsckdown = new PushButtonData("我的反馈", "我的反馈",
					 System.Reflection.Assembly.GetExecutingAssembly().Location,
					 "JalleNia.CloudFamily.Command.Load_ReMe.CmdLodReme_Ribbon");
				downTool.AddPushButton(feedbsckdown);

				var pannelUI = application.CreateRibbonPanel("JCFamilyPlugin", "UI界面");
				var comboBoxData = new ComboBoxData("UIChangeTest");
				// The as-cast yields null if AddItem does not return a ComboBox, and the member
				// setup below is skipped in that case.
				ComboBox comboBox = pannelUI.AddItem(comboBoxData) as ComboBox;
				if (comboBox != null)
				{
					// set the text that is displayed within this combobox
					comboBox.ItemText = "UI界面风格";
					comboBox.ToolTip = "改变整个UI界面风格";
					comboBox.LongDescription = "改变整个UI界面风格，包括外部插件界面，目前仅支持整体界面风格，不支持部分界面风格";

					var item1 = new ComboBoxMemberData("Style1", "风格1");
					var item2 = new ComboBoxMemberData("Style2", "风格2");
					// Only the first member gets a group name, so the two members are not grouped
					// the same way in the drop-down.
					item1.GroupName = "Style";
					comboBox.AddItem(item1);
					comboBox.AddItem(item2);
				}

				// Both handlers are attached after the members have been added. Each handler only
				// shows a dialog and does not read the selected member.
				comboBox.CurrentChanged += new EventHandler<Autodesk.Revit.UI.Events.ComboBoxCurrentChangedEventArgs>(OnCurrentChanged);
				comboBox.DropDownClosed += new EventHandler<Autodesk.Revit.UI.Events.ComboBoxDropDownClosedEventArgs>(OnComboBoxDropDownClosed);

				var pannel5 = application.CreateRibbonPanel("JCFamilyPlugin", "常用工具");
				PushButton chageName = pannel5.AddItem(new PushButtonData(
					"族改名", "族改名",
					 System.Reflection.Assembly.GetExecutingAssembly().Location,
					 "JalleNia.CloudFamily.Command.ChageName.ExecuteChageName_Ribbon")
				) as PushButton;
				chageName.LargeImage = GetBitmapImage(@"C:\LJRevitAddInFile\Image\FastLoad1.png");
				chageName.AvailabilityClassName = "JalleNia.CloudFamily.Command.Load_ReMe.CmdAvail";

				PushButton OperationFile = pannel5.AddItem(new PushButtonData(
					"文件处理", "文件处理",
					 System.Reflection.Assembly.GetExecutingAssembly().Location,
					 "JalleNia.CloudFamily.Command.ChageName.ExecuteOperationFile_Ribbon")
				) as PushButton;
				OperationFile.LargeImage = GetBitmapImage(@"C:\LJRevitAddInFile\Image\FastLoad1.png");
				OperationFile.AvailabilityClassName = "JalleNia.CloudFamily.Command.Load_ReMe.CmdAvail";

				PushButton LibraryReName = pannel5.AddItem(new PushButtonData(
					"族批量改名", "族批量改名",
					 System.Reflection.Assembly.GetExecutingAssembly().Location,
					 "JalleNia.CloudFamily.Command.ChageName.LibraryReName_Ribbon")
				) as PushButton;
				LibraryReName.LargeImage = GetBitmapImage(@"C:\LJRevitAddInFile\Image\FastLoad1.png");
				LibraryReName.AvailabilityClassName = "JalleNia.CloudFamily.Command.Load_ReMe.CmdAvail";

				// The class name is in another namespace but is still resolved inside this
				// executing assembly, because the path argument is the same.
				PushButton chageUnit = pannel5.AddItem(new PushButtonData(
					"单位换算", "单位换算",
					 System.Reflection.Assembly.GetExecutingAssembly().Location,
					 "AutoDimension_2015.Commands.Revit单位转换")
				) as PushButton;
				chageUnit.LargeImage = GetBitmapImage(@"C:\LJRevitAddInFile\Image\FastLoad1.png");
				chageUnit.AvailabilityClassName = "JalleNia.CloudFamily.Command.Load_ReMe.CmdAvail";


				PushButton chagefilter = pannel5.AddItem(new PushButtonData(
					"过滤器转换", "过滤器转换",
					 System.Reflection.Assembly.GetExecutingAssembly().Location,
					 "JalleNia.CloudFamily.Command.ChageName.ExecuteFilterChange_Ribbon")
				) as PushButton;
				chagefilter.LargeImage = GetBitmapImage(@"C:\LJRevitAddInFile\Image\Filter.png");
				chagefilter.AvailabilityClassName = "JalleNia.CloudFamily.Command.Load_ReMe.CmdAvail";

				var pannelDev = application.CreateRibbonPanel("JCFamilyPlugin", "二次开发");

				// This button and the next one set no AvailabilityClassName, so Revit's default
				// availability applies to them.
				PushButton CmdSwap = pannelDev.AddItem(new PushButtonData(
					"项目交换比较", "项目交换比较",
					 System.Reflection.Assembly.GetExecutingAssembly().Location,
					 "JalleNia.CloudFamily.Command.ChageName.CmdProjSwap_Ribbon")
				) as PushButton;
				CmdSwap.LargeImage = GetBitmapImage(@"C:\LJRevitAddInFile\Image\FastLoad1.png");

				// The local variable names here are Chinese identifiers, which C# allows. Only the
				// strings passed to PushButtonData matter to Revit.
				PushButton 转换系统至气流组织 = pannelDev.AddItem(new PushButtonData(
					"转换系统至气流组织", "转换系统至气流组织",
					 System.Reflection.Assembly.GetExecutingAssembly().Location,
					 "AutoDimension_2015.Commands.转换系统为气流组织")
				) as PushButton;
				转换系统至气流组织.LargeImage = GetBitmapImage(@"C:\LJRevitAddInFile\Image\FastLoad1.png");

				PushButton get视图过滤器 = pannelDev.AddItem(new PushButtonData(
				   "视图过滤器", "视图过滤器",
					System.Reflection.Assembly.GetExecutingAssembly().Location,
					"AutoDimension_2015.Commands.拾取族_拆分视图过滤器")
			   ) as PushButton;
				get视图过滤器.LargeImage = GetBitmapImage(@"C:\LJRevitAddInFile\Image\FastLoad1.png");
				get视图过滤器.AvailabilityClassName = "JalleNia.CloudFamily.Command.Load_ReMe.CmdAvail";

				PushButton get过滤器条件 = pannelDev.AddItem(new PushButtonData(
					"过滤器条件", "过滤器条件",
					 System.Reflection.Assembly.GetExecutingAssembly().Location,
					 "AutoDimension_2015.Commands.拾取族_拆分过滤器条件")
				) as PushButton;
				get过滤器条件.LargeImage = GetBitmapImage(@"C:\LJRevitAddInFile\Image\FastLoad1.png");
				get过滤器条件.AvailabilityClassName = "JalleNia.CloudFamily.Command.Load_ReMe.CmdAvail";

				PushButton 拆过滤器条件 = pannelDev.AddItem(new PushButtonData(
					"拆过滤器", "拆过滤器",
					 System.Reflection.Assembly.GetExecutingAssembly().Location,
					 "JalleNia.CloudFamily.Command.ChageName.CmdTestRuleVal_Ribbon")
				) as PushButton;
				拆过滤器条件.LargeImage = GetBitmapImage(@"C:\LJRevitAddInFile\Image\FastLoad1.png");
				拆过滤器条件.AvailabilityClassName = "JalleNia.CloudFamily.Command.Load_ReMe.CmdAvail";

				PushButton 拆过滤器替换 = pannelDev.AddItem(new PushButtonData(
					"拆过滤器替换", "拆过滤器替换",
					 System.Reflection.Assembly.GetExecutingAssembly().Location,
					 "JalleNia.CloudFamily.Command.ChageName.CmdTestRuleVal1_Ribbon")
				) as PushButton;
				拆过滤器替换.LargeImage = GetBitmapImage(@"C:\LJRevitAddInFile\Image\FastLoad1.png");
				拆过滤器替换.AvailabilityClassName = "JalleNia.CloudFamily.Command.Load_ReMe.CmdAvail";

				PushButton 设置VG替换 = pannelDev.AddItem(new PushButtonData(
					"设置VG替换", "设置VG替换",
					 System.Reflection.Assembly.GetExecutingAssembly().Location,
					 "JalleNia.CloudFamily.Command.ChageName.CmdCrtFilter_Ribbon")
				) as PushButton;
				设置VG替换.LargeImage = GetBitmapImage(@"C:\LJRevitAddInFile\Image\Filter.png");
				设置VG替换.AvailabilityClassName = "JalleNia.CloudFamily.Command.Load_ReMe.CmdAvail";

				var pannel3Dview = application.CreateRibbonPanel("JCFamilyPlugin", "量族");
				PushButton 获取构件属性值 = pannel3Dview.AddItem(new PushButtonData(
					"属性测量", "属性测量",
					 System.Reflection.Assembly.GetExecutingAssembly().Location,
					 "AutoDimension_2015.Commands.拾取族_获取构件属性值")
				) as PushButton;
				获取构件属性值.LargeImage = GetBitmapImage(@"C:\LJRevitAddInFile\Image\FastLoad1.png");
				获取构件属性值.AvailabilityClassName = "JalleNia.CloudFamily.Command.Load_ReMe.CmdAvail";

				PushButton 族尺寸标注体量风 = pannel3Dview.AddItem(new PushButtonData(
					"族尺寸标注体量风", "族尺寸标注体量风",
					 System.Reflection.Assembly.GetExecutingAssembly().Location,
					 "AutoDimension_2015.Commands.族中体量风标注命令_form")
				) as PushButton;
				族尺寸标注体量风.LargeImage = GetBitmapImage(@"C:\LJRevitAddInFile\Image\FastLoad1.png");
				族尺寸标注体量风.AvailabilityClassName = "JalleNia.CloudFamily.Command.Load_ReMe.CmdAvail";

				PushButton 族空间标注体量风 = pannel3Dview.AddItem(new PushButtonData(
					"族空间标注体量风", "族空间标注体量风",
					 System.Reflection.Assembly.GetExecutingAssembly().Location,
					 "AutoDimension_2015.Commands.族中体量风空间标注命令_form")
				) as PushButton;
				族空间标注体量风.LargeImage = GetBitmapImage(@"C:\LJRevitAddInFile\Image\FastLoad1.png");
				族空间标注体量风.AvailabilityClassName = "JalleNia.CloudFamily.Command.Load_ReMe.CmdAvail";

				PushButton 体量风标注族偏移值 = pannel3Dview.AddItem(new PushButtonData(
					"体量风标注族偏移值", "体量风标注族偏移值",
					 System.Reflection.Assembly.GetExecutingAssembly().Location,
					 "AutoDimension_2015.Commands.族中体量风标注族偏移值命令_byuser")
				) as PushButton;
				体量风标注族偏移值.LargeImage = GetBitmapImage(@"C:\LJRevitAddInFile\Image\FastLoad1.png");
				体量风标注族偏移值.AvailabilityClassName = "JalleNia.CloudFamily.Command.Load_ReMe.CmdAvail";

				var pannel3D = application.CreateRibbonPanel("JCFamilyPlugin", "3D视图");

				PushButton CnmPlacePoint = pannel3D.AddItem(new PushButtonData(
					 "布放点", "布放点",
					 System.Reflection.Assembly.GetExecutingAssembly().Location,
					 "JalleNia.CloudFamily.Command.ChageName.CmdPlacePoint_Ribbon")
				 ) as PushButton;
				CnmPlacePoint.LargeImage = GetBitmapImage(@"C:\LJRevitAddInFile\Image\FastLoad1.png");
				CnmPlacePoint.AvailabilityClassName = "JalleNia.CloudFamily.Command.Load_ReMe.CmdAvail";

				PushButton 将模型线转为族 = pannel3D.AddItem(new PushButtonData(
					"将模型线转为族", "将模型线转为族",
					 System.Reflection.Assembly.GetExecutingAssembly().Location,
					 "AutoDimension_2015.Commands.将模型线转为族命令")
				) as PushButton;
				将模型线转为族.LargeImage = GetBitmapImage(@"C:\LJRevitAddInFile\Image\FastLoad1.png");
				将模型线转为族.AvailabilityClassName = "JalleNia.CloudFamily.Command.Load_ReMe.CmdAvail";

				PushButton 翻转族方向 = pannel3D.AddItem(new PushButtonData(
					"翻转族方向", "翻转族方向",
					 System.Reflection.Assembly.GetExecutingAssembly().Location,
					 "AutoDimension_2015.Commands.翻转族方向命令")
				) as PushButton;
				翻转族方向.LargeImage = GetBitmapImage(@"C:\LJRevitAddInFile\Image\FastLoad1.png");
				翻转族方向.AvailabilityClassName = "JalleNia.CloudFamily.Command.Load_ReMe.CmdAvail";

				PushButton 测试任意和指定坐标系 = pannel3D.AddItem(new PushButtonData(
					"测试任意和指定坐标系", "测试任意和指定坐标系",
					 System.Reflection.Assembly.GetExecutingAssembly().Location,
					 "AutoDimension_2015.Commands.测试任意和指定坐标系命令")
				) as PushButton;
				测试任意和指定坐标系.LargeImage = GetBitmapImage(@"C:\LJRevitAddInFile\Image\FastLoad1.png");
				测试任意和指定坐标系.AvailabilityClassName = "JalleNia.CloudFamily.Command.Load_ReMe.CmdAvail";

				PushButton 任意坐标系放族 = pannel3D.AddItem(new PushButtonData(
					"任意坐标系放族", "任意坐标系放族",
					 System.Reflection.Assembly.GetExecutingAssembly().Location,
					 "AutoDimension_2015.Commands.任意坐标系方族")
				) as PushButton;
				任意坐标系放族.LargeImage = GetBitmapImage(@"C:\LJRevitAddInFile\Image\FastLoad1.png");
				任意坐标系放族.AvailabilityClassName = "JalleNia.CloudFamily.Command.Load_ReMe.CmdAvail";

				var pannelGeo = application.CreateRibbonPanel("JCFamilyPlugin", "面处理");

				PushButton 获取族几何面信息命令 = pannelGeo.AddItem(new PushButtonData(
					"获取族几何面信息", "获取族几何面信息",
					 System.Reflection.Assembly.GetExecutingAssembly().Location,
					 "AutoDimension_2015.Commands.获取族几何面信息命令")
				) as PushButton;
				获取族几何面信息命令.LargeImage = GetBitmapImage(@"C:\LJRevitAddInFile\Image\FastLoad1.png");
				获取族几何面信息命令.AvailabilityClassName = "JalleNia.CloudFamily.Command.Load_ReMe.CmdAvail";

				PushButton 生成族中面命令 = pannelGeo.AddItem(new PushButtonData(
					"生成族中面", "生成族中面",
					 System.Reflection.Assembly.GetExecutingAssembly().Location,
					 "AutoDimension_2015.Commands.生成族中面命令")
				) as PushButton;
				生成族中面命令.LargeImage = GetBitmapImage(@"C:\LJRevitAddInFile\Image\FastLoad1.png");
				生成族中面命令.AvailabilityClassName = "JalleNia.CloudFamily.Command.Load_ReMe.CmdAvail";

				PushButton 单个族转面查看器 = pannelGeo.AddItem(new PushButtonData(
					"单个族转面查看器", "单个族转面查看器",
					 System.Reflection.Assembly.GetExecutingAssembly().Location,
					 "AutoDimension_2015.Commands.单个族转面查看器Command")
				) as PushButton;
				单个族转面查看器.LargeImage = GetBitmapImage(@"C:\LJRevitAddInFile\Image\FastLoad1.png");
				单个族转面查看器.AvailabilityClassName = "JalleNia.CloudFamily.Command.Load_ReMe.CmdAvail";

				PushButton 测试面最近交点Command = pannelGeo.AddItem(new PushButtonData(
					"测试面最近交点", "测试面最近交点",
					 System.Reflection.Assembly.GetExecutingAssembly().Location,
					 "AutoDimension_2015.Commands.测试面最近交点Command")
				) as PushButton;
				测试面最近交点Command.LargeImage = GetBitmapImage(@"C:\LJRevitAddInFile\Image\FastLoad1.png");
				测试面最近交点Command.AvailabilityClassName = "JalleNia.CloudFamily.Command.Load_ReMe.CmdAvail";

				var pannelGeoTest = application.CreateRibbonPanel("JCFamilyPlugin", "面测试");

				PushButton 指定面创建参照平面命令 = pannelGeoTest.AddItem(new PushButtonData(
					"指定面创建参照平面", "指定面创建参照平面",
					 System.Reflection.Assembly.GetExecutingAssembly().Location,
					 "AutoDimension_2015.Commands.指定面创建参照平面命令")
				) as PushButton;
				指定面创建参照平面命令.LargeImage = GetBitmapImage(@"C:\LJRevitAddInFile\Image\FastLoad1.png");
				指定面创建参照平面命令.AvailabilityClassName = "JalleNia.CloudFamily.Command.Load_ReMe.CmdAvail";

				PushButton 测试遍历面命令 = pannelGeoTest.AddItem(new PushButtonData(
					"测试遍历面", "测试遍历面",
					 System.Reflection.Assembly.GetExecutingAssembly().Location,
					 "AutoDimension_2015.Commands.测试遍历面命令")
				) as PushButton;
				测试遍历面命令.LargeImage = GetBitmapImage(@"C:\LJRevitAddInFile\Image\FastLoad1.png");
				测试遍历面命令.AvailabilityClassName = "JalleNia.CloudFamily.Command.Load_ReMe.CmdAvail";

				var pannelPlane = application.CreateRibbonPanel("JCFamilyPlugin", "参照平面");

				// This button runs the same command class as the one on the previous panel.
				// Because it sits on a different panel under a different internal name, both can
				// exist.
				PushButton 面创建参照平面 = pannelPlane.AddItem(new PushButtonData(
					"面创建参照平面", "面创建参照平面",
					 System.Reflection.Assembly.GetExecutingAssembly().Location,
					 "AutoDimension_2015.Commands.指定面创建参照平面命令")
				) as PushButton;
				面创建参照平面.LargeImage = GetBitmapImage(@"C:\LJRevitAddInFile\Image\FastLoad1.png");
				面创建参照平面.AvailabilityClassName = "JalleNia.CloudFamily.Command.Load_ReMe.CmdAvail";

				// These two panels go onto built-in tabs and receive no items.
				application.CreateRibbonPanel(Tab.AddIns, "外部工具");
				application.CreateRibbonPanel(Tab.Analyze, "族类型");
				// The reordering is done on the Autodesk.Windows ribbon control, because the tab
				// order lives there and not on the objects the Revit API calls above return.
				var ribbonControl = Autodesk.Windows.ComponentManager.Ribbon;
				Autodesk.Windows.RibbonTab newTab = null;
				// Breaking out right after Remove keeps the loop from continuing to enumerate a
				// collection it has just modified.
				foreach (Autodesk.Windows.RibbonTab tab in ribbonControl.Tabs)
				{
					// The tab is matched by Name, whereas GetAcRibbonItem_ matches by Id. Both
					// equal the string passed to CreateRibbonTab.
					if (tab.Name == "JCFamilyPlugin")
					{
						newTab = tab;
						ribbonControl.Tabs.Remove(tab);
						break;
					}
				}
				// If the tab is not found, newTab stays null and the tab order is left as it was.
				if (newTab != null)
				{
					// Inserting at index 0 puts the custom tab ahead of every other tab. For
					// example, with tabs [A, B, JCFamilyPlugin], the result is [JCFamilyPlugin, A,
					// B].
					ribbonControl.Tabs.Insert(0, newTab);
				}
				return Autodesk.Revit.UI.Result.Succeeded;
			}
			catch (Exception ex)
			{
				string ss = ex.Message;
				return Autodesk.Revit.UI.Result.Failed;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public BitmapImage GetBitmapImage(string imagePath)
		{
			// A BitmapImage is built only when the path exists on disk. Otherwise the caller gets
			// null and assigns it unchanged.
			if (System.IO.File.Exists(imagePath))
			{
				// RelativeOrAbsolute accepts the absolute drive paths used above and turns them
				// into a file URI.
				Uri uriSource = new Uri(imagePath, UriKind.RelativeOrAbsolute);
				BitmapImage bitmapImage = new BitmapImage(uriSource);
				return bitmapImage;
			}
			else
			{
				// 如果文件未找到，返回 null
				return null;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnComboBoxDropDownClosed(object sender, Autodesk.Revit.UI.Events.ComboBoxDropDownClosedEventArgs e)
		{
			// Shows a dialog every time the combo box's drop-down closes, whether or not the
			// selection changed.
			TaskDialog.Show("风格1", "OnComboBoxDropDownClosed");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnCurrentChanged(object sender, Autodesk.Revit.UI.Events.ComboBoxCurrentChangedEventArgs e)
		{
			// Shows a dialog whenever the current combo box member changes. No style change is
			// applied here.
			TaskDialog.Show("Revit", "OnCurrentChanged");
		}

		/// <summary>
		/// Assigns an Autodesk.Windows.RibbonToolTip, a different type from the string ToolTip set
		/// on buttons above. It does nothing when the underlying item cannot be located.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetItemToolTip(Autodesk.Revit.UI.RibbonItem ribbonItem, Autodesk.Windows.RibbonToolTip tooltip)
		{
			// Get the corresponding Autodesk.Windows.RibbonItem
			Autodesk.Windows.RibbonItem acRibItem = GetAcRibbonItem_(ribbonItem);

			if (acRibItem == null)
				return;

			// Change the tool-tip as required
			acRibItem.ToolTip = tooltip;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Autodesk.Windows.RibbonItem GetAcRibbonItem(Autodesk.Revit.UI.RibbonItem ribbonItem)
		{
			// The lookup uses the runtime type of the item, because the getter it wants is
			// non-public and is found by name through reflection.
			Type reItemType = ribbonItem.GetType();

			// Get the method
			MethodInfo methodInfo = reItemType.GetMethod("get_RibbonItem", BindingFlags.NonPublic | BindingFlags.Instance);

			// Invoke method with no arguments.
			var result = methodInfo.Invoke(ribbonItem, null);
			// The as-cast returns null if the invoked getter yields something other than an
			// Autodesk.Windows.RibbonItem.
			return result as Autodesk.Windows.RibbonItem;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Autodesk.Windows.RibbonItem GetAcRibbonItem_(Autodesk.Revit.UI.RibbonItem ribbonItem)
		{
			// Reads the ribbon through UIFramework.RevitRibbonControl rather than
			// ComponentManager.Ribbon, which the startup code uses. This method searches that
			// control's tabs.
			Autodesk.Windows.RibbonControl ribbonControl = UIFramework.RevitRibbonControl.RibbonControl;

			// get the target tab
			foreach (Autodesk.Windows.RibbonTab tab in ribbonControl.Tabs)
			{
				// test the Id; note we cannot get the tool if it is on a contextual tab
				if (tab.Id == "JCFamilyPlugin")
				{
					foreach (Autodesk.Windows.RibbonPanel pan in tab.Panels)
					{
						// Only the panel whose AutomationName matches the first panel's title is
						// scanned. Items on any other panel of the tab therefore return null.
						if (pan.Source.AutomationName == "族加载")
						{
							foreach (Autodesk.Windows.RibbonItem item in pan.Source.Items)
							{
								// The Revit item's Name is compared with each item's
								// AutomationName, and the first match wins. Buttons in this file
								// use the same string for internal name and text, so either value
								// would match.
								if (item.AutomationName == ribbonItem.Name)
								{
									return item;
								}
							}
						}
					}
				}
			}
			// Returned when the tab, the panel or a matching item is absent. SetItemToolTip then
			// exits without changing anything.
			return null;
		}
	}
}
