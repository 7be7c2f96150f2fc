/*
 * Revit command that runs the same gates as the other commands in this folder: user check, usage
 * registration with its own id, and a view-type check. If all pass, it hands the application, the
 * command data and the cached Revit window handle to LogicSortMep.Excute. Any gate failure shows a
 * message box and returns Failed. Otherwise it returns Succeeded once Excute returns.
 */
namespace WELROREN.Command.Comprehensive
{
    using Autodesk.Revit.Attributes;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using WELROREN.Command.LJLogic;
    using WELROREN.Units;
    using JalleNia.CloudFamily.Command;
    using JalleNia.CloudFamily.Utils;
    using JalleNia.Until;
    using System;
    using System.Diagnostics;
    using System.Windows.Forms;

    [Transaction(TransactionMode.Manual)]
    public class OrderMEPBySpacing : IExternalCommand
    {
        /// <summary>
        /// Static and built lazily from the current process's main window, so later runs reuse the
        /// first handle.
        /// </summary>
        public static WindowHandle wndRevit;

        public OrderMEPBySpacing()
        {
        }

        public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            if (!CheckingUser.CheckUser())
            {
                MessageBox.Show("您没有插件的使用权限，请联系管理员！欢迎您 ");
                return Autodesk.Revit.UI.Result.Failed;
            }
            if (!UrlManage.SetUserUsedId(9))
            {
                MessageBox.Show("加载过期，请重启插件！");
                return Autodesk.Revit.UI.Result.Failed;
            }
            UIApplication application = commandData.Application;
            Document document = application.ActiveUIDocument.Document;
            // Only the view types listed in the failure message are accepted; any other active
            // view stops the command here.
            if (!RevitToolsHelp.ViewChecking(document))
            {
                MessageBox.Show("此功能不支持在此视图使用，只能在平面视图、三维视图、天花板视图、立面视图和剖面视图操作！");
                return Autodesk.Revit.UI.Result.Failed;
            }
            if (wndRevit == null)
            {
                Process currentProcess = Process.GetCurrentProcess();
                IntPtr mainWindowHandle = currentProcess.MainWindowHandle;
                wndRevit = new WindowHandle(mainWindowHandle);
            }
            new LogicSortMep(application).Excute(commandData, wndRevit);
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
