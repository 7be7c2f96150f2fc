/*
 * Revit command that gates on the user check, the usage registration and the view type, then hands
 * the active UI document and the Revit window handle to LogicAlignment.Excute. A failed gate shows
 * a message box and returns Failed before any model work. Once Excute returns, the command reports
 * Succeeded.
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
    public class PipeAlignmentEx : IExternalCommand
    {
        /// <summary>
        /// Static and shared across runs: it is filled from the current process's main window the
        /// first time and reused afterwards.
        /// </summary>
        public static WindowHandle wndRevit;

        public PipeAlignmentEx()
        {
        }

        public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            if (!CheckingUser.CheckUser())
            {
                MessageBox.Show("您没有插件的使用权限，请联系管理员！欢迎您 ");
                return Autodesk.Revit.UI.Result.Failed;
            }
            if (!UrlManage.SetUserUsedId(10))
            {
                MessageBox.Show("加载过期，请重启插件！");
                return Autodesk.Revit.UI.Result.Failed;
            }
            UIApplication application = commandData.Application;
            Document document = application.ActiveUIDocument.Document;
            // The view check reads only the document, so it runs before the window handle or the
            // alignment logic is created.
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
            // LogicAlignment takes the UI document rather than the application, unlike the
            // commands built on the application.
            UIDocument activeUIDocument = application.ActiveUIDocument;
            new LogicAlignment(activeUIDocument).Excute(wndRevit);
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
