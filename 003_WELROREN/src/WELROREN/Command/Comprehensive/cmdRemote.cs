/*
 * Revit command that gates on the user check and the usage registration, then passes the command
 * data and the Revit window handle to LogicRotatingAccessories.Excute. As in cmdCreateVerMepCurve,
 * a failed user check also launches LoginCmd and then still returns Failed. There is no view-type
 * check.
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
    public class cmdRemote : IExternalCommand
    {
        /// <summary>
        /// Static and built lazily from the current process's main window, so every later run
        /// shares one handle.
        /// </summary>
        public static WindowHandle wndRevit;

        public cmdRemote()
        {
        }

        public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            if (!CheckingUser.CheckUser())
            {
                MessageBox.Show("您没有插件的使用权限，请联系管理员！欢迎您 ");
                // The result of this login run is discarded, and the command returns Failed after
                // it regardless.
                new WELROREN.Command.Login.LoginCmd().Execute(commandData, ref message, elements);
                return Autodesk.Revit.UI.Result.Failed;
            }
            if (!UrlManage.SetUserUsedId(12))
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
            UIApplication application = commandData.Application;
            new LogicRotatingAccessories(commandData).Excute(wndRevit);
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
