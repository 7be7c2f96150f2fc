/*
 * Revit command that gates on the user check and the usage registration, then gives the full
 * command data and the Revit window handle to LogicAutoRoundBeam.Excute. It does no view-type
 * check. It returns Succeeded whenever the gates pass and Excute returns.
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
    public class cmdAutoRoundBeam : IExternalCommand
    {
        /// <summary>
        /// Static, so the handle taken from the current process's main window on the first run is
        /// kept for later runs.
        /// </summary>
        public static WindowHandle wndRevit;

        public cmdAutoRoundBeam()
        {
        }

        public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            if (!CheckingUser.CheckUser())
            {
                MessageBox.Show("您没有插件的使用权限，请联系管理员！欢迎您 ");
                return Autodesk.Revit.UI.Result.Failed;
            }
            if (!UrlManage.SetUserUsedId(0x10))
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
            // The logic gets the whole command data rather than only the document.
            new LogicAutoRoundBeam(commandData).Excute(wndRevit);
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
