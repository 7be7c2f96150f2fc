/*
 * Revit external command that first checks the user, then registers this command's use, then
 * checks the active view type, and only then passes the application and the Revit main window
 * handle to CommandBreakMepCurve. Each failed gate shows a message box and returns Failed before
 * any model work starts. Reaching the end returns Succeeded whatever the called logic did.
 */
namespace WELROREN.Command.Comprehensive
{
    using Autodesk.Revit.Attributes;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using WELROREN.Units;
    using JalleNia.CloudFamily.Command;
    using JalleNia.CloudFamily.Utils;
    using JalleNia.Until;
    using System;
    using System.Diagnostics;
    using System.Windows.Forms;

    /// <summary>
    /// Manual mode means Revit opens no transaction for this command, so any model changes must be
    /// made in transactions opened by the called logic.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class BreakPipe : IExternalCommand
    {
        /// <summary>
        /// Static, so it is shared by every run of this command: it is built from the current
        /// process's main window on the first run and reused afterwards.
        /// </summary>
        public static WindowHandle wndRevit;

        public BreakPipe()
        {
        }

        public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            if (!CheckingUser.CheckUser())
            {
                MessageBox.Show("您没有插件的使用权限，请联系管理员！欢迎您 ");
                return Autodesk.Revit.UI.Result.Failed;
            }
            // Reached only after the user check passes; the id passed here is fixed for this
            // command.
            if (!UrlManage.SetUserUsedId(0x1c))
            {
                MessageBox.Show("加载过期，请重启插件！");
                return Autodesk.Revit.UI.Result.Failed;
            }
            UIApplication application = commandData.Application;
            Document document = application.ActiveUIDocument.Document;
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
            new global::Command.CommandBreakMepCurve(application).OnCmd(wndRevit);
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
