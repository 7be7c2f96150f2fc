/*
 * Revit command that gates on the user check and the usage registration, then runs
 * LogicRoundBeamUseHand with the application and the Revit window handle. It does no view-type
 * check. A gate failure shows a message box and returns Failed. Otherwise it returns Succeeded
 * after Excute.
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
    public class cmdOffMepCurve : IExternalCommand
    {
        /// <summary>
        /// Static, so the handle from the current process's main window is built on the first run
        /// and kept for later runs.
        /// </summary>
        public static WindowHandle wndRevit;

        public cmdOffMepCurve()
        {
        }

        public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            if (!CheckingUser.CheckUser())
            {
                MessageBox.Show("您没有插件的使用权限，请联系管理员！欢迎您 ");
                return Autodesk.Revit.UI.Result.Failed;
            }
            if (!UrlManage.SetUserUsedId(15))
            {
                MessageBox.Show("加载过期，请重启插件！");
                return Autodesk.Revit.UI.Result.Failed;
            }
            UIApplication application = commandData.Application;
            UIDocument activeUIDocument = application.ActiveUIDocument;
            if (wndRevit == null)
            {
                Process currentProcess = Process.GetCurrentProcess();
                IntPtr mainWindowHandle = currentProcess.MainWindowHandle;
                wndRevit = new WindowHandle(mainWindowHandle);
            }
            // LogicRoundBeamUseHand is built from the application, not from the UI document
            // fetched above.
            new LogicRoundBeamUseHand(application).Excute(wndRevit);
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
