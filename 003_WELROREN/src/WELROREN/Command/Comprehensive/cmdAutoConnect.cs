/*
 * Revit command that gates on the user check and the usage registration, then passes the active UI
 * document and the Revit window handle to LogicAutoConnectMepCurve.Excute. Unlike several sibling
 * commands, it does no view-type check, so it runs in whatever view is active.
 */
namespace WELROREN.Command.Comprehensive
{
    using Autodesk.Revit.Attributes;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using WELROREN.Command.LJLogic;
    using WELROREN.Units;
    using JalleNia.CloudFamily.Command;
    using JalleNia.Until;
    using System;
    using System.Diagnostics;
    using System.Windows.Forms;

    [Transaction(TransactionMode.Manual)]
    public class cmdAutoConnect : IExternalCommand
    {
        /// <summary>
        /// Static, created once from the current process's main window and reused on later runs.
        /// </summary>
        public static WindowHandle wndRevit;

        public cmdAutoConnect()
        {
        }

        public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            if (!CheckingUser.CheckUser())
            {
                MessageBox.Show("您没有插件的使用权限，请联系管理员！欢迎您 ");
                return Autodesk.Revit.UI.Result.Failed;
            }
            // Runs only when the user check has passed; a failure here stops the command before
            // any window handle is taken.
            if (!UrlManage.SetUserUsedId(11))
            {
                MessageBox.Show("加载过期，请重启插件！");
                return Autodesk.Revit.UI.Result.Failed;
            }
            if (wndRevit == null)
            {
                Process currentProcess = Process.GetCurrentProcess();
                IntPtr mainWindowHandle = currentProcess.MainWindowHandle;
                wndRevit = new WindowHandle(mainWindowHandle);
            }
            UIDocument activeUIDocument = commandData.Application.ActiveUIDocument;
            new LogicAutoConnectMepCurve(activeUIDocument).Excute(wndRevit);
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
